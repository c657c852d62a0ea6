/*
 * Exports attachments from MSG file sets and MBOX mailboxes, collects email addresses from OLM
 * archives, and prepares output paths for EML and EMLX folder exports. Each entry point builds an
 * output directory from MainFormCustom.m_MainPath plus the selected TreeNode's FullPath. It trims
 * and rejoins the backslash-separated segments, then passes the result through
 * funToMakeDirAcceptable. UI updates go through Control.Invoke, so the methods are built to run on
 * a worker thread. The item and folder loops poll the static m_bool flag to stop early, free or
 * expired licences cap item counts, and exceptions are logged through WriteLog rather than
 * rethrown. ExportRecursiveOLMAdd must open m_OLM before ExportRecurseOLMAdd reads messages
 * through it.
 */
using System.Collections.Generic;
using System;
using System.IO;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using System.Windows.Forms;
using Aspose.Email;
using System.Diagnostics;
using Aspose.Email.Storage.Olm;
using Microsoft.Win32;
using System.Linq;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Aspose.Cells;
using System.Drawing.Drawing2D;
using Aspose.Words;
using System.Diagnostics.Eventing.Reader;
namespace BelsaNor
{
    public partial class MigrationLevel : Form
    {
        /// <summary>
        /// Reset to 0 at the start of every OLM folder in ExportRecurseOLMAdd; the methods here do
        /// not otherwise change it.
        /// </summary>
        public int iProcessing = 0;
        /// <summary>
        /// Open OLM archive shared between ExportRecursiveOLMAdd, which creates and disposes it,
        /// and ExportRecurseOLMAdd, which extracts every message through it; it is only valid while
        /// ExportRecursiveOLMAdd is running.
        /// </summary>
        Aspose.Email.Storage.Olm.OlmStorage m_OLM;

        /// <summary>
        /// Static address lists shared by every MigrationLevel instance. ExportRecurseOLMAdd clears
        /// all ten together at the start of each folder when
        /// ExtractEmailAddresses.m_BoolFilePerFolder is set. Otherwise they keep growing across
        /// folders and archives until something else clears them.
        /// </summary>
        public static List<string> EAContact = new List<string>();
        public static List<string> EACalendar = new List<string>();
        public static List<string> EATask = new List<string>();
        public static List<string> EAFrom = new List<string>();
        public static List<string> EATo = new List<string>();
        public static List<string> EABCC = new List<string>();
        public static List<string> EACC = new List<string>();
        public static List<string> EAMH = new List<string>();
        public static List<string> EAMB = new List<string>();
        public static List<string> EAJournal = new List<string>();

        /// <summary>
        /// Category switches read by ExportRecurseOLMAdd: m_BoolContact gates both IPM.Contact and
        /// IPM.DistList items, and the others gate tasks, appointments and journal activities. All
        /// start false, so those item types add no addresses until these are set.
        /// </summary>
        public static bool m_BoolContact = false;
        public static bool m_BoolJournal = false;
        public static bool m_BoolCalendar = false;
        public static bool m_BoolTask = false;

        /// <summary>
        /// Cooperative stop flag polled before each item and each folder; once true, the loops
        /// break or return at their next check instead of being interrupted mid-item.
        /// </summary>
        public static bool m_bool = false;

        /// <summary>
        /// Cleared together with the address lists when a per-folder address file is being
        /// produced.
        /// </summary>
        public static List<int> emailAddressesCounter = new List<int>();

