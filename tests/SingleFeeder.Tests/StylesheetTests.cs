using System.Collections.Generic;
using System.Linq;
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
                int heading = db.AddStyleToStyleSheet(sheet, new Dictionary<StyleDefAttribute, object> { { StyleDefAttribute.Name, "Überschrift 1" }, { StyleDefAttribute.UIPriority, 9 } });
                int body = db.AddStyleToStyleSheet(sheet, new Dictionary<StyleDefAttribute, object> { { StyleDefAttribute.Name, "Text" } });
                int spacing = db.AddStyleValues(new Dictionary<ParagraphStyleAttribute, object> { { ParagraphStyleAttribute.SpacingAfter, 12.5 } }, StyleValuesRelatedTo.StyleDefinition, heading);
                db.LinkStyleDefinition(heading, body, null);
                int list = db.AddStyleToStyleSheet(sheet, new Dictionary<ListStyleAttribute, object> { { ListStyleAttribute.ID, 3 } });
                Assert.True(db.AddStyleValues(new Dictionary<ListLevelStyleAttribute, object> { { ListLevelStyleAttribute.LevelText, "%1." } }, StyleValuesRelatedTo.ListStyle, list) > 0);
                Assert.Equal(1, db.UpdateDocumentStyleSheet(doc, sheet));

                Assert.Equal(sheet, db.GetStylesheetIdFromDocument(doc));
                Assert.Equal(1, db.GetBookCountByStylesheetId(sheet));
                Assert.Equal("Hausstil", db.GetStylesheetNames()[sheet]);
                List<int> styleIds, listIds, listDataIds;
                db.GetStyleIds(sheet, out styleIds, out listIds, out listDataIds);
                Assert.Equal(new List<int> { heading, body }, styleIds);
                Assert.Equal(new List<int> { list }, listIds);
                Dictionary<StyleDefAttribute, object> values = db.GetStyleValues<StyleDefAttribute>(heading);
                Assert.Equal("Überschrift 1", values[StyleDefAttribute.Name]);
                Assert.Equal("9", values[StyleDefAttribute.UIPriority]);
                Assert.Equal(body, values[StyleDefAttribute.BasedOn_id]);
                Assert.Equal("12.5", ((Dictionary<ParagraphStyleAttribute, object>)values[StyleDefAttribute.ParagraphProperties])[ParagraphStyleAttribute.SpacingAfter]);
                Assert.Equal(spacing, db.GetStyleDefinitionEntryIds(heading)[StyleDefinitionForeignKeys.style_paragraph_id.ToString()]);
                var levels = (List<Dictionary<ListLevelStyleAttribute, object>>)db.GetStyleValues<ListStyleAttribute>(list)[ListStyleAttribute.Levels];
                Assert.Equal("%1.", levels.Single()[ListLevelStyleAttribute.LevelText]);

                // As the stylesheet list deletes a stylesheet that books use.
                Assert.True(db.RemoveStylesheetFromDocuments(sheet));
                Assert.True(db.DeleteStylesheetChildren(sheet));
                Assert.True(db.DeleteStylesheet(sheet));
                Assert.Equal(-1, db.GetStylesheetIdFromDocument(doc));
                db.GetStyleIds(sheet, out styleIds, out listIds, out listDataIds);
                Assert.Empty(styleIds.Concat(listIds));
                Assert.Empty(db.GetStyleValues<ParagraphStyleAttribute>(spacing));
            }
        }

        [Fact]
        public void DesignIsGivenToADocumentChangedAndDeleted()
        {
            using (var t = new TestDatabase("sf_test_design"))
            {
                IDatabaseCommands db = t.Db;
                Assert.Equal(1, db.AddDesign("Klar", "<t:RadDocument />", null));
                Assert.Equal(1, db.AddDesign("Bunt", "<t:RadDocument Tag=\"bunt\" />", "farbig"));
                Assert.Equal(-1, db.AddDesign("Klar", "<t:RadDocument />", null));
                Assert.Equal(1, db.AddDesignToDocument("Klar", 7));

                Assert.Equal(1, db.update_tbl_document_has_tbl_design("Bunt", 7));
                Assert.Equal("Bunt", db.GetDesignIdByDocument(7));
                Assert.Equal("<t:RadDocument Tag=\"bunt\" />", db.GetDesignXaml("Bunt"));
                Assert.Equal(1, db.UpdateDesignXaml("Klar", "<t:RadDocument Tag=\"klar\" />"));
                Assert.Equal(2, db.GetDesignXamlAll().Count);

                Assert.Equal(2, db.DeleteDesign("Bunt"));
                Assert.Null(db.GetDesignIdByDocument(7));
            }
        }
    }
}
