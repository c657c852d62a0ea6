/*
 * Celldualclick renders the grid row recorded in m_allbases as an HTML page under the temp
 * directory and points wB at that page. It first clears the Preview.html and Preview_files left by
 * the previous row. It then branches on m_ViewType to pick a source: an Outlook profile store
 * through Redemption, a PST/OST through PersonalStorage, an OLM archive, EML/EMLX/MSG files, or
 * MBOX data through Aspose.Email. The row's Tag carries the key for that source, such as an entry
 * ID, a file path, a MailMessage or an OlmMessageInfo, and the message class decides between a
 * preview helper and a generic HTML save. Each branch logs its own failures and shows them, and an
 * outer handler covers the shared steps.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Tools.Search;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Storage.Olm;
using System.Security.Policy;
using System.Linq;
using Redemption;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        /// <summary>
        /// Takes no arguments and returns nothing; the clicked cell comes from the m_allbases
        /// field. Every exception thrown here ends in a log entry and an error box rather than
        /// leaving the method, because both the outer and the per-branch handlers end in empty
        /// catches.
        /// </summary>
        public void Celldualclick()
        {
            // The outer try covers the steps shared by all view types: the cast of m_allbases, the
            // row lookup and the removal of the old preview files. The per-branch handlers below
            // never see failures from these steps.
            try
            {
                // The executable's folder is the root of the absolute path handed to the file URI.
                // For example, with the program in C:\App and m_TempDirectory set to "Temp", the
                // preview is loaded from C:\App\Temp\Preview.html.
                string BaseDirectory = Path.GetDirectoryName(Application.ExecutablePath);
                // m_allbases must hold a DataGridViewCellEventArgs. Any other type makes this cast
                // throw InvalidCastException, and null makes the RowIndex read below throw
                // NullReferenceException. The outer catch handles both cases.
                var e = (DataGridViewCellEventArgs)m_allbases;

                // DataGridView reports a header-cell click with RowIndex -1. That row has nothing
                // to preview, so the method leaves before any file is deleted.
                if (e.RowIndex == -1)
                {
                    return;
                }

                // If the row no longer exists, for example because the grid was reloaded after the
                // click, the indexer throws ArgumentOutOfRangeException and the outer catch
                // reports it.
                var selectedrow = dataGridView1.Rows[e.RowIndex];

                // Every branch reads selectedrow.Tag but casts it to a different type, so the
                // value stored in Tag when the grid was filled must match the current m_ViewType.
                if (selectedrow != null)
                {
                    // Path.Combine joins the concatenated folder and the file name. With
                    // BaseDirectory C:\App and m_TempDirectory Temp, Preview is
                    // C:\App\Temp\Preview.html and Preview_files is C:\App\Temp\Preview_files.
                    string Preview = Path.Combine(BaseDirectory + "\\" + m_TempDirectory, "Preview.html");
                    string Preview_files = Path.Combine(BaseDirectory + "\\" + m_TempDirectory, "Preview_files");
                    // Deleting the old page first means the previous row's content is gone before
                    // anything new is written.
                    if (File.Exists(Preview))
                    {
                        File.Delete(Preview);
                    }
                    if (Directory.Exists(Preview_files))
                    {
                        // Only the top-level files of Preview_files are removed. If the folder
                        // holds a subfolder, the non-recursive Directory.Delete below throws
                        // IOException, the outer catch reports it, and no view-type branch runs.
                        string[] files = Directory.GetFiles(Preview_files);
                        foreach (string file in files)
                        {
                            // File.Delete refuses read-only files, so the attributes are reset to
                            // Normal first, which lets read-only images from an earlier save be
                            // removed.
                            File.SetAttributes(file, FileAttributes.Normal);
                            File.Delete(file);
                        }
                        Directory.Delete(Preview_files);
                    }
                    // m_ViewType is compared with exact, case-sensitive string equality. A value
                    // that matches none of the branches does only the cleanup above and leaves wB
                    // as it was.
                    if (m_ViewType.Equals("Outlook"))
                    {
                        // This inner try keeps Outlook failures local, so the catch below can log
                        // off m_NS before it reports the error.
                        try
                        {
                            // An open logon is closed before logging on again, so each click
                            // starts a new logon with m_ChoosedProfile.
                            if (m_NS != null && m_NS.LoggedOn == true)
                            {
                                m_NS.Logoff();
                            }
                            m_NS.Logon(m_ChoosedProfile);
                            // The store is found by the stored m_ViewStoreID, and the message is
                            // then found inside it by the entry-ID string kept in the row's Tag.
                            RDOStore RDostore = m_NS.GetStoreFromID(m_ViewStoreID);
                            RDOMail RDOMailItem = RDostore.GetMessageFromID((string)selectedrow.Tag);
                            // These resolve to the same paths as Preview and Preview_files above,
                            // so the cleanup is repeated right before SaveAs writes to HtmlPath.
                            string HtmlPath = Path.Combine(BaseDirectory + "\\" + m_TempDirectory, "Preview.html");
                            string Htmlfilespath = Path.Combine(BaseDirectory + "\\" + m_TempDirectory, "Preview_files");
                            if (File.Exists(HtmlPath))
                            {
                                File.Delete(HtmlPath);
                            }
                            if (Directory.Exists(Htmlfilespath))
                            {
                                string[] files = Directory.GetFiles(Htmlfilespath);
                                foreach (string file in files)
                                {
                                    File.SetAttributes(file, FileAttributes.Normal);
                                    File.Delete(file);
                                }
                                Directory.Delete(Htmlfilespath);
                            }
                            // Class tests upper-case both sides and use Contains, so derived
                            // classes match their base. For example, "IPM.Note.SMIME" becomes
                            // "IPM.NOTE.SMIME", which contains "IPM.NOTE". The chain stops at the
                            // first match, so the order of the tests decides which branch runs.
                            if (RDOMailItem.MessageClass.ToUpper().Contains("IPM.Note".ToUpper()))
                            {
                                // SaveAs writes the message to HtmlPath in the
                                // rdoSaveAsType.olHTMLEmbeddedImages format, and the three calls
                                // below then display that file.
                                RDOMailItem.SaveAs(HtmlPath, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                                // wB is updated through three separate Invoke calls, in a fixed
                                // order: set Url, then Refresh, then Show.
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Url = new Uri("file:///" + HtmlPath);
                                }));
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Refresh();
                                }));
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Show();
                                }));
                            }
                            else if (RDOMailItem.MessageClass.ToUpper().Contains("IPM.Post".ToUpper()))
                            {
                                (RDOMailItem as RDOPostItem).SaveAs(HtmlPath, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                                // The post branch calls SaveAs on the item cast with as to
                                // RDOPostItem. If the object is not of that type the cast yields
                                // null, the SaveAs call throws, and the catch below logs it.
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Url = new Uri("file:///" + HtmlPath);
                                }));
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Refresh();
                                }));
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Show();
                                }));
                            }
                            else if (RDOMailItem.MessageClass.ToUpper().Contains("IPM.Contact".ToUpper()))
                            {
                                (RDOMailItem as RDOContactItem).SaveAs(HtmlPath, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                                // Contact items are saved through RDOContactItem. The same HTML
                                // path and display sequence follow as in the other Outlook
                                // branches.
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Url = new Uri("file:///" + HtmlPath);
                                }));
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Refresh();
                                }));
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Show();
                                }));
                            }
                            else if (RDOMailItem.MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
                            {
                                (RDOMailItem as RDODistListItem).SaveAs(HtmlPath, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                                // Distribution lists match "IPM.DISTLIST" and are saved through
                                // the RDODistListItem cast before being shown.
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Url = new Uri("file:///" + HtmlPath);
                                }));
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Refresh();
                                }));
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Show();
                                }));
                            }
                            else if (RDOMailItem.MessageClass.ToUpper().Contains("IPM.document".ToUpper()))
                            {
                                (RDOMailItem as RDODocumentItem).SaveAs(HtmlPath, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                                // Items whose class contains "IPM.DOCUMENT" are saved through the
                                // RDODocumentItem cast.
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Url = new Uri("file:///" + HtmlPath);
                                }));
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Refresh();
                                }));
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Show();
                                }));
                            }
                            else if (RDOMailItem.MessageClass.ToUpper().Contains("IPM.Appointment".ToUpper()))
                            {
                                (RDOMailItem as RDOAppointmentItem).SaveAs(HtmlPath, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                                // Appointment items are saved through RDOAppointmentItem, then the
                                // page is loaded with the same Url, Refresh and Show sequence.
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Url = new Uri("file:///" + HtmlPath);
                                }));
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Refresh();
                                }));
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Show();
                                }));
                            }
                            else if (RDOMailItem.MessageClass.ToUpper().Contains("IPM.Meeting".ToUpper()))
                            {
                                (RDOMailItem as RDOMeetingItem).SaveAs(HtmlPath, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                                // Classes containing "IPM.MEETING" are saved through the
                                // RDOMeetingItem cast.
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Url = new Uri("file:///" + HtmlPath);
                                }));
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Refresh();
                                }));
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Show();
                                }));
                            }
                            else if (RDOMailItem.MessageClass.ToUpper().Contains("IPM.Stickynote".ToUpper()))
                            {
                                (RDOMailItem as RDONoteItem).SaveAs(HtmlPath, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                                // Sticky-note items are saved through the RDONoteItem cast before
                                // being displayed.
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Url = new Uri("file:///" + HtmlPath);
                                }));
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Refresh();
                                }));
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Show();
                                }));
                            }
                            else if (RDOMailItem.MessageClass.ToUpper().Contains("IPM.Taskrequest".ToUpper()))
                            {
                                (RDOMailItem as RDOTaskRequestItem).SaveAs(HtmlPath, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                                // This task-request test must run before the plain task test
                                // below. For example, "IPM.TaskRequest.Accept" upper-cases to a
                                // string that also contains "IPM.TASK", so reversing the order
                                // would send it to the RDOTaskItem cast instead.
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Url = new Uri("file:///" + HtmlPath);
                                }));
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Refresh();
                                }));
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Show();
                                }));
                            }
                            else if (RDOMailItem.MessageClass.ToUpper().Contains("IPM.task".ToUpper()))
                            {
                                (RDOMailItem as RDOTaskItem).SaveAs(HtmlPath, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                                // Remaining classes that contain "IPM.TASK" are saved through
                                // RDOTaskItem.
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Url = new Uri("file:///" + HtmlPath);
                                }));
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Refresh();
                                }));
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Show();
                                }));
                            }
                            else if (RDOMailItem.MessageClass.ToUpper().Contains("IPM.report".ToUpper()))
                            {
                                (RDOMailItem as RDOReportItem).SaveAs(HtmlPath, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                                // Report items, such as delivery reports, match "IPM.REPORT" and
                                // are saved through the RDOReportItem cast.
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Url = new Uri("file:///" + HtmlPath);
                                }));
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Refresh();
                                }));
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Show();
                                }));
                            }
                            else if (RDOMailItem.MessageClass.ToUpper().Contains("IPM.journal".ToUpper()) || RDOMailItem.MessageClass.ToUpper().Contains("IPM.activity".ToUpper()))
                            {
                                (RDOMailItem as RDOJournalItem).SaveAs(HtmlPath, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                                // Journal and activity classes both go through RDOJournalItem, so
                                // either substring selects this branch.
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Url = new Uri("file:///" + HtmlPath);
                                }));
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Refresh();
                                }));
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Show();
                                }));
                            }
                            else
                            {
                                // Any class not matched above is saved through the base RDOMail
                                // object, so an unknown class still produces a page.
                                RDOMailItem.SaveAs(HtmlPath, Redemption.rdoSaveAsType.olHTMLEmbeddedImages);
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Url = new Uri("file:///" + HtmlPath);
                                }));
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Refresh();
                                }));
                                wB.Invoke(new Action(() =>
                                {
                                    wB.Show();
                                }));
                            }
                            // After a successful preview the logon is closed here. On failure the
                            // catch closes it instead.
                            m_NS.Logoff();
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                // The logoff is guarded because the failure may have happened
                                // before Logon succeeded.
                                if (m_NS != null && m_NS.LoggedOn == true)
                                {
                                    m_NS.Logoff();
                                }
                                // Each log entry holds a timestamp, "___", the exception message,
                                // the stack trace and a separator line, so entries can be told
                                // apart in the log file.
                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                // The error box is shown with a fixed caption. The empty catch
                                // below stops a failure in logging or in the box itself from
                                // leaving the method.
                                TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    else if (m_ViewType.Equals("OST/PST"))
                    {
                        // For PST/OST the storage is opened, read and disposed within this single
                        // call, so no storage object stays open between clicks.
                        try
                        {
                            // This check and delete use m_TempDirectory without BaseDirectory,
                            // matching the path that the generic save below writes to.
                            if (File.Exists(m_TempDirectory + "\\Preview.html"))
                            {
                                File.Delete(m_TempDirectory + "\\Preview.html");
                            }
                            // The storage file is opened from m_ViewFile on every click and
                            // assigned to m_PS, so the catch can reach it for disposal.
                            m_PS = PersonalStorage.FromFile(m_ViewFile, false);
                            // In this view the row's Tag holds the message entry ID as a string,
                            // which ExtractMessage resolves inside the open storage.
                            MapiMessage msg = m_PS.ExtractMessage((string)selectedrow.Tag);
                            // Unlike the Outlook branch, these tests use exact equality.
                            // "IPM.Contact" goes to previewContact, but a derived class such as
                            // "IPM.Contact.X" falls through to the generic HTML save.
                            if (msg.MessageClass == "IPM.Contact")
                            {
                                previewContact(msg);
                            }
                            else if (msg.MessageClass == "IPM.Task")
                            {
                                previewTask(msg);
                            }
                            else if (msg.MessageClass == "IPM.Appointment")
                            {
                                previewCalendar(msg);
                            }
                            else if (msg.MessageClass == "IPM.Activity")
                            {
                                previewJournal(msg);
                            }
                            else if (msg.MessageClass == "IPM.DistList")
                            {
                                previewDistList(msg);
                            }
                            else
                            {
                                // The generic save writes HTML with the message header fields at
                                // the top, and ResourceRenderingMode.SaveToFile governs how
                                // resources such as images are written.
                                HtmlSaveOptions htmlSaveOptions1 = new HtmlSaveOptions();
                                htmlSaveOptions1.MailMessageSaveType = MailMessageSaveType.HtmlFormat;
                                htmlSaveOptions1.HtmlFormatOptions = HtmlFormatOptions.WriteHeader;
                                htmlSaveOptions1.ResourceRenderingMode = ResourceRenderingMode.SaveToFile;
                                msg.Save(m_TempDirectory + "\\Preview.html", htmlSaveOptions1);
                            }
                            // Whichever branch ran, the page is loaded from Preview.html under
                            // BaseDirectory and m_TempDirectory.
                            string HtmlPath = Path.Combine(BaseDirectory + "\\" + m_TempDirectory, "Preview.html");
                            wB.Invoke(new Action(() =>
                            {
                                wB.Url = new Uri("file:///" + HtmlPath);
                            }));
                            wB.Invoke(new Action(() =>
                            {
                                wB.Refresh();
                            }));
                            wB.Invoke(new Action(() =>
                            {
                                wB.Show();
                            }));
                            // After disposal m_PS is set to null, so the null check in the catch
                            // cannot dispose the same storage a second time.
                            m_PS.Dispose();
                            m_PS = null;
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                // m_PS is null here when FromFile itself threw, or when a previous
                                // call had already cleared it.
                                if (m_PS != null)
                                {
                                    m_PS.Dispose();
                                    m_PS = null;
                                }
                                TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    else if (m_ViewType.Equals("EML Folder") || m_ViewType.Equals("EML File"))
                    {
                        // EML rows store a file path in Tag. The message is loaded straight from
                        // that file, and no storage object needs disposing afterwards.
                        try
                        {
                            if (File.Exists(m_TempDirectory + "\\Preview.html"))
                            {
                                File.Delete(m_TempDirectory + "\\Preview.html");
                            }
                            // PreserveTnefAttachments is set on the load options before
                            // MapiMessage.Load reads the file.
                            EmlLoadOptions emlLoadOptions1 = new EmlLoadOptions();
                            emlLoadOptions1.PreserveTnefAttachments = true;
                            MapiMessage eml = MapiMessage.Load((string)selectedrow.Tag, emlLoadOptions1);
                            // The same exact-class dispatch as the PST branch. Contacts, tasks,
                            // appointments, activities and distribution lists go to their preview
                            // helpers.
                            if (eml.MessageClass == "IPM.Contact")
                            {
                                previewContact(eml);
                            }
                            else if (eml.MessageClass == "IPM.Task")
                            {
                                previewTask(eml);
                            }
                            else if (eml.MessageClass == "IPM.Appointment")
                            {
                                previewCalendar(eml);
                            }
                            else if (eml.MessageClass == "IPM.Activity")
                            {
                                previewJournal(eml);
                            }
                            else if (eml.MessageClass == "IPM.DistList")
                            {
                                previewDistList(eml);
                            }
                            else
                            {
                                // Other classes are saved with the header written and the resource
                                // mode set to SaveToFile, to the same relative path that was just
                                // cleared.
                                HtmlSaveOptions htmlSaveOptions1 = new HtmlSaveOptions();
                                htmlSaveOptions1.MailMessageSaveType = MailMessageSaveType.HtmlFormat;
                                htmlSaveOptions1.HtmlFormatOptions = HtmlFormatOptions.WriteHeader;
                                htmlSaveOptions1.ResourceRenderingMode = ResourceRenderingMode.SaveToFile;
                                eml.Save(m_TempDirectory + "\\Preview.html", htmlSaveOptions1);
                            }
                            // The absolute path is rebuilt here for the URI, even though the save
                            // used the relative m_TempDirectory path.
                            string HtmlPath = Path.Combine(BaseDirectory + "\\" + m_TempDirectory, "Preview.html");
                            wB.Invoke(new Action(() =>
                            {
                                wB.Url = new Uri("file:///" + HtmlPath);
                            }));
                            wB.Invoke(new Action(() =>
                            {
                                wB.Refresh();
                            }));
                            wB.Invoke(new Action(() =>
                            {
                                wB.Show();
                            }));
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    else if (m_ViewType.Equals("EMLX Folder") || m_ViewType.Equals("EMLX File"))
                    {
                        // EMLX rows also keep a file path in Tag, but they are loaded with
                        // EMLX-specific options.
                        try
                        {
                            if (File.Exists(m_TempDirectory + "\\Preview.html"))
                            {
                                File.Delete(m_TempDirectory + "\\Preview.html");
                            }
                            // PreserveEmbeddedMessageFormat is set on the load options before the
                            // file is read.
                            EmlxLoadOptions emlxLoadOptions1 = new EmlxLoadOptions();
                            emlxLoadOptions1.PreserveEmbeddedMessageFormat = true;
                            MapiMessage eml = MapiMessage.Load((string)selectedrow.Tag, emlxLoadOptions1);
                            // Helper dispatch is the same as for EML, with exact MessageClass
                            // matches.
                            if (eml.MessageClass == "IPM.Contact")
                            {
                                previewContact(eml);
                            }
                            else if (eml.MessageClass == "IPM.Task")
                            {
                                previewTask(eml);
                            }
                            else if (eml.MessageClass == "IPM.Appointment")
                            {
                                previewCalendar(eml);
                            }
                            else if (eml.MessageClass == "IPM.Activity")
                            {
                                previewJournal(eml);
                            }
                            else if (eml.MessageClass == "IPM.DistList")
                            {
                                previewDistList(eml);
                            }
                            else
                            {
                                // The fallback save uses the same three options as the other
                                // file-based branches.
                                HtmlSaveOptions htmlSaveOptions1 = new HtmlSaveOptions();
                                htmlSaveOptions1.MailMessageSaveType = MailMessageSaveType.HtmlFormat;
                                htmlSaveOptions1.HtmlFormatOptions = HtmlFormatOptions.WriteHeader;
                                htmlSaveOptions1.ResourceRenderingMode = ResourceRenderingMode.SaveToFile;
                                eml.Save(m_TempDirectory + "\\Preview.html", htmlSaveOptions1);
                            }
                            string HtmlPath = Path.Combine(BaseDirectory + "\\" + m_TempDirectory, "Preview.html");
                            wB.Invoke(new Action(() =>
                            {
                                wB.Url = new Uri("file:///" + HtmlPath);
                            }));
                            wB.Invoke(new Action(() =>
                            {
                                wB.Refresh();
                            }));
                            wB.Invoke(new Action(() =>
                            {
                                wB.Show();
                            }));
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    else if (m_ViewType.Equals("MSG File") || m_ViewType.Equals("MSG Folder"))
                    {
                        // MSG files and MSG folders share this branch, and in both the row's Tag
                        // is the path of a single .msg file.
                        try
                        {
                            if (File.Exists(m_TempDirectory + "\\Preview.html"))
                            {
                                File.Delete(m_TempDirectory + "\\Preview.html");
                            }
                            // MsgLoadOptions with PreserveTnefAttachments set is passed to
                            // MapiMessage.Load along with that path.
                            MsgLoadOptions msgLoadOptions1 = new MsgLoadOptions();
                            msgLoadOptions1.PreserveTnefAttachments = true;
                            MapiMessage msg = MapiMessage.Load((string)selectedrow.Tag, msgLoadOptions1);
                            // The dispatch on exact message class matches the EML and EMLX
                            // branches.
                            if (msg.MessageClass == "IPM.Contact")
                            {
                                previewContact(msg);
                            }
                            else if (msg.MessageClass == "IPM.Task")
                            {
                                previewTask(msg);
                            }
                            else if (msg.MessageClass == "IPM.Appointment")
                            {
                                previewCalendar(msg);
                            }
                            else if (msg.MessageClass == "IPM.Activity")
                            {
                                previewJournal(msg);
                            }
                            else if (msg.MessageClass == "IPM.DistList")
                            {
                                previewDistList(msg);
                            }
                            else
                            {
                                // Messages without a dedicated helper are written as HTML with
                                // header fields.
                                HtmlSaveOptions htmlSaveOptions1 = new HtmlSaveOptions();
                                htmlSaveOptions1.MailMessageSaveType = MailMessageSaveType.HtmlFormat;
                                htmlSaveOptions1.HtmlFormatOptions = HtmlFormatOptions.WriteHeader;
                                htmlSaveOptions1.ResourceRenderingMode = ResourceRenderingMode.SaveToFile;
                                msg.Save(m_TempDirectory + "\\Preview.html", htmlSaveOptions1);
                            }
                            // The displayed page is the one the branch just produced under the
                            // temp directory.
                            string HtmlPath = Path.Combine(BaseDirectory + "\\" + m_TempDirectory, "Preview.html");
                            wB.Invoke(new Action(() =>
                            {
                                wB.Url = new Uri("file:///" + HtmlPath);
                            }));
                            wB.Invoke(new Action(() =>
                            {
                                wB.Refresh();
                            }));
                            wB.Invoke(new Action(() =>
                            {
                                wB.Show();
                            }));
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    else if (m_ViewType.Equals("MBOX File"))
                    {
                        // For a single MBOX file the row's Tag holds a MailMessage object instead
                        // of a path, so nothing is read from disk here.
                        try
                        {
                            if (File.Exists(m_TempDirectory + "\\Preview.html"))
                            {
                                File.Delete(m_TempDirectory + "\\Preview.html");
                            }
                            // The MailMessage is converted to a MapiMessage so it can be saved
                            // with HtmlSaveOptions. No class dispatch follows, so every message in
                            // this view takes the generic save.
                            MapiMessage MapiMessageItem = MapiMessage.FromMailMessage((MailMessage)selectedrow.Tag);
                            {
                                HtmlSaveOptions htmlSaveOptions1 = new HtmlSaveOptions();
                                htmlSaveOptions1.MailMessageSaveType = MailMessageSaveType.HtmlFormat;
                                // The flags are combined with a bitwise OR, so the page gets both
                                // the header block and the rendered calendar event when the
                                // message carries one.
                                htmlSaveOptions1.HtmlFormatOptions = HtmlFormatOptions.WriteHeader | HtmlFormatOptions.RenderCalendarEvent;
                                htmlSaveOptions1.ResourceRenderingMode = ResourceRenderingMode.SaveToFile;
                                // The braces around this block only limit the scope of
                                // htmlSaveOptions1 and do not change the flow.
                                MapiMessageItem.Save(m_TempDirectory + "\\Preview.html", htmlSaveOptions1);
                            }
                            // The URI path is built from BaseDirectory in the same way as in the
                            // other branches.
                            string HtmlPath = Path.Combine(BaseDirectory + "\\" + m_TempDirectory, "Preview.html");
                            wB.Invoke(new Action(() =>
                            {
                                wB.Url = new Uri("file:///" + HtmlPath);
                            }));
                            wB.Invoke(new Action(() =>
                            {
                                wB.Refresh();
                            }));
                            wB.Invoke(new Action(() =>
                            {
                                wB.Show();
                            }));
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    else if (m_ViewType.Equals("OLM"))
                    {
                        // For OLM the archive is opened per click into m_OLM and disposed after
                        // display or in the catch.
                        try
                        {
                            if (File.Exists("Preview.html"))
                            {
                                File.Delete("Preview.html");
                            }

                            // OlmStorage.FromFile opens the archive named by m_ViewFile.
                            m_OLM = OlmStorage.FromFile(m_ViewFile);
                            // In this view the row's Tag holds an OlmMessageInfo, which
                            // ExtractMapiMessage resolves against the open archive.
                            MapiMessage MapiMessageItem = m_OLM.ExtractMapiMessage((OlmMessageInfo)selectedrow.Tag);
                            // OLM contacts are rendered inline here, without calling
                            // previewContact.
                            if (MapiMessageItem.MessageClass == "IPM.Contact")
                            {
                                // ToMapiMessageItem converts the message to its typed form. The
                                // cast to MapiContact throws InvalidCastException if the result is
                                // another type, and the catch reports it.
                                MapiContact mapiContact = (MapiContact)MapiMessageItem.ToMapiMessageItem();
                                string htmlFilePath = m_TempDirectory + "\\Preview.html";
                                // The page is written only when no file already exists at
                                // htmlFilePath. If one is already there, that existing file is
                                // what gets displayed.
                                if (File.Exists(htmlFilePath) == false)
                                {
                                    TextWriter writer = new StreamWriter(htmlFilePath);
                                    // The stylesheet gives each label a 1.5-inch bold inline block
                                    // beside its normal-weight value. The pageHeader class is
                                    // hidden on screen and shown in print.
                                    string headerPart = "<html><head><meta charset=\"utf-8\"><style type=\"text/css\">h4{text-align: left;}@media screen {.headerLineTitle{width:1.5in;display:inline-block;margin:0in;margin-bottom:.0001pt;font-size:11.0pt;font-family:\"Calibri\",\"sans - serif\";font-weight:bold;}.headerLineText{display:inline;margin:0in;margin-bottom:.0001pt;font-size:11.0pt;font-family:\"Calibri\",\"sans - serif\";font-weight:normal;}.pageHeader{font-size:14.0pt;font-family:\"Calibri\",\"sans - serif\";font-weight:bold;visibility:hidden;display:none;}}@media print{.headerLineTitle{width:1.5in;display:inline-block;margin:0in;margin-bottom:.0001pt;font-size:11.0pt;font-family:\"Calibri\",\"sans - serif\";font-weight:bold;}.headerLineText{display:inline;margin:0in;margin-bottom:.0001pt;font-size:11.0pt;font-family:\"Calibri\",\"sans - serif\";font-weight:normal;} .pageHeader {font-size:14.0pt;font-family:\"Calibri\",\"sans - serif\";font-weight:bold;visibility:visible;display:block; }}</style></head><body>";
                                    writer.WriteLine(headerPart);
                                    // Each contact field is written only when it is non-null, so
                                    // missing fields leave no empty label. HtmlEncode makes markup
                                    // characters show as text, so "A & B" is written as "A &amp;
                                    // B".
                                    if (mapiContact.NameInfo.DisplayName != null)
                                    {
                                        string fullname = "<span class='headerLineTitle'>Full Name:</span><span class='headerLineText'>" + System.Net.WebUtility.HtmlEncode(mapiContact.NameInfo.DisplayName) + "</span><br/>";
                                        writer.WriteLine(fullname);
                                    }
                                    if (mapiContact.NameInfo.Nickname != null)
                                    {
                                        string nickName = "<span class='headerLineTitle'>Nick Name:</span><span class='headerLineText'>" + System.Net.WebUtility.HtmlEncode(mapiContact.NameInfo.Nickname) + "</span><br/>";
                                        writer.WriteLine(nickName);
                                    }
                                    if (mapiContact.ProfessionalInfo.CompanyName != null)
                                    {
                                        string companyname = "<span class='headerLineTitle'>Company:</span><span class='headerLineText'>" + System.Net.WebUtility.HtmlEncode(mapiContact.ProfessionalInfo.CompanyName) + "</span><br/>";
                                        writer.WriteLine(companyname);
                                    }
                                    if (mapiContact.ProfessionalInfo.Title != null)
                                    {
                                        string jobTitle = "<span class='headerLineTitle'>Job Title:</span><span class='headerLineText'>" + System.Net.WebUtility.HtmlEncode(mapiContact.ProfessionalInfo.Title) + "</span><br/>";
                                        writer.WriteLine(jobTitle);
                                    }
                                    // The three address lines read the Address text of the work,
                                    // other and home address objects, in that order.
                                    if (mapiContact.PhysicalAddresses.WorkAddress.Address != null)
                                    {
                                        string BusinessAddress = "<span class='headerLineTitle'>Business Address:</span><span class='headerLineText'>" + System.Net.WebUtility.HtmlEncode(mapiContact.PhysicalAddresses.WorkAddress.Address) + "</span><br/>";
                                        writer.WriteLine(BusinessAddress);
                                    }
                                    if (mapiContact.PhysicalAddresses.OtherAddress.Address != null)
                                    {
                                        string otherAddress = "<span class='headerLineTitle'>Other Address:</span><span class='headerLineText'>" + System.Net.WebUtility.HtmlEncode(mapiContact.PhysicalAddresses.OtherAddress.Address) + "</span><br/>";
                                        writer.WriteLine(otherAddress);
                                    }
                                    if (mapiContact.PhysicalAddresses.HomeAddress.Address != null)
                                    {
                                        string homeAddress = "<span class='headerLineTitle'>Home Address:</span><span class='headerLineText'>" + System.Net.WebUtility.HtmlEncode(mapiContact.PhysicalAddresses.HomeAddress.Address) + "</span><br/>";
                                        writer.WriteLine(homeAddress);
                                    }
                                    // Four phone numbers follow, labelled Business, Home, Mobile
                                    // and Primary, each with the same null guard and encoding.
                                    if (mapiContact.Telephones.BusinessTelephoneNumber != null)
                                    {
                                        string businessTelNo = "<span class='headerLineTitle'>Business:</span><span class='headerLineText'>" + System.Net.WebUtility.HtmlEncode(mapiContact.Telephones.BusinessTelephoneNumber) + "</span><br/>";
                                        writer.WriteLine(businessTelNo);
                                    }
                                    if (mapiContact.Telephones.HomeTelephoneNumber != null)
                                    {
                                        string HomeTelNoperty = "<span class='headerLineTitle'>Home:</span><span class='headerLineText'>" + System.Net.WebUtility.HtmlEncode(mapiContact.Telephones.HomeTelephoneNumber) + "</span><br/>";
                                        writer.WriteLine(HomeTelNoperty);
                                    }
                                    if (mapiContact.Telephones.MobileTelephoneNumber != null)
                                    {
                                        string mobileTelNo = "<span class='headerLineTitle'>Mobile:</span><span class='headerLineText'>" + System.Net.WebUtility.HtmlEncode(mapiContact.Telephones.MobileTelephoneNumber) + "</span><br/>";
                                        writer.WriteLine(mobileTelNo);
                                    }
                                    if (mapiContact.Telephones.PrimaryTelephoneNumber != null)
                                    {
                                        string primaryTelNo = "<span class='headerLineTitle'>Primary:</span><span class='headerLineText'>" + System.Net.WebUtility.HtmlEncode(mapiContact.Telephones.PrimaryTelephoneNumber) + "</span><br/>";
                                        writer.WriteLine(primaryTelNo);
                                    }
                                    // The three e-mail slots are labelled with an offset: Email1
                                    // appears as "Email:", Email2 as "Email1:" and Email3 as
                                    // "Email2:".
                                    if (mapiContact.ElectronicAddresses.Email1 != null)
                                    {
                                        string emailAddress = "<span class='headerLineTitle'>Email:</span><span class='headerLineText'>" + System.Net.WebUtility.HtmlEncode(mapiContact.ElectronicAddresses.Email1?.ToString()) + "</span><br/>";
                                        writer.WriteLine(emailAddress);
                                    }
                                    if (mapiContact.ElectronicAddresses.Email2 != null)
                                    {
                                        string emailAddress1 = "<span class='headerLineTitle'>Email1:</span><span class='headerLineText'>" + System.Net.WebUtility.HtmlEncode(mapiContact.ElectronicAddresses.Email2?.ToString()) + "</span><br/>";
                                        writer.WriteLine(emailAddress1);
                                    }
                                    if (mapiContact.ElectronicAddresses.Email3 != null)
                                    {
                                        string emailAddress2 = "<span class='headerLineTitle'>Email2:</span><span class='headerLineText'>" + System.Net.WebUtility.HtmlEncode(mapiContact.ElectronicAddresses.Email3?.ToString()) + "</span><br/>";
                                        writer.WriteLine(emailAddress2);
                                    }
                                    // The closing tags are written after the last field. If the
                                    // contact has BodyHtml, it is written to the file after them.
                                    string endPart = "</body></html>";
                                    writer.WriteLine(endPart);
                                    if (mapiContact.BodyHtml != null)
                                    {
                                        writer.WriteLine(mapiContact.BodyHtml);
                                    }
                                    // Close flushes the writer and releases the file so it is
                                    // complete on disk before the URI below is set.
                                    writer.Close();
                                }
                            }
                            else if (MapiMessageItem.MessageClass == "IPM.Task")
                            {
                                // Tasks, appointments, activities and distribution lists go to the
                                // same helpers as in the other file-based branches.
                                previewTask(MapiMessageItem);
                            }
                            else if (MapiMessageItem.MessageClass == "IPM.Appointment")
                            {
                                previewCalendar(MapiMessageItem);
                            }
                            else if (MapiMessageItem.MessageClass == "IPM.Activity")
                            {
                                previewJournal(MapiMessageItem);
                            }
                            else if (MapiMessageItem.MessageClass == "IPM.DistList")
                            {
                                previewDistList(MapiMessageItem);
                            }
                            else
                            {
                                // OLM messages without a dedicated handler are saved as HTML with
                                // a header block.
                                HtmlSaveOptions htmlSaveOptions1 = new HtmlSaveOptions();
                                htmlSaveOptions1.MailMessageSaveType = MailMessageSaveType.HtmlFormat;
                                htmlSaveOptions1.HtmlFormatOptions = HtmlFormatOptions.WriteHeader;
                                htmlSaveOptions1.ResourceRenderingMode = ResourceRenderingMode.SaveToFile;
                                MapiMessageItem.Save(m_TempDirectory + "\\Preview.html", htmlSaveOptions1);
                            }
                            // Both the inline contact page and the saved message are loaded from
                            // this absolute path.
                            string HtmlPath = Path.Combine(BaseDirectory + "\\" + m_TempDirectory, "Preview.html");
                            wB.Invoke(new Action(() =>
                            {
                                wB.Url = new Uri("file:///" + HtmlPath);
                            }));
                            wB.Invoke(new Action(() =>
                            {
                                wB.Refresh();
                            }));
                            wB.Invoke(new Action(() =>
                            {
                                wB.Show();
                            }));
                            // The archive is disposed, and m_OLM is set to null so the catch's
                            // check does not dispose it twice.
                            m_OLM.Dispose();
                            m_OLM = null;
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                // m_OLM is still null if FromFile threw, so disposal happens only
                                // when the archive was actually opened.
                                if (m_OLM != null)
                                {
                                    m_OLM.Dispose();
                                    m_OLM = null;
                                }
                                TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    else if (m_ViewType.Equals("MBOX Folder") || m_ViewType.Equals("MBOX Root Folder"))
                    {
                        // In MBOX folder views the row's Tag is a path to a message file, unlike
                        // the single-MBOX view, where Tag is the message object.
                        try
                        {
                            if (File.Exists(m_TempDirectory + "\\Preview.html"))
                            {
                                File.Delete(m_TempDirectory + "\\Preview.html");
                            }
                            // The file at that path is loaded as a MailMessage with EmlLoadOptions
                            // (PreserveTnefAttachments set) and then converted, so it can go
                            // through the same class dispatch as the other sources.
                            EmlLoadOptions emlLoadOptions1 = new EmlLoadOptions();
                            emlLoadOptions1.PreserveTnefAttachments = true;
                            MapiMessage MapiMessageItem = MapiMessage.FromMailMessage(MailMessage.Load((string)selectedrow.Tag, emlLoadOptions1));
                            // Exact MessageClass matches choose the preview helpers, as in the EML
                            // and MSG branches.
                            if (MapiMessageItem.MessageClass == "IPM.Contact")
                            {
                                previewContact(MapiMessageItem);
                            }
                            else if (MapiMessageItem.MessageClass == "IPM.Task")
                            {
                                previewTask(MapiMessageItem);
                            }
                            else if (MapiMessageItem.MessageClass == "IPM.Appointment")
                            {
                                previewCalendar(MapiMessageItem);
                            }
                            else if (MapiMessageItem.MessageClass == "IPM.Activity")
                            {
                                previewJournal(MapiMessageItem);
                            }
                            else if (MapiMessageItem.MessageClass == "IPM.DistList")
                            {
                                previewDistList(MapiMessageItem);
                            }
                            else
                            {
                                HtmlSaveOptions htmlSaveOptions1 = new HtmlSaveOptions();
                                htmlSaveOptions1.MailMessageSaveType = MailMessageSaveType.HtmlFormat;
                                // The generic save here also includes RenderCalendarEvent, as in
                                // the single-MBOX branch.
                                htmlSaveOptions1.HtmlFormatOptions = HtmlFormatOptions.WriteHeader | HtmlFormatOptions.RenderCalendarEvent;
                                htmlSaveOptions1.ResourceRenderingMode = ResourceRenderingMode.SaveToFile;
                                MapiMessageItem.Save(m_TempDirectory + "\\Preview.html", htmlSaveOptions1);
                            }
                            // The page is loaded from the absolute temp-directory path in the same
                            // three steps.
                            string HtmlPath = Path.Combine(BaseDirectory + "\\" + m_TempDirectory, "Preview.html");
                            wB.Invoke(new Action(() =>
                            {
                                wB.Url = new Uri("file:///" + HtmlPath);
                            }));
                            wB.Invoke(new Action(() =>
                            {
                                wB.Refresh();
                            }));
                            wB.Invoke(new Action(() =>
                            {
                                wB.Show();
                            }));
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                // A failure in this branch is logged with its stack trace and then
                                // shown in the error box.
                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {
                    // This outer handler catches failures outside the per-branch trys, such as the
                    // m_allbases cast, the row lookup or the cleanup of locked preview files. It
                    // logs them in the same format as the branch handlers.
                    WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    // The empty catch that follows keeps a failing log write or message box inside
                    // the method.
                    TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
