/*
 * Imports a translated Excel worksheet back into the database. Column A holds translation set ids,
 * column B the exported source text and column D the translation. importExcelFile opens the
 * workbook twice, through Excel interop for cell access and writing messages, and through an
 * OfficeOpenXml package for rich-text runs. It then collects the ids, bulk-loads current source
 * and target spans and their style duplicates, and turns each row into a TranslationImportInfo in
 * spansToWrite. After validation it writes the spans, auto-translating style duplicates, and
 * produces a conflict or report workbook. The many dictionaries are shared state. They are filled
 * in importExcelFile, extended lazily by CollectTargetSpans and read by WriteTargetSpans and
 * WriteFinalReport, so the call order inside importExcelFile matters.
 */
namespace SingleFeeder
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Windows;
    using Microsoft.Office.Interop.Excel;
    using OfficeOpenXml;
    using OfficeOpenXml.Style;
    using Telerik.Windows.Controls;

    /// <summary>
    /// This class derives from ExcelFileImporterBase and implements its
    /// method importExcelFile.
    /// </summary>
    public class ExcelFileImporterComplex : ExcelFileImporterBase
    {
        #region constants

        /// <summary>
        /// Threshold for warning message, called if differences in translation text length 
        /// reaches this constant in percentage.
        /// </summary>
        private const int textEqualWarnPercentage = 50;

        #endregion constants

        #region fields

        /// <summary>
        /// A worker to report the progress of the insert run to the Excel file reader
        /// </summary>
        private BackgroundWorker worker;

        /// <summary>
        /// The XamlValidator to check translated styles in the new files against
        /// the original file's styles in the database
        /// </summary>
        private XamlValidator validator;

        /// <summary>
        /// The path to the Excel file
        /// </summary>
        public string path;

        /// <summary>
        /// The ID of the book in the database
        /// </summary>
        private int bookId;

        /// <summary>
        /// The tree ID as DocumentTree, needed to determine whether a book is imported
        /// </summary>
        private DocumentTree tree;

        /// <summary>
        /// Determines if the file is to be fully imported,
        /// i.e. also not yet translated texts
        /// </summary>
        private bool isFullImport;

        /// <summary>
        /// The helper functions instance
        /// </summary>
        private IHelperFunctions helper;
        /// <summary>
        /// When false, the row loop does not call CollectTargetSpans. Each row that has a nonzero
        /// id and target text is then counted as failed.
        /// </summary>
        private bool noErrorInDB = true;

        /// <summary>
        /// Enables the text length variance check in WriteFinalReport. Setting it is also enough on
        /// its own to make importExcelFile write the final report after a successful import.
        /// </summary>
        private bool checkTextLengthVariances;

        /// <summary>
        /// Maps the worksheet row number to the translation set id read from column A of that row.
        /// Keys are unique row numbers, but values can repeat, and one zero id can appear.
        /// </summary>
        private Dictionary<int, int> allTranslationSetIds;
        /// <summary>
        /// Translation set ids with a closed, in-use or being-edited status, filled by
        /// GetBlockedTranslationIds just before validation.
        /// </summary>
        private List<int> blockedTranslationSetIds;
        /// <summary>
        /// Maps a translation set id to the style set id of its first target-language span. It is
        /// filled by the bulk load and extended for rows loaded later.
        /// </summary>
        private Dictionary<int, int> oldStyleSetIds;
        /// <summary>
        /// Maps a translation set id to its target-language span id. GetSpanDuplicates and
        /// WriteTargetSpans read it.
        /// </summary>
        private Dictionary<int, int> oldSpanIds;
        /// <summary>
        /// Maps a translation set id to the target span id created by WriteTargetSpans. Ids already
        /// in oldSpanIds are not added, so the two key sets stay disjoint.
        /// </summary>
        private Dictionary<int, int> newSpanIds;
        /// <summary>
        /// Source-language counterpart of oldStyleSetIds.
        /// </summary>
        private Dictionary<int, int> srcStyleSetIds;
        /// <summary>
        /// Maps a translation set id to its source-language span id.
        /// </summary>
        private Dictionary<int, int> srcSpanIds;
        /// <summary>
        /// Maps a translation set id to its current target spans. The bulk load stores an empty
        /// list for an id without spans.
        /// </summary>
        private Dictionary<int, List<SFSpan>> allOldSpans;
        /// <summary>
        /// Maps a translation set id to the source spans of other translation sets with the same
        /// style, keyed by the duplicate's translation set id.
        /// </summary>
        private Dictionary<int, Dictionary<int, List<SFSpan>>> allDuplicateSourceSpans;
        /// <summary>
        /// Target-language counterpart of allDuplicateSourceSpans, filled by the target pass of
        /// GetSpanDuplicates.
        /// </summary>
        private Dictionary<int, Dictionary<int, List<SFSpan>>> allDuplicateTargetSpans;
        /// <summary>
        /// Maps a source span id to its paired target span id. The source pass of GetSpanDuplicates
        /// produces it, and the target pass and WriteTargetSpans use it.
        /// </summary>
        private Dictionary<int, int> spanIdsSourceTarget;
        /// <summary>
        /// Maps a span id to its target text. Texts of paired target spans found during the source
        /// duplicate search are merged in.
        /// </summary>
        private Dictionary<int, string> allOldTexts;
        /// <summary>
        /// Maps a translation set id to its source spans. The bulk load stores an empty list for an
        /// id without spans.
        /// </summary>
        private Dictionary<int, List<SFSpan>> allSourceSpans;
        /// <summary>
        /// Maps a span id to its source-language text.
        /// </summary>
        private Dictionary<int, string> allSourceTexts;
        /// <summary>
        /// One entry per row accepted by CollectTargetSpans. CleanUpLinkedTranslationIds,
        /// ValidateSpansToWrite and WriteTargetSpans use it in that order.
        /// </summary>
        private List<TranslationImportInfo> spansToWrite;
        /// <summary>
        /// Created only when source and target language are equal; otherwise it stays null and
        /// RestoreComments does nothing.
        /// </summary>
        private CommentIdBuffer commentIdBuffer;
        #endregion fields

        #region Properties

        /// <summary>
        /// Gets a value indicating whether approved translations in the database have been skipped.
        /// </summary>
        public bool ApprovedTranslationsSkipped { get; private set; }

        /// <summary>
        /// Gets the path to the warning report file.
        /// </summary>
        public string WarningFilepath { get; private set; }

        /// <summary>
        /// Gets the path to the conflict report file.
        /// </summary>
        public string ConflictFilepath { get; private set; }

        #endregion Properties

        /// <summary>
        /// When true, CollectTargetSpans skips all work and reports success for the row.
        /// </summary>
        private bool ingoreAll = false;
        private bool replaceAll = false;
        /// <summary>
        /// A single instance is passed to every UnformatCell call of this import.
        /// </summary>
        private PictureTranslationHelper picHelper = new PictureTranslationHelper();
        /// <summary>
        /// Counts rows whose column D text equals column B. importExcelFile compares it with half
        /// the number of ids to decide whether to ask the user.
        /// </summary>
        private int countTextsEqual;
        /// <summary>
        /// Translation set ids whose previous translation was copied into column 6 by
        /// ReportTextChange. WriteFinalReport maps them back to rows.
        /// </summary>
        private List<int> idsWithTextChange = new List<int>();
        /// <summary>
        /// Accumulates every error written to the error column during one import, with file name
        /// and cell.
        /// </summary>
        public List<TranslationError> translationErrors = new List<TranslationError>();

        /// <summary>
        /// Total progress steps: one per data row while reading, and one per spansToWrite entry
        /// while writing.
        /// </summary>
        private int numberOfRuns;
        /// <summary>
        /// Progress is reported on every modValue-th step. importExcelFile keeps it at least 1 so
        /// the modulo in ReportProgress never divides by zero.
        /// </summary>
        private int modValue;
        private int progress;

        private string additionalErrorInformation = SharedTextResources.ExcelFileImporterComplex_constAdditionalErrorInformation;

        #region constructor

        /// <summary>
        /// Only stores the settings and resolves the helper. Nothing is opened until
        /// importExcelFile runs.
        /// </summary>
        public ExcelFileImporterComplex(string path, int bookId, DocumentTree tree, IDatabaseCommands dbManager, BackgroundWorker worker, bool isFullImport, string userSourceLang, string userTargetLang, bool detectTargetLang, bool checkTextLengthVariances, bool reUseExcel, bool reportTextChanges, bool convertQuotationMarks, bool wordAddInMode = false)
        {
            this.path = path;
            this.bookId = bookId;
            this.tree = tree;
            this.dbManager = dbManager;
            this.worker = worker;
            this.worker = worker;
            this.isFullImport = isFullImport;
            this.userSourceLang = userSourceLang;
            this.userTargetLang = userTargetLang;
            this.helper = SF_Resolver.Resolve<IHelperFunctions>();
            this.detectTargetLang = detectTargetLang && !wordAddInMode; // In the Word AddIn the user language is a given constant value
            this.checkTextLengthVariances = checkTextLengthVariances;
            this.reUseExcel = reUseExcel;
            this.reportTextChanges = reportTextChanges;
            this.convertQuotationMarks = convertQuotationMarks;
            this.wordAddInMode = wordAddInMode;
        }

        #endregion constructor

        /// <summary>
        /// Method to parse an Excel with translated texts and insert it into the database as a book.
        /// </summary>
        /// <returns>True if it could be parsed without errors.</returns>
        public bool importExcelFile()
        {
            // Reset on every call, so a second import does not mix rows from an earlier run.
            allTranslationSetIds = new Dictionary<int, int>();
            // The result is recorded through ReportResult(false) before returning, so Result
            // reflects the failure.
            if (!ExcelHelper.OpenExcelApp(false, reUseExcel, out this.xlApp))
            {
                return this.ReportResult(false);
            }

            // The third argument opens the workbook read-only. Messages and reports written later
            // are saved under another name by SaveConflictOrWarningFile.
            this.wb = xlApp.Workbooks.Open(path, Missing.Value, true, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
            if (!ExcelHelper.OpenFirstWorksheet(this.wb, out this.ws))
            {
                return this.ReportResult(false);
            }

            this.cells = ws.Cells;
            // Removing protection lets error messages, variance notes and old texts be written
            // into the sheet.
            ws.Unprotect(Missing.Value);

            // The same file is opened as a package because the interop cells do not give the
            // rich-text runs that UnformatCell needs for columns B and D.
            if (!ExcelHelper.OpenExcelPackageSheet(path, out excelPackage, out packageSheet, out tempPath))
            {
                return this.ReportResult(false);
            }

            // The current worksheet row; it starts at 2 because row 1 holds the headers.
            int row = 2;
            // Seeded with a non-empty value so the first empty check before the row loop passes.
            string targetText = "a";
            string emptyCheck = "a";
            bool translationSetIdReadInError = false;
            if (!wordAddInMode)
            {
                // Header detection fills the long and short language names. In the Word add-in
                // mode they come from the constructor arguments instead.
                if (!DetectHeaderColumns())
                {
                    return false;
                }
            }
            else
            {
                sourceLangLong = userSourceLang;
                targetLangLong = userTargetLang;
                sourceLangShort = dbManager.GetLanguageShort(sourceLangLong);
                targetLangShort = dbManager.GetLanguageShort(targetLangLong);
            }

            if (convertQuotationMarks)
            {
                // Built only when quotation marks are converted; CollectTargetSpans uses it per
                // row.
                spanSegmentationQuot = new SpanSegmentation(targetLangShort);
            }

            // One zero id (a new translation) is accepted; a second zero id ends the scan of
            // column A.
            bool newTranslationSetIdOccurence = false;

            // Collect all translation set ids for each row
            this.spansToWrite = new List<TranslationImportInfo>();
            // Column A is scanned from the header downwards until the first empty cell. With a
            // header and ten data rows in rows 2 to 11, lastRowNumber ends at 12, the empty row.
            lastRowNumber = 1;
            testRange = cells[this.lastRowNumber, 1];
            while (!string.IsNullOrEmpty(testRange.Text))
            {
                lastRowNumber++;
                // The previous COM range is released before the next cell is fetched, so each cell
                // reference is freed.
                ExcelHelper.ReleaseComObject(testRange);
                testRange = cells[this.lastRowNumber, 1];

                int parsedId = -1;
                // Numeric cells arrive as double and text cells as string. Any other value adds no
                // entry, and the row loop later fails to look that row up and reports a read
                // error.
                if (testRange.Value is double || (testRange.Value is string && int.TryParse((string)testRange.Value, out parsedId)))
                {
                    try
                    {
                        int id;
                        // A positive parsed string wins. Otherwise the value is converted, for
                        // example 42.0 becomes 42, and an out-of-range double throws into the
                        // catch below.
                        if (parsedId > 0)
                        {
                            id = parsedId;
                        }
                        else
                        {
                            id = Convert.ToInt32(testRange.Value);
                        }

                        if (id == 0 && !newTranslationSetIdOccurence)
                        {
                            newTranslationSetIdOccurence = true;
                        }
                        else if (id == 0 && newTranslationSetIdOccurence)
                        {
                            // On the second zero, lastRowNumber still points at that row. The row
                            // loop stops before it, because it runs only while row is below
                            // lastRowNumber.
                            break;
                        }

                        // Keyed by lastRowNumber, which grows on every pass, so Add cannot meet a
                        // duplicate key.
                        allTranslationSetIds.Add(lastRowNumber, id);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Excel Import: Invalid Translation-Id in Cell A{0}. Exception: {1}", row, e);
                        AddTranslationError("Ungültiger Eintrag in der Zelle. Es wurde ein Zahlenwert erwartet.", "A", row);

                        // Stops the scan. The row loop is then skipped and the import fails
                        // without a conflict file.
                        translationSetIdReadInError = true;
                        break;
                    }
                }
            }

            // Load the current source and target spans of all translation set ids
            newSpanIds = new Dictionary<int, int>();
            // The list can contain the same id several times and a zero. GetCurrentTranslations
            // returns one map entry per distinct id.
            List<int> translationSetIds = allTranslationSetIds.Values.ToList();
            allOldSpans = GetCurrentTranslations(targetLangShort, translationSetIds, out oldStyleSetIds, out oldSpanIds, out allOldTexts);
            // The out dictionaries set up the source-side caches that CollectTargetSpans extends
            // for rows not found here.
            allSourceSpans = GetCurrentTranslations(sourceLangShort, translationSetIds, out srcStyleSetIds, out srcSpanIds, out allSourceTexts);

            // Also get spans that duplicate those spans in style
            allDuplicateSourceSpans = new Dictionary<int, Dictionary<int, List<SFSpan>>>();
            // The source pass must run first. It sets spanIdsSourceTarget and adds paired texts to
            // allOldTexts, and the target pass uses both.
            GetSpanDuplicates(true);
            allDuplicateTargetSpans = new Dictionary<int, Dictionary<int, List<SFSpan>>>();
            GetSpanDuplicates(false);

            // Needs allDuplicateSourceSpans, so it runs after both duplicate searches.
            BufferComments();

            // Example: lastRowNumber 12 gives (12 - 2) * 2 = 20 runs and modValue 1. With 400
            // runs, modValue is 20.
            numberOfRuns = (lastRowNumber - 2) * 2;
            modValue = Math.Max(1, numberOfRuns / 20);
            progress = 0;
            // The value -3 is sent as the progress percentage, with the total number of runs as
            // user state.
            worker.ReportProgress(-3, numberOfRuns);

            DateTime start = DateTime.Now;
            Microsoft.Office.Interop.Excel.Range dataRange = null;

            // Get target spans and write to DB
            // Sets are obtained both from Excel and from database and then pairwise compared
            dataRange = ws.Range["A1", string.Concat("D", this.lastRowNumber)];

            this.CollectUserComments();    //for comments in report

            countTextsEqual = 0;

            // The cell values are read as one array before the loop instead of cell by cell
            object[,] cellArray = dataRange.Value2 as object[,];
            Stopwatch timer = new Stopwatch();
            // Reset here so the converter's accumulated formatting time covers only this import.
            TranslationExcelToSFFormatConverter.FormattingTime = TimeSpan.Zero;
            timer.Start();

            // An id read error counts as failure from the start and skips the row loop.
            bool failed = translationSetIdReadInError;
            bool isEmpty = false;
            bool endOfFile = false;
            if (!translationSetIdReadInError)
            {
                // Evaluates to false here because both strings still hold their seed values.
                isEmpty = string.IsNullOrEmpty(targetText) || string.IsNullOrEmpty(emptyCheck);
                // endOfFile is assigned inside the condition. When the loop ends because a cell
                // was empty, the assignment is short-circuited and endOfFile stays false.
                while (!isEmpty && !(endOfFile = row >= lastRowNumber))
                {
                    bool newTranslation = true;
                    // Names the cell put into the error message if reading throws.
                    string cellIndex = "B";
                    int translationSetId = 0;
                    try
                    {
                        // Throws KeyNotFoundException for a row whose column A gave no valid id,
                        // which the catch reports as a read error.
                        translationSetId = allTranslationSetIds[row];
                        if (cellArray[row, 2] is string)
                        {
                            emptyCheck = (string)cellArray[row, 2];
                        }
                        else
                        {
                            // Convert.ToString turns a numeric cell into its text and an empty
                            // cell (null) into an empty string. The empty string makes isEmpty
                            // true after this row.
                            emptyCheck = Convert.ToString(cellArray[row, 2]);
                        }

                        cellIndex = "C";
                        if (cellArray[row, 4] is string)
                        {
                            targetText = (string)cellArray[row, 4];
                        }
                        else
                        {
                            targetText = Convert.ToString(cellArray[row, 4]);
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Excel Import: Error reading Data from {0}{1}: {2}", cellIndex, row, e);
                        AddTranslationError("Fehler beim Einlesen des Textes aus Zeile", cellIndex, row);
                        // After a read error the previous row's strings remain in targetText and
                        // emptyCheck, and the row is counted as failed.
                        newTranslation = false;
                        failed = true;
                    }

                    // Equal texts mean the row was left untranslated. Such rows still go through
                    // CollectTargetSpans.
                    if (targetText == emptyCheck)
                    {
                        countTextsEqual++;
                    }

                    // Rows with id 0 or an empty translation are not collected. An empty
                    // translation also ends the loop once this iteration finishes.
                    if (translationSetId != 0 && !string.IsNullOrEmpty(targetText))
                    {
                        // rangeNewTrans is a field reused for every row, so its previous COM
                        // reference is released first.
                        ExcelHelper.ReleaseComObject(rangeNewTrans);
                        rangeNewTrans = ws.Range["D" + row, "D" + row];

                        Microsoft.Office.Interop.Excel.Range rangeOldTrans = ws.Range["B" + row, "B" + row];
                        if (noErrorInDB)
                        {
                            newTranslation = CollectTargetSpans(
                        rangeNewTrans,
                        row,
                        packageSheet,
                        sourceLangLong,
                        targetLangLong,
                        targetLangShort,
                        sourceLangShort,
                        translationSetId,
                        rangeOldTrans);
                        }
                        else
                        {
                            newTranslation = false;
                        }

                        // A failed row marks the import as failed but does not stop the loop, so
                        // every faulty row gets its own error message.
                        failed |= !newTranslation;
                    }

                    row++;
                    ReportProgress();
                    ExcelHelper.ReleaseComObject(dataRange);
                    // Checked after the row is processed. An empty B or D cell therefore stops the
                    // loop only after that row.
                    isEmpty = string.IsNullOrEmpty(targetText) || string.IsNullOrEmpty(emptyCheck);
                }
            }

            // Reaching here without endOfFile means the loop stopped on an empty B or D cell;
            // row was already advanced, so the empty cell is in the previous row.
            if (!translationSetIdReadInError && !endOfFile)
            {
                if (isEmpty)
                {
                    // Example: row 7 has an empty D cell, so row was already advanced to 8 and the
                    // message names B7 or D7.
                    string message = string.Format("Fehler: In Zelle B{0} oder D{0} fehlt Text.", row - 1);
                    failed = true;
                    AddTranslationError(message, "D", row - 1);
                }
            }

            timer.Stop();

            // Runs after all rows are collected, because it searches the whole spansToWrite list
            // for linked entries.
            this.CleanUpLinkedTranslationIds();

            // Check textes for validity
            bool validationFailed = !failed && !this.ValidateSpansToWrite();
            failed |= validationFailed;

            if (!translationSetIdReadInError && failed)
            {
                // Saves the workbook, with the error column filled in, as the conflict file. In
                // the Word add-in mode that file is the input path.
                this.SaveConflictOrWarningFile(true);
                if (!wordAddInMode)
                {
                    FGMessageBox.Show(SharedTextResources.ExcelFileImporterComplex_msgTranslationNotImportedInvalidData, SharedTextResources.ExcelFileImporterComplex_msgTranslationNotImportedInvalidData_Title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                }
            }

            bool abortRun = false;
            // Example: with 10 ids and 6 unchanged texts, 6 > 5 and the user is asked whether to
            // continue. Answering No aborts without writing.
            if (!failed && !validationFailed && countTextsEqual > (allTranslationSetIds.Keys.Count) * .5)
            {
                if ((int)MessageBoxResult.No == (int)FGMessageBox.Show(SharedTextResources.ExcelFileImporterComplex_msgTranslationHalfIsUnchanged, SharedTextResources.ExcelFileImporterComplex_msgTranslationHalfIsUnchanged_Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.OK))
                {
                    abortRun = true;
                }
            }

            // The && chain calls WriteTargetSpans only when nothing failed and the user did not
            // abort. Its result becomes Result.
            this.ReportResult(!abortRun && !failed && !validationFailed && this.WriteTargetSpans());

            // Write conflict report if neccessary
            if (this.Result && (checkTextLengthVariances || userComments.Count > 0 || this.idsWithTextChange.Count > 0))
            {
                this.WriteFinalReport();
            }

            // Close Excel and the Excel package
            this.Close();
            this.CloseEP();

            return this.Result;
        }

        /// <summary>
        /// Buffers comment ids of duplicate spans if source and target language match,
        /// to restore comment ids previously removed in the xaml document.
        /// </summary>
        private void BufferComments()
        {
            // Comment ids are buffered only when source and target language are the same;
            // otherwise commentIdBuffer stays null.
            if (sourceLangShort == targetLangShort)
            {
                commentIdBuffer = new CommentIdBuffer();

                foreach (int translationSetId in allSourceSpans.Keys)
                {
                    // Stores the comment ids of each source span set and of its style duplicates,
                    // keyed by translation set id. RestoreComments can then put them back into the
                    // spans read from Excel.
                    commentIdBuffer.Buffer(translationSetId, allSourceSpans[translationSetId]);

                    if (allDuplicateSourceSpans.ContainsKey(translationSetId))
                    {
                        foreach (int duplicateSetId in allDuplicateSourceSpans[translationSetId].Keys)
                        {
                            commentIdBuffer.Buffer(duplicateSetId, allDuplicateSourceSpans[translationSetId][duplicateSetId]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each linked translation-id of a translation with multiple spans is removed,
        /// if it will be translated with a translation-id of its own
        /// </summary>
        private void CleanUpLinkedTranslationIds()
        {
            // Ids that will be auto-translated with a uniform style are removed from the entry's
            // own linked ids and from the linked ids of each spansToWrite entry it links to.
            foreach (TranslationImportInfo info in this.spansToWrite)
            {
                if (info.AutoTranslatableIdsWithUniformStyle != null)
                {
                    info.AutoTranslatableIdsWithUniformStyle.ForEach(id => info.LinkedTranslationIds.Remove(id));

                    foreach (int linkedTranslationId in info.LinkedTranslationIds)
                    {
                        // A linked id may have no entry in spansToWrite; in that case only the
                        // entry's own list is cleaned.
                        TranslationImportInfo linkedInfo = this.spansToWrite.FirstOrDefault(inf => inf.TranslationId == linkedTranslationId);

                        if (linkedInfo != null)
                        {
                            info.AutoTranslatableIdsWithUniformStyle.ForEach(id => linkedInfo.LinkedTranslationIds.Remove(id));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// save conflict report file
        /// </summary>
        /// <param name="isConflict">if true, the input file has and error, otherwise a warining.</param>
        private void SaveConflictOrWarningFile(bool isConflict)
        {
            // add error column header
            if (isConflict)
            {
                // The conflict file gets a header "Fehler" above the error column, made wide
                // enough to read the messages.
                ExcelHelper.ReleaseComObject(errorRange);
                errorRange = cells[1, this.GetErrorColumn()];
                errorRange.Value2 = "Fehler";
                errorRange.ColumnWidth = 64;
            }

            // In the Word add-in mode the input file is overwritten; otherwise a name is derived
            // from it next to the input.
            string sfilepath = this.wordAddInMode ? path : GetConflictOrFinalReportFilename(isConflict);
            sfilepath = FileNameHelper.UnifyFilePath(sfilepath);
            if (isConflict)
            {
                // The chosen path is exposed through the property matching the report type, so
                // callers can open it.
                ConflictFilepath = sfilepath;
            }
            else
            {
                WarningFilepath = sfilepath;
            }

            ExcelHelper.SaveWorkbookAs(this.wb, sfilepath);
        }

        private string GetConflictOrFinalReportFilename(bool isConflict)
        {
            // Example: book.xlsx becomes book_<appendix>.xlsx in the same folder. A name that
            // already contains the appendix keeps its name, so importing a conflict file again
            // overwrites it.
            string appendix = isConflict ? SharedTextResources.ExcelExtensionConflict : SharedTextResources.ExcelExtensionReport;
            string filenameOnly = Path.GetFileNameWithoutExtension(this.path);
            if (!filenameOnly.Contains(appendix))
            {
                filenameOnly += '_' + appendix;
            }

            return Path.Combine(Path.GetDirectoryName(this.path), filenameOnly + Path.GetExtension(this.path));
        }

        /// <summary>
        /// Writes the final conflict report describing why not all entries were written to the database.
        /// </summary>
        private void WriteFinalReport()
        {
            // The ids collected here are worksheet row numbers, not translation set ids, and are
            // compared with the keys of allTranslationSetIds below.
            List<int> conflictedStringIds = userComments.Keys.ToList();          //add user comments to conflictedStringsIds
            List<int> idsTextLen = new List<int>();
            List<int> idsTextChange = new List<int>();

            // translation items with text length variances is one of the conflict report's options
            CheckTextLengthVariances varianceChecker = null;
            if (this.checkTextLengthVariances)
            {
                // The source span ids are paired with the target span ids, combining existing ones
                // and those created during this import. ToDictionary relies on the two key sets
                // being disjoint, which WriteTargetSpans keeps.
                varianceChecker = new CheckTextLengthVariances(
                    this.srcSpanIds,
                    this.oldSpanIds.Concat(this.newSpanIds).ToDictionary(pair => pair.Key, pair => pair.Value));

                idsTextLen = varianceChecker.GetTranslationSetIdsWithVariance();
                // Converts translation set ids back to row numbers. An id that appears on several
                // rows marks each of those rows.
                idsTextLen = this.allTranslationSetIds.Where(pair => idsTextLen.Contains(pair.Value)).Select(pair => pair.Key).ToList();
                conflictedStringIds.AddRange(idsTextLen.Except(conflictedStringIds));
            }

            // Rows whose previous translation was copied into column 6 also stay in the report.
            idsTextChange = this.allTranslationSetIds.Where(pair => idsWithTextChange.Contains(pair.Value)).Select(pair => pair.Key).ToList();
            conflictedStringIds.AddRange(idsTextChange.Except(conflictedStringIds));

            if (conflictedStringIds.Count > 0)
            {
                List<KeyValuePair<int, int>> areasToDelete = new List<KeyValuePair<int, int>>();
                int numberOfSuccessfullyImportedTranslations = 0;
                int rowIndexOfFirstSucessfullyImportedTranslation = 0;

                // The same variance report text is written to every affected row.
                string textLenVarianceReport = this.checkTextLengthVariances ? varianceChecker.GetReportEntry() : string.Empty;
                int errorColumn = GetErrorColumn();

                foreach (int rowIndex in allTranslationSetIds.Keys)
                {
                    if (conflictedStringIds.Contains(rowIndex))
                    {
                        bool hasUserComment = userComments.ContainsKey(rowIndex);
                        bool hasTextLenVariance = this.checkTextLengthVariances && idsTextLen.Contains(rowIndex);

                        // When a row has both a user comment and a length variance, the variance
                        // note goes one column further right than the error column.
                        int commentColumn = errorColumn;
                        if (hasUserComment && hasTextLenVariance)
                        {
                            commentColumn++;
                        }

                        if (hasTextLenVariance)
                        {
                            WriteErrorOrMessageToCell(textLenVarianceReport, rowIndex, commentColumn, false);
                        }

                        // A conflicted row closes the current run of unconflicted rows. Example:
                        // rows 2 to 7 with row 4 conflicted give the runs (2, 2) and (5, 3).
                        if (numberOfSuccessfullyImportedTranslations > 0)
                        {
                            areasToDelete.Add(new KeyValuePair<int, int>(rowIndexOfFirstSucessfullyImportedTranslation, numberOfSuccessfullyImportedTranslations));
                            numberOfSuccessfullyImportedTranslations = 0;
                            rowIndexOfFirstSucessfullyImportedTranslation = 0;
                        }
                    }
                    else
                    {
                        // Row 0 serves as "no run open", which works because data rows start at 2.
                        if (rowIndexOfFirstSucessfullyImportedTranslation == 0)
                        {
                            rowIndexOfFirstSucessfullyImportedTranslation = rowIndex;
                            numberOfSuccessfullyImportedTranslations = 1;
                        }
                        else
                        {
                            numberOfSuccessfullyImportedTranslations++;
                        }
                    }
                }

                // Closes a run that reaches the last row.
                if (numberOfSuccessfullyImportedTranslations > 0)
                {
                    areasToDelete.Add(new KeyValuePair<int, int>(rowIndexOfFirstSucessfullyImportedTranslation, numberOfSuccessfullyImportedTranslations));
                }

                // Delete areas from bottom to top to not interfere with lower row indices
                areasToDelete.Reverse();

                foreach (KeyValuePair<int, int> pair in areasToDelete)
                {
                    try
                    {
                        ExcelHelper.ReleaseComObject(areaToDelete);
                        ExcelHelper.ReleaseComObject(entireRowsToDelete);
                        // A char plus a string concatenates, so for the run (5, 3) the range is A5
                        // to A7.
                        string indexFirst = 'A' + pair.Key.ToString();
                        string indexLast = 'A' + (pair.Key + pair.Value - 1).ToString();
                        areaToDelete = ws.Range[indexFirst, indexLast];
                        entireRowsToDelete = areaToDelete.EntireRow;
                        entireRowsToDelete.Delete();
                    }
                    catch
                    {
                        Console.WriteLine("Warning, Excel Package could not delete rows");
                    }
                }

                // Different situations of possible failure reasons are provided
                string reasonText = string.Empty;
                // The reason texts are concatenated in the order length variance, user comments,
                // text changes, for the message below.
                if (idsTextLen.Count > 0)
                {
                    reasonText = SharedTextResources.ExcelFileImporterComplex_msgExelImportReport_Format_Reason1;
                }

                if (userComments.Count > 0)
                {
                    reasonText += SharedTextResources.ExcelFileImporterComplex_msgExelImportReport_Format_Reason2;
                }

                if (idsWithTextChange.Count > 0)
                {
                    reasonText += SharedTextResources.ExcelFileImporterComplex_msgExelImportReport_Format_Reason3;
                }

                // The reduced workbook, now holding only conflicted rows, is saved as the report
                // file before its name is shown.
                this.SaveConflictOrWarningFile(false);
                MessageBox.Show(string.Format(SharedTextResources.ExcelFileImporterComplex_msgExelImportReport_Format, reasonText, Path.GetFileName(WarningFilepath)));
            }
        }

        /// <summary>
        /// Write error or message to cell.
        /// </summary>
        /// <param name="message">Message to write in cell</param>
        /// <param name="row">row number of cell</param>
        /// <param name="column">column number of cell</param>
        /// <param name="isError">whether message is an error</param>
        private void WriteErrorOrMessageToCell(string message, int row, int column, bool isError)
        {
            // errorRange, interior and font are reused fields. Each is released before being
            // reassigned, so only the last cell's objects stay referenced.
            ExcelHelper.ReleaseComObject(errorRange);
            errorRange = cells[row, column];
            errorRange.Value2 = message;
            ExcelHelper.ReleaseComObject(interior);
            interior = errorRange.Interior;
            ExcelHelper.ReleaseComObject(font);
            font = errorRange.Font;
            // Error and proposal colors differ, so error messages and variance notes can be told
            // apart in the sheet.
            interior.Color = isError ? ExcelFileCreatorBase.BGError : ExcelFileCreatorBase.BGProposed;
            font.Color = isError ? ExcelFileCreatorBase.FGError : ExcelFileCreatorBase.FGProposed;
            errorRange.WrapText = true;
        }

        /// <summary>
        /// Increases the counter and reports the progress to the backgroundworder if motivated by the modulo-value
        /// </summary>
        private void ReportProgress()
        {
            this.progress++;
            // Reports the last step and every modValue-th step. Example: 20 runs with modValue 1
            // report each step; 400 runs with modValue 20 report at 20, 40 and so on up to 400.
            if (this.progress == this.numberOfRuns || this.progress % this.modValue == 0)
            {
                this.worker.ReportProgress(this.progress);
            }
        }

        /// <summary>
        /// For all spans in allSourceSpans or allTargetSpans, find spans with the same styleSetId.
        /// </summary>
        /// <param name="sourceOrTarget">If true, collect duplicates in allSourceSpans, otherwise in allTargetSpans</param>
        private void GetSpanDuplicates(bool sourceOrTarget)
        {
            // Searches duplicates for all ids in the relevant span id map rather than for a single
            // pair.
            this.GetSpanDuplicates(sourceOrTarget, null);
        }

        /// <summary>
        /// Perform a search for spans with identical styles in the database.
        /// </summary>
        /// <param name="sourceOrTarget">If true, collect duplicates in allSourceSpans, otherwise in allTargetSpans</param>
        /// <param name="spanIdPair">If spanIdPair is not null, only the pairs in spanIdPair in the form translationSetId:spanId are checked</param>
        private void GetSpanDuplicates(bool sourceOrTarget, Dictionary<int, int> spanIdPair)
        {
            Dictionary<int, List<int>> dupTranslationIds;
            Dictionary<int, List<int>> dupStyleAttributeIndices;
            Dictionary<int, Dictionary<StyleAttribute, object>> dupStyleAttributes;
            Dictionary<int, int> spanTranslationIds;
            Dictionary<int, int> spanStyleSetIds;
            // The flag chooses both the map that receives the results and the
            // translation-set-to-span-id map that is searched.
            Dictionary<int, Dictionary<int, List<SFSpan>>> resultMap = sourceOrTarget ? allDuplicateSourceSpans : allDuplicateTargetSpans;
            Dictionary<int, int> spanIds = sourceOrTarget ? srcSpanIds : oldSpanIds;

            // get duplicate spans
            List<int> sentenceIds = new List<int>();

            // Only the full target pass does this, and only after the source pass produced
            // pairings. Instead of oldSpanIds, it searches the target spans paired with the source
            // spans.
            if (spanIdPair == null && !sourceOrTarget && spanIdsSourceTarget != null && spanIdsSourceTarget.Count > 0)
            {
                bool isFirst = true;

                // calculate new spanIds based on source<->target spanid matching
                foreach (int sourceId in srcSpanIds.Keys)
                {
                    // Example: srcSpanIds {7: 100} and spanIdsSourceTarget {100: 250} give spanIds
                    // {7: 250}. Without any match, oldSpanIds is searched unchanged.
                    int targetId = srcSpanIds[sourceId];

                    if (spanIdsSourceTarget.ContainsKey(targetId))
                    {
                        if (isFirst)
                        {
                            spanIds = new Dictionary<int, int>();
                            isFirst = false;
                        }

                        spanIds.Add(sourceId, spanIdsSourceTarget[targetId]);
                    }
                }
            }

            // A non-null spanIdPair restricts the search to the given pairs. CollectTargetSpans
            // uses this for a single translation set loaded after the bulk load.
            dbManager.GetStyleDuplicates(spanIdPair == null ? spanIds : spanIdPair, out dupTranslationIds, out spanTranslationIds, out spanStyleSetIds, out dupStyleAttributeIndices, out dupStyleAttributes);

            // if source spans are requested, pair them with their target spans
            if (sourceOrTarget)
            {
                Dictionary<int, string> srcOfTarget;
                // The out argument replaces spanIdsSourceTarget as a whole. After a single-pair
                // source call it therefore holds only that call's pairings.
                dbManager.GetSpansPaired(spanTranslationIds.Values.Distinct().Select(pair => pair).ToList(), targetLangShort, out spanIdsSourceTarget, out srcOfTarget);

                // add paired sentences to old texts
                srcOfTarget.Where(pair => !allOldTexts.ContainsKey(pair.Key)).ToList().ForEach(pair => allOldTexts.Add(pair.Key, pair.Value));
            }

            // now load the spans and assemble them to a list for each translation unit
            foreach (int translationId in dupTranslationIds.Keys)
            {
                Dictionary<int, List<SFSpan>> dupSpansMap = new Dictionary<int, List<SFSpan>>();
                Dictionary<int, int> currentSpanIds = new Dictionary<int, int>();
                // Selects the span-to-translation pairs that belong to this translation id's
                // duplicates, so the spans of each duplicate set are assembled separately.
                spanTranslationIds.Where(pair => dupTranslationIds[translationId].Contains(pair.Key)).ToList().ForEach(pair => currentSpanIds.Add(pair.Key, pair.Value));

                // retrieve span texts
                bool ignoreUnknownLocks = true;
                SFSpan.CollectSpansFromDB(dupSpansMap, currentSpanIds, sourceOrTarget ? allSourceTexts : allOldTexts, spanStyleSetIds, dupStyleAttributeIndices, dupStyleAttributes, sentenceIds, ignoreUnknownLocks);
                // Add throws if the translation id already has an entry in the chosen map.
                resultMap.Add(translationId, dupSpansMap);
            }
        }

        /// <summary>
        /// Checks spans to write against their original text and styles
        /// </summary>
        /// <returns>Returns true if all checks pass, otherwise false.</returns>
        private bool ValidateSpansToWrite()
        {
            bool allValid = true;

            // Translation units which are already blocked by another user are marked as blocked
            this.GetBlockedTranslationIds();

            // Validate each import segment
            TranslationReadInStatus status;
            foreach (TranslationImportInfo transInfo in this.spansToWrite)
            {
                // Every entry is validated, and each failure adds its own error, so a single run
                // lists every invalid row.
                if (!transInfo.Validate(out status))
                {
                    allValid = false;

                    StringBuilder errorMessage = new StringBuilder();
                    if (!wordAddInMode)
                    {
                        // The absolute address, for example $D$5, is shown without dollar signs as
                        // D5.
                        errorMessage.AppendFormat(SharedTextResources.ExcelFileImporterComplex_msgValidateSpans_Format_Part01, transInfo.ExcelAddress.Replace("$", string.Empty));
                    }

                    // Joined for the messages that list the translation ids linked to this entry.
                    string linkedTransIdText = string.Join(", ", transInfo.LinkedTranslationIds.ToArray());

                    // A status not listed here adds nothing beyond the cell prefix.
                    switch (status)
                    {
                        case TranslationReadInStatus.OriginalSpansNotFound:
                            errorMessage.AppendLine(SharedTextResources.ExcelFileImporterComplex_msgValidateSpans_Format_Part02);

                            if (wordAddInMode)
                            {
                                errorMessage.AppendLine(SharedTextResources.ExcelFileImporterComplex_msgValidateSpans_Format_Part03);
                            }
                            else
                            {
                                errorMessage.AppendLine();
                                errorMessage.AppendLine(SharedTextResources.ExcelFileImporterComplex_msgValidateSpans_Format_Part04);
                                errorMessage.AppendFormat(SharedTextResources.ExcelFileImporterComplex_msgValidateSpans_Format_Part05, linkedTransIdText, transInfo.TranslationId);
                            }

                            break;

                        case TranslationReadInStatus.OriginalSpansNotFoundTranslationLinkedElsewhere:
                            errorMessage.AppendFormat(SharedTextResources.ExcelFileImporterComplex_msgValidateSpans_Format_Part06, linkedTransIdText, transInfo.TranslationId);
                            errorMessage.AppendFormat(SharedTextResources.ExcelFileImporterComplex_msgValidateSpans_Format_Part07, targetLangLong);
                            break;

                        case TranslationReadInStatus.OriginalSpansNotFoundTranslationIsFieldCode:
                            if (wordAddInMode)
                            {
                                errorMessage.AppendLine(SharedTextResources.ExcelFileImporterComplex_msgValidateSpans_Format_Part08);
                            }
                            else
                            {
                                errorMessage.AppendLine(SharedTextResources.ExcelFileImporterComplex_msgValidateSpans_Format_Part09);
                                errorMessage.AppendLine();
                                errorMessage.AppendFormat(SharedTextResources.ExcelFileImporterComplex_msgValidateSpans_Format_Part10, linkedTransIdText, transInfo.TranslationId);
                                errorMessage.AppendLine(SharedTextResources.ExcelFileImporterComplex_msgValidateSpans_Format_Part11);
                            }

                            break;

                        case TranslationReadInStatus.OriginalSpansChanged:
                            if (wordAddInMode)
                            {
                                errorMessage.AppendLine(TranslationImportInfo.MsgSpanChangeNotAllowedAddIn);
                            }
                            else
                            {
                                errorMessage.AppendLine(TranslationImportInfo.MsgSpanChangeNotAllowed);
                            }

                            break;

                        case TranslationReadInStatus.TranslationUnitBlocked:
                            if (wordAddInMode)
                            {
                                errorMessage.AppendLine(TranslationImportInfo.MsgTranslationUnitBlockedAddIn);
                            }
                            else
                            {
                                errorMessage.AppendLine(TranslationImportInfo.MsgTranslationUnitBlocked);
                            }

                            break;
                    }

                    // The message goes to the error column of the entry's row and into
                    // translationErrors.
                    this.AddTranslationError(errorMessage.ToString(), transInfo.ExcelColumn, transInfo.ExcelRow);
                }
            }

            return allValid;
        }

        private void GetBlockedTranslationIds()
        {
            // Each distinct id is queried once. The three status flags are queried separately and
            // their results merged without duplicates.
            int[] translationSetIds = allTranslationSetIds.Values.Distinct().ToArray();
            this.blockedTranslationSetIds = new[] { TblStatusFlag.closed, TblStatusFlag.isAREDBinUSE, TblStatusFlag.isTranslatedInXAMLeditor }.SelectMany(flag => dbManager.GetTranslationSetIdsWithStatus(flag, translationSetIds)).Distinct().ToList();

            foreach (TranslationImportInfo blockedInfo in this.spansToWrite.Where(info => this.blockedTranslationSetIds.Contains(info.TranslationId)))
            {
                // Marked entries then fail validation with the blocked status.
                blockedInfo.blocked = true;
            }
        }

        /// <summary>
        /// Returns true for an empty string, because there are no characters to reject.
        /// </summary>
        private bool isOnlySpace(string tester)
        {
            foreach (char c in tester)
            {
                if (c != ' ')
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Handles one row. It compares column B with the database source text and, when needed,
        /// converts column D into spans and checks its markers and cross-references. The outcome is
        /// a TranslationImportInfo added to spansToWrite, and false means an error was written for
        /// the row.
        /// </summary>
        private bool CollectTargetSpans(Microsoft.Office.Interop.Excel.Range rangeNewTrans, int index, ExcelWorksheet packageSheet, string sourceLang, string targetLang, string targetLangShort, string sourceLangShort, int translationSetId, Microsoft.Office.Interop.Excel.Range oldRange)
        {
            bool noErrors = true;
            SFSpanHelper spanHelper = new SFSpanHelper();
            if (!ingoreAll)
            {
                //  allTranslationSetIds is filled with translation set ids from column 1

                // Origin and existing old spans
                List<SFSpan> dbSpans = null;
                List<SFSpan> sourceSpans = null;

                if (this.validator == null)
                {
                    // Created once and reused by WriteTargetSpans to save the collected spans.
                    this.validator = new XamlValidator(string.Empty);
                }

                int spanId;

                dbSpans = null;
                sourceSpans = null;

                // Keep existing data (from database) in appropriate dictionaries
                if (!this.allOldSpans.ContainsKey(translationSetId))
                {
                    dbSpans = SFSpan.LoadFromDB(translationSetId, targetLangShort, false);
                    this.allOldSpans.Add(translationSetId, dbSpans);
                    if (dbSpans.Count > 0)
                    {
                        spanId = dbSpans.First().SpanId;
                        this.oldSpanIds.Add(translationSetId, spanId);
                        this.oldStyleSetIds.Add(translationSetId, dbSpans.First().StyleSetId);
                        if (!this.allOldTexts.ContainsKey(spanId))
                        {
                            this.allOldTexts.Add(spanId, SFSpan.TextFromList(dbSpans));
                        }

                        // Restricts the target duplicate search to this one translation set and
                        // span id.
                        this.GetSpanDuplicates(false, new int[] { spanId }.ToDictionary(i => translationSetId));
                    }
                }
                else
                {
                    dbSpans = this.allOldSpans[translationSetId];
                }

                if (!this.allSourceSpans.ContainsKey(translationSetId))
                {
                    sourceSpans = SFSpan.LoadFromDB(translationSetId, sourceLangShort, false);
                    this.allSourceSpans.Add(translationSetId, sourceSpans);
                    if (sourceSpans.Count > 0)
                    {
                        spanId = sourceSpans.First().SpanId;
                        this.srcSpanIds.Add(translationSetId, spanId);
                        this.srcStyleSetIds.Add(translationSetId, sourceSpans.First().StyleSetId);
                        if (!this.allSourceTexts.ContainsKey(spanId))
                        {
                            this.allSourceTexts.Add(spanId, SFSpan.TextFromList(sourceSpans));
                        }

                        this.GetSpanDuplicates(true, new int[] { spanId }.ToDictionary(i => translationSetId));
                    }
                }
                else
                {
                    sourceSpans = this.allSourceSpans[translationSetId];
                }

                // Origin (source) text
                string sourceText = SFSpan.TextFromList(sourceSpans);
                // A source made of a single text-only span is treated as plain text, so column B
                // and D are read without rich-text conversion.
                bool bIsTxtOnly = sourceSpans.Count == 1 && sourceSpans.First().HLTextOnly;

                List<SFSpan> translatedSpans;

                if (!bIsTxtOnly)
                {
                    ExcelRange rangeOldTrans = packageSheet.Cells[index, 2];
                    // Column B is converted from the interop range together with its rich-text
                    // runs from the package, so formatting becomes spans comparable with the
                    // database.
                    translatedSpans = TranslationExcelToSFFormatConverter.UnformatCell(oldRange, rangeOldTrans.RichText, picHelper, true);
                }
                else
                {
                    translatedSpans = new List<SFSpan>() { new SFSpan(SFSpan.HLTextOnlySpan) { Text = oldRange.Text } };
                }

                // check if translated spans contain unspecified formatting, e.g. field codes
                bool hasField = false;
                // A field code in column B skips the text comparison below, because field content
                // cannot be compared as plain text.
                foreach (SFSpan span in translatedSpans)
                {
                    if (!string.IsNullOrEmpty(span.FieldCode))
                    {
                        hasField = true;
                        break;
                    }
                }

                // Old Translation Validator from untranslated text
                string sOldTranslation = SFSpan.TextFromList(translatedSpans);

                // Spans are validated against their original, not their (old) translation
                string validatorSourceText = XamlValidator.EncodeTabs(sOldTranslation);
                string validatorTargetText = XamlValidator.EncodeTabs(sourceText);

                // A difference is accepted only when the database text is all spaces (or empty)
                // and column B is a single space. Example: database "   " with B " " passes;
                // database "Abc" with B "Abd" fails.
                if (validatorTargetText != validatorSourceText && (!this.isOnlySpace(sourceText) || validatorSourceText != " ") && !hasField)
                {
                    // The message quotes the database text, so the user can restore column B.
                    this.AddTranslationError("Der Text in Spalte \"B\" stimmt nicht mit dem Original in der Datenbank überein. Original: " + validatorTargetText, "B", index);
                    return false;
                }

                // Based on whether or not there are (valid) target spans in the database,
                // either Excel content in (target) column 4 or source text in column 2 constitutes the new spans
                List<SFSpan> newSpans = null;
                bool textOnlyReadFailed = SFSpanListExtensions.IsNotFoundText(dbSpans);
                // Column D is read only when there is no usable target text in the database or a
                // full import is requested. Otherwise newSpans stays null, and the entry is
                // recorded with WriteEnable false.
                if (dbSpans.Count == 0 || dbSpans.IsNotFound() || this.isFullImport || textOnlyReadFailed)
                {
                    if (!bIsTxtOnly)
                    {
                        ExcelRange rangeExportTrans = packageSheet.Cells[index, 4];
                        newSpans = TranslationExcelToSFFormatConverter.UnformatCell(rangeNewTrans, rangeExportTrans.RichText, this.picHelper, false);
                    }
                    else
                    {
                        newSpans = new List<SFSpan>()
                {
                    new SFSpan()
                    {
                        Text = rangeNewTrans.Text, HLTextOnly = true,
                    },
                };
                    }

                    // A not-found marker in column D accepts the row without adding an entry, so
                    // nothing is written for it.
                    if (SFSpanListExtensions.IsNotFoundText(newSpans))
                    {
                        return true;
                    }

                    // Line breaks typed in the Excel cell are removed from every span before
                    // comparison and saving.
                    newSpans.ForEach(span => span.Text = ExcelHelper.RemoveLineBreaks(span.Text));

                    // using typographic quotation marks instead of neutral ones
                    if (this.convertQuotationMarks)
                    {
                        QuotationMarkReplacementResult quotResult = this.spanSegmentationQuot.ReplaceQuotationMarksASCIIToTypographic(ref newSpans);

                        if (quotResult.HasFlag(QuotationMarkReplacementResult.Replaced))
                        {
                            // The converted spans are written back into cell D so the sheet shows
                            // the same quotation marks as the database will.
                            formatBackConverter.FormatCell(newSpans, sourceSpans, ref rangeNewTrans, true, translationSetId, false);
                        }
                    }

                    // Restore marker ids and the uniform style name that are lost in Excel
                    if (!this.wordAddInMode)
                    {
                        RestoreOmittedTagValues(sourceSpans, newSpans);
                    }

                    // Copy missing standard values from the source spans if the languages differ
                    if (sourceLangShort != targetLangShort)
                    {
                        // Standard values are copied only across languages. A same-language import
                        // keeps what was read from Excel.
                        SFSpan.CopyMissingStandardValues(sourceSpans, newSpans);
                    }

                    // Picture text column is lost in Excel, must be restored now
                    var pics = sourceSpans.Where(sp => sp.PictureSetId > 0).ToList();
                    var doubledPics = newSpans.Where(sp => sp.PictureSetId > 0).ToList();
                    while (doubledPics.Count > 0)
                    {
                        SFSpan sPic = doubledPics.First();
                        var matches = pics.Where(s => s.PictureSetId == sPic.PictureSetId);
                        if (matches.Count() > 0)
                        {
                            var match = matches.First();
                            int height = match.PictureHeight;
                            int width = match.PictureWidth;
                            if (height > 0 && width > 0)
                            {
                                sPic.PictureHeight = height;
                                sPic.PictureWidth = width;
                            }

                            // When several source pictures share an id, the used one is removed.
                            // Example: source sizes 100x50 and 200x80 for id 5 give three new id-5
                            // spans 100x50, 200x80, 200x80, since the last match is kept.
                            if (matches.Count() > 1)
                            {
                                pics.Remove(match);
                            }
                        }

                        doubledPics.Remove(sPic);
                    }

                    // Sanity checks for output file created by Excel:
                    // Indexmarkers must be present in the same quality
                    // and number as in the Original
                    if (!wordAddInMode && !(MoveIdsContainer.JoinAndSortMarkers(newSpans).ValuesEqual(MoveIdsContainer.JoinAndSortMarkers(sourceSpans))))
                    {
                        this.AddTranslationError("Es fehlen Indexmarken. Bitte prüfen Stellen Sie sicher, dass die Ausdrücke beginnend mit \"<##Marker\" in Spalte \"D\" in gleicher Form wie in Spalte \"B\" vorhanden sind. Dabei müssen Zahlenwerte und Unterstriche jeweils identisch sein.", "D", index);
                        return false;
                    }

                    // Both the sorted cross-reference ids and their sorted label texts must equal
                    // those of the source spans.
                    if (!newSpans.Where(s => s.XRefId > 0).Select(s => s.XRefId).OrderBy(n => n).ValuesEqual(sourceSpans.Where(s => s.XRefId > 0).Select(s => s.XRefId).OrderBy(n => n))
                        || !newSpans.Where(s => s.XRefId > 0).Select(s => s.Text).OrderBy(t => t).StringsEqual(sourceSpans.Where(s => s.XRefId > 0).Select(s => s.Text).OrderBy(t => t)))
                    {
                        this.AddTranslationError("Es fehlen Querverweise. Bitte prüfen Stellen Sie sicher, dass die Ausdrücke beginnend mit \"<##XRef\" in Spalte \"D\" in gleicher Form wie in Spalte \"B\" vorhanden sind. Dabei müssen Zahlenwerte und Beschriftungen jeweils identisch sein. Beschriftungen zwischen \"<##\" und \"##>\" dürfen auf keinen Fall übersetzt werden.", "D", index);
                        return false;
                    }
                }

                bool isDatabaseDocEmpty = dbSpans.Count == 0 || dbSpans.IsNotFound();
                // Spans are written when the database has no target, when the text-only read
                // failed, or on a full import when the spans differ from the database spans.
                bool spanWriteEnable = isDatabaseDocEmpty || textOnlyReadFailed || (this.isFullImport && !dbSpans.SpansEqual(newSpans, false));

                // Text has changed if the texts in database and in Excel cell are unequal, both must be valid
                bool textChanged = (newSpans != null && (!isDatabaseDocEmpty && !dbSpans.TextsEqual(newSpans)));
                string newText = SFSpan.TextFromList(newSpans);
                string oldTextForDuplicate;
                // The row also counts as changed when a style duplicate's stored target text
                // differs from the new text. GetOldTextForDuplicate is called only when the row is
                // not yet marked changed.
                if ((!textChanged) && ((oldTextForDuplicate = this.GetOldTextForDuplicate(translationSetId)) != null) && (oldTextForDuplicate != newText))
                {
                    textChanged = true;
                }

                // Comment ids buffered for same-language imports are put back before the spans are
                // stored in the entry.
                this.RestoreComments(translationSetId, ref newSpans);

                TranslationImportInfo newInfo = new TranslationImportInfo()
                {
                    WriteEnable = spanWriteEnable,
                    Spans = newSpans,
                    OldText = SFSpan.TextFromList(dbSpans),
                    OldSpans = dbSpans,
                    SourceSpans = sourceSpans,
                    TranslationId = translationSetId,
                    SourceSpanId = sourceSpans.First().SpanId,
                    TargetSpanId = this.oldSpanIds.ContainsKey(translationSetId) ? this.oldSpanIds[translationSetId] : -1,
                    LangShort = targetLangShort,
                    TextHasChanged = textChanged,
                    Text = newText,
                    ExcelAddress = rangeNewTrans.get_Address(Missing.Value, Missing.Value, XlReferenceStyle.xlA1, Missing.Value, Missing.Value),
                    Container = this.spansToWrite,
                };

                if (this.allDuplicateSourceSpans.ContainsKey(translationSetId))
                {
                    // Style duplicates made of more than one span are linked to this entry.
                    newInfo.LinkedTranslationIds = this.allDuplicateSourceSpans[translationSetId].Where(pair => pair.Value.Count > 1).Select(pair => pair.Key).ToList();
                    // A duplicate can be auto-translated only if its id is not itself a row of
                    // this sheet, if the text changed or it has no target spans yet, and if it has
                    // one span or equals the source except for the uniform style. Entries are
                    // keyed by the translation set id of their first span.
                    newInfo.AutoTranslatableSpans = this.allDuplicateSourceSpans[translationSetId]
                        .Where(pair => !this.allTranslationSetIds.Select(colId => colId.Value).Contains(pair.Key)
                            && (textChanged || !this.allOldSpans.ContainsKey(pair.Key) || this.allOldSpans[pair.Key].Count == 0)
                            && (pair.Value.Count == 1 || spanHelper.SentencesEqualExceptUniformStyle(sourceSpans, pair.Value)))
                        .Select(pair => pair.Value).ToDictionary(spans => spans.First().TranslationSetId);
                    // Multi-span auto-translatable duplicates are listed separately;
                    // CleanUpLinkedTranslationIds removes them from the linked ids.
                    newInfo.AutoTranslatableIdsWithUniformStyle = newInfo.AutoTranslatableSpans.Where(pair => pair.Value.Count > 1).Select(pair => pair.Key).ToList();
                }

                this.spansToWrite.Add(newInfo);

                // Signals each collected row by sending -2 as the percentage and the target
                // language as user state.
                this.worker.ReportProgress(-2, targetLangShort);
            }

            return noErrors;
        }

        /// <summary>
        /// Use comment buffer to restore old comments.
        /// </summary>
        /// <param name="translationId">Translation id of spans to be processed.</param>
        /// <param name="newSpans">Reference to new spans.</param>
        private void RestoreComments(int translationId, ref List<SFSpan> newSpans)
        {
            // Null outside same-language imports, so the spans are then left unchanged.
            if (this.commentIdBuffer != null)
            {
                this.commentIdBuffer.RestoreCommentIds(translationId, ref newSpans);
            }
        }

        /// <summary>
        /// Restores the marker ids and the uniform style name of the source spans in the new spans.
        /// </summary>
        /// <param name="sourceSpans">The source spans.</param>
        /// <param name="newSpans">The new spans read from Excel.</param>
        private static void RestoreOmittedTagValues(List<SFSpan> sourceSpans, List<SFSpan> newSpans)
        {
            // Marker ids of the source are copied when the new first span has none. Otherwise both
            // id strings are merged through MoveIdsContainer.
            if (!string.IsNullOrEmpty(sourceSpans.First().MarkerIds))
            {
                if (string.IsNullOrEmpty(newSpans.First().MarkerIds))
                {
                    newSpans.First().MarkerIds = sourceSpans.First().MarkerIds;
                }
                else
                {
                    MoveIdsContainer markerIds = new MoveIdsContainer(newSpans.First().MarkerIds);
                    markerIds.AddIdString(sourceSpans.First().MarkerIds);
                    newSpans.First().MarkerIds = markerIds.ToString();
                }
            }

            string newStyleName;
            string originalStyleName;
            // If the Excel spans lost their common style name but the source spans share one, that
            // name is applied to every new span.
            if (!FormatStringConverter.GetUniformStyleName(newSpans, out newStyleName) && FormatStringConverter.GetUniformStyleName(sourceSpans, out originalStyleName))
            {
                newSpans.ForEach(sp => sp.StyleName = originalStyleName);
            }
        }

        /// <summary>
        /// Returns the cached target text of the first style duplicate, in dictionary order, whose
        /// spans include a positive span id with a cached text. Returns null when there is none.
        /// </summary>
        private string GetOldTextForDuplicate(int translationId)
        {
            if (this.allDuplicateTargetSpans.ContainsKey(translationId))
            {
                foreach (KeyValuePair<int, List<SFSpan>> pair in this.allDuplicateTargetSpans[translationId])
                {
                    SFSpan dupSpan = pair.Value.FirstOrDefault(sp => sp.SpanId > 0);
                    if (dupSpan != null && this.allOldTexts.ContainsKey(dupSpan.SpanId))
                    {
                        return this.allOldTexts[dupSpan.SpanId];
                    }
                }
            }

            return null;
        }

        private bool WriteTargetSpans()
        {
            // Kept as a snapshot of the source ids before writing begins.
            List<int> allSpanIds = allSourceSpans.Keys.ToList();
            List<int> autoTranslatedIds = new List<int>();
            Dictionary<int, int> labelBackup = new Dictionary<int, int>();
            List<int> alreadyWrittenTranslationIds = new List<int>();
            // The auto-translator receives both duplicate maps, so it can find and save the target
            // spans of style duplicates.
            AutoTranslator autoTranslator = new AutoTranslator(sourceLangShort, targetLangShort, allDuplicateSourceSpans, allDuplicateTargetSpans);

            foreach (TranslationImportInfo info in this.spansToWrite)
            {
                // Entries without WriteEnable are skipped but still count one progress step below.
                if (info.WriteEnable)
                {
                    autoTranslator.TargetLangShort = info.LangShort;
                    int translationId = info.TranslationId;
                    int targetSpanId = -1;
                    int targetStyleSetId = -1;

                    // check whether target spans already exist, and therefore will
                    // NOT be saved new in SaveSpansInDatabase method of XamlValidator
                    if (oldSpanIds.ContainsKey(translationId) && oldStyleSetIds.ContainsKey(translationId))
                    {
                        targetSpanId = oldSpanIds[translationId];
                        targetStyleSetId = oldStyleSetIds[translationId];
                    }
                    else
                    {
                        if (spanIdsSourceTarget.ContainsKey(info.SourceSpanId))
                        {
                            targetSpanId = spanIdsSourceTarget[info.SourceSpanId];
                        }
                    }

                    bool checkFieldCharacters = true;
                    // A source span already written earlier in this run reuses that target span id
                    // and skips the field character check.
                    if (labelBackup.ContainsKey(info.SourceSpanId))
                    {
                        targetSpanId = labelBackup[info.SourceSpanId];
                        checkFieldCharacters = false;
                    }
                    else if (!info.TextHasChanged && (this.GetOldTextForDuplicate(info.TranslationId) == info.Text))
                    {
                        checkFieldCharacters = false;
                    }

                    // Translation sets already saved as someone else's auto-translated duplicate
                    // are not written a second time.
                    if (!autoTranslatedIds.Contains(translationId))
                    {
                        // The first failed save ends writing and returns false. Entries saved
                        // before it are not rolled back here.
                        if (!validator.SaveSpansInDatabase(info.Spans, info.LangShort, checkFieldCharacters, ref translationId, ref targetStyleSetId, ref targetSpanId, false))
                        {
                            return false;
                        }

                        alreadyWrittenTranslationIds.Add(translationId);

                        // Target spans created now are recorded for the variance check in
                        // WriteFinalReport.
                        if (!this.oldSpanIds.ContainsKey(translationId) && !newSpanIds.ContainsKey(translationId))
                        {
                            this.newSpanIds.Add(translationId, targetSpanId);
                        }
                    }

                    // report changed translations in the Excel file
                    if (checkFieldCharacters && this.reportTextChanges)
                    {
                        if ((info.OldSpans != null) && (info.OldSpans.Count > 0))
                        {
                            this.ReportTextChange(info);
                        }
                    }

                    // Records the target span used for this source span, so later entries with the
                    // same source span reuse it.
                    if (!labelBackup.ContainsKey(info.SourceSpanId))
                    {
                        labelBackup.Add(info.SourceSpanId, targetSpanId);
                    }

                    foreach (KeyValuePair<int, List<SFSpan>> p in info.AutoTranslatableSpans.Where(pair => !autoTranslatedIds.Contains(pair.Key)))
                    {
                        int pid = p.Key;
                        List<SFSpan> defaultSpans;
                        // Each successful auto-translation is remembered, so later entries neither
                        // auto-translate nor write that translation set again.
                        if (autoTranslator.TryAutoTranslateAndSave(p.Value, allSourceSpans[info.TranslationId], info.Spans, out defaultSpans, ref pid, ref targetSpanId))
                        {
                            autoTranslatedIds.Add(p.Key);
                        }
                    }
                }

                this.ReportProgress();
            }

            // Clears the in-progress status only for translation sets written directly, not for
            // auto-translated ones.
            StatusInfo.RemoveTranslationInProgressStatus(targetLangShort, alreadyWrittenTranslationIds);
            // Reports the total so the progress display completes, whatever the number of written
            // entries.
            this.worker.ReportProgress(this.numberOfRuns);

            return true;
        }

        private void ReportTextChange(TranslationImportInfo info)
        {
            ExcelHelper.ReleaseComObject(oldTextRange);
            // Column 6 receives the previous translation with its formatting, beside the imported
            // text.
            oldTextRange = cells[info.ExcelRow, 6];
            this.formatBackConverter.FormatCell(info.OldSpans, info.SourceSpans, ref oldTextRange, true, info.TranslationId, false);
            oldTextRange.WrapText = true;
            // WriteFinalReport uses this list to keep the row and to add the text-change reason.
            this.idsWithTextChange.Add(info.TranslationId);
        }

        private void AddTranslationError(string error, string column, int row, string extraInfo = "")
        {
            // Writes the message in the error column with error colors and records the cell, for
            // example "D" and 7 become "D7".
            int errorColumn = this.GetErrorColumn();
            this.WriteErrorOrMessageToCell(error, row, errorColumn, true);
            this.translationErrors.Add(new TranslationError()
            {
                fileName = path,
                cellIndex = column + row,
                errorDescription = error,
                extraInfo = extraInfo,
            });
        }

        /// <summary>
        /// Loads the spans of one document through its id. The last flag is true when tree is
        /// DocumentTree.Document. Every translation set id returned gets an entry, empty when it
        /// has no spans.
        /// </summary>
        private Dictionary<int, List<SFSpan>> GetCurrentTranslations(string lang, int docid, out Dictionary<int, int> styleSetIds, out Dictionary<int, int> spanIds, out Dictionary<int, string> texts)
        {
            Dictionary<int, List<SFSpan>> styleSetMap = new Dictionary<int, List<SFSpan>>();
            List<int> translationSetIds;
            Dictionary<int, List<int>> styleAttributesIndices;
            Dictionary<int, Dictionary<StyleAttribute, object>> allStyleAttributes;
            List<int> sentenceIds = new List<int>();

            // If in book, respect the TU lock of the book as a whole by determining book status
            dbManager.GetSpansAndStyles(docid, lang, tree == DocumentTree.Document, out translationSetIds, out spanIds, out texts, out styleSetIds, out styleAttributesIndices, out allStyleAttributes);

            // retrieve span texts
            bool ignoreUnknownLocks = true;
            SFSpan.CollectSpansFromDB(styleSetMap, spanIds, texts, styleSetIds, styleAttributesIndices, allStyleAttributes, sentenceIds, ignoreUnknownLocks);

            // also take into account sentences with no spans
            foreach (int id in translationSetIds.Except(styleSetMap.Keys))
            {
                styleSetMap.Add(id, new List<SFSpan>());
            }

            return styleSetMap;
        }

        /// <summary>
        /// Gets the current spans of the given translation-ids from the database together with their styles.
        /// </summary>
        /// <param name="lang">the language code, e.g. de-DE</param>
        /// <param name="translationIds">a list of translation-ids</param>
        /// <param name="styleSetIds">returns the spans' styles</param>
        /// <param name="spanIds">returns the span-translation-pairs</param>
        /// <param name="texts">returns the spans' texts</param>
        /// <returns>The spans for each translation-id.</returns>
        private Dictionary<int, List<SFSpan>> GetCurrentTranslations(string lang, List<int> translationIds, out Dictionary<int, int> styleSetIds, out Dictionary<int, int> spanIds, out Dictionary<int, string> texts)
        {
            // Loads the spans of the given translation set ids in one database call and assembles
            // them per id.
            Dictionary<int, List<SFSpan>> styleSetMap = new Dictionary<int, List<SFSpan>>();
            Dictionary<int, List<int>> styleAttributesIndices;
            Dictionary<int, Dictionary<StyleAttribute, object>> allStyleAttributes;
            List<int> sentenceIds = new List<int>();

            dbManager.GetSpansAndStyles(translationIds, lang, out spanIds, out texts, out styleSetIds, out styleAttributesIndices, out allStyleAttributes);

            // retrieve span texts
            bool ignoreUnknownLocks = true;
            SFSpan.CollectSpansFromDB(styleSetMap, spanIds, texts, styleSetIds, styleAttributesIndices, allStyleAttributes, sentenceIds, ignoreUnknownLocks);

            // also take into account sentences with no spans
            foreach (int id in translationIds.Except(styleSetMap.Keys))
            {
                styleSetMap.Add(id, new List<SFSpan>());
            }

            return styleSetMap;
        }
    }
}
