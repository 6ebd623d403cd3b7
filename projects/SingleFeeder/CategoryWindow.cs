using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace SingleFeeder
{
    #region CategoryWindow Class
    /// <summary>
    /// A modal window that lets the user pick one category of a category tree. Closing only hides
    /// it, so it can be shown again; Release must be called before the final Close.
    /// </summary>
    public class CategoryWindow : Window
    {
        #region _constructor_
        /// <summary>
        /// Documents, modules and text blocks share the document category tree.
        /// </summary>
        public CategoryWindow(DocumentTree tree, int categoryId, EditorType editorType)
            : this(CategoryTree.Documents, categoryId, editorType)
        {
        }

        public CategoryWindow(CategoryTree tree, int categoryId, EditorType editorType)
        {
            Title = tree.GetCategoryLabel();
            Width = 350;
            Height = 450;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            DockPanel panel = new DockPanel() { Margin = new Thickness(8) };
            StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            DockPanel.SetDock(buttons, Dock.Bottom);
            Button btnOk = new Button() { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(0, 8, 8, 0) };
            Button btnCancel = new Button() { Content = "Cancel", IsCancel = true, MinWidth = 75, Margin = new Thickness(0, 8, 0, 0) };
            btnOk.Click += btnOk_Click;
            buttons.Children.Add(btnOk);
            buttons.Children.Add(btnCancel);
            panel.Children.Add(buttons);
            treeView = new TreeViewMultiSelect() { AllowMultiSelect = false };
            panel.Children.Add(treeView);
            Content = panel;
            // every showing starts without a result
            IsVisibleChanged += (sender, e) => { if (IsVisible) MyDialogResult = false; };

            treeViewBuilder = new DatabaseTreeViewBuilder<CategoryNode>(treeView, new CategoryHelper<CategoryNode>(DatabaseItemType.Category, tree, editorType));
            treeViewBuilder.BuildTree(true);
            CategoryNode selected = treeViewBuilder.Categories.Find(category => category.Id == categoryId);
            if (selected != null)
                treeView.justSelectTreeViewItem(selected.RealItem);
        }
        #endregion

        /// <summary>
        /// True when the last showing ended with OK on a category.
        /// </summary>
        public bool MyDialogResult { get; private set; }

        public int CategoryId { get; private set; }

        public string CategoryName { get; private set; }

        /// <summary>
        /// Lets the next Close really close the window.
        /// </summary>
        public void Release()
        {
            released = true;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            CategoryNode category = treeViewBuilder.GetNode<CategoryNode>(treeView.SelectedItem as TreeViewItemMultiSelect);
            if (category != null)
            {
                CategoryId = category.Id;
                CategoryName = category.Name;
                MyDialogResult = true;
                Hide();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!released)
            {
                e.Cancel = true;
                Hide();
            }
        }


        #region _variables_
        private TreeViewMultiSelect treeView;
        private DatabaseTreeViewBuilder<CategoryNode> treeViewBuilder;
        private bool released;
        #endregion
    }
    #endregion
}
