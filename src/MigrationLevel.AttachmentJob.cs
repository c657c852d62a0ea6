/*
 * Pulls attachments out of the messages behind the checked nodes of each source tree in
 * MainFormCustom.m_ListRoot, and writes them into folders under MainFormCustom.m_MainPath that
 * follow each node's tree path. ExtractAttachment picks nodes by their state image and routes each
 * one by its FolderIdGetSet.Type string. The targets are the extractors here (PST/OST, OLM, MBOX,
 * an Outlook profile through Redemption, and folders of EML, EMLX or MSG files) or export helpers
 * kept elsewhere in the class. All of them share the cancel flag m_bool, the progress bar and
 * labels (always set through Invoke, so the work runs off the UI thread), and the open storage
 * fields m_PS and m_OLM. In limited mode item counts are capped; otherwise used files and byte
 * totals are stored AES-encrypted in registry values.
 */
namespace BelsaNor
{
    using Aspose.Email;
    using Aspose.Email.Mapi;
    using Aspose.Email.Storage.Olm;
    using Aspose.Email.Storage.Pst;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;

    public partial class MigrationLevel : Form
    {
        /// <summary>
        /// Entry point for one extraction run. It resets m_bool to false and checks it before each
        /// root and each node, so setting it elsewhere stops the run once the current node's
        /// handler returns. An exception that escapes ends the whole run with an error text, while
        /// most per-item failures are logged inside the extractors and skipped.
        /// </summary>
        public void ExtractAttachment()
        {
            try
            {
                progressBar1.Invoke(new Action(() => progressBar1.Minimum = 0));
                m_bool = false;
                foreach (TreeNode root in MainFormCustom.m_ListRoot)
                {
                    if (m_bool)
                    {
                        break;
                    }
                    FolderIdGetSet rootInfo = (FolderIdGetSet)root.Tag;
                    // In full mode an Outlook or OST/PST root is added to the used-files list
                    // once. The Contains check stops the same RootID from being added again and
                    // written back to the registry.
                    if (!ExtractAttachmentIsLimited() && (rootInfo.Type.Equals("Outlook") || rootInfo.Type.Equals("OST/PST")) && !CForLaunchUp.m_UsedFiles.Contains(rootInfo.RootID))
                    {
                        ExtractAttachmentRegisterUsedFile(rootInfo.RootID);
                    }

                    List<TreeNode> nodes = new List<TreeNode>();
                    // State image 1 queues only the root, because its handler walks the folder
                    // itself; MBOX roots with children also queue the nodes FindCheckedNodesOthers
                    // collects. State 2 queues the root plus those nodes. Any other state queues
                    // only the collected nodes.
                    if (root.StateImageIndex == 1)
                    {
                        nodes.Add(root);
                        if ((rootInfo.Type == "MBOX Root Folder" || rootInfo.Type == "MBOX Root Folder File") && root.Nodes.Count > 0)
                        {
                            FindCheckedNodesOthers(nodes, root.Nodes);
                        }
                    }
                    else if (root.StateImageIndex == 2)
                    {
                        nodes.Add(root);
                        FindCheckedNodesOthers(nodes, root.Nodes);
                    }
                    else
                    {
                        FindCheckedNodesOthers(nodes, root.Nodes);
                    }

                    foreach (TreeNode tr in nodes)
                    {
                        if (m_bool)
                        {
                            break;
                        }
                        // Each node starts with its own label, tooltip, zeroed bar and iProcessing
                        // counter; the handler then sets its own maximum.
                        labelMigratingFolder.Invoke(new Action(() => labelMigratingFolder.Text = tr.FullPath));
                        labelMigratingFolder.Invoke(new Action(() => toolTip1.SetToolTip(labelMigratingFolder, tr.FullPath)));
                        progressBar1.Invoke(new Action(() => progressBar1.Value = 0));
                        iProcessing = 0;
                        progressBar1.Invoke(new Action(() => progressBar1.Maximum = 0));
                        FolderIdGetSet objGS = (FolderIdGetSet)tr.Tag;
                        // A state-1 node goes to the whole-folder handlers, a non-root node to the
                        // single-folder handlers, and an unchecked root only to the file-folder
                        // handler, whose false result for other types means nothing is done.
                        if (tr.StateImageIndex == 1)
                        {
                            ExtractAttachmentCheckedNode(tr, objGS);
                        }
                        else if (tr.Parent != null)
                        {
                            ExtractAttachmentChildNode(tr, objGS);
                        }
                        else
                        {
                            ExtractAttachmentMessageFolder(tr, objGS);
                        }
                    }
                }

                m_PS = null;
                string finalText = m_bool ? "Data extraction aborted by the user." : "Extraction Completed.";
                label1.Invoke(new Action(() => label1.Text = finalText));
                button1.Invoke(new Action(() => button1.Text = "Done"));
                // A maximum of 0 is raised to 1 so that setting Value to Maximum fills the bar
                // even when no item was counted.
                if (progressBar1.Maximum == 0)
                {
                    progressBar1.Invoke(new Action(() => progressBar1.Maximum = 1));
                }
                progressBar1.Invoke(new Action(() => progressBar1.Value = progressBar1.Maximum));
            }
            catch (Exception ex)
            {
                // Reached only for failures outside the per-item try blocks; the button still
                // turns to "Done" so the form can be closed.
                LogExtractAttachmentError(ex);
                label1.Invoke(new Action(() => label1.Text = "Extraction stopped due to an error."));
                button1.Invoke(new Action(() => button1.Text = "Done"));
            }
        }

