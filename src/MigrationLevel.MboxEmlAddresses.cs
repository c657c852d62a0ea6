/*
 * Walks folders of .eml files, loads each file as a MAPI item with Aspose.Email and feeds the
 * addresses it finds into the form's shared address collections through add_address_to_list or
 * GetEmailFromMapimessage, grouped as Contact, Task, Calendar or Journal where the item type calls
 * for it. ExportMBOXFolderAdd handles one directory, and ExportRecurseEMLFolderAdd handles a tree
 * node and then calls itself for every child node. Both methods marshal label, tooltip and
 * progress updates to the UI thread with Invoke, stop early when m_bool is set, and cap free or
 * expired versions at 24 items per folder. When m_BoolFilePerFolder is set, the collections are
 * cleared before each folder and saved after it. Paid versions add the bytes they read to an
 * AES-encrypted running total stored in the registry.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using Microsoft.Win32;
using Aspose.Cells;


namespace BelsaNor
{
    public partial class MigrationLevel : Form
    {
        #region ExportMBOXFolder

        /// <summary>
        /// Extracts addresses from every *.eml file directly inside sDir; subfolders are not
        /// visited. dDir is the output root, which is only used when one output file is written per
        /// folder. Errors on single items are logged and the loop moves on, while any other error
        /// ends the method through the outer catch, which also logs it.
        /// </summary>
        public void ExportMBOXFolderAdd(string dDir, string sDir)
        {
            // Holds the byte total of the files read in this call. It only grows in paid versions
            // and is added to the stored usage at the end.
            long mUsedSize = 0;
            try
            {


                // In per-folder mode every address collection and the counter start empty, so each
                // saved file holds only this folder's addresses. In the other mode they keep
                // accumulating across calls.
                if (ExtractEmailAddresses.m_BoolFilePerFolder)
                {
                    EABCC.Clear(); EACalendar.Clear(); EACC.Clear(); EATask.Clear(); EAContact.Clear();
                    EATo.Clear(); EAFrom.Clear(); EAMH.Clear(); EAMB.Clear(); EAJournal.Clear();
                    emailAddressesCounter.Clear();
                }


                // Invoke runs the update on the thread that owns the control and waits for it, so
                // this method can run on a worker thread without touching controls directly.
                labelMigratingFolder.Invoke(new Action(() =>
                {
                    labelMigratingFolder.Text = sDir;
                }));

                labelMigratingFolder.Invoke(new Action(() =>
                {
                    toolTip1.SetToolTip(labelMigratingFolder, sDir);
                }));

                // dDir1 stays empty unless per-folder mode asks strToCreateDirectory for an output
                // directory, and only that mode reads it later.
                string dDir1 = "";
                string myKey = "*.eml";
                // The files are counted here to size the progress bar. GetFiles is called again
                // for the loop and once more after it, so a file added or removed in between can
                // make the count differ from the items actually visited.
                int iTotal = Directory.GetFiles(sDir, myKey).Length;
                //Start progress bar
                if (ExtractEmailAddresses.m_BoolFilePerFolder)
                {
                    dDir1 = strToCreateDirectory(dDir, iTotal);
                }

                // The 1-based item counter drives the progress value, the status text and the
                // free-version cap. It starts at 1 so that the last file sets the bar exactly to
                // Maximum, which is iTotal.
                int i = 1;
                progressBar1.Invoke(new Action(() =>
                {
                    progressBar1.Maximum = iTotal;
                }));

                // With no matching files the loop body never runs, the bar keeps Maximum 0, and
                // nothing is saved, because the same count is checked again below.
                foreach (string fileName in Directory.GetFiles(sDir, myKey))
                {

                    try
                    {
                        // The cancel flag is checked before each file. Breaking here skips the
                        // rest of the folder but still runs the save and usage steps that follow
                        // the loop.
                        if (m_bool)
                            break;

                        #region Free Version PageLimitation
                        // Free or expired versions process items 1 to 24 and break when i reaches
                        // 25, so at most 24 files per folder are read. Paid versions instead add
                        // each file's length to mUsedSize.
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
                            FileInfo info = new FileInfo(fileName);
                            // The length is cast to int before it is added to the long total.
                            mUsedSize = mUsedSize + (int)info.Length;


                        }
                        #endregion
                        #region UpdateProgressBar
                        // Invoke is synchronous, so the lambda reads the current value of i before
                        // the loop moves it forward.
                        progressBar1.Invoke(new Action(() =>
                        {
                            progressBar1.Value = i;
                        }));

                        label1.Invoke(new Action(() =>
                        {
                            label1.Text = "Extracting item No.- " + i.ToString() + " of " + iTotal.ToString();
                        }));
                        #endregion
                        string[] strSplit1 = fileName.Split('\\');

                        // PreserveTnefAttachments keeps TNEF (winmail.dat style) content when
                        // Aspose converts the EML into a MapiMessage.
                        EmlLoadOptions loadingOptions = new EmlLoadOptions() { PreserveTnefAttachments = true };

                        // Handle long path names
                        string targetFilePath = fileName;
                        // Paths longer than 248 characters get the Win32 \\?\ prefix, which lifts
                        // the classic path length limit for the load call. Paths that already
                        // contain the prefix are left unchanged so it is not added twice.
                        if (targetFilePath.Length > 248 &&  !targetFilePath.Contains(@"\\?\"))
                        {
                            targetFilePath = "\\\\?\\"+targetFilePath;
                        }

                        // Loading a corrupt or unreadable file throws here, and the per-item catch
                        // below logs it and moves to the next file.
                        MapiMessage message1 = MapiMessage.Load(targetFilePath, loadingOptions);
                        string messageClass = message1.MessageClass;
                        // The checks compare exact, case-sensitive strings, which is why both
                        // IPM.Note and IPM.NOTE are listed. A class such as IPM.Note.SMIME matches
                        // none of the branches and reaches the final else, which also calls
                        // GetEmailFromMapimessage.
                        if (messageClass.Equals("IPM.Note") || messageClass.Equals("IPM.NOTE") || messageClass.Equals("IPM.Post"))
                        {
                            MapiMessage message = message1;
                            GetEmailFromMapimessage(message);
                        }
                        else if (messageClass.Equals("IPM.Contact"))
                        {
                            // Contacts are only read when the contact option is on. Otherwise the
                            // item is skipped and adds no addresses.
                            if (m_BoolContact)
                            {
                                // ToMapiMessageItem converts the message into its typed item, and
                                // the cast relies on the message class checked above.
                                MapiContact cont = (MapiContact)message1.ToMapiMessageItem();
                                // Each of the three contact address slots has its own try, so a
                                // missing or failing Email1 does not stop Email2 and Email3 from
                                // being read. Null addresses are skipped.
                                try
                                {
                                    string email1 = cont.ElectronicAddresses.Email1.EmailAddress;
                                    if (email1 != null)
                                    {
                                        add_address_to_list(email1, "Contact");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                }
                                try
                                {
                                    string email2 = cont.ElectronicAddresses.Email2.EmailAddress;
                                    if (email2 != null)
                                    {
                                        add_address_to_list(email2, "Contact");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                }
                                try
                                {
                                    string email3 = cont.ElectronicAddresses.Email3.EmailAddress;
                                    if (email3 != null)
                                    {
                                        add_address_to_list(email3, "Contact");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                }


                            }
                        }
                        else if (messageClass.Equals("IPM.DistList"))
                        {
                            // Distribution lists fall under the same contact option as contacts,
                            // and every member address is recorded with the Contact category.
                            if (m_BoolContact)
                            {
                                MapiDistributionList dlist = (MapiDistributionList)message1.ToMapiMessageItem();
                                try
                                {
                                    if (dlist.Members.Count > 0)
                                    {
                                        foreach (Aspose.Email.Mapi.MapiDistributionListMember m in dlist.Members)
                                        {
                                            string email = m.EmailAddress;
                                            if (email != null)
                                            {
                                                add_address_to_list(email, "Contact");
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                }


                            }
                        }
                        else if (messageClass.Equals("IPM.Task"))
                        {
                            // For tasks, the attendees and the recipients are read in separate try
                            // blocks, so a failure in one list still lets the other be collected.
                            if (m_BoolTask)
                            {
                                MapiTask tsk = (MapiTask)message1.ToMapiMessageItem();
                                try
                                {
                                    foreach (MapiRecipient recep in tsk.Users.Attendees)
                                    {
                                        var email = recep.EmailAddress;
                                        if (email != null)
                                        {
                                            add_address_to_list(email, "Task");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                }
                                try
                                {
                                    foreach (MapiRecipient recep in tsk.Recipients)
                                    {
                                        var email = recep.EmailAddress;
                                        if (email != null)
                                        {
                                            add_address_to_list(email, "Task");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                }

                            }
                        }

                        else if (messageClass.Equals("IPM.Appointment"))
                        {
                            // Appointments give up to three sources: the organizer, the recipients
                            // and the appointment attendees. Each is read in its own try, so one
                            // failure does not drop the others. One address can show up in more
                            // than one list, and this code passes each one to add_address_to_list
                            // every time it is found.
                            if (m_BoolCalendar)
                            {
                                MapiCalendar cal = (MapiCalendar)message1.ToMapiMessageItem();
                                try
                                {
                                    string email = cal.Organizer.EmailAddress;
                                    if (email != null)
                                    {
                                        add_address_to_list(email, "Calendar");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                }
                                try
                                {
                                    foreach (Aspose.Email.Mapi.MapiRecipient l in cal.Recipients)
                                    {
                                        var email = l.EmailAddress;
                                        if (email != null)
                                        {
                                            add_address_to_list(email, "Calendar");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                }
                                try
                                {
                                    foreach (Aspose.Email.Mapi.MapiRecipient l in cal.Attendees.AppointmentRecipients)
                                    {
                                        var email = l.EmailAddress;
                                        if (email != null)
                                        {
                                            add_address_to_list(email, "Calendar");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                }

                            }
                        }
                        else if (messageClass.Equals("IPM.Activity"))
                        {
                            // Journal items (IPM.Activity) only add recipients whose type is
                            // MAPI_ORIG, so other recipient types on the entry are ignored.
                            if (m_BoolJournal)
                            {
                                MapiJournal janr = (MapiJournal)message1.ToMapiMessageItem();
                                try
                                {
                                    if (janr.Recipients.Count > 0)
                                    {
                                        foreach (MapiRecipient recep in janr.Recipients)
                                        {
                                            if (recep.RecipientType.Equals(MapiRecipientType.MAPI_ORIG))
                                            {
                                                string email = recep.EmailAddress;
                                                if (email != null)
                                                {
                                                    add_address_to_list(email, "Journal");
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                }

                            }
                        }
                        else
                        {
                            // Any other message class is treated like a note, so unknown item
                            // kinds still have their addresses read from the generic message.
                            GetEmailFromMapimessage(message1);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one file is logged with a timestamp and stack trace, and
                        // the loop continues. Because i++ sits outside the try, the counter still
                        // moves forward for a failed file.
                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");

                    }
                    i++;
                }
                // In per-folder mode the collected addresses are written to dDir1 right after the
                // folder is processed, but only if the folder still holds .eml files when it is
                // listed again.
                if (ExtractEmailAddresses.m_BoolFilePerFolder)
                {
                    if (Directory.GetFiles(sDir, myKey).Length != 0)
                    {
                        // The save format decides the writer: the value "outlook" goes to
                        // save_email_addressescsv, and any other value goes to
                        // save_email_addresses.
                        if (m_SaveFormat == "outlook")
                        {
                            save_email_addressescsv(dDir1);
                        }
                        else
                        {
                            save_email_addresses(dDir1);
                        }
                    }
                }

                // Usage is only recorded for paid versions, matching the branch above that is the
                // only place mUsedSize grows. Only the MBOX views are counted in this method.
                if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                {
                    if (MainFormCustom.m_ViewType.Equals("MBOX Folder") || MainFormCustom.m_ViewType.Equals("MBOX Root Folder"))
                    {
                        // If mUsedSize is zero (no files, an immediate cancel, or all files
                        // empty), the registry is not touched.
                        if (mUsedSize > 0)
                        {
                            // The machine-wide key is opened for writing under the native path
                            // first and under the WOW6432Node path if that fails. The user key
                            // under HKEY_CURRENT_USER receives the same value.
                            RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                            if (key == null)
                            {
                                key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                            }
                            RegistryKey key1 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                            // The folder's bytes are added to the process-wide total before it is
                            // stored. For example, a stored 1000 plus a folder of 500 bytes writes
                            // 1500, so the value always reflects the running sum and not just this
                            // folder.
                            CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + mUsedSize;
                            string value = CForLaunchUp.m_UsedSize.ToString();
                            // The total is written as AES-encrypted text under the value name v12,
                            // using the IV and key from funToIV and funToAESKEY.
                            value = AesOperation.Encrypt(value, funToIV(), funToAESKEY());
                            key.SetValue("v12", value);
                            key1.SetValue("v12", value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure outside the per-item handling, such as an unreadable directory or a
                // registry write error, is logged and ends this folder without being rethrown.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
            }
        }

        #endregion

        #region ExportRecurseEMLFolder

        /// <summary>
        /// Processes the folder held by tree node tr, then calls itself for every child node. dDir
        /// is extended with each child's last path segment, so the output layout follows the tree.
        /// </summary>
        public void ExportRecurseEMLFolderAdd(string dDir, TreeNode tr)
        {
            // The byte total is local to each call, so every folder in the recursion is added to
            // the stored usage on its own after it finishes.
            long mUsedSize = 0;
            try
            {

                // Only nodes whose state image index is 1 or 2 are extracted. Other nodes are
                // skipped, but their children are still visited below.
                if (tr.StateImageIndex == 1 || tr.StateImageIndex == 2)
                {
                    // The node's Tag must be a FolderIdGetSet. Its Path is the directory that is
                    // scanned and shown in the status label.
                    FolderIdGetSet objSubNode = (FolderIdGetSet)tr.Tag;
                    // Per-folder mode resets every address collection, so each node's saved output
                    // holds only that node's addresses.
                    if (ExtractEmailAddresses.m_BoolFilePerFolder)
                    {
                        EABCC.Clear(); EACalendar.Clear(); EACC.Clear(); EATask.Clear(); EAContact.Clear();
                        EATo.Clear(); EAFrom.Clear(); EAMH.Clear(); EAMB.Clear(); EAJournal.Clear();
                        emailAddressesCounter.Clear();
                    }


                    labelMigratingFolder.Invoke(new Action(() =>
                    {
                        labelMigratingFolder.Text = objSubNode.Path;
                    }));

                    labelMigratingFolder.Invoke(new Action(() =>
                    {
                        toolTip1.SetToolTip(labelMigratingFolder, objSubNode.Path);
                    }));

                    string dDir1 = "";
                    string myKey = "*.eml";
                    // The count sets the progress maximum and is passed to strToCreateDirectory
                    // together with the output root.
                    int iTotal = Directory.GetFiles(objSubNode.Path, myKey).Length;

                    if (ExtractEmailAddresses.m_BoolFilePerFolder)
                    {
                        dDir1 = strToCreateDirectory(dDir, iTotal);
                    }


                    //Start progress bar
                    int i = 1;
                    progressBar1.Invoke(new Action(() =>
                    {
                        progressBar1.Maximum = iTotal;
                    }));

                    // The files are listed again for the loop. The handling of each file below is
                    // the same as in ExportMBOXFolderAdd.
                    foreach (string fileName in Directory.GetFiles(objSubNode.Path, myKey))
                    {
                        try
                        {


                            // The cancel flag is checked before each file, and again before each
                            // child node further down.
                            if (m_bool)
                                break;

                            #region free version Page Limitation
                            // Free or expired versions stop at the 25th item, so at most 24 files
                            // are read per node. Paid versions add up file sizes for the usage
                            // total.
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
                                FileInfo info = new FileInfo(fileName);
                                mUsedSize = mUsedSize + (int)info.Length;


                            }
                            #endregion

                            #region UpdateProgressBar
                            // The bar value equals the 1-based item number, so the last file fills
                            // the bar to iTotal.
                            progressBar1.Invoke(new Action(() =>
                            {
                                progressBar1.Value = i;
                            }));

                            label1.Invoke(new Action(() =>
                            {
                                label1.Text = "Extracting item No.- " + i.ToString() + " of " + iTotal.ToString();
                            }));
                            #endregion

                            string[] strSplit1 = fileName.Split('\\');
                            EmlLoadOptions loadingOptions = new EmlLoadOptions() { PreserveTnefAttachments = true };

                            // Handle long path names
                            string targetFilePath = fileName;

                            // The \\?\ prefix is only added to paths over 248 characters that do
                            // not already contain it.
                            if (targetFilePath.Length > 248 && !targetFilePath.Contains(@"\\?\"))
                            {
                                targetFilePath = "\\\\?\\" + targetFilePath;
                            }

                            // A load failure is caught by the per-item catch, so one bad file does
                            // not stop the folder.
                            MapiMessage message1 = MapiMessage.Load(targetFilePath, loadingOptions);
                            string messageClass = message1.MessageClass;
                            // The same case-sensitive class checks as in the MBOX method.
                            // Unmatched classes reach the final else and are read as generic
                            // messages.
                            if (messageClass.Equals("IPM.Note") || messageClass.Equals("IPM.NOTE") || messageClass.Equals("IPM.Post"))
                            {
                                MapiMessage message = message1;
                                GetEmailFromMapimessage(message);
                            }
                            else if (messageClass.Equals("IPM.Contact"))
                            {
                                // Each of the three contact address slots is read in its own try,
                                // so one failing slot does not block the others.
                                if (m_BoolContact)
                                {
                                    MapiContact cont = (MapiContact)message1.ToMapiMessageItem();
                                    try
                                    {
                                        string email1 = cont.ElectronicAddresses.Email1.EmailAddress;
                                        if (email1 != null)
                                        {
                                            add_address_to_list(email1, "Contact");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                    try
                                    {
                                        string email2 = cont.ElectronicAddresses.Email2.EmailAddress;
                                        if (email2 != null)
                                        {
                                            add_address_to_list(email2, "Contact");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                    try
                                    {
                                        string email3 = cont.ElectronicAddresses.Email3.EmailAddress;
                                        if (email3 != null)
                                        {
                                            add_address_to_list(email3, "Contact");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }

                                }
                            }
                            else if (messageClass.Equals("IPM.DistList"))
                            {
                                if (m_BoolContact)
                                {
                                    // Distribution list members are recorded as Contact addresses,
                                    // under the contact option.
                                    MapiDistributionList dlist = (MapiDistributionList)message1.ToMapiMessageItem();
                                    try
                                    {
                                        if (dlist.Members.Count > 0)
                                        {
                                            foreach (Aspose.Email.Mapi.MapiDistributionListMember m in dlist.Members)
                                            {
                                                string email = m.EmailAddress;
                                                if (email != null)
                                                {
                                                    add_address_to_list(email, "Contact");
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }


                                }
                            }
                            else if (messageClass.Equals("IPM.Task"))
                            {
                                // Task attendees and recipients are gathered in separate try
                                // blocks under the Task category.
                                if (m_BoolTask)
                                {
                                    MapiTask tsk = (MapiTask)message1.ToMapiMessageItem();
                                    try
                                    {
                                        foreach (MapiRecipient recep in tsk.Users.Attendees)
                                        {
                                            var email = recep.EmailAddress;
                                            if (email != null)
                                            {
                                                add_address_to_list(email, "Task");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                    try
                                    {
                                        foreach (MapiRecipient recep in tsk.Recipients)
                                        {
                                            var email = recep.EmailAddress;
                                            if (email != null)
                                            {
                                                add_address_to_list(email, "Task");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }

                                }
                            }
                            else if (messageClass.Equals("IPM.Appointment"))
                            {
                                if (m_BoolCalendar)
                                {
                                    // The organizer, the recipients and the attendees are each
                                    // read in their own try block and recorded as Calendar
                                    // addresses.
                                    MapiCalendar cal = (MapiCalendar)message1.ToMapiMessageItem();
                                    try
                                    {
                                        string email = cal.Organizer.EmailAddress;
                                        if (email != null)
                                        {
                                            add_address_to_list(email, "Calendar");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient l in cal.Recipients)
                                        {
                                            var email = l.EmailAddress;
                                            if (email != null)
                                            {
                                                add_address_to_list(email, "Calendar");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient l in cal.Attendees.AppointmentRecipients)
                                        {
                                            var email = l.EmailAddress;
                                            if (email != null)
                                            {
                                                add_address_to_list(email, "Calendar");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }

                                }
                            }
                            else if (messageClass.Equals("IPM.Activity"))
                            {
                                // Only originator (MAPI_ORIG) recipients of a journal entry are
                                // recorded, and only when the journal option is on.
                                if (m_BoolJournal)
                                {
                                    MapiJournal janr = (MapiJournal)message1.ToMapiMessageItem();
                                    try
                                    {
                                        if (janr.Recipients.Count > 0)
                                        {
                                            foreach (MapiRecipient recep in janr.Recipients)
                                            {
                                                if (recep.RecipientType.Equals(MapiRecipientType.MAPI_ORIG))
                                                {
                                                    string email = recep.EmailAddress;
                                                    if (email != null)
                                                    {
                                                        add_address_to_list(email, "Journal");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }

                                }
                            }
                            else
                            {
                                // The fallback for unlisted message classes reads the item as a
                                // generic message.
                                MapiMessage message = message1;
                                GetEmailFromMapimessage(message);
                            }

                        }
                        catch (Exception ex)
                        {
                            // A per-file failure is logged and the next file is tried. The counter
                            // below still advances.
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");

                        }
                        // The counter advances even for failed files, so the progress and the
                        // free-version cap count attempted files, not successful ones.
                        i++;
                    }
                    // Per-folder output is written only when the node's directory still lists .eml
                    // files. The format choice matches the MBOX method.
                    if (ExtractEmailAddresses.m_BoolFilePerFolder)
                    {
                        if (Directory.GetFiles(objSubNode.Path, myKey).Length != 0)
                        {
                            if (m_SaveFormat == "outlook")
                            {
                                save_email_addressescsv(dDir1);
                            }
                            else
                            {
                                save_email_addresses(dDir1);
                            }
                        }
                    }

                    #region Registry Entery

                    // Only paid versions record usage here, and only for the EML, MSG and EMLX
                    // folder and file views. MBOX views are counted in the other method.
                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                    {
                        if (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder")
                                                                || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File"))
                        {
                            if (mUsedSize > 0)
                            {
                                RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                if (key == null)
                                {
                                    key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                }
                                RegistryKey key1 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                                // The running total grows by this node's bytes before it is
                                // encrypted and written to both the machine and user keys as v12.
                                CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + mUsedSize;
                                string value = CForLaunchUp.m_UsedSize.ToString();
                                value = AesOperation.Encrypt(value, funToIV(), funToAESKEY());
                                key.SetValue("v12", value);
                                key1.SetValue("v12", value);
                            }

                        }
                    }
                    #endregion
                }


                // The children are visited after this node's own work and saving, so a parent's
                // per-folder output is written before any of its subfolders.
                if (tr.Nodes != null && tr.Nodes.Count > 0)
                {
                    foreach (TreeNode childNode in tr.Nodes)
                    {
                        // When the cancel flag is set, the remaining sibling nodes are skipped.
                        // Each recursive call also checks it for its own files and children.
                        if (m_bool)
                            break;
                        FolderIdGetSet figs = (FolderIdGetSet)childNode.Tag;
                        // The child's path is split on both separators, and the last segment
                        // becomes the output subfolder name. For example, the path D:\Mail\Inbox
                        // gives Inbox, so the child writes under dDir\Inbox.
                        string[] strSplit = figs.Path.Split('\\', '/');
                        string fName = strSplit[strSplit.Length - 1];
                        // The recursion goes as deep as the tree. A failure inside a child is
                        // caught and logged within that child's call, so its siblings are still
                        // processed.
                        ExportRecurseEMLFolderAdd(dDir + "\\" + fName, (TreeNode)childNode);
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors outside the per-file handling, including a Tag that is not a
                // FolderIdGetSet, are logged. The rest of this node and its remaining children are
                // then skipped.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
            }
        }
        #endregion



    }
}
