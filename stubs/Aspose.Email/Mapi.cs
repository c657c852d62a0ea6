// Stands in for Aspose.Email.Mapi (paid, not to be had here): MapiMessage and its item views. A .msg is read with
// MsgReader (named item properties with OpenMcdf) and written with OpenMcdf (MsgFile.cs); EML/MHT/HTML go through MailMessage (MimeKit).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Aspose.Email.Mapi
{
    public enum MapiRecipientType { MAPI_ORIG = 0, MAPI_TO = 1, MAPI_CC = 2, MAPI_BCC = 3 }

    [Flags]
    public enum MapiMessageFlags { MSGFLAG_READ = 1, MSGFLAG_HASATTACH = 0x10 }

    public enum MapiTaskStatus { NotStarted = 0, InProgress = 1, Complete = 2, Waiting = 3, Deferred = 4 }

    public static class MapiPropertyTag
    {
        public const long PR_RCVD_REPRESENTING_EMAIL_ADDRESS = 0x0078001E;
        public const long PR_RECEIVED_BY_EMAIL_ADDRESS_W = 0x0076001F;
        public const long PR_SENDER_EMAIL_ADDRESS_W = 0x0C1F001F;
        public const long PR_SENT_REPRESENTING_EMAIL_ADDRESS_W = 0x0065001F;
        public const long PR_SENT_REPRESENTING_SMTP_ADDRESS_W = 0x5D02001F;
        public const long PR_DISPLAY_BCC_W = 0x0E02001F;
        public const long PR_DISPLAY_CC_W = 0x0E03001F;
        public const long PR_DISPLAY_TO_W = 0x0E04001F;
    }

    public class MailConversionOptions
    {
        public bool KeepOriginalEmailAddresses { get; set; }
        public bool PreserveEmbeddedMessageFormat { get; set; }
        public bool PreserveRtfContent { get; set; }
    }

    public class MapiProperty
    {
        internal MapiProperty(byte[] data) { Data = data; }
        public byte[] Data { get; }
    }

    public class MapiPropertyCollection
    {
        readonly MapiMessage msg;
        internal MapiPropertyCollection(MapiMessage msg) { this.msg = msg; }
        /// <summary>
        /// Only eight tags are answered, each rebuilt from the message fields rather than read from
        /// stored properties. The upper 16 bits pick the field and the lower 16 bits pick the
        /// encoding: 0x1E gives Encoding.Default bytes, anything else UTF-16. For example,
        /// 0x0E04001F gives DisplayTo in UTF-16. Other tags and empty values give null here,
        /// whereas in Aspose.Email the collection holds the properties read from the message.
        /// </summary>
        public MapiProperty this[long tag]
        {
            get
            {
                string v;
                switch (tag >> 16)
                {
                    case 0x0C1F: v = msg.SenderEmailAddress; break;
                    case 0x0065: v = msg.SentRepresentingEmailAddress; break;
                    case 0x5D02: v = msg.SentRepresentingSmtpAddress; break;
                    case 0x0E04: v = msg.DisplayTo; break;
                    case 0x0E03: v = msg.DisplayCc; break;
                    case 0x0E02: v = msg.DisplayBcc; break;
                    case 0x0076: v = msg.Field<string>("ReceivedBy"); break;
                    case 0x0078: v = msg.Field<string>("RcvdRepresenting"); break;
                    default: return null;
                }
                if (string.IsNullOrEmpty(v)) return null;
                return new MapiProperty(((tag & 0xFFFF) == 0x1E ? Encoding.Default : Encoding.Unicode).GetBytes(v));
            }
        }
    }

    public class MapiRecipient
    {
        internal MapiRecipient(string displayName, string emailAddress, MapiRecipientType type) { DisplayName = displayName ?? ""; EmailAddress = emailAddress ?? ""; RecipientType = type; }
        public string DisplayName { get; }
        public string EmailAddress { get; }
        public MapiRecipientType RecipientType { get; }
    }

    public class MapiRecipientCollection : List<MapiRecipient> { }

    public class MapiAttachment
    {
        internal MapiAttachment(string longFileName, byte[] data) { LongFileName = longFileName; BinaryData = data; }
        public string FileName { get; internal set; }
        public string LongFileName { get; internal set; }
        public string DisplayName { get; internal set; }
        public string MimeTag { get; internal set; }
        public byte[] BinaryData { get; internal set; }
        internal string ContentId { get; set; }
        public object Content => BinaryData;
        public void Save(string fileName) => File.WriteAllBytes(fileName, BinaryData ?? new byte[0]);
        public void Save(Stream stream) { if (BinaryData != null) stream.Write(BinaryData, 0, BinaryData.Length); }
    }

    public class MapiAttachmentCollection : List<MapiAttachment> { }

    public class MapiMessage : IMapiMessageItem, IDisposable
    {
        public void Dispose() { } // holds nothing unmanaged

        // .msg, .eml or .emlx, told apart by their content (the options only name what the caller expects).
        public static MapiMessage Load(string fileName, LoadOptions options) => FromBytes(File.ReadAllBytes(fileName));
        public static MapiMessage Load(Stream stream) => FromBytes(MailMessage.ReadAll(stream));

        internal static MapiMessage FromBytes(byte[] data) =>
            MsgFile.IsMsg(data) ? FromMsg(data) : FromMailMessage(MailMessage.FromBytes(data));

        static MapiMessage FromMsg(byte[] data)
        {
            MapiMessage m;
            using (var r = new MsgReader.Outlook.Storage.Message(new MemoryStream(data), FileAccess.Read, false)) m = FromReader(r);
            foreach (var f in MsgFile.ReadFields(new MemoryStream(data))) m.Item[f.Key] = f.Value;
            m.MessageClass = m.Field<string>("Class") ?? m.MessageClass;
            m.Flags = (MapiMessageFlags)(m.Item.TryGetValue("Flags", out var fl) ? (int)fl : 1);
            m.Item.Remove("Class"); m.Item.Remove("Flags");
            return m;
        }

        static MapiMessage FromReader(MsgReader.Outlook.Storage.Message r)
        {
            var m = new MapiMessage
            {
                Subject = r.Subject ?? "", Body = r.BodyText ?? "", BodyHtml = r.BodyHtml ?? "",
                SenderName = r.Sender?.DisplayName ?? "", SenderEmailAddress = r.Sender?.Email ?? "",
                SentRepresentingName = r.SenderRepresenting?.DisplayName ?? "", SentRepresentingEmailAddress = r.SenderRepresenting?.Email ?? "",
                DeliveryTime = (r.ReceivedOn ?? r.SentOn ?? r.CreationTime)?.LocalDateTime ?? DateTime.MinValue,
                Categories = r.Categories != null && r.Categories.Count > 0 ? new List<string>(r.Categories).ToArray() : null,
            };
            if (m.SenderEmailAddress.Contains("@")) m.SenderSmtpAddress = m.SenderEmailAddress;
            if (m.SentRepresentingEmailAddress.Contains("@")) m.SentRepresentingSmtpAddress = m.SentRepresentingEmailAddress;
            if (!string.IsNullOrEmpty(r.TransportMessageHeaders))
                try
                {
                    foreach (var h in MimeKit.HeaderList.Load(new MemoryStream(Encoding.UTF8.GetBytes(r.TransportMessageHeaders.TrimEnd() + "\r\n\r\n"))))
                        m.Headers.Add(h.Field, h.Value.Trim());
                }
                catch (FormatException) { }
            foreach (var rc in r.Recipients)
                m.Recipients.Add(new MapiRecipient(rc.DisplayName, rc.Email, rc.Type == MsgReader.Outlook.RecipientType.Cc ? MapiRecipientType.MAPI_CC
                    : rc.Type == MsgReader.Outlook.RecipientType.Bcc ? MapiRecipientType.MAPI_BCC : MapiRecipientType.MAPI_TO));
            foreach (var o in r.Attachments)
            {
                if (o is MsgReader.Outlook.Storage.Attachment a)
                    m.Attachments.Add(new MapiAttachment(a.FileName, a.Data) { FileName = a.FileName, DisplayName = a.FileName, MimeTag = a.MimeType, ContentId = a.ContentId });
                else if (o is MsgReader.Outlook.Storage.Message e)
                {
                    var inner = FromReader(e);
                    var ms = new MemoryStream();
                    MsgFile.Write(inner, ms);
                    string name = (inner.Subject.Length > 0 ? inner.Subject : "message") + ".msg";
                    m.Attachments.Add(new MapiAttachment(name, ms.ToArray()) { FileName = name, DisplayName = inner.Subject, MimeTag = "application/vnd.ms-outlook" });
                }
            }
            return m;
        }

        public static MapiMessage FromMailMessage(MailMessage message)
        {
            var mime = message.Mime;
            var from = mime.From.Mailboxes.FirstOrDefault() ?? mime.Sender;
            var m = new MapiMessage
            {
                Subject = mime.Subject ?? "", Body = mime.TextBody ?? "", BodyHtml = mime.HtmlBody ?? "", DeliveryTime = message.Date,
                SenderName = from?.Name ?? "", SenderEmailAddress = from?.Address ?? "", Flags = MapiMessageFlags.MSGFLAG_READ,
            };
            m.SenderSmtpAddress = m.SentRepresentingEmailAddress = m.SentRepresentingSmtpAddress = m.SenderEmailAddress;
            m.SentRepresentingName = m.SenderName;
            foreach (var h in mime.Headers) m.Headers.Add(h.Field, h.Value.Trim());
            void Add(MimeKit.InternetAddressList list, MapiRecipientType type)
            {
                foreach (var a in list.Mailboxes) m.Recipients.Add(new MapiRecipient(a.Name, a.Address, type));
            }
            Add(mime.To, MapiRecipientType.MAPI_TO); Add(mime.Cc, MapiRecipientType.MAPI_CC); Add(mime.Bcc, MapiRecipientType.MAPI_BCC);
            foreach (var a in message.Parts())
                m.Attachments.Add(new MapiAttachment(a.Name, a.Data) { FileName = a.Name, DisplayName = a.Name, MimeTag = a.MimeType, ContentId = a.ContentId });
            if (m.Attachments.Count > 0) m.Flags |= MapiMessageFlags.MSGFLAG_HASATTACH;
            return m;
        }

        /// <summary>
        /// The options are ignored here, whereas Aspose.Email applies them to the conversion.
        /// </summary>
        public MailMessage ToMailMessage(MailConversionOptions options)
        {
            var mime = new MimeKit.MimeMessage();
            mime.From.Add(new MimeKit.MailboxAddress(SenderName, SenderSmtpAddress.Length > 0 ? SenderSmtpAddress : SenderEmailAddress));
            foreach (var r in Recipients)
                (r.RecipientType == MapiRecipientType.MAPI_CC ? mime.Cc : r.RecipientType == MapiRecipientType.MAPI_BCC ? mime.Bcc : mime.To)
                    .Add(new MimeKit.MailboxAddress(r.DisplayName, r.EmailAddress));
            mime.Subject = Subject;
            if (DeliveryTime != DateTime.MinValue) mime.Date = DeliveryTime;
            var b = new MimeKit.BodyBuilder { TextBody = Body.Length > 0 ? Body : null, HtmlBody = BodyHtml.Length > 0 ? BodyHtml : null };
            foreach (var a in Attachments)
            {
                var name = a.LongFileName ?? a.FileName ?? "attachment";
                var ct = MimeKit.ContentType.TryParse(a.MimeTag ?? "", out var t) ? t : MimeKit.ContentType.Parse(MimeKit.MimeTypes.GetMimeType(name));
                var part = (!string.IsNullOrEmpty(a.ContentId) && b.HtmlBody != null ? b.LinkedResources : b.Attachments).Add(name, a.BinaryData ?? new byte[0], ct);
                if (!string.IsNullOrEmpty(a.ContentId)) part.ContentId = a.ContentId;
            }
            mime.Body = b.ToMessageBody();
            return new MailMessage(mime);
        }

        public IMapiMessageItem ToMapiMessageItem()
        {
            string c = MessageClass.ToUpperInvariant();
            if (c.StartsWith("IPM.CONTACT"))
            {
                var i = new MapiContact { Msg = this };
                i.NameInfo.DisplayName = Field<string>("DisplayName") ?? Subject; i.NameInfo.Nickname = Field<string>("Nickname");
                i.ProfessionalInfo.Title = Field<string>("Title"); i.ProfessionalInfo.CompanyName = Field<string>("CompanyName");
                i.PhysicalAddresses.HomeAddress.Address = Field<string>("HomeAddress"); i.PhysicalAddresses.WorkAddress.Address = Field<string>("WorkAddress");
                i.PhysicalAddresses.OtherAddress.Address = Field<string>("OtherAddress");
                foreach (var (e, n) in new[] { (i.ElectronicAddresses.Email1, "Email1"), (i.ElectronicAddresses.Email2, "Email2"), (i.ElectronicAddresses.Email3, "Email3") })
                { e.EmailAddress = Field<string>(n); e.DisplayName = Field<string>(n + "Name"); }
                foreach (var p in typeof(MapiContactTelephonePropertySet).GetProperties()) p.SetValue(i.Telephones, Field<string>(p.Name));
                return i;
            }
            // Recurrence is only the stored pattern string, or "" when the item recurs without
            // one, or null; Aspose.Email gives a recurrence object instead.
            if (c.StartsWith("IPM.APPOINTMENT") || c.StartsWith("IPM.SCHEDULE.MEETING"))
                return new MapiCalendar
                {
                    Msg = this, StartDate = Field<DateTime>("Start"), EndDate = Field<DateTime>("End"), Location = Field<string>("Location"),
                    Recurrence = Field<bool>("Recurring") ? Field<string>("RecurrencePattern") ?? "" : null,
                    Organizer = new MapiElectronicAddress { DisplayName = SentRepresentingName.Length > 0 ? SentRepresentingName : SenderName,
                        EmailAddress = SentRepresentingEmailAddress.Length > 0 ? SentRepresentingEmailAddress : SenderEmailAddress },
                    Attendees = new MapiCalendarAttendees { AppointmentRecipients = Recipients },
                };
            // Recurrence is just the word "recurring" or null here, not the recurrence pattern
            // object that Aspose.Email gives.
            if (c.StartsWith("IPM.TASK"))
                return new MapiTask
                {
                    Msg = this, StartDate = Field<DateTime>("TaskStart"), DueDate = Field<DateTime>("TaskDue"), Status = (MapiTaskStatus)Field<int>("TaskStatus"),
                    Recurrence = Field<bool>("TaskRecurring") ? "recurring" : null, Users = new MapiTaskUsers { Owner = Field<string>("TaskOwner"), Attendees = Recipients },
                };
            if (c.StartsWith("IPM.ACTIVITY") || c.StartsWith("IPM.JOURNAL"))
                return new MapiJournal
                {
                    Msg = this, StartTime = Item.ContainsKey("LogStart") ? Field<DateTime>("LogStart") : DeliveryTime, Duration = Field<int>("LogDuration"),
                    Description = Field<string>("LogTypeDesc") ?? Body,
                };
            if (c.StartsWith("IPM.DISTLIST"))
            {
                var d = new MapiDistributionList { Msg = this, DisplayName = Field<string>("DLName") ?? Subject };
                foreach (var e in Field<List<byte[]>>("DLMembers") ?? new List<byte[]>())
                    if (OneOff(e) is MapiDistributionListMember member) d.Members.Add(member);
                return d;
            }
            return this;
        }

        // A one-off entry id: flags, provider uid, version, flags (0x8000 = Unicode), then display name, address type, address.
        static MapiDistributionListMember OneOff(byte[] b)
        {
            if (b.Length < 24) return null;
            var enc = (BitConverter.ToUInt16(b, 22) & 0x8000) != 0 ? Encoding.Unicode : Encoding.Default;
            var parts = enc.GetString(b, 24, b.Length - 24).Split('\0');
            return parts.Length >= 3 ? new MapiDistributionListMember(parts[0], parts[2]) : null;
        }

        public void Save(string fileName, SaveOptions options) { using (var fs = File.Create(fileName)) Save(fs, options); }

        /// <summary>
        /// Any other options type throws NotSupportedException. For HTML and MHT only the format
        /// flags are passed on, so ResourceRenderingMode and PreserveOriginalBoundaries have no
        /// effect here, unlike in Aspose.Email.
        /// </summary>
        public void Save(Stream stream, SaveOptions options)
        {
            if (options is MsgSaveOptions) MsgFile.Write(this, stream);
            else if (options is EmlSaveOptions) ToMailMessage(null).Save(stream, options);
            else if (options is HtmlSaveOptions h) Render.Html(this, stream, (int)h.HtmlFormatOptions);
            else if (options is MhtSaveOptions t) Render.Mht(this, stream, (int)t.MhtFormatOptions);
            else throw new NotSupportedException("Save option not supported: " + options);
        }

        internal T Field<T>(string key) => Item.TryGetValue(key, out var v) && v is T t ? t : default(T);
        internal readonly Dictionary<string, object> Item = new Dictionary<string, object>();
        internal string SentRepresentingName { get; set; } = "";
        string Display(MapiRecipientType type) => string.Join("; ", Recipients.Where(r => r.RecipientType == type).Select(r => r.DisplayName.Length > 0 ? r.DisplayName : r.EmailAddress));

        public string MessageClass { get; internal set; } = "IPM.Note";
        public string Subject { get; internal set; } = "";
        public string SenderName { get; internal set; } = "";
        public string SenderEmailAddress { get; internal set; } = "";
        public string SenderSmtpAddress { get; internal set; } = "";
        public string SentRepresentingEmailAddress { get; internal set; } = "";
        public string SentRepresentingSmtpAddress { get; internal set; } = "";
        /// <summary>
        /// Computed from Recipients on each read, using each name or, when the name is empty, the
        /// address, joined by "; ". It is not read from a stored display property as in
        /// Aspose.Email.
        /// </summary>
        public string DisplayTo => Display(MapiRecipientType.MAPI_TO);
        public string DisplayCc => Display(MapiRecipientType.MAPI_CC);
        public string DisplayBcc => Display(MapiRecipientType.MAPI_BCC);
        public DateTime DeliveryTime { get; internal set; }
        public string Body { get; internal set; } = "";
        public string BodyHtml { get; internal set; } = "";
        public MapiMessageFlags Flags { get; internal set; }
        public string[] Categories { get; internal set; }
        public HeaderCollection Headers { get; } = new HeaderCollection();
        public MapiPropertyCollection Properties => new MapiPropertyCollection(this);
        public MapiRecipientCollection Recipients { get; } = new MapiRecipientCollection();
        public MapiAttachmentCollection Attachments { get; } = new MapiAttachmentCollection();
    }

    public interface IMapiMessageItem { }

    public abstract class MapiMessageItemBase : IMapiMessageItem
    {
        internal MapiMessage Msg;
        public string Subject => Msg.Subject;
        public string Body => Msg.Body;
        public string BodyHtml => Msg.BodyHtml;
        public MapiRecipientCollection Recipients => Msg.Recipients;
        public MapiAttachmentCollection Attachments => Msg.Attachments;
    }

    public class MapiContactNamePropertySet { public string DisplayName { get; internal set; } public string Nickname { get; internal set; } }
    public class MapiContactProfessionalPropertySet { public string Title { get; internal set; } public string CompanyName { get; internal set; } }
    public class MapiContactPhysicalAddress { public string Address { get; internal set; } }
    public class MapiContactPhysicalAddressPropertySet
    {
        public MapiContactPhysicalAddress HomeAddress { get; } = new MapiContactPhysicalAddress();
        public MapiContactPhysicalAddress WorkAddress { get; } = new MapiContactPhysicalAddress();
        public MapiContactPhysicalAddress OtherAddress { get; } = new MapiContactPhysicalAddress();
    }
    public class MapiContactElectronicAddress
    {
        public string DisplayName { get; internal set; }
        public string EmailAddress { get; internal set; }
        public override string ToString() => EmailAddress ?? "";
    }
    public class MapiContactElectronicAddressPropertySet
    {
        public MapiContactElectronicAddress Email1 { get; } = new MapiContactElectronicAddress();
        public MapiContactElectronicAddress Email2 { get; } = new MapiContactElectronicAddress();
        public MapiContactElectronicAddress Email3 { get; } = new MapiContactElectronicAddress();
    }
    public class MapiContactTelephonePropertySet
    {
        public string AssistantTelephoneNumber { get; internal set; }
        public string Business2TelephoneNumber { get; internal set; }
        public string BusinessTelephoneNumber { get; internal set; }
        public string CallbackTelephoneNumber { get; internal set; }
        public string CarTelephoneNumber { get; internal set; }
        public string CompanyMainTelephoneNumber { get; internal set; }
        public string Home2TelephoneNumber { get; internal set; }
        public string HomeTelephoneNumber { get; internal set; }
        public string MobileTelephoneNumber { get; internal set; }
        public string OtherTelephoneNumber { get; internal set; }
        public string PrimaryTelephoneNumber { get; internal set; }
        public string RadioTelephoneNumber { get; internal set; }
        public string TtyTddPhoneNumber { get; internal set; }
    }

    public class MapiContact : MapiMessageItemBase
    {
        public MapiContactNamePropertySet NameInfo { get; } = new MapiContactNamePropertySet();
        public MapiContactProfessionalPropertySet ProfessionalInfo { get; } = new MapiContactProfessionalPropertySet();
        public MapiContactPhysicalAddressPropertySet PhysicalAddresses { get; } = new MapiContactPhysicalAddressPropertySet();
        public MapiContactElectronicAddressPropertySet ElectronicAddresses { get; } = new MapiContactElectronicAddressPropertySet();
        public MapiContactTelephonePropertySet Telephones { get; } = new MapiContactTelephonePropertySet();
    }

    public class MapiElectronicAddress { public string DisplayName { get; internal set; } public string EmailAddress { get; internal set; } }
    public class MapiCalendarAttendees { public MapiRecipientCollection AppointmentRecipients { get; internal set; } }

    public class MapiCalendar : MapiMessageItemBase
    {
        public DateTime StartDate { get; internal set; }
        public DateTime EndDate { get; internal set; }
        public string Location { get; internal set; }
        public object Recurrence { get; internal set; }
        public MapiElectronicAddress Organizer { get; internal set; }
        public MapiCalendarAttendees Attendees { get; internal set; }
    }

    public class MapiTaskUsers { public string Owner { get; internal set; } public MapiRecipientCollection Attendees { get; internal set; } }

    public class MapiTask : MapiMessageItemBase
    {
        public DateTime StartDate { get; internal set; }
        public DateTime DueDate { get; internal set; }
        public MapiTaskStatus Status { get; internal set; }
        public object Recurrence { get; internal set; }
        public MapiTaskUsers Users { get; internal set; }
    }

    public class MapiJournal : MapiMessageItemBase
    {
        public DateTime StartTime { get; internal set; }
        public int Duration { get; internal set; }
        public string Description { get; internal set; }
    }

    public class MapiDistributionListMember
    {
        internal MapiDistributionListMember(string displayName, string emailAddress) { DisplayName = displayName; EmailAddress = emailAddress; }
        public string DisplayName { get; }
        public string EmailAddress { get; }
    }

    public class MapiDistributionListMemberCollection : List<MapiDistributionListMember> { }

    public class MapiDistributionList : MapiMessageItemBase
    {
        public string DisplayName { get; internal set; }
        public MapiDistributionListMemberCollection Members { get; } = new MapiDistributionListMemberCollection();
    }
}
