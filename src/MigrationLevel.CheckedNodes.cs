/*
 * Converts byte arrays to text and collects the tree nodes chosen for migration. The tree walk
 * reads each node's StateImageIndex as a check state (per the inline comments, 1 is full and 2 is
 * partial) and casts its Tag to FolderIdGetSet, whose Type decides whether to descend. Matching
 * nodes are appended to the caller's list in depth-first order.
 */
using Aspose.Cells;
using Aspose.Email.Mapi;
using Aspose.Words;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace BelsaNor
{
    public partial class MigrationLevel : Form
    {

        #region Core
        /// <summary>
        /// StreamReader picks the encoding from a byte-order mark when one is present and otherwise
        /// decodes as UTF-8.
        /// </summary>
        static string BytesToStringConverted(byte[] bytes)
        {
            using (var stream = new MemoryStream(bytes))
            {
                using (var streamReader = new StreamReader(stream))
                {
                    return streamReader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Maps each byte to the char with the same code, so 0xE9 becomes 'é' instead of being
        /// UTF-8 decoded. An empty array returns an empty string.
        /// </summary>
        string ToStringa(byte[] bytes)
        {
            string ret_val = string.Empty;
            foreach (byte var in bytes)
                ret_val = ret_val + ((char)var).ToString();
            return ret_val;
        }

        #region Loaders +helpers

        void FindCheckedNodesOthers(List<TreeNode> checked_nodes, TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)

            {
                if (node.StateImageIndex == 1 || node.StateImageIndex == 2)
                {

                    if (node.StateImageIndex == 1) //full select
                    {
                        // A fully selected node that is not an MBOX File is added, but its
                        // children are walked only when its Type is MBOX Folder.
                        FolderIdGetSet folidgit = (FolderIdGetSet)node.Tag;
                        if (folidgit.Type != "MBOX File")
                        {
                            checked_nodes.Add(node);
                            if (folidgit.Type == "MBOX Folder")
                                if (node.Nodes.Count > 0)
                                {
                                    FindCheckedNodesOthers(checked_nodes, node.Nodes);
                                }
                        }
                        else
                        {
                            // MBOX File nodes are added as leaves, and their children are never
                            // visited.
                            checked_nodes.Add(node);
                        }
                    }
                    else //2 i.e partial select
                    {
                        // A partially selected node is added and its children are always walked,
                        // because only some of its descendants are selected.
                        if (((FolderIdGetSet)node.Tag).Type != "MBOX File")
                        {
                            checked_nodes.Add(node);
                            if (node.Nodes.Count > 0)
                            {
                                FindCheckedNodesOthers(checked_nodes, node.Nodes);
                            }
                        }
                        else
                        {
                            //%MBOX FILE%
                            checked_nodes.Add(node);
                        }
                    }
                }
                else //state==0
                {
                    // An unchecked node is not added, but its subtree is still searched, since a
                    // descendant can be checked.
                    if (node.Nodes.Count > 0)
                    {
                        FindCheckedNodesOthers(checked_nodes, node.Nodes);
                    }
                }
            }
        }
        #endregion
    }

    #endregion Core
}
