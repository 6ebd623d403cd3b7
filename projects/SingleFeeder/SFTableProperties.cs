/*
 * Snapshots a Telerik TableProperties into strings and rebuilds from them a dictionary keyed by
 * TableStyleAttribute, in the same way SFTableCellProperties does for cells. The constructor
 * converts borders, cell padding and preferred width through Telerik converters. It packs the six
 * TableLook flags into one integer and uses ToString for the other values. Callers can read or
 * replace any value through the string properties. Reading Style collects only the values that are
 * non-empty at that moment into a fresh dictionary.
 */
using System.Collections.Generic;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Styles;

namespace SingleFeeder
{
    public class SFTableProperties
    {
        /// <summary>
        /// All fields are strings. A null field means the source had no value, and the attribute is
        /// left out of Style.
        /// </summary>
        string Background_;
        string Borders_;
        string CellPadding_;
        string CellSpacing_;
        string ColumnBandSize_;
        string FlowDirection_;
        string HasRevisions_;
        string HorizontalAlignment_;
        string LayoutMode_;
        string OriginalProperties_;
        string OriginalStyleName_;
        string PreferredWidth_;
        string RevisionInfo_;
        string RowBandSize_;
        string Style_;
        string StyleName_;
        string TableIndent_;
        string TableLook_;
        string ThemeBackground_;
        string ThemeFillShade_;
        string ThemeFillTint_;

        public string Background { get => Background_; set => Background_ = value; }
        public string Borders { get => Borders_; set => Borders_ = value; }
        public string CellPadding { get => CellPadding_; set => CellPadding_ = value; }
        public string CellSpacing { get => CellSpacing_; set => CellSpacing_ = value; }
        public string ColumnBandSize { get => ColumnBandSize_; set => ColumnBandSize_ = value; }
        public string FlowDirection { get => FlowDirection_; set => FlowDirection_ = value; }
        public string HasRevisions { get => HasRevisions_; set => HasRevisions_ = value; }
        public string HorizontalAlignment { get => HorizontalAlignment_; set => HorizontalAlignment_ = value; }
        public string LayoutMode { get => LayoutMode_; set => LayoutMode_ = value; }
        public string OriginalProperties { get => OriginalProperties_; set => OriginalProperties_ = value; }
        public string OriginalStyleName { get => OriginalStyleName_; set => OriginalStyleName_ = value; }
        public string PreferredWidth { get => PreferredWidth_; set => PreferredWidth_ = value; }
        public string RevisionInfo { get => RevisionInfo_; set => RevisionInfo_ = value; }
        public string RowBandSize { get => RowBandSize_; set => RowBandSize_ = value; }
        /// <summary>
        /// Named StyleGet because the name Style belongs to the dictionary property. It shares the
        /// Style_ field with that property's check.
        /// </summary>
        public string StyleGet { get => Style_; set => Style_ = value; }
        public string StyleName { get => StyleName_; set => StyleName_ = value; }
        public string TableIndent { get => TableIndent_; set => TableIndent_ = value; }
        public string TableLook { get => TableLook_; set => TableLook_ = value; }
        public string ThemeBackground { get => ThemeBackground_; set => ThemeBackground_ = value; }
        public string ThemeFillShade { get => ThemeFillShade_; set => ThemeFillShade_ = value; }
        public string ThemeFillTint { get => ThemeFillTint_; set => ThemeFillTint_ = value; }

        /// <summary>
        /// Each read returns a newly built dictionary whose values are the stored strings. Edits to
        /// the result do not flow back into this object.
        /// </summary>
        public Dictionary<TableStyleAttribute, object> Style
        {
            get
            {
                Dictionary<TableStyleAttribute, object> properties =
                    new Dictionary<TableStyleAttribute, object>();

                // Checks test the backing field and add through the matching property, which
                // returns that same field. Keys appear in the order of these checks.
                if (!string.IsNullOrEmpty(Background_))
                    properties.Add(TableStyleAttribute.Background, Background);

                if (!string.IsNullOrEmpty(Borders_))
                    properties.Add(TableStyleAttribute.Borders, Borders);

                if (!string.IsNullOrEmpty(CellPadding_))
                    properties.Add(TableStyleAttribute.CellPadding, CellPadding);

                if (!string.IsNullOrEmpty(CellSpacing_))
                    properties.Add(TableStyleAttribute.CellSpacing, CellSpacing);

                if (!string.IsNullOrEmpty(ColumnBandSize_))
                    properties.Add(TableStyleAttribute.ColumnBandSize, ColumnBandSize);

                if (!string.IsNullOrEmpty(FlowDirection_))
                    properties.Add(TableStyleAttribute.FlowDirection, FlowDirection);

                if (!string.IsNullOrEmpty(HasRevisions_))
                    properties.Add(TableStyleAttribute.HasRevisions, HasRevisions);

                if (!string.IsNullOrEmpty(HorizontalAlignment_))
                    properties.Add(TableStyleAttribute.HorizontalAlignment, HorizontalAlignment);

                if (!string.IsNullOrEmpty(LayoutMode_))
                    properties.Add(TableStyleAttribute.LayoutMode, LayoutMode);

                if (!string.IsNullOrEmpty(OriginalProperties_))
                    properties.Add(TableStyleAttribute.OriginalProperties, OriginalProperties);

                if (!string.IsNullOrEmpty(OriginalStyleName_))
                    properties.Add(TableStyleAttribute.OriginalStyleName, OriginalStyleName);

                if (!string.IsNullOrEmpty(PreferredWidth_))
                    properties.Add(TableStyleAttribute.PreferredWidth, PreferredWidth);

                if (!string.IsNullOrEmpty(RevisionInfo_))
                    properties.Add(TableStyleAttribute.RevisionInfo, RevisionInfo);

                if (!string.IsNullOrEmpty(RowBandSize_))
                    properties.Add(TableStyleAttribute.RowBandSize, RowBandSize);

                if (!string.IsNullOrEmpty(Style_))
                    properties.Add(TableStyleAttribute.Style, StyleGet);

                if (!string.IsNullOrEmpty(StyleName_))
                    properties.Add(TableStyleAttribute.StyleName, StyleName);

                if (!string.IsNullOrEmpty(TableIndent_))
                    properties.Add(TableStyleAttribute.TableIndent, TableIndent);

                if (!string.IsNullOrEmpty(TableLook_))
                    properties.Add(TableStyleAttribute.TableLook, TableLook);

                if (!string.IsNullOrEmpty(ThemeBackground_))
                    properties.Add(TableStyleAttribute.ThemeBackground, ThemeBackground);

                if (!string.IsNullOrEmpty(ThemeFillShade_))
                    properties.Add(TableStyleAttribute.ThemeFillShade, ThemeFillShade);

                if (!string.IsNullOrEmpty(ThemeFillTint_))
                    properties.Add(TableStyleAttribute.ThemeFillTint, ThemeFillTint);

                return properties;
            }
        }

