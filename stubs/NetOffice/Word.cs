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
    public enum WdSeekView { wdSeekMainDocument = 0, wdSeekPrimaryHeader = 1, wdSeekPrimaryFooter = 4, wdSeekCurrentPageHeader = 9, wdSeekCurrentPageFooter = 10 }
    public enum WdFieldType { wdFieldPage = 33, wdFieldNumPages = 26 }
    public enum WdStatistic { wdStatisticWords = 0, wdStatisticLines = 1, wdStatisticPages = 2, wdStatisticParagraphs = 4 }
    public enum WdExportFormat { wdExportFormatPDF = 17, wdExportFormatXPS = 18 }
    public enum WdExportOptimizeFor { wdExportOptimizeForPrint = 0, wdExportOptimizeForOnScreen = 1 }
    public enum WdExportRange { wdExportAllDocument = 0 }
    public enum WdExportItem { wdExportDocumentContent = 0 }
    public enum WdExportCreateBookmarks { wdExportCreateNoBookmarks = 0 }
    public enum WdOpenFormat { wdOpenFormatAuto = 0, wdOpenFormatWebPages = 7 }
    public enum WdParagraphAlignment { wdAlignParagraphLeft = 0, wdAlignParagraphCenter = 1, wdAlignParagraphRight = 2, wdAlignParagraphJustify = 3 }
}

namespace NetOffice.WordApi
{
    /// <summary>A paragraph of a story; fields and pictures stand in its text as ObjectMark, in the order of Objects.</summary>
    public class Paragraph
    {
        public const char ObjectMark = '\uFFFC';
        public string Text = "";
        public string Style = "";
        public WdParagraphAlignment Alignment;
        public List<string> Objects = new List<string>();
        internal List<Paragraph> Story;
        internal Document Document;

        public Range Range => new Range(Document, Story, this, 0, Text.Length, true);

        internal void Insert(int at, string text, string obj = null)
        {
            if (obj != null) Objects.Insert(Text.Substring(0, at).Count(c => c == ObjectMark), obj);
            Text = Text.Insert(at, obj != null ? ObjectMark.ToString() : text);
        }

        internal void Remove(int start, int end)
        {
            int first = Text.Substring(0, start).Count(c => c == ObjectMark);
            Objects.RemoveRange(first, Text.Substring(start, end - start).Count(c => c == ObjectMark));
            Text = Text.Remove(start, end - start);
        }

        internal Paragraph Split(int at)
        {
            int objects = Text.Substring(0, at).Count(c => c == ObjectMark);
            var next = new Paragraph { Text = Text.Substring(at), Style = Style, Alignment = Alignment, Story = Story, Document = Document, Objects = Objects.Skip(objects).ToList() };
            Objects.RemoveRange(objects, Objects.Count - objects);
            Text = Text.Substring(0, at);
            Story.Insert(Story.IndexOf(this) + 1, next);
            return next;
        }
    }

    public class _Application : COMObject
    {
        public _Application()
        {
            Documents = new Documents((Application)this);
            Selection = new Selection(this);
            ActiveWindow = new Window(Selection);
        }

        public WdAlertLevel DisplayAlerts { get; set; }
        public bool CheckLanguage { get; set; }
        public bool Visible { get; set; }
        /// <summary>
        /// Always "14.0", the version string of Word 2010, whatever the caller expects; real Word
        /// reports the version of the copy that is running.
        /// </summary>
        public string Version => "14.0";
        public Documents Documents { get; }
        public Selection Selection { get; }
        public Window ActiveWindow { get; }

        public Application Application => (Application)this;

        /// <summary>
        /// Does nothing in this stub; in Word, Activate brings the application window to the front.
        /// </summary>
        public void Activate() { }

        /// <summary>A document stays valid until it is closed.</summary>
        public bool IsObjectValid(object obj) => obj is Document document && Documents.List.Contains(document);

