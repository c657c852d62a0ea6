// Stands in for Aspose.Email.Storage.Mbox (paid, not to be had here): writes the mboxrd format with MimeKit.
using System;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MimeKit;

namespace Aspose.Email.Storage.Mbox
{
    public class MboxLoadOptions
    {
        public bool LeaveOpen { get; set; }
        public Encoding PreferredTextEncoding { get; set; }
    }

    public class MboxrdStorageWriter : IDisposable
    {
        readonly Stream stream;
        public MboxrdStorageWriter(string fileName, bool leaveOpen) { stream = File.Create(fileName); }

        // A "From sender date" line, the message with ">From " quoting (one more '>' on lines that match ^>*From ), a blank line.
        public string WriteMessage(MailMessage message)
        {
            var ms = new MemoryStream();
            message.Mime.WriteTo(new FormatOptions { NewLineFormat = NewLineFormat.Unix }, ms);
            var sender = message.Mime.From.Mailboxes.FirstOrDefault()?.Address;
            var date = message.Date == DateTime.MinValue ? DateTime.Now : message.Date;
            var text = Encoding.UTF8.GetString(ms.ToArray());
            var sb = new StringBuilder("From " + (string.IsNullOrEmpty(sender) ? "MAILER-DAEMON" : sender) + " "
                + date.ToUniversalTime().ToString("ddd MMM d HH:mm:ss yyyy", CultureInfo.InvariantCulture) + "\n");
            sb.Append(Regex.Replace(text, "^(>*From )", ">$1", RegexOptions.Multiline));
            if (!text.EndsWith("\n")) sb.Append('\n');
            sb.Append('\n');
            var b = Encoding.UTF8.GetBytes(sb.ToString());
            stream.Write(b, 0, b.Length);
            return message.Mime.MessageId ?? "";
        }

        public void Dispose() => stream.Dispose();
    }
}
