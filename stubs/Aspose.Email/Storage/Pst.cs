// Stands in for Aspose.Email's PST/OST store (paid, not to be had here; no served package reads or writes PST). A .pst or .ost
// here is a plain ZIP archive (System.IO.Compression):
//   .store               the store's display name (UTF-8 text; without it: the file name)
//   .folder              the root folder: display name on line 1 ("Top of Personal Folders" without it), container class on line 2
//   Inbox/               each folder is a directory, nested as the folders are (the root folder is the top of the archive)
//   Inbox/.folder        its display name and container class, as above (without it: the directory name and no class)
//   Inbox/000001.msg     its messages, one Outlook .msg each (written and read by MapiMessage), in entry-name order
// Other entries are ignored. Entry ids are the hex of the UTF-8 of "/" + a folder's directory ("/Inbox/"), or of a message's
// entry name ("Inbox/000001.msg"). A new store is written as it grows (messages at once, .folder and .store at Dispose); a
// store opened with FromFile reads the file and, if it was changed, writes it anew at Dispose.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Aspose.Email.Mapi;
using Aspose.Email.Tools.Search;

namespace Aspose.Email.Storage.Pst
{
    /// <summary>
    /// Imitates Aspose.Email's PersonalStorage, MessageStore and FolderInfo over a ZIP archive.
    /// Create ignores its FileFormatVersion argument and writes the same layout for Ansi and
    /// Unicode, whereas Aspose.Email writes a PST in the chosen format.
    /// </summary>
    public enum FileFormatVersion { Ansi, Unicode }

    public class PersonalStorage : IDisposable
    {
        readonly string path;
        readonly bool writable;
        ZipArchive reader, writer;
        readonly Dictionary<string, ZipArchiveEntry> entries = new Dictionary<string, ZipArchiveEntry>();
        readonly Dictionary<string, byte[]> added = new Dictionary<string, byte[]>();
        readonly Dictionary<string, FolderInfo> folders = new Dictionary<string, FolderInfo>();
        bool changed;

        PersonalStorage(string path, bool writable)
        {
            this.path = path; this.writable = writable;
            folders[""] = RootFolder = new FolderInfo(this, null, "", "Top of Personal Folders");
            Store = new MessageStore(this, Path.GetFileNameWithoutExtension(path.Replace('\\', '/')));
        }

        public static PersonalStorage Create(string fileName, FileFormatVersion version)
        {
            var pst = new PersonalStorage(fileName, true);
            pst.writer = new ZipArchive(new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read), ZipArchiveMode.Create);
            return pst;
        }

        public static PersonalStorage FromFile(string fileName) => FromFile(fileName, true);

        public static PersonalStorage FromFile(string fileName, bool writable)
        {
            var pst = new PersonalStorage(fileName, writable);
            var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            try { pst.reader = new ZipArchive(fs, ZipArchiveMode.Read); }
            catch (InvalidDataException) { fs.Dispose(); throw new InvalidDataException(fileName + " is not a store of this PST stand-in (a ZIP archive)."); }
            foreach (ZipArchiveEntry e in pst.reader.Entries)
            {
                string name = e.FullName.Replace('\\', '/').TrimStart('/'), dir = name.Substring(0, name.LastIndexOf('/') + 1), file = name.Substring(dir.Length);
                FolderInfo f = pst.Folder(dir);
                if (file == ".folder")
                {
                    string[] lines = pst.Text(e).Split('\n');
                    if (lines[0].Trim().Length > 0) f.DisplayName = lines[0].Trim();
                    f.ContainerClass = lines.Length > 1 ? lines[1].Trim() : "";
                }
                else if (file == ".store" && dir == "") pst.Store.DisplayName = pst.Text(e).Trim();
                else if (file.EndsWith(".msg", StringComparison.OrdinalIgnoreCase)) { pst.entries[name] = e; f.Messages.Add(name); }
            }
            foreach (FolderInfo f in pst.folders.Values) f.Messages.Sort(StringComparer.Ordinal);
            return pst;
        }

        public FolderInfo RootFolder { get; }
        public MessageStore Store { get; }

        public FolderInfo GetFolderById(string entryId) =>
            TryToGetFolderById(entryId, out FolderInfo f) ? f : throw new ArgumentException("No folder with the entry id " + entryId);

        public bool TryToGetFolderById(string entryId, out FolderInfo folder)
        {
            folder = null;
            string s = Unhex(entryId);
            return s != null && s.StartsWith("/") && folders.TryGetValue(s.Substring(1), out folder);
        }

