using System.Collections.Generic;
using System.Linq;

namespace SingleFeeder
{
    #region CategoryHelper Class
    /// <summary>
    /// Holds the categories of one category tree (tbl_category.tree) for nodes of type T and links
    /// each category to its parent. UpdateCategoryTree reads them from the database.
    /// </summary>
    public class CategoryHelper<T> where T : DatabaseNode
    {
        #region _constructor_
        /// <summary>
        /// Picture nodes use the picture tree, all others the document tree.
        /// </summary>
        public CategoryHelper()
            : this(typeof(T) == typeof(PictureNode) ? DatabaseItemType.Picture : DatabaseItemType.Document,
                   typeof(T) == typeof(PictureNode) ? CategoryTree.Pictures : CategoryTree.Documents, EditorType.SfMainApp)
        {
        }

        /// <param name="editorType">the editor that asks; every editor sees the same categories</param>
        public CategoryHelper(DatabaseItemType itemType, CategoryTree categoryTree, EditorType editorType)
        {
            ItemType = itemType;
            CategoryTree = categoryTree;
        }
        #endregion

        public DatabaseItemType ItemType { get; private set; }
        public CategoryTree CategoryTree { get; private set; }

        /// <summary>
        /// The categories of the last UpdateCategoryTree, parents before their children.
        /// </summary>
        public List<CategoryNode> Categories
        {
            get
            {
                return categories.Values.ToList();
            }
        }

        #region UpdateCategoryTree
        /// <summary>
        /// Reads the categories of the tree anew. The delegates are handed to CategoryNode; a null
        /// one falls back to the matching IDatabaseCommands method.
        /// </summary>
        public void UpdateCategoryTree(CategoryNode.GetCategoryIdDelegate getCategoryId, CategoryNode.UpdateCategoryNameDelegate updateCategoryName,
            CategoryNode.UpdateCategoryParentDelegate updateCategoryParent, CategoryNode.DeleteCategoryAllowedDelegate deleteCategoryAllowed,
            CategoryNode.DeleteCategoryDelegate deleteCategory)
        {
            IDatabaseCommands dbCommands = SF_Resolver.Resolve<IDatabaseCommands>();
            CategoryNode.SetDatabaseDelegates(getCategoryId ?? dbCommands.GetCategoryId, updateCategoryName ?? dbCommands.UpdateCategoryName,
                updateCategoryParent ?? dbCommands.UpdateCategoryParent, deleteCategoryAllowed ?? dbCommands.DeleteCategoryAllowed,
                deleteCategory ?? dbCommands.DeleteCategory);

            categories.Clear();
            List<CategoryNode> nodes = dbCommands.GetCategoriesFromTree((int)CategoryTree).Select(row => new CategoryNode(row)).ToList();
            Dictionary<int, CategoryNode> byId = nodes.ToDictionary(node => node.Id);
            foreach (CategoryNode node in nodes)
            {
                CategoryNode parent;
                node.ParentCategory = byId.TryGetValue(node.ParentId, out parent) && parent != node ? parent : null;
            }
            // parents first, so that a tree can be built in one pass
            foreach (CategoryNode node in nodes.OrderBy(node => Depth(node)))
                categories.Add(node.Id, node);
        }
        #endregion

        public bool TryGetCategory(int categoryId, out CategoryNode category)
        {
            return categories.TryGetValue(categoryId, out category);
        }

        /// <summary>
        /// Adds a category that was just created in the database.
        /// </summary>
        public void AddCategory(CategoryNode category)
        {
            categories[category.Id] = category;
        }

        public void RemoveCategory(CategoryNode category)
        {
            categories.Remove(category.Id);
        }

        private static int Depth(CategoryNode node)
        {
            int depth = 0;
            for (CategoryNode parent = node.ParentCategory; parent != null && depth < 1000; parent = parent.ParentCategory)
                depth++;
            return depth;
        }

        #region _variables_
        private Dictionary<int, CategoryNode> categories = new Dictionary<int, CategoryNode>();
        #endregion
    }
    #endregion
}
