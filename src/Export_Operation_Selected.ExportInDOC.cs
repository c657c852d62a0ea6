/*
 * Converts one mail item into a Word .doc file at the path given in myFile, using the Type string
 * to pick the route. Aspose.Email MailMessage ("EML") and MapiMessage ("MSG") items are rendered
 * to MHTML in a memory stream and loaded into an Aspose.Words document. Redemption RDO items
 * ("Outlook") are first saved as HTML with embedded images to a temp file, which Aspose.Words then
 * loads. Any other Type writes nothing, and all exceptions are caught and logged rather than
 * thrown, so the caller gets no failure signal.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Aspose.Email;
using Aspose.Cells;
using System.Diagnostics;
using System.Linq;
namespace BelsaNor
{
    public partial class Export_Operation_Selected : Form
    {
      /// <summary>
      /// The item must be the kind of object its Type branch casts to, and myFile is the full
      /// destination path including the file name.
      /// </summary>
      public void funToExportInDOC(dynamic item, string Type, string myFile)
        {
            try
            {
                // Paths longer than 256 characters get the extended-length prefix so Windows file
                // APIs accept them. The Contains check stops a second prefix being added: a
                // 300-character "C:\..." path becomes "\\?\C:\...", while a path already carrying
                // the prefix is left as it is.
                if (myFile.Length > 256 && !myFile.Contains(@"\\?\"))
                {
                    myFile = @"\\?\" + myFile;
                }
                if (Type == "EML")
                {
                    Aspose.Email.MailMessage myItem = (Aspose.Email.MailMessage)(item);
                    // move to the memory stream 
                    MemoryStream m = new MemoryStream();
                    // ** Save it as MHTML stream ** 
                    Aspose.Email.MhtSaveOptions msg = new Aspose.Email.MhtSaveOptions();
                    // Sets MHTML output with message headers, so fields such as sender and subject
                    // are part of the rendered page that becomes the document body.
                    msg.MailMessageSaveType = Aspose.Email.MailMessageSaveType.MHtmlFormat;
                    msg.MhtFormatOptions = Aspose.Email.MhtFormatOptions.WriteHeader;
                    myItem.Save(m, msg);
                    // Saving leaves the stream positioned at its end. Rewinding lets Aspose.Words
                    // read the MHTML from the start; without it the loader would find nothing to
                    // read.
                    m.Position = 0;
                    Aspose.Words.Document doc = new Aspose.Words.Document(m);

                    // doc.Save replaces any file already at myFile, unlike the Outlook branch
                    // below.
                    doc.Save(myFile, Aspose.Words.SaveFormat.Doc);
                    m.Dispose();

                }

                else if (Type == "MSG")
                {
                    Aspose.Email.Mapi.MapiMessage myItem = (Aspose.Email.Mapi.MapiMessage)(item);

                    // move to the memory stream 
                    MemoryStream m = new MemoryStream();
                    // ** Save it as MHTML stream ** 
                    Aspose.Email.MhtSaveOptions msg = new Aspose.Email.MhtSaveOptions();
                    msg.MailMessageSaveType = Aspose.Email.MailMessageSaveType.MHtmlFormat;


                    // Both sides are upper-cased before Contains, so the match ignores case and
                    // also accepts derived classes such as "IPM.Contact.Custom". Contacts
                    // additionally render vCard fields, appointments calendar details and tasks
                    // task fields; every other class gets headers only.
                    if (myItem.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        msg.MhtFormatOptions = Aspose.Email.MhtFormatOptions.WriteHeader | Aspose.Email.MhtFormatOptions.RenderVCardInfo;

                    }
                    else if (myItem.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        msg.MhtFormatOptions = Aspose.Email.MhtFormatOptions.RenderCalendarEvent | Aspose.Email.MhtFormatOptions.WriteHeader;

                    }
                    else if (myItem.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        msg.MhtFormatOptions = Aspose.Email.MhtFormatOptions.RenderTaskFields | Aspose.Email.MhtFormatOptions.WriteHeader;

                    }
                    else
                    {
                        msg.MhtFormatOptions = Aspose.Email.MhtFormatOptions.WriteHeader;
                    }

                    myItem.Save(m, msg);
                    m.Position = 0;
                    Aspose.Words.Document doc = new Aspose.Words.Document(m);

                    doc.Save(myFile, Aspose.Words.SaveFormat.Doc);
                    m.Dispose();
                }
                else if (Type == "Outlook")
                {
                    // Every call uses the same temp file name, so each Outlook item overwrites the
                    // HTML left by the previous one.
                    string path = MainFormCustom.m_TempDirectory + "\\TempFile.mhtml";

                    // The message class is matched by substring in this fixed order, and the first
                    // match decides which Redemption type the item is cast to before it is saved
                    // as HTML.
                    if (item.MessageClass.ToUpper().Contains("IPM.Note".ToUpper()))
                    {
                        Redemption.RDOMail myItem = item as Redemption.RDOMail;
                        myItem.SaveAs(path, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Post".ToUpper()))
                    {
                        Redemption.RDOPostItem myItem = item as Redemption.RDOPostItem;
                        myItem.SaveAs(path, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        Redemption.RDOContactItem myItem = item as Redemption.RDOContactItem;
                        myItem.SaveAs(path, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
                    {
                        Redemption.RDODistListItem myItem = item as Redemption.RDODistListItem;
                        myItem.SaveAs(path, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.document".ToUpper()))
                    {
                        Redemption.RDODocumentItem myItem = item as Redemption.RDODocumentItem;
                        myItem.SaveAs(path, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        Redemption.RDOAppointmentItem myItem = item as Redemption.RDOAppointmentItem;
                        myItem.SaveAs(path, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Meeting".ToUpper()))
                    {
                        Redemption.RDOMeetingItem myItem = item as Redemption.RDOMeetingItem;
                        myItem.SaveAs(path, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Stickynote".ToUpper()))
                    {
                        Redemption.RDONoteItem myItem = item as Redemption.RDONoteItem;
                        myItem.SaveAs(path, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.TaskRequest".ToUpper()))
                    {
                        Redemption.RDOTaskRequestItem myItem = item as Redemption.RDOTaskRequestItem;
                        myItem.SaveAs(path, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        Redemption.RDOTaskItem myItem = item as Redemption.RDOTaskItem;
                        myItem.SaveAs(path, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.report".ToUpper()))
                    {
                        Redemption.RDOReportItem myItem = item as Redemption.RDOReportItem;
                        myItem.SaveAs(path, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.journal".ToUpper()) || item.MessageClass.ToUpper().Contains("IPM.activity".ToUpper()))
                    {
                        Redemption.RDOJournalItem myItem = item as Redemption.RDOJournalItem;
                        myItem.SaveAs(path, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                    }
                    else
                    {
                        // Any message class not matched above is handled as an ordinary mail item.
                        Redemption.RDOMail myItem = item as Redemption.RDOMail;
                        myItem.SaveAs(path, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);

                    }
                    // If the target already exists, the temp HTML is still written but no document
                    // is produced, so existing files are never overwritten on this route.
                    if(!File.Exists(myFile))
                    {
                        Aspose.Words.Document doc = new Aspose.Words.Document(path);

                        doc.Save(myFile, Aspose.Words.SaveFormat.Doc);
                    }

                }
            }
            catch (Exception ex)
            {
                // The full log gets the message plus the stack trace. When m_BoolLogReport is set,
                // a shorter entry without the stack trace also goes to the outer log. The
                // exception is not rethrown.
                WriteLog("" + DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n" +
                    "______________________________________" + "\n" + "\n" + "\n");
                if (m_BoolLogReport)
                {
                    WriteLogOuter("" + DateTime.Now + "___" + ex.Message +
                 "\n" +
                 "______________________________________" + "\n");
                }

            }

        }
    }
}
