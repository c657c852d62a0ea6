// Stand-in for Aspose.Cells (paid, not to be had here): only the licence class the program calls.
// The licence check stays in force: SetLicense always refuses.
using System;
using System.IO;

namespace Aspose.Cells
{
    public class License
    {
        public void SetLicense(Stream stream)
        {
            throw new InvalidOperationException("Aspose.Cells licence refused: this build has no licence.");
        }
    }
}
