/*
 * Walks mail folders to gather email addresses and saves message attachments to disk, as part of
 * the migration form. RecursePSTAdd reads each PST folder's items through m_PS, sends every
 * address it finds to add_address_to_list under a category tag, and can write one output file per
 * folder before it recurses into subfolders. FunToSaveAttachmentUnique picks a free,
 * length-limited file name and saves an attachment of one of three object kinds. The two
 * ExtractRecursiveOutlook methods build a folder path from a tree node and then hand off to the
 * Outlook recursion. The methods share the EA* lists, the progress controls and the m_bool flag,
 * and they update the controls through Invoke.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Security.AccessControl;
using System.Threading.Tasks;
using System.Windows.Forms;
using Aspose.Cells;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using Aspose.Words;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Win32;
using Redemption;

namespace BelsaNor
{
	public partial class MigrationLevel : Form
	{
		/// <summary>
		/// Handles one PST folder and then calls itself for each subfolder. strfull is the full
		/// output path for this folder, and each child gets it extended by the child's display name
		/// with colons removed.
		/// </summary>
		public void RecursePSTAdd(FolderInfo fI, string strfull)
		{
			// Splitting on backslash and rebuilding below trims each segment. For example,
			// "C:\out\ Inbox " becomes "C:\out\Inbox".
			string[] folderNames = strfull.Split(new char[1] { '\\' });
			string path = "";
			try
			{
				// In per-folder mode the shared address lists are emptied first, so the file
				// written at the end of this call holds only this folder's addresses.
				if (ExtractEmailAddresses.m_BoolFilePerFolder)
				{
					EABCC.Clear();
					EACalendar.Clear();
					EACC.Clear();
					EATask.Clear();
					EAContact.Clear();
					EATo.Clear();
					EAFrom.Clear();
					EAMH.Clear();
					EAMB.Clear();
					EAJournal.Clear();
					emailAddressesCounter.Clear();
				}
				foreach (string folderName in folderNames)
				{
					// An empty segment resets path to a single backslash. That is why a leading
					// "\\server\share" splits into "", "", "server", "share" and rebuilds as
					// "\\server\share", but an empty segment in the middle drops everything before
					// it.
					path = ((folderName == "") ? "\\" : ((!(path == "")) ? (path + "\\" + folderName.Trim()) : folderName.Trim()));
				}
				// Invoke runs the delegate on the label's UI thread and waits for it to finish, so
				// the captured path is read before it changes on the next line.
				labelMigratingFolder.Invoke((MethodInvoker)delegate
				{
					labelMigratingFolder.Text = path.Replace(MainFormCustom.m_MainPath + "\\", "");
				});
				labelMigratingFolder.Invoke((MethodInvoker)delegate
				{
					toolTip1.SetToolTip(labelMigratingFolder, path.Replace(MainFormCustom.m_MainPath + "\\", ""));
				});
				// The label shows the path before funToMakeDirAcceptable runs, while everything
				// after this point, including subfolder paths, uses the adjusted value.
				path = funToMakeDirAcceptable(path);
				progressBar1.Invoke((MethodInvoker)delegate
				{
					progressBar1.Value = 0;
				});
				// Maximum is set to 0 for now and to iTotal once the item list is known.
				iProcessing = 0;
				progressBar1.Invoke((MethodInvoker)delegate
				{
					progressBar1.Maximum = 0;
				});
				MessageInfoCollection collection = null;
				if (fI.ContentCount > 0)
				{
					// When the free or expired flag is set and the folder has more than 25 items,
					// only the first 25 are read. Otherwise all of them are read. With
					// ContentCount 0, collection stays null and iTotal becomes 0.
					collection = ((fI.ContentCount > 25) ? ((CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion) ? fI.GetContents(0, 25) : fI.GetContents()) : fI.GetContents());
				}
				int iTotal = 0;
				iTotal = ((collection != null && collection.Count != 0) ? collection.Count : 0);
				string targetPath = "";
				string savePath = "";
				targetPath = path;
				// The output directory is made only in per-folder mode. If creation fails with the
				// "Illegal characters in path." message, savePath stays empty.
				if (ExtractEmailAddresses.m_BoolFilePerFolder)
				{
					// With m_BoolEmptyFolder set, a directory is made only for folders that have
					// items. A folder with no items keeps savePath equal to targetPath without
					// creating anything.
					if (ExtractEmailAddresses.m_BoolEmptyFolder)
					{
						if (iTotal > 0 && !Directory.Exists(targetPath))
						{
							try
							{
								// The cleanup loops until no ".\" remains, because one Replace
								// pass can leave a new ".\", as in "a..\b". Trailing dots are
								// trimmed and every invalid path character becomes an underscore
								// before CreateDirectory runs.
								while (targetPath.Contains(".\\"))
								{
									targetPath = targetPath.Replace(".\\", "\\");
								}
								targetPath = targetPath.TrimEnd('.');
								char[] invalidPathChars = Path.GetInvalidPathChars();
								foreach (char c in invalidPathChars)
								{
									if (targetPath.Contains(c))
									{
										targetPath = targetPath.Replace(c, '_');
									}
								}
								Directory.CreateDirectory(targetPath);
								savePath = targetPath;
							}
							catch (Exception ex)
							{
								WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
								// The second attempt retries with the "\\?\" long-path prefix,
								// adding it only if it is missing. If that also throws, the third
								// attempt strips the prefix and builds the path with
								// funToLongPathPrefix.
								if (!ex.Message.Equals("Illegal characters in path."))
								{
									try
									{
										string longPath = "";
										string prefix = "\\\\?\\";
										if (targetPath.Contains(prefix))
										{
											longPath = targetPath;
										}
										else
										{
											longPath = prefix + targetPath;
										}
										char[] invalidPathChars = Path.GetInvalidPathChars();
										foreach (char c2 in invalidPathChars)
										{
											if (longPath.Contains(c2))
											{
												longPath = longPath.Replace(c2, '_');
											}
										}
										Directory.CreateDirectory(longPath);
										savePath = longPath;
									}
									catch (Exception ex3)
									{
										// An exception from this third CreateDirectory is not
										// caught here. It reaches the outer catch, which logs it
										// and returns before any items or subfolders are
										// processed.
										WriteLog(DateTime.Now.ToString() + "___" + ex3.Message + "\n" + ex3.StackTrace + "\n______________________________________\n\n\n");
										string uncPath = "";
										if (targetPath.Contains("\\\\?\\"))
										{
											targetPath = targetPath.Replace("\\\\?\\", "");
											uncPath = funToLongPathPrefix(targetPath);
										}
										else
										{
											uncPath = funToLongPathPrefix(targetPath);
										}
										char[] invalidPathChars = Path.GetInvalidPathChars();
										foreach (char c3 in invalidPathChars)
										{
											if (uncPath.Contains(c3))
											{
												uncPath = uncPath.Replace(c3, '_');
											}
										}
										Directory.CreateDirectory(uncPath);
										savePath = uncPath;
									}
								}
							}
						}
						else
						{
							savePath = targetPath;
						}
					}
					else if (!Directory.Exists(targetPath))
					{
						try
						{
							while (targetPath.Contains(".\\"))
							{
								targetPath = targetPath.Replace(".\\", "\\");
							}
							targetPath = targetPath.TrimEnd('.');
							char[] invalidPathChars = Path.GetInvalidPathChars();
							foreach (char c in invalidPathChars)
							{
								if (targetPath.Contains(c))
								{
									targetPath = targetPath.Replace(c, '_');
								}
							}
							Directory.CreateDirectory(targetPath);
							savePath = targetPath;
						}
						catch (Exception ex2)
						{
							WriteLog(DateTime.Now.ToString() + "___" + ex2.Message + "\n" + ex2.StackTrace + "\n______________________________________\n\n\n");
							if (!ex2.Message.Equals("Illegal characters in path."))
							{
								try
								{
									string longPath = "";
									string prefix = "\\\\?\\";
									if (targetPath.Contains(prefix))
									{
										longPath = targetPath;
									}
									else
									{
										longPath = prefix + targetPath;
									}
									char[] invalidPathChars = Path.GetInvalidPathChars();
									foreach (char c4 in invalidPathChars)
									{
										if (longPath.Contains(c4))
										{
											longPath = longPath.Replace(c4, '_');
										}
									}
									Directory.CreateDirectory(longPath);
									savePath = longPath;
								}
								catch (Exception ex4)
								{
									WriteLog(DateTime.Now.ToString() + "___" + ex4.Message + "\n" + ex4.StackTrace + "\n______________________________________\n\n\n");
									string uncPath = "";
									if (targetPath.Contains("\\\\?\\"))
									{
										targetPath = targetPath.Replace("\\\\?\\", "");
										uncPath = funToLongPathPrefix(targetPath);
									}
									else
									{
										uncPath = funToLongPathPrefix(targetPath);
									}
									char[] invalidPathChars = Path.GetInvalidPathChars();
									foreach (char c5 in invalidPathChars)
									{
										if (uncPath.Contains(c5))
										{
											uncPath = uncPath.Replace(c5, '_');
										}
									}
									Directory.CreateDirectory(uncPath);
									savePath = uncPath;
								}
							}
						}
					}
					else
					{
						savePath = targetPath;
					}
				}
				progressBar1.Invoke((MethodInvoker)delegate
				{
					progressBar1.Maximum = iTotal;
				});
				// Items are walked in batches of 1000. For iTotal 2500: fullBatches 2, remainder
				// 500, batchCount 3, and the last batch runs from 2000 to 2500. For iTotal 1000:
				// one batch from 0 to 1000. For iTotal below 1000: one batch from 0 to iTotal.
				int fullBatches = iTotal / 1000;
				int remainder = iTotal % 1000;
				int batchIndex = 0;
				int batchCount = 0;
				batchCount = ((fullBatches != 0) ? ((remainder != 0) ? (fullBatches + 1) : fullBatches) : 1);
				// batchCount is 1 even when iTotal is 0, so this check keeps the loop off a null
				// collection.
				if (iTotal > 0)
				{
					while (batchCount > batchIndex)
					{
						// m_bool is checked before each batch and before each item, so setting it
						// stops the walk at the next check. Subfolder recursion below checks it
						// too.
						if (m_bool)
						{
							break;
						}
						int start = 0;
						int end = 0;
						if (batchCount - 1 == batchIndex)
						{
							if (remainder != 0)
							{
								start = batchIndex * 1000;
								end = start + remainder;
							}
							else
							{
								start = batchIndex * 1000;
								end = start + 1000;
							}
						}
						else
						{
							start = batchIndex * 1000;
							end = start + 1000;
						}
						for (int i = start; i < end; i++)
						{
							if (m_bool)
							{
								break;
							}
							// The lambda captures the loop variable i. Because Invoke is
							// synchronous, the bar and label show the current index. The text
							// counts from 0, so the last item shows iTotal - 1.
							progressBar1.Invoke((MethodInvoker)delegate
							{
								progressBar1.Value = i;
							});
							label1.Invoke((MethodInvoker)delegate
							{
								label1.Text = "Extracting item No.- " + i + " of " + iTotal;
							});
							// The per-item try means a failure on one item is logged and the loop
							// moves on to the next item.
							try
							{
							MessageInfo messageInfo = collection[i];
							string messageClass = messageInfo.MessageClass;
							// Message classes are matched exactly and with case sensitivity. Any
							// class not listed, such as a suffixed "IPM.Contact.X", falls through
							// to the final else and is treated as a mail message.
							if (messageClass.Equals("IPM.Note") || messageClass.Equals("IPM.NOTE") || messageClass.Equals("IPM.Post"))
							{
								MapiMessage mapimessage = m_PS.ExtractMessage(messageInfo);
								GetEmailFromMapimessage(mapimessage);
							}
							else if (messageClass.Equals("IPM.Contact"))
							{
								// Contacts, lists, tasks, calendar items and journal entries are
								// extracted only when their category flag is set. Otherwise they
								// are skipped without being read.
								if (m_BoolContact)
								{
									MapiContact mapiContact = (MapiContact)m_PS.ExtractMessage(messageInfo).ToMapiMessageItem();
									// Each of the three contact addresses has its own try, so an
									// exception on Email1 does not stop Email2 or Email3 from
									// being added.
									try
									{
										string email = mapiContact.ElectronicAddresses.Email1.EmailAddress;
										if (email != null)
										{
											add_address_to_list(email, "Contact");
										}
									}
									catch (Exception ex5)
									{
										WriteLog(DateTime.Now.ToString() + "___" + ex5.Message + "\n" + ex5.StackTrace + "\n______________________________________\n\n\n");
									}
									try
									{
										string email = mapiContact.ElectronicAddresses.Email2.EmailAddress;
										if (email != null)
										{
											add_address_to_list(email, "Contact");
										}
									}
									catch (Exception ex6)
									{
										WriteLog(DateTime.Now.ToString() + "___" + ex6.Message + "\n" + ex6.StackTrace + "\n______________________________________\n\n\n");
									}
									try
									{
										string email = mapiContact.ElectronicAddresses.Email3.EmailAddress;
										if (email != null)
										{
											add_address_to_list(email, "Contact");
										}
									}
									catch (Exception ex7)
									{
										WriteLog(DateTime.Now.ToString() + "___" + ex7.Message + "\n" + ex7.StackTrace + "\n______________________________________\n\n\n");
									}
								}
							}
							else if (messageClass.Equals("IPM.DistList"))
							{
								if (m_BoolContact)
								{
									MapiDistributionList mapiDistributionList = (MapiDistributionList)m_PS.ExtractMessage(messageInfo).ToMapiMessageItem();
									try
									{
										// The continue jumps to the next item in the for loop. An
										// empty member list adds nothing.
										if (mapiDistributionList.Members.Count <= 0)
										{
											continue;
										}
										foreach (MapiDistributionListMember member in mapiDistributionList.Members)
										{
											if (member.EmailAddress != null)
											{
												add_address_to_list(member.EmailAddress, "Contact");
											}
										}
									}
									catch (Exception ex8)
									{
										WriteLog(DateTime.Now.ToString() + "___" + ex8.Message + "\n" + ex8.StackTrace + "\n______________________________________\n\n\n");
									}
								}
							}
							else if (messageClass.Equals("IPM.Task"))
							{
								if (m_BoolTask)
								{
									MapiTask mapiTask = (MapiTask)m_PS.ExtractMessage(messageInfo).ToMapiMessageItem();
									try
									{
										// Task attendees and task recipients are read in separate
										// trys, and both are tagged "Task". The same address can
										// therefore be passed to add_address_to_list twice.
										foreach (MapiRecipient attendee in mapiTask.Users.Attendees)
										{
											if (attendee.EmailAddress != null)
											{
												add_address_to_list(attendee.EmailAddress, "Task");
											}
										}
									}
									catch (Exception ex9)
									{
										WriteLog(DateTime.Now.ToString() + "___" + ex9.Message + "\n" + ex9.StackTrace + "\n______________________________________\n\n\n");
									}
									try
									{
										foreach (MapiRecipient recipient in mapiTask.Recipients)
										{
											if (recipient.EmailAddress != null)
											{
												add_address_to_list(recipient.EmailAddress, "Task");
											}
										}
									}
									catch (Exception ex10)
									{
										WriteLog(DateTime.Now.ToString() + "___" + ex10.Message + "\n" + ex10.StackTrace + "\n______________________________________\n\n\n");
									}
								}
							}
							else if (messageClass.Equals("IPM.Appointment"))
							{
								if (m_BoolCalendar)
								{
									MapiCalendar mapiCalendar = (MapiCalendar)m_PS.ExtractMessage(messageInfo).ToMapiMessageItem();
									// For an appointment, the organizer, the recipients and the
									// attendee list each feed the "Calendar" tag independently.
									try
									{
										string organizerEmailAddress = mapiCalendar.Organizer.EmailAddress;
										if (organizerEmailAddress != null)
										{
											add_address_to_list(organizerEmailAddress, "Calendar");
										}
									}
									catch (Exception ex11)
									{
										WriteLog(DateTime.Now.ToString() + "___" + ex11.Message + "\n" + ex11.StackTrace + "\n______________________________________\n\n\n");
									}
									try
									{
										foreach (MapiRecipient recipient2 in mapiCalendar.Recipients)
										{
											if (recipient2.EmailAddress != null)
											{
												add_address_to_list(recipient2.EmailAddress, "Calendar");
											}
										}
									}
									catch (Exception ex12)
									{
										WriteLog(DateTime.Now.ToString() + "___" + ex12.Message + "\n" + ex12.StackTrace + "\n______________________________________\n\n\n");
									}
									try
									{
										foreach (MapiRecipient appointmentRecipient in mapiCalendar.Attendees.AppointmentRecipients)
										{
											if (appointmentRecipient.EmailAddress != null)
											{
												add_address_to_list(appointmentRecipient.EmailAddress, "Calendar");
											}
										}
									}
									catch (Exception ex13)
									{
										WriteLog(DateTime.Now.ToString() + "___" + ex13.Message + "\n" + ex13.StackTrace + "\n______________________________________\n\n\n");
									}
								}
							}
							else if (messageClass.Equals("IPM.Activity"))
							{
								// Unlike the other branches, this one uses continue to skip the
								// item when the journal flag is off.
								if (!m_BoolJournal)
								{
									continue;
								}
								MapiJournal mapiJournal = (MapiJournal)m_PS.ExtractMessage(messageInfo).ToMapiMessageItem();
								try
								{
									if (mapiJournal.Recipients.Count <= 0)
									{
										continue;
									}
									foreach (MapiRecipient recipient3 in mapiJournal.Recipients)
									{
										// Only recipients of type MAPI_BCC are added from a
										// journal entry. All other recipient types are ignored.
										if (recipient3.RecipientType.Equals(MapiRecipientType.MAPI_BCC))
										{
											string emailAddress = recipient3.EmailAddress;
											if (emailAddress != null)
											{
												add_address_to_list(emailAddress, "Journal");
											}
										}
									}
								}
								catch (Exception ex14)
								{
									WriteLog(DateTime.Now.ToString() + "___" + ex14.Message + "\n" + ex14.StackTrace + "\n______________________________________\n\n\n");
								}
							}
							else
							{
								MapiMessage mapimessage = m_PS.ExtractMessage(messageInfo);
								GetEmailFromMapimessage(mapimessage);
							}
							}
							catch (Exception exItem)
							{
								WriteLog(DateTime.Now.ToString() + "___" + exItem.Message + "\n" + exItem.StackTrace + "\n______________________________________\n\n\n");
							}
						}
						batchIndex++;
					}
					// The per-folder file is written only when the folder had items. m_SaveFormat
					// "outlook" selects the CSV writer, and any other value uses
					// save_email_addresses with the savePath chosen above.
					if (ExtractEmailAddresses.m_BoolFilePerFolder)
					{
						switch (m_SaveFormat)
						{
						case "outlook":
							save_email_addressescsv(savePath);
							break;
						default:
							save_email_addresses(savePath);
							break;
						}
					}
				}
			}
			catch (Exception ex15)
			{
				WriteLog(DateTime.Now.ToString() + "___" + ex15.Message + "\n" + ex15.StackTrace + "\n______________________________________\n\n\n");
				return;
			}
			if (!fI.HasSubFolders)
			{
				return;
			}
			foreach (FolderInfo item in fI.GetSubFolders())
			{
				if (m_bool)
				{
					break;
				}
				// Child paths are built from path, not from the cleaned targetPath or savePath.
				// Each level's adjustment is therefore applied again inside the recursive call.
				string fI2 = path + "\\" + item.DisplayName.Replace(":", "");
				RecursePSTAdd(item, fI2);
			}
		}

		/// <summary>
		/// Saves an attachment at strPath. type selects the object kind: "Outlook" is a Redemption
		/// RDOAttachment, "MAILMESSAGE" is an Aspose.Email.Attachment, and anything else is a
		/// MapiAttachment. A mismatched object makes the cast throw, which the outer catch logs.
		/// </summary>
		public void FunToSaveAttachmentUnique(string strPath, string type, object attachment)
		{
			try
			{
				strPath = strPath.Replace('\\', Path.DirectorySeparatorChar);
				string directoryName = GetDirectoryName(strPath);
				string fileNameWithoutExtension = GetFileNameWithoutExtension(strPath);
				string fileName = Path.GetFileName(strPath);
				// extension is taken from the original path. It decides below whether the file is
				// saved normally or goes through the extensionless check.
				string extension = GetExtension(strPath);
				int counter = 1;
				// The suffix is built from the original base name each time. If "a.pdf" and
				// "a(1).pdf" both exist, the result is "a(2).pdf" and not "a(1)(1).pdf".
				while (File.Exists(strPath))
				{
					strPath = Path.Combine(directoryName, fileNameWithoutExtension + "(" + counter + ")" + extension);
					counter++;
				}
				// Paths longer than 256 characters without the long-path prefix are reworked in
				// one of three ways, depending on how long the directory part is.
				if (!strPath.Contains("\\\\?\\") && strPath.Length > 256)
				{
					string longDirectoryName = GetDirectoryName(strPath);
					string longFileName = Path.GetFileName(strPath);
					string longExtension = "";
					longExtension = GetExtension(strPath);
					if (longDirectoryName.Length > 256)
					{
						// A path with no colon is treated as a network path: its leading
						// backslashes are dropped and "\\?\UNC\" is added. A path with a colon
						// just gets "\\?\".
						strPath = ((!strPath.Contains(":")) ? ("\\\\?\\UNC\\" + strPath.TrimStart('\\')) : ("\\\\?\\" + strPath));
					}
					else if (longDirectoryName.Length > 230)
					{
						string shortFolder = "";
						// With a directory of 231 to 256 characters, the file keeps its name and
						// is saved into a fixed subfolder of the prefixed directory, which is
						// created on first use.
						shortFolder = ((!longDirectoryName.Contains(":")) ? ("\\\\?\\UNC\\" + longDirectoryName.TrimStart('\\') + "\\FolderToSaveLongLengthAttachmentName") : ("\\\\?\\" + longDirectoryName + "\\FolderToSaveLongLengthAttachmentName"));
						if (!Directory.Exists(shortFolder))
						{
							Directory.CreateDirectory(shortFolder);
							strPath = shortFolder + "\\" + fileName;
						}
						else
						{
							strPath = shortFolder + "\\" + fileName;
						}
					}
					else
					{
						// Here the directory is at most 230 characters and the whole path is over
						// 256, so the file name is longer than 25 characters and the Substring
						// calls cannot run past its end. The result is the first 14 characters
						// plus "(Sorted)" and the extension, or the first 10 characters plus
						// "(Sorted).temp" when there is no extension.
						int maxLength = 0;
						string shortName;
						if (longExtension != null && !longExtension.Equals(""))
						{
							maxLength = 22;
							shortName = longFileName.Substring(0, maxLength - 8) + "(Sorted)" + longExtension;
						}
						else
						{
							shortName = longFileName.Substring(0, 10) + "(Sorted).temp";
						}
						strPath = Path.Combine(longDirectoryName, shortName);
					}
				}
				// A file without an extension is written only when m_boolWithoutExtension is set.
				// Even then it is written only if its bytes match the fixed patterns below, and it
				// is saved with ".png" appended.
				if (extension == null || extension.Equals(""))
				{
					if (!m_boolWithoutExtension)
					{
						return;
					}
					if (type.Equals("Outlook"))
					{
						RDOAttachment rDOAttachment = (RDOAttachment)attachment;
						string assemblyLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
						string assemblyDirectory = GetDirectoryName(assemblyLocation);
						// The Outlook attachment is first written to a fixed temp file next to the
						// executing assembly, so its bytes can be read back. Any earlier copy of
						// that file is deleted first.
						string tempFile = assemblyDirectory + "\\" + MainFormCustom.m_TempDirectory + "\\TempWithoutExt.png";
						if (File.Exists(tempFile))
						{
							File.Delete(tempFile);
						}
						rDOAttachment.SaveAsFile(tempFile);
						string hex = new SoapHexBinary(File.ReadAllBytes(tempFile)).ToString();
						// SoapHexBinary gives two hex characters per byte. The check therefore
						// compares the first eight and last eight bytes, and needs more than 16
						// bytes in total.
						if (hex.Length > 32 && hex.Substring(0, 16).ToUpper().Equals("89504E470D0A1A0A") && hex.Substring(hex.Length - 16).ToUpper().Equals("49454E44AE426082"))
						{
							try
							{
								string filename = strPath + ".png";
								rDOAttachment.SaveAsFile(filename);
							}
							catch (Exception ex)
							{
								WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
							}
						}
					}
					else if (type.Equals("MAILMESSAGE"))
					{
						Aspose.Email.Attachment attachment2 = (Aspose.Email.Attachment)attachment;
						// Aspose and MAPI attachments are saved into memory instead of a temp
						// file, then read back from position 0 for the same byte check.
						MemoryStream memoryStream = new MemoryStream();
						attachment2.Save(memoryStream);
						memoryStream.Position = 0;
						byte[] attachmentBytes;
						using (BinaryReader binaryReader = new BinaryReader(memoryStream))
						{
							attachmentBytes = binaryReader.ReadBytes((int)memoryStream.Length);
						}
						string hex2 = new SoapHexBinary(attachmentBytes).ToString();
						if (hex2.Length > 32 && hex2.Substring(0, 16).ToUpper().Equals("89504E470D0A1A0A") && hex2.Substring(hex2.Length - 16).ToUpper().Equals("49454E44AE426082"))
						{
							try
							{
								string filename2 = strPath + ".png";
								attachment2.Save(filename2);
							}
							catch (Exception ex7)
							{
								WriteLog(DateTime.Now.ToString() + "___" + ex7.Message + "\n" + ex7.StackTrace + "\n______________________________________\n\n\n");
							}
						}
					}
					else
					{
						MapiAttachment mapiAttachment = (MapiAttachment)attachment;
						MemoryStream memoryStream2 = new MemoryStream();
						mapiAttachment.Save(memoryStream2);
						memoryStream2.Position = 0;
						byte[] attachmentBytes2;
						using (BinaryReader binaryReader2 = new BinaryReader(memoryStream2))
						{
							attachmentBytes2 = binaryReader2.ReadBytes((int)memoryStream2.Length);
						}
						string hex3 = new SoapHexBinary(attachmentBytes2).ToString();
						if (hex3.Length > 32 && hex3.Substring(0, 16).ToUpper().Equals("89504E470D0A1A0A") && hex3.Substring(hex3.Length - 16).ToUpper().Equals("49454E44AE426082"))
						{
							try
							{
								string filename3 = strPath + ".png";
								mapiAttachment.Save(filename3);
							}
							catch (Exception ex9)
							{
								WriteLog(DateTime.Now.ToString() + "___" + ex9.Message + "\n" + ex9.StackTrace + "\n______________________________________\n\n\n");
							}
						}
					}
				}
				else if (type.Equals("Outlook"))
				{
					RDOAttachment rDOAttachment2 = (RDOAttachment)attachment;
					// Outlook attachments of the embedded-item type are not written by this
					// method.
					if (rDOAttachment2.Type != rdoAttachmentType.olEmbeddedItem)
					{
						try
						{
							rDOAttachment2.SaveAsFile(GetWin32LongPath(strPath));
						}
						catch (Exception ex11)
						{
							// Only the "Cannot save the attachment." failure triggers the
							// fallback. The file is then saved under
							// m_MainPath\Unsaved_Attachments with "(UnSaved)" before the
							// extension, and the folder is created if missing. Other failures are
							// only logged.
							if (ex11.Message.Equals("Cannot save the attachment."))
							{
								try
								{
									GetDirectoryName(strPath);
									string fileNameWithoutExtension2 = GetFileNameWithoutExtension(strPath);
									string extension2 = GetExtension(strPath);
									if (Directory.Exists(MainFormCustom.m_MainPath + "\\Unsaved_Attachments"))
									{
										rDOAttachment2.SaveAsFile(MainFormCustom.m_MainPath + "\\Unsaved_Attachments\\" + fileNameWithoutExtension2 + "(UnSaved)" + extension2);
									}
									else
									{
										Directory.CreateDirectory(MainFormCustom.m_MainPath + "\\Unsaved_Attachments");
										rDOAttachment2.SaveAsFile(MainFormCustom.m_MainPath + "\\Unsaved_Attachments\\" + fileNameWithoutExtension2 + "(UnSaved)" + extension2);
									}
								}
								catch (Exception ex12)
								{
									WriteLog(DateTime.Now.ToString() + "___" + ex12.Message + "\n" + ex12.StackTrace + "\n______________________________________\n\n\n");
								}
							}
							else
							{
								WriteLog(DateTime.Now.ToString() + "___" + ex11.Message + "\n" + ex11.StackTrace + "\n______________________________________\n\n\n");
							}
						}
					}
				}
				else if (type.Equals("MAILMESSAGE"))
				{
					((Aspose.Email.Attachment)attachment).Save(GetWin32LongPath(strPath));
				}
				else
				{
					MapiAttachment mapiAttachment2 = (MapiAttachment)attachment;
					try
					{
						mapiAttachment2.Save(GetWin32LongPath(strPath));
					}
					catch (Exception ex13)
					{
						WriteLog(DateTime.Now.ToString() + "___" + ex13.Message + "\n" + ex13.StackTrace + "\n______________________________________\n\n\n");
					}
				}
			}
			catch (Exception ex14)
			{
				WriteLog(DateTime.Now.ToString() + "___" + ex14.Message + "\n" + ex14.StackTrace + "\n______________________________________\n\n\n");
			}
		}

		/// <summary>
		/// Builds the output folder path from m_MainPath and the tree node's full path with colons
		/// removed, using the same segment rebuild as RecursePSTAdd. It then runs RecurseOutlook
		/// for the folder id and store id.
		/// </summary>
		public void ExtractRecursiveOutlook(TreeNode tr, string id, string strStoreID)
		{
			try
			{
				string[] pathParts = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split(new char[1] { '\\' });
				string folderPath = "";
				foreach (string part in pathParts)
				{
					folderPath = ((part == "") ? "\\" : ((!(folderPath == "")) ? (folderPath + "\\" + part.Trim()) : part.Trim()));
				}
				folderPath = funToMakeDirAcceptable(folderPath);
				RecurseOutlook(id, folderPath, strStoreID);
				// The shared m_NS session is logged off once, after the whole recursion returns.
				// If RecurseOutlook throws, the catch below logs the error and the logoff is
				// skipped.
				if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn)
				{
					MainFormCustom.m_NS.Logoff();
				}
			}
			catch (Exception ex)
			{
				WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
			}
		}

		/// <summary>
		/// Same path building and logoff as ExtractRecursiveOutlook, but it hands off to
		/// RecurseOutlookAdd instead.
		/// </summary>
		public void ExtractRecursiveOutlookAdd(TreeNode tr, string id, string strStoreID)
		{
			try
			{
				string[] pathParts = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split(new char[1] { '\\' });
				string folderPath = "";
				foreach (string part in pathParts)
				{
					folderPath = ((part == "") ? "\\" : ((!(folderPath == "")) ? (folderPath + "\\" + part.Trim()) : part.Trim()));
				}
				folderPath = funToMakeDirAcceptable(folderPath);
				RecurseOutlookAdd(id, folderPath, strStoreID);
				if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn)
				{
					MainFormCustom.m_NS.Logoff();
				}
			}
			catch (Exception ex)
			{
				WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
			}
		}
	}
}
