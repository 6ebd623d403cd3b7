/*
 * Wraps one IDML CharacterStyleRange element of a paragraph and carries out the feeder's edits on
 * it. Style comparison ignores several typographic attributes, the SF id and remove markers and
 * the Leading property. Ranges that differ only in those compare as equal, so the text of one can
 * be merged into another and the emptied source flagged for removal. AppendXaml walks the text
 * children with a cursor kept between calls, so a range cut at a Br resumes where it stopped.
 * SeperateByBreaksAndImages splits a range into text-free copies at identified breaks, groups and
 * text frames, tagging each copy with an identifier. A temporary baseline-alignment attribute is
 * later turned into Position.
 */
namespace SingleFeeder {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml;

    internal class IDMLCharacterStyleRange : IDMLElement {
        /// <summary>
        /// Matches runs of line separator, CR and LF. ClearReturnCharacters deletes each run
        /// outright, so "a\r\nb" becomes "ab", not "a b".
        /// </summary>
        private static readonly Regex regexBreak = new Regex("[\u2028\r\n]+", RegexOptions.Compiled);
        /// <summary>
        /// Attributes ignored by CompareStyleOfElement, so ranges that differ only in kerning,
        /// tracking, horizontal scale, contextual alternates or ligatures still count as the same
        /// style.
        /// </summary>
        private static readonly string[] StyleAttributesToExcludeFromComparison = {
            "KerningMethod",
            "KerningValue",
            "Tracking",
            "HorizontalScale",
            "OTFContextualAlternate",
            "Ligatures"
        };
        /// <summary>
        /// Child elements of Properties, by name, that are skipped when the two property sets are
        /// compared.
        /// </summary>
        private static readonly string[] StylePropertiesToExcludeFromComparison = { "Leading" };
        /// <summary>
        /// Child element names treated as text, kept in document order; GetTextElements uses them
        /// for merging, XAML output and splitting.
        /// </summary>
        public static readonly object[] textElementNames = new object[] {
                IDMLElementName.Content,
                IDMLElementName.Br,
                IDMLElementName.Group,
                IDMLElementName.TextFrame
            };

        private IDMLParagraphStyleRange paragraph;

        /// <summary>
        /// Cursor into textElements for AppendXaml. It persists between calls, so a later call
        /// resumes at the Br where the previous one returned.
        /// </summary>
        private int textElementIndex = 0;
        /// <summary>
        /// Null until the first AppendXaml takes a snapshot; DOM changes made after that are not
        /// reflected in the list.
        /// </summary>
        private List<XmlElement> textElements = null;

        internal IDMLCharacterStyleRangeIdentifier Identifier { get; private set; }
        public bool HasContent { get; private set; }
        public bool HasImageOrFrame { get; private set; }

        /// <summary>
        /// The constructor sets this only for export containers; SeperateByBreaksAndImages splits a
        /// range with this flag even when its ID is not positive.
        /// </summary>
        public bool HasBreakWithId { get; set; }

        /// <summary>
        /// True from SetTempBaselineAlignment until ConvertTempBaselineAlignment succeeds.
        /// </summary>
        public bool HasTempBaselineAlignment { get; private set; }

        public IDMLCharacterStyleRange(XmlElement element, IDMLContainer container, IDMLParagraphStyleRange paragraph)
            : base(element, container) {
            this.paragraph = paragraph;
            this.Identifier = new IDMLCharacterStyleRangeIdentifier(element, container);
            this.HasContent = element.HasNode<XmlElement>(IDMLElementName.Content);
            this.HasImageOrFrame = element.HasNode<XmlElement>(IDMLElementName.Group) || element.HasNode<XmlElement>(IDMLElementName.TextFrame);
            // HasNode looks for a Br child with the SFId attribute in the xml namespace; for
            // non-export containers the check is skipped and the flag is false.
            this.HasBreakWithId = container.IsExport && element.HasNode<XmlAttribute>(IDMLElementName.Br, IDMLExtensions.Xmlns(IDMLAttributeName.SFId, IDMLNamespace.xml));
        }

        public int ID {
            get { return this.Identifier.ID; }
        }

        public void ApplyId(int id) {
            this.Identifier.ApplyId(id);
        }

        private void ApplyBreakId(int breakId) {
            this.Identifier.ApplyBreakId(breakId);
        }

        private void ApplyImageId(string imageId) {
            this.element.SetAttribute(IDMLAttributeName.SFImageId, imageId);
        }

