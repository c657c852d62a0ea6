/*
 * Converts one mail item into a Word DOCX file at a given path, picking the conversion route from
 * the Type string: "EML" for MailMessage, "MSG" for MapiMessage, or "Outlook" for a Redemption
 * item. The EML and MSG routes render the message to MHTML in a MemoryStream and load that stream
 * into an Aspose.Words Document. The Outlook route instead writes MHTML to a fixed temp file under
 * MainFormCustom.m_TempDirectory and loads the Document from that file. Any failure is caught and
 * written to the logs rather than rethrown, so the caller gets no error back.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Aspose.Cells;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Words;
using Redemption;

namespace BelsaNor
{
    public partial class Export_Operation_Selected : Form
    {
        /// <summary>
        /// Any Type other than the three handled values produces no file and no log entry.
        /// </summary>
        public void funToExportInDOCX(dynamic item, string Type, string myFile)
        {
            try
            {
                // Paths longer than 256 characters get the Windows extended-length prefix, so a
                // 300-character path becomes "\\?\" plus those 300 characters. The Contains test
                // keeps an already prefixed path from being prefixed twice.
                if (myFile.Length > 256 && !myFile.Contains(@"\\?\"))
                {
                    myFile = @"\\?\" + myFile;
                }

                if (Type == "EML")
                {
                    var message = (MailMessage)item;
                    var stream = new MemoryStream();
                    var saveOptions = new MhtSaveOptions();
                    saveOptions.MailMessageSaveType = MailMessageSaveType.MHtmlFormat;
                    // WriteHeader puts the header fields into the MHTML, so they show up in the
                    // resulting DOCX.
                    saveOptions.MhtFormatOptions = MhtFormatOptions.WriteHeader;
                    message.Save(stream, saveOptions);
                    // Message.Save leaves the stream positioned at its end. Rewinding it lets
                    // Document read the MHTML from the first byte.
                    stream.Position = 0;
                    Document doc = new Document(stream);
                    doc.Save(myFile, Aspose.Words.SaveFormat.Docx);
                    stream.Dispose();
                }
                else if (Type == "MSG")
                {
                    var message = (MapiMessage)item;
                    var stream = new MemoryStream();
                    var saveOptions = new MhtSaveOptions();
                    saveOptions.MailMessageSaveType = MailMessageSaveType.MHtmlFormat;
                    // Both sides are upper-cased, so this acts as a case-insensitive substring
                    // test on MessageClass. Contacts, appointments and tasks also get their
                    // type-specific fields rendered, while every other class gets only the header.
                    if (message.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        saveOptions.MhtFormatOptions = MhtFormatOptions.RenderVCardInfo | MhtFormatOptions.WriteHeader;
                    }
                    else if (message.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        saveOptions.MhtFormatOptions = MhtFormatOptions.RenderCalendarEvent | MhtFormatOptions.WriteHeader;
                    }
                    else if (message.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        saveOptions.MhtFormatOptions = MhtFormatOptions.RenderTaskFields | MhtFormatOptions.WriteHeader;
                    }
                    else
                    {
                        saveOptions.MhtFormatOptions = MhtFormatOptions.WriteHeader;
                    }
                    message.Save(stream, saveOptions);
                    stream.Position = 0;
                    Document doc = new Document(stream);
                    doc.Save(myFile, Aspose.Words.SaveFormat.Docx);
                    stream.Dispose();
                }
                else if (Type == "Outlook")
                {
                    // Every Outlook conversion uses the same temp file name, so each call
                    // overwrites the MHTML left by the previous one.
                    String mhtFileName = MainFormCustom.m_TempDirectory + "\\TempFile.mhtml";
                    // Item is dynamic here, so MessageClass is resolved at run time. The branches
                    // cast item to the Redemption type that matches its class before calling
                    // SaveAs.
                    if (item.MessageClass.ToUpper().Contains("IPM.Note".ToUpper()))
                    {
                        (item as RDOMail).SaveAs(mhtFileName, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Post".ToUpper()))
                    {
                        (item as RDOPostItem).SaveAs(mhtFileName, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        (item as RDOContactItem).SaveAs(mhtFileName, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
                    {
                        (item as RDODistListItem).SaveAs(mhtFileName, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.document".ToUpper()))
                    {
                        (item as RDODocumentItem).SaveAs(mhtFileName, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        (item as RDOAppointmentItem).SaveAs(mhtFileName, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Meeting".ToUpper()))
                    {
                        (item as RDOMeetingItem).SaveAs(mhtFileName, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Stickynote".ToUpper()))
                    {
                        (item as RDONoteItem).SaveAs(mhtFileName, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.TaskRequest".ToUpper()))
                    {
                        (item as RDOTaskRequestItem).SaveAs(mhtFileName, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        (item as RDOTaskItem).SaveAs(mhtFileName, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.report".ToUpper()))
                    {
                        (item as RDOReportItem).SaveAs(mhtFileName, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.journal".ToUpper()) || item.MessageClass.ToUpper().Contains("IPM.activity".ToUpper()))
                    {
                        (item as RDOJournalItem).SaveAs(mhtFileName, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else
                    {
                        (item as RDOMail).SaveAs(mhtFileName, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    // When a file already exists at myFile, it is left untouched and the fresh
                    // MHTML is not converted.
                    if (!File.Exists(myFile))
                    {
                        new Document(mhtFileName).Save(myFile, Aspose.Words.SaveFormat.Docx);
                    }
                }
            }
            catch (Exception ex)
            {
                // The full log entry carries the time, message and stack trace, followed by a
                // separator line.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n" + "\n" + "\n");
                // The outer report gets a shorter entry without the stack trace, and only while
                // m_BoolLogReport is set.
                if (m_BoolLogReport == true)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n" + "______________________________________" + "\n");
                }
            }
        }
    }
}