        public MapiMessage ExtractMessage(MessageInfo messageInfo) => Load(messageInfo.Name);
        public MapiMessage ExtractMessage(string entryId) => Load(Unhex(entryId) ?? "");
        public MapiAttachmentCollection ExtractAttachments(MessageInfo messageInfo) => ExtractMessage(messageInfo).Attachments;
        public MapiAttachmentCollection ExtractAttachments(string entryId) => ExtractMessage(entryId).Attachments;

        public void Dispose()
        {
            if (writer != null) { WriteIndex(writer); writer.Dispose(); writer = null; }
            if (reader == null) return;
            string tmp = path + ".tmp";
            if (changed)
                using (var z = new ZipArchive(File.Create(tmp), ZipArchiveMode.Create))
                {
                    foreach (FolderInfo f in folders.Values)
                    {
                        if (f.Dir.Length > 0) z.CreateEntry(f.Dir);
                        foreach (string m in f.Messages)
                            using (Stream s = Open(m), d = z.CreateEntry(m).Open()) s.CopyTo(d);
                    }
                    WriteIndex(z);
                }
            reader.Dispose(); reader = null;
            if (changed) { File.Delete(path); File.Move(tmp, path); }
        }

        internal static string Hex(string s) => BitConverter.ToString(Encoding.UTF8.GetBytes(s)).Replace("-", "");

        static string Unhex(string id)
        {
            if (id == null || id.Length % 2 != 0) return null;
            var b = new byte[id.Length / 2];
            for (int i = 0; i < b.Length; i++)
                if (!byte.TryParse(id.Substring(2 * i, 2), NumberStyles.AllowHexSpecifier, null, out b[i])) return null;
            return Encoding.UTF8.GetString(b);
        }

        internal void Change()
        {
            if (!writable) throw new InvalidOperationException(path + " is open for reading only.");
            changed = true;
        }

        // The folder of a directory ("Inbox/Sub/"), made with its parents when the archive names it first.
        FolderInfo Folder(string dir)
        {
            if (folders.TryGetValue(dir, out FolderInfo f)) return f;
            string up = dir.Substring(0, dir.LastIndexOf('/', dir.Length - 2) + 1);
            FolderInfo parent = Folder(up);
            parent.Subs.Add(f = folders[dir] = new FolderInfo(this, parent, dir, dir.Substring(up.Length, dir.Length - up.Length - 1)));
            return f;
        }

        internal FolderInfo NewFolder(FolderInfo parent, string name, string containerClass)
        {
            Change();
            string safe = new string(name.Select(c => c < ' ' || "/\\:*?\"<>|".IndexOf(c) >= 0 ? '_' : c).ToArray()).Trim().TrimEnd('.');
            string dir = parent.Dir + (safe = safe.Length == 0 ? "_" : safe);
            for (int i = 2; folders.ContainsKey(dir + "/"); i++) dir = parent.Dir + safe + " (" + i + ")";
            FolderInfo f = Folder(dir + "/");
            f.DisplayName = name; f.ContainerClass = containerClass ?? "";
            writer?.CreateEntry(f.Dir);
            return f;
        }

        internal string AddMessage(FolderInfo f, MapiMessage message)
        {
            Change();
            var ms = new MemoryStream();
            message.Save(ms, SaveOptions.DefaultMsgUnicode);
            string name;
            int n = f.Messages.Count;
            do name = f.Dir + (++n).ToString("D6") + ".msg"; while (entries.ContainsKey(name) || added.ContainsKey(name));
            if (writer == null) added[name] = ms.ToArray();
            else using (Stream d = writer.CreateEntry(name).Open()) ms.WriteTo(d);
            f.Messages.Add(name);
            return Hex(name);
        }

        internal MapiMessage Load(string name)
        {
            using (Stream s = Open(name)) return MapiMessage.Load(s);
        }

        Stream Open(string name)
        {
            if (added.TryGetValue(name, out byte[] b)) return new MemoryStream(b, false);
            if (entries.TryGetValue(name, out ZipArchiveEntry e)) return e.Open();
            // In a store made by Create, added messages go straight into the archive being written
            // and are not kept in memory. Extracting them therefore fails until the store is
            // disposed and opened again, unlike Aspose.Email, which reads them back at once.
            throw new ArgumentException(writer != null ? "Messages of a store being created cannot be read before it is closed." : "No message with the entry id " + Hex(name));
        }

        string Text(ZipArchiveEntry e)
        {
            using (var r = new StreamReader(e.Open(), Encoding.UTF8)) return r.ReadToEnd();
        }