        public bool CompareStyle(IDMLCharacterStyleRange otherStyle) {
            return this.CompareStyleOfElement(otherStyle.element);
        }

        /// <summary>
        /// Filtered attributes must match in count, and each name must map to the same value;
        /// Properties children must then match in count and in InnerXml by name. Lookup is by name,
        /// so order does not matter. Example: ranges that differ only in Tracking="50" are equal,
        /// while a differing FontStyle makes them unequal.
        /// </summary>
        public bool CompareStyleOfElement(XmlElement otherElement) {
            List<XmlAttribute> myAttributes = IDMLCharacterStyleRange.GetAttributesForComparison(this.element);
            List<XmlAttribute> otherAttributes = IDMLCharacterStyleRange.GetAttributesForComparison(otherElement);

            // If the two CharacterStyleRanges have different numbers of attributes, they're not identical
            if (myAttributes.Count != otherAttributes.Count) {
                return false;
            }

            foreach (XmlAttribute myAttribute in myAttributes) {
                var otherAttribute = otherAttributes.FirstOrDefault(att => att.Name == myAttribute.Name);
                if (otherAttribute == null || myAttribute.Value != otherAttribute.Value) {
                    return false;
                }
            }

            var myProperties = GetPropertiesForComparison(this.element);
            var otherProperties = GetPropertiesForComparison(otherElement);

            if (myProperties.Count != otherProperties.Count) {
                return false;
            }

            foreach (XmlElement myProperty in myProperties) {
                var otherProperty = otherProperties.FirstOrDefault(prop => prop.Name == myProperty.Name);
                if (otherProperty == null || myProperty.InnerXml != otherProperty.InnerXml) {
                    return false;
                }
            }

            return true;
        }

        private static List<XmlAttribute> GetAttributesForComparison(XmlElement element) {
            IEnumerable<XmlAttribute> attributes = element.Attributes.OfType<XmlAttribute>();
            // The SFId and SFRemove markers are dropped as well, so ids assigned during processing
            // and removal flags never block a merge.
            return attributes.Where(att =>
                !StyleAttributesToExcludeFromComparison.Contains(att.Name)
                && !att.HasName(IDMLAttributeName.SFId, IDMLNamespace.xml)
                && !att.HasName(IDMLAttributeName.SFRemove, IDMLNamespace.xml)).ToList();
        }

        private static List<XmlElement> GetPropertiesForComparison(XmlElement otherElement) {
            // Takes every child element of Properties, whatever its name.
            var otherProperties = otherElement.SelectNodes<XmlElement>(IDMLElementName.Properties, '*');
            return otherProperties.Where(prop => !StylePropertiesToExcludeFromComparison.Contains(prop.Name)).ToList();
        }

        public bool ElementEquals(XmlElement otherElement) {
            // Can't use XmlNode.Equals because it checks for object.ReferenceEquals
            return ReferenceEquals(this.element, otherElement);
        }

        /// <summary>
        /// Returns the last text child only if it is Content. If the range ends with a Br, Group or
        /// TextFrame, it returns null, so merged text starts a new Content after it and order is
        /// kept.
        /// </summary>
        private XmlElement GetLastContentElement() {
            XmlElement lastElement = IDMLCharacterStyleRange.GetTextElements(this.element).LastOrDefault();
            if (lastElement != null && lastElement.HasName(IDMLElementName.Content)) {
                return lastElement;
            } else {
                return null;
            }
        }

        /// <summary>
        /// Moves each text child of otherElement into this range in order. Content text is joined
        /// onto a trailing Content or goes into a new one, and Br, Group and TextFrame are moved as
        /// nodes. Example: this ends with "Hello", other holds "World" then a Br, so this gets
        /// "HelloWorld" followed by the Br.
        /// </summary>
        internal void MergeTextOfOtherStyle(XmlElement otherElement) {
            foreach (XmlElement textElement in IDMLCharacterStyleRange.GetTextElements(otherElement)) {
                if (textElement.HasName(IDMLElementName.Content)) {
                    XmlElement lastContentElement = this.GetLastContentElement();
                    if (lastContentElement != null) {
                        AppendContentToExistingContent(lastContentElement, textElement);
                    } else {
                        this.AppendAsNewContent(textElement);
                    }

                    // Remove that content element right away!
                    otherElement.RemoveChild(textElement);
                    this.HasContent = true;
                } else {
                    this.HasImageOrFrame = textElement.HasName(IDMLElementName.Group)
                        || textElement.HasName(IDMLElementName.TextFrame);
                    this.element.AppendChild(otherElement.RemoveChild(textElement));
                }

                // Mark the character element for removal
                this.MarkElementForRemoval(otherElement);
            }
        }

