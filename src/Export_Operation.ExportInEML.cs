/*
 * Writes one message to myFile as an EML file, and the Type string chooses the writer:
 * Aspose.Email saves MailMessage and MapiMessage objects directly, while Redemption saves Outlook
 * RDO items in its olRFC822 format. No intermediate stream or temporary file is involved.
 * Exceptions are caught and logged through WriteLog, and also through WriteLogOuter when
 * m_BoolLogReport is set.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Redemption;
using Aspose.Email;
using Aspose.Email.Mapi;

namespace BelsaNor
{
    public partial class Export_Operation : Form
    {
        /// <summary>
        /// Returns normally whether or not the save succeeded, and writes nothing for a Type other
        /// than "EML", "MSG" or "Outlook". If item has the wrong type, the cast throws and the
        /// catch logs it.
        /// </summary>
        public void funToExportInEML(dynamic item, string Type, String myFile)
        {
            try
            {
                // Paths longer than 256 characters get the \\?\ extended-length prefix so Windows
                // accepts them, and the Contains check stops a path that already has it from being
                // prefixed again.
                if ((myFile).Length > 256 && (!myFile.Contains("\\\\?\\")))
                    myFile = @"\\?\" + myFile;
                if (Type == "EML")
                {
                    MailMessage m = (MailMessage)item;
                    // These options keep embedded messages in their own format, keep signed
                    // content intact and keep TNEF attachments as they are, rather than
                    // re-encoding them during the save.
                    EmlSaveOptions s = new EmlSaveOptions(MailMessageSaveType.EmlFormat);
                    s.PreserveEmbeddedMessageFormat = true;
                    s.PreserveSignedContent = true;
                    s.FileCompatibilityMode = FileCompatibilityMode.PreserveTnefAttachments;
                    m.Save(myFile, s);
                }
                else if (Type == "MSG")
                {
                    MapiMessage mapimsg = (MapiMessage)item;
                    // MSG input is written with the library's default EML options, so the
                    // preservation settings of the EML branch do not apply here.
                    mapimsg.Save(myFile, SaveOptions.DefaultEml);
                }
                else if (Type == "Outlook")
                {

                    // Classes are matched case-insensitively by containment in this order, and
                    // only the first match runs, so IPM.TaskRequest is tested before IPM.Task,
                    // which its upper-cased name also contains. Each as cast yields null when item
                    // is not that RDO type, and the following SaveAs then throws into the catch.
                    if (item.MessageClass.ToUpper().Contains("IPM.Note".ToUpper()))
                    {
                        RDOMail mail = item as RDOMail;
                        mail.SaveAs(myFile, rdoSaveAsType.olRFC822);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Post".ToUpper()))
                    {
                        RDOPostItem item1 = item as RDOPostItem;
                        item1.SaveAs(myFile, rdoSaveAsType.olRFC822);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        RDOContactItem contact = item as RDOContactItem;
                        contact.SaveAs(myFile, rdoSaveAsType.olRFC822);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
                    {
                        RDODistListItem distlsit = item as RDODistListItem;
                        distlsit.SaveAs(myFile, rdoSaveAsType.olRFC822);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.document".ToUpper()))
                    {
                        RDODocumentItem document = item as RDODocumentItem;
                        document.SaveAs(myFile, rdoSaveAsType.olRFC822);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        RDOAppointmentItem appointment = item as RDOAppointmentItem;
                        appointment.SaveAs(myFile, rdoSaveAsType.olRFC822);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Meeting".ToUpper()))
                    {
                        RDOMeetingItem meeting = item as RDOMeetingItem;
                        meeting.SaveAs(myFile, rdoSaveAsType.olRFC822);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Stickynote".ToUpper()))
                    {
                        RDONoteItem note = item as RDONoteItem;
                        note.SaveAs(myFile, rdoSaveAsType.olRFC822);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.TaskRequest".ToUpper()))
                    {
                        RDOTaskRequestItem taskrequest = item as RDOTaskRequestItem;
                        taskrequest.SaveAs(myFile, rdoSaveAsType.olRFC822);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        RDOTaskItem task = item as RDOTaskItem;
                        task.SaveAs(myFile, rdoSaveAsType.olRFC822);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.report".ToUpper()))
                    {
                        RDOReportItem report = item as RDOReportItem;
                        report.SaveAs(myFile, rdoSaveAsType.olRFC822);
                    }
                    else if ((item.MessageClass.ToUpper().Contains("IPM.journal".ToUpper())) || (item.MessageClass.ToUpper().Contains("IPM.activity".ToUpper())))
                    {
                        RDOJournalItem journal = item as RDOJournalItem;
                        journal.SaveAs(myFile, rdoSaveAsType.olRFC822);
                    }
                    else
                    {
                        // Any class not matched above is saved as a mail item.
                        RDOMail mail = item as RDOMail;
                        mail.SaveAs(myFile, rdoSaveAsType.olRFC822);
                    }
                }
            }

            catch (Exception e)
            {
                // The full entry carries the timestamp, message and stack trace, and a shorter
                // entry without the stack trace goes to the outer log only when m_BoolLogReport is
                // true.
                WriteLog(DateTime.Now.ToString() + "___" + e.Message + "\n" + e.StackTrace + "\n" + "______________________________________" + "\n" + "\n" + "\n");
                if (m_BoolLogReport == true)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + e.Message + "\n" + "______________________________________" + "\n");
                }               
            }
        }


    }
}
