// Stand-in for NetOffice.WordApi: Word does not exist on Linux. Documents are kept as a list of
// paragraphs (text and style) read from .txt, .rtf and Open XML files and written as RTF, plain
// text or an Open XML document. A file it cannot read throws, as Word does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using NetOffice.WordApi.Enums;
using Ox = DocumentFormat.OpenXml.Wordprocessing;
using DocumentFormat.OpenXml.Packaging;

namespace NetOffice.WordApi.Enums
{
    public enum WdAlertLevel { wdAlertsNone = 0, wdAlertsMessageBox = -2, wdAlertsAll = -1 }
    public enum WdSaveOptions { wdDoNotSaveChanges = 0, wdPromptToSaveChanges = -2, wdSaveChanges = -1 }
    public enum WdSaveFormat
    {
        wdFormatDocument = 0, wdFormatTemplate = 1, wdFormatText = 2, wdFormatRTF = 6,
        wdFormatDocumentDefault = 16, wdFormatPDF = 17, wdFormatXPS = 18
    }
}

namespace NetOffice.WordApi
{
    public class Paragraph
    {
        public string Text = "";
        public string Style = "";
    }

    public class Application : COMObject
    {
        public Application()
        {
            Documents = new Documents(this);
        }

        public WdAlertLevel DisplayAlerts { get; set; }
        public Documents Documents { get; }

        public void Quit(params object[] options)
        {
            Documents.List.Clear();
        }
    }

    public class Documents : COMObject
    {
        internal readonly List<Document> List = new List<Document>();
        internal Documents(Application application) { Application = application; }
        public Application Application { get; }
        public int Count => List.Count;

        /// <summary>Reads the file's paragraphs; ConfirmConversions, ReadOnly and the rest change nothing here.</summary>
        public Document Open(object fileName, params object[] options)
        {
            string path = Convert.ToString(fileName);
            var document = new Document(this, path);
            document.Paragraphs.AddRange(WordFile.Read(path));
            List.Add(document);
            return document;
        }
    }

    public class Document : COMObject
    {
        private readonly Documents _documents;
        internal Document(Documents documents, string fullName)
        {
            _documents = documents;
            FullName = fullName;
        }

        public string FullName { get; private set; }
        public List<Paragraph> Paragraphs { get; } = new List<Paragraph>();

        /// <summary>Writes the document to FileName in FileFormat; the further arguments keep Word's defaults.</summary>
        public void SaveAs(object fileName, object fileFormat, params object[] options)
        {
            string path = Convert.ToString(fileName);
            WdSaveFormat format = fileFormat is WdSaveFormat f ? f
                : fileFormat is int i ? (WdSaveFormat)i : WdSaveFormat.wdFormatDocumentDefault;
            WordFile.Write(path, format, Paragraphs);
            FullName = path;
        }

        public void Close(params object[] options)
        {
            _documents.List.Remove(this);
        }
    }

    /// <summary>Reads and writes the file formats the stand-in supports.</summary>
    internal static class WordFile
    {
        static readonly string[] OpenXmlExtensions = { ".docx", ".docm", ".dotx", ".dotm", ".dot", ".doc" };

        public static List<Paragraph> Read(string path)
        {
            if (!File.Exists(path))
                throw new COMException("Sorry, we couldn't find your file: " + path);
            byte[] bytes = File.ReadAllBytes(path);
            bool zip = bytes.Length > 1 && bytes[0] == 'P' && bytes[1] == 'K';
            if (zip || OpenXmlExtensions.Contains(Path.GetExtension(path).ToLowerInvariant()))
                return ReadOpenXml(path);
            string text = Encoding.Default.GetString(bytes);
            if (text.StartsWith("{\\rtf"))
                return ReadRtf(text);
            if (Array.IndexOf(bytes, (byte)0) >= 0)
                throw new COMException("Word experienced an error trying to open the file: " + path);
            text = File.ReadAllText(path);
            return text.Replace("\r\n", "\n").TrimEnd('\n').Split('\n', '\r')
                .Select(t => new Paragraph { Text = t }).ToList();
        }

        static List<Paragraph> ReadOpenXml(string path)
        {
            try
            {
                using (var package = WordprocessingDocument.Open(path, false))
                {
                    return package.MainDocumentPart.Document.Body.Descendants<Ox.Paragraph>()
                        .Select(p => new Paragraph
                        {
                            Text = string.Concat(p.Descendants<Ox.Text>().Select(t => t.Text)),
                            Style = p.ParagraphProperties?.ParagraphStyleId?.Val?.Value ?? ""
                        }).ToList();
                }
            }
            catch (Exception ex)
            {
                throw new COMException("Word experienced an error trying to open the file: " + path, ex);
            }
        }

