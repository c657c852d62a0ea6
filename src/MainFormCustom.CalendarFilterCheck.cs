/*
 * Decides whether one PST item passes the active view filter. Only appointment items are
 * considered: each is extracted from m_PS, turned into a calendar item, and tested against every
 * filter switched on in ClassForValueStore, one after another. Any failing filter returns false at
 * once, so every enabled filter must pass. matched only records that at least one enabled filter
 * was actually tested. Errors are written through WriteLog and, apart from a few known message
 * texts, also shown to the user, and the item then counts as not matching.
 */
using System;
using System.Windows.Forms;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Mapi;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        /// <summary>
        /// The result is true only for an appointment that passes every enabled filter while at
        /// least one filter is switched on; with all filter switches off the result is false.
        /// </summary>
        public bool FunToCheckFilterCalendarItemPST(MessageInfo m)
        {
            try
            {
                bool matched = false;
                // Exact, case-sensitive comparison, so every other message class, including longer
                // ones that begin with IPM.Appointment, returns false before anything is
                // extracted.
                if (m.MessageClass.Equals("IPM.Appointment"))
                {
                    MapiMessage extractiMsgSource = m_PS.ExtractMessage(m);
                    MapiCalendar extractiCalendar = (MapiCalendar)extractiMsgSource.ToMapiMessageItem();
                    if (ClassForValueStore.boolviewFilterFrom == true)
                    {
                        string organizer = "";
                        if (extractiCalendar.Organizer != null)
                            organizer = (extractiCalendar.Organizer.DisplayName ?? "") + " " + (extractiCalendar.Organizer.EmailAddress ?? "");
                        // IndexOf with OrdinalIgnoreCase is a case-insensitive substring test, so
                        // "SALES" matches "Sales sales@host".
                        if (organizer.IndexOf(ClassForValueStore.strviewFilterFrom, 0, StringComparison.OrdinalIgnoreCase) != -1)
                            matched = true;
                        else
                            return false;
                    }
                    if (ClassForValueStore.boolviewFilterSubject == true)
                    {
                        // A null subject fails this filter instead of throwing; the body test
                        // below treats a null body the same way.
                        if (extractiCalendar.Subject != null && extractiCalendar.Subject.IndexOf(ClassForValueStore.strviewFilterSubject, 0, StringComparison.OrdinalIgnoreCase) != -1)
                            matched = true;
                        else
                            return false;
                    }
                    if (ClassForValueStore.boolviewFilterBody == true)
                    {
                        if (extractiCalendar.Body != null && extractiCalendar.Body.IndexOf(ClassForValueStore.strviewFilterBody, 0, StringComparison.OrdinalIgnoreCase) != -1)
                            matched = true;
                        else
                            return false;
                    }
                    if (ClassForValueStore.boolviewFilterReadUnread == true)
                    {
                        if ((extractiCalendar.Recipients.Count > 0) == ClassForValueStore.boolviewFilterUnread)
                            matched = true;
                        else
                            return false;
                    }
                    if (ClassForValueStore.boolviewFilterReccurence == true)
                    {
                        // A non-null Recurrence counts as recurring, and the item passes when that
                        // agrees with boolviewFilterRecursive, so a false setting keeps only
                        // single appointments.
                        if ((extractiCalendar.Recurrence != null) == ClassForValueStore.boolviewFilterRecursive)
                            matched = true;
                        else
                            return false;
                    }
                    if (ClassForValueStore.boolviewFilterAttachment == true)
                    {
                        // Same pattern as the recurrence test: boolviewFilterHasAttachment set to
                        // false keeps only appointments without attachments.
                        if ((extractiCalendar.Attachments.Count > 0) == ClassForValueStore.boolviewFilterHasAttachment)
                            matched = true;
                        else
                            return false;
                    }
                    if (ClassForValueStore.boolviewFilterDate == true)
                    {
                        // This date range is tested against the message's DeliveryTime, not the
                        // appointment's start. Each bound applies only when its own switch is set,
                        // and a time exactly on a bound passes because only strictly earlier or
                        // later times are rejected.
                        if ((ClassForValueStore.boolviewFilterDateFrom && extractiMsgSource.DeliveryTime < ClassForValueStore.dtViewFilterFrom)
                            || (ClassForValueStore.boolviewFilterDateTo && extractiMsgSource.DeliveryTime > ClassForValueStore.dtViewFilterTo))
                            return false;
                        matched = true;
                    }
                    if (ClassForValueStore.boolviewFilterSDate == true)
                    {
                        // Start-date bounds are exclusive: with the From bound at 10:00, a start
                        // of exactly 10:00 fails, because !(10:00 > 10:00) is true.
                        if ((ClassForValueStore.boolviewFilterSDateFrom && !(extractiCalendar.StartDate > ClassForValueStore.dtViewFilterSDFrom))
                            || (ClassForValueStore.boolviewFilterSDateTo && !(extractiCalendar.StartDate < ClassForValueStore.dtViewFilterSDTo)))
                            return false;
                        matched = true;
                    }
                    if (ClassForValueStore.boolviewFilterEDate == true)
                    {
                        // End-date bounds are exclusive in the same way as the start-date bounds
                        // above.
                        if ((ClassForValueStore.boolviewFilterEDateFrom && !(extractiCalendar.EndDate > ClassForValueStore.dtViewFilterEDFrom))
                            || (ClassForValueStore.boolviewFilterEDateTo && !(extractiCalendar.EndDate < ClassForValueStore.dtViewFilterEDTo)))
                            return false;
                        matched = true;
                    }
                    return matched;
                }
                else
                    return false;
            }
            catch (Exception exp)
            {
                // The inner try keeps a failure while logging or showing the error from escaping
                // the filter check.
                try
                {
                    WriteLog(DateTime.Now.ToString() + "___" + exp.Message + "\n" + exp.StackTrace + "\n______________________________________\n\n\n");
                    // Failures whose message contains "is not supported by now" or "Invalid", or
                    // equals the end-of-stream text, are only logged and not shown.
                    if (!(exp.Message.Contains("is not supported by now") || exp.Message == "Unable to read beyond the end of the stream." || exp.Message.Contains("Invalid")))
                        TopMostMessageBox.Show(exp.Message, "EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception)
                {
                }
                return false;
            }
        }
    }
}
