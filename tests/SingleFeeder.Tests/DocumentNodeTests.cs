/*
 * Drives DocumentNode's rename, category move and delete for a module book against a test MariaDB
 * database. The nodes are built with DocumentNode.NewList from the same query the main window
 * uses. Name clashes are checked only within one category: Tank may become Filter under Root, but
 * it cannot then move into Other, which already holds a Filter. The steps depend on one another's
 * order.
 */
using System.Linq;
using Xunit;

namespace SingleFeeder.Tests
{
    /// <summary>A book of the module tree through DocumentNode, with the delegates as the main window sets them, against MariaDB (TestDatabase).</summary>
    public class DocumentNodeTests
    {
        [Fact]
        public void DocumentNodeRenamesMovesAndDeletesItsBook()
        {
            using (var t = new TestDatabase("sf_test_document_node"))
            {
                IDatabaseCommands db = t.Db;
                // All five delegates must be in place before a node renames, moves or deletes,
                // since it reaches the database only through them.
                DocumentNode.SetDatabaseDelegates(db.GetDocumentId, db.CreateDocument, db.UpdateDocumentName, db.UpdateDocumentCategory, db.DeleteDocument);
                int root = db.AddCategory("Root", 0, (int)CategoryTree.Documents);
                int other = db.AddCategory("Other", root, (int)CategoryTree.Documents);
                // Pumpe and Tank sit under Root and Filter under Other, which sets up the clashes
                // tested below.
                db.CreateDocument("Pumpe", 1, root, DocumentTree.Module, BookSaveState.Saved);
                db.CreateDocument("Filter", 1, other, DocumentTree.Module, BookSaveState.Saved);
                int tankId = db.CreateDocument("Tank", 1, root, DocumentTree.Module, BookSaveState.Saved);
                // the nodes as the main window's tree reads them
                DocumentNode tank = DocumentNode.NewList(db.GetDocumentIdsNamesAndCategorys(null, DocumentTree.Module, null, null), DocumentTree.Module).Single(node => node.Id == tankId);

                // Fails because Pumpe already exists in Tank's category, Root.
                Assert.False(tank.Rename("Pumpe", DocumentTree.Module));
                // Succeeds because the only Filter lives in another category.
                Assert.True(tank.Rename("Filter", DocumentTree.Module));
                Assert.Equal("Filter", db.GetDocumentName(tankId));
                // Fails because Other already holds a module named Filter.
                Assert.False(tank.ChangeCategory(other, DocumentTree.Module));
                Assert.True(tank.Rename("Kessel", DocumentTree.Module));
                // After the rename to Kessel, nothing clashes in Other and the move succeeds.
                Assert.True(tank.ChangeCategory(other, DocumentTree.Module));
                Assert.Equal(other, db.GetDocumentCategoryId(tankId));
                Assert.True(tank.Delete());
                Assert.False(db.GetDocumentIdExists(tankId));
            }
        }
    }
}
