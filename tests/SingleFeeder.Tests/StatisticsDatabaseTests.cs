/*
 * Runs the statistics, licence-limit and licence and trial-number commands of IDatabaseCommands,
 * each test in its own MariaDB database that TestDatabase creates and drops around the using
 * block. The first test stores documents through DocumentDatabaseTests.StoreDocument. It shows
 * that the statistics table stays empty until an update runs, that
 * UpdateDatabaseStatisticsIfTooOld keeps a fresh row while UpdateDatabaseStatistics recounts, and
 * how stored licence limits drive IsWarnLevelReached and IsLanguageWarnLevelReached. The second
 * test reads back a German span and its English translation per document, per span and per unit.
 * The third stores both numbers and finds that NumbersValidator yields no NumbersDocument for
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SingleFeeder.Tests
{
    /// <summary>Database statistics, licence limits and the licence and trial numbers through IDatabaseCommands, against MariaDB.</summary>
    public class StatisticsDatabaseTests
    {
        [Fact]
        public void StatisticsCountAStoredDocumentAndLimitsReportPreWarningAndHundredPercent()
        {
            // The name is also the database name: TestDatabase drops any database of that name,
            // creates the schema anew and points the program's settings at it, so every test
            // starts empty.
            using (var t = new TestDatabase("sf_test_statistics"))
            {
                IDatabaseCommands db = t.Db;
                db.AddDefaultCategories();
                Assert.True(db.AddLanguage("Deutsch", "de"));
                Assert.True(db.AddLanguage("English", "en"));
                // German as base language makes the stored text main-language spans and leaves
                // English as the one target language counted below.
                Assert.True(db.SetAsBaseLanguage("de"));
                int translationId;
                DocumentDatabaseTests.StoreDocument(db, "Handbuch", "Grüß Gott", out translationId);
                // Storing a document counts nothing; the statistics table has no current values
                // until an update is run.
                Assert.Empty(db.GetCurrentValuesFromTblDatabaseStatistics());

                Assert.True(db.UpdateDatabaseStatisticsIfTooOld());
                Dictionary<TblDatabaseStatisticsColumn, object> statistics = db.GetCurrentValuesFromTblDatabaseStatistics();
                Assert.Equal(1, statistics[TblDatabaseStatisticsColumn.documents_overall]);
                Assert.Equal(1, statistics[TblDatabaseStatisticsColumn.numberOfMainLanguageSpans_Overall]);
                // 9 is the length of "Grüß Gott" (4 + 1 + 4 characters). This sum comes back as a
                // long, unlike the int counts above, so the expected value must be 9L for
                // Assert.Equal to match.
                Assert.Equal(9L, statistics[TblDatabaseStatisticsColumn.characterSumOfNewMainLanguageSpans_DuringLastYear]);
                Assert.Equal(1, statistics[TblDatabaseStatisticsColumn.numberOfCurrentTargetlanguages]);
                // No English text exists yet, so the translated share is 0.0, stored as a double.
                Assert.Equal(0.0, statistics[TblDatabaseStatisticsColumn.translationPercentage]);
                // counted a moment ago: kept until it is a day old, or counted anew when asked
                DocumentDatabaseTests.StoreDocument(db, "Katalog", "Hallo", out translationId);
                // Returns true though nothing is recounted: the row written just above is still
                // fresh, so documents_overall stays 1 despite the second document.
                Assert.True(db.UpdateDatabaseStatisticsIfTooOld());
                Assert.Equal(1, db.GetCurrentValuesFromTblDatabaseStatistics()[TblDatabaseStatisticsColumn.documents_overall]);
                // UpdateDatabaseStatistics recounts whatever the age of the row and finds the
                // second document.
                Assert.True(db.UpdateDatabaseStatistics());
                Assert.Equal(2, db.GetCurrentValuesFromTblDatabaseStatistics()[TblDatabaseStatisticsColumn.documents_overall]);

                bool error, hundredPercentReached;
                List<ParameterWithWarnlevel> parameters;
                // no licence: every limit is reached
                Assert.True(db.IsWarnLevelReached(out error, out hundredPercentReached, out parameters));
                Assert.False(error);
                Assert.True(hundredPercentReached);
                Assert.Equal(5, parameters.Count);

                // the licence is 340 of 365 days old (93 %), everything else well within its limits
                Assert.True(db.SetLicenseLimits(new Dictionary<TblDatabaseSettingsColumn, object> {
                    { TblDatabaseSettingsColumn.NumberOfNodesWarn, 100 }, { TblDatabaseSettingsColumn.DbFileLimitWarn, 100000 },
                    { TblDatabaseSettingsColumn.NumberOfLanguagesWarn, 5 }, { TblDatabaseSettingsColumn.LicenseLastUpdatedTime, DateTime.Now.AddDays(-340) },
                    { TblDatabaseSettingsColumn.DbLastUpdatedTime, DateTime.Now } }));
                Assert.True(db.IsWarnLevelReached(out error, out hundredPercentReached, out parameters));
                Assert.False(hundredPercentReached);
                Assert.Equal(TblDatabaseSettingsColumn.LicenseLastUpdatedTime, parameters.Single().ParameterName);
                // One target language against a limit of 5 is below the language warning level, so
                // this check returns false.
                Assert.False(db.IsLanguageWarnLevelReached(out error, out hundredPercentReached, out parameters));

                // one target language of a limit of one
                Assert.True(db.SetLicenseLimits(new Dictionary<TblDatabaseSettingsColumn, object> { { TblDatabaseSettingsColumn.NumberOfLanguagesWarn, 1 } }));
                Assert.True(db.IsLanguageWarnLevelReached(out error, out hundredPercentReached, out parameters));
                Assert.True(hundredPercentReached);
                // CurrentValue holds the one target language as the double 1.0, equal to the
                // limit, which is why hundredPercentReached is set.
                Assert.Equal(1.0, parameters.Single().CurrentValue);
                Assert.Equal(1, db.GetLicenceLimitsFromTblDatabaseSettings()[TblDatabaseSettingsColumn.NumberOfLanguagesWarn]);
            }
        }

        [Fact]
        public void DocumentStatisticsNameTheMainSpansAndTheirForeignLanguages()
        {
            using (var t = new TestDatabase("sf_test_document_statistics"))
            {
                IDatabaseCommands db = t.Db;
                db.AddDefaultCategories();
                Assert.True(db.AddLanguage("Deutsch", "de"));
                Assert.True(db.AddLanguage("English", "en"));
                Assert.True(db.SetAsBaseLanguage("de"));
                int translationId, spanId, styleSetId;
                int doc = DocumentDatabaseTests.StoreDocument(db, "Handbuch", "Grüß Gott", out translationId);
                // Passing translationId by ref adds "Hello" as the English span of the same
                // translation unit; 5 and 1 match the length and word count of "Hello".
                Assert.True(db.AddNewSpanAndStyle("Hello", "en", 5, 1, "0000BEEF", new Dictionary<StyleAttribute, object>(), out spanId, out styleSetId, ref translationId));

                Dictionary<int, List<int>> byDocument;
                Dictionary<int, HashSet<int>> bySpan;
                // The document maps to its translation ids and each main-language span to its
                // translation ids; with one German unit bySpan has a single key, the German span.
                Assert.True(db.GetDocumentSpanAndTranslationIdsMain(doc, DocumentTree.Document, true, out byDocument, out bySpan));
                Assert.Equal(new List<int> { translationId }, byDocument[doc]);
                int germanSpanId = bySpan.Keys.Single();
                Dictionary<int, HashSet<string>> spanLanguages, translationLanguages;
                // Foreign languages are gathered both per main span and per translation unit, and
                // both hold only "en" here.
                Assert.True(db.GetTranslationUnitForeignLanguages(bySpan, out spanLanguages, out translationLanguages));
                Assert.Equal(new[] { "en" }, spanLanguages[germanSpanId]);
                Assert.Equal(new[] { "en" }, translationLanguages[translationId]);
                Dictionary<int, int> characters, words;
                // Spans of both languages can be asked in one call; the German span's characters
                // and the English span's words are checked.
                Assert.True(db.GetSpanStatistics(new[] { germanSpanId, spanId }, out characters, out words));
                Assert.Equal(9, characters[germanSpanId]);
                Assert.Equal(1, words[spanId]);

                Assert.True(db.UpdateDatabaseStatistics());
                // The one unit now has its only target language, so translationPercentage rises
                // from 0.0 to 100.0.
                Assert.Equal(100.0, db.GetCurrentValuesFromTblDatabaseStatistics()[TblDatabaseStatisticsColumn.translationPercentage]);
            }
        }

        [Fact]
        public void TrialAndLicenceNumbersAreStoredAndNoNumberPasses()
        {
            using (var t = new TestDatabase("sf_test_numbers"))
            {
                IDatabaseCommands db = t.Db;
                // A new database holds no trial number, so GetINumber returns null.
                Assert.Null(db.GetINumber());
                Assert.True(db.UpdateINumber("2024-01-01|90"));
                Assert.Equal("2024-01-01|90", db.GetINumber());
                Assert.True(db.UpdateNumber("ABCD-EFGH"));
                Assert.Equal("ABCD-EFGH", db.GetNumber());

                NumbersDocument numbers;
                // The validator gets delegates for the stored number, the server and this
                // database's name; for this number GetNumbers returns false and leaves numbers
                // null.
                Assert.False(new NumbersValidator(db.GetNumber, () => TestDatabase.Server, () => t.Name).GetNumbers(out numbers));
                Assert.Null(numbers);
            }
        }
    }
}
