/*
 * On load, the form starts a background job that either gathers email addresses or extracts
 * attachments, depending on MainFormCustom.m_Choosed. Addresses go into eight shared static lists,
 * one per kind. Each address is then kept once across kinds and written as a grouped text file or
 * an Outlook CSV. For attachments, funToRunPST opens the PST, finds a folder by id and hands it to
 * a recursive walker with a cleaned output path, then disposes the storage. RecursePST reads m_PS,
 * so it only works inside that call; errors are logged through WriteLog, not thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Aspose.Email.Storage.Pst;

namespace BelsaNor
{
    public partial class MigrationLevel : Form
    {
        PersonalStorage m_PS;
        public bool m_BoolFrom, m_BoolTo, m_BoolCC, m_BoolBCC;
        public string m_SaveFormat = "";
        public bool m_boolWithoutExtension = false;
        bool m_BoolFolderOpened = true;
        Form objTop;
        /// <summary>
        /// Holds the background task started by MigrationLevel_Load.
        /// </summary>
        internal Task m_Job;

        static readonly Regex m_EmailPattern = new Regex("[^\\s<>;,:\"()\\[\\]]+@[^\\s<>;,:\"'()\\[\\]]+\\.[^\\s<>;,:\"'()\\[\\].]+");

        public MigrationLevel()
        {
            InitializeComponent();
            objTop = this;
        }

        private void MigrationLevel_Load(object sender, EventArgs e)
        {
            // The work runs off the UI thread, which is why RecursePST updates its controls
            // through Invoke.
            m_Job = Task.Run(() =>
            {
                if (MainFormCustom.m_Choosed == "Email")
                {
                    ExtractEmails();
                    // With one file for the whole run, the address file is written once after all
                    // extraction ends; CreateDirectory does nothing if the folder already exists.
                    if (!ExtractEmailAddresses.m_BoolFilePerFolder)
                    {
                        try
                        {
                            Directory.CreateDirectory(MainFormCustom.m_MainPath);
                            // Only the exact value "outlook" selects the CSV; the default "" and
                            // any other value give the text file.
                            if (m_SaveFormat == "outlook")
                                save_email_addressescsv(MainFormCustom.m_MainPath);
                            else
                                save_email_addresses(MainFormCustom.m_MainPath);
                        }
                        catch (Exception ex)
                        {
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                        }
                    }
                }
                else if (MainFormCustom.m_Choosed == "Attachment")
                {
                    ExtractAttachment();
                }
                else if (MainFormCustom.m_Choosed == "Attachment_Selected")
                {
                    ExtractAttachmentSelected();
                }
            });
        }

        public static void WriteLog(string strLog)
        {
            MainFormCustom.WriteLog(strLog);
        }

        string funToIV() { return CForLaunchUp.funToIV(); }
        string funToAESKEY() { return CForLaunchUp.funToAESKEY(); }

        // Every address found in the text (a bare address, "Name <address>", or a "; "-separated display list) goes once into the list of its kind.
        public void add_address_to_list(string strAddress, string strKind)
        {
            // The key match is case-sensitive and exact ("Cc", not "CC"), and First throws for a
            // kind outside the eight keys; a null text adds nothing.
            List<string> list = funToAddressGroups().First(g => g.Key == strKind).Value;
            foreach (Match match in m_EmailPattern.Matches(strAddress ?? ""))
            {
                if (!list.Contains(match.Value, StringComparer.OrdinalIgnoreCase))
                {
                    list.Add(match.Value);
                }
            }
        }

        static List<KeyValuePair<string, List<string>>> funToAddressGroups()
        {
            return new List<KeyValuePair<string, List<string>>>
            {
                new KeyValuePair<string, List<string>>("From", EAFrom), new KeyValuePair<string, List<string>>("To", EATo),
                new KeyValuePair<string, List<string>>("Cc", EACC), new KeyValuePair<string, List<string>>("Bcc", EABCC),
                new KeyValuePair<string, List<string>>("Contact", EAContact), new KeyValuePair<string, List<string>>("Calendar", EACalendar),
                new KeyValuePair<string, List<string>>("Task", EATask), new KeyValuePair<string, List<string>>("Journal", EAJournal)
            };
        }

        // Each address once, under the first kind it was found as (From, To, Cc, Bcc, Contact, Calendar, Task, Journal).
        static List<KeyValuePair<string, string>> funToUniqueAddresses()
        {
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();
            foreach (KeyValuePair<string, List<string>> group in funToAddressGroups())
            {
                // seen.Add returns false for an address met earlier, so an address found under
                // both To and Contact is listed only as To.
                foreach (string address in group.Value.Where(seen.Add))
                {
                    result.Add(new KeyValuePair<string, string>(group.Key, address));
                }
            }
            return result;
        }

        public void save_email_addresses(string strDir)
        {
            List<KeyValuePair<string, string>> addresses = funToUniqueAddresses();
            // An empty directory or no addresses writes nothing and leaves any earlier file as it
            // was.
            if (strDir == "" || addresses.Count == 0)
            {
                return;
            }
            StringBuilder text = new StringBuilder();
            // GroupBy keeps the order in which kinds first appear, so sections follow From to
            // Journal and kinds with no unique addresses get no section. Each section is "Kind:",
            // one address per line, then a blank line.
            foreach (IGrouping<string, KeyValuePair<string, string>> group in addresses.GroupBy(a => a.Key))
            {
                text.AppendLine(group.Key + ":");
                foreach (KeyValuePair<string, string> address in group)
                {
                    text.AppendLine(address.Value);
                }
                text.AppendLine();
            }
            // Backslashes become this system's separator so a Windows-style path still works; an
            // existing file is overwritten.
            File.WriteAllText(Path.Combine(strDir.Replace('\\', Path.DirectorySeparatorChar), "EmailAddresses.txt"), text.ToString());
        }

        // A CSV that Outlook's import wizard maps by itself: "E-mail Address" and "Categories" (the kind) are Outlook contact fields.
        public void save_email_addressescsv(string strDir)
        {
            List<KeyValuePair<string, string>> addresses = funToUniqueAddresses();
            if (strDir == "" || addresses.Count == 0)
            {
                return;
            }
            StringBuilder text = new StringBuilder("\"E-mail Address\",\"Categories\"\r\n");
            foreach (KeyValuePair<string, string> address in addresses)
            {
                // Quotes inside an address are doubled as CSV requires; the kind needs no escaping
                // because it is one of the fixed keys. Rows end in CRLF.
                text.Append("\"" + address.Value.Replace("\"", "\"\"") + "\",\"" + address.Key + "\"\r\n");
            }
            File.WriteAllText(Path.Combine(strDir.Replace('\\', Path.DirectorySeparatorChar), "EmailAddresses.csv"), text.ToString());
        }

        // Cleans each folder name after the first part (the output root) and joins the parts with this system's separator.
        public string funToMakeDirAcceptable(string strPath)
        {
            // Only backslashes split the path, so part 0, such as a drive "D:", keeps its colon.
            string[] parts = strPath.Split('\\');
            for (int i = 1; i < parts.Length; i++)
            {
                if (parts[i] == "?")
                {
                    continue;
                }
                foreach (char c in Path.GetInvalidFileNameChars())
                {
                    parts[i] = parts[i].Replace(c, '_');
                }
                // On Windows, "Re: News. " becomes "Re_ News": the colon is replaced, then spaces
                // are trimmed, then trailing dots.
                parts[i] = parts[i].Trim().TrimEnd('.');
            }
            return string.Join(Path.DirectorySeparatorChar.ToString(), parts);
        }

        static string GetFileName(string strPath)
        {
            // Both separators count on any system; with none, -1 + 1 gives 0 and the whole string
            // is returned.
            return strPath.Substring(strPath.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
        }

        public static string GetExtension(string strPath)
        {
            string name = GetFileName(strPath);
            int dot = name.LastIndexOf('.');
            // "a.txt" gives ".txt"; "a." and "a" give ""; ".bashrc" gives ".bashrc", since the dot
            // at index 0 still counts.
            return (dot < 0 || dot == name.Length - 1) ? "" : name.Substring(dot);
        }

        public static string GetDirectoryName(string strPath)
        {
            int last = strPath.LastIndexOfAny(new char[] { '\\', '/' });
            // A root keeps its separator: "\f" gives "\", "C:\f" gives "C:\", "C:\dir\f" gives
            // "C:\dir", and a bare name gives "".
            return last < 0 ? "" : strPath.Substring(0, (last == 0 || (last == 2 && strPath[1] == ':')) ? last + 1 : last);
        }

        public static string GetFileNameWithoutExtension(string strPath)
        {
            string name = GetFileName(strPath);
            // "report.tar.gz" gives "report.tar", since only the last extension is removed.
            return name.Substring(0, name.Length - GetExtension(name).Length);
        }

        public static string GetWin32LongPath(string strPath)
        {
            // The prefix is added only with backslash separators, at 260 characters or more (the
            // Windows MAX_PATH limit), and only when the path does not already start with \\?\.
            if (Path.DirectorySeparatorChar != '\\' || strPath.Length < 260 || strPath.StartsWith("\\\\?\\"))
            {
                return strPath;
            }
            return funToLongPathPrefix(strPath);
        }

        // Puts the long-path prefix before a path: \\?\UNC\ for a share (its leading \\ dropped), \\?\ for any other.
        static string funToLongPathPrefix(string strPath)
        {
            return strPath.StartsWith("\\\\") ? "\\\\?\\UNC\\" + strPath.Substring(2) : "\\\\?\\" + strPath;
        }

        public void ExtractRecursivePSTAdd(TreeNode tr, string id, string strPstPath)
        {
            funToRunPST(tr, id, strPstPath, RecursePSTAdd);
        }

        public void ExtractRecursivePST(TreeNode tr, string id, string strPstPath)
        {
            funToRunPST(tr, id, strPstPath, RecursePST);
        }

        void funToRunPST(TreeNode tr, string id, string strPstPath, Action<FolderInfo, string> recurse)
        {
            try
            {
                // A storage left open by an earlier run is released before the next file is
                // opened.
                if (m_PS != null)
                {
                    m_PS.Dispose();
                }
                m_PS = PersonalStorage.FromFile(strPstPath);
                FolderInfo folder;
                m_PS.TryToGetFolderById(id, out folder);
                // The tree node's path, with its colons removed, is placed under the main path;
                // with m_MainPath "D:\Out" and node "box.pst\Inbox" the walk starts at
                // "D:\Out\box.pst\Inbox".
                recurse(folder, funToMakeDirAcceptable(MainFormCustom.m_MainPath + "\\" + tr.FullPath.Replace(":", "")));
            }
            catch (Exception ex)
            {
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
            }
            finally
            {
                // Runs after success or error, so the PST file is never left open once the walk
                // ends.
                if (m_PS != null)
                {
                    m_PS.Dispose();
                    m_PS = null;
                }
            }
        }

        // The attachment twin of RecursePSTAdd: saves the attachments of the folder's items into its output folder, then walks the sub-folders.
        public void RecursePST(FolderInfo fI, string strfull)
        {
            string path = funToMakeDirAcceptable(strfull);
            try
            {
                // The label shows the folder relative to the main output path, with the root's
                // prefix and leading separators dropped.
                string shownPath = path.Replace(MainFormCustom.m_MainPath, "").TrimStart('\\', '/');
                labelMigratingFolder.Invoke(new Action(() => labelMigratingFolder.Text = shownPath));
                labelMigratingFolder.Invoke(new Action(() => toolTip1.SetToolTip(labelMigratingFolder, shownPath)));
                // The bar restarts at 0 for each folder, and its maximum becomes that folder's
                // item count.
                progressBar1.Invoke(new Action(() => progressBar1.Value = 0));
                MessageInfoCollection contents = null;
                if (fI.ContentCount > 0)
                {
                    // When ExtractAttachmentIsLimited returns true and the folder holds more than
                    // 25 items, only items 0 to 24 are read; an empty folder leaves contents null
                    // and the count at 0.
                    contents = (fI.ContentCount > 25 && ExtractAttachmentIsLimited()) ? fI.GetContents(0, 25) : fI.GetContents();
                }
                int iTotal = contents == null ? 0 : contents.Count;
                string outDir = strToCreateDirectory(path, iTotal);
                progressBar1.Invoke(new Action(() => progressBar1.Maximum = iTotal));
                // m_bool is checked before each item, so setting it stops the loop at the next
                // item.
                for (int i = 0; i < iTotal && !m_bool; i++)
                {
                    // The 1-based number for the UI: the third of 40 items shows "Extracting item
                    // No.- 3 of 40".
                    int iItem = i + 1;
                    progressBar1.Invoke(new Action(() => progressBar1.Value = iItem));
                    label1.Invoke(new Action(() => label1.Text = "Extracting item No.- " + iItem + " of " + iTotal));
                    // A failure on one message is logged and the loop goes on to the next.
                    try
                    {
                        ExtractAttachmentSaveMapiAttachments(m_PS.ExtractAttachments(contents[i]), outDir, true);
                    }
                    catch (Exception ex)
                    {
                        LogExtractAttachmentError(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                LogExtractAttachmentError(ex);
            }
            // Sub-folders are still walked after an error in this folder, because the outer catch
            // only logs.
            if (!fI.HasSubFolders)
            {
                return;
            }
            foreach (FolderInfo item in fI.GetSubFolders())
            {
                // Checked before each sub-folder, so a stop ends the walk at every level of the
                // recursion.
                if (m_bool)
                {
                    break;
                }
                // The child's display name has its colons removed here; the rest of its cleaning
                // happens when the call runs funToMakeDirAcceptable.
                RecursePST(item, path + "\\" + item.DisplayName.Replace(":", ""));
            }
        }
    }
}
