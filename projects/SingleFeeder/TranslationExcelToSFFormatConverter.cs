/*
 * Converts the contents of Excel cells into lists of SFSpan objects that carry text plus
 * formatting, reading the cell both through COM interop (Range, Characters, Font) and through
 * EPPlus rich-text runs. UnformatCell and UnformatCellSimplified split a cell into runs, point the
 * shared static field chars at the matching character range of the COM Range, and pass the
 * resulting spans to ApplyFontToSpans, which copies weight, style, strikethrough, baseline,
 * underline, font name, size and color from the static field font. If reading formatting through
 * COM throws, the same properties are taken from the EPPlus run instead. Each method releases the
 * previous COM object held in chars or font before assigning a new one, so the two fields always
 * hold the objects for the run being processed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using OfficeOpenXml.Style;
using System.Drawing;
using System.Diagnostics;
using Microsoft.Office.Interop.Excel;
using System.Threading;

namespace SingleFeeder
{
    /// <summary>
    /// This class enables you to convert MS Excel contents into GartaFen string format.
    /// </summary>
    public class TranslationExcelToSFFormatConverter
    {
        

        /// <summary>
        /// Set to 1, so the loop in ApplyFontToSpans makes a single attempt, and one exception
        /// sends it straight to the EPPlus fallback.
        /// </summary>
        private const Int32 comExceptionRetries = 1;  // How many retries to get data from COM.
        /// <summary>
        /// With 0, Thread.Sleep only gives up the rest of the current time slice before the next
        /// attempt.
        /// </summary>
        private const Int32 comExceptionDelay   = 0;  // Delay in milliseconds between retries.

        /// <summary>
        /// COM character range of the run currently being formatted; set by the callers of
        /// ApplyFontToSpans before it reads chars.Font, and released before every reassignment.
        /// </summary>
        private static Microsoft.Office.Interop.Excel.Characters chars;
        private static Microsoft.Office.Interop.Excel.Font font;

        

        /// <summary>
        /// Get or set the formatting time.
        /// </summary>
        public static TimeSpan FormattingTime { get; set; }

        /// <summary>
        /// Get the string value from the given range.
        /// </summary>
        public static String GetVal(Microsoft.Office.Interop.Excel.Range r, out Boolean isNumber)
        {
            // Value2 gives a String for text cells and a Double for numeric cells, so the type
            // decides whether the cell counts as text.
            if (r.Value2 is String)
            {
                isNumber = false;
                return r.Value2;
            }
            else if (r.Value2 is Double)
            {
                isNumber = true;
                // For a Double the displayed text is returned instead of the raw value, so a cell
                // holding 0.5 with a percent format yields "50%".
                return r.Text;
            }
            else
            {
                // Any other value type, such as a Boolean, is also reported as a number.
                isNumber = true;
                return Convert.ToString(r.Value2);
            }
        }

        /// <summary>
        /// Unformat a single cell.
        /// </summary>
        public static List<SFSpan> UnformatCellSimplified(ExcelFileImporterSimplified.InputLineValue input, Microsoft.Office.Interop.Excel.Range range, ExcelRichTextCollection richTexts)
        {
            var finalSpans = new List<SFSpan>();

            // A numeric cell, or a cell with a single rich-text run, becomes one plain span
            // without any font formatting applied.
            if (input.IsNumber || richTexts.Count == 1)
            {
                if (input.IsNumber)
                {
                    input.ApplyNumberStringFromRange(range);
                }

                return new SFSpan { Text = input.Text }.GetList();
            }
            else
            {
                // Each wrapper holds a run together with its start offset and length inside the
                // concatenated cell text.
                var wrappers = GetRichTextWrappersSimplified(richTexts);

                foreach (var wrapper in wrappers)
                {
                    // Releasing the objects from the previous run first keeps at most one
                    // Characters and one Font alive per iteration.
                    ExcelHelper.ReleaseComObject(chars);
                    ExcelHelper.ReleaseComObject(font);
                    // Characters is 1-based while wrapper offsets are 0-based; for runs "Ab" and
                    // "cde" the second wrapper has Index 2 and Length 3, giving Characters[3, 3].
                    chars = range.Characters[wrapper.Index + 1, wrapper.Length];
                    // ApplyFontToSpans is called with isNumber false, so it releases this font and
                    // reads chars.Font again itself.
                    font = chars.Font;

                    var spans = new SFSpan { Text = wrapper.TextObject.Text }.GetList();
                    ApplyFontToSpans(spans, wrapper.TextObject, false);

                    finalSpans.AddRange(spans);
                }

                // release them both after, otherwise we can get problems when using COM interop...
                ExcelHelper.ReleaseComObject(chars);
                ExcelHelper.ReleaseComObject(font);

                // Nulling the fields means the next cell's release calls do not act on objects
                // already released here.
                chars = null;
                font = null;

                return finalSpans;
            }
        }

        /// <summary>
        /// Computes each run's offset as the sum of the lengths before it; runs "He", "llo", "!"
        /// give (0,2), (2,3) and (5,1).
        /// </summary>
        private static List<TextCorrectionWrapper<ExcelRichText>> GetRichTextWrappersSimplified(ExcelRichTextCollection richTexts)
        {
            var wrappers = new List<TextCorrectionWrapper<ExcelRichText>>();

            int index = 0;
            int length = 0;

            foreach (var rt in richTexts)
            {
                // On the first pass length is still 0, so the first run starts at offset 0.
                index += length;
                length = rt.Text.Length;

                wrappers.Add(new TextCorrectionWrapper<ExcelRichText> { TextObject = rt, Index = index, Length = length });
            }

            return wrappers;
        }

        /// <summary>
        /// Unformat a single cell by calling UnformatChars.
        /// </summary>
        /// <param name="isSource">specifies whether the cell to be unformatted is a source cell (or a target cell)</param>
        public static List<SFSpan> UnformatCell(Microsoft.Office.Interop.Excel.Range range, ExcelRichTextCollection richTexts, PictureTranslationHelper picHelper, Boolean isSource = false)
        {
            // Only the rich-text path below adds to FormattingTime; the early return for numbers
            // and source cells does not stop or record the stopwatch.
            Stopwatch s = new Stopwatch();
            s.Start();

            Boolean isNumber;
            String val = GetVal(range, out isNumber);

            TagsContainer spanPropertiesBuffer = new TagsContainer();
            List<SFSpan> spans = new List<SFSpan>();

            // Numbers and source cells are converted as a single piece using the first rich-text
            // run; source cells get font null and skip font application entirely.
            if (isNumber || isSource)
            {
                ExcelHelper.ReleaseComObject(chars);
                chars = null;

                ExcelHelper.ReleaseComObject(font);
                // For a number, the whole range's Font is stored, and isNumber tells
                // ApplyFontToSpans to use it as is instead of reading chars, which is null here.
                font = (!isSource) ? (Microsoft.Office.Interop.Excel.Font)range.Font : null;

                // First() throws InvalidOperationException when the run collection is empty.
                unformatChars(picHelper, spans, ref spanPropertiesBuffer, richTexts.First(), val, isNumber, isSource);

                return spans;
            }

            var richs = richTexts.ToArray();
            String entireCellText = String.Concat(richs.Select(r => r.Text).ToArray());
            // Wrappers may carry CorrectedText, which then replaces the run's own text in the
            // check and in decoding.
            var wrappers = FormatStringConverter.CorrectFragmentedTags(richs, entireCellText);

            // The corrected run texts joined together must equal the cell value; any difference
            // aborts with an exception whose message ends with the cell value.
            if (val != String.Concat(wrappers.Select(wrap => wrap.CorrectedText ?? wrap.TextObject.Text).ToArray()))
            {
                throw new Exception(SharedTextResources.TranslationExcelToSFFormatConverter_ExFormatTagError + val);
            }

            // now we can go on with the decoding...
            foreach (var wrapper in wrappers)
            {
                // Zero-length runs are skipped, so no Characters range with length 0 is requested.
                if (wrapper.Length > 0)
                {
                    var richText = wrapper.TextObject;
                    ExcelHelper.ReleaseComObject(chars);
                    // Only chars is replaced here; ApplyFontToSpans releases and replaces font
                    // from it.
                    chars = range.Characters[wrapper.Index + 1, wrapper.Length];

                    var text = wrapper.CorrectedText ?? richText.Text;
                    // The same spanPropertiesBuffer is passed by reference to every run, so
                    // whatever GetSpans leaves in it carries over into the next run.
                    unformatChars(picHelper, spans, ref spanPropertiesBuffer, richText, text);
                }
            }

            // The caller always receives at least one span, empty if the cell produced none.
            if (spans.Count == 0)
            {
                spans.Add(new SFSpan());
            }

            s.Stop();
            FormattingTime += s.Elapsed;

            return spans;
        }

        /// <summary>
        /// Parses the text into spans with FormatStringConverter, applies the run's font unless it
        /// is a source cell, and appends the spans to the caller's list.
        /// </summary>
        private static void unformatChars(PictureTranslationHelper picHelper, List<SFSpan> spans, ref TagsContainer spanPropertiesBuffer, ExcelRichText richText, String text, Boolean isNumber = false, Boolean isSource = false)
        {
            var fConv = new FormatStringConverter(text, picHelper);
            List<SFSpan> formatSpans = fConv.GetSpans(ref spanPropertiesBuffer);

            if (!isSource)
            {
                ApplyFontToSpans(formatSpans, richText, isNumber);
            }

            spans.AddRange(formatSpans);
        }

        /// <summary>
        /// Tries the COM font first and falls back to the EPPlus run's properties only if every
        /// attempt threw.
        /// </summary>
        private static void ApplyFontToSpans(List<SFSpan> formatSpans, ExcelRichText richText, Boolean isNumber)
        {
            Boolean success = false;

            for (Int32 i = 0; i < comExceptionRetries; i++)
            {
                try
                {
                    // if it's a number, we already have a correct font object...
                    if (!isNumber)
                    {
                        var cText  = chars.Text;
                        // The old font is released before it is replaced by the Font of the
                        // current chars range.
                        ExcelHelper.ReleaseComObject(font);
                        var font2  = chars.Font;
                        font       = font2;
                    }

                    // now comes the actual body of this retry attempt trick...
                    if (isBold())
                    {
                        formatSpans.ForEach(span => span.FontWeight = "Bold");
                    }
                    if (isItalic())
                    {
                        formatSpans.ForEach(span => span.FontStyle = "Italic");
                    }
                    if (isStrikeThrough())
                    {
                        formatSpans.ForEach(span => span.Strikethrough = true);
                    }
                    // Subscript is checked first, so a run marked both ways ends up as Subscript.
                    if (isSubScript())
                    {
                        formatSpans.ForEach(span => span.BaselineAlignment = "Subscript");
                    }
                    else if (isSuperscript())
                    {
                        formatSpans.ForEach(span => span.BaselineAlignment = "Superscript");
                    }
                    if (isUnderlined())
                    {
                        formatSpans.ForEach(span => span.UnderlineDecoration = "Line");
                    }
                    var fontName = getFontName();

                    // An empty font name or Verdana leaves FontFamily unset on the spans.
                    if (!String.IsNullOrEmpty(fontName) && fontName != "Verdana")
                    {
                        formatSpans.ForEach(span => span.FontFamily = fontName);
                    }

                    var fontSize = getFontSize();

                    // A size equal to the standard size, or 0 mapped to it by getFontSize, leaves
                    // the span size unset.
                    if (fontSize != SFSpan.StandardFontSizeD)
                    {
                        formatSpans.ForEach(span => span.SetFontSizeInPoints(fontSize));
                    }

                    // apply colors...
                    formatSpans.ForEach(span => { span.ForeColor = (int)font.Color; });

                    success = true;
                }
                catch (Exception) // When you catch COM exception it usually means Excel is busy and doesn't respond correctly.
                {
                    Thread.Sleep(comExceptionDelay);
                }

                if (success)
                    break; // if everything went well -> quit from the loop...
            }

            // The fallback applies the same rules as above, reading the values from the EPPlus
            // run.
            if (!success)
            {
                if (isBold(richText))
                {
                    formatSpans.ForEach(span => span.FontWeight = "Bold");
                }
                if (isItalic(richText))
                {
                    formatSpans.ForEach(span => span.FontStyle = "Italic");
                }
                if (isStrikeThrough(richText))
                {
                    formatSpans.ForEach(span => span.Strikethrough = true);
                }
                if (isSubScript(richText))
                {
                    formatSpans.ForEach(span => span.BaselineAlignment = "Subscript");
                }
                else if (isSuperscript(richText))
                {
                    formatSpans.ForEach(span => span.BaselineAlignment = "Superscript");
                }
                if (isUnderlined(richText))
                {
                    formatSpans.ForEach(span => span.UnderlineDecoration = "Line");
                }
                var fontNameEP = getFontName(richText);

                if (!String.IsNullOrEmpty(fontNameEP) && fontNameEP != "Verdana")
                {
                    formatSpans.ForEach(span => span.FontFamily = fontNameEP);
                }

                var fontSizeEP = getFontSize(richText);

                if (fontSizeEP != SFSpan.StandardFontSizeD)
                {
                    formatSpans.ForEach(span => span.SetFontSizeInPoints(fontSizeEP));
                }

                // Here the color is set from a Color object through SetForeColorObject instead of
                // an int.
                formatSpans.ForEach(span => span.SetForeColorObject(richText.Color));
            }
        }

        /// <summary>
        /// Convert the given Color to its hex value.
        /// </summary>
        /// <param name="c">The color to convert. </param>
        /// <returns>The color in hex value string representation. </returns>
        public static String HexConverter(Color c)
        {
            // Alpha is dropped; Color.FromArgb(255, 128, 0) gives "#FF8000".
            return "#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");
        }

        #region OFFICE FORMATTING UTILITIES FOR EPPLUS...
        /// <summary>
        /// Each helper returns one fragment of a "&lt;t:Span ... /&gt;" element, and each attribute
        /// ends with a space, so joining start, attributes and end in that order gives a complete
        /// element.
        /// </summary>
        private static String addStart()
        {
            return "<t:Span ";
        }
        private static String addFontFamily(String s)
        {
            return "FontFamily=\"" + s + "\" ";
        }
        private static String addFontSize(String s)
        {
            // allways use a dot instead of a comma in xaml files for decimals
            if (s.Contains(","))
            {
                // A size written as "10,5" becomes "10.5".
                s = s.Replace(",", ".");
            }
            return "FontSize=\"" + s + "\" ";
        }
        private static String addForeColor(String s)
        {
            return "ForeColor=\"" + s + "\" ";
        }
        private static String addText(String s)
        {
            // Null or empty text becomes a single space.
            if (String.IsNullOrEmpty(s))
            {
                s = " ";
            }
            return "Text=\"" + s + "\" ";
        }
        private static String addBold()
        {
            return "FontWeight=\"Bold\" ";
        }
        private static String addItalic()
        {
            return "FontStyle=\"Italic\" ";
        }
        private static String addStrikeThrough()
        {
            return "Strikethrough=\"True\" ";
        }
        private static String addUnderline()
        {
            return "UnderlineDecoration=\"Line\" ";
        }
        private static String addSuperscript()
        {
            return "BaselineAlignment=\"Superscript\" ";
        }
        private static String addSubscript()
        {
            return "BaselineAlignment=\"Subscript\" ";
        }
        private static String addEnd()
        {
            return "/>";
        }

        private static Color getForeColor(ExcelRichText c)
        {
            return c.Color;
        }
        private static Double getFontSize(ExcelRichText c)
        {
            // A size of 0 from the run is treated as unset and mapped to the standard size.
            Double val = c.Size;
            if (val == 0)
            {
                val = SFSpan.StandardFontSizeD;
            }
            return val;
        }
        private static String getFontName(ExcelRichText c)
        {
            return c.FontName;
        }
        private static bool isSubScript(ExcelRichText c)
        {
            return c.VerticalAlign == ExcelVerticalAlignmentFont.Subscript;
        }
        private static bool isSuperscript(ExcelRichText c)
        {
            return c.VerticalAlign == ExcelVerticalAlignmentFont.Superscript;
        }
        private static bool isUnderlined(ExcelRichText c)
        {
            return c.UnderLine;
        }
        private static bool isStrikeThrough(ExcelRichText c)
        {
            return c.Strike;
        }
        private static bool isItalic(ExcelRichText c)
        {
            return c.Italic;
        }
        private static bool isBold(ExcelRichText c)
        {
            return c.Bold;
        }

        private static bool checkIfAnyFormatIsNeeded(int index, OfficeOpenXml.ExcelRange cell)
        {
            // Index 0 has no run before it to compare with, so it returns false.
            if (index < 1)
                return false;

            if (cell.IsRichText)
            {
                // The run at index is compared with the run just before it on every listed font
                // property.
                var first  = cell.RichText[index];
                var second = cell.RichText[index - 1];
                if (first.Bold == second.Bold && first.Color == second.Color && first.FontName == second.FontName && first.Italic == second.Italic && first.PreserveSpace == second.PreserveSpace && first.Size == second.Size && first.Strike == second.Strike && first.UnderLine == second.UnderLine && first.VerticalAlign == second.VerticalAlign)
                    return true;
            }
                
            return true;
        }
        #endregion

        #region OFFICE FORMATTING UTILITIES...
        private static Color getForeColor()
        {
            // FromOle turns Excel's integer color into a System.Drawing.Color.
            return ColorTranslator.FromOle((int)font.Color);
        }
        private static Double getFontSize()
        {
            // A size of 0 is mapped to the standard size, as in the EPPlus variant.
            Double val = font.Size;
            if (val == 0)
            {
                val = SFSpan.StandardFontSizeD;
            }
            return val;
        }
        private static String getFontName()
        {
            return font.Name;
        }
        private static Boolean isSubScript()
        {
            return font.Subscript;
        }
        private static Boolean isSuperscript()
        {
            return font.Superscript;
        }
        private static Boolean isUnderlined()
        {
            // Only single underline counts as underlined; any other underline style returns false.
            return font.Underline == (int)XlUnderlineStyle.xlUnderlineStyleSingle;
        }
        private static Boolean isStrikeThrough()
        {
            return font.Strikethrough;
        }
        private static Boolean isItalic()
        {
            return font.Italic;
        }
        private static Boolean isBold()
        {
            return font.Bold;
        }
        #endregion

        #region Deconstruction of Excel Files
        /// <summary>
        /// Releases the cached COM characters object.
        /// </summary>
        public static void RerlersCermErbjercts()
        {
            // Only chars is released here; the font field and the value of chars itself are left
            // unchanged.
            ExcelHelper.ReleaseComObject(chars);
        }
        #endregion
    }
}
