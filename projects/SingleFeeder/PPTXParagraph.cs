/*
 * Wraps one drawing paragraph of a slide and builds a PPTXRun for each of its direct Run children
 * when it is constructed. The paragraph id is read from an extended attribute and kept only if the
 * slide accepts it. If no id is kept, ApplyMissingParagraphId can take a new one from the slide
 * and flag the container. AppendXaml writes an opening paragraph element through the container,
 * then each run's XAML, then the closing tag. ReplaceWithTranslation keeps only the first run and
 * rebuilds the paragraph text from the translation spans, starting at that run and chaining new
 * runs after it.
 */
using System.Collections.Generic;
using System.Linq;

namespace SingleFeeder
{
    class PPTXParagraph<TSlide>
        where TSlide : DocumentFormat.OpenXml.OpenXmlPartRootElement
    {
        /// <summary>
        /// Name of the extended attribute that holds the paragraph id in the slide XML.
        /// </summary>
        private const string paragraphIdKey = "SFParaId";

        public DocumentFormat.OpenXml.Drawing.Paragraph paragraph;

        private PPTXSlide<TSlide> slide;
        private PPTXContainer container;
        private List<PPTXRun<TSlide>> runs;

        public bool HasContent { get; private set; }
        public string ParagraphId { get; private set; }

        public PPTXParagraph(DocumentFormat.OpenXml.Drawing.Paragraph paragraph, PPTXSlide<TSlide> slide, PPTXContainer container)
        {
            this.paragraph = paragraph;
            this.slide = slide;
            this.container = container;

            // The assignment inside the condition reads the attribute. An id that is missing,
            // empty or rejected by the slide's ValidateParagraphId is cleared to null, so
            // ApplyMissingParagraphId will replace it.
            if (string.IsNullOrEmpty(ParagraphId = paragraph.GetExtendedXmlAttribute(paragraphIdKey))
                || !slide.ValidateParagraphId(ParagraphId))
            {
                ParagraphId = null;
            }

            GetAllRuns();
        }

        private void GetAllRuns()
        {
            // Only direct Run children are wrapped, so a paragraph holding only breaks has an
            // empty list and HasContent is false.
            runs = paragraph.ChildElements.OfType<DocumentFormat.OpenXml.Drawing.Run>()
                .Select((run) => new PPTXRun<TSlide>(run, this, slide, container)).ToList();
            HasContent = runs.Count > 0;
        }

        /// <summary>
        /// For pptx file import only - adds missing paragraph id to the paragraph element
        /// </summary>
        /// <returns></returns>
        internal bool ApplyMissingParagraphId()
        {
            if (string.IsNullOrEmpty(ParagraphId))
            {
                var newId = slide.GetNewParagraphId();
                // The assignment in the argument also stores the new id in ParagraphId. The
                // container flag records that the XML now has an added attribute.
                paragraph.SetAttribute(paragraphIdKey, ParagraphId = newId.ToString());
                container.ParagraphIdsAdded = true;
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Append paragraph content to the holder XAML.
        /// </summary>
        internal void AppendXaml()
        {
            // The tag identifies this paragraph by the slide relationship id and the paragraph id.
            // ParagraphId is null here if the stored id was invalid and ApplyMissingParagraphId
            // has not run.
            var tag = new SFParagraphTag()
            {
                PPTXSlideId = slide.RelationshipId,
                PPTXParagraphId = ParagraphId,
            };
            SFParagraph sfPara = new SFParagraph(tag);
            container.AppendParagraphXamlStart(sfPara);

            foreach (var run in runs)
            {
                run.AppendXaml();
            }

            container.AppendXaml("</t:Paragraph>");
        }

        /// <summary>
        /// Replace multiple runs with a single run containing all the texts and formatting of the translation.
        /// </summary>
        /// <param name="spans">Dictionary where key is translation Id and value is a list of <see cref="SFSpan">SFSpans</see> of this translation.</param>
        internal void ReplaceWithTranslation(List<KeyValuePair<int, List<SFSpan>>> spans)
        {
            RemoveRunsExceptAnchor();

            // A paragraph that had no runs still has an empty list after trimming, so no
            // translation text is written into it.
            if (runs.Count == 1) //safeguard
            {
                var run = runs[0];
                // The first span reuses the anchor run, and each later span gets a new run
                // inserted after the current one. When ApplySpan splits text at breaks, its last
                // follower becomes the current run, which keeps the text in order. Example: for
                // spans A and B, where A contains one break, A fills the anchor plus one follower
                // and B goes into a new run after that follower.
                var useSameRun = true;

                foreach (var translation in spans)
                {
                    var id = translation.Key;

                    foreach (var span in translation.Value)
                    {
                        if (!useSameRun)
                        {
                            run = new PPTXRun<TSlide>(run);
                        }
                        else
                        {
                            useSameRun = false;
                        }
                        var followingRuns = run.ApplySpan(span, id);
                        if (followingRuns.Count > 0)
                        {
                            run = followingRuns.Last();
                        }
                    }
                }
            }
        }

        private void RemoveRunsExceptAnchor()
        {
            // The first run stays as the anchor. Every other run is removed from the XML together
            // with the breaks it owns, then trimmed from the list, so at most one entry remains.
            var isAnchor = true;

            foreach (var run in runs)
            {
                if (!isAnchor)
                {
                    run.Remove();
                }
                else
                {
                    isAnchor = false;
                }
            }

            if (runs.Count > 1)
            {
                runs.RemoveRange(1, runs.Count - 1);
            }
        }
    }
}
