/*
 * Wraps a paragraph style range element of a story and, depending on whether its container imports
 * or exports, builds a dictionary of break objects keyed by break id. On import, neighbouring
 * character style ranges with matching style are merged and numbered from 1, and elements carrying
 * the SFRemove attribute are detached. Contents and Br elements are then grouped under breaks and
 * those breaks are numbered. On export, the paragraph id is read, ranges are split at breaks and
 * images, and breaks that already carry an id are collected. AppendXaml walks the break
 * dictionary, and ReplaceContent routes incoming span data to the break whose id the tag names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace SingleFeeder
{
    internal class IDMLParagraphStyleRange : IDMLElement
    {
        public IDMLStory Story
        {
            get; private set;
        }

        public int ID
        {
            get; private set;
        }

        public bool IsValid
        {
            get; private set;
        }

        /// <summary>
        /// Merged ranges that received an id on import; GetCharacterStyleImport searches this list
        /// by that id.
        /// </summary>
        private List<IDMLCharacterStyleRange> characterStyleRangesImport = new List<IDMLCharacterStyleRange>();

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so every break id added here must be distinct
        /// within the paragraph.
        /// </summary>
        private Dictionary<int, IDMLBr> breaks = new Dictionary<int, IDMLBr>();

        public IDMLParagraphStyleRange(XmlElement element, IDMLStory story, IDMLContainer container)
            : base(element, container)
        {
            Story = story;
            // If any Content holds a processing instruction, no id or breaks are built, so a later
            // ReplaceContent call throws for every tag.
            bool isValid;
            IEnumerable<XmlElement> characterStyles = ValidateCharacterStyles(out isValid);
            IsValid = isValid;
            if (isValid)
            {
                if (container.IsImport)
                {
                    // Order matters: ranges must carry their ids before
                    // AssignCharacterStylesToBreaks reads the parent SFId and looks ranges up
                    // through GetCharacterStyleImport.
                    MergeCharacterStyleRangesAndApplyIds(characterStyles);
                    List<IDMLBr> allBreaks = AssignCharacterStylesToBreaks();
                    ApplyBreakIds(allBreaks);
                }
                else if (container.IsExport)
                {
                    ID = DetectSFId();
                    SeperateCharacterStyleRanges();
                    BuildExportCharacterStylesAndBreaks();
                }
            }
        }

        private IEnumerable<XmlElement> ValidateCharacterStyles(out bool isValid)
        {
            IEnumerable<XmlElement> characterStyles = element.SelectNodes<XmlElement>(IDMLElementName.CharacterStyleRange);
            // The paragraph is valid only when no Content under any CharacterStyleRange has an XML
            // processing instruction child; a paragraph with no ranges is valid because the count
            // is 0.
            isValid = characterStyles.SelectMany(characterStyle => characterStyle.SelectNodes<XmlElement>(IDMLElementName.Content))
                                                .SelectMany(content => content.ChildNodes.OfType<XmlProcessingInstruction>()).Count() == 0;
            return characterStyles;
        }

        public void ApplyId(int id)
        {
            ID = ApplySFId(id);
        }

        private void MergeCharacterStyleRangesAndApplyIds(IEnumerable<XmlElement> characterStyles)
        {
            List<IDMLCharacterStyleRange> characterStyleRanges = new List<IDMLCharacterStyleRange>();
            IDMLCharacterStyleRange current = null;
            foreach (XmlElement characterStyle in characterStyles)
            {
                // A new range starts when the style differs from the current one. For styles A, A,
                // B this yields two ranges, and the second A's text is merged into the first.
                if (current == null || !current.CompareStyleOfElement(characterStyle))
                {
                    current = new IDMLCharacterStyleRange(characterStyle, container, this);
                    characterStyleRanges.Add(current);
                }
                // Skips the element that just created current so its text is not merged into
                // itself.
                if (!current.ElementEquals(characterStyle))
                {
                    current.MergeTextOfOtherStyle(characterStyle);
                }
            }

            // Removal happens after the merge loop rather than inside it, while the character
            // style elements are still being enumerated.
            List<XmlElement> removeCharacterStyles = element.SelectNodes<XmlElement>(String.Format("{0}[@{1}]", IDMLElementName.CharacterStyleRange, IDMLAttributeName.SFRemove.Xmlns(IDMLNamespace.xml))).ToList();
            removeCharacterStyles.ForEach(elem => element.RemoveChild(elem));
            int id = 1;
            // Only ranges with content or an image or frame are numbered, consecutively from 1.
            // For ranges [text, empty, image] the ids are 1 and 2, and the empty range never
            // enters the import list.
            foreach (IDMLCharacterStyleRange range in characterStyleRanges.Where(range => range.HasContent || range.HasImageOrFrame))
            {
                range.ApplyId(id);
                AddToImportList(range);
                id++;
                range.ClearReturnCharacters();
            }
        }

        private void AddToImportList(IDMLCharacterStyleRange characterStyle)
        {
            characterStyleRangesImport.Add(characterStyle);
        }

        private void AddToDictionary(IDMLBr br)
        {
            breaks.Add(br.ID, br);
        }

        private List<IDMLBr> AssignCharacterStylesToBreaks()
        {
            List<IDMLBr> allBreaks = new List<IDMLBr>();
            IDMLBr currentBreak = null;
            IDMLCharacterStyleRange currentParentCharacterStyle = null;
            int currentParentCharacterStyleRangeId = -1;

            // Visits the text children of every character style range in document order, mixing
            // Content and Br elements.
            foreach (XmlElement contentOrBreak in this.element.SelectNodes<XmlElement>(IDMLElementName.CharacterStyleRange, IDMLCharacterStyleRange.textElementNames.GetMultiElementNameStatement()))
            {
                int parentCharacterRangeId = GetParentCharacterRangeId(contentOrBreak);
                // The range lookup runs only when the parent id changes. A parent id of 0 or less
                // gives no range, so that content is attached to no break.
                if (currentParentCharacterStyleRangeId != parentCharacterRangeId)
                {
                    if (parentCharacterRangeId > 0)
                    {
                        currentParentCharacterStyle = GetCharacterStyleImport(parentCharacterRangeId);
                    }
                    else
                    {
                        currentParentCharacterStyle = null;
                    }
                    currentParentCharacterStyleRangeId = parentCharacterRangeId;
                }
                // Each Br opens a new break. Content before the first Br gets a break with no
                // element of its own.
                if (contentOrBreak.HasName(IDMLElementName.Br))
                {
                    currentBreak = new IDMLBr(contentOrBreak, container, this, parentCharacterRangeId);
                    allBreaks.Add(currentBreak);
                }
                else if (currentParentCharacterStyle != null)
                {
                    if (currentBreak == null)
                    {
                        currentBreak = new IDMLBr(null, container, this, parentCharacterRangeId);
                        allBreaks.Add(currentBreak);
                    }
                    currentBreak.RegisterCharacterStyleRange(currentParentCharacterStyle);
                }
            }

            // Iterates over a copy because breaks for which ProcessOnImagesOnly returns true are
            // removed from allBreaks during the loop.
            foreach (IDMLBr br in allBreaks.ToList())
            {
                if (br.ProcessOnImagesOnly())
                {
                    allBreaks.Remove(br);
                }
            }
            return allBreaks;
        }

        private IDMLCharacterStyleRangeIdentifier GetParentCharacterRangeIdentifier(XmlElement contentOrBreak)
        {
            // ... CharacterStyleRange/Content|Br
            return new IDMLCharacterStyleRangeIdentifier((XmlElement)contentOrBreak.ParentNode, container);
        }

        private static int GetParentCharacterRangeId(XmlElement contentOrBreak)
        {
            return GetParentIdValue(contentOrBreak, IDMLAttributeName.SFId);
        }

        private static int GetParentIdValue(XmlElement contentOrBreak, IDMLAttributeName attributeName)
        {
            // The ".." path reads the SFId attribute of the enclosing character style range, not
            // of the Content or Br itself.
            int id = contentOrBreak.GetAttributeIntValue("..", attributeName.Xmlns(IDMLNamespace.xml));
            return id;
        }

        private void ApplyBreakIds(List<IDMLBr> allBreaks)
        {
            // Break ids start at 1, and empty or single breaks use none. For [filled, empty,
            // single, filled] the ids are 1 and 2, and the single break is left out of the
            // dictionary.
            int id = 0;
            foreach (IDMLBr br in allBreaks)
            {
                if (!br.IsEmpty && !br.IsSingle)
                {
                    br.ApplyId(++id);
                }
                if (!br.IsSingle)
                {
                    AddToDictionary(br);
                }
            }
        }

        #region breaks and styles for export

        private void SeperateCharacterStyleRanges()
        {
            // id is passed by ref so numbering continues across all ranges of the paragraph.
            int id = 0;
            foreach (XmlElement range in element.SelectNodes<XmlElement>(IDMLElementName.CharacterStyleRange))
            {
                new IDMLCharacterStyleRange(range, container, this).SeperateByBreaksAndImages(ref id);
            }
        }

        private void BuildExportCharacterStylesAndBreaks()
        {
            IDMLCharacterStyleRangeIdentifier prevIdentifier = null;
            foreach (XmlElement contentOrBreak in element.SelectNodes<XmlElement>(IDMLElementName.CharacterStyleRange, IDMLCharacterStyleRange.textElementNames.GetMultiElementNameStatement()))
            {
                IDMLCharacterStyleRange parent = new IDMLCharacterStyleRange((XmlElement)contentOrBreak.ParentNode, container, this);
                IDMLCharacterStyleRangeIdentifier currentIdentifier = parent.Identifier;
                if (!currentIdentifier.IsEmpty)
                {
                    if (contentOrBreak.HasName(IDMLElementName.Br))
                    {
                        IDMLBr br = new IDMLBr(contentOrBreak, container, this, currentIdentifier.ID);
                        // Only a Br with a positive id is registered, and its range is flagged as
                        // holding one.
                        if (br.ID > 0)
                        {
                            AddToDictionary(br);
                            parent.HasBreakWithId = true;
                        }
                    }
                    else if (contentOrBreak.HasName(IDMLElementName.Content) || contentOrBreak.HasName(IDMLElementName.TextFrame))
                    {
                        // Content or a text frame seen before any registered break creates a key-0
                        // break with no element, which matches an empty tag id in ReplaceContent.
                        if (breaks.Count == 0)
                        {
                            breaks.Add(0, new IDMLBr(null, container, this, currentIdentifier.ID));
                        }
                    }

                    // The range is handed to the last break in the dictionary only when the
                    // identifier changes, so consecutive children of the same range assign it
                    // once.
                    if (breaks.Count > 0 && !currentIdentifier.Equals(prevIdentifier))
                    {
                        if (!currentIdentifier.IsEmpty)
                        {
                            breaks.Last().Value.AssignExportCharacterStyle(parent);
                        }
                        prevIdentifier = currentIdentifier;
                    }
                }
            }
        }

        #endregion

        public void AppendXaml(IDMLXamlConverter converter)
        {
            converter.NextParagraph(this);
            foreach (IDMLBr br in breaks.Values)
            {
                br.AppendXaml(converter);
            }
        }

        internal void ReplaceContent(Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>> spanDataForParagraph)
        {
            foreach (var spanData in spanDataForParagraph)
            {
                SFParagraphTag tag = spanData.Key;
                List<KeyValuePair<int, List<SFSpan>>> characterData = spanData.Value;

                int breakID = 0;
                // An empty break id selects break 0, and a non-numeric one is logged and raises
                // IDMLException.
                if (!String.IsNullOrEmpty(tag.IDMLBreakId) && !Int32.TryParse(tag.IDMLBreakId, out breakID))
                {
                    Console.WriteLine("Invalid SFParagraphTag: {0}", tag);
                    throw new IDMLException();
                }
                if (!breaks.ContainsKey(breakID))
                {
                    Console.WriteLine("ParagraphStyleRange has no break with index {0}. Story: {1}, Paragraph {2}", breakID, Story.ID, ID);
                    throw new IDMLException();
                }
                breaks[breakID].ReplaceContent(tag, characterData);
            }
        }

        internal IDMLCharacterStyleRange GetCharacterStyleImport(int characterStyleId)
        {
            // Returns null when no imported range has that id.
            return characterStyleRangesImport.FirstOrDefault(characterStyle => characterStyle.ID == characterStyleId);
        }

        internal void RemoveCharacterStyle(XmlElement element)
        {
            this.element.RemoveChild(element);
        }
    }
}