        /// <summary>
        /// Handles a node taken as a whole by passing it to the recursive or search export for its
        /// type. A type string that matches no branch is ignored without a message.
        /// </summary>
        private void ExtractAttachmentCheckedNode(TreeNode tr, FolderIdGetSet objGS)
        {
            if (objGS.Type.Equals("OST/PST"))
            {
                ExtractRecursivePST(tr, objGS.Id, objGS.Path);
            }
            else if (objGS.Type.Equals("EML Folder"))
            {
                ExportRecursiveEMLFolder(tr, objGS.Path);
            }
            else if (objGS.Type == "MBOX Root Folder" || objGS.Type == "MBOX Folder")
            {
                // MBOX root and MBOX folder nodes are folders of .eml files, so they use the
                // file-folder extractor with the MBOX size rule.
                ExtractAttachmentFromMessageFiles(tr, objGS, "*.eml", true);
            }
            else if (objGS.Type.Equals("EMLX Folder"))
            {
                ExportRecursiveEMLXFolder(tr, objGS.Path);
            }
            else if (objGS.Type.Equals("MSG Folder"))
            {
                ExportRecursiveMSGFolder(tr, objGS.Path);
            }
            else if (objGS.Type.Equals("MBOX File"))
            {
                // A single MBOX file counts as a used file in full mode, registered only the first
                // time its RootID is seen.
                if (!ExtractAttachmentIsLimited() && !CForLaunchUp.m_UsedFiles.Contains(objGS.RootID))
                {
                    ExtractAttachmentRegisterUsedFile(objGS.RootID);
                }
                ExportMBOXFolder(tr, objGS.Id, objGS.Path);
            }
            else if (objGS.Type.Equals("Outlook"))
            {
                ExtractRecursiveOutlook(tr, objGS.Id, objGS.StoreId);
            }
            else if (objGS.Type.Equals("OLM"))
            {
                // The OLM root itself is not extracted, only its folders; each child is then sent
                // back through this method, so the whole OLM subtree is visited depth first.
                if (tr.Parent != null)
                {
                    ExtractAttachmentFromOlmFolder(tr, objGS);
                }
                foreach (TreeNode child in tr.Nodes)
                {
                    ExtractAttachmentCheckedNode(child, (FolderIdGetSet)child.Tag);
                }
            }
            else if (objGS.Type.Equals("EML File"))
            {
                ExportSearchEMLFolder(tr);
            }
            else if (objGS.Type.Equals("EMLX File"))
            {
                ExportSearchEMLXFolder(tr);
            }
            else if (objGS.Type.Equals("MSG File"))
            {
                ExportSearchMSGFolder(tr);
            }
        }

