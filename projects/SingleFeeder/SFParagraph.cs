/*
 * Models one t:Paragraph of the editor XAML. It can be built from a tag, from database values, or
 * by reading the attributes of an XML element. AppendStart and ToString write it back, leaving out
 * unset attributes, HTML-encoding values and formatting numbers in invariant culture so they
 * round-trip through ReadDouble. The inline XAML is kept as raw text that AddSpan extends and
 * InnerXaml replaces.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web;
using System.Xml;

namespace SingleFeeder
{
    /// <summary>
    /// A paragraph of the editor XAML (t:Paragraph): its tag, style and formatting, and the XAML of its inlines.
    /// </summary>
    public class SFParagraph
    {
        public const string ElementName = "t:Paragraph";
        /// <summary>
        /// The leading space separates attributes, e.g. StyleName and Heading1 give `
        /// StyleName="Heading1"`.
        /// </summary>
        private const string attributeFormat = " {0}=\"{1}\"";

        /// <summary>
        /// Raw XAML text of the inlines; it is never parsed here.
        /// </summary>
        private readonly StringBuilder innerXaml = new StringBuilder();

        #region Constructors

        public SFParagraph(SFParagraphTag tag)
        {
            // A null tag is replaced by an empty one, so Tag, GlobalUnique and AppendStart never
            // meet a null tag.
            Tag = tag ?? new SFParagraphTag();
        }

        public SFParagraph(SFParagraphTag tag, SFSpan span) : this(tag)
        {
            AddSpan(span);
        }

        /// <summary>
        /// A paragraph as the database holds it (global unique id and tag values).
        /// </summary>
        public SFParagraph(string globalUnique, Dictionary<Enum, object> data) : this(new SFParagraphTag(globalUnique, data))
        {
        }

        /// <summary>
        /// Reads tag and style from a t:Paragraph element; the inlines stay in the element.
        /// </summary>
        public SFParagraph(XmlElement paragraph) : this(new SFParagraphTag(paragraph.GetAttribute("Tag")))
        {
            // The element's inlines are not copied, so InnerXaml stays empty until set. A missing
            // attribute reads as an empty string, which is turned into null so AppendStart omits
            // it again.
            StyleName = NullIfEmpty(paragraph.GetAttribute("StyleName"));
            TextAlignment = NullIfEmpty(paragraph.GetAttribute("TextAlignment"));
            LineSpacingType = NullIfEmpty(paragraph.GetAttribute("LineSpacingType"));
            // A missing or unparsable number gives null, so the attribute is omitted on output.
            FirstLineIndent = ReadDouble(paragraph, "FirstLineIndent");
            LeftIndent = ReadDouble(paragraph, "LeftIndent");
            RightIndent = ReadDouble(paragraph, "RightIndent");
            SpacingBefore = ReadDouble(paragraph, "SpacingBefore");
            SpacingAfter = ReadDouble(paragraph, "SpacingAfter");
            LineSpacing = ReadDouble(paragraph, "LineSpacing");
        }

        #endregion

        #region Properties

        public SFParagraphTag Tag { get; private set; }

        public string StyleName { get; set; }

        public double? FirstLineIndent { get; set; }
        public double? LeftIndent { get; set; }
        public double? RightIndent { get; set; }
        public double? SpacingBefore { get; set; }
        public double? SpacingAfter { get; set; }
        public double? LineSpacing { get; set; }
        public string LineSpacingType { get; set; }
        public string TextAlignment { get; set; }

        /// <summary>
        /// Position of the paragraph in its document, set by the DocumentPositionContainer.
        /// </summary>
        public int ParagraphNumber { get; set; }

        public string GlobalUnique { get { return Tag.GlobalUnique; } }

        public string DisplayStyleName
        {
            get { return Tag.DisplayStyleName; }
            set { Tag.DisplayStyleName = value; }
        }

        /// <summary>
        /// The XAML of the inlines; set replaces what AddSpan appended.
        /// </summary>
        public string InnerXaml
        {
            get { return innerXaml.ToString(); }
            // Clear runs first so the value replaces, rather than extends, the current text; null
            // leaves it empty.
            set { innerXaml.Clear().Append(value); }
        }

        #endregion

        #region Methods

        public void GenerateGlobalUnique(int bookId, DocumentTree tree)
        {
            Tag.GenerateGlobalUnique(bookId, tree);
        }

        public void ClearGlobalUnique()
        {
            Tag.GlobalUnique = null;
        }

        public void AddSpan(SFSpan span)
        {
            // The span's ToString output is appended; a null span adds nothing.
            innerXaml.Append(span);
        }

        /// <summary>
        /// Appends the opening element with its attributes, e.g. &lt;t:Paragraph StyleName="Heading1" Tag="..."&gt;.
        /// </summary>
        public void AppendStart(StringBuilder builder)
        {
            // Attributes always come in this fixed order, and those that are null or empty are
            // skipped.
            builder.Append('<').Append(ElementName);
            AppendAttribute(builder, "StyleName", StyleName);
            AppendAttribute(builder, "FirstLineIndent", FirstLineIndent);
            AppendAttribute(builder, "LeftIndent", LeftIndent);
            AppendAttribute(builder, "RightIndent", RightIndent);
            AppendAttribute(builder, "SpacingBefore", SpacingBefore);
            AppendAttribute(builder, "SpacingAfter", SpacingAfter);
            AppendAttribute(builder, "LineSpacing", LineSpacing);
            AppendAttribute(builder, "LineSpacingType", LineSpacingType);
            AppendAttribute(builder, "TextAlignment", TextAlignment);
            // Written from the tag's string form; an empty string omits the attribute.
            AppendAttribute(builder, "Tag", Tag.ToString());
            builder.Append('>');
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            AppendStart(builder);
            // Example: StyleName "Normal", LeftIndent 10.5 and inner text "x" give <t:Paragraph
            // StyleName="Normal" LeftIndent="10.5"…>x</t:Paragraph>, with the Tag attribute added
            // when its string is not empty.
            return builder.Append(innerXaml).Append("</").Append(ElementName).Append('>').ToString();
        }

        private static void AppendAttribute(StringBuilder builder, string name, double? value)
        {
            // Invariant culture writes 10.5 as "10.5" even in cultures that use a decimal comma,
            // so ReadDouble parses it back.
            if (value.HasValue)
                AppendAttribute(builder, name, value.Value.ToString(CultureInfo.InvariantCulture));
        }

        private static void AppendAttribute(StringBuilder builder, string name, string value)
        {
            // Encoding turns quotes, < and & into entities, so a value like a"b is written as
            // a&quot;b and cannot end the attribute early.
            if (!string.IsNullOrEmpty(value))
                builder.AppendFormat(attributeFormat, name, HttpUtility.HtmlEncode(value));
        }

        private static double? ReadDouble(XmlElement element, string name)
        {
            double value;
            // Float allows a sign, a decimal point and an exponent but no thousands separators:
            // "1e2" gives 100, while "1,000" or "" gives null.
            return double.TryParse(element.GetAttribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : (double?)null;
        }

        private static string NullIfEmpty(string value)
        {
            return string.IsNullOrEmpty(value) ? null : value;
        }

        #endregion
    }
}
