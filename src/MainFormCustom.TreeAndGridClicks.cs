/*
 * Handles menu and tree events on the main form that add, remove and use the root sources shown in
 * treeView1. The profile command loads a profile on a worker thread behind a modal wait dialog,
 * with m_instanceBool blocking a second load while one runs. A right-click on a root stores it in
 * m_ToremoveNode, which the remove command reads and then clears; if the removed source is the one
 * on screen, the preview pane and grid are blanked first. funToGetRootCount supplies the number
 * shown on the "Remove All" button. The address-export command checks the checked nodes against
 * license limits, fills m_List, m_ListRoot and m_Choosed, then opens the extraction dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using Aspose.Email;
using Aspose.Email.Storage.Pst;
using Microsoft.Win32;
using System.IO.MemoryMappedFiles;
using BelsaNor;
using System.Xml.Linq;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        /// <summary>
        /// click event for "outlook profile" under file menu
        /// </summary>
        private void toolStripMenuItemConfigureOutlook_Click(object sender, EventArgs e)
        {
            try
            {
                // The event args are stored in m_allbases before any early return, so the field is
                // updated even when the load is refused.
                m_allbases = e;
                // m_instanceBool is true while a background load started below is still running. A
                // second click during that time returns at once instead of starting a parallel
                // load.
                if (m_instanceBool)
                {
                    return;
                }
                bool boolCheck = false;
                // Only top-level nodes (Parent == null) are checked for an existing profile. Each
                // root's Tag is cast to FolderIdGetSet, so a root without that tag throws here and
                // the outer catch ends the handler silently.
                if (treeView1.Nodes.Count > 0)
                {
                    foreach (TreeNode tn in treeView1.Nodes)
                    {
                        if (tn.Parent == null && (((FolderIdGetSet)tn.Tag).Type == "Outlook"))
                        {
                            boolCheck = true; break;
                        }
                    }
                }
                // At most one root tagged "Outlook" may exist. For example, with one PST root and
                // one "Outlook" root already in the tree, the loop breaks on the second and the
                // user only sees the information box.
                if (boolCheck)
                {
                    MessageBox.Show(this, "Outlook profile already exists.",
                       "Sample EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // The landing panel is hidden and the working panel shown before the dialog opens.
                // If nothing ends up in the tree, the block after the load switches them back.
                panelMainBack.Visible = false;
                panelMainLower.Visible = true;
                OutlookProfileDialog dg = new OutlookProfileDialog();
                dg.ShowDialog();
                // Loading only goes ahead when the dialog's static m_choosedProfile flag is set
                // and m_ChoosedProfile is not empty, as both stand after the dialog closes. A
                // cancelled dialog skips straight to the panel check below.
                if (OutlookProfileDialog.m_choosedProfile && m_ChoosedProfile != "")
                {
                    WaitForm progressDialog = new WaitForm(1);
                    // The load runs on its own thread while progressDialog.ShowDialog blocks this
                    // handler. The thread closes the wait form through Invoke on both the success
                    // and the failure path, which is what lets ShowDialog return.
                    Thread tID = new Thread(() =>
                    {
                        try
                        {
                            m_instanceBool = true;
                            // Whether the tree was empty is recorded before ConfRedemption adds
                            // nodes. Only a load into an empty tree selects and opens the first
                            // root automatically. When other sources are already loaded, the
                            // current selection is left alone.
                            bool boolIsEmpty = false;
                            if (treeView1.Nodes.Count > 0)
                            {
                                boolIsEmpty = false;
                            }
                            else
                            {
                                boolIsEmpty = true;
                            }
                            ConfRedemption();
                            if (boolIsEmpty)
                            {
                                if (treeView1.Nodes.Count > 0)
                                {
                                    // The selection is set through Invoke because this code runs
                                    // on the worker thread, and the control must be changed on the
                                    // thread that owns it.
                                    treeView1.Invoke(new Action(() => { treeView1.SelectedNode = treeView1.Nodes[0]; }));
                                    // m_Treebases is filled with event args for the first root
                                    // just before NodeDualclick is called, so the first root is
                                    // opened without a real tree event. Keep the assignment ahead
                                    // of the call.
                                    m_Treebases = new TreeViewEventArgs(treeView1.Nodes[0]);
                                    NodeDualclick();
                                    // The button caption is rebuilt from funToGetRootCount. For
                                    // example, a tree with one new profile root reads "Remove All
                                    // [1]".
                                    buttonRemoveAll.Invoke(new Action(() => { buttonRemoveAll.Text = "Remove All [" + funToGetRootCount().ToString() + "]"; }));
                                    ExpandingNode(treeView1.Nodes[0]);
                                }
                            }
                            else
                            {
                                // When the tree already had sources, only the root count on the
                                // button is refreshed and the selection is not moved.
                                buttonRemoveAll.Invoke(new Action(() => { buttonRemoveAll.Text = "Remove All [" + funToGetRootCount().ToString() + "]"; }));
                            }
                            // The guard is cleared before the wait form closes, so the user can
                            // start another load as soon as the dialog disappears.
                            m_instanceBool = false;
                            progressDialog.Invoke(new Action(() => { progressDialog.Close(); }));
                        }
                        catch (Exception erre)
                        {
                            // On failure the exception message is kept only in a local variable.
                            // The guard is still released and the wait form still closed, so the
                            // form does not stay locked.
                            String strErr = erre.Message;
                            m_instanceBool = false;
                            progressDialog.Invoke(new Action(() => { progressDialog.Close(); }));
                        }
                    });
                    tID.Start();
                    progressDialog.ShowDialog();
                }
                // This runs after a load and also after a cancelled dialog. An empty tree brings
                // the landing panel back; otherwise the save and export menu items are turned on.
                if (treeView1.Nodes.Count <= 0)
                {
                    panelMainBack.Visible = true;
                    panelMainLower.Visible = false;
                }
                else
                {
                    sToolStripMenuItem.Enabled = true;
                    toolStripMenuItemExport.Enabled = true;
                }
            }
            catch(Exception er)
            { string ess = er.Message; }
        }

        /// <summary>
        /// Removes the root stored in m_ToremoveNode after a Yes/No prompt, with a different prompt
        /// and a different "currently viewed" test for each FolderIdGetSet.Type value. A root whose
        /// Type matches no branch is left in the tree, but the stored node is still cleared.
        /// </summary>
        private void cmsRemove1_Click(object sender, EventArgs e)
        {
            // m_boolRemoving stays true for the whole removal. It is set back to false after the
            // try/catch, because the catch never rethrows.
            m_boolRemoving = true;
            try
            {
                // m_ToremoveNode is set only by a right-click on a root in
                // treeView1_NodeMouseClick. When it is null, the branches are skipped and only the
                // panel state and button count below are refreshed.
                if (m_ToremoveNode != null)
                {
                    FolderIdGetSet oFS = (FolderIdGetSet)m_ToremoveNode.Tag;
                    // File sources are matched by path. If m_ViewFile equals the removed root's
                    // Path, the file being viewed is going away, so the preview and grid are reset
                    // before the node is removed.
                    if (oFS.Type == "OST/PST" || oFS.Type == "OLM")
                    {
                        if (MessageBox.Show(this, "Do you want to remove the selected file?\n" + oFS.Path, "Sample EML Viewer", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            if (m_ViewFile == oFS.Path)
                            {
                                // The preview file is deleted and then written again as a bare,
                                // empty HTML page. Pointing the browser at that page clears any
                                // message still shown from the source being removed.
                                if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                {
                                    File.Delete(m_TempDirectory + "\\Preview.html");
                                }
                                String hefpath = m_TempDirectory + "\\Preview.html";
                                if (!File.Exists(hefpath))
                                {
                                    StreamWriter sw = new StreamWriter(hefpath);
                                    string strwrite = "<!DOCTYPE html><" + "html" + "><" + "body></body></" + "html" + ">";
                                    sw.WriteLine(strwrite);
                                    sw.Close();
                                }
                                string m_strPath = m_TempDirectory + "\\Preview.html";
                                FileInfo fInfo = new FileInfo(m_strPath);
                                wB.Invoke(new Action(() => { wB.Url = new System.Uri("file:///" + fInfo.FullName); }));
                                wB.Invoke(new Action(() => { wB.Refresh(); }));
                                wB.Invoke(new Action(() => { wB.Show(); }));
                                // The grid rows, folder label, item counter and navigation buttons
                                // go back to their empty state. This matches the blank preview, so
                                // the form shows nothing left over from the removed source.
                                dataGridView1.Rows.Clear();
                                labelViewedFolder.Text = "Viewed Folder :";
                                labelCountShow.Text = "0 to 0 items of 0";
                                buttonBack.Enabled = false;
                                buttonForward.Enabled = false;
                            }
                            treeView1.Nodes.Remove(m_ToremoveNode);
                        }
                    }
                    else if (oFS.Type == "Outlook")
                    {
                        if (MessageBox.Show(this, "Do you want to remove Outlook Profile?", "Sample EML Viewer", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            // For profile roots, the preview is reset whenever any profile view
                            // type is on screen; no ID is compared.
                            if (m_ViewType == "Outlook")
                            {
                                if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                {
                                    File.Delete(m_TempDirectory + "\\Preview.html");
                                }
                                String hefpath = m_TempDirectory + "\\Preview.html";
                                if (!File.Exists(hefpath))
                                {
                                    StreamWriter sw = new StreamWriter(hefpath);
                                    string strwrite = "<!DOCTYPE html><" + "html" + "><" + "body></body></" + "html" + ">";
                                    sw.WriteLine(strwrite);
                                    sw.Close();
                                }
                                string m_strPath = m_TempDirectory + "\\Preview.html";
                                FileInfo fInfo = new FileInfo(m_strPath);
                                wB.Invoke(new Action(() => { wB.Url = new System.Uri("file:///" + fInfo.FullName); }));
                                wB.Invoke(new Action(() => { wB.Refresh(); }));
                                wB.Invoke(new Action(() => { wB.Show(); }));
                                dataGridView1.Rows.Clear();
                                labelViewedFolder.Text = "Viewed Folder :";
                                labelCountShow.Text = "0 to 0 items of 0";
                                buttonBack.Enabled = false;
                                buttonForward.Enabled = false;
                            }
                            // Every top-level node tagged "Outlook" is removed, not only
                            // m_ToremoveNode. The roots are first copied into a separate list, so
                            // removing them does not change the collection being looped over.
                            List<TreeNode> models = new List<TreeNode>();
                            foreach (TreeNode node in treeView1.Nodes)
                            {
                                if (node.Level == 0)
                                {
                                    models.Add(node);
                                }
                            }
                            if (models.Count > 0)
                            {
                                for (int i = 0; i < models.Count; i++)
                                {
                                    if ((((FolderIdGetSet)models[i].Tag).Type == "Outlook"))
                                    {
                                        treeView1.Nodes.Remove(models[i]);
                                    }
                                }
                            }
                        }
                    }
                    else if (oFS.Type == "MBOX Folder" || oFS.Type == "MBOX Root Folder" || oFS.Type == "MBOX Root Folder File")
                    {
                        if (MessageBox.Show(this, "Do you want to remove the selected folder/file ?\n" + oFS.Path, "Sample EML Viewer", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            // For MBOX folder roots, the preview is reset only when the view type
                            // is one of the two MBOX folder kinds and RootID matches m_ViewRootID.
                            // Removing a different MBOX root keeps the current view.
                            if (m_ViewType == "MBOX Folder" || m_ViewType == "MBOX Root Folder")
                            {
                                if (oFS.RootID == m_ViewRootID)
                                {
                                    if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                    {
                                        File.Delete(m_TempDirectory + "\\Preview.html");
                                    }
                                    String hefpath = m_TempDirectory + "\\Preview.html";
                                    if (!File.Exists(hefpath))
                                    {
                                        StreamWriter sw = new StreamWriter(hefpath);
                                        string strwrite = "<!DOCTYPE html><" + "html" + "><" + "body></body></" + "html" + ">";
                                        sw.WriteLine(strwrite);
                                        sw.Close();
                                    }
                                    string m_strPath = m_TempDirectory + "\\Preview.html";
                                    FileInfo fInfo = new FileInfo(m_strPath);
                                    wB.Invoke(new Action(() => { wB.Url = new System.Uri("file:///" + fInfo.FullName); }));
                                    wB.Invoke(new Action(() => { wB.Refresh(); }));
                                    wB.Invoke(new Action(() => { wB.Show(); }));
                                    dataGridView1.Rows.Clear();
                                    labelViewedFolder.Text = "Viewed Folder :";
                                    labelCountShow.Text = "0 to 0 items of 0";
                                    buttonBack.Enabled = false;
                                    buttonForward.Enabled = false;
                                }

                            }
                            treeView1.Nodes.Remove(m_ToremoveNode);
                        }
                    }
                    else if (oFS.Type == "MBOX File")
                    {
                        if (MessageBox.Show(this, "Do you want to remove the selected folder/file ?\n" + oFS.Path, "Sample EML Viewer", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            // MBOX file roots are matched on StoreId against m_ViewStoreID, not on
                            // RootID. The view is cleared only when both the type and the store ID
                            // match.
                            if (m_ViewType == "MBOX File" && oFS.StoreId == m_ViewStoreID)
                            {
                                if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                {
                                    File.Delete(m_TempDirectory + "\\Preview.html");
                                }
                                String hefpath = m_TempDirectory + "\\Preview.html";
                                if (!File.Exists(hefpath))
                                {
                                    StreamWriter sw = new StreamWriter(hefpath);
                                    string strwrite = "<!DOCTYPE html><" + "html" + "><" + "body></body></" + "html" + ">";
                                    sw.WriteLine(strwrite);
                                    sw.Close();
                                }
                                string m_strPath = m_TempDirectory + "\\Preview.html";
                                FileInfo fInfo = new FileInfo(m_strPath);
                                wB.Invoke(new Action(() => { wB.Url = new System.Uri("file:///" + fInfo.FullName); }));
                                wB.Invoke(new Action(() => { wB.Refresh(); }));
                                wB.Invoke(new Action(() => { wB.Show(); }));
                                dataGridView1.Rows.Clear();
                                labelViewedFolder.Text = "Viewed Folder :";
                                labelCountShow.Text = "0 to 0 items of 0";
                                buttonBack.Enabled = false;
                                buttonForward.Enabled = false;
                            }
                            treeView1.Nodes.Remove(m_ToremoveNode);
                        }
                    }
                    else if (oFS.Type == "EML Folder")
                    {
                        if (MessageBox.Show(this, "Do you want to remove the selected Folder for EML?\n" + oFS.Path, "Sample EML Viewer", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            // EML folder roots need both the view type and RootID to match
                            // m_ViewRootID before the preview is reset. The MSG, EMLX and
                            // single-file branches below follow the same two-step test, each with
                            // its own type string.
                            if (m_ViewType == "EML Folder")
                            {
                                if (oFS.RootID == m_ViewRootID)
                                {
                                    if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                    {
                                        File.Delete(m_TempDirectory + "\\Preview.html");
                                    }
                                    String hefpath = m_TempDirectory + "\\Preview.html";
                                    if (!File.Exists(hefpath))
                                    {
                                        StreamWriter sw = new StreamWriter(hefpath);
                                        string strwrite = "<!DOCTYPE html><" + "html" + "><" + "body></body></" + "html" + ">";
                                        sw.WriteLine(strwrite);
                                        sw.Close();
                                    }
                                    string m_strPath = m_TempDirectory + "\\Preview.html";
                                    FileInfo fInfo = new FileInfo(m_strPath);
                                    wB.Invoke(new Action(() => { wB.Url = new System.Uri("file:///" + fInfo.FullName); }));
                                    wB.Invoke(new Action(() => { wB.Refresh(); }));
                                    wB.Invoke(new Action(() => { wB.Show(); }));
                                    dataGridView1.Rows.Clear();
                                    labelViewedFolder.Text = "Viewed Folder :";
                                    labelCountShow.Text = "0 to 0 items of 0";
                                    buttonBack.Enabled = false;
                                    buttonForward.Enabled = false;
                                }
                            }
                            treeView1.Nodes.Remove(m_ToremoveNode);
                        }
                    }
                    else if (oFS.Type == "MSG Folder")
                    {
                        if (MessageBox.Show(this, "Do you want to remove the selected Folder for MSG?\n" + oFS.Path, "Sample EML Viewer", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            // The MSG folder test is the same as the EML folder test, using the
                            // "MSG Folder" view type.
                            if (m_ViewType == "MSG Folder")
                            {
                                if (oFS.RootID == m_ViewRootID)
                                {
                                    if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                    {
                                        File.Delete(m_TempDirectory + "\\Preview.html");
                                    }
                                    String hefpath = m_TempDirectory + "\\Preview.html";
                                    if (!File.Exists(hefpath))
                                    {
                                        StreamWriter sw = new StreamWriter(hefpath);
                                        string strwrite = "<!DOCTYPE html><" + "html" + "><" + "body></body></" + "html" + ">";
                                        sw.WriteLine(strwrite);
                                        sw.Close();
                                    }
                                    string m_strPath = m_TempDirectory + "\\Preview.html";
                                    FileInfo fInfo = new FileInfo(m_strPath);
                                    wB.Invoke(new Action(() => { wB.Url = new System.Uri("file:///" + fInfo.FullName); }));
                                    wB.Invoke(new Action(() => { wB.Refresh(); }));
                                    wB.Invoke(new Action(() => { wB.Show(); }));
                                    dataGridView1.Rows.Clear();
                                    labelViewedFolder.Text = "Viewed Folder :";
                                    labelCountShow.Text = "0 to 0 items of 0";
                                    buttonBack.Enabled = false;
                                    buttonForward.Enabled = false;
                                }
                            }
                            treeView1.Nodes.Remove(m_ToremoveNode);
                        }
                    }
                    else if (oFS.Type == "EMLX Folder")
                    {
                        if (MessageBox.Show(this, "Do you want to remove the selected Folder for EMLX?\n" + oFS.Path, "Sample EML Viewer", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            // The EMLX folder test is the same, using the "EMLX Folder" view type.
                            if (m_ViewType == "EMLX Folder")
                            {
                                if (oFS.RootID == m_ViewRootID)
                                {
                                    if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                    {
                                        File.Delete(m_TempDirectory + "\\Preview.html");
                                    }
                                    String hefpath = m_TempDirectory + "\\Preview.html";
                                    if (!File.Exists(hefpath))
                                    {
                                        StreamWriter sw = new StreamWriter(hefpath);
                                        string strwrite = "<!DOCTYPE html><" + "html" + "><" + "body></body></" + "html" + ">";
                                        sw.WriteLine(strwrite);
                                        sw.Close();
                                    }
                                    string m_strPath = m_TempDirectory + "\\Preview.html";
                                    FileInfo fInfo = new FileInfo(m_strPath);
                                    wB.Invoke(new Action(() => { wB.Url = new System.Uri("file:///" + fInfo.FullName); }));
                                    wB.Invoke(new Action(() => { wB.Refresh(); }));
                                    wB.Invoke(new Action(() => { wB.Show(); }));
                                    dataGridView1.Rows.Clear();
                                    labelViewedFolder.Text = "Viewed Folder :";
                                    labelCountShow.Text = "0 to 0 items of 0";
                                    buttonBack.Enabled = false;
                                    buttonForward.Enabled = false;
                                }
                            }
                            treeView1.Nodes.Remove(m_ToremoveNode);
                        }
                    }
                    else if (oFS.Type == "EML File")
                    {
                        if (MessageBox.Show(this, "Do you want to remove the selected Folder for EML?\n" + oFS.Path, "Sample EML Viewer", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            // The single EML file test compares "EML File" with m_ViewType and
                            // then RootID with m_ViewRootID.
                            if (m_ViewType == "EML File")
                            {
                                if (oFS.RootID == m_ViewRootID)
                                {
                                    if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                    {
                                        File.Delete(m_TempDirectory + "\\Preview.html");
                                    }
                                    String hefpath = m_TempDirectory + "\\Preview.html";
                                    if (!File.Exists(hefpath))
                                    {
                                        StreamWriter sw = new StreamWriter(hefpath);
                                        string strwrite = "<!DOCTYPE html><" + "html" + "><" + "body></body></" + "html" + ">";
                                        sw.WriteLine(strwrite);
                                        sw.Close();
                                    }
                                    string m_strPath = m_TempDirectory + "\\Preview.html";
                                    FileInfo fInfo = new FileInfo(m_strPath);
                                    wB.Invoke(new Action(() => { wB.Url = new System.Uri("file:///" + fInfo.FullName); }));
                                    wB.Invoke(new Action(() => { wB.Refresh(); }));
                                    wB.Invoke(new Action(() => { wB.Show(); }));
                                    dataGridView1.Rows.Clear();
                                    labelViewedFolder.Text = "Viewed Folder :";
                                    labelCountShow.Text = "0 to 0 items of 0";
                                    buttonBack.Enabled = false;
                                    buttonForward.Enabled = false;
                                }
                            }
                            treeView1.Nodes.Remove(m_ToremoveNode);
                        }
                    }
                    else if (oFS.Type == "EMLX File")
                    {
                        if (MessageBox.Show(this, "Do you want to remove the selected Folder for EMLX?\n" + oFS.Path, "Sample EML Viewer", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            // The single EMLX file test is the same, using "EMLX File".
                            if (m_ViewType == "EMLX File")
                            {
                                if (oFS.RootID == m_ViewRootID)
                                {
                                    if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                    {
                                        File.Delete(m_TempDirectory + "\\Preview.html");
                                    }
                                    String hefpath = m_TempDirectory + "\\Preview.html";
                                    if (!File.Exists(hefpath))
                                    {
                                        StreamWriter sw = new StreamWriter(hefpath);
                                        string strwrite = "<!DOCTYPE html><" + "html" + "><" + "body></body></" + "html" + ">";
                                        sw.WriteLine(strwrite);
                                        sw.Close();
                                    }
                                    string m_strPath = m_TempDirectory + "\\Preview.html";
                                    FileInfo fInfo = new FileInfo(m_strPath);
                                    wB.Invoke(new Action(() => { wB.Url = new System.Uri("file:///" + fInfo.FullName); }));
                                    wB.Invoke(new Action(() => { wB.Refresh(); }));
                                    wB.Invoke(new Action(() => { wB.Show(); }));
                                    dataGridView1.Rows.Clear();
                                    labelViewedFolder.Text = "Viewed Folder :";
                                    labelCountShow.Text = "0 to 0 items of 0";
                                    buttonBack.Enabled = false;
                                    buttonForward.Enabled = false;
                                }
                            }
                            treeView1.Nodes.Remove(m_ToremoveNode);
                        }
                    }
                    else if (oFS.Type == "MSG File")
                    {
                        if (MessageBox.Show(this, "Do you want to remove the selected Folder for MSG?\n" + oFS.Path, "Sample EML Viewer", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            // The single MSG file test is the same, using "MSG File".
                            if (m_ViewType == "MSG File")
                            {
                                if (oFS.RootID == m_ViewRootID)
                                {
                                    if (File.Exists(m_TempDirectory + "\\Preview.html"))
                                    {
                                        File.Delete(m_TempDirectory + "\\Preview.html");
                                    }
                                    String hefpath = m_TempDirectory + "\\Preview.html";
                                    if (!File.Exists(hefpath))
                                    {
                                        StreamWriter sw = new StreamWriter(hefpath);
                                        string strwrite = "<!DOCTYPE html><" + "html" + "><" + "body></body></" + "html" + ">";
                                        sw.WriteLine(strwrite);
                                        sw.Close();
                                    }
                                    string m_strPath = m_TempDirectory + "\\Preview.html";
                                    FileInfo fInfo = new FileInfo(m_strPath);
                                    wB.Invoke(new Action(() => { wB.Url = new System.Uri("file:///" + fInfo.FullName); }));
                                    wB.Invoke(new Action(() => { wB.Refresh(); }));
                                    wB.Invoke(new Action(() => { wB.Show(); }));
                                    dataGridView1.Rows.Clear();
                                    labelViewedFolder.Text = "Viewed Folder :";
                                    labelCountShow.Text = "0 to 0 items of 0";
                                    buttonBack.Enabled = false;
                                    buttonForward.Enabled = false;
                                }
                            }
                            treeView1.Nodes.Remove(m_ToremoveNode);
                        }
                    }

                }
                // When the tree is empty after removal, the landing panel returns and the save and
                // export menus are turned off. Otherwise the "Remove All [n]" caption is recounted
                // so it matches the roots that remain.
                if (treeView1.Nodes.Count <= 0)
                {
                    panelMainBack.Visible = true;
                    panelMainLower.Visible = false;
                    sToolStripMenuItem.Enabled = false;
                    toolStripMenuItemExport.Enabled = false;
                }
                else
                {
                    buttonRemoveAll.Invoke(new Action(() => { buttonRemoveAll.Text = "Remove All [" + funToGetRootCount().ToString() + "]"; }));
                }
                // The stored node is cleared even when the user answered No or the type matched no
                // branch. A later remove then needs a fresh right-click on a root.
                m_ToremoveNode = null;
            }
            catch (Exception er)
            {
                try
                {
                    // The log entry is the current time, "___", the message, the stack trace, a
                    // separator line and blank lines. The error is then shown; any failure while
                    // logging or showing it is swallowed, so m_boolRemoving is still reset.
                    WriteLog(DateTime.Now.ToString() + "___" + er.Message + "\n" + er.StackTrace + "\n" + "______________________________________" + "\n" + "\n" + "\n");
                    MessageBox.Show(this, er.Message,
                      "Sample EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception ers)
                { }
            }
            m_boolRemoving = false;
        }

        /// <summary>
        /// to get profiles count from tree
        /// </summary>
        public int funToGetRootCount()
        {
            // Counts the nodes in treeView1.Nodes whose Level is 0. For example, two PST roots
            // plus one profile root give 3, shown as "Remove All [3]".
            int intReturn = 0;
            foreach (TreeNode tn in treeView1.Nodes)
            {
                if (tn.Level == 0)
                {
                    intReturn += 1;
                }
            }
            return intReturn;
        }
      
        private void treeView1_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Only a right-click on a top-level node records it for removal. Right-clicks on child
            // nodes and left-clicks leave m_ToremoveNode as it was.
            if (e.Button == MouseButtons.Right && e.Node.Level == 0)
            {
                m_ToremoveNode = e.Node;   
            }
        }

        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {

        }

        /// <summary>
        /// click event for "Export Mailing List" under export menu
        /// </summary>
        private void emailAddressesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Shared state is reset before each run: the extraction dialog's static
                // folder-open flag, the two node lists that are rebuilt below, and m_Choosed,
                // which is set to "Email".
                ExtractEmailAddresses.m_BoolFolderOpen = false;
                m_List = null;
                m_ListRoot = null;
                m_Choosed = "Email";
                List<TreeNode> modelsC = new List<TreeNode>();
                // FindCheckedNodes gathers every checked node. With none checked, the user is told
                // to pick a folder and nothing else runs.
                FindCheckedNodes(modelsC, treeView1.Nodes); 
                if (modelsC.Count <= 0)
                {
                    MessageBox.Show(this, "Please select at least one folder to continue.", "Sample EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // In the free version this notice is informational only. Execution continues, and
                // the license-limit check below is skipped because it runs only for licensed,
                // unexpired copies.
                if (CForLaunchUp.m_bFreeVersion)
                {
                    MessageBox.Show(this, "Trial version allows to extract email addresses from 25 items per folder. \nTo extract complete data, purchase the full license.", "Sample EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                // Two node lists are built for the license check. modelsChildEmlMsgFileSend holds
                // the checked file nodes used for counting, and modelsChildEmlMsgFileSendSize
                // holds the nodes used for the byte total.
                List<TreeNode> modelsMboxFile = new List<TreeNode>();
                FindCheckedNodesMboxFile(modelsMboxFile, treeView1.Nodes);
                List<TreeNode> modelsEmlMsgFileSend = new List<TreeNode>();
                List<TreeNode> modelsEmlMsgFileSendSize = new List<TreeNode>();
                FindRootNodesForFile(modelsEmlMsgFileSend, treeView1.Nodes);
                FindRootNodesForSize(modelsEmlMsgFileSendSize, treeView1.Nodes);
                List<TreeNode> modelsChildEmlMsgFileSend = new List<TreeNode>();
                List<TreeNode> modelsChildEmlMsgFileSendSize = new List<TreeNode>();
                FindCheckedRootNodesFile(modelsChildEmlMsgFileSend, modelsEmlMsgFileSend);
                FindCheckedRootNodesFile(modelsChildEmlMsgFileSendSize, modelsEmlMsgFileSendSize);
                // Checked MBOX file nodes are added to the count list only. They raise
                // intCountToSend but do not enter the size total computed from
                // modelsEmlMsgFileSendSize.
                modelsChildEmlMsgFileSend.AddRange(modelsMboxFile);
                long intSizeToSend = FindCheckedRootNodesSize(modelsEmlMsgFileSendSize);
                int intCountToSend = modelsChildEmlMsgFileSend.Count;
                if (!CForLaunchUp.m_bFreeVersion  && ! CForLaunchUp.m_bExpiredVersion) 
                {
                    // Sources whose RootID is already in m_UsedFiles have been charged before, so
                    // each one lowers the count. For example, five checked files with two already
                    // used give intCountToSend = 3.
                    if (CForLaunchUp.m_UsedFiles.Count > 0)
                    {
                        foreach (TreeNode models1 in modelsChildEmlMsgFileSend)
                        {
                            FolderIdGetSet FS = (FolderIdGetSet)models1.Tag;
                            if (CForLaunchUp.m_UsedFiles.Contains(FS.RootID))
                            {
                                intCountToSend--;      
                            }
                        }
                    }
                    // m_nTotalSize is multiplied by 1024 three times, as a gigabyte figure turned
                    // into bytes. The long literals keep the product from overflowing int; 2
                    // becomes 2,147,483,648.
                    long nTotalBytes = CForLaunchUp.m_nTotalSize * 1024L * 1024L * 1024L;
                    // The run is refused when the new file count exceeds the remaining file slots,
                    // or when the remaining bytes are below the selected size. For example,
                    // m_nTotalFile 10 with 8 used leaves 2 slots, so 3 new files are refused.
                    if ((intCountToSend > ((CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count))) || ((nTotalBytes - CForLaunchUp.m_UsedSize) < intSizeToSend))
                    {
                        // If either the remaining file slots or the remaining bytes are exactly
                        // zero, there is nothing left to offer. The user gets a plain limit
                        // message and the handler returns.
                        if (((CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count)) == 0 || ((nTotalBytes - CForLaunchUp.m_UsedSize) == 0))
                        {
                            MessageBox.Show(this, "License limits exceeded. Please upgrade the license.", "Sample EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;                            
                        }
                        // The remaining bytes are divided by 1024 three times, and the three
                        // results are shown in the message as KB, MB and GB. For example,
                        // 3,221,225,472 remaining bytes give 3,145,728, 3072 and 3.
                        long nBytes = ((nTotalBytes - CForLaunchUp.m_UsedSize) / 1024);
                        long nKB = (nBytes / 1024);
                        long nMB = (nKB / 1024);
                        if (MessageBox.Show(this, "Currently your license has limit for " + (CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count).ToString() + " files and [" + nBytes.ToString() + "KB= " + nKB.ToString() + "MB= " + nMB.ToString() + "GB]." + "\nNeed to buy the license for additional files." +
                                                    "\nDo you want to buy?", "Sample EML Viewer", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                        {
                            // A Yes answer opens the purchase page in the default handler for web
                            // links. Yes and No both end the handler, so the export does not
                            // start.
                            System.Diagnostics.Process.Start("https://www.vendor.example/eml-viewer.html#upgrade");
                        }
                       
                        return;
                    }    
                }
                // The lists passed to the dialog are built in a second pass. EML roots, MBOX roots
                // and the roots found by FindRootNodesForSizeSend each supply their checked
                // children.
                List<TreeNode> modelsEml = new List<TreeNode>();
                List<TreeNode> modelsEmlx = new List<TreeNode>();
                List<TreeNode> modelsMbox = new List<TreeNode>();
                FindRootNodesForFile(modelsEml, treeView1.Nodes);
                FindRootNodesForMBOX(modelsMbox, treeView1.Nodes);
                FindRootNodesForSizeSend(modelsEmlx, treeView1.Nodes);
                List<TreeNode> modelsChildEml = new List<TreeNode>();
                List<TreeNode> modelsChildEmlx = new List<TreeNode>();
                List<TreeNode> modelsChildMbox = new List<TreeNode>();
                FindCheckedRootNodesFile(modelsChildEml, modelsEml);
                FindCheckedRootNodesFile(modelsChildEmlx, modelsEmlx);
                FindCheckedRootNodesFile(modelsChildMbox, modelsMbox);
                 // m_List receives every checked node found at the start. m_ListRoot receives the
                 // combined checked children of the three root lists, in the order EML, then
                 // size-send roots, then MBOX.
                 m_List = modelsC;
                List<TreeNode> modelsListRoot1 = new List<TreeNode>();
                modelsListRoot1.AddRange(modelsChildEml);
                modelsListRoot1.AddRange(modelsChildEmlx);
                modelsListRoot1.AddRange(modelsChildMbox);
                m_ListRoot = modelsListRoot1;
                // Any existing m_PS is disposed before the extraction dialog opens.
                if (m_PS != null)
                {
                    m_PS.Dispose();
                }
                if (m_PS != null)
                {
                    m_PS.Dispose();
                }
                // The extraction dialog opens modally only after m_List, m_ListRoot and m_Choosed
                // are filled. Any exception up to this point is swallowed by the empty catch, so
                // the user sees nothing.
                ExtractEmailAddresses sf = new ExtractEmailAddresses();
                sf.ShowDialog();
            }
            catch (Exception er)
            { }
        }


    }
}
