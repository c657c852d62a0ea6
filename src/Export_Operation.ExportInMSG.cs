/*
 * Saves one mail item to disk in Unicode MSG format, picking the library by the Type string: an
 * Aspose MailMessage for "EML", an Aspose MapiMessage for "MSG", and a Redemption RDO item for
 * "Outlook", where the item's message class picks the cast. Any other Type value writes nothing.
 * Very long target paths get the Windows extended-length prefix first. Exceptions are logged and
 * swallowed, so the caller gets no signal that a save failed.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using Redemption;
using Aspose.Email.Mapi;
using Aspose.Email;
using System.Dynamic;

namespace BelsaNor
{
    public partial class Export_Operation : System.Windows.Forms.Form
    {
        /// <summary>
        /// item is dynamic, so its real type must match Type; otherwise the cast below throws and
        /// lands in the catch.
        /// </summary>
        public void funToExportInMSG(dynamic item, string Type, string myFile)
        {
            try
            {
                // Paths longer than 256 characters get the \\?\ prefix so Windows accepts them
                // past the usual path limit; a 300-character "C:\..." becomes "\\?\C:\...". The
                // Contains check stops a path that already has the prefix from getting it twice.
                if (myFile.Length > 256 && !myFile.Contains(@"\\?\"))
                {
                    myFile = @"\\?\" + myFile;
                }

                // Type is compared case-sensitively, so "msg" or "eml" matches no branch.
                if (Type == "EML")
                {                    
                    ((MailMessage)item).Save(myFile, Aspose.Email.SaveOptions.DefaultMsgUnicode);
                }

                else if (Type == "MSG")
                {                    
                    ((MapiMessage)item).Save(myFile, SaveOptions.DefaultMsgUnicode);
                }
                else if (Type == "Outlook")
                {
                    // Each test is a case-insensitive substring match, so "IPM.Note.SMIME" counts
                    // as a note. Order matters: "IPM.TaskRequest" is tested before "IPM.Task",
                    // because "IPM.TASK" is also contained in "IPM.TASKREQUEST" and would
                    // otherwise be cast to RDOTaskItem. Classes that match nothing fall back to
                    // RDOMail. If an "as" cast yields null, the SaveAs call throws and is caught
                    // below.
                    if (item.MessageClass.ToUpper().Contains("IPM.Note".ToUpper()))
                    {
                        (item as Redemption.RDOMail).SaveAs(myFile, Redemption.rdoSaveAsType.olMSGUnicode);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Post".ToUpper()))
                    {
                        (item as Redemption.RDOPostItem).SaveAs(myFile, Redemption.rdoSaveAsType.olMSGUnicode);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        (item as Redemption.RDOContactItem).SaveAs(myFile, Redemption.rdoSaveAsType.olMSGUnicode);
                       
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
                    {
                        (item as Redemption.RDODistListItem).SaveAs(myFile, Redemption.rdoSaveAsType.olMSGUnicode);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.document".ToUpper()))
                    {
                        (item as Redemption.RDODocumentItem).SaveAs(myFile, Redemption.rdoSaveAsType.olMSGUnicode);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        (item as Redemption.RDOAppointmentItem).SaveAs(myFile, Redemption.rdoSaveAsType.olMSGUnicode);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Meeting".ToUpper()))
                    {
                        (item as Redemption.RDOMeetingItem).SaveAs(myFile, Redemption.rdoSaveAsType.olMSGUnicode);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Stickynote".ToUpper()))
                    {
                        (item as Redemption.RDONoteItem).SaveAs(myFile, Redemption.rdoSaveAsType.olMSGUnicode);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.TaskRequest".ToUpper()))
                    {
                        (item as Redemption.RDOTaskRequestItem).SaveAs(myFile, Redemption.rdoSaveAsType.olMSGUnicode);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        (item as Redemption.RDOTaskItem).SaveAs(myFile, Redemption.rdoSaveAsType.olMSGUnicode);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.report".ToUpper()))
                    {
                        (item as Redemption.RDOReportItem).SaveAs(myFile, Redemption.rdoSaveAsType.olMSGUnicode);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.journal".ToUpper()))
                    {
                        (item as Redemption.RDOJournalItem).SaveAs(myFile, Redemption.rdoSaveAsType.olMSGUnicode);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.activity".ToUpper()))
                    {
                        (item as Redemption.RDOJournalItem).SaveAs(myFile, Redemption.rdoSaveAsType.olMSGUnicode);
                    }
                    else
                    {
                        (item as Redemption.RDOMail).SaveAs(myFile, Redemption.rdoSaveAsType.olMSGUnicode);
                    }
                }

            }
            catch (Exception e)
            {
                // The full log gets the timestamp, message and stack trace, followed by a
                // separator line.
                WriteLog(DateTime.Now + "___" + e.Message + "\n" + e.StackTrace + "\n______________________________________\n\n\n");
                // The outer report is written only when m_BoolLogReport is set, and it leaves out
                // the stack trace.
                if (m_BoolLogReport == true)
                {
                    WriteLogOuter(DateTime.Now + "___" + e.Message + "\n" + "______________________________________" + "\n");
                }
            }
        }
    }
}
