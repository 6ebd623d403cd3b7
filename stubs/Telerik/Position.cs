// Stands in for Telerik's positions, selection and document editor: a position is an inline and an offset in its text; nothing lays out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Selection;

namespace Telerik.Windows.Documents
{
    public class DocumentPosition
    {
        private readonly RadDocument document;
        private Inline inline;
        private int offset;

        public DocumentPosition(RadDocument document) { this.document = document; }
        public DocumentPosition(DocumentPosition position) { MoveToPosition(position); document = position.document; }

        /// <summary>Nothing lays out: every position sits at the origin.</summary>
        public PointF Location => PointF.Empty;
        public bool IsPositionInsideTable => inline?.GetParentOfType<TableCell>() != null;

        #region Moving

        private List<Inline> Inlines => document.EnumerateChildrenOfType<Inline>().ToList();
        private static int Length(Inline i) => (i as Span)?.Text?.Length ?? 0;
        private int Index => inline == null ? -1 : Inlines.IndexOf(inline);

        private bool Set(Inline to, int at)
        {
            if (to == null) return false;
            inline = to;
            offset = Math.Max(0, Math.Min(at, Length(to)));
            return true;
        }

        public void MoveToPosition(DocumentPosition position) { inline = position.inline; offset = position.offset; }
        /// <summary>
        /// Ignores the location and leaves the position where it was; in Telerik this moves the
        /// position to the point in the laid-out document nearest that location.
        /// </summary>
        public void SetPosition(PointF location) { }
        public void MoveToInline(Inline to) => Set(to, 0);
        public void MoveToFirstPositionInDocument() => Set(Inlines.FirstOrDefault(), 0);
        public void MoveToLastPositionInDocument() { Inline last = Inlines.LastOrDefault(); Set(last, last == null ? 0 : Length(last)); }
        public void MoveToStartOfDocumentElement(DocumentElement element) => Set(element as Inline ?? element.EnumerateChildrenOfType<Inline>().FirstOrDefault(), 0);

        public void MoveToEndOfDocumentElement(DocumentElement element)
        {
            Inline last = element as Inline ?? element.EnumerateChildrenOfType<Inline>().LastOrDefault();
            Set(last, last == null ? 0 : Length(last));
        }

        public void MoveToFirstPositionInParagraph() => MoveToStartOfDocumentElement(inline?.GetParentOfType<Paragraph>() ?? (DocumentElement)inline);
        public void MoveToLastPositionInParagraph() => MoveToEndOfDocumentElement(inline?.GetParentOfType<Paragraph>() ?? (DocumentElement)inline);
        public void MoveToFirstPositionInTableCell() => MoveToStartOfDocumentElement(inline?.GetParentOfType<TableCell>() ?? (DocumentElement)inline);

        public bool MoveToNext() => offset < Length(inline) ? Set(inline, offset + 1) : MoveToNextInline();
        public bool MoveToPrevious() => offset > 0 ? Set(inline, offset - 1) : MoveToPreviousInline();
        public bool MoveToNextInline() { List<Inline> all = Inlines; int i = all.IndexOf(inline); return i + 1 < all.Count && Set(all[i + 1], 0); }
        public bool MoveToPreviousInline() { Inline previous = GetPreviousInline(); return previous != null && Set(previous, Length(previous)); }

        public bool MoveToNextWordStart()
        {
            bool moved = false;
            while (MoveToNext()) { moved = true; if (offset > 0 && char.IsWhiteSpace(((Span)inline).Text[offset - 1])) break; }
            return moved;
        }

        public bool MoveToPreviousWordStart()
        {
            bool moved = false;
            while (MoveToPrevious()) { moved = true; if (offset == 0 || char.IsWhiteSpace(((Span)inline).Text[offset - 1])) break; }
            return moved;
        }

        /// <summary>Without lines there is nothing above or below.</summary>
        public bool MoveUp() => false;
        public bool MoveDown() => false;

        #endregion

        #region Reading

        public Inline GetCurrentInline() => inline;
        public Inline GetPreviousInline() { List<Inline> all = Inlines; int i = all.IndexOf(inline); return i > 0 ? all[i - 1] : null; }
        public int GetCurrentPositionInSpan() => offset;

        public string GetCurrentWord()
        {
            string text = (inline as Span)?.Text ?? string.Empty;
            int start = offset, end = offset;
            while (start > 0 && !char.IsWhiteSpace(text[start - 1])) start--;
            while (end < text.Length && !char.IsWhiteSpace(text[end])) end++;
            return text.Substring(start, end - start);
        }

