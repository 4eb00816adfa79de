// Part of the Word stand-in: writes a document's lines as a fixed-layout file, PDF with the
// standard Helvetica font, or XPS with a TrueType font of this machine embedded.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Text;

namespace NetOffice.WordApi
{
    internal static class FixedFormat
    {
        private const int LinesPerPage = 50;

        /// <summary>
        /// Pages hold a fixed 50 lines each, and long lines are never wrapped, unlike Word's own
        /// page layout. An empty document still gives one blank page.
        /// </summary>
        private static IEnumerable<List<string>> Pages(List<string> lines) =>
            Enumerable.Range(0, Math.Max(1, (lines.Count + LinesPerPage - 1) / LinesPerPage)).Select(p => lines.Skip(p * LinesPerPage).Take(LinesPerPage).ToList());

        public static void WritePdf(string path, List<string> lines)
        {
            // Text is encoded as Windows-1252 for the standard Helvetica font, so characters
            // outside that code page become the encoding's replacement character. Word, by
            // contrast, embeds the fonts it uses.
            var encoding = Encoding.GetEncoding(1252);
            var pages = Pages(lines).ToList();
            var objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", null, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>" };
            var kids = new List<string>();
            foreach (var page in pages)
            {
                var content = new StringBuilder("BT /F1 11 Tf 14 TL 56 800 Td\n");
                foreach (var line in page)
                    content.Append('(').Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '\n");
                content.Append("ET");
                objects.Add("<< /Length " + encoding.GetByteCount(content.ToString()) + " >>\nstream\n" + content + "\nendstream");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (objects.Count) + " 0 R >>");
                kids.Add(objects.Count + " 0 R");
            }
            objects[1] = "<< /Type /Pages /Kids [" + string.Join(" ", kids) + "] /Count " + pages.Count + " >>";
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            int position = encoding.GetByteCount(pdf.ToString());
            for (int i = 0; i < objects.Count; i++)
            {
                string text = (i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n";
                offsets.Add(position);
                pdf.Append(text);
                position += encoding.GetByteCount(text);
            }
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets) pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(position).Append("\n%%EOF\n");
            File.WriteAllBytes(path, encoding.GetBytes(pdf.ToString()));
        }

        public static void WriteXps(string path, List<string> lines)
        {
            var font = Directory.Exists("/usr/share/fonts") ? Directory.GetFiles("/usr/share/fonts", "*.ttf", SearchOption.AllDirectories).OrderBy(f => f).FirstOrDefault() : null;
            // Word would not throw here. This stub needs a .ttf file under /usr/share/fonts and
            // throws COMException when it finds none.
            if (font == null) throw new System.Runtime.InteropServices.COMException("No TrueType font to embed in the XPS document.");
            if (File.Exists(path)) File.Delete(path);
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                void Write(string name, string text) { using (var writer = new StreamWriter(zip.CreateEntry(name).Open())) writer.Write(text); }
                var pages = Pages(lines).ToList();
                Write("[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"fdseq\" ContentType=\"application/vnd.ms-package.xps-fixeddocumentsequence+xml\"/><Default Extension=\"fdoc\" ContentType=\"application/vnd.ms-package.xps-fixeddocument+xml\"/><Default Extension=\"fpage\" ContentType=\"application/vnd.ms-package.xps-fixedpage+xml\"/><Default Extension=\"ttf\" ContentType=\"application/vnd.ms-opentype\"/></Types>");
                Write("_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"R0\" Type=\"http://schemas.microsoft.com/xps/2005/06/fixedrepresentation\" Target=\"/FixedDocSeq.fdseq\"/></Relationships>");
                Write("FixedDocSeq.fdseq", "<FixedDocumentSequence xmlns=\"http://schemas.microsoft.com/xps/2005/06\"><DocumentReference Source=\"/Documents/1/FixedDoc.fdoc\"/></FixedDocumentSequence>");
                Write("Documents/1/FixedDoc.fdoc", "<FixedDocument xmlns=\"http://schemas.microsoft.com/xps/2005/06\">" + string.Concat(pages.Select((p, i) => "<PageContent Source=\"Pages/" + (i + 1) + ".fpage\"/>")) + "</FixedDocument>");
                for (int i = 0; i < pages.Count; i++)
                    Write("Documents/1/Pages/" + (i + 1) + ".fpage", "<FixedPage xmlns=\"http://schemas.microsoft.com/xps/2005/06\" Width=\"816\" Height=\"1056\">" +
                        string.Concat(pages[i].Select((l, n) => l.Length == 0 ? "" : "<Glyphs FontUri=\"/Resources/font.ttf\" FontRenderingEmSize=\"14\" OriginX=\"72\" OriginY=\"" + (72 + 18 * n) + "\" Fill=\"#FF000000\" UnicodeString=\"" + SecurityElement.Escape(l.StartsWith("{") ? "{}" + l : l) + "\"/>")) + "</FixedPage>");
                zip.CreateEntryFromFile(font, "Resources/font.ttf");
            }
        }
    }
}
