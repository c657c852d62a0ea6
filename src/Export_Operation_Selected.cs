/*
 * Converts one mail item into a PDF file at a given path, picking a conversion route from a type
 * tag. Aspose.Email messages (EML or MSG) are rendered to MHTML in a memory stream, loaded into an
 * Aspose.Words document and saved as PDF. Redemption Outlook items are first saved as HTML with
 * embedded images to a temp file under MainFormCustom.m_TempDirectory, which Aspose.Words then
 * converts. Any exception is caught and written to the logs, so callers see no error.
 */
using System;
using System.Linq;
using System.Security.Permissions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Redemption;
using System.IO;
using Aspose.Email.Mapi;

namespace BelsaNor
{
    public partial class Export_Operation_Selected : Form
    {
        /// <summary>
        /// Type must be exactly "EML", "MSG" or "Outlook" (case-sensitive); any other value falls
        /// through every branch and writes nothing. item is dynamic and is cast to the matching
        /// concrete type inside each branch.
        /// </summary>
        public void funToExportInPDF(dynamic item, String Type, String myFile)
        {

            try
            {

                // Paths over 256 characters get the Windows extended-length prefix \\?\ so the
                // file APIs accept them; the Contains check stops the prefix being added twice.
                // For example, a 300-character C:\... path becomes \\?\C:\....
                if (myFile.Length > 256 && !myFile.Contains("\\\\?\\"))
                {
                    myFile = "\\\\?\\" + myFile;
                }
                if (Type == "EML")
                {
                    Aspose.Email.MailMessage msg = (Aspose.Email.MailMessage)item;
                    System.IO.MemoryStream ms = new MemoryStream();
                    Aspose.Email.MhtSaveOptions so = new Aspose.Email.MhtSaveOptions();
                    so.MailMessageSaveType = Aspose.Email.MailMessageSaveType.MHtmlFormat;
                    msg.Save(ms, so);
                    // Saving left the stream position at the end, so it is rewound before
                    // Aspose.Words reads it.
                    ms.Position = 0;
                    Aspose.Words.Document Doc = new Aspose.Words.Document(ms);
                    Doc.Save(myFile, Aspose.Words.SaveFormat.Pdf);
                    ms.Dispose();
                }
                else if (Type == "MSG")
                {
                    Aspose.Email.Mapi.MapiMessage msg1 = (Aspose.Email.Mapi.MapiMessage)item;
                    System.IO.MemoryStream ms = new MemoryStream();
                    Aspose.Email.MhtSaveOptions so = new Aspose.Email.MhtSaveOptions();
                    so.MailMessageSaveType = Aspose.Email.MailMessageSaveType.MHtmlFormat;
                    // Both sides are upper-cased, so the match ignores case, and Contains also
                    // accepts derived classes such as IPM.Contact.Custom. The chosen flags add the
                    // contact, calendar or task fields to the rendered header.
                    if (msg1.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        so.MhtFormatOptions = Aspose.Email.MhtFormatOptions.WriteHeader | Aspose.Email.MhtFormatOptions.RenderVCardInfo;
                    }
                    else if (msg1.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        so.MhtFormatOptions = Aspose.Email.MhtFormatOptions.WriteHeader | Aspose.Email.MhtFormatOptions.RenderCalendarEvent;
                    }
                    else if (msg1.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        so.MhtFormatOptions = Aspose.Email.MhtFormatOptions.WriteHeader | Aspose.Email.MhtFormatOptions.RenderTaskFields;
                    }
                    else
                    {
                        // Any other message class renders only the standard header block.
                        so.MhtFormatOptions = Aspose.Email.MhtFormatOptions.WriteHeader;
                    }
                    msg1.Save(ms, so);
                    ms.Position = 0;
                    Aspose.Words.Document Doc = new Aspose.Words.Document(ms);
                    Doc.Save(myFile, Aspose.Words.SaveFormat.Pdf);
                    ms.Dispose();
                }
                else if (Type == "Outlook")
                {
                    // Every Outlook export reuses this one fixed file name, so each call
                    // overwrites the previous temp output.
                    String FileName = MainFormCustom.m_TempDirectory + "\\TempFile.mhtml";
                    // The branch order matters because matching uses Contains: an earlier, shorter
                    // pattern would capture a longer class that contains it.
                    if (item.MessageClass.ToUpper().Contains("IPM.Note".ToUpper()))
                    {
                        RDOMail msg = item as RDOMail;
                        msg.SaveAs(FileName, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Post".ToUpper()))
                    {
                        RDOPostItem msg = item as RDOPostItem;
                        msg.SaveAs(FileName, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        RDOContactItem msg = item as RDOContactItem;
                        msg.SaveAs(FileName, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
                    {
                        RDODistListItem msg = item as RDODistListItem;
                        msg.SaveAs(FileName, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.document".ToUpper()))
                    {
                        RDODocumentItem msg = item as RDODocumentItem;
                        msg.SaveAs(FileName, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        RDOAppointmentItem msg = item as RDOAppointmentItem;
                        msg.SaveAs(FileName, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Meeting".ToUpper()))
                    {
                        RDOMeetingItem msg = item as RDOMeetingItem;
                        msg.SaveAs(FileName, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Stickynote".ToUpper()))
                    {
                        RDONoteItem msg = item as RDONoteItem;
                        msg.SaveAs(FileName, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.TaskRequest".ToUpper()))
                    {
                        RDOTaskRequestItem msg = item as RDOTaskRequestItem;
                        msg.SaveAs(FileName, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        RDOTaskItem msg = item as RDOTaskItem;
                        msg.SaveAs(FileName, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.report".ToUpper()))
                    {
                        RDOReportItem msg = item as RDOReportItem;
                        msg.SaveAs(FileName, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.journal".ToUpper()) || item.MessageClass.ToUpper().Contains("IPM.activity".ToUpper()))
                    {
                        RDOJournalItem msg = item as RDOJournalItem;
                        msg.SaveAs(FileName, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else
                    {
                        // Any unmatched class, including an empty one, is treated as RDOMail.
                        RDOMail msg = item as RDOMail;
                        msg.SaveAs(FileName, rdoSaveAsType.olHTMLEmbeddedImages);
                    }




                    // Only this Outlook route checks whether the target already exists. If the PDF
                    // is already there, the temp HTML is still written but not converted, and the
                    // existing file is left as it is.
                    if (!File.Exists(myFile))
                    {
                        Aspose.Words.Document Doc = new Aspose.Words.Document(FileName);
                        Doc.Save(myFile, Aspose.Words.SaveFormat.Pdf);
                    }
                }
            }
            catch (Exception ex)
            {
                // The full message and stack trace go to the main log, stamped with the current
                // local time.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                // A second, shorter entry without the stack trace is written only when
                // m_BoolLogReport is true. Since the exception is swallowed here, a caller can
                // tell a failure apart only by the missing PDF.
                if (m_BoolLogReport == true)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                }
            }


        }

    }
}