        /// <summary>
        /// The options are ignored and every open document is dropped without saving. In Word,
        /// wdSaveChanges would save them and wdPromptToSaveChanges would ask the user.
        /// </summary>
        public void Quit(params object[] options)
        {
            Documents.List.Clear();
        }
    }

    public class Application : _Application
    {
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
            return Load(Convert.ToString(fileName), Convert.ToString(fileName));
        }

        /// <summary>A new document holding the template's text, bookmarks, styles and table of contents.</summary>
        public Document Add(object template = null, params object[] options)
        {
            return Load(template == null ? null : Convert.ToString(template), "Document" + (List.Count + 1));
        }

        Document Load(string path, string name)
        {
            var document = new Document(this, name);
            if (path != null) WordFile.Read(path, document);
            if (document.Body.Count == 0) document.Body.Add(new Paragraph());
            foreach (var story in new[] { document.Body, document.Header, document.Footer })
                foreach (var paragraph in story) { paragraph.Story = story; paragraph.Document = document; }
            List.Add(document);
            Application.Selection.Current = new Range(document, document.Body, document.Body[0], 0, 0);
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
        internal Application Application => _documents.Application;
        internal readonly List<Paragraph> Body = new List<Paragraph>(), Header = new List<Paragraph>(), Footer = new List<Paragraph>();
        internal readonly HashSet<string> Styles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        internal readonly Dictionary<string, Range> Bookmarks = new Dictionary<string, Range>(StringComparer.OrdinalIgnoreCase);
        internal readonly List<TableOfContents> Contents = new List<TableOfContents>();

        public IReadOnlyList<Paragraph> Paragraphs => Body;

        /// <summary>Tables of contents, counted from 1 as in Word.</summary>
        public IReadOnlyList<TableOfContents> TablesOfContents => new[] { (TableOfContents)null }.Concat(Contents).ToList();

        /// <summary>Pages are the stretches of the body between page breaks (\f).</summary>
        public int ComputeStatistics(WdStatistic statistic, object includeFootnotesAndEndnotes = null)
        {
            switch (statistic)
            {
                case WdStatistic.wdStatisticPages: return 1 + Body.Sum(p => p.Text.Count(c => c == '\f'));
                case WdStatistic.wdStatisticParagraphs: return Body.Count;
                // Anything not handled above, wdStatisticLines included, gives the word count
                // here. Word counts laid-out lines for wdStatisticLines.
                default: return Body.Sum(p => p.Text.Split(new[] { ' ', '\t', '\v', '\f' }, StringSplitOptions.RemoveEmptyEntries).Length);
            }
        }

        /// <summary>Writes the document to FileName in FileFormat; the further arguments keep Word's defaults.</summary>
        public void SaveAs(object fileName, object fileFormat = null, params object[] options)
        {
            string path = Convert.ToString(fileName);
            WdSaveFormat format = fileFormat is WdSaveFormat f ? f
                : fileFormat is int i ? (WdSaveFormat)i : WdSaveFormat.wdFormatDocumentDefault;
            WordFile.Write(path, format, this);
            FullName = path;
        }

        public void Close(params object[] options)
        {
            _documents.List.Remove(this);
        }

        public void Activate() { }

        public Window ActiveWindow => Application.ActiveWindow;

        /// <summary>Writes the body's text as a PDF or XPS file; the further arguments keep Word's defaults.</summary>
        public void ExportAsFixedFormat(string outputFileName, WdExportFormat exportFormat, params object[] options)
        {
            var lines = Body.Select(p => p.Text.Replace("\f", "")).ToList();
            if (exportFormat == WdExportFormat.wdExportFormatPDF) FixedFormat.WritePdf(outputFileName, lines);
            else FixedFormat.WriteXps(outputFileName, lines);
        }
    }

    public class TableOfContents
    {
        internal Paragraph Anchor;

