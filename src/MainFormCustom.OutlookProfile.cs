/*
 * Builds the Outlook part of the folder tree through a Redemption session. ConfRedemption logs on
 * to m_ChoosedProfile and adds one root node per store, already holding that store's first level
 * of folders. toAddSubFolder later fills in a node's children from the ids kept in its Tag. Both
 * rely on funToReturnOutlookNodes, which turns a folder's child folders into nodes made by
 * funToNewOutlookNode and drops any that failed. Tree changes go through treeView1.Invoke, and a
 * failing store or folder is logged and skipped without stopping the rest.
 */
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
                // The session is created only once and kept in m_NS for later calls; any earlier
                // logon is closed first so the chosen profile is the one opened.
                if (m_NS == null)
                    m_NS = new RDOSession();
                if (m_NS.LoggedOn)
                    m_NS.Logoff();

                m_NS.Logon(m_ChoosedProfile);
                // Redemption collections are 1-based, so the loop runs from 1 up to and including
                // Count.
                for (int Count = 1; Count <= m_NS.Stores.Count; Count++)
                {
                    try
                    {
                        RDOStore store = m_NS.Stores[Count];
                        RDOFolder root = store.RootFolder;
                        TreeNode tnStore = funToNewOutlookNode(store.Name, root, root.StoreID);
                        // Store nodes get the cmsRemove menu, replacing the null menu that
                        // funToNewOutlookNode gives every folder node.
                        tnStore.ContextMenuStrip = cmsRemove;
                        tnStore.Nodes.AddRange(funToReturnOutlookNodes(root, root.StoreID));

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
                // A failure can happen before or after logon, so the session is logged off only if
                // it is still logged on; the error is then both logged and shown.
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
                // A node that already has children is left alone, so expanding it twice adds
                // nothing twice; a folder with no sub-folders stays childless and is read again on
                // each call.
                if (tNode.FirstNode != null)
                    return;
                FolderIdGetSet ffgFld = (FolderIdGetSet)tNode.Tag;
                // The store and folder are found again from the ids stored in the node's Tag, and
                // RootID is passed down unchanged so every descendant keeps its store's root id.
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
            // The array is sized to the child count up front; a child that throws leaves its slot
            // null, and the nulls are removed at the end. Example: three children where the second
            // fails give [a, null, c], returned as [a, c].
            TreeNode[] ArrTvGroup = new TreeNode[fldChildcount.Count];
            for (int Count = 1; Count <= fldChildcount.Count; Count++)
            {
                try
                {
                    RDOFolder fldChild = fldChildcount[Count];
                    // Index Count goes to slot Count - 1 because the folder collection is 1-based
                    // and the array is 0-based.
                    ArrTvGroup[Count - 1] = funToNewOutlookNode(fldChild.Name, fldChild, rootID);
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

        // An Outlook folder node, named name, through the shared node builder (no context menu, the folder's own store id).
        TreeNode funToNewOutlookNode(string name, RDOFolder folder, string rootID)
        {
            // The node text is trimmed, while the untrimmed name is passed on as well and also
            // stored in the tag's Name below.
            TreeNode tn = funToNewNode(name.Trim(), "Outlook", name, folder.EntryID, rootID, funToReturnImageType(folder, "Outlook"));
            tn.ContextMenuStrip = null;
            // The Tag set by funToNewNode is a FolderIdGetSet changed in place, so the node
            // carries the name and store id that toAddSubFolder later reads back.
            FolderIdGetSet fgs = (FolderIdGetSet)tn.Tag;
            fgs.Name = name;
            fgs.StoreId = folder.StoreID;
            return tn;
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
