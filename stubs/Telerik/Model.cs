// Stands in for Telerik's flow document model (Telerik.Windows.Documents.Model): the tree keeps its children and parents; nothing lays out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Windows.Documents.Lists;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model.Styles;
using Telerik.Windows.Documents.Selection;

namespace Telerik.Windows.Documents.Model
{
    #region Tree

    public abstract class DocumentElement
    {
        protected DocumentElement() { Children = new DocumentElementCollection(this); }

        public DocumentElement Parent { get; internal set; }
        public DocumentElementCollection Children { get; }
        public string Tag { get; set; }
        public LayoutBox FirstLayoutBox => GetAssociatedLayoutBoxes().FirstOrDefault();

        public DocumentElement NextSibling
        {
            get
            {
                if (Parent == null) return null;
                int i = Parent.Children.IndexOf(this);
                return i + 1 < Parent.Children.Count ? Parent.Children[i + 1] : null;
            }
        }

        /// <summary>Nothing lays out here: no element has layout boxes.</summary>
        public IEnumerable<LayoutBox> GetAssociatedLayoutBoxes() => Enumerable.Empty<LayoutBox>();

        public T GetParentOfType<T>() where T : DocumentElement
        {
            for (DocumentElement e = Parent; e != null; e = e.Parent)
                if (e is T t) return t;
            return null;
        }

        public IEnumerable<T> EnumerateChildrenOfType<T>() where T : DocumentElement
        {
            foreach (DocumentElement child in Children)
            {
                if (child is T t) yield return t;
                foreach (T inner in child.EnumerateChildrenOfType<T>()) yield return inner;
            }
        }

        public virtual DocumentElement CreateDeepCopy()
        {
            DocumentElement copy = CreateNewElementInstance();
            copy.CopyPropertiesFromOverride(this);
            copy.CopyContentFromOverride(this);
            foreach (DocumentElement child in Children) copy.Children.Add(child.CreateDeepCopy());
            return copy;
        }

        protected virtual DocumentElement CreateNewElementInstance() => (DocumentElement)Activator.CreateInstance(GetType());
        protected virtual void CopyPropertiesFromOverride(DocumentElement fromElement) { Tag = fromElement.Tag; }
        protected virtual void CopyContentFromOverride(DocumentElement fromElement) { }
    }

    public class DocumentElementCollection : IEnumerable<DocumentElement>
    {
        private readonly DocumentElement owner;
        private readonly List<DocumentElement> items = new List<DocumentElement>();

        public DocumentElementCollection(DocumentElement owner) { this.owner = owner; }

        public int Count => items.Count;
        public DocumentElement this[int index] => items[index];
        public int IndexOf(DocumentElement item) => items.IndexOf(item);

        public void Insert(int index, DocumentElement item)
        {
            item.Parent?.Children.Remove(item);
            item.Parent = owner;
            items.Insert(index, item);
        }

        public void Add(DocumentElement item) => Insert(items.Count, item);
        public void AddAfter(DocumentElement existing, DocumentElement item) => Insert(items.IndexOf(existing) + 1, item);
        public void AddBefore(DocumentElement existing, DocumentElement item) => Insert(Math.Max(0, items.IndexOf(existing)), item);

        public bool Remove(DocumentElement item)
        {
            if (!items.Remove(item)) return false;
            item.Parent = null;
            return true;
        }

        public void Clear()
        {
            foreach (DocumentElement item in items) item.Parent = null;
            items.Clear();
        }

        public IEnumerator<DocumentElement> GetEnumerator() => items.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A typed view of an element's children.</summary>
    public class DocumentElementCollection<T> : IEnumerable<T> where T : DocumentElement
    {
        private readonly DocumentElement owner;

        public DocumentElementCollection(DocumentElement owner) { this.owner = owner; }

        public int Count => this.Count<T>();
        public T First => this.FirstOrDefault<T>();
        public T Last => this.LastOrDefault<T>();
        public void Add(T item) => owner.Children.Add(item);
        public bool Detach(T item) => owner.Children.Remove(item);
        public void Clear() { foreach (T item in this) owner.Children.Remove(item); }

        public IEnumerator<T> GetEnumerator() => owner.Children.OfType<T>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SectionCollection : DocumentElementCollection<Section> { public SectionCollection(DocumentElement owner) : base(owner) { } }
    public class BlockCollection : DocumentElementCollection<Block> { public BlockCollection(DocumentElement owner) : base(owner) { } }
    public class InlineCollection : DocumentElementCollection<Inline> { public InlineCollection(DocumentElement owner) : base(owner) { } }
    public class TableRowCollection : DocumentElementCollection<TableRow> { public TableRowCollection(DocumentElement owner) : base(owner) { } }
    public class TableCellCollection : DocumentElementCollection<TableCell> { public TableCellCollection(DocumentElement owner) : base(owner) { } }