        void WriteIndex(ZipArchive z)
        {
            foreach (FolderInfo f in folders.Values)
                using (var w = new StreamWriter(z.CreateEntry(f.Dir + ".folder").Open(), new UTF8Encoding(false)))
                    w.Write(f.DisplayName + "\n" + f.ContainerClass + "\n");
            using (var w = new StreamWriter(z.CreateEntry(".store").Open(), new UTF8Encoding(false))) w.Write(Store.DisplayName);
        }
    }

    public class MessageStore
    {
        readonly PersonalStorage pst;
        internal MessageStore(PersonalStorage pst, string displayName) { this.pst = pst; DisplayName = displayName; }
        public string DisplayName { get; internal set; }
        public void ChangeDisplayName(string displayName) { pst.Change(); DisplayName = displayName; }
    }

    public class FolderInfo
    {
        readonly PersonalStorage pst;
        readonly FolderInfo parent;
        internal readonly string Dir;
        internal readonly List<FolderInfo> Subs = new List<FolderInfo>();
        internal readonly List<string> Messages = new List<string>();

        internal FolderInfo(PersonalStorage pst, FolderInfo parent, string dir, string displayName)
        {
            this.pst = pst; this.parent = parent; Dir = dir; DisplayName = displayName;
        }

        public string DisplayName { get; internal set; }
        public string ContainerClass { get; internal set; } = "";
        public string EntryIdString => PersonalStorage.Hex("/" + Dir);
        public int ContentCount => Messages.Count;
        public bool HasSubFolders => Subs.Count > 0;

        // With createHierarchy, name is a '\'-separated path: each missing level is made, existing ones are reused.
        public FolderInfo AddSubFolder(string name, bool createHierarchy)
        {
            if (!createHierarchy) return AddSubFolder(name, "");
            FolderInfo f = this;
            foreach (string part in name.Split('\\'))
                if (part.Length > 0) f = f.AddSubFolder(part, "");
            return f;
        }

        public FolderInfo AddSubFolder(string name, string containerClass) => GetSubFolder(name) ?? pst.NewFolder(this, name, containerClass);
        public FolderInfo GetSubFolder(string name) => Subs.Find(f => string.Equals(f.DisplayName, name, StringComparison.OrdinalIgnoreCase));

        public FolderInfoCollection GetSubFolders()
        {
            var c = new FolderInfoCollection();
            c.AddRange(Subs);
            return c;
        }

        public MessageInfoCollection GetContents() => GetContents(0, Messages.Count);

        public MessageInfoCollection GetContents(int startIndex, int count)
        {
            var c = new MessageInfoCollection();
            for (int i = Math.Max(startIndex, 0); i < Messages.Count && i - startIndex < count; i++) c.Add(new MessageInfo(pst, Messages[i], null));
            return c;
        }

        public MessageInfoCollection GetContents(MailQuery query)
        {
            var c = new MessageInfoCollection();
            foreach (string name in Messages)
            {
                MapiMessage m = pst.Load(name);
                if (query.Matches(m)) c.Add(new MessageInfo(pst, name, m));
            }
            return c;
        }

        public string AddMessage(MapiMessage message) => pst.AddMessage(this, message);

        // The display names below the root folder, each after a '\' ("\Inbox\Projects"); the root's own path is "".
        public string RetrieveFullPath() => parent == null ? "" : parent.RetrieveFullPath() + "\\" + DisplayName;

        public void ChangeContainerClass(string containerClass) { pst.Change(); ContainerClass = containerClass ?? ""; }
    }

    public class FolderInfoCollection : List<FolderInfo> { }

    // Subject and MessageClass are read from the message itself when first asked for.
    public class MessageInfo
    {
        readonly PersonalStorage pst;
        internal readonly string Name;
        string messageClass, subject;

        internal MessageInfo(PersonalStorage pst, string name, MapiMessage message)
        {
            this.pst = pst; Name = name;
            if (message != null) { messageClass = message.MessageClass; subject = message.Subject; }
        }

        public string EntryIdString => PersonalStorage.Hex(Name);
        public string MessageClass { get { Read(); return messageClass; } }
        public string Subject { get { Read(); return subject; } }

        void Read()
        {
            if (messageClass != null) return;
            MapiMessage m = pst.Load(Name);
            messageClass = m.MessageClass; subject = m.Subject;
        }
    }

    public class MessageInfoCollection : List<MessageInfo> { }

    public class PersonalStorageQueryBuilder : MailQueryBuilder
    {
        public void HasFlags(MapiMessageFlags flags) => Add(m => (m.Flags & flags) == flags);
        public void HasNoFlags(MapiMessageFlags flags) => Add(m => (m.Flags & flags) == 0);
    }
}