        /// <summary>
        /// Looks only at Content children; text with no break characters is not rewritten.
        /// </summary>
        internal void ClearReturnCharacters() {
            foreach (XmlElement content in this.element.SelectNodes<XmlElement>(IDMLElementName.Content)) {
                var text = content.InnerText;
                if (regexBreak.IsMatch(text)) {
                    content.InnerText = regexBreak.Replace(text, match => string.Empty);
                }
            }
        }

        private void AppendContentToExistingContent(XmlElement existingContentElement, XmlElement otherContentElement) {
            existingContentElement.InnerText = existingContentElement.InnerText + otherContentElement.InnerText;
        }

        private void AppendAsNewContent(XmlElement contentElement) {
            // The new Content is appended last and copies only InnerText, so attributes or markup
            // on the source Content are not carried over.
            var existingContentElement = (XmlElement)this.element.AppendChild(this.element.GetDocument().CreateElement(IDMLElementName.Content.ToString()));
            existingContentElement.InnerText = contentElement.InnerText;
        }

        private static IEnumerable<XmlElement> GetTextElements(XmlElement element) {
            return element.SelectNodes<XmlElement>(textElementNames.GetMultiElementNameStatement());
        }

        private void MarkElementForRemoval(XmlElement otherElement) {
            otherElement.SetAttributeXml(IDMLAttributeName.SFRemove, true);
        }

        /// <summary>
        /// Emits text and images to the converter from textElementIndex onward. If the converter's
        /// current break belongs to this range, everything up to and including that Br is skipped.
        /// Otherwise it returns at the next Br without advancing, and the next call starts on that
        /// Br.
        /// </summary>
        public void AppendXaml(IDMLXamlConverter converter, int styleIndex) {
            this.PrepareTextElements();

            // Worked out once per call from the converter's break at entry.
            var skipTextUntilBreak = !converter.CurrentBreak.IsEmpty && converter.CurrentBreak.ParentCharacterRangeId == this.ID;

            while (this.textElementIndex < this.textElements.Count) {
                var textElement = this.textElements[this.textElementIndex];

                IDMLElementName elementName;
                if (!Enum.TryParse(textElement.Name, out elementName)) {
                    this.ConsoleOutputInvalidElementName(textElement);
                    continue;
                }

                if (skipTextUntilBreak) {
                    // The matching Br itself is also skipped, because the index still advances
                    // below.
                    if (elementName == IDMLElementName.Br && converter.CurrentBreak.ElementEquals(textElement)) {
                        skipTextUntilBreak = false;
                    }
                } else if (elementName == IDMLElementName.Br) {
                    // Don't increment the textElementIndex. This element belongs the next character style! 
                    return;
                } else if (elementName == IDMLElementName.Content) {
                    converter.AppendText(textElement.InnerText, styleIndex);
                } else {
                    converter.AppendImageOrTextFrame(textElement, styleIndex, elementName);
                }

                this.textElementIndex++;
            }
        }

        private void ConsoleOutputInvalidElementName(XmlElement textElement) {
            Console.WriteLine("Error: Invalid ElementName: {0}. Story: {1}, Paragraph: {2} CharacterStyle: {3}", textElement.Name, paragraph.Story.ID, paragraph.ID, this.ID);
        }

        /// <summary>
        /// The snapshot is built once; later calls reuse the same list and cursor.
        /// </summary>
        private void PrepareTextElements() {
            if (this.textElements == null) {
                this.textElements = GetTextElements(this.element).ToList();
                this.textElementIndex = 0;
            }
        }

        internal void RemoveContentElements() {
            foreach (var contentElement in this.element.SelectNodes<XmlElement>(IDMLElementName.Content)) {
                this.element.RemoveChild(contentElement);
            }

            // Removing elements leaves xml whitespace artifacts like tabs and whitespaces
            foreach (var xmlWhitespace in this.element.ChildNodes.OfType<XmlWhitespace>()) {
                // The whitespace nodes are kept but emptied rather than removed.
                xmlWhitespace.Value = string.Empty;
            }
        }
        
        internal void RemoveFromParagraph() {
            this.paragraph.RemoveCharacterStyle(this.element);
        }

