// Stands in for Aspose.Email's OLM reader (paid, not to be had here). An .olm here is a plain ZIP archive
// (System.IO.Compression): each directory is a folder, named as the directory and nested as the directories are (the top-level
// directories are the top folders), and each .eml entry in a directory is a message of that folder (RFC 822, read by
// MailMessage), in entry-name order. Other entries are ignored. Example: Inbox/1.eml, Inbox/Projects/2.eml, Sent Items/3.eml.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Aspose.Email.Mapi;

namespace Aspose.Email.Storage.Olm
{
    public class OlmStorage : IDisposable
    {
        ZipArchive zip;
        readonly OlmFolder root = new OlmFolder("");

        public static OlmStorage FromFile(string fileName)
        {
            var olm = new OlmStorage();
            var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            try { olm.zip = new ZipArchive(fs, ZipArchiveMode.Read); }
            catch (InvalidDataException) { fs.Dispose(); throw new InvalidDataException(fileName + " is not a file of this OLM stand-in (a ZIP archive)."); }
            foreach (ZipArchiveEntry e in olm.zip.Entries)
            {
                string[] parts = e.FullName.Replace('\\', '/').Split('/');
                OlmFolder f = olm.root;
                for (int i = 0; i < parts.Length - 1; i++)
                    if (parts[i].Length > 0) f = f.GetSubFolder(parts[i], false) ?? f.Add(new OlmFolder(parts[i]));
                if (f != olm.root && parts[parts.Length - 1].EndsWith(".eml", StringComparison.OrdinalIgnoreCase))
                    f.Messages.Add(new OlmMessageInfo(olm, e.FullName));
            }
            olm.root.Sort();
            return olm;
        }

        public List<OlmFolder> GetFolders() => root.SubFolders;

        // A top folder by name, or a folder by its path of names separated by '\' or '/'.
        public OlmFolder GetFolder(string name, bool ignoreCase) => root.GetSubFolder(name, ignoreCase);

        public MapiMessage ExtractMapiMessage(OlmMessageInfo messageInfo)
        {
            ZipArchiveEntry e = (zip ?? throw new ObjectDisposedException("OlmStorage")).GetEntry(messageInfo.Name) ?? throw new ArgumentException("No message " + messageInfo.Name + " in this OLM file.");
            using (Stream s = e.Open()) return MapiMessage.FromMailMessage(MailMessage.Load(s, new EmlLoadOptions()));
        }

        public void Dispose() { zip?.Dispose(); zip = null; }
    }

    public class OlmFolder
    {
        internal readonly List<OlmMessageInfo> Messages = new List<OlmMessageInfo>();

        internal OlmFolder(string name) { Name = name; }

        public string Name { get; }
        public int MessageCount => Messages.Count;
        public List<OlmFolder> SubFolders { get; } = new List<OlmFolder>();

        public OlmFolder GetSubFolder(string name, bool ignoreCase)
        {
            OlmFolder f = this;
            foreach (string part in (name ?? "").Split('\\', '/'))
                if (part.Length > 0 && (f = f.SubFolders.Find(s => string.Equals(s.Name, part, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))) == null)
                    return null;
            return f;
        }

        public IEnumerable<OlmMessageInfo> EnumerateMessages() => Messages.ToList();
        public IEnumerable<OlmMessageInfo> EnumerateMessages(int startIndex, int count) => Messages.Skip(startIndex).Take(count).ToList();

        internal OlmFolder Add(OlmFolder f) { SubFolders.Add(f); return f; }

        internal void Sort()
        {
            Messages.Sort((a, b) => string.CompareOrdinal(a.Name, b.Name));
            SubFolders.ForEach(f => f.Sort());
        }
    }

    // An entry name of the archive; Subject and MessageClass are read from the message when first asked for.
    public class OlmMessageInfo
    {
        readonly OlmStorage olm;
        internal readonly string Name;
        string messageClass, subject;

        internal OlmMessageInfo(OlmStorage olm, string name) { this.olm = olm; Name = name; }

        public string MessageClass { get { Read(); return messageClass; } }
        public string Subject { get { Read(); return subject; } }

        void Read()
        {
            if (messageClass != null) return;
            MapiMessage m = olm.ExtractMapiMessage(this);
            messageClass = m.MessageClass; subject = m.Subject;
        }
    }
}
