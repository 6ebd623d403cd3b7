namespace SingleFeeder
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using DocumentFormat.OpenXml;
    using DocumentFormat.OpenXml.Packaging;
    using DocumentFormat.OpenXml.Wordprocessing;
    using System.Reflection;

    /// <summary>
    /// Helpers to work with an OpenXml word processing document.
    /// </summary>
    public static class ContentControlExtensions
    {
        private const string prefixXML = "xml";
        private const string attributeSpace = "space";
        private const string spacePreserveValue = "preserve";

        /// <summary>
        /// Look for all specified elements in all the document (including headers/footers) and search their descendants.
        /// </summary>
        /// <typeparam name="T">Type of element to search. It may be OpenXmlElement or a more specific one like Table.</typeparam>
        /// <param name="doc">Document in which to search the elements.</param>
        /// <param name="checkPendingRevisions">if set to <c>true</c> [check pending revisions].</param>
        /// <returns>Each element of the specified type encountered.</returns>
        public static IEnumerable<T> ContentControls<T>(this WordprocessingDocument doc, bool checkPendingRevisions = false)
            where T : OpenXmlElement
        {
            // Results are produced lazily; elements removed or inserted by the caller while
            // enumerating may change what later descendants are visited.
            foreach (var openXmlPartRootElement in doc.GetPartsRootsWithParagraphs(checkPendingRevisions))
            {
                foreach (var descendant in openXmlPartRootElement.Descendants<T>())
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>
        /// Gets the parts roots.
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <returns>Document roots</returns>
        public static IEnumerable<OpenXmlPartRootElement> GetPartsRootsWithParagraphs(this WordprocessingDocument doc, bool checkPendingRevisions = false)
        {
            // Roots are yielded in a fixed order: main body, headers, endnotes, footnotes,
            // footers. Callers that stop early or rely on document order see body content first.
            // The flag is inverted because the helper takes the opposite sense of
            // checkPendingRevisions.
            yield return DOCXRevisionHelper.PreventRevisionElements((doc.MainDocumentPart).RootElement, !checkPendingRevisions);

            foreach (HeaderPart hrp in doc.MainDocumentPart.HeaderParts)
            {
                yield return DOCXRevisionHelper.PreventRevisionElements(hrp.RootElement, !checkPendingRevisions);
            }

            // Endnote and footnote parts are optional in a document, so each is checked for null;
            // header and footer collections are simply empty when absent.
            if (doc.MainDocumentPart.EndnotesPart != null)
            {
                yield return DOCXRevisionHelper.PreventRevisionElements(doc.MainDocumentPart.EndnotesPart.RootElement, !checkPendingRevisions);
            }

            if (doc.MainDocumentPart.FootnotesPart != null)
            {
                yield return DOCXRevisionHelper.PreventRevisionElements(doc.MainDocumentPart.FootnotesPart.RootElement, !checkPendingRevisions);
            }

            foreach (var fpp in doc.MainDocumentPart.FooterParts)
            {
                yield return DOCXRevisionHelper.PreventRevisionElements((fpp).RootElement, !checkPendingRevisions);
            }
            yield break;
        }

        /// <summary>
        /// A paragraph counts as a caption only when its last child is a Run whose first-level
        /// children include an embedded object or a picture; any other trailing element, such as a
        /// bookmark, gives false.
        /// </summary>
        public static bool ParagraphIsCaption(this Paragraph para)
        {
            Run content = para.LastChild as Run;
            if (content != null)
            {
                var os = content.GetFirstChild<EmbeddedObject>();
                var pic = content.GetFirstChild<Picture>();
                if ((os != null) || (pic != null)) return true;
            }
            return false;
        }

        /// <summary>
        /// Adds the hyperlink relationships of a part and all its sub-parts.
        /// </summary>
        /// <param name="part">The part.</param>
        /// <param name="hyperlinkRelationships">The hyperlink relationships collected so far.</param>
        private static void AddHyperlinkRelations(OpenXmlPart part, ref IEnumerable<HyperlinkRelationship> hyperlinkRelationships)
        {
            if (part.HyperlinkRelationships != null)
            {
                // Union builds a deferred query; the chain grows with every part visited and is
                // only evaluated when the caller enumerates the result.
                hyperlinkRelationships = hyperlinkRelationships.Union(part.HyperlinkRelationships);
            }
            // Recursion follows every sub-part; a part reachable from several parents is visited
            // once per path, which Union then deduplicates.
            foreach (IdPartPair childPart in part.Parts)
            {
                AddHyperlinkRelations(childPart.OpenXmlPart, ref hyperlinkRelationships);
            }
        }
        /// <summary>
        /// Add all the hyperlink relationships
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <returns>List of hyperlink relationships (for all document parts + all sub-parts).</returns>
        public static IEnumerable<HyperlinkRelationship> AllHyperlinkRelationships(this WordprocessingDocument doc)
        {
            // Starting from an empty array and using Union removes duplicate relationships, so a
            // relationship reachable through several parts is listed once.
            IEnumerable<HyperlinkRelationship> hyperlinkRelationships = (new HyperlinkRelationship[0]).Union(doc.HyperlinkRelationships);
            foreach (IdPartPair part in doc.Parts)
            {
                AddHyperlinkRelations(part.OpenXmlPart, ref hyperlinkRelationships);
            }
            return hyperlinkRelationships;
        }

        /// <summary>
        /// Gets the part for root.
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <param name="root">The root.</param>
        /// <returns>The part containing the given root</returns>
        public static OpenXmlPart GetPartForRoot(this WordprocessingDocument doc, OpenXmlPartRootElement root)
        {
            return FindPartWithRoot(doc.Parts, root);
        }

        private static OpenXmlPart FindPartWithRoot(IEnumerable<IdPartPair> pairs, OpenXmlPartRootElement root)
        {
            // Depth-first search through the part tree, comparing roots by reference; returns null
            // when no part owns the given root.
            foreach (OpenXmlPart part in pairs.Select(pair => pair.OpenXmlPart))
            {
                if (part.RootElement == root) return part;
                var res = FindPartWithRoot(part.Parts, root);
                if (res != null) return res;
            }
            return null;
        }

        /// <summary>
        /// Debug output
        /// </summary>
        /// <param name="element">The element to debug.</param>
        /// <returns>The string recursively describing the OpenXmlElement and its children.</returns>
        public static string DebugChildren(this OpenXmlElement element)
        {
            StringBuilder sb = new StringBuilder();
            DebugChildren(element, sb, 0);
            return sb.ToString();
        }

        private static void DebugChildren(OpenXmlElement element, StringBuilder sb, int depth)
        {
            string text = string.Empty;
            // Leaf text and unknown elements are both read through a "Text" property by
            // reflection, since they expose text without a shared typed accessor.
            if (element is OpenXmlLeafTextElement || element is OpenXmlUnknownElement)
            {
                text = string.Format(" '{0}'", element.GetType().GetProperty("Text").GetValue(element, null));
            }
            else if (element is FieldChar)
            {
                // FieldCharType.Value is read without a null check, so a FieldChar lacking that
                // attribute will throw here.
                text = string.Format(" '{0}'", ((FieldChar)element).FieldCharType.Value.ToString());
            }
            else if (element is BookmarkStart)
            {
                text = string.Format(" {0}", ((BookmarkStart)element).Id);
            }
            else if (element is BookmarkEnd)
            {
                text = string.Format(" {0}", ((BookmarkEnd)element).Id);
            }
            else if (element is OnOffType)
            {
                OnOffValue pr = ((OnOffType)element).Val;
                if (pr != null && pr.HasValue)
                {
                    text = string.Format(" {0}", pr.Value);
                }
            }
            else if (element is HpsMeasureType)
            {
                StringValue pr = ((HpsMeasureType)element).Val;
                if (pr != null && pr.HasValue)
                {
                    text = string.Format(" {0}", pr.Value);
                }
            }
            // Each nesting level is indented by three spaces; depth is incremented after use so
            // children get the next level. Example: depth 2 gives six spaces.
            sb.Append(string.Empty.PadLeft(depth++ * 3) + element.GetType().Name + text + System.Environment.NewLine);
            foreach (OpenXmlElement child in element.ChildElements)
            {
                DebugChildren(child, sb, depth);
            }

        }

        /// <summary>
        /// Whipes the specified element and replaces it by its children elements.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>True if the element had a parent and was replaced by its children.</returns>
        public static bool Whipe(this OpenXmlElement element)
        {
            // An element without a parent cannot be replaced in place; it is left untouched and
            // false is returned.
            if (element.Parent != null)
            {
                // The children are copied to an array first because moving each child out changes
                // ChildElements while it is being enumerated.
                OpenXmlElement[] children = element.ChildElements.ToArray();
                foreach (OpenXmlElement child in children)
                {
                    // Each child is inserted before the element in its original order, so after
                    // the loop the children sit in the same sequence where the element was, and
                    // the now-empty element is removed last.
                    element.Parent.InsertBefore(element.RemoveChild(child), element);
                }
                element.TryRemove();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the text to a specific element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="text">The text.</param>
        public static void ApplyText(this OpenXmlElement element, string text)
        {
            // "Text" is tried first, then "Instruction" for field code elements; elements with
            // neither property are ignored silently.
            Type t = element.GetType();
            PropertyInfo prop = t.GetProperty("Text");
            if (prop == null)
            {
                prop = t.GetProperty("Instruction");
            }
            if (prop != null)
            {
                ApplyText(element, prop, text);
            }
        }

        /// <summary>
        /// Setting xml:space="preserve" is required when the text has leading or trailing
        /// whitespace or a run of two spaces; without it such whitespace may be collapsed when the
        /// document is read. Example: " a" and "a  b" set the attribute, "a b" does not. The
        /// attribute is only ever added here, never removed, so shrinking text to a plain value
        /// leaves any existing preserve flag in place.
        /// </summary>
        private static void ApplyText(OpenXmlElement element, PropertyInfo prop, string text)
        {
            if (text != text.Trim() || text.Contains("  "))
            {
                SetAttribute(element, attributeSpace, spacePreserveValue);
            }
            // The bool is a sentinel meaning "unsupported property type": if the property is
            // neither string nor StringValue, nothing is assigned and the element is left
            // unchanged apart from the space attribute above.
            Object value = false;
            if (prop.PropertyType == typeof(string))
            {
                value = text;
            }
            else if (prop.PropertyType == typeof(StringValue))
            {
                value = new StringValue(text);
            }
            if (!(value is bool))
            {
                prop.SetValue(element, value, null);
            }
        }

        #region Helpers


        /// <summary>
        /// Gets a piece of additional information.
        /// </summary>
        /// <param name="holger">The element.</param>
        /// <param name="localName">Name of the local.</param>
        /// <returns>The attribute</returns>
        public static string GetExtendedXmlAttribute(this OpenXmlElement holger, string localName)
        {
            // Only attributes with the "xml" prefix are matched, so an attribute of the same local
            // name in another namespace is ignored. Returns null when none is found.
            var attrib = holger.ExtendedAttributes.FirstOrDefault(attrib1 => attrib1.Prefix == prefixXML && attrib1.LocalName == localName);
            if (attrib != default(OpenXmlAttribute))
            {
                return attrib.Value;
            }
            return null;
        }

        /// <summary>
        /// Set an attribute
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="localName">Name of the attribute.</param>
        /// <param name="value">Value of the attribute.</param>
        public static void SetAttribute(this OpenXmlElement element, string localName, string value)
        {
            OpenXmlAttribute attr = new OpenXmlAttribute(prefixXML, localName, "http://www.w3.org/XML/1998/namespace", value);
            element.SetAttribute(attr);
        }

        /// <summary>
        /// Removes the attribute.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="localName">Name of the local.</param>
        public static void RemoveAttribute(this OpenXmlElement element, string localName)
        {
            element.RemoveAttribute(localName, "http://www.w3.org/XML/1998/namespace");
        }

        /// <summary>
        /// Determines whether [is preserve space] [the specified element].
        /// </summary>
        /// <param name="holger">The element.</param>
        /// <returns>True if attribute 'xml:space' with value 'preseve' is found</returns>
        public static bool IsPreserveSpace(this OpenXmlElement holger)
        {
            // The match requires the exact value "preserve"; an xml:space attribute with any other
            // value gives false.
            return holger.GetAttributes().FirstOrDefault(attrib => attrib.Prefix == prefixXML && attrib.LocalName == attributeSpace && attrib.Value == spacePreserveValue) != default(OpenXmlAttribute);
        }

        /// <summary>
        /// Tries to remove an element.
        /// </summary>
        /// <param name="element">The element.</param>
        public static void TryRemove(this OpenXmlElement element)
        {
            // Removal is skipped for detached elements, which avoids an exception from Remove on
            // an element with no parent.
            if (element.Parent != null)
            {
                try
                {
                    element.Remove();
                }
                catch (InvalidOperationException) { throw; }
            }
        }

        /// <summary>
        /// Tries to insert the new element after an existing element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="newElement">The new element.</param>
        /// <returns></returns>
        public static OpenXmlElement TryInsertAfterSelf(this OpenXmlElement element, OpenXmlElement newElement)
        {
            // A null new element is a no-op that returns the existing element, letting callers
            // chain inserts without checking.
            if (newElement == null) return element;
            try
            {
                return element.InsertAfterSelf(newElement);
            }
            catch (InvalidOperationException) { throw; }
        }

        /// <summary>
        /// Tries to insert the new element before an existing element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="newElement">The new element.</param>
        /// <returns></returns>
        public static OpenXmlElement TryInsertBeforeSelf(this OpenXmlElement element, OpenXmlElement newElement)
        {
            if (newElement == null) return element;
            try
            {
                return element.InsertBeforeSelf(newElement);
            }
            catch (InvalidOperationException) { throw; }
        }

        #endregion

    }
}
