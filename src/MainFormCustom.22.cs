using System;
using System.Windows.Forms;
using Redemption;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        /// <summary>
        /// logs on to the chosen profile and adds one root node per store with its first level of folders
        /// </summary>
        public void ConfRedemption()
        {
            try
            {
                if (m_NS == null)
                    m_NS = new RDOSession();
                if (m_NS.LoggedOn)
                    m_NS.Logoff();

                m_NS.Logon(m_ChoosedProfile);
                for (int Count = 1; Count <= m_NS.Stores.Count; Count++)
                {
                    try
                    {
                        RDOStore store = m_NS.Stores[Count];
                        RDOFolder root = store.RootFolder;
                        TreeNode tnStore = new TreeNode(store.Name.Trim());

                        int img = funToReturnImageType(root, "Outlook");

                        tnStore.ImageIndex = img;
                        tnStore.SelectedImageIndex = img;

                        FolderIdGetSet ffgStore = new FolderIdGetSet();
                        ffgStore.Name = store.Name;
                        ffgStore.Id = root.EntryID;
                        ffgStore.Path = store.Name;
                        ffgStore.StoreId = root.StoreID;
                        ffgStore.Type = "Outlook";
                        ffgStore.RootID = root.StoreID;
                        tnStore.Tag = ffgStore;
                        tnStore.ContextMenuStrip = cmsRemove;
                        tnStore.StateImageIndex = buttonSelectAll.ImageIndex == 2 ? 1 : 0;
                        tnStore.Checked = buttonSelectAll.ImageIndex == 2;
                        tnStore.Nodes.AddRange(funToReturnOutlookNodes(root, ffgStore.RootID));

                        treeView1.Invoke(new Action(() =>
                        {
                            treeView1.Nodes.Add(tnStore);
                        }));
                    }
                    catch (Exception Ex)
                    {
                        try
                        {
                            WriteLog(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + Ex.StackTrace + "\n______________________________________\n\n\n");
                        }
                        catch (Exception ex) { }
                    }
                }
                m_NS.Logoff();
            }
            catch (Exception Ex)
            {
                if (m_NS != null && m_NS.LoggedOn)
                    m_NS.Logoff();
                try
                {
                    WriteLog(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + Ex.StackTrace + "\n______________________________________\n\n\n");
                }
                catch (Exception ex) { }
                TopMostMessageBox.Show(Ex.Message, "EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// adds the sub-folders of an Outlook folder node (the session is logged on)
        /// </summary>
        public void toAddSubFolder(TreeNode tNode)
        {
            try
            {
                if (tNode.FirstNode != null)
                    return;
                FolderIdGetSet ffgFld = (FolderIdGetSet)tNode.Tag;
                TreeNode[] trGroup = funToReturnOutlookNodes(m_NS.GetStoreFromID(ffgFld.StoreId).GetFolderFromID(ffgFld.Id), ffgFld.RootID);
                treeView1.Invoke(new Action(() =>
                {
                    tNode.Nodes.AddRange(trGroup);
                }));
            }
            catch (Exception Ex)
            {
                try
                {
                    WriteLog(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + Ex.StackTrace + "\n______________________________________\n\n\n");
                }
                catch (Exception ex) { }
            }
        }

        TreeNode[] funToReturnOutlookNodes(RDOFolder folder, string rootID)
        {
            RDOFolders fldChildcount = folder.Folders;
            TreeNode[] ArrTvGroup = new TreeNode[fldChildcount.Count];
            for (int Count = 1; Count <= fldChildcount.Count; Count++)
            {
                try
                {
                    RDOFolder fldChild = fldChildcount[Count];
                    TreeNode tnSub2 = new TreeNode(fldChild.Name.Trim());

                    int img = funToReturnImageType(fldChild, "Outlook");

                    tnSub2.ImageIndex = img;
                    tnSub2.SelectedImageIndex = img;

                    FolderIdGetSet ffgFldInGrp = new FolderIdGetSet();
                    ffgFldInGrp.Name = fldChild.Name;
                    ffgFldInGrp.Id = fldChild.EntryID;
                    ffgFldInGrp.Path = fldChild.Name;
                    ffgFldInGrp.StoreId = fldChild.StoreID;
                    ffgFldInGrp.Type = "Outlook";
                    ffgFldInGrp.RootID = rootID;
                    tnSub2.Tag = ffgFldInGrp;
                    tnSub2.StateImageIndex = buttonSelectAll.ImageIndex == 2 ? 1 : 0;
                    tnSub2.Checked = buttonSelectAll.ImageIndex == 2;
                    ArrTvGroup[Count - 1] = tnSub2;
                }
                catch (Exception Ex)
                {
                    try
                    {
                        WriteLog(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + Ex.StackTrace + "\n______________________________________\n\n\n");
                    }
                    catch (Exception ex) { }
                }
            }
            return toReturnFilledNode(ArrTvGroup);
        }

        /// <summary>
        /// returns the nodes without the empty slots left by folders that could not be read
        /// </summary>
        public TreeNode[] toReturnFilledNode(TreeNode[] ArrTvGroup)
        {
            return Array.FindAll(ArrTvGroup, tn => tn != null);
        }
    }
}
