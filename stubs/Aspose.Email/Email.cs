// Stands in for Aspose.Email (paid, not to be had here): MailMessage and its options. EML/EMLX parsing and writing,
// MHTML and HTML output are handed on to MimeKit; MSG goes through MapiMessage (MsgReader / OpenMcdf).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using Aspose.Email.Mapi;
using MimeKit;
using MimeKit.Tnef;

namespace Aspose.Email
{
    public class License
    {
        /// <summary>
        /// Every call throws, whatever the stream holds, unlike Aspose.Email, where a valid licence
        /// stream is accepted.
        /// </summary>
        public void SetLicense(Stream stream) => throw new InvalidOperationException("No licence for the Aspose.Email replacement: running as the evaluation version.");
    }

    public class LoadOptions { public bool PreserveEmbeddedMessageFormat { get; set; } }
    public class EmlLoadOptions : LoadOptions { public bool PreserveTnefAttachments { get; set; } }
    public class EmlxLoadOptions : LoadOptions { }
    public class MsgLoadOptions : LoadOptions { public bool PreserveTnefAttachments { get; set; } }

    public abstract class SaveOptions
    {
        public static EmlSaveOptions DefaultEml => new EmlSaveOptions(MailMessageSaveType.EmlFormat);
        public static MsgSaveOptions DefaultMsgUnicode => new MsgSaveOptions();
        public static MhtSaveOptions DefaultMhtml => new MhtSaveOptions();
        public static HtmlSaveOptions DefaultHtml => new HtmlSaveOptions();
    }

    public class MsgSaveOptions : SaveOptions { }

    public class EmlSaveOptions : SaveOptions
    {
        /// <summary>
        /// The save type argument is ignored here, while Aspose.Email keeps it as the options' save
        /// type.
        /// </summary>
        public EmlSaveOptions(MailMessageSaveType saveType) { }
        public FileCompatibilityMode FileCompatibilityMode { get; set; }
        public bool PreserveEmbeddedMessageFormat { get; set; }
        public bool PreserveSignedContent { get; set; }
    }

    public class HtmlSaveOptions : SaveOptions
    {
        public MailMessageSaveType MailMessageSaveType { get; set; } = MailMessageSaveType.HtmlFormat;
        public HtmlFormatOptions HtmlFormatOptions { get; set; } = HtmlFormatOptions.WriteHeader;
        public ResourceRenderingMode ResourceRenderingMode { get; set; }
    }

    public class MhtSaveOptions : SaveOptions
    {
        public MailMessageSaveType MailMessageSaveType { get; set; } = MailMessageSaveType.MHtmlFormat;
        public MhtFormatOptions MhtFormatOptions { get; set; } = MhtFormatOptions.WriteHeader;
        public bool PreserveOriginalBoundaries { get; set; }
    }

    public sealed class MailMessageSaveType
    {
        MailMessageSaveType() { }
        public static MailMessageSaveType EmlFormat { get; } = new MailMessageSaveType();
        public static MailMessageSaveType HtmlFormat { get; } = new MailMessageSaveType();
        public static MailMessageSaveType MHtmlFormat { get; } = new MailMessageSaveType();
    }

    public enum FileCompatibilityMode { None, PreserveTnefAttachments }
    public enum ResourceRenderingMode { EmbedIntoHTML, SaveToFile }

    [Flags]
    public enum HtmlFormatOptions { None = 0, WriteHeader = 1, RenderCalendarEvent = 4, RenderTaskFields = 8, RenderVCardInfo = 16, DisplayAsOutlook = 32 }

    [Flags]
    public enum MhtFormatOptions { None = 0, WriteHeader = 1, RenderCalendarEvent = 4, RenderTaskFields = 8, RenderVCardInfo = 16, HideExtraPrintHeader = 32, NoEncodeCharacters = 64 }

    public class MailAddress
    {
        internal MailAddress(string displayName, string address) { DisplayName = displayName ?? ""; Address = address ?? ""; }
        public string DisplayName { get; }
        internal string Address { get; }
        public override string ToString() => DisplayName.Length == 0 ? Address : Address.Length == 0 ? DisplayName : "\"" + DisplayName + "\" <" + Address + ">";
    }

    public class MailAddressCollection : List<MailAddress>
    {
        public override string ToString() => string.Join(", ", ConvertAll(a => a.ToString()));
    }

    public class HeaderCollection : NameValueCollection { }

