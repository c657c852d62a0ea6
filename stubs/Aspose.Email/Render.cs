// Stands in for Aspose.Email's HTML and MHTML output (paid, not to be had here): the item as an HTML page (a header
// block, the contact / appointment / task fields the format flags ask for, then the body); MHTML is built with MimeKit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Aspose.Email.Mapi;
using MimeKit;

namespace Aspose.Email
{
    internal static class Render
    {
        // Flag bits shared by HtmlFormatOptions and MhtFormatOptions.
        const int WriteHeader = 1, CalendarEvent = 4, TaskFields = 8, VCardInfo = 16;

        internal static void Html(MapiMessage m, Stream output, int flags)
        {
            var page = Page(m, flags, a => "data:" + (a.MimeTag ?? "application/octet-stream") + ";base64," + Convert.ToBase64String(a.BinaryData ?? new byte[0]));
            var b = Encoding.UTF8.GetBytes(page);
            output.Write(b, 0, b.Length);
        }

        internal static void Mht(MapiMessage m, Stream output, int flags)
        {
            var mime = new MimeMessage();
            mime.From.Add(new MailboxAddress(m.SenderName, m.SenderSmtpAddress.Length > 0 ? m.SenderSmtpAddress : m.SenderEmailAddress));
            mime.Subject = m.Subject;
            if (m.DeliveryTime != DateTime.MinValue) mime.Date = m.DeliveryTime;
            var html = new TextPart("html") { ContentTransferEncoding = ContentEncoding.QuotedPrintable };
            html.SetText(Encoding.UTF8, Page(m, flags, null));
            var related = new MultipartRelated { html };
            foreach (var a in m.Attachments)
            {
                var name = a.LongFileName ?? a.FileName ?? "attachment";
                var part = new MimePart(ContentType.TryParse(a.MimeTag ?? "", out var t) ? t : ContentType.Parse(MimeTypes.GetMimeType(name)))
                {
                    Content = new MimeContent(new MemoryStream(a.BinaryData ?? new byte[0])), ContentTransferEncoding = ContentEncoding.Base64,
                    ContentLocation = new Uri(Uri.EscapeDataString(name), UriKind.Relative),
                };
                if (!string.IsNullOrEmpty(a.ContentId)) part.ContentId = a.ContentId;
                else part.ContentDisposition = new ContentDisposition(ContentDisposition.Attachment) { FileName = name };
                related.Add(part);
            }
            mime.Body = related;
            mime.WriteTo(output);
        }

        static string Page(MapiMessage m, int flags, Func<MapiAttachment, string> cid)
        {
            var rows = new List<(string, string)>();
            string Date(DateTime d) => d == DateTime.MinValue ? "" : d.ToString("dddd, MMMM d, yyyy h:mm tt", CultureInfo.InvariantCulture);
            if ((flags & WriteHeader) != 0)
            {
                string from = m.SenderName.Length > 0 && m.SenderEmailAddress.Length > 0 && m.SenderName != m.SenderEmailAddress
                    ? m.SenderName + " <" + m.SenderEmailAddress + ">" : m.SenderName + (m.SenderName.Length > 0 ? "" : m.SenderEmailAddress);
                rows.AddRange(new[] { ("From", from), ("Sent", Date(m.DeliveryTime)), ("To", m.DisplayTo), ("Cc", m.DisplayCc), ("Subject", m.Subject) });
            }
            var item = m.ToMapiMessageItem();
            if ((flags & VCardInfo) != 0 && item is MapiContact c)
            {
                rows.AddRange(new[] { ("Full Name", c.NameInfo.DisplayName), ("Nickname", c.NameInfo.Nickname), ("Job Title", c.ProfessionalInfo.Title),
                    ("Company", c.ProfessionalInfo.CompanyName), ("E-mail", c.ElectronicAddresses.Email1.EmailAddress), ("E-mail 2", c.ElectronicAddresses.Email2.EmailAddress),
                    ("E-mail 3", c.ElectronicAddresses.Email3.EmailAddress), ("Business Address", c.PhysicalAddresses.WorkAddress.Address),
                    ("Home Address", c.PhysicalAddresses.HomeAddress.Address), ("Other Address", c.PhysicalAddresses.OtherAddress.Address) });
                foreach (var p in typeof(MapiContactTelephonePropertySet).GetProperties())
                    rows.Add((Regex.Replace(p.Name.Replace("TelephoneNumber", " Phone").Replace("PhoneNumber", " Phone"), "(?<=[a-z0-9])(?=[A-Z])", " "), (string)p.GetValue(c.Telephones)));
            }
            if ((flags & CalendarEvent) != 0 && item is MapiCalendar a)
                rows.AddRange(new[] { ("Location", a.Location), ("Start", Date(a.StartDate)), ("End", Date(a.EndDate)), ("Recurrence", a.Recurrence as string),
                    ("Organizer", a.Organizer.DisplayName), ("Attendees", string.Join("; ", a.Attendees.AppointmentRecipients.Select(r => r.DisplayName.Length > 0 ? r.DisplayName : r.EmailAddress))) });
            if ((flags & TaskFields) != 0 && item is MapiTask t)
                rows.AddRange(new[] { ("Start Date", Date(t.StartDate)), ("Due Date", Date(t.DueDate)), ("Status", t.Status.ToString()), ("Owner", t.Users.Owner),
                    ("Recurrence", t.Recurrence as string) });

            var sb = new StringBuilder("<!DOCTYPE html>\r\n<html><head><meta charset=\"utf-8\"><title>" + E(m.Subject) + "</title></head>\r\n<body>\r\n");
            if (rows.Any(r => !string.IsNullOrEmpty(r.Item2)))
            {
                sb.Append("<table style=\"font-family:Segoe UI,Arial,sans-serif;font-size:10pt\">\r\n");
                foreach (var (k, v) in rows)
                    if (!string.IsNullOrEmpty(v)) sb.Append("<tr><td style=\"vertical-align:top\"><b>").Append(E(k)).Append(":</b></td><td>").Append(E(v)).Append("</td></tr>\r\n");
                sb.Append("</table>\r\n<hr>\r\n");
            }
            string body;
            if (m.BodyHtml.Length > 0)
            {
                var match = Regex.Match(m.BodyHtml, @"<body[^>]*>(.*)</body>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                body = match.Success ? match.Groups[1].Value : m.BodyHtml;
                if (cid != null)
                    foreach (var att in m.Attachments.Where(x => !string.IsNullOrEmpty(x.ContentId)))
                        body = Regex.Replace(body, "cid:" + Regex.Escape(att.ContentId.Trim('<', '>')), cid(att).Replace("$", "$$"), RegexOptions.IgnoreCase);
            }
            else body = "<div style=\"font-family:Segoe UI,Arial,sans-serif;font-size:10pt\">" + E(m.Body).Replace("\r\n", "\n").Replace("\n", "<br>\r\n") + "</div>";
            return sb.Append(body).Append("\r\n</body></html>\r\n").ToString();
        }

        static string E(string s) => (s ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
    }
}
