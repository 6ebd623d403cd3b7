using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using OfficeOpenXml;
using Microsoft.Office.Interop.Excel;
using Excel = Microsoft.Office.Interop.Excel;

namespace SingleFeeder
{
    /// <summary>
    /// Shared state and steps for importing a translation spreadsheet through Excel interop and,
    /// optionally, EPPlus; COM objects kept in fields must be released before Excel can quit.
    /// </summary>
    public class ExcelFileImporterBase
    {
        #region protected fields 

        /// <summary>
        /// Column numbers are one-based and match the letters below: 1 = A, 2 = B, 4 = D.
        /// </summary>
        protected const int transIdColI = 1;
        protected const int sourceTransColI = 2;
        protected const int targetTransColI = 4;

        protected const string transIdCol = "A";
        protected const string sourceTransCol = "B";
        protected const string targetTransCol = "D";

        /// <summary>
        /// Column 6 (F) is where the old-text column is inserted and where the error column starts
        /// by default.
        /// </summary>
        protected const int lastColumn = 6;
        protected const string errorColorBg = "#FFC7CE";
        protected const string errorColorFg = "#9C0006";
        /// <summary>
        /// Also used as the retry count in Close.
        /// </summary>
        protected const int seriesOfEmptyRowsCount = 10;

        protected string targetLangLong;
        protected string targetLangShort;
        protected string sourceLangLong;
        protected string sourceLangShort;

        protected string userSourceLang;
        protected string userTargetLang;
        protected bool detectTargetLang;

        protected Excel.Range cells;
        protected Excel.Range errorRange;
        protected Excel.Range testRange;
        protected Excel.Range oldTextRange;
        protected Excel.Range sourceLangRange;
        protected Excel.Range targetLangRange;
        protected Excel.Range areaToDelete;
        protected Excel.Range entireRowsToDelete;
        protected Excel.Interior interior;
        protected Excel.Font font;
        protected Excel.Range rangeNewTrans;

        protected Dictionary<int, string> userComments;

        protected Excel.Range rangeUserComment;
        protected int columnUserComments;
        protected Excel.Range rangeAllInput;

        protected int lastRowNumber;

        protected Excel.Application xlApp;
        protected Excel.Workbooks wbs;
        protected Excel.Workbook wb;
        protected Excel.Worksheet ws;
        protected ExcelWorksheet packageSheet;
        protected ExcelPackage excelPackage;
        protected int errorCol;

        protected IDatabaseCommands dbManager;
        protected IConfigManager config;
        protected IHelperFunctions pa;
        protected SpanSegmentation spanSegmentationQuot;

        protected string tempPath;
        #endregion

        #region Properties 

        /// <summary>
        /// Excel file(s) to import
        /// </summary>
        public string[] ImportFileNames { get; protected set; }
        /// <summary>
        /// Excel file currently being imported in a multiple file import
        /// </summary>
        public string CurrentImportFileName
        {
            get
            {
                // Once NextFile has moved past the end, the last file name is still returned; null
                // only when the list is empty.
                if (fileIndex < ImportFileNames.Length)
                {
                    return ImportFileNames[fileIndex];
                }
                if (ImportFileNames.Length > 0)
                {
                    return ImportFileNames.Last();
                }

                return null;
            }
        }

        /// <summary>
        /// Error that makes further processing of the file impossible, feeding will be terminated
        /// </summary>
        public string CriticalErrorMessage { get; protected set; }

        protected bool reportTextChanges;
        protected bool convertQuotationMarks;
        protected bool reUseExcel;
        /// <summary>
        /// Content of translation files is accessed from the Add-in 
        /// </summary>
        protected bool wordAddInMode;

        /// <summary>
        /// Indicates if no conflict targets were found in the check run.
        /// If it is <code>true</code> conflicts excel should not be created.
        /// </summary>
        protected bool keepXlOpenForReporting;