        /// <summary>
        /// Builds one Content from the spans' text. If br belongs to this range and is found among
        /// its children, the Content goes right after it; otherwise it is appended at the end.
        /// </summary>
        internal void AddNewContent(List<SFSpan> spans, IDMLBr br) {
            var anchorBreak = FindAnchorBreak(br);

            var contentElement = this.element.GetDocument().CreateElement(IDMLElementName.Content.ToString());
            contentElement.InnerText = spans.GetText();

            if (anchorBreak == null) {
                this.element.AppendChild(contentElement);
            } else {
                this.element.InsertAfter(contentElement, anchorBreak);
            }
        }

        /// <summary>
        /// Scans child elements linearly from the first one. Returns null when br is empty, belongs
        /// to another range ID, or is not among the children.
        /// </summary>
        private XmlElement FindAnchorBreak(IDMLBr br) {
            var firstElement = this.element.ChildNodes.OfType<XmlElement>().FirstOrDefault();
            var anchorBreakFound = false;
            if (firstElement != null && !br.IsEmpty && br.ParentCharacterRangeId == this.ID) {
                while (firstElement != null && !br.ElementEquals(firstElement)) {
                    firstElement = firstElement.NextSibling<XmlElement>();
                }
                anchorBreakFound = firstElement != null;
            }
            if (!anchorBreakFound) {
                return null;
            }
            return firstElement;
        }

        /// <summary>
        /// Places a text-free copy of original's element right after this element and wraps it with
        /// the same container and paragraph; the new identifier is read from the copied attributes.
        /// </summary>
        internal IDMLCharacterStyleRange InsertACopyAfterSelf(IDMLCharacterStyleRange original) {
            var newElement = this.element.InsertAfterSelf<XmlElement>(original.CopyElement());
            var newStyle = new IDMLCharacterStyleRange(newElement, this.container, this.paragraph);
            return newStyle;
        }

        internal IDMLCharacterStyleRange InsertACopyAfterSelf() {
            return this.InsertACopyAfterSelf(this);
        }

        /// <summary>
        /// Copies every attribute except the temporary SFBaselineAlignment, and every child element
        /// except Br, Content, Group and TextFrame, so a Properties child survives. The copy keeps
        /// the style but has no text, and non-element child nodes are not copied.
        /// </summary>
        internal XmlElement CopyElement() {
            var newElement = this.element.GetDocument().CreateElement(IDMLElementName.CharacterStyleRange.ToString());
            foreach (XmlAttribute attribute in this.element.Attributes) {
                if (!attribute.HasName(IDMLAttributeName.SFBaselineAlignment)) {
                    newElement.SetAttributeNode((XmlAttribute)attribute.CloneNode(true));
                }
            }
            foreach (XmlElement childNode in this.element.ChildNodes.OfType<XmlElement>()) {
                if (!(childNode.HasName(IDMLElementName.Br)
                    || childNode.HasName(IDMLElementName.Content)
                    || childNode.HasName(IDMLElementName.Group)
                    || childNode.HasName(IDMLElementName.TextFrame))) {
                    newElement.AppendChild(childNode.CloneNode(true));
                }
            }
            return newElement;
        }

        internal void InsertAfterSelf(IDMLCharacterStyleRange otherCharacterStyle) {
            this.element.InsertAfterSelf<XmlElement>(otherCharacterStyle.element);
        }

        /// <summary>
        /// Stored as an xml attribute until ConvertTempBaselineAlignment moves it to Position.
        /// </summary>
        internal void SetTempBaselineAlignment(IDMLBaselineAlignment baselineAlignment) {
            this.HasTempBaselineAlignment = true;
            this.element.SetAttributeXml(IDMLAttributeName.SFBaselineAlignment, baselineAlignment);
        }

        /// <summary>
        /// Moves the value to Position only when it parses and is not None; otherwise both the
        /// attribute and the flag stay.
        /// </summary>
        internal void ConvertTempBaselineAlignment() {
            if (this.HasTempBaselineAlignment) {
                var attribute = this.element.GetAttributeNodeXml(IDMLAttributeName.SFBaselineAlignment);
                IDMLBaselineAlignment baselineAlignment;
                if (attribute != null && Enum.TryParse(attribute.Value, out baselineAlignment) && baselineAlignment != IDMLBaselineAlignment.None) {
                    this.element.SetAttribute(IDMLAttributeName.Position, attribute.Value);
                    this.element.RemoveAttributeNode(attribute);
                    this.HasTempBaselineAlignment = false;
                }
            }
        }

