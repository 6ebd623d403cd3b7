/*
 * Imports a DOCX file into tagged inline runs and XAML, and exports edited XAML back into a DOCX
 * package, including one package per child module. Import has two steps: the background step
 * builds a DOCXContainer, indexes its paragraphs by unique ID, splits each paragraph's runs into
 * tagged pieces, validates and stores them, then builds the XAML. The foreground step turns that
 * XAML into a RadDocument, adjusts images and ranges, raises ImportFinished and returns the
 * document or the XAML string. Export uses the second constructor with an existing container and
 * validator, and PrepareNextChildModuleExport chains child interfaces that share one queue of
 * module IDs.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.FormatProviders;
using Telerik.Windows.Documents.Spreadsheet.Model;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Documents.FormatProviders.Xaml;

namespace SingleFeeder
{
    public class DOCXMainInterface : OfficeMainInterface
    {
        #region fields and properties

        public DOCXWarnings warningsSave;
        /// <summary>
        /// Set only by the import constructor and passed unchanged to the DOCXContainer built in
        /// step 1.
        /// </summary>
        string overrideOriginalFilePath;

        static IDatabaseCommands _dbmanager = null;
        /// <summary>
        /// Resolved through SF_Resolver.ResolveOnce on every access into the shared static field;
        /// in this class it is read only by the static notification methods.
        /// </summary>
        private static IDatabaseCommands DbManager
        {
            get
            {
                SF_Resolver.ResolveOnce(ref _dbmanager);
                return _dbmanager;
            }
        }


        /// <summary>
        /// Filled once by the first module-loading export and consumed from the front by
        /// PrepareNextChildModuleExport; each child interface receives this same list instance, so
        /// the whole chain drains one queue.
        /// </summary>
        List<int> childModuleIds;
        /// <summary>
        /// Copied from the container after the first successful export and handed to every child
        /// interface, so children resolve module file paths from the same map.
        /// </summary>
        Dictionary<int, string> childModuleFileNames;

        /// <summary>
        /// Raised at the end of ImportStep2InForegroundThread, before the requested result type is
        /// produced.
        /// </summary>
        public event EventHandler<ImportFinishedEventArgs<DOCXContainer>> ImportFinished;


        /// <summary>
        /// Holds the import source path and is replaced by the container's export path after a
        /// successful export.
        /// </summary>
        public string FileName { get; private set; }

        public Dictionary<SFParagraphTag, string> ExistingParaXaml { get; private set; }

        /// <summary>
        /// For validation and export - contains import results
        /// </summary>
        public DOCXContainer DocxContainer { get; private set; }

        /// <summary>
        /// Delegates to the container, so it needs DocxContainer, which is set by import step 1 or
        /// by the export constructor.
        /// </summary>
        public bool HasCorrectionValidationErrors
        {
            get
            {
                return DocxContainer.HasCorrectionValidationErrors;
            }
        }

        /// <summary>
        /// Both are set only by PrepareNextChildModuleExport; ParentInterface points at the root of
        /// the chain, not at the immediate parent.
        /// </summary>
        public bool IsChildModule { get; private set; }
        public DOCXMainInterface ParentInterface { get; private set; }

        #endregion fields and properties

        // Import:
        // 1) Open docx and extract document, style and hyperlink parts to strings
        // 2) Extract spell checker data on complete text to SFLanguage fields (determines structure sizes by reading of c headers)
        // 3) a) word on word: Extract styles and word and its properties
        //    b) paragraph on paragraph: Extract styles and paragraph text
        //    c) OR Sentence on Sentence
        // 4) Store complete style (with all DOCX attributes) in StyleTable, set corresponding ID on paragraph.
        // 5) Determine text, text fragment or word that is linked to a hyperlink URL
        // 6) If word on word then attach word properties and link to hyperlink URL or go back to 3) if current word is hyperlink

        Dictionary<string, DOCXParagraph> docxParagraphs = new Dictionary<string, DOCXParagraph>();

        #region constructors

        /// <summary>
        /// Constructor used solely for import
        /// </summary>
        public DOCXMainInterface(string fileName, string languageShort, XamlFormatProvider xamlFormatProvider, BackgroundWorkerWrapper bgWraper, int existingDocumentId = 0,
            DocumentTree existingDocumentTree = DocumentTree.Document, string overrideOriginalFilePath = null, Mode docxMode = default(OfficeMainInterface.Mode),
            CorrectionsBehavior correctionsBehavior = CorrectionsBehavior.NotApplicable, Boolean IMPORT = true)
            : base(xamlFormatProvider)
        {
            // Only records the settings; the package is first opened in
            // ImportStep1InBackgroundThread.
            interfaceMode = docxMode;
            this.correctionsBehavior = correctionsBehavior;

            FileName = fileName;
            originalLanguageShort = languageShort;
            bgwWrapper = bgWraper;

            this.existingDocumentId = existingDocumentId;
            this.existingDocumentTree = existingDocumentTree;
            this.overrideOriginalFilePath = overrideOriginalFilePath;
        }

        #endregion constructors

        #region actions

        // ImportStep1InBackgroundThread -> OpenXmlPackage -> Word to SF Paragraph -> ... -> Word to SF Paragraph -> Convert and Validate Paragraphs ->
        // ValidateAndAddXamlFromElements for each paragraph -> CorrectionValidationError(s)

        public Boolean ImportStep1InBackgroundThread(DOCXWarnings warnings)
        {
            Console.WriteLine("ImportStep1InBackgroundThread()");
            long mem1 = GC.GetTotalMemory(forceFullCollection: true);
            // Loaded before the container is built and handed to it as its known variables.
            List<Variable> existingVariables = dbManager.GetAllVariables();

            // Building the container does the parsing; its Result property reports whether that
            // succeeded.
            DocxContainer = new DOCXContainer(
                parentInterface: this,
                filePath: FileName,
                originalLanguage: originalLanguageShort,
                existingDocumentId: existingDocumentId,
                overrideOriginalFilePath: overrideOriginalFilePath,
                docxMode: interfaceMode,
                correctionBehavior: correctionsBehavior,
                bgwWrapper: bgwWrapper,
                warnings: warnings,
                variables: existingVariables);

            DocxContainer.ApplyClipboardHTML();

            // On failure nothing has been indexed yet and no XAML builder is created.
            if (!DocxContainer.Result)
            {
                return false;
            }

            
            // Images go to the database only in the two add-in save modes, and a failed image
            // store aborts the import.
            if (SaveSentencesAddIn || SaveCorrectionsAddIn)
            {
                if (!DocxContainer.AddImagesToDatabase())
                {
                    return false;
                }
            }

            bgwWrapper.ReportProgress(true, false);
            // Clearing first keeps a repeated call from duplicating entries; Dictionary.Add throws
            // ArgumentException if two paragraphs share a UniqueID.
            docxParagraphs.Clear();
            DocxContainer.Paragraphs.ForEach((p) => docxParagraphs.Add(p.UniqueID, p));

            long mem2 = GC.GetTotalMemory(forceFullCollection: true);

            // No paragraphs means step 1 reports failure before any conversion.
            if (docxParagraphs.Count == 0)
            {
                return false;
            }

            // A fresh builder for this import; step 2 requires it to be non-null and clears it
            // after converting its text.
            sbXaml = new StringBuilder();

            if (SaveCorrectionsAddIn)
            {
                // Gathered for the existing document and language before any run is converted.
                CollectAllowedCorrectionTranslationIds();
            }

            ConvertAndValidateRuns(warnings);

            // A corrections save stops after validation: no XAML is built and the results stay in
            // the container for GetCorrectionValidationErrors.
            if (SaveCorrectionsAddIn)
            {
                return true;
            }
            if (interfaceMode.HasFlag(Mode.AddIn))
            {
                bgwWrapper.ReportProgress(true, false);
            }

            // ApplyParagraphStyling is passed as a callback so each paragraph built from a tag
            // gets its style from the indexed DOCX paragraph.
            BuildXamlAndDoAddInSave(ApplyParagraphStyling);

            return true;
        }

        /// <summary>
        /// Splits each non-TOC paragraph into pieces, each with its own SFParagraphTag. A piece
        /// ends at the paragraph end or where the next run's comment ID or index entry ID differs,
        /// and each finished piece is validated and stored under its tag. Both result dictionaries
        /// are replaced on every call.
        /// </summary>
        void ConvertAndValidateRuns(DOCXWarnings warnings)
        {
            inlinesImport = new Dictionary<SFParagraphTag, List<SFInline>>();
            correctionSegmentationConflicts = new Dictionary<SFParagraphTag, Dictionary<int, SpanSegmentationConflict>>();

            foreach (var para in docxParagraphs.Select(p => p.Value))
            {
                if (para.IsTOC)
                {
                    // TOCs are processed separately
                    continue;
                }

                // Bookmarks and fields are buffered once per paragraph and handed to the
                // formatting of each of its runs.
                var bufferedBookmarks = para.BufferBookmarks();
                List<KeyValuePair<Int32, DOCXFieldInfoBuffer>> refBuffer = para.BufferFieldsWhereNecessary();
                var inlines = new List<SFInline>();
                var paraRuns = para.ContentRuns;

                List<int> indexRuns = new List<int>();

                foreach (var run in para.ContentAndFieldRuns)
                {
                    // Done for every content and field run before the loop below walks paraRuns.
                    run.AddIndexEntryTextRuns(paraRuns, indexRuns);
                }

                // Carried by ref across all spans of one paragraph and reset to -1 for the next.
                var currentXRefId = -1;
                int i = 0;

                int part = 0;
                var tag = NewParagraphTag(para);

                bool newPara = true;
                string lastCommentId = null;
                bool suppressed = false;

                // Suppressed paragraphs still get tags and part numbers, but their collected
                // inlines are discarded at each piece end.
                if (SaveCorrectionsAddIn && DocxContainer.IsAffectedByError(para))
                {
                    // if we are saving corrections and the current paragraph is affected by an error, we suppress the content
                    suppressed = true;
                }

                foreach (var run in paraRuns)
                {
                    Int32? indexEntryId = run.IndexEntryId;

                    // TOC runs only advance i, which tracks the position in paraRuns so the
                    // look-ahead below finds the right next run; they skip the piece-end check and
                    // leave lastCommentId unchanged.
                    if (run.IsTOC)
                    {
                        i++;
                        continue;
                    }

                    // Runs once per paragraph, on its first non-TOC run; later pieces get their
                    // comment ID when their tag is created at the end of the previous piece.
                    if (newPara)
                    {
                        lastCommentId = tag.DOCXCommentId = run.CommentIdIfEnabled;
                        newPara = false;
                    }

                    if (run.ImageInline == null)
                    {
                        List<SFSpan> spans = run.GetSpans();

                        if (!suppressed && spans.Count > 0)
                        {
                            run.TransformBookmarks(bufferedBookmarks);
                            // AddRange enumerates the filter at once, so FormatSFSpan runs here
                            // for each span in order, and only spans for which it returns true are
                            // kept.
                            inlines.AddRange(spans.Where(sfSpan => run.FormatSFSpan(sfSpan, DocxContainer.StyleConverter, refBuffer, ref currentXRefId, warnings)));
                        }
                    }
                    else
                    {
                        if (SaveSentencesAddIn || SaveCorrectionsAddIn)
                        {
                            // In the add-in save modes an image becomes an inline of the current
                            // piece; with a correction translation set ID above zero the run's
                            // spans are used instead of the image.
                            if (SaveCorrectionsAddIn && (run.CorrectionTranslationSetId > 0))
                            {
                                inlines.AddRange(run.GetSpans());
                            }
                            else
                            {
                                run.TransformAndCommentIdsOfImage();
                                inlines.Add(run.ImageInline);
                            }
                        }
                        else
                        {
                            // Outside the add-in save modes, the text gathered so far is stored
                            // under the current tag before the image, which keeps text and image
                            // in document order.
                            ValidateAndStoreInlines(tag, ref inlines);
                            StoreInline(tag, run.ImageInline);
                        }
                    }

                    // ElementAtOrDefault returns null past the last run, which marks the paragraph
                    // end.
                    DOCXRun nextRun = paraRuns.ElementAtOrDefault(++i);

                    bool paraFinished = nextRun == null;

                    string nextCommentId = !paraFinished ? nextRun.CommentIdIfEnabled : null;
                    Int32? nextIndexEntryId = !paraFinished ? nextRun.IndexEntryId : null;

                    // Both tests compare values: two null comment IDs or two empty index entry IDs
                    // count as unchanged.
                    bool commentChanged = nextCommentId != lastCommentId;
                    bool indexEntryChanged = nextIndexEntryId != indexEntryId;

                    paraFinished = paraFinished || commentChanged || indexEntryChanged;

                    if (paraFinished)
                    {
                        // The part number stays 0 only for a first piece that does not end at a
                        // comment change before another run. Example: four runs with a comment
                        // change after the second give pieces numbered 1 and 2; a paragraph with
                        // no change keeps part 0.
                        if (!(part <= 0 && !(nextRun != null && commentChanged)))
                        {
                            part++;
                        }

                        if (!indexEntryId.HasValue)
                        {
                            tag.DOCXPart = part;
                        }
                        else
                        {
                            // Index entry pieces are detached from the paragraph's unique ID, keep
                            // it only as a link, and carry the entry ID instead of a part number.
                            tag.DOCXPart = 0;
                            tag.DOCXUnique = null;
                            tag.LinkToDOCXUnique = para.UniqueID;
                            tag.DOCXIndexEntry = indexEntryId.Value;
                        }
                        if (!suppressed)
                        {
                            // The text is taken before the call, which receives the list by ref.
                            var text = inlines.ToSpanList().GetText();
                            if (!ValidateAndStoreInlines(tag, ref inlines))
                            {
                                // Only a failed validation records segmentation conflicts, and
                                // only those of the piece just validated.
                                CollectSegmentationValidationErrors(para, tag, text);
                            }
                        }
                        else
                        {
                            inlines.Clear();
                        }
                        if (nextRun != null)
                        {
                            // The last piece of a paragraph creates no new tag.
                            tag = NewParagraphTag(para);
                            tag.DOCXCommentId = nextCommentId;
                        }
                    }
                    lastCommentId = nextCommentId;
                }

                bgwWrapper.ReportProgress(false, false);
            }
        }

        void CollectAllowedCorrectionTranslationIds()
        {
           Validator.SpanSegmentation.CollectAllowedCorrectionTranslationIds(existingDocumentId, originalLanguageShort);
        }

        void CollectSegmentationValidationErrors(DOCXParagraph para, SFParagraphTag tag, string paraText)
        {
            // Records against para only the conflicts of tag, the piece whose validation just
            // failed.
            foreach (KeyValuePair<int, SpanSegmentationConflict> innerKvp in correctionSegmentationConflicts[tag])
            {
                foreach (var error in SpanSegmentation.GetConflictDescriptions(innerKvp.Value))
                {
                    DocxContainer.RunDataContainer.SetSegmentationValidationError(para, error, innerKvp.Value, innerKvp.Key);
                    // The same paragraph text is stored again for each recorded error.
                    DocxContainer.RunDataContainer.SetCorrectionValidationErrorParagraphText(para, paraText);                        
                }
            }
        }        

        static SFParagraphTag NewParagraphTag(DOCXParagraph para)
        {
            // Every piece starts with its paragraph's unique ID and comment text ID; index entry
            // pieces later clear the unique ID.
            return new SFParagraphTag { DOCXUnique = para.UniqueID, DOCXCommentTextId = para.CommentTextID };
        }



        public void ApplyParagraphStyling(SFParagraphTag paragraphTag, SFParagraph sfPara)
        {
            // Tags without a unique ID, such as index entry pieces, get no style name; otherwise
            // an ID missing from docxParagraphs throws KeyNotFoundException.
            sfPara.StyleName = paragraphTag.DOCXUnique == null ? null : docxParagraphs[paragraphTag.DOCXUnique].StyleID;
            // Latent style name and numbering are both derived from the style name just set,
            // including when it is null.
            paragraphTag.LatentStyleName = DocxContainer.GetLatentStyleName(sfPara.StyleName);
            paragraphTag.IsNumberedHeading = DocxContainer.StyleHasNumbering(sfPara.StyleName);
        }

        /// <summary>
        /// Only RadDocument and String are supported for T; any other type still runs the
        /// conversion, image handling and event, then returns the default value.
        /// </summary>
        public T ImportStep2InForegroundThread<T>()
        {
            // Without a completed step 1 the default value is returned and nothing is converted.
            if (!(IsImport && DocxContainer != null && docxParagraphs != null && sbXaml != null))
            {
                return default(T);
            }

            // Segmentation is skipped only in add-in mode with sentence segmentation; the same
            // condition guards the post-processing block below.
            bool doSegmentation = !interfaceMode.HasFlag(Mode.AddIn) || !SegmentationBySentence;

            RadDocument rdoc;
            string sbxml = sbXaml.ToString();

            // The XAML text is passed by ref, so sbxml holds the converted text afterwards, which
            // is what the String result returns.
            ConvertXaml(doSegmentation, DocxContainer.StylesheetTelerik, out rdoc, ref sbxml);

            // The builder's text is released once converted, so a second call on the same data
            // returns the default value from the guard.
            sbXaml.Clear();

            if (!interfaceMode.HasFlag(Mode.AddIn) || !SegmentationBySentence)
            {
                // float images
                var floatingImages = rdoc.EnumerateChildrenOfType<ImageInline>().Where(ii => (new SFImageInlineTag(ii.Tag)).Floating);

                // The query is copied to a list first because each image is moved out of its
                // parent's child collection inside the loop.
                foreach (var img in floatingImages.ToList())
                {
                    var imgBlock = new FloatingImageBlock();
                    // The block is inserted right after the image before the image is removed, so
                    // it takes the image's place in the parent.
                    img.Parent.Children.AddAfter(img, imgBlock);
                    img.Parent.Children.Remove(img);
                    imgBlock.ImageInline = img;
                }

                DocumentSegmentation.RestoreVariantRanges(rdoc, DocxContainer);
                DocumentSegmentation.RestoreHyperlinkRanges(rdoc);

                // highlight white spans with gray background
                var whiteSpans = rdoc.EnumerateChildrenOfType<Span>().Where(span => (span.ForeColor == Colors.White) || ((span.Style != null) &&
                    (span.Style.SpanProperties != null) && (span.Style.SpanProperties.ForeColor == Colors.White)) || 
                    ((span.Parent is Paragraph) && ((span.Parent as Paragraph).Style != null) && ((span.Parent as Paragraph).Style.SpanProperties != null) &&
                    ((span.Parent as Paragraph).Style.SpanProperties.ForeColor == Colors.White))).ToList();

                foreach (var ws in whiteSpans)
                {
                    var para = ws.Parent as Paragraph;
                    // The whole parent paragraph, not only the span, gets a light gray background.
                    para.Background = Colors.LightGray;
                }
            }

            if (!interfaceMode.HasFlag(Mode.AddIn))
            {
                // Outside add-in mode, images are replaced with their versions for the original
                // language.
                new SFImageManager().ReplaceImagesInXamlWithImagesInLanguage(rdoc, originalLanguageShort);
            }

            if (ImportFinished != null)
            {
                ImportFinished(this, new ImportFinishedEventArgs<DOCXContainer>
                {
                    Container = DocxContainer,
                    DocumentName = Path.GetFileNameWithoutExtension(FileName),
                    RadDocument = rdoc
                });
            }

            Type T_type = typeof(T);

            if (T_type == typeof(RadDocument))
            {
                return (T)Convert.ChangeType(rdoc, T_type);
            }

            if (T_type == typeof(String))
            {
                // The validator receives the converted XAML only when a string is requested.
                Validator.XAML = sbxml;
                return (T)Convert.ChangeType(sbxml, T_type);
            }

            return default(T);
        }

        #endregion actions

        #region constructors for export

        /// <summary>
        /// Constructor used solely for export
        /// </summary>
        public DOCXMainInterface(string documentName, int documentId, DocumentTree existingDocumentTree, string languageShort, DOCXContainer docxContainer,
            XamlValidator validator, BackgroundWorkerWrapper bgWorker, bool EXPORT = true)
            : base(documentId, existingDocumentTree, languageShort)
        {
            try
            {
                // Checked before any field is set; an ArgumentException from it is rethrown as
                // DOCXException.
                SFImageInline.GetSharedPictureDirectory();
            }
            catch (ArgumentException e)
            {
                throw new DOCXException(e.Message);
            }

            // The passed container is changed in place: its export language and document name are
            // set here.
            DocxContainer = docxContainer;

            DocxContainer.ExportLanguage = languageShort;
            DocxContainer.ExportDocumentName = documentName;
            _validator = validator;
            bgwWrapper = bgWorker;
        }

        #endregion constructors for export

        #region actions for export

        // Export:
        // 1) Validate paragraphs. Stop in case of errors.
        // 2) Inject or replace t, hlink, and bookmarkStart/bookmarkEnd in respective format parts.
        // 3) Check paragraph hashes or comment IDs and stop and message in case of errors.
        // 4) Reload known styles from docx document part
        // 5) Re-transform browser XAML into OpenXML structure and reconstruct document layout
        // 6) Check if ident comments and new comments with same ID apply and update comments portion
        // 7) Check if ident images and new images apply and replace images part with new images / update image parts in document part
        // 8) Put together OpenXML blocks into a document
        // 9) Create new zip OpenXML document with old relationship parts and signature parts but new document part
        // 10) Save zip OpenXML package

        public Boolean Export(bool fileNameAlreadySet = false, bool keepFileNameUnchanged = false, bool suppressMessages = false, bool canCancelDueToNotFounds = false, 
            bool alwaysAskForVariableValue = false, List<Variable> valuesKnown = null)
        {
            // Only interfaces built with the export constructor can export; all other paths return
            // false.
            if (IsExport)
            {
                // The user is asked for variable values unless messages are suppressed, which
                // alwaysAskForVariableValue overrides; a cancel stops the export.
                if (!suppressMessages || alwaysAskForVariableValue)
                {
                    List<Variable> variablesToQuery = valuesKnown;

                    if (!GetExportVariableValuesFromUser(variablesToQuery))
                    {
                        return false;
                    }
                }

                // Only a module-loading export whose queue has not been filled fetches the child
                // IDs; children receive the parent's list, so they never fetch again, and Distinct
                // drops duplicate IDs.
                bool collectingModuleIds = DocxContainer.ModuleMode == ModuleHandling.LoadModules && childModuleIds == null;

                if (collectingModuleIds)
                {
                    childModuleIds = dbManager.GetChildDocumentIds(existingDocumentId).Distinct().ToList();
                }

                AutoTranslate(collectingModuleIds);

                DOCXWarnings warnings = new DOCXWarnings();

                // An empty validation result ends the export with false.
                Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>> retransformedSpansWithTags = Validator.ValidateXamlAndGetSpans(DocxContainer.ExportLanguage, bgwWrapper, DocumentType.DOCX, false);

                if (retransformedSpansWithTags.Count > 0)
                {

                    // The document is rebuilt from the validated spans; on failure nothing is
                    // saved and false is returned.
                    if (DocxContainer.GetBackDOCXDocument(retransformedSpansWithTags, bgwWrapper, warnings, existingDocumentId,
                       fileNameAlreadySet, keepFileNameUnchanged, suppressMessages, canCancelDueToNotFounds, exportVariables))
                    {
                        // The first successful export fixes the module file map that later
                        // children share.
                        if (childModuleFileNames == null)
                        {
                            childModuleFileNames = DocxContainer.ChildModuleFileNames;
                        }

                        FileName = DocxContainer.ExportFilePath;

                        DocxContainer.SaveExportDocument();

                        if (!suppressMessages)
                        {
                            // Warnings are shown on the UI thread through the dispatcher, and
                            // Invoke waits until that call returns.
                            bgwWrapper.ParentDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                  new Action(() => WarningsDisplayer.ShowDOCXWarnings(warnings, DOCXWarningSource.EXPORT)));
                        }

                        return true;
                    }
                }
            }
            return false;
        }

        public List<KeyValuePair<int, List<SFSpan>>> GetSpansForCorrection()
        {
            return DocxContainer.GetSpansForCorrection();
        }

        public List<List<CorrectionValidationError>> GetCorrectionValidationErrors()
        {
            return DocxContainer.GetCorrectionValidationErrors();
        }

        public Boolean PrepareNextChildModuleExport(out DOCXMainInterface childModuleInterface)
        {
            // Returns false when the shared queue is missing or empty, which ends the module
            // export loop.
            if (!IsExport || childModuleIds == null || childModuleIds.Count == 0)
            {
                childModuleInterface = null;
                return false;
            }

            // the module ID retrieved from the shadow 
            int mountPointDChildId = childModuleIds.First();

            // the module DOCX container ID
            int mountDOCXTransformRunsId = dbManager.GetDOCXDocumentId(mountPointDChildId);

            // Removing the ID from the shared list advances the queue for every interface in the
            // chain.
            childModuleIds.RemoveAt(0);

            string childModuleFilePath;
            string xamlXPath;
            string languageShort = DocxContainer.ExportLanguage;

            try
            {
                // A known module path is reused; otherwise a new path is built for the module ID
                // and export language.
                if (childModuleFileNames.ContainsKey(mountPointDChildId))
                {
                    childModuleFilePath = childModuleFileNames[mountPointDChildId];
                }
                else
                {
                    childModuleFilePath = DocxContainer.RunDataContainer.CreateModuleFilePath(mountPointDChildId, languageShort);
                }
            }
            catch (ArgumentException e)
            {
                throw new DOCXException(e.Message);
            }

            XamlValidator childModuleValidator = new XamlValidator(mountPointDChildId, DocumentTree.Module);
            // The child container is loaded as a module without embedded images, takes the
            // parent's variant assignment and variant edit mode, and writes to the chosen module
            // path.
            DOCXContainer childModuleDocxContainer = new DOCXContainer(mountDOCXTransformRunsId, 
                moduleMode: ModuleHandling.IsModule, 
                embedImages: false, 
                parentCompleteDocumentVariantAssignment: DocxContainer.CompleteDocumentVariantAssignment)
            {
                ExportFilePath = childModuleFilePath
            };
            childModuleDocxContainer.VariantEditMode = DocxContainer.VariantEditMode;

            // The child keeps the same export language, document name and progress wrapper, and
            // shares the ID queue.
            childModuleInterface = new DOCXMainInterface(DocxContainer.ExportDocumentName, mountPointDChildId, DocumentTree.Module, languageShort, childModuleDocxContainer,
                                                        childModuleValidator, bgwWrapper, EXPORT: true)
            {
                childModuleIds = childModuleIds,
                IsChildModule = true,
                ParentInterface = (ParentInterface == null) ? this : ParentInterface
            };

            // Set after construction so the child uses the same module file map on its own export.
            childModuleInterface.childModuleFileNames = childModuleFileNames;

            return true;
        }

        #endregion actions for export

        #region notifications

        /// <summary>
        /// Shows the already-exported-in-another-language message as a modal error box.
        /// </summary>
        public static void NotifySavingInPreviousExportedLanguage()
        {
            MessageBoxImage iconType = MessageBoxImage.Error;
            FGMessageBox.Show(SharedTextResources.DOCXMainInterface_msgDocumentExportedAlreadyInAnotherLanguage, null, MessageBoxButton.OK, iconType, MessageBoxResult.OK);
        }

        /// <summary>
        /// Same message as the method above, but thrown as DOCXException instead of shown.
        /// </summary>
        public static void NotifySavingInPreviousExportedLanguageEx()
        {
            throw new DOCXException(SharedTextResources.DOCXMainInterface_msgDocumentExportedAlreadyInAnotherLanguage);
        }

        public static void NotifyNotSavingInMainLanguage()
        {
            string caption = SharedTextResources.msgDocumentSaveOnlyBaseLanguage_Header;
            MessageBoxImage iconType = MessageBoxImage.Error;
            // The message names the base language, read through the static database manager.
            FGMessageBox.Show(String.Format(SharedTextResources.msgDocumentSaveOnlyBaseLanguage_Format, DbManager.GetBaseLanguageLong()), caption, MessageBoxButton.OK, iconType, MessageBoxResult.OK);
        }

        public static void NotifyDocumentOpenedInDifferentLanguage()
        {
            MessageBoxImage iconType = MessageBoxImage.Error;
            // Like the base-language message above, but without a caption.
            FGMessageBox.Show(String.Format(SharedTextResources.DOCXMainInterface_msgDocumentNotOpenedInBaseLanguage_Format, DbManager.GetBaseLanguageLong()), null, MessageBoxButton.OK, iconType, MessageBoxResult.OK);
        }

        #endregion notifications
    }

}
