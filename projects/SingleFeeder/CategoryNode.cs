namespace SingleFeeder
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Node for one category (a row of tbl_category) in a category tree. Database access goes
    /// through static delegates, as in DocumentNode and PictureNode. SetDatabaseDelegates must run
    /// before Rename, Delete or ChangeParent.
    /// </summary>
    public class CategoryNode : DatabaseNode
    {
        public delegate int GetCategoryIdDelegate(string categoryName, int parentId, int treeId);
        public delegate bool UpdateCategoryNameDelegate(int categoryId, string name);
        public delegate bool UpdateCategoryParentDelegate(int newParentId, int categoryId);
        public delegate bool DeleteCategoryAllowedDelegate(int categoryId, int parentId, int treeId);
        public delegate bool DeleteCategoryDelegate(int categoryId);

        #region Members

        private static GetCategoryIdDelegate getCategoryId;
        private static UpdateCategoryNameDelegate updateCategoryName;
        private static UpdateCategoryParentDelegate updateCategoryParent;
        private static DeleteCategoryAllowedDelegate deleteCategoryAllowed;
        private static DeleteCategoryDelegate deleteCategory;

        private string name;
        private int id;
        private int parentId;
        private int treeId;
        private CategoryNode parentCategory;
        // Kept as object, so that the class loads (and its database members run) where the WPF
        // assemblies are not at hand; only RealItem and SortChildItems name the WPF type.
        private object realItem;

        #endregion

        /// <summary>
        /// The delegates are static and shared by every node. A later call replaces all five.
        /// </summary>
        public static void SetDatabaseDelegates(GetCategoryIdDelegate getCategoryId, UpdateCategoryNameDelegate updateCategoryName, UpdateCategoryParentDelegate updateCategoryParent, DeleteCategoryAllowedDelegate deleteCategoryAllowed, DeleteCategoryDelegate deleteCategory)
        {
            CategoryNode.getCategoryId = getCategoryId;
            CategoryNode.updateCategoryName = updateCategoryName;
            CategoryNode.updateCategoryParent = updateCategoryParent;
            CategoryNode.deleteCategoryAllowed = deleteCategoryAllowed;
            CategoryNode.deleteCategory = deleteCategory;
        }

        #region IdList

        public string Name
        {
            get => name;
            private set => name = value;
        }

        public int Id
        {
            get => id;
            private set => id = value;
        }

        public int ParentId
        {
            get => parentId;
            private set => parentId = value;
        }

        public int TreeId
        {
            get => treeId;
            private set => treeId = value;
        }

        public CategoryNode ParentCategory
        {
            get => parentCategory;
            set => parentCategory = value;
        }

        public TreeViewItemMultiSelect RealItem
        {
            get => (TreeViewItemMultiSelect)realItem;
            set => realItem = value;
        }

        #endregion

        #region constructors

        /// <summary>
        /// Creates a category node from a row of GetCategoriesFromTree. A missing key or a null
        /// value gives -1 for the ids and an empty name.
        /// </summary>
        public CategoryNode(Dictionary<Enum, object> item)
        {
            Id = item.ContainsKey(TblCategoryColumn.id_category) && item[TblCategoryColumn.id_category] != null ? (int)item[TblCategoryColumn.id_category] : -1;
            Name = item.ContainsKey(TblCategoryColumn.name) && item[TblCategoryColumn.name] != null ? (string)item[TblCategoryColumn.name] : string.Empty;
            ParentId = item.ContainsKey(TblCategoryColumn.parent_id) && item[TblCategoryColumn.parent_id] != null ? (int)item[TblCategoryColumn.parent_id] : -1;
            TreeId = item.ContainsKey(TblCategoryColumn.tree) && item[TblCategoryColumn.tree] != null ? (int)item[TblCategoryColumn.tree] : -1;
        }

        #endregion

        /// <summary>
        /// The names from the root down, for example "Books/Manuals".
        /// </summary>
        public string Path
        {
            get
            {
                return (ParentCategory != null) ? string.Format("{0}/{1}", ParentCategory.Path, Name) : Name;
            }
        }

        /// <summary>
        /// Re-orders the child items of RealItem: categories first, then documents or pictures,
        /// each by name. Does nothing while the node has no tree view item.
        /// </summary>
        public void SortChildItems()
        {
            if (RealItem == null)
                return;
            List<TreeViewItemMultiSelect> children = RealItem.Items.OfType<TreeViewItemMultiSelect>().ToList();
            children.Sort((x, y) => (x.Tag is CategoryNode) != (y.Tag is CategoryNode) ?
                ((x.Tag is CategoryNode) ? -1 : 1) : string.Compare(GetName(x.Tag), GetName(y.Tag), StringComparison.CurrentCulture));
            RealItem.Items.Clear();
            foreach (TreeViewItemMultiSelect child in children)
                RealItem.Items.Add(child);
        }

        /// <summary>
        /// Refused when the parent already holds a category of that name (this one included, so
        /// renaming to the current name returns false). Name changes only after the database
        /// update succeeds.
        /// </summary>
        public bool Rename(string newName)
        {
            int existingId;
            // check "Name" not exists
            if ((existingId = getCategoryId(newName, ParentId, TreeId)) > 0)
            {
                Console.WriteLine("Warning: Category \"{0}\" already exists under category-id {1} with the id {2}", newName, ParentId, existingId);
                return false;
            }
            if (!updateCategoryName(Id, newName))
            {
                Console.WriteLine("Warning: Category \"{0}\" could not be renamed under category-id {1}", newName, ParentId);
                return false;
            }
            Name = newName;
            if (ParentCategory != null)
                ParentCategory.SortChildItems();
            return true;
        }

        /// <summary>
        /// Deletes the category row only where DeleteCategoryAllowed lets it; the database moves its
        /// documents, pictures and subcategories to the parent. The node stays in the tree view.
        /// </summary>
        public bool Delete()
        {
            if (deleteCategoryAllowed(Id, ParentId, TreeId) && deleteCategory(Id))
                return true;
            Console.WriteLine("Deletion of Category {0} has failed", Id);
            return false;
        }

        /// <summary>
        /// Refused if the new parent already holds a category of this name. ParentCategory is not
        /// updated here.
        /// </summary>
        public bool ChangeParent(int newParentId)
        {
            // check name not exists at target category
            if (getCategoryId(Name, newParentId, TreeId) <= 0 && updateCategoryParent(newParentId, Id))
            {
                ParentId = newParentId;
                return true;
            }
            return false;
        }
    }
}
