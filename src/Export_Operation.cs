/*
 * Converts one message item into a PDF file at the path myFile. The Type string picks the route.
 * "EML" and "MSG" items are rendered by Aspose.Email as MHTML into a memory stream, which
 * Aspose.Words loads and saves as PDF. "Outlook" items are Redemption objects: they are saved as
 * MHTML to a temp file under MainFormCustom.m_TempDirectory, and Aspose.Words then converts that
 * file to PDF. Any other Type value writes nothing, and every exception is caught and logged
 * rather than passed to the caller.
 */
using System;
using BelsaNor;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Aspose.Words;
using Redemption;
using Aspose.Email;

namespace BelsaNor
{
    public partial class Export_Operation : Form
    {
        public void funToExportInPDF(object item, string Type, string myFile)
        {
            try
            {
                // Paths longer than 256 characters get the \\?\ extended-length prefix. The
                // Contains check stops a path that already has the prefix from getting it a second
                // time.
                if (myFile.Length > 256)
                {
                    if (!myFile.Contains("\\\\?\\"))
                    {
                        myFile = @"\\?\" + myFile;
                    }
                }
                // The loaded document is kept in one variable for both stream routes. The Outlook
                // route uses its own local instead.
                Document out_doc;
                if (Type == "EML")
                {
                    Aspose.Email.MailMessage temp = (Aspose.Email.MailMessage)item;
                    MemoryStream outStream = new MemoryStream();
                    MhtSaveOptions SaveOp = new MhtSaveOptions();
                    SaveOp.MailMessageSaveType = MailMessageSaveType.MHtmlFormat;
                    temp.Save(outStream, SaveOp);
                    // The stream position is still at the end after writing. Rewinding it lets
                    // Document read the MHTML from the first byte instead of finding nothing to
                    // read.
                    outStream.Position = 0;
                    out_doc = new Document(outStream);
                    out_doc.Save(myFile, Aspose.Words.SaveFormat.Pdf);
                    outStream.Dispose();
                }
                else if (Type == "MSG")
                {
                    Aspose.Email.Mapi.MapiMessage temp = (Aspose.Email.Mapi.MapiMessage)item;
                    MemoryStream outStream = new MemoryStream();
                    MhtSaveOptions SaveOp = new MhtSaveOptions();
                    SaveOp.MailMessageSaveType = MailMessageSaveType.MHtmlFormat;
                    // Both sides are upper-cased, so the match ignores case and also accepts
                    // classes that only contain the name. For example, "IPM.Contact.Custom" gets
                    // RenderVCardInfo plus WriteHeader. Every branch keeps WriteHeader.
                    if (temp.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                        SaveOp.MhtFormatOptions = Aspose.Email.MhtFormatOptions.RenderVCardInfo | Aspose.Email.MhtFormatOptions.WriteHeader;
                    else if (temp.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                        SaveOp.MhtFormatOptions = Aspose.Email.MhtFormatOptions.RenderCalendarEvent | Aspose.Email.MhtFormatOptions.WriteHeader;
                    else if (temp.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                        SaveOp.MhtFormatOptions = Aspose.Email.MhtFormatOptions.RenderTaskFields | Aspose.Email.MhtFormatOptions.WriteHeader;
                    else
                        SaveOp.MhtFormatOptions = Aspose.Email.MhtFormatOptions.WriteHeader;
                    temp.Save(outStream, SaveOp);
                    outStream.Position = 0;
                    out_doc = new Document(outStream);
                    out_doc.Save(myFile, Aspose.Words.SaveFormat.Pdf);
                    outStream.Dispose();

                }
                else if (Type == "Outlook")
                {
                    // Every Outlook export writes to this same file name, so each call overwrites
                    // the MHTML left by the previous one.
                    String TempHtml = MainFormCustom.m_TempDirectory + "\\TempFile.mhtml";
                    // MessageClass is read through dynamic, so the property is resolved at run
                    // time on whatever COM object was passed in.
                    if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.Note".ToUpper()))
                    {
                        RDOMail temp = item as RDOMail;
                        temp.SaveAs(TempHtml, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.Post".ToUpper()))
                    {
                        RDOPostItem temp = item as RDOPostItem;
                        temp.SaveAs(TempHtml, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        RDOContactItem temp = item as RDOContactItem;
                        temp.SaveAs(TempHtml, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
                    {
                        RDODistListItem temp = item as RDODistListItem;
                        temp.SaveAs(TempHtml, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.document".ToUpper()))
                    {
                        RDODocumentItem temp = item as RDODocumentItem;
                        temp.SaveAs(TempHtml, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        RDOAppointmentItem temp = item as RDOAppointmentItem;
                        temp.SaveAs(TempHtml, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.Meeting".ToUpper()))
                    {
                        RDOMeetingItem temp = item as RDOMeetingItem;
                        temp.SaveAs(TempHtml, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.Stickynote".ToUpper()))
                    {
                        RDONoteItem temp = item as RDONoteItem;
                        temp.SaveAs(TempHtml, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.TaskRequest".ToUpper()))
                    {
                        RDOTaskRequestItem temp = item as RDOTaskRequestItem;
                        temp.SaveAs(TempHtml, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        RDOTaskItem temp = item as RDOTaskItem;
                        temp.SaveAs(TempHtml, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.report".ToUpper()))
                    {
                        RDOReportItem temp = item as RDOReportItem;
                        temp.SaveAs(TempHtml, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (((dynamic)item).MessageClass.ToUpper().Contains("IPM.journal".ToUpper()) || ((dynamic)item).MessageClass.ToUpper().Contains("IPM.activity".ToUpper()))
                    {
                        RDOJournalItem temp = item as RDOJournalItem;
                        temp.SaveAs(TempHtml, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else
                    {
                        RDOMail temp = item as RDOMail;
                        temp.SaveAs(TempHtml, rdoSaveAsType.olHTMLEmbeddedImages);
                    }

                    // In the Outlook route an existing PDF at myFile is left untouched and no
                    // conversion runs. The MHTML temp file has still been written by then.
                    if (!File.Exists(myFile))
                    {
                        Aspose.Words.Document doc = new Aspose.Words.Document(TempHtml);
                        doc.Save(myFile, Aspose.Words.SaveFormat.Pdf);
                    }
                }
            }
            catch (Exception ex)
            {
                // The detailed log entry holds the time, the message and the stack trace, followed
                // by a separator line.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                // When m_BoolLogReport is set, a shorter entry without the stack trace also goes
                // to the outer log.
                if (m_BoolLogReport)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                }
            }
        }
    }
}
