// Stands in for Aspose.Email's .msg writer (paid, not to be had here): writes the Outlook MSG layout (compound file,
// MS-OXMSG) with OpenMcdf, and reads the item properties (tagged and named) that MsgReader does not expose.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Aspose.Email.Mapi;
using OpenMcdf;

namespace Aspose.Email
{
    internal static class MsgFile
    {
        const int PT_LONG = 0x3, PT_BOOL = 0xB, PT_TIME = 0x40, PT_STRING = 0x1F, PT_STRING8 = 0x1E, PT_BINARY = 0x102, PT_MV_BINARY = 0x1102, PT_MV_STRING = 0x101F;
        static readonly Guid PS_MAPI = new Guid("00020328-0000-0000-C000-000000000046"), PS_PUBLIC_STRINGS = new Guid("00020329-0000-0000-C000-000000000046"),
            Address = new Guid("00062004-0000-0000-C000-000000000046"), Appointment = new Guid("00062002-0000-0000-C000-000000000046"),
            Task = new Guid("00062003-0000-0000-C000-000000000046"), Log = new Guid("0006200A-0000-0000-C000-000000000046");

        // The item fields kept in MapiMessage.Item: key, property set (Guid.Empty = tagged property), id, type.
        internal static readonly (string Key, Guid Set, int Id, int Type)[] Fields =
        {
            ("Class", Guid.Empty, 0x001A, PT_STRING), ("Flags", Guid.Empty, 0x0E07, PT_LONG),
            ("ReceivedBy", Guid.Empty, 0x0076, PT_STRING), ("RcvdRepresenting", Guid.Empty, 0x0078, PT_STRING),
            ("DisplayName", Guid.Empty, 0x3001, PT_STRING), ("Nickname", Guid.Empty, 0x3A4F, PT_STRING),
            ("Title", Guid.Empty, 0x3A17, PT_STRING), ("CompanyName", Guid.Empty, 0x3A16, PT_STRING),
            ("AssistantTelephoneNumber", Guid.Empty, 0x3A2E, PT_STRING), ("Business2TelephoneNumber", Guid.Empty, 0x3A1B, PT_STRING),
            ("BusinessTelephoneNumber", Guid.Empty, 0x3A08, PT_STRING), ("CallbackTelephoneNumber", Guid.Empty, 0x3A02, PT_STRING),
            ("CarTelephoneNumber", Guid.Empty, 0x3A1E, PT_STRING), ("CompanyMainTelephoneNumber", Guid.Empty, 0x3A57, PT_STRING),
            ("Home2TelephoneNumber", Guid.Empty, 0x3A2F, PT_STRING), ("HomeTelephoneNumber", Guid.Empty, 0x3A09, PT_STRING),
            ("MobileTelephoneNumber", Guid.Empty, 0x3A1C, PT_STRING), ("OtherTelephoneNumber", Guid.Empty, 0x3A1F, PT_STRING),
            ("PrimaryTelephoneNumber", Guid.Empty, 0x3A1A, PT_STRING), ("RadioTelephoneNumber", Guid.Empty, 0x3A1D, PT_STRING),
            ("TtyTddPhoneNumber", Guid.Empty, 0x3A4B, PT_STRING),
            ("HomeAddress", Address, 0x801A, PT_STRING), ("WorkAddress", Address, 0x801B, PT_STRING), ("OtherAddress", Address, 0x801C, PT_STRING),
            ("Email1Name", Address, 0x8080, PT_STRING), ("Email1", Address, 0x8083, PT_STRING),
            ("Email2Name", Address, 0x8090, PT_STRING), ("Email2", Address, 0x8093, PT_STRING),
            ("Email3Name", Address, 0x80A0, PT_STRING), ("Email3", Address, 0x80A3, PT_STRING),
            ("DLName", Address, 0x8053, PT_STRING), ("DLMembers", Address, 0x8054, PT_MV_BINARY),
            ("Location", Appointment, 0x8208, PT_STRING), ("Start", Appointment, 0x820D, PT_TIME), ("End", Appointment, 0x820E, PT_TIME),
            ("Recurring", Appointment, 0x8223, PT_BOOL), ("RecurrencePattern", Appointment, 0x8232, PT_STRING),
            ("TaskStatus", Task, 0x8101, PT_LONG), ("TaskStart", Task, 0x8104, PT_TIME), ("TaskDue", Task, 0x8105, PT_TIME),
            ("TaskOwner", Task, 0x811F, PT_STRING), ("TaskRecurring", Task, 0x8126, PT_BOOL),
            ("LogStart", Log, 0x8706, PT_TIME), ("LogDuration", Log, 0x8707, PT_LONG), ("LogTypeDesc", Log, 0x8712, PT_STRING),
        };

