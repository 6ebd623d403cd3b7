/*
 * Loads a framemaker document's XML from the database or converts a file on disk to XML, then
 * serves its paragraphs, markers, pictures, cross-reference formats and catalogs for comparison
 * and translation, and writes changes back. On import, the constructor converts the file,
 * rearranges moved elements and sets up picture and text-inset converters, after which CreateInDB
 * stores the document record, insets, original file and XML. On export, PrepareForExport supplies
 * the progress worker and settings that FillParagraphsWithSpans then uses to rebuild each
 * paragraph, marker or picture from translated spans. For updates, CopyPictureIdentifiersForUpdate
 * pairs import objects by unique across two containers and renames the target's inset ids through
 * the shared update dictionaries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using FrameMakerFilter;
using SharedControls;
using System.Xml;

namespace SingleFeeder
{
    /// <summary>
    /// Container over one converted document; both public constructors chain to the private one,
    /// which creates the temporary file manager that Dispose always releases.
    /// </summary>
    public class MIFContainer : MIFContainerBase, IDisposable
    {
        /// <summary>
        /// Maps each warning flag to the text ShowWarnings displays; a flag without an entry here
        /// is raised but never shown.
        /// </summary>
        private static Dictionary<MIFWarning, string> warningMessages = new Dictionary<MIFWarning, string>
            {
                {MIFWarning.ImagesNotFound, SharedTextResources.MIFContainer_msgMIFImagesNotFound},
                {MIFWarning.OtherImageError, SharedTextResources.MIFContainer_msgMIFImageErrorGeneric},
                {MIFWarning.ExampleError, "Beispielwarnung. Bitte nicht verwenden."},
            };

        /// <summary>
        /// Backing field for DBManager; it is static, so every container uses the same database
        /// command object once it is resolved.
        /// </summary>
        private static IDatabaseCommands _dbManager;
        /// <summary>
        /// Unparsable marker id strings met while filling spans; created anew by
        /// FillParagraphsWithSpans and read by CheckMissingPlaceholders, so the fill must run
        /// first.
        /// </summary>
        private List<string> malformedMarkers;
        private List<string> malformedXrefs;
        /// <summary>
        /// Progress reporter set by PrepareForExport; FillParagraphsWithSpans reports through it
        /// once per unique and once per cross-reference format.
        /// </summary>
        private BackgroundWorkerWrapper bgwWrapper;
        private bool eMailMode;
        private bool createPackage;

        /// <summary>
        /// Set only by the file constructor and written to the database at the end of CreateInDB
        /// when present.
        /// </summary>
        private ClipboardMIFContainer clipboardMIFContainer;
        private Dictionary<int, List<string>> uniquesAndInsetIds;
        /// <summary>
        /// Cached by PrepareForExport and used by CreateChildModuleFilePath, so that path is only
        /// built correctly after export preparation.
        /// </summary>
        private string sharedDocumentDirectory;
        /// <summary>
        /// Created lazily by GetVariableHelper; until then UpdateDefaultVariableValueSet returns
        /// without doing anything.
        /// </summary>
        private MIFVariableHelper mifVariableHelper;
        private ExportMode _modeExport;

        /// <summary>
        /// The static field is passed by reference to SF_Resolver.ResolveOnce on every access, so
        /// whatever it stores there is shared by all containers.
        /// </summary>
        private static IDatabaseCommands DBManager
        {
            get
            {
                SF_Resolver.ResolveOnce(ref _dbManager);
                return _dbManager;
            }
        }

        /// <summary>
        /// Export mode chosen by the database constructor; the setter is private, so only that
        /// constructor changes it.
        /// </summary>
        public ExportMode ModeExport
        {
            get { return _modeExport; }
            private set { _modeExport = value; }
        }

        /// <summary>
        /// Inset placeholders keyed by inset id, filled by CollectPictureIdentifiersForUpdate and
        /// rekeyed by ChangeId when ids are copied from a source container.
        /// </summary>
        private Dictionary<string, SFMIFInset> updateInsetsById = new Dictionary<string, SFMIFInset>();
        /// <summary>
        /// First import object found for each positive unique; later duplicates are only logged.
        /// </summary>
        private Dictionary<int, MIFImportObject> updateImportObjectsByUnique = new Dictionary<int, MIFImportObject>();
        /// <summary>
        /// Inset ids grouped by the unique of the import object that holds them; used to pair
        /// insets between two containers and to register inset keys.
        /// </summary>
        private Dictionary<int, List<string>> updateInsetIdsForImportObjects = new Dictionary<int, List<string>>();
        /// <summary>
        /// Inset type per inset id; CollectMatchingInsetIds pairs source and target insets only by
        /// equal type.
        /// </summary>
        private Dictionary<string, string> updateInsetTypes = new Dictionary<string, string>();

        /// <summary>
        /// Shared setup: hands the base class its XML load and update delegates and mode, then
        /// creates the temp files, image manager and dummy image-name dialog.
        /// </summary>
        private MIFContainer(MIFContainerBase.ContainerMode mode)
            : base(MIFContainerBase.getMIFXml, MIFContainerBase.updateMIFXml, mode)
        {
            tempfileManager = new TempFileManager();
            ImageManager = new SFImageManager();
            EnterNameForImage = EnterNameForNewImage.GetDummy();
        }

        /// <summary>
        /// Database constructor: the mode combines Database with AddIn when addinMode is set, and
        /// the XML is loaded by framemakerDocumentId.
        /// </summary>
        public MIFContainer(int framemakerDocumentId, int documentId, DocumentTree tree, bool addinMode,
                            ExportMode modeExport = ExportMode.Normal)
            : this(MIFContainerBase.ContainerMode.Database | (addinMode ? MIFContainerBase.ContainerMode.AddIn : 0))
        {
            try
            {
                ModeExport = modeExport;
                // A normal export requested in add-in mode is turned into an add-in export; any
                // other explicit mode is kept as given.
                if (ModeExport == ExportMode.Normal && addinMode)
                {
                    ModeExport = ExportMode.AddIn;
                }

                FramemakerDocumentId = framemakerDocumentId;
                ExistingDocumentId = documentId;
                ExistingDocumentTree = tree;

                string originalFilename = null;
                string originalLanguageShort = null;
                // The file name and language come back through out parameters, so locals are used
                // because properties cannot be passed as out arguments.
                DBManager.GetFramemakerDocument(framemakerDocumentId, out originalFilename, out originalLanguageShort);
                // These locals were filled by the out arguments above and are now copied into the
                // base properties.
                OriginalFilename = originalFilename;
                OriginalLanguageShort = originalLanguageShort;
                // Loads the XML for FramemakerDocumentId, so the id must be set first.
                LoadXml();
            }
            catch (Exception ex)
            {
                Console.WriteLine("FM-DocumentId: {0}", framemakerDocumentId);
                SimpleHelper.LogExceptionAndMethod(ex);
                // Releases temp files and the dummy dialog before rethrowing, because a caller
                // never receives a half-built object to dispose.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// File constructor: the mode combines Import with AddIn when addInMode is set, and the XML
        /// is produced by converting the file's text.
        /// </summary>
        public MIFContainer(string filepath, int existingDocumentId, DocumentTree tree, bool addInMode)
            : this(MIFContainerBase.ContainerMode.Import | (addInMode ? MIFContainerBase.ContainerMode.AddIn : 0))
        {
            // A missing file stops construction with SFMIFException before any state is set.
            var fi = new FileInfo(filepath);
            if (!fi.Exists)
            {
                throw new SFMIFException(SharedTextResources.MIFContainer_ExMIFFileNotFound);
            }

            ExistingDocumentId = existingDocumentId;
            ExistingDocumentTree = tree;

            string fileContent;
            using (var sr = new StreamReader(filepath))
            {
                fileContent = sr.ReadToEnd();
                sr.Close();
            }

            // Keeps a copy of the original file under the Original key, overwriting any earlier
            // copy; CreateInDB later stores it in the database.
            fi.CopyTo(tempfileManager.AddFile(TempFileKey.Original.ToString()).FullName, true);

            OriginalFilename = Path.GetFileName(filepath);
            OriginalDirectoryName = Path.GetDirectoryName(filepath);

            // The converter also keeps inset data that CreateInDB and UpdateMIFXmlInDB write to
            // the database.
            mif2Xml = new MIFXmlConverter(bgwWrapper, tempfileManager);
            LoadXml(mif2Xml.ConvertMIFToXml(fileContent));

            // Built from the XML before MoveElements rearranges it, and written to the database by
            // CreateInDB.
            clipboardMIFContainer = new ClipboardMIFContainer(xmlDocument, AddInMode);
            MoveElements();

            // The picture converter receives every picture id with its CRC and language from the
            // database, which it uses to recognize pictures already stored.
            picConverter = new MIFPictureConverter(this, DBManager.GetAllPictureIdsAndCRCs(),
                                                   DBManager.GetAllPictureIdsAndLanguages(), false);
            textInsetConverter = new MIFTextInsetConverter(this, createPackage);
        }

        /// <summary>
        /// Copies the ids, tree and original language (not the filename) from another container, so
        /// later database writes such as UpdateMIFXmlInDB or AssignPictureSetIds address that
        /// container's record.
        /// </summary>
        public void ApplyDatabaseInfomationFrom(MIFContainer fromContainer)
        {
            //udpate database information
            FramemakerDocumentId = fromContainer.FramemakerDocumentId;
            ExistingDocumentId = fromContainer.ExistingDocumentId;
            ExistingDocumentTree = fromContainer.ExistingDocumentTree;
            OriginalLanguageShort = fromContainer.OriginalLanguageShort;
        }

        /// <summary>
        /// For each element to move, appends a deep clone to its grandparent and empties the
        /// original into a stub; clone and stub carry the same counter so they can be paired later.
        /// </summary>
        private void MoveElements()
        {
            var changed = false;

            //The algorithm used: FIFO - First in first out!
            //remove moved elements and store all moved elements per parent XmlElement
            var elemsToMove = new Dictionary<XmlElement, List<XmlElement>>();

            // Elements are grouped by grandparent first, so nothing is moved while the query
            // result is still being walked.
            foreach (var el in root.GetElementsToMove())
            {
                var elem = el;
                var parent = elem.ParentNode.ParentNode as XmlElement;

                elemsToMove.AddSingle(parent, elem);
            }

            foreach (var par in elemsToMove.Keys)
            {
                var partEl = par;

                var countImport = 0;
                var countMarker = 0;

                foreach (var el in elemsToMove[partEl])
                {
                    var elem = el;
                    // XRef elements and import objects are counted separately within each
                    // grandparent.
                    var isMarker = elem.Name == MIFElementName.XRef.ToString();

                    // Example: a grandparent holding two import objects and one XRef numbers them
                    // import 1, import 2 and XRef 1, in the order they were found.
                    var count = isMarker ? ++countMarker : ++countImport;
                    // The deep clone, with all children, goes to the end of the grandparent's
                    // children and is marked with the counter as the renamed copy.
                    var parentRenamed = elem.ParentNode.ParentNode.AppendChild(elem.CloneNode(true)) as XmlElement;
                    parentRenamed.SetAttribute(MIFSFXmlAttribute.MovedParentRenamed.ToString(), count.ToString());
                    // RemoveAll drops the original's attributes and children, leaving only the
                    // counter set on the next line.
                    elem.RemoveAll();
                    elem.SetAttribute(MIFSFXmlAttribute.MovedParentOriginal.ToString(), count.ToString());
                    // The XRef stub also keeps the name read from its clone, because its own
                    // content is gone.
                    if (isMarker)
                    {
                        elem.SetAttribute(MIFSFXmlAttribute.SFXRefName.ToString(),
                                          new MIFXRef(parentRenamed).XRefName);
                    }
                }

                if (countImport + countMarker > 0)
                {
                    changed = true;
                }
            }
        }

        /// <summary>
        /// Reloads XML by FramemakerDocumentId; the root and meta variables are refreshed only when
        /// the base load reports success.
        /// </summary>
        private void LoadXml()
        {
            if (LoadXml(FramemakerDocumentId))
            {
                LoadMIFFileRoot();

                UpdateMetaVariablesInXml();
            }
        }

        /// <summary>
        /// Stores this container as a new framemaker document under parentDocumentId; a positive
        /// FramemakerDocumentId means an existing record is copied, otherwise a new record is added
        /// from the imported file.
        /// </summary>
        public void CreateInDB(int parentDocumentId, DocumentTree tree, string originalLanguageShort)
        {
            // Kept because FramemakerDocumentId is replaced below, and the old id is still needed
            // to copy insets.
            var havingFramemakerDocumentId = FramemakerDocumentId;
            var existing = havingFramemakerDocumentId > 0;

            if (existing)
            {
                FramemakerDocumentId = DBManager.CopyFramemakerDocumentExceptXml(havingFramemakerDocumentId,
                                                                                 parentDocumentId, originalLanguageShort);
            }
            else
            {
                FramemakerDocumentId = DBManager.AddFramemakerDocument(parentDocumentId, OriginalFilename, originalLanguageShort);
            }

            ExistingDocumentId = parentDocumentId;
            ExistingDocumentTree = tree;
            Dictionary<string, string> insetIdsSourceTarget = null;

            // New document: inset data from the conversion is written, and a default variable
            // value set is built from the document's own variable formats.
            if (!existing && FramemakerDocumentId > 0)
            {
                if (mif2Xml != null)
                {
                    mif2Xml.CreateInsetDataInDb(FramemakerDocumentId);
                }

                // creationOnly builds variables from the document's formats instead of reading
                // them from the database.
                var creationOnly = true;
                UpdateDefaultVariableValueSet(creationOnly);
            }
            else if (existing && FramemakerDocumentId > 0)
            {
                // Copying insets gives them new ids; the map from old to new id is needed to
                // rewrite the placeholders in this XML.
                DBManager.CopyFramemakerInsets(havingFramemakerDocumentId, FramemakerDocumentId,
                                               out insetIdsSourceTarget);
                // Must run before the XML is written, or the stored XML would still point at the
                // source document's inset ids.
                ReplaceInsetIds(insetIdsSourceTarget);

                // Both flags are set before UpdateMIFXmlInDB; UpdateMIFXmlInDB resets Updated to
                // false once the XML is written.
                Updated = true;
                UpdatedAllImages = true;
                var withInsets = false;
                UpdateMIFXmlInDB(withInsets);
            }

            OriginalLanguageShort = originalLanguageShort;

            // A failed insert or copy leaves a non-positive id; the original file, XML and
            // clipboard data are then not written.
            if (FramemakerDocumentId <= 0)
            {
                return;
            }

            // Only the file constructor stores an Original temp file, so a database-loaded
            // container skips this step.
            if (tempfileManager.Contains(TempFileKey.Original.ToString()))
            {
                using (var stream = tempfileManager.GetFile(TempFileKey.Original.ToString()).OpenRead())
                {
                    DBManager.UpdateFramemakerDocumentOriginalMIF(FramemakerDocumentId, stream);
                }
            }

            UpdateXmlInDatabase();

            // update clipboard container, if created by constructor
            if (clipboardMIFContainer != null)
            {
                // Writes clipboard data under the new framemaker document id.
                clipboardMIFContainer.UpdateInDB(FramemakerDocumentId);
            }
        }

        /// <summary>
        /// Builds the document's default variable value set and syncs it to the database;
        /// creationOnly takes variables from the document's formats, otherwise from the stored
        /// document variables matched against those formats.
        /// </summary>
        public void UpdateDefaultVariableValueSet(bool creationOnly = false)
        {
            var minorVersion = false;
            LoadVariableFormats(minorVersion);
            // Nothing is stored when the helper was never created or no variable formats were
            // loaded.
            if (mifVariableHelper == null || variableFormats == null)
            {
                return;
            }

            int? setId = null;
            List<Variable> variables;
            if (creationOnly)
            {
                variables = mifVariableHelper.ConvertVariablesOfDocument(variableFormats);
            }
            else
            {
                // Document variables are read in the base language, then their values are chosen
                // to fit this document's variable formats.
                variables = DBManager.GetDocumentVariablesAndValues(ExistingDocumentId, ExistingDocumentTree,
                                                                DBManager.GetBaseLanguageShort());
                mifVariableHelper.SelectVariableValues(variables, variableFormats);
                setId = DBManager.GetDocumentDefaultVariableValueSetId(ExistingDocumentId);
            }

            // With creationOnly the set id stays null, so a fresh default set is built; otherwise
            // the existing set id is reused.
            var valueSet = VariableHelper.BuildDocumentDefaultValueSet(ExistingDocumentId, setId);
            VariableHelper.StoreVariableSelectionInSet(variables, valueSet);
            VariableHelper.SynchronizeVariableValueSetWithDB(valueSet);
            // Cleared only after the set has been synced, so a failed sync leaves the set marked
            // as pending.
            VariableSetPending = false;
        }

        private void UpdateMetaVariablesInXml()
        {
            // Add-in imports update the meta variable definitions as a minor version.
            var minorVersion = ModeExport.HasFlag(ExportMode.AddInImport);
            UpdateMetaVariableDefinitions(minorVersion);
        }

        private void UpdateXmlInDatabase()
        {
            UpdateMetaVariablesInXml();
            UpdateXml(FramemakerDocumentId);
        }

        /// <summary>
        /// Rewrites inset placeholder ids from source to target using the map from the database
        /// copy; any source id missing from this XML stops with SFMIFException.
        /// </summary>
        private void ReplaceInsetIds(Dictionary<string, string> insetIdsSourceTarget)
        {
            var ex = SharedTextResources.MIFContainer_ExFramemakerPartsCouldNotBeCopied;


            // ToDictionary throws if two placeholders in the XML share an id.
            var insetPlaceholdersCopied = (from elem in root.GetInsetPlaceholders()
                                           let inset = new SFMIFInset(elem)
                                           select inset).ToDictionary(inset => inset.Id);

            foreach (var kvp in insetIdsSourceTarget)
            {
                // Example: the map {"A" -> "X"} finds placeholder A, sets its id to X and drops A,
                // so placeholders not named in the map keep their ids.
                if (insetPlaceholdersCopied.ContainsKey(kvp.Key))
                {
                    insetPlaceholdersCopied[kvp.Key].Id = kvp.Value;
                    insetPlaceholdersCopied.Remove(kvp.Key);
                }
                else
                {
                    Console.WriteLine("Error copying framemaker document: inset with original-id {0}" +
                                      " and copied-id {1} could not be found in DOCUMENT", kvp.Key,
                                      kvp.Value);
                    throw new SFMIFException(ex);
                }
            }
        }

        /// <summary>
        /// Writes the XML, and by default the converter's inset data, to the existing framemaker
        /// record; nothing happens while the container has no positive id.
        /// </summary>
        public void UpdateMIFXmlInDB(bool withInsets = true)
        {
            if (FramemakerDocumentId > 0)
            {
                if (withInsets && mif2Xml != null)
                {
                    List<string> retainInsetIds = null;
                    // Partial update: existing insets not produced by the new conversion are
                    // deleted and shared ids are kept. Example: stored {1,2,3} and new {2,3,4}
                    // delete 1 and retain 2 and 3.
                    if (!UpdatedAllImages)
                    {
                        var existingInsetIds = DBManager.GetFramemakerInsetIds(FramemakerDocumentId);
                        var insetIdsToBeInserted = mif2Xml.GetInsetIdsToBeInserted();

                        var idsToBeDeleted = existingInsetIds.Except(insetIdsToBeInserted).ToList();
                        retainInsetIds = insetIdsToBeInserted.Intersect(existingInsetIds).ToList();

                        DBManager.DeleteFramemakerInsets(idsToBeDeleted);
                    }
                    else
                    {
                        // When every image was updated, all insets of the record are deleted and
                        // recreated, with no ids retained.
                        DBManager.DeleteFramemakerInsets(FramemakerDocumentId);
                    }

                    mif2Xml.CreateInsetDataInDb(FramemakerDocumentId, retainInsetIds);
                }

                UpdateXmlInDatabase();

                // Cleared only after the XML write, so a failing write leaves the container marked
                // as updated.
                Updated = false;
            }
        }

        public string[] GetParagraphTags()
        {
            return root.GetParagraphTags();
        }

        /// <summary>
        /// Collects, keyed by unique, every paragraph with content from text rects on body pages,
        /// plus the pictures and inline frames placed among them, then pulls in anchored frames and
        /// tables.
        /// </summary>
        public Dictionary<int, IMIFParagraph> GetParagraphsWithStrings()
        {
            var allParagraphs = new Dictionary<int, IMIFParagraph>();
            // Elements come in document order, so each picture is tagged with the id of the last
            // text rect seen before it, or -1 if none came first.
            var xmlElements = root.GetTextRectsAndPictureObjectsOnBodyPages();

            var textRectsList = new List<IMIFTextRect>();
            var textRectId = -1;

            foreach (var element in xmlElements)
            {
                if (element.Name == MIFElementName.TextRect.ToString())
                {
                    var textRect = new MIFTextRect(element);
                    textRectsList.Add(textRect);
                    textRectId = textRect.Id;
                }
                else
                {
                    // An inline text inset arrives as a Frame and has no unique of its own; its
                    // pictures are found from the frame.
                    var isTextInsetInline = element.Name == MIFElementName.Frame.ToString();
                    string unique = null;

                    if (!isTextInsetInline)
                    {
                        var uniqueText = element.SelectSingleNode("Unique/text()") as XmlText;

                        // An import object without a Unique child raises the general image warning
                        // and is skipped.
                        if (uniqueText == null)
                        {
                            AddWarning(MIFWarning.OtherImageError);
                            Console.WriteLine("MIF ImageWarning: ImportObject has no unique");
                            continue;
                        }

                        unique = uniqueText.Value;
                    }

                    var pictures = element.SelectNodes(
                        MIFImportObject.GetFilterXPath(
                            isTextInsetInline
                                ? MIFImportObject.FilterXPathBegin.Frame
                                : MIFImportObject.FilterXPathBegin.Self, unique, true));
                    foreach (XmlElement picture in pictures)
                    {
                        // Pictures are added to the same list as text rects and later ordered
                        // after the paragraphs of the text rect they follow.
                        textRectsList.Add(new MIFImportObject(picture, this, textRectId));
                    }
                }
            }

            FillInParagraphs(allParagraphs, textRectsList.ToArray());
            return allParagraphs;
        }

        /// <summary>
        /// Turns each text rect into its text flow, keeps import objects as they are, drops empty
        /// flows and repeats, then orders paragraphs and pictures.
        /// </summary>
        private void FillInParagraphs(Dictionary<int, IMIFParagraph> allParagraphs,
            IMIFTextRect[] textRects)
        {
            // Distinct drops repeated flows as judged by their own equality, so two rects of one
            // flow add its paragraphs once only if those flows compare equal.
            var iTextFlows =
                textRects.Select(iTextRect => iTextRect is MIFTextRect
                                                 ? new MIFTextFlow(root.GetTextFlowWithTextRect(((MIFTextRect)iTextRect).Id)) as IMIFTextFlow
                                                 : iTextRect as IMIFTextFlow)
                    .Where(iTextFlow => !iTextFlow.GetIsEmpty()).Distinct().ToList();
            FillInParagraphs(allParagraphs, iTextFlows);
        }

        /// <summary>
        /// Interleaves pictures with paragraphs: pictures are taken from the front in order and
        /// placed after the last paragraph of the text rect they follow.
        /// </summary>
        private void FillInParagraphs(Dictionary<int, IMIFParagraph> allParagraphs, List<IMIFTextFlow> iTextFlows)
        {
            var paragraph = new List<IMIFParagraph>();
            // Example: pictures tagged [-1, 5, 5, 7] and paragraphs in rects 5, 5, 7 give
            // picture(-1), para(5), picture(5), picture(5), para(5), para(7), picture(7).
            var pictures = iTextFlows.OfType<MIFImportObject>().ToList();

            //In framemaker pictures are sometimes after any paragraph but they belong to
            //the one before. It needs also to moved in list to be after the paragraph it
            //belongs to. 

            MovePicturesToResultList(paragraph, pictures, -1);

            var fromExport = Mode.HasFlag(ContainerMode.Export);
            var isCreated = Mode.HasFlag(ContainerMode.Database);

            var allParagraphsInTextFlow = from tf in iTextFlows.OfType<MIFTextFlow>()
                                          from pa in tf.Paragraphs
                                          select pa;

            // Pictures are only taken from the front of the list, so one picture whose rect id
            // never matches holds back every picture after it.
            foreach (var pa in allParagraphsInTextFlow)
            {
                paragraph.Add(pa);
                //TextRect id can continue
                MovePicturesToResultList(paragraph, pictures, pa.TextRectId);
            }

            // Pictures that never matched a paragraph are appended at the end rather than lost.
            paragraph.AddRange(pictures);

            FillInParagraphs(allParagraphs, paragraph.ToArray());
        }

        /// <summary>
        /// Moves pictures from the front of the list while their last text rect id equals
        /// pictureLastTextId, stopping at the first one that differs or when the list is empty.
        /// </summary>
        private static void MovePicturesToResultList(List<IMIFParagraph> resultList, List<MIFImportObject> pictures,
                                                     int pictureLastTextId)
        {
            while (pictures.FirstOrDefault() is var picture && picture != null && picture.LastTextRectId == pictureLastTextId)
            {
                resultList.Add(picture);
                pictures.RemoveAt(0);
            }
        }

        /// <summary>
        /// Adds each paragraph with content under its unique, where the first one for a unique
        /// wins, then recurses into the frames and tables anchored in it.
        /// </summary>
        private void FillInParagraphs(Dictionary<int, IMIFParagraph> allParagraphs, params IMIFParagraph[] paragraphs)
        {
            var fromExport = Mode.HasFlag(ContainerMode.Export);
            var isCreated = Mode.HasFlag(ContainerMode.Database);

            foreach (var par in paragraphs)
            {
                var unique = par.GetUnique();
                // The content and duplicate check applies only to adding; anchors below are
                // followed for every MIFParagraph either way.
                if (par.GetHasContent() && !allParagraphs.ContainsKey(unique))
                {
                    var paragraph = par as MIFParagraph;
                    // Only for export containers: XRef dates are cleared, and for containers
                    // loaded from the database dummy strings are cleared as well, before the
                    // paragraph is stored.
                    if (paragraph != null && fromExport)
                    {
                        //do not read out dates for XRefs!
                        paragraph.ClearXRefDates();

                        if (isCreated)
                        {
                            paragraph.ClearDummyStrings();
                        }
                    }
                    allParagraphs.Add(unique, par);
                }
                // Despite its name this holds the paragraph; only MIFParagraph items have anchors
                // to follow.
                var textFlow = par as MIFParagraph;

                if (textFlow != null)
                {
                    foreach (var anchor in textFlow.Anchors)
                    {
                        XmlElement element;
                        // An anchor whose frame is not found in the XML is skipped; a found
                        // frame's text rects go back through the text-rect overload.
                        if (anchor is MIFAFrame && (element = root.GetFrame(((MIFAFrame) anchor).Value)) != null)
                        {
                            FillInParagraphs(allParagraphs, new MIFFrame(element, this).TextRects);
                        }
                        else if (anchor is MIFATbl && (element = root.GetTable(((MIFATbl) anchor).Value)) != null)
                        {
                            // Table paragraphs re-enter this overload, so tables nested in table
                            // cells are collected as well.
                            FillInParagraphs(allParagraphs, new MIFTbl(element).Paragraphs);
                        }
                    }
                }
            }
        }

        public MIFXRefFormat[] GetXRefFormats()
        {
            var formats =
                (from xref in root.GetXRefFormats().ToList()
                 select new MIFXRefFormat(xref, this)).ToArray();

            return formats;
        }

        public bool AddImagesToDatabase()
        {
            //for images it is needed to be STA-threaded
            var result = false;
            // Invoke blocks until the dispatcher has run the delegate, so result is set before it
            // is returned.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                                                  new ThreadStart(() => result = picConverter.AddImagesToDatabase()));

            return result;
        }

        public Dictionary<string, List<string>> GetCrcsOfMergedImages()
        {
            return picConverter.CrcsOfMergedImages;
        }

        /// <summary>
        /// Returns a catalog of color names found in the MIF container which was used to create the color catalog 
        /// in the database document. Color names are distinct. Catalog includes added colors.
        /// </summary>
        /// <returns>catalog of color names</returns>
        public Dictionary<string, MIFColor> GetColorCatalog()
        {
            // Dictionary.Add throws ArgumentException if two color elements share a name.
            var elements = root.GetColorCatalog();
            var list = new Dictionary<string, MIFColor>();

            foreach (XmlElement element in elements)
            {
                var color = new MIFColor(element);
                // Keyed by color name, so lookups by name find the MIFColor built from that
                // element.
                list.Add(color.Name, color);
            }

            return list;
        }

        /// <summary>
        /// Called from translation if pctrans or pctmrk attribute was found by MIFColorDesc.
        /// The created elements are returned by GetAddedColorNames to ensure that all colors found in MIF container
        /// are exported to the document-file.
        /// </summary>
        /// <param name="name"></param>
        internal void AddDocumentPrintProcessColor(string name)
        {
            root.AddDocumentPrintProcessColor(name);
        }

        /// <summary>
        /// Returns names of colors which were added to the color catalog during import
        /// </summary>
        /// <returns>names or colors</returns>
        public string[] GetAddedColorNames()
        {
            // Added colors carry their name in the SFMIFString attribute, which is read directly
            // from each element.
            var elements = root.GetAddedColors();
            return (from color in elements select color.GetAttribute(MIFSFXmlAttribute.SFMIFString.ToString())).ToArray
                ();
        }

        public Dictionary<string, MIFParagraphFormat> GetParagraphFormatCatalog()
        {
            var elements = root.GetParagraphFormatCatalog();
            var list = new Dictionary<string, MIFParagraphFormat>();

            foreach (XmlElement element in elements)
            {
                var paraFormat = new MIFParagraphFormat(element);
                // Keyed by paragraph tag; a repeated tag makes Add throw.
                list.Add(paraFormat.Tag, paraFormat);
            }

            return list;
        }

        public Dictionary<string, MIFFont> GetCharacterFormatCatalog()
        {
            var elements = root.GetCharacterFormatCatalog();
            var list = new Dictionary<string, MIFFont>();

            foreach (XmlElement element in elements)
            {
                var font = new MIFFont(element);
                // Keyed by FTag; a repeated tag makes Add throw.
                list.Add(font.FTag, font);
            }

            return list;
        }

        /// <summary>
        /// Creates the helper on first call and returns the same one afterwards;
        /// UpdateDefaultVariableValueSet depends on this having happened.
        /// </summary>
        internal MIFVariableHelper GetVariableHelper()
        {
            if (mifVariableHelper == null)
            {
                mifVariableHelper = new MIFVariableHelper();
            }

            return mifVariableHelper;
        }

        /// <summary>
        /// Stores export settings and the progress worker before FillParagraphsWithSpans runs, and
        /// caches the shared directory used for child module paths.
        /// </summary>
        public void PrepareForExport(BackgroundWorkerWrapper bgwWrapper, bool eMailMode, bool createPackage,
            string exportLanguageShort, string exportFilename, List<Variable> variables)
        {
            this.bgwWrapper = bgwWrapper;
            this.eMailMode = eMailMode;
            this.createPackage = createPackage;
            ExportLanguageShort = exportLanguageShort;

            var valueSet = variables;
            PrepareForExport(bgwWrapper, exportFilename, createPackage, valueSet);

            sharedDocumentDirectory = DBManager.GetSharedDocumentDirectory();
        }

        /// <summary>
        /// Replaces the original language's entry with the export language's entry in the XML,
        /// using index 2 of the rows whose index 0 equals each short code; if either is missing
        /// nothing is replaced.
        /// </summary>
        public void ReplaceLanguages(string exportLanguageShort)
        {
            List<object[]> languages;
            DBManager.GetAllLanguages(out languages);

            var sourceLanguages = from lang in languages
                                  where lang[0].Equals(exportLanguageShort)
                                  select lang;

            // Only the first matching row counts, and its value must be a string or it is treated
            // as missing.
            var sourceLanguage = sourceLanguages.Select(lang => lang[2] as string).FirstOrDefault();

            if (sourceLanguage != null)
            {
                var targetLanguage = languages.Where(lang => lang[0].Equals(OriginalLanguageShort))
                    .Select(lang => lang[2] as string)
                    .FirstOrDefault();

                if (targetLanguage != null)
                {
                    root.ReplaceLanguages(targetLanguage, sourceLanguage);
                }
            }

            // Variable formats follow the export language except for add-in imports.
            if (!ModeExport.HasFlag(ExportMode.AddInImport))
            {
                variableFormats.UpdateLanguage(exportLanguageShort);
            }

            // Marks the XML as changed, so the next FillParagraphsWithSpans reloads it from the
            // database before filling.
            isDirty = true;
        }

        /// <summary>
        /// Regroups translated spans by unique and part, marker delimiters by unique and part, and
        /// cross-reference format definitions by format name.
        /// </summary>
        public class ExportData
        {
            public Dictionary<int, Dictionary<int,List<SFSpan>>> Spans { get; private set; }
            public Dictionary<string, List<SFSpan>> SpansOfXRefDefinitions { get; private set; }
            public Dictionary<int, Dictionary<int, string>> MarkerDelimiters { get; private set; }

            /// <summary>
            /// Always created empty here; it is filled elsewhere, if at all.
            /// </summary>
            public Dictionary<int, MIFContainer.ExportData> ModuleExportData { get; private set; }

            public ExportData(Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>> allExportSpanData)
            {
                ModuleExportData = new Dictionary<int, ExportData>();

                // Tags without a format name are grouped by unique, then by part, with each part's
                // span lists flattened into one list. Example: unique 42 with parts 0 and 1 gives
                // Spans[42][0] and Spans[42][1].
                Spans = allExportSpanData
                .Where(pair => pair.Key.MIFXRefFormatName == null)
                .Select(pair => pair.Key.MIFUnique)
                .Distinct()
                .ToDictionary(unique => unique, unique => allExportSpanData
                   .Where(pair => pair.Key.MIFUnique == unique)
                   .ToDictionary(pairInner =>
                      pairInner.Key.MIFPart, pairInner =>
                      pairInner.Value.SelectMany(innerPair => innerPair.Value).ToList()
                   )
                );

                // Only uniques with some part above 0 get delimiters, and then every part of that
                // unique is included; Example: parts 0 and 1 of unique 42 give
                // MarkerDelimiters[42] with keys 0 and 1.
                MarkerDelimiters = (from pair in allExportSpanData
                                   where pair.Key.MIFPart > 0
                                   select pair.Key.MIFUnique).Distinct().ToDictionary(unique => unique, unique =>
                                   (from pair in allExportSpanData
                                    where pair.Key.MIFUnique == unique
                                    select pair).ToDictionary(pairInner => pairInner.Key.MIFPart,
                                                              pairInner => pairInner.Key.MIFDelimiter)
                                   );

                // Format definitions are keyed by format name; two tags with the same name make
                // ToDictionary throw.
                SpansOfXRefDefinitions = (
                    from pair in allExportSpanData
                    where pair.Key.MIFXRefFormatName != null
                    select pair).ToDictionary(pair =>
                       pair.Key.MIFXRefFormatName,
                       pair => pair.Value.SelectMany(innerPair => innerPair.Value).ToList());
            }
        }

        /// <summary>
        /// Rewrites the XML from translated spans: each unique is rebuilt as a paragraph, a marker
        /// or a picture, in that order of lookup, and format definitions are set last; any unique
        /// matching none of them throws.
        /// </summary>
        public void FillParagraphsWithSpans(ExportData exportData, string exportLanguageShort)
        {
            ExportLanguageShort = exportLanguageShort;

            // Reloads the XML if a previous fill or language replacement changed it, so spans are
            // written into a fresh copy.
            if (isDirty)
            {
                LoadXml();
            }

            // Lists every unique being filled, as strings, for the base class.
            allUniques = exportData.Spans.Keys.Select(pair => pair.ToString()).ToArray();
            malformedMarkers = new List<string>();
            malformedXrefs = new List<string>();

            var styleConverter = new MIFStyleConverter(this);

            foreach (var uniqueAtt in exportData.Spans.Keys)
            {
                // Lookup order matters: a unique is first tried as a paragraph, then as a marker,
                // then as an import object.
                var parentEl = root.GetParagraphWithUnique(uniqueAtt);

                if (parentEl != null)
                {
                    // paragraph
                    var para = new MIFParagraph(parentEl);
                    // Captured before ClearText, because the font, text rect id, position and
                    // anchors are needed to rebuild the paragraph.
                    var paraFont = para.Font;
                    var textRectId = para.TextRectId;
                    // When the text rect id sits on a line, it is written again on the new first
                    // line below.
                    var idPos = para.TextRectIdPosition;

                    // Anchored frames and tables are saved from every line, so those at line start
                    // or end can be put back around the new text.
                    var paraFrames = para.Lines.SelectMany(li => li.AFrames).ToArray();
                    var paraTables = para.Lines.SelectMany(li => li.ATbls).ToArray();

                    //remove old children (anchors on line level, text)
                    para.ClearText();

                    // All spans are written into this one line, which AddText may move to a new
                    // line.
                    var curLine = para.AddLine(this);

                    // Depends on textInsetConverter and the current line, so it runs before
                    // anything else is placed on the line.
                    textInsetConverter.SetTextInsetEndIfNecessary(curLine, this);
                    if (idPos == MIFParagraphIdPosition.Line)
                    {
                        curLine.SetTextRectId(this, textRectId);
                    }

                    //prepend old anchors
                    foreach (var af in paraFrames.Where(af =>
                                                        af.Position == MIFAnchorPosition.LineStart &&
                                                        !af.GetIsInModuleRange()))
                    {
                        // Start anchors are restored before the spans, but anchors in a module
                        // range are not.
                        curLine.SetAFrame(this, af.Value);
                    }

                    foreach (var at in paraTables.Where(at =>
                                                        at.Position == MIFAnchorPosition.LineStart &&
                                                        !at.GetIsInModuleRange()))
                    {
                        curLine.SetATbl(this, at.Value);
                    }

                    //insert MIFSpans
                    var mifMarkersAlreadyExported = new HashSet<int>();
                    // Only part 0 is read for a paragraph; a unique without part 0 makes this
                    // indexer throw.
                    var mifSpans = exportData.Spans[uniqueAtt][0];
                    for (var i = 0; i < mifSpans.Count; i++)
                    {
                        var span = mifSpans[i];

                        MoveIdsContainer moveIdsContainer = null;
                        // An unparsable marker id string only records the string; the span itself
                        // is still written.
                        try
                        {
                            moveIdsContainer = new MoveIdsContainer(span.MarkerIds);
                        }
                        catch (System.ArgumentException)
                        {
                            malformedMarkers.Add(span.MarkerIds);
                        }

                        if (moveIdsContainer != null)
                        {
                            // Left markers are placed before the span's content and right markers
                            // after it; the set keeps any marker from appearing twice within one
                            // paragraph.
                            foreach (var id in moveIdsContainer.IdsLeft)
                            {
                                var markerId = id;
                                //check if marker was already exported within paragraphs or from their own paragraph to avoid doubled marker ph
                                if (!mifMarkersAlreadyExported.Contains(markerId))
                                {
                                    new MIFMarkerPH(this, curLine, markerId);
                                    mifMarkersAlreadyExported.Add(markerId);
                                }
                            }
                        }

                        // case span is footnote
                        if (span.FootNoteId >= 0)
                        {
                            // Span kinds are tested in order: footnote, special character,
                            // cross-reference, child document, then styled text.
                            new MIFFNote(this, curLine, span.FootNoteId);
                        }
                        // case span is special character
                        else if (span.Spacing != SFSpanTag.SpaceType.None)
                        {
                            // The spacing name is used as a MIFCharType name, and Enum.Parse
                            // throws if no such name exists.
                            new MIFChar(this, curLine, (MIFCharType) Enum.Parse(typeof (MIFCharType), span.Spacing.ToString()));
                        }
                        else if (span.XRefId > 0)
                        {
                            // The cross-reference placeholder is always followed by its end
                            // element.
                            new MIFXRefPH(this, curLine, span.XRefId, span.ParseXRefText());
                            new MIFXRefEnd(this, curLine);
                        }
                        else if (span.ChildDocumentId > 0)
                        {
                            // The text inset is updated for export, then the span text is written
                            // as a plain string.
                            textInsetConverter.UpdateTextInsetForExport(span, uniqueAtt, curLine, para, this);

                            new MIFString(this, curLine, span.Text);
                        }
                        else
                        {
                            // The span's font is appended first, then the paragraph font is
                            // subtracted, so only what differs from the paragraph stays on the
                            // span.
                            var font = styleConverter.AppendFontFromSFSpan(span, this, curLine);
                            font.SubtractFont(paraFont);

                            if (!string.IsNullOrEmpty(span.VariableName))
                            {
                                string meta;

                                // The translated variable name is looked up once, and
                                // FillIntoVariableNameTranslation produces it on a miss.
                                if (!variableNameTranslation.TryGetValue(span.VariableName, out meta))
                                {
                                    meta = FillIntoVariableNameTranslation(span.VariableName);
                                }
                                para.AddVariable(this, curLine, meta);
                            }
                            // conversion of FieldCode REF to variable reference
                            else if (!string.IsNullOrEmpty(span.FieldCode) && !string.IsNullOrEmpty(span.FieldValue) && 
                                Enum.TryParse(span.FieldCode, out DOCXFieldCodeNames fieldCode) && 
                                fieldCode == DOCXFieldCodeNames.REF)
                            {
                                // A REF field code with a value becomes a variable reference named
                                // by that value.
                                para.AddVariable(this, curLine, span.FieldValue);
                            }
                            else
                            {
                                var text = span.Text;
                                // curLine is passed by reference because adding text can start a
                                // new line, and later spans and end anchors must go to that line.
                                para.AddText(this, text, ref curLine);
                            }
                        }

                        if (moveIdsContainer != null)
                        {
                            foreach (var id in moveIdsContainer.IdsRight)
                            {
                                var markerId = id;
                                //check if marker was already exported within paragraphs or from their own paragraph to avoid doubled marker ph
                                if (!mifMarkersAlreadyExported.Contains(markerId))
                                {
                                    new MIFMarkerPH(this, curLine, markerId);
                                    mifMarkersAlreadyExported.Add(markerId);
                                }
                            }
                        }
                    }

                    //append old anchors
                    foreach (var af in paraFrames.Where(af =>
                                                        af.Position == MIFAnchorPosition.LineEnd &&
                                                        !af.GetIsInModuleRange()))
                    {
                        // End anchors go after all spans, on whichever line is current now.
                        curLine.SetAFrame(this, af.Value);
                    }
                    foreach (var at in paraTables.Where(at =>
                                                        at.Position == MIFAnchorPosition.LineEnd &&
                                                        !at.GetIsInModuleRange()))
                    {
                        curLine.SetATbl(this, at.Value);
                    }

                }

                // marker
                else if ((parentEl = GetMarker(uniqueAtt)) != null)
                {
                    // A marker's text is all its parts joined, each followed by its delimiter when
                    // one exists. Example: parts "A" and "B" with delimiters ":" and "" give
                    // "A:B".
                    var marker = new MIFMarker(parentEl);
                    var markerText = new StringBuilder();

                    foreach (var innerPair in exportData.Spans[uniqueAtt])
                    {
                        var text = SFSpan.TextFromList(innerPair.Value);
                        markerText.Append(text);


                        // Delimiters exist only for markers with a part above 0, so single-part
                        // markers are joined with nothing.
                        if (exportData.MarkerDelimiters.ContainsKey(uniqueAtt) &&
                            exportData.MarkerDelimiters[uniqueAtt].ContainsKey(innerPair.Key))
                        {
                            markerText.Append(exportData.MarkerDelimiters[uniqueAtt][innerPair.Key]);
                        }
                    }

                    marker.SetText(this, markerText.ToString());
                }

                // importObject - picture
                else if ((parentEl = root.GetImportObjectWithUnique(uniqueAtt)) != null)
                {
                    // A picture is registered for export only when part 0 holds a span with a
                    // positive picture set id; its last text rect id is -1 because order does not
                    // matter here.
                    if (exportData.Spans[uniqueAtt][0].FirstOrDefault(span => span.PictureSetId > 0) != null)
                    {
                        var mifImportObject = new MIFImportObject
                            (parentEl, this, -1);

                        picConverter.AddExportImage(mifImportObject);
                    }
                }
                // not found
                else
                {
                    // A unique matching no paragraph, marker or import object stops the whole
                    // fill.
                    const string ex = "ERROR: Para, Marker or ImportObject with Unique {0} not found";
                    throw new Exception(string.Format(ex, uniqueAtt));
                }

                // One progress step per unique, whatever kind it was.
                bgwWrapper.ReportProgress(false, false);
            }

            // fill ContainerDefinitions with format-descriptions.
            foreach (var name in exportData.SpansOfXRefDefinitions.Keys.OrderBy(name => name))
            {
                // Formats are processed in name order; a missing format is logged but still counts
                // as a progress step.
                var elem = root.GetXRefFormatWithSafeName(name);

                if (elem == null)
                {
                    Console.WriteLine("ERROR: Could not find XRefFormat with Name \"{0}\"", name);
                    bgwWrapper.ReportProgress(false, false);
                    continue;
                }

                var xrefFormat = new MIFXRefFormat(elem, this);
                var definition = SFSpan.TextFromList(exportData.SpansOfXRefDefinitions[name]);
                // The definition is the plain text of all spans for that format.
                xrefFormat.SetDefinition(this, definition);
                bgwWrapper.ReportProgress(false, false);
            }

            // Marks the XML as changed so the next fill starts from a reload.
            isDirty = true;
        }

        /// <summary>
        /// Logs malformed markers and missing XRef and marker placeholders, shows one message box
        /// when placeholders are missing, and returns whether none were missing.
        /// </summary>
        public bool CheckMissingPlaceholders()
        {
            var missingMarkerPlaceholders = root.GetMissingMarkerPlaceholders();
            var missingXRefPlaceholders = root.GetMissingXRefPlaceholders();

            // Malformed markers are only logged; they do not make the check fail.
            if (malformedMarkers.Count > 0)
            {
                Console.WriteLine(
                    @"Malformed {0}. Affected Ids: {1}",
                    MIFElementName.Marker,
                    string.Join(", ", malformedMarkers.ToArray()));
            }

            if (missingXRefPlaceholders.Count > 0)
            {
                Console.WriteLine(
                    "Data to create {0} is missing in translation. Affected ids: {1}.",
                    MIFElementName.XRef,
                    string.Join(", ", missingXRefPlaceholders.ToArray()));
            }

            if (missingMarkerPlaceholders.Count > 0)
            {
                Console.WriteLine(
                    "Data to create {0} is missing in translation. Affected ids: {1}.",
                    MIFElementName.Marker,
                    string.Join(", ", missingMarkerPlaceholders.ToArray()));
            }

            // Only missing placeholders decide the result.
            var pass = missingXRefPlaceholders.Count == 0 && missingMarkerPlaceholders.Count == 0;
            if (!pass)
            {
                FGMessageBox.Show(XamlInterfaceResources.msg_MissingXRefsOrMarkers,
                                  XamlInterfaceResources.msg_MissingXRefsOrMarkers_Header, MessageBoxButton.OK,
                                  MessageBoxImage.None,
                                  MessageBoxResult.OK);
            }

            return pass;
        }

        private XmlElement GetMarker(int unique)
        {
            return root.GetMarker(unique);
        }

        /// <summary>
        /// Marks external paragraphs as existing or unchanged by comparing them, by unique, with
        /// this container's paragraphs and import objects; returns false when no unique is shared.
        /// </summary>
        public bool FlagUnchangedExternalParagraphs(Dictionary<int, IMIFParagraph> externalParagraphs,
                                                    bool updateAllPictures)
        {
            // In add-in mode the unchanged flag is never set with updateAllPictures.
            if (AddInMode)
            {
                updateAllPictures = false;
            }

            var myParagraphs = GetParagraphsWithStrings();

            // Import objects not already collected are added, so they can match external entries
            // too.
            AddResidualImportObjects(myParagraphs);

            //fast exit if no one import object matches
            if (externalParagraphs.Keys.Intersect(myParagraphs.Keys).Count() == 0)
            {
                // No shared unique: nothing is flagged, and false tells the caller nothing
                // matched.
                return false;
            }

            foreach (var unique in externalParagraphs.Keys)
            {
                if (myParagraphs.ContainsKey(unique))
                {
                    //External para is in my list
                    externalParagraphs[unique].SetIsExisting(true);

                    // Only entries present here are compared; an external entry whose unique is
                    // missing here keeps its flags untouched.
                    if (myParagraphs[unique].CheckIfUnchanged(externalParagraphs[unique]))
                    {
                        externalParagraphs[unique].SetIsUnchanged(true, updateAllPictures);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Sets UnchangedFlag on the external formats that match one of this container's formats
        /// by Equals. The rest are replaced on update. Returns false when no
        /// format matches.
        /// </summary>
        public bool FlagUnchangedExternalXRefFormats(MIFXRefFormat[] externalFormats)
        {
            var myFormats = GetXRefFormats();

            // Intersect and Equals use the formats' own equality, so what counts as a match is
            // decided by MIFXRefFormat.
            if (externalFormats.Intersect(myFormats).Count() == 0)
            {
                return false;
            }

            //Changed unchanged flag for mydoc formats if it matches with formats from external -> they are unchanged
            //rest (changed OR added OR deleted)keep changed flag false which means, they are replaced on update
            foreach (var myFormat in
                from ex in externalFormats
                where myFormats.Count(my => ex.Equals(my)) != 0
                select ex)
            {
                // The flag is set on the external format object, not on this container's copy.
                myFormat.UnchangedFlag = true;
            }

            return true;
        }

        /// <summary>
        /// Shows one warning box for each flag set in warnings that has a message, in enum order.
        /// Example: ImagesNotFound and OtherImageError set give two boxes.
        /// </summary>
        public void ShowWarnings()
        {
            if (warnings != MIFWarning.None)
            {
                // None is excluded, since HasFlag(None) is true for any value.
                foreach (var warning in
                    Enum.GetValues(typeof (MIFWarning)).OfType<MIFWarning>().Except(MIFWarning.None.GetArray()))
                {
                    if (warnings.HasFlag(warning) && warningMessages.ContainsKey(warning))
                    {
                        var img = MessageBoxImage.Exclamation;

                        FGMessageBox.Show(warningMessages[warning], SharedTextResources.Warning,
                                          MessageBoxButton.OK, img, MessageBoxResult.OK);
                    }
                }
            }
        }

        internal List<SFInline> ConvertPicture(SFMIFInset inset, MIFImportObject importObject)
        {
            return picConverter.ConvertPicture(inset, importObject);
        }

        internal List<SFInline> ConvertPicture(string importObjFileDI, MIFImportObject importObject)
        {
            return picConverter.ConvertPicture(importObjFileDI, importObject);
        }

        /// <summary>
        /// Tags import objects with picture set ids from the database by CRC for the document in
        /// its original language, and rewrites the stored XML only if something changed.
        /// </summary>
        public void AssignPictureSetIds(int documentID, Dictionary<string, List<string>> crcsOfMergedImages = null)
        {
            if (picConverter != null)
            {
                // Without a given map, the converter's own merged-image CRCs are used.
                if (crcsOfMergedImages == null)
                {
                    crcsOfMergedImages = GetCrcsOfMergedImages();
                }
                var changed = false;
                picConverter.CrcsOfMergedImages = crcsOfMergedImages;
                foreach (var pair in DBManager.GetCRCsAndPictureSetIdsByDocument(documentID, OriginalLanguageShort))
                {
                    // |= keeps tagging every pair even after one has changed something.
                    changed |= picConverter.TagImportObject(pair.Key, pair.Value);
                }
                //Remark: if no pictures updated - no need to update datatable FramemakerDocument
                if (changed && FramemakerDocumentId > 0)
                {
                    // The XML is written only when a tag changed and the container has a database
                    // record.
                    UpdateXmlInDatabase();
                }
            }
        }

        /// <summary>
        /// Adds non-updatable import objects which are not yet handled from "previous" import method
        /// </summary>
        /// <param name="importObjectsAndParagraphs">Import Objects which are not-updatable</param>
        internal void AddResidualImportObjects(Dictionary<int, IMIFParagraph> importObjectsAndParagraphs)
        {
            // Non-updatable import objects get -1 as last text rect id and are added only if their
            // unique is not already in the dictionary.
            var residualImportObjects =
                root.GetAllImportObjects(true).Select(elem => new MIFImportObject(elem, this, -1))
                    .Where(obj => !importObjectsAndParagraphs.ContainsKey(obj.GetUnique()))
                    .ToList();
            residualImportObjects.ForEach(obj => importObjectsAndParagraphs.Add(obj.GetUnique(), obj));
            var count = importObjectsAndParagraphs.Count;
        }

        /// <summary>
        /// Releases temp files and, when the image-name dialog is the dummy, closes it on the
        /// dispatcher; the constructors call this too when loading fails.
        /// </summary>
        public void Dispose()
        {
            tempfileManager.Dispose();

            if (EnterNameForImage != null && EnterNameForImage.GetIsDummy())
            {
                // Invoke is synchronous, so the dialog is closed before Dispose returns.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(
                delegate
                {
                    EnterNameForImage.ReleaseAndClose();
                }));
            }
        }

        /// <summary>
        /// Registers the inset ids collected for this unique, marked as converted; a unique with no
        /// collected ids is ignored.
        /// </summary>
        internal void RegisterInsetKeys(int importObjUnique)
        {
            if (updateInsetIdsForImportObjects.ContainsKey(importObjUnique))
            {
                var markAsConverted = true;
                RegisterInsetKeys(importObjUnique, updateInsetIdsForImportObjects[importObjUnique], markAsConverted);
            }
        }

        /// <summary>
        /// An empty list registers nothing.
        /// </summary>
        internal void RegisterInsetKeys(int importObjUnique, List<string> insetIds, bool markAsConverted = false)
        {
            if (insetIds.Count > 0)
            {
                mif2Xml.RegisterInsetKeys(importObjUnique, insetIds, markAsConverted);
            }
        }

        /// <summary>
        /// Copies picture identifiers from this container to the target for each unique both share,
        /// then renames matching target insets to this container's inset ids.
        /// </summary>
        internal void CopyPictureIdentifiersForUpdate(MIFContainer targetContainer)
        {
            Dictionary<string, string> insetIdsSourceTarget = new Dictionary<string, string>();

            // Both containers fill their update dictionaries here before any lookup below.
            CollectPictureIdentifiersForUpdate();
            targetContainer.CollectPictureIdentifiersForUpdate();

            foreach (var kvp in updateImportObjectsByUnique)
            {
                var unique = kvp.Key;
                var sourceObject = kvp.Value;

                if (targetContainer.updateImportObjectsByUnique.ContainsKey(unique))
                {
                    var targetObject = targetContainer.updateImportObjectsByUnique[unique];

                    // Identifiers are copied for every shared unique, even if its insets cannot be
                    // paired.
                    sourceObject.CopyPictureIdentifiers(targetObject);
                    // Pairs are added only when every inset of this unique pairs clearly by type.
                    CollectMatchingInsetIds(targetContainer, unique, insetIdsSourceTarget);

                }
            }

            foreach (var kvp in insetIdsSourceTarget)
            {
                var oldId = kvp.Key;
                var newId = kvp.Value;
                // The target inset is found by its current id, which is the value in the pair.
                var targetInset = targetContainer.updateInsetsById[newId];

                // The target takes the source id, so both containers now refer to the same inset
                // id.
                targetInset.Id = oldId;
                targetContainer.InsetConverter.ChangeId(newId, oldId);
                // The first argument is the target's current id and the second the source id,
                // which become oldId and newId in ChangeId.
                targetContainer.ChangeId(newId, oldId);
            }
        }

        /// <summary>
        /// Moves every reference to oldId in the update dictionaries to newId. Example: {"T1":
        /// inset} becomes {"S1": inset} for ChangeId("T1", "S1").
        /// </summary>
        private void ChangeId(string oldId, string newId)
        {
            //update id in updateInsetsById
            if (updateInsetsById.ContainsKey(oldId))
            {
                SFMIFInset insetToChange = updateInsetsById[oldId];
                updateInsetsById.Remove(oldId);
                // Add throws if newId is already a key.
                updateInsetsById.Add(newId, insetToChange);
            }

            //update id in updateInsetTypes
            if (updateInsetTypes.ContainsKey(oldId))
            {
                string typeToChange = updateInsetTypes[oldId];
                updateInsetTypes.Remove(oldId);
                updateInsetTypes.Add(newId, typeToChange);
            }

            //update id in updateInsetIdsForImportObjects
            foreach (var kvp in updateInsetIdsForImportObjects)
            {
                var idsList = kvp.Value;

                // Only the first list holding oldId is changed, then the loop stops.
                if (idsList.Remove(oldId))
                {
                    idsList.Add(newId);
                    break;
                }
            }

        }

        /// <summary>
        /// Pairs this container's insets with the target's for one unique, only when both sides
        /// have the same number of ids and each source id has exactly one target id of the same
        /// type.
        /// </summary>
        private void CollectMatchingInsetIds(MIFContainer targetContainer,
                                             int unique,
                                             Dictionary<string, string> insetIdsSourceTarget)
        {
            if (this.updateInsetIdsForImportObjects.ContainsKey(unique) &&
                targetContainer.updateInsetIdsForImportObjects.ContainsKey(unique))
            {
                var sourceIds = this.updateInsetIdsForImportObjects[unique];
                var targetIds = targetContainer.updateInsetIdsForImportObjects[unique];

                //Check if match is ok
                if (targetIds.Count == sourceIds.Count)
                {
                    // Matches are staged here and copied out only if the whole unique pairs
                    // cleanly.
                    Dictionary<string, string> matches = new Dictionary<string, string>();

                    bool notMatching = false;
                    // Example: source S1 (type a) and S2 (type b) with target T1 (type b) and T2
                    // (type a) give S1 -> T2 and S2 -> T1; target types a and a make S1 ambiguous,
                    // so nothing is added.
                    foreach (var sourceId in sourceIds)
                    {
                        bool matchFound = false;
                        // A source id without a recorded type finds no match, which rejects the
                        // whole unique.
                        if (updateInsetTypes.ContainsKey(sourceId))
                        {
                            foreach (var targetId in targetIds)
                            {
                                if (targetContainer.updateInsetTypes.ContainsKey(targetId))
                                {
                                    if (this.updateInsetTypes[sourceId] ==
                                        targetContainer.updateInsetTypes[targetId])
                                    {
                                        //there is an id pair with equal inset type, so it is the best match
                                        if (!matchFound)
                                        {
                                            matchFound = true;
                                            matches.Add(sourceId, targetId);
                                        }
                                        else
                                        {
                                            //There are 2 inset ids with the same inset types within the same unique
                                            //Match not clear - no coupling of ids possible
                                            notMatching = true;
                                            // A second target of the same type makes the match
                                            // unclear; the inner loop stops here and the outer one
                                            // right after.
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        // Stops at the first source id with no match or an unclear one.
                        if (notMatching || !matchFound)
                        {
                            notMatching = true;
                            break;
                        }
                    }

                    if (!notMatching)
                    {
                        //fill in!
                        foreach (var match in matches)
                        {
                            // Add throws if a source id is already in the shared map.
                            insetIdsSourceTarget.Add(match.Key, match.Value);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Returns the collected insets whose id belongs to the import object with this unique; an
        /// unknown unique gives an empty list.
        /// </summary>
        private List<SFMIFInset> GetInsetsForUnique(int importObjectUnique)
        {
            if (updateInsetIdsForImportObjects.ContainsKey(importObjectUnique))
            {
                return this.updateInsetsById.Where(pair =>
                                                   updateInsetIdsForImportObjects[importObjectUnique].Contains(
                                                       pair.Key)).Select(pair => pair.Value).ToList();
            }
            else
            {
                return new List<SFMIFInset>();
            }
        }

        /// <summary>
        /// Fills the three update dictionaries from the XML: import objects by unique, insets by
        /// id, inset ids by parent unique, and inset types by id.
        /// </summary>
        private void CollectPictureIdentifiersForUpdate()
        {
            var rootVersion = root;
            //fill in updateImportObjectsByUnique (Container < Elem > MIFImportObject
            foreach (var elem in rootVersion.GetAllImportObjects(false))
            {
                var impObj = new MIFImportObject(elem, this, -1);
                var unique = impObj.GetUnique();
                // Import objects with no positive unique, and repeats of a unique, are logged and
                // left out.
                if (unique > 0)
                {
                    if (!updateImportObjectsByUnique.ContainsKey(unique))
                    {
                        updateImportObjectsByUnique.Add(unique, impObj);
                    }
                    else
                    {
                        Console.WriteLine("Warning: ImportObject Unique {0} is not really unique", unique.ToString());
                    }
                }
                else
                {
                    Console.WriteLine("Warning: an ImportObject has no unique");
                }
            }

            //fill in updateInsetsById (Container < SFMIFInset)
            foreach (var elem in root.GetInsetPlaceholders())
            {
                // Each inset placeholder is wrapped to read its id, parent unique and type.
                var insert = new SFMIFInset(elem);
                var id = insert.Id;
                if (!string.IsNullOrEmpty(id))
                {
                    // Add throws if an inset id repeats, whether within this XML or across a
                    // second call.
                    updateInsetsById.Add(insert.Id, insert);

                    // Insets whose parent unique is not positive are kept by id but are not tied
                    // to any import object.
                    var unique = insert.ParentUnique;
                    if (unique > 0)
                    {
                        if (!updateInsetIdsForImportObjects.ContainsKey(unique))
                        {
                            updateInsetIdsForImportObjects[unique] = new List<string>();
                        }
                        updateInsetIdsForImportObjects[unique].Add(id);
                    }
                    else
                    {
                        Console.WriteLine("Warning: Inset with id '{0}': Parent Unique could not be found", id);
                    }

                    // An inset without a type can never be paired in CollectMatchingInsetIds.
                    var inset = insert.InsetType;
                    if (!string.IsNullOrEmpty(inset))
                    {
                        updateInsetTypes[id] = inset;
                    }
                    else
                    {
                        Console.WriteLine("Warning: Inset with id '{0}': Type could not be found", id);
                    }
                }
                else
                {
                    Console.WriteLine("Warning: an Inset has no Id");
                }
            }

        }

        /// <summary>
        /// Deletes the parent document only when this container has one, has no framemaker record
        /// of its own, and the database shows no framemaker document for it.
        /// </summary>
        public void CleanUpAfterCancel()
        {
            if (ExistingDocumentId > 0 &&
                FramemakerDocumentId <= 0 &&
                DBManager.GetFramemakerDocumentId(ExistingDocumentId) <= 0)
            {
                DBManager.DeleteDocument(ExistingDocumentId);
            }
        }
        /// <summary>
        /// Reads the shared directory from the database on each call and builds the module path for
        /// ExistingDocumentId in the export language.
        /// </summary>
        public string CreateModuleFilePath()
        {
            var filePath = ModuleHelper.CreateModuleFilePath(DBManager.GetSharedDocumentDirectory(),
                                                             ExistingDocumentId, ExportLanguageShort,
                                                             DocumentType.MIF);
            return filePath;
        }

        /// <summary>
        /// Uses the directory cached by PrepareForExport, so it needs that to have run.
        /// </summary>
        public override string CreateChildModuleFilePath(int moduleId)
        {
            return ModuleHelper.CreateModuleFilePath(sharedDocumentDirectory,
                                                     moduleId, ExportLanguageShort, DocumentType.MIF);
        }

        /// <summary>
        /// Names the temp files this container keeps; the name string is the key used with the
        /// TempFileManager.
        /// </summary>
        private enum TempFileKey
        {
            Original = 0,
        }
    }
}
