/*
 * Exports one mailbox folder, chosen as a tree node, either to one file per message or to a single
 * mbox file, and holds the naming, path-fitting and attachment helpers that export uses.
 * ExportMBOXFolder builds an output folder from the node's tree path and reads every message of
 * the folder's mbox source into memory. Each message that passes the stop flag, the trial cap and
 * the date filter is converted to a MapiMessage and handled according to MainFormCustom.m_Choosed.
 * File formats take their base name from FunToReturnNameType, then pass through
 * FunToReturnAcceptedPath, which shortens or prefixes long paths, numbers clashing names and
 * records each result in st1List. FunToSaveAttachment writes attachments into an
 * Attachments_Stored subfolder, cleaning their names with FunToReturnAttachmentFileName, and each
 * public method logs its own exceptions to WriteLog, and also to WriteLogOuter when
 * m_BoolLogReport is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Mbox;
namespace BelsaNor
{
    public partial class Export_Operation : Form
    {
        /// <summary>
        /// Every control update here goes through Invoke. tr.Tag must hold a FolderIdGetSet whose
        /// Path names the mbox source; with any other Tag the cast throws, and the whole folder is
        /// skipped with only a log entry.
        /// </summary>
        public void ExportMBOXFolder(TreeNode tr, string path)
        {
            try
            {
                FolderIdGetSet temp = (FolderIdGetSet)(tr.Tag);
                // The output location mirrors the tree: m_MainPath plus the node's FullPath with
                // colons removed, split on backslashes so each segment can be trimmed. Example:
                // m_MainPath D:\Out and a FullPath of C:\Mail\Inbox with a trailing space give
                // D:\Out\C\Mail\Inbox.
                string[] arry = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');
                string nodePath = "";                               
                foreach (string s in arry)
                {
                    // The first segment starts the path with no leading separator, and each later
                    // segment is appended after a backslash.
                    if (nodePath.Equals(""))
                        nodePath = s.Trim();
                    else
                        nodePath = nodePath + "\\" + s.Trim();
                }
                nodePath = funToMakeDirAcceptable(nodePath);
                
                // Shows which folder is being exported; Invoke hands the update to the thread that
                // owns the label.
                labelMigratingFolder.Invoke(new Action(() => { labelMigratingFolder.Text = tr.FullPath; }));
                labelMigratingFolder.Invoke(new Action(() => { toolTip1.SetToolTip(labelMigratingFolder, tr.FullPath); }));

                // All messages are loaded into a list up front, so iCount is the full folder size
                // and drives both the progress maximum and the folder creation call.
                List<MailMessage> mailEnumerator = funToReadMBOX(temp.Path);
                int iCount = mailEnumerator.Count;
                string strMailPath = "";
                // strToCreateDirectory receives the count as well as the path, and its return
                // value is the folder that holds every exported file, the attachment folder and
                // the mbox file.
                strMailPath = strToCreateDirectory(nodePath, iCount);
                if (iCount > 0)
                {
                    int i = 0;
                    progressBar1.Invoke(new Action(() => { progressBar1.Maximum = iCount; }));
                   // In MBOX mode one writer serves the whole folder: it is created for the first
                   // message that reaches that branch and disposed after the loop, so all messages
                   // land in one file.
                   MboxrdStorageWriter fc=null;
                    foreach (MailMessage mailloop in mailEnumerator)
                    {
                        try
                        {
                            // The conversion happens before the stop and trial checks. The
                            // per-file exporters and the naming and attachment helpers receive
                            // this MapiMessage, while the MBOX branch writes the original
                            // MailMessage.
                            var message = MapiMessage.FromMailMessage(mailloop);
                            // m_bool is read once per message; once it is set, the loop ends
                            // before the next message is exported.
                            if (m_bool)
                                break;
                            // Trial cap: i counts every message reached, including those the date
                            // filter skipped or that failed, so only indices 0 to 24 are
                            // processed, 25 in all.
                            if ((CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion))
                            {
                                if (i >= 25)
                                    break;
                            }


                            // A message is exported only when no date bound is active or when
                            // funToFilterDate accepts it with the "mail" kind.
                            bool m_check = true;
                            if (m_BoolFilterFrom || m_BoolFilterTo)
                            {
                                if (!funToFilterDate(mailloop, "mail"))
                                {
                                    m_check = false;
                                }
                            }
                            else
                                m_check = true;
                            

                            if (m_check)
                            {
                                // The bar shows i before it is incremented, so the first message
                                // sets value 0 and the label reads item 0 of N.
                                progressBar1.Invoke(new Action(() => { progressBar1.Value = i; }));

                                label1.Invoke(new Action(() => { label1.Text = "Exporting item No.- " + i.ToString() + " of " + iCount.ToString(); }));                                

                                // This is a placeholder: each format branch below overwrites
                                // strMailFile before using it.
                                string strMailFile = message.Subject;
                                
                                // The format branches are separate ifs on the same string, so at
                                // most one runs for a given value, and an unknown value exports
                                // nothing. The branches differ only in extension and exporter, so
                                // a change to the naming steps must be repeated in each of them.
                                if (MainFormCustom.m_Choosed == "PDF")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        // Attachments are saved before the message, into
                                        // strMailPath\Attachments_Stored. type 1 is passed because
                                        // message is the MapiMessage.
                                        FunToSaveAttachment(message, strMailPath, 1);
                                    }
                                    // Scheme m_FileNamingIndex is applied with t = 1. That MAPI
                                    // branch of FunToReturnNameType does not remove invalid
                                    // file-name characters, so they are stripped on the next line.
                                    strMailFile = FunToReturnNameType(message, m_FileNamingIndex, 1);
                                    strMailFile = string.Concat(strMailFile.Split(Path.GetInvalidFileNameChars())).Trim();
                                    // An empty result, or the reserved device name con, becomes
                                    // Empty. Only the lowercase form is matched.
                                    if (strMailFile == "con" || strMailFile == "")
                                        strMailFile = "Empty";
                                    strMailFile = strMailPath + "\\" + strMailFile + ".pdf";
                                    // FunToReturnAcceptedPath shortens an overlong name and
                                    // appends (1), (2) and so on until no file with that name
                                    // exists, so two messages with the same subject do not
                                    // overwrite each other.
                                    strMailFile = FunToReturnAcceptedPath(strMailFile);
                                    // Paths still longer than 260 characters get the \\?\ prefix.
                                    // The Contains test stops it being added twice when
                                    // FunToReturnAcceptedPath has already prefixed the path.
                                    if (strMailFile.Length > 260 && strMailFile.Contains("\\\\?\\") == false)
                                    {
                                        strMailFile = @"\\?\" + strMailFile;
                                    }
                                    // The same "MSG" tag goes to every exporter called from this
                                    // method, matching the MapiMessage passed with it.
                                    funToExportInPDF(message, "MSG", strMailFile);
                                }

                                // Same steps as the PDF branch, with the .doc extension and
                                // funToExportInDOC.
                                if (MainFormCustom.m_Choosed == "DOC")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(message, strMailPath, 1);
                                    }
                                    strMailFile = FunToReturnNameType(message, m_FileNamingIndex, 1);
                                    strMailFile = string.Concat(strMailFile.Split(Path.GetInvalidFileNameChars())).Trim();
                                    if (strMailFile == "con" || strMailFile == "")
                                        strMailFile = "Empty";
                                    strMailFile = strMailPath + "\\" + strMailFile + ".doc";
                                    strMailFile = FunToReturnAcceptedPath(strMailFile);
                                    if (strMailFile.Length > 260 && strMailFile.Contains("\\\\?\\") == false)
                                    {
                                        strMailFile = @"\\?\" + strMailFile;
                                    }
                                    funToExportInDOC(message, "MSG", strMailFile);
                                }

                                // Same steps again for .html, ending in funToExportInHTML.
                                if (MainFormCustom.m_Choosed == "HTML")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(message, strMailPath, 1);
                                    }
                                    strMailFile = FunToReturnNameType(message, m_FileNamingIndex, 1);
                                    strMailFile = string.Concat(strMailFile.Split(Path.GetInvalidFileNameChars())).Trim();
                                    if (strMailFile == "con" || strMailFile == "")
                                        strMailFile = "Empty";
                                    strMailFile = strMailPath + "\\" + strMailFile + ".html";
                                    strMailFile = FunToReturnAcceptedPath(strMailFile);
                                    if (strMailFile.Length > 260 && strMailFile.Contains("\\\\?\\") == false)
                                    {
                                        strMailFile = @"\\?\" + strMailFile;
                                    }
                                    funToExportInHTML(message, "MSG", strMailFile);
                                }

                                // MHT follows the same pattern with the .mht extension.
                                if (MainFormCustom.m_Choosed == "MHT")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(message, strMailPath, 1);
                                    }
                                    strMailFile = FunToReturnNameType(message, m_FileNamingIndex, 1);
                                    strMailFile = string.Concat(strMailFile.Split(Path.GetInvalidFileNameChars())).Trim();
                                    if (strMailFile == "con" || strMailFile == "")
                                        strMailFile = "Empty";
                                    strMailFile = strMailPath + "\\" + strMailFile + ".mht";
                                    strMailFile = FunToReturnAcceptedPath(strMailFile);
                                    if (strMailFile.Length > 260 && strMailFile.Contains("\\\\?\\") == false)
                                    {
                                        strMailFile = @"\\?\" + strMailFile;
                                    }
                                    funToExportInMHT(message, "MSG", strMailFile);
                                }

                                // EML output uses the same naming and path rules with the .eml
                                // extension.
                                if (MainFormCustom.m_Choosed == "EML")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(message, strMailPath, 1);
                                    }
                                    strMailFile = FunToReturnNameType(message, m_FileNamingIndex, 1);
                                    strMailFile = string.Concat(strMailFile.Split(Path.GetInvalidFileNameChars())).Trim();
                                    if (strMailFile == "con" || strMailFile == "")
                                        strMailFile = "Empty";
                                    strMailFile = strMailPath + "\\" + strMailFile + ".eml";
                                    strMailFile = FunToReturnAcceptedPath(strMailFile);
                                    if (strMailFile.Length > 260 && strMailFile.Contains("\\\\?\\") == false)
                                    {
                                        strMailFile = @"\\?\" + strMailFile;
                                    }
                                    funToExportInEML(message, "MSG", strMailFile);
                                }

                                // MSG output also saves attachments separately when
                                // m_BoolSaveAttachment is set, alongside the .msg file.
                                if (MainFormCustom.m_Choosed == "MSG")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(message, strMailPath, 1);
                                    }
                                    strMailFile = FunToReturnNameType(message, m_FileNamingIndex, 1);
                                    strMailFile = string.Concat(strMailFile.Split(Path.GetInvalidFileNameChars())).Trim();
                                    if (strMailFile == "con" || strMailFile == "")
                                        strMailFile = "Empty";
                                    strMailFile = strMailPath + "\\" + strMailFile + ".msg";
                                    strMailFile = FunToReturnAcceptedPath(strMailFile);
                                    if (strMailFile.Length > 260 && strMailFile.Contains("\\\\?\\") == false)
                                    {
                                        strMailFile = @"\\?\" + strMailFile;
                                    }
                                    funToExportInMSG(message, "MSG", strMailFile);
                                }
                                // DOCX repeats the sequence with the .docx extension and
                                // funToExportInDOCX.
                                if (MainFormCustom.m_Choosed == "DOCX")
                                {
                                    if (m_BoolSaveAttachment)
                                    {
                                        FunToSaveAttachment(message, strMailPath, 1);
                                    }
                                    strMailFile = FunToReturnNameType(message, m_FileNamingIndex, 1);
                                    strMailFile = string.Concat(strMailFile.Split(Path.GetInvalidFileNameChars())).Trim();
                                    if (strMailFile == "con" || strMailFile == "")
                                        strMailFile = "Empty";
                                    strMailFile = strMailPath + "\\" + strMailFile + ".docx";
                                    strMailFile = FunToReturnAcceptedPath(strMailFile);
                                    if (strMailFile.Length > 260 && strMailFile.Contains("\\\\?\\") == false)
                                    {
                                        strMailFile = @"\\?\" + strMailFile;
                                    }
                                    funToExportInDOCX(message, "MSG", strMailFile);
                                }

                                // The MBOX branch skips attachment saving and per-message naming,
                                // because the messages are appended to one file.
                                if (MainFormCustom.m_Choosed == "MBOX")
                                {
                                    if (fc == null)
                                    {
                                        // The mbox file is named after the last segment of the
                                        // output folder and placed inside it; a folder ending in
                                        // Inbox yields Inbox.mbox within it. It also goes through
                                        // FunToReturnAcceptedPath, so an existing file of that
                                        // name gets a numbered sibling instead of being reused.
                                        fc = new MboxrdStorageWriter(FunToReturnAcceptedPath(strMailPath + "\\" + Path.GetFileNameWithoutExtension(strMailPath) + ".mbox"), false);
                                    }
                                    fc.WriteMessage(mailloop);
                                }
                            }
                        }
                        catch (Exception e23)
                        {
                            // A failure in one message is logged and the loop moves on to the
                            // next. The full log gets the stack trace, and the outer report gets
                            // only the message.
                            WriteLog(DateTime.Now.ToString() + "___" + e23.Message + "\n" + e23.StackTrace + "\n______________________________________\n\n\n");
                            if (m_BoolLogReport)
                                WriteLogOuter(DateTime.Now.ToString() + "___" + e23.Message + "\n"+"______________________________________\n");
                        }
                        // i advances for every message, whether it was exported, filtered out or
                        // failed, which ties both the progress display and the trial cap to the
                        // position in the folder.
                        i++;
                    }
                    // Closes the shared mbox file once the loop ends, whether it ran to completion
                    // or was stopped by the flag or the trial cap.
                    if(fc!=null)
                    fc.Dispose();
                }                
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (m_BoolLogReport)
                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n" + "______________________________________\n");
            }

            
            
        }
        /// <summary>
        /// Turns a candidate file path into one that can be created. The path is normalised by
        /// funToMakeDirAcceptable, shortened or prefixed when long, and made unique against files
        /// already on disk. The path needs a separator, and the extension's dot must lie in the
        /// last segment; otherwise a Substring call throws, the error is logged, and the path is
        /// returned as normalised so far.
        /// </summary>
        public string FunToReturnAcceptedPath(string strPath)
        {
            try
            {
                strPath = funToMakeDirAcceptable(strPath);
                int iTotalLength = strPath.Length;
                // Splits the path at the last dot and the last separator. Example:
                // C:\Out\Hello.pdf gives directory C:\Out, name Hello and type .pdf.
                int iFinalType = strPath.LastIndexOf(".");
                int iFinalDirectory = strPath.LastIndexOf(Path.DirectorySeparatorChar);
                string strDirectoryPath = strPath.Substring(0, iFinalDirectory);
                int iTotalLength1 = strPath.Length;
                int iFileNameLength = iTotalLength1 - (iFinalDirectory + 1);
                int iFileTypeLength = iTotalLength1 - iFinalType;
                string strFileName = strPath.Substring(iFinalDirectory + 1, iFileNameLength - iFileTypeLength);

                int iTotalLength2 = strPath.Length;
                string strWithoutFileName = strPath.Substring(iFinalDirectory + 1, iTotalLength2 - (iFinalDirectory + 1));

                int iTotalLength3 = strPath.Length;
                string strFileType = strPath.Substring(iFinalType, iTotalLength3 - iFinalType);

                // A directory over 248 characters gets the \\?\ prefix and the name is kept whole.
                // A shorter directory keeps the standard form, and the name is cut instead if the
                // full path exceeds 260.
                if (strDirectoryPath.Length > 248)
                {
                    if (strDirectoryPath.Contains("\\\\?\\") == false)
                        strDirectoryPath = @"\\?\" + strDirectoryPath;
                }
                else if (strPath.Length > 260)
                {
                    // The name is cut so the rebuilt path is 259 characters. Example: a
                    // 200-character directory and type .pdf leave 260 - 206 = 54 name characters,
                    // and 200 + 1 + 54 + 4 = 259.
                    strFileName = strFileName.Substring(0, 260 - (strDirectoryPath.Length + strFileType.Length + 2));
                }
                strPath = strDirectoryPath + Path.DirectorySeparatorChar + strFileName + strFileType;
                int i = 1;
                // Numbering is always applied to the base name, not to the previous try:
                // Hello.pdf, then Hello(1).pdf, Hello(2).pdf, until File.Exists is false. The
                // check is made against the disk alone, and st1List is not consulted.
                while (File.Exists(strPath))
                {
                    strPath = strDirectoryPath + Path.DirectorySeparatorChar + strFileName + "(" + i.ToString() + ")" + strFileType;
                    // A numbered name can push the path past 248 characters, in which case it is
                    // prefixed here as well.
                    if (strPath.Length > 248 && strPath.Contains("\\\\?\\") == false)
                        strPath = @"\\?\" + strPath;
                    i++;
                }
            }
            catch(Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (m_BoolLogReport)
                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n" + "______________________________________\n");
            }
            // Each returned path, including one returned after a logged error, is recorded once in
            // the shared st1List.
            if (st1List.Contains(strPath) == false)
            {
                st1List.Add(strPath);
            }

            return strPath;
        }
        /// <summary>
        /// Variant built on the Path helpers, without the \\?\ prefix. When the path exceeds 260
        /// and the directory is under 260, the name keeps 260 minus the directory length minus 4
        /// characters; a 230-character directory leaves 30, so 26 characters remain. At 12 or fewer
        /// remaining the name becomes Sorted. A name shorter than the cut length makes Substring
        /// throw, and the input is then returned unchanged after logging.
        /// </summary>
        public string FunToReturnAcceptedPath1(string strPath)
        {
            try
            {
                string directoryName = Path.GetDirectoryName(strPath);
                string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(strPath);
                string fileName = Path.GetFileName(strPath);
                string extension = Path.GetExtension(strPath);

                // Ensure the full path, including the directory path, does not exceed the maximum limit
                if (strPath.Length > 260 && directoryName.Length < 260)
                {
                    int remainingCharactersInFileName = 260 - directoryName.Length;

                    // Trim out the name of the File or folder if too long
                    if (remainingCharactersInFileName > 12)
                    {
                        fileNameWithoutExtension = fileNameWithoutExtension.Substring(0, remainingCharactersInFileName - 4);
                    }
                    else
                    {
                        fileNameWithoutExtension = "Sorted";
                    }
                }

                // Rebuilds the path with a literal backslash, then numbers clashes (1), (2) and so
                // on against files on disk, like FunToReturnAcceptedPath but without recording the
                // result in st1List.
                strPath = directoryName + "\\" + fileNameWithoutExtension + extension;
                int i = 1;

                while (File.Exists(strPath))
                {
                    strPath = directoryName + "\\" + fileNameWithoutExtension + "(" + i.ToString() + ")" + extension;
                    i++;
                }
                return strPath;
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (m_BoolLogReport)
                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n" + "______________________________________\n");
            }
            return strPath;
        }
        
        /// <summary>
        /// Builds a file base name for a message from naming scheme i, from 0 to 8, using subject,
        /// sender and date. t = 0 treats msg1 as a MailMessage and uses Date and From.DisplayName;
        /// any other t treats it as a MapiMessage and uses DeliveryTime and SenderName. Missing
        /// parts become Empty.
        /// </summary>
        public string FunToReturnNameType(dynamic msg1 ,int i, int t)
        {
            string strSubject = "";
            if (t == 0)
            {
                try
                {
                    MailMessage msg = (MailMessage)msg1;
                    // Results with subject S and sender N: 0 gives S; 1 S_dd-MM-yyyy; 2
                    // N_S_yyyy-MM-dd; 3 N_S_dd-MM-yyyy; 4 dd-MM-yyyy_N_S; 5 yyyy-MM-dd_N_S; 6
                    // yyyy-MM-dd-HH-mm-ss_S; 7 N_yyyy-MM-dd-HH-mm-ss; 8 MM-dd-yyyy_S_N.
                    if (i == 0)
                    {
                        string m = msg.Subject;
                        if (m == "")
                            strSubject = "Empty";
                        else
                            strSubject = m;
                    }
                    else if (i == 1)
                    {
                        
                        string name = msg.Subject;
                        string g = msg.Date.ToString("dd-MM-yyyy");
                        if (name == "")
                        {
                            strSubject = "Empty" + "_" + g;
                        }
                        else
                            strSubject = name + "_" + g;
                    }
                    else if (i == 2)
                    {
                        string l = msg.Subject;                        
                        string o = msg.Date.ToString("yyyy-MM-dd");

                        string name = "Empty";
                        if (l == "")
                            l = "Empty";
                        // The sender falls back to Empty when From is null or its display name is
                        // empty.
                        if (msg.From != null && msg.From.DisplayName != "")
                            name = msg.From.DisplayName;
                        strSubject = name + "_" + l + "_" + o;
                    }
                    else if(i==3)
                    {
                        string p1 = msg.Subject;
                        string p2 = msg.Date.ToString("dd-MM-yyyy");

                        string name = "Empty";
                        if (p1 == "")
                            p1 = "Empty";
                        if (msg.From != null && msg.From.DisplayName != "")
                            name = msg.From.DisplayName;
                        strSubject = name + "_" + p1 + "_" + p2;
                    }
                    else if(i==4)
                    {
                        string p1 = msg.Subject;
                        string p2 = msg.Date.ToString("dd-MM-yyyy");
                        string name = "Empty";
                        if (p1 == "")
                            p1 = "Empty";
                        if (msg.From != null && msg.From.DisplayName != "")
                            name = msg.From.DisplayName;
                        strSubject = p2 + "_" + name + "_" + p1;
                        //   "Date-From-Subject"
                    }
                    else if(i==5)
                    {
                        string p1 = msg.Subject;
                        string p2 = msg.Date.ToString("yyyy-MM-dd");
                        string name = "Empty";
                        if (p1 == "")
                            p1 = "Empty";
                        if (msg.From != null && msg.From.DisplayName != "")
                            name = msg.From.DisplayName;
                        strSubject = p2 + "_" + name + "_" + p1;//yyyy-MM-dd-Sender-Subject
                    }
                    else if (i == 6)
                    {
                        string p2 = msg.Date.ToString("yyyy-MM-dd-HH-mm-ss");
                        string p1 = msg.Subject;
                        if (p1 == "")
                            p1 = "Empty";
                        strSubject = p2 + "_" + p1;
                    }
                    else if (i == 7)
                    {
                        string p2 = msg.Date.ToString("yyyy-MM-dd-HH-mm-ss");
                        string name = "Empty";
                        if (msg.From != null && msg.From.DisplayName != "")
                            name = msg.From.DisplayName;
                        strSubject = name + "_" + p2;
                    }
                    else if (i == 8)
                    {
                        string p1 = msg.Subject;
                        string p2 = msg.Date.ToString("MM-dd-yyyy");
                        string name = "Empty";
                        if (p1 == "")
                            p1 = "Empty";
                        if (msg.From != null && msg.From.DisplayName != "")
                            name = msg.From.DisplayName;
                        strSubject = p2 + "_" + p1 + "_" + name;
                        //MM-dd-yyyy-Subject-Sender
                    }
                    // These characters become underscores so the name parts stay separated; a
                    // subject of A/B turns into A_B, and newlines are handled the same way. Any
                    // other invalid file-name characters are then removed outright.
                    string unsafeCharacters = "\\|/:*?<>\"";

                    foreach (char c in unsafeCharacters)
                    {
                        if (strSubject.Contains(c))
                        {
                            strSubject = strSubject.Replace(c, '_');
                        }
                    }
                    if (strSubject.Contains('\n'))
                    {
                        strSubject = strSubject.Replace('\n', '_');
                    }

                    strSubject = string.Concat(strSubject.Split(Path.GetInvalidFileNameChars())).Trim();
                    // A scheme number outside 0 to 8 leaves strSubject empty, and it ends here as
                    // Empty_Name.
                    if (strSubject == null || strSubject == "")
                    {
                        strSubject = "Empty_Name";
                    }
                }
                catch (Exception ex)
                {
                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    if (m_BoolLogReport)
                        WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n" + "______________________________________\n");
                }
            }
            else
            {
                try
                {
                    // MAPI branch: the same schemes as above, with null as well as empty tested
                    // for the subject in most schemes and for the sender in all of them.
                    var msg = (MapiMessage)msg1;
                    if (i == 0)
                    {
                        string m = msg.Subject;
                        if (m == "" || m == null)
                            strSubject = "Empty";
                        else
                            strSubject = m;
                    }
                    else if (i == 1)
                    {

                        string name = msg.Subject;
                        string g = msg.DeliveryTime.ToString("dd-MM-yyyy");
                        if (name == "" || name == null)
                        {
                            strSubject = "Empty" + "_" + g;
                        }
                        else
                            strSubject = name + "_" + g;
                    }
                    else if (i == 2)
                    {
                        string l = msg.Subject;
                        string o = msg.DeliveryTime.ToString("yyyy-MM-dd");

                        string name = "Empty";
                        if (l == "" || l == null)
                            l = "Empty";
                        if (msg.SenderName != "" && msg.SenderName != null)
                            name = msg.SenderName;
                        strSubject = name + "_" + l + "_" + o;
                    }
                    else if (i == 3)
                    {
                        string p1 = msg.Subject;
                        string p2 = msg.DeliveryTime.ToString("dd-MM-yyyy");

                        string name = "Empty";
                        if (p1 == "" || p1 == null)
                            p1 = "Empty";
                        if (msg.SenderName != "" && msg.SenderName != null)
                            name = msg.SenderName;
                        strSubject = name + "_" + p1 + "_" + p2;
                    }
                    else if (i == 4)
                    {
                        string p1 = msg.Subject;
                        string p2 = msg.DeliveryTime.ToString("dd-MM-yyyy");
                        string name = "Empty";
                        if (p1 == "" || p1 == null)
                            p1 = "Empty";
                        if (msg.SenderName != "" && msg.SenderName != null)
                            name = msg.SenderName;
                        strSubject = p2 + "_" + name + "_" + p1;
                        //   "Date-From-Subject"
                    }
                    else if (i == 5)
                    {
                        string p1 = msg.Subject;
                        string p2 = msg.DeliveryTime.ToString("yyyy-MM-dd");
                        string name = "Empty";
                        if (p1 == "")
                            p1 = "Empty";
                        if (msg.SenderName != null && msg.SenderName != "")
                            name = msg.SenderName;
                        strSubject = p2 + "_" + name + "_" + p1;//yyyy-MM-dd-Sender-Subject
                    }
                    else if (i == 6)
                    {
                        string p1 = msg.Subject;
                        if (p1 == "")
                            p1 = "Empty";
                        string p2 = msg.DeliveryTime.ToString("yyyy-MM-dd-HH-mm-ss");
                        strSubject = p2 + "_" + p1;
                    }
                    else if (i == 7)
                    {
                        string p2 = msg.DeliveryTime.ToString("yyyy-MM-dd-HH-mm-ss");
                        string name = "Empty";
                        if (msg.SenderName != null && msg.SenderName != "")
                            name = msg.SenderName;
                        strSubject = name + "_" + p2;
                    }
                    else if (i == 8)
                    {
                        string p1 = msg.Subject;
                        string p2 = msg.DeliveryTime.ToString("MM-dd-yyyy");
                        string name = "Empty";
                        if (p1 == "" || p1 == null)
                            p1 = "Empty";
                        if (msg.SenderName != "" && msg.SenderName != null)
                            name = msg.SenderName;
                        strSubject = p2 + "_" + p1 + "_" + name;
                        //MM-dd-yyyy-Subject-Sender
                    }
                    // Only the listed characters are replaced here. This branch has no newline
                    // replacement, no invalid-character strip and no Empty_Name fallback, so an
                    // unknown scheme returns an empty string, and callers such as ExportMBOXFolder
                    // strip and default the name themselves.
                    string unsafeCharacters = "\\|/:*?<>\"";

                    foreach (char c in unsafeCharacters)
                    {
                        if (strSubject.Contains(c))
                        {
                            strSubject = strSubject.Replace(c, '_');
                        }
                    }
                }
                catch (Exception ex)
                {
                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    if (m_BoolLogReport)
                        WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n" + "______________________________________\n");
                }


            }
            // After a caught exception the value built so far is returned, which may be empty.
            return strSubject;
        }
        /// <summary>
        /// Saves a message's attachments into str\Attachments_Stored, creating that folder when it
        /// is absent. type 0 takes a MailMessage, and any other value a MapiMessage. Each
        /// attachment gets a unique path from FunToReturnAcceptedPath, and a failed save is logged
        /// without stopping the others.
        /// </summary>
        public void FunToSaveAttachment(dynamic item, string str,int type)
        {
            try
            {
                if (type == 0)
                {
                    MailMessage msg_item = (MailMessage)item;
                    string attachmentPath = funToMakeDirAcceptable(str + @"\Attachments_Stored");
                    if (!Directory.Exists(attachmentPath))
                        Directory.CreateDirectory(attachmentPath);
                    foreach (var att in msg_item.Attachments)
                    {
                        // A MailMessage attachment is saved only when its name is not null and the
                        // cleaned name contains a dot. Names without an extension are skipped in
                        // this branch.
                        if (att.Name != null)
                        {
                            string strAttName = FunToReturnAttachmentFileName(att.Name);
                            if (strAttName.Contains("."))
                            {
                                string f_path = Path.Combine(attachmentPath, strAttName);
                                f_path = FunToReturnAcceptedPath(f_path);
                                try
                                {
                                    att.Save(f_path);
                                }
                                catch (Exception ex)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    if (m_BoolLogReport)
                                        WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n" + "______________________________________\n");
                                }
                            }
                        }
                    }
                }
                else
                {
                    MapiMessage msg_item = (MapiMessage)item;
                    string attachmentPath = funToMakeDirAcceptable(str + @"\Attachments_Stored");
                    if (!Directory.Exists(attachmentPath))
                        Directory.CreateDirectory(attachmentPath);


                    foreach (MapiAttachment att in msg_item.Attachments)
                    {
                        string strFileName = "";
                        // The name comes from FileName, or from DisplayName when FileName is null.
                        // If neither is set, or cleaning leaves nothing, the attachment is
                        // skipped.
                        if (att.FileName != null )
                        {
                            strFileName = FunToReturnAttachmentFileName(att.FileName);
                        }
                        else if(att.DisplayName != null)
                        {
                            strFileName = FunToReturnAttachmentFileName(att.DisplayName);
                        }
                        // A name without a dot takes the MIME subtype as its extension: report
                        // with MimeTag application/pdf becomes report.pdf. A missing MimeTag, or
                        // one not in two-part form, leaves the name as it is.
                        if (strFileName != "" && strFileName.Contains(".") == false)
                        {
                            string[] typeParts = (att.MimeTag ?? "").Split('/');
                            string strExtension = strFileName;
                            if (typeParts != null && typeParts.Length == 2 && !typeParts[1].Equals(""))
                            {
                                strExtension = strFileName + "." + typeParts[1];
                            }
                            string attachmentPathTemp = Path.Combine(attachmentPath, FunToReturnAttachmentFileName(strExtension));
                            attachmentPathTemp = FunToReturnAcceptedPath(attachmentPathTemp);
                            try
                            {
                                att.Save(attachmentPathTemp);
                            }
                            catch (Exception ex)
                            {
                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                if (m_BoolLogReport)
                                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n" + "______________________________________\n");
                            }
                        }
                        
                        // This test cannot overlap the previous one because strFileName does not
                        // change between them, so each attachment is saved at most once.
                        if (strFileName != "" && strFileName.Contains("."))
                        {
                            string attachmentPathTemp = Path.Combine(attachmentPath, strFileName);
                            attachmentPathTemp = FunToReturnAcceptedPath(attachmentPathTemp);
                            try
                            {
                                att.Save(attachmentPathTemp);
                            }
                            catch (Exception ex)
                            {
                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                if (m_BoolLogReport)
                                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n" + "______________________________________\n");
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (m_BoolLogReport)
                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n" + "______________________________________\n");
            }
        }
        /// <summary>
        /// Reduces an attachment name to a usable leaf: the text after the last \ or /, or the
        /// whole string when neither occurs, with invalid characters removed and whitespace
        /// trimmed. Example: docs/a:b.txt gives ab.txt. A result made only of dots, such as ..,
        /// becomes empty so that callers skip it. strName must not be null.
        /// </summary>
        private static string FunToReturnAttachmentFileName(string strName)
        {
            string strLeaf = strName.Substring(strName.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            strLeaf = string.Concat(strLeaf.Split(Path.GetInvalidFileNameChars())).Trim();
            if (strLeaf.Trim('.') == "")
                return "";
            return strLeaf;
        }
    }
}
