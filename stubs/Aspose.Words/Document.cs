// Stand-in for Aspose.Words.Document (paid, not to be had here), a plain converter with no layout engine:
// it reads the MHTML (with MimeKit) or HTML the program hands it and saves it as HTML or MHTML as given,
// or as its text (header and body in reading order) to PDF (PDFsharp, DejaVu Sans), DOCX (Open XML SDK) or RTF (.doc).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml.Packaging;
using MimeKit;
using MimeKit.Text;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    /// <summary>
    /// Imitates Aspose.Words.Document with one HTML string as its whole model: loading fills it,
    /// and each Save format is made from that string or from the loaded bytes.
    /// </summary>
    public enum SaveFormat { Doc, Docx, Html, Mhtml, Pdf }

    public class Document
    {
        private static readonly HashSet<HtmlTagId> Lines = new HashSet<HtmlTagId> { HtmlTagId.Address, HtmlTagId.Body, HtmlTagId.Caption,
            HtmlTagId.Center, HtmlTagId.DD, HtmlTagId.Div, HtmlTagId.DT, HtmlTagId.Form, HtmlTagId.LI, HtmlTagId.TR };
        private static readonly HashSet<HtmlTagId> Paragraphs = new HashSet<HtmlTagId> { HtmlTagId.BlockQuote, HtmlTagId.DL, HtmlTagId.H1,
            HtmlTagId.H2, HtmlTagId.H3, HtmlTagId.H4, HtmlTagId.H5, HtmlTagId.H6, HtmlTagId.HR, HtmlTagId.OL, HtmlTagId.P, HtmlTagId.Pre,
            HtmlTagId.Table, HtmlTagId.UL };
        private byte[] raw;
        private bool mhtml;
        private string html;

        public Document(Stream stream)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            Load(ms.ToArray());
        }

        public Document(string fileName)
        {
            Load(File.ReadAllBytes(fileName));
        }

        private void Load(byte[] bytes)
        {
            raw = bytes;
            string head = Encoding.ASCII.GetString(bytes, 0, Math.Min(bytes.Length, 2048));
            // Any input whose first non-blank character is not '<' is parsed as MIME. A DOCX, DOC
            // or PDF passed in is therefore not read as such, unlike Aspose.Words, which detects
            // and loads those formats.
            mhtml = !head.TrimStart('?', ' ', '\t', '\r', '\n').StartsWith("<"); // a byte order mark reads as '?'
            if (mhtml)
            {
                var message = MimeMessage.Load(new MemoryStream(bytes));
                html = message.HtmlBody ?? "<pre>" + System.Net.WebUtility.HtmlEncode(message.TextBody) + "</pre>";
                return;
            }
            var charset = Regex.Match(head, @"charset\s*=\s*[""']?([\w-]+)", RegexOptions.IgnoreCase);
            Encoding encoding = Encoding.UTF8;
            try { if (charset.Success) encoding = Encoding.GetEncoding(charset.Groups[1].Value); } catch (ArgumentException) { }
            using (var reader = new StreamReader(new MemoryStream(bytes), encoding, true))
                html = reader.ReadToEnd();
        }

        public void Save(string fileName, SaveFormat saveFormat)
        {
            using (var file = File.Create(fileName))
            {
                if (saveFormat == SaveFormat.Html && mhtml)
                    using (var writer = new StreamWriter(file, new UTF8Encoding(true))) writer.Write(html);
                else if (saveFormat == SaveFormat.Html || saveFormat == SaveFormat.Mhtml && mhtml)
                    file.Write(raw, 0, raw.Length);
                else if (saveFormat == SaveFormat.Mhtml)
                {
                    var part = new TextPart("html") { ContentTransferEncoding = ContentEncoding.QuotedPrintable };
                    part.SetText("utf-8", html);
                    new MimeMessage { Body = new MultipartRelated { part } }.WriteTo(file);
                }
                else if (saveFormat == SaveFormat.Pdf)
                    SavePdf(TextLines(), file);
                else if (saveFormat == SaveFormat.Docx)
                    using (var docx = WordprocessingDocument.Create(file, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                        docx.AddMainDocumentPart().Document = new W.Document(new W.Body(TextLines().Select(line =>
                            new W.Paragraph(new W.Run(new W.Text(line) { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve })))));
                else
                {
                    var rtf = new StringBuilder(@"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\uc1\f0\fs20 ");
                    foreach (string line in TextLines())
                    {
                        foreach (char c in line)
                            rtf.Append(c == '\\' || c == '{' || c == '}' ? "\\" + c : c > 127 ? "\\u" + (short)c + "?" : c.ToString());
                        rtf.Append("\\par\r\n");
                    }
                    byte[] bytes = Encoding.ASCII.GetBytes(rtf.Append('}').ToString());
                    file.Write(bytes, 0, bytes.Length);
                }
            }
        }

        // The text of the HTML: block elements end lines, table cells are spaced, script/style/title dropped.
        private List<string> TextLines()
        {
            var text = new StringBuilder();
            var tokenizer = new HtmlTokenizer(new StringReader(html));
            int skip = 0;
            bool pre = false;
            while (tokenizer.ReadNextToken(out HtmlToken token))
            {
                if (token is HtmlTagToken tag)
                {
                    if (tag.Id == HtmlTagId.Script || tag.Id == HtmlTagId.Style || tag.Id == HtmlTagId.Title)
                        skip = Math.Max(0, skip + (tag.IsEmptyElement ? 0 : tag.IsEndTag ? -1 : 1));
                    else if (tag.Id == HtmlTagId.Br)
                        text.Append('\n');
                    else if (Lines.Contains(tag.Id) || Paragraphs.Contains(tag.Id))
                        Break(text, Paragraphs.Contains(tag.Id) ? 2 : 1);
                    else if ((tag.Id == HtmlTagId.TD || tag.Id == HtmlTagId.TH) && !tag.IsEndTag && text.Length > 0 && !char.IsWhiteSpace(text[text.Length - 1]))
                        text.Append(' ');
                    if (tag.Id == HtmlTagId.Pre)
                        pre = !tag.IsEndTag;
                }
                else if (token.Kind == HtmlTokenKind.Data && skip == 0)
                {
                    string data = pre ? ((HtmlDataToken)token).Data : Regex.Replace(((HtmlDataToken)token).Data, @"\s+", " ");
                    text.Append(pre || text.Length > 0 && text[text.Length - 1] != '\n' ? data : data.TrimStart());
                }
            }
            var lines = new List<string>();
            foreach (string line in text.ToString().Split('\n').Select(l => Regex.Replace(l, @"[\x00-\x1F]", " ").Trim()))
                if (line.Length > 0 || lines.Count > 0 && lines[lines.Count - 1].Length > 0)
                    lines.Add(line);
            if (lines.Count > 0 && lines[lines.Count - 1].Length == 0)
                lines.RemoveAt(lines.Count - 1);
            return lines;
        }

        // Ends the text with n line breaks (1: new line, 2: blank line).
        private static void Break(StringBuilder text, int n)
        {
            int count = 0;
            while (count < text.Length && text[text.Length - 1 - count] == '\n')
                count++;
            if (text.Length > 0 && count < n)
                text.Append('\n', n - count);
        }

        private static void SavePdf(List<string> lines, Stream stream)
        {
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new DejaVuFonts();
            var pdf = new PdfDocument();
            var font = new XFont("DejaVu Sans", 10, XFontStyleEx.Regular, new XPdfFontOptions(PdfFontEncoding.Unicode));
            const double margin = 50, lineHeight = 13;
            XGraphics graphics = null;
            double y = 0, width = 0, bottom = 0;
            foreach (string line in lines.DefaultIfEmpty(""))
            {
                string rest = line;
                do
                {
                    if (graphics == null || y + lineHeight > bottom)
                    {
                        graphics?.Dispose();
                        PdfPage page = pdf.AddPage();
                        page.Size = PdfSharp.PageSize.A4;
                        graphics = XGraphics.FromPdfPage(page);
                        width = page.Width.Point - 2 * margin;
                        bottom = page.Height.Point - margin;
                        y = margin;
                    }
                    int n = Fit(graphics, font, rest, width);
                    if (n > 0)
                        graphics.DrawString(rest.Substring(0, n), font, XBrushes.Black, margin, y, XStringFormats.TopLeft);
                    rest = rest.Substring(n).TrimStart();
                    y += lineHeight;
                } while (rest.Length > 0);
            }
            graphics.Dispose();
            pdf.Save(stream, false);
        }

        // How many characters of s fit in width: up to the last space that fits, or cut inside a long word.
        private static int Fit(XGraphics graphics, XFont font, string s, double width)
        {
            if (graphics.MeasureString(s, font).Width <= width)
                return s.Length;
            int n = 1;
            while (graphics.MeasureString(s.Substring(0, n + 1), font).Width <= width)
                n++;
            int space = s.LastIndexOf(' ', n);
            return space > 0 ? space : n;
        }

        private class DejaVuFonts : IFontResolver
        {
            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                return new FontResolverInfo(isBold ? "DejaVuSans-Bold" : "DejaVuSans");
            }

            public byte[] GetFont(string faceName)
            {
                return File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/" + faceName + ".ttf");
            }
        }
    }
}
