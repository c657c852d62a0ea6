/*
 * Declares the form's shared state as public static fields, so all instances of the form and other
 * code in the assembly share one copy of each value. Strings start empty and the session, nodes
 * and selected-row collection start null, so they need assigning before use.
 */
using Aspose.Email;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using Redemption;
using System.Collections.Generic;
using System.Security.Authentication;
using System.Windows.Forms;

namespace BelsaNor
{
    public partial class MainFormCustom : Form
    {
        #region Public Variables
        public static bool m_BoolWait = true;
        public static string m_ViewType = "";
        public static string m_TempDirectory = "";
        public static string m_ViewFolder = "";
        public static string m_ViewRootID = "";
        public static string m_ViewStoreID = "";
        public static string m_ViewFile = "";
        public static string m_MigBool = "";
        public static string m_MainPath = "";
        /// <summary>
        /// Both tree node lists start null, unlike m_msgList, so they must be created before items
        /// are added.
        /// </summary>
        public static List<TreeNode> m_List = null;
        public static List<TreeNode> m_ListRoot = null;
        public static RDOSession m_NS = null;
        public static TreeNode m_ToremoveNode = null;
        public static string m_Choosed = "";
        public static bool m_BoolFilter = false, m_boolForFrontNotification = false;
        public static string m_ChoosedProfile = "";
        public static bool m_CheckUncheck = false;
        public static List<MailMessage> m_msgList = new List<MailMessage>();
        public static TreeNode m_ViewNode = null;
        public static int ICheck = 0;
        public static bool m_ErrorCode = false;
        public static bool m_ResetFilter = false;
        public static bool m_ToStoThread = false, m_boolRemoving = false;
        public static string m_logFilePath = "";
        public static DataGridViewSelectedRowCollection m_DGV_Selected = null;

        #endregion

        /// <summary>
        /// Explicit values 0 to 3 fix each side's integer value, so casts to and from int stay
        /// stable.
        /// </summary>
        private enum TaskBarLocation
        {
            TOP = 0,
            BOTTOM = 1,
            LEFT = 2,
            RIGHT = 3,
        }
    }
}
