/*
 * Captures a span's formatting from a Telerik SpanProperties object as text and can turn that text
 * back into a SpanStyleAttribute-keyed dictionary. The constructor reads every supported value
 * once and stores it as a string, turning a null source value into a null field and copying string
 * sources only when they are non-empty. Each public property reads or writes its backing field
 * directly, so callers can change or clear single attributes after capture. The Style getter then
 * walks the fields in a fixed order and emits only the ones that hold text. The object must be
 * built from a span first, because the constructor is the only one.
 */
using System.Collections.Generic;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Styles;

namespace SingleFeeder
{
    /// <summary>
    /// Holds a span's formatting as strings, one per attribute, so it can be stored as text and
    /// rebuilt into an attribute set through Style.
    /// </summary>
    public class SFSpanProperties
    {
        private string BaselineAlignment_;
        /// <summary>
        /// Every property here reads and writes its field with no checks, and nothing in this class
        /// parses the text. Setting null or an empty string leaves that attribute out of the next
        /// Style read, and any text, valid or not, is passed on unchanged.
        /// </summary>
        public string BaselineAlignment
        {
            get { return BaselineAlignment_; }
            set { BaselineAlignment_ = value; }

        }
        private string FlowDirection_;
        public string FlowDirection
        {
            get { return FlowDirection_; }
            set { FlowDirection_ = value; }
        }
        private string FontFamily_;
        public string FontFamily
        {
            get { return FontFamily_; }
            set { FontFamily_ = value; }
        }
        private string FontSize_;
        /// <summary>
        /// Holds the size as invariant-culture text, for example "10.5". Style passes this text on
        /// as it stands, so whoever reads the dictionary must parse it.
        /// </summary>
        public string FontSize
        {
            get { return FontSize_; }
            set { FontSize_ = value; }
        }
        private string FontStyle_;
        public string FontStyle
        {
            get { return FontStyle_; }
            set { FontStyle_ = value; }
        }
        private string FontWeight_;
        public string FontWeight
        {
            get { return FontWeight_; }
            set { FontWeight_ = value; }
        }
        private string ForeColor_;
        public string ForeColor
        {
            get { return ForeColor_; }
            set { ForeColor_ = value; }
        }
        private string HasRevisions_;
        /// <summary>
        /// The constructor fills this, but nothing else in this class reads it, so it only carries
        /// the value for outside callers.
        /// </summary>
        public string HasRevisions
        {
            get { return HasRevisions_; }
            set { HasRevisions_ = value; }
        }
        private string HighlightColor_;
        public string HighlightColor
        {
            get { return HighlightColor_; }
            set { HighlightColor_ = value; }
        }
        /// <summary>
        /// The Style getter adds only attributes whose string is neither null nor empty; an unset
        /// value means the attribute is left out, not cleared.
        /// </summary>
        private string OriginalProperties_;
        public string OriginalProperties
        {
            get { return OriginalProperties_; }
            set { OriginalProperties_ = value; }
        }
        private string OriginalStyleName_;
        public string OriginalStyleName
        {
            get { return OriginalStyleName_; }
            set { OriginalStyleName_ = value; }
        }
        private string ParagraphSymbolStyleName_;
        /// <summary>
        /// The constructor never assigns this field, so it stays null and ParagraphSymbolStyleName
        /// is left out of Style until a caller uses the setter.
        /// </summary>
        public string ParagraphSymbolStyleName
        {
            get { return ParagraphSymbolStyleName_; }
            set { ParagraphSymbolStyleName_ = value; }
        }
        private string RevisionInfo_;
        public string RevisionInfo
        {
            get { return RevisionInfo_; }
            set { RevisionInfo_ = value; }
        }
        private string Strikethrough_;
        public string Strikethrough
        {
            get { return Strikethrough_; }
            set { Strikethrough_ = value; }
        }
        /// <summary>
        /// The backing field is Style_, but the public name is StyleGet because Style is taken by
        /// the attribute dictionary below.
        /// </summary>
        private string Style_;
        public string StyleGet
        {
            get { return Style_; }
            set { Style_ = value; }
        }
        private string StyleName_;
        public string StyleName
        {
            get { return StyleName_; }
            set { StyleName_ = value; }
        }
        private string ThemeFontFamily_;
        public string ThemeFontFamily
        {
            get { return ThemeFontFamily_; }
            set { ThemeFontFamily_ = value; }
        }
        private string ThemeForeColor_;
        public string ThemeForeColor
        {
            get { return ThemeForeColor_; }
            set { ThemeForeColor_ = value; }
        }
        private string ThemeForeColorShade_;
        public string ThemeForeColorShade
        {
            get { return ThemeForeColorShade_; }
            set { ThemeForeColorShade_ = value; }
        }
        private string ThemeForeColorTint_;
        public string ThemeForeColorTint
        {
            get { return ThemeForeColorTint_; }
            set { ThemeForeColorTint_ = value; }
        }
        private string ThemeUnderlineColor_;
        public string ThemeUnderlineColor
        {
            get { return ThemeUnderlineColor_; }
            set { ThemeUnderlineColor_ = value; }
        }
        private string ThemeUnderlineColorShade_;
        public string ThemeUnderlineColorShade
        {
            get { return ThemeUnderlineColorShade_; }
            set { ThemeUnderlineColorShade_ = value; }
        }
        private string ThemeUnderlineColorTint_;
        public string ThemeUnderlineColorTint
        {
            get { return ThemeUnderlineColorTint_; }
            set { ThemeUnderlineColorTint_ = value; }
        }
        private string UnderlineColor_;
        public string UnderlineColor
        {
            get { return UnderlineColor_; }
            set { UnderlineColor_ = value; }
        }
        private string UnderlineDecoration_;
        public string UnderlineDecoration
        {
            get { return UnderlineDecoration_; }
            set { UnderlineDecoration_ = value; }
        }
        /// <summary>
        /// Builds a new dictionary on every read; the values are the stored strings and are not
        /// converted to the attribute's own type. HasRevisions and StyleName are stored but never
        /// put into this dictionary.
        /// </summary>
        public Dictionary<SpanStyleAttribute, object> Style
        {
            get
            {
                // Because a new dictionary is built on each read, edits to the returned dictionary
                // never reach the fields, and two reads return two separate objects.
                Dictionary<SpanStyleAttribute, object> _style = new Dictionary<SpanStyleAttribute, object>();
                // Each test checks the backing field, and each Add reads the matching public
                // getter, which returns the same value. Every key appears in exactly one Add per
                // read, so Add never meets a duplicate key here.
                if (!string.IsNullOrEmpty(BaselineAlignment_))
                    _style.Add(SpanStyleAttribute.BaselineAlignment, BaselineAlignment);
                if (!string.IsNullOrEmpty(FlowDirection_))
                    _style.Add(SpanStyleAttribute.FlowDirection, FlowDirection);
                if (!string.IsNullOrEmpty(FontFamily_))
                    _style.Add(SpanStyleAttribute.FontFamily, FontFamily);
                if (!string.IsNullOrEmpty(FontSize_))
                    _style.Add(SpanStyleAttribute.FontSize, FontSize);
                if (!string.IsNullOrEmpty(FontStyle_))
                    _style.Add(SpanStyleAttribute.FontStyle, FontStyle);
                if (!string.IsNullOrEmpty(FontWeight_))
                    _style.Add(SpanStyleAttribute.FontWeight, FontWeight);
                if (!string.IsNullOrEmpty(ForeColor_))
                    _style.Add(SpanStyleAttribute.ForeColor, ForeColor);
                if (!string.IsNullOrEmpty(HighlightColor_))
                    _style.Add(SpanStyleAttribute.HighlightColor, HighlightColor);
                if (!string.IsNullOrEmpty(OriginalProperties_))
                    _style.Add(SpanStyleAttribute.OriginalProperties, OriginalProperties);
                if (!string.IsNullOrEmpty(OriginalStyleName_))
                    _style.Add(SpanStyleAttribute.OriginalStyleName, OriginalStyleName);
                if (!string.IsNullOrEmpty(ParagraphSymbolStyleName_))
                    _style.Add(SpanStyleAttribute.ParagraphSymbolStyleName, ParagraphSymbolStyleName);
                if (!string.IsNullOrEmpty(RevisionInfo_))
                    _style.Add(SpanStyleAttribute.RevisionInfo, RevisionInfo);
                if (!string.IsNullOrEmpty(Strikethrough_))
                    _style.Add(SpanStyleAttribute.Strikethrough, Strikethrough);
                if (!string.IsNullOrEmpty(Style_))
                    _style.Add(SpanStyleAttribute.Style, StyleGet);
                if (!string.IsNullOrEmpty(ThemeFontFamily_))
                    _style.Add(SpanStyleAttribute.ThemeFontFamily, ThemeFontFamily);
                if (!string.IsNullOrEmpty(ThemeForeColor_))
                    _style.Add(SpanStyleAttribute.ThemeForeColor, ThemeForeColor);
                if (!string.IsNullOrEmpty(ThemeForeColorShade_))
                    _style.Add(SpanStyleAttribute.ThemeForeColorShade, ThemeForeColorShade);
                if (!string.IsNullOrEmpty(ThemeForeColorTint_))
                    _style.Add(SpanStyleAttribute.ThemeForeColorTint, ThemeForeColorTint);
                if (!string.IsNullOrEmpty(ThemeUnderlineColor_))
                    _style.Add(SpanStyleAttribute.ThemeUnderlineColor, ThemeUnderlineColor);
                if (!string.IsNullOrEmpty(ThemeUnderlineColorShade_))
                    _style.Add(SpanStyleAttribute.ThemeUnderlineColorShade, ThemeUnderlineColorShade);
                if (!string.IsNullOrEmpty(ThemeUnderlineColorTint_))
                    _style.Add(SpanStyleAttribute.ThemeUnderlineColorTint, ThemeUnderlineColorTint);
                if (!string.IsNullOrEmpty(UnderlineColor_))
                    _style.Add(SpanStyleAttribute.UnderlineColor, UnderlineColor);
                if (!string.IsNullOrEmpty(UnderlineDecoration_))
                    _style.Add(SpanStyleAttribute.UnderlineDecoration, UnderlineDecoration);
                // Example: a span whose FontFamily, OriginalProperties and Style are null yields a
                // dictionary with keys such as BaselineAlignment, FontSize and UnderlineColor. It
                // lacks FontFamily, OriginalProperties, Style and ParagraphSymbolStyleName. It is
                // empty only after callers clear every field.
                return _style;
            }
        }
        /// <summary>
        /// Captures the given span properties. Value-typed properties always receive their ToString
        /// result, so their getters always return a non-empty string. Reference-typed and string
        /// properties stay null when the source is null or empty.
        /// </summary>
        public SFSpanProperties(SpanProperties sp)
        {
            // sp must not be null, because this first read of it would throw
            // NullReferenceException before any field is set.
            BaselineAlignment_ = sp.BaselineAlignment.ToString();
            FlowDirection_ = sp.FlowDirection.ToString();
            // A guarded read like this leaves the field null when the source value is null. That
            // later keeps the attribute out of Style, so no placeholder text is stored.
            if (sp.FontFamily != null)
                FontFamily_ = sp.FontFamily.ToString();
            // Invariant culture keeps the decimal point fixed, so 10.5 is stored as "10.5" and not
            // "10,5" on a machine with a comma decimal separator.
            FontSize_ = sp.FontSize.ToString(System.Globalization.CultureInfo.InvariantCulture);
            FontStyle_ = sp.FontStyle.ToString();
            FontWeight_ = sp.FontWeight.ToString();
            ForeColor_ = sp.ForeColor.ToString();
            // Stored as the source's ToString text, and this class never parses it back.
            HasRevisions_ = sp.HasRevisions.ToString();
            HighlightColor_ = sp.HighlightColor.ToString();
            if (sp.OriginalProperties != null)
                OriginalProperties_ = sp.OriginalProperties.ToString();
            if (sp.OriginalStyleName != null)
                OriginalStyleName_ = sp.OriginalStyleName.ToString();
            if (sp.RevisionInfo != null)
                RevisionInfo_ = sp.RevisionInfo.ToString();
            Strikethrough_ = sp.Strikethrough.ToString();
            if (sp.Style != null)
                Style_ = sp.Style.ToString();
            // StyleName, ThemeForeColorTint and the theme underline shade and tint values are
            // already strings, so they are copied as they stand. An empty source string is treated
            // the same as null and leaves the field unset.
            if (!string.IsNullOrEmpty(sp.StyleName))
                StyleName_ = sp.StyleName;
            // ThemeFontFamily, ThemeForeColor, ThemeUnderlineColor and UnderlineColor are
            // converted with no null check, so a completed constructor always leaves them holding
            // their ToString text.
            ThemeFontFamily_ = sp.ThemeFontFamily.ToString();
            ThemeForeColor_ = sp.ThemeForeColor.ToString();
            // ThemeForeColorShade is null-checked and converted with ToString. Its sibling tint
            // below is instead copied directly as a string.
            if (sp.ThemeForeColorShade != null)
                ThemeForeColorShade_ = sp.ThemeForeColorShade.ToString();
            if (!string.IsNullOrEmpty(sp.ThemeForeColorTint))
                ThemeForeColorTint_ = sp.ThemeForeColorTint;
            ThemeUnderlineColor_ = sp.ThemeUnderlineColor.ToString();
            if (!string.IsNullOrEmpty(sp.ThemeUnderlineColorShade))
                ThemeUnderlineColorShade_ = sp.ThemeUnderlineColorShade;
            if (!string.IsNullOrEmpty(sp.ThemeUnderlineColorTint))
                ThemeUnderlineColorTint_ = sp.ThemeUnderlineColorTint;
            UnderlineColor_ = sp.UnderlineColor.ToString();
            // The underline decoration goes through DecorationUIConverter.ConvertToString rather
            // than ToString, so the stored text is that converter's string form. A new converter
            // instance is created each time an object is built.
            if (sp.UnderlineDecoration != null)
                UnderlineDecoration_ = (new Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders.DecorationUIConverter()).ConvertToString(sp.UnderlineDecoration);
        }
    }
}
