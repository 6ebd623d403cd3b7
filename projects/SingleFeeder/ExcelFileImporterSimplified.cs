/*
 * Imports one translated Excel worksheet per call. It reads column A (a translation id or a
 * variable value identifier), column B (the source text) and column D (the target text) from row 2
 * down, and links each row to an existing translation group or variable value. Only when no row
 * carries an error are the target cells turned into spans, merged into the groups through the
 * TranslationHelper, validated and written, with variable values written afterwards. If any row
 * fails, an error column is filled in and the workbook is saved as a report file instead. Report
 * entries per category and the book translations needing review are kept in instance fields across
 * calls, and the review files are built after the last file.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using XlRange = Microsoft.Office.Interop.Excel.Range;
using PxlRange = OfficeOpenXml.ExcelRange;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace SingleFeeder
{
    public partial class ExcelFileImporterSimplified : ExcelFileImporterBase, ITranslationImportReporter
    {
        //minimum percentage of text equality for warning in reports
        private const int textEqualWarnPercentage = 50;


        #region Members--------------------------------------------------------------------

        /// <summary>
        /// Translation groups for the current file: loaded from the ids in column A by
        /// GetExistingTranslations, or passed in through the constructor in Word add-in mode. All
        /// later merge, validation and write steps work on this object.
        /// </summary>
        private BookTranslationWrapper bookTranslation;
        /// <summary>
        /// Variables with their source- and target-language values for the variable-value rows. It
        /// stays null when the sheet has no such rows, and new or changed values are kept in these
        /// lists so WriteVariableValues can find them.
        /// </summary>
        private List<Variable> variableTranslation;

        /// <summary>
        /// Created per import, either in GetExistingTranslations or in the Word add-in branch, and
        /// used for merging, validating, writing and collecting reports.
        /// </summary>
        private TranslationHelper translationHelper;
        private BackgroundWorkerWrapper bgWrapper;

        private int bookId;
        private DocumentTree tree;
        /// <summary>
        /// When false, fully translated groups are excluded from the import and existing target
        /// variable values are not overwritten.
        /// </summary>
        private bool isFullImport;

        //ignore any formating of the words in the cell and update the word in the Excel translation
        private bool exactFormatting;

        private bool checkTextLengthVariances;

        private PictureTranslationHelper picHelper = new PictureTranslationHelper();

        /// <summary>
        /// Reset to an empty list at the start of each import run.
        /// </summary>
        private List<TranslationImportInfo> spansToWrite;

        //list of book translations which should be written to the excel files for review
        private List<BookTranslationWrapper> bookTranslationsForReporting = new List<BookTranslationWrapper>();

        /// <summary>
        /// Translation id of each read line in sheet order, with 0 for variable-value rows. It is
        /// used only to turn write notifications into progress steps.
        /// </summary>
        private List<int> lineTranslationIds;
        /// <summary>
        /// Position in lineTranslationIds up to which progress has already been reported during
        /// WriteChanges.
        /// </summary>
        private int lastWrittenTranslationIdIndex = 0;

        //report entries for this import run
        private Dictionary<TranslationImportReportCategory, TranslationReportEntry> reportEntries
            = new Dictionary<TranslationImportReportCategory, TranslationReportEntry>();

        public bool ApprovedTranslationsSkipped { get; private set; }

        #endregion--------------------------------------------------------------------------

        #region Constructor-----------------------------------------------------------------

        /// <summary>
        /// Stores the import options. fileNames is copied with ToArray, so later changes to the
        /// caller's array don't reach ImportFileNames. Target language detection is off in Word
        /// add-in mode, and that mode needs exactly one file name and a prepared book translation,
        /// or an ArgumentException is thrown.
        /// </summary>
        public ExcelFileImporterSimplified(
            string[] fileNames,
            int bookId,
            DocumentTree tree,
            IDatabaseCommands dbManager,
            System.ComponentModel.BackgroundWorker worker,
            bool isFullImport,
            string userSourceLang,
            string userTargetLang,
            bool detectTargetLang,
            bool checkTextLengthVariances,
            bool reUseExcel,
            bool reportTextChanges,
            bool convertQuotationMarks,
            bool wordAddInMode = false,
            BookTranslationWrapper bookTranslationWord = null)
        {
            ImportFileNames = fileNames.ToArray();

            this.bookId = bookId;
            this.tree = tree;
            this.dbManager = dbManager;
            this.bgWrapper = new BackgroundWorkerWrapper() { BackgroundWorker = worker };
            this.isFullImport = isFullImport;

            this.userSourceLang = userSourceLang;
            this.userTargetLang = userTargetLang;

            // Helper and configuration services are resolved here, so the resolver must be set up
            // before an importer is constructed.
            this.pa = SF_Resolver.Resolve<IHelperFunctions>();
            this.config = SF_Resolver.Resolve<IConfigManager>();

            this.detectTargetLang = detectTargetLang && !wordAddInMode;
            this.checkTextLengthVariances = checkTextLengthVariances;
            this.reUseExcel = reUseExcel;

            this.reportTextChanges = reportTextChanges;

            this.convertQuotationMarks = convertQuotationMarks;
            this.wordAddInMode = wordAddInMode;

            showCriticalErrorImmediately = false;

            // Read once and passed to every InputLineValue, where it decides whether source texts
            // get their replacements restored.
            this.exactFormatting = config.GetExcelExactFormatting();

            if (this.wordAddInMode)
            {
                //in word addin mode we already have the validated file with the translations in a BookTranslationWrapper
                if (bookTranslationWord == null || fileNames == null || fileNames.Length != 1)
                {
                    throw new ArgumentException("When using Word-Addin Mode you have to pass an existing book translation" +
                        " with the shown conflicts and only one filename");
                }

                this.bookTranslation = bookTranslationWord;

                //in Word plugin mode no reporting
                bookTranslation.ReportMode = null;
            }
        }
        #endregion--------------------------------------------------------------------------


        #region Properties------------------------------------------------------------------


        /// <summary>
        /// Set only by CreateReports after the last file. Until then it is null, and
        /// GetReportEntryForCategory returns only this importer's own entries.
        /// </summary>
        public ExcelFileCreatorSimplified ExcelFileCreatorForReports { get; private set; }

        #endregion--------------------------------------------------------------------------

        #region Methods---------------------------------------------------------------------

        #region Public -----------------------------

        /// <summary>
        /// Runs the full import for the current file and returns Result, which is true only when no
        /// row had a fundamental error. Failures in opening the file, finding the headers, finding
        /// the last row or reading the range end the run early with false. Failures in the later
        /// cleanup, apply, validation and marking steps are recorded as continue-errors, and the
        /// run goes on.
        /// </summary>
        public bool ImportExcelFile()
        {
            // Reset per file so the previous file's state doesn't carry over; the error branch
            // below turns it back on.
            keepWBOpenForFundamentalErrors = false;
            CriticalErrorMessage = null;

            // Header detection runs only when the file opened. Either failure records a file
            // format error carrying whatever text CriticalErrorMessage holds at that point.
            if (!OpenImportFile() || !DetectHeaderColumns())
            {
                AddCriticalErrorToReport(TranslationImportReportCategory.FileFormatErrors);
                return false;
            }

            // A failed segmentation setup only disables quotation mark conversion for this file
            // and records a continue-error.
            if (convertQuotationMarks)
            {
                try
                {
                    this.spanSegmentationQuot = new SpanSegmentation(targetLangShort);
                }
                catch (Exception e)
                {
                    convertQuotationMarks = false;
                    MarkUnknownErrorContinue();
                    Console.WriteLine("ImportExcelFile(): Could not initialize span segmentation for quotation marks. Exception: \r\n\r\n{0}", e);
                }
            }

            spansToWrite = new List<TranslationImportInfo>();

            //validate last column
            try
            {
                lastRowNumber = DetectLastRow(1);
            }
            catch (Exception e)
            {
                MarkUnknownError();
                Console.WriteLine("ImportExcelFile(): Could not verify last column. Exception: \r\n\r\n{0}", e);

                return false;
            }

            // Releases the COM range held from a previous file before the field is reassigned.
            ExcelHelper.ReleaseComObject(this.rangeAllInput);

            //Read Input
            object[,] input = null;
            // Covers columns A to D from row 2, since row 1 is the header; for lastRowNumber 10
            // the address is A2:D10. Value2 of a multi-cell range is a 1-based two-dimensional
            // array, so input[1,1] is cell A2 and input[1,4] is cell D2.
            string inputRange = string.Format("{0}{1}:{2}{3}", "A", 2, "D", lastRowNumber);
            try
            {
                rangeAllInput = ws.Range[inputRange];
                input = rangeAllInput.Value2;
            }
            catch (Exception e)
            {
                MarkUnknownError();
                Console.WriteLine("ImportExcelFile(): Could not retrieve complete input from address {0}. Exception: \r\n\r\n{1}", inputRange, e);

                return false;
            }

            #region Get Translation Ids

            List<InputLine> lines = new List<InputLine>();
            int lastLine = lastRowNumber + 1 - 2;
            for (int line = 1; line <= lastLine; line++)
            {
                int row = line - 1 + 2; //row in table, first line is heading

                try
                {
                    object transIdValue = input[line, 1];

                    InputLine iLine = new InputLine()
                    {
                        ExcelRow = row
                    };

                    int translationId = 0;
                    bool isVarVal = false;
                    string varName = null;
                    int varValId = 0;
                    // The integer id parse is tried first. Only when it fails is a variable value
                    // identifier parsed, which fills varName and varValId and sets isVarVal.
                    // Variable rows therefore keep translation id 0.
                    if (ConvertTranslationId(transIdValue, ref translationId) || ((isVarVal = ExcelHelper.ParseVariableValueIdentifier(transIdValue, ref varName, ref varValId))))
                    {
                        object originalTextValue = input[line, 2];
                        object newTextValue = input[line, 4];

                        iLine.TranslationId = translationId;
                        iLine.IsVariableValue = isVarVal;
                        iLine.VariableName = varName;
                        iLine.VariableValueId = varValId;

                        // The source text may get its replacements restored and the target is
                        // trimmed. A non-string cell is flagged as a number, and its text is
                        // filled in later from the cell range.
                        iLine.Source = new InputLineValue(input[line, 2], true, this.exactFormatting);
                        iLine.Target = new InputLineValue(input[line, 4], false, this.exactFormatting);

                        // A row with an id but an empty source or target cell is kept as an error
                        // row, and that blocks the whole import.
                        if (iLine.Source.IsNull || iLine.Target.IsNull)
                        {
                            Console.WriteLine("ExcelFileImporter: Source text or target text are empty. Row: {0}", row);
                            iLine.Error = LineError.EmptyTexts;
                        }
                    }
                    else
                    {
                        Console.WriteLine("ExcelFileImporter: the value '{0}' is not a valid translationId. Row: {1}", transIdValue, row);

                        // A non-empty value that is not an id makes the row an error. An empty
                        // column A skips the row silently, so blank rows between entries are
                        // allowed.
                        if (transIdValue != null)
                        {
                            iLine.Error = LineError.MalformedTranslationId;
                        }
                        else // empty Ids are allowed
                        {
                            continue;
                        }

                    }

                    lines.Add(iLine);
                }
                catch (Exception e)
                {
                    // A row that throws is logged and left out of lines, so it neither blocks the
                    // import nor gets imported.
                    MarkUnknownRowError();
                    Console.WriteLine("ImportExcelFile(): Error reading input row {0}\r\n\r\n{1}", row, e);
                }

            }

            #endregion

            // Built in the same order as lines, so the write callback can map a written id to a
            // progress position.
            this.lineTranslationIds = lines.Select(line => line.TranslationId).ToList();

            // Sized as two steps per line plus four fixed steps; 10 lines give 24.
            bgWrapper.CurrentNumberOfRuns = (lines.Count * 2) + 4;
            bgWrapper.InitProgress();

            //get the existing translations from the DB
            //or create Translation Groups in the Word Addin mode (no DB access needed)
            if (!wordAddInMode)
            {
                // Loads the groups and variable values for all ids. On a fundamental error,
                // UnknownError has already been recorded and the run returns false.
                if (!GetExistingTranslations(lines))
                {
                    //there was a fundamental error getting the existing translation, can't proceed with validation
                    return false;
                }
            }
            else
            {
                //in word addin mode the bookTranslation object has already been set and filled in the ctor
                //the translationHelper contains the group of Translation Ids that have been selected for updating
                this.translationHelper = new TranslationHelper(this.sourceLangShort, this.targetLangShort);
                // Clears the update texts and errors on the passed-in book translation before the
                // new texts are merged.
                this.bookTranslation.ResetUpdateTextAndError();
            }

            bgWrapper.ReportProgress(false, true);

            // Sets Group or the variable values on each error-free line. This can add
            // SourceTextsNotEqual or unknown-id errors, which Result checks below.
            LinkInputLinesToExistingTranslations(lines);

            bgWrapper.ReportProgress(false, true);

            bool atLeastOneReportER = false;

            CollectUserComments();

            // Any single row error, whether from reading or from linking, sends the run to the
            // error-report branch, and nothing is written.
            this.Result = !lines.Exists(line => line.Error != null);

            if (this.Result)
            {
                // Target spans and the group per translation id. When an id appears in several
                // rows, only the last row's values are kept.
                Dictionary<int, List<SFSpan>> targetSpansPerTranslationId = new Dictionary<int, List<SFSpan>>();
                Dictionary<int, TranslationGroupEqSpan> groupPerTranslationId = new Dictionary<int, TranslationGroupEqSpan>();

                if (!isFullImport)
                {
                    //if the translationgroup is fully translated, don't import the updated translations
                    bookTranslation.DisableImportOfFullyTranslatedGroups();
                }

                foreach (InputLine line in lines)
                {
                    // Releases the previous row's range before taking column D of this row.
                    ExcelHelper.ReleaseComObject(rangeNewTrans);
                    rangeNewTrans = ws.Range["D" + line.ExcelRow];

                    // A numeric target had no string in the value array, so its text is read from
                    // the cell range through GetVal.
                    if (line.Target.IsNumber)
                    {
                        line.Target.ApplyNumberStringFromRange(rangeNewTrans);
                    }

                    if (!line.IsVariableValue)
                    {
                        // EPPlus cell for the same row in column D. Its rich text is passed
                        // together with the interop range to build the formatted target spans.
                        PxlRange outputCellX = packageSheet.Cells[line.ExcelRow, 4];

                        line.TargetSpans = TranslationExcelToSFFormatConverter.UnformatCellSimplified(line.Target, rangeNewTrans, outputCellX.RichText);

                        targetSpansPerTranslationId[line.TranslationId] = line.TargetSpans;

                        // Only lines linked to a group pass its parent on, so the helper can
                        // complete that group with the new spans.
                        if (line.Group != null)
                        {
                            //pass this group to the translation helper to select the spans that don't already selected with the
                            //match percentage
                            groupPerTranslationId[line.TranslationId] = line.Group.Parent;
                        }
                    }
                    else
                    {
                        //this is a variable value
                        if (line.SourceVariableValue == null)
                        {
                            Console.WriteLine("ImportExcel File: line source variable value is NULL. row: {0}", line.ExcelRow);
                        }
                        else if (line.SourceVariableValue.Variable == null)
                        {
                            Console.WriteLine("ImportExcel File: line source variable value is not assigned to a Variable. row: {0}", line.ExcelRow);
                        }
                        else if (line.SourceVariableValue.Variable.Values == null)
                        {
                            Console.WriteLine("ImportExcel File: line variable hasn't a list of values. row: {0}", line.ExcelRow);
                        }
                        else
                        {
                            // A missing target value is created from the source variable and value
                            // id with IsNotFound set, then added to the variable's Values so that
                            // WriteVariableValues inserts it. An existing value is overwritten
                            // only on a full import when the text differs, and IsDirty marks it
                            // for an update.
                            if (line.TargetVariableValue == null)
                            {
                                // create a new targetvariable value based on the source
                                line.TargetVariableValue = new VariableValue(line.SourceVariableValue.Variable,
                                    line.SourceVariableValue.VariableValueId,
                                    line.Target.Text,
                                    targetLangShort)
                                {
                                    IsNotFound = true
                                };
                                //and add it to the variable  (needs to be added to list of variableTranslations!)
                                line.SourceVariableValue.Variable.Values.Add(line.TargetVariableValue);
                            }
                            else if (line.Target.Text != line.TargetVariableValue.Value && isFullImport)
                            {
                                // assign the new text if the existing target variable value has a different value
                                line.TargetVariableValue.Value = line.Target.Text;
                                line.TargetVariableValue.IsDirty = true;
                            }
                        }
                    }

                    bgWrapper.ReportProgress(false, false);
                }

                // Restores replacements in the target texts and converts quotation marks before
                // the spans are merged into the groups.
                ConvertTargetSpans(lines);

                if (!wordAddInMode)
                {
                    //for validation, set all Target texts of the translations to the source Text
                    //this is important if the Target Translation would be written even without new info (when the format differs it is
                    //still normal to overwrite the target format!)
                    this.bookTranslation.PrepareForNewTargetSpans();
                }

                //use the groups retrieved from the translationHelper if the match percentage is below 100% to complete them
                //with the new imported spans
                translationHelper.AddNewTargetSpansToGroups(bookTranslation, groupPerTranslationId, targetSpansPerTranslationId, null, wordAddInMode);

                // This step and the following ones each catch their own exceptions and record
                // UnknownErrorContinue, so one failing step doesn't stop the write.
                try
                {
                    bookTranslation.CleanUpGroups();
                }
                catch (Exception e)
                {
                    MarkUnknownErrorContinue();
                    Console.WriteLine("ImportExcelFile(): Could not clean up groups. Exception: \r\n\r\n{0}", e);
                }

                bgWrapper.ReportProgress(false, true);

                // Attaches the row comments to their groups before writing, so the comments reach
                // the collected reports.
                MarkGroupsWithComment(lines);

                try
                {
                    bookTranslation.AutoApplyChanges();
                }
                catch (Exception e)
                {
                    MarkUnknownErrorContinue();
                    Console.WriteLine("ImportExcelFile(): Could auto apply changes. Exception: \r\n\r\n{0}", e);
                }

                bgWrapper.ReportProgress(false, true);
                //run s xml validation on all textes changed

                try
                {
                    translationHelper.ValidateTargetTranslations(bookTranslation, isFullImport);
                }
                catch (Exception e)
                {
                    MarkUnknownErrorContinue();
                    Console.WriteLine("ImportExcelFile(): Could Validate Changes. Exception: \r\n\r\n{0}", e);
                }

                if (reportTextChanges)
                {
                    try
                    {
                        bookTranslation.MarkTextChanges();
                    }
                    catch (Exception e)
                    {
                        MarkUnknownErrorContinue();
                        Console.WriteLine("ImportExcelFile(): Could Mark Text Changes for reporting. Exception: \r\n\r\n{0}", e);
                    }
                }

                // The handler is attached only around WriteChanges, so progress is counted just
                // for this run's writes. It is then detached so a later run does not report the
                // same progress twice.
                translationHelper.TranslationIdWritten += translationHelper_TranslationIdWritten;
                List<int> updated = translationHelper.WriteChanges(bookTranslation, false, true);
                translationHelper.TranslationIdWritten -= translationHelper_TranslationIdWritten;

                // Variable values are written after the translations, through separate database
                // calls.
                WriteVariableValues();

                bgWrapper.ReportProgress(true, false);

                //Notify DB that the string has finished updating
                StatusInfo.RemoveTranslationInProgressStatus(this.targetLangShort, updated);

                // Uses the written and reused span ids, so it has to run after WriteChanges.
                if (checkTextLengthVariances)
                {
                    MarkGroupsWithTextLengthVariances();
                }

                // The assignment inside the condition is deliberate. Errors or warnings go into an
                // error-mode report, other reporting issues go into a final-mode report, and
                // either one keeps Excel open for reporting.
                if (atLeastOneReportER = bookTranslation.HasErrorsOrWarnings)
                {
                    CollectBookTranslationForReporting(bookTranslation, true);
                }

                if (bookTranslation.HasReportingIssues)
                {
                    atLeastOneReportER = true;
                    CollectBookTranslationForReporting(bookTranslation, false);
                }

                keepWBOpenForFundamentalErrors = false;

                // Data errors in the book translation don't change Result but are reported as
                // unknown row errors.
                if (bookTranslation.TranslationDataErrors.Count > 0)
                {
                    MarkUnknownRowError();
                }

                // Only a successful import reaches this move; in Word add-in mode the file stays
                // where it is.
                MoveToFinishedFolder();
            }
            else
            {
                // Error branch: nothing is imported, the workbook stays open and is shown, and a
                // copy with the error column is saved as the conflict report.
                atLeastOneReportER = true;

                this.keepWBOpenForFundamentalErrors = this.ShowXlAppForFundamentalErrors = true;

                FillInFundamentalErrorDescriptions(lines);

                ExcelHelper.ReleaseComObject(errorRange);
                // Writes the error column header into row 1, above the descriptions that
                // FillInFundamentalErrorDescriptions placed from row 2 on.
                errorRange = ws.Range[string.Format("{0}1", ExcelHelper.GetColumnLetter(errorCol))];
                errorRange.Value2 = SharedTextResources.ExcelFileCreator_ErrorHeader;

                string reportFileName = GetConflictOrFinalReportFilename(true, false);

                // Records the saved report under FundamentalErrorsInData together with the
                // language names, so the report listing can show it.
                TranslationReportEntry errorEntry = GetReportEntryPrivate(TranslationImportReportCategory.FundamentalErrorsInData);
                errorEntry.Files.Add(new TranslationReportFileEntry(errorEntry)
                {
                    ReportFileName = reportFileName,
                    OriginalFileName = CurrentImportFileName,
                    SourceLanguage = sourceLangLong,
                    TargetLanguage = targetLangLong
                });

                // SaveAs writes the workbook under the report name, and from then on the open
                // workbook refers to that file, not to the imported one.
                wb.SaveAs(reportFileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange);
            }

            // Kept across files: once any file needs reporting, Excel stays open for reporting.
            keepXlOpenForReporting |= atLeastOneReportER;

            // When review reports will be created, the Excel application is not shown for
            // fundamental errors.
            if (bookTranslationsForReporting.Count > 0)
            {
                this.ShowXlAppForFundamentalErrors = false;
            }

            // CloseIfLastFile runs first. Reports are then created only after the last file, from
            // the book translations gathered over all calls.
            CloseIfLastFile();

            if (IsLastFile())
            {
                CreateReports();
            }

            return Result;
        }

        /// <summary>
        /// Inserts the values flagged IsNotFound and updates those flagged IsDirty across all
        /// loaded variables. Nothing happens when no variable rows were read.
        /// </summary>
        private void WriteVariableValues()
        {
            if (this.variableTranslation != null)
            {
                dbManager.AddVariableValueTranslations(
                    variableTranslation.SelectMany(v => v.Values.Where(val => val.IsNotFound)).ToList());

                dbManager.UpdateVariableValueTranslations(
                    variableTranslation.SelectMany(v => v.Values.Where(val => val.IsDirty)).ToList());
            }
        }

        /// <summary>
        /// Skipped in Word add-in mode. A non-null message from the move becomes a
        /// NotMovedToFinishedFolder entry for this file.
        /// </summary>
        private void MoveToFinishedFolder()
        {
            if (!wordAddInMode)
            {
                string warning;
                if ((warning = ExcelHelper.MoveFileToFinishedFolderReturnMessage(CurrentImportFileName)) != null)
                {
                    TranslationReportEntry reportEntry = GetReportEntryPrivate(TranslationImportReportCategory.NotMovedToFinishedFolder);
                    reportEntry.Files.Add(new TranslationReportFileEntry(reportEntry) { Message = warning, OriginalFileName = CurrentImportFileName });
                }
            }
        }



        /// <summary>
        /// Adds a file entry with CriticalErrorMessage on every call, without the duplicate check
        /// that AddFileNameOnce uses.
        /// </summary>
        private void AddCriticalErrorToReport(TranslationImportReportCategory category)
        {
            TranslationReportEntry reportEntry = GetReportEntryPrivate(category);
            reportEntry.Files.Add(new TranslationReportFileEntry(reportEntry)
            {
                OriginalFileName = CurrentImportFileName,
                Message = CriticalErrorMessage
            });
        }

        /// <summary>
        /// Creates the entry for a category with an empty file list on first use, so callers can
        /// add files without null checks. There is one entry per category for the importer's
        /// lifetime.
        /// </summary>
        private TranslationReportEntry GetReportEntryPrivate(TranslationImportReportCategory category)
        {
            if (!reportEntries.ContainsKey(category))
            {
                reportEntries.Add(category, new TranslationReportEntry(category) { Files = new List<TranslationReportFileEntry>() });
            }

            var entry = reportEntries[category];

            return entry;
        }

        /// <summary>
        /// Collects the changed target spans in the Book Translation Error
        /// Structure for report creation
        /// </summary>
        /// <param name="bookTranslation"></param>
        private void CollectBookTranslationForReporting(BookTranslationWrapper bookTranslation, bool errorReportMode)
        {
            // errorReportMode selects which report file name is used, and it is passed on to the
            // helper along with that name.
            string fileNameShort = GetConflictOrFinalReportFilename(errorReportMode, false);

            this.translationHelper.CollectBookTranslationForReporting(bookTranslation, bookTranslationsForReporting, errorReportMode,
                fileNameShort, CurrentImportFileName);
        }

        /// <summary>
        /// Turns each written translation id into progress steps. It finds the id's position in
        /// sheet order and reports one step for each position passed since the last mark. With the
        /// mark at 2 and the id at 5, three steps are reported and 5 becomes the mark. Ids that are
        /// not found (index -1) or lie behind the mark report nothing, and a repeated id maps to
        /// its first position.
        /// </summary>
        private void translationHelper_TranslationIdWritten(object sender, TranslationHelper.TranslationIdEventArgs e)
        {
            try
            {
                int index = this.lineTranslationIds.IndexOf(e.TranslationdId);
                if (index > this.lastWrittenTranslationIdIndex)
                {
                    for (int i = 0, count = index - lastWrittenTranslationIdIndex; i < count; i++)
                    {
                        bgWrapper.ReportProgress(false, false);
                    }
                    this.lastWrittenTranslationIdIndex = index;
                }
            }
            catch (Exception ex)
            {
                // when progress is used on background worker,
                // exception is swallowed and therefore we write it manually
                System.Console.WriteLine("translationHelper_TranslationIdWritten ERROR:\r\n{0}\r\n\r\n", ex);
            }
        }

        /// <summary>
        /// create excel report files for all TranslationBooks that need a report
        /// </summary>
        private void CreateReports()
        {
            // Uses all book translations gathered during the import, together with the shared
            // Excel application.
            this.ExcelFileCreatorForReports = new ExcelFileCreatorSimplified(this.bookTranslationsForReporting, this.dbManager, this.xlApp);
            this.ExcelFileCreatorForReports.CreateExcelFilesForReporting();
        }

        /// <summary>
        /// Gets the written and reused span ids, finds the translation sets whose text lengths
        /// vary, and marks those in the book translation.
        /// </summary>
        private void MarkGroupsWithTextLengthVariances()
        {
            Dictionary<int, int> wrtTransSetId, reusedTransSetId;
            bookTranslation.GetWrittenSpanAndTranslationIdsForReport(out wrtTransSetId, out reusedTransSetId);

            CheckTextLengthVariances checkTextLength = new CheckTextLengthVariances(wrtTransSetId, reusedTransSetId);
            List<int> foundTextVariances = checkTextLength.GetTranslationSetIdsWithVariance();

            this.bookTranslation.MarkTextLengthVariances(foundTextVariances);
        }

        /// <summary>
        /// userComments is keyed by Excel row. Only rows linked to a group get the comment, and the
        /// group's parent is then forced into the report.
        /// </summary>
        private void MarkGroupsWithComment(List<InputLine> lines)
        {
            foreach (InputLine line in lines)
            {
                if (userComments.ContainsKey(line.ExcelRow) && line.Group != null)
                {
                    line.Group.CauseOfReport |= ReportingIssuesCategory.UserComments;
                    line.Group.UserComment = userComments[line.ExcelRow];
                    line.Group.Parent.ShowInReport = true;
                }
            }
        }

        /// <summary>
        /// Replaces ASCII quotation marks in the target spans. Spans and text are replaced only
        /// when a conversion happened, which keeps the two in step.
        /// </summary>
        private void ConvertQuotationMarks(InputLine line)
        {
            var spans = line.TargetSpans;
            var qmsResult = spanSegmentationQuot.ReplaceQuotationMarksASCIIToTypographic(ref spans);

            if (qmsResult.HasFlag(QuotationMarkReplacementResult.ConversionPerformed))
            {
                line.TargetSpans = spans;
                line.Target.Text = spans.GetText();
            }
        }
        #endregion

        #region Private -----------------------------

        /// <summary>
        /// Builds one string per sheet row from 2 to lastRowNumber and writes them as a block into
        /// the error column. For lastRowNumber 10 the array has 9 rows, and row 5 goes to index 3.
        /// Rows without an error stay null and give empty cells; the whole column gets the error
        /// colour, a width of 40 and wrapped text.
        /// </summary>
        private void FillInFundamentalErrorDescriptions(List<InputLine> lines)
        {
            //write error in range

            string[,] errors = new string[this.lastRowNumber - 1, 1];

            foreach (InputLine line in lines)
            {
                if (line.Error != null)
                {
                    string s = null;
                    switch (line.Error.Value)
                    {
                        case LineError.SourceTextsNotEqual:
                            s = string.Format(SharedTextResources.TranslationReadInError_SourceTextsNotEqual_Format, "B", line.ExcelRow, line.SourceTextOriginal);
                            break;
                        case LineError.UnknownTranslationId:
                            s = string.Format(SharedTextResources.TranslationReadInError_UnknownTranslationId_Format, "A", line.ExcelRow);
                            break;
                        case LineError.MalformedTranslationId:
                            s = string.Format(SharedTextResources.TranslationReadInError_MalformedTranslationId_Format, "A", line.ExcelRow);
                            break;
                        case LineError.EmptyTexts:
                            // The empty-text message carries no cell address.
                            s = SharedTextResources.TranslationReadInError_EmptyTexts;
                            break;
                        case LineError.UnknownVariableName:
                            s = string.Format(SharedTextResources.TranslationReadInError_UnknownVariableName_Format, "A", line.ExcelRow);
                            break;
                        case LineError.UnknownVariableValueId:
                            s = string.Format(SharedTextResources.TranslationReadInError_UnknownVariableValueId_Format, "A", line.ExcelRow, line.VariableName);
                            break;
                        // Any other value leaves s null, which gives an empty cell even for an
                        // error row.
                        default:
                            break;
                    }

                    errors[line.ExcelRow - 2, 0] = s;
                }
            }

            // Determined only here, after the descriptions are built, and reused by the caller for
            // the header cell.
            errorCol = GetErrorColumn();

            ExcelHelper.ReleaseComObject(errorRange);
            errorRange = ws.Range[string.Format("{0}{1}:{0}{2}", ExcelHelper.GetColumnLetter(errorCol), 2, lastRowNumber)];
            errorRange.Value2 = errors;
            ExcelHelper.ReleaseComObject(interior);
            interior = errorRange.Interior;

            interior.Color = ExcelFileCreatorBase.BGError;
            errorRange.ColumnWidth = 40;
            ((XlRange)errorRange).WrapText = true;
        }



        /// <summary>
        /// Excel returns numeric cells as double, and the cast truncates, so 12.7 becomes 12.
        /// Strings must parse as an int, so '12a' fails. Any other type, including null, also
        /// fails.
        /// </summary>
        private bool ConvertTranslationId(object transIdValue, ref int transIdInt)
        {

            if (transIdValue is double)
            {
                transIdInt = (int)((double)transIdValue);
                return true;
            }
            else if (transIdValue is string && int.TryParse((string)transIdValue, out transIdInt))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only non-variable lines that have spans and a non-empty target are processed, and
        /// numeric targets are left as read. A failing row is logged and counted as an unknown row
        /// error, but the other rows are still converted.
        /// </summary>
        private void ConvertTargetSpans(List<InputLine> lines)
        {
            foreach (InputLine line in lines.Where(l => l != null && !l.IsVariableValue).ToList())
            {
                try
                {

                    List<SFSpan> spans = line.TargetSpans;
                    InputLineValue val = line.Target;

                    //targetSpans will be null if rangeNewTrans value is null
                    if (spans != null && !val.IsNull)
                    {
                        if (!val.IsNumber)
                        {

                            //restore replacements
                            val.Text = spans.RestoreReplacementsSimple(val.Text);

                            if (convertQuotationMarks)
                            {
                                ConvertQuotationMarks(line);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("ConvertTargetSpans() failed. Row: {0}, translationid {1}. Exception: \r\n\r\n{2}",
                        line.ExcelRow, line.TranslationId, e);
                    MarkUnknownRowError();
                }
            }
        }


        /// <summary>
        /// Loads the groups for the distinct ids of the non-variable rows. An exception is handled
        /// like a reported fundamental error: it records UnknownError and returns false. On
        /// success, auto-translation is tried, the current targets are buffered when text changes
        /// are reported, and the variable values are loaded.
        /// </summary>
        private bool GetExistingTranslations(List<InputLine> lines)
        {
            bool fundamentalErrors;

            this.translationHelper = new TranslationHelper(this.sourceLangShort, this.targetLangShort);

            var existingTransIds = lines.Where(line => !line.IsVariableValue).Select(line => line.TranslationId).Distinct().ToList();

            try
            {

                this.bookTranslation = translationHelper.GetTranslationGroups(existingTransIds, config.GetExcelExactFormatting(),
                    false, out fundamentalErrors);
            }
            catch (Exception e)
            {
                Console.WriteLine("GetExistingTranslations(): Error at GetTranslationGroups():\r\n{0}\r\n\r\n", e);
                fundamentalErrors = true;
            }

            if (fundamentalErrors)
            {
                MarkUnknownError();
                return false;
            }

            this.translationHelper.TryAutoTranslate(this.bookTranslation);

            // Buffered before any new spans are merged, so the text change report can compare the
            // old targets with the new ones.
            if (reportTextChanges)
            {
                //needed for textchange report
                this.bookTranslation.BufferCurrentTargetSimpleSpans();
            }

            GetExistingVariableTranslations(lines);

            return true;
        }

        /// <summary>
        /// Only distinct variable names are requested; when there are none, variableTranslation
        /// stays null.
        /// </summary>
        private void GetExistingVariableTranslations(List<InputLine> lines)
        {
            this.variableTranslation = null;
            var existingVariableNames = lines.Where(line => line.IsVariableValue).Select(line => line.VariableName).Distinct().ToArray();
            if (existingVariableNames.Length > 0)
            {
                this.variableTranslation = dbManager.GetVariablesAndLanguageBasedValues(existingVariableNames, this.sourceLangShort, this.targetLangShort);
            }
        }

        /// <summary>
        /// checks that the text in the imported Excel File hasn't been changed (compares original text)
        /// updates the target span accordingly
        /// Assigns the originalTranslations to the lines so that the can be updated when the text in the 
        /// excel file conatins number formatting commands 
        /// (date order will be reverted on new value save)
        /// </summary>
        /// <param name="lines"></param>
        private void LinkInputLinesToExistingTranslations(List<InputLine> lines)
        {
            // Only lines without a reading error are linked and validated.
            foreach (InputLine line in lines.Where(l => l.Error == null).ToList())
            {
                // A numeric source has no text yet, so it is taken from column B before validation
                // compares it.
                if (line.Source.IsNumber)
                {
                    //update text in case number earlier  had number formatting
                    line.Source.ApplyNumberStringFromRange(cells[line.ExcelRow, 2]);
                }

                if (!line.IsVariableValue)
                {
                    line.Group = bookTranslation.GetSourceGroup(line.TranslationId);
                    line.ValidateAgainstGroup(bookTranslation);
                }
                else
                {
                    line.TryAssignVariableValues(this.variableTranslation, this.sourceLangShort, this.targetLangShort);
                }
            }
        }


        #region ITranslationImportReporter

        //combine with Excel Close Report Entry
        public TranslationReportEntry GetReportEntryForCategory(TranslationImportReportCategory category, TranslationReportEntry addTo = null)
        {
            TranslationReportEntry reportEntry;

            if (!reportEntries.TryGetValue(category, out reportEntry))
            {
                reportEntry = null;
            }

            if (ExcelFileCreatorForReports != null)
            {
                return ExcelFileCreatorForReports.GetReportEntryForCategory(category, reportEntry);
            }
            else
                return reportEntry;

        }
        #endregion

        #region Unknown Error Functions

        //Unknown error while importing

        public void MarkUnknownError()
        {
            // Each unknown-error helper records the current file at most once per category,
            // however often it is called.
            TranslationReportEntry reportEntry = GetReportEntryPrivate(TranslationImportReportCategory.UnknownError);
            AddFileNameOnce(reportEntry);
        }

        public void MarkUnknownErrorContinue()
        {
            TranslationReportEntry reportEntry = GetReportEntryPrivate(TranslationImportReportCategory.UnknownErrorContinue);
            AddFileNameOnce(reportEntry);
        }

        private void MarkUnknownRowError()
        {
            TranslationReportEntry reportEntry = GetReportEntryPrivate(TranslationImportReportCategory.UnknownRowErrors);
            AddFileNameOnce(reportEntry);
        }

        /// <summary>
        /// Duplicates are found by original file name, so repeated errors in one file add only one
        /// entry.
        /// </summary>
        private void AddFileNameOnce(TranslationReportEntry reportEntry)
        {
            if (!reportEntry.Files.Exists(file => file.OriginalFileName == CurrentImportFileName))
            {
                reportEntry.Files.Add(new TranslationReportFileEntry(reportEntry) { OriginalFileName = CurrentImportFileName });
            }
        }
        #endregion

        #endregion


        #endregion--------------------------------------------------------------------------
        #region Objects --------------------------------------------------------------------
        /// <summary>
        /// One sheet row: the parsed id or variable identifier, the source and target values, the
        /// linked group or variable values, and at most one error.
        /// </summary>
        private class InputLine
        {
            #region Properties -----------------
            /// <summary>
            /// corresponds to a translation variable id or a variable value id
            /// </summary>
            public int TranslationId { get; set; }

            public bool IsVariableValue { get; set; }

            public int VariableValueId { get; set; }

            public string VariableName { get; set; }

            public string SourceTextOriginal { get; set; }

            public InputLineValue Source { get; set; }

            public InputLineValue Target { get; set; }

            public List<SFSpan> TargetSpans { get; set; }

            public int ExcelRow { get; set; }

            public TranslationGroupEqBounds Group { get; set; }

            public VariableValue SourceVariableValue { get; set; }

            public VariableValue TargetVariableValue { get; set; }

            public LineError? Error { get; set; }

            #endregion

            #region Methods ---------------------
            /// <summary>
            /// Accepts the sheet's source text when it equals either the replaced or the plain
            /// stored source text; SourceTextOriginal takes the replaced text when it is present.
            /// Without a group, the id counts as unknown only when DetectTranslationUnkownError
            /// returns false.
            /// </summary>
            internal void ValidateAgainstGroup(BookTranslationWrapper bookTranslation)
            {
                //if translationset found
                if (Group != null)
                {
                    var group = Group.Parent;

                    this.SourceTextOriginal = group.SourceTextReplaced ?? group.SourceText;

                    if (Source.Text != this.SourceTextOriginal && Source.Text != group.SourceText)
                    {
                        this.Error = LineError.SourceTextsNotEqual;
                    }
                }
                else if (!bookTranslation.DetectTranslationUnkownError(TranslationId))
                {
                    this.Error = LineError.UnknownTranslationId;
                }

            }
            /// <summary>
            /// Looks up the variable by name, then the source value by language and value id. A
            /// text mismatch sets SourceTextsNotEqual but the target value is still looked up; a
            /// missing variable or value sets the matching unknown error.
            /// </summary>
            internal void TryAssignVariableValues(List<Variable> variableTranslation, string sourceLangShort, string targetLangShort)
            {
                Variable var = variableTranslation.FirstOrDefault(v => v.Name == VariableName);
                if (var != null)
                {
                    SourceVariableValue = var.Values.FirstOrDefault(val => val.LanguageShort == sourceLangShort && val.VariableValueId == VariableValueId);

                    if (SourceVariableValue != null)
                    {
                        this.SourceTextOriginal = SourceVariableValue.Value;
                        if (this.SourceTextOriginal != Source.Text)
                        {
                            Console.WriteLine("TryAssignVariableValues() Variable: '{0}', value {1}. Texts not equal.\r\noriginal: '{2}'  found: '{3}'",
                                VariableName, VariableValueId, this.SourceTextOriginal, Source.Text);
                            this.Error = LineError.SourceTextsNotEqual;
                        }
                        TargetVariableValue = var.Values.FirstOrDefault(val => val.LanguageShort == targetLangShort && val.VariableValueId == VariableValueId);
                    }
                    else
                    {
                        Console.WriteLine("TryAssignVariableValues() Could not find source variable value with id '{0}', Variable: '{1}'", VariableValueId, VariableName);
                        this.Error = LineError.UnknownVariableValueId;
                    }
                }
                else
                {
                    Console.WriteLine("TryAssignVariableValues() Could not find variable '{0}'", VariableName);
                    this.Error = LineError.UnknownVariableName;
                }
            }
            #endregion
        }

        /// <summary>
        /// Wraps one cell value. Null sets IsNull, and any non-string sets IsNumber with Text left
        /// null until ApplyNumberStringFromRange runs. Source strings get their replacements
        /// restored unless exact formatting is on, and target strings are trimmed, so ' Hallo '
        /// becomes 'Hallo'.
        /// </summary>
        public class InputLineValue
        {
            #region Properties -----------------

            public String Text { get; set; }

            public bool IsNumber { get; private set; }

            public bool IsNull { get; private set; }
            #endregion

            #region ctor ----------------------------

            public InputLineValue(object value, bool isSource, bool exactFormatting)
            {
                IsNull = (value == null);
                if (!IsNull)
                {
                    Text = value as string;
                    if (Text == null)
                    {
                        IsNumber = true;
                    }
                    else if (isSource && !exactFormatting)
                    {
                        Text = FormatStringConverter.RestoreReplacementsSimple(null, Text);
                    }
                    else if (!isSource)
                    {
                        Text = Text.Trim();
                    }
                }
            }
            #endregion

            #region Public Methods -------------------

            /// <summary>
            /// Replaces Text with the string that GetVal reads from the range, and updates IsNumber
            /// from it.
            /// </summary>
            public void ApplyNumberStringFromRange(XlRange range)
            {
                bool isNum;
                Text = TranslationExcelToSFFormatConverter.GetVal(range, out isNum);
                IsNumber = isNum;
            }
            #endregion Public Methods
        }

        /// <summary>
        /// Fundamental row errors: any one of them blocks the import and is written to the error
        /// column.
        /// </summary>
        private enum LineError
        {
            SourceTextsNotEqual,
            UnknownTranslationId,
            MalformedTranslationId,
            EmptyTexts,
            UnknownVariableName,
            UnknownVariableValueId,
        }
        #endregion
    }
}
