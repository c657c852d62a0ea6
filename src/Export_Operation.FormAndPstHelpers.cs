/*
 * Runs an export in a background task started when the form loads, and writes messages from loose
 * EML, EMLX or MSG files, MBOX sources or search results into sub-folders of a PST. Progress and
 * the current folder are shown through Invoke calls, because the work runs off the UI thread. The
 * members share some state. m_PSDes is the PST being written, and m_LastCreatedPST is its path,
 * which the split check reads and replaces. m_bool is the stop flag that Cancel sets and the item
 * loop reads. Path helpers clean folder and file names, log helpers append to an internal log and
 * an optional report, and the checked-node finders choose which tree nodes are exported.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Olm;
using Aspose.Email.Storage.Pst;
using Microsoft.Win32;
using Redemption;

namespace BelsaNor
{
    public partial class Export_Operation : Form
    {
        private IContainer components = null;
        private Button button1;
        private Label label1;
        private ProgressBar progressBar1;
        private Label labelMigratingFolder;
        private ToolTip toolTip1;
        PersonalStorage m_PS = null;
        /// <summary>
        /// The PST currently receiving messages; funToExportSearchToPST creates and disposes it,
        /// and a split in funToExportToPST replaces it with a new file.
        /// </summary>
        PersonalStorage m_PSDes = null;
        OlmStorage m_OLM = null;
        int iProcessing = 0;

        /// <summary>
        /// Characters removed from every path segment: the seven reserved by Windows plus control
        /// characters 0 to 31. Backslash and slash are absent because funToCleanPath splits on them
        /// before filtering.
        /// </summary>
        static readonly char[] m_InvalidPathChars = "<>:\"|?*".Concat(Enumerable.Range(0, 32).Select(c => (char)c)).ToArray();

        public Export_Operation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Internal diagnostic log at MainFormCustom.m_logFilePath; any write failure is swallowed
        /// by funToAppendLog.
        /// </summary>
        public void WriteLog(string strLog)
        {
            funToAppendLog(MainFormCustom.m_logFilePath, strLog);
        }

        // The user's log report: a text file in the output folder.
        public void WriteLogOuter(string strLog)
        {
            // Nothing is written to the report while the report option is off.
            if (m_BoolLogReport)
                funToAppendLog(funToLogReportPath(), strLog);
        }

        internal static string funToLogReportPath()
        {
            // An unset main path yields "", which funToAppendLog treats as no file. A main path of
            // C:\Out gives C:\Out\Export_Log_Report.txt, cleaned and joined with this system's
            // separator.
            return MainFormCustom.m_MainPath == "" ? "" : funToCleanPath(MainFormCustom.m_MainPath + "\\Export_Log_Report.txt");
        }

        internal static void funToAppendLog(string strFile, string strLog)
        {
            try
            {
                // An empty path means no logging. The folder is created first so the append has
                // somewhere to go, and any I/O error is dropped so logging cannot interrupt an
                // export.
                if (strFile != "")
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(strFile));
                    File.AppendAllText(strFile, strLog);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// IV and key passed to AesOperation.Encrypt when the usage record is stored.
        /// </summary>
        string funToIV() { return CForLaunchUp.funToIV(); }
        string funToAESKEY() { return CForLaunchUp.funToAESKEY(); }

        public string funToMakeDirAcceptable(string strPath)
        {
            return funToCleanPath(strPath);
        }

        // Cleans every segment of a folder or file path (the drive colon and the extension stay) and joins the segments
        // with this system's separator, so that folders nest under Mono too; the \\?\ prefix is kept on Windows only.
        internal static string funToCleanPath(string strPath)
        {
            bool bLong = strPath.StartsWith(@"\\?\");
            string[] parts = (bLong ? strPath.Substring(4) : strPath).Split('\\', '/');
            for (int i = 0; i < parts.Length; i++)
            {
                // A first segment such as "C:" is kept whole, since filtering would strip its
                // colon. Example: C:\A?b\<x>.eml gives the parts C:, Ab and x.eml. Each other
                // segment also loses leading and trailing spaces, and empty segments survive, so
                // doubled separators stay doubled.
                if (!(i == 0 && parts[i].Length == 2 && parts[i][1] == ':'))
                    parts[i] = string.Concat(parts[i].Split(m_InvalidPathChars)).Trim();
            }
            // The \\?\ prefix is put back only when the separator is a backslash.
            return (bLong && Path.DirectorySeparatorChar == '\\' ? @"\\?\" : "") + string.Join(Path.DirectorySeparatorChar.ToString(), parts);
        }

        // The folder for a node's items: made when absent, reused when present; "" when empty folders are skipped and it has no items.
        public string strToCreateDirectory(string strDownload, int iTotal)
        {
            if (m_BoolEmptyFolder && iTotal == 0)
                return "";
            // The cleaned path is returned even when creating the folder failed; the failure is
            // only logged.
            strDownload = funToMakeDirAcceptable(strDownload);
            try
            {
                Directory.CreateDirectory(strDownload);
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
            }
            return strDownload;
        }

        // True when the item's date lies within the bounds that are switched on (both inclusive).
        public bool funToFilterDate(object item, string type)
        {
            try
            {
                DateTime date;
                // type chooses the date used: Date for "mail", DeliveryTime for "mapi",
                // CreationTime for "rdo". Any other type passes without a check.
                if (type == "mail")
                    date = ((MailMessage)item).Date;
                else if (type == "mapi")
                    date = ((MapiMessage)item).DeliveryTime;
                else if (type == "rdo")
                    date = ((RDOMail)item).CreationTime;
                else
                    return true;
                // A bound that is off is ignored. Comparisons include the time of day, so an item
                // falling later in the day than the To bound's time fails.
                return (!m_BoolFilterFrom || date >= m_DateFilterFrom) && (!m_BoolFilterTo || date <= m_DateFilterTo);
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                // A failed cast or read counts as filtered out.
                return false;
            }
        }

        #region Checked nodes (StateImageIndex 0 unchecked, 1 checked, 2 partly checked)

        // Every checked or partly checked node below: each is exported as one folder.
        void FindCheckedNodes(List<TreeNode> checked_nodes, TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.StateImageIndex == 1 || node.StateImageIndex == 2)
                    checked_nodes.Add(node);
                // Children are visited whatever the node's state, so every checked descendant is
                // listed as well as its checked ancestors.
                FindCheckedNodes(checked_nodes, node.Nodes);
            }
        }

        void FindCheckedNodesMBOX(List<TreeNode> checked_nodes, TreeNodeCollection nodes)
        {
            FindCheckedNodes(checked_nodes, nodes);
        }

        // A fully checked folder is exported with its sub-folders by the recursive helpers, so its children are not
        // listed, except below an MBOX folder, whose helpers export one directory each.
        void FindCheckedNodesOthers(List<TreeNode> checked_nodes, TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                // The Tag must be a FolderIdGetSet, or the cast throws.
                string type = ((FolderIdGetSet)node.Tag).Type;
                if (node.StateImageIndex == 1 || node.StateImageIndex == 2)
                    checked_nodes.Add(node);
                // The walk descends below unchecked or partly checked nodes unless they are an
                // "MBOX File", and below fully checked nodes only when they are an "MBOX Folder".
                // A fully checked "MBOX File", for example, stops the walk.
                if ((node.StateImageIndex != 1 && type != "MBOX File") || (node.StateImageIndex == 1 && type == "MBOX Folder"))
                    FindCheckedNodesOthers(checked_nodes, node.Nodes);
            }
        }

        #endregion

        #region To PST

        public void ExportMBOXFolderFileToPST(string strDir, string strView, FolderInfo fRoot, string strFileCreatedBackup)
        {
            // Takes the EML path: the loose .eml files directly in strDir.
            ExportEMLFolderToPST(strDir, strView, fRoot, strFileCreatedBackup);
        }

        public void ExportMBOXFolderToPST(string strFile, string strView, FolderInfo fRoot, string strFileCreatedBackup)
        {
            try
            {
                // The MBOX's MailMessage items are converted to MAPI, and the sub-folder is named
                // after the view path with its colons removed. These items are not file paths, so
                // they add nothing to the usage size.
                funToExportToPST(strView, strView.Replace(":", ""), fRoot, strFileCreatedBackup, funToReadMBOX(strFile).Cast<object>().ToList(), o => MapiMessage.FromMailMessage((MailMessage)o));
            }
            catch (Exception ex)
            {
                funToLogError(ex);
            }
        }

        public void ExportMboxToPSTNew(FolderInfo fRoot, TreeNode tr, string strFile)
        {
            // Writes into the PST at m_LastCreatedPST, which is also the base path for a split.
            ExportMBOXFolderToPST(strFile, tr.FullPath, fRoot, m_LastCreatedPST);
        }

        public void ExportEMLFolderToPST(string strDir, string strView, FolderInfo fRoot, string strFileCreatedBackup)
        {
            funToExportFilesToPST(strDir, "*.eml", strView, fRoot, strFileCreatedBackup, f => MapiMessage.Load(f, new EmlLoadOptions { PreserveTnefAttachments = true }));
        }

        public void ExportEMLXFolderToPST(string strDir, string strView, FolderInfo fRoot, string strFileCreatedBackup)
        {
            funToExportFilesToPST(strDir, "*.emlx", strView, fRoot, strFileCreatedBackup, f => MapiMessage.Load(f, new EmlxLoadOptions { PreserveEmbeddedMessageFormat = true }));
        }

        public void ExportMSGFolderToPST(string strDir, string strView, FolderInfo fRoot, string strFileCreatedBackup)
        {
            funToExportFilesToPST(strDir, "*.msg", strView, fRoot, strFileCreatedBackup, f => MapiMessage.Load(f, new MsgLoadOptions()));
        }

        public void ExportEMLSearchToPST(TreeNode tr)
        {
            funToExportSearchToPST(tr, f => MapiMessage.Load(f, new EmlLoadOptions { PreserveTnefAttachments = true }));
        }

        public void ExportEMLXSearchToPST(TreeNode tr)
        {
            funToExportSearchToPST(tr, f => MapiMessage.Load(f, new EmlxLoadOptions { PreserveEmbeddedMessageFormat = true }));
        }

        void funToExportFilesToPST(string strDir, string strPattern, string strView, FolderInfo fRoot, string strFileCreatedBackup, Func<string, MapiMessage> load)
        {
            try
            {
                // GetFiles does not search sub-folders. The items are file paths, so their on-disk
                // sizes count toward the usage record.
                funToExportToPST(strView, strView.Replace(":", ""), fRoot, strFileCreatedBackup, Directory.GetFiles(strDir, strPattern).Cast<object>().ToList(), o => load((string)o));
            }
            catch (Exception ex)
            {
                funToLogError(ex);
            }
        }

        // Loose files of a node, into their own PST, as ExportMSGSearchToPST does.
        void funToExportSearchToPST(TreeNode tr, Func<string, MapiMessage> load)
        {
            try
            {
                FolderIdGetSet fds = (FolderIdGetSet)tr.Tag;
                // Passing iTotal as 1 forces the folder to be created even when empty folders are
                // skipped.
                string strDir = strToCreateDirectory(MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", ""), 1);
                string strPST = funToMakeDirAcceptable(strDir + "\\" + tr.Text + ".pst");
                // Must be set before funToExportToPST runs, because its split check reads this
                // file's size.
                m_LastCreatedPST = strPST;
                m_PSDes = PersonalStorage.Create(strPST, FileFormatVersion.Unicode);
                m_PSDes.Store.ChangeDisplayName(tr.Text);
                // The sub-folder takes the file name of fds.Path without its extension.
                funToExportToPST(tr.FullPath, Path.GetFileNameWithoutExtension(fds.Path), m_PSDes.RootFolder, strPST, fds.files.Cast<object>().ToList(), o => load((string)o));
                m_PSDes.Dispose();
            }
            catch (Exception ex)
            {
                funToLogError(ex);
            }
        }

        // Adds the items to the sub-folder strFolder of the PST being written (m_PSDes), as ExportSubPstToPST does: the
        // empty-folder option, the trial's 25 items per folder, the date filter, a split check every 10 items and, for
        // message files, the usage record.
        void funToExportToPST(string strView, string strFolder, FolderInfo fRoot, string strFileCreatedBackup, List<object> items, Func<object, MapiMessage> load)
        {
            // Label and tooltip updates go through Invoke because this runs on the task started in
            // MigrationLevel_Load.
            labelMigratingFolder.Invoke(new Action(() => { labelMigratingFolder.Text = strView; toolTip1.SetToolTip(labelMigratingFolder, strView); }));
            // Free or expired licences keep only the first 25 items of each folder.
            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                items = items.Take(25).ToList();
            int iTotal = items.Count;
            progressBar1.Invoke(new Action(() => { progressBar1.Value = 0; progressBar1.Maximum = iTotal; }));
            // Returns before the sub-folder is added, so no empty folder appears in the PST; the
            // progress bar has already been reset to 0.
            if (m_BoolEmptyFolder && iTotal == 0)
                return;
            FolderInfo f = fRoot.AddSubFolder(strFolder, true);
            f.ChangeContainerClass("IPF.Note");
            long totalSize = 0;
            // m_bool is checked before each item, so a stop takes effect after the current item.
            for (int i = 0; i < iTotal && !m_bool; i++)
            {
                try
                {
                    // The check runs when i is 10, 20, 30 and so on, meaning after every tenth
                    // item added. It compares the current PST's size, converted by FileSize, with
                    // m_FileSplitAt. The file can therefore pass the limit by up to nine items
                    // before it is split.
                    if (m_BoolSplitPST && i > 0 && i % 10 == 0 && FileSize(new FileInfo(m_LastCreatedPST).Length) >= m_FileSplitAt)
                    {
                        // The new PST keeps the old store's display name and gets a fresh
                        // sub-folder with the same name. Its path comes from
                        // FunToReturnAcceptedPath(strFileCreatedBackup).
                        string storeName = m_PSDes.Store.DisplayName;
                        m_LastCreatedPST = FunToReturnAcceptedPath(strFileCreatedBackup);
                        m_PSDes.Dispose();
                        m_PSDes = PersonalStorage.Create(m_LastCreatedPST, FileFormatVersion.Unicode);
                        m_PSDes.Store.ChangeDisplayName(storeName);
                        f = m_PSDes.RootFolder.AddSubFolder(strFolder, true);
                        f.ChangeContainerClass("IPF.Note");
                    }
                    // Invoke waits for the UI thread, so the captured i still holds this item's
                    // value.
                    progressBar1.Invoke(new Action(() => progressBar1.Value = i + 1));
                    label1.Invoke(new Action(() => label1.Text = "Exporting item No.- " + (i + 1).ToString() + " of " + iTotal.ToString()));
                    MapiMessage msg = load(items[i]);
                    // Only file-path items add to totalSize, and they do so before the date
                    // filter, so filtered-out files still count.
                    if (items[i] is string s)
                        totalSize += new FileInfo(s).Length;
                    // The date filter is consulted only when one of its bounds is on.
                    if (!(m_BoolFilterFrom || m_BoolFilterTo) || funToFilterDate(msg, "mapi"))
                        f.AddMessage(msg);
                }
                catch (Exception ex)
                {
                    funToLogError(ex);
                }
            }
            // The usage record is written only for licensed runs that read files. The encrypted
            // running total is stored as "v12" under the local-machine key, tried at the 64-bit
            // path first and then under WOW6432Node, and under the current-user key. A key that
            // fails to open skips that write.
            if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && totalSize > 0)
            {
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true) ?? Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                RegistryKey rkCU = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                // m_UsedSize accumulates across folders, so each call stores the running total
                // rather than this folder's size.
                CForLaunchUp.m_UsedSize += totalSize;
                string v12Size = AesOperation.Encrypt(CForLaunchUp.m_UsedSize.ToString(), funToIV(), funToAESKEY());
                rk?.SetValue("v12", v12Size);
                rkCU?.SetValue("v12", v12Size);
            }
        }

        /// <summary>
        /// The internal log gets the full stack trace; the user's report gets only the message.
        /// </summary>
        void funToLogError(Exception ex)
        {
            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
            if (m_BoolLogReport)
                WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
        }

        #endregion

        #region To MBOX

        // The MBOX branches of the folder helpers; a partly checked node exports its own folder only, its checked
        // children come as nodes of their own.
        public void ExportRecursiveEMLFolderToMBOX(TreeNode tr, string path, bool recursive)
        {
            ExportRecurseEMLFolder(funToNodeDirectory(tr), funToNodeToExport(tr, recursive));
        }

        public void ExportRecursiveEMLXFolderToMBOX(TreeNode tr, string path, bool recursive)
        {
            ExportRecurseEMLXFolder(funToNodeDirectory(tr), funToNodeToExport(tr, recursive));
        }

        public void ExportRecursiveMSGFolderToMBOX(TreeNode tr, string path, bool recursive)
        {
            ExportRecurseMSGFolder(funToNodeDirectory(tr), funToNodeToExport(tr, recursive));
        }

        /// <summary>
        /// With a main path of C:\Out and a node path of Store\Inbox, this gives
        /// C:\Out\Store\Inbox, cleaned. Colons are removed from the node path so that node text
        /// cannot add a second drive colon.
        /// </summary>
        string funToNodeDirectory(TreeNode tr)
        {
            return funToMakeDirAcceptable(MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", ""));
        }

        TreeNode funToNodeToExport(TreeNode tr, bool recursive)
        {
            // A fully checked node exported recursively is passed as is, so its children go with
            // it. Otherwise a childless copy with the same Tag and state is passed, so the helper
            // sees no sub-nodes.
            if (recursive && tr.StateImageIndex == 1)
                return tr;
            return new TreeNode(tr.Text) { Tag = tr.Tag, StateImageIndex = tr.StateImageIndex };
        }

        #endregion

        private void MigrationLevel_Load(object sender, EventArgs e)
        {
            // The export runs off the UI thread so the form stays responsive; this is why the
            // helpers update controls through Invoke.
            Task.Run(() =>
            {
                ExportItem();
            });
        }

        private void MigrationLevel_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing before the button reads Done is cancelled and turned into the stop prompt.
            if (button1.Text != "Done")
            {
                e.Cancel = true;
                button1_Click(sender, e);
            }
        }

        // Cancel asks to stop the run (it ends after the current item); Done closes.
        private void button1_Click(object sender, EventArgs e)
        {
            // Answering Yes only sets m_bool, which funToExportToPST reads between items.
            if (button1.Text == "Done")
                Close();
            else if (MessageBox.Show(this, "Do you want to stop the data export?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                m_bool = true;
        }

        private void progressBar1_Click(object sender, EventArgs e)
        {
        }
    }
}
