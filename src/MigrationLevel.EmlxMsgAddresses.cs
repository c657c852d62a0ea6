/*
 * Pulls email addresses out of .emlx and .msg items found under folder tree nodes and feeds them
 * into the form's shared address lists, optionally saving one address file per folder.
 * ExportRecurseEMLXFolderAdd walks a node and then its children depth-first, loading every .emlx
 * file in each node's directory. ExportRecursiveMSGFolderAdd turns a node's tree path into an
 * output directory and hands off to ExportRecurseMSGFolderAdd. ExportSearchMSGFolderAdd reads the
 * file list stored on one node. Each loaded item goes by message class either to
 * GetEmailFromMapimessage or to add_address_to_list with a category label, gated by the
 * m_BoolContact, m_BoolTask, m_BoolCalendar and m_BoolJournal flags. The EA lists and
 * emailAddressesCounter are shared state: they are emptied per folder only in per-folder mode and
 * otherwise keep collecting across folders.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Words;
using Microsoft.Win32;
using Task = System.Threading.Tasks.Task;

namespace BelsaNor
{
    public partial class MigrationLevel : Form
    {
        /// <summary>
        /// for file path that length greater than 248.
        /// </summary>
        /// <param name="dDir">destination directory path</param>
        /// <param name="tr">emlx tree node</param>

        public void ExportRecurseEMLXFolderAdd(string dDir, TreeNode tr)
        {
         
            {
                // Depth-first walk. The node's own directory is read first, but only when its
                // StateImageIndex is 1 or 2. Each child node is then visited with dDir extended by
                // the child's folder name, so the output tree mirrors the source tree. Anything
                // thrown in the outer try is logged by the catch at the end.
                FolderIdGetSet objSubNode;
                int iTotal;
                int i;
                // Counts the bytes of the files read in this folder only. Each recursive call
                // starts again at zero, and the sum is added to CForLaunchUp.m_UsedSize once this
                // folder is done. It stays zero in free or expired runs, because sizes are read
                // only on the licensed branch.
                long usedSize = 0L;
                try
                {
                    // For any other StateImageIndex value the node adds no files of its own, but
                    // its children are still visited further down.
                    if (tr.StateImageIndex == 1 || tr.StateImageIndex == 2)
                    {
                        // The node's Tag must hold a FolderIdGetSet; its Path is the source
                        // directory that is scanned for .emlx files.
                        objSubNode = (FolderIdGetSet)tr.Tag;
                        // In per-folder mode every address list and the counter are emptied, so
                        // each saved file holds only this folder's addresses. Otherwise they keep
                        // collecting across every folder visited in the walk.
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
                        // Invoke runs each UI update on the thread that owns the control and waits
                        // for it to finish, so this method can be called from a worker thread.
                        labelMigratingFolder.Invoke(new Action(() => { labelMigratingFolder.Text = objSubNode.Path; }));
                        labelMigratingFolder.Invoke(new Action(() => { toolTip1.SetToolTip(labelMigratingFolder, objSubNode.Path); }));
                        string emlxfilepath = "";
                        string ext = "*.emlx";
                        // GetFiles with a pattern and no search option looks only in this
                        // directory, not in its subdirectories; those are reached through the
                        // child tree nodes instead.
                        iTotal = Directory.GetFiles(objSubNode.Path, ext).Length;
                        // strToCreateDirectory gets the destination and the item count, and
                        // returns the path that is later passed to the save call. It is only
                        // computed in per-folder mode, so emlxfilepath stays empty otherwise.
                        if (ExtractEmailAddresses.m_BoolFilePerFolder == true)
                            emlxfilepath = strToCreateDirectory(dDir, iTotal);

                        // i is the 1-based position of the current file. It drives the progress
                        // bar, the status text and the trial limit, and it is local, so it
                        // restarts at 1 in each folder.
                        i = 1;

                         // The bar's maximum equals the file count, and i never goes past it
                         // because the loop covers exactly those files.
                         progressBar1.Invoke(new Action(() => { progressBar1.Maximum = iTotal; }));

                        string[] filepaths = Directory.GetFiles(objSubNode.Path, ext);
                        foreach (string filepath in filepaths)
                        {
                            try
                            {
                                // m_bool works as a stop flag. Once it is set, no further files in
                                // this folder are read, and the child loop below checks it too, so
                                // the walk unwinds.
                                if (m_bool)
                                    break;
                                // Free or expired runs break when i reaches 25, so at most 24
                                // files per folder are read: i runs 1 through 24, and the 25th
                                // pass breaks before doing any work. Because i is counted per
                                // folder, this cap applies to each folder separately.
                                if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion) 
                                {
                                    if (i >= 25)
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    // Only licensed runs measure file sizes; the running total is
                                    // reported to the registry after the loop.
                                    FileInfo myfile = new FileInfo(filepath);
                                    usedSize += (int)myfile.Length;
                                }
                                // The lambda captures i, but Invoke is synchronous, so the value
                                // shown is the one current at the moment of the call.
                                progressBar1.Invoke(new Action(() => { progressBar1.Value = i; }));
                                // For the third of 40 files the label reads "Extracting item No.-
                                // 3 of 40".
                                label1.Invoke(new Action(() => { label1.Text = "Extracting item No.- " + i.ToString() + " of " + iTotal.ToString(); }));

                              string[] del = filepath.Split('\\');


                              
                               // Asks the loader to keep embedded messages in their original
                               // format while the .emlx file is read.
                               EmlxLoadOptions loadOptions = new EmlxLoadOptions() { PreserveEmbeddedMessageFormat = true };
                              
                                                                string filelocation = filepath;
                                
                                                              
                                
                                
                                // Paths longer than 248 characters get the Windows extended-length
                                // prefix so the file APIs accept them. The Contains check stops
                                // the prefix from being added twice. For example, a 300-character
                                // C:\... path is opened as \\?\C:\....
                                if (filelocation.Length > 248 && !filelocation.Contains(@"\\?\"))
                                {
                                    filelocation = @"\\?\" + filelocation;
                                }

                                // The using block disposes the loaded message once this item is
                                // done, including when a handler inside throws.
                                using (MapiMessage mpMsg = MapiMessage.Load(filelocation, loadOptions))
                                {
                                string strMsgCls = mpMsg.MessageClass;
                                // The class comparison is exact and case-sensitive, which is why
                                // both IPM.Note and IPM.NOTE are listed. A class that no later
                                // branch matches, such as one with a suffix like IPM.Note.SMIME,
                                // falls to the final else and is read the same way as a note.
                                if (strMsgCls.Equals("IPM.Note") || strMsgCls.Equals("IPM.NOTE") || strMsgCls.Equals("IPM.Post"))
                                {
                                    MapiMessage msg = mpMsg;
                                    // Notes and posts are handed whole to GetEmailFromMapimessage.
                                    // Unlike the other branches, no category label is passed here.
                                    GetEmailFromMapimessage(msg);
                                }
                                else if (strMsgCls.Equals("IPM.Contact"))
                                {

                                    // Contacts are read only when m_BoolContact is set. Otherwise
                                    // the item is skipped entirely; it is not passed to the
                                    // generic handler either.
                                    if (m_BoolContact == true)
                                    {

                                    // ToMapiMessageItem converts the message to its specific item
                                    // type, and the cast expects a MapiContact. If the cast fails,
                                    // the per-file catch logs the exception and the file is
                                    // skipped.
                                    MapiContact msg = (MapiContact)mpMsg.ToMapiMessageItem();
                                    // Each of the three email slots is read in its own try, so if
                                    // one slot throws, that is logged and the next slot is still
                                    // tried.
                                    try
                                    {
                                        // Only non-null addresses are added, under the "Contact"
                                        // category.
                                        string eachMsg = msg.ElectronicAddresses.Email1.EmailAddress;
                                        if (eachMsg != null)
                                        {
                                            add_address_to_list(eachMsg, "Contact");
                                        }
                                    }
                                    catch (Exception err)
                                    {
                                        // The log entry holds the current time, the exception
                                        // message and the stack trace, then a separator line;
                                        // every catch in this document writes the same format.
                                        WriteLog(DateTime.Now.ToString() + "___" + err.Message + "\n" + err.StackTrace + "\n______________________________________\n\n\n");

                                        string errorStr = err.Message;
                                    }

                                    // The second slot, guarded the same way as the first.
                                    try
                                    {
                                        string eachMsg = msg.ElectronicAddresses.Email2.EmailAddress;
                                        if (eachMsg != null)
                                        {
                                            add_address_to_list(eachMsg, "Contact");
                                        }
                                    }
                                    catch (Exception err)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + err.Message + "\n" + err.StackTrace + "\n______________________________________\n\n\n");

                                        string errorStr = err.Message;
                                    }

                                    // The third slot, guarded the same way.
                                    try
                                    {
                                        string eachMsg = msg.ElectronicAddresses.Email3.EmailAddress;
                                        if (eachMsg != null)
                                        {
                                            add_address_to_list(eachMsg, "Contact");
                                        }
                                    }
                                    catch (Exception err)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + err.Message + "\n" + err.StackTrace + "\n______________________________________\n\n\n");

                                        string errorStr = err.Message;
                                    }
                                }
                                }
                                else if (strMsgCls.Equals("IPM.DistList"))
                                {
                                

                                    // Distribution lists share the contact flag and the "Contact"
                                    // label, so their member addresses land in the same category
                                    // as contact cards.
                                    if (m_BoolContact == true)

                                    {
                                        MapiDistributionList msg = (MapiDistributionList)mpMsg.ToMapiMessageItem();
                                        try
                                        {

                                            // One try wraps the whole member loop, so if any
                                            // member throws, the remaining members of that list
                                            // are not read.
                                            if (msg.Members.Count > 0)
                                            {
                                                foreach (MapiDistributionListMember eachMsg in msg.Members)
                                                {
                                                    if (eachMsg.EmailAddress != null)
                                                    {
                                                        add_address_to_list(eachMsg.EmailAddress, "Contact");
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception err)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + err.Message + "\n" + err.StackTrace + "\n______________________________________\n\n\n");

                                            string errorStr = err.Message;
                                        }
                                    }
                                }
                                else if (strMsgCls.Equals("IPM.Task"))
                                {
                                

                                    // Task addresses come from two sources: the attendees under
                                    // Users and the message recipients. Each source has its own
                                    // try, so a failure in one does not skip the other. An address
                                    // found in both is passed to add_address_to_list twice.
                                    if (m_BoolTask == true)
                                    {
                                        MapiTask msg = (MapiTask)mpMsg.ToMapiMessageItem();
                                        try
                                        {

                                            foreach (MapiRecipient eachMsg in msg.Users.Attendees)
                                            {
                                                if (eachMsg.EmailAddress != null)
                                                {
                                                    add_address_to_list(eachMsg.EmailAddress, "Task");
                                                }
                                            }
                                        }
                                        catch (Exception err)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + err.Message + "\n" + err.StackTrace + "\n______________________________________\n\n\n");

                                            string errorStr = err.Message;
                                        }
                                        try
                                        {
                                            // This second pass over the ordinary recipients uses
                                            // the same "Task" label.
                                            foreach (MapiRecipient eachMsg in msg.Recipients)
                                            {
                                                if (eachMsg.EmailAddress != null)
                                                {
                                                    add_address_to_list(eachMsg.EmailAddress, "Task");
                                                }
                                            }
                                        }
                                        catch (Exception err)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + err.Message + "\n" + err.StackTrace + "\n______________________________________\n\n\n");

                                            string errorStr = err.Message;
                                        }
                                    }
                                }
                                else if (strMsgCls.Equals("IPM.Appointment"))
                                {

                                    // Calendar items give three sources: the organizer, the
                                    // recipients and the appointment recipients. Each has its own
                                    // try and all use the "Calendar" label.
                                    if (m_BoolCalendar == true)
                                    {
                                        MapiCalendar msg = (MapiCalendar)mpMsg.ToMapiMessageItem();

                                        try
                                        {

                                            string eachMsg = msg.Organizer.EmailAddress;
                                            if (eachMsg != null)
                                            {
                                                add_address_to_list(eachMsg, "Calendar");
                                            }
                                        }
                                        catch (Exception err)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + err.Message + "\n" + err.StackTrace + "\n______________________________________\n\n\n");

                                            string errorStr = err.Message;
                                        }
                                        try
                                        {

                                            // An address that appears both here and among the
                                            // appointment recipients below is passed twice.
                                            foreach (MapiRecipient eachMsg in msg.Recipients)
                                            {
                                                if (eachMsg.EmailAddress != null)
                                                {
                                                    add_address_to_list(eachMsg.EmailAddress, "Calendar");
                                                }
                                            }
                                        }
                                        catch (Exception err)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + err.Message + "\n" + err.StackTrace + "\n______________________________________\n\n\n");

                                            string errorStr = err.Message;
                                        }

                                        try
                                        {

                                            foreach (MapiRecipient eachMsg in msg.Attendees.AppointmentRecipients)
                                            {
                                                if (eachMsg.EmailAddress != null)
                                                {
                                                    add_address_to_list(eachMsg.EmailAddress, "Calendar");
                                                }
                                            }
                                        }
                                        catch (Exception err)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + err.Message + "\n" + err.StackTrace + "\n______________________________________\n\n\n");

                                            string errorStr = err.Message;
                                        }
                                    }

                                }
                                else if (strMsgCls.Equals("IPM.Activity"))
                                {

                                    // Journal items are read only when m_BoolJournal is set.
                                    if (m_BoolJournal == true)
                                    {
                                        MapiJournal msg = (MapiJournal)mpMsg.ToMapiMessageItem();
                                        try
                                        {

                                            if (msg.Recipients.Count > 0)
                                            {
                                                foreach (MapiRecipient eachMsg in msg.Recipients)
                                                {
                                                    // Only recipients of BCC type are taken from journal
                                                    // items; their To and CC recipients are ignored.
                                                    if (eachMsg.RecipientType.Equals(MapiRecipientType.MAPI_BCC))
                                                    {
                                                        string msgMsg = eachMsg.EmailAddress;
                                                        if (msgMsg != null)
                                                        {
                                                            add_address_to_list(msgMsg, "Journal");
                                                        }
                                                    }

                                                }
                                            }
                                        }
                                        catch (Exception err)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + err.Message + "\n" + err.StackTrace + "\n______________________________________\n\n\n");

                                            string errorStr = err.Message;
                                        }

                                    }

                                }
                                else
                                {
                                    // Every unmatched message class is treated like a note.
                                    MapiMessage msg = mpMsg;
                                    GetEmailFromMapimessage(msg);
                                }
                                }
                            }
                            catch (Exception err)
                            {
                                // A file that fails to load or to be read is logged and skipped.
                                // Because i++ comes after the catch, the progress count still
                                // moves on.
                                WriteLog(DateTime.Now.ToString() + "___" + err.Message + "\n" + err.StackTrace + "\n______________________________________\n\n\n");
                            }
                            i++;
                        }
                        // Saving happens only in per-folder mode, and only if the folder had .emlx
                        // files, so an empty folder produces no output file.
                        if (ExtractEmailAddresses.m_BoolFilePerFolder == true)
                        {
                            if (filepaths.Length != 0)
                            {
                                // The value "outlook" selects save_email_addressescsv; any other
                                // m_SaveFormat value uses save_email_addresses.
                                if (m_SaveFormat == "outlook")
                                {
                                    save_email_addressescsv(emlxfilepath);
                                }
                                else
                                {
                                    save_email_addresses(emlxfilepath);
                                }
                            }
                        }
                        // The size total is recorded only for licensed runs and only for the six
                        // EML, MSG and EMLX file or folder view types.
                        if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                        {
                            if (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File"))
                            {
                                // A zero total, for example when the folder had no files, skips
                                // the registry write altogether.
                                if (usedSize > 0)
                                {
                                    // Both keys are opened writable. The machine-hive key falls
                                    // back to the WOW6432Node path when the first path cannot be
                                    // opened.
                                    RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                    if (key == null)
                                    {
                                        key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                    }
                                    RegistryKey key_user = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                                    // m_UsedSize is a running total across folders and calls. Each
                                    // finished folder adds its own bytes, and the whole new total,
                                    // not just this folder's part, is encrypted and stored. For
                                    // example, a prior total of 1000 plus a folder of 500 bytes
                                    // stores the encrypted text of "1500".
                                    CForLaunchUp.m_UsedSize += usedSize;
                                    string setRegistry = CForLaunchUp.m_UsedSize.ToString();
                                    // The decimal string is encrypted with the IV and key returned
                                    // by funToIV and funToAESKEY before it is written.
                                    setRegistry = AesOperation.Encrypt(setRegistry, funToIV(), funToAESKEY());
                                    // The same encrypted value goes under the name "v12" in both
                                    // the machine key and the user key.
                                    key.SetValue("v12", setRegistry);
                                    key_user.SetValue("v12", setRegistry);
                                }
                            }
                        }

                    }
                    // Children are visited whatever the parent's state, so a node that is not
                    // itself selected can still have selected descendants processed.
                    if (tr.Nodes != null && tr.Nodes.Count > 0)
                    {
                        foreach (TreeNode trd in tr.Nodes)
                        {
                            // The stop flag is checked before each child, so a stop set deep in
                            // the tree also ends the sibling loops on the way back up.
                            if (m_bool)
                                break;
                            // The child's folder name is the last segment of its Path, split on
                            // either kind of slash. For example, a child path C:\Mail\Inbox with
                            // dDir D:\Out recurses with D:\Out\Inbox. Each child's Tag must also
                            // hold a FolderIdGetSet.
                            string[] get_path = ((FolderIdGetSet)trd.Tag).Path.Split('\\', '/');
                            string getFileName = get_path[get_path.Length - 1];
                            ExportRecurseEMLXFolderAdd(dDir + "\\" + getFileName, trd);
                        }
                    }
                }
                catch (Exception err)
                {
                    // Logs whatever escaped the steps above, such as a Tag of the wrong type or a
                    // directory that cannot be listed.
                    WriteLog(DateTime.Now.ToString() + "___" + err.Message + "\n" + err.StackTrace + "\n______________________________________\n\n\n");
                }
            }
        }

        /// <summary>
        /// Works out the destination directory for an MSG folder node from the main output path
        /// plus the node's tree path, then hands that path and the node to
        /// ExportRecurseMSGFolderAdd. Colons are removed from the tree path, so a drive letter
        /// becomes an ordinary folder name.
        /// </summary>
        public void ExportRecursiveMSGFolderAdd(TreeNode tr, String path)
        {
            try
            {
                // Only the tree path loses its colons, not m_MainPath. For example, m_MainPath
                // D:\Out and FullPath C:\Mail\Inbox give D:\Out\C\Mail\Inbox, which is split into
                // D:, Out, C, Mail and Inbox.
                string[] filepathis = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string outputpath = "";
                foreach (var item in filepathis)
                {
                    // Empty segments come from leading or doubled backslashes. A leading one sets
                    // the path to a single backslash; later ones are dropped, which collapses
                    // repeated separators, so D:\Out\\Inbox is rebuilt as D:\Out\Inbox.
                    if (item == "")
                    {
                        if (outputpath == "" || outputpath == "\\")
                            outputpath = "\\";
                    }
                    else if (outputpath == "")
                    {
                        // Each segment is trimmed, so spaces around folder names do not reach the
                        // file system.
                        outputpath = item.Trim();
                    }
                    else
                    {
                        outputpath = outputpath + "\\" + item.Trim();
                    }
                }
                // The rebuilt path passes through funToMakeDirAcceptable before it is used as the
                // destination.
                outputpath = funToMakeDirAcceptable(outputpath);
                ExportRecurseMSGFolderAdd(outputpath, tr);

            }
            catch (Exception err)
            {
                // A failure while building the path, or anything ExportRecurseMSGFolderAdd lets
                // escape, is logged here.
                WriteLog(DateTime.Now.ToString() + "___" + err.Message + "\n" + err.StackTrace + "\n______________________________________\n\n\n");
            }
        }

        /// <summary>
        /// Reads the explicit list of .msg files held in the node's FolderIdGetSet.files rather
        /// than listing a directory, and it does not recurse into child nodes. It builds its output
        /// path the same way as ExportRecursiveMSGFolderAdd, then follows the same per-file
        /// routing, trial cap, saving and registry steps as the EMLX walk.
        /// </summary>
        public void ExportSearchMSGFolderAdd(TreeNode tr)
        {
            {
                // Bytes of the files read from this node's list, counted only in licensed runs and
                // added to the registry total at the end.
                long usedSize = 0L;
                try
                {
                    FolderIdGetSet objSubNode = (FolderIdGetSet)tr.Tag;
                    // The same path construction as ExportRecursiveMSGFolderAdd; here the result
                    // is only used as the destination for the per-folder file.
                    string[] filepathis = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                    string outputpath = "";
                    foreach (var item in filepathis)
                    {
                        if (item == "")
                        {
                            if (outputpath == "" || outputpath == "\\")
                                outputpath = "\\";
                        }
                        else if (outputpath == "")
                        {
                            outputpath = item.Trim();
                        }
                        else
                        {
                            outputpath = outputpath + "\\" + item.Trim();
                        }
                    }
                    outputpath = funToMakeDirAcceptable(outputpath);

                    try
                    {
                        // In per-folder mode the shared lists start empty, so the saved file holds
                        // only this node's addresses.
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
                        // The label shows the node's tree path rather than a disk path, because
                        // the files may come from a stored list and not from one directory.
                        labelMigratingFolder.Invoke(new Action(() => { labelMigratingFolder.Text = tr.FullPath; }));
                        labelMigratingFolder.Invoke(new Action(() => { toolTip1.SetToolTip(labelMigratingFolder, tr.FullPath); }));
                        string emlfilepath = "";
                        // The count comes from the stored list, so it matches exactly the files
                        // the loop will visit.
                        int iTotal = objSubNode.files.Length;
                        if (ExtractEmailAddresses.m_BoolFilePerFolder == true)
                            emlfilepath = strToCreateDirectory(outputpath, iTotal);
                        int i = 1;


                        progressBar1.Invoke(new Action(() => { progressBar1.Maximum = iTotal; }));

                        foreach (string filepath in objSubNode.files)
                        {
                            try
                            {
                                // The stop flag ends the file loop before the next file is read.
                                if (m_bool)
                                    break;
                                // As in the EMLX walk, free or expired runs break at i = 25, so at
                                // most 24 files from the list are read.
                                if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                {
                                    if (i >= 25)
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    // File sizes are measured only on the licensed branch.
                                    FileInfo myfile = new FileInfo(filepath);
                                    usedSize += (int)myfile.Length;
                                }
                                // Invoke is synchronous, so the captured i shows its current
                                // value.
                                progressBar1.Invoke(new Action(() => { progressBar1.Value = i; }));
                                label1.Invoke(new Action(() => { label1.Text = "Extracting item No.- " + i.ToString() + " of " + iTotal.ToString(); }));

                               string[] del = filepath.Split('\\');



                               // Default load options are used for .msg files; no embedded-message
                               // setting is passed here.
                               MsgLoadOptions loadOptions = new MsgLoadOptions() ;


                               

                                string filelocation = filepath;
                                // Long paths get the Windows extended-length prefix once, the same
                                // as in the EMLX walk.
                                if (filelocation.Length > 248 && !filelocation.Contains(@"\\?\"))
                                {
                                    filelocation = @"\\?\" + filelocation;
                                }

                             
                                // Loads the .msg file. Its message class then picks the handler,
                                // with the same branches, flags and category labels as the EMLX
                                // walk.
                                MapiMessage mpMsg = MapiMessage.Load(filelocation, loadOptions);
                                string strMsgCls = mpMsg.MessageClass;
                                // The exact, case-sensitive match sends notes and posts to
                                // GetEmailFromMapimessage; unmatched classes reach the final else
                                // and are handled the same way.
                                if (strMsgCls.Equals("IPM.Note") || strMsgCls.Equals("IPM.NOTE") || strMsgCls.Equals("IPM.Post"))
                                {
                                    MapiMessage msg = mpMsg;

                                    {
                                        GetEmailFromMapimessage(msg);
                                    }

                                }


                                else if (strMsgCls.Equals("IPM.Contact"))
                                {

                                    if (m_BoolContact == true)
                                    {
                                        // The cast expects a MapiContact; if it fails, the
                                        // per-file catch logs the exception and skips the file.
                                        MapiContact msg = (MapiContact)mpMsg.ToMapiMessageItem();
                                        // Each email slot has its own try, so one failing slot
                                        // does not stop the other two.
                                        try
                                        {
                                            string eachMsg = msg.ElectronicAddresses.Email1.EmailAddress;
                                            if (eachMsg != null)
                                            {
                                                add_address_to_list(eachMsg, "Contact");
                                            }
                                        }
                                        catch (Exception err)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + err.Message + "\n" + err.StackTrace + "\n______________________________________\n\n\n");

                                            string errorStr = err.Message;
                                        }
                                        try
                                        {
                                            string eachMsg = msg.ElectronicAddresses.Email2.EmailAddress;
                                            if (eachMsg != null)
                                            {
                                                add_address_to_list(eachMsg, "Contact");
                                            }
                                        }
                                        catch (Exception err)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + err.Message + "\n" + err.StackTrace + "\n______________________________________\n\n\n");

                                            string errorStr = err.Message;
                                        }
                                        try
                                        {
                                            string eachMsg = msg.ElectronicAddresses.Email3.EmailAddress;
                                            if (eachMsg != null)
                                            {
                                                add_address_to_list(eachMsg, "Contact");
                                            }
                                        }
                                        catch (Exception err)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + err.Message + "\n" + err.StackTrace + "\n______________________________________\n\n\n");

                                            string errorStr = err.Message;
                                        }
                                    }
                                }
                                else if (strMsgCls.Equals("IPM.DistList"))
                                {
                                   


                                    if (m_BoolContact == true)
                                    {
                                        // Distribution list members are added under "Contact". A
                                        // single try covers every member, so one failing member
                                        // ends that list.
                                        MapiDistributionList msg = (MapiDistributionList)mpMsg.ToMapiMessageItem();
                                        try
                                        {

                                            if (msg.Members.Count > 0)
                                            {
                                                foreach (MapiDistributionListMember eachMsg in msg.Members)
                                                {
                                                    if (eachMsg.EmailAddress != null)
                                                    {
                                                        add_address_to_list(eachMsg.EmailAddress, "Contact");
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception err)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + err.Message + "\n" + err.StackTrace + "\n______________________________________\n\n\n");

                                            string errorStr = err.Message;
                                        }
                                    }
                                }
                                else if (strMsgCls.Equals("IPM.Task"))
                                {
                               


                                    if (m_BoolTask == true)
                                    {
                                        // Attendees and recipients are read in separate tries,
                                        // both labelled "Task".
                                        MapiTask msg = (MapiTask)mpMsg.ToMapiMessageItem();
                                        try
                                        {

                                            foreach (MapiRecipient eachMsg in msg.Users.Attendees)
                                            {
                                                if (eachMsg.EmailAddress != null)
                                                {
                                                    add_address_to_list(eachMsg.EmailAddress, "Task");
                                                }
                                            }
                                        }
                                        catch (Exception err)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + err.Message + "\n" + err.StackTrace + "\n______________________________________\n\n\n");

                                            string errorStr = err.Message;
                                        }
                                        try
                                        {
                                            foreach (MapiRecipient eachMsg in msg.Recipients)
                                            {
                                                if (eachMsg.EmailAddress != null)
                                                {
                                                    add_address_to_list(eachMsg.EmailAddress, "Task");
                                                }
                                            }
                                        }
                                        catch (Exception err)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + err.Message + "\n" + err.StackTrace + "\n______________________________________\n\n\n");

                                            string errorStr = err.Message;
                                        }
                                    }
                                }
                                else if (strMsgCls.Equals("IPM.Appointment"))
                                {

                                    if (m_BoolCalendar == true)
                                    {
                                        // The organizer, the recipients and the appointment
                                        // recipients are each read in their own try, all labelled
                                        // "Calendar".
                                        MapiCalendar msg = (MapiCalendar)mpMsg.ToMapiMessageItem();
                                        try
                                        {
                                            string eachMsg = msg.Organizer.EmailAddress;
                                            if (eachMsg != null)
                                            {
                                                add_address_to_list(eachMsg, "Calendar");
                                            }
                                        }
                                        catch (Exception err)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + err.Message + "\n" + err.StackTrace + "\n______________________________________\n\n\n");

                                            string errorStr = err.Message;
                                        }
                                        try
                                        {

                                            foreach (MapiRecipient eachMsg in msg.Recipients)
                                            {
                                                if (eachMsg.EmailAddress != null)
                                                {
                                                    add_address_to_list(eachMsg.EmailAddress, "Calendar");
                                                }
                                            }
                                        }
                                        catch (Exception err)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + err.Message + "\n" + err.StackTrace + "\n______________________________________\n\n\n");

                                            string errorStr = err.Message;
                                        }
                                        try
                                        {

                                            foreach (MapiRecipient eachMsg in msg.Attendees.AppointmentRecipients)
                                            {
                                                if (eachMsg.EmailAddress != null)
                                                {
                                                    add_address_to_list(eachMsg.EmailAddress, "Calendar");
                                                }
                                            }
                                        }
                                        catch (Exception err)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + err.Message + "\n" + err.StackTrace + "\n______________________________________\n\n\n");

                                            string errorStr = err.Message;
                                        }
                                    }

                                }
                                else if (strMsgCls.Equals("IPM.Activity"))
                                {


                                    if (m_BoolJournal == true)
                                    {
                                        // Journal items contribute only their BCC-type recipients,
                                        // labelled "Journal".
                                        MapiJournal msg = (MapiJournal)mpMsg.ToMapiMessageItem();
                                        try
                                        {

                                            if (msg.Recipients.Count > 0)
                                            {
                                                foreach (MapiRecipient eachMsg in msg.Recipients)
                                                {
                                                    if (eachMsg.RecipientType.Equals(MapiRecipientType.MAPI_BCC))
                                                    {
                                                        string msgMsg = eachMsg.EmailAddress;
                                                        if (msgMsg != null)
                                                        {
                                                            add_address_to_list(msgMsg, "Journal");
                                                        }
                                                    }

                                                }
                                            }
                                        }
                                        catch (Exception err)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + err.Message + "\n" + err.StackTrace + "\n______________________________________\n\n\n");

                                            string errorStr = err.Message;
                                        }

                                    }

                                }
                                else
                                {
                                    // Any other message class is read as a note.
                                    MapiMessage msg = mpMsg;

                                    {
                                        GetEmailFromMapimessage(msg);
                                    }

                                }
                            }
                            catch (Exception err)
                            {
                                // A failing file is logged, and i still advances, so the progress
                                // display keeps moving.
                                WriteLog(DateTime.Now.ToString() + "___" + err.Message + "\n" + err.StackTrace + "\n______________________________________\n\n\n");
                            }
                            i++;
                        }
                        // Unlike the EMLX walk, the save here runs whenever per-folder mode is on,
                        // even if the node's file list was empty.
                        if (ExtractEmailAddresses.m_BoolFilePerFolder == true)
                        {
                            if (m_SaveFormat == "outlook")
                            {
                                save_email_addressescsv(emlfilepath);
                            }
                            else
                            {
                                save_email_addresses(emlfilepath);
                            }
                        }
                        // Licensed runs under the six EML, MSG or EMLX view types add this node's
                        // bytes to the stored total.
                        if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                        {
                            if (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File"))
                            {
                                if (usedSize > 0)
                                {
                                    RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                    if (key == null)
                                    {
                                        key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                    }
                                    RegistryKey key_user = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                                    // Adds this node's bytes to the running total before the new
                                    // total is encrypted and written to both keys under "v12".
                                    CForLaunchUp.m_UsedSize += usedSize;
                                    string setRegistry = CForLaunchUp.m_UsedSize.ToString();
                                    setRegistry = AesOperation.Encrypt(setRegistry, funToIV(), funToAESKEY());
                                    key.SetValue("v12", setRegistry);
                                    key_user.SetValue("v12", setRegistry);
                                }
                            }
                        }
                    }
                    catch (Exception err)
                    {
                        // Catches failures from the processing steps, such as an unreadable file
                        // list or a save error.
                        WriteLog(DateTime.Now.ToString() + "___" + err.Message + "\n" + err.StackTrace + "\n______________________________________\n\n\n");
                    }
                }
                catch (Exception err)
                {
                    // Catches failures from the code before the inner try, such as a Tag that is
                    // not a FolderIdGetSet or an error while building the output path.
                    WriteLog(DateTime.Now.ToString() + "___" + err.Message + "\n" + err.StackTrace + "\n______________________________________\n\n\n");
                }
            }
        }
    }
}
