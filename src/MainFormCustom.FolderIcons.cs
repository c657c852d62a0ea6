/*
 * Maps a mail folder to two small integer codes: an image number and a view number. Both methods
 * accept either an Aspose PST FolderInfo or a Redemption RDOFolder, chosen by the type argument.
 * Each method first tests the folder's container or default message class, and within mail classes
 * it then tests the folder name. Both methods follow the same branch layout, so a folder takes
 * matching paths through each and the two results can be used together. Neither method keeps state
 * between calls, and any exception during classification leaves the default of 0.
 */
using System;
using System.Data.Odbc;
using System.Linq;
using System.Windows.Forms;
using Redemption;
using Aspose.Email.Storage.Pst;
using System.Management.Instrumentation;
using System.Runtime.CompilerServices;
using Aspose.Words;
using Aspose.Email;
using Aspose.Cells;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        /// <summary>
        /// Builds the image number in one pass through nested if/else chains where the first match
        /// wins. The PST path tests ContainerClass and then DisplayName; every other path tests
        /// DefaultMessageClass and Name. Folder-name tests are exact and case-sensitive, but class
        /// tests upper-case the class first, so they ignore case.
        /// </summary>
        public int funToReturnImageType(dynamic item,string type) //returns custom image type for folders for PST
        {
            // 0 is returned only when no branch assigns a value, which happens when an exception
            // is thrown before an assignment, such as a failed cast or a null class string.
            int folderImage = 0;
            try
            {
                // Only the exact lowercase string "pst" selects the FolderInfo path; "PST", null
                // or any other value sends item down the RDOFolder path.
                if (type == "pst")
                {
                    // The explicit cast from dynamic throws if item is not a FolderInfo, and the
                    // catch below turns that into a result of 0.
                    FolderInfo folder = (FolderInfo)item;

                    // Only an empty string takes this branch; a null ContainerClass falls to the
                    // else, where ToUpper throws and the method returns 0.
                    if (folder.ContainerClass == "")
                    {
                        //email folders with no container class, its better to check displayname so some parent folders can get proper images
                        if (folder.DisplayName == "Deleted Items")
                        {
                            folderImage = 7;    //deleted images
                        }
                        else if (folder.DisplayName == "Inbox")
                        {
                            folderImage = 15; //inbox images
                        }
                        else if (folder.DisplayName == "Outbox")
                        {
                            folderImage = 19; //outbox images
                        }
                        else if (folder.DisplayName == "Sent Items")
                        {
                            folderImage = 17; //sent images
                        }
                        else if (folder.DisplayName == "Junk E-mail")
                        {
                            folderImage = 18; //junk images
                        }
                        else
                        {
                            // An unrecognised name under an empty class gets 10, unlike the 8
                            // given to unknown IPF.NOTE folders. A folder named "Drafts" with an
                            // empty class also lands here, because this list has no Drafts test.
                            folderImage = 10; //email folder
                        }
                    }
                    else
                    {
                        // Upper-casing makes the Contains tests below case-insensitive. Because
                        // Contains matches substrings, "IPF.Note.OutlookHomepage" becomes
                        // "IPF.NOTE.OUTLOOKHOMEPAGE" and is taken by the first email test.
                        string containerclass = folder.ContainerClass.ToUpper();
                        // Tests run in order and the first match wins, so a class containing both
                        // IPF.NOTE and another listed marker counts as email.
                        if (containerclass.Contains("IPF.NOTE") || containerclass.Contains("IPF.IMAP"))
                        {
                            //email folders
                            if (folder.DisplayName == "Drafts")
                            {
                                folderImage = 14; //draft images
                            }
                            else if (folder.DisplayName == "Deleted Items")
                            {
                                folderImage = 7;    //deleted images
                            }
                            else if (folder.DisplayName == "Inbox")
                            {
                                folderImage = 15; //inbox images
                            }
                            else if (folder.DisplayName == "Outbox")
                            {
                                folderImage = 19; //outbox images
                            }
                            else if (folder.DisplayName == "Sent Items")
                            {
                                folderImage = 17; //sent images
                            }
                            else if (folder.DisplayName == "Junk E-mail")
                            {
                                folderImage = 18; //junk images
                            }
                            else
                            {
                                folderImage = 8; //email folder
                            }
                        }
                        else if (containerclass.Contains("IPF.CONTACT"))
                        {
                            folderImage = 6; //contact images
                        }
                        else if (containerclass.Contains("IPF.APPOINTMENT"))
                        {
                            folderImage = 5; //calender images
                        }
                        else if (containerclass.Contains("IPF.TASK"))
                        {
                            folderImage = 12; //task images
                        }
                        else if (containerclass.Contains("IPF.JOURNAL"))
                        {
                            folderImage = 11; //journal images
                        }
                        else if (containerclass.Contains("IPF.STICKYNOTE"))
                        {
                            // Both arms assign 16, so every sticky-note folder gets 16 whatever
                            // its name.
                            if (folder.DisplayName == "Notes")
                            {
                                folderImage = 16; //notes images
                            }
                            else
                            {
                                folderImage = 16; //notes images
                            }
                        }
                        else
                        {
                            // Any non-empty class matching none of the markers above, for example
                            // one containing only "IPF.", ends here with 10.
                            folderImage = 10; //email folder
                        }
                    }
                }
                else
                {
                    // The cast throws for any item that is not an RDOFolder, including a
                    // FolderInfo passed with a type other than "pst"; the method then returns 0.
                    RDOFolder folder = (RDOFolder)item;
                    // This path reads the folder's default message class, which uses IPM markers
                    // instead of the IPF markers of the PST path. A null value throws on ToUpper
                    // and the method returns 0.
                    string containerclass = folder.DefaultMessageClass.ToUpper();
                    string DisplayName = folder.Name;

                    if (containerclass.Contains("IPM.NOTE") || containerclass.Contains("IPM.IMAP"))
                    {
                        //email folders
                        if (folder.Name == "Sent" || folder.Name == "Sent Items")
                        {
                            folderImage = 17; //sent images
                        }
                        else if (folder.Name == "Trash" || folder.Name == "Deleted Items")
                        {
                            folderImage = 7;    //deleted images
                        }
                        else if (folder.Name == "spam" || folder.Name == "Junk E-mail")
                        {
                            folderImage = 18; //junk images
                        }
                        else if (folder.Name == "Drafts")
                        {
                            folderImage = 14; //draft images
                        }
                        else if (folder.Name == "Inbox")
                        {
                            folderImage = 15; //inbox images
                        }
                        else if (folder.Name == "Outbox")
                        {
                            folderImage = 19; //outbox images
                        }
                        else
                        {
                            folderImage = 8; //email folder
                        }
                    }
                    else if (containerclass.Contains("IPM.CONTACT"))
                    {
                        folderImage = 6; //contact images
                    }
                    else if (containerclass.Contains("IPM.APPOINTMENT"))
                    {
                        folderImage = 5; //calender images
                    }
                    else if (containerclass.Contains("IPM.TASK"))
                    {
                        folderImage = 12; //task images
                    }
                    else if (containerclass.Contains("IPM.JOURNAL") || containerclass.Contains("IPM.ACTIVITY"))
                    {
                        folderImage = 11; //journal images
                    }
                    else if (containerclass.Contains("IPM.STICKYNOTE"))
                    {
                        folderImage = 16; //notes images
                    }
                    else
                    {
                        // Classes matching no IPM marker above get 10, the same value the PST path
                        // uses for unknown classes.
                        folderImage = 10; //email folder
                    }
                }
            }
            catch (System.Exception)
            {
            }

            // Exactly one value is produced per call, and no exception leaves the method.
            return folderImage;
        }

        /// <summary>
        /// Follows the same branch structure and first-match order as funToReturnImageType, but
        /// assigns view numbers. In the mail branches, Drafts, Outbox and Sent folders get 0, and
        /// Inbox, Deleted, Junk and other mail folders get 1.
        /// </summary>
        public int funToReturnViewType(dynamic item, string type) //returns custom view type for folders
        {
            // As in the image method, 0 is kept only if an exception occurs before any assignment.
            // 0 is also a real result for sent-style folders, so a caller cannot tell a failure
            // from a Sent folder by this value alone.
            int folderImage = 0;
            try
            {
                if (type == "pst")
                {
                    FolderInfo folder = (FolderInfo)item;

                    // As before, only an empty class takes this branch; a null class throws on
                    // ToUpper and returns 0.
                    if (folder.ContainerClass == "")
                    {
                        //email folders with no container class, its better to check displayname so some parent folders can get proper views
                        if (folder.DisplayName == "Deleted Items")
                        {
                            folderImage = 1;    //deleted view
                        }
                        else if (folder.DisplayName == "Inbox")
                        {
                            folderImage = 1; //inbox view
                        }
                        else if (folder.DisplayName == "Outbox")
                        {
                            folderImage = 0; //outbox view
                        }
                        else if (folder.DisplayName == "Sent Items")
                        {
                            folderImage = 0; //sent view
                        }
                        else if (folder.DisplayName == "Junk E-mail")
                        {
                            folderImage = 1; //junk view
                        }
                        else
                        {
                            // An unknown name with an empty class gets 1 here, the same as an
                            // unknown IPF.NOTE folder, unlike the image method where these two
                            // cases differ. A "Drafts" folder with an empty class also gets 1,
                            // because this list has no Drafts test.
                            folderImage = 1; //email folder
                        }
                    }
                    else
                    {
                        // Upper-casing and the substring tests work as in the image method, so
                        // "IPF.Note.OutlookHomepage" is treated as email and gets 1 unless its
                        // name matches a listed folder.
                        string containerclass = folder.ContainerClass.ToUpper();
                        if (containerclass.Contains("IPF.NOTE") || containerclass.Contains("IPF.IMAP"))
                        {
                            //email folders
                            if (folder.DisplayName == "Drafts")
                            {
                                folderImage = 0; //draft view
                            }
                            else if (folder.DisplayName == "Deleted Items")
                            {
                                folderImage = 1;    //deleted view
                            }
                            else if (folder.DisplayName == "Inbox")
                            {
                                folderImage = 1; //inbox view
                            }
                            else if (folder.DisplayName == "Outbox")
                            {
                                folderImage = 0; //outbox view
                            }
                            else if (folder.DisplayName == "Sent Items")
                            {
                                folderImage = 0; //sent view
                            }
                            else if (folder.DisplayName == "Junk E-mail")
                            {
                                folderImage = 1; //junk view
                            }
                            else
                            {
                                folderImage = 1; //email folder
                            }
                        }
                        else if (containerclass.Contains("IPF.CONTACT"))
                        {
                            // Non-mail classes get distinct view numbers: contacts 4, calendar 3,
                            // tasks 5, journal 2.
                            folderImage = 4; //contact view
                        }
                        else if (containerclass.Contains("IPF.APPOINTMENT"))
                        {
                            folderImage = 3; //calender view
                        }
                        else if (containerclass.Contains("IPF.TASK"))
                        {
                            folderImage = 5; //task view
                        }
                        else if (containerclass.Contains("IPF.JOURNAL"))
                        {
                            folderImage = 2; //journal view
                        }
                        else if (containerclass.Contains("IPF.STICKYNOTE"))
                        {
                            // Both arms assign 1, so sticky-note folders share the general email
                            // view number.
                            if (folder.DisplayName == "Notes")
                            {
                                folderImage = 1; //notes view
                            }
                            else
                            {
                                folderImage = 1; //notes view
                            }
                        }
                        else
                        {
                            // Unrecognised non-empty classes get view number 1.
                            folderImage = 1; //email folder
                        }
                    }
                }
                else
                {
                    // The RDOFolder cast and its DefaultMessageClass read behave as in the image
                    // method: a wrong type or null class gives 0 through the catch.
                    RDOFolder folder = (RDOFolder)item;
                    string containerclass = folder.DefaultMessageClass.ToUpper();
                    string DisplayName = folder.Name;

                    if (containerclass.Contains("IPM.NOTE") || containerclass.Contains("IPM.IMAP"))
                    {
                        //email folders
                        if (folder.Name == "Sent" || folder.Name == "Sent Items")
                        {
                            folderImage = 0; //sent view
                        }
                        else if (folder.Name == "Trash" || folder.Name == "Deleted Items")
                        {
                            folderImage = 1;    //deleted view
                        }
                        else if (folder.Name == "spam" || folder.Name == "Junk E-mail")
                        {
                            folderImage = 1; //junk view
                        }
                        else if (folder.Name == "Drafts")
                        {
                            folderImage = 0; //draft view
                        }
                        else if (folder.Name == "Inbox")
                        {
                            folderImage = 1; //inbox view
                        }
                        else if (folder.Name == "Outbox")
                        {
                            folderImage = 0; //outbox view
                        }
                        else
                        {
                            folderImage = 1; //email folder
                        }
                    }
                    else if (containerclass.Contains("IPM.CONTACT"))
                    {
                        folderImage = 4; //contact view
                    }
                    else if (containerclass.Contains("IPM.APPOINTMENT"))
                    {
                        folderImage = 3; //calender view
                    }
                    else if (containerclass.Contains("IPM.TASK"))
                    {
                        folderImage = 5; //task view
                    }
                    else if (containerclass.Contains("IPM.JOURNAL") || containerclass.Contains("IPM.ACTIVITY"))
                    {
                        // Activity classes share the journal view number 2, in line with the image
                        // method's grouping.
                        folderImage = 2; //journal view
                    }
                    else if (containerclass.Contains("IPM.STICKYNOTE"))
                    {
                        folderImage = 1; //notes view
                    }
                    else
                    {
                        // Unknown IPM classes get view number 1, the same as the PST path's
                        // fallback.
                        folderImage = 1; //email folder
                    }
                }
            }
            catch (System.Exception)
            {
            }

            // Returns the single view number chosen by the first matching test, or 0 after an
            // exception.
            return folderImage;
        }
    }
}
