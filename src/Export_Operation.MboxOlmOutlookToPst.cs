/*
 * Copies mail folders from MBOX files, folders of EML files, OLM archives, Outlook stores read
 * through Redemption, and PST folders into new MBOX or PST files, one folder at a time. Each
 * method works out where its output goes, sets up the progress label, tooltip and bar through
 * Invoke, then goes through the items one by one, applying the date filter from funToFilterDate
 * when m_BoolFilterFrom or m_BoolFilterTo is set. The methods share form state: m_bool stops work
 * at the next item or folder, m_BoolEmptyFolder skips folders with nothing in them, m_BoolSplitPST
 * with m_PSDes and m_LastCreatedPST moves output into a new PST once a size is reached, and m_OLM
 * and m_PS hold the open sources. A failed item is logged through WriteLog, and also through
 * WriteLogOuter when m_BoolLogReport is set, and the loop goes on with the next item.
 */
using Aspose.Email;
using Aspose.Email.Mapi;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Storage.Olm;
using Aspose.Email.Storage.Mbox;
using Redemption;
using System.Diagnostics;
using System.IO;
using Aspose.Cells;
using Aspose.Words;

namespace BelsaNor
{
    public partial class Export_Operation : Form
    {
        /// <summary>
        /// Writes every top-level .eml file in the folder held by the node's FolderIdGetSet.Path
        /// into one new .mbox file, inside a new output folder that mirrors the node's tree path
        /// under MainFormCustom.m_MainPath. For paid builds it also adds the bytes read to a usage
        /// total kept in the registry. Any error outside a single message is logged and ends the
        /// export of this node without rethrowing.
        /// </summary>
        public void ExportMboxFolderToMBOX(TreeNode tr)
        {
            try
            {
                FolderIdGetSet objGS = (FolderIdGetSet)tr.Tag;
                // Colons are removed from the tree path before the split, and each segment is
                // trimmed as it is joined back with backslashes, so "Mail : \ Inbox " becomes
                // "Mail\Inbox" under the main path.
                string[] strPath = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string strFolderPath = "";
                foreach (string x in strPath)
                {
                    if (strFolderPath.Equals(""))
                    {
                        strFolderPath = x.Trim();
                    }
                    else
                    {
                        strFolderPath = strFolderPath + "\\" + x.Trim();
                    }
                }
                // An existing folder is never reused: if "X" already exists, the loop below tries
                // "X(0)", then "X(1)", and so on until it finds a name that is not taken, then
                // creates that folder.
                strFolderPath = funToMakeDirAcceptable(strFolderPath);
                if (!Directory.Exists(strFolderPath)) { Directory.CreateDirectory(strFolderPath); }
                else
                {
                    string strBackup = strFolderPath;
                    int i = 0;
                    while (Directory.Exists(strFolderPath))
                    {
                        strFolderPath = strBackup + "(" + i.ToString() + ")";
                        i++;
                    }
                    Directory.CreateDirectory(strFolderPath);
                }
                // The node text becomes the file name, so the characters Windows forbids in file
                // names, apart from the backslash, are stripped; for example "Inbox: 2/3" becomes
                // "Inbox 23".
                string strEWBName = tr.Text;
                if ((strEWBName.Contains(":")) || (strEWBName.Contains("/")) || (strEWBName.Contains("?")) || (strEWBName.Contains("*")) || (strEWBName.Contains("<")) || (strEWBName.Contains(">")) || (strEWBName.Contains("|")) || (strEWBName.Contains("\"")))
                {
                    strEWBName = strEWBName.Replace("?", "");
                    strEWBName = strEWBName.Replace("/", "");
                    strEWBName = strEWBName.Replace("*", "");
                    strEWBName = strEWBName.Replace("<", "");
                    strEWBName = strEWBName.Replace(">", "");
                    strEWBName = strEWBName.Replace("|", "");
                    strEWBName = strEWBName.Replace(":", "");
                    strEWBName = strEWBName.Replace("\"", "");
                }
                // Only .eml files directly inside the source folder are read; subfolders are not
                // searched. If there are none, no .mbox file is created at all.
                string[] strFilesArray = Directory.GetFiles(objGS.Path, "*.eml", SearchOption.TopDirectoryOnly);
                if ((strFilesArray != null) && (strFilesArray.Length != 0))
                {
                    // The writer is released in the finally block below, so the .mbox file is
                    // closed even when the loop or the registry update throws.
                    MboxrdStorageWriter mboxPatch = new MboxrdStorageWriter(strFolderPath + "\\" + strEWBName + ".mbox", false);
                    try
                    {
                    MboxLoadOptions mboxLoadOptions = new MboxLoadOptions();
                    mboxLoadOptions.LeaveOpen = false;
                    mboxLoadOptions.PreferredTextEncoding = Encoding.Unicode;
                    labelMigratingFolder.Invoke(new Action(() => labelMigratingFolder.Text = tr.FullPath));
                    labelMigratingFolder.Invoke(new Action(() => toolTip1.SetToolTip(labelMigratingFolder, objGS.Path)));
                    // count is one-based, so it can be used directly as the progress bar value and
                    // in the "item No. x of n" text.
                    int count = 1;
                    long totalSize = 0;
                    progressBar1.Invoke(new Action(() => progressBar1.Maximum = strFilesArray.Length));
                    foreach (string strEMLItem in strFilesArray)
                    {
                        try
                        {
                            // m_bool is the shared stop flag; once it is set, no further file is
                            // read and whatever has been written so far stays in the .mbox.
                            if (m_bool == true)
                                break;
                            // In free or expired builds the loop stops once count reaches 25, so
                            // at most 24 files are exported. Only paid builds add file sizes to
                            // totalSize, which is why the registry update below never runs for
                            // free builds.
                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                            {
                                if (count >= 25)
                                    break;
                            }
                            else
                            {
                                FileInfo fI = new FileInfo(strEMLItem);
                                totalSize += (int)fI.Length;
                            }
                            EmlLoadOptions eli = new EmlLoadOptions();
                            eli.PreserveTnefAttachments = true;
                            string path = strEMLItem;
                            // Paths longer than 248 characters get the \\?\ prefix so that the
                            // file can still be opened; the Contains check keeps the prefix from
                            // being added twice.
                            if ((path.Length > 248) && !path.Contains(@"\\?\"))
                            {
                                path = @"\\?\" + path;
                            }
                            // PreserveTnefAttachments keeps TNEF attachments as they are, rather
                            // than having them expanded while the message loads.
                            Aspose.Email.MailMessage MailMsg = Aspose.Email.MailMessage.Load(path, eli);
                            MapiMessage mailMeassageObj = MapiMessage.FromMailMessage(MailMsg);
                            progressBar1.Invoke(new Action(() => progressBar1.Value = count));
                            label1.Invoke(new Action(() => label1.Text = "Exporting item No.- " + count.ToString() + " of " + strFilesArray.Length.ToString()));
                            // With a date filter active, only messages that funToFilterDate
                            // accepts under the "mail" kind are written; without one, every
                            // message that loads is written.
                            if (m_BoolFilterFrom || m_BoolFilterTo)
                            {
                                if (funToFilterDate(MailMsg, "mail"))
                                {
                                    mboxPatch.WriteMessage(MailMsg);
                                }
                            }
                            else
                            {
                                mboxPatch.WriteMessage(MailMsg);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A message that fails to load or write is logged and skipped, and the
                            // rest of the folder is still exported.
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            if (m_BoolLogReport)
                            {
                                WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                            }
                        }
                        // count also advances after a failed file, so the progress value and the
                        // free-build limit count attempts, not messages written.
                        count++;
                    }
                    // Only paid builds, in the "MBOX Folder" view and after reading at least one
                    // byte, add to the running usage total kept in CForLaunchUp.m_UsedSize.
                    if ((!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion) && (MainFormCustom.m_ViewType.Equals("MBOX Folder")) && (totalSize > 0))
                    {
                        // The machine-wide key is opened for writing at the usual registry path
                        // first, and then at the WOW6432Node path used for 32-bit entries.
                        RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                        if (registryKey == null)
                        {
                            registryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                        }
                        RegistryKey registryKey2 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                        CForLaunchUp.m_UsedSize += totalSize;
                        string value = CForLaunchUp.m_UsedSize.ToString();
                        // The new total is saved as AES-encrypted text made with funToIV and
                        // funToAESKEY, and the same value "v12" is written to both the machine key
                        // and the per-user key.
                        value = AesOperation.Encrypt(value, funToIV(), funToAESKEY());
                        registryKey.SetValue("v12", value);
                        registryKey2.SetValue("v12", value);
                    }
                    }
                    finally
                    {
                        mboxPatch.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors before or after the message loop, such as creating the folder or writing
                // to the registry, are logged here and end the export of this node.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (m_BoolLogReport)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                }
            }
        }
        /// <summary>
        /// Reads every message of the source MBOX file at FolderIdGetSet.Path through funToReadMBOX
        /// and writes them into a new .mbox file in a freshly made output folder. The output folder
        /// path is built the same way as in ExportMboxFolderToMBOX: the tree path is mirrored under
        /// the main path and a "(n)" suffix is added when the name already exists.
        /// </summary>
        public void ExportMboxToMBOX(TreeNode tr)
        {
            try
            {
                FolderIdGetSet objGS = (FolderIdGetSet)tr.Tag;
                string[] strPath = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string strFolderPath = "";
                foreach (string x in strPath)
                {
                    if (strFolderPath.Equals(""))
                    {
                        strFolderPath = x.Trim();
                    }
                    else
                    {
                        strFolderPath = strFolderPath + "\\" + x.Trim();
                    }
                }
                strFolderPath = funToMakeDirAcceptable(strFolderPath);
                if (!Directory.Exists(strFolderPath)) { Directory.CreateDirectory(strFolderPath); }
                else
                {
                    string strBackup = strFolderPath;
                    int i = 0;
                    while (Directory.Exists(strFolderPath))
                    {
                        strFolderPath = strBackup + "(" + i.ToString() + ")";
                        i++;
                    }
                    Directory.CreateDirectory(strFolderPath);
                }
                string strEWBName = tr.Text;
                // The characters are stripped only when one of the six listed characters is
                // present; a "|" is then removed too, and a double quote is never removed here.
                if ((strEWBName.Contains(":")) || (strEWBName.Contains("/")) || (strEWBName.Contains("?")) || (strEWBName.Contains("*")) || (strEWBName.Contains("<")) || (strEWBName.Contains(">")))
                {
                    strEWBName = strEWBName.Replace("?", "");
                    strEWBName = strEWBName.Replace("/", "");
                    strEWBName = strEWBName.Replace("*", "");
                    strEWBName = strEWBName.Replace("<", "");
                    strEWBName = strEWBName.Replace(">", "");
                    strEWBName = strEWBName.Replace("|", "");
                    strEWBName = strEWBName.Replace(":", "");
                }
                // The writer is opened before the source is read, so the output file exists even
                // if the source turns out to hold no messages.
                MboxrdStorageWriter mboxPatch = new MboxrdStorageWriter(strFolderPath + "\\" + strEWBName + ".mbox", false);
                MboxLoadOptions mboxLoadOptions = new MboxLoadOptions();
                mboxLoadOptions.LeaveOpen = false;
                mboxLoadOptions.PreferredTextEncoding = Encoding.Unicode;
                labelMigratingFolder.Invoke(new Action(() => labelMigratingFolder.Text = tr.FullPath));
                labelMigratingFolder.Invoke(new Action(() => toolTip1.SetToolTip(labelMigratingFolder, objGS.Path)));
                // The whole source mailbox is loaded into a list first, so the item count is known
                // for the progress bar before any message is written.
                List<Aspose.Email.MailMessage> mb = funToReadMBOX(objGS.Path);
                int iCount = mb.Count;
                if (iCount > 0)
                {
                    int count = 1;
                    progressBar1.Invoke(new Action(() => progressBar1.Maximum = iCount));
                    foreach (Aspose.Email.MailMessage mailMsg in mb)
                    {
                        try
                        {
                            if (m_bool == true)
                                break;
                            // In free or expired builds the loop stops when count reaches 25, so
                            // at most 24 messages are copied.
                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                            {
                                if ((count >= 25))
                                {
                                    break;
                                }
                            }
                            // The inner try logs a failed progress update or write and moves on;
                            // the outer catch deals with anything thrown by the checks before it.
                            try
                            {
                                progressBar1.Invoke(new Action(() => progressBar1.Value = count));
                                label1.Invoke(new Action(() => label1.Text = "Exporting item No.- " + count.ToString() + " of " + iCount.ToString()));
                                if (m_BoolFilterFrom || m_BoolFilterTo)
                                {
                                    if (funToFilterDate(mailMsg, "mail"))
                                    {
                                        mboxPatch.WriteMessage(mailMsg);
                                    }
                                }
                                else
                                {
                                    mboxPatch.WriteMessage(mailMsg);
                                }
                            }
                            catch (Exception ex1)
                            {
                                WriteLog(DateTime.Now.ToString() + "___" + ex1.Message + "\n" + ex1.StackTrace + "\n______________________________________\n\n\n");
                                if (m_BoolLogReport)
                                {
                                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex1.Message + "\n______________________________________\n");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            if (m_BoolLogReport)
                            {
                                WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                            }
                        }
                        // count advances for every message looked at, whether or not it passed the
                        // date filter or was written.
                        count++;
                    }
                }
                mboxPatch.Dispose();
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (m_BoolLogReport)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                }
            }
        }
      
        /// <summary>
        /// Creates a new Unicode PST named after the tree node and fills it from the OLM archive at
        /// path, through ExportRecurseOlmToPST. The root node exports every top-level OLM folder;
        /// any other node exports just the folder its tree path points to. The archive is opened
        /// into the shared field m_OLM, which the recursive method reads from, and both the archive
        /// and the PST are disposed at the end or on error.
        /// </summary>
        public void ExportRecursiveOlmToPST(TreeNode tr, string path, bool recursive)
        {
            PersonalStorage personalStorage = null;
            try
            {
                // Same path mirroring as the MBOX exports, but an existing output folder is reused
                // and no "(n)" suffix is added.
                string[] strPath = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string strFolderPath = "";
                foreach (string x in strPath)
                {
                    if (strFolderPath.Equals(""))
                    {
                        strFolderPath = x.Trim();
                    }
                    else
                    {
                        strFolderPath = strFolderPath + "\\" + x.Trim();
                    }
                }
                strFolderPath = funToMakeDirAcceptable(strFolderPath);
                if (!Directory.Exists(strFolderPath)) { Directory.CreateDirectory(strFolderPath); }
                // The whole path, including the .pst name built from the node text, goes through
                // funToMakeDirAcceptable before the long-path check.
                string strPSTName = funToMakeDirAcceptable(strFolderPath + "\\" + tr.Text + ".pst");
                // Names longer than 260 characters get the \\?\ prefix, unless they already have
                // it, so that the PST can still be created.
                if ((strPSTName.Length > 260) && !strPSTName.Contains(@"\\?\"))
                {
                    strPSTName = @"\\?\" + strPSTName;
                }
                personalStorage = PersonalStorage.Create(strPSTName, FileFormatVersion.Unicode);
                FolderInfo fRoot = personalStorage.RootFolder;
                // m_OLM must be set before the recursion below, because ExportRecurseOlmToPST
                // takes messages out of this field rather than from a parameter.
                m_OLM = OlmStorage.FromFile(path);
                // A node without a parent stands for the whole archive, so every top-level folder
                // is exported, each under the PST root.
                if (tr.Parent == null)
                {
                    foreach (OlmFolder folder in m_OLM.GetFolders())
                    {
                        if (m_bool == true)
                            break;
                        ExportRecurseOlmToPST(folder, ref fRoot, recursive, tr.FullPath);
                    }
                }
                else
                {
                    OlmFolder folder = null;
                    // The first segment of the tree path is the archive node itself and is
                    // skipped. For "Archive\Inbox\Work", "Inbox" is looked up with GetFolder and
                    // "Work" is then looked up under it with GetSubFolder.
                    string[] foldersToWalk = tr.FullPath.Substring(tr.FullPath.IndexOf('\\') + 1).Split('\\');
                    foreach (string f in foldersToWalk)
                    {
                        if (folder == null)
                            folder = m_OLM.GetFolder(f, true);
                        else
                            folder = folder.GetSubFolder(f, true);
                    }
                    ExportRecurseOlmToPST(folder, ref fRoot, recursive, tr.FullPath);
                }
                // The PST and the archive are closed once the walk is finished, and m_OLM is
                // cleared so that it no longer refers to a disposed archive.
                personalStorage.Dispose();
                m_OLM.Dispose();
                m_OLM=null;
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                // On error, whatever was opened is disposed before the optional outer log entry is
                // written.
                if (m_OLM != null) { m_OLM.Dispose(); }
                if (personalStorage != null) { personalStorage.Dispose(); }
                if (m_BoolLogReport)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                }
            }
        }

        /// <summary>
        /// Adds a folder named after the OLM folder under created_f, with container class
        /// "IPF.Note", and copies its messages into it as MAPI messages taken from m_OLM. When
        /// recursive is true, it then calls itself for each subfolder, nesting the new folders
        /// under the one it just made. Progress is reset for each folder, so the bar and label only
        /// ever show the folder currently being processed.
        /// </summary>
        public void ExportRecurseOlmToPST(OlmFolder fI, ref FolderInfo created_f, bool recursive, string strView)
        {
            try
            {
                labelMigratingFolder.Invoke(new Action(() => labelMigratingFolder.Text = strView));
                labelMigratingFolder.Invoke(new Action(() => toolTip1.SetToolTip(labelMigratingFolder, strView)));
                progressBar1.Invoke(new Action(() => progressBar1.Value = 0));
                iProcessing = 0;
                progressBar1.Invoke(new Action(() => progressBar1.Maximum = 0));
                List<OlmMessageInfo> list = null;
                if (fI.MessageCount > 0)
                {
                    // Free or expired builds list only the first 10 messages of a folder that has
                    // more than 10; otherwise every message is listed.
                    if (fI.MessageCount > 10 && (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion))
                        list = fI.EnumerateMessages(0, 10).ToList();
                    else
                        list = fI.EnumerateMessages().ToList();
                }
                int iTotal = 0;
                if (list == null || list.Count == 0)
                {
                    iTotal = 0;
                }
                else
                {
                    iTotal = list.Count;
                }
                FolderInfo f = null;
                // With m_BoolEmptyFolder set, a folder that has no messages and no subfolders is
                // not created, and the method returns before any copying.
                if (m_BoolEmptyFolder)
                {
                    if (iTotal > 0 || fI.SubFolders.Count > 0)
                    {
                        f = created_f.AddSubFolder(fI.Name, "IPF.Note");
                    }
                    else
                        return;
                }
                else
                {
                    f = created_f.AddSubFolder(fI.Name, "IPF.Note");
                }
                progressBar1.Invoke(new Action(() => progressBar1.Maximum = iTotal));
                // Messages are handled in batches of 1000. num is the batch count, rounded up and
                // never less than 1: 2500 messages give temp 2 and remain 500, so num is 3 and the
                // batches cover 0–999, 1000–1999 and 2000–2499, while 2000 messages give exactly 2
                // full batches.
                int temp = iTotal / 1000;
                int remain = iTotal % 1000;
                int j = 0;

                int num = 0;
                if (temp == 0)
                {
                    num = 1;
                }
                else if (remain != 0)
                {
                    num = temp + 1;
                }
                else
                {
                    num = temp;
                }
                if (iTotal > 0)
                {
                    for (; num > j; j++)
                    {
                        if (m_bool == true)
                            break;
                        int Start = 0;
                        int End = 0;
                        // Only the last batch can be short: it holds remain messages, or a full
                        // 1000 when the total is an exact multiple of 1000.
                        if (num - 1 == j)
                        {
                            if (remain != 0)
                            {
                                Start = (j * 1000);
                                End = Start + remain;
                            }
                            else
                            {
                                Start = (j * 1000);
                                End = Start + 1000;
                            }
                        }
                        else
                        {
                            Start = (j * 1000);
                            End = Start + 1000;
                        }
                        for (int i = Start; i < End; i++)
                        {
                            if (m_bool == true)
                                break;
                            // i is a zero-based list index, so the label starts at "item No.- 0"
                            // and the bar reaches iTotal - 1 for the last message.
                            progressBar1.Invoke(new Action(() => progressBar1.Value = i));
                            label1.Invoke(new Action(() => label1.Text = "Exporting item No.- " + i.ToString() + " of " + iTotal.ToString()));
                            var item = list[i];
                            try
                            {
                                // A message that cannot be extracted or added is logged and
                                // skipped, and the rest of the folder is still copied.
                                var message = m_OLM.ExtractMapiMessage(item);
                                f.AddMessage(message);
                            }
                            catch (Exception ex1)
                            {
                                WriteLog(DateTime.Now.ToString() + "___" + ex1.Message + "\n" + ex1.StackTrace + "\n______________________________________\n\n\n");
                                if (m_BoolLogReport)
                                {
                                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex1.Message + "\n______________________________________\n");
                                }
                            }
                        }
                    }
                }
                // Subfolders are nested under the folder just created, through f, and each one's
                // label path is the parent's path with its own name added.
                if (recursive)
                {
                    if (fI.SubFolders.Count > 0)
                    {
                        foreach (OlmFolder folder in fI.SubFolders)
                        {
                            if (m_bool == true)
                                break;
                            ExportRecurseOlmToPST(folder, ref f, recursive, strView + "\\" + folder.Name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (m_BoolLogReport)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                }
            }
        }

        /// <summary>
        /// Copies the items of one Outlook folder, found by its entry ID and store ID under the
        /// chosen profile, into a new subfolder strFolToCreate of fRoot. Each item is saved to a
        /// temporary MSG file and then loaded back as an Aspose MapiMessage. With m_BoolSplitPST
        /// set, output moves to a new PST in m_PSDes once the current file passes m_FileSplitAt.
        /// </summary>
        public void ExportOutlookToPST(string id, string strFolToCreate, string strPath, FolderInfo fRoot, string strStoreID, string strFileCreatedBackup, string strView)
        {
            RDOFolder m = null;
            try
            {
                // Any open session is logged off and then logged on again with m_ChoosedProfile,
                // so each call starts on a fresh session for that profile.
                if (MainFormCustom.m_NS != null)
                {
                    if (MainFormCustom.m_NS.LoggedOn)
                        MainFormCustom.m_NS.Logoff();
                }
                MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile);
                m = (RDOFolder)MainFormCustom.m_NS.GetStoreFromID(strStoreID).GetFolderFromID(id);
                // When the stop flag is already set, the method returns before any folder is
                // created.
                if (m_bool == true)
                    return;
                labelMigratingFolder.Invoke(new Action(() => labelMigratingFolder.Text = strView));
                labelMigratingFolder.Invoke(new Action(() => toolTip1.SetToolTip(labelMigratingFolder, strView)));
                progressBar1.Invoke(new Action(() => progressBar1.Value = 0));
                iProcessing = 0;
                progressBar1.Invoke(new Action(() => progressBar1.Maximum = 0));
                RDOItems RDO_Items = null;
                RDO_Items = m.Items;
                int iTotal = RDO_Items.Count;
                // Free or expired builds export at most 25 items, and the progress maximum uses
                // this capped count.
                if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                {
                    if (iTotal > 25)
                        iTotal = 25;
                    else
                        iTotal = RDO_Items.Count;
                }
                progressBar1.Invoke(new Action(() => progressBar1.Maximum = iTotal));
                // Same batching by 1000 as in the OLM export: 25 items give temp 0, so there is
                // one batch of 25.
                int temp = iTotal / 1000;
                int remain = iTotal % 1000;
                int j = 0;

                int num = 0;
                if (temp == 0)
                {
                    num = 1;
                }
                else if (remain != 0)
                {
                    num = temp + 1;
                }
                else
                {
                    num = temp;
                }
                FolderInfo fol = null;
                // With m_BoolEmptyFolder set, a folder with no items and no subfolders is not
                // created, and the method returns.
                if (m_BoolEmptyFolder)
                {
                    if (iTotal > 0 || m.Folders.Count > 0)
                    {
                        fol = fRoot.AddSubFolder(strFolToCreate, true);
                        // The folder's type comes from the source's default message class with IPM
                        // swapped for IPF, so "IPM.Note" becomes "IPF.Note" and "IPM.Contact"
                        // becomes "IPF.Contact".
                        fol.ChangeContainerClass(m.DefaultMessageClass.Replace("IPM", "IPF"));
                    }
                    else
                        return;
                }
                else
                {
                    fol = fRoot.AddSubFolder(strFolToCreate, true);
                    fol.ChangeContainerClass(m.DefaultMessageClass.Replace("IPM", "IPF"));
                }
                // This check uses the uncapped item count; the number of items actually read still
                // comes from iTotal.
                if (RDO_Items.Count > 0)
                {
                    string m_strBackup = strFileCreatedBackup;
                    FileInfo file = null;
                    int count = 0;
                    for (; num > j; j++)
                    {
                        if (m_bool == true)
                            break;
                        int Start = 0;
                        int End = 0;
                        if (num - 1 == j)
                        {
                            if (remain != 0)
                            {
                                // Indices here start at 1, matching the one-based indexing of the
                                // RDO items collection. With 25 items, Start is 1 and End is 26,
                                // so items 1 to 25 are read.
                                Start = j * 1000 + 1;
                                End = Start + remain;
                            }
                            else
                            {
                                Start = j * 1000 + 1;
                                End = Start + 1000;
                            }
                        }
                        else
                        {
                            Start = j * 1000 + 1;
                            End = Start + 1000;
                        }
                        for (int i = Start; i < End; i++)
                        {
                            try
                            {
                                if (m_bool == true)
                                    break;
                                // The size check runs only on every 10th item, and count goes back
                                // to 0 after each check whether or not a new file was started.
                                if (m_BoolSplitPST)
                                {
                                    count++;
                                    if (count == 10)
                                    {
                                        file = new FileInfo(m_LastCreatedPST);
                                        // When the last PST created has reached m_FileSplitAt, as
                                        // measured by FileSize, a new PST is created at a path
                                        // from FunToReturnAcceptedPath, it is given the old
                                        // store's display name, and the target folder is made
                                        // again in it.
                                        if (FileSize(file.Length) >= m_FileSplitAt)
                                        {
                                            string storeName = m_PSDes.Store.DisplayName;
                                            m_strBackup = FunToReturnAcceptedPath(strFileCreatedBackup);
                                            m_PSDes.Dispose();
                                            m_PSDes = PersonalStorage.Create(m_strBackup, FileFormatVersion.Unicode);
                                            file = new FileInfo(m_strBackup);
                                            m_LastCreatedPST = m_strBackup;
                                            m_PSDes.Store.ChangeDisplayName(storeName);
                                            // fRoot is a parameter passed by value, so the new
                                            // root only affects the rest of this call.
                                            fRoot = m_PSDes.RootFolder;
                                            fol = fRoot.AddSubFolder(strFolToCreate, true);
                                            fol.ChangeContainerClass(m.DefaultMessageClass.Replace("IPM", "IPF"));
                                        }
                                        count = 0;
                                    }
                                }
                                progressBar1.Invoke(new Action(() => progressBar1.Value = i));
                                label1.Invoke(new Action(() => label1.Text = "Exporting item No.- " + i.ToString() + " of " + iTotal.ToString()));
                                ((IRDOMail)(RDO_Items[i])).SaveAs(MainFormCustom.m_TempDirectory + @"\TempFile.msg", rdoSaveAsType.olMSGUnicode);
                                // Every item is written over the same TempFile.msg in
                                // m_TempDirectory and loaded back right away, so items must be
                                // handled one at a time.
                                MsgLoadOptions msgLoadOptions = new MsgLoadOptions();
                                Aspose.Email.Mapi.MapiMessage msg = Aspose.Email.Mapi.MapiMessage.Load(MainFormCustom.m_TempDirectory + @"\TempFile.msg", msgLoadOptions);
                                // With a date filter active, only items that funToFilterDate
                                // accepts under the "mapi" kind are added; the rest are loaded and
                                // then dropped.
                                if (m_BoolFilterFrom || m_BoolFilterTo)
                                {
                                    if (funToFilterDate(msg, "mapi"))
                                    {
                                        fol.AddMessage(msg);
                                    }
                                }
                                else
                                {
                                    fol.AddMessage(msg);
                                }
                            }
                            catch (Exception ex1)
                            {
                                // A failed save, load or add is logged and the next item is tried.
                                WriteLog(DateTime.Now.ToString() + "___" + ex1.Message + "\n" + ex1.StackTrace + "\n______________________________________\n\n\n");
                                if (m_BoolLogReport)
                                {
                                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex1.Message + "\n______________________________________\n");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (m_BoolLogReport)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                }
            }
        }
        /// <summary>
        /// Copies the messages of one folder of the source PST in m_PS into fRoot, keeping the
        /// source folder's path and container class. Split handling follows the same rule as the
        /// Outlook export, with new files named through FunToReturnAcceptedPath and given the
        /// display name strStoreName.
        /// </summary>
        public void ExportSubPstToPST(FolderInfo fRoot, FolderInfo fSource, string strView, string strFileCreatedBackup, string strStoreName)
        {
            try
            {
                labelMigratingFolder.Invoke(new Action(() => labelMigratingFolder.Text = strView));
                labelMigratingFolder.Invoke(new Action(() => toolTip1.SetToolTip(labelMigratingFolder, strView)));
                progressBar1.Invoke(new Action(() => progressBar1.Value = 0));
                iProcessing = 0;
                progressBar1.Invoke(new Action(() => progressBar1.Maximum = 0));
                MessageInfoCollection list = null;
                if (fSource.ContentCount > 0)
                {
                    // Free or expired builds take only the first 25 messages of a folder that
                    // holds more than 25.
                    if (fSource.ContentCount > 25 && (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion))
                        list = fSource.GetContents(0, 25);
                    else
                        list = fSource.GetContents();
                }
                int iTotal = 0;
                if (list == null || list.Count == 0)
                {
                    iTotal = 0;
                }
                else
                {
                    iTotal = list.Count;
                }
                FolderInfo f = null;
                // Known top-level prefixes are stripped from the source path, so "Top of Personal
                // Folders\Inbox\Work" becomes "Inbox\Work" and is created as that relative path
                // under fRoot.
                string conOFfolder = fSource.RetrieveFullPath().Replace("Top of Outlook data file\\", "");
                conOFfolder = conOFfolder.Replace("Top of Personal Folders\\", "");
                conOFfolder = conOFfolder.Replace(@"\Root - Mailbox\IPM_SUBTREE\", "");
                if (m_BoolEmptyFolder)
                {
                    // With m_BoolEmptyFolder set, a folder with no messages and no subfolders is
                    // skipped entirely.
                    if (iTotal > 0 || fSource.HasSubFolders)
                    {
                        f = fRoot.AddSubFolder(conOFfolder, true);
                        f.ChangeContainerClass(fSource.ContainerClass);
                    }
                    else
                        return;
                }
                else
                {
                    f = fRoot.AddSubFolder(conOFfolder, true);
                    f.ChangeContainerClass(fSource.ContainerClass);
                }
                progressBar1.Invoke(new Action(() => progressBar1.Maximum = iTotal));
                // Batches of 1000 using zero-based indices, worked out as in the OLM export; 25
                // messages make a single batch covering 0 to 24.
                int temp = iTotal / 1000;
                int remain = iTotal % 1000;
                int j = 0;

                int num = 0;
                if (temp == 0)
                {
                    num = 1;
                }
                else if (remain != 0)
                {
                    num = temp + 1;
                }
                else
                {
                    num = temp;
                }
                if (iTotal > 0)
                {
                    string m_strBackup = strFileCreatedBackup;
                    FileInfo file = null;
                    int count = 0;
                    for (; num > j; j++)
                    {
                        if (m_bool == true)
                            break;
                        int Start = 0;
                        int End = 0;
                        if (num - 1 == j)
                        {
                            if (remain != 0)
                            {
                                Start = (j * 1000);
                                End = Start + remain;
                            }
                            else
                            {
                                Start = (j * 1000);
                                End = Start + 1000;
                            }
                        }
                        else
                        {
                            Start = (j * 1000);
                            End = Start + 1000;
                        }
                        for (int i = Start; i < End; i++)
                        {
                            try
                            {
                                if (m_bool == true)
                                    break;
                                // Every 10th message the size of m_LastCreatedPST is checked; past
                                // m_FileSplitAt, m_PSDes is replaced with a new PST and the folder
                                // path is made again in it.
                                if (m_BoolSplitPST)
                                {
                                    count++;
                                    if (count == 10)
                                    {
                                        file = new FileInfo(m_LastCreatedPST);
                                        if (FileSize(file.Length) >= m_FileSplitAt)
                                        {
                                            m_strBackup = FunToReturnAcceptedPath(strFileCreatedBackup);
                                            m_PSDes.Dispose();
                                            m_PSDes = PersonalStorage.Create(m_strBackup, FileFormatVersion.Unicode);
                                            file = new FileInfo(m_strBackup);
                                            m_LastCreatedPST = m_strBackup;
                                            m_PSDes.Store.ChangeDisplayName(strStoreName);
                                            fRoot = m_PSDes.RootFolder;
                                            f = fRoot.AddSubFolder(conOFfolder, true);
                                            f.ChangeContainerClass(fSource.ContainerClass);
                                        }
                                        count = 0;
                                    }
                                }
                                progressBar1.Invoke(new Action(() => progressBar1.Value = i));
                                label1.Invoke(new Action(() => label1.Text = "Exporting item No.- " + i.ToString() + " of " + iTotal.ToString()));
                                var itemR = list[i];
                                // Messages are read from the shared source storage m_PS, using the
                                // entries listed from fSource.
                                var msg = m_PS.ExtractMessage(itemR);
                                // Only messages that funToFilterDate accepts under the "mapi" kind
                                // are added while a date filter is set.
                                if (m_BoolFilterFrom || m_BoolFilterTo)
                                {
                                    if (funToFilterDate(msg, "mapi"))
                                    {
                                        f.AddMessage(msg);
                                    }
                                }
                                else
                                {
                                    f.AddMessage(msg);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failed extract or add is logged and skipped, so one bad
                                // message does not end the folder.
                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                if (m_BoolLogReport)
                                {
                                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors outside the per-message loop, such as listing contents or creating the
                // folder, are logged and end this folder's export.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (m_BoolLogReport)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                }
            }
        }
    }
}
