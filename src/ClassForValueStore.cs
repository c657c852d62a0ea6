/*
 * Keeps the filter choices in static fields, so they last for the whole process and every reader
 * sees the last values written, with no instance to create or pass around.
 */
using System;

namespace BelsaNor
{
    // Filter settings chosen in the Filter* dialogs, read by the FunToCheckFilter* methods of MainFormCustom.
    public static class ClassForValueStore
    {
        /// <summary>
        /// Starts as "New"; the string fields start empty.
        /// </summary>
        public static string M_FilterStatus = "New";
        public static string strviewFilterFrom = "", strviewFilterTo = "", strviewFilterCC = "", strviewFilterBCC = "", strviewFilterSubject = "", strviewFilterBody = "";
        /// <summary>
        /// Bool fields left unset start false, and the DateTime fields below start at
        /// DateTime.MinValue.
        /// </summary>
        public static bool boolviewFilterFrom, boolviewFilterTo, boolviewFilterCC, boolviewFilterBCC, boolviewFilterSubject, boolviewFilterBody;
        public static bool boolviewFilterReadUnread, boolviewFilterRead, boolviewFilterUnread;
        public static bool boolviewFilterAttachment, boolviewFilterHasAttachment, boolviewFilterNoAttachment;
        public static bool boolviewFilterDate, boolviewFilterDateFrom, boolviewFilterDateTo;
        public static bool boolviewFilterReccurence, boolviewFilterRecursive, boolviewFilterNRecursive;
        public static bool boolviewFilterSDate, boolviewFilterSDateFrom, boolviewFilterSDateTo;
        public static bool boolviewFilterEDate, boolviewFilterEDateFrom, boolviewFilterEDateTo;
        public static DateTime dtViewFilterFrom, dtViewFilterTo, dtViewFilterSDFrom, dtViewFilterSDTo, dtViewFilterEDFrom, dtViewFilterEDTo;
    }
}
