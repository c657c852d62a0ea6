// Stand-in for Aspose.Words (paid, not to be had here): the licence class the program calls.
// The licence check stays in force: SetLicense always refuses.
using System;
using System.IO;

namespace Aspose.Words
{
    public class License
    {
        public void SetLicense(Stream stream)
        {
            throw new InvalidOperationException("Aspose.Words licence refused: this build has no licence.");
        }
    }
}
