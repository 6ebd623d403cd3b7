using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Xml;
using System.Linq;

namespace SingleFeeder
{
    /// <summary>
    /// The record serving content from an IDML container in Xaml elements
    /// </summary>
    internal class IDMLXamlConverter
    {
        /// <summary>
        /// An named compiled regular expression for matching Id of Xaml Style
        /// </summary>
        static Regex regexStyleIndex = new Regex(string.Format(@"{0}([\d]+)", spanStyleNamePrefix), RegexOptions.Compiled);
        /// <summary>
        /// The three patterns above are built from these prefixes, so changing a prefix also
        /// changes what the matching Get methods will recognise in existing style names.
        /// </summary>
        const string spanStyleNamePrefix = "IDMLStyle";
        /// <summary>
        /// An named compiled regular expression for matching Id of Xaml Image
        /// </summary>
        static Regex regexImageId = new Regex(string.Format(@"{0}([\da-z]+)", spanStyleNameImagePrefix), RegexOptions.Compiled);
        const string spanStyleNameImagePrefix = "IDMLImage_";
        /// <summary>
        /// An named compiled regular expression for matching Id of Xaml TextFrame
        /// </summary>
        static Regex regexTextFrameId = new Regex(string.Format(@"{0}([\da-z]+)", spanStyleNameTextFramePrefix), RegexOptions.Compiled);
        const string spanStyleNameTextFramePrefix = "IDMLTextFrame_";
        /// <summary>
        /// The current xaml paragraph to be worked on
        /// </summary>
        private SFParagraph currentXamlParagraph;
        /// <summary>
        /// The tag of the current xaml paragraph
        /// </summary>
        private SFParagraphTag currentXamlParagraphTag;
        private IDMLBr currentBreak;
        public IDMLBr CurrentBreak
        {
            get { return currentBreak; }
            private set { currentBreak = value; }
        }

        private IDMLParagraphStyleRange currentParagraph;
        public IDMLParagraphStyleRange CurrentParagraph
        {
            get { return currentParagraph; }
            private set { currentParagraph = value; }
        }

        private List<SFParagraph> xamlParagraphs = new List<SFParagraph>();

        internal void NextParagraph(IDMLParagraphStyleRange paragraph)
        {
            CurrentParagraph = paragraph;
        }

        internal void NextBreak(IDMLBr br)
        {
            CurrentBreak = br;
            // A new tag and paragraph are built for every break, so each break in the current
            // paragraph style range becomes its own output paragraph, carrying the story and
            // paragraph ids of that range.
            currentXamlParagraphTag = new SFParagraphTag()
            {
                IDMLStoryId = CurrentParagraph.Story.ID,
                IDMLParagraphId = CurrentParagraph.ID.ToString()
            };
            // A break id of zero or less is treated as absent and is left off the tag.
            if (CurrentBreak.ID > 0)
            {
                currentXamlParagraphTag.IDMLBreakId = CurrentBreak.ID.ToString();
            }
            if (CurrentBreak.MustApplyCharacterStyleIds)
            {
                currentXamlParagraphTag.IDMLCharacterIndexes = CurrentBreak.JoinCharacterStyleIds();
            }
            // NextParagraph must have been called first; CurrentParagraph is dereferenced above
            // without a null check.
            currentXamlParagraph = new SFParagraph(currentXamlParagraphTag);
            xamlParagraphs.Add(currentXamlParagraph);
        }

        internal void AppendText(string text, int styleIndex)
        {
            SFSpan span = new SFSpan { Text = text };
            // Zero or a negative index means unstyled: no StyleName is set, which GetStyleIndex
            // later reads back as 0.
            if (styleIndex > 0)
            {
                span.StyleName = spanStyleNamePrefix + styleIndex;
            }
            currentXamlParagraph.AddSpan(span);
        }

        /// <summary>
        /// Create an xaml Span object and apply StyleName and Text to it based on content of an element
        /// </summary>
        /// <param name="image">a <see cref="XmlElement"/></param>
        /// <param name="styleIndex">The index of the style parsed from Style element hold this image</param>
        internal void AppendImageOrTextFrame(XmlElement image, int styleIndex,
            IDMLElementName elementName)
        {
            // The image or frame is represented by a single tab character so it occupies a
            // position in the paragraph text.
            SFSpan span = new SFSpan() { Text = "\t" };

            var idmlImageId = image.GetAttributeValue(IDMLAttributeName.Self);

            // apply StyleName property
            var prefix = (elementName == IDMLElementName.Group)
                ? spanStyleNameImagePrefix
                : spanStyleNameTextFramePrefix;
            if (styleIndex > 0)
            {
                // With styleIndex 3, a Group with Self "u1a" gives "IDMLStyle3_IDMLImage_u1a"; the
                // id patterns are not anchored, so GetImageId still finds "u1a" after the style
                // part.
                span.StyleName = spanStyleNamePrefix + styleIndex + '_' + prefix + idmlImageId;
            }
            else
            {
                span.StyleName = prefix + idmlImageId;
            }
            // finally, append the span
            currentXamlParagraph.AddSpan(span);
        }

        internal string GetInnerXaml()
        {
            // Each paragraph is concatenated through its ToString, in the order the breaks
            // arrived.
            return string.Concat(xamlParagraphs.Select(para => (object)para).ToArray());
        }

        internal static int GetStyleIndex(string styleName)
        {
            // match for the regular expression
            Match m;
            // if no style index is found, return 0
            if (string.IsNullOrEmpty(styleName) || !(m = regexStyleIndex.Match(styleName)).Success)
            {
                return 0;
            }
            var idValue = m.Groups[1].Value;
            int index;
            // cannot parse as a number => fatal error
            if (!int.TryParse(idValue, out index))
            {
                Console.WriteLine(@"Cannot extract style index from StyleName: ""{0}""", styleName);
                throw new IDMLException();
            }
            return index;
        }

        internal static IDMLBaselineAlignment GetBaselineAlignment(SFSpan span)
        {
            string s = span.BaselineAlignment;
            IDMLBaselineAlignment ba;
            // Null, empty or unrecognised values all map to None instead of throwing.
            return (!string.IsNullOrEmpty(s) && Enum.TryParse(s, out ba)) ? ba : IDMLBaselineAlignment.None;
        }

        internal static string GetImageId(string styleName)
        {
            // match for the regular expression
            Match m;
            // if no image id is found, return null
            if (string.IsNullOrEmpty(styleName) || !(m = regexImageId.Match(styleName)).Success)
            {
                return null;
            }
            // Ids match only digits and lowercase letters; matching stops at the first other
            // character.
            return m.Groups[1].Value;
        }

        internal static string GetTextFrameId(string styleName)
        {
            // match for the regular expression
            Match m;
            // if no text frame id is found, return null
            if (string.IsNullOrEmpty(styleName) || !(m = regexTextFrameId.Match(styleName)).Success)
            {
                return null;
            }
            return m.Groups[1].Value;
        }
    }
}
