/*
 * Drives the database layer through the IDatabaseCommands that TestDatabase hands out against
 * MariaDB. Each fact opens its own TestDatabase under a distinct name inside a using block, so
 * Dispose runs when the fact ends, even when an assertion throws. The facts call the commands in
 * the order the data needs: default categories before documents, a language before spans or
 * variable values, and the paragraph bulk insert before the links that name the paragraph by its
 * key. WrongPasswordGivesAccessDenied changes TestDatabase's static settings and restores them in
 * a finally block, so the facts after it still connect.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using Xunit;

namespace SingleFeeder.Tests
{
    /// <summary>The database layer through SF_Resolver and IDatabaseCommands, against MariaDB.</summary>
    public class DatabaseTests
    {
        [Fact]
        public void ResolverGivesTheModulesDatabaseCommands()
        {
            // Only the assembly name is checked: the resolver must hand back the implementation
            // that lives in SingleFeederDB.
            Assert.Equal("SingleFeederDB", TestDatabase.Commands.GetType().Assembly.GetName().Name);
        }

        [Fact]
        public void CreatedDatabaseHasTheVersionTheCodeChecks()
        {
            using (var t = new TestDatabase("sf_test_version"))
            {
                bool serverConnected, databaseExists;
                // Both out flags must come back true for a freshly created database.
                t.Db.TestConnection(false, out serverConnected, out databaseExists);

                Assert.True(serverConnected && databaseExists);
                // 100088 is the version a new database reports, and at that number
                // IsDatabaseUpToDate returns true; ExistingDatabaseIsNotCreatedAgain expects the
                // same number.
                Assert.Equal(100088, t.Db.CheckDatabaseVersion());
                Assert.True(t.Db.IsDatabaseUpToDate());
            }
        }

        [Fact]
        public void OldDatabaseVersionIsReported()
        {
            using (var t = new TestDatabase("sf_test_old_version"))
            {
                // Lowering the stored number directly in tbl_version_database makes the database
                // look old without running any upgrade code.
                TestDatabase.Execute(t.Name, "UPDATE tbl_version_database SET versionnumber = 100001");

                Assert.Equal(100001, t.Db.CheckDatabaseVersion());
                Assert.False(t.Db.IsDatabaseUpToDate());
                // The assertion expects the return value to equal the number passed in, 100001, so
                // within this fact the database is not lifted to 100088.
                Assert.Equal(100001, t.Db.UpdateDatabaseVersion(100001));
            }
        }

        [Fact]
        public void WrongPasswordGivesAccessDenied()
        {
            try
            {
                // An empty database name means only the server login is tried; the "-wrong" suffix
                // makes the password differ from the real one.
                TestDatabase.PointSettingsAt(string.Empty, TestDatabase.Password + "-wrong");
                bool serverConnected, databaseExists;
                TestDatabase.Commands.TestConnection(false, out serverConnected, out databaseExists);
                Assert.False(serverConnected);
                // The command layer signals the failed login with a negative result rather than an
                // exception.
                Assert.True(TestDatabase.Commands.OpenConnection() < 0);

                // The raw connection is opened outside the command layer so that the provider's
                // DbException can be inspected; ThrowsAny also accepts any subclass of
                // DbException.
                var ex = Assert.ThrowsAny<DbException>(() => MySqlWrapper.CreateConnection(MySqlWrapper.BuildConnectionString(
                    TestDatabase.Server, TestDatabase.Port, TestDatabase.User, TestDatabase.Password + "-wrong", string.Empty)).Open());
                bool serverError;
                // 1045 is the MySQL and MariaDB server error for denied access;
                // GetMessageForDbException must map it to something other than the unknown-error
                // text.
                Assert.Equal(1045, MySqlWrapper.GetExceptionNumber(ex));
                Assert.NotEqual(DatabaseHelper.GetDbUnknownError(), DatabaseHelper.GetMessageForDbException(ex, TestDatabase.Server, string.Empty, out serverError));
            }
            finally
            {
                // Runs even when an assertion above fails, so the later facts that use
                // TestDatabase.Commands get the correct password back.
                TestDatabase.PointSettingsAt(string.Empty, TestDatabase.Password);
            }
        }

        [Fact]
        public void CategoryIsCreatedRenamedMovedAndDeleted()
        {
            using (var t = new TestDatabase("sf_test_category"))
            {
                IDatabaseCommands db = t.Db;
                // The default categories come first; the assertion below then expects the new ids
                // to be above 1 and to follow insertion order, so b is above a.
                Assert.True(db.AddDefaultCategories());
                int a = db.AddCategory("Handbücher", 1, 0);
                int b = db.AddCategory("Entwürfe", 1, 0);
                Assert.True(a > 1 && b > a);

                Assert.True(db.UpdateCategoryName(a, "Manuals"));
                Assert.Equal("Manuals", db.GetCategoryNameById(a));

                // The two checks below read this call as giving a the parent b:
                // GetCategoryParentId(a) returns b, and the tree row for Manuals carries b as
                // parent_id.
                Assert.True(db.UpdateCategoryParent(b, a));
                Assert.Equal(b, db.GetCategoryParentId(a));
                Assert.Contains(db.GetCategoriesFromTree(0), c => "Manuals".Equals(c[TblCategoryColumn.name]) && b.Equals(c[TblCategoryColumn.parent_id]));

                Assert.True(db.DeleteCategory(a));
                // A zero or negative id means not found, so the deleted category no longer
                // resolves under its parent b.
                Assert.True(db.GetCategoryId("Manuals", b, 0) <= 0);
            }
        }

        [Fact]
        public void DocumentIsStoredAndReadWithParagraphsAndTranslationUnits()
        {
            using (var t = new TestDatabase("sf_test_document"))
            {
                IDatabaseCommands db = t.Db;
                db.AddDefaultCategories();
                Assert.True(db.AddLanguage("Deutsch", "de"));
                int doc = db.CreateDocument("Handbuch", 1, 1, DocumentTree.Document, BookSaveState.Saved);
                Assert.True(doc > 0);

                // translationId starts at 0 and is passed by ref; the call fills it with the new
                // translation's id, which the paragraph link below needs.
                int spanId, styleSetId, translationId = 0;
                var styles = new Dictionary<StyleAttribute, object> { { StyleAttribute.FontWeight, "Bold" } };
                Assert.True(db.AddNewSpanAndStyle("Grüß Gott", "de", 9, 2, "1A2B3C4D", styles, out spanId, out styleSetId, ref translationId));
                Assert.True(spanId > 0 && styleSetId > 0 && translationId > 0);

                // The paragraph keyed "p-1" is bulk-inserted before the document link and the
                // translation link that refer to it are prepared and executed.
                db.PrepareInsertParagraph("p-1", new Dictionary<Enum, object> { { SFParagraphAttribute.StyleName, "Body" } });
                Assert.True(db.ExecuteParagraphBulkInsert());
                db.PrepareAddParagraphToDocument(db.GetPrepareCommandOption(1, 1), doc, 1, "p-1");
                db.PrepareAddTranslationToParagraph(db.GetPrepareCommandOption(1, 1), "p-1", 1, translationId);
                Assert.True(db.ExecuteBulkInsert());

                // The document's only translation id is reached through the paragraph link made
                // above.
                Assert.Equal(new List<int> { translationId }, db.GetTranslationIdsForDocument(doc, DocumentTree.Document, false));
                Dictionary<string, Dictionary<Enum, object>> paragraphs = db.GetParagraphsForBook(doc);
                Assert.Equal("Body", paragraphs["p-1"][SFParagraphAttribute.StyleName]);
                Dictionary<int, string> spans;
                Dictionary<int, List<int>> translationIds;
                // Spans are read by language short name and keyed by span id, so the text written
                // with "de" is found under spanId.
                db.GetSpanTextsAndIds("de", out spans, out translationIds);
                Assert.Equal("Grüß Gott", spans[spanId]);

                // The readers find each column by the DocumentDetails name.
                Dictionary<Enum, object> details = db.GetDocumentIdsNamesAndCategorys(null, DocumentTree.Document, null, null).Single();
                Assert.Equal(doc, details[DocumentDetails.id_document]);
                Assert.Equal("Handbuch", details[DocumentDetails.name]);
                // Convert.ToInt64 lets the assertion hold whatever integer type the reader hands
                // back; a document without pictures counts 0.
                Assert.Equal(0L, Convert.ToInt64(details[DocumentDetails.pic_count]));

                // The file type filter keeps the books that hold a file of that type.
                int slides = db.CreateDocument("Folien", 1, 1, DocumentTree.Document, BookSaveState.Saved);
                Assert.True(db.AddPPTXDocument(slides, "folien.pptx", "de") > 0);
                // Only Folien holds a PPTX file, so Single() passes only if the PPTX filter leaves
                // out Handbuch.
                Assert.Equal(slides, db.GetDocumentIdsNamesAndCategorys(DocumentType.PPTX, DocumentTree.Document, null, null).Single()[DocumentDetails.id_document]);

                // Several rows: each column keeps one value.
                var values = new Dictionary<string, object>();
                // db is cast to IDatabaseConnector to call ExecuteSql; two documents exist at this
                // point, yet values ends with the single key name.
                Assert.Equal(1, ((IDatabaseConnector)db).ExecuteSql("SELECT name FROM tbl_document", new[] { 0 }, ref values));
                Assert.Equal(new[] { "name" }, values.Keys);
            }
        }

        [Fact]
        public void LanguagesAreAddedReadAndDeleted()
        {
            using (var t = new TestDatabase("sf_test_languages"))
            {
                IDatabaseCommands db = t.Db;
                Assert.True(db.AddLanguage("Deutsch", "de"));
                Assert.True(db.AddLanguage("Français", "fr"));
                Assert.Equal("fr", db.GetLanguageShort("Français"));
                Assert.Equal("Deutsch", db.GetLanguageLong("de"));
                // The LCID is set after the language exists; 1031 is the Windows LCID for German.
                Assert.True(db.UpdateLanguageLCID("de", 1031));
                Assert.Equal(1031, db.GetLanguageLCID("de"));
                // fr has no text yet, so it is not in use and may be deleted;
                // LanguageWithTextIsInUseAndNamesAreUnique covers the in-use side.
                Assert.False(db.LanguageInUse("fr"));
                Assert.True(db.DeleteLanguage("fr"));
                Assert.Equal(new List<string> { "de" }, db.GetAllLanguagesShort());
                Assert.True(db.AddFrameMakerLanguages());
                // The FrameMaker language list is expected to hold 38 entries once added.
                Assert.Equal(38, db.GetFramemakerLanguageCount());
            }
        }

        [Fact]
        public void PictureIsStoredInASetAndRead()
        {
            using (var t = new TestDatabase("sf_test_picture"))
            {
                IDatabaseCommands db = t.Db;
                db.AddDefaultCategories();
                // GetDatabaseId(true) is called before the picture is stored, as
                // LargeFileIsStoredInChunksAndRead also does before adding its file.
                db.GetDatabaseId(true);
                // The bytes are only compared back one for one, so they need not form a valid
                // image.
                byte[] png = { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3, 4 };
                int pictureId;
                int setId = db.AddPictureAndPictureSet(png, "png", "logo", 1, "CAFE0001", "uni", false, 16, 8, out pictureId);
                Assert.True(setId > 0 && pictureId > 0);

                // The CRC text given when storing is the key that finds the picture again.
                Assert.Equal(pictureId, db.GetPictureIdByCRC("CAFE0001"));
                Assert.Equal(setId, db.GetPictureSetId(pictureId));
                Assert.Equal("logo", db.GetPictureName(pictureId));
                bool unsupported;
                using (MemoryStream data = db.GetPictureData(pictureId, out unsupported))
                {
                    // The stream from GetPictureData is disposed by the using block; its bytes
                    // must equal those stored.
                    Assert.Equal(png, data.ToArray());
                }
            }
        }

        [Fact]
        public void VariableIsSavedWithValues()
        {
            using (var t = new TestDatabase("sf_test_variable"))
            {
                IDatabaseCommands db = t.Db;
                Assert.True(db.AddLanguage("Deutsch", "de"));
                var variable = new Variable("Produkt", "Name des Produkts");
                // SaveNewVariable must come before AddValuesToVariable; DoesVariableExist reports
                // a failed lookup through error, which is not asserted here.
                Assert.True(db.SaveNewVariable(variable));
                bool error;
                Assert.True(db.DoesVariableExist(variable, out error));
                // The value is tied to the language de, which is added above for that reason.
                Assert.True(db.AddValuesToVariable(variable, new List<VariableValue> { new VariableValue(variable, 0, "Zahnrad", "de") }));

                List<VariableValue> values = db.GetVariableValues(variable);
                Assert.Equal("Zahnrad", values.Single().Value);
                Assert.Equal("Produkt", db.GetAllVariables().Single().Name);
            }
        }

        [Fact]
        public void LargeFileIsStoredInChunksAndRead()
        {
            using (var t = new TestDatabase("sf_test_large_file"))
            {
                IDatabaseCommands db = t.Db;
                db.AddDefaultCategories();
                db.GetDatabaseId(true);
                // The chunk size is lowered to 1000 directly in tbl_database_settings, and
                // GetDatabaseId(true) is called again after the update so the new size is in
                // effect before the file is written.
                TestDatabase.Execute(t.Name, "UPDATE tbl_database_settings SET large_file_chunk_size = 1000");
                db.GetDatabaseId(true);
                int doc = db.CreateDocument("Groß", 1, 1, DocumentTree.Document, BookSaveState.Saved);
                int docx = db.AddDOCXDocument(doc, "gross.docx", "de");
                // 4500 bytes at a chunk size of 1000 make four full chunks and a last one of 500;
                // since 1000 is not a multiple of 251, each chunk starts on a different byte
                // value, so chunks read back in the wrong order would fail the comparison.
                byte[] content = Enumerable.Range(0, 4500).Select(i => (byte)(i % 251)).ToArray();

                Assert.True(db.UpdateOfficeDocumentContent(OfficeDocumentType.DOCX, docx, new MemoryStream(content)));
                var read = new MemoryStream();
                Assert.True(db.GetOfficeDocumentContent(OfficeDocumentType.DOCX, docx, read));
                Assert.Equal(content, read.ToArray());
            }
        }

        [Fact]
        public void DocumentVariableSelectionIsKeptInTheDefaultValueSet()
        {
            using (var t = new TestDatabase("sf_test_value_set"))
            {
                IDatabaseCommands db = t.Db;
                db.AddDefaultCategories();
                Assert.True(db.AddLanguage("Deutsch", "de"));
                int doc = db.CreateDocument("Katalog", 1, 1, DocumentTree.Document, BookSaveState.Saved);
                var variable = new Variable("Farbe", string.Empty);
                Assert.True(db.SaveNewVariable(variable));
                Assert.True(db.AddValuesToVariable(variable, new List<VariableValue> { new VariableValue(variable, 0, "rot", "de"), new VariableValue(variable, 0, "blau", "de") }));
                // Values are re-read from the database, so the selected value is the stored one
                // rather than the unsaved object built above.
                variable.Values = db.GetVariableValues(variable);
                variable.SelectedValue = variable.Values.Single(v => v.Value == "blau");

                // The default value set is built from the document's stored set id, filled with
                // the selection, then synchronized to the database.
                DocumentVariableValueSet set = VariableHelper.BuildDocumentDefaultValueSet(doc, db.GetDocumentDefaultVariableValueSetId(doc));
                VariableHelper.StoreVariableSelectionInSet(new List<Variable> { variable }, set);
                Assert.True(VariableHelper.SynchronizeVariableValueSetWithDB(set));

                // A fresh Variable with no selection shows that blau comes back from the stored
                // set, not from the object saved earlier.
                var reread = new Variable("Farbe", null) { Values = db.GetVariableValues(variable) };
                Assert.True(VariableHelper.SelectValueFromSet(reread, db.GetDocumentDefaultVariableValueSet(doc)));
                Assert.Equal("blau", reread.SelectedValue.Value);
            }
        }

        [Fact]
        public void ExistingDatabaseIsNotCreatedAgain()
        {
            using (var t = new TestDatabase("sf_test_exists"))
            {
                // CreateDatabase returns false for a name that already exists, and the unchanged
                // version shows the existing database was left as it was.
                Assert.False(t.Db.CreateDatabase(t.Name, TestDatabase.User, TestDatabase.Password, TestDatabase.Server, TestDatabase.Port));
                Assert.Equal(100088, t.Db.CheckDatabaseVersion());
            }
        }

        [Fact]
        public void LanguageWithTextIsInUseAndNamesAreUnique()
        {
            using (var t = new TestDatabase("sf_test_language_rules"))
            {
                IDatabaseCommands db = t.Db;
                Assert.True(db.AddLanguage("English", "en"));
                // A second language with the same long name English is refused even though its
                // short name differs.
                Assert.False(db.AddLanguage("English", "en-GB"));
                int spanId, styleSetId, translationId = 0;
                // Adding a span in en is what puts the language in use; en-GB, refused above, has
                // none.
                Assert.True(db.AddNewSpanAndStyle("Hello", "en", 5, 1, "0000BEEF", new Dictionary<StyleAttribute, object>(), out spanId, out styleSetId, ref translationId));

                Assert.True(db.LanguageInUse("en"));
                Assert.False(db.LanguageInUse("en-GB"));
            }
        }
    }
}
