/*
 * Filters the items of the folder currently on view against the criteria stored in
 * ClassForValueStore and redisplays only the matches. The Outlook variants open the folder through
 * the Redemption session m_NS using m_ViewStoreID and m_ViewFolder, read items by 1-based index,
 * and reconnect and retry the same item when an error message mentions memory. Such errors reach
 * the scan either as a caught exception (loopErrorCode) or through the shared m_ErrorCode flag
 * that the task check raises, and the session is logged off when the scan ends. The PST variants
 * read an Aspose FolderInfo with no session and no retry. Every variant clears the grid, disables
 * paging, sets the count label and passes each match to toAddOutlookMSG or toAddPSTMSG.
 */
using Aspose.Email.Storage.Pst;
using Microsoft.Win32;
using Redemption;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using System.Xml.XPath;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        /// <summary>
        /// Decides whether one task passes every filter switched on in ClassForValueStore. Each
        /// enabled filter that fails returns false at once, and each one that passes sets
        /// ReturnResult. A task is therefore accepted only if at least one filter is enabled and
        /// none fails. For example, with only the subject filter on and the text "report", a
        /// subject "Weekly Report" is found by the case-insensitive IndexOf and the result is true.
        /// With no filter enabled the result is false.
        /// </summary>
        public bool FunToCheckFilterTaskItemOutlook(RDOTaskItem m)
        {
            // Cleared on every call, so the caller's retry loop only reacts to a flag raised while
            // checking this item.
            m_ErrorCode = false;
            // Stays false unless some enabled filter passes, which is why a task is rejected when
            // no filter is switched on.
            bool ReturnResult = false;
            try
            {
                RDOTaskItem objRdoAppointmentItem = m;
                // The owner filter is a case-insensitive substring test. A null owner becomes an
                // empty string so that IndexOf can run without a null reference.
                if (ClassForValueStore.boolviewFilterFrom)
                {
                    string strValue = "";
                    if (objRdoAppointmentItem.Owner != null)
                    {
                        strValue = objRdoAppointmentItem.Owner;
                    }
                    if (strValue == null)
                    {
                        strValue = "";
                    }
                    // IndexOf with OrdinalIgnoreCase returns the match position or -1. The filter
                    // text "admin" is found at 0 in an owner "Admin Team", so the task passes this
                    // step.
                    if (strValue.IndexOf(ClassForValueStore.strviewFilterFrom, 0, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        ReturnResult = true;
                    }
                    else
                    {
                        return false;
                    }
                }
                // Unlike the owner check, a null subject fails this filter outright instead of
                // being treated as empty text.
                if (ClassForValueStore.boolviewFilterSubject)
                {
                    if (objRdoAppointmentItem.Subject != null)
                    {
                        if (objRdoAppointmentItem.Subject.IndexOf(ClassForValueStore.strviewFilterSubject, 0, StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            ReturnResult = true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                // The body follows the same rule as the subject: the whole body text is searched
                // case-insensitively, and a null body is rejected.
                if (ClassForValueStore.boolviewFilterBody)
                {
                    if (objRdoAppointmentItem.Body != null)
                    {
                        if (objRdoAppointmentItem.Body.IndexOf(ClassForValueStore.strviewFilterBody, 0, StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            ReturnResult = true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                // For tasks, the read/unread setting is decided here by the recipient count. With
                // boolviewFilterUnread set, a task passes only with one or more recipients;
                // otherwise it passes only with none.
                if (ClassForValueStore.boolviewFilterReadUnread)
                {
                    if (ClassForValueStore.boolviewFilterUnread)
                    {
                        if (objRdoAppointmentItem.Recipients.Count > 0)
                        {
                            ReturnResult = true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (objRdoAppointmentItem.Recipients.Count <= 0)
                        {
                            ReturnResult = true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                // boolviewFilterRecursive chooses the side: true keeps only recurring tasks, false
                // keeps only non-recurring ones.
                if (ClassForValueStore.boolviewFilterReccurence)
                {
                    if (ClassForValueStore.boolviewFilterRecursive)
                    {
                        if (objRdoAppointmentItem.IsRecurring)
                        {
                            ReturnResult = true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (objRdoAppointmentItem.IsRecurring == false)
                        {
                            ReturnResult = true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                // boolviewFilterHasAttachment true needs at least one attachment; false needs an
                // attachment count of zero.
                if (ClassForValueStore.boolviewFilterAttachment)
                {
                    if (ClassForValueStore.boolviewFilterHasAttachment)
                    {
                        if (objRdoAppointmentItem.Attachments.Count > 0)
                        {
                            ReturnResult = true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (objRdoAppointmentItem.Attachments.Count <= 0)
                        {
                            ReturnResult = true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                // Creation-time bounds are inclusive. The pair "CompareTo > 0 || CompareTo == 0"
                // means greater than or equal, so a task created exactly at dtViewFilterFrom or
                // exactly at dtViewFilterTo passes.
                if (ClassForValueStore.boolviewFilterDate)
                {
                    // With both bounds enabled, the task must satisfy the lower bound first and
                    // then the upper one; failing either returns false.
                    if ((ClassForValueStore.boolviewFilterDateTo == true) && (ClassForValueStore.boolviewFilterDateFrom == true))
                    {
                        if (objRdoAppointmentItem.CreationTime.CompareTo(ClassForValueStore.dtViewFilterFrom) > 0 || objRdoAppointmentItem.CreationTime.CompareTo(ClassForValueStore.dtViewFilterFrom) == 0)
                        {
                            if (objRdoAppointmentItem.CreationTime.CompareTo(ClassForValueStore.dtViewFilterTo) < 0 || objRdoAppointmentItem.CreationTime.CompareTo(ClassForValueStore.dtViewFilterTo) == 0)
                            {
                                ReturnResult = true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Only one bound is applied here. When boolviewFilterDateTo is false the
                        // From branch runs, including when neither sub-flag is set, so enabling
                        // boolviewFilterDate alone still applies dtViewFilterFrom.
                        if (ClassForValueStore.boolviewFilterDateTo)
                        {
                            if (objRdoAppointmentItem.CreationTime.CompareTo(ClassForValueStore.dtViewFilterTo) < 0 || objRdoAppointmentItem.CreationTime.CompareTo(ClassForValueStore.dtViewFilterTo) == 0)
                            {
                                ReturnResult = true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (objRdoAppointmentItem.CreationTime.CompareTo(ClassForValueStore.dtViewFilterFrom) > 0 || objRdoAppointmentItem.CreationTime.CompareTo(ClassForValueStore.dtViewFilterFrom) == 0)
                            {
                                ReturnResult = true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
                //Start Date:
                if (ClassForValueStore.boolviewFilterSDate)
                {
                    // Start-date bounds are strict, unlike creation time. A StartDate exactly
                    // equal to dtViewFilterSDFrom or dtViewFilterSDTo is rejected, so with both
                    // flags set the task must fall strictly between the two values.
                    if (ClassForValueStore.boolviewFilterSDateTo == true && ClassForValueStore.boolviewFilterSDateFrom == true)
                    {
                        if (objRdoAppointmentItem.StartDate > ClassForValueStore.dtViewFilterSDFrom && objRdoAppointmentItem.StartDate < ClassForValueStore.dtViewFilterSDTo)
                        {
                            ReturnResult = true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // When only one flag is set, the To flag picks the upper bound. If neither
                        // flag is set, control falls to the From comparison.
                        if (ClassForValueStore.boolviewFilterSDateTo == true)
                        {
                            if (objRdoAppointmentItem.StartDate < ClassForValueStore.dtViewFilterSDTo)
                            {
                                ReturnResult = true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (objRdoAppointmentItem.StartDate > ClassForValueStore.dtViewFilterSDFrom)
                            {
                                ReturnResult = true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
                // The due date uses the same strict comparisons and the same fallback to the From
                // bound as the start date, applied to the ED fields.
                if (ClassForValueStore.boolviewFilterEDate)
                {
                    if (ClassForValueStore.boolviewFilterEDateTo == true && ClassForValueStore.boolviewFilterEDateFrom == true)
                    {
                        if (objRdoAppointmentItem.DueDate > ClassForValueStore.dtViewFilterEDFrom && objRdoAppointmentItem.DueDate < ClassForValueStore.dtViewFilterEDTo)
                        {
                            ReturnResult = true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (ClassForValueStore.boolviewFilterEDateTo == true)
                        {
                            if (objRdoAppointmentItem.DueDate < ClassForValueStore.dtViewFilterEDTo)
                            {
                                ReturnResult = true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (objRdoAppointmentItem.DueDate > ClassForValueStore.dtViewFilterEDFrom)
                            {
                                ReturnResult = true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
                // Reaching this point means no enabled filter failed, so the result is true if any
                // filter ran and false if none was enabled.
                return ReturnResult;
            }
            catch (Exception ex)
            {
                // An exception whose message contains "MEMORY" in any letter case is reported only
                // through m_ErrorCode, with no log and no message box. The Outlook task scan then
                // reconnects and checks the same item again.
                if (ex.Message.ToUpper().Contains("MEMORY"))
                {
                    m_ErrorCode = true;
                    return false;
                }

                // Any other error is logged with a timestamp, message, stack trace and separator,
                // then shown. The inner try keeps a failing log write or message box from
                // escaping, and the task is excluded by returning false.
                try
                {
                    WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception ss)
                { }
                return false;
            }

        }
        /// <summary>
        /// Collects every item of the viewed Outlook folder that FunToCheckFilterMailItemOutlook
        /// accepts, then replaces the grid contents with those items. m_NS must already be logged
        /// on when this is called, because the store and folder are opened without a logon. The
        /// session is logged off when the method finishes.
        /// </summary>
        public void FunToFilterMailItemOutlook()
        {
            try
            {

                // The item count is read once here. Indices run from 1 to count because the
                // Redemption Items collection is 1-based. A later reconnect fetches the folder
                // again but does not recount its items.
                RDOFolder RDOFolderObj = m_NS.GetStoreFromID(m_ViewStoreID).GetFolderFromID(m_ViewFolder);
                int count = RDOFolderObj.Items.Count;

                List<RDOMail> listMail = new List<RDOMail>();
                for (int l = 1; l <= count; l++)
                {
                    // Reset for each index. The outer do-while repeats the same index while this
                    // flag is true, after reconnecting, so a check method that raises it gets a
                    // fresh session for the retry.
                    m_ErrorCode = false;
                    do
                    {
                        // The reconnect sequence is: log off if logged on, wait two seconds, log
                        // off again if still logged on, log on with m_ChoosedProfile, then fetch
                        // the folder again so that later reads use an object from the new session.
                        if (m_ErrorCode)
                        {
                            if (m_NS != null && m_NS.LoggedOn)
                            {
                                m_NS.Logoff();
                            }
                            Thread.Sleep(2000);
                            if (m_NS != null && m_NS.LoggedOn)
                            {
                                m_NS.Logoff();
                            }
                            m_NS.Logon(m_ChoosedProfile);
                            RDOFolderObj = m_NS.GetStoreFromID(m_ViewStoreID).GetFolderFromID(m_ViewFolder);
                            m_ErrorCode = false;
                        }

                        // The inner loop retries the current item when reading it or checking it
                        // throws an error mentioning memory. A different error shows a message and
                        // leaves loopErrorCode false, so that item is skipped and the scan moves
                        // on.
                        bool loopErrorCode = false;
                        do
                        {
                            try
                            {
                                if (loopErrorCode)
                                {
                                    if (m_NS != null && m_NS.LoggedOn)
                                    {
                                        m_NS.Logoff();
                                    }
                                    Thread.Sleep(2000);
                                    if (m_NS != null && m_NS.LoggedOn)
                                    {
                                        m_NS.Logoff();
                                    }
                                    m_NS.Logon(m_ChoosedProfile);
                                    RDOFolderObj = m_NS.GetStoreFromID(m_ViewStoreID).GetFolderFromID(m_ViewFolder);
                                    loopErrorCode = false;
                                }
                                // The only guard here is a null test. Any item type in the folder
                                // is handed to the mail check, whereas the other Outlook scans
                                // test the item type first.
                                RDOMail RDOMaillocal = RDOFolderObj.Items[l];
                                if (RDOMaillocal != null && FunToCheckFilterMailItemOutlook(RDOMaillocal))
                                {
                                    listMail.Add(RDOMaillocal);
                                }
                            }
                            catch (Exception ex)
                            {
                                // This uses the same case-insensitive "MEMORY" test as the check
                                // method. A retry reconnects at the top of the loop and reads
                                // index l again, repeating until the item is read without such an
                                // error.
                                if (ex.Message.ToUpper().Contains("MEMORY"))
                                {
                                    loopErrorCode = true;
                                }
                                else
                                {
                                    TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }

                        } while (loopErrorCode == true);

                    } while (m_ErrorCode == true);
                }

                // UI updates go through Invoke so they run on the thread that owns each control.
                // The grid is cleared only after the whole scan, so the previous rows stay visible
                // while items are being read.
                dataGridView1.Invoke(new Action(() =>
                {
                    dataGridView1.Rows.Clear();
                }));
                // The forward and back buttons are disabled because every match is added in one
                // pass here.
                buttonForward.Invoke(new Action(() =>
                {
                    buttonForward.Enabled = false;
                }));

                buttonBack.Invoke(new Action(() =>
                {
                    buttonBack.Enabled = false;
                }));

                labelCountShow.Invoke(new Action(() =>
                {

                    // The label shows the match count three times. With 12 matches it reads "12 to
                    // 12 items of 12".
                    labelCountShow.Text = listMail.Count.ToString() + " to " + listMail.Count.ToString() + " items of " + listMail.Count.ToString();
                }));

                // Matches are passed to toAddOutlookMSG in folder order, each with the view type
                // that funToReturnViewType gives for the current folder object. That view type is
                // computed again for each item.
                if (listMail.Count > 0)
                {
                    for (int k = 0; k < listMail.Count; k++)
                    {
                        toAddOutlookMSG(listMail[k], funToReturnViewType(RDOFolderObj, "outlook"));
                    }
                }
                // The session is closed after display, so the next Outlook operation has to log on
                // again.
                m_NS.Logoff();
            }
            catch (Exception ex)
            {
                // This catch is reached by failures outside the per-item try, such as opening the
                // store or folder, or updating the UI. The session is logged off before the error
                // is logged and shown.
                if (m_NS != null && m_NS.LoggedOn)
                {
                    m_NS.Logoff();
                }
                try
                {
                    WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception ss)
                { }
            }

        }
        /// <summary>
        /// Runs the same scan and display as the mail filter, but keeps only items that are
        /// RDOContactItem and pass FunToCheckFilterContactItemOutlook. Items of any other type in
        /// the folder are skipped without a message.
        /// </summary>
        public void FunToFilterContactItemOutlook()
        {
            try
            {
                Redemption.RDOFolder RDOFolderObj = m_NS.GetStoreFromID(m_ViewStoreID).GetFolderFromID(m_ViewFolder);
                // The count is fixed before the loop, and indexing starts at 1 as in the other
                // Outlook scans.
                int count = RDOFolderObj.Items.Count;

                List<RDOContactItem> listMail = new List<RDOContactItem>();

                for (int l = 1; l <= count; l++)
                {
                    // Reset per index. The outer loop reconnects and repeats this index while
                    // m_ErrorCode is true after the check.
                    m_ErrorCode = false;
                    do
                    {
                        // The same logoff, two-second wait, logon and folder re-fetch sequence is
                        // used as in the mail scan, here driven by m_ErrorCode.
                        if (m_ErrorCode)
                        {
                            if (m_NS != null && m_NS.LoggedOn)
                            {
                                m_NS.Logoff();
                            }
                            Thread.Sleep(2000);
                            if (m_NS != null && m_NS.LoggedOn)
                            {
                                m_NS.Logoff();
                            }
                            m_NS.Logon(m_ChoosedProfile);
                            RDOFolderObj = m_NS.GetStoreFromID(m_ViewStoreID).GetFolderFromID(m_ViewFolder);
                            m_ErrorCode = false;
                        }

                        // Handles errors mentioning memory that are thrown while reading or
                        // checking this item. Other errors are shown, and the item is skipped.
                        bool loopErrorCode = false;
                        do
                        {
                            try
                            {
                                if (loopErrorCode)
                                {
                                    if (m_NS != null && m_NS.LoggedOn)
                                    {
                                        m_NS.Logoff();
                                    }
                                    Thread.Sleep(2000);
                                    if (m_NS != null && m_NS.LoggedOn)
                                    {
                                        m_NS.Logoff();
                                    }
                                    m_NS.Logon(m_ChoosedProfile);
                                    RDOFolderObj = m_NS.GetStoreFromID(m_ViewStoreID).GetFolderFromID(m_ViewFolder);
                                    loopErrorCode = false;
                                }
                                // Items are read as RDOMail, the common type, and narrowed by the
                                // type test that follows.
                                RDOMail m = RDOFolderObj.Items[l];

                                // The "is" test runs before the cast, and the && short-circuit
                                // means the contact check is never called for other item types.
                                if (m is RDOContactItem && FunToCheckFilterContactItemOutlook((RDOContactItem)m))
                                {
                                    listMail.Add((RDOContactItem)m);
                                }

                            }
                            catch (Exception ex)
                            {
                                // A memory-related message makes the loop reconnect at its top and
                                // read the same index again.
                                if (ex.Message.ToUpper().Contains("MEMORY"))
                                {
                                    loopErrorCode = true;
                                }
                                else
                                {
                                    TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                        } while (loopErrorCode == true);

                    } while (m_ErrorCode == true);
                }

                // The grid is cleared only once the full list of matches is known.
                dataGridView1.Invoke(new Action(() =>
                {
                    dataGridView1.Rows.Clear();
                }));
                buttonForward.Invoke(new Action(() =>
                {
                    buttonForward.Enabled = false;
                }));

                buttonBack.Invoke(new Action(() =>
                {
                    buttonBack.Enabled = false;
                }));

                labelCountShow.Invoke(new Action(() =>
                {
                    // The label shows the match count three times. With 5 matches it reads "5 to 5
                    // items of 5".
                    labelCountShow.Text = listMail.Count.ToString() + " to " + listMail.Count.ToString() + " items of " + listMail.Count.ToString();
                }));

                if (listMail.Count > 0)
                {
                    for (int k = 0; k < listMail.Count; k++)
                    {
                        toAddOutlookMSG(listMail[k], funToReturnViewType(RDOFolderObj, "outlook"));
                    }
                }
                // The session is logged off after the matches are displayed.
                m_NS.Logoff();
            }
            catch (Exception ex)
            {
                // Logoff runs inside the same guarded block as the log write and the message box.
                // An exception from any of the three ends the block silently.
                try
                {
                    if (m_NS != null && m_NS.LoggedOn)
                    {
                        m_NS.Logoff();
                    }
                    WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception ss)
                { }
            }

        }

        /// <summary>
        /// Runs the same scan and display as the contact filter, keeping only RDOAppointmentItem
        /// entries that pass FunToCheckFilterCalendarItemOutlook.
        /// </summary>
        public void FunToFilterCalendarItemOutlook()
        {
            try
            {
                Redemption.RDOFolder RDOFolderObj = m_NS.GetStoreFromID(m_ViewStoreID).GetFolderFromID(m_ViewFolder);
                // The count is read once before the 1-based loop.
                int count = RDOFolderObj.Items.Count;

                List<RDOAppointmentItem> listMail = new List<RDOAppointmentItem>();
                for (int l = 1; l <= count; l++)
                {
                    // Cleared for each index. The outer loop retries this index after a reconnect
                    // while the flag is true.
                    m_ErrorCode = false;
                    do
                    {
                        if (m_ErrorCode)
                        {
                            if (m_NS != null && m_NS.LoggedOn)
                            {
                                m_NS.Logoff();
                            }
                            Thread.Sleep(2000);
                            if (m_NS != null && m_NS.LoggedOn)
                            {
                                m_NS.Logoff();
                            }
                            m_NS.Logon(m_ChoosedProfile);
                            RDOFolderObj = m_NS.GetStoreFromID(m_ViewStoreID).GetFolderFromID(m_ViewFolder);
                            m_ErrorCode = false;
                        }

                        // The inner retry covers errors mentioning memory thrown while reading or
                        // checking this item.
                        bool loopErrorCode = false;
                        do
                        {
                            try
                            {
                                if (loopErrorCode)
                                {
                                    if (m_NS != null && m_NS.LoggedOn)
                                    {
                                        m_NS.Logoff();
                                    }
                                    Thread.Sleep(2000);
                                    if (m_NS != null && m_NS.LoggedOn)
                                    {
                                        m_NS.Logoff();
                                    }
                                    m_NS.Logon(m_ChoosedProfile);
                                    RDOFolderObj = m_NS.GetStoreFromID(m_ViewStoreID).GetFolderFromID(m_ViewFolder);
                                    loopErrorCode = false;
                                }

                                RDOMail m = RDOFolderObj.Items[l];

                                // Non-appointment items fail the type test and are skipped without
                                // calling the calendar check.
                                if (m is RDOAppointmentItem && FunToCheckFilterCalendarItemOutlook((RDOAppointmentItem)m))
                                {
                                    listMail.Add((RDOAppointmentItem)m);
                                }

                            }
                            catch (Exception ex)
                            {
                                // A memory-related message triggers the reconnect at the top of
                                // the loop. Any other message is shown, and the item is dropped.
                                if (ex.Message.ToUpper().Contains("MEMORY"))
                                {
                                    loopErrorCode = true;
                                }
                                else
                                {
                                    TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                        } while (loopErrorCode == true);

                    } while (m_ErrorCode == true);
                }


                // Display begins only after the scan, replacing whatever the grid held before.
                dataGridView1.Invoke(new Action(() =>
                {
                    dataGridView1.Rows.Clear();
                }));
                buttonForward.Invoke(new Action(() =>
                {
                    buttonForward.Enabled = false;
                }));

                buttonBack.Invoke(new Action(() =>
                {
                    buttonBack.Enabled = false;
                }));

                labelCountShow.Invoke(new Action(() =>
                {
                    labelCountShow.Text = listMail.Count.ToString() + " to " + listMail.Count.ToString() + " items of " + listMail.Count.ToString();
                }));

                if (listMail.Count > 0)
                {
                    for (int k = 0; k < listMail.Count; k++)
                    {
                        toAddOutlookMSG(listMail[k], funToReturnViewType(RDOFolderObj, "outlook"));
                    }
                }
                // The session is logged off once the appointments have been added.
                m_NS.Logoff();
            }
            catch (Exception ex)
            {
                try
                {
                    if (m_NS != null && m_NS.LoggedOn)
                    {
                        m_NS.Logoff();
                    }
                    WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception ss)
                { }
            }

        }

        /// <summary>
        /// Runs the same scan and display as the other Outlook filters, keeping RDOTaskItem entries
        /// accepted by FunToCheckFilterTaskItemOutlook. That check catches its own memory errors
        /// and raises m_ErrorCode instead of throwing. The result is false, nothing is added, the
        /// inner loop ends, and the outer loop sees the flag, reconnects and checks index l again.
        /// </summary>
        public void FunToFilterTaskItemOutlook()
        {
            try
            {

                RDOFolder RDOFolderObj = m_NS.GetStoreFromID(m_ViewStoreID).GetFolderFromID(m_ViewFolder);
                // The count is fixed here, and items are read from 1 to count.
                int count = RDOFolderObj.Items.Count;
                List<RDOTaskItem> listMail = new List<RDOTaskItem>();
                for (int l = 1; l <= count; l++)
                {
                    // Reset for each index. The task check may set it true, which sends this index
                    // through the reconnect branch below.
                    m_ErrorCode = false;
                    do
                    {
                        // This reconnect branch runs when the task check flagged a memory error on
                        // the previous attempt at this index.
                        if (m_ErrorCode)
                        {
                            if (m_NS != null && m_NS.LoggedOn)
                            {
                                m_NS.Logoff();
                            }
                            Thread.Sleep(2000);
                            if (m_NS != null && m_NS.LoggedOn)
                            {
                                m_NS.Logoff();
                            }
                            m_NS.Logon(m_ChoosedProfile);
                            RDOFolderObj = m_NS.GetStoreFromID(m_ViewStoreID).GetFolderFromID(m_ViewFolder);
                            m_ErrorCode = false;
                        }

                        // Only errors thrown while reading Items[l] arrive here. Those raised
                        // inside the task check come back through m_ErrorCode instead.
                        bool loopErrorCode = false;
                        do
                        {
                            try
                            {
                                if (loopErrorCode)
                                {
                                    if (m_NS != null && m_NS.LoggedOn)
                                    {
                                        m_NS.Logoff();
                                    }
                                    Thread.Sleep(2000);
                                    if (m_NS != null && m_NS.LoggedOn)
                                    {
                                        m_NS.Logoff();
                                    }
                                    m_NS.Logon(m_ChoosedProfile);
                                    RDOFolderObj = m_NS.GetStoreFromID(m_ViewStoreID).GetFolderFromID(m_ViewFolder);
                                    loopErrorCode = false;
                                }

                                RDOMail m = RDOFolderObj.Items[l];

                                // The type test keeps non-task items out of the cast and away from
                                // the task check.
                                if (m is RDOTaskItem && FunToCheckFilterTaskItemOutlook((RDOTaskItem)m))
                                {
                                    listMail.Add((RDOTaskItem)m);
                                }
                            }
                            catch (Exception ex)
                            {
                                // The same case-insensitive "MEMORY" test as in the task check
                                // decides whether this index is retried.
                                if (ex.Message.ToUpper().Contains("MEMORY"))
                                {
                                    loopErrorCode = true;
                                }
                                else
                                {
                                    TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                        } while (loopErrorCode == true);
                    } while (m_ErrorCode == true);
                }

                // The old rows are removed only after all tasks have been checked.
                dataGridView1.Invoke(new Action(() =>
                {
                    dataGridView1.Rows.Clear();
                }));
                buttonForward.Invoke(new Action(() =>
                {
                    buttonForward.Enabled = false;
                }));

                buttonBack.Invoke(new Action(() =>
                {
                    buttonBack.Enabled = false;
                }));

                labelCountShow.Invoke(new Action(() =>
                {
                    // The label shows the match count three times. With 3 matches it reads "3 to 3
                    // items of 3".
                    labelCountShow.Text = listMail.Count.ToString() + " to " + listMail.Count.ToString() + " items of " + listMail.Count.ToString();
                }));

                if (listMail.Count > 0)
                {
                    for (int k = 0; k < listMail.Count; k++)
                    {
                        toAddOutlookMSG(listMail[k], funToReturnViewType(RDOFolderObj, "outlook"));
                    }
                }
                // The session is logged off after display.
                m_NS.Logoff();
            }
            catch (Exception ex)
            {
                // Cleanup, logging and the message box share one guarded block, so a failure in
                // any of them is swallowed.
                try
                {
                    if (m_NS != null && m_NS.LoggedOn)
                    {
                        m_NS.Logoff();
                    }
                    WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception ss)
                { }
            }

        }
        /// <summary>
        /// Filters a PST folder read through Aspose, keeping the MessageInfo entries that
        /// FunToCheckFilterContactItemPST accepts, then redisplays them. There is no session,
        /// reconnect or retry. Any exception stops the whole run and is logged and shown, and if it
        /// happens before the UI updates the grid keeps its earlier rows.
        /// </summary>
        public void FunToFilterContactItemPST(FolderInfo oM)
        {
            try
            {
                
                // GetContents returns the folder's message entries as a collection indexed from 0
                // to Count - 1, unlike the 1-based Outlook loop.
                MessageInfoCollection messages = oM.GetContents();
                List<MessageInfo> listMail = new List<MessageInfo>();
                
                for (int i = 0; i < messages.Count; i++)
                {

                    MessageInfo mi = messages[i];

                    // Item type is not tested here, so every entry in the folder goes through the
                    // contact check.
                    if (FunToCheckFilterContactItemPST(mi))
                    {
                        listMail.Add(mi);
                    }
                }

                // The grid is cleared only after every entry has been checked.
                dataGridView1.Invoke(new Action(() =>
                {
                    dataGridView1.Rows.Clear();
                }));
                buttonForward.Invoke(new Action(() =>
                {
                    buttonForward.Enabled = false;
                }));

                buttonBack.Invoke(new Action(() =>
                {
                    buttonBack.Enabled = false;
                }));

                labelCountShow.Invoke(new Action(() =>
                {
                    // The label shows the match count three times. With 4 matches it reads "4 to 4
                    // items of 4".
                    labelCountShow.Text = listMail.Count.ToString() + " to " + listMail.Count.ToString() + " items of " + listMail.Count.ToString();
                }));
                if (listMail.Count > 0)
                {
                    for (int k = 0; k < listMail.Count; k++)
                    {
                        // Each match is added with the view type that funToReturnViewType returns
                        // for this FolderInfo and "pst", computed again for each entry.
                        toAddPSTMSG(listMail[k], funToReturnViewType(oM, "pst"));
                    }
                }
            }
            catch (Exception ex)
            {
                // An inner try keeps a failing log write or message box from escaping.
                try
                {
                    WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception ss)
                { }
            }

        }     

        /// <summary>
        /// Runs the same PST scan and display as the contact filter, using
        /// FunToCheckFilterCalendarItemPST to choose which entries are kept.
        /// </summary>
        public  void FunToFilterCalendarItemPST(FolderInfo oM)
        {
            try
            {
             
                // All entries are read up front and walked from index 0.
                MessageInfoCollection messages = oM.GetContents();
                List<MessageInfo> listMail = new List<MessageInfo>();
                for (int i = 0; i < messages.Count; i++)
                {

                    MessageInfo mi = messages[i];

                    if (FunToCheckFilterCalendarItemPST(mi))
                    {
                        listMail.Add(mi);
                    }
                }

                // The grid is replaced only after the scan, via Invoke on the control's own
                // thread.
                dataGridView1.Invoke(new Action(() =>
                {
                    dataGridView1.Rows.Clear();
                }));
                buttonForward.Invoke(new Action(() =>
                {
                    buttonForward.Enabled = false;
                }));

                buttonBack.Invoke(new Action(() =>
                {
                    buttonBack.Enabled = false;
                }));

                labelCountShow.Invoke(new Action(() =>
                {
                    labelCountShow.Text = listMail.Count.ToString() + " to " + listMail.Count.ToString() + " items of " + listMail.Count.ToString();
                }));
                if (listMail.Count > 0)
                {
                    for (int k = 0; k < listMail.Count; k++)
                    {
                        // Matches are passed in folder order along with the PST view type.
                        toAddPSTMSG(listMail[k], funToReturnViewType(oM, "pst"));
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {
                    WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception ss)
                { }
            }

        }        
        /// <summary>
        /// Runs the same PST scan and display, keeping the entries accepted by
        /// FunToCheckFilterTaskItemPST.
        /// </summary>
        public void FunToFilterTaskItemPST(FolderInfo oM)
        {
            try
            {
               
                // The contents are loaded once, and the loop below runs from 0 to Count - 1.
                MessageInfoCollection messages = oM.GetContents();
                List<MessageInfo> listMail = new List<MessageInfo>();
                for (int i = 0; i < messages.Count; i++)
                {

                    MessageInfo mi = messages[i];

                    if (FunToCheckFilterTaskItemPST(mi))
                    {
                        listMail.Add(mi);
                    }
                }

                // Display starts only once the full match list exists.
                dataGridView1.Invoke(new Action(() =>
                {
                    dataGridView1.Rows.Clear();
                }));
                buttonForward.Invoke(new Action(() =>
                {
                    buttonForward.Enabled = false;
                }));

                buttonBack.Invoke(new Action(() =>
                {
                    buttonBack.Enabled = false;
                }));

                labelCountShow.Invoke(new Action(() =>
                {
                    labelCountShow.Text = listMail.Count.ToString() + " to " + listMail.Count.ToString() + " items of " + listMail.Count.ToString();
                }));
                if (listMail.Count > 0)
                {
                    for (int k = 0; k < listMail.Count; k++)
                    {
                        // Matches are added in the order they appear in the folder.
                        toAddPSTMSG(listMail[k], funToReturnViewType(oM, "pst"));
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {
                    WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception ss)
                { }
            }

        }
        /// <summary>
        /// Runs the same PST scan and display, keeping the entries accepted by
        /// FunToCheckFilterMailItemPST.
        /// </summary>
        public void FunToFilterMailItemPST(FolderInfo oM)
        {
            try
            {
               
                // All message entries are fetched once and indexed from 0.
                MessageInfoCollection messages = oM.GetContents();
                List<MessageInfo> listMail = new List<MessageInfo>();
                for (int i = 0; i < messages.Count; i++)
                {

                    MessageInfo mi = messages[i];

                    if (FunToCheckFilterMailItemPST(mi))
                    {
                        listMail.Add(mi);
                    }
                }

                // The earlier rows stay visible until the scan completes and this clear runs.
                dataGridView1.Invoke(new Action(() =>
                {
                    dataGridView1.Rows.Clear();
                }));
                buttonForward.Invoke(new Action(() =>
                {
                    buttonForward.Enabled = false;
                }));

                buttonBack.Invoke(new Action(() =>
                {
                    buttonBack.Enabled = false;
                }));

                labelCountShow.Invoke(new Action(() =>
                {
                    labelCountShow.Text = listMail.Count.ToString() + " to " + listMail.Count.ToString() + " items of " + listMail.Count.ToString();
                }));
                if (listMail.Count > 0)
                {
                    for (int k = 0; k < listMail.Count; k++)
                    {
                        // Each accepted entry is handed to toAddPSTMSG together with the view type
                        // for this folder.
                        toAddPSTMSG(listMail[k], funToReturnViewType(oM, "pst"));
                    }
                }
            }
            catch (Exception ex)
            {
                // A failing log write or message box is swallowed by this inner try.
                try
                {
                    WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception ss)
                { }
            }

        }
    }
}
