using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;

namespace BelsaNor
{
    // Sets the licence state and runs the main window. There is no licence key: the program runs as the trial.
    public class CForLaunchUp
    {
        public static bool m_bFreeVersion = true;
        public static bool m_bExpiredVersion = false;
        public static long m_nTotalFile = 0;
        public static long m_nTotalSize = 0;
        public static List<string> m_UsedFiles = new List<string>();
        public static long m_UsedSize = 0;

        public CForLaunchUp()
        {
            m_bFreeVersion = true;
            funToReadUsage();
            Application.Run(new MainFormCustom());
        }

        internal static string funToIV()
        {
            return "EV7q2LxN0cWd4TzA";
        }

        internal static string funToAESKEY()
        {
            return "Qm3fP8sKx1Rv6YbN0hJt2Wc9Ld5Ug7Ze";
        }

        // Reads back the usage records (v11: used stores, v12: used bytes) that the export and extract jobs write.
        internal static void funToReadUsage()
        {
            m_UsedFiles = new List<string>();
            m_UsedSize = 0;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\KERNELC6BA-753A-7W6S-543H-EMLECA90FDEVK0102"))
            {
                string v11 = key?.GetValue("v11") as string;
                string v12 = key?.GetValue("v12") as string;
                if (!string.IsNullOrEmpty(v11))
                {
                    foreach (string part in AesOperation.Decrypt(v11, funToIV(), funToAESKEY()).Split('_'))
                    {
                        m_UsedFiles.Add(AesOperation.Decrypt(part, funToIV(), funToAESKEY()));
                    }
                }
                if (!string.IsNullOrEmpty(v12))
                {
                    m_UsedSize = long.Parse(AesOperation.Decrypt(v12, funToIV(), funToAESKEY()));
                }
            }
        }
    }
}
