/*
 * Extracts attachments from folders of EML and EMLX messages and drives the progress form's
 * Done/Stop button and its closing. Each public entry method turns a tree node into a destination
 * path under MainFormCustom.m_MainPath, then a recursive method walks that node and its children.
 * For each checked folder it loads every message with Aspose.Email, filters attachments by the
 * extension settings in ExtractAttachments, and saves the survivors. The shared field m_bool is
 * the stop request: the button and the closing handler set it after the user confirms, and the
 * export loops check it before each file and each child folder. Progress is pushed to the bar and
 * labels through Invoke, and in full builds the processed byte total is encrypted into the
 * registry after each folder.
 */
using Aspose.Email;
using Aspose.Email.Mapi;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;


namespace BelsaNor
{
    public partial class MigrationLevel : Form
    {
        /// <summary>
        /// While work runs the button reads something other than "Done" and acts as a Stop button;
        /// once it reads "Done" it closes the form, first opening the output folder when the
        /// current mode's open-folder flag is set. In Email mode the folder opens only when a file
        /// per folder was also chosen, and every other value of m_Choosed simply closes the form.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                if (button1.Text == "Done")
                {
                    if (MainFormCustom.m_Choosed == "Email")
                    {
                        if (ExtractEmailAddresses.m_BoolFilePerFolder)
                        {
                            if (ExtractEmailAddresses.m_BoolFolderOpen)
                            {
                                if (System.IO.Directory.Exists(MainFormCustom.m_MainPath))
                                {
                                    // Hands the folder path to the shell so it opens in a window,
                                    // rather than starting a program.
                                    Process.Start(MainFormCustom.m_MainPath);
                                }
                                else
                                {
                                    // The message box is raised through objTop.Invoke so it runs
                                    // on that control's thread and uses objTop as its owner.
                                    objTop.Invoke(new Action(() => MessageBox.Show(objTop, "No data found, so there is nothing to display.", "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Information)));
                                }
                                // Cleared before Close so MigrationLevel_FormClosing, which checks
                                // this flag, does not open the same folder a second time.
                                m_BoolFolderOpened = false;
                                this.Close();
                            }
                            else
                            {
                                this.Close();
                            }
                        }
                        else
                        {
                            this.Close();
                        }
                    }
                    else if (MainFormCustom.m_Choosed == "Attachment")
                    {
                        // Attachment mode uses ExtractAttachments' open-folder flag and has no
                        // file-per-folder condition, unlike Email mode.
                        if (ExtractAttachments.m_BoolFolderOpen)
                        {
                            if (Directory.Exists(MainFormCustom.m_MainPath))
                            {
                                Process.Start(MainFormCustom.m_MainPath);
                            }
                            else
                            {
                                objTop.Invoke(new Action(() => MessageBox.Show(objTop, "No data found, so there is nothing to display.", "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Information)));
                            }
                            m_BoolFolderOpened = false; this.Close();
                        }
                        else
                        {
                            this.Close();
                        }
                    }
                    else if (MainFormCustom.m_Choosed == "Attachment_Selected")
                    {
                        // Selected-attachment mode follows the same steps but reads
                        // AttachmentExtractSelected's flag.
                        if (AttachmentExtractSelected.m_BoolFolderOpen)
                        {
                            if (System.IO.Directory.Exists(MainFormCustom.m_MainPath))
                            {
                                Process.Start(MainFormCustom.m_MainPath);
                            }
                            else
                            {
                                objTop.Invoke(new Action(() => MessageBox.Show(objTop, "No data found, so there is nothing to display.", "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Information)));
                            }
                            m_BoolFolderOpened = false; this.Close();
                        }
                        else
                        {
                            this.Close();
                        }
                    }
                    else
                    {
                        this.Close();
                    }
                }
                else
                {
                    // Control.Invoke waits for the delegate to finish, so the lambda's write to dg
                    // is visible on the next line; the initial None counts as a No.
                    DialogResult dg = DialogResult.None;
                    objTop.Invoke(new Action(() => dg = MessageBox.Show(objTop, "Do you want to stop the data extraction?", "Kernel EML Viewer", MessageBoxButtons.YesNo, MessageBoxIcon.Question)));
                    if (dg == DialogResult.Yes)
                    {
                        // Only requests a stop: the form stays open, and the export loops break at
                        // their next check of m_bool, so the current file still finishes.
                        m_bool = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are written to the log only and never shown to the user.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
            }
        }

        /// <summary>
        /// Does something only while m_BoolFolderOpened is still true; the Done paths in
        /// button1_Click clear it first, so it covers closes from other sources such as the title
        /// bar. When the flag is false the close goes ahead with no checks.
        /// </summary>
        private void MigrationLevel_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (m_BoolFolderOpened)
                {
                    // After completion this repeats the folder-opening rules of button1_Click but
                    // without calling Close, because the form is already closing.
                    if (button1.Text == "Done")
                    {
                        if (MainFormCustom.m_Choosed == "Email")
                        {
                            if (ExtractEmailAddresses.m_BoolFilePerFolder)
                            {
                                if (ExtractEmailAddresses.m_BoolFolderOpen)
                                {
                                    if (System.IO.Directory.Exists(MainFormCustom.m_MainPath))
                                    {
                                        Process.Start(MainFormCustom.m_MainPath);
                                    }
                                    else
                                    {
                                        objTop.Invoke(new Action(() => MessageBox.Show(objTop, "No data found, so there is nothing to display.", "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Information)));
                                    }
                                }
                            }
                        }
                        else if (MainFormCustom.m_Choosed == "Attachment")
                        {
                            if (ExtractAttachments.m_BoolFolderOpen)
                            {
                                if (Directory.Exists(MainFormCustom.m_MainPath))
                                {
                                    Process.Start(MainFormCustom.m_MainPath);
                                }
                                else
                                {
                                    objTop.Invoke(new Action(() => MessageBox.Show(objTop, "No data found, so there is nothing to display.", "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Information)));
                                }
                            }
                        }
                        else if (MainFormCustom.m_Choosed == "Attachment_Selected")
                        {
                            if (AttachmentExtractSelected.m_BoolFolderOpen)
                            {
                                if (System.IO.Directory.Exists(MainFormCustom.m_MainPath))
                                {
                                    Process.Start(MainFormCustom.m_MainPath);
                                }
                                else
                                {
                                    objTop.Invoke(new Action(() => MessageBox.Show(objTop, "No data found, so there is nothing to display.", "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Information)));
                                }
                            }
                        }
                    }
                    else
                    {
                        // The close is cancelled before the question is asked, so the form stays
                        // open whatever the answer; Yes only sets the stop flag and the user has
                        // to close again later.
                        e.Cancel = true;
                        DialogResult dg = DialogResult.Abort;
                        objTop.Invoke(new Action(() => dg = MessageBox.Show(objTop, "Do you want to stop the data extraction?", "Kernel EML Viewer", MessageBoxButtons.YesNo, MessageBoxIcon.Question)));
                        if (dg == DialogResult.Yes)
                        {
                            m_bool = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
            }
        }

        private void progressBar1_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Decides whether an attachment name passes the extension filter. A name with an empty
        /// extension returns m_boolWithoutExtension whatever the filter says. In Exclude mode any
        /// match returns false, and a miss falls through to true; in Include mode only a match
        /// returns true. With filtering off, or with neither mode set, every name passes.
        /// </summary>
        private bool AttachmentFilter(string strFileName)
        {
            try
            {
                // GetExtension's result is compared with plain ==, so the filter entries must
                // match its exact form and case; a difference in case counts as no match here.
                string Ext = GetExtension(strFileName);
                if (Ext == "")
                {
                    return m_boolWithoutExtension;
                }

                if (ExtractAttachments.m_BoolFilter)
                {
                    if (ExtractAttachments.m_BoolExclude)
                    {
                        foreach (string strExt in ExtractAttachments.m_ExtFilter)
                        {
                            if (Ext == strExt)
                            {
                                return false;
                            }
                        }
                    }
                    else if (ExtractAttachments.m_BoolInclude)
                    {
                        foreach (string strExt in ExtractAttachments.m_ExtFilter)
                        {
                            if (Ext == strExt)
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                }
                
                return true;
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                // Any exception rejects the attachment, so it is skipped rather than saved.
                return false;
            }
        }

        /// <summary>
        /// Saves the attachments of every message directly inside strSrcPath; subfolders are not
        /// searched. FileInfo.Extension includes the leading dot and is compared case-sensitively,
        /// so strFileExtension must be given in the same form, for example ".msg".
        /// </summary>
        private bool ReadAttachments(string strSrcPath, string strDestPath, string strFileExtension, ref string strError)
        {
            try
            {
                DirectoryInfo sourceDirectoryInfo = new DirectoryInfo(strSrcPath);

                foreach (FileInfo msg in sourceDirectoryInfo.GetFiles())
                {
                    if (msg.Extension == strFileExtension)
                    {
                        // Each matching file is loaded with MsgLoadOptions, so it is read as an
                        // Outlook MSG file.
                        MsgLoadOptions opts = new MsgLoadOptions();
                        MapiMessage mapiMsg = MapiMessage.Load(msg.FullName, opts);
                        if (mapiMsg.Attachments.Count > 0)
                        {
                            // The result of SaveAttachment is not checked, and strError is only
                            // passed through and never set here.
                            SaveAttachment(strDestPath, mapiMsg.Attachments, ref strError);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                // An exception while loading any one file ends the whole loop, so later files in
                // the folder are not processed and false is returned.
                return false;
            }

        }

        /// <summary>
        /// Creates the destination folder if needed, then saves each attachment that
        /// AttachmentFilter accepts under its DisplayName. Any exception stops the remaining
        /// attachments of this message and returns false.
        /// </summary>
        private bool SaveAttachment(string strDestPath, List<MapiAttachment> mapiAttachment, ref string strError)
        {
            try
            {
                if (!Directory.Exists(strDestPath))
                {
                    Directory.CreateDirectory(strDestPath);
                }
                foreach (MapiAttachment attachment in mapiAttachment)
                {
                    if (AttachmentFilter(attachment.DisplayName))
                    {
                        String strFileName = attachment.DisplayName;
                        // Every character that Windows forbids in file names is replaced with '_';
                        // for example "a/b.txt" becomes "a_b.txt".
                        foreach (Char c in Path.GetInvalidFileNameChars())
                        {
                            if (strFileName.Contains(c))
                            {
                                strFileName = strFileName.Replace(c, '_');
                            }
                        }
                        attachment.Save(Path.Combine(strDestPath, strFileName));
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                return false;
            }
        }

        /// <summary>
        /// Ignores the incoming path and rebuilds it from m_MainPath plus the node's FullPath with
        /// colons removed. Empty segments are dropped and each kept segment is trimmed. Example:
        /// m_MainPath "D:\Out" and FullPath "C:\Mail\Inbox" give "D:\Out\C\Mail\Inbox"; the colon
        /// of the main path stays because Replace runs only on FullPath.
        /// </summary>
        public void ExportRecursiveEMLXFolder(TreeNode tr, string path)
        {
            try
            {
                String[] strArrPath = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                path = "";
                foreach (string strVal in strArrPath)
                {
                    // Leading empty segments give a "\" prefix, and later ones are skipped. For
                    // "\\srv\share" the first two empty segments leave path as "\", then "srv"
                    // appends to give "\\srv", which keeps the network prefix.
                    if (strVal == "")
                    {
                        if (path == "" || path == "\\")
                            path = "\\";
                    }
                    else
                    {
                        if (path == "")
                        {
                            path = strVal.Trim();
                        }
                        else
                        {
                            path = path + "\\" + strVal.Trim();
                        }
                    }
                }
                path = funToMakeDirAcceptable(path);
                // The cleaned path is the destination root for this node; the recursion adds one
                // folder level per child node.
                ExportRecurseEMLXFolder(path, tr);
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
            }
        }

        /// <summary>
        /// Exports the attachments of one tree node's EMLX folder into dDir, then recurses into
        /// every child node. A node is processed only when StateImageIndex is 1 or 2. Children are
        /// visited whatever the parent's state, and they get dDir plus their own folder name, not
        /// the directory returned by strToCreateDirectory.
        /// </summary>
        public void ExportRecurseEMLXFolder(String dDir, TreeNode tr)
        {
            try
            {
                if (tr.StateImageIndex == 1 || tr.StateImageIndex == 2)
                {
                    // The node's Tag must hold a FolderIdGetSet; its Path is the source folder
                    // that is read, and it is also shown in the label and the tooltip.
                    FolderIdGetSet objSubNode = ((FolderIdGetSet)tr.Tag);
                    labelMigratingFolder.Invoke(new Action(() => labelMigratingFolder.Text = objSubNode.Path));
                    labelMigratingFolder.Invoke(new Action(() => toolTip1.SetToolTip(labelMigratingFolder, objSubNode.Path)));
                    string dir = "";
                    String[] Files = null;
                    String strExtension = "*.emlx";
                    // The file count is passed to strToCreateDirectory and also sets the progress
                    // bar maximum and the "of N" in the label.
                    int iTotal = Directory.GetFiles(objSubNode.Path, strExtension).Length;

                    dir = strToCreateDirectory(dDir, iTotal);
                    Files = Directory.GetFiles(objSubNode.Path, strExtension);
                    // A 1-based counter that feeds the progress value and label text; it is
                    // incremented after each file, including files that failed.
                    int i = 1;

                    progressBar1.Invoke(new Action(() => progressBar1.Maximum = iTotal));

                    long byteCount = 0;
                    foreach (String strPath in Files)
                    {
                        try
                        {
                            // Checked before each file, so a stop request leaves the rest of the
                            // folder unprocessed.
                            if (m_bool)
                            {
                                break;
                            }
                            // In free or expired builds the loop breaks when i reaches 25, so at
                            // most 24 files per folder are handled; since bytes are counted only
                            // in the else branch, these runs never add to the usage total.
                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                            {
                                if (i >= 25)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                FileInfo fi = new FileInfo(strPath);
                                // Adds the size of the source message file, not the size of its
                                // attachments, to the total recorded in the registry after the
                                // loop.
                                byteCount += (int)fi.Length;
                            }
                            progressBar1.Invoke(new Action(() => progressBar1.Value = i));
                            label1.Invoke(new Action(() => label1.Text = "Extracting item No.- " + i.ToString() + " of " + iTotal.ToString()));
                            string strEmlPath = strPath;
                            // PreserveEmbeddedMessageFormat asks Aspose.Email to keep embedded
                            // messages in their own format when the EMLX file is loaded.
                            EmlxLoadOptions oLoadOptions = new EmlxLoadOptions();
                            oLoadOptions.PreserveEmbeddedMessageFormat = true;

                            // Paths longer than 248 characters get the "\\?\" prefix so Windows
                            // accepts them beyond the usual path-length limit; a path that already
                            // contains the prefix is left unchanged.
                            if (strEmlPath.Length > 248 && !strEmlPath.Contains(@"\\?\"))
                            {
                                strEmlPath = @"\\?\" + strEmlPath;
                            }

                            var attachments = MapiMessage.Load(strEmlPath, oLoadOptions).Attachments;
                            if (attachments.Count != 0)
                            {
                                foreach (MapiAttachment att in attachments)
                                {
                                    // Attachments with no LongFileName are skipped entirely and
                                    // are never logged.
                                    if (!string.IsNullOrEmpty(att.LongFileName))
                                    {
                                        // Three cases follow: with filtering on and Include set,
                                        // only matching extensions are saved; with filtering on
                                        // and Include not set, matches are excluded, so the
                                        // Exclude flag itself is not read here; with filtering
                                        // off, everything is saved.
                                        if (ExtractAttachments.m_BoolFilter)
                                        {
                                            if (ExtractAttachments.m_BoolInclude)
                                            {
                                                bool flag = false;
                                                foreach (string ext in ExtractAttachments.m_ExtFilter)
                                                {
                                                    // Unlike AttachmentFilter, this comparison ignores
                                                    // case under the current culture, and the loop keeps
                                                    // going after a match; it only sets the flag. An
                                                    // empty extension gets no special handling here.
                                                    if (GetExtension(att.LongFileName).Equals(ext, StringComparison.CurrentCultureIgnoreCase))
                                                    {
                                                        flag = true;
                                                    }
                                                }
                                                if (flag)
                                                {
                                                    try
                                                    {
                                                        String strFileName = att.LongFileName;
                                                        foreach (Char c in Path.GetInvalidFileNameChars())
                                                        {
                                                            if (strFileName.Contains(c))
                                                            {
                                                                strFileName = strFileName.Replace(c, '_');
                                                            }
                                                        }
                                                        // Attachments whose BinaryData is null are passed
                                                        // over without a log entry.
                                                        if (att.BinaryData != null)
                                                        {
                                                            // The target is the folder prepared for this message
                                                            // folder plus the cleaned name, and it is handed to
                                                            // FunToSaveAttachmentUnique together with "MSG" and
                                                            // the attachment.
                                                            FunToSaveAttachmentUnique(dir + "\\" + strFileName, "MSG", att);
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        // A failure on one attachment is logged and the loop
                                                        // moves on to the next attachment of the same
                                                        // message.
                                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                bool flag = true;
                                                foreach (string ext in ExtractAttachments.m_ExtFilter)
                                                {
                                                    if (GetExtension(att.LongFileName).Equals(ext, StringComparison.CurrentCultureIgnoreCase))
                                                    {
                                                        flag = false;
                                                    }
                                                }
                                                if (flag)
                                                {
                                                    try
                                                    {
                                                        String strFileName = att.LongFileName;
                                                        foreach (Char c in Path.GetInvalidFileNameChars())
                                                        {
                                                            if (strFileName.Contains(c))
                                                            {
                                                                strFileName = strFileName.Replace(c, '_');
                                                            }
                                                        }
                                                        if (att.BinaryData != null)
                                                        {
                                                            FunToSaveAttachmentUnique(dir + "\\" + strFileName, "MSG", att);
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            try
                                            {
                                                String strFileName = att.LongFileName;
                                                foreach (Char c in Path.GetInvalidFileNameChars())
                                                {
                                                    if (strFileName.Contains(c))
                                                    {
                                                        strFileName = strFileName.Replace(c, '_');
                                                    }
                                                }
                                                if (att.BinaryData != null)
                                                {
                                                    FunToSaveAttachmentUnique(dir + "\\" + strFileName, "MSG", att);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure anywhere in one message is logged, and i still advances so
                            // the counter stays in step with the file's position.
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                        }
                        i++;
                    }

                    // Usage is recorded only in full builds, only for the six listed view types,
                    // and only when some bytes were counted; it happens once per folder, after its
                    // loop, so a stopped folder still records the files it counted.
                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                    {
                        if (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File"))
                        {
                            if (byteCount > 0)
                            {
                                // Both registry keys are opened for writing; the machine key is
                                // looked up first under the normal path and then under
                                // WOW6432Node.
                                RegistryKey objRegistryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                if (objRegistryKey == null)
                                {
                                    objRegistryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                }
                                RegistryKey objRegistryKey1 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                                // The running total in CForLaunchUp.m_UsedSize grows before the
                                // writes, so the in-memory value and both registry copies hold the
                                // same cumulative number.
                                CForLaunchUp.m_UsedSize += byteCount;
                                string val = CForLaunchUp.m_UsedSize.ToString();
                                // The decimal text of the total is encrypted with AesOperation
                                // using the values from funToIV and funToAESKEY, and the same
                                // ciphertext goes to value "v12" under both keys.
                                val = AesOperation.Encrypt(val, funToIV(), funToAESKEY());
                                //encrypt value
                                objRegistryKey.SetValue("v12", val);
                                objRegistryKey1.SetValue("v12", val);
                            }
                        }
                    }

                }

                // Child folders are visited in tree order, and m_bool is checked before each one
                // so a stop request halts the descent.
                if (tr.Nodes != null && tr.Nodes.Count > 0)
                {
                    foreach (TreeNode node in tr.Nodes)
                    {
                        if (m_bool)
                        {
                            break;
                        }
                        // The child's output folder name is the last segment of its source path,
                        // split on either slash; for example "C:\Mail\Inbox\Work" adds "\Work" to
                        // dDir.
                        String[] strName = ((FolderIdGetSet)node.Tag).Path.Split('\\', '/');
                        String temp = strName[strName.Length - 1];
                        ExportRecurseEMLXFolder(dDir + "\\" + temp, node);
                    }
                }
            }
            catch (Exception ex)
            {
                // This handler wraps the whole method, so an exception outside the per-file try
                // also skips any remaining children of this node.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
            }
        }

        /// <summary>
        /// Builds the destination path for an EML export with the same rules as
        /// ExportRecursiveEMLXFolder, then starts ExportRecurseEMLFolder with it.
        /// </summary>
        public void ExportRecursiveEMLFolder(TreeNode tr, string path)
        {
            try
            {
                String[] strArrPath = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                path = "";
                foreach (string strVal in strArrPath)
                {
                    if (strVal == "")
                    {
                        // As in the EMLX version, leading empty segments collapse into a "\"
                        // prefix, which keeps a "\\server" style root.
                        if (path == "" || path == "\\")
                            path = "\\";
                    }
                    else
                    {
                        if (path == "")
                        {
                            path = strVal.Trim();
                        }
                        else
                        {
                            path = path + "\\" + strVal.Trim();
                        }
                    }
                }
                path = funToMakeDirAcceptable(path);
                ExportRecurseEMLFolder(path, tr);
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
            }
        }

        /// <summary>
        /// Does the same work as ExportRecurseEMLXFolder for EML folders. It differs only in the
        /// "*.eml" search pattern and in loading each file with EmlLoadOptions; filtering, saving,
        /// the free-build limit, usage recording and recursion work the same way.
        /// </summary>
        public void ExportRecurseEMLFolder(String dDir, TreeNode tr)
        {
            try
            {
                if (tr.StateImageIndex == 1 || tr.StateImageIndex == 2)
                {
                    FolderIdGetSet objSubNode = ((FolderIdGetSet)tr.Tag);
                    labelMigratingFolder.Invoke(new Action(() => labelMigratingFolder.Text = objSubNode.Path));
                    labelMigratingFolder.Invoke(new Action(() => toolTip1.SetToolTip(labelMigratingFolder, objSubNode.Path)));
                    string dir = "";
                    String[] Files = null;
                    String strExtension = "*.eml";
                    // Under Directory.GetFiles, a three-letter extension in a pattern such as
                    // "*.eml" also matches longer extensions that begin with it, so ".emlx" files
                    // in the folder are counted and loaded here as well.
                    int iTotal = Directory.GetFiles(objSubNode.Path, strExtension).Length;

                    dir = strToCreateDirectory(dDir, iTotal);
                    Files = Directory.GetFiles(objSubNode.Path, strExtension);
                    int i = 1;

                    progressBar1.Invoke(new Action(() => progressBar1.Maximum = iTotal));
                    

                    long byteCount = 0;
                    foreach (String strPath in Files)
                    {
                        try
                        {
                            if (m_bool)
                            {
                                break;
                            }
                            // The same free or expired cap applies: processing stops when i
                            // reaches 25, so at most 24 files are handled and none of their sizes
                            // are counted.
                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                            {
                                if (i >= 25)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                FileInfo fi = new FileInfo(strPath);
                                // The long cast follows the summing rule of the EMLX export: the
                                // source file's size, not the attachment sizes, goes into the
                                // registry total.
                                byteCount += (int)fi.Length;
                            }
                            progressBar1.Invoke(new Action(() => progressBar1.Value = i));
                            label1.Invoke(new Action(() => label1.Text = "Extracting item No.- " + i.ToString() + " of " + iTotal.ToString()));
                            string strEmlPath = strPath;
                            EmlLoadOptions oLoadOptions = new EmlLoadOptions();
                            // PreserveTnefAttachments asks Aspose.Email to keep TNEF attachments
                            // as they are when the EML file is loaded.
                            oLoadOptions.PreserveTnefAttachments = true;


                            // The long-path prefix is added on the same 248-character rule as in
                            // the EMLX export.
                            if (strEmlPath.Length > 248 && !strEmlPath.Contains(@"\\?\"))
                            {
                                strEmlPath = @"\\?\" + strEmlPath;
                            }
                            var attachments = MapiMessage.Load(strEmlPath, oLoadOptions).Attachments;
                            if (attachments.Count != 0)
                            {
                                foreach (MapiAttachment att in attachments)
                                {
                                    if (!string.IsNullOrEmpty(att.LongFileName))
                                    {
                                        // With filtering on, Include keeps only matching
                                        // extensions and any other setting drops them; without
                                        // filtering every named attachment with data is saved.
                                        if (ExtractAttachments.m_BoolFilter)
                                        {
                                            if (ExtractAttachments.m_BoolInclude)
                                            {
                                                bool flag = false;
                                                foreach (string ext in ExtractAttachments.m_ExtFilter)
                                                {
                                                    // The match ignores case, and several list entries
                                                    // may match without changing the outcome, since they
                                                    // only set the flag to the same value.
                                                    if (GetExtension(att.LongFileName).Equals(ext, StringComparison.CurrentCultureIgnoreCase))
                                                    {
                                                        flag = true;
                                                    }
                                                }
                                                if (flag)
                                                {
                                                    try
                                                    {
                                                        String strFileName = att.LongFileName;
                                                        foreach (Char c in Path.GetInvalidFileNameChars())
                                                        {
                                                            if (strFileName.Contains(c))
                                                            {
                                                                strFileName = strFileName.Replace(c, '_');
                                                            }
                                                        }
                                                        if (att.BinaryData != null)
                                                        {
                                                            // Each save goes into the folder created for the
                                                            // current source folder, not into a per-message
                                                            // folder.
                                                            FunToSaveAttachmentUnique(dir + "\\" + strFileName, "MSG", att);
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
                                                bool flag = true;
                                                foreach (string ext in ExtractAttachments.m_ExtFilter)
                                                {
                                                    if (GetExtension(att.LongFileName).Equals(ext, StringComparison.CurrentCultureIgnoreCase))
                                                    {
                                                        flag = false;
                                                    }
                                                }
                                                if (flag)
                                                {
                                                    try
                                                    {
                                                        String strFileName = att.LongFileName;
                                                        foreach (Char c in Path.GetInvalidFileNameChars())
                                                        {
                                                            if (strFileName.Contains(c))
                                                            {
                                                                strFileName = strFileName.Replace(c, '_');
                                                            }
                                                        }
                                                        if (att.BinaryData != null)
                                                        {
                                                            FunToSaveAttachmentUnique(dir + "\\" + strFileName, "MSG", att);
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            try
                                            {
                                                String strFileName = att.LongFileName;
                                                foreach (Char c in Path.GetInvalidFileNameChars())
                                                {
                                                    if (strFileName.Contains(c))
                                                    {
                                                        strFileName = strFileName.Replace(c, '_');
                                                    }
                                                }
                                                if (att.BinaryData != null)
                                                {
                                                    FunToSaveAttachmentUnique(dir + "\\" + strFileName, "MSG", att);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A message that fails to load is logged, and processing continues
                            // with the next file in the folder.
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                        }
                        i++;
                    }

                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                    {
                        // The usage total is written only for these six view-type strings; any
                        // other view type leaves the registry untouched even in full builds.
                        if (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File"))
                        {
                            if (byteCount > 0)
                            {
                                RegistryKey objRegistryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                if (objRegistryKey == null)
                                {
                                    objRegistryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                }
                                RegistryKey objRegistryKey1 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                                // This adds the bytes of this folder only; each recursive call
                                // keeps its own byteCount, so a parent's count is never added
                                // again for its children.
                                CForLaunchUp.m_UsedSize += byteCount;
                                string val = CForLaunchUp.m_UsedSize.ToString();
                                val = AesOperation.Encrypt(val, funToIV(), funToAESKEY());
                                //encrypt value
                                objRegistryKey.SetValue("v12", val);
                                objRegistryKey1.SetValue("v12", val);
                            }
                        }
                    }

                }

                // Child nodes are exported after the current folder's files are finished, depth
                // first, each into a subfolder named after the last segment of its path.
                if (tr.Nodes != null && tr.Nodes.Count > 0)
                {
                    foreach (TreeNode node in tr.Nodes)
                    {
                        if (m_bool)
                        {
                            break;
                        }
                        String[] strName = ((FolderIdGetSet)node.Tag).Path.Split('\\', '/');
                        String temp = strName[strName.Length - 1];
                        ExportRecurseEMLFolder(dDir + "\\" + temp, node);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
            }
        }
    }
}
