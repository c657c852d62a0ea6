/*
 * Starts the Windows Forms application as a single instance. A global named mutex, keyed on the
 * entry assembly's Guid attribute, makes a second copy return at once. The copy that gets the
 * mutex loads the embedded license text into the Aspose Email, Cells and Words libraries, then
 * constructs CForLaunchUp while still holding the mutex. A license failure shows an error box and
 * startup continues; any other failure shows the same box and ends Main.
 */
#pragma warning disable 1591

namespace BelsaNor
{
    using System;
    using System.Windows.Forms;

    internal static class Program
    {
         /// <summary>
         /// License XML that Main turns into UTF-8 bytes and passes to each of the three Aspose
         /// License objects.
         /// </summary>
         const string strLicense = "<?xml version=\"1.0\"?>\n<License>\n <Data>\n    <LicensedTo>Sample Licensee Ltd</LicensedTo>\n    <EmailTo>licensee@licensee.example</EmailTo>\n    <LicenseType>Developer OEM</LicenseType>\n    <LicenseNote>One Developer And Unlimited Deployment Locations</LicenseNote>\n    <OrderID>ORDER_ID_PLACEHOLDER</OrderID>\n    <UserID>USER_ID_PLACEHOLDER</UserID>\n    <OEM>This is a redistributable license</OEM>\n    <Products>\n      <Product>Aspose.Total for .NET</Product>\n    </Products>\n    <EditionType>Professional</EditionType>\n    <SerialNumber>SERIAL_NUMBER_PLACEHOLDER</SerialNumber>\n    <SubscriptionExpiry>20211221</SubscriptionExpiry>\n    <LicenseVersion>3.0</LicenseVersion>\n    <LicenseInstructions>https://purchase.aspose.com/policies/use-license</LicenseInstructions>\n  </Data>\n<Signature>SIGNATURE_PLACEHOLDER</Signature>\n</License>";
        /// <summary>
        /// Main entry point of the application.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            try
            {
                // Both calls must come before any window is created, or
                // SetCompatibleTextRenderingDefault throws.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // If the entry assembly has no Guid attribute, GetValue(0) throws, and the outer
                // catch reports it.
                string appGuid = ((System.Runtime.InteropServices.GuidAttribute)System.Reflection.Assembly.GetEntryAssembly().GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), false).GetValue(0)).Value.ToString();
                // The "Global\" prefix makes the name visible to every session on the machine.
                using (System.Threading.Mutex mutex = new System.Threading.Mutex(false, "Global\\" + appGuid))
                {
                    // A zero timeout only tests the mutex; false means another process holds it,
                    // so this copy exits silently.
                    if (!mutex.WaitOne(0, false))
                    {
                        return;
                    }
                    try
                    {
                        // Each SetLicense call gets its own stream over the same bytes, so each
                        // one reads from position zero.
                        byte[] bytelicenseText = System.Text.Encoding.UTF8.GetBytes(strLicense);
                        System.IO.MemoryStream sw = new System.IO.MemoryStream(bytelicenseText);
                        System.IO.MemoryStream sw1 = new System.IO.MemoryStream(bytelicenseText);
                        System.IO.MemoryStream sw2 = new System.IO.MemoryStream(bytelicenseText);

                        Aspose.Email.License obj_aspose_license = new Aspose.Email.License();
                        obj_aspose_license.SetLicense(sw);
                        Aspose.Cells.License obj_cell_license = new Aspose.Cells.License();
                        obj_cell_license.SetLicense(sw1);
                        Aspose.Words.License obj_word_license = new Aspose.Words.License();
                        obj_word_license.SetLicense(sw2);
                    }
                    catch (Exception ex)
                    {
                        // Errors are shown but not rethrown, so the app still launches.
                        TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    // The mutex is held until this constructor returns.
                    CForLaunchUp objCForLaunchUp = new CForLaunchUp();
                    mutex.ReleaseMutex();
                }
            }
            catch (Exception ex)
            {
                // Catches failures from the Guid lookup, the mutex, or CForLaunchUp, and shows
                // them with the same caption.
                TopMostMessageBox.Show(ex.Message, "Kernel EML Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
#pragma warning restore 1591
