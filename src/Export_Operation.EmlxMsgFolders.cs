/*
 * Exports mail items to the output format chosen in MainFormCustom.m_Choosed: PDF, DOC, DOCX,
 * HTML, MHT, EML, MSG, or one MBOX file per folder. ExportRecurseEMLXFolder walks a TreeNode
 * subtree and exports the .emlx files in the folder of each node whose state image index is 1 or
 * 2. ExportMSGFolderSearch exports the file list stored on a single node, after building its
 * output path the same way ExportRecursiveMSGFolder does. Both loops load each file as a
 * MapiMessage, apply the optional date filter and stop on m_bool or after 25 items in free or
 * expired mode. Afterwards they add the bytes read to CForLaunchUp.m_UsedSize and store that
 * total, encrypted, as "v12" in the registry.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Aspose.Email;

using Microsoft.Win32;
using Aspose.Words;

namespace BelsaNor
{
    public partial class Export_Operation : Form
    {
        /// <summary>
        /// Exports the folder behind tr into dDir, then calls itself for every child node with dDir
        /// extended by the last segment of the child's path. The whole body sits in one try, so an
        /// error outside the per-file loop, such as a bad Tag cast, is logged and ends the call for
        /// this node and its children. Errors on a single file are caught inside the loop, and the
        /// export moves on to the next file.
        /// </summary>
        public void ExportRecurseEMLXFolder(string dDir, TreeNode tr)
        {
            try
            {
                // Only nodes with state image index 1 or 2 export their own files. The child loop
                // further down runs for every node regardless of this index, so a node can be
                // skipped while its children are still exported.
                if (tr.StateImageIndex == 1 || tr.StateImageIndex == 2)
                {
                    // The node's Tag must hold a FolderIdGetSet; any other object makes the cast
                    // throw, and the outer catch logs it.
                    FolderIdGetSet objSubNode = (FolderIdGetSet)tr.Tag;
                    // The labels and progress bar are updated through Invoke so that each change
                    // runs on the thread that owns the control. This lets the method run on a
                    // worker thread.
                    labelMigratingFolder.Invoke(new Action(() => { labelMigratingFolder.Text = objSubNode.Path; }));
                    labelMigratingFolder.Invoke(new Action(() => { toolTip1.SetToolTip(labelMigratingFolder, objSubNode.Path); }));
                    string strMsgDir = "";
                    string ext = "*.emlx";
                    // Only *.emlx files directly in this folder are counted; subfolders are
                    // reached later through the child nodes, not through this listing.
                    int iTotal = Directory.GetFiles(objSubNode.Path, ext).Length;
                    // strToCreateDirectory is given the file count along with the target path, and
                    // it returns the directory the exported files are written into.
                    strMsgDir = strToCreateDirectory(dDir, iTotal);
                    int i = 1;


                    // The progress maximum is the full file count even in free mode, so with 40
                    // files and the 25-item limit the bar stops at 25 of 40.
                    progressBar1.Invoke(new Action(() => { progressBar1.Maximum = iTotal; }));
                    // The writer is created on the first message that reaches the MBOX branch. If
                    // every message is filtered out or fails, no .mbox file is created for this
                    // folder.
                    Aspose.Email.Storage.Mbox.MboxrdStorageWriter m_MboxrdStorageWriter = null;

                    // Running total, in bytes, of the files read in this folder. It is added to
                    // the stored usage figure after the loop.
                    long l_size = 0;

                    // The folder is listed a second time here. The loop works on this listing,
                    // while iTotal comes from the first one.
                    foreach (string fDir in Directory.GetFiles(objSubNode.Path, ext))
                    {
                        try
                        {
                            // m_bool is the stop flag. It is checked before each file and before
                            // each child node, so a stop takes effect between items and never in
                            // the middle of one.
                            if (m_bool == true)
                                break;
                            // In free or expired mode the loop breaks once i passes 25. Because i
                            // counts every file it reaches, files that are filtered out or fail to
                            // load still count toward the 25.
                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                            {
                                if (i <= 25) { }
                                else
                                    break;
                            }
                            // Sizes are only summed when the version is neither free nor expired,
                            // which matches the later block that writes the total to the registry.
                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion) { }
                            else
                            {
                                System.IO.FileInfo fileInfo = new System.IO.FileInfo(fDir);//size in byte
                                // The size is added before the file is loaded or filtered, so
                                // skipped and failed files count too. For example, files of 1000,
                                // 2500 and 500 bytes give l_size = 4000, whatever happens to them
                                // afterwards.
                                l_size = l_size + (int)fileInfo.Length;
                            }
                            // i is copied into the lambda by reference and read when Invoke runs.
                            // Invoke blocks until the UI thread has run it, so the value shown is
                            // the current item number.
                            progressBar1.Invoke(new Action(() => { progressBar1.Value = i; }));
                            label1.Invoke(new Action(() => { label1.Text = "Exporting item No.- " + i.ToString() + " of " + iTotal.ToString(); }));
                            string[] sSplittedArray = fDir.Split('\\');
                            string picklistFileName = "";
                            // PreserveEmbeddedMessageFormat keeps attached messages in their own
                            // format while the .emlx file is loaded.
                            Aspose.Email.EmlxLoadOptions loadOptions = new Aspose.Email.EmlxLoadOptions();
                            loadOptions.PreserveEmbeddedMessageFormat = true;


                            string mailFilepath1 = fDir;

                            // Paths longer than 248 characters get the \\?\ prefix so Windows
                            // accepts the full length. The Contains check stops a path that
                            // already has the prefix from getting it twice.
                            if (mailFilepath1.Length > 248 && !mailFilepath1.Contains("\\\\?\\"))
                                mailFilepath1 = "\\\\?\\"+mailFilepath1;
                            

                            // If loading throws, the catch below logs the error and the loop
                            // continues with the next file. i is still incremented.
                            Aspose.Email.Mapi.MapiMessage msg = Aspose.Email.Mapi.MapiMessage.Load(mailFilepath1, loadOptions);
                            bool boolPass = true;


                            // The date filter is only consulted when a From or To bound is
                            // enabled. In that case funToFilterDate decides for this message,
                            // treating it as a MAPI message.
                            if (m_BoolFilterFrom || m_BoolFilterTo)
                            {
                                if (funToFilterDate(msg, "mapi"))
                                {
                                }
                                else
                                {
                                    boolPass = false;
                                }
                            }
                            else
                            {
                                boolPass = true;
                            }
                            // Each format below has its own if-block, but m_Choosed holds a single
                            // value, so at most one block runs per message. An unrecognised value
                            // exports nothing.
                            if (boolPass == true)
                            {
                                // Every file-per-message format uses the same steps: optionally
                                // save attachments, build a name from the message, clean it, then
                                // write the file to strMsgDir with that format's extension.
                                if (MainFormCustom.m_Choosed == "PDF")
                                {
                                    
                                    // Attachments go into the same directory as the exported
                                    // message. The last argument, 1, is passed unchanged to
                                    // FunToSaveAttachment.
                                    if (m_BoolSaveAttachment == true)
                                    {
                                        FunToSaveAttachment(msg, strMsgDir, 1);
                                    }
                                    // The base name comes from the message according to the naming
                                    // choice in m_FileNamingIndex.
                                    picklistFileName = FunToReturnNameType(msg, m_FileNamingIndex, 1);


                                    // Splitting on the characters Windows forbids in file names
                                    // and joining the pieces removes those characters. For
                                    // example, "Re: Q1/Q2?" becomes "Re Q1Q2" before Trim.
                                    picklistFileName = string.Concat(picklistFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                    // A name that is empty after cleaning, or exactly "con",
                                    // becomes "Empty". The comparison is case-sensitive, so "CON"
                                    // is left unchanged.
                                    if (picklistFileName == "con" || picklistFileName == "")
                                    {
                                        picklistFileName = "Empty";
                                    }
                                    // The full target path goes through FunToReturnAcceptedPath
                                    // before anything is written to it.
                                    string fName = FunToReturnAcceptedPath(strMsgDir + "\\" + picklistFileName + ".pdf");

                                    // The second argument, "MSG", is the same in every export call
                                    // in this method, even though the source files are .emlx.
                                    funToExportInPDF(msg, "MSG", fName);


                                }
                                // Same steps as the PDF block, with a .doc extension and
                                // funToExportInDOC.
                                if (MainFormCustom.m_Choosed == "DOC")
                                { 
                                    if (m_BoolSaveAttachment == true)
                                    {
                                        FunToSaveAttachment(msg, strMsgDir, 1);
                                    }
                                    picklistFileName = FunToReturnNameType(msg, m_FileNamingIndex, 1);


                                    picklistFileName = string.Concat(picklistFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                    if (picklistFileName == "con" || picklistFileName == "")
                                    {
                                        picklistFileName = "Empty";
                                    }
                                    string fName = FunToReturnAcceptedPath(strMsgDir + "\\" + picklistFileName + ".doc");

                                    funToExportInDOC(msg, "MSG", fName);

                                }
                                // Same steps as the PDF block, with a .html extension and
                                // funToExportInHTML.
                                if (MainFormCustom.m_Choosed == "HTML")
                                {
                                    if (m_BoolSaveAttachment == true)
                                    {
                                        FunToSaveAttachment(msg, strMsgDir, 1);
                                    }
                                    picklistFileName = FunToReturnNameType(msg, m_FileNamingIndex, 1);


                                    picklistFileName = string.Concat(picklistFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                    if (picklistFileName == "con" || picklistFileName == "")
                                    {
                                        picklistFileName = "Empty";
                                    }
                                    string fName = FunToReturnAcceptedPath(strMsgDir + "\\" + picklistFileName + ".html");

                                    funToExportInHTML(msg, "MSG", fName);

                                }
                                // Same steps as the PDF block, with a .mht extension and
                                // funToExportInMHT.
                                if (MainFormCustom.m_Choosed == "MHT")
                                {
                                    if (m_BoolSaveAttachment == true)
                                    {
                                        FunToSaveAttachment(msg, strMsgDir, 1);
                                    }
                                    picklistFileName = FunToReturnNameType(msg, m_FileNamingIndex, 1);


                                    picklistFileName = string.Concat(picklistFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                    if (picklistFileName == "con" || picklistFileName == "")
                                    {
                                        picklistFileName = "Empty";
                                    }
                                    string fName = FunToReturnAcceptedPath(strMsgDir + "\\" + picklistFileName + ".mht");

                                    funToExportInMHT(msg, "MSG", fName);

                                }
                                // Same steps as the PDF block, with a .eml extension and
                                // funToExportInEML.
                                if (MainFormCustom.m_Choosed == "EML")
                                {
                                    if (m_BoolSaveAttachment == true)
                                    {
                                        FunToSaveAttachment(msg, strMsgDir, 1);
                                    }
                                    picklistFileName = FunToReturnNameType(msg, m_FileNamingIndex, 1);


                                    picklistFileName = string.Concat(picklistFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                    if (picklistFileName == "con" || picklistFileName == "")
                                    {
                                        picklistFileName = "Empty";
                                    }
                                    string fName = FunToReturnAcceptedPath(strMsgDir + "\\" + picklistFileName + ".eml");

                                    funToExportInEML(msg, "MSG", fName);

                                }
                                // Same steps as the PDF block, with a .msg extension and
                                // funToExportInMSG.
                                if (MainFormCustom.m_Choosed == "MSG")
                                {
                                    if (m_BoolSaveAttachment == true)
                                    {
                                        FunToSaveAttachment(msg, strMsgDir, 1);
                                    }
                                    picklistFileName = FunToReturnNameType(msg, m_FileNamingIndex, 1);


                                    picklistFileName = string.Concat(picklistFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                    if (picklistFileName == "con" || picklistFileName == "")
                                    {
                                        picklistFileName = "Empty";
                                    }
                                    string fName = FunToReturnAcceptedPath(strMsgDir + "\\" + picklistFileName + ".msg");

                                    funToExportInMSG(msg, "MSG", fName);

                                }
                                // Same steps as the PDF block, with a .docx extension and
                                // funToExportInDOCX.
                                if (MainFormCustom.m_Choosed == "DOCX")
                                {
                                    if (m_BoolSaveAttachment == true)
                                    {
                                        FunToSaveAttachment(msg, strMsgDir, 1);
                                    }
                                    picklistFileName = FunToReturnNameType(msg, m_FileNamingIndex, 1);


                                    picklistFileName = string.Concat(picklistFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                    if (picklistFileName == "con" || picklistFileName == "")
                                    {
                                        picklistFileName = "Empty";
                                    }
                                    string fName = FunToReturnAcceptedPath(strMsgDir + "\\" + picklistFileName + ".docx");

                                    funToExportInDOCX(msg, "MSG", fName);

                                }
                                // MBOX gathers all messages of the folder into one file instead of
                                // one file per message, and it does not save attachments
                                // separately.
                                if (MainFormCustom.m_Choosed == "MBOX")
                                {

                                    if (m_MboxrdStorageWriter == null)
                                    {
                                        // The mbox file takes its name from the last segment of
                                        // the source folder's path, with any extension removed,
                                        // and is placed in strMsgDir.
                                        m_MboxrdStorageWriter = new Aspose.Email.Storage.Mbox.MboxrdStorageWriter(FunToReturnAcceptedPath(strMsgDir + "\\" + Path.GetFileNameWithoutExtension(objSubNode.Path) + ".mbox"), false);
                                    }
                                    // These options are built again for each message. They keep
                                    // the original addresses, embedded message format and RTF body
                                    // when the MapiMessage is converted to a MailMessage for the
                                    // mbox writer.
                                    var oma_option = new Aspose.Email.Mapi.MailConversionOptions();
                                    oma_option.KeepOriginalEmailAddresses = true;
                                    oma_option.PreserveEmbeddedMessageFormat = true;
                                    oma_option.PreserveRtfContent = true;
                                    m_MboxrdStorageWriter.WriteMessage(msg.ToMailMessage(oma_option));

                                }
                            }





                        }
                        catch (Exception ex)
                        {
                            // The full log gets the message and stack trace. The second log gets
                            // only the message, and only when m_BoolLogReport is set.
                            WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            if (m_BoolLogReport == true)
                                WriteLogOuter(DateTime.Now + "___" + ex.Message + "\n______________________________________\n");
                        }
                        // The counter advances whether the file was exported, filtered out or
                        // failed, so the progress text and the 25-item limit both count files
                        // reached.
                        i++;
                    }
                    // Usage is only recorded when the version is neither free nor expired,
                    // matching the condition under which l_size was summed.
                    if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion) { }
                    else
                    {

                        // If no bytes were counted, for example in an empty folder, the registry
                        // is not touched.
                        if (l_size > 0)
                        {
                            // OpenSubKey with true asks for write access and returns null when the
                            // key does not exist. The second path is the 32-bit view under
                            // WOW6432Node.
                            RegistryKey rWrite = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                            if (rWrite == null)
                                rWrite = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                            // The same value is also written under the current user's hive, so it
                            // is stored in two places.
                            RegistryKey rWrite1 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                            // m_UsedSize accumulates across folders and calls. The new total, not
                            // just this folder's bytes, is what gets stored.
                            CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + l_size;
                            string theUsedTrial = CForLaunchUp.m_UsedSize.ToString();
                            if (theUsedTrial != "")
                            {
                                // The decimal string of the total is passed through
                                // AesOperation.Encrypt with the values from funToIV and
                                // funToAESKEY, and the result is stored under the value name
                                // "v12".
                                theUsedTrial = AesOperation.Encrypt(theUsedTrial, funToIV(), funToAESKEY());
                                rWrite.SetValue("v12", theUsedTrial);
                                rWrite1.SetValue("v12", theUsedTrial);
                            }
                        }
                    }
                    // Dispose closes the mbox file. It only runs when the loop ends normally; if
                    // an exception escapes before this point, the outer catch takes over and this
                    // line is skipped.
                    if (m_MboxrdStorageWriter != null)
                        m_MboxrdStorageWriter.Dispose();
                }
                // Children are processed whether or not this node exported its own files.
                if (tr.Nodes != null)
                {
                    if (tr.Nodes.Count > 0)
                    {
                        foreach (TreeNode objTr in tr.Nodes)
                        {
                            // The stop flag is checked before each child, so a stop ends the walk
                            // at the first child not yet started.
                            if (m_bool == true)
                                break;
                            FolderIdGetSet objSubNode1 = (FolderIdGetSet)objTr.Tag;

                            // The child's folder name is the last segment of its path, split on
                            // either slash. For example, "C:\Mail\Inbox" gives "Inbox", which is
                            // appended to dDir as the child's output directory.
                            string[] subPath = objSubNode1.Path.Split('\\', '/');
                            string archiveName = subPath[subPath.Length - 1];

                            // Recursion goes as deep as the tree, and each level adds one segment
                            // to the output path.
                            ExportRecurseEMLXFolder(dDir + "\\" + archiveName, objTr);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors outside the per-file loop end processing of this node and its subtree.
                // They are logged in the same two-level way as per-file errors.
                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (m_BoolLogReport == true)
                    WriteLogOuter(DateTime.Now + "___" + ex.Message + "\n______________________________________\n");
            }
        }
        /// <summary>
        /// Builds the output directory for tr from MainFormCustom.m_MainPath and the node's full
        /// tree path, then passes it to ExportRecurseMSGFolder.
        /// </summary>
        public void ExportRecursiveMSGFolder(TreeNode tr, string path)
        {
            try
            {
                // Colons are removed from the tree path only, so a drive letter shown in the tree
                // becomes a plain folder name, while a colon in m_MainPath stays. For example,
                // "D:\Out" with FullPath "C:\Mail \Sub" gives "D:\Out\C\Mail \Sub".
                string[] Parents = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string p13 = "";
                // Each segment is trimmed and the segments are joined again with backslashes, so
                // the example becomes "D:\Out\C\Mail\Sub". Leading empty segments are dropped,
                // because p13 stays empty until the first non-empty piece.
                foreach (string pr13 in Parents)
                {
                    if
                        (p13.Equals(""))
                        p13 = pr13.Trim();
                    else

                        p13 = p13 + @"\" + pr13.Trim();
                }
                // The joined path goes through funToMakeDirAcceptable before it is used as the
                // export root.
                p13 = funToMakeDirAcceptable(p13);
                // Any exception from building the path or from the export below is caught and
                // logged here, and is not passed on to the caller.
                ExportRecurseMSGFolder(p13, tr);
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (m_BoolLogReport == true)
                    WriteLogOuter(DateTime.Now + "___" + ex.Message + "\n______________________________________\n");
            }
        }
        /// <summary>
        /// Exports the list of files stored on the node, not a directory listing. It does not check
        /// the state image index and does not recurse into child nodes.
        /// </summary>
        public void ExportMSGFolderSearch(TreeNode tr)
        {
            try
            {
                // The Tag must be a FolderIdGetSet. Its files array drives the loop, and its Path
                // names the mbox file.
                FolderIdGetSet objSubNode = (FolderIdGetSet)tr.Tag;
                // The output path is built the same way as in ExportRecursiveMSGFolder: colons
                // removed from FullPath, segments trimmed, then passed through
                // funToMakeDirAcceptable.
                string[] Parents = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string p13 = "";
                foreach (string pr13 in Parents)
                {
                    if
                        (p13.Equals(""))
                        p13 = pr13.Trim();
                    else

                        p13 = p13 + @"\" + pr13.Trim();
                }
                p13 = funToMakeDirAcceptable(p13);

                try
                {
                    // The labels show the node's tree path rather than a file-system path.
                    labelMigratingFolder.Invoke(new Action(() => { labelMigratingFolder.Text = tr.FullPath; }));
                    labelMigratingFolder.Invoke(new Action(() => { toolTip1.SetToolTip(labelMigratingFolder, tr.FullPath); }));
                    string strMsgDir = "";
                    // The total comes from the stored file list, so files added to disk after that
                    // list was built are not included.
                    int iTotal = objSubNode.files.Length;

                    // strToCreateDirectory receives the cleaned path and the item count and
                    // returns the directory that all output goes into.
                    strMsgDir = strToCreateDirectory(p13, iTotal);
                    int i = 1;
                    long l_size = 0;

                    progressBar1.Invoke(new Action(() => { progressBar1.Maximum = iTotal; }));
                    // Like the writer in the EMLX export, this one is created on the first MBOX
                    // message and disposed after the loop.
                    Aspose.Email.Storage.Mbox.MboxrdStorageWriter m_MboxrdStorageWriter_temp = null;
                    // The loop keeps the same order and rules as the EMLX export: stop flag,
                    // 25-item limit in free or expired mode, size total, then load, filter and
                    // export.
                    foreach (string fDir in objSubNode.files)
                    {
                        try
                        {
                            if (m_bool == true)
                                break;
                            // The limit counts files reached, including filtered-out and failed
                            // ones, because i increases after every iteration.
                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                            {
                                if (i <= 25) { }
                                else
                                    break;
                            }
                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion) { }
                            else
                            {
                                System.IO.FileInfo fileInfo = new System.IO.FileInfo(fDir);//size in byte
                                // Bytes are summed before loading, so unreadable files also add to
                                // the stored usage.
                                l_size = l_size + (int)fileInfo.Length;
                            }
                            progressBar1.Invoke(new Action(() => { progressBar1.Value = i; }));
                            label1.Invoke(new Action(() => { label1.Text = "Exporting item No.- " + i.ToString() + " of " + iTotal.ToString(); }));
                            string[] sSplittedArray = fDir.Split('\\');
                            string picklistFileName = "";

                            // The files are loaded as MSG. PreserveTnefAttachments keeps TNEF
                            // attachments when loading.
                            Aspose.Email.MsgLoadOptions loadOptions = new Aspose.Email.MsgLoadOptions();
                            loadOptions.PreserveTnefAttachments = true;
                            string mailFilepath1 = fDir;
                            // The same long-path rule as above: paths over 248 characters get the
                            // \\?\ prefix unless they already contain it.
                            if (mailFilepath1.Length > 248 && !mailFilepath1.Contains("\\\\?\\"))
                                mailFilepath1 = "\\\\?\\" + mailFilepath1;
                            Aspose.Email.Mapi.MapiMessage msg = Aspose.Email.Mapi.MapiMessage.Load(mailFilepath1, loadOptions);
                            bool boolPass = true;


                            // With no From or To bound set, every message passes.
                            if (m_BoolFilterFrom || m_BoolFilterTo)
                            {
                                if (funToFilterDate(msg, "mapi"))
                                {
                                }
                                else
                                {
                                    boolPass = false;
                                }
                            }
                            else
                            {
                                boolPass = true;
                            }
                            if (boolPass == true)
                            {
                                // The PDF, DOC, HTML and MHT blocks build conversion options that
                                // none of their calls receive. Only FunToSaveAttachment, the
                                // naming step and the export call affect the output.
                                if (MainFormCustom.m_Choosed == "PDF")
                                {
                                    if (m_BoolSaveAttachment == true)
                                    {
                                        var oma_option = new Aspose.Email.Mapi.MailConversionOptions();
                                        oma_option.KeepOriginalEmailAddresses = true;
                                        oma_option.PreserveEmbeddedMessageFormat = true;
                                        oma_option.PreserveRtfContent = true;
                                        FunToSaveAttachment(msg, strMsgDir, 1);
                                    }
                                    picklistFileName = FunToReturnNameType(msg, m_FileNamingIndex, 1);


                                    // Invalid file-name characters are removed and the result
                                    // trimmed; an empty result or "con" becomes "Empty".
                                    picklistFileName = string.Concat(picklistFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                    if (picklistFileName == "con" || picklistFileName == "")
                                    {
                                        picklistFileName = "Empty";
                                    }
                                    string fName = FunToReturnAcceptedPath(strMsgDir + "\\" + picklistFileName + ".pdf");
                                    funToExportInPDF(msg, "MSG", fName);


                                }
                                if (MainFormCustom.m_Choosed == "DOC")
                                {
                                    if (m_BoolSaveAttachment == true)
                                    {
                                        var oma_option = new Aspose.Email.Mapi.MailConversionOptions();
                                        oma_option.KeepOriginalEmailAddresses = true;
                                        oma_option.PreserveEmbeddedMessageFormat = true;
                                        oma_option.PreserveRtfContent = true;
                                        FunToSaveAttachment(msg, strMsgDir, 1);
                                    }
                                    picklistFileName = FunToReturnNameType(msg, m_FileNamingIndex, 1);


                                    picklistFileName = string.Concat(picklistFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                    if (picklistFileName == "con" || picklistFileName == "")
                                    {
                                        picklistFileName = "Empty";
                                    }
                                    string fName = FunToReturnAcceptedPath(strMsgDir + "\\" + picklistFileName + ".doc");

                                    funToExportInDOC(msg, "MSG", fName);

                                }
                                if (MainFormCustom.m_Choosed == "HTML")
                                {
                                    if (m_BoolSaveAttachment == true)
                                    {
                                        var oma_option = new Aspose.Email.Mapi.MailConversionOptions();
                                        oma_option.KeepOriginalEmailAddresses = true;
                                        oma_option.PreserveEmbeddedMessageFormat = true;
                                        oma_option.PreserveRtfContent = true;
                                        FunToSaveAttachment(msg, strMsgDir, 1);
                                    }
                                    picklistFileName = FunToReturnNameType(msg, m_FileNamingIndex, 1);


                                    picklistFileName = string.Concat(picklistFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                    if (picklistFileName == "con" || picklistFileName == "")
                                    {
                                        picklistFileName = "Empty";
                                    }
                                    string fName = FunToReturnAcceptedPath(strMsgDir + "\\" + picklistFileName + ".html");

                                    funToExportInHTML(msg, "MSG", fName);

                                }
                                if (MainFormCustom.m_Choosed == "MHT")
                                {
                                    if (m_BoolSaveAttachment == true)
                                    {
                                        var oma_option = new Aspose.Email.Mapi.MailConversionOptions();
                                        oma_option.KeepOriginalEmailAddresses = true;
                                        oma_option.PreserveEmbeddedMessageFormat = true;
                                        oma_option.PreserveRtfContent = true;
                                        FunToSaveAttachment(msg, strMsgDir, 1);
                                    }
                                    picklistFileName = FunToReturnNameType(msg, m_FileNamingIndex, 1);


                                    picklistFileName = string.Concat(picklistFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                    if (picklistFileName == "con" || picklistFileName == "")
                                    {
                                        picklistFileName = "Empty";
                                    }
                                    string fName = FunToReturnAcceptedPath(strMsgDir + "\\" + picklistFileName + ".mht");

                                    funToExportInMHT(msg, "MSG", fName);

                                }
                                // The EML, MSG and DOCX blocks follow the same naming steps, with
                                // no conversion options.
                                if (MainFormCustom.m_Choosed == "EML")
                                {
                                    if (m_BoolSaveAttachment == true)
                                    {
                                        FunToSaveAttachment(msg, strMsgDir, 1);
                                    }
                                    picklistFileName = FunToReturnNameType(msg, m_FileNamingIndex, 1);


                                    picklistFileName = string.Concat(picklistFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                    if (picklistFileName == "con" || picklistFileName == "")
                                    {
                                        picklistFileName = "Empty";
                                    }
                                    string fName = FunToReturnAcceptedPath(strMsgDir + "\\" + picklistFileName + ".eml");

                                    funToExportInEML(msg, "MSG", fName);

                                }
                                if (MainFormCustom.m_Choosed == "MSG")
                                {
                                    if (m_BoolSaveAttachment == true)
                                    {
                                        FunToSaveAttachment(msg, strMsgDir, 1);
                                    }
                                    picklistFileName = FunToReturnNameType(msg, m_FileNamingIndex, 1);


                                    picklistFileName = string.Concat(picklistFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                    if (picklistFileName == "con" || picklistFileName == "")
                                    {
                                        picklistFileName = "Empty";
                                    }
                                    string fName = FunToReturnAcceptedPath(strMsgDir + "\\" + picklistFileName + ".msg");

                                    funToExportInMSG(msg, "MSG", fName);

                                }
                                if (MainFormCustom.m_Choosed == "DOCX")
                                {
                                    if (m_BoolSaveAttachment == true)
                                    {
                                        FunToSaveAttachment(msg, strMsgDir, 1);
                                    }
                                    picklistFileName = FunToReturnNameType(msg, m_FileNamingIndex, 1);


                                    picklistFileName = string.Concat(picklistFileName.Split(Path.GetInvalidFileNameChars())).Trim();
                                    if (picklistFileName == "con" || picklistFileName == "")
                                    {
                                        picklistFileName = "Empty";
                                    }
                                    string fName = FunToReturnAcceptedPath(strMsgDir + "\\" + picklistFileName + ".docx");

                                    funToExportInDOCX(msg, "MSG", fName);

                                }
                                // All passing messages for this node are appended to one mbox file
                                // named after objSubNode.Path.
                                if (MainFormCustom.m_Choosed == "MBOX")
                                {

                                    if (m_MboxrdStorageWriter_temp == null)
                                    {
                                        // The mbox name uses the last segment of objSubNode.Path
                                        // without its extension, placed in strMsgDir.
                                        m_MboxrdStorageWriter_temp = new Aspose.Email.Storage.Mbox.MboxrdStorageWriter(FunToReturnAcceptedPath(strMsgDir + "\\" + Path.GetFileNameWithoutExtension(objSubNode.Path) + ".mbox"), false);
                                    }
                                    var oma_option = new Aspose.Email.Mapi.MailConversionOptions();
                                    oma_option.KeepOriginalEmailAddresses = true;
                                    oma_option.PreserveEmbeddedMessageFormat = true;
                                    oma_option.PreserveRtfContent = true;
                                    m_MboxrdStorageWriter_temp.WriteMessage(msg.ToMailMessage(oma_option));

                                }
                            }





                        }
                        catch (Exception ex)
                        {
                            // A failed file is logged, and the loop continues with the next file.
                            WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            if (m_BoolLogReport == true)
                                WriteLogOuter(DateTime.Now + "___" + ex.Message + "\n______________________________________\n");
                        }
                        i++;
                    }
                    // In a full version with a non-zero byte total, the grand total is encrypted
                    // and written under "v12" in both the machine and user hives.
                    if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion) { }
                    else
                    {

                        if (l_size > 0)
                        {
                            // This tries the native registry view first and falls back to the
                            // WOW6432Node path if that key is missing.
                            RegistryKey rWrite = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                            if (rWrite == null)
                                rWrite = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                            RegistryKey rWrite1 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                            CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + l_size;
                            string theUsedTrial = CForLaunchUp.m_UsedSize.ToString();
                            if (theUsedTrial != "")
                            {
                                theUsedTrial = AesOperation.Encrypt(theUsedTrial, funToIV(), funToAESKEY());
                                rWrite.SetValue("v12", theUsedTrial);
                                rWrite1.SetValue("v12", theUsedTrial);
                            }
                        }
                    }
                    // The mbox file is closed here only when the loop and the registry update
                    // finish without an exception.
                    if (m_MboxrdStorageWriter_temp != null)
                        m_MboxrdStorageWriter_temp.Dispose();
                }
                catch (Exception e)
                {
                    // The inner catch logs failures in directory creation, the registry write or
                    // Dispose. The outer catch handles failures in the Tag cast and path building.
                    WriteLog(DateTime.Now + "___" + e.Message + "\n" + e.StackTrace + "\n______________________________________\n\n\n");
                    if (m_BoolLogReport == true)
                        WriteLogOuter(DateTime.Now + "___" + e.Message + "\n______________________________________\n");
                }
            }
            catch (Exception ex)
            {
                // Failures before the export starts, such as a Tag that is not a FolderIdGetSet,
                // are logged the same way and end the call quietly.
                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (m_BoolLogReport == true)
                    WriteLogOuter(DateTime.Now + "___" + ex.Message + "\n______________________________________\n");
            }
        }
    
}

}
