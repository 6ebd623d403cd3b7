/*
 * Turns span styling into flat font records, one per run of characters, for comparing formatting.
 * GetListSimplified takes the style dictionaries from GetStyles on a span list and builds one
 * record from each through the private constructor, which also keeps the run's start and length.
 * The public constructor builds a record straight from a single SFSpan and leaves the start and
 * length at zero. Comparer treats two records as equal when all their formatting properties match,
 * whatever their position.
 */
#nullable enable
using System.Collections.Generic;
using System.Drawing;

namespace SingleFeeder {
    internal class CharsFont {
        /// <summary>
        /// Shared stateless instance, so callers can pass it to hashing collections or LINQ set
        /// operations without making a new one each time.
        /// </summary>
        public static readonly Comparer comparer = new Comparer();

        public static List<CharsFont> GetListSimplified(List<SFSpan> spansSimple) {
            List<CharsFont> charsFonts = new List<CharsFont>();
            // The private constructor indexes FormatStartIndex and FormatLength directly, so every
            // dictionary returned here must contain both keys or construction throws
            // KeyNotFoundException.
            List<Dictionary<StyleAttribute, object>> charsStylesList = spansSimple.GetStyles(true, true);
            foreach (Dictionary<StyleAttribute, object> simpleStyleWithBounds in charsStylesList) {
                charsFonts.Add(new CharsFont(simpleStyleWithBounds));
            }
            return charsFonts;
        }


        /// <summary>
        /// FormatStart and FormatLength are left out on purpose, so runs at different offsets with
        /// the same look compare equal.
        /// </summary>
        public class Comparer : IEqualityComparer<CharsFont> {
            public bool Equals(CharsFont x, CharsFont y) {
                if (x != null && y != null) {
                    return x.HasValues == y.HasValues
                        && x.Bold == y.Bold
                        && x.Italic == y.Italic
                        && x.Name == y.Name
                        && x.Size == y.Size
                        && x.Color == y.Color
                        && x.Strikethrough == y.Strikethrough
                        && x.Underline == y.Underline
                        && x.Superscript == y.Superscript
                        && x.Subscript == y.Subscript;
                } else {
                    // Reached when at least one side is null: two nulls are equal, and one null is
                    // unequal to any record.
                    return (x == null) == (y == null);
                }
            }

            public int GetHashCode(CharsFont obj) {
                if (obj == null) {
                    return 0;
                } else {
                    // Size and Color add both their default value and their HasValue flag, so a
                    // missing size and an explicit 0 can hash apart, matching Equals, where null
                    // does not equal 0.
                    return obj.HasValues.GetHashCode()
                        + obj.Bold.GetHashCode()
                        + obj.Italic.GetHashCode()
                        + (obj.Name != null ? obj.Name.GetHashCode() : string.Empty.GetHashCode())
                        + obj.Size.GetValueOrDefault().GetHashCode()
                        + obj.Color.GetValueOrDefault().GetHashCode()
                        + obj.Size.HasValue.GetHashCode()
                        + obj.Color.HasValue.GetHashCode()
                        + obj.Strikethrough.GetHashCode()
                        + obj.Underline.GetHashCode()
                        + obj.Superscript.GetHashCode()
                        + obj.Subscript.GetHashCode();
                }
            }
        }


        #region Properties

        public int FormatStart { get; private set; }
        public int FormatLength { get; private set; }
        /// <summary>
        /// False when the source had no style keys beyond the bounds, so every other formatting
        /// property keeps its default.
        /// </summary>
        public bool HasValues { get; private set; }
        public bool Bold { get; private set; }
        public bool Italic { get; private set; }
        public string? Name { get; private set; }
        public double? Size { get; private set; }
        public int? Color { get; private set; }
        public bool Strikethrough { get; private set; }
        public bool Underline { get; private set; }
        public bool Superscript { get; private set; }
        public bool Subscript { get; private set; }

        #endregion


        #region Constructor

        private CharsFont(Dictionary<StyleAttribute, object> simpleStyleWithBounds) {
            FormatStart = (int)simpleStyleWithBounds[StyleAttribute.FormatStartIndex];
            FormatLength = (int)simpleStyleWithBounds[StyleAttribute.FormatLength];
            // A count above 2 means the dictionary has style keys beyond the two bound entries,
            // for example a third FontWeight key.
            if (simpleStyleWithBounds.Keys.Count > 2) {
                HasValues = true;
                Bold = simpleStyleWithBounds.TryGetValue(StyleAttribute.FontWeight, out object? val) && "Bold".Equals(val);
                Italic = simpleStyleWithBounds.TryGetValue(StyleAttribute.FontStyle, out val) && "Italic".Equals(val);
                Underline = simpleStyleWithBounds.TryGetValue(StyleAttribute.UnderlineDecoration, out val) && "Line".Equals(val);
                // Color is set only when the stored value is a boxed int, and any other type
                // leaves it null.
                if (simpleStyleWithBounds.TryGetValue(StyleAttribute.ForeColor, out val) && val is int intColor) {
                    Color = intColor;
                }
                if (simpleStyleWithBounds.TryGetValue(StyleAttribute.FontFamily, out val)) {
                    // A value that is not a string gives a null Name rather than throwing.
                    Name = val as string;
                }
                Superscript = simpleStyleWithBounds.TryGetValue(StyleAttribute.BaselineAlignment, out val) && "Superscript".Equals(val);
                Subscript = simpleStyleWithBounds.TryGetValue(StyleAttribute.BaselineAlignment, out val) && "Subscript".Equals(val);
            }
        }

        public CharsFont(SFSpan span) {
            Dictionary<StyleAttribute, object> style = span.Style;
            // With an empty style dictionary the record stays blank, so HasValues is false and
            // Size and Color are null.
            if (style.Keys.Count > 0) {
                HasValues = true;
                Bold = span.FontWeight == "Bold";
                Italic = span.FontStyle == "Italic";
                Name = span.FontFamily;
                // Size is filled only when FontSize is set explicitly, so an unset size stays null
                // instead of taking a computed point value.
                if (style.ContainsKey(StyleAttribute.FontSize)) {
                    Size = span.GetFontSizeInPoints();
                }
                if (style.ContainsKey(StyleAttribute.ForeColor)) {
                    Color = span.ForeColor;
                }
                Strikethrough = span.Strikethrough;
                Underline = span.UnderlineDecoration == "Line";
                Superscript = span.BaselineAlignment == "Superscript";
                Subscript = span.BaselineAlignment == "Subscript";
            }
        }
    }
    #endregion
}
