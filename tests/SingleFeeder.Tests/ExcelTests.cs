/*
 * Tests the Excel translation round trip of a stored book against a test database. StoreBook first
 * sets up German as base language with English, plus the span delegates, then saves a one-sentence
 * book whose translation unit has id 1. Export writes the workbook through the simplified creator,
 * Edit and Translate change the target cell with EPPlus as a translator would, and Import reads
 * the file back into the translation memory. The asserts read cells, the importer's report
 * entries, and the memory through English1. In the simplified layout row 2 holds the sentence,
 * with the source in column 2, the state in column 3 and the target in column 4. Every test uses
 * its own database name and a fresh temp folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using OfficeOpenXml;
using Xunit;

namespace SingleFeeder.Tests
{
    /// <summary>
    /// The Excel round trip for translation: a stored book exported as a workbook (Excel interop, here
    /// the stand-in on EPPlus), filled as a translator fills it, and imported into the translation memory.
    /// The import report window (TranslationImportReport) is WPF: the tests read what it collects.
    /// </summary>
    public class ExcelTests
    {
        /// <summary>
        /// The target languages handed to the simplified creator, keyed by short code with the long
        /// name as value.
        /// </summary>
        static readonly Dictionary<string, string> English = new Dictionary<string, string> { { "en", "English" } };

        /// <summary>
        /// German (the base language) and English, set up as the program sets up after connecting.
        /// </summary>
        internal static void PrepareLanguages(IDatabaseCommands db)
        {
            db.AddDefaultCategories();
            Assert.True(db.AddLanguage("Deutsch", "de"));
            Assert.True(db.AddLanguage("English", "en"));
            // German must be the base language before the span delegates are set and any sentence
            // is saved in it.
            Assert.True(db.SetAsBaseLanguage("de"));
            db.GetDatabaseId(true);
            SFSpan.SetDatabaseDelegates(db.GetSpansAndStylesSingle, db.GetBaseLanguageShort, db.GetBaseLanguageLong);
            // Both delegate setters run after the languages exist; SFSpan and
            // BookTranslationWrapper reach the database only through them.
            BookTranslationWrapper.SetDatabaseDelegates(db.IsSpanChangeAllowed);
        }

        /// <summary>
        /// Book "Handbuch" with the one sentence "Drücken Sie Start jetzt", "Start" bold, or the sentence given (translation id 1).
        /// </summary>
        static int StoreBook(IDatabaseCommands db, List<SFSpan> sentence = null)
        {
            // StoreBook prepares the languages itself, so tests that call it must not prepare them
            // again.
            PrepareLanguages(db);
            int doc = db.CreateDocument("Handbuch", 1, 1, DocumentTree.Document, BookSaveState.Saved);
            // The default sentence is three spans with only the middle one, Start, in bold.
            sentence = sentence ?? new List<SFSpan> { new SFSpan { Text = "Drücken Sie " }, new SFSpan { Text = "Start", FontWeight = "Bold" }, new SFSpan { Text = " jetzt" } };
            int translationId = -1, styleSetId = 0, spanId = 0;
            // SaveSpansInDatabase fills translationId by ref; in a fresh database this is the id 1
            // that English1 reads later.
            Assert.True(new XamlValidator(string.Empty).SaveSpansInDatabase(sentence, "de", true, ref translationId, ref styleSetId, ref spanId));
            db.PrepareInsertParagraph("p-1", new Dictionary<Enum, object> { { SFParagraphAttribute.StyleName, "Body" } });
            Assert.True(db.ExecuteParagraphBulkInsert());
            db.PrepareAddParagraphToDocument(db.GetPrepareCommandOption(1, 1), doc, 1, "p-1");
            db.PrepareAddTranslationToParagraph(db.GetPrepareCommandOption(1, 1), "p-1", 1, translationId);
            // One bulk insert links the paragraph p-1 to the document and translation 1 to the
            // paragraph, both at position 1.
            Assert.True(db.ExecuteBulkInsert());
            return doc;
        }

        static string NewFolder()
        {
            // A GUID in "N" format is 32 hex digits without hyphens, so every call gets its own
            // folder.
            string folder = Path.Combine(Path.GetTempPath(), "sf-excel-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        static string Export(IDatabaseCommands db, int doc)
        {
            var creator = new ExcelFileCreatorSimplified(doc, true, "Deutsch", "de", English, db, Path.Combine(NewFolder(), "Handbuch.xlsx"),
                false, true, -1, false, null, false, false, false, null);
            Assert.True(creator.CreateExcelFilesWithInterop());
            // SavedTo is the path the creator really wrote, which the tests read instead of the
            // path they passed in.
            return creator.SavedTo;
        }

        static ExcelFileImporterSimplified Import(IDatabaseCommands db, int doc, string path)
        {
            // The single workbook path is passed as an array, and null is passed where a
            // background worker would go.
            var importer = new ExcelFileImporterSimplified(new[] { path }, doc, DocumentTree.Document, db, null, true, "Deutsch", "English",
                false, false, false, false, false);
            importer.ImportExcelFile();
            return importer;
        }

        static ExcelRange Cell(string path, int row, int column)
        {
            return new ExcelPackage(new FileInfo(path)).Workbook.Worksheets[1].Cells[row, column];
        }

        static void Edit(string path, Action<ExcelWorksheet> edit)
        {
            // Save writes back to the same file the package was opened from, so later reads see
            // the edit.
            using (var package = new ExcelPackage(new FileInfo(path)))
            {
                edit(package.Workbook.Worksheets[1]);
                package.Save();
            }
        }

        /// <summary>
        /// The target cell as the translator leaves it: "Press Start now", "Start" bold or not.
        /// </summary>
        static void Translate(ExcelRange cell, bool bold)
        {
            cell.IsRichText = true;
            // The target cell starts as a copy of the source runs, so those runs are cleared
            // before the translation is written.
            cell.RichText.Clear();
            cell.RichText.Add("Press ");
            cell.RichText.Add("Start").Bold = bold;
            // Bold is set explicitly because EPPlus gives a new run the formatting of the run
            // before it, which would carry Start's bold onward.
            cell.RichText.Add(" now").Bold = false;
        }

        static string[] Runs(ExcelRange cell)
        {
            // Each run is encoded as its text with "*" appended when bold, so the default sentence
            // reads {"Drücken Sie ", "Start*", " jetzt"}.
            return cell.RichText.Select(run => run.Text + (run.Bold ? "*" : "")).ToArray();
        }

        /// <summary>
        /// The English text of translation id 1 in the memory, and the styles of its spans.
        /// </summary>
        static string English1(IDatabaseCommands db, out List<Dictionary<StyleAttribute, object>> styles)
        {
            int spanId, styleSetId;
            string text;
            Dictionary<int, Dictionary<StyleAttribute, object>> styleSet;
            // The text stays null when unit 1 has no English yet, and a null style set becomes an
            // empty list.
            db.GetSpansAndStylesSingle(1, "en", out spanId, out text, out styleSetId, out styleSet);
            styles = styleSet == null ? new List<Dictionary<StyleAttribute, object>>() : styleSet.Values.ToList();
            return text;
        }

        [Fact]
        public void BookIsExportedTranslatedInTheWorkbookAndImportedWithItsBoldPartInTheMiddle()
        {
            using (var t = new TestDatabase("sf_test_excel_round_trip"))
            {
                int doc = StoreBook(t.Db);
                string path = Export(t.Db, doc);
                // The source cell keeps the bold middle run as rich text.
                Assert.Equal(new[] { "Drücken Sie ", "Start*", " jetzt" }, Runs(Cell(path, 2, 2)));
                Assert.Equal(SharedTextResources.ExcelTranslationStateNewWithFormats, Cell(path, 2, 3).Text);
                // Before translation, the target column holds a copy of the source runs.
                Assert.Equal(new[] { "Drücken Sie ", "Start*", " jetzt" }, Runs(Cell(path, 2, 4)));

                Edit(path, sheet => Translate(sheet.Cells[2, 4], true));
                ExcelFileImporterSimplified importer = Import(t.Db, doc, path);
                Assert.True(importer.Result);
                // A clean import creates no errors-and-warnings report entry, so the lookup gives
                // null.
                Assert.Null(importer.GetReportEntryForCategory(TranslationImportReportCategory.ErrorsAndWarnings));

                string again = Export(t.Db, doc);
                Assert.Equal(SharedTextResources.ExcelTranslationStatePreTranslated, Cell(again, 2, 3).Text);
                // Re-exporting shows the stored English in the target cell, with Start still bold.
                Assert.Equal(new[] { "Press ", "Start*", " now" }, Runs(Cell(again, 2, 4)));
            }
        }

        [Fact]
        public void SentenceWithAPictureIsReadOutInTheComplexLayoutWithThePictureTag()
        {
            using (var t = new TestDatabase("sf_test_excel_picture"))
            {
                IDatabaseCommands db = t.Db;
                db.GetDatabaseId(true);
                // The set id is returned and the picture id arrives through out; both are declared
                // in the same statement.
                int pictureId, setId = db.AddPictureAndPictureSet(new byte[] { 1 }, "png", "Schalter oben", 1, "CAFE0002", "uni", false, 16, 8, out pictureId);
                // as the editor sets them (in the main program and the editor program)
                SFImageInline.SetDatabaseDelegates(db);
                PictureTranslationHelper.SetDatabaseDelegates(db.GetAllPictureSetIdsAndNames);
                // The second span is the image placeholder carrying the picture set id, in place
                // of text.
                int doc = StoreBook(db, new List<SFSpan> { new SFSpan { Text = "Drücken Sie " }, new SFSpan { Text = SFSpan.ImagePlaceholderText, PictureSetId = setId } });

                var creator = new ExcelFileCreatorComplex(doc, true, new List<string> { "English" }, "Deutsch", new List<string> { "en" }, "de", db,
                    Path.Combine(NewFolder(), "Handbuch.xlsx"), false, true, -1, false, null, false, false, new BackgroundWorker { WorkerReportsProgress = true });
                Assert.True(creator.CreateExcelFilesWithInterop());
                // The complex layout writes the picture as a tag holding the set id and the set's
                // name, with the name's space turned into an underscore.
                Assert.Equal("Drücken Sie <image:" + setId + "%3BSchalter_oben/>", Cell(creator.SavedTo, 2, 2).Text);
            }
        }

        [Fact]
        public void TargetThatLostTheBoldIsWrittenAndReportedWithItsErrorsAndWarningsWorkbook()
        {
            using (var t = new TestDatabase("sf_test_excel_lost_style"))
            {
                int doc = StoreBook(t.Db);
                string path = Export(t.Db, doc);
                Edit(path, sheet => Translate(sheet.Cells[2, 4], false));
                ExcelFileImporterSimplified importer = Import(t.Db, doc, path);

                // Losing a format does not fail the import: the result is still true, and the
                // problem goes to the warnings report instead.
                Assert.True(importer.Result);
                TranslationReportEntry entry = importer.GetReportEntryForCategory(TranslationImportReportCategory.ErrorsAndWarnings);
                string report = entry.Files.Single().ReportFileName;
                // The message must appear in one of columns 5, 6 and 7 of row 2 in the report
                // workbook, since Range(5, 3) yields 5, 6, 7.
                Assert.Contains(string.Format(SharedTextResources.TranslationReadInError_FormatsMissing_Format, SharedTextResources.UCTranslationReadIn_cbFullImport),
                    Enumerable.Range(5, 3).Select(column => Cell(report, 2, column).Text));
                Assert.Null(importer.GetReportEntryForCategory(TranslationImportReportCategory.FundamentalErrorsInData));
                List<Dictionary<StyleAttribute, object>> styles;
                // The text is written to the memory even though its bold is missing.
                Assert.Equal("Press Start now", English1(t.Db, out styles));
                // A new export then marks the unit as pre-translated with a missing format.
                Assert.Equal(SharedTextResources.ExcelTranslationStatePreTranslatedMissingFormat, Cell(Export(t.Db, doc), 2, 3).Text);
            }
        }

        [Fact]
        public void ChangedSourceRejectsTheWorkbookWithItsRowMarkedAndWritesNothing()
        {
            using (var t = new TestDatabase("sf_test_excel_changed_source"))
            {
                int doc = StoreBook(t.Db);
                string path = Export(t.Db, doc);
                Edit(path, sheet =>
                {
                    Translate(sheet.Cells[2, 4], true);
                    // Changing the first source run turns "Drücken Sie Start jetzt" into "Drücke
                    // Start jetzt", which no longer matches the stored source.
                    sheet.Cells[2, 2].RichText[0].Text = "Drücke ";
                });
                ExcelFileImporterSimplified importer = Import(t.Db, doc, path);

                // A source mismatch fails the whole import.
                Assert.False(importer.Result);
                TranslationReportFileEntry file = importer.GetReportEntryForCategory(TranslationImportReportCategory.FundamentalErrorsInData).Files.Single();
                Assert.Equal(path, file.OriginalFileName);
                // The report names the column letter B, row 2 and the stored source text in row 2,
                // column 6.
                Assert.Equal(string.Format(SharedTextResources.TranslationReadInError_SourceTextsNotEqual_Format, "B", 2, "Drücken Sie Start jetzt"),
                    Cell(file.ReportFileName, 2, 6).Text);
                List<Dictionary<StyleAttribute, object>> styles;
                // Nothing was written: unit 1 still has no English text.
                Assert.Null(English1(t.Db, out styles));
            }
        }

        [Fact]
        public void TranslationPairsOfASheetGoIntoTheMemoryAndADocument()
        {
            using (var t = new TestDatabase("sf_test_excel_pairs"))
            {
                PrepareLanguages(t.Db);
                string path = Path.Combine(NewFolder(), "Paare.xlsx");
                using (var package = new ExcelPackage())
                {
                    var sheet = package.Workbook.Worksheets.Add("Paare");
                    // Row 1 carries the long language names as headers, and each later row is one
                    // German and English pair.
                    sheet.Cells["A1"].Value = "Deutsch";
                    sheet.Cells["B1"].Value = "English";
                    sheet.Cells["A2"].Value = "Guten Tag";
                    sheet.Cells["B2"].Value = "Good day";
                    sheet.Cells["A3"].Value = "Danke";
                    sheet.Cells["B3"].Value = "Thanks";
                    package.SaveAs(new FileInfo(path));
                }
                new TranslationPairImporterSimplified(new[] { path }, "Deutsch", "English", "de", "en", false, null, false,
                    new BackgroundWorker { WorkerReportsProgress = true }).Import();

                Dictionary<int, string> german, english;
                Dictionary<int, List<int>> germanIds, englishIds;
                t.Db.GetSpanTextsAndIds("de", out german, out germanIds);
                t.Db.GetSpanTextsAndIds("en", out english, out englishIds);
                // The lambda finds the span key whose text matches, then maps it to its one
                // translation id; Single throws if either is not unique.
                Func<Dictionary<int, string>, Dictionary<int, List<int>>, string, int> id = (texts, ids, text) => ids[texts.Single(pair => pair.Value == text).Key].Single();
                // A pair's two sides must end up as the same translation unit.
                Assert.Equal(id(german, germanIds, "Guten Tag"), id(english, englishIds, "Good day"));
                Assert.Equal(id(german, germanIds, "Danke"), id(english, englishIds, "Thanks"));
                // The import also creates a Satellite document named after the sheet.
                Assert.Equal("Paare", t.Db.GetDocumentIdsNamesAndCategorys(null, DocumentTree.Satellite, null, null).Single()[DocumentDetails.name]);
            }
        }

        [Fact]
        public void ComplexLayoutIsExportedTranslatedAndImportedWithItsBoldPart()
        {
            using (var t = new TestDatabase("sf_test_excel_complex"))
            {
                int doc = StoreBook(t.Db);
                var worker = new BackgroundWorker { WorkerReportsProgress = true };
                var creator = new ExcelFileCreatorComplex(doc, true, new List<string> { "English" }, "Deutsch", new List<string> { "en" }, "de", t.Db,
                    Path.Combine(NewFolder(), "Handbuch.xlsx"), false, true, -1, false, null, false, false, worker);
                Assert.True(creator.CreateExcelFilesWithInterop());
                Assert.Equal(new[] { "Drücken Sie ", "Start*", " jetzt" }, Runs(Cell(creator.SavedTo, 2, 4)));

                Edit(creator.SavedTo, sheet => Translate(sheet.Cells[2, 4], true));
                // The complex importer reads one path and reports success as a bool.
                Assert.True(new ExcelFileImporterComplex(creator.SavedTo, doc, DocumentTree.Document, t.Db, worker, true, "Deutsch", "English",
                    false, false, false, false, false).importExcelFile());

                List<Dictionary<StyleAttribute, object>> styles;
                Assert.Equal("Press Start now", English1(t.Db, out styles));
                // "Press " has 6 characters, so the bold Start must start at index 6 in the stored
                // style set.
                Assert.Contains(styles, style => style.TryGetValue(StyleAttribute.FontWeight, out object weight) && "Bold".Equals(weight) && 6.Equals(style[StyleAttribute.FormatStartIndex]));
            }
        }
    
        [Fact]
        public void CorrectionWorkbookShowsOldAndNewSegmentAndTheForbiddenChange()
        {
            using (var t = new TestDatabase("sf_test_excel_correction"))
            {
                PrepareLanguages(t.Db);
                var current = new Dictionary<int, List<SFSpan>>
                {
                    { 1, new List<SFSpan> { new SFSpan { Text = "Alter " }, new SFSpan { Text = "Satz", FontWeight = "Bold" } } },
                    { 2, new List<SFSpan> { new SFSpan { Text = "Gesperrt" } } },
                };
                // Only unit 1 has a changed version, while unit 2 is listed as blocked below.
                var changed = new Dictionary<int, List<SFSpan>> { { 1, new List<SFSpan> { new SFSpan { Text = "Neuer " }, new SFSpan { Text = "Satz", FontWeight = "Bold" } } } };
                var creator = new ExcelFileCreatorComplex("Deutsch", "de", t.Db, Path.Combine(NewFolder(), "Korrektur.xlsx"), current, changed,
                    new Dictionary<int, List<int>>(), new Dictionary<int, Dictionary<int, List<SFSpan>>>(),
                    new List<KeyValuePair<int, TranslationReadInStatus>> { new KeyValuePair<int, TranslationReadInStatus>(2, TranslationReadInStatus.TranslationUnitBlocked) },
                    new BackgroundWorker { WorkerReportsProgress = true });
                Assert.True(creator.CreateExcelFileForCorrection());

                // Row 1 of the correction workbook carries the old and new segment headers in
                // columns 2 and 4.
                Assert.Equal(new[] { ExcelFileCreatorComplex.CorrectionSourceHeader, ExcelFileCreatorComplex.CorrectionTargetHeader },
                    new[] { Cell(creator.SavedTo, 1, 2).Text, Cell(creator.SavedTo, 1, 4).Text });
                Assert.Equal(new[] { "Alter ", "Satz*" }, Runs(Cell(creator.SavedTo, 2, 2)));
                Assert.Equal(new[] { "Neuer ", "Satz*" }, Runs(Cell(creator.SavedTo, 2, 4)));
                // The blocked unit 2 lands in row 3, with the error label in column 3 and the
                // blocked message in column 6.
                Assert.Equal("Fehler", Cell(creator.SavedTo, 3, 3).Text);
                Assert.Equal(TranslationImportInfo.MsgTranslationUnitBlockedAddIn, Cell(creator.SavedTo, 3, 6).Text);
            }
        }
    }
}
