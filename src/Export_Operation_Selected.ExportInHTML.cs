/*
 * Renders one message to HTML, with the same Type dispatch and long-path handling as the EML
 * export. Aspose MailMessage items are saved as HTML with a header block. Aspose MapiMessage items
 * get format flags chosen by MessageClass, except tasks, which are rendered to MHT in memory and
 * converted to HTML by Aspose.Words. Redemption items are cast by MessageClass to their RDO type
 * and saved with images embedded, and failures are logged rather than thrown.
 */
using Aspose.Email;
using Aspose.Email.Mapi;
using Redemption;
using System;
using System.IO;
using System.Windows.Forms;

namespace BelsaNor
{
    public partial class Export_Operation_Selected : Form
    {
        /// <summary>
        /// Only "EML", "MSG" and "Outlook" do anything; any other Type value returns without
        /// writing a file. myFile is the target HTML path.
        /// </summary>
        public void funToExportInHTML(dynamic item, string Type, string myFile)
        {
            try
            {
                // A path over 256 characters gets the extended-length prefix unless it already has
                // it; the C# literal "\\\\?\\" is the four characters \\?\.
                if (myFile.Length > 256)
                {
                    if (!myFile.Contains("\\\\?\\"))
                    {
                        myFile = "\\\\?\\" + myFile;
                    }
                }

                if (Type == "EML")
                {
                    Aspose.Email.MailMessage MsgSave = (Aspose.Email.MailMessage)(item);

                    var fileSave = myFile;

                    HtmlSaveOptions options = new HtmlSaveOptions();

                    options.MailMessageSaveType = Aspose.Email.MailMessageSaveType.HtmlFormat;
                    // WriteHeader puts the message header fields into the HTML, and SaveToFile
                    // makes Aspose write resources such as images as separate files rather than
                    // inline.
                    options.HtmlFormatOptions = Aspose.Email.HtmlFormatOptions.WriteHeader;
                    options.ResourceRenderingMode = ResourceRenderingMode.SaveToFile;

                    MsgSave.Save(fileSave, options);
                }
                else if (Type == "MSG")
                {
                    Aspose.Email.Mapi.MapiMessage MsgSave = (Aspose.Email.Mapi.MapiMessage)item;
                    var fileSave = myFile;

                    HtmlSaveOptions options = new HtmlSaveOptions();

                    options.MailMessageSaveType = Aspose.Email.MailMessageSaveType.HtmlFormat;


                    // These are ordered, upper-cased substring tests. Contacts add vCard details
                    // and appointments use the Outlook-style layout. Any class containing
                    // IPM.Task, IPM.TaskRequest included, takes the MHT route. Everything else,
                    // ordinary notes included, is rendered with calendar-event fields.
                    if (MsgSave.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        options.HtmlFormatOptions = HtmlFormatOptions.WriteHeader | HtmlFormatOptions.RenderVCardInfo;
                        options.ResourceRenderingMode = ResourceRenderingMode.SaveToFile;
                        MsgSave.Save(fileSave, options);
                    }
                    else if (MsgSave.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        options.HtmlFormatOptions = HtmlFormatOptions.WriteHeader | HtmlFormatOptions.DisplayAsOutlook;
                        options.ResourceRenderingMode = ResourceRenderingMode.SaveToFile;
                        MsgSave.Save(fileSave, options);


                    }
                    else if (MsgSave.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        options.HtmlFormatOptions = HtmlFormatOptions.WriteHeader | HtmlFormatOptions.DisplayAsOutlook;

                        MemoryStream ms = new MemoryStream();

                        // Task fields are rendered by the MHT writer with RenderTaskFields.
                        // Position is reset to 0 after writing because the stream is left at its
                        // end once Save returns, so reading would otherwise find no content.
                        MsgSave.Save(ms, new MhtSaveOptions { MhtFormatOptions = MhtFormatOptions.WriteHeader | MhtFormatOptions.RenderTaskFields }); ms.Position = 0;

                        // Aspose.Words loads the MHT as a document and writes it out as HTML at
                        // the target path, so task output comes from a different library than the
                        // other branches.
                        var document = new Aspose.Words.Document(ms);

                        document.Save(fileSave, Aspose.Words.SaveFormat.Html);
                    }
                    else
                    {
                        options.HtmlFormatOptions = HtmlFormatOptions.WriteHeader | HtmlFormatOptions.RenderCalendarEvent;
                        options.ResourceRenderingMode = ResourceRenderingMode.SaveToFile;
                        MsgSave.Save(fileSave, options);


                    }
                }
                else if (Type == "Outlook")
                {
                    // These are the same ordered, case-insensitive substring checks as in the EML
                    // export. IPM.TaskRequest comes before IPM.Task because the longer name
                    // contains the shorter, and unmatched classes are saved as RDOMail.
                    // olHTMLEmbeddedImages asks Redemption to put images inside the HTML file
                    // itself.
                    if (item.MessageClass.ToUpper().Contains("IPM.Note".ToUpper()))
                    {
                        var fileSave = myFile;
                        (item as RDOMail).SaveAs(fileSave, rdoSaveAsType.olHTMLEmbeddedImages);

                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Post".ToUpper()))
                    {
                        var fileSave = myFile;
                        (item as RDOPostItem).SaveAs(fileSave, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        var fileSave = myFile;
                        (item as RDOContactItem).SaveAs(fileSave, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
                    {
                        var fileSave = myFile;
                        (item as RDODistListItem).SaveAs(fileSave, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.document".ToUpper()))
                    {
                        var fileSave = myFile;
                        (item as RDODocumentItem).SaveAs(fileSave, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        var fileSave = myFile;
                        (item as RDOAppointmentItem).SaveAs(fileSave, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Meeting".ToUpper()))
                    {
                        var fileSave = myFile;
                        (item as RDOMeetingItem).SaveAs(fileSave, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Stickynote".ToUpper()))
                    {
                        var fileSave = myFile;
                        (item as RDONoteItem).SaveAs(fileSave, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.TaskRequest".ToUpper()))
                    {
                        var fileSave = myFile;

                        (item as RDOTaskRequestItem).SaveAs(fileSave, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        var fileSave = myFile;
                        (item as RDOTaskItem).SaveAs(fileSave, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.report".ToUpper()))
                    {
                        var fileSave = myFile;
                        (item as RDOReportItem).SaveAs(fileSave, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.journal".ToUpper()) || item.MessageClass.ToUpper().Contains("IPM.activity".ToUpper()))
                    {
                        (item as RDOJournalItem).SaveAs(myFile, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else
                    {
                        var fileSave = myFile;
                        (item as RDOMail).SaveAs(fileSave, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions stop here. The full entry with stack trace goes to WriteLog, and a
                // shorter entry without it goes to WriteLogOuter only when m_BoolLogReport is
                // true.
                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (m_BoolLogReport)
                    WriteLogOuter(DateTime.Now + "___" + ex.Message + "\n______________________________________\n");


            }
        }


    }
}
