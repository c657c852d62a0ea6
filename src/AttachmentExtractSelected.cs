using System.Windows.Forms;

namespace BelsaNor
{
    // Opener of the selected-rows attachment extraction; MigrationLevel reads only whether to open the output folder when done.
    public partial class AttachmentExtractSelected : Form
    {
        public static bool m_BoolFolderOpen = false;
    }
}
