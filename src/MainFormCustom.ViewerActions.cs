/*
 * Handles user actions on the main viewer form: stepping forward and back, clicking grid rows,
 * context menus, select-all toggles, custom header painting and exporting selected rows. Forward,
 * back and cell clicks share one pattern. A worker thread runs the operation while a modal
 * WaitForm blocks the UI. The shared m_instanceBool flag makes further clicks return early until
 * the worker finishes. Export first checks the licence state held in CForLaunchUp. It counts files
 * for mailbox-type views and sums byte sizes otherwise, then stores the selection in fields and
 * opens the export dialog.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Aspose.Cells;
using Aspose.Email.Mapi;
using Aspose.Email;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Aspose.Words;
using BelsaNor;
using System.Runtime;
using System.Net.Mail;
using System.Security.Cryptography;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        /// <summary>
        /// Runs ForwardItems on a worker thread behind a modal WaitForm, and returns at once while
        /// an earlier operation still holds m_instanceBool.
        /// </summary>
        private void buttonForward_Click_1(object sender, EventArgs e)
        {
            try
            {
                if (m_instanceBool)
                    return;

                var progressDialog = new WaitForm(7);


                // The worker sets the busy flag, does the work, then closes the dialog through
                // Invoke, because a form must be closed on the thread that owns it.
                var thread = new Thread(() =>
                {
                    m_instanceBool = true;

                    ForwardItems();

                    progressDialog.Invoke(new Action(() =>
                    {
                        progressDialog.Close();
                    }));
                    // Invoke waits for Close to run, so the flag is cleared only after the dialog
                    // has been told to close.
                    m_instanceBool = false;

                });

                // The thread is started before ShowDialog because ShowDialog blocks this handler
                // until the worker closes the dialog, while its message loop keeps the window
                // painting.
                thread.Start();
                progressDialog.ShowDialog();


            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Same worker-and-dialog pattern as the forward button, running backItems instead.
        /// </summary>
        private void buttonBack_Click_1(object sender, EventArgs e)
        {
            try
            {
                if (m_instanceBool)
                    return;

                var progressDialog = new WaitForm(6);


                var thread = new Thread(() =>
                {
                    m_instanceBool = true;

                    backItems();

                    progressDialog.Invoke(new Action(() =>
                    {
                        progressDialog.Close();
                    }));
                    m_instanceBool = false;

                });

                thread.Start();
                progressDialog.ShowDialog();


            }
            catch (Exception)
            {

            }
        }

        private void dataGridView1_CellClick_1(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // The args are saved before the guards, so m_allbases holds the latest click even
                // when the handler then returns early; Celldualclick itself takes no parameters.
                m_allbases = e;

                if (m_instanceBool)
                    return;
                // RowIndex -1 is the column header row, so header clicks open nothing.
                if (e.RowIndex == -1)
                    return;
                // Ctrl-clicks are left to the grid's own multi-selection and do not open an item.
                if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
                    return;

                var progressDialog = new WaitForm(5);


                var thread = new Thread(() =>
                {
                    m_instanceBool = true;

                    Celldualclick();

                    progressDialog.Invoke(new Action(() =>
                    {
                        progressDialog.Close();
                    }));
                    m_instanceBool = false;

                });

                thread.Start();
                progressDialog.ShowDialog();


            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Acts only on a right-click over a row that is already selected, so a right-click on an
        /// unselected row leaves the menu hidden.
        /// </summary>
        private void dataGridView1_CellMouseClick_1(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                 if (e.RowIndex > -1 && dataGridView1.Rows[e.RowIndex].Selected && e.Button == System.Windows.Forms.MouseButtons.Right)
                {
                    dataGridView1.Rows[e.RowIndex].ContextMenuStrip = contextMenuStripSeparateItems;
                    // The menu stays attached to the row, but it is shown here only when the view
                    // type is not "MBOX Folder".
                    if(m_ViewType != "MBOX Folder")
                    contextMenuStripSeparateItems.Show(MousePosition.X, MousePosition.Y);
                }
            }
            catch (Exception ex)
            {
                try
                {
                    // The error goes to the log with a timestamp and stack trace and is then
                    // shown. The inner try keeps a failure in logging or showing from leaving the
                    // handler.
                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    MessageBox.Show(this, ex.Message, "EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception)
                {
                }
            }
        }

        private void toolStripMenuItemSelectAll_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow r in dataGridView1.Rows)
                r.Selected = true;
        }

        private void toolStripMenuItemUnselectAll_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow r in dataGridView1.Rows)
                r.Selected = false;
        }
        private void splitContainer2_SplitterMoved(object sender, SplitterEventArgs e)
        {

        }

        private void checkBoxCheckAll_CheckedChanged(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Opens the product web page in the default browser, and a failure to launch is ignored.
        /// </summary>
        private void pictureBox1_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start("https://www.vendor.example/eml-viewer.html");
            }
            catch (Exception ex)
            {

            }

        }
        private void splitContainerButtonHalf_Panel2_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// The button's ImageIndex acts as the toggle state. Index 0 or 1 sets index 2 and checks
        /// every tree node, and any other index sets 0 and unchecks them all. Example: a click from
        /// 0 checks everything and shows 2, and the next click from 2 unchecks everything and shows
        /// 0.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                if (buttonSelectAll.ImageIndex == 0 || buttonSelectAll.ImageIndex == 1)
                {
                    try
                    {
                        buttonSelectAll.ImageIndex = 2;
                        CheckUncheckTreeNode(treeView1.Nodes, true);
                        return;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(this, ex.Message, "EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
                else
                {
                    try
                    {
                        buttonSelectAll.ImageIndex = 0;
                        CheckUncheckTreeNode(treeView1.Nodes, false);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(this, ex.Message, "EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// For the header cells of columns 0 and 1, the default background and text are painted
        /// first and an icon is drawn on top. e.Handled stops the grid from painting those cells
        /// again over the result.
        /// </summary>
        private void dataGridView1_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            try
            {
                if (e.RowIndex == -1 && e.ColumnIndex == 1)
                {
                    e.Handled = true;

                    e.PaintBackground(e.ClipBounds, true);
                    e.PaintContent(e.ClipBounds);  //This paints the header text

                    System.Drawing.Image image;
                    image = imageList1.Images[9];
                    // Example: a header cell whose right edge is at 250 with height 24 and a 16×16
                    // image gives x = 250 - 16 - 5 = 229 and y = top + (24 - 16) / 2 = top + 4.
                    // The image sits 5 pixels from the right edge and is vertically centred.
                    int x = e.CellBounds.Right - image.Width - 5;
                    int y = e.CellBounds.Y + (e.CellBounds.Height - image.Height) / 2;
                    e.Graphics.DrawImage(image, x, y, image.Width, image.Height);
                }
                else if (e.RowIndex == -1 && e.ColumnIndex == 0)
                {
                    e.Handled = true;

                    e.PaintBackground(e.ClipBounds, true);
                    e.PaintContent(e.ClipBounds);  //This paints the header text

                    System.Drawing.Image image;
                    image = imageList1.Images[10];
                    int x = e.CellBounds.Right - image.Width - 5;
                    int y = e.CellBounds.Y + (e.CellBounds.Height - image.Height) / 2;
                    e.Graphics.DrawImage(image, x, y, image.Width, image.Height);
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void webMiddle_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
        }

        private void webMiddle_SizeChanged(object sender, EventArgs e)
        {

            
        }

        private void ExporttoolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Export runs only when the licence is neither free nor expired. Otherwise the
                // trial message is shown.
                if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                {
                    // Mailbox-type views are limited by file count. Example: m_nTotalFile 5 with 5
                    // used files gives 5 - 5 = 0, so a new root is refused, while a root already
                    // in m_UsedFiles always passes.
                    if (m_ViewType.Equals("MBOX File") || m_ViewType.Equals("OST/PST") || m_ViewType.Equals("Outlook"))
                    {
                        if (!CForLaunchUp.m_UsedFiles.Contains(m_ViewRootID) && (CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count <= 0))
                        {
                            MessageBox.Show(this, "License limits exceeded. Please upgrade the license.", "EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }
                        
                    }
                    else
                    {
                        // Other views are limited by total bytes. Each selected row's Tag is read
                        // as a file path and that file's length is added up.
                        int nFilesSize = 0;
                        foreach (var file in dataGridView1.SelectedRows)
                        {
                            var fileInfo = new FileInfo((string)((DataGridViewRow)file).Tag);
                            nFilesSize += (int)fileInfo.Length;
                        }

                        // m_nTotalSize is in gigabytes, and the 1024L factors make the product
                        // long. Example: 2 gives 2,147,483,648 bytes.
                        long nAvailableSize = CForLaunchUp.m_nTotalSize * 1024L * 1024L * 1024L;
                        // Example: a 1 GB allowance with 1,000,000,000 bytes used leaves
                        // 73,741,824 bytes. Integer division shows this as 72013 KB, 70 MB and 0
                        // GB, and Yes opens the upgrade page.
                        if (nAvailableSize - CForLaunchUp.m_UsedSize < nFilesSize)
                        {
                            long nSizeDif = nAvailableSize - CForLaunchUp.m_UsedSize;
                            long nSizeKB = nSizeDif / 1024;
                            long nSizeMB = nSizeKB / 1024;
                            long nSizeGB = nSizeMB / 1024;

                            if (MessageBox.Show(this, "Currently your license has limit for " + (CForLaunchUp.m_nTotalFile - CForLaunchUp.m_UsedFiles.Count).ToString() + " files and [" + nSizeKB.ToString() + "KB= " + nSizeMB.ToString() + "MB= " + nSizeGB.ToString() + "GB].\nNeed to buy the license for additional files.\nDo you want to buy?",
                                    "EML Viewer", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                            {
                                System.Diagnostics.Process.Start("https://www.vendor.example/eml-viewer.html#upgrade");
                            }
                            return;
                        }
                        else if(nAvailableSize - CForLaunchUp.m_UsedSize == 0)
                        {
                            MessageBox.Show(this, "License limits exceeded. Please upgrade the license.", "EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }
                    }

                    // The choice and the selected rows are stored in fields before the export
                    // dialog opens, since that dialog is created with no arguments.
                    m_Choosed = "Attachment_Selected";
                    m_DGV_Selected = dataGridView1.SelectedRows;

                    ExportFileDialogMain_Selected objMailPane = new ExportFileDialogMain_Selected();
                    objMailPane.ShowDialog();
                }
                else
                    MessageBox.Show(this, "This feature is not available in Trial Version Tool.", "EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {

            }
        }

        private void wB_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Disposes the designer's component container only on an explicit dispose, then lets the
        /// base Form dispose its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
