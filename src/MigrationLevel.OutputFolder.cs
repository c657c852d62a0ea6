/*
 * Works out and creates the output folder for an extraction run and returns the path to use, or an
 * empty string when the item-count rule skips it or every attempt fails. The single method first
 * picks the empty-folder flag for the current mode from MainFormCustom.m_Choosed. It then cleans
 * the requested path, creates it, and adds a numbered suffix if the cleaned path already exists.
 * On failure it logs through WriteLog and retries twice, first with a \\?\ prefix and then with
 * the result of funToLongPathPrefix. Any exception that escapes those retries is swallowed, so
 * callers must treat an empty result as "no folder".
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Aspose.Cells;
using Aspose.Words;
using BelsaNor;

namespace BelsaNor
{
    public partial class MigrationLevel : System.Windows.Forms.Form
    {
        /// <summary>
        /// Returns the folder path the caller should write into. iTotal only matters when the
        /// empty-folder flag is set: then a count of zero or less makes the method return ""
        /// without touching the disk.
        /// </summary>
        public string strToCreateDirectory(string strDownload, int iTotal)
        {
            // Stays empty unless one of the branches below reaches its assignment, so every early
            // exit and swallowed failure yields "".
            string strPass = "";
            try
            {
                // On Windows DirectorySeparatorChar is itself a backslash, so this changes nothing
                // there. Where the separator is '/', it turns each '\' into '/'.
                strDownload = strDownload.Replace('\\', System.IO.Path.DirectorySeparatorChar);

                // The mode string selects which flag applies:
                // ExtractEmailAddresses.m_BoolEmptyFolder for "Email", otherwise
                // ExtractAttachments.m_BoolEmptyFolder. When the chosen flag is true, a folder is
                // made only for a positive count. When it is false, the else branch below creates
                // the folder regardless of iTotal.
                if (MainFormCustom.m_Choosed == "Email" ? ExtractEmailAddresses.m_BoolEmptyFolder : ExtractAttachments.m_BoolEmptyFolder)
                {
                    // With the flag set and iTotal of 0, no branch assigns strPass, so the method
                    // returns "" and no folder is created.
                    if (iTotal > 0)
                    {
                        // A path that already exists is returned unchanged by the else branch
                        // further down, with no cleanup and no suffix.
                        if (!System.IO.Directory.Exists(strDownload))
                        {
                            try
                            {
                                // Removes a dot that sits just before a separator. For example
                                // "C:\Out\Name.\Sub" becomes "C:\Out\Name\Sub". The loop repeats
                                // because "..\" only collapses to "\" over two passes.
                                while (strDownload.Contains(".\\"))
                                {
                                    strDownload = strDownload.Replace(".\\", "\\");
                                }

                                // Trailing dots are stripped as well, so "C:\Out\Report..."
                                // becomes "C:\Out\Report".
                                strDownload = strDownload.TrimEnd('.');

                                // VERY CRITICAL: Added this to fix errors.
                                foreach (char c in System.IO.Path.GetInvalidPathChars())
                                {
                                    // Every character the runtime reports as invalid in a path is
                                    // replaced with '_'. The same sanitising step is repeated in
                                    // each retry below.
                                    if (strDownload.Contains(c))
                                    {
                                        strDownload = strDownload.Replace(c, '_');
                                    }
                                }


                                // The existence test is repeated because cleanup can turn a
                                // missing name into one that already exists, for example
                                // "C:\Out\A." into the existing "C:\Out\A".
                                if (!System.IO.Directory.Exists(strDownload))
                                {
                                    System.IO.Directory.CreateDirectory(strDownload);
                                }
                                else
                                {
                                    // Keeps the cleaned base name so that each suffix is appended
                                    // to the base, not to the previous attempt.
                                    string m_StrTempDirectory = strDownload;

                                    int count = 0;
                                    // new name is: MyDirectory(0)
                                    while (System.IO.Directory.Exists(strDownload))
                                    {
                                        // The suffix counts from zero. If "C:\Out\A" and
                                        // "C:\Out\A(0)" both exist, the loop stops at
                                        // "C:\Out\A(1)", which is then created.
                                        strDownload = m_StrTempDirectory + "(" + count.ToString() + ")";
                                        count++;
                                    }
                                    System.IO.Directory.CreateDirectory(strDownload);

                                }



                                // Only reached if creation did not throw, so the returned path
                                // exists at this point.
                                strPass = strDownload;
                            }
                            catch (Exception ex)
                            {
                                // The log entry is the current time, "___", the message and the
                                // stack trace, followed by a separator line and blank lines. Every
                                // catch in these methods uses the same layout.
                                WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n" + "\n" + "\n");

                                // The check matches the exception text exactly. Only a failure
                                // with this message skips the retries and leaves the result as "".
                                // Any other text, including the same error in another wording,
                                // goes on to the prefixed retry.
                                if (!ex.Message.Equals("Illegal characters in path."))
                                {
                                    try
                                    {
                                        string newFilePath = "";
                                        // The C# literal "\\\\?\\" is the four characters \\?\,
                                        // the Windows prefix for extended-length paths.
                                        string formattedString = "\\\\?\\";

                                        // The prefix is added only once, so a path that already
                                        // carries it is used as it stands.
                                        if (strDownload.Contains(formattedString))
                                        {
                                            newFilePath = strDownload;
                                        }
                                        else
                                        {
                                            newFilePath = formattedString + strDownload;
                                        }

                                        // VERY CRITICAL: Added this to fix errors.
                                        foreach (char c in System.IO.Path.GetInvalidPathChars())
                                        {
                                            if (newFilePath.Contains(c))
                                            {
                                                newFilePath = newFilePath.Replace(c, '_');
                                            }
                                        }

                                        // This uses the same create-or-suffix rule as above, now
                                        // applied to the prefixed path. A suffix such as "(0)"
                                        // goes after the full prefixed name.
                                        if (!System.IO.Directory.Exists(newFilePath))
                                        {
                                            System.IO.Directory.CreateDirectory(newFilePath);
                                        }
                                        else
                                        {
                                            string m_StrTempDirectory = newFilePath;

                                            int count = 0;
                                            // new name is: MyDirectory(0)
                                            while (System.IO.Directory.Exists(newFilePath))
                                            {
                                                newFilePath = m_StrTempDirectory + "(" + count.ToString() + ")";
                                                count++;
                                            }
                                            System.IO.Directory.CreateDirectory(newFilePath);

                                        }


                                        // On this path the returned string keeps the \\?\ prefix,
                                        // and callers receive it in that form.
                                        strPass = newFilePath;
                                    }
                                    catch (Exception ex2)
                                    {

                                        // This is the second failure. It is logged the same way
                                        // before the last attempt, which builds the path with
                                        // funToLongPathPrefix.
                                        WriteLog(System.DateTime.Now.ToString() + "___" + ex2.Message + "\n" + ex2.StackTrace + "\n" + "______________________________________" + "\n" + "\n" + "\n");

                                        string newFilePath = ex2.Message;
                                        // "A UNC name was passed when a drive was expected. "
                                        string formattedString = "";

                                        // Any \\?\ already in the path is removed first, so that
                                        // funToLongPathPrefix receives a plain path and the prefix
                                        // does not appear twice.
                                        if (strDownload.Contains("\\\\?\\"))
                                        {
                                            strDownload = strDownload.Replace("\\\\?\\", "");
                                            formattedString = funToLongPathPrefix(strDownload);
                                        }
                                        else
                                        {
                                            formattedString = funToLongPathPrefix(strDownload);
                                        }

                                        // VERY CRITICAL: Added this to fix errors.
                                        foreach (char c in System.IO.Path.GetInvalidPathChars())
                                        {
                                            if (formattedString.Contains(c))
                                            {
                                                formattedString = formattedString.Replace(c, '_');
                                            }
                                        }

                                        // This is the last attempt. If creation throws here, the
                                        // exception leaves this catch and reaches the outermost
                                        // catch, and the method returns "".
                                        if (!System.IO.Directory.Exists(formattedString))
                                        {
                                            System.IO.Directory.CreateDirectory(formattedString);
                                        }
                                        else
                                        {
                                            string m_StrTempDirectory = formattedString;

                                            int count = 0;
                                            // new name is: MyDirectory(0)
                                            while (System.IO.Directory.Exists(formattedString))
                                            {
                                                formattedString = m_StrTempDirectory + "(" + count.ToString() + ")";
                                                count++;
                                            }
                                            System.IO.Directory.CreateDirectory(formattedString);
                                        }


                                        // The result is whatever form funToLongPathPrefix
                                        // produced, plus a suffix if one was needed.
                                        strPass = formattedString;
                                    }

                                }
                            }
                        }
                        else
                        {

                            // The folder already existed, so it is reused as given and files may
                            // be added beside existing content.
                            strPass = strDownload;
                        }
                    }
                }
                else
                {
                    // With the empty-folder flag off, the same cleanup, create and fallback
                    // sequence runs without the item-count condition.
                    if (!System.IO.Directory.Exists(strDownload))
                    {
                        try
                        {

                            // Dot-before-separator removal, the same as in the flagged branch:
                            // "C:\A.\B" becomes "C:\A\B".
                            while (strDownload.Contains(".\\"))
                            {
                                strDownload = strDownload.Replace(".\\", "\\");
                            }

                            strDownload = strDownload.TrimEnd('.');
                            // VERY CRITICAL: Added this to fix errors.
                            foreach (char c in System.IO.Path.GetInvalidPathChars())
                            {
                                if (strDownload.Contains(c))
                                {
                                    strDownload = strDownload.Replace(c, '_');
                                }
                            }


                            // After cleanup the name may collide with an existing folder. In that
                            // case the loop below picks the first free "(n)" suffix.
                            if (!System.IO.Directory.Exists(strDownload))
                            {
                                System.IO.Directory.CreateDirectory(strDownload);
                            }
                            else
                            {
                                string m_StrTempDirectory = strDownload;

                                int count = 0;
                                // new name is: MyDirectory(0)
                                while (System.IO.Directory.Exists(strDownload))
                                {
                                    // For example, with "D:\Mail" and "D:\Mail(0)" present, the
                                    // loop tries "(0)", then "(1)", and creates "D:\Mail(1)".
                                    strDownload = m_StrTempDirectory + "(" + count.ToString() + ")";
                                    count++;
                                }
                                System.IO.Directory.CreateDirectory(strDownload);

                            }


                            strPass = strDownload;
                        }
                        catch (Exception ex)
                        {
                            WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n" + "______________________________________" + "\n" + "\n" + "\n");

                            // The exact-text comparison from the flagged branch applies here too.
                            // Only that message ends the attempt without a retry.
                            if (!ex.Message.Equals("Illegal characters in path."))
                            {
                                try
                                {
                                    string newFilePath = "";
                                    string formattedString = "\\\\?\\";

                                    if (strDownload.Contains(formattedString))
                                    {
                                        newFilePath = strDownload;
                                    }
                                    else
                                    {
                                        // Prepends \\?\ unless the path already contains it.
                                        newFilePath = formattedString + strDownload;
                                    }

                                    // VERY CRITICAL: Added this to fix errors.
                                    foreach (char c in System.IO.Path.GetInvalidPathChars())
                                    {
                                        if (newFilePath.Contains(c))
                                        {
                                            newFilePath = newFilePath.Replace(c, '_');
                                        }
                                    }

                                    if (!System.IO.Directory.Exists(newFilePath))
                                    {
                                        System.IO.Directory.CreateDirectory(newFilePath);
                                    }
                                    else
                                    {
                                        string m_StrTempDirectory = newFilePath;

                                        int count = 0;
                                        // new name is: MyDirectory(0)
                                        while (System.IO.Directory.Exists(newFilePath))
                                        {
                                            newFilePath = m_StrTempDirectory + "(" + count.ToString() + ")";
                                            count++;
                                        }
                                        System.IO.Directory.CreateDirectory(newFilePath);

                                    }


                                    // The prefixed path, possibly with a suffix, becomes the
                                    // result.
                                    strPass = newFilePath;
                                }
                                catch (Exception ex2)
                                {

                                    WriteLog(System.DateTime.Now.ToString() + "___" + ex2.Message + "\n" + ex2.StackTrace + "\n" + "______________________________________" + "\n" + "\n" + "\n");

                                    string newFilePath = ex2.Message;
                                    // "A UNC name was passed when a drive was expected. "
                                    string formattedString = "";

                                    if (strDownload.Contains("\\\\?\\"))
                                    {
                                        // The existing prefix is removed so that
                                        // funToLongPathPrefix can add its own form.
                                        strDownload = strDownload.Replace("\\\\?\\", "");
                                        formattedString = funToLongPathPrefix(strDownload);
                                    }
                                    else
                                    {
                                        formattedString = funToLongPathPrefix(strDownload);
                                    }

                                    // VERY CRITICAL: Added this to fix errors.
                                    foreach (char c in System.IO.Path.GetInvalidPathChars())
                                    {
                                        if (formattedString.Contains(c))
                                        {
                                            formattedString = formattedString.Replace(c, '_');
                                        }
                                    }

                                    // A throw from this creation escapes to the outer catch, and
                                    // the method then returns "".
                                    if (!System.IO.Directory.Exists(formattedString))
                                    {
                                        System.IO.Directory.CreateDirectory(formattedString);
                                    }
                                    else
                                    {
                                        string m_StrTempDirectory = formattedString;

                                        int count = 0;
                                        // new name is: MyDirectory(0)
                                        while (System.IO.Directory.Exists(formattedString))
                                        {
                                            formattedString = m_StrTempDirectory + "(" + count.ToString() + ")";
                                            count++;
                                        }
                                        System.IO.Directory.CreateDirectory(formattedString);
                                    }


                                    strPass = formattedString;
                                }
                            }
                        }
                    }
                    else
                    {
                        // The existing folder is returned as given, which matches the flagged
                        // branch.
                        strPass = strDownload;
                    }
                }



            }
            catch (Exception)
            {
            }
            // Returns "" when the count rule skipped creation, the text check stopped the retries,
            // or an exception reached the outer catch. Otherwise it returns the path that exists.
            return strPass;
        }
    }
}