        /// <summary>Lists the body's MQ_Header1 to MQ_Header9 paragraphs after the anchor, in styles TOC1 to TOC9.</summary>
        public void Update()
        {
            var body = Anchor.Story;
            int at = body.IndexOf(Anchor) + 1;
            while (at < body.Count && body[at].Style.StartsWith("TOC", StringComparison.OrdinalIgnoreCase)) body.RemoveAt(at);
            foreach (var heading in body.Where(p => p.Style.StartsWith("MQ_Header", StringComparison.OrdinalIgnoreCase)).ToList())
                body.Insert(at++, new Paragraph { Text = heading.Text.Replace(Paragraph.ObjectMark.ToString(), "").Replace('\v', ' '), Style = "TOC" + heading.Style.Substring(9), Story = body, Document = Anchor.Document });
        }

        /// <summary>The stand-in lays out no pages, so there are no numbers to update.</summary>
        public void UpdatePageNumbers()
        {
        }
    }

    /// <summary>A stretch of one paragraph, or whole paragraphs when Whole is set.</summary>
    public class Range
    {
        internal Document Document;
        internal List<Paragraph> Story;
        internal Paragraph Paragraph;
        internal int Start, End;
        internal bool Whole;
        internal List<Paragraph> Paragraphs;

        internal Range(Document document, List<Paragraph> story, Paragraph paragraph, int start, int end, bool whole = false)
        {
            Document = document; Story = story; Paragraph = paragraph; Start = start; End = end; Whole = whole;
            Paragraphs = new List<Paragraph> { paragraph };
        }

        /// <summary>The paragraph style; setting one the document lacks throws, as Word does.</summary>
        public object Style
        {
            get => Paragraph.Style;
            set
            {
                string name = Convert.ToString(value);
                // Document.Styles is filled only when an Open XML file is read, so plain-text, RTF
                // and new blank documents have no styles at all. Setting even "Normal" on them
                // throws here, while every Word document has the built-in styles.
                if (!Document.Styles.Contains(name)) throw new COMException("The requested member of the collection does not exist: " + name);
                foreach (var paragraph in Paragraphs) paragraph.Style = name;
            }
        }

        public ParagraphFormat ParagraphFormat => new ParagraphFormat(this);

        /// <summary>WdGoToBookmark (-1) to the named bookmark, or to the predefined \Page; a missing bookmark throws.</summary>
        public Range GoTo(object what = null, object which = null, object count = null, object name = null)
        {
            // The what, which and count arguments are ignored; only the name decides the target.
            // Word uses them, for example to go to a given page number.
            string bookmark = Convert.ToString(name);
            if (bookmark == "\\Page")
            {
                var body = Document.Body;
                int index = Math.Max(0, body.IndexOf(Paragraph)), first = index, last = index;
                while (first > 0 && !body[first - 1].Text.Contains('\f')) first--;
                while (last < body.Count - 1 && !body[last].Text.Contains('\f')) last++;
                return new Range(Document, body, body[first], 0, 0, true) { Paragraphs = body.GetRange(first, last - first + 1) };
            }
            if (!Document.Bookmarks.TryGetValue(bookmark, out Range range) || !range.Story.Contains(range.Paragraph))
                throw new COMException("The requested member of the collection does not exist: " + bookmark);
            return new Range(Document, range.Story, range.Paragraph, Math.Min(range.Start, range.Paragraph.Text.Length), Math.Min(range.End, range.Paragraph.Text.Length));
        }

        /// <summary>Removes the text, or the whole paragraphs and their bookmarks; a story keeps one empty paragraph.</summary>
        public void Delete()
        {
            if (!Whole) { Paragraph.Remove(Start, End); End = Start; return; }
            foreach (var paragraph in Paragraphs) Story.Remove(paragraph);
            foreach (var name in Document.Bookmarks.Where(b => Paragraphs.Contains(b.Value.Paragraph)).Select(b => b.Key).ToList()) Document.Bookmarks.Remove(name);
            if (Story.Count == 0) Story.Add(new Paragraph { Story = Story, Document = Document });
            var selection = Document.Application?.Selection;
            if (selection != null && Paragraphs.Contains(selection.Current.Paragraph)) selection.Current = new Range(Document, Story, Story[0], 0, 0);
        }

