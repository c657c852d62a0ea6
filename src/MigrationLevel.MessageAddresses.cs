/*
 * Gathers address strings from one MAPI message into the shared per-category lists through
 * add_address_to_list, tagging each with "Bcc", "Cc", "To" or "From". Each category runs only when
 * its flag (m_BoolBCC, m_BoolCC, m_BoolTo, m_BoolFrom) is set, and they run in that order. Within
 * a category, values come first from the recipient table, then from raw property bytes decoded to
 * text, then from the message's convenience properties. A local list per category stops the same
 * exact string from being passed twice for this message. Any exception is logged and ends the
 * method, so later categories are not read for that message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Aspose.Email.Mapi;

namespace BelsaNor
{
public partial class MigrationLevel : System.Windows.Forms.Form
{    
    #region          

    /// <summary>
    /// Takes object so callers can pass the loaded item as it is. A null item or anything that is
    /// not a MapiMessage throws inside the try and is only logged, so no address is added for that
    /// call.
    /// </summary>
    public void GetEmailFromMapimessage(object item)
    {
        try
        {

            var message = ((Aspose.Email.Mapi.MapiMessage)(item));
            // Each enabled category starts from an empty list, so repeats are caught only inside
            // one category of one message. The same text under two categories, or in two messages,
            // reaches add_address_to_list each time.
            if (m_BoolBCC)
            {
                List<string> li = new List<string>();
                if (message.Recipients.Count > 0)
                {
                    // Only recipients whose type is MAPI_BCC are taken here. Recipients of other
                    // types are left for their own category blocks below.
                    foreach (Aspose.Email.Mapi.MapiRecipient recipient in message.Recipients)
                    {
                        if (recipient.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_BCC))
                        {
                            if (recipient.EmailAddress != null)
                            {
                                if (!li.Contains(recipient.EmailAddress))
                                {
                                    li.Add(recipient.EmailAddress);
                                    add_address_to_list(recipient.EmailAddress, "Bcc");
                                }
                            }
                            if (recipient.DisplayName != null)
                            {
                                if (!li.Contains(recipient.DisplayName))
                                {
                                    li.Add(recipient.DisplayName);
                                    add_address_to_list(recipient.DisplayName, "Bcc");
                                }
                            }
                        }
                    }
                }
                // The property is decoded only when the lookup returns non-null, so a message
                // without it just skips this source.
                var displayBccProperty = message.Properties[MapiPropertyTag.PR_DISPLAY_BCC_W];
                if (displayBccProperty != null)
                {
                    // The bytes are read as UTF-16 and every null character is removed. For
                    // example, the bytes for "ab" followed by two zero bytes decode to "ab" plus
                    // one null character, and Replace leaves "ab".
                    string displayBccW = System.Text.Encoding.Unicode.GetString(displayBccProperty.Data, 0, displayBccProperty.Data.Length).Replace("\0", "");
                    if (displayBccW != null)
                    {
                        if (!li.Contains(displayBccW))
                        {
                            li.Add(displayBccW);
                            add_address_to_list(displayBccW, "Bcc");
                        }
                    }
                }
                // DisplayBcc often holds the same text as the property just read. When both are
                // identical, the local list skips this second copy.
                string displayBcc = message.DisplayBcc;
                if (displayBcc != null)
                {
                    if (!li.Contains(displayBcc))
                    {
                        li.Add(displayBcc);
                        add_address_to_list(displayBcc, "Bcc");
                    }
                }
            }
            // The Cc block follows the same order as Bcc: MAPI_CC recipients with address and
            // name, then the raw display property, then DisplayCc.
            if (m_BoolCC)
            {
                List<string> li = new List<string>();

                if (message.Recipients.Count > 0)
                {
                    foreach (Aspose.Email.Mapi.MapiRecipient recipient in message.Recipients)
                    {
                        if (recipient.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_CC))
                        {
                            if (recipient.EmailAddress != null)
                            {
                                if (!li.Contains(recipient.EmailAddress))
                                {
                                    li.Add(recipient.EmailAddress);
                                    add_address_to_list(recipient.EmailAddress, "Cc");
                                }
                            }
                            if (recipient.DisplayName != null)
                            {
                                if (!li.Contains(recipient.DisplayName))
                                {
                                    li.Add(recipient.DisplayName);
                                    add_address_to_list(recipient.DisplayName, "Cc");
                                }
                            }
                        }
                    }
                }
                {
                    // The extra brace blocks only scope the locals. They do not change the order
                    // or the conditions.
                    var displayCcProperty = message.Properties[MapiPropertyTag.PR_DISPLAY_CC_W];
                    if (displayCcProperty != null)
                    {
                        string displayCcW = System.Text.Encoding.Unicode.GetString(displayCcProperty.Data, 0, displayCcProperty.Data.Length).Replace("\0", "");
                        if (displayCcW != null)
                        {
                            if (!li.Contains(displayCcW))
                            {
                                li.Add(displayCcW);
                                add_address_to_list(displayCcW, "Cc");
                            }
                        }
                    }
                    {
                        string displayCc = message.DisplayCc;
                        if (displayCc != null)
                        {
                            if (!li.Contains(displayCc))
                            {
                                li.Add(displayCc);
                                add_address_to_list(displayCc, "Cc");
                            }
                        }
                    }
                }
            }

            // Besides MAPI_TO recipients and the display text, the To category also takes the
            // received-representing and received-by addresses, so the receiving mailbox can appear
            // among the To entries.
            if (m_BoolTo)
            {
                List<string> li = new List<string>();

                if (message.Recipients.Count > 0)
                {
                    foreach (Aspose.Email.Mapi.MapiRecipient recipient in message.Recipients)
                    {
                        if (recipient.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_TO))
                        {
                            if (recipient.EmailAddress != null)
                            {
                                if (!li.Contains(recipient.EmailAddress))
                                {
                                    li.Add(recipient.EmailAddress);
                                    add_address_to_list(recipient.EmailAddress, "To");
                                }
                            }
                            if (recipient.DisplayName != null)
                            {
                                if (!li.Contains(recipient.DisplayName))
                                {
                                    li.Add(recipient.DisplayName);
                                    add_address_to_list(recipient.DisplayName, "To");
                                }
                            }
                        }
                    }
                }
                {                
                    var displayToProperty = message.Properties[MapiPropertyTag.PR_DISPLAY_TO_W];
                    if (displayToProperty != null)
                    {
                        string displayToW = System.Text.Encoding.Unicode.GetString(displayToProperty.Data, 0, displayToProperty.Data.Length).Replace("\0", "");
                        if (displayToW != null)
                        {
                            if (!li.Contains(displayToW))
                            {
                                li.Add(displayToW);
                                add_address_to_list(displayToW, "To");
                            }
                        }
                    }
                    {
                        // This tag has no _W suffix, and its bytes are decoded with
                        // Encoding.Default instead of as UTF-16 like the other properties here.
                        var rcvdRepresentingProperty = message.Properties[MapiPropertyTag.PR_RCVD_REPRESENTING_EMAIL_ADDRESS];
                        if (rcvdRepresentingProperty != null)
                        {
                            string rcvdRepresenting = System.Text.Encoding.Default.GetString(rcvdRepresentingProperty.Data, 0, rcvdRepresentingProperty.Data.Length).Replace("\0", "");
                            if (rcvdRepresenting != null)
                            {
                                if (!li.Contains(rcvdRepresenting))
                                {
                                    li.Add(rcvdRepresenting);
                                    add_address_to_list(rcvdRepresenting, "To");
                                }
                            }
                        }
                        {
                            // The received-by address is read as UTF-16 with nulls removed, the
                            // same way as the display property above.
                            var receivedByProperty = message.Properties[MapiPropertyTag.PR_RECEIVED_BY_EMAIL_ADDRESS_W];
                            if (receivedByProperty != null)
                            {
                                string receivedBy = System.Text.Encoding.Unicode.GetString(receivedByProperty.Data, 0, receivedByProperty.Data.Length).Replace("\0", "");
                                if (receivedBy != null)
                                {
                                    if (!li.Contains(receivedBy))
                                    {
                                        li.Add(receivedBy);
                                        add_address_to_list(receivedBy, "To");
                                    }
                                }
                            }
                            {
                                // DisplayTo is checked last, so any text equal to an earlier To
                                // value is skipped.
                                string displayTo = message.DisplayTo;
                                if (displayTo != null)
                                {
                                    if (!li.Contains(displayTo))
                                    {
                                        li.Add(displayTo);
                                        add_address_to_list(displayTo, "To");
                                    }
                                }
                            }                         
                        }
                    }
                }   
            }
            // The From category reads no recipients. It tries eight sender sources in turn: the
            // three raw sender and sent-representing properties, the four matching convenience
            // properties, and the sender name.
            if (m_BoolFrom)
            {
                List<string> li = new List<string>();

                // The raw properties are read before the convenience properties. When a
                // convenience property returns the same string, that later copy is dropped.
                var senderProperty = message.Properties[MapiPropertyTag.PR_SENDER_EMAIL_ADDRESS_W];
                if (senderProperty != null)
                {
                    string senderW = System.Text.Encoding.Unicode.GetString(senderProperty.Data, 0, senderProperty.Data.Length).Replace("\0", "");
                    if (senderW != null)
                    {
                        if (!li.Contains(senderW))
                        {
                            li.Add(senderW);
                            add_address_to_list(senderW, "From");
                        }
                    }
                }
                var sentRepresentingProperty = message.Properties[MapiPropertyTag.PR_SENT_REPRESENTING_EMAIL_ADDRESS_W];
                if (sentRepresentingProperty != null)
                {
                    string sentRepresentingW = System.Text.Encoding.Unicode.GetString(sentRepresentingProperty.Data, 0, sentRepresentingProperty.Data.Length).Replace("\0", "");
                    if (sentRepresentingW != null)
                    {
                        if (!li.Contains(sentRepresentingW))
                        {
                            li.Add(sentRepresentingW);
                            add_address_to_list(sentRepresentingW, "From");
                        }
                    }
                }
                // The SMTP form of the sent-representing address is taken separately, because it
                // may differ from the address in the previous property.
                var sentRepresentingSmtpProperty = message.Properties[MapiPropertyTag.PR_SENT_REPRESENTING_SMTP_ADDRESS_W];
                if (sentRepresentingSmtpProperty != null)
                {
                    string sentRepresentingSmtpW = System.Text.Encoding.Unicode.GetString(sentRepresentingSmtpProperty.Data, 0, sentRepresentingSmtpProperty.Data.Length).Replace("\0", "");
                    if (sentRepresentingSmtpW != null)
                    {
                        if (!li.Contains(sentRepresentingSmtpW))
                        {
                            li.Add(sentRepresentingSmtpW);
                            add_address_to_list(sentRepresentingSmtpW, "From");
                        }
                    }
                }
                // From here on the values come straight from MapiMessage properties. Only null
                // values are skipped, and the string is passed on as it is.
                string senderEmailAddress  = message.SenderEmailAddress;
                if (senderEmailAddress != null)
                {
                    if (!li.Contains(senderEmailAddress))
                    {
                        li.Add(senderEmailAddress);
                        add_address_to_list(senderEmailAddress, "From");
                    }
                }
                string senderSmtpAddress = message.SenderSmtpAddress;
                if (senderSmtpAddress != null)
                {
                    if (!li.Contains(senderSmtpAddress))
                    {
                        li.Add(senderSmtpAddress);
                        add_address_to_list(senderSmtpAddress, "From");
                    }
                }
                string sentRepresentingEmailAddress = message.SentRepresentingEmailAddress;
                if (sentRepresentingEmailAddress != null)
                {
                    if (!li.Contains(sentRepresentingEmailAddress))
                    {
                        li.Add(sentRepresentingEmailAddress);
                        add_address_to_list(sentRepresentingEmailAddress, "From");
                    }
                }
                string sentRepresentingSmtpAddress = message.SentRepresentingSmtpAddress;
                if (sentRepresentingSmtpAddress != null)
                {
                    if (!li.Contains(sentRepresentingSmtpAddress))
                    {
                        li.Add(sentRepresentingSmtpAddress);
                        add_address_to_list(sentRepresentingSmtpAddress, "From");
                    }
                }
                // The sender's display name also goes into the From category, so a message can
                // yield both an address and a name as From entries.
                string senderName = message.SenderName;
                if (senderName != null)
                {
                    if (!li.Contains(senderName))
                    {
                        li.Add(senderName);
                        add_address_to_list(senderName, "From");
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // The log entry holds the time, the message and the stack trace, followed by a
            // separator line and blank lines.
            WriteLog(DateTime.Now.ToString() + "___" + ex.Message.ToString() + "\n" + ex.StackTrace.ToString() + "\n" + "______________________________________" + "\n\n\n");
        }
    }
    public void GetEmailFromMailmessage(object item)
    {
    }
    #endregion
}
}
