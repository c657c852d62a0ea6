/*
 * Part of the export form, giving it a path helper that ignores its argument.
 */
using Aspose.Cells;
using Aspose.Email;
using Aspose.Words;
using Microsoft.Win32;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace BelsaNor
{
    public partial class Export_Operation : Form
    {
        public string funToReturnExtendedPath(String strPath)
        {
            // Any input, including null, yields an empty string.
            return "";
        }
    }
}
