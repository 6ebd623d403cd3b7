/*
 * Snapshots a Telerik TableCellProperties into plain strings and turns them back into a dictionary
 * keyed by TableCellStyleAttribute. The constructor reads each source property once. It uses
 * TableCellBordersConverter and PaddingConverter for borders and padding, and ToString for the
 * rest. The string properties let callers read or overwrite single values. The Style getter
 * gathers whatever is non-empty when it is read, so any value left null or set to an empty string
 * is omitted from the dictionary.
 */
using System.Collections.Generic;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Styles;

namespace SingleFeeder
{
    public class SFTableCellProperties
    {
        /// <summary>
        /// Backing fields hold text only. A null field means the source value was absent, and the
        /// matching attribute is dropped from Style.
        /// </summary>
        string Background_;
        string Borders_;
        string HasRevisions_;
        string OriginalProperties_;
        string OriginalStyleName_;
        string Padding_;
        string RevisionInfo_;
        string Style_;
        string StyleName_;
        string ThemeBackground_;
        string ThemeFillShade_;
        string ThemeFillTint_;
        string VerticalAlignment_;

        public string Background { get => Background_; set => Background_ = value; }
        public string Borders { get => Borders_; set => Borders_ = value; }
        public string HasRevisions { get => HasRevisions_; set => HasRevisions_ = value; }
        public string OriginalProperties { get => OriginalProperties_; set => OriginalProperties_ = value; }
        public string OriginalStyleName { get => OriginalStyleName_; set => OriginalStyleName_ = value; }
        public string Padding { get => Padding_; set => Padding_ = value; }
        public string RevisionInfo { get => RevisionInfo_; set => RevisionInfo_ = value; }
        /// <summary>
        /// Named StyleGet because Style is taken by the dictionary property below. It reads and
        /// writes the same Style_ field that the dictionary checks.
        /// </summary>
        public string StyleGet { get => Style_; set => Style_ = value; }
        public string StyleName { get => StyleName_; set => StyleName_ = value; }
        public string ThemeBackground { get => ThemeBackground_; set => ThemeBackground_ = value; }
        public string ThemeFillShade { get => ThemeFillShade_; set => ThemeFillShade_ = value; }
        public string ThemeFillTint { get => ThemeFillTint_; set => ThemeFillTint_ = value; }
        public string VerticalAlignment { get => VerticalAlignment_; set => VerticalAlignment_ = value; }

        /// <summary>
        /// A new dictionary is built on every read, so changing it does not alter this object.
        /// Every value placed in it is a string, not a typed Telerik value.
        /// </summary>
        public Dictionary<TableCellStyleAttribute, object> Style
        {
            get
            {
                Dictionary<TableCellStyleAttribute, object> properties =
                    new Dictionary<TableCellStyleAttribute, object>();

                // Each check tests the backing field but adds through the public property, which
                // returns that same field. Emptiness is judged on exactly the value that gets
                // stored.
                if (!string.IsNullOrEmpty(Background_))
                    properties.Add(TableCellStyleAttribute.Background, Background);

                if (!string.IsNullOrEmpty(Borders_))
                    properties.Add(TableCellStyleAttribute.Borders, Borders);

                if (!string.IsNullOrEmpty(HasRevisions_))
                    properties.Add(TableCellStyleAttribute.HasRevisions, HasRevisions);

                if (!string.IsNullOrEmpty(OriginalProperties_))
                    properties.Add(TableCellStyleAttribute.OriginalProperties, OriginalProperties);

                if (!string.IsNullOrEmpty(OriginalStyleName_))
                    properties.Add(TableCellStyleAttribute.OriginalStyleName, OriginalStyleName);

                if (!string.IsNullOrEmpty(Padding_))
                    properties.Add(TableCellStyleAttribute.Padding, Padding);

                if (!string.IsNullOrEmpty(RevisionInfo_))
                    properties.Add(TableCellStyleAttribute.RevisionInfo, RevisionInfo);

                if (!string.IsNullOrEmpty(Style_))
                    properties.Add(TableCellStyleAttribute.Style, StyleGet);

                if (!string.IsNullOrEmpty(StyleName_))
                    properties.Add(TableCellStyleAttribute.StyleName, StyleName);

                if (!string.IsNullOrEmpty(ThemeBackground_))
                    properties.Add(TableCellStyleAttribute.ThemeBackground, ThemeBackground);

                if (!string.IsNullOrEmpty(ThemeFillShade_))
                    properties.Add(TableCellStyleAttribute.ThemeFillShade, ThemeFillShade);

                if (!string.IsNullOrEmpty(ThemeFillTint_))
                    properties.Add(TableCellStyleAttribute.ThemeFillTint, ThemeFillTint);

                if (!string.IsNullOrEmpty(VerticalAlignment_))
                    properties.Add(TableCellStyleAttribute.VerticalAlignment, VerticalAlignment);


                return properties;
            }
        }

        public SFTableCellProperties(TableCellProperties tcp)
        {
            // Background, HasRevisions, Padding, ThemeBackground and VerticalAlignment are
            // converted unconditionally. The remaining fields stay null unless the source has a
            // value.
            Background_ = tcp.Background.ToString();
            if ( tcp.Borders != null )
            {
                // The converter turns the borders object into invariant text, so the stored string
                // does not depend on the current culture.
                Borders_ = new TableCellBordersConverter().ConvertToInvariantString(tcp.Borders);
            }
            HasRevisions_ = tcp.HasRevisions.ToString();
            if ( tcp.OriginalProperties != null )
            {
                OriginalProperties_ = tcp.OriginalProperties.ToString();
            }
            // String inputs are copied only when non-empty. This matches the filter in Style,
            // where an empty name would be dropped anyway.
            if ( !string.IsNullOrEmpty(tcp.OriginalStyleName) )
            {
                OriginalStyleName_ = tcp.OriginalStyleName;
            }
            // Padding is also written through its converter's invariant string rather than
            // ToString.
            Padding_ = new PaddingConverter().ConvertToInvariantString(tcp.Padding);
            if ( tcp.RevisionInfo != null )
            {
                RevisionInfo_ = tcp.RevisionInfo.ToString();
            }
            if ( tcp.Style != null )
            {
                Style_ = tcp.Style.ToString();
            }
            if ( !string.IsNullOrEmpty(tcp.StyleName) )
            {
                StyleName_ = tcp.StyleName;
            }
            ThemeBackground_ = tcp.ThemeBackground.ToString();
            if ( !string.IsNullOrEmpty(tcp.ThemeFillShade)) 
            {
                ThemeFillShade_ = tcp.ThemeFillShade;
            }
            if ( !string.IsNullOrEmpty( tcp.ThemeFillTint ) )
            {
                ThemeFillTint_ = tcp.ThemeFillTint;
            }
            VerticalAlignment_ = tcp.VerticalAlignment.ToString();
        }
    }
}
