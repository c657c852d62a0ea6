/*
 * Exports the rows selected in the main grid from the source currently in view into the chosen
 * output. It is written to run on a worker thread and touches controls only through Invoke. The
 * view type decides how each row's Tag becomes a MapiMessage: an entry ID in an OST/PST, a parsed
 * MailMessage from an MBOX file, an Outlook entry ID through Redemption, or a file path for MBOX
 * folders and EML, EMLX and MSG files. m_Choosed picks the target: one new PST, one MBOX file, or
 * one file per message through the funToExportIn* methods. Licence flags cap free or expired runs
 * at 25 rows and record licensed usage in the registry.
 */
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Storage.Pst;
using Microsoft.Win32;
using Redemption;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace BelsaNor
{
	public partial class Export_Operation_Selected : Form
	{
		/// <summary>
		/// Takes no parameters. It reads all its inputs from shared state: the MainFormCustom
		/// statics, the CForLaunchUp licence flags and this form's option fields, so all of them
		/// must be set before it starts. Per-row errors are logged and skipped. An error outside
		/// the row handlers ends the run with an error message on label1.
		/// </summary>
		public void ExportItem()
		{
			try
			{
				// A licensed copy records usage once per source. The view root ID is added to
				// m_UsedFiles only when it is not already there, so exporting again from the same
				// root writes nothing. Free and expired runs skip this step and are limited by the
				// 25-row cap instead. Only the Outlook, OST/PST and MBOX File views are tracked by
				// ID; file-based views are tracked by size after their loops.
				if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && (MainFormCustom.m_ViewType.Equals("Outlook") || MainFormCustom.m_ViewType.Equals("OST/PST") || MainFormCustom.m_ViewType.Equals("MBOX File")) && !CForLaunchUp.m_UsedFiles.Contains(MainFormCustom.m_ViewRootID))
				{
					RegistryKey localMachine = Registry.LocalMachine;
					RegistryKey registryKey;
					RegistryKey registryKey2;
					// The machine-wide key is tried first and, if it cannot be opened, its 32-bit
					// view under WOW6432Node. Both keys are opened writable because SetValue
					// follows.
					if ((registryKey = localMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true)) == null)
					{
						registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
					}
					// The user-level key receives the same value, so the list is kept under both
					// HKLM and HKCU.
					registryKey2 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
					// The root is added before the list is serialised, so the value written below
					// already includes it.
					CForLaunchUp.m_UsedFiles.Add(MainFormCustom.m_ViewRootID);
					string text = "";
					// Each ID is encrypted on its own and joined with underscores, and then the
					// whole string is encrypted again. Example: IDs A and B give Enc(Enc(A) + "_"
					// + Enc(B)). The empty-string test only decides whether a separator is needed,
					// so the first entry gets none.
					foreach (string usedFile in CForLaunchUp.m_UsedFiles)
					{
						string text2 = usedFile;
						text2 = AesOperation.Encrypt(text2, funToIV(), funToAESKEY());
						text = ((!(text == "")) ? (text + "_" + text2) : text2);
					}
					text = AesOperation.Encrypt(text, funToIV(), funToAESKEY());
					// The same encrypted string is stored as v11 under both keys, replacing
					// whatever list was there before.
					registryKey.SetValue("v11", text);
					registryKey2.SetValue("v11", text);
				}
				// Invoke runs the delegate on the control's thread and waits for it, which lets
				// this method run on a worker thread while still updating the form.
				labelMigratingFolder.Invoke((Action)delegate
				{
					labelMigratingFolder.Text = "Exporting items from selected items.";
				});
				labelMigratingFolder.Invoke((Action)delegate
				{
					ToolTip toolTip = toolTip1;
					Label obj = labelMigratingFolder;
					toolTip.SetToolTip(obj, "Exporting items from selected items.");
				});
				// The bar is reset to run from 0 up to the number of selected rows. The loops
				// below set Value to the 1-based row counter, so the last row reaches Maximum
				// exactly; with 40 rows, row 40 sets Value 40 of 40.
				progressBar1.Invoke((Action)delegate
				{
					progressBar1.Minimum = 0;
				});
				progressBar1.Invoke((Action)delegate
				{
					progressBar1.Value = 0;
				});
				iProcessing = 1;
				progressBar1.Invoke((Action)delegate
				{
					progressBar1.Maximum = MainFormCustom.m_DGV_Selected.Count;
				});
				// m_bool is the cancel flag. It is cleared here and tested at the top of each row,
				// so setting it elsewhere stops the run after the current row and selects the
				// aborted message at the end.
				m_bool = false;
				// The view types are distinct strings, so at most one source branch below runs.
				// The Outlook test starts a new if chain, but it cannot hold together with OST/PST
				// or MBOX File.
				if (MainFormCustom.m_ViewType == "OST/PST")
				{
					// Declared outside the try, so both the normal path and the catch can dispose
					// the opened source storage.
					PersonalStorage personalStorage = null;
					try
					{
						// The output folder is created if it is missing. Directory.CreateDirectory
						// also creates any missing parent folders.
						if (!Directory.Exists(MainFormCustom.m_MainPath))
						{
							Directory.CreateDirectory(MainFormCustom.m_MainPath);
						}
						// fileName is the attachments folder path passed to FunToSaveAttachment.
						// The folder itself is created only when attachments are to be saved.
						string fileName = MainFormCustom.m_MainPath + "\\Attachments";
						if (m_BoolSaveAttachment && !Directory.Exists(MainFormCustom.m_MainPath + "\\Attachments"))
						{
							Directory.CreateDirectory(MainFormCustom.m_MainPath + "\\Attachments");
						}
						// num is the 1-based row counter shared by the progress bar, the status
						// text and the free-version cap.
						int num = 1;
						// The source file is opened once and reused for every row; each row's Tag
						// is an entry ID that ExtractMessage resolves within it.
						personalStorage = PersonalStorage.FromFile(MainFormCustom.m_ViewFile);
						if (MainFormCustom.m_Choosed == "PST")
						{
							// The new PST is named after the selected tree node and placed in the
							// output folder; funToMakeDirAcceptable adjusts the full path before
							// its length is checked.
							string text3 = funToMakeDirAcceptable(MainFormCustom.m_MainPath + "\\" + MainFormCustom.m_ViewNode.Text + ".pst");
							// Above 260 characters the path gets the extended-length prefix. A
							// 270-character path therefore becomes 274 characters beginning with
							// \\?\, while a shorter path is used as is.
							if (text3.Length > 260 && !text3.Contains("\\\\?\\"))
							{
								text3 = "\\\\?\\" + text3;
							}
							// m_LastCreatedPST keeps the path of the PST created by this run.
							// m_PSDes holds the open output storage until it is disposed after the
							// loop.
							m_LastCreatedPST = text3;
							// FileFormatVersion.Unicode creates a Unicode PST. The store's display
							// name is set to the node text so the new file shows that name.
							m_PSDes = PersonalStorage.Create(m_LastCreatedPST, FileFormatVersion.Unicode);
							m_PSDes.Store.ChangeDisplayName(MainFormCustom.m_ViewNode.Text);
							FolderInfo rootFolder = m_PSDes.RootFolder;
							// The source folder is looked up only to copy its container class. If
							// it is not found, pstFolder stays null, so no subfolder is made and
							// no rows are exported, although the new PST file still exists.
							personalStorage.TryToGetFolderById(MainFormCustom.m_ViewFolder, out FolderInfo pstFolder);
							if (pstFolder != null)
							{
								// One subfolder named after the node is added under the root. Its
								// container class is copied from the source, so the folder keeps
								// the same kind, such as mail or contacts.
								FolderInfo folderInfo = rootFolder.AddSubFolder(MainFormCustom.m_ViewNode.Text, true);
								folderInfo.ChangeContainerClass(pstFolder.ContainerClass);
								foreach (DataGridViewRow dGV_Selected in MainFormCustom.m_DGV_Selected)
								{
									// Free and expired runs stop before the 26th row: num starts
									// at 1, so rows 1 to 25 are visited and num 26 breaks the
									// loop. Rows rejected by the date filter, or lost to errors,
									// still count toward the 25.
									if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
									{
										if (num > 25)
										{
											break;
										}
									}
									try
									{
										// Cancellation is checked before any work on the row, so a
										// row that has already started is always finished.
										if (m_bool)
										{
											break;
										}
										// Invoke waits for the UI thread, so the delegate reads
										// num before the increment at the end of the iteration and
										// shows the current row number.
										progressBar1.Invoke((Action)delegate
										{
											progressBar1.Value = num;
										});
										label1.Invoke((Action)delegate
										{
											label1.Text = "Exporting item No.- " + num + " of " + MainFormCustom.m_DGV_Selected.Count;
										});
										// Extraction sits outside the inner try. A row whose entry
										// ID cannot be read is therefore caught by the outer
										// handler, and either way the row is logged and skipped.
										MapiMessage mapiMessage = personalStorage.ExtractMessage((string)dGV_Selected.Tag);
										try
										{
											// The date filter applies only when a From or To bound
											// is switched on; otherwise every visited row is
											// added.
											if (m_BoolFilterFrom || m_BoolFilterTo)
											{
												if (funToFilterDate(mapiMessage, "mapi"))
												{
													folderInfo.AddMessage(mapiMessage);
												}
											}
											else
											{
												folderInfo.AddMessage(mapiMessage);
											}
										}
										catch (Exception ex)
										{
											// The inner handler covers adding the message to the
											// PST folder, so one message that cannot be stored
											// does not end the loop.
											WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
											if (m_BoolLogReport)
											{
												WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
											}
										}
									}
									catch (Exception ex2)
									{
										// The outer handler covers the UI updates and the
										// extraction for this row, and logs in the same two-level
										// way as the inner one.
										WriteLog(DateTime.Now.ToString() + "___" + ex2.Message + "\n" + ex2.StackTrace + "\n______________________________________\n\n\n");
										if (m_BoolLogReport)
										{
											WriteLogOuter(DateTime.Now.ToString() + "___" + ex2.Message + "\n______________________________________\n");
										}
									}
									// The counter advances after both handlers, so progress moves
									// on even for rows that failed or were filtered out.
									num++;
								}
							}
							// Disposing m_PSDes closes the new PST file once all rows have been
							// written.
							if (m_PSDes != null)
							{
								m_PSDes.Dispose();
							}
						}
						else if (MainFormCustom.m_Choosed == "MBOX")
						{
							// MBOX output writes one .mbox file named after the node, built from
							// the same node text and length rule as the PST path above.
							string text4 = funToMakeDirAcceptable(MainFormCustom.m_MainPath + "\\" + MainFormCustom.m_ViewNode.Text + ".mbox");
							if (text4.Length > 260 && !text4.Contains("\\\\?\\"))
							{
								text4 = "\\\\?\\" + text4;
							}
							// The writer stays open for the whole loop and is disposed after it.
							// An exception in this branch outside the row handlers skips that
							// Dispose and goes to the branch catch.
							MboxrdStorageWriter mboxrdStorageWriter = new MboxrdStorageWriter(text4, false);
							foreach (DataGridViewRow dGV_Selected2 in MainFormCustom.m_DGV_Selected)
							{
								if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
								{
									if (num > 25)
									{
										break;
									}
								}
								try
								{
									if (m_bool)
									{
										break;
									}
									progressBar1.Invoke((Action)delegate
									{
										progressBar1.Value = num;
									});
									label1.Invoke((Action)delegate
									{
										label1.Text = "Exporting item No.- " + num + " of " + MainFormCustom.m_DGV_Selected.Count;
									});
									// As in the PST output, the message comes from the source PST
									// by the entry ID in the row's Tag.
									MapiMessage mapiMessage2 = personalStorage.ExtractMessage((string)dGV_Selected2.Tag);
									try
									{
										if (m_BoolFilterFrom || m_BoolFilterTo)
										{
											if (funToFilterDate(mapiMessage2, "mapi"))
											{
												// The MapiMessage is converted back to a MailMessage
												// for MBOX output. KeepOriginalEmailAddresses and
												// PreserveRtfContent carry the original addresses
												// and the RTF body through that conversion.
												MailConversionOptions options = new MailConversionOptions
												{
													KeepOriginalEmailAddresses = true,
													PreserveRtfContent = true
												};
												mboxrdStorageWriter.WriteMessage(mapiMessage2.ToMailMessage(options));
											}
										}
										else
										{
											MailConversionOptions options2 = new MailConversionOptions
											{
												KeepOriginalEmailAddresses = true,
												PreserveRtfContent = true
											};
											mboxrdStorageWriter.WriteMessage(mapiMessage2.ToMailMessage(options2));
										}
									}
									catch (Exception ex3)
									{
										WriteLog(DateTime.Now.ToString() + "___" + ex3.Message + "\n" + ex3.StackTrace + "\n______________________________________\n\n\n");
										if (m_BoolLogReport)
										{
											WriteLogOuter(DateTime.Now.ToString() + "___" + ex3.Message + "\n______________________________________\n");
										}
									}
								}
								catch (Exception ex4)
								{
									WriteLog(DateTime.Now.ToString() + "___" + ex4.Message + "\n" + ex4.StackTrace + "\n______________________________________\n\n\n");
									if (m_BoolLogReport)
									{
										WriteLogOuter(DateTime.Now.ToString() + "___" + ex4.Message + "\n______________________________________\n");
									}
								}
								num++;
							}
							// Disposing the writer closes the .mbox file after the last row.
							mboxrdStorageWriter.Dispose();
						}
						else
						{
							// Per-file output: each message becomes its own file in the output
							// folder, in the single format named by m_Choosed. fileName2 is
							// overwritten for every row.
							string fileName2 = "";
							foreach (DataGridViewRow dGV_Selected3 in MainFormCustom.m_DGV_Selected)
							{
								if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
								{
									if (num > 25)
									{
										break;
									}
								}
								try
								{
									if (m_bool)
									{
										break;
									}
									progressBar1.Invoke((Action)delegate
									{
										progressBar1.Value = num;
									});
									label1.Invoke((Action)delegate
									{
										label1.Text = "Exporting item No.- " + num + " of " + MainFormCustom.m_DGV_Selected.Count;
									});
									// Every source is turned into a MapiMessage first, which is
									// why all the export calls below pass "MSG" as the type.
									MapiMessage mapiMessage3 = personalStorage.ExtractMessage((string)dGV_Selected3.Tag);
									bool flag = true;
									// flag is true when no date bound is set; otherwise
									// funToFilterDate decides. The initial true is overwritten at
									// once.
									flag = ((!m_BoolFilterFrom && !m_BoolFilterTo) || funToFilterDate(mapiMessage3, "mapi"));
									if (flag)
									{
										// The format tests are separate ifs rather than else-ifs,
										// but m_Choosed holds one value, so at most one block runs
										// per row. A value matching none of PDF, DOC, HTML, MHT,
										// EML, MSG or DOCX exports nothing for the row, though the
										// counter still advances.
										if (MainFormCustom.m_Choosed == "PDF")
										{
											// When m_BoolSaveAttachment is set, attachments go to
											// the shared Attachments folder before the message
											// file is written.
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage3, fileName, 1);
											}
											// FunToReturnNameType builds the base file name from
											// the message according to m_FileNamingIndex.
											fileName2 = FunToReturnNameType(mapiMessage3, m_FileNamingIndex, 1);
											// Splitting on the invalid file-name characters and
											// joining the pieces removes those characters.
											// Example: "Re: Budget?" splits at ':' and '?' into
											// "Re", " Budget" and "", which join to "Re Budget"
											// after Trim.
											fileName2 = string.Concat(fileName2.Split(Path.GetInvalidFileNameChars())).Trim();
											// A name that ends up empty, or is exactly "con", is
											// replaced by "Empty". The comparison is
											// case-sensitive, so only a lowercase "con" is
											// replaced.
											if (fileName2 == "con" || fileName2 == "")
											{
												fileName2 = "Empty";
											}
											// FunToReturnAcceptedPath turns the proposed path into
											// the one that is actually written, and its result
											// goes straight to the exporter.
											string fileName3 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName2 + ".pdf");
											// An exception that the exporter lets escape is caught
											// by the row handler below, and the loop continues
											// with the next row.
											funToExportInPDF(mapiMessage3, "MSG", fileName3);
										}
										if (MainFormCustom.m_Choosed == "DOC")
										{
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage3, fileName, 1);
											}
											fileName2 = FunToReturnNameType(mapiMessage3, m_FileNamingIndex, 1);
											fileName2 = string.Concat(fileName2.Split(Path.GetInvalidFileNameChars())).Trim();
											if (fileName2 == "con" || fileName2 == "")
											{
												fileName2 = "Empty";
											}
											// The DOC, HTML, EML and DOCX blocks below repeat the
											// PDF steps and differ only in extension and exporter.
											string fileName4 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName2 + ".doc");
											funToExportInDOC(mapiMessage3, "MSG", fileName4);
										}
										if (MainFormCustom.m_Choosed == "HTML")
										{
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage3, fileName, 1);
											}
											fileName2 = FunToReturnNameType(mapiMessage3, m_FileNamingIndex, 1);
											fileName2 = string.Concat(fileName2.Split(Path.GetInvalidFileNameChars())).Trim();
											if (fileName2 == "con" || fileName2 == "")
											{
												fileName2 = "Empty";
											}
											string fileName5 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName2 + ".html");
											funToExportInHTML(mapiMessage3, "MSG", fileName5);
										}
										if (MainFormCustom.m_Choosed == "MHT")
										{
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage3, fileName, 1);
											}
											fileName2 = FunToReturnNameType(mapiMessage3, m_FileNamingIndex, 1);
											fileName2 = string.Concat(fileName2.Split(Path.GetInvalidFileNameChars())).Trim();
											if (fileName2 == "con" || fileName2 == "")
											{
												fileName2 = "Empty";
											}
											// The MHT block goes through funToExportInMHT, which
											// renders MSG items other than tasks to HTML and then
											// converts them with Aspose.Words.
											string fileName6 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName2 + ".mht");
											funToExportInMHT(mapiMessage3, "MSG", fileName6);
										}
										if (MainFormCustom.m_Choosed == "EML")
										{
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage3, fileName, 1);
											}
											fileName2 = FunToReturnNameType(mapiMessage3, m_FileNamingIndex, 1);
											fileName2 = string.Concat(fileName2.Split(Path.GetInvalidFileNameChars())).Trim();
											if (fileName2 == "con" || fileName2 == "")
											{
												fileName2 = "Empty";
											}
											string fileName7 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName2 + ".eml");
											funToExportInEML(mapiMessage3, "MSG", fileName7);
										}
										if (MainFormCustom.m_Choosed == "MSG")
										{
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage3, fileName, 1);
											}
											fileName2 = FunToReturnNameType(mapiMessage3, m_FileNamingIndex, 1);
											fileName2 = string.Concat(fileName2.Split(Path.GetInvalidFileNameChars())).Trim();
											if (fileName2 == "con" || fileName2 == "")
											{
												fileName2 = "Empty";
											}
											// The MSG block goes through funToExportInMSG, which
											// for type "MSG" saves the MapiMessage again as
											// Unicode MSG.
											string fileName8 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName2 + ".msg");
											funToExportInMSG(mapiMessage3, "MSG", fileName8);
										}
										if (MainFormCustom.m_Choosed == "DOCX")
										{
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage3, fileName, 1);
											}
											fileName2 = FunToReturnNameType(mapiMessage3, m_FileNamingIndex, 1);
											fileName2 = string.Concat(fileName2.Split(Path.GetInvalidFileNameChars())).Trim();
											if (fileName2 == "con" || fileName2 == "")
											{
												fileName2 = "Empty";
											}
											string fileName9 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName2 + ".docx");
											funToExportInDOCX(mapiMessage3, "MSG", fileName9);
										}
									}
								}
								catch (Exception ex5)
								{
									// The row handler for per-file output logs any failure in the
									// row, whether in loading, naming, saving attachments or
									// exporting, and the loop continues.
									WriteLog(DateTime.Now.ToString() + "___" + ex5.Message + "\n" + ex5.StackTrace + "\n______________________________________\n\n\n");
									if (m_BoolLogReport)
									{
										WriteLogOuter(DateTime.Now.ToString() + "___" + ex5.Message + "\n______________________________________\n");
									}
								}
								num++;
							}
						}
						// On normal completion the source PST is disposed; the catch below
						// disposes it too, so the file is released whether the branch succeeds or
						// fails.
						if (personalStorage != null)
						{
							personalStorage.Dispose();
						}
					}
					catch (Exception ex6)
					{
						if (personalStorage != null)
						{
							personalStorage.Dispose();
						}
						// A failure outside the row handlers, such as opening the source or
						// creating the output, ends this branch. The method then carries on to
						// report "Export Completed." unless m_bool was set.
						WriteLog(DateTime.Now.ToString() + "___" + ex6.Message + "\n" + ex6.StackTrace + "\n______________________________________\n\n\n");
						if (m_BoolLogReport)
						{
							WriteLogOuter(DateTime.Now.ToString() + "___" + ex6.Message + "\n______________________________________\n");
						}
					}
				}
				else if (MainFormCustom.m_ViewType == "MBOX File")
				{
					try
					{
						// The MBOX File branch repeats the folder setup of the OST/PST branch, and
						// the rows are taken from the grid rather than from a storage file.
						if (!Directory.Exists(MainFormCustom.m_MainPath))
						{
							Directory.CreateDirectory(MainFormCustom.m_MainPath);
						}
						string fileName10 = MainFormCustom.m_MainPath + "\\Attachments";
						if (m_BoolSaveAttachment && !Directory.Exists(MainFormCustom.m_MainPath + "\\Attachments"))
						{
							Directory.CreateDirectory(MainFormCustom.m_MainPath + "\\Attachments");
						}
						// num2 plays the same role as num in the OST/PST branch.
						int num2 = 1;
						if (MainFormCustom.m_Choosed == "PST")
						{
							// The output PST is named and prefixed exactly as in the OST/PST
							// branch.
							string text5 = funToMakeDirAcceptable(MainFormCustom.m_MainPath + "\\" + MainFormCustom.m_ViewNode.Text + ".pst");
							if (text5.Length > 260 && !text5.Contains("\\\\?\\"))
							{
								text5 = "\\\\?\\" + text5;
							}
							m_LastCreatedPST = text5;
							m_PSDes = PersonalStorage.Create(m_LastCreatedPST, FileFormatVersion.Unicode);
							m_PSDes.Store.ChangeDisplayName(MainFormCustom.m_ViewNode.Text);
							FolderInfo rootFolder2 = m_PSDes.RootFolder;
							// No source folder lookup is done here. The root check alone guards
							// the loop, and no container class is set on the new subfolder.
							if (rootFolder2 != null)
							{
								FolderInfo subFolder = rootFolder2.AddSubFolder(MainFormCustom.m_ViewNode.Text, true);
								foreach (DataGridViewRow dGV_Selected4 in MainFormCustom.m_DGV_Selected)
								{
									if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
									{
										// The same 25-row cap as above; in this branch it also
										// runs before the cancel test.
										if (num2 > 25)
										{
											break;
										}
									}
									try
									{
										if (m_bool)
										{
											break;
										}
										progressBar1.Invoke((Action)delegate
										{
											progressBar1.Value = num2;
										});
										label1.Invoke((Action)delegate
										{
											label1.Text = "Exporting item No.- " + num2 + " of " + MainFormCustom.m_DGV_Selected.Count;
										});
										// For an MBOX file, each row's Tag holds an already parsed
										// MailMessage. It is converted to a MapiMessage so that
										// the same date filter and PST code can be used.
										MapiMessage mapiMessage4 = MapiMessage.FromMailMessage((MailMessage)dGV_Selected4.Tag);
										try
										{
											if (m_BoolFilterFrom || m_BoolFilterTo)
											{
												if (funToFilterDate(mapiMessage4, "mapi"))
												{
													// Filtered rows are added to the subfolder created
													// above; rows rejected by the date filter are
													// skipped silently.
													subFolder.AddMessage(mapiMessage4);
												}
											}
											else
											{
												subFolder.AddMessage(mapiMessage4);
											}
										}
										catch (Exception ex7)
										{
											WriteLog(DateTime.Now.ToString() + "___" + ex7.Message + "\n" + ex7.StackTrace + "\n______________________________________\n\n\n");
											if (m_BoolLogReport)
											{
												WriteLogOuter(DateTime.Now.ToString() + "___" + ex7.Message + "\n______________________________________\n");
											}
										}
									}
									catch (Exception ex8)
									{
										WriteLog(DateTime.Now.ToString() + "___" + ex8.Message + "\n" + ex8.StackTrace + "\n______________________________________\n\n\n");
										if (m_BoolLogReport)
										{
											WriteLogOuter(DateTime.Now.ToString() + "___" + ex8.Message + "\n______________________________________\n");
										}
									}
									num2++;
								}
							}
							if (m_PSDes != null)
							{
								m_PSDes.Dispose();
							}
						}
						else if (MainFormCustom.m_Choosed == "MBOX")
						{
							// The .mbox output path is built and prefixed as in the OST/PST
							// branch.
							string text6 = funToMakeDirAcceptable(MainFormCustom.m_MainPath + "\\" + MainFormCustom.m_ViewNode.Text + ".mbox");
							if (text6.Length > 260 && !text6.Contains("\\\\?\\"))
							{
								text6 = "\\\\?\\" + text6;
							}
							// This writer is opened once and disposed after the loop, as in the
							// OST/PST branch.
							MboxrdStorageWriter mboxrdStorageWriter2 = new MboxrdStorageWriter(text6, false);
							foreach (DataGridViewRow dGV_Selected5 in MainFormCustom.m_DGV_Selected)
							{
								if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
								{
									if (num2 > 25)
									{
										break;
									}
								}
								try
								{
									if (m_bool)
									{
										break;
									}
									progressBar1.Invoke((Action)delegate
									{
										progressBar1.Value = num2;
									});
									label1.Invoke((Action)delegate
									{
										label1.Text = "Exporting item No.- " + num2 + " of " + MainFormCustom.m_DGV_Selected.Count;
									});
									// Here the message makes a round trip from MailMessage to
									// MapiMessage and back to MailMessage, so that funToFilterDate
									// can work on the MapiMessage form.
									MapiMessage message = MapiMessage.FromMailMessage((MailMessage)dGV_Selected5.Tag);
									try
									{
										if (m_BoolFilterFrom || m_BoolFilterTo)
										{
											if (funToFilterDate(message, "mapi"))
											{
												MailConversionOptions options7 = new MailConversionOptions
												{
													KeepOriginalEmailAddresses = true,
													PreserveRtfContent = true
												};
												mboxrdStorageWriter2.WriteMessage(message.ToMailMessage(options7));
											}
										}
										else
										{
											MailConversionOptions options8 = new MailConversionOptions
											{
												KeepOriginalEmailAddresses = true,
												PreserveRtfContent = true
											};
											mboxrdStorageWriter2.WriteMessage(message.ToMailMessage(options8));
										}
									}
									catch (Exception ex9)
									{
										WriteLog(DateTime.Now.ToString() + "___" + ex9.Message + "\n" + ex9.StackTrace + "\n______________________________________\n\n\n");
										if (m_BoolLogReport)
										{
											WriteLogOuter(DateTime.Now.ToString() + "___" + ex9.Message + "\n______________________________________\n");
										}
									}
								}
								catch (Exception ex10)
								{
									WriteLog(DateTime.Now.ToString() + "___" + ex10.Message + "\n" + ex10.StackTrace + "\n______________________________________\n\n\n");
									if (m_BoolLogReport)
									{
										WriteLogOuter(DateTime.Now.ToString() + "___" + ex10.Message + "\n______________________________________\n");
									}
								}
								num2++;
							}
							mboxrdStorageWriter2.Dispose();
						}
						else
						{
							// The per-file path matches the OST/PST one; only the source of each
							// MapiMessage differs.
							string fileName11 = "";
							foreach (DataGridViewRow dGV_Selected6 in MainFormCustom.m_DGV_Selected)
							{
								if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
								{
									if (num2 > 25)
									{
										break;
									}
								}
								try
								{
									if (m_bool)
									{
										break;
									}
									progressBar1.Invoke((Action)delegate
									{
										progressBar1.Value = num2;
									});
									label1.Invoke((Action)delegate
									{
										label1.Text = "Exporting item No.- " + num2 + " of " + MainFormCustom.m_DGV_Selected.Count;
									});
									// As with the PST and MBOX targets, each Tag is a MailMessage
									// that is converted to a MapiMessage before filtering and
									// export.
									MapiMessage mapiMessage5 = MapiMessage.FromMailMessage((MailMessage)dGV_Selected6.Tag);
									bool flag2 = true;
									flag2 = ((!m_BoolFilterFrom && !m_BoolFilterTo) || funToFilterDate(mapiMessage5, "mapi"));
									if (flag2)
									{
										if (MainFormCustom.m_Choosed == "PDF")
										{
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage5, fileName10, 1);
											}
											fileName11 = FunToReturnNameType(mapiMessage5, m_FileNamingIndex, 1);
											fileName11 = string.Concat(fileName11.Split(Path.GetInvalidFileNameChars())).Trim();
											if (fileName11 == "con" || fileName11 == "")
											{
												fileName11 = "Empty";
											}
											string fileName12 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName11 + ".pdf");
											funToExportInPDF(mapiMessage5, "MSG", fileName12);
										}
										if (MainFormCustom.m_Choosed == "DOC")
										{
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage5, fileName10, 1);
											}
											fileName11 = FunToReturnNameType(mapiMessage5, m_FileNamingIndex, 1);
											fileName11 = string.Concat(fileName11.Split(Path.GetInvalidFileNameChars())).Trim();
											if (fileName11 == "con" || fileName11 == "")
											{
												fileName11 = "Empty";
											}
											string fileName13 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName11 + ".doc");
											funToExportInDOC(mapiMessage5, "MSG", fileName13);
										}
										if (MainFormCustom.m_Choosed == "HTML")
										{
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage5, fileName10, 1);
											}
											fileName11 = FunToReturnNameType(mapiMessage5, m_FileNamingIndex, 1);
											fileName11 = string.Concat(fileName11.Split(Path.GetInvalidFileNameChars())).Trim();
											if (fileName11 == "con" || fileName11 == "")
											{
												fileName11 = "Empty";
											}
											string fileName14 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName11 + ".html");
											funToExportInHTML(mapiMessage5, "MSG", fileName14);
										}
										if (MainFormCustom.m_Choosed == "MHT")
										{
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage5, fileName10, 1);
											}
											fileName11 = FunToReturnNameType(mapiMessage5, m_FileNamingIndex, 1);
											fileName11 = string.Concat(fileName11.Split(Path.GetInvalidFileNameChars())).Trim();
											if (fileName11 == "con" || fileName11 == "")
											{
												fileName11 = "Empty";
											}
											string fileName15 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName11 + ".mht");
											funToExportInMHT(mapiMessage5, "MSG", fileName15);
										}
										if (MainFormCustom.m_Choosed == "EML")
										{
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage5, fileName10, 1);
											}
											fileName11 = FunToReturnNameType(mapiMessage5, m_FileNamingIndex, 1);
											fileName11 = string.Concat(fileName11.Split(Path.GetInvalidFileNameChars())).Trim();
											if (fileName11 == "con" || fileName11 == "")
											{
												fileName11 = "Empty";
											}
											string fileName16 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName11 + ".eml");
											funToExportInEML(mapiMessage5, "MSG", fileName16);
										}
										if (MainFormCustom.m_Choosed == "MSG")
										{
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage5, fileName10, 1);
											}
											fileName11 = FunToReturnNameType(mapiMessage5, m_FileNamingIndex, 1);
											fileName11 = string.Concat(fileName11.Split(Path.GetInvalidFileNameChars())).Trim();
											if (fileName11 == "con" || fileName11 == "")
											{
												fileName11 = "Empty";
											}
											string fileName17 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName11 + ".msg");
											funToExportInMSG(mapiMessage5, "MSG", fileName17);
										}
										if (MainFormCustom.m_Choosed == "DOCX")
										{
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage5, fileName10, 1);
											}
											fileName11 = FunToReturnNameType(mapiMessage5, m_FileNamingIndex, 1);
											fileName11 = string.Concat(fileName11.Split(Path.GetInvalidFileNameChars())).Trim();
											if (fileName11 == "con" || fileName11 == "")
											{
												fileName11 = "Empty";
											}
											string fileName18 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName11 + ".docx");
											funToExportInDOCX(mapiMessage5, "MSG", fileName18);
										}
									}
								}
								catch (Exception ex11)
								{
									WriteLog(DateTime.Now.ToString() + "___" + ex11.Message + "\n" + ex11.StackTrace + "\n______________________________________\n\n\n");
									if (m_BoolLogReport)
									{
										WriteLogOuter(DateTime.Now.ToString() + "___" + ex11.Message + "\n______________________________________\n");
									}
								}
								num2++;
							}
						}
						// m_PS is a separate field from m_PSDes and from the storage objects
						// opened in this method; it is disposed here when it is set.
						if (m_PS != null)
						{
							m_PS.Dispose();
						}
					}
					catch (Exception ex12)
					{
						WriteLog(DateTime.Now.ToString() + "___" + ex12.Message + "\n" + ex12.StackTrace + "\n______________________________________\n\n\n");
						// In the catch, m_PS is set to null after the failure is logged.
						m_PS = null;
						if (m_BoolLogReport)
						{
							WriteLogOuter(DateTime.Now.ToString() + "___" + ex12.Message + "\n______________________________________\n");
						}
					}
				}
				if (MainFormCustom.m_ViewType == "Outlook")
				{
					try
					{
						if (!Directory.Exists(MainFormCustom.m_MainPath))
						{
							Directory.CreateDirectory(MainFormCustom.m_MainPath);
						}
						string fileName19 = MainFormCustom.m_MainPath + "\\Attachments";
						if (m_BoolSaveAttachment && !Directory.Exists(MainFormCustom.m_MainPath + "\\Attachments"))
						{
							Directory.CreateDirectory(MainFormCustom.m_MainPath + "\\Attachments");
						}
						// num3 is the 1-based row counter for the Outlook branch.
						int num3 = 1;
						// Any existing session is logged off first, so the logon below always uses
						// m_ChoosedProfile. The logon itself sits outside the null test, so m_NS
						// must already exist.
						if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn)
						{
							MainFormCustom.m_NS.Logoff();
						}
						MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile);
						// The store and folder are resolved from the IDs saved when the view was
						// opened; every row's Tag is an entry ID within that store.
						RDOStore rDOStore = MainFormCustom.m_NS.GetStoreFromID(MainFormCustom.m_ViewStoreID);
						RDOFolder rDOFolder = rDOStore.GetFolderFromID(MainFormCustom.m_ViewFolder);
						if (MainFormCustom.m_Choosed == "PST")
						{
							string text7 = funToMakeDirAcceptable(MainFormCustom.m_MainPath + "\\" + MainFormCustom.m_ViewNode.Text + ".pst");
							if (text7.Length > 260 && !text7.Contains("\\\\?\\"))
							{
								text7 = "\\\\?\\" + text7;
							}
							m_LastCreatedPST = text7;
							m_PSDes = PersonalStorage.Create(m_LastCreatedPST, FileFormatVersion.Unicode);
							m_PSDes.Store.ChangeDisplayName(MainFormCustom.m_ViewNode.Text);
							FolderInfo rootFolder3 = m_PSDes.RootFolder;
							// When rDOFolder is null, no subfolder is created and no rows are
							// exported, but the empty PST remains on disk.
							if (rDOFolder != null)
							{
								FolderInfo folderInfo2 = rootFolder3.AddSubFolder(MainFormCustom.m_ViewNode.Text, true);
								// The container class comes from the folder's default message
								// class with IPM replaced by IPF, so IPM.Contact becomes
								// IPF.Contact.
								folderInfo2.ChangeContainerClass(rDOFolder.DefaultMessageClass.Replace("IPM", "IPF"));
								foreach (DataGridViewRow dGV_Selected7 in MainFormCustom.m_DGV_Selected)
								{
									if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
									{
										if (num3 > 25)
										{
											break;
										}
									}
									try
									{
										if (m_bool)
										{
											break;
										}
										progressBar1.Invoke((Action)delegate
										{
											progressBar1.Value = num3;
										});
										label1.Invoke((Action)delegate
										{
											label1.Text = "Exporting item No.- " + num3 + " of " + MainFormCustom.m_DGV_Selected.Count;
										});
										// Each item is saved by Redemption to TempFile.msg in
										// m_TempDirectory and loaded back with Aspose, which turns
										// an Outlook item into a MapiMessage. The same temp path
										// is overwritten on every row, so rows have to be
										// processed one at a time.
										RDOMail rDOMail = rDOStore.GetMessageFromID((string)dGV_Selected7.Tag);
										rDOMail.SaveAs(MainFormCustom.m_TempDirectory + "\\TempFile.msg", rdoSaveAsType.olMSGUnicode);
										MsgLoadOptions loadOptions = new MsgLoadOptions();
										// Default MsgLoadOptions are used; the loaded message is
										// independent of the Outlook item from this point on.
										MapiMessage mapiMessage6 = MapiMessage.Load(MainFormCustom.m_TempDirectory + "\\TempFile.msg", loadOptions);
										try
										{
											if (m_BoolFilterFrom || m_BoolFilterTo)
											{
												if (funToFilterDate(mapiMessage6, "mapi"))
												{
													// The date filter runs on the reloaded MapiMessage,
													// not on the Outlook item.
													folderInfo2.AddMessage(mapiMessage6);
												}
											}
											else
											{
												folderInfo2.AddMessage(mapiMessage6);
											}
										}
										catch (Exception ex13)
										{
											WriteLog(DateTime.Now.ToString() + "___" + ex13.Message + "\n" + ex13.StackTrace + "\n______________________________________\n\n\n");
											if (m_BoolLogReport)
											{
												WriteLogOuter(DateTime.Now.ToString() + "___" + ex13.Message + "\n______________________________________\n");
											}
										}
									}
									catch (Exception ex14)
									{
										WriteLog(DateTime.Now.ToString() + "___" + ex14.Message + "\n" + ex14.StackTrace + "\n______________________________________\n\n\n");
										if (m_BoolLogReport)
										{
											WriteLogOuter(DateTime.Now.ToString() + "___" + ex14.Message + "\n______________________________________\n");
										}
									}
									num3++;
								}
							}
							// The new PST is closed after the loop, as in the other PST targets.
							if (m_PSDes != null)
							{
								m_PSDes.Dispose();
							}
						}
						else if (MainFormCustom.m_Choosed == "MBOX")
						{
							// MBOX output from Outlook uses the same temp-file round trip for each
							// row before conversion to a MailMessage.
							string text8 = funToMakeDirAcceptable(MainFormCustom.m_MainPath + "\\" + MainFormCustom.m_ViewNode.Text + ".mbox");
							if (text8.Length > 260 && !text8.Contains("\\\\?\\"))
							{
								text8 = "\\\\?\\" + text8;
							}
							MboxrdStorageWriter mboxrdStorageWriter3 = new MboxrdStorageWriter(text8, false);
							foreach (DataGridViewRow dGV_Selected8 in MainFormCustom.m_DGV_Selected)
							{
								if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
								{
									if (num3 > 25)
									{
										break;
									}
								}
								try
								{
									if (m_bool)
									{
										break;
									}
									progressBar1.Invoke((Action)delegate
									{
										progressBar1.Value = num3;
									});
									label1.Invoke((Action)delegate
									{
										label1.Text = "Exporting item No.- " + num3 + " of " + MainFormCustom.m_DGV_Selected.Count;
									});
									// Each Outlook item is written to the temp MSG file and loaded
									// back before it reaches the MBOX writer.
									RDOMail rDOMail2 = rDOStore.GetMessageFromID((string)dGV_Selected8.Tag);
									rDOMail2.SaveAs(MainFormCustom.m_TempDirectory + "\\TempFile.msg", rdoSaveAsType.olMSGUnicode);
									MsgLoadOptions loadOptions2 = new MsgLoadOptions();
									MapiMessage message2 = MapiMessage.Load(MainFormCustom.m_TempDirectory + "\\TempFile.msg", loadOptions2);
									try
									{
										if (m_BoolFilterFrom || m_BoolFilterTo)
										{
											if (funToFilterDate(message2, "mapi"))
											{
												MailConversionOptions options13 = new MailConversionOptions
												{
													KeepOriginalEmailAddresses = true,
													PreserveRtfContent = true
												};
												mboxrdStorageWriter3.WriteMessage(message2.ToMailMessage(options13));
											}
										}
										else
										{
											MailConversionOptions options14 = new MailConversionOptions
											{
												KeepOriginalEmailAddresses = true,
												PreserveRtfContent = true
											};
											mboxrdStorageWriter3.WriteMessage(message2.ToMailMessage(options14));
										}
									}
									catch (Exception ex15)
									{
										WriteLog(DateTime.Now.ToString() + "___" + ex15.Message + "\n" + ex15.StackTrace + "\n______________________________________\n\n\n");
										if (m_BoolLogReport)
										{
											WriteLogOuter(DateTime.Now.ToString() + "___" + ex15.Message + "\n______________________________________\n");
										}
									}
								}
								catch (Exception ex16)
								{
									WriteLog(DateTime.Now.ToString() + "___" + ex16.Message + "\n" + ex16.StackTrace + "\n______________________________________\n\n\n");
									if (m_BoolLogReport)
									{
										WriteLogOuter(DateTime.Now.ToString() + "___" + ex16.Message + "\n______________________________________\n");
									}
								}
								num3++;
							}
							mboxrdStorageWriter3.Dispose();
						}
						else
						{
							// Per-file output from Outlook: every message passes through the temp
							// MSG file and is then handled exactly like the file-based sources.
							string fileName20 = "";
							foreach (DataGridViewRow dGV_Selected9 in MainFormCustom.m_DGV_Selected)
							{
								if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
								{
									if (num3 > 25)
									{
										break;
									}
								}
								try
								{
									if (m_bool)
									{
										break;
									}
									progressBar1.Invoke((Action)delegate
									{
										progressBar1.Value = num3;
									});
									label1.Invoke((Action)delegate
									{
										label1.Text = "Exporting item No.- " + num3 + " of " + MainFormCustom.m_DGV_Selected.Count;
									});
									// The same temp path serves every row; the load on the next
									// line reads the item just saved.
									RDOMail rDOMail3 = rDOStore.GetMessageFromID((string)dGV_Selected9.Tag);
									rDOMail3.SaveAs(MainFormCustom.m_TempDirectory + "\\TempFile.msg", rdoSaveAsType.olMSGUnicode);
									MsgLoadOptions loadOptions3 = new MsgLoadOptions();
									MapiMessage mapiMessage7 = MapiMessage.Load(MainFormCustom.m_TempDirectory + "\\TempFile.msg", loadOptions3);
									bool flag3 = true;
									flag3 = ((!m_BoolFilterFrom && !m_BoolFilterTo) || funToFilterDate(mapiMessage7, "mapi"));
									if (flag3)
									{
										if (MainFormCustom.m_Choosed == "PDF")
										{
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage7, fileName19, 1);
											}
											fileName20 = FunToReturnNameType(mapiMessage7, m_FileNamingIndex, 1);
											fileName20 = string.Concat(fileName20.Split(Path.GetInvalidFileNameChars())).Trim();
											if (fileName20 == "con" || fileName20 == "")
											{
												fileName20 = "Empty";
											}
											string fileName21 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName20 + ".pdf");
											funToExportInPDF(mapiMessage7, "MSG", fileName21);
										}
										if (MainFormCustom.m_Choosed == "DOC")
										{
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage7, fileName19, 1);
											}
											fileName20 = FunToReturnNameType(mapiMessage7, m_FileNamingIndex, 1);
											fileName20 = string.Concat(fileName20.Split(Path.GetInvalidFileNameChars())).Trim();
											if (fileName20 == "con" || fileName20 == "")
											{
												fileName20 = "Empty";
											}
											string fileName22 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName20 + ".doc");
											funToExportInDOC(mapiMessage7, "MSG", fileName22);
										}
										if (MainFormCustom.m_Choosed == "HTML")
										{
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage7, fileName19, 1);
											}
											fileName20 = FunToReturnNameType(mapiMessage7, m_FileNamingIndex, 1);
											fileName20 = string.Concat(fileName20.Split(Path.GetInvalidFileNameChars())).Trim();
											if (fileName20 == "con" || fileName20 == "")
											{
												fileName20 = "Empty";
											}
											string fileName23 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName20 + ".html");
											funToExportInHTML(mapiMessage7, "MSG", fileName23);
										}
										if (MainFormCustom.m_Choosed == "MHT")
										{
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage7, fileName19, 1);
											}
											fileName20 = FunToReturnNameType(mapiMessage7, m_FileNamingIndex, 1);
											fileName20 = string.Concat(fileName20.Split(Path.GetInvalidFileNameChars())).Trim();
											if (fileName20 == "con" || fileName20 == "")
											{
												fileName20 = "Empty";
											}
											string fileName24 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName20 + ".mht");
											funToExportInMHT(mapiMessage7, "MSG", fileName24);
										}
										if (MainFormCustom.m_Choosed == "EML")
										{
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage7, fileName19, 1);
											}
											fileName20 = FunToReturnNameType(mapiMessage7, m_FileNamingIndex, 1);
											fileName20 = string.Concat(fileName20.Split(Path.GetInvalidFileNameChars())).Trim();
											if (fileName20 == "con" || fileName20 == "")
											{
												fileName20 = "Empty";
											}
											string fileName25 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName20 + ".eml");
											funToExportInEML(mapiMessage7, "MSG", fileName25);
										}
										if (MainFormCustom.m_Choosed == "MSG")
										{
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage7, fileName19, 1);
											}
											fileName20 = FunToReturnNameType(mapiMessage7, m_FileNamingIndex, 1);
											fileName20 = string.Concat(fileName20.Split(Path.GetInvalidFileNameChars())).Trim();
											if (fileName20 == "con" || fileName20 == "")
											{
												fileName20 = "Empty";
											}
											string fileName26 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName20 + ".msg");
											funToExportInMSG(mapiMessage7, "MSG", fileName26);
										}
										if (MainFormCustom.m_Choosed == "DOCX")
										{
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage7, fileName19, 1);
											}
											fileName20 = FunToReturnNameType(mapiMessage7, m_FileNamingIndex, 1);
											fileName20 = string.Concat(fileName20.Split(Path.GetInvalidFileNameChars())).Trim();
											if (fileName20 == "con" || fileName20 == "")
											{
												fileName20 = "Empty";
											}
											string fileName27 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName20 + ".docx");
											funToExportInDOCX(mapiMessage7, "MSG", fileName27);
										}
									}
								}
								catch (Exception ex17)
								{
									WriteLog(DateTime.Now.ToString() + "___" + ex17.Message + "\n" + ex17.StackTrace + "\n______________________________________\n\n\n");
									if (m_BoolLogReport)
									{
										WriteLogOuter(DateTime.Now.ToString() + "___" + ex17.Message + "\n______________________________________\n");
									}
								}
								num3++;
							}
						}
						// m_PS is disposed here when set, as in the MBOX File branch.
						if (m_PS != null)
						{
							m_PS.Dispose();
						}
					}
					catch (Exception ex18)
					{
						WriteLog(DateTime.Now.ToString() + "___" + ex18.Message + "\n" + ex18.StackTrace + "\n______________________________________\n\n\n");
						m_PS = null;
						if (m_BoolLogReport)
						{
							WriteLogOuter(DateTime.Now.ToString() + "___" + ex18.Message + "\n______________________________________\n");
						}
					}
					// The session is logged off after the branch whether it succeeded or failed,
					// because the catch above does not return.
					if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn)
					{
						MainFormCustom.m_NS.Logoff();
					}
				}
				else if (MainFormCustom.m_ViewType == "MBOX Folder" || MainFormCustom.m_ViewType == "MBOX Root Folder")
				{
					// The MBOX Folder and MBOX Root Folder views share one branch; each row's Tag
					// is a path to a message file.
					try
					{
						if (!Directory.Exists(MainFormCustom.m_MainPath))
						{
							Directory.CreateDirectory(MainFormCustom.m_MainPath);
						}
						string fileName28 = MainFormCustom.m_MainPath + "\\Attachments";
						if (m_BoolSaveAttachment && !Directory.Exists(MainFormCustom.m_MainPath + "\\Attachments"))
						{
							Directory.CreateDirectory(MainFormCustom.m_MainPath + "\\Attachments");
						}
						// num4 is the 1-based row counter for both MBOX folder views.
						int num4 = 1;
						if (MainFormCustom.m_Choosed == "PST")
						{
							string text9 = funToMakeDirAcceptable(MainFormCustom.m_MainPath + "\\" + MainFormCustom.m_ViewNode.Text + ".pst");
							if (text9.Length > 260 && !text9.Contains("\\\\?\\"))
							{
								text9 = "\\\\?\\" + text9;
							}
							m_LastCreatedPST = text9;
							m_PSDes = PersonalStorage.Create(m_LastCreatedPST, FileFormatVersion.Unicode);
							m_PSDes.Store.ChangeDisplayName(MainFormCustom.m_ViewNode.Text);
							FolderInfo rootFolder4 = m_PSDes.RootFolder;
							if (rootFolder4 != null)
							{
								// num5 totals the byte sizes of the source files in licensed runs;
								// it is written to the registry after the loop.
								long num5 = 0L;
								FolderInfo folderInfo3 = rootFolder4.AddSubFolder(MainFormCustom.m_ViewNode.Text, true);
								foreach (DataGridViewRow dGV_Selected10 in MainFormCustom.m_DGV_Selected)
								{
									try
									{
										if (m_bool)
										{
											break;
										}
										progressBar1.Invoke((Action)delegate
										{
											progressBar1.Value = num4;
										});
										label1.Invoke((Action)delegate
										{
											label1.Text = "Exporting item No.- " + num4 + " of " + MainFormCustom.m_DGV_Selected.Count;
										});
										EmlLoadOptions emlLoadOptions = new EmlLoadOptions
										{
											PreserveTnefAttachments = true
										};
										// The message file is loaded as EML with TNEF attachments
										// preserved and then converted to a MapiMessage.
										MapiMessage mapiMessage8 = MapiMessage.FromMailMessage(MailMessage.Load((string)dGV_Selected10.Tag, emlLoadOptions));
										// Here the free-version cap is tested after the message is
										// loaded. Licensed runs add the file's length to the total
										// before filtering, so rows rejected by date still count
										// toward usage.
										if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
										{
											if (num4 > 25)
											{
												break;
											}
										}
										else
										{
											FileInfo fileInfo = new FileInfo((string)dGV_Selected10.Tag);
											// Example: files of 1,200 and 3,400 bytes bring num5
											// to 4,600.
											num5 += (int)fileInfo.Length;
										}
										try
										{
											if (m_BoolFilterFrom || m_BoolFilterTo)
											{
												if (funToFilterDate(mapiMessage8, "mapi"))
												{
													folderInfo3.AddMessage(mapiMessage8);
												}
											}
											else
											{
												folderInfo3.AddMessage(mapiMessage8);
											}
										}
										catch (Exception ex19)
										{
											WriteLog(DateTime.Now.ToString() + "___" + ex19.Message + "\n" + ex19.StackTrace + "\n______________________________________\n\n\n");
											if (m_BoolLogReport)
											{
												WriteLogOuter(DateTime.Now.ToString() + "___" + ex19.Message + "\n______________________________________\n");
											}
										}
									}
									catch (Exception ex20)
									{
										WriteLog(DateTime.Now.ToString() + "___" + ex20.Message + "\n" + ex20.StackTrace + "\n______________________________________\n\n\n");
										if (m_BoolLogReport)
										{
											WriteLogOuter(DateTime.Now.ToString() + "___" + ex20.Message + "\n______________________________________\n");
										}
									}
									num4++;
								}
								// Size-based usage is recorded only for licensed runs that counted
								// at least one byte. m_UsedSize grows by the total, and its
								// decimal text is encrypted and written as v12 under the machine
								// and user keys. Example: 10,000 plus 4,600 gives 14,600, stored
								// as Enc("14600").
								if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && (MainFormCustom.m_ViewType == "MBOX Folder" || MainFormCustom.m_ViewType == "MBOX Root Folder") && num5 > 0)
								{
									RegistryKey localMachine2 = Registry.LocalMachine;
									RegistryKey registryKey3;
									RegistryKey registryKey4;
									// This uses the same key lookup as at the start: the machine
									// key first, then its WOW6432Node view.
									if ((registryKey3 = localMachine2.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true)) == null)
									{
										registryKey3 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
									}
									registryKey4 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
									CForLaunchUp.m_UsedSize += num5;
									string text10 = CForLaunchUp.m_UsedSize.ToString();
									text10 = AesOperation.Encrypt(text10, funToIV(), funToAESKEY());
									registryKey3.SetValue("v12", text10);
									registryKey4.SetValue("v12", text10);
								}
							}
							// The PST is disposed after the usage update in this branch.
							if (m_PSDes != null)
							{
								m_PSDes.Dispose();
							}
						}
						else if (MainFormCustom.m_Choosed == "MBOX")
						{
							// The .mbox target is named and prefixed as in the other branches.
							string text11 = funToMakeDirAcceptable(MainFormCustom.m_MainPath + "\\" + MainFormCustom.m_ViewNode.Text + ".mbox");
							if (text11.Length > 260 && !text11.Contains("\\\\?\\"))
							{
								text11 = "\\\\?\\" + text11;
							}
							// num6 collects file sizes for the MBOX target in the same way that
							// num5 does for the PST target.
							long num6 = 0L;
							MboxrdStorageWriter mboxrdStorageWriter4 = new MboxrdStorageWriter(text11, false);
							foreach (DataGridViewRow dGV_Selected11 in MainFormCustom.m_DGV_Selected)
							{
								try
								{
									if (m_bool)
									{
										break;
									}
									progressBar1.Invoke((Action)delegate
									{
										progressBar1.Value = num4;
									});
									label1.Invoke((Action)delegate
									{
										label1.Text = "Exporting item No.- " + num4 + " of " + MainFormCustom.m_DGV_Selected.Count;
									});
									EmlLoadOptions emlLoadOptions2 = new EmlLoadOptions
									{
										PreserveTnefAttachments = true
									};
									// Messages are loaded from their file paths and converted to
									// MapiMessage form for the date filter, then turned back into
									// MailMessage form for writing.
									MapiMessage mapiMessage9 = MapiMessage.FromMailMessage(MailMessage.Load((string)dGV_Selected11.Tag, emlLoadOptions2));
									if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
									{
										if (num4 > 25)
										{
											break;
										}
									}
									else
									{
										FileInfo fileInfo2 = new FileInfo((string)dGV_Selected11.Tag);
										num6 += (int)fileInfo2.Length;
									}
									try
									{
										if (m_BoolFilterFrom || m_BoolFilterTo)
										{
											if (funToFilterDate(mapiMessage9, "mapi"))
											{
												MailConversionOptions options19 = new MailConversionOptions
												{
													KeepOriginalEmailAddresses = true,
													PreserveRtfContent = true
												};
												mboxrdStorageWriter4.WriteMessage(mapiMessage9.ToMailMessage(options19));
											}
										}
										else
										{
											MailConversionOptions options20 = new MailConversionOptions
											{
												KeepOriginalEmailAddresses = true,
												PreserveRtfContent = true
											};
											mboxrdStorageWriter4.WriteMessage(mapiMessage9.ToMailMessage(options20));
										}
									}
									catch (Exception ex21)
									{
										WriteLog(DateTime.Now.ToString() + "___" + ex21.Message + "\n" + ex21.StackTrace + "\n______________________________________\n\n\n");
										if (m_BoolLogReport)
										{
											WriteLogOuter(DateTime.Now.ToString() + "___" + ex21.Message + "\n______________________________________\n");
										}
									}
								}
								catch (Exception ex22)
								{
									WriteLog(DateTime.Now.ToString() + "___" + ex22.Message + "\n" + ex22.StackTrace + "\n______________________________________\n\n\n");
									if (m_BoolLogReport)
									{
										WriteLogOuter(DateTime.Now.ToString() + "___" + ex22.Message + "\n______________________________________\n");
									}
								}
								num4++;
							}
							// Here usage is written only for the "MBOX Folder" view, not for "MBOX
							// Root Folder"; the PST target above accepts both.
							if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && MainFormCustom.m_ViewType.Equals("MBOX Folder") && num6 > 0)
							{
								RegistryKey localMachine3 = Registry.LocalMachine;
								RegistryKey registryKey5;
								RegistryKey registryKey6;
								if ((registryKey5 = localMachine3.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true)) == null)
								{
									registryKey5 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
								}
								registryKey6 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
								CForLaunchUp.m_UsedSize += num6;
								string text12 = CForLaunchUp.m_UsedSize.ToString();
								text12 = AesOperation.Encrypt(text12, funToIV(), funToAESKEY());
								registryKey5.SetValue("v12", text12);
								registryKey6.SetValue("v12", text12);
							}
							// The writer is disposed after the registry update, which closes the
							// .mbox file.
							mboxrdStorageWriter4.Dispose();
						}
						else
						{
							string fileName29 = "";
							// num7 collects file sizes for the per-file target.
							long num7 = 0L;
							foreach (DataGridViewRow dGV_Selected12 in MainFormCustom.m_DGV_Selected)
							{
								try
								{
									if (m_bool)
									{
										break;
									}
									progressBar1.Invoke((Action)delegate
									{
										progressBar1.Value = num4;
									});
									label1.Invoke((Action)delegate
									{
										label1.Text = "Exporting item No.- " + num4 + " of " + MainFormCustom.m_DGV_Selected.Count;
									});
									EmlLoadOptions emlLoadOptions3 = new EmlLoadOptions
									{
										PreserveTnefAttachments = true
									};
									// The message is loaded from its path and converted, then
									// filtered and exported as in the other per-file loops.
									MapiMessage mapiMessage10 = MapiMessage.FromMailMessage(MailMessage.Load((string)dGV_Selected12.Tag, emlLoadOptions3));
									if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
									{
										if (num4 > 25)
										{
											break;
										}
									}
									else
									{
										FileInfo fileInfo3 = new FileInfo((string)dGV_Selected12.Tag);
										num7 += (int)fileInfo3.Length;
									}
									bool flag4 = true;
									flag4 = ((!m_BoolFilterFrom && !m_BoolFilterTo) || funToFilterDate(mapiMessage10, "mapi"));
									if (flag4)
									{
										if (MainFormCustom.m_Choosed == "PDF")
										{
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage10, fileName28, 1);
											}
											fileName29 = FunToReturnNameType(mapiMessage10, m_FileNamingIndex, 1);
											fileName29 = string.Concat(fileName29.Split(Path.GetInvalidFileNameChars())).Trim();
											if (fileName29 == "con" || fileName29 == "")
											{
												fileName29 = "Empty";
											}
											string fileName30 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName29 + ".pdf");
											funToExportInPDF(mapiMessage10, "MSG", fileName30);
										}
										if (MainFormCustom.m_Choosed == "DOC")
										{
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage10, fileName28, 1);
											}
											fileName29 = FunToReturnNameType(mapiMessage10, m_FileNamingIndex, 1);
											fileName29 = string.Concat(fileName29.Split(Path.GetInvalidFileNameChars())).Trim();
											if (fileName29 == "con" || fileName29 == "")
											{
												fileName29 = "Empty";
											}
											string fileName31 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName29 + ".doc");
											funToExportInDOC(mapiMessage10, "MSG", fileName31);
										}
										if (MainFormCustom.m_Choosed == "HTML")
										{
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage10, fileName28, 1);
											}
											fileName29 = FunToReturnNameType(mapiMessage10, m_FileNamingIndex, 1);
											fileName29 = string.Concat(fileName29.Split(Path.GetInvalidFileNameChars())).Trim();
											if (fileName29 == "con" || fileName29 == "")
											{
												fileName29 = "Empty";
											}
											string fileName32 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName29 + ".html");
											funToExportInHTML(mapiMessage10, "MSG", fileName32);
										}
										if (MainFormCustom.m_Choosed == "MHT")
										{
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage10, fileName28, 1);
											}
											fileName29 = FunToReturnNameType(mapiMessage10, m_FileNamingIndex, 1);
											fileName29 = string.Concat(fileName29.Split(Path.GetInvalidFileNameChars())).Trim();
											if (fileName29 == "con" || fileName29 == "")
											{
												fileName29 = "Empty";
											}
											string fileName33 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName29 + ".mht");
											funToExportInMHT(mapiMessage10, "MSG", fileName33);
										}
										if (MainFormCustom.m_Choosed == "EML")
										{
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage10, fileName28, 1);
											}
											fileName29 = FunToReturnNameType(mapiMessage10, m_FileNamingIndex, 1);
											fileName29 = string.Concat(fileName29.Split(Path.GetInvalidFileNameChars())).Trim();
											if (fileName29 == "con" || fileName29 == "")
											{
												fileName29 = "Empty";
											}
											string fileName34 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName29 + ".eml");
											funToExportInEML(mapiMessage10, "MSG", fileName34);
										}
										if (MainFormCustom.m_Choosed == "MSG")
										{
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage10, fileName28, 1);
											}
											fileName29 = FunToReturnNameType(mapiMessage10, m_FileNamingIndex, 1);
											fileName29 = string.Concat(fileName29.Split(Path.GetInvalidFileNameChars())).Trim();
											if (fileName29 == "con" || fileName29 == "")
											{
												fileName29 = "Empty";
											}
											string fileName35 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName29 + ".msg");
											funToExportInMSG(mapiMessage10, "MSG", fileName35);
										}
										if (MainFormCustom.m_Choosed == "DOCX")
										{
											if (m_BoolSaveAttachment)
											{
												FunToSaveAttachment(mapiMessage10, fileName28, 1);
											}
											fileName29 = FunToReturnNameType(mapiMessage10, m_FileNamingIndex, 1);
											fileName29 = string.Concat(fileName29.Split(Path.GetInvalidFileNameChars())).Trim();
											if (fileName29 == "con" || fileName29 == "")
											{
												fileName29 = "Empty";
											}
											string fileName36 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName29 + ".docx");
											funToExportInDOCX(mapiMessage10, "MSG", fileName36);
										}
									}
								}
								catch (Exception ex23)
								{
									WriteLog(DateTime.Now.ToString() + "___" + ex23.Message + "\n" + ex23.StackTrace + "\n______________________________________\n\n\n");
									if (m_BoolLogReport)
									{
										WriteLogOuter(DateTime.Now.ToString() + "___" + ex23.Message + "\n______________________________________\n");
									}
								}
								num4++;
							}
							// As with the MBOX target, per-file usage is recorded only for the
							// "MBOX Folder" view.
							if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && MainFormCustom.m_ViewType.Equals("MBOX Folder") && num7 > 0)
							{
								RegistryKey localMachine4 = Registry.LocalMachine;
								RegistryKey registryKey7;
								RegistryKey registryKey8;
								if ((registryKey7 = localMachine4.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true)) == null)
								{
									registryKey7 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
								}
								registryKey8 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
								CForLaunchUp.m_UsedSize += num7;
								string text13 = CForLaunchUp.m_UsedSize.ToString();
								text13 = AesOperation.Encrypt(text13, funToIV(), funToAESKEY());
								registryKey7.SetValue("v12", text13);
								registryKey8.SetValue("v12", text13);
							}
						}
						if (m_PS != null)
						{
							m_PS.Dispose();
						}
					}
					catch (Exception ex24)
					{
						WriteLog(DateTime.Now.ToString() + "___" + ex24.Message + "\n" + ex24.StackTrace + "\n______________________________________\n\n\n");
						m_PS = null;
						if (m_BoolLogReport)
						{
							WriteLogOuter(DateTime.Now.ToString() + "___" + ex24.Message + "\n______________________________________\n");
						}
					}
				}
				else if (MainFormCustom.m_ViewType == "EML Folder" || MainFormCustom.m_ViewType == "EML File")
				{
					// This branch has no try of its own. A failure outside the row handlers, such
					// as creating the output folder or the PST, goes to the method's catch and
					// ends the run with the error message.
					if (!Directory.Exists(MainFormCustom.m_MainPath))
					{
						Directory.CreateDirectory(MainFormCustom.m_MainPath);
					}
					string fileName37 = MainFormCustom.m_MainPath + "\\Attachments";
					if (m_BoolSaveAttachment && !Directory.Exists(MainFormCustom.m_MainPath + "\\Attachments"))
					{
						Directory.CreateDirectory(MainFormCustom.m_MainPath + "\\Attachments");
					}
					// num8 sums the source file sizes for the licensed usage count, and num9 is
					// the 1-based row counter.
					long num8 = 0L;
					int num9 = 1;
					if (MainFormCustom.m_Choosed == "PST")
					{
						string text14 = funToMakeDirAcceptable(MainFormCustom.m_MainPath + "\\" + MainFormCustom.m_ViewNode.Text + ".pst");
						if (text14.Length > 260 && !text14.Contains("\\\\?\\"))
						{
							text14 = "\\\\?\\" + text14;
						}
						m_LastCreatedPST = text14;
						m_PSDes = PersonalStorage.Create(m_LastCreatedPST, FileFormatVersion.Unicode);
						m_PSDes.Store.ChangeDisplayName(MainFormCustom.m_ViewNode.Text);
						FolderInfo rootFolder5 = m_PSDes.RootFolder;
						if (rootFolder5 != null)
						{
							FolderInfo folderInfo4 = rootFolder5.AddSubFolder(MainFormCustom.m_ViewNode.Text, true);
							foreach (DataGridViewRow dGV_Selected13 in MainFormCustom.m_DGV_Selected)
							{
								try
								{
									FileInfo fileInfo4;
									// The licence step comes before the cancel test: free runs
									// stop at row 26, and licensed runs add this file's length to
									// num8.
									if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
									{
										if (num9 > 25)
										{
											break;
										}
									}
									else
									{
										fileInfo4 = new FileInfo((string)dGV_Selected13.Tag);
										num8 += (int)fileInfo4.Length;
									}
									if (m_bool)
									{
										break;
									}
									progressBar1.Invoke((Action)delegate
									{
										progressBar1.Value = num9;
									});
									label1.Invoke((Action)delegate
									{
										label1.Text = "Exporting item No.- " + num9 + " of " + MainFormCustom.m_DGV_Selected.Count;
									});
									EmlLoadOptions emlLoadOptions4 = new EmlLoadOptions();
									emlLoadOptions4.PreserveTnefAttachments = true;
									// The Tag is the path of an .eml file, loaded straight into a
									// MapiMessage with TNEF attachments preserved.
									MapiMessage mapiMessage11 = MapiMessage.Load((string)dGV_Selected13.Tag, emlLoadOptions4);
									try
									{
										if (m_BoolFilterFrom || m_BoolFilterTo)
										{
											if (funToFilterDate(mapiMessage11, "mapi"))
											{
												folderInfo4.AddMessage(mapiMessage11);
											}
										}
										else
										{
											folderInfo4.AddMessage(mapiMessage11);
										}
									}
									catch (Exception ex25)
									{
										WriteLog(DateTime.Now.ToString() + "___" + ex25.Message + "\n" + ex25.StackTrace + "\n______________________________________\n\n\n");
										if (m_BoolLogReport)
										{
											WriteLogOuter(DateTime.Now.ToString() + "___" + ex25.Message + "\n______________________________________\n");
										}
									}
								}
								catch (Exception ex26)
								{
									WriteLog(DateTime.Now.ToString() + "___" + ex26.Message + "\n" + ex26.StackTrace + "\n______________________________________\n\n\n");
									if (m_BoolLogReport)
									{
										WriteLogOuter(DateTime.Now.ToString() + "___" + ex26.Message + "\n______________________________________\n");
									}
								}
								num9++;
							}
						}
						// The condition lists every file-based view type, but inside this branch
						// only EML Folder or EML File can hold. The total is written only when at
						// least one byte was counted.
						if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File")) && num8 > 0)
						{
							RegistryKey localMachine5 = Registry.LocalMachine;
							RegistryKey registryKey9;
							RegistryKey registryKey10;
							if ((registryKey9 = localMachine5.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true)) == null)
							{
								registryKey9 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
							}
							registryKey10 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
							CForLaunchUp.m_UsedSize += num8;
							string text15 = CForLaunchUp.m_UsedSize.ToString();
							text15 = AesOperation.Encrypt(text15, funToIV(), funToAESKEY());
							registryKey9.SetValue("v12", text15);
							registryKey10.SetValue("v12", text15);
						}
						// In this branch the PST is disposed after the usage update.
						if (m_PSDes != null)
						{
							m_PSDes.Dispose();
						}
					}
					else if (MainFormCustom.m_Choosed == "MBOX")
					{
						string text16 = funToMakeDirAcceptable(MainFormCustom.m_MainPath + "\\" + MainFormCustom.m_ViewNode.Text + ".mbox");
						if (text16.Length > 260 && !text16.Contains("\\\\?\\"))
						{
							text16 = "\\\\?\\" + text16;
						}
						// The MBOX writer is opened once for all rows of the EML source.
						MboxrdStorageWriter mboxrdStorageWriter5 = new MboxrdStorageWriter(text16, false);
						foreach (DataGridViewRow dGV_Selected14 in MainFormCustom.m_DGV_Selected)
						{
							try
							{
								FileInfo fileInfo5;
								if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
								{
									if (num9 > 25)
									{
										break;
									}
								}
								else
								{
									fileInfo5 = new FileInfo((string)dGV_Selected14.Tag);
									num8 += (int)fileInfo5.Length;
								}
								if (m_bool)
								{
									break;
								}
								progressBar1.Invoke((Action)delegate
								{
									progressBar1.Value = num9;
								});
								label1.Invoke((Action)delegate
								{
									label1.Text = "Exporting item No.- " + num9 + " of " + MainFormCustom.m_DGV_Selected.Count;
								});
								EmlLoadOptions emlLoadOptions5 = new EmlLoadOptions();
								emlLoadOptions5.PreserveTnefAttachments = true;
								// Each .eml file is loaded as a MapiMessage, filtered, and
								// converted back to a MailMessage for the writer.
								MapiMessage mapiMessage12 = MapiMessage.Load((string)dGV_Selected14.Tag, emlLoadOptions5);
								try
								{
									if (m_BoolFilterFrom || m_BoolFilterTo)
									{
										if (funToFilterDate(mapiMessage12, "mapi"))
										{
											MailConversionOptions options25 = new MailConversionOptions
											{
												KeepOriginalEmailAddresses = true,
												PreserveRtfContent = true
											};
											mboxrdStorageWriter5.WriteMessage(mapiMessage12.ToMailMessage(options25));
										}
									}
									else
									{
										MailConversionOptions options26 = new MailConversionOptions
										{
											KeepOriginalEmailAddresses = true,
											PreserveRtfContent = true
										};
										mboxrdStorageWriter5.WriteMessage(mapiMessage12.ToMailMessage(options26));
									}
								}
								catch (Exception ex27)
								{
									WriteLog(DateTime.Now.ToString() + "___" + ex27.Message + "\n" + ex27.StackTrace + "\n______________________________________\n\n\n");
									if (m_BoolLogReport)
									{
										WriteLogOuter(DateTime.Now.ToString() + "___" + ex27.Message + "\n______________________________________\n");
									}
								}
							}
							catch (Exception ex28)
							{
								WriteLog(DateTime.Now.ToString() + "___" + ex28.Message + "\n" + ex28.StackTrace + "\n______________________________________\n\n\n");
								if (m_BoolLogReport)
								{
									WriteLogOuter(DateTime.Now.ToString() + "___" + ex28.Message + "\n______________________________________\n");
								}
							}
							num9++;
						}
						// The MBOX writer is disposed before the usage count is recorded.
						mboxrdStorageWriter5.Dispose();
						if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File")) && num8 > 0)
						{
							RegistryKey localMachine6 = Registry.LocalMachine;
							RegistryKey registryKey11;
							RegistryKey registryKey12;
							if ((registryKey11 = localMachine6.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true)) == null)
							{
								registryKey11 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
							}
							registryKey12 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
							CForLaunchUp.m_UsedSize += num8;
							string text17 = CForLaunchUp.m_UsedSize.ToString();
							text17 = AesOperation.Encrypt(text17, funToIV(), funToAESKEY());
							registryKey11.SetValue("v12", text17);
							registryKey12.SetValue("v12", text17);
						}
					}
					else
					{
						string fileName38 = "";
						// Per-file output for EML sources follows the same naming and format rules
						// as the other per-file loops.
						foreach (DataGridViewRow dGV_Selected15 in MainFormCustom.m_DGV_Selected)
						{
							try
							{
								FileInfo fileInfo6;
								if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
								{
									if (num9 > 25)
									{
										break;
									}
								}
								else
								{
									fileInfo6 = new FileInfo((string)dGV_Selected15.Tag);
									num8 += (int)fileInfo6.Length;
								}
								if (m_bool)
								{
									break;
								}
								progressBar1.Invoke((Action)delegate
								{
									progressBar1.Value = num9;
								});
								label1.Invoke((Action)delegate
								{
									label1.Text = "Exporting item No.- " + num9 + " of " + MainFormCustom.m_DGV_Selected.Count;
								});
								EmlLoadOptions emlLoadOptions6 = new EmlLoadOptions();
								emlLoadOptions6.PreserveTnefAttachments = true;
								// Each row's .eml path is loaded with the same options as the PST
								// and MBOX targets above.
								MapiMessage mapiMessage13 = MapiMessage.Load((string)dGV_Selected15.Tag, emlLoadOptions6);
								bool flag5 = true;
								flag5 = ((!m_BoolFilterFrom && !m_BoolFilterTo) || funToFilterDate(mapiMessage13, "mapi"));
								if (flag5)
								{
									if (MainFormCustom.m_Choosed == "PDF")
									{
										if (m_BoolSaveAttachment)
										{
											FunToSaveAttachment(mapiMessage13, fileName37, 1);
										}
										fileName38 = FunToReturnNameType(mapiMessage13, m_FileNamingIndex, 1);
										fileName38 = string.Concat(fileName38.Split(Path.GetInvalidFileNameChars())).Trim();
										if (fileName38 == "con" || fileName38 == "")
										{
											fileName38 = "Empty";
										}
										string fileName39 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName38 + ".pdf");
										funToExportInPDF(mapiMessage13, "MSG", fileName39);
									}
									if (MainFormCustom.m_Choosed == "DOC")
									{
										if (m_BoolSaveAttachment)
										{
											FunToSaveAttachment(mapiMessage13, fileName37, 1);
										}
										fileName38 = FunToReturnNameType(mapiMessage13, m_FileNamingIndex, 1);
										fileName38 = string.Concat(fileName38.Split(Path.GetInvalidFileNameChars())).Trim();
										if (fileName38 == "con" || fileName38 == "")
										{
											fileName38 = "Empty";
										}
										string fileName40 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName38 + ".doc");
										funToExportInDOC(mapiMessage13, "MSG", fileName40);
									}
									if (MainFormCustom.m_Choosed == "HTML")
									{
										if (m_BoolSaveAttachment)
										{
											FunToSaveAttachment(mapiMessage13, fileName37, 1);
										}
										fileName38 = FunToReturnNameType(mapiMessage13, m_FileNamingIndex, 1);
										fileName38 = string.Concat(fileName38.Split(Path.GetInvalidFileNameChars())).Trim();
										if (fileName38 == "con" || fileName38 == "")
										{
											fileName38 = "Empty";
										}
										string fileName41 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName38 + ".html");
										funToExportInHTML(mapiMessage13, "MSG", fileName41);
									}
									if (MainFormCustom.m_Choosed == "MHT")
									{
										if (m_BoolSaveAttachment)
										{
											FunToSaveAttachment(mapiMessage13, fileName37, 1);
										}
										fileName38 = FunToReturnNameType(mapiMessage13, m_FileNamingIndex, 1);
										fileName38 = string.Concat(fileName38.Split(Path.GetInvalidFileNameChars())).Trim();
										if (fileName38 == "con" || fileName38 == "")
										{
											fileName38 = "Empty";
										}
										string fileName42 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName38 + ".mht");
										funToExportInMHT(mapiMessage13, "MSG", fileName42);
									}
									if (MainFormCustom.m_Choosed == "EML")
									{
										if (m_BoolSaveAttachment)
										{
											FunToSaveAttachment(mapiMessage13, fileName37, 1);
										}
										fileName38 = FunToReturnNameType(mapiMessage13, m_FileNamingIndex, 1);
										fileName38 = string.Concat(fileName38.Split(Path.GetInvalidFileNameChars())).Trim();
										if (fileName38 == "con" || fileName38 == "")
										{
											fileName38 = "Empty";
										}
										string fileName43 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName38 + ".eml");
										funToExportInEML(mapiMessage13, "MSG", fileName43);
									}
									if (MainFormCustom.m_Choosed == "MSG")
									{
										if (m_BoolSaveAttachment)
										{
											FunToSaveAttachment(mapiMessage13, fileName37, 1);
										}
										fileName38 = FunToReturnNameType(mapiMessage13, m_FileNamingIndex, 1);
										fileName38 = string.Concat(fileName38.Split(Path.GetInvalidFileNameChars())).Trim();
										if (fileName38 == "con" || fileName38 == "")
										{
											fileName38 = "Empty";
										}
										string fileName44 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName38 + ".msg");
										funToExportInMSG(mapiMessage13, "MSG", fileName44);
									}
									if (MainFormCustom.m_Choosed == "DOCX")
									{
										if (m_BoolSaveAttachment)
										{
											FunToSaveAttachment(mapiMessage13, fileName37, 1);
										}
										fileName38 = FunToReturnNameType(mapiMessage13, m_FileNamingIndex, 1);
										fileName38 = string.Concat(fileName38.Split(Path.GetInvalidFileNameChars())).Trim();
										if (fileName38 == "con" || fileName38 == "")
										{
											fileName38 = "Empty";
										}
										string fileName45 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName38 + ".docx");
										funToExportInDOCX(mapiMessage13, "MSG", fileName45);
									}
								}
							}
							catch (Exception ex29)
							{
								WriteLog(DateTime.Now.ToString() + "___" + ex29.Message + "\n" + ex29.StackTrace + "\n______________________________________\n\n\n");
								if (m_BoolLogReport)
								{
									WriteLogOuter(DateTime.Now.ToString() + "___" + ex29.Message + "\n______________________________________\n");
								}
							}
							num9++;
						}
						// Usage is written once after the loop, from the total for all visited
						// rows.
						if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File")) && num8 > 0)
						{
							RegistryKey localMachine7 = Registry.LocalMachine;
							RegistryKey registryKey13;
							RegistryKey registryKey14;
							if ((registryKey13 = localMachine7.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true)) == null)
							{
								registryKey13 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
							}
							registryKey14 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
							CForLaunchUp.m_UsedSize += num8;
							string text18 = CForLaunchUp.m_UsedSize.ToString();
							text18 = AesOperation.Encrypt(text18, funToIV(), funToAESKEY());
							registryKey13.SetValue("v12", text18);
							registryKey14.SetValue("v12", text18);
						}
					}
				}
				else if (MainFormCustom.m_ViewType == "EMLX Folder" || MainFormCustom.m_ViewType == "EMLX File")
				{
					// The EMLX branch mirrors the EML branch and also has no try of its own.
					if (!Directory.Exists(MainFormCustom.m_MainPath))
					{
						Directory.CreateDirectory(MainFormCustom.m_MainPath);
					}
					string fileName46 = MainFormCustom.m_MainPath + "\\Attachments";
					if (m_BoolSaveAttachment && !Directory.Exists(MainFormCustom.m_MainPath + "\\Attachments"))
					{
						Directory.CreateDirectory(MainFormCustom.m_MainPath + "\\Attachments");
					}
					// num10 collects file sizes and num11 counts rows for the EMLX views.
					long num10 = 0L;
					int num11 = 1;
					if (MainFormCustom.m_Choosed == "PST")
					{
						string text19 = funToMakeDirAcceptable(MainFormCustom.m_MainPath + "\\" + MainFormCustom.m_ViewNode.Text + ".pst");
						if (text19.Length > 260 && !text19.Contains("\\\\?\\"))
						{
							text19 = "\\\\?\\" + text19;
						}
						m_LastCreatedPST = text19;
						m_PSDes = PersonalStorage.Create(m_LastCreatedPST, FileFormatVersion.Unicode);
						m_PSDes.Store.ChangeDisplayName(MainFormCustom.m_ViewNode.Text);
						FolderInfo rootFolder6 = m_PSDes.RootFolder;
						if (rootFolder6 != null)
						{
							FolderInfo folderInfo5 = rootFolder6.AddSubFolder(MainFormCustom.m_ViewNode.Text, true);
							foreach (DataGridViewRow dGV_Selected16 in MainFormCustom.m_DGV_Selected)
							{
								// Here the cap and size step sit outside the row's try. If a file
								// is missing, FileInfo.Length throws out of the loop, and the run
								// ends through the method's catch.
								if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
								{
									if (num11 > 25)
									{
										break;
									}
								}
								else
								{
									FileInfo fileInfo7 = new FileInfo((string)dGV_Selected16.Tag);
									num10 += (int)fileInfo7.Length;
								}
								try
								{
									if (m_bool)
									{
										break;
									}
									progressBar1.Invoke((Action)delegate
									{
										progressBar1.Value = num11;
									});
									label1.Invoke((Action)delegate
									{
										label1.Text = "Exporting item No.- " + num11 + " of " + MainFormCustom.m_DGV_Selected.Count;
									});
									EmlxLoadOptions emlxLoadOptions = new EmlxLoadOptions();
									emlxLoadOptions.PreserveEmbeddedMessageFormat = true;
									// The Tags are .emlx paths. PreserveEmbeddedMessageFormat is
									// set on load so that embedded messages keep their own format.
									MapiMessage mapiMessage14 = MapiMessage.Load((string)dGV_Selected16.Tag, emlxLoadOptions);
									try
									{
										if (m_BoolFilterFrom || m_BoolFilterTo)
										{
											if (funToFilterDate(mapiMessage14, "mapi"))
											{
												folderInfo5.AddMessage(mapiMessage14);
											}
										}
										else
										{
											folderInfo5.AddMessage(mapiMessage14);
										}
									}
									catch (Exception ex30)
									{
										WriteLog(DateTime.Now.ToString() + "___" + ex30.Message + "\n" + ex30.StackTrace + "\n______________________________________\n\n\n");
										if (m_BoolLogReport)
										{
											WriteLogOuter(DateTime.Now.ToString() + "___" + ex30.Message + "\n______________________________________\n");
										}
									}
								}
								catch (Exception ex31)
								{
									WriteLog(DateTime.Now.ToString() + "___" + ex31.Message + "\n" + ex31.StackTrace + "\n______________________________________\n\n\n");
									if (m_BoolLogReport)
									{
										WriteLogOuter(DateTime.Now.ToString() + "___" + ex31.Message + "\n______________________________________\n");
									}
								}
								num11++;
							}
						}
						// Here the PST is disposed before the usage update.
						if (m_PSDes != null)
						{
							m_PSDes.Dispose();
						}
						if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File")) && num10 > 0)
						{
							RegistryKey localMachine8 = Registry.LocalMachine;
							RegistryKey registryKey15;
							RegistryKey registryKey16;
							if ((registryKey15 = localMachine8.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true)) == null)
							{
								registryKey15 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
							}
							registryKey16 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
							CForLaunchUp.m_UsedSize += num10;
							string text20 = CForLaunchUp.m_UsedSize.ToString();
							text20 = AesOperation.Encrypt(text20, funToIV(), funToAESKEY());
							registryKey15.SetValue("v12", text20);
							registryKey16.SetValue("v12", text20);
						}
					}
					else if (MainFormCustom.m_Choosed == "MBOX")
					{
						string text21 = funToMakeDirAcceptable(MainFormCustom.m_MainPath + "\\" + MainFormCustom.m_ViewNode.Text + ".mbox");
						if (text21.Length > 260 && !text21.Contains("\\\\?\\"))
						{
							text21 = "\\\\?\\" + text21;
						}
						// The MBOX writer for EMLX sources follows the same open, write per row
						// and dispose pattern.
						MboxrdStorageWriter mboxrdStorageWriter6 = new MboxrdStorageWriter(text21, false);
						foreach (DataGridViewRow dGV_Selected17 in MainFormCustom.m_DGV_Selected)
						{
							if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
							{
								if (num11 > 25)
								{
									break;
								}
							}
							else
							{
								FileInfo fileInfo8 = new FileInfo((string)dGV_Selected17.Tag);
								num10 += (int)fileInfo8.Length;
							}
							try
							{
								if (m_bool)
								{
									break;
								}
								progressBar1.Invoke((Action)delegate
								{
									progressBar1.Value = num11;
								});
								label1.Invoke((Action)delegate
								{
									label1.Text = "Exporting item No.- " + num11 + " of " + MainFormCustom.m_DGV_Selected.Count;
								});
								EmlxLoadOptions emlxLoadOptions2 = new EmlxLoadOptions();
								emlxLoadOptions2.PreserveEmbeddedMessageFormat = true;
								// Each .emlx file is loaded with the same options as in the PST
								// target.
								MapiMessage mapiMessage15 = MapiMessage.Load((string)dGV_Selected17.Tag, emlxLoadOptions2);
								try
								{
									if (m_BoolFilterFrom || m_BoolFilterTo)
									{
										if (funToFilterDate(mapiMessage15, "mapi"))
										{
											MailConversionOptions options31 = new MailConversionOptions
											{
												KeepOriginalEmailAddresses = true,
												PreserveRtfContent = true
											};
											mboxrdStorageWriter6.WriteMessage(mapiMessage15.ToMailMessage(options31));
										}
									}
									else
									{
										MailConversionOptions options32 = new MailConversionOptions
										{
											KeepOriginalEmailAddresses = true,
											PreserveRtfContent = true
										};
										mboxrdStorageWriter6.WriteMessage(mapiMessage15.ToMailMessage(options32));
									}
								}
								catch (Exception ex32)
								{
									WriteLog(DateTime.Now.ToString() + "___" + ex32.Message + "\n" + ex32.StackTrace + "\n______________________________________\n\n\n");
									if (m_BoolLogReport)
									{
										WriteLogOuter(DateTime.Now.ToString() + "___" + ex32.Message + "\n______________________________________\n");
									}
								}
							}
							catch (Exception ex33)
							{
								WriteLog(DateTime.Now.ToString() + "___" + ex33.Message + "\n" + ex33.StackTrace + "\n______________________________________\n\n\n");
								if (m_BoolLogReport)
								{
									WriteLogOuter(DateTime.Now.ToString() + "___" + ex33.Message + "\n______________________________________\n");
								}
							}
							num11++;
						}
						// The writer is closed before the usage total is recorded.
						mboxrdStorageWriter6.Dispose();
						if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File")) && num10 > 0)
						{
							RegistryKey localMachine9 = Registry.LocalMachine;
							RegistryKey registryKey17;
							RegistryKey registryKey18;
							if ((registryKey17 = localMachine9.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true)) == null)
							{
								registryKey17 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
							}
							registryKey18 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
							CForLaunchUp.m_UsedSize += num10;
							string text22 = CForLaunchUp.m_UsedSize.ToString();
							text22 = AesOperation.Encrypt(text22, funToIV(), funToAESKEY());
							registryKey17.SetValue("v12", text22);
							registryKey18.SetValue("v12", text22);
						}
					}
					else
					{
						string fileName47 = "";
						// Per-file output for EMLX sources; the size and cap step again sits
						// outside the row's try.
						foreach (DataGridViewRow dGV_Selected18 in MainFormCustom.m_DGV_Selected)
						{
							if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
							{
								if (num11 > 25)
								{
									break;
								}
							}
							else
							{
								FileInfo fileInfo9 = new FileInfo((string)dGV_Selected18.Tag);
								num10 += (int)fileInfo9.Length;
							}
							try
							{
								if (m_bool)
								{
									break;
								}
								progressBar1.Invoke((Action)delegate
								{
									progressBar1.Value = num11;
								});
								label1.Invoke((Action)delegate
								{
									label1.Text = "Exporting item No.- " + num11 + " of " + MainFormCustom.m_DGV_Selected.Count;
								});
								EmlxLoadOptions emlxLoadOptions3 = new EmlxLoadOptions();
								emlxLoadOptions3.PreserveEmbeddedMessageFormat = true;
								// The .emlx file is loaded as a MapiMessage and then filtered and
								// exported like the other sources.
								MapiMessage mapiMessage16 = MapiMessage.Load((string)dGV_Selected18.Tag, emlxLoadOptions3);
								bool flag6 = true;
								flag6 = ((!m_BoolFilterFrom && !m_BoolFilterTo) || funToFilterDate(mapiMessage16, "mapi"));
								if (flag6)
								{
									if (MainFormCustom.m_Choosed == "PDF")
									{
										if (m_BoolSaveAttachment)
										{
											FunToSaveAttachment(mapiMessage16, fileName46, 1);
										}
										fileName47 = FunToReturnNameType(mapiMessage16, m_FileNamingIndex, 1);
										fileName47 = string.Concat(fileName47.Split(Path.GetInvalidFileNameChars())).Trim();
										if (fileName47 == "con" || fileName47 == "")
										{
											fileName47 = "Empty";
										}
										string fileName48 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName47 + ".pdf");
										funToExportInPDF(mapiMessage16, "MSG", fileName48);
									}
									if (MainFormCustom.m_Choosed == "DOC")
									{
										if (m_BoolSaveAttachment)
										{
											FunToSaveAttachment(mapiMessage16, fileName46, 1);
										}
										fileName47 = FunToReturnNameType(mapiMessage16, m_FileNamingIndex, 1);
										fileName47 = string.Concat(fileName47.Split(Path.GetInvalidFileNameChars())).Trim();
										if (fileName47 == "con" || fileName47 == "")
										{
											fileName47 = "Empty";
										}
										string fileName49 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName47 + ".doc");
										funToExportInDOC(mapiMessage16, "MSG", fileName49);
									}
									if (MainFormCustom.m_Choosed == "HTML")
									{
										if (m_BoolSaveAttachment)
										{
											FunToSaveAttachment(mapiMessage16, fileName46, 1);
										}
										fileName47 = FunToReturnNameType(mapiMessage16, m_FileNamingIndex, 1);
										fileName47 = string.Concat(fileName47.Split(Path.GetInvalidFileNameChars())).Trim();
										if (fileName47 == "con" || fileName47 == "")
										{
											fileName47 = "Empty";
										}
										string fileName50 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName47 + ".html");
										funToExportInHTML(mapiMessage16, "MSG", fileName50);
									}
									if (MainFormCustom.m_Choosed == "MHT")
									{
										if (m_BoolSaveAttachment)
										{
											FunToSaveAttachment(mapiMessage16, fileName46, 1);
										}
										fileName47 = FunToReturnNameType(mapiMessage16, m_FileNamingIndex, 1);
										fileName47 = string.Concat(fileName47.Split(Path.GetInvalidFileNameChars())).Trim();
										if (fileName47 == "con" || fileName47 == "")
										{
											fileName47 = "Empty";
										}
										string fileName51 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName47 + ".mht");
										funToExportInMHT(mapiMessage16, "MSG", fileName51);
									}
									if (MainFormCustom.m_Choosed == "EML")
									{
										if (m_BoolSaveAttachment)
										{
											FunToSaveAttachment(mapiMessage16, fileName46, 1);
										}
										fileName47 = FunToReturnNameType(mapiMessage16, m_FileNamingIndex, 1);
										fileName47 = string.Concat(fileName47.Split(Path.GetInvalidFileNameChars())).Trim();
										if (fileName47 == "con" || fileName47 == "")
										{
											fileName47 = "Empty";
										}
										string fileName52 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName47 + ".eml");
										funToExportInEML(mapiMessage16, "MSG", fileName52);
									}
									if (MainFormCustom.m_Choosed == "MSG")
									{
										if (m_BoolSaveAttachment)
										{
											FunToSaveAttachment(mapiMessage16, fileName46, 1);
										}
										fileName47 = FunToReturnNameType(mapiMessage16, m_FileNamingIndex, 1);
										fileName47 = string.Concat(fileName47.Split(Path.GetInvalidFileNameChars())).Trim();
										if (fileName47 == "con" || fileName47 == "")
										{
											fileName47 = "Empty";
										}
										string fileName53 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName47 + ".msg");
										funToExportInMSG(mapiMessage16, "MSG", fileName53);
									}
									if (MainFormCustom.m_Choosed == "DOCX")
									{
										if (m_BoolSaveAttachment)
										{
											FunToSaveAttachment(mapiMessage16, fileName46, 1);
										}
										fileName47 = FunToReturnNameType(mapiMessage16, m_FileNamingIndex, 1);
										fileName47 = string.Concat(fileName47.Split(Path.GetInvalidFileNameChars())).Trim();
										if (fileName47 == "con" || fileName47 == "")
										{
											fileName47 = "Empty";
										}
										string fileName54 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName47 + ".docx");
										funToExportInDOCX(mapiMessage16, "MSG", fileName54);
									}
								}
							}
							catch (Exception ex34)
							{
								WriteLog(DateTime.Now.ToString() + "___" + ex34.Message + "\n" + ex34.StackTrace + "\n______________________________________\n\n\n");
								if (m_BoolLogReport)
								{
									WriteLogOuter(DateTime.Now.ToString() + "___" + ex34.Message + "\n______________________________________\n");
								}
							}
							num11++;
						}
						// The licensed usage total for EMLX rows is written after the loop when it
						// is above zero.
						if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File")) && num10 > 0)
						{
							RegistryKey localMachine10 = Registry.LocalMachine;
							RegistryKey registryKey19;
							RegistryKey registryKey20;
							if ((registryKey19 = localMachine10.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true)) == null)
							{
								registryKey19 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
							}
							registryKey20 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
							CForLaunchUp.m_UsedSize += num10;
							string text23 = CForLaunchUp.m_UsedSize.ToString();
							text23 = AesOperation.Encrypt(text23, funToIV(), funToAESKEY());
							registryKey19.SetValue("v12", text23);
							registryKey20.SetValue("v12", text23);
						}
					}
				}
				else if (MainFormCustom.m_ViewType == "MSG Folder" || MainFormCustom.m_ViewType == "MSG File")
				{
					// The MSG branch mirrors the EML and EMLX branches, and here each Tag is a
					// .msg path.
					if (!Directory.Exists(MainFormCustom.m_MainPath))
					{
						Directory.CreateDirectory(MainFormCustom.m_MainPath);
					}
					string fileName55 = MainFormCustom.m_MainPath + "\\Attachments";
					if (m_BoolSaveAttachment && !Directory.Exists(MainFormCustom.m_MainPath + "\\Attachments"))
					{
						Directory.CreateDirectory(MainFormCustom.m_MainPath + "\\Attachments");
					}
					// num12 collects file sizes and num13 counts rows for the MSG views.
					long num12 = 0L;
					int num13 = 1;
					if (MainFormCustom.m_Choosed == "PST")
					{
						string text24 = funToMakeDirAcceptable(MainFormCustom.m_MainPath + "\\" + MainFormCustom.m_ViewNode.Text + ".pst");
						if (text24.Length > 260 && !text24.Contains("\\\\?\\"))
						{
							text24 = "\\\\?\\" + text24;
						}
						m_LastCreatedPST = text24;
						m_PSDes = PersonalStorage.Create(m_LastCreatedPST, FileFormatVersion.Unicode);
						m_PSDes.Store.ChangeDisplayName(MainFormCustom.m_ViewNode.Text);
						FolderInfo rootFolder7 = m_PSDes.RootFolder;
						if (rootFolder7 != null)
						{
							FolderInfo folderInfo6 = rootFolder7.AddSubFolder(MainFormCustom.m_ViewNode.Text, true);
							foreach (DataGridViewRow dGV_Selected19 in MainFormCustom.m_DGV_Selected)
							{
								if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
								{
									if (num13 > 25)
									{
										break;
									}
								}
								else
								{
									FileInfo fileInfo10 = new FileInfo((string)dGV_Selected19.Tag);
									num12 += (int)fileInfo10.Length;
								}
								try
								{
									if (m_bool)
									{
										break;
									}
									progressBar1.Invoke((Action)delegate
									{
										progressBar1.Value = num13;
									});
									label1.Invoke((Action)delegate
									{
										label1.Text = "Exporting item No.- " + num13 + " of " + MainFormCustom.m_DGV_Selected.Count;
									});
									MsgLoadOptions loadOptions4 = new MsgLoadOptions();
									// The .msg file is loaded with default MsgLoadOptions.
									MapiMessage mapiMessage17 = MapiMessage.Load((string)dGV_Selected19.Tag, loadOptions4);
									try
									{
										if (m_BoolFilterFrom || m_BoolFilterTo)
										{
											if (funToFilterDate(mapiMessage17, "mapi"))
											{
												folderInfo6.AddMessage(mapiMessage17);
											}
										}
										else
										{
											folderInfo6.AddMessage(mapiMessage17);
										}
									}
									catch (Exception ex35)
									{
										WriteLog(DateTime.Now.ToString() + "___" + ex35.Message + "\n" + ex35.StackTrace + "\n______________________________________\n\n\n");
										if (m_BoolLogReport)
										{
											WriteLogOuter(DateTime.Now.ToString() + "___" + ex35.Message + "\n______________________________________\n");
										}
									}
								}
								catch (Exception ex36)
								{
									WriteLog(DateTime.Now.ToString() + "___" + ex36.Message + "\n" + ex36.StackTrace + "\n______________________________________\n\n\n");
									if (m_BoolLogReport)
									{
										WriteLogOuter(DateTime.Now.ToString() + "___" + ex36.Message + "\n______________________________________\n");
									}
								}
								num13++;
							}
						}
						if (m_PSDes != null)
						{
							m_PSDes.Dispose();
						}
						// The usage total is written after the PST has been closed.
						if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File")) && num12 > 0)
						{
							RegistryKey localMachine11 = Registry.LocalMachine;
							RegistryKey registryKey21;
							RegistryKey registryKey22;
							if ((registryKey21 = localMachine11.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true)) == null)
							{
								registryKey21 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
							}
							registryKey22 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
							CForLaunchUp.m_UsedSize += num12;
							string text25 = CForLaunchUp.m_UsedSize.ToString();
							text25 = AesOperation.Encrypt(text25, funToIV(), funToAESKEY());
							registryKey21.SetValue("v12", text25);
							registryKey22.SetValue("v12", text25);
						}
					}
					else if (MainFormCustom.m_Choosed == "MBOX")
					{
						string text26 = funToMakeDirAcceptable(MainFormCustom.m_MainPath + "\\" + MainFormCustom.m_ViewNode.Text + ".mbox");
						if (text26.Length > 260 && !text26.Contains("\\\\?\\"))
						{
							text26 = "\\\\?\\" + text26;
						}
						// The MBOX writer for MSG sources is disposed after the loop and before
						// the usage update.
						MboxrdStorageWriter mboxrdStorageWriter7 = new MboxrdStorageWriter(text26, false);
						foreach (DataGridViewRow dGV_Selected20 in MainFormCustom.m_DGV_Selected)
						{
							if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
							{
								if (num13 > 25)
								{
									break;
								}
							}
							else
							{
								FileInfo fileInfo11 = new FileInfo((string)dGV_Selected20.Tag);
								num12 += (int)fileInfo11.Length;
							}
							try
							{
								if (m_bool)
								{
									break;
								}
								progressBar1.Invoke((Action)delegate
								{
									progressBar1.Value = num13;
								});
								label1.Invoke((Action)delegate
								{
									label1.Text = "Exporting item No.- " + num13 + " of " + MainFormCustom.m_DGV_Selected.Count;
								});
								MsgLoadOptions loadOptions5 = new MsgLoadOptions();
								// The MSG file is loaded and, after filtering, converted to a
								// MailMessage for the writer.
								MapiMessage mapiMessage18 = MapiMessage.Load((string)dGV_Selected20.Tag, loadOptions5);
								try
								{
									if (m_BoolFilterFrom || m_BoolFilterTo)
									{
										if (funToFilterDate(mapiMessage18, "mapi"))
										{
											MailConversionOptions options37 = new MailConversionOptions
											{
												KeepOriginalEmailAddresses = true,
												PreserveRtfContent = true
											};
											mboxrdStorageWriter7.WriteMessage(mapiMessage18.ToMailMessage(options37));
										}
									}
									else
									{
										MailConversionOptions options38 = new MailConversionOptions
										{
											KeepOriginalEmailAddresses = true,
											PreserveRtfContent = true
										};
										mboxrdStorageWriter7.WriteMessage(mapiMessage18.ToMailMessage(options38));
									}
								}
								catch (Exception ex37)
								{
									WriteLog(DateTime.Now.ToString() + "___" + ex37.Message + "\n" + ex37.StackTrace + "\n______________________________________\n\n\n");
									if (m_BoolLogReport)
									{
										WriteLogOuter(DateTime.Now.ToString() + "___" + ex37.Message + "\n______________________________________\n");
									}
								}
							}
							catch (Exception ex38)
							{
								WriteLog(DateTime.Now.ToString() + "___" + ex38.Message + "\n" + ex38.StackTrace + "\n______________________________________\n\n\n");
								if (m_BoolLogReport)
								{
									WriteLogOuter(DateTime.Now.ToString() + "___" + ex38.Message + "\n______________________________________\n");
								}
							}
							num13++;
						}
						mboxrdStorageWriter7.Dispose();
						if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File")) && num12 > 0)
						{
							RegistryKey localMachine12 = Registry.LocalMachine;
							RegistryKey registryKey23;
							RegistryKey registryKey24;
							if ((registryKey23 = localMachine12.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true)) == null)
							{
								registryKey23 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
							}
							registryKey24 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
							CForLaunchUp.m_UsedSize += num12;
							string text27 = CForLaunchUp.m_UsedSize.ToString();
							text27 = AesOperation.Encrypt(text27, funToIV(), funToAESKEY());
							registryKey23.SetValue("v12", text27);
							registryKey24.SetValue("v12", text27);
						}
					}
					else
					{
						string fileName56 = "";
						// Per-file output for MSG sources; each row is loaded and then exported
						// under the same naming rules.
						foreach (DataGridViewRow dGV_Selected21 in MainFormCustom.m_DGV_Selected)
						{
							if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
							{
								if (num13 > 25)
								{
									break;
								}
							}
							else
							{
								FileInfo fileInfo12 = new FileInfo((string)dGV_Selected21.Tag);
								num12 += (int)fileInfo12.Length;
							}
							try
							{
								if (m_bool)
								{
									break;
								}
								progressBar1.Invoke((Action)delegate
								{
									progressBar1.Value = num13;
								});
								label1.Invoke((Action)delegate
								{
									label1.Text = "Exporting item No.- " + num13 + " of " + MainFormCustom.m_DGV_Selected.Count;
								});
								MsgLoadOptions loadOptions6 = new MsgLoadOptions();
								// Loading uses default options, as in the other MSG targets.
								MapiMessage mapiMessage19 = MapiMessage.Load((string)dGV_Selected21.Tag, loadOptions6);
								bool flag7 = true;
								flag7 = ((!m_BoolFilterFrom && !m_BoolFilterTo) || funToFilterDate(mapiMessage19, "mapi"));
								if (flag7)
								{
									if (MainFormCustom.m_Choosed == "PDF")
									{
										if (m_BoolSaveAttachment)
										{
											FunToSaveAttachment(mapiMessage19, fileName55, 1);
										}
										fileName56 = FunToReturnNameType(mapiMessage19, m_FileNamingIndex, 1);
										fileName56 = string.Concat(fileName56.Split(Path.GetInvalidFileNameChars())).Trim();
										if (fileName56 == "con" || fileName56 == "")
										{
											fileName56 = "Empty";
										}
										string fileName57 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName56 + ".pdf");
										funToExportInPDF(mapiMessage19, "MSG", fileName57);
									}
									if (MainFormCustom.m_Choosed == "DOC")
									{
										if (m_BoolSaveAttachment)
										{
											FunToSaveAttachment(mapiMessage19, fileName55, 1);
										}
										fileName56 = FunToReturnNameType(mapiMessage19, m_FileNamingIndex, 1);
										fileName56 = string.Concat(fileName56.Split(Path.GetInvalidFileNameChars())).Trim();
										if (fileName56 == "con" || fileName56 == "")
										{
											fileName56 = "Empty";
										}
										string fileName58 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName56 + ".doc");
										funToExportInDOC(mapiMessage19, "MSG", fileName58);
									}
									if (MainFormCustom.m_Choosed == "HTML")
									{
										if (m_BoolSaveAttachment)
										{
											FunToSaveAttachment(mapiMessage19, fileName55, 1);
										}
										fileName56 = FunToReturnNameType(mapiMessage19, m_FileNamingIndex, 1);
										fileName56 = string.Concat(fileName56.Split(Path.GetInvalidFileNameChars())).Trim();
										if (fileName56 == "con" || fileName56 == "")
										{
											fileName56 = "Empty";
										}
										string fileName59 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName56 + ".html");
										funToExportInHTML(mapiMessage19, "MSG", fileName59);
									}
									if (MainFormCustom.m_Choosed == "MHT")
									{
										if (m_BoolSaveAttachment)
										{
											FunToSaveAttachment(mapiMessage19, fileName55, 1);
										}
										fileName56 = FunToReturnNameType(mapiMessage19, m_FileNamingIndex, 1);
										fileName56 = string.Concat(fileName56.Split(Path.GetInvalidFileNameChars())).Trim();
										if (fileName56 == "con" || fileName56 == "")
										{
											fileName56 = "Empty";
										}
										string fileName60 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName56 + ".mht");
										funToExportInMHT(mapiMessage19, "MSG", fileName60);
									}
									if (MainFormCustom.m_Choosed == "EML")
									{
										if (m_BoolSaveAttachment)
										{
											FunToSaveAttachment(mapiMessage19, fileName55, 1);
										}
										fileName56 = FunToReturnNameType(mapiMessage19, m_FileNamingIndex, 1);
										fileName56 = string.Concat(fileName56.Split(Path.GetInvalidFileNameChars())).Trim();
										if (fileName56 == "con" || fileName56 == "")
										{
											fileName56 = "Empty";
										}
										string fileName61 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName56 + ".eml");
										funToExportInEML(mapiMessage19, "MSG", fileName61);
									}
									if (MainFormCustom.m_Choosed == "MSG")
									{
										if (m_BoolSaveAttachment)
										{
											FunToSaveAttachment(mapiMessage19, fileName55, 1);
										}
										fileName56 = FunToReturnNameType(mapiMessage19, m_FileNamingIndex, 1);
										fileName56 = string.Concat(fileName56.Split(Path.GetInvalidFileNameChars())).Trim();
										if (fileName56 == "con" || fileName56 == "")
										{
											fileName56 = "Empty";
										}
										string fileName62 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName56 + ".msg");
										funToExportInMSG(mapiMessage19, "MSG", fileName62);
									}
									if (MainFormCustom.m_Choosed == "DOCX")
									{
										if (m_BoolSaveAttachment)
										{
											FunToSaveAttachment(mapiMessage19, fileName55, 1);
										}
										fileName56 = FunToReturnNameType(mapiMessage19, m_FileNamingIndex, 1);
										fileName56 = string.Concat(fileName56.Split(Path.GetInvalidFileNameChars())).Trim();
										if (fileName56 == "con" || fileName56 == "")
										{
											fileName56 = "Empty";
										}
										string fileName63 = FunToReturnAcceptedPath(MainFormCustom.m_MainPath + "\\" + fileName56 + ".docx");
										funToExportInDOCX(mapiMessage19, "MSG", fileName63);
									}
								}
							}
							catch (Exception ex39)
							{
								WriteLog(DateTime.Now.ToString() + "___" + ex39.Message + "\n" + ex39.StackTrace + "\n______________________________________\n\n\n");
								if (m_BoolLogReport)
								{
									WriteLogOuter(DateTime.Now.ToString() + "___" + ex39.Message + "\n______________________________________\n");
								}
							}
							num13++;
						}
						// The last usage write covers the MSG per-file target.
						if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File")) && num12 > 0)
						{
							RegistryKey localMachine13 = Registry.LocalMachine;
							RegistryKey registryKey25;
							RegistryKey registryKey26;
							if ((registryKey25 = localMachine13.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true)) == null)
							{
								registryKey25 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
							}
							registryKey26 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
							CForLaunchUp.m_UsedSize += num12;
							string text28 = CForLaunchUp.m_UsedSize.ToString();
							text28 = AesOperation.Encrypt(text28, funToIV(), funToAESKEY());
							registryKey25.SetValue("v12", text28);
							registryKey26.SetValue("v12", text28);
						}
					}
				}
				// Once a branch finishes, m_bool decides which final message is shown; the button
				// changes to Done in both cases.
				if (m_bool)
				{
					label1.Invoke((Action)delegate
					{
						label1.Text = "Data export aborted by the user.";
					});
					button1.Invoke((Action)delegate
					{
						button1.Text = "Done";
					});
					// With no rows selected, Maximum is 0, so it is raised to 1 first and setting
					// Value to Maximum then shows a full bar instead of an empty one. Example: 0
					// selected rows give Maximum 1 and Value 1.
					if (progressBar1.Maximum == 0)
					{
						progressBar1.Invoke((Action)delegate
						{
							progressBar1.Maximum = 1;
						});
						progressBar1.Invoke((Action)delegate
						{
							progressBar1.Value = progressBar1.Maximum;
						});
					}
					else
					{
						progressBar1.Invoke((Action)delegate
						{
							progressBar1.Value = progressBar1.Maximum;
						});
					}
				}
				else
				{
					// "Export Completed." is shown even when rows failed or were skipped; those
					// show up only in the logs.
					label1.Invoke((Action)delegate
					{
						label1.Text = "Export Completed.";
					});
					button1.Invoke((Action)delegate
					{
						button1.Text = "Done";
					});
					if (progressBar1.Maximum == 0)
					{
						progressBar1.Invoke((Action)delegate
						{
							progressBar1.Maximum = 1;
						});
						progressBar1.Invoke((Action)delegate
						{
							progressBar1.Value = progressBar1.Maximum;
						});
					}
					else
					{
						progressBar1.Invoke((Action)delegate
						{
							progressBar1.Value = progressBar1.Maximum;
						});
					}
				}
			}
			catch (Exception ex40)
			{
				// Errors outside the per-branch handlers end up here, for instance in the licence
				// step, the first UI updates, or the EML, EMLX and MSG branches outside their row
				// handlers. The progress bar is left where it stopped.
				label1.Invoke((Action)delegate
				{
					label1.Text = "Data export stopped due to an error.";
				});
				button1.Invoke((Action)delegate
				{
					button1.Text = "Done";
				});
				// The error is logged with its stack trace, and a shorter line goes to the outer
				// report when m_BoolLogReport is set.
				WriteLog(DateTime.Now.ToString() + "___" + ex40.Message + "\n" + ex40.StackTrace + "\n______________________________________\n\n\n");
				if (m_BoolLogReport)
				{
					WriteLogOuter(DateTime.Now.ToString() + "___" + ex40.Message + "\n______________________________________\n");
				}
			}
		}
	}
}
