/*
 * Sorts one mailbox item by its message class and passes the names and addresses found on it to
 * add_address_to_list, each with a tag naming its source: From, To, Cc, Bcc, Contact, Calendar or
 * Task. GetEmailAndAddEX tests the class against a fixed chain of substrings, and the first match
 * decides which Redemption type the item is read as and which m_Bool flags gate the work.
 * Mail-like items go through up to four sections, and each section keeps its own local list to
 * drop repeats within that section only. Contacts, distribution lists, appointments and tasks pass
 * on addresses with no such list. Errors are written through WriteLog and never thrown to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Redemption;

namespace BelsaNor
{
    public partial class MigrationLevel : Form
    {

        #region ========== EMAIL METADATA EXTRACTION ==========

        /// <summary>
        /// Takes the item as object so that any Redemption item type can be passed; the class test
        /// reads MessageClass through dynamic, so the item must expose that property at run time.
        /// Nothing is returned: all output goes through add_address_to_list, and one item can cause
        /// many calls, some with the same value under different tags.
        /// </summary>
        public void GetEmailAndAddEX(object item)
        {
            // The outer try means the method never throws. Any exception not caught by a
            // per-recipient handler below is logged at the end, and whatever was already passed to
            // add_address_to_list for this item stays passed.
            try
            {
                // Both sides are upper-cased, so the test ignores case, and Contains matches
                // anywhere in the class: IPM.Note.SMIME becomes IPM.NOTE.SMIME and is taken here.
                // The chain is tried top to bottom, so order settles overlaps; IPM.TaskRequest is
                // tested before IPM.task further down because IPM.TASKREQUEST also contains
                // IPM.TASK. MessageClass is bound and read again for each branch that is tried.
                if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.note".ToUpper()))
                {
                    // The as cast gives the typed view that every section of this branch reads
                    // from.
                    RDOMail itemEmail = item as RDOMail;


                    #region FROM ............
                    // From runs only when m_BoolFrom is set; To, Cc and Bcc below each have their
                    // own flag, so any one of them can be switched off without touching the
                    // others.
                    if (m_BoolFrom)
                    {
                        List<string> lst = new List<string>();
                        // These four properties are read before the Sender check and outside any
                        // inner try, so an exception here skips the rest of this item, including
                        // To, Cc and Bcc, and goes straight to the outer catch.
                        var addressSender = itemEmail.SenderEmailAddress;
                        var nameSender = itemEmail.SenderName;
                        var addressSendeOnBehalf = itemEmail.SentOnBehalfOfEmailAddress;
                        var nameSendeOnBehalf = itemEmail.SentOnBehalfOfName;

                        // Sender is an address entry that may be null. When it is present its
                        // three values are tried first, so they win the duplicate test against the
                        // flat sender properties read above.
                        if (itemEmail.Sender != null)
                        {
                            var address = itemEmail.Sender.Address;
                            var name = itemEmail.Sender.Name;
                            var SMTPAddress = itemEmail.Sender.SMTPAddress;

                            if (address != null && address != "" && !lst.Contains(address))
                            {
                                lst.Add(address);
                                // The value goes into lst before the call, so lst always holds
                                // every value this section has passed on, and later checks in the
                                // section see it.
                                add_address_to_list(address, "From");
                            }
                            if (name != null && name != "" && !lst.Contains(name))
                            {
                                lst.Add(name);
                                add_address_to_list(name, "From");
                            }
                            // SMTPAddress is tried after Address, so when both hold the same text
                            // only one entry results; when Address holds another form of the
                            // address the two differ and both are passed on.
                            if (SMTPAddress != null && SMTPAddress != "" && !lst.Contains(SMTPAddress))
                            {
                                lst.Add(SMTPAddress);
                                add_address_to_list(SMTPAddress, "From");
                            }
                        }

                        // The flat sender properties come after Sender, so they only add values
                        // the address entry did not already supply. Display names and addresses
                        // share one lst and are both tagged From.
                        if (addressSender != null && addressSender != "" && !lst.Contains(addressSender))
                        {
                            lst.Add(addressSender);
                            add_address_to_list(addressSender, "From");
                        }
                        if (nameSender != null && nameSender != "" && !lst.Contains(nameSender))
                        {
                            lst.Add(nameSender);
                            add_address_to_list(nameSender, "From");
                        }
                        // On-behalf-of values share lst with the sender values, so a value that
                        // appears both as sender and as on-behalf-of sender is passed on only
                        // once.
                        if (addressSendeOnBehalf != null && addressSendeOnBehalf != "" && !lst.Contains(addressSendeOnBehalf))
                        {
                            lst.Add(addressSendeOnBehalf);
                            add_address_to_list(addressSendeOnBehalf, "From");
                        }
                        if (nameSendeOnBehalf != null && nameSendeOnBehalf != "" && !lst.Contains(nameSendeOnBehalf))
                        {
                            lst.Add(nameSendeOnBehalf);
                            add_address_to_list(nameSendeOnBehalf, "From");
                        }

                    }

                    #endregion
                    #region TO ........
                    // To collects the recipients of Type 1 from the recipient table first, then
                    // three item-level properties, all checked against one lst.
                    if (m_BoolTo)
                    {
                        List<string> lst = new List<string>();
                        // Recipients is walked in full and filtered by Type, so this loop and the
                        // Cc and Bcc loops each enumerate the whole collection again for the same
                        // item.
                        foreach (RDORecipient recipient in itemEmail.Recipients)
                        {
                            // Type 1 is the value this section treats as To; 2 and 3 are used the
                            // same way for Cc and Bcc. A recipient of any other type is passed
                            // over by all three sections.
                            if (recipient.Type == 1)
                            {
                                // The per-recipient try means one unreadable recipient is logged
                                // and the loop moves on to the next recipient instead of ending
                                // the item.
                                try
                                {
                                    var address = recipient.Address;
                                    var name = recipient.Name;
                                    var SMTPAddress = recipient.SMTPAddress;


                                    // The same three values as for Sender are tried in the same
                                    // order. lst spans all To recipients, so two recipients with
                                    // the same display name give one entry for that name.
                                    if (address != null && address != "" && !lst.Contains(address))
                                    {
                                        lst.Add(address);
                                        add_address_to_list(address, "To");
                                    }
                                    if (name != null && name != "" && !lst.Contains(name))
                                    {
                                        lst.Add(name);
                                        add_address_to_list(name, "To");
                                    }
                                    // SMTPAddress is checked last and is skipped when an earlier
                                    // recipient's Address already put the same text into lst.
                                    if (SMTPAddress != null && SMTPAddress != "" && !lst.Contains(SMTPAddress))
                                    {
                                        lst.Add(SMTPAddress);
                                        add_address_to_list(SMTPAddress, "To");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // The log text is the current time, the message, the stack
                                    // trace and a separator line, joined by plain concatenation;
                                    // every catch in the method uses this same layout.
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                }
                            }
                        }


                        // These are read after the loop and outside its try, so an exception here
                        // ends the item and skips Cc and Bcc.
                        var to1 = itemEmail.ReceivedOnBehalfOfName;
                        var to2 = itemEmail.ReceivedByName;
                        // To is compared as one whole string: if the To text reads Ann; Bob, it
                        // differs from each single name already in lst and is passed on as one
                        // extra entry.
                        var to3 = itemEmail.To;

                        // The received-by names are tagged To like the recipient values and are
                        // also kept from repeating values the loop already passed on.
                        if (to1 != null && to1 != "" && !lst.Contains(to1))
                        {
                            lst.Add(to1);
                            add_address_to_list(to1, "To");
                        }
                        if (to2 != null && to2 != "" && !lst.Contains(to2))
                        {
                            lst.Add(to2);
                            add_address_to_list(to2, "To");
                        }
                        if (to3 != null && to3 != "" && !lst.Contains(to3))
                        {
                            lst.Add(to3);
                            add_address_to_list(to3, "To");
                        }
                    }
                    #endregion
                    #region CC ........
                    // Cc follows the To pattern but filters on Type 2 and, after the loop, adds
                    // only the item's CC text, with no received-by values.
                    if (m_BoolCC)
                    {
                        List<string> lst = new List<string>();
                        foreach (RDORecipient recipient in itemEmail.Recipients)
                        {
                            // Type 2 selects the recipients this section tags Cc.
                            if (recipient.Type == 2)
                            {
                                try
                                {
                                    var address = recipient.Address;
                                    var name = recipient.Name;
                                    var SMTPAddress = recipient.SMTPAddress;

                                    // lst is shared by all Cc recipients and the CC text, so when
                                    // a lone Cc recipient's name equals the whole CC string it is
                                    // passed on once.
                                    if (address != null && address != "" && !lst.Contains(address))
                                    {
                                        lst.Add(address);
                                        add_address_to_list(address, "Cc");
                                    }
                                    if (name != null && name != "" && !lst.Contains(name))
                                    {
                                        lst.Add(name);
                                        add_address_to_list(name, "Cc");
                                    }
                                    if (SMTPAddress != null && SMTPAddress != "" && !lst.Contains(SMTPAddress))
                                    {
                                        lst.Add(SMTPAddress);
                                        add_address_to_list(SMTPAddress, "Cc");
                                    }

                                }
                                catch (Exception ex)
                                {
                                    // Logging and carrying on keeps the remaining Cc recipients of
                                    // the item.
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                }
                            }
                        }
                        {
                            // The extra braces only scope toAll; the CC text is checked against
                            // the same lst the loop filled.
                            var toAll = itemEmail.CC;
                            if (toAll != null && toAll != "" && !lst.Contains(toAll))
                            {
                                lst.Add(toAll);
                                add_address_to_list(toAll, "Cc");
                            }
                        }

                    }
                    #endregion
                    #region BCC ........
                    // Bcc repeats the Cc pattern with Type 3 and the item's BCC text.
                    if (m_BoolBCC)
                    {
                        List<string> lst = new List<string>();
                        foreach (RDORecipient recipient in itemEmail.Recipients)
                        {
                            // Type 3 selects the recipients this section tags Bcc.
                            if (recipient.Type == 3)
                            {
                                try
                                {

                                    var address = recipient.Address;
                                    var name = recipient.Name;
                                    var SMTPAddress = recipient.SMTPAddress;


                                    // Within Bcc, a value is passed on at most once however many
                                    // Bcc recipients carry it.
                                    if (address != null && address != "" && !lst.Contains(address))
                                    {
                                        lst.Add(address);
                                        add_address_to_list(address, "Bcc");
                                    }
                                    if (name != null && name != "" && !lst.Contains(name))
                                    {
                                        lst.Add(name);
                                        add_address_to_list(name, "Bcc");
                                    }
                                    if (SMTPAddress != null && SMTPAddress != "" && !lst.Contains(SMTPAddress))
                                    {
                                        lst.Add(SMTPAddress);
                                        add_address_to_list(SMTPAddress, "Bcc");
                                    }

                                }
                                catch (Exception ex)
                                {
                                    // A failure on one Bcc recipient is logged and the loop goes
                                    // on to the next one.
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                }
                            }
                        }
                        {
                            // BCC is read outside the loop's try, so an exception here goes to the
                            // outer catch; as Bcc is the last section of this branch, no later
                            // section of the item is lost.
                            var toAll = itemEmail.BCC;
                            if (toAll != null && toAll != "" && !lst.Contains(toAll))
                            {
                                lst.Add(toAll);
                                add_address_to_list(toAll, "Bcc");
                            }
                        }

                    }
                    #endregion

                }
                else if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.post".ToUpper()))
                {
                    // Post items get the same four sections as mail, read through RDOPostItem. The
                    // code runs parallel line for line, so a change to one section usually needs
                    // the same change here and in the mail, meeting, task request and fallback
                    // branches.
                    RDOPostItem itemEmail = item as RDOPostItem;



                    #region FROM ............
                    // Gated by m_BoolFrom exactly as in the mail branch.
                    if (m_BoolFrom)
                    {
                        List<string> lst = new List<string>();


                        // Read before the Sender check and outside any inner try, so a failure
                        // here ends the item.
                        var addressSender = itemEmail.SenderEmailAddress;
                        var nameSender = itemEmail.SenderName;
                        var addressSendeOnBehalf = itemEmail.SentOnBehalfOfEmailAddress;
                        var nameSendeOnBehalf = itemEmail.SentOnBehalfOfName;

                        // Sender's own values are tried first so they win the duplicate test over
                        // the flat properties.
                        if (itemEmail.Sender != null)
                        {
                            var address = itemEmail.Sender.Address;
                            var name = itemEmail.Sender.Name;
                            var SMTPAddress = itemEmail.Sender.SMTPAddress;

                            if (address != null && address != "" && !lst.Contains(address))
                            {
                                lst.Add(address);
                                add_address_to_list(address, "From");
                            }
                            if (name != null && name != "" && !lst.Contains(name))
                            {
                                lst.Add(name);
                                add_address_to_list(name, "From");
                            }
                            if (SMTPAddress != null && SMTPAddress != "" && !lst.Contains(SMTPAddress))
                            {
                                lst.Add(SMTPAddress);
                                add_address_to_list(SMTPAddress, "From");
                            }
                        }

                        // The flat sender and on-behalf-of values add only what the Sender entry
                        // did not already supply.
                        if (addressSender != null && addressSender != "" && !lst.Contains(addressSender))
                        {
                            lst.Add(addressSender);
                            add_address_to_list(addressSender, "From");
                        }
                        if (nameSender != null && nameSender != "" && !lst.Contains(nameSender))
                        {
                            lst.Add(nameSender);
                            add_address_to_list(nameSender, "From");
                        }
                        if (addressSendeOnBehalf != null && addressSendeOnBehalf != "" && !lst.Contains(addressSendeOnBehalf))
                        {
                            lst.Add(addressSendeOnBehalf);
                            add_address_to_list(addressSendeOnBehalf, "From");
                        }
                        if (nameSendeOnBehalf != null && nameSendeOnBehalf != "" && !lst.Contains(nameSendeOnBehalf))
                        {
                            lst.Add(nameSendeOnBehalf);
                            add_address_to_list(nameSendeOnBehalf, "From");
                        }

                    }
                    #endregion
                    #region TO ........
                    // To for posts: Type 1 recipients first, then the received-by names and the To
                    // text, one lst for all.
                    if (m_BoolTo)
                    {
                        List<string> lst = new List<string>();
                        // The collection is enumerated in full here and again for Cc and Bcc.
                        foreach (RDORecipient recipient in itemEmail.Recipients)
                        {
                            if (recipient.Type == 1)
                            {
                                // One failing recipient is logged and skipped; the rest of the
                                // loop still runs.
                                try
                                {
                                    var address = recipient.Address;
                                    var name = recipient.Name;
                                    var SMTPAddress = recipient.SMTPAddress;

                                    if (address != null && address != "" && !lst.Contains(address))
                                    {
                                        lst.Add(address);
                                        add_address_to_list(address, "To");
                                    }
                                    if (name != null && name != "" && !lst.Contains(name))
                                    {
                                        lst.Add(name);
                                        add_address_to_list(name, "To");
                                    }
                                    if (SMTPAddress != null && SMTPAddress != "" && !lst.Contains(SMTPAddress))
                                    {
                                        lst.Add(SMTPAddress);
                                        add_address_to_list(SMTPAddress, "To");
                                    }

                                }
                                catch (Exception ex)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                }
                            }
                        }

                        // Read outside the loop's try, so an exception here ends the item before
                        // Cc and Bcc.
                        var to1 = itemEmail.ReceivedOnBehalfOfName;
                        var to2 = itemEmail.ReceivedByName;
                        var to3 = itemEmail.To;

                        if (to1 != null && to1 != "" && !lst.Contains(to1))
                        {
                            lst.Add(to1);
                            add_address_to_list(to1, "To");
                        }
                        if (to2 != null && to2 != "" && !lst.Contains(to2))
                        {
                            lst.Add(to2);
                            add_address_to_list(to2, "To");
                        }
                        if (to3 != null && to3 != "" && !lst.Contains(to3))
                        {
                            lst.Add(to3);
                            add_address_to_list(to3, "To");
                        }



                    }
                    #endregion
                    #region CC ........
                    // Cc for posts: Type 2 recipients, then the CC text, sharing one lst.
                    if (m_BoolCC)
                    {
                        List<string> lst = new List<string>();
                        foreach (RDORecipient recipient in itemEmail.Recipients)
                        {
                            if (recipient.Type == 2)
                            {
                                try
                                {

                                    var address = recipient.Address;
                                    var name = recipient.Name;
                                    var SMTPAddress = recipient.SMTPAddress;

                                    if (address != null && address != "" && !lst.Contains(address))
                                    {
                                        lst.Add(address);
                                        add_address_to_list(address, "Cc");
                                    }
                                    if (name != null && name != "" && !lst.Contains(name))
                                    {
                                        lst.Add(name);
                                        add_address_to_list(name, "Cc");
                                    }
                                    if (SMTPAddress != null && SMTPAddress != "" && !lst.Contains(SMTPAddress))
                                    {
                                        lst.Add(SMTPAddress);
                                        add_address_to_list(SMTPAddress, "Cc");
                                    }

                                }
                                catch (Exception ex)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                }
                            }
                        }
                        {
                            // The CC text is compared as one whole string against the values the
                            // loop added.
                            var toAll = itemEmail.CC;
                            if (toAll != null && toAll != "" && !lst.Contains(toAll))
                            {
                                lst.Add(toAll);
                                add_address_to_list(toAll, "Cc");
                            }
                        }

                    }
                    #endregion
                    #region BCC ........
                    // Bcc for posts: Type 3 recipients, then the BCC text.
                    if (m_BoolBCC)
                    {
                        List<string> lst = new List<string>();
                        foreach (RDORecipient recipient in itemEmail.Recipients)
                        {
                            if (recipient.Type == 3)
                            {
                                try
                                {

                                    var address = recipient.Address;
                                    var name = recipient.Name;
                                    var SMTPAddress = recipient.SMTPAddress;


                                    // Duplicates are dropped only within this Bcc section; a value
                                    // already tagged To or Cc is still passed on as Bcc.
                                    if (address != null && address != "" && !lst.Contains(address))
                                    {
                                        lst.Add(address);
                                        add_address_to_list(address, "Bcc");
                                    }
                                    if (name != null && name != "" && !lst.Contains(name))
                                    {
                                        lst.Add(name);
                                        add_address_to_list(name, "Bcc");
                                    }
                                    if (SMTPAddress != null && SMTPAddress != "" && !lst.Contains(SMTPAddress))
                                    {
                                        lst.Add(SMTPAddress);
                                        add_address_to_list(SMTPAddress, "Bcc");
                                    }

                                }
                                catch (Exception ex)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                }
                            }
                        }
                        {
                            // The BCC text is read outside the loop's try, so a failure here goes
                            // to the outer catch.
                            var toAll = itemEmail.BCC;
                            if (toAll != null && toAll != "" && !lst.Contains(toAll))
                            {
                                lst.Add(toAll);
                                add_address_to_list(toAll, "Bcc");
                            }
                        }

                    }
                    #endregion

                }
                else if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.contact".ToUpper()))
                {
                    // Contacts answer to m_BoolContact alone; the From, To, Cc and Bcc flags have
                    // no effect on them.
                    if (m_BoolContact)
                    {
                        // The three e-mail slots are read one after another with no lst, so a
                        // contact holding the same address in two slots passes it on twice, tagged
                        // Contact both times. There is no inner try, so a failure on one slot
                        // skips the later slots.
                        RDOContactItem itemEmail = item as RDOContactItem;

                        #region Email 1 .........
                        {
                            var email1 = itemEmail.Email1Address;
                            // Only a null value is filtered here; there is neither the
                            // empty-string test nor the duplicate check used by the mail sections.
                            if (email1 != null)
                            {
                                add_address_to_list(email1, "Contact");
                            }
                        }
                        #endregion
                        #region Email 2 .........
                        {
                            // The second slot gets the same null-only test as the first.
                            var email2 = itemEmail.Email2Address;
                            if (email2 != null)
                            {
                                add_address_to_list(email2, "Contact");
                            }
                        }
                        #endregion
                        #region Email 3 .........
                        {
                            // The third slot is the last value taken from a contact.
                            var email3 = itemEmail.Email3Address;
                            if (email3 != null)
                            {
                                add_address_to_list(email3, "Contact");
                            }
                        }
                        #endregion
                    }

                }
                else if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
                {
                    // Distribution lists also answer to m_BoolContact and tag their members
                    // Contact, just as contacts do.
                    if (m_BoolContact)
                    {
                        // Each member of the list is read from the Recipients collection of this
                        // typed view.
                        RDODistListItem itemEmail = item as RDODistListItem;


                        #region Email 1 .........
                        {
                            // The guard skips the loop when the list has no members; Count is also
                            // read again on every pass of the for loop.
                            if (itemEmail.Recipients.Count > 0)
                            {
                                // Members are indexed from 1 to Count inclusive, the one-based
                                // numbering of Redemption's COM collections; for three members x
                                // takes 1, 2 and 3.
                                for (int x = 1; x <= itemEmail.Recipients.Count; x++)
                                {
                                    // The indexer is read outside the per-member try, so a failure
                                    // here is not retried: it leaves the loop for the outer catch
                                    // and the remaining members are skipped.
                                    var exitem = itemEmail.Recipients[x];
                                    try
                                    {

                                        // A member with an address entry is passed on only if its
                                        // user type passes the test below; a member without one is
                                        // passed on by its SMTPAddress alone.
                                        if (exitem.AddressEntry != null)
                                        {
                                            #region 1
                                            // The three flags start false for each member and
                                            // change only inside the guarded block, so a throw
                                            // there leaves them false and this branch passes
                                            // nothing on for the member.
                                            bool isAsserted = false;
                                            bool Olnewusr = false;
                                            bool OlLocalUsr = false;


                                            try
                                            {
                                                if (exitem.AddressEntry != null)
                                                {
                                                    isAsserted = true;

                                                    #region Error
                                                    // Each user-type read has its own empty catch, so a
                                                    // failure on one comparison leaves just that flag
                                                    // false and the other comparison is still made.
                                                    try
                                                    {
                                                        // OlLocalUsr is set when AddressEntryUserType equals
                                                        // 0.
                                                        if (exitem.AddressEntry
                                                                        .AddressEntryUserType == 0)
                                                        { OlLocalUsr = true; }
                                                    }
                                                    catch (Exception)
                                                    {
                                                    }


                                                    try
                                                    {
                                                        // Olnewusr is set when the user type is
                                                        // olExchangeRemoteUserAddressEntry.
                                                        if (exitem.AddressEntry
                                                                        .AddressEntryUserType == rdoAddressEntryUserType
                                                                        .olExchangeRemoteUserAddressEntry)
                                                        {
                                                            Olnewusr = true;
                                                        }
                                                    }
                                                    catch (Exception)
                                                    {
                                                    }

                                                    #endregion

                                                    isAsserted = true;

                                                    try { var tyep = exitem.AddressEntry.AddressEntryUserType; }
                                                    catch (Exception) { }




                                                }
                                            }
                                            catch (Exception)
                                            {


                                            }
                                            #endregion

                                            // isAsserted is true whenever the entry was non-null,
                                            // so the outcome rests on the two type flags and an
                                            // SMTP entry test. Worked
                                            // case: a member whose user type is
                                            // olExchangeRemoteUserAddressEntry sets Olnewusr and
                                            // its SMTPAddress is passed on; a member matching
                                            // none of these tests adds nothing, and SMTPAddress is
                                            // not tried for it.
                                            if (isAsserted && (Olnewusr || OlLocalUsr || exitem.AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olSmtpAddressEntry))
                                            {
                                                // Only SMTPAddress is used for members, never
                                                // Address or Name, and only null is filtered out.
                                                var sendd = exitem.SMTPAddress;
                                                if (sendd != null)
                                                {
                                                    var email1 = sendd;

                                                    if (email1 != null)
                                                    {
                                                        add_address_to_list(email1, "Contact");
                                                    }
                                                }


                                            }




                                        }
                                        else
                                        {
                                            // Members without an address entry skip the type test
                                            // and are passed on by SMTPAddress whenever it is
                                            // non-null.
                                            if (exitem.SMTPAddress != null)
                                            {
                                                var email1 = exitem.SMTPAddress;

                                                if (email1 != null)
                                                {
                                                    add_address_to_list(email1, "Contact");
                                                }


                                            }
                                        }


                                    }
                                    catch (Exception ex)
                                    {
                                        // After logging, the catch tries SMTPAddress once more, so
                                        // a member whose address entry could not be read can still
                                        // be passed on.
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");


                                        // The retry has its own try, so a second failure is logged
                                        // and the loop still continues with the next member.
                                        try
                                        {
                                            if (exitem.SMTPAddress != null)
                                            {
                                                var email1 = exitem.SMTPAddress;

                                                if (email1 != null)
                                                {
                                                    add_address_to_list(email1, "Contact");
                                                }


                                            }

                                        }
                                        catch (Exception ex2)
                                        {
                                            // Both the first failure and the retry failure get
                                            // their own log entries.
                                            WriteLog(DateTime.Now.ToString() + "___" + ex2.Message + "\n" + ex2.StackTrace + "\n" + "______________________________________" + "\n\n\n");


                                        }



                                    }


                                }
                            }
                        }
                        #endregion

                    }
                }
                else if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.appointment".ToUpper()))
                {
                    // Appointments answer to m_BoolCalendar alone and tag every recipient
                    // Calendar, with no To, Cc or Bcc split, no Type filter and no sender values.
                    if (m_BoolCalendar)
                    {
                        // The typed view is used only for its Recipients collection.
                        RDOAppointmentItem itemApp = item as RDOAppointmentItem;



                        #region TO ........
                        {

                            // The query casts each entry to RDORecipient, and ToList reads the
                            // whole collection once before the loop; an exception during that read
                            // is outside the per-recipient try and ends the item.
                            List<Redemption.RDORecipient> recipients = (from Redemption.RDORecipient rec in itemApp.Recipients select rec).ToList();
                            #region new type
                            {

                                // Each recipient follows the distribution-list rule: an address
                                // entry must pass the user-type test, a missing entry falls back
                                // to SMTPAddress, and a failure is logged and retried through
                                // SMTPAddress.
                                foreach (RDORecipient recipient1 in recipients)
                                {
                                    try
                                    {
                                        // With an entry, the type test decides; without one, the
                                        // else branch passes SMTPAddress straight on.
                                        if (recipient1.AddressEntry != null)
                                        {
                                            #region 1
                                            // The flags are reset for every recipient and are set
                                            // only inside the guarded block that follows.
                                            bool isAsserted = false;
                                            bool Olnewusr = false;
                                            bool OlLocalUsr = false;


                                            try
                                            {
                                                if (recipient1.AddressEntry != null)
                                                {
                                                    isAsserted = true;

                                                    #region Error
                                                    // Each comparison has its own empty catch, so one
                                                    // failed read clears only its own flag.
                                                    try
                                                    {
                                                        if (recipient1.AddressEntry
                                                                        .AddressEntryUserType == 0)
                                                        { OlLocalUsr = true; }
                                                    }
                                                    catch (Exception)
                                                    {
                                                    }


                                                    try
                                                    {
                                                        if (recipient1.AddressEntry
                                                                        .AddressEntryUserType == rdoAddressEntryUserType
                                                                        .olExchangeRemoteUserAddressEntry)
                                                        {
                                                            Olnewusr = true;
                                                        }
                                                    }
                                                    catch (Exception)
                                                    {
                                                    }

                                                    #endregion


                                                    isAsserted = true;

                                                    try { var tyep = recipient1.AddressEntry.AddressEntryUserType; }
                                                    catch (Exception) { }



                                                }
                                            }
                                            catch (Exception)
                                            {


                                            }
                                            #endregion

                                            // A recipient passes when either comparison matched or
                                            // its entry is an SMTP entry; any other adds nothing, with no
                                            // SMTPAddress fallback.
                                            if (isAsserted && (Olnewusr || OlLocalUsr || recipient1.AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olSmtpAddressEntry))
                                            {
                                                var sendd = recipient1.SMTPAddress;
                                                if (sendd != null)
                                                {
                                                    var email1 = sendd;

                                                    if (email1 != null)
                                                    {
                                                        // There is no lst here, so two attendees sharing an
                                                        // SMTP address each cause a Calendar entry.
                                                        add_address_to_list(email1, "Calendar");
                                                    }
                                                }


                                            }




                                        }
                                        else
                                        {
                                            // Without an address entry the SMTP address is used
                                            // directly, if non-null.
                                            if (recipient1.SMTPAddress != null)
                                            {
                                                var email1 = recipient1.SMTPAddress;

                                                if (email1 != null)
                                                {
                                                    add_address_to_list(email1, "Calendar");
                                                }

                                            }
                                        }


                                    }
                                    catch (Exception ex)
                                    {
                                        // The error is logged first, then SMTPAddress is tried
                                        // once more in its own try.
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");

                                        // This retry is what still gives a Calendar entry for an
                                        // attendee whose address entry threw.
                                        try
                                        {
                                            if (recipient1.SMTPAddress != null)
                                            {
                                                var email1 = recipient1.SMTPAddress;

                                                if (email1 != null)
                                                {
                                                    add_address_to_list(email1, "Calendar");
                                                }

                                            }

                                        }
                                        catch (Exception ex2)
                                        {
                                            // A second failure is logged and the loop moves to the
                                            // next attendee.
                                            WriteLog(DateTime.Now.ToString() + "___" + ex2.Message + "\n" + ex2.StackTrace + "\n" + "______________________________________" + "\n\n\n");


                                        }



                                    }


                                }
                            }
                            #endregion


                        }
                        #endregion

                    }
                }
                else if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.meeting".ToUpper()))
                {
                    // Meeting items get the full From, To, Cc and Bcc treatment of mail, read
                    // through RDOMeetingItem and gated by the same four flags, not by
                    // m_BoolCalendar.
                    RDOMeetingItem itemEmail = item as RDOMeetingItem;




                    #region FROM ............
                    // From for meetings: Sender values first, then the flat sender and
                    // on-behalf-of values, one lst.
                    if (m_BoolFrom)
                    {
                        List<string> lst = new List<string>();
                        var addressSender = itemEmail.SenderEmailAddress;
                        var nameSender = itemEmail.SenderName;
                        var addressSendeOnBehalf = itemEmail.SentOnBehalfOfEmailAddress;
                        var nameSendeOnBehalf = itemEmail.SentOnBehalfOfName;

                        // The sender properties above are read before this check and outside any
                        // inner try, so their failure ends the item.
                        if (itemEmail.Sender != null)
                        {
                            var address = itemEmail.Sender.Address;
                            var name = itemEmail.Sender.Name;
                            var SMTPAddress = itemEmail.Sender.SMTPAddress;


                            if (address != null && address != "" && !lst.Contains(address))
                            {
                                lst.Add(address);
                                add_address_to_list(address, "From");
                            }
                            if (name != null && name != "" && !lst.Contains(name))
                            {
                                lst.Add(name);
                                add_address_to_list(name, "From");
                            }
                            if (SMTPAddress != null && SMTPAddress != "" && !lst.Contains(SMTPAddress))
                            {
                                lst.Add(SMTPAddress);
                                add_address_to_list(SMTPAddress, "From");
                            }
                        }

                        if (addressSender != null && addressSender != "" && !lst.Contains(addressSender))
                        {
                            lst.Add(addressSender);
                            add_address_to_list(addressSender, "From");
                        }
                        if (nameSender != null && nameSender != "" && !lst.Contains(nameSender))
                        {
                            lst.Add(nameSender);
                            add_address_to_list(nameSender, "From");
                        }
                        if (addressSendeOnBehalf != null && addressSendeOnBehalf != "" && !lst.Contains(addressSendeOnBehalf))
                        {
                            lst.Add(addressSendeOnBehalf);
                            add_address_to_list(addressSendeOnBehalf, "From");
                        }
                        if (nameSendeOnBehalf != null && nameSendeOnBehalf != "" && !lst.Contains(nameSendeOnBehalf))
                        {
                            lst.Add(nameSendeOnBehalf);
                            add_address_to_list(nameSendeOnBehalf, "From");
                        }

                    }
                    #endregion
                    #region TO ........
                    // To for meetings: Type 1 recipients, then the received-by names and the To
                    // text.
                    if (m_BoolTo)
                    {
                        List<string> lst = new List<string>();
                        foreach (RDORecipient recipient in itemEmail.Recipients)
                        {
                            // Type 1 is the value tagged To here, as in the mail branch.
                            if (recipient.Type == 1)
                            {
                                try
                                {


                                    var address = recipient.Address;
                                    var name = recipient.Name;
                                    var SMTPAddress = recipient.SMTPAddress;


                                    if (address != null && address != "" && !lst.Contains(address))
                                    {
                                        lst.Add(address);
                                        add_address_to_list(address, "To");
                                    }
                                    if (name != null && name != "" && !lst.Contains(name))
                                    {
                                        lst.Add(name);
                                        add_address_to_list(name, "To");
                                    }
                                    if (SMTPAddress != null && SMTPAddress != "" && !lst.Contains(SMTPAddress))
                                    {
                                        lst.Add(SMTPAddress);
                                        add_address_to_list(SMTPAddress, "To");
                                    }

                                }
                                catch (Exception ex)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                }
                            }
                        }

                        // Read after the loop and outside its try; an exception here skips Cc and
                        // Bcc of the meeting.
                        var to1 = itemEmail.ReceivedOnBehalfOfName;
                        var to2 = itemEmail.ReceivedByName;
                        var to3 = itemEmail.To;

                        if (to1 != null && to1 != "" && !lst.Contains(to1))
                        {
                            lst.Add(to1);
                            add_address_to_list(to1, "To");
                        }
                        if (to2 != null && to2 != "" && !lst.Contains(to2))
                        {
                            lst.Add(to2);
                            add_address_to_list(to2, "To");
                        }
                        if (to3 != null && to3 != "" && !lst.Contains(to3))
                        {
                            lst.Add(to3);
                            add_address_to_list(to3, "To");
                        }




                    }
                    #endregion
                    #region CC ........
                    // Cc for meetings: Type 2 recipients, then the CC text.
                    if (m_BoolCC)
                    {
                        List<string> lst = new List<string>();
                        foreach (RDORecipient recipient in itemEmail.Recipients)
                        {
                            if (recipient.Type == 2)
                            {
                                try
                                {

                                    var address = recipient.Address;
                                    var name = recipient.Name;
                                    var SMTPAddress = recipient.SMTPAddress;


                                    if (address != null && address != "" && !lst.Contains(address))
                                    {
                                        lst.Add(address);
                                        add_address_to_list(address, "Cc");
                                    }
                                    if (name != null && name != "" && !lst.Contains(name))
                                    {
                                        lst.Add(name);
                                        add_address_to_list(name, "Cc");
                                    }
                                    if (SMTPAddress != null && SMTPAddress != "" && !lst.Contains(SMTPAddress))
                                    {
                                        lst.Add(SMTPAddress);
                                        add_address_to_list(SMTPAddress, "Cc");
                                    }

                                }
                                catch (Exception ex)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                }
                            }
                        }
                        {
                            // The CC text is one string, compared whole against what the loop
                            // added.
                            var toAll = itemEmail.CC;
                            if (toAll != null && toAll != "" && !lst.Contains(toAll))
                            {
                                lst.Add(toAll);
                                add_address_to_list(toAll, "Cc");
                            }
                        }

                    }
                    #endregion
                    #region BCC ........
                    // Bcc for meetings: Type 3 recipients, then the BCC text.
                    if (m_BoolBCC)
                    {
                        List<string> lst = new List<string>();
                        foreach (RDORecipient recipient in itemEmail.Recipients)
                        {
                            if (recipient.Type == 3)
                            {
                                try
                                {

                                    var address = recipient.Address;
                                    var name = recipient.Name;
                                    var SMTPAddress = recipient.SMTPAddress;


                                    if (address != null && address != "" && !lst.Contains(address))
                                    {
                                        lst.Add(address);
                                        add_address_to_list(address, "Bcc");
                                    }
                                    if (name != null && name != "" && !lst.Contains(name))
                                    {
                                        lst.Add(name);
                                        add_address_to_list(name, "Bcc");
                                    }
                                    if (SMTPAddress != null && SMTPAddress != "" && !lst.Contains(SMTPAddress))
                                    {
                                        lst.Add(SMTPAddress);
                                        add_address_to_list(SMTPAddress, "Bcc");
                                    }

                                }
                                catch (Exception ex)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                }
                            }
                        }
                        {
                            // Read outside the loop's try; a failure here goes to the outer catch.
                            var toAll = itemEmail.BCC;
                            if (toAll != null && toAll != "" && !lst.Contains(toAll))
                            {
                                lst.Add(toAll);
                                add_address_to_list(toAll, "Bcc");
                            }
                        }

                    }
                    #endregion

                }
                else if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.TaskRequest".ToUpper()))
                {
                    // Task requests get the same four sections as mail through RDOTaskRequestItem;
                    // this branch must stay ahead of the IPM.task test, which would also match
                    // their class.
                    RDOTaskRequestItem itemEmail = item as RDOTaskRequestItem;



                    #region FROM ............
                    // From for task requests, gated by m_BoolFrom and not by m_BoolTask.
                    if (m_BoolFrom)
                    {
                        List<string> lst = new List<string>();
                        var addressSender = itemEmail.SenderEmailAddress;
                        var nameSender = itemEmail.SenderName;
                        var addressSendeOnBehalf = itemEmail.SentOnBehalfOfEmailAddress;
                        var nameSendeOnBehalf = itemEmail.SentOnBehalfOfName;

                        if (itemEmail.Sender != null)
                        {
                            var address = itemEmail.Sender.Address;
                            var name = itemEmail.Sender.Name;
                            var SMTPAddress = itemEmail.Sender.SMTPAddress;

                            if (address != null && address != "" && !lst.Contains(address))
                            {
                                lst.Add(address);
                                add_address_to_list(address, "From");
                            }
                            if (name != null && name != "" && !lst.Contains(name))
                            {
                                lst.Add(name);
                                add_address_to_list(name, "From");
                            }
                            if (SMTPAddress != null && SMTPAddress != "" && !lst.Contains(SMTPAddress))
                            {
                                lst.Add(SMTPAddress);
                                add_address_to_list(SMTPAddress, "From");
                            }
                        }

                        if (addressSender != null && addressSender != "" && !lst.Contains(addressSender))
                        {
                            lst.Add(addressSender);
                            add_address_to_list(addressSender, "From");
                        }
                        if (nameSender != null && nameSender != "" && !lst.Contains(nameSender))
                        {
                            lst.Add(nameSender);
                            add_address_to_list(nameSender, "From");
                        }
                        if (addressSendeOnBehalf != null && addressSendeOnBehalf != "" && !lst.Contains(addressSendeOnBehalf))
                        {
                            lst.Add(addressSendeOnBehalf);
                            add_address_to_list(addressSendeOnBehalf, "From");
                        }
                        if (nameSendeOnBehalf != null && nameSendeOnBehalf != "" && !lst.Contains(nameSendeOnBehalf))
                        {
                            lst.Add(nameSendeOnBehalf);
                            add_address_to_list(nameSendeOnBehalf, "From");
                        }

                    }
                    #endregion
                    #region TO ........
                    // To for task requests: Type 1 recipients, then the received-by names and the
                    // To text.
                    if (m_BoolTo)
                    {
                        List<string> lst = new List<string>();
                        foreach (RDORecipient recipient in itemEmail.Recipients)
                        {
                            if (recipient.Type == 1)
                            {
                                try
                                {
                                    var address = recipient.Address;
                                    var name = recipient.Name;
                                    var SMTPAddress = recipient.SMTPAddress;

                                    if (address != null && address != "" && !lst.Contains(address))
                                    {
                                        lst.Add(address);
                                        add_address_to_list(address, "To");
                                    }
                                    if (name != null && name != "" && !lst.Contains(name))
                                    {
                                        lst.Add(name);
                                        add_address_to_list(name, "To");
                                    }
                                    if (SMTPAddress != null && SMTPAddress != "" && !lst.Contains(SMTPAddress))
                                    {
                                        lst.Add(SMTPAddress);
                                        add_address_to_list(SMTPAddress, "To");
                                    }

                                }
                                catch (Exception ex)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                }
                            }
                        }

                        // Read outside the loop's try, so a failure ends the item before Cc and
                        // Bcc.
                        var to1 = itemEmail.ReceivedOnBehalfOfName;
                        var to2 = itemEmail.ReceivedByName;
                        var to3 = itemEmail.To;

                        if (to1 != null && to1 != "" && !lst.Contains(to1))
                        {
                            lst.Add(to1);
                            add_address_to_list(to1, "To");
                        }
                        if (to2 != null && to2 != "" && !lst.Contains(to2))
                        {
                            lst.Add(to2);
                            add_address_to_list(to2, "To");
                        }
                        if (to3 != null && to3 != "" && !lst.Contains(to3))
                        {
                            lst.Add(to3);
                            add_address_to_list(to3, "To");
                        }



                    }
                    #endregion
                    #region CC ........
                    // Cc for task requests: Type 2 recipients, then the CC text, sharing one lst.
                    if (m_BoolCC)
                    {
                        List<string> lst = new List<string>();
                        foreach (RDORecipient recipient in itemEmail.Recipients)
                        {
                            if (recipient.Type == 2)
                            {
                                try
                                {

                                    var address = recipient.Address;
                                    var name = recipient.Name;
                                    var SMTPAddress = recipient.SMTPAddress;


                                    if (address != null && address != "" && !lst.Contains(address))
                                    {
                                        lst.Add(address);
                                        add_address_to_list(address, "Cc");
                                    }
                                    if (name != null && name != "" && !lst.Contains(name))
                                    {
                                        lst.Add(name);
                                        add_address_to_list(name, "Cc");
                                    }
                                    if (SMTPAddress != null && SMTPAddress != "" && !lst.Contains(SMTPAddress))
                                    {
                                        lst.Add(SMTPAddress);
                                        add_address_to_list(SMTPAddress, "Cc");
                                    }

                                }
                                catch (Exception ex)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                }
                            }
                        }
                        {
                            var toAll = itemEmail.CC;
                            if (toAll != null && toAll != "" && !lst.Contains(toAll))
                            {
                                lst.Add(toAll);
                                add_address_to_list(toAll, "Cc");
                            }
                        }

                    }
                    #endregion
                    #region BCC ........
                    // Bcc for task requests: Type 3 recipients, then the BCC text.
                    if (m_BoolBCC)
                    {
                        List<string> lst = new List<string>();
                        foreach (RDORecipient recipient in itemEmail.Recipients)
                        {
                            if (recipient.Type == 3)
                            {
                                try
                                {

                                    var address = recipient.Address;
                                    var name = recipient.Name;
                                    var SMTPAddress = recipient.SMTPAddress;


                                    if (address != null && address != "" && !lst.Contains(address))
                                    {
                                        lst.Add(address);
                                        add_address_to_list(address, "Bcc");
                                    }
                                    if (name != null && name != "" && !lst.Contains(name))
                                    {
                                        lst.Add(name);
                                        add_address_to_list(name, "Bcc");
                                    }
                                    if (SMTPAddress != null && SMTPAddress != "" && !lst.Contains(SMTPAddress))
                                    {
                                        lst.Add(SMTPAddress);
                                        add_address_to_list(SMTPAddress, "Bcc");
                                    }

                                }
                                catch (Exception ex)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                }
                            }
                        }
                        {
                            // The BCC text is the last value this branch can pass on.
                            var toAll = itemEmail.BCC;
                            if (toAll != null && toAll != "" && !lst.Contains(toAll))
                            {
                                lst.Add(toAll);
                                add_address_to_list(toAll, "Bcc");
                            }
                        }

                    }
                    #endregion

                }
                else if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.task".ToUpper()))
                {
                    // Reached only for classes containing IPM.TASK but not IPM.TASKREQUEST, since
                    // task requests are taken by the branch above; m_BoolTask alone gates it.
                    if (m_BoolTask)
                    {
                        // Like appointments, tasks yield only recipient SMTP addresses, here
                        // tagged Task.
                        RDOTaskItem itemApp = item as RDOTaskItem;
                        #region TO ........
                        {

                            // ToList reads all recipients before the loop, outside the
                            // per-recipient try, so a failure while reading ends the item.
                            List<Redemption.RDORecipient> recipients = (from Redemption.RDORecipient rec in itemApp.Recipients select rec).ToList();
                            #region new type
                            {

                                // Each recipient goes through the same entry test, fallback and
                                // retry as appointment attendees.
                                foreach (RDORecipient recipient1 in recipients)
                                {
                                    try
                                    {
                                        if (recipient1.AddressEntry != null)
                                        {
                                            #region 1
                                            bool isAsserted = false;
                                            bool Olnewusr = false;
                                            bool OlLocalUsr = false;


                                            try
                                            {
                                                if (recipient1.AddressEntry != null)
                                                {
                                                    isAsserted = true;

                                                    #region Error
                                                    try
                                                    {
                                                        if (recipient1.AddressEntry
                                                                        .AddressEntryUserType == 0)
                                                        { OlLocalUsr = true; }
                                                    }
                                                    catch (Exception)
                                                    {
                                                    }


                                                    try
                                                    {
                                                        if (recipient1.AddressEntry
                                                                        .AddressEntryUserType == rdoAddressEntryUserType
                                                                        .olExchangeRemoteUserAddressEntry)
                                                        {
                                                            Olnewusr = true;
                                                        }
                                                    }
                                                    catch (Exception)
                                                    {
                                                    }

                                                    #endregion


                                                    isAsserted = true;

                                                    try { var tyep = recipient1.AddressEntry.AddressEntryUserType; }
                                                    catch (Exception) { }




                                                }
                                            }
                                            catch (Exception)
                                            {


                                            }
                                            #endregion

                                            // Either comparison having matched, or an SMTP entry,
                                            // lets the SMTP address through; otherwise nothing is
                                            // added for this recipient.
                                            if (isAsserted && (Olnewusr || OlLocalUsr || recipient1.AddressEntry.AddressEntryUserType == rdoAddressEntryUserType.olSmtpAddressEntry))
                                            {
                                                var sendd = recipient1.SMTPAddress;
                                                if (sendd != null)
                                                {
                                                    var email1 = sendd;

                                                    if (email1 != null)
                                                    {
                                                        // No lst is kept, so repeated addresses each produce
                                                        // a Task entry.
                                                        add_address_to_list(email1, "Task");
                                                    }
                                                }


                                            }




                                        }
                                        else
                                        {
                                            // Without an address entry the SMTP address is passed
                                            // on directly when non-null.
                                            if (recipient1.SMTPAddress != null)
                                            {
                                                var email1 = recipient1.SMTPAddress;

                                                if (email1 != null)
                                                {
                                                    add_address_to_list(email1, "Task");
                                                }

                                            }
                                        }


                                    }
                                    catch (Exception ex)
                                    {
                                        // The failure is logged, then SMTPAddress is tried once
                                        // more.
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");

                                        // The retry's own try keeps a second failure from ending
                                        // the loop.
                                        try
                                        {
                                            if (recipient1.SMTPAddress != null)
                                            {
                                                var email1 = recipient1.SMTPAddress;

                                                if (email1 != null)
                                                {
                                                    add_address_to_list(email1, "Task");
                                                }

                                            }

                                        }
                                        catch (Exception ex2)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex2.Message + "\n" + ex2.StackTrace + "\n" + "______________________________________" + "\n\n\n");


                                        }



                                    }


                                }
                            }
                            #endregion

                        }
                        #endregion

                    }
                }
                else
                {
                    // Any message class not matched above is read as RDOMail and put through the
                    // same four sections as a note.
                    RDOMail itemEmail = item as RDOMail;


                    #region FROM ............
                    // From for the fallback branch, identical in order and duplicate rules to the
                    // mail branch.
                    if (m_BoolFrom)
                    {
                        List<string> lst = new List<string>();
                        var addressSender = itemEmail.SenderEmailAddress;
                        var nameSender = itemEmail.SenderName;
                        var addressSendeOnBehalf = itemEmail.SentOnBehalfOfEmailAddress;
                        var nameSendeOnBehalf = itemEmail.SentOnBehalfOfName;

                        if (itemEmail.Sender != null)
                        {
                            var address = itemEmail.Sender.Address;
                            var name = itemEmail.Sender.Name;
                            var SMTPAddress = itemEmail.Sender.SMTPAddress;

                            if (address != null && address != "" && !lst.Contains(address))
                            {
                                lst.Add(address);
                                add_address_to_list(address, "From");
                            }
                            if (name != null && name != "" && !lst.Contains(name))
                            {
                                lst.Add(name);
                                add_address_to_list(name, "From");
                            }
                            if (SMTPAddress != null && SMTPAddress != "" && !lst.Contains(SMTPAddress))
                            {
                                lst.Add(SMTPAddress);
                                add_address_to_list(SMTPAddress, "From");
                            }
                        }

                        if (addressSender != null && addressSender != "" && !lst.Contains(addressSender))
                        {
                            lst.Add(addressSender);
                            add_address_to_list(addressSender, "From");
                        }
                        if (nameSender != null && nameSender != "" && !lst.Contains(nameSender))
                        {
                            lst.Add(nameSender);
                            add_address_to_list(nameSender, "From");
                        }
                        if (addressSendeOnBehalf != null && addressSendeOnBehalf != "" && !lst.Contains(addressSendeOnBehalf))
                        {
                            lst.Add(addressSendeOnBehalf);
                            add_address_to_list(addressSendeOnBehalf, "From");
                        }
                        if (nameSendeOnBehalf != null && nameSendeOnBehalf != "" && !lst.Contains(nameSendeOnBehalf))
                        {
                            lst.Add(nameSendeOnBehalf);
                            add_address_to_list(nameSendeOnBehalf, "From");
                        }

                    }
                    #endregion
                    #region TO ........
                    // To for the fallback branch: Type 1 recipients, then the received-by names
                    // and the To text.
                    if (m_BoolTo)
                    {
                        List<string> lst = new List<string>();
                        foreach (RDORecipient recipient in itemEmail.Recipients)
                        {
                            if (recipient.Type == 1)
                            {
                                try
                                {
                                    var address = recipient.Address;
                                    var name = recipient.Name;
                                    var SMTPAddress = recipient.SMTPAddress;

                                    if (address != null && address != "" && !lst.Contains(address))
                                    {
                                        lst.Add(address);
                                        add_address_to_list(address, "To");
                                    }
                                    if (name != null && name != "" && !lst.Contains(name))
                                    {
                                        lst.Add(name);
                                        add_address_to_list(name, "To");
                                    }
                                    if (SMTPAddress != null && SMTPAddress != "" && !lst.Contains(SMTPAddress))
                                    {
                                        lst.Add(SMTPAddress);
                                        add_address_to_list(SMTPAddress, "To");
                                    }

                                }
                                catch (Exception ex)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                }
                            }
                        }

                        // Read outside the loop's try; an exception here ends the item before Cc
                        // and Bcc.
                        var to1 = itemEmail.ReceivedOnBehalfOfName;
                        var to2 = itemEmail.ReceivedByName;
                        var to3 = itemEmail.To;

                        if (to1 != null && to1 != "" && !lst.Contains(to1))
                        {
                            lst.Add(to1);
                            add_address_to_list(to1, "To");
                        }
                        if (to2 != null && to2 != "" && !lst.Contains(to2))
                        {
                            lst.Add(to2);
                            add_address_to_list(to2, "To");
                        }
                        if (to3 != null && to3 != "" && !lst.Contains(to3))
                        {
                            lst.Add(to3);
                            add_address_to_list(to3, "To");
                        }

                    }
                    #endregion
                    #region CC ........
                    // Cc for the fallback branch: Type 2 recipients, then the CC text.
                    if (m_BoolCC)
                    {
                        List<string> lst = new List<string>();
                        foreach (RDORecipient recipient in itemEmail.Recipients)
                        {
                            if (recipient.Type == 2)
                            {
                                try
                                {

                                    var address = recipient.Address;
                                    var name = recipient.Name;
                                    var SMTPAddress = recipient.SMTPAddress;

                                    if (address != null && address != "" && !lst.Contains(address))
                                    {
                                        lst.Add(address);
                                        add_address_to_list(address, "Cc");
                                    }
                                    if (name != null && name != "" && !lst.Contains(name))
                                    {
                                        lst.Add(name);
                                        add_address_to_list(name, "Cc");
                                    }
                                    if (SMTPAddress != null && SMTPAddress != "" && !lst.Contains(SMTPAddress))
                                    {
                                        lst.Add(SMTPAddress);
                                        add_address_to_list(SMTPAddress, "Cc");
                                    }

                                }
                                catch (Exception ex)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                }
                            }
                        }
                        {
                            var toAll = itemEmail.CC;
                            if (toAll != null && toAll != "" && !lst.Contains(toAll))
                            {
                                lst.Add(toAll);
                                add_address_to_list(toAll, "Cc");
                            }
                        }

                    }
                    #endregion
                    #region BCC ........
                    // Bcc for the fallback branch: Type 3 recipients, then the BCC text.
                    if (m_BoolBCC)
                    {
                        List<string> lst = new List<string>();
                        foreach (RDORecipient recipient in itemEmail.Recipients)
                        {
                            if (recipient.Type == 3)
                            {
                                try
                                {

                                    var address = recipient.Address;
                                    var name = recipient.Name;
                                    var SMTPAddress = recipient.SMTPAddress;

                                    if (address != null && address != "" && !lst.Contains(address))
                                    {
                                        lst.Add(address);
                                        add_address_to_list(address, "Bcc");
                                    }
                                    if (name != null && name != "" && !lst.Contains(name))
                                    {
                                        lst.Add(name);
                                        add_address_to_list(name, "Bcc");
                                    }
                                    if (SMTPAddress != null && SMTPAddress != "" && !lst.Contains(SMTPAddress))
                                    {
                                        lst.Add(SMTPAddress);
                                        add_address_to_list(SMTPAddress, "Bcc");
                                    }

                                }
                                catch (Exception ex)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                }
                            }
                        }
                        {
                            // The BCC text is read outside the loop's try, so a failure here goes
                            // to the outer catch.
                            var toAll = itemEmail.BCC;
                            if (toAll != null && toAll != "" && !lst.Contains(toAll))
                            {
                                lst.Add(toAll);
                                add_address_to_list(toAll, "Bcc");
                            }
                        }

                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // The outer catch logs and returns normally, so the caller sees no exception, and
                // entries already passed on for this item are kept.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
            }
        }

        #endregion
    }
}
