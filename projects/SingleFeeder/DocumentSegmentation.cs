/*
 * Splits a rich-text document into sentence-sized segments and stores each segment's span XAML
 * through a validator that returns a set id. The constructor loads per-language separators and
 * blacklist entries (abbreviations that must not end a sentence) from the database into instance
 * arrays and shared static regex caches. On the editor side, a selection is moved over the
 * document, tested for separators and blacklist entries, saved, and replaced by a space
 * placeholder span tagged with the returned id, which is registered in the position container.
 * SplitSentences does the same segmentation on plain span text. Helpers also move or replace
 * images, collapse unchanged MIF spans, export the placeholder XAML, and convert hyperlink and
 * variant ranges to and from span or paragraph tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Text.RegularExpressions;

using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Spreadsheet;
using Telerik.Windows.Documents.Spreadsheet.Model;



using Telerik.Windows.Documents.FormatProviders;
using Telerik.Windows.Documents.FormatProviders.Pdf;
using Telerik.Windows.Documents.FormatProviders.Xaml;

using System.Text.RegularExpressions;
using System.Xml.XPath;
using System.Drawing;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.Selection;
using System.Windows.Forms;
using System.Windows.Media.Effects;
using FontStyle = System.Windows.FontStyle;
using ListBox = System.Windows.Controls.ListBox;
using TextBox = System.Windows.Controls.TextBox;
using CheckBox = System.Windows.Controls.CheckBox;
using System.Drawing;
using System.Diagnostics;

using System.Windows.Controls;
using Telerik.Windows;
using System.Data;
using Telerik.Windows.Documents.Model.Styles;
using System.Diagnostics.CodeAnalysis;

namespace SingleFeeder
{
    public class DocumentSegmentation
    {
        /// <summary>
        /// The greedy capture runs from the first opening paragraph tag to the last closing one,
        /// and [^\a] matches any character but the bell character, so it spans line breaks.
        /// GetSpansOfSelection uses group 1 to take only the inner span XAML of an exported
        /// fragment.
        /// </summary>
        private static Regex regexParagraphContent = new Regex("<t:Paragraph[^<>]*>([^\\a]*)</t:Paragraph>", RegexOptions.Multiline | RegexOptions.Compiled);
        /// <summary>
        /// One provider serves both the export of the whole split document and the export of each
        /// sentence fragment, so the image export settings applied in the constructor hold for
        /// both.
        /// </summary>
        XamlFormatProvider xamlFormatProvider = new XamlFormatProvider();
        private RadDocument originalDocument;
        private int bookId = 0;
        private DocumentTree tree;
        private string langshort;
        /// <summary>
        /// Both caches are static and shared by every instance, and every constructor clears them.
        /// Creating a new instance therefore discards regexes built for an earlier language.
        /// FindBlackListEntry fills the blacklist cache lazily, keyed by entry text.
        /// </summary>
        private static Dictionary<string, Regex> seperatorRegexDict = new Dictionary<string, Regex>();
        private static Dictionary<string, Regex> blacklistRegexDict = new Dictionary<string, Regex>();
        /// <summary>
        /// Each blacklist entry is stored once per prefix here, so an entry matches only at the
        /// start of a word or right after an opening bracket.
        /// </summary>
        private static string[] charsToAdd = new string[] { " ", " (", " {", " [" };
        /// <summary>
        /// Holds the separators that contain at least one non-whitespace character. These count as
        /// a sentence end only once trailing whitespace follows them (see CheckForSeperatorOrSkip).
        /// </summary>
        private string[] seperators = null;
        /// <summary>
        /// Holds the separators that are non-empty but made only of whitespace. These are matched
        /// against the untrimmed text.
        /// </summary>
        private string[] seperatorsWhiteSpace = null;
        private string[] blacklist = null;
        private RadDocumentEditor splitEditor;
        private XamlValidator validator = null;
        private IDatabaseCommands dbManager = null;
        private BackgroundWorkerWrapper bgwWrapper;

        private Dictionary<int, List<SFSpan>> spansFromDb;
        /// <summary>
        /// The largest number of pieces any prefixed blacklist entry splits into, using separator
        /// characters and space. It bounds how many words BlackListEntryFound reaches back and
        /// forward. It stays 0 when the blacklist is empty.
        /// </summary>
        private int maxBlackListWordCount = 0;
        DocumentPositionContainer positionContainer = null;
        /// <summary>
        /// Marker ids already given to a saved span during this segmentation run. A marker id
        /// survives only on the first span that carries it.
        /// </summary>
        private HashSet<string> markerIds = new HashSet<string>();
        private DocumentType docType;

        public static Dictionary<string, Regex> SeperatorRegexDict { get { return seperatorRegexDict; } }
        public static Dictionary<string, Regex> BlacklistRegexDict { get { return blacklistRegexDict; } }

        /// <summary>
        /// Picture set id of the previous image placeholder. WhipeImages compares against it to set
        /// the Alternating flag, and it is reset to 0 after a match.
        /// </summary>
        private int pictureSetIdLast = 0;

        private SFImageManager imageManager = new SFImageManager();

        private bool deepCopy = false;

        /// <summary>
        /// Both database calls use the language short code, so one instance segments a single
        /// language. bgwWrapper and deepCopy are only stored here.
        /// </summary>
        public DocumentSegmentation(RadDocument originalDocument, int bookId, DocumentTree tree, string langshort, BackgroundWorkerWrapper bgwWrapper, bool imagesChecked, bool deepCopy = true)
        {
            imageManager.SetExportSettingsForPlaceholderImages(xamlFormatProvider, langshort, imagesChecked);
            // These are static, so clearing them here also affects other instances that still hold
            // regexes built from another language's lists.
            seperatorRegexDict.Clear();
            blacklistRegexDict.Clear();
            this.originalDocument = originalDocument;
            this.bookId = bookId;
            this.langshort = langshort;
            this.tree = tree;
            this.dbManager = SF_Resolver.Resolve<IDatabaseCommands>();
            // The blacklist and separators are fetched before the arrays are derived, because
            // seperators, seperatorsWhiteSpace and maxBlackListWordCount are all computed from
            // these two results.
            var blents = dbManager.GetBlackListEntries(langshort, true);
            var seps = dbManager.GetSeperators(langshort, true);

            // This is a cross product. An entry such as "etc." becomes " etc.", " (etc.", " {etc."
            // and " [etc.", so the array is four times the number of entries.
            blacklist = (from blk in blents
                         from add in charsToAdd.ToList()
                         select add + blk).ToArray(); //possible additional alternatives ("(", "{", "[")

            seperators = seps.Where(s => !string.IsNullOrWhiteSpace(s)).ToArray(); // old approach - kept because of predefined logic there and not to break other customer's "adjustments"
            // A separator made of whitespace fails the first filter and passes this one. An empty
            // string passes neither, and a separator such as ". " lands only in seperators.
            seperatorsWhiteSpace = seps.Where(s => !string.IsNullOrEmpty(s) && string.IsNullOrWhiteSpace(s)).ToArray();

            // Every character of every separator, plus space, acts as a word break when counting
            // words in an entry. If "." is a separator, " (e.g." splits into "", "(e", "g" and "",
            // which counts as 4.
            var seperatorChars = seps.SelectMany(s => s.ToCharArray()).Distinct().ToList();
            seperatorChars.Add(' ');
            // Max throws on an empty sequence, so the count is computed only when blacklist
            // entries exist.
            if (blacklist.Length > 0)
                maxBlackListWordCount = blacklist.Select(bl => bl.Split(seperatorChars.ToArray()).Length).Max();

            this.bgwWrapper = bgwWrapper;
            this.deepCopy = deepCopy;
        }

        /// <summary>
        /// Both marker lists are materialized with ToList before any removal, so the document tree
        /// is not changed while it is being enumerated.
        /// </summary>
        private void WhipeVariantRanges(RadDocument document)
        {
            document.EnumerateChildrenOfType<VariantRangeStart>().ToList().ForEach(start => start.Parent.Children.Remove(start));
            document.EnumerateChildrenOfType<VariantRangeEnd>().ToList().ForEach(end => end.Parent.Children.Remove(end));
        }

        /// <summary>
        /// Returns true when the raw text ends with a whitespace separator, or when a module was
        /// just skipped. It also returns true when the text has trailing whitespace and the trimmed
        /// text ends with a normal separator. For example, "Done. " matches through "." while
        /// "Done." does not yet, so a normal separator only ends a sentence once the following
        /// space is selected.
        /// </summary>
        private bool CheckForSeperatorOrSkip(string selectedText, out string seperator, bool skipped)
        {
            var trimmedEnd = selectedText.TrimEnd();
            return (selectedText.EndsWith(out seperator, seperatorsWhiteSpace) || skipped) ||
                (trimmedEnd != selectedText && trimmedEnd.EndsWith(out seperator, seperators));
        }

        //seperator " " is not in list of seperators anymore, so some "new" logic has to be implemente here therefore this method
        private static bool CheckForSeperator(string selectedText, out string seperator, string[] seperatorsWhiteSpace, string[] seperators)
        {
            // Unlike the instance variant, this one needs no trailing whitespace: "Done." already
            // matches "." after TrimEnd. The out value reports the separator found by whichever
            // check succeeded.
            var trimmedEnd = selectedText.TrimEnd();
            return (selectedText.EndsWith(out seperator, seperatorsWhiteSpace) ||
                (trimmedEnd.EndsWith(out seperator, seperators)));
        }

        private void MoveFloatingImagesToTheFront(Paragraph paragraph, out DocumentElement startSegmentationAt)
        {
            // Collects floating block images and inline images whose tag marks them as floating.
            var tmpList = new List<DocumentElement>(paragraph.EnumerateChildrenOfType<FloatingImageBlock>());
            tmpList.AddRange(paragraph.EnumerateChildrenOfType<ImageInline>().Where(ii => new SFImageInlineTag(ii.Tag).Floating));

            // Images are put before the first child that is not a floating image; that child is
            // also where segmentation starts, so the moved images are never part of a sentence.
            DocumentElement imgInsertTarget = paragraph.Children.FirstOrDefault(c => !(c is FloatingImageBlock) && !tmpList.Contains(c));
            // The first child that is neither a floating block nor a floating inline image becomes
            // both the insertion anchor and the point where segmentation starts, so moved images
            // never fall inside a sentence. It is null when the paragraph holds only floating
            // images, and then nothing is moved.
            startSegmentationAt = imgInsertTarget;

            if (imgInsertTarget != null)
            {
                // Walking the list backwards and inserting each image before the previously
                // inserted one keeps the original order. Images A and B with anchor T give B,T and
                // then A,B,T.
                for (int i = tmpList.Count - 1; i >= 0; i--)
                {
                    if (paragraph.Children.Remove(tmpList[i]))
                    {
                        paragraph.Children.AddBefore(imgInsertTarget, tmpList[i]);
                        imgInsertTarget = tmpList[i];
                    }
                }
            }

        }

        /// <summary>
        /// The inline images are materialized first, because each one is removed from its parent
        /// while replacing it.
        /// </summary>
        private void WhipeImages(RadDocument document)
        {
            document.EnumerateChildrenOfType<ImageInline>().ToList().ForEach(ii => ReplaceImageInlineWithSpan(new SFImageInlineTag(ii.Tag), ii));
        }

        private void ReplaceImageInlineWithSpan(SFImageInlineTag imgTag, ImageInline inline)
        {
            // A paragraph holding only the image and one empty span keeps its image. This stops
            // the paragraph from being emptied into a blank line.
            var siblings = inline.Parent.Children;
            if (siblings.Count == 2 && siblings.First() == inline && siblings.Last() is Span
                && string.IsNullOrEmpty(((Span)siblings.Last()).Text))
            {
                //do not remove the paragraph tag, else fill empty paragraphs out to "whitelines"
            }
            else if (imgTag.PictureSetId > 0 && inline.Parent != null)
            {
                // Convert.ToInt32 rounds the double width and height to the nearest integer, with
                // halves going to the even number.
                var picWidth = -1;
                var picHeight = -1;
                picWidth = Convert.ToInt32(inline.Width);
                picHeight = Convert.ToInt32(inline.Height);

                Span imagePlaceHolder = new Span("###img###");
                // Consecutive placeholders of the same picture set alternate. With set ids 5,5,5
                // the flags come out false, true, false, because a match resets pictureSetIdLast
                // to 0.
                bool alternating = imgTag.PictureSetId == pictureSetIdLast;
                SFSpanTag newTag = new SFSpanTag()
                {
                    PictureSetId = imgTag.PictureSetId,
                    PictureHeight = picHeight,
                    PictureWidth = picWidth,
                    Alternating = alternating,
                    CommentIds = imgTag.CommentIds
                };

                if (!alternating)
                {
                    pictureSetIdLast = imgTag.PictureSetId;
                }
                else
                {
                    pictureSetIdLast = 0;
                }

                imagePlaceHolder.Tag = newTag.ToString();
                // The placeholder is added right after the image before the image is removed, so
                // it takes the image's exact position among its siblings.
                inline.Parent.Children.AddAfter(inline, imagePlaceHolder);
                inline.Parent.Children.Remove(inline);
            }
        }


        #region MIF PostProcess

        /// <summary>
        /// Collapses each run of adjacent spans that share a positive translation set id. The first
        /// span of a run becomes a "not_found" span with a plain character style and a tag holding
        /// only the id, and the rest of the run is removed. A span without a tag or id breaks a
        /// run, so ids 7,7,0,7 give placeholder, removed, untouched, placeholder. Each placeholder
        /// registers its id once.
        /// </summary>
        private void ProcessUnchangedMIFParagraph(Paragraph paragraph)
        {
            // The spans are copied into an array first, so removing spans from the paragraph
            // inside the loop does not disturb the iteration.
            Span[] spans = paragraph.EnumerateChildrenOfType<Span>().ToArray();

            int lastTranslationSetId = -1;
            foreach (Span span in spans)
            {
                SFSpanTag tagFromXliff = null;
                if (string.IsNullOrEmpty(span.Tag) || (tagFromXliff = new SFSpanTag(span.Tag)).TranslationSetId <= 0)
                {
                    lastTranslationSetId = -1;
                    continue;
                }

                int translationSetId = tagFromXliff.TranslationSetId;

                if (translationSetId != lastTranslationSetId)
                {
                    span.Text = "not_found";
                    span.Style = new StyleDefinition(StyleType.Character);
                    span.Tag = new SFSpanTag(translationSetId).ToString();
                    lastTranslationSetId = translationSetId;
                    positionContainer.RegisterTranslation(translationSetId);
                }
                else
                {
                    paragraph.Children.Remove(span);
                }
            }

        }

        /// <summary>
        /// Only paragraphs with a non-blank tag are inspected. Inside each one, spans are scanned
        /// until one proves the paragraph changed.
        /// </summary>
        private List<Paragraph> GetUnchangedMIFParagraphs(List<Paragraph> paragraphs, XamlValidator validator, Dictionary<int, List<SFSpan>> spansFromDb, Dictionary<int, int> translationSetIdsFromDb)
        {
            List<Paragraph> paragraphsWithoutChange = new List<Paragraph>();

            foreach (Paragraph paragraph in paragraphs.Where(para => !string.IsNullOrWhiteSpace(para.Tag)))
            {
                var hasChange = false;
                List<int> translationSetIdsFromXliff = new List<int>();
                List<int> styleSetIdsFromXliff = new List<int>();
                var ignoreEmptySpanTranslationSetIdsFromXliff = false;

                int styleSetIdLastSpan = -1;
                int translationSetIdLastSpan = -1;
                foreach (Span span in paragraph.EnumerateChildrenOfType<Span>())
                {
                    SFSpanTag tagFromXliff = null;
                    // Blank spans and spans holding only "¬" or "◊" are skipped when they have no
                    // positive StyleSetId. Skipping sets a flag that forces the next visible
                    // span's ids to be re-examined even if they equal the previous pair.
                    if ((string.IsNullOrWhiteSpace(span.Text) || span.Text == "¬" || span.Text == "◊") && (string.IsNullOrWhiteSpace(span.Tag) || (tagFromXliff = new SFSpanTag(span.Tag)).StyleSetId <= 0))
                    {
                        ignoreEmptySpanTranslationSetIdsFromXliff = true;
                        continue;
                    }
                    else
                    {
                        // A visible span without a tag, or with neither a style id nor a
                        // translation id, means the paragraph has changed.
                        if (string.IsNullOrWhiteSpace(span.Tag))
                        {
                            hasChange = true;
                            break;
                        }
                        if (tagFromXliff == null)
                        {
                            tagFromXliff = new SFSpanTag(span.Tag);
                        }
                        int styleSetId = tagFromXliff.StyleId;
                        int translationSetId = tagFromXliff.TranslationSetId;

                        if (styleSetId <= 0 && translationSetId <= 0)
                        {
                            hasChange = true;
                            break;
                        }

                        // The ids are only re-examined when the style/translation pair differs
                        // from the previous span, or after a skipped blank span, so a run of spans
                        // sharing one pair is checked once.
                        if (ignoreEmptySpanTranslationSetIdsFromXliff || styleSetIdLastSpan != styleSetId || translationSetIdLastSpan != translationSetId)
                        {
                            styleSetIdLastSpan = styleSetId;
                            translationSetIdLastSpan = translationSetId;
                            // A pair counts as changed when its translation id was seen before and
                            // its positive style id was seen before, which catches
                            // (s1,t1),(s2,t2),(s1,t1). It also counts as changed when the
                            // translation id is not in spansFromDb.
                            if ((translationSetIdsFromXliff.Contains(translationSetIdLastSpan) && styleSetIdLastSpan > 0 && styleSetIdsFromXliff.Contains(styleSetIdLastSpan)) ||
                                !spansFromDb.ContainsKey(translationSetIdLastSpan))
                            {
                                hasChange = true;
                                break;
                            }

                            ignoreEmptySpanTranslationSetIdsFromXliff = false;
                            if (!translationSetIdsFromXliff.Contains(translationSetIdLastSpan))
                            {
                                translationSetIdsFromXliff.Add(translationSetIdLastSpan);
                            }
                            if (styleSetIdLastSpan > 0 && !styleSetIdsFromXliff.Contains(styleSetIdLastSpan))
                            {
                                styleSetIdsFromXliff.Add(styleSetIdLastSpan);
                            }
                        }
                    }
                }

                if (!hasChange)
                {
                    List<SFSpan> spansFromXliff = null;
                    if (spansFromXliff != null)
                    {
                        foreach (var translationSetId in translationSetIdsFromXliff)
                        {
                            if (!validator.SpanSetHasChanged(spansFromXliff.Where(span => span.TranslationSetId == translationSetId).ToList(), spansFromDb[translationSetId]))
                                continue;
                            hasChange = true;
                            break;
                        }
                        if (!hasChange)
                        {
                            paragraphsWithoutChange.Add(paragraph);
                        }
                    }
                }
            }

            return paragraphsWithoutChange;
        }

        #endregion MIF PostProcess

        /// <summary>
        /// Tries to move forward as needed. Returns false, when failed.
        /// </summary>
        /// <param name="end"></param>
        /// <param name="endOfPara"></param>
        /// <param name="moduleStartCount"></param>
        /// <returns>True if successful.</returns>
        private static bool MoveForward(ref DocumentPosition end, DocumentPosition endOfPara, int moduleStartCount)
        {
            // Without modules this is a plain move to the next word start. The result is false
            // when the move fails or lands beyond endOfPara. Note that end is advanced even when
            // the result is false.
            DocumentPosition tmpPos = null;
            bool movedToNextInline = true;

            // With modules present, a copy also tries to move one inline ahead. This finds a
            // module marker that lies inside the next word.
            if (moduleStartCount > 0)
            {
                tmpPos = new DocumentPosition(end);
                movedToNextInline = tmpPos.MoveToNextInline() && tmpPos <= endOfPara;
            }

            var movedToNextWord = end.MoveToNextWordStart() && end <= endOfPara;

            // If the next inline comes before the next word start, end stops there instead, so a
            // module start is never jumped over by a word move. The success then reflects the
            // inline move.
            if (moduleStartCount > 0 && tmpPos < end)
            {
                end = new DocumentPosition(tmpPos);
                return movedToNextInline;
            }

            return movedToNextWord;
        }

        /// <summary>
        /// Outputs are meaningful only when skipped is true. Otherwise nextPosition stays null and
        /// both flags are false, so callers must check skipped before using nextPosition.
        /// </summary>
        private void SkipModule(DocumentPosition position, DocumentPosition endOfPara, out DocumentPosition nextPosition, out bool skipped, out bool isModule)
        {
            isModule = false;
            Inline inline = position.GetCurrentInline();
            skipped = false;
            nextPosition = null;

            if (inline is moduleRangeStart)
            {
                // The copy leaves the caller's position unchanged. The jump goes to the end of the
                // module range, and then any directly following start or end markers are consumed,
                // with each start registering its module.
                nextPosition = new DocumentPosition(position);
                RegisterModuleAndMove(nextPosition, inline);
                for (Inline nextInline = nextPosition.GetCurrentInline();
                    nextInline is moduleRangeEnd || nextInline is moduleRangeStart;
                    nextInline = nextPosition.GetCurrentInline())
                {
                    RegisterModuleAndMove(nextPosition, nextInline);
                    // The loop stops whenever the move fails, also at or past the paragraph end.
                    if (!nextPosition.MoveToNext())
                        break;

                }
                isModule = inline is moduleRangeStart;
                skipped = true;
            }
        }

        //MODULES
        private void RegisterModuleAndMove(DocumentPosition nextPosition, Inline inline)
        {
            // Only start markers register a module and jump to their paired end. End markers are
            // passed over by the MoveToNext call in SkipModule's loop.
            if (inline is moduleRangeStart)
            {
                moduleRangeStart start = inline as moduleRangeStart;
                int startId = (int)start.AnnotationID;
                positionContainer.RegisterModule(start.ModuleID);
                nextPosition.MoveToInline(start.End);
            }
        }

        #region Save Document with new SpanSets
        /// <summary>
        /// Exports the document as XAML, replaces not found spans with placeholders and empties the module ranges.
        /// </summary>
        /// <returns></returns>
        private string GetXamlWithPlaceholders()
        {
            string tmpXaml = xamlFormatProvider.Export(splitEditor.Document);

            // Each span element in the exported XAML whose text matches the not-found id pattern
            // with a numeric id is rewritten as the placeholder form of SFSpan for that id. Every
            // other span, and any non-numeric id, is returned unchanged.
            tmpXaml = SFSpan.RegExAnySpan.Replace(tmpXaml, spanMatch =>
            {
                var notFoundMatch = SFSpanTag.RegexNotFoundId.Match(spanMatch.Value);
                if (notFoundMatch.Success && Int32.TryParse(notFoundMatch.Groups[1].Value, out var spanSetId))
                {
                    return new SFSpan(spanSetId, true).ToString();
                }
                return spanMatch.Value;
            });

            // Group 1 of each module pair, its content, is set to empty, so only the start and end
            // markers remain in the saved XAML.
            tmpXaml = moduleRangeStart.RegExPairWithContent.Replace(tmpXaml, moduleMatch =>
            {
                MatchReplacer moduleReplacer = new MatchReplacer(moduleMatch, new int[] { 1 });
                moduleReplacer.GroupValues[1] = String.Empty;
                return moduleReplacer.Replaced;
            });
            return tmpXaml;
        }
        #endregion Save Document with new SpanSets

        /// <summary>
        /// The selection's start is kept and only its end moves. The returned text is the
        /// selection's new plain text.
        /// </summary>
        private static string UpdateSelection(DocumentSelection selection, DocumentPosition newEndPosition)
        {
            selection.AddSelectionEnd(newEndPosition);
            return selection.GetSelectedText();
        }

        private string UpdateSelection(DocumentPosition newEndPosition)
        {
            return UpdateSelection(splitEditor.Document.Selection, newEndPosition);
        }

        /// <summary>
        /// The start is set before the end, so a start and end pair passed together defines a fresh
        /// range on the given selection.
        /// </summary>
        private string UpdateSelection(DocumentSelection selection, DocumentPosition newStartPosition, DocumentPosition newEndPosition)
        {
            selection.SetSelectionStart(newStartPosition);
            return UpdateSelection(selection, newEndPosition);
        }

        private string UpdateSelection(DocumentPosition newStartPosition, DocumentPosition newEndPosition)
        {
            splitEditor.Document.Selection.SetSelectionStart(newStartPosition);
            return UpdateSelection(splitEditor.Document.Selection, newEndPosition);
        }

        /// <summary>
        /// Saves the document xaml of the book and the document positions.
        /// </summary>
        /// <param name="xaml"></param>
        private void SaveBook(string xaml)
        {
            // The XAML is stored first, then the save state, then the positions. If a call throws,
            // the later steps do not run.
            dbManager.UpdateDocumentXml(bookId, xaml);
            dbManager.UpdateDocumentSaveState(bookId, BookSaveState.DocumentGenerated);
            positionContainer.WriteDocumentPositions();
        }

        /// <summary>
        /// Shrinks the selection until its text has no leading or trailing whitespace, moving start
        /// forward and end backward one position at a time. Text that is null, empty or whitespace
        /// is left untouched.
        /// </summary>
        private void TrimSelection(DocumentPosition start, DocumentPosition end, ref string selectedText)
        {
            if (!string.IsNullOrWhiteSpace(selectedText))
            {
                while (selectedText.Trim() != selectedText)
                {
                    bool moved = false;
                    // Start only moves when the word at start is whitespace. This keeps a
                    // selection that begins with non-whitespace from losing its first character.
                    if (selectedText.TrimStart() != selectedText && string.IsNullOrWhiteSpace(start.GetCurrentWord()))
                    {
                        start.MoveToNext();
                        moved = true;
                    }
                    if (selectedText.TrimEnd() != selectedText)
                    {
                        end.MoveToPrevious();
                        moved = true;
                    }
                    // When neither side can move, the loop stops, so text that stays untrimmable
                    // cannot loop forever.
                    if (!moved)
                        break;
                    selectedText = this.UpdateSelection(start, end);
                }
            }
        }

        /// <summary>
        /// Returns null for blank text or when no id above 0 comes back (SaveSpans returns -1 when
        /// the XAML holds no spans). Otherwise the selection's spans are stored, the id is
        /// registered, and a one-space span tagged with the id is inserted through the editor over
        /// the current selection.
        /// </summary>
        private Span SaveAndReplaceSelectedSpans(string selectedText)
        {
            if (!string.IsNullOrWhiteSpace(selectedText))
            {
                string spansXaml = GetSpansOfSelection(splitEditor.Document.Selection, selectedText);

                int spanSetId = SaveSpans(spansXaml, langshort, this.validator);

                if (spanSetId > 0)
                {
                    positionContainer.RegisterTranslation(spanSetId);

                    Span sentencePlaceholder = new Span(" ");
                    sentencePlaceholder.Tag = new SFSpanTag(spanSetId).ToString();

                    Stopwatch watch = new Stopwatch();
                    splitEditor.InsertInline(sentencePlaceholder);
                    return sentencePlaceholder;
                }
            }
            return null;
        }

        /// <summary>
        /// The selection is copied into a standalone document, so removing annotation markers below
        /// does not touch the document being split.
        /// </summary>
        private string GetSpansOfSelection(DocumentSelection sentenceSelection, string selectedText)
        {
            DocumentFragment selectedFragment = sentenceSelection.CopySelectedDocumentElements(false);
            string sentenceXaml = string.Empty;

            RadDocument sentenceDocument = null;
            sentenceDocument = selectedFragment.ToDocument();

            // Annotation starts and their paired ends are removed, so the exported fragment holds
            // only content inlines for SFSpan.ListFromString to parse.
            List<AnnotationRangeStart> annRanges = sentenceDocument.EnumerateChildrenOfType<AnnotationRangeStart>().ToList();
            foreach (AnnotationRangeStart annStart in annRanges)
            {
                if (annStart.IsPaired)
                {
                    annStart.End.Parent.Children.Remove(annStart.End);
                }
                annStart.Parent.Children.Remove(annStart);
            }

            // An export failure is swallowed and leaves sentenceXaml empty. The regex then fails,
            // and the method returns an empty string.
            try
            {
                if (sentenceDocument != null)
                {
                    sentenceXaml = xamlFormatProvider.Export(sentenceDocument);
                }
            }
            catch { };

            // If the fragment spans several paragraphs, the greedy capture runs from the first
            // opening tag to the last closing one, and the inner paragraph tags become part of the
            // result.
            Match mtch = regexParagraphContent.Match(sentenceXaml);
            if (mtch.Success)
            {
                return mtch.Groups[1].Value.Trim();
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns true, so the spans are saved or matched anew, in four cases: a span has neither
        /// a translation nor a picture id, the non-picture spans come from more than one stored
        /// set, the set is not in spansFromDb, or a picture at some index differs from the stored
        /// one. Otherwise the validator compares the spans with the stored set.
        /// </summary>
        private bool NeedToSaveSpans(List<SFSpan> spans)
        {
            if (spans.FirstOrDefault(span => span.TranslationSetId < 0 && span.PictureSetId < 0) != null)
            {
                return true;
            }
            // Collects the distinct SpanId values of spans without a picture id. Spans with
            // SpanIds 12 and 12 give {12}, which then must exist in spansFromDb.
            var picGrps = spans.Where(span => span.PictureSetId < 0).Select(span => span.SpanId).Distinct().ToList();

            if (picGrps.Count > 1) //more than ONE DOcPart in this paragraph
            {
                return true;
            }

            // With no such spans, FirstOrDefault yields 0, and a set stored under 0 is looked up.
            int refId = picGrps.FirstOrDefault(); // id 0 if not picGrps

            if (!spansFromDb.ContainsKey(refId))
            {
                return true;
            }
            if (!RestoreIdsOfPicturePlaceholders(spans, refId))
            {
                return true;
            }
            return validator.SpanSetHasChanged(spans, spansFromDb[picGrps.First()]);
        }

        /// <summary>
        /// Pairs spans by index with the stored set and returns false at the first picture whose
        /// stored PictureSetId differs. A matching picture is replaced in place by a copy of the
        /// stored span that keeps the current width and height, so size changes alone do not force
        /// a new save.
        /// </summary>
        private bool RestoreIdsOfPicturePlaceholders(List<SFSpan> sentenceWithPictures, int spanSetId)
        {
            List<SFSpan> fromDb = spansFromDb[spanSetId];

            for (int i = 0; i < sentenceWithPictures.Count; i++)
            {
                if (sentenceWithPictures[i].PictureSetId > 0)
                {
                    if (!fromDb[i].PictureSetId.Equals(sentenceWithPictures[i].PictureSetId))
                    {
                        return false;
                    }
                    int picWidth = sentenceWithPictures[i].PictureWidth;
                    int picHeight = sentenceWithPictures[i].PictureHeight;
                    sentenceWithPictures[i] = new SFSpan(fromDb[i]);
                    sentenceWithPictures[i].PictureHeight = picHeight;
                    sentenceWithPictures[i].PictureWidth = picWidth;
                }
            }
            return true;
        }

        /// <summary>
        /// After marker ids are normalized, spans that need no save reuse the first span's
        /// TranslationSetId as their id. Changed spans are matched or saved by the validator, and
        /// -1 signals that the XAML held no spans.
        /// </summary>
        private int SaveSpans(string spansXaml, string langshort, XamlValidator validator)
        {
            List<SFSpan> spans = SFSpan.ListFromString(spansXaml);
            NormalizeMIFMoveIds(spans);
            if (spans.Count > 0)
            {
                if (NeedToSaveSpans(spans))
                {
                    return validator.MatchOrSaveTranslationUnit(spans, langshort);
                }
                else
                {
                    return spans.Select(span => span.TranslationSetId).First();
                }
            }

            return -1; //could not save spans
        }

        /// <summary>
        /// Checks <see cref="spans"/> for MarkerIds and checks if they were already used.
        /// If markerIds was already used, it is cleared in given SFSpans.
        /// </summary>
        /// <param name="spans"></param>
        public void NormalizeMIFMoveIds(List<SFSpan> spans)
        {
            // The work is done only for MIF documents. Visible spans are processed before
            // whitespace spans, so a marker id shared between both kinds stays on the visible
            // span. markerIds persists across calls, so the first use across the whole run wins.
            if (docType == DocumentType.MIF)
            {
                SFSpan span;
                foreach (var visibleSpan in spans.Where(span => !string.IsNullOrWhiteSpace(span.Text)))
                {
                    span = visibleSpan;
                    ClearUsedMarkerIds(span);
                }
                foreach (var spaceSpan in spans.Where(span => string.IsNullOrWhiteSpace(span.Text)))
                {
                    span = spaceSpan;
                    ClearUsedMarkerIds(span);
                }
                XamlValidator.LowerMIFMoveIds(spans);
            }
        }

        /// <summary>
        /// Checks <see cref="span"/> for MarkerIds and checks if they were already used.
        /// If markerIds was already used, it is cleared in given SFSpans.
        /// </summary>
        /// <param name="span">Inspected SFSpan.</param>
        private void ClearUsedMarkerIds(SFSpan span)
        {
            string markerId = span.MarkerIds;
            if (!string.IsNullOrEmpty(markerId))
            {
                // The first span carrying an id records it and keeps it. Every later span with the
                // same id loses it, and empty ids are ignored.
                if (markerIds.Contains(markerId))
                {
                    span.MarkerIds = null;
                }
                else
                {
                    markerIds.Add(markerId);
                }
            }
        }

        /// <summary>
        /// returns new text for selection
        /// </summary>
        private static string UpdateSelection(string text, int startPos, int move, bool forward)
        {
            string[] chars = text.Split(' ');
            StringBuilder result = new StringBuilder();
            if (forward)
            {
                for (int i = 0; i < move; i++)
                {
                    result.Append(chars[startPos - i]);
                }
            }
            else
            {
                for (int i = move; i < 0; i--)
                {
                    result.Append(chars[startPos - i]);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Appends the token at index in the split wholeText to currentText, advances index, and
        /// returns 1. It returns -1 once index is past the last token or when wholeText is empty.
        /// wholeText is split again on every call, so callers reset index to 0 after shortening it.
        /// </summary>
        private static int GetNextWord(string wholeText, ref string currentText, ref int index)
        {
            int lengthBefore = currentText.Length;

            bool hasChanged = false;
            string[] wordsOfWholeText;
            wordsOfWholeText = wordsOfWholeText = SplitString(wholeText);
            string[] wordsOfCurrentText;

            if (currentText != "")
                wordsOfCurrentText = SplitString(currentText);
            else
                wordsOfCurrentText = new string[0];

            if (index >= 0 && wordsOfWholeText.Length > index)
            {
                if ((!currentText.EndsWith(" ") || !currentText.EndsWith("–"))
                || wordsOfWholeText[index] == "")
                {
                    // A space goes before the token only when currentText is non-empty and neither
                    // the token nor the previous token is the NonBreakingSpace constant. Empty
                    // tokens still get a leading space, which restores runs of spaces: "a  b"
                    // splits into "a","","b" and is rebuilt as "a", "a ", "a  b".
                    if (currentText != "" && wordsOfWholeText[index] != SFConstants.NonBreakingSpace &&
                        (index - 1 <= 0
                            || index - 1 > 0
                            && wordsOfWholeText.Length >= index - 1
                            && wordsOfWholeText[index - 1] != SFConstants.NonBreakingSpace
                            && wordsOfWholeText[index - 1] != " "))
                        currentText = currentText + " " + wordsOfWholeText[index];
                    else
                        currentText = currentText + wordsOfWholeText[index];
                }
                else currentText = currentText + wordsOfWholeText[index];
                // Index is advanced on every successful append, so successive calls walk the
                // tokens of wholeText in order.
                index = index + 1;
                hasChanged = true;
            }

            if (wholeText != "" && hasChanged)
                return 1;
            else if (wordsOfWholeText.Length > index && wordsOfWholeText[index].Equals(""))
                return 2; //new line
            return -1; //document is over
        }

        static Regex regexSplitString = new Regex("([\\x20\\xA0]|[^\\x20\\xA0]+)", RegexOptions.Compiled);
        private static string[] SplitString(string textToSplit)
        {
            List<string> result = new List<string>();

            List<string> spaceNBSpaceAndWords = new List<string>();

            foreach (Match m in regexSplitString.Matches(textToSplit))
            {
                //space or nbspace?
                var grpSpaceOrNBSpace = m.Groups[1];

                if (grpSpaceOrNBSpace.Success && grpSpaceOrNBSpace.Value == " ")
                    spaceNBSpaceAndWords.Add(string.Empty);
                else spaceNBSpaceAndWords.Add(m.Value);
            }

            char[] chars = textToSplit.ToArray();
            string tmpString = "";
            // Each space or NonBreakingSpace ends the current token, even when it is empty, and a
            // NonBreakingSpace is also kept as its own token. "a b" plus a NonBreakingSpace and
            // "c" gives "a","b",the NonBreakingSpace,"c", and a leading space yields an empty
            // first token.
            foreach (char c in chars)
            {
                if (c.ToString() == "" || c == ' ' || c.ToString() == SFConstants.NonBreakingSpace)
                {
                    result.Add(tmpString);
                    if (c.ToString() == SFConstants.NonBreakingSpace)
                        result.Add(SFConstants.NonBreakingSpace);
                    tmpString = "";
                }
                else tmpString = tmpString + c;
            }
            // A trailing space leaves no empty final token, so "a " splits into just "a".
            if (tmpString != "")
            {
                result.Add(tmpString);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Blank spans are not saved. The span is saved only when the validator finds no equal
        /// translation.
        /// </summary>
        private static void SaveSpan(SFSpan span, string langshort, XamlValidator validator)
        {
            if (!string.IsNullOrWhiteSpace(span.Text))
            {
                List<SFSpan> spans = new List<SFSpan>();
                spans.Add(span);
                int tmpTranslationSetId = -1;
                int tmpEqualSpanSetId = -1;
                int tmpStyleSetId = -1;
                int translationSetId, styleSetId;
                bool hasEqualStyleSet = false;
                List<SFSpan> translation;
                if (!validator.GetEqualTranslation(spans, tmpTranslationSetId, langshort, out translation, out translationSetId, out styleSetId))
                {
                    // When no equal translation exists but a matching style set id above 0 is
                    // reported, that style set is reused, and false is passed for the flag that is
                    // otherwise true.
                    if (styleSetId > 0)
                    {
                        hasEqualStyleSet = true;
                        tmpStyleSetId = styleSetId;
                    }
                    validator.SaveSpansInDatabase(spans, langshort, !hasEqualStyleSet, ref tmpTranslationSetId, ref tmpEqualSpanSetId, ref tmpStyleSetId);
                }
            }
        }

        /// <summary>
        /// Builds sentences from the span text word by word through GetNextWord, and emits a new
        /// span whenever a separator ends the current text and no blacklist entry covers it. The
        /// remaining text is emitted when the last word is reached. SegmentText cuts each emitted
        /// sentence from the front of wholeText.
        /// </summary>
        public static List<SFSpan> SplitSentences(SFSpan span, string[] seperators, string[] seperatorsWhiteSpace, string[] blacklist, string langshort, XamlValidator validator)
        {
            List<SFSpan> newSpans = new List<SFSpan>();

            string wholeText = span.Text;

            string subSentence = string.Empty;
            string seperator;

            int index = 0;

            // subSentence holds the sentence built so far, and index is the next token of the
            // current wholeText.
            int goOn = GetNextWord(wholeText, ref subSentence, ref index);
            while (goOn > 0 || subSentence != string.Empty && wholeText != "")
            {
                if (CheckForSeperator(subSentence, out seperator, seperatorsWhiteSpace,  seperators))
                {
                    // When a blacklist entry covers the separator, the next word is appended and
                    // the sentence continues, unless the whole remaining text is already selected.
                    if (FindBlackListEntry(subSentence, subSentence.LastIndexOf(seperator), seperator, blacklist) && wholeText != subSentence.TrimStart())
                    {

                        goOn = GetNextWord(wholeText, ref subSentence, ref index);
                        continue;//a blacklist entry was found
                    }

                    // nextText is the text extended by one more word, so the Replace calls below
                    // isolate just that word.
                    string tmpCurrentWord = subSentence;
                    var nextText = subSentence;
                    // A copy looks one word ahead without changing subSentence or index.
                    int lookAheadIndex = index;
                    GetNextWord(wholeText, ref nextText, ref lookAheadIndex);
                    string checkString = ".";
                    // The split is skipped only when the next word itself ends with a separator,
                    // or with a separator plus comma, and a blacklist entry in the extended text
                    // covers the last "." of the current text. Every other case splits here.
                    if (!(CheckForSeperator(nextText.Replace(subSentence, ""), checkString,seperatorsWhiteSpace, seperators)
                        || CheckForSeperatorFollowedByComma(nextText.Replace(subSentence, ""), checkString, seperators))
                        || !FindBlackListEntry(nextText, subSentence.LastIndexOf(checkString), checkString, blacklist))
                    {
                        // A leading space is dropped when wholeText begins with the rest of
                        // subSentence. That space is not part of wholeText, and removing it keeps
                        // the lengths aligned for the Remove in SegmentText.
                        if (subSentence.Length > 1 && subSentence.IndexOf(" ") == 0 && wholeText.Length >= subSentence.Length - 1 && subSentence.IndexOf(wholeText.Substring(0, subSentence.Length - 1)) == 1)
                            subSentence = subSentence.Remove(0, 1);
                        newSpans.Add(SegmentText(ref wholeText, ref subSentence, langshort, validator));

                        // wholeText has just lost the emitted sentence, so token numbering
                        // restarts at the new beginning.
                        index = 0;

                        // remove space for next span, since it is actually a part of point
                        if (tmpCurrentWord.EndsWith(".") && nextText.Replace(tmpCurrentWord, "").StartsWith(" "))
                        {
                            if (wholeText.StartsWith(" "))
                                wholeText = wholeText.Remove(0, 1);
                        }
                    }
                }
                else if (subSentence != string.Empty) //check if paragraph end reached and last span empty
                {
                    // A lookahead on copies tests whether any word is left. If none is, the
                    // collected text is emitted as the final sentence even though it lacks a
                    // separator.
                    var nextText = subSentence;
                    int nextIndex = index;
                    if (GetNextWord(wholeText, ref nextText, ref nextIndex) == -1)
                    {//last word of span always ends with seperator, since paragraph end reached
                        if (subSentence.Length > 1 && subSentence.IndexOf(" ") == 0 && wholeText.Length >= subSentence.Length - 1 && subSentence.IndexOf(wholeText.Substring(0, subSentence.Length - 1)) == 1)
                            subSentence = subSentence.Remove(0, 1);
                        newSpans.Add(SegmentText(ref wholeText, ref subSentence, langshort, validator));

                        index = 0;
                    }
                }

                // Once wholeText is used up, goOn is forced to -1 so the loop can end even though
                // a word was reported.
                goOn = GetNextWord(wholeText, ref subSentence, ref index);
                if (goOn > 0 && wholeText == "")
                    goOn = -1;
            }

            return newSpans;
        }

        /// <summary>
        /// Returns true, when <see cref="selectedText"/> ends with any of the given seperators.
        /// Ignores the tmpSeperator.
        /// </summary>
        /// <param name="selectedText">Text to inspect.</param>
        /// <param name="tmpSeperator">The seperator which should be ignored.</param>
        /// <returns>True, when <see cref="selectedText"/> ends with any of the given seperators.</returns>
        private static bool CheckForSeperator(string selectedText, string tmpSeperator, string[] seperatorsWhiteSpace, string[] seperators)
        {
            string _unusedOut;
            return CheckForSeperator(selectedText, out _unusedOut, seperatorsWhiteSpace, seperators);
        }

        /// <summary>
        /// Each separator gets a comma appended, for example "." becomes ".,", so a word such as
        /// "etc.," is still seen as ending in a separator.
        /// </summary>
        private static bool CheckForSeperatorFollowedByComma(string selectedText, string seperator, string[] seperators)
        {
            string selTxtTrimmed = selectedText.TrimEnd();
            string[] sepsCommaFoll = new string[seperators.Length];
            for (int i = 0; i < seperators.Length; i++)
            {
                sepsCommaFoll[i] = seperators[i] + ",";
            }

            return selTxtTrimmed.EndsWith(out seperator, sepsCommaFoll);
        }

        /// <summary>
        /// Removes currentText.Length characters from the front of wholeText, so wholeText must
        /// start with the emitted text. String.Remove throws if the text is longer than wholeText.
        /// </summary>
        private static SFSpan SegmentText(ref string wholeText, ref string currentText, string langshort, XamlValidator validator)
        {
            SFSpan newSpan = new SFSpan();
            newSpan.Text = currentText;

            wholeText = wholeText.Remove(0, currentText.Length);
            currentText = string.Empty;

            return newSpan;
        }

        /// <summary>
        /// returns true if any blacklist entry was found on seperatorIndex including the seperator itself
        /// </summary>
        /// <param name="seperatorIndex">char postion of seperator</param>
        public static bool FindBlackListEntry(string textToCheck, int seperatorIndex, string seperator, string[] blacklist)
        {
            Regex regexPartOfBlkLst;
            Match mtchPartOfBlkLst;

            int tmpBlackListLength = 0;

            int searchOffset;

            // Every occurrence of every entry is tried, and an occurrence counts only when it
            // spans seperatorIndex. With text " e.g. x", entry " e.g." at 0 with length 5,
            // separator "." at 4, and the character after the entry a space, the result is true.
            foreach (var entry in blacklist)
            {
                int entryIndex = -1;
                searchOffset = 0;

                do
                {
                    tmpBlackListLength = 0;

                    // Entries containing \d go through a cached regex that matches any digits in
                    // that place, so the match length can vary.
                    if (entry.Contains(@"\d"))
                    {
                        if (!blacklistRegexDict.ContainsKey(entry))
                        {
                            blacklistRegexDict.Add(entry, GetDecimalRegex(entry, false));
                        }

                        regexPartOfBlkLst = blacklistRegexDict[entry];

                        mtchPartOfBlkLst = regexPartOfBlkLst.Match(textToCheck, searchOffset);

                        if (mtchPartOfBlkLst.Success)
                        {
                            entryIndex = mtchPartOfBlkLst.Index;
                            tmpBlackListLength = mtchPartOfBlkLst.Value.Length;
                        }
                        else
                        {
                            entryIndex = -1;
                        }
                    }
                    else
                    {
                        entryIndex = textToCheck.IndexOf(entry, searchOffset);
                        if (entryIndex == -1)
                        {
                            // The entries start with a prefix character, so removing it and
                            // prepending "(" also finds the entry right after an opening bracket.
                            entryIndex = textToCheck.IndexOf("(" + entry.Remove(0, 1), searchOffset); //special case, if seperator is "("
                        }

                        if (entryIndex >= 0)
                        {
                            tmpBlackListLength = entry.Length;
                        }
                    }

                    // The occurrence must start at or before the separator and reach at least to
                    // it: entryIndex <= seperatorIndex <= entryIndex + length.
                    if (entryIndex >= 0 && entryIndex <= seperatorIndex && entryIndex + tmpBlackListLength >= seperatorIndex)
                    {
                        // When the entry runs to the end of the text, the length is cut by one so
                        // the separator comparison below can still fit inside the text.
                        if (textToCheck.Length < entryIndex + tmpBlackListLength + seperator.Length)
                        {
                            tmpBlackListLength--;
                        }
                        // The occurrence counts when the characters after it are not the separator
                        // again, or when the entry itself ends with the separator. Together with
                        // the bounds checks, this keeps Substring inside the text.
                        if (textToCheck.Length >= entryIndex + tmpBlackListLength + seperator.Length
                            && textToCheck.Length >= seperator.Length
                            && (textToCheck.Substring(entryIndex + tmpBlackListLength, seperator.Length) != seperator || entry.EndsWith(seperator)))
                        {
                            return true;
                        }
                    }
                    // The search restarts one character after the current hit, so overlapping and
                    // later occurrences are found. When there is no hit the do-while ends.
                    searchOffset = entryIndex + 1;
                } while (entryIndex >= 0);
            }

            return false;
        }

        private bool BlackListEntryFound(DocumentPosition seperatorPosition, RadDocument document, string seperator)
        {
            DocumentPosition start = new DocumentPosition(seperatorPosition);
            DocumentPosition end = new DocumentPosition(seperatorPosition);

            DocumentPosition startOfPara = new DocumentPosition(seperatorPosition);
            startOfPara.MoveToFirstPositionInParagraph();

            DocumentPosition endOfPara = new DocumentPosition(seperatorPosition);
            endOfPara.MoveToLastPositionInParagraph();

            DocumentSelection blackListSel = new DocumentSelection(document);

            string wordsToSelect = string.Empty;

            // Grows a window around the separator position. The first maxBlackListWordCount+1
            // steps extend the start back one word each, and the next maxBlackListWordCount+1
            // steps extend the end forward, testing the blacklist after every step. A count of 2
            // gives six steps, three back and three forward.
            int tmpIndex = 0;
            //loop through words till end of paragraph reached
            for (int i = 0; i < (maxBlackListWordCount + 1) * 2; i++)
            {
                #region get and set new words for selection
                // Only backward steps recompute tmpIndex. Forward steps add text after the
                // separator, so its position inside wordsToSelect stays the same.
                if (i < maxBlackListWordCount + 1)
                {
                    if (start.MoveToPreviousWordStart() && start >= startOfPara)
                    {
                        wordsToSelect = UpdateSelection(blackListSel, start, end);
                        // A leading space is added so prefixed entries such as " e.g." match at
                        // the very start of the window.
                        if (!wordsToSelect.StartsWith(" "))
                        {
                            wordsToSelect = " " + wordsToSelect;
                        }
                        tmpIndex = wordsToSelect.LastIndexOf(seperator);
                    }
                }
                // Forward steps move only the end of the selection, keeping the start already
                // reached by the backward steps.
                if (i >= maxBlackListWordCount + 1)
                {
                    if (end.MoveToNextWordStart() && end <= endOfPara)
                    {
                        wordsToSelect = UpdateSelection(blackListSel, end);
                        if (!wordsToSelect.StartsWith(" "))
                        {
                            wordsToSelect = " " + wordsToSelect;
                        }
                    }
                }
                #endregion

                // The check runs even when a move failed, and then reuses the previous window
                // text.
                if (FindBlackListEntry(wordsToSelect, tmpIndex, seperator, blacklist))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// \d is swapped for a tilde marker before Regex.Escape, which would otherwise escape the
        /// backslash. The marker is then turned into \d+. "No.\d" becomes "No\.\d+" and matches
        /// "No.12", and mustEndWith anchors the pattern at the end.
        /// </summary>
        public static Regex GetDecimalRegex(string value, bool mustEndWith)
        {
            string regexString = Regex.Escape(value.Replace(@"\d", "~~~~~~~~~~~~~~~~~~~"));
            regexString = regexString.Replace("~~~~~~~~~~~~~~~~~~~", @"\d+");
            if (mustEndWith)
            {
                regexString += "$";
            }
            return new Regex(regexString, RegexOptions.Compiled);
        }

        /// <summary>
        /// Rebuilds hyperlink ranges from the HyperlinkUrl stored in span tags, one paragraph at a
        /// time. Each run of adjacent spans with the same url becomes one range, so spans A(u1),
        /// B(u1), C(none), D(u2) give ranges A..B and D..D.
        /// </summary>
        public static void RestoreHyperlinkRanges(RadDocument doc)
        {
            var urlComparer = new SFSpanTagUrlComparer();
            foreach (var para in doc.EnumerateChildrenOfType<Paragraph>())
            {
                var spans = para.EnumerateChildrenOfType<Span>().ToArray();
                string url = null;
                Span startSpan = null;

                for (int i = 0; i < spans.Length; i++)
                {
                    var tag = new SFSpanTag(spans[i].Tag);
                    // A range is closed at the previous span as soon as the url changes, including
                    // when it changes to none.
                    if (startSpan != null && url != null && tag.HyperlinkUrl != url)
                    {
                        AddHyperlinkRange(para, url, startSpan, spans[i - 1]);
                        url = null;
                        startSpan = null;
                    }

                    // This runs after a close on the same span, so a span carrying a new url
                    // immediately opens the next range.
                    if (startSpan == null && tag.HyperlinkUrl != null && url != tag.HyperlinkUrl)
                    {
                        url = tag.HyperlinkUrl;
                        startSpan = spans[i];
                    }

                }
                // A range still open at the paragraph's end closes at its last span.
                if (startSpan != null)
                {
                    AddHyperlinkRange(para, url, startSpan, spans.Last());
                }

            }
        }

        /// <summary>
        /// Nothing happens when container is null. Otherwise paragraphs are grouped by the DOCX
        /// comment id in their tags, and each group of adjacent paragraphs with the same id gets
        /// one variant range.
        /// </summary>
        public static void RestoreVariantRanges(RadDocument doc, DOCXContainer container)
        {
            RadDocumentEditor editor = new RadDocumentEditor(doc);
            if (container != null)
            {
                string lastCommentId = null;
                var targetParagraphs = new List<Paragraph>();

                foreach (var para in doc.EnumerateChildrenOfType<Paragraph>().ToList())
                {
                    var paragraphTag = new SFParagraphTag(para.Tag);
                    var commentId = paragraphTag.DOCXCommentId;

                    // A change of id, including a change to none, flushes the collected group.
                    // P1(c1), P2(c1), P3(none), P4(c2) gives groups [P1,P2] and [P4].
                    if (commentId != lastCommentId && targetParagraphs.Count > 0)
                    {
                        RestoreVariantRangeSingle(container, targetParagraphs);
                    }

                    lastCommentId = commentId;

                    // Paragraphs without a comment id are never collected, so they fall outside
                    // every range.
                    if (commentId != null)
                    {
                        targetParagraphs.Add(para);
                    }
                }

                // The last group is flushed after the loop, because no following id change
                // triggers it.
                if (targetParagraphs.Count > 0)
                {
                    RestoreVariantRangeSingle(container, targetParagraphs);
                }
            }

        }

        /// <summary>
        /// The comment id comes from the first paragraph. The group is expected to share one id, as
        /// RestoreVariantRanges builds it.
        /// </summary>
        private static void RestoreVariantRangeSingle(DOCXContainer container, List<Paragraph> targetParagraphs)
        {
            String commentId = new SFParagraphTag(targetParagraphs.First().Tag).DOCXCommentId;
            DOCXVariantAssignment assignment = container.DocumentVariantAssignment.GetAssignmentByCommentId(commentId);
            if (assignment != null)
            {
                VariantRangeStart.AddNewRangeToParagraph(targetParagraphs, assignment, commentId);
            }
            // The list is cleared whether or not an assignment was found, because the caller keeps
            // reusing this list to collect the next group.
            targetParagraphs.Clear();
        }

        /// <summary>
        /// Does the reverse of RestoreHyperlinkRanges: each span after a hyperlink start receives
        /// the range's url in its tag, until the next start or end marker. Spans that already have
        /// a url keep it. Only siblings in the start's parent are visited, so spans after a
        /// paragraph break are not tagged.
        /// </summary>
        public static void CopyHyperlinkRangesToTags(RadDocument doc)
        {
            var ranges = doc.EnumerateChildrenOfType<HyperlinkRangeStart>().ToArray();

            foreach (var range in ranges)
            {
                DocumentElement sibling = range;
                // The walk stops at the next start as well as at an end, so spans are tagged only
                // by the range nearest before them.
                while ((sibling = sibling.NextSibling) != null)
                {
                    if (sibling is HyperlinkRangeEnd || sibling is HyperlinkRangeStart)
                    {
                        break;
                    }

                    if (sibling is Span)
                    {
                        var span = (sibling as Span);
                        SFSpanTag tag = new SFSpanTag(span.Tag);
                        if (string.IsNullOrEmpty(tag.HyperlinkUrl))
                        {
                            tag.HyperlinkUrl = range.HyperlinkInfo.NavigateUri;
                            span.Tag = tag.ToString();
                        }
                    }
                }
            }

        }

        /// <summary>
        /// The start is placed before the first span and the end after the last one, with the url
        /// set on the start marker.
        /// </summary>
        private static void AddHyperlinkRange(Paragraph para, string hyperlink, Span firstHyperlinkSpan, Span lastHyperlinkSpan)
        {
            HyperlinkRangeEnd endRange = new HyperlinkRangeEnd();
            // The start is created from the end marker, so both are paired before either is
            // inserted.
            HyperlinkRangeStart startRange = (HyperlinkRangeStart)endRange.CreatePairedStart();
            startRange.HyperlinkInfo = new HyperlinkInfo();
            startRange.HyperlinkInfo.NavigateUri = hyperlink;
            para.Children.AddBefore(firstHyperlinkSpan, startRange);
            para.Children.AddAfter(lastHyperlinkSpan, endRange);
            // When the end marker, or anything else that is not a span, is now the paragraph's
            // last child, an empty span is appended after it.
            DocumentElement element = para.Children.Last();
            if (!(element is Span))
            {
                // this is part of a workaround: if the last span of a paragraph is a hyperlink span, Telerik will lose the HyperlinkInfo
                para.Children.AddAfter(element, new Span(String.Empty));
            }
        }     
    }
}