        /// <summary>
        /// Saves the attachments of every MSG file listed in the node's FolderIdGetSet into a
        /// directory mirroring the node's tree path, then adds the bytes read to the stored usage
        /// total for licensed runs.
        /// </summary>
        public void ExportSearchMSGFolder(TreeNode tr)
        {
            // Running total of the sizes of MSG files the loop reached; used only for the usage
            // record written after the loop.
            long iLength = 0;
            try
            {
                // tr.Tag must hold a FolderIdGetSet; any other object makes the cast throw, and
                // the outer catch logs it so nothing is exported for this node.
                FolderIdGetSet idSet = (FolderIdGetSet)tr.Tag;

                
                // Colons are stripped from the tree path only, not from m_MainPath. For example,
                // "D:\Out" plus "Mail: Inbox\Sub " splits into "D:", "Out", "Mail Inbox", "Sub "
                // and rejoins as "D:\Out\Mail Inbox\Sub".
                string[] stringSeparators1 = new string[] { "\\" };
                string[] result1;
                result1 = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split(stringSeparators1, StringSplitOptions.None);
                string strfullMSG = "";
                foreach (string rr1 in result1)
                {
                    // Empty segments come from doubled or leading backslashes. A leading pair, as
                    // in "\\server\share", sets the result to "\" twice, and the next segment then
                    // yields "\\server", so a UNC prefix survives. Empty segments later in the
                    // path are dropped.
                    if (rr1.Equals(""))
                    {
                        if (strfullMSG == "" || strfullMSG == "\\")
                            strfullMSG = "\\";
                    }
                    else
                    {
                        if (strfullMSG.Equals(""))
                        {
                            strfullMSG = rr1.Trim();
                        }
                        else
                        {
                            strfullMSG = strfullMSG + "\\" + rr1.Trim();
                        }
                    }
                }
                
                // Applied once to the whole rejoined path, after the segments are trimmed, so it
                // sees the final directory string.
                strfullMSG = funToMakeDirAcceptable(strfullMSG);

                try
                {
                    // Control.Invoke runs the lambda synchronously on the thread that owns the
                    // control, which is required because this method updates form controls from a
                    // non-UI thread.
                    labelMigratingFolder.Invoke(new Action(() =>
                    {
                        labelMigratingFolder.Text = tr.FullPath;
                    }));
                    labelMigratingFolder.Invoke(new Action(() =>
                    {
                        toolTip1.SetToolTip(labelMigratingFolder, tr.FullPath);
                    }));

                    String dirname = "";

                    // The total count of listed files sets the progress maximum and the label's
                    // denominator, even when a free licence stops the loop early.
                    int iTotal = idSet.files.Length;
                    // dirname returned here is the directory every attachment of this node is
                    // saved under.
                    dirname = strToCreateDirectory(strfullMSG, iTotal);

                    int j = 1;

                    progressBar1.Invoke(new Action(() =>
                    {
                        progressBar1.Maximum = iTotal;
                    }));
                    
                    // Each file is loaded, scanned and disposed individually, so only one
                    // MapiMessage is held at a time.
                    foreach (string msgFile in idSet.files)
                    {
                        Aspose.Email.Mapi.MapiMessage loadedMsg = null;
                        try
                        {
                            // Checked before any work on the item, so a stop leaves the current
                            // file unprocessed and skips the usage update for it.
                            if (m_bool == true)
                            {
                                break;
                            }
                            // j starts at 1, so free or expired runs break when j reaches 25,
                            // processing at most 24 files per folder.
                            if (CForLaunchUp.m_bFreeVersion == true || CForLaunchUp.m_bExpiredVersion == true)
                            {
                                if (j >= 25)
                                {
                                    break;
                                }
                            }
                            // Size is added before the file is loaded, so a file that later fails
                            // to load is still counted. For example, files of 1,000 and 2,500
                            // bytes give iLength 3,500.
                            if (CForLaunchUp.m_bFreeVersion == false && CForLaunchUp.m_bExpiredVersion == false)
                            {
                                System.IO.FileInfo fi = new System.IO.FileInfo(msgFile);
                                iLength = iLength + (int)fi.Length;
                            }

                            // j runs from 1 to iTotal, staying within the maximum set above, and
                            // the label shows the same 1-based position.
                            progressBar1.Invoke(new Action(() =>
                            {
                                progressBar1.Value = j;
                            }));
                            label1.Invoke(new Action(() =>
                            {
                                label1.Text = "Extracting item No.- " + Convert.ToInt32(j).ToString() + " of " + iTotal.ToString();
                            }));

                            string[] fileNameTemp = msgFile.Split('\\');

                            Aspose.Email.MsgLoadOptions opts = new Aspose.Email.MsgLoadOptions();

                            string logFilePath = msgFile;
                            // Paths over 248 characters get the Windows extended-length prefix
                            // \\?\ so that MapiMessage.Load can open files beyond the classic
                            // path-length limit. Paths already containing the prefix are left
                            // unchanged.
                            if (logFilePath.Length > 248 && logFilePath.Contains("\\\\?\\") == false)
                            {
                                logFilePath = "\\\\?\\" + logFilePath;
                            }
                            
                            // Any load failure is caught by the per-file catch below, so one
                            // unreadable MSG does not stop the folder.
                            loadedMsg = Aspose.Email.Mapi.MapiMessage.Load(logFilePath, opts);
                            Aspose.Email.Mapi.MapiAttachmentCollection msgAttachments = loadedMsg.Attachments;
                            if (msgAttachments.Count != 0)
                            {
                                foreach (Aspose.Email.Mapi.MapiAttachment msgAttachment in msgAttachments)
                                {
                                    // Attachments without a long file name are skipped entirely,
                                    // whatever the filter settings.
                                    if (!String.IsNullOrEmpty(msgAttachment.LongFileName))
                                    {
                                        // With filtering on, m_BoolInclude selects the mode.
                                        // Include mode saves only extensions listed in
                                        // m_ExtFilter; exclude mode saves every extension not
                                        // listed. With filtering off, every named attachment is
                                        // saved.
                                        if (ExtractAttachments.m_BoolFilter == true)
                                        {
                                            if (ExtractAttachments.m_BoolInclude == true)
                                            {
                                                // Include mode: the flag turns true if any filter
                                                // entry matches the attachment's extension, compared
                                                // case-insensitively under the current culture.
                                                bool bFlagFound = false;
                                                foreach (string extFilter in ExtractAttachments.m_ExtFilter)
                                                {
                                                    if (GetExtension(msgAttachment.LongFileName).Equals(extFilter, StringComparison.CurrentCultureIgnoreCase))
                                                    {
                                                        bFlagFound = true;
                                                    }
                                                }
                                                if (bFlagFound == true)
                                                {
                                                    try
                                                    {
                                                        // Each character that Path.GetInvalidFileNameChars
                                                        // reports is replaced with an underscore; for
                                                        // example, "plan:v2?.pdf" becomes "plan_v2_.pdf".
                                                        string strNew = msgAttachment.LongFileName;
                                                        char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
                                                        foreach (char invalidFileNameChar in invalidFileNameChars)
                                                        {
                                                            if (strNew.Contains(invalidFileNameChar))
                                                            {
                                                                strNew = strNew.Replace(invalidFileNameChar, '_');
                                                            }
                                                        }
                                                        // Attachments without binary data produce no file.
                                                        if (msgAttachment.BinaryData != null)
                                                        {
                                                            // The sanitized name is joined to the node's output
                                                            // directory. FunToSaveAttachmentUnique receives that
                                                            // full path, the "MSG" tag and the attachment
                                                            // itself.
                                                            FunToSaveAttachmentUnique(dirname + "\\" + strNew, "MSG", msgAttachment);
                                                        }
                                                    }
                                                    catch (Exception ex1)
                                                    {
                                                        // Each attachment has its own catch, so a failed
                                                        // save is logged and the remaining attachments of
                                                        // the message are still tried.
                                                        WriteLog(DateTime.Now.ToString() + "___" + ex1.Message + "\n" + ex1.StackTrace + "\n______________________________________\n\n\n");
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Exclude mode: the flag starts true and any
                                                // matching filter entry clears it, so only unlisted
                                                // extensions are saved.
                                                bool bFlagFound = true;
                                                foreach (string extFilter in ExtractAttachments.m_ExtFilter)
                                                {
                                                    if (GetExtension(msgAttachment.LongFileName).Equals(extFilter, StringComparison.CurrentCultureIgnoreCase))
                                                    {
                                                        bFlagFound = false;
                                                    }
                                                }
                                                if (bFlagFound == true)
                                                {
                                                    try
                                                    {
                                                        string strNew = msgAttachment.LongFileName;
                                                        char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
                                                        foreach (char invalidFileNameChar in invalidFileNameChars)
                                                        {
                                                            if (strNew.Contains(invalidFileNameChar))
                                                            {
                                                                strNew = strNew.Replace(invalidFileNameChar, '_');
                                                            }
                                                        }
                                                        if (msgAttachment.BinaryData != null)
                                                        {
                                                            FunToSaveAttachmentUnique(dirname + "\\" + strNew, "MSG", msgAttachment);
                                                        }
                                                    }
                                                    catch (Exception ex1)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + ex1.Message + "\n" + ex1.StackTrace + "\n______________________________________\n\n\n");
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // No filter: every named attachment with data is
                                            // sanitized and saved the same way.
                                            try
                                            {
                                                string strNew = msgAttachment.LongFileName;
                                                char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
                                                foreach (char invalidFileNameChar in invalidFileNameChars)
                                                {
                                                    if (strNew.Contains(invalidFileNameChar))
                                                    {
                                                        strNew = strNew.Replace(invalidFileNameChar, '_');
                                                    }
                                                }
                                                if (msgAttachment.BinaryData != null)
                                                {
                                                    FunToSaveAttachmentUnique(dirname + "\\" + strNew, "MSG", msgAttachment);
                                                }
                                            }
                                            catch (Exception ex1)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex1.Message + "\n" + ex1.StackTrace + "\n______________________________________\n\n\n");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex1)
                        {
                            // Per-file catch: load or scan errors are logged and the loop
                            // continues with the next file.
                            WriteLog(DateTime.Now.ToString() + "___" + ex1.Message + "\n" + ex1.StackTrace + "\n______________________________________\n\n\n");
                        }
                        finally
                        {
                            // Disposed in finally so the loaded message is released whether
                            // processing succeeded, failed, or hit one of the breaks above.
                            if (loadedMsg != null)
                            {
                                loadedMsg.Dispose();
                            }
                        }
                        // The counter advances after failures too, keeping the progress bar
                        // aligned with the file list.
                        j++;
                    }
                    // Usage is recorded only for licensed runs whose source view is one of the six
                    // EML, MSG or EMLX file or folder view types, and only when some bytes were
                    // counted.
                    if (CForLaunchUp.m_bFreeVersion == false && CForLaunchUp.m_bExpiredVersion == false)
                    {
                        if (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File"))
                        {
                            if (iLength > 0)
                            {
                                // Opens the machine-wide key for writing, falling back to the
                                // WOW6432Node path when the first lookup returns null.
                                RegistryKey regkeyExkill = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                if (regkeyExkill == null)
                                {
                                    regkeyExkill = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                }
                                // The same value is also written under the current user's hive.
                                RegistryKey regkeyExkill1 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);

                                // The running total in CForLaunchUp.m_UsedSize grows by this
                                // folder's bytes. For example, a stored 10,000 plus an iLength of
                                // 3,500 gives 13,500, and that total is what gets saved.
                                CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + iLength;
                                string strRegValue = CForLaunchUp.m_UsedSize.ToString();
                                // The total is AES-encrypted with the key and IV from funToAESKEY
                                // and funToIV before storage, so the registry holds ciphertext
                                // rather than a plain number.
                                strRegValue = AesOperation.Encrypt(strRegValue, funToIV(), funToAESKEY());
                                // Both keys receive the identical encrypted value under the name
                                // "v12".
                                regkeyExkill.SetValue("v12", strRegValue);
                                regkeyExkill1.SetValue("v12", strRegValue);
                            }
                        }
                    }
                }
                catch (Exception ex1)
                {
                    // Catches failures in the UI updates, the export loop and the usage write,
                    // logging them with a timestamp and stack trace.
                    WriteLog(DateTime.Now.ToString() + "___" + ex1.Message + "\n" + ex1.StackTrace + "\n______________________________________\n\n\n");
                }
            }
            catch (Exception ex)
            {
                // Catches failures while reading the node's tag or building the output path.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
            }
        }

        /// <summary>
        /// Reads one MBOX file at path and saves the attachments of its messages into a directory
        /// mirroring the node's tree path.
        /// </summary>
        public void ExportMBOXFolder(TreeNode tr, string id, string path)
        {
            try
            {
                string[] stringSeparators1 = new string[] { "\\" };
                string[] result1;
                // Same path build as the MSG export, including the handling of leading backslashes
                // for UNC paths.
                result1 = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split(stringSeparators1, StringSplitOptions.None);
                string strfullMSG = "";
                foreach (string rr1 in result1)
                {
                    if (rr1.Equals(""))
                    {
                        if (strfullMSG == "" || strfullMSG == "\\")
                            strfullMSG = "\\";
                    }
                    else
                    {
                        if (strfullMSG.Equals(""))
                        {
                            strfullMSG = rr1.Trim();
                        }
                        else
                        {
                            strfullMSG = strfullMSG + "\\" + rr1.Trim();
                        }
                    }
                }
                
                strfullMSG = funToMakeDirAcceptable(strfullMSG);

                // The label shows the source MBOX path rather than the tree path.
                labelMigratingFolder.Invoke(new Action(() =>
                {
                    labelMigratingFolder.Text = path;
                }));
                labelMigratingFolder.Invoke(new Action(() =>
                {
                    toolTip1.SetToolTip(labelMigratingFolder, path);
                }));

                // funToReadMBOX returns every message of the mailbox as a list before any export
                // starts, and its count drives the progress bar and loop.
                List<MailMessage> lstMessage = funToReadMBOX(path);
                int iCount = lstMessage.Count;
                string dirname = "";
                // Called before the count check, so it runs even for an empty mailbox.
                dirname = strToCreateDirectory(strfullMSG, iCount);

                if (iCount > 0)
                {
                    int i = 0;
                    progressBar1.Invoke(new Action(() =>
                    {
                        progressBar1.Maximum = iCount;
                    }));
                    foreach (MailMessage msg in lstMessage)
                    {
                        try
                        {
                            if (m_bool == true)
                            {
                                break;
                            }
                            // i starts at 0, so free or expired runs stop after 25 messages.
                            if (CForLaunchUp.m_bFreeVersion == true || CForLaunchUp.m_bExpiredVersion == true)
                            {
                                if (i >= 25)
                                {
                                    break;
                                }
                            }
                            // The progress value and label use the 0-based index, so they run from
                            // 0 to iCount minus 1.
                            progressBar1.Invoke(new Action(() =>
                            {
                                progressBar1.Value = i;
                            }));
                            label1.Invoke(new Action(() =>
                            {
                                label1.Text = "Extracting item No.- " + i.ToString() + " of " + iCount.ToString();
                            }));

                            // Each MailMessage is converted to a MapiMessage to reach its MAPI
                            // attachment collection. This path then reads FileName and Content
                            // where the MSG export reads LongFileName and BinaryData.
                            Aspose.Email.Mapi.MapiAttachmentCollection msgAttachments = Aspose.Email.Mapi.MapiMessage.FromMailMessage(msg).Attachments;
                            if (msgAttachments.Count != 0)
                            {
                                foreach (Aspose.Email.Mapi.MapiAttachment msgAttachment in msgAttachments)
                                {
                                    // Attachments without a file name are skipped.
                                    if (!String.IsNullOrEmpty(msgAttachment.FileName))
                                    {
                                        // Same include, exclude or no-filter logic as in
                                        // ExportSearchMSGFolder, keyed on the attachment's
                                        // FileName extension.
                                        if (ExtractAttachments.m_BoolFilter == true)
                                        {
                                            if (ExtractAttachments.m_BoolInclude == true)
                                            {
                                                bool bFlagFound = false;
                                                foreach (string extFilter in ExtractAttachments.m_ExtFilter)
                                                {
                                                    if (GetExtension(msgAttachment.FileName).Equals(extFilter, StringComparison.CurrentCultureIgnoreCase))
                                                    {
                                                        bFlagFound = true;
                                                    }
                                                }
                                                if (bFlagFound == true)
                                                {
                                                    try
                                                    {
                                                        string strNew = msgAttachment.FileName;
                                                        char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
                                                        foreach (char invalidFileNameChar in invalidFileNameChars)
                                                        {
                                                            if (strNew.Contains(invalidFileNameChar))
                                                            {
                                                                strNew = strNew.Replace(invalidFileNameChar, '_');
                                                            }
                                                        }
                                                        // Attachments with null content produce no file.
                                                        if (msgAttachment.Content != null)
                                                        {
                                                            FunToSaveAttachmentUnique(dirname + "\\" + strNew, "MSG", msgAttachment);
                                                        }
                                                    }
                                                    catch (Exception ex1)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + ex1.Message + "\n" + ex1.StackTrace + "\n______________________________________\n\n\n");
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                bool bFlagFound = true;
                                                foreach (string extFilter in ExtractAttachments.m_ExtFilter)
                                                {
                                                    if (GetExtension(msgAttachment.FileName).Equals(extFilter, StringComparison.CurrentCultureIgnoreCase))
                                                    {
                                                        bFlagFound = false;
                                                    }
                                                }
                                                if (bFlagFound == true)
                                                {
                                                    try
                                                    {
                                                        string strNew = msgAttachment.FileName;
                                                        char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
                                                        foreach (char invalidFileNameChar in invalidFileNameChars)
                                                        {
                                                            if (strNew.Contains(invalidFileNameChar))
                                                            {
                                                                strNew = strNew.Replace(invalidFileNameChar, '_');
                                                            }
                                                        }
                                                        if (msgAttachment.Content != null)
                                                        {
                                                            FunToSaveAttachmentUnique(dirname + "\\" + strNew, "MSG", msgAttachment);
                                                        }
                                                    }
                                                    catch (Exception ex1)
                                                    {
                                                        WriteLog(DateTime.Now.ToString() + "___" + ex1.Message + "\n" + ex1.StackTrace + "\n______________________________________\n\n\n");
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            try
                                            {
                                                string strNew = msgAttachment.FileName;
                                                char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
                                                foreach (char invalidFileNameChar in invalidFileNameChars)
                                                {
                                                    if (strNew.Contains(invalidFileNameChar))
                                                    {
                                                        strNew = strNew.Replace(invalidFileNameChar, '_');
                                                    }
                                                }
                                                if (msgAttachment.Content != null)
                                                {
                                                    FunToSaveAttachmentUnique(dirname + "\\" + strNew, "MSG", msgAttachment);
                                                }
                                            }
                                            catch (Exception ex1)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex1.Message + "\n" + ex1.StackTrace + "\n______________________________________\n\n\n");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex1)
                        {
                            // Conversion or scan errors for one message are logged and the loop
                            // moves to the next message.
                            WriteLog(DateTime.Now.ToString() + "___" + ex1.Message + "\n" + ex1.StackTrace + "\n______________________________________\n\n\n");
                        }
                        i++;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
            }
        }

        /// <summary>
        /// Opens the OLM archive at path and collects addresses either from all of its top-level
        /// folders, when tr is a root node, or from the single folder addressed by id.
        /// </summary>
        public void ExportRecursiveOLMAdd(TreeNode tr, string id, string path)
        {
            try
            {
                string[] stringSeparators1 = new string[] { "\\" };
                string[] result1;
                // Unlike the MSG and MBOX exports, empty segments get no special handling. Leading
                // empty ones leave the result empty until the first real segment, so a UNC prefix
                // is lost, and later empty ones keep a doubled separator.
                result1 = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split(stringSeparators1, StringSplitOptions.None);
                string strfullEML = "";
                foreach (string rr1 in result1)
                {
                    if (strfullEML.Equals(""))
                    {
                        strfullEML = rr1.Trim();
                    }
                    else
                    {
                        strfullEML = strfullEML + "\\" + rr1.Trim();
                    }
                }
                strfullEML = funToMakeDirAcceptable(strfullEML);

                // The archive is stored in m_OLM because ExportRecurseOLMAdd and its recursive
                // calls extract every message through this field.
                m_OLM = OlmStorage.FromFile(path);

                // A root node stands for the whole archive, so each top-level folder gets its own
                // output subdirectory.
                if (tr.Parent == null)
                {
                    foreach (OlmFolder rootFolder in m_OLM.GetFolders())
                    {
                        if (m_bool == true)
                        {
                            break;
                        }
                        // Folder names lose their colons before being used as a path segment; for
                        // example, "Mail: Archive" becomes "Mail Archive".
                        string rootFolderFolderPath = strfullEML + "\\" + rootFolder.Name.Replace(":", "");
                        ExportRecurseOLMAdd(rootFolder, rootFolderFolderPath);
                    }
                }
                else
                {
                    OlmFolder inboxFolder = null;
                    // id must end with one terminating character, which is dropped before
                    // splitting; for example, "Inbox\Projects\" is walked as GetFolder("Inbox")
                    // then GetSubFolder("Projects"). An empty id makes Substring throw, and the
                    // catch logs it.
                    string[] result = id.Substring(0, id.Length - 1).Split(stringSeparators1, StringSplitOptions.None);
                    foreach (string rr in result)
                    {
                        if (inboxFolder == null)
                        {
                            inboxFolder = m_OLM.GetFolder(rr, true);
                        }
                        else
                        {
                            inboxFolder = inboxFolder.GetSubFolder(rr, true);
                        }
                    }
                    // The node's own output path is used directly here, since the walk ends on the
                    // folder the node represents.
                    ExportRecurseOLMAdd(inboxFolder, strfullEML);
                }
                // The archive is released only after the whole recursion finishes, and the field
                // is cleared so no later call reuses a disposed storage.
                m_OLM.Dispose();
                m_OLM = null;
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                // On failure the archive is disposed here too.
                if (m_OLM != null)
                {
                    m_OLM.Dispose();
                }
            }
        }

        /// <summary>
        /// Collects email addresses from one OLM folder and then recurses depth-first into its
        /// subfolders. Each folder's messages are processed before any of its children. Requires
        /// m_OLM to hold the open archive containing olmFolder.
        /// </summary>
        public void ExportRecurseOLMAdd(OlmFolder olmFolder, string strfull)
        {
            string[] stringSeparators = new string[] { "\\" };
            string[] result;
            // The incoming path is re-split and each segment trimmed, so padding in folder names
            // does not reach the directory name.
            result = strfull.Split(stringSeparators, StringSplitOptions.None);
            string strPath = "";
            // In per-folder mode the lists start empty for every folder, so each saved file holds
            // only that folder's addresses.
            if (ExtractEmailAddresses.m_BoolFilePerFolder == true)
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
            try
            {
                foreach (string rr in result)
                {
                    if (strPath.Equals(""))
                    {
                        strPath = rr.Trim();
                    }
                    else
                    {
                        strPath = strPath + "\\" + rr.Trim();
                    }
                }
                // The label shows the path relative to m_MainPath; for example,
                // "D:\Out\Archive\Inbox" displays as "Archive\Inbox".
                labelMigratingFolder.Invoke(new Action(() =>
                {
                    labelMigratingFolder.Text = strPath.Replace(MainFormCustom.m_MainPath + "\\", "");
                }));
                labelMigratingFolder.Invoke(new Action(() =>
                {
                    toolTip1.SetToolTip(labelMigratingFolder, strPath.Replace(MainFormCustom.m_MainPath + "\\", ""));
                }));

                // Made acceptable only after display, so the label shows the unmodified name.
                strPath = funToMakeDirAcceptable(strPath);
                // Progress is reset before the message count is known, so a folder with no
                // messages shows an empty bar.
                progressBar1.Invoke(new Action(() =>
                {
                    progressBar1.Value = 0;
                }));
                iProcessing = 0;
                progressBar1.Invoke(new Action(() =>
                {
                    progressBar1.Maximum = 0;
                }));
                // messageInfos stays null for an empty folder. Free or expired runs take only the
                // first 10 messages of a folder holding more than 10, while folders of 10 or fewer
                // are read completely either way.
                IList<OlmMessageInfo> messageInfos = null;
                if (olmFolder.MessageCount > 0)
                {
                    if (olmFolder.MessageCount > 10)
                    {
                        if (CForLaunchUp.m_bFreeVersion == true || CForLaunchUp.m_bExpiredVersion == true)
                        {
                            messageInfos = olmFolder.EnumerateMessages(0, 10).ToList();
                        }
                        else
                        {
                            messageInfos = olmFolder.EnumerateMessages().ToList();
                        }
                    }
                    else
                    {
                        messageInfos = olmFolder.EnumerateMessages().ToList();
                    }
                }
                int iTotal = 0;

                // A null or empty message list gives a total of 0, which skips all message
                // processing and the per-folder save below.
                if (messageInfos == null || messageInfos.Count == 0)
                {
                    iTotal = 0;
                }
                else
                {
                    iTotal = messageInfos.Count;
                }

                string dirname = "";
                // dirname is the directory the per-folder address file is written to.
                dirname = strToCreateDirectory(strPath, iTotal);
                progressBar1.Invoke(new Action(() =>
                {
                    progressBar1.Maximum = iTotal;
                }));
                // The messages are walked in batches of 1000. For example, 2500 gives iTotalDivide
                // 2 and remainder 500, so endPosition is 3 and the batches are 0-999, 1000-1999
                // and 2000-2499. 3000 gives exactly three full batches, and 400 gives one batch of
                // 400.
                int iTotalDivide = iTotal / 1000;
                int iremainder = iTotal % 1000;
                int startPosition = 0;
                int endPosition = 0;
                if (iTotalDivide == 0)
                {
                    endPosition = 1;
                }
                else
                {
                    if (iremainder != 0)
                    {
                        endPosition = iTotalDivide + 1;
                    }
                    else
                    {
                        endPosition = iTotalDivide;
                    }
                }
                if (iTotal > 0)
                {
                    // Outer loop over batch indexes; the stop flag is checked before each batch
                    // begins.
                    for (int ifor = startPosition; endPosition > ifor; ifor++)
                    {
                        if (m_bool == true)
                        {
                            break;
                        }
                        int tempStartPosition = 0;
                        int tempEndPosition = 0;
                        // Only the last batch can be partial, and its size is the remainder when
                        // there is one. A total of 1000 gives endPosition 1, and that single batch
                        // covers 0-999.
                        if (endPosition - 1 == ifor)
                        {
                            if (iremainder != 0)
                            {
                                tempStartPosition = ifor * 1000;
                                tempEndPosition = tempStartPosition + iremainder;
                            }
                            else
                            {
                                tempStartPosition = ifor * 1000;
                                tempEndPosition = tempStartPosition + 1000;
                            }
                        }
                        else
                        {
                            tempStartPosition = ifor * 1000;
                            tempEndPosition = tempStartPosition + 1000;
                        }
                        // Batch bounds never exceed iTotal, so messageInfos[i] stays in range.
                        for (int i = tempStartPosition; i < tempEndPosition; i++)
                        {
                            try
                            {
                            // This break leaves only the current batch; the outer loop sees the
                            // flag at its next check.
                            if (m_bool == true)
                            {
                                break;
                            }

                            // i is 0-based, so the bar and label run from 0 to iTotal minus 1.
                            progressBar1.Invoke(new Action(() =>
                            {
                                progressBar1.Value = i;
                            }));
                            label1.Invoke(new Action(() =>
                            {
                                label1.Text = "Extracting item No.- " + i.ToString() + " of " + iTotal.ToString();
                            }));
                            OlmMessageInfo info = messageInfos[i];
                            m_OLM.ExtractMapiMessage(info);
                            MailConversionOptions opts = new MailConversionOptions();
                            opts.KeepOriginalEmailAddresses = true;
                            opts.PreserveEmbeddedMessageFormat = true;
                            opts.PreserveRtfContent = true;
                            
                            // String Equals here is exact and case-sensitive, so only these
                            // spellings match. Any other class, including longer ones that merely
                            // start with "IPM.Note", passes every branch and adds no addresses.
                            string messageType = info.MessageClass;
                            if (messageType.Equals("IPM.Note") || messageType.Equals("IPM.NOTE") || messageType.Equals("IPM.Post"))
                            {
                                Aspose.Email.Mapi.MapiMessage map = (Aspose.Email.Mapi.MapiMessage)m_OLM.ExtractMapiMessage(info).ToMapiMessageItem();
                                // Mail items are always scanned, regardless of the category
                                // switches, through GetEmailFromMapimessage on the converted MAPI
                                // message.
                                GetEmailFromMapimessage(map);
                            }
                            else if (messageType.Equals("IPM.Contact"))
                            {
                                // Contacts are read only when m_BoolContact is set, and the cast
                                // relies on an IPM.Contact item converting to a MapiContact.
                                if (m_BoolContact == true)
                                {
                                    Aspose.Email.Mapi.MapiContact map = (Aspose.Email.Mapi.MapiContact)m_OLM.ExtractMapiMessage(info).ToMapiMessageItem();

                                    // Each of the three email slots has its own try, so a failure
                                    // reading one slot is logged and the others are still read.
                                    try
                                    {
                                        string ttt = map.ElectronicAddresses.Email1.EmailAddress;
                                        if (ttt != null)
                                        {
                                            add_address_to_list(ttt, "Contact");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        string dfd = ex.Message;
                                    }

                                    try
                                    {
                                        string ddee = map.ElectronicAddresses.Email2.EmailAddress;
                                        if (ddee != null)
                                        {
                                            add_address_to_list(ddee, "Contact");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        string dfd = ex.Message;
                                    }

                                    try
                                    {
                                        string djjeds = map.ElectronicAddresses.Email3.EmailAddress;
                                        if (djjeds != null)
                                        {
                                            add_address_to_list(djjeds, "Contact");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        string dfd = ex.Message;
                                    }
                                }
                            }
                            else if (messageType.Equals("IPM.DistList"))
                            {
                                // Distribution list members are added under the same "Contact"
                                // label, gated by the same switch as contacts.
                                if (m_BoolContact == true)
                                {
                                    Aspose.Email.Mapi.MapiDistributionList map = (Aspose.Email.Mapi.MapiDistributionList)m_OLM.ExtractMapiMessage(info).ToMapiMessageItem();

                                    try
                                    {
                                        if (map.Members.Count > 0)
                                        {
                                            foreach (Aspose.Email.Mapi.MapiDistributionListMember rr in map.Members)
                                            {
                                                if (rr.EmailAddress != null)
                                                {
                                                    add_address_to_list(rr.EmailAddress, "Contact");
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        string dfd = ex.Message;
                                    }
                                }
                            }
                            else if (messageType.Equals("IPM.Task"))
                            {
                                // Task addresses come from both the attendee list and the
                                // recipient list, each in its own try, and are labelled "Task".
                                if (m_BoolTask == true)
                                {
                                    Aspose.Email.Mapi.MapiTask map = (Aspose.Email.Mapi.MapiTask)m_OLM.ExtractMapiMessage(info).ToMapiMessageItem();
                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient rr1 in map.Users.Attendees)
                                        {
                                            if (rr1.EmailAddress != null)
                                            {
                                                add_address_to_list(rr1.EmailAddress, "Task");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        string dfd = ex.Message;
                                    }
                                    try
                                    {

                                        foreach (Aspose.Email.Mapi.MapiRecipient rr1 in map.Recipients)
                                        {
                                            if (rr1.EmailAddress != null)
                                            {
                                                add_address_to_list(rr1.EmailAddress, "Task");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        string dfd = ex.Message;
                                    }
                                }
                            }
                            else if (messageType.Equals("IPM.Appointment"))
                            {
                                // Appointments contribute the organizer, the recipients and the
                                // appointment attendees, each read in its own try and labelled
                                // "Calendar".
                                if (m_BoolCalendar == true)
                                {
                                    Aspose.Email.Mapi.MapiCalendar map = (Aspose.Email.Mapi.MapiCalendar)m_OLM.ExtractMapiMessage(info).ToMapiMessageItem();
                                    try
                                    {
                                        string dd1 = map.Organizer.EmailAddress;
                                        if (dd1 != null)
                                        {
                                            add_address_to_list(dd1, "Calendar");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        string dfd = ex.Message;
                                    }

                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient rr1 in map.Recipients)
                                        {
                                            if (rr1.EmailAddress != null)
                                            {
                                                add_address_to_list(rr1.EmailAddress, "Calendar");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        string dfd = ex.Message;
                                    }
                                    try
                                    {
                                        foreach (Aspose.Email.Mapi.MapiRecipient rr1 in map.Attendees.AppointmentRecipients)
                                        {
                                            if (rr1.EmailAddress != null)
                                            {
                                                add_address_to_list(rr1.EmailAddress, "Calendar");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        string dfd = ex.Message;
                                    }
                                }
                            }
                            else if (messageType.Equals("IPM.Activity"))
                            {
                                // Journal activities contribute only recipients whose type is
                                // MAPI_BCC; other recipient types are ignored.
                                if (m_BoolJournal == true)
                                {
                                    Aspose.Email.Mapi.MapiJournal map = (Aspose.Email.Mapi.MapiJournal)m_OLM.ExtractMapiMessage(info).ToMapiMessageItem();
                                    try
                                    {
                                        if (map.Recipients.Count > 0)
                                        {
                                            foreach (Aspose.Email.Mapi.MapiRecipient rr1 in map.Recipients)
                                            {
                                                if (rr1.RecipientType.Equals(MapiRecipientType.MAPI_BCC))
                                                {
                                                    string dd = rr1.EmailAddress;
                                                    if (dd != null)
                                                    {
                                                        add_address_to_list(dd, "Journal");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        string dfd = ex.Message;
                                    }
                                }
                            }
                            }
                            catch (Exception exItem)
                            {
                                // Any failure for one message, including a failed cast, is logged
                                // and the batch continues with the next index.
                                WriteLog(DateTime.Now.ToString() + "___" + exItem.Message + "\n" + exItem.StackTrace + "\n______________________________________\n\n\n");
                            }
                        }
                    }
                    // The per-folder address file is written only for folders that had messages,
                    // since this sits inside the iTotal check.
                    if (ExtractEmailAddresses.m_BoolFilePerFolder == true)
                    {
                        // When m_SaveFormat is "outlook", the lists go to save_email_addressescsv;
                        // any other value uses save_email_addresses. Both receive this folder's
                        // output directory.
                        if (m_SaveFormat == "outlook") save_email_addressescsv(dirname); else save_email_addresses(dirname);
                    }
                }
            }
            catch (Exception ex)
            {
                // Most failures end this folder's call, and its subfolders are skipped along with
                // it.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                // That text is .NET's message for an unexpected end of stream, and it is the one
                // error after which recursion into subfolders continues.
                if (ex.Message != "Unable to read beyond the end of the stream.")
                {
                    return;
                }
            }
            // Subfolders are visited after this folder's messages and its address file, each with
            // its own path segment.
            if (olmFolder.SubFolders.Count > 0)
            {
                foreach (OlmFolder subFolder in olmFolder.SubFolders)
                {
                    if (m_bool == true)
                    {
                        // Returning rather than breaking ends this level at once; each caller up
                        // the chain makes the same check before its next subfolder.
                        return;
                    }
                    // strPath has already been made acceptable, and the subfolder name only loses
                    // its colons before being appended.
                    string inboxSubFolderPath = strPath + "\\" + subFolder.Name.Replace(":", "");
                    ExportRecurseOLMAdd(subFolder, inboxSubFolderPath);
                }
            }
        }

        /// <summary>
        /// Builds the output directory for an EML folder node and passes it with the node to
        /// ExportRecurseEMLFolderAdd, logging any failure.
        /// </summary>
        public void ExportRecursiveEMLFolderAdd(TreeNode tr, string path)
        {
            try
            {
                string[] stringSeparators1 = new string[] { "\\" };
                string[] result1;
                // Same segment rebuild as the MSG export, so a leading UNC double backslash is
                // kept and later empty segments are dropped.
                result1 = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split(stringSeparators1, StringSplitOptions.None);
                string strfullEML = "";
                foreach (string rr1 in result1)
                {
                    if (rr1.Equals(""))
                    {
                        if (strfullEML == "" || strfullEML == "\\")
                            strfullEML = "\\";
                    }
                    else
                    {
                        if (strfullEML.Equals(""))
                        {
                            strfullEML = rr1.Trim();
                        }
                        else
                        {
                            strfullEML = strfullEML + "\\" + rr1.Trim();
                        }
                    }
                }
                
                strfullEML = funToMakeDirAcceptable(strfullEML);
                // The acceptable path and the node go to the recursive EML export, which does the
                // per-folder work.
                ExportRecurseEMLFolderAdd(strfullEML, tr);
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
            }
        }

        /// <summary>
        /// Builds the output directory for an EMLX folder node the same way and passes it with the
        /// node to ExportRecurseEMLXFolderAdd.
        /// </summary>
        public void ExportRecursiveEMLXFolderAdd(TreeNode tr, string path)
        {
            try
            {
                string[] stringSeparators1 = new string[] { "\\" };
                string[] result1;
                result1 = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split(stringSeparators1, StringSplitOptions.None);
                string strfullEML = "";
                foreach (string rr1 in result1)
                {
                    if (rr1.Equals(""))
                    {
                        if (strfullEML == "" || strfullEML == "\\")
                            strfullEML = "\\";
                    }
                    else
                    {
                        if (strfullEML.Equals(""))
                        {
                            strfullEML = rr1.Trim();
                        }
                        else
                        {
                            strfullEML = strfullEML + "\\" + rr1.Trim();
                        }
                    }
                }
                strfullEML = funToMakeDirAcceptable(strfullEML);
            
                // Exceptions from the recursive EMLX export propagate to the catch below and are
                // logged.
                ExportRecurseEMLXFolderAdd(strfullEML, tr);
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
            }
        }
    }
}
