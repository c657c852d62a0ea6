#pragma warning disable 1591

namespace BelsaNor
{
    using System.Windows.Forms;

    public partial class MigrationLevel: Form
    {


    }
}
#pragma warning restore 1591