        public void Select()
        {
            Document.Application.Selection.Current = this;
        }
    }

    public class ParagraphFormat
    {
        private readonly Range _range;
        internal ParagraphFormat(Range range) { _range = range; }

        public WdParagraphAlignment Alignment
        {
            get => _range.Paragraph.Alignment;
            set { foreach (var paragraph in _range.Paragraphs) paragraph.Alignment = value; }
        }
    }

    /// <summary>The insertion point of the active document, in the story that SeekView chose.</summary>
    public class Selection
    {
        private readonly _Application _application;
        internal Range Current;
        internal Range SavedBody;
        internal Selection(_Application application) { _application = application; }

        /// <summary>
        /// This range is collapsed to the end of Current. Word's Selection.Range spans the whole
        /// selection.
        /// </summary>
        public Range Range => new Range(Current.Document, Current.Story, Current.Paragraph, Current.End, Current.End);
        public InlineShapes InlineShapes => new InlineShapes(this);
        public Fields Fields => new Fields(this);
        public Paragraphs Paragraphs => new Paragraphs(Current.Paragraphs);

        public void GoTo(object what = null, object which = null, object count = null, object name = null)
        {
            Current = Range.GoTo(what, which, count, name);
            Current.Start = Current.End = Current.Start;
        }

        public void TypeText(string text)
        {
            Insert(text, null);
        }

        internal void Insert(string text, string obj)
        {
            var at = Range;
            at.Paragraph.Insert(at.Start, text, obj);
            Current = new Range(at.Document, at.Story, at.Paragraph, at.Start + (obj != null ? 1 : text.Length), at.Start + (obj != null ? 1 : text.Length));
        }

        public void TypeParagraph()
        {
            var at = Range;
            Current = new Range(at.Document, at.Story, at.Paragraph.Split(at.Start), 0, 0);
        }

        /// <summary>Removes the selected paragraphs (the clipboard is not kept).</summary>
        public void Cut()
        {
            if (Current.Whole) Current.Delete();
        }
    }

    public class Paragraphs
    {
        private readonly List<Paragraph> _paragraphs;
        internal Paragraphs(List<Paragraph> paragraphs) { _paragraphs = paragraphs; }
        public Paragraph First => _paragraphs[0];
        public Paragraph Last => _paragraphs[_paragraphs.Count - 1];
        public int Count => _paragraphs.Count;
    }

    public class InlineShapes
    {
        private readonly Selection _selection;
        internal InlineShapes(Selection selection) { _selection = selection; }

        /// <summary>Inserts the picture at the insertion point; a missing file throws.</summary>
        public void AddPicture(string fileName, object linkToFile = null, object saveWithDocument = null, object range = null)
        {
            if (!File.Exists(fileName)) throw new COMException("The file could not be found: " + fileName);
            // The linkToFile, saveWithDocument and range arguments are ignored, and the picture
            // always goes in at the insertion point. Word places it at the given range when one is
            // passed.
            _selection.Insert(null, "picture:" + fileName);
        }
    }

    public class Fields
    {
        private readonly Selection _selection;
        internal Fields(Selection selection) { _selection = selection; }

        public void Add(Range range, object type = null, object text = null, object preserveFormatting = null)
        {
            _selection.Current = range;
            // The text and preserveFormatting arguments are ignored, and every field type except
            // wdFieldNumPages is stored as PAGE. Word inserts a field of the type it is given.
            _selection.Insert(null, type is WdFieldType t && t == WdFieldType.wdFieldNumPages ? "NUMPAGES" : "PAGE");
        }
    }

    public class Window
    {
        /// <summary>
        /// Always 0 in this stub, which has no window; Word returns the real window handle.
        /// </summary>
        public int Hwnd => 0;
        internal Window(Selection selection) { Selection = selection; ActivePane = new Pane(selection); }
        public Selection Selection { get; }
        public Pane ActivePane { get; }
    }