        /// <summary>Keeps the text of an RTF file: groups that hold no text are skipped, \par ends a paragraph.</summary>
        static List<Paragraph> ReadRtf(string rtf)
        {
            var paragraphs = new List<Paragraph>();
            var current = new StringBuilder();
            var skip = new Stack<bool>();
            bool skipping = false;
            int ucSkip = 0;
            for (int i = 0; i < rtf.Length; i++)
            {
                char c = rtf[i];
                if (c == '{') { skip.Push(skipping); continue; }
                if (c == '}') { skipping = skip.Count > 0 && skip.Pop(); continue; }
                if (c == '\r' || c == '\n') continue;
                if (c != '\\')
                {
                    if (ucSkip > 0) ucSkip--;
                    else if (!skipping) current.Append(c);
                    continue;
                }
                char next = i + 1 < rtf.Length ? rtf[i + 1] : ' ';
                if (next == '\\' || next == '{' || next == '}')
                {
                    if (!skipping) current.Append(next);
                    i++;
                    continue;
                }
                if (next == '\'')
                {
                    if (!skipping && i + 3 < rtf.Length)
                        current.Append(Encoding.GetEncoding(1252).GetString(new[] { System.Convert.ToByte(rtf.Substring(i + 2, 2), 16) }));
                    i += 3;
                    continue;
                }
                if (next == '*') { skipping = true; i++; continue; }
                int start = i + 1, end = start;
                while (end < rtf.Length && char.IsLetter(rtf[end])) end++;
                string word = rtf.Substring(start, end - start);
                int numberStart = end;
                if (end < rtf.Length && rtf[end] == '-') end++;
                while (end < rtf.Length && char.IsDigit(rtf[end])) end++;
                string number = rtf.Substring(numberStart, end - numberStart);
                if (end < rtf.Length && rtf[end] == ' ') end++;
                i = end - 1;
                switch (word)
                {
                    case "fonttbl": case "colortbl": case "stylesheet": case "info": case "pict":
                    case "header": case "footer": case "listtable": case "listoverridetable":
                        skipping = true; break;
                    case "par":
                        if (!skipping) { paragraphs.Add(new Paragraph { Text = current.ToString() }); current.Clear(); }
                        break;
                    case "tab": if (!skipping) current.Append('\t'); break;
                    case "line": if (!skipping) current.Append('\v'); break;
                    case "u":
                        if (!skipping) current.Append((char)(short)int.Parse(number));
                        ucSkip = 1;
                        break;
                }
            }
            if (current.Length > 0) paragraphs.Add(new Paragraph { Text = current.ToString() });
            return paragraphs;
        }

        public static void Write(string path, WdSaveFormat format, List<Paragraph> paragraphs)
        {
            switch (format)
            {
                case WdSaveFormat.wdFormatRTF:
                    File.WriteAllText(path, WriteRtf(paragraphs), Encoding.ASCII);
                    break;
                case WdSaveFormat.wdFormatText:
                    File.WriteAllLines(path, paragraphs.Select(p => p.Text));
                    break;
                default:
                    WriteOpenXml(path, paragraphs);
                    break;
            }
        }

        static string WriteRtf(List<Paragraph> paragraphs)
        {
            var rtf = new StringBuilder("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0 Times New Roman;}}\r\n");
            foreach (var paragraph in paragraphs)
            {
                rtf.Append("\\pard ");
                foreach (char c in paragraph.Text)
                {
                    if (c == '\\' || c == '{' || c == '}') rtf.Append('\\').Append(c);
                    else if (c == '\t') rtf.Append("\\tab ");
                    else if (c == '\v') rtf.Append("\\line ");
                    else if (c > 127) rtf.Append("\\u").Append((int)(short)c).Append('?');
                    else rtf.Append(c);
                }
                rtf.Append("\\par\r\n");
            }
            return rtf.Append('}').ToString();
        }

        static void WriteOpenXml(string path, List<Paragraph> paragraphs)
        {
            using (var package = WordprocessingDocument.Create(path, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                var body = new Ox.Body();
                foreach (var paragraph in paragraphs)
                {
                    var p = new Ox.Paragraph(new Ox.Run(new Ox.Text(paragraph.Text) { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve }));
                    if (paragraph.Style != "")
                        p.PrependChild(new Ox.ParagraphProperties(new Ox.ParagraphStyleId { Val = paragraph.Style }));
                    body.Append(p);
                }
                package.AddMainDocumentPart().Document = new Ox.Document(body);
            }
        }
    }
}
