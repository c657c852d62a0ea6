/*
 * Lets the user filter the items shown for the current selection. It chooses a filter dialog from
 * m_ViewType: an Outlook folder reached through the session in m_NS, a folder inside an OST/PST
 * file, MBOX data, or EML, EMLX and MSG directories or file lists. For Outlook and PST folders,
 * the folder's message or container class then chooses among the mail, contact, calendar and task
 * dialogs. After the dialog closes, the m_BoolFilter and m_ResetFilter flags decide what happens
 * next: a filter routine or NodeDualclick runs on a worker thread while a modal WaitForm blocks
 * the UI thread until the worker closes it. For the file-based sources the worker loads each
 * message itself and keeps those that FunToCheckFilterMailItemAll accepts. It then clears the
 * grid, disables the paging buttons, sets the count label and adds each match, reaching the
 * controls only through Invoke.
 */
using Aspose.Words;
using Redemption;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        /// <summary>
        /// Runs the whole filter flow from the UI thread. Each path that starts work blocks in
        /// ShowDialog on a WaitForm until the worker thread has finished its filter or reset call
        /// and closed that form through Invoke. The handler therefore returns only after the work
        /// it started has completed. Failures that no branch catches reach the outer catch at the
        /// end, which logs off the session, writes the log and shows a message box.
        /// </summary>
        private void buttonSettingView_Click_1(object sender, EventArgs e)
        {
            // String.Equals(string) is ordinal and case-sensitive, so only the exact status "New"
            // clears the stored view flags. With any other status, the values left in
            // ClassForValueStore by an earlier run are still there when the dialog opens.
            if ((ClassForValueStore.M_FilterStatus.Equals("New")))
            {
                // Every view flag in this block is switched off, which leaves no criterion
                // selected. A flag added to ClassForValueStore later has to be cleared here as
                // well, or it will survive a "New" start.
                ClassForValueStore.boolviewFilterFrom = false;
                ClassForValueStore.boolviewFilterTo = false;
                ClassForValueStore.boolviewFilterCC = false;
                ClassForValueStore.boolviewFilterBCC = false;
                ClassForValueStore.boolviewFilterSubject = false;
                ClassForValueStore.boolviewFilterBody = false;
                ClassForValueStore.boolviewFilterReadUnread = false;
                ClassForValueStore.boolviewFilterRead = false;
                ClassForValueStore.boolviewFilterUnread = false;
                ClassForValueStore.boolviewFilterAttachment = false;
                ClassForValueStore.boolviewFilterHasAttachment = false;
                ClassForValueStore.boolviewFilterNoAttachment = false;
                ClassForValueStore.boolviewFilterDate = false;
                ClassForValueStore.boolviewFilterDateFrom = false;
                ClassForValueStore.boolviewFilterDateTo = false;
                ClassForValueStore.boolviewFilterRecursive = false;
                ClassForValueStore.boolviewFilterNRecursive = false;
                ClassForValueStore.boolviewFilterReccurence = false;

                // The two further date groups each have a main flag plus To and From flags. They
                // are cleared the same way as the first date group.
                ClassForValueStore.boolviewFilterSDate = false;
                ClassForValueStore.boolviewFilterSDateTo = false;
                ClassForValueStore.boolviewFilterSDateFrom = false;

                ClassForValueStore.boolviewFilterEDate = false;
                ClassForValueStore.boolviewFilterEDateTo = false;
                ClassForValueStore.boolviewFilterEDateFrom = false;
            }
            // Both outcome flags start false on every click, before any branch runs. Nothing in
            // this method sets them again before a dialog closes, so a branch does work only if
            // something running while its dialog is open turns one of them on. Otherwise both stay
            // false and the branch ends quietly.
            m_ResetFilter = false;
            m_BoolFilter = false;

            // Only the Outlook and OST/PST branches rely on this outer try alone. Each file-based
            // branch has its own catches, so from those branches only steps outside the inner try,
            // such as casting the node tag, can land here.
            try
            {
                // Outlook view. The folder is found by the store ID and folder ID saved for the
                // view, and its DefaultMessageClass picks the mail, contact, calendar or task
                // dialog.
                if (m_ViewType.Equals("Outlook"))
                {
                    // Any existing logon is closed first, so the logon that follows opens the
                    // session with m_ChoosedProfile and not with whatever profile was active
                    // before.
                    if (m_NS != null)
                    {
                        if (m_NS.LoggedOn)
                        {
                            m_NS.Logoff();
                        }
                    }
                    // The lookups that follow need m_ViewStoreID and m_ViewFolder to be valid IDs
                    // in this profile. If they are not, the exception goes to the outer catch,
                    // which logs off again and reports the error.
                    m_NS.Logon(m_ChoosedProfile);
                    // Only the folder's default message class is read here. Neither the store
                    // object nor the folder object is kept for later.
                    string MessageClass = m_NS.GetStoreFromID(m_ViewStoreID).GetFolderFromID(m_ViewFolder).DefaultMessageClass;
                    // Comparisons are exact and case-sensitive, so "IPM.Note" and "IPM.NOTE" match
                    // but other casings or suffixed classes do not. IMAP and post folders share
                    // the mail dialog. A class outside all four groups shows no dialog and goes
                    // straight to the final logoff.
                    if (MessageClass == "IPM.Note" || MessageClass == "IPM.Imap" || MessageClass == "IPM.NOTE" || MessageClass == "IPM.Post")
                    {
                        // ShowDialog is modal, so the flag checks that follow see the state left
                        // when the filter dialog has closed.
                        FilterMailItem fmi = new FilterMailItem();
                        fmi.ShowDialog();
                        // A filter request takes precedence. The reset branch is tested only when
                        // m_BoolFilter is false, so if both flags were true only the filter
                        // routine would run.
                        if (m_BoolFilter)
                        {
                            // Every filter path in this handler builds its wait form with 8, and
                            // every reset path uses 10.
                            WaitForm progressDialog = new WaitForm(8);
                            // The filter routine runs on its own thread so the UI thread is free
                            // to run the modal wait form. The worker touches that form only
                            // through Invoke.
                            Thread t1 = new Thread(() =>
                            {
                                // m_instanceBool is raised when the worker starts. It is lowered
                                // only after the close has been marshalled, so it spans the whole
                                // filter call.
                                m_instanceBool = true;
                                FunToFilterMailItemOutlook();
                                // Control.Invoke runs the close on the UI thread and waits for it
                                // to finish. Closing the form ends the ShowDialog call that is
                                // blocking this handler.
                                progressDialog.Invoke(new Action(() =>
                                {
                                    progressDialog.Close();
                                }));
                                m_instanceBool = false;
                            });
                            // The thread must be started before ShowDialog, because ShowDialog
                            // blocks the UI thread until the worker closes the form.
                            t1.Start();
                            progressDialog.ShowDialog();
                        }
                        else if (m_ResetFilter)
                        {
                            // Reset path. NodeDualclick runs on a worker under a wait form built
                            // with 10, using the same start, block and Invoke-close steps as the
                            // filter path.
                            WaitForm progressDialog = new WaitForm(10);
                            Thread t1 = new Thread(() =>
                            {
                                m_instanceBool = true;
                                NodeDualclick();
                                progressDialog.Invoke(new Action(() =>
                                {
                                    progressDialog.Close();
                                }));
                                m_instanceBool = false;
                            });
                            t1.Start();
                            progressDialog.ShowDialog();
                        }
                    }
                    else if (MessageClass == "IPM.Contact")
                    {
                        // Contact folders use FilterContactItem and, on a filter request,
                        // FunToFilterContactItemOutlook. The flag checks and worker steps follow
                        // the mail branch.
                        FilterContactItem fmi = new FilterContactItem();
                        fmi.ShowDialog();
                        if (m_BoolFilter)
                        {
                            WaitForm progressDialog = new WaitForm(8);
                            Thread t1 = new Thread(() =>
                            {
                                m_instanceBool = true;
                                // The contact routine reads no arguments from this handler. Like
                                // the other Outlook routines, it is called while the session
                                // opened above is still logged on.
                                FunToFilterContactItemOutlook();
                                progressDialog.Invoke(new Action(() =>
                                {
                                    progressDialog.Close();
                                }));
                                m_instanceBool = false;
                            });
                            t1.Start();
                            progressDialog.ShowDialog();
                        }
                        else if (m_ResetFilter)
                        {
                            // A reset from the contact dialog runs the same NodeDualclick worker
                            // as the mail branch.
                            WaitForm progressDialog = new WaitForm(10);
                            Thread t1 = new Thread(() =>
                            {
                                m_instanceBool = true;
                                NodeDualclick();
                                progressDialog.Invoke(new Action(() =>
                                {
                                    progressDialog.Close();
                                }));
                                m_instanceBool = false;
                            });
                            t1.Start();
                            progressDialog.ShowDialog();
                        }
                    }
                    else if (MessageClass == "IPM.Appointment")
                    {
                        // Appointment folders use FilterCalendarItem, and a filter request calls
                        // FunToFilterCalendarItemOutlook on the worker.
                        FilterCalendarItem fmi = new FilterCalendarItem();
                        fmi.ShowDialog();
                        if (m_BoolFilter)
                        {
                            WaitForm progressDialog = new WaitForm(8);
                            Thread t1 = new Thread(() =>
                            {
                                m_instanceBool = true;
                                FunToFilterCalendarItemOutlook();
                                progressDialog.Invoke(new Action(() =>
                                {
                                    progressDialog.Close();
                                }));
                                m_instanceBool = false;
                            });
                            t1.Start();
                            progressDialog.ShowDialog();
                        }
                        else if (m_ResetFilter)
                        {
                            // Reset for calendar folders follows the same pattern as the other
                            // Outlook classes.
                            WaitForm progressDialog = new WaitForm(10);
                            Thread t1 = new Thread(() =>
                            {
                                m_instanceBool = true;
                                NodeDualclick();
                                progressDialog.Invoke(new Action(() =>
                                {
                                    progressDialog.Close();
                                }));
                                m_instanceBool = false;
                            });
                            t1.Start();
                            progressDialog.ShowDialog();
                        }
                    }
                    else if (MessageClass == "IPM.Task")
                    {
                        // Task folders use FilterTaskItem, and a filter request calls
                        // FunToFilterTaskItemOutlook on the worker.
                        FilterTaskItem fmi = new FilterTaskItem();
                        fmi.ShowDialog();
                        if (m_BoolFilter)
                        {
                            WaitForm progressDialog = new WaitForm(8);
                            Thread t1 = new Thread(() =>
                            {
                                m_instanceBool = true;
                                FunToFilterTaskItemOutlook();
                                progressDialog.Invoke(new Action(() =>
                                {
                                    progressDialog.Close();
                                }));
                                m_instanceBool = false;
                            });
                            t1.Start();
                            progressDialog.ShowDialog();
                        }
                        else if (m_ResetFilter)
                        {
                            // Reset for task folders also goes through NodeDualclick under a wait
                            // form.
                            WaitForm progressDialog = new WaitForm(10);
                            Thread t1 = new Thread(() =>
                            {
                                m_instanceBool = true;
                                NodeDualclick();
                                progressDialog.Invoke(new Action(() =>
                                {
                                    progressDialog.Close();
                                }));
                                m_instanceBool = false;
                            });
                            t1.Start();
                            progressDialog.ShowDialog();
                        }
                    }
                    // This logoff runs only after ShowDialog has returned. By then the worker's
                    // filter or reset call has completed, so the session is not closed under it,
                    // and the Outlook branch always ends with the session logged off.
                    if (m_NS != null)
                    {
                        if (m_NS.LoggedOn)
                        {
                            m_NS.Logoff();
                        }
                    }
                }
                else if (m_ViewType.Equals("OST/PST"))
                {
                    // OST/PST view. The file named by m_ViewFile is opened into the m_PS field,
                    // and the folder is then located by the ID held in m_ViewFolder.
                    m_PS = global::Aspose.Email.Storage.Pst.PersonalStorage.FromFile(m_ViewFile, false);
                    m_PS.GetFolderById(m_ViewFolder);
                    global::Aspose.Email.Storage.Pst.FolderInfo finfo = null;
                    // TryToGetFolderById reports a missing folder by leaving finfo null. A null
                    // finfo skips every dialog, and m_PS is still released afterwards.
                    m_PS.TryToGetFolderById(m_ViewFolder, out finfo);
                    if (finfo != null)
                    {
                        // PST folders are told apart by ContainerClass rather than a message
                        // class. An empty class counts as mail, together with the note and IMAP
                        // classes, and any class not listed shows no dialog.
                        string ClassType = finfo.ContainerClass;
                        if (ClassType == "IPF.Note" || ClassType == "IPF.Imap" || ClassType == "IPF.NOTE" || ClassType == "")
                        {
                            FilterMailItem fmi = new FilterMailItem();
                            fmi.ShowDialog();
                            if (m_BoolFilter)
                            {
                                WaitForm progressDialog = new WaitForm(8);
                                Thread t1 = new Thread(() =>
                                {
                                    m_instanceBool = true;
                                    // The worker lambda captures finfo, so the routine filters
                                    // exactly the folder found on the UI thread before the dialog
                                    // opened.
                                    FunToFilterMailItemPST(finfo);
                                    progressDialog.Invoke(new Action(() =>
                                    {
                                        progressDialog.Close();
                                    }));
                                    m_instanceBool = false;
                                });
                                t1.Start();
                                progressDialog.ShowDialog();
                            }
                            else if (m_ResetFilter)
                            {
                                WaitForm progressDialog = new WaitForm(10);
                                Thread t1 = new Thread(() =>
                                {
                                    m_instanceBool = true;
                                    NodeDualclick();
                                    progressDialog.Invoke(new Action(() =>
                                    {
                                        progressDialog.Close();
                                    }));
                                    m_instanceBool = false;
                                });
                                t1.Start();
                                progressDialog.ShowDialog();
                            }
                        }
                        else if (ClassType == "IPF.Contact")
                        {
                            // Contact folders in a PST use FilterContactItem and pass finfo to
                            // FunToFilterContactItemPST.
                            FilterContactItem fmi = new FilterContactItem();
                            fmi.ShowDialog();
                            do
                            {
                            } while (fmi.Visible);
                            // Apart from waiting on the dialog's Visible state, the contact branch
                            // checks the flags exactly like the mail branch.
                            if (m_BoolFilter)
                            {
                                WaitForm progressDialog = new WaitForm(8);
                                Thread t1 = new Thread(() =>
                                {
                                    m_instanceBool = true;
                                    FunToFilterContactItemPST(finfo);
                                    progressDialog.Invoke(new Action(() =>
                                    {
                                        progressDialog.Close();
                                    }));
                                    m_instanceBool = false;
                                });
                                t1.Start();
                                progressDialog.ShowDialog();
                            }
                            else if (m_ResetFilter)
                            {
                                WaitForm progressDialog = new WaitForm(10);
                                Thread t1 = new Thread(() =>
                                {
                                    m_instanceBool = true;
                                    NodeDualclick();
                                    progressDialog.Invoke(new Action(() =>
                                    {
                                        progressDialog.Close();
                                    }));
                                    m_instanceBool = false;
                                });
                                t1.Start();
                                progressDialog.ShowDialog();
                            }
                        }
                        else if (ClassType == "IPF.Appointment")
                        {
                            // Appointment folders in a PST use FilterCalendarItem and pass finfo
                            // to FunToFilterCalendarItemPST.
                            FilterCalendarItem fmi = new FilterCalendarItem();
                            fmi.ShowDialog();
                            if (m_BoolFilter)
                            {
                                WaitForm progressDialog = new WaitForm(8);
                                Thread t1 = new Thread(() =>
                                {
                                    m_instanceBool = true;
                                    FunToFilterCalendarItemPST(finfo);
                                    progressDialog.Invoke(new Action(() =>
                                    {
                                        progressDialog.Close();
                                    }));
                                    m_instanceBool = false;
                                });
                                t1.Start();
                                progressDialog.ShowDialog();
                            }
                            else if (m_ResetFilter)
                            {
                                WaitForm progressDialog = new WaitForm(10);
                                Thread t1 = new Thread(() =>
                                {
                                    m_instanceBool = true;
                                    NodeDualclick();
                                    progressDialog.Invoke(new Action(() =>
                                    {
                                        progressDialog.Close();
                                    }));
                                    m_instanceBool = false;
                                });
                                t1.Start();
                                progressDialog.ShowDialog();
                            }
                        }
                        else if (ClassType == "IPF.Task")
                        {
                            // Task folders in a PST use FilterTaskItem and pass finfo to
                            // FunToFilterTaskItemPST.
                            FilterTaskItem fmi = new FilterTaskItem();
                            fmi.ShowDialog();
                            if (m_BoolFilter)
                            {
                                WaitForm progressDialog = new WaitForm(8);
                                Thread t1 = new Thread(() =>
                                {
                                    m_instanceBool = true;
                                    FunToFilterTaskItemPST(finfo);
                                    progressDialog.Invoke(new Action(() =>
                                    {
                                        progressDialog.Close();
                                    }));
                                    m_instanceBool = false;
                                });
                                t1.Start();
                                progressDialog.ShowDialog();
                            }
                            else if (m_ResetFilter)
                            {
                                WaitForm progressDialog = new WaitForm(10);
                                Thread t1 = new Thread(() =>
                                {
                                    m_instanceBool = true;
                                    NodeDualclick();
                                    progressDialog.Invoke(new Action(() =>
                                    {
                                        progressDialog.Close();
                                    }));
                                    m_instanceBool = false;
                                });
                                t1.Start();
                                progressDialog.ShowDialog();
                            }
                        }
                    }
                    // m_PS is disposed and cleared only after the modal wait form has returned,
                    // when the worker that reads through finfo has finished. The missing-folder
                    // case and unlisted container classes reach this release too.
                    if (m_PS != null)
                    {
                        m_PS.Dispose();
                        m_PS = null;
                    }
                }
                else if (m_ViewType.Equals("MBOX Root Folder") || m_ViewType.Equals("MBOX File") || m_ViewType.Equals("MBOX Folder"))
                {
                    // The MBOX source is described by the node's tag. This cast sits outside the
                    // inner try, so a tag of another type is reported by the outer catch.
                    FolderIdGetSet fidSet = (FolderIdGetSet)m_ViewNode.Tag;
                    try
                    {
                        // MBOX sources always use the mail filter dialog, whichever of the three
                        // MBOX view types is shown.
                        FilterMailItem fmi = new FilterMailItem();
                        fmi.ShowDialog();
                        if (m_BoolFilter)
                        {
                            WaitForm progressDialog = new WaitForm(8);
                            Thread t1 = new Thread(() =>
                            {
                                m_instanceBool = true;
                                try
                                {
                                    string[] files = m_ViewType.Equals("MBOX File") ? null : (fidSet.files ?? new string[0]); // folder nodes list files[], one message each, rows tagged with the path
                                    // For a single MBOX file, funToReadMBOX returns every message
                                    // at once. For folder nodes, the list starts with one null
                                    // slot per file and each slot is loaded only when the loop
                                    // reaches it. For example, files {a, b, c} give three nulls
                                    // and a count of 3.
                                    List<global::Aspose.Email.MailMessage> MailList = files == null ? funToReadMBOX(fidSet.Path) : new List<global::Aspose.Email.MailMessage>(new global::Aspose.Email.MailMessage[files.Length]);
                                    List<global::Aspose.Email.MailMessage> listMail = new List<global::Aspose.Email.MailMessage>();
                                    List<int> index = new List<int>();
                                    // If the source yields no messages, none of the grid, button
                                    // or label updates run, and the rows shown before filtering
                                    // stay in place.
                                    int MailListCount = MailList.Count;
                                    if (MailListCount > 0)
                                    {
                                        for (int i = 0; i < MailListCount; i++)
                                        {
                                            try
                                            {
                                                // The null-coalescing assignment loads an empty slot
                                                // from files[i] as EML and stores it back, so the
                                                // later listMail.Add picks up that same MailMessage.
                                                // It is converted to MapiMessage only for the shared
                                                // check, and the grid gets the MailMessage form.
                                                if (FunToCheckFilterMailItemAll(global::Aspose.Email.Mapi.MapiMessage.FromMailMessage(MailList[i] = MailList[i] ?? global::Aspose.Email.MailMessage.Load(files[i], new global::Aspose.Email.EmlLoadOptions()))))
                                                {
                                                    // index keeps each match's position in the source in
                                                    // step with listMail. For example, if only b and c
                                                    // of {a, b, c} pass, listMail holds their two
                                                    // messages and index holds 1 and 2.
                                                    listMail.Add(MailList[i]);
                                                    index.Add(i);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // A message that fails to load, convert or check is
                                                // logged and skipped, and the loop goes on with the
                                                // rest of the source.
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            }
                                        }
                                        // These updates go through Invoke because this code runs
                                        // on the worker thread. The grid is cleared only after the
                                        // whole source has been scanned, so the old rows stay
                                        // visible during loading.
                                        dataGridView1.Invoke(new Action(() =>
                                        {
                                            dataGridView1.Rows.Clear();
                                        }));
                                        // Both paging buttons are disabled after a filter run,
                                        // since all matches are added as one list.
                                        buttonForward.Invoke(new Action(() =>
                                        {
                                            buttonForward.Enabled = false;
                                        }));
                                        buttonBack.Invoke(new Action(() =>
                                        {
                                            buttonBack.Enabled = false;
                                        }));
                                        labelCountShow.Invoke(new Action(() =>
                                        {
                                            // All three numbers are the match count. For example,
                                            // 3 matches among 10 messages read "3 to 3 items of
                                            // 3"; the number of messages scanned never appears.
                                            labelCountShow.Text = ("" + (listMail.Count).ToString() + " to " + (listMail.Count).ToString()
                                                + " items of " + (listMail.Count).ToString());
                                        }));
                                        if (listMail.Count > 0)
                                        {
                                            for (int i = 0; i < listMail.Count; i++)
                                            {
                                                // Rows are added in source order. For folder nodes
                                                // the path is the file behind the message. For a
                                                // single MBOX file, where files is null, it is an
                                                // empty string, and index[i] carries the message's
                                                // position within that file.
                                                toAddEMLItem(listMail[i], index[i], files == null ? "" : files[index[i]]);
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Failures outside the per-message try, such as funToReadMBOX
                                    // throwing, are logged and shown with an error icon. An
                                    // exception while logging or showing is swallowed so the
                                    // worker still reaches the close.
                                    try
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        TopMostMessageBox.Show(ex.Message, "VelveTra", MessageBoxButtons.OK, MessageBoxIcon.Error);

                                    }
                                    catch (Exception ex1)
                                    {
                                    }
                                }
                                // This close is reached both after success and after a caught
                                // failure, which releases the ShowDialog call on the UI thread.
                                progressDialog.Invoke(new Action(() =>
                                {
                                    progressDialog.Close();
                                }));
                                m_instanceBool = false;
                            });
                            t1.Start();
                            progressDialog.ShowDialog();
                        }
                        else if (m_ResetFilter)
                        {
                            // Reset for MBOX views runs NodeDualclick under a wait form, as for
                            // the other sources.
                            WaitForm progressDialog = new WaitForm(10);
                            Thread t1 = new Thread(() =>
                            {
                                m_instanceBool = true;
                                NodeDualclick();
                                progressDialog.Invoke(new Action(() =>
                                {
                                    progressDialog.Close();
                                }));
                                m_instanceBool = false;
                            });
                            t1.Start();
                            progressDialog.ShowDialog();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors from the dialog or from starting the work are logged and shown
                        // with an information icon, unlike the error icon used inside the worker.
                        try
                        {
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            TopMostMessageBox.Show(ex.Message, "VelveTra", MessageBoxButtons.OK, MessageBoxIcon.Information);

                        }
                        catch (Exception ex1)
                        {
                        }
                    }

                }
                else if (m_ViewType.Equals("EML Folder"))
                {
                    // EML Folder view. The worker scans the directory named by m_ViewFolder rather
                    // than a list of files. The node tag is still cast to FolderIdGetSet here,
                    // outside the inner try.
                    FolderIdGetSet fidSet1 = (FolderIdGetSet)m_ViewNode.Tag;
                    try
                    {
                        FilterMailItem fmi = new FilterMailItem();
                        fmi.ShowDialog();
                        if (m_BoolFilter)
                        {
                            WaitForm progressDialog = new WaitForm(8);
                            Thread t1 = new Thread(() =>
                            {
                                m_instanceBool = true;
                                try
                                {
                                    DirectoryInfo di = new DirectoryInfo(m_ViewFolder);
                                    // GetFiles with only a pattern searches the top directory, not
                                    // subfolders. An empty directory yields zero files and leaves
                                    // the grid and label as they were.
                                    FileInfo[] fileList = di.GetFiles("*.eml");
                                    int length = fileList.Length;
                                    if (length > 0)
                                    {
                                        // listMail and path are filled together, so path[i] is the
                                        // file that listMail[i] came from.
                                        List<global::Aspose.Email.Mapi.MapiMessage> listMail = new List<global::Aspose.Email.Mapi.MapiMessage>();
                                        List<string> path = new List<string>();
                                        List<int> index = new List<int>();
                                        for (int i = 0; i < length; i++)
                                        {
                                            try
                                            {
                                                // Each file gets a fresh EmlLoadOptions with
                                                // PreserveTnefAttachments enabled. The MSG branches
                                                // set the same flag on MsgLoadOptions, and the EMLX
                                                // branches set a different option.
                                                global::Aspose.Email.EmlLoadOptions loadOptions = new global::Aspose.Email.EmlLoadOptions();
                                                loadOptions.PreserveTnefAttachments = true;
                                                global::Aspose.Email.Mapi.MapiMessage mI = global::Aspose.Email.Mapi.MapiMessage.Load(fileList[i].FullName, loadOptions);
                                                // Unlike the MBOX branch, files load straight into
                                                // MapiMessage, so the object that passes the check
                                                // is the same one added as a row.
                                                if (FunToCheckFilterMailItemAll(mI))
                                                {
                                                    listMail.Add(mI);
                                                    path.Add(fileList[i].FullName);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            }
                                        }
                                        // The grid is cleared whenever the directory had at least
                                        // one file, even if nothing matched. In that case it ends
                                        // empty with the label reading "0 to 0 items of 0".
                                        dataGridView1.Invoke(new Action(() =>
                                        {
                                            dataGridView1.Rows.Clear();
                                        }));
                                        buttonForward.Invoke(new Action(() =>
                                        {
                                            buttonForward.Enabled = false;
                                        }));
                                        buttonBack.Invoke(new Action(() =>
                                        {
                                            buttonBack.Enabled = false;
                                        }));
                                        labelCountShow.Invoke(new Action(() =>
                                        {
                                            labelCountShow.Text = ("" + (listMail.Count).ToString() + " to " + (listMail.Count).ToString() +
                                            " items of " + (listMail.Count).ToString());
                                        }));
                                        if (listMail.Count > 0)
                                        {
                                            for (int i = 0; i < listMail.Count; i++)
                                            {
                                                // Each match becomes a row through toAddMSGItem,
                                                // tagged with its full file path.
                                                toAddMSGItem(listMail[i], path[i]);
                                            }
                                        }
                                    }

                                }
                                catch (Exception ex)
                                {
                                    // Errors such as the directory not existing, which makes
                                    // GetFiles throw, are logged and shown here. The wait form is
                                    // still closed afterwards.
                                    try
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        TopMostMessageBox.Show(ex.Message, "VelveTra", MessageBoxButtons.OK, MessageBoxIcon.Error);

                                    }
                                    catch (Exception ex1)
                                    {
                                    }
                                }
                                // Close runs after both success and caught failure, so the UI
                                // thread waiting in ShowDialog is released.
                                progressDialog.Invoke(new Action(() =>
                                {
                                    progressDialog.Close();
                                }));
                                m_instanceBool = false;
                            });
                            t1.Start();
                            progressDialog.ShowDialog();
                        }
                        else if (m_ResetFilter)
                        {
                            // Reset for an EML folder runs NodeDualclick, the same as the other
                            // file-based views.
                            WaitForm progressDialog = new WaitForm(10);
                            Thread t1 = new Thread(() =>
                            {
                                m_instanceBool = true;
                                NodeDualclick();
                                progressDialog.Invoke(new Action(() =>
                                {
                                    progressDialog.Close();
                                }));
                                m_instanceBool = false;
                            });
                            t1.Start();
                            progressDialog.ShowDialog();

                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors outside the worker, such as one raised by the dialog, are shown
                        // with an information icon.
                        try
                        {
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            TopMostMessageBox.Show(ex.Message, "VelveTra", MessageBoxButtons.OK, MessageBoxIcon.Information);

                        }
                        catch (Exception ex1)
                        {
                        }
                    }

                }

                else if (m_ViewType.Equals("EMLX Folder"))
                {
                    // EMLX Folder view. The scan matches the EML folder branch, but it lists
                    // *.emlx files and loads them with EMLX options.
                    FolderIdGetSet fidSet1 = (FolderIdGetSet)m_ViewNode.Tag;
                    try
                    {
                        FilterMailItem fmi = new FilterMailItem();
                        fmi.ShowDialog();
                        if (m_BoolFilter)
                        {
                            WaitForm progressDialog = new WaitForm(8);
                            Thread t1 = new Thread(() =>
                            {
                                m_instanceBool = true;
                                try
                                {


                                    DirectoryInfo di = new DirectoryInfo(m_ViewFolder);
                                    // Only the top level of m_ViewFolder is listed, and a folder
                                    // with no .emlx files leaves the current rows untouched.
                                    FileInfo[] fileList = di.GetFiles("*.emlx");
                                    int length = fileList.Length;
                                    if (length > 0)
                                    {
                                        List<global::Aspose.Email.Mapi.MapiMessage> listMail = new List<global::Aspose.Email.Mapi.MapiMessage>();
                                        List<string> path = new List<string>();
                                        List<int> index = new List<int>();
                                        for (int i = 0; i < length; i++)
                                        {
                                            try
                                            {
                                                // The options variable is typed as the base
                                                // LoadOptions. EMLX loading enables
                                                // PreserveEmbeddedMessageFormat instead of the TNEF
                                                // option used for EML and MSG.
                                                Aspose.Email.LoadOptions loadOptions = new global::Aspose.Email.EmlxLoadOptions();
                                                loadOptions.PreserveEmbeddedMessageFormat = true;
                                                global::Aspose.Email.Mapi.MapiMessage mI = global::Aspose.Email.Mapi.MapiMessage.Load(fileList[i].FullName, loadOptions);
                                                // Matches are kept as MapiMessage together with
                                                // their full paths for the row tags.
                                                if (FunToCheckFilterMailItemAll(mI))
                                                {
                                                    listMail.Add(mI);
                                                    path.Add(fileList[i].FullName);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            }
                                        }
                                        // The grid is cleared once the scan is done, whether or
                                        // not any file matched.
                                        dataGridView1.Invoke(new Action(() =>
                                        {
                                            dataGridView1.Rows.Clear();
                                        }));
                                        buttonForward.Invoke(new Action(() =>
                                        {
                                            buttonForward.Enabled = false;
                                        }));
                                        buttonBack.Invoke(new Action(() =>
                                        {
                                            buttonBack.Enabled = false;
                                        }));
                                        // The label shows the match count three times. For
                                        // example, 7 matches read "7 to 7 items of 7".
                                        labelCountShow.Invoke(new Action(() =>
                                        {
                                            labelCountShow.Text = ("" + (listMail.Count).ToString() + " to " + (listMail.Count).ToString()
                                                + " items of " + (listMail.Count).ToString());
                                        }));
                                        if (listMail.Count > 0)
                                        {
                                            for (int i = 0; i < listMail.Count; i++)
                                            {
                                                // Rows keep the order in which GetFiles returned the
                                                // files.
                                                toAddMSGItem(listMail[i], path[i]);
                                            }
                                        }
                                    }

                                }
                                catch (Exception ex)
                                {
                                    // A failure outside the per-file try is logged and shown with
                                    // an error icon. Exceptions from logging or showing are
                                    // swallowed.
                                    try
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        TopMostMessageBox.Show(ex.Message, "VelveTra", MessageBoxButtons.OK, MessageBoxIcon.Error);

                                    }
                                    catch (Exception ex1)
                                    {
                                    }
                                }
                                // The wait form closes after both success and caught failure.
                                progressDialog.Invoke(new Action(() =>
                                {
                                    progressDialog.Close();
                                }));
                                m_instanceBool = false;
                            });
                            t1.Start();
                            progressDialog.ShowDialog();
                        }
                        else if (m_ResetFilter)
                        {
                            // Reset for an EMLX folder runs NodeDualclick on a worker.
                            WaitForm progressDialog = new WaitForm(10);
                            Thread t1 = new Thread(() =>
                            {
                                m_instanceBool = true;
                                NodeDualclick();
                                progressDialog.Invoke(new Action(() =>
                                {
                                    progressDialog.Close();
                                }));
                                m_instanceBool = false;
                            });
                            t1.Start();
                            progressDialog.ShowDialog();

                        }
                    }
                    catch (Exception ex)
                    {
                        // Outer errors in the EMLX folder branch are logged and shown with an
                        // information icon.
                        try
                        {
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            TopMostMessageBox.Show(ex.Message, "VelveTra", MessageBoxButtons.OK, MessageBoxIcon.Information);

                        }
                        catch (Exception ex1)
                        {
                        }
                    }

                }

                else if (m_ViewType.Equals("MSG Folder"))
                {
                    // MSG Folder view. The top level of m_ViewFolder is scanned for *.msg files,
                    // with the same filter and row steps as the other folder views.
                    FolderIdGetSet fidSet1 = (FolderIdGetSet)m_ViewNode.Tag;
                    try
                    {
                        FilterMailItem fmi = new FilterMailItem();
                        fmi.ShowDialog();
                        if (m_BoolFilter)
                        {
                            WaitForm progressDialog = new WaitForm(8);
                            Thread t1 = new Thread(() =>
                            {
                                m_instanceBool = true;
                                try
                                {
                                    DirectoryInfo di = new DirectoryInfo(m_ViewFolder);
                                    // A directory with no .msg files skips all updates, so the
                                    // earlier rows remain.
                                    FileInfo[] fileList = di.GetFiles("*.msg");
                                    int length = fileList.Length;
                                    if (length > 0)
                                    {
                                        List<global::Aspose.Email.Mapi.MapiMessage> listMail = new List<global::Aspose.Email.Mapi.MapiMessage>();
                                        List<string> path = new List<string>();
                                        List<int> index = new List<int>();
                                        for (int i = 0; i < length; i++)
                                        {
                                            try
                                            {
                                                // Each file gets its own MsgLoadOptions with
                                                // PreserveTnefAttachments enabled before it is
                                                // loaded into a MapiMessage.
                                                global::Aspose.Email.MsgLoadOptions loadOptions = new global::Aspose.Email.MsgLoadOptions();
                                                loadOptions.PreserveTnefAttachments = true;
                                                global::Aspose.Email.Mapi.MapiMessage mI = global::Aspose.Email.Mapi.MapiMessage.Load(fileList[i].FullName, loadOptions);
                                                // A file that cannot be loaded as MSG throws inside
                                                // this try and is only logged.
                                                if (FunToCheckFilterMailItemAll(mI))
                                                {
                                                    listMail.Add(mI);
                                                    path.Add(fileList[i].FullName);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            }
                                        }
                                        // Clearing waits until every file has been checked, so the
                                        // grid never shows a half-filtered mix of old and new
                                        // rows.
                                        dataGridView1.Invoke(new Action(() =>
                                        {
                                            dataGridView1.Rows.Clear();
                                        }));
                                        buttonForward.Invoke(new Action(() =>
                                        {
                                            buttonForward.Enabled = false;
                                        }));
                                        buttonBack.Invoke(new Action(() =>
                                        {
                                            buttonBack.Enabled = false;
                                        }));
                                        labelCountShow.Invoke(new Action(() =>
                                        {
                                            // The label shows the match count three times, for
                                            // example "2 to 2 items of 2" for two matching files.
                                            labelCountShow.Text = ("" + (listMail.Count).ToString() + " to " + (listMail.Count).ToString() + 
                                                " items of " + (listMail.Count).ToString());
                                        }));
                                        if (listMail.Count > 0)
                                        {
                                            for (int i = 0; i < listMail.Count; i++)
                                            {
                                                // Each row gets the matched MapiMessage and the full
                                                // path it was loaded from.
                                                toAddMSGItem(listMail[i], path[i]);
                                            }
                                        }
                                    }

                                }
                                catch (Exception ex)
                                {
                                    // Worker-level failures are logged and shown with an error
                                    // icon.
                                    try
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        TopMostMessageBox.Show(ex.Message, "VelveTra", MessageBoxButtons.OK, MessageBoxIcon.Error);

                                    }
                                    catch (Exception ex1)
                                    {
                                    }
                                }
                                // The wait form is closed on every exit from the worker's try and
                                // catch.
                                progressDialog.Invoke(new Action(() =>
                                {
                                    progressDialog.Close();
                                }));
                                m_instanceBool = false;
                            });
                            t1.Start();
                            progressDialog.ShowDialog();
                        }
                        else if (m_ResetFilter)
                        {
                            // Reset for an MSG folder runs NodeDualclick under a wait form.
                            WaitForm progressDialog = new WaitForm(10);
                            Thread t1 = new Thread(() =>
                            {
                                m_instanceBool = true;
                                NodeDualclick();
                                progressDialog.Invoke(new Action(() =>
                                {
                                    progressDialog.Close();
                                }));
                                m_instanceBool = false;
                            });
                            t1.Start();
                            progressDialog.ShowDialog();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors outside the worker in this branch are reported with an
                        // information icon.
                        try
                        {
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            TopMostMessageBox.Show(ex.Message, "VelveTra", MessageBoxButtons.OK, MessageBoxIcon.Information);

                        }
                        catch (Exception ex1)
                        {
                        }
                    }

                }
                else if (m_ViewType.Equals("EML File"))
                {
                    // EML File view. The paths come from the files array of the node's
                    // FolderIdGetSet rather than a directory scan, so only the listed paths are
                    // filtered.
                    FolderIdGetSet fidSet1 = (FolderIdGetSet)m_ViewNode.Tag;
                    try
                    {
                        FilterMailItem fmi = new FilterMailItem();
                        fmi.ShowDialog();
                        if (m_BoolFilter)
                        {
                            WaitForm progressDialog = new WaitForm(8);
                            Thread t1 = new Thread(() =>
                            {
                                m_instanceBool = true;
                                try
                                {
                                    // A null files array makes reading its Length throw. That
                                    // failure is caught by the worker's catch, logged and shown.
                                    string[] fileArray = fidSet1.files;
                                    // An empty array skips all updates and leaves the current grid
                                    // rows.
                                    int length = fileArray.Length;
                                    if (length > 0)
                                    {
                                        List<global::Aspose.Email.Mapi.MapiMessage> listMail = new List<global::Aspose.Email.Mapi.MapiMessage>();
                                        List<string> path = new List<string>();
                                        List<int> index = new List<int>();
                                        for (int i = 0; i < length; i++)
                                        {
                                            try
                                            {
                                                // Listed files load with EML options that have
                                                // PreserveTnefAttachments enabled, as in the EML
                                                // folder branch.
                                                global::Aspose.Email.EmlLoadOptions loadOptions = new global::Aspose.Email.EmlLoadOptions();
                                                loadOptions.PreserveTnefAttachments = true;
                                                global::Aspose.Email.Mapi.MapiMessage mI = global::Aspose.Email.Mapi.MapiMessage.Load(fileArray[i], loadOptions);
                                                if (FunToCheckFilterMailItemAll(mI))
                                                {
                                                    listMail.Add(mI);
                                                    // The stored path is the array entry exactly as
                                                    // listed, and it becomes the row's tag.
                                                    path.Add(fileArray[i]);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            }
                                        }
                                        // The grid is cleared after every listed file has been
                                        // tried, even when none matched.
                                        dataGridView1.Invoke(new Action(() =>
                                        {
                                            dataGridView1.Rows.Clear();
                                        }));
                                        buttonForward.Invoke(new Action(() =>
                                        {
                                            buttonForward.Enabled = false;
                                        }));
                                        buttonBack.Invoke(new Action(() =>
                                        {
                                            buttonBack.Enabled = false;
                                        }));
                                        labelCountShow.Invoke(new Action(() =>
                                        {
                                            // Example: if 4 of 6 listed files match, the label
                                            // reads "4 to 4 items of 4".
                                            labelCountShow.Text = ("" + (listMail.Count).ToString() + " to " + (listMail.Count).ToString()
                                                + " items of " + (listMail.Count).ToString());
                                        }));
                                        if (listMail.Count > 0)
                                        {
                                            for (int i = 0; i < listMail.Count; i++)
                                            {
                                                // Rows follow the order of the files array.
                                                toAddMSGItem(listMail[i], path[i]);
                                            }
                                        }
                                    }

                                }
                                catch (Exception ex)
                                {
                                    // Worker-level failures, including a null files array, are
                                    // logged and shown with an error icon.
                                    try
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        TopMostMessageBox.Show(ex.Message, "VelveTra", MessageBoxButtons.OK, MessageBoxIcon.Error);

                                    }
                                    catch (Exception ex1)
                                    {
                                    }
                                }
                                // Closing here releases the modal wait form whether the scan
                                // succeeded or failed.
                                progressDialog.Invoke(new Action(() =>
                                {
                                    progressDialog.Close();
                                }));
                                m_instanceBool = false;
                            });
                            t1.Start();
                            progressDialog.ShowDialog();
                        }
                        else if (m_ResetFilter)
                        {
                            // Reset for an EML file list runs NodeDualclick on a worker.
                            WaitForm progressDialog = new WaitForm(10);
                            Thread t1 = new Thread(() =>
                            {
                                m_instanceBool = true;
                                NodeDualclick();
                                progressDialog.Invoke(new Action(() =>
                                {
                                    progressDialog.Close();
                                }));
                                m_instanceBool = false;
                            });
                            t1.Start();
                            progressDialog.ShowDialog();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors outside the worker are shown with an information icon.
                        try
                        {
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            TopMostMessageBox.Show(ex.Message, "VelveTra", MessageBoxButtons.OK, MessageBoxIcon.Information);

                        }
                        catch (Exception ex1)
                        {
                        }
                    }
                }

                else if (m_ViewType.Equals("EMLX File"))
                {
                    // EMLX File view. The listed paths from the node tag are loaded as EMLX, with
                    // no directory scan.
                    FolderIdGetSet fidSet1 = (FolderIdGetSet)m_ViewNode.Tag;
                    try
                    {
                        FilterMailItem fmi = new FilterMailItem();
                        fmi.ShowDialog();
                        if (m_BoolFilter)
                        {
                            WaitForm progressDialog = new WaitForm(8);
                            Thread t1 = new Thread(() =>
                            {
                                m_instanceBool = true;
                                try
                                {
                                    // A null files array throws on the Length read and is handled
                                    // by the worker's catch.
                                    string[] fileArray = fidSet1.files;
                                    int length = fileArray.Length;
                                    if (length > 0)
                                    {
                                        List<global::Aspose.Email.Mapi.MapiMessage> listMail = new List<global::Aspose.Email.Mapi.MapiMessage>();
                                        List<string> path = new List<string>();
                                        List<int> index = new List<int>();
                                        for (int i = 0; i < length; i++)
                                        {
                                            try
                                            {
                                                // EMLX options enable PreserveEmbeddedMessageFormat
                                                // for each listed file, as in the EMLX folder
                                                // branch.
                                                Aspose.Email.LoadOptions loadOptions = new global::Aspose.Email.EmlxLoadOptions();
                                                loadOptions.PreserveEmbeddedMessageFormat = true;
                                                global::Aspose.Email.Mapi.MapiMessage mI = global::Aspose.Email.Mapi.MapiMessage.Load(fileArray[i], loadOptions);
                                                if (FunToCheckFilterMailItemAll(mI))
                                                {
                                                    listMail.Add(mI);
                                                    path.Add(fileArray[i]);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            }
                                        }
                                        // The grid is cleared only when the array had at least one
                                        // entry.
                                        dataGridView1.Invoke(new Action(() =>
                                        {
                                            dataGridView1.Rows.Clear();
                                        }));
                                        buttonForward.Invoke(new Action(() =>
                                        {
                                            buttonForward.Enabled = false;
                                        }));
                                        buttonBack.Invoke(new Action(() =>
                                        {
                                            buttonBack.Enabled = false;
                                        }));
                                        labelCountShow.Invoke(new Action(() =>
                                        {
                                            // All three figures in the label are the match count.
                                            labelCountShow.Text = ("" + (listMail.Count).ToString() + " to " + (listMail.Count).ToString()
                                                + " items of " + (listMail.Count).ToString());
                                        }));
                                        if (listMail.Count > 0)
                                        {
                                            for (int i = 0; i < listMail.Count; i++)
                                            {
                                                // Each match is added with the path exactly as
                                                // listed in the array.
                                                toAddMSGItem(listMail[i], path[i]);
                                            }
                                        }
                                    }

                                }
                                catch (Exception ex)
                                {
                                    // Failures outside the per-file try are logged and shown with
                                    // an error icon.
                                    try
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        TopMostMessageBox.Show(ex.Message, "VelveTra", MessageBoxButtons.OK, MessageBoxIcon.Error);

                                    }
                                    catch (Exception ex1)
                                    {
                                    }
                                }
                                // The wait form is closed after success or a caught failure.
                                progressDialog.Invoke(new Action(() =>
                                {
                                    progressDialog.Close();
                                }));
                                m_instanceBool = false;
                            });
                            t1.Start();
                            progressDialog.ShowDialog();
                        }
                        else if (m_ResetFilter)
                        {
                            // Reset for an EMLX file list runs NodeDualclick under a wait form.
                            WaitForm progressDialog = new WaitForm(10);
                            Thread t1 = new Thread(() =>
                            {
                                m_instanceBool = true;
                                NodeDualclick();
                                progressDialog.Invoke(new Action(() =>
                                {
                                    progressDialog.Close();
                                }));
                                m_instanceBool = false;
                            });
                            t1.Start();
                            progressDialog.ShowDialog();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Outer errors in this branch are shown with an information icon.
                        try
                        {
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            TopMostMessageBox.Show(ex.Message, "VelveTra", MessageBoxButtons.OK, MessageBoxIcon.Information);

                        }
                        catch (Exception ex1)
                        {
                        }
                    }
                }

                else if (m_ViewType.Equals("MSG File"))
                {
                    // MSG File view. The listed paths from the node tag are loaded with MSG
                    // options and filtered like the other file lists.
                    FolderIdGetSet fidSet1 = (FolderIdGetSet)m_ViewNode.Tag;
                    try
                    {
                        FilterMailItem fmi = new FilterMailItem();
                        fmi.ShowDialog();
                        if (m_BoolFilter)
                        {
                            WaitForm progressDialog = new WaitForm(8);
                            Thread t1 = new Thread(() =>
                            {
                                m_instanceBool = true;
                                try
                                {
                                    // A null array throws here and is reported by the worker's
                                    // catch; an empty array does nothing.
                                    string[] fileArray = fidSet1.files;
                                    int length = fileArray.Length;
                                    if (length > 0)
                                    {
                                        List<global::Aspose.Email.Mapi.MapiMessage> listMail = new List<global::Aspose.Email.Mapi.MapiMessage>();
                                        List<string> path = new List<string>();
                                        List<int> index = new List<int>();
                                        for (int i = 0; i < length; i++)
                                        {
                                            try
                                            {
                                                // Each listed file gets new MsgLoadOptions with
                                                // PreserveTnefAttachments enabled.
                                                global::Aspose.Email.MsgLoadOptions loadOptions = new global::Aspose.Email.MsgLoadOptions();
                                                loadOptions.PreserveTnefAttachments = true;
                                                global::Aspose.Email.Mapi.MapiMessage mI = global::Aspose.Email.Mapi.MapiMessage.Load(fileArray[i], loadOptions);
                                                if (FunToCheckFilterMailItemAll(mI))
                                                {
                                                    listMail.Add(mI);
                                                    path.Add(fileArray[i]);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                            }
                                        }
                                        // Clearing happens through Invoke after all listed files
                                        // have been tried.
                                        dataGridView1.Invoke(new Action(() =>
                                        {
                                            dataGridView1.Rows.Clear();
                                        }));
                                        buttonForward.Invoke(new Action(() =>
                                        {
                                            buttonForward.Enabled = false;
                                        }));
                                        buttonBack.Invoke(new Action(() =>
                                        {
                                            buttonBack.Enabled = false;
                                        }));
                                        // For example, a single matching file out of three gives
                                        // "1 to 1 items of 1".
                                        labelCountShow.Invoke(new Action(() =>
                                        {
                                            labelCountShow.Text = ("" + (listMail.Count).ToString() + " to " + (listMail.Count).ToString()
                                       + " items of " + (listMail.Count).ToString());
                                        }));
                                        if (listMail.Count > 0)
                                        {
                                            for (int i = 0; i < listMail.Count; i++)
                                            {
                                                // Matches are added in array order, each tagged with
                                                // its listed path.
                                                toAddMSGItem(listMail[i], path[i]);
                                            }
                                        }
                                    }

                                }
                                catch (Exception ex)
                                {
                                    // Worker-level failures are logged and shown with an error
                                    // icon, and problems while reporting them are swallowed.
                                    try
                                    {
                                        WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                        TopMostMessageBox.Show(ex.Message, "VelveTra", MessageBoxButtons.OK, MessageBoxIcon.Error);

                                    }
                                    catch (Exception ex1)
                                    {
                                    }
                                }
                                // The close lets ShowDialog on the UI thread return.
                                progressDialog.Invoke(new Action(() =>
                                {
                                    progressDialog.Close();
                                }));
                                m_instanceBool = false;
                            });
                            t1.Start();
                            progressDialog.ShowDialog();
                        }
                        else if (m_ResetFilter)
                        {
                            // Reset for an MSG file list runs NodeDualclick on a worker.
                            WaitForm progressDialog = new WaitForm(10);
                            Thread t1 = new Thread(() =>
                            {
                                m_instanceBool = true;
                                NodeDualclick();
                                progressDialog.Invoke(new Action(() =>
                                {
                                    progressDialog.Close();
                                }));
                                m_instanceBool = false;
                            });
                            t1.Start();
                            progressDialog.ShowDialog();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Outer errors in this branch are shown with an information icon.
                        try
                        {
                            WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            TopMostMessageBox.Show(ex.Message, "VelveTra", MessageBoxButtons.OK, MessageBoxIcon.Information);

                        }
                        catch (Exception ex1)
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures from the Outlook and PST branches, or from steps outside the file
                // branches' own catches, end up here. An open session is logged off first, so a
                // failed lookup does not leave it logged on.
                if (m_NS != null)
                {
                    if (m_NS.LoggedOn)
                    {
                        m_NS.Logoff();
                    }
                }
                // Each log entry holds a timestamp, three underscores, the message, the stack
                // trace and a separator line.
                WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                // This box is owned by the main form, unlike the TopMostMessageBox used inside the
                // branches.
                MessageBox.Show(this, ex.Message, "VelveTra", MessageBoxButtons.OK, MessageBoxIcon.Error);

            }


        }

    }
}
