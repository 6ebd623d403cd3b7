using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using OfficeOpenXml.Style;

namespace SingleFeeder
{
    /// <summary>
    /// Converts spans into text with format tags (for Excel cells and the sentence editor) and back.
    /// Paired tags (<see cref="PairedTagName"/>) enclose text: &lt;style:Name&gt;text&lt;/style&gt;,
    /// &lt;sup&gt;..&lt;/sup&gt;, &lt;url:address&gt;..&lt;/url&gt;. Single tags (<see cref="SingleTagName"/>) stand
    /// for an element: &lt;image:12;name/&gt;, &lt;xRef:5/&gt;, &lt;footNote:3/&gt;, &lt;spacing:A0/&gt;, &lt;page/&gt;.
    /// Tag values are URI-escaped; a '&lt;', '&gt;' or '&amp;' of the text is written as an entity.
    /// </summary>
    public class FormatStringConverter
    {
        [Flags]
        public enum EncodingOptions
        {
            None = 0,
            HardSpaceLeaveAsIs = 1,
            HardSpaceEncode = 2,            // hard spaces and tabs become spacing tags
            ErrorHighlighting = 4,
            WordAddinMode = 8,
            OccuranceTracking = 16,
            CrossReferenceAsString = 32     // a cross reference keeps its text instead of a tag
        }

        private static readonly Regex regexTag = new Regex(@"<(?<close>/)?(?<name>[A-Za-z]+)(:(?<value>[^<>/]*))?(?<single>/)?>", RegexOptions.Compiled);
        private static readonly Regex regexSpecialSpace = new Regex("[\t\u00A0\u2002\u2003\u2007\u2009\u202F]", RegexOptions.Compiled);
        private const string formulaPrefix = "'";

        private readonly List<SFSpan> sentence;
        private readonly string text;
        private readonly PictureTranslationHelper picHelper;
        private readonly EncodingOptions options;
        private readonly bool numberPrefix;
        private List<string> textsWithTags;

        #region Construction
        /// <summary>Text with tags, to be converted into spans.</summary>
        public FormatStringConverter(string text, PictureTranslationHelper picHelper)
        {
            this.text = text ?? string.Empty;
            this.picHelper = picHelper;
        }

        /// <summary>Spans whose texts hold tags, to be converted into spans without tags.</summary>
        public FormatStringConverter(List<SFSpan> spansWithTags, PictureTranslationHelper picHelper)
        {
            this.sentence = spansWithTags;
            this.picHelper = picHelper;
        }

        /// <summary>Spans to be converted into text with tags.</summary>
        public FormatStringConverter(List<SFSpan> sentence, List<SFSpan> sentenceOriginalLanguage, PictureTranslationHelper picHelper, EncodingOptions options)
            : this(sentence, sentenceOriginalLanguage, picHelper, options, false)
        {
        }

        /// <param name="numberPrefix">the text starts with an apostrophe, so Excel keeps a numeric text as text</param>
        public FormatStringConverter(List<SFSpan> sentence, List<SFSpan> sentenceOriginalLanguage, PictureTranslationHelper picHelper, EncodingOptions options, bool numberPrefix)
        {
            this.sentence = sentence;
            this.picHelper = picHelper;
            this.options = options;
            this.numberPrefix = numberPrefix;
        }
        #endregion

        #region Spans to text with tags
        /// <summary>One text per span, with the tags of its format.</summary>
        public List<string> TextsWithTags
        {
            get
            {
                if (textsWithTags == null)
                {
                    string uniformStyle;
                    bool omitStyle = GetUniformStyleName(sentence, out uniformStyle);
                    textsWithTags = sentence.Select(span => EncodeSpan(span, omitStyle)).ToList();
                    if (numberPrefix && textsWithTags.Count > 0)
                    {
                        textsWithTags[0] = formulaPrefix + textsWithTags[0];
                    }
                }
                return textsWithTags;
            }
        }

        public override string ToString()
        {
            return sentence == null ? text : string.Concat(TextsWithTags);
        }

        /// <summary>Copies of the spans whose texts hold the tags.</summary>
        public List<SFSpan> GetSpansWithTags()
        {
            return sentence.Select((span, i) => new SFSpan(span) { Text = TextsWithTags[i] }).ToList();
        }

