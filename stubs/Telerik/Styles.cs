// Stands in for Telerik's document styles (Telerik.Windows.Documents.Model.Styles): each property keeps what is set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model.Themes;
using Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders;

namespace Telerik.Windows.Documents.Model.Styles
{
    public enum StyleType { None, Default, Character, Paragraph, Table, Numbering }

    public class StyleDefinition
    {
        public StyleDefinition() : this(StyleType.Paragraph) { }
        public StyleDefinition(StyleType type) { Type = type; }

        public string Name { get; set; }
        public string DisplayName { get; set; }
        public StyleType Type { get; set; }
        public StyleDefinition BasedOn { get; set; }
        public string BasedOnName { get; set; }
        public StyleDefinition LinkedStyle { get; set; }
        public string LinkedStyleName { get; set; }
        public string NextStyleName { get; set; }
        public bool IsPrimary { get; set; }
        public bool IsCustom { get; set; }
        public bool IsDefault { get; set; }
        public int UIPriority { get; set; }
        public SpanProperties SpanProperties { get; } = new SpanProperties();
        public ParagraphProperties ParagraphProperties { get; } = new ParagraphProperties();
        public TableProperties TableProperties { get; } = new TableProperties();
        public TableRowProperties TableRowProperties { get; } = new TableRowProperties();
        public TableCellProperties TableCellProperties { get; } = new TableCellProperties();
    }

    public class StyleCollection : List<StyleDefinition> { }

    public class Stylesheet
    {
        public List<StyleDefinition> Styles { get; set; } = new List<StyleDefinition>();
        public List<ListStyle> ListStyles { get; set; } = new List<ListStyle>();
        public List<ListSerializationData> Lists { get; set; } = new List<ListSerializationData>();

        /// <summary>
        /// Copies every style in the repository and ignores onlyUsedStyles, leaving ListStyles and
        /// Lists as they were; Telerik also gathers the document's list styles and can limit the
        /// copy to the styles in use.
        /// </summary>
        public void ExtractStylesheetFromDocument(RadDocument document, bool onlyUsedStyles)
        {
            Styles.Clear();
            Styles.AddRange(document.StyleRepository);
        }

        /// <summary>
        /// Replaces styles of the same name and adds the rest, but ListStyles and Lists are not
        /// applied to the document, unlike Telerik.
        /// </summary>
        public void ApplyStylesheetToDocument(RadDocument document)
        {
            foreach (StyleDefinition style in Styles)
            {
                document.StyleRepository.RemoveAll(s => s.Name == style.Name);
                document.StyleRepository.Add(style);
            }
        }
    }

    /// <summary>What every properties class of a style carries.</summary>
    public abstract class DocumentElementPropertiesBase<T>
    {
        public T OriginalProperties { get; set; }
        public string OriginalStyleName { get; set; }
        public object RevisionInfo { get; set; }
        public bool HasRevisions => RevisionInfo != null;
        public StyleDefinition Style { get; set; }
        public string StyleName { get; set; }
    }

    /// <summary>
    /// No property here falls back to BasedOn or a document default: a value never set stays its
    /// type's default, where Telerik resolves it through the style chain.
    /// </summary>
    public class SpanProperties : DocumentElementPropertiesBase<SpanProperties>
    {
        public BaselineAlignment BaselineAlignment { get; set; }
        public FlowDirection FlowDirection { get; set; }
        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
        public FontStyle FontStyle { get; set; }
        public FontWeight FontWeight { get; set; }
        public Color ForeColor { get; set; }
        public Color HighlightColor { get; set; }
        public bool Strikethrough { get; set; }
        public ThemeFontsEnum ThemeFontFamily { get; set; }
        public ThemeColorsEnum ThemeForeColor { get; set; }
        public string ThemeForeColorShade { get; set; }
        public string ThemeForeColorTint { get; set; }
        public ThemeColorsEnum ThemeUnderlineColor { get; set; }
        public string ThemeUnderlineColorShade { get; set; }
        public string ThemeUnderlineColorTint { get; set; }
        public Color UnderlineColor { get; set; }
        public IUnderlineUIDecorationProvider UnderlineDecoration { get; set; }

        /// <summary>
        /// Resets every writable property, Style and StyleName included, to the values of a new
        /// instance, so FontSize becomes 0; in Telerik, clearing removes local values and the
        /// style's values show again.
        /// </summary>
        public void ClearProperties() => CopyPropertiesFrom(new SpanProperties());

        public void CopyPropertiesFrom(SpanProperties from)
        {
            foreach (var p in typeof(SpanProperties).GetProperties().Where(p => p.CanWrite))
                p.SetValue(this, p.GetValue(from));
        }
    }

