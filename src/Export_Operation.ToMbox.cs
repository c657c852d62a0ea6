/*
 * Exports mail folders from three kinds of source (PST-type files, OLM files and an Outlook
 * profile reached through Redemption) into one .mbox file per folder, laid out in a directory tree
 * that mirrors the folder tree. Each source has an entry method that takes the selected TreeNode,
 * opens the source and resolves the start folder, plus a recursive worker that writes one folder's
 * messages and then calls itself for each subfolder. The PST and OLM workers read from the shared
 * fields m_PS and m_OLM, so the entry methods must open those first and dispose them afterwards.
 * Every loop stops when m_bool is set. Progress and the current folder are shown through Invoke
 * calls on the form's controls.
 */
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Mbox;
using Aspose.Email.Storage.Olm;
using Aspose.Email.Storage.Pst;
using Redemption;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;


namespace BelsaNor
{
    /// <summary>
    /// Export_Operation class
    /// </summary>
    public partial class Export_Operation : System.Windows.Forms.Form
    {
        /// <summary>
        /// FunForPstToMboxRecurse
        /// </summary>
        /// <param name="fI">fI</param>
        /// <param name="strfull">strfull</param>
        public void FunForPstToMboxRecurse(FolderInfo fI, string strfull, bool recursive)
        {
            // Splits the incoming path on backslashes, trims each segment and joins the segments
            // again, so "C:\Out\ Inbox \Sub" becomes "C:\Out\Inbox\Sub". While strPath is still
            // empty, an empty segment leaves it empty, so a leading backslash is dropped.
            string[] arry = strfull.Split(new System.Char[] { '\\' });
            string strPath = "";

            try
            {
                foreach (string str in arry)
                {
                    if (strPath.Equals(""))
                    {
                        strPath = str.Trim();
                    }
                    else
                    {
                        strPath = strPath + "\\" + str.Trim();
                    }
                }

                // Invoke runs each update on the thread that owns the control, so this method can
                // run on a worker thread. The label and tooltip show the path relative to
                // m_MainPath, taken before funToMakeDirAcceptable changes it.
                labelMigratingFolder.Invoke(new Action(() => labelMigratingFolder.Text = strPath.Replace(MainFormCustom.m_MainPath + "\\","")));
                labelMigratingFolder.Invoke(new Action(() => toolTip1.SetToolTip(this.labelMigratingFolder, strPath.Replace(MainFormCustom.m_MainPath + "\\",""))));

                strPath = funToMakeDirAcceptable(strPath);
                
                // Resets the progress bar and the shared iProcessing counter for this folder;
                // Maximum stays 0 until the item count is known.
                progressBar1.Invoke(new Action(() => progressBar1.Value = 0));
                iProcessing = 0;
                
                progressBar1.Invoke(new Action(() => progressBar1.Maximum = 0));


                MessageInfoCollection MAIILITEMSCOLLECTION = null;
                
                // When m_bFreeVersion or m_bExpiredVersion is set, a folder with more than 10
                // items gives only its first 10 (GetContents(0, 10)), so a folder of 25 items
                // yields 10; a folder of 10 or fewer gives all of its items. An empty folder
                // leaves the collection null.
                if (fI.ContentCount > 0)
                {
                    if (fI.ContentCount > 10)
                    {
                        if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                        {
                            MAIILITEMSCOLLECTION = fI.GetContents(0, 10);
                        }
                        else
                        {
                            MAIILITEMSCOLLECTION = fI.GetContents();
                        }
                    }
                    else
                    {
                        MAIILITEMSCOLLECTION = fI.GetContents();
                    }
                }
                               
                int iTotal = 0;
                // A null or empty collection gives iTotal 0, which later skips the copy loop but
                // still creates the directory and the mbox file.
                if (MAIILITEMSCOLLECTION == null || MAIILITEMSCOLLECTION.Count == 0)
                {
                    iTotal = 0;
                }
                else
                {
                    iTotal = MAIILITEMSCOLLECTION.Count;
                }
				
                // strToCreateDirectory receives the adjusted folder path and the item count, and
                // returns the directory that receives the mbox file.
                string strFilePathDir = strToCreateDirectory(strPath, iTotal);
                // Splitting the display name on : / ? * < > | and concatenating the pieces removes
                // those characters, so "Re: a/b" gives the file "Re ab.mbox".
                string strDBPath = strFilePathDir + "\\" + string.Concat(fI.DisplayName.Split(':', '/', '?', '*', '<', '>', '|')) + ".mbox";
                MboxrdStorageWriter mbox = new MboxrdStorageWriter(strDBPath, false);

                progressBar1.Invoke(new Action(() => progressBar1.Maximum = iTotal));
				// Items are processed in batches of 1000. iChecked is the number of batches: for
				// 2500 items iMain is 2 and iRemainder is 500, so there are 3 batches. For 2000
				// items there are 2 batches. Any count below 1000 gives 1 batch.
				int intansTimes = 1000;
				int iRemainder = iTotal % intansTimes;
				int iMain = iTotal / intansTimes;
				int iOuterLoop = 0;
				int iChecked = 0;
				if (iMain == 0)
				{
					iChecked = 1;
				}
				else if (iRemainder != 0)
				{
					iChecked = iMain + 1;
				}
				else
				{
					iChecked = iMain;
				}
 
                // The iTotal guard matters because iChecked is 1 even when there are no items, and
                // indexing an empty collection would fail.
                if (iTotal > 0)
                {
                    for (iOuterLoop = 0; iChecked > iOuterLoop; iOuterLoop++)
                    {
                        if (m_bool)
                        {
                            break;
                        }
                        int iStarts = 0;
                        int iEnds = 0;
                        // Only the last batch can be short: with 2500 items the batches cover
                        // indexes 0–999, 1000–1999 and 2000–2499. When iRemainder is 0, the last
                        // batch is full.
                        if (iChecked - 1 == iOuterLoop)
                        {
								if (iRemainder != 0)
								{
									iStarts = (iOuterLoop * intansTimes);
									iEnds = iStarts + iRemainder;
								}
								else
								{
									iStarts = (iOuterLoop * intansTimes);
									iEnds = iStarts + intansTimes;
								}
							}
							else
							{
								iStarts = (iOuterLoop * intansTimes);
								iEnds = iStarts + intansTimes;
							}
							
						
                        
                        // The indexes are zero-based here. i ranges from iStarts up to, but not
                        // including, iEnds.
                        for (int i = iStarts; i < iEnds; i++)
                        {
                            // Checked on every item as well as on every batch, so setting m_bool
                            // stops the export after the current message.
                            if (m_bool)
                            {
                                break;
                            }

                            // The lambdas capture i. Invoke waits for the UI thread to finish the
                            // update, so the value shown is the current index and not one from a
                            // later iteration.
                            progressBar1.Invoke(new Action(() => progressBar1.Value = i));
                            label1.Invoke(new Action(() => label1.Text = "Exporting item No.- " + i.ToString() + " of " + iTotal.ToString()));
                            
                            MessageInfo mINFO = MAIILITEMSCOLLECTION[i];
                            // Extraction and conversion run outside the inner try. An exception
                            // here goes to the outer catch and ends the export of this folder's
                            // remaining messages. Subfolders are still visited afterwards.
                            MapiMessage Messg = m_PS.ExtractMessage(mINFO);
                            MailConversionOptions mailconversionoptions = new MailConversionOptions();
                            // The conversion options keep the original addresses, the embedded
                            // message format and RTF content when the MAPI message becomes a
                            // MailMessage.
                            mailconversionoptions.KeepOriginalEmailAddresses = true;
                            mailconversionoptions.PreserveEmbeddedMessageFormat = true;
                            mailconversionoptions.PreserveRtfContent = true;
                            Aspose.Email.MailMessage msgEntry = Messg.ToMailMessage(mailconversionoptions);
                            // A failure to write one message is logged and the loop moves on to
                            // the next item.
                            try
                            {
                                mbox.WriteMessage(msgEntry);
                            }
                            catch (Exception Ex)
                            {
                                WriteLog(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + Ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                if (m_BoolLogReport)
                                {
                                    WriteLogOuter(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + "______________________________________" + "\n");
                                }
                            }
                            
                        }
                    }
                }
                
                // Disposing the writer finishes the mbox file for this folder before any subfolder
                // is visited.
                mbox.Dispose();
            }
            catch (Exception Ex)
            {
                // WriteLog always gets the message and the stack trace. WriteLogOuter gets only
                // the message, and only when m_BoolLogReport is set.
                WriteLog(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + Ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                if (m_BoolLogReport)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + "______________________________________" + "\n");
                }
            }
            // The recursion sits outside the try, so subfolders are still exported when this
            // folder failed. They use whatever strPath held at the point of failure.
            if (recursive && fI.HasSubFolders)
            {
                foreach (FolderInfo FI in fI.GetSubFolders())
                {
                    if (m_bool)
                    {
                        break;
                    }
                    // Colons are removed from each child's display name before it becomes a path
                    // segment; other characters are left for the callee's own handling.
                    string strPathLocal = strPath + "\\" + FI.DisplayName.Replace(":", "");
                    FunForPstToMboxRecurse(FI, strPathLocal, recursive);
                }
            }
        }

