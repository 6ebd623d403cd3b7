using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SingleFeeder
{
    #region DatabaseTreeViewBuilder Class
    /// <summary>
    /// Fills a TreeViewMultiSelect with the categories of a CategoryHelper and the nodes of type T
    /// (DocumentNode, PictureNode, or none for CategoryNode) read through IDatabaseCommands, and
    /// keeps the tree in step when nodes are added, renamed, moved or deleted.
    /// Each item has its node in Tag; each node has its item in RealItem.
    /// </summary>
    public class DatabaseTreeViewBuilder<T> where T : DatabaseNode
    {
        #region EventArgs
        public class ItemEventArgs<TItem> : EventArgs
        {
            public ItemEventArgs(TItem item, TreeViewItemMultiSelect treeViewItem)
            {
                Item = item;
                TreeViewItem = treeViewItem;
            }
            public TItem Item { get; private set; }
            public TreeViewItemMultiSelect TreeViewItem { get; private set; }
        }

        public class CategoryEventArgs : EventArgs
        {
            public CategoryEventArgs(CategoryNode category, TreeViewItemMultiSelect treeViewItem)
            {
                Category = category;
                TreeViewItem = treeViewItem;
            }
            public CategoryNode Category { get; private set; }
            public TreeViewItemMultiSelect TreeViewItem { get; private set; }
        }

        public event EventHandler<ItemEventArgs<T>> ItemAdded;
        public event EventHandler<CategoryEventArgs> CategoryItemAdded;
        #endregion

        #region _constructor_
        /// <summary>
        /// The optional arguments change how the items look and act; null keeps the default.
        /// </summary>
        /// <param name="itemFilter">only nodes it accepts are shown</param>
        /// <param name="sortItems">sort the children of every category by name after building</param>
        public DatabaseTreeViewBuilder(TreeViewMultiSelect treeView, CategoryHelper<T> categoryHelper,
            BitmapSource categoryIcon = null, BitmapSource itemIcon = null, ContextMenu categoryMenu = null, ContextMenu itemMenu = null,
            Color? categoryMarker = null, Color? itemMarker = null, double? fontSize = null, FontFamily font = null,
            MouseButtonEventHandler itemDoubleClick = null, MouseButtonEventHandler categoryDoubleClick = null,
            Predicate<T> itemFilter = null, bool sortItems = false)
        {
            this.treeView = treeView;
            this.categoryHelper = categoryHelper;
            this.categoryIcon = categoryIcon;
            this.itemIcon = itemIcon;
            this.categoryMenu = categoryMenu;
            this.itemMenu = itemMenu;
            this.categoryMarker = categoryMarker;
            this.itemMarker = itemMarker;
            this.fontSize = fontSize;
            this.font = font;
            this.itemDoubleClick = itemDoubleClick;
            this.categoryDoubleClick = categoryDoubleClick;
            this.itemFilter = itemFilter;
            this.sortItems = sortItems;
        }
        #endregion

        /// <summary>
        /// The nodes of type T shown by the last BuildTree.
        /// </summary>
        public List<T> Items
        {
            get
            {
                return items;
            }
        }

        public List<CategoryNode> Categories
        {
            get
            {
                return categoryHelper.Categories;
            }
        }

        #region BuildTree
        /// <summary>
        /// Reads categories and nodes anew and fills the tree view.
        /// </summary>
        /// <param name="clear">remove the former items first</param>
        /// <param name="languageShort">pictures: only those of this language (null: all)</param>
        /// <param name="categoryTree">unused here; the category helper names the tree</param>
        /// <param name="documentType">documents: only those of this type (null: all)</param>
        /// <param name="statusIdsYes">documents: status filter, as GetDocumentIdsNamesAndCategorys</param>
        /// <param name="statusIdsNo">documents: status filter, as GetDocumentIdsNamesAndCategorys</param>
        /// <param name="expandAll">expand every category</param>
        public void BuildTree(bool clear, string languageShort = null, CategoryTree? categoryTree = null, DocumentType? documentType = null,
            List<int> statusIdsYes = null, List<int> statusIdsNo = null, bool expandAll = false)
        {
            if (clear)
            {
                treeView.Items.Clear();
                treeView.SelectedTreeViewItems.Clear();
            }
            categoryHelper.UpdateCategoryTree(null, null, null, null, null);
            foreach (CategoryNode category in categoryHelper.Categories)
                AddCategoryItem(category, expandAll);

            IDatabaseCommands dbCommands = SF_Resolver.Resolve<IDatabaseCommands>();
            List<DatabaseNode> nodes = new List<DatabaseNode>();
            if (typeof(T) == typeof(PictureNode))
                nodes.AddRange(PictureNode.NewList(dbCommands.GetAllPictureNodes(languageShort)));
            else if (typeof(T) == typeof(DocumentNode))
            {
                // the item type names the document tree (documents, modules, text blocks)
                DocumentTree tree;
                if (!Enum.TryParse(categoryHelper.ItemType.ToString(), out tree))
                    tree = DocumentTree.Document;
                nodes.AddRange(DocumentNode.NewList(dbCommands.GetDocumentIdsNamesAndCategorys(documentType, tree, statusIdsYes, statusIdsNo), tree));
            }
            items = new List<T>();
            foreach (T node in nodes.Cast<T>().Where(node => itemFilter == null || itemFilter(node)))
            {
                CategoryNode parent;
                if (categoryHelper.TryGetCategory(CategoryIdOf(node), out parent))
                    AddItem(node, parent);
            }
            if (sortItems)
                categoryHelper.Categories.ForEach(category => category.SortChildItems());
        }
        #endregion

        /// <summary>
        /// The node of the item when it is a TNode, else null (also for a null item).
        /// </summary>
        public TNode GetNode<TNode>(TreeViewItemMultiSelect item) where TNode : DatabaseNode
        {
            return item == null ? null : item.Tag as TNode;
        }

        #region changes
        /// <summary>
        /// Creates a category below the category of parentItem in the database and in the tree.
        /// False when the parent already holds a category of that name or the database refuses.
        /// </summary>
        public bool AddNewCategory(TreeViewItemMultiSelect parentItem, string name, out TreeViewItemMultiSelect itemAdded)
        {
            itemAdded = null;
            CategoryNode parent = GetNode<CategoryNode>(parentItem);
            if (parent == null || categoryHelper.Categories.Any(category => category.ParentCategory == parent && category.Name == name))
                return false;
            int id = SF_Resolver.Resolve<IDatabaseCommands>().AddCategory(name, parent.Id, parent.TreeId);
            if (id <= 0)
                return false;
            CategoryNode added = new CategoryNode(new Dictionary<Enum, object>() {
                { TblCategoryColumn.id_category, id }, { TblCategoryColumn.name, name },
                { TblCategoryColumn.parent_id, parent.Id }, { TblCategoryColumn.tree, parent.TreeId } });
            added.ParentCategory = parent;
            categoryHelper.AddCategory(added);
            itemAdded = AddCategoryItem(added, false);
            parent.SortChildItems();
            parent.RealItem.IsExpanded = true;
            return true;
        }

        /// <summary>
        /// Shows the node's new name on its item.
        /// </summary>
        public void ItemRenamed(DatabaseNode node, TreeViewItemMultiSelect item)
        {
            item.HeaderText = DatabaseNode.GetName(node);
            CategoryNode parent = node.GetParentCategory();
            if (parent != null)
                parent.SortChildItems();
        }

        /// <summary>
        /// Removes a deleted category (and what its item holds) from the tree.
        /// </summary>
        public bool CategoryDeleted(CategoryNode category)
        {
            if (!RemoveItem(category.RealItem))
                return false;
            categoryHelper.RemoveCategory(category);
            return true;
        }

        /// <summary>
        /// Removes a deleted node's item from the tree.
        /// </summary>
        public bool ItemDeleted(T node, TreeViewItemMultiSelect item)
        {
            items.Remove(node);
            return RemoveItem(item);
        }

        /// <summary>
        /// Moves the node's item below the new parent category.
        /// </summary>
        public bool ParentChanged(DatabaseNode node, CategoryNode newParent)
        {
            TreeViewItemMultiSelect item = node.GetRealItem();
            if (item == null || newParent == null || newParent.RealItem == null || !RemoveItem(item))
                return false;
            SetParent(node, newParent);
            newParent.RealItem.Items.Add(item);
            newParent.SortChildItems();
            newParent.RealItem.IsExpanded = true;
            return true;
        }
        #endregion

        #region helpers
        private TreeViewItemMultiSelect AddCategoryItem(CategoryNode category, bool expand)
        {
            TreeViewItemMultiSelect item = CreateItem(category, TreeViewItemMultiSelect.TreeViewItemType.Category, categoryIcon, categoryMenu, categoryMarker, categoryDoubleClick);
            item.IsExpanded = expand;
            category.RealItem = item;
            Add(item, category.ParentCategory);
            if (CategoryItemAdded != null)
                CategoryItemAdded(this, new CategoryEventArgs(category, item));
            return item;
        }

        private void AddItem(T node, CategoryNode parent)
        {
            TreeViewItemMultiSelect.TreeViewItemType type = node is PictureNode ? TreeViewItemMultiSelect.TreeViewItemType.Picture : TreeViewItemMultiSelect.TreeViewItemType.Document;
            TreeViewItemMultiSelect item = CreateItem(node, type, itemIcon, itemMenu, itemMarker, itemDoubleClick);
            SetParent(node, parent);
            SetRealItem(node, item);
            Add(item, parent);
            items.Add(node);
            if (ItemAdded != null)
                ItemAdded(this, new ItemEventArgs<T>(node, item));
        }

        private TreeViewItemMultiSelect CreateItem(DatabaseNode node, TreeViewItemMultiSelect.TreeViewItemType type, BitmapSource icon, ContextMenu menu, Color? marker, MouseButtonEventHandler doubleClick)
        {
            TreeViewItemMultiSelect item = new TreeViewItemMultiSelect(treeView, type);
            item.Tag = node;
            item.HeaderText = DatabaseNode.GetName(node);
            if (icon != null)
                item.Icon = icon;
            if (menu != null)
                item.ContextMenu = menu;
            if (marker.HasValue)
                item.MarkerBrush = marker.Value;
            if (fontSize.HasValue || font != null)
                item.setSizeandFamily(fontSize ?? 12, font ?? treeView.FontFamily);
            if (doubleClick != null)
                item.MouseDoubleClick += doubleClick;
            return item;
        }

        /// <summary>
        /// Root categories (and items without category) go to the tree view itself.
        /// </summary>
        private void Add(TreeViewItemMultiSelect item, CategoryNode parent)
        {
            if (parent != null && parent.RealItem != null)
            {
                item.Depth = parent.RealItem.Depth + 1;
                parent.RealItem.Items.Add(item);
            }
            else
            {
                item.Depth = 0;
                treeView.Items.Add(item);
            }
        }

        private bool RemoveItem(TreeViewItemMultiSelect item)
        {
            if (item == null)
                return false;
            treeView.SelectedTreeViewItems.Remove(item);
            ItemsControl owner = item.Parent as ItemsControl ?? treeView;
            if (!owner.Items.Contains(item))
                return false;
            owner.Items.Remove(item);
            return true;
        }

        private static int CategoryIdOf(DatabaseNode node)
        {
            if (node is DocumentNode)
                return ((DocumentNode)node).CategoryId;
            if (node is PictureNode)
                return ((PictureNode)node).CategoryId;
            return -1;
        }

        private static void SetParent(DatabaseNode node, CategoryNode parent)
        {
            if (node is CategoryNode)
                ((CategoryNode)node).ParentCategory = parent;
            else if (node is DocumentNode)
                ((DocumentNode)node).ParentCategory = parent;
            else if (node is PictureNode)
                ((PictureNode)node).ParentCategory = parent;
        }

        private static void SetRealItem(DatabaseNode node, TreeViewItemMultiSelect item)
        {
            if (node is DocumentNode)
                ((DocumentNode)node).RealItem = item;
            else if (node is PictureNode)
                ((PictureNode)node).RealItem = item;
        }
        #endregion

        #region _variables_
        private TreeViewMultiSelect treeView;
        private CategoryHelper<T> categoryHelper;
        private List<T> items = new List<T>();
        private BitmapSource categoryIcon;
        private BitmapSource itemIcon;
        private ContextMenu categoryMenu;
        private ContextMenu itemMenu;
        private Color? categoryMarker;
        private Color? itemMarker;
        private double? fontSize;
        private FontFamily font;
        private MouseButtonEventHandler itemDoubleClick;
        private MouseButtonEventHandler categoryDoubleClick;
        private Predicate<T> itemFilter;
        private bool sortItems;
        #endregion
    }
    #endregion
}