        /// <summary>
        /// All six box getters give null here, as nothing is laid out; Telerik returns the layout
        /// box that holds the position.
        /// </summary>
        public InlineLayoutBox GetCurrentInlineBox() => null;
        public SpanLayoutBox GetCurrentSpanBox() => null;
        public ParagraphLayoutBox GetCurrentParagraphBox() => null;
        public SectionLayoutBox GetCurrentSectionBox() => null;
        public TableLayoutBox GetCurrentTableBox() => null;
        public TableCellLayoutBox GetCurrentTableCellBox() => null;

        #endregion

        #region Comparing

        private static int Compare(DocumentPosition a, DocumentPosition b) => a.Index != b.Index ? a.Index.CompareTo(b.Index) : a.offset.CompareTo(b.offset);

        public static bool operator <(DocumentPosition a, DocumentPosition b) => Compare(a, b) < 0;
        public static bool operator >(DocumentPosition a, DocumentPosition b) => Compare(a, b) > 0;
        public static bool operator <=(DocumentPosition a, DocumentPosition b) => Compare(a, b) <= 0;
        public static bool operator >=(DocumentPosition a, DocumentPosition b) => Compare(a, b) >= 0;
        public static bool operator ==(DocumentPosition a, DocumentPosition b) => ReferenceEquals(a, b) || (!(a is null) && a.Equals(b));
        public static bool operator !=(DocumentPosition a, DocumentPosition b) => !(a == b);
        public override bool Equals(object obj) => obj is DocumentPosition p && p.inline == inline && p.offset == offset;
        public override int GetHashCode() => (inline?.GetHashCode() ?? 0) ^ offset;

        #endregion
    }
}

namespace Telerik.Windows.Documents.Selection
{
    public class SelectionRange
    {
        public DocumentPosition StartPosition { get; set; }
        public DocumentPosition EndPosition { get; set; }
    }

    public class SelectionRangeCollection : List<SelectionRange>
    {
        public SelectionRange Last => Count > 0 ? this[Count - 1] : null;
    }

    public class DocumentSelection
    {
        private readonly RadDocument document;

        public DocumentSelection(RadDocument document) { this.document = document; }

        public SelectionRangeCollection Ranges { get; } = new SelectionRangeCollection();
        public bool IsEmpty => Ranges.All(r => r.EndPosition == null || r.StartPosition == r.EndPosition);

        public void Clear() => Ranges.Clear();
        public void SetSelectionStart(DocumentPosition position) { Clear(); AddSelectionStart(position); }
        public void AddSelectionStart(DocumentPosition position) => Ranges.Add(new SelectionRange { StartPosition = new DocumentPosition(position) });
        public void AddSelectionEnd(DocumentPosition position) => Ranges.Last.EndPosition = new DocumentPosition(position);

        public void SelectAll()
        {
            DocumentPosition start = new DocumentPosition(document), end = new DocumentPosition(document);
            start.MoveToFirstPositionInDocument();
            end.MoveToLastPositionInDocument();
            Clear();
            AddSelectionStart(start);
            AddSelectionEnd(end);
        }

        /// <summary>The inlines that start inside a range.</summary>
        internal IEnumerable<Inline> SelectedInlines()
        {
            foreach (SelectionRange range in Ranges.Where(r => r.EndPosition != null))
            {
                DocumentPosition p = new DocumentPosition(range.StartPosition);
                do { if (p.GetCurrentInline() != null) yield return p.GetCurrentInline(); }
                while (p.MoveToNextInline() && p < range.EndPosition);
            }
        }

        /// <summary>
        /// Joins the whole text of each span that starts inside a range, so a span selected only in
        /// part comes back whole; Telerik returns just the selected characters.
        /// </summary>
        public string GetSelectedText() => string.Concat(SelectedInlines().OfType<Span>().Select(s => s.Text));
        public IEnumerable<Paragraph> GetSelectedParagraphs() => SelectedInlines().Select(i => i.GetParentOfType<Paragraph>()).Where(p => p != null).Distinct();
        /// <summary>
        /// Always empty here; Telerik gives the layout boxes the selection covers.
        /// </summary>
        public IEnumerable<InlineLayoutBox> GetSelectedBoxes() => Enumerable.Empty<InlineLayoutBox>();