        internal static bool IsMsg(byte[] d) => d.Length > 8 && d[0] == 0xD0 && d[1] == 0xCF && d[2] == 0x11 && d[3] == 0xE0;

        /// <summary>
        /// Only the properties named here and in Fields reach the file, so any other property the
        /// message holds is dropped; Aspose.Email's MSG output instead saves the message's whole
        /// property collection.
        /// </summary>
        internal static void Write(MapiMessage m, Stream output)
        {
            using (var root = RootStorage.Create(output, OpenMcdf.Version.V3, StorageModeFlags.LeaveOpen))
            {
                var named = new List<(Guid Set, object Id)>();
                uint Named(Guid set, object id)
                {
                    int i = named.FindIndex(n => n.Set == set && n.Id.Equals(id));
                    if (i < 0) { named.Add((set, id)); i = named.Count - 1; }
                    return (uint)(0x8000 + i);
                }
                var p = new List<(uint, object)>();
                void S(int id, string v) { if (!string.IsNullOrEmpty(v)) p.Add(((uint)id << 16 | PT_STRING, v)); }
                S(0x001A, m.MessageClass); S(0x0037, m.Subject); S(0x1000, m.Body);
                S(0x0C1A, m.SenderName); S(0x0C1F, m.SenderEmailAddress); S(0x5D01, m.SenderSmtpAddress);
                S(0x0042, m.SentRepresentingName); S(0x0065, m.SentRepresentingEmailAddress); S(0x5D02, m.SentRepresentingSmtpAddress);
                if (m.SenderEmailAddress.Length > 0) { S(0x0C1E, "SMTP"); S(0x0064, "SMTP"); }
                S(0x0E04, m.DisplayTo); S(0x0E03, m.DisplayCc); S(0x0E02, m.DisplayBcc);
                if (m.Headers.Count > 0)
                {
                    var h = new StringBuilder();
                    foreach (string k in m.Headers) foreach (var v in m.Headers.GetValues(k)) h.Append(k).Append(": ").Append(v).Append("\r\n");
                    S(0x007D, h.ToString());
                }
                if (!string.IsNullOrEmpty(m.BodyHtml)) { p.Add((0x10130102, Encoding.UTF8.GetBytes(m.BodyHtml))); p.Add((0x3FDE0003, 65001)); }
                if (m.DeliveryTime != DateTime.MinValue) { p.Add((0x0E060040, m.DeliveryTime)); p.Add((0x00390040, m.DeliveryTime)); }
                p.Add((0x0E070003, (int)m.Flags));
                p.Add((0x340D0003, 0x40000));
                if (m.Categories != null) p.Add((Named(PS_PUBLIC_STRINGS, "Keywords") << 16 | PT_MV_STRING, m.Categories));
                foreach (var f in Fields)
                    if (m.Item.TryGetValue(f.Key, out var v) && v != null)
                        p.Add(((f.Set == Guid.Empty ? (uint)f.Id : Named(f.Set, f.Id)) << 16 | (uint)f.Type, v));
                var head = new byte[32];
                BitConverter.GetBytes(m.Recipients.Count).CopyTo(head, 8); BitConverter.GetBytes(m.Attachments.Count).CopyTo(head, 12);
                BitConverter.GetBytes(m.Recipients.Count).CopyTo(head, 16); BitConverter.GetBytes(m.Attachments.Count).CopyTo(head, 20);
                WriteProps(root, p, head);
                for (int i = 0; i < m.Recipients.Count; i++)
                {
                    var r = m.Recipients[i];
                    WriteProps(root.CreateStorage("__recip_version1.0_#" + i.ToString("X8")), new List<(uint, object)>
                    {
                        (0x0C150003, (int)r.RecipientType), (0x30000003, i), (0x3001001F, r.DisplayName ?? ""), (0x3003001F, r.EmailAddress ?? ""),
                        (0x3002001F, "SMTP"), (0x39FE001F, r.EmailAddress ?? ""),
                    }, new byte[8]);
                }
                for (int i = 0; i < m.Attachments.Count; i++)
                {
                    var a = m.Attachments[i];
                    var ap = new List<(uint, object)> { (0x0E210003, i), (0x37050003, 1), (0x37010102, a.BinaryData ?? new byte[0]) };
                    void A(uint tag, string v) { if (!string.IsNullOrEmpty(v)) ap.Add((tag, v)); }
                    A(0x3707001F, a.LongFileName); A(0x3704001F, a.FileName); A(0x3001001F, a.DisplayName); A(0x370E001F, a.MimeTag); A(0x3712001F, a.ContentId);
                    WriteProps(root.CreateStorage("__attach_version1.0_#" + i.ToString("X8")), ap, new byte[8]);
                }
                var ns = root.CreateStorage("__nameid_version1.0");
                var guids = new List<Guid>();
                var entries = new MemoryStream(); var strings = new MemoryStream();
                var ew = new BinaryWriter(entries); var sw = new BinaryWriter(strings);
                for (int i = 0; i < named.Count; i++)
                {
                    var (set, id) = named[i];
                    int gi = set == PS_MAPI ? 1 : set == PS_PUBLIC_STRINGS ? 2 : 3 + (guids.Contains(set) ? guids.IndexOf(set) : guids.Count);
                    if (gi - 3 == guids.Count) guids.Add(set);
                    if (id is string name)
                    {
                        ew.Write((int)strings.Length);
                        var b = Encoding.Unicode.GetBytes(name);
                        sw.Write(b.Length); sw.Write(b);
                        while (strings.Length % 4 != 0) sw.Write((byte)0);
                    }
                    else ew.Write((int)id);
                    ew.Write((ushort)(gi << 1 | (id is string ? 1 : 0))); ew.Write((ushort)i);
                }
                var gs = new MemoryStream();
                foreach (var g in guids) gs.Write(g.ToByteArray(), 0, 16);
                Put(ns, "__substg1.0_00020102", gs.ToArray()); Put(ns, "__substg1.0_00030102", entries.ToArray()); Put(ns, "__substg1.0_00040102", strings.ToArray());
            }
            if (output.CanSeek) output.Position = output.Length;
        }

