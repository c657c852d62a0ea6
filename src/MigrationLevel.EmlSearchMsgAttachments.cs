/*
 * Extracts file attachments from EML, EMLX and MSG messages into output folders that mirror a tree
 * node's path under MainFormCustom.m_MainPath, and reports progress through form controls. Each
 * method turns the node's FullPath into a destination directory, has strToCreateDirectory create
 * the output folder, then loads each message with Aspose.Email and saves the attachments that pass
 * the ExtractAttachments extension filter. In free or expired mode each file loop stops at item
 * 25. Otherwise the file sizes are summed, added to CForLaunchUp.m_UsedSize, and the encrypted
 * total is written to two registry keys. ExportRecursiveMSGFolder builds the root path and hands
 * off to ExportRecurseMSGFolder, which walks child nodes recursively.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Mapi;
using Microsoft.Win32;

namespace BelsaNor;

public partial class MigrationLevel : Form
{
	/// <summary>
	/// Handles one node whose Tag is a FolderIdGetSet holding a ready-made list of EML file paths
	/// in files. Nested try/catch levels log failures and keep going, so a bad attachment or file
	/// does not stop the rest of the folder.
	/// </summary>
	public void ExportSearchEMLFolder(TreeNode tr)
	{
		// Sums the sizes of the files processed, but only outside free or expired mode; it is read
		// once after the loop to decide on the registry update.
		long usedBytes = 0L;
		try
		{
			FolderIdGetSet folderIdGetSet = (FolderIdGetSet)tr.Tag;
			// Only the node path loses its colons; m_MainPath keeps its own. For example, "D:\Out"
			// plus FullPath "C:\Mail\Inbox" gives "D:\Out\C\Mail\Inbox", which splits into "D:",
			// "Out", "C", "Mail", "Inbox" and is rejoined below.
			string[] parts = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
			string destDir = "";
			foreach (string part in parts)
			{
				// Empty segments come from leading or doubled backslashes. A leading "\\server"
				// splits into "", "", "server"; the first two leave destDir as "\", and the join
				// below turns it into "\\server". Empty segments after that are dropped.
				if (part == "")
				{
					if (destDir == "" || destDir == "\\")
						destDir = "\\";
				}
				else if (destDir == "")
				{
					// Trim strips spaces around each segment, so "Inbox " and "Inbox" map to the
					// same directory name.
					destDir = part.Trim();
				}
				else
				{
					destDir = destDir + "\\" + part.Trim();
				}
			}
			// The rebuilt path goes through funToMakeDirAcceptable before it is used for the
			// output folder.
			destDir = funToMakeDirAcceptable(destDir);
			try
			{
				// Control.Invoke runs each UI update on the control's owning thread, so this
				// method can run off the UI thread.
				labelMigratingFolder.Invoke((Action)delegate
				{
					labelMigratingFolder.Text = tr.FullPath;
				});
				labelMigratingFolder.Invoke((Action)delegate
				{
					toolTip1.SetToolTip(labelMigratingFolder, tr.FullPath);
				});
				string outDir = "";
				// The file count sets the progress maximum and the label text, and it is passed to
				// strToCreateDirectory along with the destination.
				int totalCount = folderIdGetSet.files.Length;
				outDir = strToCreateDirectory(destDir, totalCount);
				// itemNo starts at 1 so that it matches the label's "item No." and the progress
				// value. It is incremented after every file, including files that failed.
				int itemNo = 1;
				progressBar1.Invoke((Action)delegate
				{
					progressBar1.Maximum = totalCount;
				});
				string[] files = folderIdGetSet.files;
				foreach (string filePath in files)
				{
					try
					{
						// m_bool is checked before each file; once it is true, no further file in
						// this folder is processed.
						if (m_bool)
						{
							break;
						}
						// In free or expired mode the check happens before the item is processed.
						// Items 1 to 24 are handled and the loop stops at 25, and no size is
						// counted.
						if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
						{
							if (itemNo >= 25)
							{
								break;
							}
						}
						else
						{
							FileInfo fileInfo = new FileInfo(filePath);
							// Adds this file's length in bytes to the running size before the
							// message is loaded, so the size is counted even if loading fails.
							usedBytes += (int)fileInfo.Length;
						}
						// itemNo never exceeds totalCount here, because the loop runs at most once
						// per file.
						progressBar1.Invoke((Action)delegate
						{
							progressBar1.Value = itemNo;
						});
						label1.Invoke((Action)delegate
						{
							label1.Text = "Extracting item No.- " + itemNo + " of " + totalCount;
						});
						EmlLoadOptions emlLoadOptions = new EmlLoadOptions();
						// Tells Aspose to keep TNEF attachments when it loads the EML.
						emlLoadOptions.PreserveTnefAttachments = true;
						string loadPath = filePath;
						// A path longer than 248 characters gets the "\\?\" extended-length
						// prefix, unless it already contains one, so the load is not held to the
						// classic Windows path length limit. For example, a 300-character "C:\..."
						// path becomes "\\?\C:\...".
						if (loadPath.Length > 248 && !loadPath.Contains("\\\\?\\"))
						{
							loadPath = "\\\\?\\" + loadPath;
						}
						// Only the Attachments collection of the loaded MapiMessage is used; the
						// message object itself is not kept.
						MapiAttachmentCollection attachments = MapiMessage.Load(loadPath, emlLoadOptions).Attachments;
						if (attachments.Count != 0)
						{
							foreach (MapiAttachment attachment in attachments)
							{
								// An attachment with no long file name is skipped even if it has
								// data, because that name is the basis of the output file name.
								if (string.IsNullOrEmpty(attachment.LongFileName))
								{
									continue;
								}
								// There are three modes. With the filter off, every named
								// attachment is saved. In include mode, only names whose extension
								// matches an m_ExtFilter entry are saved. In exclude mode, every
								// name except those is saved.
								if (ExtractAttachments.m_BoolFilter)
								{
									if (ExtractAttachments.m_BoolInclude)
									{
										bool matched = false;
										// The loop does not stop at the first match; matched ends
										// up true if any entry equals GetExtension of the name,
										// compared case-insensitively under the current culture.
										foreach (string ext in ExtractAttachments.m_ExtFilter)
										{
											if (GetExtension(attachment.LongFileName).Equals(ext, StringComparison.CurrentCultureIgnoreCase))
											{
												matched = true;
											}
										}
										if (matched)
										{
											try
											{
												string fileName = attachment.LongFileName;
												// Each character that Path.GetInvalidFileNameChars
												// reports is replaced with '_'. For example,
												// "a:b?.pdf" becomes "a_b_.pdf" on Windows, where
												// ':' and '?' are invalid.
												char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
												foreach (char oldChar in invalidFileNameChars)
												{
													if (fileName.Contains(oldChar))
													{
														fileName = fileName.Replace(oldChar, '_');
													}
												}
												// An attachment with no BinaryData is not written.
												if (attachment.BinaryData != null)
												{
													// The output path is outDir plus the cleaned name,
													// and the literal "MSG" is the second argument. This
													// is the same call as in the other two branches.
													FunToSaveAttachmentUnique(outDir + "\\" + fileName, "MSG", attachment);
												}
											}
											catch (Exception ex)
											{
												// A failure saving one attachment is logged, and the
												// loop moves on to the next attachment of the same
												// message.
												WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
											}
										}
									}
									else
									{
										// Exclude mode starts from allowed and drops the
										// attachment when any m_ExtFilter entry matches its
										// extension.
										bool allowed = true;
										foreach (string ext in ExtractAttachments.m_ExtFilter)
										{
											if (GetExtension(attachment.LongFileName).Equals(ext, StringComparison.CurrentCultureIgnoreCase))
											{
												allowed = false;
											}
										}
										if (allowed)
										{
											try
											{
												string fileName = attachment.LongFileName;
												char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
												foreach (char oldChar in invalidFileNameChars)
												{
													if (fileName.Contains(oldChar))
													{
														fileName = fileName.Replace(oldChar, '_');
													}
												}
												if (attachment.BinaryData != null)
												{
													FunToSaveAttachmentUnique(outDir + "\\" + fileName, "MSG", attachment);
												}
											}
											catch (Exception ex)
											{
												WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
											}
										}
									}
								}
								else
								{
									// With no filter, every attachment that has a long file name
									// reaches the save step.
									try
									{
										string fileName = attachment.LongFileName;
										char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
										foreach (char oldChar in invalidFileNameChars)
										{
											if (fileName.Contains(oldChar))
											{
												fileName = fileName.Replace(oldChar, '_');
											}
										}
										if (attachment.BinaryData != null)
										{
											FunToSaveAttachmentUnique(outDir + "\\" + fileName, "MSG", attachment);
										}
									}
									catch (Exception ex)
									{
										WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
									}
								}
							}
						}
					}
					catch (Exception ex)
					{
						// A failure in the per-file work, such as a load error, is logged here;
						// itemNo still advances, so the progress count stays aligned with the file
						// list.
						WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
					}
					itemNo++;
				}
				// The registry is updated only when the run is neither free nor expired,
				// m_ViewType is one of the six listed EML, MSG or EMLX folder or file views, and
				// at least one byte was counted.
				if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File")) && usedBytes > 0)
				{
					// The LocalMachine key is tried under SOFTWARE\Microsoft first; if OpenSubKey
					// returns null there, the WOW6432Node path is tried.
					RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", writable: true);
					if (registryKey == null)
					{
						registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", writable: true);
					}
					RegistryKey registryKey2 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", writable: true);
					// m_UsedSize is a static running total, so each call adds its own bytes and
					// the stored value covers all calls so far, not just this folder.
					CForLaunchUp.m_UsedSize += usedBytes;
					string encryptedSize = CForLaunchUp.m_UsedSize.ToString();
					// The total is converted to decimal text and encrypted with
					// AesOperation.Encrypt using the values from funToIV and funToAESKEY.
					encryptedSize = AesOperation.Encrypt(encryptedSize, funToIV(), funToAESKEY());
					// The same encrypted string is stored as "v12" under both the LocalMachine key
					// and the CurrentUser key.
					registryKey.SetValue("v12", encryptedSize);
					registryKey2.SetValue("v12", encryptedSize);
				}
			}
			catch (Exception ex)
			{
				// This catch covers the UI updates, the file loop setup and the registry write.
				WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
			}
		}
		catch (Exception ex)
		{
			// The outer catch covers the Tag cast and the path building that come before the inner
			// try.
			WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
		}
	}

	/// <summary>
	/// Follows the same steps as ExportSearchEMLFolder, but loads each listed file as EMLX through
	/// EmlxLoadOptions.
	/// </summary>
	public void ExportSearchEMLXFolder(TreeNode tr)
	{
		// Sums the sizes of processed files outside free or expired mode, for the registry update
		// after the loop.
		long usedBytes = 0L;
		try
		{
			FolderIdGetSet folderIdGetSet = (FolderIdGetSet)tr.Tag;
			// The destination path is built the same way as in the EML method: the node path loses
			// its colons, and empty segments are collapsed except for a leading "\\" prefix.
			string[] parts = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
			string destDir = "";
			foreach (string part in parts)
			{
				if (part == "")
				{
					if (destDir == "" || destDir == "\\")
						destDir = "\\";
				}
				else if (destDir == "")
				{
					destDir = part.Trim();
				}
				else
				{
					destDir = destDir + "\\" + part.Trim();
				}
			}
			destDir = funToMakeDirAcceptable(destDir);
			try
			{
				labelMigratingFolder.Invoke((Action)delegate
				{
					labelMigratingFolder.Text = tr.FullPath;
				});
				labelMigratingFolder.Invoke((Action)delegate
				{
					toolTip1.SetToolTip(labelMigratingFolder, tr.FullPath);
				});
				string outDir = "";
				int totalCount = folderIdGetSet.files.Length;
				outDir = strToCreateDirectory(destDir, totalCount);
				int itemNo = 1;
				progressBar1.Invoke((Action)delegate
				{
					progressBar1.Maximum = totalCount;
				});
				string[] files = folderIdGetSet.files;
				// The same stop conditions apply here: m_bool ends the loop, and free or expired
				// mode stops at item 25, so at most 24 files are handled.
				foreach (string filePath in files)
				{
					try
					{
						if (m_bool)
						{
							break;
						}
						if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
						{
							if (itemNo >= 25)
							{
								break;
							}
						}
						else
						{
							FileInfo fileInfo = new FileInfo(filePath);
							usedBytes += (int)fileInfo.Length;
						}
						progressBar1.Invoke((Action)delegate
						{
							progressBar1.Value = itemNo;
						});
						label1.Invoke((Action)delegate
						{
							label1.Text = "Extracting item No.- " + itemNo + " of " + totalCount;
						});
						EmlxLoadOptions emlxLoadOptions = new EmlxLoadOptions();
						// Asks Aspose to keep embedded messages in their original format when it
						// loads the EMLX.
						emlxLoadOptions.PreserveEmbeddedMessageFormat = true;
						string loadPath = filePath;
						// Paths over 248 characters get the "\\?\" prefix unless one is already
						// present.
						if (loadPath.Length > 248 && !loadPath.Contains("\\\\?\\"))
						{
							loadPath = "\\\\?\\" + loadPath;
						}
						MapiAttachmentCollection attachments = MapiMessage.Load(loadPath, emlxLoadOptions).Attachments;
						if (attachments.Count != 0)
						{
							foreach (MapiAttachment attachment in attachments)
							{
								if (string.IsNullOrEmpty(attachment.LongFileName))
								{
									continue;
								}
								// The same include, exclude or no-filter choice is made from
								// ExtractAttachments as in the EML method.
								if (ExtractAttachments.m_BoolFilter)
								{
									if (ExtractAttachments.m_BoolInclude)
									{
										bool matched = false;
										foreach (string ext in ExtractAttachments.m_ExtFilter)
										{
											if (GetExtension(attachment.LongFileName).Equals(ext, StringComparison.CurrentCultureIgnoreCase))
											{
												matched = true;
											}
										}
										if (matched)
										{
											try
											{
												string fileName = attachment.LongFileName;
												char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
												foreach (char oldChar in invalidFileNameChars)
												{
													if (fileName.Contains(oldChar))
													{
														fileName = fileName.Replace(oldChar, '_');
													}
												}
												if (attachment.BinaryData != null)
												{
													FunToSaveAttachmentUnique(outDir + "\\" + fileName, "MSG", attachment);
												}
											}
											catch (Exception ex)
											{
												WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
											}
										}
									}
									else
									{
										bool allowed = true;
										foreach (string ext in ExtractAttachments.m_ExtFilter)
										{
											if (GetExtension(attachment.LongFileName).Equals(ext, StringComparison.CurrentCultureIgnoreCase))
											{
												allowed = false;
											}
										}
										if (allowed)
										{
											try
											{
												string fileName = attachment.LongFileName;
												char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
												foreach (char oldChar in invalidFileNameChars)
												{
													if (fileName.Contains(oldChar))
													{
														fileName = fileName.Replace(oldChar, '_');
													}
												}
												if (attachment.BinaryData != null)
												{
													FunToSaveAttachmentUnique(outDir + "\\" + fileName, "MSG", attachment);
												}
											}
											catch (Exception ex)
											{
												WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
											}
										}
									}
								}
								else
								{
									try
									{
										string fileName = attachment.LongFileName;
										char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
										foreach (char oldChar in invalidFileNameChars)
										{
											if (fileName.Contains(oldChar))
											{
												fileName = fileName.Replace(oldChar, '_');
											}
										}
										if (attachment.BinaryData != null)
										{
											FunToSaveAttachmentUnique(outDir + "\\" + fileName, "MSG", attachment);
										}
									}
									catch (Exception ex)
									{
										WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
									}
								}
							}
						}
					}
					catch (Exception ex)
					{
						// A per-file failure is logged, and the loop continues with the next file.
						WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
					}
					itemNo++;
				}
				// The registry update rules are the same: not free or expired, one of the six view
				// types, and a positive byte count.
				if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File")) && usedBytes > 0)
				{
					RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", writable: true);
					if (registryKey == null)
					{
						registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", writable: true);
					}
					RegistryKey registryKey2 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", writable: true);
					CForLaunchUp.m_UsedSize += usedBytes;
					string encryptedSize = CForLaunchUp.m_UsedSize.ToString();
					encryptedSize = AesOperation.Encrypt(encryptedSize, funToIV(), funToAESKEY());
					registryKey.SetValue("v12", encryptedSize);
					registryKey2.SetValue("v12", encryptedSize);
				}
			}
			catch (Exception ex)
			{
				WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
			}
		}
		catch (Exception ex)
		{
			WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
		}
	}

	/// <summary>
	/// Builds the destination root for a folder tree from m_MainPath and the node's FullPath, then
	/// passes it with the node to ExportRecurseMSGFolder, which does the work.
	/// </summary>
	public void ExportRecursiveMSGFolder(TreeNode tr, string path)
	{
		try
		{
			// For example, m_MainPath "D:\Out" and FullPath "C:\PST\Inbox" give
			// "D:\Out\C\PST\Inbox" once the colon is removed and the segments are rejoined.
			string[] parts = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
			string dDir = "";
			foreach (string part in parts)
			{
				if (part == "")
				{
					if (dDir == "" || dDir == "\\")
						dDir = "\\";
				}
				else if (dDir == "")
				{
					dDir = part.Trim();
				}
				else
				{
					dDir = dDir + "\\" + part.Trim();
				}
			}
			dDir = funToMakeDirAcceptable(dDir);
			ExportRecurseMSGFolder(dDir, tr);
		}
		catch (Exception ex)
		{
			WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
		}
	}

	/// <summary>
	/// Unlike the EML and EMLX methods, this one lists the .msg files on disk from the
	/// FolderIdGetSet.Path of each node, instead of using a stored file list. It then recurses into
	/// every child node. Each level's output directory is dDir plus the last segment of the child's
	/// Path.
	/// </summary>
	public void ExportRecurseMSGFolder(string dDir, TreeNode tr)
	{
		// usedBytes is local to each call, so every folder in the tree makes its own registry
		// update, and m_UsedSize accumulates across them.
		long usedBytes = 0L;
		try
		{
			// A node whose StateImageIndex is not 1 or 2 has no files of its own exported, but its
			// children are still visited below.
			if (tr.StateImageIndex == 1 || tr.StateImageIndex == 2)
			{
				FolderIdGetSet objSubNode = (FolderIdGetSet)tr.Tag;
				labelMigratingFolder.Invoke((Action)delegate
				{
					labelMigratingFolder.Text = objSubNode.Path;
				});
				labelMigratingFolder.Invoke((Action)delegate
				{
					toolTip1.SetToolTip(labelMigratingFolder, objSubNode.Path);
				});
				string outDir = "";
				// Directory.GetFiles with this pattern searches only the top directory. On Windows
				// a three-letter extension pattern also matches longer extensions that begin with
				// "msg".
				string searchPattern = "*.msg";
				int totalCount = Directory.GetFiles(objSubNode.Path, searchPattern).Length;
				outDir = strToCreateDirectory(dDir, totalCount);
				// Counting starts at 1, matching the progress bar and the label text.
				int itemNo = 1;
				progressBar1.Invoke((Action)delegate
				{
					progressBar1.Maximum = totalCount;
				});
				string[] files = Directory.GetFiles(objSubNode.Path, searchPattern);
				foreach (string filePath in files)
				{
					try
					{
						if (m_bool)
						{
							break;
						}
						// In free or expired mode the loop stops at item 25 in each folder.
						// Because the limit is checked per call, every folder in the tree gets up
						// to 24 items.
						if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
						{
							if (itemNo >= 25)
							{
								break;
							}
						}
						else
						{
							FileInfo fileInfo = new FileInfo(filePath);
							usedBytes += (int)fileInfo.Length;
						}
						progressBar1.Invoke((Action)delegate
						{
							progressBar1.Value = itemNo;
						});
						label1.Invoke((Action)delegate
						{
							label1.Text = "Extracting item No.- " + itemNo + " of " + totalCount;
						});
						// Default MsgLoadOptions are used, with no preservation flags set as in
						// the EML and EMLX methods.
						MsgLoadOptions msgLoadOptions = new MsgLoadOptions();
						string loadPath = filePath;
						// Long paths get the "\\?\" prefix on the same 248-character rule.
						if (loadPath.Length > 248 && !loadPath.Contains("\\\\?\\"))
						{
							loadPath = "\\\\?\\" + loadPath;
						}
						MapiAttachmentCollection attachments = MapiMessage.Load(loadPath, msgLoadOptions).Attachments;
						if (attachments.Count != 0)
						{
							foreach (MapiAttachment attachment in attachments)
							{
								if (string.IsNullOrEmpty(attachment.LongFileName))
								{
									continue;
								}
								if (ExtractAttachments.m_BoolFilter)
								{
									if (ExtractAttachments.m_BoolInclude)
									{
										bool matched = false;
										foreach (string ext in ExtractAttachments.m_ExtFilter)
										{
											if (GetExtension(attachment.LongFileName).Equals(ext, StringComparison.CurrentCultureIgnoreCase))
											{
												matched = true;
											}
										}
										if (matched)
										{
											try
											{
												string fileName = attachment.LongFileName;
												char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
												foreach (char oldChar in invalidFileNameChars)
												{
													if (fileName.Contains(oldChar))
													{
														fileName = fileName.Replace(oldChar, '_');
													}
												}
												if (attachment.BinaryData != null)
												{
													FunToSaveAttachmentUnique(outDir + "\\" + fileName, "MSG", attachment);
												}
											}
											catch (Exception ex)
											{
												WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
											}
										}
									}
									else
									{
										bool allowed = true;
										foreach (string ext in ExtractAttachments.m_ExtFilter)
										{
											if (GetExtension(attachment.LongFileName).Equals(ext, StringComparison.CurrentCultureIgnoreCase))
											{
												allowed = false;
											}
										}
										if (allowed)
										{
											try
											{
												string fileName = attachment.LongFileName;
												char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
												foreach (char oldChar in invalidFileNameChars)
												{
													if (fileName.Contains(oldChar))
													{
														fileName = fileName.Replace(oldChar, '_');
													}
												}
												if (attachment.BinaryData != null)
												{
													FunToSaveAttachmentUnique(outDir + "\\" + fileName, "MSG", attachment);
												}
											}
											catch (Exception ex)
											{
												WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
											}
										}
									}
								}
								else
								{
									try
									{
										string fileName = attachment.LongFileName;
										char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
										foreach (char oldChar in invalidFileNameChars)
										{
											if (fileName.Contains(oldChar))
											{
												fileName = fileName.Replace(oldChar, '_');
											}
										}
										if (attachment.BinaryData != null)
										{
											FunToSaveAttachmentUnique(outDir + "\\" + fileName, "MSG", attachment);
										}
									}
									catch (Exception ex)
									{
										WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
									}
								}
							}
						}
					}
					catch (Exception ex)
					{
						WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
					}
					itemNo++;
				}
				// The registry update runs per folder, only for positive byte counts, and only
				// under the same license and view type conditions.
				if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File")) && usedBytes > 0)
				{
					RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", writable: true);
					if (registryKey == null)
					{
						registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", writable: true);
					}
					RegistryKey registryKey2 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", writable: true);
					CForLaunchUp.m_UsedSize += usedBytes;
					string encryptedSize = CForLaunchUp.m_UsedSize.ToString();
					encryptedSize = AesOperation.Encrypt(encryptedSize, funToIV(), funToAESKEY());
					registryKey.SetValue("v12", encryptedSize);
					registryKey2.SetValue("v12", encryptedSize);
				}
			}
			// A leaf node ends the recursion here.
			if (tr.Nodes == null || tr.Nodes.Count <= 0)
			{
				return;
			}
			foreach (TreeNode node in tr.Nodes)
			{
				// m_bool also stops the walk over the remaining sibling nodes, not just the file
				// loop.
				if (m_bool)
				{
					break;
				}
				// The child's folder name is the last segment of its Path, split on either '\' or
				// '/'. For example, "C:\Mail\Inbox\2020" gives "2020".
				string[] pathParts = ((FolderIdGetSet)node.Tag).Path.Split('\\', '/');
				string folderName = pathParts[pathParts.Length - 1];
				// Each child's output nests under its parent's dDir, so the output tree mirrors
				// the folder hierarchy, and recursion depth equals node depth.
				ExportRecurseMSGFolder(dDir + "\\" + folderName, node);
			}
		}
		catch (Exception ex)
		{
			// An exception in this call, including a failed Tag cast on a child, ends the
			// remaining children of this node. Deeper calls catch their own exceptions.
			WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
		}
	}
}
