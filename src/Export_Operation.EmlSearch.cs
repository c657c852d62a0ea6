/*
 * Exports loose message files into the format named by MainFormCustom.m_Choosed.
 * ExportSearchEMLFolder and ExportSearchEMLXFolder take the file list held in a tree node's
 * FolderIdGetSet and write under a copy of the node's path beneath MainFormCustom.m_MainPath.
 * ExportRecurseEMLFolder lists *.eml files in the node's Path and calls itself for each child with
 * a longer destination. Each file is loaded as a MapiMessage, passed through the optional date
 * filter, then written as its own file or appended to one mbox per folder. Progress reaches the
 * form through Invoke, item errors are logged and skipped, and licensed runs add the bytes read to
 * a usage total kept in the registry.
 */
using System;
using System.IO;
using System.Windows.Forms;

using Microsoft.Win32;

using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Mbox;

namespace BelsaNor
{

    public partial class Export_Operation : Form
    {
        /// <summary>
        /// Exports one folder node without visiting its children. The node's Tag must be a
        /// FolderIdGetSet whose files array lists the full paths to load; the array order sets the
        /// export order and its length sets the progress maximum.
        /// </summary>
        public void ExportSearchEMLFolder(TreeNode tr)
        {
            try
            {
                // A Tag of another type throws InvalidCastException here, which the outermost
                // catch logs, so nothing is exported for that node and no control is touched.
                FolderIdGetSet temp_IdGetSetFolder_s = (FolderIdGetSet)tr.Tag;

                // Colons are removed from the tree path so a drive label cannot form an invalid
                // folder name: m_MainPath "D:\Out" and FullPath "C:\Mail\Inbox" give
                // "D:\Out\C\Mail\Inbox".
                string ft = MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "");
                string[] splPath = ft.Split('\\');

                string strWholePath = "";

                // The path is rebuilt one segment at a time with each part trimmed, so " Inbox "
                // becomes "Inbox"; while the result is still empty the next segment starts it
                // afresh, so leading empty segments add no backslash.
                foreach (string dir_rs in splPath)
                {
                    if (strWholePath.Equals(""))
                    {
                        strWholePath = dir_rs.Trim();
                    }
                    else
                    {
                        strWholePath = strWholePath + "\\" + dir_rs.Trim();
                    }
                }

                strWholePath = funToMakeDirAcceptable(strWholePath);

                try
                {
                    // Every control update goes through Invoke, which runs the lambda on the
                    // control's thread and waits for it to finish, so this method can run on a
                    // worker thread while the form stays responsive.
                    labelMigratingFolder.Invoke((MethodInvoker)(() => labelMigratingFolder.Text = tr.FullPath));
                    labelMigratingFolder.Invoke((MethodInvoker)(() => toolTip1.SetToolTip(this.labelMigratingFolder, tr.FullPath)));

                    string strDocPath = "";

                    // iTotal counts every listed file, including ones the date filter or the trial
                    // cap will later skip, so the progress bar can stop short of its maximum.
                    int iTotal = temp_IdGetSetFolder_s.files.Length;

                    // The file count is passed along with the cleaned path; the returned folder,
                    // not strWholePath, is where every output file and the mbox of this node are
                    // written.
                    strDocPath = strToCreateDirectory(strWholePath, iTotal);

                    // k is the 1-based number of the item being handled; it rises after every
                    // attempt, whether the item was exported, filtered or failed, which makes it
                    // both the progress value and the trial counter.
                    int k = 1;
                    // Bytes read from disk for this folder, summed only in licensed runs and added
                    // to the stored usage total after the loop.
                    long totalSize = 0;

                    // Maximum is set before any Value; since k runs from 1 to iTotal, Value stays
                    // within range, and an empty files array skips the loop entirely.
                    progressBar1.Invoke((MethodInvoker)(() => progressBar1.Maximum = iTotal));

                    // Created on the first MBOX message and shared by all later ones, so each
                    // folder yields at most one mbox file and a folder with nothing selected
                    // yields none.
                    MboxrdStorageWriter mboxrdStorageWriterth = null;

                    foreach (string s_fl in temp_IdGetSetFolder_s.files)
                    {
                        try
                        {
                            // A stop request is honoured between items: the file in progress
                            // finishes, then the loop ends and the writer disposal and usage steps
                            // below still run.
                            if (m_bool)
                            {
                                break;
                            }

                            // In trial or expired mode the loop breaks when k reaches 26, so items
                            // 1 to 25 are attempted and no file sizes are counted.
                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                            {
                                if (k > 25)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // The length is read from the unprefixed path before the long-path
                                // handling below; a file that cannot be found here throws into the
                                // item catch and is not exported.
                                FileInfo fileInfo = new FileInfo(s_fl);
                                totalSize = totalSize + (int)fileInfo.Length;
                            }

                            // Invoke is synchronous, so the lambda reads k before the loop
                            // advances it; the label shows "Exporting item No.- 3 of 40" for the
                            // third of forty files.
                            progressBar1.Invoke((MethodInvoker)(() => progressBar1.Value = k));
                            label1.Invoke((MethodInvoker)(() => label1.Text = "Exporting item No.- " + k.ToString() + " of " + iTotal.ToString()));

                            string strFile = "";

                            // Load options are rebuilt for each file; PreserveTnefAttachments is
                            // the only setting changed from its default.
                            EmlLoadOptions loadOptions = new EmlLoadOptions();
                            loadOptions.PreserveTnefAttachments = true;

                            string fileName1 = s_fl;

                            //for 255 bit char path access
                            if (fileName1.Length > 248)
                            {
                                // Only paths over 248 characters get the prefix, and the Contains
                                // test keeps a path that already carries it from being prefixed
                                // twice; shorter paths are loaded exactly as listed.
                                if (!fileName1.Contains("\\\\?\\"))
                                {
                                    fileName1 = @"\\?\" + fileName1;
                                }
                            }

                            // A file that fails to load throws into the item catch, which logs it;
                            // k still advances, so the failure counts toward the trial cap.
                            MapiMessage msg = MapiMessage.Load(fileName1, loadOptions);

                            // The message is kept unless a date bound is enabled and
                            // funToFilterDate, given "mapi", rejects it; with both bounds off no
                            // date is examined.
                            bool boolChosenMessage = true;

                            if (m_BoolFilterFrom || m_BoolFilterTo)
                            {
                                // A rejected message skips every writer below but still counts as
                                // an attempted item for progress and the trial cap.
                                if (!funToFilterDate(msg, "mapi"))
                                {
                                    boolChosenMessage = false;
                                }
                            }
                            else
                            {
                                boolChosenMessage = true;
                            }

                            // The format tests are separate ifs rather than else-ifs, but
                            // m_Choosed holds a single value, so at most one branch runs; a value
                            // matching none of them loads each message and writes nothing.
                            if (boolChosenMessage)
                            {
                                // Each file-per-message branch follows the same order:
                                // attachments, then a name from the naming scheme, then a resolved
                                // path handed to the writer together with "MSG".
                                if (MainFormCustom.m_Choosed == "PDF")
                                {
                                    // Attachments are written into the same output folder as the
                                    // message files, before the message itself, and only when the
                                    // user asked for them.
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(msg, strDocPath, 1);
                                    }

                                    // The name comes from the naming scheme at m_FileNamingIndex;
                                    // splitting on invalid file-name characters and joining the
                                    // pieces deletes them, so "Re: Q1/Q2?" becomes "Re Q1Q2".
                                    strFile = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                                    strFile = string.Concat(strFile.Split(Path.GetInvalidFileNameChars())).Trim();

                                    // After stripping, a name equal to "con" or left empty falls
                                    // back to "Empty", since Windows reserves CON as a device name
                                    // and an empty name would leave only the extension.
                                    if (strFile == "con" || strFile == "")
                                    {
                                        strFile = "Empty";
                                    }

                                    string strGetPath = FunToReturnAcceptedPath(strDocPath + "\\" + strFile + ".pdf");
                                    funToExportInPDF(msg, "MSG", strGetPath);
                                }
                                // The DOC, HTML, MHT, EML, MSG and DOCX branches repeat the PDF
                                // steps and differ only in the extension and the writer called; a
                                // change to naming or attachment handling has to be made in all
                                // seven.
                                if (MainFormCustom.m_Choosed == "DOC")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(msg, strDocPath, 1);
                                    }

                                    strFile = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                                    strFile = string.Concat(strFile.Split(Path.GetInvalidFileNameChars())).Trim();

                                    if (strFile == "con" || strFile == "")
                                    {
                                        strFile = "Empty";
                                    }

                                    string strGetDoc = FunToReturnAcceptedPath(strDocPath + "\\" + strFile + ".doc");
                                    funToExportInDOC(msg, "MSG", strGetDoc);
                                }
                                if (MainFormCustom.m_Choosed == "HTML")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(msg, strDocPath, 1);
                                    }

                                    strFile = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                                    strFile = string.Concat(strFile.Split(Path.GetInvalidFileNameChars())).Trim();

                                    if (strFile == "con" || strFile == "")
                                    {
                                        strFile = "Empty";
                                    }

                                    string strGetHtml = FunToReturnAcceptedPath(strDocPath + "\\" + strFile + ".html");
                                    funToExportInHTML(msg, "MSG", strGetHtml);
                                }
                                if (MainFormCustom.m_Choosed == "MHT")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(msg, strDocPath, 1);
                                    }