        /// <summary>
        /// Indicates if there are "fundamental" errors, for which both reporting options
        /// report changes and convert quotes are selected. The excel should be kept open,
        /// so that the user can correct the errors 
        /// </summary>
        protected bool keepWBOpenForFundamentalErrors;

        /// <summary>
        /// Indicates if there are "fundamental" errors, for which both reporting options
        /// report changes and convert quotes are selected, and if those fundamental errors
        /// were found already in a file, in which case, no error report should be opened for 
        /// those file
        /// </summary>
        protected bool ShowXlAppForFundamentalErrors;

        #endregion


        /// <summary>
        /// For single file import
        /// </summary>
        /// <returns></returns>
        public bool NextFile()
        {
            // Pre-increments, so the first call moves from index 0 to 1 and returns false for a
            // single-file import.
            return ++fileIndex < ImportFileNames.Length;
        }

        protected bool IsLastFile()
        {
            return ImportFileNames == null || fileIndex == ImportFileNames.Length - 1;
        }

        protected void DetectUserCommentColumn()
        {
            // Only the header cells A1 to M1 are searched, so a comment column past M is never
            // found.
            rangeUserComment = ws.Range["A1", "M1"];
            var customerNotesValues = rangeUserComment.Value2;

            columnUserComments = 0;
            // Value2 of a one-row range is a 1-based [1, n] array, so Length equals the column
            // count.
            for (var j = 1; j <= customerNotesValues.Length; j++)
            {
                var xValue = customerNotesValues[1, j];
                if (xValue != null && xValue.Equals(SharedTextResources.ExcelFileCreator_CommentHeader))
                {
                    // There is no break, so if the header appears more than once the right-most
                    // match wins; 0 means no comment column.
                    columnUserComments = j; ;
                }
            }
            ExcelHelper.ReleaseComObject(rangeUserComment);
        }

        protected void AppendColumnForOldText()
        {
            ExcelHelper.ReleaseComObject(errorRange);
            // The previous errorRange is released first, because reassigning the field would leave
            // that COM reference unreleased.
            errorRange = cells[1, lastColumn];
            ExcelHelper.ReleaseComObject(oldTextRange);
            oldTextRange = errorRange.EntireColumn;
            // Inserting at column F shifts F and everything right of it one column to the right,
            // so the new empty column F gets the header below.
            oldTextRange.EntireColumn.Insert(XlInsertShiftDirection.xlShiftToRight, XlInsertFormatOrigin.xlFormatFromRightOrBelow);
            ExcelHelper.ReleaseComObject(oldTextRange);
            oldTextRange = cells[1, lastColumn];
            oldTextRange.Value2 = SharedTextResources.ExcelFileCreator_OriginalTranslation;
        }

