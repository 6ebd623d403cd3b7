/*
 * Builds the clipboard HTML format for a set of search-result elements: a header of byte offsets,
 * then an HTML document whose fragment holds the elements' markup. When a document result yields a
 * valid DOCXClipboardHTMLContainer, its HTML replaces the plain stub, and spans without a class
 * take its normal span style. SatelliteParagraph calls SetParagraphStyling while it is built, and
 * that call sets the paragraph's class and heading number. List paragraphs are tracked in static
 * fields across these calls, so a run of them gets First, Middle and Last classes. The static
 * delegates must be set through SetDatabaseDelegates before a builder is made from a document
 * result.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Media.Imaging;
using System.Collections.Specialized;

namespace SingleFeeder
{
    //from: http://msdn.microsoft.com/en-us/library/aa969768.aspx

    public class HtmlFragmentBuilder
    {
        public bool ImageMode { get; set; }
        /// <summary>
        /// True only when the constructor got a document result whose container is valid; ToString
        /// then gives spans without a class the container's normal span style.
        /// </summary>
        public bool WordClipboardHTMLMode { get; private set; }

        //constants
        private const string strHeading = "heading";
        /// <summary>
        /// Joined with a ListParagraphPosition name to give classes such as
        /// MsoListParagraphCxSpFirst, MsoListParagraphCxSpMiddle or MsoListParagraphCxSpLast.
        /// </summary>
        private const string listParagraphClassNameBase = "MsoListParagraphCxSp";
        private const string listParagraphStyleName = "mso-list";
        /// <summary>
        /// Formatted with the paragraph's level; with HeadingNumber 0 the level is raised to 1,
        /// giving l0 level1 lfo1.
        /// </summary>
        private const string listParagraphStyleValue = "l0 level{0} lfo1";
        public const string normalStyle = "MsoNormal";
        private enum LatentStyleName
        {
            Normal,
            Title,
            Subtitle,
            NoSpacing,
            ListParagraph
        }

        /// <summary>
        /// Walked in insertion order by SetParagraphStyling, so the first latent style whose named
        /// group succeeds decides the class.
        /// </summary>
        private static Dictionary<LatentStyleName, string> styleNameToClass = new Dictionary<LatentStyleName, string>()
        {
            {LatentStyleName.Normal, "MsoNormal"},
            {LatentStyleName.Title, "MsoTitle"},
            {LatentStyleName.Subtitle, "MsoSubtitle"},
            {LatentStyleName.NoSpacing, "MsoNoSpacing"},
            {LatentStyleName.ListParagraph, "MsoListParagraphCxSp"}
        };

        /// <summary>
        /// Spellings of the two latent styles whose name holds a space; the other styles are
        /// matched by their enum name.
        /// </summary>
        private static Dictionary<LatentStyleName, string> styleNameVariance = new Dictionary<LatentStyleName, string>()
        {
            {LatentStyleName.NoSpacing, "No Spacing"},
            {LatentStyleName.ListParagraph, "List Paragraph"}
        };

        /// <summary>
        /// The built pattern is heading\s(?&lt;heading&gt;\d) or one named alternative per
        /// LatentStyleName, such as (?&lt;NoSpacing&gt;No Spacing). It is not anchored and captures
        /// one digit, so "heading 2" gives the heading group "2".
        /// </summary>
        private static Regex regexStyle = new Regex(string.Format("(({0}\\s(?<{0}>\\d))|({1}))", "heading", string.Join("|", Enum.GetValues(typeof (LatentStyleName)).OfType<LatentStyleName>().Select(st => string.Format("(?<{0}>{1})", st, styleNameVariance.ContainsKey(st) ? styleNameVariance[st] : st.ToString())).ToArray())), RegexOptions.Compiled);

        private enum ListParagraphPosition
        {
            First,
            Middle,
            Last
        }

        //private members
        private const string htmlHeaderFormat = "Version:0.9\r\nStartHTML:{0}\r\nEndHTML:{1}\r\nStartFragment:{2}\r\nEndFragment:{3}";
        private const string htmlStubOpen = "<html>\r\n<head>\r\n</head>\r\n<body>\r\n<!--StartFragment-->";
        private const string htmlStubClose = "<!--EndFragment-->\r\n</body>\r\n</html>";
        /// <summary>
        /// Copy of the constructor's elements, never null; stored as objects so string.Concat calls
        /// each element's ToString.
        /// </summary>
        private object[] elements;
        private DOCXClipboardHTMLContainer htmlContainer;
        /// <summary>
        /// Header format plus document HTML, holding the four offset placeholders; braces in the
        /// Word HTML are doubled so that string.Format leaves them as text.
        /// </summary>
        private string htmlStub;

        /// <summary>
        /// Handed to each DOCXClipboardHTMLContainer at construction, so a builder gets whatever
        /// SetDatabaseDelegates stored last.
        /// </summary>
        private static DOCXClipboardHTMLContainer.GetDOCXClipboardHTMLDelegate getDOCXClipboardHTML;
        private static DOCXClipboardHTMLContainer.GetLinkFilenamesOfDOCXDocumentDelegate getLinkFilenamesOfDOCXDocument;
        private static DOCXClipboardHTMLContainer.GetDOCXLinkFileDataDelegate getDOCXLinkFileData;

        public bool HasNotFounds
        {
            get
            {
                return elements.OfType<HtmlElement>().Count(elem => elem.IsNotFound) > 0;
            }
        }

        public HtmlFragmentBuilder(DocumentSearchResult docResult, params HtmlElement[] elements)
        {
            // Closes any list run still open in the static fields. A lone trailing list paragraph
            // then gets its First class, and the next styling starts without a predecessor.
            ResetListParagraphStyling();

            if (elements != null)
            {
                this.elements = elements.ToArray();
            }
            else
            {
                this.elements = new HtmlElement[] { };
            }

            if (docResult != null)
            {
                htmlContainer = new DOCXClipboardHTMLContainer(docResult.DOCXDocumentId, getDOCXClipboardHTML, getLinkFilenamesOfDOCXDocument, getDOCXLinkFileData);
                if (htmlContainer.IsValid)
                {
                    WordClipboardHTMLMode = true;
                    htmlStub = htmlHeaderFormat + htmlContainer.HTML.Replace("{", "{{").Replace("}", "}}");
                }
                else
                {
                    htmlStub = htmlHeaderFormat + htmlStubOpen;
                } 
            }
            else
            {
                htmlStub = htmlHeaderFormat + htmlStubOpen;
            }
        }

        public static void SetDatabaseDelegates(DOCXClipboardHTMLContainer.GetDOCXClipboardHTMLDelegate getDOCXClipboardHTML, DOCXClipboardHTMLContainer.GetLinkFilenamesOfDOCXDocumentDelegate getLinkFilenamesOfDOCXDocument, DOCXClipboardHTMLContainer.GetDOCXLinkFileDataDelegate getDOCXLinkFileData)
        {
            HtmlFragmentBuilder.getDOCXClipboardHTML = getDOCXClipboardHTML;
            HtmlFragmentBuilder.getLinkFilenamesOfDOCXDocument = getLinkFilenamesOfDOCXDocument;
            HtmlFragmentBuilder.getDOCXLinkFileData = getDOCXLinkFileData;
        }

        public override string ToString()
        {
            // A first pass with zeros measures the header. PadPosition gives eight digits for any
            // offset below 100000000, so the real values later leave every length unchanged; 0
            // becomes 00000000 and 153 becomes 00000153.
            string idx = PadPosition(0);
            string html = string.Format(htmlStub, idx, idx, idx, idx);

            // The offsets count bytes of UTF-8, in which the clipboard carries HTML. The document
            // HTML of Word mode opens with "<html" and its attributes.
            var startHtml = Encoding.UTF8.GetByteCount(html.Substring(0, html.IndexOf("<html")));
            var endHtml = Encoding.UTF8.GetByteCount(html);

            if (WordClipboardHTMLMode)
            {
                foreach (var element in elements.OfType<SatelliteSpan>())
                {
                    if (string.IsNullOrEmpty(element.ClassName))
                    {
                        element.Style = htmlContainer.NormalSpanStyle;
                    }
                }
            }

            // string.Concat over the object array calls each element's ToString, so paragraphs and
            // images write their own markup.
            var innerHtml = string.Concat(elements);

            // The fragment markup ends at endHtml plus its UTF-8 byte count. The closing stub then
            // adds its length, which equals its byte count because it is ASCII.
            var startFragment = endHtml + Encoding.UTF8.GetByteCount(innerHtml);
            var endFragment = startFragment + htmlStubClose.Length;

            // The four offsets fill the header placeholders in the order given here, and the
            // fragment markup and closing stub follow the formatted stub.
            return string.Format(htmlStub, PadPosition(startHtml), PadPosition(endFragment), PadPosition(endHtml), PadPosition(startFragment)) + innerHtml + htmlStubClose;
        }

        public string InnerText
        {
            get
            {
                // Every element is cast to HtmlElement; a paragraph's Text ends with CRLF, so
                // paragraphs come out one per line.
                return string.Concat(elements.Select(e => ((HtmlElement)e).Text).ToArray());
            }
        }

        private string PadPosition(int position)
        {
            return position.ToString().PadLeft(8, '0');
        }

        internal static void SetParagraphStyling(ParagraphSearchResult result, SatelliteParagraph paragraph)
        {
            // Class, heading and list number are cleared first, so a paragraph whose style matches
            // nothing keeps no earlier value.
            paragraph.ClassName = null;
            paragraph.HeadingNumber = 0;
            paragraph.ListEntryNumber = 0;

            // A null latent style name becomes a failed match, so only the fallback class rules
            // apply.
            var match = result.LatentStyleName == null ? Match.Empty : regexStyle.Match(result.LatentStyleName);
            Group group;
            if ((group = match.Groups[strHeading]).Success)
            {
                paragraph.HeadingNumber = group.GetIntValue(0);
                paragraph.IsNumberedHeading = result.IsNumberedHeading;
            }
            else
            {
                // A matched latent style returns early and leaves the list run to
                // SetListParagraphStyling. Headings and fallback classes reach the reset below,
                // which ends the run.
                foreach (var pair in styleNameToClass)
                {
                    if ((group = SharedExtensions.Groups(match, pair.Key)).Success)
                    {
                        paragraph.ClassName = pair.Value;
                        SetListParagraphStyling(paragraph, pair.Key);
                        return;
                    }
                }

                // Fallback order is the MIF display name, then the style name, then MsoNormal for
                // non-MIF results; a MIF result with neither name keeps no class.
                if (result.IsMIF && !string.IsNullOrEmpty(result.DisplayStyleName))
                {
                    paragraph.ClassName = result.DisplayStyleName;
                }
                else if (!string.IsNullOrEmpty(result.StyleName))
                {
                    paragraph.ClassName = result.StyleName;
                }
                else if(!result.IsMIF)
                {
                    paragraph.ClassName = styleNameToClass[LatentStyleName.Normal];
                }
            }

            ResetListParagraphStyling();
        }

        private static void SetListParagraphStyling(SatelliteParagraph paragraph, LatentStyleName style)
        {
            // Called from SetParagraphStyling, HeadingNumber is still 0 here, so a list paragraph
            // starts as Last with mso-list level 1.
            if (style == LatentStyleName.ListParagraph || paragraph.HeadingNumber > 0)
            {
                paragraph.ClassName = listParagraphClassNameBase + ListParagraphPosition.Last;
                paragraph.Styles.Add(listParagraphStyleName, string.Format(listParagraphStyleValue, Math.Max(1, paragraph.HeadingNumber)));
            }
            if (style == LatentStyleName.ListParagraph)
            {
                // The window of the last two list paragraphs reclassifies the previous one: First
                // when it had no predecessor, Middle otherwise. For A, B, C, A becomes First when
                // B arrives, B becomes Middle when C arrives, and C stays Last.
                if (nextToLastListParagraph == null && lastListParagraph != null)
                {
                    lastListParagraph.ClassName = listParagraphClassNameBase + ListParagraphPosition.First;
                }
                else if (nextToLastListParagraph != null && lastListParagraph != null)
                {
                    lastListParagraph.ClassName = listParagraphClassNameBase + ListParagraphPosition.Middle;
                }
                nextToLastListParagraph = lastListParagraph;
                lastListParagraph = paragraph;
            }
            else
            {
                ResetListParagraphStyling();
            }
        }

        /// <summary>
        /// Static, so a list run can span paragraphs and builders; these hold the last two list
        /// paragraphs of the open run.
        /// </summary>
        private static SatelliteParagraph lastListParagraph;
        private static SatelliteParagraph nextToLastListParagraph;

        public static void ResetListParagraphStyling()
        {
            // A run of one paragraph has no predecessor, so it is closed as First rather than left
            // as Last.
            if (nextToLastListParagraph == null && lastListParagraph != null)
            {
                lastListParagraph.ClassName = listParagraphClassNameBase + ListParagraphPosition.First;
            }
            lastListParagraph = null;
            nextToLastListParagraph = null;
        }

        /// <summary>
        /// For the latent name "heading 2" with IsNumberedHeading, the label becomes "Überschrift 2
        /// (Nummeriert)". Other styles take the display name, else the style name, which may be
        /// null.
        /// </summary>
        public static string GetUserLabelForStyle(SearchResultParagraphStyle style, bool IsNumberedHeading)
        {
            if (style.ParagraphLatentStyleName != null)
            {
                if (style.ParagraphLatentStyleName.StartsWith(strHeading))
                {
                    string retVal = style.ParagraphLatentStyleName.Replace(strHeading, "Überschrift");
                    if (IsNumberedHeading)
                    {
                        retVal += " (Nummeriert)";
                    }
                    return retVal;
                }
            }
            if (!string.IsNullOrEmpty(style.ParagraphDisplayStyleName))
            {
                return style.ParagraphDisplayStyleName;
            }
            else
            {
                return style.ParagraphStyleName;
            }
        }

        public void WriteImageToClipboard(DataObject dataObject)
        {
            // Only a builder holding exactly one element, and that element a SatelliteImage,
            // writes anything.
            if (elements != null
                && elements.Length == 1)
            {
                SatelliteImage image = elements.OfType<SatelliteImage>().FirstOrDefault();

                if (image != null)
                {
                    
                    // Metafiles go on the clipboard as a file drop list holding their path, while
                    // other images are loaded from that path as a bitmap.
                    if (image.Metafile)
                    {
                        StringCollection stringCollection = new StringCollection();
                        stringCollection.Add(image.Path);
                        dataObject.SetFileDropList(stringCollection);
                    }
                    else
                    {
                        //Bitmap will work with PowerPoint
                        BitmapImage bitmapImage = new BitmapImage(new Uri(image.Path));
                        dataObject.SetImage(bitmapImage);
                    }
                }
            }
        }
    }
}
