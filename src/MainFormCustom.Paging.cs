/*
 * Moves the message grid one page of up to 1000 items back or forward within the folder being
 * viewed. The source is chosen by m_ViewType: an Outlook store through Redemption, a PST/OST file,
 * or an OLM file. Both methods share the paging state: m_ViewInitial is the number of items before
 * the page, m_ViewLast is the last item shown, and m_LastAddition is the size backItems will
 * subtract from m_ViewLast. Each call clears the grid, opens its source afresh, updates the Back
 * and Forward buttons and the count label, adds each message of the new page, and logs off or
 * disposes on success and on failure. All control changes go through Invoke so the methods can run
 * off the UI thread.
 */
using System;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Mapi;
using System.Data.OleDb;
using System.Linq;
using Redemption;
using System.Security.Cryptography;
using Aspose.Email.Storage.Pst;
using Aspose.Email.Storage.Olm;
using System.Security.Cryptography.X509Certificates;

namespace BelsaNor
{
    #region MainForm Definition
    public partial class MainFormCustom : Form
    {
        /// <summary>
        /// Shows the previous page. The start drops by 1000, or is reset to 0 when the start is
        /// below 2000, and the end drops by m_LastAddition so a short last page is undone exactly.
        /// Example with 2500 items showing 2001 to 2500 (initial 2000, last 2500, addition 500):
        /// back gives 1001 to 2000, and back again gives 1 to 1000 with Back disabled.
        /// </summary>
        public void backItems()
        {
            try
            {
                // An empty m_ViewType means no folder is being viewed, and then nothing happens,
                // not even clearing the grid.
                if (!m_ViewType.Equals(""))
                {
                    // The grid is emptied before the source is read, so the rows of the new page
                    // replace the old ones instead of being appended.
                    dataGridView1.Invoke(new Action(() => {
                        dataGridView1.Rows.Clear();                       
                    }));

                    if (m_ViewType.Equals("Outlook"))
                    {
                        try
                        {
                            // Any earlier logon is closed before logging on again to
                            // m_ChoosedProfile; the Type.Missing arguments leave Logon's optional
                            // parameters unset.
                            if (m_NS != null && m_NS.LoggedOn == true)
                                m_NS.Logoff();
                            m_NS.Logon(m_ChoosedProfile,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing);
                            // The viewed folder is found again from the store id and folder id
                            // kept in m_ViewStoreID and m_ViewFolder, since no folder object is
                            // held between calls.
                            RDOFolder folder = m_NS.GetStoreFromID(m_ViewStoreID).GetFolderFromID(m_ViewFolder);
                            int count = folder.Items.Count;
                            // When the start minus 1000 is under 1000, that is when the start is
                            // below 2000, the previous page is the first one: Back is disabled and
                            // the start reset to 0. Forward is enabled in both branches because
                            // the page just left lies after the new one.
                            if (m_ViewInitial-1000 < 1000)
                            {
                                buttonBack.Invoke(new Action(() => {
                                    buttonBack.Enabled = false;
                                }));
                                buttonForward.Invoke(new Action(() => {
                                    buttonForward.Enabled = true;
                                }));

                                m_ViewInitial = 0;
                                // Subtracting m_LastAddition rather than 1000 undoes a short final
                                // page; it is then reset to 1000 because every page before the
                                // last one is full.
                                m_ViewLast = m_ViewLast - m_LastAddition;
                                m_LastAddition = 1000;
                                labelCountShow.Invoke(new Action(() => {
                                    labelCountShow.Text = "1 to " + m_ViewLast.ToString() + " items of " + count.ToString();
                                }));
                            }
                            else
                            {
                                buttonForward.Invoke(new Action(() => {
                                    buttonForward.Enabled = true;
                                }));
                                m_ViewInitial = m_ViewInitial - 1000;
                                m_ViewLast = m_ViewLast - m_LastAddition;
                                m_LastAddition = 1000;
                                labelCountShow.Invoke(new Action(() => {
                                    // The label is 1-based while m_ViewInitial counts the items
                                    // before the page, so a start of 1000 shows as 1001.
                                    labelCountShow.Text = (m_ViewInitial+1).ToString() + " to " + m_ViewLast.ToString() + " items of " + count.ToString();
                                }));
                            }

                            RDOItems items = folder.Items;
                            // Redemption items are 1-based, so indexes initial + 1 through last
                            // are exactly the page. Example: initial 1000 and last 2000 read items
                            // 1001 to 2000.
                            for (int i = m_ViewInitial + 1; i <= m_ViewLast; i++)
                            {
                                bool sendAgain = false;
                                do
                                {
                                    sendAgain = false;
                                    // The item is fetched again on each pass of the retry loop,
                                    // not reused from the failed pass.
                                    RDOMail msg = items[i];

                                    try
                                    {
                                        toAddOutlookMSG(msg, funToReturnViewType(folder, "outlook"));
                                    }
                                    catch (Exception outlooksmallex)
                                    {
                                        try
                                        {
                                            WriteLog(System.DateTime.Now.ToString() + "___" + outlooksmallex.Message + "\n" + outlooksmallex.StackTrace + "\n______________________________________\n\n\n");
                                        }
                                        catch (Exception)
                                        {

                                        }
                                        // A failure whose message mentions memory makes the same
                                        // item be tried again, and this repeats for as long as
                                        // that error recurs; any other failure only logs and moves
                                        // on to the next item.
                                        if (outlooksmallex.Message.ToUpper().Contains("MEMORY"))
                                        {
                                            sendAgain = true;
                                        }
                                    }
                                } while (sendAgain);
                            }
                            m_NS.Logoff();
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                // Logs off only if the logon got that far, then logs and shows the
                                // error; a failure inside this handler is ignored.
                                if (m_NS != null && m_NS.LoggedOn == true)
                                    m_NS.Logoff();
                                WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                    if (m_ViewType.Equals("OST/PST"))
                    {
                        try
                        {
                            m_PS = PersonalStorage.FromFile(m_ViewFile, false);
                            FolderInfo folder = null;
                            m_PS.TryToGetFolderById(m_ViewFolder, out folder);
                            // An empty folder leaves the paging state, buttons and label
                            // untouched, and the grid stays cleared.
                            if (folder.ContentCount > 0)
                            {
                                int count = folder.ContentCount;
                                if (m_ViewInitial - 1000 < 1000)
                                {
                                    buttonBack.Invoke(new Action(() => {
                                        buttonBack.Enabled = false;
                                    }));
                                    buttonForward.Invoke(new Action(() => {
                                        buttonForward.Enabled = true;
                                    }));

                                    m_ViewInitial = 0;
                                    m_ViewLast = m_ViewLast - m_LastAddition;
                                    m_LastAddition = 1000;
                                    labelCountShow.Invoke(new Action(() => {
                                        labelCountShow.Text = "1 to " + m_ViewLast.ToString() + " items of " + count.ToString();
                                    }));
                                }
                                else
                                {
                                    buttonForward.Invoke(new Action(() => {
                                        buttonForward.Enabled = true;
                                    }));
                                    m_ViewInitial = m_ViewInitial - 1000;
                                    m_ViewLast = m_ViewLast - m_LastAddition;
                                    m_LastAddition = 1000;
                                    labelCountShow.Invoke(new Action(() => {
                                        labelCountShow.Text = (m_ViewInitial + 1).ToString() + " to " + m_ViewLast.ToString() + " items of " + count.ToString();
                                    }));
                                }

                                // m_ViewInitial, the number of items before the page, serves as
                                // the start offset and 1000 as the page size. Example: start 1000
                                // asks for the messages after the first thousand.
                                foreach (Aspose.Email.Storage.Pst.MessageInfo m in folder.GetContents(m_ViewInitial, 1000))
                                {
                                    toAddPSTMSG(m, funToReturnViewType(folder, "pst"));
                                }
                            }
                            // m_PS is set to null after disposing so the catch below does not
                            // dispose it a second time.
                            m_PS.Dispose();
                            m_PS = null;
                        }
                        catch (Exception ex) {
                            try
                            {
                                WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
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
                    if (m_ViewType.Equals("OLM"))
                    {
                        try
                        {
                            m_OLM = OlmStorage.FromFile(m_ViewFile);
                            OlmFolder folder = null;
                            // INBOX is looked up by that name alone; any other folder is found by
                            // walking the path built from m_ViewRootID and m_ViewFolder.
                            if (m_ViewFolder == "INBOX")
                            {
                                folder = m_OLM.GetFolder(m_ViewFolder, true);

                            }
                            else
                            {
                                string id = m_ViewRootID + m_ViewFolder;
                                // The path is split at backslashes; the first segment is looked up
                                // in the storage and each further one as a sub-folder of the
                                // folder found so far. Example: "A\B\C" opens A, then B inside A,
                                // then C inside B.
                                string[] idLevel = id.Substring(0, id.Length).Split('\\');
                                for (int index = 0; index < idLevel.Count(); index++)
                                {
                                    if (folder == null)
                                    {
                                        folder = m_OLM.GetFolder(idLevel[index], true);
                                    }
                                    else
                                    {
                                        folder = folder.GetSubFolder(idLevel[index], true);
                                    }

                                }
                            }
                            // As in the PST branch, an empty folder changes nothing but the
                            // already cleared grid.
                            if (folder.MessageCount > 0)
                            {
                                int count = folder.MessageCount;
                                if (m_ViewInitial - 1000 < 1000)
                                {
                                    buttonBack.Invoke(new Action(() => {
                                        buttonBack.Enabled = false;
                                    }));
                                    buttonForward.Invoke(new Action(() => {
                                        buttonForward.Enabled = true;
                                    }));

                                    m_ViewInitial = 0;
                                    m_ViewLast = m_ViewLast - m_LastAddition;
                                    m_LastAddition = 1000;
                                    labelCountShow.Invoke(new Action(() => {
                                        labelCountShow.Text = "1 to " + m_ViewLast.ToString() + " items of " + count.ToString();
                                    }));
                                }
                                else
                                {
                                    buttonForward.Invoke(new Action(() => {
                                        buttonForward.Enabled = true;
                                    }));
                                    m_ViewInitial = m_ViewInitial - 1000;
                                    m_ViewLast = m_ViewLast - m_LastAddition;
                                    m_LastAddition = 1000;
                                    labelCountShow.Invoke(new Action(() => {
                                        labelCountShow.Text = (m_ViewInitial + 1).ToString() + " to " + m_ViewLast.ToString() + " items of " + count.ToString();
                                    }));
                                }

                                // EnumerateMessages gets the same start offset and page size as
                                // GetContents in the PST branch, and rows are added while the
                                // messages are enumerated.
                                foreach (Aspose.Email.Storage.Olm.OlmMessageInfo m in folder.EnumerateMessages(m_ViewInitial, 1000))
                                {
                                    toAddOLMMSG(m);
                                }
                            }
                            // Disposing and clearing m_OLM here keeps the catch below from
                            // disposing it again.
                            m_OLM.Dispose();
                            m_OLM = null;
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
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
                }
            }
            catch (Exception ex)
            {
                // This outer catch only shows errors from outside the per-source blocks, such as
                // clearing the grid, and does not log them.
                TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        
        /// <summary>
        /// Shows the next page. If the folder holds more items than m_ViewLast, the new page starts
        /// right after it and runs 1000 further, or to the end when fewer remain, and its size is
        /// kept in m_LastAddition for backItems. Example with 2500 items showing 1001 to 2000:
        /// forward gives 2001 to 2500, sets m_LastAddition to 500 and disables Forward.
        /// </summary>
        public void ForwardItems()
        {
            try
            {
                if (!m_ViewType.Equals(""))
                {
                    // The grid is cleared before the check for a next page, so when there is none
                    // the call returns with the grid empty.
                    dataGridView1.Invoke(new Action(() => {
                        dataGridView1.Rows.Clear();
                    }));

                    if (m_ViewType.Equals("Outlook"))
                    {
                        try
                        {
                            if (m_NS != null && m_NS.LoggedOn == true)
                                m_NS.Logoff();
                            m_NS.Logon(m_ChoosedProfile, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                            RDOFolder folder = m_NS.GetStoreFromID(m_ViewStoreID).GetFolderFromID(m_ViewFolder);
                            int count = folder.Items.Count;
                            // A next page exists only when items remain past m_ViewLast; Back is
                            // then enabled because the current page lies before the new one.
                            if (count > m_ViewLast)
                            {
                                buttonBack.Invoke(new Action(() => {
                                    buttonBack.Enabled = true;
                                }));

                                // When the next 1000 would reach or pass the end, this is the last
                                // page: Forward is disabled and the page ends at count. Example:
                                // last 2000 and count 3000 give 2001 to 3000 here, since 3000 >=
                                // 3000.
                                if (m_ViewLast + 1000 >= count)
                                {

                                    buttonForward.Invoke(new Action(() => {
                                        buttonForward.Enabled = false;
                                    }));

                                    labelCountShow.Invoke(new Action(() => {
                                        labelCountShow.Text = (m_ViewLast + 1).ToString() + " to " + count.ToString() + " items of " + count.ToString();
                                    }));
                                    // m_LastAddition is computed from the old m_ViewLast, so it
                                    // must be set before m_ViewLast is moved to count; backItems
                                    // later subtracts exactly this many.
                                    m_LastAddition = count - m_ViewLast;
                                    m_ViewInitial = m_ViewLast;
                                    m_ViewLast = count;
                                }
                                else
                                {

                                    buttonForward.Invoke(new Action(() => {
                                        buttonForward.Enabled = true;
                                    }));

                                    labelCountShow.Invoke(new Action(() => {
                                        labelCountShow.Text = (m_ViewLast + 1).ToString() + " to " + (m_ViewLast + 1000).ToString() + " items of " + count.ToString();
                                    }));
                                    m_LastAddition = 1000;
                                    // The new start is the old end, so the pages join with no gap
                                    // or overlap.
                                    m_ViewInitial = m_ViewLast;
                                    m_ViewLast = m_ViewLast + 1000;
                                }
                            }
                            else
                            {
                                // With no later page the session is logged off and no item is
                                // read.
                                m_NS.Logoff();
                                return;
                            }

                            RDOItems items = folder.Items;
                            // The new page is read by 1-based index, as in backItems.
                            for (int i = m_ViewInitial + 1; i <= m_ViewLast; i++)
                            {
                                bool sendAgain = false;
                                do
                                {
                                    sendAgain = false;
                                    RDOMail msg = items[i];

                                    try
                                    {
                                        toAddOutlookMSG(msg, funToReturnViewType(folder, "outlook"));
                                    }
                                    catch (Exception outlooksmallex)
                                    {
                                        try
                                        {
                                            WriteLog(System.DateTime.Now.ToString() + "___" + outlooksmallex.Message + "\n" + outlooksmallex.StackTrace + "\n______________________________________\n\n\n");
                                        }
                                        catch (Exception)
                                        {

                                        }
                                        // Same retry rule as in backItems: a memory error tries
                                        // the item again, any other error skips it after logging.
                                        if (outlooksmallex.Message.ToUpper().Contains("MEMORY"))
                                        {
                                            sendAgain = true;
                                        }
                                    }
                                } while (sendAgain);
                            }
                            m_NS.Logoff();
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                // Logs off only if still logged on, then logs and shows the error;
                                // a failure inside this handler is ignored.
                                if (m_NS != null && m_NS.LoggedOn == true)
                                    m_NS.Logoff();
                                WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                    if (m_ViewType.Equals("OST/PST"))
                    {
                        try
                        {
                            m_PS = PersonalStorage.FromFile(m_ViewFile, false);
                            FolderInfo folder = null;
                            m_PS.TryToGetFolderById(m_ViewFolder, out folder);
                            // Unlike backItems, there is no separate empty-folder test here; the
                            // count > m_ViewLast test alone decides whether a page is read.
                            int count = folder.ContentCount;
                            if (count > m_ViewLast)
                            {
                                buttonBack.Invoke(new Action(() => {
                                    buttonBack.Enabled = true;
                                }));

                                if (m_ViewLast + 1000 >= count)
                                {

                                    buttonForward.Invoke(new Action(() => {
                                        buttonForward.Enabled = false;
                                    }));
                                    labelCountShow.Invoke(new Action(() => {
                                        labelCountShow.Text = (m_ViewLast + 1).ToString() + " to " + count.ToString() + " items of " + count.ToString();
                                    }));
                                    m_LastAddition = count - m_ViewLast;
                                    m_ViewInitial = m_ViewLast;
                                    m_ViewLast = count;
                                }
                                else
                                {

                                    buttonForward.Invoke(new Action(() => {
                                        buttonForward.Enabled = true;
                                    }));
                                    labelCountShow.Invoke(new Action(() => {
                                        labelCountShow.Text = (m_ViewLast + 1).ToString() + " to " + (m_ViewLast + 1000).ToString() + " items of " + count.ToString();
                                    }));
                                    m_LastAddition = 1000;
                                    m_ViewInitial = m_ViewLast;
                                    m_ViewLast = m_ViewLast + 1000;
                                }
                            }
                            else
                            {
                                // m_PS is disposed and cleared before returning, so the file is
                                // not left open when there is no next page.
                                m_PS.Dispose();
                                m_PS = null;
                                return;
                            }

                            // The start offset m_ViewInitial now equals the previous m_ViewLast,
                            // so this asks for the messages just after the old page.
                            foreach (Aspose.Email.Storage.Pst.MessageInfo m in folder.GetContents(m_ViewInitial, 1000))
                            {
                                toAddPSTMSG(m, funToReturnViewType(folder, "pst"));
                            }

                            m_PS.Dispose();
                            m_PS = null;
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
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
                    if (m_ViewType.Equals("OLM"))
                    {
                        try
                        {
                            m_OLM = OlmStorage.FromFile(m_ViewFile);

                            OlmFolder folder = null;
                            // INBOX is looked up by name alone; other folders are found by
                            // splitting m_ViewRootID plus m_ViewFolder at backslashes and walking
                            // the segments, as in backItems.
                            if (m_ViewFolder == "INBOX")
                            {
                                folder = m_OLM.GetFolder(m_ViewFolder, true);

                            }
                            else
                            {
                                string id = m_ViewRootID + m_ViewFolder;
                                string[] idLevel = id.Substring(0, id.Length).Split('\\');
                                for (int index = 0; index < idLevel.Count(); index++)
                                {
                                    if (folder == null)
                                    {
                                        folder = m_OLM.GetFolder(idLevel[index], true);
                                    }
                                    else
                                    {
                                        folder = folder.GetSubFolder(idLevel[index], true);
                                    }

                                }
                            }
                            int count = folder.MessageCount;
                            // As in the other branches, there is a next page only when the folder
                            // holds more messages than m_ViewLast.
                            if (count > m_ViewLast)
                            {
                                buttonBack.Invoke(new Action(() => {
                                    buttonBack.Enabled = true;
                                }));

                                if (m_ViewLast + 1000 >= count)
                                {

                                    buttonForward.Invoke(new Action(() => {
                                        buttonForward.Enabled = false;
                                    }));
                                    labelCountShow.Invoke(new Action(() => {
                                        labelCountShow.Text = (m_ViewLast + 1).ToString()+ " to " + count.ToString() + " items of " + count.ToString();
                                    }));
                                    m_LastAddition = count - m_ViewLast;
                                    m_ViewInitial = m_ViewLast;
                                    m_ViewLast = count;
                                }
                                else
                                {

                                    buttonForward.Invoke(new Action(() => {
                                        buttonForward.Enabled = true;
                                    }));
                                    labelCountShow.Invoke(new Action(() => {
                                        labelCountShow.Text = (m_ViewLast + 1).ToString() + " to " + (m_ViewLast + 1000).ToString() + " items of " + count.ToString();
                                    }));
                                    m_LastAddition = 1000;
                                    m_ViewInitial = m_ViewLast;
                                    m_ViewLast = m_ViewLast + 1000;
                                }
                            }
                            else
                            {
                                // With no next page, m_OLM is disposed and cleared before
                                // returning, so the file is not left open.
                                m_OLM.Dispose();
                                m_OLM = null;
                                return;
                            }

                            // ToList reads the whole page of message infos before any row is
                            // added, whereas backItems adds rows while enumerating.
                            foreach (Aspose.Email.Storage.Olm.OlmMessageInfo m in folder.EnumerateMessages(m_ViewInitial, 1000).ToList())
                            {
                                toAddOLMMSG(m);
                            }

                            m_OLM.Dispose();
                            m_OLM = null;
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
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
                }
            }
            catch (Exception ex)
            {
                // Unlike backItems, this outer catch also logs the error before showing it; a
                // failure while doing either is ignored.
                try
                {
                    WriteLog(System.DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                    TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception)
                {

                }
            }
        }

        #endregion //MainForm Definition
        
    }
}
