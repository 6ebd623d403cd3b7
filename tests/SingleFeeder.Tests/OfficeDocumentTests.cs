/*
 * Builds small DOCX and PPTX files with the Open XML SDK and runs them through the program's
 * Office classes. The tests cover refused DOCX imports, custom document properties read and
 * written as variable values, variant comments stored with a DOCX document, conversion of DOCX
 * styles to the editor's stylesheet, and a PPTX round trip through the database and the XAML
 * validator. WriteDocx and WritePptx create each file under a random name in the temp folder, so
 * no two tests share a file. NewVariable builds variables with numbered German values. Tests that
 * use the database run inside a TestDatabase and first add languages and the database id, as the
 * program does after connecting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.CustomProperties;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.VariantTypes;
using DocumentFormat.OpenXml.Wordprocessing;
using Telerik.Windows.Documents.FormatProviders.Xaml;
using Xunit;
using A = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;

namespace SingleFeeder.Tests
{
    /// <summary>
    /// DOCX and PPTX through the program's Office classes. The steps that build the Telerik
    /// document, the DOCX picture handler (a WPF window) and the dialogs run on Windows only (README).
    /// </summary>
    public class OfficeDocumentTests
    {
        /// <summary>
        /// Gives a new random name under the temp folder on each call; only the caller creates the
        /// file.
        /// </summary>
        static string TempFile(string extension) => Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);

        /// <summary>
        /// The styles Normal (the default) and "heading 1" (bold, dark red, underlined, linked to its
        /// character style), a heading, a paragraph whose bold run "red" two comments "Variant A"
        /// mark, and the custom property sf_Product = Feeder.
        /// </summary>
        static string WriteDocx(bool trackRevisions = false)
        {
            string path = TempFile(".docx");
            using (var doc = WordprocessingDocument.Create(path, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                var main = doc.AddMainDocumentPart();
                // With trackRevisions the settings part holds TrackRevisions, which the import
                // refuses.
                main.AddNewPart<DocumentSettingsPart>().Settings = trackRevisions ? new Settings(new TrackRevisions()) : new Settings();
                // A default font size of 22 half-points (11 pt); Normal is the default paragraph
                // style; Heading1 is based on Normal and linked to the character style
                // Heading1Char, which links back to it.
                main.AddNewPart<StyleDefinitionsPart>().Styles = new Styles(
                    new DocDefaults(new RunPropertiesDefault(new RunPropertiesBaseStyle(new FontSize { Val = "22" }))),
                    new Style(new StyleName { Val = "Normal" }) { Type = StyleValues.Paragraph, StyleId = "Normal", Default = true },
                    new Style(new StyleName { Val = "heading 1" }, new BasedOn { Val = "Normal" }, new LinkedStyle { Val = "Heading1Char" }, new StyleRunProperties(new Bold(), new Color { Val = "C00000" }, new Underline { Val = UnderlineValues.Single }))
                    { Type = StyleValues.Paragraph, StyleId = "Heading1" },
                    new Style(new StyleName { Val = "Heading 1 Char" }, new LinkedStyle { Val = "Heading1" }) { Type = StyleValues.Character, StyleId = "Heading1Char" });
                // A local function, because an Open XML element can have only one parent: the
                // major and minor font lists each need their own new elements.
                OpenXmlElement[] Fonts() => new OpenXmlElement[] { new A.LatinFont { Typeface = "Calibri" }, new A.EastAsianFont { Typeface = "" }, new A.ComplexScriptFont { Typeface = "" } };
                main.AddNewPart<ThemePart>().Theme = new A.Theme(new A.ThemeElements(new A.FontScheme(new A.MajorFont(Fonts()), new A.MinorFont(Fonts())) { Name = "Office" }));
                // Both comments carry the same text, Variant A, and differ only in their id.
                Comment NewComment(string id) => new Comment(new Paragraph(new Run(new Text("Variant A")))) { Id = id, Author = "Editor", Initials = "ED", Date = DateTime.Now };
                main.AddNewPart<WordprocessingCommentsPart>().Comments = new Comments(NewComment("0"), NewComment("1"));
                // Comment ranges 0 and 1 both enclose only the bold run "red", and each comment
                // has its own reference run after the ranges.
                main.Document = new Document(new Body(
                    new Paragraph(new ParagraphProperties(new ParagraphStyleId { Val = "Heading1" }), new Run(new Text("Introduction"))),
                    new Paragraph(new Run(new Text("Press the ") { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve }),
                        new CommentRangeStart { Id = "0" }, new CommentRangeStart { Id = "1" },
                        new Run(new RunProperties(new Bold()), new Text("red")),
                        new CommentRangeEnd { Id = "0" }, new CommentRangeEnd { Id = "1" },
                        new Run(new CommentReference { Id = "0" }), new Run(new CommentReference { Id = "1" }))));
                // One custom property, sf_Product, with the string value Feeder and PropertyId 2;
                // the export test expects the next property added to get 3.
                doc.AddCustomFilePropertiesPart().Properties = new DocumentFormat.OpenXml.CustomProperties.Properties(new CustomDocumentProperty(new VTLPWSTR("Feeder"))
                {
                    FormatId = "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}", PropertyId = 2, Name = "sf_Product"
                });
            }
            return path;
        }

        /// <summary>
        /// One slide (with its layout and master) whose paragraph has the bold run "red" in the colour
        /// Accent1, which the theme's extra colour scheme makes red.
        /// </summary>
        static string WritePptx()
        {
            string path = TempFile(".pptx");
            using (var doc = PresentationDocument.Create(path, DocumentFormat.OpenXml.PresentationDocumentType.Presentation))
            {
                var presentation = doc.AddPresentationPart();
                // The slide's relationship id rId2 is used again in the slide id list and shows up
                // as PPTXSlideId in the imported XAML.
                var slide = presentation.AddNewPart<SlidePart>("rId2");
                var layout = slide.AddNewPart<SlideLayoutPart>();
                // The layout links to the new master; AddPart then gives the master a link back to
                // the layout under rId1, the id its SlideLayoutIdList uses, and the presentation
                // links the master as rId1 for the SlideMasterIdList.
                var master = layout.AddNewPart<SlideMasterPart>();
                master.AddPart(layout, "rId1");
                presentation.AddPart(master, "rId1");
                master.AddNewPart<ThemePart>().Theme = new A.Theme { Name = "Office" };
                // The presentation's theme holds one extra colour scheme, Rot, whose Accent1 is
                // FF0000; the imported style Accent1 is expected to resolve to that red.
                presentation.AddNewPart<ThemePart>().Theme = new A.Theme(new A.ThemeElements(), new A.ObjectDefaults(), new A.ExtraColorSchemeList(new A.ExtraColorScheme(
                    new A.ColorScheme(new A.Accent1Color(new A.RgbColorModelHex { Val = "FF0000" })) { Name = "Rot" }, new A.ColorMap { Accent1 = A.ColorSchemeIndexValues.Accent1 })));
                master.SlideMaster = new P.SlideMaster(new P.CommonSlideData(new P.ShapeTree()),
                    new P.SlideLayoutIdList(new P.SlideLayoutId { Id = 2147483649U, RelationshipId = "rId1" }));
                layout.SlideLayout = new P.SlideLayout(new P.CommonSlideData(new P.ShapeTree()));
                // One shape with three German runs; only the middle run is bold and filled with
                // the scheme colour Accent1.
                slide.Slide = new P.Slide(new P.CommonSlideData(new P.ShapeTree(new P.Shape(
                    new P.NonVisualShapeProperties(new P.NonVisualDrawingProperties { Id = 2U, Name = "Title" }, new P.NonVisualShapeDrawingProperties(), new P.ApplicationNonVisualDrawingProperties()),
                    new P.ShapeProperties(),
                    new P.TextBody(new A.BodyProperties(), new A.Paragraph(
                        new A.Run(new A.RunProperties { Language = "de-DE" }, new A.Text("Press the ")),
                        new A.Run(new A.RunProperties(new A.SolidFill(new A.SchemeColor { Val = A.SchemeColorValues.Accent1 })) { Language = "de-DE", Bold = true }, new A.Text("red")),
                        new A.Run(new A.RunProperties { Language = "de-DE" }, new A.Text(" button."))))))));
                presentation.Presentation = new P.Presentation(
                    new P.SlideMasterIdList(new P.SlideMasterId { Id = 2147483648U, RelationshipId = "rId1" }),
                    new P.SlideIdList(new P.SlideId { Id = 256U, RelationshipId = "rId2" }),
                    new P.SlideSize { Cx = 9144000, Cy = 6858000 }, new P.NotesSize { Cx = 6858000, Cy = 9144000 });
            }
            return path;
        }

        static Variable NewVariable(string name, params string[] values)
        {
            var variable = new Variable(name, null);
            // The values are numbered 1, 2, … in the order given, and all are in language de.
            variable.Values.AddRange(values.Select((value, i) => new VariableValue(variable, i + 1, value, "de")));
            return variable;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DamagedOrTrackedDOCXIsRefusedWithADOCXException(bool tracked)
        {
            using (new TestDatabase("sf_test_docx_refused"))
            {
                // Tracked case: a valid DOCX with revision tracking on. Otherwise only a path,
                // filled with bytes below.
                string path = tracked ? WriteDocx(trackRevisions: true) : TempFile(".docx");
                if (!tracked)
                {
                    // Seven bytes that cannot be opened as a DOCX package; they are expected to
                    // give the corrupted-file message.
                    File.WriteAllBytes(path, new byte[] { 0x50, 0x4B, 3, 4, 1, 2, 3 });
                }
                var docxInterface = new DOCXMainInterface(path, "de", new XamlFormatProvider(), BackgroundWorkerWrapper.Empty);

                // Only the first import step runs, and both kinds of refusal must come from it as
                // a DOCXException.
                var ex = Assert.Throws<DOCXException>(() => docxInterface.ImportStep1InBackgroundThread(new DOCXWarnings()));
                Assert.Equal(tracked ? SharedTextResources.DOCXContainer_msgTrackRevisions : SharedTextResources.DOCXContainer_msgFileCorrupted, ex.Message);
            }
        }

        [Fact]
        public void CustomPropertiesAreReadAsVariableValuesAndWrittenBackOnExport()
        {
            string path = WriteDocx();
            // Product has the values Feeder (1) and Loader (2); Edition has Pro (1).
            Variable product = NewVariable("Product", "Feeder", "Loader"), edition = NewVariable("Edition", "Pro");
            var variables = new List<Variable> { product, edition };

            using (var doc = WordprocessingDocument.Open(path, false))
            {
                // The document has sf_Product = Feeder, so Product gets that value selected;
                // Edition has no sf_Edition property and stays unselected.
                DOCXVariables.SelectVariableValues(variables, doc);
            }
            Assert.Equal("Feeder", product.SelectedValue.Value);
            Assert.Null(edition.SelectedValue);

            // Loader and Pro are now selected, to be written back.
            product.SelectedValue = product.Values[1];
            edition.SelectedValue = edition.Values[0];
            using (var doc = WordprocessingDocument.Open(path, true))
            {
                // sf_Product is updated in place and keeps PropertyId 2; sf_Edition is added with
                // the next id, 3.
                Assert.True(DOCXVariables.UpdateDOCXProperties(doc, variables));
            }

            using (var doc = WordprocessingDocument.Open(path, false))
            {
                var properties = doc.CustomFilePropertiesPart.Properties.Elements<CustomDocumentProperty>().ToList();
                // Each property is rendered as name, value and id, in the order of the part.
                Assert.Equal(new[] { "sf_Product:Loader:2", "sf_Edition:Pro:3" }, properties.Select(p => p.Name + ":" + p.InnerText + ":" + p.PropertyId.Value));
                DOCXVariables.SelectVariableValues(variables, doc);
            }
            // Reading the file back selects the same Loader value object, not a copy that is
            // merely equal.
            Assert.Same(product.Values[1], product.SelectedValue);
        }

        [Fact]
        public void EmptyVariableValueIsWrittenAsAStringProperty()
        {
            string path = WriteDocx();
            // A single empty value; it is selected and must still be written.
            Variable edition = NewVariable("Edition", "");
            edition.SelectedValue = edition.Values[0];
            using (var doc = WordprocessingDocument.Open(path, true))
            {
                Assert.True(DOCXVariables.UpdateDOCXProperties(doc, new List<Variable> { edition }));
            }
            using (var doc = WordprocessingDocument.Open(path, false))
            {
                // a custom property holds one value element, or Word reports the file as damaged
                var property = doc.CustomFilePropertiesPart.Properties.Elements<CustomDocumentProperty>().Single(p => p.Name == "sf_Edition");
                // The empty value comes back as an empty VTLPWSTR text.
                Assert.Equal("", property.VTLPWSTR.Text);
            }
        }

        [Fact]
        public void VariantCommentsAreLinkedTaggedStoredAndLoadedForTheDOCXDocument()
        {
            using (var t = new TestDatabase("sf_test_docx_variants"))
            {
                IDatabaseCommands db = t.Db;
                db.AddDefaultCategories();
                Assert.True(db.AddLanguage("Deutsch", "de"));
                db.GetDatabaseId(true); // as the program after connecting: the settings the large-file commands need
                // A document row and a DOCX document under it; docx is the id under which the
                // assignments and the content are stored.
                int doc = db.CreateDocument("Handbuch", 1, 1, DocumentTree.Document, BookSaveState.Saved);
                int docx = db.AddDOCXDocument(doc, "handbuch.docx", "de");
                string path = WriteDocx();
                List<DOCXVariantAssignment> assignments;

                // as DOCXContainer on import (comments, dialog) and in CreateInDB
                using (var word = WordprocessingDocument.Open(path, true))
                {
                    // The two comments share one text, so they become one assignment, as
                    // Assert.Single checks below.
                    assignments = DOCXVariantAssignment.BuildFromPart(word.MainDocumentPart.WordprocessingCommentsPart.Comments);
                    // Linking gives the assignment a database variant id; FindOrAddVariant for the
                    // same text later returns that id, so no second variant was added.
                    assignments.LinkToDatabase(true);
                    // Tagging changes the comments in the Word file itself, which is why the file
                    // is opened writable; the stored container later shows authors "SF Variant
                    // <id>" with initials V0 and V1.
                    assignments.TagComments();
                    assignments.AddToDatabaseDOCXDocument(docx);
                }
                // The content is stored only after the using block has closed the tagged file, so
                // the tags are part of what is saved.
                using (var file = File.OpenRead(path))
                {
                    Assert.True(db.UpdateOfficeDocumentContent(OfficeDocumentType.DOCX, docx, file));
                }
                DOCXVariantAssignment variant = Assert.Single(assignments);
                Assert.True(variant.DatabaseVariantId > 0);
                Assert.Equal(variant.DatabaseVariantId, db.FindOrAddVariant("Variant A", false));

                // the export container of the stored document
                var container = new DOCXContainer(docx);
                Assert.Equal(new[] { "SF Variant " + variant.DatabaseVariantId + "/V0", "SF Variant " + variant.DatabaseVariantId + "/V1" },
                    container.DOCXDocument.MainDocumentPart.WordprocessingCommentsPart.Comments.Elements<Comment>().Select(c => c.Author + "/" + c.Initials));
                DOCXVariantAssignment stored = Assert.Single(container.DocumentVariantAssignment);
                Assert.Equal("Variant A", stored.VariantText);
                Assert.Equal(variant.DatabaseVariantId, stored.DatabaseVariantId);
                // Both original comment ids stay under the one assignment.
                Assert.Equal(new[] { "0", "1" }, stored.SingleFeederCommentIds);
            }
        }

        [Fact]
        public void DOCXStylesBecomeTheEditorsStylesheetUnderTheirIds()
        {
            // as DOCXContainer converts them on import, before its paragraphs (whose runs ask the
            // picture handler, a WPF window: the import goes on on Windows only)
            using (var word = WordprocessingDocument.Open(WriteDocx(), false))
            {
                Dictionary<string, string> paragraphToCharacter;
                // paragraphToCharacter receives the links from paragraph styles to character
                // styles.
                var styles = new DOCXStyleConverter(word, null).ConvertStyleDefinitions(out paragraphToCharacter).Styles;
                // Converted styles keep the Word style id as Name and the Word style name as
                // DisplayName.
                var heading = styles.Single(style => style.Name == "Heading1");
                Assert.Equal("heading 1", heading.DisplayName);
                // BasedOn and LinkedStyle point to the converted style objects themselves.
                Assert.Same(styles.Single(style => style.Name == "Normal"), heading.BasedOn);
                Assert.Same(styles.Single(style => style.Name == "Heading1Char"), heading.LinkedStyle);
                // The Word colour C00000 becomes the ARGB value #FFC00000, with full alpha.
                Assert.Equal(new[] { "Bold", "#FFC00000" }, new[] { heading.SpanProperties.FontWeight.ToString(), heading.SpanProperties.ForeColor.ToString() });
                Assert.NotNull(heading.SpanProperties.UnderlineDecoration);
                // The 11 pt default becomes 11 × 96 / 72 = 14.666… px in NormalChar, checked
                // rounded to 14.67.
                Assert.Equal("Heading1Char", paragraphToCharacter["Heading1"]);
                // the default style's font size (11 pt) goes to its new character style
                Assert.Equal(14.67, Math.Round(styles.Single(style => style.Name == "NormalChar").SpanProperties.FontSize, 2));
            }
        }

        [Fact]
        public void DOCXWithoutThemeOrDocDefaultsStillGivesItsStyles()
        {
            // as other tools than Word often write them
            string path = TempFile(".docx");
            // Only a styles part with Normal and a body: no theme, no settings and no DocDefaults.
            using (var doc = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
            {
                var main = doc.AddMainDocumentPart();
                main.AddNewPart<StyleDefinitionsPart>().Styles = new Styles(
                    new Style(new StyleName { Val = "Normal" }) { Type = StyleValues.Paragraph, StyleId = "Normal", Default = true });
                main.Document = new Document(new Body(new Paragraph(new Run(new Text("Introduction")))));
            }
            using (var word = WordprocessingDocument.Open(path, false))
            {
                Dictionary<string, string> paragraphToCharacter;
                // The conversion must still give Normal when those parts are missing.
                var styles = new DOCXStyleConverter(word, null).ConvertStyleDefinitions(out paragraphToCharacter).Styles;
                Assert.Contains(styles, style => style.Name == "Normal");
            }
        }

        [Fact]
        public void PPTXIsImportedStoredWithItsTranslationUnitsAndItsTranslationGivenToTheExport()
        {
            using (var t = new TestDatabase("sf_test_pptx"))
            {
                IDatabaseCommands db = t.Db;
                // Languages come from ExcelTests.PrepareLanguages; both de and en are used below.
                ExcelTests.PrepareLanguages(db);
                int doc = db.CreateDocument("Folien", 1, 1, DocumentTree.Document, BookSaveState.Saved);

                // as PPTXMainInterface.ImportStep1InBackgroundThread
                var container = new PPTXContainer(WritePptx());
                // The paragraph Tag holds the slide's relationship id and a paragraph number; the
                // bold run takes its scheme colour's name, Accent1, as its style.
                Assert.Equal("<t:Paragraph Tag=\" PPTXSlideId:rId2 PPTXParagraphId:1\"><t:Span Text=\"Press the \" />"
                    + "<t:Span Text=\"red\" FontWeight=\"Bold\" StyleName=\"Accent1\" /><t:Span Text=\" button.\" /></t:Paragraph>", container.GetXaml());
                // Accent1 resolves through the extra colour scheme to red, FFFF0000 in ARGB.
                Assert.Equal("#FFFF0000", container.StylesheetTelerik.Styles.Single(style => style.Name == "Accent1").SpanProperties.ForeColor.ToString());
                Assert.True(container.CreateInDB(doc, "de"));

                // Reloading by the PPTX id gives back the owning document and the original
                // language.
                var stored = new PPTXContainer(container.PPTXDocumentId);
                Assert.Equal(new object[] { doc, "de" }, new object[] { stored.ExistingDocumentId, stored.OriginalLanguage });
                var content = new MemoryStream();
                Assert.True(db.GetOfficeDocumentContent(OfficeDocumentType.PPTX, container.PPTXDocumentId, content));
                using (var pptx = PresentationDocument.Open(content, false))
                {
                    A.Paragraph paragraph = pptx.PresentationPart.SlideParts.Single().Slide.Descendants<A.Paragraph>().Single();
                    // The stored PPTX marks its paragraph with SFParaId 1, the same number as the
                    // XAML Tag.
                    Assert.Equal("1", paragraph.GetAttributes().Single(a => a.LocalName == "SFParaId").Value);
                }

                // the editor's save of the document, whose XAML (ConvertXaml, Telerik: Windows only) the test gives
                string xaml = "<t:RadDocument xmlns:t=\"clr-namespace:Telerik.Windows.Documents.Model;assembly=Telerik.Windows.Documents\"><t:Section>"
                    + container.GetXaml() + "</t:Section></t:RadDocument>";
                // The container's XAML is wrapped in a RadDocument and a section, validated, and
                // stored as the document's German content.
                Assert.True(db.UpdateDocumentXml(doc, new XamlValidator(xaml, doc, DocumentTree.Document).WriteDocumentInDb("de", null, false)));

                // the spans that PPTXMainInterface.Export hands GetBackPPTXDocument (whose file dialog runs on Windows only)
                Func<string, KeyValuePair<int, List<SFSpan>>> exported = language =>
                {
                    // Spans are read back in the given language: one slide and one paragraph,
                    // keyed by its translation id.
                    var paragraphs = new XamlValidator(doc, DocumentTree.Document).ValidateXamlAndGetSpans(language, BackgroundWorkerWrapper.Empty, DocumentType.PPTX);
                    Assert.Equal("rId2", paragraphs.Single().Key.PPTXSlideId);
                    return paragraphs.Single().Value.Single();
                };
                // Bold spans are marked with '*' and their style name, so one comparison covers
                // text, weight and style.
                Func<List<SFSpan>, string[]> runs = spans => spans.Select(span => span.Text + (span.FontWeight == "Bold" ? "*" + span.StyleName : "")).ToArray();
                KeyValuePair<int, List<SFSpan>> german = exported("de");
                Assert.Equal(new[] { "Press the ", "red*Accent1", " button." }, runs(german.Value));

                // The key of the German paragraph is the translation id under which the English
                // spans are saved; the style set and span ids start at 0.
                int translationId = german.Key, styleSetId = 0, spanId = 0;
                var english = new List<SFSpan> { new SFSpan { Text = "Click the " }, new SFSpan { Text = "red", FontWeight = "Bold", StyleName = "Accent1" }, new SFSpan { Text = " button." } };
                // The English spans are saved for the same translation id, so the export in en
                // gives them back with the bold Accent1 run kept.
                Assert.True(new XamlValidator(string.Empty).SaveSpansInDatabase(english, "en", true, ref translationId, ref styleSetId, ref spanId));
                Assert.Equal(new[] { "Click the ", "red*Accent1", " button." }, runs(exported("en").Value));
            }
        }
    }
}
