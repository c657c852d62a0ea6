/*
 * Converts one mail item into a DOCX file, choosing a path from the Type string. For "EML" (an
 * Aspose MailMessage) and "MSG" (an Aspose MapiMessage), the item is rendered to MHTML in a memory
 * stream, and Aspose.Words loads that stream and saves it as DOCX. For "Outlook" (a Redemption RDO
 * item), Redemption writes HTML with embedded images to a fixed temp file under
 * MainFormCustom.m_TempDirectory, and Aspose.Words converts that file. Any other Type does
 * nothing, and every exception is caught and logged rather than rethrown, so the caller gets no
 * sign that an export failed.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Words;
namespace BelsaNor
{
    public partial class Export_Operation : Form
    {
        //For converting an item in DOCX format
        public void funToExportInDOCX(dynamic item, string Type, string myFile)
        {
            try
            {
                // Paths over 256 characters get the extended-length prefix so Windows file calls
                // accept them past the usual path limit. The Contains check stops the prefix being
                // added twice: a 300-character "C:\out\...docx" becomes "\\?\C:\out\...docx", and
                // a path that already has the prefix is left as it is.
                if (myFile.Length > 256 && !myFile.Contains(@"\\?\"))
                {
                    myFile = @"\\?\" + myFile;
                }
                if (Type == "EML")
                {
                    Aspose.Email.MailMessage _MailMessage = (Aspose.Email.MailMessage)item;

                    MemoryStream _memoryStream = new MemoryStream();
                    MhtSaveOptions options3 = new MhtSaveOptions();
                    // MHTML keeps the body and its inline resources in one stream, which
                    // Aspose.Words can load directly as a document.
                    options3.MailMessageSaveType = Aspose.Email.MailMessageSaveType.MHtmlFormat;
                    // WriteHeader puts the sender, recipients and subject block into the rendered
                    // page, so they appear in the DOCX.
                    options3.MhtFormatOptions = Aspose.Email.MhtFormatOptions.WriteHeader;
                    _MailMessage.Save(_memoryStream, options3);
                    // Saving leaves the stream positioned at its end, so it is rewound here;
                    // otherwise the Document constructor would start reading at the end and find
                    // nothing to load.
                    _memoryStream.Position = 0;
                    Aspose.Words.Document doc = new Aspose.Words.Document(_memoryStream);
                    doc.Save(myFile, SaveFormat.Docx);
                    _memoryStream.Dispose();
                }
                else if (Type == "MSG")
                {
                    Aspose.Email.Mapi.MapiMessage item1 = (Aspose.Email.Mapi.MapiMessage)item;
                    MemoryStream _memoryStream = new MemoryStream();

                    MhtSaveOptions options3 = new MhtSaveOptions();
                    options3.MailMessageSaveType = Aspose.Email.MailMessageSaveType.MHtmlFormat;

                    // The message class is uppercased on both sides and matched as a substring, so
                    // the test ignores case and also matches derived classes such as
                    // "IPM.Contact.Custom". A task request ("IPM.TaskRequest") contains
                    // "IPM.TASK", so it falls into the task branch here.
                    if (item1.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        // Adding RenderVCardInfo to WriteHeader makes the contact's fields appear
                        // in the output, not just the header.
                        options3.MhtFormatOptions = Aspose.Email.MhtFormatOptions.WriteHeader | Aspose.Email.MhtFormatOptions.RenderVCardInfo;
                    }
                    else if (item1.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        options3.MhtFormatOptions = Aspose.Email.MhtFormatOptions.WriteHeader | Aspose.Email.MhtFormatOptions.RenderCalendarEvent;
                    }
                    else if (item1.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        options3.MhtFormatOptions = Aspose.Email.MhtFormatOptions.WriteHeader | Aspose.Email.MhtFormatOptions.RenderTaskFields;
                    }
                    else
                    {
                        // Plain mail and any unmatched class get only the header and body.
                        options3.MhtFormatOptions = Aspose.Email.MhtFormatOptions.WriteHeader;
                    }
                    item1.Save(_memoryStream, options3);
                    _memoryStream.Position = 0;

                    Aspose.Words.Document doc = new Aspose.Words.Document(_memoryStream);
                    doc.Save(myFile, SaveFormat.Docx);
                    _memoryStream.Dispose();
                }
                else if (Type == "Outlook")
                {
                    // The temp name is fixed, so each Outlook export writes over the file left by
                    // the previous one.
                    string _filePath = MainFormCustom.m_TempDirectory + "\\TempFile.mhtml";
                    // The item is dynamic, so MessageClass is resolved at run time. If an "as"
                    // cast below does not fit the real object, it yields null and the SaveAs call
                    // throws, which the catch block logs. Branch order matters: IPM.TaskRequest is
                    // tested before IPM.Task because the task-request class also contains the task
                    // text.
                    if (item.MessageClass.ToUpper().Contains("IPM.Note".ToUpper()))
                    {
                        ((Redemption.RDOMail)(item as Redemption.RDOMail)).SaveAs(_filePath,
                            Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Post".ToUpper()))
                    {
                        ((Redemption.RDOPostItem)(item as Redemption.RDOPostItem)).SaveAs(_filePath,
                            Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        ((Redemption.RDOContactItem)(item as Redemption.RDOContactItem)).SaveAs(_filePath,
                            Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
                    {
                        ((Redemption.RDODistListItem)(item as Redemption.RDODistListItem)).SaveAs(_filePath,
                            Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.document".ToUpper()))
                    {
                        ((Redemption.RDODocumentItem)(item as Redemption.RDODocumentItem)).SaveAs(_filePath,
                            Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        ((Redemption.RDOAppointmentItem)(item as Redemption.RDOAppointmentItem)).SaveAs(_filePath,
                            Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Meeting".ToUpper()))
                    {
                        ((Redemption.RDOMeetingItem)(item as Redemption.RDOMeetingItem)).SaveAs(_filePath,
                            Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Stickynote".ToUpper()))
                    {
                        ((Redemption.RDONoteItem)(item as Redemption.RDONoteItem)).SaveAs(_filePath,
                            Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.TaskRequest".ToUpper()))
                    {
                        ((Redemption.RDOTaskRequestItem)(item as Redemption.RDOTaskRequestItem)).SaveAs(_filePath,
                            Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        ((Redemption.RDOTaskItem)(item as Redemption.RDOTaskItem)).SaveAs(_filePath,
                            Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.report".ToUpper()))
                    {
                        ((Redemption.RDOReportItem)(item as Redemption.RDOReportItem)).SaveAs(_filePath,
                            Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.journal".ToUpper()) ||
                        item.MessageClass.ToUpper().Contains("IPM.activity".ToUpper()))
                    {
                        ((Redemption.RDOJournalItem)(item as Redemption.RDOJournalItem)).SaveAs(_filePath,
                            Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else
                    {
                        ((Redemption.RDOMail)(item as Redemption.RDOMail)).SaveAs(_filePath,
                            Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    // In the Outlook path, an existing target file is left untouched and no
                    // conversion happens; the EML and MSG paths have no such check.
                    if (!File.Exists(myFile))
                    {
                        // Aspose.Words loads the HTML that Redemption saved, including its
                        // embedded images, from the temp path.
                        Aspose.Words.Document doc = new Aspose.Words.Document(_filePath);
                        doc.Save(myFile, SaveFormat.Docx);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The full message and stack trace go to WriteLog, each entry closed with a
                // separator line.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                // When m_BoolLogReport is set, a shorter entry without the stack trace is also
                // sent to WriteLogOuter.
                if (m_BoolLogReport)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                }
            }
        }
    }
}
