/*
 * Converts a book's document XAML between its stored form, where sentences appear as t:Span
 * placeholders that carry only a TranslationSetID, and its displayed form with the full spans
 * loaded from the database, and writes edited paragraphs back as translation units. Most work runs
 * on an XmlDocument that LoadAsXml parses lazily from currentXaml; SelectNodes triggers that
 * parse, and edits only reach the XAML property after SyncXaml copies the tree back.
 * GetXamlBackFromIdsAsync expands placeholders in place. WriteDocumentInDb splits each paragraph
 * into segments and passes them through SaveTranslationUnits, MatchOrSaveTranslationUnit,
 * GetEqualTranslation and SaveSpansInDatabase, then puts placeholders back and records paragraph
 * and translation positions through DocPositions. ValidateXamlAndGetSpans instead groups each
 * paragraph's spans by translation id, optionally with one child validator per module.
 */
namespace SingleFeeder
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.IO;
    using Telerik.Windows.Documents.Model;
    using System.ComponentModel;
    using System.Windows;
    using System.Diagnostics;

    /// <summary>
    /// Class responsible for xaml validation.
    /// After the document is opened in Editor we need to replace the translation ids with the right content form the database.
    /// This class is also responsible for creating the document childs which are added to the markup.
    /// </summary>
    public class XamlValidator
    {
        /// <summary>
        /// Resolved in the base constructor. Every read and write of spans, styles, document XML
        /// and save state goes through this object.
        /// </summary>
        private IDatabaseCommands dbmanager = null;
        /// <summary>
        /// Used here only to compute CRC32 strings of span text, both for storing spans and for
        /// finding existing ones by CRC.
        /// </summary>
        private IHelperFunctions helperFunc = null;
        /// <summary>
        /// Source XAML. Once doc has been parsed, edits go to doc and reach this string only when
        /// SyncXaml runs.
        /// </summary>
        private string currentXaml = "";
        /// <summary>
        /// Language short code used by SpanSegmentation and by MatchOrSaveTranslationUnit. It is
        /// set by the four-argument constructor or by WriteDocumentInDb.
        /// </summary>
        private string languagesShort;
        private List<string> seperators = new List<string>();
        private List<string> blacklist = new List<string>();
        /// <summary>
        /// Together with bookId, this keys the DocumentPositionContainer and decides whether module
        /// spans can be loaded; only the Satellite tree includes them.
        /// </summary>
        private DocumentTree tree;
        private List<Span> allSpans = new List<Span>();
        private int bookId = 0;
        private List<string> allSpansAsString = new List<string>();
        private List<int> allSeperatorMatchesForOneSpan = new List<int>();
        private string newParagraph = "";
        /// <summary>
        /// This regex is exactly for one paragraph>...</paragraph>
        /// </summary>
        public static Regex RegexForParagraphSingleLine = new Regex(
            @"<t:Paragraph(.+?)</t:Paragraph>",
            RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// Hyperlink range markers are only containers. WriteDocumentInDb skips them without
        /// closing the current segment.
        /// </summary>
        private const string hyperlinkStartName = "t:HyperlinkRangeStart";
        private const string hyperlinkEndName = "t:HyperlinkRangeEnd";
        /// <summary>
        /// Fallback pattern: it runs from "&lt;t:Paragraph" to the first "/&gt;", which suits
        /// paragraphs written without a closing tag. getXamlBackFromIds tries it only when no full
        /// paragraph element matches.
        /// </summary>
        private static Regex regexForParagraph = new Regex(@"<t:Paragraph(.+?)/>", RegexOptions.Compiled);
        /// <summary>
        /// Project all nodes including the newline char in the subsequent line.
        /// </summary>
        private static Regex regexAnyNode = new Regex(@"(<.+?>\r{1,}\n{1,}[ ]{1,})", RegexOptions.Compiled);
        private static System.Collections.Generic.Dictionary<string, Regex> dictBlacklistRegex = new System.Collections.Generic.Dictionary<string, Regex>();
        /// <summary>
        /// Null until LoadAsXml runs. All XPath queries and in-place edits work on this tree.
        /// </summary>
        private XmlDocument doc = null;
        /// <summary>
        /// Holds the prefixes from the namespaces array. Without it, XPath expressions using t:, s:
        /// or custom1: cannot be evaluated.
        /// </summary>
        private XmlNamespaceManager mgr = null;
        /// <summary>
        /// Lazily filled cache of all style definitions, used by GetDisplayStyleName. LoadAsXml
        /// clears it because the elements belong to the old tree.
        /// </summary>
        private List<XmlElement> styleDefinitions = null;
        /// <summary>
        /// Cache from style Name to DisplayName. Names with no definition are cached as null so
        /// they are not searched again.
        /// </summary>
        private Dictionary<string, string> styleDefinitionNames = null;
        /// <summary>
        /// Matches every paragraph at any depth, including paragraphs inside tables and sections.
        /// </summary>
        private const string paragraphXPath = "//t:Paragraph";
        /// <summary>
        /// Path is relative to the document node, so it only matches when t:RadDocument is the root
        /// element.
        /// </summary>
        private const string styleDefinitionsXPath = "t:RadDocument/t:RadDocument.Styles/s:StyleDefinition";
        /// <summary>
        /// Restricts style definitions to paragraph styles that name a linked character style.
        /// </summary>
        private const string styleDefinitionsParagraphFilter = "[@Type='Paragraph'][@LinkedStyleName]";
        private const string nameAttribute = "Name";
        private const string displayNameAttribute = "DisplayName";
        /// <summary>
        /// Read once in the constructor. It chooses between sentence segmentation and the simpler
        /// split into runs of spans and images in SaveTranslationUnits.
        /// </summary>
        private bool isSegmentationBySentence = false;
        /// <summary>
        /// Set when a segment could not be matched during quick save or when its save failed.
        /// WriteDocumentInDb then marks the book ChangeInSpans instead of SegmentsSaved.
        /// </summary>
        private bool editmodeDetected = false;
        /// <summary>
        /// Progress reporter for ValidateXamlAndGetSpans. It is handed to module validators so all
        /// paragraphs report to one progress bar.
        /// </summary>
        private BackgroundWorkerWrapper bgwWrapper = null;
        /// <summary>
        /// Prefix/URI pair: index 0 is the prefix "t" and index 1 the namespace URI. Both are used
        /// to create t:Span elements and, as format arguments, to strip xmlns:t declarations.
        /// </summary>
        private static string[] namespaceT = new string[]
        {
            "t", "clr-namespace:Telerik.Windows.Documents.Model;assembly=Telerik.Windows.Documents"
        };
        /// <summary>
        /// Flat list of prefix/URI pairs: even indexes are prefixes and odd indexes URIs. The empty
        /// prefix registers the presentation namespace as default. LoadAsXml walks the array two
        /// entries at a time.
        /// </summary>
        private static string[] namespaces = namespaceT.Concat(new string[]
        {
            string.Empty, "http://schemas.microsoft.com/winfx/2006/xaml/presentation",
            "s", "clr-namespace:Telerik.Windows.Documents.Model.Styles;assembly=Telerik.Windows.Documents",
            "r", "clr-namespace:Telerik.Windows.Documents.Model.Revisions;assembly=Telerik.Windows.Documents",
            "n", "clr-namespace:Telerik.Windows.Documents.Model.Notes;assembly=Telerik.Windows.Documents",
            "th", "clr-namespace:Telerik.Windows.Documents.Model.Themes;assembly=Telerik.Windows.Documents",
            "custom1", "clr-namespace:SingleFeeder;assembly=sfEditor_"
        }).ToArray();
        /// <summary>
        /// Created on first access with the current languagesShort. WriteDocumentInDb nulls it
        /// after changing the language.
        /// </summary>
        private SpanSegmentation _spanSegmentation = null;
        /// <summary>
        /// Created on first access from bookId and tree, so both must be set before any paragraph
        /// or translation is registered.
        /// </summary>
        private DocumentPositionContainer _docPositions = null;
        /// <summary>
        /// Filled by GetLinkedStyleNamesParagraphToCharacter, mapping a paragraph style name to its
        /// LinkedStyleName.
        /// </summary>
        private Dictionary<string, string> styleNamesParagraphToCharacter = null;
        /// <summary>
        /// Outer XPath for SelectParagraphNodes; {0} receives the inner conditions joined with " or
        /// ".
        /// </summary>
        private const string paragraphXpathOuterFormat = "//t:Paragraph[{0}]";
        private const string paragraphXpathInnerFormat = "contains(@Tag, '{0}')";
        /// <summary>
        /// Returned by MatchOrSaveTranslationUnit when quick save finds no match. Positive returns
        /// are translation ids.
        /// </summary>
        private const int NoMatch = -1;
        /// <summary>
        /// Returned when SaveSpansInDatabase fails. SaveTranslationUnits treats it, like any other
        /// value that is neither positive nor NoMatch, as failure and returns null.
        /// </summary>
        private const int ErrorSavingSpan = -2;

        /// <summary>
        /// NumberInDocument with ImageInline 
        /// </summary>
        private Dictionary<SFImageInlineTag, XmlElement> imagesWithNumberInDocument = null;

        private enum EditSpansBehavior
        {
            CompareFirst = 0,
            Update = 1,
            Insert = 2,
        }

        #region ctors
        /// <summary>
        /// Basic ctor for interactions with xaml. 
        /// </summary>
        public XamlValidator(bool checkSegmentation = true)
        {
            // The resolver supplies the database and helper implementations, and every constructor
            // chains here.
            dbmanager = SF_Resolver.Resolve<IDatabaseCommands>();
            helperFunc = SF_Resolver.Resolve<IHelperFunctions>();

            // Passing false skips the database query; isSegmentationBySentence then stays false
            // and segments are split only between text and images.
            if (checkSegmentation)
            {
                // Read once per instance; later changes in the database do not affect this
                // validator.
                isSegmentationBySentence = dbmanager.GetIsSegmentationBySentence().Value;
            }
        }

        /// <summary>
        /// Used for unittest.
        /// </summary>
        /// <param name="xaml"></param>
        public XamlValidator(string xaml) : this()
        {
            // Sets only the XAML. bookId stays 0 and tree keeps its default until another
            // constructor or caller sets them.
            currentXaml = xaml;
        }

        /// <summary>
        /// Parses currentXaml into doc on first use, or again when doAnyway is true. A forced
        /// reparse discards any doc edits that SyncXaml has not copied back.
        /// </summary>
        private void LoadAsXml(bool doAnyway = false)
        {
            if (doc == null || doAnyway)
            {
                doc = new XmlDocument();
                // With no resolver, the parser does not fetch external DTDs or entities while
                // loading the XAML.
                doc.XmlResolver = null;
                // Keeps whitespace nodes between elements, so the XML SyncXaml writes back keeps
                // the original layout.
                doc.PreserveWhitespace = true;
                doc.LoadXml(currentXaml);
                mgr = new XmlNamespaceManager(doc.NameTable);
                // Steps by two because namespaces stores a prefix followed by its URI; for
                // example, i = 2 registers "s" with the Styles namespace.
                for (int i = 0; i < namespaces.Length; i += 2)
                {
                    this.mgr.AddNamespace(namespaces[i], namespaces[i + 1]);
                }
                // These caches hold data or elements from the previous tree, so they are reset
                // together with the new document.
                styleDefinitions = null;
                styleDefinitionNames = new Dictionary<string, string>();
                paragraphBuffer = null;
            }
        }

        /// <summary>
        /// namespaceT supplies the format arguments, so {0} becomes "t" and {1} its URI. This
        /// removes the xmlns:t declaration that .NET writes when the inner or outer XML of an
        /// element is taken out of its document.
        /// </summary>
        private string replaceXmlns(string xml)
        {
            return xml.Replace(string.Format(" xmlns:{0}=\"{1}\"", namespaceT), string.Empty);
        }

        /// <summary>
        /// Ctor for opening a book. The parameters are: 
        /// the xaml from db, the bookid to map spans, the current tree to map spans and the language short for
        /// translation calls.
        /// </summary>
        /// <param name="xaml"></param>
        /// <param name="bookId"></param>
        /// <param name="tree"></param>
        /// <param name="langshort"></param>
        public XamlValidator(string xaml, int bookId, DocumentTree tree, string langshort) : this(xaml, bookId, tree)
        {
            // Stores the language used for later segmentation and span lookups.
            languagesShort = langshort;
        }

        /// <summary>
        /// Ctor for checking translations in validation dialog.
        /// </summary>
        /// <param name="xaml"></param>
        /// <param name="bookId"></param>
        /// <param name="tree"></param>
        public XamlValidator(string xaml, int bookId, DocumentTree tree) : this(xaml)
        {
            // bookId and tree identify the document for position registration and database span
            // queries.
            this.bookId = bookId;
            this.tree = tree;
        }

        public XamlValidator(int bookId, DocumentTree tree) : this()
        {
            this.bookId = bookId;
            this.tree = tree;
            // Loads the stored XAML of the book from the database instead of taking it from the
            // caller.
            this.currentXaml = this.dbmanager.GetDocumentXml(bookId);
        }
        #endregion

        /// <summary>
        /// Filled by LinkMIFUniques: MIF unique of a paragraph mapped to the first translation id
        /// found in it.
        /// </summary>
        public Dictionary<int, int> MIFUniquesAndTranslationIds { get; private set; }

        /// <summary>
        /// Module document id mapped to its XAML, set by GetXamlBackFromIdsAsync and
        /// ValidateXamlAndGetSpans.
        /// </summary>
        public Dictionary<int, string> ModuleXamls { get; private set; }

        public Dictionary<int, string> ModuleNames { get; private set; }

        /// <summary>
        /// One validator per module; filled only when ValidateXamlAndGetSpans runs with
        /// includeModules.
        /// </summary>
        public Dictionary<int, XamlValidator> ModuleValidators { get; private set; }

        /// <summary>
        /// Set as a side effect of GetSpansOfCurrentBook.
        /// </summary>
        public int StylesheetId { get; private set; }

        public string XAML
        {
            get
            {
                return currentXaml;
            }
            // Setting the string does not reparse doc. If doc is already loaded, queries keep
            // working on the old tree until LoadAsXml(true) runs.
            set
            {
                currentXaml = value;
            }
        }

        public bool HasXaml
        {
            get
            {
                return !string.IsNullOrEmpty(currentXaml);
            }
        }

        public SpanSegmentation SpanSegmentation
        {
            get
            {
                // Created lazily so it uses whatever languagesShort holds at first use.
                if (_spanSegmentation == null)
                {
                    _spanSegmentation = new SpanSegmentation(languagesShort);
                }
                return _spanSegmentation;
            }
        }

        private DocumentPositionContainer DocPositions
        {
            get
            {
                // Collects paragraph and translation registrations in memory until
                // WriteDocumentPositions flushes them.
                if (_docPositions == null)
                {
                    _docPositions = new DocumentPositionContainer(bookId, tree);
                }
                return _docPositions;
            }
        }

        /// <summary>
        /// Getter for all Sections in Document 
        /// </summary>
        /// <param name="startBlock"></param>
        /// <param name="foundOnes"></param>
        public void getSectionsWithGliederung(DocumentElement startBlock, ref List<Section> foundOnes)
        {
            // Only Section blocks are examined. The start section is added when its Tag is
            // non-empty, and child sections are searched recursively, so deeper tagged sections
            // are also collected.
            if (startBlock is Section)
            {
                Section section = startBlock as Section;
                if (doesSectionHaveGliederung(section))
                {
                    foundOnes.Add(section);
                }

                foreach (Block bl in section.Blocks)
                {
                    if (bl is Section)
                    {
                        getSectionsWithGliederung(bl, ref foundOnes);
                        // one more check should be necesssary, because the recursion loops on the inlay sections as well. So its not centralized.
                        if (doesSectionHaveGliederung(bl as Section))
                        {
                            foundOnes.Add(bl as Section);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checkmethod wether a section contains a gliederung
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private bool doesSectionHaveGliederung(Section s)
        {
            // A section counts as having a Gliederung when its Tag is neither null nor empty.
            if (s.Tag != null)
            {
                if (s.Tag.Length > 0)
                {
                    return true;
                }
            }
            return false;
        }

        public static string ReplaceTabs(string xaml)
        {
            // Turns the tab marker back into the XML character reference, e.g. "a0#0#0#Tb" becomes
            // "a&#x9;b", which parses as a tab.
            while (xaml.Contains("0#0#0#T"))
            {
                xaml = xaml.Replace("0#0#0#T", "&#x9;");
            }
            return xaml;
        }

        public static string EncodeTabs(string xaml)
        {
            // Replaces real tab characters with the marker, e.g. "a\tb" becomes "a0#0#0#Tb".
            // ReplaceTabs reverses this.
            while (xaml.Contains("\t"))
            {
                xaml = xaml.Replace("\t", "0#0#0#T");
            }
            return xaml;
        }

        /// <summary>
        /// Validates the converted Byte[] serialized Xaml with the linked database.
        /// </summary>
        /// <param name="XAML"></param>
        /// <param name="langshort"></param>
        /// <returns>new XAML</returns>
        public string validateXAML(string XAML, string langshort)
        {
            // XAML without any TranslationSetID attribute is returned unchanged. Otherwise the
            // placeholders are expanded, tab markers are decoded and isSeperated="true" attributes
            // are removed.
            if (XAML.Contains("TranslationSetID="))
            {
                // Removes every CRLF before the paragraph regexes run, so the returned XAML no
                // longer contains these line breaks.
                XAML = XAML.Replace("\r\n", "");
                XAML = getXamlBackFromIds(XAML, langshort);
                XAML = XAML.Replace("0#0#0#T", "&#x9;");
                XAML = XAML.Replace("isSeperated=\"true\"", "");
            }
            return XAML;
        }

        /// <summary>
        /// This method validates without changing any values (inline with validated function [getXamlBackFromIds()])
        /// NOTE: Be sure that this function is running in a background worker or thread. 
        /// No UI interaction is allowed.
        /// 
        /// Checks for TranslationIDs.
        /// If found, it will be exchange with the right text.
        /// </summary>
        /// <param name="langshort"></param>
        /// <param name="error">True if NotFounds are in XAML</param>
        /// <returns></returns>
        public void validateXAMLAsync(string langshort, BackgroundWorkerWrapper worker, out bool error)
        {
            // Works on this instance's XAML and doc rather than on a passed string. The worker
            // receives one progress step per placeholder span.
            GetXamlBackFromIdsAsync(langshort, worker, out error);
        }
        /// <summary>
        /// Choose path between id xaml or xaml (Find is used)   
        /// </summary>
        /// <param name="sXaml"></param>
        /// <param name="sPara"></param>
        /// <param name="langshort"></param>
        /// <returns></returns>
        private string getXamlBackFromTranslationIds(string sXaml, string sPara, string langshort)
        {
            // For each span in the paragraph text that carries a TranslationSetID, loads that
            // unit's spans from the database and replaces the placeholder text with them.
            Regex reg = SFSpan.RegExAnySpan;

            if (reg.IsMatch(sPara))
            {
                foreach (Match m in reg.Matches(sPara))
                {
                    var fromthere = m.ToString();
                    // Spans without a translation id are already full content and are left as they
                    // are.
                    if (!fromthere.Contains("TranslationSetID=\""))
                    {
                        continue;
                    }

                    // Reads the digits between TranslationSetID=" and the following " />. It gives
                    // -1 when that end is missing and 0 when the digits do not parse.
                    int translationSetId = getTranslationIDfromParagraphOrSpan(fromthere);

                    var spans = SFSpan.LoadFromDB(translationSetId, langshort, false);
                    string newText = SFSpan.ListToString(spans);

                    sPara = sPara.Replace(m.ToString(), newText);
                    // Replace works on text, not on position, so every identical placeholder
                    // elsewhere in the document is expanded at the same time. Only sXaml is
                    // returned; the updated sPara is local to this call.
                    sXaml = sXaml.Replace(m.ToString(), newText);
                }
            }
            return sXaml;
        }

        public static bool doesDocumentContainNotFounds(RadDocument doc)
        {
            // Returns true as soon as any span's Tag matches the not-found pattern. A null
            // document, or one whose spans all lack such tags, gives false.
            if(doc != null)
            {
                var spans = doc.EnumerateChildrenOfType<Telerik.Windows.Documents.Model.Span>();
                foreach (var s in spans)
                {
                    if (s.Tag != null)
                    {
                        if (SFSpanTag.RegexNotFoundId.IsMatch(s.Tag))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public static int GetBookSaveStatus(int bookID)
        {
            // Static, so it resolves its own database commands instead of using an instance's.
            IDatabaseCommands d = SF_Resolver.Resolve<IDatabaseCommands>();  
            return d.GetDocumentSaveStatus(bookID);
        }

        public static BookSaveState convertValueToEnum(int value)
        {
            // Parses the number's text. A numeric string that matches no named member still parses
            // and gives an unnamed enum value instead of failing.
            return (BookSaveState)Enum.Parse(typeof(BookSaveState), value.ToString());
        }

        /// <summary>
        /// Get lang specific spanned content from  database. The XAML is targeted for display.  
        /// </summary>
        /// <param name="Xaml"></param>
        /// <param name="langshort"></param>
        /// <returns></returns>
        public string getXamlBackFromIds(string Xaml, string langshort)
        {
            // Full paragraph elements are preferred. Matches come from the string as it was before
            // the loop, and each replacement is done by text, so rewriting Xaml inside the loop
            // does not disturb the remaining matches.
            if (RegexForParagraphSingleLine.IsMatch(Xaml))
            {
                foreach (var m in RegexForParagraphSingleLine.Matches(Xaml))
                {
                    Match m1 = ((Match)m);
                    string sPara = m1.ToString();
                    Xaml = getXamlBackFromTranslationIds(Xaml, sPara, langshort);
                }
            }
            else if (regexForParagraph.IsMatch(Xaml))
            {
                foreach (Match m in regexForParagraph.Matches(Xaml))
                {
                    string sPara = m.ToString();
                    Xaml = getXamlBackFromTranslationIds(Xaml, sPara, langshort);
                }
            }
            return Xaml;
        }

        /// <summary>
        /// Loads all spans of the book in one query and replaces each placeholder element in doc
        /// with its expanded spans. error is true when any translation id could not be built from
        /// the database rows.
        /// </summary>
        public void GetXamlBackFromIdsAsync(string langshort, BackgroundWorkerWrapper worker, out bool error)
        {
            Dictionary<int, List<SFSpan>> spansFromDb;
            Dictionary<int, string> modulXamls, modulNames;
            List<int> errorTranslationIds;
            GetSpansOfCurrentBook(langshort, false, out modulXamls, out modulNames, out spansFromDb, out errorTranslationIds);
            error = errorTranslationIds.Count > 0;
            ModuleXamls = modulXamls;
            ModuleNames = modulNames;

            // Must run before the loop because OverrideStyleNames reads the style map it fills.
            GetLinkedStyleNamesParagraphToCharacter();
            List<XmlElement> placeholderSpans = GetAllPlaceholderSpans();
            // One progress run per placeholder; the bar is initialised here only when the worker
            // has a single operation.
            worker.CurrentNumberOfRuns = placeholderSpans.Count;
            if (worker.TotalNumberOfOperations == 1)
            {
                worker.InitProgress();
            }
            foreach (XmlElement v in placeholderSpans)
            {
                string rawID = v.GetAttribute(SFSpan.Attribute.TranslationSetID.ToString());
                int parsedID;
                string insertXml;

                // Placeholders were selected by the presence of the attribute, so only a
                // non-numeric value skips the expansion. Such an element stays in the tree, but
                // progress is still reported.
                if (rawID != null && int.TryParse(rawID, out parsedID))
                {
                    if (spansFromDb.ContainsKey(parsedID))
                    {
                        //Correct span style names that are different from of their paragraph, e.g. the paragraph is set to bold but the create-in-process character style is not.
                        //This should only be done when writing to the satellite in order to not cause additional changes in the editor.
                        spansFromDb[parsedID].OverrideStyleNames(styleNamesParagraphToCharacter);

                        // Known ids expand to all spans of the unit, images included. Unknown ids
                        // fall back to a span built only from the id.
                        insertXml = SFSpan.ListToStringWithImages(spansFromDb[parsedID]);
                    }
                    else
                    {
                        insertXml = new SFSpan(parsedID).ToString();
                    }
                    // The new markup is parsed inside the placeholder, each resulting element is
                    // moved in front of it, and then the placeholder is removed. The expanded
                    // spans end up exactly where the placeholder was.
                    v.InnerXml = insertXml;
                    foreach (XmlElement child in v.ChildNodes.OfType<XmlElement>().ToList())
                    {
                        v.ParentNode.InsertBefore(v.RemoveChild(child), v);
                    }
                    v.ParentNode.RemoveChild(v);
                }
                worker.ReportProgress(false, false);
            }
            // After expansion, any Text attribute that still holds the tab marker gets a real tab
            // back. SyncXaml later writes it as &#x9;.
            List<XmlElement> spansWithEscapedTabs = SelectNodes(string.Format("//t:Span[contains(@{0}, '0#0#0#T')]", SFSpan.Attribute.Text)).OfType<XmlElement>().ToList();
            foreach (XmlElement span in spansWithEscapedTabs)
            {
                string value = span.GetAttribute(SFSpan.Attribute.Text.ToString());
                value = value.Replace("0#0#0#T", "\t");
                span.SetAttribute(SFSpan.Attribute.Text.ToString(), value);

            }
            // ApplyWhiteImages ends with SyncXaml, so the XAML property reflects all of the
            // expansions above.
            ApplyWhiteImages();
        }

        internal List<XmlElement> GetAllPlaceholderSpans()
        {
            // Placeholders are t:Span elements anywhere in the document that have a
            // TranslationSetID attribute.
            List<XmlElement> placeholderSpans = SelectNodes(string.Format("//t:Span[@{0}]", SFSpan.Attribute.TranslationSetID)).OfType<XmlElement>().ToList();
            return placeholderSpans;
        }
        private void GetLinkedStyleNamesParagraphToCharacter()
        {
            // Builds the map from paragraph style Name to LinkedStyleName. ToDictionary throws if
            // two such definitions share a Name.
            XmlNodeList nodes = SelectNodes(styleDefinitionsXPath + styleDefinitionsParagraphFilter);
            styleNamesParagraphToCharacter = nodes.OfType<XmlElement>().ToDictionary(
                        elem => elem.GetAttribute(nameAttribute),
                        elem => elem.GetAttribute("LinkedStyleName")
                        );
        }

        /// <summary>
        /// Collects all spans of current book and its modules (if includeModules is true) collected as list. 
        /// For paragraph calculations this function should be used. Opposite of PopulateLastParagraph().
        /// </summary>
        /// <param name="langshort"></param>
        /// <param name="includeModules"></param>
        public void GetSpansOfCurrentBook(string langshort, bool includeModules,
            out Dictionary<int, string> moduleXamls,
            out Dictionary<int, string> moduleNames,
            out Dictionary<int, List<SFSpan>> allSpans,
            out List<int> errorTranslationIds)
        {
            // Modules are requested only for the Satellite tree with includeModules set; otherwise
            // the module outputs come back from the database without module content.
            allSpans = new Dictionary<int, List<SFSpan>>();
            errorTranslationIds = new List<int>();

            Dictionary<int, int> spanIds, spanTranslationSetIds;
            spanTranslationSetIds = new Dictionary<int, int>();
            Dictionary<int, string> spanTexts;
            spanTexts = new Dictionary<int, string>();
            Dictionary<int, List<int>> styleIds;
            styleIds = new Dictionary<int, List<int>>();
            Dictionary<int, Dictionary<StyleAttribute, object>> styles;
            styles = new Dictionary<int, Dictionary<StyleAttribute,object>>();

            dbmanager.GetSpansAndStyles(bookId, tree == DocumentTree.Satellite && includeModules, langshort, out spanTranslationSetIds, out spanTexts, out spanIds, out styleIds, out styles, out moduleXamls, out moduleNames);
            StylesheetId = dbmanager.GetStylesheetIdFromDocument(bookId);

            // Groups the flat database rows into span lists keyed by translation id. Ids whose
            // rows cannot be assembled are listed in errorTranslationIds instead.
            SFSpan.CollectSpansFromDB(allSpans, spanTranslationSetIds, spanTexts, spanIds, styleIds, styles, errorTranslationIds);
        }

        /// <summary>
        /// Method for linking all paragraphs with the mid via TranslationIDs.
        /// </summary>
        /// <param name="xaml"></param>
        private void LinkMIFUniques(string xaml)
        {
            // Parses the given XAML into a separate document, so doc and currentXaml are not
            // touched.
            var container = new XmlDocument();
            container.XmlResolver = null;

            // Without any MIFUnique text, nothing is parsed and MIFUniquesAndTranslationIds keeps
            // its previous value, which may be null.
            if (xaml.Contains(SFParagraphTagAttribute.MIFUnique.ToString()))
            {
                container.LoadXml(xaml);
                MIFUniquesAndTranslationIds = new Dictionary<int, int>();

                // GetElementsByTagName matches the qualified name, so only paragraphs written with
                // the t prefix are found.
                foreach (XmlElement para in container.GetElementsByTagName("t:Paragraph").OfType<XmlElement>())
                {
                    if (para.HasAttribute("Tag"))
                    {
                        var tagOfPara = new SFParagraphTag(para.GetAttribute("Tag"));

                        //Links the to MIF Unique an de the translation ID within the book
                        if (tagOfPara.MIFUnique > 0 && !MIFUniquesAndTranslationIds.ContainsKey(tagOfPara.MIFUnique))
                        {
                            //MIF Unique has to exist once
                            foreach (XmlElement span in para.GetElementsByTagName("t:Span").OfType<XmlElement>())
                            {
                                int translationSetId;
                                if (span.HasAttribute("TranslationSetID") && int.TryParse(span.GetAttribute("TranslationSetID"), out translationSetId))
                                {
                                    // The first paragraph with a given MIF unique that holds a
                                    // parsable id wins. A paragraph with no such span adds
                                    // nothing, so a later paragraph with the same MIF unique can
                                    // still be recorded.
                                    MIFUniquesAndTranslationIds.Add(tagOfPara.MIFUnique, translationSetId);
                                    break; //Take the first valid TranslationSetID, the rest will be irrelevant
                                }
                            }

                        }
                    }

                }
            }
        }

        /// <summary>
        /// After writing it to the database the paragraph inside xml should contain the correct tags.
        /// </summary>
        /// <param name="inlines"></param>
        /// <param name="allExistingSpans"></param>
        /// <param name="paragraph"></param>
        /// <returns>List of translation units. Null if a translation unit could not be saved</returns>
        public List<SFInline> SaveTranslationUnits(List<SFInline> inlines, Dictionary<int, List<SFSpan>> allExistingSpans = null, SFParagraph paragraph = null, bool correctionMode = false, bool quickSave = false)
        {
            // Turns one segment's inlines into the list that should replace them. Matched or saved
            // text becomes a single placeholder span; anything that cannot be saved as a unit is
            // kept as it is. Returns null only when a database save fails, and the caller then
            // leaves the segment unchanged.
            SFSpan firstSpan;
            bool registeredParagraph = false;
            List<List<SFInline>> seperatedSpans;

            // Sentence mode lets SpanSegmentation split at sentence boundaries. Otherwise the
            // split is only between runs of text spans and other inlines.
            if (this.isSegmentationBySentence)
            {
                seperatedSpans = SpanSegmentation.SeperateSpans(inlines, correctionMode);
            }
            else
            {
                seperatedSpans = SeperateSpansFromImages(inlines);
            }

            List<SFInline> translations = new List<SFInline>();
            foreach (List<SFInline> inlinesToCheck in seperatedSpans)
            {
                // Segments that contain an image skip matching and are kept as they are by the
                // code below.
                if (inlinesToCheck.Count(inline => inline is SFImageInline) == 0)
                {
                    List<SFSpan> spansToCheck = inlinesToCheck.ToSpanList();
                    // A lone placeholder is already saved. It is only registered, with the
                    // paragraph registered once before its first translation so the positions keep
                    // paragraph-then-content order.
                    if (spansToCheck.Count == 1 && (firstSpan = spansToCheck.First()).TranslationSetIdOnly)
                    {
                        if (!registeredParagraph && paragraph != null)
                        {
                            RegisterParagraph(paragraph);
                            registeredParagraph = true;
                        }
                        DocPositions.RegisterTranslation(firstSpan.TranslationSetId);
                        translations.Add(firstSpan);
                        continue;
                    }

                    // A lone span that refers to a module document is registered as a module
                    // position and kept.
                    if (spansToCheck.Count == 1 && (firstSpan = spansToCheck.First()).ChildDocumentId > 0 &&
                        firstSpan.ChildTree == DocumentTree.Module)
                    {
                        DocPositions.RegisterModule(firstSpan.ChildDocumentId);
                        translations.Add(firstSpan);
                        continue;
                    }

                    // Segments containing a NonSentence span are never saved. Outside sentence
                    // mode, whitespace-only segments are skipped as well and stay as plain spans.
                    if (spansToCheck.FirstOrDefault(span => span.NonSentence) == null &&
                         (isSegmentationBySentence || !SpanSegmentation.IsWhitespace(spansToCheck.GetText())))
                    {
                        List<SFSpan> existingSpans = null;

                        // The first positive translation id in the segment picks the stored spans
                        // to compare against. With allExistingSpans null the id is 0, and matching
                        // falls back to the CRC lookup.
                        int matchTranslationSetId = allExistingSpans == null ? 0 :
                            spansToCheck.Where(span => span.TranslationSetId > 0).Select(span => span.TranslationSetId).FirstOrDefault();

                        if (matchTranslationSetId > 0 && allExistingSpans.ContainsKey(matchTranslationSetId))
                        {
                            existingSpans = allExistingSpans[matchTranslationSetId];
                        }

                        // In quick save no new rows are created; an unknown segment comes back as
                        // NoMatch.
                        bool matchOnly = quickSave;
                        int translationId = MatchOrSaveTranslationUnit(spansToCheck, languagesShort, existingSpans: existingSpans, matchOnly: matchOnly);

                        if (translationId > 0)
                        {
                            translations.Add(new SFSpan(translationId, true));
                            if (!registeredParagraph && paragraph != null)
                            {
                                RegisterParagraph(paragraph);
                                registeredParagraph = true;
                            }
                            DocPositions.RegisterTranslation(translationId);

                            continue;
                        }
                        else if (translationId == NoMatch)
                        {
                            // Unmatched spans lose their ids and stay in the paragraph as edited
                            // content. editmodeDetected makes WriteDocumentInDb store the
                            // ChangeInSpans state.
                            spansToCheck.ForEach(span => span.RemoveIds());
                            editmodeDetected = true;
                        }
                        else
                        {
                            // Stops the whole call. Positions registered for earlier segments stay
                            // in DocPositions.
                            return null;
                        }
                    }
                }
                // Segments kept as they are may still contain placeholders, for example next to
                // images. Registering them keeps the position list complete.
                foreach (SFSpan s in inlinesToCheck.OfType<SFSpan>())
                {
                    if (s.TranslationSetIdOnly)
                    {
                        if (!registeredParagraph && paragraph != null)
                        {
                            RegisterParagraph(paragraph);
                            registeredParagraph = true;
                        }
                        DocPositions.RegisterTranslation(s.TranslationSetId);
                    }
                }

                translations.AddRange(inlinesToCheck);
            }
            return translations;
        }

        /// <summary>
        /// Splits into the longest runs of the same kind. For example [span, span, image, span]
        /// becomes [[span, span], [image], [span]]; every inline that is not an SFSpan counts as
        /// the image side.
        /// </summary>
        private List<List<SFInline>> SeperateSpansFromImages(List<SFInline> inlines)
        {
            List<List<SFInline>> seperatedSpans = new List<List<SFInline>>();
 
            //One element per line with interweaved text and images. In the beginning also for sentences consisting of only text spans
            bool before = false;

            List<SFInline> collection = null;
            foreach(var inline in inlines)
            {
                bool current = inline is SFSpan;

                // collection is null for the first inline, so it always opens a group whatever
                // before holds.
                if(current != before || collection == null)
                {
                    collection = new List<SFInline>();
                    seperatedSpans.Add(collection);
                }
                collection.Add(inline);

                before = current;
            }
            return seperatedSpans;
        }

        /// <summary>
        /// (5) This method is calling the translation db adapter and gets all the needed spans from the database. 
        /// It uses the appscope to create the paths in the database.
        /// 
        /// It also uses transaction handling inside.
        /// </summary>
        /// <param name="lang">The language short skeleton, e.g.: DE</param>
        public string WriteDocumentInDb(string lang, BackgroundWorkerWrapper bgwWrapper, bool quickSave)
        {
            // Saves the whole book: loads its stored spans, normalises floating images and variant
            // markers, saves every paragraph segment, puts placeholders in place of saved text,
            // flushes positions, stores the save state and returns the synced XAML.
            Stopwatch watch = new Stopwatch();
            watch.Start();

            // Reset so that only this run decides between SegmentsSaved and ChangeInSpans.
            this.editmodeDetected = false; //check wether a paragraph with assigned spans is there. 
            Dictionary<int, List<SFSpan>> spansFromDb;
            Dictionary<int, int> translationSetIdsFromDb;
            List<int> translationSetIdsWithErrors = new List<int>();

            // The loaded spans are passed to SaveTranslationUnits so unchanged segments can be
            // matched without a CRC query.
            GetSpansOfBook(lang, out spansFromDb, out translationSetIdsFromDb, out translationSetIdsWithErrors);

            this.languagesShort = lang;
            // Cleared so the next SpanSegmentation access builds one for the new language.
            _spanSegmentation = null;

            List<string> spansWithTranslationId = new List<string>();
            List<string> displayXmlList = new List<string>();
            List<int> addedTranslationIDs = new List<int>();
            // Without the force flag, a doc that is already loaded, with any earlier expansion, is
            // reused instead of reparsing the XAML.
            LoadAsXml();
            // ToList takes a snapshot, so moving and replacing nodes below does not change which
            // paragraphs are processed.
            var paragraphs = SelectNodes(paragraphXPath).OfType<XmlElement>().ToList();

            if (bgwWrapper != null)
            {
                bgwWrapper.CurrentNumberOfRuns = paragraphs.Count;
                bgwWrapper.InitProgress();
            }

            //Shift floating images to the correct position for fixing 2113407231 and saving those anchored to a table cell into the satellite
            foreach (XmlElement FIB in SelectNodes(paragraphXPath + '/' + "t:FloatingImageBlock").OfType<XmlElement>().ToArray())
            {
                // The parent is the paragraph that directly contains the floating block. The block
                // is moved to the start of its content: after the last child element whose name
                // contains "Paragraph", or to the very front when there is none.
                XmlElement cell = (XmlElement)FIB.ParentNode;
                XmlElement lastParagraph = cell.SelectNodes("*[contains(name(), 'Paragraph')]").OfType<XmlElement>().LastOrDefault();
                if (lastParagraph == null)
                {
                    cell.PrependChild(cell.RemoveChild(FIB));
                }
                else
                {
                    cell.InsertAfter(cell.RemoveChild(FIB), lastParagraph);
                }
            }

            foreach (XmlElement varElem in this.SelectNodes(paragraphXPath + "/*[self::custom1:VariantRangeStart or self::custom1:VariantRangeEnd]").OfType<XmlElement>().ToArray())
            {
                // Documents may contain variant ranges because they are not removed by RadDocEditor on save. This caused 1819400944.
                // The variant range markers are only used for generating documents but not part of the html used at end user side. Therefore they may be safely removed when saving.
                XmlElement cell = (XmlElement)varElem.ParentNode;
                // Removal happens before the segments are built, so the markers never end up
                // inside a saved unit.
                cell.RemoveChild(varElem);
            }

            foreach (XmlElement para in paragraphs)
            {
                var paraToValidate = para;
                // Snapshot of the child elements, because ReplaceInlines rewrites the paragraph
                // while its segments are processed.
                XmlElement[] children = paraToValidate.ChildNodes.OfType<XmlElement>().ToArray();

                // Paragraphs without child elements are neither saved nor registered in
                // DocPositions.
                if (children.Length == 0)
                {
                    continue;
                }
                //List of consecutive segmentswhich are containeed in a paragraph
                var segments = new List<List<SFInline>>();
                // Spans and inline images collect into the current list. Any other element closes
                // it, so [A, B, X, C] gives the segments [A, B] and [C], and X itself is never
                // saved.
                List<SFInline> segmentToSend = new List<SFInline>();


                //When one span is set to tracked changes (insert) we want to sort it out, because it can not be saved, if we dont filter it
                foreach (XmlElement child in children)
                {
                    //We need to filter out any tracked changes
                    bool finalize = false;
                    if (child.Name == "t:Span")
                    {
                        var span = new SFSpan(child);
                        if (!quickSave)
                        {
                            // Only quick save keeps the ids read from the XAML. Otherwise
                            // RemoveIds clears them before the spans are matched or saved.
                            span.RemoveIds();
                        }
                        segmentToSend.Add(span);
                    }
                    else if (child.Name == "t:ImageInline")
                    {
                        segmentToSend.Add(new SFImageInline(child));
                    }
                    else if (child.Name == hyperlinkStartName || child.Name == hyperlinkEndName)
                    {
                        //Hyperlinks, even within a paragraph, are only containers, we dont want to save those
                        continue;
                    }
                    else
                    {
                        //This is the case for unknown tracked changeses or even images?
                        finalize = true;
                    }

                    // The list is added by reference the first time it is non-empty. Later spans
                    // appended to the same list are therefore included without adding it again.
                    if (segmentToSend.Count > 0 &&
                        (segments.Count == 0 || !segments.Contains(segmentToSend)))
                    {
                        segments.Add(segmentToSend);
                    }

                    // Starts a fresh list only if the current one holds something, so a leading
                    // unknown element does not create an empty segment.
                    if (segmentToSend.Count > 0 && finalize)
                    {
                        segmentToSend = new List<SFInline>();
                    }
                }

                // The paragraph tag is resolved once per paragraph and passed only with the first
                // segment, which registers the paragraph position.
                var paragraphTag = new SFParagraph(paraToValidate);
                // Uses the style definitions of the loaded doc to turn the style name into its
                // display name.
                paragraphTag.DisplayStyleName = GetDisplayStyleName(paragraphTag.StyleName);
                foreach (var segment in segments)
                {
                    bool quicksave = quickSave;
                    List<SFInline> inlines = SaveTranslationUnits(segment, spansFromDb, paragraphTag, quickSave: quicksave);
                    //After the paragraphName is assigned to the first translationUnit, this param has to be null to avoid DocumnetPosition duplicates
                    paragraphTag = null;
                    if (inlines != null)
                    {
                        // Puts the returned placeholders and kept inlines in place of the
                        // segment's original elements.
                        ReplaceInlines(paraToValidate, segment, inlines);
                    }
                    else
                    {
                        // A segment whose save failed stays as it is, and the book is not marked saved.
                        editmodeDetected = true;
                    }
                }
                if (bgwWrapper != null)
                {
                    bgwWrapper.ReportProgress(false, false);
                }
            }

            // Flushes every paragraph, translation and module registration collected during the
            // loop.
            DocPositions.WriteDocumentPositions();

            if (!this.editmodeDetected)
            {
                ApplySentencesSavedState();
            }
            else
            {
                ApplyEditModeState();
            }

            // Spans whose StyleName is a paragraph style are renamed to its linked character style
            // before the XAML is synced.
            CorrectStyleNamesOfRemainingSpans();
            // Copies doc back into currentXaml, and the method returns that string.
            SyncXaml();
                
            watch.Stop();
            TimeSpan elapsed = watch.Elapsed;
            return this.XAML;
        }

        /// <summary>
        /// Replace style name with linked style name
        /// </summary>
        /// <param name="styleName"></param>
        /// <returns></returns>
        private string GetDisplayStyleName(string styleName)
        {
            // A null style name has no display name. Depends on styleDefinitionNames, which exists
            // only after LoadAsXml has run.
            if (styleName == null)
            {
                return null;
            }
            if (styleDefinitionNames.ContainsKey(styleName))
            {
                return styleDefinitionNames[styleName];
            }
            if (styleDefinitions == null)
            {
                styleDefinitions = SelectNodes(styleDefinitionsXPath).OfType<XmlElement>().ToList();
            }
            string displayName = null;
            XmlElement definition = styleDefinitions.FirstOrDefault(def => def.GetAttribute(nameAttribute) == styleName);
            if (definition != null)
            {
                displayName = definition.GetAttribute(displayNameAttribute);
            }
            // The result is cached even when no definition exists. For example, an unknown "Foo"
            // is stored as null and looked up directly next time.
            styleDefinitionNames[styleName] = displayName;
            return displayName;
        }

        /// <summary>
        /// Refreshes the style map, then renames every span's StyleName that is a linked paragraph
        /// style. Only doc is changed; callers must run SyncXaml to see it in XAML.
        /// </summary>
        public void CorrectStyleNamesOfRemainingSpans()
        {
            GetLinkedStyleNamesParagraphToCharacter();
            foreach (XmlElement span in this.SelectNodes(@"//t:Span[@StyleName]").OfType<XmlElement>().ToList())
            {
                XmlAttribute styleNameAttrib = span.Attributes["StyleName"];
                if (styleNamesParagraphToCharacter.ContainsKey(styleNameAttrib.Value))
                {
                    styleNameAttrib.Value = styleNamesParagraphToCharacter[styleNameAttrib.Value];
                }
            }
        }
        private void ReplaceInlines(XmlElement paragraph, List<SFInline> inlines, List<SFInline> replacement)
        {
            // A temporary element is placed before the first original inline, so the replacement
            // goes exactly where the segment started. Because it sits inside the paragraph,
            // prefixes in the replacement markup resolve against the document's declarations.
            XmlElement replacementTemp = (XmlElement)paragraph.InsertBefore(doc.CreateElement("temp"), inlines.First().XmlOrigin);
            replacementTemp.InnerXml = replacement.ListToString();
            // Each inline's XmlOrigin must be a direct child of the paragraph, otherwise
            // RemoveChild throws.
            inlines.ForEach(inline => paragraph.RemoveChild(inline.XmlOrigin));
            // ToList snapshots the new elements, because moving each one changes the temporary
            // element's child list.
            replacementTemp.ChildNodes.OfType<XmlElement>().ToList().ForEach(
                newInline => paragraph.InsertBefore(replacementTemp.RemoveChild(newInline), replacementTemp)
                );

            paragraph.RemoveChild(replacementTemp);
        }
        public void ApplySentencesSavedState()
        {
            //We set the document state to segments_saved, not to childs_loaded, because in this case all the documents inline childs were changed.
            dbmanager.UpdateDocumentSaveState(this.bookId, BookSaveState.SegmentsSaved);
        }

        public void ApplyEditModeState()
        {
            // Marks the book as having spans that are not stored as translation units.
            dbmanager.UpdateDocumentSaveState(bookId, BookSaveState.ChangeInSpans);
        }

        /// <summary>
        /// Like GetSpansOfCurrentBook but without modules and without setting StylesheetId.
        /// translationSetIdsFromDb maps each translation id to its span id.
        /// </summary>
        public void GetSpansOfBook(string lang, out Dictionary<int, List<SFSpan>> spansFromDb, out Dictionary<int, int> translationSetIdsFromDb, out List<int> errorTranslationIds)
        {
            spansFromDb = new Dictionary<int, List<SFSpan>>();
            errorTranslationIds = new List<int>();

            Dictionary<int, string> texts, moduleXamls, moduleNames;
            Dictionary<int, int> spanIds;
            Dictionary<int, List<int>> styleIds;
            Dictionary<int, Dictionary<StyleAttribute, object>> styles;
            dbmanager.GetSpansAndStyles(bookId, false, lang, out translationSetIdsFromDb, out texts, out spanIds, out styleIds, out styles, out moduleXamls, out moduleNames);
            SFSpan.CollectSpansFromDB(spansFromDb, translationSetIdsFromDb, texts, spanIds, styleIds, styles, errorTranslationIds);
        }

        /// <summary>
        /// Check if translation is already existing (f.e. reuse a page number if its unchanged)
        /// </summary>
        /// <param name="testTranslation"></param>
        /// <param name="found"></param>
        /// <returns></returns>
        public bool GetEqualTranslation(List<SFSpan> spans, int translationId, string language, out List<SFSpan> equalSpans, out int equalTranslationId, out int equalSpanId)
        {
            Dictionary<int, List<SFSpan>> crcEqualSpans;
            // Convenience overload that drops the CRC candidates.
            return GetEqualTranslation(spans, translationId, language, out equalSpans, out equalTranslationId, out equalSpanId, out crcEqualSpans);
        }
        /// <summary>
        /// Check if translation is already existing (f.e. reuse a page number if its unchanged)
        /// </summary>
        /// <param name="testTranslation"></param>
        /// <param name="found"></param>
        /// <returns></returns>
        public bool GetEqualTranslation(List<SFSpan> spans, int translationId, string language, out List<SFSpan> equalSpans, out int equalTranslationId, out int equalSpanId, out Dictionary<int, List<SFSpan>> crcEqualSpans)
        {
            // Finds a stored unit with the same text and styles. It hashes the concatenated text,
            // asks the database for units with that CRC in the language, and compares each
            // candidate. equalSpanId can be set even when no full match exists;
            // MatchOrSaveTranslationUnit then reuses that text row.
            var sw = new Stopwatch();
            sw.Start();
            crcEqualSpans = new Dictionary<int, List<SFSpan>>();
            equalSpanId = -1;
            bool paragraphFound = false;
            equalSpans = new List<SFSpan>();
            equalTranslationId = -1;

            // An empty list makes no query and returns false with all ids at -1.
            if (spans.Count > 0)
            {
                string textToTest = SFSpan.TextFromList(spans);
                string testCrc = helperFunc.CRC32OfString(textToTest);

                Dictionary<int, int> findSpanIds, findTranslationSetIds;
                Dictionary<int, string> findTexts;
                Dictionary<int, List<int>> findStyleIds;
                Dictionary<int, Dictionary<StyleAttribute, object>> findStyles;

                // Candidates are processed only when the query returns 1; any other result leaves
                // the outputs at their defaults.
                if (1 == dbmanager.GetSpansAndStyles(translationId, testCrc, language, out findTranslationSetIds, out findTexts, out findSpanIds, out findStyleIds, out findStyles))
                {
                    List<int> errorTranslationIds = new List<int>();
                    SFSpan.CollectSpansFromDB(crcEqualSpans, findTranslationSetIds, findTexts, findSpanIds, findStyleIds, findStyles, errorTranslationIds);
                    foreach (int findTranslationId in findTranslationSetIds.Keys.Except(errorTranslationIds))
                    {
                        // When several candidates match fully, the last one in key order wins.
                        if (SFSpanListExtensions.SpansEqual(spans, crcEqualSpans[findTranslationId], false))
                        {
                            equalSpans = crcEqualSpans[findTranslationId];
                            equalTranslationId = findTranslationId;
                            equalSpanId = findTranslationSetIds[findTranslationId];
                            paragraphFound = true;
                        }
                        else if (SFSpanListExtensions.TextsEqual(spans, crcEqualSpans[findTranslationId]))
                        {
                            equalSpanId = findTranslationSetIds[findTranslationId];
                        }
                        else
                        {
                            // Candidates that differ in text despite the same CRC are dropped, so
                            // crcEqualSpans ends up holding only full or text-only matches.
                            crcEqualSpans.Remove(findTranslationId);
                        }
                    }
                }
            }
            return paragraphFound;
        }

        public string getPreviousMatch(MatchCollection matched, int counter)
        {
            // Returns the text of the match at that index and throws when the index is out of
            // range.
            return matched[counter].Value;
        }

        /// <summary>
        /// Method to check if the set of spans has changed comparing to the database.
        /// </summary>
        /// <param name="spansFromMarkup"></param>
        /// <param name="spansFromDb"></param>
        /// <returns></returns>
        public bool SpanSetHasChanged(List<SFSpan> spansFromMarkup, List<SFSpan> spansFromDb)
        {
            //hack: this 2 properties are important. If this is not provided the call will return as true (= representing a changed span set)
            if (spansFromMarkup.Count != spansFromDb.Count)
            {
                // Returns true as soon as one check finds a difference and false only if every
                // check passes. The order is count, span ids, text, span id presence, style ids,
                // then span-by-span equality.
                return true;
            }

            //we loop through the given spans set, to check each spans properties IDs (related to version 2)
            int spanID = -1;
            foreach (var span in spansFromMarkup)
            {
                if (span.SpanId > 0)
                {
                    spanID = span.SpanId;
                }
                else
                {
                    // A markup span without a stored span id is new text, so the set counts as
                    // changed.
                    return true;
                }
            }
            int[] styleIDs = new int[spansFromMarkup.Count];
            for(int i = 0; i < spansFromMarkup.Count; i++)
            {
                if (spansFromMarkup[i].SpanId < 0)
                {
                    return true;
                }
                styleIDs[i] = spansFromMarkup[i].StyleId;
            }

            // Compares the concatenated text of both lists, so splitting the same text differently
            // still passes this check.
            if (SFSpan.TextFromList(spansFromMarkup) != SFSpan.TextFromList(spansFromDb))
            {
                return true;
            }

            foreach (var id in styleIDs)
            {
                if (spansFromDb.Where(sp => sp.SpanId == spanID).Count() == 0)
                {
                    return true;
                }
            }

            // Every stored style id must appear among the markup styles. For example, stored
            // styles {3, 7} against markup {3, 5} count as changed.
            foreach (var span in spansFromDb)
            {
                if(!styleIDs.Contains(span.StyleId))
                {
                    return true;
                }
            }
            //hack: final crucial comparison ALL styles of the span are compared. an assertion that lets us store the 
            //same text twice with different styling
            for (int i = 0; i < styleIDs.Length; i++)
            {
                // Every stored span with the same style id as markup span i must equal it, so the
                // same text with different styling is kept as a separate unit.
                IEnumerable<SFSpan> matches = spansFromDb.Where(sp => sp.StyleId == styleIDs[i]);
                foreach (SFSpan match in matches)
                {
                    if (// Make sure that the style is still existing
                        !spansFromMarkup[i].SpansEqual(match, false))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Persists the spans in database.
        /// </summary>
        /// <param name="spans"></param>
        /// <param name="lang"></param>
        /// <param name="changeExistingSpan">Keeps the provided spanId, which would be overwritten by a new value otherwise.</param>
        /// <param name="translationSetID"></param>
        /// <param name="styleSetID"></param>
        /// <param name="spanId"></param>
        /// <returns></returns>
        public bool SaveSpansInDatabase(List<SFSpan> spans, string lang, bool changeExistingSpan, ref int translationSetID, ref int styleSetID, ref int spanId, bool overrideBlock = false)
        {
            // A positive spanId means the text row already exists, and a positive styleSetID means
            // a style set exists. Together with changeExistingSpan these pick which database calls
            // run. The ids created by the database come back through the ref parameters.
            bool isNotNewSpan = spanId > 0;
            bool isNotNewStyle = styleSetID > 0;
            string text = null;
            int length = 0;
            int count = 0;
            string crc = null;

            // Text statistics are computed only when a text row is written. For " Hello  world "
            // the length is 14, the word count after trimming and splitting on spaces is 2, and
            // the CRC is taken from the untrimmed text.
            if (!isNotNewSpan || changeExistingSpan)
            {
                text = SFSpan.TextFromList(spans);
                length = text.Length;

                // if trim() is not done the chars are stored in byte[] AND varchar field
                var help = text.Trim();

                count = help.Split(new Char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length;
                crc = helperFunc.CRC32OfString(text);
            }
            var styles = spans.GetStyles(true, false);
            // Character styles are present when there is more than one style entry or the first
            // one is not empty.
            bool spansUseCharacterStyles = styles.Count > 1 || styles.First().Count > 0;

            if (!isNotNewStyle)
            {
                if (!spansUseCharacterStyles)
                {
                    //No special styling information, only paragraph's character style will be used, not the numerous span styles that can easily lead to SQL path length overflow
                    if (!isNotNewSpan || changeExistingSpan)
                    {
                        // Writes a new text row, or changes an existing one, and creates the
                        // translation and style set ids in the same call.
                        if (!dbmanager.AddOrChangeSpan(text, lang, length, count, crc, ref spanId, ref styleSetID, ref translationSetID))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Reuses the existing text row and creates only a new translation with its
                        // own style set.
                        if (!dbmanager.AddNewTranslation(spanId, out styleSetID, ref translationSetID))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    //Spans may contain styles to save!
                    for (int i = 0; i < styles.Count; i++)
                    {
                        // The first style entry creates the translation and its style set; each
                        // later entry is appended to that set.
                        if (i == 0)
                        {
                            if (isNotNewSpan)
                            {
                                if (changeExistingSpan)
                                {
                                    if (!dbmanager.AddOrChangeSpan(text, lang, length, count, crc, ref spanId, ref styleSetID, ref translationSetID))
                                        return false;

                                    if (!dbmanager.AddStyleToSet(styleSetID, styles[i]))
                                        return false;
                                }
                                else
                                {
                                    if (!dbmanager.AddNewTranslationStyle(spanId, styles[i], out styleSetID, ref translationSetID))
                                        return false;
                                }
                            }
                            else
                            {
                                // New text with styles: the text row, the style set and the
                                // translation are created together.
                                if (!dbmanager.AddNewSpanAndStyle(text, lang, length, count, crc, styles[i], out spanId, out styleSetID, ref translationSetID))
                                {
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            if (!dbmanager.AddStyleToSet(styleSetID, styles[i]))
                                return false;
                        }
                    }
                }
            }
            else if (isNotNewSpan && isNotNewStyle)
            {
                if (changeExistingSpan)
                {
                    if (!dbmanager.AddOrChangeSpan(text, lang, length, count, crc, ref spanId, ref styleSetID, ref translationSetID, overrideBlock))
                    {
                        return false;
                    }
                }
                // With both ids existing, the stored styles are replaced entirely: deleted first,
                // then re-added only if there are character styles.
                dbmanager.DeleteStyles(styleSetID);
                if (spansUseCharacterStyles)
                {
                    for (int i = 0; i < styles.Count; i++)
                    {
                        if (!dbmanager.AddStyleToSet(styleSetID, styles[i]))
                            return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Raised once per sentence with its final translation id, whether it was matched or newly
        /// saved.
        /// </summary>
        public event EventHandler<TranslationHelper.TranslationIdEventArgs> TranslationUnitMatchedOrSaved;
        /// <summary>
        /// Batch version for many sentences: one CRC query for all, one style query for every span
        /// row found, then per-sentence matching. Sentences without a match are saved, and a failed
        /// save throws.
        /// </summary>
        public void MatchOrSaveTranslationUnits(List<SentenceWrapper> sentences, string languageShort)
        {
            foreach (var nextSentence in sentences)
            {
                var sentence = nextSentence.SentenceComplex;
                string text = sentence.GetText();
                string crc = helperFunc.CRC32OfString(text);
                nextSentence.TextOverride = text;
                nextSentence.CRC32 = crc;
            }

            // Distinct CRCs avoid asking twice for sentences with the same text.
            var spanIdsCollection = dbmanager.GetSpansForCRCs(sentences.Select(sentence => sentence.CRC32).Distinct().ToList());
            var spanIds = spanIdsCollection.Values.SelectMany(spanTextsById => spanTextsById.Keys).ToList();

            Dictionary<int, int> spanTranslationSetIds, spanStyleIds;
            Dictionary<int, List<int>> styleIds;
            Dictionary<int, Dictionary<StyleAttribute, object>> styles;
            dbmanager.GetStyles(spanIds, out spanTranslationSetIds, out spanStyleIds, out styleIds, out styles);

            var createSpansFromDb = new Dictionary<int, List<SFSpan>>();
            var allSpanTexts = spanIdsCollection.SelectMany(pair => pair.Value).ToDictionary();
            var errorTranslationIds = new List<int>();
            SFSpan.CollectSpansFromDB(createSpansFromDb, spanTranslationSetIds, allSpanTexts, spanStyleIds, styleIds, styles, errorTranslationIds);

            // Inverts the translation-to-span map so each span row lists its translation ids. Ids
            // that could not be assembled are left out.
            var spanTranslationids = new Dictionary<int, List<int>>();
            foreach (var pair in spanTranslationSetIds.Where(pair => !errorTranslationIds.Contains(pair.Key)))
            {
                if (!spanTranslationids.ContainsKey(pair.Value))
                {
                    spanTranslationids[pair.Value] = new List<int>();
                }
                spanTranslationids[pair.Value].Add(pair.Key);
            }

            foreach (var nextSentence in sentences)
            {
                if (spanIdsCollection.ContainsKey(nextSentence.CRC32))
                {
                    foreach (var pair in spanIdsCollection[nextSentence.CRC32])
                    {
                        int spanId = pair.Key;
                        string text = pair.Value;
                        // Exact text comparison guards against different text that happens to
                        // share the same CRC.
                        if (text == nextSentence.TextOverride)
                        {
                            nextSentence.SpanId = spanId;
                            if (spanTranslationids.ContainsKey(spanId))
                            {
                                foreach (int translationId in spanTranslationids[spanId])
                                {
                                    var spans = createSpansFromDb[translationId];
                                    // The first translation whose spans equal the sentence, styles
                                    // included, is taken.
                                    if (nextSentence.SentenceComplex.SpansEqual(spans))
                                    {
                                        nextSentence.TranslationId = translationId;
                                        nextSentence.StyleSetId = spanStyleIds[translationId];
                                        break;
                                    }
                                }
                            }
                            // Stops after the first span row with identical text, whether or not a
                            // translation matched.
                            break;
                        }
                    }
                }

                if (nextSentence.TranslationId <= 0)
                {
                    //No match => add anew
                    int createdTranslationId = -1, createdStyleSetId = -1;
                    // A SpanId of 0 means no text row matched, so -1 makes SaveSpansInDatabase
                    // create one. A matched text row is reused and only a new translation and
                    // styles are added.
                    int createdSpanId = nextSentence.SpanId == 0 ? -1 : nextSentence.SpanId;
                    if (!this.SaveSpansInDatabase(nextSentence.SentenceComplex, languageShort, false, ref createdTranslationId, ref createdStyleSetId, ref createdSpanId))
                        throw new Exception(string.Format("MatchOrSaveTranslationUnits: the sentence could not be saved: {0}", nextSentence.TextOverride));
                    nextSentence.TranslationId = createdTranslationId;
                    nextSentence.StyleSetId = createdStyleSetId;
                    nextSentence.SpanId = createdSpanId;
                }
                if (TranslationUnitMatchedOrSaved != null)
                {
					TranslationUnitMatchedOrSaved(this, new TranslationHelper.TranslationIdEventArgs(nextSentence.TranslationId));
                }
            }
        }

        /// <summary>
        /// Method to check existence of a translation unit using SpanSetHasChanged() and save it, i.e. generate a new TranslationId, if necessary.
        /// </summary>
        /// <param name="spans"></param>
        /// <param name="langshort"></param>
        /// <param name="existingSpans"></param>
        /// <returns></returns>
        public int MatchOrSaveTranslationUnit(List<SFSpan> spans, string langshort, List<SFSpan> existingSpans = null, bool matchOnly = false)
        {
            // The order is: reuse the stored unit when unchanged, then a CRC match, then NoMatch
            // in quick save, then a new save that returns its id or ErrorSavingSpan.
            if (existingSpans != null && !this.SpanSetHasChanged(spans, existingSpans))
            {
                // The unchanged stored unit's id is taken from its first span.
                return existingSpans.Select(span => span.TranslationSetId).First();
            }
            else
            {
                int createdTranslationId = -1, createdStyleSetId = -1, createdSpanId = -1;
                int equalTranslationId, equalSpanId;
                List<SFSpan> equalSpans;
                bool matchSpanId = false;
                if (!GetEqualTranslation(spans, -1, langshort, out equalSpans, out equalTranslationId, out equalSpanId))
                {
                    if (matchOnly)
                    {
                        //Nested spans can cause complications for insertions, because their parent span might be preceded by a new spanId.
                        //Then we want the translation not to save its movement,
                        //because it would wrongly accept the preceding changes in nested span contents.
                        return NoMatch;
                    }
                    else
                    {
                        // A candidate with the same text but different styles gives a span id.
                        // That row is reused and changeExistingSpan is false, so its text is not
                        // rewritten.
                        if (equalSpanId > 0)
                        {
                            matchSpanId = true;
                            createdSpanId = equalSpanId;
                        }
                        if (!this.SaveSpansInDatabase(spans, langshort, !matchSpanId, ref createdTranslationId, ref createdStyleSetId, ref createdSpanId))
                        {
                            return ErrorSavingSpan;
                        }
                        return createdTranslationId;
                    }
                }
                else
                {
                    return equalTranslationId;
                }
            }
        }

        /// <summary>
        /// Replaces the span at the given position (spans with TranslationIds are counted, but kept) with the inserted spans.
        /// </summary>
        /// <param name="para"></param>
        /// <param name="insertSpans"></param>
        /// <param name="counterForHowManySpans"></param>
        /// <returns></returns>
        private string ReplaceSpans(string para, List<SFSpan> insertSpans, int counterForHowManySpans)
        {
            // Walks the spans of a paragraph string. Placeholder spans are counted but kept; other
            // spans are removed together with the whitespace after them until the counter reaches
            // counterForHowManySpans. There the inserted spans are placed before the current span.
            // For [P(id), A, B] with counter 2: P is counted, A is removed, and the insertion goes
            // right before B.
            string result = para;
            int spanCounter = 0;
            int position = -1;
            Regex reg = SFSpan.RegExAnySpan;

            if (reg.IsMatch(result))
            {
                foreach (Match m in reg.Matches(result))
                {
                    string matched = m.ToString();
                    if (!matched.Contains("TranslationSetID"))
                    {
                        // IndexOf finds the first occurrence, so identical span text earlier in
                        // the string is the one removed or used as the insert position.
                        position = result.IndexOf(matched);
                        if (spanCounter == counterForHowManySpans)
                        {
                            result = result.Insert(position, string.Format(" {0}\r\n ", SFSpan.ListToString(insertSpans)));
                            return result;
                        }
                        int spanLength = matched.Length;
                        int whitespaces = 0;
                        while (result.Length > position + spanLength + whitespaces && char.IsWhiteSpace(result[position + spanLength + whitespaces]))
                        {
                            whitespaces++;
                        }
                        result = result.Remove(position, spanLength + whitespaces);
                    }
                    spanCounter++;
                }
                // When the target is reached only after the last match, the insertion goes where
                // the last removed span stood.
                if (spanCounter == counterForHowManySpans && position != -1)
                {
                    result = result.Insert(position, string.Format(" {0}\r\n ", SFSpan.ListToString(insertSpans)));
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Trys to get the TranslationId from a Paragraph or Span
        /// </summary>
        /// <param name="sPara"></param>
        /// <returns></returns>
        private int getTranslationIDfromParagraphOrSpan(string sPara)
        {
            // Both branches read the same attribute. A string containing neither a paragraph nor a
            // span opening tag gives -1.
            int id = -1;
            if (sPara.Contains("<t:Paragraph "))
            {
                id = getIntAttributeFromXaml(sPara, "TranslationSetID=\"");
            }
            else if (sPara.Contains("<t:Span "))
            {
                id = getIntAttributeFromXaml(sPara, "TranslationSetID=\"");
            }
            return id;
        }
        /// <summary>
        /// Returns int values from Xaml attributes
        /// </summary>
        /// <param name="sPara"></param>
        /// <param name="sItem"></param>
        /// <returns></returns>
        private int getIntAttributeFromXaml(string sPara, string sItem)
        {
            // Reads the characters after sItem up to the first " /> that follows, so the attribute
            // must be the last one before a self-closing end. For <t:Span TranslationSetID="42" />
            // the result is 42.
            int startID = sPara.IndexOf(sItem);
            startID += +sItem.Length;
            int length = sPara.Substring(startID).IndexOf("\" />");                     // sPara is always a span here.

            if (length == -1)
                return -1;

            string intString = sPara.Substring(startID, length);
            int tempInt = 0;
            int.TryParse(intString, out tempInt);

            return tempInt;
        }

        /// <summary>
        /// Module function (maybe placed else where)
        /// </summary>
        /// <param name="modul"></param>
        /// <param name="document"></param>
        /// <param name="where"></param>
        public void insertModule(RadDocument modul, RadDocument document, Telerik.Windows.Documents.DocumentPosition where)
        {
            List<Paragraph> paragraphs = new List<Paragraph>();
            foreach (Block block in modul.Children)
            {
                getAllParas(block, ref paragraphs);
            }
            foreach (Paragraph p in paragraphs)
            {
            }
        }

        /// <summary>
        /// Get all paragraphes in all sections
        /// </summary>
        /// <param name="startBlock"></param>
        /// <param name="foundOnes"></param>
        public void getAllParas(Block startBlock, ref List<Paragraph> foundOnes)
        {
            // Collects paragraphs depth-first in document order, descending into nested sections.
            // Other block types and their contents are not searched.
            if (startBlock is Section)
            {
                Section section = startBlock as Section;
                foreach (Block p in section.Blocks)
                {
                    if (p is Paragraph)
                    {
                        foundOnes.Add(p as Paragraph);
                    }
                    else if (p is Section)
                    {
                        getAllParas(p, ref foundOnes);
                    }
                }
            }
            else if (startBlock is Paragraph)
            {
                foundOnes.Add(startBlock as Paragraph);
            }
        }

        public string GetNextUnusedDocumentName(string startDocumentName)
        {
            // Tries the start name first, then "Name(2)", "Name(3)" and so on, until no satellite
            // document with that name is found. With "Book" and "Book(2)" taken, it returns
            // "Book(3)".
            string docName = startDocumentName;
            int i = 1;

            while (dbmanager.GetDocumentId(docName, -10000, DocumentTree.Satellite) > 0)
            {
                i++;
                if (i > 1)
                    docName = string.Format("{0}({1})", startDocumentName, i);
            }
            return docName;
        }

        public int CreateDocumentFromTranslationIds(HashSet<int> translationIds, string documentName, int categoryId)
        {
            // Creates a satellite document already in the SegmentsSaved state. A result that is
            // not positive means nothing else is written.
            int newDocumentId = dbmanager.CreateDocument(documentName, 1, categoryId, DocumentTree.Satellite, BookSaveState.SegmentsSaved);
            if (newDocumentId > 0)
            {
                var docPositions = new DocumentPositionContainer(newDocumentId, DocumentTree.Satellite);
                var paraTexts = new StringBuilder();
                // Each translation id becomes its own paragraph holding one placeholder span,
                // registered as paragraph first and then as translation. The order follows the
                // set's enumeration order.
                foreach (int translationId in translationIds)
                {
                    var paragraph = new SFParagraph(new SFParagraphTag(), new SFSpan(translationId, true));
                    docPositions.RegisterParagraph(paragraph);
                    paraTexts.AppendFormat("{0}\r\n", paragraph);
                    docPositions.RegisterTranslation(translationId);
                }
                docPositions.WriteDocumentPositions();
                dbmanager.UpdateDatabaseStatisticsIfTooOld();
                // Stores a fixed document skeleton with default styles and one section; the
                // generated paragraphs fill {0}.
                dbmanager.UpdateDocumentXml(newDocumentId, string.Format("<t:RadDocument xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:t=\"clr-namespace:Telerik.Windows.Documents.Model;assembly=Telerik.Windows.Documents\" xmlns:s=\"clr-namespace:Telerik.Windows.Documents.Model.Styles;assembly=Telerik.Windows.Documents\" xmlns:r=\"clr-namespace:Telerik.Windows.Documents.Model.Revisions;assembly=Telerik.Windows.Documents\" xmlns:n=\"clr-namespace:Telerik.Windows.Documents.Model.Notes;assembly=Telerik.Windows.Documents\" xmlns:th=\"clr-namespace:Telerik.Windows.Documents.Model.Themes;assembly=Telerik.Windows.Documents\" version=\"1.2\" LayoutMode=\"Paged\" LineSpacing=\"1.15\" LineSpacingType=\"Auto\" ParagraphDefaultSpacingAfter=\"12\" ParagraphDefaultSpacingBefore=\"0\" StyleName=\"defaultDocumentStyle\"><t:RadDocument.Captions><t:CaptionDefinition IsDefault=\"True\" IsLinkedToHeading=\"False\" Label=\"Figure\" LinkedHeadingLevel=\"0\" NumberingFormat=\"Arabic\" SeparatorType=\"Hyphen\" /><t:CaptionDefinition IsDefault=\"True\" IsLinkedToHeading=\"False\" Label=\"Table\" LinkedHeadingLevel=\"0\" NumberingFormat=\"Arabic\" SeparatorType=\"Hyphen\" /></t:RadDocument.Captions><t:RadDocument.ProtectionSettings><t:DocumentProtectionSettings EnableDocumentProtection=\"False\" Enforce=\"False\" HashingAlgorithm=\"None\" HashingSpinCount=\"0\" ProtectionMode=\"ReadOnly\" /></t:RadDocument.ProtectionSettings><t:RadDocument.Styles><s:StyleDefinition DisplayName=\"Document Default Style\" IsCustom=\"False\" IsDefault=\"False\" IsPrimary=\"True\" Name=\"defaultDocumentStyle\" Type=\"Default\"><s:StyleDefinition.ParagraphStyle><s:ParagraphProperties LineSpacing=\"1.15\" SpacingAfter=\"12\" /></s:StyleDefinition.ParagraphStyle><s:StyleDefinition.SpanStyle><s:SpanProperties FontFamily=\"Verdana\" FontSize=\"16\" FontStyle=\"Normal\" FontWeight=\"Normal\" /></s:StyleDefinition.SpanStyle></s:StyleDefinition><s:StyleDefinition DisplayName=\"Normal\" IsCustom=\"False\" IsDefault=\"True\" IsPrimary=\"True\" Name=\"Normal\" Type=\"Paragraph\" /><s:StyleDefinition DisplayName=\"TableNormal\" IsCustom=\"False\" IsDefault=\"True\" IsPrimary=\"True\" Name=\"TableNormal\" Type=\"Table\"><s:StyleDefinition.TableStyle><s:TableProperties CellPadding=\"5,0,5,0\"><s:TableProperties.TableLook><t:TableLook /></s:TableProperties.TableLook></s:TableProperties></s:StyleDefinition.TableStyle></s:StyleDefinition></t:RadDocument.Styles><t:Section>{0}</t:Section></t:RadDocument>", paraTexts));
            }
            return newDocumentId;
        }

        /// <summary>
        /// Per-paragraph result of the last CollectSpansByParagraphs run on this instance. Module
        /// results stay on their own validators.
        /// </summary>
        public Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>> ValidatedSpans
        { get; private set; }

        public Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>> ValidateXamlAndGetSpans(string langshort, BackgroundWorkerWrapper worker, DocumentType documentFilter, bool includeModules = false)
        {
            // bgwWrapper must not be null, because progress is reported for every paragraph. The
            // book's paragraphs are selected with a forced reparse, and each module gets its own
            // validator whose paragraphs are counted in the same progress total.
            bgwWrapper = worker;

            Dictionary<int, string> modulXamls, modulNames;
            Dictionary<int, List<SFSpan>> spansFromDb;
            List<int> errorTranslationIds = new List<int>();

            GetSpansOfCurrentBook(langshort, includeModules, out modulXamls, out modulNames, out spansFromDb, out errorTranslationIds);

            ModuleNames = modulNames;
            ModuleXamls = modulXamls;
            ModuleValidators = new Dictionary<int, XamlValidator>();

            var paragraphNodes = SelectParagraphNodes(documentFilter);
            Dictionary<int, XmlNodeList> moduleParagraphNodes = new Dictionary<int, XmlNodeList>();
            if (includeModules)
            {
                foreach (int moduleId in modulXamls.Keys)
                {
                    // Uses the XAML-only constructor, so each module validator also reads the
                    // segmentation setting from the database.
                    var module = new XamlValidator(modulXamls[moduleId]);
                    module.tree = DocumentTree.Module;
                    module.bookId = moduleId;
                    module.bgwWrapper = this.bgwWrapper;
                    moduleParagraphNodes.Add(moduleId, module.SelectParagraphNodes(documentFilter));
                    this.ModuleValidators.Add(moduleId, module);
                }
            }
            // The progress total covers the book's paragraphs plus all module paragraphs.
            bgwWrapper.CurrentNumberOfRuns = paragraphNodes.Count + moduleParagraphNodes.Sum(pair => pair.Value.Count);
            if (bgwWrapper.TotalNumberOfOperations == 1 || documentFilter == DocumentType.BookDocument) //Satellite is at second position of OpenChildDocumentWorker
            {
                bgwWrapper.InitProgress();
            }
            // All validators share the span dictionary loaded for the book, which includes module
            // spans when they were requested.
            CollectSpansByParagraphs(spansFromDb, paragraphNodes);
            foreach (int moduleId in ModuleValidators.Keys)
            {
                ModuleValidators[moduleId].CollectSpansByParagraphs(spansFromDb, moduleParagraphNodes[moduleId]);
            }

            return this.ValidatedSpans;
        }

        private XmlNodeList SelectParagraphNodes(DocumentType documentFilter)
        {
            // Forces a reparse of currentXaml, so unsynced edits to doc are lost before paragraphs
            // are selected.
            LoadAsXml(true);
            SFParagraphTagAttribute[] statementFilters;
            switch (documentFilter)
            {
                case DocumentType.All:
                    statementFilters = null;
                    break;
                case DocumentType.BookDocument:
                    statementFilters = new SFParagraphTagAttribute[] { SFParagraphTagAttribute.MIFUnique, SFParagraphTagAttribute.XrefType };
                    break;
                case DocumentType.Layout:
                    statementFilters = SharedExtensions.GetArray(SFParagraphTagAttribute.FileId);
                    break;
                case DocumentType.Glossary:
                    statementFilters = SharedExtensions.GetArray(SFParagraphTagAttribute.GlossaryName);
                    break;
                case DocumentType.Toc:
                    statementFilters = SharedExtensions.GetArray(SFParagraphTagAttribute.TocEntryId);
                    break;
                default:
                    statementFilters = null;
                    break;
            }

            // Without filters every paragraph is selected; otherwise only paragraphs whose Tag
            // contains one of the attribute names.
            string xPath = statementFilters != null ?
                string.Format(paragraphXpathOuterFormat, string.Join(" or ",statementFilters.Select(attrib => string.Format(paragraphXpathInnerFormat, attrib)).ToArray()))
                : paragraphXPath;

            XmlNodeList paragraphNodes = SelectNodes(xPath);
            return paragraphNodes;
        }

        private void CollectSpansByParagraphs(Dictionary<int, List<SFSpan>> spansFromDb, XmlNodeList paragraphNodes)
        {
            // Replaced on every call, so the result reflects only the nodes passed in this time.
            ValidatedSpans = new Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>>();

            foreach (var paragraphNode in paragraphNodes.OfType<XmlElement>())
            {
                var paragraphTag = new SFParagraphTag(paragraphNode.GetAttribute("Tag"));

                // Floating images are moved inline and then turned into marker spans, so they show
                // up among the spans collected below.
                RemoveFloatingImageBlocks(paragraphNode);
                ReplaceImages(paragraphNode);

                var segmentation = new List<KeyValuePair<int, List<SFSpan>>>();
                List<SFSpan> nonSentence = null;

                // Searches by local name and namespace, so spans nested at any depth inside the
                // paragraph are included in document order.
                foreach (var child in paragraphNode.GetElementsByTagName("Span", namespaceT[1]).OfType<XmlElement>())
                {
                    var textAttribute = child.GetAttribute(SFSpan.Attribute.TranslationSetID.ToString());
                    bool wasSentence = false;

                    int id;
                    if (!string.IsNullOrEmpty(textAttribute) && int.TryParse(textAttribute, out id))
                    {
                        // A placeholder closes any pending run of plain spans. For [A, P7, B, C]
                        // the result is (0, [A]), (7, spans of 7), (0, [B, C]).
                        nonSentence = AddNonSentence(segmentation, nonSentence);

                        if (spansFromDb.ContainsKey(id))
                        {
                            segmentation.Add(new KeyValuePair<int, List<SFSpan>>(id, spansFromDb[id]));
                        }
                        else
                        {
                            // Ids missing from the database still get an entry: a single span
                            // built from the id.
                            segmentation.Add(new KeyValuePair<int, List<SFSpan>>(id, new List<SFSpan> { new SFSpan(id) }));
                        }
                        wasSentence = true;
                    }

                    if (!wasSentence)
                    {
                        if (nonSentence == null)
                        {
                            nonSentence = new List<SFSpan>();
                        }
                        var span = new SFSpan(child);
                        nonSentence.Add(span);
                    }
                }

                //Fixed Task 2313167818: When the last span was not a sentence it got lost
                nonSentence = AddNonSentence(segmentation, nonSentence);

                this.ValidatedSpans[paragraphTag] = segmentation;
                bgwWrapper.ReportProgress(false, false);
            }
        }

        /// <summary>
        /// Adds the pending plain spans under key 0. It always returns null, so callers reset their
        /// pending list by assigning the result.
        /// </summary>
        private static List<SFSpan> AddNonSentence(List<KeyValuePair<int, List<SFSpan>>> idsAndSpans, List<SFSpan> nonSentence)
        {
            if (nonSentence != null)
            {
                idsAndSpans.Add(new KeyValuePair<int, List<SFSpan>>(0, nonSentence));
                nonSentence = null;
            }
            return nonSentence;
        }

        private void RemoveFloatingImageBlocks(XmlElement paragraph)
        {
            // Each image directly inside a floating block takes the block's place in the
            // paragraph; anything else in the block is dropped with it.
            var imagesInFloatingImageBlock = paragraph.SelectNodes("t:FloatingImageBlock/t:ImageInline", mgr);
            XmlElement blockNode;
            foreach (XmlElement node in imagesInFloatingImageBlock)
            {
                blockNode = node.ParentNode as XmlElement;
                blockNode.RemoveChild(node);
                paragraph.ReplaceChild(node, blockNode);
            }
        }

        private void ReplaceImages(XmlElement paragraph)
        {
            if (doc != null)
            {
                // Only inline images that are direct children of the paragraph are replaced.
                XmlElement[] images = paragraph.ChildNodes.OfType<XmlElement>().Where(c => c.LocalName == "ImageInline").ToArray();
                foreach (XmlElement image in images)
                {
                    var tag = new SFImageInlineTag(image.GetAttribute("Tag"));
                    // Images without a picture set id stay as image elements.
                    if (tag.PictureSetId > 0)
                    {
                        // Created in the t namespace with prefix t, so later queries for t:Span
                        // find it.
                        var span = doc.CreateElement(namespaceT[0], "Span", namespaceT[1]);
                        span.SetAttribute("Text", "###img###");
                        // The tag keeps the picture set id, size and comment ids, so the image can
                        // be rebuilt from the span.
                        span.SetAttribute("Tag", new SFSpanTag {
                            PictureSetId = tag.PictureSetId, 
                            PictureWidth = image.GetAttributeIntValue("Width"),
                            PictureHeight = image.GetAttributeIntValue("Height"),
                            CommentIds = tag.CommentIds
                        }.ToString());
                        paragraph.ReplaceChild(span, image);
                    }
                }
            }
        }

        private XmlNodeList SelectNodes(string xpath)
        {
            // Parses the XAML on first use; every XPath here relies on the prefixes registered in
            // mgr.
            LoadAsXml();
            return doc.SelectNodes(xpath, mgr);
        }
        private XmlNode SelectSingleNode(string xpath)
        {

            LoadAsXml();
            return doc.SelectSingleNode(xpath, mgr);
        }

        public List<SFSpan> GetSpansInParagraph(SFParagraphTag tag)
        {
            // Exact tag lookup. The paragraph's inner XML is parsed into spans, and null is
            // returned when no paragraph matches.
            XmlElement paragraph = GetParagraph(tag, exactMatch: true);
            if (paragraph != null)
            {
                return SFSpan.ListFromString(paragraph.InnerXml);
            }
            return null;
        }

        /// <summary>
        /// Paragraphs keyed by their raw Tag attribute, built once per parsed doc; LoadAsXml resets
        /// it.
        /// </summary>
        private Dictionary<string, XmlElement> paragraphBuffer = null;
        public XmlElement GetParagraph(SFParagraphTag tag, bool exactMatch = true)
        {
            if (paragraphBuffer == null)
            {
                try
                {
                    // ToDictionary throws on duplicate tags. In that case the buffer stays null
                    // and no paragraph is returned.
                    paragraphBuffer = this.SelectNodes(paragraphXPath + "[@Tag]").OfType<XmlElement>().ToDictionary(node => node.GetAttribute("Tag"), node => node);
                }
                catch
                {
                    Console.WriteLine("XamlValidator.GetParagraph: Paragraph Tags are not unique");
                    return null;
                }
            }

            string tagString;
            // A tag with a GlobalUnique is always searched by substring of its global unique
            // string, whatever the caller asked for.
            if (!string.IsNullOrEmpty(tag.GlobalUnique))
            {
                tagString = tag.GlobalUniqueToString();
                exactMatch = false;
            }
            else
            {
                tagString = tag.ToString();
            }
            XmlElement paragraph = null;

            // An exact miss does not fall back to substring search; it only logs and returns null.
            if (exactMatch && paragraphBuffer.ContainsKey(tagString))
            {
                paragraph = paragraphBuffer[tagString];
            }
            else
            {
                if (!exactMatch)
                {
                    var selection = paragraphBuffer.Where(pair => pair.Key.Contains(tagString)).Select(pair => pair.Value);
                    // A substring search must hit exactly one paragraph, otherwise null is
                    // returned.
                    if (selection.Count() > 1)
                    {
                        Console.WriteLine("XamlValidator.GetParagraph: There are multiple paragraphs like '{0}'", tagString);
                        return null;
                    }
                    paragraph = selection.FirstOrDefault();
                }

                if (paragraph == null)
                {
                    Console.WriteLine("XamlValidator.GetParagraph: No Paragraph {0} '{1}' found", exactMatch ? "like" : "=", tagString);
                }
            }

            return paragraph;

        }

        public bool GetParagraphSpansWithTranslationIds(SFParagraphTag uniqueParagraphTag, out List<SFInline> intermediateSpans, ref List<SFInline> spansAsNotFound, bool exactMatch = true)
        {
            // Finds the paragraph and returns its span and inline image children as inline
            // objects. Null is returned when the paragraph is missing.
            XmlElement uniqueParagraph = GetParagraph(uniqueParagraphTag, exactMatch);
            if (uniqueParagraph != null)
            {
                var spans = uniqueParagraph.SelectNodes(XmlExtensions.GetMultiElementNameStatement("t:Span", "t:ImageInline"), mgr).OfType<XmlElement>();
                intermediateSpans = spans.Select(inlineElement => inlineElement.Name == "t:Span" ? (SFInline)new SFSpan(inlineElement) : new SFImageInline(inlineElement)).ToList();

                // The optional second list gets a copy in which each placeholder is replaced by a
                // new span built from its id; other inlines are the same objects.
                if (spansAsNotFound != null)
                {
                    //Prepare return value => copy span list
                    spansAsNotFound.AddRange(intermediateSpans.Select(inline => inline is SFSpan && ((SFSpan)inline).TranslationSetIdOnly ? new SFSpan(((SFSpan)inline).TranslationSetId) : inline));
                }

                return true;
            }

            // On a miss, both outputs are set to null, including the caller's list passed by ref.
            intermediateSpans = spansAsNotFound = null;
            return false;
        }

        public bool GetParagraphXaml_OLD(SFParagraphTag uniqueParagraphTag, out string intermediateInnerXaml, out string notFoundOuterXaml, bool exactMatch = true)
        {
            // Works on a clone, so the document is unchanged. The first output is the inner XAML;
            // the second is the paragraph's outer XAML with placeholders converted to not-found
            // spans. Both have the xmlns:t declaration stripped.
            XmlElement uniqueParagraph = GetParagraph(uniqueParagraphTag, exactMatch);
            if (uniqueParagraph != null)
            {
                //Clone for additional containment like defining the TranslationSpans() outer as root element
                XmlElement copy = (XmlElement)uniqueParagraph.Clone();
                intermediateInnerXaml = replaceXmlns(copy.InnerXml);

                List<SFSpan> spans = SFSpan.ListFromString(intermediateInnerXaml);
                spans.ForEach(span => span.ConvertPlaceholderToNotFound());
                // The inner XML is set to the literal text {0} so string.Format can put the
                // converted spans into the clone's outer XML.
                copy.InnerXml = "{0}";
                notFoundOuterXaml = replaceXmlns(string.Format(copy.OuterXml, SFSpan.ListToString(spans)));
                return true;
            }

            intermediateInnerXaml = notFoundOuterXaml = null;
            return false;
        }

        public void UpdateParagraphInnerXaml(SFParagraphTag tag, string newInnerXaml)
        {
            XmlElement paragraph;
            bool exactMatch = false;
            // Always searches by substring, so the tag may be partial but must identify exactly
            // one paragraph. The change stays in doc until SyncXaml.
            paragraph = GetParagraph(tag, exactMatch);
            if (paragraph != null)
            {
                paragraph.InnerXml = newInnerXaml;
            }
        }

        public XmlElement GetImageInlineByNumberInDocument(int numberinDocument)
        {
            // The cache is built on the first call from images whose Tag contains the
            // NumberInDocument key followed by a colon, and is reused by later calls.
            if (imagesWithNumberInDocument == null)
            {
                imagesWithNumberInDocument = new Dictionary<SFImageInlineTag, XmlElement>();
                foreach (var image in this.SelectNodes(string.Format("//t:ImageInline[contains(@Tag, '{0}:')]", SFImageInlineTag.TagAttribute.NumberInDocumentStr)).OfType<XmlElement>())
                {
                    imagesWithNumberInDocument.Add(new SFImageInlineTag(image.GetAttribute("Tag")), image);
                }
            }
            // Returns the first image with that number, or null when none has it.
            var image1 = imagesWithNumberInDocument.Where(pair => pair.Key.NumberInDocument == numberinDocument).Select(pair => pair.Value).FirstOrDefault();
            return image1;
        }

        public void SyncXaml()
        {
            // Does nothing before doc is loaded. Tabs are written as &#x9;, because a literal tab
            // in an attribute value would become a space when the XML is parsed again.
            if (doc != null)
            {
                currentXaml = doc.InnerXml.Replace("\t", "&#x9;");
            }
        }

	public bool UsingXmlDocument
	{
		get
		{
			// True once the XAML has been parsed into doc.
			return this.doc != null;
		}
	}

        public Stream GetXamlStream()
        {
            // Built from currentXaml, so SyncXaml must run first for doc edits to be included.
            return new MemoryStream(DatabaseHelper.EncodeString(this.XAML));
        }

        public static void LowerMIFMoveIds(List<SFSpan> spans)
        {
            // Shifts the ids so the smallest becomes 1. XRefIds 5 and 7 become 1 and 3, because
            // each loses min - 1 = 4. Spans whose XRefId is not positive are not shifted.
            int subtractFromMarkers = 0;
            var xrefSpans = spans.Where(s => s.XRefId > 0);
            if (xrefSpans.Count() > 0)
            {
                int subtractFromXRefs = (1 - xrefSpans.Min(s => s.XRefId)) * -1;
                xrefSpans.ToList().ForEach(span => span.XRefId -= subtractFromXRefs);
            }

            // Marker ids are shifted only when their overall minimum is above 1 and below
            // int.MaxValue. A minimum of 4 adds -3 to every marker id.
            subtractFromMarkers = spans.Select(s => new MoveIdsContainer(s.MarkerIds).Min).Min();
            if (subtractFromMarkers > 1 && subtractFromMarkers < int.MaxValue)
            {
                subtractFromMarkers = 1 - subtractFromMarkers;
                spans.ForEach(span => span.MarkerIds = new MoveIdsContainer(span.MarkerIds).AddValueToIds(subtractFromMarkers).ToString());
            }
        }
        public static void UnifyMIFMoveIds(List<SFSpan> spans)
        {
            // 1. Put each xref to the exact place in the movement xref array

            int lastDefinedPosition = -1;

            // One slot for each span that has both a span id and a positive XRefId.
            int maxMoves = spans.Count(span => span.XRefId > 0 && span.SpanId > 0);
            SFSpan[] moveArray = new SFSpan[maxMoves];
            foreach (SFSpan span in spans)
            {
                if (span.SpanId > 0)
                {
                    int xrefId = span.XRefId;
                    if (xrefId > 0)
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            // lastDefinedPosition starts at -1, so XRefId 1 maps to slot 0. If the
                            // slot is taken, the next free slot is found and the second pass
                            // places the span there. With XRefIds 1, 1 the spans go to slots 0 and
                            // 1.
                            int indexOfMoveArray = lastDefinedPosition + xrefId;
                            if (indexOfMoveArray < moveArray.Length)
                            {
                                if (moveArray[indexOfMoveArray] == null)
                                {
                                    moveArray[indexOfMoveArray] = span;
                                    break;
                                }
                                else
                                {
                                    // Move span to next free position
                                    int index = indexOfMoveArray;
                                    while(index < moveArray.Length && moveArray[index] != null)
                                    {
                                        index++;
                                    }
                                    lastDefinedPosition = index - 1;
                                }
                            }
                            else{
                                // Slots past the end of the array are skipped, and such spans keep
                                // their old XRefId.
                                break;
                            }
                        }
                    }
                }
                else
                {
                    //Malformed span: Change id >0 but no move id
                    span.MarkerIds = null;
                    // Spans without a span id lose all markers and get XRefId -1.
                    span.XRefId = -1;
                }
            }

            // 2. Set xref defined markers for better overview. Otherwise the above markers are
            // used and the xrefs can be picked later more efficiently (O(1))
            for (int i = 0; i < moveArray.Length; i++)
            {
                if (moveArray[i] != null)
                {
                    // Placed spans are renumbered to their slot plus one, so the XRefIds run 1, 2,
                    // 3 without gaps.
                    moveArray[i].XRefId = i + 1;
                }
            }

            // 3. Traverse all tracked changes
            int maxId = 0;
            var changes = spans.Where(span => span.SpanId > 0 && !string.IsNullOrEmpty(span.MarkerIds)).ToList();
            Dictionary<int, SFSpan> leftSpans = new Dictionary<int, SFSpan>();
            List<int> passedMarkerIds = new List<int>();
            List<int> selectedStyleIdsOfSelectedChange = new List<int>();

            if (changes.Count > 0)
            {
                // Consecutive changes with the same TranslationSetId form a group; a repeated
                // StyleId inside a group also starts a new group.
                int selectedChangeId = changes.First().TranslationSetId;
                foreach (var change in changes)
                {
                    bool changeIdChanged = false;
                    if (selectedChangeId != change.TranslationSetId || selectedStyleIdsOfSelectedChange.Contains(change.StyleId))
                    {
                        changeIdChanged = true;
                        selectedStyleIdsOfSelectedChange = new List<int>();
                        selectedChangeId = change.TranslationSetId;
                    }
                    else
                    {
                        selectedStyleIdsOfSelectedChange.Add(change.StyleId);
                    }


                    var changeRange = new MoveIdsContainer(change.MarkerIds);
                    List<int> allIdsToPass = new List<int>(changeRange.AllIds);
                    if (changeIdChanged)
                    {
                        // Each new group is offset by the running sum of the previous groups'
                        // highest raw ids. Groups with markers {1, 2}, then {1}, then {1} become
                        // {1, 2}, {3}, {4}.
                        maxId += passedMarkerIds.Max();
                        passedMarkerIds = new List<int>(allIdsToPass);
                    }
                    else
                    {
                        passedMarkerIds.AddRange(allIdsToPass.Where(id => !passedMarkerIds.Contains(id)));
                    }
                    change.MarkerIds = changeRange.AddValueToIds(maxId).ToString();
                }
            }
        }

        public void RegisterParagraph(SFParagraph paragraph, bool generateIdNow = false)
        {
            // When requested, the paragraph's global unique is generated from this document's id
            // and tree before registration.
            if (generateIdNow)
            {
                paragraph.GenerateGlobalUnique(bookId, tree);
            }
            this.DocPositions.RegisterParagraph(paragraph);
        }

        public void WriteDocumentPositions()
        {
            this.DocPositions.WriteDocumentPositions();
        }

        public void ShowTranslationUnitsInSatellite()
        {
            DocPositions.ShowTranslationUnitsInSatellite();
        }

        public void UpdateImageAfterSaving(SFImageInlineTag tag)
        {
            // Only images with both a document number and a picture set id are updated. The Tag is
            // rebuilt from name, picture set and floating flag.
            if (tag.NumberInDocument > 0 && tag.PictureSetId > 0)
            {
                XmlElement image = GetImageInlineByNumberInDocument(tag.NumberInDocument);
                SFImageInlineTag attributeToWrite = new SFImageInlineTag(tag.ImageName, tag.PictureSetId, tag.Floating);
                image.SetAttribute("Tag", attributeToWrite.ToString());
                // This RawData value is the marker that ApplyWhiteImages looks for.
                image.SetAttribute("RawData", "IA==");
            }
        }

        internal void ApplyWhiteImages()
        {
            // Every inline image whose RawData equals the marker set by UpdateImageAfterSaving
            // gets the fixed replacement data below. The XAML is synced afterwards.
            var images = SelectNodes(string.Format("//t:ImageInline[@RawData='{0}']", "IA=="));
            foreach (XmlElement imageProp in images)
            {
                imageProp.SetAttribute("RawData", "Qk06AAAAAAAAADYAAAAoAAAAAQAAAAEAAAABABgAAAAAAAQAAAAAAAAAAAAAAAAAAAAAAAAA////AA==");
            }
            SyncXaml();
        }


        public bool RemoveSpanPlaceholdersFromDocumentXML(List<int> translationSetIDsToDelete)
        {
            // Ids are compared as strings with the attribute text, so the attribute must hold the
            // plain decimal form.
            var delIDs = translationSetIDsToDelete.Select(id => id.ToString()).ToList();
            var placeholderSpans = GetAllPlaceholderSpans();

            if (placeholderSpans == null)
            {
                Console.WriteLine("XamlValidator.RemoveSpanPlaceholdersFromDocumentXML(...): GetAllPlaceholderSpans() FAILED");
                return false;
            }
            // Returns false when the document holds no placeholders at all, but returns true when
            // placeholders exist and none of them matched.
            if (!(placeholderSpans.Count > 0))
            {
                Console.WriteLine("XamlValidator.RemoveSpanPlaceholdersFromDocumentXML(...): GetAllPlaceholderSpans() didn't find any PlaceholderSpans in the current document");
                return false;
            }


            var counter = 0;

            for (int i = 0; i < placeholderSpans.Count; i++)
            {
                var outerXmlFromPlaceholder = placeholderSpans[i];
                if (outerXmlFromPlaceholder.HasAttribute(SFSpan.Attribute.TranslationSetID.ToString()))
                {
                    var id = outerXmlFromPlaceholder.GetAttribute(SFSpan.Attribute.TranslationSetID.ToString());

                    if (delIDs.Contains(id))
                    {
                        ++counter;

                        var nextSibling = outerXmlFromPlaceholder.NextSibling<XmlElement>();
                        // A single-space span directly after a removed placeholder is removed with
                        // it.
                        if (nextSibling != null &&
                            nextSibling.Name == "t:Span")
                        {
                            if (nextSibling.Attributes[SFSpan.Attribute.Text.ToString()] != null &&
                                nextSibling.Attributes[SFSpan.Attribute.Text.ToString()].Value == " ") /*This is important to remove broken edit mode Marks*/
                            {
                                nextSibling.ParentNode.RemoveChild(nextSibling);
                            }
                        }

                        outerXmlFromPlaceholder.ParentNode.RemoveChild(outerXmlFromPlaceholder);
                    }
                }
            }

            SyncXaml(); //We have to do this to get the correct XML back!

            // The cleaned XAML is written straight to the book's stored document; a failed write
            // returns false.
            if (!dbmanager.UpdateDocumentXml(this.bookId, this.XAML))
            {
                Console.WriteLine("XamlValidator.RemoveSpanPlaceholdersFromDocumentXML(...): UpdateDocumentXml FAILED");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the units described by the given maps. For each unit whose xref spans gained
        /// missing format text, the unit is saved again in place with its existing span and style
        /// set ids.
        /// </summary>
        public void UpdateSpansXRefText(string languageShort, Dictionary<int, int> spanIds, Dictionary<int, string> texts, Dictionary<int, int> styleSetIds, Dictionary<int, List<int>> styleIds, Dictionary<int, Dictionary<StyleAttribute, object>> styles)
        {
            Dictionary<int, List<SFSpan>> spansFromDb = new Dictionary<int, List<SFSpan>>();
            List<int> errorTranslationIds = new List<int>();

            SFSpan.CollectSpansFromDB(spansFromDb, spanIds, texts, styleSetIds, styleIds, styles, errorTranslationIds);

            foreach (var translationId in spansFromDb.Keys)
            {
                var spansToUpdate = spansFromDb[translationId];
                bool atLeastOneXRefCopied = false;
                foreach (SFSpan span in spansToUpdate.Where(sp => sp.XRefId > 0))
                {
                    atLeastOneXRefCopied |= span.ApplyMissingXRefFormatText();
                }
                if (atLeastOneXRefCopied)
                {
                    // Copied into locals because dictionary entries and the foreach variable
                    // cannot be passed by ref.
                    var translationIdRef = translationId;
                    var styleSetIdRef = styleSetIds[translationId];
                    var spanIdRef = spanIds[translationId];
                    // changeExistingSpan is true and both ids exist, so the text row is rewritten
                    // and the styles are deleted and added again.
                    this.SaveSpansInDatabase(spansToUpdate, languageShort, true, ref translationIdRef, ref styleSetIdRef, ref spanIdRef);
                }
            }
        }
    }
}