    public class Pane
    {
        internal Pane(Selection selection) { View = new View(selection); }
        public View View { get; }
    }

    public class View
    {
        private readonly Selection _selection;
        private WdSeekView _seekView;
        internal View(Selection selection) { _selection = selection; }

        /// <summary>Moves the insertion point to the end of the header or footer, or back to where it was in the body.</summary>
        public WdSeekView SeekView
        {
            get => _seekView;
            set
            {
                var document = _selection.Current.Document;
                if (_seekView == WdSeekView.wdSeekMainDocument) _selection.SavedBody = _selection.Current;
                _seekView = value;
                if (value == WdSeekView.wdSeekMainDocument) { _selection.Current = _selection.SavedBody; return; }
                var story = value == WdSeekView.wdSeekCurrentPageFooter || value == WdSeekView.wdSeekPrimaryFooter ? document.Footer : document.Header;
                if (story.Count == 0) story.Add(new Paragraph { Story = story, Document = document });
                var last = story[story.Count - 1];
                _selection.Current = new Range(document, story, last, last.Text.Length, last.Text.Length);
            }
        }
    }

    /// <summary>Reads and writes the file formats the stand-in supports.</summary>
    internal static class WordFile
    {
        /// <summary>
        /// Files ending in .doc or .dot also go to the Open XML reader, so a binary Word 97-2003
        /// file fails to open here, although Word reads it.
        /// </summary>
        static readonly string[] OpenXmlExtensions = { ".docx", ".docm", ".dotx", ".dotm", ".dot", ".doc" };

        public static void Read(string path, Document document)
        {
            document.Body.AddRange(ReadParagraphs(path, document));
        }

        static List<Paragraph> ReadParagraphs(string path, Document document)
        {
            if (!File.Exists(path))
                throw new COMException("Sorry, we couldn't find your file: " + path);
            byte[] bytes = File.ReadAllBytes(path);
            bool zip = bytes.Length > 1 && bytes[0] == 'P' && bytes[1] == 'K';
            if (zip || OpenXmlExtensions.Contains(Path.GetExtension(path).ToLowerInvariant()))
                return ReadOpenXml(path, document);
            string text = Encoding.Default.GetString(bytes);
            if (text.StartsWith("{\\rtf"))
                return ReadRtf(text);
            if (Array.IndexOf(bytes, (byte)0) >= 0)
                throw new COMException("Word experienced an error trying to open the file: " + path);
            text = File.ReadAllText(path);
            return text.Replace("\r\n", "\n").TrimEnd('\n').Split('\n', '\r')
                .Select(t => new Paragraph { Text = t }).ToList();
        }

        static List<Paragraph> ReadOpenXml(string path, Document document)
        {
            try
            {
                using (var package = WordprocessingDocument.Open(path, false))
                {
                    var main = package.MainDocumentPart;
                    foreach (var style in main.StyleDefinitionsPart?.Styles?.Elements<Ox.Style>() ?? Enumerable.Empty<Ox.Style>())
                        document.Styles.Add(style.StyleId?.Value ?? "");
                    document.Header.AddRange(main.HeaderParts.Take(1).SelectMany(h => h.Header.Elements<Ox.Paragraph>()).Select(p => ReadParagraph(p, document, document.Header)));
                    document.Footer.AddRange(main.FooterParts.Take(1).SelectMany(f => f.Footer.Elements<Ox.Paragraph>()).Select(p => ReadParagraph(p, document, document.Footer)));
                    return main.Document.Body.Descendants<Ox.Paragraph>().Select(p => ReadParagraph(p, document, document.Body)).ToList();
                }
            }
            catch (Exception ex)
            {
                throw new COMException("Word experienced an error trying to open the file: " + path, ex);
            }
        }

