/*
 * Walks the folders the user ticked in the source tree, pulls e-mail addresses out of every item,
 * and sorts them into category buckets that are saved as text or CSV. ExtractEmails clears the
 * buckets, then gathers the nodes to handle under each root. A node in state image 1 goes whole to
 * a recursive per-format routine. Any other node has only its own items read inline, by a branch
 * chosen on the Type string in its FolderIdGetSet tag, and each item is dispatched on its message
 * class, gated by the contact, task, calendar and journal flags, and fed to add_address_to_list.
 * When ExtractEmailAddresses.m_BoolFilePerFolder is set, buckets are cleared and saved per folder;
 * otherwise they build up over the whole run. Progress goes to the form through Control.Invoke,
 * the m_bool flag stops the run at node, chunk and item level, free or expired copies read at most
 * 25 items per folder (10 for OLM), and licensed copies record in the registry, encrypted, the
 * root ids of the stores they read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Resources;
using System.Reflection;
using System.Windows.Forms;
using System.Diagnostics;
using System.Net.Mail;
using Microsoft.Win32;
using System.Security.Principal;
using Redemption;
using System.Globalization;
using Aspose.Email.Storage.Pst;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Words;
using Aspose.Email.Storage.Olm;

namespace BelsaNor
{
    public partial class MigrationLevel : Form
    {
        /// <summary>
        /// Runs the whole extraction in one pass over MainFormCustom.m_ListRoot. Every control is
        /// updated through Invoke, so the method is built to run off the UI thread, and each Invoke
        /// blocks until the form has applied the change. Per-item and per-field failures are logged
        /// through WriteLog and skipped. Anything that escapes the inner handlers lands in the
        /// catch at the end of the method.
        /// </summary>
        public void ExtractEmails()
        {
            // The PersonalStorage opened by the inline OST/PST branch. It is disposed and nulled
            // once a folder has been read, nulled again if that branch fails, and nulled once more
            // after all nodes are done.
            PersonalStorage objPST = null;
            try
            {
                // All ten buckets and the counter start empty on every run. When
                // m_BoolFilePerFolder is off, this is the only clearing, so addresses from every
                // ticked node pile up into one result.
                EAJournal.Clear();
                EABCC.Clear();
                EACalendar.Clear();
                EACC.Clear();
                EATask.Clear();
                EAContact.Clear();
                EATo.Clear();
                EAFrom.Clear();
                EAMH.Clear();
                EAMB.Clear();
                emailAddressesCounter.Clear();
                // Only the minimum is set here. Maximum and Value are reset for each node further
                // down, before that node's item count is known.
                progressBar1.Invoke(new MethodInvoker(() =>
                {
                    progressBar1.Minimum = 0;
                }));
                // m_bool is the abort flag. It is read at root-node, collected-node, chunk and
                // item level, and after the loops it decides whether the status reads aborted or
                // completed. Resetting it here keeps an abort from an earlier run from stopping
                // this one at once.
                m_bool = false;
                // Each entry of m_ListRoot is a top-level tree node whose Tag holds a
                // FolderIdGetSet describing the store or folder behind it.
                foreach (TreeNode tr in MainFormCustom.m_ListRoot)
                {
                    // An abort seen while still inside a root's nodes ends that inner loop first.
                    // This check then stops the remaining roots from starting.
                    if (m_bool)
                        break;
                    // The FolderIdGetSet carries Type, which chooses the branch, plus Id, Path,
                    // RootID and StoreId, which locate the folder inside its store.
                    FolderIdGetSet objID = (FolderIdGetSet)tr.Tag;

                    // Only a licensed copy, one that is neither free nor expired, records which
                    // stores it has read. Trial runs never touch the registry here.
                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                    {
                        // At root level only live-profile and OST/PST roots are recorded. MBOX
                        // files are recorded later, in their own branches.
                        if (objID.Type.Equals("Outlook") || objID.Type.Equals("OST/PST"))
                        {
                            // m_UsedFiles is shared through CForLaunchUp. The Contains check
                            // writes the registry only the first time a given RootID is met in the
                            // process, so a store reached again through its child nodes causes no
                            // second write.
                            if (!CForLaunchUp.m_UsedFiles.Contains(objID.RootID))
                            {
                                // Opened writable, since SetValue follows. The path is used
                                // exactly as written.
                                RegistryKey rkLm = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                // When the key is missing under the plain SOFTWARE path, the
                                // WOW6432Node path is tried. That is where a 32-bit view of HKLM
                                // keeps its entries on 64-bit Windows.
                                if (rkLm == null)
                                {
                                    rkLm = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                }
                                // The same value is also kept under the current user's hive, in a
                                // separate key, so both copies are written together below.
                                RegistryKey rkCu = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                                // The new id is added before the list is serialised, so the value
                                // written below always holds the full set, including this store.
                                CForLaunchUp.m_UsedFiles.Add(objID.RootID);
                                // ent gathers the encrypted entries. Each entry goes through
                                // AesOperation.Encrypt with the key and IV from funToAESKEY and
                                // funToIV.
                                string ent = "";
                                foreach (var item in CForLaunchUp.m_UsedFiles)
                                {
                                    string entt = item;
                                    entt = AesOperation.Encrypt(entt, funToIV(), funToAESKEY());
                                    // The first entry goes in bare and each later one after an
                                    // underscore. With m_UsedFiles holding A then B, ent ends as
                                    // Enc(A) + "_" + Enc(B).
                                    if (ent == "")
                                    {
                                        ent = entt;
                                    }
                                    else
                                    {
                                        ent = ent + "_" + entt;
                                    }
                                }
                                // The joined string is then encrypted as a whole, so the stored
                                // value is Enc(Enc(A) + "_" + Enc(B)) for the example above.
                                ent = AesOperation.Encrypt(ent, funToIV(), funToAESKEY());
                                // Both hives get the same full value, and each write replaces the
                                // earlier one rather than appending to it.
                                rkLm.SetValue("v11", ent);
                                rkCu.SetValue("v11", ent);
                            }
                        }
                    }

                    // treelist holds the nodes processed for this root, in the order they were
                    // added: the root first when it is included, then whatever
                    // FindCheckedNodesOthers appends from its children.
                    List<TreeNode> treelist = new List<TreeNode>();
                    // The state image index is the tree's check state. Index 1 and index 2 both
                    // include the root itself. Any other index leaves the root out, and only its
                    // children are searched.
                    if (tr.StateImageIndex == 1 || tr.StateImageIndex == 2)
                    {
                        // With index 1, the root is handed on whole. Its children are still
                        // searched only for MBOX roots, whose child nodes are handled separately
                        // in this method.
                        if (tr.StateImageIndex == 1)
                        {
                            treelist.Add(tr);
                            FolderIdGetSet rootFolderObj = (FolderIdGetSet)tr.Tag;
                            if ((rootFolderObj.Type == "MBOX Root Folder" || rootFolderObj.Type == "MBOX Root Folder File") && tr.Nodes.Count > 0)
                            {
                                // For an MBOX root the children are appended too, so each child
                                // folder is visited as its own node after the root.
                                FindCheckedNodesOthers(treelist, tr.Nodes);
                            }
                        }
                        else
                        {
                            // With index 2, the root goes in and its children are searched as
                            // well. Each collected child then takes its own branch below.
                            treelist.Add(tr);
                            FindCheckedNodesOthers(treelist, tr.Nodes);
                        }
                    }
                    else
                    {
                        // The root is left out here, yet ticked nodes below it can still be found
                        // and processed.
                        FindCheckedNodesOthers(treelist, tr.Nodes);
                    }
                    // Every collected node is handled on its own: first the optional bucket reset,
                    // then progress reset, then registry recording and extraction.
                    foreach (var tr2 in treelist)
                    {
                        // In per-folder mode every node starts with empty buckets, so the file
                        // written at the end of its branch holds only that folder's addresses.
                        if (ExtractEmailAddresses.m_BoolFilePerFolder)
                        {
                            EABCC.Clear();
                            EACalendar.Clear();
                            EACC.Clear();
                            EATask.Clear();
                            EAContact.Clear();
                            EATo.Clear();
                            EAFrom.Clear();
                            EAMH.Clear();
                            EAMB.Clear();
                            EAJournal.Clear();
                            emailAddressesCounter.Clear();
                        }

                        // Checked after the reset, so an abort stops before any progress or label
                        // change for the next node.
                        if (m_bool)
                            break;

                        // The label shows the node's tree path. The tooltip carries the same text,
                        // so a path cut off by the label width can still be read in full.
                        labelMigratingFolder.Invoke(new MethodInvoker(() =>
                        {
                            labelMigratingFolder.Text = tr2.FullPath;
                        }));

                        labelMigratingFolder.Invoke(new MethodInvoker(() =>
                        {
                            toolTip1.SetToolTip(labelMigratingFolder, tr2.FullPath);
                        }));

                        // Value is set to 0 before Maximum is set to 0, because a ProgressBar
                        // rejects a Maximum below its current Value.
                        progressBar1.Invoke(new MethodInvoker(() =>
                        {
                            progressBar1.Value = 0;
                        }));

                        // iProcessing is reset for every node.
                        iProcessing = 0;

                        progressBar1.Invoke(new MethodInvoker(() =>
                        {
                            // Maximum stays 0 until the chosen branch knows its item count. A node
                            // whose branch never sets it ends the run with a zero maximum, which
                            // the status code at the end handles.
                            progressBar1.Maximum = 0;
                        }));
                        // objGS is the collected node's own tag. It can differ from the root's tag
                        // read above, because child nodes carry their own Type, Id and Path.
                        var objGS = (FolderIdGetSet)tr2.Tag;

                        // The same recording as at root level, run again for each collected node.
                        // A node of a store already recorded adds nothing, because of the Contains
                        // check.
                        if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                        {
                            if (objGS.Type.Equals("Outlook") || objGS.Type.Equals("OST/PST"))
                            {
                                if (!CForLaunchUp.m_UsedFiles.Contains(objGS.RootID))
                                {
                                    RegistryKey rkLm = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                    if (rkLm == null)
                                    {
                                        rkLm = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                    }
                                    RegistryKey rkCu = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);

                                    CForLaunchUp.m_UsedFiles.Add(objGS.RootID);
                                    string ent = "";
                                    foreach (var item in CForLaunchUp.m_UsedFiles)
                                    {
                                        string entt = item;
                                        entt = AesOperation.Encrypt(entt, funToIV(), funToAESKEY());
                                        if (ent == "")
                                        {
                                            ent = entt;
                                        }
                                        else
                                        {
                                            ent = ent + "_" + entt;
                                        }
                                    }
                                    ent = AesOperation.Encrypt(ent, funToIV(), funToAESKEY());

                                    rkLm.SetValue("v11", ent);
                                    rkCu.SetValue("v11", ent);
                                }
                            }
                        }

                        // State image 1 means the node is taken whole. Each type is handed to an
                        // Add routine that receives the node, or its path, and walks that subtree
                        // on its own. The inline extraction below is used only for nodes in any
                        // other state.
                        if (tr2.StateImageIndex == 1)
                        {
                            if (objGS.Type.Equals("OST/PST"))
                            {
                                // PST and OST stores are opened by path and located by folder Id
                                // inside ExtractRecursivePSTAdd.
                                ExtractRecursivePSTAdd(tr2, objGS.Id, objGS.Path);
                            }
                            else if (objGS.Type.Equals("EML Folder"))
                            {
                                // A folder of loose .eml files is given by its disk path.
                                // Recursion into subfolders is left to the called routine.
                                ExportRecursiveEMLFolderAdd(tr2, objGS.Path);
                            }
                            else if (objGS.Type == "MBOX Root Folder" || objGS.Type == "MBOX Folder")
                            {
                                // Builds the output folder for an MBOX node from
                                // MainFormCustom.m_MainPath plus the tree path, with colons taken
                                // out of the tree path. An empty segment at the start sets strPath
                                // to a single backslash, which keeps a UNC prefix; a later one, as
                                // after a main path that ends in a separator, is dropped. With
                                // \\srv\share as the main path and Box\Inbox as the tree path, the
                                // segments are "", "", "srv", "share", "Box", "Inbox", and the
                                // result is \\srv\share\Box\Inbox.
                                string strPath = "";
                                string[] strarraypath = (MainFormCustom.m_MainPath + "\\" + tr2.FullPath.Replace(":", "")).Split('\\');
                                foreach (var strdata in strarraypath)
                                {
                                    if (strdata == "")
                                    {
                                        if (strPath == "" || strPath == "\\")
                                            strPath = "\\";
                                    }
                                    else if (strPath == "")
                                    {
                                        // The first non-empty segment is taken bare, so a drive
                                        // path such as D:\Out starts as D: and then grows to
                                        // D:\Out.
                                        strPath = strdata.Trim();
                                    }
                                    else
                                    {
                                        // Each segment is trimmed before joining, so "Inbox " in
                                        // the tree path becomes "Inbox" in the output folder.
                                        strPath = strPath + "\\" + strdata.Trim();
                                    }
                                }
                                // The joined path goes through funToMakeDirAcceptable before it is
                                // used as an output location.
                                strPath = funToMakeDirAcceptable(strPath);
                                // This MBOX overload takes the prepared output path and the source
                                // path, not the tree node.
                                ExportMBOXFolderAdd(strPath, objGS.Path);
                            }
                            else if (objGS.Type.Equals("EMLX Folder"))
                            {
                                // .emlx folders follow the same pattern as .eml folders, with
                                // their own recursive routine.
                                ExportRecursiveEMLXFolderAdd(tr2, objGS.Path);
                            }
                            else if (objGS.Type.Equals("MSG Folder"))
                            {
                                // Folders of .msg files are walked by ExportRecursiveMSGFolderAdd
                                // from the node's disk path.
                                ExportRecursiveMSGFolderAdd(tr2, objGS.Path);
                            }
                            else if (objGS.Type.Equals("OLM"))
                            {
                                // OLM archives are located by node Id and file path, in the same
                                // way as PST.
                                ExportRecursiveOLMAdd(tr2, objGS.RootID + objGS.Id + "\\", objGS.Path);
                            }
                            else if (objGS.Type.Equals("MBOX File"))
                            {
                                // A single MBOX file is recorded in the registry under the same
                                // licence rules as PST and live-profile stores. The recording here
                                // is the same list, double encrypted and written to both hives.
                                if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && objGS.Type.Equals("MBOX File"))
                                {
                                    // RootID is the dedupe key here as well, so ticking two nodes
                                    // from the same MBOX file writes the value only once.
                                    if (!CForLaunchUp.m_UsedFiles.Contains(objGS.RootID))
                                    {
                                        RegistryKey rkLm = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                        if (rkLm == null)
                                        {
                                            rkLm = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                        }
                                        RegistryKey rkCu = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);

                                        CForLaunchUp.m_UsedFiles.Add(objGS.RootID);
                                        string ent = "";
                                        foreach (var item in CForLaunchUp.m_UsedFiles)
                                        {
                                            string entt = item;
                                            entt = AesOperation.Encrypt(entt, funToIV(), funToAESKEY());
                                            if (ent == "")
                                            {
                                                ent = entt;
                                            }
                                            else
                                            {
                                                ent = ent + "_" + entt;
                                            }
                                        }
                                        ent = AesOperation.Encrypt(ent, funToIV(), funToAESKEY());

                                        rkLm.SetValue("v11", ent);
                                        rkCu.SetValue("v11", ent);
                                    }
                                }
                                // A single MBOX file uses the overload that takes the tree node
                                // and Id, unlike MBOX folders, which get a prepared output path.
                                ExportMBOXFolderAdd(tr2, objGS.Id, objGS.Path);
                            }
                            else if (objGS.Type.Equals("Outlook"))
                            {
                                // The live-profile store is located by StoreId as well as folder
                                // Id, because an Outlook profile can hold more than one store.
                                ExtractRecursiveOutlookAdd(tr2, objGS.Id, objGS.StoreId);
                            }
                            else if (objGS.Type.Equals("EML File"))
                            {
                                // Loose single files take a search-style routine keyed on the node
                                // alone, with no Id or path.
                                ExportSearchEMLFolderAdd(tr2);
                            }
                            else if (objGS.Type.Equals("EMLX File"))
                            {
                                ExportSearchEMLXFolderAdd(tr2);
                            }
                            else if (objGS.Type.Equals("MSG File"))
                            {
                                ExportSearchMSGFolderAdd(tr2);
                            }
                        }
                        else
                        {
                            // The parent decides the branch below. A top-level node, whose Parent
                            // is null, supports only the folder types handled in the final else.
                            var parentNode = tr2.Parent;

                            // This build has no special case for empty segments. They are joined
                            // like any other, and while strPath is still empty they leave it
                            // empty. With D:\Out and Box: Inbox, the segments are D:, Out, Box
                            // Inbox, giving D:\Out\Box  Inbox, the double space coming from the
                            // removed colon.
                            string strPath = "";
                            string[] strarraypath = (MainFormCustom.m_MainPath + "\\" + tr2.FullPath.Replace(":", "")).Split('\\');
                            foreach (var strdata in strarraypath)
                            {
                                if (strPath.Equals(""))
                                {
                                    strPath = strdata.Trim();
                                }
                                else
                                {
                                    strPath = strPath + "\\" + strdata.Trim();
                                }
                            }
                            strPath = funToMakeDirAcceptable(strPath);

                            // Child nodes are read inline: each branch opens its source, counts
                            // items, optionally creates the per-folder output, loops over the
                            // items and then saves.
                            if (parentNode != null)
                            {
                                // fname receives whatever strToCreateDirectory returns and is
                                // later passed to the save call. It stays empty when per-folder
                                // mode is off, and in that case no save happens in the branch.
                                string fname = "";

                                if (objGS.Type.Equals("OST/PST"))
                                {
                                    try
                                    {
                                        // The store is opened from its file path for this one
                                        // folder and disposed once the folder has been read.
                                        objPST = PersonalStorage.FromFile(objGS.Path);
                                        PersonalStorage objPST1 = objPST;

                                        Aspose.Email.Storage.Pst.FolderInfo objFI = null;
                                        // The folder is looked up by the Id stored in the tag. The
                                        // Boolean return of TryToGetFolderById is ignored, and
                                        // objFI is used directly.
                                        objPST1.TryToGetFolderById(objGS.Id, out objFI);
                                        Aspose.Email.Storage.Pst.MessageInfoCollection objMIC = null;
                                        // An empty folder leaves objMIC null, which gives a total
                                        // of 0 below.
                                        if (objFI.ContentCount > 0)
                                        {
                                            // Free and expired copies read only the first 25
                                            // entries of a folder. A licensed copy, or any folder
                                            // of 25 or fewer, gets the whole list: with 40 items a
                                            // trial run reads 25 and a licensed run reads 40.
                                            if (objFI.ContentCount > 25)
                                            {
                                                if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                                {
                                                    objMIC = objFI.GetContents(0, 25);
                                                }
                                                else
                                                {
                                                    objMIC = objFI.GetContents();
                                                }
                                            }
                                            else
                                            {
                                                objMIC = objFI.GetContents();
                                            }
                                        }

                                        // iTotal sets both the progress maximum and the loop
                                        // bound, so after the trial cap the bar ends at 25, not at
                                        // the folder's full count.
                                        var iTotal = 0;

                                        if (objMIC == null || objMIC.Count == 0)
                                        {
                                            iTotal = 0;
                                        }
                                        else
                                        {
                                            iTotal = objMIC.Count;
                                        }
                                        // In per-folder mode the output location is made here,
                                        // before any item is read, using the item count.
                                        if (ExtractEmailAddresses.m_BoolFilePerFolder)
                                        {
                                            fname = strToCreateDirectory(strPath, iTotal);
                                        }
                                        // The bar's maximum equals the number of items that will
                                        // be read.
                                        progressBar1.Invoke(new MethodInvoker(() =>
                                        {
                                            progressBar1.Maximum = iTotal;
                                        }));

                                        // Items are visited in chunks of 1000. iTotalLoop is the
                                        // number of chunks: 2500 items give 2 full chunks with 500
                                        // left over, so 3 loops; 2000 items give exactly 2; 300
                                        // items give 0 full chunks, and the single loop is forced
                                        // to 1.
                                        int iTotalFor = iTotal / 1000;
                                        int iRemainingFor = iTotal % 1000;
                                        int iloopFor1 = 0;
                                        int iTotalLoop = 0;
                                        if (iTotalFor == 0)
                                        {
                                            iTotalLoop = 1;
                                        }
                                        else
                                        {
                                            if (iRemainingFor != 0)
                                            {
                                                iTotalLoop = iTotalFor + 1;
                                            }
                                            else
                                            {
                                                iTotalLoop = iTotalFor;
                                            }
                                        }
                                        // With no items there is no loop and no save, so an empty
                                        // folder produces no output file even in per-folder mode.
                                        if (iTotal > 0)
                                        {
                                            for (iloopFor1 = 0; iTotalLoop > iloopFor1; iloopFor1++)
                                            {
                                                // An abort between chunks leaves the remaining
                                                // chunks unread. Execution then falls through to the
                                                // save below, so a partial folder is still written.
                                                if (m_bool)
                                                    break;

                                                int iStart = 0;
                                                int iEnd = 0;
                                                // Only the last chunk can be short. For 2500 items
                                                // the chunks run over 0 to 999, 1000 to 1999 and
                                                // 2000 to 2499, all zero-based indexes into objMIC.
                                                if ((iTotalLoop - 1) == iloopFor1)
                                                {
                                                    if (iRemainingFor != 0)
                                                    {
                                                        iStart = (iloopFor1 * 1000);
                                                        iEnd = iStart + iRemainingFor;
                                                    }
                                                    else
                                                    {
                                                        // When the total is an exact multiple of 1000, the
                                                        // last chunk is full. For 2000 items the second loop
                                                        // covers 1000 to 1999.
                                                        iStart = (iloopFor1 * 1000);
                                                        iEnd = iStart + 1000;
                                                    }
                                                }
                                                else
                                                {
                                                    iStart = (iloopFor1 * 1000);
                                                    iEnd = iStart + 1000;
                                                }

                                                // i is a zero-based index into objMIC, always below
                                                // iTotal.
                                                for (int i = iStart; i < iEnd; i++)
                                                {
                                                    // Each item has its own try, so one unreadable
                                                    // message is logged and the loop moves on to the
                                                    // next.
                                                    try
                                                    {
                                                        if (m_bool)
                                                            break;

                                                        // The lambda reads i directly. This is sound only
                                                        // because Invoke runs it at once, before the loop
                                                        // advances i.
                                                        progressBar1.Invoke(new MethodInvoker(() =>
                                                        {
                                                            progressBar1.Value = i;
                                                        }));

                                                        label1.Invoke(new MethodInvoker(() =>
                                                        {
                                                            // The status text shows the zero-based index, so the
                                                            // first item reads "0 of" the total and the last
                                                            // reads one less than the total.
                                                            label1.Text = "Extracting item No.- " + i + " of " + iTotal;
                                                        }));

                                                        // MessageInfo carries the message class without the
                                                        // message having to be loaded. Full extraction is
                                                        // done only in the branch that needs it.
                                                        Aspose.Email.Storage.Pst.MessageInfo obj = objMIC[i];
                                                        string messageClass = obj.MessageClass;
                                                        // Classes are matched exactly. A class with a
                                                        // suffix, such as a signed note, or any other class,
                                                        // such as a meeting request, is read as mail by the
                                                        // fallback at the end, as in RecursePSTAdd.
                                                        if (messageClass.Equals("IPM.Note") || messageClass.Equals("IPM.NOTE") || messageClass.Equals("IPM.Post"))
                                                        {
                                                            // Plain mail and posts are always read, whatever the
                                                            // category flags say. GetEmailFromMapimessage
                                                            // decides which fields feed the buckets.
                                                            MapiMessage msg = objPST1.ExtractMessage(obj);
                                                            GetEmailFromMapimessage(msg);
                                                        }
                                                        else if (messageClass.Equals("IPM.Contact"))
                                                        {
                                                            // Contacts are read only when the contact category
                                                            // is on. Distribution lists below use the same flag.
                                                            if (m_BoolContact)
                                                            {
                                                                // The extracted message is turned into its typed
                                                                // item and cast to MapiContact. A mismatched item
                                                                // throws, and the throw is caught by the per-item
                                                                // handler.
                                                                MapiContact contactItem = (MapiContact)objPST1.ExtractMessage(obj).ToMapiMessageItem();
                                                                // Each of the three e-mail slots has its own try, so
                                                                // a failure reading Email1 still lets Email2 and
                                                                // Email3 be tried.
                                                                try
                                                                {
                                                                    var v = contactItem.ElectronicAddresses.Email1.EmailAddress;
                                                                    if (v != null)
                                                                    {
                                                                        add_address_to_list(v, "Contact");
                                                                    }
                                                                }
                                                                catch (Exception exxx)
                                                                {
                                                                    WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                                    string strMessage = exxx.Message;
                                                                }
                                                                // Second slot, tried whatever happened to the first.
                                                                // A null address is skipped rather than added.
                                                                try
                                                                {
                                                                    var v = contactItem.ElectronicAddresses.Email2.EmailAddress;
                                                                    if (v != null)
                                                                    {
                                                                        add_address_to_list(v, "Contact");
                                                                    }
                                                                }
                                                                catch (Exception exxx)
                                                                {
                                                                    WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                                    string strMessage = exxx.Message;
                                                                }
                                                                // Third and last slot the contact item offers. All
                                                                // three go to the Contact bucket.
                                                                try
                                                                {
                                                                    var v = contactItem.ElectronicAddresses.Email3.EmailAddress;
                                                                    if (v != null)
                                                                    {
                                                                        add_address_to_list(v, "Contact");
                                                                    }
                                                                }
                                                                catch (Exception exxx)
                                                                {
                                                                    WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                                    string strMessage = exxx.Message;
                                                                }
                                                            }
                                                        }
                                                        else if (messageClass.Equals("IPM.DistList"))
                                                        {
                                                            if (m_BoolContact)
                                                            {
                                                                // A distribution list adds each member's address to
                                                                // the Contact bucket.
                                                                MapiDistributionList mdl = (MapiDistributionList)objPST1.ExtractMessage(obj).ToMapiMessageItem();

                                                                try
                                                                {
                                                                    // An empty list adds nothing. Any failure while
                                                                    // walking the members stops the rest of that list
                                                                    // but not the item loop.
                                                                    if (mdl.Members.Count > 0)
                                                                    {
                                                                        // Members without an address are skipped one by one,
                                                                        // so a single blank entry does not stop the list.
                                                                        foreach (MapiDistributionListMember member in mdl.Members)
                                                                        {
                                                                            if (member.EmailAddress != null)
                                                                            {
                                                                                add_address_to_list(member.EmailAddress, "Contact");
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                catch (Exception exxx)
                                                                {
                                                                    WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                                    string strMessage = exxx.Message;
                                                                }
                                                            }
                                                        }
                                                        else if (messageClass.Equals("IPM.Task"))
                                                        {
                                                            // Task items are read only when the task category is
                                                            // on.
                                                            if (m_BoolTask)
                                                            {
                                                                MapiTask tempItem = (MapiTask)objPST1.ExtractMessage(obj).ToMapiMessageItem();
                                                                try
                                                                {
                                                                    // Attendees from the task's Users are tried first.
                                                                    // If that walk fails, the Recipients walk below
                                                                    // still runs, because it has its own try.
                                                                    foreach (var item in tempItem.Users.Attendees)
                                                                    {
                                                                        if (item.EmailAddress != null)
                                                                        {
                                                                            add_address_to_list(item.EmailAddress, "Task");
                                                                        }
                                                                    }
                                                                }
                                                                catch (Exception exxx)
                                                                {
                                                                    WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                                    string strMessage = exxx.Message;
                                                                }
                                                                try
                                                                {
                                                                    // Task recipients go to the Task bucket as well. An
                                                                    // address found in both lists is passed to
                                                                    // add_address_to_list twice.
                                                                    foreach (var item in tempItem.Recipients)
                                                                    {
                                                                        if (item.EmailAddress != null)
                                                                        {
                                                                            add_address_to_list(item.EmailAddress, "Task");
                                                                        }
                                                                    }
                                                                }
                                                                catch (Exception exxx)
                                                                {
                                                                    WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                                    string strMessage = exxx.Message;
                                                                }
                                                            }
                                                        }
                                                        else if (messageClass.Equals("IPM.Appointment"))
                                                        {
                                                            // Appointments are read only when the calendar
                                                            // category is on, from three sources each in its own
                                                            // try.
                                                            if (m_BoolCalendar)
                                                            {
                                                                MapiCalendar calendar = (MapiCalendar)objPST1.ExtractMessage(obj).ToMapiMessageItem();
                                                                try
                                                                {
                                                                    // The organizer is a single address. A failure
                                                                    // reading it does not stop the two recipient walks
                                                                    // that follow.
                                                                    string tempMailAddress = calendar.Organizer.EmailAddress;
                                                                    if (tempMailAddress != null)
                                                                    {
                                                                        add_address_to_list(tempMailAddress, "Calendar");
                                                                    }
                                                                }
                                                                catch (Exception exxx)
                                                                {
                                                                    WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                                    string strMessage = exxx.Message;
                                                                }

                                                                try
                                                                {
                                                                    // The appointment's general recipient list feeds the
                                                                    // Calendar bucket.
                                                                    foreach (var item in calendar.Recipients)
                                                                    {
                                                                        if (item.EmailAddress != null)
                                                                        {
                                                                            add_address_to_list(item.EmailAddress, "Calendar");
                                                                        }
                                                                    }
                                                                }
                                                                catch (Exception exxx)
                                                                {
                                                                    WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                                    string strMessage = exxx.Message;
                                                                }
                                                                try
                                                                {
                                                                    // Attendees are walked separately from Recipients,
                                                                    // so the same person can reach add_address_to_list
                                                                    // from both lists.
                                                                    foreach (var item in calendar.Attendees.AppointmentRecipients)
                                                                    {
                                                                        if (item.EmailAddress != null)
                                                                        {
                                                                            add_address_to_list(item.EmailAddress, "Calendar");
                                                                        }
                                                                    }
                                                                }
                                                                catch (Exception exxx)
                                                                {
                                                                    WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                                    string strMessage = exxx.Message;
                                                                }
                                                            }
                                                        }
                                                        else if (messageClass.Equals("IPM.Activity"))
                                                        {
                                                            // Journal entries are read only when the journal
                                                            // category is on.
                                                            if (m_BoolJournal)
                                                            {
                                                                MapiJournal journal = (MapiJournal)objPST1.ExtractMessage(obj).ToMapiMessageItem();
                                                                try
                                                                {
                                                                    // Only recipients of type MAPI_BCC are taken from a
                                                                    // journal entry. To and CC recipients are not added
                                                                    // here.
                                                                    if (journal.Recipients.Count > 0)
                                                                    {
                                                                        foreach (var subItem in journal.Recipients)
                                                                        {
                                                                            MapiRecipientType mapirecipienttype = subItem.RecipientType;
                                                                            // The enum is compared through Equals. An entry with
                                                                            // no BCC recipients adds nothing.
                                                                            if (mapirecipienttype.Equals(MapiRecipientType.MAPI_BCC))
                                                                            {
                                                                                string tempMailAddress = subItem.EmailAddress;
                                                                                if (tempMailAddress != null)
                                                                                {
                                                                                    add_address_to_list(tempMailAddress, "Journal");
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                catch (Exception exxx)
                                                                {
                                                                    WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                                    string strMessage = exxx.Message;
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            MapiMessage msg = objPST1.ExtractMessage(obj);
                                                            GetEmailFromMapimessage(msg);
                                                        }
                                                    }
                                                    catch (Exception exx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exx.Message + "\n" + exx.StackTrace + "\n______________________________________\n\n\n");
                                                    }
                                                }
                                            }
                                            // Runs once after all chunks, or after an abort broke
                                            // out of them. The save format chooses CSV output for
                                            // "outlook" and plain output for anything else.
                                            if (ExtractEmailAddresses.m_BoolFilePerFolder)
                                            {
                                                if (m_SaveFormat == "outlook")
                                                {
                                                    save_email_addressescsv(fname);
                                                }
                                                else
                                                {
                                                    save_email_addresses(fname);
                                                }
                                            }
                                        }
                                        // Dispose is reached only when the whole folder was read
                                        // without an escaping exception.
                                        objPST.Dispose();
                                        objPST = null;
                                    }
                                    catch (Exception exv)
                                    {
                                        // On failure the reference is dropped and the error
                                        // logged. Processing goes on with the next collected node.
                                        objPST = null;
                                        // Both arms write the same log entry, so known format
                                        // messages and other failures are recorded the same way.
                                        if (exv.Message.Contains("is not supported by now") || exv.Message == "Unable to read beyond the end of the stream." || exv.Message.Contains("Invalid"))
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exv.Message + "\n" + exv.StackTrace + "\n______________________________________\n\n\n");
                                        }
                                        else
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exv.Message + "\n" + exv.StackTrace + "\n______________________________________\n\n\n");
                                        }
                                    }
                                }
                                else if (objGS.Type.Equals("EML Folder"))
                                {
                                    // For folder-based sources the label switches from the tree
                                    // path to the disk path being read.
                                    labelMigratingFolder.Invoke(new MethodInvoker(() =>
                                    {
                                        labelMigratingFolder.Text = objGS.Path;
                                    }));

                                    labelMigratingFolder.Invoke(new MethodInvoker(() =>
                                    {
                                        toolTip1.SetToolTip(labelMigratingFolder, objGS.Path);
                                    }));

                                    fname = "";

                                    // GetFiles without a search option lists only the top folder.
                                    // A three-letter extension pattern such as *.eml also matches
                                    // longer extensions that begin with it, so .emlx files are
                                    // listed here too.
                                    string[] fileName = Directory.GetFiles(objGS.Path, "*.eml");

                                    // The count comes from this first listing and is used for the
                                    // output location and the progress maximum.
                                    var iTotal = fileName.Length;
                                    if (ExtractEmailAddresses.m_BoolFilePerFolder)
                                    {
                                        fname = strToCreateDirectory(strPath, iTotal);
                                    }
                                    // i counts from 1, so the bar values run from 1 to iTotal, and
                                    // the status shows one-based numbers.
                                    var i = 1;
                                    progressBar1.Invoke(new MethodInvoker(() =>
                                    {
                                        progressBar1.Maximum = iTotal;
                                    }));

                                    // The folder is listed again for the loop itself.
                                    foreach (var fileOrFolder in Directory.GetFiles(objGS.Path, "*.eml"))
                                    {
                                        try
                                        {
                                            // The trial cap breaks once i passes 25, so exactly 25
                                            // files are read. The bar stops short of its maximum
                                            // when the folder holds more.
                                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                            {
                                                if (i > 25)
                                                {
                                                    break;
                                                }
                                            }

                                            progressBar1.Invoke(new MethodInvoker(() =>
                                            {
                                                progressBar1.Value = i;
                                            }));

                                            label1.Invoke(new MethodInvoker(() =>
                                            {
                                                label1.Text = "Extracting item No.- " + i + " of " + iTotal;
                                            }));

                                            fileOrFolder.Split('\\');
                                            // PreserveTnefAttachments is set on the load options,
                                            // so TNEF attachments are kept when the file is
                                            // loaded.
                                            EmlLoadOptions elo = new EmlLoadOptions();
                                            elo.PreserveTnefAttachments = true;
                                            string logfilePath = fileOrFolder;
                                            // Paths over 248 characters get the \\?\ prefix, which
                                            // lets Windows file APIs accept long paths. A path
                                            // that already has the prefix is left unchanged.
                                            if ((logfilePath.Length > 248) && !logfilePath.Contains(@"\\?\"))
                                            {
                                                logfilePath = @"\\?\" + logfilePath;
                                            }
                                            // Loading through MapiMessage gives the same typed
                                            // item handling as PST, so the class dispatch below
                                            // matches the PST branch.
                                            MapiMessage msg = MapiMessage.Load(logfilePath, elo);
                                            string messageClass = msg.MessageClass;
                                            // Same dispatch as the PST branch, except that this
                                            // one ends in a fallback: any class not matched is
                                            // still passed to GetEmailFromMapimessage.
                                            if (messageClass.Equals("IPM.Note") || messageClass.Equals("IPM.NOTE") || messageClass.Equals("IPM.Post"))
                                            {
                                                MapiMessage tempMsg1 = msg;
                                                GetEmailFromMapimessage(tempMsg1);
                                            }
                                            else if (messageClass.Equals("IPM.Contact"))
                                            {
                                                // The message is already in memory here, so the
                                                // typed item comes from msg directly rather than
                                                // from a fresh extraction.
                                                if (m_BoolContact)
                                                {
                                                    MapiContact contactItem = (MapiContact)msg.ToMapiMessageItem();
                                                    try
                                                    {
                                                        // Each slot is read in its own try, as in the PST
                                                        // branch, so a missing first address does not hide
                                                        // the others.
                                                        var v = contactItem.ElectronicAddresses.Email1.EmailAddress;
                                                        if (v != null)
                                                        {
                                                            add_address_to_list(v, "Contact");
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                    try
                                                    {
                                                        var v = contactItem.ElectronicAddresses.Email2.EmailAddress;
                                                        if (v != null)
                                                        {
                                                            add_address_to_list(v, "Contact");
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                    try
                                                    {
                                                        var v = contactItem.ElectronicAddresses.Email3.EmailAddress;
                                                        if (v != null)
                                                        {
                                                            add_address_to_list(v, "Contact");
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else if (messageClass.Equals("IPM.DistList"))
                                            {
                                                if (m_BoolContact)
                                                {
                                                    // The member walk is the same as for PST
                                                    // distribution lists, reading from the loaded file.
                                                    MapiDistributionList mdl = (MapiDistributionList)msg.ToMapiMessageItem();
                                                    try
                                                    {
                                                        if (mdl.Members.Count > 0)
                                                        {
                                                            foreach (MapiDistributionListMember member in mdl.Members)
                                                            {
                                                                if (member.EmailAddress != null)
                                                                {
                                                                    add_address_to_list(member.EmailAddress, "Contact");
                                                                }
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else if (messageClass.Equals("IPM.Task"))
                                            {
                                                if (m_BoolTask)
                                                {
                                                    // Attendees and recipients are collected the same
                                                    // way as for PST tasks.
                                                    MapiTask tempItem = (MapiTask)msg.ToMapiMessageItem();
                                                    try
                                                    {
                                                        foreach (var item in tempItem.Users.Attendees)
                                                        {
                                                            if (item.EmailAddress != null)
                                                            {
                                                                add_address_to_list(item.EmailAddress, "Task");
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                    try
                                                    {
                                                        foreach (var item in tempItem.Recipients)
                                                        {
                                                            if (item.EmailAddress != null)
                                                            {
                                                                add_address_to_list(item.EmailAddress, "Task");
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else if (messageClass.Equals("IPM.Appointment"))
                                            {
                                                if (m_BoolCalendar)
                                                {
                                                    // Organizer, recipients and attendees are read in
                                                    // turn, each failure contained to its own source.
                                                    MapiCalendar calendar = (MapiCalendar)msg.ToMapiMessageItem();
                                                    try
                                                    {
                                                        string tempMailAddress = calendar.Organizer.EmailAddress;
                                                        if (tempMailAddress != null)
                                                        {
                                                            add_address_to_list(tempMailAddress, "Calendar");
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }

                                                    try
                                                    {
                                                        foreach (var item in calendar.Recipients)
                                                        {
                                                            if (item.EmailAddress != null)
                                                            {
                                                                add_address_to_list(item.EmailAddress, "Calendar");
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                    try
                                                    {
                                                        foreach (var item in calendar.Attendees.AppointmentRecipients)
                                                        {
                                                            if (item.EmailAddress != null)
                                                            {
                                                                add_address_to_list(item.EmailAddress, "Calendar");
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else if (messageClass.Equals("IPM.Activity"))
                                            {
                                                if (m_BoolJournal)
                                                {
                                                    // Only BCC recipients of the journal entry are
                                                    // collected here too.
                                                    MapiJournal journal = (MapiJournal)msg.ToMapiMessageItem();
                                                    try
                                                    {
                                                        if (journal.Recipients.Count > 0)
                                                        {
                                                            foreach (var subItem in journal.Recipients)
                                                            {
                                                                MapiRecipientType mapirecipienttype = subItem.RecipientType;
                                                                if (mapirecipienttype.Equals(MapiRecipientType.MAPI_BCC))
                                                                {
                                                                    string tempMailAddress = subItem.EmailAddress;
                                                                    if (tempMailAddress != null)
                                                                    {
                                                                        add_address_to_list(tempMailAddress, "Journal");
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // A class not matched above, a signed note for
                                                // instance, is treated as ordinary mail here rather
                                                // than skipped.
                                                MapiMessage tempMsg1 = msg;
                                                GetEmailFromMapimessage(tempMsg1);
                                            }

                                        }
                                        catch (Exception exx)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exx.Message + "\n" + exx.StackTrace + "\n______________________________________\n\n\n");
                                        }

                                        // i counts files attempted, not files read, so a failed
                                        // load also uses up one of the 25 trial slots.
                                        i++;
                                    }
                                    // The folder's buckets are written only in per-folder mode,
                                    // after the last file, or after the trial break.
                                    if (ExtractEmailAddresses.m_BoolFilePerFolder)
                                    {
                                        if (m_SaveFormat == "outlook")
                                        {
                                            save_email_addressescsv(fname);
                                        }
                                        else
                                        {
                                            save_email_addresses(fname);
                                        }
                                    }
                                }
                                else if (objGS.Type.Equals("EMLX Folder"))
                                {
                                    // The .emlx branch mirrors the .eml one except for its file
                                    // pattern and load options.
                                    labelMigratingFolder.Invoke(new MethodInvoker(() =>
                                    {
                                        labelMigratingFolder.Text = objGS.Path;
                                    }));

                                    labelMigratingFolder.Invoke(new MethodInvoker(() =>
                                    {
                                        toolTip1.SetToolTip(labelMigratingFolder, objGS.Path);
                                    }));

                                    fname = "";

                                    // A four-letter extension pattern matches that extension
                                    // exactly, so this listing holds .emlx files only.
                                    string fpth = "*.emlx";
                                    string[] fileName = Directory.GetFiles(objGS.Path, fpth);

                                    var iTotal = fileName.Length;
                                    if (ExtractEmailAddresses.m_BoolFilePerFolder)
                                    {
                                        fname = strToCreateDirectory(strPath, iTotal);
                                    }
                                    // One-based counter, as in the .eml branch, serving both
                                    // progress and the trial cap.
                                    var i = 1;
                                    progressBar1.Invoke(new MethodInvoker(() =>
                                    {
                                        progressBar1.Maximum = iTotal;
                                    }));

                                    foreach (var fileOrFolder in Directory.GetFiles(objGS.Path, fpth))
                                    {
                                        try
                                        {
                                            // The trial cap again admits files 1 to 25.
                                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                            {
                                                if (i > 25)
                                                {
                                                    break;
                                                }
                                            }

                                            progressBar1.Invoke(new MethodInvoker(() =>
                                            {
                                                progressBar1.Value = i;
                                            }));

                                            label1.Invoke(new MethodInvoker(() =>
                                            {
                                                label1.Text = "Extracting item No.- " + i + " of " + iTotal;
                                            }));

                                            fileOrFolder.Split('\\');

                                            // PreserveEmbeddedMessageFormat is set on the .emlx
                                            // load options, so embedded messages keep their format
                                            // when loaded.
                                            EmlxLoadOptions emlxlp = new EmlxLoadOptions();
                                            emlxlp.PreserveEmbeddedMessageFormat = true;
                                            string logfilePath = fileOrFolder;
                                            // The same long-path rule as for .eml files, applied
                                            // before the load.
                                            if ((logfilePath.Length > 248) && !logfilePath.Contains(@"\\?\"))
                                            {
                                                logfilePath = @"\\?\" + logfilePath;
                                            }
                                            MapiMessage msg = MapiMessage.Load(logfilePath, emlxlp);
                                            string messageClass = msg.MessageClass;
                                            // Plain mail and posts go straight to the shared
                                            // reader. Other classes are routed by type below, with
                                            // a final fallback.
                                            if (messageClass.Equals("IPM.Note") || messageClass.Equals("IPM.NOTE") || messageClass.Equals("IPM.Post"))
                                            {
                                                MapiMessage tempMsg1 = msg;
                                                GetEmailFromMapimessage(tempMsg1);
                                            }
                                            else if (messageClass.Equals("IPM.Contact"))
                                            {
                                                if (m_BoolContact)
                                                {
                                                    // The contact slots follow the same three-try layout
                                                    // as the other branches.
                                                    MapiContact contactItem = (MapiContact)msg.ToMapiMessageItem();
                                                    try
                                                    {
                                                        var v = contactItem.ElectronicAddresses.Email1.EmailAddress;
                                                        if (v != null)
                                                        {
                                                            add_address_to_list(v, "Contact");
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                    try
                                                    {
                                                        var v = contactItem.ElectronicAddresses.Email2.EmailAddress;
                                                        if (v != null)
                                                        {
                                                            add_address_to_list(v, "Contact");
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                    try
                                                    {
                                                        var v = contactItem.ElectronicAddresses.Email3.EmailAddress;
                                                        if (v != null)
                                                        {
                                                            add_address_to_list(v, "Contact");
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else if (messageClass.Equals("IPM.DistList"))
                                            {
                                                if (m_BoolContact)
                                                {
                                                    // Distribution list members feed the Contact bucket
                                                    // when contacts are enabled.
                                                    MapiDistributionList mdl = (MapiDistributionList)msg.ToMapiMessageItem();

                                                    try
                                                    {
                                                        if (mdl.Members.Count > 0)
                                                        {
                                                            foreach (MapiDistributionListMember member in mdl.Members)
                                                            {
                                                                if (member.EmailAddress != null)
                                                                {
                                                                    add_address_to_list(member.EmailAddress, "Contact");
                                                                }
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else if (messageClass.Equals("IPM.Task"))
                                            {
                                                if (m_BoolTask)
                                                {
                                                    // Task attendees first, then recipients, each walk
                                                    // guarded separately.
                                                    MapiTask tempItem = (MapiTask)msg.ToMapiMessageItem();
                                                    try
                                                    {
                                                        foreach (var item in tempItem.Users.Attendees)
                                                        {
                                                            if (item.EmailAddress != null)
                                                            {
                                                                add_address_to_list(item.EmailAddress, "Task");
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                    try
                                                    {
                                                        foreach (var item in tempItem.Recipients)
                                                        {
                                                            if (item.EmailAddress != null)
                                                            {
                                                                add_address_to_list(item.EmailAddress, "Task");
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else if (messageClass.Equals("IPM.Appointment"))
                                            {
                                                if (m_BoolCalendar)
                                                {
                                                    // Calendar handling is the same as for the other
                                                    // sources: organizer, recipients, attendees.
                                                    MapiCalendar calendar = (MapiCalendar)msg.ToMapiMessageItem();
                                                    try
                                                    {
                                                        string tempMailAddress = calendar.Organizer.EmailAddress;
                                                        if (tempMailAddress != null)
                                                        {
                                                            add_address_to_list(tempMailAddress, "Calendar");
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                    try
                                                    {
                                                        foreach (var item in calendar.Recipients)
                                                        {
                                                            if (item.EmailAddress != null)
                                                            {
                                                                add_address_to_list(item.EmailAddress, "Calendar");
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                    try
                                                    {
                                                        foreach (var item in calendar.Attendees.AppointmentRecipients)
                                                        {
                                                            if (item.EmailAddress != null)
                                                            {
                                                                add_address_to_list(item.EmailAddress, "Calendar");
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else if (messageClass.Equals("IPM.Activity"))
                                            {
                                                if (m_BoolJournal)
                                                {
                                                    // BCC-only journal handling, as elsewhere.
                                                    MapiJournal journal = (MapiJournal)msg.ToMapiMessageItem();
                                                    try
                                                    {
                                                        if (journal.Recipients.Count > 0)
                                                        {
                                                            foreach (var subItem in journal.Recipients)
                                                            {
                                                                MapiRecipientType mapirecipienttype = subItem.RecipientType;
                                                                if (mapirecipienttype.Equals(MapiRecipientType.MAPI_BCC))
                                                                {
                                                                    string tempMailAddress = subItem.EmailAddress;
                                                                    if (tempMailAddress != null)
                                                                    {
                                                                        add_address_to_list(tempMailAddress, "Journal");
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // An unmatched class falls back to the general
                                                // reader, as in the .eml branch.
                                                MapiMessage tempMsg1 = msg;
                                                GetEmailFromMapimessage(tempMsg1);
                                            }

                                        }
                                        catch (Exception exx)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exx.Message + "\n" + exx.StackTrace + "\n______________________________________\n\n\n");
                                        }

                                        i++;
                                    }
                                    // A per-folder save for the .emlx source, in the chosen
                                    // format.
                                    if (ExtractEmailAddresses.m_BoolFilePerFolder)
                                    {
                                        if (m_SaveFormat == "outlook")
                                        {
                                            save_email_addressescsv(fname);
                                        }
                                        else
                                        {
                                            save_email_addresses(fname);
                                        }
                                    }
                                }
                                else if (objGS.Type.Equals("MSG Folder"))
                                {
                                    // .msg folders are read the same way as .eml and .emlx
                                    // folders, with one difference: no fallback for unmatched
                                    // classes.
                                    labelMigratingFolder.Invoke(new MethodInvoker(() =>
                                    {
                                        labelMigratingFolder.Text = objGS.Path;
                                    }));

                                    labelMigratingFolder.Invoke(new MethodInvoker(() =>
                                    {
                                        toolTip1.SetToolTip(labelMigratingFolder, objGS.Path);
                                    }));

                                    // Only .msg files from the top level of the folder are listed.
                                    string fpth = "*.msg";
                                    string[] fileName = Directory.GetFiles(objGS.Path, fpth);

                                    var iTotal = fileName.Length;
                                    // fname is not cleared first in this branch. It still holds
                                    // the empty string it was declared with, unless per-folder
                                    // mode sets it here.
                                    if (ExtractEmailAddresses.m_BoolFilePerFolder)
                                    {
                                        fname = strToCreateDirectory(strPath, iTotal);
                                    }
                                    // One-based counting, shared with the trial cap.
                                    var i = 1;
                                    progressBar1.Invoke(new MethodInvoker(() =>
                                    {
                                        progressBar1.Maximum = iTotal;
                                    }));

                                    foreach (var fileOrFolder in Directory.GetFiles(objGS.Path, fpth))
                                    {
                                        try
                                        {
                                            // Trial copies stop after the 25th file.
                                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                            {
                                                if (i > 25)
                                                {
                                                    break;
                                                }
                                            }

                                            progressBar1.Invoke(new MethodInvoker(() =>
                                            {
                                                progressBar1.Value = i;
                                            }));

                                            label1.Invoke(new MethodInvoker(() =>
                                            {
                                                label1.Text = "Extracting item No.- " + i + " of " + iTotal;
                                            }));

                                            fileOrFolder.Split('\\');
                                            // The .msg load uses default MsgLoadOptions, with no
                                            // extra options set.
                                            MsgLoadOptions mlo = new MsgLoadOptions();
                                            string logfilePath = fileOrFolder;
                                            // Long paths get the \\?\ prefix before the load, as
                                            // with the other file types.
                                            if ((logfilePath.Length > 248) && !logfilePath.Contains(@"\\?\"))
                                            {
                                                logfilePath = @"\\?\" + logfilePath;
                                            }
                                            MapiMessage msg = MapiMessage.Load(logfilePath, mlo);
                                            string messageClass = msg.MessageClass;
                                            // The same class routing as the other file branches,
                                            // but with no closing else: a .msg item of any other
                                            // class adds nothing.
                                            if (messageClass.Equals("IPM.Note") || messageClass.Equals("IPM.NOTE") || messageClass.Equals("IPM.Post"))
                                            {
                                                MapiMessage tempMsg1 = msg;
                                                GetEmailFromMapimessage(tempMsg1);
                                            }
                                            else if (messageClass.Equals("IPM.Contact"))
                                            {
                                                if (m_BoolContact)
                                                {
                                                    // Contact addresses from all three slots, each slot
                                                    // guarded on its own.
                                                    MapiContact contactItem = (MapiContact)msg.ToMapiMessageItem();
                                                    try
                                                    {
                                                        var v = contactItem.ElectronicAddresses.Email1.EmailAddress;
                                                        if (v != null)
                                                        {
                                                            add_address_to_list(v, "Contact");
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                    try
                                                    {
                                                        var v = contactItem.ElectronicAddresses.Email2.EmailAddress;
                                                        if (v != null)
                                                        {
                                                            add_address_to_list(v, "Contact");
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                    try
                                                    {
                                                        var v = contactItem.ElectronicAddresses.Email3.EmailAddress;
                                                        if (v != null)
                                                        {
                                                            add_address_to_list(v, "Contact");
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else if (messageClass.Equals("IPM.DistList"))
                                            {
                                                if (m_BoolContact)
                                                {
                                                    // Distribution list members go to the Contact
                                                    // bucket.
                                                    MapiDistributionList mdl = (MapiDistributionList)msg.ToMapiMessageItem();
                                                    try
                                                    {
                                                        if (mdl.Members.Count > 0)
                                                        {
                                                            foreach (MapiDistributionListMember member in mdl.Members)
                                                            {
                                                                if (member.EmailAddress != null)
                                                                {
                                                                    add_address_to_list(member.EmailAddress, "Contact");
                                                                }
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else if (messageClass.Equals("IPM.Task"))
                                            {
                                                if (m_BoolTask)
                                                {
                                                    // Task users' attendees and recipients go to the
                                                    // Task bucket.
                                                    MapiTask tempItem = (MapiTask)msg.ToMapiMessageItem();
                                                    try
                                                    {
                                                        foreach (var item in tempItem.Users.Attendees)
                                                        {
                                                            if (item.EmailAddress != null)
                                                            {
                                                                add_address_to_list(item.EmailAddress, "Task");
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                    try
                                                    {
                                                        foreach (var item in tempItem.Recipients)
                                                        {
                                                            if (item.EmailAddress != null)
                                                            {
                                                                add_address_to_list(item.EmailAddress, "Task");
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else if (messageClass.Equals("IPM.Appointment"))
                                            {
                                                if (m_BoolCalendar)
                                                {
                                                    // Organizer, recipients and attendees of an
                                                    // appointment go to the Calendar bucket.
                                                    MapiCalendar calendar = (MapiCalendar)msg.ToMapiMessageItem();
                                                    try
                                                    {
                                                        string tempMailAddress = calendar.Organizer.EmailAddress;
                                                        if (tempMailAddress != null)
                                                        {
                                                            add_address_to_list(tempMailAddress, "Calendar");
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }

                                                    try
                                                    {
                                                        foreach (var item in calendar.Recipients)
                                                        {
                                                            if (item.EmailAddress != null)
                                                            {
                                                                add_address_to_list(item.EmailAddress, "Calendar");
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                    try
                                                    {
                                                        foreach (var item in calendar.Attendees.AppointmentRecipients)
                                                        {
                                                            if (item.EmailAddress != null)
                                                            {
                                                                add_address_to_list(item.EmailAddress, "Calendar");
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else if (messageClass.Equals("IPM.Activity"))
                                            {
                                                if (m_BoolJournal)
                                                {
                                                    // Only BCC recipients of a journal entry are added.
                                                    MapiJournal journal = (MapiJournal)msg.ToMapiMessageItem();
                                                    try
                                                    {
                                                        if (journal.Recipients.Count > 0)
                                                        {
                                                            foreach (var subItem in journal.Recipients)
                                                            {
                                                                MapiRecipientType mapirecipienttype = subItem.RecipientType;
                                                                if (mapirecipienttype.Equals(MapiRecipientType.MAPI_BCC))
                                                                {
                                                                    string tempMailAddress = subItem.EmailAddress;
                                                                    if (tempMailAddress != null)
                                                                    {
                                                                        add_address_to_list(tempMailAddress, "Journal");
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception exx)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exx.Message + "\n" + exx.StackTrace + "\n______________________________________\n\n\n");
                                        }

                                        // Advances even after a failure, which keeps the trial
                                        // count tied to files attempted.
                                        i++;
                                    }
                                    // The .msg folder is saved in per-folder mode once its loop
                                    // ends.
                                    if (ExtractEmailAddresses.m_BoolFilePerFolder)
                                    {
                                        if (m_SaveFormat == "outlook")
                                        {
                                            save_email_addressescsv(fname);
                                        }
                                        else
                                        {
                                            save_email_addresses(fname);
                                        }
                                    }
                                }
                                else if (objGS.Type == "MBOX Root Folder" || objGS.Type == "MBOX Folder")
                                {
                                    // An MBOX node in a state other than 1 is still handed to the
                                    // MBOX routine with the prepared output path. No per-item work
                                    // is done inline for it.
                                    ExportMBOXFolderAdd(strPath, objGS.Path);
                                }
                                else if (objGS.Type.Equals("OLM"))
                                {
                                    // The label shows the output path with the main path and its
                                    // separator removed. With D:\Out as the main path and
                                    // D:\Out\Archive\Inbox as strPath, it reads Archive\Inbox.
                                    labelMigratingFolder.Invoke(new MethodInvoker(() =>
                                    {
                                        labelMigratingFolder.Text = strPath.Replace(MainFormCustom.m_MainPath + "\\", "");
                                    }));

                                    labelMigratingFolder.Invoke(new MethodInvoker(() =>
                                    {
                                        toolTip1.SetToolTip(labelMigratingFolder, strPath.Replace(MainFormCustom.m_MainPath + "\\", ""));
                                    }));

                                    // strPath goes through funToMakeDirAcceptable a second time,
                                    // after the label has already shown it.
                                    strPath = funToMakeDirAcceptable(strPath);

                                    // Progress is reset again, because opening and walking an OLM
                                    // archive can take a while before the count is known.
                                    progressBar1.Invoke(new MethodInvoker(() =>
                                    {
                                        progressBar1.Value = 0;
                                    }));

                                    iProcessing = 0;

                                    progressBar1.Invoke(new MethodInvoker(() =>
                                    {
                                        progressBar1.Maximum = 0;
                                    }));
                                    // The archive is opened into the m_OLM field, which the
                                    // extraction calls below read from.
                                    m_OLM = OlmStorage.FromFile(objGS.Path);
                                    Aspose.Email.Storage.Olm.OlmFolder objOlmFolder = null;
                                    // The parent path (RootID) and the folder name (Id) are split on
                                    // backslashes and walked level by level. With Inbox\ and Projects,
                                    // GetFolder opens Inbox, then GetSubFolder opens Projects.
                                    // Both calls pass true as their second argument.
                                    foreach (var item in (objGS.RootID + objGS.Id).Split('\\'))
                                    {
                                        if (objOlmFolder == null)
                                        {
                                            objOlmFolder = m_OLM.GetFolder(item, true);
                                        }
                                        else
                                        {
                                            objOlmFolder = objOlmFolder.GetSubFolder(item, true);
                                        }
                                    }

                                    // The message list stays null for an empty folder, which gives
                                    // a total of 0 below.
                                    List<OlmMessageInfo> objOlmMessageInfoList = null;
                                    if (objOlmFolder.MessageCount > 0)
                                    {
                                        // OLM trial copies read the first 10 messages, not 25. A
                                        // folder of 10 or fewer is read in full either way.
                                        if (objOlmFolder.MessageCount > 10)
                                        {
                                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                            {
                                                objOlmMessageInfoList = objOlmFolder.EnumerateMessages(0, 10).ToList();
                                            }
                                            else
                                            {
                                                objOlmMessageInfoList = objOlmFolder.EnumerateMessages().ToList();
                                            }
                                        }
                                        else
                                        {
                                            objOlmMessageInfoList = objOlmFolder.EnumerateMessages().ToList();
                                        }
                                    }

                                    // The total drives the progress maximum, the chunk loop and
                                    // the output location.
                                    var iTotal = 0;

                                    if (objOlmMessageInfoList == null || objOlmMessageInfoList.Count == 0)
                                    {
                                        iTotal = 0;
                                    }
                                    else
                                    {
                                        iTotal = objOlmMessageInfoList.Count;
                                    }

                                    // Unlike the other branches, the output location is created
                                    // here whether or not per-folder mode is on.
                                    fname = strToCreateDirectory(strPath, iTotal);

                                    progressBar1.Invoke(new MethodInvoker(() =>
                                    {
                                        progressBar1.Maximum = iTotal;
                                    }));

                                    // The same chunking as the PST branch, with zero-based indexes
                                    // into objOlmMessageInfoList. 1500 messages give the chunks 0
                                    // to 999 and 1000 to 1499.
                                    int iTotalFor = iTotal / 1000;
                                    int iRemainingFor = iTotal % 1000;
                                    int iloopFor1 = 0;
                                    int iTotalLoop = 0;
                                    if (iTotalFor == 0)
                                    {
                                        iTotalLoop = 1;
                                    }
                                    else
                                    {
                                        if (iRemainingFor != 0)
                                        {
                                            iTotalLoop = iTotalFor + 1;
                                        }
                                        else
                                        {
                                            iTotalLoop = iTotalFor;
                                        }
                                    }

                                    // No messages means no loop and no save for this folder.
                                    if (iTotal > 0)
                                    {
                                        for (iloopFor1 = 0; iTotalLoop > iloopFor1; iloopFor1++)
                                        {
                                            // An abort between chunks skips straight to the
                                            // per-folder save that follows the loop.
                                            if (m_bool)
                                                break;

                                            int iStart = 0;
                                            int iEnd = 0;
                                            if ((iTotalLoop - 1) == iloopFor1)
                                            {
                                                if (iRemainingFor != 0)
                                                {
                                                    iStart = (iloopFor1 * 1000);
                                                    iEnd = iStart + iRemainingFor;
                                                }
                                                else
                                                {
                                                    iStart = (iloopFor1 * 1000);
                                                    iEnd = iStart + 1000;
                                                }
                                            }
                                            else
                                            {
                                                iStart = (iloopFor1 * 1000);
                                                iEnd = iStart + 1000;
                                            }

                                            // Each message has its own try, so one unreadable
                                            // message is logged and the loop moves on to the
                                            // next.
                                            for (int i = iStart; i < iEnd; i++)
                                            {
                                                try
                                                {
                                                if (m_bool)
                                                    break;

                                                // The value is read at once inside Invoke, so the
                                                // shared loop variable is safe to capture here.
                                                progressBar1.Invoke(new MethodInvoker(() =>
                                                {
                                                    progressBar1.Value = i;
                                                }));

                                                label1.Invoke(new MethodInvoker(() =>
                                                {
                                                    label1.Text = "Extracting item No.- " + i + " of " + iTotal;
                                                }));
                                                // The info entry gives the message class before any
                                                // extraction. Each branch below extracts the message
                                                // again from m_OLM when it needs it.
                                                Aspose.Email.Storage.Olm.OlmMessageInfo obj = objOlmMessageInfoList[i];

                                                m_OLM.ExtractMapiMessage(obj);
                                                var tempUserCredentials = new Aspose.Email.Mapi.MailConversionOptions();
                                                tempUserCredentials.KeepOriginalEmailAddresses = true;
                                                tempUserCredentials.PreserveEmbeddedMessageFormat = true;
                                                tempUserCredentials.PreserveRtfContent = true;

                                                string messageClass = obj.MessageClass;
                                                // Mail and posts are read in full through the shared
                                                // reader. No fallback follows, so other classes are
                                                // skipped.
                                                if (messageClass.Equals("IPM.Note") || messageClass.Equals("IPM.NOTE") || messageClass.Equals("IPM.Post"))
                                                {
                                                    var m_message = m_OLM.ExtractMapiMessage(obj);
                                                    GetEmailFromMapimessage(m_message);
                                                }
                                                else if (messageClass.Equals("IPM.Contact"))
                                                {
                                                    if (m_BoolContact)
                                                    {
                                                        // The contact is extracted from the archive,
                                                        // converted to its typed item and cast in one step.
                                                        MapiContact contactItem = (MapiContact)m_OLM.ExtractMapiMessage(obj).ToMapiMessageItem();
                                                        try
                                                        {
                                                            var v = contactItem.ElectronicAddresses.Email1.EmailAddress;
                                                            if (v != null)
                                                            {
                                                                add_address_to_list(v, "Contact");
                                                            }
                                                        }
                                                        catch (Exception exxx)
                                                        {
                                                            WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                            string strMessage = exxx.Message;
                                                        }
                                                        try
                                                        {
                                                            var v = contactItem.ElectronicAddresses.Email2.EmailAddress;
                                                            if (v != null)
                                                            {
                                                                add_address_to_list(v, "Contact");
                                                            }
                                                        }
                                                        catch (Exception exxx)
                                                        {
                                                            WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                            string strMessage = exxx.Message;
                                                        }
                                                        try
                                                        {
                                                            var v = contactItem.ElectronicAddresses.Email3.EmailAddress;
                                                            if (v != null)
                                                            {
                                                                add_address_to_list(v, "Contact");
                                                            }
                                                        }
                                                        catch (Exception exxx)
                                                        {
                                                            WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                            string strMessage = exxx.Message;
                                                        }
                                                    }
                                                }
                                                else if (messageClass.Equals("IPM.DistList"))
                                                {
                                                    if (m_BoolContact)
                                                    {
                                                        // Members of an OLM distribution list are added to
                                                        // the Contact bucket.
                                                        MapiDistributionList mdl = (MapiDistributionList)m_OLM.ExtractMapiMessage(obj).ToMapiMessageItem();

                                                        try
                                                        {
                                                            if (mdl.Members.Count > 0)
                                                            {
                                                                foreach (MapiDistributionListMember member in mdl.Members)
                                                                {
                                                                    if (member.EmailAddress != null)
                                                                    {
                                                                        add_address_to_list(member.EmailAddress, "Contact");
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        catch (Exception exxx)
                                                        {
                                                            WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                            string strMessage = exxx.Message;
                                                        }
                                                    }
                                                }
                                                else if (messageClass.Equals("IPM.Task"))
                                                {
                                                    if (m_BoolTask)
                                                    {
                                                        // OLM tasks give attendees and recipients, each in
                                                        // its own try.
                                                        MapiTask tempItem = (MapiTask)m_OLM.ExtractMapiMessage(obj).ToMapiMessageItem();
                                                        try
                                                        {
                                                            foreach (var item in tempItem.Users.Attendees)
                                                            {
                                                                if (item.EmailAddress != null)
                                                                {
                                                                    add_address_to_list(item.EmailAddress, "Task");
                                                                }
                                                            }
                                                        }
                                                        catch (Exception exxx)
                                                        {
                                                            WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                            string strMessage = exxx.Message;
                                                        }
                                                        try
                                                        {
                                                            foreach (var item in tempItem.Recipients)
                                                            {
                                                                if (item.EmailAddress != null)
                                                                {
                                                                    add_address_to_list(item.EmailAddress, "Task");
                                                                }
                                                            }
                                                        }
                                                        catch (Exception exxx)
                                                        {
                                                            WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                            string strMessage = exxx.Message;
                                                        }
                                                    }
                                                }
                                                else if (messageClass.Equals("IPM.Appointment"))
                                                {
                                                    if (m_BoolCalendar)
                                                    {
                                                        // OLM appointments give organizer, recipients and
                                                        // attendees.
                                                        MapiCalendar calendar = (MapiCalendar)m_OLM.ExtractMapiMessage(obj).ToMapiMessageItem();
                                                        try
                                                        {
                                                            string tempMailAddress = calendar.Organizer.EmailAddress;
                                                            if (tempMailAddress != null)
                                                            {
                                                                add_address_to_list(tempMailAddress, "Calendar");
                                                            }
                                                        }
                                                        catch (Exception exxx)
                                                        {
                                                            WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                            string strMessage = exxx.Message;
                                                        }

                                                        try
                                                        {
                                                            foreach (var item in calendar.Recipients)
                                                            {
                                                                if (item.EmailAddress != null)
                                                                {
                                                                    add_address_to_list(item.EmailAddress, "Calendar");
                                                                }
                                                            }
                                                        }
                                                        catch (Exception exxx)
                                                        {
                                                            WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                            string strMessage = exxx.Message;
                                                        }
                                                        try
                                                        {
                                                            foreach (var item in calendar.Attendees.AppointmentRecipients)
                                                            {
                                                                if (item.EmailAddress != null)
                                                                {
                                                                    add_address_to_list(item.EmailAddress, "Calendar");
                                                                }
                                                            }
                                                        }
                                                        catch (Exception exxx)
                                                        {
                                                            WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                            string strMessage = exxx.Message;
                                                        }
                                                    }
                                                }
                                                else if (messageClass.Equals("IPM.Activity"))
                                                {
                                                    if (m_BoolJournal)
                                                    {
                                                        // OLM journal entries give their BCC recipients
                                                        // only.
                                                        MapiJournal journal = (MapiJournal)m_OLM.ExtractMapiMessage(obj).ToMapiMessageItem();
                                                        try
                                                        {
                                                            if (journal.Recipients.Count > 0)
                                                            {
                                                                foreach (var subItem in journal.Recipients)
                                                                {
                                                                    MapiRecipientType mapirecipienttype = subItem.RecipientType;
                                                                    if (mapirecipienttype.Equals(MapiRecipientType.MAPI_BCC))
                                                                    {
                                                                        string tempMailAddress = subItem.EmailAddress;
                                                                        if (tempMailAddress != null)
                                                                        {
                                                                            add_address_to_list(tempMailAddress, "Journal");
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        catch (Exception exxx)
                                                        {
                                                            WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                            string strMessage = exxx.Message;
                                                        }
                                                    }
                                                }
                                                }
                                                catch (Exception exx)
                                                {
                                                    WriteLog(DateTime.Now.ToString() + "___" + exx.Message + "\n" + exx.StackTrace + "\n______________________________________\n\n\n");
                                                }
                                            }
                                        }
                                        // Saved in the chosen format, only in per-folder mode.
                                        if (ExtractEmailAddresses.m_BoolFilePerFolder)
                                        {
                                            if (m_SaveFormat == "outlook") save_email_addressescsv(fname); else save_email_addresses(fname);
                                        }
                                    }
                                }
                                else if (objGS.Type.Equals("MBOX File"))
                                {
                                    // Recording for a single MBOX file reached as a child node,
                                    // under the same rules and the same encrypted format as the
                                    // other recordings.
                                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && objGS.Type.Equals("MBOX File"))
                                    {
                                        if (!CForLaunchUp.m_UsedFiles.Contains(objGS.RootID))
                                        {
                                            RegistryKey rkLm = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                            if (rkLm == null)
                                            {
                                                rkLm = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                            }
                                            RegistryKey rkCu = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                                            CForLaunchUp.m_UsedFiles.Add(objGS.RootID);
                                            string ent = "";
                                            foreach (var item in CForLaunchUp.m_UsedFiles)
                                            {
                                                string entt = item;
                                                entt = AesOperation.Encrypt(entt, funToIV(), funToAESKEY());
                                                if (ent == "")
                                                {
                                                    ent = entt;
                                                }
                                                else
                                                {
                                                    ent = ent + "_" + entt;
                                                }
                                            }
                                            ent = AesOperation.Encrypt(ent, funToIV(), funToAESKEY());

                                            rkLm.SetValue("v11", ent);
                                            rkCu.SetValue("v11", ent);
                                        }
                                    }
                                    labelMigratingFolder.Invoke(new MethodInvoker(() =>
                                    {
                                        labelMigratingFolder.Text = objGS.Path;
                                    }));

                                    labelMigratingFolder.Invoke(new MethodInvoker(() =>
                                    {
                                        toolTip1.SetToolTip(labelMigratingFolder, objGS.Path);
                                    }));

                                    // funToReadMBOX returns the file's messages as a collection.
                                    // Its Count is taken next, and each entry is turned into a
                                    // MapiMessage in the loop.
                                    var eml = funToReadMBOX(objGS.Path);

                                    int iCount = eml.Count;
                                    // The output path gets one more level: the last dot-separated
                                    // part of the file name. inbox.mbox adds mbox, and a name with
                                    // no dot, such as Inbox, adds Inbox.
                                    string[] strSplit = objGS.Path.Split('\\');
                                    string strSPath;
                                    // A bare block holds the MBOX work. Its braces only scope the
                                    // statements inside and add no condition.
                                    string[] strSPathSplit;
                                    {
                                        strSPath = strSplit[strSplit.Length - 1];
                                        strSPathSplit = strSPath.Split('.');
                                        strSPath = strSPathSplit[strSPathSplit.Length - 1];
                                        strPath = strPath + "\\" + strSPath;
                                        if (ExtractEmailAddresses.m_BoolFilePerFolder)
                                        {
                                            // The output location is created from the extended
                                            // path and the message count.
                                            fname = strToCreateDirectory(strPath, iCount);
                                        }

                                        // An MBOX file with no messages creates the output
                                        // location in per-folder mode but writes nothing to it.
                                        if (iCount > 0)
                                        {
                                            // i counts from 0 here, and the trial test is i == 25,
                                            // so messages 0 to 24 are read, the same 25 as the
                                            // one-based loops.
                                            var i = 0;
                                            progressBar1.Invoke(new MethodInvoker(() =>
                                            {
                                                progressBar1.Maximum = iCount;
                                            }));

                                            foreach (var singleEml in eml)
                                            {
                                                try
                                                {
                                                    if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                                    {
                                                        if (i == 25)
                                                        {
                                                            break;
                                                        }
                                                    }
                                                    // The bar value runs from 0 to iCount - 1, so the
                                                    // bar is one step short of full when the last
                                                    // message is reached.
                                                    progressBar1.Invoke(new MethodInvoker(() =>
                                                    {
                                                        progressBar1.Value = i;
                                                    }));

                                                    label1.Invoke(new MethodInvoker(() =>
                                                    {
                                                        label1.Text = "Extracting item No.- " + i + " of " + iCount;
                                                    }));
                                                    // Each parsed message is converted to a MapiMessage
                                                    // so that the same class routing applies as for
                                                    // file-based sources.
                                                    var msg = Aspose.Email.Mapi.MapiMessage.FromMailMessage(singleEml);

                                                    string messageClass = msg.MessageClass;
                                                    // Messages converted from MBOX are routed by class,
                                                    // and unmatched classes fall back to the general
                                                    // reader below.
                                                    if (messageClass.Equals("IPM.Note") || messageClass.Equals("IPM.NOTE") || messageClass.Equals("IPM.Post"))
                                                    {
                                                        MapiMessage tempMsg1 = msg;
                                                        GetEmailFromMapimessage(tempMsg1);
                                                    }
                                                    else if (messageClass.Equals("IPM.Contact"))
                                                    {
                                                        if (m_BoolContact)
                                                        {
                                                            // Contact addresses come from the converted item's
                                                            // three slots.
                                                            MapiContact contactItem = (MapiContact)msg.ToMapiMessageItem();
                                                            try
                                                            {
                                                                var v = contactItem.ElectronicAddresses.Email1.EmailAddress;
                                                                if (v != null)
                                                                {
                                                                    add_address_to_list(v, "Contact");
                                                                }
                                                            }
                                                            catch (Exception exxx)
                                                            {
                                                                WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                                string strMessage = exxx.Message;
                                                            }
                                                            try
                                                            {
                                                                var v = contactItem.ElectronicAddresses.Email2.EmailAddress;
                                                                if (v != null)
                                                                {
                                                                    add_address_to_list(v, "Contact");
                                                                }
                                                            }
                                                            catch (Exception exxx)
                                                            {
                                                                WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                                string strMessage = exxx.Message;
                                                            }
                                                            try
                                                            {
                                                                var v = contactItem.ElectronicAddresses.Email3.EmailAddress;
                                                                if (v != null)
                                                                {
                                                                    add_address_to_list(v, "Contact");
                                                                }
                                                            }
                                                            catch (Exception exxx)
                                                            {
                                                                WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                                string strMessage = exxx.Message;
                                                            }
                                                        }
                                                    }
                                                    else if (messageClass.Equals("IPM.DistList"))
                                                    {
                                                        if (m_BoolContact)
                                                        {
                                                            // Distribution list members of the converted item go
                                                            // to the Contact bucket.
                                                            MapiDistributionList mdl = (MapiDistributionList)msg.ToMapiMessageItem();
                                                            try
                                                            {
                                                                if (mdl.Members.Count > 0)
                                                                {
                                                                    foreach (MapiDistributionListMember member in mdl.Members)
                                                                    {
                                                                        if (member.EmailAddress != null)
                                                                        {
                                                                            add_address_to_list(member.EmailAddress, "Contact");
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception exxx)
                                                            {
                                                                WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                                string strMessage = exxx.Message;
                                                            }
                                                        }
                                                    }
                                                    else if (messageClass.Equals("IPM.Task"))
                                                    {
                                                        if (m_BoolTask)
                                                        {
                                                            // Task attendees and recipients of the converted
                                                            // item go to the Task bucket.
                                                            MapiTask tempItem = (MapiTask)msg.ToMapiMessageItem();
                                                            try
                                                            {
                                                                foreach (var item in tempItem.Users.Attendees)
                                                                {
                                                                    if (item.EmailAddress != null)
                                                                    {
                                                                        add_address_to_list(item.EmailAddress, "Task");
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception exxx)
                                                            {
                                                                WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                                string strMessage = exxx.Message;
                                                            }
                                                            try
                                                            {
                                                                foreach (var item in tempItem.Recipients)
                                                                {
                                                                    if (item.EmailAddress != null)
                                                                    {
                                                                        add_address_to_list(item.EmailAddress, "Task");
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception exxx)
                                                            {
                                                                WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                                string strMessage = exxx.Message;
                                                            }
                                                        }
                                                    }
                                                    else if (messageClass.Equals("IPM.Appointment"))
                                                    {
                                                        if (m_BoolCalendar)
                                                        {
                                                            // Calendar sources of the converted item are the
                                                            // organizer, recipients and attendees.
                                                            MapiCalendar calendar = (MapiCalendar)msg.ToMapiMessageItem();
                                                            try
                                                            {
                                                                string tempMailAddress = calendar.Organizer.EmailAddress;
                                                                if (tempMailAddress != null)
                                                                {
                                                                    add_address_to_list(tempMailAddress, "Calendar");
                                                                }
                                                            }
                                                            catch (Exception exxx)
                                                            {
                                                                WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                                string strMessage = exxx.Message;
                                                            }

                                                            try
                                                            {
                                                                foreach (var item in calendar.Recipients)
                                                                {
                                                                    if (item.EmailAddress != null)
                                                                    {
                                                                        add_address_to_list(item.EmailAddress, "Calendar");
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception exxx)
                                                            {
                                                                WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                                string strMessage = exxx.Message;
                                                            }
                                                            try
                                                            {
                                                                foreach (var item in calendar.Attendees.AppointmentRecipients)
                                                                {
                                                                    if (item.EmailAddress != null)
                                                                    {
                                                                        add_address_to_list(item.EmailAddress, "Calendar");
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception exxx)
                                                            {
                                                                WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                                string strMessage = exxx.Message;
                                                            }
                                                        }
                                                    }
                                                    else if (messageClass.Equals("IPM.Activity"))
                                                    {
                                                        if (m_BoolJournal)
                                                        {
                                                            // BCC recipients of converted journal entries go to
                                                            // the Journal bucket.
                                                            MapiJournal journal = (MapiJournal)msg.ToMapiMessageItem();
                                                            try
                                                            {
                                                                if (journal.Recipients.Count > 0)
                                                                {
                                                                    foreach (var subItem in journal.Recipients)
                                                                    {
                                                                        MapiRecipientType mapirecipienttype = subItem.RecipientType;
                                                                        if (mapirecipienttype.Equals(MapiRecipientType.MAPI_BCC))
                                                                        {
                                                                            string tempMailAddress = subItem.EmailAddress;
                                                                            if (tempMailAddress != null)
                                                                            {
                                                                                add_address_to_list(tempMailAddress, "Journal");
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            catch (Exception exxx)
                                                            {
                                                                WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                                string strMessage = exxx.Message;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Unmatched classes from MBOX are read as ordinary
                                                        // mail.
                                                        MapiMessage tempMsg1 = msg;
                                                        GetEmailFromMapimessage(tempMsg1);
                                                    }

                                                }
                                                catch (Exception exx)
                                                {
                                                    WriteLog(DateTime.Now.ToString() + "___" + exx.Message + "\n" + exx.StackTrace + "\n______________________________________\n\n\n");
                                                }
                                                i++;
                                            }
                                            // The MBOX file is saved in per-folder mode, but only
                                            // when it held messages.
                                            if (ExtractEmailAddresses.m_BoolFilePerFolder)
                                            {
                                                if (m_SaveFormat == "outlook")
                                                {
                                                    save_email_addressescsv(fname);
                                                }
                                                else
                                                {
                                                    save_email_addresses(fname);
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (objGS.Type.Equals("Outlook"))
                                {
                                    // Any existing session is closed, and the chosen profile is
                                    // logged on afresh for each Outlook folder read inline.
                                    if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn)
                                    {
                                        MainFormCustom.m_NS.Logoff();
                                    }

                                    // MainFormCustom.m_ChoosedProfile names the profile to open.
                                    MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile);

                                    // The store is found by StoreId and the folder within it by
                                    // Id, both taken from the node's tag.
                                    RDOFolder fd = MainFormCustom.m_NS.GetStoreFromID(objGS.StoreId).GetFolderFromID(objGS.Id);

                                    RDOItems ss = null;

                                    ss = fd.Items;
                                    // iTotal is the folder's full item count, capped to 25 below
                                    // on trial copies.
                                    var iTotal = ss.Count;
                                    if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                    {
                                        // A trial folder with 100 items is read as 25. One with 10
                                        // items keeps its count.
                                        if (iTotal > 25)
                                        {
                                            iTotal = 25;
                                        }
                                        else
                                        {
                                            iTotal = ss.Count;
                                        }
                                    }
                                    if (ExtractEmailAddresses.m_BoolFilePerFolder)
                                    {
                                        fname = strToCreateDirectory(strPath, iTotal);
                                    }
                                    // An empty Outlook folder skips the loop and the save, but the
                                    // logoff at the end still runs.
                                    if (iTotal > 0)
                                    {
                                        progressBar1.Invoke(new MethodInvoker(() =>
                                        {
                                            progressBar1.Maximum = iTotal;
                                        }));

                                        // The same chunking as above, but the indexes start at 1.
                                        // With 2500 items, the chunks run 1 to 1000, 1001 to 2000
                                        // and 2001 to 2500. A trial cap of 25 gives a single chunk
                                        // from 1 to 25.
                                        int iTotalFor = iTotal / 1000;
                                        int iRemainingFor = iTotal % 1000;
                                        int iloopFor1 = 0;
                                        int iTotalLoop = 0;
                                        if (iTotalFor == 0)
                                        {
                                            iTotalLoop = 1;
                                        }
                                        else
                                        {
                                            if (iRemainingFor != 0)
                                            {
                                                iTotalLoop = iTotalFor + 1;
                                            }
                                            else
                                            {
                                                iTotalLoop = iTotalFor;
                                            }
                                        }
                                        for (iloopFor1 = 0; iTotalLoop > iloopFor1; iloopFor1++)
                                        {
                                            if (m_bool)
                                                break;

                                            int iStart = 0;
                                            int iEnd = 0;
                                            if ((iTotalLoop - 1) == iloopFor1)
                                            {
                                                if (iRemainingFor != 0)
                                                {
                                                    // The + 1 shifts each chunk to one-based positions.
                                                    // The last chunk of 2500 items starts at 2001 and
                                                    // stops before 2501.
                                                    iStart = (iloopFor1 * 1000) + 1;
                                                    iEnd = iStart + iRemainingFor;
                                                }
                                                else
                                                {
                                                    iStart = (iloopFor1 * 1000) + 1;
                                                    iEnd = iStart + 1000;
                                                }
                                            }
                                            else
                                            {
                                                iStart = (iloopFor1 * 1000) + 1;
                                                iEnd = iStart + 1000;
                                            }

                                            // i is a one-based position in the Redemption items
                                            // collection.
                                            for (int i = iStart; i < iEnd; i++)
                                            {
                                                try
                                                {
                                                    // The abort flag is checked inside the per-item try,
                                                    // so the break leaves the chunk loop directly.
                                                    if (m_bool)
                                                        break;
                                                    progressBar1.Invoke(new MethodInvoker(() =>
                                                    {
                                                        // The bar is set to the one-based position, which
                                                        // reaches iTotal exactly on the last item.
                                                        progressBar1.Value = i;
                                                    }));

                                                    label1.Invoke(new MethodInvoker(() =>
                                                    {
                                                        label1.Text = "Extracting item No.- " + i + " of " + iTotal;
                                                    }));

                                                    // Items are fetched by one-based position from the
                                                    // collection.
                                                    RDOMail email = ss[i];

                                                    // Live-profile items are not routed by class here.
                                                    // The whole RDOMail goes to GetEmailAndAddEX.
                                                    GetEmailAndAddEX(email);
                                                }
                                                catch (Exception ecx)
                                                {
                                                    WriteLog(DateTime.Now.ToString() + "___" + ecx.Message + "\n" + ecx.StackTrace + "\n______________________________________\n\n\n");
                                                }
                                            }
                                        }
                                        // Per-folder save for the live folder, done before the
                                        // session is closed.
                                        if (ExtractEmailAddresses.m_BoolFilePerFolder)
                                        {
                                            if (m_SaveFormat == "outlook")
                                            {
                                                save_email_addressescsv(fname);
                                            }
                                            else
                                            {
                                                save_email_addresses(fname);
                                            }
                                        }

                                    }

                                    // The session is closed after each inline Outlook folder, so
                                    // the next folder logs on again.
                                    if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn)
                                    {
                                        MainFormCustom.m_NS.Logoff();
                                    }
                                }
                                else if (objGS.Type.Equals("EML File"))
                                {
                                    // Single-file nodes use the same search routine whether or not
                                    // they are ticked whole.
                                    ExportSearchEMLFolderAdd(tr2);
                                }
                                else if (objGS.Type.Equals("EMLX File"))
                                {
                                    ExportSearchEMLXFolderAdd(tr2);
                                }
                                else if (objGS.Type.Equals("MSG File"))
                                {
                                    ExportSearchMSGFolderAdd(tr2);
                                }
                            }
                            else
                            {
                                // A top-level node reached outside state image 1. Only
                                // folder-based sources and MBOX roots are handled here. Stores
                                // such as PST, OLM and Outlook add nothing in this position.
                                string fname = "";
                                // The top-level .eml folder is read exactly like the child branch,
                                // files from its own directory only.
                                if (objGS.Type.Equals("EML Folder"))
                                {
                                    labelMigratingFolder.Invoke(new MethodInvoker(() =>
                                    {
                                        labelMigratingFolder.Text = objGS.Path;
                                    }));

                                    labelMigratingFolder.Invoke(new MethodInvoker(() =>
                                    {
                                        toolTip1.SetToolTip(labelMigratingFolder, objGS.Path);
                                    }));

                                    fname = "";

                                    // As with the child branch, this pattern also catches .emlx
                                    // files through the three-letter extension rule.
                                    string fpth = "*.eml";
                                    string[] fileName = Directory.GetFiles(objGS.Path, fpth);

                                    var iTotal = fileName.Length;
                                    if (ExtractEmailAddresses.m_BoolFilePerFolder)
                                    {
                                        fname = strToCreateDirectory(strPath, iTotal);
                                    }
                                    // One-based counter for progress and the 25-file trial cap.
                                    var i = 1;
                                    progressBar1.Invoke(new MethodInvoker(() =>
                                    {
                                        progressBar1.Maximum = iTotal;
                                    }));

                                    foreach (var fileOrFolder in Directory.GetFiles(objGS.Path, fpth))
                                    {
                                        try
                                        {
                                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                            {
                                                if (i > 25)
                                                {
                                                    break;
                                                }
                                            }

                                            progressBar1.Invoke(new MethodInvoker(() =>
                                            {
                                                progressBar1.Value = i;
                                            }));

                                            label1.Invoke(new MethodInvoker(() =>
                                            {
                                                label1.Text = "Extracting item No.- " + i + " of " + iTotal;
                                            }));

                                            fileOrFolder.Split('\\');
                                            EmlLoadOptions elo = new EmlLoadOptions();
                                            elo.PreserveTnefAttachments = true;
                                            // Long-path prefixing before the load, as in the other
                                            // file branches.
                                            string logfilePath = fileOrFolder;
                                            if ((logfilePath.Length > 248) && !logfilePath.Contains(@"\\?\"))
                                            {
                                                logfilePath = @"\\?\" + logfilePath;
                                            }
                                            MapiMessage msg = MapiMessage.Load(logfilePath, elo);
                                            string messageClass = msg.MessageClass;
                                            // Routing by class, with the general reader as
                                            // fallback for anything unmatched.
                                            if (messageClass.Equals("IPM.Note") || messageClass.Equals("IPM.NOTE") || messageClass.Equals("IPM.Post"))
                                            {
                                                MapiMessage tempMsg1 = msg;
                                                GetEmailFromMapimessage(tempMsg1);
                                            }
                                            else if (messageClass.Equals("IPM.Contact"))
                                            {
                                                if (m_BoolContact)
                                                {
                                                    // Contact slots, each read in its own try.
                                                    MapiContact contactItem = (MapiContact)msg.ToMapiMessageItem();
                                                    try
                                                    {
                                                        var v = contactItem.ElectronicAddresses.Email1.EmailAddress;
                                                        if (v != null)
                                                        {
                                                            add_address_to_list(v, "Contact");
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                    try
                                                    {
                                                        var v = contactItem.ElectronicAddresses.Email2.EmailAddress;
                                                        if (v != null)
                                                        {
                                                            add_address_to_list(v, "Contact");
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                    try
                                                    {
                                                        var v = contactItem.ElectronicAddresses.Email3.EmailAddress;
                                                        if (v != null)
                                                        {
                                                            add_address_to_list(v, "Contact");
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else if (messageClass.Equals("IPM.DistList"))
                                            {
                                                if (m_BoolContact)
                                                {
                                                    // Distribution list members go to the Contact
                                                    // bucket.
                                                    MapiDistributionList mdl = (MapiDistributionList)msg.ToMapiMessageItem();

                                                    try
                                                    {
                                                        if (mdl.Members.Count > 0)
                                                        {
                                                            foreach (MapiDistributionListMember member in mdl.Members)
                                                            {
                                                                if (member.EmailAddress != null)
                                                                {
                                                                    add_address_to_list(member.EmailAddress, "Contact");
                                                                }
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else if (messageClass.Equals("IPM.Task"))
                                            {
                                                if (m_BoolTask)
                                                {
                                                    // Task attendees, then recipients.
                                                    MapiTask tempItem = (MapiTask)msg.ToMapiMessageItem();
                                                    try
                                                    {
                                                        foreach (var item in tempItem.Users.Attendees)
                                                        {
                                                            if (item.EmailAddress != null)
                                                            {
                                                                add_address_to_list(item.EmailAddress, "Task");
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                    try
                                                    {
                                                        foreach (var item in tempItem.Recipients)
                                                        {
                                                            if (item.EmailAddress != null)
                                                            {
                                                                add_address_to_list(item.EmailAddress, "Task");
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else if (messageClass.Equals("IPM.Appointment"))
                                            {
                                                if (m_BoolCalendar)
                                                {
                                                    // Organizer, recipients and attendees of an
                                                    // appointment.
                                                    MapiCalendar calendar = (MapiCalendar)msg.ToMapiMessageItem();
                                                    try
                                                    {
                                                        string tempMailAddress = calendar.Organizer.EmailAddress;
                                                        if (tempMailAddress != null)
                                                        {
                                                            add_address_to_list(tempMailAddress, "Calendar");
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }

                                                    try
                                                    {
                                                        foreach (var item in calendar.Recipients)
                                                        {
                                                            if (item.EmailAddress != null)
                                                            {
                                                                add_address_to_list(item.EmailAddress, "Calendar");
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                    try
                                                    {
                                                        foreach (var item in calendar.Attendees.AppointmentRecipients)
                                                        {
                                                            if (item.EmailAddress != null)
                                                            {
                                                                add_address_to_list(item.EmailAddress, "Calendar");
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else if (messageClass.Equals("IPM.Activity"))
                                            {
                                                if (m_BoolJournal)
                                                {
                                                    // BCC recipients of a journal entry.
                                                    MapiJournal journal = (MapiJournal)msg.ToMapiMessageItem();
                                                    try
                                                    {
                                                        if (journal.Recipients.Count > 0)
                                                        {
                                                            foreach (var subItem in journal.Recipients)
                                                            {
                                                                MapiRecipientType mapirecipienttype = subItem.RecipientType;
                                                                if (mapirecipienttype.Equals(MapiRecipientType.MAPI_BCC))
                                                                {
                                                                    string tempMailAddress = subItem.EmailAddress;
                                                                    if (tempMailAddress != null)
                                                                    {
                                                                        add_address_to_list(tempMailAddress, "Journal");
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Fallback for unmatched classes in a top-level .eml
                                                // folder.
                                                MapiMessage tempMsg1 = msg;
                                                GetEmailFromMapimessage(tempMsg1);
                                            }

                                        }
                                        catch (Exception exx)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exx.Message + "\n" + exx.StackTrace + "\n______________________________________\n\n\n");
                                        }

                                        i++;
                                    }
                                    // Per-folder save for the top-level .eml folder.
                                    if (ExtractEmailAddresses.m_BoolFilePerFolder)
                                    {
                                        if (m_SaveFormat == "outlook")
                                        {
                                            save_email_addressescsv(fname);
                                        }
                                        else
                                        {
                                            save_email_addresses(fname);
                                        }
                                    }
                                }
                                else if (objGS.Type.Equals("EMLX Folder"))
                                {
                                    // The top-level .emlx folder mirrors its child counterpart.
                                    labelMigratingFolder.Invoke(new MethodInvoker(() =>
                                    {
                                        labelMigratingFolder.Text = objGS.Path;
                                    }));

                                    labelMigratingFolder.Invoke(new MethodInvoker(() =>
                                    {
                                        toolTip1.SetToolTip(labelMigratingFolder, objGS.Path);
                                    }));

                                    fname = "";

                                    // An exact four-letter extension, so only .emlx files are
                                    // listed.
                                    string fpth = "*.emlx";
                                    string[] fileName = Directory.GetFiles(objGS.Path, fpth);

                                    var iTotal = fileName.Length;
                                    if (ExtractEmailAddresses.m_BoolFilePerFolder)
                                    {
                                        fname = strToCreateDirectory(strPath, iTotal);
                                    }
                                    var i = 1;
                                    progressBar1.Invoke(new MethodInvoker(() =>
                                    {
                                        progressBar1.Maximum = iTotal;
                                    }));

                                    foreach (var fileOrFolder in Directory.GetFiles(objGS.Path, fpth))
                                    {
                                        try
                                        {
                                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                            {
                                                if (i > 25)
                                                {
                                                    break;
                                                }
                                            }

                                            progressBar1.Invoke(new MethodInvoker(() =>
                                            {
                                                progressBar1.Value = i;
                                            }));

                                            label1.Invoke(new MethodInvoker(() =>
                                            {
                                                label1.Text = "Extracting item No.- " + i + " of " + iTotal;
                                            }));

                                            fileOrFolder.Split('\\');

                                            EmlxLoadOptions emlxlp = new EmlxLoadOptions();
                                            emlxlp.PreserveEmbeddedMessageFormat = true;
                                            string logfilePath = fileOrFolder;
                                            // Long-path prefix for .emlx files at the top level.
                                            if ((logfilePath.Length > 248) && !logfilePath.Contains(@"\\?\"))
                                            {
                                                logfilePath = @"\\?\" + logfilePath;
                                            }
                                            MapiMessage msg = MapiMessage.Load(logfilePath, emlxlp);
                                            string messageClass = msg.MessageClass;
                                            // Routing by class with a fallback, as for the child
                                            // .emlx branch.
                                            if (messageClass.Equals("IPM.Note") || messageClass.Equals("IPM.NOTE") || messageClass.Equals("IPM.Post"))
                                            {
                                                MapiMessage tempMsg1 = msg;
                                                GetEmailFromMapimessage(tempMsg1);
                                            }
                                            else if (messageClass.Equals("IPM.Contact"))
                                            {
                                                if (m_BoolContact)
                                                {
                                                    // Contact slots of a top-level .emlx item.
                                                    MapiContact contactItem = (MapiContact)msg.ToMapiMessageItem();
                                                    try
                                                    {
                                                        var v = contactItem.ElectronicAddresses.Email1.EmailAddress;
                                                        if (v != null)
                                                        {
                                                            add_address_to_list(v, "Contact");
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                    try
                                                    {
                                                        var v = contactItem.ElectronicAddresses.Email2.EmailAddress;
                                                        if (v != null)
                                                        {
                                                            add_address_to_list(v, "Contact");
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                    try
                                                    {
                                                        var v = contactItem.ElectronicAddresses.Email3.EmailAddress;
                                                        if (v != null)
                                                        {
                                                            add_address_to_list(v, "Contact");
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else if (messageClass.Equals("IPM.DistList"))
                                            {
                                                if (m_BoolContact)
                                                {
                                                    // Distribution list members from a top-level .emlx
                                                    // item.
                                                    MapiDistributionList mdl = (MapiDistributionList)msg.ToMapiMessageItem();

                                                    try
                                                    {
                                                        if (mdl.Members.Count > 0)
                                                        {
                                                            foreach (MapiDistributionListMember member in mdl.Members)
                                                            {
                                                                if (member.EmailAddress != null)
                                                                {
                                                                    add_address_to_list(member.EmailAddress, "Contact");
                                                                }
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else if (messageClass.Equals("IPM.Task"))
                                            {
                                                if (m_BoolTask)
                                                {
                                                    // Task attendees and recipients from a top-level
                                                    // .emlx item.
                                                    MapiTask tempItem = (MapiTask)msg.ToMapiMessageItem();
                                                    try
                                                    {
                                                        foreach (var item in tempItem.Users.Attendees)
                                                        {
                                                            if (item.EmailAddress != null)
                                                            {
                                                                add_address_to_list(item.EmailAddress, "Task");
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                    try
                                                    {
                                                        foreach (var item in tempItem.Recipients)
                                                        {
                                                            if (item.EmailAddress != null)
                                                            {
                                                                add_address_to_list(item.EmailAddress, "Task");
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else if (messageClass.Equals("IPM.Appointment"))
                                            {
                                                if (m_BoolCalendar)
                                                {
                                                    // Calendar addresses from a top-level .emlx item.
                                                    MapiCalendar calendar = (MapiCalendar)msg.ToMapiMessageItem();
                                                    try
                                                    {
                                                        string tempMailAddress = calendar.Organizer.EmailAddress;
                                                        if (tempMailAddress != null)
                                                        {
                                                            add_address_to_list(tempMailAddress, "Calendar");
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }

                                                    try
                                                    {
                                                        foreach (var item in calendar.Recipients)
                                                        {
                                                            if (item.EmailAddress != null)
                                                            {
                                                                add_address_to_list(item.EmailAddress, "Calendar");
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                    try
                                                    {
                                                        foreach (var item in calendar.Attendees.AppointmentRecipients)
                                                        {
                                                            if (item.EmailAddress != null)
                                                            {
                                                                add_address_to_list(item.EmailAddress, "Calendar");
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else if (messageClass.Equals("IPM.Activity"))
                                            {
                                                if (m_BoolJournal)
                                                {
                                                    // Journal BCC addresses from a top-level .emlx item.
                                                    MapiJournal journal = (MapiJournal)msg.ToMapiMessageItem();
                                                    try
                                                    {
                                                        if (journal.Recipients.Count > 0)
                                                        {
                                                            foreach (var subItem in journal.Recipients)
                                                            {
                                                                MapiRecipientType mapirecipienttype = subItem.RecipientType;
                                                                if (mapirecipienttype.Equals(MapiRecipientType.MAPI_BCC))
                                                                {
                                                                    string tempMailAddress = subItem.EmailAddress;
                                                                    if (tempMailAddress != null)
                                                                    {
                                                                        add_address_to_list(tempMailAddress, "Journal");
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Unmatched classes in a top-level .emlx folder are
                                                // read as mail.
                                                MapiMessage tempMsg1 = msg;
                                                GetEmailFromMapimessage(tempMsg1);
                                            }

                                        }
                                        catch (Exception exx)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exx.Message + "\n" + exx.StackTrace + "\n______________________________________\n\n\n");
                                        }

                                        i++;
                                    }
                                    // Per-folder save for the top-level .emlx folder.
                                    if (ExtractEmailAddresses.m_BoolFilePerFolder)
                                    {
                                        if (m_SaveFormat == "outlook")
                                        {
                                            save_email_addressescsv(fname);
                                        }
                                        else
                                        {
                                            save_email_addresses(fname);
                                        }
                                    }
                                }
                                else if (objGS.Type.Equals("MSG Folder"))
                                {
                                    // The top-level .msg folder keeps the child branch's
                                    // behaviour, including the absence of a fallback for unmatched
                                    // classes.
                                    labelMigratingFolder.Invoke(new MethodInvoker(() =>
                                    {
                                        labelMigratingFolder.Text = objGS.Path;
                                    }));

                                    labelMigratingFolder.Invoke(new MethodInvoker(() =>
                                    {
                                        toolTip1.SetToolTip(labelMigratingFolder, objGS.Path);
                                    }));

                                    // Only top-level .msg files of the folder are listed.
                                    string fpth = "*.msg";
                                    string[] fileName = Directory.GetFiles(objGS.Path, fpth);

                                    var iTotal = fileName.Length;
                                    if (ExtractEmailAddresses.m_BoolFilePerFolder)
                                    {
                                        fname = strToCreateDirectory(strPath, iTotal);
                                    }
                                    // One-based counter shared with the trial cap.
                                    var i = 1;
                                    progressBar1.Invoke(new MethodInvoker(() =>
                                    {
                                        progressBar1.Maximum = iTotal;
                                    }));

                                    foreach (var fileOrFolder in Directory.GetFiles(objGS.Path, fpth))
                                    {
                                        try
                                        {
                                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                            {
                                                if (i > 25)
                                                {
                                                    break;
                                                }
                                            }

                                            progressBar1.Invoke(new MethodInvoker(() =>
                                            {
                                                progressBar1.Value = i;
                                            }));

                                            label1.Invoke(new MethodInvoker(() =>
                                            {
                                                label1.Text = "Extracting item No.- " + i + " of " + iTotal;
                                            }));

                                            fileOrFolder.Split('\\');
                                            // Default load options, as in the child .msg branch.
                                            MsgLoadOptions mlo = new MsgLoadOptions();
                                            string logfilePath = fileOrFolder;
                                            // Long-path prefix applied before loading the .msg
                                            // file.
                                            if ((logfilePath.Length > 248) && !logfilePath.Contains(@"\\?\"))
                                            {
                                                logfilePath = @"\\?\" + logfilePath;
                                            }
                                            MapiMessage msg = MapiMessage.Load(logfilePath, mlo);
                                            string messageClass = msg.MessageClass;
                                            // Routing by class with no closing else, so unmatched
                                            // .msg items add nothing.
                                            if (messageClass.Equals("IPM.Note") || messageClass.Equals("IPM.NOTE") || messageClass.Equals("IPM.Post"))
                                            {
                                                MapiMessage tempMsg1 = msg;
                                                GetEmailFromMapimessage(tempMsg1);
                                            }
                                            else if (messageClass.Equals("IPM.Contact"))
                                            {
                                                if (m_BoolContact)
                                                {
                                                    // Contact slots of a top-level .msg item.
                                                    MapiContact contactItem = (MapiContact)msg.ToMapiMessageItem();
                                                    try
                                                    {
                                                        var v = contactItem.ElectronicAddresses.Email1.EmailAddress;
                                                        if (v != null)
                                                        {
                                                            add_address_to_list(v, "Contact");
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                    try
                                                    {
                                                        var v = contactItem.ElectronicAddresses.Email2.EmailAddress;
                                                        if (v != null)
                                                        {
                                                            add_address_to_list(v, "Contact");
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                    try
                                                    {
                                                        var v = contactItem.ElectronicAddresses.Email3.EmailAddress;
                                                        if (v != null)
                                                        {
                                                            add_address_to_list(v, "Contact");
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else if (messageClass.Equals("IPM.DistList"))
                                            {
                                                if (m_BoolContact)
                                                {
                                                    // Distribution list members from a top-level .msg
                                                    // item.
                                                    MapiDistributionList mdl = (MapiDistributionList)msg.ToMapiMessageItem();
                                                    try
                                                    {
                                                        if (mdl.Members.Count > 0)
                                                        {
                                                            foreach (MapiDistributionListMember member in mdl.Members)
                                                            {
                                                                if (member.EmailAddress != null)
                                                                {
                                                                    add_address_to_list(member.EmailAddress, "Contact");
                                                                }
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else if (messageClass.Equals("IPM.Task"))
                                            {
                                                if (m_BoolTask)
                                                {
                                                    // Task attendees and recipients from a top-level
                                                    // .msg item.
                                                    MapiTask tempItem = (MapiTask)msg.ToMapiMessageItem();
                                                    try
                                                    {
                                                        foreach (var item in tempItem.Users.Attendees)
                                                        {
                                                            if (item.EmailAddress != null)
                                                            {
                                                                add_address_to_list(item.EmailAddress, "Task");
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                    try
                                                    {
                                                        foreach (var item in tempItem.Recipients)
                                                        {
                                                            if (item.EmailAddress != null)
                                                            {
                                                                add_address_to_list(item.EmailAddress, "Task");
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else if (messageClass.Equals("IPM.Appointment"))
                                            {
                                                if (m_BoolCalendar)
                                                {
                                                    // Calendar addresses from a top-level .msg item.
                                                    MapiCalendar calendar = (MapiCalendar)msg.ToMapiMessageItem();
                                                    try
                                                    {
                                                        string tempMailAddress = calendar.Organizer.EmailAddress;
                                                        if (tempMailAddress != null)
                                                        {
                                                            add_address_to_list(tempMailAddress, "Calendar");
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }

                                                    try
                                                    {
                                                        foreach (var item in calendar.Recipients)
                                                        {
                                                            if (item.EmailAddress != null)
                                                            {
                                                                add_address_to_list(item.EmailAddress, "Calendar");
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                    try
                                                    {
                                                        foreach (var item in calendar.Attendees.AppointmentRecipients)
                                                        {
                                                            if (item.EmailAddress != null)
                                                            {
                                                                add_address_to_list(item.EmailAddress, "Calendar");
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                            else if (messageClass.Equals("IPM.Activity"))
                                            {
                                                if (m_BoolJournal)
                                                {
                                                    // Journal BCC addresses from a top-level .msg item.
                                                    MapiJournal journal = (MapiJournal)msg.ToMapiMessageItem();
                                                    try
                                                    {
                                                        if (journal.Recipients.Count > 0)
                                                        {
                                                            foreach (var subItem in journal.Recipients)
                                                            {
                                                                MapiRecipientType mapirecipienttype = subItem.RecipientType;
                                                                if (mapirecipienttype.Equals(MapiRecipientType.MAPI_BCC))
                                                                {
                                                                    string tempMailAddress = subItem.EmailAddress;
                                                                    if (tempMailAddress != null)
                                                                    {
                                                                        add_address_to_list(tempMailAddress, "Journal");
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    catch (Exception exxx)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + exxx.Message + "\n" + exxx.StackTrace + "\n______________________________________\n\n\n");
                                                        string strMessage = exxx.Message;
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception exx)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + exx.Message + "\n" + exx.StackTrace + "\n______________________________________\n\n\n");
                                        }

                                        i++;
                                    }
                                    // Per-folder save for the top-level .msg folder.
                                    if (ExtractEmailAddresses.m_BoolFilePerFolder)
                                    {
                                        if (m_SaveFormat == "outlook")
                                        {
                                            save_email_addressescsv(fname);
                                        }
                                        else
                                        {
                                            save_email_addresses(fname);
                                        }
                                    }
                                }
                                else if (objGS.Type == "MBOX Root Folder" || objGS.Type == "MBOX Folder")
                                {
                                    // A top-level MBOX node outside state image 1 goes to the same
                                    // MBOX routine with the prepared output path.
                                    ExportMBOXFolderAdd(strPath, objGS.Path);
                                }
                            }
                        }
                    }
                }
                // Dropped again once all nodes are done, whatever state the branches left it in.
                objPST = null;
                // The final status depends only on the abort flag. Either way the button turns to
                // Done and the bar is filled.
                if (m_bool)
                {
                    label1.Invoke(new MethodInvoker(() =>
                    {
                        label1.Text = "Data extraction aborted by the user.";
                    }));

                    button1.Invoke(new MethodInvoker(() =>
                    {
                        button1.Text = "Done";
                    }));

                    // A Maximum of 0 would let the bar look empty even when full, so it is raised
                    // to 1 and then filled. This happens when the last node never set a maximum.
                    if (progressBar1.Maximum == 0)
                    {
                        progressBar1.Invoke(new MethodInvoker(() =>
                        {
                            progressBar1.Maximum = 1;
                        }));

                        progressBar1.Invoke(new MethodInvoker(() =>
                        {
                            progressBar1.Value = progressBar1.Maximum;
                        }));
                    }
                    else
                    {
                        // When a maximum was set, the bar jumps to it even if the last folder
                        // stopped early through an abort or the trial cap.
                        progressBar1.Invoke(new MethodInvoker(() =>
                        {
                            progressBar1.Value = progressBar1.Maximum;
                        }));
                    }
                }
                else
                {
                    // The normal end, reached whether or not any addresses were found.
                    label1.Invoke(new MethodInvoker(() =>
                    {
                        label1.Text = "Extraction Completed.";
                    }));

                    button1.Invoke(new MethodInvoker(() =>
                    {
                        button1.Text = "Done";
                    }));

                    // The same zero-maximum handling as in the abort path, so the bar always ends
                    // full.
                    if (progressBar1.Maximum == 0)
                    {
                        progressBar1.Invoke(new MethodInvoker(() =>
                        {
                            progressBar1.Maximum = 1;
                        }));

                        progressBar1.Invoke(new MethodInvoker(() =>
                        {
                            progressBar1.Value = progressBar1.Maximum;
                        }));
                    }
                    else
                    {
                        progressBar1.Invoke(new MethodInvoker(() =>
                        {
                            progressBar1.Value = progressBar1.Maximum;
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                // Last-resort handler for anything not caught inside the loops, such as a failure
                // in opening an OLM archive or a live folder. Both arms log the message and
                // stack trace, and the dialog is then marked as stopped so that it can be closed.
                if (ex.Message.Contains("is not supported by now") || ex.Message == "Unable to read beyond the end of the stream." || ex.Message.Contains("Invalid"))
                {
                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                }
                else
                {
                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                }
                label1.Invoke(new Action(() => { label1.Text = "Extraction stopped due to an error."; }));
                button1.Invoke(new Action(() => { button1.Text = "Done"; }));
            }
        }
    }
}
