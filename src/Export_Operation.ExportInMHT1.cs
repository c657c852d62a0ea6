
/*
 * Writes one message to myFile as MHTML using direct saves only: Aspose.Email saves MailMessage
 * and MapiMessage objects with MhtSaveOptions, and Redemption saves Outlook RDO items with
 * olMHTMLWithAddresses. For MAPI messages the MessageClass selects the rendering flags, and for
 * Outlook items it selects which RDO interface performs the save. Exceptions are caught and
 * logged, so the method returns normally on failure.
 */
#region Using

using Microsoft.Win32;
using System;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics.Eventing;
using System.Diagnostics.PerformanceData;
using System.Diagnostics;
using System.Security.Cryptography;
using Aspose.Email;
using Aspose.Email.Mapi;
using System.Linq.Expressions;



#endregion


namespace BelsaNor
{
    public partial class Export_Operation : Form
    {
        /// <summary>
        /// Only the Type strings "EML", "MSG" and "Outlook" produce a file, and any other value
        /// passes through every test and does nothing.
        /// </summary>
        public void funToExportInMHT1 (dynamic item, string Type, string myFile) 
        {
            try
            {
                // Paths over 256 characters receive the \\?\ extended-length prefix so Windows
                // accepts them, and a path that already contains it is not prefixed again.
                if (myFile.Length > 256 && !myFile.Contains(@"\\?\"))
                {
                    myFile = @"\\?\" + myFile;
                }
                if (Type == "EML")
                {
                    MailMessage mm = (MailMessage)item;
                    MhtSaveOptions mhtSaveOpts = new MhtSaveOptions();
                    // The EML is saved directly to myFile with HtmlFormat and the header flag.
                    mhtSaveOpts.MailMessageSaveType = Aspose.Email.MailMessageSaveType.HtmlFormat;
                    mhtSaveOpts.MhtFormatOptions = Aspose.Email.MhtFormatOptions.WriteHeader;
                    mm.Save(myFile, mhtSaveOpts);
                }
                else if (Type == "MSG")
                {
                    MapiMessage mm = (MapiMessage)item;

                    MhtSaveOptions mhtSaveOpts = new MhtSaveOptions();
                    // Only the flags differ by class, and all classes share the save below.
                    // Matching upper-cases both sides and tests containment, and the first match
                    // wins, so IPM.TaskRequest lands in the task branch. Each flag set includes
                    // WriteHeader.
                    if (mm.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        mhtSaveOpts.MhtFormatOptions = MhtFormatOptions.RenderVCardInfo | MhtFormatOptions.WriteHeader;
                    }
                    else if (mm.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        mhtSaveOpts.MhtFormatOptions = MhtFormatOptions.RenderCalendarEvent | MhtFormatOptions.WriteHeader;
                    }
                    else if (mm.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        mhtSaveOpts.MhtFormatOptions = MhtFormatOptions.RenderTaskFields | MhtFormatOptions.WriteHeader;
                    }
                    else
                    {
                        // Any other class, such as plain mail, gets HideExtraPrintHeader along
                        // with the header.
                        mhtSaveOpts.MhtFormatOptions = MhtFormatOptions.HideExtraPrintHeader | MhtFormatOptions.WriteHeader;
                    }
                    mm.Save(myFile, mhtSaveOpts);
                }

                else if (Type == "Outlook")
                {
                    // The RDO branches test in order with case-insensitive containment, so
                    // IPM.TaskRequest comes before IPM.Task. The format enum is boxed to object
                    // for SaveAs. An as cast yields null when item is not that RDO type, and
                    // SaveAs then throws into the catch. Journal and activity classes share the
                    // journal interface.
                    if (item.MessageClass.ToUpper().Contains("IPM.Note".ToUpper()))
                    {
                        (item as Redemption.RDOMail).SaveAs(myFile, (object)Redemption.rdoSaveAsType.olMHTMLWithAddresses);

                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Post".ToUpper()))
                    {
                        (item as Redemption.RDOPostItem).SaveAs(myFile, (object)Redemption.rdoSaveAsType.olMHTMLWithAddresses);

                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                    {
                        (item as Redemption.RDOContactItem).SaveAs(myFile, (object)Redemption.rdoSaveAsType.olMHTMLWithAddresses);

                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
                    {
                        (item as Redemption.RDODistListItem).SaveAs(myFile, (object)Redemption.rdoSaveAsType.olMHTMLWithAddresses);

                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.document".ToUpper()))
                    {
                        (item as Redemption.RDODocumentItem).SaveAs(myFile, (object)Redemption.rdoSaveAsType.olMHTMLWithAddresses);

                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                    {
                        (item as Redemption.RDOAppointmentItem).SaveAs(myFile, (object)Redemption.rdoSaveAsType.olMHTMLWithAddresses);

                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Meeting".ToUpper()))
                    {
                        (item as Redemption.RDOMeetingItem).SaveAs(myFile, (object)Redemption.rdoSaveAsType.olMHTMLWithAddresses);

                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Stickynote".ToUpper()))
                    {
                        (item as Redemption.RDONoteItem).SaveAs(myFile, (object)Redemption.rdoSaveAsType.olMHTMLWithAddresses);

                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.TaskRequest".ToUpper()))
                    {
                        (item as Redemption.RDOTaskRequestItem).SaveAs(myFile, (object)Redemption.rdoSaveAsType.olMHTMLWithAddresses);

                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
                    {
                        (item as Redemption.RDOTaskItem).SaveAs(myFile, (object)Redemption.rdoSaveAsType.olMHTMLWithAddresses);

                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.report".ToUpper()))
                    {
                        (item as Redemption.RDOReportItem).SaveAs(myFile, (object)Redemption.rdoSaveAsType.olMHTMLWithAddresses);

                    }
                    else if (item.MessageClass.ToUpper().Contains("IPM.journal".ToUpper()) || item.MessageClass.ToUpper().Contains("IPM.activity".ToUpper()))
                    {
                        (item as Redemption.RDOJournalItem).SaveAs(myFile, (object)Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                    else
                    {
                        // Unmatched classes are saved through the mail interface.
                        var obj_CdoExportManager = new Redemption.RDOMail();
                        (item as Redemption.RDOMail).SaveAs(myFile, (object)Redemption.rdoSaveAsType.olMHTMLWithAddresses);
                    }
                }
            }
            catch (Exception ex)
            {
                // The detailed entry holds the timestamp, message and stack trace, followed by a
                // separator.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");

                // The shorter outer entry is written only when m_BoolLogReport is true.
                if (m_BoolLogReport)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                }
            }

        }








    }

}