        /// <summary>
        /// Handles a single non-root folder node. Only that folder's own items are read, not its
        /// subfolders.
        /// </summary>
        private void ExtractAttachmentChildNode(TreeNode tr, FolderIdGetSet objGS)
        {
            if (objGS.Type.Equals("OST/PST"))
            {
                ExtractAttachmentFromPstFolder(tr, objGS);
            }
            else if (ExtractAttachmentMessageFolder(tr, objGS))
            {
            }
            else if (objGS.Type.Equals("OLM"))
            {
                ExtractAttachmentFromOlmFolder(tr, objGS);
            }
            else if (objGS.Type.Equals("MBOX File"))
            {
                ExtractAttachmentFromMboxFile(tr, objGS);
            }
            else if (objGS.Type.Equals("Outlook"))
            {
                ExtractAttachmentFromOutlookFolder(tr, objGS);
            }
            else if (objGS.Type.Equals("EML File"))
            {
                ExportSearchEMLFolder(tr);
            }
            else if (objGS.Type.Equals("EMLX File"))
            {
                ExportSearchEMLXFolder(tr);
            }
            else if (objGS.Type.Equals("MSG File"))
            {
                ExportSearchMSGFolder(tr);
            }
        }

        /// <summary>
        /// Maps each file-folder type to its file pattern and MBOX flag, and returns whether the
        /// type was one it handled.
        /// </summary>
        private bool ExtractAttachmentMessageFolder(TreeNode tr, FolderIdGetSet objGS)
        {
            if (objGS.Type.Equals("EMLX Folder"))
            {
                ExtractAttachmentFromMessageFiles(tr, objGS, "*.emlx", false);
            }
            else if (objGS.Type.Equals("EML Folder"))
            {
                ExtractAttachmentFromMessageFiles(tr, objGS, "*.eml", false);
            }
            else if (objGS.Type == "MBOX Root Folder" || objGS.Type == "MBOX Folder")
            {
                ExtractAttachmentFromMessageFiles(tr, objGS, "*.eml", true);
            }
            else if (objGS.Type.Equals("MSG Folder"))
            {
                ExtractAttachmentFromMessageFiles(tr, objGS, "*.msg", false);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Extracts attachments from the files matching pattern directly inside objGS.Path;
        /// Directory.GetFiles without a search option does not descend into subfolders. isMbox only
        /// changes how file sizes are counted toward the usage total.
        /// </summary>
        private void ExtractAttachmentFromMessageFiles(TreeNode tr, FolderIdGetSet objGS, string pattern, bool isMbox)
        {
            // The output folder is the main path plus the node's full tree path with colons
            // removed, so a tree path "C:\Mail\Inbox" gives "<main>\C\Mail\Inbox" before
            // funToMakeDirAcceptable adjusts it.
            string target = funToMakeDirAcceptable(string.Concat(MainFormCustom.m_MainPath, "\\", tr.FullPath.Replace(":", "")));
            labelMigratingFolder.Invoke(new Action(() => labelMigratingFolder.Text = objGS.Path));
            labelMigratingFolder.Invoke(new Action(() => toolTip1.SetToolTip(labelMigratingFolder, objGS.Path)));
            int iTotal = Directory.GetFiles(objGS.Path, pattern).Length;
            // The folder comes back from strToCreateDirectory, which is given the item count as
            // well as the path.
            string outDir = strToCreateDirectory(target, iTotal);
            int i = 1;
            long usedSize = 0L;
            progressBar1.Invoke(new Action(() => progressBar1.Maximum = iTotal));
            foreach (string file in Directory.GetFiles(objGS.Path, pattern))
            {
                try
                {
                    if (m_bool)
                    {
                        break;
                    }
                    bool limited = ExtractAttachmentIsLimited();
                    // i starts at 1, so in limited mode files 1 to 25 are processed and the loop
                    // stops on the 26th.
                    if (limited && i > 25)
                    {
                        break;
                    }
                    // Sizes are summed for all non-MBOX files but for MBOX folders only in full
                    // mode; the total is only recorded later in full mode anyway.
                    if (!isMbox || !limited)
                    {
                        FileInfo info = new FileInfo(file);
                        usedSize += (int)info.Length;
                    }
                    progressBar1.Invoke(new Action(() => progressBar1.Value = i));
                    label1.Invoke(new Action(() => label1.Text = string.Concat("Extracting item No.- ", i.ToString(), " of ", iTotal.ToString())));
                    string loadPath = file;
                    // Paths longer than 248 characters get the "\\?\" extended-length prefix so
                    // Windows file APIs accept them past the normal path limit; the Contains test
                    // avoids adding it twice.
                    if (loadPath.Length > 248 && !loadPath.Contains("\\\\?\\"))
                    {
                        loadPath = string.Concat("\\\\?\\", loadPath);
                    }
                    // The load options depend on the pattern; a file that fails to load is logged
                    // and the loop moves on to the next file.
                    MapiAttachmentCollection attachments = MapiMessage.Load(loadPath, ExtractAttachmentCreateLoadOptions(pattern)).Attachments;
                    ExtractAttachmentSaveMapiAttachments(attachments, outDir, false);
                }
                catch (Exception ex)
                {
                    LogExtractAttachmentError(ex);
                }
                i++;
            }

            // The byte total is recorded only in full mode, only when the main view type matches
            // the kind of source (an MBOX view for MBOX folders, a message-file view otherwise),
            // and only when it is above zero.
            if (!ExtractAttachmentIsLimited()
                && (isMbox ? (MainFormCustom.m_ViewType == "MBOX Folder" || MainFormCustom.m_ViewType == "MBOX Root Folder") : ExtractAttachmentIsMessageFileView())
                && usedSize > 0L)
            {
                ExtractAttachmentAddUsedSize(usedSize);
            }
        }

        /// <summary>
        /// "*.emlx" gives EMLX options that keep embedded message format, "*.msg" gives default MSG
        /// options, and any other pattern, "*.eml" included, gives EML options with TNEF
        /// attachments preserved.
        /// </summary>
        private static LoadOptions ExtractAttachmentCreateLoadOptions(string pattern)
        {
            if (pattern == "*.emlx")
            {
                EmlxLoadOptions emlxOptions = new EmlxLoadOptions();
                emlxOptions.PreserveEmbeddedMessageFormat = true;
                return emlxOptions;
            }
            if (pattern == "*.msg")
            {
                return new MsgLoadOptions();
            }
            EmlLoadOptions emlOptions = new EmlLoadOptions();
            emlOptions.PreserveTnefAttachments = true;
            return emlOptions;
        }

        /// <summary>
        /// Extracts one PST/OST folder. Any storage still held in m_PS is disposed before the file
        /// is reopened from objGS.Path, and the folder is looked up by its stored id.
        /// </summary>
        private void ExtractAttachmentFromPstFolder(TreeNode tr, FolderIdGetSet objGS)
        {
            try
            {
                string target = funToMakeDirAcceptable(string.Concat(MainFormCustom.m_MainPath, "\\", tr.FullPath.Replace(":", "")));
                if (m_PS != null)
                {
                    m_PS.Dispose();
                }
                m_PS = PersonalStorage.FromFile(objGS.Path);
                FolderInfo folder;
                m_PS.TryToGetFolderById(objGS.Id, out folder);
                MessageInfoCollection contents = null;
                if (folder.ContentCount > 0)
                {
                    // In limited mode a folder with more than 25 items is read only from index 0
                    // for 25 items; otherwise all its contents are read.
                    if (folder.ContentCount > 25 && ExtractAttachmentIsLimited())
                    {
                        contents = folder.GetContents(0, 25);
                    }
                    else
                    {
                        contents = folder.GetContents();
                    }
                }
                int iTotal = (contents == null || contents.Count == 0) ? 0 : contents.Count;
                string outDir = strToCreateDirectory(target, iTotal);
                if (contents.Count > 0)
                {
                    progressBar1.Invoke(new Action(() => progressBar1.Maximum = iTotal));
                    for (int ifor = 0; ifor < iTotal; ifor++)
                    {
                        try
                        {
                            if (m_bool)
                            {
                                break;
                            }
                            progressBar1.Invoke(new Action(() => progressBar1.Value = ifor));
                            label1.Invoke(new Action(() => label1.Text = string.Concat("Extracting item No.- ", ifor.ToString(), " of ", iTotal.ToString())));
                            MessageInfo messageInfo = contents[ifor];
                            // fromPst is true, so names come from LongFileName and data from
                            // BinaryData.
                            ExtractAttachmentSaveMapiAttachments(m_PS.ExtractAttachments(messageInfo), outDir, true);
                        }
                        catch (Exception ex)
                        {
                            LogExtractAttachmentError(ex);
                        }
                    }
                    // After a folder with items the storage is disposed and the field cleared, so
                    // the next call opens a fresh instance.
                    m_PS.Dispose();
                    m_PS = null;
                }
            }
            catch (Exception ex)
            {
                // On a failure outside the item loop the storage is disposed, but the field keeps
                // its reference until the next call replaces it.
                LogExtractAttachmentError(ex);
                if (m_PS != null)
                {
                    m_PS.Dispose();
                }
            }
        }

        /// <summary>
        /// Extracts one OLM folder. The label shows the output path relative to the main path, for
        /// example "&lt;main&gt;\Archive\Inbox" is shown as "Archive\Inbox".
        /// </summary>
        private void ExtractAttachmentFromOlmFolder(TreeNode tr, FolderIdGetSet objGS)
        {
            string strPath = funToMakeDirAcceptable(string.Concat(MainFormCustom.m_MainPath, "\\", tr.FullPath.Replace(":", "")));
            string shownPath = strPath.Replace(string.Concat(MainFormCustom.m_MainPath, "\\"), "");
            labelMigratingFolder.Invoke(new Action(() => labelMigratingFolder.Text = shownPath));
            labelMigratingFolder.Invoke(new Action(() => toolTip1.SetToolTip(labelMigratingFolder, shownPath)));
            strPath = funToMakeDirAcceptable(strPath);
            progressBar1.Invoke(new Action(() => progressBar1.Value = 0));
            iProcessing = 0;
            progressBar1.Invoke(new Action(() => progressBar1.Maximum = 0));

            // The OLM file is opened again on every call and kept in the shared field m_OLM.
            m_OLM = OlmStorage.FromFile(objGS.Path);
            OlmFolder folder = null;
            // RootID and Id are joined and split on backslashes. The first segment is taken from
            // the storage and each later one as a subfolder, so "Inbox" plus "\Work" resolves
            // Inbox and then Work.
            foreach (string part in (objGS.RootID + objGS.Id).Split(new char[] { '\\' }))
            {
                folder = folder == null ? m_OLM.GetFolder(part, true) : folder.GetSubFolder(part, true);
            }

            List<OlmMessageInfo> messages = null;
            if (folder.MessageCount > 0)
            {
                // Limited mode reads at most the first 10 messages of an OLM folder, a lower cap
                // than the 25 used by the other sources.
                if (folder.MessageCount > 10 && ExtractAttachmentIsLimited())
                {
                    messages = folder.EnumerateMessages(0, 10).ToList();
                }
                else
                {
                    messages = folder.EnumerateMessages().ToList();
                }
            }
            int iTotal = (messages == null || messages.Count == 0) ? 0 : messages.Count;
            string outDir = strToCreateDirectory(strPath, iTotal);
            progressBar1.Invoke(new Action(() => progressBar1.Maximum = iTotal));
            for (int ifor = 0; ifor < iTotal; ifor++)
            {
                if (m_bool)
                {
                    break;
                }
                progressBar1.Invoke(new Action(() => progressBar1.Value = ifor));
                label1.Invoke(new Action(() => label1.Text = string.Concat("Extracting item No.- ", ifor.ToString(), " of ", iTotal.ToString())));
                AttachmentCollection attachments;
                try
                {
                    // Each message is turned into a MailMessage that keeps addresses, embedded
                    // message format and RTF. If the conversion fails it is logged and the loop
                    // moves to the next message.
                    MapiMessage message = m_OLM.ExtractMapiMessage(messages[ifor]);
                    MailConversionOptions options = new MailConversionOptions();
                    options.KeepOriginalEmailAddresses = true;
                    options.PreserveEmbeddedMessageFormat = true;
                    options.PreserveRtfContent = true;
                    attachments = message.ToMailMessage(options).Attachments;
                }
                catch (Exception ex)
                {
                    LogExtractAttachmentError(ex);
                    continue;
                }
                foreach (Attachment attachment in attachments)
                {
                    if (string.IsNullOrEmpty(attachment.Name) || !ExtractAttachmentIsWanted(attachment.Name))
                    {
                        continue;
                    }
                    // These are Attachment objects rather than MapiAttachment ones, so the save
                    // call gets "MAILMESSAGE" instead of "MSG".
                    string saveType = "MAILMESSAGE";
                    try
                    {
                        string safeName = ExtractAttachmentSafeFileName(attachment.Name);
                        // Attachments without a content stream are skipped without a message.
                        if (attachment.ContentStream != null)
                        {
                            FunToSaveAttachmentUnique(string.Concat(outDir, "\\", safeName), saveType, attachment);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogExtractAttachmentError(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Extracts one MBOX file. All its messages are read into memory by funToReadMBOX before
        /// any are processed.
        /// </summary>
        private void ExtractAttachmentFromMboxFile(TreeNode tr, FolderIdGetSet objGS)
        {
            if (!ExtractAttachmentIsLimited() && !CForLaunchUp.m_UsedFiles.Contains(objGS.RootID))
            {
                ExtractAttachmentRegisterUsedFile(objGS.RootID);
            }
            string target = funToMakeDirAcceptable(string.Concat(MainFormCustom.m_MainPath, "\\", tr.FullPath.Replace(":", "")));
            labelMigratingFolder.Invoke(new Action(() => labelMigratingFolder.Text = objGS.Path));
            labelMigratingFolder.Invoke(new Action(() => toolTip1.SetToolTip(labelMigratingFolder, objGS.Path)));
            List<MailMessage> messages = funToReadMBOX(objGS.Path);
            int iCount = messages.Count;
            // The subfolder name is the text after the last dot of the file name, so
            // "D:\mail\archive.mbox" adds "mbox" to the target path.
            string[] pathParts = objGS.Path.Split(new char[] { '\\' });
            string[] nameParts = pathParts[pathParts.Length - 1].Split(new char[] { '.' });
            target = string.Concat(target, "\\", nameParts[nameParts.Length - 1]);
            string outDir = strToCreateDirectory(target, iCount);
            if (iCount > 0)
            {
                int i = 0;
                progressBar1.Invoke(new Action(() => progressBar1.Maximum = iCount));
                foreach (MailMessage message in messages)
                {
                    try
                    {
                        if (m_bool)
                        {
                            break;
                        }
                        // i starts at 0, so limited mode handles messages 0 to 24 and stops at the
                        // 26th.
                        if (ExtractAttachmentIsLimited() && i == 25)
                        {
                            break;
                        }
                        progressBar1.Invoke(new Action(() => progressBar1.Value = i));
                        label1.Invoke(new Action(() => label1.Text = string.Concat("Extracting item No.- ", i.ToString(), " of ", iCount.ToString())));
                        // Each MailMessage is converted to a MapiMessage so its attachments go
                        // through the shared MAPI save path.
                        ExtractAttachmentSaveMapiAttachments(MapiMessage.FromMailMessage(message).Attachments, outDir, false);
                    }
                    catch (Exception ex)
                    {
                        LogExtractAttachmentError(ex);
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// Extracts one folder of an Outlook profile through the shared Redemption session in
        /// MainFormCustom.m_NS. Any open session is logged off and a new one is logged on to the
        /// chosen profile before the store and folder are found by id.
        /// </summary>
        private void ExtractAttachmentFromOutlookFolder(TreeNode tr, FolderIdGetSet objGS)
        {
            string target = funToMakeDirAcceptable(string.Concat(MainFormCustom.m_MainPath, "\\", tr.FullPath.Replace(":", "")));
            if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn)
            {
                MainFormCustom.m_NS.Logoff();
            }
            MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            Redemption.RDOFolder folder = MainFormCustom.m_NS.GetStoreFromID(objGS.StoreId, Type.Missing).GetFolderFromID(objGS.Id, Type.Missing);
            Redemption.RDOItems items = folder.Items;
            int iTotal = items.Count;
            if (ExtractAttachmentIsLimited() && iTotal > 25)
            {
                iTotal = 25;
            }
            string outDir = strToCreateDirectory(target, iTotal);
            if (items.Count > 0)
            {
                progressBar1.Invoke(new Action(() => progressBar1.Maximum = iTotal));
                // Redemption item collections are indexed from 1, so the loop runs from 1 to
                // iTotal, with iTotal capped at 25 in limited mode.
                for (int ifor = 1; ifor <= iTotal; ifor++)
                {
                    if (m_bool)
                    {
                        break;
                    }
                    progressBar1.Invoke(new Action(() => progressBar1.Value = ifor));
                    label1.Invoke(new Action(() => label1.Text = string.Concat("Extracting item No.- ", ifor.ToString(), " of ", iTotal.ToString())));
                    Redemption.RDOMail mail = items[ifor];
                    try
                    {
                        // Saving, including any naming, is left to funToSaveAttachmentOut. A
                        // failing item is logged and the loop continues.
                        funToSaveAttachmentOut(outDir, mail);
                    }
                    catch (Exception ex)
                    {
                        LogExtractAttachmentError(ex);
                    }
                }
            }
            // The session is logged off again after the folder is done.
            if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn)
            {
                MainFormCustom.m_NS.Logoff();
            }
        }

        /// <summary>
        /// Saves a MAPI attachment collection into outDir. PST attachments use LongFileName and
        /// BinaryData, other sources use FileName and Content. Attachments with no name, no data or
        /// a name the extension filter rejects are skipped, and each save error is logged on its
        /// own.
        /// </summary>
        private void ExtractAttachmentSaveMapiAttachments(MapiAttachmentCollection attachments, string outDir, bool fromPst)
        {
            if (attachments.Count == 0)
            {
                return;
            }
            foreach (MapiAttachment attachment in attachments)
            {
                string name = fromPst ? attachment.LongFileName : attachment.FileName;
                if (string.IsNullOrEmpty(name) || !ExtractAttachmentIsWanted(name))
                {
                    continue;
                }
                try
                {
                    string safeName = ExtractAttachmentSafeFileName(name);
                    bool hasData = fromPst ? attachment.BinaryData != null : attachment.Content != null;
                    if (hasData)
                    {
                        FunToSaveAttachmentUnique(string.Concat(outDir, "\\", safeName), "MSG", attachment);
                    }
                }
                catch (Exception ex)
                {
                    LogExtractAttachmentError(ex);
                }
            }
        }

        /// <summary>
        /// With filtering off, every name passes. Otherwise a name matches when GetExtension's
        /// result equals any filter entry, ignoring case; include mode keeps matches and exclude
        /// mode keeps the rest.
        /// </summary>
        private bool ExtractAttachmentIsWanted(string fileName)
        {
            if (!ExtractAttachments.m_BoolFilter)
            {
                return true;
            }
            bool matched = false;
            foreach (string extension in ExtractAttachments.m_ExtFilter)
            {
                if (GetExtension(fileName).Equals(extension, StringComparison.CurrentCultureIgnoreCase))
                {
                    matched = true;
                }
            }
            return ExtractAttachments.m_BoolInclude ? matched : !matched;
        }

        /// <summary>
        /// Every character Windows forbids in file names becomes an underscore, so "a:b?.txt"
        /// becomes "a_b_.txt".
        /// </summary>
        private static string ExtractAttachmentSafeFileName(string fileName)
        {
            foreach (char invalid in Path.GetInvalidFileNameChars())
            {
                fileName = fileName.Replace(invalid, '_');
            }
            return fileName;
        }

        /// <summary>
        /// True when either the free-version or the expired-version flag is set; this switches on
        /// the item caps and stops the usage records.
        /// </summary>
        private static bool ExtractAttachmentIsLimited()
        {
            return CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion;
        }

        /// <summary>
        /// True only for the six EML, MSG and EMLX folder or file view types, compared
        /// case-sensitively.
        /// </summary>
        private static bool ExtractAttachmentIsMessageFileView()
        {
            string view = MainFormCustom.m_ViewType;
            return view.Equals("EML Folder") || view.Equals("MSG Folder") || view.Equals("EMLX Folder")
                || view.Equals("EML File") || view.Equals("MSG File") || view.Equals("EMLX File");
        }

        /// <summary>
        /// Opens both registry keys as writable. When the machine key is missing from the first
        /// path it is tried under WOW6432Node, the path that 32-bit registry entries use on 64-bit
        /// Windows.
        /// </summary>
        private static void ExtractAttachmentOpenLicenseKeys(out RegistryKey machineKey, out RegistryKey userKey)
        {
            machineKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
            if (machineKey == null)
            {
                machineKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
            }
            userKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
        }

        /// <summary>
        /// Adds rootId to the used-files list and writes the whole list back. Each entry is
        /// encrypted on its own, the results are joined with "_", and the joined text is encrypted
        /// again, so entries A and B are stored as Enc(Enc(A) + "_" + Enc(B)). The same value goes
        /// to "v11" in both the machine key and the user key.
        /// </summary>
        private void ExtractAttachmentRegisterUsedFile(string rootId)
        {
            RegistryKey machineKey;
            RegistryKey userKey;
            ExtractAttachmentOpenLicenseKeys(out machineKey, out userKey);
            CForLaunchUp.m_UsedFiles.Add(rootId);
            string joined = "";
            foreach (string usedFile in CForLaunchUp.m_UsedFiles)
            {
                string encrypted = AesOperation.Encrypt(usedFile, funToIV(), funToAESKEY());
                joined = joined == "" ? encrypted : string.Concat(joined, "_", encrypted);
            }
            joined = AesOperation.Encrypt(joined, funToIV(), funToAESKEY());
            machineKey.SetValue("v11", joined);
            userKey.SetValue("v11", joined);
        }

        /// <summary>
        /// Adds size to the running byte total and stores the encrypted decimal text of the new
        /// total as "v12" in both keys.
        /// </summary>
        private void ExtractAttachmentAddUsedSize(long size)
        {
            RegistryKey machineKey;
            RegistryKey userKey;
            ExtractAttachmentOpenLicenseKeys(out machineKey, out userKey);
            CForLaunchUp.m_UsedSize += size;
            string encrypted = AesOperation.Encrypt(CForLaunchUp.m_UsedSize.ToString(), funToIV(), funToAESKEY());
            machineKey.SetValue("v12", encrypted);
            userKey.SetValue("v12", encrypted);
        }

        /// <summary>
        /// Each log entry has the current time, the exception message and the stack trace, then a
        /// separator line and blank lines.
        /// </summary>
        private void LogExtractAttachmentError(Exception ex)
        {
            WriteLog(string.Concat(new string[] { DateTime.Now.ToString(), "___", ex.Message, "\n", ex.StackTrace, "\n______________________________________\n\n\n" }));
        }
    }
}
