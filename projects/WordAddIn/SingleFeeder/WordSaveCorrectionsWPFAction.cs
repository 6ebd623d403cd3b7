/*
 * Saves corrections made in a Word document back to the translation data through a step sequence
 * driven by the event args. Step two validates the document and collects its spans per translation
 * id. Step three loads the stored source spans, keeps the translations whose spans changed and
 * applies them to a book translation, then either writes them or, on errors or warnings, goes to
 * the conflict path. Step four writes a spreadsheet report of the conflicts, and step five reads
 * the edited file back, finishing on success or stepping back otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows;

namespace SingleFeeder
{
    [WordActionAttribute(WordAction.SaveCorrections)]
    public class WordSaveCorrectionsWPFAction : IWordWPFAction
    {
        #region instance methods

        /// <summary>
        /// One shared instance, created on the first GetInstance call and cleared by ResetInstance;
        /// since every step's data sits in fields, a reset drops all data of a previous run.
        /// </summary>
        private static WordSaveCorrectionsWPFAction instance;

        /// <summary>
        /// A list of pairs rather than a dictionary, so one translation id can occur in several
        /// entries; FilterDocumentSpans checks every entry with a matching id.
        /// </summary>
        List<KeyValuePair<int, List<SFSpan>>> spansFromDoc;
        Dictionary<int, List<SFSpan>> spansFromDb;
        Dictionary<int, List<SFSpan>> spansToChange;
        Dictionary<int, int> allStyleSetIds, allSpanIds, styleSetIdsToChange, spanIdsToChange;
        Dictionary<int, string> texts;
        Dictionary<int, List<int>> allStyleIds;
        Dictionary<int, Dictionary<StyleAttribute, object>> allStyles;

        Dictionary<int, List<int>> duplicateTranslationIds;
        Dictionary<int, Dictionary<int, List<SFSpan>>> duplicateSpansFromDb;

        private List<KeyValuePair<int, TranslationReadInStatus>> forbiddenTranslationIds = new List<KeyValuePair<int, TranslationReadInStatus>>();

        string langshort, langlong;
        WordWPFSaveHelper helper;
        TranslationHelper translationHelper;
        BookTranslationWrapper bookTranslation;
        ExcelFileImporterSimplified excelFileImporter;
        ExcelFileCreatorSimplified excelFileCreator;
        TranslationImportReport report;

        XamlValidator validator;

        BackgroundWorkerWrapper bgwWrapper;

        string documentName, excelFilePath;
        /// <summary>
        /// Last write time of the report file as created; the read-in compares against it to tell
        /// whether the file was saved since.
        /// </summary>
        DateTime excelTimestamp;
        int documentId;

        DocumentTree tree;

        List<List<CorrectionValidationError>> validationErrors;
        string excelErrorMessage;
        bool lightError;

        public static WordSaveCorrectionsWPFAction GetInstance()
        {
            if (instance == null)
            {
                instance = new WordSaveCorrectionsWPFAction();
            }

            return instance;
        }

        public static void ResetInstance()
        {
            instance = null;
        }

        private IDatabaseCommands _dbCommands = null;

        private IDatabaseCommands DbCommands
        {
            get
            {
                SF_Resolver.ResolveOnce(ref _dbCommands);
                return _dbCommands;
            }
        }

        private IConfigManager _config = null;

        private IConfigManager Config
        {
            get
            {
                SF_Resolver.ResolveOnce(ref _config);
                return _config;
            }
        }

        private bool excelReadInFailed;
        public bool ExcelReadInFailed { get => excelReadInFailed; set => excelReadInFailed = value; }
        #endregion

        public void PerformAction(WPFWordActionEventArgs actionEventArgs, WPFWordController controller, BackgroundWorkerWrapper bgwWrapper)
        {
            // Refreshed on every call, because the helper methods run in later steps read these
            // fields.
            langshort = actionEventArgs.Language;
            documentId = actionEventArgs.DocumentId;
            tree = actionEventArgs.Tree;

            this.bgwWrapper = bgwWrapper;

            if (actionEventArgs.Step == SFAddInStep.FirstWPFStep)
            {
                actionEventArgs.NextStep();
            }
            else if (actionEventArgs.Step == SFAddInStep.SecondWPFStep)
            {
                helper                  = new WordWPFSaveHelper(actionEventArgs, controller, bgwWrapper);
                translationHelper       = new TranslationHelper(langshort, langshort);
                validator               = new XamlValidator(string.Empty);

                documentName            = actionEventArgs.DocumentName;

                spanIdsToChange         = new Dictionary<int, int>();
                styleSetIdsToChange     = new Dictionary<int, int>();

                helper.SaveCorrectionsInit();

                // When the document fails correction validation, the errors are kept for
                // GetDataForUC, which returns them before any other data, and no spans are
                // collected.
                if (helper.HasCorrectionValidationErrors)
                {
                    validationErrors = helper.GetCorrectionValidationErrors();
                }
                else
                {
                    spansFromDoc = helper.GetSpansForCorrection();
                }

                actionEventArgs.NextStep();
            }
            else if (actionEventArgs.Step == SFAddInStep.ThirdWPFStep && !actionEventArgs.Paused)
            {
                // Only the translation ids found in the document are looked up; the out arguments
                // replace the stored spans, id maps, texts and style tables used below.
                translationHelper.GetSpansSourceLanguage(spansFromDoc.Select(pair => pair.Key).ToList(), out spansFromDb, out allSpanIds, out allStyleSetIds,
                                                         out texts, out allStyleIds, out allStyles);

                // Order matters: FilterDbSpans drops the translations that FilterDocumentSpans
                // found unchanged, so the book translation is built only from changed ones.
                FilterDocumentSpans();
                FilterDbSpans();

                LoadIntoBookTranslationWrapper();
                AddChangedSpansToBookTranslation();

                // Any error or warning from validating the changes sends the action to the report
                // step instead of saving.
                if (HasConflicts)
                {
                    actionEventArgs.NextStep();
                    return;
                }

                Save(actionEventArgs);

                // Without conflicts the step is advanced five times and PrepareReopenAction runs
                // before Finish, the same reopen-then-finish order the fifth step uses after a
                // successful read-in.
                actionEventArgs.NextStep();
                actionEventArgs.NextStep();
                actionEventArgs.NextStep();
                actionEventArgs.NextStep();
                actionEventArgs.NextStep();

                helper.PrepareReopenAction(actionEventArgs);
                actionEventArgs.Finish();
            }
            else if (actionEventArgs.Step == SFAddInStep.FourthWPFStep)
            {
                // The report is built only while no creator exists; after a failed read-in the
                // importer's report creator is already set, so no new file is written here.
                if (excelFileCreator == null)
                {
                    ShowConflictingChangesInExcel();
                }

                actionEventArgs.NextStep();
            }
            else if (actionEventArgs.Step == SFAddInStep.FifthWPFStep)
            {
                // While paused the call does nothing and the step stays where it is.
                if (!actionEventArgs.Paused)
                {
                    bool unsaved;

                    if (ReadInConflictingChanges(actionEventArgs, out unsaved))
                    {
                        helper.PrepareReopenAction(actionEventArgs);
                        actionEventArgs.Finish();
                    }
                    else
                    {
                        // A missing file goes back to the third add-in step; a file not saved
                        // since the report was written goes back to the fourth.
                        if (!unsaved)
                        {
                            actionEventArgs.ReturnToStep(SFAddInStep.ThirdAddInStep);
                        }
                        else
                        {
                            actionEventArgs.ReturnToStep(SFAddInStep.FourthAddInStep);
                        }
                    }
                }
            }
            else
            {
                // Reached for any other step, including a paused third step, and ends the action.
                actionEventArgs.Finish();
            }
        }

        private void LoadIntoBookTranslationWrapper()
        {
            // Groups are built from the filtered database data, with the config choosing exact
            // formatting, and the source is then copied into the target so the changed spans are
            // added to a copy of the stored state.
            bookTranslation = translationHelper.GetTranslationGroups(texts, allSpanIds,
                                                  allStyleIds, allStyles, allStyleSetIds,
                                                  spansFromDb, Config.GetExcelExactFormatting());
            bookTranslation.DeepCopySourceToTarget();
        }

        private void AddChangedSpansToBookTranslation()
        {
            // Each changed translation id is mapped to the parent of its source group, and that
            // map is handed with the spans to AddNewTargetSpansToGroups.
            Dictionary<int, TranslationGroupEqSpan> tlGroups =
                spansToChange.Keys.ToDictionary(id => id, id => bookTranslation.GetSourceGroup(id).Parent);

            translationHelper.AddNewTargetSpansToGroups(bookTranslation, tlGroups, null, spansToChange, false);

            bookTranslation.CleanUpGroups();
            bookTranslation.AutoApplyChanges();
            // Validation runs last, directly before the caller reads HasConflicts.
            translationHelper.ValidateTargetTranslations(bookTranslation, true);
        }

        private void SaveDocumentIfBaseLanguage(WPFWordActionEventArgs actionEventArgs)
        {
            // The DOCX itself is saved only when the correction language equals the base language;
            // otherwise only the translation changes are written.
            bool checkIfSaveAsBase = langshort == DbCommands.GetBaseLanguageShort();

            if (checkIfSaveAsBase)
            {
                helper.SaveDOCX(actionEventArgs);
            }
        }

        private void Save(WPFWordActionEventArgs actionEventArgs)
        {
            translationHelper.WriteChanges(bookTranslation, false, false); //do not write XAML's since we just want pushed spans to get recalculated
            SaveDocumentIfBaseLanguage(actionEventArgs);
        }

        private void FilterDocumentSpans()
        {
            spansToChange = new Dictionary<int, List<SFSpan>>();

            // Example: translation 7 appears twice in the document, first with a text edit, then
            // with a change that keeps the text. The first entry is stored. For the second, its
            // texts equal the database but the stored entry's do not, so it is skipped. In the
            // reverse order the text edit replaces the earlier entry, and with two text edits the
            // later one wins.
            foreach (int translationId in spansFromDb.Keys)
            {
                List<SFSpan> spansDb = spansFromDb[translationId];

                foreach (KeyValuePair<int, List<SFSpan>> pair in spansFromDoc.Where(pair => pair.Key == translationId))
                {
                    //get the ones from doc
                    List<SFSpan> spansDoc = pair.Value;

                    // Both lists are brought to the same flattened, normalized form before
                    // SpansEqual compares them.
                    FlattenCommentIds(ref spansDoc, ref spansDb);
                    SFSpan.NormalizeSpans(ref spansDoc);

                    if (!spansDb.SpansEqual(spansDoc, true))
                    {
                        CopyCommentsIds(spansDb, spansDoc);

                        //keep an earlier text change over a change without text changes
                        if (spansToChange.ContainsKey(translationId))
                        {
                            List<SFSpan> existingSpans = spansToChange[translationId];

                            if (spansDoc.TextsEqual(spansDb) && !existingSpans.TextsEqual(spansDb))
                            {
                                continue;
                            }
                        }

                        spansToChange[translationId] = spansDoc;
                    }
                }
            }
        }

        /// <summary>
        /// Only the first source span's comment ids are used, and each target span gets its own
        /// copy of that list; if the first span has none, the target spans keep theirs.
        /// </summary>
        private void CopyCommentsIds(List<SFSpan> copyFrom, List<SFSpan> copyTo)
        {
            SFSpan firstSpan = copyFrom.FirstOrDefault();

            if (firstSpan != null && firstSpan.CommentIds != null && firstSpan.CommentIds.Count > 0)
            {
                copyTo.ForEach(sp => sp.CommentIds = new List<string>(firstSpan.CommentIds));
            }
        }

        private void FlattenCommentIds(ref List<SFSpan> spans1, ref List<SFSpan> spans2)
        {
            FlattenCommentIds(ref spans1);
            FlattenCommentIds(ref spans2);
        }

        /// <summary>
        /// Normalizing runs only when SFSpan.FlattenCommentIds reports that it changed something.
        /// </summary>
        private void FlattenCommentIds(ref List<SFSpan> spans)
        {
            if (SFSpan.FlattenCommentIds(ref spans))
            {
                SFSpan.NormalizeSpans(ref spans);
            }
        }

        private void FilterDbSpans()
        {
            // Keys are copied with ToList because removing entries from a Dictionary while
            // enumerating its keys throws an InvalidOperationException; unchanged translations
            // leave both spansFromDb and allSpanIds.
            foreach (int id in spansFromDb.Keys.ToList())
            {
                if (!spansToChange.ContainsKey(id))
                {
                    spansFromDb.Remove(id);
                    allSpanIds.Remove(id);
                }
            }
        }

        private void ShowConflictingChangesInExcel()
        {
            // spansToChange has not changed since the third step, so this second call removes
            // nothing more.
            FilterDbSpans();
            // langlong is set here and later passed to the importer, so this method has to run
            // before ReadInConflictingChanges.
            langlong = DbCommands.GetLanguageLong(langshort);

            // For a document named Manual this gives Korrektur_Manual.xlsx inside the temp folder.
            excelFilePath = string.Format("Korrektur_{0}.xlsx", documentName);
            excelFilePath = Path.Combine(TempFileManager.GetTempPath(), excelFilePath);
            excelFilePath = FileNameHelper.UnifyFilePath(excelFilePath);

            bookTranslation.ReportPath = excelFilePath;
            bookTranslation.OriginalPath = excelFilePath;
            bookTranslation.ReportMode = TranslationImportReportCategory.ReportingIssues;

            excelFileCreator = new ExcelFileCreatorSimplified(bookTranslation, DbCommands);
            excelFileCreator.CreateExcelFilesForReporting();

            // The creator's SavedTo replaces the requested path before the timestamp is taken, so
            // later checks look at the file actually written.
            excelFilePath = excelFileCreator.SavedTo;
            UpdateExcelTimestamp();
        }

        private void UpdateExcelTimestamp()
        {
            var fileInfo = new FileInfo(excelFilePath);

            if (!fileInfo.Exists)
            {
                throw new DOCXException(SharedTextResources.WordSaveCorrectionsWPFAction_ExExcelCreationError);
            }

            excelTimestamp = fileInfo.LastWriteTime;
        }

        private bool ReadInConflictingChanges(WPFWordActionEventArgs actionEventArgs, out bool unsaved)
        {
            lightError = false;
            unsaved = false;

            FileInfo fileInfo = new FileInfo(excelFilePath);

            if (!fileInfo.Exists)
            {
                excelErrorMessage = SharedTextResources.WordSaveCorrectionsWPFAction_FileNotFound;
                return false;
            }

            // An unchanged write time means the report was not saved since it was written, so
            // nothing is imported and unsaved sends the caller back to the fourth add-in step.
            if (excelTimestamp == fileInfo.LastWriteTime)
            {
                lightError = true;
                excelErrorMessage = SharedTextResources.WordSaveCorrectionsWPFAction_SaveChangedFile;
                unsaved = true;
                return false;
            }

            // Clearing the message lets GetDataForUC fall through to the report from this import.
            excelErrorMessage = null;

            excelFileImporter = new ExcelFileImporterSimplified(excelFilePath.GetArray(),
                                    actionEventArgs.DocumentId, actionEventArgs.Tree, DbCommands, bgwWrapper.BackgroundWorker,
                                    true, langlong, langlong, false, false, false,
                                    false, false, true, bookTranslation);

            excelFileImporter.ImportExcelFile();

            // Dispatcher.Invoke runs the report preparation on the parent dispatcher's thread and
            // waits for it, so report is set before the next line reads it.
            bgwWrapper.ParentDispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                report = TranslationImportReport.PrepareReport(excelFileImporter, false);
            }));

            // The assignment stores and tests CanShow at once: a report that can be shown counts
            // as a failed read-in. The importer's report creator then supplies the book
            // translation and file path for the next round. The fresh timestamp means this file
            // has to be saved again before it is read in.
            if (ExcelReadInFailed = report.CanShow)
            {
                excelFileCreator = excelFileImporter.ExcelFileCreatorForReports;
                if (excelFileCreator != null)
                {
                    bookTranslation = excelFileCreator.BookTranslation;
                    excelFilePath = excelFileCreator.SavedTo;
                    UpdateExcelTimestamp();
                }
            }

            return !ExcelReadInFailed;
        }

        public object GetDataForUC()
        {
            // Priority: validation errors, then a file error message, then an import report.
            if (validationErrors != null)
            {
                return validationErrors;
            }
            else if (excelErrorMessage != null)
            {
                return excelErrorMessage;
            }
            else if (report != null)
            {
                return report;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Warnings count as conflicts just like errors.
        /// </summary>
        private bool HasConflicts
        {
            get
            {
                return bookTranslation.HasErrorsOrWarnings;
            }
        }
    }
}