        public SFTableProperties(TableProperties tp)
        {
            // Background, CellSpacing, ColumnBandSize, FlowDirection, HasRevisions,
            // HorizontalAlignment, LayoutMode, RowBandSize, TableIndent and ThemeBackground are
            // converted unconditionally. The other fields wait for a non-null source.
            Background_ = tp.Background.ToString();
            if (tp.Borders != null)
            {
                // Borders are serialised with the table-level borders converter into invariant
                // text.
                Borders_ = new TableBordersConverter().ConvertToInvariantString(tp.Borders);
            }
            // Cell padding goes through PaddingConverter's invariant string, like cell padding in
            // SFTableCellProperties.
            CellPadding_ = new PaddingConverter().ConvertToInvariantString(tp.CellPadding);
            CellSpacing_ = tp.CellSpacing.ToString();
            ColumnBandSize_ = tp.ColumnBandSize.ToString();
            FlowDirection_ = tp.FlowDirection.ToString();
            HasRevisions_ = tp.HasRevisions.ToString();
            HorizontalAlignment_ = tp.HorizontalAlignment.ToString();
            LayoutMode_ = tp.LayoutMode.ToString();
            if ( tp.OriginalProperties != null )
            {
                OriginalProperties_ = tp.OriginalProperties.ToString();
            }
            if ( tp.PreferredWidth != null )
            {
                // Preferred width uses TableWidthUnitConverter, so its text comes from the
                // converter's invariant form rather than ToString.
                PreferredWidth_ = new TableWidthUnitConverter().ConvertToInvariantString(tp.PreferredWidth);
            }
            if ( tp.RevisionInfo != null )
            {
                RevisionInfo_ = tp.RevisionInfo.ToString();
            }
            RowBandSize_ = tp.RowBandSize.ToString();
            if ( tp.Style != null )
            {
                Style_ = tp.Style.ToString();
            }
            // StyleName is kept even when empty here, unlike the cell class. Style still drops an
            // empty value, so the resulting dictionary is the same.
            if ( tp.StyleName != null )
            {
                StyleName_ = tp.StyleName.ToString();
            }
            TableIndent_ = tp.TableIndent.ToString();
            // When TableLook is null, TableLook_ stays null and no TableLook entry reaches Style.
            if ( tp.TableLook != null )
            {
                // Each flag adds its own bit only when it is true: column banding 1, first column
                // 2, first row 4, last column 8, last row 16, row banding 32. For example, first
                // row plus row banding gives 4 + 32 = 36. All six give 63, and none gives 0.
                int val = (tp.TableLook.ApplyColumnBanding == true ? 1 : 0) +
                        (tp.TableLook.ApplyFirstColumn == true ? 2 : 0) +
                        (tp.TableLook.ApplyFirstRow == true ? 4 : 0) +
                        (tp.TableLook.ApplyLastColumn == true ? 8 : 0) +
                        (tp.TableLook.ApplyLastRow == true ? 16 : 0) +
                        (tp.TableLook.ApplyRowBanding == true ? 32 : 0);
                // The sum is stored as decimal text, so "0" is still non-empty and appears in
                // Style.
                TableLook_ = val.ToString();
            }
            ThemeBackground_ = tp.ThemeBackground.ToString();
            // Shade and tint are kept only when non-null and are stored through ToString.
            if ( tp.ThemeFillShade != null )
            {
                ThemeFillShade_ = tp.ThemeFillShade.ToString();
            }
            if ( tp.ThemeFillTint != null )
            {
                ThemeFillTint_ = tp.ThemeFillTint.ToString();
            }
        }
    }
}
