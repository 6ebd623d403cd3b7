/*
 * Reads the styles part and theme of an Open XML Word document and turns each style into a Telerik
 * StyleDefinition collected in a Stylesheet. The constructor caches the document-default font
 * size, the latent styles block and the theme's Latin and complex-script fonts; the conversion
 * later falls back on these when a style leaves a value unset. ConvertStyleDefinitions walks every
 * style, converts its run formatting into span attributes, records latent-style and numbering
 * facts as side results, and then links the finished definitions. The remaining static and
 * instance helpers turn single run properties or Word enum values into the strings, flags and
 * Telerik types the model expects, either from one element or from the first matching element in a
 * property list.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

using Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders;

using Packaging = DocumentFormat.OpenXml.Packaging;
using Wordprocessing = DocumentFormat.OpenXml.Wordprocessing;
using LatinFont = DocumentFormat.OpenXml.Drawing.LatinFont;
using ComplexScriptFont = DocumentFormat.OpenXml.Drawing.ComplexScriptFont;
using FontScheme = DocumentFormat.OpenXml.Drawing.FontScheme;
using Stylesheet = Telerik.Windows.Documents.Model.Styles.Stylesheet;
using StyleDefinition = Telerik.Windows.Documents.Model.Styles.StyleDefinition;
using StyleType = Telerik.Windows.Documents.Model.Styles.StyleType;

namespace SingleFeeder
{
    /// <summary>
    /// Holds per-document state taken in the constructor, so one instance serves one
    /// WordprocessingDocument. LatentStyleLinks and StyleNamesWithNumbering stay null until
    /// ConvertStyleDefinitions has run.
    /// </summary>
    public class DOCXStyleConverter : OfficeStyleConverter
    {
        #region Private fields
        /// <summary>
        /// Styles part of the main document; the constructor reads it for defaults and latent
        /// styles, and ConvertStyleDefinitions enumerates its style elements.
        /// </summary>
        private Packaging.StyleDefinitionsPart styleDefPart;

        /// <summary>
        /// Theme Latin fonts used to resolve themed font references and to fill the default
        /// paragraph style's family; both are null when the document has no theme part.
        /// </summary>
        private LatinFont latinMajorFont;
        private LatinFont latinMinorFont;
        /// <summary>
        /// Complex-script theme fonts, captured next to the Latin ones and null under the same
        /// condition.
        /// </summary>
        private ComplexScriptFont complexMajorFont;
        private ComplexScriptFont complextMinorFont;
        /// <summary>
        /// Converted default run size from the document defaults, or the raw w:sz text if it does
        /// not parse as a number, or null when the defaults carry no size.
        /// </summary>
        private string defaultFontSize;
        /// <summary>
        /// Source of HyperlinkRelationships; stored as given and not inspected here.
        /// </summary>
        DOCXContainer container;

        #endregion

        #region Public properties
        /// <summary>
        /// Gets or sets the latent styles from the DOCX definitions.
        /// </summary>
        /// <value>The latent styles from the source DOCX.</value>
        public Dictionary<string, string> LatentStyleLinks { get; private set; }

        /// <summary>
        /// Gets or sets the names of all styles with numbering.
        /// </summary>
        /// <value>The names of all styles with numbering.</value>
        public HashSet<string> StyleNamesWithNumbering { get; private set; }
        #endregion

        public Packaging.HyperlinkRelationship[] HyperlinkRelationships => container.HyperlinkRelationships;

        /// <summary>
        /// First latent styles block of the styles part, or null; LinkToLatentStyle checks for null
        /// before using it.
        /// </summary>
        private LatentStyles latentStyles;
        /// <summary>
        /// Everything read here is kept so that later conversions never re-read doc defaults or the
        /// theme. The order matters only in that defaultFontSize must be set before ConvertStyle
        /// uses it for the default style.
        /// </summary>
        public DOCXStyleConverter(Packaging.WordprocessingDocument document, DOCXContainer container)
        {
            styleDefPart = document.MainDocumentPart.StyleDefinitionsPart;

            // The styles part is dereferenced without checks, so a document missing it fails to
            // construct.
            DocDefaults docDefaults = ((Styles)styleDefPart.Styles).Descendants<DocDefaults>().FirstOrDefault();


            latentStyles = ((Styles)styleDefPart.Styles).Descendants<LatentStyles>().FirstOrDefault();

            // The null-conditional chain lets documents without doc defaults, run defaults or a
            // size element pass through, leaving defaultFontSize null.
            if (docDefaults?.RunPropertiesDefault?.RunPropertiesBaseStyle?.FontSize != null)
            {
                // In Open XML the w:sz value is in half-points, so "24" means 12 pt; that number
                // is what gets handed to the half-point converter below.
                defaultFontSize = docDefaults.RunPropertiesDefault.RunPropertiesBaseStyle.FontSize.Val;

                double tempDefFontSz;
                // If the text is not numeric, TryParse fails and the unconverted string is kept as
                // the default size.
                if (double.TryParse(defaultFontSize, out tempDefFontSz))
                {
                    defaultFontSize = OfficeStyleConverter.FontSizeHalfPointStringToPx(tempDefFontSz);
                }
            }
            // The default run fonts are read into a local here and not stored.
            RunFonts defRunFonts = docDefaults?.RunPropertiesDefault?.RunPropertiesBaseStyle?.RunFonts;

            // ThemePart is optional; without it fontScheme is null and all four theme font fields
            // end up null through the ?. accesses.
            FontScheme fontScheme = document.MainDocumentPart.ThemePart?.Theme.ThemeElements.FontScheme;

            this.latinMajorFont = fontScheme?.MajorFont.LatinFont;
            this.latinMinorFont = fontScheme?.MinorFont.LatinFont;

            this.complexMajorFont = fontScheme?.MajorFont.ComplexScriptFont;
            this.complextMinorFont = fontScheme?.MinorFont.ComplexScriptFont;

            this.container = container;
        }

        #region Public methods

        /// <summary>
        /// Rebuilds both side-result collections on every call, so repeated calls do not accumulate
        /// entries from earlier runs. Output parameter: paragraph-to-character style-name pairs
        /// computed by StyleBuilder from the finished styles.
        /// </summary>
        public Stylesheet ConvertStyleDefinitions(out Dictionary<string, string> styleNamesParagraphToCharacter)
        {
            LatentStyleLinks = new Dictionary<string, string>();
            StyleNamesWithNumbering = new HashSet<string>();

            Stylesheet stylesheet = OfficeStyleConverter.CreateEmptyStylesheet();

            // Only direct Style children of the styles root are visited; DocDefaults and
            // LatentStyles siblings are filtered out by OfType.
            foreach (Style style in ((Packaging.OpenXmlPart)styleDefPart).RootElement.ChildElements.OfType<Style>())
            {
                // Each style is converted, checked against the latent styles and checked for
                // numbering in one pass, so all three results share the same iteration order.
                stylesheet.Styles.Add(ConvertStyle(style));
                LinkToLatentStyle(style);
                RegisterNumbering(style);
            }

            // Linking and creation of missing span styles run only after the loop, when every
            // style from the document is already in the stylesheet.
            OfficeStyleConverter.LinkStyleDefinitions(stylesheet);
            StyleBuilder.CreateMissingSpanStyles(stylesheet.Styles);

            styleNamesParagraphToCharacter = StyleBuilder.GetLinkedStyleNamesParagraphToCharacter(stylesheet.Styles);
            return stylesheet;
        }

        /// <summary>
        /// Records styleId to display name when exactly one latent-style exception carries the same
        /// name. With no match or with two or more entries of that name, nothing is recorded. A
        /// style without a w:name child is skipped.
        /// </summary>
        private void LinkToLatentStyle(Style style)
        {
            int count;
            if (latentStyles != null && style.GetFirstChild<StyleName>() is StyleName styleName)
            {
                // Comparison is an exact, case-sensitive string match between the exception's name
                // and the style's w:name value.
                count = latentStyles.ChildElements.OfType<LatentStyleExceptionInfo>().Count(ex => ex.Name.Value == styleName.Val.Value);
                if (count == 1)
                {
                    // Indexer assignment rather than Add, so a repeated style id overwrites the
                    // earlier entry instead of throwing.
                    LatentStyleLinks[style.StyleId.Value] = styleName.Val.Value;
                }
            }
        }

        /// <summary>
        /// A style counts as numbered only when its own paragraph properties contain w:numPr;
        /// numbering inherited through BasedOn is not detected here.
        /// </summary>
        private void RegisterNumbering(Style style)
        {
            if (style.StyleParagraphProperties != null &&
                style.StyleParagraphProperties.NumberingProperties != null)
            {
                StyleNamesWithNumbering.Add(style.StyleId.Value);
            }
        }

        /// <summary>
        /// Builds the attribute dictionary for one style: span properties from its run properties,
        /// empty paragraph and table dictionaries, and the common identity attributes. StyleBuilder
        /// then turns it into a StyleDefinition.
        /// </summary>
        private StyleDefinition ConvertStyle(Style docxStyle)
        {
            #region Paragraph Styles
            // Only a paragraph style marked w:default="true" counts as the default; a default
            // character or table style gets none of the fallback values below.
            bool isDefaultStyle = docxStyle.Default != null && docxStyle.Default.Value && docxStyle.Type.Value == StyleValues.Paragraph;

            Dictionary<StyleDefAttribute, object> newStyleDefs = new Dictionary<StyleDefAttribute, object>();

            Dictionary<SpanStyleAttribute, object> newCharStyle = new Dictionary<SpanStyleAttribute, object>();

            //Current paragraph and character style
            StyleRunProperties runProperties = docxStyle.GetFirstChild<StyleRunProperties>();
            if (runProperties != null)
            {
                // Each recognised child triggers a lookup of the first element of that kind in the
                // same list. Dictionary.Add therefore throws if a kind such as RunFonts appears
                // twice in one rPr. Children of other kinds are ignored.
                foreach (OpenXmlElement element in runProperties.ChildElements)
                {
                    if (element is RunFonts)
                    {
                        var fontFam = GetFontFamily(runProperties.ChildElements);
                        newCharStyle.Add(SpanStyleAttribute.FontFamily, fontFam);
                    }
                    else if (element is FontSize)
                    {
                        double? _fontSize = GetFontSize(runProperties.ChildElements);
                        // The parsed half-point value goes through the same conversion the
                        // constructor applies to the default size, so style sizes and the default
                        // share one unit.
                        newCharStyle.Add(SpanStyleAttribute.FontSize, OfficeStyleConverter.FontSizeHalfPointStringToPx(_fontSize.Value));
                    }
                    else if (element is Bold)
                    {
                        var _bold = GetFontWeight(runProperties.ChildElements);
                        newCharStyle.Add(SpanStyleAttribute.FontWeight, _bold);
                    }
                    else if (element is Italic)
                    {
                        var _italic = GetFontStyle(runProperties.ChildElements);
                        newCharStyle.Add(SpanStyleAttribute.FontStyle, _italic);
                    }
                    else if (element is Color)
                    {
                        var _color = GetFontColor(runProperties.ChildElements);
                        newCharStyle.Add(SpanStyleAttribute.ForeColor, _color);
                    }
                    else if (element is Underline)
                    {
                        var _underline = GetUnderline(runProperties.ChildElements);
                        newCharStyle.Add(SpanStyleAttribute.UnderlineDecoration, _underline);
                    }
                }

            }

             // For the default paragraph style, values missing from its own rPr come from the
             // document defaults. Example: a Normal style without w:sz in a document whose
             // defaults have w:sz="22" receives the converted form of 22.
             if (isDefaultStyle)
            {
                if (!newCharStyle.ContainsKey(SpanStyleAttribute.FontSize) &&
                                    !string.IsNullOrEmpty(defaultFontSize))
                {
                    newCharStyle.Add(SpanStyleAttribute.FontSize, defaultFontSize);
                }

                // The family fallback is the theme's minor Latin typeface, not the doc-default run
                // fonts, and is skipped when the document has no theme.
                if (!newCharStyle.ContainsKey(SpanStyleAttribute.FontFamily) && latinMinorFont != null)
                {
                    newCharStyle.Add(SpanStyleAttribute.FontFamily, latinMinorFont.Typeface.Value);
                }
            }
            Dictionary<ParagraphStyleAttribute, object> newParStyle = new Dictionary<ParagraphStyleAttribute, object>();

            /*Paragraph properties*/
            StyleParagraphProperties paragraphProperties = docxStyle.GetFirstChild<StyleParagraphProperties>();
            // All five property dictionaries are added even when empty, so consumers of the built
            // style always find each key present.
            newStyleDefs.Add(StyleDefAttribute.SpanProperties, newCharStyle);
            newStyleDefs.Add(StyleDefAttribute.ParagraphProperties, newParStyle);
            newStyleDefs.Add(StyleDefAttribute.TableCellProperties, new Dictionary<TableCellStyleAttribute, object>());
            newStyleDefs.Add(StyleDefAttribute.TableProperties, new Dictionary<TableStyleAttribute, object>());
            newStyleDefs.Add(StyleDefAttribute.TableRowProperties, new Dictionary<TableRowStyleAttribute, object>());

            #endregion
            #region Common attributes
            if (newStyleDefs.Count > 0)
            {
                // Word numbering styles come back as paragraph type from ConvertStyleType, so they
                // enter the stylesheet as paragraph styles.
                newStyleDefs.Add(StyleDefAttribute.Type, ConvertStyleType(docxStyle.Type.Value));
                // DisplayName is the human-readable w:name and Name is the w:styleId; each is
                // added only when present, so a style without a name has no DisplayName entry.
                if (docxStyle != null && docxStyle.StyleName != null && docxStyle.StyleName.Val != null && docxStyle.StyleName.Val.Value != null) newStyleDefs.Add(StyleDefAttribute.DisplayName, docxStyle.StyleName.Val.Value); else { }
                if (docxStyle != null && docxStyle.StyleId != null && docxStyle.StyleId.Value != null) newStyleDefs.Add(StyleDefAttribute.Name, docxStyle.StyleId.Value); else { }
                // LinkedStyleName and BasedOn hold style ids, the same key space as Name, which
                // lets later linking match them against other styles.
                if (docxStyle.LinkedStyle != null) { newStyleDefs.Add(StyleDefAttribute.LinkedStyleName, docxStyle.LinkedStyle.Val.Value); }
                if (docxStyle.BasedOn != null) { newStyleDefs.Add(StyleDefAttribute.BasedOn, docxStyle.BasedOn.Val.Value); }
                // Stored as the string "True" rather than a bool, the result of true.ToString().
                if (isDefaultStyle) { newStyleDefs.Add(StyleDefAttribute.IsDefault, true.ToString()); }
                return StyleBuilder.BuildStyleObject<StyleDefinition, StyleDefAttribute>(newStyleDefs);
            }
            return null;
            #endregion
        }

        /// <summary>
        /// Maps the Word style kind to the Telerik one; any kind not listed, for example an unset
        /// or unknown value, becomes StyleType.None.
        /// </summary>
        private static StyleType ConvertStyleType(Wordprocessing.StyleValues styleType)
        {
            switch (styleType)
            {
                case Wordprocessing.StyleValues.Character:
                    return StyleType.Character;
                case Wordprocessing.StyleValues.Numbering:
                    return StyleType.Paragraph; // fake it as paragraph
                case Wordprocessing.StyleValues.Paragraph:
                    return StyleType.Paragraph;
                case Wordprocessing.StyleValues.Table:
                    return StyleType.Table;
                default:
                    return StyleType.None;
            }
        }

        #endregion

        #region Type converters

        /// <summary>
        /// Maps many Word underline styles onto fewer Telerik decorations: heavy and long variants
        /// fall back to their base pattern, so DashLongHeavy gives DashedLine and WavyHeavy gives
        /// Wave. Words, which underlines only words, becomes a plain Line.
        /// </summary>
        public static IUnderlineUIDecorationProvider ConvertUnderlineType(Wordprocessing.UnderlineValues underline)
        {
            switch (underline)
            {
                case Wordprocessing.UnderlineValues.Dash:
                    return UnderlineTypes.DashedLine;
                case Wordprocessing.UnderlineValues.DashDotDotHeavy:
                    return UnderlineTypes.DotDotDashedLine;
                case Wordprocessing.UnderlineValues.DashDotHeavy:
                    return UnderlineTypes.DotDashedLine;
                case Wordprocessing.UnderlineValues.DashedHeavy:
                    return UnderlineTypes.DashedLine;
                case Wordprocessing.UnderlineValues.DashLong:
                    return UnderlineTypes.DashedLine;
                case Wordprocessing.UnderlineValues.DashLongHeavy:
                    return UnderlineTypes.DashedLine;
                case Wordprocessing.UnderlineValues.DotDash:
                    return UnderlineTypes.DotDashedLine;
                case Wordprocessing.UnderlineValues.DotDotDash:
                    return UnderlineTypes.DotDotDashedLine;
                case Wordprocessing.UnderlineValues.Dotted:
                    return UnderlineTypes.DottedLine;
                case Wordprocessing.UnderlineValues.DottedHeavy:
                    return UnderlineTypes.DottedLine;
                case Wordprocessing.UnderlineValues.Double:
                    return UnderlineTypes.DoubleLine;
                case Wordprocessing.UnderlineValues.None:
                    return UnderlineTypes.None;
                case Wordprocessing.UnderlineValues.Single:
                    return UnderlineTypes.Line;
                case Wordprocessing.UnderlineValues.Thick:
                    return UnderlineTypes.ThickLine;
                case Wordprocessing.UnderlineValues.Wave:
                    return UnderlineTypes.Wave;
                case Wordprocessing.UnderlineValues.WavyDouble:
                    return UnderlineTypes.Wave;
                case Wordprocessing.UnderlineValues.WavyHeavy:
                    return UnderlineTypes.Wave;
                case Wordprocessing.UnderlineValues.Words:
                    return UnderlineTypes.Line;
                default:
                    return UnderlineTypes.None;
            }
        }

        /// <summary>
        /// Reverse direction, keyed by decoration names such as those produced from the providers
        /// above. It is not a round trip: DashLong becomes DashedLine, which comes back as Dash.
        /// Any unrecognised name yields None.
        /// </summary>
        public static Wordprocessing.UnderlineValues ConvertUnderlineType(string underline)
        {
            switch (underline)
            {
                case "DashedLine":
                    return Wordprocessing.UnderlineValues.Dash;
                case "DotDotDashedLine":
                    return Wordprocessing.UnderlineValues.DotDotDash;
                case "DotDashedLine":
                    return Wordprocessing.UnderlineValues.DotDash;
                case "DottedLine":
                    return Wordprocessing.UnderlineValues.Dotted;
                case "DoubleLine":
                    return Wordprocessing.UnderlineValues.Double;
                case "Line":
                    return Wordprocessing.UnderlineValues.Single;
                case "ThickLine":
                    return Wordprocessing.UnderlineValues.Thick;
                case "Wave":
                    return Wordprocessing.UnderlineValues.Wave;
                case "None":
                    return Wordprocessing.UnderlineValues.None;
                default:
                    return Wordprocessing.UnderlineValues.None;
            }
        }

        /// <summary>
        /// Resolves the string to a color and returns the highlight enum member with the same name,
        /// for example a string that resolves to the named color Yellow gives
        /// HighlightColorValues.Yellow. Colors that are not known named colors, or whose name has
        /// no matching enum member, give None.
        /// </summary>
        public static HighlightColorValues ConvertHighlightColor(string argbColor)
        {
            System.Drawing.Color col = (System.Drawing.Color)ColorConverter.ConvertFromInvariantString(argbColor);

            if (col.IsKnownColor && col.IsNamedColor)
            {
                HighlightColorValues splHighlightColor;
                if (Enum.TryParse<HighlightColorValues>(col.Name, out splHighlightColor))
                {
                    return splHighlightColor;
                }
            }
            return HighlightColorValues.None;
        }
        #endregion

        #region Conversions

        /// <summary>
        /// Returns the first element of type T in the list or null; later elements of the same type
        /// are ignored by every caller.
        /// </summary>
        private static T PropertyOf<T>(OpenXmlElementList runOrParagraphProperties) where T : OpenXmlElement
        {
            return runOrParagraphProperties.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Returns the raw half-point number from w:sz without unit conversion, or null when the
        /// element, its value or parsing is missing.
        /// </summary>
        public double? GetFontSize(FontSize size)
        {
            if (size != null && size.Val != null)
            {
                double resultSize;
                if (double.TryParse(size.Val, out resultSize))
                {
                    return resultSize;
                }
            }
            return null;
        }

        /// <summary>
        /// An explicit w:ascii name wins over w:asciiTheme. Only the major and minor ASCII or
        /// high-ANSI theme slots resolve, to the cached Latin theme fonts; other theme slots, or a
        /// missing theme, give null.
        /// </summary>
        public string GetFontFamily(RunFonts font)
        {
            if (font != null)
            {
                if (font.Ascii != null)
                {
                    return font.Ascii.Value;
                }

                if (font.AsciiTheme != null && font.AsciiTheme.HasValue)
                {
                    switch (font.AsciiTheme.Value)
                    {
                        case ThemeFontValues.MajorAscii:
                            return this.latinMajorFont?.Typeface.Value;
                        case ThemeFontValues.MajorHighAnsi:
                            return this.latinMajorFont?.Typeface.Value;
                        case ThemeFontValues.MinorAscii:
                            return this.latinMinorFont?.Typeface.Value;
                        case ThemeFontValues.MinorHighAnsi:
                            return this.latinMinorFont?.Typeface.Value;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// In Open XML a bare w:b with no w:val means bold is on, so a missing Val returns Bold. An
        /// explicit on/off value is passed as a bool to another GetFontWeight overload. A null
        /// element yields null, which means no bold setting at all.
        /// </summary>
        public static string GetFontWeight(Wordprocessing.Bold bold)
        {
            if (bold != null && bold.Val == null)
            {
                return System.Windows.FontWeights.Bold.ToString();
            }

            if (bold != null && bold.Val != null)
            {
                return GetFontWeight(bold.Val.Value);
            }
            return null;
        }

        /// <summary>
        /// Passes the hex w:val through AddAlphaColor to get the model's color string.
        /// </summary>
        public static string GetFontColor(Wordprocessing.Color color)
        {
            if (color != null)
            {
                return OfficeStyleConverter.AddAlphaColor(color.Val.Value);
            }
            return null;
        }

        /// <summary>
        /// Returns true whenever a highlight value is present, including None, in which case color
        /// stays Color.Empty. DarkYellow is handled explicitly as Olive; every other value is
        /// converted through its enum name, so DarkBlue is looked up by the name "DarkBlue".
        /// </summary>
        public static bool GetHighlightColorConverted(Wordprocessing.Highlight highlight, out System.Drawing.Color color)
        {
            color = System.Drawing.Color.Empty;

            if (highlight != null && highlight.Val.HasValue)
            {
                HighlightColorValues hColorVal = highlight.Val.Value;

                if ((hColorVal != HighlightColorValues.None) && (hColorVal != HighlightColorValues.DarkYellow))
                {
                    color = (System.Drawing.Color)ColorConverter.ConvertFromInvariantString(hColorVal.ToString());
                }
                else
                {
                    if (hColorVal == HighlightColorValues.DarkYellow)
                    {
                        color = System.Drawing.Color.Olive;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same toggle rule as bold: a bare w:i means italic, and an explicit value goes to the
        /// bool overload of GetFontStyle.
        /// </summary>
        public static string GetFontStyle(Wordprocessing.Italic italic)
        {
            if (italic != null && italic.Val == null)
            {
                return System.Windows.FontStyles.Italic.ToString();
            }
            if (italic != null && italic.Val != null && italic.Val.HasValue)
            {
                return GetFontStyle(italic.Val.Value);
            }
            return null;
        }

        /// <summary>
        /// Converts the Word underline enum to a Telerik decoration through ConvertUnderlineType
        /// and then to its invariant string form; a w:u without a value yields null.
        /// </summary>
        public static string GetUnderline(Wordprocessing.Underline underline)
        {
            if (underline != null && underline.Val != null && underline.Val.HasValue)
            {
                return DecorationConverter.ConvertToInvariantString(ConvertUnderlineType(underline.Val.Value));
            }
            return null;
        }

        /// <summary>
        /// Returns the enum name of w:vertAlign, such as "Superscript", or null when unset.
        /// </summary>
        public static string GetBaselineAlignment(Wordprocessing.VerticalTextAlignment vertical)
        {
            if (vertical != null && vertical.Val.HasValue)
            {
                return vertical.Val.Value.ToString();
            }
            return null;
        }

        /// <summary>
        /// Three-state result: null when no w:strike is present, true for a bare element, otherwise
        /// the explicit on/off value.
        /// </summary>
        public static bool? GetStrikeThrough(Wordprocessing.Strike strike)
        {
            if (strike != null && strike.Val == null)
            {
                return true; // enabled strikethrough
            }
            if (strike != null && strike.Val != null)
            {
                return strike.Val.Value; // Val OnOffValue (true|false)
            }
            return null;
        }

        /// <summary>
        /// Returns the referenced character style id from w:rStyle, or null.
        /// </summary>
        public static string GetRunStyle(Wordprocessing.RunStyle style)
        {
            if (style != null && style.Val != null)
            {
                return style.Val.Value;
            }
            return null;
        }

        #endregion


        #region STYLES

        /// <summary>
        /// List-based counterpart of GetFontSize(FontSize): finds the first w:sz in the list and
        /// returns its unconverted half-point value. ConvertStyle calls this overload and converts
        /// the result itself.
        /// </summary>
        public double? GetFontSize(OpenXmlElementList runProperties)
        {
            Wordprocessing.FontSize size = PropertyOf<Wordprocessing.FontSize>(runProperties);

            if (size != null && size.Val != null)
            {
                double resultSize;
                if (double.TryParse(size.Val, out resultSize))
                {
                    return resultSize;
                }
            }
            return null;
        }

        /// <summary>
        /// List-based counterpart of GetFontFamily(RunFonts), with the same precedence and theme
        /// slot rules.
        /// </summary>
        public string GetFontFamily(OpenXmlElementList runProperties)
        {
            Wordprocessing.RunFonts font = PropertyOf<Wordprocessing.RunFonts>(runProperties);
            if (font != null)
            {
                if (font.Ascii != null)
                {
                    return font.Ascii.Value;
                }

                if (font.AsciiTheme != null && font.AsciiTheme.HasValue)
                {
                    switch (font.AsciiTheme.Value)
                    {
                        case Wordprocessing.ThemeFontValues.MajorAscii:
                            return this.latinMajorFont?.Typeface.Value;
                        case Wordprocessing.ThemeFontValues.MajorHighAnsi:
                            return this.latinMajorFont?.Typeface.Value;
                        case Wordprocessing.ThemeFontValues.MinorAscii:
                            return this.latinMinorFont?.Typeface.Value;
                        case Wordprocessing.ThemeFontValues.MinorHighAnsi:
                            return this.latinMinorFont?.Typeface.Value;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Unlike the element overload, an explicit value is resolved here: true gives Bold and
        /// false gives Normal, so false still yields a non-null weight that can override an
        /// inherited bold.
        /// </summary>
        public static string GetFontWeight(OpenXmlElementList runProperties)
        {
            Wordprocessing.Bold bold = PropertyOf<Wordprocessing.Bold>(runProperties);

            if (bold != null && bold.Val == null)
            {
                return System.Windows.FontWeights.Bold.ToString();
            }

            if (bold != null && bold.Val != null)
            {
                return bold.Val.Value ? System.Windows.FontWeights.Bold.ToString() : System.Windows.FontWeights.Normal.ToString();
            }
            return null;
        }

        /// <summary>
        /// Looks up the first w:color in the list and converts it the same way as the element
        /// overload.
        /// </summary>
        public static string GetFontColor(OpenXmlElementList runProperties)
        {
            Wordprocessing.Color color = PropertyOf<Wordprocessing.Color>(runProperties);
            if (color != null)
            {
                return OfficeStyleConverter.AddAlphaColor(color.Val.Value);
            }
            return null;
        }

        /// <summary>
        /// List-based highlight lookup with the same return rules: true whenever a value exists,
        /// Empty for None, Olive for DarkYellow.
        /// </summary>
        public static bool GetHighlightColorConverted(OpenXmlElementList runProperties, out System.Drawing.Color color)
        {
            color = System.Drawing.Color.Empty;

            Wordprocessing.Highlight highlight = PropertyOf<Wordprocessing.Highlight>(runProperties);

            if (highlight != null && highlight.Val.HasValue)
            {
                HighlightColorValues hColorVal = highlight.Val.Value;

                if ((hColorVal != HighlightColorValues.None) && (hColorVal != HighlightColorValues.DarkYellow))
                {
                    color = (System.Drawing.Color)ColorConverter.ConvertFromInvariantString(hColorVal.ToString());
                }
                else
                {
                    if (hColorVal == HighlightColorValues.DarkYellow)
                    {
                        color = System.Drawing.Color.Olive;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Explicit false yields Normal rather than null, mirroring the list-based GetFontWeight.
        /// </summary>
        public static string GetFontStyle(OpenXmlElementList runProperties)
        {
            Wordprocessing.Italic italic = PropertyOf<Wordprocessing.Italic>(runProperties);

            if (italic != null && italic.Val == null)
            {
                return System.Windows.FontStyles.Italic.ToString();
            }
            if (italic != null && italic.Val != null)
            {
                return italic.Val.Value ? System.Windows.FontStyles.Italic.ToString() : System.Windows.FontStyles.Normal.ToString();
            }
            return null;
        }

        /// <summary>
        /// Uses the first w:u in the list; the result is the decoration string stored under
        /// UnderlineDecoration in ConvertStyle.
        /// </summary>
        public static string GetUnderline(OpenXmlElementList runProperties)
        {
            Wordprocessing.Underline underline = PropertyOf<Wordprocessing.Underline>(runProperties);
            if (underline != null && underline.Val != null && underline.Val.HasValue)
            {
                return DecorationConverter.ConvertToInvariantString(ConvertUnderlineType(underline.Val.Value));
            }
            return null;
        }

        /// <summary>
        /// First w:vertAlign in the list, returned as its enum name, or null.
        /// </summary>
        public static string GetBaselineAlignment(OpenXmlElementList runProperties)
        {
            Wordprocessing.VerticalTextAlignment vertical = PropertyOf<Wordprocessing.VerticalTextAlignment>(runProperties);
            if (vertical != null && vertical.Val.HasValue)
            {
                return vertical.Val.Value.ToString();
            }
            return null;
        }

        /// <summary>
        /// Same three-state rule as the element overload, applied to the first w:strike in the
        /// list.
        /// </summary>
        public static bool? GetStrikeThrough(OpenXmlElementList runProperties)
        {
            Wordprocessing.Strike strike = PropertyOf<Wordprocessing.Strike>(runProperties);
            if (strike != null && strike.Val == null)
            {
                return true; // enabled strikethrough
            }
            if (strike != null && strike.Val != null)
            {
                return strike.Val.Value; // Val OnOffValue (true|false)
            }
            return null;
        }

        /// <summary>
        /// First w:rStyle in the list; returns its style id, or null when the element or its value
        /// is missing.
        /// </summary>
        public static string GetRunStyle(OpenXmlElementList runProperties)
        {
            Wordprocessing.RunStyle style = PropertyOf<Wordprocessing.RunStyle>(runProperties);
            if (style != null && style.Val != null)
            {
                return style.Val.Value;
            }
            return null;
        }

        #endregion
    }
}