        /// <summary>Text, tabs and breaks become text; fields and pictures objects; bookmark starts remember their place.</summary>
        static Paragraph ReadParagraph(Ox.Paragraph source, Document document, List<Paragraph> story)
        {
            var paragraph = new Paragraph { Style = source.ParagraphProperties?.ParagraphStyleId?.Val?.Value ?? "", Story = story, Document = document };
            // Only centred justification is read back. Right-aligned and justified paragraphs load
            // as left-aligned, whereas Word keeps their alignment.
            if (source.ParagraphProperties?.Justification?.Val?.Value == Ox.JustificationValues.Center) paragraph.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
            foreach (var element in source.Descendants())
            {
                int at = paragraph.Text.Length;
                if (element is Ox.Text text) paragraph.Insert(at, text.Text);
                else if (element is Ox.TabChar) paragraph.Insert(at, "\t");
                else if (element is Ox.Break brk) paragraph.Insert(at, brk.Type?.Value == Ox.BreakValues.Page ? "\f" : "\v");
                else if (element is Ox.Drawing) paragraph.Insert(at, null, "picture:");
                else if (element is Ox.SimpleField field)
                {
                    string instruction = field.Instruction.Value.Trim();
                    if (instruction.StartsWith("TOC")) document.Contents.Add(new TableOfContents { Anchor = paragraph });
                    paragraph.Insert(at, null, instruction.Split(' ')[0]);
                }
                else if (element is Ox.BookmarkStart start && start.Name?.Value != "_GoBack")
                    document.Bookmarks[start.Name.Value] = new Range(document, story, paragraph, at, at);
            }
            return paragraph;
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

        public static void Write(string path, WdSaveFormat format, Document document)
        {
            switch (format)
            {
                case WdSaveFormat.wdFormatRTF:
                    File.WriteAllText(path, WriteRtf(document.Body), Encoding.ASCII);
                    break;
                case WdSaveFormat.wdFormatText:
                    File.WriteAllLines(path, document.Body.Select(p => p.Text.Replace(Paragraph.ObjectMark.ToString(), "")));
                    break;
                // wdFormatDocument, wdFormatTemplate, wdFormatPDF and wdFormatXPS all end up here
                // as an Open XML document. Word would write a binary .doc, a .dot template, a PDF
                // or an XPS file respectively.
                default:
                    WriteOpenXml(path, document);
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
                    // Styles, alignment, header and footer are not written to the RTF output; Word
                    // keeps them in RTF.
                    if (c == '\\' || c == '{' || c == '}') rtf.Append('\\').Append(c);
                    else if (c == '\t') rtf.Append("\\tab ");
                    else if (c == '\v') rtf.Append("\\line ");
                    else if (c == '\f') rtf.Append("\\page ");
                    else if (c == Paragraph.ObjectMark) continue;
                    else if (c > 127) rtf.Append("\\u").Append((int)(short)c).Append('?');
                    else rtf.Append(c);
                }
                rtf.Append("\\par\r\n");
            }
            return rtf.Append('}').ToString();
        }

