/*
 * Decides whether one Redemption mail, contact or appointment item passes a view filter whose
 * settings live in static ClassForValueStore fields. In those fields, each bool flag switches a
 * criterion on and a paired string or date holds the value to test. Every enabled criterion must
 * pass, so the first failing one returns false at once. An item with no enabled criterion also
 * returns false, because boolSetVal becomes true only when some criterion passes. Text tests are
 * case-insensitive ordinal substring searches. Each method clears the shared m_ErrorCode on entry
 * and sets it only when an exception message mentions memory; other exceptions are logged, shown
 * in a top-most message box, and yield false.
 */
using System;
using System.Windows.Forms;
using Aspose.Email;
using System.Diagnostics;
using Redemption;
using Microsoft.Win32;
using Aspose.Cells;
using Aspose.Words;
namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        /// <summary>
        /// Tests one mail item against the enabled filters in a fixed order: sender, recipients,
        /// subject, body, read state, attachments, creation date. It returns true only when every
        /// enabled filter matched and at least one was enabled. For example, with only the subject
        /// filter on and filter text "invoice", a subject "Re: INVOICE 42" returns true and a null
        /// subject returns false.
        /// </summary>
        public bool FunToCheckFilterMailItemOutlook(RDOMail m) //---------FOR MAIL ITEM
        {
            // Cleared on every call so a caller reading m_ErrorCode afterwards sees only this
            // item's outcome; the outer catch sets it to true when an exception message mentions
            // memory.
            m_ErrorCode = false;
            // Incremented before any filter runs, so it rises for every call, including items that
            // fail a filter or throw.
            ICheck++;
            // Stays false unless some enabled criterion passes, which is why an item checked with
            // every flag off is rejected rather than accepted.
            bool boolSetVal = false;
            try
            {
                // A same-type cast, so RDOMailProperty is just another reference to m. Property
                // reads below go through the Redemption object, and anything they throw outside
                // the recipient loop lands in the outer catch.
                RDOMail RDOMailProperty = (RDOMail)m;
                if (ClassForValueStore.boolviewFilterFrom) //------------initial mtd for FROM
                {
                    string strSenderName = "";
                    if (RDOMailProperty.SenderName != null)
                    {
                        strSenderName = RDOMailProperty.SenderName;
                    }
                    string strSenderEmailAddress = "";

                    // When a Sender address entry exists, SenderEmailAddress is used if non-null
                    // and Sender.SMTPAddress otherwise, and both entry-type branches resolve it
                    // the same way. Without a Sender entry, the raw SenderEmailAddress or an empty
                    // string is used.
                    if (RDOMailProperty.Sender != null)
                    {
                        if ((RDOMailProperty.Sender.AddressEntryUserType == rdoAddressEntryUserType.olExchangeUserAddressEntry) || (RDOMailProperty.Sender.AddressEntryUserType == rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry))
                        {
                            strSenderEmailAddress = RDOMailProperty.SenderEmailAddress == null ? RDOMailProperty.Sender.SMTPAddress : RDOMailProperty.SenderEmailAddress;
                        }
                        else
                        {
                            strSenderEmailAddress = RDOMailProperty.SenderEmailAddress == null ? RDOMailProperty.Sender.SMTPAddress : RDOMailProperty.SenderEmailAddress;
                        }
                    }
                    else
                    {
                        strSenderEmailAddress = RDOMailProperty.SenderEmailAddress == null ? "" : RDOMailProperty.SenderEmailAddress;
                    }
                    // Normalizes both strings so the IndexOf calls below never run on null, since
                    // SMTPAddress can supply a null value here.
                    strSenderName = strSenderName == null ? "" : strSenderName;
                    strSenderEmailAddress = strSenderEmailAddress == null ? "" : strSenderEmailAddress;
                    if (strSenderEmailAddress != null)
                    {
                        // Either field is enough; the name alone can carry the match even when the
                        // address holds no trace of the filter text.
                        if (strSenderEmailAddress.IndexOf(ClassForValueStore.strviewFilterFrom, 0, StringComparison.OrdinalIgnoreCase) != -1 || strSenderName.IndexOf(ClassForValueStore.strviewFilterFrom, 0, StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                    else { return false; }
                }
                // Recipient filters: To, CC and BCC are handled in one pass over Recipients. Each
                // enabled kind needs at least one recipient of the matching Type whose address or
                // name contains that kind's filter text. A kind whose recipients never match, or
                // which has no recipients at all, rejects the item after the loop.
                if (ClassForValueStore.boolviewFilterTo || ClassForValueStore.boolviewFilterCC || ClassForValueStore.boolviewFilterBCC)
                {
                    // One flag per recipient kind, set once any recipient of that kind matches and
                    // never reset. This gives any-recipient matching within a kind and all-kinds
                    // matching across the enabled kinds.
                    bool boolToMatched = false, boolCCMatched = false, boolBCCMatched = false;
                    // Every recipient is visited even after all enabled kinds have matched; the
                    // loop has no early exit on success, only early returns on failure paths.
                    foreach (RDORecipient rc in RDOMailProperty.Recipients)
                    {
                        string strRecipientName = "";
                        if (rc.Name != null)
                        {
                            strRecipientName = rc.Name;
                        }
                        string strRecipientEmailAddress = "";
                        // The try wraps a single recipient, so a failure while reading one address
                        // entry drops into the catch below and retries with rc.Address instead of
                        // abandoning the whole item.
                        try
                        {
                            if (rc.AddressEntry != null)
                            {
                                // Exchange user entries, local or remote, are matched on
                                // AddressEntry.Address. The continue at the end of this block
                                // skips the plain rc.Address path, so each such recipient is
                                // tested once.
                                if ((rc.AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olExchangeUserAddressEntry) || (rc.AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry))
                                {
                                    // A null Address on an Exchange entry skips all tests for this
                                    // recipient; the continue below still runs, so there is no
                                    // fallback to rc.Address.
                                    string strDecide = rc.AddressEntry.Address;
                                    if (strDecide != null)
                                    {
                                        string strDecide1 = strDecide;
                                        if (strDecide1 != null)
                                        {
                                            if (rc.Type == 1)
                                            {
                                                if (ClassForValueStore.boolviewFilterTo)
                                                {
                                                    strRecipientEmailAddress = strDecide1;
                                                    strRecipientName = strRecipientName == null ? "" : strRecipientName;
                                                    strRecipientEmailAddress = strRecipientEmailAddress == null ? "" : strRecipientEmailAddress;
                                                    if (strRecipientEmailAddress != null)
                                                    {
                                                        // Address or display name may carry the match, each
                                                        // compared ignoring case.
                                                        if (strRecipientEmailAddress.IndexOf(ClassForValueStore.strviewFilterTo, 0, StringComparison.OrdinalIgnoreCase) != -1 || strRecipientName.IndexOf(ClassForValueStore.strviewFilterTo, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                        {
                                                            boolToMatched = true;
                                                        }
                                                    }
                                                    else { return false; }
                                                }
                                            }
                                            else if (rc.Type == 2)
                                            {
                                                if (ClassForValueStore.boolviewFilterCC)
                                                {
                                                    strRecipientEmailAddress = strDecide1;
                                                    strRecipientName = strRecipientName == null ? "" : strRecipientName;
                                                    strRecipientEmailAddress = strRecipientEmailAddress == null ? "" : strRecipientEmailAddress;
                                                    if (strRecipientEmailAddress != null)
                                                    {
                                                        if (strRecipientEmailAddress.IndexOf(ClassForValueStore.strviewFilterCC, 0, StringComparison.OrdinalIgnoreCase) != -1 || strRecipientName.IndexOf(ClassForValueStore.strviewFilterCC, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                        {
                                                            boolCCMatched = true;
                                                        }
                                                    }
                                                    else { return false; }
                                                }
                                            }
                                            else if (rc.Type == 3)
                                            {
                                                if (ClassForValueStore.boolviewFilterBCC)
                                                {
                                                    strRecipientEmailAddress = strDecide1;
                                                    strRecipientEmailAddress = strRecipientEmailAddress == null ? "" : strRecipientEmailAddress;
                                                    strRecipientName = strRecipientName == null ? "" : strRecipientName;
                                                    if (strRecipientEmailAddress != null)
                                                    {
                                                        if (strRecipientEmailAddress.IndexOf(ClassForValueStore.strviewFilterBCC, 0, StringComparison.OrdinalIgnoreCase) != -1 || strRecipientName.IndexOf(ClassForValueStore.strviewFilterBCC, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                        {
                                                            boolBCCMatched = true;
                                                        }
                                                    }
                                                    else { return false; }
                                                }
                                            }
                                        }
                                    }
                                    // Reached for every Exchange entry, matched or not, so such
                                    // recipients never fall through to the rc.Address tests below.
                                    continue;
                                }
                            }
                            // Recipients that are not Exchange users, or have no AddressEntry, are
                            // tested on the recipient's own Address. A null Address leaves this
                            // recipient untested, and the loop moves on.
                            if (rc.Address != null)
                            {
                                if (rc.Type == 1)
                                {
                                    if (ClassForValueStore.boolviewFilterTo)
                                    {
                                        strRecipientEmailAddress = rc.Address;
                                        strRecipientEmailAddress = strRecipientEmailAddress == null ? "" : strRecipientEmailAddress;
                                        strRecipientName = strRecipientName == null ? "" : strRecipientName;
                                        if (strRecipientEmailAddress != null)
                                        {
                                            if (strRecipientEmailAddress.IndexOf(ClassForValueStore.strviewFilterTo, 0, StringComparison.OrdinalIgnoreCase) != -1 || strRecipientName.IndexOf(ClassForValueStore.strviewFilterTo, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                            {
                                                boolToMatched = true;
                                            }
                                        }
                                        else { return false; }
                                    }
                                }
                                else if (rc.Type == 2)
                                {
                                    if (ClassForValueStore.boolviewFilterCC)
                                    {
                                        strRecipientEmailAddress = rc.Address;
                                        strRecipientEmailAddress = strRecipientEmailAddress == null ? "" : strRecipientEmailAddress;
                                        strRecipientName = strRecipientName == null ? "" : strRecipientName;
                                        if (strRecipientEmailAddress != null)
                                        {
                                            if (strRecipientEmailAddress.IndexOf(ClassForValueStore.strviewFilterCC, 0, StringComparison.OrdinalIgnoreCase) != -1 || strRecipientName.IndexOf(ClassForValueStore.strviewFilterCC, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                            {
                                                boolCCMatched = true;
                                            }
                                        }
                                        else { return false; }
                                    }
                                }
                                else if (rc.Type == 3)
                                {
                                    if (ClassForValueStore.boolviewFilterBCC)
                                    {
                                        strRecipientEmailAddress = rc.Address;
                                        strRecipientEmailAddress = strRecipientEmailAddress == null ? "" : strRecipientEmailAddress;
                                        strRecipientName = strRecipientName == null ? "" : strRecipientName;
                                        if (strRecipientEmailAddress != null)
                                        {
                                            if (strRecipientEmailAddress.IndexOf(ClassForValueStore.strviewFilterBCC, 0, StringComparison.OrdinalIgnoreCase) != -1 || strRecipientName.IndexOf(ClassForValueStore.strviewFilterBCC, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                            {
                                                boolBCCMatched = true;
                                            }
                                        }
                                        else { return false; }
                                    }
                                }
                            }
                        }
                        catch (Exception bip)
                        {
                            try
                            {
                                // The first failure is only logged, with timestamp, message, stack
                                // trace and a separator line. WriteLog sits in its own try so a
                                // logging error cannot stop the retry below.
                                WriteLog(DateTime.Now.ToString() + "___" + bip.Message + "\n" + bip.StackTrace + "\n______________________________________\n\n\n");
                            }
                            catch (Exception) { ; }
                            // Retry for the recipient that threw: the same To/CC/BCC tests run on
                            // rc.Address alone, without touching AddressEntry again. A failure
                            // here ends the whole check with false.
                            try
                            {
                                // Compared with the empty string rather than null. A null Address
                                // enters this block and is replaced by "" before any IndexOf runs.
                                if (rc.Address != "")
                                {
                                    if (rc.Type == 1)
                                    {
                                        if (ClassForValueStore.boolviewFilterTo)
                                        {
                                            strRecipientEmailAddress = rc.Address;
                                            strRecipientEmailAddress = strRecipientEmailAddress == null ? "" : strRecipientEmailAddress;
                                            strRecipientName = strRecipientName == null ? "" : strRecipientName;
                                            if (strRecipientEmailAddress != null)
                                            {
                                                if (strRecipientEmailAddress.IndexOf(ClassForValueStore.strviewFilterTo, 0, StringComparison.OrdinalIgnoreCase) != -1 || strRecipientName.IndexOf(ClassForValueStore.strviewFilterTo, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                {
                                                    boolToMatched = true;
                                                }
                                            }
                                            else { return false; }
                                        }
                                    }
                                    else if (rc.Type == 2)
                                    {
                                        if (ClassForValueStore.boolviewFilterCC)
                                        {
                                            strRecipientEmailAddress = rc.Address;
                                            strRecipientEmailAddress = strRecipientEmailAddress == null ? "" : strRecipientEmailAddress;
                                            strRecipientName = strRecipientName == null ? "" : strRecipientName;
                                            if (strRecipientEmailAddress != null)
                                            {
                                                if (strRecipientEmailAddress.IndexOf(ClassForValueStore.strviewFilterCC, 0, StringComparison.OrdinalIgnoreCase) != -1 || strRecipientName.IndexOf(ClassForValueStore.strviewFilterCC, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                {
                                                    boolCCMatched = true;
                                                }
                                            }
                                            else { return false; }
                                        }
                                    }
                                    else if (rc.Type == 3)
                                    {
                                        if (ClassForValueStore.boolviewFilterBCC)
                                        {
                                            strRecipientEmailAddress = rc.Address;
                                            strRecipientEmailAddress = strRecipientEmailAddress == null ? "" : strRecipientEmailAddress;
                                            strRecipientName = strRecipientName == null ? "" : strRecipientName;
                                            if (strRecipientEmailAddress != null)
                                            {
                                                if (strRecipientEmailAddress.IndexOf(ClassForValueStore.strviewFilterBCC, 0, StringComparison.OrdinalIgnoreCase) != -1 || strRecipientName.IndexOf(ClassForValueStore.strviewFilterBCC, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                                {
                                                    boolBCCMatched = true;
                                                }
                                            }
                                            else { return false; }
                                        }
                                    }
                                }
                            }
                            catch (Exception bipe)
                            {
                                // Second failure for the same recipient: it is logged and shown in
                                // a top-most error box, and the item is rejected directly, without
                                // reaching the outer catch.
                                try
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + bipe.Message + "\n" + bipe.StackTrace + "\n______________________________________\n\n\n");
                                    TopMostMessageBox.Show(bipe.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                                catch (Exception) { ; }
                                return false;
                            }
                        }
                    } //loop
                    // Post-loop verdict: each enabled recipient kind must have matched at least
                    // once. Example: To and CC both on, a To recipient matched and no CC recipient
                    // matched, so boolCCMatched stays false and the item is rejected.
                    if ((ClassForValueStore.boolviewFilterTo && !boolToMatched) || (ClassForValueStore.boolviewFilterCC && !boolCCMatched) || (ClassForValueStore.boolviewFilterBCC && !boolBCCMatched))
                    {
                        return false;
                    }
                    // Reached only when all enabled kinds matched, so the whole recipient block
                    // counts as one passed criterion.
                    boolSetVal = true;
                }
                // Subject filter: a null subject always fails; otherwise strviewFilterSubject must
                // appear somewhere in it, ignoring case.
                if (ClassForValueStore.boolviewFilterSubject)
                {
                    if (RDOMailProperty.Subject != null)
                    {
                        // Example: filter "report" matches "Q3 REPORT draft" but not "Reports"
                        // missing? No: "Reports" contains "report", so partial words also match.
                        if (RDOMailProperty.Subject.IndexOf(ClassForValueStore.strviewFilterSubject, 0, StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                    else { return false; }
                }
                // The body filter works like the subject filter on the plain-text Body. A null
                // body fails, and an exception while reading the body goes to the outer catch.
                if (ClassForValueStore.boolviewFilterBody)
                {
                    if (RDOMailProperty.Body != null)
                    {
                        if (RDOMailProperty.Body.IndexOf(ClassForValueStore.strviewFilterBody, 0, StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                    else { return false; }
                }
                // Read-state filter: boolviewFilterUnread picks the required state. When true,
                // only unread items pass; when false, only read items pass.
                if (ClassForValueStore.boolviewFilterReadUnread)
                {
                    if (ClassForValueStore.boolviewFilterUnread)
                    {
                        if (RDOMailProperty.UnRead)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                    else
                    {
                        if (!RDOMailProperty.UnRead)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                }
                // Attachment filter: boolviewFilterHasAttachment true requires at least one
                // attachment, and false requires none.
                if (ClassForValueStore.boolviewFilterAttachment)
                {
                    if (ClassForValueStore.boolviewFilterHasAttachment)
                    {
                        if (RDOMailProperty.Attachments.Count > 0)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                    else
                    {
                        if (RDOMailProperty.Attachments.Count <= 0)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                }
                // Creation-date filter with inclusive bounds, each compare written as
                // greater-or-equal or less-or-equal. With From 1 March 00:00 and To 31 March
                // 00:00, an item created exactly at 31 March 00:00 passes, but one created at 31
                // March 09:00 fails because the time part counts.
                if (ClassForValueStore.boolviewFilterDate)
                {
                    if (ClassForValueStore.boolviewFilterDateTo && ClassForValueStore.boolviewFilterDateFrom)
                    {
                        // CompareTo greater than zero or equal to zero means the creation time is
                        // at or after dtViewFilterFrom.
                        if (RDOMailProperty.CreationTime.CompareTo(ClassForValueStore.dtViewFilterFrom) > 0 || RDOMailProperty.CreationTime.CompareTo(ClassForValueStore.dtViewFilterFrom) == 0)
                        {
                            if (RDOMailProperty.CreationTime.CompareTo(ClassForValueStore.dtViewFilterTo) < 0 || RDOMailProperty.CreationTime.CompareTo(ClassForValueStore.dtViewFilterTo) == 0)
                            {
                                boolSetVal = true;
                            }
                            else { return false; }
                        }
                        else { return false; }
                    }
                    else if (ClassForValueStore.boolviewFilterDateTo)
                    {
                        // Only the upper bound applies here: creation time at or before
                        // dtViewFilterTo.
                        if (RDOMailProperty.CreationTime.CompareTo(ClassForValueStore.dtViewFilterTo) < 0 || RDOMailProperty.CreationTime.CompareTo(ClassForValueStore.dtViewFilterTo) == 0)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                    else
                    {
                        // Reached whenever the To bound is off, so only the From bound is applied,
                        // whatever boolviewFilterDateFrom holds.
                        if (RDOMailProperty.CreationTime.CompareTo(ClassForValueStore.dtViewFilterFrom) > 0 || RDOMailProperty.CreationTime.CompareTo(ClassForValueStore.dtViewFilterFrom) == 0)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                }
            }
            catch (Exception bipm)
            {
                // Exceptions whose message contains "MEMORY" in any letter case are handled apart
                // from the rest. They set m_ErrorCode and return false silently, with no log entry
                // or message box, so the caller can tell them apart through m_ErrorCode.
                if (bipm.Message.ToUpper().Contains("MEMORY")) { m_ErrorCode = true; return false; }
                // Other exceptions are logged and shown in a top-most message box. Both calls are
                // wrapped so a failure in them cannot escape, and the item is rejected.
                try
                {
                    WriteLog(DateTime.Now.ToString() + "___" + bipm.Message + "\n" + bipm.StackTrace + "\n______________________________________\n\n\n");
                    TopMostMessageBox.Show(bipm.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception) { ; }
                return false;
            }
            // True only if at least one enabled criterion passed and none failed.
            return boolSetVal;
        }
        /// <summary>
        /// Contact version of the check, reusing the filter slots with contact fields. From tests
        /// FullName, To tests the home, business and other postal addresses, CC tests the three
        /// e-mail addresses, and BCC tests thirteen telephone numbers. There is no read-state test,
        /// and ICheck is not incremented.
        /// </summary>
        public bool FunToCheckFilterContactItemOutlook(RDOContactItem m)//FOR CONTACT ITEM
        {
            // Same reset as in the mail check, so m_ErrorCode reflects only this contact.
            m_ErrorCode = false;
            bool boolSetVal = false;
            try
            {
                RDOContactItem RDOMailContactProperty = (RDOContactItem)m;
                // FullName must be non-empty and contain strviewFilterFrom, ignoring case. A
                // contact without a full name fails whenever this filter is on.
                if (ClassForValueStore.boolviewFilterFrom) //------------initial mtd for FROM
                {
                    string strSenderName = "";
                    if (RDOMailContactProperty.FullName != null)
                    {
                        strSenderName = RDOMailContactProperty.FullName;
                    }
                    if (strSenderName != "")
                    {
                        if (strSenderName.IndexOf(ClassForValueStore.strviewFilterFrom, 0, StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                    else { return false; }
                }
                // Passes when any of the three postal addresses contains strviewFilterTo. Example:
                // filter "oslo", home address empty, business address "Storgata 1, Oslo"; the
                // business address matches. If all three are empty, the contact fails without
                // searching.
                if (ClassForValueStore.boolviewFilterTo)
                {
                    string strHomeAddress = "";
                    if (RDOMailContactProperty.HomeAddress != null)
                    {
                        strHomeAddress = RDOMailContactProperty.HomeAddress;
                    }
                    string strBusinessAddress = "";
                    if (RDOMailContactProperty.BusinessAddress != null)
                    {
                        strBusinessAddress = RDOMailContactProperty.BusinessAddress;
                    }
                    string strOtherAddress = "";
                    if (RDOMailContactProperty.OtherAddress != null)
                    {
                        strOtherAddress = RDOMailContactProperty.OtherAddress;
                    }
                    strBusinessAddress = strBusinessAddress == null ? "" : strBusinessAddress;
                    strOtherAddress = strOtherAddress == null ? "" : strOtherAddress;
                    strHomeAddress = strHomeAddress == null ? "" : strHomeAddress;
                    // The all-empty guard applies to the three addresses together; one non-empty
                    // address is enough to reach the search.
                    if (strHomeAddress != "" || strBusinessAddress != "" || strOtherAddress != "")
                    {
                        if (strHomeAddress.IndexOf(ClassForValueStore.strviewFilterTo, 0, StringComparison.OrdinalIgnoreCase) != -1 || strBusinessAddress.IndexOf(ClassForValueStore.strviewFilterTo, 0, StringComparison.OrdinalIgnoreCase) != -1 || strOtherAddress.IndexOf(ClassForValueStore.strviewFilterTo, 0, StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                    else { return false; }
                }
                // Same rule for Email1 to Email3 against strviewFilterCC: one matching address is
                // enough, and all three empty fails.
                if (ClassForValueStore.boolviewFilterCC)
                {
                    string strEmail1Address = "";
                    if (RDOMailContactProperty.Email1Address != null)
                    {
                        strEmail1Address = RDOMailContactProperty.Email1Address;
                    }
                    string strEmail2Address = "";
                    if (RDOMailContactProperty.Email2Address != null)
                    {
                        strEmail2Address = RDOMailContactProperty.Email2Address;
                    }
                    string strEmail3Address = "";
                    if (RDOMailContactProperty.Email3Address != null)
                    {
                        strEmail3Address = RDOMailContactProperty.Email3Address;
                    }
                    strEmail2Address = strEmail2Address == null ? "" : strEmail2Address;
                    strEmail3Address = strEmail3Address == null ? "" : strEmail3Address;
                    strEmail1Address = strEmail1Address == null ? "" : strEmail1Address;
                    if (strEmail1Address != "" || strEmail2Address != "" || strEmail3Address != "")
                    {
                        if (strEmail1Address.IndexOf(ClassForValueStore.strviewFilterCC, 0, StringComparison.OrdinalIgnoreCase) != -1 || strEmail2Address.IndexOf(ClassForValueStore.strviewFilterCC, 0, StringComparison.OrdinalIgnoreCase) != -1 || strEmail3Address.IndexOf(ClassForValueStore.strviewFilterCC, 0, StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                    else { return false; }
                }
                // Telephone filter: strviewFilterBCC must occur in at least one of the thirteen
                // numbers. Unlike the address and e-mail filters there is no separate all-empty
                // guard; the thirteen searches alone decide.
                if (ClassForValueStore.boolviewFilterBCC)
                {

                    string strPrimaryTelephoneNumber1 = "";
                    if (RDOMailContactProperty.PrimaryTelephoneNumber != null)
                    {
                        strPrimaryTelephoneNumber1 = RDOMailContactProperty.PrimaryTelephoneNumber;
                    }
                    string strMobileTelephoneNumber2 = "";
                    if (RDOMailContactProperty.MobileTelephoneNumber != null)
                    {
                        strMobileTelephoneNumber2 = RDOMailContactProperty.MobileTelephoneNumber;
                    }
                    string strBusinessTelephoneNumber3 = "";
                    if (RDOMailContactProperty.BusinessTelephoneNumber != null)
                    {
                        strBusinessTelephoneNumber3 = RDOMailContactProperty.BusinessTelephoneNumber;
                    }
                    string strHomeTelephoneNumber4 = "";
                    if (RDOMailContactProperty.HomeTelephoneNumber != null)
                    {
                        strHomeTelephoneNumber4 = RDOMailContactProperty.HomeTelephoneNumber;
                    }
                    string strHome2TelephoneNumber5 = "";
                    if (RDOMailContactProperty.Home2TelephoneNumber != null)
                    {
                        strHome2TelephoneNumber5 = RDOMailContactProperty.Home2TelephoneNumber;
                    }
                    string strCarTelephoneNumber6 = "";
                    if (RDOMailContactProperty.CarTelephoneNumber != null)
                    {
                        strCarTelephoneNumber6 = RDOMailContactProperty.CarTelephoneNumber;
                    }
                    string strCompanyMainTelephoneNumber7 = "";
                    if (RDOMailContactProperty.CompanyMainTelephoneNumber != null)
                    {
                        strCompanyMainTelephoneNumber7 = RDOMailContactProperty.CompanyMainTelephoneNumber;
                    }
                    string strCallbackTelephoneNumber8 = "";
                    if (RDOMailContactProperty.CallbackTelephoneNumber != null)
                    {
                        strCallbackTelephoneNumber8 = RDOMailContactProperty.CallbackTelephoneNumber;
                    }
                    string strAssistantTelephoneNumber9 = "";
                    if (RDOMailContactProperty.AssistantTelephoneNumber != null)
                    {
                        strAssistantTelephoneNumber9 = RDOMailContactProperty.AssistantTelephoneNumber;
                    }
                    string strBusiness2TelephoneNumber10 = "";
                    if (RDOMailContactProperty.Business2TelephoneNumber != null)
                    {
                        strBusiness2TelephoneNumber10 = RDOMailContactProperty.Business2TelephoneNumber;
                    }
                    string strRadioTelephoneNumber11 = "";
                    if (RDOMailContactProperty.RadioTelephoneNumber != null)
                    {
                        strRadioTelephoneNumber11 = RDOMailContactProperty.RadioTelephoneNumber;
                    }
                    string strOtherTelephoneNumber12 = "";
                    if (RDOMailContactProperty.OtherTelephoneNumber != null)
                    {
                        strOtherTelephoneNumber12 = RDOMailContactProperty.OtherTelephoneNumber;
                    }
                    string strTTYTDDTelephoneNumber13 = "";
                    if (RDOMailContactProperty.TTYTDDTelephoneNumber != null)
                    {
                        strTTYTDDTelephoneNumber13 = RDOMailContactProperty.TTYTDDTelephoneNumber;
                    }
                    // All thirteen values are normalized to "" so the combined test below never
                    // calls IndexOf on null.
                    strMobileTelephoneNumber2 = strMobileTelephoneNumber2 == null ? "" : strMobileTelephoneNumber2;
                    strTTYTDDTelephoneNumber13 = strTTYTDDTelephoneNumber13 == null ? "" : strTTYTDDTelephoneNumber13;
                    strOtherTelephoneNumber12 = strOtherTelephoneNumber12 == null ? "" : strOtherTelephoneNumber12;
                    strHomeTelephoneNumber4 = strHomeTelephoneNumber4 == null ? "" : strHomeTelephoneNumber4;
                    strHome2TelephoneNumber5 = strHome2TelephoneNumber5 == null ? "" : strHome2TelephoneNumber5;
                    strCarTelephoneNumber6 = strCarTelephoneNumber6 == null ? "" : strCarTelephoneNumber6;
                    strCompanyMainTelephoneNumber7 = strCompanyMainTelephoneNumber7 == null ? "" : strCompanyMainTelephoneNumber7;
                    strCallbackTelephoneNumber8 = strCallbackTelephoneNumber8 == null ? "" : strCallbackTelephoneNumber8;
                    strAssistantTelephoneNumber9 = strAssistantTelephoneNumber9 == null ? "" : strAssistantTelephoneNumber9;
                    strBusiness2TelephoneNumber10 = strBusiness2TelephoneNumber10 == null ? "" : strBusiness2TelephoneNumber10;
                    strRadioTelephoneNumber11 = strRadioTelephoneNumber11 == null ? "" : strRadioTelephoneNumber11;
                    strBusinessTelephoneNumber3 = strBusinessTelephoneNumber3 == null ? "" : strBusinessTelephoneNumber3;
                    strPrimaryTelephoneNumber1 = strPrimaryTelephoneNumber1 == null ? "" : strPrimaryTelephoneNumber1;
                    // Numbers are compared as plain text, so formatting matters. Filter "555-01"
                    // matches "+47 555-0199" but filter "55501" does not.
                    if (strPrimaryTelephoneNumber1.IndexOf(ClassForValueStore.strviewFilterBCC, 0, StringComparison.OrdinalIgnoreCase) != -1 || strMobileTelephoneNumber2.IndexOf(ClassForValueStore.strviewFilterBCC, 0, StringComparison.OrdinalIgnoreCase) != -1 || strBusinessTelephoneNumber3.IndexOf(ClassForValueStore.strviewFilterBCC, 0, StringComparison.OrdinalIgnoreCase) != -1 || strHome2TelephoneNumber5.IndexOf(ClassForValueStore.strviewFilterBCC, 0, StringComparison.OrdinalIgnoreCase) != -1 || strCarTelephoneNumber6.IndexOf(ClassForValueStore.strviewFilterBCC, 0, StringComparison.OrdinalIgnoreCase) != -1 || strCompanyMainTelephoneNumber7.IndexOf(ClassForValueStore.strviewFilterBCC, 0, StringComparison.OrdinalIgnoreCase) != -1 || strCallbackTelephoneNumber8.IndexOf(ClassForValueStore.strviewFilterBCC, 0, StringComparison.OrdinalIgnoreCase) != -1 || strAssistantTelephoneNumber9.IndexOf(ClassForValueStore.strviewFilterBCC, 0, StringComparison.OrdinalIgnoreCase) != -1 || strBusiness2TelephoneNumber10.IndexOf(ClassForValueStore.strviewFilterBCC, 0, StringComparison.OrdinalIgnoreCase) != -1 || strRadioTelephoneNumber11.IndexOf(ClassForValueStore.strviewFilterBCC, 0, StringComparison.OrdinalIgnoreCase) != -1 || strOtherTelephoneNumber12.IndexOf(ClassForValueStore.strviewFilterBCC, 0, StringComparison.OrdinalIgnoreCase) != -1 || strTTYTDDTelephoneNumber13.IndexOf(ClassForValueStore.strviewFilterBCC, 0, StringComparison.OrdinalIgnoreCase) != -1 || strHomeTelephoneNumber4.IndexOf(ClassForValueStore.strviewFilterBCC, 0, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        boolSetVal = true;
                    }
                    else { return false; }
                }
                // Subject rule as for mail: a null subject fails, and otherwise a case-insensitive
                // substring must appear.
                if (ClassForValueStore.boolviewFilterSubject)
                {
                    if (RDOMailContactProperty.Subject != null)
                    {
                        if (RDOMailContactProperty.Subject.IndexOf(ClassForValueStore.strviewFilterSubject, 0, StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                    else { return false; }
                }
                // Unlike the mail check, a null contact Body is not rejected outright. It becomes
                // empty text and is then searched like any other body.
                if (ClassForValueStore.boolviewFilterBody)
                {
                    string stbody = "";
                    if (RDOMailContactProperty.Body != null)
                    {
                        stbody = RDOMailContactProperty.Body;
                    }
                    stbody = stbody == null ? "" : stbody;
                    if (stbody.IndexOf(ClassForValueStore.strviewFilterBody, 0, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        boolSetVal = true;
                    }
                    else { return false; }
                }
                // Attachment rule as in the mail check: the has-attachment flag decides whether
                // one or more attachments, or none, are required.
                if (ClassForValueStore.boolviewFilterAttachment)
                {
                    if (ClassForValueStore.boolviewFilterHasAttachment)
                    {
                        if (RDOMailContactProperty.Attachments.Count > 0)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                    else
                    {
                        if (RDOMailContactProperty.Attachments.Count <= 0)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                }
                // Creation-date bounds are inclusive, as for mail. With only the From bound in
                // effect, a contact created exactly at dtViewFilterFrom passes.
                if (ClassForValueStore.boolviewFilterDate)
                {
                    if (ClassForValueStore.boolviewFilterDateTo && ClassForValueStore.boolviewFilterDateFrom)
                    {
                        if (RDOMailContactProperty.CreationTime.CompareTo(ClassForValueStore.dtViewFilterFrom) > 0 || RDOMailContactProperty.CreationTime.CompareTo(ClassForValueStore.dtViewFilterFrom) == 0)
                        {
                            if (RDOMailContactProperty.CreationTime.CompareTo(ClassForValueStore.dtViewFilterTo) < 0 || RDOMailContactProperty.CreationTime.CompareTo(ClassForValueStore.dtViewFilterTo) == 0)
                            {
                                boolSetVal = true;
                            }
                            else { return false; }
                        }
                        else { return false; }
                    }
                    else if (ClassForValueStore.boolviewFilterDateTo)
                    {
                        if (RDOMailContactProperty.CreationTime.CompareTo(ClassForValueStore.dtViewFilterTo) < 0 || RDOMailContactProperty.CreationTime.CompareTo(ClassForValueStore.dtViewFilterTo) == 0)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                    else
                    {
                        if (RDOMailContactProperty.CreationTime.CompareTo(ClassForValueStore.dtViewFilterFrom) > 0 || RDOMailContactProperty.CreationTime.CompareTo(ClassForValueStore.dtViewFilterFrom) == 0)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                }
            }
            catch (Exception bipm)
            {
                // Same memory-message handling as the mail check: it sets m_ErrorCode and returns
                // false without a log entry or message box.
                if (bipm.Message.ToUpper().Contains("MEMORY")) { m_ErrorCode = true; return false; }
                try
                {
                    WriteLog(DateTime.Now.ToString() + "___" + bipm.Message + "\n" + bipm.StackTrace + "\n______________________________________\n\n\n");
                    TopMostMessageBox.Show(bipm.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception) { ; }
                return false;
            }
            // True only when some enabled criterion passed and none failed.
            return boolSetVal;

        }
        /// <summary>
        /// Calendar version of the check. From tests the Organizer string, and the read-state slot
        /// tests whether the appointment has recipients. There are three date windows: creation
        /// (inclusive), and start and end (both exclusive). Recurrence has its own flag pair, and
        /// there are no To/CC/BCC tests here.
        /// </summary>
        public bool FunToCheckFilterCalendarItemOutlook(RDOAppointmentItem m)//FOR CALENDAR ITEM
        {
            m_ErrorCode = false;
            bool boolSetVal = false;
            try
            {
                RDOAppointmentItem RDOMailCalendarProperty = (RDOAppointmentItem)m;
                // Organizer must contain strviewFilterFrom, ignoring case. A null organizer
                // becomes "" and is searched like any other value rather than rejected first.
                if (ClassForValueStore.boolviewFilterFrom) //------------initial mtd for FROM
                {
                    string strSenderName = "";
                    if (RDOMailCalendarProperty.Organizer != null)
                    {
                        strSenderName = RDOMailCalendarProperty.Organizer;
                    }
                    strSenderName = strSenderName == null ? "" : strSenderName;
                    if (strSenderName.IndexOf(ClassForValueStore.strviewFilterFrom, 0, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        boolSetVal = true;
                    }
                    else { return false; }
                }
                // Subject rule as for mail: a null subject fails.
                if (ClassForValueStore.boolviewFilterSubject)
                {
                    if (RDOMailCalendarProperty.Subject != null)
                    {
                        if (RDOMailCalendarProperty.Subject.IndexOf(ClassForValueStore.strviewFilterSubject, 0, StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                    else { return false; }
                }
                // Body rule as for mail: a null body fails rather than being treated as empty.
                if (ClassForValueStore.boolviewFilterBody)
                {
                    if (RDOMailCalendarProperty.Body != null)
                    {
                        if (RDOMailCalendarProperty.Body.IndexOf(ClassForValueStore.strviewFilterBody, 0, StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                    else { return false; }
                }
                // The read-state flags are applied to the recipient count. boolviewFilterUnread
                // true requires one or more recipients, and false requires none. Example: an
                // appointment with two attendees passes when the flag is true and fails when it is
                // false.
                if (ClassForValueStore.boolviewFilterReadUnread)
                {
                    if (ClassForValueStore.boolviewFilterUnread)
                    {
                        if (RDOMailCalendarProperty.Recipients.Count > 0)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                    else
                    {
                        if (RDOMailCalendarProperty.Recipients.Count <= 0)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                }
                // Recurrence filter: boolviewFilterRecursive true keeps only recurring
                // appointments, and false keeps only non-recurring ones.
                if (ClassForValueStore.boolviewFilterReccurence)
                {
                    if (ClassForValueStore.boolviewFilterRecursive)
                    {
                        if (RDOMailCalendarProperty.IsRecurring)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                    else
                    {
                        if (!RDOMailCalendarProperty.IsRecurring)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                }
                // Attachment rule as in the mail check.
                if (ClassForValueStore.boolviewFilterAttachment)
                {
                    if (ClassForValueStore.boolviewFilterHasAttachment)
                    {
                        if (RDOMailCalendarProperty.Attachments.Count > 0)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                    else
                    {
                        if (RDOMailCalendarProperty.Attachments.Count <= 0)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                }
                // Creation-date window, inclusive at both ends as in the other checks.
                if (ClassForValueStore.boolviewFilterDate)
                {
                    if (ClassForValueStore.boolviewFilterDateTo && ClassForValueStore.boolviewFilterDateFrom)
                    {
                        if (RDOMailCalendarProperty.CreationTime.CompareTo(ClassForValueStore.dtViewFilterFrom) > 0 || RDOMailCalendarProperty.CreationTime.CompareTo(ClassForValueStore.dtViewFilterFrom) == 0)
                        {
                            if (RDOMailCalendarProperty.CreationTime.CompareTo(ClassForValueStore.dtViewFilterTo) < 0 || RDOMailCalendarProperty.CreationTime.CompareTo(ClassForValueStore.dtViewFilterTo) == 0)
                            {
                                boolSetVal = true;
                            }
                            else { return false; }
                        }
                        else { return false; }
                    }
                    else if (ClassForValueStore.boolviewFilterDateTo)
                    {
                        if (RDOMailCalendarProperty.CreationTime.CompareTo(ClassForValueStore.dtViewFilterTo) < 0 || RDOMailCalendarProperty.CreationTime.CompareTo(ClassForValueStore.dtViewFilterTo) == 0)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                    else
                    {
                        if (RDOMailCalendarProperty.CreationTime.CompareTo(ClassForValueStore.dtViewFilterFrom) > 0 || RDOMailCalendarProperty.CreationTime.CompareTo(ClassForValueStore.dtViewFilterFrom) == 0)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }

                }
                // The start-date window uses strict comparisons, so the bounds themselves are
                // excluded. Example: SDFrom 10:00 and SDTo 12:00; a start at 10:00 fails, 10:30
                // passes, and 12:00 fails.
                if (ClassForValueStore.boolviewFilterSDate)
                {
                    if (ClassForValueStore.boolviewFilterSDateTo && ClassForValueStore.boolviewFilterSDateFrom)
                    {
                        if (RDOMailCalendarProperty.Start > ClassForValueStore.dtViewFilterSDFrom && RDOMailCalendarProperty.Start < ClassForValueStore.dtViewFilterSDTo)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                    else if (ClassForValueStore.boolviewFilterSDateTo)
                    {
                        // With only the upper bound active, Start must be strictly before
                        // dtViewFilterSDTo.
                        if (RDOMailCalendarProperty.Start < ClassForValueStore.dtViewFilterSDTo)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                    else
                    {
                        // Reached whenever the SDate To flag is off, so only the lower bound
                        // applies: Start strictly after dtViewFilterSDFrom.
                        if (RDOMailCalendarProperty.Start > ClassForValueStore.dtViewFilterSDFrom)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                }
                // The end-date window follows the same exclusive rules against End. An appointment
                // ending exactly at dtViewFilterEDTo fails, as does one ending exactly at
                // dtViewFilterEDFrom.
                if (ClassForValueStore.boolviewFilterEDate)
                {
                    if (ClassForValueStore.boolviewFilterEDateTo && ClassForValueStore.boolviewFilterEDateFrom)
                    {
                        if (RDOMailCalendarProperty.End > ClassForValueStore.dtViewFilterEDFrom && RDOMailCalendarProperty.End < ClassForValueStore.dtViewFilterEDTo)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                    else if (ClassForValueStore.boolviewFilterEDateTo)
                    {
                        // Upper bound only: End strictly before dtViewFilterEDTo.
                        if (RDOMailCalendarProperty.End < ClassForValueStore.dtViewFilterEDTo)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                    else
                    {
                        // Lower bound only, applied whenever the EDate To flag is off: End
                        // strictly after dtViewFilterEDFrom.
                        if (RDOMailCalendarProperty.End > ClassForValueStore.dtViewFilterEDFrom)
                        {
                            boolSetVal = true;
                        }
                        else { return false; }
                    }
                }

            }
            catch (Exception bipm)
            {
                // Same memory-message handling as in the other two checks: it sets m_ErrorCode and
                // returns false silently.
                if (bipm.Message.ToUpper().Contains("MEMORY")) { m_ErrorCode = true; return false; }
                try
                {
                    WriteLog(DateTime.Now.ToString() + "___" + bipm.Message + "\n" + bipm.StackTrace + "\n______________________________________\n\n\n");
                    TopMostMessageBox.Show(bipm.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception) { ; }
                return false;
            }
            // True only when some enabled criterion passed and none failed; with every calendar
            // flag off, the appointment is rejected.
            return boolSetVal;
        }
    }
}
