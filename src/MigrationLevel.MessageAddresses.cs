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

    public void GetEmailFromMapimessage(object item)
    {
        try
        {

            var msg_ = ((Aspose.Email.Mapi.MapiMessage)(item));
            if (m_BoolBCC)
            {
                List<string> li = new List<string>();
                if (msg_.Recipients.Count > 0)
                {
                    foreach (Aspose.Email.Mapi.MapiRecipient _recpt in msg_.Recipients)
                    {
                        if (_recpt.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_BCC))
                        {
                            if (_recpt.EmailAddress != null)
                            {
                                if (!li.Contains(_recpt.EmailAddress))
                                {
                                    li.Add(_recpt.EmailAddress);
                                    add_address_to_list(_recpt.EmailAddress, "Bcc");
                                }
                            }
                            if (_recpt.DisplayName != null)
                            {
                                if (!li.Contains(_recpt.DisplayName))
                                {
                                    li.Add(_recpt.DisplayName);
                                    add_address_to_list(_recpt.DisplayName, "Bcc");
                                }
                            }
                        }
                    }
                }
                var bcc_ = msg_.Properties[MapiPropertyTag.PR_DISPLAY_BCC_W];
                if (bcc_ != null)
                {
                    string bb_ = System.Text.Encoding.Unicode.GetString(bcc_.Data, 0, bcc_.Data.Length).Replace("\0", "");
                    if (bb_ != null)
                    {
                        if (!li.Contains(bb_))
                        {
                            li.Add(bb_);
                            add_address_to_list(bb_, "Bcc");
                        }
                    }
                }
                string by_ = msg_.DisplayBcc;
                if (by_ != null)
                {
                    if (!li.Contains(by_))
                    {
                        li.Add(by_);
                        add_address_to_list(by_, "Bcc");
                    }
                }
            }
            if (m_BoolCC)
            {
                List<string> li = new List<string>();

                if (msg_.Recipients.Count > 0)
                {
                    foreach (Aspose.Email.Mapi.MapiRecipient _recpt in msg_.Recipients)
                    {
                        if (_recpt.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_CC))
                        {
                            if (_recpt.EmailAddress != null)
                            {
                                if (!li.Contains(_recpt.EmailAddress))
                                {
                                    li.Add(_recpt.EmailAddress);
                                    add_address_to_list(_recpt.EmailAddress, "Cc");
                                }
                            }
                            if (_recpt.DisplayName != null)
                            {
                                if (!li.Contains(_recpt.DisplayName))
                                {
                                    li.Add(_recpt.DisplayName);
                                    add_address_to_list(_recpt.DisplayName, "Cc");
                                }
                            }
                        }
                    }
                }
                {
                    var cc_ = msg_.Properties[MapiPropertyTag.PR_DISPLAY_CC_W];
                    if (cc_ != null)
                    {
                        string cc__ = System.Text.Encoding.Unicode.GetString(cc_.Data, 0, cc_.Data.Length).Replace("\0", "");
                        if (cc__ != null)
                        {
                            if (!li.Contains(cc__))
                            {
                                li.Add(cc__);
                                add_address_to_list(cc__, "Cc");
                            }
                        }
                    }
                    {
                        string ce_ = msg_.DisplayCc;
                        if (ce_ != null)
                        {
                            if (!li.Contains(ce_))
                            {
                                li.Add(ce_);
                                add_address_to_list(ce_, "Cc");
                            }
                        }
                    }
                }
            }

            if (m_BoolTo)
            {
                List<string> li = new List<string>();

                if (msg_.Recipients.Count > 0)
                {
                    foreach (Aspose.Email.Mapi.MapiRecipient _recpt in msg_.Recipients)
                    {
                        if (_recpt.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_TO))
                        {
                            if (_recpt.EmailAddress != null)
                            {
                                if (!li.Contains(_recpt.EmailAddress))
                                {
                                    li.Add(_recpt.EmailAddress);
                                    add_address_to_list(_recpt.EmailAddress, "To");
                                }
                            }
                            if (_recpt.DisplayName != null)
                            {
                                if (!li.Contains(_recpt.DisplayName))
                                {
                                    li.Add(_recpt.DisplayName);
                                    add_address_to_list(_recpt.DisplayName, "To");
                                }
                            }
                        }
                    }
                }
                {                
                    var dt = msg_.Properties[MapiPropertyTag.PR_DISPLAY_TO_W];
                    if (dt != null)
                    {
                        string dt_ = System.Text.Encoding.Unicode.GetString(dt.Data, 0, dt.Data.Length).Replace("\0", "");
                        if (dt_ != null)
                        {
                            if (!li.Contains(dt_))
                            {
                                li.Add(dt_);
                                add_address_to_list(dt_, "To");
                            }
                        }
                    }
                    {
                        var rr = msg_.Properties[MapiPropertyTag.PR_RCVD_REPRESENTING_EMAIL_ADDRESS];
                        if (rr != null)
                        {
                            string rr_ = System.Text.Encoding.Default.GetString(rr.Data, 0, rr.Data.Length).Replace("\0", "");
                            if (rr_ != null)
                            {
                                if (!li.Contains(rr_))
                                {
                                    li.Add(rr_);
                                    add_address_to_list(rr_, "To");
                                }
                            }
                        }
                        {
                            var rb = msg_.Properties[MapiPropertyTag.PR_RECEIVED_BY_EMAIL_ADDRESS_W];
                            if (rb != null)
                            {
                                string rb_ = System.Text.Encoding.Unicode.GetString(rb.Data, 0, rb.Data.Length).Replace("\0", "");
                                if (rb_ != null)
                                {
                                    if (!li.Contains(rb_))
                                    {
                                        li.Add(rb_);
                                        add_address_to_list(rb_, "To");
                                    }
                                }
                            }
                            {
                                string rt_ = msg_.DisplayTo;
                                if (rt_ != null)
                                {
                                    if (!li.Contains(rt_))
                                    {
                                        li.Add(rt_);
                                        add_address_to_list(rt_, "To");
                                    }
                                }
                            }                         
                        }
                    }
                }   
            }
            if (m_BoolFrom)
            {
                List<string> li = new List<string>();

                var msquar_ = msg_.Properties[MapiPropertyTag.PR_SENDER_EMAIL_ADDRESS_W];
                if (msquar_ != null)
                {
                    string msquar__ = System.Text.Encoding.Unicode.GetString(msquar_.Data, 0, msquar_.Data.Length).Replace("\0", "");
                    if (msquar__ != null)
                    {
                        if (!li.Contains(msquar__))
                        {
                            li.Add(msquar__);
                            add_address_to_list(msquar__, "From");
                        }
                    }
                }
                var pr_ = msg_.Properties[MapiPropertyTag.PR_SENT_REPRESENTING_EMAIL_ADDRESS_W];
                if (pr_ != null)
                {
                    string pr__ = System.Text.Encoding.Unicode.GetString(pr_.Data, 0, pr_.Data.Length).Replace("\0", "");
                    if (pr__ != null)
                    {
                        if (!li.Contains(pr__))
                        {
                            li.Add(pr__);
                            add_address_to_list(pr__, "From");
                        }
                    }
                }
                var as_ = msg_.Properties[MapiPropertyTag.PR_SENT_REPRESENTING_SMTP_ADDRESS_W];
                if (as_ != null)
                {
                    string as__ = System.Text.Encoding.Unicode.GetString(as_.Data, 0, as_.Data.Length).Replace("\0", "");
                    if (as__ != null)
                    {
                        if (!li.Contains(as__))
                        {
                            li.Add(as__);
                            add_address_to_list(as__, "From");
                        }
                    }
                }
                string a_  = msg_.SenderEmailAddress;
                if (a_ != null)
                {
                    if (!li.Contains(a_))
                    {
                        li.Add(a_);
                        add_address_to_list(a_, "From");
                    }
                }
                string ad = msg_.SenderSmtpAddress;
                if (ad != null)
                {
                    if (!li.Contains(ad))
                    {
                        li.Add(ad);
                        add_address_to_list(ad, "From");
                    }
                }
                string adr = msg_.SentRepresentingEmailAddress;
                if (adr != null)
                {
                    if (!li.Contains(adr))
                    {
                        li.Add(adr);
                        add_address_to_list(adr, "From");
                    }
                }
                string adrs = msg_.SentRepresentingSmtpAddress;
                if (adrs != null)
                {
                    if (!li.Contains(adrs))
                    {
                        li.Add(adrs);
                        add_address_to_list(adrs, "From");
                    }
                }
                string adrss = msg_.SenderName;
                if (adrss != null)
                {
                    if (!li.Contains(adrss))
                    {
                        li.Add(adrss);
                        add_address_to_list(adrss, "From");
                    }
                }
            }
        }
        catch (Exception ex)
        {
            WriteLog(DateTime.Now.ToString() + "___" + ex.Message.ToString() + "\n" + ex.StackTrace.ToString() + "\n" + "______________________________________" + "\n\n\n");
        }
    }
    public void GetEmailFromMailmessage(object item)
    {
    }
    #endregion
}
}
