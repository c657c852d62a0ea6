/*
 * Collects e-mail addresses from saved Outlook message files and from mailbox archive files, one
 * folder or archive at a time, into shared per-category lists that add_address_to_list fills.
 * ExportRecurseMSGFolderAdd walks a tree of folder nodes and loads every .msg file in each checked
 * folder. funToReadMBOX splits a mailbox archive into single messages with funCheck's help, and
 * ExportMBOXFolderAdd sends them down the same message-class dispatch. When
 * ExtractEmailAddresses.m_BoolFilePerFolder is set, the lists are cleared before each folder or
 * archive and saved afterwards to an output folder that mirrors the source tree. Trial runs stop
 * after a fixed number of items; licensed runs add the bytes read to a running total stored
 * encrypted in the registry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Mbox;

namespace BelsaNor
{
    public partial class MigrationLevel : Form
    {
        /// <summary>
        /// Handles one tree node and then recurses into all of its children. dDir is the output
        /// folder for this node, and each child gets dDir plus its own last path segment. Each call
        /// keeps its own item counter and byte total, so the progress bar and the registry update
        /// cover one folder at a time.
        /// </summary>
        public void ExportRecurseMSGFolderAdd(string dDir, System.Windows.Forms.TreeNode tr)
        {
            FolderIdGetSet objSubNode;
            int iTotal, i;
            // Bytes read from this folder's files. It grows only on licensed runs and is added to
            // the stored total once the folder is done.
            long fil_size = 0;
            try
            {
                // Only nodes whose state image is 1 or 2 are scanned. The child loop further down
                // sits outside this check, so a folder that is not selected is still walked and
                // its selected subfolders are processed.
                if (tr.StateImageIndex == 1 || tr.StateImageIndex == 2)
                {
                    objSubNode = (FolderIdGetSet)tr.Tag;
                    // Clearing every category list and the counter here keeps each folder's saved
                    // output limited to that folder. When the flag is off, the lists are not
                    // cleared in this method and keep gathering across folders.
                    if (ExtractEmailAddresses.m_BoolFilePerFolder == true)
                    {
                        EABCC.Clear();
                        EACalendar.Clear();
                        EACC.Clear();
                        EATask.Clear();
                        EAContact.Clear();
                        EATo.Clear();
                        EAFrom.Clear();
                        EAMH.Clear();
                        EAMB.Clear();
                        EAJournal.Clear();
                        emailAddressesCounter.Clear();
                    }
                    // The label and tooltip are set through Invoke so that the change runs on the
                    // thread that owns the control, which lets this method be called from a worker
                    // thread.
                    this.labelMigratingFolder.Invoke(new Action(() => this.labelMigratingFolder.Text = objSubNode.Path));
                    this.labelMigratingFolder.Invoke(new Action(() => this.toolTip1.SetToolTip(this.labelMigratingFolder, objSubNode.Path)));
                    string folderpath = "";
                    string m_SearchCondition = "*.msg";
                    // The count sets the progress bar maximum and is passed to
                    // strToCreateDirectory. Only the top level of the folder is searched;
                    // subfolders come through the child nodes.
                    iTotal = Directory.GetFiles(objSubNode.Path, m_SearchCondition).Length;
                    if (ExtractEmailAddresses.m_BoolFilePerFolder == true)
                    {
                        // folderpath stays empty unless the per-folder output flag is set, and it
                        // is only read under that same flag below.
                        folderpath = strToCreateDirectory(dDir, iTotal);
                    }
                    // The counter starts at 1 so that the progress value and the "item No." text
                    // count from one and end at iTotal.
                    i = 1;

                    progressBar1.Invoke(new Action(() => this.progressBar1.Maximum = iTotal));
                    // The file list is read a second time for the loop itself.
                    string[] files = System.IO.Directory.GetFiles(objSubNode.Path, m_SearchCondition);
                    foreach (string objFileName in files)
                    {
                        try
                        {
                            // When m_bool is true, the loop ends before the next file. The child
                            // loop checks the same field, so setting it stops the whole walk after
                            // the current item.
                            if (m_bool == true)
                            {
                                break;
                            }
                            // Trial and expired runs break when i reaches 25. Because i starts at
                            // 1, files 1 through 24 are processed and the 25th ends the loop.
                            // Licensed runs have no cap.
                            if ((CForLaunchUp.m_bFreeVersion) || (CForLaunchUp.m_bExpiredVersion))
                            {
                                if (i >= 25)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // File Length To Add to Registry.
                                FileInfo fi = new FileInfo(objFileName);
                                // The size is measured before the file is loaded. A file that
                                // later fails to parse still counts toward the stored total.
                                fil_size = fil_size + (int)fi.Length;
                            }


                            // Value i never exceeds iTotal because i runs from 1 to at most the
                            // number of files found.
                            this.progressBar1.Invoke(new Action(() => this.progressBar1.Value = i));
                            this.label1.Invoke(new Action(() => this.label1.Text = "Extracting item No.- " + i.ToString() + " of " + iTotal));
                            string[] filenames = objFileName.Split('\\');


                            MsgLoadOptions msgLoadOptions = new MsgLoadOptions();
                            string longFilePath = objFileName;
                            // Paths longer than 248 characters get the Windows extended-length
                            // prefix so the load does not hit the classic path length limit. A
                            // path that already has the prefix is left as it is.
                            if (longFilePath.Length > 248)
                            {
                                if (!longFilePath.Contains(@"\\?\"))
                                {
                                    longFilePath = @"\\?\" + longFilePath;
                                }
                            }
                            // The whole .msg file is parsed into a MapiMessage. A parse failure
                            // goes to the per-file catch below, and the loop moves on to the next
                            // file.
                            MapiMessage msg = MapiMessage.Load(longFilePath, msgLoadOptions);
                            // The message class decides which branch reads the addresses. Every
                            // comparison below is an exact, case-sensitive match, so any class not
                            // listed, such as a suffixed variant of IPM.Note, ends up in the final
                            // else branch.
                            string objSubject = msg.MessageClass;

                            // Plain mail and posts are handed to GetEmailFromMapimessage. The
                            // final else branch does the same, so these classes differ from an
                            // unknown class only in how they are named here.
                            if ((objSubject.Equals("IPM.Note")) || (objSubject.Equals("IPM.NOTE")) || (objSubject.Equals("IPM.Post")))
                            {
                                MapiMessage mtemp = msg;

                                GetEmailFromMapimessage(mtemp);
                            }
                            else if (objSubject.Equals("IPM.Contact"))
                            {
                                // The contact flag covers both single contacts and distribution
                                // lists. When it is off, those items are read but contribute
                                // nothing.
                                if (m_BoolContact == true)
                                {
                                    // ToMapiMessageItem returns the item type for the class, and
                                    // the cast assumes a contact. A failed cast is caught by the
                                    // per-file catch.
                                    MapiContact mapiContact = (MapiContact)msg.ToMapiMessageItem();
                                    // Each of the three address slots has its own try. An empty
                                    // slot that throws when read is logged without stopping the
                                    // next slot from being read.
                                    try
                                    {

                                        string Email1 = mapiContact.ElectronicAddresses.Email1.EmailAddress;

                                        if (Email1 != null)
                                        {
                                            add_address_to_list(Email1, "Contact");
                                        }

                                    }

                                    catch (Exception emailEx)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + emailEx.Message + "\n" + emailEx.StackTrace + "\n______________________________________\n\n\n");
                                        string ex = emailEx.Message;
                                    }

                                    try
                                    {

                                        string Email2 = mapiContact.ElectronicAddresses.Email2.EmailAddress;
                                        if (Email2 != null)
                                        {
                                            add_address_to_list(Email2, "Contact");
                                        }

                                    }

                                    catch (Exception emailEx)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + emailEx.Message + "\n" + emailEx.StackTrace + "\n______________________________________\n\n\n");
                                        string ex = emailEx.Message;
                                    }

                                    try
                                    {

                                        string Email3 = mapiContact.ElectronicAddresses.Email3.EmailAddress;
                                        if (Email3 != null)
                                        {
                                            add_address_to_list(Email3, "Contact");
                                        }

                                    }

                                    catch (Exception emailEx)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + emailEx.Message + "\n" + emailEx.StackTrace + "\n______________________________________\n\n\n");
                                        string ex = emailEx.Message;
                                    }

                                }

                            }
                            else if (objSubject.Equals("IPM.DistList"))
                            {
                                if (m_BoolContact == true)
                                {
                                    // Every member with a non-null address goes into the Contact
                                    // category. Members without an address are skipped.
                                    MapiDistributionList MapiDL = (MapiDistributionList)msg.ToMapiMessageItem();
                                    try

                                    {
                                        // The count test skips lists with no members. The foreach
                                        // alone would also do nothing on an empty list.
                                        if (MapiDL.Members.Count > 0)
                                        {
                                            foreach (MapiDistributionListMember mb in MapiDL.Members)
                                            {
                                                if (mb.EmailAddress != null)
                                                {
                                                    add_address_to_list(mb.EmailAddress, "Contact");
                                                }
                                            }
                                        }
                                    }

                                    catch (Exception emailEx)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + emailEx.Message + "\n" + emailEx.StackTrace + "\n______________________________________\n\n\n");
                                        string ex = emailEx.Message;
                                    }
                                }
                            }
                            else if (objSubject.Equals("IPM.Task"))
                            {
                                if (m_BoolTask == true)
                                {
                                    // Task addresses come from two sources, the attendee users and
                                    // the recipient list. Each source has its own try, so a
                                    // failure in one still lets the other run.
                                    MapiTask mt = (MapiTask)msg.ToMapiMessageItem();
                                    try
                                    {
                                        // Each attendee with a non-null address is added under the
                                        // Task category.
                                        foreach (MapiRecipient rr in mt.Users.Attendees)
                                        {
                                            if (rr.EmailAddress != null)
                                            {
                                                add_address_to_list(rr.EmailAddress, "Task");
                                            }
                                        }
                                    }

                                    catch (Exception emailEx)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + emailEx.Message + "\n" + emailEx.StackTrace + "\n______________________________________\n\n\n");
                                        string ex = emailEx.Message;
                                    }

                                    try
                                    {
                                        // The same address can appear both as an attendee and as a
                                        // recipient, and each occurrence is passed on to
                                        // add_address_to_list.
                                        foreach (MapiRecipient rr in mt.Recipients)
                                        {
                                            if (rr.EmailAddress != null)
                                            {
                                                add_address_to_list(rr.EmailAddress, "Task");
                                            }
                                        }
                                    }

                                    catch (Exception emailEx)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + emailEx.Message + "\n" + emailEx.StackTrace + "\n______________________________________\n\n\n");
                                        string ex = emailEx.Message;
                                    }
                                }
                            }
                            else if (objSubject.Equals("IPM.Appointment"))
                            {
                                if (m_BoolCalendar == true)
                                {
                                    // Calendar addresses come from three sources: the organizer,
                                    // the recipient list and the appointment's attendee
                                    // recipients. Each source is read in its own try block.
                                    MapiCalendar mc = (MapiCalendar)msg.ToMapiMessageItem();
                                    try
                                    {
                                        // Reading the organizer's address throws when there is no
                                        // organizer. The catch logs that and moves on to the
                                        // recipients.
                                        string orgemail = mc.Organizer.EmailAddress;
                                        if (orgemail != null)
                                        {
                                            add_address_to_list(orgemail, "Calendar");
                                        }

                                    }

                                    catch (Exception emailEx)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + emailEx.Message + "\n" + emailEx.StackTrace + "\n______________________________________\n\n\n");
                                        string ex = emailEx.Message;
                                    }

                                    try
                                    {
                                        foreach (MapiRecipient rr in mc.Recipients)
                                        {
                                            if (rr.EmailAddress != null)
                                            {
                                                add_address_to_list(rr.EmailAddress, "Calendar");
                                            }
                                        }
                                    }

                                    catch (Exception emailEx)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + emailEx.Message + "\n" + emailEx.StackTrace + "\n______________________________________\n\n\n");
                                        string ex = emailEx.Message;
                                    }

                                    try
                                    {

                                        // The attendee recipients can repeat addresses already
                                        // taken from the recipient list. Every non-null address is
                                        // passed on.
                                        foreach (MapiRecipient rr in mc.Attendees.AppointmentRecipients)
                                        {
                                            if (rr.EmailAddress != null)
                                            {
                                                add_address_to_list(rr.EmailAddress, "Calendar");
                                            }
                                        }
                                    }

                                    catch (Exception emailEx)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + emailEx.Message + "\n" + emailEx.StackTrace + "\n______________________________________\n\n\n");
                                        string ex = emailEx.Message;
                                    }
                                }
                            }
                            else if (objSubject.Equals("IPM.Activity"))
                            {
                                if (m_BoolJournal == true)
                                {
                                    // Journal entries contribute only recipients whose type is
                                    // MAPI_BCC. Recipients of any other type on the entry are not
                                    // added.
                                    MapiJournal mj = (MapiJournal)msg.ToMapiMessageItem();
                                    try
                                    {
                                        if (mj.Recipients.Count > 0)
                                        {
                                            foreach (MapiRecipient mr in mj.Recipients)
                                            {
                                                if (mr.RecipientType.Equals(MapiRecipientType.MAPI_BCC))
                                                {
                                                    string add = mr.EmailAddress;
                                                    if (add != null)
                                                    {
                                                        add_address_to_list(add, "Journal");
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    catch (Exception emailEx)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + emailEx.Message + "\n" + emailEx.StackTrace + "\n______________________________________\n\n\n");
                                        string ex = emailEx.Message;
                                    }
                                }
                            }
                            else
                            {
                                // Any message class not matched above is read the same way as
                                // plain mail.
                                MapiMessage mapiMsgforMAPI = msg;

                                GetEmailFromMapimessage(mapiMsgforMAPI);
                            }
                        }
                        catch (Exception bb)
                        {

                            // A failure on one file is logged and that file is skipped. i is still
                            // incremented afterwards, so the progress bar and the trial cap count
                            // failed files too.
                            WriteLog(DateTime.Now.ToString() + "___" + bb.Message + "\n" + bb.StackTrace + "\n______________________________________\n\n\n");

                        }
                        i++;
                    }

                    // The per-folder save happens only in the per-folder output mode, because only
                    // then were the lists cleared for this folder.
                    if (ExtractEmailAddresses.m_BoolFilePerFolder)
                    {
                        // A folder with no .msg files writes no output file. strToCreateDirectory
                        // above has already been called for it, though.
                        if (files.Length != 0)
                        {
                            // m_SaveFormat "outlook" selects save_email_addressescsv. Any other
                            // value selects save_email_addresses.
                            if (m_SaveFormat == "outlook")
                            {
                                save_email_addressescsv(folderpath);
                            }
                            else
                            {
                                save_email_addresses(folderpath);
                            }
                        }
                    }
                    // The usage total is updated only on licensed runs, which are also the only
                    // runs where fil_size grows. It is skipped when that total is zero, for
                    // example for a folder with no files.
                    if ((!CForLaunchUp.m_bFreeVersion) && (!CForLaunchUp.m_bExpiredVersion))
                    {
                        // Only the EML, MSG and EMLX folder or file view types update the stored
                        // total. Other view types leave it unchanged.
                        if ((MainFormCustom.m_ViewType.Equals("EML Folder")) || (MainFormCustom.m_ViewType.Equals("MSG Folder")) || (MainFormCustom.m_ViewType.Equals("EMLX Folder")) || (MainFormCustom.m_ViewType.Equals("EML File")) || (MainFormCustom.m_ViewType.Equals("MSG File")) || (MainFormCustom.m_ViewType.Equals("EMLX File")))
                        {
                            if (fil_size > 0)
                            {
                                RegistryKey reg;
                                // The machine-wide key is opened writable under the normal
                                // software hive first.
                                reg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                if (reg == null)
                                {
                                    // If the key is not found there, the WOW6432Node path is tried
                                    // next, which is where 32-bit registry views are redirected on
                                    // 64-bit Windows.
                                    reg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                }
                                RegistryKey reg1;
                                reg1 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                                // The folder's byte total is added to the process-wide running
                                // total, so the stored value keeps growing across folders and
                                // runs. For example, 1,000 stored plus 500 from this folder stores
                                // 1,500.
                                CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + fil_size;
                                string size1 = CForLaunchUp.m_UsedSize.ToString();
                                // The running total is written as encrypted text made by
                                // AesOperation.Encrypt with the values from funToIV and
                                // funToAESKEY, never as a plain number.
                                size1 = AesOperation.Encrypt(size1, funToIV(), funToAESKEY());
                                // The same encrypted value goes to v12 under both the machine key
                                // and the user key.
                                reg.SetValue("v12", size1);
                                reg1.SetValue("v12", size1);
                            }
                        }

                    }
                }
                // Children are visited whether or not this node was scanned. The m_bool check
                // stops the walk between siblings as well.
                if (tr.Nodes != null && tr.Nodes.Count > 0)
                {
                    foreach (System.Windows.Forms.TreeNode objTN in tr.Nodes)
                    {
                        if (m_bool == true)
                        {
                            break;
                        }
                        // The child's output folder is dDir plus the last segment of the child's
                        // source path. For example, dDir "D:\Out\Inbox" and child path
                        // "C:\Mail\Inbox\Work" give "D:\Out\Inbox\Work".
                        string[] nameSplit = ((FolderIdGetSet)objTN.Tag).Path.Split('\\', '/');
                        string subfold = nameSplit[nameSplit.Length - 1];

                        ExportRecurseMSGFolderAdd(dDir + "\\" + subfold, objTN);
                    }
                }
            }
            catch (Exception es)
            {
                // Errors outside the per-file try, such as an unreadable folder in GetFiles, are
                // logged here. They end this node, and its children are then not visited.
                WriteLog(DateTime.Now.ToString() + "___" + es.Message + "\n" + es.StackTrace + "\n______________________________________\n\n\n");
            }
        }
        /// <summary>
        /// Decides whether a line holding the mailbox separator starts a new message. It looks at
        /// the three lines read before it, with sLineL1 the most recent. The branches are tried in
        /// order and only the first one whose line contains the pattern decides the result. When
        /// nothing matches, the answer is false.
        /// </summary>
        public bool funCheck(string sLineL1, string sLineL2, string sLineL3, string line)
        {
            bool res = false;
            string sub;
            try
            {
                // A previous line that ends in "--", such as a MIME closing boundary "--abc--",
                // means the current line begins a new message. A line that is just "--" or has
                // "--" elsewhere gives false.
                if (sLineL1.Contains("--"))
                {
                    if (sLineL1.Length > 2)
                    {
                        // Only the last two characters are compared. For example, "--b1--" gives
                        // "--" and true, and "--b1" gives "b1" and false.
                        sub = sLineL1.Substring(sLineL1.Length - 2, 2);
                        if (sub != null && sub == "--")
                        {
                            res = true;
                        }
                        else
                        {
                            res = false;
                        }
                    }
                    else
                    {
                        res = false;
                    }
                }
                else if (sLineL2 != null && sLineL2.Contains("--"))
                {
                    if (sLineL1 == "")
                    {
                        res = true;
                    }
                    if (sLineL2.Length > 2)
                    {
                        sub = sLineL2.Substring(sLineL2.Length - 2, 2);
                        if (sub != null && sub == "--")
                        {
                            res = true;
                        }
                        else
                        {
                            res = false;
                        }
                    }
                    else
                    {
                        res = false;
                    }
                }
                else if (sLineL3 != null && sLineL3.Contains("--"))
                {
                    if (sLineL1 == "")
                    {
                        res = true;
                    }
                    if (sLineL2 == "")
                    {
                        res = true;
                    }
                    if (sLineL3.Length > 2)
                    {
                        sub = sLineL3.Substring(sLineL3.Length - 2, 2);
                        if (sub != null && sub == "--")
                        {
                            res = true;
                        }
                        else
                        {
                            res = false;
                        }
                    }
                    else
                    {
                        res = false;
                    }
                }
                else if (line.Contains("From -"))
                {
                    if (sLineL1 == "")
                    {
                        res = true;
                    }
                    if (line.Length > 5)
                    {
                        // The length test above ensures there are at least six characters before
                        // taking the prefix.
                        sub = line.Substring(0, 6);
                        if (sub != null && sub == "From -")
                        {
                            res = true;
                        }
                        else
                        {
                            res = false;
                        }
                    }
                    else
                    {
                        res = false;
                    }
                }
                else if (line.Contains("From "))
                {
                    bool dd = line.Contains(">From the bottom of our hearts");
                    if (sLineL1 == "")
                    {
                        res = true;
                    }
                    if (line.Length > 4)
                    {
                        sub = line.Substring(0, 5);
                        if (sub != null && sub == "From ")
                        {
                            res = true;
                        }
                        else
                        {
                            res = false;
                        }
                    }
                    else
                    {
                        res = false;
                    }
                }
                else if (line.Contains("Return-Path:"))
                {
                    if (sLineL1 == "")
                    {
                        res = true;
                    }
                    if (line.Length > 11)
                    {
                        sub = line.Substring(0, 12);
                        if (sub != null && sub == "Return-Path:")
                        {
                            res = true;
                        }
                        else
                        {
                            res = false;
                        }
                    }
                    else
                    {
                        res = false;
                    }
                }


            }
            catch (Exception)
            {
            }
            // Any exception leaves res as it was before, which is false when it happens in the
            // first test. This covers the first lines of a file: after one line, sLineL2 and
            // sLineL3 are still null, so a Contains call on them throws and the answer is false.
            return res;
        }

        /// <summary>
        /// Splits a mailbox archive file into single messages held in memory. It guesses the
        /// separator from the first bytes, reads the file line by line, and cuts a message wherever
        /// a separator line passes funCheck. Each piece is parsed as EML. Pieces that fail to parse
        /// are dropped without logging. An error outside parsing returns the messages gathered so
        /// far.
        /// </summary>
        public List<Aspose.Email.MailMessage> funToReadMBOX(string path)
        {
            List<Aspose.Email.MailMessage> messages = new List<Aspose.Email.MailMessage>();
            try
            {
                FileInfo f = new FileInfo(path);
                using (BinaryReader binaryReader = new BinaryReader(File.OpenRead(path)))
                {
                    // Only the first 512 bytes are checked to choose the separator, and they are
                    // decoded as UTF-8. A separator that first appears later in the file is not
                    // seen here, and the default "From " is kept.
                    byte[] buffer = binaryReader.ReadBytes(512);
                    string content = Encoding.UTF8.GetString(buffer);
                    string seperator = "From ";
                    // "From -" is tested before "From " because any line with "From -" also
                    // contains "From ". The more specific marker wins when both could match.
                    if (content.Contains("From -") || content.Contains("From ") || content.Contains("Return-Path:"))
                    {
                        if (content.Contains("From -"))
                        {
                            seperator = "From -";
                        }
                        else if (content.Contains("From "))
                        {
                            seperator = "From ";
                        }
                        else if (content.Contains("Return-Path:"))
                        {
                            seperator = "Return-Path:";
                        }
                    }

                    binaryReader.Dispose();

                    // The file is reopened as text, so every line is read twice as fast as the
                    // first 512 bytes: once for the separator guess and once here.
                    using (StreamReader mboxReader = new StreamReader(path))
                    {
                        StringBuilder buffer1 = new StringBuilder();
                        string line = "";
                        // The three previous lines start as null. That lets the very first
                        // separator line start a message without calling funCheck.
                        string sLineL1 = null, sLineL2 = null, sLineL3 = null;
                        while ((line = mboxReader.ReadLine()) != null)
                        {
                            if (line.Contains(seperator))
                            {
                                // A line with the separator begins a new message either at the
                                // very start of the file or when funCheck accepts it. A separator
                                // that does not pass, for example "From " in the middle of body
                                // text, stays inside the current message.
                                if ((sLineL1 == null && sLineL2 == null && sLineL3 == null) || funCheck(sLineL1, sLineL2, sLineL3, line))
                                {
                                    // With an empty buffer, as on the file's first line, nothing
                                    // is flushed and this separator line is not kept. The first
                                    // message therefore starts on the line after its separator,
                                    // while later messages keep their separator line at the top.
                                    if (buffer1.Length > 0)
                                    {
                                        string fullMessage = buffer1.ToString();
                                        // The buffered text is turned back into UTF-8 bytes so
                                        // that MailMessage.Load can parse it from a stream.
                                        MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(fullMessage));
                                        if (ms != null)
                                        {
                                            try
                                            {
                                                EmlLoadOptions emlLoadOptions = new EmlLoadOptions();
                                                // TNEF attachments are kept as they are rather than
                                                // unpacked, so the parsed message keeps them as
                                                // attachments.
                                                emlLoadOptions.PreserveTnefAttachments = true;
                                                Aspose.Email.MailMessage temp = Aspose.Email.MailMessage.Load(ms, emlLoadOptions);
                                                if (temp != null)
                                                {
                                                    // Successful parses are kept in file order. A failed
                                                    // parse is dropped by the empty catch, and the
                                                    // separator line is still carried into the next
                                                    // buffer.
                                                    messages.Add(temp);
                                                }
                                            }
                                            catch (Exception)
                                            {
                                            }

                                        }

                                        ms.Dispose();
                                        buffer1 = new StringBuilder();
                                        buffer1.AppendLine(line);
                                    }
                                }
                                else
                                {
                                    // A rejected separator line is stored as ordinary text in the
                                    // current message.
                                    buffer1.AppendLine(line);
                                }
                            }
                            else
                            {
                                buffer1.AppendLine(line);
                            }
                            // The history moves down one place after every line, separator or not,
                            // so funCheck always sees the three lines just before the current one.
                            sLineL3 = sLineL2;
                            sLineL2 = sLineL1;
                            sLineL1 = line;
                        }
                        // The last message has no separator after it, so it is flushed here once
                        // the file ends.
                        if (buffer1.Length > 0)
                        {
                            string fullMessage = buffer1.ToString();
                            MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(fullMessage));
                            if (ms != null)
                            {
                                try
                                {
                                    EmlLoadOptions emlLoadOptions = new EmlLoadOptions();
                                    emlLoadOptions.PreserveTnefAttachments = true;
                                    Aspose.Email.MailMessage temp = Aspose.Email.MailMessage.Load(ms, emlLoadOptions);
                                    if (temp != null)
                                    {
                                        messages.Add(temp);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                            ms.Dispose();
                        }
                        // When nothing parsed, one more try is made with the last buffer as a
                        // whole message. This happens only for files without an extension whose
                        // text contains both "To:" and "From:", which lets a single saved message
                        // with no mailbox separator still yield an entry.
                        if (messages.Count == 0)
                        {
                            string fullMessage = buffer1.ToString();
                            // GetExtension returns an empty string for a name with no extension.
                            // The null test applies only to a null path.
                            if (Path.GetExtension(path) == null || Path.GetExtension(path) == "")
                            {
                                if (fullMessage.Contains("To:") && fullMessage.Contains("From:"))
                                {
                                    try
                                    {
                                        MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(fullMessage));
                                        if (ms != null)
                                        {
                                            try
                                            {
                                                EmlLoadOptions emlLoadOptions = new EmlLoadOptions();
                                                emlLoadOptions.PreserveTnefAttachments = true;
                                                Aspose.Email.MailMessage temp = Aspose.Email.MailMessage.Load(ms, emlLoadOptions);
                                                if (temp != null)
                                                {
                                                    messages.Add(temp);
                                                }
                                            }
                                            catch (Exception)
                                            {
                                            }

                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }

                                }

                            }
                        }
                        mboxReader.Dispose();
                    }




                }
                // Blocks until pending finalizers have run before the list is returned.
                GC.WaitForPendingFinalizers();
            }
            catch (Exception e1)
            {
                // The error is logged, and the messages parsed before the failure are still
                // returned.
                WriteLog(DateTime.Now.ToString() + e1.Message + "\n______________________________________\n\n\n");
            }
            return messages;
        }
        /// <summary>
        /// Extracts addresses from one mailbox archive file for one tree node. The output folder is
        /// derived from MainFormCustom.m_MainPath plus the node's full path. All messages are
        /// parsed first by funToReadMBOX and then sent through the same message-class dispatch used
        /// for .msg files. Unlike the folder walk, this method neither recurses nor updates the
        /// stored usage size.
        /// </summary>
        public void ExportMBOXFolderAdd(System.Windows.Forms.TreeNode tr, string id, string path)
        {
            try
            {
                // As in the folder walk, the lists are cleared so that this archive's saved output
                // holds only its own addresses.
                if (ExtractEmailAddresses.m_BoolFilePerFolder == true)
                {
                    EABCC.Clear();
                    EACalendar.Clear();
                    EACC.Clear();
                    EATask.Clear();
                    EAContact.Clear();
                    EATo.Clear();
                    EAFrom.Clear();
                    EAMH.Clear();
                    EAMB.Clear();
                    EAJournal.Clear();
                    emailAddressesCounter.Clear();
                }
                // Colons are removed only from the node path, then the string is split on
                // backslashes. For example, m_MainPath "D:\Out" and node path "C:\Mail\Inbox"
                // become "D:\Out\C\Mail\Inbox", and each segment is trimmed of surrounding spaces.
                string[] str = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string temp = "";
                foreach (var item in str)
                {
                    // An empty segment at the start sets the result to a single backslash, and an
                    // empty segment later on is skipped. A main path such
                    // as "\\srv\share" splits into "", "", "srv", "share", and the two resets
                    // followed by the joins rebuild "\\srv\share" with its leading double
                    // backslash intact.
                    if (item == "")
                    {
                        if (temp == "" || temp == "\\")
                        {
                            temp = "\\";
                        }
                    }
                    else
                    {
                        if (temp == "")
                        {
                            temp = item.Trim();
                        }
                        else
                        {
                            temp = temp + "\\" + item.Trim();
                        }
                    }
                }
                // The rebuilt path is passed through funToMakeDirAcceptable before it is used as
                // the output base.
                temp = funToMakeDirAcceptable(temp);
                MboxLoadOptions mboxLoadOptions = new MboxLoadOptions();
                mboxLoadOptions.LeaveOpen = false;
                mboxLoadOptions.PreferredTextEncoding = Encoding.Unicode;


                this.labelMigratingFolder.Invoke(new Action(() => this.labelMigratingFolder.Text = path));
                this.labelMigratingFolder.Invoke(new Action(() => this.toolTip1.SetToolTip(this.labelMigratingFolder, path)));
                // The whole archive is parsed before any progress is shown. Large archives are
                // held in memory in full, and the label shows only the source path until parsing
                // ends.
                List<Aspose.Email.MailMessage> messages = funToReadMBOX(path);
                int iCount = messages.Count;
                string folderpath = "";
                if (ExtractEmailAddresses.m_BoolFilePerFolder == true)
                {
                    // The output folder is prepared even when the archive produced no messages.
                    folderpath = strToCreateDirectory(temp, iCount);
                }
                // When no message was parsed, nothing is extracted and no save is made for this
                // archive.
                if (iCount > 0)
                {
                    // Here the counter starts at 0. The first item shows as "item No.- 0", and the
                    // trial cap at i >= 25 lets messages 0 through 24, which is 25 in all, be
                    // processed.
                    int i = 0;
                    progressBar1.Invoke(new Action(() => this.progressBar1.Maximum = iCount));

                    foreach (var message in messages)
                    {
                        try
                        {
                            if (m_bool == true)
                            {
                                break;
                            }
                            if ((CForLaunchUp.m_bFreeVersion) || (CForLaunchUp.m_bExpiredVersion))
                            {
                                if (i >= 25)
                                {
                                    break;
                                }
                            }

                            this.progressBar1.Invoke(new Action(() => this.progressBar1.Value = i));
                            this.label1.Invoke(new Action(() => this.label1.Text = "Extracting item No.- " + i.ToString() + " of " + iCount));

                            // Each parsed mail is converted to a MAPI message so that its message
                            // class can pick the same branches as a loaded .msg file. Most mails
                            // from an archive come out as plain notes.
                            MapiMessage msg = MapiMessage.FromMailMessage(message);
                            string objSubject = msg.MessageClass;
                            if ((objSubject.Equals("IPM.Note")) || (objSubject.Equals("IPM.NOTE")) || (objSubject.Equals("IPM.Post")))
                            {

                                MapiMessage mapiMsg = msg;
                                GetEmailFromMapimessage(mapiMsg);
                            }
                            else if (objSubject.Equals("IPM.Contact"))
                            {
                                if (m_BoolContact == true)
                                {
                                    MapiContact mapiContact = (MapiContact)msg.ToMapiMessageItem();
                                    try
                                    {

                                        string Email1 = mapiContact.ElectronicAddresses.Email1.EmailAddress;

                                        if (Email1 != null)
                                        {
                                            add_address_to_list(Email1, "Contact");
                                        }

                                    }

                                    catch (Exception emailEx)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + emailEx.Message + "\n" + emailEx.StackTrace + "\n______________________________________\n\n\n");
                                        string ex = emailEx.Message;
                                    }

                                    try
                                    {

                                        string Email2 = mapiContact.ElectronicAddresses.Email2.EmailAddress;
                                        if (Email2 != null)
                                        {
                                            add_address_to_list(Email2, "Contact");
                                        }

                                    }

                                    catch (Exception emailEx)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + emailEx.Message + "\n" + emailEx.StackTrace + "\n______________________________________\n\n\n");
                                        string ex = emailEx.Message;
                                    }

                                    try
                                    {

                                        string Email3 = mapiContact.ElectronicAddresses.Email3.EmailAddress;
                                        if (Email3 != null)
                                        {
                                            add_address_to_list(Email3, "Contact");
                                        }

                                    }

                                    catch (Exception emailEx)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + emailEx.Message + "\n" + emailEx.StackTrace + "\n______________________________________\n\n\n");
                                        string ex = emailEx.Message;
                                    }

                                }
                            }
                            else if (objSubject.Equals("IPM.DistList"))
                            {
                                if (m_BoolContact == true)
                                {
                                    MapiDistributionList MapiDL = (MapiDistributionList)msg.ToMapiMessageItem();
                                    try

                                    {
                                        if (MapiDL.Members.Count > 0)
                                        {
                                            foreach (MapiDistributionListMember mb in MapiDL.Members)
                                            {
                                                if (mb.EmailAddress != null)
                                                {
                                                    add_address_to_list(mb.EmailAddress, "Contact");
                                                }
                                            }
                                        }
                                    }

                                    catch (Exception emailEx)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + emailEx.Message + "\n" + emailEx.StackTrace + "\n______________________________________\n\n\n");
                                        string ex = emailEx.Message;
                                    }
                                }
                            }
                            else if (objSubject.Equals("IPM.Task"))
                            {
                                if (m_BoolTask == true)
                                {
                                    MapiTask mt = (MapiTask)msg.ToMapiMessageItem();
                                    try
                                    {
                                        foreach (MapiRecipient rr in mt.Users.Attendees)
                                        {
                                            if (rr.EmailAddress != null)
                                            {
                                                add_address_to_list(rr.EmailAddress, "Task");
                                            }
                                        }
                                    }

                                    catch (Exception emailEx)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + emailEx.Message + "\n" + emailEx.StackTrace + "\n______________________________________\n\n\n");
                                        string ex = emailEx.Message;
                                    }

                                    try
                                    {
                                        foreach (MapiRecipient rr in mt.Recipients)
                                        {
                                            if (rr.EmailAddress != null)
                                            {
                                                add_address_to_list(rr.EmailAddress, "Task");
                                            }
                                        }
                                    }

                                    catch (Exception emailEx)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + emailEx.Message + "\n" + emailEx.StackTrace + "\n______________________________________\n\n\n");
                                        string ex = emailEx.Message;
                                    }
                                }
                            }
                            else if (objSubject.Equals("IPM.Appointment"))
                            {
                                if (m_BoolCalendar == true)
                                {
                                    MapiCalendar mc = (MapiCalendar)msg.ToMapiMessageItem();
                                    try
                                    {
                                        string orgemail = mc.Organizer.EmailAddress;
                                        if (orgemail != null)
                                        {
                                            add_address_to_list(orgemail, "Calendar");
                                        }

                                    }

                                    catch (Exception emailEx)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + emailEx.Message + "\n" + emailEx.StackTrace + "\n______________________________________\n\n\n");
                                        string ex = emailEx.Message;
                                    }

                                    try
                                    {
                                        foreach (MapiRecipient rr in mc.Recipients)
                                        {
                                            if (rr.EmailAddress != null)
                                            {
                                                add_address_to_list(rr.EmailAddress, "Calendar");
                                            }
                                        }
                                    }

                                    catch (Exception emailEx)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + emailEx.Message + "\n" + emailEx.StackTrace + "\n______________________________________\n\n\n");
                                        string ex = emailEx.Message;
                                    }

                                    try
                                    {

                                        foreach (MapiRecipient rr in mc.Attendees.AppointmentRecipients)
                                        {
                                            if (rr.EmailAddress != null)
                                            {
                                                add_address_to_list(rr.EmailAddress, "Calendar");
                                            }
                                        }
                                    }

                                    catch (Exception emailEx)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + emailEx.Message + "\n" + emailEx.StackTrace + "\n______________________________________\n\n\n");
                                        string ex = emailEx.Message;
                                    }
                                }
                            }
                            else if (objSubject.Equals("IPM.Activity"))
                            {
                                if (m_BoolJournal == true)
                                {
                                    MapiJournal mj = (MapiJournal)msg.ToMapiMessageItem();
                                    try
                                    {
                                        if (mj.Recipients.Count > 0)
                                        {
                                            foreach (MapiRecipient mr in mj.Recipients)
                                            {
                                                if (mr.RecipientType.Equals(MapiRecipientType.MAPI_BCC))
                                                {
                                                    string add = mr.EmailAddress;
                                                    if (add != null)
                                                    {
                                                        add_address_to_list(add, "Journal");
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    catch (Exception emailEx)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + emailEx.Message + "\n" + emailEx.StackTrace + "\n______________________________________\n\n\n");
                                        string ex = emailEx.Message;
                                    }
                                }
                            }
                            else
                            {
                                MapiMessage mapiMsg = msg;
                                GetEmailFromMapimessage(mapiMsg);
                            }
                        }
                        catch (Exception es)
                        {
                            // A failure on one message is logged and skipped. i still advances, so
                            // the trial cap also counts failed messages.
                            WriteLog(DateTime.Now.ToString() + "___" + es.Message + "\n" + es.StackTrace + "\n______________________________________\n\n\n");
                        }
                        i++;
                    }

                    // In per-archive mode the lists are saved in the format chosen by
                    // m_SaveFormat. Because this sits inside the count check, an empty archive
                    // writes nothing.
                    if (ExtractEmailAddresses.m_BoolFilePerFolder)
                    {
                        if (m_SaveFormat == "outlook")
                        {
                            save_email_addressescsv(folderpath);
                        }
                        else
                        {
                            save_email_addresses(folderpath);
                        }
                    }
                }
            }
            catch (Exception es)
            {
                WriteLog(DateTime.Now.ToString() + "___" + es.Message + "\n" + es.StackTrace + "\n______________________________________\n\n\n");
            }
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Releases the designer's component container only when called with disposing true, then
        /// lets the base Form release the window and its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
