/*
 * Runs a message export in the background behind a small progress dialog and supplies the helpers
 * that export uses. Loading the form starts the work on a thread-pool task. The helpers turn a
 * MailMessage or MapiMessage into a file name from one of nine subject, sender and date patterns,
 * save its attachments into an Attachments_Stored subfolder, and test a message date against
 * optional inclusive bounds. FunToReturnAcceptedPath sits under the attachment saver: it prefixes
 * long folders, shortens overlong names and numbers duplicates. Options and filter bounds live in
 * public static fields shared by every instance and by the background task, and each helper
 * catches and logs its own exceptions rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Aspose.Email; 
using Aspose.Email.Mapi; 
using Redemption;
using System.Threading.Tasks;
using Aspose.Words;


namespace BelsaNor
{
    public partial class Export_Operation_Selected : Form
    {
        /// <summary>
        /// Public static lists, shared by every instance of the form and by the background task;
        /// the shown code never clears them, so their contents last for the life of the process.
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

        public static bool m_BoolFolderOpen = false;

        public static bool m_BoolFolderOpened = true;

        /// <summary>
        /// Date filter switches read by funToFilterDate: each bound applies only while its flag is
        /// true, and both bounds are inclusive.
        /// </summary>
        public static bool m_BoolFilterTo = false;
        public static bool m_BoolFilterFrom = false;
        /// <summary>
        /// Set once, when the class is first used, to the local time at that moment, time of day
        /// included; funToFilterDate compares the full time, not only the date.
        /// </summary>
        public static DateTime m_DateFilterFrom = DateTime.Now;
        public static DateTime m_DateFilterTo = DateTime.Now;

        /// <summary>
        /// When true, every caught exception is also passed to WriteLogOuter as its message alone,
        /// without the stack trace; WriteLog receives every exception whatever this flag says.
        /// </summary>
        public static bool m_BoolLogReport = false;

        public static int m_FileNamingIndex = 0;

        public static int m_FileEmailClient = 0;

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
        public static bool m_bool = false;
        public static bool m_boolWithoutExtension = false;
        public static string m_LastCreatedPST = "";
        public static List<int> emailAddressesCounter = new List<int>();

        /// <summary>
        /// Takes a full file path and returns one to write to: a long folder gets the
        /// extended-length prefix, an overlong path has its base name cut, and an existing file
        /// gets a numbered name. The name after the last backslash must contain a dot, or the
        /// Substring arguments below come out negative. If any step throws, the exception is logged
        /// and the path comes back as it was passed in.
        /// </summary>
        public string FunToReturnAcceptedPath(string strPath)
        {
            try
            {

                int len = strPath.Length;

                // Both searches run from the end, so for C:\out\a.b.txt the folder is C:\out, the
                // base name a.b and the extension .txt; the lengths below turn those two indices
                // into Substring arguments (start 7, length 7 - 4 = 3 for the base name).
                int lastIndex = strPath.LastIndexOf(".");
                int lastIndexSlash = strPath.LastIndexOf("\\");

                string strFolder = strPath.Substring(0, (lastIndexSlash));

                int n = strPath.Length;
                int nThStringLengthFile = n - (lastIndexSlash + 1);
                int nThStringLengthExtension = n - lastIndex;
                string strFile = strPath.Substring((lastIndexSlash + 1), (nThStringLengthFile - nThStringLengthExtension));
                len = strPath.Length;

                string strFileWithExtension = strPath.Substring(lastIndexSlash + 1, strPath.Length - (lastIndexSlash + 1));
                len = strPath.Length;
                string strJustExtension = strPath.Substring(lastIndex, strPath.Length - (lastIndex));
                len = strPath.Length;

                {
                    // Three exclusive cases: a folder over 248 characters that already has the
                    // \\?\ prefix is kept, one without it is prefixed so Windows accepts the long
                    // path, and only when the folder is short enough but the whole path is over
                    // 260 characters is the base name shortened.
                    if (strFolder.Length > 248 && strFolder.Contains("\\\\?\\"))
                    {
                    }
                    else if (strFolder.Length > 248 && !strFolder.Contains("\\\\?\\"))
                    {
                        strFolder = "\\\\?\\" + strFolder;
                    }
                    else if (strPath.Length > 260)
                    {
                        // The cut keeps the rebuilt path under 260 characters: with a
                        // 240-character folder, a .pdf extension and a 30-character base name (275
                        // in all), the name keeps 260 - (240 + 4 + 2) = 14 characters, giving 240
                        // + 1 + 14 + 4 = 259.
                        strFile = strFile.Substring(0, (260 - ((strFolder.Length + (strJustExtension.Length)) + 2)));
                    }
                }

                // Rebuilding from the parts is what applies the prefix or the shortened name; when
                // no case matched, the result equals the input.
                strPath = strFolder + "\\" + strFile + strJustExtension;

                // Each attempt is rebuilt from the unnumbered base name, so suffixes do not stack:
                // report.pdf, then report(1).pdf, then report(2).pdf, until a name that does not
                // yet exist is found.
                int n1 = 1;
                while (File.Exists(strPath) == true)
                {
                    strPath = strFolder + "\\" + strFile + "(" + n1.ToString() + ")" + strJustExtension;
                    n1 = n1 + 1;
                }
            }
            catch (Exception ex) { 
                
                // Every step that can throw comes before strPath is reassigned, so a failure here
                // returns the input untouched, without the long-path or duplicate handling.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (m_BoolLogReport == true)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                }
            }
            return strPath;
        }

        /// <summary>
        /// Replaces each character from Path.GetInvalidFileNameChars with an underscore, so
        /// a:b?.txt becomes a_b_.txt; it must be given a bare name, not a path, because the
        /// backslash is one of those characters.
        /// </summary>
        private static string FunToReturnAttachmentFileName(string strName)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                strName = strName.Replace(c, '_');
            }
            return strName;
        }

        /// <summary>
        /// Builds a file name without extension for msg1 from pattern i. A t of 0 reads a
        /// MailMessage through Subject, Date and From.DisplayName; any other t reads a MapiMessage
        /// through Subject, DeliveryTime and SenderName. An empty subject or sender becomes Empty.
        /// An i outside 0 to 8 matches no branch, so the name stays empty, which the MailMessage
        /// path then turns into Empty_Name.
        /// </summary>
        public string FunToReturnNameType(object msg1, int i, int t)
        {

            string strName = "";
            try
            {
                if (t == 0)
                {
                    MailMessage msg = (MailMessage)msg1;
                    // Patterns 0 to 8 in order: subject; subject_dd-MM-yyyy;
                    // sender_subject_yyyy-MM-dd; sender_subject_dd-MM-yyyy;
                    // dd-MM-yyyy_sender_subject; yyyy-MM-dd_sender_subject;
                    // yyyy-MM-dd-HH-mm-ss_subject; sender_yyyy-MM-dd-HH-mm-ss;
                    // MM-dd-yyyy_subject_sender. The MAPI branch repeats the same order.
                    if (i == 0)
                    {
                        var strT = msg.Subject;
                        if (strT == "")
                        {
                            strName = "Empty";
                        }
                        else
                        {
                            strName = strT;
                        }
                    }
                    else if (i == 1)
                    {
                        var strT = msg.Subject;
                        // In a custom format string the hyphen is a literal, so no
                        // culture-specific date separator reaches the file name.
                        string strTime = msg.Date.ToString("dd-MM-yyyy");
                        if (strT == "")
                        {
                            strName = "Empty_" + strTime;
                        }
                        else
                        {
                            strName = strT + "_" + strTime;
                        }
                    }
                    else if (i == 2)
                    {
                        var strS = msg.Subject;
                        string strTime = msg.Date.ToString("yyyy-MM-dd");
                        string strFrom = "Empty";
                        if (strS == "")
                        {
                            strS = "Empty";
                        }
                        // A missing sender and an empty display name both leave the sender as
                        // Empty.
                        if (msg.From != null && msg.From.DisplayName != "")
                        {
                            strFrom = msg.From.DisplayName;
                        }
                        strName = strFrom + "_" + strS + "_" + strTime;
                    }
                    else if (i == 3)
                    {
                        var strS = msg.Subject;
                        string strTime = msg.Date.ToString("dd-MM-yyyy");
                        string strFrom = "Empty";
                        if (strS == "")
                        {
                            strS = "Empty";
                        }
                        if (msg.From != null && msg.From.DisplayName != "")
                        {
                            strFrom = msg.From.DisplayName;
                        }
                        strName = strFrom + "_" + strS + "_" + strTime;
                    }
                    else if (i == 4)
                    {
                        var strS = msg.Subject;
                        string strTime = msg.Date.ToString("dd-MM-yyyy");
                        string strFrom = "Empty";
                        if (strS == "")
                        {
                            strS = "Empty";
                        }
                        if (msg.From != null && msg.From.DisplayName != "")
                        {
                            strFrom = msg.From.DisplayName;
                        }
                        strName = strTime + "_" + strFrom + "_" + strS;
                    }
                    else if (i == 5)
                    {
                        var strS = msg.Subject;
                        string strTime = msg.Date.ToString("yyyy-MM-dd");
                        string strFrom = "Empty";
                        if (strS == "")
                        {
                            strS = "Empty";
                        }
                        if (msg.From != null && msg.From.DisplayName != "")
                        {
                            strFrom = msg.From.DisplayName;
                        }
                        strName = strTime + "_" + strFrom + "_" + strS;
                    }
                    else if (i == 6)
                    {
                        // Hyphens in place of colons keep the time usable in a file name, and the
                        // 24-hour HH keeps morning and afternoon times apart.
                        string strTime = msg.Date.ToString("yyyy-MM-dd-HH-mm-ss");
                        var strS = msg.Subject;
                        if (strS == "")
                        {
                            strS = "Empty";
                        }
                        strName = strTime + "_" + strS;
                    }
                    else if (i == 7)
                    {
                        string strTime = msg.Date.ToString("yyyy-MM-dd-HH-mm-ss");
                        string strFrom = "Empty";
                        if (msg.From != null && msg.From.DisplayName != "")
                        {
                            strFrom = msg.From.DisplayName;
                        }
                        strName = strFrom + "_" + strTime;
                    }
                    else if (i == 8)
                    {
                        var strS = msg.Subject;
                        string strTime = msg.Date.ToString("MM-dd-yyyy");
                        string strFrom = "Empty";
                        if (strS == "")
                        {
                            strS = "Empty";
                        }
                        if (msg.From != null && msg.From.DisplayName != "")
                        {
                            strFrom = msg.From.DisplayName;
                        }
                        strName = strTime + "_" + strS + "_" + strFrom;
                    }

                    // The listed path and wildcard characters become underscores, so Re: Plan?
                    // becomes Re_ Plan_ and the words stay separated.
                    string badChars = "\\|/:*?<>\"";
                    foreach (char c in badChars)
                    {
                        if (strName.Contains(c) == true)
                        {
                            strName = strName.Replace(c, '_');
                        }
                    }

                    if (strName.Contains('\n') == true)
                    {
                        strName = strName.Replace('\n', '_');
                    }

                    // Any invalid character still left, such as a carriage return or tab, is
                    // removed rather than replaced, and outer spaces are trimmed; Re: Plan?\r\n
                    // ends as Re_ Plan__, with the line feed turned into an underscore and the
                    // carriage return dropped.
                    strName = String.Concat(strName.Split(Path.GetInvalidFileNameChars())).Trim();

                    // A name that held only invalid characters or spaces is empty by now and
                    // becomes Empty_Name, as does the empty result of an i outside 0 to 8.
                    if (strName == null || strName == "")
                    {
                        strName = "Empty_Name";
                    }
                }
                else
                {
                    // SenderName is tested for null as well as empty here, and at the end only the
                    // listed characters become underscores; no removal, trimming or Empty_Name
                    // fallback follows on this path.
                    MapiMessage msg = (MapiMessage)msg1;
                    if (i == 0)
                    {
                        var strT = msg.Subject;
                        if (strT == "" || strT == null)
                        {
                            strName = "Empty";
                        }
                        else
                        {
                            strName = strT;
                        }
                    }
                    else if (i == 1)
                    {
                        var strT = msg.Subject;
                        // Dates in every MAPI pattern come from DeliveryTime.
                        string strTime = msg.DeliveryTime.ToString("dd-MM-yyyy");
                        if (strT == "" || strT == null)
                        {
                            strName = "Empty_" + strTime;
                        }
                        else
                        {
                            strName = strT + "_" + strTime;
                        }
                    }
                    else if (i == 2)
                    {
                        var strS = msg.Subject;
                        string strTime = msg.DeliveryTime.ToString("yyyy-MM-dd");
                        string strFrom = "Empty";
                        if (strS == "" || strS == null)
                        {
                            strS = "Empty";
                        }
                        if (msg.SenderName != "" && msg.SenderName != null)
                        {
                            strFrom = msg.SenderName;
                        }
                        strName = strFrom + "_" + strS + "_" + strTime;
                    }
                    else if (i == 3)
                    {
                        var strS = msg.Subject;
                        string strTime = msg.DeliveryTime.ToString("dd-MM-yyyy");
                        string strFrom = "Empty";
                        if (strS == "" || strS == null)
                        {
                            strS = "Empty";
                        }
                        if (msg.SenderName != "" && msg.SenderName != null)
                        {
                            strFrom = msg.SenderName;
                        }
                        strName = strFrom + "_" + strS + "_" + strTime;
                    }
                    else if (i == 4)
                    {
                        var strS = msg.Subject;
                        string strTime = msg.DeliveryTime.ToString("dd-MM-yyyy");
                        string strFrom = "Empty";
                        if (strS == "" || strS == null)
                        {
                            strS = "Empty";
                        }
                        if (msg.SenderName != "" && msg.SenderName != null)
                        {
                            strFrom = msg.SenderName;
                        }
                        strName = strTime + "_" + strFrom + "_" + strS;
                    }
                    else if (i == 5)
                    {
                        var strS = msg.Subject;
                        string strTime = msg.DeliveryTime.ToString("yyyy-MM-dd");
                        string strFrom = "Empty";
                        if (strS == "")
                        {
                            strS = "Empty";
                        }
                        if (msg.SenderName != null && msg.SenderName != "")
                        {
                            strFrom = msg.SenderName;
                        }
                        strName = strTime + "_" + strFrom + "_" + strS;
                    }
                    else if (i == 6)
                    {
                        var strS = msg.Subject;
                        if (strS == "")
                        {
                            strS = "Empty";
                        }
                        string strTime = msg.DeliveryTime.ToString("yyyy-MM-dd-HH-mm-ss");
                        strName = strTime + "_" + strS;
                    }
                    else if (i == 7)
                    {
                        string strTime = msg.DeliveryTime.ToString("yyyy-MM-dd-HH-mm-ss");
                        string strFrom = "Empty";
                        if (msg.SenderName != null && msg.SenderName != "")
                        {
                            strFrom = msg.SenderName;
                        }
                        strName = strFrom + "_" + strTime;
                    }
                    else if (i == 8)
                    {
                        var strS = msg.Subject;
                        string strTime = msg.DeliveryTime.ToString("MM-dd-yyyy");
                        string strFrom = "Empty";
                        if (strS == "" || strS == null)
                        {
                            strS = "Empty";
                        }
                        if (msg.SenderName != "" && msg.SenderName != null)
                        {
                            strFrom = msg.SenderName;
                        }
                        strName = strTime + "_" + strS + "_" + strFrom;
                    }

                    string badChars = "\\|/:*?<>\"";
                    foreach (char c in badChars)
                    {
                        if (strName.Contains(c) == true)
                        {
                            strName = strName.Replace(c, '_');
                        }
                    }
                }





            }
            catch (Exception ex) {
                // strName only ever holds the last completed step, so an exception returns
                // whatever was built so far, possibly an empty string.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (m_BoolLogReport == true)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                }
            }

            return strName;
        }

        /// <summary>
        /// Writes each attachment of item into an Attachments_Stored folder under str, creating it
        /// when absent; type 0 means a MailMessage, any other value a MapiMessage. Each name is
        /// cleaned by FunToReturnAttachmentFileName and then passed through
        /// FunToReturnAcceptedPath, so a clash gets a numbered name instead of overwriting. A
        /// failed save is logged and the loop moves on; a failure outside the loop, such as a cast
        /// or folder creation, is logged and ends the method.
        /// </summary>
        public void FunToSaveAttachment(object item, string str, int type)
        {

            try
            {
                if (type == 0)
                {
                    MailMessage mailMessage = (MailMessage)item;
                    var str1 = funToMakeDirAcceptable(str + "\\Attachments_Stored");
                    if (!Directory.Exists(str1))
                        Directory.CreateDirectory(str1);
                    foreach (Attachment file in mailMessage.Attachments)
                    {
                        // Only named attachments with a dot in the name are saved; any other is
                        // skipped with no log entry.
                        if (file.Name != null && file.Name.Contains(".") == true)
                        {
                            string pathToCopy = Path.Combine(str1, FunToReturnAttachmentFileName(file.Name));


                            pathToCopy = FunToReturnAcceptedPath(pathToCopy);

                            try
                            {
                                file.Save(pathToCopy);
                            }
                            catch (Exception ex)
                            {
                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                if (m_BoolLogReport == true)
                                {
                                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                                }

                            }

                        }
                    }
                }
                else
                {
                    MapiMessage mailMessage = (MapiMessage)item;
                    var str1 = funToMakeDirAcceptable(str + "\\Attachments_Stored");
                    if (!Directory.Exists(str1))
                        Directory.CreateDirectory(str1);
                    foreach (MapiAttachment att in mailMessage.Attachments)
                    {
                        string strFileName = "";
                        // FileName is preferred and DisplayName is used only when FileName is
                        // null; with neither, the name stays empty and the attachment is skipped.
                        if (att.FileName != null)
                        {
                            strFileName = att.FileName;
                        }
                        else if (att.DisplayName != null)
                        {
                            strFileName = att.DisplayName;
                        }

                        // A name without a dot takes its extension from the MIME subtype, so
                        // report with application/pdf becomes report.pdf; the extension is added
                        // only when the tag splits into exactly two parts and the second is not
                        // empty; otherwise, or with no MimeTag, the name is kept as it is.
                        if (strFileName != "" && strFileName.Contains(".") == false)
                        {
                            var str2 = (att.MimeTag ?? "").Split('/');

                            string str3 = strFileName;
                            if (str2 != null && str2.Length == 2 && (str2[1].Equals("") == false))
                            {
                                str3 = strFileName + "." + str2[1];
                            }

                            string pathToCopy = Path.Combine(str1, FunToReturnAttachmentFileName(str3));


                            pathToCopy = FunToReturnAcceptedPath(pathToCopy);

                            // Catching around each save lets the remaining attachments of the
                            // message still be written after one fails.
                            try
                            {
                                    att.Save(pathToCopy);
                            }
                            catch (Exception ex)
                            {
                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                if (m_BoolLogReport == true)
                                {
                                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                                }

                            }


                        }
                        else if (strFileName != "" && strFileName.Contains(".") == true)
                        {
                            string pathToCopy = Path.Combine(str1, FunToReturnAttachmentFileName(strFileName));

                            
                            pathToCopy = FunToReturnAcceptedPath(pathToCopy);

                            try
                            {
                                att.Save(pathToCopy);
                            }
                            catch (Exception ex)
                            {
                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                if (m_BoolLogReport == true)
                                {
                                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                                }

                            }
                        }

                    }

                }
            }
            catch (Exception ex)
            {

                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (m_BoolLogReport == true)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                }

            }
        }

        /// <summary>
        /// Returns true when the message date lies within the enabled bounds: mail reads
        /// MailMessage.Date, mapi reads MapiMessage.DeliveryTime and rdo reads
        /// RDOMail.CreationTime. Any other type string returns true with no check. For the three
        /// known types with neither flag set, no branch assigns the result, so it stays false; an
        /// exception is logged and also gives false.
        /// </summary>
        public bool funToFilterDate(object item, string type)
        {
            bool boolReturn = false;
            try
            {
                if (type == "mail")
                {
                    MailMessage msg = (MailMessage)item;
                    if (m_BoolFilterFrom == true && m_BoolFilterTo == true)
                    {
                        // A CompareTo result at or above zero means on or after the bound.
                        // DateTime.CompareTo compares raw ticks and ignores Kind, so time of day
                        // counts: with m_DateFilterTo at noon, a message from the same afternoon
                        // fails the upper check.
                        if (msg.Date.CompareTo(m_DateFilterFrom) > 0 || msg.Date.CompareTo(m_DateFilterFrom) == 0)
                        {
                            if (msg.Date.CompareTo(m_DateFilterTo) < 0 || msg.Date.CompareTo(m_DateFilterTo) == 0)
                            {
                                boolReturn = true;
                            }
                            else { boolReturn = false; }
                        }
                        else { boolReturn = false; }
                    }
                    else if (m_BoolFilterFrom == true)
                    {
                        if (msg.Date.CompareTo(m_DateFilterFrom) > 0 || msg.Date.CompareTo(m_DateFilterFrom) == 0)
                        {
                            boolReturn = true;
                        }
                        else { boolReturn = false; }
                    }
                    else if (m_BoolFilterTo == true)
                    {
                        if (msg.Date.CompareTo(m_DateFilterTo) < 0 || msg.Date.CompareTo(m_DateFilterTo) == 0)
                        {
                            boolReturn = true;
                        }
                        else { boolReturn = false; }
                    }
                }
                else if (type == "mapi")
                {
                    MapiMessage msg = (MapiMessage)item;
                    if (m_BoolFilterFrom == true && m_BoolFilterTo == true)
                    {
                        if (msg.DeliveryTime.CompareTo(m_DateFilterFrom) > 0 || msg.DeliveryTime.CompareTo(m_DateFilterFrom) == 0)
                        {
                            if (msg.DeliveryTime.CompareTo(m_DateFilterTo) < 0 || msg.DeliveryTime.CompareTo(m_DateFilterTo) == 0)
                            {
                                boolReturn = true;
                            }
                            else { boolReturn = false; }
                        }
                        else { boolReturn = false; }
                    }
                    else if (m_BoolFilterFrom == true)
                    {
                        if (msg.DeliveryTime.CompareTo(m_DateFilterFrom) > 0 || msg.DeliveryTime.CompareTo(m_DateFilterFrom) == 0)
                        {
                            boolReturn = true;
                        }
                        else { boolReturn = false; }
                    }
                    else if (m_BoolFilterTo == true)
                    {

                        if (msg.DeliveryTime.CompareTo(m_DateFilterTo) < 0 || msg.DeliveryTime.CompareTo(m_DateFilterTo) == 0)
                        {
                            boolReturn = true;
                        }
                        else { boolReturn = false; }
                    }
                }
                else if (type == "rdo")
                {
                    // For RDO items the creation time is what gets tested against the bounds.
                    RDOMail msg = (RDOMail)item;
                    if (m_BoolFilterFrom == true && m_BoolFilterTo == true)
                    {
                        if (msg.CreationTime.CompareTo(m_DateFilterFrom) > 0 || msg.CreationTime.CompareTo(m_DateFilterFrom) == 0)
                        {
                            if (msg.CreationTime.CompareTo(m_DateFilterTo) < 0 || msg.CreationTime.CompareTo(m_DateFilterTo) == 0)
                            {
                                boolReturn = true;
                            }
                            else { boolReturn = false; }
                        }
                        else { boolReturn = false; }
                    }
                    else if (m_BoolFilterFrom == true)
                    {
                        if (msg.CreationTime.CompareTo(m_DateFilterFrom) > 0 || msg.CreationTime.CompareTo(m_DateFilterFrom) == 0)
                        {
                            boolReturn = true;
                        }
                        else { boolReturn = false; }
                    }
                    else if (m_BoolFilterTo == true)
                    {

                        if (msg.CreationTime.CompareTo(m_DateFilterTo) < 0 || msg.CreationTime.CompareTo(m_DateFilterTo) == 0)
                        {
                            boolReturn = true;
                        }
                        else { boolReturn = false; }
                    }
                }
                else
                {
                    boolReturn = true;
                }
            } catch (Exception ex){

                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                if (m_BoolLogReport == true)
                {
                    WriteLogOuter(DateTime.Now.ToString() + "___" + ex.Message + "\n______________________________________\n");
                }

            }
            return boolReturn;
        }

        /// <summary>
        /// Converts a byte count to whole gibibytes by three truncating integer divisions:
        /// 3,500,000,000 bytes gives 3,417,968, then 3,337, then 3, so any count under
        /// 1,073,741,824 bytes returns 0.
        /// </summary>
        public long FileSize(long fi)
        {
            return (long)(fi / 1024 / 1024 / 1024);
        }

        private void button2_Click(object sender, EventArgs e)
        {

        }

        private void labelMigratingFolder_Click(object sender, EventArgs e)
        {

        }

        private void label1_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Starts ExportItem on a thread-pool thread once the form loads, so the dialog can paint
        /// and respond while the export runs. The task is neither awaited nor stored, so an
        /// exception escaping ExportItem is not observed here, and any change it makes to this
        /// form's controls must be marshalled back with Invoke or BeginInvoke.
        /// </summary>
        private void Export_Operation_Selected_Load(object sender, EventArgs e)
        {
            Task.Run(() =>
            {
                ExportItem();
            });
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components holds designer-created items such as toolTip1, so disposing it releases
            // them along with the form; the null check covers a form disposed before
            // InitializeComponent created the container.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Export_Operation_Selected));
            this.labelMigratingFolder = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // labelMigratingFolder
            // 
            this.labelMigratingFolder.Location = new System.Drawing.Point(13, 13);
            this.labelMigratingFolder.Name = "labelMigratingFolder";
            this.labelMigratingFolder.Size = new System.Drawing.Size(413, 13);
            this.labelMigratingFolder.TabIndex = 13;
            this.labelMigratingFolder.Text = "Exporting Folder";
            this.labelMigratingFolder.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(183, 84);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 12;
            this.button1.Text = "Cancel";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(13, 62);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(413, 19);
            this.label1.TabIndex = 11;
            this.label1.Text = "Please wait, process is ongoing";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(13, 35);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(413, 23);
            this.progressBar1.TabIndex = 10;
            // 
            // Export_Operation_Selected
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(438, 120);
            this.Controls.Add(this.labelMigratingFolder);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.progressBar1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Export_Operation_Selected";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Export Status";
            this.Load += new System.EventHandler(this.Export_Operation_Selected_Load);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