        static void Put(OpenMcdf.Storage st, string name, byte[] data) { using (var s = st.CreateStream(name)) s.Write(data, 0, data.Length); }

        static void WriteProps(OpenMcdf.Storage st, List<(uint Tag, object Value)> props, byte[] head)
        {
            var ms = new MemoryStream(); var w = new BinaryWriter(ms);
            w.Write(head);
            foreach (var (tag, value) in props)
            {
                w.Write(tag); w.Write(6);
                string sub = "__substg1.0_" + tag.ToString("X8");
                switch ((int)(tag & 0xFFFF))
                {
                    case PT_LONG: w.Write((long)(int)value); break;
                    case PT_BOOL: w.Write((bool)value ? 1L : 0L); break;
                    case PT_TIME: w.Write(((DateTime)value).ToFileTimeUtc()); break;
                    case PT_STRING: { var b = Encoding.Unicode.GetBytes((string)value); Put(st, sub, b); w.Write(b.Length + 2); w.Write(0); break; }
                    case PT_BINARY: { var b = (byte[])value; Put(st, sub, b); w.Write(b.Length); w.Write(0); break; }
                    case PT_MV_BINARY:
                    case PT_MV_STRING:
                        {
                            var lens = new MemoryStream(); var lw = new BinaryWriter(lens); int i = 0;
                            foreach (var item in (System.Collections.IEnumerable)value)
                            {
                                var b = item as byte[] ?? Encoding.Unicode.GetBytes((string)item + "\0");
                                Put(st, sub + "-" + (i++).ToString("X8"), b);
                                lw.Write(b.Length); if (item is byte[]) lw.Write(0);
                            }
                            Put(st, sub, lens.ToArray()); w.Write((int)lens.Length); w.Write(0); break;
                        }
                }
            }
            Put(st, "__properties_version1.0", ms.ToArray());
        }

