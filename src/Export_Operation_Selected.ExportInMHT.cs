/*
 * Writes one message to an MHTML file, and the source kind named by Type decides the route: an
 * Aspose MailMessage for "EML", an Aspose MapiMessage for "MSG", or a Redemption item for
 * "Outlook". Paths longer than 256 characters get the Windows extended-length prefix first. For
 * MSG items other than tasks, the message is rendered to HTML in memory and then converted to
 * MHTML by Aspose.Words; tasks and Outlook items are saved directly. Any exception is caught and
 * logged, so the caller never sees an error and simply moves on to its next item.
 */
#region Namespace Path
using Aspose.Email.Mapi;
using Redemption;
using Aspose.Email;
using Aspose.Words;
using System;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime;
using System.Reflection;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading.Tasks;
using Aspose.Cells;
#endregion
namespace BelsaNor
{
    public partial class Export_Operation_Selected : System.Windows.Forms.Form
    {
        /// <summary>
        /// Type must be exactly "EML", "MSG" or "Outlook"; any other value matches no branch, and
        /// the method returns without writing a file. item is dynamic, so every cast below is
        /// checked only at run time, and a mismatch ends up in the catch at the bottom.
        /// </summary>
        public  void funToExportInMHT(dynamic item, string Type, string myFile)
        {
            try
            {
                // The \\?\ prefix lets Windows file APIs accept paths beyond the usual
                // 260-character limit. The Contains test keeps an already prefixed path from being
                // prefixed twice. Example: a 300-character "C:\out\...\x.mht" becomes
                // "\\?\C:\out\...\x.mht", while a 200-character path is left unchanged.
                if (myFile.Length > 256 && !myFile.Contains(@"\\?\"))
                {
                    myFile = @"\\?\" + myFile;
                }

                if (Type == "EML")
                {
                    // The cast throws if the caller passed anything other than a MailMessage; the
                    // catch below logs that and the method returns.
                    Aspose.Email.MailMessage message = (Aspose.Email.MailMessage)item;

                    // The default MHTML options write the whole message in one call, with no
                    // intermediate HTML step.
                    message.Save(myFile, Aspose.Email.SaveOptions.DefaultMhtml);
                }
                else if (Type == "MSG")
                {
                    // The same cast rule applies here: an object that is not a MapiMessage throws,
                    // and the catch logs it.
                    Aspose.Email.Mapi.MapiMessage message = (Aspose.Email.Mapi.MapiMessage)item;
                    // One stream is shared by whichever non-task branch runs. It holds the
                    // intermediate HTML that Aspose.Words reads back in.
                    MemoryStream MS = new MemoryStream();
                    Aspose.Email.HtmlSaveOptions saveOption = new Aspose.Email.HtmlSaveOptions();

                    // Both sides are upper-cased before Contains, so class matching ignores case
                    // and also accepts longer class names that include IPM.Contact.
                    if (message.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        // For contacts the header is kept, and the vCard fields are rendered into
                        // the HTML body so they survive the conversion.
                        saveOption.HtmlFormatOptions = Aspose.Email.HtmlFormatOptions.WriteHeader | Aspose.Email.HtmlFormatOptions.RenderVCardInfo;
                        // EmbedIntoHTML puts images and other resources inside the HTML itself, so
                        // the single stream holds everything Aspose.Words needs.
                        saveOption.ResourceRenderingMode = ResourceRenderingMode.EmbedIntoHTML;
                        // The stream is rewound to 0 because Save leaves the position at the end
                        // of the HTML; without this, Document would start reading at the end and
                        // find no content.
                        message.Save(MS, saveOption); MS.Position = 0;
                        // Aspose.Words parses the in-memory HTML as a document and then writes it
                        // out as MHTML to the target path.
                        Document docload = new Document(MS);
                        docload.Save(myFile, Aspose.Words.SaveFormat.Mhtml);
                    }
                    else if (message.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        // Appointments follow the same HTML-to-MHTML route as contacts, with the
                        // calendar event details rendered instead of vCard fields.
                        saveOption.HtmlFormatOptions = Aspose.Email.HtmlFormatOptions.WriteHeader | Aspose.Email.HtmlFormatOptions.RenderCalendarEvent;
                        saveOption.ResourceRenderingMode = ResourceRenderingMode.EmbedIntoHTML;
                        message.Save(MS, saveOption); MS.Position = 0;
                        Document docload = new Document(MS);
                        docload.Save(myFile, Aspose.Words.SaveFormat.Mhtml);


                    }
                    else if (message.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        // Tasks skip the Aspose.Words round trip and are written straight to MHTML
                        // with the task fields rendered. Because the test uses Contains, task
                        // request classes also land here.
                        message.Save(myFile, new MhtSaveOptions { MhtFormatOptions = MhtFormatOptions.WriteHeader | MhtFormatOptions.RenderTaskFields });

                    }
                    else
                    {
                        // Any other class, including ordinary notes, is rendered with an
                        // Outlook-style layout plus the header before the same HTML-to-MHTML
                        // conversion.
                        saveOption.HtmlFormatOptions = Aspose.Email.HtmlFormatOptions.WriteHeader | Aspose.Email.HtmlFormatOptions.DisplayAsOutlook;
                        saveOption.ResourceRenderingMode = ResourceRenderingMode.EmbedIntoHTML;
                        message.Save(MS, saveOption); MS.Position = 0;
                        Document docload = new Document(MS);
                        docload.Save(myFile, Aspose.Words.SaveFormat.Mhtml);
                    }
                }
                else if (Type == "Outlook")
                {
                    // Classes are tested in order and the first match wins. IPM.TaskRequest is
                    // tested before IPM.Task because an upper-cased task request class also
                    // contains IPM.TASK and would otherwise take the task branch. An as-cast that
                    // does not fit yields null, so SaveAs then throws and the catch logs it.
                    if (item.MessageClass.ToUpper().Contains("IPM.Note".ToUpper()))
                    {
                        (item as Redemption.RDOMail).SaveAs(myFile, Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Post".ToUpper()))
                    {
                        (item as Redemption.RDOPostItem).SaveAs(myFile, Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        (item as Redemption.RDOContactItem).SaveAs(myFile, Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
                    {
                        (item as Redemption.RDODistListItem).SaveAs(myFile, Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.document".ToUpper()))
                    {
                        (item as Redemption.RDODocumentItem).SaveAs(myFile, Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        (item as Redemption.RDOAppointmentItem).SaveAs(myFile, Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Meeting".ToUpper()))
                    {
                        (item as Redemption.RDOMeetingItem).SaveAs(myFile, Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Stickynote".ToUpper()))
                    {
                        (item as Redemption.RDONoteItem).SaveAs(myFile, Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.TaskRequest".ToUpper()))
                    {
                        (item as Redemption.RDOTaskRequestItem).SaveAs(myFile, Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        (item as Redemption.RDOTaskItem).SaveAs(myFile, Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.report".ToUpper()))
                    {
                        (item as Redemption.RDOReportItem).SaveAs(myFile, Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.journal".ToUpper()) || item.MessageClass.ToUpper().Contains("IPM.activity".ToUpper()))
                    {
                        (item as Redemption.RDOJournalItem).SaveAs(myFile, Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else
                    {
                        Redemption.RDOMail Message = new Redemption.RDOMail();
                        (item as Redemption.RDOMail).SaveAs(myFile, Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                }
            }
            catch (System.Exception ex)
            {

                // The full entry, with the stack trace, always goes to WriteLog. A shorter line
                // without the trace is added to the outer report only when m_BoolLogReport is set.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                if (m_BoolLogReport)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n" + "______________________________________" + "\n");
                }
            }
        }
    }
}
