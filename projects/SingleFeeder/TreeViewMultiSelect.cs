using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SingleFeeder
{
    #region TreeViewMultiSelect Class
    /// <summary>
    /// A TreeView whose TreeViewItemMultiSelect items can be selected several at a time
    /// (Ctrl+click adds an item). SelectedItem stays the item selected last.
    /// </summary>
    public class TreeViewMultiSelect : TreeView
    {
        #region _variables_
        private bool allowMultiSelect = true;
        private List<TreeViewItemMultiSelect> selectedTreeViewItems = new List<TreeViewItemMultiSelect>();
        #endregion

        /// <summary>
        /// True by default. When false, every selection replaces the former one.
        /// </summary>
        public bool AllowMultiSelect
        {
            get
            {
                return allowMultiSelect;
            }
            set
            {
                allowMultiSelect = value;
            }
        }

        /// <summary>
        /// The items selected together, in the order they were selected.
        /// </summary>
        public List<TreeViewItemMultiSelect> SelectedTreeViewItems
        {
            get
            {
                return selectedTreeViewItems;
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeViewItemMultiSelect(this, TreeViewItemMultiSelect.TreeViewItemType.Unkown);
        }

        /// <summary>
        /// Called by the item on Ctrl+click. Without Ctrl, or with multi-select off, the item
        /// replaces the selection.
        /// </summary>
        public void AddTreeViewItemToSelection(TreeViewItemMultiSelect item)
        {
            if (!AllowMultiSelect || (Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
                SelectedTreeViewItems.Clear();
            justSelectTreeViewItem(item);
        }

        /// <summary>
        /// Selects the item and adds it to the selection without removing the others.
        /// </summary>
        public void justSelectTreeViewItem(TreeViewItemMultiSelect item)
        {
            if (item == null)
                return;
            if (!SelectedTreeViewItems.Contains(item))
                SelectedTreeViewItems.Add(item);
            item.IsSelected = true;
        }

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            // A plain click (or keyboard move) leaves only the new item selected.
            TreeViewItemMultiSelect item = e.NewValue as TreeViewItemMultiSelect;
            if (item != null && !SelectedTreeViewItems.Contains(item))
            {
                SelectedTreeViewItems.Clear();
                SelectedTreeViewItems.Add(item);
            }
            base.OnSelectedItemChanged(e);
        }

        /// <summary>
        /// Brings the selected item into view, or the first item when nothing is selected.
        /// </summary>
        public void ScrollToSelectedItemOrFirstItem()
        {
            TreeViewItem item = SelectedItem as TreeViewItem;
            if (item == null && Items.Count > 0)
                item = Items[0] as TreeViewItem;
            if (item != null)
                item.BringIntoView();
        }
    }
    #endregion
}