    public class ParagraphProperties : DocumentElementPropertiesBase<ParagraphProperties>
    {
        public bool AutomaticSpacingAfter { get; set; }
        public bool AutomaticSpacingBefore { get; set; }
        public Color Background { get; set; }
        public double FirstLineIndent { get; set; }
        public FlowDirection FlowDirection { get; set; }
        public bool IsLineBreakingRuleEnabled { get; set; }
        public bool KeepLines { get; set; }
        public double LeftIndent { get; set; }
        public double LineSpacing { get; set; }
        public LineSpacingType LineSpacingType { get; set; }
        public int ListId { get; set; }
        public int ListLevel { get; set; }
        public int OutlineLevel { get; set; }
        public double RightIndent { get; set; }
        public double SpacingAfter { get; set; }
        public double SpacingBefore { get; set; }
        public RadTextAlignment TextAlignment { get; set; }
        public ThemeColorsEnum ThemeBackground { get; set; }
        public string ThemeFillShade { get; set; }
        public string ThemeFillTint { get; set; }
    }

    public class TableLook
    {
        public bool ApplyFirstRow { get; set; }
        public bool ApplyLastRow { get; set; }
        public bool ApplyFirstColumn { get; set; }
        public bool ApplyLastColumn { get; set; }
        public bool ApplyRowBanding { get; set; }
        public bool ApplyColumnBanding { get; set; }
    }

    public class TableProperties : DocumentElementPropertiesBase<TableProperties>
    {
        public Color Background { get; set; }
        public TableBorders Borders { get; set; }
        public Padding CellPadding { get; set; }
        public double CellSpacing { get; set; }
        public int ColumnBandSize { get; set; }
        public FlowDirection FlowDirection { get; set; }
        public RadHorizontalAlignment HorizontalAlignment { get; set; }
        public TableLayoutMode LayoutMode { get; set; }
        public TableWidthUnit PreferredWidth { get; set; }
        public int RowBandSize { get; set; }
        public double TableIndent { get; set; }
        public TableLook TableLook { get; } = new TableLook();
        public ThemeColorsEnum ThemeBackground { get; set; }
        public string ThemeFillShade { get; set; }
        public string ThemeFillTint { get; set; }
    }

    public class TableRowProperties : DocumentElementPropertiesBase<TableRowProperties>
    {
        public int Height { get; set; }
    }

    public class TableCellProperties : DocumentElementPropertiesBase<TableCellProperties>
    {
        public Color Background { get; set; }
        public TableCellBorders Borders { get; set; }
        public Padding Padding { get; set; }
        public ThemeColorsEnum ThemeBackground { get; set; }
        public string ThemeFillShade { get; set; }
        public string ThemeFillTint { get; set; }
        public RadVerticalAlignment VerticalAlignment { get; set; }
    }

    #region Converters

    /// <summary>Plain text forms: "left,top,right,bottom".</summary>
    public class PaddingConverter
    {
        public object ConvertFromInvariantString(string value)
        {
            int[] v = value.Split(',').Select(s => int.Parse(s.Trim(), CultureInfo.InvariantCulture)).ToArray();
            return v.Length == 1 ? new Padding(v[0]) : new Padding(v[0], v[1], v[2], v[3]);
        }

        public string ConvertToInvariantString(Padding value) => string.Join(",", value.Left, value.Top, value.Right, value.Bottom);
    }

    /// <summary>Plain text form: "type value".</summary>
    public class TableWidthUnitConverter
    {
        public object ConvertFromInvariantString(string value)
        {
            string[] parts = value.Split(' ');
            return new TableWidthUnit((TableWidthUnitType)Enum.Parse(typeof(TableWidthUnitType), parts[0]),
                parts.Length > 1 ? double.Parse(parts[1], CultureInfo.InvariantCulture) : 0);
        }

        public string ConvertToInvariantString(TableWidthUnit value) => value == null ? null : value.Type + " " + value.Value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>Plain text form: the border style of all four sides.</summary>
    public class TableBordersConverter
    {
        public object ConvertFromInvariantString(string value) => new TableBorders(new Border((BorderStyle)Enum.Parse(typeof(BorderStyle), value)));
        public string ConvertToInvariantString(TableBorders value) => value?.Bottom.Style.ToString();
    }

    public class TableCellBordersConverter
    {
        public object ConvertFromInvariantString(string value) => new TableCellBorders(new Border((BorderStyle)Enum.Parse(typeof(BorderStyle), value)));
        public string ConvertToInvariantString(TableCellBorders value) => value?.Bottom.Style.ToString();
    }

    #endregion
}
