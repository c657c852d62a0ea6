// Stands in for Redemption's RDOFolder and its collections (RDOFolders, RDOItems, RDOStores, RDOAttachments,
// RDORecipients: 1-based, enumerable): a folder of a stand-in PST store (the Aspose.Email replacement's FolderInfo).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;

namespace Redemption
{
    public class RDOFolder
    {
        readonly RDOStore store;
        readonly FolderInfo folder;

        internal RDOFolder(RDOStore store, FolderInfo folder, string entryID) { this.store = store; this.folder = folder; EntryID = entryID; }

        public string Name => folder.DisplayName;
        public string EntryID { get; }
        public string StoreID => store.EntryID;
        // The folder's container class IPF.x gives the item class IPM.x; folders without one hold mail.
        public string DefaultMessageClass
        {
            get
            {
                string c = folder.ContainerClass ?? "";
                return c.StartsWith("IPF.", StringComparison.OrdinalIgnoreCase) ? "IPM." + c.Substring(4) : "IPM.Note";
            }
        }
        public RDOFolders Folders => new RDOFolders(folder.GetSubFolders().Select((f, i) => new RDOFolder(store, f, EntryID + "." + (i + 1))).ToList());
        public RDOItems Items => new RDOItems(store, folder.GetContents());
    }

    public abstract class RDOCollection<T> : IEnumerable
    {
        readonly Func<int, T> get;

        internal RDOCollection(int count, Func<int, T> get) { Count = count; this.get = get; }

        public int Count { get; }
        /// <summary>
        /// The index is always converted to a number, so a folder name throws FormatException here,
        /// unlike Redemption, where RDOFolders also accepts a name.
        /// </summary>
        public T this[object Index]
        {
            get
            {
                int i = Convert.ToInt32(Index);
                if (i < 1 || i > Count) throw new IndexOutOfRangeException("Index " + i + " is out of 1.." + Count);
                return get(i - 1);
            }
        }
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return get(i);
        }
    }

    public class RDOFolders : RDOCollection<RDOFolder> { internal RDOFolders(List<RDOFolder> l) : base(l.Count, i => l[i]) { } }
    public class RDOStores : RDOCollection<RDOStore> { internal RDOStores(List<RDOStore> l) : base(l.Count, i => l[i]) { } }
    public class RDOItems : RDOCollection<RDOMail>
    {
        internal RDOItems(RDOStore store, MessageInfoCollection l) : base(l.Count, i => RDOMail.From(store.Pst.ExtractMessage(l[i]), l[i].EntryIdString)) { }
    }
    public class RDOAttachments : RDOCollection<RDOAttachment>
    {
        internal RDOAttachments(MapiAttachmentCollection l) : base(l?.Count ?? 0, i => new RDOAttachment(l[i])) { }
    }
    public class RDORecipients : RDOCollection<RDORecipient>
    {
        internal RDORecipients(MapiRecipientCollection l) : base(l?.Count ?? 0, i => new RDORecipient(l[i])) { }
    }
}
