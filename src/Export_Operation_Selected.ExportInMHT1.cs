/*
 * Exports one message to MHTML and picks the source handling from Type ("EML", "MSG" or
 * "Outlook"). Unlike funToExportInMHT, MSG items are saved straight to MHTML with format flags
 * chosen by message class, and no HTML stage is built in memory. Outlook items are saved by
 * Redemption according to their message class. Long paths get the extended-length prefix, and any
 * exception is logged and swallowed.
 */
using Redemption;
using System;
using System.Linq;
using System.Windows.Forms;

using Aspose.Email;
using Aspose.Email.Mapi;

namespace BelsaNor
{
    public partial class Export_Operation_Selected : Form
    {
        #region To Convert Eml and MSG file in MHT format and to export outlook files in MHT
        /// <summary>
        /// Same contract as funToExportInMHT: Type must match exactly, item is dynamic and checked
        /// only at run time, and nothing is returned or thrown to the caller.
        /// </summary>
        public void funToExportInMHT1(dynamic item, string Type, string myFile)
        {
            try
            {
                // A path longer than 256 characters gets the \\?\ prefix unless it already
                // contains it. A 257-character path therefore grows by four characters, while a
                // path that is already prefixed is left alone.
                if (myFile.Length > 256)
                {
                    if (!myFile.Contains("\\\\?\\"))
                    {
                        myFile = "\\\\?\\" + myFile;
                    }
                }

                if (Type == "EML")
                {
                    // This cast throws for anything that is not a MailMessage, and the catch logs
                    // it.
                    MailMessage MM = (MailMessage)item;
                    MhtSaveOptions SaveOptions = new MhtSaveOptions();
                    // HtmlFormat selects the HTML body for the MHTML output, and WriteHeader adds
                    // the message header block above it.
                    SaveOptions.MailMessageSaveType = Aspose.Email.MailMessageSaveType.HtmlFormat;
                    SaveOptions.MhtFormatOptions = MhtFormatOptions.WriteHeader;
                    MM.Save(myFile, SaveOptions);
                }
                else if (Type == "MSG")
                {
                    MapiMessage MM = (MapiMessage)item;

                    MhtSaveOptions SaveOptions = new MhtSaveOptions();
                    // Upper-casing both sides makes the class test case-insensitive. Because no
                    // separate task request test comes first, task requests fall into the IPM.Task
                    // branch.
                    if (MM.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        SaveOptions.MhtFormatOptions = MhtFormatOptions.WriteHeader | MhtFormatOptions.RenderVCardInfo;
                    }
                    else if (MM.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        SaveOptions.MhtFormatOptions = MhtFormatOptions.WriteHeader | MhtFormatOptions.RenderCalendarEvent;
                    }
                    else if (MM.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        SaveOptions.MhtFormatOptions = MhtFormatOptions.WriteHeader | MhtFormatOptions.RenderTaskFields;
                    }
                    else
                    {
                        // Every other class keeps the header but hides the extra print header.
                        SaveOptions.MhtFormatOptions = MhtFormatOptions.WriteHeader | MhtFormatOptions.HideExtraPrintHeader;
                    }
                    // A single Save call covers all four MSG cases; only the format flags set
                    // above differ.
                    MM.Save(myFile, SaveOptions);
                }
                else if (Type == "Outlook")
                {
                    // Each match saves and returns at once, so only one SaveAs runs per item.
                    // Order still matters: IPM.TaskRequest is tested before IPM.Task, because the
                    // shorter name is a substring of the longer one.
                    if (item.MessageClass.ToUpper().Contains("IPM.Note".ToUpper()))
                    {
                        (item as RDOMail).SaveAs(myFile, rdoSaveAsType.olMHTMLWithAddresses);
                        return;
                    }
                    if (item.MessageClass.ToUpper().Contains("IPM.Post".ToUpper()))
                    {
                        (item as RDOPostItem).SaveAs(myFile, rdoSaveAsType.olMHTMLWithAddresses);
                        return;
                    }



                    // Contacts, distribution lists and documents are each cast to their own
                    // Redemption type; an item whose run-time type differs gives null from the
                    // as-cast.
                    if (item.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        (item as RDOContactItem).SaveAs(myFile, rdoSaveAsType.olMHTMLWithAddresses);
                        return;
                    }
                    if (item.MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
                    {
                        (item as RDODistListItem).SaveAs(myFile, rdoSaveAsType.olMHTMLWithAddresses);
                        return;
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.document".ToUpper()))
                    {
                        (item as RDODocumentItem).SaveAs(myFile, rdoSaveAsType.olMHTMLWithAddresses);
                        return;
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        (item as RDOAppointmentItem).SaveAs(myFile, rdoSaveAsType.olMHTMLWithAddresses);
                        return;
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Meeting".ToUpper()))
                    {
                        (item as RDOMeetingItem).SaveAs(myFile, rdoSaveAsType.olMHTMLWithAddresses);
                        return;

                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Stickynote".ToUpper()))
                    {
                        (item as RDONoteItem).SaveAs(myFile, rdoSaveAsType.olMHTMLWithAddresses);
                        return;
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.TaskRequest".ToUpper()))
                    {
                        (item as RDOTaskRequestItem).SaveAs(myFile, rdoSaveAsType.olMHTMLWithAddresses);
                        return;
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        (item as RDOTaskItem).SaveAs(myFile, rdoSaveAsType.olMHTMLWithAddresses);
                        return;



                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.report".ToUpper()))
                    {
                        (item as RDOReportItem).SaveAs(myFile, rdoSaveAsType.olMHTMLWithAddresses);
                        return;
                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.journal".ToUpper()) || item.MessageClass.ToUpper().Contains("IPM.activity".ToUpper()))
                    {
                        (item as RDOJournalItem).SaveAs(myFile, rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else
                    {
                        var newItem = new RDOMail();
                        (item as RDOMail).SaveAs(myFile, rdoSaveAsType.olMHTMLWithAddresses);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Errors end here, including the null reference from an as-cast that did not
                // match. They are logged with the stack trace, and also to the outer report when
                // m_BoolLogReport is true.
                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                if (m_BoolLogReport == true)
                {
                    WriteLogOuter(DateTime.Now + "___" + ex.Message + "\n" + "______________________________________" + "\n");
                }
            }
        }
        #endregion
    }
}
