// Stands in for Redemption's RDOSession and RDOStore (Outlook is a host program, not to be had here): profiles are the
// sub-folders of one folder (environment variable BELSANOR_OUTLOOK_PROFILES, default %APPDATA%\OutlookProfiles), and each
// .pst file in a profile is a store, opened with the Aspose.Email replacement's PersonalStorage.
using System;
using System.IO;
using System.Linq;
using Aspose.Email.Storage.Pst;

namespace Redemption
{
    public class RDOSession
    {
        public static string ProfilesFolder
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("BELSANOR_OUTLOOK_PROFILES");
                return string.IsNullOrEmpty(dir) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "OutlookProfiles") : dir;
            }
        }

        public static string[] Profiles => Directory.Exists(ProfilesFolder) ? Directory.GetDirectories(ProfilesFolder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToArray() : new string[0];

        public RDOStores Stores { get; private set; }
        public bool LoggedOn => Stores != null;

        public void Logon(object ProfileName = null, object Password = null, object ShowDialog = null, object NewSession = null, object ParentWindowHandle = null, object NoMailIntegration = null)
        {
            // Only ProfileName is read in this stub; the password, dialog, session, window and
            // mail-integration arguments are ignored, whereas Redemption hands them to the MAPI
            // logon.
            string name = ProfileName as string ?? Profiles.FirstOrDefault();
            string dir = string.IsNullOrEmpty(name) ? null : Path.Combine(ProfilesFolder, name);
            if (dir == null || !Directory.Exists(dir))
                throw new InvalidOperationException("Outlook profile \"" + name + "\" not found in " + ProfilesFolder);
            Logoff();
            Stores = new RDOStores(Directory.GetFiles(dir, "*.pst").OrderBy(f => f, StringComparer.OrdinalIgnoreCase).Select(f => new RDOStore(f)).ToList());
        }

        public void Logoff()
        {
            if (Stores != null)
                foreach (RDOStore s in Stores) s.Close();
            Stores = null;
        }

        public RDOStore GetStoreFromID(string EntryID, object Flags = null)
        {
            if (Stores == null) throw new InvalidOperationException("Not logged on to an Outlook profile.");
            return Stores.Cast<RDOStore>().FirstOrDefault(s => s.EntryID == EntryID) ?? throw new ArgumentException("No store with this entry id in the profile.");
        }
    }

    // A store's EntryID is its file path; a folder's EntryID is the path of 1-based sub-folder positions from the root ("0.2.1").
    public class RDOStore
    {
        readonly string file;
        PersonalStorage pst;

        internal RDOStore(string file) { this.file = Path.GetFullPath(file); }
        internal PersonalStorage Pst => pst ?? (pst = PersonalStorage.FromFile(file));
        internal void Close() { pst?.Dispose(); pst = null; }

        public string EntryID => file;
        public string Name
        {
            get
            {
                string n = Pst.Store.DisplayName;
                return string.IsNullOrEmpty(n) ? Path.GetFileNameWithoutExtension(file) : n;
            }
        }
        public RDOFolder RootFolder => new RDOFolder(this, Pst.RootFolder, "0");

        public RDOFolder GetFolderFromID(string EntryIDFolder, object Flags = null)
        {
            string[] parts = (EntryIDFolder ?? "").Split('.');
            if (parts[0] != "0") throw new ArgumentException("Not a folder entry id of this store: " + EntryIDFolder);
            FolderInfo f = Pst.RootFolder;
            for (int i = 1; i < parts.Length; i++)
                f = f.GetSubFolders()[int.Parse(parts[i]) - 1];
            return new RDOFolder(this, f, EntryIDFolder);
        }

        public RDOMail GetMessageFromID(string EntryIDMessage, object Flags = null) => RDOMail.From(Pst.ExtractMessage(EntryIDMessage), EntryIDMessage);
    }
}
