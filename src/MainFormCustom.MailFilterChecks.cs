/*
 * Decides which mail items pass the user's view filter, whose settings all sit in static fields of
 * ClassForValueStore: an on/off flag per criterion plus its search text, mode or dates.
 * FunToCheckFilterMailItemAll tests an already loaded MapiMessage. FunToCheckFilterMailItemPST
 * first screens a PST MessageInfo by message class, then extracts the message and runs the same
 * tests. FunToFilterMailItemPST_ instead turns the settings into a store query via
 * FunToCheckFilterMailItemPST_, runs it on a folder and refills the grid. Errors are logged and
 * end in false or a partial query rather than escaping.
 */
using Aspose.Email.Storage.Pst;
using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Linq;
using Aspose.Email.Mapi;
using Aspose.Email.Tools.Search;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        /// <summary>
        /// Applies every enabled criterion in a fixed order (From, To, CC, BCC, subject, body, read
        /// state, attachments, date) and returns false at the first one that fails. The result is
        /// true only if at least one criterion was enabled and all of them passed; with every flag
        /// off, flagforAdd stays false and the item is rejected. Example: with From set to smith
        /// and Subject set to report, a message from J Smith titled Weekly Report passes both
        /// case-insensitive substring tests and returns true, while Weekly Notes returns false at
        /// the subject step.
        /// </summary>
        public bool FunToCheckFilterMailItemAll(MapiMessage item)
        {
            // Starts false and is set true by each criterion that passes; it never goes back to
            // false, because a failing criterion returns at once.
            bool flagforAdd = false;
            try
            {
                if (ClassForValueStore.boolviewFilterFrom == true)
                {
                    // Each sender string starts empty, so an absent source simply cannot match
                    // rather than causing a null reference.
                    string strsenderName = "";
                    string strsenderEmailAddress = "";
                    string strMailSentRepresentingEmailAddress = "";
                    string strMailSentRepresentingSMTPAddressType = "";
                    string strMailSentRepresentingSMTPAddress = "";
                    if (item.SenderName != null)
                        strsenderName = item.SenderName;
                    // GetValues returns null when there is no From header; otherwise only the
                    // first value is used. Double quotes are stripped from it, so a quoted display
                    // name such as "Smith, J" is searched as Smith, J.
                    string[] fromAdrress = item.Headers.GetValues("From");
                    if (fromAdrress != null)
                    {
                        strMailSentRepresentingSMTPAddressType = fromAdrress[0];
                        strMailSentRepresentingSMTPAddressType = strMailSentRepresentingSMTPAddressType.Replace("\"", "");
                    }
                    MapiProperty property3 = item.Properties[MapiPropertyTag.PR_SENDER_EMAIL_ADDRESS_W];
                    if(property3!=null)
                    {
                        // The _W tags hold UTF-16 text, so the raw bytes are decoded with
                        // Encoding.Unicode and any NUL characters, such as a terminator, are
                        // removed before matching.
                        strsenderEmailAddress = Encoding.Unicode.GetString(property3.Data, 0, property3.Data.Length).Replace("\0", "");
                    }
                    MapiProperty property4 = item.Properties[MapiPropertyTag.PR_SENT_REPRESENTING_EMAIL_ADDRESS_W];
                    if(property4!=null)
                    {
                        strMailSentRepresentingEmailAddress = Encoding.Unicode.GetString(property4.Data, 0, property4.Data.Length).Replace("\0", "");
                    }
                    MapiProperty property5 = item.Properties[MapiPropertyTag.PR_SENT_REPRESENTING_SMTP_ADDRESS_W];
                    if (property5 != null)
                    {
                        strMailSentRepresentingSMTPAddress = Encoding.Unicode.GetString(property5.Data, 0, property5.Data.Length).Replace("\0", "");
                    }
                    // The From filter passes if its text occurs, ignoring case, in any of the five
                    // sender strings. An empty filter text makes IndexOf return 0 and matches
                    // every item; a null filter text throws, and the catch turns that into false.
                    if (strsenderName.IndexOf(ClassForValueStore.strviewFilterFrom, 0, StringComparison.OrdinalIgnoreCase) != -1 || strsenderEmailAddress.IndexOf(ClassForValueStore.strviewFilterFrom, 0, StringComparison.OrdinalIgnoreCase) != -1 || strMailSentRepresentingEmailAddress.IndexOf(ClassForValueStore.strviewFilterFrom, 0, StringComparison.OrdinalIgnoreCase) != -1 || strMailSentRepresentingSMTPAddress.IndexOf(ClassForValueStore.strviewFilterFrom, 0, StringComparison.OrdinalIgnoreCase) != -1 || strMailSentRepresentingSMTPAddressType.IndexOf(ClassForValueStore.strviewFilterFrom, 0, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        flagforAdd = true;
                    }
                    else
                        return false;
                }
                if (ClassForValueStore.boolviewFilterTo == true)
                {
                    // A message with no recipients fails the To filter outright, and the same
                    // holds for the CC and BCC filters below.
                    if (item.Recipients.Count > 0)
                    {
                        bool adddressflag = false;
                        // Only MAPI_TO recipients are examined. One match on address or display
                        // name is enough; the loop keeps running after a match without changing
                        // the outcome.
                        foreach (MapiRecipient rr in item.Recipients)
                        {
                            if (rr.RecipientType.Equals(MapiRecipientType.MAPI_TO))
                            {
                                string strMSEX = rr.EmailAddress;
                                string strMSEXEmail = rr.DisplayName;
                                // A null address or display name becomes empty so that IndexOf can
                                // be called on it; an empty string matches only an empty filter
                                // text.
                                if (strMSEX == null)
                                    strMSEX = "";
                                if (strMSEXEmail == null)
                                    strMSEXEmail = "";
                                if (strMSEX.IndexOf(ClassForValueStore.strviewFilterTo, 0, StringComparison.OrdinalIgnoreCase) != -1 || strMSEXEmail.IndexOf(ClassForValueStore.strviewFilterTo, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                {
                                    adddressflag = true;
                                }
                            }
                        }
                        if (adddressflag == true)
                        {
                            flagforAdd = true;
                        }
                        else
                            return false;
                    }
                    else return false;
                }
                // Same scheme as the To filter, restricted to MAPI_CC recipients; if every
                // recipient is To or BCC, adddressflag stays false and the item is rejected.
                if (ClassForValueStore.boolviewFilterCC == true)
                {
                    if (item.Recipients.Count > 0)
                    {
                        bool adddressflag = false;
                        foreach (MapiRecipient rr in item.Recipients)
                        {
                            if (rr.RecipientType.Equals(MapiRecipientType.MAPI_CC))
                            {
                                string strMSEX = rr.EmailAddress;
                                string strMSEXEmail = rr.DisplayName;
                                if (strMSEX == null)
                                    strMSEX = "";
                                if (strMSEXEmail == null)
                                    strMSEXEmail = "";
                                if (strMSEX.IndexOf(ClassForValueStore.strviewFilterCC, 0, StringComparison.OrdinalIgnoreCase) != -1 || strMSEXEmail.IndexOf(ClassForValueStore.strviewFilterCC, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                {
                                    adddressflag = true;
                                }
                            }
                        }
                        if (adddressflag == true)
                        {
                            flagforAdd = true;
                        }
                        else
                            return false;
                    }
                    else return false;
                }
                // Same scheme again for MAPI_BCC recipients; with no BCC entry among the
                // recipients, the item is rejected.
                if (ClassForValueStore.boolviewFilterBCC == true)
                {
                    if (item.Recipients.Count > 0)
                    {
                        bool adddressflag = false;
                        foreach (MapiRecipient rr in item.Recipients)
                        {
                            if (rr.RecipientType.Equals(MapiRecipientType.MAPI_BCC))
                            {
                                string strMSEX = rr.EmailAddress;
                                string strMSEXEmail = rr.DisplayName;
                                if (strMSEX == null)
                                    strMSEX = "";
                                if (strMSEXEmail == null)
                                    strMSEXEmail = "";
                                if (strMSEX.IndexOf(ClassForValueStore.strviewFilterBCC, 0, StringComparison.OrdinalIgnoreCase) != -1 || strMSEXEmail.IndexOf(ClassForValueStore.strviewFilterBCC, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                {
                                    adddressflag = true;
                                }
                            }
                        }
                        if (adddressflag == true)
                        {
                            flagforAdd = true;
                        }
                        else
                            return false;
                    }
                    else return false;
                }
                if (ClassForValueStore.boolviewFilterSubject == true)
                {
                    // A null subject fails the Subject filter even when the filter text is empty,
                    // which would otherwise match anything.
                    if (item.Subject != null)
                    {
                        if (item.Subject.IndexOf(ClassForValueStore.strviewFilterSubject, 0, StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            flagforAdd = true;
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
                if (ClassForValueStore.boolviewFilterBody == true)
                {
                    // Only the plain-text Body is searched; a null Body fails the filter.
                    if (item.Body != null)
                    {
                        if (item.Body.IndexOf(ClassForValueStore.strviewFilterBody, 0, StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            flagforAdd = true;
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
                // The read-state filter has two modes, chosen by boolviewFilterUnread: true keeps
                // items without MSGFLAG_READ, false keeps only items that have it.
                if (ClassForValueStore.boolviewFilterReadUnread == true)
                {
                    if (ClassForValueStore.boolviewFilterUnread == true)
                    {
                        if (!item.Flags.HasFlag(MapiMessageFlags.MSGFLAG_READ))
                        {
                            flagforAdd = true;
                        }
                        else
                            return false;
                    }
                    else
                    {
                        if (item.Flags.HasFlag(MapiMessageFlags.MSGFLAG_READ))
                        {
                            flagforAdd = true;
                        }
                        else
                            return false;
                    }
                }
                // Here attachment state comes from the Attachments collection. A null collection
                // counts as having no attachments, so it passes the without-attachments mode and
                // fails the with-attachments mode.
                if (ClassForValueStore.boolviewFilterAttachment == true)
                {
                    if (ClassForValueStore.boolviewFilterHasAttachment == true)
                    {
                        if (item.Attachments != null && item.Attachments.Count > 0)
                        {
                            flagforAdd = true;
                        }
                        else
                            return false;
                    }
                    else
                    {
                        if (item.Attachments == null || item.Attachments.Count < 1)
                        {
                            flagforAdd = true;
                        }
                        else
                            return false;
                    }
                }
                // Date bounds compare DeliveryTime and include both ends: the > 0 || == 0 and < 0
                // || == 0 pairs amount to >= and <=.
                if (ClassForValueStore.boolviewFilterDate == true)
                {
                    // Both bounds apply only when both flags are set. The time of day takes part
                    // in the comparison: if dtViewFilterTo is 31 March 00:00, a message delivered
                    // at 09:00 that day is later and is dropped.
                    if (ClassForValueStore.boolviewFilterDateTo == true && ClassForValueStore.boolviewFilterDateFrom == true)
                    {
                        if (item.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterFrom) > 0 || item.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterFrom) == 0)
                        {
                            if (item.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterTo) < 0 || item.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterTo) == 0)
                            {
                                flagforAdd = true;
                            }
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    else if (ClassForValueStore.boolviewFilterDateTo == true)
                    {
                        // Upper bound only, used when DateTo is set without DateFrom.
                        if (item.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterTo) < 0 || item.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterTo) == 0)
                        {
                            flagforAdd = true;
                        }
                        else
                            return false;
                    }
                    else
                    {
                        // This branch runs whenever DateTo is off, whether or not DateFrom is set,
                        // so dtViewFilterFrom acts as a lower bound in either case.
                        if (item.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterFrom) > 0 || item.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterFrom) == 0)
                        {
                            flagforAdd = true;
                        }
                        else
                            return false;
                    }
                }

                // Reaching here means no enabled criterion failed; the value is true only if at
                // least one criterion was enabled.
                return flagforAdd;
            }
            catch (Exception ex)
            {
                // Any exception, such as a null filter text, is logged and the item is treated as
                // not matching; a failure while logging is ignored.
                try
                {
                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                }
                catch (Exception exx)
                {
                }
                return false;
            }
        }
        /// <summary>
        /// PST variant of the same checks. The message class is tested on the MessageInfo first, so
        /// only mail-like items are extracted and examined; any other class returns false without
        /// extraction. The criteria then run in the same order and with the same all-must-pass
        /// logic as FunToCheckFilterMailItemAll, with two differences: the From test does not read
        /// the From header, and the attachment test reads MSGFLAG_HASATTACH instead of counting
        /// attachments.
        /// </summary>
        public bool FunToCheckFilterMailItemPST(MessageInfo m)
        {
            bool flagforAdd = false;
            try
            {
                // These string tests are ordinal and case-sensitive. Contains IPM.Note also admits
                // longer classes such as REPORT.IPM.Note.NDR, the exact IPM.NOTE spelling is
                // accepted separately, IPM.Post must match exactly, and any class containing
                // IPM.Schedule.Meeting is accepted, including meeting reports.
                if (m.MessageClass.Contains("IPM.Note")|| m.MessageClass.Equals("IPM.NOTE") || m.MessageClass.Equals("IPM.Post") || m.MessageClass.Contains("REPORT.IPM.Note") || (m.MessageClass.Contains("REPORT.IPM.Schedule.Meeting") && m.MessageClass.Contains(".NDR")) || m.MessageClass.Contains("IPM.Schedule.Meeting"))
                {
                    // Only items that pass the class test are extracted; every check below reads
                    // this extracted message.
                    MapiMessage item = m_PS.ExtractMessage(m);
                    if (ClassForValueStore.boolviewFilterFrom == true)
                    {
                        string strsenderName = "";
                        string strsenderEmailAddress = "";
                        string strMailSentRepresentingEmailAddress = "";
                        string strMailSentRepresentingSMTPAddress = "";
                        if (item.SenderName != null)
                            strsenderName = item.SenderName;
                        // No From header value is collected here, so the filter text is searched
                        // in four sender strings only.
                        MapiProperty property3 = item.Properties[MapiPropertyTag.PR_SENDER_EMAIL_ADDRESS_W];
                       
                        if (property3 != null)
                        {
                            strsenderEmailAddress = Encoding.Unicode.GetString(property3.Data, 0, property3.Data.Length).Replace("\0", "");
                        }
                        else
                            strsenderEmailAddress = "";
                        MapiProperty property4 = item.Properties[MapiPropertyTag.PR_SENT_REPRESENTING_EMAIL_ADDRESS_W];
                       
                        if (property4 != null)
                        {
                            strMailSentRepresentingEmailAddress = Encoding.Unicode.GetString(property4.Data, 0, property4.Data.Length).Replace("\0", "");
                        }
                        else
                            strMailSentRepresentingEmailAddress = "";
                        MapiProperty property5 = item.Properties[MapiPropertyTag.PR_SENT_REPRESENTING_SMTP_ADDRESS_W];
                        
                        if (property5 != null)
                        {
                            strMailSentRepresentingSMTPAddress = Encoding.Unicode.GetString(property5.Data, 0, property5.Data.Length).Replace("\0", "");
                        }
                        else
                            strMailSentRepresentingSMTPAddress = "";

                        // Passes if the filter text occurs, ignoring case, in the sender name or
                        // in any of the three decoded sender addresses.
                        if (strsenderName.IndexOf(ClassForValueStore.strviewFilterFrom, 0, StringComparison.OrdinalIgnoreCase) != -1 || strsenderEmailAddress.IndexOf(ClassForValueStore.strviewFilterFrom, 0, StringComparison.OrdinalIgnoreCase) != -1 || strMailSentRepresentingEmailAddress.IndexOf(ClassForValueStore.strviewFilterFrom, 0, StringComparison.OrdinalIgnoreCase) != -1 || strMailSentRepresentingSMTPAddress.IndexOf(ClassForValueStore.strviewFilterFrom, 0, StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            flagforAdd = true;
                        }
                        else
                            return false;
                    }
                    if (ClassForValueStore.boolviewFilterTo == true)
                    {
                        // Recipient filters behave as in FunToCheckFilterMailItemAll: at least one
                        // recipient of the given type must contain the text in its address or
                        // display name, and an empty recipient list fails.
                        if (item.Recipients.Count > 0)
                        {
                            bool adddressflag = false;
                            foreach (MapiRecipient rr in item.Recipients)
                            {
                                if (rr.RecipientType.Equals(MapiRecipientType.MAPI_TO))
                                {
                                    string strMSEX = rr.EmailAddress;
                                    string strMSEXEmail = rr.DisplayName;

                                    if (strMSEX == null)
                                        strMSEX = "";
                                    if (strMSEXEmail == null)
                                        strMSEXEmail = "";
                                    if (strMSEX.IndexOf(ClassForValueStore.strviewFilterTo, 0, StringComparison.OrdinalIgnoreCase) != -1 || strMSEXEmail.IndexOf(ClassForValueStore.strviewFilterTo, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                    {
                                        adddressflag = true;
                                    }
                                }
                            }
                            if (adddressflag == true)
                            {
                                flagforAdd = true;
                            }
                            else
                                return false;
                        }
                        else return false;
                    }
                    // Same check for MAPI_CC recipients.
                    if (ClassForValueStore.boolviewFilterCC == true)
                    {
                        if (item.Recipients.Count > 0)
                        {
                            bool adddressflag = false;
                            foreach (MapiRecipient rr in item.Recipients)
                            {
                                if (rr.RecipientType.Equals(MapiRecipientType.MAPI_CC))
                                {
                                    string strMSEX = rr.EmailAddress;
                                    string strMSEXEmail = rr.DisplayName;
                                    if (strMSEX == null)
                                        strMSEX = "";
                                    if (strMSEXEmail == null)
                                        strMSEXEmail = "";
                                    if (strMSEX.IndexOf(ClassForValueStore.strviewFilterCC, 0, StringComparison.OrdinalIgnoreCase) != -1 || strMSEXEmail.IndexOf(ClassForValueStore.strviewFilterCC, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                    {
                                        adddressflag = true;
                                    }
                                }
                            }
                            if (adddressflag == true)
                            {
                                flagforAdd = true;
                            }
                            else
                                return false;
                        }
                        else return false;
                    }
                    // Same check for MAPI_BCC recipients.
                    if (ClassForValueStore.boolviewFilterBCC == true)
                    {
                        if (item.Recipients.Count > 0)
                        {
                            bool adddressflag = false;
                            foreach (MapiRecipient rr in item.Recipients)
                            {
                                if (rr.RecipientType.Equals(MapiRecipientType.MAPI_BCC))
                                {
                                    string strMSEX = rr.EmailAddress;
                                    string strMSEXEmail = rr.DisplayName;
                                    
                                    if (strMSEX == null)
                                        strMSEX = "";
                                    if (strMSEXEmail == null)
                                        strMSEXEmail = "";
                                    if (strMSEX.IndexOf(ClassForValueStore.strviewFilterBCC, 0, StringComparison.OrdinalIgnoreCase) != -1 || strMSEXEmail.IndexOf(ClassForValueStore.strviewFilterBCC, 0, StringComparison.OrdinalIgnoreCase) != -1)
                                    {
                                        adddressflag = true;
                                    }
                                }
                            }
                            if (adddressflag == true)
                            {
                                flagforAdd = true;
                            }
                            else
                                return false;
                        }
                        else return false;
                    }
                    // A null subject fails the filter, as in the loaded-message variant.
                    if (ClassForValueStore.boolviewFilterSubject == true)
                    {
                        if (item.Subject != null)
                        {
                            if (item.Subject.IndexOf(ClassForValueStore.strviewFilterSubject, 0, StringComparison.OrdinalIgnoreCase) != -1)
                            {
                                flagforAdd = true;
                            }
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    if (ClassForValueStore.boolviewFilterBody == true)
                    {
                        if (item.Body != null)
                        {
                            if (item.Body.IndexOf(ClassForValueStore.strviewFilterBody, 0, StringComparison.OrdinalIgnoreCase) != -1)
                            {
                                flagforAdd = true;
                            }
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    // Unread mode keeps items without MSGFLAG_READ; read mode keeps items that
                    // have it.
                    if (ClassForValueStore.boolviewFilterReadUnread == true)
                    {
                        if (ClassForValueStore.boolviewFilterUnread == true)
                        {
                            if (!item.Flags.HasFlag(MapiMessageFlags.MSGFLAG_READ))
                            {
                                flagforAdd = true;
                            }
                            else
                                return false;
                        }
                        else
                        {
                            if (item.Flags.HasFlag(MapiMessageFlags.MSGFLAG_READ))
                            {
                                flagforAdd = true;
                            }
                            else
                                return false;
                        }
                    }
                    // Here attachment presence comes from the MSGFLAG_HASATTACH bit in the message
                    // flags, not from the attachment count.
                    if (ClassForValueStore.boolviewFilterAttachment == true)
                    {
                        if (ClassForValueStore.boolviewFilterHasAttachment == true)
                        {
                            if (item.Flags.HasFlag(MapiMessageFlags.MSGFLAG_HASATTACH))
                            {
                                flagforAdd = true;
                            }
                            else
                                return false;
                        }
                        else
                        {
                            if (!item.Flags.HasFlag(MapiMessageFlags.MSGFLAG_HASATTACH))
                            {
                                flagforAdd = true;
                            }
                            else
                                return false;
                        }
                    }
                    // Date bounds work as in the other variant: inclusive DeliveryTime
                    // comparisons, both bounds only when both flags are set, and a lower bound
                    // alone whenever DateTo is off.
                    if (ClassForValueStore.boolviewFilterDate == true)
                    {
                        if (ClassForValueStore.boolviewFilterDateTo == true && ClassForValueStore.boolviewFilterDateFrom == true)
                        {
                            if (item.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterFrom) > 0 || item.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterFrom) == 0)
                            {
                                if (item.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterTo) < 0 || item.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterTo) == 0)
                                {
                                    flagforAdd = true;
                                }
                                else
                                    return false;
                            }
                            else
                                return false;
                        }
                        else if (ClassForValueStore.boolviewFilterDateTo == true)
                        {
                            if (item.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterTo) < 0 || item.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterTo) == 0)
                            {
                                flagforAdd = true;
                            }
                            else
                                return false;
                        }
                        else
                        {
                            if (item.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterFrom) > 0 || item.DeliveryTime.CompareTo(ClassForValueStore.dtViewFilterFrom) == 0)
                            {
                                flagforAdd = true;
                            }
                            else
                                return false;
                        }
                    }

                    // True only if at least one criterion was enabled and none of them failed.
                    return flagforAdd;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                try
                {
                    // Errors whose message contains "is not supported by now" or "Invalid", or
                    // reports reading past the end of the stream, are only logged; every other
                    // error is also shown in a message box. Either way the item is rejected.
                    if (ex.Message.Contains("is not supported by now") || ex.Message == "Unable to read beyond the end of the stream." || ex.Message.Contains("Invalid"))
                    {
                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    }
                    else
                    {
                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                        TopMostMessageBox.Show(ex.Message, "EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                catch (Exception exx)
                {
                }
                return false;
            }
        }
        /// <summary>
        /// Fills the grid from a PST folder with a store-side query rather than by testing each
        /// message in memory. The query is built from the current filter settings and run against
        /// the folder's contents, and each hit is handed to toAddPSTMSG.
        /// </summary>
        public void FunToFilterMailItemPST_(FolderInfo oM)
        {
            try
            {
                // With no filter enabled, the builder comes back without conditions.
                PersonalStorageQueryBuilder queryPST = FunToCheckFilterMailItemPST_();

                // GetContents returns only the messages that match the query.
                MessageInfoCollection msgColl = oM.GetContents(queryPST.GetQuery());
                // Each control change goes through Invoke, which runs it on the thread that owns
                // the control, so this method can run on a background thread. The grid is cleared
                // before any rows are added.
                dataGridView1.Invoke(new Action(() => { dataGridView1.Rows.Clear(); }));
                // Both paging buttons are disabled, and the label presents the whole result as a
                // single page.
                buttonForward.Invoke(new Action(() => { buttonForward.Enabled = false; }));
                buttonBack.Invoke(new Action(() => { buttonBack.Enabled = false; }));
                labelCountShow.Invoke(new Action(() => {
                    // All three numbers are the hit count; 42 hits read as "42 to 42 items of 42".
                    labelCountShow.Text = msgColl.Count.ToString() + " to " + msgColl.Count.ToString() + " items of " + msgColl.Count.ToString();
                }));
                if (msgColl.Count > 0)
                {
                    foreach(MessageInfo m in msgColl)
                    {
                        // funToReturnViewType is called again for each message with the same
                        // folder and the "pst" tag.
                        toAddPSTMSG(m, funToReturnViewType(oM,"pst"));
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and shown; rows already added stay in the grid.
                try
                {
                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    TopMostMessageBox.Show(ex.Message, "EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception exx)
                {
                }
            }
        }
        /// <summary>
        /// Translates the static filter settings into a PersonalStorageQueryBuilder, adding one
        /// condition per enabled criterion to the same builder; with nothing enabled, the builder
        /// comes back empty. The true passed as the second argument to each Contains requests a
        /// case-insensitive match, in line with the OrdinalIgnoreCase searches of the per-message
        /// checks.
        /// </summary>
        public PersonalStorageQueryBuilder FunToCheckFilterMailItemPST_()
        {
            PersonalStorageQueryBuilder query = new PersonalStorageQueryBuilder();
            try
            {
                if (ClassForValueStore.boolviewFilterFrom == true)
                {
                    // The From, To, Cc and Bcc conditions are evaluated by the store query, not by
                    // the sender-property and recipient loops of the per-message checks.
                    query.From.Contains(ClassForValueStore.strviewFilterFrom, true);
                }
                if (ClassForValueStore.boolviewFilterTo == true)
                {
                    query.To.Contains(ClassForValueStore.strviewFilterTo, true);
                }
                if (ClassForValueStore.boolviewFilterCC == true)
                {
                    query.Cc.Contains(ClassForValueStore.strviewFilterCC, true);
                }
                if (ClassForValueStore.boolviewFilterBCC == true)
                {
                    query.Bcc.Contains(ClassForValueStore.strviewFilterBCC, true);
                }
                if (ClassForValueStore.boolviewFilterSubject == true)
                {
                   query.Subject.Contains(ClassForValueStore.strviewFilterSubject, true);
                }
                if (ClassForValueStore.boolviewFilterBody == true)
                {
                    query.Body.Contains(ClassForValueStore.strviewFilterBody, true);
                }
                // HasNoFlags keeps unread items and HasFlags keeps read ones: the same two modes
                // as the per-message check.
                if (ClassForValueStore.boolviewFilterReadUnread == true)
                {
                    if (ClassForValueStore.boolviewFilterUnread == true)
                    {
                        query.HasNoFlags(MapiMessageFlags.MSGFLAG_READ);
                    }
                    else
                    {
                        query.HasFlags(MapiMessageFlags.MSGFLAG_READ);
                    }
                }
                // Attachment presence uses the MSGFLAG_HASATTACH bit, as in the PST per-message
                // check.
                if (ClassForValueStore.boolviewFilterAttachment == true)
                {
                    if (ClassForValueStore.boolviewFilterHasAttachment == true)
                    {
                        query.HasFlags(MapiMessageFlags.MSGFLAG_HASATTACH);
                    }
                    else
                    {
                        query.HasNoFlags(MapiMessageFlags.MSGFLAG_HASATTACH);
                    }
                }
                // Dates are tested against SentDate through Before and Greater, whereas the
                // per-message checks compare DeliveryTime with inclusive bounds.
                if (ClassForValueStore.boolviewFilterDate == true)
                {
                    // Both bounds apply only when both flags are set; otherwise an upper bound is
                    // used when DateTo is on, and a lower bound from dtViewFilterFrom when it is
                    // off.
                    if (ClassForValueStore.boolviewFilterDateTo == true && ClassForValueStore.boolviewFilterDateFrom == true)
                    {
                        query.SentDate.Before(ClassForValueStore.dtViewFilterTo);
                        query.SentDate.Greater(ClassForValueStore.dtViewFilterFrom);
                    }
                    else if (ClassForValueStore.boolviewFilterDateTo == true)
                    {
                        query.SentDate.Before(ClassForValueStore.dtViewFilterTo);
                    }
                    else
                    {
                        query.SentDate.Greater(ClassForValueStore.dtViewFilterFrom);
                    }
                }
                // The builder is handed back unrun; FunToFilterMailItemPST_ calls GetQuery on it.
                return query;
            }
            catch (Exception ex)
            {
                try
                {
                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    TopMostMessageBox.Show(ex.Message, "EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception exx)
                {
                }
                // On failure, the query is returned with whatever conditions were added before the
                // exception, after the error is logged and shown.
                return query;
            }
        }
    }
}
