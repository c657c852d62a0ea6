/*
 * Writes one message as a Unicode MSG file. EML and MSG sources are Aspose objects saved with
 * DefaultMsgUnicode. Outlook items are cast to the Redemption type that matches their message
 * class and saved with olMSGUnicode. Long paths get the extended-length prefix first, and failures
 * are logged rather than thrown.
 */
using Aspose.Cells;
using Aspose.Email.Mapi;

using Redemption;

using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace BelsaNor
{
    public partial class Export_Operation_Selected : Form
    {
        /// <summary>
        /// Type selects how item is interpreted; a value other than "EML", "MSG" or "Outlook"
        /// writes nothing. The method is called with type "MSG" for every message that ExportItem
        /// has already turned into a MapiMessage.
        /// </summary>
        public void funToExportInMSG(dynamic item, string Type, string myFile)
        {
            try
            {
                // Paths over 256 characters get the \\?\ prefix unless it is already present.
                // Example: a 280-character path is written as a 284-character prefixed path.
                if (myFile.Length > 256 && !myFile.Contains("\\\\?\\"))
                {
                    myFile = "\\\\?\\" + myFile;
                }
                if (Type == "EML")
                {
                    Aspose.Email.MailMessage item1 = (Aspose.Email.MailMessage)item;
                    // A MailMessage is written in MSG form through the Unicode MSG save options,
                    // so EML input is converted on save.
                    item1.Save(myFile, Aspose.Email.SaveOptions.DefaultMsgUnicode);
                }
                else if (Type == "MSG")
                {
                    Aspose.Email.Mapi.MapiMessage item1 = (Aspose.Email.Mapi.MapiMessage)item;
                    // A MapiMessage already carries MSG properties, so this call writes it to the
                    // new path in Unicode MSG form.
                    item1.Save(myFile, Aspose.Email.SaveOptions.DefaultMsgUnicode);
                }
                else if (Type == "Outlook")
                {
                    // These are direct casts, not as-casts, so an item whose run-time type does
                    // not fit throws at the cast and reaches the catch. TaskRequest is tested
                    // before Task because the upper-cased task request class also contains
                    // IPM.TASK.
                    if (item.MessageClass.ToUpper().Contains("IPM.Note".ToUpper()))
                    {
                        Redemption.RDOMail Item = (Redemption.RDOMail)item;
                        Item.SaveAs(myFile, Redemption.rdoSaveAsType.olMSGUnicode);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Post".ToUpper()))
                    {
                        Redemption.RDOPostItem Item = (Redemption.RDOPostItem)item;
                        Item.SaveAs(myFile, Redemption.rdoSaveAsType.olMSGUnicode);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        Redemption.RDOContactItem Item = (Redemption.RDOContactItem)item;
                        Item.SaveAs(myFile, Redemption.rdoSaveAsType.olMSGUnicode);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
                    {
                        Redemption.RDODistListItem Item = (Redemption.RDODistListItem)item;
                        Item.SaveAs(myFile, Redemption.rdoSaveAsType.olMSGUnicode);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.document".ToUpper()))
                    {
                        Redemption.RDODocumentItem Item = (Redemption.RDODocumentItem)item;
                        Item.SaveAs(myFile, Redemption.rdoSaveAsType.olMSGUnicode);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        Redemption.RDOAppointmentItem Item = (Redemption.RDOAppointmentItem)item;
                        Item.SaveAs(myFile, Redemption.rdoSaveAsType.olMSGUnicode);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Meeting".ToUpper()))
                    {
                        Redemption.RDOMeetingItem Item = (Redemption.RDOMeetingItem)item;
                        Item.SaveAs(myFile, Redemption.rdoSaveAsType.olMSGUnicode);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Stickynote".ToUpper()))
                    {
                        Redemption.RDONoteItem Item = (Redemption.RDONoteItem)item;
                        Item.SaveAs(myFile, Redemption.rdoSaveAsType.olMSGUnicode);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.TaskRequest".ToUpper()))
                    {
                        Redemption.RDOTaskRequestItem Item = (Redemption.RDOTaskRequestItem)item;
                        Item.SaveAs(myFile, Redemption.rdoSaveAsType.olMSGUnicode);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        Redemption.RDOTaskItem Item = (Redemption.RDOTaskItem)item;
                        Item.SaveAs(myFile, Redemption.rdoSaveAsType.olMSGUnicode);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.report".ToUpper()))
                    {
                        Redemption.RDOReportItem Item = (Redemption.RDOReportItem)item;
                        Item.SaveAs(myFile, Redemption.rdoSaveAsType.olMSGUnicode);
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.journal".ToUpper()) || item.MessageClass.ToUpper().Contains("IPM.activity".ToUpper()))
                    {
                        Redemption.RDOJournalItem Item = (Redemption.RDOJournalItem)item;
                        Item.SaveAs(myFile, Redemption.rdoSaveAsType.olMSGUnicode);
                    }
                    else
                    {
                        // Any class that matches none of the tests above is treated as a mail
                        // item.
                        Redemption.RDOMail Item = (Redemption.RDOMail)item;
                        Item.SaveAs(myFile, Redemption.rdoSaveAsType.olMSGUnicode);
                    }
                }
            }
            catch (Exception ex)
            {
                // The full entry with the stack trace goes to WriteLog; the outer report gets a
                // shorter line only when m_BoolLogReport is set.
                WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (m_BoolLogReport)
                {
                    WriteLogOuter(System.DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                }
            }
        }
    }
}