        /// <summary>
        /// Splits only ranges with a positive ID or an identified break. lastBreakId carries across
        /// ranges: a positive value left by an earlier range is applied here first, and it is
        /// updated at each identified break.
        /// </summary>
        internal void SeperateByBreaksAndImages(ref int lastBreakId) {
            if (this.ID > 0 || this.HasBreakWithId) {
                if (lastBreakId > 0) {
                    this.ApplyBreakId(lastBreakId);
                }
                SeperateByBreaksAndImages(this, ref lastBreakId);
            }
        }

        /// <summary>
        /// For each text child, in order, works out the identifier its holding range should have.
        /// An identified break starts a segment keyed by range ID and break ID with Part 0, and an
        /// unidentified break clears it. A Group sets ImageId from Self, a TextFrame sets
        /// TextFrameId, and Content takes the dominator's ID, BreakId and Part. When this differs
        /// from the current range, a copy is inserted and the child moves there.
        /// </summary>
        private static void SeperateByBreaksAndImages(IDMLCharacterStyleRange characterStyleToStart, ref int lastBreakId) {
            if (lastBreakId > 0) {
                characterStyleToStart.Identifier.ApplyBreakId(lastBreakId);
            }
            var identifier = characterStyleToStart.Identifier.GetSimpleIdentifier();
            // dominator tracks the range id, break and last Part handed out. Example: Content,
            // Group, Content leaves the first Content in place, moves the Group to a copy with
            // ImageId, and moves the second Content to a new copy with Part 1.
            var dominator = characterStyleToStart.Identifier.GetSimpleIdentifier();
            var textElements = GetTextElements(characterStyleToStart.element).ToArray();
            var processingCharacterStyle = characterStyleToStart;
            for (int i = 0; i < textElements.Length; i++) {
                XmlElement textElement = textElements[i];

                IDMLElementName elementName;
                if (!Enum.TryParse(textElement.Name, out elementName)) {
                    characterStyleToStart.ConsoleOutputInvalidElementName(textElement);
                    continue;
                }

                IDMLBr breakElement = null;
                if (elementName == IDMLElementName.Br) {
                    breakElement = new IDMLBr(textElement, characterStyleToStart.container, characterStyleToStart.paragraph, characterStyleToStart.ID);
                }

                if (breakElement != null && breakElement.ID > 0) {
                    // Resets the image and frame ids so the new segment holds text only.
                    identifier.ID = characterStyleToStart.ID;
                    identifier.BreakId = breakElement.ID;
                    lastBreakId = breakElement.ID;
                    identifier.Part = 0;
                    identifier.TextFrameId = identifier.ImageId = null;
                } else if (breakElement != null) {
                    identifier.Clear();
                } else if (elementName == IDMLElementName.Group) {
                    identifier.Clear();
                    identifier.ImageId = textElement.GetAttributeValue(IDMLAttributeName.Self);
                } else if (elementName == IDMLElementName.TextFrame) {
                    identifier.Clear();
                    identifier.TextFrameId = textElement.GetAttributeValue(IDMLAttributeName.Self);
                } else if (elementName == IDMLElementName.Content) {
                    identifier.TextFrameId = identifier.ImageId = null;
                    identifier.ID = dominator.ID;
                    identifier.BreakId = dominator.BreakId;
                    identifier.Part = dominator.Part;
                }

                if (!processingCharacterStyle.Identifier.Equals(identifier)) {
                    // When the very first child is an identified break, the original range takes
                    // the break id instead of being split, so no empty copy is left before the
                    // break.
                    if (breakElement != null && breakElement.ID > 0 && i == 0) {
                        // Reuse the existing character style if a break should be inserted at the start
                        characterStyleToStart.ApplyBreakId(identifier.BreakId);
                        continue;
                    }
                    processingCharacterStyle = processingCharacterStyle.InsertACopyAfterSelf();
                    // Increment negative id and store
                    if (identifier.ID == dominator.ID && identifier.BreakId == dominator.BreakId) {
                        identifier.Part = dominator.Part + 1;
                        dominator.Part = identifier.Part;
                    }
                    processingCharacterStyle.Identifier.Apply(identifier);
                }

                // Children before the first split stay in the original range; later ones move to
                // the newest copy in order.
                if (!ReferenceEquals(processingCharacterStyle, characterStyleToStart)) {
                    // Only needed when changing character styles. Uses the same object at the start
                    processingCharacterStyle.element.AppendChild(characterStyleToStart.element.RemoveChild(textElement));
                }
            }
        }
    }
}
