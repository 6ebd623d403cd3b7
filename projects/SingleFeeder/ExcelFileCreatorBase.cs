/*
 * Holds the state shared by code that writes translation segments into an Excel worksheet over COM
 * interop: the workbook and sheet, cached Range objects, export options, cell formulas and OLE
 * colour values. PerfomColumnIndexes has to run after the options are set and before
 * FillHeaderCells, because it decides where the optional columns go. FillHeaderCells then writes
 * row 1 and formats each column through the shared rangeTextHeader and rangeEntireColumn fields.
 * ReleaseComObjects frees the cached ranges that are still held and sets them to null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows.Media;
using System.Windows.Threading;

using Microsoft.Office.Interop.Excel;

using Color = System.Drawing.Color;
using ExcelApp = Microsoft.Office.Interop.Excel.Application;

namespace SingleFeeder
{
    /// <summary>
    /// used for converting a project-engined XML to Excel.
    /// </summary>
    public class ExcelFileCreatorBase
    {
        public ExcelFileCreatorBase() { }

        public const int comExceptionRetries = 100;

        public const int comExceptionDelay = 10;

        protected Microsoft.Office.Interop.Excel.Workbook wb;
        protected Microsoft.Office.Interop.Excel.Worksheet ws;
        /// <summary>
        /// These fields keep COM references alive between calls; each is released before it is
        /// reassigned, and again in ReleaseComObjects.
        /// </summary>
        protected Microsoft.Office.Interop.Excel.Range rangeTextHeader;
        protected Microsoft.Office.Interop.Excel.Range rangeStatus;
        protected Microsoft.Office.Interop.Excel.Range rangeEntireColumn;
        protected Microsoft.Office.Interop.Excel.Range rangeIsTranslated;
        protected Microsoft.Office.Interop.Excel.Range rangeLength;
        protected Microsoft.Office.Interop.Excel.Range fillRange;
        protected int bookId;
        protected bool isDocument;
        protected bool includeModules;
        protected string sourceLangShort;
        protected string sourceLang;
        protected Dictionary<string, string> targetLanguages;

        /// <summary>
        /// For row 2 this gives =IF(B2=D2,"Nein","Ja"), which shows Nein while the target in column
        /// D still equals the source in column B.
        /// </summary>
        protected const string isTranslatedFormula = "=IF(B{0}=D{0},\"Nein\",\"Ja\")";  // "{0}" is the row index
        /// <summary>
        /// Counts the characters of the target in column D, for the fixed length column E. With row
        /// 3 and a warn length of 40, fieldLengthCondition becomes =E3&gt;40.
        /// </summary>
        protected const string fieldLengthFormula = "=LEN(D{0})";                                       // "{0}" is the row index
        /// <summary>
        /// " If(E{0}>{1},...)" ({0} is the row number, {1} is the problem warn length)
        /// </summary>
        protected const string fieldLengthCondition = "=E{0}>{1}";                                      // {0} is the row number, {1} is the problem warn length. 
        protected string saveTargetLocation;
        protected bool openExcel;
        protected bool includePreTranslated;
        protected int warnLength;
        protected bool includeTerminology;
        protected List<int> terminologyCategoryIds;
        public const string CorrectionSourceHeader = "Altes Segment";
        public const string CorrectionTargetHeader = "Neues Segment";
        protected BackgroundWorkerWrapper worker;
        protected bool reUseExcel;
        protected bool filterByTranslationInProgressState;
        /// <summary>
        /// The int colours below come from ColorTranslator.ToOle, which packs red + green*256 +
        /// blue*65536, the form Excel takes; for example (255,199,206) becomes 13551615.
        /// </summary>
        protected static Color redBackground = Color.FromArgb(255, 199, 206);
        protected static Color yellowBackground = Color.FromArgb(255, 255, 206);
        protected static Color redForeground = Color.FromArgb(156, 0, 6);

        protected static int bgPretranslated = System.Drawing.ColorTranslator.ToOle(Color.FromArgb(198, 239, 206));
        protected static int fgPretranslated = System.Drawing.ColorTranslator.ToOle(Color.FromArgb(0, 97, 0));

        protected static int bgProposed = System.Drawing.ColorTranslator.ToOle(yellowBackground);
        protected static int fgProposed = System.Drawing.ColorTranslator.ToOle(Color.FromArgb(156, 156, 6));

        protected static int bgError = System.Drawing.ColorTranslator.ToOle(redBackground);
        protected static int fgError = System.Drawing.ColorTranslator.ToOle(redForeground);

        public static Color RedBackground {
            get { return redBackground; }
        }

        public static Color YellowBackground {
            get { return yellowBackground; }
        }

        public static Color RedForeground {
            get { return redForeground; }
        }

        public static int BGProposed {
            get { return bgProposed; }
        }

        public static int FGProposed {
            get { return fgProposed; }
        }

        public static int BGError {
            get { return bgError; }
        }

        public static int FGError {
            get { return fgError; }
        }

        protected static int bgProposedNoFormat = System.Drawing.ColorTranslator.ToOle(Color.FromArgb(255, 225, 206));
        protected static int fgProposedNoFormat = System.Drawing.ColorTranslator.ToOle(Color.FromArgb(156, 70, 6));

        /// <summary>
        /// New segments reuse the error colours, so both states look the same in the sheet.
        /// </summary>
        protected static int bgNew = System.Drawing.ColorTranslator.ToOle(redBackground);
        protected static int fgNew = System.Drawing.ColorTranslator.ToOle(redForeground);

        protected static int bgNewFormatChange = System.Drawing.ColorTranslator.ToOle(Color.FromArgb(255, 139, 153));
        /// <summary>
        /// Only the background tells a new segment with a format change apart from a plain new one.
        /// </summary>
        protected static int fgNewFormatChange = fgNew;

        public static readonly int bgForBrightForeground = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(128, 128, 128));



        #region UI members
        protected TranslationSFToExcelFormatConverter formatConverter;
        protected TerminologyHelper terminologyHelper;

        protected bool addFieldLength;

        /// <summary>
        /// Column E is the length column whenever addFieldLength is set; PerfomColumnIndexes
        /// computes every other optional index.
        /// </summary>
        protected const int indexFieldLength = 5;
        protected int indexIsTranslated;
        protected int indexTerminology;
        protected int indexError; // the most interesting; more details like repeated-warning or wrong-warning are only for engine context. again row index of error-or-warning text
        protected int indexOldTargetText;
        protected int indexUserComment;
        protected bool errorsAndWarningsOnly;
        protected bool reportingOnly;
        protected bool reportTextChanges;

        /// <summary>
        /// Row 1 holds the headers written by FillHeaderCells, so data starts at row 2.
        /// </summary>
        public const int startRowIndex = 2;

        public string SavedTo {
            get; protected set;
        }
        #endregion UI members

        #region UI + Engine common members
        protected ExcelApp xlApp;
        #endregion UI + Engine common members

        #region implementation
        protected IDatabaseCommands dbmanager = null;
        /// <summary>
        /// Starts as true and is reassigned only in report mode, so outside report mode the comment
        /// header is written.
        /// </summary>
        protected bool addUserComment = true;
        protected bool IsReportMode {
            get {
                return errorsAndWarningsOnly || reportingOnly;
            }
        }

        /// <summary>
        /// Worked trace with every option on (warnLength 0, terminology, reportingOnly,
        /// reportTextChanges): is-translated 6, terminology 7, old target text 8, error 9, user
        /// comment 10. With no option set, is-translated is column 5 and comment is column 6.
        /// </summary>
        protected void PerfomColumnIndexes()  {
            // A negative warnLength turns the length column off; zero or more keeps it at column
            // E.
            addFieldLength = warnLength >= 0;
           
            // The starting values assume only the fixed columns A to D; the blocks below move
            // indexes past each optional column placed before them.
            indexError = 5;
            indexIsTranslated = 5;
            indexTerminology = 5;
            indexOldTargetText = 6;
            indexUserComment = 6;
            if (addFieldLength){
                indexIsTranslated++;
                indexTerminology++;
                indexError++;
                indexUserComment++;
                indexOldTargetText++;
            }
            if (includeTerminology) {
                indexTerminology++;
                indexError++;
                indexUserComment++;
                indexOldTargetText++;
                
            }
            // In report mode the error or report column goes after terminology. Only reportingOnly
            // makes room for the comment column, and reportTextChanges then moves error and
            // comment past the old-target column, which keeps its earlier index.
            if (IsReportMode) {
                indexError++;
                if (reportingOnly) {
                    indexUserComment++;
                    if (reportTextChanges) {
                        indexError++;
                        indexUserComment++;
                    }
                }
                // errorsAndWarningsOnly turns the comment column off; reportingOnly keeps it.
                addUserComment = reportingOnly;
            }
        }

        /// <summary>
        /// Writes each header into row 1 and formats its whole column. Returns false if any COM
        /// call throws, and the headers written up to then remain. Locked only takes effect once
        /// the sheet is protected: the target, terminology, comment and old-target columns are
        /// unlocked for editing while their header cells stay locked.
        /// </summary>
        protected bool FillHeaderCells(string lang)
        {
            try {
                // I foget the reason why other are read-only. Usually the orginal text columns are back-colored. 
                rangeTextHeader = ws.Range["A1"];
                rangeTextHeader.Value2 = SharedTextResources.ExcelFileCreator_IDsHeader;
                PerformEntireColumnForHeader();
                rangeTextHeader.Locked = true;
                ExcelHelper.ReleaseComObject(rangeTextHeader);

                rangeTextHeader = ws.Range["B1"];
                rangeTextHeader.Value2 = this.sourceLang;
                PerformEntireColumnForHeader();
                rangeEntireColumn.ColumnWidth = 50;
                rangeEntireColumn.WrapText = true;
                rangeEntireColumn.Locked = true;
                ExcelHelper.ReleaseComObject(rangeTextHeader);

                rangeTextHeader = ws.Range["C1"];
                rangeTextHeader.Value2 = SharedTextResources.ExcelFileCreator_StatusHeader;
                PerformEntireColumnForHeader();
                rangeEntireColumn.ColumnWidth = 15;
                rangeEntireColumn.Locked = true;
                ExcelHelper.ReleaseComObject(rangeTextHeader);

                rangeTextHeader = ws.Range["D1"];
                rangeTextHeader.Value2 = lang;
                PerformEntireColumnForHeader();
                rangeEntireColumn.ColumnWidth = 50;
                rangeEntireColumn.WrapText = true;
                // Unlocking the whole column also unlocks row 1, so the header cell is locked
                // again afterwards.
                rangeEntireColumn.Locked = false;
                rangeTextHeader.Locked = true;
                
                if (addFieldLength)
                {
                    ExcelHelper.ReleaseComObject(rangeTextHeader);
                    // Cells with a column number is used instead of a letter because these columns
                    // move with the options.
                    rangeTextHeader = ws.Cells[1, indexFieldLength];
                    rangeTextHeader.Value2 = SharedTextResources.ExcelFileCreator_LengthHeader;
                    PerformEntireColumnForHeader();
                    rangeEntireColumn.Locked = true;
                }

                // The previous header range is released only when a new one is fetched; the last
                // one stays in rangeTextHeader until ReleaseComObjects.
                ExcelHelper.ReleaseComObject(rangeTextHeader);
                rangeTextHeader = ws.Cells[1, indexIsTranslated];
                rangeTextHeader.Value2 = SharedTextResources.ExcelFileCreator_ModifiedHeader;
                PerformEntireColumnForHeader();
                rangeEntireColumn.Locked = true;
                if (includeTerminology)
                {
                    ExcelHelper.ReleaseComObject(rangeTextHeader);
                    rangeTextHeader = ws.Cells[1, indexTerminology];
                    rangeTextHeader.Value2 = SharedTextResources.ExcelFileCreator_TerminologyHeader;
                    PerformEntireColumnForHeader();
                    rangeEntireColumn.ColumnWidth = 32;
                    rangeEntireColumn.WrapText = true;
                    rangeEntireColumn.Locked = false;
                    rangeTextHeader.Locked = true;
                }
                if (IsReportMode) {
                    ExcelHelper.ReleaseComObject(rangeTextHeader); // For some reason sometimes this generates a COMException "Cannot get the Range object (While making the GUI of Excel.)"
                    rangeTextHeader = ws.Cells[1, indexError];
                    rangeTextHeader.Value2 = errorsAndWarningsOnly ? SharedTextResources.ExcelFileCreator_ErrorHeader : SharedTextResources.ExcelFileCreator_ReportHeader;
                    PerformEntireColumnForHeader();
                    rangeEntireColumn.ColumnWidth = 48;
                    rangeEntireColumn.WrapText = true;
                    rangeEntireColumn.Locked = true;

                }
                
                if (addUserComment) {
                    ExcelHelper.ReleaseComObject(rangeTextHeader);
                    rangeTextHeader = ws.Cells[1, indexUserComment];
                    rangeTextHeader.Value2 = SharedTextResources.ExcelFileCreator_CommentHeader;
                    PerformEntireColumnForHeader();
                    rangeEntireColumn.ColumnWidth = 48;
                    rangeEntireColumn.WrapText = true;
                    rangeEntireColumn.Locked = false;
                    rangeTextHeader.Locked = true;
                }
                // This header depends only on reportTextChanges, at the index PerfomColumnIndexes
                // set for it.
                if (reportTextChanges) {
                    ExcelHelper.ReleaseComObject(rangeTextHeader); // For some reason sometimes this generates a COMException "Cannot get the Range object (While making the GUI of Excel."
                    rangeTextHeader = ws.Cells[1, indexOldTargetText];
                    rangeTextHeader.Value2 = SharedTextResources.ExcelFileCreator_OldTargetTextHeader;
                    PerformEntireColumnForHeader();
                    rangeEntireColumn.ColumnWidth = 50;
                    rangeEntireColumn.WrapText = true;
                    rangeEntireColumn.Locked = false;
                    rangeTextHeader.Locked = true;

                }
            }
            catch (Exception ex) {
                // The language and the exception go to the console; callers only see the false
                // return.
                Console.WriteLine("FillHeaderCells() failed. Language: {0}:\r\n{1}\r\n\r\n", lang, ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Releases the previous column range before taking the entire column of the current
        /// header, so at most one column reference is held at a time.
        /// </summary>
        private void PerformEntireColumnForHeader() {
            ExcelHelper.ReleaseComObject(rangeEntireColumn);
            rangeEntireColumn = rangeTextHeader.EntireColumn;
        }

        /// <summary>
        /// Each field is set to null after release, so a second call passes null for all of them.
        /// </summary>
        protected void ReleaseComObjects()
        {
            ExcelHelper.ReleaseComObject(rangeTextHeader);
            rangeTextHeader = null;
            ExcelHelper.ReleaseComObject(rangeStatus);
            rangeStatus = null;
            ExcelHelper.ReleaseComObject(rangeEntireColumn);
            rangeEntireColumn = null;
            ExcelHelper.ReleaseComObject(rangeIsTranslated);
            rangeIsTranslated = null;
            ExcelHelper.ReleaseComObject(rangeLength);
            rangeLength = null;
            ExcelHelper.ReleaseComObject(fillRange);
            fillRange = null;
        }

        /// <summary>
        /// Excel reads a cell value that begins with =, + or - as a formula and takes a leading
        /// apostrophe as a text prefix, so these characters mark values that need escaping.
        /// </summary>
        protected static char[] charactersToEscapeInExcel = new char[] { '\'', '+', '-', '=' };
        #endregion implementation
    }
}
