/*
 * Three toolbar handlers, for export, attachment extraction and email-address extraction, share
 * one flow. Each collects the checked tree nodes and warns trial users about the per-folder item
 * cap. It then tests the checked source files against the license's remaining file count and size,
 * publishes the selection in m_List and m_ListRoot, disposes m_PS and opens its own modal dialog.
 * The license test runs only for a licensed, unexpired copy, so trial and expired copies skip it.
 * Any exception ends the handler in an error box.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

using Aspose.Email.Storage.Pst;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        /// <summary>
        /// Starts an export of the checked folders. Unlike the other two handlers it leaves
        /// m_Choosed unchanged, so that field keeps whatever value an earlier run set.
        /// </summary>
        private void buttonExport_Click(object sender, EventArgs e)
        {
            try
            {
                // Cleared first, so an early return below (nothing checked, license refusal)
                // leaves no selection from an earlier run in m_List or m_ListRoot.
                m_List = null;
                m_ListRoot = null;
                List<TreeNode> EnteredSelected = new List<TreeNode>();
                FindCheckedNodes(EnteredSelected, treeView1.Nodes);

                // Nothing checked means a notice and a return, before any license test, disposal
                // or dialog.
                if (EnteredSelected.Count <= 0)
                {
                    MessageBox.Show(this, "Please select at least one folder to continue.", "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // The trial notice is informational only; the handler carries on after it is
                // closed.
                if (CForLaunchUp.m_bFreeVersion)
                {
                    MessageBox.Show(this, "Trial version allows to export 25 items per folder. \nTo export complete data, purchase the full license.", "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                List<TreeNode> mboxSelectFile = new List<TreeNode>();

                FindCheckedNodesMboxFile(mboxSelectFile, treeView1.Nodes);

                List<TreeNode> ListOfRoot = new List<TreeNode>();
                List<TreeNode> ListForChekedRootFile = new List<TreeNode>();

                // Two root lists are gathered from the whole tree: one feeds the file count and
                // the other the size total tested below.
                FindRootNodesForFile(ListOfRoot, treeView1.Nodes);
                FindRootNodesForSize(ListForChekedRootFile, treeView1.Nodes);

                List<TreeNode> ListSelectedFileRoot = new List<TreeNode>();
                List<TreeNode> ListSelectedSizeRoot = new List<TreeNode>();

                FindCheckedRootNodesFile(ListSelectedFileRoot, ListOfRoot);
                FindCheckedRootNodesFile(ListSelectedSizeRoot, ListForChekedRootFile);
                // Checked MBOX file nodes are appended to the checked file roots, so they count
                // against the file allowance as well.
                ListSelectedFileRoot.AddRange(mboxSelectFile);
                long nSizeForTotalUsedFile = FindCheckedRootNodesSize(ListForChekedRootFile);
                // The count starts at all checked roots, MBOX files included, and is reduced below
                // for files already charged to the license.
                int nUsedFileCount = ListSelectedFileRoot.Count;

                if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                {
                    if (CForLaunchUp.m_UsedFiles.Count > 0)
                    {
                        foreach (TreeNode tn1 in ListSelectedFileRoot)
                        {
                            FolderIdGetSet objTreeNode = (FolderIdGetSet)tn1.Tag;
                            // Roots whose RootID is already in m_UsedFiles are not counted again;
                            // for example, four checked roots, two of them already used, leave
                            // nUsedFileCount at 2.
                            if (CForLaunchUp.m_UsedFiles.Contains(objTreeNode.RootID))
                            {
                                nUsedFileCount--;
                            }
                        }
                    }

                    // m_nTotalSize is scaled from gigabytes to bytes, and the 1024L literals keep
                    // the product in long arithmetic, so a value of 2 gives 2147483648 without int
                    // overflow.
                    long TotalLicenseGiveSize = CForLaunchUp.m_nTotalSize * 1024L * 1024L * 1024L;

                    // Blocks when more new files are checked than remain, or when the checked size
                    // exceeds the bytes left. For example, m_nTotalFile 5 with 3 used leaves 2, so
                    // 3 new files block but 2 pass.
                    if (nUsedFileCount > (CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count) || (TotalLicenseGiveSize - CForLaunchUp.m_UsedSize) < nSizeForTotalUsedFile)
                    {
                        // With no files or no bytes left the user gets a flat refusal rather than
                        // the buy prompt.
                        if ((CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count) == 0 || (TotalLicenseGiveSize - CForLaunchUp.m_UsedSize) == 0)
                        {
                            MessageBox.Show(this, "License limits exceeded. Please upgrade the license.", "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }
                        // The remaining bytes are shown in three truncated units: 1073741824 bytes
                        // left gives kb 1048576, mb 1024 and gb 1, while 500 MB left shows gb 0.
                        long kb = (TotalLicenseGiveSize - CForLaunchUp.m_UsedSize) / 1024;
                        long mb = kb / 1024;
                        long gb = mb / 1024;

                        if (MessageBox.Show(this, "Currently your license has limit for " + (CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count) +
                            " files and [" + kb + "KB= " + mb + "MB= " + gb + "GB].\nNeed to buy the license for additional files.\nDo you want to buy?", "Kernel EML Viewer", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                        {
                            // Yes opens the upgrade page through the shell; either answer then
                            // returns without exporting.
                            Process.Start("https://www.softwarevendor.example/eml-viewer.html#upgrade");
                        }
                        return;
                    }
                }

                List<TreeNode> ListOfRoot1 = new List<TreeNode>();
                List<TreeNode> ListForChekedRootFileSend = new List<TreeNode>();
                List<TreeNode> ListforMBOXSend = new List<TreeNode>();

                // The roots are gathered again with the Send variants, this time with MBOX roots
                // as a list of their own; these lists, not the ones used for the license test,
                // make up m_ListRoot.
                FindRootNodesForFile(ListOfRoot1, treeView1.Nodes);
                FindRootNodesForMBOX(ListforMBOXSend, treeView1.Nodes);
                FindRootNodesForSizeSend(ListForChekedRootFileSend, treeView1.Nodes);

                List<TreeNode> ListSelectedFileRootSend = new List<TreeNode>();
                List<TreeNode> ListSelectedSizeRootSend = new List<TreeNode>();
                List<TreeNode> ListSelectedMBOXRootSend = new List<TreeNode>();

                FindCheckedRootNodesFile(ListSelectedFileRootSend, ListOfRoot1);
                FindCheckedRootNodesFile(ListSelectedSizeRootSend, ListForChekedRootFileSend);
                FindCheckedRootNodesFile(ListSelectedMBOXRootSend, ListforMBOXSend);

                // The selection is published only after every check has passed: m_List gets the
                // checked nodes, and m_ListRoot gets the checked file, size and MBOX roots in that
                // order.
                m_List = EnteredSelected;
                m_ListRoot = new List<TreeNode>();

                m_ListRoot.AddRange(ListSelectedFileRootSend);
                m_ListRoot.AddRange(ListSelectedSizeRootSend);
                m_ListRoot.AddRange(ListSelectedMBOXRootSend);

                // The (object) cast makes this a plain reference test that ignores any == overload
                // on the storage type.
                if ((object)m_PS != null)
                {
                    // The storage held in m_PS is released before the dialog opens.
                    m_PS.Dispose();
                }

                // ShowDialog blocks until the dialog closes, and using then disposes it.
                using (ExportFileDialogMain efd = new ExportFileDialogMain())
                {
                    efd.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // Failures in the tree walks, the license test or the dialog are reported only by
                // this message box; nothing is retried.
                MessageBox.Show(this, ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Same checks and flow as buttonExport_Click, but it marks the run as an attachment
        /// extraction in m_Choosed and opens ExtractAttachments.
        /// </summary>
        private void buttonAttachment_Click(object sender, EventArgs e)
        {
            try
            {
                // The static m_BoolFolderOpen on ExtractAttachments is reset before every run, so
                // the value from a previous run is not carried into this one.
                ExtractAttachments.m_BoolFolderOpen = false;
                m_List = null;
                // Set before the null checks and early returns, so m_Choosed reads "Attachment"
                // even when the handler stops without opening the dialog.
                m_Choosed = "Attachment";
                m_ListRoot = null;
                List<TreeNode> EnteredSelected = new List<TreeNode>();
                FindCheckedNodes(EnteredSelected, treeView1.Nodes);

                if (EnteredSelected.Count <= 0)
                {
                    MessageBox.Show(this, "Please select at least one folder to continue.", "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                if (CForLaunchUp.m_bFreeVersion)
                {
                    // Trial notice only; extraction still goes ahead after it, subject to the
                    // per-folder cap it describes.
                    MessageBox.Show(this, "Trial version allows to extract attachments from 25 items per folder. \nTo extract complete data, purchase the full license.", "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                List<TreeNode> mboxSelectFile = new List<TreeNode>();

                FindCheckedNodesMboxFile(mboxSelectFile, treeView1.Nodes);

                List<TreeNode> ListOfRoot = new List<TreeNode>();
                List<TreeNode> ListForChekedRootFile = new List<TreeNode>();

                FindRootNodesForFile(ListOfRoot, treeView1.Nodes);
                FindRootNodesForSize(ListForChekedRootFile, treeView1.Nodes);

                List<TreeNode> ListSelectedFileRoot = new List<TreeNode>();
                List<TreeNode> ListSelectedSizeRoot = new List<TreeNode>();

                FindCheckedRootNodesFile(ListSelectedFileRoot, ListOfRoot);
                FindCheckedRootNodesFile(ListSelectedSizeRoot, ListForChekedRootFile);
                ListSelectedFileRoot.AddRange(mboxSelectFile);
                long nSizeForTotalUsedFile = FindCheckedRootNodesSize(ListForChekedRootFile);
                int nUsedFileCount = ListSelectedFileRoot.Count;

                if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                {
                    
                    if (CForLaunchUp.m_UsedFiles.Count > 0)
                    {
                        foreach (TreeNode tn1 in ListSelectedFileRoot)
                        {
                            FolderIdGetSet objTreeNode = (FolderIdGetSet)tn1.Tag;
                            if (CForLaunchUp.m_UsedFiles.Contains(objTreeNode.RootID))
                            {
                                // As in buttonExport_Click, a root already charged to the license
                                // is taken off the count of new files.
                                nUsedFileCount--;
                            }
                        }
                    }

                    long TotalLicenseGiveSize = CForLaunchUp.m_nTotalSize * 1024L * 1024L * 1024L;
                    // Same file and size allowance test as in buttonExport_Click, with the same
                    // worked numbers.
                    if (nUsedFileCount > (CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count) || (TotalLicenseGiveSize - CForLaunchUp.m_UsedSize) < nSizeForTotalUsedFile)
                    {
                        if ((CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count) == 0 || (TotalLicenseGiveSize - CForLaunchUp.m_UsedSize) == 0)
                        {
                            MessageBox.Show(this, "License limits exceeded. Please upgrade the license.", "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }
                        long kb = (TotalLicenseGiveSize - CForLaunchUp.m_UsedSize) / 1024;
                        long mb = kb / 1024;
                        long gb = mb / 1024;

                        if (MessageBox.Show(this, "Currently your license has limit for " + (CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count) +
                            " files and [" + kb + "KB= " + mb + "MB= " + gb + "GB].\nNeed to buy the license for additional files.\nDo you want to buy?", "Kernel EML Viewer", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                        {
                            Process.Start("https://www.softwarevendor.example/eml-viewer.html#upgrade");
                        }
                        // Either answer to the buy prompt ends the handler without extracting.
                        return;
                    }
                }

                List<TreeNode> ListOfRoot1 = new List<TreeNode>();
                List<TreeNode> ListForChekedRootFileSend = new List<TreeNode>();
                List<TreeNode> ListforMBOXSend = new List<TreeNode>();

                FindRootNodesForFile(ListOfRoot1, treeView1.Nodes);
                FindRootNodesForMBOX(ListforMBOXSend, treeView1.Nodes);
                FindRootNodesForSizeSend(ListForChekedRootFileSend, treeView1.Nodes);

                List<TreeNode> ListSelectedFileRootSend = new List<TreeNode>();
                List<TreeNode> ListSelectedSizeRootSend = new List<TreeNode>();
                List<TreeNode> ListSelectedMBOXRootSend = new List<TreeNode>();

                FindCheckedRootNodesFile(ListSelectedFileRootSend, ListOfRoot1);
                FindCheckedRootNodesFile(ListSelectedSizeRootSend, ListForChekedRootFileSend);
                FindCheckedRootNodesFile(ListSelectedMBOXRootSend, ListforMBOXSend);

                // m_List and m_ListRoot are filled only once the license test has passed, just
                // before the dialog is created.
                m_List = EnteredSelected;
                m_ListRoot = new List<TreeNode>();

                m_ListRoot.AddRange(ListSelectedFileRootSend);
                m_ListRoot.AddRange(ListSelectedSizeRootSend);
                m_ListRoot.AddRange(ListSelectedMBOXRootSend);

                if ((object)m_PS != null)
                {
                    m_PS.Dispose();
                }

                // ExtractAttachments runs modally and is disposed when it closes.
                using (ExtractAttachments efd = new ExtractAttachments())
                {
                    efd.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Same checks and flow as buttonExport_Click, but it marks the run as an email-address
        /// extraction and opens ExtractEmailAddresses.
        /// </summary>
        private void buttonEmail_Click(object sender, EventArgs e)
        {
            try
            {
                // Resets the static m_BoolFolderOpen on ExtractEmailAddresses before each run, as
                // the attachment handler does for its own dialog.
                ExtractEmailAddresses.m_BoolFolderOpen = false;

                m_List = null;
                m_ListRoot = null;
                // Like "Attachment" in buttonAttachment_Click, this is set before any early
                // return, so it holds even when no dialog opens.
                m_Choosed = "Email";
                List<TreeNode> EnteredSelected = new List<TreeNode>();
                FindCheckedNodes(EnteredSelected, treeView1.Nodes);

                if (EnteredSelected.Count <= 0)
                {
                    MessageBox.Show(this, "Please select at least one folder to continue.", "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                if (CForLaunchUp.m_bFreeVersion)
                {
                    MessageBox.Show(this, "Trial version allows to extract email addresses from 25 items per folder. \nTo extract complete data, purchase the full license.", "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                List<TreeNode> mboxSelectFile = new List<TreeNode>();

                FindCheckedNodesMboxFile(mboxSelectFile, treeView1.Nodes);

                List<TreeNode> ListOfRoot = new List<TreeNode>();
                List<TreeNode> ListForChekedRootFile = new List<TreeNode>();

                FindRootNodesForFile(ListOfRoot, treeView1.Nodes);
                FindRootNodesForSize(ListForChekedRootFile, treeView1.Nodes);

                List<TreeNode> ListSelectedFileRoot = new List<TreeNode>();
                List<TreeNode> ListSelectedSizeRoot = new List<TreeNode>();

                FindCheckedRootNodesFile(ListSelectedFileRoot, ListOfRoot);
                FindCheckedRootNodesFile(ListSelectedSizeRoot, ListForChekedRootFile);
                ListSelectedFileRoot.AddRange(mboxSelectFile);
                long nSizeForTotalUsedFile = FindCheckedRootNodesSize(ListForChekedRootFile);
                int nUsedFileCount = ListSelectedFileRoot.Count;

                if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                {
                    if (CForLaunchUp.m_UsedFiles.Count > 0)
                    {
                        foreach (TreeNode tn1 in ListSelectedFileRoot)
                        {
                            FolderIdGetSet objTreeNode = (FolderIdGetSet)tn1.Tag;
                            if (CForLaunchUp.m_UsedFiles.Contains(objTreeNode.RootID))
                            {
                                // A root whose RootID is already in m_UsedFiles is not counted as
                                // a new file.
                                nUsedFileCount--;
                            }
                        }
                    }
                    long TotalLicenseGiveSize = CForLaunchUp.m_nTotalSize * 1024L * 1024L * 1024L;
                    // Same allowance test as the other handlers: too many new files, or a checked
                    // size above the bytes left, stops the run.
                    if (nUsedFileCount > (CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count) || (TotalLicenseGiveSize - CForLaunchUp.m_UsedSize) < nSizeForTotalUsedFile)
                    {
                        if ((CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count) == 0 || (TotalLicenseGiveSize - CForLaunchUp.m_UsedSize) == 0)
                        {
                            MessageBox.Show(this, "License limits exceeded. Please upgrade the license.", "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }
                        long kb = (TotalLicenseGiveSize - CForLaunchUp.m_UsedSize) / 1024;
                        long mb = kb / 1024;
                        long gb = mb / 1024;
                        if (MessageBox.Show(this, "Currently your license has limit for " + (CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count) +
                            " files and [" + kb + "KB= " + mb + "MB= " + gb + "GB].\nNeed to buy the license for additional files.\nDo you want to buy?", "Kernel EML Viewer", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                        {
                            Process.Start("https://www.softwarevendor.example/eml-viewer.html#upgrade");
                        }
                        // Both answers to the prompt stop the handler, so extraction never runs
                        // over the allowance.
                        return;
                    }
                }

                List<TreeNode> ListOfRoot1 = new List<TreeNode>();
                List<TreeNode> ListForChekedRootFileSend = new List<TreeNode>();
                List<TreeNode> ListforMBOXSend = new List<TreeNode>();

                FindRootNodesForFile(ListOfRoot1, treeView1.Nodes);
                FindRootNodesForMBOX(ListforMBOXSend, treeView1.Nodes);
                FindRootNodesForSizeSend(ListForChekedRootFileSend, treeView1.Nodes);

                List<TreeNode> ListSelectedFileRootSend = new List<TreeNode>();
                List<TreeNode> ListSelectedSizeRootSend = new List<TreeNode>();
                List<TreeNode> ListSelectedMBOXRootSend = new List<TreeNode>();

                FindCheckedRootNodesFile(ListSelectedFileRootSend, ListOfRoot1);
                FindCheckedRootNodesFile(ListSelectedSizeRootSend, ListForChekedRootFileSend);
                FindCheckedRootNodesFile(ListSelectedMBOXRootSend, ListforMBOXSend);

                // The checked nodes and checked roots are published here, after every check has
                // passed.
                m_List = EnteredSelected;
                m_ListRoot = new List<TreeNode>();

                m_ListRoot.AddRange(ListSelectedFileRootSend);
                m_ListRoot.AddRange(ListSelectedSizeRootSend);
                m_ListRoot.AddRange(ListSelectedMBOXRootSend);

                if ((object)m_PS != null)
                {
                    m_PS.Dispose();
                }

                // ExtractEmailAddresses is shown modally and disposed once it closes.
                using (ExtractEmailAddresses efd = new ExtractEmailAddresses())
                {
                    efd.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // Any exception from the checks, the tree walks or the dialog is shown here with
                // its message text.
                MessageBox.Show(this, ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