        /// <summary>
        /// Ignores includeParagraphs and puts whole copies of all selected inlines into one
        /// paragraph, so paragraph breaks and tables in the selection are lost; Telerik's copy
        /// keeps the selected structure.
        /// </summary>
        public DocumentFragment CopySelectedDocumentElements(bool includeParagraphs)
        {
            RadDocument copy = new RadDocument();
            Section section = new Section();
            Paragraph paragraph = new Paragraph();
            copy.Sections.Add(section);
            section.Blocks.Add(paragraph);
            foreach (Inline inline in SelectedInlines()) paragraph.Inlines.Add((Inline)inline.CreateDeepCopy());
            return new DocumentFragment(copy);
        }
    }
}

namespace Telerik.Windows.Documents.Model
{
    public interface IDocumentEditor
    {
        RadDocument Document { get; }
        void BeginUndoGroup();
        void EndUndoGroup();
        void Cut();
        void Paste();
        void InsertTable(Table table);
        void DeleteTable(Table table);
        void InsertImage(Stream stream, string extension);
    }

    /// <summary>Edits at the caret: inserts after the caret's inline, deletes whole selected inlines; no undo, no clipboard.</summary>
    public class RadDocumentEditor : IDocumentEditor
    {
        public RadDocumentEditor(RadDocument document) { Document = document; }

        public RadDocument Document { get; }

        public void BeginUndoGroup() { }
        public void EndUndoGroup() { }
        public void Cut() => Delete(false);
        public void Paste() { }

        private Paragraph CaretParagraph()
        {
            Inline at = Document.CaretPosition.GetCurrentInline();
            Paragraph paragraph = at?.GetParentOfType<Paragraph>() ?? Document.EnumerateChildrenOfType<Paragraph>().LastOrDefault();
            if (paragraph != null) return paragraph;
            Section section = Document.Sections.Last ?? new Section();
            if (section.Parent == null) Document.Sections.Add(section);
            section.Blocks.Add(paragraph = new Paragraph());
            return paragraph;
        }

        private void InsertBlock(Block block)
        {
            Paragraph paragraph = CaretParagraph();
            paragraph.Parent.Children.AddAfter(paragraph, block);
        }

        public void InsertInline(Inline inline)
        {
            Inline at = Document.CaretPosition.GetCurrentInline();
            if (at != null && at.Parent != null) at.Parent.Children.AddAfter(at, inline);
            else CaretParagraph().Inlines.Add(inline);
            Document.CaretPosition.MoveToInline(inline);
        }

        /// <summary>
        /// Adds the text as a new span after the caret's inline instead of into the current span at
        /// the caret offset, as Telerik does.
        /// </summary>
        public void Insert(string text) => InsertInline(new Span(text));
        public void InsertTable(Table table) => InsertBlock(table);
        public void DeleteTable(Table table) => table.Parent?.Children.Remove(table);
        public void InsertImage(Stream stream, string extension) => InsertInline(new ImageInline(stream) { Extension = extension });

        public void InsertFragment(DocumentFragment fragment)
        {
            foreach (Block block in fragment.ToDocument().EnumerateChildrenOfType<Section>().SelectMany(s => s.Blocks).ToList())
                InsertBlock(block);
        }

        public void InsertAnnotationRange(AnnotationRangeStart start, AnnotationRangeEnd end)
        {
            start.End = end;
            DocumentSelection selection = Document.Selection;
            List<Inline> selected = selection.SelectedInlines().ToList();
            if (selected.Count == 0) { InsertInline(start); InsertInline(end); return; }
            selected[0].Parent.Children.AddBefore(selected[0], start);
            selected[selected.Count - 1].Parent.Children.AddAfter(selected[selected.Count - 1], end);
        }

        public void DeleteAnnotationRange(AnnotationRangeStart start)
        {
            start.End?.Parent?.Children.Remove(start.End);
            start.Parent?.Children.Remove(start);
        }

        /// <summary>
        /// Ignores deletePreviousIfNoSelection: with an empty selection nothing is removed, where
        /// Telerik deletes the character before or after the caret. With a selection, whole inlines
        /// are removed, not just the selected characters.
        /// </summary>
        public void Delete(bool deletePreviousIfNoSelection)
        {
            foreach (Inline inline in Document.Selection.SelectedInlines().ToList()) inline.Parent?.Children.Remove(inline);
            Document.Selection.Clear();
        }

        public void DeleteRange(DocumentPosition start, DocumentPosition end)
        {
            Document.Selection.SetSelectionStart(start);
            Document.Selection.AddSelectionEnd(end);
            Delete(false);
        }
    }
}