    [AttributeUsage(AttributeTargets.Property)]
    public class XamlSerializableAttribute : Attribute { }

    #endregion

    #region Document

    public class RadDocument : DocumentElement
    {
        public RadDocument()
        {
            Sections = new SectionCollection(this);
            CaretPosition = new DocumentPosition(this);
            Selection = new DocumentSelection(this);
        }

        public SectionCollection Sections { get; }
        public DocumentPosition CaretPosition { get; }
        public DocumentSelection Selection { get; }
        public DocumentLayoutMode LayoutMode { get; set; }
        public StyleCollection StyleRepository { get; } = new StyleCollection();
        public DocumentLayoutBox DocumentLayoutBox => null;

        public List<ImageInline> GetAllImages() => EnumerateChildrenOfType<ImageInline>().ToList();
        /// <summary>
        /// Does nothing here, while Telerik's UpdateLayout measures and arranges the document; so
        /// in this stub DocumentLayoutBox and GetLayoutBoxByPosition stay null.
        /// </summary>
        public void UpdateLayout() { }
        public LayoutBox GetLayoutBoxByPosition(PointF position) => null;

        public void GoToBookmark(string name)
        {
            BookmarkRangeStart start = EnumerateChildrenOfType<BookmarkRangeStart>().FirstOrDefault(b => b.Name == name);
            if (start != null) CaretPosition.MoveToInline(start);
        }

        public void InsertFragment(DocumentFragment fragment) => new RadDocumentEditor(this).InsertFragment(fragment);
        public void InsertFragment(DocumentFragment fragment, DocumentPosition position)
        {
            CaretPosition.MoveToPosition(position);
            InsertFragment(fragment);
        }
        public void DeleteRange(DocumentPosition start, DocumentPosition end) => new RadDocumentEditor(this).DeleteRange(start, end);
        public void UpdateSelectedParagraphsStyle(Func<Paragraph, Paragraph> update) { foreach (Paragraph p in Selection.GetSelectedParagraphs().ToList()) update(p); }
    }

    public class DocumentFragment
    {
        private readonly RadDocument document;

        public DocumentFragment(RadDocument document) { this.document = (RadDocument)document.CreateDeepCopy(); }
        public DocumentFragment(DocumentSelection selection) { document = selection.CopySelectedDocumentElements(true).ToDocument(); }

        public RadDocument ToDocument() => (RadDocument)document.CreateDeepCopy();
        public IEnumerable<T> EnumerateChildrenOfType<T>() where T : DocumentElement => document.EnumerateChildrenOfType<T>();
    }

    public class Section : Block
    {
        public Section() { Blocks = new BlockCollection(this); }

        public BlockCollection Blocks { get; }
        public Headers Headers { get; } = new Headers();
        public Footers Footers { get; } = new Footers();
        public Padding PageMargin { get; set; }
    }

    public abstract class HeadersFootersBase<T>
    {
        public T Default { get; set; }
        public T First { get; set; }
        public T Even { get; set; }
        public event EventHandler Changed;
    }

    public abstract class HeaderFooterBase
    {
        public RadDocument Body { get; set; }
        public bool IsEmpty => Body == null || !Body.EnumerateChildrenOfType<Inline>().Any();
    }

    public class Header : HeaderFooterBase { }
    public class Footer : HeaderFooterBase { }
    public class Headers : HeadersFootersBase<Header> { }
    public class Footers : HeadersFootersBase<Footer> { }

    #endregion

    #region Blocks

    public abstract class Block : DocumentElement { }

    public class Paragraph : Block
    {
        public Paragraph() { Inlines = new InlineCollection(this); }

        /// <summary>A paragraph with the other's properties and no inlines.</summary>
        public Paragraph(Paragraph other) : this() { CopyPropertiesFromOverride(other); }

        public InlineCollection Inlines { get; }
        public StyleDefinition Style { get; set; }
        public string StyleName { get; set; }
        public Color Background { get; set; }
        public double SpacingBefore { get; set; }
        public bool IsEmpty => !Inlines.Any();

        protected override void CopyPropertiesFromOverride(DocumentElement fromElement)
        {
            base.CopyPropertiesFromOverride(fromElement);
            Paragraph p = (Paragraph)fromElement;
            Style = p.Style; StyleName = p.StyleName; Background = p.Background; SpacingBefore = p.SpacingBefore;
        }
    }

    public class Table : Block
    {
        public Table() { Rows = new TableRowCollection(this); }

