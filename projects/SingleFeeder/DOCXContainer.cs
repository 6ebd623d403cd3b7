/*
 * Loads a Word .docx package from a file or from a database record and turns its paragraphs into
 * DOCXParagraph objects through one shared DOCXRunDataContainer. On export it writes translated
 * spans back into those paragraphs. The file-path constructor rejects packages with revision
 * tracking or a clashing stored language, then converts styles, gathers paragraphs, indexes
 * comments and caches hyperlink relationships; CreateInDB then stores the package, variant
 * assignments, clipboard HTML and comment timestamps. The database constructor and
 * GetBackDOCXDocument form the export path: variants are chosen, document variables rewritten,
 * paragraph runs replaced and the package flushed. Settings, document variables, comments and the
 * picture handler are cached lazily.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

using Wordprocessing = DocumentFormat.OpenXml.Wordprocessing;

namespace SingleFeeder
{
    /// <summary>
    /// One instance holds one open WordprocessingDocument and all state derived from it; loading,
    /// flushing and database helpers such as ReadData, LoadFromData, LoadFromDatabase, dbmanager
    /// and helper come from OfficeContainer, as this class is not declared partial.
    /// </summary>
    public class DOCXContainer : OfficeContainer, IDocumentContainer
    {
        /// <summary>
        /// Relation types and namespaces
        /// </summary>
        public const string UriRelationships2006 = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

        /// <summary>
        /// Relation types and namespaces
        /// </summary>
        public const string UriDrawingML2006 = "http://schemas.openxmlformats.org/drawingml/2006";

        /// <summary>
        /// Relation types and namespaces
        /// </summary>
        public const string UriDrawing2010 = "http://schemas.microsoft.com/office/drawing/2010";

        /// <summary>
        /// Relation types and namespaces
        /// </summary>
        public const string UrnOffice = "urn:schemas-microsoft-com:office:office";

        /// <summary>
        /// Relation types and namespaces
        /// </summary>
        public const string UrnVml = "urn:schemas-microsoft-com:vml";
        /// <summary>
        /// Threshold compared with DbVersionNumber using &gt;= by UseCommentIndexesAndIgnoreTOC;
        /// records at or above it use comment indexes on export.
        /// </summary>
        private const int useCommentIndexesAndIgnoreTOCSinceDatabaseVersion = 100088;

        /// <summary>
        /// Stays 0 until it is read from the existing document id, set by the database constructor,
        /// or returned by AddDOCXDocument in CreateInDB; several steps test it with &gt; 0 to
        /// decide whether a stored DOCX record exists.
        /// </summary>
        public int DOCXDocumentID { get; private set; }

        /// <summary>
        /// Read-only view of the public existingDocumentId field, which the file constructor,
        /// GetDocumentInformation, CreateInDB and GetBackDOCXDocument all overwrite.
        /// </summary>
        public int ExistingDocumentId
        {
            get
            {
                return existingDocumentId;
            }
        }

        public int GetExistingDocumentId()
        {
            return ExistingDocumentId;
        }

        /// <summary>
        /// DOCX content
        /// </summary>
        public HyperlinkRelationship[] HyperlinkRelationships { get; private set; }
        public string ExportLanguage
        {
            get
            {
                return exportLanguage;
            }
            set
            {
                exportLanguage = value;
                // Dropping the handler makes the next PictureHandler access build a new one with
                // picture data freshly loaded from the database.
                _pictureHandler = null;
            }
        }
        /// <summary>
        /// Success of creating container
        /// </summary>
        public bool Result { get; private set; }
        /// <summary>
        /// Set by the file constructor, GetDocumentInformation or CreateInDB, and compared against
        /// DocumentVariableLanguage before saving.
        /// </summary>
        public string OriginalLanguage { get; private set; }
        /// <summary>
        /// Filled by CheckPreviousExportLanguage from the package's Language variable; stays null
        /// when that variable is absent or has no value.
        /// </summary>
        public string DocumentVariableLanguage { get; private set; }
        /// <summary>
        /// Turns true once GetBackDOCXDocument starts and is never set back to false in this class.
        /// </summary>
        public bool IsExport
        {
            get
            {
                return isExport;
            }
        }
        public OfficeMainInterface.Mode InterfaceMode { get; private set; }
        public OfficeMainInterface.CorrectionsBehavior CorrectionBehavior { get; private set; }
        /// <summary>
        /// True only when the SaveCorrections flag is set and the behavior is Strict; without
        /// SaveCorrections it is false whatever CorrectionBehavior says.
        /// </summary>
        public bool StrictCorrection
        {
            get
            {
                return InterfaceMode.HasFlag(OfficeMainInterface.Mode.SaveCorrections) && CorrectionBehavior == OfficeMainInterface.CorrectionsBehavior.Strict;
            }
        }

        /// <summary>
        /// Requires both the SaveCorrections and ForeignLanguage flags on InterfaceMode; either
        /// flag alone gives false.
        /// </summary>
        public bool ForeignCorrection
        {
            get
            {
                return InterfaceMode.HasFlag(OfficeMainInterface.Mode.SaveCorrections) && InterfaceMode.HasFlag(OfficeMainInterface.Mode.ForeignLanguage);
            }
        }

        public bool GetForeignCorrection()
        {
            return ForeignCorrection;
        }

        /// <summary>
        /// Set only in RetrieveExportVariantAssignmentFromUser when the user picks variants outside
        /// edit mode; GetFileNameWithVariantsAndLanguages and RegisterModuleFileNameAndAddVariants
        /// then put variant names or ids into file names.
        /// </summary>
        public bool AddVariantsToFileName { get; private set; }

        /// <summary>
        /// When true, export keeps paragraphs whose variants are all disabled, does not filter
        /// spans by variant, and leaves variant comments in the comments part.
        /// </summary>
        public bool VariantEditMode { get; set; }
        /// <summary>
        /// VariantDefinitions of assignments of all container involved in exporting one file
        /// </summary>
        public Dictionary<int, List<DOCXVariantAssignment>> CompleteDocumentVariantAssignment
        {
            get
            {
                // Created on first read, so callers never receive null even after null was
                // assigned.
                if (_completeDocumentVariantAssignment == null)
                {
                    _completeDocumentVariantAssignment = new Dictionary<int, List<DOCXVariantAssignment>>();
                }

                return _completeDocumentVariantAssignment;
            }
            set
            {
                _completeDocumentVariantAssignment = value;
                // Assigning null stores null but leaves DocumentVariantAssignment as it was; the
                // getter then hands out a fresh empty dictionary.
                if (value != null)
                {
                    // DOCXDocumentID must already be set, because it selects this document's list:
                    // with DOCXDocumentID 7 and keys {7, 12}, the list under 7 is used; with no
                    // key 7 an empty list is used.
                    DocumentVariantAssignment = _completeDocumentVariantAssignment.ContainsKey(DOCXDocumentID)
                         ? CompleteDocumentVariantAssignment[DOCXDocumentID] : new List<DOCXVariantAssignment>();
                }
            }
        }
        /// <summary>
        /// Valid VariantDefinitions of assignments for the actual document
        /// </summary>
        public List<DOCXVariantAssignment> DocumentVariantAssignment { get; private set; }
        /// <summary>
        /// Together with AllowDocumentCorrection this decides in CheckSFVariables which id variable
        /// is written: both true clears DSID and writes DSSFID, this alone clears DSID and DSSFID
        /// and writes nothing, Allow alone writes DSSFID, neither writes DSID.
        /// </summary>
        public bool PreventDocumentOverwrite { get; private set; }
        public bool AllowDocumentCorrection { get; private set; }

        /// <summary>
        /// Key = docXDocumentId, content=fileName of linked modules  
        /// </summary>
        public Dictionary<int, string> ChildModuleFileNames { get; private set; }
        public Dictionary<int, List<SFSpan>> CorrectionSpans { get; private set; }
        public ModuleHandling ModuleMode { get; private set; }
        public bool EmbedImages { get; private set; }
        public List<string> IgnoreBookmarkIds { get; private set; }
        /// <summary>
        /// Exposes the list that GetAllParagraphs and GetAllParagraphsSimple replace wholesale;
        /// after GetAllParagraphs it holds only paragraphs that had content.
        /// </summary>
        public List<DOCXParagraph> Paragraphs
        {
            get
            {
                return _paragaphs;
            }
            set
            {
                _paragaphs = value;
            }
        }

        /// <summary>
        /// Document in windows memory
        /// </summary>
        public WordprocessingDocument DOCXDocument { get; private set; }

        /// <summary>
        /// Cached on first read; requires the main part to have a DocumentSettingsPart, since the
        /// chained access has no null checks.
        /// </summary>
        private Wordprocessing.Settings Settings
        {
            get
            {
                if (_settings == null)
                {
                    _settings = DOCXDocument.MainDocumentPart.DocumentSettingsPart.Settings;
                }
                return _settings;
            }
        }

        public Wordprocessing.DocumentVariables DocumentVariables
        {
            get
            {
                if (_variables == null)
                {
                    _variables = Settings.GetFirstChild<Wordprocessing.DocumentVariables>();
                    // When the settings hold no document variables element one is appended, so
                    // even a read of this property can change the package and later appends always
                    // find a container.
                    if (_variables == null)
                    {
                        _variables = _settings.AppendChild<Wordprocessing.DocumentVariables>(new Wordprocessing.DocumentVariables());
                    }
                }
                return _variables;
            }
        }

        public DOCXStyleConverter StyleConverter
        {
            get
            {
                return styleConverter;
            }
        }

        public DOCXPictureHandler PictureHandler
        {
            get
            {
                // Built lazily with all picture ids by CRC and all picture languages from the
                // database; the ExportLanguage setter clears it so it is rebuilt.
                if (_pictureHandler == null)
                {
                    Dictionary<string, int> imageIdsOfDocumentByCrcs = dbmanager.GetAllPictureIdsAndCRCs();
                    Dictionary<int, Dictionary<int, string>> picLanguagesByPicId = dbmanager.GetAllPictureIdsAndLanguages();

                    _pictureHandler = new DOCXPictureHandler
                        (
                        this,
                        imageIdsOfDocumentByCrcs,
                        picLanguagesByPicId,
                        bgwWrapper != null ? bgwWrapper.ParentDispatcher : null
                        );
                }
                return _pictureHandler;
            }
        }

        public Dictionary<string, SFImageInline> UnknownUnsupportedImages
        {
            get
            {
                // Reading either dictionary creates the picture handler, and so queries the
                // database, on first access.
                return PictureHandler.UnknownUnsupportedImages;
            }
        }

        public Dictionary<string, SFImageInline> UnknownMetafiles
        {
            get
            {
                return PictureHandler.UnknownMetafiles;
            }
        }

        public Dictionary<string, string> StyleNamesParagraphToCharacter
        {
            get
            {
                return styleNamesParagraphToCharacter;
            }
        }

        /// <summary>
        /// Reads through runDataContainer, which is null until GetAllParagraphs has run.
        /// </summary>
        public bool HasCorrectionValidationErrors
        {
            get
            {
                return runDataContainer.HasCorrectionValidationErrors;
            }
        }

        public DOCXRunDataContainer RunDataContainer
        {
            get
            {
                return runDataContainer;
            }
        }

        /// <summary>
        /// Extracts the clipboard html of the document into a easy access way
        /// </summary>
        public DOCXClipboardHTMLContainer ClipboardHTML { get; set; }
        #region private

        internal MainDocumentPart MainPart { get { return DOCXDocument.MainDocumentPart; } }

        List<DOCXParagraph> _paragaphs = new List<DOCXParagraph>();
        /// <summary>
        /// Store paragraphs which cannot be used for Output but are necessary for comment validation
        /// </summary>
        List<DOCXParagraph> _moduleErrorParagaphs = new List<DOCXParagraph>();

        /// <summary>
        /// Date ticks of the comments found by CollectCommentTimestamps, in the order of
        /// AllCommentIdsExceptModules; joined with commas for storing in and comparing with the
        /// database.
        /// </summary>
        List<long> commentTimestamps;

        DOCXStyleConverter styleConverter;

        /// <summary>
        /// Backs ExistingDocumentId; GetDocumentInformation also fills it directly as an out
        /// argument.
        /// </summary>
        public int existingDocumentId;
        DOCXPictureHandler _pictureHandler = null;

        DOCXRunDataContainer runDataContainer = null;

        /// <summary>
        /// Counter for GetNextTextId, reset to 0 by each GetAllParagraphs run; with autoIdBase 0
        /// the first generated id is hex 1.
        /// </summary>
        int currentAutoId = 0;
        const int autoIdBase = 0;

        #endregion

        /// <summary>
        /// File-path constructor: reads and validates the .docx and prepares paragraphs and comment
        /// data for CreateInDB. It returns early with Result still false when the stored language
        /// differs or paragraph collection stops; DOCXException and OutOfMemoryException propagate,
        /// while other exceptions are logged and leave Result false, so callers must check Result.
        /// </summary>
        public DOCXContainer(DOCXMainInterface parentInterface, string filePath, string originalLanguage, int existingDocumentId, string overrideOriginalFilePath, OfficeMainInterface.Mode docxMode, OfficeMainInterface.CorrectionsBehavior correctionBehavior,
            BackgroundWorkerWrapper bgwWrapper, DOCXWarnings warnings, List<Variable> variables)
            : this()
        {

            Console.WriteLine(string.Format("DOCXContainer: {0}", filePath));

            this.variables = variables;

            this.parentInterface = parentInterface;


            #region Read Data from Filesystem into MemoryStream
            // Only the extension is checked here; the package content is checked when loading
            // below.
            if (!ValidateFileExtension(filePath))
            {
                Console.WriteLine("Document is not in Open Xml Format. (according to path)");
                throw new DOCXException(SharedTextResources.DOCXContainer_msgFileDOCXOnly);
            }

            try
            {
                ChildModuleFileNames = new Dictionary<int, string>();
                InterfaceMode = docxMode;
                CorrectionBehavior = correctionBehavior;
                OriginalLanguage = originalLanguage;
                this.existingDocumentId = existingDocumentId;

                // Only a positive existing id looks up the DOCX record; otherwise DOCXDocumentID
                // stays 0, which makes CreateInDB add a new record.
                if (ExistingDocumentId > 0)
                {
                    DOCXDocumentID = dbmanager.GetDOCXDocumentId(ExistingDocumentId);
                }

                byte[] content = ReadData(filePath, overrideOriginalFilePath);

                #endregion

                #region Create DocxDocument from MemoryStream

                try
                {
                    DOCXDocument = LoadFromData<WordprocessingDocument>(content);

                }
                catch (Exception ex)
                {
                    // Any load failure becomes a DOCXException with a corrupted-file message,
                    // which the outer catch rethrows instead of logging.
                    Console.WriteLine("Cannot load Open Xml Package: {0}", ex);
                    throw new DOCXException(SharedTextResources.DOCXContainer_msgFileCorrupted);
                }

                // The mere presence of a TrackRevisions element in the settings rejects the
                // document.
                if (CheckTrackRevisions())
                {
                    throw new DOCXException(SharedTextResources.DOCXContainer_msgTrackRevisions);
                }

                // Must run before the language comparison, because it fills
                // DocumentVariableLanguage.
                CheckPreviousExportLanguage();

                bool returnFalseInsteadOfThrowingException = true;
                // Passing true makes the comparison call NotifySavingInPreviousExportedLanguageEx
                // before the plain notification; on false the constructor returns with Result
                // still false.
                if (!CompareToDocumentVariableLanguage(returnFalseInsteadOfThrowingException))
                {
                    return;
                }

                #endregion
                // Must be set before GetAllParagraphs, which reports progress through it.
                this.bgwWrapper = bgwWrapper;

                // Fills StyleConverter, StylesheetTelerik and styleNamesParagraphToCharacter
                // before any paragraph is collected.
                ConvertStyleDefinitions();

                // GetAllParagraphs returns false when a paragraph contains tracked changes or the
                // user cancels the variant dialog; all later steps are then skipped.
                Result = GetAllParagraphs(warnings);

                if (!Result)
                {
                    return;
                }

                // Both this and CollectCommentTimestamps walk AllCommentIdsExceptModules of the
                // runDataContainer that GetAllParagraphs just created.
                GetCommentIdsWithIndexes();

                // Only paragraphs with neither a unique id nor a comment text id get a new id.
                ApplyMissingParagraphIds();
                CollectCommentTimestamps();
                // Must follow CollectCommentTimestamps, because it compares the list just built
                // with the stored one.
                CheckCommentsForCorrection();

                // Takes a snapshot array; relationships added later by GetHyperlinkId do not
                // appear in it.
                InitHyperlinkRelations();
            }
            catch (OutOfMemoryException)
            {
                // Do not interpret OutOfMemoryException as file error ;)
                throw;
            }
            catch (DOCXException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Any other error is logged and recorded as Result false instead of propagating.
                FGMessageBox.ShowErrorDetailsInLog();
                Console.WriteLine("DOCXContainer(filepath) ERROR:\r\n{0}\r\n\r\n", ex);
                Result = false;
            }
        }

        private bool CheckTrackRevisions()
        {
            return !(Settings.GetFirstChild<Wordprocessing.TrackRevisions>() == null);
        }

        /// <summary>
        /// Comments holds only comments with both an id and a date, so an id whose comment is
        /// missing or undated is logged and skipped; on duplicate ids the first comment wins.
        /// </summary>
        private void CollectCommentTimestamps()
        {
            commentTimestamps = new List<long>();

            foreach (string commentId in runDataContainer.AllCommentIdsExceptModules)
            {
                var comment = Comments.FirstOrDefault(comm => comm.Id.Value == commentId);
                if (comment != null)
                {
                    commentTimestamps.Add(comment.Date.Value.Ticks);
                }
                else
                {
                    Console.WriteLine("Warning: Comment with ID \"{0}\" could not be found in Document or it has no Date", commentId);
                }
            }
        }

        private void CheckCommentsForCorrection()
        {
            // Applies only when saving corrections for a document already stored, and only in the
            // base language.
            if (InterfaceMode.HasFlag(OfficeMainInterface.Mode.SaveCorrections) && DOCXDocumentID > 0 && OriginalLanguage==dbmanager.GetBaseLanguageShort())
            {
                string commentTimestampsString = commentTimestamps.CommaSeperated();
                string storedCommentTimestampsString = dbmanager.GetDOCXDocumentAllCommentTimestamps(DOCXDocumentID);
                // The comma-joined strings must match exactly, so an added, removed, reordered or
                // redated comment throws; e.g. stored "100,200" against current "100,250" fails.
                if (commentTimestampsString != storedCommentTimestampsString)
                {
                    throw new DOCXException(SharedTextResources.DOCXContainer_ExCommentWasChanged);
                }
            }
        }

        private void CheckPreviousExportLanguage()
        {
            DocumentVariable documentVariable = GetDocumentVariable(SFDocVariableType.Language);
            // DocumentVariableLanguage stays null when the variable is missing or has no value,
            // which lets CompareToDocumentVariableLanguage pass.
            if (documentVariable != null && documentVariable.Val != null && documentVariable.Val.HasValue)
            {
                DocumentVariableLanguage = documentVariable.Val.Value;
            }
        }

        private bool ValidateFileExtension(string filePath)
        {
            // Path.GetExtension looks only at the last extension, so "a.DOCX" passes and
            // "a.docx.bak" fails.
            return Path.GetExtension(filePath).ToLower() == ".docx";
        }

        /// <summary>
        /// Does the job and masses member variables
        /// </summary>
        private void ConvertStyleDefinitions()
        {
            styleConverter = new DOCXStyleConverter(DOCXDocument, this);
            // The out argument fills styleNamesParagraphToCharacter, exposed as
            // StyleNamesParagraphToCharacter; the returned stylesheet goes to StylesheetTelerik.
            StylesheetTelerik = styleConverter.ConvertStyleDefinitions(out styleNamesParagraphToCharacter);
        }

        /// <summary>
        /// Reads the HTML contents from the system clipboard
        /// and stores them in the class DOCXClipboardHTMLContainer
        /// </summary>
        public void ApplyClipboardHTML()
        {
            string html = null;
            // Without a parent dispatcher nothing is read and ClipboardHTML keeps its previous
            // value.
            if (bgwWrapper.ParentDispatcher != null)
            {
                // WPF clipboard calls need an STA thread, so they run synchronously on the parent
                // dispatcher; html is written inside the delegate and read after Invoke returns.
                bgwWrapper.ParentDispatcher.Invoke(DispatcherPriority.Send, new System.Threading.ThreadStart(delegate ()
                {
                    if (System.Windows.Clipboard.ContainsText(System.Windows.TextDataFormat.Html))
                    {
                        html = System.Windows.Clipboard.GetText(System.Windows.TextDataFormat.Html);
                        // The clipboard is cleared after reading, so a second call finds no HTML
                        // and only logs the warning below.
                        System.Windows.Clipboard.Clear();
                    }
                }));

                if (html != null)
                {
                    ClipboardHTML = new DOCXClipboardHTMLContainer(html);
                }
                else
                {
                    Console.WriteLine("Warning: DOCXContainer: No Clipboard HTML found.");
                }
            }
        }

        /// <summary>
        /// Check for missing Ids and apply a new one for faster container initialization if necessary
        /// </summary>
        private void ApplyMissingParagraphIds()
        {
            foreach (DOCXParagraph paragraph in Paragraphs)
            {
                // A paragraph with either id is left as it is; new ids are produced with
                // runDataContainer.
                if (paragraph.UniqueID == null && paragraph.CommentTextID == null)
                {
                    paragraph.ApplyNewParagraphId(runDataContainer);
                }
            }
        }

        /// <summary>
        /// Initializes the "HyperlinkRelations" for faster processing
        /// </summary>
        private void InitHyperlinkRelations()
        {
            HyperlinkRelationships = DOCXDocument.AllHyperlinkRelationships().ToArray();
        }

        /// <summary>
        /// Returns the ID of existing / newly added hyperlink relation from/to the DOCX document
        /// </summary>
        public String GetHyperlinkId(string hyperlinkUrl, OpenXmlPart part)
        {
            Uri uri;
            // A string that is not a valid relative or absolute URI returns null.
            if (Uri.TryCreate(hyperlinkUrl, UriKind.RelativeOrAbsolute, out uri))
            {
                // look for existing relation
                HyperlinkRelationship rel = part.HyperlinkRelationships.FirstOrDefault(r => uri.Equals(r.Uri));

                // create new relation if not
                if (rel == null)
                {
                    // The second argument marks the new relationship as external.
                    rel = part.AddHyperlinkRelationship(uri, true);
                }

                // return ID
                return rel.Id;
            }
            else
                return null;
        }

        /// <summary>
        /// Returns the corresponding OpenXmlPart
        /// </summary>
        public OpenXmlPart GetParentPart(OpenXmlElement para)
        {
            // An element not below any part root returns null and nothing is cached; otherwise the
            // root-to-part lookup is cached in partsForRoots.
            OpenXmlPartRootElement root = para.Ancestors<OpenXmlPartRootElement>().FirstOrDefault();
            if (root == null)
            {
                return null;
            }

            if (partsForRoots.ContainsKey(root))
            {
                return partsForRoots[root];
            }
            else
            {
                OpenXmlPart part = DOCXDocument.GetPartForRoot(root);
                partsForRoots.Add(root, part);
                return part;
            }
        }

        /// <summary>
        /// Dictionary used to cache the parentrelations for an openXmlElement
        /// </summary>
        Dictionary<OpenXmlPartRootElement, OpenXmlPart> partsForRoots = new Dictionary<OpenXmlPartRootElement, OpenXmlPart>();

        //For document export mode only, indicates that export started
        bool isExport = false;

        /// <summary>
        /// Shared by both public constructors and OpenOriginalDocument; hooks DocumentLoading so
        /// the cached comments are dropped on that event.
        /// </summary>
        DOCXContainer() : base(OfficeDocumentType.DOCX)
        {
            DocumentLoading += new EventHandler(OfficeContainer_DocumentLoading);
            IgnoreBookmarkIds = new List<string>();
        }

        /// <summary>
        /// Constructor for Database usage
        /// </summary>
        public DOCXContainer(int docxDocumentID, ModuleHandling moduleMode = ModuleHandling.NoModulesAllowed, bool embedImages = false,
            Dictionary<int, List<DOCXVariantAssignment>> parentCompleteDocumentVariantAssignment = null)
            : this()
        {
            ChildModuleFileNames = new Dictionary<int, string>();
            ModuleMode = moduleMode;
            EmbedImages = embedImages;
            // InitFromDb may already set CompleteDocumentVariantAssignment; a dictionary passed in
            // by a parent replaces it below, and the setter picks this document's list from it.
            InitFromDb(docxDocumentID);

            if (parentCompleteDocumentVariantAssignment != null)
            {
                CompleteDocumentVariantAssignment = parentCompleteDocumentVariantAssignment;
            }

            // Runs after the assignment list is final, so comments are linked to the list actually
            // used.
            LinkVariantsFromDatabaseToComments();
        }

        private void OfficeContainer_DocumentLoading(object sender, EventArgs e)
        {
            // Clearing both caches makes CommentsPart and Comments read the comments part again on
            // next access.
            _commentsPart = null;
            _comments = null;
        }

        private void InitFromDb(int docxDocumentID)
        {
            // Metadata comes first, then the package, then variant assignments unless this
            // container is a module.
            GetDocumentInformation(docxDocumentID);
            // Set before the CompleteDocumentVariantAssignment setter below, which uses it to pick
            // this document's own list.
            DOCXDocumentID = docxDocumentID;
            DOCXDocument = LoadFromDatabase<WordprocessingDocument>(DOCXDocumentID);

            if (ModuleMode != ModuleHandling.IsModule)
            {
                CompleteDocumentVariantAssignment = DOCXVariantAssignment.LoadListFromDB(DOCXDocumentID, ModuleMode == ModuleHandling.LoadModules);

                if (ModuleMode == ModuleHandling.LoadModules)
                {
                    // ChildModuleDocxDocumentIds is filled only here, in LoadModules mode, from
                    // the keys of the loaded assignments; otherwise it stays null.
                    ChildModuleDocxDocumentIds = dbmanager.GetDOCXDocumentIdsByDocumentIds(CompleteDocumentVariantAssignment.Keys.ToArray());
                }
            }
        }

        private void AddCommentTimestampsToDatabaseIfMissing()
        {
            // Writes only when the database holds no timestamps for this record; a stored string
            // is never overwritten here.
            if (dbmanager.GetDOCXDocumentAllCommentTimestamps(DOCXDocumentID) == null)
            {
                CollectCommentTimestamps();
                AddCommentTimestampsToDatabase();
            }
        }

        private void AddCommentTimestampsToDatabase()
        {
            // Requires CollectCommentTimestamps to have filled commentTimestamps.
            dbmanager.SetDOCXDocumentCommentTimestamps(DOCXDocumentID, commentTimestamps.CommaSeperated());
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", Justification = "Guardian")]
        private void GetDocumentInformation(int docxDocumentId)
        {
            // existingDocumentId is filled directly as an out argument together with file name,
            // language and database version.
            dbmanager.GetDOCXDocument(docxDocumentId, out string originalFilename, out string originalLanguage, out existingDocumentId, out int dbVersionNumber);
            OriginalFilename = originalFilename;
            OriginalLanguage = originalLanguage;
            DbVersionNumber = dbVersionNumber;
        }

        public IEnumerable<OpenXmlPartRootElement> GetPartsRootsWithParagraphs()
        {
            return DOCXDocument.GetPartsRootsWithParagraphs();
        }

        private void GetAllParagraphsSimple()
        {
            // Lightweight parse used for comparison: every paragraph with a non-empty TextId
            // becomes a bare DOCXParagraph keyed by it, with no run parsing and no content filter.
            _paragaphs = DOCXDocument.ContentControls<Wordprocessing.Paragraph>(false)
                .Where(para => para.TextId != null && !string.IsNullOrEmpty(para.TextId.Value))
                .Select(para => new DOCXParagraph() { Para = para, UniqueID = para.TextId.Value })
                .ToList();
        }

        public IEnumerable<Wordprocessing.Paragraph> ParagraphElements
        {
            get
            {
                return DOCXDocument.ContentControls<Wordprocessing.Paragraph>(false);
            }
        }

        /// <summary>
        /// Finds and converts all paragraphs in the document
        /// </summary>
        /// <returns>false if cancelled</returns>
        private bool GetAllParagraphs(DOCXWarnings warnings)
        {
            // Every call resets the paragraph list, the auto id counter and runDataContainer, so
            // the constructor and export each start from scratch and replace earlier results.
            _paragaphs = new List<DOCXParagraph>();
            List<DOCXRun> runs = new List<DOCXRun>();
            currentAutoId = 0;
            runDataContainer = new DOCXRunDataContainer(true);
            runDataContainer.Container = this;
            runDataContainer.Warnings = warnings;
            runDataContainer.Variables = variables;

            // Variant comments are read from the package only before export; during export the
            // assignments already chosen are kept.
            if (!isExport)
            {
                RetrieveVariantAssignmentFromDOCX();
            }

            runDataContainer.DOCXMode = InterfaceMode;
            runDataContainer.CorrectionBehavior = CorrectionBehavior;

            Stopwatch sw = new Stopwatch();

            sw.Start();
            Wordprocessing.Paragraph[] allParagraphs = DOCXDocument.ContentControls<Wordprocessing.Paragraph>(!IsExport).ToArray();
            sw.Stop();
            if (!IsExport)
            {
                Console.WriteLine("Get all paragraphs: {0}", sw.Elapsed);
            }
            // Progress counts all found paragraphs, including those skipped below as
            // alternate-content fallbacks.
            bgwWrapper.CurrentNumberOfRuns = allParagraphs.Length;

            if (IsExport)
            {
                runDataContainer.IsExport = true;
                // During export the progress bar expects three operations in stream-based mode and
                // two otherwise.
                bgwWrapper.TotalNumberOfOperations = InterfaceMode.HasFlag(OfficeMainInterface.Mode.StreamBased) ? 3 : 2;
            }

            bgwWrapper.InitProgress();

            bool paraIdsAreUnique = this.IsExport && allParagraphs.Where(para => para.TextId != null).Select(para => para.TextId.Value).Distinct().Count() == allParagraphs.Count();

            foreach (Wordprocessing.Paragraph para in allParagraphs)
            {
                // check if paragraph is part of alternate content, skip if so;
                if (para.Ancestors<AlternateContentFallback>().Count() > 0)
                {
                    continue;
                }
                try
                {
                    // A false result means tracked changes were found; collection stops at once
                    // and the caller receives false.
                    if (!AddParagraph(para, runDataContainer))
                    {
                        return false;
                    }
                }
                catch
                {
                    throw;
                }

                bgwWrapper.ReportProgress(false);
            }

            // An empty result, after content-less paragraphs were dropped, throws instead of
            // returning false.
            if (_paragaphs.Count == 0)
            {
                throw new DOCXException(SharedTextResources.DOCXContainer_msgNoTextInDocumentSavingError);
            }

            // Only on import without SaveCorrections is the user asked to confirm variant
            // assignments; cancelling returns false.
            if (!isExport && !InterfaceMode.HasFlag(OfficeMainInterface.Mode.SaveCorrections))
            {
                if (!RetrieveImportVariantAssignmentFromUser())
                {
                    return false;
                }
            }

            if (InterfaceMode.HasFlag(OfficeMainInterface.Mode.SaveCorrections))
            {
                // In correction mode one final NextParagraph call with null is made after all
                // paragraphs; its out value is discarded.
                runDataContainer.NextParagraph(null, out _);
            }

            return true;
        }

        private void GetCommentIdsWithIndexes()
        {
            // Indexes start at 1 and follow AllCommentIdsExceptModules, skipping ids without a
            // dated comment: ids "5", "9", "12" with "9" undated give {1: "5", 2: "12"}.
            // GetCommentIndexes and ReplaceCommentIndexesWithWordCommentIds translate through this
            // map in opposite directions.
            commentIndexesAndIds = new Dictionary<int, string>();
            int commentIndex = 1;

            foreach (string commentId in runDataContainer.AllCommentIdsExceptModules)
            {
                if (null != Comments.FirstOrDefault(comment => comment.Id.Value == commentId))
                {
                    commentIndexesAndIds[commentIndex++] = commentId;
                }
            }
        }

        public bool UseCommentIndexesAndIgnoreTOC()
        {
            // GetBackDOCXDocument copies this result into useCommentIndexesForExport before
            // building comment indexes.
            return DbVersionNumber >= useCommentIndexesAndIgnoreTOCSinceDatabaseVersion;
        }

        internal void ReplaceCommentIndexesWithWordCommentIds(List<string> commentIds, string paragraphUnique, int translationId)
        {
            // When indexes are not used the list is left unchanged.
            if (useCommentIndexesForExport)
            {
                for (int i = 0; i < commentIds.Count; i++)
                {
                    // Each entry must parse as an int that is a known index, e.g. "2" becomes the
                    // Word comment id mapped to 2; any other entry is logged and throws a
                    // DOCXException, aborting the export.
                    if (int.TryParse(commentIds[i], out int commentIndex) && commentIndexesAndIds.ContainsKey(commentIndex))
                    {
                        commentIds[i] = commentIndexesAndIds[commentIndex];
                    }
                    else
                    {
                        Console.WriteLine("Invalid commentId \"{0}\" at translationId {1} in Paragraph \"{2}\"", commentIds[i], translationId, paragraphUnique);
                        throw new DOCXException();
                    }
                }
            }
        }

        /// <summary>
        /// Removes the "Fallback" representations of a AlternateContent element for Special Inline Characters to restore the baseline data
        /// </summary>
        public void WhipeAlternateContentChildren(OpenXmlElement target)
        {
            AlternateContent altCon;

            // Runs while target still has a direct AlternateContent child, so every such child is
            // handled, not only the first.
            while ((altCon = target.GetFirstChild<AlternateContent>()) != null)
            {
                // ToList copies each set before removal so the child collection is not changed
                // while enumerated; fallbacks go first, then Whipe is called on the first Choice,
                // then every Choice still under altCon is removed, then Whipe is called on altCon.
                foreach (AlternateContentFallback fallback in altCon.ChildElements.OfType<AlternateContentFallback>().ToList())
                {
                    fallback.Remove();
                }

                AlternateContentChoice choice = altCon.GetFirstChild<AlternateContentChoice>();
                if (choice != null)
                {
                    choice.Whipe();
                }

                foreach (AlternateContentChoice child in altCon.ChildElements.OfType<AlternateContentChoice>().ToList())
                {
                    child.Remove();
                }

                altCon.Whipe();
            }
        }

        /// <summary>
        /// If any assignments remain after dropping module-only ones, shows UCVariantAssignment and
        /// keeps the user's edited list; on confirmation disabled and invalid-range assignments are
        /// removed, comments are tagged and their Word comment ids buffered. Cancelling returns
        /// false and leaves an empty list.
        /// </summary>
        private bool RetrieveImportVariantAssignmentFromUser()
        {
            bool result = true;

            // ToList copies the matches first, because removing from a List while enumerating it
            // throws.
            DocumentVariantAssignment.Where(ass => ass.AllWordCommentsIncludedByModule).ToList().ForEach(ass => DocumentVariantAssignment.Remove(ass));

            if (DocumentVariantAssignment.Count > 0)
            {
                DocumentVariantAssignment.LinkToDatabase();
                var existingVariants = dbmanager.GetVariants();

                // Invoke blocks until the dialog closes; result and DocumentVariantAssignment are
                // written on the UI thread and read here afterwards.
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate ()
                {
                    UCVariantAssignment window = UCVariantAssignment.ShowDialog(DocumentVariantAssignment, existingVariants);

                    result = window.UserResult;

                    if (result)
                    {
                        DocumentVariantAssignment = window.Assignments;

                        // remove the superfluous variants
                        DocumentVariantAssignment.RemoveDisabled();
                        DocumentVariantAssignment.RemoveInvalidRanges();

                        //build tags and identify old variants accordingly
                        DocumentVariantAssignment.TagComments();

                        BufferedCommentIdsOfVariants = DocumentVariantAssignment.GetAllWordCommentIds();
                    }
                }));
            }
            else
            {
                // With no assignments the buffer is set to an empty list, so GetCommentIndexes can
                // still call Except on it.
                BufferedCommentIdsOfVariants = new List<string>();
            }

            //if user pressed cancel create Dummy
            if (!result || DocumentVariantAssignment == null)
            {
                DocumentVariantAssignment = new List<DOCXVariantAssignment>();
            }

            return result;
        }

        Wordprocessing.Comments _commentsPart;
        List<Wordprocessing.Comment> _comments;

        private Wordprocessing.Comments CommentsPart
        {
            get
            {
                if (_commentsPart == null)
                {
                    if (DOCXDocument.MainDocumentPart.WordprocessingCommentsPart != null)
                    {
                        // Without a comments part a new empty Comments element not attached to the
                        // package is returned, so callers see no comments instead of null.
                        _commentsPart = DOCXDocument.MainDocumentPart.WordprocessingCommentsPart.Comments;
                    }
                    else
                    {
                        _commentsPart = new Wordprocessing.Comments();
                    }
                }
                return _commentsPart;
            }
        }

        private List<Wordprocessing.Comment> Comments
        {

            get
            {
                if (_comments == null)
                {
                    // Keeps only comments with an id and a date, and stays cached until
                    // DocumentLoading clears it, so later changes to the part are not seen.
                    _comments = CommentsPart.OfType<Wordprocessing.Comment>().Where(comm => comm.Id != null && comm.Id.HasValue && comm.Date != null && comm.Date.HasValue).ToList();
                }
                return _comments;
            }
        }

        /// <summary>
        /// Word comment ids of variant assignments; GetCommentIndexes removes them before mapping,
        /// so they never receive comment indexes.
        /// </summary>
        public List<string> BufferedCommentIdsOfVariants { get; private set; }

        private void RetrieveVariantAssignmentFromDOCX()
        {
            // Outside correction mode the assignments are taken as read and
            // BufferedCommentIdsOfVariants is left as it was.
            var assignments = DOCXVariantAssignment.BuildFromPart(CommentsPart);

            if (InterfaceMode.HasFlag(OfficeMainInterface.Mode.SaveCorrections))
            {
                // commentIds are only valid if the Document comes from the database (stream-based container)! Not from Windows-File (path-based container)

                assignments.LinkToDatabase();

                //ignore unknown
                assignments.ForEach(ass => ass.Enable = ass.DatabaseVariantId > 0);

                // buffer the all ids for later on, remove instances of the current ones
                BufferedCommentIdsOfVariants = assignments.Where(ass => ass.Enable).GetAllWordCommentIds();
            }

            DocumentVariantAssignment = assignments;
        }

        /// <returns>False if track changes was detected</returns>
        private bool AddParagraph(Wordprocessing.Paragraph para, DOCXRunDataContainer data)
        {
            bool containsTrackChanges;
            DOCXParagraph sfPara = new DOCXParagraph(para, data, this, out containsTrackChanges);

            if (containsTrackChanges)
            {
                return false;
            }

            // Content-less paragraphs are not kept and do not count against the empty-document
            // check.
            if (sfPara.HasContent)
            {
                _paragaphs.Add(sfPara);
            }

            return true;
        }

        public void SelectVariablesUsedInDocument()
        {
            // Does nothing before paragraphs have been collected or when no variable list exists.
            if (runDataContainer != null && runDataContainer.Variables != null)
            {
                // Only variables marked in use have their values loaded, in OriginalLanguage; with
                // none in use nothing changes.
                string[] usedVarNames = runDataContainer.Variables.Where(v => v.IsInUse).Select(v => v.Name).ToArray();
                if(usedVarNames.Length>0)
                {
                    List<Variable> variablesWithValues = dbmanager.GetVariablesAndValues(usedVarNames, OriginalLanguage);
                    // Removing by name before AddRange keeps one entry per loaded name; names the
                    // database did not return stay as they were.
                    runDataContainer.Variables.RemoveAll(v => variablesWithValues.Exists(vv => vv.Name == v.Name));

                    variablesWithValues.ForEach(v => v.IsInUse = true);
                    runDataContainer.Variables.AddRange(variablesWithValues);

                    // All in-use variables, including ones not returned by the database, are
                    // passed to SelectVariableValues with the package.
                    DOCXVariables.SelectVariableValues(runDataContainer.Variables.Where(v => v.IsInUse).ToList(), DOCXDocument);

                }
            }
        }

        public bool UpdateDefaultVariableValueSet()
        {
            if (runDataContainer != null && runDataContainer.Variables != null)
            {
                // Variables count as selected when SelectedValue is not null, whether or not they
                // are in use.
                List<Variable> selectedVariablesInUse = runDataContainer.Variables.Where(v => v.SelectedValue != null).ToList();
                int? id = dbmanager.GetDocumentDefaultVariableValueSetId(ExistingDocumentId);

                // With no selections and no stored set nothing is written; otherwise the set is
                // built for ExistingDocumentId, reusing the stored id if any, filled with the
                // selections (possibly none) and synchronized.
                if (selectedVariablesInUse.Count == 0 && !id.HasValue)
                {
                    //no values need to be stored
                    return true;
                }
                else
                {
                    DocumentVariableValueSet def = VariableHelper.BuildDocumentDefaultValueSet(ExistingDocumentId, id);

                    VariableHelper.StoreVariableSelectionInSet(selectedVariablesInUse, def);
                    return VariableHelper.SynchronizeVariableValueSetWithDB(def);
                }
            }
            // Also true when no container or variable list exists.
            return true;
        }

        /// <summary>
        /// Saves the container under documentID: rejects a language mismatch, writes id variables
        /// and variable values into the package, then updates the DOCX record when this container
        /// was loaded for the same document, otherwise adds one. Variant assignments, clipboard
        /// HTML, comment timestamps and default variable values are stored afterwards; false means
        /// a mismatch or data too large.
        /// </summary>
        public override bool CreateInDB(int documentID, string originalLanguage)
        {
            OriginalLanguage = originalLanguage;

            // Passing false shows only the plain notification before returning false.
            if (!CompareToDocumentVariableLanguage(false)) {
                return false;
            }

            bool documentIsNew = true;
            // Writes the id variables into the package before it is flushed, so the stored bytes
            // carry them.
            CheckSFVariables(documentID);

            SelectVariablesUsedInDocument();

            // Updating applies only when this container came from the same document and a DOCX
            // record was found.
            if (ExistingDocumentId == documentID && DOCXDocumentID > 0)
            {
                //udpate
                if (!FlushAndUpdateDataInDB(DOCXDocumentID))
                {
                    NotifiyOfficeDataTooLarge();
                    return false;
                }

                documentIsNew = false;
            }
            else
            {
                DOCXDocumentID = dbmanager.AddDOCXDocument(documentID, OriginalFilename, originalLanguage);

                // A non-positive id is reported as data too large and nothing further is stored.
                if (DOCXDocumentID <= 0)
                {
                    NotifiyOfficeDataTooLarge();
                    return false;
                }

                // In stream-based mode a failed flush deletes the record just added, so no empty
                // record stays; path-based mode uses UpdateDataInDB and keeps the record on
                // failure.
                if (InterfaceMode.HasFlag(OfficeMainInterface.Mode.StreamBased))
                {
                    if (!FlushAndUpdateDataInDB(DOCXDocumentID))
                    {
                        dbmanager.DeleteDOCXDocumentByDOCXDocumentId(DOCXDocumentID);
                        NotifiyOfficeDataTooLarge();
                        return false;
                    }
                }
                else
                {
                    if (!UpdateDataInDB())
                    {
                        NotifiyOfficeDataTooLarge();
                        return false;
                    }
                }

                // Original bytes are stored only for new records, and only when they were read
                // earlier and are within the size limit.
                if (_originalData != null && dbmanager.SizeAllowed(_originalData))
                {
                    dbmanager.UpdateDOCXDocumentOriginalBytes(DOCXDocumentID, _originalData);
                }
            }

            // From here the container belongs to documentID, so a later CreateInDB with the same
            // id updates instead of adding.
            existingDocumentId = documentID;

            // Assignments are linked and added for both new and updated records.
            DocumentVariantAssignment.LinkToDatabase(true);
            DocumentVariantAssignment.AddToDatabaseDOCXDocument(DOCXDocumentID);

            // documentIsNew false makes AddClipboardHTMLToDatabase remove previously stored link
            // files first.
            AddClipboardHTMLToDatabase(documentIsNew);
            AddCommentTimestampsToDatabase();
            UpdateDefaultVariableValueSet();

            return true;
        }

        private bool CompareToDocumentVariableLanguage(bool throwOnFalse=false)
        {
            // Passes when either language is null or empty; fails only when both are set and
            // differ, e.g. stored "de" against OriginalLanguage "en".
            if (!string.IsNullOrEmpty(DocumentVariableLanguage) && !string.IsNullOrEmpty(OriginalLanguage))
            {
                if (DocumentVariableLanguage != OriginalLanguage)
                {
                    Console.WriteLine("CompareToDocumentVariableLanguage() failed: document language: {0}, language to be saved: {1}", DocumentVariableLanguage, OriginalLanguage);
                    // On failure the plain notification is always shown, preceded by the Ex
                    // variant when throwOnFalse is true.
                    if (throwOnFalse) { DOCXMainInterface.NotifySavingInPreviousExportedLanguageEx(); }
                    DOCXMainInterface.NotifySavingInPreviousExportedLanguage();
                    return false;
                }
            }
            return true;

        }

        private bool UpdateDataInDB()
        {
            // DOCXDocument is replaced by the package returned from the inherited UpdateDataInDB.
            DOCXDocument = UpdateDataInDB<WordprocessingDocument>(DOCXDocumentID, out bool result);
            return result;
        }

        private void AddClipboardHTMLToDatabase(bool documentIsNew)
        {
            // Nothing is stored without ClipboardHTML, not even removal of old link files.
            if (ClipboardHTML != null)
            {
                dbmanager.UpdateDOCXClipboardHTML(DOCXDocumentID, ClipboardHTML.HTML);
                if (!documentIsNew)
                {
                    dbmanager.RemoveLinkFilesFromDOCXDocument(DOCXDocumentID);
                }

                // Only valid link files are stored, each read whole from disk under its
                // relationship name and file name.
                foreach (DOCXLinkFileInfo docxFile in ClipboardHTML.LinkFiles.Where(file => file.IsValid))
                {
                    // Open the file to read from.
                    using (FileStream strmToRead = File.OpenRead(docxFile.Filepath))
                    {
                        byte[] binData = new byte[strmToRead.Length];

                        strmToRead.Read(binData, 0, binData.Length);

                        dbmanager.AddLinkFileToDOCXDocument(DOCXDocumentID, docxFile.RelationshipName, docxFile.Filename, binData);
                    }
                }
            }
        }

        #region Document Variable Handling

        private void CheckSFVariables(int documentID)
        {
            // Foreign correction clears both id variables and writes none of the others, not even
            // language or database id.
            if (PreventDocumentOverwrite && !AllowDocumentCorrection)
            {
                // foreign correction
                ClearDocumentVariable(SFDocVariableType.DSID);
                ClearDocumentVariable(SFDocVariableType.DSSFID);
            }
            else
            {
                if (PreventDocumentOverwrite && AllowDocumentCorrection)
                {
                    // Poet's Choice
                    // Document ID shall not be overwritten
                    ClearDocumentVariable(SFDocVariableType.DSID);
                }

                // Foreign Correction may set DocumentID only for database update operations.
                SFDocVariableType sfDocVariableType = AllowDocumentCorrection ? SFDocVariableType.DSSFID : SFDocVariableType.DSID;


                // Allow true writes documentID into DSSFID, otherwise into DSID; database id,
                // language and tree group are written in both cases.
                Guid databaseId = dbmanager.GetDatabaseId(false);
                DocumentTree? docTree = dbmanager.GetDocumentTree(documentID);
                Dictionary<SFDocVariableType, object> variableTypesAndValues = new Dictionary<SFDocVariableType, object>()
                {
                    { sfDocVariableType, documentID },
                    { SFDocVariableType.DSDatabaseId, databaseId },
                    { SFDocVariableType.Language, isExport ? ExportLanguage : OriginalLanguage },
                    { SFDocVariableType.DSTreeGroup, (int)(docTree??DocumentTree.OnlySF) }
                };

                Dictionary<SFDocVariableType, DocumentVariable> knownVariables = variableTypesAndValues.ToDictionary
                    (
                      pair => pair.Key,
                      pair => GetDocumentVariable(pair.Key)
                    );

                foreach (KeyValuePair<SFDocVariableType, DocumentVariable> pair in knownVariables)
                {
                    var newValue = variableTypesAndValues[pair.Key];
                    // Null values are skipped and leave any existing variable unchanged; of the
                    // four, only the language string can be null.
                    if(newValue!=null)
                    {
                        string valueString = newValue.ToString();
                        if (pair.Value == null)
                        {
                            AppendNewDocumentVariable(pair.Key, valueString);
                        }
                        else if ((string)pair.Value.Val!= valueString)
                        {
                            // Values are compared as strings, so ids and Guids equal in their
                            // ToString form are not rewritten.
                            pair.Value.Val = valueString;
                        }
                    }
                }
            }
        }

        private DocumentVariable GetDocumentVariable(SFDocVariableType type)
        {
            // Matches a variable whose name equals the enum member name, e.g. Language matches
            // "Language"; with duplicates the first wins, and reading DocumentVariables may create
            // the container element.
            return DocumentVariables.ChildElements.OfType<DocumentVariable>().FirstOrDefault(variable => (string)variable.Name == type.ToString());
        }

        private void ClearDocumentVariable(SFDocVariableType type)
        {
            // Only the first matching variable is removed.
            DocumentVariable var = GetDocumentVariable(type);
            if (var != null)
            {
                var.Remove();
            }
        }

        private void AppendNewDocumentVariable(SFDocVariableType type, string value)
        {
            // Appends without checking for a variable of the same name; CheckSFVariables looks it
            // up first.
            DocumentVariables.AppendChild(new DocumentVariable() { Name = type.ToString(), Val = value });
        }


        #endregion

        public void AssignPictureSetIds(int documentID, Dictionary<string, List<string>> crcsOfMergedImages = null)
        {
            // Without merged-image CRCs the handler keeps whatever it held before.
            if (crcsOfMergedImages != null)
            {
                PictureHandler.CrcsOfMergedImages = crcsOfMergedImages;
            }

            // Passes the document's CRC and picture set data for OriginalLanguage; when this
            // returns true and a path-based DOCX record exists, the package is saved back with
            // UpdateDataInDB.
            if (PictureHandler.AssignPictureSetIds(dbmanager.GetCRCsAndPictureSetIdsByDocument(documentID, OriginalLanguage)))
            {
                if (DOCXDocumentID > 0 && !InterfaceMode.HasFlag(OfficeMainInterface.Mode.StreamBased))
                {
                    UpdateDataInDB();
                }
            }
        }

        /// <summary>
        /// Put the spans the Translation provided into the corresponding runs
        /// </summary>
        public bool GetBackDOCXDocument(Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>> allSpans, BackgroundWorkerWrapper bgwWrapper, DOCXWarnings warnings,
            int existingDocumentId, bool fileNameSet, bool keepFileNameUnchanged, bool suppressMessages, bool canCancelDueToNotFounds, List<Variable> exportVariables)
        {
            // Export state is set first; isExport changes the behavior of GetAllParagraphs and the
            // Language value in CheckSFVariables.
            this.existingDocumentId = existingDocumentId;

            isExport = true;

            suppressMessagesExport = suppressMessages;

            this.bgwWrapper = bgwWrapper;

            // When the base reports no loaded document, the package and variant assignments are
            // loaded from the database now.
            if (noDocument)
            {
                InitFromDb(DOCXDocumentID);
                LinkVariantsFromDatabaseToComments();
            }

            // True when any span of any paragraph carries comment ids;
            // RetrieveExportVariantAssignmentFromUser uses it when there are no variants.
            commentsReferenced = allSpans.SelectMany(pair => pair.Value).SelectMany(pair => pair.Value).FirstOrDefault(span => span.CommentIds.Count > 0) != null;

            // Outside the base language and unless messages are suppressed, missing translations
            // may warn or cancel; a true result ends the export with false, and the module id is
            // passed only in LoadModules mode.
            if (!suppressMessages && exportLanguage != dbmanager.GetBaseLanguageShort() && this.WarnOrCancelDueToNotFounds(allSpans, canCancelDueToNotFounds, ModuleMode == ModuleHandling.LoadModules ? existingDocumentId : 0, out bool cancelled))
            {
                return false;
            }

            // A different export language sets both flags, so CheckSFVariables clears DSID and
            // writes DSSFID.
            if (this.OriginalLanguage != exportLanguage)
            {
                PreventDocumentOverwrite = true;
                AllowDocumentCorrection = true;
            }

            // Variant choice comes before the file name, because it sets AddVariantsToFileName
            // used when building the name.
            if (!RetrieveExportVariantAssignmentFromUser())
            {
                return false;
                //user pressed cancel.
            }

            // A preset name is rebuilt with variants and language when variants are added or the
            // language is not the base language, unless it must stay unchanged; without a preset
            // name the user chooses one, and cancelling returns false.
            if (fileNameSet && (AddVariantsToFileName || ExportLanguage != dbmanager.GetBaseLanguageShort()) && !keepFileNameUnchanged)
            {
                ExportFilePath = Path.Combine(Path.GetDirectoryName(ExportFilePath), GetFileNameWithVariantsAndLanguages());
            }
            else if (!fileNameSet && !RetrieveExportFileNameFromUser())
            {
                return false;
                //user pressed cancel.
            }

            // A locked target file stops the export with an error box before any paragraph is
            // changed.
            if (helper.IsFileLocked(new FileInfo(ExportFilePath)))
            {
                Console.WriteLine("Error opening DocxDocument {0}, Filename {1}", DOCXDocumentID, ExportFilePath);
                MessageBoxImage messageBoxImage = MessageBoxImage.Error;
                FGMessageBox.Show(SharedTextResources.DOCXContainer_msgCannotOpenDocument, SharedTextResources.DOCXContainer_msgCannotOpenDocument_Title,
                    MessageBoxButton.OK, messageBoxImage, MessageBoxResult.OK);
                return false;
            }

            this.bgwWrapper = bgwWrapper;

            // Allowing overwrite also allows correction, so CheckSFVariables writes DSSFID without
            // clearing DSID.
            if (!PreventDocumentOverwrite)
            {
                AllowDocumentCorrection = true;
            }

            // Without a loaded package the paragraph rewriting is skipped, but unused images are
            // still removed and the stream flushed.
            if (DOCXDocument != null)
            {
                // Properties and id variables are updated first, then GetAllParagraphs reparses
                // the package in export mode; its return value is not checked here.
                DOCXVariables.UpdateDOCXProperties(DOCXDocument, exportVariables);
                CheckSFVariables(ExistingDocumentId);
                GetAllParagraphs(warnings);

                // Index mode must be known before comment indexes are built and spans are written.
                useCommentIndexesForExport = UseCommentIndexesAndIgnoreTOC();
                GetCommentIdsWithIndexes();
                // An older record with no stored timestamps gets them on its first export.
                AddCommentTimestampsToDatabaseIfMissing();

                // Progress counts only non-TOC paragraphs, matching the loop below, which skips
                // TOC paragraphs.
                bgwWrapper.CurrentNumberOfRuns = Paragraphs.Count(para => !para.IsTOC);
                bgwWrapper.ReportProgress(true);

                DOCXParagraph previous = null;

                foreach (DOCXParagraph sfPara in Paragraphs)
                {
                    if (sfPara.IsTOC)
                    {
                        continue;
                    }

                    sfPara.RemoveUnknownElements();

                    Wordprocessing.Paragraph para = sfPara.Para;

                    // Paragraphs without TextId get only RemoveUnknownElements and keep the rest
                    // of their content.
                    if (para.TextId != null)
                    {
                        // Spans are matched by DOCXUnique equal to the paragraph's TextId; a
                        // paragraph without matching spans keeps its content.
                        var spansForParagraph = GetSpansForDOCXParagraph(allSpans, para).ToArray();

                        if (spansForParagraph.Count() <= 0)
                        {
                            bgwWrapper.ReportProgress(false);
                            continue;
                        }
                        else
                        {
                            // Outside edit mode a paragraph whose variants are all disabled is
                            // removed entirely, and no progress is reported for it.
                            if (!VariantEditMode && DOCXVariantAssignment.ParagraphIsFullyDisabled(sfPara, DocumentVariantAssignment))
                            {
                                sfPara.Remove();
                                continue;
                            }
                        }

                        // Bookmarks are buffered and then removed; CreateBookmarkElement recreates
                        // them from BookmarkBuffer, tracking open ones in the fresh OpenBookmarks
                        // list.
                        runDataContainer.BookmarkBuffer = sfPara.BufferBookmarks();

                        runDataContainer.OpenBookmarks = new List<int>();

                        sfPara.WhipeBookmarks();

                        runDataContainer.RefBuffer = sfPara.BufferFieldsWhereNecessary();

                        //assignment of indices
                        DOCXParagraph.ReplaceIndexEntriesWithTranslation(allSpans.Where(pair => pair.Key.LinkToDOCXUnique == (string)para.TextId && pair.Key.DOCXIndexEntry < 0), runDataContainer.BookmarkBuffer);

                        //get rid of superfluous Hyperlinks; tags for popups remain
                        para.ChildElements.OfType<Wordprocessing.Hyperlink>().ToList().ForEach(hyperlink => hyperlink.Whipe());

                        //field runs, with known fields, e.g. the one for documentproperties should remain unchanged
                        sfPara.ContentAndFieldRuns.ForEach(run => DOCXFieldInfo.WhipeKnownFieldsBeforeOutput(run));

                        //replace to let RunX information flow
                        List<Wordprocessing.Run> runs2Replace = para.ChildElements.OfType<Wordprocessing.Run>()
                            .Where(r => DOCXRun.RunHasWantedChild(r) &&
                            (!(r.GetFirstChild<Wordprocessing.FieldCode>()!=null && !para.ParagraphIsCaption()) ||
                            (previous!=null && previous.Para.ParagraphIsCaption())))
                            .ToList();

                        var unsupportedObjectsBeforeRemove = sfPara.ContentRuns.SelectMany(r => r.UnsupportedObjects);
                        // Removal order: known pictures, comment elements with their references
                        // buffered in the range processor, unknown children (buffered), then
                        // content runs except anchors.
                        sfPara.RemoveKnownPictureElements();
                        DOCXVariantAssignment.RemoveCommentElements(para, runDataContainer.RangeProcessor.BufferForCommentReferences);
                        sfPara.BufferAndRemoveUnknownChildren();
                        sfPara.RemoveContentRunsExceptAnchors();

                        foreach (var pair in spansForParagraph.SelectMany(p => p.Value))
                        {
                            // Marker ids are unified in every span list of the paragraph before
                            // variant filtering.
                            pair.Value.UnifyMarkerIdsForDOCX();
                        }

                        if (!VariantEditMode)
                        {
                            // Outside edit mode spans of disabled variants are filtered out before
                            // writing.
                            spansForParagraph = DOCXVariantAssignment.FilterSpans(spansForParagraph, DocumentVariantAssignment).ToArray();
                        }

                        sfPara.ReplaceRunsWithTranslation(spansForParagraph, PictureHandler, runDataContainer);

                        sfPara.RecreateHyperlinks(this);

                        // Remembered for the caption check in runs2Replace of the next paragraph.
                        previous = sfPara;
                    }

                    bgwWrapper.ReportProgress(false);
                }

                if (VariantEditMode && Paragraphs.Count > 0)
                {
                    OpenXmlElement dummy = null;
                    // In edit mode one final call, with an empty id list and the last paragraph's
                    // id, inserts any comment range elements still needed.
                    runDataContainer.RangeProcessor.InsertNecessaryCommentRangeElements(new List<String>(), ref dummy, null, Paragraphs.Last().UniqueID, 0);
                }

                if (!VariantEditMode)
                {
                    // Outside edit mode every variant assignment removes its comments from the
                    // comments part.
                    foreach (DOCXVariantAssignment var in DocumentVariantAssignment)
                    {
                        var.RemoveCommentsFromPart();
                    }
                }
            }

            PictureHandler.RemoveUnusedImageParts();

            // Writes the modified package into the stream; it must come after all edits above.
            FlushDocumentIntoStream();

            return true;
        }


        private static IEnumerable<KeyValuePair<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>>> GetSpansForDOCXParagraph(Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>> allSpans, Wordprocessing.Paragraph para)
        {
            // Scans all spans for every paragraph; every tag with a matching DOCXUnique is
            // returned.
            return allSpans.Where(pair => pair.Key.DOCXUnique == (string)para.TextId);
        }

        /// <summary>
        /// Match occurred in xml.
        /// </summary>
        private void LinkVariantsFromDatabaseToComments()
        {
            if (DocumentVariantAssignment.Count > 0)
            {
                // One tagged comment switches matching for every comment to tag mode.
                bool tagsRequired = false;

                foreach (Wordprocessing.Comment comment in Comments)
                {
                    //there cannot exist tagged and untagged Comments, this causes data inconsistency in database
                    if (comment.IsTagged())
                    {
                        tagsRequired = true;
                        break;
                    }
                }

                foreach (Wordprocessing.Comment comment in Comments)
                {
                    //is there already an assignment for the comment id
                    DOCXVariantAssignment ass = DocumentVariantAssignment.FirstOrDefault(ass2 => comment.IsMatchingUnlinkedComment(ass2, tagsRequired));

                    if (ass != null)
                    {
                        ass.LinkToComment(comment);
                    }
                }
            }
        }

        bool RetrieveExportFileNameFromUser()
        {
            string name = GetFileNameWithVariantsAndLanguages();
            return RetrieveExportFileNameFromUser(name);
        }

        private string GetFileNameWithVariantsAndLanguages()
        {
            IEnumerable<string> variantNames;
            // With AddVariantsToFileName, enabled assignments of all documents give distinct
            // variant texts, e.g. A, B, A give A, B; with none enabled a fixed placeholder name is
            // used.
            if (AddVariantsToFileName)
            {
                var enabledVariants = CompleteDocumentVariantAssignment.SelectMany(pair => pair.Value).Where(assignment => assignment.Enable);
                if (enabledVariants.Count() > 0)
                {
                    variantNames = enabledVariants.Select(assignment => assignment.VariantText).Distinct();
                }
                else
                {
                    //Ohne Variantenzuweisungen
                    variantNames = new string[] { "Ohne Varianten" };
                }
            }
            else
            {
                variantNames = new string[] { };
            }

            // The name is built from ExportDocumentName, the variant names and ExportLanguage,
            // then ".docx" is appended.
            string fileName = helper.BuildFileName(ExportDocumentName, variantNames, ExportLanguage);
            fileName = fileName + ".docx";
            return fileName;
        }

        public string RegisterModuleFileNameAndAddVariants(string filename, int moduleId)
        {
            // A module already registered gets the same name back, so each module keeps one file
            // name however often it is requested.
            if (ChildModuleFileNames.ContainsKey(moduleId))
            {
                return ChildModuleFileNames[moduleId];
            }
            else
            {
                int docxDocumentId;
                // Variant ids go into the name only when variants are added and the module's DOCX
                // record has assignments.
                if (AddVariantsToFileName && ChildModuleDocxDocumentIds.ContainsKey(moduleId) && CompleteDocumentVariantAssignment.ContainsKey(docxDocumentId = ChildModuleDocxDocumentIds[moduleId]))
                {
                    string path = Path.GetDirectoryName(filename);
                    string name = Path.GetFileNameWithoutExtension(filename);
                    string extension = Path.GetExtension(filename);

                    //detect variant names
                    var enabledVariants = CompleteDocumentVariantAssignment[docxDocumentId].Where(assignment => assignment.Enable);

                    int[] variantIds;
                    if (enabledVariants.Count() > 0)
                    {
                        variantIds = enabledVariants.Select(assignment => assignment.DatabaseVariantId).ToArray();
                    }
                    else
                    {
                        //Ohne Variantenzuweisungen
                        variantIds = new[] { 0 };
                    }

                    // e.g. mod.docx with enabled variant ids 3 and 8 becomes mod_3_8.docx in the
                    // same folder, or mod_0.docx when none is enabled.
                    filename = Path.Combine(path, name + '_' + String.Join("_", variantIds) + extension);
                }

                ChildModuleFileNames.Add(moduleId, filename);

                return filename;
            }

        }

        private bool RetrieveExportVariantAssignmentFromUser()
        {
            // Modules skip selection and keep their assignments unchanged.
            if (ModuleMode == ModuleHandling.IsModule)
            {
                return true;
            }

            // Disabling all first means only the user's selection ends up enabled.
            CompleteDocumentVariantAssignment.SelectMany(pair => pair.Value).ToList().ForEach(assignment => assignment.Enable = false);

            bool result = true;

            if (CompleteDocumentVariantAssignment.Count > 0)
            {
                //the document has variant assignments

                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new System.Threading.ThreadStart(delegate ()
                {
                    UCVariantExportSelection window;
                    bool editMode;
                    if (!suppressMessagesExport)
                    {
                        // The dialog offers edit mode only while overwriting is still allowed.
                        editMode = !PreventDocumentOverwrite;
                        window = UCVariantExportSelection.ShowDialog(CompleteDocumentVariantAssignment, editMode);
                    }
                    else
                    {
                        window = null;
                    }

                    // With suppressed messages window is null, but short-circuit evaluation keeps
                    // it from being read, and edit mode is taken.
                    if (suppressMessagesExport || window.UserResult)
                    {
                        //user has decided
                        VariantEditMode = suppressMessagesExport || window.EditMode;

                        if (!VariantEditMode)
                        {
                            //selection was done via ui
                            CompleteDocumentVariantAssignment = window.Assignments;
                            AddVariantsToFileName = true;
                            PreventDocumentOverwrite = true;
                        }
                        else
                        {
                            //was edit mode
                            CompleteDocumentVariantAssignment.SelectMany(pair => pair.Value).ToList().ForEach(ass => ass.Enable = true);
                        }
                    }
                    else
                    {
                        result = false;
                    }
                }));
            }
            else
            {
                //there are no variant assignments
                if (!PreventDocumentOverwrite)
                {
                    // Without referenced comments edit mode stays off; with them it is on when
                    // messages are suppressed or the user answers Yes.
                    VariantEditMode = commentsReferenced && (suppressMessagesExport || MessageBoxResult.Yes == FGMessageBox.Show(
                        SharedTextResources.DOCXContainer_DocumentOpenCommentsAswell, SharedTextResources.DOCXContainer_DocumentOpenCommentsAswell_Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.OK));
                    // Overwrite is prevented only when comments exist and edit mode was declined.
                    PreventDocumentOverwrite = commentsReferenced && !VariantEditMode;
                }

                // Assigning an empty dictionary also gives DocumentVariantAssignment an empty
                // list.
                CompleteDocumentVariantAssignment = new Dictionary<int, List<DOCXVariantAssignment>>();
            }

            return result;
        }

        /// <summary>
        /// Creates a Start or End Bookmark OpenXmlElement used for export
        /// </summary>
        public static OpenXmlElement CreateBookmarkElement(bool start, int moveId, DOCXRunDataContainer data, string paragraphId, int translationSetId)
        {
            // moveId is 1-based into data.BookmarkBuffer, so moveId 1 reads the first buffered
            // bookmark.
            int index = moveId - 1;

            if (index < data.BookmarkBuffer.Count)
            {
                var bookmarkData = data.BookmarkBuffer[index];
                int bookmarkId = bookmarkData.Key;

                //bookmark can only be the same as before
                if (data.OpenBookmarks.Contains(bookmarkId))
                {
                    if (start)
                    {
                        //e.g. "Hallo1|2",  "Hallo2|2|1",  "Hallo3|3|2|1"
                        start = false;
                    }
                }
                else
                {
                    if (!start)
                    {
                        //e.g. "Hallo1|||2",  "Hallo3||3||2|1"
                        start = true;
                    }
                }

                // e.g. moveId 2 with buffer [(5, "a"), (7, "b")] and 7 not open gives a
                // BookmarkStart with id 7 named "b", and 7 becomes open; a non-positive id returns
                // null.
                if (bookmarkId > 0)
                {
                    if (start)
                    {
                        data.OpenBookmarks.Add(bookmarkId);

                        return new Wordprocessing.BookmarkStart()
                        {
                            Id = bookmarkId.ToString(),
                            Name = bookmarkData.Value
                        };
                    }
                    else
                    {
                        data.OpenBookmarks.Remove(bookmarkId);

                        return new Wordprocessing.BookmarkEnd() { Id = bookmarkId.ToString() };
                    }
                }
                else
                {
                    return null;
                }
            }
            else
            {
                // A moveId beyond the buffer is logged and returns null instead of throwing.
                Console.WriteLine("Could not create Bookmark{2} for translation {1} in paragraph {0}: There are more bookmarks in Word than referenced in translation unit", paragraphId, translationSetId, start ? "start" : "end");
                return null;
            }
        }

        private void RemoveRunsExceptOne(ref Wordprocessing.Paragraph para, int index)
        {
            // Only runs with a wanted child are considered and removed; others stay, and an index
            // outside the list removes all considered runs.
            List<Wordprocessing.Run> runsAll =
                    para.ChildElements.OfType<Wordprocessing.Run>().Where(r => DOCXRun.RunHasWantedChild(r)).ToList();

            for (int i = 0; i < runsAll.Count; i++)
            {
                if (i != index)
                    para.RemoveChild(runsAll[i]);
            }
        }

        private HexBinaryValue GetNextTextId()
        {
            // Returns the incremented counter plus autoIdBase in uppercase hex, e.g. the tenth
            // call after a reset gives "A".
            return new HexBinaryValue((autoIdBase + ++currentAutoId).ToString("X"));
        }

        public static bool OpenOriginalDocument(int docxDocumentId)
        {
            // A bare container is created only for its dbmanager and helper.
            var container = new DOCXContainer();

            string originalFilename;
            byte[] originalData;
            // Requires exactly one result from the database and non-null bytes; otherwise it logs
            // and returns false.
            if (container.dbmanager.GetDOCXDocumentOriginalData(docxDocumentId, out originalFilename, out originalData) != 1)
            {
                Console.WriteLine("Fehler bei DOCXContainer.OpenOriginalDocument(): Word-Dokument nicht in Datenbank gefunden (id = {0})", docxDocumentId);
                return false;
            }
            else if (originalData == null)
            {
                Console.WriteLine("Fehler bei DOCXContainer.OpenOriginalDocument(): 'content' ist LEER (docxDocumentId = {0})", docxDocumentId);
                return false;
            }

            string tempFile = Path.Combine(container.helper.GetTempFolderName(), Path.GetFileName(originalFilename));
            try
            {
                // FileMode.Create overwrites a temp file of the same name; write failures return
                // false.
                using (var fs = new FileStream(tempFile, FileMode.Create, FileAccess.ReadWrite))
                {
                    fs.Write(originalData, 0, originalData.Length);
                }
            }
            catch (IOException ex)
            {
                Console.WriteLine("Fehler bei DOCXContainer.OpenOriginalDocument():\r\n{0}\r\n\r\n", ex);
                return false;
            }
            // Opens the file with the program associated with its type through the shell.
            System.Diagnostics.Process.Start(tempFile);
            return true;
        }

        public static bool MoveToParagraphSibling(HowToMoveToSibling options, ref OpenXmlElement element)
        {
            // Flags are tested bitwise, so several may be combined.
            bool forward = (options & HowToMoveToSibling.Forward) == HowToMoveToSibling.Forward;
            bool findCommentEle = (options & HowToMoveToSibling.FindCommentElements) == HowToMoveToSibling.FindCommentElements;
            bool findBookmarkEle = (options & HowToMoveToSibling.FindBookmarkElements) == HowToMoveToSibling.FindBookmarkElements;

            if (!findCommentEle && !findBookmarkEle)
                findCommentEle = findBookmarkEle = true;

            // element is updated even when false is returned, so the caller sees where the walk
            // stopped.
            element = forward ? element.NextSibling() : element.PreviousSibling();

            // True while the walk may continue: false with no sibling, on a Paragraph, or on a
            // closing boundary in the direction of travel (CommentRangeEnd or BookmarkEnd forward,
            // their starts backward).
            return
                element != null &&
                !(element is Wordprocessing.Paragraph) &&
                !(forward && findCommentEle && element is Wordprocessing.CommentRangeEnd) &&
                !(!forward && findCommentEle && element is Wordprocessing.CommentRangeStart) &&
                !(forward && findBookmarkEle && element is Wordprocessing.BookmarkEnd) &&
                !(!forward && findBookmarkEle && element is Wordprocessing.BookmarkStart);
        }

        public void MarkUnchangedParagraphsOfNewerContainer(DOCXContainer newerContainer)
        {
            // Replaces this container's Paragraphs with the simple parse, keyed by TextId.
            this.GetAllParagraphsSimple();

            var ownUniques = _paragaphs.Select(para => para.UniqueID).ToArray();

            var sameUniques = _paragaphs.Select(para => para.UniqueID).Distinct().ToArray();

            // Duplicate TextIds among this container's paragraphs make ToDictionary throw.
            var otherUniques = _paragaphs.ToDictionary(para => para.UniqueID);

            foreach (DOCXParagraph para in newerContainer._paragaphs)
            {
                //an element must have been equal in both directions of switching the parameters
                para.MarkedAsUnchanged = otherUniques.ContainsKey(para.UniqueID)
                    && new OpenXmlElementComparer(para.Para, otherUniques[para.UniqueID].Para).AreEqual() &&
                    para.Para.DebugChildren() == otherUniques[para.UniqueID].Para.DebugChildren()
                     ;
            }
        }

        public static string UriConcat(params string[] uriSegments)
        {
            // Joins with single slashes without trimming, e.g. ("a", "b/", "c") gives "a/b//c".
            return string.Join("/", uriSegments);
        }

        public bool AddImagesToDatabase()
        {
            bool result = false;

            // Runs synchronously on the application dispatcher; the picture handler is created
            // there on first access.
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate ()
            {
                result = PictureHandler.AddImagesToDatabase();

            }));

            return result;
        }

        public void CheckVariableBookmarks(out int maxBookmarkId, out SFDocVariableType[] missingVariableBookmarks)
        {
            maxBookmarkId = 0;
            List<SFDocVariableType> varBookmarks = new List<SFDocVariableType>();
            foreach (BookmarkStart bookmarkStart in DOCXDocument.ContentControls<BookmarkStart>(false))
            {
                // Only numeric ids count toward the maximum, which stays 0 when there are none.
                if (bookmarkStart.Id != null && int.TryParse(bookmarkStart.Id.Value, out int bookmarkId))
                {
                    maxBookmarkId = Math.Max(maxBookmarkId, bookmarkId);
                }
                // Enum.TryParse is case-sensitive here and also accepts numeric names.
                if (Enum.TryParse((string)bookmarkStart.Name, out SFDocVariableType t))
                {
                    varBookmarks.Add(t);
                }
            }

            // Lists members of DOCXRunDataContainer.VariableBookmarks that have no bookmark of
            // that name.
            missingVariableBookmarks = DOCXRunDataContainer.VariableBookmarks.Except(varBookmarks).ToArray();
        }

        /// <summary>
        /// Map from 1-based comment index to Word comment id, rebuilt by GetCommentIdsWithIndexes.
        /// </summary>
        Dictionary<int, string> commentIndexesAndIds;

        /// <summary>
        /// Copied from UseCommentIndexesAndIgnoreTOC during export; false until then.
        /// </summary>
        bool useCommentIndexesForExport;

        List<Variable> variables;

        /// <summary>
        /// Set by GetBackDOCXDocument; when true, dialogs are skipped and variant edit mode is
        /// taken.
        /// </summary>
        bool suppressMessagesExport;

        DOCXMainInterface parentInterface;

        Dictionary<string, string> styleNamesParagraphToCharacter;

        bool commentsReferenced;

        Dictionary<int, List<DOCXVariantAssignment>> _completeDocumentVariantAssignment = null;

        DocumentFormat.OpenXml.Wordprocessing.DocumentVariables _variables = null;
        Wordprocessing.Settings _settings = null;

        Dictionary<int, int> ChildModuleDocxDocumentIds;

        #region Correction Spans

        public List<KeyValuePair<int, List<SFSpan>>> GetSpansForCorrection()
        {
            // Distinct uses KeyValuePair equality, so runs sharing the same key and the same list
            // instance collapse to one entry.
            return Paragraphs.SelectMany(para => para.ContentRuns).Where(run => run.CorrectionSpans.Value != null).Select(run => run.CorrectionSpans).Distinct().ToList();
        }

        #endregion

        #region Correction Validation

        internal List<List<CorrectionValidationError>> GetCorrectionValidationErrors()
        {
            List<List<CorrectionValidationError>> result = new List<List<CorrectionValidationError>>();

            // Output paragraphs and those recorded by SetModuleErrorParagraph are each checked
            // once.
            foreach (DOCXParagraph paragraph in Paragraphs.Concat(_moduleErrorParagaphs).Distinct())
            {
                foreach (List<SFSpan> errorSpans in paragraph.ContentRuns.Where(run => run.HasCorrectionError).Select(run => run.ParagraphErrorSpans).Distinct())
                {
                    // Each distinct error span list's text is passed to runDataContainer before
                    // the paragraph's errors are fetched.
                    runDataContainer.SetCorrectionValidationErrorParagraphText(paragraph, errorSpans.GetText());
                }
                if (runDataContainer.GetCorrectionValidationErrors(paragraph, out List<CorrectionValidationError> paragraphErrors))
                {
                    result.Add(paragraphErrors);
                }
            }

            return result;
        }

        public bool SkipOutput(DOCXRun run)
        {
            // With no validation errors nothing is skipped; with errors only affected runs are
            // output.
            return HasCorrectionValidationErrors && !runDataContainer.IsAffectedByError(run);
        }

        public bool IsAffectedByError(DOCXRun run)
        {
            // Both IsAffectedByError overloads return false whenever there are no validation
            // errors at all.
            return HasCorrectionValidationErrors && runDataContainer.IsAffectedByError(run);
        }

        public bool IsAffectedByError(DOCXParagraph paragraph)
        {
            return HasCorrectionValidationErrors && runDataContainer.IsAffectedByError(paragraph);
        }

        #endregion

        /// <param name="styleName">English style name expected</param>
        /// <returns>Latent style's name or null if style is not latent</returns>
        internal string GetLatentStyleName(string styleName)
        {
            if (styleName != null && StyleConverter.LatentStyleLinks.TryGetValue(styleName, out string result))
                return result;
            return null;
        }

        internal bool StyleHasNumbering(string styleName)
        {
            // Uses the field directly, so ConvertStyleDefinitions must have run.
            return styleName != null && styleConverter.StyleNamesWithNumbering.Contains(styleName);
        }

        internal string GetWordCommentIdForVariant(SFParagraphTag paragraphTag)
        {
            string id = paragraphTag.DOCXCommentId;
            // Null is returned when the tag has no comment id or no assignment list exists.
            if (!string.IsNullOrEmpty(id))
            {
                if (DocumentVariantAssignment != null)
                {
                    return DocumentVariantAssignment.GetWordCommentIdForVariant(id);
                }
            }

            return null;
        }

        internal void SetModuleErrorParagraph(DOCXParagraph currentParagraph)
        {
            if (!_moduleErrorParagaphs.Contains(currentParagraph))
            {
                // A paragraph is added at most once, and GetCorrectionValidationErrors then checks
                // it too.
                _moduleErrorParagaphs.Add(currentParagraph);
            }
        }

        internal List<string> GetCommentIndexes(List<string> CommentIds)
        {
            // Requires BufferedCommentIdsOfVariants to be set; variant comment ids are removed
            // first.
            List<string> commentIdsExceptVariants = CommentIds.Except(BufferedCommentIdsOfVariants).ToList();

            if (commentIdsExceptVariants.Count == 0)
            {
                return commentIdsExceptVariants;
            }

            // e.g. ids "5" and "12" with map {1: "5", 2: "12"} give "1" and "2"; order follows the
            // map, not the input, and ids without an index are dropped.
            return commentIndexesAndIds.Where(pair => commentIdsExceptVariants.Contains(pair.Value)).Select(pair => pair.Key.ToString()).ToList();
        }
    }
}
