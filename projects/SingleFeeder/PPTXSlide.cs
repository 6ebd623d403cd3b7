/*
 * Wraps a presentation part's root element and indexes its text paragraphs so that translated
 * spans can be written back into them. The non-generic base class lets slides of different root
 * types be held together and called through ReplaceWithTranslation, which does nothing there. The
 * generic class scans the root once in its constructor and keeps each paragraph that has content
 * under its ParagraphId. It also keeps a set of paragraph ids so that newly issued ids do not
 * collide with recorded ones. Translations are later routed by matching a tag's slide id to
 * RelationshipId and its paragraph id to a dictionary key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Drawing.Charts;

namespace SingleFeeder
{
    /// <summary>
    /// Represents a slide itself with all of its content.
    /// </summary>
    class PPTXSlide
    {
        /// <summary>
        /// Default does nothing; only the generic subclass overrides it.
        /// </summary>
        public virtual void ReplaceWithTranslation(Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>> spans) { }

        public PPTXSlide() { }
    }

    class PPTXSlide<TSlide> : PPTXSlide where TSlide : OpenXmlPartRootElement
    {
        #region Fields

        private TSlide slide;
        private PPTXContainer container;
        private string relationshipId;
        private Dictionary<string, PPTXParagraph<TSlide>> allParagraphs;

        private HashSet<int> paragraphIds = new HashSet<int>();
        private int lastParagraphId = 0;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the identifier of the slide in the relationship dictionary of its parent.
        /// </summary>
        public string RelationshipId
        {
            get { return relationshipId; }
            private set { relationshipId = value; }
        }

        public Dictionary<string, PPTXParagraph<TSlide>> AllParagraphs
        {
            get { return allParagraphs; }
            private set { allParagraphs = value; }
        }

        public bool HasContent { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Only the six listed root element types are processed. For any other type every field
        /// stays unset, so AllParagraphs and RelationshipId remain null.
        /// </summary>
        public PPTXSlide(TSlide slide, string relationshipId, PPTXContainer container, string parentRelationshipId = null)
        {
            if (slide is DocumentFormat.OpenXml.Presentation.Slide || slide is DocumentFormat.OpenXml.Presentation.SlideMaster || slide is DocumentFormat.OpenXml.Presentation.SlideLayout
                || slide is DocumentFormat.OpenXml.Drawing.Diagrams.DataModelRoot || slide is ChartSpace || slide is UserShapes)
            {
                this.slide = slide;
                // Prefixing the parent's id keeps the ids of nested parts distinct. A null parent
                // id concatenates as empty, so a top-level slide's id is just its own relationship
                // id.
                this.RelationshipId = parentRelationshipId + relationshipId;
                this.container = container;

                GetAllParagraphs();
            }
        }

        #endregion

        #region Private

        private void GetAllParagraphs()
        {
            // Every wrapper is constructed before any missing paragraph id is applied below.
            List<PPTXParagraph<TSlide>> allParas = slide.Descendants<Paragraph>()
                .Select(paragraph => new PPTXParagraph<TSlide>(paragraph, this, container)).ToList();

            AllParagraphs = new Dictionary<string, PPTXParagraph<TSlide>>();
            foreach (PPTXParagraph<TSlide> paragraph in allParas)
            {
                paragraph.ApplyMissingParagraphId();

                // Paragraphs without content are neither indexed nor converted to XAML. If no
                // paragraph has content, HasContent stays false.
                if (paragraph.HasContent)
                {
                    HasContent = true;
                    // Dictionary.Add throws if two paragraphs with content report the same
                    // ParagraphId.
                    AllParagraphs.Add(paragraph.ParagraphId, paragraph);

                    paragraph.AppendXaml();
                }
            }
        }

        #endregion

        /// <summary>
        /// Accepts an id only if it parses as an integer and has not been recorded yet. An accepted
        /// id is recorded and may raise lastParagraphId, so a second call with the same string
        /// returns false.
        /// </summary>
        public bool ValidateParagraphId(string paragraphIdString)
        {
            int paragraphId;
            if (int.TryParse(paragraphIdString, out paragraphId) && !paragraphIds.Contains(paragraphId))
            {
                paragraphIds.Add(paragraphId);
                lastParagraphId = Math.Max(lastParagraphId, paragraphIds.Max());

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns one more than the highest id seen so far. For example, after "3" and "7" are
        /// validated it returns 8, then 9.
        /// </summary>
        internal int GetNewParagraphId()
        {
            int paragraphId = ++lastParagraphId;
            paragraphIds.Add(paragraphId);
            
            return paragraphId;
        }

        public override void ReplaceWithTranslation(Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>> spans)
        {
            foreach (SFParagraphTag pptxParagraphTag in spans.Keys)
            {
                // Tags for other slides are skipped. Paragraph ids not indexed here, such as empty
                // paragraphs or unknown ids, are ignored.
                if (pptxParagraphTag.PPTXSlideId == RelationshipId)
                {
                    if (AllParagraphs.ContainsKey(pptxParagraphTag.PPTXParagraphId))
                    {
                        AllParagraphs[pptxParagraphTag.PPTXParagraphId].ReplaceWithTranslation(spans[pptxParagraphTag]);
                    }
                }
            }
        }
    }
}
