/*
 * Exports mail folders picked in a tree view to files on disk, from three sources: a PST-style
 * store opened with Aspose.Email, a folder in an Outlook profile reached through Redemption, and
 * tree nodes whose work is handed to ExportRecurseEMLFolder or ExportRecurseEMLXFolder. Each
 * public entry method turns the tree node's path into an output directory under
 * MainFormCustom.m_MainPath and then calls a recursive worker. That worker writes one folder's
 * messages in the format named by MainFormCustom.m_Choosed and then calls itself for each
 * subfolder. The PST worker reads the store from the shared m_PS field, so it only works while
 * ExportRecursivePST holds that store open, and the Outlook worker logs the shared
 * MainFormCustom.m_NS session off and on again for every folder. The shared flags m_bool (ends
 * loops when set), m_BoolFilterFrom/m_BoolFilterTo, m_BoolSaveAttachment and m_BoolLogReport steer
 * all workers, and errors are logged rather than rethrown.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Aspose.Cells;
using Redemption;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Mapi;
using Aspose.Email;
using Aspose.Email.Storage.Mbox;
using System.IO;
using Aspose.Words;
using System.Threading;

namespace BelsaNor
{
    public partial class Export_Operation : Form
    {
        #region Folders Export

        /// <summary>
        /// Exports the store file at path for node tr. A root node exports the whole mailbox. Any
        /// other node exports the one folder whose id is held in tr.Tag. In both cases all
        /// subfolders are exported as well.
        /// </summary>
        public void ExportRecursivePST(TreeNode tr, string id, string path)
        {
            try
            {
                // A child node builds its directory from the parent's tree path because the
                // folder's own name is appended later from the store's DisplayName. A root node
                // uses its own path. Colons are removed because Windows does not allow them in
                // directory names. Example: m_MainPath "D:\Out" and parent FullPath "Archive\Mail"
                // give "D:\Out\Archive\Mail".
                string DOCPath;
                if (tr.Parent != null)
                    DOCPath = MainFormCustom.m_MainPath + "\\" + tr.Parent.FullPath.Replace(":", "");
                else
                    DOCPath = MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "");

                // Splitting on backslashes and rejoining trims spaces around each segment, so
                // "D:\Out\ Archive \Mail" becomes "D:\Out\Archive\Mail". An empty segment is
                // skipped only while nothing has been collected yet. A later empty segment leaves
                // a doubled separator.
                string[] strPathSp = DOCPath.Split(new char[] { '\\' });
                string strPath = "";
                foreach (string p in strPathSp)
                {

                    if (strPath.Equals(""))
                        strPath = p.Trim();
                    else
                        strPath = strPath + "\\" + p.Trim();
                }
                // The trimmed path goes through funToMakeDirAcceptable before any folder name is
                // appended to it.
                strPath = funToMakeDirAcceptable(strPath);

                // ExportRecursePST extracts every message through m_PS, so a store left over from
                // an earlier export is disposed before the new one takes its place.
                if (m_PS != null)
                {
                    m_PS.Dispose();
                }

                m_PS = PersonalStorage.FromFile(path);
                if (tr.Parent == null)
                {
                    // The extension is upper-cased, so ".pst" matches too. Each top-level folder
                    // under the store root becomes a directory directly under strPath. Any other
                    // extension takes the mailbox layout branch below.
                    if (System.IO.Path.GetExtension(path).ToUpper() == ".PST")
                    {
                        foreach (FolderInfo MAIN_Root in m_PS.RootFolder.GetSubFolders())
                        {
                            // m_bool is checked before each top-level folder. Once it is set, the
                            // remaining folders are skipped, but the store is still disposed.
                            if (m_bool)
                                break;
                            string strfull = strPath + "\\" + MAIN_Root.DisplayName.Replace(":", "");
                            ExportRecursePST(MAIN_Root, strfull);
                        }
                    }
                    else
                    {
                        // For a non-.PST file only the children of IPM_SUBTREE are exported, not
                        // the folders beside it. The first lookup is under "Root - Mailbox".
                        FolderInfo MAIN_Root = m_PS.RootFolder.GetSubFolder("Root - Mailbox");
                        FolderInfo MAIN_IPM_SUBTREE = null;

                        // Fallback when "Root - Mailbox" is missing: each top-level folder is
                        // asked for IPM_SUBTREE, and the first one found that has subfolders is
                        // kept. If none has subfolders, the variable keeps the lookup from the
                        // last top-level folder, which may be null.
                        if (MAIN_Root == null)
                        {
                            foreach (Aspose.Email.Storage.Pst.FolderInfo f in m_PS.RootFolder.GetSubFolders())
                            {
                                MAIN_IPM_SUBTREE = f.GetSubFolder("IPM_SUBTREE");
                                if (MAIN_IPM_SUBTREE != null)
                                {
                                    if (MAIN_IPM_SUBTREE.HasSubFolders)
                                        break;
                                }
                            }
                        }
                        else
                        {
                            MAIN_IPM_SUBTREE = MAIN_Root.GetSubFolder("IPM_SUBTREE");
                        }

                        
                        // With no IPM_SUBTREE found, the user is told through a topmost message
                        // box and nothing is exported. The store is still disposed below.
                        if (MAIN_IPM_SUBTREE == null)
                        {
                            TopMostMessageBox.Show(path + "\nIPM_SUBTREE not found under 'Root - Mailbox'.", "VelveTra", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            foreach (FolderInfo tmpRoot in MAIN_IPM_SUBTREE.GetSubFolders())
                            {
                                if (m_bool)
                                    break;
                                string strfull = strPath + "\\" + tmpRoot.DisplayName.Replace(":", "");
                                ExportRecursePST(tmpRoot, strfull);
                            }
                        }
                    }
                }
                else
                {
                    // For a child node, Tag must hold a FolderIdGetSet, or the cast throws and the
                    // catch below logs it. If TryToGetFolderById finds no folder for the id,
                    // nothing is exported and no message is shown.
                    FolderIdGetSet fd = (FolderIdGetSet)tr.Tag;
                    FolderInfo DispINFO = null;
                    if (m_PS.TryToGetFolderById(fd.Id, out DispINFO))
                    {
                        string strfull = strPath + "\\" + DispINFO.DisplayName.Replace(":", "");
                        ExportRecursePST(DispINFO, strfull);
                    }
                }

                // Nulling the field after Dispose means the check at the top of the next call does
                // not dispose the store again.
                m_PS.Dispose();
                m_PS = null;
            }
            catch (Exception ex)
            {
                // WriteLog always receives the message plus stack trace. WriteLogOuter receives a
                // shorter entry, without the trace, only when m_BoolLogReport is set. The store is
                // disposed here too so the file is not left open.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (m_PS != null)
                {
                    m_PS.Dispose();
                }
                if (m_BoolLogReport)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                }
            }
        }

        /// <summary>
        /// Writes the messages of folder fI into the directory for strfull, then recurses into each
        /// subfolder with its DisplayName appended. fI must come from the store currently held in
        /// m_PS, because messages are extracted through that field.
        /// </summary>
        public void ExportRecursePST(FolderInfo fI, string strfull)
        {
            // The same segment trimming as in the entry method, so names taken from DisplayName
            // lose their surrounding spaces too.
            string[] strPathSp = strfull.Split(new char[] { '\\' });
            string strPath = "";

            try
            {
                foreach (string p in strPathSp)
                {

                    if (strPath.Equals(""))
                        strPath = p.Trim();
                    else
                        strPath = strPath + "\\" + p.Trim();
                }

                // The label shows the path relative to m_MainPath, for example
                // "Archive\Mail\Inbox". Control.Invoke runs each UI update on the thread that owns
                // the control.
                labelMigratingFolder.Invoke(new Action(() => { labelMigratingFolder.Text = strPath.Replace(MainFormCustom.m_MainPath + "\\", ""); }));

                labelMigratingFolder.Invoke(new Action(() =>
                {
                    // The tooltip repeats the same relative path so a long path that the label
                    // cuts off can still be read in full.
                    toolTip1.SetToolTip(labelMigratingFolder, strPath.Replace(MainFormCustom.m_MainPath+"\\", ""));
                }));

                // The display text uses the trimmed path, but the directory and the subfolder
                // paths use the adjusted one.
                strPath = funToMakeDirAcceptable(strPath);

                // Value is reset before Maximum drops to 0, and Maximum is raised to iTotal once
                // the item count is known.
                progressBar1.Invoke(new Action(() => { progressBar1.Value = 0; }));

                // iProcessing is a shared counter reset at the start of every folder.
                iProcessing = 0;

                progressBar1.Invoke(new Action(() => { progressBar1.Maximum = 0; }));

                MessageInfoCollection mInfoColl = null;

                // A folder with ContentCount 0 leaves mInfoColl null, which gives iTotal 0 below.
                // A free or expired licence reads only the first 25 items through GetContents(0,
                // 25), so iTotal never exceeds 25 in that case.
                if (fI.ContentCount > 0)
                {
                    if (fI.ContentCount > 25)
                    {
                        if(CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                            mInfoColl = fI.GetContents(0, 25);
                        else
                            mInfoColl = fI.GetContents();
                    }
                    else
                        mInfoColl = fI.GetContents();
                }


                int iTotal = 0;

                if (mInfoColl == null || mInfoColl.Count == 0)
                    iTotal = 0;
                else
                    iTotal = mInfoColl.Count;

                string strMSGSaveDirectory = "";

                // Called before the zero check, so it also runs for folders without messages. Its
                // return is the directory that every output file and attachment below goes into.
                strMSGSaveDirectory = strToCreateDirectory(strPath, iTotal);

                progressBar1.Invoke(new Action(() => { progressBar1.Maximum = iTotal; }));

                // Messages are processed in batches of 1000. Example: iTotal 2500 gives iRes 2 and
                // iRemain 500, so three batches cover [0,1000), [1000,2000) and [2000,2500).
                // iTotal 3000 gives exactly three full batches, and iTotal 400 gives one batch of
                // 400.
                int iRes = iTotal / 1000;
                int iRemain = iTotal % 1000;
                int i = 0;

                int iForNumOfIteration = 0;

                if (iRes == 0)
                {
                    iForNumOfIteration = 1;
                }
                else
                {
                    if (iRemain != 0)
                        iForNumOfIteration = iRes + 1;
                    else
                        iForNumOfIteration = iRes;
                }

                // For an empty folder iForNumOfIteration is still 1, so this check is what skips
                // the batch loop.
                if (iTotal > 0)
                {
                    while (iForNumOfIteration > i)
                    {
                        if (m_bool)
                            break;

                        int iForStartFrom = 0;
                        int iForUpto = 0;

                        // Only the last batch can be short. It holds iRemain items, or a full 1000
                        // when iTotal is an exact multiple.
                        if (iForNumOfIteration - 1 == i)
                        {
                            if (iRemain != 0)
                            {
                                iForStartFrom = i * 1000;
                                iForUpto = iForStartFrom + iRemain;
                            }
                            else
                            {
                                iForStartFrom = i * 1000;
                                iForUpto = iForStartFrom + 1000;
                            }
                        }
                        else
                        {
                            iForStartFrom = i * 1000;
                            iForUpto = iForStartFrom + 1000;
                        }

                        // One mbox writer is used per batch. It is created on the first message
                        // that goes to MBOX and disposed when the batch ends.
                        MboxrdStorageWriter mboxWriter = null;

                        // Indices are zero-based into mInfoColl. The progress value m_iMssg stays
                        // below iTotal, which is the bar's Maximum.
                        for (int m_iMssg = iForStartFrom; m_iMssg < iForUpto; m_iMssg++)
                        {
                            // Each message has its own try block, so a message that fails is
                            // logged and the loop moves on to the next one.
                            try
                            {
                                if (m_bool)
                                    break;
                                progressBar1.Invoke(new Action(() => { progressBar1.Value = m_iMssg; }));
                                label1.Invoke(new Action(() => { label1.Text = "Exporting item No.- " + m_iMssg.ToString() + " of " + iTotal.ToString(); }));

                                MessageInfo mI = mInfoColl[m_iMssg];
                                // The full message, with body and attachments, is read from the
                                // store through the shared m_PS.
                                MapiMessage MsgDispMAPI = m_PS.ExtractMessage(mI);

                                bool bool_toBeExport = true;

                                // The date filter runs only when a from or to bound is enabled. A
                                // false result from funToFilterDate on the MAPI message skips the
                                // message.
                                if (m_BoolFilterFrom || m_BoolFilterTo)
                                {
                                    if (!funToFilterDate(MsgDispMAPI, "mapi"))
                                        bool_toBeExport = false;
                                }
                                else
                                    bool_toBeExport = true;

                                if (bool_toBeExport)
                                {
                                    // Every format branch below follows the same steps.
                                    // Attachments are saved first if enabled. The name comes from
                                    // FunToReturnNameType using m_FileNamingIndex and is then
                                    // cleaned. The full path goes through FunToReturnAcceptedPath
                                    // before the export call.
                                    string strName = "";
                                    
                                    ///NAMING INSIDE SAVING IN RESPECTIVE FORMATS
                                    if (MainFormCustom.m_Choosed == "PDF")
                                    {
                                        if (m_BoolSaveAttachment)
                                        {
                                            FunToSaveAttachment(MsgDispMAPI, strMSGSaveDirectory, 1);
                                        }

                                        strName = FunToReturnNameType(MsgDispMAPI, m_FileNamingIndex, 1);

                                        // Splitting on invalid file-name characters and
                                        // concatenating the pieces deletes those characters, so
                                        // "Re: Q3/plan?" becomes "Re Q3plan".
                                        strName = (String.Concat(strName.Split(Path.GetInvalidFileNameChars()))).Trim();
                                        // "con" is a reserved Windows device name, and an empty
                                        // name would produce a bare ".pdf". Both are replaced by
                                        // "Empty". The comparison is exact and case-sensitive.
                                        if (strName == "con" || strName == "")
                                            strName = "Empty";

                                        string strPathPDF = FunToReturnAcceptedPath(strMSGSaveDirectory + "\\" + strName + ".pdf");

                                        // Paths longer than 260 characters get the \\?\
                                        // extended-length prefix so Windows file APIs accept them.
                                        // The Contains check keeps the prefix from being added
                                        // twice.
                                        if (strPathPDF.Length > 260 && !strPathPDF.Contains(@"\\?\"))
                                            strPathPDF = @"\\?\" + strPathPDF;

                                        funToExportInPDF(MsgDispMAPI, "MSG", strPathPDF);
                                    }

                                    // Each format has its own if block. m_Choosed is compared by
                                    // exact string, so at most one block runs per message.
                                    if (MainFormCustom.m_Choosed == "DOC")
                                    {
                                        if (m_BoolSaveAttachment)
                                        {
                                            FunToSaveAttachment(MsgDispMAPI, strMSGSaveDirectory, 1);
                                        }

                                        strName = FunToReturnNameType(MsgDispMAPI, m_FileNamingIndex, 1);

                                        strName = (String.Concat(strName.Split(Path.GetInvalidFileNameChars()))).Trim();
                                        if (strName == "con" || strName == "")
                                            strName = "Empty";

                                        string strPathDOC = FunToReturnAcceptedPath(strMSGSaveDirectory + "\\" + strName + ".doc");

                                        if (strPathDOC.Length > 260 && !strPathDOC.Contains(@"\\?\"))
                                            strPathDOC = @"\\?\" + strPathDOC;

                                        funToExportInDOC(MsgDispMAPI, "MSG", strPathDOC);
                                    }

                                    if (MainFormCustom.m_Choosed == "HTML")
                                    {
                                        if (m_BoolSaveAttachment)
                                        {
                                            FunToSaveAttachment(MsgDispMAPI, strMSGSaveDirectory, 1);
                                        }

                                        strName = FunToReturnNameType(MsgDispMAPI, m_FileNamingIndex, 1);

                                        strName = (String.Concat(strName.Split(Path.GetInvalidFileNameChars()))).Trim();
                                        if (strName == "con" || strName == "")
                                            strName = "Empty";

                                        string strPathHTML = FunToReturnAcceptedPath(strMSGSaveDirectory + "\\" + strName + ".html");

                                        if (strPathHTML.Length > 260 && !strPathHTML.Contains(@"\\?\"))
                                            strPathHTML = @"\\?\" + strPathHTML;

                                        funToExportInHTML(MsgDispMAPI, "MSG", strPathHTML);
                                    }

                                    if (MainFormCustom.m_Choosed == "MHT")
                                    {
                                        if (m_BoolSaveAttachment)
                                        {
                                            FunToSaveAttachment(MsgDispMAPI, strMSGSaveDirectory, 1);
                                        }

                                        strName = FunToReturnNameType(MsgDispMAPI, m_FileNamingIndex, 1);

                                        strName = (String.Concat(strName.Split(Path.GetInvalidFileNameChars()))).Trim();
                                        if (strName == "con" || strName == "")
                                            strName = "Empty";

                                        string strPathMHT = FunToReturnAcceptedPath(strMSGSaveDirectory + "\\" + strName + ".mht");

                                        if (strPathMHT.Length > 260 && !strPathMHT.Contains(@"\\?\"))
                                            strPathMHT = @"\\?\" + strPathMHT;

                                        funToExportInMHT(MsgDispMAPI, "MSG", strPathMHT);
                                    }

                                    if (MainFormCustom.m_Choosed == "EML")
                                    {
                                        if (m_BoolSaveAttachment)
                                        {
                                            FunToSaveAttachment(MsgDispMAPI, strMSGSaveDirectory, 1);
                                        }

                                        strName = FunToReturnNameType(MsgDispMAPI, m_FileNamingIndex, 1);

                                        strName = (String.Concat(strName.Split(Path.GetInvalidFileNameChars()))).Trim();
                                        if (strName == "con" || strName == "")
                                            strName = "Empty";

                                        string strPathEML = strMSGSaveDirectory + "\\" + strName + ".eml";

                                        strPathEML = FunToReturnAcceptedPath(strPathEML);


                                        funToExportInEML(MsgDispMAPI, "MSG", strPathEML);
                                    }

                                    if (MainFormCustom.m_Choosed == "MSG")
                                    {
                                        if (m_BoolSaveAttachment)
                                        {
                                            FunToSaveAttachment(MsgDispMAPI, strMSGSaveDirectory, 1);
                                        }

                                        strName = FunToReturnNameType(MsgDispMAPI, m_FileNamingIndex, 1);

                                        strName = (String.Concat(strName.Split(Path.GetInvalidFileNameChars()))).Trim();
                                        if (strName == "con" || strName == "")
                                            strName = "Empty";

                                        string strPathMSG = FunToReturnAcceptedPath(strMSGSaveDirectory + "\\" + strName + ".msg");

                                        if (strPathMSG.Length > 260 && !strPathMSG.Contains(@"\\?\"))
                                            strPathMSG = @"\\?\" + strPathMSG;

                                        funToExportInMSG(MsgDispMAPI, "MSG", strPathMSG);
                                    }

                                    if (MainFormCustom.m_Choosed == "DOCX")
                                    {
                                        if (m_BoolSaveAttachment)
                                        {
                                            FunToSaveAttachment(MsgDispMAPI, strMSGSaveDirectory, 1);
                                        }

                                        strName = FunToReturnNameType(MsgDispMAPI, m_FileNamingIndex, 1);

                                        strName = (String.Concat(strName.Split(Path.GetInvalidFileNameChars()))).Trim();
                                        if (strName == "con" || strName == "")
                                            strName = "Empty";

                                        string strPathDOCX = FunToReturnAcceptedPath(strMSGSaveDirectory + "\\" + strName + ".docx");

                                        if (strPathDOCX.Length > 260 && !strPathDOCX.Contains(@"\\?\"))
                                            strPathDOCX = @"\\?\" + strPathDOCX;

                                        funToExportInDOCX(MsgDispMAPI, "MSG", strPathDOCX);
                                    }
                                    

                                    // MBOX writes no file per message. It appends each message to
                                    // a single .mbox file named after the save directory's last
                                    // segment, so "D:\Out\Inbox" gives "D:\Out\Inbox\Inbox.mbox".
                                    if (MainFormCustom.m_Choosed == "MBOX")
                                    {
                                        // Only message classes containing IPM.NOTE or IPM.IMAP,
                                        // compared after upper-casing, are written. That includes
                                        // "IPM.Note.SMIME". Any other class is skipped without a
                                        // log entry.
                                        if (MsgDispMAPI.MessageClass.ToUpper().Contains("IPM.NOTE") || MsgDispMAPI.MessageClass.ToUpper().Contains("IPM.IMAP"))
                                        {
                                            if (mboxWriter == null)
                                                mboxWriter = new MboxrdStorageWriter(FunToReturnAcceptedPath(strMSGSaveDirectory + "\\" + Path.GetFileNameWithoutExtension(strMSGSaveDirectory) + ".mbox"), false);

                                            // PreserveRtfContent keeps the RTF body when the MAPI
                                            // message is converted to a MailMessage for the mbox
                                            // writer.
                                            MailConversionOptions mcov = new MailConversionOptions();
                                            mcov.PreserveRtfContent = true;
                                            Aspose.Email.MailMessage eMsg = MsgDispMAPI.ToMailMessage(mcov);

                                            mboxWriter.WriteMessage(eMsg);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex_msgtoeml)
                            {
                                // A failure here concerns one message and does not stop the batch.
                                WriteLog(DateTime.Now.ToString() + "___" + ex_msgtoeml.Message + "\n" + ex_msgtoeml.StackTrace + "\n______________________________________\n\n\n");
                                if (m_BoolLogReport)
                                {
                                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex_msgtoeml.Message + "\n______________________________________\n");
                                }
                            }
                        }

                        // The writer is disposed at the end of every batch, so the next batch
                        // starts a new writer on the same path.
                        if (mboxWriter != null)
                            mboxWriter.Dispose();

                        i++;
                    }
                }
            }
            catch (Exception ex)
            {
                // Folder-level failures, such as reading contents or creating the directory, end
                // this folder's messages. Subfolders are still visited below, because that loop
                // sits outside the try.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (m_BoolLogReport)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                }
            }

            // Each child path is the adjusted strPath plus the child's DisplayName with colons
            // removed. When m_bool is set, this returns at once and the remaining siblings are
            // skipped.
            if (fI.HasSubFolders)
            {
                foreach (FolderInfo cFoldI in fI.GetSubFolders())
                {
                    if (m_bool)
                        return;
                    string strPathFolder = strPath + "\\" + cFoldI.DisplayName.Replace(":", "");
                    ExportRecursePST(cFoldI, strPathFolder);
                }
            }
        }

        #endregion


        #region Outlook Methods and Functions

        /// <summary>
        /// Exports Outlook folder id, an EntryID within store strStoreID, together with its
        /// subfolders. The path comes from the node itself, not its parent, because the Outlook
        /// worker does not append the folder name for the first folder.
        /// </summary>
        public void ExportRecursiveOutlook(TreeNode tr, string id, string strStoreID)
        {

            try
            {
                // Colons are removed and segments trimmed, as in the PST entry method.
                string[] strPathSp = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split(new char[] { '\\' });
                string strPath = "";
                foreach (string p in strPathSp)
                {

                    if (strPath.Equals(""))
                        strPath = p.Trim();
                    else
                        strPath = strPath + "\\" + p.Trim();
                }
                strPath = funToMakeDirAcceptable(strPath);

                ExportRecurseOutlook(id, strPath, strStoreID);

                // The shared session is logged off after the whole tree is done. Logoff runs only
                // if the namespace exists and is still logged on.
                if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn)
                {
                    MainFormCustom.m_NS.Logoff();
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
        /// Exports the items of one Outlook folder and then recurses into its subfolders. Every
        /// call logs on again and resolves the folder from scratch by store ID and entry ID, so no
        /// RDO object is kept from one call to the next.
        /// </summary>
        public void ExportRecurseOutlook(string id, string strfull, string strStoreID)
        {
            string[] strPathSp = strfull.Split(new char[] { '\\' });
            string strPath = "";
            RDOFolder rootFolder = null;

            try
            {
                // Any open session is closed first, so each folder, including each recursive call,
                // runs in a fresh logon to MainFormCustom.m_ChoosedProfile. Type.Missing fills the
                // optional Logon parameters.
                if (MainFormCustom.m_NS != null)
                {
                    if(MainFormCustom.m_NS.LoggedOn)
                        MainFormCustom.m_NS.Logoff();
                }

                
                MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                rootFolder = MainFormCustom.m_NS.GetStoreFromID(strStoreID).GetFolderFromID(id);

                // Returning here skips both the items and the subfolder loop, because the method
                // exits entirely.
                if (m_bool)
                    return;

                foreach (string p in strPathSp)
                {

                    if (strPath.Equals(""))
                        strPath = p.Trim();
                    else
                        strPath = strPath + "\\" + p.Trim();
                }

                // Label and tooltip show the path relative to m_MainPath, updated through
                // Control.Invoke.
                labelMigratingFolder.Invoke(new Action(() => { labelMigratingFolder.Text = strPath.Replace(MainFormCustom.m_MainPath + "\\", ""); }));

                labelMigratingFolder.Invoke(new Action(() =>
                {
                    toolTip1.SetToolTip(labelMigratingFolder, strPath.Replace(MainFormCustom.m_MainPath + "\\", ""));
                }));

                strPath = funToMakeDirAcceptable(strPath);

                progressBar1.Invoke(new Action(() => { progressBar1.Value = 0; }));

                iProcessing = 0;

                progressBar1.Invoke(new Action(() => { progressBar1.Maximum = 0; }));

                RDOItems m_Folder_Items = null;

                m_Folder_Items = rootFolder.Items;

                int iTotal = m_Folder_Items.Count;

                // A free or expired licence caps the count at 25 items. Otherwise the full folder
                // count is used.
                if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                {
                    if (iTotal > 25)
                        iTotal = 25;
                    else
                        iTotal = m_Folder_Items.Count;
                }

                progressBar1.Invoke(new Action(() => { progressBar1.Maximum = iTotal; }));

                // Same batching as the PST worker, but with 1-based indices because the RDOItems
                // indexer starts at 1. Example: iTotal 2500 gives batches [1,1001), [1001,2001)
                // and [2001,2501), which covers items 1 through 2500.
                int iRes = iTotal / 1000;
                int iRemain = iTotal % 1000;
                int i = 0;

                int iForNumOfIteration = 0;
                if (iRes == 0)
                {

                    iForNumOfIteration = 1;
                }
                else
                {
                    if (iRemain != 0)
                        iForNumOfIteration = iRes + 1;
                    else
                        iForNumOfIteration = iRes;

                }

                string strMSGSaveDirectory = "";
                
                // The directory is requested before the item check, so empty folders also reach
                // strToCreateDirectory.
                strMSGSaveDirectory = strToCreateDirectory(strPath, iTotal);

                // This tests the real item count. The loop bounds use iTotal, which may be capped
                // at 25.
                if (m_Folder_Items.Count > 0)
                {
                    while (iForNumOfIteration > i)
                    {
                        if (m_bool)
                            break;

                        int iForStartFrom = 0;
                        int iForUpto = 0;

                        if (iForNumOfIteration - 1 == i)
                        {
                            if (iRemain != 0)
                            {
                                // Every batch starts one past a multiple of 1000. iForUpto is
                                // exclusive, so a last batch with iRemain 500 after two full
                                // batches runs 2001 through 2500.
                                iForStartFrom = i * 1000 + 1;
                                iForUpto = iForStartFrom + iRemain;
                            }
                            else
                            {
                                iForStartFrom = i * 1000 + 1;
                                iForUpto = iForStartFrom + 1000;
                            }
                        }
                        else
                        {
                            iForStartFrom = i * 1000 + 1;
                            iForUpto = iForStartFrom + 1000;
                        }

                        for (int m_iMssg = iForStartFrom; m_iMssg < iForUpto; m_iMssg++)
                        {
                            if (m_bool)
                                break;

                            // m_iMssg runs up to iTotal, which equals the bar's Maximum, so the
                            // value stays in range.
                            progressBar1.Invoke(new Action(() => { progressBar1.Value = m_iMssg; }));
                            label1.Invoke(new Action(() => { label1.Text = "Exporting item No.- " + m_iMssg.ToString() + " of " + iTotal.ToString(); }));

                            // The index is boxed to object for the collection's indexer. This
                            // fetch sits outside the per-item try, so if it fails the outer catch
                            // ends this folder's items, while subfolders are still visited.
                            RDOMail tmp = m_Folder_Items[(object)m_iMssg];

                            try
                            {
                                // Each item is saved as a Unicode MSG to one fixed temp file and
                                // reloaded with Aspose.Email, so the same MapiMessage-based export
                                // routines as the PST path can be used. The temp file is
                                // overwritten for every item.
                                tmp.SaveAs(MainFormCustom.m_TempDirectory + "\\TempFile.msg", rdoSaveAsType.olMSGUnicode);
                                MsgLoadOptions mso = new MsgLoadOptions();
                                MapiMessage tmpMsg = MapiMessage.Load(MainFormCustom.m_TempDirectory + "\\TempFile.msg", mso);
                                string strName = "";

                                bool bool_toBeExport = true;

                                if (m_BoolFilterFrom || m_BoolFilterTo)
                                {
                                    // The date filter here reads the Redemption item, tagged
                                    // "rdo", not the reloaded MapiMessage.
                                    if (!funToFilterDate(tmp, "rdo"))
                                        bool_toBeExport = false;
                                }
                                else
                                    bool_toBeExport = true;

                                if (bool_toBeExport)
                                {

                                    // Only PDF, DOC, DOCX, HTML, MHT, EML and MSG are handled on
                                    // this path. Naming, cleaning and the long-path prefix follow
                                    // the same steps as the PST worker.
                                    if (MainFormCustom.m_Choosed == "PDF")
                                    {
                                        if (m_BoolSaveAttachment)
                                        {
                                            FunToSaveAttachment(tmpMsg, strMSGSaveDirectory, 1);
                                        }

                                        strName = FunToReturnNameType(tmpMsg, m_FileNamingIndex, 1);

                                        strName = (String.Concat(strName.Split(Path.GetInvalidFileNameChars()))).Trim();
                                        if (strName == "con" || strName == "")
                                            strName = "Empty";
                                        string strPathPDF = FunToReturnAcceptedPath(strMSGSaveDirectory + "\\" + strName + ".pdf");
                                        if (strPathPDF.Length > 260 && !strPathPDF.Contains(@"\\?\"))
                                            strPathPDF = @"\\?\" + strPathPDF;

                                        funToExportInPDF(tmpMsg, "MSG", strPathPDF);
                                    }

                                    if (MainFormCustom.m_Choosed == "DOC")
                                    {
                                        if (m_BoolSaveAttachment)
                                        {
                                            FunToSaveAttachment(tmpMsg, strMSGSaveDirectory, 1);
                                        }

                                        strName = FunToReturnNameType(tmpMsg, m_FileNamingIndex, 1);

                                        strName = (String.Concat(strName.Split(Path.GetInvalidFileNameChars()))).Trim();
                                        if (strName == "con" || strName == "")
                                            strName = "Empty";
                                        string strPathDOC = FunToReturnAcceptedPath(strMSGSaveDirectory + "\\" + strName + ".doc");
                                        if (strPathDOC.Length > 260 && !strPathDOC.Contains(@"\\?\"))
                                            strPathDOC = @"\\?\" + strPathDOC;

                                        // DOC and DOCX receive the Redemption item tagged
                                        // "Outlook". The other formats receive the reloaded
                                        // MapiMessage tagged "MSG".
                                        funToExportInDOC(tmp, "Outlook", strPathDOC);
                                    }

                                    if (MainFormCustom.m_Choosed == "DOCX")
                                    {
                                        if (m_BoolSaveAttachment)
                                        {
                                            FunToSaveAttachment(tmpMsg, strMSGSaveDirectory, 1);
                                        }

                                        strName = FunToReturnNameType(tmpMsg, m_FileNamingIndex, 1);

                                        strName = (String.Concat(strName.Split(Path.GetInvalidFileNameChars()))).Trim();
                                        if (strName == "con" || strName == "")
                                            strName = "Empty";
                                        string strPathDOCX = FunToReturnAcceptedPath(strMSGSaveDirectory + "\\" + strName + ".docx");
                                        if (strPathDOCX.Length > 260 && !strPathDOCX.Contains(@"\\?\"))
                                            strPathDOCX = @"\\?\" + strPathDOCX;

                                        funToExportInDOCX(tmp, "Outlook", strPathDOCX);
                                    }

                                    if (MainFormCustom.m_Choosed == "HTML")
                                    {
                                        if (m_BoolSaveAttachment)
                                        {
                                            FunToSaveAttachment(tmpMsg, strMSGSaveDirectory, 1);
                                        }

                                        strName = FunToReturnNameType(tmpMsg, m_FileNamingIndex, 1);

                                        strName = (String.Concat(strName.Split(Path.GetInvalidFileNameChars()))).Trim();
                                        if (strName == "con" || strName == "")
                                            strName = "Empty";
                                        string strPathHTML = FunToReturnAcceptedPath(strMSGSaveDirectory + "\\" + strName + ".html");
                                        if (strPathHTML.Length > 260 && !strPathHTML.Contains(@"\\?\"))
                                            strPathHTML = @"\\?\" + strPathHTML;

                                        funToExportInHTML(tmpMsg, "MSG", strPathHTML);
                                    }

                                    if (MainFormCustom.m_Choosed == "MHT")
                                    {
                                        if (m_BoolSaveAttachment)
                                        {
                                            FunToSaveAttachment(tmpMsg, strMSGSaveDirectory, 1);
                                        }

                                        strName = FunToReturnNameType(tmpMsg, m_FileNamingIndex, 1);

                                        strName = (String.Concat(strName.Split(Path.GetInvalidFileNameChars()))).Trim();
                                        if (strName == "con" || strName == "")
                                            strName = "Empty";
                                        string strPathMHT = FunToReturnAcceptedPath(strMSGSaveDirectory + "\\" + strName + ".mht");
                                        if (strPathMHT.Length > 260 && !strPathMHT.Contains(@"\\?\"))
                                            strPathMHT = @"\\?\" + strPathMHT;

                                        funToExportInMHT(tmpMsg, "MSG", strPathMHT);
                                    }

                                    if (MainFormCustom.m_Choosed == "EML")
                                    {
                                        if (m_BoolSaveAttachment)
                                        {
                                            FunToSaveAttachment(tmpMsg, strMSGSaveDirectory, 1);
                                        }

                                        strName = FunToReturnNameType(tmpMsg, m_FileNamingIndex, 1);

                                        strName = (String.Concat(strName.Split(Path.GetInvalidFileNameChars()))).Trim();
                                        if (strName == "con" || strName == "")
                                            strName = "Empty";

                                        string strPathEML = FunToReturnAcceptedPath(strMSGSaveDirectory + "\\" + strName + ".eml");
                                        if (strPathEML.Length > 260 && !strPathEML.Contains(@"\\?\"))
                                            strPathEML = @"\\?\" + strPathEML;

                                        funToExportInEML(tmpMsg, "MSG", strPathEML);
                                    }

                                    if (MainFormCustom.m_Choosed == "MSG")
                                    {
                                        if (m_BoolSaveAttachment)
                                        {
                                            FunToSaveAttachment(tmpMsg, strMSGSaveDirectory, 1);
                                        }

                                        strName = FunToReturnNameType(tmpMsg, m_FileNamingIndex, 1);

                                        strName = (String.Concat(strName.Split(Path.GetInvalidFileNameChars()))).Trim();
                                        if (strName == "con" || strName == "")
                                            strName = "Empty";
                                        string strPathMSG = FunToReturnAcceptedPath(strMSGSaveDirectory + "\\" + strName + ".msg");
                                        if (strPathMSG.Length > 260 && !strPathMSG.Contains(@"\\?\"))
                                            strPathMSG = @"\\?\" + strPathMSG;

                                        funToExportInMSG(tmpMsg, "MSG", strPathMSG);
                                    }
                                }
                            }
                            catch (Exception ex_for_saving)
                            {
                                // A failure while saving, reloading or exporting one item is
                                // logged, and the loop moves on to the next item.
                                WriteLog(DateTime.Now.ToString() + "___" + ex_for_saving.Message + "\n" + ex_for_saving.StackTrace + "\n______________________________________\n\n\n");
                                if (m_BoolLogReport)
                                {
                                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex_for_saving.Message + "\n______________________________________\n");
                                }
                            }
                        }

                        i++;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures outside the item loop, such as logon or folder lookup, land here. The
                // subfolder step below still runs if rootFolder was resolved.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (m_BoolLogReport)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                }
            }

            // Subfolders are handled outside the main try so that a failure while exporting items
            // does not skip them. They are skipped only when the folder itself could not be
            // resolved.
            if (rootFolder != null)
            {
                try
                {
                    if (rootFolder.Folders.Count > 0)
                    {
                        RDOFolders RDOFldrs = rootFolder.Folders;
                        // The Folders collection is also 1-based, so i runs from 1 through Count.
                        for (int i = 1; i <= RDOFldrs.Count; i++)
                        {
                            RDOFolder rf = RDOFldrs[(object)i];

                            if (m_bool)
                                break;

                            // The child's directory is the adjusted parent path plus its Name with
                            // colons removed.
                            string strfullFolder = strPath + "\\" + rf.Name.Replace(":", "");

                            // When a child's EntryID equals the current folder id, the session is
                            // reopened after a 5-second pause. The current folder and the child at
                            // the same index are then fetched again before recursing.
                            if (rf.EntryID == id)
                            {
                                if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn)
                                    MainFormCustom.m_NS.Logoff();
                                Thread.Sleep(5000);
                                MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                                rootFolder = MainFormCustom.m_NS.GetStoreFromID(strStoreID).GetFolderFromID(id);

                                RDOFldrs = rootFolder.Folders;
                                rf = RDOFldrs[(object)i];
                            }

                            // The recursive call logs off and on again itself, so each child is
                            // exported in its own session.
                            ExportRecurseOutlook(rf.EntryID, strfullFolder, strStoreID);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An error while listing or visiting subfolders ends this loop. It is logged,
                    // and the remaining siblings are not visited.
                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    if (m_BoolLogReport)
                    {
                        WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                    }
                }
            }
        }
        #endregion

        #region EMLOperations

        /// <summary>
        /// Builds the output directory from node tr's own path, then passes it and the node to
        /// ExportRecurseEMLFolder, which does the export work.
        /// </summary>
        public void ExportRecursiveEMLFolder(TreeNode tr, string path)
        {

            try
            {
                // The path is formed from m_MainPath plus the node path without colons, with each
                // segment trimmed and the result adjusted.
                string[] strPathSp = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split(new char[] { '\\' });
                string strPath = "";
                foreach (string p in strPathSp)
                {

                    if (strPath.Equals(""))
                        strPath = p.Trim();
                    else
                        strPath = strPath + "\\" + p.Trim();
                }

                strPath = funToMakeDirAcceptable(strPath);
                
                ExportRecurseEMLFolder(strPath, tr);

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
        /// Same path preparation as the EML entry method, handing the directory and node to
        /// ExportRecurseEMLXFolder instead.
        /// </summary>
        public void ExportRecursiveEMLXFolder(TreeNode tr, string path)
        {
            try
            {
                string[] strPathSp = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split(new char[] { '\\' });
                string strPath = "";
                foreach (string p in strPathSp)
                {

                    if (strPath.Equals(""))
                        strPath = p.Trim();
                    else
                        strPath = strPath + "\\" + p.Trim();
                }

                strPath = funToMakeDirAcceptable(strPath);
                
                ExportRecurseEMLXFolder(strPath, tr);
            }
            catch (Exception ex)
            {
                // Errors from path preparation or from the EMLX worker are logged the same way as
                // in the other entry methods.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (m_BoolLogReport)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                }
            }
        }

        #endregion

    }
}
