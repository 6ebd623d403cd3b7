using System.ComponentModel;
using System.IO;
using Telerik.Windows.Documents.Model;
using Xunit;

namespace SingleFeeder.Tests
{
    /// <summary>
    /// The editor's save of a document with its translation units and its opening of a stored
    /// document in a language, through XamlValidator as the editor's background workers call it
    /// (the Editor itself is WPF: its saves and loads run on Windows only).
    /// </summary>
    public class EditorDocumentTests
    {
        private const string Xaml = "<t:RadDocument xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:t=\"clr-namespace:Telerik.Windows.Documents.Model;assembly=Telerik.Windows.Documents\" version=\"1.2\"><t:Section><t:Paragraph><t:Span Text=\"Der Motor läuft.\" /></t:Paragraph></t:Section></t:RadDocument>";

        [Fact]
        public void ParagraphTagKeepsStyleNameAndGlobalUniqueWithSpacesAndPunctuation()
        {
            // as the editor writes the tag into the document's XAML and reads it back
            var tag = new SFParagraphTag { LatentStyleName = "Heading 1", DisplayStyleName = "Heading 1", MIFXRefFormatName = "See.Page" };
            tag.GlobalUnique = "7_See.Page_u 1";
            var back = new SFParagraphTag(tag.ToString());
            Assert.Equal(new[] { "Heading 1", "7_See.Page_u 1", "See.Page" }, new[] { back.LatentStyleName, back.GlobalUnique, back.MIFXRefFormatName });
        }

        [Fact]
        public void SavedDocumentOpensWithItsSentenceInTheBaseLanguageAndAsNotFoundInAnother()
        {
            using (var t = new TestDatabase("sf_test_editor_document"))
            {
                IDatabaseCommands db = t.Db;
                db.AddDefaultCategories();
                db.AddLanguage("Deutsch", "de");
                db.AddLanguage("English", "en");
                db.SetAsBaseLanguage("de");
                SFSpan.SetDatabaseDelegates(db.GetSpansAndStylesSingle, db.GetBaseLanguageShort, db.GetBaseLanguageLong);
                int doc = db.CreateDocument("Handbuch", 1, 1, DocumentTree.Document, BookSaveState.Saved);

                // Editor.bgwWriteDocumentInDb_DoWork
                string stored = new XamlValidator(Xaml, doc, DocumentTree.Document).WriteDocumentInDb("de", Wrapper(), false);
                Assert.DoesNotContain("Motor", stored);
                Assert.Single(db.GetTranslationIdsForDocument(doc, DocumentTree.Document, false));
                // the state the DOCX, PPTX and MIF exports of the editor ask for
                Assert.Equal(2, XamlValidator.GetBookSaveStatus(doc));

                // Editor.bgwValidateXAML_DoWork, then displayXamlAndSaveBookId_RunWorkerCompleted reads the stream.
                Assert.Contains("Text=\"Der Motor läuft.\"", Open(stored, doc, "de", out bool errorDe));
                Assert.Contains("Tag=\"NotFoundId:", Open(stored, doc, "en", out bool errorEn));
                Assert.False(errorDe || errorEn);
            }
        }

        /// <summary>
        /// A document shown in a language that lacks one of its translation units (a not-found span)
        /// is read-only in the editor (IsReadOnlyDocumentUpdate), which then refuses to save it.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DocumentWithANotFoundSpanIsReadOnly(bool notFound)
        {
            var paragraph = new Paragraph();
            paragraph.Inlines.Add(new Span("Der Motor läuft.") { Tag = (notFound ? new SFSpanTag(1) : new SFSpanTag(1, 1, 1, 1)).ToString() });
            var section = new Section();
            section.Blocks.Add(paragraph);
            var document = new RadDocument();
            document.Sections.Add(section);

            Assert.Equal(notFound, XamlValidator.doesDocumentContainNotFounds(document));
        }

        private static string Open(string stored, int doc, string language, out bool error)
        {
            var validator = new XamlValidator(stored, doc, DocumentTree.Document);
            validator.validateXAMLAsync(language, Wrapper(), out error);
            using (var reader = new StreamReader(validator.GetXamlStream()))
            {
                return reader.ReadToEnd();
            }
        }

        private static BackgroundWorkerWrapper Wrapper()
        {
            return new BackgroundWorkerWrapper { BackgroundWorker = new BackgroundWorker { WorkerReportsProgress = true } };
        }
    }
}
