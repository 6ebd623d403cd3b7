/*
 * Builds Excel workbooks through Office interop that list translation units with an id, the source
 * text, a status cell and a target text, either one file per target language or a single
 * correction file. The first constructor sets up the per-language export run by
 * CreateExcelFilesWithInterop, which for each language loads spans, writes one workbook and
 * records the ids exported as new. The second constructor sets up correction mode, run by
 * CreateExcelFileForCorrection. Both paths call PerfomColumnIndexes first, because
 * CreateExcelFileWithInterop places the optional length, edited, terminology, error and comment
 * columns at the indexes it computes. COM range objects are kept in fields, released before each
 * reuse and released again at the end.
 */
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Office.Interop.Excel;
using SharedControls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace SingleFeeder
{
    /// <summary>
    /// Correction mode is marked by isWordAddinMode, which the second constructor sets to true;
    /// each of the two public entry points returns false at once when called in the other mode.
    /// </summary>
    public class ExcelFileCreatorComplex : AutoTranslationWrapper
    {
        /// <summary>
        /// Goes into the edited column; for row 5 it becomes =IF(B5=D5,"Nein","Ja"), so a row shows
        /// "Ja" once the target in D differs from the source in B.
        /// </summary>
        private const string isTranslatedFormula = "=IF(B{0}=D{0},\"Nein\",\"Ja\")";

        /// <summary>
        /// Written into column E; for row 5 it gives =LEN(D5), the character count of the target
        /// text.
        /// </summary>
        private const string fieldLengthFormula = "=LEN(D{0})";

        /// <summary>
        /// Conditional format on the length cell; with row 5 and warnLength 80 it becomes
        /// =E5&gt;80, and the length turns red when the target has more than 80 characters.
        /// </summary>
        private const string fieldLengthCondition = "=E{0}>{1}";

        /// <summary>
        /// RedBackground = Color.FromArgb(255, 199, 206)
        /// </summary>
        private static Color redBackground = Color.FromArgb(255, 199, 206);

        /// <summary>
        /// YellowBackground = Color.FromArgb(255, 255, 206)
        /// </summary>
        private static Color yellowBackground = Color.FromArgb(255, 255, 206);

        /// <summary>
        /// RedTxt = Color.FromArgb(156, 0, 6)
        /// </summary>
        private static Color redForeground = Color.FromArgb(156, 0, 6);

        /// <summary>
        /// These OLE color ints are what Interior.Color and Font.Color receive on status and error
        /// cells, one background and foreground pair per status text.
        /// </summary>
        private static int bgPretranslated = ColorTranslator.ToOle(Color.FromArgb(198, 239, 206));

        private static int fgPretranslated = ColorTranslator.ToOle(Color.FromArgb(0, 97, 0));

        /// <summary>
        /// Static initializers run in textual order, so yellowBackground has to stay declared above
        /// this line; declared below, it would still hold its default value when this line runs.
        /// </summary>
        private static int bgProposed = ColorTranslator.ToOle(yellowBackground);

        private static int fgProposed = ColorTranslator.ToOle(Color.FromArgb(156, 156, 6));

        /// <summary>
        /// Error rows and plain new rows share the same red pair; only the new-with-format-change
        /// status gets the stronger red background.
        /// </summary>
        private static int bgError = ColorTranslator.ToOle(redBackground);

        private static int fgError = ColorTranslator.ToOle(redForeground);

        private static int bgProposedNoFormat = ColorTranslator.ToOle(Color.FromArgb(255, 225, 206));

        private static int fgProposedNoFormat = ColorTranslator.ToOle(Color.FromArgb(156, 70, 6));

        private static int bgNew = ColorTranslator.ToOle(redBackground);

        private static int fgNew = ColorTranslator.ToOle(redForeground);

        private static int bgNewFormatChange = ColorTranslator.ToOle(Color.FromArgb(255, 139, 153));
        
        private static int fgNewFormatChange = fgNew;

        public static readonly int bgForBrightForeground = ColorTranslator.ToOle(Color.FromArgb(128, 128, 128));

        /// <summary>
        /// Headers of columns B and D in correction mode, used there in place of the language names
        /// shown in the per-language export.
        /// </summary>
        public const string CorrectionSourceHeader = "Altes Segment";

        public const string CorrectionTargetHeader = "Neues Segment";

        /// <summary>
        /// Column number 5 is E, where the length formula is written and which fieldLengthCondition
        /// refers to.
        /// </summary>
        private const int indexFieldLength = 5;

        /// <summary>
        /// Header of the comment column, which is written only while addUserComment is true.
        /// </summary>
        public const string UserCommentHeader = "Kommentar";

        /// <summary>
        /// In the shown code it supplies the combined long language names used to build the saved
        /// file name.
        /// </summary>
        private IDatabaseCommands dbmanager = null;

        private StyleBoundsComparerDict styleBoundsComparer = new StyleBoundsComparerDict();

        private List<string> targetLangs;

        private string sourceLang;

        private List<string> targetLangsShort;

        private string saveTargetLocation;

        private bool openExcel;

        private bool includePreTranslated;

        /// <summary>
        /// A negative value leaves out the length column, zero adds the column without the red
        /// rule, and a positive value is the character limit checked by the rule.
        /// </summary>
        private int warnLength;

        private bool includeTerminology;

        private List<int> terminologyCategoryIds;

        private BackgroundWorker worker;

        private bool reUseExcel;

        /// <summary>
        /// When true and FillSpanCollections returns false without a database error, a notice
        /// naming the language is shown.
        /// </summary>
        private bool filterByTranslationInProgressState;

        /// <summary>
        /// Scratch range reused for every header cell; the previous COM object is released before
        /// each reassignment.
        /// </summary>
        private Range rangeTextHeader;

        /// <summary>
        /// Cells of columns A to D for the row being written, reassigned on every written row.
        /// </summary>
        private Range rangeTranslationId;

        private Range rangeSourceTranslation;

        private Range rangeStatus;

        private Range rangeTargetTranslation;

        /// <summary>
        /// Cells of the optional columns, each released before it is pointed at the next row.
        /// </summary>
        private Range rangeTerminology;

        private Range rangeError;

        /// <summary>
        /// Whole columns B, C and D, used after the loop to set widths and wrapping.
        /// </summary>
        private Range rangeSourceAll;

        private Range rangeStatusAll;

        private Range rangeTargetAll;

        private Range rangeIsTranslated;

        private Range rangeLength;

        /// <summary>
        /// Reused for unlocking the whole sheet at the start and for the lock and unlock steps
        /// after the loop.
        /// </summary>
        private Range readOnlyRange;

        /// <summary>
        /// Starts true and is cleared by PerfomColumnIndexes when the error column is added,
        /// because the error column then takes the column the comment would have used.
        /// </summary>
        private bool addUserComment = true;

        private TerminologyHelper terminologyHelper;

        /// <summary>
        /// Full path of the last saved workbook; in the per-language run each file overwrites it.
        /// </summary>
        public string SavedTo { get; private set; }

        private bool addFieldLength;

        private bool addErrors;

        /// <summary>
        /// 1-based column numbers (1 = A) of the optional columns, computed by PerfomColumnIndexes.
        /// </summary>
        private int indexIsTranslated;

        private int indexTerminology;

        private int indexError;

        private int indexUserComment;

        /// <summary>
        /// Ids whose row got one of the new statuses in the current file; cleared per language and
        /// handed to StatusInfo once the file is written.
        /// </summary>
        private List<int> newTranslationIds = new List<int>();

        /// <summary>
        /// Pairs of translation id and read-in status, set by the correction constructor; a
        /// non-empty list adds the error column.
        /// </summary>
        private List<KeyValuePair<int, TranslationReadInStatus>> forbiddenChanges;

        /// <summary>
        /// Public accessors so other code can use the same colors.
        /// </summary>
        public static Color RedBackground => redBackground;

        public static Color YellowBackground => yellowBackground;

        public static Color RedForeground => redForeground;

        public static int BGProposed => bgProposed;

        public static int FGProposed => fgProposed;

        public static int BGError => bgError;

        public static int FGError => fgError;


        // used when selecting a document or project
        public ExcelFileCreatorComplex(int bookId, bool isDocument, List<string> targetLangs, string sourceLang, List<string> targetLangsShort, string sourceLangShort, IDatabaseCommands dbmanager, string saveTargetLocation, bool openExcel, bool includeExisting,
            int warnLength, bool includeTerminology, List<int> terminologyCategoryIds, bool reUseExcel, bool filterByTranslationInProgressState, BackgroundWorker worker)
        {
            this.dbmanager = dbmanager;
            this.bookId = bookId;
            // isDocument is kept as includeModules.
            this.includeModules = isDocument;
            this.targetLangs = targetLangs;
            this.sourceLang = sourceLang;
            this.targetLangsShort = targetLangsShort;
            this.sourceLangShort = sourceLangShort;
            this.saveTargetLocation = saveTargetLocation;
            this.openExcel = openExcel;
            // includeExisting becomes includePreTranslated; when false, units that already have a
            // target are left out of the sheet.
            this.includePreTranslated = includeExisting;
            this.warnLength = warnLength;
            this.includeTerminology = includeTerminology;
            this.terminologyCategoryIds = terminologyCategoryIds;
            this.reUseExcel = reUseExcel;
            this.filterByTranslationInProgressState = filterByTranslationInProgressState;
            this.worker = worker;
        }

        /// <summary>
        /// Correction mode: Excel is always left open, rows with a target are always written, and
        /// warnLength -1 drops the length column; terminology stays off.
        /// </summary>
        public ExcelFileCreatorComplex(string correctionLanguageLong, string correctionLanguageShort, IDatabaseCommands dbmanager,
            string saveTargetLocation, Dictionary<int, List<SFSpan>> allCurrentSpans, Dictionary<int, List<SFSpan>> allChangedSpans, 
            Dictionary<int, List<int>> duplicateTranslationIds, Dictionary<int, Dictionary<int, List<SFSpan>>> allDuplicateCurrentSpans,
            List<KeyValuePair<int, TranslationReadInStatus>> forbiddenChanges, System.ComponentModel.BackgroundWorker worker)
        {
            this.isWordAddinMode = true;
            this.dbmanager = dbmanager;
            this.sourceLang = correctionLanguageLong;
            this.sourceLangShort = correctionLanguageShort;
            this.saveTargetLocation = saveTargetLocation;
            openExcel = true;
            includePreTranslated = true;
            warnLength = -1;
            // The current spans fill the source column B and the changed spans fill the target
            // column D.
            this.allSourceSpans = allCurrentSpans;
            this.duplicateTranslationIds = duplicateTranslationIds;
            this.allDuplicateSourceSpans = allDuplicateCurrentSpans;
            this.allTargetSpans = allChangedSpans;
            this.worker = worker;
            this.forbiddenChanges = forbiddenChanges;
        }

        /// <summary>
        /// Writes one workbook per entry of targetLangs, pairing each long name with
        /// targetLangsShort at the same index; it stops at the first language that fails, and files
        /// written for earlier languages remain.
        /// </summary>
        public bool CreateExcelFilesWithInterop()
        {


            if (isWordAddinMode)
            {
                return false;
            }
            // The indexes depend only on settings fixed in the constructor, so one computation
            // serves every language.
            PerfomColumnIndexes();
            for (int t = 0; t < targetLangs.Count; t++)
            {
                string targetLang = targetLangs[t];
                string targetLangShort = targetLangsShort[t];
                // Target spans and new ids are reset per language so data from one language does
                // not reach the next file.
                this.allTargetSpans = new Dictionary<int, List<SFSpan>>();
                this.newTranslationIds.Clear();
                if (includeTerminology)
                {
                    // Rebuilt per language because it is tied to the source and target short
                    // codes.
                    this.terminologyHelper = new TerminologyHelper(this.sourceLangShort, targetLangShort, terminologyCategoryIds);
                }
                // A false result ends the whole run: with the in-progress filter and no database
                // error a notice formatted with the upper-case short code is shown, a database
                // error points to the log, and otherwise false comes back without a message.
                if (!FillSpanCollections(targetLangShort, filterByTranslationInProgressState, out var dbErrorOccurred))
                {
                    if (dbErrorOccurred == false && filterByTranslationInProgressState)
                    {
                        MessageBoxImage icon = MessageBoxImage.Asterisk;
                        FGMessageBox.Show( string.Format(SharedTextResources.ExcelFileCreatorComplex_msgAlreadyInTranslation_Format, targetLangShort.ToUpper()), SharedTextResources.ExcelFileCreatorComplex_msgAlreadyInTranslation_Format_Title, MessageBoxButton.OK, icon, MessageBoxResult.OK);
                    }
                    else if (dbErrorOccurred)
                    {
                        FGMessageBox.ShowErrorDetailsInLog();
                    }
                    return false;
                }

                if (!CreateExcelFileWithInterop(targetLang, targetLangShort))
                {
                    return false;
                }

                // Called only after CreateExcelFileWithInterop returned true, so ids are marked in
                // progress only for languages whose workbook was written.
                AddTranslationInProgressStatus(targetLangShort);

                // -2 and then t + 1 with a text mark a finished file, apart from the per-row
                // values i + 1 reported while the sheet is filled.
                this.worker.ReportProgress(-2);
                this.worker.ReportProgress(t + 1, "file complete");
            }

            return true;
        }

        /// <summary>
        /// Hands the ids collected as new for this language to StatusInfo together with its short
        /// code.
        /// </summary>
        private void AddTranslationInProgressStatus(string languageShort)
        {
            StatusInfo.AddTranslationInProgressStatus(languageShort, this.newTranslationIds);
        }

        /// <summary>
        /// Computes column numbers after the fixed columns A to D. Example: warnLength 80,
        /// terminology on, no errors gives length E (5), edited F (6), terminology G (7), comment H
        /// (8); with neither option, edited is E and comment F.
        /// </summary>
        private void PerfomColumnIndexes()
        {
            addFieldLength = warnLength >= 0;
            indexError = 5;
            // Indexes of options that are off share a number with another column; they are read
            // only when their option is on.
            indexIsTranslated = 5;
            indexTerminology = 5;
            indexUserComment = 6;

            if (addFieldLength)
            {
                indexIsTranslated++;
                indexTerminology++;
                indexError++;
                indexUserComment++;
            }

            if (includeTerminology)
            {
                indexTerminology++;
                indexError++;
                indexUserComment++;
            }

            // The assignment inside the condition both stores addErrors and picks the branch; a
            // null list, as the first constructor leaves it, gives false.
            if (addErrors = forbiddenChanges != null && forbiddenChanges.Count > 0)
            {
                indexError++;
                addUserComment = false;
            }

        }


        /// <summary>
        /// Writes a single workbook in the source language, with translationHelper built for the
        /// same short code on both sides; no in-progress status is recorded here.
        /// </summary>
        public bool CreateExcelFileForCorrection()
        {
            if (!isWordAddinMode)
            {
                return false;
            }
            PerfomColumnIndexes();
            translationHelper = new TranslationHelper(sourceLangShort, sourceLangShort);


            bool result = CreateExcelFileWithInterop(this.sourceLang, sourceLangShort);
            return result;
        }


        /// <summary>
        /// Builds, fills, saves and protects one worksheet; it returns false only when Excel or its
        /// first worksheet cannot be opened.
        /// </summary>
        private bool CreateExcelFileWithInterop(string lang, string targetLangShort)
        {
            // The duplicate and auto-translation steps run before any Excel object is created; the
            // loop below reads duplicateTranslationIds and the proposal collections.
            GetTranslationDuplicates();

            TryAutotranslate(this.sourceLangShort, targetLangShort );

            if (!ExcelHelper.OpenExcelApp(false, reUseExcel, out var excelApp))
            {
                return false;
            }
            excelApp.StandardFont = "Verdana";
            excelApp.StandardFontSize = SFSpan.StandardFontSizeD;
            Workbooks workbooks = excelApp.Workbooks;
            Workbook workbook = workbooks.Add(XlWBATemplate.xlWBATWorksheet);
            ExcelHelper.ReleaseComObject(workbooks);

            if (!ExcelHelper.OpenFirstWorksheet(workbook, out var worksheet))
            {
                return false;
            }
            // The speed-up switches stay on while the sheet is filled and are swapped back by
            // ApplyStandardSwitches after protection.
            ExcelHelper.ApplySpeedUpSwitches(excelApp);
            // A:XFD covers every column, so the whole sheet starts unlocked and only the cells
            // locked later become read-only once the sheet is protected.
            readOnlyRange = excelApp.get_Range("A:XFD", System.Type.Missing);
            readOnlyRange.Locked = false;
            ExcelHelper.ReleaseComObject(readOnlyRange);
            rangeTextHeader = worksheet.get_Range("A1", "A1");
            rangeTextHeader.Value2 = "IDs";
            rangeTextHeader.Locked = true;
            ExcelHelper.ReleaseComObject(rangeTextHeader);
            rangeTextHeader = worksheet.get_Range("B1", "B1");
            rangeTextHeader.Value2 = isWordAddinMode ? CorrectionSourceHeader : sourceLang;
            rangeTextHeader.Locked = true;
            ExcelHelper.ReleaseComObject(rangeTextHeader);
            rangeTextHeader = worksheet.get_Range("C1", "C1");
            rangeTextHeader.Value2 = SharedTextResources.Status;
            rangeTextHeader.Locked = true;
            ExcelHelper.ReleaseComObject(rangeTextHeader);
            rangeTextHeader = worksheet.get_Range("D1", "D1");
            rangeTextHeader.Value2 = isWordAddinMode ? CorrectionTargetHeader : lang;
            rangeTextHeader.Locked = true;
            // Each optional header is written only when its column exists; the previous header
            // range is released before the field moves to the next cell.
            if (addFieldLength)
            {
                ExcelHelper.ReleaseComObject(rangeTextHeader);
                this.rangeTextHeader = worksheet.Cells[1, 5];
                rangeTextHeader.Value2 = "Länge\n(Wenn rot: zu lang)";
                rangeTextHeader.Locked = true;
            }
            ExcelHelper.ReleaseComObject(rangeTextHeader);
            this.rangeTextHeader = worksheet.Cells[1, indexIsTranslated];
            rangeTextHeader.Value2 = "Bearbeitet?";
            rangeTextHeader.Locked = true;
            if (includeTerminology)
            {
                ExcelHelper.ReleaseComObject(rangeTextHeader);
                this.rangeTextHeader = worksheet.Cells[1, indexTerminology];
                rangeTextHeader.Value2 = "Terminologie";
                rangeTextHeader.Locked = true;
                rangeTextHeader.ColumnWidth = 64;
            }
            if (addErrors)
            {
                ExcelHelper.ReleaseComObject(rangeTextHeader);
                this.rangeTextHeader = worksheet.Cells[1, indexError];
                rangeTextHeader.Value2 = "Fehler";
                rangeTextHeader.Locked = true;
                rangeTextHeader.ColumnWidth = 255;
            }
            if (addUserComment)
            {
                ExcelHelper.ReleaseComObject(rangeTextHeader);
                this.rangeTextHeader = worksheet.Cells[1, indexUserComment];
                rangeTextHeader.Value2 = UserCommentHeader;
                rangeTextHeader.Locked = true;
                rangeTextHeader.ColumnWidth = 64;
            }

            // Declared dynamic because Range.Width comes back untyped; it ends as the widest
            // target cell seen and later sets the widths of B and D.
            dynamic maxTargetWidth = 0;
            TranslationSFToExcelFormatConverter translationSFToExcelFormatConverter = new TranslationSFToExcelFormatConverter();
            int count = translationIdsToShow.Count;
            // 5% progress bar steps
            int progressStep = Math.Max(1, count / 20);
            // -1 with the total count comes before the per-row values. Example: count 100 gives a
            // step of 5, so rows 0, 5, …, 95 and the last report; a count under 20 gives 0, raised
            // to 1, so every row reports and the modulo never divides by zero.
            worker.ReportProgress(-1, count);
            // Row 1 holds the headers, so data starts at row 2. row ends one past the last
            // written row.
            int row = 2;
            for (int i = 0; i < count; i++)
            {
                // The order of translationIdsToShow sets the row order in the sheet.
                int translationId = translationIdsToShow.ElementAt(i);
                int idToDisplay = translationId;
                TranslationReadInStatus? readInError = null;

                bool hasReadInError = false;
                // An id found in forbiddenChanges makes this an error row; the first matching pair
                // gives the status shown in the error column.
                if (addErrors && forbiddenChanges.ContainsKey(translationId))
                {
                    hasReadInError = true;
                    readInError = forbiddenChanges.Where(pair => pair.Key == translationId).First().Value;

                }

                bool hasTarget = allTargetSpans.ContainsKey(translationId);
                bool hasUnformattedProposal = allProposedSpansNoFormat.ContainsKey(translationId) && allProposedSpansNoFormat[translationId].Count > 0;
                // A unit with neither a target nor an unformatted proposal but listed in a
                // duplicate group borrows the group key for the proposal lookup. Example: group 10
                // holds 11 and 12; for id 12 idToDisplay becomes 10, and a proposal stored under
                // 10 is used while column A still shows 12.
                if (!hasTarget && !hasUnformattedProposal && duplicateTranslationIds.Count((KeyValuePair<int, List<int>> pair) => pair.Value.Contains(translationId)) > 0)
                {
                    idToDisplay = duplicateTranslationIds.First((KeyValuePair<int, List<int>> pair) => pair.Value.Contains(translationId)).Key;
                    if (allProposedSpansNoFormat.ContainsKey(idToDisplay) && allProposedSpansNoFormat[idToDisplay].Count > 0)
                    {
                        hasUnformattedProposal = true;
                    }
                }
                // The exact-format lookup uses translationId only, never the duplicate key.
                bool hasExactFormatProposal = allProposedSpansExactFormat.ContainsKey(translationId);
                List<SFSpan> sourceSpans = allSourceSpans[translationId];
                List<SFSpan> targetSpans = new List<SFSpan>();
                if (hasTarget)
                {
                    targetSpans = allTargetSpans[translationId];
                    // A target that IsNotFoundText flags counts as no target, so the row falls
                    // through to the proposals or to the new path.
                    if (targetSpans.IsNotFoundText())
                    {
                        hasTarget = false;
                    }
                }
                // A proposal with matching format wins over an unformatted one; the unformatted
                // one takes the first entry's value under idToDisplay, which equals translationId
                // unless the duplicate step changed it.
                if (!hasTarget && (hasUnformattedProposal || hasExactFormatProposal))
                {
                    if (hasExactFormatProposal)
                    {
                        targetSpans = allProposedSpansExactFormat[translationId];
                    }
                    else
                    {
                        targetSpans = allProposedSpansNoFormat[idToDisplay].First().Value;
                    }
                }
                // Pre-translated units are skipped without advancing row, so the sheet has no
                // gaps; proposals do not set hasTarget, so they are still written, and progress is
                // reported for the skipped unit too.
                if (!includePreTranslated && hasTarget)
                {
                    if (i % progressStep == 0 || i == count - 1)
                    {
                        worker.ReportProgress(i + 1);
                    }
                    continue;
                }
                // Addresses are built as text, so row 7 gives A7 through D7.
                rangeTranslationId = worksheet.get_Range("A" + row, Type.Missing);
                rangeSourceTranslation = worksheet.get_Range("B" + row, Type.Missing);
                rangeStatus = worksheet.get_Range("C" + row, Type.Missing);
                rangeTargetTranslation = worksheet.get_Range("D" + row, Type.Missing);
                rangeTranslationId.Value2 = translationId;
                // The source cell is formatted from the source spans, passed as both content and
                // reference.
                translationSFToExcelFormatConverter.FormatCell(sourceSpans, sourceSpans, ref rangeSourceTranslation, true, translationId, isWordAddinMode);
                // existing
                if (hasTarget || hasExactFormatProposal || hasUnformattedProposal)
                {
                    // For error rows the normal status is skipped here and replaced by the error
                    // status below, but the target cell is still filled.
                    if (!hasReadInError)
                    {
                        if (hasTarget)
                        {
                            rangeStatus.Value2 = isWordAddinMode ? "Kein Konflikt" : "Vorübersetzt";
                            rangeStatus.Interior.Color = bgPretranslated;
                            rangeStatus.Font.Color = fgPretranslated;
                        }
                        else if (hasExactFormatProposal)
                        {
                            rangeStatus.Value2 = "Vorschl. (bitte prüfen)";
                            rangeStatus.Interior.Color = bgProposed;
                            rangeStatus.Font.Color = fgProposed;
                        }
                        else if (hasUnformattedProposal)
                        {
                            rangeStatus.Value2 = "Vorschl. (Format abweichend)";
                            rangeStatus.Interior.Color = bgProposedNoFormat;
                            rangeStatus.Font.Color = fgProposedNoFormat;
                        }
                    }
                    translationSFToExcelFormatConverter.FormatCell(targetSpans, sourceSpans, ref rangeTargetTranslation, true, translationId, isWordAddinMode);
                }
                else
                {
                    // A new unit is recorded for the in-progress status, and its target cell is
                    // pre-filled with the source spans; the last argument is false here whatever
                    // the mode.
                    newTranslationIds.Add(translationId);
                    int formatChangeCount = translationSFToExcelFormatConverter.FormatCell(sourceSpans, sourceSpans,
                        ref rangeTargetTranslation, true, translationId, false);
                    if (!hasReadInError)
                    {
                        // The count returned by FormatCell picks the status: 0 or 1 gives "Neu",
                        // while 2 or more, for example 3, gives the format-change status with its
                        // stronger red.
                        if (formatChangeCount <= 1)
                        {
                            rangeStatus.Value2 = "Neu";
                            rangeStatus.Interior.Color = bgNew;
                            rangeStatus.Font.Color = fgNew;
                        }
                        else
                        {
                            rangeStatus.Value2 = "Neu, Formatwechsel beachten";
                            rangeStatus.Interior.Color = bgNewFormatChange;
                            rangeStatus.Font.Color = fgNewFormatChange;
                        }
                    }
                }
                // Runs after both branches, so an error status always replaces any status set
                // above.
                if (hasReadInError)
                {
                    rangeStatus.Value2 = "Fehler";
                    rangeStatus.Interior.Color = bgError;
                    rangeStatus.Font.Color = fgError;
                }

                if (addFieldLength)
                {
                    ExcelHelper.ReleaseComObject(rangeLength);
                    this.rangeLength = worksheet.Cells[row, 5];
                    rangeLength.Formula = string.Format(fieldLengthFormula, row);
                    // With warnLength 0 the length is written without the red rule; a positive
                    // value adds the rule to this row's cell.
                    if (warnLength > 0)
                    {
                        FormatCondition formatCondition = (FormatCondition)rangeLength.FormatConditions.Add(XlFormatConditionType.xlExpression, System.Type.Missing, string.Format(fieldLengthCondition, row, warnLength), System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
                        formatCondition.Font.Color = System.Drawing.ColorTranslator.ToOle(Color.FromArgb(255, 0, 0));
                    }
                }
                ExcelHelper.ReleaseComObject(rangeIsTranslated);
                this.rangeIsTranslated = worksheet.Cells[row, indexIsTranslated];
                rangeIsTranslated.Formula = string.Format(isTranslatedFormula, row);
                // Compared as dynamic because Width is untyped; maxTargetWidth keeps the largest
                // width found so far.
                if ((dynamic)rangeTargetTranslation.Width > maxTargetWidth)
                {
                    maxTargetWidth = rangeTargetTranslation.Width;
                }
                if (includeTerminology)
                {
                    // Terms are matched in the plain source text; the cell stays empty when no
                    // term is found.
                    Dictionary<string, string> terminologyFoundInText = terminologyHelper.GetTerminologyFoundInText( SFSpan.TextFromList(sourceSpans));
                    if (terminologyFoundInText.Count > 0)
                    {
                        ExcelHelper.ReleaseComObject(rangeTerminology);
                        rangeTerminology = worksheet.Cells[row, indexTerminology];
                        rangeTerminology.Value2 = TerminologyHelper.TerminologyToString(terminologyFoundInText);
                    }
                }
                if (hasReadInError)
                {
                    ExcelHelper.ReleaseComObject(rangeError);
                    rangeError = worksheet.Cells[row, indexError];
                    // Status values without a dedicated message show their enum name after
                    // "Unbekannter Fehler: ".
                    switch( readInError.Value)
                    {
                        case TranslationReadInStatus.SpanChangeNotAllowed:
                            rangeError.Value2 = TranslationImportInfo.MsgSpanChangeNotAllowedAddIn;
                            break;
                        case TranslationReadInStatus.TranslationUnitBlocked:
                            rangeError.Value2 = TranslationImportInfo.MsgTranslationUnitBlockedAddIn;
                            break;
                        default:
                            rangeError.Value2 = "Unbekannter Fehler: " + readInError.Value;
                            break;
                    }
                    rangeError.Interior.Color = bgError;
                    rangeError.Font.Color = fgError;
                }
                // row advances only here, after a row was written, so after the loop it is one
                // past the last data row.
                row++;
                if (i % progressStep == 0 || i == count - 1)
                {
                    worker.ReportProgress(i + 1);
                }
            }
            // Locks ids, source and status, then the optional E:G block, from the header down to
            // row; column D stays unlocked so the targets can be edited.
            readOnlyRange = worksheet.get_Range("A1", "C" + row);
            readOnlyRange.Locked = true;
            ExcelHelper.ReleaseComObject(readOnlyRange);
            readOnlyRange = worksheet.get_Range("E1", "G" + row);
            readOnlyRange.Locked = true;
            // The comment column is unlocked again only if it lies inside the locked E:G block
            // (index below 8) and at least one data row was written (row above 2).
            if (addUserComment && indexUserComment < 8 && row > 2)
            {
                ExcelHelper.ReleaseComObject(readOnlyRange);
                // The index becomes a letter, for example 6 gives F, and rows 2 to row of that
                // column are unlocked again.
                char columnLetter = ExcelHelper.GetColumnLetter(indexUserComment);
                readOnlyRange = worksheet.get_Range(columnLetter.ToString() + 2, columnLetter.ToString() + row);
                readOnlyRange.Locked = false;
            }
            // The converter's own COM objects are released once all cells are formatted.
            translationSFToExcelFormatConverter.ReleaseComObjects();
            this.rangeSourceAll = worksheet.get_Range("B:B", Type.Missing);
            this.rangeStatusAll = worksheet.get_Range("C:C", Type.Missing);
            this.rangeTargetAll = worksheet.get_Range("D:D", Type.Missing);
            // Source and target columns both get twice the widest target cell width, with wrapping
            // on.
            rangeSourceAll.EntireColumn.ColumnWidth = (dynamic)maxTargetWidth * 2;
            this.rangeSourceAll.WrapText = true;
            // The status column gets a fixed width of 15.
            rangeStatusAll.EntireColumn.ColumnWidth = 15;
            rangeTargetAll.EntireColumn.ColumnWidth = (dynamic)maxTargetWidth * 2;
            this.rangeTargetAll.WrapText = true;
            List<string> allLanguagesLongCombined = dbmanager.GetAllLanguagesLongCombined();
            // Correction mode saves to the given location after UnifyFilePath; otherwise the name
            // is built from the location, the language list and the source and target names.
            SavedTo = isWordAddinMode
                ? FileNameHelper.UnifyFilePath(saveTargetLocation)
                : FileNameHelper.GetFileNameWithLanguages(saveTargetLocation, allLanguagesLongCombined, sourceLang, lang);
            ExcelHelper.SaveWorkbookAs(workbook, SavedTo);
            // Protection comes after saving; the sixth argument is AllowFormattingCells set to
            // true, so formats can still change while locked cells cannot be edited.
            worksheet.Protect(System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, true, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
            ExcelHelper.ApplyStandardSwitches(excelApp);

            // When Excel is not left open, the workbook is saved again, closed and Excel quits;
            // exceptions there are only written to the console, and true is still returned.
            if (!openExcel)
            {
                try
                {
                    workbook.Save();
                    ((_Workbook)workbook).Close(System.Type.Missing, System.Type.Missing, System.Type.Missing);
                    excelApp.Quit();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("ExcelFileCreatorOld: Exception in Background: " + ex.ToString());
                }
            }
            else
            {
                excelApp.Visible = true;
            }
            // Every COM reference held in fields and locals is released, then GC.Collect with
            // WaitForPendingFinalizers, the usual pattern for freeing interop wrappers so Excel
            // can end.
            ExcelHelper.ReleaseComObject(rangeTextHeader);
            ExcelHelper.ReleaseComObject(rangeTranslationId);
            ExcelHelper.ReleaseComObject(rangeSourceTranslation);
            ExcelHelper.ReleaseComObject(rangeStatus);
            ExcelHelper.ReleaseComObject(rangeTargetTranslation);
            ExcelHelper.ReleaseComObject(rangeTerminology);
            ExcelHelper.ReleaseComObject(rangeSourceAll);
            ExcelHelper.ReleaseComObject(rangeStatusAll);
            ExcelHelper.ReleaseComObject(rangeTargetAll);
            ExcelHelper.ReleaseComObject(rangeIsTranslated);
            ExcelHelper.ReleaseComObject(rangeLength);
            ExcelHelper.ReleaseComObject(readOnlyRange);
            ExcelHelper.ReleaseComObject(worksheet);
            ExcelHelper.ReleaseComObject(workbook);
            ExcelHelper.ReleaseComObject(excelApp);
            excelApp = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            return true;
        }
    }
}
