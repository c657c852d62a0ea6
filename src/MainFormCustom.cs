/*
 * Fills a tri-state folder tree one level ahead and splits mailbox text files into parsed
 * messages. ExpandingNode loads the children of each child of an expanded node, either through the
 * Redemption session m_NS or from an OLM file through Aspose. It then expands the node, making
 * every tree change through treeView1.Invoke. The three MBOX readers cut a file into blocks at
 * separator lines and load each block as an EML MailMessage. funToReadMBOX1 splits on any line
 * containing "From -", funToReadMBOX2 picks the separator from the first 512 bytes and splits
 * where a line starts with it, and funToReadMBOX also asks funCheck to judge each candidate from
 * the three lines before it. All three swallow per-message parse errors and show a message box
 * only when the file itself cannot be read.
 */
using Aspose.Email;
using Aspose.Email.Storage.Olm;
using Aspose.Email.Storage.Pst;
using Redemption;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        /// <summary>
        /// Open OLM storage for the expansion in progress. ExpandingNode opens it, shares it with
        /// toOLMAddSubFolder for the sibling nodes, then disposes it and sets it back to null, also
        /// on failure, so it is not kept between expansions.
        /// </summary>
        OlmStorage m_OLM;

        /// <summary>
        /// Folder tree filled by ExpandingNode. Every change made here to its nodes goes through
        /// Invoke, so the delegates run on the thread that owns the control.
        /// </summary>
        private TriStateTreeView treeView1;


        /// <summary>
        /// Loads the grandchildren of tRoot, one level below its visible children, and then expands
        /// tRoot. Whether that level is already loaded is judged from the first child alone: if it
        /// already has child nodes, or its type is neither Outlook nor OLM, nothing is loaded and
        /// tRoot is only expanded. A tRoot with no children is left untouched, not even expanded.
        /// Errors reaching the outer catch are shown in a message box after the session is logged
        /// off if still logged on.
        /// </summary>
        public void ExpandingNode(TreeNode tRoot)
        {
            Thread.Sleep(200);

            try
            {
                // The first child's tag decides the source for its siblings as well. A tag that is
                // not a FolderIdGetSet throws on the cast and ends in the outer catch.
                TreeNode trChild = tRoot.FirstNode;
                if (trChild != null)
                {
                    FolderIdGetSet ffgFld = (FolderIdGetSet)trChild.Tag;


                    if (trChild.FirstNode == null && ffgFld.Type.Equals("Outlook"))
                    {
                        // The session is logged off and then logged on to m_ChoosedProfile afresh,
                        // so each expansion works with its own logon, closed again after the
                        // sibling loop below.
                        if (m_NS != null && m_NS.LoggedOn)
                            m_NS.Logoff();

                        m_NS.Logon(m_ChoosedProfile);
                        // The child's folder is found from the store ID and entry ID kept in its
                        // tag; its Folders collection supplies the new nodes.
                        RDOFolders fldChildcount = m_NS.GetStoreFromID(ffgFld.StoreId).GetFolderFromID(ffgFld.Id).Folders;
                        TreeNode[] ArrTvGroup = new TreeNode[fldChildcount.Count];
                        // The collection is read with indexes 1 through Count, while each node
                        // goes into slot Count-1, so a folder with three subfolders fills slots 0,
                        // 1 and 2.
                        int Count = 1;

                        while (Count <= fldChildcount.Count)
                        {
                            try
                            {
                                RDOFolder fldChild = fldChildcount[Count];
                                TreeNode tnSub2 = new TreeNode(fldChild.Name.Trim());

                                // Outlook nodes get an image chosen from the folder; the OLM nodes
                                // built below get none.
                                int img = funToReturnImageType(fldChild, "Outlook");

                                tnSub2.ImageIndex = img;
                                tnSub2.SelectedImageIndex = img;

                                FolderIdGetSet ffgFldInGrp = new FolderIdGetSet();
                                ffgFldInGrp.Name = fldChild.Name;
                                ffgFldInGrp.Id = fldChild.EntryID;
                                ffgFldInGrp.Path = fldChild.Name;
                                ffgFldInGrp.StoreId = fldChild.StoreID;
                                ffgFldInGrp.Type = "Outlook";
                                // RootID is passed down unchanged from the parent tag, while Path
                                // holds only the folder's own name.
                                ffgFldInGrp.RootID = ffgFld.RootID;
                                tnSub2.Tag = ffgFldInGrp;
                                // New nodes follow the select-all button: when it shows image 2,
                                // each is created checked with state image 1, otherwise unchecked
                                // with state image 0. The OLM branch applies the same rule.
                                if (buttonSelectAll.ImageIndex == 2)
                                {
                                    tnSub2.StateImageIndex = 1;
                                    tnSub2.Checked = true;
                                }
                                else
                                {
                                    tnSub2.StateImageIndex = 0;
                                    tnSub2.Checked = false;
                                }
                                ArrTvGroup[Count-1] = tnSub2;
                                Count++;
                            }
                            catch(Exception Ex)
                            {
                                try
                                {
                                    // A failing subfolder is logged and reported but does not stop
                                    // the loop; its array slot stays null and the counter still
                                    // advances, so the loop ends.
                                    WriteLog(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + Ex.StackTrace + "\n______________________________________\n\n\n");
                                    TopMostMessageBox.Show(Ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                                catch (Exception ex) { }
                                Count++;
                                continue;
                            }
                        }

                        TreeNode[] trGroup;

                        // The array, which can hold null slots left by failed subfolders, goes
                        // through toReturnFilledNode before it is attached.
                        trGroup = toReturnFilledNode(ArrTvGroup);

                        // AddRange runs inside Invoke so the node collection is changed on the
                        // tree's own thread.
                        treeView1.Invoke(new Action(() =>
                        {
                            trChild.Nodes.AddRange(trGroup);
                        }));

                        // Each sibling after the first child is handed to toAddSubFolder. This
                        // loop runs before the Logoff below, so those calls happen while the
                        // session opened above is still logged on.
                        if (trChild.NextNode != null)
                        {
                            TreeNode temp = trChild;
                            while (temp.NextNode != null)
                            {
                                temp = temp.NextNode;
                                toAddSubFolder(temp);
                            }
                        }

                        // Ends the logon made for this expansion; if anything above throws, the
                        // outer catch logs off instead.
                        m_NS.Logoff();
                    }
                    else if (trChild.FirstNode == null && ffgFld.Type.Equals("OLM") && tRoot.Parent != null)
                    {
                        try
                        {
                            // The OLM file is opened from the path carried in the child's tag and
                            // kept in m_OLM until the siblings are done too.
                            m_OLM = OlmStorage.FromFile(ffgFld.Path.ToString());

                            // For nodes built below, RootID is the chain of ancestor names ending
                            // in a backslash and Id the folder's own name, so RootID "Inbox\" with
                            // Id "Projects" joins to "Inbox\Projects" and splits into "Inbox" and
                            // "Projects".
                            string[] SubOLMFooterPathArr = (ffgFld.RootID + ffgFld.Id).Split('\\');

                            OlmFolder SubOlmFolder = null;
                            // The first segment is looked up from the storage and each later one
                            // beneath the folder found so far, walking down to the child's own
                            // folder.
                            foreach (string str in SubOLMFooterPathArr)
                            {
                                if (SubOlmFolder == null)
                                {
                                    SubOlmFolder = m_OLM.GetFolder(str, true);
                                }
                                else
                                {
                                    SubOlmFolder = SubOlmFolder.GetSubFolder(str, true);
                                }
                            }
                            List<OlmFolder> m_SubOlmFolders = SubOlmFolder.SubFolders;
                            TreeNode[] ArrTvGroup = new TreeNode[m_SubOlmFolders.Count];

                            int Count1 = 0;
                            var olmfolders = m_SubOlmFolders;
                            // Nodes are attached only when the folder has subfolders; an empty
                            // folder adds nothing to the tree.
                            if (olmfolders.Count > 0)
                            {
                                foreach (var olmcid in olmfolders)
                                {
                                    try
                                    {
                                        TreeNode tvolmSub = new TreeNode(olmcid.Name);

                                        FolderIdGetSet ffgFldInGrp = new FolderIdGetSet();
                                        ffgFldInGrp.Name = olmcid.Name;
                                        // OLM folders are addressed by name, so the name doubles
                                        // as the Id and becomes the next segment of the path split
                                        // above.
                                        ffgFldInGrp.Id = olmcid.Name;
                                        ffgFldInGrp.Path = ffgFld.Path;
                                        ffgFldInGrp.StoreId = "";
                                        ffgFldInGrp.Type = "OLM";
                                        // Appends the parent's name and a backslash, so a folder
                                        // under "Inbox\Projects" gets RootID "Inbox\Projects\" and
                                        // its own name as Id.
                                        ffgFldInGrp.RootID = ffgFld.RootID + ffgFld.Id + "\\";

                                        tvolmSub.Tag = ffgFldInGrp;
                                        tvolmSub.StateImageIndex = buttonSelectAll.ImageIndex == 2 ? 1 : 0;
                                        tvolmSub.Checked = buttonSelectAll.ImageIndex == 2;

                                        ArrTvGroup[Count1] = tvolmSub;
                                        Count1++;
                                    }
                                    catch (Exception Ex)
                                    {
                                        try
                                        {
                                            // As in the Outlook loop, a failing subfolder leaves a
                                            // null slot and the index still advances.
                                            WriteLog(DateTime.Now.ToString() + "___" + Ex.Message + "\n" + Ex.StackTrace + "\n______________________________________\n\n\n");
                                            TopMostMessageBox.Show(Ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        }
                                        catch (Exception Ex1) { }
                                        Count1++;
                                    }
                                }

                                TreeNode[] trGroup;

                                trGroup = toReturnFilledNode(ArrTvGroup);

                                treeView1.Invoke(new Action(() =>
                                {
                                    trChild.Nodes.AddRange(trGroup);
                                }));
                            }

                            // Each remaining sibling is filled by toOLMAddSubFolder with the same
                            // open storage, which has to happen before the storage is disposed
                            // below.
                            if (trChild.NextNode != null)
                            {
                                TreeNode temp = trChild;
                                while (temp.NextNode != null)
                                {
                                    temp = temp.NextNode;
                                    toOLMAddSubFolder(temp, m_OLM);
                                }
                            }
                            // Disposing and clearing m_OLM after the siblings keeps the file open
                            // for this one expansion only.
                            m_OLM.Dispose();
                            m_OLM = null;
                        }
                        catch (Exception e)
                        {
                            try
                            {
                                // On failure the error is logged, the storage is disposed if it
                                // was opened, and m_OLM is reset, so the next expansion reopens
                                // the file.
                                WriteLog(DateTime.Now.ToString() + "___" + e.Message + "\n" + e.StackTrace + "\n______________________________________\n\n\n");
                            }
                            catch (Exception ex) { }
                            if (m_OLM != null)
                            {
                                m_OLM.Dispose();
                            }
                            m_OLM = null;
                            TopMostMessageBox.Show(e.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    // Runs once tRoot has a first child, whichever branch was taken, also when
                    // nothing was loaded, and on the tree's own thread.
                    treeView1.Invoke(new Action(() =>
                    {
                        tRoot.Expand();
                    }));
                }
            }
            catch (Exception Ex)
            {
                // Closes a logon left open when the Outlook branch throws between Logon and
                // Logoff.
                if (m_NS != null && m_NS.LoggedOn)
                    m_NS.Logoff();
              
                TopMostMessageBox.Show(Ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Splits a text mailbox at every line containing "From -", anywhere in the line and not
        /// only at its start, and loads each block as an EML MailMessage. A separator becomes the
        /// first line of the next block, except one met while the block is still empty, as on the
        /// file's first line, which is dropped. Blocks that fail to load are skipped silently; a
        /// failure to open or read the file shows a message box and returns the messages gathered
        /// so far, possibly none.
        /// </summary>
        public List<MailMessage> funToReadMBOX1(string path)
        {
            List<MailMessage> lstmessages = new List<MailMessage>();
            try
            {
                FileInfo fileInfo = new FileInfo(path);

                using (StreamReader reader = new StreamReader(path))
                {
                    // Lines are rejoined with AppendLine, so the block handed to the parser uses
                    // the platform newline whatever the file used.
                    StringBuilder currentBlock = new StringBuilder();

                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.Contains("From -"))
                        {
                            if (currentBlock.Length > 0)
                            {
                                string str = currentBlock.ToString();
                                // The block is re-encoded as UTF-8 bytes so MailMessage.Load can
                                // read it from a stream.
                                MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(str));
                                if (stream != null)
                                {
                                    try
                                    {
                                        EmlLoadOptions loadOptions = new EmlLoadOptions();
                                        loadOptions.PreserveTnefAttachments = true;
                                        MailMessage mms = MailMessage.Load(stream, loadOptions);
                                        if (mms != null)
                                        {
                                            lstmessages.Add(mms);
                                        }
                                    }
                                    catch (Exception Ex) { }
                                }
                                // The new block starts with the separator line, keeping it with
                                // the message it introduces.
                                currentBlock = new StringBuilder();
                                currentBlock.AppendLine(line);
                            }
                        }
                        else
                        {
                            currentBlock.AppendLine(line);
                        }
                    }

                    // The last message has no separator after it, so the block left at end of file
                    // is loaded here.
                    if (currentBlock.Length > 0)
                    {
                        string str = currentBlock.ToString();
                        MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(str));
                        if (stream != null)
                        {
                            try
                            {
                                EmlLoadOptions loadOptions = new EmlLoadOptions();
                                loadOptions.PreserveTnefAttachments = true;
                                MailMessage mms = MailMessage.Load(stream, loadOptions);
                                if (mms != null)
                                {
                                    lstmessages.Add(mms);
                                }
                            }
                            catch (Exception Ex) {}
                        }
                    }
                    // When nothing loaded, a file without an extension whose remaining block
                    // contains both "To:" and "From:" gets one more load attempt with the same
                    // options.
                    if (lstmessages.Count == 0)
                    {
                        string str = currentBlock.ToString();
                        string extension = Path.GetExtension(path);
                        if (extension == null || extension == "")
                        {
                            if (str.Contains("To:") && str.Contains("From:"))
                            {
                                try
                                {
                                    MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(str));
                                    if (stream != null)
                                    {
                                        try
                                        {
                                            EmlLoadOptions loadOptions = new EmlLoadOptions();
                                            loadOptions.PreserveTnefAttachments = true;
                                            MailMessage mms = MailMessage.Load(stream, loadOptions);
                                            if (mms != null)
                                            {
                                                lstmessages.Add(mms);
                                            }
                                        }catch (Exception Ex) { }
                                    }
                                }
                                catch (Exception Ex1)
                                {
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception Ex)
            {
                TopMostMessageBox.Show(Ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return lstmessages;
        }

        /// <summary>
        /// Same splitting and loading as funToReadMBOX1, except that the separator is chosen from
        /// the start of the file and must begin a line.
        /// </summary>
        public List<MailMessage> funToReadMBOX2(string path)
        {
            List<MailMessage> lstmessages = new List<MailMessage>();
            try
            {
                FileInfo fileInfo = new FileInfo(path);

                // Separator used when none of the markers occurs in the first 512 bytes.
                string Firstlinestr = "From ";
                using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
                {
                    // Only the first 512 bytes, decoded as UTF-8, are used to choose the
                    // separator.
                    byte[] data = reader.ReadBytes(512);
                    string str = Encoding.UTF8.GetString(data);

                    if (str.Contains("From -") || str.Contains("From ") || str.Contains("Return-Path:"))
                    {
                        // "From -" has to be tested before "From ", since any text holding "From
                        // -" also holds "From "; "Return-Path:" is chosen only when neither
                        // occurs. A file beginning "From - Mon" therefore splits on "From -".
                        if (str.Contains("From -"))
                            Firstlinestr = "From -";
                        else if (str.Contains("From "))
                            Firstlinestr = "From ";
                        else if (str.Contains("Return-Path:"))
                            Firstlinestr = "Return-Path:";
                    }
                    reader.Dispose();
                }

                using (StreamReader reader = new StreamReader(path))
                {
                    StringBuilder currentBlock = new StringBuilder();
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // StartsWith keeps header lines such as "From: someone" from splitting
                        // with the "From " separator, since their fifth character is a colon. With
                        // "Return-Path:" as separator, each Return-Path header opens a new block.
                        if (line.StartsWith(Firstlinestr))
                        {
                            if (currentBlock.Length > 0)
                            {
                                string str = currentBlock.ToString();
                                MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(str));
                                if (stream != null)
                                {
                                    try
                                    {
                                        EmlLoadOptions loadOptions = new EmlLoadOptions();
                                        loadOptions.PreserveTnefAttachments = true;
                                        MailMessage mms = MailMessage.Load(stream, loadOptions);
                                        if (mms != null)
                                        {
                                            lstmessages.Add(mms);
                                        }
                                    }catch (Exception Ex) { }
                                }
                                currentBlock = new StringBuilder();
                                currentBlock.AppendLine(line);
                            }
                        }
                        else
                        {
                            currentBlock.AppendLine(line);
                        }
                    }

                    if (currentBlock.Length > 0)
                    {
                        string str = currentBlock.ToString();
                        MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(str));
                        if (stream != null)
                        {
                            try
                            {
                                EmlLoadOptions loadOptions = new EmlLoadOptions();
                                loadOptions.PreserveTnefAttachments = true;
                                MailMessage mms = MailMessage.Load(stream, loadOptions);
                                if (mms != null)
                                {
                                    lstmessages.Add(mms);
                                }
                            }
                            catch (Exception Ex) {}
                        }
                    }
                    // Same extension-less fallback as in funToReadMBOX1, applied to the block left
                    // at end of file.
                    if (lstmessages.Count == 0)
                    {
                        string str = currentBlock.ToString();
                        string extension = Path.GetExtension(path);
                        if (extension == null || extension == "")
                        {
                            if (str.Contains("To:") && str.Contains("From:"))
                            {
                                try
                                {
                                    MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(str));
                                    if (stream != null)
                                    {
                                        try
                                        {
                                            EmlLoadOptions loadOptions = new EmlLoadOptions();
                                            loadOptions.PreserveTnefAttachments = true;
                                            MailMessage mms = MailMessage.Load(stream, loadOptions);
                                            if (mms != null)
                                            {
                                                lstmessages.Add(mms);
                                            }
                                        } catch (Exception Ex) { }
                                    }
                                }
                                catch (Exception Ex1)
                                {
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                TopMostMessageBox.Show(Ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return lstmessages;
        }

        /// <summary>
        /// Decides whether a line holding a separator really starts a new message, using the three
        /// lines before it, sLineL1 being the nearest. The first of those that contains "--",
        /// checked nearest first, decides alone: true only when it is longer than two characters
        /// and ends in "--", as a closing MIME boundary such as "--abc--" does. When none contains
        /// "--", line must begin with the first of "From -", "From " or "Return-Path:" that it
        /// contains. Any exception yields false.
        /// </summary>
        public bool funCheck(string sLineL1, string sLineL2, string sLineL3, string line)
        {
            bool Exist = false;
            try
            {
                // With sLineL1 "--abc--" a following "From - Tue" is accepted; with sLineL1 "text
                // -- more" it is rejected even though it starts with "From -", since the marker
                // branches below are never reached.
                if (sLineL1.Contains("--"))
                {
                    if (sLineL1.Length > 2)
                    {
                        string temp = sLineL1.Substring(sLineL1.Length - 2, 2);
                        if (temp != null && temp == "--")
                        {
                            Exist = true;
                        }
                        else
                        {
                            Exist = false;
                        }
                    }
                    else
                    {
                        Exist = false;
                    }
                }
                else if (sLineL2 != null && sLineL2.Contains("--"))
                {
                    // The length-and-suffix test on sLineL2 after this check sets the result in
                    // every case, so the outcome rests on whether sLineL2 ends in "--".
                    if (sLineL1 == "")
                    {
                        Exist = true;
                    }
                    if (sLineL2.Length > 2)
                    {
                        string temp1 = sLineL2.Substring(sLineL2.Length - 2, 2);
                        if (temp1 != null && temp1 == "--")
                        {
                            Exist = true;
                        }
                        else
                        {
                            Exist = false;
                        }
                    }
                    else
                    {
                        Exist = false;
                    }
                }
                else if (sLineL3 != null && sLineL3.Contains("--"))
                {
                    if (sLineL1 == "")
                    {
                        Exist = true;
                    }
                    if (sLineL2 == "")
                    {
                        Exist = true;
                    }
                    if (sLineL3.Length > 2)
                    {
                        string temp2 = sLineL3.Substring(sLineL3.Length - 2, 2);
                        if (temp2 != null && temp2 == "--")
                        {
                            Exist = true;
                        }
                        else
                        {
                            Exist = false;
                        }
                    }
                    else
                    {
                        Exist = false;
                    }
                }
                else if (line.Contains("From -"))
                {
                    // Here too the prefix test after the blank-line check sets the result, so
                    // "From - Tue" passes and "Re: From - Tue" fails whatever the previous line
                    // was.
                    if (sLineL1 == "")
                    {
                        Exist = true;
                    }
                    // A length above five guarantees the six characters Substring takes; the later
                    // branches need five for "From " and twelve for "Return-Path:" the same way.
                    if (line.Length > 5)
                    {
                        string temp3 = line.Substring(0, 6);
                        if (temp3 != null && temp3 == "From -")
                        {
                            Exist = true;
                        }
                        else
                        {
                            Exist = false;
                        }
                    }
                    else
                    {
                        Exist = false;
                    }
                }
                else if (line.Contains("From "))
                {
                    if (sLineL1 == "")
                    {
                        Exist = true;
                    }
                    if (line.Length > 4)
                    {
                        string temp3 = line.Substring(0, 5);
                        if (temp3 != null && temp3 == "From ")
                        {
                            Exist = true;
                        }
                        else
                        {
                            Exist = false;
                        }
                    }
                    else
                    {
                        Exist = false;
                    }
                }
                else if (line.Contains("Return-Path:"))
                {
                    if (sLineL1 == "")
                    {
                        Exist = true;
                    }
                    if (line.Length > 11)
                    {
                        string temp3 = line.Substring(0, 12);
                        if (temp3 != null && temp3 == "Return-Path:")
                        {
                            Exist = true;
                        }
                        else
                        {
                            Exist = false;
                        }
                    }
                    else
                    {
                        Exist = false;
                    }
                }
            }catch(Exception Ex) { }
            return Exist;
        }

        /// <summary>
        /// Splits a mailbox like funToReadMBOX2, with the separator sniffed from the first 512
        /// bytes, but a line is a boundary only if it contains the separator and either it is the
        /// file's first line or funCheck accepts it given the three lines before it. Lines that
        /// fail the check stay in the current message's body. Blocks are loaded and collected as in
        /// the other readers, and their streams are disposed after loading.
        /// </summary>
        public List<MailMessage> funToReadMBOX(string path)
        {
            List<MailMessage> lstmessages = new List<MailMessage>();
            try
            {
                FileInfo fileInfo = new FileInfo(path);

                string Firstlinestr = "From ";
                using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
                {
                    byte[] data = reader.ReadBytes(512);
                    string str = Encoding.UTF8.GetString(data);

                    if (str.Contains("From -") || str.Contains("From ") || str.Contains("Return-Path:"))
                    {
                        if (str.Contains("From -"))
                            Firstlinestr = "From -";
                        else if (str.Contains("From "))
                            Firstlinestr = "From ";
                        else if (str.Contains("Return-Path:"))
                            Firstlinestr = "Return-Path:";
                    }
                }

                using (StreamReader reader = new StreamReader(path))
                {
                    StringBuilder currentBlock = new StringBuilder();

                    string line;

                    string sLineL1=null, sLineL2=null, sLineL3=null;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // Contains picks the candidates here; funCheck then decides whether a
                        // marker actually begins the line.
                        if (line.Contains(Firstlinestr))
                        {
                            // && binds tighter than ||, so this reads: no earlier lines yet, or
                            // funCheck accepts. The first case holds only for the file's first
                            // line.
                            if (sLineL1 == null && sLineL2 == null && sLineL3 == null || funCheck(sLineL1, sLineL2, sLineL3, line))
                            {
                                if (currentBlock.Length > 0)
                                {
                                    string str = currentBlock.ToString();
                                    MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(str));
                                    if (stream != null)
                                    {
                                        try
                                        {
                                            EmlLoadOptions loadOptions = new EmlLoadOptions();
                                            loadOptions.PreserveTnefAttachments = true;
                                            MailMessage mms = MailMessage.Load(stream, loadOptions);
                                            if (mms != null)
                                            {
                                                lstmessages.Add(mms);
                                            }
                                        }
                                        catch (Exception Ex) { }
                                    }
                                    // As in the other readers, a separator met while the block is
                                    // still empty is dropped rather than added.
                                    currentBlock = new StringBuilder();
                                    currentBlock.AppendLine(line);
                                }
                            }
                            else
                            {
                                currentBlock.AppendLine(line);
                            }
                        }

                        else
                        {
                            currentBlock.AppendLine(line);
                        }
                        // The window shifts after every line, accepted or not, so when the next
                        // line is examined sLineL1 is this line and sLineL3 the one two lines
                        // before it.
                        sLineL3 = sLineL2;
                        sLineL2 = sLineL1;
                        sLineL1 = line;
                    }

                    if (currentBlock.Length > 0)
                    {
                        string str = currentBlock.ToString();
                        MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(str));
                        if (stream != null)
                        {
                            try
                            {
                                EmlLoadOptions loadOptions = new EmlLoadOptions();
                                loadOptions.PreserveTnefAttachments = true;
                                MailMessage mms = MailMessage.Load(stream, loadOptions);
                                if (mms != null)
                                {
                                    lstmessages.Add(mms);
                                }                            
                            }
                            catch (Exception Ex) { }
                        }
                        // Releases the stream once its block has been loaded or has failed to
                        // load.
                        stream.Dispose();
                    }
                    // Same extension-less fallback as in the other readers.
                    if (lstmessages.Count == 0)
                    {
                        string str = currentBlock.ToString();
                        string extension = Path.GetExtension(path);
                        if (extension == null || extension == "")
                        {
                            if (str.Contains("To:") && str.Contains("From:"))
                            {
                                try
                                {
                                    MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(str));
                                    if (stream != null)
                                    {
                                        try
                                        {
                                            EmlLoadOptions loadOptions = new EmlLoadOptions();
                                            loadOptions.PreserveTnefAttachments = true;
                                            MailMessage mms = MailMessage.Load(stream, loadOptions);
                                            if (mms != null)
                                            {
                                                lstmessages.Add(mms);
                                            }
                                           
                                        }
                                        catch (Exception Ex) { }
                                    }
                                    stream.Dispose();
                                }
                                catch (Exception Ex1)
                                {
                                }
                            }
                        }
                    }
                    reader.Dispose();
                }
                // Blocks until pending finalizers have run before the list is returned.
                GC.WaitForPendingFinalizers();
            }
            catch (Exception Ex)
            {
                // Open or read errors stop the reading; messages already loaded are still
                // returned.
                TopMostMessageBox.Show(Ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return lstmessages;
        }
    }
}
