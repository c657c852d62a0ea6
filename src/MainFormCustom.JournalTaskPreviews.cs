/*
 * Builds an HTML preview of a journal item or a task in Preview.html under m_TempDirectory. For a
 * journal item, Aspose.Email's own HTML export does the work. For a task, the page is written line
 * by line: a styled head, header rows for subject, status, dates and recurrence, then the stored
 * HTML body. Both methods take a dynamic argument, so an object of the wrong runtime type fails
 * inside the try block and reaches the error message box rather than the caller.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;

using Aspose.Email.Mapi;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        /// <summary>
        /// Exports the given MAPI message as HTML to the shared preview path.
        /// </summary>
        public void previewJournal_TestReverse(dynamic msg)
        {

            try
            {
                // Assigning the dynamic argument to MapiMessage converts it at run time; an object
                // that is not a MapiMessage throws here and lands in the catch below.
                MapiMessage msgTest = msg;


                // DefaultHtml supplies the baseline option set, which the next lines adjust;
                // SaveToFile writes resources such as images as separate files rather than
                // embedding them in the HTML.
                Aspose.Email.HtmlSaveOptions htmlSaveOptionsMode = Aspose.Email.SaveOptions.DefaultHtml;

                htmlSaveOptionsMode.ResourceRenderingMode = Aspose.Email.ResourceRenderingMode.SaveToFile;

                // The two flags are OR-ed, so the output gets the message header block and, for
                // items that carry a calendar event, a rendering of that event.
                htmlSaveOptionsMode.HtmlFormatOptions = Aspose.Email.HtmlFormatOptions.WriteHeader | Aspose.Email.HtmlFormatOptions.RenderCalendarEvent;




                msgTest.Save(m_TempDirectory + "\\Preview.html", htmlSaveOptionsMode);



            }
            catch (Exception ex)
            {
                // Logging and the message box are themselves guarded, so a failure while reporting
                // the error is swallowed and never escapes the preview call.
                try
                {

                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");

                    TopMostMessageBox.Show(ex.Message, "Fabrikam EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);

                }
                catch (Exception)
                {
                }

            }

        }




        /// <summary>
        /// Writes a task preview page by hand, but only when Preview.html does not exist yet; an
        /// existing file is left untouched and nothing is written.
        /// </summary>
        public void previewTask_TestReverse(dynamic msg)
        {

            try
            {
                // ToMapiMessageItem is called through dynamic binding and its result is cast to
                // MapiTask; a non-task item makes the cast throw InvalidCastException, which the
                // catch shows as a message box.
                MapiTask task = (MapiTask)msg.ToMapiMessageItem();


                string file = m_TempDirectory + "\\Preview.html";

                if (!File.Exists(file))
                {

                    TextWriter tw = new StreamWriter(file);


                    // Screen styles hide the pageHeader class and print styles show it, so an
                    // element using it appears only on paper; the header label and text classes
                    // are the same in both media.
                    string text = @"<html><head><meta charset=""utf-8""><style type=""text/css"">h4{text-align: left;}@media screen {" +
                        @".headerLineTitle{width:1.5in;display:inline-block;margin:0in;margin-bottom:.0001pt;font-size:11.0pt;font-family:""Calibri"",""sans - serif"";font-weight:bold;}.headerLineText{display:inline;margin:0in;margin-bottom:.0001pt;font-size:11.0pt;font-family:""Calibri"",""sans - serif"";font-weight:normal;}" +
                        @".pageHeader{font-size:14.0pt;font-family:""Calibri"",""sans - serif"";font-weight:bold;visibility:hidden;display:none;}}" +
                        @"@media print{.headerLineTitle{width:1.5in;display:inline-block;margin:0in;margin-bottom:.0001pt;font-size:11.0pt;font-family:""Calibri"",""sans - serif"";font-weight:bold;}.headerLineText{display:inline;margin:0in;margin-bottom:.0001pt;font-size:11.0pt;font-family:""Calibri"",""sans - serif"";font-weight:normal;} " +
                        @".pageHeader {font-size:14.0pt;font-family:""Calibri"",""sans - serif"";font-weight:bold;visibility:visible;display:block; }}</style></head><body>";




                    tw.WriteLine(text);



                    if (task.Subject != null)
                        {
                            // The subject is HTML-encoded because it is plain text placed inside
                            // markup; a subject such as A<B would otherwise open a tag.
                            string Subjectline = "<span class='headerLineTitle'>Subject:</span><span class='headerLineText'>" + WebUtility.HtmlEncode(task.Subject) + "</span><br/>";

                            tw.WriteLine(Subjectline);
                        }





                    // Only these five statuses get a row; any other status value writes no Status
                    // line at all.
                    if (task.Status == MapiTaskStatus.NotStarted)
                    {
                        string Statusline = @"<span class='headerLineTitle'>Status:</span><span class='headerLineText'> NotStarted </span><br/>";

                        tw.WriteLine(Statusline);

                    }


                    else if (task.Status == MapiTaskStatus.Complete)
                    {
                        string Statusline = @"<span class='headerLineTitle'>Status:</span><span class='headerLineText'> Complete </span><br/>";

                        tw.WriteLine(Statusline);

                    }

                    else if (task.Status == MapiTaskStatus.InProgress)

                    {
                        string Statusline = @"<span class='headerLineTitle'>Status:</span><span class='headerLineText'> InProgress </span><br/>";

                        tw.WriteLine(Statusline);

                    }

                    else if (task.Status == MapiTaskStatus.Waiting)
                    {
                        string Statusline = @"<span class='headerLineTitle'>Status:</span><span class='headerLineText'> Waiting </span><br/>";

                        tw.WriteLine(Statusline);

                    }


                    else if (task.Status == MapiTaskStatus.Deferred)
                    {
                        string Statusline = @"<span class='headerLineTitle'>Status:</span><span class='headerLineText'> Deferred </span><br/>";

                        tw.WriteLine(Statusline);

                    }




                    // DateTime.MinValue marks an unset date, so its row is skipped; set dates
                    // print with ToLongDateString in the current culture, without a time.
                    if (task.StartDate != DateTime.MinValue)
                    {
                        string StartLine = "<span class='headerLineTitle'>Start Date:</span><span class='headerLineText'>" + task.StartDate.ToLongDateString() + "</span><br/>";

                        tw.WriteLine(StartLine);
                    }

                    if (task.DueDate != DateTime.MinValue)
                    {
                        // The due date appears on the page under the label End Date.
                        string DueLine = "<span class='headerLineTitle'>End Date:</span><span class='headerLineText'>" + task.DueDate.ToLongDateString() + "</span><br/>";

                        tw.WriteLine(DueLine);
                    }



                    // Any non-null Recurrence object prints Yes, without describing the pattern.
                    if (task.Recurrence != null)
                    {
                        string RecLine = @"<span class='headerLineTitle'>Reccurence:</span><span class='headerLineText'> Yes </span><br/>";

                        tw.WriteLine(RecLine);
                    }

                    else
                    {
                        string RecLine = @"<span class='headerLineTitle'>Reccurence:</span><span class='headerLineText'> None </span><br/>";

                        tw.WriteLine(RecLine);
                    }









                    // BodyHtml is written without encoding because it is already markup; a null
                    // body leaves only the header rows.
                    if (task.BodyHtml != null)
                    {
                        tw.WriteLine(task.BodyHtml);
                    }


                    string textEnd = @"</body></html>";
                    tw.WriteLine(textEnd);

                    // Closing flushes the writer's buffered text to the file and releases it.
                    tw.Close();

                }
            }
            catch (Exception ex2)
            {
                // Unlike the journal path, this error is only shown to the user, not written to
                // the log.
                TopMostMessageBox.Show(ex2.Message, "Fabrikam EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
              
            }

        }




        }
    }
