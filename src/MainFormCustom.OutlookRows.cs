/*
 * Turns one Outlook item, read through Redemption's RDO objects, into a five-cell row of
 * dataGridView1 and stores the item's EntryID on that row's Tag. toAddOutlookMSG picks a branch
 * with a case-insensitive substring test on MessageClass. It casts the item to the matching RDO
 * type, fills an object array with a type icon, an attachment icon and three text cells, then adds
 * the row on the grid's thread through Invoke. The row index returned by Rows.Add is kept in a
 * local that the later Invoke calls read, so the add has to run first. Errors whose message
 * contains ABORT go back to the caller; any other error is shown in a message box.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        /// <summary>
        /// Adds one grid row for item1, using the first MessageClass branch that matches. If the
        /// cast in that branch gives null, no row is added and nothing is reported; the second
        /// parameter is not read in the body.
        /// </summary>
        public void toAddOutlookMSG(dynamic item1, int type)
        {
            // Shared by the lambdas below: the Rows.Add call writes it and the Tag and menu calls
            // read it. Each Invoke finishes before the next one starts, so the read sees the new
            // row's index.
            int iRow = 0;

            dynamic item = item1;


            try
            {              
                // Both sides are upper-cased, so the test ignores case and matches prefixes and
                // suffixes too. For example, "IPM.Note.SMIME" becomes "IPM.NOTE.SMIME", which
                // contains "IPM.NOTE" and lands here. The first matching branch wins, so the order
                // of these tests decides where overlapping classes go.
                if (item.MessageClass.ToUpper().Contains("IPM.Note".ToUpper()))
                {


                    // The as cast yields null rather than throwing when the object is not an
                    // RDOMail, and the null check then skips the row.
                    Redemption.RDOMail mailItem = item  as Redemption.RDOMail;

                    if (mailItem != null)
                    {
                      
                        // Cell layout shared by every branch: 0 is the type icon, 1 is the
                        // attachment icon or null, and 2 to 4 are text whose meaning depends on
                        // the item type.
                        object[] myItem2 = new object[5];
                        // Image 5 marks items with at least one attachment; null leaves the cell
                        // empty. The null test runs first so Count is never read on a missing
                        // collection.
                        if (mailItem.Attachments != null && mailItem.Attachments.Count > 0)
                            myItem2[1] = imageList1.Images[5];
                        else
                            myItem2[1] = null;


                        myItem2[0] = imageList1.Images[0];                       



                        // The header text of column 2 selects sender or recipients. When it reads
                        // exactly "FROM" the sender name is shown; any other header shows the To
                        // line.
                        if (dataGridView1.Columns[2].HeaderText == "FROM")
                            myItem2[2] = mailItem.SenderName;
                        else
                            myItem2[2] = mailItem.To;

                        myItem2[3] = mailItem.Subject;                                               
                        // DateTime.ToString without a format uses the current culture, so the text
                        // of this cell depends on the machine's regional settings.
                        myItem2[4] = mailItem.SentOn.ToString();



                        // Invoke runs the add on the thread that owns the grid and blocks until it
                        // is done, so this method can be called from a worker thread. Rows.Add
                        // returns the index of the new row.
                        this.dataGridView1.Invoke(new Action(() => { iRow = this.dataGridView1.Rows.Add(myItem2); }));

                        // The EntryID is stored on the row so the row carries the identifier of
                        // the item it shows.
                        this.dataGridView1.Invoke(new Action(() => { this.dataGridView1.Rows[iRow].Tag = mailItem.EntryID; }));

                        // Only mail rows, here and in the final fallback branch, get
                        // contextMenuStripSeparateItems; rows from the other branches get no
                        // context menu from this method.
                        this.dataGridView1.Invoke(new Action(() => { this.dataGridView1.Rows[iRow].ContextMenuStrip = contextMenuStripSeparateItems; }));
                    }
                }
                else if (item.MessageClass.ToUpper().Contains("IPM.Post".ToUpper()))
                {
                    // Post items fill the same cells as mail, including the FROM header switch,
                    // but their rows get no context menu.
                    Redemption.RDOPostItem postItem = item as Redemption.RDOPostItem;
                    if (postItem != null)
                    {
                        object[] myItem2 = new object[5];
                        if (postItem.Attachments != null && postItem.Attachments.Count > 0)
                            myItem2[1] = imageList1.Images[5];
                        else
                            myItem2[1] = null;

                        myItem2[0] = imageList1.Images[0];

                        if (dataGridView1.Columns[2].HeaderText == "FROM")
                            myItem2[2] = postItem.SenderName;
                        else
                            myItem2[2] = postItem.To;


                        myItem2[3] = postItem.Subject;
                        myItem2[4] = postItem.SentOn.ToString();

                        this.dataGridView1.Invoke(new Action(() => { iRow = this.dataGridView1.Rows.Add(myItem2); }));

                        this.dataGridView1.Invoke(new Action(() => { this.dataGridView1.Rows[iRow].Tag = postItem.EntryID; }));



                    }
                }
                else if (item.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                {
                    // Contacts use image 1, like distribution lists and reports, and show name,
                    // job title and company instead of sender and date.
                    Redemption.RDOContactItem postItem = item as Redemption.RDOContactItem;
                    if (postItem != null)
                    {
                        object[] myItem2 = new object[5];
                        if (postItem.Attachments != null && postItem.Attachments.Count > 0)
                            myItem2[1] = imageList1.Images[5];
                        else
                            myItem2[1] = null;
                       
                        myItem2[0] = imageList1.Images[1];

                        myItem2[2] = postItem.FullName;
                        myItem2[3] = postItem.JobTitle;
                        myItem2[4] = postItem.CompanyName;

                        this.dataGridView1.Invoke(new Action(() => { iRow = this.dataGridView1.Rows.Add(myItem2); }));

                        this.dataGridView1.Invoke(new Action(() => { this.dataGridView1.Rows[iRow].Tag = postItem.EntryID; }));
                    }
                }
                else if (item.MessageClass.ToUpper().Contains("IPM.Distlist".ToUpper()))
                {
                    // Distribution lists show the list name and subject, and take the date from
                    // CreationTime, since no sent time is read here.
                    Redemption.RDODistListItem postItem = item as Redemption.RDODistListItem;
                    if (postItem != null)
                    {
                        object[] myItem2 = new object[5];
                        if (postItem.Attachments != null && postItem.Attachments.Count > 0)
                            myItem2[1] = imageList1.Images[5];
                        else
                            myItem2[1] = null;

                        myItem2[0] = imageList1.Images[1];

                        myItem2[2] = postItem.DLName;


                        myItem2[3] = postItem.Subject;
                        myItem2[4] = postItem.CreationTime.ToString();

                        this.dataGridView1.Invoke(new Action(() => { iRow = this.dataGridView1.Rows.Add(myItem2); }));

                        this.dataGridView1.Invoke(new Action(() => { this.dataGridView1.Rows[iRow].Tag = postItem.EntryID; }));
                    }
                }

                else if (item.MessageClass.ToUpper().Contains("IPM.Document".ToUpper()))
                {
                    // Document items follow the mail layout but use image 4 and the creation time
                    // in place of the sent time.
                    Redemption.RDODocumentItem postItem = item as Redemption.RDODocumentItem;
                    if (postItem != null)
                    {
                        object[] myItem2 = new object[5];
                        if (postItem.Attachments != null && postItem.Attachments.Count > 0)
                            myItem2[1] = imageList1.Images[5];
                        else
                            myItem2[1] = null;

                        myItem2[0] = imageList1.Images[4];

                        if (dataGridView1.Columns[2].HeaderText == "FROM")
                            myItem2[2] = postItem.SenderName;
                        else
                            myItem2[2] = postItem.To;


                        myItem2[3] = postItem.Subject;
                        myItem2[4] = postItem.CreationTime.ToString();

                        this.dataGridView1.Invoke(new Action(() => { iRow = this.dataGridView1.Rows.Add(myItem2); }));

                        this.dataGridView1.Invoke(new Action(() => { this.dataGridView1.Rows[iRow].Tag = postItem.EntryID; }));

                        
                    }
                }
                else if (item.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                {                  
                    // Appointments always put the subject in column 2, whatever its header says,
                    // and put start and end times in columns 3 and 4.
                    Redemption.RDOAppointmentItem postItem = item as Redemption.RDOAppointmentItem;
                    if (postItem != null)
                    {
                        object[] myItem2 = new object[5];
                        if (postItem.Attachments != null && postItem.Attachments.Count > 0)
                            myItem2[1] = imageList1.Images[5];
                        else
                            myItem2[1] = null;

                        myItem2[0] = imageList1.Images[2];


                        myItem2[2] = postItem.Subject;

                        myItem2[3] = postItem.Start.ToString();
                        myItem2[4] = postItem.End.ToString();

                        this.dataGridView1.Invoke(new Action(() => { iRow = this.dataGridView1.Rows.Add(myItem2); }));

                        this.dataGridView1.Invoke(new Action(() => { this.dataGridView1.Rows[iRow].Tag = postItem.EntryID; }));
                    }
                }                
                else if (item.MessageClass.ToUpper().Contains("IPM.Meeting".ToUpper()))
                {                   
                                      
                    // Meeting items use the same icon as appointments but fill the cells like
                    // mail, with the FROM switch and the creation time.
                    Redemption.RDOMeetingItem postItem = item as Redemption.RDOMeetingItem;
                    if (postItem != null)
                    {
                        object[] myItem2 = new object[5];

                        if (postItem.Attachments != null && postItem.Attachments.Count > 0)
                            myItem2[1] = imageList1.Images[5];
                        else
                            myItem2[1] = null;

                        myItem2[0] = imageList1.Images[2];

                        if (dataGridView1.Columns[2].HeaderText == "FROM")
                            myItem2[2] = postItem.SenderName;
                        else
                            myItem2[2] = postItem.To;


                        myItem2[3] = postItem.Subject;
                        myItem2[4] = postItem.CreationTime.ToString();

                        this.dataGridView1.Invoke(new Action(() => { iRow = this.dataGridView1.Rows.Add(myItem2); }));

                        this.dataGridView1.Invoke(new Action(() => { this.dataGridView1.Rows[iRow].Tag = postItem.EntryID; }));

                    }
                }
                else if (item.MessageClass.ToUpper().Contains("IPM.Journal".ToUpper()))
                {
                    // Journal entries show the start as a short date only and write Duration as it
                    // converts to text.
                    Redemption.RDOJournalItem postItem = item as Redemption.RDOJournalItem;
                    if (postItem != null)
                    {
                        object[] myItem2 = new object[5];

                        if (postItem.Attachments != null && postItem.Attachments.Count > 0)
                            myItem2[1] = imageList1.Images[5];
                        else
                            myItem2[1] = null;

                        myItem2[0] = imageList1.Images[4];


                        myItem2[2] = postItem.Subject;
                        myItem2[3] = postItem.Start.ToShortDateString();
                        myItem2[4] = postItem.Duration.ToString();

                        this.dataGridView1.Invoke(new Action(() => { iRow = this.dataGridView1.Rows.Add(myItem2); }));

                        this.dataGridView1.Invoke(new Action(() => { this.dataGridView1.Rows[iRow].Tag = postItem.EntryID; }));
                    }
                }
                else if (item.MessageClass.ToUpper().Contains("IPM.StickyNote".ToUpper()))
                {
                    // Sticky notes never get an attachment icon, because no attachment test is
                    // made for them.
                    Redemption.RDONoteItem postItem = item as Redemption.RDONoteItem;
                    if (postItem != null)
                    {
                        object[] myItem2 = new object[5];

                        myItem2[1] = null;

                        myItem2[0] = imageList1.Images[4];


                        myItem2[2] = postItem.Subject;
                        myItem2[3] = postItem.CreationTime.ToString();

                        // Only the first category is shown. When Categories is null the cell reads
                        // "None".
                        if (postItem.Categories != null)
                            myItem2[4] = postItem.Categories[0];
                        else
                            myItem2[4] = "None";

                        this.dataGridView1.Invoke(new Action(() => { iRow = this.dataGridView1.Rows.Add(myItem2); }));

                        this.dataGridView1.Invoke(new Action(() => { this.dataGridView1.Rows[iRow].Tag = postItem.EntryID; }));
                    }
                }
                else if (item.MessageClass.ToUpper().Contains("IPM.Taskrequest".ToUpper()))
                {
                    // This test has to stay ahead of the "IPM.Task" test: "IPM.TASKREQUEST"
                    // contains "IPM.TASK", so a task request would otherwise be taken by the task
                    // branch and cast to RDOTaskItem.
                    Redemption.RDOTaskRequestItem postItem = item as Redemption.RDOTaskRequestItem;
                    if (postItem != null)
                    {
                        object[] myItem2 = new object[5];
                        if (postItem.Attachments != null && postItem.Attachments.Count > 0)
                            myItem2[1] = imageList1.Images[5];
                        else
                            myItem2[1] = null;

                        myItem2[0] = imageList1.Images[3];

                        // Column 2 holds a fixed label for task requests, not data read from the
                        // item.
                        myItem2[2] = "TaskRequestItem";
                        myItem2[3] = postItem.Subject;
                        myItem2[4] = postItem.CreationTime.ToString();

                        this.dataGridView1.Invoke(new Action(() => { iRow = this.dataGridView1.Rows.Add(myItem2); }));

                        this.dataGridView1.Invoke(new Action(() => { this.dataGridView1.Rows[iRow].Tag = postItem.EntryID; }));
                    }
                }
                else if (item.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                {
                    // Plain tasks show the subject, the start date and the creation time.
                    Redemption.RDOTaskItem postItem = item as Redemption.RDOTaskItem;
                    if (postItem != null)
                    {
                        object[] myItem2 = new object[5];
                        if (postItem.Attachments != null && postItem.Attachments.Count > 0)
                            myItem2[1] = imageList1.Images[5];
                        else
                            myItem2[1] = null;

                        myItem2[0] = imageList1.Images[3];

                        myItem2[2] = postItem.Subject;
                        myItem2[3] = postItem.StartDate.ToString();
                        myItem2[4] = postItem.CreationTime.ToString();

                        this.dataGridView1.Invoke(new Action(() => { iRow = this.dataGridView1.Rows.Add(myItem2); }));

                        this.dataGridView1.Invoke(new Action(() => { this.dataGridView1.Rows[iRow].Tag = postItem.EntryID; }));
                    }
                }
                else if (item.MessageClass.ToUpper().Contains("IPM.Report".ToUpper()))
                {
                    // Reports share image 1 with contacts and put a fixed label in column 2, like
                    // task requests.
                    Redemption.RDOReportItem postItem = item as Redemption.RDOReportItem;
                    if (postItem != null)
                    {
                        object[] myItem2 = new object[5];
                        if (postItem.Attachments != null && postItem.Attachments.Count > 0)
                            myItem2[1] = imageList1.Images[5];
                        else
                            myItem2[1] = null;

                        myItem2[0] = imageList1.Images[1];

                        myItem2[2] = "ReportItem";
                        myItem2[3] = postItem.Subject;
                        myItem2[4] = postItem.CreationTime.ToString();

                        this.dataGridView1.Invoke(new Action(() => { iRow = this.dataGridView1.Rows.Add(myItem2); }));

                        this.dataGridView1.Invoke(new Action(() => { this.dataGridView1.Rows[iRow].Tag = postItem.EntryID; }));
                    }
                }
                else if ((item.MessageClass.ToUpper().Contains("IPM.journal".ToUpper())) || (item.MessageClass.ToUpper().Contains("IPM.Activity".ToUpper())))
                {
                   
                    // Items in this branch are read as journal items and laid out like the
                    // IPM.Journal branch above.
                    Redemption.RDOJournalItem postItem = item as Redemption.RDOJournalItem;
                    if (postItem != null)
                    {
                        object[] myItem2 = new object[5];
                        if (postItem.Attachments != null && postItem.Attachments.Count > 0)
                            myItem2[1] = imageList1.Images[5];
                        else
                            myItem2[1] = null;

                        myItem2[0] = imageList1.Images[4];

                        myItem2[2] = postItem.Subject;
                        myItem2[3] = postItem.Start.ToShortDateString();
                        myItem2[4] = postItem.Duration.ToString();

                        this.dataGridView1.Invoke(new Action(() => { iRow = this.dataGridView1.Rows.Add(myItem2); }));

                        this.dataGridView1.Invoke(new Action(() => { this.dataGridView1.Rows[iRow].Tag = postItem.EntryID; }));
                    }
                }

                else  
                {

                    // Any class not matched above is shown as mail if it casts to RDOMail;
                    // anything else is skipped without notice.
                    Redemption.RDOMail mailItem = item as Redemption.RDOMail;

                    if (mailItem != null)
                    {                        
                        object[] myItem2 = new object[5];
                        if (mailItem.Attachments != null && mailItem.Attachments.Count > 0)
                            myItem2[1] = imageList1.Images[5];
                        else
                            myItem2[1] = null;


                        myItem2[0] = imageList1.Images[0];



                        if (dataGridView1.Columns[2].HeaderText == "FROM")
                            myItem2[2] = mailItem.SenderName;
                        else
                            myItem2[2] = mailItem.To;

                        myItem2[3] = mailItem.Subject;

                        myItem2[4] = mailItem.SentOn.ToString();



                        this.dataGridView1.Invoke(new Action(() => { iRow = this.dataGridView1.Rows.Add(myItem2); }));

                        this.dataGridView1.Invoke(new Action(() => { this.dataGridView1.Rows[iRow].Tag = mailItem.EntryID; }));

                        this.dataGridView1.Invoke(new Action(() => { this.dataGridView1.Rows[iRow].ContextMenuStrip = contextMenuStripSeparateItems; }));
                    }
                }

                

               

                
            }
            catch (Exception e)
            {
                // A message containing "ABORT" is passed on, so the caller can stop its own work
                // instead of having the error swallowed here.
                if (e.Message.Contains("ABORT"))
                {
                    throw e;
                }
                else
                {
                    // Any other error is shown to the user and the method then returns normally,
                    // so its caller goes on as if this item had been handled.
                    TopMostMessageBox.Show(e.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }       
    
    } 
}
