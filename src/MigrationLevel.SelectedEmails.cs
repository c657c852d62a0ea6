/*
 * Collects email addresses from the mail items a user selected in a grid. Each item is read from
 * whatever source is on view: a live Outlook profile through Redemption, or OLM, MBOX, EMLX, EML,
 * MSG, OST or PST data through Aspose.Email. ExtractEmailSelected picks one branch by
 * MainFormCustom.m_ViewType and walks MainFormCustom.m_DGV_Selected in grid order. It turns each
 * row's Tag into a message and passes addresses on to add_address_to_list, GetEmailFromMapimessage
 * or GetEmailAndAddEX, gated by the m_Bool* category switches. CForLaunchUp licensing state caps
 * rows in free or expired mode and, in licensed mode, selects the usage that is encrypted and
 * written to two registry keys.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Redemption;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Diagnostics.Contracts;
using System.Security.Policy;
using System.CodeDom.Compiler;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Linq.Expressions;
using System.Linq;
using Aspose.Cells;
using System.Security.AccessControl;
using Aspose.Email;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;
using Aspose.Words;
using System.Runtime.InteropServices;
using Aspose.Email.Storage.Pst;
using System.Security.Principal;
using System.Reflection;


namespace BelsaNor
{
    public partial class MigrationLevel : Form
    {
        /// <summary>
        /// Runs one extraction pass over the selected rows and reports the outcome through label1
        /// and button1. The steps run in a fixed order: usage tracking, then a reset of the result
        /// collections and progress bar, then the loop for the current source, then the final
        /// status. A row that throws is logged and skipped, so one unreadable item does not end the
        /// run. Only an exception outside the per-row handlers reaches the outermost catch, which
        /// shows the error status in place of the completion or abort message.
        /// </summary>
        private void ExtractEmailSelected()
        {
            // This try covers setup steps that have no handler of their own. Examples are opening
            // the registry keys below, the Outlook logon and store lookup, opening the OLM file,
            // and the size writes after the EMLX, EML and MSG loops. If any of these throws, the
            // run skips straight to the final catch and the progress bar is not filled.
            try
            {
                // Root-based usage is recorded only when neither the free flag nor the expired
                // flag is set. In those two modes nothing is written here; instead each branch
                // stops after a fixed number of rows.
                if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                {
                    // Only these three source kinds are recorded by root identifier. The folder
                    // and single-file kinds further down are recorded by summed file size after
                    // their loops. OLM and the loops below record nothing in this block.
                    if (((MainFormCustom.m_ViewType == "Outlook") || (MainFormCustom.m_ViewType == "OST/PST") || (MainFormCustom.m_ViewType == "MBOX File")))
                    {
                        // Each distinct m_ViewRootID is recorded once. A second extraction from
                        // the same root finds it already listed, so neither m_UsedFiles nor the
                        // registry changes on repeat runs.
                        if (!CForLaunchUp.m_UsedFiles.Contains(MainFormCustom.m_ViewRootID))
                        {
                            // The machine-wide key is opened for writing. OpenSubKey returns null
                            // when the path does not exist, and that null is what triggers the
                            // fallback below. WOW6432Node is where HKLM\SOFTWARE entries of 32-bit
                            // programs live on 64-bit Windows, so the second attempt finds a key
                            // written under that view.
                            RegistryKey key_KMSSetup = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                            // Precondition: one of the two HKLM paths must exist and be writable
                            // by this process. If both fail, the SetValue calls below receive null
                            // and throw. The outer catch then ends the run with the error status
                            // before any row is read.
                            if (key_KMSSetup == null)
                            {
                                key_KMSSetup = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                            }
                            // A second copy of the value goes under the current user's hive. Like
                            // the HKLM key, it must already exist, because the write below is not
                            // guarded against a null key.
                            RegistryKey key_KERNEL_MSG_CONVERTER = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                            // The root is added to the in-memory list before any registry write.
                            // The list therefore already contains it if a write below throws, and
                            // a later run in the same session will skip this block for that root.
                            CForLaunchUp.m_UsedFiles.Add(MainFormCustom.m_ViewRootID);
                            // The stored value encrypts each identifier on its own, joins the
                            // ciphertexts with underscores, and then encrypts the joined string
                            // once more. With identifiers A and B the value is Encrypt(Encrypt(A)
                            // + "_" + Encrypt(B)). Every call uses the IV and key returned by
                            // funToIV and funToAESKEY.
                            string ss = "";
                            foreach (var item in CForLaunchUp.m_UsedFiles)
                            {
                                string temp = item;
                                temp = AesOperation.Encrypt(temp, funToIV(), funToAESKEY());
                                // The separator goes only between entries, never before the first.
                                // With a single identifier, ss is just that identifier's
                                // ciphertext; with three, it holds two underscores before the
                                // outer encryption.
                                if (ss == "") ss = temp;
                                else ss = ss + "_" + temp;
                            }
                            ss = AesOperation.Encrypt(ss, funToIV(), funToAESKEY());
                            // The whole list is rewritten under v11 on each new root, replacing
                            // the previous value in both hives. Both keys end up holding identical
                            // ciphertext.
                            key_KMSSetup.SetValue("v11", ss);
                            key_KERNEL_MSG_CONVERTER.SetValue("v11", ss);
                        }
                    }
                }
                // All ten EA collections and emailAddressesCounter are emptied before any item is
                // read. State from an earlier run in the same form therefore does not carry into
                // this one.
                EAJournal.Clear();
                EABCC.Clear();
                EACalendar.Clear();
                EACC.Clear();
                EATask.Clear();
                EAContact.Clear();
                EATo.Clear();
                EAFrom.Clear();
                EAMH.Clear();
                EAMB.Clear();
                emailAddressesCounter.Clear();
                // Every control change in this method goes through Invoke, so the update runs on
                // the thread that owns the control. Because Control.Invoke waits for that update,
                // the status text is already shown when the next step starts.
                labelMigratingFolder.Invoke(new Action(() => { labelMigratingFolder.Text = "Extracting items from selected items."; }));
                labelMigratingFolder.Invoke(new Action(() => { toolTip1.SetToolTip(this.labelMigratingFolder, "Extracting items from selected items."); }));

                // The bar runs from 0 to the number of selected rows. Each loop sets Value to its
                // 1-based row counter before reading the row, so three rows show 1, 2 and 3. If
                // rows are capped or the run stops early, the final status block still fills the
                // bar to Maximum.
                progressBar1.Invoke(new Action(() => { progressBar1.Minimum = 0; }));
                progressBar1.Invoke(new Action(() => { progressBar1.Value = 0; }));
                iProcessing = 0;
                progressBar1.Invoke(new Action(() => { progressBar1.Maximum = MainFormCustom.m_DGV_Selected.Count; }));
                // m_bool is cleared at the start and polled once per row in every loop. When it
                // reads true, the current loop breaks and the final block reports an abort instead
                // of completion.
                m_bool = false;
                // For Outlook, messages are fetched live from the chosen profile through
                // Redemption. The class-based filtering that the file branches do inline is left
                // entirely to GetEmailAndAddEX.
                if (MainFormCustom.m_ViewType == "Outlook")
                {
                    // icount is the 1-based position of the current row. It drives the progress
                    // value, the status text and the free-mode cap, and it advances even when a
                    // row fails.
                    int icount = 1;
                    // An existing session is logged off first so that the logon below uses
                    // m_ChoosedProfile and not whatever profile was already open. Each
                    // Missing.Value fills an optional COM parameter of Logon with its default.
                    if ((MainFormCustom.m_NS != null) && (MainFormCustom.m_NS.LoggedOn))
                    {
                        MainFormCustom.m_NS.Logoff();
                    }
                    MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                    // The store is resolved once from m_ViewStoreID and shared by all rows. Each
                    // row's Tag must therefore be the entry ID string of a message in that same
                    // store.
                    Redemption.RDOStore currStore = MainFormCustom.m_NS.GetStoreFromID(MainFormCustom.m_ViewStoreID, System.Reflection.Missing.Value);
                    foreach (DataGridViewRow dr in MainFormCustom.m_DGV_Selected)
                    {
                        // In free or expired mode this break fires when icount reaches 26, so at
                        // most 25 rows are read. The test sits before the try, so a row that
                        // failed earlier still counts toward the cap.
                        if ((CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion) && icount > 25)
                            break;
                        try
                        {
                            // The message is looked up before the abort flag is checked. On the
                            // row where m_bool is first seen true, one lookup happens and then the
                            // loop ends without extracting from it.
                            Redemption.RDOMail msg = (Redemption.RDOMail)(currStore.GetMessageFromID((string)dr.Tag, System.Reflection.Missing.Value));
                            if (m_bool)
                            {
                                break;
                            }

                            // Invoke blocks until the UI thread has run the lambda, so the
                            // captured icount is read before the increment at the end of this
                            // pass. The label then shows the row being processed, for example
                            // "item No.- 2 of 3".
                            progressBar1.Invoke(new Action(() => { progressBar1.Value = icount; }));
                            label1.Invoke(new Action(() => { label1.Text = "Extracting item No.- " + icount.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString(); }));
                            // The RDOMail object is handed over whole. Which categories and
                            // properties are read from it is decided by GetEmailAndAddEX, not by
                            // this loop.
                            GetEmailAndAddEX(msg);
                        }
                        catch (Exception ex)
                        {
                            // A failed lookup or extraction is logged with time, message and stack
                            // trace, and the loop moves on. icount is still incremented below, so
                            // the numbering keeps matching row positions.
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                        }
                        // The increment sits outside the try, so icount stays in step with the row
                        // position whether or not the row succeeded.
                        icount++;
                    }
                    // The session opened above is closed after the loop, whether the loop ended
                    // normally, hit the cap or was aborted. An exception from Logon or
                    // GetStoreFromID skips this logoff and goes to the outer catch.
                    if ((MainFormCustom.m_NS != null) && (MainFormCustom.m_NS.LoggedOn))
                    {
                        MainFormCustom.m_NS.Logoff();
                    }
                }
                else if (MainFormCustom.m_ViewType == "OLM")
                {
                    // The OLM branch reads items from the file open in the view and handles mail
                    // items inline, field by field, instead of calling GetEmailFromMapimessage.
                    int icount = 1;
                    // m_OLM is a form field, opened from m_ViewFile for the length of the loop and
                    // then disposed and cleared. If FromFile throws, the outer catch takes over
                    // and no row is read.
                    m_OLM = Aspose.Email.Storage.Olm.OlmStorage.FromFile(MainFormCustom.m_ViewFile);
                    foreach (DataGridViewRow dr in MainFormCustom.m_DGV_Selected)
                    {
                        // The OLM cap is tighter than the other branches: the break fires at
                        // icount 11, so free or expired mode reads at most 10 rows.
                        if ((CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion) && icount > 10)
                            break;
                        try
                        {
                            // For OLM the abort check comes first in the row, so once m_bool is
                            // set no further message is extracted from the file.
                            if (m_bool)
                            {
                                break;
                            }
                            progressBar1.Invoke(new Action(() => { progressBar1.Value = icount; }));
                            label1.Invoke(new Action(() => { label1.Text = "Extracting item No.- " + icount.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString(); }));
                            // The Tag is an OlmMessageInfo gathered when the grid was filled.
                            // ExtractMapiMessage reads the full message from the open storage,
                            // which is why m_OLM must stay open until the loop ends.
                            Aspose.Email.Mapi.MapiMessage msg = m_OLM.ExtractMapiMessage((Aspose.Email.Storage.Olm.OlmMessageInfo)dr.Tag);
                            // MessageClass decides which block reads the item. A class that
                            // matches none of the tests below, such as a meeting request, is
                            // skipped in this branch because there is no final else.
                            string messageclass = msg.MessageClass;
                            // Both spellings of the note class are listed because == is a
                            // case-sensitive, ordinal comparison, so "IPM.Note" would not match
                            // "IPM.NOTE". Posts are read with the same note logic.
                            if (((messageclass == "IPM.Note") || (messageclass == "IPM.NOTE") || (messageclass == "IPM.Post")))
                            {
                                var v = msg;
                                // Bcc addresses come from two places: recipient-table entries
                                // typed MAPI_BCC, and the PR_DISPLAY_BCC_W property. An address
                                // present in both is passed twice; whether duplicates are merged
                                // is up to add_address_to_list.
                                if (m_BoolBCC)
                                {
                                    // A recipient with a null EmailAddress is skipped, not passed
                                    // on as null. The Count test only avoids entering the loop
                                    // when the table is empty.
                                    if (v.Recipients.Count > 0)
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient rep in v.Recipients)
                                        {
                                            if (rep.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_BCC))
                                            {
                                                string email = rep.EmailAddress;
                                                if (email != null)
                                                {
                                                    add_address_to_list(email, "Bcc");
                                                }
                                            }
                                        }
                                    }
                                    // The property indexer result is checked for null before use,
                                    // so a message without this property adds nothing here.
                                    Aspose.Email.Mapi.MapiProperty p1 = v.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_DISPLAY_BCC_W];
                                    if (p1 != null)
                                    {
                                        // PR_DISPLAY_BCC_W holds UTF-16LE text, hence
                                        // Encoding.Unicode. The Replace removes NUL characters,
                                        // including the terminator. For the bytes 61 00 62 00 00
                                        // 00 the result is "ab". The decoded string is passed as
                                        // one argument.
                                        string email = System.Text.Encoding.Unicode.GetString(p1.Data, 0, p1.Data.Length).Replace("\0", "");
                                        add_address_to_list(email, "Bcc");
                                    }
                                }
                                // Cc uses the same two sources as Bcc: MAPI_CC entries from the
                                // recipient table, and the PR_DISPLAY_CC_W string decoded from
                                // UTF-16 with NULs removed. All of these are labelled "Cc".
                                if (m_BoolCC)
                                {
                                    if (v.Recipients.Count > 0)
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient rep in v.Recipients)
                                        {
                                            if (rep.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_CC))
                                            {
                                                string email = rep.EmailAddress;
                                                if (email != null)
                                                {
                                                    add_address_to_list(email, "Cc");
                                                }
                                            }
                                        }
                                    }
                                    // If this property is missing, only the recipient-table pass
                                    // above contributes Cc addresses for the message.
                                    Aspose.Email.Mapi.MapiProperty p2 = v.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_DISPLAY_CC_W];
                                    if (p2 != null)
                                    {
                                        String email = System.Text.Encoding.Unicode.GetString(p2.Data, 0, p2.Data.Length).Replace("\0", "");
                                        add_address_to_list(email, "Cc");
                                    }
                                }
                                // The To category gathers the most sources: MAPI_TO recipients,
                                // the PR_DISPLAY_TO_W string, the received-representing address
                                // and the received-by address. The last two let the mailbox
                                // receiving the item be listed under "To" as well.
                                if (m_BoolTo)
                                {
                                    if (v.Recipients.Count > 0)
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient rep in v.Recipients)
                                        {
                                            if (rep.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_TO))
                                            {
                                                string email = rep.EmailAddress;
                                                if (email != null)
                                                {
                                                    add_address_to_list(email, "To");
                                                }
                                            }
                                        }
                                    }
                                    // The display-To string is decoded like the Bcc and Cc
                                    // strings: UTF-16, with NULs stripped, passed as a single
                                    // value.
                                    Aspose.Email.Mapi.MapiProperty p3 = v.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_DISPLAY_TO_W];
                                    if (p3 != null)
                                    {
                                        string email = System.Text.Encoding.Unicode.GetString(p3.Data, 0, p3.Data.Length).Replace("\0", "");
                                        add_address_to_list(email, "To");
                                    }
                                    // This tag has no _W suffix, so its bytes are decoded with
                                    // Encoding.Default, the system ANSI code page, instead of
                                    // UTF-16. For ASCII text that means one byte per character: 61
                                    // 62 00 becomes "ab" after the NUL is removed.
                                    Aspose.Email.Mapi.MapiProperty p4 = v.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_RCVD_REPRESENTING_EMAIL_ADDRESS];
                                    if (p4 != null)
                                    {
                                        string email = System.Text.Encoding.Default.GetString(p4.Data, 0, p4.Data.Length).Replace("\0", "");
                                        add_address_to_list(email, "To");
                                    }
                                    // The received-by property is a _W tag again and goes back to
                                    // UTF-16 decoding. A message that carries neither received
                                    // property adds only the recipient-table and display-To
                                    // values.
                                    Aspose.Email.Mapi.MapiProperty p5 = v.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_RECEIVED_BY_EMAIL_ADDRESS_W];
                                    if (p5 != null)
                                    {
                                        string email = System.Text.Encoding.Unicode.GetString(p5.Data, 0, p5.Data.Length).Replace("\0", "");
                                        add_address_to_list(email, "To");
                                    }
                                }
                                // From has no recipient-table pass. It reads three single-value
                                // properties: the sender's address, the sent-representing address
                                // and the sent-representing SMTP address. Each one is present or
                                // absent on its own, and each present one is decoded as UTF-16.
                                if (m_BoolFrom)
                                {
                                    Aspose.Email.Mapi.MapiProperty p6 = v.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_SENDER_EMAIL_ADDRESS_W];
                                    if (p6 != null)
                                    {
                                        string email = System.Text.Encoding.Unicode.GetString(p6.Data, 0, p6.Data.Length).Replace("\0", "");
                                        add_address_to_list(email, "From");
                                    }
                                    Aspose.Email.Mapi.MapiProperty p7 = v.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_SENT_REPRESENTING_EMAIL_ADDRESS_W];
                                    if (p7 != null)
                                    {
                                        string email = System.Text.Encoding.Unicode.GetString(p7.Data, 0, p7.Data.Length).Replace("\0", "");
                                        add_address_to_list(email, "From");
                                    }
                                    // The SMTP form is read in addition to the sent-representing
                                    // address above. When both are set, both reach
                                    // add_address_to_list under "From".
                                    Aspose.Email.Mapi.MapiProperty p8 = v.Properties[Aspose.Email.Mapi.MapiPropertyTag.PR_SENT_REPRESENTING_SMTP_ADDRESS_W];
                                    if (p8 != null)
                                    {
                                        string email = System.Text.Encoding.Unicode.GetString(p8.Data, 0, p8.Data.Length).Replace("\0", "");
                                        add_address_to_list(email, "From");
                                    }
                                }
                            }
                            else if (messageclass.Equals("IPM.Contact"))
                            {
                                // Contacts are read only when m_BoolContact is set; otherwise the
                                // item counts toward progress but adds nothing.
                                if (m_BoolContact)
                                {
                                    // ToMapiMessageItem returns the typed item for the message
                                    // class, and the cast relies on the class test above. Each of
                                    // the three email slots has its own try, so a slot that
                                    // throws, for example an unset entry, is logged without losing
                                    // the other two.
                                    Aspose.Email.Mapi.MapiContact contact = (Aspose.Email.Mapi.MapiContact)msg.ToMapiMessageItem();
                                    try
                                    {
                                        string email = contact.ElectronicAddresses.Email1.EmailAddress;
                                        if (email != null)
                                        {
                                            add_address_to_list(email, "Contact");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                    try
                                    {
                                        // The second slot is read even if the first failed,
                                        // because that failure was already caught and logged.
                                        string email = contact.ElectronicAddresses.Email2.EmailAddress;
                                        if (email != null)
                                        {
                                            add_address_to_list(email, "Contact");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                    try
                                    {
                                        // The third slot follows the same pattern. A contact with
                                        // all three slots set adds three "Contact" entries, and
                                        // one with none set adds nothing.
                                        string email = contact.ElectronicAddresses.Email3.EmailAddress;
                                        if (email != null)
                                        {
                                            add_address_to_list(email, "Contact");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                            else if (messageclass.Equals("IPM.DistList"))
                            {
                                // Distribution lists share the m_BoolContact switch and the
                                // "Contact" label with contacts. Each member with a non-null
                                // address is added, and a failure partway through the members
                                // stops the rest of that list only.
                                if (m_BoolContact)
                                {
                                    Aspose.Email.Mapi.MapiDistributionList list = (Aspose.Email.Mapi.MapiDistributionList)msg.ToMapiMessageItem();
                                    try
                                    {
                                        if (list.Members.Count > 0)
                                        {
                                            foreach (Aspose.Email.Mapi.MapiDistributionListMember rep in list.Members)
                                            {
                                                if (rep.EmailAddress != null)
                                                {
                                                    add_address_to_list(rep.EmailAddress, "Contact");
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                            else if (messageclass.Equals("IPM.Task"))
                            {
                                // For tasks, the Users.Attendees collection and the recipient
                                // table are read in separate tries. An address that appears in
                                // both is passed twice, and an error in the first pass does not
                                // prevent the second.
                                if (m_BoolTask)
                                {
                                    Aspose.Email.Mapi.MapiTask task = (Aspose.Email.Mapi.MapiTask)msg.ToMapiMessageItem();
                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient d in task.Users.Attendees)
                                        {
                                            if (d.EmailAddress != null)
                                            {
                                                add_address_to_list(d.EmailAddress, "Task");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient d in task.Recipients)
                                        {
                                            if (d.EmailAddress != null)
                                            {
                                                add_address_to_list(d.EmailAddress, "Task");

                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                            else if (messageclass.Equals("IPM.Appointment"))
                            {
                                // Appointments contribute up to three groups under "Calendar": the
                                // organizer, the recipient table and
                                // Attendees.AppointmentRecipients. Each group is in its own try,
                                // so a missing organizer does not block the attendee lists.
                                if (m_BoolCalendar)
                                {
                                    Aspose.Email.Mapi.MapiCalendar calendar = (Aspose.Email.Mapi.MapiCalendar)msg.ToMapiMessageItem();
                                    try
                                    {
                                        string email = calendar.Organizer.EmailAddress;
                                        if (email != null)
                                        {
                                            add_address_to_list(email, "Calendar");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                    // The recipient table and the attendee collection can name the
                                    // same people. Both are passed on, and any merging happens in
                                    // add_address_to_list.
                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient d in calendar.Recipients)
                                        {
                                            if (d.EmailAddress != null)
                                            {
                                                add_address_to_list(d.EmailAddress, "Calendar");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                    try
                                    {

                                        foreach (Aspose.Email.Mapi.MapiRecipient d in calendar.Attendees.AppointmentRecipients)
                                        {
                                            if (d.EmailAddress != null)
                                            {
                                                add_address_to_list(d.EmailAddress, "Calendar");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                            else if (messageclass.Equals("IPM.Activity"))
                            {
                                // Journal items are read only when m_BoolJournal is set, and only
                                // recipients typed MAPI_BCC are collected. To and Cc recipients on
                                // a journal entry add nothing here.
                                if (m_BoolJournal)
                                {
                                    Aspose.Email.Mapi.MapiJournal journal = (Aspose.Email.Mapi.MapiJournal)msg.ToMapiMessageItem();
                                    try
                                    {
                                        if (journal.Recipients.Count > 0)
                                        {
                                            foreach (Aspose.Email.Mapi.MapiRecipient rep in journal.Recipients)
                                            {
                                                if (rep.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_BCC))
                                                {
                                                    string email = rep.EmailAddress;
                                                    if (email != null)
                                                    {
                                                        add_address_to_list(email, "Journal");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure not caught inside the class blocks, such as extraction
                            // or a cast, is logged here and the loop goes on to the next row.
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                        }
                        // As in the Outlook loop, the counter advances after the try, so failed
                        // rows still consume a position and count toward the cap.
                        icount++;
                    }
                    // The OLM file is released only after the loop, whether the loop ended
                    // normally, hit the cap or was aborted. Clearing the field stops later code
                    // from reusing a disposed storage.
                    m_OLM.Dispose();
                    m_OLM = null;

                }
                else if (MainFormCustom.m_ViewType == "MBOX File")
                {
                    // In the MBOX file branch every row already carries a parsed message, so
                    // nothing is read from disk per row and no size is added up for usage
                    // tracking.
                    try
                    {
                        int icount = 1;
                        foreach (DataGridViewRow dr in MainFormCustom.m_DGV_Selected)
                        {
                            try
                            {
                                if (m_bool)
                                {
                                    break;
                                }
                                // The cap test here sits inside the try, after the abort check. It
                                // breaks at icount 26, so at most 25 rows are read in free or
                                // expired mode.
                                if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                {
                                    if (icount > 25) break;
                                }

                                progressBar1.Invoke(new Action(() => { progressBar1.Value = icount; }));
                                label1.Invoke(new Action(() => { label1.Text = "Extracting item No.- " + icount.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString(); }));
                                // The Tag is an Aspose.Email.MailMessage held in memory.
                                // FromMailMessage converts it to a MapiMessage so the same class
                                // tests and property readers as the other file branches can be
                                // used.
                                Aspose.Email.Mapi.MapiMessage eml1 = Aspose.Email.Mapi.MapiMessage.FromMailMessage((Aspose.Email.MailMessage)dr.Tag);
                                string messageclass = eml1.MessageClass;
                                // Mail and post items go to GetEmailFromMapimessage, which applies
                                // the Bcc, Cc, To and From switches itself. The OLM branch does
                                // the same work inline.
                                if (((messageclass == "IPM.Note") || (messageclass == "IPM.NOTE") || (messageclass == "IPM.Post")))
                                {
                                    Aspose.Email.Mapi.MapiMessage v = eml1;
                                    GetEmailFromMapimessage(v);
                                }
                                else if (messageclass.Equals("IPM.Contact"))
                                {
                                    // This and the following class blocks repeat the OLM logic
                                    // against the converted message. Any class not listed, such as
                                    // a meeting request, is skipped because this branch has no
                                    // final else.
                                    if (m_BoolContact)
                                    {
                                        Aspose.Email.Mapi.MapiContact contact = (Aspose.Email.Mapi.MapiContact)eml1.ToMapiMessageItem();
                                        try
                                        {
                                            string email = contact.ElectronicAddresses.Email1.EmailAddress;
                                            if (email != null)
                                            {
                                                add_address_to_list(email, "Contact");
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        }
                                        try
                                        {
                                            string email = contact.ElectronicAddresses.Email2.EmailAddress;
                                            if (email != null)
                                            {
                                                add_address_to_list(email, "Contact");
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        }
                                        try
                                        {
                                            string email = contact.ElectronicAddresses.Email3.EmailAddress;
                                            if (email != null)
                                            {
                                                add_address_to_list(email, "Contact");
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        }
                                    }

                                }
                                else if (messageclass.Equals("IPM.DistList"))
                                {

                                    if (m_BoolContact)
                                    {
                                        // The distribution-list cast comes before the try, so a
                                        // failed conversion is caught by the row handler below
                                        // rather than by the member-loop handler.
                                        Aspose.Email.Mapi.MapiDistributionList list = (Aspose.Email.Mapi.MapiDistributionList)eml1.ToMapiMessageItem();
                                        try
                                        {
                                            if (list.Members.Count > 0)
                                            {
                                                foreach (Aspose.Email.Mapi.MapiDistributionListMember rep in list.Members)
                                                {
                                                    if (rep.EmailAddress != null)
                                                    {
                                                        add_address_to_list(rep.EmailAddress, "Contact");
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        }
                                    }
                                }
                                else if (messageclass.Equals("IPM.Task"))
                                {

                                    if (m_BoolTask)
                                    {
                                        // The task cast is likewise outside the per-collection
                                        // tries. If it throws, the row is logged as a whole and
                                        // both attendee passes are skipped.
                                        Aspose.Email.Mapi.MapiTask task = (Aspose.Email.Mapi.MapiTask)eml1.ToMapiMessageItem();
                                        try
                                        {
                                            foreach (Aspose.Email.Mapi.MapiRecipient d in task.Users.Attendees)
                                            {
                                                if (d.EmailAddress != null)
                                                {
                                                    add_address_to_list(d.EmailAddress, "Task");
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        }
                                        try
                                        {
                                            foreach (Aspose.Email.Mapi.MapiRecipient d in task.Recipients)
                                            {
                                                if (d.EmailAddress != null)
                                                {
                                                    add_address_to_list(d.EmailAddress, "Task");
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        }
                                    }
                                }
                                else if (messageclass.Equals("IPM.Appointment"))
                                {

                                    if (m_BoolCalendar)
                                    {
                                        // The organizer is read first and may be null or throw.
                                        // Both cases leave the recipient and attendee passes below
                                        // unaffected.
                                        Aspose.Email.Mapi.MapiCalendar calendar = (Aspose.Email.Mapi.MapiCalendar)eml1.ToMapiMessageItem();
                                        try
                                        {
                                            string email = calendar.Organizer.EmailAddress;
                                            if (email != null)
                                            {
                                                add_address_to_list(email, "Calendar");
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        }
                                        try
                                        {
                                            foreach (Aspose.Email.Mapi.MapiRecipient d in calendar.Recipients)
                                            {
                                                if (d.EmailAddress != null)
                                                {
                                                    add_address_to_list(d.EmailAddress, "Calendar");
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        }
                                        try
                                        {
                                            foreach (Aspose.Email.Mapi.MapiRecipient d in calendar.Attendees.AppointmentRecipients)
                                            {
                                                if (d.EmailAddress != null)
                                                {
                                                    add_address_to_list(d.EmailAddress, "Calendar");
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        }
                                    }
                                }
                                else if (messageclass.Equals("IPM.Activity"))
                                {

                                    if (m_BoolJournal)
                                    {
                                        // The journal Bcc-only rule applies here as well: other
                                        // recipient types on the item are not collected.
                                        Aspose.Email.Mapi.MapiJournal journal = (Aspose.Email.Mapi.MapiJournal)eml1.ToMapiMessageItem();
                                        try
                                        {
                                            if (journal.Recipients.Count > 0)
                                            {
                                                foreach (Aspose.Email.Mapi.MapiRecipient rep in journal.Recipients)
                                                {
                                                    if (rep.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_BCC))
                                                    {
                                                        string email = rep.EmailAddress;
                                                        if (email != null)
                                                        {
                                                            add_address_to_list(email, "Journal");
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Per-row failures, including a Tag that is not a MailMessage, are
                                // logged and the row is skipped.
                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            }
                            icount++;
                        }
                    }
                    catch (Exception ex)
                    {
                        // This outer handler catches only what escapes the per-row try, such as an
                        // exception from enumerating the selection. The method then continues to
                        // the final status block.
                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    }
                }
                else if ((MainFormCustom.m_ViewType == "MBOX Folder") || (MainFormCustom.m_ViewType == "MBOX Root Folder"))
                {
                    // MBOX folder and root-folder views list one file path per row. Each file is
                    // parsed here, and in licensed mode the file sizes are added up and recorded
                    // after the loop.
                    try
                    {
                        int icount = 1;
                        // size collects the byte length of every licensed-mode file reached in
                        // this run. It stays 0 in free or expired mode, which stops the registry
                        // update below.
                        long size = 0;
                        {
                            foreach (DataGridViewRow dr in MainFormCustom.m_DGV_Selected)
                            {
                                try
                                {
                                    if (m_bool)
                                    {
                                        break;
                                    }
                                    progressBar1.Invoke(new Action(() => { progressBar1.Value = icount; }));
                                    label1.Invoke(new Action(() => { label1.Text = "Extracting item No.- " + icount.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString(); }));

                                    // PreserveTnefAttachments keeps TNEF attachments as they are
                                    // when the file is loaded. The loaded MailMessage is then
                                    // converted to MapiMessage for the class tests.
                                    Aspose.Email.EmlLoadOptions ooo = new Aspose.Email.EmlLoadOptions();
                                    ooo.PreserveTnefAttachments = true;
                                    Aspose.Email.Mapi.MapiMessage eml1 = Aspose.Email.Mapi.MapiMessage.FromMailMessage(Aspose.Email.MailMessage.Load((string)dr.Tag, ooo));
                                    // Here the cap is checked after the file has been parsed, so
                                    // in free or expired mode the 26th file is loaded and then the
                                    // loop breaks without using it. Up to 25 rows are extracted.
                                    if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                    {
                                        if (icount > 25) break;
                                    }
                                    else
                                    {
                                        // The length is read from the same path that was just
                                        // loaded. Three files of 1000, 2500 and 500 bytes give a
                                        // size of 4000. A row whose load threw never reaches this
                                        // line and adds nothing.
                                        System.IO.FileInfo fi = new System.IO.FileInfo((string)dr.Tag);
                                        size = size + (int)fi.Length;
                                    }
                                    string messageclass = eml1.MessageClass;

                                    // Notes and posts are handed to GetEmailFromMapimessage.
                                    // Unlisted classes are skipped in this branch, as in the MBOX
                                    // file branch.
                                    if (((messageclass == "IPM.Note") || (messageclass == "IPM.NOTE") || (messageclass == "IPM.Post")))
                                    {
                                        Aspose.Email.Mapi.MapiMessage v = eml1;
                                        GetEmailFromMapimessage(v);
                                    }
                                    else if (messageclass.Equals("IPM.Contact"))
                                    {

                                        if (m_BoolContact)
                                        {
                                            // The contact handling matches the other branches:
                                            // three address slots, each read in its own try.
                                            Aspose.Email.Mapi.MapiContact contact = (Aspose.Email.Mapi.MapiContact)eml1.ToMapiMessageItem();
                                            try
                                            {
                                                string email = contact.ElectronicAddresses.Email1.EmailAddress;
                                                if (email != null)
                                                {
                                                    add_address_to_list(email, "Contact");
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            }
                                            try
                                            {
                                                string email = contact.ElectronicAddresses.Email2.EmailAddress;
                                                if (email != null)
                                                {
                                                    add_address_to_list(email, "Contact");
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            }
                                            try
                                            {
                                                string email = contact.ElectronicAddresses.Email3.EmailAddress;
                                                if (email != null)
                                                {
                                                    add_address_to_list(email, "Contact");
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            }
                                        }
                                    }
                                    else if (messageclass.Equals("IPM.DistList"))
                                    {

                                        if (m_BoolContact)
                                        {
                                            // Members of a distribution list loaded from an MBOX
                                            // folder file are added under "Contact", the same
                                            // label used for contact items.
                                            Aspose.Email.Mapi.MapiDistributionList list = (Aspose.Email.Mapi.MapiDistributionList)eml1.ToMapiMessageItem();
                                            try
                                            {
                                                if (list.Members.Count > 0)
                                                {
                                                    foreach (Aspose.Email.Mapi.MapiDistributionListMember rep in list.Members)
                                                    {
                                                        if (rep.EmailAddress != null)
                                                        {
                                                            add_address_to_list(rep.EmailAddress, "Contact");
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            }
                                        }
                                    }
                                    else if (messageclass.Equals("IPM.Task"))
                                    {

                                        if (m_BoolTask)
                                        {
                                            // Task attendees and recipients are read in two
                                            // separate passes; see the other branches for the
                                            // duplicate behaviour.
                                            Aspose.Email.Mapi.MapiTask task = (Aspose.Email.Mapi.MapiTask)eml1.ToMapiMessageItem();
                                            try
                                            {
                                                foreach (Aspose.Email.Mapi.MapiRecipient d in task.Users.Attendees)
                                                {
                                                    if (d.EmailAddress != null)
                                                    {
                                                        add_address_to_list(d.EmailAddress, "Task");
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            }
                                            try
                                            {
                                                foreach (Aspose.Email.Mapi.MapiRecipient d in task.Recipients)
                                                {
                                                    if (d.EmailAddress != null)
                                                    {
                                                        add_address_to_list(d.EmailAddress, "Task");
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            }
                                        }
                                    }
                                    else if (messageclass.Equals("IPM.Appointment"))
                                    {

                                        if (m_BoolCalendar)
                                        {
                                            // Appointment handling covers the organizer, the
                                            // recipients and the attendee recipients, each read in
                                            // its own try.
                                            Aspose.Email.Mapi.MapiCalendar calendar = (Aspose.Email.Mapi.MapiCalendar)eml1.ToMapiMessageItem();
                                            try
                                            {
                                                string email = calendar.Organizer.EmailAddress;
                                                if (email != null)
                                                {
                                                    add_address_to_list(email, "Calendar");
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            }
                                            try
                                            {
                                                foreach (Aspose.Email.Mapi.MapiRecipient d in calendar.Recipients)
                                                {
                                                    if (d.EmailAddress != null)
                                                    {
                                                        add_address_to_list(d.EmailAddress, "Calendar");
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            }
                                            try
                                            {
                                                foreach (Aspose.Email.Mapi.MapiRecipient d in calendar.Attendees.AppointmentRecipients)
                                                {
                                                    if (d.EmailAddress != null)
                                                    {
                                                        add_address_to_list(d.EmailAddress, "Calendar");
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            }
                                        }
                                    }
                                    else if (messageclass.Equals("IPM.Activity"))
                                    {

                                        if (m_BoolJournal)
                                        {
                                            // Only Bcc-typed journal recipients are collected here
                                            // too.
                                            Aspose.Email.Mapi.MapiJournal journal = (Aspose.Email.Mapi.MapiJournal)eml1.ToMapiMessageItem();
                                            try
                                            {
                                                if (journal.Recipients.Count > 0)
                                                {
                                                    foreach (Aspose.Email.Mapi.MapiRecipient rep in journal.Recipients)
                                                    {
                                                        if (rep.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_BCC))
                                                        {
                                                            string email = rep.EmailAddress;
                                                            if (email != null)
                                                            {
                                                                add_address_to_list(email, "Journal");
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A file that cannot be loaded or converted is logged and
                                    // skipped. Its size is not counted, because the size is added
                                    // only after a successful load.
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                }
                                icount++;
                            }
                        }
                        // Size-based usage is recorded only in licensed mode and only after all
                        // rows are processed. Aborting partway still records the bytes of the
                        // files read before the abort.
                        if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                        {
                            // This repeats the branch's own view-type test, so within this branch
                            // the write depends only on the size check below.
                            if ((MainFormCustom.m_ViewType == "MBOX Folder") || (MainFormCustom.m_ViewType == "MBOX Root Folder"))
                            {
                                // No write happens when nothing was counted, for example when
                                // every row failed to load or all files were empty.
                                if (size > 0)
                                {
                                    RegistryKey key_KMSSetup = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                    if (key_KMSSetup == null)
                                    {
                                        key_KMSSetup = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                    }
                                    RegistryKey key_KERNEL_MSG_CONVERTER = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                                    // The run's bytes are added to the running total held in
                                    // CForLaunchUp. With m_UsedSize at 10000 and this run's size
                                    // at 4000, the total becomes 14000. The decimal string "14000"
                                    // is then encrypted and stored under v12 in both hives.
                                    CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + size;
                                    string ss = CForLaunchUp.m_UsedSize.ToString();
                                    ss = AesOperation.Encrypt(ss, funToIV(), funToAESKEY());
                                    // As with v11, both keys must exist and be writable. A null
                                    // key here throws into this branch's catch, after m_UsedSize
                                    // has already been raised in memory.
                                    key_KMSSetup.SetValue("v12", ss);
                                    key_KERNEL_MSG_CONVERTER.SetValue("v12", ss);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                        // On an exception that escapes this branch's loop or registry write, the
                        // error is logged and m_PS is cleared. m_PS is cleared again after all
                        // branches, so it ends null on every path that reaches there.
                        m_PS = null;
                    }
                }
                else if ((MainFormCustom.m_ViewType == "EMLX Folder") || (MainFormCustom.m_ViewType == "EMLX File"))
                {
                    // EMLX rows each hold a file path. Sizes are added up in licensed mode, and
                    // the registry write happens after the loop, as in the MBOX folder branch.
                    long size = 0;
                    int icount = 1;
                    foreach (DataGridViewRow dr in MainFormCustom.m_DGV_Selected)
                    {
                        try
                        {
                            if (m_bool)
                            {
                                break;
                            }
                            // This cap uses >= 25, so the break fires when icount reaches 25: free
                            // or expired mode extracts at most 24 rows here, one fewer than in the
                            // Outlook, MBOX and OST/PST branches.
                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                            {
                                if (icount >= 25) break;
                            }
                            else
                            {
                                // Unlike the MBOX folder branch, the size is read before the file
                                // is parsed. A file that exists but fails to load is therefore
                                // still counted in size.
                                System.IO.FileInfo fi = new System.IO.FileInfo((string)dr.Tag);
                                size = size + (int)fi.Length;
                            }

                            progressBar1.Invoke(new Action(() => { progressBar1.Value = icount; }));
                            label1.Invoke(new Action(() => { label1.Text = "Extracting item No.- " + icount.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString(); }));

                            // PreserveEmbeddedMessageFormat keeps attached messages in their own
                            // format when loading. MapiMessage.Load reads the EMLX file straight
                            // into MAPI form, with no MailMessage step.
                            Aspose.Email.EmlxLoadOptions lm = new Aspose.Email.EmlxLoadOptions();
                            lm.PreserveEmbeddedMessageFormat = true;
                            Aspose.Email.Mapi.MapiMessage eml1 = Aspose.Email.Mapi.MapiMessage.Load((string)dr.Tag, lm);
                            string messageclass = eml1.MessageClass;
                            // Mail and posts use GetEmailFromMapimessage, and the listed non-mail
                            // classes use the blocks below. The final else sends every other class
                            // to GetEmailFromMapimessage as well.
                            if ((messageclass == "IPM.Note") || (messageclass == "IPM.NOTE") || (messageclass == "IPM.Post"))
                            {
                                Aspose.Email.Mapi.MapiMessage v = eml1;
                                GetEmailFromMapimessage(v);
                            }
                            else if (messageclass.Equals("IPM.Contact"))
                            {
                                if (m_BoolContact)
                                {
                                    // Contact slots are read as in the other branches, with each
                                    // one guarded separately.
                                    Aspose.Email.Mapi.MapiContact contact = (Aspose.Email.Mapi.MapiContact)eml1.ToMapiMessageItem();
                                    try
                                    {
                                        string email = contact.ElectronicAddresses.Email1.EmailAddress;
                                        if (email != null)
                                        {
                                            add_address_to_list(email, "Contact");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                    try
                                    {
                                        string email = contact.ElectronicAddresses.Email2.EmailAddress;
                                        if (email != null)
                                        {
                                            add_address_to_list(email, "Contact");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                    try
                                    {
                                        string email = contact.ElectronicAddresses.Email3.EmailAddress;
                                        if (email != null)
                                        {
                                            add_address_to_list(email, "Contact");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                }

                            }
                            else if (messageclass.Equals("IPM.DistList"))
                            {

                                if (m_BoolContact)
                                {
                                    // Distribution-list members are added under "Contact", and a
                                    // failure inside the member loop is logged for this item only.
                                    Aspose.Email.Mapi.MapiDistributionList list = (Aspose.Email.Mapi.MapiDistributionList)eml1.ToMapiMessageItem();
                                    try
                                    {
                                        if (list.Members.Count > 0)
                                        {
                                            foreach (Aspose.Email.Mapi.MapiDistributionListMember rep in list.Members)
                                            {
                                                if (rep.EmailAddress != null)
                                                {
                                                    add_address_to_list(rep.EmailAddress, "Contact");
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                            else if (messageclass.Equals("IPM.Task"))
                            {

                                if (m_BoolTask)
                                {
                                    // Task attendees and task recipients are read in separate
                                    // tries.
                                    Aspose.Email.Mapi.MapiTask task = (Aspose.Email.Mapi.MapiTask)eml1.ToMapiMessageItem();
                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient d in task.Users.Attendees)
                                        {
                                            if (d.EmailAddress != null)
                                            {
                                                add_address_to_list(d.EmailAddress, "Task");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient d in task.Recipients)
                                        {
                                            if (d.EmailAddress != null)
                                            {
                                                add_address_to_list(d.EmailAddress, "Task");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                            else if (messageclass.Equals("IPM.Appointment"))
                            {

                                if (m_BoolCalendar)
                                {
                                    // The organizer, recipients and appointment recipients of a
                                    // calendar item each feed "Calendar".
                                    Aspose.Email.Mapi.MapiCalendar calendar = (Aspose.Email.Mapi.MapiCalendar)eml1.ToMapiMessageItem();
                                    try
                                    {
                                        string email = calendar.Organizer.EmailAddress;
                                        if (email != null)
                                        {
                                            add_address_to_list(email, "Calendar");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient d in calendar.Recipients)
                                        {
                                            if (d.EmailAddress != null)
                                            {
                                                add_address_to_list(d.EmailAddress, "Calendar");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient d in calendar.Attendees.AppointmentRecipients)
                                        {
                                            if (d.EmailAddress != null)
                                            {
                                                add_address_to_list(d.EmailAddress, "Calendar");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                            else if (messageclass.Equals("IPM.Activity"))
                            {

                                if (m_BoolJournal)
                                {
                                    // Journal items contribute only their Bcc-typed recipients.
                                    Aspose.Email.Mapi.MapiJournal journal = (Aspose.Email.Mapi.MapiJournal)eml1.ToMapiMessageItem();
                                    try
                                    {
                                        if (journal.Recipients.Count > 0)
                                        {
                                            foreach (Aspose.Email.Mapi.MapiRecipient rep in journal.Recipients)
                                            {
                                                if (rep.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_BCC))
                                                {
                                                    string email = rep.EmailAddress;
                                                    if (email != null)
                                                    {
                                                        add_address_to_list(email, "Journal");

                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                            else
                            {
                                // Items whose class matches no test above, for example meeting
                                // requests or reports, are still read as ordinary messages so
                                // their header addresses are collected. The MBOX branches skip
                                // such items instead.
                                Aspose.Email.Mapi.MapiMessage v = eml1;
                                GetEmailFromMapimessage(v);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A load or read failure is logged per row. Because the size was added
                            // before the load, the failed file still counts toward usage.
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                        }
                        icount++;
                    }

                    // After the loop, licensed runs add this run's bytes to m_UsedSize and store
                    // the new total, encrypted, under v12.
                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                    {
                        // The list covers the folder and single-file forms of EML, MSG and EMLX,
                        // so the same condition appears unchanged in each of those branches and is
                        // satisfied by this branch's view types.
                        if (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File"))
                        {
                            if (size > 0)
                            {
                                // The key lookup and write sequence matches the MBOX folder
                                // branch. There is no local catch around it here, so a missing key
                                // goes to the outer catch and ends with the error status instead
                                // of the completion message.
                                RegistryKey key_KMSSetup = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                if (key_KMSSetup == null)
                                {
                                    key_KMSSetup = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                }
                                RegistryKey key_KERNEL_MSG_CONVERTER = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                                CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + size;
                                string ss = CForLaunchUp.m_UsedSize.ToString();
                                ss = AesOperation.Encrypt(ss, funToIV(), funToAESKEY());
                                key_KMSSetup.SetValue("v12", ss);
                                key_KERNEL_MSG_CONVERTER.SetValue("v12", ss);
                            }
                        }
                    }

                }
                else if ((MainFormCustom.m_ViewType == "EML Folder") || (MainFormCustom.m_ViewType == "EML File"))
                {
                    // EML rows each hold a file path. The branch mirrors the EMLX branch apart
                    // from the load options used.
                    long size = 0;
                    int icount = 1;
                    foreach (DataGridViewRow dr in MainFormCustom.m_DGV_Selected)
                    {
                        try
                        {
                            if (m_bool)
                            {
                                break;
                            }
                            // The >= 25 cap again allows at most 24 rows in free or expired mode.
                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                            {
                                if (icount >= 25) break;
                            }
                            else
                            {
                                // The size is taken before parsing, so files that fail to load
                                // still add their length to this run's usage.
                                System.IO.FileInfo fi = new System.IO.FileInfo((string)dr.Tag);
                                size = size + (int)fi.Length;
                            }
                            progressBar1.Invoke(new Action(() => { progressBar1.Value = icount; }));
                            label1.Invoke(new Action(() => { label1.Text = "Extracting item No.- " + icount.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString(); }));

                            // EmlLoadOptions with PreserveTnefAttachments is passed to
                            // MapiMessage.Load, which reads the EML file directly into MAPI form.
                            // The MBOX folder branch goes through MailMessage.Load and
                            // FromMailMessage instead.
                            Aspose.Email.EmlLoadOptions ooo = new Aspose.Email.EmlLoadOptions();
                            ooo.PreserveTnefAttachments = true;
                            Aspose.Email.Mapi.MapiMessage emldddd = Aspose.Email.Mapi.MapiMessage.Load((string)dr.Tag, ooo);
                            string messageclass = emldddd.MessageClass;
                            // Notes and posts go to GetEmailFromMapimessage, and the category
                            // switches are applied there.
                            if (((messageclass == "IPM.Note") || (messageclass == "IPM.NOTE") || (messageclass == "IPM.Post")))
                            {
                                Aspose.Email.Mapi.MapiMessage v = emldddd;
                                GetEmailFromMapimessage(v);
                            }
                            else if (messageclass.Equals("IPM.Contact"))
                            {

                                if (m_BoolContact)
                                {
                                    // Contact handling is the same three-slot read, each slot
                                    // under its own try.
                                    Aspose.Email.Mapi.MapiContact contact = (Aspose.Email.Mapi.MapiContact)emldddd.ToMapiMessageItem();
                                    try
                                    {
                                        string email = contact.ElectronicAddresses.Email1.EmailAddress;
                                        if (email != null)
                                        {
                                            add_address_to_list(email, "Contact");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                    try
                                    {
                                        string email = contact.ElectronicAddresses.Email2.EmailAddress;
                                        if (email != null)
                                        {
                                            add_address_to_list(email, "Contact");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                    try
                                    {
                                        string email = contact.ElectronicAddresses.Email3.EmailAddress;
                                        if (email != null)
                                        {
                                            add_address_to_list(email, "Contact");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                            else if (messageclass.Equals("IPM.DistList"))
                            {

                                if (m_BoolContact)
                                {
                                    // Distribution-list members with a non-null address are added
                                    // under "Contact".
                                    Aspose.Email.Mapi.MapiDistributionList list = (Aspose.Email.Mapi.MapiDistributionList)emldddd.ToMapiMessageItem();
                                    try
                                    {
                                        if (list.Members.Count > 0)
                                        {
                                            foreach (Aspose.Email.Mapi.MapiDistributionListMember rep in list.Members)
                                            {
                                                if (rep.EmailAddress != null)
                                                {
                                                    add_address_to_list(rep.EmailAddress, "Contact");
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                            else if (messageclass.Equals("IPM.Task"))
                            {
                                if (m_BoolTask)
                                {
                                    // Tasks are read in two passes, over attendees and over
                                    // recipients.
                                    Aspose.Email.Mapi.MapiTask task = (Aspose.Email.Mapi.MapiTask)emldddd.ToMapiMessageItem();
                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient d in task.Users.Attendees)
                                        {
                                            if (d.EmailAddress != null)
                                            {
                                                add_address_to_list(d.EmailAddress, "Task");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient d in task.Recipients)
                                        {
                                            if (d.EmailAddress != null)
                                            {
                                                add_address_to_list(d.EmailAddress, "Task");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                            else if (messageclass.Equals("IPM.Appointment"))
                            {
                                if (m_BoolCalendar)
                                {
                                    // Calendar items are read from the organizer, the recipients
                                    // and the appointment recipients.
                                    Aspose.Email.Mapi.MapiCalendar calendar = (Aspose.Email.Mapi.MapiCalendar)emldddd.ToMapiMessageItem();
                                    try
                                    {
                                        string email = calendar.Organizer.EmailAddress;
                                        if (email != null)
                                        {
                                            add_address_to_list(email, "Calendar");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient d in calendar.Recipients)
                                        {
                                            if (d.EmailAddress != null)
                                            {
                                                add_address_to_list(d.EmailAddress, "Calendar");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient d in calendar.Attendees.AppointmentRecipients)
                                        {
                                            if (d.EmailAddress != null)
                                            {
                                                add_address_to_list(d.EmailAddress, "Calendar");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                            else if (messageclass.Equals("IPM.Activity"))
                            {

                                if (m_BoolJournal)
                                {
                                    // Only Bcc-typed recipients of a journal item are collected.
                                    Aspose.Email.Mapi.MapiJournal journal = (Aspose.Email.Mapi.MapiJournal)emldddd.ToMapiMessageItem();
                                    try
                                    {
                                        if (journal.Recipients.Count > 0)
                                        {
                                            foreach (Aspose.Email.Mapi.MapiRecipient rep in journal.Recipients)
                                            {
                                                if (rep.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_BCC))
                                                {
                                                    string email = rep.EmailAddress;
                                                    if (email != null)
                                                    {
                                                        add_address_to_list(email, "Journal");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                            else
                            {
                                // Unlisted classes fall back to the general message reader, as in
                                // the EMLX branch.
                                Aspose.Email.Mapi.MapiMessage v = emldddd;
                                GetEmailFromMapimessage(v);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The row failure is logged and the next row follows; icount advances
                            // below.
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                        }
                        icount++;
                    }

                    // The licensed-mode size update matches the EMLX branch, using the same
                    // six-type condition and the v12 value.
                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                    {
                        if (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File"))
                        {
                            if (size > 0)
                            {
                                RegistryKey key_KMSSetup = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                if (key_KMSSetup == null)
                                {
                                    key_KMSSetup = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                }
                                RegistryKey key_KERNEL_MSG_CONVERTER = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                                // m_UsedSize is raised before the ciphertext is built, so the
                                // stored value is the new total, not this run's bytes alone.
                                CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + size;
                                string ss = CForLaunchUp.m_UsedSize.ToString();
                                ss = AesOperation.Encrypt(ss, funToIV(), funToAESKEY());
                                key_KMSSetup.SetValue("v12", ss);
                                key_KERNEL_MSG_CONVERTER.SetValue("v12", ss);
                            }
                        }
                    }
                }
                else if ((MainFormCustom.m_ViewType == "MSG Folder") || (MainFormCustom.m_ViewType == "MSG File"))
                {
                    // MSG rows each hold a file path. The branch follows the EMLX and EML pattern:
                    // size counted before load, cap at 24 rows in free mode, general fallback for
                    // unlisted classes.
                    long size = 0;
                    int icount = 1;
                    foreach (DataGridViewRow dr in MainFormCustom.m_DGV_Selected)
                    {
                        try
                        {
                            if (m_bool)
                            {
                                break;
                            }
                            // The abort test comes before the cap test, so an abort is honoured
                            // even on a row that would also have hit the cap.
                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                            {
                                if (icount >= 25) break;
                            }
                            else
                            {
                                // In licensed mode the file length is added up before the MSG file
                                // is opened.
                                System.IO.FileInfo fi = new System.IO.FileInfo((string)dr.Tag);
                                size = size + (int)fi.Length;
                            }
                            progressBar1.Invoke(new Action(() => { progressBar1.Value = icount; }));
                            label1.Invoke(new Action(() => { label1.Text = "Extracting item No.- " + icount.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString(); }));

                            // The MsgLoadOptions are passed with their default values;
                            // MapiMessage.Load reads the MSG file into MAPI form directly.
                            Aspose.Email.MsgLoadOptions emsg = new Aspose.Email.MsgLoadOptions();
                            Aspose.Email.Mapi.MapiMessage eml1 = Aspose.Email.Mapi.MapiMessage.Load((string)dr.Tag, emsg);
                            string messageclass = eml1.MessageClass;
                            // Notes and posts use GetEmailFromMapimessage. The listed classes use
                            // the blocks below, and everything else uses the final else.
                            if ((messageclass == "IPM.Note") || (messageclass == "IPM.NOTE") || (messageclass == "IPM.Post"))
                            {
                                Aspose.Email.Mapi.MapiMessage v = eml1;
                                GetEmailFromMapimessage(v);
                            }
                            else if (messageclass.Equals("IPM.Contact"))
                            {
                                if (m_BoolContact)
                                {
                                    // Contact slots one to three are read in separate tries.
                                    Aspose.Email.Mapi.MapiContact contact = (Aspose.Email.Mapi.MapiContact)eml1.ToMapiMessageItem();
                                    try
                                    {
                                        string email = contact.ElectronicAddresses.Email1.EmailAddress;
                                        if (email != null)
                                        {
                                            add_address_to_list(email, "Contact");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                    try
                                    {
                                        string email = contact.ElectronicAddresses.Email2.EmailAddress;
                                        if (email != null)
                                        {
                                            add_address_to_list(email, "Contact");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                    try
                                    {
                                        string email = contact.ElectronicAddresses.Email3.EmailAddress;
                                        if (email != null)
                                        {
                                            add_address_to_list(email, "Contact");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                            else if (messageclass.Equals("IPM.DistList"))
                            {

                                if (m_BoolContact)
                                {
                                    // Distribution-list members are added under "Contact".
                                    Aspose.Email.Mapi.MapiDistributionList list = (Aspose.Email.Mapi.MapiDistributionList)eml1.ToMapiMessageItem();
                                    try
                                    {
                                        if (list.Members.Count > 0)
                                        {
                                            foreach (Aspose.Email.Mapi.MapiDistributionListMember rep in list.Members)
                                            {
                                                if (rep.EmailAddress != null)
                                                {
                                                    add_address_to_list(rep.EmailAddress, "Contact");
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                            else if (messageclass.Equals("IPM.Task"))
                            {
                                if (m_BoolTask)
                                {
                                    // Task attendees and recipients are both passed on under
                                    // "Task".
                                    Aspose.Email.Mapi.MapiTask task = (Aspose.Email.Mapi.MapiTask)eml1.ToMapiMessageItem();
                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient d in task.Users.Attendees)
                                        {
                                            if (d.EmailAddress != null)
                                            {
                                                add_address_to_list(d.EmailAddress, "Task");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient d in task.Recipients)
                                        {
                                            if (d.EmailAddress != null)
                                            {
                                                add_address_to_list(d.EmailAddress, "Task");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                            else if (messageclass.Equals("IPM.Appointment"))
                            {
                                if (m_BoolCalendar)
                                {
                                    // The organizer, recipients and appointment recipients of an
                                    // appointment are each passed under "Calendar".
                                    Aspose.Email.Mapi.MapiCalendar calendar = (Aspose.Email.Mapi.MapiCalendar)eml1.ToMapiMessageItem();
                                    try
                                    {
                                        string email = calendar.Organizer.EmailAddress;
                                        if (email != null)
                                        {
                                            add_address_to_list(email, "Calendar");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient d in calendar.Recipients)
                                        {
                                            if (d.EmailAddress != null)
                                            {
                                                add_address_to_list(d.EmailAddress, "Calendar");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient d in calendar.Attendees.AppointmentRecipients)
                                        {
                                            if (d.EmailAddress != null)
                                            {
                                                add_address_to_list(d.EmailAddress, "Calendar");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                            else if (messageclass.Equals("IPM.Activity"))
                            {

                                if (m_BoolJournal)
                                {
                                    // For journal items only Bcc recipients are gathered.
                                    Aspose.Email.Mapi.MapiJournal journal = (Aspose.Email.Mapi.MapiJournal)eml1.ToMapiMessageItem();
                                    try
                                    {
                                        if (journal.Recipients.Count > 0)
                                        {
                                            foreach (Aspose.Email.Mapi.MapiRecipient rep in journal.Recipients)
                                            {
                                                if (rep.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_BCC))
                                                {
                                                    string email = rep.EmailAddress;
                                                    if (email != null)
                                                    {
                                                        add_address_to_list(email, "Journal");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                            else
                            {
                                // Messages of any other class are read with the general reader, so
                                // report or meeting items still yield their header addresses.
                                Aspose.Email.Mapi.MapiMessage v = eml1;
                                GetEmailFromMapimessage(v);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A row that cannot be read is logged and skipped without stopping the
                            // loop.
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                        }
                        icount++;
                    }

                    // Licensed runs store the updated byte total under v12, just as in the EML and
                    // EMLX branches.
                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                    {
                        if (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File"))
                        {
                            if (size > 0)
                            {
                                RegistryKey key_KMSSetup = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                if (key_KMSSetup == null)
                                {
                                    key_KMSSetup = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                }
                                RegistryKey key_KERNEL_MSG_CONVERTER = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                                CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + size;
                                string ss = CForLaunchUp.m_UsedSize.ToString();
                                ss = AesOperation.Encrypt(ss, funToIV(), funToAESKEY());
                                key_KMSSetup.SetValue("v12", ss);
                                key_KERNEL_MSG_CONVERTER.SetValue("v12", ss);
                            }
                        }
                    }
                }
                else if (MainFormCustom.m_ViewType == "OST/PST")
                {
                    // For OST and PST files the storage is opened once for the whole selection,
                    // and each row names a message inside it. No size or root is recorded here
                    // after the loop; root tracking for this view type happens at the top of the
                    // method.
                    try
                    {
                        int icount = 1;
                        // The storage opened from m_ViewFile is disposed after the loop. If
                        // FromFile itself throws, this branch's catch logs the error and no row is
                        // read.
                        Aspose.Email.Storage.Pst.PersonalStorage currentstore = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(MainFormCustom.m_ViewFile);
                        foreach (DataGridViewRow dr in MainFormCustom.m_DGV_Selected)
                        {
                            // The cap is tested before the row's try, as in the Outlook branch: it
                            // breaks at icount 26, so at most 25 rows are read in free or expired
                            // mode.
                            if ((CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion) && icount > 25)
                                break;
                            try
                            {
                                if (m_bool)
                                {
                                    break;
                                }
                                progressBar1.Invoke(new Action(() => { progressBar1.Value = icount; }));
                                label1.Invoke(new Action(() => { label1.Text = "Extracting item No.- " + icount.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString(); }));

                                // The Tag is the string entry ID of the message within this
                                // storage. ExtractMessage reads that message into MAPI form, so
                                // the storage must remain open until the loop ends.
                                Aspose.Email.Mapi.MapiMessage msg = currentstore.ExtractMessage((string)dr.Tag);
                                string messageclass = msg.MessageClass;
                                // Notes and posts go to GetEmailFromMapimessage, and the listed
                                // non-mail classes use the blocks below.
                                if (((messageclass == "IPM.Note") || (messageclass == "IPM.NOTE") || (messageclass == "IPM.Post")))
                                {
                                    Aspose.Email.Mapi.MapiMessage v = msg;
                                    GetEmailFromMapimessage(v);
                                }
                                else if (messageclass.Equals("IPM.Contact"))
                                {

                                    if (m_BoolContact)
                                    {
                                        // Contact addresses are read from the three slots, each
                                        // under its own try.
                                        Aspose.Email.Mapi.MapiContact contact = (Aspose.Email.Mapi.MapiContact)msg.ToMapiMessageItem();
                                        try
                                        {
                                            string email = contact.ElectronicAddresses.Email1.EmailAddress;
                                            if (email != null)
                                            {
                                                add_address_to_list(email, "Contact");
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        }
                                        try
                                        {
                                            string email = contact.ElectronicAddresses.Email2.EmailAddress;
                                            if (email != null)
                                            {
                                                add_address_to_list(email, "Contact");
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        }
                                        try
                                        {
                                            string email = contact.ElectronicAddresses.Email3.EmailAddress;
                                            if (email != null)
                                            {
                                                add_address_to_list(email, "Contact");
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        }
                                    }
                                }
                                else if (messageclass.Equals("IPM.DistList"))
                                {

                                    if (m_BoolContact)
                                    {
                                        // Distribution-list members are added under the "Contact"
                                        // label.
                                        Aspose.Email.Mapi.MapiDistributionList list = (Aspose.Email.Mapi.MapiDistributionList)msg.ToMapiMessageItem();
                                        try
                                        {
                                            if (list.Members.Count > 0)
                                            {
                                                foreach (Aspose.Email.Mapi.MapiDistributionListMember rep in list.Members)
                                                {
                                                    if (rep.EmailAddress != null)
                                                    {
                                                        add_address_to_list(rep.EmailAddress, "Contact");
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        }
                                    }
                                }
                                else if (messageclass.Equals("IPM.Task"))
                                {

                                    if (m_BoolTask)
                                    {
                                        // Task attendees and recipients are read in separate
                                        // passes.
                                        Aspose.Email.Mapi.MapiTask task = (Aspose.Email.Mapi.MapiTask)msg.ToMapiMessageItem();
                                        try
                                        {
                                            foreach (Aspose.Email.Mapi.MapiRecipient d in task.Users.Attendees)
                                            {
                                                if (d.EmailAddress != null)
                                                {
                                                    add_address_to_list(d.EmailAddress, "Task");
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        }
                                        try
                                        {
                                            foreach (Aspose.Email.Mapi.MapiRecipient d in task.Recipients)
                                            {
                                                if (d.EmailAddress != null)
                                                {
                                                    add_address_to_list(d.EmailAddress, "Task");
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        }
                                    }
                                }
                                else if (messageclass.Equals("IPM.Appointment"))
                                {

                                    if (m_BoolCalendar)
                                    {
                                        // Appointment addresses come from the organizer and the
                                        // two recipient collections.
                                        Aspose.Email.Mapi.MapiCalendar calendar = (Aspose.Email.Mapi.MapiCalendar)msg.ToMapiMessageItem();
                                        try
                                        {
                                            string email = calendar.Organizer.EmailAddress;
                                            if (email != null)
                                            {
                                                add_address_to_list(email, "Calendar");
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        }
                                        try
                                        {
                                            foreach (Aspose.Email.Mapi.MapiRecipient d in calendar.Recipients)
                                            {
                                                if (d.EmailAddress != null)
                                                {
                                                    add_address_to_list(d.EmailAddress, "Calendar");
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        }
                                        try
                                        {
                                            foreach (Aspose.Email.Mapi.MapiRecipient d in calendar.Attendees.AppointmentRecipients)
                                            {
                                                if (d.EmailAddress != null)
                                                {
                                                    add_address_to_list(d.EmailAddress, "Calendar");
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        }
                                    }
                                }
                                else if (messageclass.Equals("IPM.Activity"))
                                {

                                    if (m_BoolJournal)
                                    {
                                        // Journal items add only their Bcc-typed recipients.
                                        Aspose.Email.Mapi.MapiJournal journal = (Aspose.Email.Mapi.MapiJournal)msg.ToMapiMessageItem();
                                        try
                                        {
                                            if (journal.Recipients.Count > 0)
                                            {
                                                foreach (Aspose.Email.Mapi.MapiRecipient rep in journal.Recipients)
                                                {
                                                    if (rep.RecipientType.Equals(Aspose.Email.Mapi.MapiRecipientType.MAPI_BCC))
                                                    {
                                                        string email = rep.EmailAddress;
                                                        if (email != null)
                                                        {
                                                            add_address_to_list(email, "Journal");
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        }
                                    }
                                }
                                else
                                {

                                    // Items of any other class are read with the general message
                                    // reader, so they still contribute header addresses.
                                    Aspose.Email.Mapi.MapiMessage v = msg;
                                    GetEmailFromMapimessage(v);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A row whose entry ID cannot be extracted is logged, and the loop
                                // continues with the next row.
                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            }
                            icount++;
                        }
                        // The storage is released after the loop, on every normal way out of the
                        // loop including the cap and an abort.
                        currentstore.Dispose();
                        currentstore = null;
                    }
                    catch (Exception ex)
                    {
                        // This handler receives failures from opening the storage or from anything
                        // outside the per-row try. After logging, the method continues to the
                        // final status block and reports completion.
                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                        Aspose.Email.Storage.Pst.PersonalStorage currentstore = null;
                    }
                }

                // m_PS is cleared on every path that reaches this point, whichever branch ran.
                m_PS = null;
                // m_bool still holds the value that stopped a loop, so a run the user stopped ends
                // with the abort message and not the completion text. In both cases the button
                // becomes "Done".
                if (m_bool)
                {
                    label1.Invoke(new Action(() => { label1.Text = "Data extraction aborted by the user."; }));
                    button1.Invoke(new Action(() => { button1.Text = "Done"; }));
                    // With no selected rows, Maximum was set to 0 earlier. It is raised to 1 so
                    // that setting Value to Maximum shows a full bar instead of an empty one. With
                    // five rows, Value is set to 5 whether or not all five were read.
                    if (progressBar1.Maximum == 0)
                    {
                        progressBar1.Invoke(new Action(() => { progressBar1.Maximum = 1; }));
                        progressBar1.Invoke(new Action(() => { progressBar1.Value = progressBar1.Maximum; }));
                    }
                    else
                    {
                        progressBar1.Invoke(new Action(() => { progressBar1.Value = progressBar1.Maximum; }));
                    }
                }
                else
                {
                    // A normal end, including one where the free-mode cap stopped the loop early,
                    // shows "Extraction Completed." and fills the bar.
                    label1.Invoke(new Action(() => { label1.Text = "Extraction Completed."; }));
                    button1.Invoke(new Action(() => { button1.Text = "Done"; }));
                    if (progressBar1.Maximum == 0)
                    {
                        progressBar1.Invoke(new Action(() => { progressBar1.Maximum = 1; }));
                        progressBar1.Invoke(new Action(() => { progressBar1.Value = progressBar1.Maximum; }));

                    }
                    else progressBar1.Invoke(new Action(() => { progressBar1.Value = progressBar1.Maximum; }));
                }
            }
            catch (Exception ex)
            {
                // Reached only when an exception escapes everything above, such as a missing
                // registry key or a failed logon. The error is logged and the status changes to
                // the error message with the button set to "Done". The progress bar is left where
                // it stopped.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                label1.Invoke(new Action(() => { label1.Text = "Extraction stopped due to an error."; }));
                button1.Invoke(new Action(() => { button1.Text = "Done"; }));
            }
        }
    }
}
