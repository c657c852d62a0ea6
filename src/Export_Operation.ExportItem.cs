/*
 * Runs one export over every root in MainFormCustom.m_ListRoot and checks the shared cancel flag
 * m_bool before each root, folder and item. For a PST target it makes an output folder per root
 * and writes Unicode PST files through m_PSDes, rolling to a new file at the split size, while a
 * source-specific method copies each checked folder. For other targets it sends each checked node,
 * by its FolderIdGetSet.Type, to a helper or to an inline loop that loads, date-filters and writes
 * one file per message. Licensed runs record used sources and sizes in the registry; free or
 * expired runs stop at 25 items per folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Resources;
using System.Drawing.Imaging;
using System.Security.Cryptography;
using System.Diagnostics;
using Redemption;
using Aspose.Email.Storage.Pst;
using System.Drawing.Drawing2D;
using Microsoft.Win32;

namespace BelsaNor
{
    public partial class Export_Operation : Form
    {
        
        /// <summary>
        /// All control updates go through Invoke, which runs them on the thread that owns the
        /// controls, so this method can run on a worker thread while the form stays responsive. It
        /// shares the form fields m_PS (an opened source PST), m_PSDes (the PST being written),
        /// m_LastCreatedPST and m_bool with the methods it calls. Every exception is caught inside
        /// the method, so a caller learns the outcome only from the log files and the final label
        /// text.
        /// </summary>
        public void ExportItem()
        {
        	
        	// Anything that escapes the per-item and per-folder handlers lands in the outermost
        	// catch at the end. The error is logged, the remaining roots are skipped, and the
        	// closing status text and the Done label on button1 are not set.
        	try {
        		 
        		// Only the minimum is set once here. The per-node branch further down resets the
        		// maximum and value for each folder, because each folder reports its own item
        		// count.
        		progressBar1.Invoke(new Action(() => { progressBar1.Minimum = 0; }));
                 // Clears the cancel flag before the loops start. Every loop below only reads it
                 // and breaks once it is true, so without this reset a flag left set by an earlier
                 // run would end this run at once.
                 m_bool = false;
                 // Each top-level tree node is one source the user added. Its Tag carries a
                 // FolderIdGetSet whose Type string picks the branch below, for example Outlook,
                 // OST/PST or MBOX Root Folder. Roots are processed one after another and each one
                 // fully, so all output for one root is written before the next root starts.
                 foreach (TreeNode trrr in MainFormCustom.m_ListRoot) {
                     
                     // The cancel flag is read at the start of each root and again inside every
                     // inner loop. A cancel therefore takes effect after the current item or
                     // folder finishes, not in the middle of a write.
                     if (m_bool == true) {
                         // Leaving the root loop here still runs the store cleanup and the final
                         // status step after the loop. A cancel noticed between roots therefore
                         // ends with the aborted text in label1, button1 relabelled Done and the
                         // progress bar filled. For a PST target the output folder is only made
                         // inside the loop body, so roots not yet reached get no output folder at
                         // all.
                         break;
                     }
                     // The cast throws if a root's Tag is not a FolderIdGetSet, and the outermost
                     // catch then ends the whole run.
                     FolderIdGetSet root = (FolderIdGetSet)trrr.Tag;
                     // Licence bookkeeping runs only when both the free flag and the expired flag
                     // are false, so free or expired runs never touch the registry here. At this
                     // point only Outlook and OST/PST roots are recorded, and only when their
                     // RootID is not yet in CForLaunchUp.m_UsedFiles, so each source is added to
                     // the list once.
                     if (CForLaunchUp.m_bFreeVersion == false && CForLaunchUp.m_bExpiredVersion == false) {
                         // Both tests use String.Equals on a string, which compares ordinally and
                         // is case-sensitive, so a Type written as outlook or OST/pst would not be
                         // recorded here. MBOX sources are not recorded at this level. Their
                         // entries are added later, when the individual MBOX File nodes are
                         // reached in the PST-target or non-PST branches.
                         if (root.Type.Equals("Outlook") || root.Type.Equals("OST/PST")) {
                             // Contains is checked before Add, so a RootID already in the shared
                             // list skips the whole block, whether it was put there earlier in
                             // this run or before the run started. Two roots carrying the same
                             // RootID therefore lead to one entry, and the second root rebuilds
                             // nothing.
                             if (!CForLaunchUp.m_UsedFiles.Contains(root.RootID)) {
                                             		
                                 // OpenSubKey with writable set to true returns null when the key
                                 // is missing. The plain SOFTWARE path is tried first and the
                                 // WOW6432Node path, where the 32-bit registry view redirects such
                                 // keys, second.
                                 RegistryKey registry1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                 // A null result means the key could not be opened for writing at
                                 // the plain SOFTWARE path. The second attempt below replaces
                                 // registry1, and if that attempt also returns null, registry1
                                 // stays null.
                                 if (registry1 == null) {
                                     // On 64-bit Windows, keys written through the 32-bit registry
                                     // view live under WOW6432Node. This second path therefore
                                     // reaches the key when it was created through the other view
                                     // from the one this process uses.
                                     registry1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                 }
                                 // The user-hive key has no fallback path and is opened only under
                                 // HKEY_CURRENT_USER.
                                 RegistryKey registry2 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                                 // The RootID is added before the list is serialised, so the
                                 // string built next already includes it. The list lives in
                                 // CForLaunchUp and persists across roots, so later blocks in this
                                 // run extend the same list.
                                 CForLaunchUp.m_UsedFiles.Add(root.RootID);
                                 // m_backup is local to this block and starts empty. The string is
                                 // rebuilt from the whole list each time a new RootID is added,
                                 // rather than appended to a value kept from an earlier root.
                                 string m_backup = "";
                                 // Each entry is encrypted on its own with the IV from funToIV and
                                 // the key from funToAESKEY, and the pieces are joined with
                                 // underscores, so entries A and B give Enc(A)_Enc(B). Starting
                                 // from the empty string and taking the first piece as it is keeps
                                 // a separator off the front of the result.
                                 foreach (string item in CForLaunchUp.m_UsedFiles) {
                                     // The iteration variable of a C# foreach cannot be assigned,
                                     // so the entry is copied into m_s, which then takes the
                                     // encrypted text.
                                     string m_s = item;
                                     // funToIV and funToAESKEY are called again for every entry
                                     // and once more for the outer wrap. With three entries in the
                                     // list, this block makes four Encrypt calls and calls each
                                     // helper four times.
                                     m_s = AesOperation.Encrypt(m_s, funToIV(), funToAESKEY());
                                     if (m_backup == "") {
                                         m_backup = m_s;
                                     }
                                     else {
                                         // With three entries A, B and C, the string grows from
                                         // Enc(A) to Enc(A)_Enc(B) and then to
                                         // Enc(A)_Enc(B)_Enc(C). That is one underscore per entry
                                         // after the first, so three entries carry two separators.
                                         m_backup = m_backup + "_" + m_s;
                                     }
                                 }
                                 // The joined string is then encrypted as a whole, so the final
                                 // value is one ciphertext that wraps the underscore-joined list
                                 // of separately encrypted entries.
                                 m_backup = AesOperation.Encrypt(m_backup, funToIV(), funToAESKEY());
                             }
                         }
                     }
                     // PST target: each root gets its own output folder and one or more new PST
                     // files, and its source type chooses the method that fills them. Every other
                     // target, MBOX and the per-message formats alike, and an OLM root with any
                     // target go to the per-node branch after this one.
                     if (MainFormCustom.m_Choosed == "PST" && !root.Type.Equals("OLM")) {
                                     // The output folder mirrors the tree path under m_MainPath.
                                     // Colons are dropped from the tree path, then every
                                     // backslash-separated segment is trimmed and the path is
                                     // rejoined. With m_MainPath D:\Out and FullPath "Mailbox:
                                     // Work\ Inbox ", the split gives D:, Out, Mailbox Work and
                                     // Inbox, and the result is D:\Out\Mailbox Work\Inbox.
                                     String[] m_CharacterArr = (MainFormCustom.m_MainPath + "\\" + trrr.FullPath.Replace(":", "")).Split('\\');
                         // m_CurrentPSTFolder starts empty and also marks the first segment, which
                         // is taken without a separator in front. Every later segment is appended
                         // after a single backslash.
                         String m_CurrentPSTFolder = "";
                         // String.Split with one separator keeps empty pieces, so a doubled
                         // backslash in the middle of the path produces an empty segment. That
                         // segment is appended as nothing after a backslash, and the doubled
                         // backslash comes back in the rebuilt path.
                         foreach (string CharacterArr in m_CharacterArr) {
                             if (m_CurrentPSTFolder.Equals("")) {
                                 // Trim removes white space at both ends of each segment. A node
                                 // text such as ' Inbox ' adds Inbox, and a drive segment such as
                                 // D: is left as it is.
                                 m_CurrentPSTFolder = CharacterArr.Trim();
                             }
                             else {
                                 m_CurrentPSTFolder = m_CurrentPSTFolder + "\\" + CharacterArr.Trim();
                             }
                         }
                         // The rejoined path goes through funToMakeDirAcceptable before any
                         // directory call. The same call is applied to every PST name built below,
                         // so folders and files both use whatever form it returns.
                         m_CurrentPSTFolder = this.funToMakeDirAcceptable(m_CurrentPSTFolder);
                                     // An existing folder is never reused. The suffixes (0), (1)
                                     // and so on are appended to the original name until a free
                                     // name is found. If D:\Out\Inbox and D:\Out\Inbox(0) both
                                     // exist, z runs 0 then 1 and D:\Out\Inbox(1) is created, so a
                                     // second export of the same root does not mix with the first.
                                     if (Directory.Exists(m_CurrentPSTFolder) == false) {
                                         // Directory.CreateDirectory creates every missing parent
                                         // on the way. D:\Out\Mailbox Work\Inbox is made in one
                                         // call even when only D:\Out exists.
                                         Directory.CreateDirectory(m_CurrentPSTFolder);
                                     }
                                     else {
                                         // prev keeps the unsuffixed name, so each attempt is the
                                         // original name plus one suffix, such as Inbox(1), and
                                         // never a stacked name such as Inbox(0)(1).
                                         String prev = m_CurrentPSTFolder;
                                         // z starts at 0, so the first suffixed name built is the
                                         // (0) form.
                                         Int32 z = 0;
                                         // The loop checks the current candidate before building
                                         // the next one. With D:\Out\Inbox and Inbox(0) through
                                         // Inbox(4) present, it checks the plain name again, then
                                         // (0) to (4), builds Inbox(5), finds it free and stops.
                                         // Inbox(5) is created after seven existence checks.
                                         while (Directory.Exists(m_CurrentPSTFolder) == true) {
                                 // z is turned into text by string concatenation, so suffixes are
                                 // plain decimal numbers without padding, and (10) follows (9).
                                 m_CurrentPSTFolder = prev + "(" + z + ")";
                                 z = z + 1;
                                         }
                                         // Directory.CreateDirectory does not throw when the
                                         // directory already exists, so this call completes on the
                                         // free name the loop settled on.
                                         Directory.CreateDirectory(m_CurrentPSTFolder);
                                     }
                         // MBOX root folder: the root itself may hold mailbox data, and its
                         // checked descendants are gathered with FindCheckedNodesMBOX. Everything
                         // goes into one PST named after the root, which is split by size when
                         // that option is on.
                         if (root.Type.Equals("MBOX Root Folder")) {
                             // The PST takes the root node's text as its file name inside the new
                             // folder. A path longer than 260 characters, the classic Windows
                             // MAX_PATH, gets the \\?\ prefix that lets the Windows file APIs
                             // accept long paths. The Contains check stops the prefix from being
                             // added twice.
                             String m_LastPSTFileName = this.funToMakeDirAcceptable(m_CurrentPSTFolder + "\\" + trrr.Text + ".pst");
                             // The length test counts the whole string: drive, folders, name and
                             // the .pst extension. A name of exactly 260 characters is left as it
                             // is, and 261 or more gets the prefix.
                             if (m_LastPSTFileName.Length > 260) {
                                 // Contains looks for the prefix anywhere in the string, so
                                 // nothing is added to a path that already holds \\?\ from an
                                 // earlier step.
                                 if (!m_LastPSTFileName.Contains(@"\\?\")) {
                                     // The verbatim string is backslash, backslash, question mark,
                                     // backslash. D:\Out\...\Mailbox.pst becomes
                                     // \\?\D:\Out\...\Mailbox.pst and grows by four characters.
                                     m_LastPSTFileName = @"\\?\" + m_LastPSTFileName;
                                 }
                             }
                             // m_LastPSTFileName keeps the first name. It is the base for all
                             // split files and the name handed to the copy methods. The field
                             // m_LastCreatedPST always names the file currently open in m_PSDes
                             // and moves on at each split.
                             m_LastCreatedPST = m_LastPSTFileName;
                             // The new store is created in Unicode PST format, and its store
                             // display name is set to the root's text. If the file cannot be
                             // created, the exception reaches the outermost catch and the run
                             // ends.
                             m_PSDes = Aspose.Email.Storage.Pst.PersonalStorage.Create(m_LastCreatedPST, Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                             // The display name is a store property, separate from the file name
                             // built above. The title keeps the node text as it stands, even where
                             // the file name differs from it.
                             m_PSDes.Store.ChangeDisplayName(trrr.Text);
                             // This first value of folder is used only by the root's own export
                             // just below. The child loop takes the root folder again before each
                             // child.
                             FolderInfo folder = m_PSDes.RootFolder;
                             // FindCheckedNodesMBOX fills the list from the root's child nodes, so
                             // the root itself is not in the list and is handled on its own next.
                             List<TreeNode> m_NodeCollection = new List<TreeNode>();
                             // The list is created empty right before the call and
                             // FindCheckedNodesMBOX appends to it, so every entry in it comes from
                             // this call on this root's children.
                             this.FindCheckedNodesMBOX(m_NodeCollection, trrr.Nodes);
                             // State images 1 and 2 both count as selected here. In either state
                             // the root's own mail goes first into the root folder of the new PST
                             // through ExportMBOXFolderFileToPST, before any child is copied.
                             if (trrr.StateImageIndex == 1 || trrr.StateImageIndex == 2) {
                                 // trrr is a top-level node, so its FullPath equals its own text.
                                 // The base name is passed here too; at this point it equals
                                 // m_LastCreatedPST, because no split has happened yet.
                                 this.ExportMBOXFolderFileToPST(root.Path, trrr.FullPath, folder, m_LastPSTFileName);
                             }
                             // Children are exported in the order FindCheckedNodesMBOX added them,
                             // and the cancel flag is checked before each one starts.
                             foreach (TreeNode node in m_NodeCollection) {
                                 
                                 if (m_bool == true) {
                                     // A break here skips the remaining children but still reaches
                                     // the Dispose after the loop. The PST written so far is
                                     // closed before the root loop checks the flag again and
                                     // stops.
                                     break;
                                 }
                                 // Each child starts at the root folder of whichever PST is
                                 // current. After a split the next folder therefore goes into the
                                 // new file, never into a folder object from the disposed one.
                                 folder = m_PSDes.RootFolder;
                                 // With splitting on, the current file's size on disk is read
                                 // before each folder, and the value FileSize returns for it is
                                 // compared with m_FileSplitAt. The check sits between folders, so
                                 // one large folder is written whole into the current file even if
                                 // it passes the limit. At or over the limit the store is
                                 // disposed, and a new Unicode PST is created under the name
                                 // FunToReturnAcceptedPath gives for the base name, with this
                                 // node's text as its display name.
                                 if (m_BoolSplitPST) {
                                     // A new FileInfo is made for every check because a FileInfo
                                     // caches the file state it first reads. A fresh object
                                     // reports the size the file has on disk now.
                                     FileInfo o = new FileInfo(m_LastCreatedPST);
                                     // o.Length is the byte count on disk, and the test uses >=,
                                     // so a file that has exactly reached the limit also starts a
                                     // new file. A file below the limit keeps receiving folders,
                                     // whatever their size.
                                     if (this.FileSize(o.Length) >= m_FileSplitAt) {
                                         // The base name m_LastPSTFileName is handed over at every
                                         // split, not the current split file's name, so each new
                                         // name is worked out from the same starting point.
                                         m_LastCreatedPST = this.FunToReturnAcceptedPath(m_LastPSTFileName);
                                         // Disposing closes the finished PST before m_PSDes is
                                         // pointed at the next file, so the old store is not left
                                         // open once its field is overwritten.
                                         m_PSDes.Dispose();
                                         // The replacement store uses the same Unicode format as
                                         // the first, so every file in a split set has one format.
                                         m_PSDes = Aspose.Email.Storage.Pst.PersonalStorage.Create(m_LastCreatedPST, Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                                         o = new FileInfo(m_LastCreatedPST);
                                         m_PSDes.Store.ChangeDisplayName(node.Text);
                                         folder = m_PSDes.RootFolder;
                                     }
                                 }
                                 // The child's Type picks the copy method. MBOX Folder nodes go to
                                 // ExportMBOXFolderFileToPST, as the root did. Every other type
                                 // goes to ExportMBOXFolderToPST, after the licence record for
                                 // MBOX File nodes.
                                 FolderIdGetSet nodeRoot = (FolderIdGetSet)node.Tag;
                                 // In C#, == on two strings compares their contents, so this test
                                 // behaves like the Equals calls used elsewhere in the method.
                                 if (nodeRoot.Type == "MBOX Folder") {
                                     // MBOX Folder children reuse the method the root used, each
                                     // with its own Path from the tag and its own tree path.
                                     this.ExportMBOXFolderFileToPST(nodeRoot.Path, node.FullPath, folder, m_LastPSTFileName);
                                 }
                                 else {
                                     // Licensed runs record each MBOX file the first time it is
                                     // exported, in the same way that Outlook and PST roots are
                                     // recorded, and here the encrypted list is also written to
                                     // the registry.
                                     if (CForLaunchUp.m_bFreeVersion == false && CForLaunchUp.m_bExpiredVersion == false) {
                                         // The Type test sits inside the else. A child that is
                                         // neither MBOX Folder nor MBOX File still reaches
                                         // ExportMBOXFolderToPST below, only without a licence
                                         // record.
                                         if (nodeRoot.Type.Equals("MBOX File") && !CForLaunchUp.m_UsedFiles.Contains(nodeRoot.RootID)) {
                                             
                                         	RegistryKey registry1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                             if (registry1 == null) {
                                                 registry1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                             }
                                             // The user key has a single path and no fallback. The
                                             // same string is written to it as to the machine key
                                             // below.
                                             RegistryKey registry2 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                                             // Add runs before the string is built, so the saved
                                             // value already lists this MBOX file. Later checks in
                                             // this run then find it in the list and skip the
                                             // block.
                                             CForLaunchUp.m_UsedFiles.Add(nodeRoot.RootID);
                                             // Because the value is rebuilt from the whole list,
                                             // the saved v11 value holds every RootID recorded so
                                             // far in this run, not just the newest one.
                                             string m_backup = "";
                                             foreach (string item in CForLaunchUp.m_UsedFiles) {
                                                 string m_s = item;
                                                 // Each entry is encrypted before joining, so the
                                                 // underscores sit in plain text between the
                                                 // encrypted pieces until the outer Encrypt below
                                                 // wraps the joined string.
                                                 m_s = AesOperation.Encrypt(m_s, funToIV(), funToAESKEY());
                                                 if (m_backup == "") {
                                                     m_backup = m_s;
                                                 }
                                                 else {
                                                     m_backup = m_backup + "_" + m_s;
                                                 }
                                             }
                                             // The encrypted list is written under the value name
                                             // v11 to both the machine key and the user key, so
                                             // both hold the same list after every new file.
                                             if (m_backup != "") {
                                                 // The outer Encrypt gives the stored value two
                                                 // layers: the whole string is one ciphertext, and
                                                 // inside it every entry is its own ciphertext.
                                                 m_backup = AesOperation.Encrypt(m_backup, funToIV(), funToAESKEY());
                                                 // RegistryKey.SetValue with a string writes a string
                                                 // value named v11, replacing any value of that name
                                                 // that is already there.
                                                 registry1.SetValue("v11", m_backup);
                                                 // The user key gets the identical string straight
                                                 // after the machine key, so both copies match after
                                                 // each new MBOX file.
                                                 registry2.SetValue("v11", m_backup);
                                             }
                                         }
                                     }
                                     // The MBOX data is copied into the root folder of the current
                                     // destination PST, and the tree path and base PST name are
                                     // passed along with it.
                                     this.ExportMBOXFolderToPST(nodeRoot.Path, node.FullPath, folder, m_LastPSTFileName);
                                 }
                             }
                             // Once the final child is done, Dispose closes whichever file is
                             // current, the first one or the last split. That PST is then complete
                             // on disk before the next root starts.
                             m_PSDes.Dispose();
                         }
                         else if (root.Type.Equals("MBOX Root Folder File")) {
                             // MBOX root folder file: the same file layout and split handling as
                             // the MBOX root folder branch, except that the root's own data is not
                             // exported. Only children of Type MBOX File are copied; children of
                             // any other type are passed over without output.
                             String m_LastPSTFileName = this.funToMakeDirAcceptable(m_CurrentPSTFolder + "\\" + trrr.Text + ".pst");
                             // The long-path rule is the same as in the MBOX root branch: the
                             // prefix is added only past 260 characters, and only once.
                             if (m_LastPSTFileName.Length > 260) {
                                 if (!m_LastPSTFileName.Contains(@"\\?\")) {
                                     m_LastPSTFileName = @"\\?\" + m_LastPSTFileName;
                                 }
                             }
                             m_LastCreatedPST = m_LastPSTFileName;
                             // The store is created before the child list is built. A root with no
                             // checked MBOX File children still leaves an empty PST, titled with
                             // the root's text, in the new folder.
                             m_PSDes = Aspose.Email.Storage.Pst.PersonalStorage.Create(m_LastCreatedPST, Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                             m_PSDes.Store.ChangeDisplayName(trrr.Text);
                             FolderInfo folder = m_PSDes.RootFolder;
                             List<TreeNode> m_NodeCollection = new List<TreeNode>();
                             // FindCheckedNodesMBOX is the same collector the MBOX root branch
                             // uses. The type test inside the loop decides which entries are
                             // exported.
                             this.FindCheckedNodesMBOX(m_NodeCollection, trrr.Nodes);
                             // The list holds only descendants found by FindCheckedNodesMBOX, so
                             // the root's own check state has no effect in this branch.
                             foreach (TreeNode node in m_NodeCollection) {
                                 
                                 // A cancel here stops the remaining children, and the Dispose
                                 // after the loop still closes the current file.
                                 if (m_bool == true) {
                                     break;
                                 }
                                 // Resetting to the root folder of the current store before each
                                 // child keeps every MBOX file at the top of the PST. It also
                                 // makes a split take effect for the very next child.
                                 folder = m_PSDes.RootFolder;
                                 // The split rule matches the MBOX root branch. The size is read
                                 // from disk between children, and a new file starts when FileSize
                                 // reaches m_FileSplitAt. The new file's display name comes from
                                 // the child that triggers the split, so later files can carry
                                 // titles different from the first.
                                 if (m_BoolSplitPST) {
                                     FileInfo o = new FileInfo(m_LastCreatedPST);
                                     // This is the same >= test as in the MBOX root branch, so a
                                     // file that has exactly reached the limit is also rolled over
                                     // before this child.
                                     if (this.FileSize(o.Length) >= m_FileSplitAt) {
                                         m_LastCreatedPST = this.FunToReturnAcceptedPath(m_LastPSTFileName);
                                         m_PSDes.Dispose();
                                         m_PSDes = Aspose.Email.Storage.Pst.PersonalStorage.Create(m_LastCreatedPST, Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                                         o = new FileInfo(m_LastCreatedPST);
                                         m_PSDes.Store.ChangeDisplayName(node.Text);
                                         folder = m_PSDes.RootFolder;
                                     }
                                 }
                                 // The cast runs for every listed node. A node whose Tag is not a
                                 // FolderIdGetSet throws into the outermost catch and ends the
                                 // whole run.
                                 FolderIdGetSet nodeRoot = (FolderIdGetSet)node.Tag;
                                 // Only MBOX File children are handled. Other node types in the
                                 // list pass through without output and without a licence record.
                                 if (nodeRoot.Type == "MBOX File") {
                                     // A licensed run adds the MBOX file's RootID to the used list
                                     // once and saves the encrypted list under v11 in both keys
                                     // before the copy starts.
                                     if (CForLaunchUp.m_bFreeVersion == false && CForLaunchUp.m_bExpiredVersion == false) {
                                         // The test above has already settled the type, so list
                                         // membership alone decides whether this file is recorded.
                                         if (!CForLaunchUp.m_UsedFiles.Contains(nodeRoot.RootID)) {
                                         		
                                         	RegistryKey registry1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                             if (registry1 == null) {
                                                 registry1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                             }
                                             RegistryKey registry2 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                                             // As in the other MBOX blocks, the RootID is added
                                             // before the list is serialised, so the saved value
                                             // includes it.
                                             CForLaunchUp.m_UsedFiles.Add(nodeRoot.RootID);
                                             string m_backup = "";
                                             foreach (string item in CForLaunchUp.m_UsedFiles) {
                                                 string m_s = item;
                                                 m_s = AesOperation.Encrypt(m_s, funToIV(), funToAESKEY());
                                                 if (m_backup == "") {
                                                     m_backup = m_s;
                                                 }
                                                 else {
                                                     m_backup = m_backup + "_" + m_s;
                                                 }
                                             }
                                             if (m_backup != "") {
                                                 m_backup = AesOperation.Encrypt(m_backup, funToIV(), funToAESKEY());
                                                 registry1.SetValue("v11", m_backup);
                                                 registry2.SetValue("v11", m_backup);
                                             }
                                         }
                                     }
                                     // ExportMboxToPSTNew gets the tree node itself rather than
                                     // its full path, together with the current destination folder
                                     // and the MBOX path from the tag.
                                     this.ExportMboxToPSTNew(folder, node, nodeRoot.Path);
                                 }
                             }
                             // This Dispose runs once the loop ends, whether it went through every
                             // child or broke on a cancel.
                             m_PSDes.Dispose();
                         }
                         else {
                             // All other PST-target source types share one node list. When the
                             // root is in state 1 or 2, it comes first, followed by the checked
                             // descendants that FindCheckedNodes adds. In any other state only
                             // those descendants are exported.
                             List<TreeNode> m_NodesToProcess = new List<TreeNode>();
                             // The root is added before FindCheckedNodes runs, so it is the first
                             // entry and its folder is copied before any of its descendants.
                             if (trrr.StateImageIndex == 1 || trrr.StateImageIndex == 2) {
                                 m_NodesToProcess.Add(trrr);
                                 // Both branches fill the list from trrr.Nodes through the same
                                 // call. The only difference is whether the root itself leads the
                                 // list.
                                 this.FindCheckedNodes(m_NodesToProcess, trrr.Nodes);
                             }
                             else {
                                 this.FindCheckedNodes(m_NodesToProcess, trrr.Nodes);
                             }
                             // OST/PST source: the source file is opened once for the whole root
                             // into m_PS. It stays open until every checked folder has been
                             // copied, and then both stores are disposed.
                             if (root.Type.Equals("OST/PST")) {
                                 // FromFile opens the file at the root's saved path. This runs
                                 // after the output folder is made but before the output PST
                                 // exists. A source that cannot be opened therefore leaves an
                                 // empty folder and sends the exception to the outermost catch.
                                 this.m_PS = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(root.Path);
                                         // The output PST is named after the root node's text, and
                                         // it follows the same long-path prefix rule as the MBOX
                                         // branches.
                                         String m_LastPSTFileName = this.funToMakeDirAcceptable(m_CurrentPSTFolder + "\\" + trrr.Text + ".pst");
                                         if (m_LastPSTFileName.Length > 260) {
                                             if (!m_LastPSTFileName.Contains(@"\\?\")) {
                                             m_LastPSTFileName = @"\\?\" + m_LastPSTFileName;
                                             }
                                         }
                                         m_LastCreatedPST = m_LastPSTFileName;
                                         // this.m_PSDes is the same field the other branches write
                                         // to as m_PSDes; the this prefix changes nothing.
                                         this.m_PSDes = Aspose.Email.Storage.Pst.PersonalStorage.Create(m_LastCreatedPST, Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                                 // The new store takes the source store's display name. When that
                                 // name is null or empty, the output file name without its
                                 // extension is used, so D:\Out\Archive\archive.pst gives archive.
                                 // The same title is reused for every split file of this root,
                                 // unlike the MBOX branches, which title split files after a node.
                                 String m_PSTNodeName = m_PS.Store.DisplayName;
                                 if (m_PSTNodeName == null || m_PSTNodeName == "") {
                                     // Path.GetFileNameWithoutExtension keeps only the last path
                                     // segment, so a \\?\ prefix on the base name does not show in
                                     // the title: \\?\D:\Out\Archive\archive.pst still gives
                                     // archive.
                                     m_PSTNodeName = Path.GetFileNameWithoutExtension(m_LastPSTFileName);
                                 }
                                 this.m_PSDes.Store.ChangeDisplayName(m_PSTNodeName);
                                 FolderInfo destinatonFolder = this.m_PSDes.RootFolder;
                                 // Each listed node is copied into the destination, the root first
                                 // when it is selected, and the cancel flag is checked before
                                 // every folder.
                                 foreach (TreeNode node in m_NodesToProcess) {
                                     
                                     // A cancel here leaves the loop and still reaches the
                                     // disposal of both stores below.
                                     if (m_bool == true) {
                                         break;
                                     }
                                     // The destination always restarts from the current store's
                                     // root folder, and the node's full tree path is passed to the
                                     // copy alongside it.
                                     destinatonFolder = this.m_PSDes.RootFolder;
                                     // A split here closes the current file and opens a new one
                                     // named by FunToReturnAcceptedPath for the base name. The new
                                     // file is titled with the source store's display name held in
                                     // m_PSTNodeName.
                                     if (m_BoolSplitPST) {
                                         // A fresh FileInfo is read for each folder, for the same
                                         // caching reason as in the MBOX branches. A reused object
                                         // would keep reporting the size from its first read.
                                         FileInfo o = new FileInfo(m_LastCreatedPST);
                                         if (this.FileSize(o.Length) >= m_FileSplitAt) {
                                             m_LastCreatedPST = this.FunToReturnAcceptedPath(m_LastPSTFileName);
                                             m_PSDes.Dispose();
                                             m_PSDes = Aspose.Email.Storage.Pst.PersonalStorage.Create(m_LastCreatedPST, Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                                             o = new FileInfo(m_LastCreatedPST);
                                             m_PSDes.Store.ChangeDisplayName(m_PSTNodeName);
                                             destinatonFolder = m_PSDes.RootFolder;
                                         }
                                     }
                                     // The source folder is looked up in m_PS by the Id saved in
                                     // the node's tag. That folder, the node's full path, the base
                                     // output name and the store title are then handed to
                                     // ExportSubPstToPST.
                                     FolderIdGetSet nodeRoot = (FolderIdGetSet)node.Tag;
                                     FolderInfo folderAt = null;
                                     // The Id string in the node's tag is looked up in m_PS, the
                                     // store opened once for this root, so every node of the root
                                     // is read from the same open source.
                                     this.m_PS.TryToGetFolderById(nodeRoot.Id, out folderAt);
                                     // destinatonFolder is the current store's root folder, so
                                     // ExportSubPstToPST decides where inside the PST the source
                                     // folder ends up.
                                     this.ExportSubPstToPST(destinatonFolder, folderAt, node.FullPath, m_LastPSTFileName, m_PSTNodeName);
                                 }
                                 // Both stores are closed once the root is finished, so the output
                                 // PST is complete on disk and the source file is released before
                                 // the next root opens its own.
                                 if (m_PSDes != null) {
                                     // Dispose here closes this root's output file, which is the
                                     // last split if there was one.
                                     this.m_PSDes.Dispose();
                                 }
                                 if (this.m_PS != null) {
                                     // m_PS is disposed after the destination, so the source stays
                                     // readable until the last copy is done.
                                     this.m_PS.Dispose();
                                 }
                             }
                             else if (root.Type.Equals("Outlook")) {
                                     // Outlook source: the Redemption session is logged off if it
                                     // is already logged on, then logged on to the profile in
                                     // MainFormCustom.m_ChoosedProfile, so every Outlook root
                                     // starts from a fresh session on the chosen profile.
                                     // Type.Missing fills the optional Logon arguments.
                                     if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn) {
                                         // LoggedOn is read before Logoff, so a session that is
                                         // already logged off is not logged off again and goes
                                         // straight to the Logon call.
                                         MainFormCustom.m_NS.Logoff();
                                     }
                                     // After this call, every folder of this root is read through
                                     // the same session until the root is finished.
                                     MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                                     // The output PST is named after the root and uses the same
                                     // long-path prefix rule. Its display name is taken from the
                                     // Outlook store found by the root's StoreId.
                                     String m_LastPSTFileName = this.funToMakeDirAcceptable(m_CurrentPSTFolder + "\\" + trrr.Text + ".pst");
                                     if (m_LastPSTFileName.Length > 260) {
                                         if (!m_LastPSTFileName.Contains(@"\\?\")) {
                                             m_LastPSTFileName = @"\\?\" + m_LastPSTFileName;
                                         }
                                     }
                                     m_LastCreatedPST = m_LastPSTFileName;
                                     m_PSDes = Aspose.Email.Storage.Pst.PersonalStorage.Create(m_LastCreatedPST, Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                                     // GetStoreFromID finds the store by the StoreId in the root's
                                     // tag, and its Name becomes the PST title, so the output
                                     // carries the store name from the profile.
                                     m_PSDes.Store.ChangeDisplayName(MainFormCustom.m_NS.GetStoreFromID(root.StoreId).Name);
                                     FolderInfo folder = m_PSDes.RootFolder;
                                     // Nodes are handled in list order, so a selected root comes
                                     // before its descendants.
                                     foreach (TreeNode treeNode in m_NodesToProcess) {
                                         
                                         // A cancel here leaves the loop and still disposes the
                                         // destination below.
                                         if (m_bool == true) {
                                             break;
                                         }
                                         // internalRoot drops the first segment of the tree path,
                                         // which is the store level, so the path handed on is
                                         // relative to the store. Mailbox\Inbox\Projects becomes
                                         // Inbox\Projects. A node whose path has no backslash,
                                         // such as the root itself, keeps its whole text.
                                         String internalRoot = "";
                                         String m_TrimProcess = treeNode.FullPath;
                                         char m_SlashToFind = '\\';
                                         // IndexOf finds only the first backslash, so deeper paths
                                         // keep all later separators: A\B\C\D gives B\C\D.
                                         Int32 m_Index = m_TrimProcess.IndexOf(m_SlashToFind);
                                         if (m_Index != -1) {
                                             internalRoot = m_TrimProcess.Substring(m_Index + 1);
                                         }
                                         else {
                                             internalRoot = m_TrimProcess;
                                         }
                                         // Every folder starts at the current store's root folder.
                                         // On a split the new file takes this node's text as its
                                         // display name.
                                         folder = m_PSDes.RootFolder;
                                         // The split test matches the other branches: a fresh
                                         // FileInfo, the value FileSize returns for its length,
                                         // and >= against m_FileSplitAt.
                                         if (m_BoolSplitPST) {
                                             FileInfo o = new FileInfo(m_LastCreatedPST);
                                             if (this.FileSize(o.Length) >= m_FileSplitAt) {
                                                 m_LastCreatedPST = this.FunToReturnAcceptedPath(m_LastPSTFileName);
                                                 m_PSDes.Dispose();
                                                 m_PSDes = Aspose.Email.Storage.Pst.PersonalStorage.Create(m_LastCreatedPST, Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                                                 o = new FileInfo(m_LastCreatedPST);
                                                 m_PSDes.Store.ChangeDisplayName(treeNode.Text);
                                                 folder = m_PSDes.RootFolder;
                                             }
                                         }
                                         // ExportOutlookToPST does the copying for this node. It
                                         // gets the node's own folder Id, the store-relative path,
                                         // the output folder, the root's store id, the base PST
                                         // name and the full tree path.
                                         FolderIdGetSet nodeRoot = (FolderIdGetSet)treeNode.Tag;
                                         RDOFolder rDOFolder = MainFormCustom.m_NS.GetStoreFromID(root.StoreId).GetFolderFromID(root.Id);
                                         // The copy gets both the output folder on disk,
                                         // m_CurrentPSTFolder, and the folder object in the
                                         // current PST. It also gets the root's StoreId, which
                                         // points to the same store that supplied the title.
                                         this.ExportOutlookToPST(nodeRoot.Id, internalRoot, m_CurrentPSTFolder, folder, root.StoreId, m_LastPSTFileName, treeNode.FullPath);
                                     }
                                     // The destination is closed after the last folder of this
                                     // Outlook root. The Redemption session stays logged on until
                                     // the next Outlook root or folder logs it off.
                                     if (m_PSDes != null) {
                                         this.m_PSDes.Dispose();
                                     }
                             }
                             else if (root.Type.Equals("EML Folder")) {
                                // EML folder source: one PST is named after the root and carries
                                // the root's text as its display name. ExportEMLFolderToPST copies
                                // each selected folder from its directory path.
                                String m_LastPSTFileName = this.funToMakeDirAcceptable(m_CurrentPSTFolder + "\\" + trrr.Text + ".pst");
                                         if (m_LastPSTFileName.Length > 260) {
                                             if (!m_LastPSTFileName.Contains(@"\\?\")) {
                                             m_LastPSTFileName = @"\\?\" + m_LastPSTFileName;
                                             }
                                         }
                                         m_LastCreatedPST = m_LastPSTFileName;
                                         // The PST exists as soon as this call returns. An EML
                                         // root whose list ends up empty still leaves an empty PST
                                         // titled with the root's text.
                                         m_PSDes = Aspose.Email.Storage.Pst.PersonalStorage.Create(m_LastCreatedPST, Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                                 m_PSDes.Store.ChangeDisplayName(trrr.Text);
                                 FolderInfo folder = m_PSDes.RootFolder;
                                 // This loop follows the same steps as the other folder sources: a
                                 // cancel check, a restart at the root folder, a size check for a
                                 // split, and then the copy.
                                 foreach (TreeNode node in m_NodesToProcess) {
                                     
                                     // A cancel leaves the loop and still reaches the Dispose
                                     // after it.
                                     if (m_bool == true) {
                                         break;
                                     }
                                     folder = m_PSDes.RootFolder;
                                     // On a split during an EML folder export, the new file is
                                     // titled with the text of the folder node that triggered it.
                                     if (m_BoolSplitPST) {
                                         FileInfo o = new FileInfo(m_LastCreatedPST);
                                         if (this.FileSize(o.Length) >= m_FileSplitAt) {
                                             m_LastCreatedPST = this.FunToReturnAcceptedPath(m_LastPSTFileName);
                                             m_PSDes.Dispose();
                                             m_PSDes = Aspose.Email.Storage.Pst.PersonalStorage.Create(m_LastCreatedPST, Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                                             o = new FileInfo(m_LastCreatedPST);
                                             m_PSDes.Store.ChangeDisplayName(node.Text);
                                             folder = m_PSDes.RootFolder;
                                         }
                                     }
                                     FolderIdGetSet nodeRoot = (FolderIdGetSet)node.Tag;
                                     // nodeRoot.Path is the folder's directory on disk. The copy
                                     // method also receives the tree path and the base output
                                     // name.
                                     this.ExportEMLFolderToPST(nodeRoot.Path, node.FullPath, folder, m_LastPSTFileName);
                                 }
                                         // Closing the destination right after the loop finishes
                                         // the file before the next root starts.
                                         m_PSDes.Dispose();
                             }
                             else if (root.Type.Equals("EMLX Folder")) {
                            
                                     // EMLX folder source: the steps match the EML folders, and
                                     // ExportEMLXFolderToPST does the copying. The PST is named
                                     // and titled after the root, and split files are titled after
                                     // the folder that triggers them.
                                     String m_LastPSTFileName = this.funToMakeDirAcceptable(m_CurrentPSTFolder + "\\" + trrr.Text + ".pst");
                                         if (m_LastPSTFileName.Length > 260) {
                                             if (!m_LastPSTFileName.Contains(@"\\?\")) {
                                             m_LastPSTFileName = @"\\?\" + m_LastPSTFileName;
                                             }
                                         }
                                         m_LastCreatedPST = m_LastPSTFileName;
                                         // As with EML, the PST is made and titled before any
                                         // folder is read, so an EMLX root that exports nothing
                                         // still leaves an empty titled PST.
                                         m_PSDes = Aspose.Email.Storage.Pst.PersonalStorage.Create(m_LastCreatedPST, Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                                 m_PSDes.Store.ChangeDisplayName(trrr.Text);
                                 FolderInfo folder = m_PSDes.RootFolder;
                                 // The EMLX loop takes each listed node in order, with the root
                                 // first when it is selected.
                                 foreach (TreeNode node in m_NodesToProcess) {
                                     
                                     if (m_bool == true) {
                                         break;
                                     }
                                     folder = m_PSDes.RootFolder;
                                     if (m_BoolSplitPST) {
                                         FileInfo o = new FileInfo(m_LastCreatedPST);
                                         if (this.FileSize(o.Length) >= m_FileSplitAt) {
                                             m_LastCreatedPST = this.FunToReturnAcceptedPath(m_LastPSTFileName);
                                             m_PSDes.Dispose();
                                             m_PSDes = Aspose.Email.Storage.Pst.PersonalStorage.Create(m_LastCreatedPST, Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                                             o = new FileInfo(m_LastCreatedPST);
                                             m_PSDes.Store.ChangeDisplayName(node.Text);
                                             folder = m_PSDes.RootFolder;
                                         }
                                     }
                                     FolderIdGetSet nodeRoot = (FolderIdGetSet)node.Tag;
                                     // Each EMLX folder's directory path and tree path are passed
                                     // for copying into the current root folder.
                                     this.ExportEMLXFolderToPST(nodeRoot.Path, node.FullPath, folder, m_LastPSTFileName);
                                 }
                                         // The current file, first or last split, is closed once
                                         // the last EMLX folder is done.
                                         m_PSDes.Dispose();
                                 
                             }
                             else if (root.Type.Equals("MSG Folder")) {
                                 
                                     // MSG folder source: the same layout again, with
                                     // ExportMSGFolderToPST copying from each selected folder's
                                     // directory path into the current PST.
                                     String m_LastPSTFileName = this.funToMakeDirAcceptable(m_CurrentPSTFolder + "\\" + trrr.Text + ".pst");
                                         if (m_LastPSTFileName.Length > 260) {
                                             if (!m_LastPSTFileName.Contains(@"\\?\")) {
                                             m_LastPSTFileName = @"\\?\" + m_LastPSTFileName;
                                             }
                                         }
                                         m_LastCreatedPST = m_LastPSTFileName;
                                         // The MSG branch creates its PST in the same way, named
                                         // and titled after the root.
                                         m_PSDes = Aspose.Email.Storage.Pst.PersonalStorage.Create(m_LastCreatedPST, Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                                 m_PSDes.Store.ChangeDisplayName(trrr.Text);
                                 FolderInfo folder = m_PSDes.RootFolder;
                                 foreach (TreeNode node in m_NodesToProcess) {
                                     
                                     if (m_bool == true) {
                                         break;
                                     }
                                     folder = m_PSDes.RootFolder;
                                     if (m_BoolSplitPST) {
                                         FileInfo o = new FileInfo(m_LastCreatedPST);
                                         if (this.FileSize(o.Length) >= m_FileSplitAt) {
                                             m_LastCreatedPST = this.FunToReturnAcceptedPath(m_LastPSTFileName);
                                             m_PSDes.Dispose();
                                             m_PSDes = Aspose.Email.Storage.Pst.PersonalStorage.Create(m_LastCreatedPST, Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                                             o = new FileInfo(m_LastCreatedPST);
                                             m_PSDes.Store.ChangeDisplayName(node.Text);
                                             folder = m_PSDes.RootFolder;
                                         }
                                     }
                                     FolderIdGetSet nodeRoot = (FolderIdGetSet)node.Tag;
                                     // nodeRoot.Path is the folder's directory, as for EML and
                                     // EMLX folders, and the base name is passed along with the
                                     // tree path.
                                     this.ExportMSGFolderToPST(nodeRoot.Path, node.FullPath, folder, m_LastPSTFileName);
                                 }
                                         // The current file is closed after the last MSG folder.
                                         m_PSDes.Dispose();
                                 
                             }
                             else if (root.Type.Equals("EML File")) {
                                 // Loose-file sources are handed to their search export methods
                                 // together with the root node. No PST is created or split in this
                                 // method for them.
                                 this.ExportEMLSearchToPST(trrr);
                             }
                             else if (root.Type.Equals("EMLX File")) {
                                 // EMLX file roots go to their own search helper in the same way.
                                 this.ExportEMLXSearchToPST(trrr);
                             }
                             else if (root.Type.Equals("MSG File")) {
                                 // MSG file roots go to their own search helper too.
                                 this.ExportMSGSearchToPST(trrr);
                             }
                         }
                 	}
                     else {
                         // All non-PST targets: the nodes to export are gathered first, and then
                         // each is exported on its own. The node's check state, and whether it has
                         // a parent, choose between the helper methods and the inline per-message
                         // loops below.
                         List<TreeNode> m_NodesToProcess = new List<TreeNode>();
                         // StateImageIndex is the index into the tree's state image list. Here 1
                         // and 2 lead to different lists. Any other value, such as 0, means the
                         // root itself is not listed.
                         if (trrr.StateImageIndex == 1 || trrr.StateImageIndex == 2) {
                             // In state 1 the root goes into the list alone, except that MBOX
                             // roots with children also bring in their checked descendants. In
                             // state 2 the root and every checked descendant found by
                             // FindCheckedNodesOthers are listed. In any other state only the
                             // descendants are listed.
                             if (trrr.StateImageIndex == 1) {
                                 // The root is listed first in state 1, so its own export runs
                                 // before any descendants gathered for MBOX roots.
                                 m_NodesToProcess.Add(trrr);
                                 FolderIdGetSet root1 = (FolderIdGetSet)trrr.Tag;
                                 // In state 1 only the two MBOX root types gather descendants.
                                 // Every other root type in state 1 is listed alone, and its
                                 // helper receives the root node.
                                 if ((root1.Type == "MBOX Root Folder" || root1.Type == "MBOX Root Folder File") && trrr.Nodes.Count > 0) {
                                     this.FindCheckedNodesOthers(m_NodesToProcess, trrr.Nodes);
                                 }
                             }
                             else {
                                 m_NodesToProcess.Add(trrr);
                                 // In state 2 the root is listed first and its checked descendants
                                 // after it, so the root is handled before its subfolders.
                                 this.FindCheckedNodesOthers(m_NodesToProcess, trrr.Nodes);
                             }
                         }
                         else {
                             this.FindCheckedNodesOthers(m_NodesToProcess, trrr.Nodes);
                         }
                         // Nodes are exported in list order. For each node the folder label and
                         // its tooltip show the tree path, and the progress bar and the
                         // iProcessing counter restart at zero.
                         foreach (TreeNode treeNode in m_NodesToProcess) {
                             
                             // The flag is checked between nodes here. The inline loops below also
                             // check it, so a cancel inside a folder ends that folder first and
                             // then stops the list here.
                             if (m_bool == true) {
                                 break;
                             }
                             // root1 is the tag of the node being exported, not of the outer root.
                             // The outer root's tag stays in root, and both are read further down.
                             FolderIdGetSet root1 = (FolderIdGetSet)treeNode.Tag;
                             // Invoke runs the update on the UI thread and waits for it, so the
                             // label shows this node's path before any of its items are written.
                             labelMigratingFolder.Invoke(new Action(() => { labelMigratingFolder.Text = treeNode.FullPath; }));
                             // The tooltip call also goes through labelMigratingFolder.Invoke, so
                             // the label's tooltip is set on the thread that owns the label.
                             labelMigratingFolder.Invoke(new Action(() => { toolTip1.SetToolTip(labelMigratingFolder, treeNode.FullPath); }));
                             // The maximum is set to zero here and raised to the item count once a
                             // folder's count is known. A folder that writes nothing leaves it at
                             // zero, and the final status step handles that case.
                             progressBar1.Invoke(new Action(() => { progressBar1.Value = 0; }));
                             // iProcessing is a form field set to zero for each node; this method
                             // does not change it afterwards.
                             iProcessing = 0;
                             progressBar1.Invoke(new Action(() => { progressBar1.Maximum = 0; }));
                             // Nodes in state 1 are exported through the helper methods. Each
                             // MBOX-target helper here gets true as its last argument, whereas the
                             // inline path further down passes false for PST to MBOX.
                             if (treeNode.StateImageIndex == 1) {
                                 // OST/PST nodes go to the PST-to-MBOX helper for an MBOX target
                                 // and to ExportRecursivePST for every per-message format. Both
                                 // receive the node's folder Id and the source file path.
                                 if (root1.Type.Equals("OST/PST")) {
                                     // m_Choosed is compared with ==, so target names must match
                                     // exactly, including case, as MBOX, PDF and DOC do.
                                     if (MainFormCustom.m_Choosed == "MBOX") {
                                         this.ExportRecursivePstToMBOX(treeNode, root1.Id, root1.Path, true);
                                     }
                                     else {
                                         // ExportRecursivePST takes the node, the folder Id and
                                         // the source file path. Unlike the MBOX helper, it has no
                                         // flag argument.
                                         this.ExportRecursivePST(treeNode, root1.Id, root1.Path);
                                     }
                                 }
                                 else if (root1.Type.Equals("Outlook")) {
                                     if (MainFormCustom.m_Choosed == "MBOX") {
                                         // The Outlook helpers get the store id alongside the
                                         // folder Id, which is the pair needed to reach a folder
                                         // through Redemption.
                                         this.ExportRecursiveOutlookToMBOX(treeNode, root1.Id, root1.StoreId, true);
                                     }
                                     else {
                                         // Every per-message format for an Outlook node goes
                                         // through ExportRecursiveOutlook.
                                         this.ExportRecursiveOutlook(treeNode, root1.Id, root1.StoreId);
                                     }
                                 }
                                 else if (root1.Type.Equals("MBOX File")) {
                                     if (CForLaunchUp.m_bFreeVersion == false && CForLaunchUp.m_bExpiredVersion == false) {
                                         // The Type test repeats the branch test, so the outcome
                                         // here rests on whether the RootID is already in the
                                         // list.
                                         if (root1.Type.Equals("MBOX File") && !CForLaunchUp.m_UsedFiles.Contains(root1.RootID)) {
                                             
                                         	RegistryKey registry1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                             if (registry1 == null) {
                                                 registry1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                             }
                                             RegistryKey registry2 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                                             // As in the PST-target MBOX blocks, the RootID is
                                             // added before serialising, so the saved list
                                             // includes it.
                                             CForLaunchUp.m_UsedFiles.Add(root1.RootID);
                                             string m_backup = "";
                                             foreach (string item in CForLaunchUp.m_UsedFiles) {
                                                 string m_s = item;
                                                 m_s = AesOperation.Encrypt(m_s, funToIV(), funToAESKEY());
                                                 if (m_backup == "") {
                                                     m_backup = m_s;
                                                 }
                                                 else {
                                                     m_backup = m_backup + "_" + m_s;
                                                 }
                                             }
                                             if (m_backup != "") {
                                                 m_backup = AesOperation.Encrypt(m_backup, funToIV(), funToAESKEY());
                                                 // v11 is written to both keys with the same value,
                                                 // so the machine and user copies match.
                                                 registry1.SetValue("v11", m_backup);
                                                 registry2.SetValue("v11", m_backup);
                                             }
                                         }
                                     }
                                     if (MainFormCustom.m_Choosed == "MBOX") {
                                         // For an MBOX target the MBOX file is passed only as its
                                         // tree node. The other targets also receive the file path
                                         // from the tag.
                                         this.ExportMboxToMBOX(treeNode);
                                     }
                                     else {
                                         this.ExportMBOXFolder(treeNode, root1.Path);
                                     }
                                 }
                                 else if (root1.Type.Equals("MBOX Folder") || root1.Type.Equals("MBOX Root Folder")) {
                                     if (MainFormCustom.m_Choosed == "MBOX") {
                                         this.ExportMboxFolderToMBOX(treeNode);
                                     }
                                     else {
                                         this.ExportMBOXFolderFile(treeNode, root1.Path);
                                     }
                                 }
                                 else if (root1.Type.Equals("EML Folder")) {
                                     if (MainFormCustom.m_Choosed == "MBOX") {
                                         this.ExportRecursiveEMLFolderToMBOX(treeNode, root1.Path, true);
                                     }
                                     else {
                                         // Per-message formats from an EML folder in state 1 go to
                                         // ExportRecursiveEMLFolder with the node and its
                                         // directory path.
                                         this.ExportRecursiveEMLFolder(treeNode, root1.Path);
                                     }
                                 }
                                 else if (root1.Type.Equals("EMLX Folder")) {
                                     if (MainFormCustom.m_Choosed == "MBOX") {
                                         this.ExportRecursiveEMLXFolderToMBOX(treeNode, root1.Path, true);
                                     }
                                     else {
                                         // EMLX folders follow the same split: the recursive MBOX
                                         // helper with true for an MBOX target, the recursive
                                         // per-message helper otherwise.
                                         this.ExportRecursiveEMLXFolder(treeNode, root1.Path);
                                     }
                                 }
                                 else if (root1.Type.Equals("MSG Folder")) {
                                     if (MainFormCustom.m_Choosed == "MBOX") {
                                         this.ExportRecursiveMSGFolderToMBOX(treeNode, root1.Path, true);
                                     }
                                     else {
                                         // MSG folders follow the same pattern with their own pair
                                         // of helpers.
                                         this.ExportRecursiveMSGFolder(treeNode, root1.Path);
                                     }
                                 }
                                 else if (root1.Type.Equals("EML File")) {
                                     // Loose EML, MSG and EMLX file nodes each go to one helper,
                                     // whatever the target, with no MBOX-specific call here.
                                     this.ExportSearchEMLFolder(treeNode);
                                 }
                                 else if (root1.Type.Equals("MSG File")) {
                                     this.ExportMSGFolderSearch(treeNode);
                                 }
                                 else if (root1.Type.Equals("EMLX File")) {
                                     this.ExportSearchEMLXFolder(treeNode);
                                 }
                                 else if (root1.Type.Equals("OLM")) {
                                     // OLM roots always reach this non-PST branch, because the PST
                                     // branch above excludes them. Only PST and MBOX targets have
                                     // a call here, so an OLM node with any other target writes
                                     // nothing.
                                     if (MainFormCustom.m_Choosed == "PST") {
                                         // For a PST target the OLM helper gets the node, the
                                         // source path and true.
                                         this.ExportRecursiveOlmToPST(treeNode, root1.Path, true);
                                     }
                                     else if (MainFormCustom.m_Choosed == "MBOX") {
                                         // The second argument joins RootID, Id and a trailing
                                         // backslash into one string, so a RootID of R and an Id
                                         // of 5 give R5\.
                                         this.ExportRecursiveOlmToMBOX(treeNode, root1.RootID + root1.Id + "\\", root1.Path, true);
                                     }
                                 }
                             }
                             else {
                                 // Nodes not in state 1 that sit under a parent are exported
                                 // folder by folder. For OST/PST and Outlook, the loops below
                                 // write only the messages held directly in that folder, because
                                 // every checked subfolder is its own entry in the list.
                                 if (treeNode.Parent != null) {
                                     // Only OST/PST nodes get the inline per-message loop with a
                                     // store opened for each node. The other folder types below
                                     // read directories instead.
                                     if (root1.Type.Equals("OST/PST")) {
                                         // This try covers the whole folder. A failure while
                                         // opening the store, finding the folder or reading its
                                         // contents jumps to the catch below, which logs it and
                                         // disposes m_PS, and the outer loop goes on with the next
                                         // node.
                                         try {
                                             // For an MBOX target the helper is called, and none
                                             // of the store and loop steps below run.
                                             if (MainFormCustom.m_Choosed == "MBOX") {
                                                 // For MBOX output the PST-to-MBOX helper is called
                                                 // with false here, in contrast to the state-1 call,
                                                 // which passes true.
                                                 this.ExportRecursivePstToMBOX(treeNode, root1.Id, root1.Path, false);
                                             }
                                             else {
                                                 // The output folder is m_MainPath plus the tree path
                                                 // with its colons removed, passed through
                                                 // funToMakeDirAcceptable. Unlike the folder sources
                                                 // further down, the segments are not trimmed first.
                                                 String m_PSTCreatedFolderPath = MainFormCustom.m_MainPath + "\\" + treeNode.FullPath.Replace(":", "");
                                                 // The path goes through funToMakeDirAcceptable
                                                 // before strToCreateDirectory receives it, the same
                                                 // order used for the PST-target folders.
                                                 m_PSTCreatedFolderPath = this.funToMakeDirAcceptable(m_PSTCreatedFolderPath);
                                                 // The source file is opened again for every folder
                                                 // node. It uses the path of the current root and the
                                                 // folder Id from this node's tag, and it is closed
                                                 // once the folder's items are written. If the Id is
                                                 // not found, folder stays null, and reading
                                                 // ContentCount throws into the catch below.
                                                 this.m_PS = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(root.Path);
                                                 FolderInfo folder = null;
                                                 // The lookup uses root1.Id, the Id of this node's
                                                 // own folder, so only that folder's direct messages
                                                 // are fetched.
                                                 m_PS.TryToGetFolderById(root1.Id, out folder);
                                                 // messageInfoStack stays null unless the folder
                                                 // reports content, which is why the tests further
                                                 // down check for null before Count.
                                                 List<Aspose.Email.Storage.Pst.MessageInfo> messageInfoStack = null;
                                                 // Trial limit: a free or expired run takes only the
                                                 // first 25 messages of a folder that holds more than
                                                 // 25. A licensed run, or any folder of 25 or fewer,
                                                 // takes them all. A folder of 40 gives 25 on a trial
                                                 // and 40 when licensed, and an empty folder leaves
                                                 // the list null.
                                                 if (folder.ContentCount > 0) {
                                                     // A folder of exactly 25 goes to the plain
                                                     // GetContents call, so it gives the same 25 messages
                                                     // on every kind of run.
                                                     if (folder.ContentCount > 25) {
                                             			if (CForLaunchUp.m_bFreeVersion == true || CForLaunchUp.m_bExpiredVersion == true) {
                                                     		// GetContents(0, 25) fetches 25 entries starting at
                                                     		// index 0, the first 25 in the order the folder
                                                     		// lists them.
                                                     		messageInfoStack = folder.GetContents(0, 25);
                                                 		}
                                                 		else {
                                                 			// A licensed run fetches every message entry of a
                                                 			// large folder in one call, and the loop below then
                                                 			// walks that list.
                                                 			messageInfoStack = folder.GetContents();
                                                 		}
                                             		}
                                             		else {
                                                 		// Folders of 1 to 25 messages are fetched whole,
                                                 		// whatever the licence.
                                                 		messageInfoStack = folder.GetContents();
                                             		}
                                                 }
                                                 // m_Total is the number of messages actually
                                                 // fetched, 0 for an empty folder, so it already
                                                 // reflects the trial limit.
                                                 Int32 m_Total = 0;
                                                 // A null list and an empty list both give a total of
                                                 // zero.
                                                 if (messageInfoStack == null || messageInfoStack.Count == 0) {
                                                     m_Total = 0;
                                                 }
                                                 else {
                                                     m_Total = messageInfoStack.Count;
                                                 }
                                                 String m_CurrentPath = "";
                                                 // strToCreateDirectory receives the folder path and
                                                 // the item count. Every file and saved attachment
                                                 // for this folder is written to the directory it
                                                 // returns.
                                                 m_CurrentPath = strToCreateDirectory(m_PSTCreatedFolderPath, m_Total);
                                                 // An empty folder gets only its output directory,
                                                 // and no item loop runs for it.
                                                 if (messageInfoStack != null && messageInfoStack.Count > 0) {
                                                     // The bar's maximum becomes the fetched message
                                                     // count, so the zero-based index shown in the loop
                                                     // maps directly onto it.
                                                     progressBar1.Invoke(new Action(() => { progressBar1.Maximum = m_Total; }));
                                                                 // Messages are walked in blocks of 1000: m_div full
                                                                 // blocks, plus one more when m_mod is not zero, and
                                                                 // always at least one block. For 2500 messages m_div
                                                                 // is 2 and m_mod is 500, so m_Switch is 3 and the
                                                                 // blocks cover indexes 0-999, 1000-1999 and
                                                                 // 2000-2499. For exactly 2000, m_Switch is 2 and
                                                                 // both blocks are full.
                                                                 Int32 m_div = m_Total / 1000;
                                                                 Int32 m_mod = m_Total % 1000;
                                                                 // m_DivWhile is both the zero-based block number and
                                                                 // the counter of the while loop.
                                                                 Int32 m_DivWhile = 0;
                                                                 Int32 m_Switch;
                                                                 if (m_div == 0) {
                                                                     m_Switch = 1;
                                                                 }
                                                                 else if (m_mod != 0) {
                                                                     m_Switch = m_div + 1;
                                                                 }
                                                                 else {
                                                                     m_Switch = m_div;
                                                                 }
                                                                 // With m_Switch blocks, the while runs at most
                                                                 // m_Switch times, fewer if a cancel breaks it.
                                                                 while (m_Switch > m_DivWhile) {
                                                                     
                                                                     // The cancel check runs before each block, so a
                                                                     // cancel during the previous block also ends the
                                                                     // while.
                                                                     if (m_bool == true) {
                                                                         break;
                                                                     }
                                                                     Int32 m_Initial = 0;
                                                                     Int32 m_Final = 0;
                                                                     // Only the last block can be short. Its end is its
                                                                     // start plus m_mod when m_mod is not zero, and its
                                                                     // start plus 1000 otherwise; every earlier block
                                                                     // ends 1000 after its start. The list is zero-based
                                                                     // and m_Final is exclusive, so the index never
                                                                     // passes the last message.
                                                                     if (m_Switch - 1 == m_DivWhile) {
                                                                         if (m_mod != 0) {
                                                                             m_Initial = m_DivWhile * 1000;
                                                                             m_Final = m_Initial + m_mod;
                                                                         }
                                                                         else {
                                                                             m_Initial = m_DivWhile * 1000;
                                                                             m_Final = m_Initial + 1000;
                                                                         }
                                                                     }
                                                                     else {
                                                                         m_Initial = m_DivWhile * 1000;
                                                                         m_Final = m_Initial + 1000;
                                                                     }
                                                                     // Each index is checked for cancel, shown on the bar
                                                                     // and the label, and then extracted from the source
                                                                     // store by its MessageInfo. The label counts from 0,
                                                                     // so the first message of 25 shows as item 0 of 25.
                                                                     for (Int32 i = m_Initial; i < m_Final; i++) {
                                                                         // The try sits inside the for loop, so an exception
                                                                         // on one message is caught there and the next index
                                                                         // runs.
                                                                         try {
                                                                             
                                                                             // A break inside the try leaves only the for loop.
                                                                             // The while loop then reaches its own cancel check
                                                                             // and stops as well.
                                                                             if (m_bool == true) {
                                                                                 break;
                                                                             }
                                                                             // i runs from 0 to m_Total minus 1 while Maximum is
                                                                             // m_Total, so the bar stops one step short of full
                                                                             // during the loop. The final status step fills it.
                                                                             progressBar1.Invoke(new Action(() => { progressBar1.Value = i; }));
                                                                             // Invoke runs the lambda on the UI thread and waits
                                                                             // for it, so the i it reads is the current index,
                                                                             // not one from a later pass.
                                                                             label1.Invoke(new Action(() => { label1.Text = "Exporting item No.- " + i + " of " + m_Total; }));
                                                                             // The block ranges are zero-based like the list, so
                                                                             // i is used directly as the list index.
                                                                             Aspose.Email.Storage.Pst.MessageInfo messageInfo = messageInfoStack[i];
                                                                             // ExtractMessage reads the full message from m_PS
                                                                             // for the given MessageInfo, so m_PS has to stay
                                                                             // open until this folder's loop ends.
                                                                             Aspose.Email.Mapi.MapiMessage message = m_PS.ExtractMessage(messageInfo);
                                                                             // Date filtering runs only when a From or To limit
                                                                             // is set, and funToFilterDate in mapi mode makes the
                                                                             // decision. A rejected message is skipped without
                                                                             // output, while the bar still moves to its index.
                                                                             Boolean m_Flag = true;
                                                                             // Either limit on its own turns filtering on. What
                                                                             // the limits mean is left to funToFilterDate, which
                                                                             // gets the message and the mode string.
                                                                             if (m_BoolFilterFrom || m_BoolFilterTo) {
                                                                                 if (this.funToFilterDate(message, "mapi") == false) {
                                                                                     m_Flag = false;
                                                                                 }
                                                                             }
                                                                             else {
                                                                                 m_Flag = true;
                                                                             }
                                                                             if (m_Flag == true) {
                                                                                 // Exactly one of the format blocks below runs,
                                                                                 // because m_Choosed holds a single value. Each block
                                                                                 // saves the attachments first when that option is
                                                                                 // on, then derives a file name and writes the
                                                                                 // message in its format into the folder's directory.
                                                                                 String m_RetString = "";
                                                                                 if (MainFormCustom.m_Choosed == "PDF") {
                                                                                     if (m_BoolSaveAttachment) {
                                                                                         // Attachments are saved before the name is worked
                                                                                         // out. If naming or the PDF write then fails and the
                                                                                         // catch below is reached, the attachments are
                                                                                         // already on disk.
                                                                                         this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                                     }
                                                                                     // The name comes from FunToReturnNameType using the
                                                                                     // naming scheme in m_FileNamingIndex. Characters
                                                                                     // that are invalid in file names are removed by
                                                                                     // splitting on them and joining the pieces, and then
                                                                                     // the ends are trimmed. For example, "Re: Q/A?"
                                                                                     // becomes "Re QA".
                                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                                     // Path.GetInvalidFileNameChars includes the path
                                                                                     // separators, the colon, the wildcard characters and
                                                                                     // the control characters, so none of them reach the
                                                                                     // file name.
                                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                                     // An empty name, or a name that is exactly con, a
                                                                                     // reserved Windows device name, is replaced by
                                                                                     // Empty. The file is then written as, for example,
                                                                                     // D:\Out\Inbox\Empty.pdf.
                                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                                         m_RetString = "Empty";
                                                                                     }
                                                                                     // FunToReturnAcceptedPath settles the final file
                                                                                     // path for the name. A result longer than 260
                                                                                     // characters gets the \\?\ long-path prefix once,
                                                                                     // before the PDF is written.
                                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".pdf");
                                                                                     if (PathDirectory.Length > 260) {
                                                                                         if (!PathDirectory.Contains(@"\\?\")) {
                                                                                         PathDirectory = @"\\?\" + PathDirectory;
                                                                                         }
                                                                                     }
                                                                                     // The source kind passed is MSG, the same value
                                                                                     // every inline loop in this method uses for its
                                                                                     // converted messages.
                                                                                     this.funToExportInPDF(message, "MSG", PathDirectory);
                                                                                 }
                                                                                 // DOC output repeats the PDF steps, using a .doc
                                                                                 // name and funToExportInDOC.
                                                                                 if (MainFormCustom.m_Choosed == "DOC") {
                                                                                     // DOC output saves attachments with the same call
                                                                                     // and the same mode 1 as PDF.
                                                                                     if (m_BoolSaveAttachment) {
                                                                                         this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                                     }
                                                                                     // The naming call is identical for every format;
                                                                                     // only the extension added afterwards differs.
                                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                                         m_RetString = "Empty";
                                                                                     }
                                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".doc");
                                                                                     if (PathDirectory.Length > 260) {
                                                                                         if (!PathDirectory.Contains(@"\\?\")) {
                                                                                         PathDirectory = @"\\?\" + PathDirectory;
                                                                                         }
                                                                                     }
                                                                                     // funToExportInDOC gets the message, the kind MSG
                                                                                     // and the settled path, in the same argument order
                                                                                     // as the PDF call.
                                                                                     this.funToExportInDOC(message, "MSG", PathDirectory);
                                                                                 }
                                                                                 // DOCX output differs from DOC only in its extension
                                                                                 // and in calling funToExportInDOCX.
                                                                                 if (MainFormCustom.m_Choosed == "DOCX") {
                                                                                     if (m_BoolSaveAttachment) {
                                                                                         this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                                     }
                                                                                     // The name for DOCX comes from the same naming
                                                                                     // scheme, so a message exported in both formats in
                                                                                     // separate runs gets the same base name.
                                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                                         m_RetString = "Empty";
                                                                                     }
                                                                                     // The .docx extension is added before
                                                                                     // FunToReturnAcceptedPath runs, so the full file
                                                                                     // name, extension included, is what it settles.
                                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".docx");
                                                                                     if (PathDirectory.Length > 260) {
                                                                                         if (!PathDirectory.Contains(@"\\?\")) {
                                                                                         PathDirectory = @"\\?\" + PathDirectory;
                                                                                         }
                                                                                     }
                                                                                     this.funToExportInDOCX(message, "MSG", PathDirectory);
                                                                                     
                                                                                 }
                                                                                 // HTML output uses an .html name and is written by
                                                                                 // funToExportInHTML after the same naming steps.
                                                                                 if (MainFormCustom.m_Choosed == "HTML") {
                                                                                     if (m_BoolSaveAttachment) {
                                                                                         this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                                     }
                                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                                         m_RetString = "Empty";
                                                                                     }
                                                                                     // The .html name goes through the same settle and
                                                                                     // prefix steps as the other formats.
                                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".html");
                                                                                     if (PathDirectory.Length > 260) {
                                                                                         if (!PathDirectory.Contains(@"\\?\")) {
                                                                                         PathDirectory = @"\\?\" + PathDirectory;
                                                                                         }
                                                                                     }
                                                                                     this.funToExportInHTML(message, "MSG", PathDirectory);
                                                                                 }
                                                                                 // MHT output uses an .mht name and is written by
                                                                                 // funToExportInMHT.
                                                                                 if (MainFormCustom.m_Choosed == "MHT") {
                                                                                     if (m_BoolSaveAttachment) {
                                                                                         this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                                     }
                                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                                         m_RetString = "Empty";
                                                                                     }
                                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".mht");
                                                                                     if (PathDirectory.Length > 260) {
                                                                                         if (!PathDirectory.Contains(@"\\?\")) {
                                                                                         PathDirectory = @"\\?\" + PathDirectory;
                                                                                         }
                                                                                     }
                                                                                     this.funToExportInMHT(message, "MSG", PathDirectory);
                                                                                     
                                                                                 }
                                                                                 // EML output writes the extracted message as an .eml
                                                                                 // file through funToExportInEML. When attachments
                                                                                 // are saved, they go into the same folder directory.
                                                                                 if (MainFormCustom.m_Choosed == "EML") {
                                                                                     if (m_BoolSaveAttachment) {
                                                                                         this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                                     }
                                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                                         m_RetString = "Empty";
                                                                                     }
                                                                                     // For an EML target the extracted message is written
                                                                                     // out as a separate .eml file in the folder's
                                                                                     // directory.
                                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".eml");
                                                                                     if (PathDirectory.Length > 260) {
                                                                                         if (!PathDirectory.Contains(@"\\?\")) {
                                                                                         PathDirectory = @"\\?\" + PathDirectory;
                                                                                         }
                                                                                     }
                                                                                     this.funToExportInEML(message, "MSG", PathDirectory);
                                                                                 }
                                                                                 // MSG output writes the extracted message back out
                                                                                 // as a standalone .msg file through
                                                                                 // funToExportInMSG.
                                                                                 if (MainFormCustom.m_Choosed == "MSG") {
                                                                                     if (m_BoolSaveAttachment) {
                                                                                         this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                                     }
                                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                                         m_RetString = "Empty";
                                                                                     }
                                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".msg");
                                                                                     if (PathDirectory.Length > 260) {
                                                                                         if (!PathDirectory.Contains(@"\\?\")) {
                                                                                         PathDirectory = @"\\?\" + PathDirectory;
                                                                                         }
                                                                                     }
                                                                                     this.funToExportInMSG(message, "MSG", PathDirectory);
                                                                                 }
                                                                             }
                                                                         }
                                                                         catch (Exception ee) {
                                                                             // A failure on one message is logged, and the loop
                                                                             // goes on with the next index. WriteLog always gets
                                                                             // the time, the message and the stack trace.
                                                                             // WriteLogOuter gets a shorter time-and-message
                                                                             // entry only when m_BoolLogReport is on.
                                                                             String[] m_ExceptionLog;
	// The detailed entry is built with String.Concat from the time, three underscores, the
	// message, a newline, the stack trace, and a closing rule followed by blank lines.
	m_ExceptionLog = new String[] { DateTime.Now.ToString(), "___", ee.Message, "\n", ee.StackTrace, "\n" + "______________________________________" + "\n\n\n" };
                                                                             WriteLog(String.Concat(m_ExceptionLog));
                                                                             if (m_BoolLogReport) {
                                                                                 // The short entry leaves out the stack trace.
                                                                                 // DateTime.Now is turned into text by the
                                                                                 // concatenation.
                                                                                 WriteLogOuter(DateTime.Now + "___" + ee.Message + "\n" + "______________________________________" + "\n");
                                                                             }
                                                                         }
                                                                     }
                                                                     // Moves on to the next block of 1000. A cancel stops
                                                                     // the block loop at its next check.
                                                                     m_DivWhile++;
                                                                 }
                                                             }
                                                             // The store is disposed and the field set to null
                                                             // once the folder is done, so the cleanup at the end
                                                             // of the method does not dispose it a second time.
                                                             if (m_PS != null) {
                                                                 m_PS.Dispose();
                                                                 m_PS = null;
                                                             }
                                                         }
                                                     }
                                                     catch (Exception ee) {
                                                         // A folder-level failure is logged with its stack
                                                         // trace, and the open source store is disposed. The
                                                         // short entry goes to the report log when that
                                                         // option is on. The folder's remaining messages are
                                                         // skipped.
                                                         String[] m_ExceptionLog;
	// The folder-level entry has the same layout as the per-message one.
	m_ExceptionLog = new String[] { DateTime.Now.ToString(), "___", ee.Message, "\n", ee.StackTrace, "\n" + "______________________________________" + "\n\n\n" };
                                                     WriteLog(String.Concat(m_ExceptionLog));
                                                     if (m_PS != null) {
                                                         m_PS.Dispose();
                                                     }
                                                     if (m_BoolLogReport) {
                                                         WriteLogOuter(DateTime.Now + "___" + ee.Message + "\n" + "______________________________________" + "\n");
                                                     }
                                                 }
                                             }
                                             else if (root1.Type.Equals("Outlook")) {
                                                 // For an Outlook folder with an MBOX target, the
                                                 // Outlook-to-MBOX helper is called with false, as in
                                                 // the PST case.
                                                 if (MainFormCustom.m_Choosed == "MBOX") {
                                                     // ExportRecursiveOutlookToMBOX gets false here, as
                                                     // ExportRecursivePstToMBOX does in the OST/PST case.
                                                     this.ExportRecursiveOutlookToMBOX(treeNode, root1.Id, root1.StoreId, false);
                                                 }
                                                 else {
                                                     // For per-message formats from Outlook, the
                                                     // Redemption session is logged off and on again for
                                                     // every folder node. The folder is then read through
                                                     // the store id and folder Id in the node's tag.
                                                     String m_OutlookCreatedFolderPath = MainFormCustom.m_MainPath + "\\" + treeNode.FullPath.Replace(":", "");
                                                     // funToMakeDirAcceptable is applied to the output
                                                     // path before the session is touched.
                                                     m_OutlookCreatedFolderPath = this.funToMakeDirAcceptable(m_OutlookCreatedFolderPath);
                                                     if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn) {
                                                         MainFormCustom.m_NS.Logoff();
                                                     }
                                                     // The session is logged on again for this folder,
                                                     // with the profile in
                                                     // MainFormCustom.m_ChoosedProfile.
                                                     MainFormCustom.m_NS.Logon(MainFormCustom.m_ChoosedProfile, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                                                     // GetStoreFromID and then GetFolderFromID reach the
                                                     // folder through the fresh session, both with ids
                                                     // from this node's tag.
                                                     RDOFolder rdoFolder = MainFormCustom.m_NS.GetStoreFromID(root1.StoreId).GetFolderFromID(root1.Id);
                                                     RDOItems rdoItems = null;
                                                     // Items are read from the folder's RDOItems
                                                     // collection. The count is capped at 25 on free or
                                                     // expired runs, so a folder of 40 items exports
                                                     // items 1 to 25.
                                                     rdoItems = rdoFolder.Items;
                                                     // Count is read once into m_Total. The loop bounds
                                                     // below come from m_Total, not from the live
                                                     // collection.
                                                     Int32 m_Total = rdoItems.Count;
                                                     if (CForLaunchUp.m_bFreeVersion == true || CForLaunchUp.m_bExpiredVersion == true) {
                                                         if (m_Total > 25) {
                                                             m_Total = 25;
                                                         }
                                                         else {
                                                             m_Total = rdoItems.Count;
                                                         }
                                                     }
                                                     String m_CurrentPath = "";
                                                     // The output directory is made from the capped count
                                                     // before the code checks whether the folder has any
                                                     // items at all.
                                                     m_CurrentPath = strToCreateDirectory(m_OutlookCreatedFolderPath, m_Total);
                                                     // The loop runs only when the folder has items, so
                                                     // m_Total is at least 1 inside it.
                                                     if (rdoItems != null && rdoItems.Count > 0) {
                                                         // Maximum becomes the capped total, so on a trial
                                                         // with 40 items the bar is full at item 25.
                                                         progressBar1.Invoke(new Action(() => { progressBar1.Maximum = m_Total; }));
                                                         // The blocks split into 1000s as in the PST loop,
                                                         // but Redemption item collections are indexed from
                                                         // 1, so each block starts one higher. For 2500 items
                                                         // the blocks run 1-1000, 1001-2000 and 2001-2500.
                                                         // For 25 items the single block runs from 1 up to,
                                                         // but not including, 26.
                                                         Int32 m_div = m_Total / 1000;
                                                         Int32 m_mod = m_Total % 1000;
                                                         Int32 m_DivWhile = 0;
                                                         Int32 m_Switch;
                                                         if (m_div == 0) {
                                                             m_Switch = 1;
                                                         }
                                                         else if (m_mod != 0) {
                                                             m_Switch = m_div + 1;
                                                         }
                                                         else {
                                                             m_Switch = m_div;
                                                         }
                                                         while (m_Switch > m_DivWhile) {
                                                             
                                                             // A cancel ends the block loop before the next block
                                                             // starts.
                                                             if (m_bool == true) {
                                                                 break;
                                                             }
                                                             Int32 m_Initial = 0;
                                                             Int32 m_Final = 0;
                                                             if (m_Switch - 1 == m_DivWhile) {
                                                                 if (m_mod != 0) {
                                                                     m_Initial = m_DivWhile * 1000 + 1;
                                                                     m_Final = m_Initial + m_mod;
                                                                 }
                                                                 else {
                                                                     m_Initial = m_DivWhile * 1000 + 1;
                                                                     m_Final = m_Initial + 1000;
                                                                 }
                                                             }
                                                             else {
                                                                 m_Initial = m_DivWhile * 1000 + 1;
                                                                 m_Final = m_Initial + 1000;
                                                             }
                                                             // The label and the bar show the 1-based index, so
                                                             // the last item shows as item m_Total of m_Total and
                                                             // fills the bar.
                                                             for (Int32 i = m_Initial; i < m_Final; i++) {
                                                                 // This cancel check is outside any try, so a break
                                                                 // leaves the for loop at once.
                                                                 if (m_bool == true) {
                                                                     break;
                                                                 }
                                                                 progressBar1.Invoke(new Action(() => { progressBar1.Value = i; }));
                                                                 label1.Invoke(new Action(() => { label1.Text = "Exporting item No.- " + i + " of " + m_Total; }));
                                                                 // The item is fetched before the per-item try, so
                                                                 // only the save, load, filter and write steps below
                                                                 // are covered by the per-item catch.
                                                                 RDOMail fo = rdoItems[i];
                                                                 try {
                                                                     // Each Outlook item is saved as a Unicode MSG to one
                                                                     // fixed temp file, then loaded back with Aspose as a
                                                                     // MapiMessage for the format exporters. The same
                                                                     // file name is overwritten for every item, so items
                                                                     // are converted strictly one after another.
                                                                     fo.SaveAs(MainFormCustom.m_TempDirectory + "\\TempFile" + ".msg", Redemption.rdoSaveAsType.olMSGUnicode);
                                                                     // Default MsgLoadOptions are used, with no property
                                                                     // changed.
                                                                     Aspose.Email.MsgLoadOptions saveOptions = new Aspose.Email.MsgLoadOptions();
                                                                     // Load reads the temp file back as a MapiMessage,
                                                                     // and the next item's SaveAs then overwrites the
                                                                     // file.
                                                                     Aspose.Email.Mapi.MapiMessage message = Aspose.Email.Mapi.MapiMessage.Load(MainFormCustom.m_TempDirectory + "\\TempFile" + ".msg", saveOptions);
                                                                     Boolean m_Flag = true;
                                                                     if (m_BoolFilterFrom || m_BoolFilterTo) {
                                                                         // Here the date filter checks the Redemption item
                                                                         // itself, in rdo mode, rather than the converted
                                                                         // message.
                                                                         if (this.funToFilterDate(fo, "rdo") == false) {
                                                                             m_Flag = false;
                                                                         }
                                                                     }
                                                                     else {
                                                                         m_Flag = true;
                                                                     }
                                                                     if (m_Flag == true) {
                                                                         String m_RetString = "";
                                                                         if (MainFormCustom.m_Choosed == "PDF") {
                                                                             if (m_BoolSaveAttachment) {
                                                                                 // The Outlook loop hands the converted MapiMessage
                                                                                 // to the same naming and export helpers as the PST
                                                                                 // loop, so both sources share one set of file rules.
                                                                                 this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                             }
                                                                             m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                             m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                             if (m_RetString == "con" || m_RetString == "") {
                                                                                 m_RetString = "Empty";
                                                                             }
                                                                             String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".pdf");
                                                                             if (PathDirectory.Length > 260) {
                                                                                 if (!PathDirectory.Contains(@"\\?\")) {
                                                                                 	PathDirectory = @"\\?\" + PathDirectory;
                                                                                 }
                                                                             }
                                                                             // PDF output from Outlook passes MSG as the kind
                                                                             // too, matching the temp MSG the message was loaded
                                                                             // from.
                                                                             this.funToExportInPDF(message, "MSG", PathDirectory);
                                                                         }
                                                                         if (MainFormCustom.m_Choosed == "DOC") {
                                                                             if (m_BoolSaveAttachment) {
                                                                                 this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                             }
                                                                             m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                             m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                             if (m_RetString == "con" || m_RetString == "") {
                                                                                 m_RetString = "Empty";
                                                                             }
                                                                             String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".doc");
                                                                             if (PathDirectory.Length > 260) {
                                                                                 if (!PathDirectory.Contains(@"\\?\")) {
                                                                                 PathDirectory = @"\\?\" + PathDirectory;
                                                                                 }
                                                                             }
                                                                             this.funToExportInDOC(message, "MSG", PathDirectory);
                                                                         }
                                                                         if (MainFormCustom.m_Choosed == "DOCX") {
                                                                             if (m_BoolSaveAttachment) {
                                                                                 this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                             }
                                                                             m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                             m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                             if (m_RetString == "con" || m_RetString == "") {
                                                                                 m_RetString = "Empty";
                                                                             }
                                                                             String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".docx");
                                                                             if (PathDirectory.Length > 260) {
                                                                                 if (!PathDirectory.Contains(@"\\?\")) {
                                                                                 PathDirectory = @"\\?\" + PathDirectory;
                                                                                 }
                                                                             }
                                                                             this.funToExportInDOCX(message, "MSG", PathDirectory);
                                                                             
                                                                         }
                                                                         if (MainFormCustom.m_Choosed == "HTML") {
                                                                             if (m_BoolSaveAttachment) {
                                                                                 this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                             }
                                                                             m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                             m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                             if (m_RetString == "con" || m_RetString == "") {
                                                                                 m_RetString = "Empty";
                                                                             }
                                                                             String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".html");
                                                                             if (PathDirectory.Length > 260) {
                                                                                 if (!PathDirectory.Contains(@"\\?\")) {
                                                                                 PathDirectory = @"\\?\" + PathDirectory;
                                                                                 }
                                                                             }
                                                                             this.funToExportInHTML(message, "MSG", PathDirectory);
                                                                         }
                                                                         if (MainFormCustom.m_Choosed == "MHT") {
                                                                             if (m_BoolSaveAttachment) {
                                                                                 this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                             }
                                                                             m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                             m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                             if (m_RetString == "con" || m_RetString == "") {
                                                                                 m_RetString = "Empty";
                                                                             }
                                                                             String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".mht");
                                                                             if (PathDirectory.Length > 260) {
                                                                                 if (!PathDirectory.Contains(@"\\?\")) {
                                                                                 PathDirectory = @"\\?\" + PathDirectory;
                                                                                 }
                                                                             }
                                                                             this.funToExportInMHT(message, "MSG", PathDirectory);
                                                                         }
                                                                         if (MainFormCustom.m_Choosed == "EML") {
                                                                             if (m_BoolSaveAttachment) {
                                                                                 this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                             }
                                                                             m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                             m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                             if (m_RetString == "con" || m_RetString == "") {
                                                                                 m_RetString = "Empty";
                                                                             }
                                                                             String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".eml");
                                                                             if (PathDirectory.Length > 260) {
                                                                                 if (!PathDirectory.Contains(@"\\?\")) {
                                                                                 PathDirectory = @"\\?\" + PathDirectory;
                                                                                 }
                                                                             }
                                                                             this.funToExportInEML(message, "MSG", PathDirectory);
                                                                         }
                                                                         if (MainFormCustom.m_Choosed == "MSG") {
                                                                             if (m_BoolSaveAttachment) {
                                                                                 this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                             }
                                                                             m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                             m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                             if (m_RetString == "con" || m_RetString == "") {
                                                                                 m_RetString = "Empty";
                                                                             }
                                                                             String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".msg");
                                                                             if (PathDirectory.Length > 260) {
                                                                                 if (!PathDirectory.Contains(@"\\?\")) {
                                                                                 PathDirectory = @"\\?\" + PathDirectory;
                                                                                 }
                                                                             }
                                                                             this.funToExportInMSG(message, "MSG", PathDirectory);
                                                                         }
                                                                     }
                                                                 }
                                                                 catch (Exception ee) {
                                                                     String[] m_ExceptionLog;
	m_ExceptionLog = new String[] { DateTime.Now.ToString(), "___", ee.Message, "\n", ee.StackTrace, "\n" + "______________________________________" + "\n\n\n" };
                                                                     WriteLog(String.Concat(m_ExceptionLog));
                                                                     if (m_BoolLogReport) {
                                                                         WriteLogOuter(DateTime.Now + "___" + ee.Message + "\n" + "______________________________________" + "\n");
                                                                     }
                                                                 }
                                                             }
                                                             
                                                             // m_DivWhile moves to the next block whether the for
                                                             // loop ran through or broke on a cancel.
                                                             m_DivWhile++;
                                                         }
                                                     }
                                                     // The session is logged off after the folder's
                                                     // items, so the next Outlook node logs on from a
                                                     // clean state.
                                                     if (MainFormCustom.m_NS != null && MainFormCustom.m_NS.LoggedOn) {
                                                         // Logging off here leaves the session logged off for
                                                         // the next node that needs it.
                                                         MainFormCustom.m_NS.Logoff();
                                                     }
                                                 }
                                             }
                                             else if (root1.Type.Equals("MBOX File")) {
                                                 // MBOX file nodes under a parent get the same
                                                 // licence record and the same choice of helper as in
                                                 // state 1.
                                                 if (CForLaunchUp.m_bFreeVersion == false && CForLaunchUp.m_bExpiredVersion == false) {
                                                     // This is the same licence step as for MBOX File
                                                     // nodes in state 1, and it runs before the export
                                                     // helper is called.
                                                     if (root1.Type.Equals("MBOX File") && !CForLaunchUp.m_UsedFiles.Contains(root1.RootID)) {
                                                         
                                                         RegistryKey registry1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                                         if (registry1 == null) {
                                                             registry1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                                         }
                                                         RegistryKey registry2 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                                                         CForLaunchUp.m_UsedFiles.Add(root1.RootID);
                                                         string m_backup = "";
                                                         foreach (string item in CForLaunchUp.m_UsedFiles) {
                                                             string m_s = item;
                                                             m_s = AesOperation.Encrypt(m_s, funToIV(), funToAESKEY());
                                                             if (m_backup == "") {
                                                                 m_backup = m_s;
                                                             }
                                                             else {
                                                                 m_backup = m_backup + "_" + m_s;
                                                             }
                                                         }
                                                         if (m_backup != "") {
                                                             m_backup = AesOperation.Encrypt(m_backup, funToIV(), funToAESKEY());
                                                             registry1.SetValue("v11", m_backup);
                                                             registry2.SetValue("v11", m_backup);
                                                         }
                                                     }
                                                 }
                                                 // MBOX File nodes under a parent use the same pair
                                                 // of helpers as in state 1.
                                                 if (MainFormCustom.m_Choosed == "MBOX") {
                                                     this.ExportMboxToMBOX(treeNode);
                                                 }
                                                 else {
                                                     this.ExportMBOXFolder(treeNode, root1.Path);
                                                 }
                                             }
                                             else if (root1.Type.Equals("EML Folder")) {
                                                 // EML folder not in state 1 under a parent: an MBOX
                                                 // target calls the recursive helper with true. Every
                                                 // other format is written by the inline loop below,
                                                 // one output file per .eml file in the folder's
                                                 // directory.
                                                 try {
                                                     if (MainFormCustom.m_Choosed == "MBOX") {
                                                         // An MBOX target from an EML folder under a parent
                                                         // still calls the recursive helper with true. The
                                                         // PST and Outlook cases pass false here.
                                                         this.ExportRecursiveEMLFolderToMBOX(treeNode, root1.Path, true);
                                                     }
                                                     else {
                                                         // The output folder is built as in the PST branch:
                                                         // m_MainPath plus the tree path with colons removed,
                                                         // each segment trimmed, then rejoined. For example,
                                                         // D:\Out and "Data\ Sent " give D:\Out\Data\Sent.
                                                         String[] m_ArrayPath;
                                                         // Colons are removed before splitting, so a tree
                                                         // path segment such as C: Mail keeps its words and
                                                         // loses only the colon.
                                                         String p_Path = MainFormCustom.m_MainPath + "\\" + treeNode.FullPath.Replace(":", "");
                                                         m_ArrayPath = p_Path.Split('\\');
                                                         p_Path = "";
                                                         foreach (String m_SingleArray in m_ArrayPath) {
                                                             if (p_Path.Equals("")) {
                                                                 p_Path = m_SingleArray.Trim();
                                                             }
                                                             else {
                                                                 p_Path = p_Path + "\\" + m_SingleArray.Trim();
                                                             }
                                                         }
                                                         String m_CurrentPath = "";
                                                         // Directory.GetFiles with a pattern lists only the
                                                         // top directory, so subfolders are not read here;
                                                         // when checked, they appear as their own nodes in
                                                         // the list. The full file count sets the bar's
                                                         // maximum even when a trial run stops at 25.
                                                         String[] m_PassFiles = Directory.GetFiles(root1.Path, "*.eml");
                                                         // m_Total comes from the first listing and is used
                                                         // for the bar, the label and strToCreateDirectory.
                                                         Int32 m_Total = m_PassFiles.Length;
                                                         // strToCreateDirectory gets the rebuilt path and the
                                                         // full file count, even on a trial where only 25
                                                         // files are exported.
                                                         m_CurrentPath = strToCreateDirectory(p_Path, m_Total);
                                                         // i counts files tried, starting at 1. It grows
                                                         // after the catch, so files that fail to load or are
                                                         // filtered out still count towards the trial limit.
                                                         // On a free or expired run the 26th file stops the
                                                         // loop.
                                                         Int32 i = 1;
                                                         // Int64 keeps the byte total from overflowing on
                                                         // folders past about 2 GB, more than an Int32 can
                                                         // hold.
                                                         Int64 m_FileSizeTotal = 0;
                                                         progressBar1.Invoke(new Action(() => { progressBar1.Maximum = m_Total; }));
                                                         // Files are taken in the order Directory.GetFiles
                                                         // returns them, which is not sorted, so the export
                                                         // order follows the file system listing.
                                                         foreach (String m_Files in Directory.GetFiles(root1.Path, "*.eml")) {
                                                             try {
                                                                 
                                                                 // The cancel check sits inside the per-file try, so
                                                                 // a break leaves the foreach at once.
                                                                 if (m_bool == true) {
                                                                     break;
                                                                 }
                                                                 // Licensed runs add each file's size on disk to
                                                                 // m_FileSizeTotal before loading it. Trial runs keep
                                                                 // no total.
                                                                 if (CForLaunchUp.m_bFreeVersion == true || CForLaunchUp.m_bExpiredVersion == true) {
                                                                     if (i > 25) {
                                                                         break;
                                                                     }
                                                                 }
                                                                 else {
                                                                     // The size is read before the file is loaded, so a
                                                                     // file that later fails to load or is filtered out
                                                                     // still adds to the total.
                                                                     FileInfo info = new FileInfo(m_Files);
                                                                     m_FileSizeTotal = m_FileSizeTotal + info.Length;
                                                                 }
                                                                 // Value runs from 1 up to m_Total with Maximum at
                                                                 // m_Total, so the last file fills the bar.
                                                                 progressBar1.Invoke(new Action(() => { progressBar1.Value = i; }));
                                                                 label1.Invoke(new Action(() => { label1.Text = "Exporting item No.- " + i + " of " + m_Total; }));
                                                                 String m_RetString = "";
                                                                 // The file is loaded with EML load options into a
                                                                 // MapiMessage, so the same filter, naming and
                                                                 // exporters as for PST messages apply to it.
                                                                 Aspose.Email.EmlLoadOptions saveOptions = new Aspose.Email.EmlLoadOptions();
                                                                 Aspose.Email.Mapi.MapiMessage message = Aspose.Email.Mapi.MapiMessage.Load(m_Files, saveOptions);
                                                                 Boolean m_Flag = true;
                                                                 if (m_BoolFilterFrom || m_BoolFilterTo) {
                                                                     if (this.funToFilterDate(message, "mapi") == false) {
                                                                         m_Flag = false;
                                                                     }
                                                                 }
                                                                 else {
                                                                     m_Flag = true;
                                                                 }
                                                                 if (m_Flag == true) {
                                                                     // The format blocks mirror the PST loop. Attachments
                                                                     // are saved first when enabled, and the name is
                                                                     // cleaned and replaced by Empty when it is blank or
                                                                     // con. The file is then written to the path
                                                                     // FunToReturnAcceptedPath gives.
                                                                     if (MainFormCustom.m_Choosed == "PDF") {
                                                                         if (m_BoolSaveAttachment) {
                                                                             this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                         }
                                                                         m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                         m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                         if (m_RetString == "con" || m_RetString == "") {
                                                                             m_RetString = "Empty";
                                                                         }
                                                                         // Unlike the PST and Outlook loops, no \\?\ prefix
                                                                         // is added here; the exporter gets the path exactly
                                                                         // as FunToReturnAcceptedPath returns it.
                                                                         String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".pdf");
                                                                         this.funToExportInPDF(message, "MSG", PathDirectory);
                                                                     }
                                                                     if (MainFormCustom.m_Choosed == "DOC") {
                                                                         if (m_BoolSaveAttachment) {
                                                                             this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                         }
                                                                         m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                         m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                         if (m_RetString == "con" || m_RetString == "") {
                                                                             m_RetString = "Empty";
                                                                         }
                                                                         // DOC output from EML files goes through the same
                                                                         // settle step with a .doc name.
                                                                         String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".doc");
                                                                         this.funToExportInDOC(message, "MSG", PathDirectory);
                                                                     }
                                                                     if (MainFormCustom.m_Choosed == "DOCX") {
                                                                         if (m_BoolSaveAttachment) {
                                                                             this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                         }
                                                                         m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                         m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                         if (m_RetString == "con" || m_RetString == "") {
                                                                             m_RetString = "Empty";
                                                                         }
                                                                         String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".docx");
                                                                         this.funToExportInDOCX(message, "MSG", PathDirectory);
                                                                         
                                                                     }
                                                                     if (MainFormCustom.m_Choosed == "HTML") {
                                                                         if (m_BoolSaveAttachment) {
                                                                             this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                         }
                                                                         m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                         m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                         if (m_RetString == "con" || m_RetString == "") {
                                                                             m_RetString = "Empty";
                                                                         }
                                                                         String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".html");
                                                                         this.funToExportInHTML(message, "MSG", PathDirectory);
                                                                     }
                                                                     if (MainFormCustom.m_Choosed == "MHT") {
                                                                         if (m_BoolSaveAttachment) {
                                                                             this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                         }
                                                                         m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                         m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                         if (m_RetString == "con" || m_RetString == "") {
                                                                             m_RetString = "Empty";
                                                                         }
                                                                         String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".mht");
                                                                         this.funToExportInMHT(message, "MSG", PathDirectory);
                                                                     }
                                                                     if (MainFormCustom.m_Choosed == "EML") {
                                                                         if (m_BoolSaveAttachment) {
                                                                             this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                         }
                                                                         m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                         m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                         if (m_RetString == "con" || m_RetString == "") {
                                                                             m_RetString = "Empty";
                                                                         }
                                                                         String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".eml");
                                                                         this.funToExportInEML(message, "MSG", PathDirectory);
                                                                     }
                                                                     if (MainFormCustom.m_Choosed == "MSG") {
                                                                         if (m_BoolSaveAttachment) {
                                                                             this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                         }
                                                                         m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                         m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                         if (m_RetString == "con" || m_RetString == "") {
                                                                             m_RetString = "Empty";
                                                                         }
                                                                         String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".msg");
                                                                         this.funToExportInMSG(message, "MSG", PathDirectory);
                                                                     }
                                                                 }
                                                             }
                                                             catch (Exception ee) {
                                                                 String[] m_ExceptionLog;
	m_ExceptionLog = new String[] { DateTime.Now.ToString(), "___", ee.Message, "\n", ee.StackTrace, "\n" + "______________________________________" + "\n\n\n" };
                                                                 // A failing file is logged in full, and i still
                                                                 // advances after the catch.
                                                                 WriteLog(String.Concat(m_ExceptionLog));
                                                                 if (m_BoolLogReport) {
                                                                     WriteLogOuter(DateTime.Now + "___" + ee.Message + "\n" + "______________________________________" + "\n");
                                                                 }
                                                             }
                                                             // Advancing i outside the try keeps the count moving
                                                             // even when a file fails, so the label and the bar
                                                             // stay in step with the position in the file list.
                                                             i++;
                                                         }
                                                         // After the folder, a licensed run adds the bytes it
                                                         // read to CForLaunchUp.m_UsedSize and stores the new
                                                         // total as text, encrypted with the same IV and key,
                                                         // under the value v12 in both keys. With 1,000,000
                                                         // bytes already used and 250,000 read now, 1250000
                                                         // is encrypted and written. A folder whose files
                                                         // total 0 bytes writes nothing.
                                                         if (CForLaunchUp.m_bFreeVersion == false && CForLaunchUp.m_bExpiredVersion == false) {
                                                             // A folder whose files add up to 0 bytes, or a run
                                                             // that read no files, skips the registry step.
                                                             if (m_FileSizeTotal > 0) {
                                                                 RegistryKey registry1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                                                 if (registry1 == null) {
                                                                     registry1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                                                 }
                                                                 RegistryKey registry2 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                                                                 // m_UsedSize is shared across the run, so each
                                                                 // folder adds on top of every earlier one and the
                                                                 // saved value is the running total.
                                                                 CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + m_FileSizeTotal;
                                                                 // ToString gives the total as plain decimal text,
                                                                 // and that text is what gets encrypted.
                                                                 string m_backup = CForLaunchUp.m_UsedSize.ToString();
                                                                 if (m_backup != "") {
                                                                     m_backup = AesOperation.Encrypt(m_backup, funToIV(), funToAESKEY());
                                                                     // v12 holds the size total, alongside v11 for the
                                                                     // list of used sources, in both keys.
                                                                     registry1.SetValue("v12", m_backup);
                                                                     registry2.SetValue("v12", m_backup);
                                                                 }
                                                             }
                                                         }
                                                     }
                                                 }
                                                 catch (Exception ee) {
                                                     // Folder-level failures, such as an unreadable
                                                     // directory, are logged, and a store still
                                                     // referenced in m_PS is disposed. The report log
                                                     // gets the short entry when enabled, and the loop
                                                     // moves on to the next node.
                                                     String[] m_ExceptionLog;
	m_ExceptionLog = new String[] { DateTime.Now.ToString(), "___", ee.Message, "\n", ee.StackTrace, "\n" + "______________________________________" + "\n\n\n" };
                                                     WriteLog(String.Concat(m_ExceptionLog));
                                                     // This branch never opens m_PS, so the test only
                                                     // finds a store still held in the field from earlier
                                                     // work.
                                                     if (m_PS != null) {
                                                         m_PS.Dispose();
                                                     }
                                                     if (m_BoolLogReport) {
                                                         WriteLogOuter(DateTime.Now + "___" + ee.Message + "\n" + "______________________________________" + "\n");
                                                     }
                                                 }
                                             }
                                             else if (root1.Type.Equals("EMLX Folder")) {
                                                 // EMLX folders follow the EML steps with *.emlx
                                                 // files, and an MBOX target uses the EMLX recursive
                                                 // helper.
                                                 try {
                                                     if (MainFormCustom.m_Choosed == "MBOX") {
                                                         // EMLX folders under a parent pass true to their
                                                         // MBOX helper, as EML folders do.
                                                         this.ExportRecursiveEMLXFolderToMBOX(treeNode, root1.Path, true);
                                                     }
                                                     else {
                                                         String[] m_ArrayPath;
                                                         String p_Path = MainFormCustom.m_MainPath + "\\" + treeNode.FullPath.Replace(":", "");
                                                         m_ArrayPath = p_Path.Split('\\');
                                                         p_Path = "";
                                                         foreach (String m_SingleArray in m_ArrayPath) {
                                                             if (p_Path.Equals("")) {
                                                                 p_Path = m_SingleArray.Trim();
                                                             }
                                                             else {
                                                                 p_Path = p_Path + "\\" + m_SingleArray.Trim();
                                                             }
                                                         }
                                                         String m_CurrentPath = "";
                                                         // Only *.emlx files directly in the folder's
                                                         // directory are listed.
                                                         String[] m_PassFiles = Directory.GetFiles(root1.Path, "*.emlx");
                                                         Int32 m_Total = m_PassFiles.Length;
                                                         m_CurrentPath = strToCreateDirectory(p_Path, m_Total);
                                                         Int32 i = 1;
                                                         Int64 m_FileSizeTotal = 0;
                                                         progressBar1.Invoke(new Action(() => { progressBar1.Maximum = m_Total; }));
                                                         // The listing is taken again for the loop, in the
                                                         // order GetFiles returns it.
                                                         foreach (String m_Files in Directory.GetFiles(root1.Path, "*.emlx")) {
                                                             try {
                                                                 
                                                                 if (m_bool == true) {
                                                                     break;
                                                                 }
                                                                 if (CForLaunchUp.m_bFreeVersion == true || CForLaunchUp.m_bExpiredVersion == true) {
                                                                     if (i > 25) {
                                                                         break;
                                                                     }
                                                                 }
                                                                 else {
                                                                     // The byte count is added before loading, as for EML
                                                                     // files.
                                                                     FileInfo info = new FileInfo(m_Files);
                                                                     m_FileSizeTotal = m_FileSizeTotal + info.Length;
                                                                 }
                                                                 progressBar1.Invoke(new Action(() => { progressBar1.Value = i; }));
                                                                 label1.Invoke(new Action(() => { label1.Text = "Exporting item No.- " + i + " of " + m_Total; }));
                                                                 String m_RetString = "";
                                                                 // EMLX files are loaded with
                                                                 // PreserveEmbeddedMessageFormat set, so attached
                                                                 // messages keep their own format inside the
                                                                 // resulting MapiMessage.
                                                                 Aspose.Email.EmlxLoadOptions saveOptions = new Aspose.Email.EmlxLoadOptions();
                                                                 saveOptions.PreserveEmbeddedMessageFormat = true;
                                                                 // Load reads the EMLX file with the options set just
                                                                 // above.
                                                                 Aspose.Email.Mapi.MapiMessage message = Aspose.Email.Mapi.MapiMessage.Load(m_Files, saveOptions);
                                                                 Boolean m_Flag = true;
                                                                 if (m_BoolFilterFrom || m_BoolFilterTo) {
                                                                     if (this.funToFilterDate(message, "mapi") == false) {
                                                                         m_Flag = false;
                                                                     }
                                                                 }
                                                                 else {
                                                                     m_Flag = true;
                                                                 }
                                                                 if (m_Flag == true) {
                                                                     if (MainFormCustom.m_Choosed == "PDF") {
                                                                         if (m_BoolSaveAttachment) {
                                                                             this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                         }
                                                                         m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                         m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                         if (m_RetString == "con" || m_RetString == "") {
                                                                             m_RetString = "Empty";
                                                                         }
                                                                         String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".pdf");
                                                                         // PDF output from EMLX files uses the same settle
                                                                         // step and no long-path prefix, as for EML files.
                                                                         this.funToExportInPDF(message, "MSG", PathDirectory);
                                                                     }
                                                                     if (MainFormCustom.m_Choosed == "DOC") {
                                                                         if (m_BoolSaveAttachment) {
                                                                             this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                         }
                                                                         m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                         m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                         if (m_RetString == "con" || m_RetString == "") {
                                                                             m_RetString = "Empty";
                                                                         }
                                                                         String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".doc");
                                                                         this.funToExportInDOC(message, "MSG", PathDirectory);
                                                                     }
                                                                     if (MainFormCustom.m_Choosed == "DOCX") {
                                                                         if (m_BoolSaveAttachment) {
                                                                             this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                         }
                                                                         m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                         m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                         if (m_RetString == "con" || m_RetString == "") {
                                                                             m_RetString = "Empty";
                                                                         }
                                                                         String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".docx");
                                                                         this.funToExportInDOCX(message, "MSG", PathDirectory);
                                                                         
                                                                     }
                                                                     if (MainFormCustom.m_Choosed == "HTML") {
                                                                         if (m_BoolSaveAttachment) {
                                                                             this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                         }
                                                                         m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                         m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                         if (m_RetString == "con" || m_RetString == "") {
                                                                             m_RetString = "Empty";
                                                                         }
                                                                         String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".html");
                                                                         this.funToExportInHTML(message, "MSG", PathDirectory);
                                                                     }
                                                                     if (MainFormCustom.m_Choosed == "MHT") {
                                                                         if (m_BoolSaveAttachment) {
                                                                             this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                         }
                                                                         m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                         m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                         if (m_RetString == "con" || m_RetString == "") {
                                                                             m_RetString = "Empty";
                                                                         }
                                                                         String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".mht");
                                                                         this.funToExportInMHT(message, "MSG", PathDirectory);
                                                                     }
                                                                     if (MainFormCustom.m_Choosed == "EML") {
                                                                         if (m_BoolSaveAttachment) {
                                                                             this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                         }
                                                                         m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                         m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                         if (m_RetString == "con" || m_RetString == "") {
                                                                             m_RetString = "Empty";
                                                                         }
                                                                         String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".eml");
                                                                         this.funToExportInEML(message, "MSG", PathDirectory);
                                                                     }
                                                                     if (MainFormCustom.m_Choosed == "MSG") {
                                                                         if (m_BoolSaveAttachment) {
                                                                             this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                         }
                                                                         m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                         m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                         if (m_RetString == "con" || m_RetString == "") {
                                                                             m_RetString = "Empty";
                                                                         }
                                                                         String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".msg");
                                                                         this.funToExportInMSG(message, "MSG", PathDirectory);
                                                                     }
                                                                 }
                                                             }
                                                             catch (Exception ee) {
                                                                 String[] m_ExceptionLog;
	m_ExceptionLog = new String[] { DateTime.Now.ToString(), "___", ee.Message, "\n", ee.StackTrace, "\n" + "______________________________________" + "\n\n\n" };
                                                                 WriteLog(String.Concat(m_ExceptionLog));
                                                                 if (m_BoolLogReport) {
                                                                     WriteLogOuter(DateTime.Now + "___" + ee.Message + "\n" + "______________________________________" + "\n");
                                                                 }
                                                             }
                                                             // i advances after the catch, so a failing EMLX file
                                                             // still counts toward the trial limit of 25.
                                                             i++;
                                                         }
                                                         // On licensed runs the size total of the EMLX files
                                                         // read is added to the stored usage under v12, in
                                                         // the same way as for EML folders.
                                                         if (CForLaunchUp.m_bFreeVersion == false && CForLaunchUp.m_bExpiredVersion == false) {
                                                             if (m_FileSizeTotal > 0) {
                                                                 RegistryKey registry1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                                                 if (registry1 == null) {
                                                                     registry1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                                                 }
                                                                 RegistryKey registry2 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                                                                 // The EMLX bytes go into the same shared total as
                                                                 // EML and MSG bytes.
                                                                 CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + m_FileSizeTotal;
                                                                 string m_backup = CForLaunchUp.m_UsedSize.ToString();
                                                                 if (m_backup != "") {
                                                                     m_backup = AesOperation.Encrypt(m_backup, funToIV(), funToAESKEY());
                                                                     registry1.SetValue("v12", m_backup);
                                                                     registry2.SetValue("v12", m_backup);
                                                                 }
                                                             }
                                                         }
                                                     }
                                                 }
                                                 catch (Exception ee) {
                                                     String[] m_ExceptionLog;
	m_ExceptionLog = new String[] { DateTime.Now.ToString(), "___", ee.Message, "\n", ee.StackTrace, "\n" + "______________________________________" + "\n\n\n" };
                                                     WriteLog(String.Concat(m_ExceptionLog));
                                                     if (m_PS != null) {
                                                         m_PS.Dispose();
                                                     }
                                                     if (m_BoolLogReport) {
                                                         WriteLogOuter(DateTime.Now + "___" + ee.Message + "\n" + "______________________________________" + "\n");
                                                     }
                                                 }
                                             }
                                             else if (root1.Type.Equals("MSG Folder")) {
                                                 // MSG folders go through the same steps with *.msg
                                                 // files. The one difference is how attachments are
                                                 // saved.
                                                 try {
                                                     if (MainFormCustom.m_Choosed == "MBOX") {
                                                         // MSG folders under a parent also pass true to their
                                                         // MBOX helper.
                                                         this.ExportRecursiveMSGFolderToMBOX(treeNode, root1.Path, true);
                                                     }
                                                     else {
                                                         String[] m_ArrayPath;
                                                         String p_Path = MainFormCustom.m_MainPath + "\\" + treeNode.FullPath.Replace(":", "");
                                                         m_ArrayPath = p_Path.Split('\\');
                                                         p_Path = "";
                                                         foreach (String m_SingleArray in m_ArrayPath) {
                                                             if (p_Path.Equals("")) {
                                                                 p_Path = m_SingleArray.Trim();
                                                             }
                                                             else {
                                                                 p_Path = p_Path + "\\" + m_SingleArray.Trim();
                                                             }
                                                         }
                                                         String m_CurrentPath = "";
                                                         // Only *.msg files directly in the folder's
                                                         // directory are listed.
                                                         String[] m_PassFiles = Directory.GetFiles(root1.Path, "*.msg");
                                                         Int32 m_Total = m_PassFiles.Length;
                                                         m_CurrentPath = strToCreateDirectory(p_Path, m_Total);
                                                         Int32 i = 1;
                                                         Int64 m_FileSizeTotal = 0;
                                                         progressBar1.Invoke(new Action(() => { progressBar1.Maximum = m_Total; }));
                                                         foreach (String m_Files in Directory.GetFiles(root1.Path, "*.msg")) {
                                                             try {
                                                                 
                                                                 if (m_bool == true) {
                                                                     break;
                                                                 }
                                                                 if (CForLaunchUp.m_bFreeVersion == true || CForLaunchUp.m_bExpiredVersion == true) {
                                                                     if (i > 25) {
                                                                         break;
                                                                     }
                                                                 }
                                                                 else {
                                                                     FileInfo info = new FileInfo(m_Files);
                                                                     m_FileSizeTotal = m_FileSizeTotal + info.Length;
                                                                 }
                                                                 progressBar1.Invoke(new Action(() => { progressBar1.Value = i; }));
                                                                 label1.Invoke(new Action(() => { label1.Text = "Exporting item No.- " + i + " of " + m_Total; }));
                                                                 String m_RetString = "";
                                                                 // Each .msg file is loaded with default
                                                                 // MsgLoadOptions.
                                                                 Aspose.Email.MsgLoadOptions saveOptions = new Aspose.Email.MsgLoadOptions();
                                                                 Aspose.Email.Mapi.MapiMessage message = Aspose.Email.Mapi.MapiMessage.Load(m_Files, saveOptions);
                                                                 Boolean m_Flag = true;
                                                                 if (m_BoolFilterFrom || m_BoolFilterTo) {
                                                                     if (this.funToFilterDate(message, "mapi") == false) {
                                                                         m_Flag = false;
                                                                     }
                                                                 }
                                                                 else {
                                                                     m_Flag = true;
                                                                 }
                                                                 if (m_Flag == true) {
                                                                     if (MainFormCustom.m_Choosed == "PDF") {
                                                                         if (m_BoolSaveAttachment) {
                                                                             // For MSG files the attachments are saved from a
                                                                             // MailMessage, converted with
                                                                             // KeepOriginalEmailAddresses,
                                                                             // PreserveEmbeddedMessageFormat and
                                                                             // PreserveRtfContent set. FunToSaveAttachment is
                                                                             // then called with 0, instead of the 1 that every
                                                                             // loop passes along with a MapiMessage.
                                                                             Aspose.Email.Mapi.MailConversionOptions convertOption = new Aspose.Email.Mapi.MailConversionOptions();
                                                                             convertOption.KeepOriginalEmailAddresses = true;
                                                                             convertOption.PreserveEmbeddedMessageFormat = true;
                                                                             convertOption.PreserveRtfContent = true;
                                                                             // ToMailMessage builds a MailMessage from the loaded
                                                                             // MapiMessage. Attachments are saved from that copy,
                                                                             // while naming and export still use the MapiMessage.
                                                                             this.FunToSaveAttachment(message.ToMailMessage(convertOption), m_CurrentPath, 0);
                                                                         }
                                                                         m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                         m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                         if (m_RetString == "con" || m_RetString == "") {
                                                                             m_RetString = "Empty";
                                                                         }
                                                                         String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".pdf");
                                                                         this.funToExportInPDF(message, "MSG", PathDirectory);
                                                                     }
                                                                     if (MainFormCustom.m_Choosed == "DOC") {
                                                                         if (m_BoolSaveAttachment) {
                                                                             // For a DOC target the same conversion runs before
                                                                             // the attachments are saved, with a fresh options
                                                                             // object for each message.
                                                                             Aspose.Email.Mapi.MailConversionOptions convertOption = new Aspose.Email.Mapi.MailConversionOptions();
                                                                             convertOption.KeepOriginalEmailAddresses = true;
                                                                             convertOption.PreserveEmbeddedMessageFormat = true;
                                                                             convertOption.PreserveRtfContent = true;
                                                                             // Every format block in this loop pairs mode 0 with
                                                                             // the MailMessage copy.
                                                                             this.FunToSaveAttachment(message.ToMailMessage(convertOption), m_CurrentPath, 0);
                                                                         }
                                                                         m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                         m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                         if (m_RetString == "con" || m_RetString == "") {
                                                                             m_RetString = "Empty";
                                                                         }
                                                                         String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".doc");
                                                                         this.funToExportInDOC(message, "MSG", PathDirectory);
                                                                     }
                                                                     if (MainFormCustom.m_Choosed == "DOCX") {
                                                                         if (m_BoolSaveAttachment) {
                                                                             
                                                                             // The DOCX target repeats the MailMessage
                                                                             // conversion, so attachment files match those
                                                                             // written for the other formats.
                                                                             Aspose.Email.Mapi.MailConversionOptions convertOption = new Aspose.Email.Mapi.MailConversionOptions();
                                                                             convertOption.KeepOriginalEmailAddresses = true;
                                                                             convertOption.PreserveEmbeddedMessageFormat = true;
                                                                             convertOption.PreserveRtfContent = true;
                                                                             this.FunToSaveAttachment(message.ToMailMessage(convertOption), m_CurrentPath, 0);
                                                                         }
                                                                         m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                         m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                         if (m_RetString == "con" || m_RetString == "") {
                                                                             m_RetString = "Empty";
                                                                         }
                                                                         String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".docx");
                                                                         this.funToExportInDOCX(message, "MSG", PathDirectory);
                                                                         
                                                                     }
                                                                     if (MainFormCustom.m_Choosed == "HTML") {
                                                                         if (m_BoolSaveAttachment) {
                                                                             Aspose.Email.Mapi.MailConversionOptions convertOption = new Aspose.Email.Mapi.MailConversionOptions();
                                                                             convertOption.KeepOriginalEmailAddresses = true;
                                                                             convertOption.PreserveEmbeddedMessageFormat = true;
                                                                             convertOption.PreserveRtfContent = true;
                                                                             this.FunToSaveAttachment(message.ToMailMessage(convertOption), m_CurrentPath, 0);
                                                                         }
                                                                         m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                         m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                         if (m_RetString == "con" || m_RetString == "") {
                                                                             m_RetString = "Empty";
                                                                         }
                                                                         String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".html");
                                                                         this.funToExportInHTML(message, "MSG", PathDirectory);
                                                                     }
                                                                     if (MainFormCustom.m_Choosed == "MHT") {
                                                                         if (m_BoolSaveAttachment) {
                                                                             Aspose.Email.Mapi.MailConversionOptions convertOption = new Aspose.Email.Mapi.MailConversionOptions();
                                                                             convertOption.KeepOriginalEmailAddresses = true;
                                                                             convertOption.PreserveEmbeddedMessageFormat = true;
                                                                             convertOption.PreserveRtfContent = true;
                                                                             this.FunToSaveAttachment(message.ToMailMessage(convertOption), m_CurrentPath, 0);
                                                                         }
                                                                         m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                         m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                         if (m_RetString == "con" || m_RetString == "") {
                                                                             m_RetString = "Empty";
                                                                         }
                                                                         String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".mht");
                                                                         this.funToExportInMHT(message, "MSG", PathDirectory);
                                                                     }
                                                                     if (MainFormCustom.m_Choosed == "EML") {
                                                                         if (m_BoolSaveAttachment) {
                                                                             Aspose.Email.Mapi.MailConversionOptions convertOption = new Aspose.Email.Mapi.MailConversionOptions();
                                                                             convertOption.KeepOriginalEmailAddresses = true;
                                                                             convertOption.PreserveEmbeddedMessageFormat = true;
                                                                             convertOption.PreserveRtfContent = true;
                                                                             this.FunToSaveAttachment(message.ToMailMessage(convertOption), m_CurrentPath, 0);
                                                                         }
                                                                         m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                         m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                         if (m_RetString == "con" || m_RetString == "") {
                                                                             m_RetString = "Empty";
                                                                         }
                                                                         String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".eml");
                                                                         this.funToExportInEML(message, "MSG", PathDirectory);
                                                                     }
                                                                     if (MainFormCustom.m_Choosed == "MSG") {
                                                                         if (m_BoolSaveAttachment) {
                                                                             Aspose.Email.Mapi.MailConversionOptions convertOption = new Aspose.Email.Mapi.MailConversionOptions();
                                                                             convertOption.KeepOriginalEmailAddresses = true;
                                                                             convertOption.PreserveEmbeddedMessageFormat = true;
                                                                             convertOption.PreserveRtfContent = true;
                                                                             this.FunToSaveAttachment(message.ToMailMessage(convertOption), m_CurrentPath, 0);
                                                                         }
                                                                         m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                         m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                         if (m_RetString == "con" || m_RetString == "") {
                                                                             m_RetString = "Empty";
                                                                         }
                                                                         String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".msg");
                                                                         this.funToExportInMSG(message, "MSG", PathDirectory);
                                                                     }
                                                                 }
                                                             }
                                                             catch (Exception ee) {
                                                                 String[] m_ExceptionLog;
	m_ExceptionLog = new String[] { DateTime.Now.ToString(), "___", ee.Message, "\n", ee.StackTrace, "\n" + "______________________________________" + "\n\n\n" };
                                                                 WriteLog(String.Concat(m_ExceptionLog));
                                                                 if (m_BoolLogReport) {
                                                                     WriteLogOuter(DateTime.Now + "___" + ee.Message + "\n" + "______________________________________" + "\n");
                                                                 }
                                                             }
                                                             // i advances after the catch, as in the EML and EMLX
                                                             // loops.
                                                             i++;
                                                         }
                                                         // On licensed runs the sizes of the .msg files read
                                                         // are added to the stored total under v12.
                                                         if (CForLaunchUp.m_bFreeVersion == false && CForLaunchUp.m_bExpiredVersion == false) {
                                                             if (m_FileSizeTotal > 0) {
                                                                 RegistryKey registry1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                                                 if (registry1 == null) {
                                                                     registry1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                                                 }
                                                                 RegistryKey registry2 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                                                                 // The .msg bytes join the same shared total.
                                                                 CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + m_FileSizeTotal;
                                                                 string m_backup = CForLaunchUp.m_UsedSize.ToString();
                                                                 if (m_backup != "") {
                                                                     m_backup = AesOperation.Encrypt(m_backup, funToIV(), funToAESKEY());
                                                                     registry1.SetValue("v12", m_backup);
                                                                     registry2.SetValue("v12", m_backup);
                                                                 }
                                                             }
                                                         }
                                                     }
                                                 }
                                                 catch (Exception ee) {
                                                     // MSG folder failures are logged with their stack
                                                     // trace, and the short entry is written when
                                                     // m_BoolLogReport is set; the loop carries on with
                                                     // the next node.
                                                     String[] m_ExceptionLog;
	m_ExceptionLog = new String[] { DateTime.Now.ToString(), "___", ee.Message, "\n", ee.StackTrace, "\n" + "______________________________________" + "\n\n\n" };
                                                     WriteLog(String.Concat(m_ExceptionLog));
                                                     if (m_BoolLogReport) {
                                                         WriteLogOuter(DateTime.Now + "___" + ee.Message + "\n" + "______________________________________" + "\n");
                                                     }
                                                 }
                                             }
                                             else if (root1.Type.Equals("MBOX Folder") || root1.Type.Equals("MBOX Root Folder")) {
                                                 // MBOX folders under a parent use the same helpers
                                                 // as in state 1.
                                                 if (MainFormCustom.m_Choosed == "MBOX") {
                                                     // MBOX folders under a parent call the same pair of
                                                     // helpers as in state 1.
                                                     this.ExportMboxFolderToMBOX(treeNode);
                                                 }
                                                 else {
                                                     this.ExportMBOXFolderFile(treeNode, root1.Path);
                                                 }
                                             }
                                             else if (root1.Type.Equals("EML File")) {
                                                 // Loose EML, EMLX and MSG file nodes under a parent
                                                 // go to the same search helpers as in state 1.
                                                 this.ExportSearchEMLFolder(treeNode);
                                             }
                                             else if (root1.Type.Equals("EMLX File")) {
                                                 // EMLX file nodes under a parent go to their search
                                                 // helper.
                                                 this.ExportSearchEMLXFolder(treeNode);
                                             }
                                             else if (root1.Type.Equals("MSG File")) {
                                                 // MSG file nodes under a parent go to their search
                                                 // helper.
                                                 this.ExportMSGFolderSearch(treeNode);
                                             }
                                 }
                                 else {
                                         // Root nodes not in state 1, which have no parent, are
                                         // handled here only when they are EML, EMLX or MSG
                                         // folders or MBOX folders. For any other root type
                                         // nothing is written for the root itself, and its checked
                                         // descendants are exported as their own entries.
                                         if (root1.Type.Equals("EML Folder")) {
                                             try {
                                                 // An EML folder root exports the .eml files in its
                                                 // own directory in the same way as an EML folder
                                                 // deeper in the tree.
                                                 if (MainFormCustom.m_Choosed == "MBOX") {
                                                     // An EML folder root with an MBOX target calls the
                                                     // recursive helper with true, like every EML folder
                                                     // call in this method.
                                                     this.ExportRecursiveEMLFolderToMBOX(treeNode, root1.Path, true);
                                                 }
                                                 else {
                                                     String[] m_ArrayPath;
                                                     // For a root node FullPath is just its text, so the
                                                     // output folder sits directly under m_MainPath. For
                                                     // example, D:\Out and " Mail " give D:\Out\Mail.
                                                     String p_Path = MainFormCustom.m_MainPath + "\\" + treeNode.FullPath.Replace(":", "");
                                                     m_ArrayPath = p_Path.Split('\\');
                                                     p_Path = "";
                                                     foreach (String m_SingleArray in m_ArrayPath) {
                                                         if (p_Path.Equals("")) {
                                                             p_Path = m_SingleArray.Trim();
                                                         }
                                                         else {
                                                             p_Path = p_Path + "\\" + m_SingleArray.Trim();
                                                         }
                                                     }
                                                     String m_CurrentPath = "";
                                                     // Only files directly in the root's directory are
                                                     // listed, and their count drives both the bar and
                                                     // strToCreateDirectory.
                                                     String[] m_PassFiles = Directory.GetFiles(root1.Path, "*.eml");
                                                     Int32 m_Total = m_PassFiles.Length;
                                                     m_CurrentPath = strToCreateDirectory(p_Path, m_Total);
                                                     // i counts files from 1, so the trial stop comes at
                                                     // the 26th file of the root directory.
                                                     Int32 i = 1;
                                                     Int64 m_FileSizeTotal = 0;
                                                     // Maximum is the full file count of the root
                                                     // directory.
                                                     progressBar1.Invoke(new Action(() => { progressBar1.Maximum = m_Total; }));
                                                     foreach (String m_Files in Directory.GetFiles(root1.Path, "*.eml")) {
                                                         try {
                                                             
                                                             if (m_bool == true) {
                                                                 break;
                                                             }
                                                             // Trial runs stop after 25 files of the root
                                                             // directory. Licensed runs instead add up the file
                                                             // sizes for the usage record.
                                                             if (CForLaunchUp.m_bFreeVersion == true || CForLaunchUp.m_bExpiredVersion == true) {
                                                                 if (i > 25) {
                                                                     break;
                                                                 }
                                                             }
                                                             else {
                                                                 FileInfo info = new FileInfo(m_Files);
                                                                 m_FileSizeTotal = m_FileSizeTotal + info.Length;
                                                             }
                                                             progressBar1.Invoke(new Action(() => { progressBar1.Value = i; }));
                                                             label1.Invoke(new Action(() => { label1.Text = "Exporting item No.- " + i + " of " + m_Total; }));
                                                             String m_RetString = "";
                                                             // Each file in the root directory is loaded as EML
                                                             // into a MapiMessage before date filtering.
                                                             Aspose.Email.EmlLoadOptions saveOptions = new Aspose.Email.EmlLoadOptions();
                                                             // Default EmlLoadOptions are used, as in the
                                                             // subfolder loop.
                                                             Aspose.Email.Mapi.MapiMessage message = Aspose.Email.Mapi.MapiMessage.Load(m_Files, saveOptions);
                                                             Boolean m_Flag = true;
                                                             if (m_BoolFilterFrom || m_BoolFilterTo) {
                                                                 if (this.funToFilterDate(message, "mapi") == false) {
                                                                     m_Flag = false;
                                                                 }
                                                             }
                                                             else {
                                                                 m_Flag = true;
                                                             }
                                                             if (m_Flag == true) {
                                                                 if (MainFormCustom.m_Choosed == "PDF") {
                                                                     if (m_BoolSaveAttachment) {
                                                                         this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                     }
                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                         m_RetString = "Empty";
                                                                     }
                                                                     // Like the subfolder loops, the root loop passes the
                                                                     // settled path to the exporter without a \\?\
                                                                     // prefix.
                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".pdf");
                                                                     this.funToExportInPDF(message, "MSG", PathDirectory);
                                                                 }
                                                                 if (MainFormCustom.m_Choosed == "DOC") {
                                                                     if (m_BoolSaveAttachment) {
                                                                         this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                     }
                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                         m_RetString = "Empty";
                                                                     }
                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".doc");
                                                                     this.funToExportInDOC(message, "MSG", PathDirectory);
                                                                 }
                                                                 if (MainFormCustom.m_Choosed == "DOCX") {
                                                                     if (m_BoolSaveAttachment) {
                                                                         this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                     }
                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                         m_RetString = "Empty";
                                                                     }
                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".docx");
                                                                     this.funToExportInDOCX(message, "MSG", PathDirectory);
                                                                     
                                                                 }
                                                                 if (MainFormCustom.m_Choosed == "HTML") {
                                                                     if (m_BoolSaveAttachment) {
                                                                         this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                     }
                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                         m_RetString = "Empty";
                                                                     }
                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".html");
                                                                     this.funToExportInHTML(message, "MSG", PathDirectory);
                                                                 }
                                                                 if (MainFormCustom.m_Choosed == "MHT") {
                                                                     if (m_BoolSaveAttachment) {
                                                                         this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                     }
                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                         m_RetString = "Empty";
                                                                     }
                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".mht");
                                                                     this.funToExportInMHT(message, "MSG", PathDirectory);
                                                                 }
                                                                 if (MainFormCustom.m_Choosed == "EML") {
                                                                     if (m_BoolSaveAttachment) {
                                                                         this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                     }
                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                         m_RetString = "Empty";
                                                                     }
                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".eml");
                                                                     this.funToExportInEML(message, "MSG", PathDirectory);
                                                                 }
                                                                 if (MainFormCustom.m_Choosed == "MSG") {
                                                                     if (m_BoolSaveAttachment) {
                                                                         this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                     }
                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                         m_RetString = "Empty";
                                                                     }
                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".msg");
                                                                     this.funToExportInMSG(message, "MSG", PathDirectory);
                                                                 }
                                                             }
                                                         }
                                                         catch (Exception ee) {
                                                             String[] m_ExceptionLog;
	m_ExceptionLog = new String[] { DateTime.Now.ToString(), "___", ee.Message, "\n", ee.StackTrace, "\n" + "______________________________________" + "\n\n\n" };
                                                             WriteLog(String.Concat(m_ExceptionLog));
                                                             if (m_BoolLogReport) {
                                                                 WriteLogOuter(DateTime.Now + "___" + ee.Message + "\n" + "______________________________________" + "\n");
                                                             }
                                                         }
                                                         // i advances after the catch, so each file tried
                                                         // counts toward the bar and the trial limit.
                                                         i++;
                                                     }
                                                     // Bytes read from the root directory are added to
                                                     // the usage total under v12 in both keys.
                                                     if (CForLaunchUp.m_bFreeVersion == false && CForLaunchUp.m_bExpiredVersion == false) {
                                                         // Only a positive byte total reaches the registry.
                                                         if (m_FileSizeTotal > 0) {
                                                             RegistryKey registry1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                                             if (registry1 == null) {
                                                                 registry1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                                             }
                                                             RegistryKey registry2 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                                                             // The root directory's bytes are added on top of
                                                             // everything counted earlier in this run.
                                                             CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + m_FileSizeTotal;
                                                             string m_backup = CForLaunchUp.m_UsedSize.ToString();
                                                             if (m_backup != "") {
                                                                 m_backup = AesOperation.Encrypt(m_backup, funToIV(), funToAESKEY());
                                                                 registry1.SetValue("v12", m_backup);
                                                                 registry2.SetValue("v12", m_backup);
                                                             }
                                                         }
                                                     }
                                                 }
                                             }
                                             catch (Exception ee) {
                                                 // Logged like any other folder failure, and the loop
                                                 // continues with the next listed node.
                                                 String[] m_ExceptionLog;
	m_ExceptionLog = new String[] { DateTime.Now.ToString(), "___", ee.Message, "\n", ee.StackTrace, "\n" + "______________________________________" + "\n\n\n" };
                                                 WriteLog(String.Concat(m_ExceptionLog));
                                                 // This branch never opens m_PS, so the test only
                                                 // finds a store still referenced from earlier work.
                                                 if (m_PS != null) {
                                                     m_PS.Dispose();
                                                 }
                                                 if (m_BoolLogReport) {
                                                     WriteLogOuter(DateTime.Now + "___" + ee.Message + "\n" + "______________________________________" + "\n");
                                                 }
                                             }
                                         }
                                         else if (root1.Type.Equals("EMLX Folder")) {
                                             // An EMLX folder root is exported from its own
                                             // directory in the same way as an EMLX subfolder.
                                             try {
                                                 if (MainFormCustom.m_Choosed == "MBOX") {
                                                     // An EMLX folder root with an MBOX target calls its
                                                     // helper with true.
                                                     this.ExportRecursiveEMLXFolderToMBOX(treeNode, root1.Path, true);
                                                 }
                                                 else {
                                                     String[] m_ArrayPath;
                                                     String p_Path = MainFormCustom.m_MainPath + "\\" + treeNode.FullPath.Replace(":", "");
                                                     m_ArrayPath = p_Path.Split('\\');
                                                     p_Path = "";
                                                     foreach (String m_SingleArray in m_ArrayPath) {
                                                         if (p_Path.Equals("")) {
                                                             p_Path = m_SingleArray.Trim();
                                                         }
                                                         else {
                                                             p_Path = p_Path + "\\" + m_SingleArray.Trim();
                                                         }
                                                     }
                                                     String m_CurrentPath = "";
                                                     // Only *.emlx files directly in the root's directory
                                                     // are listed.
                                                     String[] m_PassFiles = Directory.GetFiles(root1.Path, "*.emlx");
                                                     Int32 m_Total = m_PassFiles.Length;
                                                     m_CurrentPath = strToCreateDirectory(p_Path, m_Total);
                                                     Int32 i = 1;
                                                     Int64 m_FileSizeTotal = 0;
                                                     progressBar1.Invoke(new Action(() => { progressBar1.Maximum = m_Total; }));
                                                     // The listing is taken again for the loop.
                                                     foreach (String m_Files in Directory.GetFiles(root1.Path, "*.emlx")) {
                                                         try {
                                                             
                                                             if (m_bool == true) {
                                                                 break;
                                                             }
                                                             if (CForLaunchUp.m_bFreeVersion == true || CForLaunchUp.m_bExpiredVersion == true) {
                                                                 if (i > 25) {
                                                                     break;
                                                                 }
                                                             }
                                                             else {
                                                                 FileInfo info = new FileInfo(m_Files);
                                                                 m_FileSizeTotal = m_FileSizeTotal + info.Length;
                                                             }
                                                             progressBar1.Invoke(new Action(() => { progressBar1.Value = i; }));
                                                             label1.Invoke(new Action(() => { label1.Text = "Exporting item No.- " + i + " of " + m_Total; }));
                                                             String m_RetString = "";
                                                             Aspose.Email.EmlxLoadOptions saveOptions = new Aspose.Email.EmlxLoadOptions();
                                                             // Embedded messages keep their own format when EMLX
                                                             // files from a root directory are loaded, as they do
                                                             // for subfolders.
                                                             saveOptions.PreserveEmbeddedMessageFormat = true;
                                                             // Load reads each EMLX file with embedded messages
                                                             // kept in their own format.
                                                             Aspose.Email.Mapi.MapiMessage message = Aspose.Email.Mapi.MapiMessage.Load(m_Files, saveOptions);
                                                             Boolean m_Flag = true;
                                                             if (m_BoolFilterFrom || m_BoolFilterTo) {
                                                                 if (this.funToFilterDate(message, "mapi") == false) {
                                                                     m_Flag = false;
                                                                 }
                                                             }
                                                             else {
                                                                 m_Flag = true;
                                                             }
                                                             if (m_Flag == true) {
                                                                 if (MainFormCustom.m_Choosed == "PDF") {
                                                                     if (m_BoolSaveAttachment) {
                                                                         this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                     }
                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                         m_RetString = "Empty";
                                                                     }
                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".pdf");
                                                                     this.funToExportInPDF(message, "MSG", PathDirectory);
                                                                 }
                                                                 if (MainFormCustom.m_Choosed == "DOC") {
                                                                     if (m_BoolSaveAttachment) {
                                                                         this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                     }
                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                         m_RetString = "Empty";
                                                                     }
                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".doc");
                                                                     this.funToExportInDOC(message, "MSG", PathDirectory);
                                                                 }
                                                                 if (MainFormCustom.m_Choosed == "DOCX") {
                                                                     if (m_BoolSaveAttachment) {
                                                                         this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                     }
                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                         m_RetString = "Empty";
                                                                     }
                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".docx");
                                                                     this.funToExportInDOCX(message, "MSG", PathDirectory);
                                                                     
                                                                 }
                                                                 if (MainFormCustom.m_Choosed == "HTML") {
                                                                     if (m_BoolSaveAttachment) {
                                                                         this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                     }
                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                         m_RetString = "Empty";
                                                                     }
                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".html");
                                                                     this.funToExportInHTML(message, "MSG", PathDirectory);
                                                                 }
                                                                 if (MainFormCustom.m_Choosed == "MHT") {
                                                                     if (m_BoolSaveAttachment) {
                                                                         this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                     }
                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                         m_RetString = "Empty";
                                                                     }
                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".mht");
                                                                     this.funToExportInMHT(message, "MSG", PathDirectory);
                                                                 }
                                                                 if (MainFormCustom.m_Choosed == "EML") {
                                                                     if (m_BoolSaveAttachment) {
                                                                         this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                     }
                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                         m_RetString = "Empty";
                                                                     }
                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".eml");
                                                                     this.funToExportInEML(message, "MSG", PathDirectory);
                                                                 }
                                                                 if (MainFormCustom.m_Choosed == "MSG") {
                                                                     if (m_BoolSaveAttachment) {
                                                                         this.FunToSaveAttachment(message, m_CurrentPath, 1);
                                                                     }
                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                         m_RetString = "Empty";
                                                                     }
                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".msg");
                                                                     this.funToExportInMSG(message, "MSG", PathDirectory);
                                                                 }
                                                             }
                                                         }
                                                         catch (Exception ee) {
                                                             String[] m_ExceptionLog;
	m_ExceptionLog = new String[] { DateTime.Now.ToString(), "___", ee.Message, "\n", ee.StackTrace, "\n" + "______________________________________" + "\n\n\n" };
                                                             WriteLog(String.Concat(m_ExceptionLog));
                                                             if (m_BoolLogReport) {
                                                                 WriteLogOuter(DateTime.Now + "___" + ee.Message + "\n" + "______________________________________" + "\n");
                                                             }
                                                         }
                                                         // i moves on after the catch.
                                                         i++;
                                                     }
                                                     if (CForLaunchUp.m_bFreeVersion == false && CForLaunchUp.m_bExpiredVersion == false) {
                                                         if (m_FileSizeTotal > 0) {
                                                             RegistryKey registry1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                                             if (registry1 == null) {
                                                                 registry1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                                             }
                                                             RegistryKey registry2 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                                                             // The EMLX root bytes join the shared total.
                                                             CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + m_FileSizeTotal;
                                                             string m_backup = CForLaunchUp.m_UsedSize.ToString();
                                                             if (m_backup != "") {
                                                                 m_backup = AesOperation.Encrypt(m_backup, funToIV(), funToAESKEY());
                                                                 registry1.SetValue("v12", m_backup);
                                                                 registry2.SetValue("v12", m_backup);
                                                             }
                                                         }
                                                     }
                                                 }
                                             }
                                             catch (Exception ee) {
                                                 String[] m_ExceptionLog;
	m_ExceptionLog = new String[] { DateTime.Now.ToString(), "___", ee.Message, "\n", ee.StackTrace, "\n" + "______________________________________" + "\n\n\n" };
                                                 WriteLog(String.Concat(m_ExceptionLog));
                                                 if (m_PS != null) {
                                                     m_PS.Dispose();
                                                 }
                                                 if (m_BoolLogReport) {
                                                     WriteLogOuter(DateTime.Now + "___" + ee.Message + "\n" + "______________________________________" + "\n");
                                                 }
                                             }
                                         }
                                         else if (root1.Type.Equals("MSG Folder")) {
                                             // An MSG folder root is exported in the same way as
                                             // an MSG subfolder, with attachments saved from the
                                             // converted MailMessage.
                                             try {
                                                 if (MainFormCustom.m_Choosed == "MBOX") {
                                                     // An MSG folder root with an MBOX target calls its
                                                     // helper with true.
                                                     this.ExportRecursiveMSGFolderToMBOX(treeNode, root1.Path, true);
                                                 }
                                                 else {
                                                     String[] m_ArrayPath;
                                                     String p_Path = MainFormCustom.m_MainPath + "\\" + treeNode.FullPath.Replace(":", "");
                                                     m_ArrayPath = p_Path.Split('\\');
                                                     p_Path = "";
                                                     foreach (String m_SingleArray in m_ArrayPath) {
                                                         if (p_Path.Equals("")) {
                                                             p_Path = m_SingleArray.Trim();
                                                         }
                                                         else {
                                                             p_Path = p_Path + "\\" + m_SingleArray.Trim();
                                                         }
                                                     }
                                                     String m_CurrentPath = "";
                                                     // Only *.msg files directly in the root's directory
                                                     // are listed.
                                                     String[] m_PassFiles = Directory.GetFiles(root1.Path, "*.msg");
                                                     Int32 m_Total = m_PassFiles.Length;
                                                     m_CurrentPath = strToCreateDirectory(p_Path, m_Total);
                                                     Int32 i = 1;
                                                     Int64 m_FileSizeTotal = 0;
                                                     progressBar1.Invoke(new Action(() => { progressBar1.Maximum = m_Total; }));
                                                     foreach (String m_Files in Directory.GetFiles(root1.Path, "*.msg")) {
                                                         try {
                                                             
                                                             if (m_bool == true) {
                                                                 break;
                                                             }
                                                             if (CForLaunchUp.m_bFreeVersion == true || CForLaunchUp.m_bExpiredVersion == true) {
                                                                 if (i > 25) {
                                                                     break;
                                                                 }
                                                             }
                                                             else {
                                                                 FileInfo info = new FileInfo(m_Files);
                                                                 m_FileSizeTotal = m_FileSizeTotal + info.Length;
                                                             }
                                                             progressBar1.Invoke(new Action(() => { progressBar1.Value = i; }));
                                                             label1.Invoke(new Action(() => { label1.Text = "Exporting item No.- " + i + " of " + m_Total; }));
                                                             String m_RetString = "";
                                                             Aspose.Email.MsgLoadOptions saveOptions = new Aspose.Email.MsgLoadOptions();
                                                             // Each .msg file is loaded with default
                                                             // MsgLoadOptions.
                                                             Aspose.Email.Mapi.MapiMessage message = Aspose.Email.Mapi.MapiMessage.Load(m_Files, saveOptions);
                                                             Boolean m_Flag = true;
                                                             if (m_BoolFilterFrom || m_BoolFilterTo) {
                                                                 if (this.funToFilterDate(message, "mapi") == false) {
                                                                     m_Flag = false;
                                                                 }
                                                             }
                                                             else {
                                                                 m_Flag = true;
                                                             }
                                                             if (m_Flag == true) {
                                                                 if (MainFormCustom.m_Choosed == "PDF") {
                                                                     if (m_BoolSaveAttachment) {
                                                                         // The conversion options are set for each message
                                                                         // before its attachments are saved in mode 0.
                                                                         Aspose.Email.Mapi.MailConversionOptions convertOption = new Aspose.Email.Mapi.MailConversionOptions();
                                                                         convertOption.KeepOriginalEmailAddresses = true;
                                                                         convertOption.PreserveEmbeddedMessageFormat = true;
                                                                         convertOption.PreserveRtfContent = true;
                                                                         this.FunToSaveAttachment(message.ToMailMessage(convertOption), m_CurrentPath, 0);
                                                                     }
                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                         m_RetString = "Empty";
                                                                     }
                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".pdf");
                                                                     this.funToExportInPDF(message, "MSG", PathDirectory);
                                                                 }
                                                                 if (MainFormCustom.m_Choosed == "DOC") {
                                                                     if (m_BoolSaveAttachment) {
                                                                         Aspose.Email.Mapi.MailConversionOptions convertOption = new Aspose.Email.Mapi.MailConversionOptions();
                                                                         convertOption.KeepOriginalEmailAddresses = true;
                                                                         convertOption.PreserveEmbeddedMessageFormat = true;
                                                                         convertOption.PreserveRtfContent = true;
                                                                         // The DOC block converts the message and saves its
                                                                         // attachments in the same way before naming.
                                                                         this.FunToSaveAttachment(message.ToMailMessage(convertOption), m_CurrentPath, 0);
                                                                     }
                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                         m_RetString = "Empty";
                                                                     }
                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".doc");
                                                                     this.funToExportInDOC(message, "MSG", PathDirectory);
                                                                 }
                                                                 if (MainFormCustom.m_Choosed == "DOCX") {
                                                                     if (m_BoolSaveAttachment) {
                                                                         
                                                                         Aspose.Email.Mapi.MailConversionOptions convertOption = new Aspose.Email.Mapi.MailConversionOptions();
                                                                         convertOption.KeepOriginalEmailAddresses = true;
                                                                         convertOption.PreserveEmbeddedMessageFormat = true;
                                                                         convertOption.PreserveRtfContent = true;
                                                                         this.FunToSaveAttachment(message.ToMailMessage(convertOption), m_CurrentPath, 0);
                                                                     }
                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                         m_RetString = "Empty";
                                                                     }
                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".docx");
                                                                     this.funToExportInDOCX(message, "MSG", PathDirectory);
                                                                     
                                                                 }
                                                                 if (MainFormCustom.m_Choosed == "HTML") {
                                                                     if (m_BoolSaveAttachment) {
                                                                         Aspose.Email.Mapi.MailConversionOptions convertOption = new Aspose.Email.Mapi.MailConversionOptions();
                                                                         convertOption.KeepOriginalEmailAddresses = true;
                                                                         convertOption.PreserveEmbeddedMessageFormat = true;
                                                                         convertOption.PreserveRtfContent = true;
                                                                         this.FunToSaveAttachment(message.ToMailMessage(convertOption), m_CurrentPath, 0);
                                                                     }
                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                         m_RetString = "Empty";
                                                                     }
                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".html");
                                                                     this.funToExportInHTML(message, "MSG", PathDirectory);
                                                                 }
                                                                 if (MainFormCustom.m_Choosed == "MHT") {
                                                                     if (m_BoolSaveAttachment) {
                                                                         Aspose.Email.Mapi.MailConversionOptions convertOption = new Aspose.Email.Mapi.MailConversionOptions();
                                                                         convertOption.KeepOriginalEmailAddresses = true;
                                                                         convertOption.PreserveEmbeddedMessageFormat = true;
                                                                         convertOption.PreserveRtfContent = true;
                                                                         this.FunToSaveAttachment(message.ToMailMessage(convertOption), m_CurrentPath, 0);
                                                                     }
                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                         m_RetString = "Empty";
                                                                     }
                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".mht");
                                                                     this.funToExportInMHT(message, "MSG", PathDirectory);
                                                                 }
                                                                 if (MainFormCustom.m_Choosed == "EML") {
                                                                     if (m_BoolSaveAttachment) {
                                                                         Aspose.Email.Mapi.MailConversionOptions convertOption = new Aspose.Email.Mapi.MailConversionOptions();
                                                                         convertOption.KeepOriginalEmailAddresses = true;
                                                                         convertOption.PreserveEmbeddedMessageFormat = true;
                                                                         convertOption.PreserveRtfContent = true;
                                                                         this.FunToSaveAttachment(message.ToMailMessage(convertOption), m_CurrentPath, 0);
                                                                     }
                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                         m_RetString = "Empty";
                                                                     }
                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".eml");
                                                                     this.funToExportInEML(message, "MSG", PathDirectory);
                                                                 }
                                                                 if (MainFormCustom.m_Choosed == "MSG") {
                                                                     if (m_BoolSaveAttachment) {
                                                                         Aspose.Email.Mapi.MailConversionOptions convertOption = new Aspose.Email.Mapi.MailConversionOptions();
                                                                         convertOption.KeepOriginalEmailAddresses = true;
                                                                         convertOption.PreserveEmbeddedMessageFormat = true;
                                                                         convertOption.PreserveRtfContent = true;
                                                                         this.FunToSaveAttachment(message.ToMailMessage(convertOption), m_CurrentPath, 0);
                                                                     }
                                                                     m_RetString = this.FunToReturnNameType(message, m_FileNamingIndex, 1);
                                                                     m_RetString = String.Concat(m_RetString.Split(Path.GetInvalidFileNameChars())).Trim();
                                                                     if (m_RetString == "con" || m_RetString == "") {
                                                                         m_RetString = "Empty";
                                                                     }
                                                                     String PathDirectory = this.FunToReturnAcceptedPath(m_CurrentPath + "\\" + m_RetString + ".msg");
                                                                     this.funToExportInMSG(message, "MSG", PathDirectory);
                                                                 }
                                                             }
                                                         }
                                                         catch (Exception ee) {
                                                             String[] m_ExceptionLog;
	m_ExceptionLog = new String[] { DateTime.Now.ToString(), "___", ee.Message, "\n", ee.StackTrace, "\n" + "______________________________________" + "\n\n\n" };
                                                             WriteLog(String.Concat(m_ExceptionLog));
                                                             if (m_BoolLogReport) {
                                                                 WriteLogOuter(DateTime.Now + "___" + ee.Message + "\n" + "______________________________________" + "\n");
                                                             }
                                                         }
                                                         // i moves on after the catch.
                                                         i++;
                                                     }
                                                     if (CForLaunchUp.m_bFreeVersion == false && CForLaunchUp.m_bExpiredVersion == false) {
                                                         if (m_FileSizeTotal > 0) {
                                                             RegistryKey registry1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                                             if (registry1 == null) {
                                                                 registry1 = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\KERNEL0C5A-974A-4F4S-973H-EMLDBA90FDEVK0102", true);
                                                             }
                                                             RegistryKey registry2 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102", true);
                                                             // The MSG root bytes join the shared total.
                                                             CForLaunchUp.m_UsedSize = CForLaunchUp.m_UsedSize + m_FileSizeTotal;
                                                             string m_backup = CForLaunchUp.m_UsedSize.ToString();
                                                             if (m_backup != "") {
                                                                 m_backup = AesOperation.Encrypt(m_backup, funToIV(), funToAESKEY());
                                                                 registry1.SetValue("v12", m_backup);
                                                                 registry2.SetValue("v12", m_backup);
                                                             }
                                                         }
                                                     }
                                                 }
                                             }
                                             catch (Exception ee) {
                                                 String[] m_ExceptionLog;
	m_ExceptionLog = new String[] { DateTime.Now.ToString(), "___", ee.Message, "\n", ee.StackTrace, "\n" + "______________________________________" + "\n\n\n" };
                                                 WriteLog(String.Concat(m_ExceptionLog));
                                                 if (m_BoolLogReport) {
                                                     WriteLogOuter(DateTime.Now + "___" + ee.Message + "\n" + "______________________________________" + "\n");
                                                 }
                                             }
                                         }
                                         else if (root1.Type.Equals("MBOX Folder") || root1.Type.Equals("MBOX Root Folder")) {
                                             // An MBOX folder root in this state uses the same
                                             // folder helpers as the other MBOX nodes.
                                             if (MainFormCustom.m_Choosed == "MBOX") {
                                                 // For an MBOX target, MBOX folder roots not in state
                                                 // 1 call the MBOX folder helper.
                                                 this.ExportMboxFolderToMBOX(treeNode);
                                             }
                                             else {
                                                 // Other targets use ExportMBOXFolderFile with the
                                                 // node and its path.
                                                 this.ExportMBOXFolderFile(treeNode, root1.Path);
                                             }
                                         }
                                 }
                             }
                         }
                     }
                 }
                                     // After all roots, any destination PST and source store still
                                     // referenced are disposed. This covers runs where the loop
                                     // ended early or a branch left a store open.
                                     if (m_PSDes != null) {
                                         // m_PSDes is a field, so this disposes the last store it
                                         // refers to, whichever branch made it.
                                         this.m_PSDes.Dispose();
                                     }
                 if (this.m_PS != null) {
                                         // m_PS likewise holds the last source store assigned to
                                         // the field.
                                         this.m_PS.Dispose();
                 }
                                 // The final status depends only on the cancel flag: the label
                                 // reads aborted or completed, and button1 is relabelled Done
                                 // either way.
                                 if (m_bool == true) {
                                     // The aborted text depends only on the flag, so a cancel set
                                     // after the last item was written still reports aborted.
                                     label1.Invoke(new Action(() => { label1.Text = "Data export aborted by the user."; }));
                                     button1.Invoke(new Action(() => { button1.Text = "Done"; }));
                                     // When the last folder left the maximum at zero, the maximum
                                     // is raised to 1 so the bar can be set to a full value.
                                     // Otherwise the value is set to the existing maximum. Either
                                     // way the bar ends full.
                                     if (progressBar1.Maximum == 0) {
                                         // A Maximum of 1 is the smallest value that lets Value
                                         // sit above Minimum 0 and show a full bar.
                                         progressBar1.Invoke(new Action(() => { progressBar1.Maximum = 1; }));
                                         // Maximum is read inside the lambda, on the UI thread,
                                         // after the previous Invoke has set it to 1.
                                         progressBar1.Invoke(new Action(() => { progressBar1.Value = progressBar1.Maximum; }));
                                     }
                                     else {
                                         // The bar fills to whatever Maximum the last folder set.
                                         progressBar1.Invoke(new Action(() => { progressBar1.Value = progressBar1.Maximum; }));
                                     }
                                 }
                                 else {
                                     // Completed is shown whenever the flag is still false,
                                     // including runs where folders logged errors.
                                     label1.Invoke(new Action(() => { label1.Text = "Export Completed."; }));
                                     button1.Invoke(new Action(() => { button1.Text = "Done"; }));
                                     if (progressBar1.Maximum == 0) {
                                         progressBar1.Invoke(new Action(() => { progressBar1.Maximum = 1; }));
                                         progressBar1.Invoke(new Action(() => { progressBar1.Value = progressBar1.Maximum; }));
                                     }
                                     else {
                                         progressBar1.Invoke(new Action(() => { progressBar1.Value = progressBar1.Maximum; }));
                                     }
                                 }
                 	}
                 	catch (Exception ee) {
                                     // Reached by any error outside the inner handlers, including
                                     // failures creating PST files or fetching Outlook items. The
                                     // error is logged with its stack trace, plus the short entry
                                     // when m_BoolLogReport is set, and the label and button1
                                     // are set to stopped and Done.
                                     String[] m_ExceptionLog;
                                	m_ExceptionLog = new String[] { DateTime.Now.ToString(), "___", ee.Message, "\n", ee.StackTrace, "\n" + "______________________________________" + "\n\n\n" };
                                 	WriteLog(String.Concat(m_ExceptionLog));
                                     // The error text replaces whatever item text was last shown,
                                     // and the progress bar keeps its last value.
                                     label1.Invoke(new Action(() => { label1.Text = "Data export stopped due to an error."; }));
                                     button1.Invoke(new Action(() => { button1.Text = "Done"; }));
                                     if (m_BoolLogReport) {
                                                         // The short entry is written after the label and
                                                         // button updates.
                                                         WriteLogOuter(DateTime.Now + "___" + ee.Message + "\n" + "______________________________________" + "\n");
                                                     }
                                 }
        }
    }
}
