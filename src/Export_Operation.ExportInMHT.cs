/*
 * Writes one message to myFile as MHTML. An Aspose.Email MailMessage is saved directly with
 * MhtSaveOptions. A MapiMessage that is a task is also saved directly as MHT; any other
 * MapiMessage is rendered to HTML in a memory stream, which Aspose.Words loads and re-saves with
 * SaveFormat.Mhtml. Redemption saves Outlook RDO items in its olMHTMLWithAddresses format, with
 * the RDO interface picked from the MessageClass. Every exception is caught and logged, so the
 * method returns normally either way.
 */
using Aspose.Email.Mapi;
using Aspose.Email;
using Aspose.Words;
using Redemption;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace BelsaNor
{
    public partial class Export_Operation : Form
    {
        /// <summary>
        /// Type must be "EML", "MSG" or "Outlook", and anything else writes no file. If the runtime
        /// item has the wrong type, its cast fails inside the try and the error is only logged.
        /// </summary>
        public  void funToExportInMHT(dynamic item, string Type, string myFile)
        {
            try
            {
                // Paths longer than 256 characters get the \\?\ extended-length prefix so Windows
                // accepts them, so 260 characters become 264. The Contains check prevents a second
                // prefix.
                if (myFile.Length > 256 && !myFile.Contains(@"\\?\"))
                {
                    myFile = @"\\?\" + myFile;
                }

                if (Type == "EML")
                {
                    MailMessage dcx = (MailMessage)item;

                    Aspose.Email.MhtSaveOptions options = new MhtSaveOptions();
                    // The MHT options get MailMessageSaveType.HtmlFormat together with the header
                    // flag, and the message is then saved straight to myFile.
                    options.MailMessageSaveType = Aspose.Email.MailMessageSaveType.HtmlFormat;
                    options.MhtFormatOptions = Aspose.Email.MhtFormatOptions.WriteHeader;
                    dcx.Save(myFile, options);
                }
                else if (Type == "MSG")
                {
                    MapiMessage message = (MapiMessage)(item);

                    // One stream serves the contact, appointment and default branches. Each of
                    // them fills it once and rewinds it before Aspose.Words reads it, while the
                    // task branch leaves it empty.
                    MemoryStream strm1 = new MemoryStream();

                    Aspose.Email.HtmlSaveOptions opt = new Aspose.Email.HtmlSaveOptions();

                    // Classes are compared case-insensitively by containment, and only the first
                    // match runs. Contacts render in Outlook display style with vCard fields and
                    // the header, with resources in SaveToFile mode, before the HTML is converted
                    // to MHTML.
                    if (message.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        opt.HtmlFormatOptions = Aspose.Email.HtmlFormatOptions.DisplayAsOutlook | Aspose.Email.HtmlFormatOptions.RenderVCardInfo | Aspose.Email.HtmlFormatOptions.WriteHeader;
                        opt.ResourceRenderingMode = Aspose.Email.ResourceRenderingMode.SaveToFile;
                        // Rewinding after the save lets the Document constructor read the HTML
                        // from its first byte rather than from the end.
                        message.Save(strm1, opt); strm1.Position = 0;
                        Aspose.Words.Document doc = new Aspose.Words.Document(strm1);
                        doc.Save(myFile, Aspose.Words.SaveFormat.Mhtml);
                    }
                    else if (message.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        // Appointments add calendar-event rendering to the header.
                        opt.HtmlFormatOptions = Aspose.Email.HtmlFormatOptions.RenderCalendarEvent | Aspose.Email.HtmlFormatOptions.WriteHeader;
                        opt.ResourceRenderingMode = Aspose.Email.ResourceRenderingMode.SaveToFile;
                        message.Save(strm1, opt); strm1.Position = 0;
                        Aspose.Words.Document doc = new Aspose.Words.Document(strm1);
                        doc.Save(myFile, Aspose.Words.SaveFormat.Mhtml);
                    }
                    else if (message.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        // Tasks skip the Aspose.Words step and are saved directly as MHT with task
                        // fields and the header. Task requests go the same way, because their
                        // upper-cased class also contains IPM.TASK.
                        Aspose.Email.MhtSaveOptions msgS = new MhtSaveOptions();
                        msgS.MhtFormatOptions = MhtFormatOptions.RenderTaskFields | MhtFormatOptions.WriteHeader;
                        message.Save(myFile, msgS);
                    }
                    else
                    {
                        // All other classes, plain mail included, use calendar-event rendering
                        // with the header and follow the same stream-to-Words route.
                        opt.HtmlFormatOptions = Aspose.Email.HtmlFormatOptions.RenderCalendarEvent | Aspose.Email.HtmlFormatOptions.WriteHeader;
                        opt.ResourceRenderingMode = Aspose.Email.ResourceRenderingMode.SaveToFile;
                        message.Save(strm1, opt); strm1.Position = 0;
                        Aspose.Words.Document doc = new Aspose.Words.Document(strm1);
                        doc.Save(myFile, Aspose.Words.SaveFormat.Mhtml);
                    }


                }
                else if (Type == "Outlook")
                {
                    // The RDO tests run in this order with case-insensitive containment, so
                    // IPM.TaskRequest is checked before IPM.Task. An as cast yields null when item
                    // is not the matching RDO type, and SaveAs then throws into the catch.
                    if (item.MessageClass.ToUpper().Contains("IPM.Note".ToUpper()))
                    {
                        Redemption.RDOMail mail = item as Redemption.RDOMail;
                        mail.SaveAs(myFile, Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Post".ToUpper()))
                    {
                        RDOPostItem mail = item as Redemption.RDOPostItem;
                        mail.SaveAs(myFile, Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        RDOContactItem mail = item as Redemption.RDOContactItem;
                        mail.SaveAs(myFile, Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
                    {
                        RDODistListItem mail = item as Redemption.RDODistListItem;
                        mail.SaveAs(myFile, Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.document".ToUpper()))
                    {
                        RDODocumentItem mail = item as Redemption.RDODocumentItem;
                        mail.SaveAs(myFile, Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        RDOAppointmentItem mail = item as Redemption.RDOAppointmentItem;
                        mail.SaveAs(myFile, Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Meeting".ToUpper()))
                    {
                        RDOMeetingItem mail = item as Redemption.RDOMeetingItem;
                        mail.SaveAs(myFile, Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Stickynote".ToUpper()))
                    {
                        RDONoteItem mail = item as Redemption.RDONoteItem;
                        mail.SaveAs(myFile, Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.TaskRequest".ToUpper()))
                    {
                        RDOTaskRequestItem mail = item as Redemption.RDOTaskRequestItem;
                        mail.SaveAs(myFile, Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        RDOTaskItem mail = item as Redemption.RDOTaskItem;
                        mail.SaveAs(myFile, Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.report".ToUpper()))
                    {
                        RDOReportItem mail = item as Redemption.RDOReportItem;
                        mail.SaveAs(myFile, Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.journal".ToUpper()) || item.MessageClass.ToUpper().Contains("IPM.activity".ToUpper()))
                    {
                        // Journal and activity classes both save through the journal interface.
                        RDOJournalItem mail = item as Redemption.RDOJournalItem;
                        mail.SaveAs(myFile, Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else
                    {
                        RDOMail mail = new Redemption.RDOMail();
                        mail = item as Redemption.RDOMail;
                        // Any class not matched above is saved as mail.
                        mail.SaveAs(myFile, Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                }
            }
            catch (Exception e)
            {
                // Log exception and write it in a file.........

                WriteLog(DateTime.Now.ToString() + "___" + e.Message + "\n" + e.StackTrace + "\n______________________________________\n\n\n");
                // WriteLog receives the timestamp, message and stack trace. The outer log gets a
                // shorter entry without the stack trace only when m_BoolLogReport is set.
                if (m_BoolLogReport)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + e.Message + "\n______________________________________\n");
                }
            }
        }
    }
}