        public TableRowCollection Rows { get; }
        public TableGrid Grid { get; } = new TableGrid();
        public TableBorders Borders { get; set; } = new TableBorders();
        public TableLayoutMode LayoutMode { get; set; }
        public Padding CellPadding { get; set; }
        public double CellSpacing { get; set; }
        public int ColumnBandSize { get; set; }
    }

    public class TableRow : DocumentElement
    {
        public TableRow() { Cells = new TableCellCollection(this); }

        public TableCellCollection Cells { get; }
    }

    public class TableCell : DocumentElement
    {
        public TableCell() { Blocks = new BlockCollection(this); }

        public BlockCollection Blocks { get; }
        public Padding Padding { get; set; }
    }

    public class TableGrid { public List<TableGridColumn> Columns { get; } = new List<TableGridColumn>(); }
    public class TableGridColumn { public TableWidthUnit PreferredWidth { get; set; } }

    public class TableWidthUnit
    {
        public TableWidthUnit(TableWidthUnitType type, double value) { Type = type; Value = value; }

        public TableWidthUnitType Type { get; }
        public double Value { get; }
    }

    public class Border
    {
        public Border(BorderStyle style) { Style = style; }
        public Border(BorderStyle style, Color color) { Style = style; Color = color; }

        public BorderStyle Style { get; }
        public Color Color { get; }
    }

    public class TableBorders
    {
        public TableBorders() : this(new Border(BorderStyle.None)) { }
        public TableBorders(Border all) { Left = Top = Right = Bottom = all; }

        public Border Left { get; private set; }
        public Border Top { get; private set; }
        public Border Right { get; private set; }
        public Border Bottom { get; private set; }

        public TableBorders SetBottom(Border bottom) => new TableBorders(Left) { Top = Top, Right = Right, Bottom = bottom };
    }

    public class TableCellBorders : TableBorders
    {
        public TableCellBorders() { }
        public TableCellBorders(Border all) : base(all) { }
    }

    public class FloatingImageBlock : Inline { public ImageInline ImageInline { get; set; } }

    #endregion

    #region Inlines

    public abstract class Inline : DocumentElement { }

    public class Span : Inline
    {
        public Span() { }
        public Span(string text) { Text = text; }

        /// <summary>A span with the other's properties and text.</summary>
        public Span(Span other) { CopyPropertiesFromOverride(other); }

        public string Text { get; set; }
        public StyleDefinition Style { get; set; }
        public string StyleName { get; set; }
        public Color ForeColor { get; set; }

        protected override void CopyPropertiesFromOverride(DocumentElement fromElement)
        {
            base.CopyPropertiesFromOverride(fromElement);
            Span span = (Span)fromElement;
            Text = span.Text;
            Style = span.Style;
            StyleName = span.StyleName;
            ForeColor = span.ForeColor;
        }
    }

    public class ImageInline : Inline
    {
        public ImageInline() { }
        /// <summary>
        /// Only stores the stream's bytes as Base64, so Width, Height, Extension and ImageSource
        /// keep their defaults; Telerik's constructor also decodes the image and sizes the inline
        /// from it.
        /// </summary>
        public ImageInline(Stream stream) { RawData = Convert.ToBase64String(new BinaryReader(stream).ReadBytes((int)stream.Length)); }

        /// <summary>The image's bytes, Base64.</summary>
        public string RawData { get; set; }
        public string Extension { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public BitmapImage ImageSource { get; set; }
        public Uri UriSource { get; set; }

        protected override void CopyPropertiesFromOverride(DocumentElement fromElement)
        {
            base.CopyPropertiesFromOverride(fromElement);
            ImageInline image = (ImageInline)fromElement;
            RawData = image.RawData; Extension = image.Extension; Width = image.Width; Height = image.Height;
            ImageSource = image.ImageSource; UriSource = image.UriSource;
        }
    }

    public abstract class AnnotationMarkerBase : Inline
    {
        public int AnnotationID { get; set; }
        public virtual bool SkipPositionBefore => false;
        public virtual bool IsCopyable => false;
        public virtual AnnotationMarkerDeleteBehavior BackspaceBehavior => AnnotationMarkerDeleteBehavior.DeleteMarkerWithPlaceHolder;

        public virtual Inline CopyFromPositionToEndOfInline(DocumentPosition startPosition, DocumentPosition endPosition) => (Inline)CreateDeepCopy();
        public virtual Inline CopyFromStartOfInlineToEndPosition(DocumentPosition endPosition) => (Inline)CreateDeepCopy();
    }

    public abstract class AnnotationRangeStart : AnnotationMarkerBase
    {
        public AnnotationRangeEnd End { get; internal set; }
        public bool IsPaired => End != null;
        public virtual bool SkipPositionsInRange => false;
    }

