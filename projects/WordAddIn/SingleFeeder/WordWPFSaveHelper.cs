/*
 * Saves a Word document into the database. The constructor reads whether segmentation is by
 * sentence. SaveSentences builds a DOCXMainInterface, imports in two steps (step one on a
 * background thread, step two in the foreground), then SaveDocument stores the DOCX container and
 * either writes the document xaml and positions (by sentence) or validated xaml paragraphs (by
 * paragraph). Every failure sets an error and finishes the action args. docxInterface must be
 * created by SaveSentences or SaveCorrectionsInit before any other member that uses it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Telerik.Windows.Documents.FormatProviders.Xaml;
using Telerik.Windows.Documents.Model;
using System.Windows.Threading;

namespace SingleFeeder
{
    public class WordWPFSaveHelper
    {
        private BackgroundWorkerWrapper bgwWrapper;

        /// <summary>
        /// Stays null until InitDOCXInterface runs. Only DocxContainer guards against null; every
        /// other member dereferences it directly.
        /// </summary>
        private DOCXMainInterface docxInterface;

        /// <summary>
        /// One provider is shared with the DOCX interface and also used to export radDocument to
        /// xaml.
        /// </summary>
        private XamlFormatProvider xamlFormatProvider;
        /// <summary>
        /// Set only in paragraph mode, by ConvertToRadDocument.
        /// </summary>
        private Telerik.Windows.Documents.Model.RadDocument radDocument;
        /// <summary>
        /// Set by AppendXamlToDocument in sentence mode, or by SaveXamlParagraphs in paragraph
        /// mode.
        /// </summary>
        private string xaml;

        /// <summary>
        /// Stays false, which means paragraph mode, when the database returns no value.
        /// </summary>
        private bool segmentationBySentence;

        private WPFWordActionEventArgs actionEventArgs;
        private WPFWordController controller;

        /// <summary>
        /// Static, so all instances and the static CleanUpAfterCancel share one resolved service,
        /// resolved on first access through ResolveOnce.
        /// </summary>
        private static IDatabaseCommands _dbCommands;
        private static IDatabaseCommands DBCommands
        {
            get
            {
                SF_Resolver.ResolveOnce<IDatabaseCommands>(ref _dbCommands);
                return _dbCommands;
            }
        }

        internal DOCXContainer DocxContainer
        {
            get
            {
                if (docxInterface != null)
                    return docxInterface.DocxContainer;
                else
                    return null;
            }
        }

        public WordWPFSaveHelper(WPFWordActionEventArgs actionEventArgs, WPFWordController controller, BackgroundWorkerWrapper bgwWrapper)
        {
            this.actionEventArgs = actionEventArgs;
            this.controller = controller;
            this.bgwWrapper = bgwWrapper;

            bool? value = DBCommands.GetIsSegmentationBySentence();
            if (value.HasValue)
            {
                segmentationBySentence = value.Value;
            }

            xamlFormatProvider = new XamlFormatProvider();
        }

        /// <summary>
        /// The operation count passed to the progress wrapper is 2 by sentence and 3 by paragraph.
        /// When the import fails, the action is marked failed and a document row that never
        /// received a DOCX is deleted.
        /// </summary>
        internal void SaveSentences(WPFWordActionEventArgs actionEventArgs)
        {
            bgwWrapper.TotalNumberOfOperations = segmentationBySentence ? 2 : 3;

            InitDOCXInterface(OfficeMainInterface.Mode.AddIn);

            if (!ConvertToRadDocument())
            {
                Failed();
                CleanUpAfterCancel(actionEventArgs);
            }
            else
                SaveDocument(actionEventArgs);
        }
        /// <summary>
        /// A failed DOCX save fails the action and runs the same cleanup. Sentence mode then writes
        /// the xaml and positions through the interface. Paragraph mode writes validated paragraphs
        /// and stores the resulting xaml with UpdateDocumentXml.
        /// </summary>
        internal void SaveDocument(WPFWordActionEventArgs actionEventArgs)
        {
            if (!SaveDOCX(actionEventArgs))
            {
                Failed();
                CleanUpAfterCancel(actionEventArgs);
                return;
            }

            if (segmentationBySentence)
            {
                docxInterface.WriteDocumentXamlAndPositions();
            }

            if (!segmentationBySentence && !SaveXamlParagraphs())
            {
                // Reports progress and fails the action, without the cleanup that a failed DOCX
                // save gets.
                bgwWrapper.ReportProgress(true, false);
                Failed();
                return;
            }
            else if (!segmentationBySentence)
            {
                DBCommands.UpdateDocumentXml(actionEventArgs.DocumentId, xaml);
            }

        }
        internal void ShowTranslationUnitsInSatellite()
        {
            docxInterface.ShowTranslationUnitsInSatellite();
        }

        /// <summary>
        /// Only available with sentence segmentation; otherwise it throws a DOCXException. It runs
        /// only import step one.
        /// </summary>
        internal void SaveCorrectionsInit()
        {
            if (!segmentationBySentence)
            {
                throw new DOCXException(SharedTextResources.WordWPFSaveHelper_ExCorrectionModeNotAvailable);
            }

            bgwWrapper.TotalNumberOfOperations = 2;

            OfficeMainInterface.Mode mode = OfficeMainInterface.Mode.SaveCorrections;

            // Adds the ForeignLanguage flag to SaveCorrections whenever the target language
            // differs from the original language.
            if (actionEventArgs.Language != actionEventArgs.OriginalLanguage)
            {
                mode |= OfficeMainInterface.Mode.ForeignLanguage;
            }

            InitDOCXInterface(mode);

            if (!ConvertToSpans())
            {
                Failed();
                return;
            }
        }

        /// <summary>
        /// Replaces any earlier interface on each call, using the copy paths, language, document id
        /// and tree taken from the action args.
        /// </summary>
        private void InitDOCXInterface(OfficeMainInterface.Mode mode)
        {
            docxInterface = new DOCXMainInterface(this.actionEventArgs.DOCXCopyPathXAML, this.actionEventArgs.Language, this.xamlFormatProvider,
                            this.bgwWrapper, this.actionEventArgs.DocumentId, this.actionEventArgs.Tree,
                            this.actionEventArgs.DOCXCopyPathOriginal, mode);

        }

        /// <summary>
        /// Runs step one, then step two. By sentence, step two yields a xaml string. By paragraph,
        /// it yields a RadDocument.
        /// </summary>
        private bool ConvertToRadDocument(bool showWarnings = false)
        {
            if (!ConvertToSpans())
            {
                return false;
            }

            if (segmentationBySentence)
            {
                return AppendXamlToDocument(showWarnings);
            }

            else
            {
                radDocument = docxInterface.ImportStep2InForegroundThread<RadDocument>();
                if (radDocument == null)
                {
                    return false;
                }
                foreach (ImageInline inline in radDocument.GetAllImages())
                {
                    // Frozen image sources can be read from threads other than the one that
                    // created them, so the document can then be passed to the UI-thread check
                    // below.
                    inline.ImageSource.Freeze();
                }
                // check for inserted image
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() => 
                    {
                        SFImageManager manager = new SFImageManager();
                        HashSet<int> pictureBookIds;
                        manager.checkInsertedImages(radDocument, false, out pictureBookIds, actionEventArgs.Language, actionEventArgs.DocumentId);
                    } ));
                
                if (showWarnings)
                {
                    bgwWrapper.ParentDispatcher.Invoke(DispatcherPriority.Normal, new Action(() => WarningsDisplayer.ShowDOCXWarnings(actionEventArgs.Warnings, DOCXWarningSource.WordWPFSaveHandler)));
                }
                return radDocument != null;
            }
 
        }

        /// <summary>
        /// Returns false when step two produces no xaml.
        /// </summary>
        internal bool AppendXamlToDocument(bool showWarnings = false)
        {
            xaml = docxInterface.ImportStep2InForegroundThread<String>();

            if (showWarnings)
            {
                bgwWrapper.ParentDispatcher.Invoke(DispatcherPriority.Normal, new Action(() => WarningsDisplayer.ShowDOCXWarnings(actionEventArgs.Warnings, DOCXWarningSource.WordWPFSaveHandler)));
            }
            
            return xaml != null;
        }

        private bool ConvertToSpans()
        {
            // A new warnings object per import means warnings from an earlier run do not carry
            // over.
            actionEventArgs.Warnings = new DOCXWarnings();
            return docxInterface.ImportStep1InBackgroundThread(actionEventArgs.Warnings);
        }

        internal void BuildXamlAndDoAddInSave()
        {
            // Passes the interface's own ApplyParagraphStyling as the styling callback.
            docxInterface.BuildXamlAndDoAddInSave(docxInterface.ApplyParagraphStyling);
        }

        public bool SaveDOCX(WPFWordActionEventArgs actionEventArgs)
        {
            // Picture set ids are assigned before the container is created in the database.
            docxInterface.DocxContainer.AssignPictureSetIds(actionEventArgs.DocumentId, null);

            try
            {
                if (!docxInterface.DocxContainer.CreateInDB(actionEventArgs.DocumentId, actionEventArgs.Language))
                {
                    actionEventArgs.SetError(SharedTextResources.WordWPFSaveHelper_DOCXGenericError);
                    return false;
                }
            }
            catch (SFDatabaseException e)
            {
                // An oversized packet gets a size-specific message; any other database error gets
                // the generic one. Exceptions of other types are not caught here.
                if (e.Type == SFDBExceptionType.MaxAllowedPacketExceeded)
                {
                    actionEventArgs.SetError(SharedTextResources.WordWPFSaveHelper_DocumentTooBigForMysql);
                    return false;
                }
                else
                {
                    actionEventArgs.SetError(SharedTextResources.WordWPFSaveHelper_DOCXGenericError);
                    return false;
                }

            }

            // Success requires a positive DOCX id. Copying that id to the args also keeps
            // CleanUpAfterCancel from deleting the document.
            if (docxInterface.DocxContainer.DOCXDocumentID <= 0)
            {
                return false;
            }
            else
            {
                actionEventArgs.DOCXDocumentId = docxInterface.DocxContainer.DOCXDocumentID;
                return true;
            }
        }

        /// <summary>
        /// Exports radDocument to xaml. The validator writes it to the database and returns the
        /// xaml that is kept in the field.
        /// </summary>
        private bool SaveXamlParagraphs()
        {
            XamlValidator validator =
                new XamlValidator(xamlFormatProvider.Export(radDocument), actionEventArgs.DocumentId, actionEventArgs.Tree);
            
            xaml = validator.WriteDocumentInDb(actionEventArgs.Language, bgwWrapper, false);
                
            return true;

        }

        /// <summary>
        /// Sets the aborted error and finishes the action. Callers here ignore the returned false.
        /// </summary>
        private bool Failed()
        {
            actionEventArgs.SetError(SharedTextResources.WordWPFSaveHelper_SaveAborted);
            actionEventArgs.Finish();
            return false;
        }

        internal bool HasCorrectionValidationErrors
        {
            get
            {
                return docxInterface.HasCorrectionValidationErrors;
            }
        }

        /// <summary>
        /// This and the next two members pass straight through to docxInterface and need it
        /// initialised.
        /// </summary>
        internal List<KeyValuePair<int, List<SFSpan>>> GetSpansForCorrection()
        {
            return docxInterface.GetSpansForCorrection();
        }

        internal List<List<CorrectionValidationError>> GetCorrectionValidationErrors()
        {
            return docxInterface.GetCorrectionValidationErrors();
        }

        internal void PrepareReopenAction(WPFWordActionEventArgs actionEventArgs)
        {
            // Resets the open action's shared instance, then queues an OpenDOCXDocument action for
            // the same document and language as the next action.
            WordOpenDOCXDocumentWPFAction.ResetInstance();
            actionEventArgs.NextAction = new WPFWordActionEventArgs()
            {
                IsNextAction = true,
                Action = WordAction.OpenDOCXDocument,
                DocumentId = actionEventArgs.DocumentId,
                Language = actionEventArgs.Language
            };
        }

        /// <summary>
        /// Deletes the document only when its id is positive, this save produced no DOCX id, and
        /// the database holds no DOCX for it. For example, with DocumentId 42, DOCXDocumentId 0 and
        /// the database returning 0, document 42 is deleted; if the database returns 7, it is kept.
        /// </summary>
        public static void CleanUpAfterCancel(WPFWordActionEventArgs actionEventArgs)
        {
            if ((actionEventArgs.DocumentId > 0) && (actionEventArgs.DOCXDocumentId <= 0) && (DBCommands.GetDOCXDocumentId(actionEventArgs.DocumentId) <=0))
            {
                DBCommands.DeleteDocument(actionEventArgs.DocumentId);
            }
        }
    }
}
