/*
 * Copies the attachments of one Outlook item into a folder on disk. The item's message class,
 * upper-cased, picks a branch by substring; each branch casts the item to its Redemption type and
 * walks its attachments. For each attachment that is not OLE and has a file name, invalid
 * file-name characters become underscores. The shared ExtractAttachments settings then decide
 * whether to keep the file before FunToSaveAttachmentUnique writes it. OLE attachments are saved
 * only when they are device-independent bitmap pictures, and every error goes to WriteLog instead
 * of reaching the caller.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Windows.Forms;
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using Redemption;

namespace BelsaNor
{
    public partial class MigrationLevel : Form
    {
        /// <summary>
        /// Takes the target folder in strTempDownload and an Outlook item typed as dynamic, and
        /// returns nothing: its only effects are files written into the folder and entries written
        /// to the log. The item only needs to expose MessageClass for branch selection; the real
        /// work is done through the strongly typed Redemption object it is cast to. Items whose
        /// class matches none of the listed substrings fall through every branch, and the method
        /// then does nothing.
        /// </summary>
        public void funToSaveAttachmentOut(string strTempDownload, dynamic item)
        {
            // This outer try catches whatever the inner per-attachment tries do not. That covers
            // reading MessageClass, a failed cast, reading the attachment collection and saving a
            // bitmap picture. When it fires, the rest of the item's attachments are not processed
            // and a single log entry is written.
            try
            {
                // Both sides are upper-cased, so the test ignores case, and Contains also matches
                // derived classes. For example "IPM.Note.SMIME" becomes "IPM.NOTE.SMIME", which
                // contains "IPM.NOTE", so it is handled here. The branches are tried top to bottom
                // and the first match wins.
                if (item.MessageClass.ToUpper().Contains("IPM.note".ToUpper()))
                {
                    // The as cast gives null when the runtime object is not an RDOMail. Reading
                    // Attachments on null then throws, and the outer catch logs it, so such an
                    // item produces one log entry and no files.
                    var item2 = item as RDOMail;
                    // The loop runs from 1 to Count inclusive, following the 1-based indexing of
                    // the Redemption attachment collection. An item with no attachments has Count
                    // 0, so the body never runs.
                    for (var i = 1; i <= item2.Attachments.Count; i++)
                    {
                        // Attachments of any type other than olOLE go through the named-file path
                        // below. OLE attachments are considered only by the else branch, which
                        // keeps nothing but bitmap pictures.
                        if (item2.Attachments[i].Type != rdoAttachmentType.olOLE)
                        {
                            // The name comes from the attachment's FileName, not its DisplayName.
                            // It is the only input to the target path besides the folder.
                            var fileName = item2.Attachments[i].FileName;
                            // A null or empty name skips the attachment entirely: nothing is saved
                            // and nothing is logged for it.
                            if (fileName != null && !fileName.Equals(""))
                            {
                                // Each character that Path.GetInvalidFileNameChars reports and the
                                // name contains is replaced with an underscore. For example
                                // "a:b?.txt" becomes "a_b_.txt". Path separators are in that set
                                // too, so the result cannot point into a subfolder of
                                // strTempDownload.
                                foreach (var c in Path.GetInvalidFileNameChars())
                                    if (fileName.Contains(c))
                                        fileName = fileName.Replace(c, '_');

                                // m_BoolFilter is shared state on ExtractAttachments that turns
                                // extension filtering on; when it is false, every named non-OLE
                                // attachment is saved. The flag is read again for each attachment,
                                // so a change made while the loop runs takes effect at the next
                                // attachment.
                                if (ExtractAttachments.m_BoolFilter)
                                {
                                    // m_BoolInclude chooses the meaning of m_ExtFilter. When it is
                                    // true, the list names the only extensions to keep; when it is
                                    // false, it names extensions to skip.
                                    if (ExtractAttachments.m_BoolInclude)
                                    {
                                        // Include mode starts from rejection, so an empty
                                        // m_ExtFilter keeps nothing.
                                        var isOK = false;
                                        // The extension is taken from the folder path joined to
                                        // the cleaned name and compared with each entry, ignoring
                                        // case under the current culture. The loop does not stop
                                        // at the first match. With entries A and B where only B
                                        // matches, isOK is still false after A and becomes true at
                                        // B.
                                        foreach (var Ext in ExtractAttachments.m_ExtFilter)
                                            if (GetExtension(strTempDownload + "\\" + fileName).Equals(Ext,
                                                    StringComparison.CurrentCultureIgnoreCase))
                                                isOK = true;

                                        // Only a matched extension reaches the save. A rejected
                                        // attachment is passed over without a log entry.
                                        if (isOK)
                                            try
                                            {
                                                // The joined path, the source label "Outlook" and
                                                // the attachment object are handed over together.
                                                // Any exception from the save is caught right here,
                                                // so one failed attachment does not stop the rest of
                                                // the loop.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                                    item2.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                // Each log entry is the current local time, three
                                                // underscores, the exception message, a newline, the
                                                // stack trace, a line of underscores and blank lines
                                                // that separate it from the next entry.
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                                    "\n______________________________________\n\n\n");
                                            }
                                    }
                                    else
                                    {
                                        // Exclude mode starts from acceptance, so an empty
                                        // m_ExtFilter keeps every named attachment.
                                        var isOK = true;
                                        // One matching entry is enough to reject the file, and
                                        // later entries cannot turn isOK back to true. With
                                        // entries A and B where A matches, isOK becomes false at A
                                        // and stays false through B.
                                        foreach (var Ext in ExtractAttachments.m_ExtFilter)
                                            if (GetExtension(strTempDownload + "\\" + fileName).Equals(Ext,
                                                    StringComparison.CurrentCultureIgnoreCase))
                                                isOK = false;

                                        // Only extensions absent from the list get this far.
                                        if (isOK)
                                            try
                                            {
                                                // The call is the same as in include mode; only the
                                                // decision before it differs.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                                    item2.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                // After logging, the for loop moves on to the next
                                                // attachment index.
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                                    "\n______________________________________\n\n\n");
                                            }
                                    }
                                }
                                else
                                {
                                    // With filtering off, no extension is computed and each named
                                    // non-OLE attachment is saved.
                                    try
                                    {
                                        // The target is still the folder, a backslash and the
                                        // cleaned name, just as in the filtered paths.
                                        FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                            item2.Attachments[i]);
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failure here is logged in the same format and does not
                                        // end the loop.
                                        WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                            "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                        }
                        else if (item2.Attachments[i].DisplayName == "Picture (Device Independent Bitmap)")
                        {
                            // An OLE attachment whose DisplayName is exactly "Picture (Device
                            // Independent Bitmap)" is saved under that name with a .dib extension,
                            // numbered like the other attachments; no other OLE attachment is saved.
                            FunToSaveAttachmentUnique(strTempDownload +
                                                            "\\Picture (Device Independent Bitmap).dib", "Outlook", item2.Attachments[i]);
                        }
                    }
                }
                else if (item.MessageClass.ToUpper().Contains("IPM.post".ToUpper()))
                {
                    // Post items follow the same steps as mail, cast to RDOPostItem. If the cast
                    // yields null, the first read of Attachments throws into the outer catch.
                    var item2 = item as RDOPostItem;
                    // The same 1-based walk over the attachments applies to post items.
                    for (var i = 1; i <= item2.Attachments.Count; i++)
                        if (item2.Attachments[i].Type != rdoAttachmentType.olOLE)
                        {
                            // As in the mail branch, only FileName feeds the output path.
                            var fileName = item2.Attachments[i].FileName;
                            // Here the empty check uses == "" rather than Equals; for a non-null
                            // string both give the same result.
                            if (fileName != null && !(fileName == ""))
                            {
                                // Invalid characters are replaced one distinct character at a
                                // time. A name with three colons still needs only one Replace call
                                // for ':'.
                                foreach (var c in Path.GetInvalidFileNameChars())
                                    if (fileName.Contains(c))
                                        fileName = fileName.Replace(c, '_');

                                // The post branch reads the same shared filter settings as every
                                // other branch, so all item types are filtered alike.
                                if (ExtractAttachments.m_BoolFilter)
                                {
                                    if (ExtractAttachments.m_BoolInclude)
                                    {
                                        // In include mode the file is rejected until some entry
                                        // matches.
                                        var isOK = false;
                                        // GetExtension receives the full joined path, so the
                                        // folder part must not change which extension is found for
                                        // the name.
                                        foreach (var Ext in ExtractAttachments.m_ExtFilter)
                                            if (GetExtension(strTempDownload + "\\" + fileName).Equals(Ext,
                                                    StringComparison.CurrentCultureIgnoreCase))
                                                isOK = true;

                                        if (isOK)
                                            try
                                            {
                                                // A save error is caught per attachment, and the
                                                // loop continues.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                                    item2.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                                    "\n______________________________________\n\n\n");
                                            }
                                    }
                                    else
                                    {
                                        // In exclude mode the file is accepted until some entry
                                        // matches.
                                        var isOK = true;
                                        foreach (var Ext in ExtractAttachments.m_ExtFilter)
                                            if (GetExtension(strTempDownload + "\\" + fileName).Equals(Ext,
                                                    StringComparison.CurrentCultureIgnoreCase))
                                                isOK = false;

                                        if (isOK)
                                            try
                                            {
                                                // The same save call is made for an accepted post
                                                // attachment in exclude mode.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                                    item2.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                                    "\n______________________________________\n\n\n");
                                            }
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        // With filtering off, each named non-OLE post attachment
                                        // is saved.
                                        FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                            item2.Attachments[i]);
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                            "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                        }
                        else if (item2.Attachments[i].DisplayName == "Picture (Device Independent Bitmap)")
                        {
                            // Bitmap pictures in post items are written to the same fixed .dib
                            // name as in every other branch.
                            FunToSaveAttachmentUnique(strTempDownload +
                                                            "\\Picture (Device Independent Bitmap).dib", "Outlook", item2.Attachments[i]);
                        }
                }
                else if (item.MessageClass.ToUpper().Contains("IPM.contact".ToUpper()))
                {
                    // A message class containing "IPM.CONTACT" lands here with the item cast to
                    // RDOContactItem. This test sits after the mail and post tests, so it sees
                    // only classes that neither of them matched.
                    var item2 = item as RDOContactItem;
                    // A contact's attachments are walked with the same 1-based index range.
                    for (var i = 1; i <= item2.Attachments.Count; i++)
                        if (item2.Attachments[i].Type != rdoAttachmentType.olOLE)
                        {
                            var fileName = item2.Attachments[i].FileName;
                            // A contact attachment without a file name is skipped silently, as in
                            // the other branches.
                            if (fileName != null && !(fileName == ""))
                            {
                                // For example, "photo<1>.jpg" becomes "photo_1_.jpg" after
                                // cleaning.
                                foreach (var c in Path.GetInvalidFileNameChars())
                                    if (fileName.Contains(c))
                                        fileName = fileName.Replace(c, '_');

                                // Contacts are filtered by the same shared extension settings.
                                if (ExtractAttachments.m_BoolFilter)
                                {
                                    if (ExtractAttachments.m_BoolInclude)
                                    {
                                        // Include mode: isOK turns true only on a match.
                                        var isOK = false;
                                        foreach (var Ext in ExtractAttachments.m_ExtFilter)
                                            if (GetExtension(strTempDownload + "\\" + fileName).Equals(Ext,
                                                    StringComparison.CurrentCultureIgnoreCase))
                                                isOK = true;

                                        if (isOK)
                                            try
                                            {
                                                // The cleaned, joined path and the attachment are
                                                // handed to the save routine.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                                    item2.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                                    "\n______________________________________\n\n\n");
                                            }
                                    }
                                    else
                                    {
                                        // Exclude mode: isOK turns false on any match.
                                        var isOK = true;
                                        foreach (var Ext in ExtractAttachments.m_ExtFilter)
                                            if (GetExtension(strTempDownload + "\\" + fileName).Equals(Ext,
                                                    StringComparison.CurrentCultureIgnoreCase))
                                                isOK = false;

                                        if (isOK)
                                            try
                                            {
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                                    item2.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                                    "\n______________________________________\n\n\n");
                                            }
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        // Unfiltered contact attachments are saved directly.
                                        FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                            item2.Attachments[i]);
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                            "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                        }
                        else if (item2.Attachments[i].DisplayName == "Picture (Device Independent Bitmap)")
                        {
                            // A contact's bitmap picture uses the same fixed file name as a bitmap
                            // from any other item type.
                            FunToSaveAttachmentUnique(strTempDownload +
                                                            "\\Picture (Device Independent Bitmap).dib", "Outlook", item2.Attachments[i]);
                        }
                }
                else if (item.MessageClass.ToUpper().Contains("IPM.distlist".ToUpper()))
                {
                    // Distribution-list items are cast to RDODistListItem; any class containing
                    // "IPM.DISTLIST" that no earlier branch matched comes here.
                    var item2 = item as RDODistListItem;
                    // An empty distribution list attachment collection leaves the loop body
                    // unused.
                    for (var i = 1; i <= item2.Attachments.Count; i++)
                        if (item2.Attachments[i].Type != rdoAttachmentType.olOLE)
                        {
                            var fileName = item2.Attachments[i].FileName;
                            if (fileName != null && !(fileName == ""))
                            {
                                // Cleaning happens before filtering, so the extension test sees
                                // the cleaned name. If a dot were itself invalid it would already
                                // be an underscore, but dots are valid and survive.
                                foreach (var c in Path.GetInvalidFileNameChars())
                                    if (fileName.Contains(c))
                                        fileName = fileName.Replace(c, '_');

                                // The same shared filter switch governs distribution lists.
                                if (ExtractAttachments.m_BoolFilter)
                                {
                                    if (ExtractAttachments.m_BoolInclude)
                                    {
                                        // Include mode for distribution-list attachments starts
                                        // false.
                                        var isOK = false;
                                        foreach (var Ext in ExtractAttachments.m_ExtFilter)
                                            if (GetExtension(strTempDownload + "\\" + fileName).Equals(Ext,
                                                    StringComparison.CurrentCultureIgnoreCase))
                                                isOK = true;

                                        if (isOK)
                                            try
                                            {
                                                // A failure saving one distribution-list attachment
                                                // is logged and the next one is still tried.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                                    item2.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                                    "\n______________________________________\n\n\n");
                                            }
                                    }
                                    else
                                    {
                                        // Exclude mode for distribution-list attachments starts
                                        // true.
                                        var isOK = true;
                                        foreach (var Ext in ExtractAttachments.m_ExtFilter)
                                            if (GetExtension(strTempDownload + "\\" + fileName).Equals(Ext,
                                                    StringComparison.CurrentCultureIgnoreCase))
                                                isOK = false;

                                        if (isOK)
                                            try
                                            {
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                                    item2.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                                    "\n______________________________________\n\n\n");
                                            }
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        // Without filtering, every named non-OLE attachment of the
                                        // list is saved.
                                        FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                            item2.Attachments[i]);
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                            "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                        }
                        else if (item2.Attachments[i].DisplayName == "Picture (Device Independent Bitmap)")
                        {
                            // The bitmap picture is saved without its own error handling, as in
                            // the other branches.
                            FunToSaveAttachmentUnique(strTempDownload +
                                                            "\\Picture (Device Independent Bitmap).dib", "Outlook", item2.Attachments[i]);
                        }
                }
                else if (item.MessageClass.ToUpper().Contains("IPM.document".ToUpper()))
                {
                    // Document items are cast to RDODocumentItem when the class contains
                    // "IPM.DOCUMENT", for example "IPM.Document.Word.Document.12" upper-cased.
                    var item2 = item as RDODocumentItem;
                    // The 1-based loop again runs up to Count inclusive.
                    for (var i = 1; i <= item2.Attachments.Count; i++)
                        if (item2.Attachments[i].Type != rdoAttachmentType.olOLE)
                        {
                            var fileName = item2.Attachments[i].FileName;
                            if (fileName != null && !(fileName == ""))
                            {
                                // Cleaning keeps the name's length: each invalid character is
                                // swapped for exactly one underscore.
                                foreach (var c in Path.GetInvalidFileNameChars())
                                    if (fileName.Contains(c))
                                        fileName = fileName.Replace(c, '_');

                                // Filtering of document attachments follows the shared settings.
                                if (ExtractAttachments.m_BoolFilter)
                                {
                                    if (ExtractAttachments.m_BoolInclude)
                                    {
                                        // A document attachment is rejected in include mode unless
                                        // an entry matches.
                                        var isOK = false;
                                        foreach (var Ext in ExtractAttachments.m_ExtFilter)
                                            if (GetExtension(strTempDownload + "\\" + fileName).Equals(Ext,
                                                    StringComparison.CurrentCultureIgnoreCase))
                                                isOK = true;

                                        if (isOK)
                                            try
                                            {
                                                // The save receives the joined path and the label
                                                // "Outlook", as in every branch.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                                    item2.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                                    "\n______________________________________\n\n\n");
                                            }
                                    }
                                    else
                                    {
                                        // A document attachment is accepted in exclude mode unless
                                        // an entry matches.
                                        var isOK = true;
                                        foreach (var Ext in ExtractAttachments.m_ExtFilter)
                                            if (GetExtension(strTempDownload + "\\" + fileName).Equals(Ext,
                                                    StringComparison.CurrentCultureIgnoreCase))
                                                isOK = false;

                                        if (isOK)
                                            try
                                            {
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                                    item2.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                                    "\n______________________________________\n\n\n");
                                            }
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        // Unfiltered document attachments are saved straight away.
                                        FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                            item2.Attachments[i]);
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                            "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                        }
                        else if (item2.Attachments[i].DisplayName == "Picture (Device Independent Bitmap)")
                        {
                            // Bitmap pictures inside document items are handled the same way as
                            // elsewhere.
                            FunToSaveAttachmentUnique(strTempDownload +
                                                            "\\Picture (Device Independent Bitmap).dib", "Outlook", item2.Attachments[i]);
                        }
                }
                else if (item.MessageClass.ToUpper().Contains("IPM.appointment".ToUpper()))
                {
                    // Appointment items are cast to RDOAppointmentItem for classes containing
                    // "IPM.APPOINTMENT".
                    var item2 = item as RDOAppointmentItem;
                    // The appointment's attachments are read by index from 1 through Count.
                    for (var i = 1; i <= item2.Attachments.Count; i++)
                        if (item2.Attachments[i].Type != rdoAttachmentType.olOLE)
                        {
                            var fileName = item2.Attachments[i].FileName;
                            if (fileName != null && !(fileName == ""))
                            {
                                // Cleaning also applies here, so an appointment attachment named
                                // "agenda|v2.docx" becomes "agenda_v2.docx".
                                foreach (var c in Path.GetInvalidFileNameChars())
                                    if (fileName.Contains(c))
                                        fileName = fileName.Replace(c, '_');

                                // The shared filter decides whether appointment attachments are
                                // screened by extension.
                                if (ExtractAttachments.m_BoolFilter)
                                {
                                    if (ExtractAttachments.m_BoolInclude)
                                    {
                                        // Include mode: only a listed extension lets the
                                        // appointment attachment through.
                                        var isOK = false;
                                        foreach (var Ext in ExtractAttachments.m_ExtFilter)
                                            if (GetExtension(strTempDownload + "\\" + fileName).Equals(Ext,
                                                    StringComparison.CurrentCultureIgnoreCase))
                                                isOK = true;

                                        if (isOK)
                                            try
                                            {
                                                // A failed save is logged, and the loop goes on with
                                                // the next appointment attachment.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                                    item2.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                                    "\n______________________________________\n\n\n");
                                            }
                                    }
                                    else
                                    {
                                        // Exclude mode: a listed extension blocks the appointment
                                        // attachment.
                                        var isOK = true;
                                        foreach (var Ext in ExtractAttachments.m_ExtFilter)
                                            if (GetExtension(strTempDownload + "\\" + fileName).Equals(Ext,
                                                    StringComparison.CurrentCultureIgnoreCase))
                                                isOK = false;

                                        if (isOK)
                                            try
                                            {
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                                    item2.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                                    "\n______________________________________\n\n\n");
                                            }
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        // With filtering off, appointment attachments with names
                                        // are all saved.
                                        FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                            item2.Attachments[i]);
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                            "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                        }
                        else if (item2.Attachments[i].DisplayName == "Picture (Device Independent Bitmap)")
                        {
                            // An appointment's bitmap picture goes to the fixed .dib name in the
                            // folder.
                            FunToSaveAttachmentUnique(strTempDownload +
                                                            "\\Picture (Device Independent Bitmap).dib", "Outlook", item2.Attachments[i]);
                        }
                }
                else if (item.MessageClass.ToUpper().Contains("IPM.Schedule.Meeting".ToUpper()))
                {
                    // Meeting requests and responses, whose classes contain "IPM.SCHEDULE.MEETING",
                    // are cast to RDOMeetingItem; a class that matches no test is not handled by any
                    // branch.
                    var item2 = item as RDOMeetingItem;
                    // Meeting attachments are walked with the same index range.
                    for (var i = 1; i <= item2.Attachments.Count; i++)
                        if (item2.Attachments[i].Type != rdoAttachmentType.olOLE)
                        {
                            var fileName = item2.Attachments[i].FileName;
                            if (fileName != null && !(fileName == ""))
                            {
                                // Each name is cleaned before it is used in any path.
                                foreach (var c in Path.GetInvalidFileNameChars())
                                    if (fileName.Contains(c))
                                        fileName = fileName.Replace(c, '_');

                                // Meeting attachments obey the same shared filter flags.
                                if (ExtractAttachments.m_BoolFilter)
                                {
                                    if (ExtractAttachments.m_BoolInclude)
                                    {
                                        // In include mode a meeting attachment starts out
                                        // rejected.
                                        var isOK = false;
                                        foreach (var Ext in ExtractAttachments.m_ExtFilter)
                                            if (GetExtension(strTempDownload + "\\" + fileName).Equals(Ext,
                                                    StringComparison.CurrentCultureIgnoreCase))
                                                isOK = true;

                                        if (isOK)
                                            try
                                            {
                                                // Errors from saving a meeting attachment stay
                                                // inside this try.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                                    item2.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                                    "\n______________________________________\n\n\n");
                                            }
                                    }
                                    else
                                    {
                                        // In exclude mode a meeting attachment starts out
                                        // accepted.
                                        var isOK = true;
                                        foreach (var Ext in ExtractAttachments.m_ExtFilter)
                                            if (GetExtension(strTempDownload + "\\" + fileName).Equals(Ext,
                                                    StringComparison.CurrentCultureIgnoreCase))
                                                isOK = false;

                                        if (isOK)
                                            try
                                            {
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                                    item2.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                                    "\n______________________________________\n\n\n");
                                            }
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        // Unfiltered meeting attachments are saved one by one.
                                        FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                            item2.Attachments[i]);
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                            "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                        }
                        else if (item2.Attachments[i].DisplayName == "Picture (Device Independent Bitmap)")
                        {
                            // A meeting's bitmap picture is saved to the same fixed name.
                            FunToSaveAttachmentUnique(strTempDownload +
                                                            "\\Picture (Device Independent Bitmap).dib", "Outlook", item2.Attachments[i]);
                        }
                }
                else if (item.MessageClass.ToUpper().Contains("IPM.taskrequest".ToUpper()))
                {
                    // This test must stay ahead of the plain task test. "IPM.TASKREQUEST..." also
                    // contains "IPM.TASK", so with the order reversed, task requests would be cast
                    // to RDOTaskItem instead of RDOTaskRequestItem.
                    var item2 = item as RDOTaskRequestItem;
                    // Task-request attachments are read from index 1 through Count.
                    for (var i = 1; i <= item2.Attachments.Count; i++)
                        if (item2.Attachments[i].Type != rdoAttachmentType.olOLE)
                        {
                            var fileName = item2.Attachments[i].FileName;
                            if (fileName != null && !(fileName == ""))
                            {
                                // For example, "report*final.xlsx" becomes "report_final.xlsx".
                                foreach (var c in Path.GetInvalidFileNameChars())
                                    if (fileName.Contains(c))
                                        fileName = fileName.Replace(c, '_');

                                // Task requests are filtered like every other item type.
                                if (ExtractAttachments.m_BoolFilter)
                                {
                                    if (ExtractAttachments.m_BoolInclude)
                                    {
                                        // Include mode: a task-request attachment needs a listed
                                        // extension.
                                        var isOK = false;
                                        foreach (var Ext in ExtractAttachments.m_ExtFilter)
                                            if (GetExtension(strTempDownload + "\\" + fileName).Equals(Ext,
                                                    StringComparison.CurrentCultureIgnoreCase))
                                                isOK = true;

                                        if (isOK)
                                            try
                                            {
                                                // Each accepted task-request attachment is saved
                                                // inside its own try.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                                    item2.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                                    "\n______________________________________\n\n\n");
                                            }
                                    }
                                    else
                                    {
                                        // Exclude mode: a listed extension drops the task-request
                                        // attachment.
                                        var isOK = true;
                                        foreach (var Ext in ExtractAttachments.m_ExtFilter)
                                            if (GetExtension(strTempDownload + "\\" + fileName).Equals(Ext,
                                                    StringComparison.CurrentCultureIgnoreCase))
                                                isOK = false;

                                        if (isOK)
                                            try
                                            {
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                                    item2.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                                    "\n______________________________________\n\n\n");
                                            }
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        // With no filtering, every named task-request attachment
                                        // is saved.
                                        FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                            item2.Attachments[i]);
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                            "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                        }
                        else if (item2.Attachments[i].DisplayName == "Picture (Device Independent Bitmap)")
                        {
                            // Task-request bitmap pictures go to the same fixed .dib file.
                            FunToSaveAttachmentUnique(strTempDownload +
                                                            "\\Picture (Device Independent Bitmap).dib", "Outlook", item2.Attachments[i]);
                        }
                }
                else if (item.MessageClass.ToUpper().Contains("IPM.task".ToUpper()))
                {
                    // Only classes containing "IPM.TASK" but not "IPM.TASKREQUEST" reach this
                    // point, because the task-request test runs first. They are cast to
                    // RDOTaskItem.
                    var item2 = item as RDOTaskItem;
                    // Task attachments use the same 1-based loop.
                    for (var i = 1; i <= item2.Attachments.Count; i++)
                        if (item2.Attachments[i].Type != rdoAttachmentType.olOLE)
                        {
                            var fileName = item2.Attachments[i].FileName;
                            if (fileName != null && !(fileName == ""))
                            {
                                // Cleaning runs before the extension check, as in all branches.
                                foreach (var c in Path.GetInvalidFileNameChars())
                                    if (fileName.Contains(c))
                                        fileName = fileName.Replace(c, '_');

                                // The shared filter settings apply to task attachments too.
                                if (ExtractAttachments.m_BoolFilter)
                                {
                                    if (ExtractAttachments.m_BoolInclude)
                                    {
                                        // Task attachments in include mode are kept only on a
                                        // match.
                                        var isOK = false;
                                        foreach (var Ext in ExtractAttachments.m_ExtFilter)
                                            if (GetExtension(strTempDownload + "\\" + fileName).Equals(Ext,
                                                    StringComparison.CurrentCultureIgnoreCase))
                                                isOK = true;

                                        if (isOK)
                                            try
                                            {
                                                // A save failure for a task attachment is logged and
                                                // skipped.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                                    item2.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                                    "\n______________________________________\n\n\n");
                                            }
                                    }
                                    else
                                    {
                                        // Task attachments in exclude mode are dropped on a match.
                                        var isOK = true;
                                        foreach (var Ext in ExtractAttachments.m_ExtFilter)
                                            if (GetExtension(strTempDownload + "\\" + fileName).Equals(Ext,
                                                    StringComparison.CurrentCultureIgnoreCase))
                                                isOK = false;

                                        if (isOK)
                                            try
                                            {
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                                    item2.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                                    "\n______________________________________\n\n\n");
                                            }
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        // Unfiltered task attachments are all saved when they have
                                        // a name.
                                        FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                            item2.Attachments[i]);
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                            "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                        }
                        else if (item2.Attachments[i].DisplayName == "Picture (Device Independent Bitmap)")
                        {
                            // A task's bitmap picture is written to the fixed .dib name.
                            FunToSaveAttachmentUnique(strTempDownload +
                                                            "\\Picture (Device Independent Bitmap).dib", "Outlook", item2.Attachments[i]);
                        }
                }
                else if (item.MessageClass.ToUpper().Contains("IPM.report".ToUpper()))
                {
                    // Report items are cast to RDOReportItem when the class contains "IPM.REPORT"
                    // and no earlier test matched.
                    var item2 = item as RDOReportItem;
                    // Report attachments are walked from index 1 through Count.
                    for (var i = 1; i <= item2.Attachments.Count; i++)
                        if (item2.Attachments[i].Type != rdoAttachmentType.olOLE)
                        {
                            var fileName = item2.Attachments[i].FileName;
                            if (fileName != null && !(fileName == ""))
                            {
                                // Invalid characters in report attachment names become
                                // underscores.
                                foreach (var c in Path.GetInvalidFileNameChars())
                                    if (fileName.Contains(c))
                                        fileName = fileName.Replace(c, '_');

                                // Reports are screened by the same shared extension settings.
                                if (ExtractAttachments.m_BoolFilter)
                                {
                                    if (ExtractAttachments.m_BoolInclude)
                                    {
                                        // Include mode for report attachments starts false.
                                        var isOK = false;
                                        foreach (var Ext in ExtractAttachments.m_ExtFilter)
                                            if (GetExtension(strTempDownload + "\\" + fileName).Equals(Ext,
                                                    StringComparison.CurrentCultureIgnoreCase))
                                                isOK = true;

                                        if (isOK)
                                            try
                                            {
                                                // The arguments are the same three as elsewhere,
                                                // only wrapped differently.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName,
                                                    "Outlook", item2.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                                    "\n______________________________________\n\n\n");
                                            }
                                    }
                                    else
                                    {
                                        // Exclude mode for report attachments starts true.
                                        var isOK = true;
                                        foreach (var Ext in ExtractAttachments.m_ExtFilter)
                                            if (GetExtension(strTempDownload + "\\" + fileName).Equals(Ext,
                                                    StringComparison.CurrentCultureIgnoreCase))
                                                isOK = false;

                                        if (isOK)
                                            try
                                            {
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName,
                                                    "Outlook", item2.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                                    "\n______________________________________\n\n\n");
                                            }
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        // With filtering off, named report attachments are saved
                                        // directly.
                                        FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                            item2.Attachments[i]);
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                            "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                        }
                        else if (item2.Attachments[i].DisplayName == "Picture (Device Independent Bitmap)")
                        {
                            // A report's bitmap picture is saved to the same fixed file name.
                            FunToSaveAttachmentUnique(strTempDownload +
                                                            "\\Picture (Device Independent Bitmap).dib", "Outlook", item2.Attachments[i]);
                        }
                }
                else if (item.MessageClass.ToUpper().Contains("IPM.journal".ToUpper()) ||
                         item.MessageClass.ToUpper().Contains("IPM.activity".ToUpper()))
                {
                    // This branch accepts two substrings: classes containing either "IPM.JOURNAL"
                    // or "IPM.ACTIVITY" are both cast to RDOJournalItem. It is the last test, so a
                    // class matching nothing above and neither of these is left untouched.
                    var item2 = item as RDOJournalItem;
                    // Journal attachments are read by index up to Count inclusive.
                    for (var i = 1; i <= item2.Attachments.Count; i++)
                        if (item2.Attachments[i].Type != rdoAttachmentType.olOLE)
                        {
                            var fileName = item2.Attachments[i].FileName;
                            if (fileName != null && !(fileName == ""))
                            {
                                // Names are cleaned here just as in the other branches.
                                foreach (var c in Path.GetInvalidFileNameChars())
                                    if (fileName.Contains(c))
                                        fileName = fileName.Replace(c, '_');

                                // Journal attachments use the shared filter flags.
                                if (ExtractAttachments.m_BoolFilter)
                                {
                                    if (ExtractAttachments.m_BoolInclude)
                                    {
                                        // Include mode: a journal attachment is kept only if an
                                        // entry matches.
                                        var isOK = false;
                                        foreach (var Ext in ExtractAttachments.m_ExtFilter)
                                            if (GetExtension(strTempDownload + "\\" + fileName).Equals(Ext,
                                                    StringComparison.CurrentCultureIgnoreCase))
                                                isOK = true;

                                        if (isOK)
                                            try
                                            {
                                                // A failed journal save is logged, and the loop
                                                // continues.
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                                    item2.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                                    "\n______________________________________\n\n\n");
                                            }
                                    }
                                    else
                                    {
                                        // Exclude mode: a journal attachment is dropped if an
                                        // entry matches.
                                        var isOK = true;
                                        foreach (var Ext in ExtractAttachments.m_ExtFilter)
                                            if (GetExtension(strTempDownload + "\\" + fileName).Equals(Ext,
                                                    StringComparison.CurrentCultureIgnoreCase))
                                                isOK = false;

                                        if (isOK)
                                            try
                                            {
                                                FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                                    item2.Attachments[i]);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                                    "\n______________________________________\n\n\n");
                                            }
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        // Unfiltered journal attachments with names are all saved.
                                        FunToSaveAttachmentUnique(strTempDownload + "\\" + fileName, "Outlook",
                                            item2.Attachments[i]);
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace +
                                            "\n______________________________________\n\n\n");
                                    }
                                }
                            }
                        }
                        else if (item2.Attachments[i].DisplayName == "Picture (Device Independent Bitmap)")
                        {
                            // A journal's bitmap picture goes to the same fixed .dib name.
                            FunToSaveAttachmentUnique(strTempDownload +
                                                            "\\Picture (Device Independent Bitmap).dib", "Outlook", item2.Attachments[i]);
                        }
                }
            }
            catch (Exception ex)
            {
                // This catch writes one entry in the same format as the per-attachment catches and
                // then returns normally. The caller can therefore go on to the next item even when
                // this one failed partway through.
                WriteLog(DateTime.Now + "___" + ex.Message + "\n" + ex.StackTrace + "\n______________________________________\n\n\n");
            }
        }
    }
}
