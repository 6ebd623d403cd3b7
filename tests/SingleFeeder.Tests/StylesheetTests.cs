/*
 * Covers stylesheets and designs, each test in a fresh MariaDB database. The first test builds a
 * stylesheet row by row through IDatabaseCommands, with named styles, a based-on link, paragraph
 * values and a list style with one level. It links the stylesheet to a document, reads every part
 * back and deletes it in the order the program's stylesheet list uses. The second goes through
 * SFStylesheet, saving the styles of an editor RadDocument for a book, loading them back into
 * linked StyleDefinition objects and replacing them on update. The third gives a document a design
 * by name, then changes, reads and deletes it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using sfEditor_.dbSchnittstelle;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Styles;
using Xunit;

namespace SingleFeeder.Tests
{
    /// <summary>Stylesheets with their styles, and designs, through IDatabaseCommands, against MariaDB.</summary>
    public class StylesheetTests
    {
        [Fact]
        public void StylesheetWithItsStylesIsStoredLinkedToADocumentReadBackAndDeleted()
        {
            using (var t = new TestDatabase("sf_test_stylesheet"))
            {
                IDatabaseCommands db = t.Db;
                db.AddDefaultCategories();
                int doc = db.CreateDocument("Handbuch", 1, 1, DocumentTree.Document, BookSaveState.Saved);
                int sheet = db.AddStyleSheet("Hausstil");
                // Style values are passed as an attribute dictionary; UIPriority goes in as the
                // int 9 and comes back below as the string "9".
                int heading = db.AddStyleToStyleSheet(sheet, new Dictionary<StyleDefAttribute, object> { { StyleDefAttribute.Name, "Überschrift 1" }, { StyleDefAttribute.UIPriority, 9 } });
                int body = db.AddStyleToStyleSheet(sheet, new Dictionary<StyleDefAttribute, object> { { StyleDefAttribute.Name, "Text" } });
                // The paragraph properties are stored as their own row tied to the heading; its id
                // is used below to find it among the heading's foreign keys and to check it is
                // deleted.
                int spacing = db.AddStyleValues(new Dictionary<ParagraphStyleAttribute, object> { { ParagraphStyleAttribute.SpacingAfter, 12.5 } }, StyleValuesRelatedTo.StyleDefinition, heading);
                // This makes body the base of heading: it is read back as heading's BasedOn_id.
                db.LinkStyleDefinition(heading, body, null);
                int list = db.AddStyleToStyleSheet(sheet, new Dictionary<ListStyleAttribute, object> { { ListStyleAttribute.ID, 3 } });
                // List levels are stored with StyleValuesRelatedTo.ListStyle; the returned id only
                // has to be positive.
                Assert.True(db.AddStyleValues(new Dictionary<ListLevelStyleAttribute, object> { { ListLevelStyleAttribute.LevelText, "%1." } }, StyleValuesRelatedTo.ListStyle, list) > 0);
                // Returns 1 for the one document given the stylesheet.
                Assert.Equal(1, db.UpdateDocumentStyleSheet(doc, sheet));

                Assert.Equal(sheet, db.GetStylesheetIdFromDocument(doc));
                Assert.Equal(1, db.GetBookCountByStylesheetId(sheet));
                Assert.Equal("Hausstil", db.GetStylesheetNames()[sheet]);
                List<int> styleIds, listIds, listDataIds;
                // Style definitions and list styles come back in separate lists, in the order they
                // were added.
                db.GetStyleIds(sheet, out styleIds, out listIds, out listDataIds);
                Assert.Equal(new List<int> { heading, body }, styleIds);
                Assert.Equal(new List<int> { list }, listIds);
                // Stored values come back as strings whatever their type, while BasedOn_id holds
                // the base style's id and ParagraphProperties a nested dictionary.
                Dictionary<StyleDefAttribute, object> values = db.GetStyleValues<StyleDefAttribute>(heading);
                Assert.Equal("Überschrift 1", values[StyleDefAttribute.Name]);
                Assert.Equal("9", values[StyleDefAttribute.UIPriority]);
                Assert.Equal(body, values[StyleDefAttribute.BasedOn_id]);
                Assert.Equal("12.5", ((Dictionary<ParagraphStyleAttribute, object>)values[StyleDefAttribute.ParagraphProperties])[ParagraphStyleAttribute.SpacingAfter]);
                // Foreign keys are looked up by the enum member's name.
                Assert.Equal(spacing, db.GetStyleDefinitionEntryIds(heading)[StyleDefinitionForeignKeys.style_paragraph_id.ToString()]);
                // A list style's Levels come back as a list of dictionaries, one per level.
                var levels = (List<Dictionary<ListLevelStyleAttribute, object>>)db.GetStyleValues<ListStyleAttribute>(list)[ListStyleAttribute.Levels];
                Assert.Equal("%1.", levels.Single()[ListLevelStyleAttribute.LevelText]);

                // As the stylesheet list deletes a stylesheet that books use.
                Assert.True(db.RemoveStylesheetFromDocuments(sheet));
                // Links from documents go first and the styles next, before the stylesheet row
                // itself; afterwards the document reports -1 for no stylesheet.
                Assert.True(db.DeleteStylesheetChildren(sheet));
                Assert.True(db.DeleteStylesheet(sheet));
                Assert.Equal(-1, db.GetStylesheetIdFromDocument(doc));
                db.GetStyleIds(sheet, out styleIds, out listIds, out listDataIds);
                Assert.Empty(styleIds.Concat(listIds));
                // Deleting the children also removes the paragraph values row stored for the
                // heading.
                Assert.Empty(db.GetStyleValues<ParagraphStyleAttribute>(spacing));
            }
        }

        [Fact]
        public void EditorsStylesheetIsStoredForItsBookReadBackIntoEqualStylesAndReplacedOnUpdate()
        {
            using (var t = new TestDatabase("sf_test_editor_stylesheet"))
            {
                int book = t.Db.CreateDocument("Handbuch", 1, 1, DocumentTree.Document, BookSaveState.Saved);
                var doc = new RadDocument();
                // Normal has two set values; Heading1 is based on Normal and linked to the
                // character style Heading1Char, which links back, so both link directions are
                // tested.
                var normal = new StyleDefinition(StyleType.Paragraph) { Name = "Normal", UIPriority = 1 };
                normal.ParagraphProperties.SpacingAfter = 12.5;
                var heading = new StyleDefinition(StyleType.Paragraph) { Name = "Heading1", BasedOnName = "Normal", LinkedStyleName = "Heading1Char" };
                var headingChar = new StyleDefinition(StyleType.Character) { Name = "Heading1Char", LinkedStyleName = "Heading1" };
                headingChar.SpanProperties.FontWeight = FontWeights.Bold;
                headingChar.SpanProperties.FontSize = 16;
                doc.StyleRepository.AddRange(new[] { normal, heading, headingChar });

                // as the editor's save-stylesheet button does for a new name
                var saved = new SFStylesheet(doc, "Hausstil", book);
                // Stores the styles as a new stylesheet, sets StylesheetId and links it to the
                // book given to the constructor.
                saved.InsertStylesheetIntoDb();
                Assert.Equal(saved.StylesheetId, t.Db.GetStylesheetIdFromDocument(book));
                // LoadStylesheetFromDb is called with the book id and true here, and with the
                // stylesheet id alone below; both give that stylesheet's styles.
                List<StyleDefinition> styles = new SFStylesheet(null).LoadStylesheetFromDb(book, true).Styles;
                // Styles come back in the order they were added, each with its type.
                Assert.Equal(new[] { "Normal Paragraph", "Heading1 Paragraph", "Heading1Char Character" }, styles.Select(style => style.Name + " " + style.Type));
                // Names are turned back into references: BasedOn and LinkedStyle point at the
                // loaded instances themselves, both ways for the linked pair.
                Assert.Same(styles[0], styles[1].BasedOn);
                Assert.Same(styles[2], styles[1].LinkedStyle);
                Assert.Same(styles[1], styles[2].LinkedStyle);
                // Unlike GetStyleValues, loaded properties have their own types again: FontSize is
                // the double 16.0, and FontWeight is compared through its string.
                Assert.Equal(new object[] { 1, 12.5, "Bold", 16.0 }, new object[] { styles[0].UIPriority, styles[0].ParagraphProperties.SpacingAfter, styles[2].SpanProperties.FontWeight.ToString(), styles[2].SpanProperties.FontSize });

                // for an existing stylesheet: its styles are replaced, not added to
                doc.StyleRepository.Remove(headingChar);
                // Built with the existing stylesheet id, UpdateStylesheetInDb replaces the stored
                // styles, so the removed Heading1Char is gone.
                Assert.True(new SFStylesheet(doc, saved.StylesheetId, book).UpdateStylesheetInDb());
                Assert.Equal(new[] { "Normal", "Heading1" }, new SFStylesheet(null).LoadStylesheetFromDb(saved.StylesheetId).Styles.Select(style => style.Name));
            }
        }

        [Fact]
        public void DesignIsGivenToADocumentChangedAndDeleted()
        {
            using (var t = new TestDatabase("sf_test_design"))
            {
                IDatabaseCommands db = t.Db;
                // AddDesign returns 1 for a new name and -1 for a name already stored; the other
                // calls address a design by its name.
                Assert.Equal(1, db.AddDesign("Klar", "<t:RadDocument />", null));
                Assert.Equal(1, db.AddDesign("Bunt", "<t:RadDocument Tag=\"bunt\" />", "farbig"));
                Assert.Equal(-1, db.AddDesign("Klar", "<t:RadDocument />", null));
                // Document 7 is never created; the design link takes the id as it is.
                Assert.Equal(1, db.AddDesignToDocument("Klar", 7));

                // Moves document 7 to the other design; GetDesignIdByDocument gives back the
                // design's name.
                Assert.Equal(1, db.update_tbl_document_has_tbl_design("Bunt", 7));
                Assert.Equal("Bunt", db.GetDesignIdByDocument(7));
                Assert.Equal("<t:RadDocument Tag=\"bunt\" />", db.GetDesignXaml("Bunt"));
                Assert.Equal(1, db.UpdateDesignXaml("Klar", "<t:RadDocument Tag=\"klar\" />"));
                Assert.Equal(2, db.GetDesignXamlAll().Count);

                // Deleting Bunt while it is still linked to document 7 returns 2 and leaves the
                // document with no design.
                Assert.Equal(2, db.DeleteDesign("Bunt"));
                Assert.Null(db.GetDesignIdByDocument(7));
            }
        }
    }
}
