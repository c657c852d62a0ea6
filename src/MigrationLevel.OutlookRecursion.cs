/*
 * Walks an Outlook folder tree through Redemption in two parallel recursive passes. One saves each
 * item's attachments into a disk directory that mirrors the folder path. The other gathers email
 * addresses into shared lists and can write one address file per folder. Each call logs the shared
 * session off and on with the chosen profile, finds its folder again by store and entry ID, builds
 * and creates its output directory with layered fallbacks, then reads the folder's items in
 * 1-based batches of 1000 while updating the form's label and progress bar through Invoke.
 * Afterwards each subfolder gets a recursive call with the child's entry ID and a path one level
 * deeper, and the m_bool flag stops the walk at several checkpoints.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Redemption;
using System.Runtime.InteropServices;
using Aspose.Email;
using Aspose.Cells;

namespace BelsaNor
{
    public partial class MigrationLevel : System.Windows.Forms.Form
    {
        ///<summary>This code is developed to extract outlook attachments with Redemption
        /// Recursive function to extract outlook attachments
        ///</summary>
        public void RecurseOutlook(string id, string strfull, string strStoreID)
        {
            // id is the folder's entry ID, strfull its target disk path and strStoreID the entry
            // ID of its store; strPath holds the rebuilt path and later also serves as the base of
            // every child folder's path.
            string strPath = "";
            // Declared outside the try so the subfolder pass below can still run when the item
            // pass fails after the folder was found; if the lookup itself fails it stays null and
            // no subfolders are visited.
            RDOFolder FoundFolder = null;
            try
            {
                // The shared session is logged off and back on with the chosen profile at the
                // start of every call, so each folder in the recursion is read on a fresh logon.
                if (MainFormCustom.m_NS != null)
                {
                    if (MainFormCustom.m_NS.LoggedOn == true)
                    {
                        MainFormCustom.m_NS.Logoff();
                    }
                }
                MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile, System.Type.Missing, System.Type.Missing,
                    System.Type.Missing, System.Type.Missing, System.Type.Missing);
                // The folder is looked up anew from the two IDs, which is why a parent only needs
                // to pass a child its entry ID plus the shared store ID.
                RDOStore rdoStore = MainFormCustom.m_NS.GetStoreFromID(strStoreID, System.Type.Missing);
                FoundFolder = rdoStore.GetFolderFromID(id, System.Type.Missing);
                // Returning here leaves the whole method, so neither the items nor the subfolders
                // of this folder are visited once cancellation is set.
                if (m_bool == true)
                {
                    return;
                }
                // Rebuilds the path from its backslash-separated segments, trimming spaces from
                // each: C:\Out\ Inbox becomes C:\Out\Inbox. An empty segment resets the result to
                // a single backslash, which keeps a UNC prefix: \\srv\share\x splits into "", "",
                // "srv", "share", "x" and is rebuilt as \\srv\share\x.
                string[] words = strfull.Split('\\');
                foreach (string word in words)
                {
                    if (word == "")
                    {
                        strPath = @"\";
                    }
                    else
                    {
                        if (strPath == "")
                        {
                            strPath = word.Trim();
                        }
                        else
                        {
                            strPath = strPath + @"\" + word.Trim();
                        }
                    }
                }
                // The label and its tooltip show the path without the m_MainPath prefix; Invoke
                // runs each update on the thread that owns the control.
                this.labelMigratingFolder.Invoke((Action)(() => this.labelMigratingFolder.Text = strPath.Replace(MainFormCustom.m_MainPath + @"\", "")));
                this.labelMigratingFolder.Invoke((Action)(() => this.toolTip1.SetToolTip(this.labelMigratingFolder, strPath.Replace(MainFormCustom.m_MainPath + @"\", ""))));
                // The value returned by funToMakeDirAcceptable is used from here on, both for this
                // folder's directory and as the base of the child paths below.
                strPath = funToMakeDirAcceptable(strPath);
                // Progress and the shared iProcessing counter are reset per folder, so each
                // recursive call restarts the bar for its own items.
                this.progressBar1.Invoke((Action)(() => this.progressBar1.Value = 0));
                iProcessing = 0;
                this.progressBar1.Invoke((Action)(() => this.progressBar1.Maximum = 0));
                RDOItems rdoItems = null;
                rdoItems = FoundFolder.Items;
                // In the free or expired mode only the first 25 items of each folder are handled;
                // iTotal is both the progress maximum and the number of items the batches cover.
                int iTotal = rdoItems.Count;
                if (CForLaunchUp.m_bFreeVersion == true || CForLaunchUp.m_bExpiredVersion == true)
                {
                    if (iTotal > 25)
                    {
                        iTotal = 25;
                    }
                    else
                    {
                        iTotal = rdoItems.Count;
                    }
                }
                this.progressBar1.Invoke((Action)(() => this.progressBar1.Maximum = iTotal));
                // Splits iTotal into batches of 1000: for 2500 items iQuotiant is 2 and iRemainder
                // 500, so iLoopCount is 3; for 2000 it is 2; for anything under 1000, including
                // the 25-item cap, it is 1.
                int iQuotiant = iTotal / 1000, iRemainder = iTotal % 1000, iLoop = 0, iLoopCount = 0;
                if (iQuotiant == 0)
                {
                    iLoopCount = 1;
                }
                else if (iRemainder != 0)
                {
                    iLoopCount = iQuotiant + 1;
                }
                else if (iRemainder == 0)
                {
                    iLoopCount = iQuotiant;
                }
                // strDir is the directory handed to every item below; it stays empty unless one of
                // the creation steps sets it.
                string strDir = "";
                string strDirCopy = "";
                strDirCopy = strPath;
                // With m_BoolEmptyFolder set, a directory is made only for a folder that has
                // items, so an empty folder leaves no directory and strDir stays empty; otherwise
                // a directory is made for every folder.
                if (ExtractAttachments.m_BoolEmptyFolder)
                {
                    if (iTotal > 0)
                    {
                        // An existing directory is used as is; a missing one is tried up to three
                        // ways, each failed step logging its exception before the next is tried.
                        if (!Directory.Exists(strDirCopy))
                        {
                            try
                            {
                                // First attempt: remove each dot before a separator, drop trailing
                                // dots and swap each invalid path character for an underscore, so
                                // C:\Out\Misc.\Inbox. becomes C:\Out\Misc\Inbox. The while loop
                                // repeats because one replace can expose another dot, as in
                                // Misc..\ which takes two passes.
                                while (strDirCopy.Contains(@".\"))
                                    strDirCopy = strDirCopy.Replace(@".\", @"\");
                                strDirCopy = strDirCopy.TrimEnd('.');
                                foreach (var invalidPathChar in System.IO.Path.GetInvalidPathChars())
                                {
                                    if (strDirCopy.Contains(invalidPathChar))
                                    {
                                        strDirCopy = strDirCopy.Replace(invalidPathChar, '_');
                                    }
                                }
                                Directory.CreateDirectory(strDirCopy);
                                strDir = strDirCopy;
                            }
                            catch (Exception ex)
                            {
                                MigrationLevel.WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                // A failure whose message reads Illegal characters in path. gets
                                // no retry and strDir stays empty; any other failure goes on to
                                // the prefixed attempts.
                                if (!ex.Message.Equals("Illegal characters in path."))
                                {
                                    try
                                    {
                                        string DirCopy = "";
                                        // Second attempt: the \\?\ prefix is added only when the
                                        // path lacks it, and invalid characters are swapped again
                                        // before creating.
                                        if (strDirCopy.Contains(@"\\?\"))
                                        {
                                            DirCopy = strDirCopy;
                                        }
                                        else
                                        {
                                            DirCopy = @"\\?\" + strDirCopy;
                                        }
                                        foreach (var invalidPathChar in System.IO.Path.GetInvalidPathChars())
                                        {
                                            if (DirCopy.Contains(invalidPathChar))
                                            {
                                                DirCopy = DirCopy.Replace(invalidPathChar, '_');
                                            }
                                        }
                                        Directory.CreateDirectory(DirCopy);
                                        strDir = DirCopy;
                                    }
                                    catch (Exception ex1)
                                    {
                                        // Third attempt: any \\?\ prefix is removed and
                                        // funToLongPathPrefix builds the path instead, again with
                                        // invalid characters replaced by underscores.
                                        MigrationLevel.WriteLog(DateTime.Now.ToString() + "___" + ex1.Message + "\n" + ex1.StackTrace + "\n______________________________________\n\n\n");
                                        string msg = ex1.Message;
                                        string DirCopy = "";
                                        if (strDirCopy.Contains(@"\\?\"))
                                        {
                                            strDirCopy = strDirCopy.Replace(@"\\?\", "");
                                            DirCopy = funToLongPathPrefix(strDirCopy);
                                        }
                                        else
                                        {
                                            DirCopy = funToLongPathPrefix(strDirCopy);
                                        }
                                        foreach (var invalidPathChar in System.IO.Path.GetInvalidPathChars())
                                        {
                                            if (DirCopy.Contains(invalidPathChar))
                                            {
                                                DirCopy = DirCopy.Replace(invalidPathChar, '_');
                                            }
                                        }                                        
                                        // If this last attempt throws, the outer handler logs it,
                                        // the item pass for this folder is skipped and only its
                                        // subfolders are still visited.
                                        Directory.CreateDirectory(DirCopy);
                                        strDir = DirCopy;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The path already existed, so it is used without the dot and
                            // character clean-up that newly created paths get.
                            strDir = strDirCopy;
                        }
                    }
                }
                else
                {
                    // Same three-step creation as above, but applied whatever the item count, so
                    // empty folders also get a directory.
                    if (!Directory.Exists(strDirCopy))
                    {
                        try
                        {
                            while (strDirCopy.Contains(@".\"))
                                strDirCopy = strDirCopy.Replace(@".\", @"\");
                            strDirCopy = strDirCopy.TrimEnd('.');
                            foreach (var invalidPathChar in System.IO.Path.GetInvalidPathChars())
                            {
                                if (strDirCopy.Contains(invalidPathChar))
                                {
                                    strDirCopy = strDirCopy.Replace(invalidPathChar, '_');
                                }
                            }
                            Directory.CreateDirectory(strDirCopy);
                            strDir = strDirCopy;
                        }
                        catch (Exception ex)
                        {
                            MigrationLevel.WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            // As above, an Illegal characters in path. failure stops here with
                            // strDir empty; other failures retry with the \\?\ prefix and then
                            // with funToLongPathPrefix.
                            if (!ex.Message.Equals("Illegal characters in path."))
                            {
                                try
                                {
                                    string DirCopy = "";
                                    if (strDirCopy.Contains(@"\\?\"))
                                    {
                                        DirCopy = strDirCopy;
                                    }
                                    else
                                    {
                                        DirCopy = @"\\?\" + strDirCopy;
                                    }
                                    foreach (var invalidPathChar in System.IO.Path.GetInvalidPathChars())
                                    {
                                        if (DirCopy.Contains(invalidPathChar))
                                        {
                                            DirCopy = DirCopy.Replace(invalidPathChar, '_');
                                        }
                                    }
                                    Directory.CreateDirectory(DirCopy);
                                    strDir = DirCopy;
                                }
                                catch (Exception ex1)
                                {
                                    MigrationLevel.WriteLog(DateTime.Now.ToString() + "___" + ex1.Message + "\n" + ex1.StackTrace + "\n______________________________________\n\n\n");
                                    string msg = ex1.Message;
                                    string DirCopy = "";
                                    if (strDirCopy.Contains(@"\\?\"))
                                    {
                                        strDirCopy = strDirCopy.Replace(@"\\?\", "");
                                        DirCopy = funToLongPathPrefix(strDirCopy);
                                    }
                                    else
                                    {
                                        DirCopy = funToLongPathPrefix(strDirCopy);
                                    }
                                    foreach (var invalidPathChar in System.IO.Path.GetInvalidPathChars())
                                    {
                                        if (DirCopy.Contains(invalidPathChar))
                                        {
                                            DirCopy = DirCopy.Replace(invalidPathChar, '_');
                                        }
                                    }                                    
                                    Directory.CreateDirectory(DirCopy);
                                    strDir = DirCopy;
                                }
                            }
                        }
                    }
                    else
                    {
                        strDir = strDirCopy;
                    }
                }
                // Items are read only when the folder has any; this also keeps a zero count out of
                // the batch loop, where iRemainder 0 would otherwise produce a full batch from 1
                // to 1000.
                if (rdoItems.Count > 0)
                {
                    for (; iLoopCount > iLoop; iLoop++)
                    {
                        // Cancellation is checked before each batch and again before each item, so
                        // a stop takes effect within one item.
                        if (m_bool == true)
                        {
                            break;
                        }
                        int iStartPoint = 0, iEndPoint = 0;
                        // Bounds are 1-based with an exclusive iEndPoint. For 2500 items batch 0
                        // covers 1 to 1000, batch 1 covers 1001 to 2000, and the last covers 2001
                        // to 2500 because iEndPoint is 2001 + 500; when iRemainder is 0 the last
                        // batch is a full 1000.
                        if (iLoopCount - 1 == iLoop)
                        {
                            if (iRemainder != 0)
                            {
                                iStartPoint = (iLoop * 1000) + 1;
                                iEndPoint = iStartPoint + iRemainder;
                            }
                            else
                            {
                                iStartPoint = (iLoop * 1000) + 1;
                                iEndPoint = iStartPoint + 1000;
                            }
                        }
                        else
                        {
                            iStartPoint = (iLoop * 1000) + 1;
                            iEndPoint = iStartPoint + 1000;
                        }
                        for (int i = iStartPoint; i < iEndPoint; i++)
                        {
                            if (m_bool == true)
                            {
                                break;
                            }
                            // The bar's value is the item number itself, which never exceeds
                            // iTotal, the maximum set above.
                            this.progressBar1.Invoke((Action)(() => this.progressBar1.Value = i));
                            this.label1.Invoke((Action)(() => this.label1.Text = "Extracting item No.- " + (i).ToString() + " of " + (iTotal).ToString()));
                            var rdo = rdoItems[i];
                            // Each item has its own handler, so a failing item is logged and the
                            // batch moves on to the next item.
                            try
                            {
                                funToSaveAttachmentOut(strDir, rdo);
                            }
                            catch (Exception ex)
                            {
                                MigrationLevel.WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure in the logon, lookup, directory or item steps ends this folder's item
                // pass here; control still falls through to the subfolder pass when the folder was
                // found.
                MigrationLevel.WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
            }
            // Subfolders are walked by 1-based index, and the loop ends as soon as cancellation is
            // set.
            if (FoundFolder != null)
            {
                try
                {
                    if (FoundFolder.Folders.Count > 0)
                    {
                        RDOFolders folder = FoundFolder.Folders;
                        for (int iCount = 1; iCount <= folder.Count; iCount++)
                        {
                            RDOFolder fldrContent = folder[iCount];
                            if (m_bool == true)
                            {
                                break;
                            }
                            // The child's path is this folder's path plus the child's name with
                            // colons removed, so a child named Re:Notes is joined as ReNotes.
                            string strChildFolderPath = strPath + @"\" + fldrContent.Name.Replace(":", "");
                            // When a child reports the same entry ID as this folder, the session
                            // is logged off, left idle for five seconds and logged on again; this
                            // folder and its subfolder list are then looked up anew and the child
                            // at the same index is read again before recursing.
                            if (fldrContent.EntryID == id)
                            {
                                if (MainFormCustom.m_NS != null)
                                {
                                    if (MainFormCustom.m_NS.LoggedOn == true)
                                    {
                                        MainFormCustom.m_NS.Logoff();
                                    }
                                }
                                Thread.Sleep(5000);
                                MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile, System.Type.Missing, System.Type.Missing,
                                    System.Type.Missing, System.Type.Missing, System.Type.Missing);
                                RDOStore rdoStore = MainFormCustom.m_NS.GetStoreFromID(strStoreID, System.Type.Missing);
                                FoundFolder = rdoStore.GetFolderFromID(id, System.Type.Missing);
                                folder = FoundFolder.Folders;
                                fldrContent = folder[iCount];
                            }
                            // Each child call does its own logoff and logon and catches its own
                            // failures, so the session is reset once per visited folder and a
                            // failing child does not stop its siblings.
                            RecurseOutlook(fldrContent.EntryID, strChildFolderPath, strStoreID);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An error while listing or opening subfolders stops the remaining siblings of
                    // this folder; those already visited stay done.
                    MigrationLevel.WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                }
            }
            return;
        }

        /// <summary>
        /// This code is developed to extract outlook email addresses using redemption
        /// Recursive function to extract outlook email addresses 
        /// </summary>
        public void RecurseOutlookAdd(string id, string strfull, string strStoreID)
        {
            // Takes the same three values as RecurseOutlook: the folder's entry ID, its target
            // disk path and its store's entry ID; gathered addresses go into lists shared by the
            // whole recursion.
            string strPath = "";
            RDOFolder FoundFolder = null;
            try
            {
                // As in the attachment pass, each call logs the shared session off and on and then
                // finds its folder again from the two IDs.
                if (MainFormCustom.m_NS != null)
                {
                    if (MainFormCustom.m_NS.LoggedOn == true)
                    {
                        MainFormCustom.m_NS.Logoff();
                    }
                }
                MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile, System.Type.Missing, System.Type.Missing,
                    System.Type.Missing, System.Type.Missing, System.Type.Missing);
                RDOStore rdoStore = MainFormCustom.m_NS.GetStoreFromID(strStoreID, System.Type.Missing);
                FoundFolder = rdoStore.GetFolderFromID(id, System.Type.Missing);
                // In the file-per-folder mode the shared address lists and emailAddressesCounter
                // are emptied at the start of every folder, so each saved file holds only that
                // folder's addresses; in the other mode they keep growing over the whole walk. The
                // clear runs even when the next check stops the call.
                if (ExtractEmailAddresses.m_BoolFilePerFolder == true)
                {
                    EABCC.Clear();
                    EACalendar.Clear();
                    EACC.Clear();
                    EATask.Clear();
                    EAContact.Clear();
                    EATo.Clear();
                    EAFrom.Clear();
                    EAMH.Clear();
                    EAMB.Clear();
                    EAJournal.Clear();
                    emailAddressesCounter.Clear();
                }
                // Returning here skips this folder's items, its save and its subfolders.
                if (m_bool == true)
                {
                    return;
                }
                // Same path rebuild as in RecurseOutlook: segments are trimmed, and an empty
                // segment resets the result to a single backslash.
                string[] words = strfull.Split('\\');//***strPath means Folder Path***
                foreach (string word in words)
                {
                    if (word == "")
                    {
                        strPath = @"\";
                    }
                    else
                    {
                        if (strPath == "")
                        {
                            strPath = word.Trim();
                        }
                        else
                        {
                            strPath = strPath + @"\" + word.Trim();
                        }
                    }
                }
                this.labelMigratingFolder.Invoke((Action)(() => this.labelMigratingFolder.Text = strPath.Replace(MainFormCustom.m_MainPath + @"\", "")));
                this.labelMigratingFolder.Invoke((Action)(() => this.toolTip1.SetToolTip(this.labelMigratingFolder, strPath.Replace(MainFormCustom.m_MainPath + @"\", ""))));
                // The path returned here both names this folder's output directory and is the base
                // of the child folder paths below.
                strPath = funToMakeDirAcceptable(strPath);
                RDOItems rdoItems = null;
                rdoItems = FoundFolder.Items;
                // Capped at 25 in the free or expired mode, as in the attachment pass; iTotal then
                // sets the progress maximum and the batch sizes.
                int iTotal = rdoItems.Count;
                if (CForLaunchUp.m_bFreeVersion == true || CForLaunchUp.m_bExpiredVersion == true)
                {
                    if (iTotal > 25)
                    {
                        iTotal = 25;
                    }
                    else
                    {
                        iTotal = rdoItems.Count;
                    }
                }
                string strDir = "";
                string strDirCopy = "";
                strDirCopy = strPath;
                // A directory is needed only in the file-per-folder mode; in the other mode strDir
                // stays empty and nothing is created for this folder.
                if (ExtractEmailAddresses.m_BoolFilePerFolder == true)
                {
                    // With ExtractEmailAddresses.m_BoolEmptyFolder set, folders without items get
                    // no directory.
                    if (ExtractEmailAddresses.m_BoolEmptyFolder)
                    {
                        if (iTotal > 0)
                        {
                            if (!Directory.Exists(strDirCopy))
                            {
                                try
                                {
                                    // First attempt cleans the path: dots before separators and at
                                    // the end are dropped, and invalid path characters become
                                    // underscores.
                                    while (strDirCopy.Contains(@".\"))
                                        strDirCopy = strDirCopy.Replace(@".\", @"\");
                                    strDirCopy = strDirCopy.TrimEnd('.');
                                    foreach (var invalidPathChar in System.IO.Path.GetInvalidPathChars())
                                    {
                                        if (strDirCopy.Contains(invalidPathChar))
                                        {
                                            strDirCopy = strDirCopy.Replace(invalidPathChar, '_');
                                        }
                                    }
                                    Directory.CreateDirectory(strDirCopy);
                                    strDir = strDirCopy;
                                }
                                catch (Exception ex)
                                {
                                    MigrationLevel.WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                    // No retry follows an Illegal characters in path. failure;
                                    // other failures retry with the \\?\ prefix and then with
                                    // funToLongPathPrefix.
                                    if (!ex.Message.Equals("Illegal characters in path."))
                                    {
                                        try
                                        {
                                            string DirCopy = "";
                                            if (strDirCopy.Contains(@"\\?\"))
                                            {
                                                DirCopy = strDirCopy;
                                            }
                                            else
                                            {
                                                DirCopy = @"\\?\" + strDirCopy;
                                            }
                                            foreach (var invalidPathChar in System.IO.Path.GetInvalidPathChars())
                                            {
                                                if (DirCopy.Contains(invalidPathChar))
                                                {
                                                    DirCopy = DirCopy.Replace(invalidPathChar, '_');
                                                }
                                            }
                                            Directory.CreateDirectory(DirCopy);
                                            strDir = DirCopy;
                                        }
                                        catch (Exception ex1)
                                        {

                                            MigrationLevel.WriteLog(DateTime.Now.ToString() + "___" + ex1.Message + "\n" + ex1.StackTrace + "\n______________________________________\n\n\n");
                                            string msg = ex1.Message;
                                            string DirCopy = "";
                                            if (strDirCopy.Contains(@"\\?\"))
                                            {
                                                strDirCopy = strDirCopy.Replace(@"\\?\", "");
                                                DirCopy = funToLongPathPrefix(strDirCopy);
                                            }
                                            else
                                            {
                                                DirCopy = funToLongPathPrefix(strDirCopy);
                                            }
                                            foreach (var invalidPathChar in System.IO.Path.GetInvalidPathChars())
                                            {
                                                if (DirCopy.Contains(invalidPathChar))
                                                {
                                                    DirCopy = DirCopy.Replace(invalidPathChar, '_');
                                                }
                                            }                                            
                                            Directory.CreateDirectory(DirCopy);
                                            strDir = DirCopy;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // An existing directory is reused unchanged.
                                strDir = strDirCopy;
                            }
                        }
                    }
                    else
                    {
                        // Same three-step creation, done for every folder because empty folders
                        // keep their directory in this setting.
                        if (!Directory.Exists(strDirCopy))
                        {
                            try
                            {
                                while (strDirCopy.Contains(@".\"))
                                    strDirCopy = strDirCopy.Replace(@".\", @"\");
                                strDirCopy = strDirCopy.TrimEnd('.');
                                foreach (var invalidPathChar in System.IO.Path.GetInvalidPathChars())
                                {
                                    if (strDirCopy.Contains(invalidPathChar))
                                    {
                                        strDirCopy = strDirCopy.Replace(invalidPathChar, '_');
                                    }
                                }
                                Directory.CreateDirectory(strDirCopy);
                                strDir = strDirCopy;
                            }
                            catch (Exception ex)
                            {
                                MigrationLevel.WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                                if (!ex.Message.Equals("Illegal characters in path."))
                                {
                                    try
                                    {
                                        string DirCopy = "";
                                        if (strDirCopy.Contains(@"\\?\"))
                                        {
                                            DirCopy = strDirCopy;
                                        }
                                        else
                                        {
                                            DirCopy = @"\\?\" + strDirCopy;
                                        }
                                        foreach (var invalidPathChar in System.IO.Path.GetInvalidPathChars())
                                        {
                                            if (DirCopy.Contains(invalidPathChar))
                                            {
                                                DirCopy = DirCopy.Replace(invalidPathChar, '_');
                                            }
                                        }
                                        Directory.CreateDirectory(DirCopy);
                                        strDir = DirCopy;
                                    }
                                    catch (Exception ex1)
                                    {
                                        MigrationLevel.WriteLog(DateTime.Now.ToString() + "___" + ex1.Message + "\n" + ex1.StackTrace + "\n______________________________________\n\n\n");
                                        string msg = ex1.Message;
                                        string DirCopy = "";
                                        if (strDirCopy.Contains(@"\\?\"))
                                        {
                                            strDirCopy = strDirCopy.Replace(@"\\?\", "");
                                            DirCopy = funToLongPathPrefix(strDirCopy);
                                        }
                                        else
                                        {
                                            DirCopy = funToLongPathPrefix(strDirCopy);
                                        }
                                        foreach (var invalidPathChar in System.IO.Path.GetInvalidPathChars())
                                        {
                                            if (DirCopy.Contains(invalidPathChar))
                                            {
                                                DirCopy = DirCopy.Replace(invalidPathChar, '_');
                                            }
                                        }                                        
                                        Directory.CreateDirectory(DirCopy);
                                        strDir = DirCopy;
                                    }
                                }
                            }
                        }
                        else
                        {
                            strDir = strDirCopy;
                        }
                    }
                }
                // Progress is reset only after the directory step here, whereas the attachment
                // pass resets it before.
                this.progressBar1.Invoke((Action)(() => this.progressBar1.Value = 0));
                iProcessing = 0;
                this.progressBar1.Invoke((Action)(() => this.progressBar1.Maximum = 0));
                this.progressBar1.Invoke((Action)(() => this.progressBar1.Maximum = iTotal));
                // Same batching as in RecurseOutlook: 999 items give one batch covering 1 to 999,
                // and 3000 give three full batches of 1000.
                int iQuotiant = iTotal / 1000, iRemainder = iTotal % 1000, iLoop = 0, iLoopCount = 0;
                if (iQuotiant == 0)
                {
                    iLoopCount = 1;
                }
                else if (iRemainder != 0)
                {
                    iLoopCount = iQuotiant + 1;
                }
                else if (iRemainder == 0)
                {
                    iLoopCount = iQuotiant;
                }
                // The Count guard keeps an empty folder out of the batch loop and also skips its
                // save, so an empty folder writes no address file.
                if (rdoItems.Count > 0)
                {
                    // Cancellation is checked per batch and per item; a cancelled folder still
                    // reaches the save below with whatever was gathered so far.
                    for (; iLoopCount > iLoop; iLoop++)
                    {
                        if (m_bool == true)
                        {
                            break;
                        }
                        int iStartPoint = 0, iEndPoint = 0;
                        if (iLoopCount - 1 == iLoop)
                        {
                            if (iRemainder != 0)
                            {
                                iStartPoint = (iLoop * 1000) + 1;
                                iEndPoint = iStartPoint + iRemainder;
                            }
                            else
                            {
                                iStartPoint = (iLoop * 1000) + 1;
                                iEndPoint = iStartPoint + 1000;
                            }
                        }
                        else
                        {
                            iStartPoint = (iLoop * 1000) + 1;
                            iEndPoint = iStartPoint + 1000;
                        }
                        // Bounds are 1-based with an exclusive end: with 2500 items, batch 1
                        // covers items 1001 to 2000.
                        for (int i = iStartPoint; i < iEndPoint; i++)
                        {
                            if (m_bool == true)
                            {
                                break;
                            }
                            this.progressBar1.Invoke((Action)(() => this.progressBar1.Value = i));
                            this.label1.Invoke((Action)(() => this.label1.Text = "Extracting item No.- " + (i).ToString() + " of " + (iTotal).ToString()));
                            var rdo = rdoItems[i];
                            // There is no per-item handler here: an exception from
                            // GetEmailAndAddEX ends this folder's item pass and skips its save,
                            // though the subfolders are still visited.
                            GetEmailAndAddEX(rdo); /***Function to Fetch Email Address and Add them in List***/
                        }
                    }
                    /***When Structure is omitted***/
                    if (ExtractEmailAddresses.m_BoolFilePerFolder == true)
                    {
                        // The save runs before the subfolder pass, which matters because in this
                        // mode each child call clears the shared lists. An m_SaveFormat of outlook
                        // selects save_email_addressescsv and any other value selects
                        // save_email_addresses, both writing into strDir.
                        if (m_SaveFormat == "outlook")
                        {
                            save_email_addressescsv(strDir);
                        }
                        else
                        {
                            save_email_addresses(strDir);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure above is logged here, and control continues to the subfolder pass if
                // the folder was found.
                MigrationLevel.WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
            }
            // The subfolder walk mirrors RecurseOutlook: 1-based, stopped by cancellation, with a
            // reconnect when a child reports this folder's own entry ID.
            if (FoundFolder != null)
            {
                try
                {
                    if (FoundFolder.Folders.Count > 0)
                    {
                        RDOFolders folder = FoundFolder.Folders;
                        for (int iCount = 1; iCount <= folder.Count; iCount++)
                        {
                            RDOFolder fldrContent = folder[iCount];
                            if (m_bool == true)
                            {
                                break;
                            }
                            // Colons are removed from the child's name before it joins this
                            // folder's path.
                            string strChildFolderPath = strPath + @"\" + fldrContent.Name.Replace(":", "");
                            if (fldrContent.EntryID == id)
                            {
                                if (MainFormCustom.m_NS != null)
                                {
                                    if (MainFormCustom.m_NS.LoggedOn == true)
                                    {
                                        MainFormCustom.m_NS.Logoff();
                                    }
                                }
                                // The five-second pause sits between the logoff and the new logon,
                                // before this folder and its subfolders are looked up again.
                                Thread.Sleep(5000);
                                MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile, System.Type.Missing, System.Type.Missing,
                                    System.Type.Missing, System.Type.Missing, System.Type.Missing);
                                RDOStore rdoStore = MainFormCustom.m_NS.GetStoreFromID(strStoreID, System.Type.Missing);
                                FoundFolder = rdoStore.GetFolderFromID(id, System.Type.Missing);
                                folder = FoundFolder.Folders;
                                fldrContent = folder[iCount];
                            }
                            // Outside the file-per-folder mode, the child adds its addresses to
                            // the same lists this call filled, so the totals build up across the
                            // whole tree.
                            RecurseOutlookAdd(fldrContent.EntryID, strChildFolderPath, strStoreID);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An error here stops the remaining siblings of this folder; the shared lists
                    // keep what was already gathered.
                    MigrationLevel.WriteLog(DateTime.Now.ToString() + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
                }
            }
        }
    }
}
