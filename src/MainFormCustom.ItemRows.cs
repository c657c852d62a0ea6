/*
 * Fills dataGridView1 with one row per mail item, taken from an Aspose MailMessage, a standalone
 * MapiMessage, an entry handled by m_PS or an entry handled by m_OLM. Every method builds a
 * five-cell array and adds it through dataGridView1.Invoke, so the grid is changed on the thread
 * that owns it. Cell 0 holds a type icon and cell 1 an attachment icon or null. Cells 2 to 4 hold
 * text chosen by the item's message class, except for EML items, which have no class test. Each
 * row's Tag lets later code find the item again, but its type depends on the source: a MailMessage
 * or a string, a string, an entry id string, or the OlmMessageInfo itself. Errors are shown in a
 * message box rather than thrown, except EML errors whose text contains ABORT.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Storage.Olm;
using Aspose.Email.Mapi;
using System.Linq;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        /// <summary>
        /// Adds one row for an Aspose MailMessage with a fixed mail layout. The Tag is the message
        /// object itself when str is empty and str otherwise. This is the only method here that
        /// also gives its row a context menu.
        /// </summary>
        public void toAddEMLItem(Object item1, int i, string str)
        {
            // The anonymous delegates below capture iRow. Control.Invoke runs its delegate on the
            // grid's thread and waits for it to finish, so the index written by Rows.Add is set
            // before the next Invoke reads it.
            int iRow = 0;
            object MyItem;
            try
            {
                MyItem = item1;
                // The as cast yields null when item1 is not a MailMessage. The Attachments access
                // then throws, and the catch reports the error without adding a row.
                Aspose.Email.MailMessage mailItem = MyItem as Aspose.Email.MailMessage;
                // The cell layout is the same in every method: 0 is the type icon, 1 is the
                // attachment icon, and 2 to 4 are text cells whose meaning depends on the item
                // type.
                object[] ob = new object[5];
                // Image 5 goes in cell 1 only when the item has at least one attachment. Otherwise
                // the cell is null.
                if (mailItem.Attachments.Count > 0)
                    ob[1] = imageList1.Images[5];
                else
                    ob[1] = null;

                ob[0] = imageList1.Images[0];
                // Column 2 shows the sender or the recipients, depending on its header text. The
                // test is an exact, case-sensitive match on FROM, so any other header, such as
                // "From", shows To.
                if (dataGridView1.Columns[2].HeaderText == "FROM")
                    ob[2] = mailItem.From;
                else
                    ob[2] = mailItem.To;
                ob[3] = mailItem.Subject;
                // ToShortDateString formats the date in the current culture and drops the time of
                // day.
                ob[4] = mailItem.Date.ToShortDateString() ;

                // Rows.Add returns the index of the new row, and the two Invoke calls that follow
                // use that index to set the Tag and the context menu.
                dataGridView1.Invoke(new Action(delegate
                {
                    iRow = dataGridView1.Rows.Add(ob);
                }));
                
                // For example, with str equal to "" the row keeps the MailMessage itself, so it
                // can be read back without reloading. With any other text the row keeps only that
                // text.
                if (str == "")
                {
                    dataGridView1.Invoke(new Action(delegate
                    {
                        dataGridView1.Rows[iRow].Tag =mailItem;
                    }));
                }
                else
                {
                    dataGridView1.Invoke(new Action(delegate
                    {
                        dataGridView1.Rows[iRow].Tag = str;
                    }));
                }

                dataGridView1.Invoke(new Action(delegate
                {
                    // Only rows added by this method get contextMenuStripSeparateItems. The other
                    // three methods set no row-level menu.
                    dataGridView1.Rows[iRow].ContextMenuStrip = contextMenuStripSeparateItems;
                }));
            }
            catch (Exception ep)
            {
                // An exception whose message contains ABORT goes back to the caller instead of
                // being shown. Every other error is shown, and the method then returns normally.
                if (ep.Message.Contains("ABORT"))
                {
                    throw ep;
                }
                else
                {
                    TopMostMessageBox.Show(ep.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }
        /// <summary>
        /// Adds one row for a standalone MapiMessage, choosing the cells by MessageClass. Every
        /// branch stores str as the Tag. Class names are compared case-sensitively against a few
        /// spellings, with Contains used only for tasks and sticky notes. The first branch that
        /// matches wins.
        /// </summary>
        public void toAddMSGItem(MapiMessage msg, string str)
        {

            int iRow;
            try
            {
                iRow = 0;
                var messageClass = msg.MessageClass;
                // For example, "IPM.Contact" and "IPM.CONTACT" reach this branch. "ipm.contact"
                // and "IPM.Contact.Custom" match none of the tests before the final else, so they
                // are shown as ordinary mail.
                if (messageClass == "IPM.Contact" || messageClass == "IPM.CONTACT")
                {
                    // ToMapiMessageItem converts the message to a typed item. The explicit cast
                    // throws InvalidCastException if that item is not a MapiContact, and the catch
                    // then reports the error without adding a row.
                    MapiContact MyItem = (MapiContact)msg.ToMapiMessageItem();
                    object[] ob = new object[5];
                    if (msg.Attachments.Count > 0)
                        ob[1] = imageList1.Images[5];
                    else
                        ob[1] = null;

                    ob[0] = imageList1.Images[1];
                    // Contact rows show display name, job title and company name, and the FROM
                    // header is not consulted.
                    ob[2] = MyItem.NameInfo.DisplayName;
                    ob[3] = MyItem.ProfessionalInfo.Title;
                    ob[4] = MyItem.ProfessionalInfo.CompanyName;
                    dataGridView1.Invoke(new Action(delegate
                    {
                        iRow = dataGridView1.Rows.Add(ob);
                    }));
                    dataGridView1.Invoke(new Action(delegate
                    {
                        dataGridView1.Rows[iRow].Tag = str;
                    }));
                }
                else if (messageClass == "IPM.Appointment" || messageClass == "IPM.APPOINTMENT")
                {
                    MapiCalendar MyItem = (MapiCalendar)msg.ToMapiMessageItem();
                    object[] ob = new object[5];
                    if (msg.Attachments.Count > 0)
                        ob[1] = imageList1.Images[5];
                    else
                        ob[1] = null;

                    ob[0] = imageList1.Images[2];
                    ob[2] = MyItem.Subject;
                    // Appointment start and end use DateTime.ToString, so the time of day is kept,
                    // unlike the long-date format in the task branch.
                    ob[3] = MyItem.StartDate.ToString();
                    ob[4] = MyItem.EndDate.ToString();
                    dataGridView1.Invoke(new Action(delegate
                    {
                        iRow = dataGridView1.Rows.Add(ob);
                    }));
                    dataGridView1.Invoke(new Action(delegate
                    {
                        dataGridView1.Rows[iRow].Tag = str;
                    }));
                }
                else if (messageClass == "IPM.Task" || messageClass == "IPM.TASK" || messageClass.Contains("IPM.TASK") || messageClass.Contains("IPM.Task"))
                {
                    MapiTask MyItem = (MapiTask)msg.ToMapiMessageItem();
                    object[] ob = new object[5];
                    if (msg.Attachments.Count > 0)
                        ob[1] = imageList1.Images[5];
                    else
                        ob[1] = null;

                    ob[0] = imageList1.Images[3];
                    ob[2] = MyItem.Subject;
                    ob[3] = MyItem.StartDate.ToLongDateString();
                    ob[4] = MyItem.DueDate.ToLongDateString();
                    dataGridView1.Invoke(new Action(delegate
                    {
                        iRow = dataGridView1.Rows.Add(ob);
                    }));
                    dataGridView1.Invoke(new Action(delegate
                    {
                        dataGridView1.Rows[iRow].Tag = str;
                    }));
                }
                else if (messageClass == "IPM.Journal")
                {
                    MapiJournal MyItem = (MapiJournal)msg.ToMapiMessageItem();
                    object[] ob = new object[5];
                    if (msg.Attachments.Count > 0)
                        ob[1] = imageList1.Images[5];
                    else
                        ob[1] = null;

                    ob[0] = imageList1.Images[4];
                    ob[2] = MyItem.Subject;
                    ob[3] = MyItem.StartTime.ToLongDateString();
                    ob[4] = MyItem.Duration.ToString();
                    dataGridView1.Invoke(new Action(delegate
                    {
                        iRow = dataGridView1.Rows.Add(ob);
                    }));
                    dataGridView1.Invoke(new Action(delegate
                    {
                        dataGridView1.Rows[iRow].Tag = str;
                    }));
                }
                else if (messageClass == "IPM.StickyNote" || messageClass.Contains("IPM.StickyNote") || messageClass == "IPM.STICKYNOTE")
                {
                    object[] ob = new object[5];
                    if (msg.Attachments.Count > 0)
                        ob[1] = imageList1.Images[5];
                    else
                        ob[1] = null;

                    ob[0] = imageList1.Images[0];
                    ob[2] = msg.SenderName;
                    ob[3] = msg.DeliveryTime.ToString();
                    // The Any() check keeps Categories[0] from being read on an empty list. With
                    // categories "Red" and "Blue" the cell shows Red, and with null or none it
                    // shows "None".
                    if (msg.Categories != null && msg.Categories.Any())
                        ob[4] = msg.Categories[0];
                    else
                        ob[4] = "None";
                    dataGridView1.Invoke(new Action(delegate
                    {
                        iRow = dataGridView1.Rows.Add(ob);
                    }));
                    dataGridView1.Invoke(new Action(delegate
                    {
                        dataGridView1.Rows[iRow].Tag = str;
                    }));
                }
                else if (messageClass == "IPM.Note.OutlookHomepage")
                {
                    object[] ob = new object[5];
                    if (msg.Attachments.Count > 0)
                        ob[1] = imageList1.Images[5];
                    else
                        ob[1] = null;

                    ob[0] = imageList1.Images[0];
                    if (dataGridView1.Columns[2].HeaderText == "FROM")
                        ob[2] = msg.SenderName;
                    else
                        ob[2] = msg.DisplayTo;
                    ob[3] = msg.Subject;
                    ob[4] = msg.DeliveryTime.ToString();
                    dataGridView1.Invoke(new Action(delegate
                    {
                        iRow = dataGridView1.Rows.Add(ob);
                    }));
                    dataGridView1.Invoke(new Action(delegate
                    {
                        dataGridView1.Rows[iRow].Tag = str;
                    }));
                }
                else
                {
                    object[] ob = new object[5];
                    if (msg.Attachments.Count > 0)
                        ob[1] = imageList1.Images[5];
                    else
                        ob[1] = null;

                    ob[0] = imageList1.Images[0];
                    if (dataGridView1.Columns[2].HeaderText == "FROM")
                        ob[2] = msg.SenderName;
                    else
                        ob[2] = msg.DisplayTo;
                    ob[3] = msg.Subject;
                    ob[4] = msg.DeliveryTime.ToString();
                    dataGridView1.Invoke(new Action(delegate
                    {
                        iRow = dataGridView1.Rows.Add(ob);
                    }));
                    dataGridView1.Invoke(new Action(delegate
                    {
                        dataGridView1.Rows[iRow].Tag = str;
                    }));
                }
            }
            catch (Exception ep)
            {
                // Errors here are always shown and never rethrown, so a caller adding many items
                // carries on after a failed one, which simply gets no row.
                TopMostMessageBox.Show(ep.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
        /// <summary>
        /// Adds one row for an entry handled by m_PS. Each branch calls m_PS.ExtractMessage only
        /// after the class has matched. Class tests upper-case both sides and also use Contains, so
        /// matching ignores case and catches longer class names. The Tag is the entry's
        /// EntryIdString, so the grid keeps only an id, not the message.
        /// </summary>
        public void toAddPSTMSG(MessageInfo msg, int type)
        {
            int iRow;
            try
            {
                iRow = 0;
                var messageClass = msg.MessageClass;
                // For example, "ipm.contact.custom" upper-cases to "IPM.CONTACT.CUSTOM", which
                // contains "IPM.CONTACT". It is handled as a contact here, whereas toAddMSGItem
                // would show it as mail.
                if (messageClass.ToUpper() == "IPM.Contact".ToUpper() || messageClass.ToUpper().Contains("IPM.CONTACT".ToUpper()))
                {
                    // Extraction follows the branch choice, so the class string read from msg
                    // alone decides the layout and which typed item the cast expects.
                    MapiMessage message = m_PS.ExtractMessage(msg);
                    MapiContact MyItem = (MapiContact)message.ToMapiMessageItem();
                    object[] ob = new object[5];
                    if (message.Attachments.Count > 0)
                        ob[1] = imageList1.Images[5];
                    else
                        ob[1] = null;

                    ob[0] = imageList1.Images[1];
                    ob[2] = MyItem.NameInfo.DisplayName;
                    ob[3] = MyItem.ProfessionalInfo.Title;
                    ob[4] = MyItem.ProfessionalInfo.CompanyName;

                    dataGridView1.Invoke(new Action(delegate
                    {
                        iRow = dataGridView1.Rows.Add(ob);
                    }));
                    dataGridView1.Invoke(new Action(delegate
                    {
                        // Code that reads Tag from these rows gets an entry id string, not a
                        // MapiMessage or MessageInfo, and has to look the item up again.
                        dataGridView1.Rows[iRow].Tag = msg.EntryIdString;
                    }));
                }
                else if (messageClass.ToUpper() == "IPM.Appointment".ToUpper() || messageClass.ToUpper().Contains("IPM.APPOINTMENT".ToUpper()))
                {
                    MapiMessage message = m_PS.ExtractMessage(msg);
                    MapiCalendar MyItem = (MapiCalendar)message.ToMapiMessageItem();
                    object[] ob = new object[5];
                    if (message.Attachments.Count > 0)
                        ob[1] = imageList1.Images[5];
                    else
                        ob[1] = null;

                    ob[0] = imageList1.Images[2];
                    ob[2] = MyItem.Subject;
                    // Appointments from this source show long dates without the time of day in
                    // cells 3 and 4.
                    ob[3] = MyItem.StartDate.ToLongDateString();
                    ob[4] = MyItem.EndDate.ToLongDateString();

                    dataGridView1.Invoke(new Action(delegate
                    {
                        iRow = dataGridView1.Rows.Add(ob);
                    }));
                    dataGridView1.Invoke(new Action(delegate
                    {
                        dataGridView1.Rows[iRow].Tag = msg.EntryIdString;
                    }));
                }
                else if (messageClass.ToUpper() == "IPM.Task".ToUpper() || messageClass.ToUpper().Contains("IPM.TASK".ToUpper()))
                {
                    MapiMessage message = m_PS.ExtractMessage(msg);
                    MapiTask MyItem = (MapiTask)message.ToMapiMessageItem();
                    object[] ob = new object[5];
                    if (message.Attachments.Count > 0)
                        ob[1] = imageList1.Images[5];
                    else
                        ob[1] = null;

                    ob[0] = imageList1.Images[3];
                    ob[2] = MyItem.Subject;
                    ob[3] = MyItem.StartDate.ToLongDateString();
                    ob[4] = MyItem.DueDate.ToLongDateString();
                    dataGridView1.Invoke(new Action(delegate
                    {
                        iRow = dataGridView1.Rows.Add(ob);
                    }));
                    dataGridView1.Invoke(new Action(delegate
                    {
                        dataGridView1.Rows[iRow].Tag = msg.EntryIdString;
                    }));
                }
                else if (messageClass.ToUpper() == "IPM.Journal".ToUpper() || messageClass.ToUpper().Contains("IPM.Journal".ToUpper()) || messageClass.ToUpper().Contains("IPM.Journal".ToUpper()))
                {
                    MapiMessage message = m_PS.ExtractMessage(msg);
                    MapiJournal MyItem = (MapiJournal)message.ToMapiMessageItem();
                    object[] ob = new object[5];
                    if (message.Attachments.Count > 0)
                        ob[1] = imageList1.Images[5];
                    else
                        ob[1] = null;

                    ob[0] = imageList1.Images[4];
                    ob[2] = MyItem.Subject;
                    ob[3] = MyItem.StartTime.ToShortDateString();
                    ob[4] = MyItem.Duration.ToString();
                    dataGridView1.Invoke(new Action(delegate
                    {
                        iRow = dataGridView1.Rows.Add(ob);
                    }));
                    dataGridView1.Invoke(new Action(delegate
                    {
                        dataGridView1.Rows[iRow].Tag = msg.EntryIdString;
                    }));
                }
                else if (messageClass.ToUpper() == "IPM.Activity".ToUpper() || messageClass.ToUpper() == "IPM.Activity".ToUpper() || messageClass.ToUpper().Contains("IPM.Activity".ToUpper()) || messageClass.ToUpper().Contains("IPM.Activity".ToUpper()))
                {
                    MapiMessage message = m_PS.ExtractMessage(msg);
                    MapiJournal MyItem = (MapiJournal)message.ToMapiMessageItem();
                    object[] ob = new object[5];
                    if (message.Attachments.Count > 0)
                        ob[1] = imageList1.Images[5];
                    else
                        ob[1] = null;

                    ob[0] = imageList1.Images[4];
                    ob[2] = MyItem.Subject;
                    ob[3] = MyItem.StartTime.ToShortDateString();
                    ob[4] = MyItem.Duration.ToString();
                    dataGridView1.Invoke(new Action(delegate
                    {
                        iRow = dataGridView1.Rows.Add(ob);
                    }));
                    dataGridView1.Invoke(new Action(delegate
                    {
                        dataGridView1.Rows[iRow].Tag = msg.EntryIdString;
                    }));
                }
                else if (messageClass.ToUpper() == "IPM.StickyNote".ToUpper() || messageClass.ToUpper().Contains("IPM.StickyNote".ToUpper()))
                {
                    MapiMessage message = m_PS.ExtractMessage(msg);
                    object[] ob = new object[5];
                    if (message.Attachments.Count > 0)
                        ob[1] = imageList1.Images[5];
                    else
                        ob[1] = null;

                    ob[0] = imageList1.Images[4];
                    ob[2] = message.Subject;
                    ob[3] = message.DeliveryTime.ToString();
                    // The first category is shown, or "None" when Categories is null or empty.
                    if (message.Categories != null && message.Categories.Any())
                        ob[4] = message.Categories[0];
                    else
                        ob[4] = "None";
                    dataGridView1.Invoke(new Action(delegate
                    {
                        iRow = dataGridView1.Rows.Add(ob);
                    }));
                    dataGridView1.Invoke(new Action(delegate
                    {
                        dataGridView1.Rows[iRow].Tag = msg.EntryIdString;
                    }));
                }
                else if (messageClass.ToUpper() == "IPM.Note.OutlookHomepage".ToUpper())
                {
                    MapiMessage message = m_PS.ExtractMessage(msg);
                    object[] ob = new object[5];
                    if (message.Attachments.Count > 0)
                        ob[1] = imageList1.Images[5];
                    else
                        ob[1] = null;

                    ob[0] = imageList1.Images[0];
                    if (dataGridView1.Columns[2].HeaderText == "FROM")
                        ob[2] = message.SenderName;
                    else
                        ob[2] = message.DisplayTo;
                    ob[3] = msg.Subject;
                    ob[4] = message.DeliveryTime.ToString();
                    dataGridView1.Invoke(new Action(delegate
                    {
                        iRow = dataGridView1.Rows.Add(ob);
                    }));
                    dataGridView1.Invoke(new Action(delegate
                    {
                        dataGridView1.Rows[iRow].Tag = msg.EntryIdString;
                    }));
                }
                else
                {
                    MapiMessage message = m_PS.ExtractMessage(msg);
                    object[] ob = new object[5];

                    if (message.Attachments.Count > 0)
                        ob[1] = imageList1.Images[5];
                    else
                        ob[1] = null;

                    ob[0] = imageList1.Images[0];
                    if (dataGridView1.Columns[2].HeaderText == "FROM")
                    {
                        ob[2] = message.SenderName;
                    }
                    else
                        ob[2] = message.DisplayTo;
                    // The subject comes from msg, the listed entry, not from the extracted
                    // message.
                    ob[3] = msg.Subject;
                    if (type == 0)
                        ob[4] = message.DeliveryTime.ToString();
                    else
                        ob[4] = message.DeliveryTime.ToString();
                    ob[4] = message.DeliveryTime.ToString();
                    dataGridView1.Invoke(new Action(delegate
                    {
                        iRow = dataGridView1.Rows.Add(ob);
                    }));
                    dataGridView1.Invoke(new Action(delegate
                    {
                        // As in every branch of this method, the row keeps only EntryIdString.
                        dataGridView1.Rows[iRow].Tag = msg.EntryIdString;
                    }));
                }
            }
            catch (Exception ep)
            {
                // Failures in extraction, conversion or casting end here. The item gets no row,
                // and the method returns normally.
                TopMostMessageBox.Show(ep.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
        /// <summary>
        /// Adds one row for an entry handled by m_OLM, calling m_OLM.ExtractMapiMessage once a
        /// branch is chosen. The Tag is the OlmMessageInfo object itself. Class matching works as
        /// in toAddMSGItem: case-sensitive equality, with Contains only for tasks and sticky notes.
        /// The mail branches never read the column-2 header.
        /// </summary>
        public void toAddOLMMSG(OlmMessageInfo msg)
        {
            int iRow;
            try
            {
                iRow = 0;
                var messageClass = msg.MessageClass;
                if (messageClass == "IPM.Contact" || messageClass == "IPM.CONTACT")
                {
                    // The full MapiMessage is loaded only inside the matching branch. The class
                    // test uses msg alone.
                    MapiMessage message = m_OLM.ExtractMapiMessage(msg);
                    MapiContact MyItem = (MapiContact)message.ToMapiMessageItem();
                    object[] ob = new object[5];
                    if (message.Attachments.Count > 0)
                        ob[1] = imageList1.Images[5];
                    else
                        ob[1] = null;

                    ob[0] = imageList1.Images[1];
                    ob[2] = MyItem.NameInfo.DisplayName;
                    // Contacts from this source show the primary telephone number and the delivery
                    // time instead of title and company.
                    ob[3] = MyItem.Telephones.PrimaryTelephoneNumber;

                    ob[4] = message.DeliveryTime.ToString();

                    dataGridView1.Invoke(new Action(delegate
                    {
                        iRow = dataGridView1.Rows.Add(ob);
                    }));
                    dataGridView1.Invoke(new Action(delegate
                    {
                        dataGridView1.Rows[iRow].Tag = msg;
                    }));
                }
                else if (messageClass == "IPM.Appointment" || messageClass == "IPM.APPOINTMENT")
                {
                    MapiMessage message = m_OLM.ExtractMapiMessage(msg);
                    MapiCalendar MyItem = (MapiCalendar)message.ToMapiMessageItem();
                    object[] ob = new object[5];
                    if (message.Attachments.Count > 0)
                        ob[1] = imageList1.Images[5];
                    else
                        ob[1] = null;

                    ob[0] = imageList1.Images[2];

                    // A null Organizer gives an empty cell instead of a NullReferenceException.
                    if (MyItem.Organizer != null)
                        ob[2] = MyItem.Organizer.DisplayName;
                    else
                        ob[2] = "";

                    ob[3] = MyItem.Subject;
                    // Here appointment, task and journal rows all put the message's delivery time
                    // in cell 4, instead of an end date, due date or duration.
                    ob[4] = message.DeliveryTime.ToString();

                    dataGridView1.Invoke(new Action(delegate
                    {
                        iRow = dataGridView1.Rows.Add(ob);
                    }));
                    dataGridView1.Invoke(new Action(delegate
                    {
                        dataGridView1.Rows[iRow].Tag = msg;
                    }));
                }
                else if (messageClass == "IPM.Task" || messageClass == "IPM.TASK" || messageClass.Contains("IPM.TASK") || messageClass.Contains("IPM.Task"))
                {
                    MapiMessage message = m_OLM.ExtractMapiMessage(msg);
                    MapiTask MyItem = (MapiTask)message.ToMapiMessageItem();
                    object[] ob = new object[5];
                    if (message.Attachments.Count > 0)
                        ob[1] = imageList1.Images[5];
                    else
                        ob[1] = null;

                    ob[0] = imageList1.Images[3];

                    ob[2] = MyItem.Subject;
                    // Cell 3 keeps only the task's start date, in the long-date format of the
                    // current culture.
                    ob[3] = MyItem.StartDate.ToLongDateString();
                    ob[4] = message.DeliveryTime.ToString();

                    dataGridView1.Invoke(new Action(delegate
                    {
                        iRow = dataGridView1.Rows.Add(ob);
                    }));
                    dataGridView1.Invoke(new Action(delegate
                    {
                        dataGridView1.Rows[iRow].Tag = msg;
                    }));
                }
                else if (messageClass == "IPM.Journal")
                {
                    MapiMessage message = m_OLM.ExtractMapiMessage(msg);
                    MapiJournal MyItem = (MapiJournal)message.ToMapiMessageItem();
                    object[] ob = new object[5];
                    if (message.Attachments.Count > 0)
                        ob[1] = imageList1.Images[5];
                    else
                        ob[1] = null;

                    ob[0] = imageList1.Images[4];
                    ob[2] = MyItem.Subject;
                    // Journal rows show the description text in cell 3.
                    ob[3] = MyItem.Description;
                    ob[4] = message.DeliveryTime.ToString();
                    dataGridView1.Invoke(new Action(delegate
                    {
                        iRow = dataGridView1.Rows.Add(ob);
                    }));
                    dataGridView1.Invoke(new Action(delegate
                    {
                        dataGridView1.Rows[iRow].Tag = msg;
                    }));
                }
                else if (messageClass == "IPM.StickyNote" || messageClass.Contains("IPM.StickyNote") || messageClass == "IPM.STICKYNOTE")
                {
                    // Sticky notes use the MapiMessage directly without a typed cast: sender name,
                    // delivery time, and the first category or "None".
                    MapiMessage message = m_OLM.ExtractMapiMessage(msg);
                    object[] ob = new object[5];
                    if (message.Attachments.Count > 0)
                        ob[1] = imageList1.Images[5];
                    else
                        ob[1] = null;

                    ob[0] = imageList1.Images[0];
                    ob[2] = message.SenderName;
                    ob[3] = message.DeliveryTime.ToString();
                    if (message.Categories != null && message.Categories.Any())
                        ob[4] = message.Categories[0];
                    else
                        ob[4] = "None";
                    dataGridView1.Invoke(new Action(delegate
                    {
                        iRow = dataGridView1.Rows.Add(ob);
                    }));
                    dataGridView1.Invoke(new Action(delegate
                    {
                        dataGridView1.Rows[iRow].Tag = msg;
                    }));
                }
                else if (messageClass == "IPM.Note.OutlookHomepage")
                {
                    MapiMessage message = m_OLM.ExtractMapiMessage(msg);
                    object[] ob = new object[5];
                    if (message.Attachments.Count > 0)
                        ob[1] = imageList1.Images[5];
                    else
                        ob[1] = null;

                    ob[0] = imageList1.Images[0];
                    // The sender is shown whatever the column-2 header says, unlike the mail
                    // branches of the other methods.
                    ob[2] = message.SenderName;
                    ob[3] = msg.Subject;
                    ob[4] = message.DeliveryTime.ToString();
                    dataGridView1.Invoke(new Action(delegate
                    {
                        iRow = dataGridView1.Rows.Add(ob);
                    }));
                    dataGridView1.Invoke(new Action(delegate
                    {
                        dataGridView1.Rows[iRow].Tag = msg;
                    }));
                }
                else
                {
                    // The fallback for all other classes, such as "IPM.Note", shows the sender,
                    // the entry's subject and the delivery time.
                    MapiMessage message = m_OLM.ExtractMapiMessage(msg);
                    object[] ob = new object[5];
                    if (message.Attachments.Count > 0)
                        ob[1] = imageList1.Images[5];
                    else
                        ob[1] = null;

                    ob[0] = imageList1.Images[0];
                    ob[2] = message.SenderName;
                    ob[3] = msg.Subject;
                    ob[4] = message.DeliveryTime.ToString();
                    dataGridView1.Invoke(new Action(delegate
                    {
                        iRow = dataGridView1.Rows.Add(ob);
                    }));
                    dataGridView1.Invoke(new Action(delegate
                    {
                        // The Tag holds the OlmMessageInfo, so later code can extract the message
                        // again from it.
                        dataGridView1.Rows[iRow].Tag = msg;
                    }));
                }
            }
            catch (Exception ep)
            {
                // As in the other two class-based methods, errors are shown and swallowed, and no
                // row is added for the failed item.
                TopMostMessageBox.Show(ep.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
    }
}
