/*
 * Wraps the MIFFile root element of a MIF XML document and answers queries against it for
 * catalogs, text flows, frames, tables, cross-reference formats, markers, insets and import
 * objects, mostly as XPath selections that return the first match or an array. At construction it
 * wraps the first Document child in an MIFDocument, which AddDocumentPrintProcessColor and
 * AddVariableFormats need, and collects every Unique value into AllUniques. Lookups by unique
 * build one dictionary per element name on first use and reuse it afterwards, so nodes added or
 * removed after that first lookup are not seen by later lookups for the same name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace SingleFeeder
{
    public class MIFFileRoot : MIFElementBase
    {
        /// <summary>
        /// Used to speed up search for elements with a given unique
        /// </summary>
        private Dictionary<MIFElementName, Dictionary<int, XmlElement>> elementsByUnique;

        /// <summary>
        /// Kept so that AddVariableFormats can hand it to the MIFVariableFormats it creates.
        /// </summary>
        MIFContainerBase container;
        /// <summary>
        /// Stays null when the root has no Document child; AddDocumentPrintProcessColor and
        /// AddVariableFormats then throw SFMIFException.
        /// </summary>
        MIFDocument document;

        /// <summary>
        /// Holds each distinct Unique value in the document; it is filled only by FillAllUniques,
        /// which runs once from the constructor.
        /// </summary>
        public HashSet<int> AllUniques { get; private set; }

        public MIFFileRoot(XmlElement rootElement, MIFContainerBase container)
            : base(rootElement, MIFElementName.MIFFile)
        {
            this.container = container;
            // Only the first Document element returned is wrapped; any further ones are ignored.
            XmlElement documentNode = SelectNodes<XmlElement>(MIFElementName.Document).FirstOrDefault();
            if (documentNode != null)
            {
                document = new MIFDocument(documentNode, container);
            }
            // Runs once, so AllUniques reflects the document as it was loaded.
            FillAllUniques();
        }

        private void FillAllUniques()
        {
            AllUniques = new HashSet<int>();
            bool invalid = false;

            // A repeated value is not added twice but marks the set invalid; for values 5, 7, 5
            // the set ends as {5, 7} and one warning is printed after the loop.
            foreach (XmlElement uniqueElement in SelectNodes<XmlElement>('/', MIFElementName.Unique))
            {
                // The '.' path reads the Unique element's own text as an integer.
                int unique = uniqueElement.GetElementIntValue('.');
                if (!AllUniques.Contains(unique))
                {
                    AllUniques.Add(unique);
                }
                else
                {
                    invalid = true;
                }
            }
            if (invalid)
            {
                Console.WriteLine("WARNING: The identifiers of the MIF file ARE NOT UNIQUE");
            }
        }

        public double GetVersion()
        {
            // The version is an attribute on the root element itself, not a child element.
            return GetAttributeDoubleValue(".", MIFSFXmlAttribute.SFMIFVersion);
        }

        public string[] GetParagraphTags()
        {
            // Walks PgfCatalog, Pgf and PgfTag and returns the SFMIFString attribute of each tag
            // in document order.
            IEnumerable<XmlAttribute> tagAttributes = SelectNodes<XmlAttribute>(
                    MIFElementName.PgfCatalog,
                    MIFElementName.Pgf,
                    XmlName.PgfTag,
                    MIFSFXmlAttribute.SFMIFString);

            return tagAttributes.Select(attrib => attrib.Value).ToArray();
        }

        public XmlElement[] GetTextRectsAndPictureObjectsOnBodyPages()
        {
            // Keeps only direct children of pages whose PageType text is exactly 'BodyPage', so
            // pages of any other type are left out.
            return SelectNodes<XmlElement>("//Page[PageType/text()='BodyPage']/*[self::TextRect or self::ImportObject or self::Frame]").ToArray();
        }

        public XmlElement GetTextFlowWithTextRect(int textRectID)
        {
            // Picks the text flow in which any paragraph line references the given text rect ID;
            // null if none does.
            return SelectNodes<XmlElement>(string.Format("TextFlow[Para/ParaLine/TextRectID={0}]", textRectID)).FirstOrDefault();
        }

        public XmlElement GetFirstTextFlow()
        {
            // Returns null when the document has no text flow; ClipboardMIFContainer uses that
            // null to set IsEmpty.
            return SelectNodes<XmlElement>(MIFElementName.TextFlow).FirstOrDefault();
        }

        /// <summary>
        /// The frame needs to be removed at export.
        /// </summary>
        /// <param name="frameId"></param>
        /// <returns></returns>
        public XmlElement GetFrame(int frameId)
        {
            return SelectNodes<XmlElement>(string.Format("AFrames/Frame[ID={0}]", frameId)).FirstOrDefault();
        }

        /// <summary>
        /// The table needs to be removed at export.
        /// </summary>
        /// <param name="tableId"></param>
        /// <returns></returns>
        public XmlElement GetTable(int tableId)
        {
            return SelectNodes<XmlElement>(string.Format("Tbls/Tbl[TblID={0}]", tableId)).FirstOrDefault();
        }

        public XmlElement GetParagraphWithUnique(int unique)
        {
            // Uses the cached unique lookup; null when no Para has that unique.
            return GetElementWithUnique(MIFElementName.Para, unique);
        }

        public XmlElement GetImportObjectWithUnique(int unique)
        {
            var result = GetElementWithUnique(MIFElementName.ImportObject, unique);
            return result;
        }

        public XmlElement GetTextInsetWithUnique(int unique)
        {
            return GetElementWithUnique(MIFElementName.TextInset, unique);
        }

        /// <summary>
        /// Returns the parent element of the element with the given name and unique.
        /// </summary>
        /// <param name="elementName">Name of element, which has a unique child</param>
        /// <param name="unique">Unique identifier</param>
        /// <returns></returns>
        private XmlElement GetElementWithUnique(MIFElementName elementName, int unique)
        {
            if (elementsByUnique == null)
            {
                elementsByUnique = new Dictionary<MIFElementName, Dictionary<int, XmlElement>>();
            }
            // The first request for an element name scans the whole document once via
            // //Name/Unique and maps each unique's text to its parent element; int.Parse throws on
            // non-numeric text, and ToDictionary throws if two elements of that name share a
            // unique, whereas FillAllUniques only warns about duplicates.
            if (!elementsByUnique.ContainsKey(elementName))
            {
                // For Para this yields "//Para/Unique".
                string xpath = string.Format("//{0}/{1}", elementName, XmlName.Unique);
                var uniqueElements = SelectNodes<XmlElement>(xpath);

                elementsByUnique.Add(elementName, uniqueElements.ToDictionary(uniqueElement => int.Parse(uniqueElement.InnerText),
                    uniqueElement => uniqueElement.ParentNode as XmlElement));
            }

            // A unique that is missing for this element name gives null rather than an exception.
            if (elementsByUnique[elementName].ContainsKey(unique))
            {
                return elementsByUnique[elementName][unique];
            }

            return null;
        }

        public XmlElement[] GetXRefFormats()
        {
            return SelectNodes<XmlElement>(MIFElementName.XRefFormats, MIFElementName.XRefFormat).ToArray();
        }

        public XmlElement GetXRefFormatWithSafeName(string name)
        {
            // The XPath comes from MIFXRefFormat; the first match is returned, or null.
            return SelectNodes<XmlElement>(MIFXRefFormat.GetXPathForSafeNamedDefinition(name)).FirstOrDefault();
        }

        public XmlElement[] GetColorCatalog()
        {
            return SelectNodes<XmlElement>(MIFElementName.ColorCatalog, MIFElementName.Color).ToArray();
        }

        public XmlElement GetColorCatalogElement()
        {
            return SelectNodes<XmlElement>(MIFElementName.ColorCatalog).FirstOrDefault();
        }

        public void AddDocumentPrintProcessColor(string colorName)
        {
            // Without a Document element the call logs a message and throws instead of silently
            // doing nothing.
            if (document != null)
            {
                document.AddDocumentPrintProcessColor(colorName);
            }
            else
            {
                Console.WriteLine("AddDocumentPrintProcessColor(): No 'Document' Element found");
                throw new SFMIFException();
            }
        }

        public XmlElement[] GetAddedColors()
        {
            // Returns the ColorTag children, not the Color elements, of colors whose SFAdded
            // attribute equals MIFBoolean.Yes.
            return SelectNodes<XmlElement>(string.Format("{0}/{1}[@{2}='{3}']/ColorTag", MIFElementName.ColorCatalog, MIFElementName.Color,
                MIFSFXmlAttribute.SFAdded, MIFBoolean.Yes)).ToArray();
        }

        public XmlElement[] GetParagraphFormatCatalog()
        {
            return SelectNodes<XmlElement>(MIFElementName.PgfCatalog, MIFElementName.Pgf).ToArray();
        }

        public XmlElement[] GetCharacterFormatCatalog()
        {
            return SelectNodes<XmlElement>(MIFElementName.FontCatalog, MIFElementName.Font).ToArray();
        }

        public XmlElement[] GetParagraphTagsFromCatalog()
        {
            return SelectNodes<XmlElement>(MIFElementName.PgfCatalog, MIFElementName.Pgf, XmlName.PgfTag).ToArray();
        }

        public XmlElement[] GetElementsToMove()
        {
            // Each name gets a "//" prefix so that matches are found anywhere in the document.
            var elementsToMove = MIFContainerBase.ElementsToMove.Select(move => "//" + move).ToArray();
            // Unions the prefixed names and keeps only elements whose parent is a ParaLine and
            // that carry no SFMoveId attribute yet; for names A and B the query reads
            // (//A|//B)[name(..)='ParaLine'][not(@SFMoveId)].
            return SelectNodes<XmlElement>(
                string.Format("({0})[name(..)='{1}'][not(@{2})]",
                        string.Join("|", elementsToMove),
                        MIFElementName.ParaLine,
                        MIFSFXmlAttribute.SFMoveId)
                ).ToArray();
        }

        public List<int> GetMissingMarkerPlaceholders()
        {

            // Selects Marker elements that sit directly under a Para element.
            XmlElement[] markerElements = SelectNodes<XmlElement>("/", MIFElementName.Para, MIFElementName.Marker).ToArray();
            List<int> missingMarkerMoveIds = new List<int>();

            foreach (XmlElement markerElement in markerElements)
            {
                MIFMarker marker = new MIFMarker(markerElement);
                MIFParagraph paragraph = new MIFParagraph(markerElement.ParentNode as XmlElement);
                int moveId = marker.MoveId;

                // A move id is collected when the paragraph's own lookup for that id returns null;
                // the list may hold the same id more than once.
                if (paragraph.GetMarker(moveId) == null)
                {
                    missingMarkerMoveIds.Add(moveId);
                }
            }
            return missingMarkerMoveIds;
        }

        public List<int> GetMissingXRefPlaceholders()
        {
            XmlElement[] xrefElements = SelectNodes<XmlElement>("/", MIFElementName.Para, MIFElementName.XRef).ToArray();
            List<int> missingXRefMoveIds = new List<int>();

            foreach (XmlElement xrefElement in xrefElements)
            {
                MIFXRef xref = new MIFXRef(xrefElement);
                MIFParagraph paragraph = new MIFParagraph(xrefElement.ParentNode as XmlElement);
                int moveId = xref.MoveId;
                string xrefName = xref.XRefName;

                // Same check as for markers, but the paragraph lookup matches on both the move id
                // and the cross-reference name.
                if (paragraph.GetXRef(moveId, xrefName) == null)
                {
                    missingXRefMoveIds.Add(moveId);
                }
            }
            return missingXRefMoveIds;
        }

        public XmlElement GetMarker(int unique)
        {
            // Shares the per-name cache with the other unique lookups.
            return GetElementWithUnique(MIFElementName.Marker, unique);
        }

        public XmlElement[] GetInsetPlaceholders()
        {
            return SelectNodes<XmlElement>("/", MIFElementName.SFMIFInsets, MIFElementName.SFMIFInset).ToArray();
        }

        /// <summary>
        /// Replaces the source language IDs with the target language ID
        /// </summary>
        /// <param name="sourceLanguage"></param>
        /// <param name="targetLanguage"></param>
        public void ReplaceLanguages(string sourceLanguage, string targetLanguage)
        {
            List<XmlElement> documentLanguages;
            // Matches FLanguage and PgfLanguage elements anywhere in the document whose text
            // equals sourceLanguage exactly, and overwrites the text of each one.
            documentLanguages = SelectNodes<XmlElement>(
                                            string.Format("(//{0}|//{1})[text()='{2}']",
                                            XmlName.FLanguage, XmlName.PgfLanguage, sourceLanguage)).ToList();

            documentLanguages.ForEach(lang => lang.InnerText = targetLanguage);

        }

        /// <summary>
        /// Gets all ImportObjects in the MIFFile. The result list may be limited to MIF supported files.
        /// Please note that import object and inset numbering space are not the same. 
        /// </summary>
        /// <param name="supportedOnly"></param>
        /// <returns></returns>
        public XmlElement[] GetAllImportObjects(bool supportedOnly = true)
        {
            // The filter XPath comes from MIFImportObject; by default it limits the result to
            // supported files.
            return SelectNodes<XmlElement>(MIFImportObject.GetFilterXPath(MIFImportObject.FilterXPathBegin.Global, null, supportedOnly)).ToArray();
        }

        /// <summary>
        /// Retrieves the VariableFormats element.
        /// </summary>
        public XmlElement GetVariableFormats()
        {
            return SelectNodes<XmlElement>(MIFElementName.VariableFormats).FirstOrDefault();
        }

        public MIFVariableFormats AddVariableFormats()
        {
            // Throws when no Document element was found at construction.
            if (document == null)
            {
                Console.WriteLine("AddVariableFormats(): no element 'Document' found.");
                throw new SFMIFException();
            }
            else
            {
                // Each call builds a new MIFVariableFormats wrapper from the container, this root
                // and the document.
                return new MIFVariableFormats(container, this, document);
            }
        }

        /// <summary>
        /// The member names are turned into element names with ToString, so renaming a member
        /// changes the XPath it produces.
        /// </summary>
        private enum XmlName
        {
            PgfTag,
            TextFlow,
            DPrintProcessColor,
            FLanguage,
            PgfLanguage,
            Unique,
        }
    }
}
