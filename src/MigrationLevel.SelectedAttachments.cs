/*
 * Extracts the attachments of the messages selected in MainFormCustom.m_DGV_Selected into the
 * folder MainFormCustom.m_MainPath, reporting progress on the form's label and progress bar.
 * ExtractAttachmentSelected branches on MainFormCustom.m_ViewType. Each branch opens its source
 * and reads every row's Tag as an entry ID, an OLM message info, a mail object or a file path.
 * Except for the Outlook branch, which delegates to funToSaveAttachmentOut, each attachment passes
 * through the extension filter held in ExtractAttachments before FunToSaveAttachmentUnique writes
 * it. The shared m_bool flag ends a loop early, and free or expired licences cap the number of
 * items processed. Licensed runs record the processed source ID or a byte total in the registry,
 * encrypted with AesOperation.
 */
using System;
using System.IO;
using Aspose.Cells;
using Aspose.Email;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Mapi;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Redemption;
using System.Reflection;
using Aspose.Email.Storage.Olm;
using BelsaNor;
using System.Security.Cryptography;
using Aspose.Words;

namespace BelsaNor
{
    public partial class MigrationLevel : Form
    {
        /// <summary>
        /// Runs the whole selected-item extraction in one call. Every control is updated through
        /// Invoke, so the method can run off the UI thread. Each item has its own try/catch and an
        /// outer catch covers the rest, so one bad message is logged and the next is processed, and
        /// nothing is thrown back to the caller.
        /// </summary>
        private void ExtractAttachmentSelected()
        {
            try
            {
                #region update on registry
                // Usage is recorded only for a licence that is neither free nor expired. Trial
                // runs write nothing here.
                if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                {
                    // These three view types are counted by source, identified by
                    // MainFormCustom.m_ViewRootID. Loose-file and MBOX-folder sources are counted
                    // by bytes further down instead.
                    if (MainFormCustom.m_ViewType.Equals("Outlook") || MainFormCustom.m_ViewType.Equals("OST/PST") || MainFormCustom.m_ViewType.Equals("MBOX File"))
                    {
                        // A source already in m_UsedFiles is not added or written again, so
                        // re-extracting from the same source leaves the stored list unchanged.
                        if (!CForLaunchUp.m_UsedFiles.Contains(MainFormCustom.m_ViewRootID))
                        {
                            // update data on permission
                            RegistryKey hklm = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                            // OpenSubKey returns null when the key is absent. The path under
                            // WOW6432Node, where Windows places the 32-bit registry view, is then
                            // tried.
                            if (hklm == null)
                            {
                                hklm = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                            }
                            // The same value is also kept under the current user's hive. Both keys
                            // are opened writable because the next steps set values on them.
                            RegistryKey hkcu1 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                            // The current ID is added before serialising, so the stored list
                            // includes this run's source.
                            CForLaunchUp.m_UsedFiles.Add(MainFormCustom.m_ViewRootID);
                            string sData = "";
                            // Each entry is encrypted on its own and the results are joined with
                            // "_". For list [A, B] the intermediate string is Encrypt(A) + "_" +
                            // Encrypt(B).
                            foreach (string sItem in CForLaunchUp.m_UsedFiles)
                            {
                                string sFile = sItem;
                                sFile = AesOperation.Encrypt(sFile, funToIV(), funToAESKEY());
                                if (sData == "")
                                {
                                    sData = sFile;
                                }
                                else
                                {
                                    sData = sData + "_" + sFile;
                                }
                            }
                            // The joined string is then encrypted as a whole, so the stored value
                            // wraps the individually encrypted entries. The IV and key both come
                            // from funToIV and funToAESKEY.
                            sData = AesOperation.Encrypt(sData, funToIV(), funToAESKEY());
                            // Writes the identical value to "v11" under both the machine and the
                            // user key.
                            hklm.SetValue("v11", sData);
                            hkcu1.SetValue("v11", sData);
                        }
                    }
                }
                #endregion
                // Invoke runs the assignment on the label's owning thread, as WinForms requires
                // for any control change made from another thread.
                labelMigratingFolder.Invoke(new Action(() => labelMigratingFolder.Text = "Extracting items from selected items."));
                labelMigratingFolder.Invoke(new Action(() => toolTip1.SetToolTip(labelMigratingFolder, "Extracting items from selected items.")));
                progressBar1.Invoke(new Action(() => progressBar1.Minimum = 0));
                progressBar1.Invoke(new Action(() => progressBar1.Value = 0));
                // Resets the shared processing counter at the start of the run.
                iProcessing = 0;
                // Each loop below sets the bar's value to its 1-based counter ifor. The largest
                // value reached is the selection count, so it stays within this maximum.
                progressBar1.Invoke(new Action(() => progressBar1.Maximum = MainFormCustom.m_DGV_Selected.Count));
                // Clears any abort left over from an earlier run. Each item loop checks m_bool and
                // breaks when it turns true.
                m_bool = false;
                DateTime dtStart = DateTime.Now;
                string strStart = dtStart.ToString("dd-MM-yyyy_hh-mm-ss");
                // All branches write attachments directly into this folder, and the folder is
                // created below if it is missing.
                string strPath = MainFormCustom.m_MainPath;
                if (!Directory.Exists(MainFormCustom.m_MainPath))
                {
                    Directory.CreateDirectory(MainFormCustom.m_MainPath);
                }
                // The Outlook branch reads messages through the Redemption session in
                // MainFormCustom.m_NS.
                if (MainFormCustom.m_ViewType == "Outlook")
                {
                    // ifor counts rows from 1. It drives the progress value, the label text and
                    // the trial cap.
                    int ifor = 1;
                    // An existing session is logged off first, so the next Logon opens the profile
                    // chosen for this run.
                    if (MainFormCustom.m_NS != null)
                    {
                        if (MainFormCustom.m_NS.LoggedOn)
                        {
                            MainFormCustom.m_NS.Logoff();
                        }
                    }
                    // Missing.Value fills the optional COM parameters so that their defaults
                    // apply.
                    MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                    // The store is looked up once by its ID and reused for every selected row.
                    Redemption.RDOStore objFolder = MainFormCustom.m_NS.GetStoreFromID(MainFormCustom.m_ViewStoreID);
                    foreach (DataGridViewRow dgvr in MainFormCustom.m_DGV_Selected)
                    {
                        // On a free or expired licence the loop stops once ifor passes 25, so at
                        // most the first 25 selected rows are processed.
                        if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                        {
                            if (ifor > 25)
                            {
                                break;
                            }
                        }
                        try
                        {
                            // m_bool lets the run stop between items. The item in progress always
                            // finishes first.
                            if (m_bool)
                            {
                                break;
                            }
                            // For example, with 40 rows selected the bar moves from 1 toward 40,
                            // one step per row.
                            progressBar1.Invoke(new Action(() => progressBar1.Value = ifor));
                            label1.Invoke(new Action(() => label1.Text = "Extracting item No.- " + ifor.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString()));
                            try
                            {
                                // In this branch each row's Tag is the message entry ID within the
                                // store.
                                Redemption.RDOMail eMail = objFolder.GetMessageFromID((string)dgvr.Tag);
                                // Saving and any filtering for Outlook messages are left entirely
                                // to funToSaveAttachmentOut. No extension check happens in this
                                // loop.
                                funToSaveAttachmentOut(strPath, eMail);
                            }
                            catch (Exception e)
                            {
                                // A failure while fetching or saving a single message is logged
                                // here and the loop moves on to the next row.
                                WriteLog(@"" + DateTime.Now + "___" + e.Message + @"
" + e.StackTrace + @"
______________________________________


");
                            }
                        }
                        catch (Exception ex)
                        {
                            WriteLog(@"" + DateTime.Now + "___" + ex.Message + @"
" + ex.StackTrace + @"
______________________________________


");
                        }
                        // The counter advances even after a failure, so the label keeps matching
                        // the row position.
                        ifor++;
                    }
                    // The session is closed after the loop, whether the loop ran to the end or
                    // stopped on abort or at the cap.
                    if (MainFormCustom.m_NS != null)
                    {
                        if (MainFormCustom.m_NS.LoggedOn)
                        {
                            MainFormCustom.m_NS.Logoff();
                        }
                    }
                }
                else if (MainFormCustom.m_ViewType == "OLM")
                {
                    int ifor = 1;
                    // The OLM storage is held in the field m_OLM during the loop and is disposed
                    // and cleared afterwards.
                    m_OLM = OlmStorage.FromFile(MainFormCustom.m_ViewFile);
                    foreach (DataGridViewRow dgvr in MainFormCustom.m_DGV_Selected)
                    {
                        // The OLM trial cap is lower than in the other branches: ifor above 10
                        // breaks, so at most 10 rows are processed.
                        if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                        {
                            if (ifor > 10)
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
                            progressBar1.Invoke(new Action(() => progressBar1.Value = ifor));
                            label1.Invoke(new Action(() => label1.Text = "Extracting item No.- " + ifor.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString()));
                            // Here the Tag holds an OlmMessageInfo, and the storage uses it to
                            // extract the full MAPI message.
                            MapiMessage objMailItem = m_OLM.ExtractMapiMessage((OlmMessageInfo)dgvr.Tag);
                            for (int iCount = 0; iCount < objMailItem.Attachments.Count; iCount++)
                            {
                                MapiAttachment att = objMailItem.Attachments[iCount];
                                // Attachments without a long file name are skipped entirely,
                                // whatever the filter settings.
                                if (!string.IsNullOrEmpty(att.LongFileName))
                                {
                                    // With m_BoolFilter off, the else branch below saves every
                                    // named attachment. With it on, m_BoolInclude selects include
                                    // or exclude mode.
                                    if (ExtractAttachments.m_BoolFilter)
                                    {
                                        if (ExtractAttachments.m_BoolInclude)
                                        {
                                            // Include mode starts from "no match" and saves only
                                            // when GetExtension of the name equals some entry in
                                            // m_ExtFilter, ignoring case under the current
                                            // culture.
                                            bool bool_Exists = false;
                                            foreach (string sItem in ExtractAttachments.m_ExtFilter)
                                            {
                                                // The comparison uses whatever string GetExtension
                                                // returns, so the filter entries must be in that
                                                // same form to match.
                                                if (GetExtension(att.LongFileName).Equals(sItem, StringComparison.CurrentCultureIgnoreCase))
                                                {
                                                    bool_Exists = true;
                                                }
                                            }
                                            if (bool_Exists)
                                            {
                                                try
                                                {
                                                    // Characters not allowed in file names become '_'.
                                                    // For example "a:b.txt" is saved as "a_b.txt".
                                                    var chars = Path.GetInvalidFileNameChars();
                                                    string strAttachFileName = att.LongFileName;
                                                    foreach (char chrItem in chars)
                                                    {
                                                        if (strAttachFileName.Contains(chrItem))
                                                        {
                                                            strAttachFileName = strAttachFileName.Replace(chrItem, '_');
                                                        }
                                                    }
                                                    // An attachment with no binary data, as an embedded
                                                    // message may have, is skipped rather than written.
                                                    if (att.BinaryData != null)
                                                    {
                                                        // The name is appended to strPath with a backslash.
                                                        // The label "OST/PST" is passed for every source in
                                                        // this method, not only for PST files.
                                                        FunToSaveAttachmentUnique(strPath + "\\" + strAttachFileName, "OST/PST", att);
                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    // A save failure affects only this attachment. The
                                                    // loop continues with the message's next attachment.
                                                    WriteLog(@"" + DateTime.Now + "___" + e.Message + @"
" + e.StackTrace + @"
______________________________________


");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Exclude mode starts from "keep" and drops the
                                            // attachment when its extension matches any filter
                                            // entry. For example, a ".exe" file is dropped when
                                            // the filter lists that extension.
                                            bool bool_Exists = true;
                                            foreach (string sItem in ExtractAttachments.m_ExtFilter)
                                            {
                                                if (GetExtension(att.LongFileName).Equals(sItem, StringComparison.CurrentCultureIgnoreCase))
                                                {
                                                    bool_Exists = false;
                                                }
                                            }
                                            if (bool_Exists)
                                            {
                                                try
                                                {
                                                    // The same name sanitising as in include mode,
                                                    // applied to an attachment that survived exclusion.
                                                    var chars = Path.GetInvalidFileNameChars();
                                                    string strAttachFileName = att.LongFileName;
                                                    foreach (char chrItem in chars)
                                                    {
                                                        if (strAttachFileName.Contains(chrItem))
                                                        {
                                                            strAttachFileName = strAttachFileName.Replace(chrItem, '_');
                                                        }
                                                    }
                                                    if (att.BinaryData != null)
                                                    {
                                                        FunToSaveAttachmentUnique(strPath + "\\" + strAttachFileName, "OST/PST", att);
                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    WriteLog(@"" + DateTime.Now + "___" + e.Message + @"
" + e.StackTrace + @"
______________________________________


");
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // With no filter active, every named attachment that has
                                        // data is saved.
                                        try
                                        {
                                            var chars = Path.GetInvalidFileNameChars();
                                            string strAttachFileName = att.LongFileName;
                                            foreach (char chrItem in chars)
                                            {
                                                if (strAttachFileName.Contains(chrItem))
                                                {
                                                    strAttachFileName = strAttachFileName.Replace(chrItem, '_');
                                                }
                                            }
                                            if (att.BinaryData != null)
                                            {
                                                FunToSaveAttachmentUnique(strPath + "\\" + strAttachFileName, "OST/PST", att);
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            WriteLog(@"" + DateTime.Now + "___" + e.Message + @"
" + e.StackTrace + @"
______________________________________


");
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors in extracting the message itself, such as an unreadable
                            // entry, are logged and the row is skipped.
                            WriteLog(@"" + DateTime.Now + "___" + ex.Message + @"
" + ex.StackTrace + @"
______________________________________


");
                        }
                        ifor++;
                    }
                    // The storage is released and the field cleared once the loop finishes,
                    // whether it ran to the end, stopped on abort or hit the cap.
                    m_OLM.Dispose();
                    m_OLM = null;
                }
                else
                {
                    if (MainFormCustom.m_ViewType == "MBOX File")
                    {
                        try
                        {
                            // The whole MBOX file is read up front. The messages actually
                            // processed come from each row's Tag, and this list only decides
                            // whether the loop runs.
                            var mailMessages = funToReadMBOX(MainFormCustom.m_ViewFile);
                            // An empty read means no row is processed, and the progress bar stays
                            // at zero until the final update.
                            if (mailMessages.Count > 0)
                            {
                                int ifor = 1;
                                foreach (DataGridViewRow dgvr in MainFormCustom.m_DGV_Selected)
                                {
                                    try
                                    {
                                        if (m_bool)
                                        {
                                            break;
                                        }
                                        // In this branch the abort check comes before the trial
                                        // cap, so an abort wins even when the cap would also stop
                                        // the loop. At most 25 rows are processed.
                                        if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                        {
                                            if (ifor > 25)
                                            {
                                                break;
                                            }
                                        }
                                        progressBar1.Invoke(new Action(() => progressBar1.Value = ifor));
                                        label1.Invoke(new Action(() => label1.Text = "Extracting item No.- " + ifor.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString()));

                                        // In this branch the Tag holds the mail object itself
                                        // rather than an ID.
                                        MailMessage objMWItem = (MailMessage)dgvr.Tag;
                                        // The mail is converted to a MAPI message so that its
                                        // attachments go through the same MapiAttachment handling
                                        // as the other sources.
                                        MapiMessage objMailItem = MapiMessage.FromMailMessage(objMWItem);
                                        for (int iCount = 0; iCount < objMailItem.Attachments.Count; iCount++)
                                        {
                                            MapiAttachment att = objMailItem.Attachments[iCount];
                                            // As in the OLM branch, only attachments with a long
                                            // file name are considered.
                                            if (!string.IsNullOrEmpty(att.LongFileName))
                                            {
                                                if (ExtractAttachments.m_BoolFilter)
                                                {
                                                    if (ExtractAttachments.m_BoolInclude)
                                                    {
                                                        // Include mode: the attachment is kept only if its
                                                        // extension matches one of the filter entries.
                                                        bool bool_Exists = false;
                                                        foreach (string sItem in ExtractAttachments.m_ExtFilter)
                                                        {
                                                            if (GetExtension(att.LongFileName).Equals(sItem, StringComparison.CurrentCultureIgnoreCase))
                                                            {
                                                                bool_Exists = true;
                                                            }
                                                        }
                                                        if (bool_Exists)
                                                        {
                                                            try
                                                            {
                                                                var chars = Path.GetInvalidFileNameChars();
                                                                string strAttachFileName = att.LongFileName;
                                                                foreach (char chrItem in chars)
                                                                {
                                                                    if (strAttachFileName.Contains(chrItem))
                                                                    {
                                                                        strAttachFileName = strAttachFileName.Replace(chrItem, '_');
                                                                    }
                                                                }
                                                                if (att.BinaryData != null)
                                                                {
                                                                    // In include mode a failed save here is dropped by
                                                                    // the empty catch below, without a log entry.
                                                                    FunToSaveAttachmentUnique(strPath + "\\" + strAttachFileName, "OST/PST", att);
                                                                }
                                                            }
                                                            catch (Exception)
                                                            {
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Exclude mode: any extension match clears the flag
                                                        // and the attachment is not saved.
                                                        bool bool_Exists = true;
                                                        foreach (string sItem in ExtractAttachments.m_ExtFilter)
                                                        {
                                                            if (GetExtension(att.LongFileName).Equals(sItem, StringComparison.CurrentCultureIgnoreCase))
                                                            {
                                                                bool_Exists = false;
                                                            }
                                                        }
                                                        if (bool_Exists)
                                                        {
                                                            try
                                                            {
                                                                var chars = Path.GetInvalidFileNameChars();
                                                                string strAttachFileName = att.LongFileName;
                                                                foreach (char chrItem in chars)
                                                                {
                                                                    if (strAttachFileName.Contains(chrItem))
                                                                    {
                                                                        strAttachFileName = strAttachFileName.Replace(chrItem, '_');
                                                                    }
                                                                }
                                                                // Attachments without binary data are skipped before
                                                                // the save is attempted.
                                                                if (att.BinaryData != null)
                                                                {
                                                                    FunToSaveAttachmentUnique(strPath + "\\" + strAttachFileName, "OST/PST", att);
                                                                }
                                                            }
                                                            catch (Exception e)
                                                            {
                                                                WriteLog(@"" + DateTime.Now + "___" + e.Message + @"
" + e.StackTrace + @"
______________________________________


");
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    try
                                                    {
                                                        var chars = Path.GetInvalidFileNameChars();
                                                        string strAttachFileName = att.LongFileName;
                                                        foreach (char chrItem in chars)
                                                        {
                                                            if (strAttachFileName.Contains(chrItem))
                                                            {
                                                                strAttachFileName = strAttachFileName.Replace(chrItem, '_');
                                                            }
                                                        }
                                                        if (att.BinaryData != null)
                                                        {
                                                            // Unfiltered save, the same sanitised path and label
                                                            // as the filtered cases.
                                                            FunToSaveAttachmentUnique(strPath + "\\" + strAttachFileName, "OST/PST", att);
                                                        }
                                                    }
                                                    catch (Exception e)
                                                    {
                                                        WriteLog(@"" + DateTime.Now + "___" + e.Message + @"
" + e.StackTrace + @"
______________________________________


");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failure on one MBOX row is logged and the loop
                                        // continues with the next row.
                                        WriteLog(@"" + DateTime.Now + "___" + ex.Message + @"
" + ex.StackTrace + @"
______________________________________


");
                                    }
                                    ifor++;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // This catch is also reached when reading the MBOX file fails, in
                            // which case no row is processed.
                            WriteLog(@"" + DateTime.Now + "___" + ex.Message + @"
" + ex.StackTrace + @"
______________________________________


");
                        }
                    }
                    else if (MainFormCustom.m_ViewType == "MBOX Folder" || MainFormCustom.m_ViewType == "MBOX Root Folder")
                    {
                        try
                        {
                            int ifor = 1;
                            // Sums the sizes of the files read on a licensed run, for the usage
                            // total written after the loop.
                            long iMailBoxFileSize = 0;
                            foreach (DataGridViewRow dgvr in MainFormCustom.m_DGV_Selected)
                            {
                                try
                                {
                                    if (m_bool)
                                    {
                                        break;
                                    }

                                    progressBar1.Invoke(new Action(() => progressBar1.Value = ifor));
                                    label1.Invoke(new Action(() => label1.Text = "Extracting item No.- " + ifor.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString()));

                                    // Each row's Tag here is the path of a single message file. It
                                    // is loaded with TNEF attachments preserved and converted to a
                                    // MAPI message.
                                    EmlLoadOptions emlLoadOption = new EmlLoadOptions();
                                    emlLoadOption.PreserveTnefAttachments = true;
                                    MapiMessage objMailItem = MapiMessage.FromMailMessage(MailMessage.Load((string)dgvr.Tag, emlLoadOption));

                                    // The cap is checked after the message has loaded. ifor up to
                                    // 25 continues, and 26 breaks, so at most 25 rows are
                                    // processed.
                                    if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                    {
                                        if (ifor <= 25)
                                        {
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // Only licensed runs measure sizes. For example, files of
                                        // 300 and 200 bytes add 500 to the total.
                                        System.IO.FileInfo fileInfo = new System.IO.FileInfo((string)dgvr.Tag);
                                        iMailBoxFileSize = iMailBoxFileSize + (int)fileInfo.Length;
                                    }
                                    #region Extract TNEF attachments
                                    // Reads the converted message's attachments. The same filter
                                    // and save rules as the other branches apply below.
                                    MapiAttachmentCollection Attachmentcollection = objMailItem.Attachments;
                                    if (Attachmentcollection.Count > 0)
                                    {
                                        // Loop through the collection
                                        foreach (MapiAttachment attach in Attachmentcollection)
                                        {
                                            // Unnamed attachments are passed over.
                                            if (!string.IsNullOrEmpty(attach.LongFileName))
                                            {
                                                if (ExtractAttachments.m_BoolFilter)
                                                {
                                                    if (ExtractAttachments.m_BoolInclude)
                                                    {
                                                        // Include mode over the filter list.
                                                        bool bool_Exists = false;
                                                        foreach (string sItem in ExtractAttachments.m_ExtFilter)
                                                        {
                                                            if (GetExtension(attach.LongFileName).Equals(sItem, StringComparison.CurrentCultureIgnoreCase))
                                                            {
                                                                bool_Exists = true;
                                                            }
                                                        }
                                                        if (bool_Exists)
                                                        {
                                                            try
                                                            {
                                                                var chars = Path.GetInvalidFileNameChars();
                                                                string strAttachFileName = attach.LongFileName;
                                                                foreach (char chrItem in chars)
                                                                {
                                                                    if (strAttachFileName.Contains(chrItem))
                                                                    {
                                                                        strAttachFileName = strAttachFileName.Replace(chrItem, '_');
                                                                    }
                                                                }
                                                                if (attach.BinaryData != null)
                                                                {
                                                                    // In include mode a failed save here falls into the
                                                                    // empty catch below and leaves no log entry.
                                                                    FunToSaveAttachmentUnique(strPath + "\\" + strAttachFileName, "OST/PST", attach);
                                                                }
                                                            }
                                                            catch (Exception)
                                                            {
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Exclude mode keeps every attachment whose
                                                        // extension does not match any filter entry.
                                                        bool bool_Exists = true;
                                                        foreach (string sItem in ExtractAttachments.m_ExtFilter)
                                                        {
                                                            if (GetExtension(attach.LongFileName).Equals(sItem, StringComparison.CurrentCultureIgnoreCase))
                                                            {
                                                                bool_Exists = false;
                                                            }
                                                        }
                                                        if (bool_Exists)
                                                        {
                                                            try
                                                            {
                                                                var chars = Path.GetInvalidFileNameChars();
                                                                string strAttachFileName = attach.LongFileName;
                                                                foreach (char chrItem in chars)
                                                                {
                                                                    if (strAttachFileName.Contains(chrItem))
                                                                    {
                                                                        strAttachFileName = strAttachFileName.Replace(chrItem, '_');
                                                                    }
                                                                }
                                                                if (attach.BinaryData != null)
                                                                {
                                                                    FunToSaveAttachmentUnique(strPath + "\\" + strAttachFileName, "OST/PST", attach);
                                                                }
                                                            }
                                                            catch (Exception e)
                                                            {
                                                                WriteLog(@"" + DateTime.Now + "___" + e.Message + @"
" + e.StackTrace + @"
______________________________________


");
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // No filter: every named attachment with data is
                                                    // saved.
                                                    try
                                                    {
                                                        var chars = Path.GetInvalidFileNameChars();
                                                        string strAttachFileName = attach.LongFileName;
                                                        foreach (char chrItem in chars)
                                                        {
                                                            if (strAttachFileName.Contains(chrItem))
                                                            {
                                                                strAttachFileName = strAttachFileName.Replace(chrItem, '_');
                                                            }
                                                        }
                                                        if (attach.BinaryData != null)
                                                        {
                                                            FunToSaveAttachmentUnique(strPath + "\\" + strAttachFileName, "OST/PST", attach);
                                                        }
                                                    }
                                                    catch (Exception e)
                                                    {
                                                        WriteLog(@"" + DateTime.Now + "___" + e.Message + @"
" + e.StackTrace + @"
______________________________________


");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    #endregion
                                }
                                catch (Exception ex)
                                {
                                    // A failure on one file is logged and the loop moves on to the
                                    // next row.
                                    WriteLog(@"" + DateTime.Now + "___" + ex.Message + @"
" + ex.StackTrace + @"
______________________________________


");
                                }
                                ifor++;
                            }
                            // The byte total is committed to the registry only on a licensed run.
                            if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                            {
                                // This check always passes inside this branch, because the branch
                                // was entered for exactly these two view types.
                                if (MainFormCustom.m_ViewType == "MBOX Folder" || MainFormCustom.m_ViewType == "MBOX Root Folder")
                                {
                                    // A total of zero, for example when no file could be measured,
                                    // writes nothing.
                                    if (iMailBoxFileSize > 0)
                                    {
                                        // update data on permission
                                        RegistryKey hklm = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                        if (hklm == null)
                                        {
                                            hklm = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                        }
                                        RegistryKey hkcu1 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);

                                        // Adds this run's bytes to the running total and stores it
                                        // encrypted as "v12" in both keys. For example, a stored
                                        // 1000 plus this run's 500 is written as 1500.
                                        CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + iMailBoxFileSize;
                                        string sUsedSize = CForLaunchUp.m_UsedSize.ToString();
                                        sUsedSize = AesOperation.Encrypt(sUsedSize, funToIV(), funToAESKEY());
                                        hklm.SetValue("v12", sUsedSize);
                                        hkcu1.SetValue("v12", sUsedSize);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            WriteLog(@"" + DateTime.Now + "___" + ex.Message + @"
" + ex.StackTrace + @"
______________________________________


");
                            // Only this failure path clears m_PS inside the branch. It is cleared
                            // again for every path after the branches.
                            m_PS = null;
                        }
                    }
                    else if (MainFormCustom.m_ViewType == "EML Folder" || MainFormCustom.m_ViewType == "EML File")
                    {
                        // Running byte total for loose EML sources, written to the registry after
                        // the loop on a licensed run.
                        long iMailBoxFileSize = 0;
                        int ifor = 1;
                        foreach (DataGridViewRow dgvr in MainFormCustom.m_DGV_Selected)
                        {
                            try
                            {
                                // This branch caps with "ifor < 25", so the break comes at ifor 25
                                // and at most 24 rows are processed, one fewer than in the MBOX
                                // branches.
                                if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                {
                                    if (ifor < 25)
                                    {
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    // The size is added before the abort check, so a row reached
                                    // just after an abort still counts toward the total although
                                    // it is not extracted.
                                    System.IO.FileInfo fileInfo = new System.IO.FileInfo((string)dgvr.Tag);
                                    iMailBoxFileSize = iMailBoxFileSize + (int)fileInfo.Length;
                                }
                                // The abort check comes after the cap and size steps in this
                                // branch.
                                if (m_bool)
                                {
                                    break;
                                }
                                progressBar1.Invoke(new Action(() => progressBar1.Value = ifor));
                                label1.Invoke(new Action(() => label1.Text = "Extracting item No.- " + ifor.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString()));
                                // Each row's Tag is the file path. The MAPI message is loaded
                                // directly with TNEF attachments preserved, with no conversion
                                // step.
                                EmlLoadOptions emlLoadOption = new EmlLoadOptions();
                                emlLoadOption.PreserveTnefAttachments = true;
                                MapiMessage objMailItem = MapiMessage.Load((string)dgvr.Tag, emlLoadOption);
                                #region Extract TNEF attachments
                                MapiAttachmentCollection Attachmentcollection = objMailItem.Attachments;
                                if (Attachmentcollection.Count > 0)
                                {
                                    // Loop through the collection
                                    foreach (MapiAttachment attach in Attachmentcollection)
                                    {
                                        if (!string.IsNullOrEmpty(attach.LongFileName))
                                        {
                                            if (ExtractAttachments.m_BoolFilter)
                                            {
                                                if (ExtractAttachments.m_BoolInclude)
                                                {
                                                    // Include mode: the attachment is saved only when
                                                    // its extension matches a filter entry.
                                                    bool bool_Exists = false;
                                                    foreach (string sItem in ExtractAttachments.m_ExtFilter)
                                                    {
                                                        if (GetExtension(attach.LongFileName).Equals(sItem, StringComparison.CurrentCultureIgnoreCase))
                                                        {
                                                            bool_Exists = true;
                                                        }
                                                    }
                                                    if (bool_Exists)
                                                    {
                                                        try
                                                        {
                                                            var chars = Path.GetInvalidFileNameChars();
                                                            string strAttachFileName = attach.LongFileName;
                                                            foreach (char chrItem in chars)
                                                            {
                                                                if (strAttachFileName.Contains(chrItem))
                                                                {
                                                                    strAttachFileName = strAttachFileName.Replace(chrItem, '_');
                                                                }
                                                            }
                                                            if (attach.BinaryData != null)
                                                            {
                                                                // In include mode a failed save is dropped silently
                                                                // by the empty catch that follows.
                                                                FunToSaveAttachmentUnique(strPath + "\\" + strAttachFileName, "OST/PST", attach);
                                                            }
                                                        }
                                                        catch (Exception)
                                                        {
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Exclude mode: an extension match blocks the save.
                                                    bool bool_Exists = true;
                                                    foreach (string sItem in ExtractAttachments.m_ExtFilter)
                                                    {
                                                        if (GetExtension(attach.LongFileName).Equals(sItem, StringComparison.CurrentCultureIgnoreCase))
                                                        {
                                                            bool_Exists = false;
                                                        }
                                                    }
                                                    if (bool_Exists)
                                                    {
                                                        try
                                                        {
                                                            var chars = Path.GetInvalidFileNameChars();
                                                            string strAttachFileName = attach.LongFileName;
                                                            foreach (char chrItem in chars)
                                                            {
                                                                if (strAttachFileName.Contains(chrItem))
                                                                {
                                                                    strAttachFileName = strAttachFileName.Replace(chrItem, '_');
                                                                }
                                                            }
                                                            if (attach.BinaryData != null)
                                                            {
                                                                FunToSaveAttachmentUnique(strPath + "\\" + strAttachFileName, "OST/PST", attach);
                                                            }
                                                        }
                                                        catch (Exception e)
                                                        {
                                                            WriteLog(@"" + DateTime.Now + "___" + e.Message + @"
" + e.StackTrace + @"
______________________________________


");
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    var chars = Path.GetInvalidFileNameChars();
                                                    string strAttachFileName = attach.LongFileName;
                                                    foreach (char chrItem in chars)
                                                    {
                                                        if (strAttachFileName.Contains(chrItem))
                                                        {
                                                            strAttachFileName = strAttachFileName.Replace(chrItem, '_');
                                                        }
                                                    }
                                                    if (attach.BinaryData != null)
                                                    {
                                                        // Unfiltered save of each named attachment that has
                                                        // data.
                                                        FunToSaveAttachmentUnique(strPath + "\\" + strAttachFileName, "OST/PST", attach);
                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    WriteLog(@"" + DateTime.Now + "___" + e.Message + @"
" + e.StackTrace + @"
______________________________________


");
                                                }
                                            }
                                        }
                                    }
                                }
                                #endregion
                            }
                            catch (Exception ex)
                            {
                                // Per-file failures are logged and the loop moves on to the next
                                // row.
                                WriteLog(@"" + DateTime.Now + "___" + ex.Message + @"
" + ex.StackTrace + @"
______________________________________


");
                            }
                            // ifor advances for failed rows as well, so the next cap check counts
                            // them too.
                            ifor++;
                        }
                        if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                        {
                            // The list names six view types, but only the EML ones can reach this
                            // point from this branch.
                            if (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File"))
                            {
                                if (iMailBoxFileSize > 0)
                                {
                                    // update data on permission
                                    RegistryKey hklm = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                    if (hklm == null)
                                    {
                                        hklm = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                    }
                                    RegistryKey hkcu1 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);

                                    // The new running total replaces the stored "v12" value,
                                    // encrypted with the same IV and key as the file list.
                                    CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + iMailBoxFileSize;
                                    string sUsedSize = CForLaunchUp.m_UsedSize.ToString();
                                    sUsedSize = AesOperation.Encrypt(sUsedSize, funToIV(), funToAESKEY());
                                    hklm.SetValue("v12", sUsedSize);
                                    hkcu1.SetValue("v12", sUsedSize);
                                }
                            }
                        }
                    }
                    else if (MainFormCustom.m_ViewType == "EMLX Folder" || MainFormCustom.m_ViewType == "EMLX File")
                    {
                        // Running byte total for EMLX sources.
                        long iMailBoxFileSize = 0;
                        int ifor = 1;
                        foreach (DataGridViewRow dgvr in MainFormCustom.m_DGV_Selected)
                        {
                            try
                            {
                                // Here the abort check runs first, so a row reached after an abort
                                // is not added to the byte total, unlike in the EML branch.
                                if (m_bool)
                                {
                                    break;
                                }
                                // Same cap as the EML branch: ifor 25 breaks, so at most 24 rows
                                // are processed.
                                if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                {
                                    if (ifor < 25)
                                    {
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    // The file size is taken before the message is loaded, so a
                                    // file that then fails to load still adds to the total.
                                    System.IO.FileInfo fileInfo = new System.IO.FileInfo((string)dgvr.Tag);
                                    iMailBoxFileSize = iMailBoxFileSize + (int)fileInfo.Length;
                                }

                                progressBar1.Invoke(new Action(() => progressBar1.Value = ifor));
                                label1.Invoke(new Action(() => label1.Text = "Extracting item No.- " + ifor.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString()));
                                // EMLX files are loaded with embedded messages kept in their
                                // original format.
                                EmlxLoadOptions mlLoadOptions = new EmlxLoadOptions();
                                mlLoadOptions.PreserveEmbeddedMessageFormat = true;
                                MapiMessage objMailItem = MapiMessage.Load((string)dgvr.Tag, mlLoadOptions);
                                #region Extract TNEF attachments
                                MapiAttachmentCollection Attachmentcollection = objMailItem.Attachments;
                                if (Attachmentcollection.Count > 0)
                                {
                                    // Loop through the collection
                                    foreach (MapiAttachment attach in Attachmentcollection)
                                    {
                                        if (!string.IsNullOrEmpty(attach.LongFileName))
                                        {
                                            if (ExtractAttachments.m_BoolFilter)
                                            {
                                                if (ExtractAttachments.m_BoolInclude)
                                                {
                                                    // Include mode for EMLX attachments.
                                                    bool bool_Exists = false;
                                                    foreach (string sItem in ExtractAttachments.m_ExtFilter)
                                                    {
                                                        if (GetExtension(attach.LongFileName).Equals(sItem, StringComparison.CurrentCultureIgnoreCase))
                                                        {
                                                            bool_Exists = true;
                                                        }
                                                    }
                                                    if (bool_Exists)
                                                    {
                                                        try
                                                        {
                                                            var chars = Path.GetInvalidFileNameChars();
                                                            string strAttachFileName = attach.LongFileName;
                                                            foreach (char chrItem in chars)
                                                            {
                                                                if (strAttachFileName.Contains(chrItem))
                                                                {
                                                                    strAttachFileName = strAttachFileName.Replace(chrItem, '_');
                                                                }
                                                            }
                                                            if (attach.BinaryData != null)
                                                            {
                                                                // In include mode save errors are dropped by the
                                                                // empty catch without logging.
                                                                FunToSaveAttachmentUnique(strPath + "\\" + strAttachFileName, "OST/PST", attach);
                                                            }
                                                        }
                                                        catch (Exception)
                                                        {
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Exclude mode for EMLX attachments.
                                                    bool bool_Exists = true;
                                                    foreach (string sItem in ExtractAttachments.m_ExtFilter)
                                                    {
                                                        if (GetExtension(attach.LongFileName).Equals(sItem, StringComparison.CurrentCultureIgnoreCase))
                                                        {
                                                            bool_Exists = false;
                                                        }
                                                    }
                                                    if (bool_Exists)
                                                    {
                                                        try
                                                        {
                                                            var chars = Path.GetInvalidFileNameChars();
                                                            string strAttachFileName = attach.LongFileName;
                                                            foreach (char chrItem in chars)
                                                            {
                                                                if (strAttachFileName.Contains(chrItem))
                                                                {
                                                                    strAttachFileName = strAttachFileName.Replace(chrItem, '_');
                                                                }
                                                            }
                                                            if (attach.BinaryData != null)
                                                            {
                                                                FunToSaveAttachmentUnique(strPath + "\\" + strAttachFileName, "OST/PST", attach);
                                                            }
                                                        }
                                                        catch (Exception e)
                                                        {
                                                            WriteLog(@"" + DateTime.Now + "___" + e.Message + @"
" + e.StackTrace + @"
______________________________________


");
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    var chars = Path.GetInvalidFileNameChars();
                                                    string strAttachFileName = attach.LongFileName;
                                                    foreach (char chrItem in chars)
                                                    {
                                                        if (strAttachFileName.Contains(chrItem))
                                                        {
                                                            strAttachFileName = strAttachFileName.Replace(chrItem, '_');
                                                        }
                                                    }
                                                    if (attach.BinaryData != null)
                                                    {
                                                        // Unfiltered EMLX save.
                                                        FunToSaveAttachmentUnique(strPath + "\\" + strAttachFileName, "OST/PST", attach);
                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    WriteLog(@"" + DateTime.Now + "___" + e.Message + @"
" + e.StackTrace + @"
______________________________________


");
                                                }
                                            }
                                        }
                                    }
                                }
                                #endregion
                            }
                            catch (Exception ex)
                            {
                                // An EMLX file that fails is logged and skipped.
                                WriteLog(@"" + DateTime.Now + "___" + ex.Message + @"
" + ex.StackTrace + @"
______________________________________


");
                            }
                            ifor++;
                        }
                        // The EMLX byte total is committed on a licensed run only.
                        if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                        {
                            if (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File"))
                            {
                                if (iMailBoxFileSize > 0)
                                {
                                    // update data on permission
                                    RegistryKey hklm = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                    if (hklm == null)
                                    {
                                        hklm = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                    }
                                    RegistryKey hkcu1 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);

                                    // The total accumulates across runs through
                                    // CForLaunchUp.m_UsedSize before it is stored.
                                    CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + iMailBoxFileSize;
                                    string sUsedSize = CForLaunchUp.m_UsedSize.ToString();
                                    sUsedSize = AesOperation.Encrypt(sUsedSize, funToIV(), funToAESKEY());
                                    hklm.SetValue("v12", sUsedSize);
                                    hkcu1.SetValue("v12", sUsedSize);
                                }
                            }
                        }
                    }
                    else if (MainFormCustom.m_ViewType == "MSG File" || MainFormCustom.m_ViewType == "MSG Folder")
                    {
                        // Running byte total for MSG sources.
                        long iMailBoxFileSize = 0;
                        int ifor = 1;
                        foreach (DataGridViewRow dgvr in MainFormCustom.m_DGV_Selected)
                        {
                            try
                            {
                                // Abort is checked before the cap and the size, as in the EMLX
                                // branch.
                                if (m_bool)
                                {
                                    break;
                                }
                                // Cap of 24 rows on a free or expired licence, from the same "<
                                // 25" test.
                                if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                {
                                    if (ifor < 25)
                                    {
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    System.IO.FileInfo fileInfo = new System.IO.FileInfo((string)dgvr.Tag);
                                    iMailBoxFileSize = iMailBoxFileSize + (int)fileInfo.Length;
                                }

                                progressBar1.Invoke(new Action(() => progressBar1.Value = ifor));
                                label1.Invoke(new Action(() => label1.Text = "Extracting item No.- " + ifor.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString()));
                                // MSG files are loaded with default MsgLoadOptions.
                                MsgLoadOptions mlLoadOptions = new MsgLoadOptions();
                                MapiMessage objMailItem = MapiMessage.Load((string)dgvr.Tag, mlLoadOptions);
                                #region Extract TNEF attachments
                                MapiAttachmentCollection Attachmentcollection = objMailItem.Attachments;
                                if (Attachmentcollection.Count > 0)
                                {
                                    // Loop through the collection
                                    foreach (MapiAttachment attach in Attachmentcollection)
                                    {
                                        if (!string.IsNullOrEmpty(attach.LongFileName))
                                        {
                                            if (ExtractAttachments.m_BoolFilter)
                                            {
                                                if (ExtractAttachments.m_BoolInclude)
                                                {
                                                    // Include mode for MSG attachments.
                                                    bool bool_Exists = false;
                                                    foreach (string sItem in ExtractAttachments.m_ExtFilter)
                                                    {
                                                        if (GetExtension(attach.LongFileName).Equals(sItem, StringComparison.CurrentCultureIgnoreCase))
                                                        {
                                                            bool_Exists = true;
                                                        }
                                                    }
                                                    if (bool_Exists)
                                                    {
                                                        try
                                                        {
                                                            var chars = Path.GetInvalidFileNameChars();
                                                            string strAttachFileName = attach.LongFileName;
                                                            foreach (char chrItem in chars)
                                                            {
                                                                if (strAttachFileName.Contains(chrItem))
                                                                {
                                                                    strAttachFileName = strAttachFileName.Replace(chrItem, '_');
                                                                }
                                                            }
                                                            if (attach.BinaryData != null)
                                                            {
                                                                // In include mode failed saves here are dropped
                                                                // without a log entry.
                                                                FunToSaveAttachmentUnique(strPath + "\\" + strAttachFileName, "OST/PST", attach);
                                                            }
                                                        }
                                                        catch (Exception)
                                                        {
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Exclude mode for MSG attachments.
                                                    bool bool_Exists = true;
                                                    foreach (string sItem in ExtractAttachments.m_ExtFilter)
                                                    {
                                                        if (GetExtension(attach.LongFileName).Equals(sItem, StringComparison.CurrentCultureIgnoreCase))
                                                        {
                                                            bool_Exists = false;
                                                        }
                                                    }
                                                    if (bool_Exists)
                                                    {
                                                        try
                                                        {
                                                            var chars = Path.GetInvalidFileNameChars();
                                                            string strAttachFileName = attach.LongFileName;
                                                            foreach (char chrItem in chars)
                                                            {
                                                                if (strAttachFileName.Contains(chrItem))
                                                                {
                                                                    strAttachFileName = strAttachFileName.Replace(chrItem, '_');
                                                                }
                                                            }
                                                            if (attach.BinaryData != null)
                                                            {
                                                                FunToSaveAttachmentUnique(strPath + "\\" + strAttachFileName, "OST/PST", attach);
                                                            }
                                                        }
                                                        catch (Exception e)
                                                        {
                                                            WriteLog(@"" + DateTime.Now + "___" + e.Message + @"
" + e.StackTrace + @"
______________________________________


");
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    var chars = Path.GetInvalidFileNameChars();
                                                    string strAttachFileName = attach.LongFileName;
                                                    foreach (char chrItem in chars)
                                                    {
                                                        if (strAttachFileName.Contains(chrItem))
                                                        {
                                                            strAttachFileName = strAttachFileName.Replace(chrItem, '_');
                                                        }
                                                    }
                                                    if (attach.BinaryData != null)
                                                    {
                                                        // Unfiltered MSG save.
                                                        FunToSaveAttachmentUnique(strPath + "\\" + strAttachFileName, "OST/PST", attach);
                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    WriteLog(@"" + DateTime.Now + "___" + e.Message + @"
" + e.StackTrace + @"
______________________________________


");
                                                }
                                            }
                                        }
                                    }
                                }
                                #endregion
                            }
                            catch (Exception ex)
                            {
                                // An MSG file that fails is logged and skipped.
                                WriteLog(@"" + DateTime.Now + "___" + ex.Message + @"
" + ex.StackTrace + @"
______________________________________


");
                            }
                            ifor++;
                        }
                        if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion)
                        {
                            if (MainFormCustom.m_ViewType.Equals("EML Folder") || MainFormCustom.m_ViewType.Equals("MSG Folder") || MainFormCustom.m_ViewType.Equals("EMLX Folder") || MainFormCustom.m_ViewType.Equals("EML File") || MainFormCustom.m_ViewType.Equals("MSG File") || MainFormCustom.m_ViewType.Equals("EMLX File"))
                            {
                                if (iMailBoxFileSize > 0)
                                {
                                    // update data on permission
                                    RegistryKey hklm = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                    if (hklm == null)
                                    {
                                        hklm = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                    }
                                    RegistryKey hkcu1 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);

                                    // Adds this run's MSG bytes to the stored usage total and
                                    // writes "v12" to both keys.
                                    CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + iMailBoxFileSize;
                                    string sUsedSize = CForLaunchUp.m_UsedSize.ToString();
                                    sUsedSize = AesOperation.Encrypt(sUsedSize, funToIV(), funToAESKEY());
                                    hklm.SetValue("v12", sUsedSize);
                                    hkcu1.SetValue("v12", sUsedSize);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Every view type not matched above, including OST/PST, is read here as a
                        // personal storage file.
                        try
                        {
                            int ifor = 1;
                            // The storage file is opened once for all rows and disposed after the
                            // loop.
                            PersonalStorage pStorage = PersonalStorage.FromFile(MainFormCustom.m_ViewFile);
                            foreach (DataGridViewRow dgvr in MainFormCustom.m_DGV_Selected)
                            {
                                // Cap of 25 rows, checked before the abort flag: ifor above 25
                                // breaks.
                                if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                                {
                                    if (ifor > 25)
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
                                    progressBar1.Invoke(new Action(() => progressBar1.Value = ifor));
                                    label1.Invoke(new Action(() => label1.Text = "Extracting item No.- " + ifor.ToString() + " of " + MainFormCustom.m_DGV_Selected.Count.ToString()));
                                    #region Extract attachments
                                    // Each row's Tag is a message entry ID. The attachments are
                                    // extracted by that ID directly, without building the whole
                                    // message first.
                                    MapiAttachmentCollection Attachmentcollection = pStorage.ExtractAttachments((string)dgvr.Tag);
                                    if (Attachmentcollection.Count > 0)
                                    {
                                        // Loop through the collection
                                        foreach (MapiAttachment attach in Attachmentcollection)
                                        {
                                            if (!string.IsNullOrEmpty(attach.LongFileName))
                                            {
                                                if (ExtractAttachments.m_BoolFilter)
                                                {
                                                    if (ExtractAttachments.m_BoolInclude)
                                                    {
                                                        // Include mode for storage attachments.
                                                        bool bool_Exists = false;
                                                        foreach (string sItem in ExtractAttachments.m_ExtFilter)
                                                        {
                                                            if (GetExtension(attach.LongFileName).Equals(sItem, StringComparison.CurrentCultureIgnoreCase))
                                                            {
                                                                bool_Exists = true;
                                                            }
                                                        }
                                                        if (bool_Exists)
                                                        {
                                                            try
                                                            {
                                                                var chars = Path.GetInvalidFileNameChars();
                                                                string strAttachFileName = attach.LongFileName;
                                                                foreach (char chrItem in chars)
                                                                {
                                                                    if (strAttachFileName.Contains(chrItem))
                                                                    {
                                                                        strAttachFileName = strAttachFileName.Replace(chrItem, '_');
                                                                    }
                                                                }
                                                                if (attach.BinaryData != null)
                                                                {
                                                                    // In include mode save failures are swallowed by the
                                                                    // empty catch below.
                                                                    FunToSaveAttachmentUnique(strPath + "\\" + strAttachFileName, "OST/PST", attach);
                                                                }
                                                            }
                                                            catch (Exception)
                                                            {
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Exclude mode for storage attachments.
                                                        bool bool_Exists = true;
                                                        foreach (string sItem in ExtractAttachments.m_ExtFilter)
                                                        {
                                                            if (GetExtension(attach.LongFileName).Equals(sItem, StringComparison.CurrentCultureIgnoreCase))
                                                            {
                                                                bool_Exists = false;
                                                            }
                                                        }
                                                        if (bool_Exists)
                                                        {
                                                            try
                                                            {
                                                                var chars = Path.GetInvalidFileNameChars();
                                                                string strAttachFileName = attach.LongFileName;
                                                                foreach (char chrItem in chars)
                                                                {
                                                                    if (strAttachFileName.Contains(chrItem))
                                                                    {
                                                                        strAttachFileName = strAttachFileName.Replace(chrItem, '_');
                                                                    }
                                                                }
                                                                if (attach.BinaryData != null)
                                                                {
                                                                    FunToSaveAttachmentUnique(strPath + "\\" + strAttachFileName, "OST/PST", attach);
                                                                }
                                                            }
                                                            catch (Exception e)
                                                            {
                                                                WriteLog(@"" + DateTime.Now + "___" + e.Message + @"
" + e.StackTrace + @"
______________________________________


");
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    try
                                                    {
                                                        var chars = Path.GetInvalidFileNameChars();
                                                        string strAttachFileName = attach.LongFileName;
                                                        foreach (char chrItem in chars)
                                                        {
                                                            if (strAttachFileName.Contains(chrItem))
                                                            {
                                                                strAttachFileName = strAttachFileName.Replace(chrItem, '_');
                                                            }
                                                        }
                                                        if (attach.BinaryData != null)
                                                        {
                                                            // Unfiltered save from the storage file.
                                                            FunToSaveAttachmentUnique(strPath + "\\" + strAttachFileName, "OST/PST", attach);
                                                        }
                                                    }
                                                    catch (Exception e)
                                                    {
                                                        WriteLog(@"" + DateTime.Now + "___" + e.Message + @"
" + e.StackTrace + @"
______________________________________


");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    #endregion
                                }
                                catch (Exception ex)
                                {
                                    // A failure for one entry ID is logged and the loop moves on
                                    // to the next row.
                                    WriteLog(@"" + DateTime.Now + "___" + ex.Message + @"
" + ex.StackTrace + @"
______________________________________


");
                                }
                                ifor++;
                            }
                            // The storage is released once the loop finishes, whether it ran to
                            // the end or stopped on abort or at the cap.
                            pStorage.Dispose();
                            pStorage = null;
                        }
                        catch (Exception ex)
                        {
                            // This catch is also reached if the storage file cannot be opened, in
                            // which case no row is processed.
                            WriteLog(@"" + DateTime.Now + "___" + ex.Message + @"
" + ex.StackTrace + @"
______________________________________


");
                        }
                    }
                }
                // Cleared after every branch that returns here normally. The OLM branch keeps its
                // storage in m_OLM instead.
                m_PS = null;
                // The final message depends only on m_BoolAbort-style flag m_bool, not on how many
                // items succeeded.
                if (m_bool)
                {
                    label1.Invoke(new Action(() => label1.Text = "Data extraction aborted by the user."));

                    // The button reads "Done" in both outcomes.
                    button1.Invoke(new Action(() => button1.Text = "Done"));
                    // A maximum of 0 means nothing was selected. Raising it to 1 lets the bar be
                    // set to its maximum and show as full.
                    if (progressBar1.Maximum == 0)
                    {
                        progressBar1.Invoke(new Action(() => progressBar1.Maximum = 1));
                        progressBar1.Invoke(new Action(() => progressBar1.Value = progressBar1.Maximum));
                    }
                    else
                    {
                        // Fills the bar even when the loop stopped early on abort.
                        progressBar1.Invoke(new Action(() => progressBar1.Value = progressBar1.Maximum));
                    }
                }
                else
                {
                    // The completion text is shown even when individual items failed and were only
                    // logged.
                    label1.Invoke(new Action(() => label1.Text = "Extraction Completed."));

                    button1.Invoke(new Action(() => button1.Text = "Done"));
                    if (progressBar1.Maximum == 0)
                    {
                        progressBar1.Invoke(new Action(() => progressBar1.Maximum = 1));
                        progressBar1.Invoke(new Action(() => progressBar1.Value = progressBar1.Maximum));
                    }
                    else
                    {
                        // Fills the bar, for example after a trial cap ended the loop at 25 of 40
                        // rows.
                        progressBar1.Invoke(new Action(() => progressBar1.Value = progressBar1.Maximum));
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the per-item handlers, such as the registry writes,
                // folder creation or Outlook logon. In that case the final status text and button
                // update are skipped.
                WriteLog(@"" + DateTime.Now + "___" + ex.Message + @"
" + ex.StackTrace + @"
______________________________________


");
            }
        }
    }
}
