/*
 * Decides whether a contact or task item from a PST store passes the filter settings held in the
 * static fields of ClassForValueStore. Each method checks the item's message class, extracts the
 * item through m_PS, then runs the enabled criteria in a fixed order. Each enabled criterion must
 * match; the first one that fails returns false at once. The result is true only when at least one
 * criterion was enabled and all enabled ones passed, so with every filter flag off both methods
 * return false. Exceptions are logged, sometimes shown to the user, and turn into a false result.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Mapi;
using System.Diagnostics;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        /// <summary>
        /// Applies the shared filter fields to a contact by mapping them onto contact properties:
        /// From to the display name, To to the postal addresses, CC to the e-mail addresses, BCC to
        /// the phone numbers, and Subject, Body, Attachment and Date to the same-named parts. Items
        /// whose class is not exactly "IPM.Contact" return false without being extracted.
        /// </summary>
        public bool FunToCheckFilterContactItemPST(MessageInfo m)
        {
            // Any failure during extraction or a property read is caught below and yields false,
            // so the caller only ever gets a yes/no answer.
            try
            {
                // Starts false and is set true by each criterion that passes, so it stays false
                // when no filter flag is on.
                bool matched = false;
                // Ordinal, case-sensitive comparison; a class with a suffix or different casing is
                // rejected.
                if (m.MessageClass.Equals("IPM.Contact"))
                {
                    // The raw message is kept apart from the typed contact because the date filter
                    // below reads DeliveryTime from it rather than from the contact.
                    MapiMessage extractiMsgSource = m_PS.ExtractMessage(m);
                    // The contact is extracted again and converted to its typed form; the cast
                    // throws if the conversion does not give a MapiContact, which the catch block
                    // turns into false.
                    MapiContact extractiContact = (MapiContact)m_PS.ExtractMessage(m).ToMapiMessageItem();
                    // The From filter is matched against the contact's display name, not a sender
                    // address.
                    if (ClassForValueStore.boolviewFilterFrom == true)
                    {
                        // Defaults to empty so a missing NameInfo or DisplayName is handled by the
                        // empty check below instead of throwing.
                        string fromAddressValue = "";
                        if (extractiContact.NameInfo != null && extractiContact.NameInfo.DisplayName != null)
                            fromAddressValue = extractiContact.NameInfo.DisplayName;
                        // A contact with no display name fails the From filter outright, whatever
                        // the filter text is.
                        if (fromAddressValue != "")
                        {
                            // Case-insensitive substring test: a filter of "ann" matches a display
                            // name "Joanne Smith".
                            if (fromAddressValue.IndexOf(ClassForValueStore.strviewFilterFrom, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                matched = true;
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    // The To filter is matched against the home, work and other postal addresses.
                    if (ClassForValueStore.boolviewFilterTo == true)
                    {
                        // Without an address set the contact fails this filter rather than being
                        // skipped.
                        if (extractiContact.PhysicalAddresses != null)
                        {
                            // Each missing address becomes an empty string so all three can be
                            // searched the same way.
                            string homeAddress = "";
                            if (extractiContact.PhysicalAddresses.HomeAddress != null && extractiContact.PhysicalAddresses.HomeAddress.Address != null)
                                homeAddress = extractiContact.PhysicalAddresses.HomeAddress.Address;
                            string workAddress = "";
                            if (extractiContact.PhysicalAddresses.WorkAddress != null && extractiContact.PhysicalAddresses.WorkAddress.Address != null)
                                workAddress = extractiContact.PhysicalAddresses.WorkAddress.Address;
                            string otherAddress = "";
                            if (extractiContact.PhysicalAddresses.OtherAddress != null && extractiContact.PhysicalAddresses.OtherAddress.Address != null)
                                otherAddress = extractiContact.PhysicalAddresses.OtherAddress.Address;

                            // Passing needs a hit in just one of the three addresses,
                            // case-insensitive.
                            if (homeAddress.IndexOf(ClassForValueStore.strviewFilterTo, 0, StringComparison.OrdinalIgnoreCase) != -1
                                || workAddress.IndexOf(ClassForValueStore.strviewFilterTo, 0, StringComparison.OrdinalIgnoreCase) != -1
                                || otherAddress.IndexOf(ClassForValueStore.strviewFilterTo, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                matched = true;
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    // The CC filter is matched against the three e-mail address slots of the
                    // contact.
                    if (ClassForValueStore.boolviewFilterCC == true)
                    {
                        // A contact with no electronic address set fails the CC filter.
                        if (extractiContact.ElectronicAddresses != null)
                        {
                            // Null addresses in any slot are replaced by empty strings before the
                            // search.
                            string email1 = "";
                            if (extractiContact.ElectronicAddresses.Email1.EmailAddress != null)
                                email1 = extractiContact.ElectronicAddresses.Email1.EmailAddress;
                            string email2 = "";
                            if (extractiContact.ElectronicAddresses.Email2.EmailAddress != null)
                                email2 = extractiContact.ElectronicAddresses.Email2.EmailAddress;
                            string email3 = "";
                            if (extractiContact.ElectronicAddresses.Email3.EmailAddress != null)
                                email3 = extractiContact.ElectronicAddresses.Email3.EmailAddress;

                            // One hit among the three addresses is enough; all three missing or
                            // unmatched makes the item fail.
                            if (email1.IndexOf(ClassForValueStore.strviewFilterCC, 0, StringComparison.OrdinalIgnoreCase) != -1
                                || email2.IndexOf(ClassForValueStore.strviewFilterCC, 0, StringComparison.OrdinalIgnoreCase) != -1
                                || email3.IndexOf(ClassForValueStore.strviewFilterCC, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                matched = true;
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    // The BCC filter is matched against the contact's telephone numbers.
                    if (ClassForValueStore.boolviewFilterBCC == true)
                    {
                        // A contact without a telephone set fails this filter.
                        if (extractiContact.Telephones != null)
                        {
                            MapiContactTelephonePropertySet phones = extractiContact.Telephones;
                            // Thirteen number fields are gathered so one loop can test them all in
                            // the same way.
                            string[] phoneNumbers = new string[]
                            {
                                phones.AssistantTelephoneNumber,
                                phones.BusinessTelephoneNumber,
                                phones.Business2TelephoneNumber,
                                phones.CarTelephoneNumber,
                                phones.CompanyMainTelephoneNumber,
                                phones.Home2TelephoneNumber,
                                phones.HomeTelephoneNumber,
                                phones.MobileTelephoneNumber,
                                phones.OtherTelephoneNumber,
                                phones.PrimaryTelephoneNumber,
                                phones.RadioTelephoneNumber,
                                phones.TtyTddPhoneNumber,
                                phones.CallbackTelephoneNumber
                            };
                            // Tracks whether any of the numbers contains the filter text.
                            bool phoneMatched = false;
                            foreach (string phoneNumber in phoneNumbers)
                            {
                                // Unset numbers are null and are searched as empty text so IndexOf
                                // is never called on null.
                                string value = phoneNumber ?? "";
                                // Substring match, so a filter of "555" matches "+1 555 0100" in
                                // any of the fields.
                                if (value.IndexOf(ClassForValueStore.strviewFilterBCC, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                {
                                    phoneMatched = true;
                                    // The first hit is enough, so the remaining numbers are not
                                    // checked.
                                    break;
                                }
                            }
                            if (phoneMatched)
                                matched = true;
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    // A contact with no subject fails the Subject filter instead of being treated
                    // as a match.
                    if (ClassForValueStore.boolviewFilterSubject == true)
                    {
                        if (extractiContact.Subject != null)
                        {
                            if (extractiContact.Subject.IndexOf(ClassForValueStore.strviewFilterSubject, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                matched = true;
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    // Unlike Subject, a missing body is not an automatic failure; it is searched
                    // as empty text.
                    if (ClassForValueStore.boolviewFilterBody == true)
                    {
                        string content = "";
                        if (extractiContact.Body != null)
                            content = extractiContact.Body;

                        if (content.IndexOf(ClassForValueStore.strviewFilterBody, 0, StringComparison.OrdinalIgnoreCase) != -1)
                            matched = true;
                        else
                            return false;
                    }
                    // The attachment filter tests presence or absence depending on
                    // boolviewFilterHasAttachment.
                    if (ClassForValueStore.boolviewFilterAttachment == true)
                    {
                        // With HasAttachment on, a contact needs one or more attachments; with it
                        // off, it must have none.
                        if (ClassForValueStore.boolviewFilterHasAttachment == true)
                        {
                            if (extractiContact.Attachments.Count > 0)
                                matched = true;
                            else
                                return false;
                        }
                        else if (extractiContact.Attachments.Count <= 0)
                            matched = true;
                        else
                            return false;
                    }
                    // Dates are compared against the message's DeliveryTime, taken from the raw
                    // message extracted earlier.
                    if (ClassForValueStore.boolviewFilterDate == true)
                    {
                        // With both bounds enabled the range is inclusive at both ends: a delivery
                        // time equal to dtViewFilterFrom or to dtViewFilterTo passes.
                        if (ClassForValueStore.boolviewFilterDateTo == true && ClassForValueStore.boolviewFilterDateFrom == true)
                        {
                            // CompareTo greater than or equal to zero means the delivery time is
                            // on or after the lower bound.
                            if (extractiMsgSource.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterFrom) > 0 || extractiMsgSource.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterFrom) == 0)
                            {
                                // Checked only once the lower bound has passed; a time after
                                // dtViewFilterTo fails.
                                if (extractiMsgSource.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterTo) < 0 || extractiMsgSource.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterTo) == 0)
                                    matched = true;
                                else
                                    return false;
                            }
                            else
                                return false;
                        }
                        else if (ClassForValueStore.boolviewFilterDateTo == true)
                        {
                            // Only the upper bound is set, so any delivery time on or before
                            // dtViewFilterTo passes.
                            if (extractiMsgSource.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterTo) < 0 || extractiMsgSource.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterTo) == 0)
                                matched = true;
                            else
                                return false;
                        }
                        else
                        {
                            // Every other flag combination, including both bounds off, falls to
                            // this lower-bound-only test.
                            if (extractiMsgSource.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterFrom) > 0 || extractiMsgSource.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterFrom) == 0)
                                matched = true;
                            else
                                return false;
                        }
                    }
                    // Reached only when no enabled criterion failed; true if at least one was
                    // enabled.
                    return matched;
                }
                else
                    return false;
            }
            catch (Exception exp)
            {
                // The logging and message box are wrapped so that an error while reporting cannot
                // escape this method.
                try
                {
                    // Messages containing "is not supported by now" or "Invalid", or exactly equal
                    // to the end-of-stream text, are logged only; the user is not shown a dialog
                    // for them.
                    if (exp.Message.Contains("is not supported by now") || exp.Message == "Unable to read beyond the end of the stream." || exp.Message.Contains("Invalid"))
                    {
                        // Log entries hold the local time, message and stack trace, followed by a
                        // separator line.
                        WriteLog(DateTime.Now.ToString() + "___" + exp.Message + "\n" + exp.StackTrace + "\n______________________________________\n\n\n");
                    }
                    else
                    {
                        // Any other exception is logged the same way and also reported to the
                        // user.
                        WriteLog(DateTime.Now.ToString() + "___" + exp.Message + "\n" + exp.StackTrace + "\n______________________________________\n\n\n");
                        // Shown as a top-most error box, which blocks this call until the user
                        // closes it.
                        TopMostMessageBox.Show(exp.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                catch (Exception)
                {
                }
                // Any failure counts as a non-matching item, so a damaged entry is left out of the
                // filtered view.
                return false;
            }
        }

        /// <summary>
        /// Task counterpart of the contact check, taking a dynamic argument so member access and
        /// the ExtractMessage overload are resolved at run time; a member that does not exist on
        /// the runtime object raises an exception, which the catch block turns into false. It maps
        /// From to the task owner and adds recurrence, start-date and due-date filters alongside
        /// the shared Subject, Body, Attachment and Date ones.
        /// </summary>
        public bool FunToCheckFilterTaskItemPST(dynamic m)
        {
            try
            {
                // Stays false unless at least one enabled criterion passes.
                bool matched = false;
                // Only items whose class equals "IPM.Task" exactly are examined further.
                if (m.MessageClass.Equals("IPM.Task"))
                {
                    // Cast to MapiMessage because the dynamic call has a dynamic result;
                    // DeliveryTime for the date filter is read from this object.
                    MapiMessage extractiMsgSource = (MapiMessage)m_PS.ExtractMessage(m);
                    // Extracted again and converted to the typed task; a conversion result that is
                    // not a MapiTask throws and ends in false.
                    MapiTask extractiTask = (MapiTask)m_PS.ExtractMessage(m).ToMapiMessageItem();
                    // The From filter is matched against the task owner.
                    if (ClassForValueStore.boolviewFilterFrom == true)
                    {
                        // A task without a user set fails the From filter.
                        if (extractiTask.Users != null)
                        {
                            // A missing owner is searched as empty text rather than failing at
                            // once.
                            string value = "";
                            if (extractiTask.Users.Owner != null)
                                value = extractiTask.Users.Owner;

                            if (value.IndexOf(ClassForValueStore.strviewFilterFrom, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                matched = true;
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    // A task with no subject fails the Subject filter.
                    if (ClassForValueStore.boolviewFilterSubject == true)
                    {
                        if (extractiTask.Subject != null)
                        {
                            if (extractiTask.Subject.IndexOf(ClassForValueStore.strviewFilterSubject, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                matched = true;
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    // Here a missing body is an automatic failure, unlike the contact check, which
                    // searches it as empty.
                    if (ClassForValueStore.boolviewFilterBody == true)
                    {
                        if (extractiTask.Body != null)
                        {
                            if (extractiTask.Body.IndexOf(ClassForValueStore.strviewFilterBody, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                matched = true;
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    // The read/unread flag pair is applied to the task's recipient count.
                    if (ClassForValueStore.boolviewFilterReadUnread == true)
                    {
                        // With boolviewFilterUnread on, the task needs one or more recipients;
                        // with it off, it must have none.
                        if (ClassForValueStore.boolviewFilterUnread == true)
                        {
                            if (extractiTask.Recipients.Count > 0)
                                matched = true;
                            else
                                return false;
                        }
                        else if (extractiTask.Recipients.Count <= 0)
                            matched = true;
                        else
                            return false;
                    }
                    // Recurrence filter: boolviewFilterRecursive on demands a recurrence pattern,
                    // off demands none.
                    if (ClassForValueStore.boolviewFilterReccurence == true)
                    {
                        if (ClassForValueStore.boolviewFilterRecursive == true)
                        {
                            if (extractiTask.Recurrence != null)
                                matched = true;
                            else
                                return false;
                        }
                        else if (extractiTask.Recurrence == null)
                            matched = true;
                        else
                            return false;
                    }
                    // Same presence or absence test on attachments as in the contact check.
                    if (ClassForValueStore.boolviewFilterAttachment == true)
                    {
                        if (ClassForValueStore.boolviewFilterHasAttachment == true)
                        {
                            if (extractiTask.Attachments.Count > 0)
                                matched = true;
                            else
                                return false;
                        }
                        else if (extractiTask.Attachments.Count <= 0)
                            matched = true;
                        else
                            return false;
                    }
                    // DeliveryTime range with inclusive bounds, following the same three cases as
                    // for contacts.
                    if (ClassForValueStore.boolviewFilterDate == true)
                    {
                        // Both bounds on: a delivery time equal to either bound passes.
                        if (ClassForValueStore.boolviewFilterDateTo == true && ClassForValueStore.boolviewFilterDateFrom == true)
                        {
                            if (extractiMsgSource.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterFrom) > 0 || extractiMsgSource.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterFrom) == 0)
                            {
                                if (extractiMsgSource.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterTo) < 0 || extractiMsgSource.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterTo) == 0)
                                    matched = true;
                                else
                                    return false;
                            }
                            else
                                return false;
                        }
                        else if (ClassForValueStore.boolviewFilterDateTo == true)
                        {
                            // Only the upper bound is enabled; on or before it passes.
                            if (extractiMsgSource.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterTo) < 0 || extractiMsgSource.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterTo) == 0)
                                matched = true;
                            else
                                return false;
                        }
                        else
                        {
                            // Every other combination uses the lower bound alone.
                            if (extractiMsgSource.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterFrom) > 0 || extractiMsgSource.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterFrom) == 0)
                                matched = true;
                            else
                                return false;
                        }
                    }
                    // Start-date filter on the task's StartDate, using strict comparisons unlike
                    // the delivery-date range.
                    if (ClassForValueStore.boolviewFilterSDate == true)
                    {
                        // Both bounds on: the start date must lie strictly between them, so a
                        // StartDate equal to dtViewFilterSDFrom or dtViewFilterSDTo fails.
                        if (ClassForValueStore.boolviewFilterSDateTo == true && ClassForValueStore.boolviewFilterSDateFrom == true)
                        {
                            if (extractiTask.StartDate > ClassForValueStore.dtViewFilterSDFrom && extractiTask.StartDate < ClassForValueStore.dtViewFilterSDTo)
                                matched = true;
                            else
                                return false;
                        }
                        else if (ClassForValueStore.boolviewFilterSDateTo == true)
                        {
                            // Only the upper bound is set; the start date must be strictly earlier
                            // than it.
                            if (extractiTask.StartDate < ClassForValueStore.dtViewFilterSDTo)
                                matched = true;
                            else
                                return false;
                        }
                        else
                        {
                            // Every other combination requires a start date strictly after the
                            // lower bound.
                            if (extractiTask.StartDate > ClassForValueStore.dtViewFilterSDFrom)
                                matched = true;
                            else
                                return false;
                        }
                    }
                    // Due-date filter on DueDate, also with strict bounds.
                    if (ClassForValueStore.boolviewFilterEDate == true)
                    {
                        // Both bounds on: a due date equal to either end is excluded, just like
                        // the start-date range.
                        if (ClassForValueStore.boolviewFilterEDateTo == true && ClassForValueStore.boolviewFilterEDateFrom == true)
                        {
                            if (extractiTask.DueDate > ClassForValueStore.dtViewFilterEDFrom && extractiTask.DueDate < ClassForValueStore.dtViewFilterEDTo)
                                matched = true;
                            else
                                return false;
                        }
                        else if (ClassForValueStore.boolviewFilterEDateTo == true)
                        {
                            // Upper bound only; the due date must be strictly earlier than it.
                            if (extractiTask.DueDate < ClassForValueStore.dtViewFilterEDTo)
                                matched = true;
                            else
                                return false;
                        }
                        else
                        {
                            // Every other combination requires a due date strictly after
                            // dtViewFilterEDFrom.
                            if (extractiTask.DueDate > ClassForValueStore.dtViewFilterEDFrom)
                                matched = true;
                            else
                                return false;
                        }
                    }
                    // True only if some criterion was enabled and none failed.
                    return matched;
                }
                else
                    return false;
            }
            catch (Exception exp)
            {
                // Reporting is guarded so a failing log write or dialog cannot throw out of the
                // filter.
                try
                {
                    // The same three message patterns as in the contact check are logged without a
                    // dialog.
                    if (exp.Message.Contains("is not supported by now") || exp.Message == "Unable to read beyond the end of the stream." || exp.Message.Contains("Invalid"))
                    {
                        WriteLog(DateTime.Now.ToString() + "___" + exp.Message + "\n" + exp.StackTrace + "\n______________________________________\n\n\n");
                    }
                    else
                    {
                        // Other exceptions are logged the same way and then shown to the user.
                        WriteLog(DateTime.Now.ToString() + "___" + exp.Message + "\n" + exp.StackTrace + "\n______________________________________\n\n\n");
                        TopMostMessageBox.Show(exp.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                catch (Exception)
                {
                }
                // Any exception makes the task count as not matching.
                return false;
            }
        }
    }
}
