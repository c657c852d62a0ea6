/*
 * Packs the message files listed on a tree node into a new Unicode PST archive, updating this
 * dialog's progress bar and labels as it goes. ExportMSGSearchToPST builds an output folder from
 * the node's path, loads each file as a MapiMessage, applies the optional date filter and adds the
 * message to one subfolder. Static fields carry the user's choices in from other screens: filter
 * flags, split size, log option and the m_bool stop flag. With splitting on, the archive size is
 * checked every ten items and a fresh archive is started once it reaches the limit. For paid
 * editions the bytes read are then added to a stored usage figure.
 */
using Aspose.Email;
using Aspose.Email.Storage.Pst;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using MapiMessage = Aspose.Email.Mapi.MapiMessage;


namespace BelsaNor
{
    public partial class Export_Operation : Form
    {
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
        /// Options shared through static fields, so every instance and caller sees the same values;
        /// the export reads the filter, log and split settings here rather than taking parameters.
        /// </summary>
        public static bool m_BoolFolderOpen = false;
        public static bool m_BoolFolderOpened = true;
        public static bool m_BoolFilterTo = false;
        public static bool m_BoolFilterFrom = false;
        public static DateTime m_DateFilterFrom = DateTime.Now;
        public static DateTime m_DateFilterTo = DateTime.Now;
        public static bool m_BoolLogReport = false;

        public static int m_FileNamingIndex = 0;
        public static int m_FileEmailClient = 0;
        /// <summary>
        /// Compared against FileSize, so the limit is in whole gigabytes.
        /// </summary>
        public static int m_FileSplitAt = 0;

        public static bool m_BoolEmptyFolder = false;
        public static bool m_BoolSplitPST = false;
        public static bool m_BoolSaveAttachment = false;
        public static bool m_BoolContact = false;
        public static bool m_BoolJournal = false;
        public static bool m_BoolCalendar = false;
        public static bool m_BoolTask = false;
        public static bool m_BoolTo = false;
        public static bool m_BoolCC = false;
        public static bool m_BoolBCC = false;
        public static bool m_BoolFrom = false;
        public static bool m_BoolMB = false;
        public static bool m_BoolMH = false;
        public static bool m_BoolMail = false;
        /// <summary>
        /// Checked before each file; once true, the export loop stops and the current archive is
        /// still disposed.
        /// </summary>
        public static bool m_bool = false;

        public static bool m_boolWithoutExtension = false;

        /// <summary>
        /// Updated only when a split creates a new archive, not for the first archive.
        /// </summary>
        public static string m_LastCreatedPST = "";
        public static List<int> emailAddressesCounter = new List<int>();
        public static List<string> st1List = new List<string>();

