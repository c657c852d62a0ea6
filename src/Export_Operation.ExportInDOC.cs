/*
 * Converts one message into a Word .doc file in two stages: the message is first rendered as
 * MHTML, then an Aspose.Words Document loads that rendering and saves it with SaveFormat.Doc. The
 * Type string selects the source model: an Aspose.Email MailMessage for "EML", an Aspose.Email
 * MapiMessage for "MSG", or a Redemption RDO item for "Outlook". The first two render into a
 * memory stream, while the Outlook path renders into a temporary file under
 * MainFormCustom.m_TempDirectory. Exceptions are caught and logged rather than rethrown.
 */
namespace BelsaNor
{
	public partial class Export_Operation : global::System.Windows.Forms.Form
	{
		/// <summary>
		/// The return value tells the caller nothing about failure, because every exception ends in
		/// the catch. A Type other than the three handled strings fails every test and writes no
		/// file. If item has the wrong runtime type, the cast throws, and that exception is logged.
		/// </summary>
		public void funToExportInDOC(dynamic item, string Type, string myFile)
		{
			try
			{
				// Paths over 256 characters get the Windows extended-length prefix \\?\ so the
				// file APIs accept them, so a 300-character path becomes 304 characters. The
				// Contains test stops a path that already carries the prefix from getting it
				// twice.
				if (myFile.Length > 256 && !myFile.Contains("\\\\?\\"))
				{
					myFile = "\\\\?\\" + myFile;
				}
				if (Type == "EML")
				{
					global::Aspose.Email.MailMessage mailMessage = (global::Aspose.Email.MailMessage)item;
					global::System.IO.MemoryStream memoryStream = new global::System.IO.MemoryStream();
					global::Aspose.Email.MhtSaveOptions mhtSaveOptions = new global::Aspose.Email.MhtSaveOptions();
					mhtSaveOptions.MailMessageSaveType = global::Aspose.Email.MailMessageSaveType.MHtmlFormat;
					mhtSaveOptions.MhtFormatOptions = global::Aspose.Email.MhtFormatOptions.WriteHeader;
					mailMessage.Save(memoryStream, mhtSaveOptions);
					// Saving leaves the stream positioned at its end, so rewinding to zero lets
					// Aspose.Words read the MHTML from the start. The MSG branch repeats this step
					// for the same reason.
					memoryStream.Position = 0L;
					new global::Aspose.Words.Document(memoryStream).Save(myFile, global::Aspose.Words.SaveFormat.Doc);
					memoryStream.Dispose();
				}
				else if (Type == "MSG")
				{
					global::Aspose.Email.Mapi.MapiMessage mapiMessage = (global::Aspose.Email.Mapi.MapiMessage)item;
					global::System.IO.MemoryStream memoryStream2 = new global::System.IO.MemoryStream();
					global::Aspose.Email.MhtSaveOptions mhtSaveOptions2 = new global::Aspose.Email.MhtSaveOptions();
					mhtSaveOptions2.MailMessageSaveType = global::Aspose.Email.MailMessageSaveType.MHtmlFormat;
					// Class names are compared case-insensitively by upper-casing both sides and
					// testing containment, and the first match wins, so IPM.TaskRequest takes the
					// task branch. Each recognised class adds its own rendering flag to the header
					// flag, and any other class, such as plain mail, gets the header only.
					if (mapiMessage.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
					{
						mhtSaveOptions2.MhtFormatOptions = global::Aspose.Email.MhtFormatOptions.WriteHeader | global::Aspose.Email.MhtFormatOptions.RenderVCardInfo;
					}
					else if (mapiMessage.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
					{
						mhtSaveOptions2.MhtFormatOptions = global::Aspose.Email.MhtFormatOptions.WriteHeader | global::Aspose.Email.MhtFormatOptions.RenderCalendarEvent;
					}
					else if (mapiMessage.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
					{
						mhtSaveOptions2.MhtFormatOptions = global::Aspose.Email.MhtFormatOptions.WriteHeader | global::Aspose.Email.MhtFormatOptions.RenderTaskFields;
					}
					else
					{
						mhtSaveOptions2.MhtFormatOptions = global::Aspose.Email.MhtFormatOptions.WriteHeader;
					}
					mapiMessage.Save(memoryStream2, mhtSaveOptions2);
					memoryStream2.Position = 0L;
					new global::Aspose.Words.Document(memoryStream2).Save(myFile, global::Aspose.Words.SaveFormat.Doc);
					memoryStream2.Dispose();
				}
				else if (Type == "Outlook")
				{
					// Redemption saves to a path, so the Outlook item is first rendered to this
					// fixed temp file, and every call writes to the same name.
					string text = global::BelsaNor.MainFormCustom.m_TempDirectory + "\\TempFile.mhtml";
					// The tests run in order with case-insensitive containment, so IPM.TaskRequest
					// has to be checked before IPM.Task, whose upper-cased name it contains. Each
					// branch uses an as cast: if item is not that RDO type, the cast yields null
					// and SaveAs throws into the catch. Journal and activity classes share the
					// journal interface, and any unmatched class is saved as mail.
					if (item.MessageClass.ToUpper().Contains("IPM.Note".ToUpper()))
					{
						((global::Redemption.IRDOMail)(item as global::Redemption.RDOMail)).SaveAs(text, global::Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
					}
					else if (item.MessageClass.ToUpper().Contains("IPM.Post".ToUpper()))
					{
						((global::Redemption.IRDOPostItem)(item as global::Redemption.RDOPostItem)).SaveAs(text, global::Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
					}
					else if (item.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
					{
						((global::Redemption.IRDOContactItem)(item as global::Redemption.RDOContactItem)).SaveAs(text, global::Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
					}
					else if (item.MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
					{
						((global::Redemption.IRDODistListItem)(item as global::Redemption.RDODistListItem)).SaveAs(text, global::Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
					}
					else if (item.MessageClass.ToUpper().Contains("IPM.document".ToUpper()))
					{
						((global::Redemption.IRDODocumentItem)(item as global::Redemption.RDODocumentItem)).SaveAs(text, global::Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
					}
					else if (item.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
					{
						((global::Redemption.IRDOAppointmentItem)(item as global::Redemption.RDOAppointmentItem)).SaveAs(text, global::Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
					}
					else if (item.MessageClass.ToUpper().Contains("IPM.Meeting".ToUpper()))
					{
						((global::Redemption.IRDOMeetingItem)(item as global::Redemption.RDOMeetingItem)).SaveAs(text, global::Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
					}
					else if (item.MessageClass.ToUpper().Contains("IPM.Stickynote".ToUpper()))
					{
						((global::Redemption.IRDONoteItem)(item as global::Redemption.RDONoteItem)).SaveAs(text, global::Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
					}
					else if (item.MessageClass.ToUpper().Contains("IPM.TaskRequest".ToUpper()))
					{
						((global::Redemption.IRDOTaskRequestItem)(item as global::Redemption.RDOTaskRequestItem)).SaveAs(text, global::Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
					}
					else if (item.MessageClass.ToUpper().Contains("IPM.Task".ToUpper()))
					{
						((global::Redemption.IRDOTaskItem)(item as global::Redemption.RDOTaskItem)).SaveAs(text, global::Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
					}
					else if (item.MessageClass.ToUpper().Contains("IPM.report".ToUpper()))
					{
						((global::Redemption.IRDOReportItem)(item as global::Redemption.RDOReportItem)).SaveAs(text, global::Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
					}
					else if (item.MessageClass.ToUpper().Contains("IPM.journal".ToUpper()))
					{
						((global::Redemption.IRDOJournalItem)(item as global::Redemption.RDOJournalItem)).SaveAs(text, global::Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
					}
					else if (item.MessageClass.ToUpper().Contains("IPM.activity".ToUpper()))
					{
						((global::Redemption.IRDOJournalItem)(item as global::Redemption.RDOJournalItem)).SaveAs(text, global::Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
					}
					else
					{
						((global::Redemption.IRDOMail)(item as global::Redemption.RDOMail)).SaveAs(text, global::Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
					}
					// The temp rendering is converted only when myFile does not exist yet, so an
					// existing file at that path is left unchanged.
					if (!global::System.IO.File.Exists(myFile))
					{
						new global::Aspose.Words.Document(text).Save(myFile, global::Aspose.Words.SaveFormat.Doc);
					}
				}
			}
			catch (global::System.Exception ex)
			{
				// The full log entry holds a timestamp, the message and the stack trace, followed
				// by a separator, and the method then returns normally.
				this.WriteLog(global::System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
				// A shorter entry without the stack trace goes to the outer log only when
				// m_BoolLogReport is set.
				if (m_BoolLogReport)
				{
					this.WriteLogOuter(global::System.DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
				}
			}
		}
	}
}
