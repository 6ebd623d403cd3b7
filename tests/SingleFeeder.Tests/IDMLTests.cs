/*
 * Builds minimal IDML packages in the temp folder with DotNetZip and runs them through
 * IDMLContainer: import to XAML, storage in a test database, reload by id, export in German and
 * saving. Package writes a designmap that names one story, plus that story wrapped in StoryFormat.
 * Prepare adds German with its LCID and sets the database id before any container uses the
 * database. XLIFFTests.Paragraphs reads the XAML into tagged span lists, and XLIFFTests.Translated
 * swaps span texts through the German table. The second test stores a package whose paragraph
 * keeps its id but has no character ranges, and expects the export to throw IDMLException.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Ionic.Zip;
using Xunit;

namespace SingleFeeder.Tests
{
    /// <summary>
    /// IDML import, storage and export in a language through IDMLContainer, as IDMLMainInterface
    /// and the Editor call it. As for XLIFF, the Telerik document and the validator between them
    /// need WPF: the test reads the container's XAML and gives the translated spans.
    /// </summary>
    public class IDMLTests
    {
        /// <summary>
        /// The designmap lists the package's stories; its single entry points at the story file
        /// that Package writes.
        /// </summary>
        const string DesignMap = @"<?xml version=""1.0"" encoding=""UTF-8"" standalone=""yes""?>
<Document xmlns:idPkg=""http://ns.adobe.com/AdobeInDesign/idml/1.0/packaging"" DOMVersion=""8.0"" Self=""d"">
 <idPkg:Story src=""Stories/Story_u10.xml"" />
</Document>";

        /// <summary>
        /// Format string whose {0} receives the paragraph ranges of the story; the story's Self
        /// value u10 is also in the story's file name.
        /// </summary>
        const string StoryFormat = @"<?xml version=""1.0"" encoding=""UTF-8"" standalone=""yes""?>
<idPkg:Story xmlns:idPkg=""http://ns.adobe.com/AdobeInDesign/idml/1.0/packaging"" DOMVersion=""8.0"">
 <Story Self=""u10"">{0}</Story>
</idPkg:Story>";

        /// <summary>
        /// Two Body paragraphs, all runs tagged English: USA. The first has a plain run and a run
        /// in the Bold character style; the second has one plain run.
        /// </summary>
        const string Story = @"
  <ParagraphStyleRange AppliedParagraphStyle=""ParagraphStyle/Body"">
   <CharacterStyleRange AppliedCharacterStyle=""CharacterStyle/$ID/[No character style]"" AppliedLanguage=""$ID/English: USA""><Content>Press </Content></CharacterStyleRange>
   <CharacterStyleRange AppliedCharacterStyle=""CharacterStyle/Bold"" AppliedLanguage=""$ID/English: USA""><Content>Start</Content></CharacterStyleRange>
  </ParagraphStyleRange>
  <ParagraphStyleRange AppliedParagraphStyle=""ParagraphStyle/Body"">
   <CharacterStyleRange AppliedCharacterStyle=""CharacterStyle/$ID/[No character style]"" AppliedLanguage=""$ID/English: USA""><Content>Second paragraph</Content></CharacterStyleRange>
  </ParagraphStyleRange>";

        /// <summary>
        /// Keys are the exact source span texts, trailing space included; "Start" maps to itself,
        /// so the bold run keeps its text.
        /// </summary>
        static readonly Dictionary<string, string> German = new Dictionary<string, string>
        {
            { "Press ", "Drücken Sie " }, { "Start", "Start" }, { "Second paragraph", "Zweiter Absatz" },
        };

        /// <summary>
        /// Writes the package under the given name in the temp folder and returns its full path;
        /// both tests use sf_test.idml.
        /// </summary>
        static string Package(string name, string story)
        {
            string path = Path.Combine(Path.GetTempPath(), name);
            using (var package = new ZipFile())
            {
                package.AddEntry("designmap.xml", DesignMap, Encoding.UTF8);
                package.AddEntry("Stories/Story_u10.xml", string.Format(StoryFormat, story), Encoding.UTF8);
                package.Save(path);
            }
            return path;
        }

        static IDatabaseCommands Prepare(TestDatabase t)
        {
            // With && the LCID update runs only after the language was added, and both steps must
            // succeed.
            Assert.True(t.Db.AddLanguage("Deutsch", "de") && t.Db.UpdateLanguageLCID("de", 1031));
            t.Db.GetDatabaseId(true); // as the program after connecting: the large-file commands need it
            return t.Db;
        }

        [Fact]
        public void ImportedIDMLIsStoredReadBackAndExportedInASecondLanguage()
        {
            // The export goes next to the input, as sf_test.de.idml.
            string path = Package("sf_test.idml", Story), exportPath = Path.ChangeExtension(path, ".de.idml");
            using (var t = new TestDatabase("sf_test_idml"))
            {
                IDatabaseCommands db = Prepare(t);
                var imported = new IDMLContainer(path);
                var paragraphs = XLIFFTests.Paragraphs(imported.GetInnerXaml());
                // The spans of each paragraph are joined with '|': the two runs of the first
                // paragraph stay separate spans.
                Assert.Equal(new[] { "Press |Start", "Second paragraph" }, paragraphs.Values.Select(spans => string.Join("|", spans.Select(span => span.Text))));
                // The span from the Bold character style carries the generated style name
                // IDMLStyle1.
                Assert.Equal("IDMLStyle1", paragraphs.Values.First()[1].StyleName);
                // Only the paragraph with several ranges records character indexes ("1:2"); the
                // paragraph with one range has none.
                Assert.Equal(new[] { "1:2", null }, paragraphs.Keys.Select(tag => tag.IDMLCharacterIndexes));
                // 7 is passed as the parent document id and is read back below as
                // ParentDocumentId.
                imported.CreateInDB(7, "en", db);

                // as the Editor opens the stored document
                var stored = new IDMLContainer(imported.IDMLDocumentId, db);
                // The container reloaded by id gives back the original path, language and parent
                // id.
                Assert.Equal(new object[] { path, "en", 7 }, new object[] { stored.Filename, stored.OriginalLanguageShort, stored.ParentDocumentId });
                // The translated spans are written back into the package for language de.
                stored.Export(XLIFFTests.Translated(paragraphs, German), "de", db);
                stored.SaveAs(exportPath);
                Assert.False(stored.ExportError);

                var story = new XmlDocument();
                using (var package = ZipFile.Read(exportPath))
                using (var entry = package["Stories/Story_u10.xml"].OpenReader())
                    story.Load(entry);
                // Every CharacterStyleRange of the saved story, in document order, across both
                // paragraphs.
                var ranges = story.SelectNodes("//CharacterStyleRange").OfType<XmlElement>().ToList();
                Assert.Equal(new[] { "Drücken Sie ", "Start", "Zweiter Absatz" }, ranges.Select(range => range.InnerText));
                // The bold range keeps its original InDesign character style, not the editor's
                // name IDMLStyle1.
                Assert.Equal("CharacterStyle/Bold", ranges[1].GetAttribute("AppliedCharacterStyle"));
                // Every range's AppliedLanguage is rewritten for de; none is left as English: USA.
                Assert.All(ranges, range => Assert.Equal("$ID/de_DE_2006", range.GetAttribute("AppliedLanguage")));
            }
        }

        [Fact]
        public void StoredPackageWhoseParagraphLostItsRangesGivesIDMLException()
        {
            using (var t = new TestDatabase("sf_test_idml_damaged"))
            {
                IDatabaseCommands db = Prepare(t);
                // The paragraphs come from the intact package, so the translation has spans for
                // ranges that the damaged package lacks.
                var paragraphs = XLIFFTests.Paragraphs(new IDMLContainer(Package("sf_test.idml", Story)).GetInnerXaml());
                // the first paragraph kept its id and lost its character ranges
                string damaged = Package("sf_test_damaged.idml", @"<ParagraphStyleRange AppliedParagraphStyle=""ParagraphStyle/Body"" xml:SFId=""1"" />");
                // The damaged package is registered and its bytes are stored directly, without an
                // import, so the stored content does not match the spans.
                int idmlDocumentId = db.AddIDMLDocument(7, damaged, "en");
                using (var content = File.OpenRead(damaged))
                    Assert.True(db.UpdateIDMLDocumentContent(idmlDocumentId, content));

                var stored = new IDMLContainer(idmlDocumentId, db);
                // The export must throw, and the message must be the corrupted-document text.
                var exception = Assert.Throws<IDMLException>(() => stored.Export(XLIFFTests.Translated(paragraphs, German), "de", db));
                Assert.Equal(XamlInterfaceResources.msg_CorruptedDocument, exception.Message);
            }
        }
    }
}
