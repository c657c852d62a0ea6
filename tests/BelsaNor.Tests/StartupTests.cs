/*
 * Checks the program's startup and its usage records. The first test constructs the launcher,
 * which runs the application; an Application.Idle handler waits for the main form, records the
 * free-version flag and every nested control type, and closes the form so the constructor can
 * return. The second test writes AES-encrypted values into a registry key under the current user,
 * checks that funToReadUsage decodes them, and then removes the key.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using NUnit.Framework;

namespace BelsaNor.Tests
{
    public class StartupTests
    {
        [Test, Apartment(ApartmentState.STA)]
        public void StartRunsTheTrialAndOpensTheMainWindow()
        {
            string[] controls = null;
            bool freeVersion = false;
            EventHandler idle = null;
            // Idle fires repeatedly, so the handler returns until the main form exists and then
            // unsubscribes to act only once.
            idle = (s, e) =>
            {
                Form main = Application.OpenForms.OfType<MainFormCustom>().FirstOrDefault();
                if (main == null) return;
                Application.Idle -= idle;
                freeVersion = CForLaunchUp.m_bFreeVersion;
                // Values are copied into locals because the assertions run only after the
                // constructor returns.
                controls = Descendants(main).Select(c => c.GetType().Name).ToArray();
                main.Close();
            };
            Application.Idle += idle;
            new CForLaunchUp();
            Assert.That(freeVersion, Is.True);
            Assert.That(controls, Does.Contain("TriStateTreeView").And.Contain("DataGridView").And.Contain("WebBrowser").And.Contain("MenuStrip"));
        }

        [Test]
        public void UsageRecordsWrittenByTheJobsAreReadBack()
        {
            const string keyPath = "SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102";
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
            {
                // The program's own IV and key are used so that funToReadUsage can decrypt these
                // values.
                string iv = CForLaunchUp.funToIV(), aesKey = CForLaunchUp.funToAESKEY();
                // Each file name is encrypted separately, the results are joined with "_", and the
                // joined string is encrypted again before being stored as v11.
                string joined = AesOperation.Encrypt("store-a", iv, aesKey) + "_" + AesOperation.Encrypt("store-b", iv, aesKey);
                key.SetValue("v11", AesOperation.Encrypt(joined, iv, aesKey));
                // The size is stored as encrypted text and is expected back as the number 4096.
                key.SetValue("v12", AesOperation.Encrypt("4096", iv, aesKey));
            }
            try
            {
                CForLaunchUp.funToReadUsage();
                Assert.That(CForLaunchUp.m_UsedFiles, Is.EqualTo(new[] { "store-a", "store-b" }));
                Assert.That(CForLaunchUp.m_UsedSize, Is.EqualTo(4096));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(keyPath);
                // Reading again after the key is deleted refreshes the static usage fields, so the
                // test values do not carry over to later tests.
                CForLaunchUp.funToReadUsage();
            }
        }

        /// <summary>
        /// Walks the control tree depth-first, yielding each control before its children.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Control> Descendants(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in Descendants(c)) yield return d;
            }
        }
    }
}
