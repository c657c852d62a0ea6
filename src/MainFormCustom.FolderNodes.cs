/*
 * Adds a top-level node to treeView1 for a folder of EML, EMLX or MSG files, or for an MBOX
 * folder. Both methods get the node's content from a collector method, pass the display name
 * through funToEditNodeName, set the checked state from buttonSelectAll's image index, and add the
 * node through treeView1.Invoke. Each folder node built here carries a FolderIdGetSet in Tag
 * holding its name, path, root path and type string. Any exception inside either method is caught
 * and shown in a message box, so the caller never sees it.
 */
using Aspose.Cells;
using Aspose.Email.Storage.Pst;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using Aspose.Email.Mapi;
using CheckBox = System.Windows.Forms.CheckBox;
using ComboBox = System.Windows.Forms.ComboBox;
using Button = System.Windows.Forms.Button;
using Point = System.Drawing.Point;
using Aspose.Email.Storage;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {

        /// <summary>
        /// Builds and adds one root node for path, with pathRoot stored as RootID. type selects the
        /// branch and must match one of the three strings exactly. Any other value matches no
        /// branch, so nothing is added and no message is shown. Each branch first asks
        /// funToCollectNode for child nodes. If it returns some, they go under the new node; if
        /// not, the folder itself must directly hold files of the matching extension.
        /// </summary>
        public void funToAddNodeFilled(String pathRoot, string path, String type)
        {
            try
            {
                // The three branches run the same steps. They differ only in the type string, the
                // file pattern used in the fallback count, and the image index (2 for EML and
                // EMLX, 3 for MSG).
                if (type == "EML Folder")
                {
                    // funToCollectNode is called before the count check. The branch then uses its
                    // list only through Count, so the list must not be null.
                    List<TreeNode> listOfTrNode = funToCollectNode(pathRoot, path, type);
                    // Splitting on both separator kinds handles either slash style. For example,
                    // "C:\Mail\Inbox" becomes ["C:", "Mail", "Inbox"], and "Inbox" is then passed
                    // to funToEditNodeName with the full path.
                    string[] strFolderName = path.Split(new[] { "\\", "/" }, StringSplitOptions.None);
                    string strRefinedName = strFolderName[strFolderName.Length - 1];
                    string strEditNodeName = funToEditNodeName(strRefinedName, path);
                    // When children were collected, the node is added without counting files in
                    // the folder itself.
                    if (listOfTrNode.Count > 0)
                    {
                        TreeNode trtoAdd = new TreeNode(strEditNodeName);
                        // StateImageIndex 0 is the unchecked look. The select-all test below may
                        // change it.
                        trtoAdd.StateImageIndex = 0;
                        trtoAdd.ImageIndex = 2;
                        trtoAdd.SelectedImageIndex =2;
                        // The tag carries the folder's identity. Path and RootID hold the
                        // location, and Type repeats the branch's type string.
                        FolderIdGetSet folderIds=new FolderIdGetSet();
                        folderIds.Name = strEditNodeName;
                        folderIds.Id = "";
                        folderIds.Path = path;
                        folderIds.StoreId = "";
                        folderIds.Type = "EML Folder";
                        folderIds.RootID = pathRoot;
                        trtoAdd.Tag = folderIds;
                        // Every folder node added here gets the cmsRemove context menu.
                        trtoAdd.ContextMenuStrip = cmsRemove;
                        trtoAdd.ToolTipText = "(EML Folder) " + path;
                        trtoAdd.Nodes.AddRange(listOfTrNode.ToArray());
                        // The checked state follows the select-all button. Image index 2 gives
                        // checked with state image 1; anything else gives unchecked with state
                        // image 0, so Checked and the state image always match.
                        if (buttonSelectAll.ImageIndex == 2)
                        {
                            trtoAdd.StateImageIndex = 1;
                            trtoAdd.Checked = true;
                        }
                        else
                        {
                            trtoAdd.StateImageIndex = 0;
                            trtoAdd.Checked = false;
                        }
                        // Invoke runs the add on the thread that owns treeView1 and waits for it
                        // to finish. This lets the method be called from a worker thread. Invoke
                        // needs the control's handle to exist already.
                        treeView1.Invoke(new Action(() =>
                        {
                            this.treeView1.Nodes.Add(trtoAdd);
                        }));
                    }
                    else
                    {
                        // Reached only when funToCollectNode returned an empty list. If the
                        // directory is missing, GetFiles throws, and the catch below reports it.
                        DirectoryInfo directoryInfo = new DirectoryInfo(path);
                        // GetFiles with only a pattern searches the top directory alone, so files
                        // in subfolders are not counted here.
                        int emlFilesCount = directoryInfo.GetFiles("*.eml").Length;
                        if (emlFilesCount > 0)
                        {
                            if (emlFilesCount > 0)
                            {
                                // This node gets no children, so it stands for the folder's own
                                // files only.
                                TreeNode trtoAdd = new TreeNode(strEditNodeName);
                                trtoAdd.StateImageIndex = 0;
                                trtoAdd.ImageIndex = 2;
                                trtoAdd.SelectedImageIndex =2;
                                FolderIdGetSet folderIds = new FolderIdGetSet();
                                folderIds.Name = strEditNodeName;
                                folderIds.Id = "";
                                folderIds.Path = path;
                                folderIds.StoreId = "";
                                folderIds.Type = "EML Folder";
                                folderIds.RootID = pathRoot;
                                trtoAdd.Tag = folderIds;
                                trtoAdd.ContextMenuStrip = cmsRemove;
                                trtoAdd.ToolTipText = "(EML Folder) " + path;
                                if (buttonSelectAll.ImageIndex == 2)
                                {
                                    trtoAdd.StateImageIndex = 1;
                                    trtoAdd.Checked = true;
                                }
                                else
                                {
                                    trtoAdd.StateImageIndex = 0;
                                    trtoAdd.Checked = false;
                                }
                                treeView1.Invoke(new Action(() =>
                                {
                                    this.treeView1.Nodes.Add(trtoAdd);
                                }));
                            }
                        }
                        else
                        {
                            // Shown when the folder has neither collected children nor matching
                            // files directly inside it. No node is added in that case.
                            TopMostMessageBox.Show("There is no EML's available in specified Folder.", "Kernel EML Viewer",
                                                  MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
                else if (type == "EMLX Folder")
                {
                    // The EMLX branch follows the same path as the EML branch, using the *.emlx
                    // pattern and the "EMLX Folder" type.
                    List<TreeNode> listOfTrNode = funToCollectNode(pathRoot, path, type);
                    string[] strFolderName = path.Split(new[] { "\\", "/" }, StringSplitOptions.None);
                    string strRefinedName = strFolderName[strFolderName.Length - 1];
                    string strEditNodeName = funToEditNodeName(strRefinedName, path);
                    // Children were collected, so they are attached and the folder's own file
                    // count is not checked.
                    if (listOfTrNode.Count > 0)
                    {
                        TreeNode trtoAdd = new TreeNode(strEditNodeName);
                        trtoAdd.StateImageIndex = 0;
                        trtoAdd.ImageIndex = 2;
                        trtoAdd.SelectedImageIndex =2;
                        FolderIdGetSet folderIds = new FolderIdGetSet();
                        folderIds.Name = strEditNodeName;
                        folderIds.Id = "";
                        folderIds.Path = path;
                        folderIds.StoreId = "";
                        folderIds.Type = "EMLX Folder";
                        folderIds.RootID = pathRoot;
                        trtoAdd.Tag = folderIds;
                        trtoAdd.ContextMenuStrip = cmsRemove;
                        trtoAdd.ToolTipText = "(EMLX Folder) " + path;
                        trtoAdd.Nodes.AddRange(listOfTrNode.ToArray());
                        if (buttonSelectAll.ImageIndex == 2)
                        {
                            trtoAdd.StateImageIndex = 1;
                            trtoAdd.Checked = true;
                        }
                        else
                        {
                            trtoAdd.StateImageIndex = 0;
                            trtoAdd.Checked = false;
                        }
                        treeView1.Invoke(new Action(() =>
                        {
                            this.treeView1.Nodes.Add(trtoAdd);
                        }));
                    }
                    else
                    {
                        // Fallback check on the folder itself, reached only with an empty child
                        // list.
                        DirectoryInfo directoryInfo = new DirectoryInfo(path);
                        int emlxFilesCount = directoryInfo.GetFiles("*.emlx").Length;
                        if (emlxFilesCount > 0)
                        {
                            if (emlxFilesCount > 0)
                            {
                                TreeNode trtoAdd = new TreeNode(strEditNodeName);
                                trtoAdd.StateImageIndex = 0;
                                trtoAdd.ImageIndex = 2;
                                trtoAdd.SelectedImageIndex =2;
                                FolderIdGetSet folderIds = new FolderIdGetSet();
                                folderIds.Name = strEditNodeName;
                                folderIds.Id = "";
                                folderIds.Path = path;
                                folderIds.StoreId = "";
                                folderIds.Type = "EMLX Folder";
                                folderIds.RootID = pathRoot;
                                trtoAdd.Tag = folderIds;
                                trtoAdd.ContextMenuStrip = cmsRemove;
                                trtoAdd.ToolTipText = "(EMLX Folder) " + path;
                                // In this branch the state is only changed when the button shows
                                // image 2. Otherwise the node keeps StateImageIndex 0, set above,
                                // and the TreeNode default of Checked false.
                                if (buttonSelectAll.ImageIndex == 2)
                                {
                                    if (buttonSelectAll.ImageIndex == 2)
                                    {
                                        trtoAdd.StateImageIndex = 1;
                                        trtoAdd.Checked = true;
                                    }
                                    else
                                    {
                                        trtoAdd.StateImageIndex = 0;
                                        trtoAdd.Checked = false;
                                    }
                                }
                                treeView1.Invoke(new Action(() =>
                                {
                                    this.treeView1.Nodes.Add(trtoAdd);
                                }));
                            }
                        }
                        else
                        {
                            TopMostMessageBox.Show("There is no EMLX's available in specified Folder.", "Kernel EML Viewer",
                                   MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
                else if (type == "MSG Folder")
                {
                    // The MSG branch counts *.msg files in its fallback, and its nodes use image
                    // index 3.
                    List<TreeNode> listOfTrNode = funToCollectNode(pathRoot, path, type);
                    string[] strFolderName = path.Split(new[] { "\\", "/" }, StringSplitOptions.None);
                    string strRefinedName = strFolderName[strFolderName.Length - 1];
                    string strEditNodeName = funToEditNodeName(strRefinedName, path);
                    // Children were collected, so the node is added with them and no file count is
                    // taken.
                    if (listOfTrNode.Count > 0)
                    {
                        TreeNode trtoAdd = new TreeNode(strEditNodeName);
                        trtoAdd.StateImageIndex = 0;
                        trtoAdd.ImageIndex = 3;
                        trtoAdd.SelectedImageIndex =3;
                        FolderIdGetSet folderIds = new FolderIdGetSet();
                        folderIds.Name = strEditNodeName;
                        folderIds.Id = "";
                        folderIds.Path = path;
                        folderIds.StoreId = "";
                        folderIds.Type = "MSG Folder";
                        folderIds.RootID = pathRoot;
                        trtoAdd.Tag = folderIds;
                        trtoAdd.ContextMenuStrip = cmsRemove;
                        trtoAdd.ToolTipText = "(MSG Folder) " + path;
                        trtoAdd.Nodes.AddRange(listOfTrNode.ToArray());
                        if (buttonSelectAll.ImageIndex == 2)
                        {
                            trtoAdd.StateImageIndex = 1;
                            trtoAdd.Checked = true;
                        }
                        else
                        {
                            trtoAdd.StateImageIndex = 0;
                            trtoAdd.Checked = false;
                        }
                        treeView1.Invoke(new Action(() =>
                        {
                            this.treeView1.Nodes.Add(trtoAdd);
                        }));
                    }
                    else
                    {
                        DirectoryInfo directoryInfo = new DirectoryInfo(path);
                        // The count holds .msg files, even though the variable is named
                        // emlxFilesCount.
                        int emlxFilesCount = directoryInfo.GetFiles("*.msg").Length;
                        if (emlxFilesCount > 0)
                        {
                            if (emlxFilesCount > 0)
                            {
                                TreeNode trtoAdd = new TreeNode(strEditNodeName);
                                trtoAdd.StateImageIndex = 0;
                                trtoAdd.ImageIndex = 3;
                                trtoAdd.SelectedImageIndex =3;
                                FolderIdGetSet folderIds = new FolderIdGetSet();
                                folderIds.Name = strEditNodeName;
                                folderIds.Id = "";
                                folderIds.Path = path;
                                folderIds.StoreId = "";
                                folderIds.Type = "MSG Folder";
                                folderIds.RootID = pathRoot;
                                trtoAdd.Tag = folderIds;
                                trtoAdd.ContextMenuStrip = cmsRemove;
                                trtoAdd.ToolTipText = "(MSG Folder) " + path;
                                if (buttonSelectAll.ImageIndex == 2)
                                {
                                    trtoAdd.StateImageIndex = 1;
                                    trtoAdd.Checked = true;
                                }
                                else
                                {
                                    trtoAdd.StateImageIndex = 0;
                                    trtoAdd.Checked = false;
                                }
                                treeView1.Invoke(new Action(() =>
                                {
                                    this.treeView1.Nodes.Add(trtoAdd);
                                }));
                            }
                        }
                        else
                        {
                            // No collected children and no .msg files directly in the folder, so
                            // nothing is added.
                            TopMostMessageBox.Show("There is no MSG's available in specified Folder.", "Kernel EML Viewer",
                                   MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches any failure from collecting, reading the directory or adding the node. A
                // node already added by Invoke before a later failure stays in the tree.
                TopMostMessageBox.Show("Unable to add the specified Folder. " + ex.Message, "Kernel EML Viewer",
                                       MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
          
        }

        /// <summary>
        /// Adds an MBOX folder as a root node. Here the collector returns a single ready-made node
        /// rather than a list, and a null result means there is nothing to add.
        /// </summary>
        public void funToAddNodeFilledMBOX(String pathRoot, string path)
        {

            TreeNode trSub;
            try
            {
                // funToCollectNodeMBOX builds the whole subtree, including its Tag. This method
                // only adjusts the check state, text and type of the returned node.
                trSub = funToCollectNodeMBOX(pathRoot, path);
                if (trSub != null)
                {
                    // Uses the same select-all rule as the other method: image index 2 means
                    // checked with state image 1, otherwise unchecked with state image 0. Only the
                    // root node's state is set here.
                    if (buttonSelectAll.ImageIndex == 2)
                    {
                        trSub.StateImageIndex = 1;
                        trSub.Checked = true;
                    }
                    else
                    {
                        trSub.StateImageIndex = 0;
                        trSub.Checked = false;
                    }
                   

                    // The collector's text is trimmed and then renamed with the folder path, the
                    // same way the other folder types are named.
                    trSub.Text = funToEditNodeName(trSub.Text.Trim(),path);
                    // Assumes the collector put a FolderIdGetSet in Tag. Another type throws
                    // InvalidCastException, and a null Tag throws when Type is set. Both are
                    // caught below, and no node is added.
                    FolderIdGetSet folderIds = (FolderIdGetSet)trSub.Tag;
                    // Replaces whatever type the collector set, so the top node of an MBOX tree is
                    // marked "MBOX Root Folder".
                    folderIds.Type = "MBOX Root Folder";
                    trSub.Tag = folderIds;
                    // The add runs on treeView1's own thread, in the same way as in
                    // funToAddNodeFilled.
                    treeView1.Invoke(new Action(() =>
                    {
                        this.treeView1.Nodes.Add(trSub);
                    }));
                }
                else
                {
                    // Shown when the collector returns null. The tree is left unchanged.
                    TopMostMessageBox.Show("There is no MBOX File's available in specified Folder.", "Kernel EML Viewer",
                                MessageBoxButtons.OK, MessageBoxIcon.Information);

                }

            }
            catch (Exception ex)
            {
                // Reports any exception from collecting, casting the tag or adding the node, and
                // returns without adding anything further.
                TopMostMessageBox.Show("Unable to add the specified MBOX Folder. " + ex.Message, "Kernel EML Viewer",
                                       MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
           
        }


    }
}