        /// <summary>
        /// ExportRecursiveOutlookToMBOX
        /// </summary>
        /// <param name="tr">tr</param>
        /// <param name="id">id</param>
        /// <param name="strStoreID">strStoreID</param>
        /// <param name="recursive">recursive</param>
        public void ExportRecursiveOutlookToMBOX(TreeNode tr, string id, string strStoreID, bool recursive)
        {
            try
            {
                // Builds the output root from m_MainPath and the tree node's full path with colons
                // removed, then trims and rejoins its segments as the worker does.
                string strNodePath = MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "");
                string[] arry = strNodePath.Split(new System.Char[] { '\\' });
                string strPath = "";
                foreach (string str in arry)
                {
                    if (strPath.Equals(""))
                    {
                        strPath = str.Trim();
                    }
                    else
                    {
                        strPath = strPath + "\\" + str.Trim();
                    }
                }
                strPath = funToMakeDirAcceptable(strPath);
                // The whole recursive export runs before the session is logged off, so the
                // worker's own logons all finish inside this call.
                ExportRecurseOutlookToMBOX(id, strPath, strStoreID, recursive);
                if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn)
                {
                    MainFormCustom.m_NS.Logoff();
                }

            }
            catch (Exception Ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + Ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                if (m_BoolLogReport)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + "______________________________________" + "\n");
                }
            }
        }

        /// <summary>
        /// ExportRecurseOutlookToMBOX
        /// </summary>
        /// <param name="id">id</param>
        /// <param name="strfull">strfull</param>
        /// <param name="strStoreID">strStoreID</param>
        /// <param name="recursive">recursive</param>
        public void ExportRecurseOutlookToMBOX(string id, string strfull, string strStoreID, bool recursive)
        {
            string[] arry = strfull.Split(new System.Char[] { '\\' });
            string strPath = "";
            RDOFolder fldr = null;

            try
            {
                // Each call, including each recursive one, logs off any open session and logs on
                // again with m_ChoosedProfile. Folders are always fetched through a fresh session
                // by store and entry ID.
                if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn)
                {
                    MainFormCustom.m_NS.Logoff();
                }
                MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
                fldr = MainFormCustom.m_NS.GetStoreFromID(strStoreID).GetFolderFromID(id);
                // Returning here also skips the subfolder recursion below, because the return
                // leaves the method from inside the try.
                if (m_bool)
                {
                    return;
                }
                foreach (string str in arry)
                {
                    if (strPath.Equals(""))
                    {
                        strPath = str.Trim();
                    }
                    else
                    {
                        strPath = strPath + "\\" + str.Trim();
                    }
                }

                labelMigratingFolder.Invoke(new Action(() => labelMigratingFolder.Text = strPath.Replace(MainFormCustom.m_MainPath + "\\", "")));
                labelMigratingFolder.Invoke(new Action(() => toolTip1.SetToolTip(this.labelMigratingFolder, strPath.Replace(MainFormCustom.m_MainPath + "\\", ""))));

                strPath = funToMakeDirAcceptable(strPath);

                progressBar1.Invoke(new Action(() => progressBar1.Value = 0));
                iProcessing = 0;
                progressBar1.Invoke(new Action(() => progressBar1.Maximum = 0));


                RDOItems oItemColl = null;
                RDOMail Item;

                oItemColl = fldr.Items;
                int iTotal = oItemColl.Count;
                // In the free or expired version at most 25 items are exported; otherwise every
                // item in the folder is exported.
                if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                {
                    if (iTotal > 25)
                    {
                        iTotal = 25;
                    }
                    else
                    {
                        iTotal = oItemColl.Count;
                    }
                }

                progressBar1.Invoke(new Action(() => progressBar1.Maximum = iTotal));
				int intansTimes = 1000;
				int iRemainder = iTotal % intansTimes;
				int iMain = iTotal / intansTimes;
				int iOuterLoop = 0;
				int iChecked = 0;
				// The same batch arithmetic as in the PST worker, in batches of 1000.
				if (iMain == 0)
				{
					iChecked = 1;
				}
				else if (iRemainder != 0)
				{
					iChecked = iMain + 1;
				}
				else
				{
					iChecked = iMain;
				}
				string strFilePathDir = "";
                strFilePathDir = strToCreateDirectory(strPath, iTotal);
                // The check uses the real item count, not the capped iTotal, so an empty folder
                // gets a directory but no mbox file.
                if (oItemColl.Count > 0)
                {
                    // funToMakeDirAcceptable is applied to the whole file path, folder name
                    // included, after the directory has been created.
                    string strDBPath = strFilePathDir + "\\" + fldr.Name + ".mbox";
                    strDBPath = funToMakeDirAcceptable(strDBPath);
                    // Paths over 260 characters get the Windows extended-length prefix \\?\,
                    // unless they already contain it.
                    if (strDBPath.Length > 260 && !strDBPath.Contains("\\\\?\\"))
                    {
                        strDBPath = "\\\\?\\" + strDBPath;
                    }
                    MboxrdStorageWriter mbox = new MboxrdStorageWriter(strDBPath, false);
                    if (oItemColl.Count > 0)
                    {
                        for (iOuterLoop = 0; iChecked > iOuterLoop; iOuterLoop++)
                        {
                            if (m_bool)
                            {
                                break;
                            }
                            int iStarts = 0;
                            int iEnds = 0;
                            if (iChecked - 1 == iOuterLoop)
                            {
                                if (iRemainder != 0)
                                {
                                    // Redemption item collections are indexed from 1, so every
                                    // batch starts at its offset plus 1. With 25 items the single
                                    // batch covers 1 to 25. With 2000 items the batches cover
                                    // 1–1000 and 1001–2000. The last index equals iTotal, which is
                                    // also the progress bar's Maximum.
                                    iStarts = (iOuterLoop * intansTimes) + 1;
                                    iEnds = iStarts + iRemainder;
                                }
                                else
                                {
                                    iStarts = (iOuterLoop * intansTimes) + 1;
                                    iEnds = iStarts + intansTimes;
                                }
                            }
                            else
                            {
                                iStarts = (iOuterLoop * intansTimes) + 1;
                                iEnds = iStarts + intansTimes;
                            }
							
						
                            for (int i = iStarts; i < iEnds; i++)
                            {
                                if (m_bool)
                                {
                                    break;
                                }

                                progressBar1.Invoke(new Action(() => progressBar1.Value = i));
                                label1.Invoke(new Action(() => label1.Text = "Exporting item No.- " + i.ToString() + " of " + iTotal.ToString()));

                                Item = oItemColl[i];
                                try
                                {
                                    // Each item is saved as a Unicode MSG to the same temp file,
                                    // which is overwritten on every pass, and then loaded back as
                                    // a MailMessage for the writer.
                                    Item.SaveAs(MainFormCustom.m_TempDirectory + "\\TempFile.msg", rdoSaveAsType.olMSGUnicode);
                                    Aspose.Email.MsgLoadOptions loadOptions = new Aspose.Email.MsgLoadOptions();
                                    Aspose.Email.MailMessage msgEntry = Aspose.Email.MailMessage.Load(MainFormCustom.m_TempDirectory + "\\TempFile.msg", loadOptions);
                                    // When either date filter flag is set, a message is written
                                    // only if funToFilterDate accepts it. Otherwise every loaded
                                    // message is written.
                                    if (m_BoolFilterFrom || m_BoolFilterTo)
                                    {
                                        if (funToFilterDate(msgEntry, "mail"))
                                        {
                                            mbox.WriteMessage(msgEntry);
                                        }
                                    }
                                    else
                                    {
                                        mbox.WriteMessage(msgEntry);
                                    }
                                }
                                catch (Exception Ex)
                                {
                                    WriteLog(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + Ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                    if (m_BoolLogReport)
                                    {
                                        WriteLogOuter(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + "______________________________________" + "\n");
                                    }
                                }

                            }
                            
                        }
                    }
                    mbox.Dispose();
                }
            }
            catch (Exception Ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + Ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                if (m_BoolLogReport)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + "______________________________________" + "\n");
                }
            }

            // fldr stays null when logon or the folder lookup failed, and then no recursion
            // happens.
            if (recursive == true)
            {
                if (fldr != null)
                {
                    try
                    {
                        if (fldr.Folders.Count > 0)
                        {
                            RDOFolders fldrColl = fldr.Folders;
                            // The subfolder collection is also indexed from 1, up to and including
                            // Count.
                            for (int i = 1; i <= fldrColl.Count; i++)
                            {
                                var folder = fldrColl[i];
                                if (m_bool)
                                {
                                    break;
                                }
                                string strPathLocal = strPath + "\\" + folder.Name.Replace(":", "");
                                // When a child reports the same entry ID as the folder being
                                // processed, the session is logged off. It then waits five
                                // seconds, logs on again and re-fetches the parent and the child
                                // at the same index before recursing.
                                if (folder.EntryID == id)
                                {
                                    if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn)
                                    {
                                        MainFormCustom.m_NS.Logoff();
                                    }
                                    Thread.Sleep(5000);
                                    MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
                                    fldr = MainFormCustom.m_NS.GetStoreFromID(strStoreID).GetFolderFromID(id);
                                    fldrColl = fldr.Folders;
                                    folder = fldrColl[i];
                                }
                                // The recursive call logs on again itself, so fldrColl from this
                                // session is only used to read the child's EntryID and Name.
                                ExportRecurseOutlookToMBOX(folder.EntryID, strPathLocal, strStoreID, recursive);
                            }
                        }
                    }
                    catch (Exception Ex)
                    {
                        WriteLog(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + Ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                        if (m_BoolLogReport)
                        {
                            WriteLogOuter(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + "______________________________________" + "\n");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ExportRecursiveOlmToMBOX
        /// </summary>
        /// <param name="tr">tr</param>
        /// <param name="id">id</param>
        /// <param name="path">path</param>
        /// <param name="recursive">recursive</param>
        public void ExportRecursiveOlmToMBOX(TreeNode tr, string id, string path, bool recursive)
        {
            try
            {
                // Derives the output root from the tree node exactly as the Outlook entry method
                // does.
                string strNodePath = MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "");
                string[] arryNode = strNodePath.Split(new System.Char[] { '\\' });
                string strPath = "";
                foreach (string str in arryNode)
                {
                    if (strPath.Equals(""))
                    {
                        strPath = str.Trim();
                    }
                    else
                    {
                        strPath = strPath + "\\" + str.Trim();
                    }
                }
                strPath = funToMakeDirAcceptable(strPath);
                // The opened storage is kept in m_OLM because ExportRecurseOlmToMBOX extracts
                // messages through that field.
                m_OLM = OlmStorage.FromFile(path);
                // A node without a parent is the file itself, so each top-level folder is exported
                // under its own subdirectory.
                if (tr.Parent == null)
                {
                    foreach (OlmFolder FI in m_OLM.GetFolders())
                    {

                        if (m_bool)
                        {
                            break;
                        }
                        string strPathLocal = strPath + "\\" + FI.Name.Replace(":", "");
                        ExportRecurseOlmToMBOX(FI, strPathLocal, recursive);
                    }
                }
                else
                {
                    // id is read as backslash-separated folder names with one trailing character
                    // dropped. For example, "Inbox\Projects\" gives Inbox and then Projects. The
                    // first name is looked up with GetFolder and each later one with GetSubFolder
                    // of the previous folder.
                    string[] strAllIDs = id.Substring(0, id.Length - 1).Split(new System.Char[] { '\\' });
                    OlmFolder folder = null;
                    foreach (string strStoreID in strAllIDs)
                    {
                        if (folder == null)
                        {
                            folder = m_OLM.GetFolder(strStoreID, true);
                        }
                        else
                        {
                            folder = folder.GetSubFolder(strStoreID, true);
                        }
                    }
                    ExportRecurseOlmToMBOX(folder, strPath, recursive);
                }
                // Disposing and clearing m_OLM closes the file after the whole tree has been
                // exported.
                m_OLM.Dispose();
                m_OLM = null;

            }
            catch (Exception Ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + Ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                // On failure the storage is disposed, but m_OLM keeps the disposed reference.
                if (m_OLM != null)
                {
                    m_OLM.Dispose();
                }
                if (m_BoolLogReport)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + "______________________________________" + "\n");
                }
            }
        }

        /// <summary>
        /// ExportRecurseOlmToMBOX
        /// </summary>
        /// <param name="fI">fI</param>
        /// <param name="strfull">strfull</param>
        /// <param name="recursive">recursive</param>
        public void ExportRecurseOlmToMBOX(OlmFolder fI, string strfull, bool recursive)
        {
            string[] arry = strfull.Split(new System.Char[] { '\\' });
            string strPath = "";

            try
            {
                foreach (string str in arry)
                {
                    if (strPath.Equals(""))
                    {
                        strPath = str.Trim();
                    }
                    else
                    {
                        strPath = strPath + "\\" + str.Trim();
                    }
                }

                // Shows the folder path relative to m_MainPath before funToMakeDirAcceptable
                // changes it.
                labelMigratingFolder.Invoke(new Action(() => labelMigratingFolder.Text = strPath.Replace(MainFormCustom.m_MainPath + "\\", "")));
                labelMigratingFolder.Invoke(new Action(() => toolTip1.SetToolTip(this.labelMigratingFolder, strPath.Replace(MainFormCustom.m_MainPath + "\\", ""))));

                strPath = funToMakeDirAcceptable(strPath);


                progressBar1.Invoke(new Action(() => progressBar1.Value = 0));
                iProcessing = 0;
                progressBar1.Invoke(new Action(() => progressBar1.Maximum = 0));

                List<OlmMessageInfo> MAIILITEMSCOLLECTION = null;
                // The same free or expired limit as for PST: only the first 10 messages of a
                // folder with more than 10 are taken. The enumeration is copied into a list so it
                // can be indexed.
                if (fI.MessageCount > 0)
                {
                    if (fI.MessageCount > 10)
                    {
                        if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                        {
                            MAIILITEMSCOLLECTION = fI.EnumerateMessages(0, 10).ToList();
                        }
                        else
                        {
                            MAIILITEMSCOLLECTION = fI.EnumerateMessages().ToList();
                        }
                    }
                    else
                    {
                        MAIILITEMSCOLLECTION = fI.EnumerateMessages().ToList();
                    }
                }

                int iTotal = 0;
                if (MAIILITEMSCOLLECTION == null || MAIILITEMSCOLLECTION.Count == 0)
                {
                    iTotal = 0;
                }
                else
                {
                    iTotal = MAIILITEMSCOLLECTION.Count;
                }
                string strFilePathDir = "";
                strFilePathDir = strToCreateDirectory(strPath, iTotal);
                // The OLM folder name is used as the file name as it stands. Only a path over 260
                // characters gets the \\?\ prefix.
                string strDBPath = strFilePathDir + "\\" + fI.Name + ".mbox";
                if (strDBPath.Length > 260 && !strDBPath.Contains("\\\\?\\"))
                {
                    strDBPath = "\\\\?\\" + strDBPath;
                }
                MboxrdStorageWriter mbox = new MboxrdStorageWriter(strDBPath, false);

                progressBar1.Invoke(new Action(() => progressBar1.Maximum = iTotal));
				int intansTimes = 1000;
				int iRemainder = iTotal % intansTimes;
				int iMain = iTotal / intansTimes;
				int iOuterLoop = 0;
				int iChecked = 0;
				if (iMain == 0)
				{
					iChecked = 1;
				}
				else if (iRemainder != 0)
				{
					iChecked = iMain + 1;
				}
				else
				{
					iChecked = iMain;
				}
 
                // Guards against iTotal 0, since iChecked is still 1 then.
                if (iTotal > 0)
                {
                    for (iOuterLoop = 0; iChecked > iOuterLoop; iOuterLoop++)
                    {
                        if (m_bool)
                        {
                            break;
                        }
                        int iStarts = 0;
                        int iEnds = 0;
                        // Zero-based batches, as in the PST worker: 1500 messages give the batches
                        // 0–999 and 1000–1499.
                        if (iChecked - 1 == iOuterLoop)
                        {
							if (iRemainder != 0)
							{
								iStarts = (iOuterLoop * intansTimes);
								iEnds = iStarts + iRemainder;
							}
							else
							{
								iStarts = (iOuterLoop * intansTimes);
								iEnds = iStarts + intansTimes;
							}
							}
							else
							{
								iStarts = (iOuterLoop * intansTimes);
								iEnds = iStarts + intansTimes;
							}
                        for (int i = iStarts; i < iEnds; i++)
                        {
                            if (m_bool)
                            {
                                break;
                            }

                            progressBar1.Invoke(new Action(() => progressBar1.Value = i));
                            label1.Invoke(new Action(() => label1.Text = "Exporting item No.- " + i.ToString() + " of " + iTotal.ToString()));

                            OlmMessageInfo mINFO = MAIILITEMSCOLLECTION[i];
                            // Extraction goes through m_OLM, so the entry method must have opened
                            // it. A failure here or in the conversion reaches the outer catch and
                            // ends this folder.
                            MapiMessage Messg = m_OLM.ExtractMapiMessage(mINFO);
                            MailConversionOptions mailconversionoptions = new MailConversionOptions();
                            mailconversionoptions.KeepOriginalEmailAddresses = true;
                            mailconversionoptions.PreserveEmbeddedMessageFormat = true;
                            mailconversionoptions.PreserveRtfContent = true;
                            Aspose.Email.MailMessage msgEntry = Messg.ToMailMessage(mailconversionoptions);
                            // Only the write is guarded per message; a failed write is logged and
                            // the next message is processed.
                            try
                            {
                                mbox.WriteMessage(msgEntry);
                            }
                            catch (Exception Ex)
                            {
                                WriteLog(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + Ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                                if (m_BoolLogReport)
                                {
                                    WriteLogOuter(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + "______________________________________" + "\n");
                                }
                            }
                            
                        }
                    }
                }
                
                mbox.Dispose();
            }
            catch (Exception Ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + Ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                if (m_BoolLogReport)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + "______________________________________" + "\n");
                }
            }


            // Subfolders are visited after this folder's file is closed, or after its failure was
            // logged.
            if (recursive == true)
            {
                if (fI.SubFolders.Count > 0)
                {
                    foreach (OlmFolder FI in fI.SubFolders)
                    {
                        if (m_bool)
                        {
                            break;
                        }
                        string strPathLocal = strPath + "\\" + FI.Name.Replace(":", "");
                        ExportRecurseOlmToMBOX(FI, strPathLocal, recursive);
                    }
                }
            }
        }

        /// <summary>
        /// ExportRecursivePstToMBOX
        /// </summary>
        /// <param name="tr">tr</param>
        /// <param name="id">id</param>
        /// <param name="path">path</param>
        /// <param name="recursive">recursive</param>
        public void ExportRecursivePstToMBOX(TreeNode tr, string id, string path, bool recursive)
        {
            try
            {
                // The node's Tag must hold a FolderIdGetSet; any other tag makes the cast throw,
                // and the exception goes to the catch.
                FolderIdGetSet fdr = (FolderIdGetSet)tr.Tag;
                string strNodePath = MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "");
                string[] arryNode = strNodePath.Split(new System.Char[] { '\\' });
                string strPath = "";
                foreach (string str in arryNode)
                {
                    if (strPath.Equals(""))
                    {
                        strPath = str.Trim();
                    }
                    else
                    {
                        strPath = strPath + "\\" + str.Trim();
                    }
                }
                strPath = funToMakeDirAcceptable(strPath);
                // Any previously opened storage in m_PS is disposed before the file at path
                // replaces it, because FunForPstToMboxRecurse extracts through m_PS.
                if (m_PS != null)
                {
                    m_PS.Dispose();
                }
                m_PS = PersonalStorage.FromFile(path);
                if (tr.Parent == null)
                {
                    // For a root node with a .PST extension, compared case-insensitively through
                    // ToUpper, every subfolder of the root folder is exported.
                    string extension = Path.GetExtension(path).ToUpper();
                    if (extension == ".PST")
                    {
                        foreach (FolderInfo FI in m_PS.RootFolder.GetSubFolders())
                        {
                            if (m_bool)
                            {
                                break;
                            }
                            string strPathLocal = strPath + "\\" + FI.DisplayName.Replace(":", "");
                            FunForPstToMboxRecurse(FI, strPathLocal, recursive);
                        }
                    }
                    else
                    {
                        // Any other extension looks for a "Root - Mailbox" folder and takes
                        // IPM_SUBTREE beneath it.
                        FolderInfo RootFolder = m_PS.RootFolder.GetSubFolder("Root - Mailbox");
                        FolderInfo IPM_SUBTREE = null;
                        if (RootFolder == null)
                        {
                            // Without "Root - Mailbox", every top-level folder is searched for
                            // IPM_SUBTREE, stopping at the first one that has subfolders. The
                            // variable is overwritten on each pass, so if none has subfolders it
                            // holds the result from the last folder, which may be null.
                            foreach (FolderInfo FI in m_PS.RootFolder.GetSubFolders())
                            {
                                IPM_SUBTREE = FI?.GetSubFolder("IPM_SUBTREE");
                                if (IPM_SUBTREE != null && IPM_SUBTREE.HasSubFolders)
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            IPM_SUBTREE = RootFolder?.GetSubFolder("IPM_SUBTREE");
                        }

                        // When no IPM_SUBTREE is found, the user is told and nothing is exported.
                        if (IPM_SUBTREE == null)
                        {
                            TopMostMessageBox.Show(path + "\n" + "IPM_SUBTREE not found under 'Root - Mailbox'.", "VelveTra", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            foreach (FolderInfo FI in IPM_SUBTREE.GetSubFolders())
                            {
                                if (m_bool)
                                {
                                    break;
                                }
                                string strPathLocal = strPath + "\\" + FI.DisplayName.Replace(":", "");
                                FunForPstToMboxRecurse(FI, strPathLocal, recursive);
                            }
                        }
                    }
                }
                else
                {
                    FolderIdGetSet FIdGS = (FolderIdGetSet)tr.Tag;
                    FolderInfo FI = null;
                    // For a non-root node, the folder is found by the ID in the node's tag. If it
                    // is not found, nothing is exported and no message is shown.
                    if (m_PS.TryToGetFolderById(FIdGS.Id, out FI))
                    {
                        FunForPstToMboxRecurse(FI, strPath, recursive);
                    }
                }
                // m_PS is disposed and cleared only after the full recursive export has finished.
                m_PS.Dispose();
                m_PS = null;
            }
            catch (Exception Ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + Ex.StackTrace + "\n" + "______________________________________" + "\n\n\n");
                // On failure the storage is disposed, but m_PS keeps the disposed reference until
                // the next call disposes it again and replaces it.
                if (m_PS != null)
                {
                    m_PS.Dispose();
                }
                if (m_BoolLogReport)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + "______________________________________" + "\n");
                }
            }
        }
    }
}
