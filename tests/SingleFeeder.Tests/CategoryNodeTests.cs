/*
 * Drives CategoryNode's rename, move and delete against a test MariaDB database through the
 * delegates it is given. Two categories named Manuals under different parents show that name
 * clashes are checked only among siblings. Each step of the test depends on the state the step
 * before left.
 */
using System.Linq;
using Xunit;

namespace SingleFeeder.Tests
{
    /// <summary>A category of the document tree through CategoryNode, against MariaDB (TestDatabase).</summary>
    public class CategoryNodeTests
    {
        [Fact]
        public void CategoryNodeRenamesMovesAndDeletesItsCategory()
        {
            using (var t = new TestDatabase("sf_test_category_node"))
            {
                IDatabaseCommands db = t.Db;
                // The static delegates must be set before any node acts, since CategoryNode
                // reaches the database only through them.
                CategoryNode.SetDatabaseDelegates(db.GetCategoryId, db.UpdateCategoryName, db.UpdateCategoryParent, db.DeleteCategoryAllowed, db.DeleteCategory);
                int root = db.AddCategory("Root", 0, (int)CategoryTree.Documents);
                int other = db.AddCategory("Other", root, (int)CategoryTree.Documents);
                db.AddCategory("Manuals", other, (int)CategoryTree.Documents);
                // A second Manuals, this time under Root, is allowed because the first one sits
                // under Other.
                int manualsId = db.AddCategory("Manuals", root, (int)CategoryTree.Documents);
                CategoryNode manuals = db.GetCategoriesFromTree((int)CategoryTree.Documents).Select(row => new CategoryNode(row)).Single(node => node.Id == manualsId);

                Assert.Equal(root, manuals.ParentId);
                // Renaming fails because a sibling under Root is already named Other.
                Assert.False(manuals.Rename("Other"));
                Assert.True(manuals.Rename("Guides"));
                Assert.Equal("Guides", db.GetCategoryNameById(manualsId));
                Assert.True(manuals.ChangeParent(other));
                Assert.Equal(other, db.GetCategoryParentId(manualsId));
                // After the move, the node sits beside the Manuals created under Other, so taking
                // that name back fails.
                Assert.False(manuals.Rename("Manuals"));
                Assert.True(manuals.Delete());
                // GetCategoryId answers -1 when no category of that name exists under that parent
                // in that tree.
                Assert.Equal(-1, db.GetCategoryId("Guides", other, (int)CategoryTree.Documents));
            }
        }
    }
}
