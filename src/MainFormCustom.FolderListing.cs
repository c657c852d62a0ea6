/*
 * Fills the item grid for the tree node held in m_Treebases and then previews the grid's first row
 * as HTML. The node's FolderIdGetSet tag chooses a branch by its Type string. Each branch records
 * what is now on screen in the m_View* fields, adds five columns whose headers suit the folder or
 * message class, sets the paging label and the Back/Forward buttons, and adds rows through the
 * toAdd* helpers. The preview step then reads m_ViewType and the first row's Tag to reload that
 * item, write Preview.html under the temp folder and point the browser control wB at it; an empty
 * grid gets a blank page. Every control change goes through Invoke, so the work can run on any
 * thread while the controls are only touched on their own.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Redemption;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using System.Collections.Generic;
using System.Linq;
using Aspose.Email;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        /// <summary>
        /// Takes no parameters and reads its input from fields: m_Treebases must hold the
        /// TreeViewEventArgs of the node to show, m_ChoosedProfile names the profile used for
        /// Outlook nodes, and m_TempDirectory names the preview folder. It returns nothing. Its
        /// results are the grid's columns and rows, the count label, the Back/Forward states and
        /// the m_View* fields, which its own preview step reads back. A failure no branch catches
        /// ends in the final catch, which closes an open store and reports the error, and the
        /// preview step is then skipped.
        /// </summary>
        public void NodeDualclick()
        {
            try
            {
                // Every newly opened node starts with the shared filter status in
                // ClassForValueStore set to "New", and the settings button gets image 7 of
                // imageList1 again.
                ClassForValueStore.M_FilterStatus = "New";
                // Control.Invoke runs the lambda on the thread that owns the control and waits for
                // it to finish. Each UI change is therefore complete before the next statement
                // runs, and the order of the Invoke calls in this method is the order in which the
                // user sees the changes.
                buttonSettingView.Invoke(new Action(() =>
                {
                    buttonSettingView.Image = imageList1.Images[7];
                }));

                // myDir is the folder of the running executable. Every preview path below is built
                // as myDir\m_TempDirectory\..., so the browser is always given an absolute file
                // URI whatever the current directory is.
                string myDir = Path.GetDirectoryName(Application.ExecutablePath);
                // Rows are removed first and then columns, each in its own synchronous Invoke.
                // Every branch below therefore starts from a grid with no layout at all and adds
                // exactly five columns of its own.
                dataGridView1.Invoke(new Action(() =>
                {
                    dataGridView1.Rows.Clear();
                }));
                dataGridView1.Invoke(new Action(() =>
                {
                    dataGridView1.Columns.Clear();
                }));

                // Forces a full garbage collection before the next source is opened, so objects
                // the previous listing no longer references are reclaimed before new messages and
                // stores are loaded.
                GC.Collect();
                // The cast is not checked. If m_Treebases holds anything other than a
                // TreeViewEventArgs, the cast throws after the grid has already been cleared, and
                // the outer catch logs and shows the error.
                TreeViewEventArgs ee = (TreeViewEventArgs)m_Treebases;
                System.Windows.Forms.TreeNode clickedNode = ee.Node;
                // m_ViewNode records the node whose items are about to be listed, before any
                // loading can fail.
                m_ViewNode = ee.Node;

                // FullPath joins the texts of the node and its ancestors from the root with the
                // tree's PathSeparator. For example, a node "Inbox" under a root "Mailbox" gives
                // "Mailbox\Inbox" with the default separator.
                string strPathToAdd = clickedNode.FullPath; //this property will give you Entire path from root node
                labelViewedFolder.Invoke(new Action(() =>
                {
                    labelViewedFolder.Text = strPathToAdd;
                }));

                // The same full path becomes the label's tooltip, so it can be read even when the
                // label shows less of it.
                labelViewedFolder.Invoke(new Action(() => { toolTip1.SetToolTip(this.labelViewedFolder, clickedNode.FullPath); }));
                // The node's Tag must be a FolderIdGetSet. Type picks the branch below, while
                // Path, Id, RootID, StoreId and files carry what each kind of source needs. A node
                // whose Tag is null or of another type throws at the cast or at id.Type, and the
                // outer catch handles it.
                FolderIdGetSet id = (FolderIdGetSet)clickedNode.Tag;

                // Type strings are compared with Equals, which is exact and case-sensitive. A Type
                // that matches none of the branches adds no columns and no rows, so the method
                // goes straight to the empty-grid case of the preview step and shows a blank page.
                if (id.Type.Equals("OST/PST"))
                {
                    // A store left open by an earlier call is disposed before a new file is
                    // opened, so at most one PersonalStorage is held in m_PS at a time.
                    if (m_PS != null)
                    {
                        m_PS.Dispose();
                    }
                    else
                    {
                        m_PS = null;
                    }

                    // m_ViewType is set before any loading. The preview step at the end dispatches
                    // on this value, so it must match the string tested there exactly.
                    m_ViewType = "OST/PST";
                    dataGridView1.Invoke(new Action(() =>
                    {
                        dataGridView1.Columns.Clear();
                    }));
                    // The store is opened without write access (second argument false), only for
                    // the time of this listing, and disposed at the end of the branch. The preview
                    // step opens it again from m_ViewFile, so m_ViewFile has to be set before
                    // anything can fail.
                    m_PS = PersonalStorage.FromFile(id.Path, false);
                    m_ViewFile = id.Path;
                    // m_ViewFolder keeps the folder's entry id and m_ViewRootID its root's id.
                    // Together with m_ViewFile they identify which store folder the grid shows.
                    m_ViewFolder = id.Id;
                    m_ViewRootID = id.RootID;
                    FolderInfo folderInfo = null;
                    // TryToGetFolderById leaves folderInfo null when the id is not found. The
                    // ContainerClass read on the next line then throws, and the outer catch
                    // disposes m_PS and shows the error.
                    m_PS.TryToGetFolderById(id.Id, out folderInfo);
                    // ContainerClass decides the column layout. The tests below run in order and
                    // stop at the first match.
                    string MessageClass = folderInfo.ContainerClass;
                    // Mail is tested first. Because the last test lower-cases the class and uses
                    // Contains, any class that contains ipf.note, such as IPF.Note.Custom, takes
                    // the mail layout, and an empty class string counts as mail too. A null class
                    // passes the equality tests and then throws in ToLower, which ends in the
                    // outer catch.
                    if (MessageClass == "IPF.Note" || MessageClass == "IPF.Imap" || MessageClass == "IPF.NOTE" || MessageClass == "" ||
                     MessageClass.ToLower().Contains("ipf.note"))
                    {
                        // Every layout starts with two 24-pixel image columns that cannot be
                        // resized by the user. In the mail layout they are also made unsortable,
                        // so clicking their headers does not reorder the rows.
                        DataGridViewImageColumn Column1 = new DataGridViewImageColumn();
                        Column1.HeaderText = "";
                        Column1.Resizable = DataGridViewTriState.False;
                        Column1.FillWeight = 13.82308f;
                        Column1.Width = 24;
                        Column1.SortMode = DataGridViewColumnSortMode.NotSortable;
                        DataGridViewImageColumn Column2 = new DataGridViewImageColumn();
                        Column2.HeaderText = "";
                        Column2.Resizable = DataGridViewTriState.False;
                        Column2.FillWeight = 13.82308f;
                        Column2.Width = 24;
                        Column2.SortMode = DataGridViewColumnSortMode.NotSortable;
                        DataGridViewTextBoxColumn Column3 = new DataGridViewTextBoxColumn();

                        // funToReturnViewType picks which side of the exchange the columns
                        // describe. A result of 0 gives the headers TO and SENT, any other value
                        // gives FROM and RECEIVED. Each header makes its own call with the same
                        // folder, so the two headers agree only when both calls return the same
                        // kind of value.
                        if (funToReturnViewType(folderInfo, "pst") == 0)
                        {
                            Column3.HeaderText = "TO";
                        }
                        else
                        {
                            Column3.HeaderText = "FROM";
                        }
                        DataGridViewTextBoxColumn Column4 = new DataGridViewTextBoxColumn();

                        Column4.HeaderText = "SUBJECT";
                        DataGridViewTextBoxColumn Column5 = new DataGridViewTextBoxColumn();

                        if (funToReturnViewType(folderInfo, "pst") == 0)
                        {
                            Column5.HeaderText = "SENT";
                        }
                        else
                        {
                            Column5.HeaderText = "RECEIVED";
                        }

                        // Only the three text columns use Fill mode. They share the width left
                        // after the fixed image columns in proportion to their FillWeight, which
                        // is 100 for each by default, so each gets one third. For example, with
                        // 624 pixels left over, each text column is 208 pixels wide.
                        Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                        Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                        Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;


                        // AddRange keeps the given order, so indices 0 and 1 are the image columns
                        // and indices 2 to 4 the text columns. The Columns[1] access below relies
                        // on this order.
                        dataGridView1.Invoke(new Action(() =>
                        {
                            dataGridView1.Columns.AddRange(Column1, Column2, Column3, Column4, Column5);
                        }));

                        // For an image column, the default NullValue of the cell style is a
                        // placeholder image that is drawn in empty cells. Setting it to null makes
                        // cells of the second image column show nothing when they hold no image.
                        // The first image column keeps the default placeholder.
                        dataGridView1.Invoke(new Action(() =>
                        {
                            dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
                        }));

                    }
                    else if (MessageClass == "IPF.Contact" || MessageClass == "IPF.CONTACT" || MessageClass.ToLower().Contains("ipf.contact"))
                    {
                        // Contact folders show full name, job title and company. These headers do
                        // not depend on the direction test, so funToReturnViewType is not called
                        // here. A class that only contains ipf.contact, such as
                        // IPF.Contact.Custom, also arrives here.
                        DataGridViewImageColumn Column1 = new DataGridViewImageColumn();
                        Column1.HeaderText = "";
                        Column1.Resizable = DataGridViewTriState.False;
                        Column1.FillWeight = 13.82308f;
                        Column1.Width = 24;
                        DataGridViewImageColumn Column2 = new DataGridViewImageColumn();
                        Column2.HeaderText = "";
                        Column2.Resizable = DataGridViewTriState.False;
                        Column2.FillWeight = 13.82308f;
                        Column2.Width = 24;
                        DataGridViewTextBoxColumn Column3 = new DataGridViewTextBoxColumn();
                        Column3.HeaderText = "FULL NAME";
                        DataGridViewTextBoxColumn Column4 = new DataGridViewTextBoxColumn();
                        Column4.HeaderText = "JOB TITLE";
                        DataGridViewTextBoxColumn Column5 = new DataGridViewTextBoxColumn();
                        Column5.HeaderText = "COMPANY";

                        Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                        Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                        Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

                        dataGridView1.Invoke(new Action(() =>
                        {
                            dataGridView1.Columns.AddRange(Column1, Column2, Column3, Column4, Column5);
                        }));

                        dataGridView1.Invoke(new Action(() =>
                        {
                            dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
                        }));
                    }
                    else if (MessageClass == "IPF.Appointment" || MessageClass == "IPF.APPOINTMENT" || MessageClass.ToLower().Contains("ipf.appointment"))
                    {
                        // Calendar folders show subject, start and end. The lower-cased Contains
                        // test also accepts longer classes, such as IPF.Appointment.Birthday, that
                        // contain ipf.appointment.
                        DataGridViewImageColumn Column1 = new DataGridViewImageColumn();
                        Column1.HeaderText = "";
                        Column1.Resizable = DataGridViewTriState.False;
                        Column1.FillWeight = 13.82308f;
                        Column1.Width = 24;
                        DataGridViewImageColumn Column2 = new DataGridViewImageColumn();
                        Column2.HeaderText = "";
                        Column2.Resizable = DataGridViewTriState.False;
                        Column2.FillWeight = 13.82308f;
                        Column2.Width = 24;
                        DataGridViewTextBoxColumn Column3 = new DataGridViewTextBoxColumn();
                        Column3.HeaderText = "SUBJECT";
                        DataGridViewTextBoxColumn Column4 = new DataGridViewTextBoxColumn();
                        Column4.HeaderText = "START";
                        DataGridViewTextBoxColumn Column5 = new DataGridViewTextBoxColumn();
                        Column5.HeaderText = "END";

                        Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                        Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                        Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

                        dataGridView1.Invoke(new Action(() =>
                        {
                            dataGridView1.Columns.AddRange(Column1, Column2, Column3, Column4, Column5);
                        }));

                        dataGridView1.Invoke(new Action(() =>
                        {
                            dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
                        }));
                    }
                    else if (MessageClass == "IPF.Task" || MessageClass == "IPF.TASK" || MessageClass.ToLower().Contains("ipf.task"))
                    {
                        // Task folders show subject with start and end dates. The test accepts
                        // IPF.Task in either of the listed spellings and any class that contains
                        // ipf.task.
                        DataGridViewImageColumn Column1 = new DataGridViewImageColumn();
                        Column1.HeaderText = "";
                        Column1.Resizable = DataGridViewTriState.False;
                        Column1.FillWeight = 13.82308f;
                        Column1.Width = 24;
                        DataGridViewImageColumn Column2 = new DataGridViewImageColumn();
                        Column2.HeaderText = "";
                        Column2.Resizable = DataGridViewTriState.False;
                        Column2.FillWeight = 13.82308f;
                        Column2.Width = 24;
                        DataGridViewTextBoxColumn Column3 = new DataGridViewTextBoxColumn();
                        Column3.HeaderText = "SUBJECT";
                        DataGridViewTextBoxColumn Column4 = new DataGridViewTextBoxColumn();
                        Column4.HeaderText = "START DATE";
                        DataGridViewTextBoxColumn Column5 = new DataGridViewTextBoxColumn();
                        Column5.HeaderText = "END DATE";

                        Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                        Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                        Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

                        dataGridView1.Invoke(new Action(() =>
                        {
                            dataGridView1.Columns.AddRange(Column1, Column2, Column3, Column4, Column5);
                        }));

                        dataGridView1.Invoke(new Action(() =>
                        {
                            dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
                        }));
                    }
                    else if (MessageClass == "IPF.Journal" || MessageClass.ToLower().Contains("ipf.journal"))
                    {
                        // Journal folders show subject, start and duration. Only IPF.Journal
                        // spelled exactly that way, or any class containing ipf.journal once
                        // lower-cased, reaches this layout.
                        DataGridViewImageColumn Column1 = new DataGridViewImageColumn();
                        Column1.HeaderText = "";
                        Column1.Resizable = DataGridViewTriState.False;
                        Column1.FillWeight = 13.82308f;
                        Column1.Width = 24;
                        DataGridViewImageColumn Column2 = new DataGridViewImageColumn();
                        Column2.HeaderText = "";
                        Column2.Resizable = DataGridViewTriState.False;
                        Column2.FillWeight = 13.82308f;
                        Column2.Width = 24;
                        DataGridViewTextBoxColumn Column3 = new DataGridViewTextBoxColumn();
                        Column3.HeaderText = "SUBJECT";
                        DataGridViewTextBoxColumn Column4 = new DataGridViewTextBoxColumn();
                        Column4.HeaderText = "START";
                        DataGridViewTextBoxColumn Column5 = new DataGridViewTextBoxColumn();
                        Column5.HeaderText = "DURATION";

                        Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                        Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                        Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

                        dataGridView1.Invoke(new Action(() =>
                        {
                            dataGridView1.Columns.AddRange(Column1, Column2, Column3, Column4, Column5);
                        }));

                        dataGridView1.Invoke(new Action(() =>
                        {
                            dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
                        }));
                    }
                    else if (MessageClass == "IPF.StickyNote" || MessageClass.ToLower().Contains("ipf.stickynote"))
                    {
                        // Sticky-note folders show subject, creation time and categories instead
                        // of the direction-based headers.
                        DataGridViewImageColumn Column1 = new DataGridViewImageColumn();
                        Column1.HeaderText = "";
                        Column1.Resizable = DataGridViewTriState.False;
                        Column1.FillWeight = 13.82308f;
                        Column1.Width = 24;
                        DataGridViewImageColumn Column2 = new DataGridViewImageColumn
                        {
                            HeaderText = "",
                            Resizable = DataGridViewTriState.False,
                            FillWeight = 13.82308f,
                            Width = 24
                        };
                        DataGridViewTextBoxColumn Column3 = new DataGridViewTextBoxColumn();
                        Column3.HeaderText = "SUBJECT";
                        DataGridViewTextBoxColumn Column4 = new DataGridViewTextBoxColumn();
                        Column4.HeaderText = "CREATED";
                        DataGridViewTextBoxColumn Column5 = new DataGridViewTextBoxColumn();
                        Column5.HeaderText = "CATEGORIES";

                        Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                        Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                        Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

                        dataGridView1.Invoke(new Action(() =>
                        {
                            dataGridView1.Columns.AddRange(Column1, Column2, Column3, Column4, Column5);
                        }));

                        dataGridView1.Invoke(new Action(() =>
                        {
                            dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
                        }));
                    }
                    else if (MessageClass == "IPF.Note.OutlookHomepage")
                    {
                        DataGridViewImageColumn Column1 = new DataGridViewImageColumn();
                        Column1.HeaderText = "";
                        Column1.Resizable = DataGridViewTriState.False;
                        Column1.FillWeight = 13.82308f;
                        Column1.Width = 24;
                        DataGridViewImageColumn Column2 = new DataGridViewImageColumn();
                        Column2.HeaderText = "";
                        Column2.Resizable = DataGridViewTriState.False;
                        Column2.FillWeight = 13.82308f;
                        Column2.Width = 24;
                        DataGridViewTextBoxColumn Column3 = new DataGridViewTextBoxColumn();
                        Column3.HeaderText = "SUBJECT";
                        DataGridViewTextBoxColumn Column4 = new DataGridViewTextBoxColumn();
                        Column4.HeaderText = "CREATED";
                        DataGridViewTextBoxColumn Column5 = new DataGridViewTextBoxColumn();
                        Column5.HeaderText = "CATEGORIES";

                        Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                        Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                        Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

                        dataGridView1.Invoke(new Action(() =>
                        {
                            dataGridView1.Columns.AddRange(Column1, Column2, Column3, Column4, Column5);
                        }));
                        dataGridView1.Invoke(new Action(() =>
                        {
                            dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
                        }));
                    }
                    else
                    {
                        // Any container class that none of the tests above matched falls back to
                        // the mail layout, including the direction test. A folder of an unknown
                        // kind therefore still gets TO/SENT when funToReturnViewType returns 0,
                        // and FROM/RECEIVED for any other value.
                        DataGridViewImageColumn Column1 = new DataGridViewImageColumn();
                        Column1.HeaderText = "";
                        Column1.Resizable = DataGridViewTriState.False;
                        Column1.FillWeight = 13.82308f;
                        Column1.Width = 24;
                        Column1.SortMode = DataGridViewColumnSortMode.NotSortable;
                        DataGridViewImageColumn Column2 = new DataGridViewImageColumn();
                        Column2.HeaderText = "";
                        Column2.Resizable = DataGridViewTriState.False;
                        Column2.FillWeight = 13.82308f;
                        Column2.Width = 24;
                        Column2.SortMode = DataGridViewColumnSortMode.NotSortable;
                        DataGridViewTextBoxColumn Column3 = new DataGridViewTextBoxColumn();

                        if (funToReturnViewType(folderInfo, "pst") == 0)
                        {
                            Column3.HeaderText = "TO";
                        }
                        else
                        {
                            Column3.HeaderText = "FROM";
                        }

                        DataGridViewTextBoxColumn Column4 = new DataGridViewTextBoxColumn();
                        Column4.HeaderText = "SUBJECT";
                        DataGridViewTextBoxColumn Column5 = new DataGridViewTextBoxColumn();

                        if (funToReturnViewType(folderInfo, "pst") == 0)
                        {
                            Column5.HeaderText = "SENT";
                        }
                        else
                        {

                            Column5.HeaderText = "RECEIVED";
                        }
                        Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                        Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                        Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

                        dataGridView1.Invoke(new Action(() =>
                        {
                            dataGridView1.Columns.AddRange(Column1, Column2, Column3, Column4, Column5);
                        }));

                        dataGridView1.Invoke(new Action(() =>
                        {
                            dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
                        }));
                    }

                    // Message infos are fetched only when the folder reports a positive
                    // ContentCount. An empty folder takes the else branch below and adds no rows.
                    if (folderInfo.ContentCount > 0)
                    {
                        // GetContents(0, 1000) returns at most the first 1000 entries, starting at
                        // index 0. That is the first page, whatever the folder's size.
                        MessageInfoCollection messageInfoCollection = folderInfo.GetContents(0, 1000);
                        int i = folderInfo.ContentCount;
                        // A folder of 2500 items shows "1 to 1000 items of 2500", with Back off
                        // and Forward on. Because the test is >= 1000, a folder of exactly 1000
                        // items also enables Forward.
                        if (i >= 1000)
                        {
                            buttonBack.Invoke(new Action(() =>
                            {
                                buttonBack.Enabled = false;
                            }));
                            buttonForward.Invoke(new Action(() =>
                            {
                                buttonForward.Enabled = true;
                            }));
                            labelCountShow.Invoke(new Action(() =>
                            {
                                labelCountShow.Text = "1 to 1000 items of " + i.ToString();
                            }));
                            // m_ViewInitial and m_ViewLast mark the zero-based start and the
                            // exclusive end of the page on screen, 0 and 1000 here. m_LastAddition
                            // records how many rows this page added.
                            m_ViewInitial = 0;
                            m_ViewLast = 1000;
                            m_LastAddition = 1000;
                        }
                        else if (i > 0)
                        {
                            // Fewer than 1000 items fit on one page. For example, 350 items gives
                            // "1 to 350 items of 350", both buttons off, and m_ViewLast and
                            // m_LastAddition both set to 350.
                            buttonBack.Invoke(new Action(() =>
                            {
                                buttonBack.Enabled = false;
                            }));
                            buttonForward.Invoke(new Action(() =>
                            {
                                buttonForward.Enabled = false;
                            }));
                            labelCountShow.Invoke(new Action(() =>
                            {
                                labelCountShow.Text = "1 to " + i.ToString() + " items of " + i.ToString();
                            }));
                            m_ViewInitial = 0;
                            m_ViewLast = i;
                            m_LastAddition = i;
                        }
                        else
                        {
                            buttonBack.Invoke(new Action(() =>
                            {
                                buttonBack.Enabled = false;
                            }));
                            buttonForward.Invoke(new Action(() =>
                            {
                                buttonForward.Enabled = false;
                            }));
                            labelCountShow.Invoke(new Action(() =>
                            {
                                labelCountShow.Text = "0 to 0 items of 0";
                            }));
                            m_ViewInitial = 0;
                            m_ViewLast = 0;
                        }

                        // Each MessageInfo becomes one row through toAddPSTMSG, in the order
                        // GetContents returned them. This loop has no catch, so an item that fails
                        // stops the listing, and the outer catch disposes the store and shows the
                        // error with the rows added so far still in the grid.
                        foreach (Aspose.Email.Storage.Pst.MessageInfo info in messageInfoCollection)
                        {
                            // The direction flag passed to toAddPSTMSG is computed again for every
                            // item, using the same folder as the header choice above.
                            toAddPSTMSG(info, funToReturnViewType(folderInfo, "pst"));
                        }
                    }
                    else
                    {
                        // A folder with no items shows "0 to 0 items of 0", with both paging
                        // buttons off and a window from 0 to 0.
                        buttonBack.Invoke(new Action(() =>
                        {
                            buttonBack.Enabled = false;
                        }));
                        buttonForward.Invoke(new Action(() =>
                        {
                            buttonForward.Enabled = false;
                        }));
                        labelCountShow.Invoke(new Action(() =>
                        {
                            labelCountShow.Text = "0 to 0 items of 0";
                        }));
                        m_ViewInitial = 0;
                        m_ViewLast = 0;
                    }

                    // The store is closed as soon as the rows exist. From here on, only the entry
                    // ids kept in the rows refer back to it, and the preview step opens the file
                    // again to extract the first one.
                    m_PS.Dispose();
                    m_PS = null;
                }
                else if (id.Type.Equals("Outlook"))
                {
                    // Outlook nodes are read through a Redemption session, m_NS, instead of a
                    // file.
                    m_ViewType = "Outlook";
                    // This inner try keeps failures inside the Outlook branch: the session is
                    // closed, the error is logged, and the method still goes on to the preview
                    // step with whatever rows exist.
                    try
                    {
                        // An existing session is logged off before Logon, so each listing starts
                        // with a fresh logon to m_ChoosedProfile. m_NS must already exist, because
                        // the null check here only guards the logoff.
                        if (m_NS != null)
                        {
                            if (m_NS.LoggedOn == true)
                            {
                                m_NS.Logoff();
                            }
                        }
                        m_NS.Logon(m_ChoosedProfile);
                        // The folder id, root id and store id of the node are kept. The preview
                        // step needs m_ViewStoreID to find the store again after this branch has
                        // logged off.
                        m_ViewFolder = id.Id;
                        m_ViewRootID = id.RootID;
                        m_ViewStoreID = id.StoreId;
                        // The store is looked up by its id, then the folder inside it by its entry
                        // id. Both ids come from the node tag, and a stale id throws into the
                        // catch below.
                        RDOFolder folder = m_NS.GetStoreFromID(id.StoreId).GetFolderFromID(id.Id);
                        // DefaultMessageClass decides the layout. Both sides are upper-cased
                        // before the equality test, so IPM.Note, IPM.NOTE and ipm.note all match.
                        string MessageClass = folder.DefaultMessageClass;
                        // Post folders (IPM.Post) get the mail layout too. These tests need the
                        // whole class to match, unlike the lower-cased Contains tests in the store
                        // branch.
                        if (MessageClass.ToUpper() == "IPM.Note".ToUpper() || MessageClass.ToUpper() == "IPM.Imap".ToUpper() || MessageClass.ToUpper() == "IPM.NOTE".ToUpper()
                         || MessageClass.ToUpper() == "IPM.Post".ToUpper())
                        {
                            DataGridViewImageColumn Column1 = new DataGridViewImageColumn();
                            Column1.HeaderText = "";
                            Column1.Resizable = DataGridViewTriState.False;
                            Column1.FillWeight = 13.82308f;
                            Column1.Width = 24;
                            DataGridViewImageColumn Column2 = new DataGridViewImageColumn();
                            Column2.HeaderText = "";
                            Column2.Resizable = DataGridViewTriState.False;
                            Column2.FillWeight = 13.82308f;
                            Column2.Width = 24;
                            DataGridViewTextBoxColumn Column3 = new DataGridViewTextBoxColumn();

                            // For Outlook folders the direction test receives the RDOFolder and
                            // the "outlook" tag instead of a FolderInfo and "pst". As in the store
                            // branch, 0 means TO and SENT.
                            if (funToReturnViewType(folder, "outlook") == 0)
                            {
                                Column3.HeaderText = "TO";
                            }
                            else
                            {
                                Column3.HeaderText = "FROM";
                            }

                            DataGridViewTextBoxColumn Column4 = new DataGridViewTextBoxColumn();
                            Column4.HeaderText = "SUBJECT";
                            DataGridViewTextBoxColumn Column5 = new DataGridViewTextBoxColumn();

                            if (funToReturnViewType(folder, "outlook") == 0)
                            {
                                Column5.HeaderText = "SENT";
                            }
                            else
                            {
                                Column5.HeaderText = "RECEIVED";
                            }

                            Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;


                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns.AddRange(Column1, Column2, Column3, Column4, Column5);
                            }));

                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
                            }));
                        }
                        else if (MessageClass.ToUpper() == "IPM.Contact".ToUpper() || MessageClass.ToLower().Contains("ipm.contact"))
                        {
                            // Contact folders show name, job title and company. The Contains test
                            // also takes longer classes here, such as IPM.Contact.Custom, which
                            // contains ipm.contact once lower-cased.
                            DataGridViewImageColumn Column1 = new DataGridViewImageColumn();
                            Column1.HeaderText = "";
                            Column1.Resizable = DataGridViewTriState.False;
                            Column1.FillWeight = 13.82308f;
                            Column1.Width = 24;
                            DataGridViewImageColumn Column2 = new DataGridViewImageColumn();
                            Column2.HeaderText = "";
                            Column2.Resizable = DataGridViewTriState.False;
                            Column2.FillWeight = 13.82308f;
                            Column2.Width = 24;
                            DataGridViewTextBoxColumn Column3 = new DataGridViewTextBoxColumn();
                            Column3.HeaderText = "FULL NAME";
                            DataGridViewTextBoxColumn Column4 = new DataGridViewTextBoxColumn();
                            Column4.HeaderText = "JOB TITLE";
                            DataGridViewTextBoxColumn Column5 = new DataGridViewTextBoxColumn();
                            Column5.HeaderText = "COMPANY";

                            Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns.AddRange(Column1, Column2, Column3, Column4, Column5);
                            }));

                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
                            }));
                        }
                        else if (MessageClass.ToUpper() == "IPM.Appointment".ToUpper() || MessageClass.ToLower().Contains("ipm.appointment".ToLower()))
                        {
                            // Calendar folders show subject, start and end. The Contains test
                            // accepts any class that contains ipm.appointment in any case.
                            DataGridViewImageColumn Column1 = new DataGridViewImageColumn();
                            Column1.HeaderText = "";
                            Column1.Resizable = DataGridViewTriState.False;
                            Column1.FillWeight = 13.82308f;
                            Column1.Width = 24;
                            DataGridViewImageColumn Column2 = new DataGridViewImageColumn();
                            Column2.HeaderText = "";
                            Column2.Resizable = DataGridViewTriState.False;
                            Column2.FillWeight = 13.82308f;
                            Column2.Width = 24;
                            DataGridViewTextBoxColumn Column3 = new DataGridViewTextBoxColumn();
                            Column3.HeaderText = "SUBJECT";
                            DataGridViewTextBoxColumn Column4 = new DataGridViewTextBoxColumn();
                            Column4.HeaderText = "START";
                            DataGridViewTextBoxColumn Column5 = new DataGridViewTextBoxColumn();
                            Column5.HeaderText = "END";

                            Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns.AddRange(Column1, Column2, Column3, Column4, Column5);
                            }));

                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
                            }));
                        }
                        else if (MessageClass.ToUpper() == "IPM.Task".ToUpper())
                        {
                            // Only a class equal to IPM.Task, ignoring case, gets this layout. A
                            // longer class such as IPM.Task.Custom does not match here and falls
                            // through to the generic headers at the end.
                            DataGridViewImageColumn Column1 = new DataGridViewImageColumn();
                            Column1.HeaderText = "";
                            Column1.Resizable = DataGridViewTriState.False;
                            Column1.FillWeight = 13.82308f;
                            Column1.Width = 24;
                            DataGridViewImageColumn Column2 = new DataGridViewImageColumn();
                            Column2.HeaderText = "";
                            Column2.Resizable = DataGridViewTriState.False;
                            Column2.FillWeight = 13.82308f;
                            Column2.Width = 24;
                            DataGridViewTextBoxColumn Column3 = new DataGridViewTextBoxColumn();
                            Column3.HeaderText = "SUBJECT";
                            DataGridViewTextBoxColumn Column4 = new DataGridViewTextBoxColumn();
                            Column4.HeaderText = "START DATE";
                            DataGridViewTextBoxColumn Column5 = new DataGridViewTextBoxColumn();
                            Column5.HeaderText = "END DATE";

                            Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns.AddRange(Column1, Column2, Column3, Column4, Column5);
                            }));

                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
                            }));
                        }
                        else if (MessageClass.ToUpper() == "IPM.Activity".ToUpper())
                        {
                            // IPM.Activity is the class of journal items. It gets the same
                            // subject, start and duration headers as IPM.Journal below, and the
                            // Outlook preview also treats the two classes together.
                            DataGridViewImageColumn Column1 = new DataGridViewImageColumn();
                            Column1.HeaderText = "";
                            Column1.Resizable = DataGridViewTriState.False;
                            Column1.FillWeight = 13.82308f;
                            Column1.Width = 24;
                            DataGridViewImageColumn Column2 = new DataGridViewImageColumn();
                            Column2.HeaderText = "";
                            Column2.Resizable = DataGridViewTriState.False;
                            Column2.FillWeight = 13.82308f;
                            Column2.Width = 24;
                            DataGridViewTextBoxColumn Column3 = new DataGridViewTextBoxColumn();
                            Column3.HeaderText = "SUBJECT";
                            DataGridViewTextBoxColumn Column4 = new DataGridViewTextBoxColumn();
                            Column4.HeaderText = "START";
                            DataGridViewTextBoxColumn Column5 = new DataGridViewTextBoxColumn();
                            Column5.HeaderText = "DURATION";

                            Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns.AddRange(Column1, Column2, Column3, Column4, Column5);
                            }));

                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
                            }));
                        }
                        else if (MessageClass.ToUpper() == "IPM.journal".ToUpper())
                        {
                            // A default class equal to IPM.Journal in any case gets the journal
                            // headers as well.
                            DataGridViewImageColumn Column1 = new DataGridViewImageColumn();
                            Column1.HeaderText = "";
                            Column1.Resizable = DataGridViewTriState.False;
                            Column1.FillWeight = 13.82308f;
                            Column1.Width = 24;
                            DataGridViewImageColumn Column2 = new DataGridViewImageColumn();
                            Column2.HeaderText = "";
                            Column2.Resizable = DataGridViewTriState.False;
                            Column2.FillWeight = 13.82308f;
                            Column2.Width = 24;
                            DataGridViewTextBoxColumn Column3 = new DataGridViewTextBoxColumn();
                            Column3.HeaderText = "SUBJECT";
                            DataGridViewTextBoxColumn Column4 = new DataGridViewTextBoxColumn();
                            Column4.HeaderText = "START";
                            DataGridViewTextBoxColumn Column5 = new DataGridViewTextBoxColumn();
                            Column5.HeaderText = "DURATION";

                            Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns.AddRange(Column1, Column2, Column3, Column4, Column5);
                            }));

                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
                            }));
                        }
                        else if (MessageClass.ToUpper() == "IPM.StickyNote".ToUpper())
                        {
                            // Sticky-note folders, with a class equal to IPM.StickyNote in any
                            // case, show subject, creation time and categories.
                            DataGridViewImageColumn Column1 = new DataGridViewImageColumn();
                            Column1.HeaderText = "";
                            Column1.Resizable = DataGridViewTriState.False;
                            Column1.FillWeight = 13.82308f;
                            Column1.Width = 24;
                            DataGridViewImageColumn Column2 = new DataGridViewImageColumn();
                            Column2.HeaderText = "";
                            Column2.Resizable = DataGridViewTriState.False;
                            Column2.FillWeight = 13.82308f;
                            Column2.Width = 24;
                            DataGridViewTextBoxColumn Column3 = new DataGridViewTextBoxColumn();
                            Column3.HeaderText = "SUBJECT";
                            DataGridViewTextBoxColumn Column4 = new DataGridViewTextBoxColumn();
                            Column4.HeaderText = "CREATED";
                            DataGridViewTextBoxColumn Column5 = new DataGridViewTextBoxColumn();
                            Column5.HeaderText = "CATEGORIES";

                            Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;


                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns.AddRange(Column1, Column2, Column3, Column4, Column5);
                            }));

                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
                            }));
                        }
                        else if (MessageClass.ToUpper() == "IPM.Configuration".ToUpper())
                        {
                            // A folder whose default class is IPM.Configuration gets the same
                            // subject, creation time and categories headers as notes.
                            DataGridViewImageColumn Column1 = new DataGridViewImageColumn();
                            Column1.HeaderText = "";
                            Column1.Resizable = DataGridViewTriState.False;
                            Column1.FillWeight = 13.82308f;
                            Column1.Width = 24;
                            DataGridViewImageColumn Column2 = new DataGridViewImageColumn();
                            Column2.HeaderText = "";
                            Column2.Resizable = DataGridViewTriState.False;
                            Column2.FillWeight = 13.82308f;
                            Column2.Width = 24;
                            DataGridViewTextBoxColumn Column3 = new DataGridViewTextBoxColumn();
                            Column3.HeaderText = "SUBJECT";
                            DataGridViewTextBoxColumn Column4 = new DataGridViewTextBoxColumn();
                            Column4.HeaderText = "CREATED";
                            DataGridViewTextBoxColumn Column5 = new DataGridViewTextBoxColumn();
                            Column5.HeaderText = "CATEGORIES";

                            Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;


                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns.AddRange(Column1, Column2, Column3, Column4, Column5);
                            }));

                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
                            }));
                        }
                        else
                        {
                            // Every other default class lands here. Because the mail test needs an
                            // exact match, a class such as IPM.Note.Custom also uses this
                            // fallback. The headers are From, Subject and Creation Date, written
                            // in mixed case unlike the other layouts.
                            DataGridViewImageColumn Column1 = new DataGridViewImageColumn();
                            Column1.HeaderText = "";
                            Column1.Resizable = DataGridViewTriState.False;
                            Column1.FillWeight = 13.82308f;
                            Column1.Width = 24;
                            DataGridViewImageColumn Column2 = new DataGridViewImageColumn();
                            Column2.HeaderText = "";
                            Column2.Resizable = DataGridViewTriState.False;
                            Column2.FillWeight = 13.82308f;
                            Column2.Width = 24;
                            DataGridViewTextBoxColumn Column3 = new DataGridViewTextBoxColumn();
                            Column3.HeaderText = "From";
                            DataGridViewTextBoxColumn Column4 = new DataGridViewTextBoxColumn();
                            Column4.HeaderText = "Subject";
                            DataGridViewTextBoxColumn Column5 = new DataGridViewTextBoxColumn();
                            Column5.HeaderText = "Creation Date";

                            Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns.AddRange(Column1, Column2, Column3, Column4, Column5);
                            }));

                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
                            }));
                        }

                        // Items.Count is the folder's full size. The label below uses it even
                        // though the enumeration adds at most 1000 rows.
                        int i = folder.Items.Count;

                        // The same paging rules as for stores apply. For example, 1000 items gives
                        // "1 to 1000 items of 1000" with Forward enabled.
                        if (i >= 1000)
                        {
                            buttonBack.Invoke(new Action(() =>
                            {
                                buttonBack.Enabled = false;
                            }));
                            buttonForward.Invoke(new Action(() =>
                            {
                                buttonForward.Enabled = true;
                            }));
                            labelCountShow.Invoke(new Action(() =>
                            {
                                labelCountShow.Text = "1 to 1000 items of " + i.ToString();
                            }));
                            // The first page covers indices 0 up to 1000, exclusive, and
                            // m_LastAddition is set to 1000 even when the enumeration below stops
                            // early because of a failure.
                            m_ViewInitial = 0;
                            m_ViewLast = 1000;
                            m_LastAddition = 1000;
                        }
                        else if (i > 0)
                        {
                            // For example, 42 items fit on one page: the label reads "1 to 42
                            // items of 42", both buttons are off, and the window runs from 0 to
                            // 42.
                            buttonBack.Invoke(new Action(() =>
                            {
                                buttonBack.Enabled = false;
                            }));
                            buttonForward.Invoke(new Action(() =>
                            {
                                buttonForward.Enabled = false;
                            }));
                            labelCountShow.Invoke(new Action(() =>
                            {
                                labelCountShow.Text = "1 to " + i.ToString() + " items of " + i.ToString();
                            }));
                            m_ViewInitial = 0;
                            m_ViewLast = i;
                            m_LastAddition = i;
                        }
                        else
                        {
                            // An empty folder shows "0 to 0 items of 0". The i > 0 test below then
                            // skips the enumeration, so no item is touched.
                            buttonBack.Invoke(new Action(() =>
                            {
                                buttonBack.Enabled = false;
                            }));
                            buttonForward.Invoke(new Action(() =>
                            {
                                buttonForward.Enabled = false;
                            }));
                            labelCountShow.Invoke(new Action(() =>
                            {
                                labelCountShow.Text = "0 to 0 items of 0";
                            }));
                            m_ViewInitial = 0;
                            m_ViewLast = 0;
                        }

                        if (i > 0)
                        {
                            // Items are enumerated in the order the collection yields them. Each
                            // one is passed on as an untyped object, because the collection can
                            // hold mail, contacts, appointments and other item kinds.
                            RDOItems itemstoMove = folder.Items;
                            int c = 0;

                            foreach (object currentItem in itemstoMove)
                            {
                                // c counts every attempt, including one that fails, and it is
                                // raised before the add. The check after the add therefore breaks
                                // right after the 1000th item: a folder of 1500 items lists items
                                // 1 to 1000.
                                c += 1;
                                try
                                {
                                    // toAddOutlookMSG gets the raw item and the direction flag.
                                    // The first item that throws stops the listing; the rows added
                                    // before it stay in the grid.
                                    toAddOutlookMSG(currentItem, funToReturnViewType(folder, "outlook"));
                                }
                                catch (Exception ext)
                                {
                                    try
                                    {
                                        // A log entry is the local time, three underscores, the
                                        // message, the stack trace and a separator line. The
                                        // surrounding try makes a failed log write harmless.
                                        WriteLog((DateTime.Now).ToString() + "___" + ext.Message + "\n" + ext.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                    }
                                    catch (Exception ext1)
                                    {

                                    }
                                    string message = ext.Message;
                                    // The user sees a request for permission whatever the cause of
                                    // the failure; the real exception text only goes to the log.
                                    TopMostMessageBox.Show("Please Allow permission for outlook accesss.", "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    break;
                                }
                                if (c >= 1000)
                                {
                                    break;
                                }
                            }
                        }

                        // After a successful listing the session is logged off, so no logon is
                        // kept between calls. The preview step logs on again for itself.
                        m_NS.Logoff();
                    }
                    catch (Exception ex)
                    {
                        // On failure the session is logged off only if it is still logged on. The
                        // error is logged but not shown, and the method goes on to the preview
                        // step with whatever rows were added.
                        if (m_NS != null)
                        {
                            if (m_NS.LoggedOn == true)
                            {
                                m_NS.Logoff();
                            }
                        }
                        try
                        {
                            WriteLog((DateTime.Now).ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                        }
                        catch (Exception ext1)
                        {

                        }
                        string message = ex.Message;

                    }
                }
                else if (id.Type.Equals("OLM"))
                {
                    funToListOLM(id);
                }
                else if (id.Type.Equals("MBOX File"))
                {
                    if (id.Type.Equals("MBOX File"))
                    {
                        // MBOX file nodes also record the node's StoreId in m_ViewStoreID.
                        m_ViewType = "MBOX File";
                        m_ViewStoreID = id.StoreId;
                    }
                    try
                    {
                        // m_ViewFile keeps the path of the MBOX file that is being listed.
                        m_ViewFile = id.Path;
                        // The class is set to IPM.Note, so the test below always passes. Every
                        // file-based branch therefore uses the same layout: FROM, SUBJECT,
                        // RECEIVED.
                        string MessageClass = "IPM.Note";
                        if (MessageClass == "IPM.Note" || MessageClass == "IPM.Imap" || MessageClass == "IPM.NOTE" || MessageClass == "IPM.Post")
                        {
                            DataGridViewImageColumn Column1 = new DataGridViewImageColumn();
                            Column1.HeaderText = "";
                            Column1.Resizable = DataGridViewTriState.False;
                            Column1.FillWeight = 13.82308f;
                            Column1.Width = 24;
                            DataGridViewImageColumn Column2 = new DataGridViewImageColumn();
                            Column2.HeaderText = "";
                            Column2.Resizable = DataGridViewTriState.False;
                            Column2.FillWeight = 13.82308f;
                            Column2.Width = 24;
                            DataGridViewTextBoxColumn Column3 = new DataGridViewTextBoxColumn();
                            Column3.HeaderText = "FROM";
                            DataGridViewTextBoxColumn Column4 = new DataGridViewTextBoxColumn();
                            Column4.HeaderText = "SUBJECT";
                            DataGridViewTextBoxColumn Column5 = new DataGridViewTextBoxColumn();
                            Column5.HeaderText = "RECEIVED";

                            Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;


                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns.AddRange(Column1, Column2, Column3, Column4, Column5);
                            }));

                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
                            }));
                        }

                        // funToReadMBOX returns all messages of the file as one list. There is no
                        // 1000-item page here: every message is listed, and the paging buttons
                        // stay off.
                        List<Aspose.Email.MailMessage> lst = funToReadMBOX(id.Path);
                        int i = lst.Count();

                        buttonBack.Invoke(new Action(() =>
                        {
                            buttonBack.Enabled = false;
                        }));
                        buttonForward.Invoke(new Action(() =>
                        {
                            buttonForward.Enabled = false;
                        }));

                        if (i > 0)
                        {
                            // For example, a file with 3 messages shows "1 to 3 items of 3".
                            labelCountShow.Invoke(new Action(() =>
                            {
                                labelCountShow.Text = "1 to " + i.ToString() + " items of " + i.ToString();
                            }));

                            for (int cc = 0; cc < i; cc++)
                            {
                                try
                                {
                                    // Each message is added with its index in the file and an
                                    // empty path. The preview for this type reads the MailMessage
                                    // object back from the row's Tag and does not reload anything
                                    // from a path.
                                    toAddEMLItem(lst[cc], cc, "");
                                }
                                catch (Exception ext)
                                {
                                    try
                                    {
                                        WriteLog((DateTime.Now).ToString() + "___" + ext.Message + "\n" + ext.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                    }
                                    catch (Exception ext1)
                                    {

                                    }
                                    string message = ext.Message;
                                    // The first message that fails to be added is logged and its
                                    // error is shown, and then the loop stops. The rows added
                                    // before it stay in the grid.
                                    TopMostMessageBox.Show(ext.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // With no messages the label reads "0 to 0 items of 0", built from i =
                            // 0.
                            labelCountShow.Invoke(new Action(() =>
                            {
                                labelCountShow.Text = "0 to " + i.ToString() + " items of " + i.ToString();
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure outside the per-message loop, for example in funToReadMBOX, is
                        // only logged. The new columns stay with no rows, and the label keeps the
                        // text of the previous listing.
                        try
                        {
                            WriteLog((DateTime.Now).ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                            string message = ex.Message;
                        }
                        catch (Exception ext1)
                        {

                        }
                    }
                }
                else if (id.Type.Equals("EML Folder"))
                {
                    // EML folder nodes list the .eml files of one directory on disk.
                    m_ViewType = "EML Folder";
                    try
                    {
                        // For file-based types m_ViewFolder holds a directory path and not a
                        // folder id. The file search below reads it back.
                        m_ViewFolder = id.Path;
                        m_ViewRootID = id.RootID;
                        string MessageClass = "IPM.Note";
                        if (MessageClass == "IPM.Note" || MessageClass == "IPM.Imap" || MessageClass == "IPM.NOTE" || MessageClass == "IPM.Post")
                        {
                            DataGridViewImageColumn Column1 = new DataGridViewImageColumn();
                            Column1.HeaderText = "";
                            Column1.Resizable = DataGridViewTriState.False;
                            Column1.FillWeight = 13.82308f;
                            Column1.Width = 24;
                            DataGridViewImageColumn Column2 = new DataGridViewImageColumn();
                            Column2.HeaderText = "";
                            Column2.Resizable = DataGridViewTriState.False;
                            Column2.FillWeight = 13.82308f;
                            Column2.Width = 24;
                            DataGridViewTextBoxColumn Column3 = new DataGridViewTextBoxColumn();
                            Column3.HeaderText = "FROM";
                            DataGridViewTextBoxColumn Column4 = new DataGridViewTextBoxColumn();
                            Column4.HeaderText = "SUBJECT";
                            DataGridViewTextBoxColumn Column5 = new DataGridViewTextBoxColumn();
                            Column5.HeaderText = "RECEIVED";

                            Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;


                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns.AddRange(Column1, Column2, Column3, Column4, Column5);
                            }));

                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
                            }));
                        }

                        // A directory that does not exist throws on the GetFiles call below, and
                        // the branch catch only logs it.
                        DirectoryInfo inf = new DirectoryInfo(m_ViewFolder);
                        // A pattern without a search option looks only in the top directory, so
                        // .eml files in subfolders are not listed. Because the extension in the
                        // pattern has exactly three characters, Windows also matches longer
                        // extensions that begin with it, so names ending in .emlx are returned
                        // too.
                        FileInfo[] files = inf.GetFiles("*.eml");
                        int i = files.Length;

                        // All files of the directory are listed at once, so the paging buttons
                        // stay off whatever the count.
                        buttonBack.Invoke(new Action(() =>
                        {
                            buttonBack.Enabled = false;
                        }));
                        buttonForward.Invoke(new Action(() =>
                        {
                            buttonForward.Enabled = false;
                        }));
                        if (i > 0)
                        {
                            labelCountShow.Invoke(new Action(() =>
                            {
                                // The label counts the files that were found, not the rows that
                                // were added. If 10 files are found and 2 fail to load, the label
                                // still reads "1 to 10 items of 10".
                                labelCountShow.Text = "1 to " + i.ToString() + " items of " + i.ToString();
                            }));
                            for (int cc = 0; cc < i; cc++)
                            {
                                try
                                {
                                    // The load options are built again for every file. They ask
                                    // the EML reader to keep TNEF attachments.
                                    EmlLoadOptions eslmain = new EmlLoadOptions();
                                    eslmain.PreserveTnefAttachments = true;
                                    string eachF = files[cc].FullName;
                                    // A path longer than 248 characters gets the \\?\ prefix,
                                    // which makes Windows file APIs accept paths beyond the usual
                                    // length limit. The Contains test stops a path that already
                                    // has the prefix from getting it twice. For example, a
                                    // 300-character C:\ path becomes a 304-character \\?\C:\ path.
                                    if (eachF.Length > 248 && !eachF.Contains(@"\\?\"))
                                    {
                                        eachF = @"\\?\" + eachF;
                                    }
                                    else { }
                                    // Each file is loaded as a MapiMessage and added together with
                                    // its possibly prefixed path. The preview step later loads the
                                    // row's Tag as a file path with the same EML options.
                                    MapiMessage msg = MapiMessage.Load(eachF, eslmain);
                                    toAddMSGItem(msg, eachF);
                                }
                                catch (Exception ext)
                                {
                                    // A file that fails is only logged, and the loop goes on with
                                    // the next file, so one bad message does not hide the rest.
                                    try
                                    {
                                        WriteLog((DateTime.Now).ToString() + "___" + ext.Message + "\n" + ext.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                    }
                                    catch (Exception ext1)
                                    {

                                    }
                                }
                            }
                        }
                        else
                        {
                            labelCountShow.Invoke(new Action(() =>
                            {
                                labelCountShow.Text = "0 to " + i.ToString() + " items of " + i.ToString();
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure outside the per-file loop, such as a missing directory, is
                        // logged and nothing is shown. The grid keeps its new columns with no
                        // rows.
                        try
                        {
                            WriteLog((DateTime.Now).ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                            string message = ex.Message;
                        }
                        catch (Exception ext1)
                        {

                        }
                    }
                }
                else if (id.Type.Equals("MBOX Folder"))
                {
                    // MBOX folder nodes take their message paths from the node's files list
                    // instead of searching a directory. m_ViewFolder still records the node path.
                    m_ViewType = "MBOX Folder";
                    try
                    {
                        m_ViewFolder = id.Path;
                        m_ViewType = "MBOX Folder";
                        m_ViewRootID = id.RootID;
                        string MessageClass = "IPM.Note";
                        if (MessageClass == "IPM.Note" || MessageClass == "IPM.Imap" || MessageClass == "IPM.NOTE" || MessageClass == "IPM.Post")
                        {
                            DataGridViewImageColumn Column1 = new DataGridViewImageColumn();
                            Column1.HeaderText = "";
                            Column1.Resizable = DataGridViewTriState.False;
                            Column1.FillWeight = 13.82308f;
                            Column1.Width = 24;
                            DataGridViewImageColumn Column2 = new DataGridViewImageColumn();
                            Column2.HeaderText = "";
                            Column2.Resizable = DataGridViewTriState.False;
                            Column2.FillWeight = 13.82308f;
                            Column2.Width = 24;
                            DataGridViewTextBoxColumn Column3 = new DataGridViewTextBoxColumn();
                            Column3.HeaderText = "FROM";
                            DataGridViewTextBoxColumn Column4 = new DataGridViewTextBoxColumn();
                            Column4.HeaderText = "SUBJECT";
                            DataGridViewTextBoxColumn Column5 = new DataGridViewTextBoxColumn();
                            Column5.HeaderText = "RECEIVED";

                            Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;


                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns.AddRange(Column1, Column2, Column3, Column4, Column5);
                            }));

                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
                            }));
                        }

                        DirectoryInfo inf = new DirectoryInfo(m_ViewFolder);
                        // id.files holds the full paths of the messages to list, one path per row.
                        string[] mboxNames = id.files;
                        int i = 0;
                        // A null files list counts as empty: i stays 0, the loop is skipped, and
                        // the label reads "0 to 0 items of 0".
                        if (mboxNames != null)
                        {
                            i = ((mboxNames).Length);
                        }
                        buttonBack.Invoke(new Action(() =>
                        {
                            buttonBack.Enabled = false;
                        }));
                        buttonForward.Invoke(new Action(() =>
                        {
                            buttonForward.Enabled = false;
                        }));

                        if (i > 0)
                        {
                            labelCountShow.Invoke(new Action(() =>
                            {
                                labelCountShow.Text = "1 to " + i.ToString() + " items of " + i.ToString();
                            }));
                            // Every path in the list is loaded in order. The long-path prefix and
                            // the EML load options are the same as for EML folders.
                            for (int cc = 0; cc < i; cc++)
                            {
                                try
                                {
                                    EmlLoadOptions eslmain = new EmlLoadOptions();
                                    eslmain.PreserveTnefAttachments = true;

                                    string eachF = mboxNames[cc];
                                    if (eachF.Length > 248 && !eachF.Contains(@"\\?\"))
                                    {
                                        eachF = @"\\?\" + eachF;
                                    }
                                    else { }
                                    // Each path is parsed as an EML message and added with index 0
                                    // and its path. The preview for this type reloads the message
                                    // from the row's Tag as a path.
                                    MailMessage mm = MailMessage.Load(eachF, eslmain);
                                    toAddEMLItem(mm, 0, eachF);
                                }
                                catch (Exception ext)
                                {
                                    try
                                    {
                                        // A failing file is logged and its error is shown, and
                                        // then the loop goes on with the next file. Five bad files
                                        // therefore mean five message boxes.
                                        WriteLog((DateTime.Now).ToString() + "___" + ext.Message + "\n" + ext.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                        string message = ext.Message;
                                        TopMostMessageBox.Show(ext.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    }
                                    catch (Exception ext1)
                                    {

                                    }
                                }

                            }
                        }
                        else
                        {
                            labelCountShow.Invoke(new Action(() =>
                            {
                                labelCountShow.Text = "0 to " + i.ToString() + " items of " + i.ToString();
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        // An error outside the loop is only logged, so the grid may be left with
                        // columns and no rows.
                        try
                        {
                            WriteLog((DateTime.Now).ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                            string message = ex.Message;
                        }
                        catch (Exception ext1)
                        {

                        }
                    }
                }
                else if (id.Type.Equals("MBOX Root Folder"))
                {
                    // MBOX root-folder nodes are handled exactly like MBOX folder nodes: their
                    // paths come from id.files, each is loaded as EML, and the preview step treats
                    // both types the same way.
                    m_ViewType = "MBOX Root Folder";
                    try
                    {
                        m_ViewFolder = id.Path;
                        m_ViewType = "MBOX Root Folder";
                        m_ViewRootID = id.RootID;
                        string MessageClass = "IPM.Note";
                        if (MessageClass == "IPM.Note" || MessageClass == "IPM.Imap" || MessageClass == "IPM.NOTE" || MessageClass == "IPM.Post")
                        {
                            DataGridViewImageColumn Column1 = new DataGridViewImageColumn();
                            Column1.HeaderText = "";
                            Column1.Resizable = DataGridViewTriState.False;
                            Column1.FillWeight = 13.82308f;
                            Column1.Width = 24;
                            DataGridViewImageColumn Column2 = new DataGridViewImageColumn();
                            Column2.HeaderText = "";
                            Column2.Resizable = DataGridViewTriState.False;
                            Column2.FillWeight = 13.82308f;
                            Column2.Width = 24;
                            DataGridViewTextBoxColumn Column3 = new DataGridViewTextBoxColumn();
                            Column3.HeaderText = "FROM";
                            DataGridViewTextBoxColumn Column4 = new DataGridViewTextBoxColumn();
                            Column4.HeaderText = "SUBJECT";
                            DataGridViewTextBoxColumn Column5 = new DataGridViewTextBoxColumn();
                            Column5.HeaderText = "RECEIVED";

                            Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;


                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns.AddRange(Column1, Column2, Column3, Column4, Column5);
                            }));

                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
                            }));
                        }

                        DirectoryInfo inf = new DirectoryInfo(m_ViewFolder);
                        // As in the MBOX folder branch, a null files list leaves i at 0 and shows
                        // the zero label.
                        string[] mboxNames = id.files;
                        int i = 0;
                        if (mboxNames != null)
                        {
                            i = ((mboxNames).Length);
                        }
                        buttonBack.Invoke(new Action(() =>
                        {
                            buttonBack.Enabled = false;
                        }));
                        buttonForward.Invoke(new Action(() =>
                        {
                            buttonForward.Enabled = false;
                        }));

                        if (i > 0)
                        {
                            labelCountShow.Invoke(new Action(() =>
                            {
                                labelCountShow.Text = "1 to " + i.ToString() + " items of " + i.ToString();
                            }));
                            for (int cc = 0; cc < i; cc++)
                            {
                                try
                                {
                                    EmlLoadOptions eslmain = new EmlLoadOptions();
                                    eslmain.PreserveTnefAttachments = true;

                                    string eachF = mboxNames[cc];
                                    if (eachF.Length > 248 && !eachF.Contains(@"\\?\"))
                                    {
                                        eachF = @"\\?\" + eachF;
                                    }
                                    else { }
                                    // Each root-folder path is loaded as EML and added with index
                                    // 0 and its path as the row's source.
                                    MailMessage mm = MailMessage.Load(eachF, eslmain);
                                    toAddEMLItem(mm, 0, eachF);
                                }
                                catch (Exception ext)
                                {
                                    try
                                    {
                                        WriteLog((DateTime.Now).ToString() + "___" + ext.Message + "\n" + ext.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                        string message = ext.Message;
                                        // An error on one file is shown and the loop continues, as
                                        // for MBOX folders.
                                        TopMostMessageBox.Show(ext.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    }
                                    catch (Exception ext1)
                                    {

                                    }
                                }

                            }
                        }
                        else
                        {
                            labelCountShow.Invoke(new Action(() =>
                            {
                                labelCountShow.Text = "0 to " + i.ToString() + " items of " + i.ToString();
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            WriteLog((DateTime.Now).ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                            string message = ex.Message;
                        }
                        catch (Exception ext1)
                        {

                        }
                    }
                }
                else if (id.Type.Equals("MBOX Root Folder File"))
                {
                    // MBOX root-folder file nodes also take their paths from id.files and list all
                    // of them, each loaded as an EML message.
                    m_ViewType = "MBOX Root Folder File";
                    try
                    {
                        m_ViewFolder = id.Path;
                        m_ViewType = "MBOX Root Folder File";
                        m_ViewRootID = id.RootID;
                        string MessageClass = "IPM.Note";
                        if (MessageClass == "IPM.Note" || MessageClass == "IPM.Imap" || MessageClass == "IPM.NOTE" || MessageClass == "IPM.Post")
                        {
                            DataGridViewImageColumn Column1 = new DataGridViewImageColumn();
                            Column1.HeaderText = "";
                            Column1.Resizable = DataGridViewTriState.False;
                            Column1.FillWeight = 13.82308f;
                            Column1.Width = 24;
                            DataGridViewImageColumn Column2 = new DataGridViewImageColumn();
                            Column2.HeaderText = "";
                            Column2.Resizable = DataGridViewTriState.False;
                            Column2.FillWeight = 13.82308f;
                            Column2.Width = 24;
                            DataGridViewTextBoxColumn Column3 = new DataGridViewTextBoxColumn();
                            Column3.HeaderText = "FROM";
                            DataGridViewTextBoxColumn Column4 = new DataGridViewTextBoxColumn();
                            Column4.HeaderText = "SUBJECT";
                            DataGridViewTextBoxColumn Column5 = new DataGridViewTextBoxColumn();
                            Column5.HeaderText = "RECEIVED";

                            Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;


                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns.AddRange(Column1, Column2, Column3, Column4, Column5);
                            }));

                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
                            }));
                        }

                        DirectoryInfo inf = new DirectoryInfo(m_ViewFolder);
                        // The file list comes from the node; a null list means no rows and a zero
                        // count.
                        string[] mboxNames = id.files;
                        int i = 0;
                        if (mboxNames != null)
                        {
                            i = ((mboxNames).Length);
                        }
                        buttonBack.Invoke(new Action(() =>
                        {
                            buttonBack.Enabled = false;
                        }));
                        buttonForward.Invoke(new Action(() =>
                        {
                            buttonForward.Enabled = false;
                        }));

                        if (i > 0)
                        {
                            labelCountShow.Invoke(new Action(() =>
                            {
                                labelCountShow.Text = "1 to " + i.ToString() + " items of " + i.ToString();
                            }));
                            for (int cc = 0; cc < i; cc++)
                            {
                                try
                                {
                                    EmlLoadOptions eslmain = new EmlLoadOptions();
                                    eslmain.PreserveTnefAttachments = true;

                                    string eachF = mboxNames[cc];
                                    if (eachF.Length > 248 && !eachF.Contains(@"\\?\"))
                                    {
                                        eachF = @"\\?\" + eachF;
                                    }
                                    else { }
                                    MailMessage mm = MailMessage.Load(eachF, eslmain);
                                    // Every path in the list is added with index 0 and its path,
                                    // in the order id.files gives them.
                                    toAddEMLItem(mm, 0, eachF);
                                }
                                catch (Exception ext)
                                {
                                    try
                                    {
                                        WriteLog((DateTime.Now).ToString() + "___" + ext.Message + "\n" + ext.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                        string message = ext.Message;
                                        TopMostMessageBox.Show(ext.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    }
                                    catch (Exception ext1)
                                    {

                                    }
                                }

                            }
                        }
                        else
                        {
                            labelCountShow.Invoke(new Action(() =>
                            {
                                labelCountShow.Text = "0 to " + i.ToString() + " items of " + i.ToString();
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            WriteLog((DateTime.Now).ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                            string message = ex.Message;
                        }
                        catch (Exception ext1)
                        {

                        }
                    }
                }
                else if (id.Type.Equals("EMLX Folder"))
                {
                    // EMLX folder nodes list the .emlx files of one directory.
                    m_ViewType = "EMLX Folder";
                    try
                    {
                        m_ViewFolder = id.Path;
                        m_ViewRootID = id.RootID;
                        string MessageClass = "IPM.Note";
                        if (MessageClass == "IPM.Note" || MessageClass == "IPM.Imap" || MessageClass == "IPM.NOTE" || MessageClass == "IPM.Post")
                        {
                            DataGridViewImageColumn Column1 = new DataGridViewImageColumn();
                            Column1.HeaderText = "";
                            Column1.Resizable = DataGridViewTriState.False;
                            Column1.FillWeight = 13.82308f;
                            Column1.Width = 24;
                            DataGridViewImageColumn Column2 = new DataGridViewImageColumn();
                            Column2.HeaderText = "";
                            Column2.Resizable = DataGridViewTriState.False;
                            Column2.FillWeight = 13.82308f;
                            Column2.Width = 24;
                            DataGridViewTextBoxColumn Column3 = new DataGridViewTextBoxColumn();
                            Column3.HeaderText = "FROM";
                            DataGridViewTextBoxColumn Column4 = new DataGridViewTextBoxColumn();
                            Column4.HeaderText = "SUBJECT";
                            DataGridViewTextBoxColumn Column5 = new DataGridViewTextBoxColumn();
                            Column5.HeaderText = "RECEIVED";

                            Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;


                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns.AddRange(Column1, Column2, Column3, Column4, Column5);
                            }));

                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
                            }));
                        }

                        DirectoryInfo inf = new DirectoryInfo(m_ViewFolder);
                        // The four-character extension in "*.emlx" is matched exactly, so only
                        // .emlx files are returned, and only from the top directory.
                        FileInfo[] files = inf.GetFiles("*.emlx");
                        int i = files.Length;
                        buttonBack.Invoke(new Action(() =>
                        {
                            buttonBack.Enabled = false;
                        }));
                        buttonForward.Invoke(new Action(() =>
                        {
                            buttonForward.Enabled = false;
                        }));
                        if (i > 0)
                        {
                            labelCountShow.Invoke(new Action(() =>
                            {
                                labelCountShow.Text = "1 to " + i.ToString() + " items of " + i.ToString();
                            }));

                            for (int cc = 0; cc < i; cc++)
                            {
                                try
                                {
                                    // EMLX files are read with their own load options, which keep
                                    // embedded messages in their original format.
                                    EmlxLoadOptions eslmain = new EmlxLoadOptions();
                                    eslmain.PreserveEmbeddedMessageFormat = true;


                                    string eachF = files[cc].FullName;
                                    if (eachF.Length > 248 && !eachF.Contains(@"\\?\"))
                                    {
                                        eachF = @"\\?\" + eachF;
                                    }
                                    else { }
                                    // Each EMLX file becomes a MapiMessage and a row that carries
                                    // its path. The preview step reloads that path with the same
                                    // EMLX options.
                                    MapiMessage msg = MapiMessage.Load(eachF, eslmain);
                                    toAddMSGItem(msg, eachF);
                                }
                                catch (Exception ext)
                                {
                                    // A failing file is only logged, and the loop goes on to the
                                    // next file.
                                    try
                                    {
                                        WriteLog((DateTime.Now).ToString() + "___" + ext.Message + "\n" + ext.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                    }
                                    catch (Exception ext1)
                                    {

                                    }
                                }
                            }
                        }
                        else
                        {
                            labelCountShow.Invoke(new Action(() =>
                            {
                                labelCountShow.Text = "0 to " + i.ToString() + " items of " + i.ToString();
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        // This branch catch calls WriteLog without a guard of its own, so if the
                        // log write itself throws, that exception goes to the outer catch.
                        WriteLog((DateTime.Now).ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                        string message = ex.Message;
                    }
                }
                else if (id.Type.Equals("MSG Folder"))
                {
                    // MSG folder nodes list the .msg files of one directory.
                    m_ViewType = "MSG Folder";
                    try
                    {
                        m_ViewFolder = id.Path;
                        m_ViewRootID = id.RootID;
                        string MessageClass = "IPM.Note";
                        if (MessageClass == "IPM.Note" || MessageClass == "IPM.Imap" || MessageClass == "IPM.NOTE" || MessageClass == "IPM.Post")
                        {
                            DataGridViewImageColumn Column1 = new DataGridViewImageColumn();
                            Column1.HeaderText = "";
                            Column1.Resizable = DataGridViewTriState.False;
                            Column1.FillWeight = 13.82308f;
                            Column1.Width = 24;
                            DataGridViewImageColumn Column2 = new DataGridViewImageColumn();
                            Column2.HeaderText = "";
                            Column2.Resizable = DataGridViewTriState.False;
                            Column2.FillWeight = 13.82308f;
                            Column2.Width = 24;
                            DataGridViewTextBoxColumn Column3 = new DataGridViewTextBoxColumn();
                            Column3.HeaderText = "FROM";
                            DataGridViewTextBoxColumn Column4 = new DataGridViewTextBoxColumn();
                            Column4.HeaderText = "SUBJECT";
                            DataGridViewTextBoxColumn Column5 = new DataGridViewTextBoxColumn();
                            Column5.HeaderText = "RECEIVED";

                            Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;


                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns.AddRange(Column1, Column2, Column3, Column4, Column5);
                            }));

                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
                            }));
                        }

                        DirectoryInfo inf = new DirectoryInfo(m_ViewFolder);
                        // With a three-character extension, "*.msg" also matches longer extensions
                        // that begin with msg, and it searches only the top directory.
                        FileInfo[] files = inf.GetFiles("*.msg");
                        int i = files.Length;
                        buttonBack.Invoke(new Action(() =>
                        {
                            buttonBack.Enabled = false;
                        }));
                        buttonForward.Invoke(new Action(() =>
                        {
                            buttonForward.Enabled = false;
                        }));
                        if (i > 0)
                        {
                            labelCountShow.Invoke(new Action(() =>
                            {
                                labelCountShow.Text = "1 to " + i.ToString() + " items of " + i.ToString();
                            }));

                            for (int cc = 0; cc < i; cc++)
                            {
                                try
                                {
                                    // MSG files are read with MSG load options that keep TNEF
                                    // attachments. The same options are used again when the
                                    // preview reloads the file.
                                    MsgLoadOptions eslmain = new MsgLoadOptions();
                                    eslmain.PreserveTnefAttachments = true;

                                    string eachF = files[cc].FullName;
                                    if (eachF.Length > 248 && !eachF.Contains(@"\\?\"))
                                    {
                                        eachF = @"\\?\" + eachF;
                                    }
                                    else { }
                                    // Each file becomes a MapiMessage and a row that carries its
                                    // path.
                                    MapiMessage msg = MapiMessage.Load(eachF, eslmain);
                                    toAddMSGItem(msg, eachF);
                                }
                                catch (Exception ext)
                                {
                                    try
                                    {
                                        WriteLog((DateTime.Now).ToString() + "___" + ext.Message + "\n" + ext.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                        string message = ext.Message;
                                        // A failing MSG file is logged and its error is shown,
                                        // then the loop continues with the next file.
                                        TopMostMessageBox.Show(ext.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    }
                                    catch (Exception ext1)
                                    {

                                    }
                                }
                            }
                        }
                        else
                        {
                            labelCountShow.Invoke(new Action(() =>
                            {
                                labelCountShow.Text = "0 to " + i.ToString() + " items of " + i.ToString();
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            WriteLog((DateTime.Now).ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                            string message = ex.Message;
                        }
                        catch (Exception ext1)
                        {

                        }
                    }
                }
                else if (id.Type.Equals("EML File"))
                {
                    // EML file nodes list the exact files given in the node's files list and do
                    // not search a directory.
                    m_ViewType = "EML File";
                    try
                    {
                        m_ViewFolder = id.Path;
                        m_ViewRootID = id.RootID;
                        string MessageClass = "IPM.Note";
                        if (MessageClass == "IPM.Note" || MessageClass == "IPM.Imap" || MessageClass == "IPM.NOTE" || MessageClass == "IPM.Post")
                        {
                            DataGridViewImageColumn Column1 = new DataGridViewImageColumn();
                            Column1.HeaderText = "";
                            Column1.Resizable = DataGridViewTriState.False;
                            Column1.FillWeight = 13.82308f;
                            Column1.Width = 24;
                            DataGridViewImageColumn Column2 = new DataGridViewImageColumn();
                            Column2.HeaderText = "";
                            Column2.Resizable = DataGridViewTriState.False;
                            Column2.FillWeight = 13.82308f;
                            Column2.Width = 24;
                            DataGridViewTextBoxColumn Column3 = new DataGridViewTextBoxColumn();
                            Column3.HeaderText = "FROM";
                            DataGridViewTextBoxColumn Column4 = new DataGridViewTextBoxColumn();
                            Column4.HeaderText = "SUBJECT";
                            DataGridViewTextBoxColumn Column5 = new DataGridViewTextBoxColumn();
                            Column5.HeaderText = "RECEIVED";

                            Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;


                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns.AddRange(Column1, Column2, Column3, Column4, Column5);
                            }));

                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
                            }));
                        }
                        // A null files list throws at Length. The branch catch only logs it, so
                        // the new columns stay with no rows and the label keeps its previous text.
                        string[] files = id.files;
                        int i = files.Length;
                        buttonBack.Invoke(new Action(() =>
                        {
                            buttonBack.Enabled = false;
                        }));
                        buttonForward.Invoke(new Action(() =>
                        {
                            buttonForward.Enabled = false;
                        }));
                        if (i > 0)
                        {
                            labelCountShow.Invoke(new Action(() =>
                            {
                                labelCountShow.Text = "1 to " + i.ToString() + " items of " + i.ToString();
                            }));

                            for (int cc = 0; cc < i; cc++)
                            {
                                try
                                {
                                    // Each listed path is loaded with EML options after the same
                                    // long-path handling as in the folder branches.
                                    EmlLoadOptions eslmain = new EmlLoadOptions();
                                    eslmain.PreserveTnefAttachments = true;

                                    string eachF = files[cc];
                                    if (eachF.Length > 248 && !eachF.Contains(@"\\?\"))
                                    {
                                        eachF = @"\\?\" + eachF;
                                    }
                                    else { }
                                    MapiMessage msg = MapiMessage.Load(eachF, eslmain);
                                    // The row carries the path that was actually opened, including
                                    // any \\?\ prefix, and that is the path the preview step
                                    // loads.
                                    toAddMSGItem(msg, eachF);
                                }
                                catch (Exception ext)
                                {
                                    // This per-file log call has no guard. If it throws, the loop
                                    // ends and the branch catch logs again, so the remaining files
                                    // are not listed.
                                    WriteLog((DateTime.Now).ToString() + "___" + ext.Message + "\n" + ext.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                }
                            }
                        }
                        else
                        {
                            labelCountShow.Invoke(new Action(() =>
                            {
                                labelCountShow.Text = "0 to " + i.ToString() + " items of " + i.ToString();
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            WriteLog((DateTime.Now).ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                            string message = ex.Message;
                        }
                        catch (Exception ext1)
                        {

                        }
                    }
                }
                else if (id.Type.Equals("EMLX File"))
                {
                    // EMLX file nodes list the EMLX paths given in id.files.
                    m_ViewType = "EMLX File";
                    try
                    {
                        m_ViewFolder = id.Path;
                        m_ViewRootID = id.RootID;
                        string MessageClass = "IPM.Note";
                        if (MessageClass == "IPM.Note" || MessageClass == "IPM.Imap" || MessageClass == "IPM.NOTE" || MessageClass == "IPM.Post")
                        {
                            DataGridViewImageColumn Column1 = new DataGridViewImageColumn();
                            Column1.HeaderText = "";
                            Column1.Resizable = DataGridViewTriState.False;
                            Column1.FillWeight = 13.82308f;
                            Column1.Width = 24;
                            DataGridViewImageColumn Column2 = new DataGridViewImageColumn();
                            Column2.HeaderText = "";
                            Column2.Resizable = DataGridViewTriState.False;
                            Column2.FillWeight = 13.82308f;
                            Column2.Width = 24;
                            DataGridViewTextBoxColumn Column3 = new DataGridViewTextBoxColumn();
                            Column3.HeaderText = "FROM";
                            DataGridViewTextBoxColumn Column4 = new DataGridViewTextBoxColumn();
                            Column4.HeaderText = "SUBJECT";
                            DataGridViewTextBoxColumn Column5 = new DataGridViewTextBoxColumn();
                            Column5.HeaderText = "RECEIVED";

                            Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;


                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns.AddRange(Column1, Column2, Column3, Column4, Column5);
                            }));

                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
                            }));
                        }
                        // As for EML files, a null list throws here and the listing ends with only
                        // a log entry.
                        string[] files = id.files;
                        int i = files.Length;
                        buttonBack.Invoke(new Action(() =>
                        {
                            buttonBack.Enabled = false;
                        }));
                        buttonForward.Invoke(new Action(() =>
                        {
                            buttonForward.Enabled = false;
                        }));
                        if (i > 0)
                        {
                            labelCountShow.Invoke(new Action(() =>
                            {
                                labelCountShow.Text = "1 to " + i.ToString() + " items of " + i.ToString();
                            }));

                            for (int cc = 0; cc < i; cc++)
                            {
                                try
                                {
                                    // Each EMLX path is loaded with options that keep embedded
                                    // messages in their original format.
                                    EmlxLoadOptions eslmain = new EmlxLoadOptions();
                                    eslmain.PreserveEmbeddedMessageFormat = true;

                                    string eachF = files[cc];
                                    if (eachF.Length > 248 && !eachF.Contains(@"\\?\"))
                                    {
                                        eachF = @"\\?\" + eachF;
                                    }
                                    else { }
                                    MapiMessage msg = MapiMessage.Load(eachF, eslmain);
                                    toAddMSGItem(msg, eachF);
                                }
                                catch (Exception ext)
                                {
                                    // A failing EMLX file is logged, and the loop goes on unless
                                    // the log write itself throws.
                                    WriteLog((DateTime.Now).ToString() + "___" + ext.Message + "\n" + ext.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                }
                            }
                        }
                        else
                        {
                            labelCountShow.Invoke(new Action(() =>
                            {
                                labelCountShow.Text = "0 to " + i.ToString() + " items of " + i.ToString();
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            WriteLog((DateTime.Now).ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                            string message = ex.Message;
                        }
                        catch (Exception ext1)
                        {

                        }
                    }
                }
                else if (id.Type.Equals("MSG File"))
                {
                    // MSG file nodes list the MSG paths given in id.files.
                    m_ViewType = "MSG File";
                    try
                    {
                        m_ViewFolder = id.Path;
                        m_ViewRootID = id.RootID;
                        string MessageClass = "IPM.Note";
                        if (MessageClass == "IPM.Note" || MessageClass == "IPM.Imap" || MessageClass == "IPM.NOTE" || MessageClass == "IPM.Post")
                        {
                            DataGridViewImageColumn Column1 = new DataGridViewImageColumn();
                            Column1.HeaderText = "";
                            Column1.Resizable = DataGridViewTriState.False;
                            Column1.FillWeight = 13.82308f;
                            Column1.Width = 24;
                            DataGridViewImageColumn Column2 = new DataGridViewImageColumn();
                            Column2.HeaderText = "";
                            Column2.Resizable = DataGridViewTriState.False;
                            Column2.FillWeight = 13.82308f;
                            Column2.Width = 24;
                            DataGridViewTextBoxColumn Column3 = new DataGridViewTextBoxColumn();
                            Column3.HeaderText = "FROM";
                            DataGridViewTextBoxColumn Column4 = new DataGridViewTextBoxColumn();
                            Column4.HeaderText = "SUBJECT";
                            DataGridViewTextBoxColumn Column5 = new DataGridViewTextBoxColumn();
                            Column5.HeaderText = "RECEIVED";

                            Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                            Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;


                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns.AddRange(Column1, Column2, Column3, Column4, Column5);
                            }));

                            dataGridView1.Invoke(new Action(() =>
                            {
                                dataGridView1.Columns[1].DefaultCellStyle.NullValue = null;
                            }));
                        }
                        // The node's files list gives the full path of every message; a null list
                        // throws at Length.
                        string[] files = id.files;

                        int i = files.Length;
                        buttonBack.Invoke(new Action(() =>
                        {
                            buttonBack.Enabled = false;
                        }));
                        buttonForward.Invoke(new Action(() =>
                        {
                            buttonForward.Enabled = false;
                        }));
                        if (i > 0)
                        {
                            labelCountShow.Invoke(new Action(() =>
                            {
                                labelCountShow.Text = "1 to " + i.ToString() + " items of " + i.ToString();
                            }));

                            for (int cc = 0; cc < i; cc++)
                            {
                                try
                                {
                                    // Each MSG path is loaded with MSG options that keep TNEF
                                    // attachments.
                                    MsgLoadOptions eslmain = new MsgLoadOptions();
                                    eslmain.PreserveTnefAttachments = true;

                                    string eachF = files[cc];
                                    if (eachF.Length > 248 && !eachF.Contains(@"\\?\"))
                                    {
                                        eachF = @"\\?\" + eachF;
                                    }
                                    else { }
                                    MapiMessage msg = MapiMessage.Load(eachF, eslmain);
                                    toAddMSGItem(msg, eachF);
                                }
                                catch (Exception ext)
                                {
                                    try
                                    {
                                        WriteLog((DateTime.Now).ToString() + "___" + ext.Message + "\n" + ext.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                        string message = ext.Message;
                                        TopMostMessageBox.Show(ext.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    }
                                    catch (Exception ext2)
                                    {

                                    }
                                    // Unlike the MSG folder branch, the first failing file here
                                    // shows its error and then stops the listing. The files after
                                    // it are not added.
                                    break;
                                }
                            }
                        }
                        else
                        {
                            labelCountShow.Invoke(new Action(() =>
                            {
                                labelCountShow.Text = "0 to " + i.ToString() + " items of " + i.ToString();
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            WriteLog((DateTime.Now).ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                            string message = ex.Message;
                        }
                        catch (Exception ext2)
                        {

                        }
                    }
                }

                // The preview step runs after every branch, even one that failed, as long as at
                // least one row was added. Only the first row is ever previewed.
                if (dataGridView1.Rows.Count > 0)
                {
                    // The settings button is enabled only when there is a row to work with. The
                    // empty-grid branch at the end disables it.
                    buttonSettingView.Invoke(new Action(() =>
                    {
                        buttonSettingView.Enabled = true;
                    }));
                    // The Tag of the first row carries what is needed to reload the item. Going by
                    // the casts below, it is an entry id for Outlook and store sources, a file
                    // path for EML, EMLX, MSG and MBOX folder types, and the MailMessage object
                    // itself for an MBOX file.
                    DataGridViewRow dgr = dataGridView1.Rows[0];
                    if (dgr != null)
                    {
                        // Dispatches on the m_ViewType set by the listing branch. The string must
                        // match a value assigned above exactly, or no preview is written.
                        if (m_ViewType.Equals("Outlook"))
                        {
                            try
                            {
                                // The listing branch ended its session, so the preview logs on
                                // again with the same profile and, on success, logs off at the
                                // end.
                                if (m_NS != null)
                                {
                                    if (m_NS.LoggedOn == true)
                                    {
                                        m_NS.Logoff();
                                    }
                                }
                                m_NS.Logon(m_ChoosedProfile);
                                // The message is found in the store saved in m_ViewStoreID, by the
                                // entry id held in the row's Tag.
                                RDOMail a_Mail = m_NS.GetStoreFromID(m_ViewStoreID).GetMessageFromID((string)dgr.Tag);
                                // myFile and myFolder are the fixed preview targets. The page is
                                // always Preview.html, and its resources go into Preview_files
                                // next to it.
                                string myFile = System.IO.Path.Combine(myDir + "\\" + m_TempDirectory, @"Preview.html");
                                string myFolder = System.IO.Path.Combine(myDir + "\\" + m_TempDirectory, @"Preview_files");

                                // The previous page and its resource folder are removed first, so
                                // nothing from the last preview is left on disk when the new page
                                // is written.
                                if (File.Exists(myFile))
                                {
                                    File.Delete(myFile);
                                }
                                if (Directory.Exists(myFolder))
                                {
                                    // Each resource file is deleted one by one, because the
                                    // directory can only be removed once it is empty.
                                    string[] f = Directory.GetFiles(myFolder);
                                    foreach (var ff in f)
                                    {
                                        // Attributes are reset to Normal before each delete,
                                        // because File.Delete fails on read-only files.
                                        System.IO.File.SetAttributes(ff, FileAttributes.Normal);
                                        File.Delete(ff);
                                    }
                                    // The non-recursive Directory.Delete succeeds only when no
                                    // subfolders remain. If any exist, it throws, and the catch
                                    // logs the error and shows it.
                                    Directory.Delete(myFolder);
                                }
                                // The class is upper-cased and tested with Contains in a fixed
                                // order, and the first match wins. For example, IPM.Note.SMIME
                                // contains IPM.NOTE and takes the mail branch. Each later branch
                                // casts the item to the matching Redemption type with as; if the
                                // item is of another type, the cast yields null and the SaveAs
                                // call throws into the catch.
                                if (a_Mail.MessageClass.ToUpper().Contains("IPM.Note".ToUpper()))
                                {
                                    ((IRDOMail)a_Mail).SaveAs(myFile, rdoSaveAsType.olHTML);
                                    // Url points the browser at the page that was just saved,
                                    // Refresh reloads it, and Show makes the control visible. Each
                                    // is a separate synchronous Invoke, so they run in this order.
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Url = new System.Uri(@"file:///" + myFile);
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Refresh();
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Show();
                                    }));
                                }
                                else if (a_Mail.MessageClass.ToUpper().Contains("IPM.post".ToUpper()))
                                {
                                    ((IRDOPostItem)(a_Mail as RDOPostItem)).SaveAs(myFile, rdoSaveAsType.olHTML);
                                    // A post item reaches this point only when its class contains
                                    // IPM.POST and not IPM.NOTE. It was saved through the
                                    // post-item interface before the browser is pointed at it.
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Url = new System.Uri(@"file:///" + myFile);
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Refresh();
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Show();
                                    }));
                                }
                                else if (a_Mail.MessageClass.ToUpper().Contains("IPM.contact".ToUpper()))
                                {
                                    ((IRDOContactItem)(a_Mail as RDOContactItem)).SaveAs(myFile, rdoSaveAsType.olHTML);
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Url = new System.Uri(@"file:///" + myFile);
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Refresh();
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Show();
                                    }));
                                }
                                else if (a_Mail.MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
                                {
                                    ((IRDODistListItem)(a_Mail as RDODistListItem)).SaveAs(myFile, rdoSaveAsType.olHTML);
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Url = new System.Uri(@"file:///" + myFile);
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Refresh();
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Show();
                                    }));
                                }
                                else if (a_Mail.MessageClass.ToUpper().Contains("IPM.document".ToUpper()))
                                {
                                    ((IRDODocumentItem)(a_Mail as RDODocumentItem)).SaveAs(myFile, rdoSaveAsType.olHTML);
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Url = new System.Uri(@"file:///" + myFile);
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Refresh();
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Show();
                                    }));
                                }
                                else if (a_Mail.MessageClass.ToUpper().Contains("IPM.appointment".ToUpper()))
                                {
                                    ((IRDOAppointmentItem)(a_Mail as RDOAppointmentItem)).SaveAs(myFile, rdoSaveAsType.olHTML);
                                    // Appointments are written through the appointment interface.
                                    // A class reaches this branch only when none of the note,
                                    // post, contact, distribution-list or document tests matched
                                    // it.
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Url = new System.Uri(@"file:///" + myFile);
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Refresh();
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Show();
                                    }));
                                }
                                else if (a_Mail.MessageClass.ToUpper().Contains("IPM.meeting".ToUpper()))
                                {
                                    ((IRDOMeetingItem)(a_Mail as RDOMeetingItem)).SaveAs(myFile, rdoSaveAsType.olHTML);
                                    // A meeting item is saved through the meeting interface, but
                                    // only when its class contains IPM.MEETING as one piece of
                                    // text.
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Url = new System.Uri(@"file:///" + myFile);
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Refresh();
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Show();
                                    }));
                                }
                                else if (a_Mail.MessageClass.ToUpper().Contains("IPM.stickynote".ToUpper()))
                                {
                                    ((IRDONoteItem)(a_Mail as RDONoteItem)).SaveAs(myFile, rdoSaveAsType.olHTML);
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Url = new System.Uri(@"file:///" + myFile);
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Refresh();
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Show();
                                    }));
                                }
                                else if (a_Mail.MessageClass.ToUpper().Contains("IPM.task".ToUpper()) && !a_Mail.MessageClass.ToUpper().Contains("IPM.taskrequest".ToUpper()))
                                {
                                    ((IRDOTaskItem)(a_Mail as RDOTaskItem)).SaveAs(myFile, rdoSaveAsType.olHTML);
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Url = new System.Uri(@"file:///" + myFile);
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Refresh();
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Show();
                                    }));
                                }
                                else if (a_Mail.MessageClass.ToUpper().Contains("IPM.taskrequest".ToUpper()))
                                {
                                    ((IRDOTaskRequestItem)(a_Mail as RDOTaskRequestItem)).SaveAs(myFile, rdoSaveAsType.olHTML);
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Url = new System.Uri(@"file:///" + myFile);
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Refresh();
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Show();
                                    }));
                                }
                                else if (a_Mail.MessageClass.ToUpper().Contains("IPM.report".ToUpper()))
                                {
                                    ((IRDOReportItem)(a_Mail as RDOReportItem)).SaveAs(myFile, rdoSaveAsType.olHTML);
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Url = new System.Uri(@"file:///" + myFile);
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Refresh();
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Show();
                                    }));
                                }
                                else if (a_Mail.MessageClass.ToUpper().Contains("IPM.journal".ToUpper()) || a_Mail.MessageClass.ToUpper().Contains("IPM.activity".ToUpper()))
                                {
                                    ((IRDOJournalItem)(a_Mail as RDOJournalItem)).SaveAs(myFile, rdoSaveAsType.olHTML);
                                    // Journal items, whose class contains IPM.JOURNAL or
                                    // IPM.ACTIVITY, are saved through the journal interface.
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Url = new System.Uri(@"file:///" + myFile);
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Refresh();
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Show();
                                    }));
                                }
                                else
                                {
                                    ((IRDOMail)a_Mail).SaveAs(myFile, rdoSaveAsType.olHTML);
                                    // Any class not named above is saved through the generic mail
                                    // interface as HTML.
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Url = new System.Uri(@"file:///" + myFile);
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Refresh();
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Show();
                                    }));
                                }
                                // Logs off after a successful preview, so no session is kept open
                                // until the next call.
                                m_NS.Logoff();
                            }
                            catch (Exception ex)
                            {
                                // On failure the session is logged off if it is still logged on.
                                // The error is then logged and shown with the Hand icon, and no
                                // new page is loaded.
                                if (m_NS != null)
                                {
                                    if (m_NS.LoggedOn == true)
                                    {
                                        m_NS.Logoff();
                                    }
                                }
                                try
                                {
                                    WriteLog((DateTime.Now).ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                    TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                }
                                catch (Exception ext1)
                                {

                                }
                            }
                        }
                        else if (m_ViewType.Equals("OST/PST"))
                        {

                            // The store preview reloads the message from the file, because the
                            // listing branch has already disposed the store.
                            try
                            {
                                string myFile = System.IO.Path.Combine(myDir + "\\" + m_TempDirectory, @"Preview.html");
                                string myFolder = System.IO.Path.Combine(myDir + "\\" + m_TempDirectory, @"Preview_files");

                                if (File.Exists(myFile))
                                {
                                    File.Delete(myFile);
                                }
                                if (Directory.Exists(myFolder))
                                {
                                    string[] f = Directory.GetFiles(myFolder);
                                    foreach (var ff in f)
                                    {
                                        System.IO.File.SetAttributes(ff, FileAttributes.Normal);
                                        File.Delete(ff);
                                    }
                                    Directory.Delete(myFolder);
                                }
                                // The store is opened again without write access from m_ViewFile.
                                // It is disposed after the page is shown, or in the catch if
                                // anything fails.
                                m_PS = PersonalStorage.FromFile(m_ViewFile, false);
                                {
                                    // ExtractMessage reads the full message for the entry id that
                                    // the listing put in the row's Tag.
                                    MapiMessage mm = m_PS.ExtractMessage((string)dgr.Tag);
                                    // The class tests here are exact and case-sensitive.
                                    // IPM.Contact, IPM.Task, IPM.Appointment, IPM.Activity and
                                    // IPM.DistList each go to their own preview helper; any other
                                    // class, including IPM.Contact.Custom or IPM.Note, is
                                    // converted to a MailMessage and saved as HTML.
                                    if (mm.MessageClass == "IPM.Contact")
                                    {
                                        previewContact(mm);
                                    }
                                    else if (mm.MessageClass == "IPM.Task")
                                    {
                                        previewTask(mm);
                                    }
                                    else if (mm.MessageClass == "IPM.Appointment")
                                    {
                                        previewCalendar(mm);
                                    }
                                    else if (mm.MessageClass == "IPM.Activity")
                                    {
                                        previewJournal(mm);
                                    }
                                    else if (mm.MessageClass == "IPM.DistList")
                                    {
                                        previewDistList(mm);
                                    }
                                    else
                                    {
                                        // The conversion uses default MailConversionOptions. The
                                        // HTML save writes a header block with the message fields
                                        // above the body.
                                        MailConversionOptions tcx = new MailConversionOptions();
                                        MailMessage mso = mm.ToMailMessage(tcx);
                                        HtmlSaveOptions tco = new HtmlSaveOptions();
                                        tco.MailMessageSaveType = MailMessageSaveType.HtmlFormat;
                                        tco.HtmlFormatOptions = HtmlFormatOptions.WriteHeader;
                                        // SaveToFile writes images and other resources as separate
                                        // files next to the page instead of embedding them in the
                                        // HTML.
                                        tco.ResourceRenderingMode = ResourceRenderingMode.SaveToFile;
                                        // The page is saved to myFile, the same absolute path
                                        // that the browser opens.
                                        mso.Save(myFile, tco);
                                    }
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Url = new System.Uri(@"file:///" + myFile);
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Refresh();
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Show();
                                    }));
                                    // The store is closed right after the page has been handed to
                                    // the browser, and m_PS is cleared so later code does not
                                    // dispose it a second time.
                                    m_PS.Dispose();
                                    m_PS = null;
                                }
                            }
                            catch (Exception ex)
                            {
                                try
                                {
                                    WriteLog((DateTime.Now).ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                    // A store opened before the failure is closed here as well, so
                                    // the file is not left open when the error is shown.
                                    if (m_PS != null)
                                    {
                                        m_PS.Dispose();
                                        m_PS = null;
                                    }
                                    TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                }
                                catch (Exception ext1)
                                {

                                }
                            }
                        }
                        else if (m_ViewType.Equals("EML File") || m_ViewType.Equals("EML Folder"))
                        {
                            // EML previews load the file whose path is in the row's Tag, with the
                            // same load options that were used when it was listed.
                            try
                            {
                                string myFile = System.IO.Path.Combine(myDir + "\\" + m_TempDirectory, @"Preview.html");
                                string myFolder = System.IO.Path.Combine(myDir + "\\" + m_TempDirectory, @"Preview_files");

                                if (File.Exists(myFile))
                                {
                                    File.Delete(myFile);
                                }
                                if (Directory.Exists(myFolder))
                                {
                                    string[] f = Directory.GetFiles(myFolder);
                                    foreach (var ff in f)
                                    {
                                        System.IO.File.SetAttributes(ff, FileAttributes.Normal);
                                        File.Delete(ff);
                                    }
                                    Directory.Delete(myFolder);
                                }
                                // The options ask the EML reader to keep TNEF attachments,
                                // matching the listing branches.
                                EmlLoadOptions eslMain = new EmlLoadOptions();
                                eslMain.PreserveTnefAttachments = true;
                                {
                                    // The path in the Tag already carries any \\?\ prefix the
                                    // listing added, so long paths load here as well.
                                    MapiMessage mm = MapiMessage.Load((string)dgr.Tag, eslMain);
                                    if (mm.MessageClass == "IPM.Contact")
                                    {
                                        previewContact(mm);
                                    }
                                    else if (mm.MessageClass == "IPM.Task")
                                    {
                                        previewTask(mm);
                                    }
                                    else if (mm.MessageClass == "IPM.Appointment")
                                    {
                                        previewCalendar(mm);
                                    }
                                    else if (mm.MessageClass == "IPM.Activity")
                                    {
                                        previewJournal(mm);
                                    }
                                    else if (mm.MessageClass == "IPM.DistList")
                                    {
                                        previewDistList(mm);
                                    }
                                    else
                                    {
                                        HtmlSaveOptions tcl = new HtmlSaveOptions();
                                        tcl.MailMessageSaveType = MailMessageSaveType.HtmlFormat;
                                        // EML and EMLX previews also set RenderCalendarEvent, so a
                                        // message that carries a calendar event shows that event
                                        // in the page. The MSG, store and MBOX previews write only
                                        // the header.
                                        tcl.HtmlFormatOptions = HtmlFormatOptions.WriteHeader | HtmlFormatOptions.RenderCalendarEvent;
                                        tcl.ResourceRenderingMode = ResourceRenderingMode.SaveToFile;
                                        mm.Save(m_TempDirectory + "\\Preview.html", tcl);
                                    }
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Url = new System.Uri(@"file:///" + myFile);
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Refresh();
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Show();
                                    }));
                                }
                            }
                            catch (Exception ex)
                            {
                                try
                                {
                                    WriteLog((DateTime.Now).ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                    TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                }
                                catch (Exception ext1)
                                {

                                }
                            }
                        }
                        else if (m_ViewType.Equals("EMLX File") || m_ViewType.Equals("EMLX Folder"))
                        {
                            try
                            {
                                string myFile = System.IO.Path.Combine(myDir + "\\" + m_TempDirectory, @"Preview.html");
                                string myFolder = System.IO.Path.Combine(myDir + "\\" + m_TempDirectory, @"Preview_files");

                                if (File.Exists(myFile))
                                {
                                    File.Delete(myFile);
                                }
                                if (Directory.Exists(myFolder))
                                {
                                    string[] f = Directory.GetFiles(myFolder);
                                    foreach (var ff in f)
                                    {
                                        System.IO.File.SetAttributes(ff, FileAttributes.Normal);
                                        File.Delete(ff);
                                    }
                                    Directory.Delete(myFolder);
                                }
                                // EMLX previews reload the path from the Tag with the EMLX options
                                // used at listing time, which keep embedded messages in their
                                // original format.
                                EmlxLoadOptions emlxOp = new EmlxLoadOptions();
                                emlxOp.PreserveEmbeddedMessageFormat = true;
                                {
                                    // The same exact class dispatch as for EML decides between a
                                    // preview helper and a plain HTML save.
                                    MapiMessage mm = MapiMessage.Load((string)dgr.Tag, emlxOp);
                                    if (mm.MessageClass == "IPM.Contact")
                                    {
                                        previewContact(mm);
                                    }
                                    else if (mm.MessageClass == "IPM.Task")
                                    {
                                        previewTask(mm);
                                    }
                                    else if (mm.MessageClass == "IPM.Appointment")
                                    {
                                        previewCalendar(mm);
                                    }
                                    else if (mm.MessageClass == "IPM.Activity")
                                    {
                                        previewJournal(mm);
                                    }
                                    else if (mm.MessageClass == "IPM.DistList")
                                    {
                                        previewDistList(mm);
                                    }
                                    else
                                    {
                                        HtmlSaveOptions tcy = new HtmlSaveOptions();
                                        tcy.MailMessageSaveType = MailMessageSaveType.HtmlFormat;
                                        tcy.HtmlFormatOptions = HtmlFormatOptions.WriteHeader | HtmlFormatOptions.RenderCalendarEvent;
                                        tcy.ResourceRenderingMode = ResourceRenderingMode.SaveToFile;
                                        mm.Save(m_TempDirectory + "\\Preview.html", tcy);
                                    }
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Url = new System.Uri(@"file:///" + myFile);
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Refresh();
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Show();
                                    }));
                                }
                            }
                            catch (Exception ex)
                            {
                                try
                                {
                                    WriteLog((DateTime.Now).ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                    TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                }
                                catch (Exception ext1)
                                {

                                }
                            }
                        }
                        else if (m_ViewType.Equals("MSG File") || m_ViewType.Equals("MSG Folder"))
                        {
                            try
                            {
                                string myFile = System.IO.Path.Combine(myDir + "\\" + m_TempDirectory, @"Preview.html");
                                string myFolder = System.IO.Path.Combine(myDir + "\\" + m_TempDirectory, @"Preview_files");

                                if (File.Exists(myFile))
                                {
                                    File.Delete(myFile);
                                }
                                if (Directory.Exists(myFolder))
                                {
                                    string[] f = Directory.GetFiles(myFolder);
                                    foreach (var ff in f)
                                    {
                                        System.IO.File.SetAttributes(ff, FileAttributes.Normal);
                                        File.Delete(ff);
                                    }
                                    Directory.Delete(myFolder);
                                }
                                // MSG previews reload the path from the Tag with MSG options that
                                // keep TNEF attachments.
                                MsgLoadOptions emlxOp = new MsgLoadOptions();
                                emlxOp.PreserveTnefAttachments = true;
                                {
                                    MapiMessage mm = MapiMessage.Load((string)dgr.Tag, emlxOp);
                                    if (mm.MessageClass == "IPM.Contact")
                                    {
                                        previewContact(mm);
                                    }
                                    else if (mm.MessageClass == "IPM.Task")
                                    {
                                        previewTask(mm);
                                    }
                                    else if (mm.MessageClass == "IPM.Appointment")
                                    {
                                        previewCalendar(mm);
                                    }
                                    else if (mm.MessageClass == "IPM.Activity")
                                    {
                                        previewJournal(mm);
                                    }
                                    else if (mm.MessageClass == "IPM.DistList")
                                    {
                                        previewDistList(mm);
                                    }
                                    else
                                    {
                                        HtmlSaveOptions tcz = new HtmlSaveOptions();
                                        tcz.MailMessageSaveType = MailMessageSaveType.HtmlFormat;
                                        // MSG pages get the header block but no calendar
                                        // rendering, unlike EML and EMLX.
                                        tcz.HtmlFormatOptions = HtmlFormatOptions.WriteHeader;
                                        tcz.ResourceRenderingMode = ResourceRenderingMode.SaveToFile;
                                        mm.Save(m_TempDirectory + "\\Preview.html", tcz);
                                    }
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Url = new System.Uri(@"file:///" + myFile);
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Refresh();
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Show();
                                    }));
                                }
                            }
                            catch (Exception ex)
                            {
                                try
                                {
                                    WriteLog((DateTime.Now).ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                    TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                }
                                catch (Exception ext1)
                                {

                                }
                            }
                        }
                        else if (m_ViewType.Equals("MBOX File"))
                        {
                            // For an MBOX file nothing is reloaded from disk: the message object
                            // kept in the row is saved directly.
                            try
                            {
                                string myFile = System.IO.Path.Combine(myDir + "\\" + m_TempDirectory, @"Preview.html");
                                string myFolder = System.IO.Path.Combine(myDir + "\\" + m_TempDirectory, @"Preview_files");

                                if (File.Exists(myFile))
                                {
                                    File.Delete(myFile);
                                }
                                if (Directory.Exists(myFolder))
                                {
                                    string[] f = Directory.GetFiles(myFolder);
                                    foreach (var ff in f)
                                    {
                                        System.IO.File.SetAttributes(ff, FileAttributes.Normal);
                                        File.Delete(ff);
                                    }
                                    Directory.Delete(myFolder);
                                }
                                // The Tag must hold the MailMessage that the listing added. Any
                                // other value makes this cast throw, and the catch logs and shows
                                // the error.
                                MailMessage mm = (MailMessage)dgr.Tag;
                                MapiMessage mssg = MapiMessage.FromMailMessage(mm);
                                {
                                    HtmlSaveOptions tco = new HtmlSaveOptions();
                                    tco.MailMessageSaveType = MailMessageSaveType.HtmlFormat;
                                    tco.HtmlFormatOptions = HtmlFormatOptions.WriteHeader;
                                    tco.ResourceRenderingMode = ResourceRenderingMode.SaveToFile;
                                    // Every MBOX-file item is saved as mail HTML with a header and
                                    // resources as separate files. No class-based dispatch is done
                                    // for this type.
                                    mm.Save(m_TempDirectory + "\\Preview.html", tco);
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Url = new System.Uri(@"file:///" + myFile);
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Refresh();
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Show();
                                    }));


                                }
                            }
                            catch (Exception ex)
                            {
                                try
                                {
                                    WriteLog((DateTime.Now).ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                    TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                }
                                catch (Exception ext1)
                                {

                                }
                            }
                        }
                        else if (m_ViewType.Equals("MBOX Folder") || m_ViewType.Equals("MBOX Root Folder") || m_ViewType.Equals("MBOX Root Folder File"))
                        {
                            // MBOX folder and MBOX root-folder previews reload the message from
                            // the path in the Tag.
                            try
                            {
                                string myFile = System.IO.Path.Combine(myDir + "\\" + m_TempDirectory, @"Preview.html");
                                string myFolder = System.IO.Path.Combine(myDir + "\\" + m_TempDirectory, @"Preview_files");

                                if (File.Exists(myFile))
                                {
                                    File.Delete(myFile);
                                }
                                if (Directory.Exists(myFolder))
                                {
                                    string[] f = Directory.GetFiles(myFolder);
                                    foreach (var ff in f)
                                    {
                                        System.IO.File.SetAttributes(ff, FileAttributes.Normal);
                                        File.Delete(ff);
                                    }
                                    Directory.Delete(myFolder);
                                }
                                EmlLoadOptions eslmain = new EmlLoadOptions();
                                eslmain.PreserveTnefAttachments = true;
                                {
                                    // The file is parsed as EML and then converted to a
                                    // MapiMessage, so the same class dispatch as for the other
                                    // file types can be applied.
                                    MapiMessage mm = MapiMessage.FromMailMessage(MailMessage.Load((string)dgr.Tag, eslmain));
                                    if (mm.MessageClass == "IPM.Contact")
                                    {
                                        previewContact(mm);
                                    }
                                    else if (mm.MessageClass == "IPM.Task")
                                    {
                                        previewTask(mm);
                                    }
                                    else if (mm.MessageClass == "IPM.Appointment")
                                    {
                                        previewCalendar(mm);
                                    }
                                    else if (mm.MessageClass == "IPM.Activity")
                                    {
                                        previewJournal(mm);
                                    }
                                    else if (mm.MessageClass == "IPM.DistList")
                                    {
                                        previewDistList(mm);
                                    }
                                    else
                                    {
                                        HtmlSaveOptions tcz = new HtmlSaveOptions();
                                        tcz.MailMessageSaveType = MailMessageSaveType.HtmlFormat;
                                        tcz.HtmlFormatOptions = HtmlFormatOptions.WriteHeader;
                                        tcz.ResourceRenderingMode = ResourceRenderingMode.SaveToFile;
                                        mm.Save(m_TempDirectory + "\\Preview.html", tcz);
                                    }
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Url = new System.Uri(@"file:///" + myFile);
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Refresh();
                                    }));
                                    wB.Invoke(new Action(() =>
                                    {
                                        wB.Show();
                                    }));
                                }
                            }
                            catch (Exception ex)
                            {
                                try
                                {
                                    WriteLog((DateTime.Now).ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                    TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                }
                                catch (Exception ext1)
                                {

                                }
                            }
                        }
                    }
                }
                else
                {
                    // With no rows, the settings button is disabled and the preview pane is reset.
                    buttonSettingView.Invoke(new Action(() =>
                    {
                        buttonSettingView.Enabled = false;
                    }));
                    // The old preview is deleted and rewritten as a minimal empty HTML page, so
                    // the browser shows a blank document for an empty listing instead of the last
                    // item. Right after the delete the existence test is false, so the page is
                    // always written.
                    if (System.IO.File.Exists(m_TempDirectory + "\\Preview.html"))
                    {
                        System.IO.File.Delete(m_TempDirectory + "\\Preview.html");
                    }
                    string pageContent = m_TempDirectory + "\\Preview.html";
                    if (!System.IO.File.Exists(pageContent))
                    {
                        // The writer is closed before navigation, so the file is complete when the
                        // browser loads it.
                        System.IO.StreamWriter objWriter = new System.IO.StreamWriter(pageContent);
                        string htmlContent = @"<!DOCTYPE html><html><body></body></html>";
                        objWriter.WriteLine(htmlContent);
                        objWriter.Close();
                    }
                    // This is the same file the blank page was written to, as an absolute path
                    // under myDir, provided the current directory is the executable's folder.
                    string myFile = System.IO.Path.Combine(myDir + "\\" + m_TempDirectory, @"Preview.html");
                    wB.Invoke(new Action(() =>
                    {
                        wB.Url = new System.Uri(@"file:///" + myFile);
                    }));
                    wB.Invoke(new Action(() =>
                    {
                        wB.Refresh();
                    }));
                    wB.Invoke(new Action(() =>
                    {
                        wB.Show();
                    }));
                }
            }
            catch (Exception ex)
            {
                // This catch gets errors that no branch caught, such as a bad tag cast, a folder
                // id that was not found, or an item that failed in the store listing. The preview
                // step is skipped in that case.
                try
                {
                    // An open store is disposed first, so a failure during the store listing does
                    // not leave the file open.
                    if (m_PS != null)
                    {
                        m_PS.Dispose();
                        m_PS = null;
                    }

                    WriteLog((DateTime.Now).ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                    // An error whose message is exactly "Unable to read beyond the end of the
                    // stream." is only logged. All other errors are also shown to the user.
                    if (ex.Message != "Unable to read beyond the end of the stream.")
                    {
                        TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
                catch (Exception ext1)
                {

                }
            }
        }
    }
}
