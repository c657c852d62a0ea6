/*
 * Collects e-mail addresses from the message files listed under one folder node of a tree, for EML
 * files in the first method and EMLX files in the second. Both methods follow the same path: they
 * build an output path from MainFormCustom.m_MainPath and the node's path, and optionally clear
 * the shared address lists so that each folder gets its own result. They then load each file as a
 * MapiMessage, choose an extractor by message class, and feed addresses into add_address_to_list
 * or GetEmailFromMapimessage. At the end they save the lists when one file per folder is wanted,
 * and add the processed byte count to the usage total kept in CForLaunchUp.m_UsedSize and in the
 * registry. Progress is shown through Invoke calls, and every failure is written through WriteLog
 * instead of being raised to the caller.
 */
namespace BelsaNor
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;

    using Aspose.Words;
    using Aspose.Email.Mapi;
    using Aspose.Email;
    using Microsoft.Win32;
    using Aspose.Cells;

    public partial class MigrationLevel : Form
    {
        /// <summary>
        /// Add EML Folder
        /// </summary>
        public void ExportSearchEMLFolderAdd(TreeNode tr)
        {
            // Running total of the byte lengths of the files processed here. It grows only when
            // neither CForLaunchUp.m_bFreeVersion nor m_bExpiredVersion is set, and it is added to
            // the stored usage total after the loop.
            long iSize = 0;
            // The outer try covers building the path, so a node whose Tag is not a FolderIdGetSet
            // throws InvalidCastException at the cast below, is logged, and nothing else is done
            // for that node.
            try
            {
                // The node's Tag is expected to carry the list of file paths for this folder in
                // its files array.
                FolderIdGetSet getSetData = (FolderIdGetSet)tr.Tag;
                // Colons are stripped only from the node path, not from m_MainPath. For example,
                // m_MainPath "D:\Out" and node path "C:\Mail\Inbox" give "D:\Out\C\Mail\Inbox",
                // which is then split into the segments D:, Out, C, Mail and Inbox.
                string[] sPathName = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string destPath = "";
                // The segments are rejoined with single backslashes and each one is trimmed. Empty
                // segments in the middle of the path are dropped, so "a\\b" becomes "a\b".
                foreach (string sPathN in sPathName)
                {
                    // Empty segments are kept only at the very start. For "\\srv\x" the first
                    // empty segment sets "\", the second leaves it as "\", and then "srv" is
                    // appended to give "\\srv", so a UNC prefix survives.
                    if (sPathN == "")
                    {
                        if (destPath == "" || destPath == "\\")
                            destPath = "\\";
                    }
                    else
                    {
                        if (destPath == "")
                        {
                            destPath = sPathN.Trim();
                        }
                        else
                        {
                            // A trailing empty segment, as from a node path ending in a backslash,
                            // adds nothing, so the result never ends with a separator unless it is
                            // only "\".
                            destPath = destPath + "\\" + sPathN.Trim();
                        }
                    }
                }
                // The joined path goes through funToMakeDirAcceptable, and the returned value is
                // what strToCreateDirectory receives below.
                destPath = funToMakeDirAcceptable(destPath);
                // The inner try covers the UI updates, the file loop, saving and the registry
                // update. An exception anywhere here, for example a null files array at the Length
                // read, is logged, and the remaining steps for this folder are skipped.
                try
                {
                    // When a separate output is written for every folder, all address lists and
                    // the counter are emptied first, so this folder's file holds only its own
                    // addresses. Otherwise the lists keep what earlier calls added.
                    if (ExtractEmailAddresses.m_BoolFilePerFolder)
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
                    // Invoke runs the update on the thread that owns the label and waits for it,
                    // so this method can run on a worker thread. The label shows the full node
                    // path, and the tooltip below repeats it for paths too long to display.
                    labelMigratingFolder.Invoke(new Action(() =>
                    {
                        labelMigratingFolder.Text = tr.FullPath;
                    }));
                    labelMigratingFolder.Invoke(new Action(() =>
                    {
                        toolTip1.SetToolTip(this.labelMigratingFolder, tr.FullPath);
                    }));
                    string strDest = "";
                    // The total is the number of listed files, whether or not the loop reaches all
                    // of them. It is used both as the progress maximum and in the status text.
                    int iTotal = getSetData.files.Length;
                    if (ExtractEmailAddresses.m_BoolFilePerFolder)
                    {
                        // The output location is created only in per-folder mode, and strDest
                        // stays empty otherwise. It is created before any file is read, so a
                        // folder whose files all fail still gets its location and its empty save
                        // below.
                        strDest = strToCreateDirectory(destPath, iTotal);
                    }
                    // The counter is 1-based and matches the progress bar, which runs from 1 up to
                    // iTotal. With 10 files the bar shows values 1 to 10 against a maximum of 10.
                    int i = 1;
                    this.progressBar1.Invoke(new Action(() =>
                    {
                        this.progressBar1.Maximum = iTotal;
                    }));
                    // Each file is handled in its own try, so a file that cannot be loaded or cast
                    // is logged and the loop moves on to the next one.
                    foreach (string item in getSetData.files)
                    {
                        try
                        {
                            // m_bool is checked before each file. When it is true the loop ends
                            // early, but the save and registry steps after the loop still run for
                            // whatever was collected up to that point.
                            if (m_bool)
                            {
                                break;
                            }

                            // In free or expired mode the loop breaks when i reaches 25, so at
                            // most 24 files are read and no sizes are added. The empty branch
                            // simply lets items 1 to 24 through.
                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                            {
                                if (i < 25)
                                {

                                }
                                else
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // The file size is read before the file is loaded, so a file that
                                // later fails to parse still counts toward iSize.
                                FileInfo f = new FileInfo(item);
                                iSize = iSize + (int)f.Length;
                            }
                            // Because Invoke is synchronous, the lambda reads the current value of
                            // i before the increment at the end of the iteration.
                            this.progressBar1.Invoke(new Action(() =>
                            {
                                this.progressBar1.Value = i;
                            }));
                            this.label1.Invoke(new Action(() =>
                            {
                                label1.Text = "Extracting item No.- " + i.ToString() + " of " + iTotal.ToString();
                            }));

                            string[] sSplits = item.Split('\\');

                            // The load options are created for each file and passed to
                            // MapiMessage.Load, so the file is read through the EML loader of
                            // Aspose.Email.
                            EmlLoadOptions el = new EmlLoadOptions();
                            el.PreserveTnefAttachments = true;
                            string path = item;
                            // Paths longer than 248 characters get the \\?\ prefix, which lets the
                            // Windows file APIs accept paths beyond the usual length limit. A path
                            // that already contains the prefix is left unchanged.
                            if (path.Length > 248)
                            {
                                if (path.Contains(@"\\?\"))
                                {

                                }
                                else
                                {
                                    path = @"\\?\" + path;
                                }
                            }
                            // The loaded message's MessageClass string decides which extractor
                            // runs. The comparisons are exact and case-sensitive, and any class
                            // that matches none of the named ones falls through to the final else.
                            MapiMessage f1 = MapiMessage.Load(path, el);
                            string sType = f1.MessageClass;
                            // Plain notes and posts go straight to GetEmailFromMapimessage. The
                            // final else calls the same method, so variants such as
                            // "IPM.Note.SMIME" or other casings end up handled the same way.
                            if (sType.Equals("IPM.Note") || sType.Equals("IPM.NOTE") || sType.Equals("IPM.Post"))
                            {
                                MapiMessage mm = f1;
                                GetEmailFromMapimessage(mm);
                            }
                            else if (sType.Equals("IPM.Contact"))
                            {
                                // When m_BoolContact is false, contacts and distribution lists are
                                // skipped entirely and are not passed to the general message
                                // extractor.
                                if (m_BoolContact)
                                {
                                    // ToMapiMessageItem turns the message into its typed form, and
                                    // the cast assumes a contact. If the cast fails, the per-file
                                    // catch logs the error and skips this file.
                                    MapiContact mm = (MapiContact)f1.ToMapiMessageItem();
                                    try
                                    {
                                        // Each of the three e-mail slots is read in its own try. A
                                        // missing Email1, which throws on the chained property
                                        // access, is logged and does not stop Email2 or Email3
                                        // from being read.
                                        string s = mm.ElectronicAddresses.Email1.EmailAddress;
                                        if (s != null)
                                        {
                                            add_address_to_list(s, "Contact");
                                        }

                                    }
                                    catch (Exception ee)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ee.Message + "\n" + ee.StackTrace + "\n______________________________________\n\n\n");
                                        string s = ee.Message;
                                    }
                                    // Second e-mail slot. It is handled like the first, and a null
                                    // address is skipped without logging.
                                    try
                                    {
                                        string s = mm.ElectronicAddresses.Email2.EmailAddress;
                                        if (s != null)
                                        {
                                            add_address_to_list(s, "Contact");
                                        }

                                    }
                                    catch (Exception ee)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ee.Message + "\n" + ee.StackTrace + "\n______________________________________\n\n\n");
                                        string s = ee.Message;
                                    }
                                    // Third e-mail slot. All addresses found in a contact are
                                    // tagged "Contact".
                                    try
                                    {
                                        string s = mm.ElectronicAddresses.Email3.EmailAddress;
                                        if (s != null)
                                        {
                                            add_address_to_list(s, "Contact");
                                        }

                                    }
                                    catch (Exception ee)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ee.Message + "\n" + ee.StackTrace + "\n______________________________________\n\n\n");
                                        string s = ee.Message;
                                    }
                                }
                            }
                            else if (sType.Equals("IPM.DistList"))
                            {
                                if (m_BoolContact)
                                {
                                    // Distribution list members are also tagged "Contact". One
                                    // failing member access ends the member loop for this list,
                                    // because the try encloses the whole loop.
                                    MapiDistributionList cl = (MapiDistributionList)f1.ToMapiMessageItem();
                                    try
                                    {
                                        if (cl.Members.Count > 0)
                                        {
                                            foreach (var item2 in cl.Members)
                                            {
                                                if (item2.EmailAddress != null)
                                                {
                                                    add_address_to_list(item2.EmailAddress, "Contact");
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ee)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ee.Message + "\n" + ee.StackTrace + "\n______________________________________\n\n\n");
                                        string s = ee.Message;
                                    }
                                }
                            }
                            else if (sType.Equals("IPM.Task"))
                            {
                                // When m_BoolTask is set, tasks contribute addresses from two
                                // sources: the attendee list under Users and the message
                                // recipients. Each source is in its own try, so one can fail while
                                // the other still runs.
                                if (m_BoolTask)
                                {
                                    MapiTask mm = (MapiTask)f1.ToMapiMessageItem();
                                    try
                                    {
                                        // Attendees whose EmailAddress is null are skipped, and
                                        // the others are tagged "Task".
                                        foreach (MapiRecipient r in mm.Users.Attendees)
                                        {
                                            if (r.EmailAddress != null)
                                            {
                                                add_address_to_list(r.EmailAddress, "Task");
                                            }
                                        }
                                    }
                                    catch (Exception ee)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ee.Message + "\n" + ee.StackTrace + "\n______________________________________\n\n\n");
                                        string s = ee.Message;
                                    }
                                    try
                                    {
                                        // Task recipients are added in the same way. An address
                                        // already present in the attendee list is passed to
                                        // add_address_to_list a second time.
                                        foreach (MapiRecipient r in mm.Recipients)
                                        {
                                            if (r.EmailAddress != null)
                                            {
                                                add_address_to_list(r.EmailAddress, "Task");
                                            }
                                        }
                                    }
                                    catch (Exception ee)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ee.Message + "\n" + ee.StackTrace + "\n______________________________________\n\n\n");
                                        string s = ee.Message;
                                    }
                                }
                            }
                            else if (sType.Equals("IPM.Appointment"))
                            {
                                // When m_BoolCalendar is set, appointments contribute from three
                                // sources: the organizer, the recipients and the appointment
                                // attendees. Each is in its own try, all are tagged "Calendar",
                                // and the same address may be passed more than once.
                                if (m_BoolCalendar)
                                {
                                    MapiCalendar mm = (MapiCalendar)f1.ToMapiMessageItem();
                                    try
                                    {
                                        // A missing Organizer throws on the chained property
                                        // access and is logged, and the recipient and attendee
                                        // blocks below still run.
                                        string s = mm.Organizer.EmailAddress;
                                        if (s != null)
                                        {
                                            add_address_to_list(s, "Calendar");
                                        }
                                    }
                                    catch (Exception ee)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ee.Message + "\n" + ee.StackTrace + "\n______________________________________\n\n\n");
                                        string s = ee.Message;
                                    }
                                    try
                                    {
                                        foreach (MapiRecipient r in mm.Recipients)
                                        {
                                            if (r.EmailAddress != null)
                                            {
                                                add_address_to_list(r.EmailAddress, "Calendar");
                                            }
                                        }
                                    }
                                    catch (Exception ee)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ee.Message + "\n" + ee.StackTrace + "\n______________________________________\n\n\n");
                                        string s = ee.Message;
                                    }
                                    try
                                    {
                                        // Attendees are read from Attendees.AppointmentRecipients,
                                        // a separate collection from Recipients.
                                        foreach (MapiRecipient r in mm.Attendees.AppointmentRecipients)
                                        {
                                            if (r.EmailAddress != null)
                                            {
                                                add_address_to_list(r.EmailAddress, "Calendar");
                                            }
                                        }
                                    }
                                    catch (Exception ee)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ee.Message + "\n" + ee.StackTrace + "\n______________________________________\n\n\n");
                                        string s = ee.Message;
                                    }
                                }
                            }
                            else if (sType.Equals("IPM.Activity"))
                            {
                                // When m_BoolJournal is set, journal items contribute only
                                // recipients whose type is MAPI_BCC. To, CC and other recipient
                                // types on a journal item are not collected.
                                if (m_BoolJournal)
                                {
                                    MapiJournal mm = (MapiJournal)f1.ToMapiMessageItem();
                                    try
                                    {
                                        // The Count check guards the loop, and an empty recipient
                                        // list adds nothing.
                                        if (mm.Recipients.Count > 0)
                                        {
                                            foreach (var item2 in mm.Recipients)
                                            {
                                                if (item2.RecipientType.Equals(MapiRecipientType.MAPI_BCC))
                                                {
                                                    string s = item2.EmailAddress;
                                                    if (s != null)
                                                    {
                                                        add_address_to_list(s, "Journal");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ee)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ee.Message + "\n" + ee.StackTrace + "\n______________________________________\n\n\n");
                                        string s = ee.Message;
                                    }
                                }
                            }
                            else
                            {
                                // Every message class not named above goes through the general
                                // message extractor, the same one used for notes.
                                MapiMessage mm = f1;
                                GetEmailFromMapimessage(mm);
                            }
                        }
                        catch (Exception ee)
                        {
                            // The log entry is the timestamp, "___", the message and the stack
                            // trace, followed by a separator line. The increment below still runs,
                            // so the progress count stays aligned with the file list.
                            WriteLog(DateTime.Now.ToString() + "___" + ee.Message + "\n" + ee.StackTrace + "\n______________________________________\n\n\n");
                        }
                        i++;
                    }
                    // The lists are saved only in per-folder mode, into strDest. A folder whose
                    // loop was stopped early still gets a file with the addresses gathered before
                    // the stop.
                    if (ExtractEmailAddresses.m_BoolFilePerFolder)
                    {
                        // An m_SaveFormat of "outlook" selects save_email_addressescsv, and any
                        // other value selects save_email_addresses.
                        if (m_SaveFormat == "outlook")
                        {
                            save_email_addressescsv(strDest);
                        }
                        else
                        {
                            save_email_addresses(strDest);
                        }
                    }
                    // The usage total is updated only when neither CForLaunchUp.m_bFreeVersion nor
                    // m_bExpiredVersion is set, which is also the only mode in which iSize grows.
                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                    {
                        // The update applies only when MainFormCustom.m_ViewType is one of the six
                        // listed EML, MSG or EMLX file or folder views. The comparison is exact,
                        // so any other view type leaves the stored total unchanged.
                        if (MainFormCustom.m_ViewType.Equals("EML Folder") || (MainFormCustom.m_ViewType.Equals("MSG Folder")) || (MainFormCustom.m_ViewType.Equals("EMLX Folder")) || MainFormCustom.m_ViewType.Equals("EML File") || (MainFormCustom.m_ViewType.Equals("MSG File")) || (MainFormCustom.m_ViewType.Equals("EMLX File")))
                        {
                            // A zero total, as with an empty folder or a loop stopped before the
                            // first file, skips the registry work.
                            if (iSize > 0)
                            {

                                // The machine-wide key is looked up first under SOFTWARE\Microsoft
                                // and then under the WOW6432Node path, which is where a 32-bit
                                // registry view places it on 64-bit Windows. Both lookups open the
                                // key for writing.
                                var key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\" + "KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                if (key == null)
                                {
                                    key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\" + "KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                }
                                // A second copy of the same value is written under the current
                                // user's hive.
                                var key1 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\" + "KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                                // The in-memory total is increased before the registry writes. If
                                // neither lookup finds the key, the SetValue call below throws and
                                // the inner catch logs it, but m_UsedSize already includes this
                                // folder.
                                CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + iSize;
                                string v12 = CForLaunchUp.m_UsedSize.ToString();
                                // The decimal string of the new total is encrypted with
                                // AesOperation.Encrypt, using the IV and key from funToIV and
                                // funToAESKEY. The result is stored under the value name "v12" in
                                // both keys.
                                v12 = AesOperation.Encrypt(v12, funToIV(), funToAESKEY());
                                key.SetValue("v12", v12);
                                key1.SetValue("v12", v12);
                            }
                        }
                    }
                }
                catch (Exception ee)
                {
                    // Catches failures from the loop setup, the save and the registry update for
                    // this folder. The method then returns normally.
                    WriteLog(DateTime.Now.ToString() + "___" + ee.Message + "\n" + ee.StackTrace + "\n______________________________________\n\n\n");
                }
            }
            catch (Exception ee)
            {
                // Catches failures from the cast and path building. The method never lets an
                // exception reach its caller.
                WriteLog(DateTime.Now.ToString() + "___" + ee.Message + "\n" + ee.StackTrace + "\n______________________________________\n\n\n");
            }
        }





        /// <summary>
        /// Add EMLX Folder
        /// </summary>
        public void ExportSearchEMLXFolderAdd(TreeNode tr)
        {
            // Same steps as ExportSearchEMLFolderAdd, except that files are read with the EMLX
            // loader. Here too the byte total grows only in the unlimited mode and later updates
            // the stored usage total.
            long iSize = 0;
            try
            {
                // A Tag that is not a FolderIdGetSet throws at this cast, and the outer catch logs
                // it.
                FolderIdGetSet getSetData = (FolderIdGetSet)tr.Tag;
                // For example, m_MainPath "E:\Res" and node path "C:\Mac\Mail" give the segments
                // E:, Res, C, Mac and Mail, which are rejoined as "E:\Res\C\Mac\Mail".
                string[] sPathName = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string destPath = "";
                foreach (string sPathN in sPathName)
                {
                    if (sPathN == "")
                    {
                        // Leading empty segments collapse to a single "\", so a path starting with
                        // "\\" keeps its double backslash once the next named segment is appended.
                        if (destPath == "" || destPath == "\\")
                            destPath = "\\";
                    }
                    else
                    {
                        if (destPath == "")
                        {
                            destPath = sPathN.Trim();
                        }
                        else
                        {
                            destPath = destPath + "\\" + sPathN.Trim();
                        }
                    }
                }
                // The rejoined path is passed through funToMakeDirAcceptable, and that result
                // becomes the base for the per-folder output.
                destPath = funToMakeDirAcceptable(destPath);
                try
                {
                    // In per-folder mode the shared lists are cleared so that addresses from
                    // earlier folders do not appear in this folder's output.
                    if (ExtractEmailAddresses.m_BoolFilePerFolder)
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
                    // The label and tooltip are set through Invoke so that this method can run off
                    // the UI thread.
                    labelMigratingFolder.Invoke(new Action(() =>
                    {
                        labelMigratingFolder.Text = tr.FullPath;
                    }));
                    labelMigratingFolder.Invoke(new Action(() =>
                    {
                        toolTip1.SetToolTip(this.labelMigratingFolder, tr.FullPath);
                    }));
                    string strDest = "";
                    int iTotal = getSetData.files.Length;
                    if (ExtractEmailAddresses.m_BoolFilePerFolder)
                    {
                        // The output location is needed only when each folder is saved separately,
                        // and strDest is otherwise left empty.
                        strDest = strToCreateDirectory(destPath, iTotal);
                    }
                    int i = 1;
                    // The progress maximum is the full file count, even when the limited mode or
                    // m_bool stops the loop early.
                    this.progressBar1.Invoke(new Action(() =>
                    {
                        this.progressBar1.Maximum = iTotal;
                    }));
                    foreach (string item in getSetData.files)
                    {
                        try
                        {
                            // Setting m_bool stops the loop before the next file, and the
                            // collected addresses are still saved below.
                            if (m_bool)
                            {
                                break;
                            }

                            // In free or expired mode, at most 24 files are read before the loop
                            // breaks.
                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                            {
                                if (i < 25)
                                {

                                }
                                else
                                {
                                    break;
                                }
                            }
                            else
                            {
                                FileInfo f = new FileInfo(item);
                                // File sizes are summed only in the unlimited mode, and only for
                                // files that the loop reaches.
                                iSize = iSize + (int)f.Length;
                            }
                            this.progressBar1.Invoke(new Action(() =>
                            {
                                this.progressBar1.Value = i;
                            }));
                            this.label1.Invoke(new Action(() =>
                            {
                                label1.Text = "Extracting item No.- " + i.ToString() + " of " + iTotal.ToString();
                            }));

                            string[] sSplits = item.Split('\\');

                            // EMLX files are loaded with EmlxLoadOptions instead of the EML
                            // options, and the rest of the item handling is the same as in the EML
                            // method.
                            EmlxLoadOptions el = new EmlxLoadOptions();
                            el.PreserveEmbeddedMessageFormat = true;
                            string path = item;
                            // The same 248-character rule applies: longer paths are given the \\?\
                            // prefix unless it is already present.
                            if (path.Length > 248)
                            {
                                if (path.Contains(@"\\?\"))
                                {

                                }
                                else
                                {
                                    path = @"\\?\" + path;
                                }
                            }
                            // A file that cannot be loaded throws here, the per-file catch logs
                            // it, and the loop continues with the next file.
                            MapiMessage f1 = MapiMessage.Load(path, el);
                            string sType = f1.MessageClass;
                            // Notes and posts, and every class not matched below, go to
                            // GetEmailFromMapimessage.
                            if (sType.Equals("IPM.Note") || sType.Equals("IPM.NOTE") || sType.Equals("IPM.Post"))
                            {
                                MapiMessage mm = f1;
                                GetEmailFromMapimessage(mm);
                            }
                            else if (sType.Equals("IPM.Contact"))
                            {
                                // When contacts are disabled, contact items add nothing at all.
                                if (m_BoolContact)
                                {
                                    MapiContact mm = (MapiContact)f1.ToMapiMessageItem();
                                    try
                                    {
                                        // The three contact slots are read independently, so a
                                        // failure in one does not lose the others.
                                        string s = mm.ElectronicAddresses.Email1.EmailAddress;
                                        if (s != null)
                                        {
                                            add_address_to_list(s, "Contact");
                                        }

                                    }
                                    catch (Exception ee)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ee.Message + "\n" + ee.StackTrace + "\n______________________________________\n\n\n");
                                        string s = ee.Message;
                                    }
                                    try
                                    {
                                        string s = mm.ElectronicAddresses.Email2.EmailAddress;
                                        if (s != null)
                                        {
                                            add_address_to_list(s, "Contact");
                                        }

                                    }
                                    catch (Exception ee)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ee.Message + "\n" + ee.StackTrace + "\n______________________________________\n\n\n");
                                        string s = ee.Message;
                                    }
                                    try
                                    {
                                        string s = mm.ElectronicAddresses.Email3.EmailAddress;
                                        if (s != null)
                                        {
                                            add_address_to_list(s, "Contact");
                                        }

                                    }
                                    catch (Exception ee)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ee.Message + "\n" + ee.StackTrace + "\n______________________________________\n\n\n");
                                        string s = ee.Message;
                                    }
                                }
                            }
                            else if (sType.Equals("IPM.DistList"))
                            {
                                if (m_BoolContact)
                                {
                                    // Distribution list members are tagged "Contact", and members
                                    // without an address are skipped.
                                    MapiDistributionList cl = (MapiDistributionList)f1.ToMapiMessageItem();
                                    try
                                    {
                                        if (cl.Members.Count > 0)
                                        {
                                            foreach (var item2 in cl.Members)
                                            {
                                                if (item2.EmailAddress != null)
                                                {
                                                    add_address_to_list(item2.EmailAddress, "Contact");
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ee)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ee.Message + "\n" + ee.StackTrace + "\n______________________________________\n\n\n");
                                        string s = ee.Message;
                                    }
                                }
                            }
                            else if (sType.Equals("IPM.Task"))
                            {
                                if (m_BoolTask)
                                {
                                    // Task attendees and task recipients are read in separate try
                                    // blocks and tagged "Task".
                                    MapiTask mm = (MapiTask)f1.ToMapiMessageItem();
                                    try
                                    {
                                        foreach (MapiRecipient r in mm.Users.Attendees)
                                        {
                                            if (r.EmailAddress != null)
                                            {
                                                add_address_to_list(r.EmailAddress, "Task");
                                            }
                                        }
                                    }
                                    catch (Exception ee)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ee.Message + "\n" + ee.StackTrace + "\n______________________________________\n\n\n");
                                        string s = ee.Message;
                                    }
                                    try
                                    {
                                        foreach (MapiRecipient r in mm.Recipients)
                                        {
                                            if (r.EmailAddress != null)
                                            {
                                                add_address_to_list(r.EmailAddress, "Task");
                                            }
                                        }
                                    }
                                    catch (Exception ee)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ee.Message + "\n" + ee.StackTrace + "\n______________________________________\n\n\n");
                                        string s = ee.Message;
                                    }
                                }
                            }
                            else if (sType.Equals("IPM.Appointment"))
                            {
                                if (m_BoolCalendar)
                                {
                                    // The organizer, recipients and appointment attendees of an
                                    // appointment are each read in a separate try block and tagged
                                    // "Calendar".
                                    MapiCalendar mm = (MapiCalendar)f1.ToMapiMessageItem();
                                    try
                                    {
                                        string s = mm.Organizer.EmailAddress;
                                        if (s != null)
                                        {
                                            add_address_to_list(s, "Calendar");
                                        }
                                    }
                                    catch (Exception ee)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ee.Message + "\n" + ee.StackTrace + "\n______________________________________\n\n\n");
                                        string s = ee.Message;
                                    }
                                    try
                                    {
                                        foreach (MapiRecipient r in mm.Recipients)
                                        {
                                            if (r.EmailAddress != null)
                                            {
                                                add_address_to_list(r.EmailAddress, "Calendar");
                                            }
                                        }
                                    }
                                    catch (Exception ee)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ee.Message + "\n" + ee.StackTrace + "\n______________________________________\n\n\n");
                                        string s = ee.Message;
                                    }
                                    try
                                    {
                                        foreach (MapiRecipient r in mm.Attendees.AppointmentRecipients)
                                        {
                                            if (r.EmailAddress != null)
                                            {
                                                add_address_to_list(r.EmailAddress, "Calendar");
                                            }
                                        }
                                    }
                                    catch (Exception ee)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ee.Message + "\n" + ee.StackTrace + "\n______________________________________\n\n\n");
                                        string s = ee.Message;
                                    }
                                }
                            }
                            else if (sType.Equals("IPM.Activity"))
                            {
                                if (m_BoolJournal)
                                {
                                    // Only BCC-type recipients of a journal item are collected,
                                    // under the tag "Journal".
                                    MapiJournal mm = (MapiJournal)f1.ToMapiMessageItem();
                                    try
                                    {
                                        if (mm.Recipients.Count > 0)
                                        {
                                            foreach (var item2 in mm.Recipients)
                                            {
                                                if(item2.RecipientType.Equals(MapiRecipientType.MAPI_BCC))
                                                {
                                                    string s=item2.EmailAddress;
                                                    if (s !=null)
                                                    {
                                                        add_address_to_list(s, "Journal");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ee)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ee.Message + "\n" + ee.StackTrace + "\n______________________________________\n\n\n");
                                        string s = ee.Message;
                                    }
                                }
                            }
                            else
                            {
                                MapiMessage mm = f1;
                                GetEmailFromMapimessage(mm);
                            }
                        }
                        catch (Exception ee)
                        {
                            // The failure is logged, and i still advances, so the progress text
                            // keeps counting through failed files.
                            WriteLog(DateTime.Now.ToString() + "___" + ee.Message + "\n" + ee.StackTrace + "\n______________________________________\n\n\n");
                        }
                        i++;
                    }
                    // The lists are saved in the format chosen by m_SaveFormat, with "outlook"
                    // going to the CSV routine.
                    if (ExtractEmailAddresses.m_BoolFilePerFolder)
                    {
                        if (m_SaveFormat == "outlook")
                        {
                            save_email_addressescsv(strDest);
                        }
                        else
                        {
                            save_email_addresses(strDest);
                        }
                    }
                    // The registry update runs only in the unlimited mode, for the six listed view
                    // types, and when a nonzero size was summed.
                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                    {
                        if (MainFormCustom.m_ViewType.Equals("EML Folder") || (MainFormCustom.m_ViewType.Equals("MSG Folder")) || (MainFormCustom.m_ViewType.Equals("EMLX Folder")) || MainFormCustom.m_ViewType.Equals("EML File") || (MainFormCustom.m_ViewType.Equals("MSG File")) || (MainFormCustom.m_ViewType.Equals("EMLX File")))
                        {
                            if (iSize > 0)
                            {

                                // The machine key is tried first under the standard path and then
                                // under WOW6432Node.
                                var key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\" + "KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                if (key == null)
                                {
                                    key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\" + "KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                }
                                var key1 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\" + "KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                                // The new total is the stored total plus this folder's bytes. For
                                // example, 5000 plus 1200 gives 6200, which is encrypted and
                                // written to both keys as "v12".
                                CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + iSize;
                                string v12 = CForLaunchUp.m_UsedSize.ToString();
                                v12 = AesOperation.Encrypt(v12, funToIV(), funToAESKEY());
                                key.SetValue("v12", v12);
                                key1.SetValue("v12", v12);
                            }
                        }
                    }
                }
                catch (Exception ee)
                {
                    // Any failure in the loop setup, saving or registry writes ends the work for
                    // this folder and is logged.
                    WriteLog(DateTime.Now.ToString() + "___" + ee.Message + "\n" + ee.StackTrace + "\n______________________________________\n\n\n");
                }
            }
            catch (Exception ee)
            {
                // Failures in the cast or path building are logged, and the method returns without
                // processing any file.
                WriteLog(DateTime.Now.ToString() + "___" + ee.Message + "\n" + ee.StackTrace + "\n______________________________________\n\n\n");
            }
        }
    }
}
