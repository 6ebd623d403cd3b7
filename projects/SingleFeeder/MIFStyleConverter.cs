/*
 * Translates formatting between a MIF document model and SFSpan/SFParagraph objects and Telerik
 * stylesheet definitions, in both directions. The constructor takes the color, paragraph-format
 * and character-format catalogs from one MIFContainer and builds reverse lookups from them, so the
 * object is tied to that container. FormatSpan and FormatParagraph apply catalog and inline MIF
 * formatting to individual spans and paragraphs. ConvertStyleCatalogs turns the catalogs into a
 * Stylesheet. AppendFontFromSFSpan goes the other way, building a MIFFont from a span and adding
 * unseen colors to the color catalog. FormatSpan keeps the last span it returned to alternate
 * repeated variables, and NextParagraph clears it.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Styles;

namespace SingleFeeder
{
	internal class MIFStyleConverter
    {
		#region Private Types

        private enum FontMode
        {
            Standard,
            FontCatalog,
            Paragraph
        }

        #endregion


        #region Private Members

        /// <summary>
        /// Indexed by the numeric value of MIFFontUnderlining, so the enum order must match this
        /// list. Index 3 also yields "Line", and IndexOf returns the first match, so "Line" always
        /// maps back to index 1.
        /// </summary>
        private static List<string> UnderlineDecorations = new List<string>() { "None", "Line", "DoubleLine", "Line" };
        /// <summary>
        /// Indexed by the numeric value of MIFFontPosition, so the enum order must match Baseline,
        /// Superscript, Subscript.
        /// </summary>
        private static List<string> BaselineAlignments = new List<string>() { "Baseline", "Superscript", "Subscript" };

        private IHelperFunctions helper;
        private IConfigManager config;

        /// <summary>
        /// Keyed by MIF color name. AddNewColorToCatalog adds entries to it when spans carry colors
        /// not yet known.
        /// </summary>
        private Dictionary<string, MIFColor> colorCatalog;
        /// <summary>
        /// Reverse of colorCatalog: ColorConverter invariant string (such as "#FFFF0000" for opaque
        /// red) to MIF color name. When two catalog colors share a value, the first one enumerated
        /// keeps the entry.
        /// </summary>
        private Dictionary<string, string> colorCatalogMapping;
        private Dictionary<string, MIFParagraphFormat> paragraphFormatCatalog;
        private Dictionary<string, MIFFont> characterFormatCatalog;
        /// <summary>
        /// Lookup from SFStyleName to catalog font, used by AppendFontFromSFSpan to recover the
        /// FTag of a character style. It stays empty unless the container is in ExportFromResource
        /// mode.
        /// </summary>
        private Dictionary<string, MIFFont> exportCharacterFormatCatalog;
        private MIFContainer container;
        private MIFVariableHelper variableHelper;
        /// <summary>
        /// Last span returned by FormatSpan in the current paragraph. It is compared against the
        /// next variable or field span to set Alternating, and NextParagraph resets it to null.
        /// </summary>
        private SFSpan lastFormattedSpan;

        //Konversions-Helfer
        private System.Windows.FontStyleConverter fontStyleConverter = new System.Windows.FontStyleConverter();
        private System.Windows.FontWeightConverter fontWeightConverter = new System.Windows.FontWeightConverter();
        private System.Windows.Media.ColorConverter colorConverter = new System.Windows.Media.ColorConverter();

		public MIFStyleConverter(MIFContainer container)
		{
            helper = SF_Resolver.Resolve<IHelperFunctions>();
            config = SF_Resolver.Resolve<IConfigManager>();
            // The catalogs must be assigned before the mapping loop and before
            // FillExportCharacterFormatCatalog, which reads characterFormatCatalog and container.
            colorCatalog = container.GetColorCatalog();
            paragraphFormatCatalog = container.GetParagraphFormatCatalog();
            characterFormatCatalog = container.GetCharacterFormatCatalog();
            this.container = container;
            variableHelper = container.GetVariableHelper();
            colorCatalogMapping = new Dictionary<string, string>();
            foreach (var kvp in colorCatalog)
            {
                // The key is produced by the same converter that GetSpanStyle uses, so a span
                // color string written in that form finds its MIF name here.
                var hex = colorConverter.ConvertToInvariantString(kvp.Value.GetColor<Color>());
                if(!colorCatalogMapping.ContainsKey(hex))
                    colorCatalogMapping.Add(hex, kvp.Key);
            }
            FillExportCharacterFormatCatalog();
        }

        private void FillExportCharacterFormatCatalog()
        {
            exportCharacterFormatCatalog = new Dictionary<string, MIFFont>();
            // Outside ExportFromResource mode the lookup stays empty, and AppendFontFromSFSpan
            // then never appends an FTag.
            if (container.Mode.HasFlag(MIFContainerBase.ContainerMode.ExportFromResource))
            {
                string sfStyleName;
                foreach (MIFFont mifFont in characterFormatCatalog.Values)
                {
                    sfStyleName = mifFont.SFStyleName;
                    // Fonts without an SFStyleName are skipped. When two fonts share a name, the
                    // later one in enumeration order overwrites the earlier.
                    if (!string.IsNullOrEmpty(sfStyleName))
                        exportCharacterFormatCatalog[sfStyleName] = mifFont;
                }
            }
        }

        private string GetBaselineAlignment(MIFFontPosition position)
        {
            // The enum is cast to an index. A value outside 0–2 makes the List indexer throw
            // ArgumentOutOfRangeException rather than return null.
            return BaselineAlignments[(int)position];
        }

        private MIFFontPosition GetFontPosition(string baselineAlignment)
        {
            // Strings not in the list, including differently cased ones, fall back to FNormal.
            int index = BaselineAlignments.IndexOf(baselineAlignment);
            if (index >= 0)
                return (MIFFontPosition)index;
            else
                return MIFFontPosition.FNormal;  //Fallback: Normal
        }

        private string GetUnderlineDecoration(MIFFontUnderlining underline)
        {
            return UnderlineDecorations[(int)underline];
        }

        private MIFFontUnderlining GetFontUnderlining(string underlineDecoration)
        {
            int index = UnderlineDecorations.IndexOf(underlineDecoration);
            if (index >= 0)
                return (MIFFontUnderlining)index;
            else
                return MIFFontUnderlining.FNoUnderlining;  //Fallback: kein Unterstrich
        }

        private static string GetFontStyle(MIFFont font)
        {
            // Only the strings "Italic" and "Oblique" pass through unchanged. "Regular", "Slanted"
            // or anything else becomes "Normal".
            string fontAngel = font.FontAngle;
            if (fontAngel != FontStyles.Italic.ToString() && fontAngel != FontStyles.Oblique.ToString())
                fontAngel = FontStyles.Normal.ToString(); //Mögliche Werte: FontAngle: Regular, Italic, Slanted   FontYStretch: Normal

            return fontAngel;
        }

        private string GetFontAngle(string fontStyle)
        {
            // Reverse of GetFontStyle. The WPF name "Normal" becomes the MIF value "Regular",
            // while "Italic" or "Oblique" keep their invariant name.
            FontStyle fontType = (FontStyle)fontStyleConverter.ConvertFromInvariantString(fontStyle);
            if(fontType == FontStyles.Normal)
                return "Regular";
            else
                return fontStyleConverter.ConvertToInvariantString(fontType);
        }

        private static RadTextAlignment GetParagraphAlignment(MIFParagraphAlignment alignment)
        {
            if (alignment == MIFParagraphAlignment.LeftRight)   //MIFParagraphAlignment LeftRight -> Blocksatz
                return RadTextAlignment.Justify;

            // Every other alignment is matched by member name, for example Left to Left. A name
            // with no same-named RadTextAlignment member makes Enum.Parse throw ArgumentException.
            return (RadTextAlignment)Enum.Parse(typeof(RadTextAlignment), alignment.ToString());
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Returns null when the string is skipped or yields no text, and in that case
        /// lastFormattedSpan is left unchanged. The ref counter is updated by SFSpan.SkipXRef and
        /// picks the branch: below zero means ordinary text, otherwise the string becomes an XRef
        /// span carrying that id.
        /// </summary>
        public SFSpan FormatSpan(IMIFString iMIFString, MIFFont paragraphFont, ref int currentXRefId)
        {
            MIFString mifString = iMIFString as MIFString;
            if(mifString != null)
            {
                // check Move XRef Markers
                if (SFSpan.SkipXRef(ref currentXRefId, mifString.XRefMoveId))
                {
                    // Skipt Span because Lastline
                    return null;
                }
                else if (currentXRefId < 0)
                {
                    SFSpanTag.SpaceType spacing = SFSpanTag.SpaceType.None;
                    string variableName = null;
                    string fieldName = null;
                    bool formatsAsField = false;
                    bool formatsAsVariable = false;
                    string text = mifString.GetCompleteText();
                    // Footnote, space and variable cases are exclusive, checked in this order. A
                    // footnote's text is replaced by its id, and the superscript is applied
                    // further down.
                    if (mifString.IsFootNote)
                    {
                        text = mifString.FootNoteId.ToString();
                    }
                    else if (mifString.IsSpaceChar)
                    {
                        if (string.IsNullOrEmpty(text))
                            text = " ";

                        // The space type is mapped by member name, so SpaceCharType and
                        // SFSpanTag.SpaceType must share member names or Enum.Parse throws.
                        spacing = (SFSpanTag.SpaceType)Enum.Parse(typeof(SFSpanTag.SpaceType), mifString.SpaceCharType.ToString());

                        //Fix für falschen Spacetype - Character, wenn es Bestandteil von Label mit Format ist
                        if (spacing == SFSpanTag.SpaceType.Character && (text == SFConstants.NonBreakingSpace))
                            spacing = SFSpanTag.SpaceType.None;
                    }
                    else if (mifString.IsVariable)
                    {
                        fieldName = mifString.VariableName;
                        // A variable that resolves to a database variable becomes a variable span.
                        // One with only a field name becomes a field span. When both are empty,
                        // the original text is kept and only a warning is written.
                        variableName = variableHelper.GetDatabaseVariableName(fieldName);
                        if (!string.IsNullOrEmpty(variableName))
                        {
                            formatsAsVariable = true;
                            text = "###var###";
                        }
                        else if (!string.IsNullOrEmpty(fieldName))
                        {
                            formatsAsField = true;
                            text = "###field###";
                        }
                        else
                        {
                            Console.WriteLine("WARNUNG: MIFString with empty Variable Name detected");
                        }
                    }

                    // Empty text yields no span at all. This also covers footnotes whose id
                    // renders as an empty string.
                    if (string.IsNullOrEmpty(text))
                        return null;

                    var sfSpan = new SFSpan()
                    {
                        Text = text,
                        Spacing = spacing
                    };

                    if (formatsAsVariable)
                    {
                        sfSpan.VariableName = variableName;
                        // Set the alternating property of the variable span.
                        if (lastFormattedSpan != null && lastFormattedSpan.VariableName == variableName)
                        {
                            sfSpan.Alternating = !lastFormattedSpan.Alternating;
                        }
                    }
                    else if (formatsAsField)
                    {
                        // Every field span gets the PAGE field code, and the MIF variable name is
                        // stored as its value.
                        sfSpan.FieldCode = DOCXFieldCodeNames.PAGE.ToString();
                        sfSpan.FieldValue = fieldName;

                        // Alternation works as for variables, keyed on the field name.
                        if(lastFormattedSpan != null && lastFormattedSpan.FieldValue == fieldName)
                        {
                            sfSpan.Alternating = !lastFormattedSpan.Alternating;
                        }
                    }

                    var spanFont = mifString.StoredFont;
                    // The paragraph font is applied first in Paragraph mode, which sets no style
                    // name. The span's own stored font then overwrites any property it defines.
                    if (paragraphFont != null)
                        ApplyFontToSpan(sfSpan, paragraphFont, FontMode.Paragraph);

                    if (spanFont != null)
                        ApplyFontToSpan(sfSpan, spanFont);

                    // Footnote handling runs after both fonts, so the superscript overrides any
                    // position the fonts set.
                    if (mifString.IsFootNote)
                    {
                        sfSpan.FootNoteId = mifString.FootNoteId;
                        sfSpan.BaselineAlignment = "Superscript";
                    }

                    sfSpan.MarkerIds = mifString.MarkerMoveIds;
                    // The assignment records the span for the alternation check of the next call.
                    return lastFormattedSpan = sfSpan;
                }
                else
                {
                    // XRef found
                    var sfSpan = new SFSpan(){
                        XRefId = currentXRefId,
                    };
                    // The XRef span gets no font formatting, only text derived from the XRef name.
                    sfSpan.ApplyXRefFormatText(mifString.XRefName);
                    return lastFormattedSpan = sfSpan;
                }
            }
            else
            {            
                // Modules
                MIFModuleWrapper module = (MIFModuleWrapper)iMIFString;
                return lastFormattedSpan = SFSpan.CreateModulePlaceholder(module.ModuleId, module.TextInset.Unique.ToString());
            }
        }

        /// <summary>
        /// Call this at each paragraph boundary so alternation of variable and field spans does not
        /// carry over from the previous paragraph.
        /// </summary>
        public void NextParagraph()
        {
            lastFormattedSpan = null;
        }

        /// <summary>
        /// Builds a text-only span for an index marker part. It does not touch lastFormattedSpan
        /// and applies no font.
        /// </summary>
        public SFSpan FormatSpan(MIFMarker.MIFIndexMarkerPart part)
        {
            SFSpan sfSpan = new SFSpan()
            {
                Text = MIFContainer.MIFDecode(part.Text),
                HLTextOnly = true
            };            
            return sfSpan; ;
        }

        /// <summary>
        /// Copies each property the font marks as present onto the span. Properties the font lacks
        /// are left as they are, which lets a later call layer a span font over a paragraph font.
        /// Only Standard mode assigns the character style name.
        /// </summary>
        private void ApplyFontToSpan(SFSpan sfSpan, MIFFont font, FontMode mode = FontMode.Standard)
        {
            string fontTag;
            string styleName, mifStyleName;
            if(mode == FontMode.Standard)
            {
                if (font.HasFTag && !string.IsNullOrEmpty(fontTag = font.FTag))
                {
                    // The display name goes to mifStyleName and the safe name to styleName, and
                    // the span references the safe name.
                    GetStyleNames(font, out mifStyleName, out styleName);
                    sfSpan.StyleName = styleName;
                }
            }

            if (font.HasFontAngle)
            {
                sfSpan.FontStyle = GetFontStyle(font);
            }

            if (font.HasFontColor)
            {
                string fontColor = font.FontColor;
                // Color names missing from the catalog are ignored, so the span keeps any color
                // set earlier.
                if (colorCatalog.ContainsKey(fontColor))
                    sfSpan.SetForeColorObject(colorCatalog[fontColor].GetColor<System.Drawing.Color>());
            }

            if (font.HasFontFamily)
            {
                sfSpan.FontFamily = font.FontFamily;
            }

            double fontSize;
            if (font.HasFontSize)
            {
                fontSize = font.FontSize;
                // Non-positive sizes are ignored.
                if (fontSize > 0)
                    sfSpan.SetFontSizeInPoints(fontSize);
            }

            if (font.HasFontWeight)
            {
                // Weights WPF's FontWeightConverter does not accept are replaced with Bold instead
                // of being dropped.
                if (fontWeightConverter.IsValid(font.FontWeight))
                    sfSpan.FontWeight = font.FontWeight;
                else
                    sfSpan.FontWeight = FontWeights.Bold.ToString();    // Fallback
            }

            string baseLineAlignment;
            if (font.HasPosition && (baseLineAlignment = GetBaselineAlignment(font.Position)) != null)  //Mögliche Werte: Baseline, Superscript, Subscript
            {
                sfSpan.BaselineAlignment = baseLineAlignment;
            }

            if (font.HasStrike)
            {
                sfSpan.Strikethrough = font.Strike;
            }

            string underlineDecoration;
            if (font.HasUnderlining && (underlineDecoration = GetUnderlineDecoration(font.Underlining)) != null)  //Mögliche Werte: None, Line, DoubleLine
            {
                sfSpan.UnderlineDecoration = underlineDecoration;
            }
        }

        /// <summary>
        /// Applies the catalog paragraph style named by the format tag first. Overrides from the
        /// paragraph's own format follow. Indents are converted from centimetres and spacing from
        /// points to pixels.
        /// </summary>
        public void FormatParagraph(SFParagraph paragraph, MIFParagraph mifParagraph)
        {
            var format = mifParagraph.Format;
            string formatTag = mifParagraph.FormatTag;
            MIFFont formatText = null;

            if (!string.IsNullOrEmpty(formatTag) && paragraphFormatCatalog.ContainsKey(formatTag))
            {
                string mifPFStyleName, styleName;
                // The paragraph is linked to the safe style name. If the tag is not in the
                // catalog, no style name is set.
                GetStyleNames(paragraphFormatCatalog[formatTag], out mifPFStyleName, out styleName);
                var paraCatalogFormat = paragraphFormatCatalog[formatTag];
                formatText = paraCatalogFormat.Font;
                paragraph.StyleName = styleName;
            }

            if (format != null)
            {
                MIFFont paraFont = format.Font;
                if (format.HasFirstIndent)
                {
                    paragraph.FirstLineIndent = helper.CentimetresToPixels(format.FirstIndent);
                }

                if (format.HasLeftIndent)
                {
                    paragraph.LeftIndent = helper.CentimetresToPixels(format.LeftIndent);
                }

                if (format.HasRightIndent)
                {
                    paragraph.RightIndent = helper.CentimetresToPixels(format.RightIndent);
                }

                if (format.HasAlignment)
                {
                    paragraph.TextAlignment = GetParagraphAlignment(format.Alignment).ToString();
                }

                if (format.HasSpacingBefore)
                {
                    paragraph.SpacingBefore = helper.PointsToPixels(format.SpacingBefore);
                }

                if (format.HasSpacingAfter)
                {
                    paragraph.SpacingAfter = helper.PointsToPixels(format.SpacingAfter);
                }

                // Line spacing needs both leading and a font size on the paragraph's own format
                // font. For example, a 10 pt font with 2 pt leading gives a 12 pt line height
                // before conversion to pixels.
                if (format.HasLeading && paraFont != null && paraFont.HasFontSize)
                {
                    double fontHeight = format.Leading + paraFont.FontSize;
                    if (format.HasLineSpacing && format.LineSpacing == MIFParagraphLineSpacing.Fixed)    // Fixed
                        paragraph.LineSpacingType = LineSpacingType.AtLeast.ToString();
                    else    // Fixed Plus, AutoForce
                        paragraph.LineSpacingType = LineSpacingType.Exact.ToString();
                    paragraph.LineSpacing = helper.PointsToPixels(fontHeight);
                }
            }
        }

        #endregion


        #region StyleConverter

        /// <summary>
        /// Paragraph styles are added before character styles, each in dictionary enumeration
        /// order. Entries for which the builders return null, because there is nothing to set, are
        /// skipped.
        /// </summary>
        public Stylesheet ConvertStyleCatalogs()
        {
            Stylesheet stylesheet = new Stylesheet();
            stylesheet.Styles = new List<StyleDefinition>();
            stylesheet.Lists = new List<ListSerializationData>();
            stylesheet.ListStyles = new List<ListStyle>();

            string mifStyleName;
            StyleDefinition converted;
            foreach (var key in paragraphFormatCatalog.Keys)
            {
                mifStyleName = key;
                converted = BuildParagraphStyle(paragraphFormatCatalog[mifStyleName]);
                if (converted != null)
                {
                    stylesheet.Styles.Add(converted);
                }
            }


            foreach (var key in characterFormatCatalog.Keys)
            {
                mifStyleName = key;

                converted = BuildCharacterStyle(characterFormatCatalog[mifStyleName]);
                if (converted != null)
                {
                    stylesheet.Styles.Add(converted);
                }
            }
            
            return stylesheet;
        }

        /// <summary>
        /// Uses the Format* helper conversions for style attribute values, unlike FormatParagraph,
        /// which assigns converted pixel values directly.
        /// </summary>
        private StyleDefinition BuildParagraphStyle(MIFParagraphFormat paragraph)
        {
            if (paragraph == null)
                return null;

            MIFFont format = paragraph.Font;
            var spanFormat = GetSpanStyle(format);
            var paraFormat = new Dictionary<ParagraphStyleAttribute, object>();

            if (paragraph.HasFirstIndent)
            {
                paraFormat.Add(ParagraphStyleAttribute.FirstLineIndent, helper.FormatCentimetresToPixels(paragraph.FirstIndent));
            }

            if (paragraph.HasLeftIndent)
            {
                paraFormat.Add(ParagraphStyleAttribute.LeftIndent, helper.FormatCentimetresToPixels(paragraph.LeftIndent));
            }

            if (paragraph.HasRightIndent)
            {
                paraFormat.Add(ParagraphStyleAttribute.RightIndent, helper.FormatCentimetresToPixels(paragraph.RightIndent));
            }

            if (paragraph.HasAlignment)
            {
                paraFormat.Add(ParagraphStyleAttribute.TextAlignment, GetParagraphAlignment(paragraph.Alignment).ToString());
            }

            // Same line-height rule as FormatParagraph, here taken from the catalog format and its
            // font.
            if (format != null && format.HasFontSize && paragraph.HasLeading)
            {
                double fontHeight = format.FontSize + paragraph.Leading;
                if (paragraph.HasLineSpacing && paragraph.LineSpacing == MIFParagraphLineSpacing.Fixed)   // Fixed
                    paraFormat.Add(ParagraphStyleAttribute.LineSpacingType, LineSpacingType.AtLeast.ToString());
                else    // Fixed Plus, AutoForce
                    paraFormat.Add(ParagraphStyleAttribute.LineSpacingType, LineSpacingType.Exact.ToString());
                paraFormat.Add(ParagraphStyleAttribute.LineSpacing, helper.FormatPointsToPixels(fontHeight));
            }

            var styleAttributes = new Dictionary<StyleDefAttribute, object>();
            if (spanFormat.Count > 0)
            {
                styleAttributes.Add(StyleDefAttribute.SpanProperties, spanFormat);
            }
            if (paraFormat.Count > 0)
            {
                styleAttributes.Add(StyleDefAttribute.ParagraphProperties, paraFormat);
            }

            string mifStyleName;
            // A style is only produced when it carries at least one span or paragraph property. A
            // tag-only paragraph format therefore returns null.
            if(styleAttributes.Count > 0)
            {
                string displayName;
                // Name receives the safe name and DisplayName the decoded tag, so it matches the
                // StyleName FormatParagraph assigns.
                GetStyleNames(paragraph, out displayName, out mifStyleName);

                styleAttributes.Add(StyleDefAttribute.Type, StyleType.Paragraph);
                styleAttributes.Add(StyleDefAttribute.DisplayName, displayName);
                styleAttributes.Add(StyleDefAttribute.Name, mifStyleName);

                return StyleBuilder.BuildStyleObject<StyleDefinition, StyleDefAttribute>(styleAttributes);

            }
            return null;
        }

        private StyleDefinition BuildCharacterStyle(MIFFont catalogFont)
        {
            var spanFormat = GetSpanStyle(catalogFont);
            var styleAttributes = new Dictionary<StyleDefAttribute, object>();
            if (spanFormat.Count > 0)
            {
                styleAttributes.Add(StyleDefAttribute.SpanProperties, spanFormat);
            }
            // Fonts with no span properties yield null and get no SFStyleName appended.
            if (styleAttributes.Count > 0)
            {
                string mifStyleName, displayName;
                GetStyleNames(catalogFont, out displayName, out mifStyleName);
                styleAttributes.Add(StyleDefAttribute.Type, StyleType.Character);
                styleAttributes.Add(StyleDefAttribute.DisplayName, displayName);
                styleAttributes.Add(StyleDefAttribute.Name, mifStyleName);
                // Side effect on the catalog font: the MIF-encoded safe name is appended as its
                // SFStyleName. This happens each time ConvertStyleCatalogs runs.
                catalogFont.AppendSFStyleName(container.MIFEncode(mifStyleName));
                return StyleBuilder.BuildStyleObject<StyleDefinition, StyleDefAttribute>(styleAttributes);
            }
            return null;
        }

        /// <summary>
        /// Builds the span property dictionary shared by paragraph and character styles. It returns
        /// an empty dictionary for a null font. Only properties the font marks as present are
        /// added.
        /// </summary>
        private Dictionary<SpanStyleAttribute, object> GetSpanStyle(MIFFont font)
        {
            var spanFormat = new Dictionary<SpanStyleAttribute, object>();
            if (font != null)
            {
                if (font.HasFontAngle)
                {
                    spanFormat.Add(SpanStyleAttribute.FontStyle, GetFontStyle(font));
                }

                if (font.HasFontColor)
                {
                    string fontColor = font.FontColor;
                    if (colorCatalog.ContainsKey(fontColor))
                    {
                        var color = colorCatalog[fontColor].GetColor<System.Windows.Media.Color>();
                        // Colors are stored as the converter's invariant string (such as
                        // "#FF0000FF" for opaque blue), the same form used for colorCatalogMapping
                        // keys.
                        spanFormat.Add(SpanStyleAttribute.ForeColor, colorConverter.ConvertToInvariantString(color));
                    }
                }

                if (font.HasFontFamily)
                {
                    spanFormat.Add(SpanStyleAttribute.FontFamily, font.FontFamily);
                }

                double fontSize;
                if (font.HasFontSize)
                {
                    fontSize = font.FontSize;
                    if (fontSize > 0)
                        spanFormat.Add(SpanStyleAttribute.FontSize, helper.FormatPointsToPixels(fontSize));
                }

                if (font.HasFontWeight)
                {
                    // Unlike ApplyFontToSpan, the weight is passed through without validation.
                    spanFormat.Add(SpanStyleAttribute.FontWeight, font.FontWeight);
                }

                string baseLineAlignment;
                if (font.HasPosition && (baseLineAlignment = GetBaselineAlignment(font.Position)) != null)  //Mögliche Werte: Baseline, Superscript, Subscript
                {
                    spanFormat.Add(SpanStyleAttribute.BaselineAlignment, baseLineAlignment);
                }

                // Strikethrough is only written when on, so a font that explicitly turns it off
                // adds nothing.
                if (font.HasStrike && font.Strike)
                {
                    spanFormat.Add(SpanStyleAttribute.Strikethrough, "True");
                }

                string underlineDecoration;
                if (font.HasUnderlining && (underlineDecoration = GetUnderlineDecoration(font.Underlining)) != null)  //Mögliche Werte: None, Line, DoubleLine
                {
                    spanFormat.Add(SpanStyleAttribute.UnderlineDecoration, underlineDecoration);
                }
            }

            return spanFormat;
        }

        #endregion


        #region StyleResolver

        /// <summary>
        /// Reverse of ApplyFontToSpan: builds a MIFFont attached to appendTo from the span's
        /// properties. Only properties the span actually sets are appended. Values go through the
        /// inverse mappings: style name to FTag, color string to catalog name, WPF style to MIF
        /// angle, and decoration and alignment strings to enum values.
        /// </summary>
        public MIFFont AppendFontFromSFSpan(SFSpan span, MIFContainer mifContainer, MIFParaLine appendTo)
        {
            MIFFont font = new MIFFont(mifContainer, appendTo);

            string value, styleName = span.StyleName;
            MIFFont catalogFont;
            // The FTag is only set when the span's style name was found in the export lookup built
            // at construction.
            if (!string.IsNullOrEmpty(styleName) && exportCharacterFormatCatalog.TryGetValue(styleName, out catalogFont))
                font.AppendFTag(catalogFont.FTag);

            if (!string.IsNullOrEmpty(value = span.FontFamily))
                font.AppendFontFamily(value);

            if (!string.IsNullOrEmpty(value = span.ForeColorString))
            {
                // Known colors are looked up in the mapping; unknown colors are added to the catalog.
                string colorKey;
                if (colorCatalogMapping.ContainsKey(value))
                    colorKey = colorCatalogMapping[value];
                else
                {
                    // ColorAdded tells the container that its color catalog changed during this
                    // export.
                    colorKey = AddNewColorToCatalog(value, mifContainer);
                    mifContainer.ColorAdded = true;
                }

                font.AppendFontColor(colorKey);
            }

            if (!string.IsNullOrEmpty(value = span.FontStyle))
                font.AppendFontAngle(GetFontAngle(value));

            // Size is converted back to points, the unit ApplyFontToSpan read it in.
            if (span.HasFontSize)
                font.AppendFontSize(span.GetFontSizeInPoints());

            if (!string.IsNullOrEmpty(span.UnderlineDecoration))
                font.AppendUnderlining(GetFontUnderlining(span.UnderlineDecoration));

            if (!string.IsNullOrEmpty(span.BaselineAlignment))
                font.AppendPosition(GetFontPosition(span.BaselineAlignment));

            if (!string.IsNullOrEmpty(span.FontWeight))
                font.AppendFontWeight(span.FontWeight);     // Value is valid as long scheme is not changed

            if (span.HasStriketrough)
                font.AppendStrike(span.Strikethrough);

            return font;
        }

        /// <summary>
        /// Picks the first free key of the form ColorN, starting at the current catalog count. For
        /// example, with five entries where "Color5" already exists, it tries Color5, then takes
        /// Color6. The new name is registered in the catalog, in the reverse mapping so later spans
        /// of the same color reuse it, and as a document print process color.
        /// </summary>
        private string AddNewColorToCatalog(string hexColor, MIFContainer container)
        {
            // The string must be parseable by ColorConverter, such as "#FF00FF00", or the
            // conversion fails.
            Color color = (Color)colorConverter.ConvertFromInvariantString(hexColor);

            int counter = colorCatalog.Count;
            string colorKey = "Color";
            while (colorCatalog.ContainsKey(colorKey + counter.ToString()))
            {
                counter++;
            }
            colorCatalog.Add(colorKey + counter.ToString(), MIFColor.CreateColor(container, color, colorKey + counter.ToString()));

            // add color also to mapping
            colorCatalogMapping.Add(hexColor, colorKey + counter.ToString());
            container.AddDocumentPrintProcessColor(colorKey + counter.ToString());

            return colorKey + counter.ToString();
        }

        /// <summary>
        /// Paragraph formats take the display name from Tag and fonts from FTag. Either is
        /// HTML-decoded and then MIF-decoded. The safe name is derived from the display name. Both
        /// outputs stay empty for other types or when no tag is present.
        /// </summary>
        public void GetStyleNames<T>(T style, out string displayName, out string safeName) where T : MIFElementBase
        {
            displayName = string.Empty;
            safeName = string.Empty;
            
            MIFParagraphFormat paragraph = style as MIFParagraphFormat;
            if (paragraph != null && paragraph.HasTag)
            {
                displayName = MIFContainer.MIFDecode(HttpUtility.HtmlDecode(paragraph.Tag));
            }
            else
            {
                MIFFont font = style as MIFFont;
                if (font != null && font.HasFTag)
                {
                    displayName = MIFContainer.MIFDecode(HttpUtility.HtmlDecode(font.FTag));
                }
            }

            // An empty display name leaves the safe name empty too, so callers receive empty style
            // names.
            if (!string.IsNullOrEmpty(displayName))
            {
                safeName = MIFContainer.GetSafeStyleName(displayName);
            }
        }

        #endregion
	}
}
