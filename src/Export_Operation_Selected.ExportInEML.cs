/*
 * Writes one message to disk as an RFC 822 (EML) file, choosing the writer from the Type string.
 * An Aspose MailMessage is saved with options that keep embedded and signed content as received.
 * An Aspose MapiMessage is saved with the library's default EML options. A Redemption item is cast
 * to the RDO type matching its MessageClass and saved as olRFC822. Long paths get the Windows
 * extended-length prefix first, and exceptions are logged instead of reaching the caller.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Mapi;
using Redemption;
using System.Diagnostics;
namespace BelsaNor
{
    public partial class Export_Operation_Selected: Form
    {
        /// <summary>
        /// Type must be exactly "EML", "MSG" or "Outlook" (case-sensitive); any other value writes
        /// nothing and raises nothing. Because item is dynamic, a wrong runtime type for the chosen
        /// branch only fails at the cast or call, inside the try.
        /// </summary>
        public void funToExportInEML(dynamic item, String Type, String myFile)
        {
            try
            {

                // Paths longer than 256 characters get the \\?\ prefix so Windows accepts them
                // beyond the classic MAX_PATH limit, and the Contains check keeps an already
                // prefixed path from getting it twice. For example, a 300-character path becomes
                // 304 characters.
                if (myFile.Length > 256
                   && !myFile.Contains(@"\\?\"))
                {
                    myFile = @"\\?\" + myFile;

                }
                    if (Type == "EML")
                {
                    Aspose.Email.MailMessage m = ((Aspose.Email.MailMessage)item);
                    // These options ask Aspose to write embedded messages, signed content and TNEF
                    // attachments as they are rather than re-encoding them.
                    var s = new Aspose.Email.EmlSaveOptions(Aspose.Email.MailMessageSaveType.EmlFormat);
                    s.PreserveEmbeddedMessageFormat = true;
                    s.PreserveSignedContent = true;
                    s.FileCompatibilityMode = Aspose.Email.FileCompatibilityMode.PreserveTnefAttachments;
                    m.Save(myFile, s);

                }
                else if (Type == "MSG")

                {
                    // Export MSG by EML Because Preserving Signature
                    ((MapiMessage)item).Save(myFile, Aspose.Email.SaveOptions.DefaultEml);


                }
                else if (Type == "Outlook")

                {
                    // Both sides are upper-cased, so the match ignores case, and Contains matches
                    // a substring, so a class such as IPM.Note.SMIME takes this branch. Order
                    // matters: IPM.TaskRequest is tested before IPM.Task because "IPM.TASKREQUEST"
                    // also contains "IPM.TASK". Unmatched classes fall back to RDOMail, and if an
                    // as-cast yields null, the SaveAs call throws and the catch logs it.
                    if (item.MessageClass.ToUpper().Contains(("IPM.Note").ToUpper()))
                    {
                        (item as RDOMail).SaveAs(myFile, rdoSaveAsType.olRFC822);

                    }
                    else if (item.MessageClass.ToUpper().Contains(("IPM.Post").ToUpper()))
                    {
                        (item as RDOPostItem).SaveAs(myFile, rdoSaveAsType.olRFC822);

                    }
                    else if (item.MessageClass.ToUpper().Contains(("IPM.Contact").ToUpper()))
                    {
                        (item as RDOContactItem).SaveAs(myFile, rdoSaveAsType.olRFC822);

                    }
                    else if (item.MessageClass.ToUpper().Contains(("IPM.distlist").ToUpper()))
                    {
                        (item as RDODistListItem).SaveAs(myFile, rdoSaveAsType.olRFC822);

                    }
                    else if (item.MessageClass.ToUpper().Contains(("IPM.document").ToUpper()))
                    {
                        (item as RDODocumentItem).SaveAs(myFile, rdoSaveAsType.olRFC822);

                    }
                    else if (item.MessageClass.ToUpper().Contains(("IPM.Appointment").ToUpper()))
                    {
                        (item as RDOAppointmentItem).SaveAs(myFile, rdoSaveAsType.olRFC822);

                    }
                    else if (item.MessageClass.ToUpper().Contains(("IPM.Meeting").ToUpper()))
                    {
                        (item as RDOMeetingItem).SaveAs(myFile, rdoSaveAsType.olRFC822);

                    }
                    else if (item.MessageClass.ToUpper().Contains(("IPM.Stickynote").ToUpper()))
                    {
                        (item as RDONoteItem).SaveAs(myFile, rdoSaveAsType.olRFC822);

                    }
                    else if (item.MessageClass.ToUpper().Contains(("IPM.TaskRequest").ToUpper()))
                    {
                        (item as RDOTaskRequestItem).SaveAs(myFile, rdoSaveAsType.olRFC822);

                    }
                    else if (item.MessageClass.ToUpper().Contains(("IPM.Task").ToUpper()))
                    {
                        (item as RDOTaskItem).SaveAs(myFile, rdoSaveAsType.olRFC822);

                    }
                    else if (item.MessageClass.ToUpper().Contains(("IPM.report").ToUpper()))
                    {
                        (item as RDOReportItem).SaveAs(myFile, rdoSaveAsType.olRFC822);

                    }
                    else if ((item.MessageClass.ToUpper().Contains(("IPM.journal").ToUpper())) || (item.MessageClass.ToUpper().Contains(("IPM.activity").ToUpper())))
                    {
                        (item as RDOJournalItem).SaveAs(myFile, rdoSaveAsType.olRFC822);

                    }
                    else
                    {
                        (item as RDOMail).SaveAs(myFile, rdoSaveAsType.olRFC822);

                    }

                }

            }
            catch (Exception e)
            {
                // The detailed log gets the timestamp, message and stack trace on every failure,
                // while the report log, written only when m_BoolLogReport is set, leaves out the
                // stack trace.
                WriteLog(DateTime.Now.ToString() + "___" + e.Message + "\n" + e.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                if (m_BoolLogReport)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + e.Message + "\n" + "______________________________________" + "\n");


                }
            }

        }
    }
}