        /// <summary>
        /// Open the import file, set the first workbook and the first worksheet as active.
        /// </summary>
        /// <returns></returns>
        protected bool OpenImportFile()
        {
            if (xlApp == null)
            {
                // An Excel instance that is already open is reused for the next file of a
                // multi-file import.
                if (!ExcelHelper.OpenExcelApp(false, reUseExcel, out xlApp))
                {
                    return ReportResult(false);
                }
            }
            wbs = xlApp.Workbooks;
            // The third argument opens the workbook read-only.
            wb = wbs.Open(CurrentImportFileName, Missing.Value, true, Missing.Value, Missing.Value,
                            Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
            ExcelHelper.ReleaseComObject(wbs);
            wbs = null; // need to set to null to avoid being an orphane - but WB needs to be kept until excel is traversed. If it is closed one also need to set it to null and release it
            if (!ExcelHelper.OpenFirstWorksheet(wb, out ws))
            {
                return ReportResult(false);
            }

            cells = ws.Cells;
            try
            {
                // Unprotect with an empty password only works on sheets protected without one; any
                // failure stops the import as critical.
                ws.Unprotect("");
            }
            catch (Exception e)
            {
                Console.WriteLine("Error while unprotecting the Excel Sheet: {0}", e);
                ReportCriticalError(SharedTextResources.ExcelFileImporterBase_msgRemoveWorksheetProtection_Title,
                        SharedTextResources.ExcelFileImporterBase_msgRemoveWorksheetProtection);
                return false;
            }
            if (useExcelPackage)
            {
                // EPPlus reads the same file next to the interop workbook; tempPath is kept so
                // CloseEP can delete the copy.
                if (!ExcelHelper.OpenExcelPackageSheet(CurrentImportFileName, out excelPackage, out packageSheet, out tempPath))
                {
                    return ReportResult(false);
                }
            }

            return true;
        }

        /// <summary>
        /// Detect language headers and checks them against the selected languages
        /// </summary>
        protected bool DetectHeaderColumns()
        {
            // Header row is row 1, so "{0}1" gives B1 for the source and D1 for the target.
            var columnHeaderFormat = "{0}1";

            // Language headers
            sourceLangRange = ws.Range[string.Format(columnHeaderFormat, sourceTransCol), Missing.Value];
            targetLangRange = ws.Range[string.Format(columnHeaderFormat, targetTransCol), Missing.Value];

            sourceLangLong = sourceLangRange.Value2;
            targetLangLong = targetLangRange.Value2;

            // Convert into Language Short Names
            targetLangShort = dbManager.GetLanguageShort(targetLangLong);
            var baseLg = dbManager.GetBaseLanguageLong();

            // Each failed check closes files and sets Result to false; the order decides which
            // error message the user sees first.
            if (string.IsNullOrEmpty(targetLangShort))
            {
                ReportCriticalError(
                    SharedTextResources.ExcelFileImporterBase_msgTargetLanguageNotFound_Format_Title,
                    SharedTextResources.ExcelFileImporterBase_msgTargetLanguageNotFound_Format, targetLangLong);
                CloseIfLastFile();
                return ReportResult(false);
            }

            sourceLangShort = dbManager.GetLanguageShort(sourceLangLong);
            if (string.IsNullOrEmpty(sourceLangShort))
            {
                ReportCriticalError(
                    SharedTextResources.ExcelFileImporterBase_msgSourceLanguageNotFound_Format_Title,
                    SharedTextResources.ExcelFileImporterBase_msgSourceLanguageNotFound_Format, sourceLangLong);
                CloseIfLastFile();
                return ReportResult(false);
            }

            // Allow multiple or selected language pairs for Imports (and also multifiles)
            // The following lines check languages but only if the target language can NOT
            // be automatically detected. For auto-detect mode all languages are allowed.
            // This means we skip over the checks allowing tp users to choose any number of target and source languages.
            // All we need is, either source or target language must be converted into the base language.
            if (!detectTargetLang && (sourceLangLong != userSourceLang || targetLangLong != userTargetLang))
            {
                // User has selected specific language pair. Import is to check
                // Excel is using the same language pair. If not throws a critical
                // error.
                ReportCriticalError(
                    SharedTextResources.ExcelFileImporterBase_msgLanguagesDoNotMatch_Format_Title,
                    SharedTextResources.ExcelFileImporterBase_msgLanguagesDoNotMatch_Format, userSourceLang,
                    userTargetLang, sourceLangLong, targetLangLong);
                CloseIfLastFile();
                return ReportResult(false);
            }

            // Check source language selected by user in the login form.
            // It must match the source language in the excel file.
            if (sourceLangLong != userSourceLang )
            {
                ReportCriticalError(
                    SharedTextResources.ExcelFileImporterBase_msgSourceLanguageDoesNotMatch_Format_Title,
                    SharedTextResources.ExcelFileImporterBase_msgSourceLanguageDoesNotMatch_Format, userSourceLang,
                    sourceLangLong);
                CloseIfLastFile();
                return ReportResult(false);
            }

            // Long names are compared on purpose, so a regional variant of the base language
            // counts as different.
            if(sourceLangLong != targetLangLong 
                && sourceLangLong != baseLg) // short names are not used here. comparing 'long' ones --> variants really matter e.g. EN-GB vs EN-US
            {
                ReportCriticalError(
                    SharedTextResources.ExcelFileImporterBase_msgBaseLanguageRestriction_Title,
                    SharedTextResources.UCTranslationOut_msgBaseLanguageRestriction_Format, sourceLangLong, targetLangLong, baseLg);
                CloseIfLastFile();
                return ReportResult(false);
            }

            // Must come before DetectUserCommentColumn, because the inserted column moves a
            // comment header to the right.
            if (reportTextChanges)
            {
                AppendColumnForOldText();
            }

            DetectUserCommentColumn();
            RegisterFoundLanguage();

            return true;
        }

        private void RegisterFoundLanguage()
        {
            if (FoundTargetLanguages == null)
            {
                FoundTargetLanguages = new List<string>();
            }

            // add only if language is not yet added
            // note: during import it is ensured that target language short name
            //could be retrieved for Excel target column
            if (!FoundTargetLanguages.Contains(targetLangShort))
            {
                FoundTargetLanguages.Add(targetLangShort);
            }
        }

        /// <summary>
        /// procedure has been revised to advance two rows at a time; decreasing range of rows
        /// again in each iteration; 
        /// algorithm rationale: often, the very last cell is close to the accurate last cell
        /// and only need a few iterations
        /// (imports who's last row was empty were taking 3.87 seconds and now it takes 0.38 sec)
        /// </summary>
        /// <returns></returns>
        protected int DetectLastRow(int column)
        {
            // Two windows of 10 empty rows in a row end the forward search.
            var nullCounter = 0;
            var lastCellMax = 2;
            var counter = 0d;
            do
            {
                nullCounter = CheckEmptyRows(nullCounter, column, ref lastCellMax);
                // Step sizes 1, 2, 4, 8 are added to the window start after each check, so the
                // search speeds up through large sheets.
                var stepSize = (int)(Math.Pow(2, counter++));
                lastCellMax = lastCellMax + stepSize;
            }
            while (nullCounter < 2);

            // Searches back from the first row of the last window checked.
            lastCellMax = testRange.Row; // retrieve last test range first row
            ExcelHelper.ReleaseComObject(testRange);
            testRange = ws.Range[ExcelHelper.GetAddressOfArea(column, 2, lastCellMax), Missing.Value];
            var testRangeValues = testRange.Value2;
            dynamic transIDCell = null;
            while (lastCellMax >= 2)
            {
                // The array is one-based with row 2 at index 1, so the index lastCellMax - 1 is
                // row lastCellMax; the row of the non-null cell is returned, or 1 when none is
                // filled.
                transIDCell = testRangeValues[lastCellMax - 1, 1];
                if (transIDCell != null)
                {
                    break;
                }
                lastCellMax--;
            }
            return lastCellMax;
        }

        /// <summary>
        /// examines next 10 cells, searching for a non-empty one
        /// </summary>
        /// <returns></returns>
        private int CheckEmptyRows(int nullCounter, int column, ref int lastRowNumber)
        {
            ExcelHelper.ReleaseComObject(testRange);
            // The window covers 10 rows of the column, from lastRowNumber to lastRowNumber + 9.
            testRange = ws.Range[ExcelHelper.GetAddressOfArea(column, lastRowNumber, lastRowNumber + seriesOfEmptyRowsCount - 1)];
            var testRangeValues = testRange.Value2;
            // Scanning from the bottom finds the lowest filled cell first; a full window moves the
            // start to its last row, e.g. 2 becomes 11.
            for (var i = seriesOfEmptyRowsCount; i > 0; i--)
            {
                var xValue = testRangeValues[i, 1];
                if (xValue != null)
                {
                    lastRowNumber = lastRowNumber + (i - 1); // in case this is the last non-empty cell within range, row number is increased to last checked one
                    break;
                }
                if (i == 1) // not a single non-empty cell found
                {
                    nullCounter++;
                    // After an empty window the start moves on by 9 and the caller adds the step
                    // on top.
                    lastRowNumber = lastRowNumber + 9; // looking at a total of 20 blank rows
                }
            }
            return nullCounter;
        }

        /// <summary>
        /// Close the EPPlus (ExcelPackage) instance. Should be followed by closing the conventional Excel objects. 
        /// </summary>
        protected void CloseEP()
        {
            // Temp file is deleted only after the package has been disposed, which releases its
            // hold on the file.
            if (useExcelPackage)
            {
                excelPackage.Dispose();
                SimpleHelper.DeleteTempFile(tempPath);
            }
        }

        /// <summary>
        /// Close the Excel Workbook. if in the middle of the import process;
        /// quit Conventional Excel Application and release all COM Objects only if last (or only) file being processed. 
        /// </summary>
        protected void CloseIfLastFile()
        {
            CloseEP();

            // For files other than the last one, Excel stays running so the next file can reuse
            // it; only the workbook and the sheet objects are released.
            if (!IsLastFile())
            {
                if (!keepWBOpenForFundamentalErrors)
                {
                    ExcelHelper.CloseWorkbook(wb);
                }

                ReleaseComObjects();
                return;
            }

            Close();
        }

        /// <summary>
        /// Close the Excel Workbook, quit Conventional Excel Application and release all COM Objects. 
        /// </summary>
        protected void Close()
        {
            // try to close and quit excel process for n tries to account for hangups due to popups, background workers, whatever.
            for (var i = 0; i < seriesOfEmptyRowsCount; i++)
            {
                try
                {
                    if (!keepWBOpenForFundamentalErrors)
                    {
                        ExcelHelper.CloseWorkbook(wb);
                    }
                    if (!keepXlOpenForReporting)
                    {
                        xlApp.Quit();
                    }
                    if (ShowXlAppForFundamentalErrors)
                    {
                        xlApp.Visible = true;
                    }
                    // Every range must be released before the final release of xlApp, or the Excel
                    // process may stay alive.
                    ReleaseComObjects(keepXlOpenForReporting);

                    if (!keepXlOpenForReporting || ShowXlAppForFundamentalErrors)
                    {
                        ExcelHelper.ReleaseComObject(xlApp);
                        xlApp = null;
                    }

                    // Collecting and waiting for finalizers frees runtime callable wrappers still
                    // held by other code, so Excel can exit.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    break;
                }
                catch
                {
                    if (i == 9)
                    {
                        // rethrow for debug purpose
                        throw;
                    }

                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Acquire all contents of the column containing user comments. Content not empty. 
        /// </summary>
        protected void CollectUserComments()
        {
            userComments = new Dictionary<int, string>();
            if (columnUserComments > 0)
            {
                var columnLetter = ExcelHelper.GetColumnLetter(columnUserComments);
                // Row 1 is read too, to keep array indexes equal to sheet row numbers; the loop
                // then starts at row 2.
                rangeUserComment = ws.Range[columnLetter.ToString() + 1, columnLetter.ToString() + lastRowNumber];

                var customerNotesValues = rangeUserComment.Value2;
                for (var j = 2; j <= customerNotesValues.Length; j++)
                {
                    var xValue = customerNotesValues[j, 1];
                    if (xValue != null)
                    {
                        // Keys are sheet row numbers; only non-empty cells are stored.
                        userComments.Add(j, xValue.ToString());
                    }
                }
                ExcelHelper.ReleaseComObject(rangeUserComment);
            }
        }

        protected void ReleaseComObjects(bool keepXlOpen=false)
        {
            ExcelHelper.ReleaseComObject(testRange);
            ExcelHelper.ReleaseComObject(sourceLangRange);
            ExcelHelper.ReleaseComObject(targetLangRange);
            ExcelHelper.ReleaseComObject(rangeNewTrans);
            ExcelHelper.ReleaseComObject(rangeUserComment);
            ExcelHelper.ReleaseComObject(cells);
            ExcelHelper.ReleaseComObject(errorRange);
            ExcelHelper.ReleaseComObject(areaToDelete);
            ExcelHelper.ReleaseComObject(entireRowsToDelete);
            ExcelHelper.ReleaseComObject(interior);
            ExcelHelper.ReleaseComObject(font);
            ExcelHelper.ReleaseComObject(rangeAllInput);

            TranslationExcelToSFFormatConverter.RerlersCermErbjercts();

            // When Excel stays open for reporting, the workbook and the sheet are left alive for
            // the user.
            if (!keepXlOpen)
            {
                ExcelHelper.ReleaseComObject(ws);
                ExcelHelper.ReleaseComObject(wb);
            }
        }

        /// <summary>
        /// If this an reporting or a conflict file path
        /// </summary>
        /// <param name="isConflict"></param>
        /// <param name="isTranslationPairError"></param>
        /// <returns></returns>
        protected string GetConflictOrFinalReportFilename(bool isConflict, bool isTranslationPairError = false)
        {
            var fileType = isConflict ?
                (isTranslationPairError ? 
                    SharedTextResources.ExcelExtensionTranslationPairError 
                    : SharedTextResources.ExcelExtensionConflict)
                : SharedTextResources.ExcelExtensionReport;
            var fileName = Path.GetFileNameWithoutExtension(CurrentImportFileName);
            // The suffix is skipped if it is already in the name, so running again on a report
            // does not stack suffixes.
            if (!wordAddInMode && !fileName.Contains(fileType))
            {
                fileName += '_' + fileType; // distinguish conflict file when files are opened separately
            }

            return FileNameHelper.UnifyFilePath(Path.Combine(Path.GetDirectoryName(CurrentImportFileName), fileName + Path.GetExtension(CurrentImportFileName)));
        }

        protected int GetErrorColumn()
        {
            var errorColumn = lastColumn; //F
            if (reportTextChanges)
            {
                errorColumn++; // G
            }
            // With comments present, errors go right after the comment column and any shift from
            // the old-text column is ignored.
            if (columnUserComments > 0 && userComments != null && userComments.Count > 0)
            {
                // change the position to after G or H
                errorColumn = columnUserComments + 1;
            }
            return errorColumn;
        }

        protected bool ReportResult(bool result)
        {
            // Returns the value it is given, so callers can write "return ReportResult(false)".
            return Result = result;
        }

        protected void ReportCriticalError(string messageHeader, string messageFormat, params object[] values)
        {
            // The message is always stored, even when the add-in mode or
            // showCriticalErrorImmediately keeps the dialog from showing.
            CriticalErrorMessage = string.Format(messageFormat, values);
            if (!wordAddInMode && showCriticalErrorImmediately)
            {
                FGMessageBox.Show(CriticalErrorMessage, messageHeader, MessageBoxButton.OK);
            }
        }

        #region protected variables
        protected bool useExcelPackage = true;
        public int fileIndex = 0;
        protected TranslationSFToExcelFormatConverter formatBackConverter = new TranslationSFToExcelFormatConverter();
        protected bool showCriticalErrorImmediately = true;
        #endregion

        #region Private fields and properties
        /// <summary>
        /// Target languages (in 2-letter iso format) in the Excel file
        /// </summary>
        public List<string> FoundTargetLanguages { get; private set; }

        /// <summary>
        /// After importing the file, true if the process has NOT any critical errors. False otherwise. 
        /// </summary>
        public bool Result { get; protected set; }
        #endregion
    }
}