        /// <summary>
        /// Expects tr.Tag to hold a FolderIdGetSet whose files array lists the message paths. A
        /// failure on one file is logged and the loop moves on; any other failure is logged by the
        /// outer catch and ends the export.
        /// </summary>
        public void ExportMSGSearchToPST(TreeNode tr)
        {
            PersonalStorage personalStorage = null;
            try
            {
                FolderIdGetSet fds = (FolderIdGetSet)tr.Tag;

                // Colons are stripped only from the tree path, so the drive colon in m_MainPath
                // survives. For example, "D:\Out" with node path "Inbox\ Work " becomes
                // "D:\Out\Inbox\Work" after each segment is trimmed and rejoined.
                string[] folder = (MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")).Split('\\');

                string m = "";

                foreach (string e in folder)
                {
                    if (m.Equals(""))
                        m = e.Trim();
                    else
                        m = m + "\\" + e.Trim();
                }

                m = funToMakeDirAcceptable(m);

                if (!Directory.Exists(m))
                {
                    Directory.CreateDirectory(m);
                }

                string k = funToMakeDirAcceptable(m + "\\" + tr.Text + ".pst");

                // Paths longer than 260 characters get the \\?\ prefix so Windows accepts the long
                // path; the Contains check stops the prefix from being added twice.
                if (k.Length > 260 && !k.Contains("\\\\?\\"))
                {
                    k = "\\\\?\\" + k;
                }

                string pstNew = k;

                personalStorage = PersonalStorage.Create(k, FileFormatVersion.Unicode);

                FileInfo fileinfo1 = null;

                personalStorage.Store.ChangeDisplayName(tr.Text);

                FolderInfo folderInner = personalStorage.RootFolder;

                Aspose.Email.Storage.Mbox.MboxLoadOptions mboxLoadOptions = new Aspose.Email.Storage.Mbox.MboxLoadOptions
                {
                    LeaveOpen = false,
                    PreferredTextEncoding = Encoding.Unicode
                };

                // Invoke runs the update on the thread that owns the label, so this method can run
                // off the UI thread.
                labelMigratingFolder.Invoke(new Action(() =>
                {
                    labelMigratingFolder.Text = tr.FullPath;
                }));
                labelMigratingFolder.Invoke(new Action(() =>
                {
                    toolTip1.SetToolTip(labelMigratingFolder, tr.FullPath);
                }));


                string[] fls = fds.files;
                int iCount = fls.Length;

                if (iCount > 0)
                {
                    int i = 0;
                    progressBar1.Invoke(new Action(() =>
                    {
                        progressBar1.Maximum = iCount;
                    }));

                    // All messages go into one IPF.Note subfolder named after the source folder
                    // path.
                    FolderInfo folder11 = folderInner.AddSubFolder(Path.GetFileNameWithoutExtension(fds.Path), "IPF.Note");
                    int splitPSTCount = 0;
                    long fileSizever12 = 0;
                    foreach (var item in fls)
                    {
                        if (m_bool)
                        {
                            break;
                        }

                        MapiMessage map = null;
                        try
                        {
                            // The free and expired editions stop after 25 files have been handled.
                            // The 25 are counted by i, which goes up only after a file is added
                            // without error.
                            if (CForLaunchUp.m_bFreeVersion || CForLaunchUp.m_bExpiredVersion)
                            {
                                if (i >= 25)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // Only paid editions total the bytes read, and that total feeds
                                // the usage record after the loop.
                                FileInfo fi = new FileInfo(item);
                                fileSizever12 += (int)fi.Length;
                            }

                            MsgLoadOptions mO = new MsgLoadOptions();
                            string strFormattedFilename = item;
                            // Message paths get the long-path prefix from 248 characters, a lower
                            // threshold than the archive path uses.
                            if (strFormattedFilename.Length > 248 && !strFormattedFilename.Contains("\\\\?\\"))
                            {
                                strFormattedFilename = "\\\\?\\" + strFormattedFilename;
                            }

                            map = Aspose.Email.Mapi.MapiMessage.Load(strFormattedFilename, mO);
                            progressBar1.Invoke(new Action(() =>
                            {
                                // The progress value and label are set before i is incremented, so
                                // the first file shows "Exporting item No.- 0 of N".
                                progressBar1.Value = i;
                            }));

                            label1.Invoke(new Action(() =>
                            {
                                label1.Text = "Exporting item No.- " + (i) + " of " + (iCount);
                            }));

                            if (m_BoolFilterFrom || m_BoolFilterTo)
                            {
                                // With either date bound set, a message is stored only when
                                // funToFilterDate accepts it. It is still counted in i, so skipped
                                // messages also use up the free-edition cap.
                                if (funToFilterDate(map, "mapi"))
                                    folder11.AddMessage(map);
                            }
                            else
                            {
                                folder11.AddMessage(map);
                            }

                            i++;
                            if (m_BoolSplitPST == true)
                            {
                                splitPSTCount++;
                                // The file size is read only every tenth item, which keeps
                                // file-system checks out of the per-message path.
                                if (splitPSTCount == 10)
                                {
                                    fileinfo1 = new FileInfo(pstNew);
                                    // FileSize returns whole gigabytes, so a split can only occur
                                    // once the archive reaches at least 1 GB.
                                    if (FileSize(fileinfo1.Length) >= m_FileSplitAt)
                                    {
                                        // The old archive is disposed before the new one is
                                        // created. Later messages go into a fresh subfolder named
                                        // from the first archive's file name.
                                        pstNew = FunToReturnAcceptedPath(k);
                                        personalStorage.Dispose();
                                        personalStorage = PersonalStorage.Create(pstNew, FileFormatVersion.Unicode);
                                        fileinfo1 = new FileInfo(pstNew);
                                        m_LastCreatedPST = pstNew;
                                        personalStorage.Store.ChangeDisplayName(tr.Text);
                                        folderInner = personalStorage.RootFolder;
                                        folder11 = folderInner.AddSubFolder(Path.GetFileNameWithoutExtension(k), "IPF.Note");
                                    }

                                    splitPSTCount = 0;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // WriteLog always receives the stack trace; WriteLogOuter receives
                            // only the message, and only when the log report option is on.
                            WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            if (m_BoolLogReport)
                            {
                                WriteLogOuter(DateTime.Now + "___" + ex.Message + "\n______________________________________\n");
                            }
                        }
                        finally
                        {
                            if (map != null)
                            {
                                map.Dispose();
                            }
                        }

                    }

                    // Usage is recorded only for paid editions that actually read bytes, so an
                    // empty or fully failed run leaves the stored figure unchanged.
                    if (!CForLaunchUp.m_bFreeVersion && !CForLaunchUp.m_bExpiredVersion && fileSizever12 > 0)
                    {
                        // The machine key is looked for under the normal path first, then under
                        // WOW6432Node. The key is opened writable, and the value set below depends
                        // on one of the two lookups succeeding.
                        RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);

                        if (rk == null)
                        {
                            rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                        }

                        RegistryKey rkCU = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                        CForLaunchUp.m_UsedSize += fileSizever12;
                        string v12Size = CForLaunchUp.m_UsedSize.ToString();

                        if (v12Size != "")
                        {
                            // The running total is AES-encrypted with the IV and key from funToIV
                            // and funToAESKEY. The result is written as "v12" under both the
                            // machine and the user key.
                            v12Size = AesOperation.Encrypt(v12Size, funToIV(), funToAESKEY());

                            rk.SetValue("v12", v12Size);
                            rkCU.SetValue("v12", v12Size);
                        }
                    }


                }
                // Runs even when the file list is empty, closing the archive created above.
                personalStorage.Dispose();
            }
            catch (Exception ex)
            {
                if (personalStorage != null)
                {
                    personalStorage.Dispose();
                }
                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (m_BoolLogReport)
                {
                    WriteLogOuter(DateTime.Now + "___" + ex.Message + "\n______________________________________\n");
                }
            }
        }

        public long FileSize(long fi)
        {
            // Integer division by 1024 gives kilobytes, then two floating divisions and the cast
            // truncate to whole gigabytes. For example, 2,147,483,648 bytes gives 2, and
            // 1,073,741,823 bytes gives 0.
            return (long)(fi / 1024 / 1024.0 / 1024.0);
        }

        private void button2_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Releases the designer's component container, which owns the tooltip, before the base
        /// form disposes its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the folder label, progress bar, status label and Cancel button. It wires Cancel
        /// to button1_Click and the form's Load and FormClosing events to the MigrationLevel
        /// handlers.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(Export_Operation));
            button1 = new System.Windows.Forms.Button();
            label1 = new System.Windows.Forms.Label();
            progressBar1 = new System.Windows.Forms.ProgressBar();
            labelMigratingFolder = new System.Windows.Forms.Label();
            toolTip1 = new System.Windows.Forms.ToolTip(components);
            SuspendLayout();
            button1.Location = new System.Drawing.Point(182, 80);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(75, 23);
            button1.TabIndex = 8;
            button1.Text = "Cancel";
            button1.UseVisualStyleBackColor = true;
            button1.Click += new System.EventHandler(button1_Click);
            label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            label1.Location = new System.Drawing.Point(12, 58);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(413, 19);
            label1.TabIndex = 7;
            label1.Text = "Please wait, process is ongoing";
            label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            progressBar1.Location = new System.Drawing.Point(12, 31);
            progressBar1.Name = "progressBar1";
            progressBar1.Size = new System.Drawing.Size(413, 23);
            progressBar1.TabIndex = 5;
            progressBar1.Click += new System.EventHandler(progressBar1_Click);
            labelMigratingFolder.Location = new System.Drawing.Point(12, 9);
            labelMigratingFolder.Name = "labelMigratingFolder";
            labelMigratingFolder.Size = new System.Drawing.Size(413, 13);
            labelMigratingFolder.TabIndex = 9;
            labelMigratingFolder.Text = "Exporting Folder";
            labelMigratingFolder.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.SystemColors.Window;
            ClientSize = new System.Drawing.Size(438, 119);
            Controls.Add(labelMigratingFolder);
            Controls.Add(button1);
            Controls.Add(label1);
            Controls.Add(progressBar1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Export_Operation";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Export Status";
            FormClosing += new System.Windows.Forms.FormClosingEventHandler(MigrationLevel_FormClosing);
            Load += new System.EventHandler(MigrationLevel_Load);
            ResumeLayout(false);

        }
    }
}