    public class Attachment
    {
        readonly byte[] data;
        internal Attachment(string name, byte[] data) { Name = name; this.data = data; }
        public string Name { get; }
        public Stream ContentStream => new MemoryStream(data, false);
        public void Save(string fileName) => File.WriteAllBytes(fileName, data);
        public void Save(Stream stream) => stream.Write(data, 0, data.Length);
    }

    public class AttachmentCollection : List<Attachment> { }

    public class MailMessage
    {
        internal readonly MimeMessage Mime;
        internal MailMessage(MimeMessage mime) { Mime = mime; }

        // .eml, .emlx or .msg, told apart by their content (the options only name what the caller expects).
        public static MailMessage Load(string fileName, LoadOptions options) => FromBytes(File.ReadAllBytes(fileName));
        public static MailMessage Load(Stream stream, LoadOptions options) => FromBytes(ReadAll(stream));

        internal static byte[] ReadAll(Stream stream)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            return ms.ToArray();
        }

        internal static MailMessage FromBytes(byte[] data)
        {
            if (MsgFile.IsMsg(data)) return MapiMessage.FromBytes(data).ToMailMessage(null);
            int start = 0, length = data.Length, nl = Array.IndexOf(data, (byte)'\n');
            string first = nl > 0 ? Encoding.ASCII.GetString(data, 0, nl).Trim() : "";
            if (nl > 0 && nl < 20 && int.TryParse(first, out int count)) { start = nl + 1; length = Math.Min(count, data.Length - start); } // EMLX: byte count, message, plist
            else if (first.StartsWith("From ")) { start = nl + 1; length -= start; } // an mbox From_ line
            return new MailMessage(MimeMessage.Load(new MemoryStream(data, start, length)));
        }

        public void Save(string fileName, SaveOptions options) { using (var fs = File.Create(fileName)) Save(fs, options); }

        public void Save(Stream stream, SaveOptions options)
        {
            if (options is EmlSaveOptions) Mime.WriteTo(stream);
            else MapiMessage.FromMailMessage(this).Save(stream, options);
        }

        public MailAddress From => Mime.From.Mailboxes.Select(a => new MailAddress(a.Name, a.Address)).FirstOrDefault() ?? new MailAddress("", "");
        /// <summary>
        /// Built afresh on each read, so recipients added to it are lost, unlike Aspose.Email,
        /// where To is the message's own list.
        /// </summary>
        public MailAddressCollection To
        {
            get { var c = new MailAddressCollection(); c.AddRange(Mime.To.Mailboxes.Select(a => new MailAddress(a.Name, a.Address))); return c; }
        }
        public string Subject => Mime.Subject ?? "";
        public DateTime Date => Mime.Date == DateTimeOffset.MinValue ? DateTime.MinValue : Mime.Date.LocalDateTime;
        /// <summary>
        /// Built afresh on each read from the MIME parts, so attachments added to it are lost,
        /// unlike Aspose.Email, where Attachments is the message's own collection.
        /// </summary>
        public AttachmentCollection Attachments
        {
            get { var c = new AttachmentCollection(); c.AddRange(Parts().Where(p => !p.Inline).Select(p => new Attachment(p.Name, p.Data))); return c; }
        }

        // Attachments, inline resources (non-text parts that are not attachments) and the contents of TNEF parts.
        internal IEnumerable<(string Name, byte[] Data, string MimeType, string ContentId, bool Inline)> Parts()
        {
            foreach (var e in Mime.BodyParts)
            {
                var ms = new MemoryStream();
                if (e is MessagePart mp)
                {
                    mp.Message.WriteTo(ms);
                    yield return (mp.ContentDisposition?.FileName ?? (mp.Message.Subject ?? "message") + ".eml", ms.ToArray(), "message/rfc822", mp.ContentId, false);
                }
                else if (e is TnefPart tnef)
                {
                    foreach (var a in tnef.ExtractAttachments().OfType<MimePart>())
                    {
                        var d = new MemoryStream(); a.Content?.DecodeTo(d);
                        yield return (a.FileName ?? "attachment", d.ToArray(), a.ContentType.MimeType, a.ContentId, false);
                    }
                }
                else if (e is MimePart p && (p.IsAttachment || !(p is TextPart)))
                {
                    p.Content?.DecodeTo(ms);
                    yield return (p.FileName ?? "attachment" + (MimeTypes.TryGetExtension(p.ContentType.MimeType, out var ext) ? ext : ""),
                        ms.ToArray(), p.ContentType.MimeType, p.ContentId, !p.IsAttachment);
                }
            }
        }
    }
}
