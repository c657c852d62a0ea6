/*
 * Writes one message to myFile as HTML. Aspose.Email MailMessage and MapiMessage inputs are saved
 * with HtmlSaveOptions that write the header and embed resources into the page. MAPI tasks are the
 * exception: they are first rendered as MHTML into a memory stream and then saved as HTML through
 * Aspose.Words. Redemption saves Outlook RDO items as HTML with embedded images, using the item
 * interface chosen from the MessageClass. Errors are caught and logged, so the caller never sees
 * an exception.
 */
using Aspose.Email;
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Aspose.Email.Mapi;
using Redemption;
using System.Diagnostics;
using Aspose.Words;

namespace BelsaNor
{
    public partial class Export_Operation : Form
    {
        /// <summary>
        /// Only "EML", "MSG" and "Outlook" are handled, and any other Type writes nothing. If item
        /// has the wrong runtime type, its cast fails inside the try and the error is logged.
        /// </summary>
        public void funToExportInHTML(dynamic item, string Type, string myFile)
        {
            try
            {
                // Paths over 256 characters get the \\?\ extended-length prefix so the Windows
                // file APIs accept them, and a path that already contains the prefix is left
                // alone.
                if (myFile.Length > 256 && !myFile.Contains(@"\\?\"))
                {
                    myFile = @"\\?\" + myFile;
                }
                if (Type == "EML")
                {
                    MailMessage eml = (MailMessage)item;
                    HtmlSaveOptions HtmlSaveOptions = new HtmlSaveOptions();
                    HtmlSaveOptions.MailMessageSaveType = MailMessageSaveType.HtmlFormat;
                    HtmlSaveOptions.HtmlFormatOptions = HtmlFormatOptions.WriteHeader;
                    // Embedding places images and other resources inside the HTML itself rather
                    // than writing them as separate files beside it.
                    HtmlSaveOptions.ResourceRenderingMode = ResourceRenderingMode.EmbedIntoHTML;
                    eml.Save(myFile, HtmlSaveOptions);
                }
                else if (Type == "MSG")
                {
                    MapiMessage test = (MapiMessage)item;
                    HtmlSaveOptions HtmlSaveOptions = new HtmlSaveOptions();
                    HtmlSaveOptions.MailMessageSaveType = MailMessageSaveType.HtmlFormat;
                    // Class names are compared case-insensitively by containment, and the first
                    // match wins. Contacts add vCard rendering and appointments add calendar-event
                    // rendering on top of the header. IPM.TaskRequest also contains IPM.TASK, so
                    // task requests take the task branch below.
                    if (test.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        HtmlSaveOptions.HtmlFormatOptions = HtmlFormatOptions.WriteHeader | HtmlFormatOptions.RenderVCardInfo;
                        HtmlSaveOptions.ResourceRenderingMode = ResourceRenderingMode.EmbedIntoHTML;
                        test.Save(myFile, HtmlSaveOptions);
                    }
                    else if (test.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        HtmlSaveOptions.HtmlFormatOptions = HtmlFormatOptions.WriteHeader | HtmlFormatOptions.RenderCalendarEvent;
                        HtmlSaveOptions.ResourceRenderingMode = ResourceRenderingMode.EmbedIntoHTML;
                        test.Save(myFile, HtmlSaveOptions);
                    }
                    else if (test.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        HtmlSaveOptions.HtmlFormatOptions = HtmlFormatOptions.WriteHeader | HtmlFormatOptions.RenderTaskFields;
                        // Tasks are written as MHTML with task fields into a memory stream. The
                        // stream is rewound so Aspose.Words reads it from the start, then loaded
                        // into a Document and saved in Aspose.Words HTML format.
                        MemoryStream memory = new MemoryStream();
                        string filepath = MainFormCustom.m_TempDirectory + "\\" + "TempFile.mht";
                        MhtSaveOptions mhtSaveOptions = new MhtSaveOptions();
                        mhtSaveOptions.MhtFormatOptions = (MhtFormatOptions.WriteHeader | MhtFormatOptions.RenderTaskFields);
                        test.Save(memory, mhtSaveOptions); memory.Position = 0;
                        Document doc = new Document(memory);
                        doc.Save(myFile, SaveFormat.Html);
                    }
                    else
                    {
                        // Every other class, plain mail included, is saved with the header and the
                        // calendar-event flag, with resources embedded.
                        HtmlSaveOptions.HtmlFormatOptions = HtmlFormatOptions.WriteHeader | HtmlFormatOptions.RenderCalendarEvent;
                        HtmlSaveOptions.ResourceRenderingMode = ResourceRenderingMode.EmbedIntoHTML;
                        test.Save(myFile, HtmlSaveOptions);
                    }
                }
                else if (Type == "Outlook")
                {
                    // The RDO branches use case-insensitive containment in order, so
                    // IPM.TaskRequest has to come before IPM.Task. Each as cast gives null when
                    // item is not that RDO type, and SaveAs then throws into the catch. Redemption
                    // writes HTML with the images embedded.
                    if (item.MessageClass.ToUpper().Contains("IPM.Note".ToUpper()))
                    {
                        (item as RDOMail).SaveAs(myFile, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Post".ToUpper()))
                    {
                        (item as RDOPostItem).SaveAs(myFile, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        (item as RDOContactItem).SaveAs(myFile, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
                    {
                        (item as RDODistListItem).SaveAs(myFile, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.document".ToUpper()))
                    {
                        (item as RDODocumentItem).SaveAs(myFile, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        (item as RDOAppointmentItem).SaveAs(myFile, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Meeting".ToUpper()))
                    {
                        (item as RDOMeetingItem).SaveAs(myFile, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Stickynote".ToUpper()))
                    {
                        (item as RDONoteItem).SaveAs(myFile, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.TaskRequest".ToUpper()))
                    {
                        (item as RDOTaskRequestItem).SaveAs(myFile, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        (item as RDOTaskItem).SaveAs(myFile, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.report".ToUpper()))
                    {
                        (item as RDOReportItem).SaveAs(myFile, rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else
                    {
                        // Journal and activity classes save through the journal interface, and
                        // anything still unmatched is saved as mail.
                        if (item.MessageClass.ToUpper().Contains("IPM.journal".ToUpper()) || item.MessageClass.ToUpper().Contains("IPM.activity".ToUpper()))
                        {
                            (item as RDOJournalItem).SaveAs(myFile, rdoSaveAsType.olHTMLEmbeddedImages);
                        }
                        else
                        {
                            (item as RDOMail).SaveAs(myFile, rdoSaveAsType.olHTMLEmbeddedImages);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The full log entry holds the timestamp, message and stack trace, followed by a
                // separator line.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                // The shorter outer entry, without the stack trace, is written only when
                // m_BoolLogReport is true.
                if (m_BoolLogReport == true)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                }
            }
        }
    }
}
