/*
 * Handles removing loaded sources from the tree, recursive checking of tree nodes, and launching
 * export. buttonRemoveAll_Click reads buttonRemoveAll.ImageIndex as a state: 1 removes checked
 * top-level nodes, 2 removes everything, and any other value asks the user to check something.
 * Removing the source currently shown resets the viewer. Preview.html is replaced by an empty page
 * and the browser reloads it, the grid is cleared, the labels are reset and paging is disabled. An
 * empty tree returns the form to its start panel. toolStripMenuItemExport_Click collects checked
 * nodes, checks them against the file and size limits in CForLaunchUp, and stores them in m_List
 * and m_ListRoot before opening the export dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using Aspose.Cells;
using Aspose.Email;
using Aspose.Email.Storage.Pst;
using System.IO;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        /// <summary>
        /// Storage handle that is disposed, when set, just before the export dialog opens.
        /// </summary>
        PersonalStorage m_PS;
        /// <summary>
        /// Hidden, with panelMainBack shown instead, once the tree has no nodes left.
        /// </summary>
        private Panel panelMainLower;
        private Panel panelMainBack;
        private ToolStripMenuItem sToolStripMenuItem;
        private Button buttonRemoveAll;
        private ToolStripMenuItem toolStripMenuItemExport;
        /// <summary>
        /// Item grid for the viewed folder; cleared whenever the viewed source is removed.
        /// </summary>
        private DataGridView dataGridView1;
        private Label labelViewedFolder;
        /// <summary>
        /// Paging summary, reset to "0 to 0 items of 0" when the view is cleared.
        /// </summary>
        private Label labelCountShow;
        private Button buttonBack;
        private Button buttonForward;

        /// <summary>
        /// Browser that displays Preview.html. Every update in this file goes through Invoke, so
        /// the lambdas run on the thread that owns the control.
        /// </summary>
        private WebBrowser wB;

        /// <summary>
        /// Confirms with the user, then removes tree nodes according to the ImageIndex state. When
        /// a removed source is the one being viewed, the preview and item list are reset before the
        /// node goes.
        /// </summary>
        private void buttonRemoveAll_Click(object sender, EventArgs e)
        {
            try
            {
                
                // State 1: only checked top-level nodes are removed.
                if (this.buttonRemoveAll.ImageIndex == 1)
                {
                    try
                    {
                        DialogResult dr = MessageBox.Show(this, "Do you want to remove checked files?", "Contoso EML Viewer",
                                              MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (dr == DialogResult.Yes)
                        {
                            // Walks the root collection from the last index down, so removing node
                            // i-1 never shifts nodes not yet visited. With three roots, i runs 3,
                            // 2, 1 and reads tn[2], tn[1], tn[0].
                            TreeNodeCollection tn = treeView1.Nodes;
                            for (int i = tn.Count; i > 0; i--)
                            {

                                // Stops reading once the collection is empty, which can happen
                                // after the Outlook branch removes several roots in one pass.
                                if (treeView1.Nodes.Count > 0)
                                {
                                    TreeNode tnTagArr = (TreeNode)tn[(i - 1)];
                                    if (tnTagArr != null)
                                    {
                                        FolderIdGetSet fgsr = (FolderIdGetSet)tnTagArr.Tag;
                                        // Only top-level nodes that are checked are handled; each
                                        // Tag must be a FolderIdGetSet, or the cast throws into
                                        // the catch below.
                                        if (tnTagArr.Level == 0)
                                        if (tnTagArr.Checked)
                                        {
                                            FolderIdGetSet fgs = (FolderIdGetSet)tnTagArr.Tag;
                                            // PST/OST and OLM sources count as viewed when
                                            // m_ViewFile equals the node's Path.
                                            if (fgs.Type == "OST/PST" || fgs.Type == "OLM")
                                            {
                                                    if (m_ViewFile == fgs.Path)
                                                    {
                                                        // The old preview is deleted and an empty page
                                                        // written in its place, so the browser stops showing
                                                        // an item from the removed source.
                                                        if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                                        {
                                                            File.Delete(m_TempDirectory + "\\Preview.html");
                                                        }
                                                        string path = m_TempDirectory + "\\Preview.html";
                                                        if (!File.Exists(path))
                                                        {
                                                            StreamWriter sw = new StreamWriter(path);
                                                            string msgbody = "<!DOCTYPE html><html><body></body></html>";
                                                            sw.WriteLine(msgbody);
                                                            sw.Close();
                                                        }
                                                    string filePath = m_TempDirectory + "\\Preview.html";
                                                    System.IO.FileInfo fInfo = new System.IO.FileInfo(filePath);
                                                    // The file URI is built from the full path. Refresh
                                                    // reloads the page even when the URL is unchanged,
                                                    // so the empty page replaces the cached preview.
                                                    wB.Invoke(new Action(() => wB.Url = new Uri("file:///" + fInfo.FullName)));
                                                    wB.Invoke(new Action(() => wB.Refresh()));
                                                    wB.Invoke(new Action(() => wB.Show()));
                                                    // Grid, folder label, count label and paging buttons
                                                    // are reset to their empty-view state.
                                                    this.dataGridView1.Rows.Clear();
                                                    this.labelViewedFolder.Text = "Viewed Folder :";
                                                    this.labelCountShow.Text = "0 to 0 items of 0";
                                                    this.buttonBack.Enabled = false;
                                                    this.buttonForward.Enabled = false;
                                                }
                                                    // The node is removed whether or not it was the
                                                    // viewed source.
                                                    this.treeView1.Nodes.Remove(tnTagArr);
                                            }
                                            else if (fgs.Type == "Outlook")
                                            {
                                                    // Any Outlook view is reset, without comparing a
                                                    // path or ID.
                                                    if (m_ViewType == "Outlook")
                                                    {
                                                        if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                                        {
                                                            File.Delete(m_TempDirectory + "\\Preview.html");
                                                        }
                                                        string path = m_TempDirectory + "\\Preview.html";
                                                        if (!File.Exists(path))
                                                        {
                                                            StreamWriter sw = new StreamWriter(path);
                                                            string msgbody = "<!DOCTYPE html><html><body></body></html>";
                                                            sw.WriteLine(msgbody);
                                                            sw.Close();
                                                        }
                                                    string filePath = m_TempDirectory + "\\Preview.html";
                                                    System.IO.FileInfo fInfo = new System.IO.FileInfo(filePath);
                                                    wB.Invoke(new Action(() => wB.Url = new Uri("file:///" + fInfo.FullName)));
                                                    wB.Invoke(new Action(() => wB.Refresh()));
                                                    wB.Invoke(new Action(() => wB.Show()));
                                                    this.dataGridView1.Rows.Clear();
                                                    this.labelViewedFolder.Text = "Viewed Folder :";
                                                    this.labelCountShow.Text = "0 to 0 items of 0";
                                                    this.buttonBack.Enabled = false;
                                                    this.buttonForward.Enabled = false;
                                                    }
                                                    // Roots are first copied into a list because
                                                    // removing nodes while enumerating treeView1.Nodes
                                                    // would break the enumeration.
                                                    List<TreeNode> removeNodeList = new List<TreeNode>();
                                                    foreach (TreeNode childNode in treeView1.Nodes)
                                                    {
                                                        if (childNode.Level == 0)
                                                        {
                                                            removeNodeList.Add(childNode);
                                                        }
                                                    }
                                                    if (removeNodeList.Count > 0)
                                                    {
                                                        for (int j = 0; j < removeNodeList.Count; j++)
                                                        {
                                                            if (((FolderIdGetSet)removeNodeList[j].Tag).Type == "Outlook")
                                                            {
                                                                // When a removed node sits below the current index,
                                                                // i is decremented to keep the backward walk
                                                                // aligned. With roots [Outlook A, PST B, Outlook C]
                                                                // and C checked at i = 3, removing A makes i 2. C,
                                                                // now at index 1, is not below 1, and the next step
                                                                // reads tn[0], which is B.
                                                                bool isBelowCurrent = removeNodeList[j].Index < i - 1;
                                                                this.treeView1.Nodes.Remove(removeNodeList[j]);
                                                                if (isBelowCurrent)
                                                                    i--;
                                                            }

                                                        }
                                                    }
                                                    
                                                
                                                    
                                            }
                                            else if (fgs.Type == "MBOX File" || fgs.Type == "MBOX Root Folder File")
                                            {
                                                    // MBOX file sources reset the view only when the
                                                    // view type is an MBOX file type and the node's
                                                    // StoreId equals m_ViewStoreID.
                                                    if (m_ViewType == "MBOX File" || m_ViewType == "MBOX Root Folder File")
                                                    {
                                                        if (fgs.StoreId == m_ViewStoreID)
                                                        {
                                                            if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                                            {
                                                                File.Delete(m_TempDirectory + "\\Preview.html");
                                                            }
                                                            string path = m_TempDirectory + "\\Preview.html";
                                                            if (!File.Exists(path))
                                                            {
                                                                StreamWriter sw = new StreamWriter(path);
                                                                string msgbody = "<!DOCTYPE html><html><body></body></html>";
                                                                sw.WriteLine(msgbody);
                                                                sw.Close();
                                                            }
                                                        string filePath = m_TempDirectory + "\\Preview.html";
                                                        System.IO.FileInfo fInfo = new System.IO.FileInfo(filePath);
                                                        wB.Invoke(new Action(() => wB.Url = new Uri("file:///" + fInfo.FullName)));
                                                        wB.Invoke(new Action(() => wB.Refresh()));
                                                        wB.Invoke(new Action(() => wB.Show()));
                                                        this.dataGridView1.Rows.Clear();
                                                        this.labelViewedFolder.Text = "Viewed Folder :";
                                                        this.labelCountShow.Text = "0 to 0 items of 0";
                                                        this.buttonBack.Enabled = false;
                                                        this.buttonForward.Enabled = false;
                                                    }
                                                    }
                                                    // As with PST/OST, the node is removed whether or
                                                    // not its view was reset.
                                                    this.treeView1.Nodes.Remove(tnTagArr);
                                                
                                            }
                                            else if (fgs.Type == "MBOX Folder" || fgs.Type == "MBOX Root Folder")
                                            {
                                                    // MBOX folder sources are matched on RootID against
                                                    // m_ViewRootID, and the view type must be an MBOX
                                                    // folder type.
                                                    if (m_ViewType == "MBOX Folder" || m_ViewType == "MBOX Root Folder")
                                                    {
                                                        if (fgs.RootID == m_ViewRootID)
                                                        {
                                                            if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                                            {
                                                                File.Delete(m_TempDirectory + "\\Preview.html");
                                                            }
                                                            string path = m_TempDirectory + "\\Preview.html";
                                                            if (!File.Exists(path))
                                                            {
                                                                StreamWriter sw = new StreamWriter(path);
                                                                string msgbody = "<!DOCTYPE html><html><body></body></html>";
                                                                sw.WriteLine(msgbody);
                                                                sw.Close();
                                                            }
                                                        string filePath = m_TempDirectory + "\\Preview.html";
                                                        System.IO.FileInfo fInfo = new System.IO.FileInfo(filePath);
                                                        wB.Invoke(new Action(() => wB.Url = new Uri("file:///" + fInfo.FullName)));
                                                        wB.Invoke(new Action(() => wB.Refresh()));
                                                        wB.Invoke(new Action(() => wB.Show()));
                                                        this.dataGridView1.Rows.Clear();
                                                        this.labelViewedFolder.Text = "Viewed Folder :";
                                                        this.labelCountShow.Text = "0 to 0 items of 0";
                                                        this.buttonBack.Enabled = false;
                                                        this.buttonForward.Enabled = false;
                                                    }
                                                    }
                                                    this.treeView1.Nodes.Remove(tnTagArr);
                                                
                                            }
                                            else if (fgs.Type == "EML Folder")
                                            {
                                                    // EML folder: reset only when the view type is "EML
                                                    // Folder" and the RootID matches the viewed root.
                                                    if (m_ViewType == "EML Folder" && fgs.RootID == m_ViewRootID)
                                                    {
                                                        if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                                        {
                                                            File.Delete(m_TempDirectory + "\\Preview.html");
                                                        }
                                                        string path = m_TempDirectory + "\\Preview.html";
                                                        if (!File.Exists(path))
                                                        {
                                                            StreamWriter sw = new StreamWriter(path);
                                                            string msgbody = "<!DOCTYPE html><html><body></body></html>";
                                                            sw.WriteLine(msgbody);
                                                            sw.Close();
                                                        }
                                                    string filePath = m_TempDirectory + "\\Preview.html";
                                                    System.IO.FileInfo fInfo = new System.IO.FileInfo(filePath);
                                                    wB.Invoke(new Action(() => wB.Url = new Uri("file:///" + fInfo.FullName)));
                                                    wB.Invoke(new Action(() => wB.Refresh()));
                                                    wB.Invoke(new Action(() => wB.Show()));
                                                    this.dataGridView1.Rows.Clear();
                                                    this.labelViewedFolder.Text = "Viewed Folder :";
                                                    this.labelCountShow.Text = "0 to 0 items of 0";
                                                    this.buttonBack.Enabled = false;
                                                    this.buttonForward.Enabled = false;
                                                }
                                                    this.treeView1.Nodes.Remove(tnTagArr);
                                                
                                            }
                                            else if (fgs.Type == "MSG Folder")
                                            {
                                                    // MSG folder: same test as EML folder, with view
                                                    // type "MSG Folder".
                                                    if (m_ViewType == "MSG Folder" && fgs.RootID == m_ViewRootID)
                                                    {
                                                        if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                                        {
                                                            File.Delete(m_TempDirectory + "\\Preview.html");
                                                        }
                                                        string path = m_TempDirectory + "\\Preview.html";
                                                        if (!File.Exists(path))
                                                        {
                                                            StreamWriter sw = new StreamWriter(path);
                                                            string msgbody = "<!DOCTYPE html><html><body></body></html>";
                                                            sw.WriteLine(msgbody);
                                                            sw.Close();
                                                        }
                                                    string filePath = m_TempDirectory + "\\Preview.html";
                                                    System.IO.FileInfo fInfo = new System.IO.FileInfo(filePath);
                                                    wB.Invoke(new Action(() => wB.Url = new Uri("file:///" + fInfo.FullName)));
                                                    wB.Invoke(new Action(() => wB.Refresh()));
                                                    wB.Invoke(new Action(() => wB.Show()));
                                                    this.dataGridView1.Rows.Clear();
                                                    this.labelViewedFolder.Text = "Viewed Folder :";
                                                    this.labelCountShow.Text = "0 to 0 items of 0";
                                                    this.buttonBack.Enabled = false;
                                                    this.buttonForward.Enabled = false;
                                                }
                                                    this.treeView1.Nodes.Remove(tnTagArr);
                                                
                                            }
                                            else if (fgs.Type == "EMLX Folder")
                                            {
                                                    // EMLX folder: same test, with view type "EMLX
                                                    // Folder".
                                                    if (m_ViewType == "EMLX Folder" && fgs.RootID == m_ViewRootID)
                                                    {
                                                        if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                                        {
                                                            File.Delete(m_TempDirectory + "\\Preview.html");
                                                        }
                                                        string path = m_TempDirectory + "\\Preview.html";
                                                        if (!File.Exists(path))
                                                        {
                                                            StreamWriter sw = new StreamWriter(path);
                                                            string msgbody = "<!DOCTYPE html><html><body></body></html>";
                                                            sw.WriteLine(msgbody);
                                                            sw.Close();
                                                        }
                                                    string filePath = m_TempDirectory + "\\Preview.html";
                                                    System.IO.FileInfo fInfo = new System.IO.FileInfo(filePath);
                                                    wB.Invoke(new Action(() => wB.Url = new Uri("file:///" + fInfo.FullName)));
                                                    wB.Invoke(new Action(() => wB.Refresh()));
                                                    wB.Invoke(new Action(() => wB.Show()));
                                                    this.dataGridView1.Rows.Clear();
                                                    this.labelViewedFolder.Text = "Viewed Folder :";
                                                    this.labelCountShow.Text = "0 to 0 items of 0";
                                                    this.buttonBack.Enabled = false;
                                                    this.buttonForward.Enabled = false;
                                                }
                                                    this.treeView1.Nodes.Remove(tnTagArr);
                                                
                                            }
                                            else if (fgs.Type == "EML File")
                                            {
                                                    // Single EML file: matched on view type "EML File"
                                                    // and RootID.
                                                    if (m_ViewType == "EML File" && fgs.RootID == m_ViewRootID)
                                                    {
                                                        if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                                        {
                                                            File.Delete(m_TempDirectory + "\\Preview.html");
                                                        }
                                                        string path = m_TempDirectory + "\\Preview.html";
                                                        if (!File.Exists(path))
                                                        {
                                                            StreamWriter sw = new StreamWriter(path);
                                                            string msgbody = "<!DOCTYPE html><html><body></body></html>";
                                                            sw.WriteLine(msgbody);
                                                            sw.Close();
                                                        }
                                                    string filePath = m_TempDirectory + "\\Preview.html";
                                                    System.IO.FileInfo fInfo = new System.IO.FileInfo(filePath);
                                                    wB.Invoke(new Action(() => wB.Url = new Uri("file:///" + fInfo.FullName)));
                                                    wB.Invoke(new Action(() => wB.Refresh()));
                                                    wB.Invoke(new Action(() => wB.Show()));
                                                    this.dataGridView1.Rows.Clear();
                                                    this.labelViewedFolder.Text = "Viewed Folder :";
                                                    this.labelCountShow.Text = "0 to 0 items of 0";
                                                    this.buttonBack.Enabled = false;
                                                    this.buttonForward.Enabled = false;
                                                }
                                                    this.treeView1.Nodes.Remove(tnTagArr);
                                                
                                            }
                                            else if (fgs.Type == "EMLX File")
                                            {
                                                    // Single EMLX file: matched on view type "EMLX File"
                                                    // and RootID.
                                                    if (m_ViewType == "EMLX File" && fgs.RootID == m_ViewRootID)
                                                    {
                                                        if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                                        {
                                                            File.Delete(m_TempDirectory + "\\Preview.html");
                                                        }
                                                        string path = m_TempDirectory + "\\Preview.html";
                                                        if (!File.Exists(path))
                                                        {
                                                            StreamWriter sw = new StreamWriter(path);
                                                            string msgbody = "<!DOCTYPE html><html><body></body></html>";
                                                            sw.WriteLine(msgbody);
                                                            sw.Close();
                                                        }
                                                    string filePath = m_TempDirectory + "\\Preview.html";
                                                    System.IO.FileInfo fInfo = new System.IO.FileInfo(filePath);
                                                    wB.Invoke(new Action(() => wB.Url = new Uri("file:///" + fInfo.FullName)));
                                                    wB.Invoke(new Action(() => wB.Refresh()));
                                                    wB.Invoke(new Action(() => wB.Show()));
                                                    this.dataGridView1.Rows.Clear();
                                                    this.labelViewedFolder.Text = "Viewed Folder :";
                                                    this.labelCountShow.Text = "0 to 0 items of 0";
                                                    this.buttonBack.Enabled = false;
                                                    this.buttonForward.Enabled = false;
                                                }
                                                    this.treeView1.Nodes.Remove(tnTagArr);
                                                
                                            }
                                            else if (fgs.Type == "MSG File")
                                            {
                                                    // Single MSG file: matched on view type "MSG File"
                                                    // and RootID. A Type matching none of these branches
                                                    // leaves the node in the tree.
                                                    if (m_ViewType == "MSG File" && fgs.RootID == m_ViewRootID)
                                                    {
                                                        if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                                        {
                                                            File.Delete(m_TempDirectory + "\\Preview.html");
                                                        }
                                                        string path = m_TempDirectory + "\\Preview.html";
                                                        if (!File.Exists(path))
                                                        {
                                                            StreamWriter sw = new StreamWriter(path);
                                                            string msgbody = "<!DOCTYPE html><html><body></body></html>";
                                                            sw.WriteLine(msgbody);
                                                            sw.Close();
                                                        }
                                                    string filePath = m_TempDirectory + "\\Preview.html";
                                                    System.IO.FileInfo fInfo = new System.IO.FileInfo(filePath);
                                                    wB.Invoke(new Action(() => wB.Url = new Uri("file:///" + fInfo.FullName)));
                                                    wB.Invoke(new Action(() => wB.Refresh()));
                                                    wB.Invoke(new Action(() => wB.Show()));
                                                    this.dataGridView1.Rows.Clear();
                                                    this.labelViewedFolder.Text = "Viewed Folder :";
                                                    this.labelCountShow.Text = "0 to 0 items of 0";
                                                    this.buttonBack.Enabled = false;
                                                    this.buttonForward.Enabled = false;
                                                }
                                                    this.treeView1.Nodes.Remove(tnTagArr);
                                                
                                            }
                                        }
                                    }
                                }
                            }
                            // After the walk both buttons go back to state 0 and the remove button
                            // shows its prompt text again, so a new check is needed before the
                            // next removal.
                            this.buttonRemoveAll.ImageIndex = 0;
                            this.buttonSelectAll.ImageIndex = 0;
                            this.buttonRemoveAll.Text = "Select to Remove";
                            // When no roots remain, the form returns to its start state. The
                            // preview is blanked, the tree cleared, the back panel shown, the
                            // lower panel hidden, and the two menu items disabled.
                            if (this.treeView1.Nodes.Count <= 0)
                            {
                                if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                {
                                    File.Delete(m_TempDirectory + "\\Preview.html");
                                }
                                string path = m_TempDirectory + "\\Preview.html";
                                if (!File.Exists(path))
                                {
                                    StreamWriter sw = new StreamWriter(path);
                                    string msgbody = "<!DOCTYPE html><html><body></body></html>";
                                    sw.WriteLine(msgbody);
                                    sw.Close();
                                }
                                string filePath = m_TempDirectory + "\\Preview.html";
                                System.IO.FileInfo fInfo = new System.IO.FileInfo(filePath);
                                wB.Invoke(new Action(() => wB.Url = new Uri("file:///" + fInfo.FullName)));
                                wB.Invoke(new Action(() => wB.Refresh()));
                                wB.Invoke(new Action(() => wB.Show()));
                                this.dataGridView1.Rows.Clear();
                                this.labelViewedFolder.Text = "Viewed Folder :";
                                this.labelCountShow.Text = "0 to 0 items of 0";
                                this.buttonBack.Enabled = false;
                                this.buttonForward.Enabled = false;
                                this.treeView1.Nodes.Clear();
                                this.panelMainBack.Visible = true;
                                this.panelMainLower.Visible = false;
                                this.sToolStripMenuItem.Enabled = false;
                                this.toolStripMenuItemExport.Enabled = false;
                                this.buttonRemoveAll.ImageIndex = 0;
                                this.buttonSelectAll.ImageIndex = 0;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(this, ex.Message, "Contoso EML Viewer",
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else if (this.buttonRemoveAll.ImageIndex == 2)
                {
                    try
                    {
                        DialogResult dr = MessageBox.Show(this, "Do you want to remove all the files?", "Contoso EML Viewer",
                                              MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (dr == DialogResult.Yes)
                        {
                            if (File.Exists(m_TempDirectory + "\\Preview.html"))
                            {
                                File.Delete(m_TempDirectory + "\\Preview.html");
                            }
                            string path = m_TempDirectory + "\\Preview.html";
                            if (!File.Exists(path))
                            {
                                StreamWriter sw = new StreamWriter(path);
                                string msgbody = "<!DOCTYPE html><html><body></body></html>";
                                sw.WriteLine(msgbody);
                                sw.Close();
                            }
                            string filePath = m_TempDirectory + "\\Preview.html";
                            System.IO.FileInfo fInfo = new System.IO.FileInfo(filePath);
                            wB.Invoke(new Action(() => wB.Url = new Uri("file:///" + fInfo.FullName)));
                            wB.Invoke(new Action(() => wB.Refresh()));
                            wB.Invoke(new Action(() => wB.Show()));
                            this.dataGridView1.Rows.Clear();
                            this.labelViewedFolder.Text = "Viewed Folder :";
                            this.labelCountShow.Text = "0 to 0 items of 0";
                            this.buttonBack.Enabled = false;
                            this.buttonForward.Enabled = false;
                            this.treeView1.Nodes.Clear();
                            this.panelMainBack.Visible = true;
                            this.panelMainLower.Visible = false;
                            this.sToolStripMenuItem.Enabled = false;
                            this.toolStripMenuItemExport.Enabled = false;
                            this.buttonRemoveAll.ImageIndex = 0;
                            this.buttonSelectAll.ImageIndex = 0;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(this, ex.Message, "Contoso EML Viewer",
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    // Any other state means nothing is checked, so the user is only told to check
                    // an item.
                    try
                    {
                        MessageBox.Show(this, "Please check at least one item to remove.", "Contoso EML Viewer",
                                             MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(this, ex.Message, "Contoso EML Viewer",
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Contoso EML Viewer",
                                     MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Sets Checked on every node in the collection and, depth first, on all descendants. An
        /// exception at one level is swallowed there, which stops the remaining siblings at that
        /// level but lets the parent level continue.
        /// </summary>
        private void CheckUncheckTreeNode(TreeNodeCollection trNodeCollection, bool isCheck)
        {
            try
            {
                foreach (TreeNode trNode in trNodeCollection)
                {
                    // Setting Checked raises the TreeView's check events for each node it changes.
                    trNode.Checked = isCheck;
                    if (trNode.Nodes.Count > 0)
                    {
                        CheckUncheckTreeNode(trNode.Nodes, isCheck);
                    }
                }
            }
            catch (Exception)
            {
                
                
            }
        }

        private Button buttonSelectAll;
        private void buttonSelectAll_Click(object sender, EventArgs e)
        {
            
        }

        

       
        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }

        private void panelTreeview_Paint(object sender, PaintEventArgs e)
        {

        }

        private void sToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Gathers the checked nodes and checks them against the licence counters in CForLaunchUp.
        /// It then fills m_List and m_ListRoot and opens the export dialog modally. Any exception
        /// is swallowed without a message.
        /// </summary>
        private void toolStripMenuItemExport_Click(object sender, EventArgs e)
        {
            try
            {
                // Both lists are cleared first, so an early return below leaves them null rather
                // than holding an older selection.
                m_List = null; m_ListRoot = null;
                List<TreeNode> lOstPstMSGEMLEMLXMBOX = new List<TreeNode>();
                FindCheckedNodes(lOstPstMSGEMLEMLXMBOX, treeView1.Nodes);
                // With no checked node the export stops before any licence check.
                if (lOstPstMSGEMLEMLXMBOX.Count <= 0)
                {
                    MessageBox.Show(this, "Please select at least one folder to continue.", "Contoso EML Viewer",
                                       MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // The trial notice is informational only; the export goes on, and the trial path
                // skips every limit check below.
                if (CForLaunchUp.m_bFreeVersion)
                {
                    MessageBox.Show(this, "Trial version allows to export 25 items per folder. \nTo export complete data, purchase the full license.", "Contoso EML Viewer",
                                       MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                // Checked MBOX file roots are gathered separately and added to the file count
                // below, but not to the size total.
                List<TreeNode> lMBOXFileRoot = new List<TreeNode>();
                FindCheckedNodesMboxFile(lMBOXFileRoot, treeView1.Nodes);
                List<TreeNode> lFileRoot = new List<TreeNode>();
                List<TreeNode> lFileRootEMLWithSize = new List<TreeNode>();
                FindRootNodesForFile(lFileRoot, treeView1.Nodes);
                FindRootNodesForSize(lFileRootEMLWithSize, treeView1.Nodes);
                List<TreeNode> lCheckedFileRoot = new List<TreeNode>();
                List<TreeNode> lCheckedFileRootSize = new List<TreeNode>();
                FindCheckedRootNodesFile(lCheckedFileRoot, lFileRoot);
                FindCheckedRootNodesFile(lCheckedFileRootSize, lFileRootEMLWithSize);
                lCheckedFileRoot.AddRange(lMBOXFileRoot);
                // nEMLSize is the byte total of the checked roots that carry a size, compared
                // below with the remaining size allowance.
                long nEMLSize = FindCheckedRootNodesSize(lFileRootEMLWithSize);
                int nCheckedRootFileCount = lCheckedFileRoot.Count;


                if (!CForLaunchUp.m_bFreeVersion)
                {

                    if (!CForLaunchUp.m_bExpiredVersion)
                    {
                        // Roots whose RootID is already in m_UsedFiles were counted before, so
                        // they are subtracted here. Checking three roots with one already used
                        // leaves a count of 2.
                        if (CForLaunchUp.m_UsedFiles.Count > 0)
                        {
                            foreach (TreeNode tn in lCheckedFileRoot)
                            {
                                FolderIdGetSet fgs = (FolderIdGetSet)tn.Tag;
                                if (CForLaunchUp.m_UsedFiles.Contains(fgs.RootID))
                                {
                                    nCheckedRootFileCount--;
                                }
                            }
                        }



                        // m_nTotalSize is scaled by 1024 three times, so 2 becomes 2,147,483,648
                        // bytes; the long literals keep the product from overflowing int.
                        long nTotal = CForLaunchUp.m_nTotalSize * 1024L * 1024L * 1024L;



                        // Export is blocked when the new file count exceeds the files left, or
                        // when the bytes left are fewer than nEMLSize.
                        if (nCheckedRootFileCount > (CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count) || ((nTotal - CForLaunchUp.m_UsedSize) < nEMLSize))
                        {
                            // With no files or no bytes left, the user only sees an upgrade notice
                            // and nothing is exported.
                            if (((CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count) == 0) || ((nTotal - CForLaunchUp.m_UsedSize) == 0))
                            {
                                MessageBox.Show(this, "License limits exceeded. Please upgrade the license.", "Contoso EML Viewer",
                                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                                return;
                            }

                            // Remaining bytes shown in three units by integer division. For
                            // 1,610,612,736 bytes left this gives 1,572,864 KB, 1,536 MB and 1 GB,
                            // since the fractional half gigabyte is dropped.
                            long nKB = (nTotal - CForLaunchUp.m_UsedSize) / 1024L;
                            long nMB = nKB / 1024L;
                            long nGB = nMB / 1024L;
                            if (MessageBox.Show(this, "Currently your license has limit for " + (CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count).ToString()
                                                + " files and [" + nKB.ToString() + "KB= " + nMB.ToString() + "MB= " + nGB.ToString() + "GB].\n" +
                                                "Need to buy the license for additional files.\n" +
                                                "Do you want to buy?", "Contoso EML Viewer",
                                         MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                            {
                                // A Yes answer opens the purchase page through the shell's default
                                // handler.
                                Process.Start("https://www.eml-viewer-vendor.example/eml-viewer.html#upgrade");
                            }
                            // The export stops whether or not the user chose to buy.
                            return;



                        }
                    }
                }
                // A second round of collection builds the root lists the export uses: file roots,
                // MBOX roots and sized roots, each filtered to the checked ones.
                List<TreeNode> lFileRootEML = new List<TreeNode>();
                List<TreeNode> lFileRootSize = new List<TreeNode>();
                List<TreeNode> lFileRootMBOX = new List<TreeNode>();
                FindRootNodesForFile(lFileRootEML, treeView1.Nodes);
                FindRootNodesForMBOX(lFileRootMBOX, treeView1.Nodes);
                FindRootNodesForSizeSend(lFileRootSize, treeView1.Nodes);
                List<TreeNode> lCheckedFileRootEML = new List<TreeNode>();
                List<TreeNode> lCheckedFileRootSizeSend = new List<TreeNode>();
                List<TreeNode> lCheckedFileRootMBOX = new List<TreeNode>();
                FindCheckedRootNodesFile(lCheckedFileRootEML, lFileRootEML);
                FindCheckedRootNodesFile(lCheckedFileRootSizeSend, lFileRootSize);
                FindCheckedRootNodesFile(lCheckedFileRootMBOX, lFileRootMBOX);
                // m_List gets every checked node and m_ListRoot the checked roots of all three
                // kinds; both are set before the dialog opens.
                m_List = lOstPstMSGEMLEMLXMBOX; m_ListRoot = new List<TreeNode>();
                m_ListRoot.AddRange(lCheckedFileRootEML);
                m_ListRoot.AddRange(lCheckedFileRootSizeSend);
                m_ListRoot.AddRange(lCheckedFileRootMBOX);
                if (m_PS != null)
                {
                    // The storage handle is disposed before export starts, but the field still
                    // refers to the disposed object afterwards.
                    m_PS.Dispose();
                }
                ExportFileDialogMain eE = new ExportFileDialogMain();
                // ShowDialog blocks until the export dialog closes.
                eE.ShowDialog();
            }
            catch (Exception)
            {
                
            }
        }
    }
}