                                    strFile = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                                    strFile = string.Concat(strFile.Split(Path.GetInvalidFileNameChars())).Trim();

                                    if (strFile == "con" || strFile == "")
                                    {
                                        strFile = "Empty";
                                    }

                                    string strGetMht = FunToReturnAcceptedPath(strDocPath + "\\" + strFile + ".mht");
                                    funToExportInMHT(msg, "MSG", strGetMht);
                                }
                                if (MainFormCustom.m_Choosed == "EML")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(msg, strDocPath, 1);
                                    }

                                    strFile = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                                    strFile = string.Concat(strFile.Split(Path.GetInvalidFileNameChars())).Trim();

                                    if (strFile == "con" || strFile == "")
                                    {
                                        strFile = "Empty";
                                    }

                                    string strGetEml = FunToReturnAcceptedPath(strDocPath + "\\" + strFile + ".eml");
                                    funToExportInEML(msg, "MSG", strGetEml);
                                }
                                if (MainFormCustom.m_Choosed == "MSG")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(msg, strDocPath, 1);
                                    }

                                    strFile = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                                    strFile = string.Concat(strFile.Split(Path.GetInvalidFileNameChars())).Trim();

                                    if (strFile == "con" || strFile == "")
                                    {
                                        strFile = "Empty";
                                    }

                                    string strGetMsg = FunToReturnAcceptedPath(strDocPath + "\\" + strFile + ".msg");
                                    funToExportInMSG(msg, "MSG", strGetMsg);
                                }
                                if (MainFormCustom.m_Choosed == "DOCX")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(msg, strDocPath, 1);
                                    }

                                    strFile = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                                    strFile = string.Concat(strFile.Split(Path.GetInvalidFileNameChars())).Trim();

                                    if (strFile == "con" || strFile == "")
                                    {
                                        strFile = "Empty";
                                    }

                                    string strGetDocx = FunToReturnAcceptedPath(strDocPath + "\\" + strFile + ".docx");
                                    funToExportInDOCX(msg, "MSG", strGetDocx);
                                }

                                // MBOX skips both attachment saving and file naming: every
                                // selected message is appended to one file named after the source
                                // folder, so a Path of "C:\Mail\Inbox" gives "Inbox.mbox" and
                                // "C:\Mail\Work.old" gives "Work.mbox".
                                if (MainFormCustom.m_Choosed == "MBOX")
                                {
                                    // The null test makes creation happen once per call; the
                                    // writer is a local, so each folder call starts without one.
                                    if (mboxrdStorageWriterth == null)
                                    {
                                        mboxrdStorageWriterth = new MboxrdStorageWriter(FunToReturnAcceptedPath(strDocPath + "\\" + Path.GetFileNameWithoutExtension(temp_IdGetSetFolder_s.Path) + ".mbox"), false);
                                    }

                                    // A fresh options object is built for each message; it keeps
                                    // the original addresses, embedded message formats and RTF
                                    // content while turning the MapiMessage into the MailMessage
                                    // the mbox writer accepts.
                                    MailConversionOptions mapioptionsth = new MailConversionOptions();

                                    mapioptionsth.KeepOriginalEmailAddresses = true;
                                    mapioptionsth.PreserveEmbeddedMessageFormat = true;
                                    mapioptionsth.PreserveRtfContent = true;

                                    mboxrdStorageWriterth.WriteMessage(msg.ToMailMessage(mapioptionsth));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Item failures never stop the folder: the full message with stack
                            // trace always goes to WriteLog, and a shorter line without the trace
                            // goes to WriteLogOuter only when a log report was requested.
                            this.WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");

                            if (m_BoolLogReport)
                            {
                                this.WriteLogOuter(System.DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                            }
                        }
                        // The increment sits outside the try so it also happens after a failure; a
                        // break above skips it, which has no effect because the loop ends there.
                        k++;
                    }

                    // Disposing the writer closes the mbox file once all messages of this folder
                    // are appended.
                    if (mboxrdStorageWriterth != null)
                    {
                        mboxrdStorageWriterth.Dispose();
                    }

                    // Usage is recorded only for licensed runs in which at least one byte was
                    // counted; trial runs never touch the registry here.
                    if(!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && totalSize > 0)
                    {
                        // The machine-wide key is opened for writing at its native location first
                        // and, when that yields null, under WOW6432Node.
                        RegistryKey rk_dflt0 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                        if (rk_dflt0 == null)
                        {
                            rk_dflt0 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                        }

                        // This per-user key is the one funToReadUsage in CForLaunchUp reads back
                        // at start-up.
                        RegistryKey rk_usr0 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                        // The stored value is the running total, not this folder's share: with
                        // m_UsedSize at 1000000 and 250000 bytes counted here, 1250000 is written.
                        CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + totalSize;

                        string strSizeVal0 = CForLaunchUp.m_UsedSize.ToString();

                        if (strSizeVal0 != "")
                        {
                            // Encrypted with funToIV and funToAESKEY as called here and stored as
                            // Base64 text; CForLaunchUp.funToReadUsage decrypts v12 with its own
                            // helpers, so both pairs must yield the same strings or the read
                            // fails.
                            strSizeVal0 = AesOperation.Encrypt(strSizeVal0, funToIV(), funToAESKEY());

                            // The same cipher text goes to both keys, so either copy holds the
                            // latest total.
                            rk_dflt0.SetValue("v12", strSizeVal0);
                            rk_usr0.SetValue("v12", strSizeVal0);
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Failures outside the item loop, such as creating the output folder, updating
                    // controls or writing the registry, end this folder's export and are logged
                    // the same two ways.
                    this.WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");

                    if (m_BoolLogReport)
                    {
                        this.WriteLogOuter(System.DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                    }
                }
            }
            catch(Exception ex)
            {
                // The outermost catch covers the Tag cast and path building, which run before any
                // control is updated.
                this.WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");

                if (m_BoolLogReport)
                {
                    this.WriteLogOuter(System.DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                }
            }
        }

        /// <summary>
        /// Mirrors ExportSearchEMLFolder step for step, except that each file is loaded through
        /// EmlxLoadOptions; the two methods have to be kept in step when either changes.
        /// </summary>
        public void ExportSearchEMLXFolder(TreeNode tr)
        {
            try
            {
                // The Tag must be a FolderIdGetSet here too; its files array is used as listed,
                // with no extension check before loading.
                FolderIdGetSet temp_IdGetSetFolder_s = (FolderIdGetSet)tr.Tag;

                // Same destination mapping as the EML variant: the node path without colons,
                // appended to m_MainPath, then each segment trimmed.
                string ft = MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "");
                string[] splPath = ft.Split('\\');

                string strWholePath = "";

                foreach (string dir_rs in splPath)
                {
                    if (strWholePath.Equals(""))
                    {
                        strWholePath = dir_rs.Trim();
                    }
                    else
                    {
                        strWholePath = strWholePath + "\\" + dir_rs.Trim();
                    }
                }

                strWholePath = funToMakeDirAcceptable(strWholePath);

                try
                {
                    labelMigratingFolder.Invoke((MethodInvoker)(() => labelMigratingFolder.Text = tr.FullPath));
                    labelMigratingFolder.Invoke((MethodInvoker)(() => toolTip1.SetToolTip(this.labelMigratingFolder, tr.FullPath)));

                    string strDocPath = "";

                    int iTotal = temp_IdGetSetFolder_s.files.Length;

                    // strToCreateDirectory receives the cleaned path and the file count and
                    // returns the folder that every output file of this node is written into.
                    strDocPath = strToCreateDirectory(strWholePath, iTotal);

                    int k = 1;
                    long totalSize = 0;

                    progressBar1.Invoke((MethodInvoker)(() => progressBar1.Maximum = iTotal));

                    MboxrdStorageWriter mboxrdStorageWriterth = null;

                    foreach (string s_fl in temp_IdGetSetFolder_s.files)
                    {
                        try
                        {
                            if (m_bool)
                            {
                                break;
                            }

                            // The trial cap counts attempts per call, so each folder exported on
                            // its own gets its own 25 items.
                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                            {
                                if (k > 25)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                FileInfo fileInfo = new FileInfo(s_fl);
                                totalSize = totalSize + (int)fileInfo.Length;
                            }

                            progressBar1.Invoke((MethodInvoker)(() => progressBar1.Value = k));
                            label1.Invoke((MethodInvoker)(() => label1.Text = "Exporting item No.- " + k.ToString() + " of " + iTotal.ToString()));

                            string strFile = "";

                            // EmlxLoadOptions with PreserveEmbeddedMessageFormat set takes the
                            // place of the EmlLoadOptions used for EML; the loaded MapiMessage
                            // then goes through the same filter and writers as in the EML variant.
                            EmlxLoadOptions loadOptions = new EmlxLoadOptions();
                            loadOptions.PreserveEmbeddedMessageFormat = true;

                            string fileName1 = s_fl;

                            //for 255 bit char path access
                            if (fileName1.Length > 248)
                            {
                                // The Contains test keeps an already prefixed path from getting
                                // the prefix twice.
                                if (!fileName1.Contains("\\\\?\\"))
                                {
                                    fileName1 = @"\\?\" + fileName1;
                                }
                            }

                            // Load receives the possibly prefixed path, so files whose paths
                            // exceed 248 characters are opened through the \\?\ form.
                            MapiMessage msg = MapiMessage.Load(fileName1, loadOptions);

                            bool boolChosenMessage = true;

                            if (m_BoolFilterFrom || m_BoolFilterTo)
                            {
                                if (!funToFilterDate(msg, "mapi"))
                                {
                                    boolChosenMessage = false;
                                }
                            }
                            else
                            {
                                boolChosenMessage = true;
                            }

                            if (boolChosenMessage)
                            {
                                // Only one branch matches m_Choosed; the branches differ in
                                // extension and writer, and all but MBOX build a name, clean it
                                // and resolve the final path first.
                                if (MainFormCustom.m_Choosed == "PDF")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(msg, strDocPath, 1);
                                    }

                                    strFile = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                                    // The clean-up removes characters only; a subject made
                                    // entirely of invalid characters, such as "???", ends up empty
                                    // and is renamed "Empty" below.
                                    strFile = string.Concat(strFile.Split(Path.GetInvalidFileNameChars())).Trim();

                                    if (strFile == "con" || strFile == "")
                                    {
                                        strFile = "Empty";
                                    }

                                    // FunToReturnAcceptedPath is given the full candidate path,
                                    // extension included, and its result is what the writer
                                    // receives.
                                    string strGetPath = FunToReturnAcceptedPath(strDocPath + "\\" + strFile + ".pdf");
                                    funToExportInPDF(msg, "MSG", strGetPath);
                                }
                                if (MainFormCustom.m_Choosed == "DOC")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(msg, strDocPath, 1);
                                    }

                                    strFile = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                                    strFile = string.Concat(strFile.Split(Path.GetInvalidFileNameChars())).Trim();

                                    if (strFile == "con" || strFile == "")
                                    {
                                        strFile = "Empty";
                                    }

                                    string strGetDoc = FunToReturnAcceptedPath(strDocPath + "\\" + strFile + ".doc");
                                    funToExportInDOC(msg, "MSG", strGetDoc);
                                }
                                if (MainFormCustom.m_Choosed == "HTML")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(msg, strDocPath, 1);
                                    }

                                    strFile = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                                    strFile = string.Concat(strFile.Split(Path.GetInvalidFileNameChars())).Trim();

                                    if (strFile == "con" || strFile == "")
                                    {
                                        strFile = "Empty";
                                    }

                                    string strGetHtml = FunToReturnAcceptedPath(strDocPath + "\\" + strFile + ".html");
                                    funToExportInHTML(msg, "MSG", strGetHtml);
                                }
                                if (MainFormCustom.m_Choosed == "MHT")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(msg, strDocPath, 1);
                                    }

                                    strFile = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                                    strFile = string.Concat(strFile.Split(Path.GetInvalidFileNameChars())).Trim();

                                    if (strFile == "con" || strFile == "")
                                    {
                                        strFile = "Empty";
                                    }

                                    string strGetMht = FunToReturnAcceptedPath(strDocPath + "\\" + strFile + ".mht");
                                    funToExportInMHT(msg, "MSG", strGetMht);
                                }
                                if (MainFormCustom.m_Choosed == "EML")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(msg, strDocPath, 1);
                                    }

                                    strFile = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                                    strFile = string.Concat(strFile.Split(Path.GetInvalidFileNameChars())).Trim();

                                    if (strFile == "con" || strFile == "")
                                    {
                                        strFile = "Empty";
                                    }

                                    string strGetEml = FunToReturnAcceptedPath(strDocPath + "\\" + strFile + ".eml");
                                    funToExportInEML(msg, "MSG", strGetEml);
                                }
                                if (MainFormCustom.m_Choosed == "MSG")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(msg, strDocPath, 1);
                                    }

                                    strFile = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                                    strFile = string.Concat(strFile.Split(Path.GetInvalidFileNameChars())).Trim();

                                    if (strFile == "con" || strFile == "")
                                    {
                                        strFile = "Empty";
                                    }

                                    string strGetMsg = FunToReturnAcceptedPath(strDocPath + "\\" + strFile + ".msg");
                                    funToExportInMSG(msg, "MSG", strGetMsg);
                                }
                                if (MainFormCustom.m_Choosed == "DOCX")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(msg, strDocPath, 1);
                                    }

                                    strFile = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                                    strFile = string.Concat(strFile.Split(Path.GetInvalidFileNameChars())).Trim();

                                    if (strFile == "con" || strFile == "")
                                    {
                                        strFile = "Empty";
                                    }

                                    string strGetDocx = FunToReturnAcceptedPath(strDocPath + "\\" + strFile + ".docx");
                                    funToExportInDOCX(msg, "MSG", strGetDocx);
                                }

                                // The mbox name is taken from temp_IdGetSetFolder_s.Path rather
                                // than from the node text, while the folder it lands in follows
                                // the node's tree path.
                                if (MainFormCustom.m_Choosed == "MBOX")
                                {
                                    if (mboxrdStorageWriterth == null)
                                    {
                                        mboxrdStorageWriterth = new MboxrdStorageWriter(FunToReturnAcceptedPath(strDocPath + "\\" + Path.GetFileNameWithoutExtension(temp_IdGetSetFolder_s.Path) + ".mbox"), false);
                                    }

                                    MailConversionOptions mapioptionsth = new MailConversionOptions();

                                    mapioptionsth.KeepOriginalEmailAddresses = true;
                                    mapioptionsth.PreserveEmbeddedMessageFormat = true;
                                    mapioptionsth.PreserveRtfContent = true;

                                    // WriteMessage appends each converted message to the open
                                    // writer; nothing reaches this file for messages the date
                                    // filter dropped.
                                    mboxrdStorageWriterth.WriteMessage(msg.ToMailMessage(mapioptionsth));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            this.WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");

                            if (m_BoolLogReport)
                            {
                                this.WriteLogOuter(System.DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                            }
                        }
                        // Counting filtered and failed items as well keeps the label numbers
                        // aligned with positions in the files array.
                        k++;
                    }

                    // Disposed after the loop ends, including after a stop request, so the mbox
                    // written so far is closed.
                    if (mboxrdStorageWriterth != null)
                    {
                        mboxrdStorageWriterth.Dispose();
                    }

                    // Same usage update as the EML variant, using the same registry paths and the
                    // value name v12.
                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && totalSize > 0)
                    {
                        RegistryKey rk_dflt0 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                        if (rk_dflt0 == null)
                        {
                            rk_dflt0 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                        }

                        RegistryKey rk_usr0 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                        // m_UsedSize is a shared static, so each folder export adds to the total
                        // left by earlier folders in the same run, and the registry always
                        // receives the cumulative figure.
                        CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + totalSize;

                        string strSizeVal0 = CForLaunchUp.m_UsedSize.ToString();

                        if (strSizeVal0 != "")
                        {
                            strSizeVal0 = AesOperation.Encrypt(strSizeVal0, funToIV(), funToAESKEY());

                            rk_dflt0.SetValue("v12", strSizeVal0);
                            rk_usr0.SetValue("v12", strSizeVal0);
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Nothing is rethrown from here, so a failed folder ends this call without an
                    // exception reaching the caller.
                    this.WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");

                    if (m_BoolLogReport)
                    {
                        this.WriteLogOuter(System.DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                    }
                }
            }
            catch (Exception ex)
            {
                this.WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");

                if (m_BoolLogReport)
                {
                    this.WriteLogOuter(System.DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                }
            }
        }

        /// <summary>
        /// Exports a node and then its whole subtree. dDir is the destination folder for this node;
        /// each child gets dDir plus the last segment of its own Path, so the output tree follows
        /// the source folder names rather than the node text.
        /// </summary>
        public void ExportRecurseEMLFolder(string dDir, TreeNode tr)
        {
            try
            {
                // Only nodes whose StateImageIndex is 1 or 2 are exported; other nodes write
                // nothing themselves, but their children are still visited below.
                if (tr.StateImageIndex == 1 || tr.StateImageIndex == 2)
                {
                    // The cast runs only for exported nodes; the child loop casts each child's Tag
                    // as well, so every child must carry a FolderIdGetSet too.
                    FolderIdGetSet temp_IdGetSetFolder_s = (FolderIdGetSet)tr.Tag;

                    // The label shows the source Path of the folder, where the two search variants
                    // show the tree path.
                    labelMigratingFolder.Invoke((MethodInvoker)(() => labelMigratingFolder.Text = temp_IdGetSetFolder_s.Path));
                    labelMigratingFolder.Invoke((MethodInvoker)(() => toolTip1.SetToolTip(this.labelMigratingFolder, temp_IdGetSetFolder_s.Path)));

                    string strDocPath = "";

                    // Files are listed directly in the folder, not in its subfolders, which the
                    // recursion below covers; the listing is taken once to count and again to
                    // iterate.
                    string pattern1 = "*.eml";
                    int iTotal = Directory.GetFiles(temp_IdGetSetFolder_s.Path, pattern1).Length;

                    // dDir is used as given, without the colon removal and segment trimming the
                    // search variants apply.
                    strDocPath = strToCreateDirectory(dDir, iTotal);

                    // k restarts at 1 for every node, so in trial mode each folder gets its own 25
                    // items: a node with two exported children can yield up to 75.
                    int k = 1;

                    progressBar1.Invoke((MethodInvoker)(() => progressBar1.Maximum = iTotal));

                    MboxrdStorageWriter mboxrdStorageWriterth = null;

                    long totalSize = 0;

                    // Each file goes through the same steps as in the search variants: stop check,
                    // trial cap or size count, progress, load, date filter, then the chosen
                    // writer.
                    foreach (String s_fl in Directory.GetFiles(temp_IdGetSetFolder_s.Path, pattern1))
                    {
                        try
                        {
                            // A stop request ends this node's file loop; the child loop checks
                            // m_bool again, so no later child starts either.
                            if (m_bool)
                            {
                                break;
                            }

                            if(CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                            {
                                if (k > 25)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // In licensed runs every attempted file adds its size, even if it
                                // is later filtered out or fails to load.
                                FileInfo fileInfo = new FileInfo(s_fl);
                                totalSize = totalSize + (int)fileInfo.Length;
                            }

                            progressBar1.Invoke((MethodInvoker)(() => progressBar1.Value = k));
                            label1.Invoke((MethodInvoker)(() => label1.Text = "Exporting item No.- " + k.ToString() + " of " + iTotal.ToString()));

                            string strFile = "";

                            // The same load options ExportSearchEMLFolder uses, so both EML routes
                            // load messages alike.
                            EmlLoadOptions loadOptions = new EmlLoadOptions();
                            loadOptions.PreserveTnefAttachments = true;

                            string fileName1 = s_fl;

                            //for 255 bit char path access
                            if (fileName1.Length > 248)
                            {
                                if (!fileName1.Contains("\\\\?\\"))
                                {
                                    fileName1 = @"\\?\" + fileName1;
                                }
                            }

                            MapiMessage msg = MapiMessage.Load(fileName1, loadOptions);

                            bool boolChosenMessage = true;

                            // With neither bound enabled, funToFilterDate is not called and every
                            // loaded message is exported.
                            if (m_BoolFilterFrom || m_BoolFilterTo)
                            {
                                if (!funToFilterDate(msg, "mapi"))
                                {
                                    boolChosenMessage = false;
                                }
                            }
                            else
                            {
                                boolChosenMessage = true;
                            }

                            if (boolChosenMessage)
                            {
                                // Each file-per-message branch builds its target from strDocPath,
                                // the folder returned for this node, plus the cleaned name and the
                                // format's extension.
                                if (MainFormCustom.m_Choosed == "PDF")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(msg, strDocPath, 1);
                                    }

                                    strFile = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                                    strFile = string.Concat(strFile.Split(Path.GetInvalidFileNameChars())).Trim();

                                    // Two messages that produce the same name reach
                                    // FunToReturnAcceptedPath with the same candidate path.
                                    if (strFile == "con" || strFile == "")
                                    {
                                        strFile = "Empty";
                                    }

                                    string strGetPath = FunToReturnAcceptedPath(strDocPath + "\\" + strFile + ".pdf");
                                    funToExportInPDF(msg, "MSG", strGetPath);
                                }
                                if (MainFormCustom.m_Choosed == "DOC")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(msg, strDocPath, 1);
                                    }

                                    strFile = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                                    strFile = string.Concat(strFile.Split(Path.GetInvalidFileNameChars())).Trim();

                                    if (strFile == "con" || strFile == "")
                                    {
                                        strFile = "Empty";
                                    }

                                    string strGetDoc = FunToReturnAcceptedPath(strDocPath + "\\" + strFile + ".doc");
                                    funToExportInDOC(msg, "MSG", strGetDoc);
                                }
                                if (MainFormCustom.m_Choosed == "HTML")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(msg, strDocPath, 1);
                                    }

                                    strFile = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                                    strFile = string.Concat(strFile.Split(Path.GetInvalidFileNameChars())).Trim();

                                    if (strFile == "con" || strFile == "")
                                    {
                                        strFile = "Empty";
                                    }

                                    string strGetHtml = FunToReturnAcceptedPath(strDocPath + "\\" + strFile + ".html");
                                    funToExportInHTML(msg, "MSG", strGetHtml);
                                }
                                if (MainFormCustom.m_Choosed == "MHT")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(msg, strDocPath, 1);
                                    }

                                    strFile = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                                    strFile = string.Concat(strFile.Split(Path.GetInvalidFileNameChars())).Trim();

                                    if (strFile == "con" || strFile == "")
                                    {
                                        strFile = "Empty";
                                    }

                                    string strGetMht = FunToReturnAcceptedPath(strDocPath + "\\" + strFile + ".mht");
                                    funToExportInMHT(msg, "MSG", strGetMht);
                                }
                                if (MainFormCustom.m_Choosed == "EML")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(msg, strDocPath, 1);
                                    }

                                    strFile = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                                    strFile = string.Concat(strFile.Split(Path.GetInvalidFileNameChars())).Trim();

                                    if (strFile == "con" || strFile == "")
                                    {
                                        strFile = "Empty";
                                    }

                                    string strGetEml = FunToReturnAcceptedPath(strDocPath + "\\" + strFile + ".eml");
                                    funToExportInEML(msg, "MSG", strGetEml);
                                }
                                if (MainFormCustom.m_Choosed == "MSG")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(msg, strDocPath, 1);
                                    }

                                    strFile = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                                    strFile = string.Concat(strFile.Split(Path.GetInvalidFileNameChars())).Trim();

                                    if (strFile == "con" || strFile == "")
                                    {
                                        strFile = "Empty";
                                    }

                                    string strGetMsg = FunToReturnAcceptedPath(strDocPath + "\\" + strFile + ".msg");
                                    funToExportInMSG(msg, "MSG", strGetMsg);
                                }
                                if (MainFormCustom.m_Choosed == "DOCX")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(msg, strDocPath, 1);
                                    }

                                    strFile = FunToReturnNameType(msg, m_FileNamingIndex, 1);
                                    strFile = string.Concat(strFile.Split(Path.GetInvalidFileNameChars())).Trim();

                                    if (strFile == "con" || strFile == "")
                                    {
                                        strFile = "Empty";
                                    }

                                    string strGetDocx = FunToReturnAcceptedPath(strDocPath + "\\" + strFile + ".docx");
                                    funToExportInDOCX(msg, "MSG", strGetDocx);
                                }

                                // One mbox per exported node, named after the last part of the
                                // node's Path and holding only that node's messages, not those of
                                // its children.
                                if (MainFormCustom.m_Choosed == "MBOX")
                                {
                                    if (mboxrdStorageWriterth == null)
                                    {
                                        mboxrdStorageWriterth = new MboxrdStorageWriter(FunToReturnAcceptedPath(strDocPath + "\\" + Path.GetFileNameWithoutExtension(temp_IdGetSetFolder_s.Path) + ".mbox"), false);
                                    }

                                    MailConversionOptions mapioptionsth= new MailConversionOptions();

                                    mapioptionsth.KeepOriginalEmailAddresses = true;
                                    mapioptionsth.PreserveEmbeddedMessageFormat = true;
                                    mapioptionsth.PreserveRtfContent = true;

                                    mboxrdStorageWriterth.WriteMessage(msg.ToMailMessage(mapioptionsth));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Logged the same two ways as in the search variants; the loop carries
                            // on with the next file.
                            this.WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");

                            if (m_BoolLogReport)
                            {
                                this.WriteLogOuter(System.DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                            }
                        }
                        k++;
                    }

                    // Here the usage update runs before the writer is disposed, the reverse of the
                    // search variants; neither step reads the other's state, so the order has no
                    // effect.
                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && totalSize > 0)
                    {
                        RegistryKey rk_dflt0 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                        if (rk_dflt0 == null)
                        {
                            rk_dflt0 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                        }

                        RegistryKey rk_usr0 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                        // The running total grows once per node with a non-zero count, so an
                        // exported tree of ten licensed folders writes the registry up to ten
                        // times.
                        CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + totalSize;

                        string strSizeVal0 = CForLaunchUp.m_UsedSize.ToString();

                        if (strSizeVal0 != "")
                        {
                            strSizeVal0 = AesOperation.Encrypt(strSizeVal0, funToIV(), funToAESKEY());

                            rk_dflt0.SetValue("v12", strSizeVal0);
                            rk_usr0.SetValue("v12", strSizeVal0);
                        }
                    }

                    // Closes this node's mbox before the children are visited, so each child opens
                    // its own file.
                    if (mboxrdStorageWriterth != null)
                    {
                        mboxrdStorageWriterth.Dispose();
                    }
                }
                // Children are visited after this node's own files, in tree order, and a stop
                // request ends the walk before the next child.
                if (tr.Nodes != null && tr.Nodes.Count > 0)
                {
                    foreach (TreeNode trCh in tr.Nodes)
                    {
                        if (m_bool)
                        {
                            break;
                        }

                        // The child's folder name is the last segment of its Path split on either
                        // separator: "C:\Mail\Inbox\Work" gives dDir + "\Work"; recursion depth
                        // follows the depth of the tree.
                        string[] splLID = ((FolderIdGetSet)trCh.Tag).Path.Split('\\', '/');

                        string strNameId = splLID[splLID.Length - 1];

                        ExportRecurseEMLFolder(dDir + "\\" + strNameId, trCh);
                    }
                }
            }
            catch (Exception ex)
            {
                // Because the child loop sits inside the same try, an exception in this node's own
                // export also skips all of its children.
                this.WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");

                if (m_BoolLogReport)
                {
                    this.WriteLogOuter(System.DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                }
            }
        }
    }

}
