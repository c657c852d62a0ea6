/*
 * Returns an empty string for every input path; the argument is never read.
 */
using System.Windows.Forms;
using Aspose.Words;
using Aspose.Email;

namespace BelsaNor
{
    public partial class Export_Operation_Selected : Form
    {
        public string funToReturnExtendedPath(string strPath)
        {
            return "";
        }
    }
}
