/*
 * Sorts one mailbox item by its message class and passes every email address found on it to
 * add_address_to_list, with a label naming where it came from: From, To, Cc, Bcc, Contact,
 * Calendar or Task. The class test is a case-insensitive substring match tried in a fixed order,
 * and only the first branch that matches runs. Each branch reads the item through the matching
 * Redemption interface and checks the form's m_Bool flags to decide which parts to collect. A
 * failure on one recipient is written with WriteLog and followed by a simpler second read, so one
 * bad entry does not stop the loop; any other failure ends the call in a single outer handler that
 * also logs.
 */
using System;
using System.Windows.Forms;

namespace BelsaNor
{
    public partial class MigrationLevel : Form
    {
        /// <summary>
        /// Takes the item as object so any Redemption item type can be passed in. MessageClass is
        /// read through dynamic binding, so a null item or an object without that property raises a
        /// binder exception; the outer catch logs it and nothing is thrown to the caller. The
        /// method returns nothing. Its only effects are the add_address_to_list calls and the log
        /// entries. Each call runs at most one class branch, and in the mail-like branches the
        /// sender, To, Cc and Bcc parts always run in that order.
        /// </summary>
        public void GetEmailAndAddEX1(object item)
        {
            // Sender state for the IPM.note branch. flag records that a Sender entry exists,
            // extypecheck that it is an Exchange user, and flag2 that it is an Exchange remote
            // user. All three are set to false at the start of the From block, so nothing from an
            // earlier call carries over.
            bool flag;
            bool extypecheck;
            bool flag2;
            // text and text2 are scratch slots shared by every branch. Each is assigned just
            // before it is read, so no address carries over from one recipient to the next. text2
            // only ever holds a copy of text.
            string text;
            string text2;

            // Assigned only in the IPM.note branch. The other branches declare their own typed
            // locals for post, meeting and task request items.
            Redemption.RDOMail rdoMail;
            try
            {
                // Both the class string and the literal are upper-cased, so case is ignored.
                // Because the test is Contains and not a prefix match, any class that holds
                // IPM.NOTE anywhere in it enters this branch, for example a derived class such as
                // IPM.Note.Custom. Each else-if below reads MessageClass again through dynamic
                // dispatch, so an item that matches none of the eight tests costs eight property
                // reads and then produces no output.
                if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.note".ToUpper()))
                {
                    // The as cast gives null when the item is not an RDOMail. The first access to
                    // it outside an inner handler then throws, and the outer catch logs the error
                    // and abandons the rest of this item.
                    rdoMail = item as Redemption.RDOMail;
                    // m_BoolFrom controls only the sender part. When it is false this block is
                    // skipped, and the To, Cc and Bcc blocks below still run on their own flags.
                    if (this.m_BoolFrom)
                    {
                        // The flags carry the results of the sender probes out of their try
                        // blocks. A probe that throws leaves its flag false, which counts as "not
                        // that type" in the test below.
                        flag = false;
                        extypecheck = false;
                        flag2 = false;

                        try
                        {
                            // A missing Sender leaves all three flags false, so only
                            // SenderEmailAddress below can add a From address. Any exception while
                            // reading Sender is swallowed by the enclosing catch and has the same
                            // effect.
                            if (rdoMail.Sender != null)
                            {
                                flag = true;

                                // Each type comparison has its own try, so if AddressEntryUserType
                                // fails on the first read, the second comparison is still tried.
                                // Failures in both are ignored and not logged.
                                try
                                {
                                    // Compares against the Exchange directory user type of the
                                    // Redemption address entry.
                                    if (rdoMail.Sender.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeUserAddressEntry)
                                    {
                                        extypecheck = true;
                                    }
                                }
                                catch (Exception ex)
                                {
                                }
                                // This second probe is independent of the first. A sender can
                                // match at most one of the two types, because both compare the
                                // same property against different values.
                                try
                                {
                                    // Compares against the Exchange remote user type.
                                    if (rdoMail.Sender.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                                    {
                                        flag2 = true;
                                    }
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }

                        // && binds tighter than ||, so this reads (flag && flag2) || extypecheck.
                        // flag2 can only be set after flag is true, so the sender qualifies when
                        // it is an Exchange user or an Exchange remote user. Example: an Exchange
                        // user sets flag and extypecheck, giving false || true = true. An SMTP
                        // sender sets only flag, giving (true && false) || false = false, so
                        // Sender.Address is not read.
                        if (flag && flag2 || extypecheck)
                        {
                            // This read has no inner try. If Sender.Address throws, control goes
                            // to the outer catch, which logs the error and skips everything left
                            // for this item: SenderEmailAddress and all recipient blocks.
                            text = rdoMail.Sender.Address;
                            text2 = text;
                            // Only null is filtered out. The string goes to add_address_to_list
                            // exactly as read, with no trimming or format check here.
                            if (text2 != null)
                            {
                                string currentAdd = text2;
                                add_address_to_list(currentAdd, "From");
                            }
                        }

                        // SenderEmailAddress is added whenever it is non-null, whatever the sender
                        // type. An Exchange sender therefore reaches add_address_to_list twice
                        // under From, once from Sender.Address and once from this property, and
                        // the two strings may be equal. This method does not remove duplicates.
                        text = rdoMail.SenderEmailAddress;
                        text2 = text;
                        if (text2 != null)
                        {
                            string currentEmail = text2;
                            add_address_to_list(currentEmail, "From");
                        }
                    }

                    // The To, Cc and Bcc blocks each walk the whole Recipients collection and keep
                    // only their own Type. With all three flags on, a message with N recipients is
                    // enumerated three times. Each recipient is handled in at most one of the
                    // passes.
                    if (this.m_BoolTo)
                    {
                        foreach (Redemption.RDORecipient rdORecipient2 in rdoMail.Recipients)
                        {
                            // In the MAPI recipient kinds, 1 is To, 2 is Cc and 3 is Bcc, matching
                            // the labels used in the three blocks.
                            if (rdORecipient2.Type == 1)
                            {
                                // This try covers all reads for one recipient. An exception is
                                // logged and followed by a retry that reads only SMTPAddress, so a
                                // failing recipient never ends the loop or the method.
                                try
                                {
                                    // With a resolved address entry, the entry's user type decides
                                    // whether the recipient counts. Without one, the else branch
                                    // below takes the SMTP address directly.
                                    if (rdORecipient2.AddressEntry != null)
                                    {
                                        // A To recipient is accepted when its entry is plain SMTP,
                                        // an Exchange user or an Exchange remote user. Any other
                                        // entry type, such as an Exchange distribution list, is
                                        // skipped without a log entry. Each comparison reads
                                        // AddressEntry again, so a failure on any of those reads
                                        // jumps to the logging catch below.
                                        if (rdORecipient2.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olSmtpAddressEntry
                                            || rdORecipient2.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeUserAddressEntry
                                            || rdORecipient2.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                                        {
                                            // The recipient's own SMTPAddress is recorded for all
                                            // three accepted types, not the Address of the entry,
                                            // so the From block and this block draw on different
                                            // properties.
                                            text = rdORecipient2.SMTPAddress;
                                            text2 = text;
                                            if (text2 != null)
                                            {
                                                string currentAdd = text2;
                                                add_address_to_list(currentAdd, "To");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // No entry means no type to check, so any non-null
                                        // SMTPAddress is accepted as To.
                                        if (rdORecipient2.SMTPAddress != null)
                                        {
                                            string currentAdd = rdORecipient2.SMTPAddress;
                                            add_address_to_list(currentAdd, "To");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // The log record is the current time, a ___ separator, the
                                    // exception message, a newline, the stack trace, and then a
                                    // rule line with blank lines after it. DateTime.Now.ToString()
                                    // uses the current culture's format, so timestamps look
                                    // different on machines with different regional settings.
                                    string[] value = new string[]
                                    {
                                        DateTime.Now.ToString(),
                                        "___",
                                        ex.Message,
                                        "\n",
                                        ex.StackTrace,
                                        "\n______________________________________\n\n\n"
                                    };

                                    // The record is joined into one string before WriteLog
                                    // receives it, so each failure produces a single write.
                                    WriteLog(string.Concat(value));

                                    // Retry path: after logging, SMTPAddress is read alone with no
                                    // type filter. Example: if reading AddressEntryUserType throws
                                    // for a To recipient, the type test never finishes. If
                                    // SMTPAddress still reads, the address is added here anyway,
                                    // so a failed type read widens what is collected rather than
                                    // dropping the recipient.
                                    try
                                    {
                                        if (rdORecipient2.SMTPAddress != null)
                                        {
                                            string currentAdd = rdORecipient2.SMTPAddress;
                                            add_address_to_list(currentAdd, "To");
                                        }
                                    }
                                    catch (Exception ex2)
                                    {
                                        // If the retry fails too, a second record is logged and
                                        // nothing is added for this recipient. The foreach then
                                        // moves on to the next one.
                                        string[] value2 = new string[]
                                        {
                                            DateTime.Now.ToString(),
                                            "___",
                                            ex2.Message,
                                            "\n",
                                            ex2.StackTrace,
                                            "\n______________________________________\n\n\n"
                                        };

                                        WriteLog(string.Concat(value2));
                                    }
                                }
                            }
                        }
                    }

                    // Cc collection, controlled by m_BoolCC alone and independent of the To and
                    // Bcc flags.
                    if (this.m_BoolCC)
                    {
                        foreach (Redemption.RDORecipient rdORecipient3 in rdoMail.Recipients)
                        {
                            // Only Type 2 recipients are handled in this pass. Others are passed
                            // over after the Type read.
                            if (rdORecipient3.Type == 2)
                            {
                                try
                                {
                                    // Only the AddressEntry read here, and the SMTPAddress reads
                                    // further down, can reach the logging catch. Failures of the
                                    // type reads inside the inner try blocks are swallowed and
                                    // only leave the flags false.
                                    if (rdORecipient3.AddressEntry != null)
                                    {
                                        // Per-recipient flags, declared inside the loop body and
                                        // so fresh for each recipient. flag3e records that an
                                        // entry exists, flag4 an Exchange user, flag4e an Exchange
                                        // remote user.
                                        bool flag3e = false;
                                        bool flag4 = false;
                                        bool flag4e = false;

                                        // The probes run inside a try whose catch is empty.
                                        // Whatever fails in here is neither logged nor retried; it
                                        // leaves the flags as they were when it failed.
                                        try
                                        {
                                            if (rdORecipient3.AddressEntry != null)
                                            {
                                                flag3e = true;

                                                try
                                                {
                                                    // Exchange user probe. A throw here leaves flag4
                                                    // false, and the remote-user probe still runs.
                                                    if (rdORecipient3.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeUserAddressEntry)
                                                    {
                                                        flag4 = true;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                }
                                                try
                                                {
                                                    // Exchange remote user probe, tried even when the
                                                    // previous probe threw.
                                                    if (rdORecipient3.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                                                    {
                                                        flag4e = true;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                }

                                                flag3e = true;

                                                try
                                                {
                                                    Redemption.rdoAddressEntryUserType addressType = rdORecipient3.AddressEntry.AddressEntryUserType;
                                                }
                                                catch (Exception ex)
                                                {
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                        }

                                        // This parses as (flag3e && flag4e) || flag4 || an SMTP
                                        // type test. flag4e is only set after flag3e, so the
                                        // result is true for Exchange users, Exchange remote users
                                        // and plain SMTP entries, as in the To block.
                                        if (flag3e && flag4e || flag4 || rdORecipient3.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olSmtpAddressEntry)
                                        {
                                            // As in the To block, the recipient's SMTPAddress is
                                            // what gets recorded, and null is the only value
                                            // dropped.
                                            text = rdORecipient3.SMTPAddress;
                                            text2 = text;
                                            if (text2 != null)
                                            {
                                                string currentAdd = text2;
                                                add_address_to_list(currentAdd, "Cc");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // When there is no address entry, any non-null SMTPAddress
                                        // is recorded as Cc without a type test.
                                        if (rdORecipient3.SMTPAddress != null)
                                        {
                                            string currentAdd = rdORecipient3.SMTPAddress;
                                            add_address_to_list(currentAdd, "Cc");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Same log record layout as every other handler in this
                                    // method, so all entries in the log parse the same way.
                                    string[] value3 = new string[]
                                    {
                                        DateTime.Now.ToString(),
                                        "___",
                                        ex.Message,
                                        "\n",
                                        ex.StackTrace,
                                        "\n______________________________________\n\n\n"
                                    };

                                    WriteLog(string.Concat(value3));

                                    // Retry after logging, reading only SMTPAddress. For a Cc
                                    // recipient that has an AddressEntry, this is the only path
                                    // that records it without the Exchange-type test.
                                    try
                                    {
                                        if (rdORecipient3.SMTPAddress != null)
                                        {
                                            string currentAdd = rdORecipient3.SMTPAddress;
                                            add_address_to_list(currentAdd, "Cc");
                                        }
                                    }
                                    catch (Exception ex2)
                                    {
                                        // A second failure is logged separately and the loop
                                        // continues with the next recipient.
                                        string[] value4 = new string[]
                                        {
                                            DateTime.Now.ToString(),
                                            "___",
                                            ex2.Message,
                                            "\n",
                                            ex2.StackTrace,
                                            "\n______________________________________\n\n\n"
                                        };

                                        WriteLog(string.Concat(value4));
                                    }
                                }
                            }
                        }
                    }

                    // Bcc collection follows the Cc pattern, keyed on Type 3 with the label Bcc
                    // and its own flag names.
                    if (this.m_BoolBCC)
                    {
                        foreach (Redemption.RDORecipient rdORecipient4 in rdoMail.Recipients)
                        {
                            // Type 3 selects Bcc recipients. Others are skipped after the Type
                            // read.
                            if (rdORecipient4.Type == 3)
                            {
                                try
                                {
                                    // When an entry exists, it is probed for Exchange types.
                                    // Otherwise the else branch records the SMTP address directly.
                                    if (rdORecipient4.AddressEntry != null)
                                    {
                                        // flag3ef marks an existing entry, flag4ef an Exchange
                                        // user, flag4ef2 an Exchange remote user. They are reset
                                        // per recipient because they are declared in the loop
                                        // body.
                                        bool flag3ef = false;
                                        bool flag4ef = false;
                                        bool flag4ef2 = false;

                                        try
                                        {
                                            if (rdORecipient4.AddressEntry != null)
                                            {
                                                flag3ef = true;

                                                try
                                                {
                                                    // A failure here is swallowed and leaves flag4ef
                                                    // false. The remote-user probe below still runs.
                                                    if (rdORecipient4.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeUserAddressEntry)
                                                    {
                                                        flag4ef = true;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                }
                                                try
                                                {
                                                    // The remote-user probe is independent of the user
                                                    // probe above it.
                                                    if (rdORecipient4.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                                                    {
                                                        flag4ef2 = true;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                }

                                                flag3ef = true;

                                                try
                                                {
                                                    Redemption.rdoAddressEntryUserType addressType = rdORecipient4.AddressEntry.AddressEntryUserType;
                                                }
                                                catch (Exception ex)
                                                {
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                        }
                                        // Parses as (flag3ef && flag4ef2) || flag4ef || an SMTP
                                        // type test. Example: a remote user gives (true && true)
                                        // || false = true and is added. An SMTP-type entry passes
                                        // the type test and is added, as in the Cc block.
                                        if (flag3ef && flag4ef2 || flag4ef || rdORecipient4.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olSmtpAddressEntry)
                                        {
                                            // The SMTPAddress read here can throw, and that
                                            // failure goes to the logging catch and its retry
                                            // below.
                                            text = rdORecipient4.SMTPAddress;
                                            text2 = text;
                                            if (text2 != null)
                                            {
                                                string currentAdd = text2;
                                                add_address_to_list(currentAdd, "Bcc");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // No entry: any non-null SMTPAddress is recorded as Bcc.
                                        if (rdORecipient4.SMTPAddress != null)
                                        {
                                            string currentAdd = rdORecipient4.SMTPAddress;
                                            add_address_to_list(currentAdd, "Bcc");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Logs the failure for this Bcc recipient before the simpler
                                    // retry below.
                                    string[] value5 = new string[]
                                    {
                                        DateTime.Now.ToString(),
                                        "___",
                                        ex.Message,
                                        "\n",
                                        ex.StackTrace,
                                        "\n______________________________________\n\n\n"
                                    };

                                    WriteLog(string.Concat(value5));

                                    // The retry reads SMTPAddress with no type filter, so an
                                    // Exchange-type read that failed does not keep the recipient
                                    // out.
                                    try
                                    {
                                        if (rdORecipient4.SMTPAddress != null)
                                        {
                                            string currentAdd = rdORecipient4.SMTPAddress;
                                            add_address_to_list(currentAdd, "Bcc");
                                        }
                                    }
                                    catch (Exception ex2)
                                    {
                                        // If the retry also fails, only the log records it. The
                                        // next Bcc recipient is still processed.
                                        string[] value6 = new string[]
                                        {
                                            DateTime.Now.ToString(),
                                            "___",
                                            ex2.Message,
                                            "\n",
                                            ex2.StackTrace,
                                            "\n______________________________________\n\n\n"
                                        };

                                        WriteLog(string.Concat(value6));
                                    }
                                }
                            }
                        }
                    }
                }
                else if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.post".ToUpper()))
                {
                    // Post items are handled like mail: sender first, then To, Cc and Bcc, each
                    // gated by the same m_Bool flags and using the same labels. A post's addresses
                    // therefore cannot be told apart from a mail's by label. A failed cast gives
                    // null, and the first unguarded access sends control to the outer catch.
                    Redemption.RDOPostItem rdoPost = item as Redemption.RDOPostItem;
                    // Same sender gate as the mail branch. It is skipped entirely when m_BoolFrom
                    // is false.
                    if (this.m_BoolFrom)
                    {
                        // flag5 records that a sender exists, flag6 an Exchange user, flag7 an
                        // Exchange remote user. They play the same roles as flag, extypecheck and
                        // flag2 in the mail branch.
                        bool flag5 = false;
                        bool flag6 = false;
                        bool flag7 = false;

                        try
                        {
                            // A null Sender, or a throw while reading it, leaves all three flags
                            // false. Only SenderEmailAddress can then add a From address.
                            if (rdoPost.Sender != null)
                            {
                                flag5 = true;

                                // The two type probes have separate try blocks, so one failing
                                // read does not prevent the other.
                                try
                                {
                                    if (rdoPost.Sender.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeUserAddressEntry)
                                    {
                                        flag6 = true;
                                    }
                                }
                                catch (Exception ex)
                                {
                                }
                                try
                                {
                                    if (rdoPost.Sender.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                                    {
                                        flag7 = true;
                                    }
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }

                        // Reads as (flag5 && flag7) || flag6. flag7 is only set once flag5 is
                        // true, so the sender qualifies when it is an Exchange user or an Exchange
                        // remote user, the same rule as for mail.
                        if (flag5 && flag7 || flag6)
                        {
                            // Unguarded read. A throw here skips SenderEmailAddress and all of
                            // this post's recipients, and the outer catch logs it.
                            text = rdoPost.Sender.Address;
                            text2 = text;
                            if (text2 != null)
                            {
                                string currentAdd = text2;
                                add_address_to_list(currentAdd, "From");
                            }
                        }

                        // Added whenever it is non-null, regardless of sender type. An Exchange
                        // sender can produce two From entries for one post.
                        text = rdoPost.SenderEmailAddress;
                        text2 = text;
                        if (text2 != null)
                        {
                            string currentAdd = text2;
                            add_address_to_list(currentAdd, "From");
                        }
                    }
                    // To pass over the post's recipients. Like the mail branch, it runs whenever
                    // m_BoolTo is set, independent of the sender block.
                    if (this.m_BoolTo)
                    {
                        foreach (Redemption.RDORecipient rdORecipient5 in rdoPost.Recipients)
                        {
                            // Type 1 is To. Cc and Bcc recipients are handled in their own passes
                            // below.
                            if (rdORecipient5.Type == 1)
                            {
                                try
                                {
                                    // A resolved entry is filtered by user type. An unresolved
                                    // recipient falls to the else branch and is taken by SMTP
                                    // address alone.
                                    if (rdORecipient5.AddressEntry != null)
                                    {
                                        // Accepts SMTP, Exchange user and Exchange remote user
                                        // entries. Other entry types are skipped silently, with no
                                        // log entry and no retry.
                                        if (rdORecipient5.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olSmtpAddressEntry
                                            || rdORecipient5.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeUserAddressEntry
                                            || rdORecipient5.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                                        {
                                            // Records the recipient's SMTPAddress, the same
                                            // property every recipient path in this method uses.
                                            text = rdORecipient5.SMTPAddress;
                                            text2 = text;
                                            if (text2 != null)
                                            {
                                                string currentAdd = text2;
                                                add_address_to_list(currentAdd, "To");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without an address entry, any non-null SMTPAddress
                                        // counts as To.
                                        if (rdORecipient5.SMTPAddress != null)
                                        {
                                            string currentAdd = rdORecipient5.SMTPAddress;
                                            add_address_to_list(currentAdd, "To");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Logs the failure in the shared format: time, separator,
                                    // message, stack trace, rule line.
                                    string[] value7 = new string[]
                                    {
                                        DateTime.Now.ToString(),
                                        "___",
                                        ex.Message,
                                        "\n",
                                        ex.StackTrace,
                                        "\n______________________________________\n\n\n"
                                    };

                                    WriteLog(string.Concat(value7));

                                    // The retry reads only SMTPAddress. A recipient whose type
                                    // read threw can still be recorded here.
                                    try
                                    {
                                        if (rdORecipient5.SMTPAddress != null)
                                        {
                                            string currentAdd = rdORecipient5.SMTPAddress;
                                            add_address_to_list(currentAdd, "To");
                                        }
                                    }
                                    catch (Exception ex2)
                                    {
                                        // A second failure is logged, and nothing is added for
                                        // this recipient.
                                        string[] value8 = new string[]
                                        {
                                            DateTime.Now.ToString(),
                                            "___",
                                            ex2.Message,
                                            "\n",
                                            ex2.StackTrace,
                                            "\n______________________________________\n\n\n"
                                        };

                                        WriteLog(string.Concat(value8));
                                    }
                                }
                            }
                        }
                    }

                    // Cc pass for posts, with the same rules as the mail Cc pass.
                    if (this.m_BoolCC)
                    {
                        foreach (Redemption.RDORecipient rdORecipient6 in rdoPost.Recipients)
                        {
                            // Only Type 2 recipients take part.
                            if (rdORecipient6.Type == 2)
                            {
                                try
                                {
                                    // Only the reads of AddressEntry and SMTPAddress at this level
                                    // can reach the logging catch. Type probe failures are silent.
                                    if (rdORecipient6.AddressEntry != null)
                                    {
                                        // Per-recipient Exchange-type flags, reset on every
                                        // iteration.
                                        bool flag3e = false;
                                        bool flag4 = false;
                                        bool flag4e = false;

                                        try
                                        {
                                            if (rdORecipient6.AddressEntry != null)
                                            {
                                                flag3e = true;

                                                try
                                                {
                                                    if (rdORecipient6.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeUserAddressEntry)
                                                    {
                                                        flag4 = true;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                }
                                                try
                                                {
                                                    if (rdORecipient6.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                                                    {
                                                        flag4e = true;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                }

                                                flag3e = true;

                                                try
                                                {
                                                    Redemption.rdoAddressEntryUserType addressType = rdORecipient6.AddressEntry.AddressEntryUserType;
                                                }
                                                catch (Exception ex)
                                                {
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                        }
                                        // True when flag4 or flag4e is set or the entry is a plain
                                        // SMTP one, that is for Exchange users, Exchange remote users
                                        // and SMTP entries.
                                        if (flag3e && flag4e || flag4 || rdORecipient6.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olSmtpAddressEntry)
                                        {
                                            // Records SMTPAddress for a qualifying Cc recipient,
                                            // skipping null.
                                            text = rdORecipient6.SMTPAddress;
                                            text2 = text;
                                            if (text2 != null)
                                            {
                                                string currentAdd = text2;
                                                add_address_to_list(currentAdd, "Cc");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // With no entry, any non-null SMTPAddress is taken as Cc.
                                        if (rdORecipient6.SMTPAddress != null)
                                        {
                                            string currentAdd = rdORecipient6.SMTPAddress;
                                            add_address_to_list(currentAdd, "Cc");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Logs, then falls through to the SMTP-only retry below.
                                    string[] value9 = new string[]
                                    {
                                        DateTime.Now.ToString(),
                                        "___",
                                        ex.Message,
                                        "\n",
                                        ex.StackTrace,
                                        "\n______________________________________\n\n\n"
                                    };

                                    WriteLog(string.Concat(value9));

                                    // The retry bypasses the type test, so a recipient whose entry
                                    // read failed can still be recorded as Cc.
                                    try
                                    {
                                        if (rdORecipient6.SMTPAddress != null)
                                        {
                                            string currentAdd = rdORecipient6.SMTPAddress;
                                            add_address_to_list(currentAdd, "Cc");
                                        }
                                    }
                                    catch (Exception ex2)
                                    {
                                        // A second failure is logged, and the loop continues with
                                        // the next recipient.
                                        string[] value10 = new string[]
                                        {
                                            DateTime.Now.ToString(),
                                            "___",
                                            ex2.Message,
                                            "\n",
                                            ex2.StackTrace,
                                            "\n______________________________________\n\n\n"
                                        };

                                        WriteLog(string.Concat(value10));
                                    }
                                }
                            }
                        }
                    }

                    // Bcc pass for posts, with the same rules as the mail Bcc pass.
                    if (this.m_BoolBCC)
                    {
                        foreach (Redemption.RDORecipient rdORecipient7 in rdoPost.Recipients)
                        {
                            // Only Type 3 recipients take part.
                            if (rdORecipient7.Type == 3)
                            {
                                try
                                {
                                    // An existing entry is probed for Exchange types. A missing
                                    // one takes the else branch.
                                    if (rdORecipient7.AddressEntry != null)
                                    {
                                        // Fresh flags for each Bcc recipient, declared inside the
                                        // loop body.
                                        bool flag3ef = false;
                                        bool flag4ef = false;
                                        bool flag4ef2 = false;

                                        try
                                        {
                                            if (rdORecipient7.AddressEntry != null)
                                            {
                                                flag3ef = true;

                                                try
                                                {
                                                    if (rdORecipient7.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeUserAddressEntry)
                                                    {
                                                        flag4ef = true;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                }
                                                try
                                                {
                                                    if (rdORecipient7.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                                                    {
                                                        flag4ef2 = true;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                }

                                                flag3ef = true;

                                                try
                                                {
                                                    Redemption.rdoAddressEntryUserType addressType = rdORecipient7.AddressEntry.AddressEntryUserType;
                                                }
                                                catch (Exception ex)
                                                {
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                        }
                                        // (flag3ef && flag4ef2) || flag4ef || an SMTP type test:
                                        // true for an Exchange remote user, an Exchange user or a
                                        // plain SMTP entry.
                                        if (flag3ef && flag4ef2 || flag4ef || rdORecipient7.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olSmtpAddressEntry)
                                        {
                                            // The qualifying Bcc recipient's SMTPAddress is
                                            // recorded if it is non-null.
                                            text = rdORecipient7.SMTPAddress;
                                            text2 = text;
                                            if (text2 != null)
                                            {
                                                string currentAdd = text2;
                                                add_address_to_list(currentAdd, "Bcc");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // No entry: any non-null SMTPAddress is taken as Bcc.
                                        if (rdORecipient7.SMTPAddress != null)
                                        {
                                            string currentAdd = rdORecipient7.SMTPAddress;
                                            add_address_to_list(currentAdd, "Bcc");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Logs the failure before the retry.
                                    string[] value11 = new string[]
                                    {
                                        DateTime.Now.ToString(),
                                        "___",
                                        ex.Message,
                                        "\n",
                                        ex.StackTrace,
                                        "\n______________________________________\n\n\n"
                                    };

                                    WriteLog(string.Concat(value11));

                                    // SMTP-only retry, without the Exchange-type filter.
                                    try
                                    {
                                        if (rdORecipient7.SMTPAddress != null)
                                        {
                                            string currentAdd = rdORecipient7.SMTPAddress;
                                            add_address_to_list(currentAdd, "Bcc");
                                        }
                                    }
                                    catch (Exception ex2)
                                    {
                                        // A second failure is only logged, and the next Bcc
                                        // recipient is still processed.
                                        string[] value12 = new string[]
                                        {
                                            DateTime.Now.ToString(),
                                            "___",
                                            ex2.Message,
                                            "\n",
                                            ex2.StackTrace,
                                            "\n______________________________________\n\n\n"
                                        };

                                        WriteLog(string.Concat(value12));
                                    }
                                }
                            }
                        }
                    }
                }
                else if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.contact".ToUpper()))
                {
                    // Contacts and distribution lists share m_BoolContact and the label Contact,
                    // so one setting switches both on or off.
                    if (m_BoolContact)
                    {
                        // If the cast fails, contactItem is null and the Email1Address read throws
                        // to the outer catch, so nothing is collected from this item.
                        Redemption.RDOContactItem contactItem = item as Redemption.RDOContactItem;
                        // The three email slots are read in order 1, 2, 3, and each non-null one
                        // is passed on separately. A contact that stores the same address in two
                        // slots passes it twice.
                        text = contactItem.Email1Address;

                        if (text != null)
                        {
                            string currentAdd = text;
                            add_address_to_list(currentAdd, "Contact");
                        }

                        // The second slot is read whether or not the first held a value, so a
                        // contact with only Email2Address set still contributes it.
                        text = contactItem.Email2Address;

                        if (text != null)
                        {
                            string currentAdd = text;
                            add_address_to_list(currentAdd, "Contact");
                        }

                        // The third slot is the last one read. Any other address fields of the
                        // contact are not looked at.
                        text = contactItem.Email3Address;

                        if (text != null)
                        {
                            string currentAdd = text;
                            add_address_to_list(currentAdd, "Contact");
                        }
                    }
                }
                else if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
                {
                    // Distribution lists use the same m_BoolContact flag as contacts.
                    if (m_BoolContact)
                    {
                        // A failed cast leaves distItem null, and the Recipients read in the next
                        // test throws to the outer catch.
                        Redemption.RDODistListItem distItem = item as Redemption.RDODistListItem;
                        // A list with zero members skips the loop. No recipient is read and
                        // nothing is logged.
                        if (distItem.Recipients.Count > 0)
                        {
                            // Redemption collections are indexed from 1, so GI runs from 1 to
                            // Count inclusive. Count is read again on every iteration of the loop.
                            for (int GI = 1; GI <= distItem.Recipients.Count; GI++)
                            {
                                // The indexer read is outside the per-member try. If it throws,
                                // the outer catch ends processing of the whole list.
                                Redemption.RDORecipient rdORecipient8 = distItem.Recipients[GI];

                                try
                                {
                                    // Members are not filtered by recipient Type. Each member with
                                    // an entry is tested only for Exchange user or Exchange remote
                                    // user.
                                    if (rdORecipient8.AddressEntry != null)
                                    {
                                        // Per-member flags, declared inside the loop and so reset
                                        // for each index.
                                        bool flag3e = false;
                                        bool flag4 = false;
                                        bool flag4e = false;

                                        try
                                        {
                                            if (rdORecipient8.AddressEntry != null)
                                            {
                                                flag3e = true;

                                                try
                                                {
                                                    if (rdORecipient8.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeUserAddressEntry)
                                                    {
                                                        flag4 = true;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                }
                                                try
                                                {
                                                    if (rdORecipient8.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                                                    {
                                                        flag4e = true;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                }

                                                flag3e = true;

                                                try
                                                {
                                                    Redemption.rdoAddressEntryUserType addressType = rdORecipient8.AddressEntry.AddressEntryUserType;
                                                }
                                                catch (Exception ex)
                                                {
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                        }
                                        // Reduces to flag4e || flag4 || an SMTP type test. Exchange
                                        // users, remote users and SMTP entries are recorded as
                                        // Contact; other entry types that have an AddressEntry are
                                        // skipped unless the retry path takes them.
                                        if (flag3e && flag4e || flag4 || rdORecipient8.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olSmtpAddressEntry)
                                        {
                                            // A qualifying member's SMTPAddress is recorded. Null
                                            // is dropped.
                                            text = rdORecipient8.SMTPAddress;
                                            text2 = text;
                                            if (text2 != null)
                                            {
                                                string currentAdd = text2;
                                                add_address_to_list(currentAdd, "Contact");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A member without an address entry is recorded by
                                        // SMTPAddress with no type test.
                                        if (rdORecipient8.SMTPAddress != null)
                                        {
                                            string currentAdd = rdORecipient8.SMTPAddress;
                                            add_address_to_list(currentAdd, "Contact");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Logs the failure for this member and then tries the SMTP
                                    // address alone.
                                    string[] value7 = new string[]
                                    {
                                        DateTime.Now.ToString(),
                                        "___",
                                        ex.Message,
                                        "\n",
                                        ex.StackTrace,
                                        "\n______________________________________\n\n\n"
                                    };

                                    WriteLog(string.Concat(value7));

                                    // The retry does not test the type, so a member whose entry
                                    // read failed can still be added as Contact.
                                    try
                                    {
                                        if (rdORecipient8.SMTPAddress != null)
                                        {
                                            string currentAdd = rdORecipient8.SMTPAddress;
                                            add_address_to_list(currentAdd, "Contact");
                                        }
                                    }
                                    catch (Exception ex2)
                                    {
                                        // A second failure is logged, and the loop moves on to the
                                        // next index.
                                        string[] value8 = new string[]
                                        {
                                            DateTime.Now.ToString(),
                                            "___",
                                            ex2.Message,
                                            "\n",
                                            ex2.StackTrace,
                                            "\n______________________________________\n\n\n"
                                        };

                                        WriteLog(string.Concat(value8));
                                    }
                                }
                            }
                        }
                    }
                }
                else if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.appointment".ToUpper()))
                {
                    // Appointments are collected only when m_BoolCalendar is set. This branch has
                    // no sender part.
                    if (m_BoolCalendar)
                    {
                        // The cast happens inline. If it gives null, reading Recipients throws to
                        // the outer catch. There is no Type filter, so recipients of every kind
                        // are labelled Calendar.
                        foreach (Redemption.RDORecipient rdORecipient9 in (item as Redemption.RDOAppointmentItem).Recipients)
                        {
                            try
                            {
                                // The same Exchange-type test as the Cc pass applies whenever the
                                // attendee has an address entry.
                                if (rdORecipient9.AddressEntry != null)
                                {
                                    // Per-attendee flags, fresh on each iteration.
                                    bool flag3e = false;
                                    bool flag4 = false;
                                    bool flag4e = false;

                                    try
                                    {
                                        if (rdORecipient9.AddressEntry != null)
                                        {
                                            flag3e = true;

                                            try
                                            {
                                                if (rdORecipient9.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeUserAddressEntry)
                                                {
                                                    flag4 = true;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                            }
                                            try
                                            {
                                                if (rdORecipient9.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                                                {
                                                    flag4e = true;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                            }

                                            flag3e = true;

                                            try
                                            {
                                                Redemption.rdoAddressEntryUserType addressType = rdORecipient9.AddressEntry.AddressEntryUserType;
                                            }
                                            catch (Exception ex)
                                            {
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                    // True for Exchange user, Exchange remote user or plain SMTP
                                    // entries.
                                    if (flag3e && flag4e || flag4 || rdORecipient9.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olSmtpAddressEntry)
                                    {
                                        // Records the attendee's SMTPAddress under Calendar if it
                                        // is non-null.
                                        text = rdORecipient9.SMTPAddress;
                                        text2 = text;
                                        if (text2 != null)
                                        {
                                            string currentAdd = text2;
                                            add_address_to_list(currentAdd, "Calendar");
                                        }
                                    }
                                }
                                else
                                {
                                    // An attendee without an entry is recorded by SMTPAddress
                                    // alone.
                                    if (rdORecipient9.SMTPAddress != null)
                                    {
                                        string currentAdd = rdORecipient9.SMTPAddress;
                                        add_address_to_list(currentAdd, "Calendar");
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Logs the failure, then falls through to the SMTP-only retry
                                // below.
                                string[] value9 = new string[]
                                {
                                    DateTime.Now.ToString(),
                                    "___",
                                    ex.Message,
                                    "\n",
                                    ex.StackTrace,
                                    "\n______________________________________\n\n\n"
                                };

                                WriteLog(string.Concat(value9));

                                // The retry bypasses the type test for this attendee.
                                try
                                {
                                    if (rdORecipient9.SMTPAddress != null)
                                    {
                                        string currentAdd = rdORecipient9.SMTPAddress;
                                        add_address_to_list(currentAdd, "Calendar");
                                    }
                                }
                                catch (Exception ex2)
                                {
                                    // A second failure is logged, and the loop continues with the
                                    // next attendee.
                                    string[] value10 = new string[]
                                    {
                                        DateTime.Now.ToString(),
                                        "___",
                                        ex2.Message,
                                        "\n",
                                        ex2.StackTrace,
                                        "\n______________________________________\n\n\n"
                                    };

                                    WriteLog(string.Concat(value10));
                                }
                            }
                        }
                    }
                }
                else if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.Schedule.Meeting".ToUpper()))
                {
                    // Meeting items follow the mail pattern, with sender, To, Cc and Bcc parts. A
                    // failed cast gives null, and the first unguarded member access goes to the
                    // outer catch.
                    Redemption.RDOMeetingItem rdoMeet = item as Redemption.RDOMeetingItem;
                    // The meeting sender is collected only when m_BoolFrom is set.
                    if (this.m_BoolFrom)
                    {
                        // flag5 marks an existing sender, flag6 an Exchange user, flag7 an
                        // Exchange remote user.
                        bool flag5 = false;
                        bool flag6 = false;
                        bool flag7 = false;

                        try
                        {
                            // A null Sender, or a throw while reading it, leaves all flags false.
                            // SenderEmailAddress is then the only From source.
                            if (rdoMeet.Sender != null)
                            {
                                flag5 = true;

                                // Each probe has its own try, so the remote-user test still runs
                                // after a failed user test.
                                try
                                {
                                    if (rdoMeet.Sender.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeUserAddressEntry)
                                    {
                                        flag6 = true;
                                    }
                                }
                                catch (Exception ex)
                                {
                                }
                                try
                                {
                                    if (rdoMeet.Sender.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                                    {
                                        flag7 = true;
                                    }
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }

                        // (flag5 && flag7) || flag6: true for an Exchange user or an Exchange
                        // remote user sender.
                        if (flag5 && flag7 || flag6)
                        {
                            // Unguarded. A throw here skips the rest of this meeting item, and the
                            // outer catch logs it.
                            text = rdoMeet.Sender.Address;
                            text2 = text;
                            if (text2 != null)
                            {
                                string currentAdd = text2;
                                add_address_to_list(currentAdd, "From");
                            }
                        }

                        // Added whenever it is non-null, so an Exchange sender can yield two From
                        // entries.
                        text = rdoMeet.SenderEmailAddress;
                        text2 = text;
                        if (text2 != null)
                        {
                            string currentAdd = text2;
                            add_address_to_list(currentAdd, "From");
                        }
                    }
                    // To pass over the meeting's recipients.
                    if (this.m_BoolTo)
                    {
                        foreach (Redemption.RDORecipient rdORecipient10 in rdoMeet.Recipients)
                        {
                            // Type 1 selects To recipients.
                            if (rdORecipient10.Type == 1)
                            {
                                try
                                {
                                    // A resolved entry is filtered by type, and an unresolved one
                                    // goes to the else branch.
                                    if (rdORecipient10.AddressEntry != null)
                                    {
                                        // SMTP, Exchange user and Exchange remote user entries are
                                        // accepted. Other entry types are skipped silently.
                                        if (rdORecipient10.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olSmtpAddressEntry
                                            || rdORecipient10.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeUserAddressEntry
                                            || rdORecipient10.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                                        {
                                            // Records the accepted recipient's SMTPAddress under
                                            // To.
                                            text = rdORecipient10.SMTPAddress;
                                            text2 = text;
                                            if (text2 != null)
                                            {
                                                string currentAdd = text2;
                                                add_address_to_list(currentAdd, "To");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // No entry: any non-null SMTPAddress is taken as To.
                                        if (rdORecipient10.SMTPAddress != null)
                                        {
                                            string currentAdd = rdORecipient10.SMTPAddress;
                                            add_address_to_list(currentAdd, "To");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Logs the failure in the shared record format.
                                    string[] value11 = new string[]
                                    {
                                        DateTime.Now.ToString(),
                                        "___",
                                        ex.Message,
                                        "\n",
                                        ex.StackTrace,
                                        "\n______________________________________\n\n\n"
                                    };

                                    WriteLog(string.Concat(value11));

                                    // SMTP-only retry after logging, so a failed type read does
                                    // not drop the recipient.
                                    try
                                    {
                                        if (rdORecipient10.SMTPAddress != null)
                                        {
                                            string currentAdd = rdORecipient10.SMTPAddress;
                                            add_address_to_list(currentAdd, "To");
                                        }
                                    }
                                    catch (Exception ex2)
                                    {
                                        // A second failure is logged, and nothing is added.
                                        string[] value12 = new string[]
                                        {
                                            DateTime.Now.ToString(),
                                            "___",
                                            ex2.Message,
                                            "\n",
                                            ex2.StackTrace,
                                            "\n______________________________________\n\n\n"
                                        };

                                        WriteLog(string.Concat(value12));
                                    }
                                }
                            }
                        }
                    }

                    // Cc pass for meetings.
                    if (this.m_BoolCC)
                    {
                        foreach (Redemption.RDORecipient rdORecipient11 in rdoMeet.Recipients)
                        {
                            // Only Type 2 recipients take part.
                            if (rdORecipient11.Type == 2)
                            {
                                try
                                {
                                    // Type-probe failures below are silent. Only entry and
                                    // SMTPAddress reads at this level are logged.
                                    if (rdORecipient11.AddressEntry != null)
                                    {
                                        // Per-recipient flags, reset on each iteration.
                                        bool flag3e = false;
                                        bool flag4 = false;
                                        bool flag4e = false;

                                        try
                                        {
                                            if (rdORecipient11.AddressEntry != null)
                                            {
                                                flag3e = true;

                                                try
                                                {
                                                    if (rdORecipient11.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeUserAddressEntry)
                                                    {
                                                        flag4 = true;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                }
                                                try
                                                {
                                                    if (rdORecipient11.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                                                    {
                                                        flag4e = true;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                }

                                                flag3e = true;

                                                try
                                                {
                                                    Redemption.rdoAddressEntryUserType addressType = rdORecipient11.AddressEntry.AddressEntryUserType;
                                                }
                                                catch (Exception ex)
                                                {
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                        }
                                        // True for Exchange users, Exchange remote users and plain
                                        // SMTP entries.
                                        if (flag3e && flag4e || flag4 || rdORecipient11.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olSmtpAddressEntry)
                                        {
                                            // Records the qualifying Cc recipient's SMTPAddress.
                                            text = rdORecipient11.SMTPAddress;
                                            text2 = text;
                                            if (text2 != null)
                                            {
                                                string currentAdd = text2;
                                                add_address_to_list(currentAdd, "Cc");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // No entry: any non-null SMTPAddress is taken as Cc.
                                        if (rdORecipient11.SMTPAddress != null)
                                        {
                                            string currentAdd = rdORecipient11.SMTPAddress;
                                            add_address_to_list(currentAdd, "Cc");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Logs, then retries below with SMTPAddress only.
                                    string[] value13 = new string[]
                                    {
                                        DateTime.Now.ToString(),
                                        "___",
                                        ex.Message,
                                        "\n",
                                        ex.StackTrace,
                                        "\n______________________________________\n\n\n"
                                    };

                                    WriteLog(string.Concat(value13));

                                    // The retry ignores the entry type.
                                    try
                                    {
                                        if (rdORecipient11.SMTPAddress != null)
                                        {
                                            string currentAdd = rdORecipient11.SMTPAddress;
                                            add_address_to_list(currentAdd, "Cc");
                                        }
                                    }
                                    catch (Exception ex2)
                                    {
                                        // A second failure is logged, and the loop continues.
                                        string[] value14 = new string[]
                                        {
                                            DateTime.Now.ToString(),
                                            "___",
                                            ex2.Message,
                                            "\n",
                                            ex2.StackTrace,
                                            "\n______________________________________\n\n\n"
                                        };

                                        WriteLog(string.Concat(value14));
                                    }
                                }
                            }
                        }
                    }

                    // Bcc pass for meetings.
                    if (this.m_BoolBCC)
                    {
                        foreach (Redemption.RDORecipient rdORecipient12 in rdoMeet.Recipients)
                        {
                            // Only Type 3 recipients take part.
                            if (rdORecipient12.Type == 3)
                            {
                                try
                                {
                                    // An existing entry is probed for Exchange types. A missing
                                    // one takes the else branch.
                                    if (rdORecipient12.AddressEntry != null)
                                    {
                                        // Fresh flags for each Bcc recipient.
                                        bool flag3ef = false;
                                        bool flag4ef = false;
                                        bool flag4ef2 = false;

                                        try
                                        {
                                            if (rdORecipient12.AddressEntry != null)
                                            {
                                                flag3ef = true;

                                                try
                                                {
                                                    if (rdORecipient12.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeUserAddressEntry)
                                                    {
                                                        flag4ef = true;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                }
                                                try
                                                {
                                                    if (rdORecipient12.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                                                    {
                                                        flag4ef2 = true;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                }

                                                flag3ef = true;

                                                try
                                                {
                                                    Redemption.rdoAddressEntryUserType addressType = rdORecipient12.AddressEntry.AddressEntryUserType;
                                                }
                                                catch (Exception ex)
                                                {
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                        }
                                        // (flag3ef && flag4ef2) || flag4ef: true for an Exchange
                                        // remote user or an Exchange user.
                                        if (flag3ef && flag4ef2 || flag4ef || flag4ef)
                                        {
                                            // Records the qualifying Bcc recipient's SMTPAddress
                                            // if it is non-null.
                                            text = rdORecipient12.SMTPAddress;
                                            text2 = text;
                                            if (text2 != null)
                                            {
                                                string currentAdd = text2;
                                                add_address_to_list(currentAdd, "Bcc");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // No entry: any non-null SMTPAddress is taken as Bcc.
                                        if (rdORecipient12.SMTPAddress != null)
                                        {
                                            string currentAdd = rdORecipient12.SMTPAddress;
                                            add_address_to_list(currentAdd, "Bcc");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Logs the failure before the retry.
                                    string[] value15 = new string[]
                                    {
                                        DateTime.Now.ToString(),
                                        "___",
                                        ex.Message,
                                        "\n",
                                        ex.StackTrace,
                                        "\n______________________________________\n\n\n"
                                    };

                                    WriteLog(string.Concat(value15));

                                    // SMTP-only retry without the type filter.
                                    try
                                    {
                                        if (rdORecipient12.SMTPAddress != null)
                                        {
                                            string currentAdd = rdORecipient12.SMTPAddress;
                                            add_address_to_list(currentAdd, "Bcc");
                                        }
                                    }
                                    catch (Exception ex2)
                                    {
                                        // A second failure is only logged.
                                        string[] value16 = new string[]
                                        {
                                            DateTime.Now.ToString(),
                                            "___",
                                            ex2.Message,
                                            "\n",
                                            ex2.StackTrace,
                                            "\n______________________________________\n\n\n"
                                        };

                                        WriteLog(string.Concat(value16));
                                    }
                                }
                            }
                        }
                    }
                }
                else if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.TaskRequest".ToUpper()))
                {
                    // This branch must be tested before the IPM.task branch below. IPM.TASKREQUEST
                    // contains IPM.TASK, so with the order reversed, task requests would be
                    // handled as tasks: their sender would not be collected and all recipients
                    // would be labelled Task. A failed cast gives null, and the next unguarded
                    // access goes to the outer catch.
                    Redemption.RDOTaskRequestItem rdoTReq = item as Redemption.RDOTaskRequestItem;
                    // The task request sender is collected only when m_BoolFrom is set.
                    if (this.m_BoolFrom)
                    {
                        // flag5 marks an existing sender, flag6 an Exchange user, flag7 an
                        // Exchange remote user.
                        bool flag5 = false;
                        bool flag6 = false;
                        bool flag7 = false;

                        try
                        {
                            // A missing or unreadable Sender leaves all flags false. Only
                            // SenderEmailAddress can then add a From address.
                            if (rdoTReq.Sender != null)
                            {
                                flag5 = true;

                                // Separate try blocks keep one failing type read from blocking the
                                // other.
                                try
                                {
                                    if (rdoTReq.Sender.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeUserAddressEntry)
                                    {
                                        flag6 = true;
                                    }
                                }
                                catch (Exception ex)
                                {
                                }
                                try
                                {
                                    if (rdoTReq.Sender.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                                    {
                                        flag7 = true;
                                    }
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }

                        // (flag5 && flag7) || flag6: true for an Exchange user or an Exchange
                        // remote user sender.
                        if (flag5 && flag7 || flag6)
                        {
                            // Unguarded. A throw here skips the rest of this task request, and the
                            // outer catch logs it.
                            text = rdoTReq.Sender.Address;
                            text2 = text;
                            if (text2 != null)
                            {
                                string currentAdd = text2;
                                add_address_to_list(currentAdd, "From");
                            }
                        }

                        // Added whenever it is non-null, independent of the type test above, so
                        // Exchange senders can appear twice.
                        text = rdoTReq.SenderEmailAddress;
                        text2 = text;
                        if (text2 != null)
                        {
                            string currentAdd = text2;
                            add_address_to_list(currentAdd, "From");
                        }
                    }
                    // To pass over the task request's recipients.
                    if (this.m_BoolTo)
                    {
                        foreach (Redemption.RDORecipient rdORecipient13 in rdoTReq.Recipients)
                        {
                            // Type 1 selects To recipients.
                            if (rdORecipient13.Type == 1)
                            {
                                try
                                {
                                    // A resolved entry is filtered by type, and an unresolved one
                                    // goes to the else branch.
                                    if (rdORecipient13.AddressEntry != null)
                                    {
                                        // SMTP, Exchange user and Exchange remote user entries are
                                        // accepted. Others are skipped without logging.
                                        if (rdORecipient13.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olSmtpAddressEntry
                                            || rdORecipient13.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeUserAddressEntry
                                            || rdORecipient13.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                                        {
                                            // Records the accepted recipient's SMTPAddress under
                                            // To.
                                            text = rdORecipient13.SMTPAddress;
                                            text2 = text;
                                            if (text2 != null)
                                            {
                                                string currentAdd = text2;
                                                add_address_to_list(currentAdd, "To");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // No entry: any non-null SMTPAddress is taken as To.
                                        if (rdORecipient13.SMTPAddress != null)
                                        {
                                            string currentAdd = rdORecipient13.SMTPAddress;
                                            add_address_to_list(currentAdd, "To");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Logs the failure in the shared format.
                                    string[] value17 = new string[]
                                    {
                                        DateTime.Now.ToString(),
                                        "___",
                                        ex.Message,
                                        "\n",
                                        ex.StackTrace,
                                        "\n______________________________________\n\n\n"
                                    };

                                    WriteLog(string.Concat(value17));

                                    // The retry reads SMTPAddress only, so a failed type read can
                                    // still yield an address.
                                    try
                                    {
                                        if (rdORecipient13.SMTPAddress != null)
                                        {
                                            string currentAdd = rdORecipient13.SMTPAddress;
                                            add_address_to_list(currentAdd, "To");
                                        }
                                    }
                                    catch (Exception ex2)
                                    {
                                        // A second failure is logged, and the loop moves on.
                                        string[] value18 = new string[]
                                        {
                                            DateTime.Now.ToString(),
                                            "___",
                                            ex2.Message,
                                            "\n",
                                            ex2.StackTrace,
                                            "\n______________________________________\n\n\n"
                                        };

                                        WriteLog(string.Concat(value18));
                                    }
                                }
                            }
                        }
                    }

                    // Cc pass for task requests.
                    if (this.m_BoolCC)
                    {
                        foreach (Redemption.RDORecipient rdORecipient14 in rdoTReq.Recipients)
                        {
                            // Only Type 2 recipients take part.
                            if (rdORecipient14.Type == 2)
                            {
                                try
                                {
                                    // Only entry and SMTPAddress reads at this level reach the
                                    // logging catch.
                                    if (rdORecipient14.AddressEntry != null)
                                    {
                                        // Per-recipient flags, reset each iteration.
                                        bool flag3e = false;
                                        bool flag4 = false;
                                        bool flag4e = false;

                                        try
                                        {
                                            if (rdORecipient14.AddressEntry != null)
                                            {
                                                flag3e = true;

                                                try
                                                {
                                                    if (rdORecipient14.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeUserAddressEntry)
                                                    {
                                                        flag4 = true;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                }
                                                try
                                                {
                                                    if (rdORecipient14.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                                                    {
                                                        flag4e = true;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                }

                                                flag3e = true;

                                                try
                                                {
                                                    Redemption.rdoAddressEntryUserType addressType = rdORecipient14.AddressEntry.AddressEntryUserType;
                                                }
                                                catch (Exception ex)
                                                {
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                        }
                                        // True for Exchange users and Exchange remote users. Other
                                        // entry types with an AddressEntry are not recorded as Cc
                                        // on this path.
                                        if (flag3e && flag4e || flag4 || flag4)
                                        {
                                            // Records the qualifying Cc recipient's SMTPAddress.
                                            text = rdORecipient14.SMTPAddress;
                                            text2 = text;
                                            if (text2 != null)
                                            {
                                                string currentAdd = text2;
                                                add_address_to_list(currentAdd, "Cc");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // No entry: any non-null SMTPAddress is taken as Cc.
                                        if (rdORecipient14.SMTPAddress != null)
                                        {
                                            string currentAdd = rdORecipient14.SMTPAddress;
                                            add_address_to_list(currentAdd, "Cc");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Logs, then retries below with SMTPAddress only.
                                    string[] value19 = new string[]
                                    {
                                        DateTime.Now.ToString(),
                                        "___",
                                        ex.Message,
                                        "\n",
                                        ex.StackTrace,
                                        "\n______________________________________\n\n\n"
                                    };

                                    WriteLog(string.Concat(value19));

                                    // The retry ignores the entry type.
                                    try
                                    {
                                        if (rdORecipient14.SMTPAddress != null)
                                        {
                                            string currentAdd = rdORecipient14.SMTPAddress;
                                            add_address_to_list(currentAdd, "Cc");
                                        }
                                    }
                                    catch (Exception ex2)
                                    {
                                        // A second failure is logged, and the loop continues.
                                        string[] value20 = new string[]
                                        {
                                            DateTime.Now.ToString(),
                                            "___",
                                            ex2.Message,
                                            "\n",
                                            ex2.StackTrace,
                                            "\n______________________________________\n\n\n"
                                        };

                                        WriteLog(string.Concat(value20));
                                    }
                                }
                            }
                        }
                    }

                    // Bcc pass for task requests.
                    if (this.m_BoolBCC)
                    {
                        foreach (Redemption.RDORecipient rdORecipient15 in rdoTReq.Recipients)
                        {
                            // Only Type 3 recipients take part.
                            if (rdORecipient15.Type == 3)
                            {
                                try
                                {
                                    // An existing entry is probed for Exchange types. A missing
                                    // one takes the else branch.
                                    if (rdORecipient15.AddressEntry != null)
                                    {
                                        // Fresh flags for each Bcc recipient.
                                        bool flag3ef = false;
                                        bool flag4ef = false;
                                        bool flag4ef2 = false;

                                        try
                                        {
                                            if (rdORecipient15.AddressEntry != null)
                                            {
                                                flag3ef = true;

                                                try
                                                {
                                                    if (rdORecipient15.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeUserAddressEntry)
                                                    {
                                                        flag4ef = true;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                }
                                                try
                                                {
                                                    if (rdORecipient15.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                                                    {
                                                        flag4ef2 = true;
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                }

                                                flag3ef = true;

                                                try
                                                {
                                                    Redemption.rdoAddressEntryUserType addressType = rdORecipient15.AddressEntry.AddressEntryUserType;
                                                }
                                                catch (Exception ex)
                                                {
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                        }
                                        // (flag3ef && flag4ef2) || flag4ef: true for an Exchange
                                        // remote user or an Exchange user, false otherwise.
                                        if (flag3ef && flag4ef2 || flag4ef || flag4ef)
                                        {
                                            // Records the qualifying Bcc recipient's SMTPAddress
                                            // if it is non-null.
                                            text = rdORecipient15.SMTPAddress;
                                            text2 = text;
                                            if (text2 != null)
                                            {
                                                string currentAdd = text2;
                                                add_address_to_list(currentAdd, "Bcc");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // No entry: any non-null SMTPAddress is taken as Bcc.
                                        if (rdORecipient15.SMTPAddress != null)
                                        {
                                            string currentAdd = rdORecipient15.SMTPAddress;
                                            add_address_to_list(currentAdd, "Bcc");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Logs the failure before the retry.
                                    string[] value21 = new string[]
                                    {
                                        DateTime.Now.ToString(),
                                        "___",
                                        ex.Message,
                                        "\n",
                                        ex.StackTrace,
                                        "\n______________________________________\n\n\n"
                                    };

                                    WriteLog(string.Concat(value21));

                                    // SMTP-only retry, bypassing the type filter.
                                    try
                                    {
                                        if (rdORecipient15.SMTPAddress != null)
                                        {
                                            string currentAdd = rdORecipient15.SMTPAddress;
                                            add_address_to_list(currentAdd, "Bcc");
                                        }
                                    }
                                    catch (Exception ex2)
                                    {
                                        // A second failure is only logged.
                                        string[] value22 = new string[]
                                        {
                                            DateTime.Now.ToString(),
                                            "___",
                                            ex2.Message,
                                            "\n",
                                            ex2.StackTrace,
                                            "\n______________________________________\n\n\n"
                                        };

                                        WriteLog(string.Concat(value22));
                                    }
                                }
                            }
                        }
                    }
                }
                else if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.task".ToUpper()))
                {
                    // Reached only by class strings that contain IPM.TASK but not IPM.TASKREQUEST,
                    // because the branch above takes those first. Tasks are collected only when
                    // m_BoolTask is set.
                    if (m_BoolTask)
                    {
                        // The cast happens inline. There is no sender part and no Type filter, so
                        // every recipient is labelled Task. A null cast result throws on
                        // Recipients and reaches the outer catch.
                        foreach (Redemption.RDORecipient rdORecipient16 in (item as Redemption.RDOTaskItem).Recipients)
                        {
                            try
                            {
                                // The same Exchange-type filter applies when the recipient has an
                                // address entry.
                                if (rdORecipient16.AddressEntry != null)
                                {
                                    // Per-recipient flags, reset on each iteration.
                                    bool flag3e = false;
                                    bool flag4 = false;
                                    bool flag4e = false;

                                    try
                                    {
                                        if (rdORecipient16.AddressEntry != null)
                                        {
                                            flag3e = true;

                                            try
                                            {
                                                if (rdORecipient16.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeUserAddressEntry)
                                                {
                                                    flag4 = true;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                            }
                                            try
                                            {
                                                if (rdORecipient16.AddressEntry.AddressEntryUserType == Redemption.rdoAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                                                {
                                                    flag4e = true;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                            }

                                            flag3e = true;

                                            try
                                            {
                                                Redemption.rdoAddressEntryUserType addressType = rdORecipient16.AddressEntry.AddressEntryUserType;
                                            }
                                            catch (Exception ex)
                                            {
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                    // True for Exchange user or Exchange remote user entries.
                                    // Others with an AddressEntry are skipped unless the retry
                                    // path takes them.
                                    if (flag3e && flag4e || flag4 || flag4)
                                    {
                                        // Records the qualifying recipient's SMTPAddress under
                                        // Task.
                                        text = rdORecipient16.SMTPAddress;
                                        text2 = text;
                                        if (text2 != null)
                                        {
                                            string currentAdd = text2;
                                            add_address_to_list(currentAdd, "Task");
                                        }
                                    }
                                }
                                else
                                {
                                    // No entry: any non-null SMTPAddress is taken as Task.
                                    if (rdORecipient16.SMTPAddress != null)
                                    {
                                        string currentAdd = rdORecipient16.SMTPAddress;
                                        add_address_to_list(currentAdd, "Task");
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Logs the failure, then retries below with SMTPAddress alone.
                                string[] value21 = new string[]
                                {
                                    DateTime.Now.ToString(),
                                    "___",
                                    ex.Message,
                                    "\n",
                                    ex.StackTrace,
                                    "\n______________________________________\n\n\n"
                                };

                                WriteLog(string.Concat(value21));

                                // The retry bypasses the type test.
                                try
                                {
                                    if (rdORecipient16.SMTPAddress != null)
                                    {
                                        string currentAdd = rdORecipient16.SMTPAddress;
                                        add_address_to_list(currentAdd, "Task");
                                    }
                                }
                                catch (Exception ex2)
                                {
                                    // A second failure is logged, and the loop continues with the
                                    // next recipient.
                                    string[] value22 = new string[]
                                    {
                                        DateTime.Now.ToString(),
                                        "___",
                                        ex2.Message,
                                        "\n",
                                        ex2.StackTrace,
                                        "\n______________________________________\n\n\n"
                                    };

                                    WriteLog(string.Concat(value22));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches everything not handled inside: a binder failure on MessageClass, access
                // to a null cast result, an unguarded Sender.Address read, or a failing Recipients
                // enumeration or indexer. The error is logged in the same record layout and the
                // method returns normally, so the rest of this item is skipped and no exception
                // reaches the caller.
                string[] value23 = new string[]
                {
                    DateTime.Now.ToString(),
                    "___",
                    ex.Message,
                    "\n",
                    ex.StackTrace,
                    "\n______________________________________\n\n\n"
                };

                // This is the last action of the call. Addresses already passed to
                // add_address_to_list before the failure are not undone.
                WriteLog(string.Concat(value23));
            }
        }
    }
}
