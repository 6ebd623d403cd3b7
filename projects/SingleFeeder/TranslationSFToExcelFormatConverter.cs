/*
 * Writes translated sentences, given as lists of SFSpan, into Excel cells through COM interop and
 * copies each span's font formatting onto its character range. FormatCell builds the cell text
 * with FormatStringConverter and writes it, retrying on COMException and rewriting it when Excel
 * reads it back as a number. It then walks the spans with a running character offset and sets
 * fonts through SetFontToCurrentChars; FormatCellSimplified does the same for ranges that
 * CharsFont computes. The chars field carries the current Characters object between these steps,
 * and ReleaseComObjects frees it. Private XML helpers find a style's span properties, or a span's
 * style name, in a XAML string.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Threading;
using System.Runtime.InteropServices;
using System.Xml;

namespace SingleFeeder
{
    public class TranslationSFToExcelFormatConverter
    {
        string standartText = "#error_00#NO_TEXT_FOUND";

        /// <summary>
        /// Shared by every FormatStringConverter this instance creates.
        /// </summary>
        PictureTranslationHelper picHelper = new PictureTranslationHelper();

        /// <summary>
        /// Static, so all instances share one converter for parsing span color strings.
        /// </summary>
        static System.Drawing.ColorConverter colorConverter = new System.Drawing.ColorConverter();

        /// <summary>
        /// Current Excel Characters COM object. Each formatting step releases the previous one
        /// before fetching a new range.
        /// </summary>
        Microsoft.Office.Interop.Excel.Characters chars;

        Microsoft.Office.Interop.Excel.Font font;

        /// <returns>number of format changes in cell</returns>
        public int FormatCell(List<SFSpan> sentence, List<SFSpan> sentenceOriginalLanguage, ref Microsoft.Office.Interop.Excel.Range range, bool encodeHardSpace, int translationId = 0, bool isWordAddinMode = false)
        {
            // Runs before the try block and the empty check. A null sentence is handled by
            // SetCellBackground's own null check, and a color-conversion exception there bypasses
            // the error message box below.
            SetCellBackground(sentence, ref range);

            List<CharsFont> charsFonts = new List<CharsFont>();
            // Any exception inside, including a COMException rethrown after the last write
            // attempt, shows a message with the cell address and translation id and is then
            // rethrown.
            try
            {
                if (sentence == null
                    || sentence.Count == 0)
                {
                    return 0; // nothing to do
                }

                List<int> chunkLengths = new List<int>();
                // Error highlighting is always on; only the hard-space handling and the Word
                // add-in flag vary.
                FormatStringConverter.EncodingOptions encodingOptions = (encodeHardSpace ? FormatStringConverter.EncodingOptions.HardSpaceEncode : FormatStringConverter.EncodingOptions.HardSpaceLeaveAsIs) |
                    FormatStringConverter.EncodingOptions.ErrorHighlighting;
                if (isWordAddinMode)
                {
                    encodingOptions |= FormatStringConverter.EncodingOptions.WordAddinMode;
                }
                FormatStringConverter textTransformer = new FormatStringConverter(sentence, sentenceOriginalLanguage, picHelper, encodingOptions);
                var textChunks = textTransformer.TextsWithTags;

                // Each COMException waits comExceptionDelay and retries, and on the final attempt
                // it is rethrown. A numeric read-back also uses up an attempt. If the last attempt
                // still reads a double, the loop ends without error and the cell keeps that value.
                for (int attempt = 0; attempt < ExcelFileCreatorBase.comExceptionRetries; attempt++)
                {
                    try
                    {
                        var text = textTransformer.ToString();
                        range.Value2 = text;
                        if (range.Value2 is double)
                        {
                            // cell is a number
                            bool throwFormatException = true;
                            textTransformer = new FormatStringConverter(sentence, sentenceOriginalLanguage, picHelper, encodingOptions, throwFormatException);
                            textChunks = textTransformer.TextsWithTags;
                            continue; // retry with tag "'"
                        }
                    }
                    catch (COMException exc)
                    {
                        Thread.Sleep(ExcelFileCreatorBase.comExceptionDelay);
                        if (attempt < ExcelFileCreatorBase.comExceptionRetries - 1)
                        {
                            continue; // try again
                        }
                        else
                        {
                            throw;
                        }
                    }
                    break; // success
                }

                bool first = true;
                // One length per text chunk. Chunk i must belong to span i, because the span loop
                // below indexes chunkLengths by span position, and an index past the list throws
                // into the outer catch.
                foreach (var chunkText in textChunks)
                {
                    if (first && chunkText.StartsWith("'"))
                    {
                        // remove ' (formula identifier) symbol from count
                        chunkLengths.Add(chunkText.Length - 1);
                    }
                    else
                    {
                        chunkLengths.Add(chunkText.Length);
                    }
                    first = false;
                }

                int startPos = 0;
                // startPos sums the chunk lengths already used, and Excel's Characters are
                // 1-based, hence startPos + 1. Example with chunk lengths 3 and 5: span 0 formats
                // characters 1 to 3, and span 1 formats 4 to 8.
                for (int i = 0; i < sentence.Count; i++)
                {
                    var span = sentence[i];
                    // Spans marked HLTextOnly are formatted with the shared SFSpan.HLTextOnlySpan
                    // instead of their own properties, and that replacement is what charsFonts
                    // counts.
                    if (span.HLTextOnly)
                    {
                        span = SFSpan.HLTextOnlySpan;
                    }
                    var charsFont = new CharsFont(span);
                    charsFonts.Add(charsFont);

                    // set format of chars
                    for (int attempt = 0; attempt < ExcelFileCreatorBase.comExceptionRetries; attempt++)
                    {
                        try
                        {
                            ExcelHelper.ReleaseComObject(chars);
                            // With a single chunk the whole cell takes this span's format, and the
                            // offsets are not used.
                            if (chunkLengths.Count > 1)
                            {
                                // for a formula: need to set the '=' sign formatting to default
                                chars = range.get_Characters(startPos + 1, chunkLengths[i]);
                            }
                            else
                            {
                                chars = range.get_Characters();
                            }

                            SetFontToCurrentChars(charsFont);
                        }
                        catch (COMException exc)
                        {
                            Thread.Sleep(ExcelFileCreatorBase.comExceptionDelay);
                            continue; // retry
                        }
                        break; // success
                    }

                    // Advances past this span even when formatting failed, so later spans keep
                    // their positions.
                    startPos = chunkLengths[i] + startPos;
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(String.Format(SharedTextResources.TranslationSFToExcelFormatConverter_msgExcelCellFormatingError_Format, range.get_Address(), translationId, exc));
                throw;
            }
            
            // Counts the formats that differ by CharsFont.comparer; for example, three spans where
            // two share identical formatting give 2. The early return makes a null or empty
            // sentence count 0.
            return charsFonts.Distinct(CharsFont.comparer).Count();
        }

        /// <summary>
        /// Applies ready-made ranges from CharsFont.GetListSimplified. FormatStart is 0-based, so
        /// it is shifted by one for Excel. Entries without values are skipped, and a range whose
        /// every attempt throws COMException is left unformatted without an error.
        /// </summary>
        public void FormatCellSimplified(List<SFSpan> sentenceSimple, Microsoft.Office.Interop.Excel.Range range)
        {
            List<CharsFont> charsFonts = CharsFont.GetListSimplified(sentenceSimple);

            foreach (CharsFont charsFont in charsFonts)
            {
                if (charsFont.HasValues)
                {
                    for (int attempt = 0; attempt < ExcelFileCreatorBase.comExceptionRetries; attempt++)
                    {
                        try
                        {
                            ExcelHelper.ReleaseComObject(chars);
                            chars = range.get_Characters((charsFont.FormatStart + 1), charsFont.FormatLength);
                            SetFontToCurrentChars(charsFont);
                        }
                        catch (COMException exc)
                        {
                            Thread.Sleep(ExcelFileCreatorBase.comExceptionDelay);
                            continue; // retry
                        }
                        break; // success
                    }
                }
            }
        }

        /// <summary>
        /// Works on the chars field, which the caller must have set. Size and Color are applied
        /// only when present, so missing values leave the range's current size and color. The Font
        /// COM object is released right after use.
        /// </summary>
        private void SetFontToCurrentChars(CharsFont charsFont)
        {
            if (charsFont.HasValues)
            {
                font = chars.Font;
                font.Bold = charsFont.Bold;
                font.Italic = charsFont.Italic;
                font.Name = charsFont.Name;
                if (charsFont.Size.HasValue)
                {
                    font.Size = charsFont.Size.Value;
                }
                if (charsFont.Color.HasValue)
                {
                    font.Color = charsFont.Color.Value;
                }
                font.Strikethrough = charsFont.Strikethrough;
                font.Underline = charsFont.Underline;
                font.Superscript = charsFont.Superscript;
                font.Subscript = charsFont.Subscript;

                ExcelHelper.ReleaseComObject(font);
            }
        }

        /// <summary>
        /// Sets cell background color for highlighting, font color is set in FormatCell()
        /// </summary>
        /// <param name="sentence"></param>
        /// <param name="range"></param>
        private void SetCellBackground(List<SFSpan> sentence, ref Microsoft.Office.Interop.Excel.Range range)
        {
            // Only the first span whose color parses to a brightness above 0.75 counts. For
            // example, white (brightness 1.0) sets the background and ends the method, while black
            // (0) changes nothing. An unparsable color string throws from the converter.
            if (sentence == null)
            {
                return;
            }

            foreach (SFSpan span in sentence)
            {
                if (!string.IsNullOrEmpty(span.ForeColorString))
                {
                    var color = (System.Drawing.Color)colorConverter.ConvertFromInvariantString(span.ForeColorString);
                    if (color.GetBrightness() > 0.75)
                    {
                        Interior interior = range.Interior;
                        // bright front color: make background colorful
                        interior.Color = ExcelFileCreatorBase.bgForBrightForeground;
                        ExcelHelper.ReleaseComObject(interior);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// With XmlResolver null, loading does not resolve external resources. Every top-level node
        /// is searched, and a later match overwrites an earlier one. Returns the attributes of each
        /// s:SpanProperties under the found style's s:StyleDefinition.SpanStyle, or an empty list
        /// if no style has that name. Element names are compared with their prefixes, so the XAML
        /// must use the s: prefix literally.
        /// </summary>
        List<XmlAttribute> getAttributesOfStyleDefinition(
            string name,
            string fullXaml)
        {
            XmlDocument FullXamlAsXml = new XmlDocument();
            FullXamlAsXml.XmlResolver = null;
            FullXamlAsXml.LoadXml(fullXaml);

            XmlNode FullXamlStyleResource = null;

            foreach (var XamlChildNodes in FullXamlAsXml.ChildNodes)
            {
                XmlNode XamlChildNode = ((XmlNode)XamlChildNodes);
                getStyleElementWithName(
                    name,
                    XamlChildNode,
                    ref FullXamlStyleResource);
            }

            List<XmlAttribute> attributes = new List<XmlAttribute>();

            if (FullXamlStyleResource != null)
            {
                foreach (var XmlNodeElements in FullXamlStyleResource.ChildNodes)
                {
                    XmlNode SFStyleDefinitionSpanStyle = (XmlNode)XmlNodeElements;
                    if (SFStyleDefinitionSpanStyle.Name == "s:StyleDefinition.SpanStyle")
                    {
                        if (SFStyleDefinitionSpanStyle.ChildNodes.Count > 0)
                        {
                            foreach (XmlNode spanStyleChild in SFStyleDefinitionSpanStyle.ChildNodes)
                            {
                                if (spanStyleChild.Name == "s:SpanProperties")
                                {
                                    foreach (XmlAttribute attribute in spanStyleChild.Attributes)
                                    {
                                        attributes.Add(attribute);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return attributes;
        }

        /// <summary>
        /// Depth-first search. It stops descending into a matching element, but sibling branches
        /// are still searched and may overwrite foundElement.
        /// </summary>
        void getStyleElementWithName(
            string styleName,
            XmlNode curElement,
            ref XmlNode foundElement)
        {
            if (curElement.Name == "s:StyleDefinition")
            {
                foreach (XmlAttribute att in curElement.Attributes)
                {
                    if ((att.Name == "Name")
                        && (att.Value == styleName))
                    {
                        foundElement = curElement;
                        return;
                    }
                }
            }


            foreach (XmlNode child in curElement.ChildNodes)
            {
                getStyleElementWithName(
                    styleName,
                    child,
                ref foundElement);
            }
        }

        /// <summary>
        /// Finds the t:Span whose TranslationSetID equals transId and returns the StyleName
        /// attribute of its parent. It returns an empty string when either is missing. The break
        /// stops at the first top-level node that yields a match, but within that node a later
        /// matching span overwrites an earlier one.
        /// </summary>
        private string getStyleDefinition(int transId, string fullXaml)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(fullXaml);

            XmlNode r = null;
            foreach (XmlNode elem in document.ChildNodes)
            {
                getElementWithTransId(transId, elem, ref r);
                if (r != null) break;
            }

            if (r != null)
            {
                XmlNode pp = r.ParentNode;

                foreach (XmlAttribute att in pp.Attributes)
                {
                    if (att.Name == "StyleName")
                    {
                        return att.Value;
                    }
                }
            }

            return "";
        }

        private void getElementWithTransId(int transId, XmlNode curElement, ref XmlNode foundElement)
        {
            if (curElement.Name == "t:Span")
            {
                foreach (XmlAttribute att in curElement.Attributes)
                {
                    // Compares against the plain decimal text of transId, so a value such as 007
                    // does not match 7.
                    if ((att.Name == "TranslationSetID")
                        && (att.Value == "" + transId))
                    {
                        foundElement = curElement;
                        return;
                    }
                }
            }

            foreach (XmlNode child in curElement.ChildNodes)
            {
                getElementWithTransId(
                    transId,
                    child,
                    ref foundElement);
            }
        }

        /// <summary>
        /// Frees only chars; font is released inside SetFontToCurrentChars after each use.
        /// </summary>
        public void ReleaseComObjects()
        {
            ExcelHelper.ReleaseComObject(chars);
        }

    }
}
