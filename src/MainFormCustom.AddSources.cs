/*
 * Builds and maintains the source tree of the main form. Each add path picks files or a folder and
 * turns them into root TreeNodes, whose Tag is a FolderIdGetSet holding type, path, id, RootID and
 * an optional file list; it then calls funToAfterAdd with the root count taken beforehand. PST
 * stores are walked fully when added. OLM stores are read two levels deep, and toOLMAddSubFolder
 * adds further levels. Selecting a node runs NodeDualclick on a worker thread behind a modal
 * WaitForm. The helpers at the end gather checked nodes and roots by type and total their file
 * sizes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Aspose.Email.Storage.Olm;
using Aspose.Email.Storage.Pst;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        /// <summary>
        /// Set to the selection's TreeViewEventArgs just before the worker that runs NodeDualclick
        /// starts.
        /// </summary>
        object m_Treebases;
        /// <summary>
        /// Set to the cell args for row 0, column 0 just before funToListOLM calls Celldualclick.
        /// </summary>
        object m_allbases;
        /// <summary>
        /// True while NodeDualclick runs on its worker; AfterSelect ignores selections in that
        /// time.
        /// </summary>
        bool m_instanceBool;
        /// <summary>
        /// OLM paging window. funToListOLM sets these to 0, min(count, 1000) and that same minimum;
        /// for a folder of 2500 items that gives 0, 1000 and 1000.
        /// </summary>
        int m_ViewInitial, m_ViewLast, m_LastAddition;

        private void MainFormCustom_Load(object sender, EventArgs e)
        {
            // Fixed splitter positions, with splitContainer1 split evenly. The lower panel stays
            // hidden until funToAfterAdd finds at least one root.
            splitContainer2.SplitterDistance = 260;
            splitContainer1.SplitterDistance = splitContainer1.Height / 2;
            splitContainerButtonHalf.SplitterDistance = 300;
            panelMainLower.Visible = false;
        }

        // The program's log; MigrationLevel writes to it too.
        public static void WriteLog(string strLog)
        {
            // With no log path set, messages are dropped. Nothing is added between entries, so
            // callers supply their own line breaks, as the add paths do.
            if (!string.IsNullOrEmpty(m_logFilePath))
            {
                File.AppendAllText(m_logFilePath, strLog);
            }
        }

        #region Tree events
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // A selection made while a worker is still running is ignored, and clearing the
            // selection (null node) does nothing.
            if (m_instanceBool || e.Node == null)
            {
                return;
            }
            m_Treebases = e;
            // ShowDialog blocks here but keeps pumping messages. That lets the worker's Invoke
            // calls run on the UI thread, including the final one that closes this form.
            WaitForm progressDialog = new WaitForm(2);
            Thread tID = new Thread(() =>
            {
                m_instanceBool = true;
                NodeDualclick();
                m_instanceBool = false;
                progressDialog.Invoke(new Action(() => { progressDialog.Close(); }));
            });
            tID.Start();
            progressDialog.ShowDialog();
        }

        private void treeView1_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // A first child with no children of its own marks a level not yet loaded. Only Outlook
            // and OLM nodes start a background load.
            TreeNode trChild = e.Node.FirstNode;
            if (trChild != null && trChild.FirstNode == null && trChild.Tag is FolderIdGetSet fgs && (fgs.Type == "Outlook" || fgs.Type == "OLM"))
            {
                // A background thread does not keep the process alive. The expand goes ahead at
                // once with the children already present.
                new Thread(() => ExpandingNode(e.Node)) { IsBackground = true }.Start();
            }
        }

        // Keeps buttonRemoveAll (none, some or all roots checked) and buttonSelectAll in step with the tree.
        private void treeView1_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Only root nodes are counted: state image 1 or 2 counts as checked, and state 2 needs
            // every root at image 1. Example: roots at images 1, 2 and 0 give nChecked 2, nAll 1
            // and state 1.
            int nChecked = treeView1.Nodes.Cast<TreeNode>().Count(tn => tn.StateImageIndex == 1 || tn.StateImageIndex == 2);
            int nAll = treeView1.Nodes.Cast<TreeNode>().Count(tn => tn.StateImageIndex == 1);
            int state = nChecked == 0 ? 0 : (nAll == treeView1.Nodes.Count ? 2 : 1);
            buttonRemoveAll.ImageIndex = state;
            buttonRemoveAll.Text = state == 0 ? "Select to Remove" : "Remove All [" + nChecked.ToString() + "]";
            buttonSelectAll.ImageIndex = state;
        }
        #endregion

        #region Adding sources
        /// <summary>
        /// Does nothing while the tree is empty, e.g. when every chosen store failed to open and no
        /// roots existed before.
        /// </summary>
        private void funToAfterAdd(int nBefore)
        {
            if (treeView1.Nodes.Count <= 0)
            {
                return;
            }
            panelMainBack.Visible = false;
            panelMainLower.Visible = true;
            sToolStripMenuItem.Enabled = true;
            toolStripMenuItemExport.Enabled = true;
            buttonRemoveAll.Text = "Remove All [" + funToGetRootCount().ToString() + "]";
            // Selecting the first new root fires AfterSelect, which loads it. Example: 2 roots
            // before and 3 after selects Nodes[2]; when nothing was added the selection is left
            // alone.
            if (nBefore < treeView1.Nodes.Count)
            {
                treeView1.SelectedNode = treeView1.Nodes[nBefore];
            }
        }

        private string funToChooseFolder()
        {
            using (FolderBrowserDialog fbd = new FolderBrowserDialog())
            {
                // A cancelled dialog gives null, and funToAddFolder then adds nothing.
                return fbd.ShowDialog(this) == DialogResult.OK ? fbd.SelectedPath : null;
            }
        }

        private string[] funToChooseFiles(string filter, bool multi)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = filter;
                ofd.Multiselect = multi;
                // A cancelled dialog gives an empty array, so the add loops run zero times and
                // funToAfterAdd only refreshes the panel.
                return ofd.ShowDialog(this) == DialogResult.OK ? ofd.FileNames : new string[0];
            }
        }

        private void funToAddFolder(string type)
        {
            string path = funToChooseFolder();
            if (path != null)
            {
                funToAddFolder(path, type);
            }
        }

        /// <summary>
        /// Also callable with a known path. MBOX root folders go to the MBOX builder and every
        /// other type to funToAddNodeFilled; both use the path as the root's own path and its
        /// RootID.
        /// </summary>
        internal void funToAddFolder(string path, string type)
        {
            int nBefore = treeView1.Nodes.Count;
            if (type == "MBOX Root Folder")
            {
                funToAddNodeFilledMBOX(path, path);
            }
            else
            {
                funToAddNodeFilled(path, path, type);
            }
            funToAfterAdd(nBefore);
        }

        private void toolStripMenuItemAddEMLFolder_Click(object sender, EventArgs e) { funToAddFolder("EML Folder"); }
        private void toolStripMenuItemAddEMLXFolder_Click(object sender, EventArgs e) { funToAddFolder("EMLX Folder"); }
        private void toolStripMenuItemAddMSGFolder_Click(object sender, EventArgs e) { funToAddFolder("MSG Folder"); }

        private void toolStripMenuItemAddMBOXFolder_Click(object sender, EventArgs e) { funToAddFolder("MBOX Root Folder"); }

        private void toolStripMenuItemAddMBOX_Click(object sender, EventArgs e)
        {
            funToAddMBOXFiles(funToChooseFiles("MBOX Files (*.mbox;*.mbx;*.*)|*.mbox;*.mbx;*.*", true));
        }

        internal void funToAddMBOXFiles(string[] files)
        {
            int nBefore = treeView1.Nodes.Count;
            foreach (string file in files)
            {
                // Each MBOX file becomes a childless root whose Path and RootID are both the file
                // path and whose Id is empty.
                TreeNode trtoAdd = funToNewNode(funToEditNodeName(Path.GetFileName(file), file), "MBOX File", file, "", file, 2);
                trtoAdd.ToolTipText = "(MBOX File) " + file;
                treeView1.Nodes.Add(trtoAdd);
            }
            funToAfterAdd(nBefore);
        }

        // Single EML, EMLX and MSG files: one root per kind, holding the chosen files of that kind.
        private void toolStripMenuItemAddFiles_Click(object sender, EventArgs e)
        {
            funToAddFiles(funToChooseFiles("Mail Files (*.eml;*.emlx;*.msg)|*.eml;*.emlx;*.msg", true));
        }

        internal void funToAddFiles(string[] files)
        {
            int nBefore = treeView1.Nodes.Count;
            // At most three roots are made, always in the order EML, EMLX, MSG. Extensions are
            // compared in lower case, and files with any other extension are dropped.
            foreach (string ext in new[] { ".eml", ".emlx", ".msg" })
            {
                string[] kind = files.Where(f => Path.GetExtension(f).ToLower() == ext).ToArray();
                if (kind.Length > 0)
                {
                    // Example: ".emlx" gives type "EMLX File" and root text "EMLX Files", made
                    // unique by funToEditNodeName.
                    string type = ext.Substring(1).ToUpper() + " File";
                    // The root shows the folder of the first file of that kind, but files keeps
                    // the exact chosen paths. FindCheckedRootNodesSize sizes those files rather
                    // than scanning the folder.
                    string folder = Path.GetDirectoryName(kind[0]);
                    TreeNode trtoAdd = funToNewNode(funToEditNodeName(type + "s", folder), type, folder, "", folder, ext == ".msg" ? 3 : 2);
                    ((FolderIdGetSet)trtoAdd.Tag).files = kind;
                    trtoAdd.ToolTipText = "(" + type + ") " + folder;
                    treeView1.Nodes.Add(trtoAdd);
                }
            }
            funToAfterAdd(nBefore);
        }

        private void toolStripMenuItemAddPST_Click(object sender, EventArgs e)
        {
            funToAddPST(funToChooseFiles("Outlook Data Files (*.pst;*.ost)|*.pst;*.ost", true));
        }

        internal void funToAddPST(string[] files)
        {
            int nBefore = treeView1.Nodes.Count;
            foreach (string file in files)
            {
                try
                {
                    // Each store is opened, walked fully and disposed before the next file. The
                    // nodes keep the file path and each folder's EntryIdString, not the store
                    // object.
                    using (PersonalStorage pst = PersonalStorage.FromFile(file, false))
                    {
                        // funToPSTNode clears the menu on every node, so the root gets cmsRemove
                        // back here, and its text changes from the folder's display name to the
                        // file name.
                        TreeNode trtoAdd = funToPSTNode(pst.RootFolder, file);
                        trtoAdd.Text = funToEditNodeName(Path.GetFileName(file), file);
                        trtoAdd.ContextMenuStrip = cmsRemove;
                        trtoAdd.ToolTipText = "(OST/PST) " + file;
                        treeView1.Nodes.Add(trtoAdd);
                    }
                }
                catch (Exception ex)
                {
                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    TopMostMessageBox.Show(ex.Message, "EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            funToAfterAdd(nBefore);
        }

        /// <summary>
        /// Recursive, one node per folder, each carrying the same file path and its own entry id as
        /// Id.
        /// </summary>
        private TreeNode funToPSTNode(FolderInfo folder, string file)
        {
            int img = funToReturnImageType(folder, "pst");
            TreeNode tn = funToNewNode(folder.DisplayName, "OST/PST", file, folder.EntryIdString, file, img);
            tn.ContextMenuStrip = null;
            foreach (FolderInfo sub in folder.GetSubFolders())
            {
                tn.Nodes.Add(funToPSTNode(sub, file));
            }
            return tn;
        }

        // An OLM root is the file; its folders carry RootID = the path of their parent folders, each ending in '\'.
        private void toolStripMenuItemAddOLM_Click(object sender, EventArgs e)
        {
            funToAddOLM(funToChooseFiles("OLM Files (*.olm)|*.olm", true));
        }

        internal void funToAddOLM(string[] files)
        {
            int nBefore = treeView1.Nodes.Count;
            foreach (string file in files)
            {
                try
                {
                    using (OlmStorage olm = OlmStorage.FromFile(file))
                    {
                        // The root's Id and RootID are empty, so it names the file only.
                        TreeNode trtoAdd = funToNewNode(funToEditNodeName(Path.GetFileName(file), file), "OLM", file, "", "", 10);
                        trtoAdd.ToolTipText = "(OLM) " + file;
                        foreach (OlmFolder folder in olm.GetFolders())
                        {
                            TreeNode tnFolder = funToNewNode(folder.Name, "OLM", file, folder.Name, "", 8);
                            tnFolder.ContextMenuStrip = null;
                            foreach (OlmFolder sub in folder.SubFolders)
                            {
                                // Example: sub-folder B of top folder A gets Id "B" and RootID
                                // "A\", which funToGetOlmFolder resolves as A and then B.
                                TreeNode tnSub = funToNewNode(sub.Name, "OLM", file, sub.Name, folder.Name + "\\", 8);
                                tnSub.ContextMenuStrip = null;
                                tnFolder.Nodes.Add(tnSub);
                            }
                            trtoAdd.Nodes.Add(tnFolder);
                        }
                        treeView1.Nodes.Add(trtoAdd);
                    }
                }
                catch (Exception ex)
                {
                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    TopMostMessageBox.Show(ex.Message, "EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            funToAfterAdd(nBefore);
        }

        // Lists the first 1000 items of an OLM folder; backItems/ForwardItems page through the rest.
        private void funToListOLM(FolderIdGetSet id)
        {
            // These fields record which OLM folder is listed, so the paging code can reopen it.
            m_ViewType = "OLM";
            m_ViewFile = id.Path;
            m_ViewFolder = id.Id;
            m_ViewRootID = id.RootID;
            // Grid changes go through Invoke because this runs off the UI thread. Setting column
            // 1's NullValue to null keeps empty image cells blank instead of showing the default
            // placeholder image.
            dataGridView1.Invoke(new Action(() =>
            {
                dataGridView1.Columns.Add(new DataGridViewImageColumn { HeaderText = "", FillWeight = 13.82308f, Width = 24, Resizable = DataGridViewTriState.False });
                dataGridView1.Columns.Add(new DataGridViewImageColumn { HeaderText = "", FillWeight = 13.82308f, Width = 24, Resizable = DataGridViewTriState.False });
                foreach (string header in new[] { "FROM", "SUBJECT", "RECEIVED" })
                {
                    dataGridView1.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = header, AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill });
                }
                dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
            }));
            // Held in m_OLM only while listing; the finally block disposes and clears it even when
            // the folder lookup or a read throws.
            m_OLM = OlmStorage.FromFile(id.Path);
            try
            {
                OlmFolder folder = funToGetOlmFolder(m_OLM, id);
                int count = folder.MessageCount;
                m_ViewInitial = 0;
                // Example: 2500 messages give m_ViewLast 1000, Forward enabled and "1 to 1000
                // items of 2500"; an empty folder shows "0 to 0 items of 0" with both buttons off.
                m_ViewLast = Math.Min(count, 1000);
                m_LastAddition = m_ViewLast;
                buttonBack.Invoke(new Action(() => { buttonBack.Enabled = false; }));
                buttonForward.Invoke(new Action(() => { buttonForward.Enabled = count > 1000; }));
                labelCountShow.Invoke(new Action(() => { labelCountShow.Text = (count > 0 ? "1" : "0") + " to " + m_ViewLast.ToString() + " items of " + count.ToString(); }));
                // Requests the same first 1000 items that m_ViewLast counts.
                foreach (OlmMessageInfo m in folder.EnumerateMessages(0, 1000))
                {
                    toAddOLMMSG(m);
                }
            }
            finally
            {
                m_OLM.Dispose();
                m_OLM = null;
            }
            // The first row is previewed by the row-click code; an empty folder gets NodeDualclick's blank page.
            if (dataGridView1.Rows.Count > 0)
            {
                m_allbases = new DataGridViewCellEventArgs(0, 0);
                Celldualclick();
            }
        }

        // The folder of an OLM node: its RootID (the parent folders, each ending in '\') and then its own name.
        private static OlmFolder funToGetOlmFolder(OlmStorage olm, FolderIdGetSet fgs)
        {
            // Example: RootID "A\" and Id "B" give "A\B", split into A and B. The first part is
            // looked up at the store's top and each later part inside the previous folder. A top
            // folder with an empty RootID yields just its own name.
            OlmFolder folder = null;
            foreach (string str in (fgs.RootID + fgs.Id).Split('\\'))
            {
                folder = folder == null ? olm.GetFolder(str, true) : folder.GetSubFolder(str, true);
            }
            return folder;
        }

        /// <summary>
        /// Runs off the UI thread and posts each add through Invoke. The children's RootID is this
        /// node's RootID plus its own name and a backslash.
        /// </summary>
        public void toOLMAddSubFolder(TreeNode tNode, OlmStorage olm)
        {
            FolderIdGetSet fgs = (FolderIdGetSet)tNode.Tag;
            OlmFolder folder = funToGetOlmFolder(olm, fgs);
            foreach (OlmFolder sub in folder.SubFolders)
            {
                TreeNode tnSub = funToNewNode(sub.Name, "OLM", fgs.Path, sub.Name, fgs.RootID + fgs.Id + "\\", 8);
                tnSub.ContextMenuStrip = null;
                treeView1.Invoke(new Action(() => { tNode.Nodes.Add(tnSub); }));
            }
        }

        private TreeNode funToNewNode(string text, string type, string path, string id, string rootID, int img)
        {
            TreeNode tn = new TreeNode(text);
            tn.ImageIndex = img;
            tn.SelectedImageIndex = img;
            // StoreId is always empty here, and files stays unset until a caller fills it.
            tn.Tag = new FolderIdGetSet { Name = text, Path = path, Id = id, StoreId = "", Type = type, RootID = rootID };
            tn.ContextMenuStrip = cmsRemove;
            // A new node starts checked (image 1) when Select All shows its all-checked state 2,
            // so sources added then join the selection.
            tn.StateImageIndex = buttonSelectAll.ImageIndex == 2 ? 1 : 0;
            tn.Checked = buttonSelectAll.ImageIndex == 2;
            return tn;
        }

        // The text of a new root: the folder or file name, or the whole path where the name is empty (a drive root)
        // or already shown by another root.
        public string funToEditNodeName(string name, string path)
        {
            // Only root texts are compared. Example: a second "mail.pst" becomes "mail.pst (" +
            // its full path + ")"; a drive root has an empty name and shows its path.
            if (name == "" || treeView1.Nodes.Cast<TreeNode>().Any(tn => tn.Text == name))
            {
                return name == "" ? path : name + " (" + path + ")";
            }
            return name;
        }

        // Child nodes for the sub-folders of path that hold files of the type, directly or below.
        public List<TreeNode> funToCollectNode(string pathRoot, string path, string type)
        {
            List<TreeNode> nodes = new List<TreeNode>();
            // Any type other than EML or EMLX Folder searches for *.msg.
            string pattern = type == "EML Folder" ? "*.eml" : (type == "EMLX Folder" ? "*.emlx" : "*.msg");
            foreach (string dir in Directory.GetDirectories(path))
            {
                List<TreeNode> children = funToCollectNode(pathRoot, dir, type);
                // Depth first, so a folder is kept when it holds matching files itself or has a
                // kept sub-folder, and empty branches are dropped. The folder at path is never
                // added here.
                if (children.Count > 0 || Directory.GetFiles(dir, pattern).Length > 0)
                {
                    // RootID holds the top folder for every descendant; only roots keep cmsRemove.
                    TreeNode tn = funToNewNode(Path.GetFileName(dir), type, dir, "", pathRoot, type == "MSG Folder" ? 3 : 2);
                    tn.ContextMenuStrip = null;
                    tn.Nodes.AddRange(children.ToArray());
                    nodes.Add(tn);
                }
            }
            return nodes;
        }

        // The MBOX subtree of a folder: the folder (files = its .eml files), its MBOX files and its sub-folders; null when it holds none.
        public TreeNode funToCollectNodeMBOX(string pathRoot, string path)
        {
            // Starts without a menu and is kept only if it ends up with .eml files, an MBOX file
            // or a kept sub-folder. A kept node at any depth then gets cmsRemove.
            TreeNode tn = funToNewNode(Path.GetFileName(path), "MBOX Folder", path, "", pathRoot, 2);
            tn.ContextMenuStrip = null;
            ((FolderIdGetSet)tn.Tag).files = Directory.GetFiles(path, "*.eml");
            foreach (string file in Directory.GetFiles(path).Where(funToIsMBOX))
            {
                TreeNode tnFile = funToNewNode(Path.GetFileName(file), "MBOX File", file, "", pathRoot, 2);
                tnFile.ContextMenuStrip = null;
                tn.Nodes.Add(tnFile);
            }
            foreach (string dir in Directory.GetDirectories(path))
            {
                TreeNode sub = funToCollectNodeMBOX(pathRoot, dir);
                if (sub != null)
                {
                    tn.Nodes.Add(sub);
                }
            }
            if (tn.Nodes.Count == 0 && ((FolderIdGetSet)tn.Tag).files.Length == 0)
            {
                return null;
            }
            tn.ContextMenuStrip = cmsRemove;
            return tn;
        }

        private static bool funToIsMBOX(string file)
        {
            // An .mbox or .mbx extension is enough, and any other extension is rejected unread. A
            // file with no extension is opened and accepted when its first line starts with "From
            // ", so an empty file is rejected.
            string ext = Path.GetExtension(file).ToLower();
            if (ext == ".mbox" || ext == ".mbx")
            {
                return true;
            }
            if (ext != "")
            {
                return false;
            }
            using (StreamReader sr = new StreamReader(file))
            {
                string first = sr.ReadLine();
                return first != null && first.StartsWith("From ");
            }
        }
        #endregion

        #region Checked nodes for export and extraction
        /// <summary>
        /// Collects nodes at any depth with state image 1 or 2, each parent before its children.
        /// </summary>
        public void FindCheckedNodes(List<TreeNode> checked_nodes, TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.StateImageIndex == 1 || node.StateImageIndex == 2)
                {
                    checked_nodes.Add(node);
                }
                FindCheckedNodes(checked_nodes, node.Nodes);
            }
        }

        public void FindCheckedNodesMboxFile(List<TreeNode> checked_nodes, TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                // Only fully checked nodes (image 1) of type MBOX File count, at any depth.
                if (node.StateImageIndex == 1 && ((FolderIdGetSet)node.Tag).Type == "MBOX File")
                {
                    checked_nodes.Add(node);
                }
                FindCheckedNodesMboxFile(checked_nodes, node.Nodes);
            }
        }

        private void funToFindRoots(List<TreeNode> roots, TreeNodeCollection nodes, params string[] types)
        {
            foreach (TreeNode node in nodes)
            {
                // Walks only the given collection with no recursion, and Level 0 keeps it to
                // roots.
                if (node.Level == 0 && types.Contains(((FolderIdGetSet)node.Tag).Type))
                {
                    roots.Add(node);
                }
            }
        }

        // Roots counted by file for the licence: stores and single MBOX files.
        public void FindRootNodesForFile(List<TreeNode> roots, TreeNodeCollection nodes)
        {
            funToFindRoots(roots, nodes, "OST/PST", "Outlook", "MBOX File", "OLM");
        }

        // Roots counted by size for the licence: EML, EMLX and MSG folders and files.
        public void FindRootNodesForSize(List<TreeNode> roots, TreeNodeCollection nodes)
        {
            funToFindRoots(roots, nodes, "EML Folder", "EMLX Folder", "MSG Folder", "EML File", "EMLX File", "MSG File");
        }

        public void FindRootNodesForSizeSend(List<TreeNode> roots, TreeNodeCollection nodes)
        {
            // Yields the same roots as FindRootNodesForSize.
            FindRootNodesForSize(roots, nodes);
        }

        public void FindRootNodesForMBOX(List<TreeNode> roots, TreeNodeCollection nodes)
        {
            funToFindRoots(roots, nodes, "MBOX Root Folder", "MBOX Root Folder File");
        }

        public void FindCheckedRootNodesFile(List<TreeNode> checked_roots, List<TreeNode> roots)
        {
            checked_roots.AddRange(roots.Where(tn => tn.StateImageIndex == 1 || tn.StateImageIndex == 2));
        }

        // Bytes of the message files under the checked roots.
        public long FindCheckedRootNodesSize(List<TreeNode> roots)
        {
            long size = 0;
            foreach (TreeNode root in roots.Where(tn => tn.StateImageIndex == 1 || tn.StateImageIndex == 2))
            {
                FolderIdGetSet fgs = (FolderIdGetSet)root.Tag;
                // Types are matched by prefix, so EMLX is tested first because it also starts with
                // EML; any other type counts *.msg. A root with files set sums just those files,
                // otherwise every matching file under its path. Example: an EMLX Folder root scans
                // *.emlx in all sub-folders.
                string pattern = fgs.Type.StartsWith("EMLX") ? "*.emlx" : (fgs.Type.StartsWith("EML") ? "*.eml" : "*.msg");
                IEnumerable<string> files = fgs.files ?? Directory.GetFiles(fgs.Path, pattern, SearchOption.AllDirectories);
                size += files.Sum(f => new FileInfo(f).Length);
            }
            return size;
        }
        #endregion
    }
}