        private string EncodeSpan(SFSpan span, bool omitStyle)
        {
            var builder = new StringBuilder();
            var closing = new Stack<string>();
            if (!omitStyle && !string.IsNullOrEmpty(span.StyleName))
                Open(builder, closing, PairedTagName.style, span.StyleName);
            if (span.BaselineAlignment == SFSpan.BaselineAlignmentSuperscript)
                Open(builder, closing, PairedTagName.sup, null);
            if (!string.IsNullOrEmpty(span.HyperlinkUrl))
                Open(builder, closing, PairedTagName.url, span.HyperlinkUrl);

            if (span.PictureSetId > 0 && picHelper != null)
                builder.Append(SingleTag(SingleTagName.image, picHelper.GetPictureTagData(span.PictureSetId)));
            else if (span.XRefId > 0 && !options.HasFlag(EncodingOptions.CrossReferenceAsString))
                builder.Append(SingleTag(SingleTagName.xRef, span.XRefId.ToString(CultureInfo.InvariantCulture)));
            else if (span.FootNoteId > 0)
                builder.Append(SingleTag(SingleTagName.footNote, span.FootNoteId.ToString(CultureInfo.InvariantCulture)));
            else
                builder.Append(EncodeText(span.Text));

            while (closing.Count > 0)
                builder.Append(closing.Pop());
            return builder.ToString();
        }

        private static void Open(StringBuilder builder, Stack<string> closing, PairedTagName name, string value)
        {
            builder.Append('<').Append(name);
            if (value != null)
                builder.Append(':').Append(Uri.EscapeDataString(value));
            builder.Append('>');
            closing.Push(string.Format("</{0}>", name));
        }

        private static string SingleTag(SingleTagName name, string value)
        {
            return value == null ? string.Format("<{0}/>", name) : string.Format("<{0}:{1}/>", name, Uri.EscapeDataString(value));
        }

        private string EncodeText(string plain)
        {
            string encoded = (plain ?? string.Empty).Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
            if (options.HasFlag(EncodingOptions.HardSpaceEncode))
                encoded = regexSpecialSpace.Replace(encoded, match => EncodeSingleSpace(match.Value[0]));
            return encoded;
        }

        /// <summary>A tab or special space as a spacing tag, e.g. "&lt;spacing:A0/&gt;" for a hard space.</summary>
        public static string EncodeSingleSpace(char space)
        {
            return SingleTag(SingleTagName.spacing, ((int)space).ToString("X2", CultureInfo.InvariantCulture));
        }

        /// <summary>The tag for a symbol character of a font, e.g. "&lt;symbol:Wingdings;F0E0/&gt;".</summary>
        public static string FormatSymbolTag(string font, string symbolChar)
        {
            return SingleTag(SingleTagName.symbol, string.Concat(font, ";", symbolChar));
        }

        /// <summary>Replaces the spacing tags in a target text by their characters.</summary>
        public static string RestoreReplacementsSimple(List<SFSpan> spans, string targetText)
        {
            return regexTag.Replace(targetText ?? string.Empty, match =>
            {
                char c;
                return TryDecodeSpacing(match, out c) ? c.ToString() : match.Value;
            });
        }

