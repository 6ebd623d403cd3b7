/*
 * Stores documents directly through IDatabaseCommands in a fresh test database and checks how
 * related rows follow them. The helper StoreDocument writes one document together with a
 * paragraph, a German translation unit and a style that names a variable, then links them in one
 * bulk insert. The tests cover renaming and lookups per tree, copying relations to a module,
 * deleting a document and what survives it, external, DOCX and PDF files, variants, and DOCX
 * comment timestamps. Category 1 comes from AddDefaultCategories, which each test runs before
 * creating a document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace SingleFeeder.Tests
{
    /// <summary>Documents, their relations, variants, external and PDF documents through IDatabaseCommands, against MariaDB.</summary>
    public class DocumentDatabaseTests
    {
        /// <summary>A document with one paragraph that holds one German translation unit (named variable in its style).</summary>
        internal static int StoreDocument(IDatabaseCommands db, string name, string text, out int translationId)
        {
            // Created in category 1 of the Document tree, already marked saved.
            int doc = db.CreateDocument(name, 1, 1, DocumentTree.Document, BookSaveState.Saved);
            int spanId, styleSetId;
            // Passed by ref and filled by AddNewSpanAndStyle with the new translation unit's id.
            translationId = 0;
            var styles = new Dictionary<StyleAttribute, object> { { StyleAttribute.variable_name, "Produkt" } };
            // The word count is the number of space-separated parts, 2 for "Grüß Gott"; the fourth
            // argument ends with the document id, so each stored document gets a distinct value
            // there.
            Assert.True(db.AddNewSpanAndStyle(text, "de", text.Length, text.Split(' ').Length, "C0FFEE" + doc, styles, out spanId, out styleSetId, ref translationId));
            // The paragraph key is the tree's prefix for this document plus "p1"; for a module
            // this gives "M_<id>_p1", as the other test asserts.
            string unique = SimpleHelper.GetParagraphGlobalUniquePrefix(doc, DocumentTree.Document) + "p1";
            db.PrepareInsertParagraph(unique, new Dictionary<Enum, object> { { SFParagraphAttribute.StyleName, "Body" } });
            // The paragraph row must exist before the links below refer to its key, hence its own
            // bulk insert first.
            Assert.True(db.ExecuteParagraphBulkInsert());
            db.PrepareAddParagraphToDocument(db.GetPrepareCommandOption(1, 1), doc, 1, unique);
            db.PrepareAddTranslationToParagraph(db.GetPrepareCommandOption(1, 1), unique, 1, translationId);
            // Both links, paragraph to document at position 1 and translation to paragraph at
            // position 1, are written by this single execute.
            Assert.True(db.ExecuteBulkInsert());
            return doc;
        }

        [Fact]
        public void DocumentIsRenamedCopiedAndDeletedWithItsParagraphs()
        {
            using (var t = new TestDatabase("sf_test_document_life"))
            {
                IDatabaseCommands db = t.Db;
                db.AddDefaultCategories();
                Assert.True(db.AddLanguage("Deutsch", "de"));
                db.GetDatabaseId(true);
                int translationId;
                int doc = StoreDocument(db, "Handbuch", "Grüß Gott", out translationId);
                // The variable's name matches the variable_name style stored with the span, which
                // is how the document gets exactly one variable id below.
                Assert.True(db.SaveNewVariable(new Variable("Produkt", string.Empty)));
                Assert.True(db.UpdateDocumentXml(doc, "<t:RadDocument />"));
                Assert.Equal(1, db.AddDesign("d1", "<Design />", null));
                Assert.Equal(1, db.AddDesignToDocument("d1", doc));

                // Single also proves that only one document exists at this point.
                Dictionary<Enum, object> details = db.GetDocumentDetails().Single();
                Assert.Equal("Handbuch", details[DocumentDetails.name]);
                Assert.Equal(1, db.GetDocumentCategoryId(doc));
                Assert.Equal("<t:RadDocument />", db.GetDocumentXml(doc));
                Assert.Single(db.GetVariableIdsByDocument(doc));

                // DocumentNode renames where GetDocumentId finds no document of that name (DocumentNodeTests)
                Assert.True(db.UpdateDocumentName(doc, "Manual"));
                Assert.Equal(doc, db.GetDocumentId("Manual", 1, DocumentTree.Document));
                // Lookups are per tree: the same name in the Module tree finds nothing.
                Assert.Equal(-1, db.GetDocumentId("Manual", 1, DocumentTree.Module));
                Assert.Equal(-1, db.GetDocumentId("Handbuch", 1, DocumentTree.Document));

                // A module may take the name Manual because names are checked only within a tree.
                int module = db.CreateDocument("Manual", 1, 1, DocumentTree.Module, BookSaveState.Saved);
                Assert.True(db.CopyRelationsOfDocument(doc, DocumentTree.Document, module, DocumentTree.Module));
                Assert.Equal(new List<int> { translationId }, db.GetTranslationIdsForDocument(module, DocumentTree.Module, false));
                // The copied paragraph is re-keyed with the module's prefix, while the translation
                // unit itself is shared.
                Assert.Equal("M_" + module + "_p1", db.GetParagraphsForBook(module).Keys.Single());

                // Deleting the document drops its design link and its own paragraphs, but the
                // module's copied paragraph and its name stay.
                Assert.True(db.DeleteDocument(doc));
                Assert.False(db.GetDocumentIdExists(doc));
                Assert.Null(db.GetDesignIdByDocument(doc));
                Assert.Equal(new HashSet<string> { "M_" + module + "_p1" }, db.GetParagraphUniques());
                Assert.Equal(new List<string> { "Manual" }, db.GetDocumentNames());
            }
        }

        [Fact]
        public void ExternalAndPdfDocumentsAreStoredReadRenamedMovedAndDeleted()
        {
            using (var t = new TestDatabase("sf_test_external"))
            {
                IDatabaseCommands db = t.Db;
                db.AddDefaultCategories();
                db.GetDatabaseId(true);
                string file = Path.Combine(Path.GetTempPath(), "sf-spec.pdf");
                // Five bytes are written; the last one is changed later so the read-back can show
                // the update took effect.
                File.WriteAllBytes(file, new byte[] { 0x25, 0x50, 0x44, 0x46, 1 });
                int external = db.AddExternalDocument(file, 1);
                // The external document is found by its file name alone, without the folder.
                Assert.Equal(external, db.GetExternalDocumentId("sf-spec.pdf"));
                Assert.Equal(new byte[] { 0x25, 0x50, 0x44, 0x46, 1 }, db.GetExternalDocumentData(external).ToArray());

                // The update methods for external and PDF documents report success as 0 here.
                Assert.Equal(0, db.UpdateExternalDocumentName(external, "Spezifikation.pdf"));
                Assert.Equal("Spezifikation.pdf", db.GetExternalDocumentName(external));
                int archive = db.AddCategory("Archiv", 1, 0);
                Assert.Equal(0, db.UpdateExternalDocumentCategory(archive, 1));
                // The category is read back from the only external node, so the move hit that
                // document.
                Assert.Equal(archive, db.GetAllExternalDocumentNodes().Single()[TblExternesDocumentColumn.category_id]);
                Assert.Equal(0, db.DeleteExternalDocument("Spezifikation.pdf"));
                Assert.Empty(db.GetAllExternalDocumentDetails());

                int doc = db.CreateDocument("Katalog", 1, 1, DocumentTree.Document, BookSaveState.Saved);
                // A DOCX is attached to the document and listed among its external ids.
                int docx = db.AddDOCXDocument(doc, "katalog.docx", "de");
                Assert.Equal(new List<int> { docx }, db.GetExternalDocumentIdsByDocument(doc));
                Assert.True(db.AddPdfDocument(file, doc) > 0);
                File.WriteAllBytes(file, new byte[] { 0x25, 0x50, 0x44, 0x46, 2 });
                // The PDF data is re-read from the rewritten file, so the stored bytes now end in
                // 2.
                Assert.Equal(0, db.UpdatePdfDocumentData(file, doc));
                Assert.Equal(new byte[] { 0x25, 0x50, 0x44, 0x46, 2 }, db.GetPdfDocumentData(doc).ToArray());

                // the document goes with its DOCX and its PDF
                Assert.True(db.DeleteDocument(doc));
                Assert.Equal(-1, db.GetDOCXDocumentId(doc));
                Assert.Null(db.GetPdfDocumentData(doc));
                File.Delete(file);
            }
        }

        [Fact]
        public void DOCXVariantIsAddedOnlyWhenAskedAndCommentTimestampsAreKept()
        {
            using (var t = new TestDatabase("sf_test_variants"))
            {
                IDatabaseCommands db = t.Db;
                db.AddDefaultCategories();
                int docx = db.AddDOCXDocument(db.CreateDocument("Katalog", 1, 1, DocumentTree.Document, BookSaveState.Saved), "katalog.docx", "de");

                // With adding off, an unknown variant gives -1 and nothing is created.
                Assert.Equal(-1, db.FindOrAddVariant("Export", false));
                int variant = db.FindOrAddVariant("Export", true);
                Assert.True(variant > 0);
                // Once created, the same name is found again with adding off and gives the same
                // id.
                Assert.Equal(variant, db.FindOrAddVariant("Export", false));
                // GetVariants is keyed by variant id.
                Assert.Equal("Export", db.GetVariants()[variant]);

                // null marks a document whose timestamps were never stored (DOCXContainer adds them then)
                Assert.Null(db.GetDOCXDocumentAllCommentTimestamps(docx));
                Assert.True(db.SetDOCXDocumentCommentTimestamps(docx, "637000000000000000,637000000000000001"));
                // The comma-separated timestamps are read back exactly as they were stored.
                Assert.Equal("637000000000000000,637000000000000001", db.GetDOCXDocumentAllCommentTimestamps(docx));
            }
        }
    }
}
