// Stands in for Telerik's layout (Telerik.Windows.Documents.Layout): the types the code names; nothing lays out, so no box is ever made.
using System.Collections.Generic;
using Telerik.Windows.Documents.Model;

namespace Telerik.Windows.Documents.Layout
{
    public enum RadTextAlignment { Left, Center, Right, Justify }
    public enum RadVerticalAlignment { Top, Center, Bottom }
    public enum RadHorizontalAlignment { Left, Center, Right }

    public struct Padding
    {
        public Padding(int all) : this(all, all, all, all) { }
        public Padding(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }

        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }
    }

    public abstract class LayoutElement
    {
        public PointF LayoutOffset { get; set; }
    }

    public class PositionHandler { public PointF Location { get; set; } }

    public class LayoutBoxCollection : List<LayoutBox>
    {
        public LayoutBox Last => Count > 0 ? this[Count - 1] : null;
    }

    public class LayoutBox : LayoutElement
    {
        public LayoutBox Parent { get; set; }
        public LayoutBoxCollection ChildLayoutBoxes { get; } = new LayoutBoxCollection();
        public int ChildIndex => Parent == null ? -1 : Parent.ChildLayoutBoxes.IndexOf(this);
        public SizeF Size { get; set; }
        public RectangleF BoundingRectangle { get; set; }
        public DocumentElement AssociatedDocumentElement { get; set; }

        public PositionHandler GetPositionHandler() => new PositionHandler { Location = BoundingRectangle.Location };
    }

    public class LineInfo
    {
        public float Height { get; set; }
        public float BaselineOffset { get; set; }
    }

    public class InlineLayoutBox : LayoutBox
    {
        public Inline AssociatedInline => AssociatedDocumentElement as Inline;
        public RectangleF ControlBoundingRectangle { get; set; }
        public LineInfo LineInfo { get; set; }
        public float BaselineOffset { get; set; }
        public virtual bool IsFormattingSymbol => false;
        public string Text { get; set; }
    }

    public class SpanLayoutBox : InlineLayoutBox { public Span AssociatedSpan => AssociatedDocumentElement as Span; }

    public class FormattingSymbolLayoutBox : InlineLayoutBox
    {
        public const string ENTER = "¶";

        public override bool IsFormattingSymbol => true;
    }

    public class AnnotationMarkerLayoutBox : InlineLayoutBox
    {
        public AnnotationMarkerBase AssociatedAnnotationMarker => AssociatedDocumentElement as AnnotationMarkerBase;

        /// <summary>
        /// Both lookups return null for any element, whereas Telerik's marker box searches the
        /// neighbouring layout boxes of that element.
        /// </summary>
        public LayoutBox GetNextSiblingForDocumentElement(DocumentElement element) => null;
        public LayoutBox GetPreviousSiblingForDocumentElement(DocumentElement element) => null;
    }

    public class ParagraphLayoutBox : LayoutBox { public Paragraph AssociatedParagraph => AssociatedDocumentElement as Paragraph; }
    public class TableLayoutBox : LayoutBox { public Table AssociatedTable => AssociatedDocumentElement as Table; }
    public class TableCellLayoutBox : LayoutBox { public TableCell AssociatedTableCell => AssociatedDocumentElement as TableCell; }
    public class SectionLayoutBox : LayoutBox { public int PageNumber { get; set; } }
    public class DocumentLayoutBox : LayoutBox { }
}