        private static bool TryDecodeSpacing(Match tag, out char c)
        {
            int code;
            c = '\0';
            if (tag.Groups["name"].Value != SingleTagName.spacing.ToString()
                || !int.TryParse(tag.Groups["value"].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                return false;
            c = (char)code;
            return true;
        }

        /// <summary>
        /// True when all spans carry the same style name, which is then given out.
        /// </summary>
        public static bool GetUniformStyleName(List<SFSpan> spans, out string styleName)
        {
            styleName = spans == null || spans.Count == 0 ? null : spans[0].StyleName;
            string first = styleName;
            return !string.IsNullOrEmpty(first) && spans.All(span => span.StyleName == first);
        }
        #endregion

        #region Text with tags to spans
        /// <summary>
        /// The spans of the text; paired tags stay open in <paramref name="tags"/> across calls, so
        /// a tag opened in one cell run goes on in the next.
        /// </summary>
        public List<SFSpan> GetSpans(ref TagsContainer tags)
        {
            if (tags == null)
                tags = new TagsContainer();
            var result = new List<SFSpan>();
            if (sentence == null)
            {
                Parse(text, null, tags, result);
            }
            else
            {
                foreach (SFSpan span in sentence)
                    Parse(span.Text, span, tags, result);
            }
            return result;
        }

        private void Parse(string tagged, SFSpan template, TagsContainer tags, List<SFSpan> result)
        {
            int position = 0;
            foreach (Match tag in regexTag.Matches(tagged ?? string.Empty))
            {
                AddText(tagged.Substring(position, tag.Index - position), template, tags, result);
                position = tag.Index + tag.Length;
                ApplyTag(tag, template, tags, result);
            }
            AddText((tagged ?? string.Empty).Substring(position), template, tags, result);
        }

        private static void AddText(string encoded, SFSpan template, TagsContainer tags, List<SFSpan> result)
        {
            if (encoded.Length > 0)
                result.Add(NewSpan(HttpUtility.HtmlDecode(encoded), template, tags));
        }

        private static SFSpan NewSpan(string plain, SFSpan template, TagsContainer tags)
        {
            SFSpan span = template == null ? new SFSpan() : new SFSpan(template);
            span.Text = plain;
            if (tags.ContainsKey(PairedTagName.style))
                span.StyleName = tags.GetValue<string>(PairedTagName.style);
            if (tags.ContainsKey(PairedTagName.sup))
                span.BaselineAlignment = SFSpan.BaselineAlignmentSuperscript;
            if (tags.ContainsKey(PairedTagName.url))
                span.HyperlinkUrl = tags.GetValue<string>(PairedTagName.url);
            if (tags.ContainsKey(SingleTagName.markerIds))
            {
                span.MarkerIds = tags.GetValue<string>(SingleTagName.markerIds);
                tags.Remove(SingleTagName.markerIds);
            }
            return span;
        }

        private void ApplyTag(Match tag, SFSpan template, TagsContainer tags, List<SFSpan> result)
        {
            string name = tag.Groups["name"].Value;
            string value = Uri.UnescapeDataString(tag.Groups["value"].Value);
            PairedTagName paired;
            SingleTagName single;
            if (Enum.TryParse(name, out paired))
            {
                if (tag.Groups["close"].Success)
                    tags.Remove(paired);
                else
                    tags.SetValue(paired, value);
                return;
            }
            if (!Enum.TryParse(name, out single))
            {
                // not a tag of ours: it stays text
                result.Add(NewSpan(HttpUtility.HtmlDecode(tag.Value), template, tags));
                return;
            }
            SFSpan span;
            int id;
            char c;
            switch (single)
            {
                case SingleTagName.spacing:
                    TryDecodeSpacing(tag, out c);
                    result.Add(NewSpan(c.ToString(), template, tags));
                    break;
                case SingleTagName.markerIds:
                    tags.SetValue(SingleTagName.markerIds, value);
                    break;
                case SingleTagName.image:
                    span = NewSpan(SFSpan.ImagePlaceholderText, template, tags);
                    if (picHelper != null && picHelper.ExtractPictureIdFromTagData(value, out id))
                        span.PictureSetId = id;
                    result.Add(span);
                    break;
                case SingleTagName.xRef:
                    span = NewSpan(SFSpan.FieldPlaceholderText, template, tags);
                    span.XRefId = int.TryParse(value, out id) ? id : -1;
                    result.Add(span);
                    break;
                case SingleTagName.footNote:
                    span = NewSpan(SFSpan.FieldPlaceholderText, template, tags);
                    span.FootNoteId = int.TryParse(value, out id) ? id : -1;
                    result.Add(span);
                    break;
                case SingleTagName.symbol:
                    string[] fontAndChar = value.Split(';');
                    int code;
                    span = NewSpan(fontAndChar.Length == 2 && int.TryParse(fontAndChar[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code) ? ((char)code).ToString() : value, template, tags);
                    span.FontFamily = fontAndChar[0];
                    result.Add(span);
                    break;
                default:
                    // page, time, numPages, date, numbering, filename: a field
                    span = NewSpan(SFSpan.FieldPlaceholderText, template, tags);
                    span.FieldCode = name.ToUpperInvariant();
                    result.Add(span);
                    break;
            }
        }
        #endregion

        #region Fragmented tags
        /// <summary>
        /// Text runs (spans, rich text runs of a cell) may cut a tag in two. Each cut tag is given
        /// whole to the run it starts in, the following runs lose its rest (CorrectedText, empty when
        /// nothing is left). Index and Length stay those of the run in the entire text.
        /// </summary>
        public static List<TextCorrectionWrapper<SFSpan>> CorrectFragmentedTags(SFSpan[] spans, string entireText)
        {
            return CorrectFragmentedTags(spans, span => span.Text, entireText);
        }

        public static List<TextCorrectionWrapper<ExcelRichText>> CorrectFragmentedTags(ExcelRichText[] runs, string entireText)
        {
            return CorrectFragmentedTags(runs, run => run.Text, entireText);
        }

        private static List<TextCorrectionWrapper<T>> CorrectFragmentedTags<T>(T[] runs, Func<T, string> getText, string entireText)
        {
            var tagRanges = regexTag.Matches(entireText).OfType<Match>().Select(m => new { Start = m.Index, End = m.Index + m.Length }).ToList();
            var result = new List<TextCorrectionWrapper<T>>();
            int index = 0;
            int correctedStart = 0;
            foreach (T run in runs)
            {
                int length = (getText(run) ?? string.Empty).Length;
                int end = index + length;
                // a run end inside a tag moves behind the tag
                var cut = tagRanges.FirstOrDefault(range => range.Start < end && end < range.End);
                int correctedEnd = Math.Max(correctedStart, cut != null ? cut.End : end);
                var wrapper = new TextCorrectionWrapper<T> { TextObject = run, Index = index, Length = length };
                if (correctedStart != index || correctedEnd != end)
                    wrapper.CorrectedText = entireText.Substring(correctedStart, correctedEnd - correctedStart);
                result.Add(wrapper);
                index = end;
                correctedStart = correctedEnd;
            }
            return result;
        }
        #endregion
    }
}