    public abstract class AnnotationRangeEnd : AnnotationMarkerBase
    {
        public AnnotationRangeStart Start { get; private set; }

        public AnnotationRangeStart CreatePairedStart()
        {
            Start = CreateRangeStartInstance();
            Start.End = this;
            return Start;
        }

        protected abstract AnnotationRangeStart CreateRangeStartInstance();
    }

    public abstract class FieldRangeStartBase : AnnotationRangeStart { }
    public abstract class FieldRangeEndBase : AnnotationRangeEnd { }

    public class FieldRangeStart : FieldRangeStartBase { public Field Field { get; set; } }

    public abstract class Field { }
    public class HyperlinkField : Field { public string LocationInFile { get; set; } }
    public class TableOfContentsField : Field { }

    public class BookmarkRangeStart : AnnotationRangeStart { public string Name { get; set; } }
    public class BookmarkRangeEnd : AnnotationRangeEnd { protected override AnnotationRangeStart CreateRangeStartInstance() => new BookmarkRangeStart(); }

    public class HyperlinkInfo
    {
        public string NavigateUri { get; set; }
    }

    public class HyperlinkRangeStart : AnnotationRangeStart { public HyperlinkInfo HyperlinkInfo { get; set; } }

    public class HyperlinkRangeEnd : AnnotationRangeEnd
    {
        protected override AnnotationRangeStart CreateRangeStartInstance() => new HyperlinkRangeStart();
    }

    #endregion

    #region Lists

    public class ListStyle
    {
        public int ID { get; set; }
        public bool IsDefault { get; set; }
        public string StyleLink { get; set; }
        public string NumStyleLink { get; set; }
        public List<ListLevelStyle> Levels { get; } = new List<ListLevelStyle>();
    }

    public class ListLevelStyle
    {
        public string LevelText { get; set; }
        public ListNumberingFormat NumberingFormat { get; set; }
        public int StartingIndex { get; set; }
        public double Indent { get; set; }
        public double HangingIndent { get; set; }
        public FontFamily FontFamily { get; set; }
        public System.Windows.FontWeight FontWeight { get; set; }
        public Color ForeColor { get; set; }
        public string StyleName { get; set; }
        public SpanProperties SpanProperties { get; set; }
        public StyleDefinition SpanStyle { get; set; }
    }

    public class ListSerializationData
    {
        public int ID { get; set; }
        public int StyleID { get; set; }
        public bool NewListOnInsert { get; set; }
    }

    #endregion

    #region Geometry and enums

    public struct PointF
    {
        public static readonly PointF Empty = new PointF();

        public PointF(float x, float y) { X = x; Y = y; }

        public float X { get; set; }
        public float Y { get; set; }

        public static bool operator ==(PointF a, PointF b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(PointF a, PointF b) => !(a == b);
        public override bool Equals(object obj) => obj is PointF p && p == this;
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode();
    }

    public struct SizeF
    {
        public SizeF(float width, float height) { Width = width; Height = height; }

        public float Width { get; set; }
        public float Height { get; set; }
    }

    public struct RectangleF
    {
        public RectangleF(float x, float y, float width, float height) { X = x; Y = y; Width = width; Height = height; }

        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public float Left => X;
        public float Top => Y;
        public float Right => X + Width;
        public float Bottom => Y + Height;
        public PointF Location => new PointF(X, Y);

        public bool IntersectsWith(RectangleF rect) => rect.X < Right && X < rect.Right && rect.Y < Bottom && Y < rect.Bottom;
    }

    public enum DocumentLayoutMode { Flow, FlowNoWrap, Paged }
    public enum TableLayoutMode { AutoFit, Fixed }
    public enum TableWidthUnitType { Auto, Fixed, Percent }
    public enum BorderStyle { None, Single, Dashed }
    public enum LineSpacingType { Auto, AtLeast, Exact }
    public enum BaselineAlignment { Baseline, Subscript, Superscript }
    public enum AnnotationMarkerDeleteBehavior { DeleteMarkerWithPlaceHolder, DeleteBothAnnotationMarkers }

    #endregion
}

namespace Telerik.Windows.Documents.Lists
{
    public enum ListNumberingFormat { None, Bullet, Decimal, LowerLetter, UpperLetter, LowerRoman, UpperRoman }
}

namespace Telerik.Windows.Documents.Model.Themes
{
    public enum ThemeColorsEnum { None, Dark1, Light1, Dark2, Light2, Accent1, Accent2, Accent3, Accent4, Accent5, Accent6, Hyperlink, FollowedHyperlink }
    public enum ThemeFontsEnum { None, Major, Minor }
}