        // Reads the Fields of the top-level message (tagged and named) from a .msg.
        internal static Dictionary<string, object> ReadFields(Stream input)
        {
            var result = new Dictionary<string, object>();
            using (var root = RootStorage.Open(input, StorageModeFlags.LeaveOpen))
            {
                var ids = new Dictionary<string, int>();
                if (root.TryOpenStorage("__nameid_version1.0", out var ns))
                {
                    byte[] guids = Bytes(ns, "__substg1.0_00020102") ?? new byte[0], entries = Bytes(ns, "__substg1.0_00030102") ?? new byte[0];
                    for (int i = 0; i + 8 <= entries.Length; i += 8)
                    {
                        int gi = BitConverter.ToUInt16(entries, i + 4) >> 1;
                        if ((entries[i + 4] & 1) != 0 || gi < 3 || (gi - 3) * 16 + 16 > guids.Length) continue;
                        var gb = new byte[16]; Array.Copy(guids, (gi - 3) * 16, gb, 0, 16); var g = new Guid(gb);
                        ids[g + ":" + BitConverter.ToInt32(entries, i)] = 0x8000 + BitConverter.ToUInt16(entries, i + 6);
                    }
                }
                var fixedProps = new Dictionary<uint, long>();
                var props = Bytes(root, "__properties_version1.0") ?? new byte[0];
                for (int i = 32; i + 16 <= props.Length; i += 16) fixedProps[BitConverter.ToUInt32(props, i)] = BitConverter.ToInt64(props, i + 8);
                foreach (var f in Fields)
                {
                    int id = f.Id;
                    if (f.Set != Guid.Empty && !ids.TryGetValue(f.Set + ":" + f.Id, out id)) continue;
                    uint tag = (uint)id << 16 | (uint)f.Type;
                    string sub = "__substg1.0_" + tag.ToString("X8");
                    object v = null;
                    switch (f.Type)
                    {
                        case PT_LONG: if (fixedProps.TryGetValue(tag, out var l)) v = (int)l; break;
                        case PT_BOOL: if (fixedProps.TryGetValue(tag, out var b)) v = (b & 0xFF) != 0; break;
                        case PT_TIME: if (fixedProps.TryGetValue(tag, out var t) && t > 0) v = DateTime.FromFileTimeUtc(t).ToLocalTime(); break;
                        case PT_STRING:
                            var s = Bytes(root, sub);
                            if (s != null) v = Encoding.Unicode.GetString(s).TrimEnd('\0');
                            else if ((s = Bytes(root, "__substg1.0_" + ((uint)id << 16 | PT_STRING8).ToString("X8"))) != null) v = Encoding.Default.GetString(s).TrimEnd('\0');
                            break;
                        case PT_MV_BINARY:
                            var lens = Bytes(root, sub);
                            if (lens == null) break;
                            var list = new List<byte[]>();
                            for (int i = 0; i * 8 < lens.Length; i++) list.Add(Bytes(root, sub + "-" + i.ToString("X8")) ?? new byte[0]);
                            v = list; break;
                    }
                    if (v != null) result[f.Key] = v;
                }
            }
            return result;
        }

        static byte[] Bytes(OpenMcdf.Storage st, string name)
        {
            if (!st.TryOpenStream(name, out var s)) return null;
            using (s) { var ms = new MemoryStream(); s.CopyTo(ms); return ms.ToArray(); }
        }
    }
}