        static void WriteOpenXml(string path, Document document)
        {
            using (var package = WordprocessingDocument.Create(path, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                var main = package.AddMainDocumentPart();
                main.AddNewPart<StyleDefinitionsPart>().Styles = new Ox.Styles(document.Styles.Select(s =>
                    new Ox.Style(new Ox.StyleName { Val = s }) { Type = Ox.StyleValues.Paragraph, StyleId = s }));
                var header = main.AddNewPart<HeaderPart>();
                header.Header = new Ox.Header(WriteParagraphs(document.Header, document, header));
                var footer = main.AddNewPart<FooterPart>();
                footer.Footer = new Ox.Footer(WriteParagraphs(document.Footer, document, footer));
                var body = new Ox.Body(WriteParagraphs(document.Body, document, main));
                body.Append(new Ox.SectionProperties(
                    new Ox.HeaderReference { Type = Ox.HeaderFooterValues.Default, Id = main.GetIdOfPart(header) },
                    new Ox.FooterReference { Type = Ox.HeaderFooterValues.Default, Id = main.GetIdOfPart(footer) }));
                main.Document = new Ox.Document(body);
            }
        }

        static IEnumerable<Ox.Paragraph> WriteParagraphs(List<Paragraph> story, Document document, OpenXmlPart part)
        {
            foreach (var paragraph in story)
            {
                var p = new Ox.Paragraph(new Ox.ParagraphProperties(
                    new Ox.ParagraphStyleId { Val = paragraph.Style == "" ? "Normal" : paragraph.Style },
                    new Ox.Justification { Val = paragraph.Alignment == WdParagraphAlignment.wdAlignParagraphCenter ? Ox.JustificationValues.Center : Ox.JustificationValues.Left }));
                foreach (var bookmark in document.Bookmarks.Where(b => b.Value.Paragraph == paragraph))
                {
                    string id = document.Bookmarks.Keys.ToList().IndexOf(bookmark.Key).ToString();
                    p.Append(new Ox.BookmarkStart { Name = bookmark.Key, Id = id }, new Ox.BookmarkEnd { Id = id });
                }
                var run = new Ox.Run();
                int objectIndex = 0;
                foreach (char c in paragraph.Text)
                {
                    if (c == Paragraph.ObjectMark)
                    {
                        string obj = paragraph.Objects[objectIndex++];
                        if (obj.StartsWith("picture:")) run.Append(Picture(obj.Substring(8), part));
                        else { p.Append(run, new Ox.SimpleField(new Ox.Run(new Ox.Text("1"))) { Instruction = " " + obj + " " }); run = new Ox.Run(); }
                    }
                    else if (c == '\t') run.Append(new Ox.TabChar());
                    else if (c == '\v') run.Append(new Ox.Break());
                    else if (c == '\f') run.Append(new Ox.Break { Type = Ox.BreakValues.Page });
                    else if (run.LastChild is Ox.Text text) text.Text += c;
                    else run.Append(new Ox.Text(c.ToString()) { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve });
                }
                p.Append(run);
                yield return p;
            }
        }

        /// <summary>An inline picture holding the image file; a picture read from a file without its image is left out.</summary>
        static DocumentFormat.OpenXml.OpenXmlElement Picture(string file, OpenXmlPart part)
        {
            if (file == "") return new Ox.Text("");
            long cx, cy;
            using (var image = System.Drawing.Image.FromFile(file)) { cx = image.Width * 9525L; cy = image.Height * 9525L; }
            var imagePart = part is MainDocumentPart main ? main.AddImagePart(ImagePartType.Png) : part is HeaderPart header ? header.AddImagePart(ImagePartType.Png) : ((FooterPart)part).AddImagePart(ImagePartType.Png);
            using (var stream = File.OpenRead(file)) imagePart.FeedData(stream);
            string id = part.GetIdOfPart(imagePart), name = Path.GetFileName(file);
            return new Ox.Drawing("<w:drawing xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><wp:inline xmlns:wp=\"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing\">"
                + $"<wp:extent cx=\"{cx}\" cy=\"{cy}\"/><wp:docPr id=\"1\" name=\"{name}\"/><a:graphic xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\"><a:graphicData uri=\"http://schemas.openxmlformats.org/drawingml/2006/picture\">"
                + $"<pic:pic xmlns:pic=\"http://schemas.openxmlformats.org/drawingml/2006/picture\"><pic:nvPicPr><pic:cNvPr id=\"0\" name=\"{name}\"/><pic:cNvPicPr/></pic:nvPicPr>"
                + $"<pic:blipFill><a:blip r:embed=\"{id}\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"/><a:stretch><a:fillRect/></a:stretch></pic:blipFill>"
                + $"<pic:spPr><a:xfrm><a:off x=\"0\" y=\"0\"/><a:ext cx=\"{cx}\" cy=\"{cy}\"/></a:xfrm><a:prstGeom prst=\"rect\"/></pic:spPr></pic:pic></a:graphicData></a:graphic></wp:inline></w:drawing>");
        }
    }
}
