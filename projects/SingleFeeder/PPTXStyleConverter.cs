/*
 * Converts DrawingML text run properties (a:rPr) to and from the string and number values a rich
 * text model uses for baseline, font, size, bold, italic, colour, strikethrough and underline, and
 * builds a character stylesheet from the style names a presentation uses. Each Get method reads an
 * attribute or child element and returns null, false or Color.Empty when nothing usable is
 * present. Each Set method first clears the matching attribute or child elements, then writes one
 * new value. Each Reset method only removes. Style names are lists of enums joined into one string
 * with an underscore, and DecodeStyleNames splits them back for SetFontFamily.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Styles;
using Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using VerticalPositionValues = DocumentFormat.OpenXml.Wordprocessing.VerticalPositionValues;

namespace SingleFeeder
{
    /// <summary>
    /// Static helpers only; the base class supplies TryGetValue, colour and font-weight/style
    /// helpers, CreateEmptyStylesheet and LinkStyleDefinitions, which the methods here call
    /// unqualified.
    /// </summary>
    class PPTXStyleConverter : OfficeStyleConverter
    {
        /// <summary>
        /// Written by SetBaselineAlignment for subscript; GetBaselineAlignment only looks at the
        /// sign, so -25000 reads back as Subscript.
        /// </summary>
        const int standardSubscript = -25000;
        /// <summary>
        /// Written for superscript; any positive baseline, including this one, reads back as
        /// Superscript.
        /// </summary>
        const int standardSuperscript = 30000;
        /// <summary>
        /// Joins and splits encoded style names, so no enum name placed in a style list may contain
        /// this character or decoding yields extra parts.
        /// </summary>
        const char styleNameSeparator = '_';
        /// <summary>
        /// String form kept for the string.Join call in EncodeStyleNames.
        /// </summary>
        private static readonly string styleNameSeparatorS = styleNameSeparator.ToString();

        /// <summary>
        /// Maps each theme font enum value to the typeface text DrawingML stores for it, such as
        /// "+mn-lt"; SetFontFamily writes these strings as typefaces.
        /// </summary>
        static readonly Dictionary<PPTXThemeFont, string> themeFonts = new Dictionary<PPTXThemeFont, string>
        {
            { PPTXThemeFont.mjlt, "+mj-lt" },
            { PPTXThemeFont.mnlt, "+mn-lt" },
            { PPTXThemeFont.mjcs, "+mj-cs" },
            { PPTXThemeFont.mncs, "+mn-cs" }
        };

        /// <summary>
        /// Reverse lookup used when reading typefaces; it is built from themeFonts, so both always
        /// hold the same pairs, and the values must stay distinct or building it throws.
        /// </summary>
        static readonly Dictionary<string, PPTXThemeFont> themeFontsReverse = themeFonts.ToDictionary(pair => pair.Value, pair => pair.Key);

        /// <summary>
        /// Member names of PPTXSymbolFontFamily, compared against font names with their spaces
        /// removed in IsSymbolFont.
        /// </summary>
        static readonly string[] symbolFonts = System.Enum.GetNames(typeof(PPTXSymbolFontFamily));

        /// <summary>
        /// Maps the sign of a:rPr baseline to a vertical position name: 30000 gives "Superscript",
        /// 0 gives "Baseline", -25000 gives "Subscript"; no baseline attribute gives null.
        /// </summary>
        internal static string GetBaselineAlignment(RunProperties properties)
        {
            int baseline;
            if (TryGetValue(properties.Baseline, out baseline))
            {
                if (baseline > 0)
                {
                    return VerticalPositionValues.Superscript.ToString();
                }
                else if (baseline == 0)
                {
                    return VerticalPositionValues.Baseline.ToString();
                }
                else if (baseline < 0)
                {
                    return VerticalPositionValues.Subscript.ToString();
                }
            }
            return null;
        }

        /// <summary>
        /// Picks one typeface with a fixed precedence: a:sym if CanApplySymbolFont allows it, then
        /// a:latin, then a:cs. A theme placeholder such as "+mn-lt" never becomes the typeface; it
        /// is reported through themeFont instead. Example: latin "+mn-lt" and cs "Arial" give
        /// typeface "Arial" and themeFont mnlt; sym "Wingdings" (allowed) with latin "Calibri"
        /// gives "Wingdings".
        /// </summary>
        internal static string GetFontFamily(RunProperties properties, bool isSymbol, out PPTXThemeFont? themeFont)
        {

            // Out parameter must be set on every path; null means no theme placeholder was found.
            themeFont = null;

            string foundTypeface;
            string typeface = null;
            
            // a:sym
            SymbolFont symbolFont = properties.GetFirstChild<SymbolFont>();
            // a:cs
            ComplexScriptFont eastAsianFont = properties.GetFirstChild<ComplexScriptFont>();
            // a:latin
            LatinFont latinFont = properties.GetFirstChild<LatinFont>();

            // Symbol font family

            if (symbolFont != null && CanApplySymbolFont(symbolFont, isSymbol) && TryGetValue(symbolFont.Typeface, out foundTypeface))
            {
                typeface = foundTypeface;
            }

            // Latin font family

            if (latinFont != null && TryGetValue(latinFont.Typeface, out foundTypeface))
            {
                // The symbol typeface, if already chosen, is not replaced here because
                // GetResultingFontFamily only fills a null typeface.
                GetResultingFontFamily(foundTypeface, ref typeface, ref themeFont);
            }

            // Complex script font family

            if (eastAsianFont != null && TryGetValue(eastAsianFont.Typeface, out foundTypeface))
            {
                // Runs last, so a complex script typeface is used only when neither the symbol nor
                // the Latin font supplied a concrete name.
                GetResultingFontFamily(foundTypeface, ref typeface, ref themeFont);
            }

            return typeface;
        }

        /// <summary>
        /// Merges one found typeface into the running result: a theme placeholder sets themeFont
        /// only if none is set yet, and any other name sets typeface only if none is set yet, so
        /// the first of each kind wins.
        /// </summary>
        static void GetResultingFontFamily(string foundTypeface, ref string typeface, ref PPTXThemeFont? themeFont)
        {

            if (themeFontsReverse.ContainsKey(foundTypeface))
            {
                if (!themeFont.HasValue)
                {
                    themeFont = themeFontsReverse[foundTypeface];
                }
            }
            else if (typeface == null)
            {
                typeface = foundTypeface;
            }
        }

        /// <summary>
        /// Determines whether specified symbol font can be used to apply symbol font family. 
        /// </summary>
        static bool CanApplySymbolFont(SymbolFont symbolFont, bool isSymbol)
        {
            // With no character set, or character set value 2, the symbol font applies only when
            // the caller says the run is a symbol run; any other character set always allows it.
            if (symbolFont.CharacterSet == null || symbolFont.CharacterSet.Value == 2)
                return isSymbol;

            return true;
        }

        /// <summary>
        /// a:rPr sz holds hundredths of a point, so 1800 becomes 18.0 points; missing size gives
        /// null.
        /// </summary>
        internal static double? GetFontSizeInPoints(RunProperties properties)
        {
            int fontSize;
            if (TryGetValue(properties.FontSize, out fontSize))
            {
                return fontSize * 0.01;
            }
            return null;
        }

        /// <summary>
        /// Returns null rather than a normal style when the italic attribute is absent, so callers
        /// can tell "not set" from "set to false".
        /// </summary>
        internal static string GetFontStyle(RunProperties properties)
        {
            bool italic;
            if (TryGetValue(properties.Italic, out italic))
            {
                return GetFontStyle(italic);
            }
            return null;
        }

        /// <summary>
        /// Same null-when-absent rule as GetFontStyle, for the bold attribute.
        /// </summary>
        internal static string GetFontWeight(RunProperties properties)
        {
            bool bold;
            if (TryGetValue(properties.Bold, out bold))
            {
                return GetFontWeight(bold);
            }
            return null;
        }

        /// <summary>
        /// Only an sRGB hex colour inside a:solidFill is used; scheme, system, preset and other
        /// colour models, and every other fill, give Color.Empty here. Scheme colours are read by
        /// GetForeColorFromScheme instead.
        /// </summary>
        internal static System.Drawing.Color GetForeColor(RunProperties properties)
        {
            // The odering of the following elements is:
            // EG_ColorChoice
            //      a:solidFill
            // a:scrgbClr         RGB Color Model - Percentage Variant
            // a:srgbClr          RGB Color Model - Hex Variant
            // a:hslClr           Hue, Saturation, Lightness Color Model
            // a:sysClr           System Color Model
            // a:schemeClr        Scheme Color
            // a:prstClr          Preset Color
            // Fill
            //      a:noFill        
            //      a:solidFill
            //      a:gradFill
            //      a:blipFill
            //      a:pattFill
            //      a:grpFill
            
            // We use srgc solid fill
            SolidFill solidFill = properties.GetFirstChild<SolidFill>();

            string color;
            // The hex string must pass IsValidRGB before AddAlphaColor and TryConvertColor turn it
            // into a Color.
            if (solidFill != null && GetForeColor(solidFill, out color) &&  IsValidRGB(color))
            {
                return TryConvertColor(AddAlphaColor(color));
            }
            return System.Drawing.Color.Empty;
        }

        /// <summary>
        /// Reads the first a:srgbClr child of any container; CreateStylesheet also calls it on
        /// theme colour elements, not just on solid fills.
        /// </summary>
        internal static bool GetForeColor(OpenXmlElement container, out string color)
        {
            RgbColorModelHex rgb = container.GetFirstChild<RgbColorModelHex>();
            if (rgb != null && TryGetValue(rgb.Val, out color))
            {
                return true;
            }

            color = null;
            return false;
        }

        /// <summary>
        /// Returns the a:schemeClr value of the run's solid fill, or null when properties are null,
        /// there is no solid fill, or the fill holds another colour model.
        /// </summary>
        internal static SchemeColorValues? GetForeColorFromScheme(RunProperties properties)
        {
            SchemeColorValues schemeColorValue = default(SchemeColorValues);

            if (properties != null)
            {
                SolidFill solidFill;
                SchemeColor schemeColor;
                if ((solidFill = properties.GetFirstChild<SolidFill>()) != null && (schemeColor = solidFill.GetFirstChild<SchemeColor>()) != null && TryGetValue(schemeColor.Val, out schemeColorValue))
                {
                    return schemeColorValue;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Any strike value other than NoStrike, such as single or double strike, counts as struck;
        /// a missing attribute counts as not struck.
        /// </summary>
        internal static bool GetStriketrough(RunProperties properties)
        {
            TextStrikeValues strikethrough;
            if (TryGetValue(properties.Strike, out strikethrough))
            {
                return strikethrough != TextStrikeValues.NoStrike;
            }
            return false;
        }

        /// <summary>
        /// Converts the underline enum to a decoration provider and then to its invariant string;
        /// null when no underline attribute exists.
        /// </summary>
        internal static string GetUnderlineDecoration(RunProperties properties)
        {
            TextUnderlineValues underlinevalue;
            if (TryGetValue(properties.Underline, out underlinevalue))
            {
                IUnderlineUIDecorationProvider underline = ConvertUnderlineType(underlinevalue);
                return DecorationConverter.ConvertToInvariantString(underline);
            }
            return null;
        }

        /// <summary>
        /// Many DrawingML underline kinds fold into one decoration: every dash length and weight
        /// becomes DashedLine, heavy dotted becomes DottedLine, every wavy kind becomes Wave, and
        /// Words becomes Line. Reading then writing back is therefore lossy, for example DashLong
        /// becomes DashedLine and returns as Dash.
        /// </summary>
        public static IUnderlineUIDecorationProvider ConvertUnderlineType(TextUnderlineValues underline)
        {
            switch (underline)
            {
                case TextUnderlineValues.Dash:
                    return Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders.UnderlineTypes.DashedLine;

                case TextUnderlineValues.DashLong:
                    return Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders.UnderlineTypes.DashedLine;

                case TextUnderlineValues.DashLongHeavy:
                    return Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders.UnderlineTypes.DashedLine;

                case TextUnderlineValues.DashHeavy:
                    return Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders.UnderlineTypes.DashedLine;

                case TextUnderlineValues.DotDash:
                    return Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders.UnderlineTypes.DotDashedLine;

                case TextUnderlineValues.DotDotDash:
                    return Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders.UnderlineTypes.DotDotDashedLine;

                case TextUnderlineValues.DotDashHeavy:
                    return Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders.UnderlineTypes.DotDashedLine;

                case TextUnderlineValues.DotDotDashHeavy:
                    return Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders.UnderlineTypes.DotDotDashedLine;

                case TextUnderlineValues.Dotted:
                    return Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders.UnderlineTypes.DottedLine;

                case TextUnderlineValues.Double:
                    return Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders.UnderlineTypes.DoubleLine;

                case TextUnderlineValues.Heavy:
                    return Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders.UnderlineTypes.ThickLine;

                case TextUnderlineValues.HeavyDotted:
                    return Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders.UnderlineTypes.DottedLine;

                case TextUnderlineValues.None:
                    return Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders.UnderlineTypes.None;

                case TextUnderlineValues.Single:
                    return Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders.UnderlineTypes.Line;

                case TextUnderlineValues.Wavy:
                    return Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders.UnderlineTypes.Wave;

                case TextUnderlineValues.WavyHeavy:
                    return Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders.UnderlineTypes.Wave;

                case TextUnderlineValues.WavyDouble:
                    return Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders.UnderlineTypes.Wave;

                case TextUnderlineValues.Words:
                    return Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders.UnderlineTypes.Line;

                default:
                    return Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders.UnderlineTypes.None;

            }
        }

        /// <summary>
        /// Inverse of the method above for decoration names; each name maps to the plain, non-heavy
        /// underline, except ThickLine to Heavy. Unknown names, including null, give None.
        /// </summary>
        public static TextUnderlineValues ConvertUnderlineType(string underline)
        {
            switch (underline)
            {
                case "DashedLine":
                    return TextUnderlineValues.Dash;

                case "DotDotDashedLine":
                    return TextUnderlineValues.DotDotDash;

                case "DotDashedLine":
                    return TextUnderlineValues.DotDash;

                case "DottedLine":
                    return TextUnderlineValues.Dotted;

                case "DoubleLine":
                    return TextUnderlineValues.Double;

                case "Line":
                    return TextUnderlineValues.Single;

                case "ThickLine":
                    return TextUnderlineValues.Heavy;

                case "Wave":
                    return TextUnderlineValues.Wavy;
                case "None":
                    return TextUnderlineValues.None;

                default:
                    return TextUnderlineValues.None;
            }
        }

        internal static void SetStriketrough(RunProperties properties, bool strike)
        {
            // Writes an explicit NoStrike for false instead of removing the attribute;
            // ResetStriketrough is the way to remove it.
            properties.Strike = strike == true ? TextStrikeValues.SingleStrike : TextStrikeValues.NoStrike;
        }

        internal static void ResetStriketrough(RunProperties properties)
        {
            properties.Strike = null;
        }

        /// <summary>
        /// Any string other than the Subscript or Superscript names, including null, writes
        /// baseline 0 rather than removing the attribute.
        /// </summary>
        internal static void SetBaselineAlignment(RunProperties properties, string baseline)
        {
            if (baseline == VerticalPositionValues.Subscript.ToString())
            {
                properties.Baseline = standardSubscript;
            }
            else if (baseline == VerticalPositionValues.Superscript.ToString())
            {
                properties.Baseline = standardSuperscript;
            }
            else
            {
                properties.Baseline = 0;
            }
        }

        internal static void ResetBaselineAlignment(RunProperties properties)
        {
            properties.Baseline = null;
        }

        /// <summary>
        /// Clearing first removes leftover underline line and fill children so they do not style
        /// the new underline kind.
        /// </summary>
        internal static void SetUnderlineDecoration(RunProperties properties, string underline)
        {
            ResetUnderlineDecoration(properties);
            properties.Underline = ConvertUnderlineType(underline);
        }

        /// <summary>
        /// Removes the u attribute and the first of each underline line and fill child, both the
        /// follow-text markers and the explicit ones.
        /// </summary>
        internal static void ResetUnderlineDecoration(RunProperties properties)
        {
            properties.Underline = null;

            UnderlineFollowsText underlineFollowsText = properties.GetFirstChild<UnderlineFollowsText>();
            if (underlineFollowsText != null)
            {
                underlineFollowsText.Remove();
            }

            Underline underline = properties.GetFirstChild<Underline>();
            if (underline != null)
            {
                underline.Remove();
            }

            UnderlineFillText underlineFillText = properties.GetFirstChild<UnderlineFillText>();
            if (underlineFillText != null)
            {
                underlineFillText.Remove();
            }

            UnderlineFill underlineFill = properties.GetFirstChild<UnderlineFill>();
            if (underlineFill != null)
            {
                underlineFill.Remove();
            }
        }

        /// <summary>
        /// Clearing first leaves no other fill, and no outline, ahead of the new fill. Prepending
        /// keeps it before effects, underline and font children, which DrawingML orders after the
        /// fill.
        /// </summary>
        internal static void SetForeColor(RunProperties properties, string color)
        {
            ResetForeColor(properties);

            // srgb
            properties.PrependChild(new SolidFill(new RgbColorModelHex {Val = color}));
        }

        /// <summary>
        /// Same clear-then-prepend steps as SetForeColor, with a scheme colour instead of an sRGB
        /// value.
        /// </summary>
        internal static void SetForeColorFromScheme(RunProperties properties, SchemeColorValues schemeColor)
        {
            ResetForeColor(properties);

            // scheme color
            properties.PrependChild(new SolidFill(new SchemeColor {Val = schemeColor }));
        }

        /// <summary>
        /// Removes the outline element and the first child of each fill kind, since a run may carry
        /// only one fill choice; only the first of each kind is removed.
        /// </summary>
        internal static void ResetForeColor(RunProperties properties)
        {
            Outline outine = properties.GetFirstChild<Outline>();
            if (outine != null)
            {
                outine.Remove();
            }

            NoFill noFill = properties.GetFirstChild<NoFill>();
            if (noFill != null)
            {
                noFill.Remove();
            }

            SolidFill solidFill = properties.GetFirstChild<SolidFill>();
            if (solidFill != null)
            {
                solidFill.Remove();
            }

            GradientFill gradFill = properties.GetFirstChild<GradientFill>();
            if (gradFill != null)
            {
                gradFill.Remove();
            }

            BlipFill blipFill = properties.GetFirstChild<BlipFill>();
            if (blipFill != null)
            {
                blipFill.Remove();
            }

            PatternFill pattFill = properties.GetFirstChild<PatternFill>();
            if (pattFill != null)
            {
                pattFill.Remove();
            }

            GroupFill grpFill = properties.GetFirstChild<GroupFill>();
            if (grpFill != null)
            {
                grpFill.Remove();
            }
        }

        /// <summary>
        /// Italic is derived from the style string by the base class helper GetFontStyleItalic.
        /// </summary>
        internal static void SetFontStyle(RunProperties properties, string fontStyle)
        {
            properties.Italic = GetFontStyleItalic(fontStyle);
        }

        internal static void ResetFontStyle(RunProperties properties)
        {
            properties.Italic = null;
        }

        internal static void SetFontWeight(RunProperties properties, string fontWeight)
        {
            properties.Bold = GetFontWeightBold(fontWeight);
        }

        internal static void ResetFontWeight(RunProperties properties)
        {
            properties.Bold = null;
        }

        /// <summary>
        /// Font family is rebuilt from scratch. Style names that parse as PPTXThemeFont fill one of
        /// two slots: a theme with no bits shared with mjcs goes into the Latin slot, else into the
        /// complex script slot, and a later theme overwrites an earlier one in the same slot. The
        /// family then goes into the Latin slot if it is a symbol font or no Latin theme was found;
        /// otherwise it goes into the complex script slot so the Latin theme placeholder is kept.
        /// </summary>
        internal static void SetFontFamily(RunProperties properties, string fontFamily, string[] styleNames)
        {
            ResetFontFamily(properties);
            string symbolFont = null;
            string complexFont = null;

            if (styleNames != null)
            {
                foreach (string styleName in styleNames)
                {
                    PPTXThemeFont theme;
                    if (System.Enum.TryParse<PPTXThemeFont>(styleName, out theme))
                    {
                        if ((theme & PPTXThemeFont.mjcs) == 0)
                        {
                            symbolFont = themeFonts[theme];
                        }
                        else
                        {
                            complexFont = themeFonts[theme];
                        }
                    }
                }
            }

            // A symbol font replaces any Latin theme placeholder found above.
            if (IsSymbolFont(fontFamily))
            {
                symbolFont = fontFamily;
            }
            else if(symbolFont != null)
            {
                complexFont = fontFamily;
            }
            else
            {
                symbolFont = fontFamily;
            }

            // Symbol font names are written as a:latin, not as a:sym, because only the two slots
            // above are ever emitted.
            if (symbolFont != null)
            {
                LatinFont font = new LatinFont { Typeface = symbolFont };
                properties.AppendChild(font);
            }
            if (complexFont != null)
            {
                ComplexScriptFont font = new ComplexScriptFont { Typeface = complexFont };
                properties.AppendChild(font);
            }
        }

        /// <summary>
        /// Determines whether the specified font is a symbol font.
        /// </summary>
        static bool IsSymbolFont(string fontFamily)
        {
            // Spaces are removed before the case-sensitive name comparison, so a family name with
            // spaces matches an enum member written without them; null is never a symbol font.
            if (fontFamily != null)
                return symbolFonts.Contains(fontFamily.Replace(" ", string.Empty));

            return false;
        }

        /// <summary>
        /// Removes the first a:latin, a:ea, a:cs and a:sym so that SetFontFamily starts with no
        /// typeface children.
        /// </summary>
        internal static void ResetFontFamily(RunProperties properties)
        {
            LatinFont latinFont = properties.GetFirstChild<LatinFont>();
            if (latinFont != null)
            {
                latinFont.Remove();
            }

            EastAsianFont eastAsianFont = properties.GetFirstChild<EastAsianFont>();
            if (eastAsianFont != null)
            {
                eastAsianFont.Remove();
            }

            ComplexScriptFont complexScriptFont = properties.GetFirstChild<ComplexScriptFont>();
            if (complexScriptFont != null)
            {
                complexScriptFont.Remove();
            }
            
            SymbolFont symbolFont = properties.GetFirstChild<SymbolFont>();
            if (symbolFont != null)
            {
                symbolFont.Remove();
            }
        }

        /// <summary>
        /// Stores hundredths of a point and truncates: 12.345 becomes 1234.
        /// </summary>
        internal static void SetFontSizeInPoints(RunProperties properties, double fontSize)
        {
            properties.FontSize = (int)(fontSize * 100);
        }

        internal static void ResetFontSize(RunProperties properties)
        {
            properties.FontSize = null;
        }

        /// <summary>
        /// The encoded name serves as both the display name and the style id, so each distinct
        /// style-name list yields one character style with no paragraph properties.
        /// </summary>
        private static StyleDefinition CreateSpanStyleDefinition(List<Enum> styleNames, Dictionary<SpanStyleAttribute, object> spanStyle)
        {
            Dictionary<StyleDefAttribute, object> dictionary = new Dictionary<StyleDefAttribute, object>();
            string name = EncodeStyleNames(styleNames);
            
            dictionary.Add(StyleDefAttribute.Name, name);
            dictionary.Add(StyleDefAttribute.StyleId, name);
            dictionary.Add(StyleDefAttribute.Type, Telerik.Windows.Documents.Model.Styles.StyleType.Character);
            dictionary.Add(StyleDefAttribute.SpanProperties, spanStyle);
            dictionary.Add(StyleDefAttribute.ParagraphProperties, new Dictionary<ParagraphStyleAttribute, object>());
            return StyleBuilder.BuildStyleObject<StyleDefinition, StyleDefAttribute>(dictionary);
        }

        /// <summary>
        /// Builds one character style per style-name list in use. For each scheme colour in a list,
        /// the ColorMap property with the same name gives a theme slot, and the theme colour
        /// element whose local name matches that slot supplies the sRGB value. The first scheme
        /// colour that resolves sets ForeColor and stops the search; a list with none still gets a
        /// style, just without a colour.
        /// </summary>
        internal static Stylesheet CreateStylesheet(ColorMap colorMap, ColorScheme colorScheme, List<List<Enum>> styleNamesInUse)
        {
            Stylesheet stylesheet = CreateEmptyStylesheet();
            Type color = typeof(ColorMap);
            // Make spans for used colors
            foreach (List<Enum> styleNames in styleNamesInUse)
            {
                Dictionary<SpanStyleAttribute, object> spanStyle = new Dictionary<SpanStyleAttribute, object>();
                foreach (SchemeColorValues schemeColor in styleNames.OfType<SchemeColorValues>())
                {
                    // Scheme colour values with no ColorMap property of that name get null here
                    // and are skipped.
                    System.Reflection.PropertyInfo prop = color.GetProperty(schemeColor.ToString());
                    if (prop != null)
                    {
                        var index = prop.GetValue(colorMap, null) as EnumValue<ColorSchemeIndexValues>;
                        if (index != null && index.HasValue)
                        {
                            // Matches by element local name, so the slot text from the colour map
                            // must equal a child of the colour scheme exactly.
                            Color2Type color2 = colorScheme.ChildElements.OfType<Color2Type>().FirstOrDefault(c => c.LocalName == index.InnerText);
                            string rgb;
                            // Only sRGB theme colours resolve; a theme slot defined by a system
                            // colour fails GetForeColor and the next scheme colour is tried.
                            if (color2 != null && GetForeColor(color2, out rgb))
                            {
                                spanStyle.Add(SpanStyleAttribute.ForeColor, AddAlphaColor(rgb));
                                break;
                            }
                        }
                    }
                }

                stylesheet.Styles.Add(CreateSpanStyleDefinition(styleNames, spanStyle));
            }

            // Style definitions are linked only after every style has been added.
            LinkStyleDefinitions(stylesheet);
            return stylesheet;
        }
        /// <summary>
        /// Joins the enum names with '_' in list order, so [Text1, mjlt] becomes "Text1_mjlt"; the
        /// same set in another order gives a different style name. The cast to object selects the
        /// object-array overload of string.Join.
        /// </summary>
        internal static string EncodeStyleNames(List<Enum> styleNames)
        {
            return string.Join(styleNameSeparatorS, styleNames.Select(style => (object)style).ToArray());
        }

        /// <summary>
        /// Splits an encoded name back into its parts; null or empty input gives null, which
        /// SetFontFamily treats as no style names.
        /// </summary>
        internal static string[] DecodeStyleNames(string styleName)
        {
            if (String.IsNullOrEmpty(styleName))
            {
                return null;
            }

            return styleName.Split(styleNameSeparator);
        }
    }
}
