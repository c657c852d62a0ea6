/*
 * Renders one mail item of several kinds into a single shared file, Preview.html under
 * m_TempDirectory, so only one preview exists at a time. Each method takes a dynamic item and
 * either converts it with ToMapiMessageItem or uses it directly as a MAPI type. It then lets
 * Aspose.Email (and, for tasks, Aspose.Words) write the HTML, or builds the HTML by hand from
 * fields, passing user text through WebUtility.HtmlEncode. The email and the hand-built methods
 * write only when Preview.html is absent, so the caller must delete an old preview first; the
 * others save straight to the path. Errors go to a top-most message box, sometimes also to
 * WriteLog, and are never thrown back to the caller.
 */
using Aspose.Email.Mapi;
using Aspose.Words;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        /// <summary>
        /// Converts the item with ToMapiMessageItem and saves it as HTML with the header block and
        /// calendar-event rendering. When Preview.html already exists nothing is written and the
        /// earlier preview stays on disk.
        /// </summary>
        public void previewEmail(dynamic msg)
        {
            try
            {
                MapiMessage convertmsg = msg.ToMapiMessageItem();
                string path = m_TempDirectory + "\\Preview.html";

                if (!File.Exists(path))
                {
                    convertmsg.Save(path, new Aspose.Email.HtmlSaveOptions
                    {
                        HtmlFormatOptions = Aspose.Email.HtmlFormatOptions.WriteHeader | Aspose.Email.HtmlFormatOptions.RenderCalendarEvent
                    });
                }
            }
            catch (Exception ex)
            {
                // The error is only shown, not rethrown, so the caller cannot tell from this
                // method whether a preview was produced.
                TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Saves the item twice: first as a Unicode MSG file, tempView.msg, then as HTML with the
        /// header, calendar event and task fields. Unlike previewEmail, the HTML save goes ahead
        /// whether or not Preview.html exists.
        /// </summary>
        public void previewCalendar(dynamic msg)
        {
            try
            {
                Stream ms = new MemoryStream();

                // The MSG copy is written before the HTML, so if this first save throws, no HTML
                // is attempted and the catch below decides what the user sees.
                msg.Save(m_TempDirectory + "\\tempView.msg", Aspose.Email.SaveOptions.DefaultMsgUnicode);
                string path = m_TempDirectory + "\\Preview.html";

                var htmlSaveOption = new Aspose.Email.HtmlSaveOptions();
                htmlSaveOption.HtmlFormatOptions = Aspose.Email.HtmlFormatOptions.WriteHeader | Aspose.Email.HtmlFormatOptions.RenderCalendarEvent | Aspose.Email.HtmlFormatOptions.RenderTaskFields;
                // SaveToFile makes the library write embedded resources as separate files next to
                // the HTML instead of inlining them.
                htmlSaveOption.ResourceRenderingMode = Aspose.Email.ResourceRenderingMode.SaveToFile;

                msg.Save(path, htmlSaveOption);
            }
            catch (Exception ex)
            {
                // Logging or writing the placeholder can fail too; the inner catch swallows that
                // so this handler itself never throws.
                try
                {
                    // A message containing "Invalid" is treated as an item that cannot be
                    // rendered: it is logged and a placeholder page is written instead of showing
                    // an error. Any other message goes to the user.
                    if (ex.Message.Contains("Invalid"))
                    {
                        // Log entry layout: local timestamp, "___", message, newline, stack trace,
                        // then a separator line and blank lines.
                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                        string path = m_TempDirectory + "\\Preview.html";

                        // The placeholder is only written when no Preview.html exists, so an
                        // existing file at that path is left as it is.
                        if (!File.Exists(path))
                        {
                            StreamWriter fc = new StreamWriter(path);

                            string strHTML = "<!DOCTYPE html><html><body>Currently this item can not be previewed.</body></html>";
                            fc.WriteLine(strHTML);
                            fc.Close();
                        }
                    }
                    else
                    {
                        TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                catch (Exception ex1)
                {

                }
            }
        }

        /// <summary>
        /// Converts a task through three formats. The item is saved as Unicode MSG into memory and
        /// reloaded as a MapiMessage. That message is saved as MHT with task fields and header, and
        /// Aspose.Words loads the MHT and saves it as HTML over Preview.html.
        /// </summary>
        public void previewTask(dynamic msg)
        {
            try
            {
                // The conversion result must be a MapiTask; otherwise the cast throws and the
                // catch shows the error before anything is written.
                MapiTask convertmsg = msg.ToMapiMessageItem();

                MemoryStream ms = new MemoryStream();
                string path = m_TempDirectory + "\\Preview.html";

                msg.Save(ms, Aspose.Email.SaveOptions.DefaultMsgUnicode);
                // Save leaves the stream at its end; rewinding to 0 lets MapiMessage.Load read the
                // MSG from its start.
                ms.Position = 0;
                MapiMessage msg3 = MapiMessage.Load(ms);
                MemoryStream outlook = new MemoryStream();
                var htmlSaveOption = new Aspose.Email.MhtSaveOptions();
                // RenderTaskFields adds the task fields to the MHT, and WriteHeader adds the
                // message header block.
                htmlSaveOption.MhtFormatOptions = Aspose.Email.MhtFormatOptions.RenderTaskFields | Aspose.Email.MhtFormatOptions.NoEncodeCharacters | Aspose.Email.MhtFormatOptions.WriteHeader;
                htmlSaveOption.PreserveOriginalBoundaries = true;
                msg3.Save(outlook, htmlSaveOption);
                // Same rewind for the MHT stream, so Aspose.Words reads from the first byte.
                outlook.Position = 0;
                Aspose.Words.Document doc = new Aspose.Words.Document(outlook);
                // Aspose.Words writes the HTML whether or not Preview.html already exists.
                doc.Save(path, Aspose.Words.SaveFormat.Html);
            }
            catch (Exception ex)
            {
                TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The dynamic item is assigned directly to MapiMessage, so the runtime binder checks its
        /// type. A non-MapiMessage throws and ends in the message box. The save adds vCard details
        /// to the header.
        /// </summary>
        public void previewContact(dynamic msg)
        {
            try
            {
                MapiMessage convertmsg = msg;
                string path = m_TempDirectory + "\\Preview.html";

                convertmsg.Save(path, new Aspose.Email.HtmlSaveOptions()
                {
                    HtmlFormatOptions = Aspose.Email.HtmlFormatOptions.WriteHeader | Aspose.Email.HtmlFormatOptions.RenderVCardInfo
                });
            }
            catch (Exception ex)
            {
                TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Same direct MapiMessage assignment as previewContact, rendered with the header and
        /// calendar-event options and with resources written as separate files. Failures are logged
        /// before being shown.
        /// </summary>
        public void previewJournal(dynamic msg)
        {
            try
            {
                MapiMessage convertmsg = msg;

                convertmsg.Save(m_TempDirectory + "\\Preview.html", new Aspose.Email.HtmlSaveOptions
                {
                    ResourceRenderingMode = Aspose.Email.ResourceRenderingMode.SaveToFile,
                    HtmlFormatOptions = Aspose.Email.HtmlFormatOptions.WriteHeader | Aspose.Email.HtmlFormatOptions.RenderCalendarEvent
                });
            }
            catch (Exception ex)
            {
                try
                {
                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception ex1)
                {

                }
            }
        }

        /// <summary>
        /// Builds the distribution-list HTML by hand: a head block, the list name and a "Members"
        /// heading, then a two-column table with one row per member (name, address), closing tags,
        /// and finally the item's BodyHtml.
        /// </summary>
        public void previewDistList(dynamic msg)
        {
            try
            {
                string path = m_TempDirectory + "\\Preview.html";
                MapiDistributionList convertmsg = msg.ToMapiMessageItem();
                if (!File.Exists(path))
                {
                    TextWriter tw = new StreamWriter(path);

                    // Fixed head markup written first, before any field is read.
                    string str =  "<HTML><HEAD>\n<META content=\"text/html; charset=UTF-8\" http - equiv = Content-Type>\n<META name=GENERATOR content=\"MSHTML 11.00.10570.1001\"></HEAD>";
                    tw.WriteLine(str);

                    // The name line, the "Members" heading and the opening table tags are written
                    // only when DisplayName is set. Member rows and the closing tags below are
                    // written either way.
                    if (convertmsg.DisplayName != null)
                    {
                        string DisplayNameHTML = "<BODY><B>Distribution List Name:<SPAN style=\"mso - tab - count: 1\">&nbsp;&nbsp;</SPAN></B>" + WebUtility.HtmlEncode(convertmsg.DisplayName) + "<BR>";
                        tw.WriteLine(DisplayNameHTML);
                        tw.WriteLine("<P><B> Members:</B>");
                        tw.WriteLine("<P>\n<TABLE cellSpacing=0 cellPadding=4 border=0>\n<TBODY>\n");

                    }

                    // A null Members collection skips the rows but still writes the closing tags.
                    if (convertmsg.Members != null)
                    {
                        foreach (MapiDistributionListMember member in convertmsg.Members)
                        {
                            // Empty defaults keep HtmlEncode fed with a string for members lacking
                            // a name or address. For example, a member named "A & B" with no
                            // address gives a row with "A &amp; B" and an empty second cell.
                            string displaymember = "";
                            string emaillmember = "";

                            if (member.DisplayName != null)
                            {
                                displaymember = member.DisplayName;
                            }
                            if (member.EmailAddress != null)
                            {
                                emaillmember = member.EmailAddress;
                            }
                            string NameHTML = "<TR>\n<TD> " + WebUtility.HtmlEncode(displaymember) + "&nbsp;&nbsp;&nbsp;</TD>\n<TD> " + WebUtility.HtmlEncode(emaillmember) + "</TD></TR>";
                            tw.WriteLine(NameHTML);
                        }
                    }

                    string strng2 = "</TBODY></TABLE><BR><!-- header end --><!-- Converted from text/plain format --></P></BODY></HTML>";
                    tw.WriteLine(strng2);

                    // BodyHtml is appended after the closing HTML tag rather than inside the body.
                    if (convertmsg.BodyHtml != null)
                    {
                        tw.WriteLine(convertmsg.BodyHtml);
                    }
                    // Close flushes the buffered writer to disk; the preview file is only complete
                    // after this call.
                    tw.Close();
                }
            }
            catch (Exception ex)
            {
                try
                {
                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception ex1)
                {

                }
            }
        }


        /// <summary>
        /// Alternate hand-built layout for distribution lists. It uses CSS classes headerLineTitle
        /// and headerLineText for label/value lines and shows display name, subject and one
        /// "Member" line per named member. Member addresses are not shown.
        /// </summary>
        public void previewDistList_Testreverse(dynamic msg)
        {
            try
            {
                string path = m_TempDirectory + "\\Preview.html";
                MapiDistributionList convertmsg = msg.ToMapiMessageItem();
                if (!File.Exists(path))
                {
                    TextWriter tw = new StreamWriter(path);
                    // The style block defines the label and value classes for screen and print;
                    // pageHeader is hidden on screen and shown when printing.
                    string str = "<html><head><meta charset=\"utf-8\"><style type=\"text/css\">h4{text-align: left;}@media screen {.headerLineTitle{width:1.5in;display:inline-block;margin:0in;margin-bottom:.0001pt;font-size:11.0pt;font-family:\"Calibri\",\"sans - serif\";font-weight:bold;}.headerLineText{display:inline;margin:0in;margin-bottom:.0001pt;font-size:11.0pt;font-family:\"Calibri\",\"sans - serif\";font-weight:normal;}.pageHeader{font-size:14.0pt;font-family:\"Calibri\",\"sans - serif\";font-weight:bold;visibility:hidden;display:none;}}@media print{.headerLineTitle{width:1.5in;display:inline-block;margin:0in;margin-bottom:.0001pt;font-size:11.0pt;font-family:\"Calibri\",\"sans - serif\";font-weight:bold;}.headerLineText{display:inline;margin:0in;margin-bottom:.0001pt;font-size:11.0pt;font-family:\"Calibri\",\"sans - serif\";font-weight:normal;} .pageHeader {font-size:14.0pt;font-family:\"Calibri\",\"sans - serif\";font-weight:bold;visibility:visible;display:block; }}</style></head><body>";
                    tw.WriteLine(str);

                    if (convertmsg.DisplayName != null)
                    {
                        string DisplayNameHTML = "<span class='headerLineTitle'>Display Name:</span><span class='headerLineText'>" + WebUtility.HtmlEncode(convertmsg.DisplayName) + "</span><br/>";
                        tw.WriteLine(DisplayNameHTML);
                    }
                    if (convertmsg.Subject != null)
                    {
                        string SubjectHTML = "<span class='headerLineTitle'>Subject:</span><span class='headerLineText'>" + WebUtility.HtmlEncode(convertmsg.Subject) + "</span><br/>";
                        tw.WriteLine(SubjectHTML);
                    }
                    // Members is read here without a null check; a null collection throws and ends
                    // in the catch, which logs and shows the error.
                    if (convertmsg.Members.Count > 0)
                    {
                        foreach (MapiDistributionListMember member in convertmsg.Members)
                        {
                            // Members without a display name are skipped entirely, so the member
                            // lines can number fewer than Members.Count.
                            if (member.DisplayName != null)
                            {
                                string DisplayNameHTML = "<span class='headerLineTitle'>Member :</span><span class='headerLineText'>" + WebUtility.HtmlEncode(member.DisplayName) + "</span><br/>";
                                tw.WriteLine(DisplayNameHTML);
                            }
                        }
                    }
                    string strng2 = "</body></html>";
                    tw.WriteLine(strng2);

                    // As in previewDistList, BodyHtml follows the closing HTML tag.
                    if (convertmsg.BodyHtml != null)
                    {
                        tw.WriteLine(convertmsg.BodyHtml);
                    }
                    tw.Close();
                }
            }
            catch (Exception ex)
            {
                try
                {
                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception ex1)
                {

                }
            }
        }

/// <summary>
/// Builds a calendar preview by hand with the same label/value styling. It shows subject, location,
/// start and end dates, a recurrence flag and the organizer, then appends BodyHtml. It writes only
/// when Preview.html is absent.
/// </summary>
public void previewCalendar_TestReverse(dynamic msg)
        {
            try
            {
                MapiCalendar convertmsg = msg.ToMapiMessageItem();

                string path = m_TempDirectory + "\\Preview.html";
                if (!File.Exists(path))
                {
                    TextWriter tw = new StreamWriter(path);

                    string str = "<html><head><meta charset=\"utf-8\"><style type=\"text/css\">h4{text-align: left;}@media screen {.headerLineTitle{width:1.5in;display:inline-block;margin:0in;margin-bottom:.0001pt;font-size:11.0pt;font-family:\"Calibri\",\"sans - serif\";font-weight:bold;}.headerLineText{display:inline;margin:0in;margin-bottom:.0001pt;font-size:11.0pt;font-family:\"Calibri\",\"sans - serif\";font-weight:normal;}.pageHeader{font-size:14.0pt;font-family:\"Calibri\",\"sans - serif\";font-weight:bold;visibility:hidden;display:none;}}@media print{.headerLineTitle{width:1.5in;display:inline-block;margin:0in;margin-bottom:.0001pt;font-size:11.0pt;font-family:\"Calibri\",\"sans - serif\";font-weight:bold;}.headerLineText{display:inline;margin:0in;margin-bottom:.0001pt;font-size:11.0pt;font-family:\"Calibri\",\"sans - serif\";font-weight:normal;} .pageHeader {font-size:14.0pt;font-family:\"Calibri\",\"sans - serif\";font-weight:bold;visibility:visible;display:block; }}</style></head><body>";
                    tw.WriteLine(str);

                    if (convertmsg.Subject != null)
                    {
                        string SubjectHTML = "<span class='headerLineTitle'>Subject:</span><span class='headerLineText'>" + WebUtility.HtmlEncode(convertmsg.Subject) + "</span><br/>";
                        tw.WriteLine(SubjectHTML);
                    }

                    if (convertmsg.Location != null)
                    {
                        string LocHTML = "<span class='headerLineTitle'>Location:</span><span class='headerLineText'>" + WebUtility.HtmlEncode(convertmsg.Location) + "</span><br/>";
                        tw.WriteLine(LocHTML);
                    }

                    // ToLongDateString returns a non-null string, so the start-date line, like the
                    // end-date line below, is written for every item in the current culture's long
                    // date format.
                    if (convertmsg.StartDate.ToLongDateString() != null)
                    {
                        string startdateHTML = "<span class='headerLineTitle'>Start Date:</span><span class='headerLineText'>" + convertmsg.StartDate.ToLongDateString() + "</span><br/>";
                        tw.WriteLine(startdateHTML);
                    }

                    if (convertmsg.EndDate.ToLongDateString() != null)
                    {
                        string enddateHTML = "<span class='headerLineTitle'>End Date:</span><span class='headerLineText'>" + convertmsg.EndDate.ToLongDateString() + "</span><br/>";
                        tw.WriteLine(enddateHTML);
                    }

                    // Any non-null Recurrence shows "Yes"; the pattern itself is not rendered.
                    if (convertmsg.Recurrence != null)
                    {
                        string reccuredateHTML = "<span class='headerLineTitle'>Reccurence:</span><span class='headerLineText'> Yes </span><br/>";
                        tw.WriteLine(reccuredateHTML);
                    }
                    else
                    {
                        string reccuredateHTML = "<span class='headerLineTitle'>Reccurence:</span><span class='headerLineText'> None </span><br/>";
                        tw.WriteLine(reccuredateHTML);
                    }

                    // The organizer's display name is preferred; when it is null the e-mail
                    // address is shown instead, and with no organizer the line is omitted.
                    if (convertmsg.Organizer != null)
                    {
                        if (convertmsg.Organizer.DisplayName != null)
                        {
                            string OrgHTML = "<span class='headerLineTitle'>Organizer:</span><span class='headerLineText'>" + WebUtility.HtmlEncode(convertmsg.Organizer.DisplayName) + "</span><br/>";
                            tw.WriteLine(OrgHTML);
                        }
                        else
                        {
                            string OrgHTML = "<span class='headerLineTitle'>Organizer:</span><span class='headerLineText'>" + WebUtility.HtmlEncode(convertmsg.Organizer.EmailAddress) + "</span><br/>";
                            tw.WriteLine(OrgHTML);
                        }
                    }

                    string closetag = "</body></html>";
                    tw.WriteLine(closetag);

                    if (convertmsg.BodyHtml != null)
                    {

                        tw.WriteLine(convertmsg.BodyHtml);
                    }

                    tw.Close();
                }
            }
            catch (Exception ex)
            {
                // Errors here are shown but not logged, unlike the distribution-list methods.
                TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
