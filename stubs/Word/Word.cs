// Stand-in for Microsoft Word's COM interop (Microsoft.Office.Interop.Word): Word is a host these
// machines lack. It reads a .docx (zip + XML) into paragraphs, runs and tables with Word's
// character positions (each paragraph ends in one mark, an inline picture is one character),
// puts Word-style CF_HTML on the clipboard on Copy, and changes the model on table delete, text
// insert and hyperlink add. A file it cannot read throws COMException. Only the members that the
// program calls are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Word
{
    public enum WdGoToItem { wdGoToLine = 3 }

    public enum WdReplace { wdReplaceNone = 0, wdReplaceOne = 1, wdReplaceAll = 2 }

    public interface _Application
    {
        bool Visible { get; set; }
        Documents Documents { get; }
        Selection Selection { get; }
        void Activate();
        void Quit();
    }

    public class ApplicationClass : _Application
    {
        public ApplicationClass()
        {
            Documents = new Documents(this);
            Selection = new Selection();
        }
        public bool Visible { get; set; }
        public Documents Documents { get; private set; }
        public Selection Selection { get; private set; }
        /// <summary>Brings Word's window to the front; there is no window here.</summary>
        public void Activate() { }
        /// <summary>
        /// Quit only drops the document list; Word would also close each open document, by default
        /// prompting to save changes.
        /// </summary>
        public void Quit() { Documents.Items.Clear(); }
    }

    public class Documents
    {
        private readonly ApplicationClass app;
        internal readonly List<Document> Items = new List<Document>();
        internal Documents(ApplicationClass app) { this.app = app; }

        /// <summary>
        /// Template and the other arguments are ignored, and the selection stays bound as before,
        /// while Word makes the new document active with the selection in it.
        /// </summary>
        public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
        {
            Document doc = new Document(app);
            doc.Body.Add(new Para(doc.Body));
            doc.Renumber();
            Items.Add(doc);
            return doc;
        }

        public Document Open(object FileName)
        {
            Document doc = new Document(app);
            // Only a .docx zip is read, so a .doc or other file that Word opens gives COMException
            // here.
            DocxReader.Read(FileName.ToString(), doc);
            Items.Add(doc);
            app.Selection.Bind(doc);
            return doc;
        }
    }

    public interface _Document { }

    internal class Run
    {
        public string Text = "";
        public bool Bold, Italic, Underline;
        public string Href, Image;
        public Run Copy(string text) { return new Run { Text = text, Bold = Bold, Italic = Italic, Underline = Underline, Href = Href, Image = Image }; }
    }

    internal class Para
    {
        public List<object> Owner;
        public TableModel Table;
        public List<Run> Runs = new List<Run>();
        public int Start;
        public Para(List<object> owner) { Owner = owner; }
        public string Text { get { return string.Concat(Runs.Select(r => r.Text)); } }
        public int End { get { return Start + Text.Length + 1; } }

        /// <summary>Splits runs so that one starts at offset, and returns its index.</summary>
        public int SplitAt(int offset)
        {
            int pos = 0;
            for (int i = 0; i < Runs.Count; i++)
            {
                Run r = Runs[i];
                if (offset == pos) return i;
                if (offset < pos + r.Text.Length)
                {
                    Runs.Insert(i + 1, r.Copy(r.Text.Substring(offset - pos)));
                    r.Text = r.Text.Substring(0, offset - pos);
                    return i + 1;
                }
                pos += r.Text.Length;
            }
            return Runs.Count;
        }
    }

    internal class TableModel
    {
        public List<List<List<object>>> Rows = new List<List<List<object>>>();
        public IEnumerable<Para> Paras { get { return Rows.SelectMany(r => r).SelectMany(c => c).Cast<Para>(); } }
    }

    public class Document : _Document
    {
        internal readonly List<object> Body = new List<object>();
        internal Document(_Application app) { Application = app; }

        public _Application Application { get; private set; }
        public Paragraphs Paragraphs { get { return new Paragraphs(this); } }
        public Tables Tables { get { return new Tables(Body.OfType<TableModel>().Select(t => new Table(this, t))); } }
        public Hyperlinks Hyperlinks { get { return new Hyperlinks(this); } }
        public Range Content { get { return new Range(this, 0, AllParas().Last().End); } }

        public Range Range(object Start, object End)
        {
            return new Range(this, Convert.ToInt32(Start), Convert.ToInt32(End));
        }

        /// <summary>
        /// The document stays in Documents.Items; Word removes a closed document from its Documents
        /// collection.
        /// </summary>
        public void Close() { Body.Clear(); }

        internal IEnumerable<Para> AllParas()
        {
            foreach (object item in Body)
            {
                if (item is Para) yield return (Para)item;
                else foreach (Para p in ((TableModel)item).Paras) yield return p;
            }
        }

        /// <summary>
        /// Each paragraph mark takes one position, but Word's end-of-row marks take none here, so
        /// past each table row positions fall one behind Word's.
        /// </summary>
        internal void Renumber()
        {
            int pos = 0;
            foreach (Para p in AllParas())
            {
                p.Start = pos;
                pos = p.End;
            }
        }

        /// <summary>The paragraph holding pos; the end of the document gives the last one.</summary>
        internal Para Locate(int pos)
        {
            return AllParas().FirstOrDefault(p => pos >= p.Start && pos < p.End) ?? AllParas().Last();
        }

        /// <summary>Moves the selection when text before or inside it is added or removed.</summary>
        private void Shift(int at, int delta)
        {
            Selection sel = Application.Selection;
            if (sel.Document != this) return;
            Func<int, int> move = p => delta >= 0 ? (p >= at ? p + delta : p) : (p >= at - delta ? p + delta : (p > at ? at : p));
            sel.SetRange(move(sel.Start), move(sel.End));
        }

        internal void InsertText(int pos, string text)
        {
            Para p = Locate(pos);
            int i = p.SplitAt(pos - p.Start);
            Run model = i > 0 ? p.Runs[i - 1] : (p.Runs.Count > 0 ? p.Runs[0] : new Run());
            Run run = model.Copy(text);
            run.Href = null;
            run.Image = null;
            p.Runs.Insert(i, run);
            Renumber();
            Shift(pos, text.Length);
        }

        internal void InsertParagraph(int pos)
        {
            Para p = Locate(pos);
            int i = p.SplitAt(pos - p.Start);
            Para next = new Para(p.Owner) { Table = p.Table };
            next.Runs.AddRange(p.Runs.Skip(i));
            p.Runs.RemoveRange(i, p.Runs.Count - i);
            p.Owner.Insert(p.Owner.IndexOf(p) + 1, next);
            Renumber();
            Shift(pos, 1);
        }

        internal void SetHyperlink(int start, int end, string href)
        {
            foreach (Para p in AllParas().Where(x => x.Start < end && x.End > start).ToList())
            {
                int from = p.SplitAt(Math.Max(start - p.Start, 0));
                int to = p.SplitAt(Math.Min(end - p.Start, p.Text.Length));
                for (int i = from; i < to; i++) p.Runs[i].Href = href;
            }
        }

        internal void DeleteTable(TableModel table)
        {
            int start = table.Paras.First().Start, end = table.Paras.Last().End;
            int index = Body.IndexOf(table);
            Body.RemoveAt(index);
            if (index == Body.Count) Body.Add(new Para(Body));
            Renumber();
            Shift(start, start - end);
        }

        internal string Text(int start, int end)
        {
            StringBuilder sb = new StringBuilder();
            foreach (Para p in AllParas().Where(x => x.Start < end && x.End > start))
            {
                // A paragraph ending a table cell gives only \r here, where Word's text gives \r\a
                // for the end-of-cell mark.
                string text = p.Text + "\r";
                int from = Math.Max(start - p.Start, 0);
                sb.Append(text.Substring(from, Math.Min(end - p.Start, text.Length) - from));
            }
            return sb.ToString();
        }

        /// <summary>The HTML that Word puts on the clipboard for [start, end).</summary>
        internal string Html(int start, int end)
        {
            StringBuilder sb = new StringBuilder();
            foreach (object item in Body)
            {
                Para para = item as Para;
                if (para != null)
                {
                    if (para.Start < end && para.End > start) sb.Append(ParaHtml(para, start, end));
                    continue;
                }
                TableModel table = (TableModel)item;
                if (!table.Paras.Any(p => p.Start < end && p.End > start)) continue;
                sb.Append("<table class=MsoTableGrid border=1 cellspacing=0 cellpadding=0>\r\n");
                foreach (List<List<object>> row in table.Rows)
                {
                    sb.Append("<tr>");
                    foreach (List<object> cell in row)
                    {
                        sb.Append("<td valign=top>");
                        foreach (Para p in cell) sb.Append(ParaHtml(p, start, end));
                        sb.Append("</td>");
                    }
                    sb.Append("</tr>\r\n");
                }
                sb.Append("</table>\r\n");
            }
            return sb.ToString();
        }

        private static string ParaHtml(Para p, int start, int end)
        {
            StringBuilder sb = new StringBuilder("<p class=MsoNormal>");
            int pos = p.Start;
            foreach (Run r in p.Runs)
            {
                int from = Math.Max(start - pos, 0), to = Math.Min(end - pos, r.Text.Length);
                pos += r.Text.Length;
                if (from >= to) continue;
                string html = r.Image != null ? "<img src=\"file:///" + r.Image.TrimStart('/') + "\">"
                    : r.Text.Substring(from, to - from).Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\v", "<br>").Replace("\t", " ");
                if (r.Underline) html = "<u>" + html + "</u>";
                if (r.Italic) html = "<i>" + html + "</i>";
                if (r.Bold) html = "<b>" + html + "</b>";
                if (r.Href != null) html = "<a href=\"" + r.Href + "\">" + html + "</a>";
                sb.Append(html);
            }
            if (p.Runs.Count == 0 || p.Text.Length == 0) sb.Append("&nbsp;");
            return sb.Append("</p>\r\n").ToString();
        }
    }

    public class Paragraphs
    {
        private readonly Document doc;
        internal Paragraphs(Document doc) { this.doc = doc; }
        public int Count { get { return doc.AllParas().Count(); } }
        /// <summary>1-based, as in Word.</summary>
        public Paragraph this[int index]
        {
            get
            {
                Para p = doc.AllParas().ElementAt(index - 1);
                return new Paragraph(new Range(doc, p.Start, p.End));
            }
        }
    }

    public class Paragraph
    {
        internal Paragraph(Range range) { Range = range; }
        public Range Range { get; private set; }
    }

    public class Range
    {
        private readonly Document doc;
        internal Range(Document doc, int start, int end)
        {
            this.doc = doc;
            Start = start;
            End = end;
        }
        public int Start { get; set; }
        public int End { get; set; }
        public string Text { get { return doc.Text(Start, End); } }
        public Find Find { get { return new Find(doc); } }

        public void InsertAfter(string Text)
        {
            doc.InsertText(End, Text);
            End += Text.Length;
        }

        /// <summary>Puts the range on the clipboard as CF_HTML ("HTML Format") and as text.</summary>
        public void Copy()
        {
            string html = "<html>\r\n<body lang=ZH-CN>\r\n<!--StartFragment-->" + doc.Html(Start, End) + "<!--EndFragment-->\r\n</body>\r\n</html>";
            string header = "Version:0.9\r\nStartHTML:{0:D10}\r\nEndHTML:{1:D10}\r\nStartFragment:{2:D10}\r\nEndFragment:{3:D10}\r\n";
            int headerLength = string.Format(header, 0, 0, 0, 0).Length;
            Func<string, int> offset = s => headerLength + Encoding.UTF8.GetByteCount(html.Substring(0, html.IndexOf(s)));
            string cf = string.Format(header, headerLength, headerLength + Encoding.UTF8.GetByteCount(html),
                offset("<!--StartFragment-->") + 20, offset("<!--EndFragment-->")) + html;
            System.Windows.Forms.DataObject data = new System.Windows.Forms.DataObject();
            data.SetData(System.Windows.Forms.DataFormats.Html, new MemoryStream(Encoding.UTF8.GetBytes(cf)));
            data.SetData(System.Windows.Forms.DataFormats.UnicodeText, Text);
            System.Windows.Forms.Clipboard.SetDataObject(data, true);
        }
    }

    public class Selection
    {
        internal Document Document;
        public int Start { get; private set; }
        public int End { get; private set; }
        /// <summary>
        /// Name and Size are only stored: typed text never takes them, while Word applies them to
        /// the selection and to what is typed next.
        /// </summary>
        public Font Font { get; private set; }
        public Selection() { Font = new Font(); }

        internal void Bind(Document doc)
        {
            Document = doc;
            Start = End = 0;
        }

        public void SetRange(int Start, int End)
        {
            this.Start = Start;
            this.End = End;
        }

        public Range Range { get { return new Range(Document, Start, End); } }

        public Tables Tables
        {
            get
            {
                return new Tables(Document.Body.OfType<TableModel>()
                    .Where(t => t.Paras.Any(p => p.Start < End && p.End > Start))
                    .Select(t => new Table(Document, t)));
            }
        }

        /// <summary>Scrolls Word's window to the selection; nothing is drawn here.</summary>
        public Range GoTo(ref object What, ref object Which, ref object Count, ref object Name)
        {
            // Every argument is ignored and the selection stays put; Word's GoTo moves the
            // selection to the start of the item asked for, such as a line.
            return Range;
        }

        public void TypeText(string Text)
        {
            // A non-empty selection's text is kept and the new text goes before it, where Word by
            // default replaces the selection; Shift moves Start past the new text and End is then
            // collapsed onto it.
            Document.InsertText(Start, Text);
            End = Start;
        }

        public void TypeParagraph()
        {
            // As with TypeText, selected text is kept; after the split the selection sits at the
            // start of the new paragraph.
            Document.InsertParagraph(Start);
            End = Start;
        }
    }

    public class Font
    {
        public string Name { get; set; }
        public float Size { get; set; }
    }

    public class Tables : IEnumerable
    {
        private readonly List<Table> items;
        internal Tables(IEnumerable<Table> items) { this.items = items.ToList(); }
        public int Count { get { return items.Count; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Table
    {
        private readonly Document doc;
        private readonly TableModel model;
        internal Table(Document doc, TableModel model)
        {
            this.doc = doc;
            this.model = model;
        }
        public Range Range { get { return new Range(doc, model.Paras.First().Start, model.Paras.Last().End); } }
        public Rows Rows { get { return new Rows(model.Rows.Count); } }
        public Columns Columns { get { return new Columns(model.Rows.Max(r => r.Count)); } }

        /// <summary>1-based row and column.</summary>
        public Cell Cell(int Row, int Column)
        {
            // A column past the row's end gives an empty range at 0, and a row out of range throws
            // ArgumentOutOfRangeException, where Word throws COMException for a missing cell.
            List<object> cell = model.Rows[Row - 1].ElementAtOrDefault(Column - 1) ?? new List<object>();
            List<Para> paras = cell.Cast<Para>().ToList();
            return new Cell(new Range(doc, paras.Count > 0 ? paras[0].Start : 0, paras.Count > 0 ? paras.Last().End : 0));
        }

        public void Delete() { doc.DeleteTable(model); }
    }

    public class Rows
    {
        internal Rows(int count) { Count = count; }
        public int Count { get; private set; }
    }

    public class Columns
    {
        internal Columns(int count) { Count = count; }
        public int Count { get; private set; }
    }

    public class Cell
    {
        internal Cell(Range range) { Range = range; }
        public Range Range { get; private set; }
    }

    public class Hyperlinks
    {
        private readonly Document doc;
        internal Hyperlinks(Document doc) { this.doc = doc; }
        public void Add(object Anchor, object Address, ref object SubAddress, ref object ScreenTip, ref object TextToDisplay, ref object Target)
        {
            // SubAddress, ScreenTip, TextToDisplay and Target are ignored and nothing is returned;
            // Word inserts a HYPERLINK field, shows TextToDisplay in place of the anchor text when
            // given, and returns the Hyperlink.
            Range range = (Range)Anchor;
            doc.SetHyperlink(range.Start, range.End, Address.ToString());
        }
    }

    public class Find
    {
        private readonly Document doc;
        internal Find(Document doc) { this.doc = doc; }
        public void ClearFormatting() { }

        /// <summary>Replaces FindText by ReplaceWith inside each run, as a regular expression when MatchWildcards is true.</summary>
        public bool Execute(ref object FindText, ref object MatchCase, ref object MatchWholeWord, ref object MatchWildcards, ref object MatchSoundsLike, ref object MatchAllWordForms, ref object Forward, ref object Wrap, ref object Format, ref object ReplaceWith, ref object Replace, ref object MatchKashida, ref object MatchDiacritics, ref object MatchAlefHamza, ref object MatchControl)
        {
            // MatchCase, MatchWholeWord, Forward, Wrap, Format and Replace are ignored: the search
            // is always case-sensitive, covers the text runs of the whole document rather than the
            // range, and replaces every match even for wdReplaceNone; wildcards are .NET regular
            // expressions, not Word's syntax, and a match spanning two runs is missed.
            string pattern = true.Equals(MatchWildcards) ? FindText.ToString() : Regex.Escape(FindText.ToString());
            bool found = false;
            foreach (Run run in doc.AllParas().SelectMany(p => p.Runs).Where(r => r.Image == null))
            {
                found |= Regex.IsMatch(run.Text, pattern);
                run.Text = Regex.Replace(run.Text, pattern, (ReplaceWith ?? "").ToString());
            }
            doc.Renumber();
            return found;
        }
    }

    /// <summary>Reads word/document.xml of a .docx with its relationships and pictures.</summary>
    internal static class DocxReader
    {
        private static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        private static readonly XNamespace R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

        public static void Read(string path, Document doc)
        {
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(path))
                {
                    XDocument xml = XDocument.Load(zip.GetEntry("word/document.xml").Open());
                    Dictionary<string, string> rels = new Dictionary<string, string>();
                    ZipArchiveEntry relsEntry = zip.GetEntry("word/_rels/document.xml.rels");
                    if (relsEntry != null)
                    {
                        foreach (XElement rel in XDocument.Load(relsEntry.Open()).Root.Elements())
                        {
                            rels[(string)rel.Attribute("Id")] = (string)rel.Attribute("Target");
                        }
                    }
                    string media = Path.Combine(Path.GetTempPath(), "DJToolWord", Guid.NewGuid().ToString("N"));
                    Func<string, string> image = id =>
                    {
                        ZipArchiveEntry entry = zip.GetEntry("word/" + rels[id].TrimStart('/'));
                        string file = Path.Combine(media, Path.GetFileName(entry.FullName));
                        Directory.CreateDirectory(media);
                        entry.ExtractToFile(file, true);
                        return file;
                    };
                    // Only the body is read, so headers, footers and notes are dropped, as are
                    // w:fldSimple field results and deleted text; bold, italic and underline come
                    // only from direct run properties, never from styles as in Word.
                    ReadBlocks(xml.Root.Element(W + "body").Elements(), doc.Body, null, rels, image);
                    if (!doc.Body.Any()) doc.Body.Add(new Para(doc.Body));
                    doc.Renumber();
                }
            }
            catch (Exception e)
            {
                throw new COMException("Word could not open " + path + ": " + e.Message);
            }
        }

        private static void ReadBlocks(IEnumerable<XElement> blocks, List<object> owner, TableModel table, Dictionary<string, string> rels, Func<string, string> image)
        {
            foreach (XElement block in blocks)
            {
                if (block.Name == W + "p")
                {
                    Para para = new Para(owner) { Table = table };
                    ReadRuns(block.Elements(), para, null, rels, image);
                    owner.Add(para);
                }
                else if (block.Name == W + "tbl")
                {
                    TableModel model = new TableModel();
                    foreach (XElement tr in block.Elements(W + "tr"))
                    {
                        List<List<object>> row = new List<List<object>>();
                        foreach (XElement tc in tr.Elements(W + "tc"))
                        {
                            List<object> cell = new List<object>();
                            ReadBlocks(tc.Elements(), cell, model, rels, image);
                            row.Add(cell);
                        }
                        model.Rows.Add(row);
                    }
                    owner.Add(model);
                }
                else if (block.Name == W + "sdt")
                {
                    ReadBlocks(block.Elements(W + "sdtContent").Elements(), owner, table, rels, image);
                }
            }
        }

        private static void ReadRuns(IEnumerable<XElement> items, Para para, string href, Dictionary<string, string> rels, Func<string, string> image)
        {
            foreach (XElement item in items)
            {
                if (item.Name == W + "hyperlink")
                {
                    string id = (string)item.Attribute(R + "id");
                    ReadRuns(item.Elements(), para, id != null && rels.ContainsKey(id) ? rels[id] : href, rels, image);
                }
                else if (item.Name == W + "ins" || item.Name == W + "smartTag")
                {
                    ReadRuns(item.Elements(), para, href, rels, image);
                }
                else if (item.Name == W + "r")
                {
                    XElement rPr = item.Element(W + "rPr");
                    Func<string, bool> on = name =>
                    {
                        XElement e = rPr == null ? null : rPr.Element(W + name);
                        string val = e == null ? null : (string)e.Attribute(W + "val");
                        return e != null && val != "0" && val != "false" && val != "none";
                    };
                    foreach (XElement part in item.Elements())
                    {
                        Run run = new Run { Bold = on("b"), Italic = on("i"), Underline = on("u"), Href = href };
                        if (part.Name == W + "t") run.Text = part.Value;
                        else if (part.Name == W + "tab") run.Text = "\t";
                        else if (part.Name == W + "br") run.Text = "\v";
                        else if (part.Name == W + "drawing" || part.Name == W + "pict")
                        {
                            XAttribute blip = part.Descendants().Attributes().FirstOrDefault(a => (a.Name == R + "embed" || a.Name == R + "id") && rels.ContainsKey(a.Value));
                            if (blip == null) continue;
                            run.Text = "/";
                            run.Image = image(blip.Value);
                        }
                        else continue;
                        para.Runs.Add(run);
                    }
                }
            }
        }
    }
}
