/*
 * Wraps one Word paragraph from an Open XML document so its text can be pulled out as content runs
 * and later replaced by translated spans. The constructor walks the paragraph's children and wraps
 * each run as a DOCXRun. It decides which runs carry text (anchors) and which carry fields, and it
 * attaches bookmarks and paragraph IDs, using state shared across paragraphs in a
 * DOCXRunDataContainer. The write-back methods strip and buffer bookmarks, pictures, unknown
 * children and module info, then ReplaceRunsWithTranslation consumes the anchor runs in order and
 * builds new runs after each one. BufferAndRemoveUnknownChildren has to run before
 * ReplaceRunsWithTranslation, because it is the only place that assigns childrenToBuffer.
 * RemoveContentRunsExceptAnchors fills ModuleInfo, which module spans later index by their order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml;

namespace SingleFeeder
{
    public class DOCXParagraph
    {
        /// <summary>
        /// Copied from data.IsTOC in the constructor; when true, ApplyNewParagraphId inserts no ID
        /// field runs, and on export the paragraph may keep its existing text ID.
        /// </summary>
        public bool DoNotApplyFields { get; private set; }
        private string _uniqueID;
        private List<DOCXRun> _contentRuns;
        private DocumentFormat.OpenXml.Wordprocessing.ParagraphProperties _paraProperties;
        private string _styleID;
        /// <summary>
        /// Non-text children taken out of content runs by BufferAndRemoveUnknownChildren;
        /// ReplaceRunsWithTranslation appends them to the first run built for a span, then clears
        /// the list so they are placed only once.
        /// </summary>
        private List<OpenXmlElement> childrenToBuffer;
        /// <summary>
        /// Runs that became content plus runs holding a field code or field char, minus any run
        /// with an SFDoc variable field; FullCommentId and BufferBookmarks read this list, not
        /// _contentRuns.
        /// </summary>
        private List<DOCXRun> _contentAndFieldRuns;
        private DOCXContainer container;
        private DOCXRunDataContainer data;

        public List<DOCXRun> ContentRuns
        {
            get { return _contentRuns; }
            set { _contentRuns = value; }
        }
        public List<DOCXRun> ContentAndFieldRuns
        {
            get { return _contentAndFieldRuns; }
        }
        public string UniqueID { get { return _uniqueID; } internal set { _uniqueID = value; } }
        public string CommentTextID { get; set; }
        public string StyleID { get { return _styleID; } }
        public DocumentFormat.OpenXml.Wordprocessing.Paragraph Para { get; internal set; }
        public bool HasContent { get; private set; }
        public bool IsTOC { get; private set; }
        /// <summary>
        /// Returns an ID only when every run in the content-and-field list lies inside a variant
        /// comment range and all of them share one ID. For example, IDs "3","3" give "3"; "3","5"
        /// give null; a run outside any range gives null; an empty list gives null because Distinct
        /// yields no IDs.
        /// </summary>
        public string FullCommentId
        {
            get
            {
                if (_contentAndFieldRuns != null && _contentAndFieldRuns.Count(run => run.VariantCommentRange == null) == 0)
                {
                    var allIds = _contentAndFieldRuns.Where(run => run.VariantCommentRange != null).Select(run => run.CommentIdOfVariant).Distinct();
                    if (allIds.Count() == 1)
                    {
                        return allIds.First();
                    }
                }
                return null;
            }
        }
        public bool MarkedAsUnchanged { get; set; }
        public List<DOCXFieldInfo> ModuleInfo { get; private set; }
        /// <summary>
        /// Pairs of picture set ID and picture element, added by BufferPictureElement and detached
        /// by RemoveKnownPictureElements so GetBufferedPictureElement can hand them back.
        /// </summary>
        private List<KeyValuePair<int, OpenXmlElement>> PictureBuffer = new List<KeyValuePair<int, OpenXmlElement>>();
        /// <summary>
        /// Name stored in the bookmark buffer for an end whose start is not in this paragraph, so a
        /// lone end can be told apart from a named start with the same ID.
        /// </summary>
        public const string bookmarkEndMarker = "########end";

        /// <summary>
        /// Creating the lists here lets the main constructor chain to this one, so the lists exist
        /// even when that constructor returns early with abort set.
        /// </summary>
        internal DOCXParagraph()
            : base()
        {
            _contentRuns = new List<DOCXRun>();
            _contentAndFieldRuns = new List<DOCXRun>();
            ModuleInfo = new List<DOCXFieldInfo>();
        }

        /// <summary>
        /// Sets abort to true and returns at once when GetAllRunElements stops on a run. The TOC
        /// flag, paragraph ID and style ID are then never set, so the object is only partly built.
        /// </summary>
        public DOCXParagraph(DocumentFormat.OpenXml.Wordprocessing.Paragraph para, DOCXRunDataContainer data, DOCXContainer container, out bool abort)
            : this()
        {
            this.container = container;
            this.data = data;
            Para = para;
            // The variable bookmarks are inserted before the children are scanned, so
            // GetAllRunElements picks them up like any other bookmark start and end.
            CheckVariableBookmarks(data);
            if (!GetAllRunElements(data, container))
            {
                abort = true;
                return;
            }
            IsTOC = DoNotApplyFields = data.IsTOC;
            DOCXFieldInfo paraIdInfo;
            // A pending paragraph ID becomes the Word text ID, and its field info is moved in
            // front of the first run with content. Failing that, an exported TOC paragraph keeps
            // the text ID it already has, and every other paragraph has its text ID cleared.
            if (data.PopParagraphId(out _uniqueID, out paraIdInfo))
            {
                Para.TextId = _uniqueID;
                var firstContentRun = _contentRuns.FirstOrDefault(r => r.HasContent);
                if (firstContentRun != null)
                {
                    firstContentRun.MoveParagraphIdInfoBeforeSelf(paraIdInfo);
                }
            }
            else if(DoNotApplyFields && container.IsExport && Para.TextId != null && Para.TextId.HasValue)
            {
                _uniqueID = Para.TextId.Value;
            }
            else
            {
                Para.TextId = null;
            }
            // The style ID comes from the first pStyle inside the paragraph properties and stays
            // null when either one is absent.
            _paraProperties = para.GetFirstChild<DocumentFormat.OpenXml.Wordprocessing.ParagraphProperties>();
            if (_paraProperties != null)
            {
                var styleId = _paraProperties.GetFirstChild<DocumentFormat.OpenXml.Wordprocessing.ParagraphStyleId>();
                if (styleId != null)
                {
                    _styleID = styleId.Val.Value;
                }
            }
            abort = false;
        }

        /// <summary>
        /// Runs at most once per data container because the flag is set at the end, so only the
        /// first paragraph built with that data receives the variable bookmarks. Each start/end
        /// pair is inserted empty and directly after the paragraph properties, or at the front when
        /// there are none.
        /// </summary>
        private void CheckVariableBookmarks(DOCXRunDataContainer data)
        {
            if (!data.VariableBookmarksApplied)
            {
                SFDocVariableType[] types = null;
                int startId;
                container.CheckVariableBookmarks(out startId, out types);
                foreach (SFDocVariableType type in types)
                {
                    startId++;
                    // Each new start goes at the very front, after any paragraph properties, so the
                    // last type in the array ends up first in the paragraph. IDs count up from the
                    // value the container returned plus one: a startId of 10 with two types gives
                    // 11 and 12.
                    var pPr = Para.GetFirstChild<DocumentFormat.OpenXml.Wordprocessing.ParagraphProperties>();
                    var newStart = new DocumentFormat.OpenXml.Wordprocessing.BookmarkStart { Name = type.ToString(), Id = startId.ToString() };
                    var bookmarkStart = pPr != null ? pPr.InsertAfterSelf(newStart) : Para.PrependChild(newStart);
                    bookmarkStart.InsertAfterSelf(new DocumentFormat.OpenXml.Wordprocessing.BookmarkEnd { Id = startId.ToString() });
                }
                data.VariableBookmarksApplied = true;
            }
        }

        /// <summary>
        /// Moves element through the siblings in one direction, passing proofing and comment range
        /// elements as the flags ask, until MoveToParagraphSibling returns false. If the element it
        /// is left on exists and is not a paragraph, that element's variant assignment is read and
        /// any bookmark start or end in it is recorded, so markup lying between paragraphs is
        /// credited to this one.
        /// </summary>
        private void GetDataFromParagraphSiblings(DocumentFormat.OpenXml.Wordprocessing.Paragraph paragraph, bool lookForward, DOCXContainer container, DOCXRunDataContainer data)
        {
            OpenXmlElement element = paragraph;
            HowToMoveToSibling how = lookForward ? HowToMoveToSibling.Next : HowToMoveToSibling.Prev;
            how |= HowToMoveToSibling.SkipProofingElements | HowToMoveToSibling.SkipCommentRanges;

            while (DOCXContainer.MoveToParagraphSibling(how, ref element)) ;
            if (element != null && !(element is DocumentFormat.OpenXml.Wordprocessing.Paragraph))
            {
                data.RangeProcessor.GetCurrentVariantAssignment(element, container);
                ApplyBookmarkStartOrEnd(data, element);
            }
        }

        /// <summary>
        /// Returns true for any bookmark start or end, which lets the caller skip it as a run
        /// container. A start is either queued in data.BookmarkStarts for the next content run, or,
        /// when its name is ignored, added by ID to both ignore sets. An end whose ID is in the
        /// ignore set is removed from that set and dropped. For example, ignored start 4 and then
        /// end 4 leave nothing stored. Any other end is put on the last content run, or queued in
        /// data.BookmarkEnds when there is none yet.
        /// </summary>
        private bool ApplyBookmarkStartOrEnd(DOCXRunDataContainer data, OpenXmlElement element)
        {
            var start = element as DocumentFormat.OpenXml.Wordprocessing.BookmarkStart;
            if (start != null)
            {
                if (!data.IsIgnoreBookmarkOrTOCBookmark(start.Name.Value, container.IsExport))
                {
                    data.BookmarkStarts.Add(start.Id);
                }
                else
                {
                    data.IgnoreBookmarkIds.Add(start.Id);
                    container.IgnoreBookmarkIds.Add(start.Id);
                }
                return true;
            }

            var end = element as DocumentFormat.OpenXml.Wordprocessing.BookmarkEnd;
            if (end != null)
            {
                if (!data.IgnoreBookmarkIds.Remove(end.Id))
                {
                    if (_contentRuns.Count > 0)
                    {
                        _contentRuns.Last().StoreBookmarkEnd(end.Id);
                    }
                    else
                    {
                        data.BookmarkEnds.Add(end.Id);
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// Sorts the children into run parents (runs, hyperlinks, simple fields, bookmarks, comment
        /// ranges), ignored ones (properties and proof errors) and everything else, which counts as
        /// unsupported. It then builds a DOCXRun for each run found in the run parents. Returns
        /// false only when a DOCXRun constructor signals a stop, leaving the paragraph's lists
        /// partly filled.
        /// </summary>
        private bool GetAllRunElements(DOCXRunDataContainer data, DOCXContainer container)
        {
            int moduleIndex = -1;
            // Alternate content is removed before ChildElements is snapshotted, so the three lists
            // below reflect the paragraph without it.
            WhipeAlternateContent();
            data.PrevBreak = false;
            List<DOCXRun> tempList = new List<DOCXRun>();
            var allChildren = Para.ChildElements.OfType<OpenXmlElement>().ToList();
            var runParents = allChildren.Where(c => c is DocumentFormat.OpenXml.Wordprocessing.Run || c is DocumentFormat.OpenXml.Wordprocessing.Hyperlink || c is DocumentFormat.OpenXml.Wordprocessing.SimpleField || c is DocumentFormat.OpenXml.Wordprocessing.BookmarkStart || c is DocumentFormat.OpenXml.Wordprocessing.BookmarkEnd || c is DocumentFormat.OpenXml.Wordprocessing.CommentRangeStart || c is DocumentFormat.OpenXml.Wordprocessing.CommentRangeEnd).ToList();
            var ignore = allChildren.Where(c => c is DocumentFormat.OpenXml.Wordprocessing.ParagraphProperties || c is DocumentFormat.OpenXml.Wordprocessing.ProofError).ToList();
            var unsupportedElements = allChildren.Except(runParents).Except(ignore).ToList();

            // The preceding siblings are read before NextParagraph so markup just before the
            // paragraph counts for it; the following siblings are read only after all runs, at the
            // end.
            GetDataFromParagraphSiblings(this.Para, false, container, data);

            string tocStartVariant;
            data.NextParagraph(this, out tocStartVariant);

            foreach (var element in runParents)
            {
                if (ApplyBookmarkStartOrEnd(data, element)) continue;
                // A bare run is handled alone; for a hyperlink, simple field or comment range,
                // only its direct child runs are processed.
                IEnumerable<DocumentFormat.OpenXml.Wordprocessing.Run> runContainer = null;

                if (element is DocumentFormat.OpenXml.Wordprocessing.Run)
                {
                    runContainer = new[] { element as DocumentFormat.OpenXml.Wordprocessing.Run };
                }
                else
                {
                    //soll relativ einfach einen Container für jedes Child liefern... nutzloser Kram
                    runContainer = element.ChildElements.OfType<DocumentFormat.OpenXml.Wordprocessing.Run>();
                }

                // The variant assignment is updated for every run parent, so comment range starts
                // and ends met here change the state before the next runs are built.
                data.RangeProcessor.GetCurrentVariantAssignment(element, container);

                foreach (var child in runContainer.ToArray())
                {
                    bool addCurrentRunToContentRuns = false;
                    //Workaround (da in Word beim Einfügen dieser Elemente fehlerhafte Einfügung):
                    if (child.Descendants<DocumentFormat.OpenXml.Wordprocessing.Paragraph>().Count() > 0)
                    {
                        //Wenn dieses Child ein Paragraph enthält, nehme man am besten dessen Inhalt 
                        //da der Run wohl ein textframe ist, welchen wir nicht bearbeiten können/wollen
                        continue;
                    }

                    // The out flag from the DOCXRun constructor is reused: true from it ends the
                    // whole scan with false. Later in the loop the same variable records whether
                    // the run was added as content.
                    DOCXRun currentRun = new DOCXRun(child, this, data, container, out addCurrentRunToContentRuns);
                    tempList.Add(currentRun);
                    // RunPosInParagraph counts every run that was built, including those skipped
                    // below for unsupported objects.
                    data.RunPosInParagraph++;
                    if (addCurrentRunToContentRuns)
                    {
                        return false;
                    }

                    // A run with unsupported objects stays only in tempList; it never becomes a
                    // content or field run, and no field info is set up for it.
                    if (currentRun.UnsupportedObjects.Count > 0) continue;

                    DOCXFieldInfo.InitRun(currentRun, data);

                    // A run gets text output only when the data is not inside a module, the run
                    // has at least one wanted child, and the run is not suppressed. The queued
                    // bookmark starts, ends and index entry IDs are flushed onto it, so markup
                    // seen earlier lands on the next run that carries text.
                    bool suppressSpanOutput = data.IsModule || child.ChildElements.FirstOrDefault(c => DOCXRun.ElementIsAWantedChild(c)) == null || currentRun.SuppressSpanOutput;
                    if (!suppressSpanOutput)
                    {
                        if (data.BookmarkStarts.Count > 0)
                        {
                            currentRun.StoreBookmarkStarts(data.BookmarkStarts);
                            data.BookmarkStarts.Clear();
                        }
                        if (data.BookmarkEnds.Count > 0)
                        {
                            currentRun.StoreBookmarkEnds(data.BookmarkEnds);
                            data.BookmarkEnds.Clear();
                        }
                        if (data.UnassignedIndexEntryIds.Count > 0)
                        {
                            currentRun.StoreBookmarkStarts(data.UnassignedIndexEntryIds);
                            data.UnassignedIndexEntryIds.Clear();
                        }
                        HasContent = true;
                        _contentRuns.Add(currentRun);
                        addCurrentRunToContentRuns = true;
                    }

                    // A module ID above zero also makes the run content. ModuleIndex counts module
                    // runs in this paragraph from zero, so the first one gets 0 and the second
                    // gets 1.
                    var moduleId = data.PopModuleId();
                    if (moduleId > 0)
                    {
                        currentRun.ModuleId = moduleId;
                        currentRun.ModuleIndex = ++moduleIndex;
                        HasContent = true;
                        _contentRuns.Add(currentRun);
                        addCurrentRunToContentRuns = true;
                    }
                    // Runs with no output still join the content-and-field list when they carry a
                    // field code or a field char.
                    if (addCurrentRunToContentRuns || currentRun.HasFieldCode || currentRun.FieldCharType.HasValue)
                    {
                        _contentAndFieldRuns.Add(currentRun);
                    }
                }

                //variablen felder innerhalb eines contentruns werden nicht als anker akzeptiert, daher auch nicht als contentrun
                foreach (var contentRun in _contentAndFieldRuns.Where(_docxRun => _docxRun.FieldInfo.Count(info => info.IsSFDocVariable) > 0).ToList())
                {
                    _contentAndFieldRuns.Remove(contentRun);
                }
            }

            // Unsupported elements are reported only for paragraphs that have content.
            if (HasContent)
            {
                CheckForUnsupportedElements(data, allChildren, unsupportedElements);
            }
            // Index entry IDs still unassigned after the scan close as bookmark ends on the last
            // content run. The list is cleared even when there is no content run, so the IDs do
            // not carry over to the next paragraph.
            if (data.UnassignedIndexEntryIds.Count > 0)
            {
                if (this.ContentRuns.Count > 0)
                {
                    this.ContentRuns.Last().StoreBookmarkEnds(data.UnassignedIndexEntryIds);
                }
                data.UnassignedIndexEntryIds.Clear();
            }
            GetDataFromParagraphSiblings(this.Para, true, container, data);
            
            // On export, a paragraph without content is removed entirely when it sits in a
            // disabled variant comment range; otherwise only its comment elements are removed.
            if (container.IsExport && !HasContent)
            {
                if (data.CommentRange != null && !data.CommentRange.VariantAssignment.Enable)
                {
                    Remove();
                }
                else
                {
                    DOCXVariantAssignment.RemoveCommentElements(Para, data.RangeProcessor.BufferForCommentReferences);
                }
            }
            return true;
        }

        private void WhipeAlternateContent()
        {
            container.WhipeAlternateContentChildren(Para);
        }

        /// <summary>
        /// Skips the first child, or the second when the first is the paragraph properties, as well
        /// as the ninth child from the end and the last child. For example, with ten children,
        /// index 1 is skipped by the end rule as well. For each remaining unsupported child, a
        /// warning is added and logged only when Warnings.AddType returns true for its type.
        /// </summary>
        private static void CheckForUnsupportedElements(DOCXRunDataContainer data, List<OpenXmlElement> allChildren, List<OpenXmlElement> unsupportedElements)
        {
            if (unsupportedElements.Count() > 0)
            {
                foreach (var child in unsupportedElements)
                {
                    if ((allChildren.Count > 1 && allChildren[0] == child) || (allChildren.First() is DocumentFormat.OpenXml.Wordprocessing.ParagraphProperties && allChildren[1] == child)) continue; //WO-fäh: Erstes Child wird nicht bearbeitet (ID, Style, etc...)
                    if ((allChildren.Count > 9 && allChildren[allChildren.Count - 9] == child) || allChildren.Last() == child) continue; //WO-fäh: Letztes Child wird auch nicht bearbeitet (ParaTextFormat)
                    if (data.Warnings.AddType(child.GetType()))
                    {
                        data.Warnings.Add(DOCXWarningKind.UnsupportedElement);
                        var msg = "\r\nType: " + child.GetType() + ", XMLName: " + child.Prefix + ":" + child.XmlQualifiedName.Name;
                        var loc = "DOCXParagraph.cs-GetAllRunElements()";
                        Console.WriteLine("DOCXUnsupported: " + loc + " -> Nicht Supportetes DOCXRun Element gefunden: " + msg);
                    }
                }
            }
        }

        /// <summary>
        /// The unknown elements are collected into a list before removal, so detaching them does
        /// not disturb the enumeration of ChildElements.
        /// </summary>
        public void RemoveUnknownElements()
        {
            Para.ChildElements.OfType<OpenXmlUnknownElement>().ToList().ForEach(WasSollDasDennSein_EgalWegDamit => WasSollDasDennSein_EgalWegDamit.TryRemove());
        }

        /// <summary>
        /// Builds the buffer in three passes: starts with a numeric, non-ignored ID as (ID, name);
        /// then ends with such an ID and no matching start as (ID, end marker); then INDEXENTRY
        /// fields that have an ID as (ID, value). For example, start 5 "a", end 5 and end 7 give
        /// (5,"a") and (7, marker). Non-numeric IDs are skipped.
        /// </summary>
        public List<KeyValuePair<int, string>> BufferBookmarks()
        {
            int id;
            var bookmarkBuffer = new List<KeyValuePair<int, string>>();
            foreach (var start in Para.ChildElements.OfType<DocumentFormat.OpenXml.Wordprocessing.BookmarkStart>().ToList())
            {
                string idStr;
                if (start.Id.HasValue && !container.IgnoreBookmarkIds.Contains(idStr = start.Id.Value))
                {
                    if (int.TryParse(idStr, out id))
                    {
                        bookmarkBuffer.Add(new KeyValuePair<int, string>(id, start.Name));
                    }
                }
            }
            foreach (var end in Para.ChildElements.OfType<DocumentFormat.OpenXml.Wordprocessing.BookmarkEnd>().ToList())
            {
                string idStr;
                int id2;
                if (end.Id.HasValue && !container.IgnoreBookmarkIds.Contains(idStr = end.Id.Value) && int.TryParse(idStr, out id2) && bookmarkBuffer.Count(bc => bc.Key == id2) == 0)
                {
                    bookmarkBuffer.Add(new KeyValuePair<int, string>(id2, bookmarkEndMarker));
                }
            }

            foreach (var info in _contentAndFieldRuns.SelectMany(run => run.FieldInfo.Where(info => info.Code == DOCXFieldCodeNames.INDEXENTRY && info.HasIndexEntryId)).Distinct())
            {
                bookmarkBuffer.Add(new KeyValuePair<int, string>(info.IndexEntryId, info.Value));
            }

            return bookmarkBuffer;
        }

        /// <summary>
        /// Collects the distinct field infos of content runs that do not use a pattern. Fields that
        /// IsRefFieldCode accepts are numbered 1, 2, 3 and the rest -1, -2, -3, so a ref, another
        /// field and a ref get 1, -1 and 2.
        /// </summary>
        public List<KeyValuePair<int, DOCXFieldInfoBuffer>> BufferFieldsWhereNecessary()
        {
            List<KeyValuePair<int, DOCXFieldInfoBuffer>> fieldBuffer = new List<KeyValuePair<int, DOCXFieldInfoBuffer>>();
            int refPosNumber = 1;
            int tocPosNumber = -1;
            foreach (var info in _contentRuns.SelectMany(run => run.FieldInfo).Where(info => info != null && !DOCXFieldInfo.CodeUsesPattern(info.Code)).Distinct(DOCXFieldInfo.Comparer))
            {
                fieldBuffer.Add(new KeyValuePair<int, DOCXFieldInfoBuffer>(DOCXFieldInfoBuffer.IsRefFieldCode(info.Code) ? refPosNumber++ : tocPosNumber--, new DOCXFieldInfoBuffer { FieldInfo = info }));
            }
            return fieldBuffer;
        }

        /// <summary>
        /// Removes every bookmark start except those whose name counts as ignored or TOC in export
        /// mode. It then removes every end whose ID does not match a kept start, which includes
        /// ends of bookmarks started in other paragraphs.
        /// </summary>
        public void WhipeBookmarks()
        {
            List<string> bookmarksToKeep = new List<string>();
            foreach (var start in Para.ChildElements.OfType<DocumentFormat.OpenXml.Wordprocessing.BookmarkStart>().ToList())
            {
                if (data.IsIgnoreBookmarkOrTOCBookmark(start.Name.Value, true))
                {
                    bookmarksToKeep.Add(start.Id);
                }
                else
                {
                    start.TryRemove();
                }
            }
            foreach (var end in Para.ChildElements.OfType<DocumentFormat.OpenXml.Wordprocessing.BookmarkEnd>().ToList())
            {
                if (!bookmarksToKeep.Contains(end.Id))
                {
                    end.TryRemove();
                }
            }
        }

        /// <summary>
        /// For each paragraph tag, takes the next anchor run. Outside variant edit mode, the
        /// anchor's comment must equal the tag's DOCX comment ID, or DOCXException is thrown. The
        /// tag's spans are split into module groups, and each group after the first takes a further
        /// anchor. Translation set ID field runs go after the anchor, each span's new runs follow
        /// the previous ones through afterRun, and the anchor is then removed.
        /// </summary>
        public void ReplaceRunsWithTranslation(IEnumerable<KeyValuePair<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>>> spansForPara, DOCXPictureHandler pictureHandler, DOCXRunDataContainer data)
        {
            var moduleUpdateCount = 0;
            var partIndex = 0;
            foreach (var spanAndCommentIdPair in spansForPara)
            {
                var idAndSpans = spanAndCommentIdPair.Value;
                var variantCommentId = container.GetWordCommentIdForVariant(spanAndCommentIdPair.Key);
                // Anchors are used strictly in list order, so spansForPara must arrive in the same
                // order as the anchors left by RemoveContentRunsExceptAnchors.
                var part = NextPartAnchor(ref partIndex);
                if (!container.VariantEditMode && part.CommentIdIfEnabled != spanAndCommentIdPair.Key.DOCXCommentId)
                {
                    //should never happen
                    Console.WriteLine("Comments of Runs and Spans do not match: Para: {0}", Para.TextId.Value);
                    throw new DOCXException();
                }
                var idsAndSpansByModule = SeperateSpansByModule(idAndSpans);
                var firstPart = true;

                foreach (var idsAndSpansList in idsAndSpansByModule)
                {
                    if (!firstPart)
                    {
                        part = NextPartAnchor(ref partIndex);
                    }
                    else
                    {
                        firstPart = false;
                    }
                    var currentRun = part.Run;
                    // The returned list lines up with idsAndSpansList by position; a null entry
                    // makes that set's runs start right after the anchor run.
                    var fields = part.AddTranslationSetIdFieldsAfterSelf(idsAndSpansList);

                    int i = 0;
                    foreach (var idAndSpansForRun in idsAndSpansList)
                    {
                        var beforeRun = fields[i++] ?? currentRun;
                        OpenXmlElement afterRun = beforeRun;
                        var translationSetId = idAndSpansForRun.Key;
                        var spansForRunByDb = idAndSpansForRun.Value;
                        for (int j = 0; j < spansForRunByDb.Count; j++)
                        {
                            OpenXmlElement finalAffectedRuns = null;
                            var span = spansForRunByDb[j];

                            bool causedByModule = false;
                            List <DocumentFormat.OpenXml.Wordprocessing.Run> affectedRuns;
                            // A module span builds no runs: it reuses the existing module range,
                            // and moduleUpdateCount is its index into ModuleInfo, so module spans
                            // must come in the same order as ModuleInfo was filled.
                            if (span.ChildDocumentId > 0 && span.ChildTree == DocumentTree.Module)
                            {
                                affectedRuns = new List<DocumentFormat.OpenXml.Wordprocessing.Run>();
                                UpdateModuleAndGetRange(span.ChildDocumentId, moduleUpdateCount++, out finalAffectedRuns, out afterRun);
                                causedByModule = true;
                            }
                            else
                            {
                                affectedRuns = DOCXRun.CreateRunsFromSpan(out finalAffectedRuns, span, pictureHandler, this, data, ref afterRun);
                            }
                            // The hyperlink range elements are placed around the span's runs;
                            // finalAffectedRuns and afterRun are passed by reference so the next
                            // span continues after them.
                            data.RangeProcessor.InsertNecessaryHyperlinkTempRangeElements(span.HyperlinkUrl, ref finalAffectedRuns, afterRun);
                            if (container.VariantEditMode)
                            {
                                //Comment of variant ist comment of first span (Fall für Module gewollt, das kann nur ein Modul überschreiben)
                                data.RangeProcessor.InsertNecessaryCommentRangeElements(GetCommentIdsCombined(span, variantCommentId, translationSetId), ref finalAffectedRuns, afterRun, UniqueID, translationSetId);
                            }

                            affectedRuns.ForEach(r => DOCXRun.FormatRun(r, span));

                            // Buffered children go into the first run of the first span that
                            // produces runs; if no span produces any, they stay buffered.
                            if (childrenToBuffer.Count > 0 && affectedRuns.Count > 0)
                            {
                                childrenToBuffer.ForEach(c => affectedRuns.First().AppendChild(c));
                                childrenToBuffer.Clear();
                            }
                            // The anchor is removed after the first span that is not a module
                            // span; module spans leave it in place.
                            if (currentRun != null && !causedByModule)
                            {
                                currentRun.TryRemove();
                                currentRun = null;
                            }
                        }
                    }
                    // A group with no ID and span pairs still removes its anchor, so an empty
                    // translation clears the anchor's text.
                    if (idsAndSpansList.Count == 0 && currentRun != null)
                    {
                        currentRun.TryRemove();
                    }
                }
            }
            //evtl. die Ranges aufzuräumen endet immer mit einem automatischen Removing von leeren Ranges
            DocumentFormat.OpenXml.OpenXmlElement lastElement = null;
            data.RangeProcessor.InsertNecessaryHyperlinkTempRangeElements(null, ref lastElement, null);
        }

        /// <summary>
        /// Returns the anchor at partIndex and advances it, throwing DOCXException once the anchors
        /// run out.
        /// </summary>
        private DOCXRun NextPartAnchor(ref int partIndex)
        {
            if (partIndex < _contentRuns.Count)
            {
                return _contentRuns[partIndex++];
            }
            else
            {
                //should never happen
                Console.WriteLine("Insufficient count of anchor runs: {0} in Para {1}", _contentRuns.Count, Para.TextId.Value);
                throw new DOCXException();
            }
        }

        /// <summary>
        /// Splits the pairs into groups so that each module span opens a group of its own. A pair
        /// with a key above zero, or with no module spans, goes whole into the current group; a new
        /// group is started only if the last item was a module span. The spans of any other pair
        /// are spread out: for example, key 0 with spans [A, module 5, B] gives the groups
        /// [(0,[A])] and [(0,[module 5, B])]. An empty input still yields one empty group.
        /// </summary>
        private List<List<KeyValuePair<int, List<SFSpan>>>> SeperateSpansByModule(List<KeyValuePair<int, List<SFSpan>>> idsAndSpans)
        {
            List<List<KeyValuePair<int, List<SFSpan>>>> byModule = new List<List<KeyValuePair<int, List<SFSpan>>>>();
            List<KeyValuePair<int, List<SFSpan>>> currentList = null;
            SeperateSpansByModuleAddList(byModule, ref currentList);
            var lastModuleId = 0;
            foreach (var idAndSpans in idsAndSpans)
            {
                if (idAndSpans.Key > 0 || idAndSpans.Value.Count(span => span.ChildDocumentId > 0) == 0)
                {
                    if (lastModuleId > 0)
                    {
                        SeperateSpansByModuleAddList(byModule, ref currentList);
                    }
                    currentList.Add(idAndSpans);
                    lastModuleId = 0;
                    continue;
                }
                foreach (var span in idAndSpans.Value)
                {
                    if (currentList.Count > 0 && span.ChildDocumentId > 0)
                    {
                        SeperateSpansByModuleAddList(byModule, ref currentList);
                    }
                    if (currentList.Count == 0)
                    {
                    currentList.Add(new KeyValuePair<int, List<SFSpan>>(idAndSpans.Key, new List<SFSpan>()));
                    }
                    currentList.Last().Value.Add(span);
                    lastModuleId = span.ChildDocumentId;
                }
            }
            return byModule;
        }

        private void SeperateSpansByModuleAddList(List<List<KeyValuePair<int, List<SFSpan>>>> byModule, ref List<KeyValuePair<int, List<SFSpan>>> currentList)
        {
            currentList = new List<KeyValuePair<int, List<SFSpan>>>();
            byModule.Add(currentList);
        }

       /// <summary>
       /// Works on a copy of the span's comment IDs, so the span itself is left as it was. After
       /// the container maps them to Word comment IDs, the variant's comment ID is put first if it
       /// is missing. For example, mapped IDs ["12"] and variant "9" give ["9","12"], while ["9"]
       /// stays as it is.
       /// </summary>
       private List<string> GetCommentIdsCombined(SFSpan span, string variantCommentId, int translationSetId)
        {
            var spanCommentIds = new List<string>(span.CommentIds);
            container.ReplaceCommentIndexesWithWordCommentIds(spanCommentIds, UniqueID, translationSetId);
            if (!string.IsNullOrEmpty(variantCommentId) && !spanCommentIds.Contains(variantCommentId))
            {
                spanCommentIds.Insert(0, variantCommentId);
            }
            return spanCommentIds;
        }

        /// <summary>
        /// Throws DOCXException when moduleIndex lies beyond ModuleInfo. Otherwise it returns the
        /// first and last elements of that module's existing range, then asks the data container to
        /// update the module for the export language.
        /// </summary>
        private void UpdateModuleAndGetRange(int moduleId, int moduleIndex, out DocumentFormat.OpenXml.OpenXmlElement firstAffectedElement, out DocumentFormat.OpenXml.OpenXmlElement lastAffectedElement)
        {
            if (ModuleInfo.Count() <= moduleIndex)
            {
                Console.WriteLine("Module could not be found: Module-Id: {0}, Module-Index: {1} Para: {2}", moduleId, moduleIndex, Para.TextId.Value);
                throw new DOCXException();
            }
            ModuleInfo[moduleIndex].GetFirstAndLastElement(out firstAffectedElement, out lastAffectedElement);

            data.UpdateModule(container, ModuleInfo[moduleIndex], moduleId, container.ExportLanguage);
        }

        /// <summary>
        /// Children of content runs that are neither required nor wanted are detached and kept in
        /// childrenToBuffer, which the replacement later reattaches to a new run.
        /// </summary>
        public void BufferAndRemoveUnknownChildren()
        {
            childrenToBuffer = _contentRuns.Select(xRun => xRun.Run).SelectMany(r => r.ChildElements.Where(c => !DOCXRun.ChildHasToBeKept(c) && !DOCXRun.ElementIsAWantedChild(c))).ToList();
            childrenToBuffer.ForEach(c => c.TryRemove());
        }

        /// <summary>
        /// Suppressed runs are dropped from the list. The output flag is worked out again whenever
        /// the module index or the variant comment ID changes, and it is reset to false after each
        /// run. So within one module and comment, only the first run of an enabled variant survives
        /// as an anchor. A run that is not kept is removed from the XML, or its module info is
        /// removed when the module itself is disabled, and is dropped from the list. Enabled
        /// modules are added to ModuleInfo in the order they appear.
        /// </summary>
        public void RemoveContentRunsExceptAnchors()
        {
            bool output = true;
            string lastVariantCommentOutputted = null;
            int lastModuleIndex = -1;
            foreach (var run in _contentRuns.ToArray())
            {
                DOCXFieldInfo moduleInfo = null;
                if (run.SuppressSpanOutput)
                {
                    _contentRuns.Remove(run);
                }
                else
                {
                    if (run.ModuleIndex != lastModuleIndex)
                    {
                        output = GetOutputOfVariant(run);
                        lastModuleIndex = run.ModuleIndex;
                        if(run.ModuleId > 0)
                        {
                            moduleInfo = run.FieldInfo.First(info => info.IsModule);
                            if (output)
                            {
                                ModuleInfo.Add(moduleInfo);
                            }
                        }
                    }
                    if (run.CommentIdIfInDB != lastVariantCommentOutputted)
                    {
                        output = GetOutputOfVariant(run);
                        lastVariantCommentOutputted = run.CommentIdIfInDB;
                    }
                    if (!output)
                    {
                        if (moduleInfo != null)
                        {
                            moduleInfo.Remove();
                        }
                        else
                        {
                            run.Run.TryRemove();
                        }
                        _contentRuns.Remove(run);
                    }
                    output = false;
                }
            }
        }

        /// <summary>
        /// True outside any variant range and always in variant edit mode; otherwise it follows the
        /// variant's Enable flag.
        /// </summary>
        private bool GetOutputOfVariant(DOCXRun run)
        {
            return run.VariantCommentRange == null || container.VariantEditMode || run.VariantCommentRange.VariantAssignment.Enable;
        }

        public void RecreateHyperlinks(DOCXContainer container)
        {
            List<KeyValuePair<string, List<OpenXmlElement>>> hyperLinks = new List<KeyValuePair<string, List<OpenXmlElement>>>();
            string currentLink = null;

            foreach (var run in Para.ChildElements.ToArray())
            {
                if (DOCXRun.IsHyperlinkStartTempRun(run, ref currentLink))
                {
                    if (!currentLink.StartsWith("http://") && !currentLink.Contains(":"))
                    {
                        currentLink = "http://" + currentLink;
                    }
                    hyperLinks.Add(new KeyValuePair<string, List<OpenXmlElement>>(currentLink, new List<OpenXmlElement>()));
                    run.TryRemove();
                    continue;
                }
                if (DOCXRun.IsHyperlinkEndTempRun(run))
                {
                    currentLink = null;
                    run.TryRemove();
                    continue;
                }
                if (currentLink != null)
                {
                    hyperLinks.Last().Value.Add(run);
                }
            }

            foreach (var hyperLink in hyperLinks)
            {
                //außerhalb des contextes (Document.xml) muss die Relation unter anderer ID im jeweiligen Part wie Footer angelegt werden
                OpenXmlPart part = container.GetParentPart(Para);
                if (part != null)
                {
                    var relationId = container.GetHyperlinkId(hyperLink.Key, part);
                    if (!string.IsNullOrEmpty(relationId))
                    {
                        // The insertion point is read before the members are detached, since a
                        // detached element has no sibling; when there is no previous sibling, the
                        // link goes at the front.
                        var first = hyperLink.Value.First().PreviousSibling();
                        hyperLink.Value.ForEach(range => range.TryRemove());
                        DocumentFormat.OpenXml.Wordprocessing.Hyperlink link = new DocumentFormat.OpenXml.Wordprocessing.Hyperlink(hyperLink.Value);
                        link.Id = new StringValue(relationId);
                        if (first == null)
                        {
                            Para.PrependChild(link);
                        }
                        else
                        {
                            Para.InsertAfter(link, first);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the position of the first entry with the given ID, or -1; for [(5,..),(7,..)],
        /// ID 7 gives 1.
        /// </summary>
        public static int GetBookmarkIndex(int id, List<KeyValuePair<int, string>> bookmarkBuffer)
        {
            if (bookmarkBuffer.Count(p => p.Key == id) > 0)
            {
                return bookmarkBuffer.IndexOf(bookmarkBuffer.First(p => p.Key == id));
            }
            return -1;
        }

        public void Remove()
        {
            // The parent is captured before removal because a detached paragraph no longer has
            // one. An emptied table cell is removed next, and then its row once the row has no
            // cell left.
            var cell = Para.Parent as DocumentFormat.OpenXml.Wordprocessing.TableCell;
            Para.TryRemove();
            if (cell != null)
            {
                var row = cell.Parent as DocumentFormat.OpenXml.Wordprocessing.TableRow;
                if (cell.GetFirstChild<DocumentFormat.OpenXml.Wordprocessing.Paragraph>() == null)
                {
                    cell.TryRemove();
                }
                if (row != null)
                {
                    if (row.GetFirstChild<DocumentFormat.OpenXml.Wordprocessing.TableCell>() == null)
                    {
                        row.TryRemove();
                    }
                }
            }
        }

        /// <summary>
        /// Unless DoNotApplyFields is set, SFParaID field runs for the generated ID are inserted
        /// before the first content anchor. Without an anchor, the paragraph's first run is used,
        /// and the fields go after it when its first field char is an end; failing both, the
        /// paragraph itself is the anchor. PopParagraphId then supplies the ID stored in _uniqueID
        /// and in the Word text ID.
        /// </summary>
        public void ApplyNewParagraphId(DOCXRunDataContainer data)
        {
            var uniqueIdForNextPara = data.GenerateParagraphId();
            var method = DOCXFieldInfo.InsertFieldRunMethod.BeforeAnchorReturnFirstRun;
            if (!DoNotApplyFields)
            {
                var anchorElement = _contentRuns.Where(run => run.HasContent).Select(run => run.AnchorElement).FirstOrDefault();
                if (anchorElement == null)
                {
                    anchorElement = Para.GetFirstChild<DocumentFormat.OpenXml.Wordprocessing.Run>();
                    var firstField = anchorElement == null ? null : anchorElement.GetFirstChild<DocumentFormat.OpenXml.Wordprocessing.FieldChar>();
                    if (firstField != null && firstField.FieldCharType != null && firstField.FieldCharType.HasValue && firstField.FieldCharType.Value == DocumentFormat.OpenXml.Wordprocessing.FieldCharValues.End)
                    {
                        method = DOCXFieldInfo.InsertFieldRunMethod.AfterAnchorReturnLastRun;
                    }
                }
                if (anchorElement == null)
                {
                    anchorElement = Para;
                }
                DOCXFieldInfo.InsertSFIdFieldRuns(anchorElement, SFDocVariableType.SFParaID, uniqueIdForNextPara, method);
            }
            DOCXFieldInfo paraIdInfo;
            data.PopParagraphId(out _uniqueID, out paraIdInfo);
            Para.TextId = _uniqueID;
        }

        /// <summary>
        /// Keeps the picture element with its set ID so it can be detached and later found again by
        /// that ID.
        /// </summary>
        public void BufferPictureElement(int pictureSetId, OpenXmlElement picElement)
        {
            PictureBuffer.Add(new KeyValuePair<int, OpenXmlElement>(pictureSetId, picElement));
        }

        /// <summary>
        /// Each buffered element is replaced by a text placeholder made of "###img###" and this
        /// paragraph's UniqueID, then detached, which makes it available to
        /// GetBufferedPictureElement.
        /// </summary>
        public void RemoveKnownPictureElements()
        {
            foreach (var runContainer in PictureBuffer.Select(picAndId => picAndId.Value))
            {
                runContainer.TryInsertAfterSelf(new DocumentFormat.OpenXml.Wordprocessing.Text("###img###" + UniqueID));
                runContainer.TryRemove();
            }
        }

        /// <summary>
        /// Only detached elements qualify, so an element already put back into the document is not
        /// handed out again; the first match wins.
        /// </summary>
        public OpenXmlElement GetBufferedPictureElement(int pictureSetId)
        {
            return PictureBuffer.Where(p => p.Key == pictureSetId && p.Value.Parent == null).Select(p => p.Value).FirstOrDefault();
        }

        /// <summary>
        /// For each tag whose index entry ID is in the buffer, the old pair is removed and a new
        /// pair holding the joined text of all its span lists is appended at the end. As a result,
        /// GetBookmarkIndex returns a different position for that ID afterwards.
        /// </summary>
        internal static void ReplaceIndexEntriesWithTranslation(IEnumerable<KeyValuePair<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>>> indexEntrySpans, List<KeyValuePair<int, string>> bookmarkBuffer)
        {
            foreach (var pair in indexEntrySpans)
            {
                int paraBookmark = pair.Key.DOCXIndexEntry;
                if (bookmarkBuffer.ContainsKey(paraBookmark))
                {
                    var oldBCPair = bookmarkBuffer.GetFirst(paraBookmark);
                    bookmarkBuffer.Remove(oldBCPair);
                    var newText = String.Join("", pair.Value.Select(idAndSpan => idAndSpan.Value.GetText()).ToArray());
                    bookmarkBuffer.Add(new KeyValuePair<int, string>(paraBookmark, newText));
                }
            }
        }
    }
}
