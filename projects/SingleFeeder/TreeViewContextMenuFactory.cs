using System.Windows;
using System.Windows.Controls;

namespace SingleFeeder
{
    #region TreeViewContextMenuFactory Class
    /// <summary>
    /// Builds a new ContextMenu from the same menu items each time, since one ContextMenu cannot be
    /// shared by several items of a tree or list.
    /// </summary>
    public class TreeViewContextMenuFactory
    {
        public TreeViewContextMenuFactory(TreeViewContextMenuItemFactory[] itemFactories)
        {
            this.itemFactories = itemFactories;
        }

        public ContextMenu Build()
        {
            ContextMenu menu = new ContextMenu();
            foreach (TreeViewContextMenuItemFactory itemFactory in itemFactories)
                menu.Items.Add(itemFactory.Build());
            return menu;
        }

        private TreeViewContextMenuItemFactory[] itemFactories;
    }
    #endregion

    #region TreeViewContextMenuItemFactory Class
    /// <summary>
    /// One menu item of a TreeViewContextMenuFactory: its header and its click handler.
    /// </summary>
    public class TreeViewContextMenuItemFactory
    {
        public TreeViewContextMenuItemFactory(string header, RoutedEventHandler click)
        {
            this.header = header;
            this.click = click;
        }

        public MenuItem Build()
        {
            MenuItem item = new MenuItem() { Header = header };
            item.Click += click;
            return item;
        }

        private string header;
        private RoutedEventHandler click;
    }
    #endregion
}
