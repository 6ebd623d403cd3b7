using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace SingleFeeder.Tests
{
    /// <summary>
    /// XLIFF import, storage and export in a language through XLIFFContainer, as XLIFFMainInterface
    /// and the Editor call it. The steps between need WPF and the Telerik document (ConvertXaml,
    /// XamlValidator.ValidateXamlAndGetSpans, the message box): the test reads the container's XAML
    /// and gives the translated spans of its paragraphs.
    /// </summary>
    public class XLIFFTests
    {
        const string Xliff = @"<?xml version=""1.0"" encoding=""utf-8""?>
<xliff version=""1.2"" xmlns=""urn:oasis:names:tc:xliff:document:1.2"">
 <file original=""start.html"" source-language=""en"" datatype=""html"">
  <body>
   <trans-unit id=""title""><source>Welcome&amp;nbsp;home</source></trans-unit>
   <trans-unit id=""button""><source>Press <bpt id=""1"">&lt;b&gt;</bpt>Start<ept id=""1"">&lt;/b&gt;</ept> now</source></trans-unit>
  </body>
 </file>
</xliff>";

        static readonly Dictionary<string, string> German = new Dictionary<string, string>
        {
            { "Welcome\u00A0home", "Willkommen\u00A0daheim" }, { "Press", "Drücken Sie" }, { "Start", "Start" }, { "now", "jetzt" },
        };

        internal static string WriteFile(string name, string content)
        {
            string path = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>The paragraphs of a container's XAML with their spans, read by SFParagraph and SFSpan.</summary>
        internal static Dictionary<SFParagraphTag, List<SFSpan>> Paragraphs(string innerXaml)
        {
            var xaml = new XmlDocument();
            xaml.LoadXml("<t:Section xmlns:t=\"t\">" + innerXaml + "</t:Section>");
            return xaml.DocumentElement.ChildNodes.OfType<XmlElement>().ToDictionary(paragraph => new SFParagraph(paragraph).Tag,
                paragraph => paragraph.ChildNodes.OfType<XmlElement>().Select(span => new SFSpan(span)).ToList());
        }

        /// <summary>What the validator gives for the export language: each paragraph's spans translated.</summary>
        internal static Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>> Translated(Dictionary<SFParagraphTag, List<SFSpan>> paragraphs, Dictionary<string, string> translations)
        {
            return paragraphs.ToDictionary(pair => pair.Key, pair => new List<KeyValuePair<int, List<SFSpan>>> { new KeyValuePair<int, List<SFSpan>>(0,
                pair.Value.Select(span => new SFSpan { Text = translations[span.Text], StyleName = span.StyleName }).ToList()) });
        }

        [Fact]
        public void ImportedXLIFFIsStoredAndExportedInASecondLanguage()
        {
            string path = WriteFile("sf_test.xlf", Xliff), exportPath = Path.ChangeExtension(path, ".de.xlf");
            using (var t = new TestDatabase("sf_test_xliff"))
            {
                IDatabaseCommands db = t.Db;
                Assert.True(db.AddLanguage("Deutsch", "de") && db.UpdateLanguageLCID("de", 1031));
                db.GetDatabaseId(true); // as the program after connecting: the large-file commands need it

                var imported = new XLIFFContainer(path);
                var paragraphs = Paragraphs(imported.GetInnerXaml());
                Assert.Equal(new[] { "Welcome\u00A0home", "Press", "Start", "now" }, paragraphs.Values.Select(spans => spans.Single().Text));
                Assert.Equal(new[] { "title", "button", "button", "button" }, paragraphs.Keys.Select(tag => tag.XLIFFUnitId));
                // the main window's Save As keeps the imported file with the tab's new book
                db.AddDefaultCategories();
                int book = db.CreateDocument("Start", 1, 1, DocumentTree.Document, BookSaveState.Saved);
                Assert.True(new sfEditor_.Assist.tabObject(book, "Start", false, DocumentTree.Document) { SpecialTypeObject = imported }.StoreImportedFile("en", db));

                // the book's node as the main window's tree reads it, then the stored document as the Editor opens it
                DocumentNode node = DocumentNode.NewList(db.GetDocumentIdsNamesAndCategorys(null, DocumentTree.Document, null, null), DocumentTree.Document).Single();
                var stored = new XLIFFContainer(node.XLIFFDocumentId, book);
                Assert.Equal(path, stored.Filename);
                Assert.Equal("en", stored.OriginalLanguageShort);
                stored.SetExportLanguage("de", db.GetLanguageLCID("de"));
                stored.Export(Translated(paragraphs, German));
                stored.SaveAs(exportPath);

                string exported = File.ReadAllText(exportPath);
                Assert.Contains(@"<file original=""start.html"" source-language=""en"" datatype=""html"" target-language=""de-DE"">", exported);
                Assert.Contains("<source>Welcome&amp;nbsp;home</source><target>Willkommen&amp;nbsp;daheim</target>", exported);
                Assert.Contains(@"<source>Press <bpt id=""1"">&lt;b&gt;</bpt>Start<ept id=""1"">&lt;/b&gt;</ept> now</source>"
                    + @"<target>Drücken Sie <bpt id=""1"">&lt;b&gt;</bpt>Start<ept id=""1"">&lt;/b&gt;</ept> jetzt</target>", exported);
                Assert.DoesNotContain("SF", exported);
                Assert.True(stored.IsDirty);
            }
        }

        [Theory]
        [InlineData(0)]
        [InlineData(9999)]
        public void ExportLanguageWithoutLocaleKeepsTheShortCodeThatAsksTheUser(int lcid)
        {
            var container = new XLIFFContainer(WriteFile("sf_test_locale.xlf", Xliff));
            container.SetExportLanguage("xx", lcid);
            // XLIFFMainInterface.ApplyLCID asks with this message when the code is the short one
            Assert.Equal("xx", container.ExportLanguageCode);
            Assert.Contains("xx", string.Format(XamlInterfaceResources.msg_XLIFFMissingExportLocale_Format, container.ExportLanguageCode));
        }

        [Theory]
        [InlineData(0, "msg_CorruptedDocument")]
        [InlineData(151, "msg_XLIFFTransUnitIdTooLarge_Format 150")]
        public void UnitWithoutUsableIdStopsTheImport(int idLength, string message)
        {
            string path = WriteFile("sf_test_id.xlf", Xliff.Replace(@"id=""title""", @"id=""" + new string('u', idLength) + @""""));
            Assert.Equal(message, Assert.Throws<XLIFFException>(() => new XLIFFContainer(path)).Message);
        }
    }
}
