/*
 * Imports Excel workbooks whose header row holds source and target language columns, and stores
 * their rows as translations. For each file, Import finds paired header columns in A1:Z1 and reads
 * every row below them into pairs. It splits each cell into sentences, matches or saves the
 * distinct source sentences, and loads them as a book translation. It then attaches the target
 * sentences, validates and writes the changes, and can mark them as terminology. The steps in
 * ImportSingleFile must keep their order, because each one fills fields the next one reads. Report
 * data gathered across all files is written out by CreateReports and exposed through
 * GetReportEntryForCategory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Excel;
using Array = System.Array;
using Path = System.IO.Path;

namespace SingleFeeder
{
    public class TranslationPairImporterSimplified : ExcelFileImporterBase, ITranslationImportReporter
    {
        /// <summary>
        /// Zero-based column indexes into the data array of the segmentation error report.
        /// SizeColumn adds one to turn them into Excel column numbers.
        /// </summary>
        private const int segmentationErrorSourceLanguageCol = 0;
        private const int segmentationErrorSourceSentencesCol = 1;
        private const int segmentationErrorTargetLanguageCol = 2;
        private const int segmentationErrorTargetSentencesCol = 3;

        /// <summary>
        /// Matches a whole run of consecutive CR and LF characters, so ReplaceLineBreaks can
        /// collapse the run in a single replacement.
        /// </summary>
        private static Regex regexCrOrLF = new Regex(@"[\r\n]+", RegexOptions.Compiled);

        /// <summary>
        /// One validator is shared by every file. Its event handlers are therefore attached and
        /// detached around each call, so they never stack up from file to file.
        /// </summary>
        XamlValidator validator = new XamlValidator(string.Empty);
        TranslationHelper translationHelper;
        BookTranslationWrapper bookTranslation;
        /// <summary>
        /// These report collections are reset only in Import, so they gather entries across all
        /// files of one run.
        /// </summary>
        List<BookTranslationWrapper> bookTranslationsToReport;
        Dictionary<string, List<ExcelTranslationPair>> translationPairsToReport;
        Dictionary<string, string> translationPairReportFileNames;
        Dictionary<string, string> messagesFilesNotMoved = new Dictionary<string, string>();
        List<int> sourceTranslationIds;
        bool asTerminology;
        int? terminologyCategoryId;
        BackgroundWorker backgroundWorker;

        /// <summary>
        /// Maps each source column's 1-based sheet index to the index of the target column that
        /// closes its pair.
        /// </summary>
        Dictionary<int, int> columnPairs;
        List<ExcelTranslationPair> translationPairs;
        /// <summary>
        /// Caches each distinct source sentence by its text, so a sentence repeated across rows is
        /// matched or saved only once. LinkPairsToBookTranslation later swaps each value for the
        /// book translation's wrapper.
        /// </summary>
        Dictionary<string, SentenceWrapper> sourceSentencesDistinct;

        SpanSegmentation sourceSegmentation;
        SpanSegmentation targetSegmentation;
        bool isSegmentationBySentence;
        ExcelFileCreatorSimplified excelFileCreatorForReports;
        List<string> filesUnknownError = new List<string>(); 
        private Dictionary<string, LanguageDetectionResult> invalidColumnsPerFile = new Dictionary<string, LanguageDetectionResult>();

        private int progress = 0;
        /// <summary>
        /// Progress is counted in two units per pair, with one pass for saving sources and one for
        /// writing targets. reportProgressModValue thins out the updates to about 40 steps.
        /// </summary>
        private int reportProgressModValue;
        private int totalNumberOfPairs;

        public TranslationPairImporterSimplified(string[] importFileNames,
            string sourceLanguageLong,
            string targetLanguageLong,
            string sourceLanguageShort,
            string targetLanguageShort,
            bool asTerminology,
            int? terminologyCategoryId,
            bool reportTextChanges,
            BackgroundWorker backgroundWorker)
        {
            dbManager = SF_Resolver.Resolve<IDatabaseCommands>();
            config = SF_Resolver.Resolve<IConfigManager>();
            pa = SF_Resolver.Resolve<IHelperFunctions>();

            ImportFileNames = importFileNames;

            this.backgroundWorker = backgroundWorker;

            useExcelPackage = false;
            userSourceLang = sourceLanguageLong;
            userTargetLang = targetLanguageLong;
            sourceLangShort = sourceLanguageShort;
            targetLangShort = targetLanguageShort;

            // The assignment inside the condition stores the database setting. The segmenters are
            // built only when splitting by sentence is on, and GetSpansFromExcelCell only uses
            // them in that case.
            if (isSegmentationBySentence = dbManager.GetIsSegmentationBySentence().Value)
            {
                sourceSegmentation = new SpanSegmentation(sourceLanguageShort);
                targetSegmentation = new SpanSegmentation(targetLanguageShort);
            }
            translationHelper = new TranslationHelper(sourceLanguageShort, targetLanguageShort);
            this.reportTextChanges = reportTextChanges;
            this.asTerminology = asTerminology;
            this.terminologyCategoryId = terminologyCategoryId;
            showCriticalErrorImmediately = false;
        }

        public void Import()
        {
            bookTranslationsToReport = new List<BookTranslationWrapper>();
            translationPairsToReport = new Dictionary<string, List<ExcelTranslationPair>>();
            translationPairReportFileNames = new Dictionary<string, string>();

            // Negative progress values act as signals that carry data in the user state: -2
            // carries the number of files and -3 the 1-based index of the file just finished.
            backgroundWorker.ReportProgress(-2, ImportFileNames.Length);
            // A do-while loop, so the current file is imported before NextFile is first asked to
            // advance.
            do
            {
                ImportSingleFile();
                backgroundWorker.ReportProgress(-3, fileIndex + 1);
            }
            while (NextFile());

            // Report workbooks are created only once all files are done, from the collections
            // filled during each file.
            CreateReports();
        }

        /// <summary>
        /// Runs the full pipeline for the current workbook. When header detection fails, the file
        /// is only recorded for the ColumnHeaderLanguageMismatch report, and its workbook is kept
        /// open.
        /// </summary>
        private bool ImportSingleFile()
        {
            if (OpenImportFile())
            {
                // Reset for every file, so a header failure in an earlier file does not keep this
                // workbook open.
                keepWBOpenForFundamentalErrors = false;

                translationPairs = new List<ExcelTranslationPair>();
                sourceSentencesDistinct = new Dictionary<string, SentenceWrapper>();
                // Cleared so that ApplyTerminologyStatus only ever sees the ids filled by this
                // file's LoadAsBookTranslation.
                sourceTranslationIds = null;

                var languageDetectionResult = DetectTranslationPairColumns(); // skip this file, if automatic detection fails
                if (languageDetectionResult == LanguageDetectionResult.Good)
                {
                    DetectLastRow();

                    ReadPairsIntoList();
                    ReportNumberOfPairs();

                    // Pairs whose source and target sentence counts differ are left without
                    // sentence pairs here. CollectReportsForCurrentBook later reports them as
                    // segmentation errors.
                    Segmentation(); // check unequal sentence count in pairs
                    WriteSourceSentences(); // get translation ids of book
                    LoadAsBookTranslation();

                    LinkPairsToBookTranslation(); // get translation id of source and target sentence from same pair
                    
                    ApplyChangesToTargetTranslation(); // add as SFSpans

                    Validate(); // generate changes
                    WriteTargetTranslations();
                    if (asTerminology)
                    {
                        ApplyTerminologyStatus();
                    }
                    CollectReportsForCurrentBook();

                    ReportProgressComplete();

                    string resultMessage;
                    // Only a successfully imported file is moved. A non-null message means the
                    // move did not happen, and that message is kept for the
                    // NotMovedToFinishedFolder report.
                    if ((resultMessage = ExcelHelper.MoveFileToFinishedFolderReturnMessage(CurrentImportFileName)) != null)
                    {
                        messagesFilesNotMoved.Add(CurrentImportFileName, resultMessage);
                    }

                    CreateDocumentsForCurrentFile();
                }
                else
                {
                    keepWBOpenForFundamentalErrors = true;
                    keepXlOpenForReporting = true;
                    invalidColumnsPerFile.Add(CurrentImportFileName, languageDetectionResult);
                }

                CloseIfLastFile();
            }

            return true;
        }

        /// <summary>
        /// Scans the first row, A1 to Z1, from left to right. A header equal to the source language
        /// opens a pair, and the next header equal to the target language closes it. Other headers
        /// are skipped, and the matching is exact and case-sensitive. For example, with source
        /// "German", the headers German, English, Notes, German, English give the pairs {1:2, 4:5}.
        /// </summary>
        private LanguageDetectionResult DetectTranslationPairColumns()
        {
            columnPairs = new Dictionary<int, int>();

            ExcelHelper.ReleaseComObject(testRange);
            testRange = ws.Range["A1", "Z1"];

            // Value2 of a single-row range is a 1-based [1, n] array, so Length equals the 26
            // columns read.
            object[,] allValues = testRange.Value2;
            int columnIndex = 1;
            int currentSourceColumnIndex = 0;

            while (columnIndex <= allValues.Length)
            {
                string cellText = allValues[1, columnIndex] as string;
                if (!string.IsNullOrEmpty(cellText))
                {
                    if (cellText == userSourceLang)
                    {
                        if (currentSourceColumnIndex == 0)
                        {
                            currentSourceColumnIndex = columnIndex;
                        }
                        else
                        {
                            // A second source header before any target header means the earlier
                            // source column has no partner.
                            return LanguageDetectionResult.TargetColumnNotFound;
                        }
                    }
                    else if (cellText == userTargetLang)
                    {
                        if (currentSourceColumnIndex > 0)
                        {
                            columnPairs.Add(currentSourceColumnIndex, columnIndex);
                            currentSourceColumnIndex = 0;
                        }
                        else
                        {
                            // A target header with no open source column means the target column
                            // stands left of its source.
                            return LanguageDetectionResult.WrongOrder;
                        }
                    }
                }
                columnIndex++;
            }

            // A source header still open at the end of the row has no target to its right.
            if (currentSourceColumnIndex > 0)
            {
                return LanguageDetectionResult.TargetColumnNotFound;
            }

            if (columnPairs.Count == 0)
            {
                return LanguageDetectionResult.NoColumnsFound;
            }

            sourceLangLong = userSourceLang;
            targetLangLong = userTargetLang;
            return LanguageDetectionResult.Good;
        }

        /// <summary>
        /// Only source columns set the row range. Taking the maximum covers pairs of different
        /// lengths, so the longest source column decides how far ReadPairsIntoList reads.
        /// </summary>
        private void DetectLastRow()
        {
            foreach (var column in columnPairs.Keys)
            {
                lastRowNumber = Math.Max(lastRowNumber, DetectLastRow(column));
            }
        }

        private string GetLastCellAddress()
        {
            // A target column always lies to the right of its source, so the largest target index
            // is the rightmost column needed. For example, pairs {1:2, 4:5} with last row 50 give
            // the cell in column 5, row 50.
            int lastColumnIndex = columnPairs.Values.Max();
            string lastCellAddress = ExcelHelper.GetAddress(lastColumnIndex, lastRowNumber);
            return lastCellAddress;
        }

        private void ReadPairsIntoList()
        {
            ExcelHelper.ReleaseComObject(rangeAllInput);
            // The range starts at A1, so the 1-based indexes of the array match the sheet's row
            // and column numbers directly.
            rangeAllInput = ws.Range["A1", GetLastCellAddress()];
            object[,] allValues = rangeAllInput.Value2;

            int sourceColumn;
            int targetColumn;
            ExcelTranslationPair pair;
            foreach (KeyValuePair<int, int> wsColumnPair in columnPairs)
            {
                sourceColumn = wsColumnPair.Key;
                targetColumn = wsColumnPair.Value;

                // Row 1 holds the language headers, so data starts at row 2.
                for (int row = 2; row <= lastRowNumber; row++)
                {
                    pair = new ExcelTranslationPair
                    {
                        Row = row,
                        SourceColumn = sourceColumn,
                        TargetColumn = targetColumn,
                        SourceText = GetText(allValues, row, sourceColumn),
                        TargetText = GetText(allValues, row, targetColumn)
                    };
                    // Rows with an empty source cell are dropped. Rows with an empty target are
                    // kept, and Segmentation treats them as having no target.
                    if (pair.SourceText != null)
                    {
                        translationPairs.Add(pair);
                    }
                }
            }
        }

        private void ReportNumberOfPairs()
        {
            progress = 0;
            totalNumberOfPairs = translationPairs.Count;
            // For example, 100 pairs give a total of 200 units and a step of 5, so an update goes
            // out every 5 units. With Math.Max, small files still use a step of at least 1.
            reportProgressModValue = Math.Max(1, totalNumberOfPairs*2/40);
            backgroundWorker.ReportProgress(-1, totalNumberOfPairs*2);
            backgroundWorker.ReportProgress(Math.Max(1, reportProgressModValue/2));
        }

        private void ReportProgress()
        {
            progress++;
            // The final unit is always reported, even when it is not a multiple of the step.
            if (backgroundWorker != null && (progress%reportProgressModValue == 0 || progress == totalNumberOfPairs*2))
            {
                backgroundWorker.ReportProgress(progress);
            }
        }

        /// <summary>
        /// Returns the text of a cell in the array, or null when the cell is empty.
        /// </summary>
        private string GetText(object[,] allValues, int row, int column)
        {
            object untyped = allValues[row, column];
            if (untyped is string)
            {
                return (string) untyped;
            }
            else if (untyped != null)
            {
                // number or other type of value in cell => pass on value as string
                ExcelHelper.ReleaseComObject(rangeNewTrans);
                // Any value that is not text is read again through its own single-cell range. The
                // converter then produces the string from the cell itself rather than from the raw
                // Value2 object.
                rangeNewTrans = ws.Range[ExcelHelper.GetAddress(column, row), Missing.Value];
                bool keepCell;
                return TranslationExcelToSFFormatConverter.GetVal(rangeNewTrans, out keepCell);
            }
            return null;
        }

        /// <summary>
        /// Splits each pair into sentences and pairs them up by position. An empty target, with a
        /// count of 0, is accepted, and its sentence pairs get a null target. Otherwise the counts
        /// must match: for example, 2 source sentences and 3 target sentences get neither IsValid
        /// set here nor any sentence pairs.
        /// </summary>
        private void Segmentation()
        {
            List<List<SFSpan>> sourceSentences;
            List<List<SFSpan>> targetSentences;
            bool validationNeeded;
            foreach (ExcelTranslationPair pair in translationPairs)
            {
                sourceSentences = GetSpansFromExcelCell(pair.SourceText, isSegmentationBySentence, sourceSegmentation);
                targetSentences = GetSpansFromExcelCell(pair.TargetText, isSegmentationBySentence, targetSegmentation);

                pair.SourceSentencesCount = sourceSentences.Count;
                pair.TargetSentencesCount = targetSentences.Count;

                validationNeeded = pair.TargetSentencesCount > 0;
                pair.Sentences = new List<ExcelSentencePair>();

                if (pair.SourceSentencesCount == pair.TargetSentencesCount || !validationNeeded)
                {
                    // make sentence pairs
                    pair.IsValid = true;

                    for (int i = 0; i < pair.SourceSentencesCount; i++)
                    {
                        var sourceSpanList = sourceSentences[i];
                        // Passed by ref so that a cached sentence can swap in the span list stored
                        // with the cached wrapper.
                        SentenceWrapper sentenceWrapper = GetSourceSentenceUsingCache(ref sourceSpanList);
                        var sentencePair = new ExcelSentencePair
                        {
                            SourceSentence = sourceSentences[i],
                            SourceSentenceWrapper = sentenceWrapper,
                            TargetSentence = validationNeeded ? targetSentences[i] : null,
                        };
                        AddCRC32(sentencePair);
                        pair.Sentences.Add(sentencePair);
                    }
                }
            }
        }

        /// <summary>
        /// AddSpans adds at most one entry, the whole cell, or none when the cell is empty. Only
        /// when splitting by sentence is on is that entry broken into sentences. With
        /// keepWhiteSpacesInResult false, sentences that contain non-sentence spans are dropped, so
        /// the count reflects real sentences only.
        /// </summary>
        public static List<List<SFSpan>> GetSpansFromExcelCell(string excelCellText, bool isSegmentationBySentence, SpanSegmentation segmentationInLanguage, bool keepWhiteSpacesInResult = false)
        {
            var sentences = new List<List<SFSpan>>();
            AddSpans(excelCellText, sentences);
            if (isSegmentationBySentence)
            {
                SeperateSpans(sentences, segmentationInLanguage, keepWhiteSpacesInResult);
            }
            return sentences;
        }

        /// <summary>
        /// On a hit, the existing wrapper is returned. On a miss, a new wrapper is created with
        /// zeroed numeric arguments and stored under the sentence text.
        /// </summary>
        private SentenceWrapper GetSourceSentenceUsingCache(ref List<SFSpan> sourceSentence)
        {
            SentenceWrapper sentenceWrapper;

            string sentenceText = sourceSentence.GetText();
            if (sourceSentencesDistinct.ContainsKey(sentenceText))
            {
                sentenceWrapper = sourceSentencesDistinct[sentenceText];
                sourceSentence = sentenceWrapper.SentenceComplex;
            }
            else
            {
                sentenceWrapper = new SentenceWrapper(sourceSentence,
                    sourceLangShort,
                    0,
                    0,
                    0);
                sourceSentencesDistinct.Add(sentenceText, sentenceWrapper);
            }

            return sentenceWrapper;
        }

        /// <summary>
        /// Acts only when there is exactly one entry, the whole cell. The spans are cast to
        /// SFInline for the segmenter and back to SFSpan for the result.
        /// </summary>
        private static void SeperateSpans(List<List<SFSpan>> sentences, SpanSegmentation segmentationInLanguage, bool keepNonSentencesInResult)
        {
            if (sentences.Count == 1)
            {
                var seperatedSpans = segmentationInLanguage.SeperateSpans(sentences[0].Select(span => (SFInline)span).ToList(), false);
                sentences.Clear();
                foreach (var sentence in seperatedSpans)
                {
                    var sfSpanSentence = sentence.Select(inline => (SFSpan)inline).ToList();
                    if (keepNonSentencesInResult || !sfSpanSentence.Exists(span => span.NonSentence))
                    {
                        sentences.Add(sfSpanSentence);
                    }
                }
            }
        }

        /// <summary>
        /// Stores a checksum of the source sentence text, computed by the shared helper functions.
        /// </summary>
        private void AddCRC32(ExcelSentencePair sentencePair)
        {
            string sourceSentenceText = sentencePair.SourceSentence.GetText();
            sentencePair.SourceCRC32 = pa.CRC32OfString(sourceSentenceText);
        }

        /// <summary>
        /// Turns each run of line breaks into "¬" characters, one per line, counting CR and LF
        /// separately and using the larger count. For example, "a\r\nb" becomes "a¬b", "a\r\n\r\nb"
        /// becomes "a¬¬b", and "a\n\n\nb" becomes "a¬¬¬b".
        /// </summary>
        private static string ReplaceLineBreaks(string text)
        {
            if (!string.IsNullOrEmpty(text))
                return regexCrOrLF.Replace(text, match =>
                {
                    var countLF = match.Value.Count(c => c == '\n');
                    var countCR = match.Value.Count(c => c == '\r');
                    return string.Empty.PadLeft(Math.Max(countLF, countCR), "¬"[0]);
                });
            return text;
        }

        /// <summary>
        /// Reverses ReplaceLineBreaks with a bare "\n" for each "¬", so a CRLF in the source cell
        /// comes back as LF.
        /// </summary>
        public static string ConvertBackLineBreaks(string text)
        {
            if (!string.IsNullOrEmpty(text))
                return text.Replace("¬", "\n");
            return text;
        }

        /// <summary>
        /// Null or empty text adds nothing, which leaves the sentence count at 0.
        /// </summary>
        private static void AddSpans(string text, List<List<SFSpan>> list)
        {
            if (!string.IsNullOrEmpty(text))
            {
                string newText = ReplaceLineBreaks(text);
                List<SFSpan> spanList = new SFSpan { Text = newText }.GetList();
                spanList.RestoreReplacementsSimple(newText);
                list.Add(spanList);
            }
        }

        private void WriteSourceSentences()
        {
            // Each unit the validator matches or saves moves progress forward by one unit of the
            // first half. The handler is detached right after the call, because the validator is
            // reused for the next file.
            validator.TranslationUnitMatchedOrSaved += validator_TranslationUnitMatchedOrSaved;
            validator.MatchOrSaveTranslationUnits(sourceSentencesDistinct.Values.ToList(), sourceLangShort);
            validator.TranslationUnitMatchedOrSaved -= validator_TranslationUnitMatchedOrSaved;
        }

        void validator_TranslationUnitMatchedOrSaved(object sender, TranslationHelper.TranslationIdEventArgs e)
        {
            ReportProgress();
        }

        /// <summary>
        /// Reads each distinct source wrapper's TranslationId after WriteSourceSentences has
        /// processed the wrappers. These ids are also kept in sourceTranslationIds for
        /// ApplyTerminologyStatus.
        /// </summary>
        private void LoadAsBookTranslation()
        {
            bool hasAutoTranslationChanges;
            bookTranslation = translationHelper.GetTranslationGroups(
                sourceTranslationIds =
                    sourceSentencesDistinct.Values.Select(wrapper => wrapper.TranslationId).ToList(),
                config.GetExcelExactFormatting(),
                false,
                out hasAutoTranslationChanges);
            translationHelper.TryAutoTranslate(bookTranslation);
            if (reportTextChanges)
            {
                // The current target text is buffered before ApplyChangesToTargetTranslation adds
                // the imported targets. MarkTextChanges in WriteTargetTranslations runs after
                // that.
                bookTranslation.BufferCurrentTargetSimpleSpans();
            }
        }

        /// <summary>
        /// Sentence pairs point to the wrappers created during Segmentation. Here each one is moved
        /// to the book translation's wrapper with the same TranslationId, and takes that wrapper's
        /// parent as its Group.
        /// </summary>
        private void LinkPairsToBookTranslation()
        {
            // recreate sentence wrappers with inline markup to reference them in pairs
            var pairSentences = translationPairs.SelectMany(pair => pair.Sentences).ToList();
            SentenceWrapper newSentenceWrapper;
            List<ExcelSentencePair> subList;
            // Iterates over a copy of the keys, because the loop replaces values in the
            // dictionary.
            foreach (var key in sourceSentencesDistinct.Keys.ToList())
            {
                Console.WriteLine(key);
                SentenceWrapper oldSentenceWrapper = sourceSentencesDistinct[key];
                newSentenceWrapper = bookTranslation.GetSourceSentence(oldSentenceWrapper.TranslationId);
                // Matches by reference. Every pair that shares a source sentence holds the same
                // cached wrapper object from GetSourceSentenceUsingCache.
                subList = pairSentences.Where(pair => pair.SourceSentenceWrapper == oldSentenceWrapper).ToList();
                foreach (var pair in subList)
                {
                    pair.TranslationId = oldSentenceWrapper.TranslationId;
                    pair.SourceSentenceWrapper = newSentenceWrapper;
                    pair.Group = newSentenceWrapper.Parent;
                }
                sourceSentencesDistinct[key] = newSentenceWrapper;
            }
        }

        /// <summary>
        /// Gathers one target per source TranslationId from pairs that are valid and have a target.
        /// If the same source sentence appears again with another target, the first one read wins
        /// and later ones are ignored.
        /// </summary>
        private void ApplyChangesToTargetTranslation()
        {
            Dictionary<int, List<SFSpan>> targetSpansPerTranslationId = new Dictionary<int, List<SFSpan>>();
            Dictionary<int, TranslationGroupEqSpan> groupPerTranslationId = new Dictionary<int, TranslationGroupEqSpan>();
            int translationId;
            foreach (ExcelTranslationPair pair in translationPairs)
            {
                try
                {
                    if (pair.IsValid && pair.TargetSentencesCount > 0)
                    {
                        foreach (ExcelSentencePair sentencePair in pair.Sentences)
                        {
                            translationId = sentencePair.TranslationId;
                            if (!targetSpansPerTranslationId.ContainsKey(translationId))
                            {
                                targetSpansPerTranslationId.Add(translationId, sentencePair.TargetSentence);
                                // Stores the parent of the sentence's group, the group set in
                                // LinkPairsToBookTranslation, as the group that receives the new
                                // target spans.
                                groupPerTranslationId.Add(translationId, sentencePair.Group.Parent);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Writes the failing pair's source text and row to the console, then rethrows
                    // so the import still fails.
                    if (pair != null)
                    {
                        Console.WriteLine("Error at {0} (Row {1})", pair.SourceText, pair.Row);
                    }
                    throw;
                }
            }
            translationHelper.AddNewTargetSpansToGroups(bookTranslation, groupPerTranslationId, targetSpansPerTranslationId, null, false);

            // The groups are cleaned up and changes applied only after all targets are added, so
            // Validate sees the combined result.
            bookTranslation.CleanUpGroups();
            bookTranslation.AutoApplyChanges();
        }

        private void Validate()
        {
            translationHelper.ValidateTargetTranslations(bookTranslation, true);
        }

        private void WriteTargetTranslations()
        {
            // Text changes are marked only when reporting is on. This relies on the buffer taken
            // in LoadAsBookTranslation.
            if (reportTextChanges)
            {
                bookTranslation.MarkTextChanges();
            }
            // Each translation id written moves progress forward by one unit of the second half.
            // The handler is detached so it does not stack up across files.
            translationHelper.TranslationIdWritten += translationHelper_TranslationIdWritten;
            List<int> writtenTranslationIds = translationHelper.WriteChanges(bookTranslation, false, false);
            translationHelper.TranslationIdWritten -= translationHelper_TranslationIdWritten;
        }


        void translationHelper_TranslationIdWritten(object sender, TranslationHelper.TranslationIdEventArgs e)
        {
            ReportProgress();
        }

        /// <summary>
        /// Gives the translation sets of this file's source sentences the terminology status, then
        /// updates their category, which may be null.
        /// </summary>
        private void ApplyTerminologyStatus()
        {
            var setsStatusInfo = StatusInfo.AddStatusToTranslationSets<TblStatusValue>(sourceTranslationIds, TblStatusValue.Translationterm);
            dbManager.UpdateCategoryForTranslationSets(terminologyCategoryId, setsStatusInfo);
        }

        private void ReportProgressComplete()
        {
            // Sets progress to the full total, so the bar ends complete even when fewer events
            // fired than the estimate of two per pair.
            backgroundWorker.ReportProgress(progress = totalNumberOfPairs*2);
        }
        private void CreateDocumentsForCurrentFile()
        {
            // The set removes duplicate ids before the document is created.
            HashSet<int> set = new HashSet<int>();
            foreach (var translationId in bookTranslation.GetTranslationIdsToShow(true, false, false))
            {
                set.Add(translationId);
            }
            // The document is named after the import file without its extension, adjusted by the
            // validator to a name not yet in use.
            string documentName = validator.GetNextUnusedDocumentName(Path.GetFileNameWithoutExtension(CurrentImportFileName));
            validator.CreateDocumentFromTranslationIds(set, documentName, -10000);
        }

        /// <summary>
        /// Queues up to three reports for this file: a conflict report when there are errors or
        /// warnings, a text change report when enabled and there are changes, and a segmentation
        /// report of the pairs not marked valid, keyed by its own file name.
        /// </summary>
        private void CollectReportsForCurrentBook()
        {
            if (bookTranslation.HasErrorsOrWarnings)
            {
                translationHelper.CollectBookTranslationForReporting(bookTranslation, bookTranslationsToReport, true, GetConflictOrFinalReportFilename(true), CurrentImportFileName);
            }
            if (reportTextChanges && bookTranslation.HasTextChangesToReport)
            {
                translationHelper.CollectBookTranslationForReporting(bookTranslation, bookTranslationsToReport, false, GetConflictOrFinalReportFilename(false), CurrentImportFileName);
            }

            if (translationPairs.Exists(pair => !pair.IsValid))
            {
                string reportFilename;
                reportFilename = GetConflictOrFinalReportFilename(true, true);
                // Maps the segmentation report file name back to its import file, for the
                // OriginalFileName of the report entry.
                translationPairReportFileNames[reportFilename] = CurrentImportFileName;
                translationPairsToReport[reportFilename] = new List<ExcelTranslationPair>();
                foreach (var translationPair in translationPairs.Where(pair => !pair.IsValid))
                {
                    translationPairsToReport[reportFilename].Add(translationPair);
                }
            }

            // Uses |= so that a need for reporting from an earlier file is never cleared. The
            // counts also include entries from earlier files.
            keepXlOpenForReporting |= bookTranslationsToReport.Count + translationPairsToReport.Count > 0;
        }

        private void CreateReports()
        {
            // Writes one segmentation error workbook per import file that had invalid pairs.
            foreach (KeyValuePair<string, List<ExcelTranslationPair>> pair in translationPairsToReport)
            {
                CreateSegmentationErrorReport(pair.Key, pair.Value);
            }

            // When there are book translation reports, the report creator takes over. Only when
            // there are none do column or segmentation errors alone set the flags that show Excel,
            // and then close.
            if (bookTranslationsToReport.Count > 0)
            {
                excelFileCreatorForReports = new ExcelFileCreatorSimplified(bookTranslationsToReport, dbManager, xlApp);
                excelFileCreatorForReports.CreateExcelFilesForReporting();
            }
            else if (invalidColumnsPerFile.Count > 0 || translationPairsToReport.Count > 0)
            {
                // trigger gui with errors
                ShowXlAppForFundamentalErrors = true;
                keepWBOpenForFundamentalErrors = true;
                Close();
            }
        }

        /// <summary>
        /// Builds a new workbook whose sheet has a header row and one row per invalid pair. The
        /// four columns are source text, source sentence count, target text and target sentence
        /// count. The sheet is saved under targetfileName, and the workbook and sheet are then
        /// released.
        /// </summary>
        private void CreateSegmentationErrorReport(string targetfileName, List<ExcelTranslationPair> invalidTranslationPairs)
        {
            // The previous workbook and sheet references are released first, because the same
            // fields are reused for the new workbook.
            ExcelHelper.ReleaseComObject(wb);
            ExcelHelper.ReleaseComObject(ws);
            wbs = xlApp.Workbooks;
            wb = wbs.Add(Missing.Value);
            Sheets wss = wb.Sheets;
            ws = wss.Add();
            ExcelHelper.ReleaseComObject(wbs);
            ExcelHelper.ReleaseComObject(wss);

            // A zero-based object array written in one Value2 assignment. For example, 3 invalid
            // pairs give a 4 by 4 array, written to the range from A1 to column 4, row 4.
            object[,] data = new object[invalidTranslationPairs.Count + 1, 4];
            data[0, segmentationErrorSourceLanguageCol] = sourceLangLong;
            data[0, segmentationErrorSourceSentencesCol] = SharedTextResources.TranslationPairImporterSimplified_NumberOfSentences;
            data[0, segmentationErrorTargetLanguageCol] = targetLangLong;
            data[0, segmentationErrorTargetSentencesCol] = SharedTextResources.TranslationPairImporterSimplified_NumberOfSentences;
            for (int i = 0; i < invalidTranslationPairs.Count; i++)
            {
                int row = i + 1;
                ExcelTranslationPair pair = invalidTranslationPairs[i];
                data[row, segmentationErrorSourceLanguageCol] = ExcelFileCreatorSimplified.WithApostropheIfNecessary(pair.SourceText, false);
                data[row, segmentationErrorSourceSentencesCol] = pair.SourceSentencesCount;
                data[row, segmentationErrorTargetLanguageCol] = ExcelFileCreatorSimplified.WithApostropheIfNecessary(pair.TargetText, false);
                data[row, segmentationErrorTargetSentencesCol] = pair.TargetSentencesCount;
            }
            errorRange = ws.Range["A1", ExcelHelper.GetAddress(4, invalidTranslationPairs.Count + 1)];
            errorRange.Value2 = data;
            ExcelHelper.ReleaseComObject(errorRange);

            // Only the two text columns are widened and wrapped. The count columns keep the
            // default width.
            SizeColumn(segmentationErrorSourceLanguageCol);
            SizeColumn(segmentationErrorTargetLanguageCol);

            wb.SaveAs(targetfileName, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, XlSaveAsAccessMode.xlNoChange, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
            ExcelHelper.ReleaseComObject(wb);
            ExcelHelper.ReleaseComObject(ws);
        }

        private void SizeColumn(int column)
        {
            // Adds one to the zero-based report constant to get the 1-based Excel column, then
            // sets the whole column to width 48 with wrapped text.
            errorRange = ws.Range[ExcelHelper.GetAddress(column + 1, 1), Missing.Value];
            rangeAllInput = errorRange.EntireColumn;
            rangeAllInput.ColumnWidth = 48;
            rangeAllInput.WrapText = true;
            ExcelHelper.ReleaseComObject(rangeAllInput);
            ExcelHelper.ReleaseComObject(errorRange);
        }

        /// <summary>
        /// Each of the four categories handled here returns null when it has nothing to report. Any
        /// other category goes to the report creator, but only after CreateReports has built one.
        /// Otherwise the result is null.
        /// </summary>
        public TranslationReportEntry GetReportEntryForCategory(TranslationImportReportCategory category, TranslationReportEntry addTo = null)
        {
            if (category == TranslationImportReportCategory.UnknownError)
            {
                if (filesUnknownError.Count > 0)
                {
                    var reportEntry = new TranslationReportEntry(category);
                    reportEntry.Files = filesUnknownError.Select(file => new TranslationReportFileEntry(reportEntry) { OriginalFileName = file }).ToList();
                    return reportEntry;
                }
            }
            else if (category == TranslationImportReportCategory.NotMovedToFinishedFolder)
            {
                if (messagesFilesNotMoved.Count > 0)
                {
                    var reportEntry = new TranslationReportEntry(category);
                    // Each entry pairs the file name with the message returned when the file could
                    // not be moved.
                    reportEntry.Files = messagesFilesNotMoved.Select(pair => new TranslationReportFileEntry(reportEntry) { OriginalFileName = pair.Key, Message = pair.Value }).ToList();
                    return reportEntry;
                }
            }
            else if (category == TranslationImportReportCategory.SentenceSegmentationErrors)
            {
                if (translationPairsToReport.Count > 0)
                {
                    var reportEntry = new TranslationReportEntry(category);
                    reportEntry.Files = translationPairsToReport.Select(pair => new TranslationReportFileEntry(reportEntry)
                    {
                        ReportFileName = pair.Key,
                        OriginalFileName = translationPairReportFileNames[pair.Key],
                        SourceLanguage = sourceLangLong,
                        TargetLanguage = targetLangLong,
                    }).ToList();
                    return reportEntry;
                }
            }
            else if (category == TranslationImportReportCategory.ColumnHeaderLanguageMismatch)
            {
                if (invalidColumnsPerFile.Count > 0)
                {
                    var reportEntry = new TranslationReportEntry(category);
                    // The import file name serves as both the report and the original file name,
                    // since no separate report workbook is written for header errors.
                    reportEntry.Files = invalidColumnsPerFile.Select(pair => new TranslationReportFileEntry(reportEntry)
                    {
                        ReportFileName = pair.Key,
                        OriginalFileName = pair.Key,
                        SourceLanguage = sourceLangLong,
                        TargetLanguage = targetLangLong,
                        Message = GetMessage(pair.Value),
                    }).ToList();
                    return reportEntry;
                }
            }
            else if (excelFileCreatorForReports != null)
            {
                return excelFileCreatorForReports.GetReportEntryForCategory(category);
            }
            return null;
        }

        /// <summary>
        /// Builds the text for a header detection failure, followed by the shared resolution hint.
        /// Good, and any other value, give null.
        /// </summary>
        private string GetMessage(LanguageDetectionResult languageDetectionResult)
        {
            string message;
            switch (languageDetectionResult)
            {
                case LanguageDetectionResult.WrongOrder:
                    // The target language comes first in the format arguments, because it was
                    // found before its source column.
                    message = string.Format(SharedTextResources.TranslationPairImporterSimplified_WrongOrder_Format, userTargetLang, userSourceLang);
                    break;
                case LanguageDetectionResult.TargetColumnNotFound:
                    message = string.Format(SharedTextResources.TranslationPairImporterSimplified_TargetColumnNotFound_Format, userTargetLang);
                    break;
                case LanguageDetectionResult.NoColumnsFound:
                    message = string.Format(SharedTextResources.TranslationPairImporterSimplified_NoColumnsFound_Format, userSourceLang, userTargetLang);
                    break;
                default:
                    return null;
            }
            return message + ' ' + SharedTextResources.TranslationPairImporterSimplified_ColumnErrorResolution;
        }

        /// <summary>
        /// Records the current import file, which is returned later under the UnknownError
        /// category.
        /// </summary>
        public void MarkUnknownError()
        {
            filesUnknownError.Add(CurrentImportFileName);
        }

        /// <summary>
        /// The outcome of DetectTranslationPairColumns. Only Good lets the file be imported, and
        /// the other values choose the message in GetMessage.
        /// </summary>
        enum LanguageDetectionResult
        {
            Good,
            WrongOrder,
            TargetColumnNotFound,
            NoColumnsFound,
        }
    }
}
