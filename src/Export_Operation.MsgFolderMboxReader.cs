/*
 * Exports mail files found on disk to the output format chosen in MainFormCustom.m_Choosed, and
 * parses mbox-style text into separate messages. ExportRecurseMSGFolder walks a tree of folder
 * nodes and converts the .msg files of each checked node. ExportMBOXFolderFile converts the .eml
 * files of a single node into a folder that mirrors its tree path. Both read shared form state:
 * the stop flag m_bool, the date-filter, attachment and naming settings, and the free or expired
 * version flags that cap each folder at 25 files; they report progress through Invoke and log
 * per-file failures without stopping. For paid versions, source file sizes are added to
 * CForLaunchUp.m_UsedSize and stored encrypted in the registry, while funToReadMBOX reads text
 * line by line and asks funCheck which separator lines begin a new message.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Security.AccessControl;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using BelsaNor;
using Aspose.Cells;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Mbox;
using System.Security.Cryptography;
using Aspose.Email.Storage.Pst;

namespace BelsaNor
{
    public partial class Export_Operation : Form
    {
        #region Global

        /// <summary>
        /// Exports every .msg file in a checked node's folder, then recurses into each child node
        /// whether or not that child is checked. dDir is the output folder for this node; each
        /// child gets dDir plus the last segment of its own source path, so a child whose path is
        /// C:\Mail\Inbox\Work receives dDir + "\Work". A failure on one file is logged and skipped;
        /// any other failure is logged by the outer catch and ends this node and any children not
        /// yet visited.
        /// </summary>
        public void ExportRecurseMSGFolder(string dDir, TreeNode tr)
        {
            try
            {
                // Only nodes whose state image index is 1 or 2 have their own files exported; any
                // other value goes straight to the child walk below.
                if (tr.StateImageIndex == 1 || tr.StateImageIndex == 2)
                {
                    FolderIdGetSet objSubNode = (FolderIdGetSet)tr.Tag;
                    // Invoke runs each update on the thread that owns the control, so these label,
                    // tooltip and progress updates can be issued while the export loop runs on
                    // another thread.
                    labelMigratingFolder.Invoke(new Action(() => { labelMigratingFolder.Text = objSubNode.Path; }));
                    labelMigratingFolder.Invoke(new Action(() => { toolTip1.SetToolTip(labelMigratingFolder, objSubNode.Path); }));
                    string dae = "";
                    string allFileType = "*.msg";
                    // GetFiles without a SearchOption looks only at the top level of the folder,
                    // so subfolders are reached solely through child tree nodes. The count sets
                    // the progress maximum and is passed to strToCreateDirectory.
                    var totalItem = Directory.GetFiles(objSubNode.Path, allFileType).Length;

                    // dae is the folder that receives every output file, every saved attachment
                    // and the .mbox file for this node.
                    dae = strToCreateDirectory(dDir, totalItem);
                    // lLoop is 1-based: it doubles as the progress value and the item number
                    // shown, and it advances after every file, including files that fail or are
                    // filtered out.
                    int lLoop = 1;
                    // LTotalSiz sums source file sizes for the used-size total written after the
                    // loop; it stays 0 on free or expired versions.
                    long LTotalSiz = 0;
                    progressBar1.Invoke(new Action(() => { progressBar1.Maximum = totalItem; }));
                    // One writer is shared by all messages of this folder in MBOX mode. It is
                    // opened lazily on the first message that reaches the MBOX branch and disposed
                    // after the loop, so a folder with no passing messages produces no .mbox file.
                    MboxrdStorageWriter storageWriter = null; 
                    foreach (var fName in Directory.GetFiles(objSubNode.Path, allFileType))
                    {
                        try
                        {
                            // Checking the stop flag once per file lets an export end between
                            // messages rather than in the middle of one.
                            if (m_bool) { break; }
                            // Free or expired versions stop after 25 files: lLoop is 1 for the
                            // first file, so files 1 to 25 run and the break fires when lLoop
                            // reaches 26. Paid versions add the size before the message is loaded,
                            // so files that later fail or are filtered out still add to the total.
                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                            {
                                if (lLoop > 25)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                FileInfo fInfo = new FileInfo(fName);
                                LTotalSiz += (int)fInfo.Length;
                            }
                            // Progress is set before the message is loaded, so the bar and the
                            // item count move even for files that later fail or are filtered out.
                            progressBar1.Invoke(new Action(() => { progressBar1.Value = lLoop; }));
                            label1.Invoke(new Action(() => { label1.Text = "Exporting item No.- " + lLoop + " of " + totalItem; }));
                            string[] strArrPath = fName.Split('\\');
                            string strName = "";
                            MsgLoadOptions msgLoadOptions = new MsgLoadOptions();
                            string strVsName = fName;
                            // Paths longer than 248 characters get the \\?\ extended-length prefix
                            // so the Windows file APIs accept them; the Contains check keeps an
                            // already prefixed path from being prefixed twice.
                            if (strVsName.Length > 248 && !strVsName.Contains("\\\\?\\"))
                            {
                                strVsName = @"\\?\" + strVsName;
                            }
                            MapiMessage mMessage1 = MapiMessage.Load(strVsName, msgLoadOptions);
                            bool boolFilter = true;
                            // A message passes when neither date filter is on, or when
                            // funToFilterDate accepts it. The filter needs the loaded message, so
                            // every file is loaded even when its date excludes it.
                            if (m_BoolFilterFrom || m_BoolFilterTo)
                            {
                                if (!funToFilterDate(mMessage1, "mapi"))
                                    boolFilter = false;
                            }
                            else
                            {
                                boolFilter = true;
                            }
                            if (boolFilter)
                            {
                                // Each format has its own branch keyed on
                                // MainFormCustom.m_Choosed; the value can equal at most one of the
                                // literals, so at most one branch runs. Every branch except MBOX
                                // follows the same steps: optionally save attachments into dae,
                                // build a name, strip invalid characters, resolve the final path
                                // and pass the message to that format's exporter.
                                if (MainFormCustom.m_Choosed == "PDF")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        MailConversionOptions conversionOptions = new MailConversionOptions();
                                        conversionOptions.KeepOriginalEmailAddresses = true;
                                        conversionOptions.PreserveEmbeddedMessageFormat = true;
                                        conversionOptions.PreserveRtfContent = true;
                                        FunToSaveAttachment(mMessage1, dae, 1);
                                    }
                                    // FunToReturnNameType builds the base name from the message
                                    // according to m_FileNamingIndex. Splitting on
                                    // GetInvalidFileNameChars and concatenating the parts removes
                                    // those characters; for example, a name Re: Q1/Q2 becomes Re
                                    // Q1Q2.
                                    strName = FunToReturnNameType(mMessage1, m_FileNamingIndex, 1);
                                    strName = string.Concat(strName.Split(Path.GetInvalidFileNameChars())).Trim();
                                    // con is a reserved device name on Windows, and an empty name
                                    // would leave only the extension, so both are replaced with
                                    // Empty.
                                    if (strName == "con" || strName == "")
                                    {
                                        strName = "Empty";
                                    }

                                    string dd = dae + "\\" + strName + ".pdf";

                                    // The candidate path goes through FunToReturnAcceptedPath, and
                                    // the exporter writes to the path it returns rather than to
                                    // the raw concatenation.
                                    dd = FunToReturnAcceptedPath(dd);
                                    funToExportInPDF(mMessage1, "MSG", dd);
                                }
                                if (MainFormCustom.m_Choosed == "DOC")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(mMessage1, dae, 1);
                                    }
                                    strName = FunToReturnNameType(mMessage1, m_FileNamingIndex, 1);
                                    strName = string.Concat(strName.Split(Path.GetInvalidFileNameChars())).Trim();
                                    if (strName == "con" || strName == "")
                                    {
                                        strName = "Empty";
                                    }

                                    string dd = FunToReturnAcceptedPath(dae + "\\" + strName + ".doc");

                                    funToExportInDOC(mMessage1, "MSG", dd);
                                }


                                if (MainFormCustom.m_Choosed == "HTML")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        MailConversionOptions conversionOptions = new MailConversionOptions();
                                        conversionOptions.KeepOriginalEmailAddresses = true;
                                        conversionOptions.PreserveEmbeddedMessageFormat = true;
                                        conversionOptions.PreserveRtfContent = true;
                                        FunToSaveAttachment(mMessage1, dae, 1);
                                    }
                                    strName = FunToReturnNameType(mMessage1, m_FileNamingIndex, 1);
                                    strName = string.Concat(strName.Split(Path.GetInvalidFileNameChars())).Trim();
                                    if (strName == "con" || strName == "")
                                    {
                                        strName = "Empty";
                                    }
                                    string dd = dae + "\\" + strName + ".html";

                                    dd = FunToReturnAcceptedPath(dd);
                                    funToExportInHTML(mMessage1, "MSG", dd);
                                }

                                if (MainFormCustom.m_Choosed == "MHT")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        MailConversionOptions conversionOptions = new MailConversionOptions();
                                        conversionOptions.KeepOriginalEmailAddresses = true;
                                        conversionOptions.PreserveEmbeddedMessageFormat = true;
                                        conversionOptions.PreserveRtfContent = true;
                                        FunToSaveAttachment(mMessage1, dae, 1);
                                    }
                                    strName = FunToReturnNameType(mMessage1, m_FileNamingIndex, 1);
                                    strName = string.Concat(strName.Split(Path.GetInvalidFileNameChars())).Trim();
                                    if (strName == "con" || strName == "")
                                    {
                                        strName = "Empty";
                                    }
                                    string dd = dae + "\\" + strName + ".mht";
                                    dd = FunToReturnAcceptedPath(dd);
                                    funToExportInMHT(mMessage1, "MSG", dd);
                                }

                                if (MainFormCustom.m_Choosed == "EML")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(mMessage1, dae, 1);
                                    }
                                    strName = FunToReturnNameType(mMessage1, m_FileNamingIndex, 1);
                                    strName = string.Concat(strName.Split(Path.GetInvalidFileNameChars())).Trim();
                                    if (strName == "con" || strName == "")
                                    {
                                        strName = "Empty";
                                    }
                                    string dd = dae + "\\" + strName + ".eml";

                                    dd = FunToReturnAcceptedPath(dd);
                                    funToExportInEML(mMessage1, "MSG", dd);
                                }

                                if (MainFormCustom.m_Choosed == "MSG")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(mMessage1, dae, 1);
                                    }
                                    strName = FunToReturnNameType(mMessage1, m_FileNamingIndex, 1);
                                    strName = string.Concat(strName.Split(Path.GetInvalidFileNameChars())).Trim();
                                    if (strName == "con" || strName == "")
                                    {
                                        strName = "Empty";
                                    }
                                    string dd = dae + "\\" + strName + ".msg";

                                    dd = FunToReturnAcceptedPath(dd);
                                    funToExportInMSG(mMessage1, "MSG", dd);

                                }
                                if (MainFormCustom.m_Choosed == "DOCX")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(mMessage1, dae, 1);
                                    }
                                    strName = FunToReturnNameType(mMessage1, m_FileNamingIndex, 1);
                                    strName = string.Concat(strName.Split(Path.GetInvalidFileNameChars())).Trim();
                                    if (strName == "con" || strName == "")
                                    {
                                        strName = "Empty";
                                    }
                                    string dd = dae + "\\" + strName + ".docx";

                                    dd = FunToReturnAcceptedPath(dd);
                                    funToExportInDOCX(mMessage1, "MSG", dd);
                                }
                                // Unlike the other formats, MBOX puts every passing message of the
                                // folder into one file instead of writing one file per message,
                                // and this branch saves no attachments separately.
                                if (MainFormCustom.m_Choosed == "MBOX")
                                {
                                    if (storageWriter == null)
                                    {
                                        // The .mbox file is named after the last segment of the
                                        // source folder path with any extension dropped, so
                                        // C:\Mail\Inbox gives Inbox.mbox inside dae. The local is
                                        // named Path, so System.IO.Path has to be written in full
                                        // on this line.
                                        string Path = FunToReturnAcceptedPath(dae + "\\" + System.IO.Path.GetFileNameWithoutExtension(objSubNode.Path) + ".mbox");
                                        storageWriter = new MboxrdStorageWriter(Path, false);
                                    }

                                    var convertOptions = new MailConversionOptions();
                                    // The MAPI message is converted to a MailMessage with default
                                    // conversion options before it is appended to the mbox file.
                                    storageWriter.WriteMessage(mMessage1.ToMailMessage(convertOptions));
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // A per-file failure goes to the detailed log with its stack trace,
                            // and also to the outer report without the trace when m_BoolLogReport
                            // is on; the loop then continues with the next file.
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            if (m_BoolLogReport)
                            {
                                WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                            }
                        }
                        // This line is reached for failed files too, because the catch above does
                        // not leave the loop.
                        lLoop++;

                    }
                    // The used-size total is updated once per folder rather than once per file.
                    // The folder's byte count is added to CForLaunchUp.m_UsedSize and the total is
                    // turned to text. It is encrypted by AesOperation with the IV and key from
                    // funToIV and funToAESKEY, and the same ciphertext is stored as value v12
                    // under both the machine-wide key and the per-user key.
                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                    {
                        if (LTotalSiz > 0)
                        {

                            // The second argument opens the key for writing. OpenSubKey returns
                            // null when the key does not exist, and the WOW6432Node path is then
                            // tried, which is where 32-bit registry entries live on 64-bit
                            // Windows.
                            RegistryKey objView = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                            if (objView == null)
                            {
                                objView = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                            }
                            RegistryKey objViews = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);

                            CForLaunchUp.m_UsedSize += LTotalSiz;
                            string latestSize = CForLaunchUp.m_UsedSize.ToString();
                            if (latestSize != "")
                            {


                                latestSize = AesOperation.Encrypt(latestSize, funToIV(), funToAESKEY());


                                objView.SetValue("v12", latestSize);
                                objViews.SetValue("v12", latestSize);
                            }
                        }
                    }
                    // Disposing the writer closes the .mbox file; the null check skips folders
                    // where no message reached the MBOX branch.
                    if (storageWriter != null)
                    {
                        storageWriter.Dispose();
                    }
                }
                // Children are visited even when this node itself was not exported, so checking
                // only a subfolder still exports that subfolder.
                if (tr.Nodes != null && tr.Nodes.Count > 0)
                {
                    foreach (TreeNode item in tr.Nodes)
                    {
                        if (m_bool) { break; }
                        // The child's output folder is named after the last segment of its source
                        // path, split on either kind of slash; for D:/Mail/Sent the child receives
                        // dDir + "\Sent".
                        string[] str1Arr = ((FolderIdGetSet)item.Tag).Path.Split('\\', '/');
                        string strName = str1Arr[str1Arr.Length - 1];
                        ExportRecurseMSGFolder(dDir + "\\" + strName, item);
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception outside the per-file loop, for example when the folder cannot be
                // listed, is logged here and is not passed on to the caller.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (m_BoolLogReport)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                }
            }
        }
        /// <summary>
        /// Exports the .eml files directly inside one tree node's folder and does not visit child
        /// nodes. The output folder mirrors the node's tree path under MainFormCustom.m_MainPath.
        /// The per-message steps match the .msg export, but there is no MBOX branch, and the final
        /// path gets its own length check.
        /// </summary>
        public void ExportMBOXFolderFile(TreeNode tr, string path)
        {

            try
            {
                FolderIdGetSet objSubNode = (FolderIdGetSet)tr.Tag;
                // The target path joins the main output path with the node's full tree path, with
                // every colon removed from the tree path, then rebuilds it with each segment
                // trimmed. For example, m_MainPath D:\Out and FullPath C:\Mail \Inbox give
                // D:\Out\C\Mail\Inbox; the colon of m_MainPath stays because only FullPath is
                // stripped.
                string[] strPathArr = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string strTemPath = "";
                foreach (string item in strPathArr)
                {
                    // The first segment starts the path without a leading backslash, and each
                    // later segment is appended after one.
                    if (strTemPath.Equals(""))
                        strTemPath = item.Trim();
                    else
                        strTemPath += "\\" + item.Trim();
                }

                // The path returned by funToMakeDirAcceptable is the base that is passed to
                // strToCreateDirectory.
                strTemPath = funToMakeDirAcceptable(strTemPath);

                // Unlike the .msg export, the label and tooltip show the node's tree path rather
                // than its folder path on disk.
                labelMigratingFolder.Invoke(new Action(() => { labelMigratingFolder.Text = tr.FullPath; }));
                labelMigratingFolder.Invoke(new Action(() => { toolTip1.SetToolTip(labelMigratingFolder, tr.FullPath); }));
                // Only the top level of the folder is searched, so .eml files in subfolders are
                // not part of this export. When none are found, no folder is created and no
                // progress is shown.
                string[] strArr = Directory.GetFiles(objSubNode.Path, "*.eml", SearchOption.TopDirectoryOnly);
                if (strArr != null && strArr.Length > 0)
                {
                    string dDir = "";


                    // dDir, the folder strToCreateDirectory returns for this target and item
                    // count, receives every output file and saved attachment of this node.
                    dDir = strToCreateDirectory(strTemPath, strArr.Length);
                    if (strArr.Length > 0)
                    {
                        // i is 0-based: the progress value and the number shown start at 0 for the
                        // first message, and i grows after every file, including failures and
                        // filtered ones.
                        int i = 0;
                        long lTotalSize = 0;
                        progressBar1.Invoke(new Action(() => { progressBar1.Maximum = strArr.Length; }));
                        foreach (string strVal in strArr)
                        {
                            try
                            {
                                var emlLoadOptions = new EmlLoadOptions();
                                emlLoadOptions.PreserveTnefAttachments = true;

                                string stNewPath1 = strVal;
                                if (stNewPath1.Length > 248 && !stNewPath1.Contains("\\\\?\\"))
                                {
                                    stNewPath1 = @"\\?\" + stNewPath1;
                                }

                                // Each file is loaded as an EML MailMessage with TNEF attachments
                                // kept, then converted to a MapiMessage so the same helpers used
                                // for .msg input can take it. The load happens before the stop and
                                // version checks below, so the file at which a limit stops the
                                // loop is still read once.
                                Aspose.Email.Mapi.MapiMessage mMessage1 = Aspose.Email.Mapi.MapiMessage.FromMailMessage(Aspose.Email.MailMessage.Load(stNewPath1, emlLoadOptions));

                                if (m_bool) { break; }

                                // Free or expired versions stop at 25 files: i is 0 for the first
                                // file, so files 0 to 24 run. Paid versions add the file size
                                // before filtering, so filtered-out files still count toward the
                                // total.
                                if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                {
                                    if (i >= 25)
                                        break;
                                }
                                else
                                {
                                    FileInfo fInfo = new FileInfo(strVal);
                                    lTotalSize += (int)fInfo.Length;
                                }

                                bool boolFilter = true;
                                if (m_BoolFilterFrom || m_BoolFilterTo)
                                {
                                    if (!funToFilterDate(mMessage1, "mapi"))
                                        boolFilter = false;
                                }
                                else
                                {
                                    boolFilter = true;
                                }
                                if (boolFilter)
                                {
                                    // Progress is updated only for messages that pass the filter,
                                    // so after skipped messages the bar jumps straight to the
                                    // current index.
                                    progressBar1.Invoke(new Action(() => { progressBar1.Value = i; }));
                                    label1.Invoke(new Action(() => { label1.Text = "Exporting item No.- " + i + " of " + strArr.Length; }));
                                    // The subject seeds strName, but every format branch replaces
                                    // it with the name from FunToReturnNameType.
                                    string strName = mMessage1.Subject;
                                    if (MainFormCustom.m_Choosed == "PDF")
                                    {
                                        if (m_BoolSaveAttachment)
                                        {

                                            FunToSaveAttachment(mMessage1, dDir, 1);
                                        }
                                        strName = FunToReturnNameType(mMessage1, m_FileNamingIndex, 1);
                                        strName = string.Concat(strName.Split(Path.GetInvalidFileNameChars())).Trim();
                                        if (strName == "con" || strName == "")
                                        {
                                            strName = "Empty";
                                        }
                                        string dd = FunToReturnAcceptedPath(dDir + "\\" + strName + ".pdf");
                                        // A resolved path longer than 260 characters gets the \\?\
                                        // prefix unless it already has one, so the exporter can
                                        // write past the usual Windows path limit; each format
                                        // branch below repeats this step.
                                        if (dd.Length > 260 && !dd.Contains("\\\\?\\"))
                                        {
                                            dd = @"\\?\" + dd;
                                        }

                                  
                                        funToExportInPDF(mMessage1, "MSG", dd);
                                    }
                                    if (MainFormCustom.m_Choosed == "DOC")
                                    {
                                        if (m_BoolSaveAttachment)
                                        {

                                            FunToSaveAttachment(mMessage1, dDir, 1);
                                        }
                                        strName = FunToReturnNameType(mMessage1, m_FileNamingIndex, 1);
                                        strName = string.Concat(strName.Split(Path.GetInvalidFileNameChars())).Trim();
                                        if (strName == "con" || strName == "")
                                        {
                                            strName = "Empty";
                                        }
                                        string dd = FunToReturnAcceptedPath(dDir + "\\" + strName + ".doc");
                                        if (dd.Length > 260 && !dd.Contains("\\\\?\\"))
                                        {
                                            dd = @"\\?\" + dd;
                                        }

                                    
                                        funToExportInDOC(mMessage1, "MSG", dd);
                                    }

                                    if (MainFormCustom.m_Choosed == "HTML")
                                    {
                                        if (m_BoolSaveAttachment)
                                        {

                                            FunToSaveAttachment(mMessage1, dDir, 1);
                                        }
                                        strName = FunToReturnNameType(mMessage1, m_FileNamingIndex, 1);
                                        strName = string.Concat(strName.Split(Path.GetInvalidFileNameChars())).Trim();
                                        if (strName == "con" || strName == "")
                                        {
                                            strName = "Empty";
                                        }
                                        string dd = FunToReturnAcceptedPath(dDir + "\\" + strName + ".html");
                                        if (dd.Length > 260 && !dd.Contains("\\\\?\\"))
                                        {
                                            dd = @"\\?\" + dd;
                                        }
                                        funToExportInHTML(mMessage1, "MSG", dd);
                                    }

                                    if (MainFormCustom.m_Choosed == "MHT")
                                    {
                                        if (m_BoolSaveAttachment)
                                        {

                                            FunToSaveAttachment(mMessage1, dDir, 1);
                                        }
                                        strName = FunToReturnNameType(mMessage1, m_FileNamingIndex, 1);
                                        strName = string.Concat(strName.Split(Path.GetInvalidFileNameChars())).Trim();
                                        if (strName == "con" || strName == "")
                                        {
                                            strName = "Empty";
                                        }
                                        string dd = FunToReturnAcceptedPath(dDir + "\\" + strName + ".mht");
                                        if (dd.Length > 260 && !dd.Contains("\\\\?\\"))
                                        {
                                            dd = @"\\?\" + dd;
                                        }

                                   
                                        funToExportInMHT(mMessage1, "MSG", dd);
                                    }

                                    if (MainFormCustom.m_Choosed == "EML")
                                    {
                                        if (m_BoolSaveAttachment)
                                        {

                                            FunToSaveAttachment(mMessage1, dDir, 1);
                                        }
                                        strName = FunToReturnNameType(mMessage1, m_FileNamingIndex, 1);
                                        strName = string.Concat(strName.Split(Path.GetInvalidFileNameChars())).Trim();
                                        if (strName == "con" || strName == "")
                                        {
                                            strName = "Empty";
                                        }
                                        string dd = FunToReturnAcceptedPath(dDir + "\\" + strName + ".eml");
                                        if (dd.Length > 260 && !dd.Contains("\\\\?\\"))
                                        {
                                            dd = @"\\?\" + dd;
                                        }

                                    
                                        funToExportInEML(mMessage1, "MSG", dd);
                                    }

                                    if (MainFormCustom.m_Choosed == "MSG")
                                    {
                                        if (m_BoolSaveAttachment)
                                        {

                                            FunToSaveAttachment(mMessage1, dDir, 1);
                                        }
                                        strName = FunToReturnNameType(mMessage1, m_FileNamingIndex, 1);
                                        strName = string.Concat(strName.Split(Path.GetInvalidFileNameChars())).Trim();
                                        if (strName == "con" || strName == "")
                                        {
                                            strName = "Empty";
                                        }
                                        string dd = FunToReturnAcceptedPath(dDir + "\\" + strName + ".msg");
                                        if (dd.Length > 260 && !dd.Contains("\\\\?\\"))
                                        {
                                            dd = @"\\?\" + dd;
                                        }
                                    
                                        funToExportInMSG(mMessage1, "MSG", dd);

                                    }
                                    if (MainFormCustom.m_Choosed == "DOCX")
                                    {
                                        if (m_BoolSaveAttachment)
                                        {

                                            FunToSaveAttachment(mMessage1, dDir, 1);
                                        }
                                        strName = FunToReturnNameType(mMessage1, m_FileNamingIndex, 1);
                                        strName = string.Concat(strName.Split(Path.GetInvalidFileNameChars())).Trim();
                                        if (strName == "con" || strName == "")
                                        {
                                            strName = "Empty";
                                        }
                                        string dd = FunToReturnAcceptedPath(dDir + "\\" + strName + ".docx");
                                        if (dd.Length > 260 && !dd.Contains("\\\\?\\"))
                                        {
                                            dd = @"\\?\" + dd;
                                        }
                                        funToExportInDOCX(mMessage1, "MSG", dd);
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
                            i++;
                        }

                        // The used-size total is updated only for paid versions, and only when
                        // MainFormCustom.m_ViewType is exactly MBOX Folder; in every other case
                        // the bytes counted above are not stored.
                        if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                        {
                            if (MainFormCustom.m_ViewType.Equals("MBOX Folder"))
                            {
                                if (lTotalSize > 0)
                                {
                                    // This uses the same keys, fallback path and encrypted v12
                                    // value as the .msg export, but here the encrypted text is
                                    // written without first testing whether it is empty.
                                    RegistryKey objView = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                    if (objView == null)
                                    {
                                        objView = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                    }
                                    RegistryKey objViews = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);


                                    CForLaunchUp.m_UsedSize += lTotalSize;
                                    string latestSize = CForLaunchUp.m_UsedSize.ToString();

                                    latestSize = AesOperation.Encrypt(latestSize, funToIV(), funToAESKEY());

                                    objView.SetValue("v12", latestSize);
                                    objViews.SetValue("v12", latestSize);
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // An exception outside the per-file loop, such as a failure to list the folder or
                // create the output directory, is logged here and is not passed on to the caller.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (m_BoolLogReport)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                }
            }

        }
        #endregion
        #region MBOX
        /// <summary>
        /// Decides whether line, which already contains the separator, starts a new message, using
        /// the three lines before it: sLineL1 is the line just before, sLineL2 the one before that,
        /// and sLineL3 the one before that. The first test that applies decides the result, in this
        /// order: a -- on L1, then on L2, then on L3, then the line itself starting with From -,
        /// From , or Return-Path:. Any exception is swallowed and the value set so far is returned.
        /// </summary>
        public bool funCheck(string sLineL1, string sLineL2, string sLineL3, string line)
        {
            bool blRet = false;

            try
            {


                // A previous line containing -- counts only if it is longer than 2 characters and
                // ends with --, so --b1-- gives true while --b1 and a bare -- give false. Because
                // this test comes first, a -- anywhere in the previous line decides the result
                // even when the current line starts with From .
                if (sLineL1.Contains("--"))
                {
                    if (sLineL1.Length > 2)
                    {
                        string ssVal = sLineL1.Substring(sLineL1.Length - 2, 2);
                        if (ssVal != null && (ssVal == "--"))
                        {
                            blRet = true;
                        }
                        else
                        {
                            blRet = false;
                        }
                    }
                    else
                    {
                        blRet = false;
                    }
                }
                else if (sLineL2 != null && sLineL2.Contains("--"))
                {
                    if (sLineL1 == "")
                    {
                        blRet = true;
                    }
                    if (sLineL2.Length > 2)
                    {
                        string ssVal = sLineL2.Substring(sLineL2.Length - 2, 2);
                        if (ssVal != null && (ssVal == "--"))
                        {
                            blRet = true;
                        }
                        else
                        {
                            blRet = false;
                        }
                    }
                    else
                    {
                        blRet = false;
                    }
                }
                else if (sLineL3 != null && sLineL3.Contains("--"))
                {
                    if (sLineL1 == "")
                    {
                        blRet = true;
                    }
                    if (sLineL2 == "")
                    {
                        blRet = true;
                    }
                    if (sLineL3.Length > 2)
                    {
                        string ssVal = sLineL3.Substring(sLineL3.Length - 2, 2);
                        if (ssVal != null && (ssVal == "--"))
                        {
                            blRet = true;
                        }
                        else
                        {
                            blRet = false;
                        }
                    }
                    else
                    {
                        blRet = false;
                    }
                }
                else if (line.Contains("From -"))
                {
                    if (sLineL1 == "")
                    {
                        blRet = true;
                    }

                    if (line.Length > 5)
                    {
                        string ssVal = line.Substring(0, 6);

                        if (ssVal != null && (ssVal == "From -"))
                        {
                            blRet = true;
                        }
                        else
                        {
                            blRet = false;
                        }
                    }
                    else
                    {
                        blRet = false;
                    }
                }
                else if (line.Contains("From "))
                {
                    if (sLineL1 == "")
                    {
                        blRet = true;
                    }

                    if (line.Length > 4)
                    {
                        string ssVal = line.Substring(0, 5);

                        if (ssVal != null && (ssVal == "From "))
                        {
                            blRet = true;
                        }
                        else
                        {
                            blRet = false;
                        }
                    }
                    else
                    {
                        blRet = false;
                    }
                }
                else if (line.Contains("Return-Path:"))
                {
                    if (sLineL1 == "")
                    {
                        blRet = true;
                    }

                    if (line.Length > 11)
                    {
                        string ssVal = line.Substring(0, 12);

                        if (ssVal != null && (ssVal == "Return-Path:"))
                        {
                            blRet = true;
                        }
                        else
                        {
                            blRet = false;
                        }
                    }
                    else
                    {
                        blRet = false;
                    }
                }
            }
            catch (Exception w)
            {

            }
            // false is also returned when none of the tests apply to the line.
            return blRet;
        }
        /// <summary>
        /// Splits an mbox-style text file into MailMessage objects. The separator is chosen from
        /// the first 512 bytes, and the file is then read line by line. A separator line that
        /// funCheck accepts ends the current message, and that message's buffered text is parsed as
        /// EML. Messages that fail to parse are skipped; the list holds the parsed messages in file
        /// order and is returned even when an error stops reading partway.
        /// </summary>
        public List<MailMessage> funToReadMBOX(string path)
        {
            List<MailMessage> lst = new List<MailMessage>();
            try
            {
                string sName = "From ";
                System.IO.FileInfo fInfo = new FileInfo(path);
                using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
                {
                    // Only the first 512 bytes are sampled, decoded as UTF-8, to choose the
                    // separator; a shorter file yields fewer bytes. From - is tested before From
                    // because any text containing From - also contains From , so the more specific
                    // marker wins. Return-Path: is used only when neither appears, and From stays
                    // the default when none appears.
                    byte[] nBytes = reader.ReadBytes(512);
                    string lStr = System.Text.Encoding.UTF8.GetString(nBytes);

                    if (lStr.Contains("From -") || lStr.Contains("From ") || lStr.Contains("Return-Path:"))
                    {
                        if (lStr.Contains("From -"))
                        {
                            sName = "From -";
                        }
                        else if (lStr.Contains("From "))
                        {
                            sName = "From ";
                        }
                        else if (lStr.Contains("Return-Path:"))
                        {
                            sName = "Return-Path:";
                        }
                    }
                    // The sampling reader is closed here, before the same file is opened again
                    // with a StreamReader for the line-by-line pass.
                    reader.Dispose();
                    using (StreamReader file = new StreamReader(path))
                    {
                        var stBuilder = new System.Text.StringBuilder();
                        string line;
                        // These hold the last three lines read, newest first, for funCheck; all
                        // three stay null until the first line has been read.
                        string sLineL1 = null;
                        string sLineL2 = null;
                        string sLineL3 = null;
                        while ((line = file.ReadLine()) != null)
                        {

                            // Contains matches the separator anywhere in the line, and funCheck
                            // then decides whether it is really a boundary; a line without the
                            // separator is added to the current message.
                            if (line.Contains(sName))
                            {
                                #region If Equal
                                // && binds tighter than ||, so this is true for the very first
                                // line of the file or when funCheck accepts the line. After the
                                // first line sLineL1 holds a line, so funCheck is not called with
                                // a null previous line from here.
                                if (sLineL1 == null && sLineL2 == null && sLineL3 == null || funCheck(sLineL1, sLineL2, sLineL3, line) == true)
                                {
                                    // On a boundary, the buffered text is parsed and the boundary
                                    // line starts the next buffer. When the buffer is still empty,
                                    // as for a separator on the file's first line, nothing is
                                    // parsed and the line is not kept, so the first message's text
                                    // starts on the line after it.
                                    if (stBuilder.Length > 0)
                                    {
                                        string sValue = stBuilder.ToString();
                                        // The buffer is re-encoded as UTF-8 with its lines joined
                                        // by Environment.NewLine, so the parser sees normalized
                                        // line endings rather than the file's original ones.
                                        System.IO.MemoryStream stream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(sValue.ToString()));
                                        if (stream != null)
                                        {
                                            try
                                            {
                                                var emlLoadOptions = new EmlLoadOptions();
                                                emlLoadOptions.PreserveTnefAttachments = true;
                                                // A parse error drops only this chunk after it is
                                                // logged, and reading continues with the next line.
                                                MailMessage msg = MailMessage.Load(stream, emlLoadOptions);
                                                if (msg != null)
                                                {
                                                    lst.Add(msg);
                                                }
                                            }
                                            catch (Exception rty)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + rty.Message + "\n" + rty.StackTrace + "\n______________________________________\n\n\n");
                                                if (m_BoolLogReport)
                                                {
                                                    WriteLogOuter(DateTime.Now.ToString() + "___" + rty.Message + "\n______________________________________\n");
                                                }
                                            }
                                        }
                                        stream.Dispose();
                                        stBuilder = new StringBuilder();
                                        stBuilder.AppendLine(line);
                                    }
                                }
                                #endregion
                                else
                                {
                                    stBuilder.AppendLine(line);
                                }
                            }
                            else
                            {
                                stBuilder.AppendLine(line);
                            }
                            // The history shifts on every line, whether or not it is a boundary,
                            // so funCheck sees the three lines just before the current one.
                            sLineL3 = sLineL2;
                            sLineL2 = sLineL1;
                            sLineL1 = line;
                        }
                        // Whatever remains after the last line is the final message; unlike
                        // boundary chunks, a parse failure here is ignored without logging.
                        if (stBuilder.Length > 0)
                        {
                            string sValue = stBuilder.ToString();
                            System.IO.MemoryStream stream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(sValue.ToString()));
                            if (stream != null)
                            {
                                try
                                {
                                    var emlLoadOptions = new EmlLoadOptions();
                                    emlLoadOptions.PreserveTnefAttachments = true;
                                    MailMessage msg = MailMessage.Load(stream, emlLoadOptions);
                                    if (msg != null)
                                    {
                                        lst.Add(msg);
                                    }
                                }
                                catch (Exception re)
                                {
                                }
                            }
                            stream.Dispose();
                        }

                        // If no message was parsed, an extensionless file whose buffered text
                        // contains both To: and From: is tried once more as a single message.
                        // stBuilder holds the text gathered since the last accepted boundary.
                        // GetExtension returns an empty string for a path without an extension.
                        if (lst.Count == 0)
                        {
                            string sValue = stBuilder.ToString();
                            if (System.IO.Path.GetExtension(path) == null || System.IO.Path.GetExtension(path) == "")
                            {
                                if (sValue.Contains("To:") && sValue.Contains("From:"))
                                {
                                    try
                                    {
                                        System.IO.MemoryStream vStream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(sValue.ToString()));
                                        if (vStream != null)
                                        {
                                            try
                                            {
                                                var emlLoadOptions = new EmlLoadOptions();
                                                emlLoadOptions.PreserveTnefAttachments = true;
                                                MailMessage msg = MailMessage.Load(vStream, emlLoadOptions);
                                                if (msg != null)
                                                {
                                                    lst.Add(msg);
                                                }
                                            }
                                            catch (Exception re)
                                            {
                                            }
                                        }
                                    }
                                    catch (Exception re)
                                    {
                                    }
                                }
                            }
                        }
                        file.Dispose();
                    }
                }
                // WaitForPendingFinalizers blocks until finalizers that are already queued have
                // run; it does not start a collection itself.
                GC.WaitForPendingFinalizers();
            }
            catch (Exception hg)
            {
                // An error while opening or reading the file ends the pass. It is written only to
                // the outer report, only when m_BoolLogReport is on, and the messages parsed so
                // far are still returned.
                if (m_BoolLogReport)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + hg.Message + "\n______________________________________\n");
                }
            }
            // The list is created at the start, so an empty list rather than null is returned when
            // nothing could be parsed.
            return lst;
        }
        #endregion
    }
}
