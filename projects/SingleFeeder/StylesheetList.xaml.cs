/*
 * Shows stylesheet names from the database in a list box, each item holding its database id in
 * Tag, and lets the user rename or delete them through a per-item context menu. LoadData must run
 * before the menu actions, since it resolves the database commands they use. Selection changes are
 * passed on through the Selected event unless the doNotFire flag marks the next change as one to
 * skip. The flag is set while the list is rebuilt or the insert item is added. The placeholder
 * item for a new stylesheet carries Tag -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SingleFeeder
{
    /// <summary>
    /// Interaction logic for StylesheetList.xaml
    /// </summary>
    public partial class StylesheetList : UserControl
    {
        public delegate void StylesheetListSelectedHandler(object sender, StylesheetListSelectedEventArgs e);

        private IDatabaseCommands dbCommands;

        public event StylesheetListSelectedHandler Selected;
        public event EventHandler ItemDoubleClick;

        /// <summary>
        /// Returns -2 when nothing is selected or the selected item's Tag is not an int, a value
        /// distinct from the placeholder's -1.
        /// </summary>
        public int SelectedId
        {
            get
            {
                ListBoxItem lbSelected = lbStyles.SelectedItem as ListBoxItem;
                if ((lbSelected != null) && (lbSelected.Tag is int))
                    return ((int)lbSelected.Tag);
                return (-2);
            }
            set
            {
                // An id with no matching item leaves the selection unchanged.
                ListBoxItem toSelect = lbStyles.Items.OfType<ListBoxItem>().FirstOrDefault(item => (item.Tag is int) && ((int)item.Tag == value));
                if (toSelect != null)
                {
                    lbStyles.SelectedItem = toSelect;
                }
            }
        }

        public string SelectedName
        {
            get
            {
                ListBoxItem lbSelected = lbStyles.SelectedItem as ListBoxItem;
                if (lbSelected != null)
                    return (lbSelected.Content.ToString());
                return (string.Empty);
            }
        }

        private TreeViewContextMenuFactory facMenu;

        public StylesheetList()
        {
            InitializeComponent();
            // One factory builds a fresh context menu for each item in LoadData, wiring both
            // entries to the handlers below.
            facMenu = new TreeViewContextMenuFactory(new TreeViewContextMenuItemFactory[]
                {
                    new TreeViewContextMenuItemFactory(SharedTextResources.StylesheetList_mItemRenameStylesheet, new RoutedEventHandler(conRenameStylesheet_Click)),
                    new TreeViewContextMenuItemFactory(SharedTextResources.StylesheetList_mItemDeleteStylesheet, new RoutedEventHandler(conDeleteStylesheet_Click))
                });
        }

        /// <summary>
        /// Skips one Selected notification: whichever SelectionChanged runs next clears it.
        /// </summary>
        private bool doNotFire = false;
        public void LoadData()
        {
            dbCommands = SF_Resolver.Resolve<IDatabaseCommands>();

            doNotFire = true;
            lbStyles.Items.Clear();

            Dictionary<int, string> styleSheets = dbCommands.GetStylesheetNames();
            if (styleSheets.Count > 0)
            {
                foreach (int key in styleSheets.Keys)
                {
                    // Each key becomes the item's Tag, so the id, not the shown name, identifies
                    // the stylesheet in later calls.
                    lbStyles.Items.Add( new ListBoxItem() { Content = styleSheets[key], Tag = key, ContextMenu = facMenu.Build() } );
                }
                // With no stylesheets the list stays empty and nothing is selected.
                lbStyles.SelectedItem = lbStyles.Items.OfType<ListBoxItem>().First();
            }
        }

        public void AddInsertItem()
        {
            doNotFire = true;
            // Adds the placeholder only if no item already has Tag -1, so repeated calls insert it
            // once at the top.
            if (lbStyles.Items.OfType<ListBoxItem>().Count(item => ((item.Tag is int) && ((int)item.Tag == -1))) == 0)
            {
                ListBoxItem first = new ListBoxItem() { Content = SharedTextResources.StylesheetList_lbItemNew, Tag = -1 };
                lbStyles.Items.Insert(0, first);
                lbStyles.SelectedItem = first;
            }
        }

        /// <summary>
        /// Returns the Tag of the first item whose Content equals the name; -1 when none matches,
        /// the same value the placeholder uses.
        /// </summary>
        public int GetIdFromList(string stylesheetName)
        {
            foreach (ListBoxItem item in lbStyles.Items.OfType<ListBoxItem>().Where(item => item.Content.Equals(stylesheetName)))
            {
                if (item.Tag is int)
                    return ((int)item.Tag);
            }
            return (-1);
        }

        /// <summary>
        /// Fills id and name only for a selected item with an int Tag, returning true; otherwise
        /// both are left as passed in.
        /// </summary>
        public bool GetSelectedValues(ref int id, ref string name)
        {
            ListBoxItem lbSelected = lbStyles.SelectedItem as ListBoxItem;
            if (lbSelected != null)
            {
                if (lbSelected.Tag is int)
                {
                    name = lbSelected.Content.ToString();
                    id = (int)lbSelected.Tag;
                    return (true);
                }
            }
            return (false);
        }

        private void lbStyles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The event reports the current SelectedId and SelectedName, so a cleared selection
            // arrives as -2 with an empty name.
            if (Selected != null && !doNotFire)
                Selected(this, new StylesheetListSelectedEventArgs() { SelectedStylesheetId = this.SelectedId, SelectedStylesheetName = this.SelectedName });
            doNotFire = false;
        }

        private void lbStyles_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ItemDoubleClick != null)
                ItemDoubleClick(this, new EventArgs());
        }

        private void conRenameStylesheet_Click(object sender, RoutedEventArgs e)
        {
            int id = -1;
            string name = null;
            if (GetSelectedValues(ref id, ref name))
            {
                EnterNameDialog inputDialog = new EnterNameDialog(name, EnterNameDialog.EnterNameUsage.RenameStylesheet);
                inputDialog.ShowDialog();
                if (inputDialog.DialogResult.HasValue && inputDialog.DialogResult.Value == true)
                {
                    // The shown name changes only after the database update reports success.
                    if (dbCommands.UpdateStylesheetName(id, inputDialog.NewName) == true)
                    {
                        ((ListBoxItem)lbStyles.SelectedItem).Content = inputDialog.NewName;
                    }
                }
            }
        }

        private void conDeleteStylesheet_Click(object sender, RoutedEventArgs e)
        {
            int id = -1;
            string name = null;
            if (GetSelectedValues(ref id, ref name))
            {
                // A non-zero count picks the warning text for a stylesheet still used by books and
                // requires detaching it from documents before deletion.
                int count = dbCommands.GetBookCountByStylesheetId(id);

                MessageBoxResult result;
                if (count == 0)
                {
                    result = MessageBox.Show(String.Format(SharedTextResources.StylesheetList_msgStylesheetDeleteFormat, name), SharedTextResources.StylesheetList_msgStylesheetDeleteFormatTitle, MessageBoxButton.YesNo);
                }
                else
                {
                    result = MessageBox.Show(String.Format(SharedTextResources.StylesheetList_msgStylesheetDeleteUsedFormat, name), SharedTextResources.StylesheetList_msgStylesheetDeleteFormatTitle, MessageBoxButton.YesNo);
                }

                if (result == MessageBoxResult.Yes)
                {
                    // Each step runs only if the previous one returned true: detach from documents
                    // when in use, delete children, then delete the stylesheet itself; the list
                    // item is removed only when all succeed.
                    if (count == 0 || dbCommands.RemoveStylesheetFromDocuments(id))
                    {
                        if (dbCommands.DeleteStylesheetChildren(id))
                        {
                            if (dbCommands.DeleteStylesheet(id))
                            {
                                lbStyles.Items.Remove(lbStyles.SelectedItem);
                            }
                        }
                    }
                }
            }
        }
    }

    public class StylesheetListSelectedEventArgs : EventArgs
    {
        private int _SelectedStylesheetId;
        public int SelectedStylesheetId
        {
            get { return _SelectedStylesheetId; }
            set { _SelectedStylesheetId = value; }
        }
        private string _SelectedStylesheetName;
        public string SelectedStylesheetName
        {
            get { return _SelectedStylesheetName; }
            set { _SelectedStylesheetName = value; }
        }

    }
}
