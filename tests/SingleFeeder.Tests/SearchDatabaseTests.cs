/*
 * Runs search, terminology and length checks against a fresh test database per test. Each test
 * adds the default categories and the German and English languages, then stores German documents
 * through DocumentDatabaseTests.StoreDocument. English spans are attached to the returned
 * translation sets. AddEnglish and Find wrap the long parameter lists of the database calls and
 * discard the outputs the tests do not check.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SingleFeeder.Tests
{
    /// <summary>Search, terminology and the text length check through IDatabaseCommands, against MariaDB.</summary>
    public class SearchDatabaseTests
    {
        /// <summary>
        /// Adds an English span to an existing translation set. The character count is text.Length
        /// and the word count is the number of space-separated pieces; "The pump delivers water"
        /// gives 23 and 4. The external id is "E" plus the set id, and there are no style
        /// attributes. Any change the call makes to translationId through ref stays local, and only
        /// the new span id is returned.
        /// </summary>
        private static int AddEnglish(IDatabaseCommands db, string text, int translationId)
        {
            int spanId, styleSetId;
            Assert.True(db.AddNewSpanAndStyle(text, "en", text.Length, text.Split(' ').Length, "E" + translationId, new Dictionary<StyleAttribute, object>(), out spanId, out styleSetId, ref translationId));
            return spanId;
        }

        /// <summary>
        /// Asks for a page of at most 10 hits from the given offset. It returns the count from
        /// FindTranslations and drops the language, book-tree and external-document outputs.
        /// </summary>
        private static int Find(IDatabaseCommands db, string[] words, string language, int offset, out Dictionary<int, string> texts, out Dictionary<int, List<int>> translationIds, out Dictionary<int, string> bookNames, int? filterBookId = null)
        {
            Dictionary<string, List<int>> languages;
            Dictionary<DocumentTree, Dictionary<int, List<int>>> bookIds;
            Dictionary<int, KeyValuePair<DocumentType, int>> externalDocumentIds;
            return db.FindTranslations(words, language, null, null, offset, 10, out texts, out languages, out translationIds, out bookIds, out bookNames, out externalDocumentIds, filterBookId);
        }

        [Fact]
        public void FindTranslationsFindsAStoredSentenceByTwoWordsAndNamesItsBook()
        {
            using (var t = new TestDatabase("sf_test_search"))
            {
                IDatabaseCommands db = t.Db;
                db.AddDefaultCategories();
                Assert.True(db.AddLanguage("Deutsch", "de"));
                Assert.True(db.AddLanguage("English", "en"));
                int translationId, otherTranslationId;
                // StoreDocument returns the book id and hands back the German sentence's
                // translation set id.
                int manual = DocumentDatabaseTests.StoreDocument(db, "Handbuch", "Die Pumpe fördert Wasser", out translationId);
                int catalogue = DocumentDatabaseTests.StoreDocument(db, "Katalog", "Die Pumpe steht still", out otherTranslationId);
                // Only the manual's set gets an English translation; the catalogue's set stays
                // German only.
                AddEnglish(db, "The pump delivers water", translationId);

                Dictionary<int, string> texts, bookNames;
                Dictionary<int, List<int>> translationIds;
                // Both words appear in just one German sentence, and their letter case differs
                // from the stored text.
                Assert.Equal(1, Find(db, new[] { "pumpe", "WASSER" }, "de", 0, out texts, out translationIds, out bookNames));
                Assert.Equal("Die Pumpe fördert Wasser", texts.Values.Single());
                Assert.Equal(new List<int> { translationId }, translationIds.Values.Single());
                Assert.Equal("Handbuch", bookNames[manual]);

                Dictionary<DocumentTree, Dictionary<int, List<int>>> bookIds;
                Dictionary<int, KeyValuePair<DocumentType, int>> externalDocumentIds;
                // The inner list carries the translation set ids to resolve. The answer files the
                // catalogue under DocumentTree.Document, keyed by that set id.
                db.GetBooksForSearchResults(new Dictionary<int, List<int>> { { 1, new List<int> { otherTranslationId } } }, out bookIds, out bookNames, out externalDocumentIds);
                Assert.Equal(new List<int> { catalogue }, bookIds[DocumentTree.Document][otherTranslationId]);
                Assert.Equal("Katalog", bookNames[catalogue]);

                // every word must be there, in the language asked for; the page and the book narrow it
                Assert.Equal(0, Find(db, new[] { "Pumpe", "Luft" }, "de", 0, out texts, out translationIds, out bookNames));
                // The only English text says "pump", not "Pumpe", so the German word finds nothing
                // there.
                Assert.Equal(0, Find(db, new[] { "Pumpe" }, "en", 0, out texts, out translationIds, out bookNames));
                Assert.Equal(2, Find(db, new[] { "Pumpe" }, "de", 0, out texts, out translationIds, out bookNames));
                // With two hits and offset 1, the returned count is 1, so the count covers the
                // hits from the offset on.
                Assert.Equal(1, Find(db, new[] { "Pumpe" }, "de", 1, out texts, out translationIds, out bookNames));
                Assert.Equal(1, Find(db, new[] { "Pumpe" }, "de", 0, out texts, out translationIds, out bookNames, catalogue));
                Assert.Equal("Die Pumpe steht still", texts.Values.Single());
                // Returns the span texts that contain the word, here only the manual's sentence.
                Assert.Equal(new List<string> { "Die Pumpe fördert Wasser" }, db.GetSpanForSearchText("fördert"));
            }
        }

        [Fact]
        public void TerminologyIsFoundInPairsAndByLanguage()
        {
            using (var t = new TestDatabase("sf_test_terminology"))
            {
                IDatabaseCommands db = t.Db;
                db.AddDefaultCategories();
                Assert.True(db.AddLanguage("Deutsch", "de"));
                Assert.True(db.AddLanguage("English", "en"));
                int term, other;
                DocumentDatabaseTests.StoreDocument(db, "Glossar", "Pumpe", out term);
                DocumentDatabaseTests.StoreDocument(db, "Handbuch", "Ventil", out other);
                int pumpSpanId = AddEnglish(db, "pump", term);
                AddEnglish(db, "valve", other);
                // Written by plain SQL: a status flagged isTerminology, linked only to the Glossar
                // set. This makes "Pumpe"/"pump" terminology and leaves "Ventil"/"valve" out.
                TestDatabase.Execute(t.Name, "INSERT INTO tbl_status (id_status, name, isTerminology) VALUES (7, 'Terminologie', 1)");
                TestDatabase.Execute(t.Name, "INSERT INTO tbl_translation_set_has_tbl_status (translation_id, status_id) VALUES (" + term + ", 7)");

                Assert.Equal(new Dictionary<string, string> { { "Pumpe", "pump" } }, db.GetTerminologyPairs("de", "en", null));
                // A filter list whose only id, 99, matches nothing gives no pairs, while the null
                // filter above gives all of them.
                Assert.Empty(db.GetTerminologyPairs("de", "en", new List<int> { 99 }));
                Dictionary<int, string> spans;
                Dictionary<int, List<int>> translationIds;
                Assert.Equal(1, db.GetAllTerminology("en", null, null, 0, 10, out spans, out translationIds));
                Assert.Equal("pump", spans[pumpSpanId]);
                Assert.Equal(new List<int> { term }, translationIds[pumpSpanId]);
            }
        }

        [Fact]
        public void TextLengthCheckFlagsAShortSourceWithAMuchLongerTranslation()
        {
            using (var t = new TestDatabase("sf_test_text_length"))
            {
                IDatabaseCommands db = t.Db;
                db.AddDefaultCategories();
                Assert.True(db.AddLanguage("Deutsch", "de"));
                Assert.True(db.AddLanguage("English", "en"));
                int longer, shorter;
                DocumentDatabaseTests.StoreDocument(db, "Etiketten", "Pumpe", out longer);
                DocumentDatabaseTests.StoreDocument(db, "Schilder", "Ventil", out shorter);
                Dictionary<int, string> spans;
                Dictionary<int, List<int>> translationIds;
                db.GetSpanTextsAndIds("de", out spans, out translationIds);
                // Inverts span id → translation ids into translation id → German span id. Single
                // throws if a span belongs to more than one set.
                var source = translationIds.ToDictionary(pair => pair.Value.Single(), pair => pair.Key);
                // Maps each translation set id to its English span id, in the same shape as
                // source.
                var target = new Dictionary<int, int> { { longer, AddEnglish(db, "centrifugal pump", longer) }, { shorter, AddEnglish(db, "valve", shorter) } };

                // "Pumpe" has 5 characters against 16 in "centrifugal pump", which is more than
                // three times longer. "Ventil" has 6 against 5 in "valve", which is shorter. With
                // the default limit of 50 percent, only the first set is reported.
                var check = new CheckTextLengthVariances(source, target);
                Assert.Equal(50, check.MaxPercentage);
                Assert.Equal(new List<int> { longer }, check.GetTranslationSetIdsWithVariance());
            }
        }
    }
}
