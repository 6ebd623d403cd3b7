/*
 * Wraps a multi-select database tree view for one kind of node T, documents or pictures, together
 * with the categories they sit in. User actions become database calls first (Rename, Delete,
 * ChangeParent, ChangeCategory). Only when such a call succeeds is the DatabaseTreeViewBuilder
 * asked to update the visible items, after which the affected item or its parent category is
 * reselected and scrolled into view. Selection helpers look nodes up by id in the builder's Items
 * or Categories lists and highlight their tree items, while a shared doNotUncolor flag stops
 * UnColorAllItems from clearing earlier highlights. When T is DocumentNode and a DocumentTree is
 * present, selections are also handed to IMain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SingleFeeder {
    public class TreeViewHelper<T> where T: DatabaseNode {
        private DatabaseTreeViewBuilder<T> treeViewBuilder;
        private TreeViewMultiSelect trvDatabase;
        private IMain main;
        /// <summary>
        /// Null when the helper is not tied to a DocumentTree; labels then fall back to the generic
        /// document label, documents cannot be moved by drag and drop, and nothing is passed to
        /// IMain.
        /// </summary>
        private DocumentTree? tree;

        public TreeViewHelper(DatabaseTreeViewBuilder<T> treeViewBuilder, TreeViewMultiSelect trvDatabase, IMain main, DocumentTree? tree) {
            this.treeViewBuilder = treeViewBuilder;
            this.trvDatabase = trvDatabase;
            this.main = main;
            this.tree = tree;
        }

        #region labels
        /// <summary>
        /// Filled on first read and then cached; tree is only assigned in the constructor, so the
        /// cached text never needs refreshing.
        /// </summary>
        private string _itemLabel;
        public string ItemLabel {
            get {
                if (_itemLabel == null) {
                    if (tree.HasValue) {
                        _itemLabel = tree.Value.GetBookLabel();
                    } else {
                        _itemLabel = DatabaseItemType.Document.GetLabel();
                    }
                }
                return _itemLabel;
            }
        }

        private string _itemsLabel;
        /// <summary>
        /// Plural counterpart of ItemLabel, cached the same way; used in the category delete
        /// confirmation and error texts.
        /// </summary>
        public string ItemsLabel {
            get {
                if (_itemsLabel == null) {
                    if (tree.HasValue) {
                        _itemsLabel = tree.Value.GetBooksLabel();
                    } else {
                        _itemsLabel = DatabaseItemType.Document.GetPluralLabel();
                    }
                }
                return _itemsLabel;
            }
        }
        #endregion

        #region categories
        /// <param name="name">name of the new category</param>
        public void AddCategory(string name) {
            // Does nothing unless the current selection is a category, which becomes the parent of
            // the new one. Any exception is written to the console and rethrown to the caller.
            try {
                TreeViewItemMultiSelect selected;
                if (GetSelectedCategory(out selected)) {
                    TreeViewItemMultiSelect itemAdded;
                    // A false result leads to the name-exists message below, and the selection is
                    // left unchanged.
                    if (treeViewBuilder.AddNewCategory(selected, name, out itemAdded)) {
                        SelectTreeViewItem(itemAdded);
                        //select twice, because otherwise a problem with databaseGrid check lastitem and defaulttranslation
                        SelectTreeViewItem(itemAdded);
                    } else {
                        MessageBox.Show(SharedTextResources.TreeViewHelper_msgCategoryNameExists);
                    }
                }
            } catch (Exception ex) {
                SimpleHelper.ConsoleWriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// renames the selected category,
        /// if "cancel" is set to true the rename was canceled by pressing the cancel button
        /// if "success" is set to true the rename was performed successfully
        /// </summary>
        public void RenameCategory(out bool success, out bool cancel) {
            // Both flags stay false when nothing or a non-category is selected, when the category
            // id is 1 or lower, or when the new name is rejected, so callers must check both.
            success = cancel = false;
            TreeViewItemMultiSelect selected = SelectedItem;
            CategoryNode cat;
            if (selected != null && (cat = selected.Tag as CategoryNode) != null) {
                if (cat.Id > 1) {
                    //change Name
                    EnterNameDialog renameDialog = new EnterNameDialog(cat.Name, EnterNameDialog.EnterNameUsage.CategoryRename);
                    renameDialog.ShowDialog();
                    if (renameDialog.DialogResult == true) {
                        // The database rename happens first; the tree label is only updated after
                        // it succeeds.
                        if (cat.Rename(renameDialog.NewName)) {
                            //change Name in treeView
                            treeViewBuilder.ItemRenamed(cat, selected);

                            //so that it is in the center and not on the bottom (where is could be hidden behind the floating panel)
                            selected.IsSelected = false;
                            selected.IsSelected = true;
                            selected.BringIntoView();
                        } else {
                            MessageBox.Show(SharedTextResources.TreeViewHelper_msgCategoryNamealreadyTaken);
                            // Returns before success is set, so a taken name reports neither
                            // success nor cancel.
                            return;
                        }
                        success = true;
                    } else {
                        // Closing the dialog with anything but OK counts as cancel.
                        cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// deletes the selected category,
        /// if "cancel" is set to true the delete was aborted
        /// if "failure" is set to true there was an error during deletion
        /// if "success" is set to true the category was deleted successfully
        /// </summary>
        public void DeleteCategory(out bool success, out bool cancel, out bool failure) {
            // If more than one item is selected, the user is still asked to confirm, but on Yes
            // nothing is deleted and all three flags stay false.
            failure = cancel = success = false;
            if (this.trvDatabase.SelectedItem != null) {
                MessageBoxResult msgBoxResult = MessageBox.Show(string.Format(SharedTextResources.TreeViewHelper_msgCategoryDelete_Format, ItemsLabel), SharedTextResources.Warning, MessageBoxButton.YesNo);
                if (msgBoxResult == MessageBoxResult.Yes) {
                    if (this.trvDatabase.SelectedTreeViewItems.Count == 1) {
                        TreeViewItemMultiSelect selectedTVI = (TreeViewItemMultiSelect)this.trvDatabase.SelectedItem;

                        CategoryNode cat = selectedTVI.Tag as CategoryNode;

                        if (cat != null && cat.Id > 1) {
                            CategoryNode parentCat = cat.ParentCategory;

                            // The parent is read before Delete so its tree item can be reselected
                            // after the category is gone.
                            if (cat.Delete()) {
                                //delete in tree
                                if (!treeViewBuilder.CategoryDeleted(cat)) {
                                    failure = true;
                                    return;
                                }

                                // Toggling IsSelected off and on forces a fresh selection change,
                                // and BringIntoView scrolls the parent into sight.
                                TreeViewItemMultiSelect parentTVI = parentCat.RealItem;
                                parentTVI.IsSelected = false;
                                parentTVI.IsSelected = true;
                                parentTVI.BringIntoView();
                            } else {
                                MessageBox.Show(string.Format(SharedTextResources.TreeViewHelper_msgCategoryCannotBeDeleted_Format, ItemsLabel), SharedTextResources.ErrorHeader);
                                // A refused database delete is reported as cancel after the error
                                // box, not as failure.
                                cancel = true;
                                return;
                            }
                            success = true;
                        }
                    }
                } else {
                    cancel = true;
                }
            }
        }
        #endregion

        #region books and pictures
        /// <summary>
        /// deletes the selected document or picture,
        /// returns true if the delete was performed successfully
        /// </summary>
        public bool DeleteSelectedItem(out T node) {
            // node stays filled even when false is returned after it was read, so callers may see
            // a node that was not deleted.
            node = null;
            if (this.trvDatabase.SelectedTreeViewItems.Count == 1) {
                TreeViewItemMultiSelect tvi = (TreeViewItemMultiSelect)this.trvDatabase.SelectedItem;

                if (tvi.Tag is T) {
                    node = (T)tvi.Tag;
                    if (node != null) {
                        // Read before deletion, because the node's parent link is needed after it
                        // is removed.
                        CategoryNode parentCat = node.GetParentCategory();

                        // Short-circuiting means only the Delete matching the node's runtime type
                        // is called; a node of any other type yields false without a delete.
                        if (node is DocumentNode && (node as DocumentNode).Delete() ||
                            node is PictureNode && (node as PictureNode).Delete()) {

                            //delete in tree
                            if (!treeViewBuilder.ItemDeleted(node, tvi)) {
                                // The database row is already gone here, yet false is returned
                                // because the tree could not be updated.
                                return false;
                            }

                            TreeViewItemMultiSelect parentTVI = parentCat.RealItem;
                            parentTVI.IsSelected = false;
                            parentTVI.IsSelected = true;
                            parentTVI.BringIntoView();
                            return true;
                        } else {
                            return false;
                        }
                    }
                }
            }
            return false;
        }
        #endregion

        #region dragAndDrop
        public void DragAndDropFinished(object sender, DragAndDropFinishedEventArgs e) {
            // The same format text is used for categories, documents and pictures; the dropped
            // node's name fills it in.
            string errorFormat = SharedTextResources.TreeViewHelper_msgCategoryNotMoved_Format;

            CategoryNode targetCategory = e.TargetCategory;
            CategoryNode dropCategory = e.DropNode as CategoryNode;
            DocumentNode dropDocument = e.DropNode as DocumentNode;
            PictureNode dropPicture = e.DropNode as PictureNode;

            if (targetCategory != null) {
                if (dropCategory != null) {
                    //category
                    if (dropCategory.ParentId != targetCategory.Id) {
                        if (dropCategory.ChangeParent(targetCategory.Id)) {
                            if (treeViewBuilder.ParentChanged(dropCategory, targetCategory)) {
                                dropCategory.RealItem.IsSelected = true;
                            }
                        } else {
                            FGMessageBox.Show(String.Format(errorFormat, dropCategory.Name), null, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                        }
                    }
                } else if (dropDocument != null && tree.HasValue && typeof(T) == typeof(DocumentNode)) {
                    //document
                    if (dropDocument.CategoryId != targetCategory.Id) {
                        if (dropDocument.ChangeCategory(targetCategory.Id, tree.Value)) {
                            // The typeof check above makes T equal to DocumentNode, so the cast to
                            // T matches the dropped node's type.
                            if (treeViewBuilder.ParentChanged((T)Convert.ChangeType(dropDocument, typeof(T)), targetCategory)) {
                                dropDocument.RealItem.IsSelected = true;
                            }
                        } else {
                            FGMessageBox.Show(String.Format(errorFormat, dropDocument.Name), null, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                        }
                    }
                } else if (dropPicture != null && typeof(T) == typeof(PictureNode)) {
                    //picture
                    if (dropPicture.CategoryId != targetCategory.Id) {
                        if (dropPicture.ChangeCategory(targetCategory.Id)) {
                            if (treeViewBuilder.ParentChanged((T)Convert.ChangeType(dropPicture, typeof(T)), targetCategory)) {
                                dropPicture.RealItem.IsSelected = true;
                            }
                        } else {
                            FGMessageBox.Show(String.Format(errorFormat, dropPicture.Name), null, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                        }
                    }
                } else {
                    // Also reached when a document or picture is dropped onto a helper of the
                    // other node type.
                    Console.WriteLine("dropHelper_DragAndDropFinished: dropDocument, dropPicture and dropCategory are NULL");
                }
            } else {
                Console.WriteLine("dropHelper_DragAndDropFinished: targetCategory is NULL");
            }
        }
        #endregion region

        #region treeView
        /// <summary>
        /// selected is always set, even when false is returned, to the current item or null.
        /// </summary>
        public bool GetSelectedCategory(out TreeViewItemMultiSelect selected) {
            selected = this.SelectedItem;

            if (selected != null && selected.Tag is CategoryNode) {
                return true;
            } else
                return false;
        }

        /// <summary>
        /// Clears all highlights first so that only the given item stays highlighted.
        /// </summary>
        public void SelectTreeViewItem(TreeViewItemMultiSelect item) {
            this.UnColorAllItems();
            item.IsSelected = true;
            item.Highlight();
        }

        public void UnColorAllItems() {
            // Skipped while doNotUncolor is set by the multi-select helpers; otherwise it walks
            // the subtree under the first top-level item.
            if (!doNotUncolor && this.trvDatabase.Items.Count > 0) {
                recursiveCallOfUnColorAllItems(this.trvDatabase.Items[0] as TreeViewItemMultiSelect);
            }
        }

        /// <summary>
        /// Depth-first: the item itself is uncolored before each of its children in turn.
        /// </summary>
        private void recursiveCallOfUnColorAllItems(TreeViewItemMultiSelect curItem) {
            curItem.UnColor();
            foreach (TreeViewItemMultiSelect child in curItem.Items) {
                this.recursiveCallOfUnColorAllItems(child);
            }
        }

        public TreeViewItemMultiSelect SelectedItem {
            get {
                return this.trvDatabase.SelectedItem as TreeViewItemMultiSelect;
            }
        }

        /// <summary>
        /// Returns -1 when nothing is selected or the selected item is not a T, for example when a
        /// category is selected.
        /// </summary>
        public int SelectedId {
            get {
                TreeViewItemMultiSelect selected = this.SelectedItem;
                if (selected != null && selected.Tag is T) {
                    T node = (T)selected.Tag;
                    if (node != null) {
                        return node.GetId();
                    }
                }
                return -1;
            }
        }
        #endregion

        #region helpers
        /// <summary>
        /// Set only for the duration of AddSelectedItem, SelectItemsWithIds and
        /// SelectCategoriesWithIds so that highlights added in a loop are not wiped.
        /// </summary>
        private bool doNotUncolor = false;

        /// <summary>
        /// Adds an item to the existing multi-selection without clearing it; unknown ids are
        /// ignored.
        /// </summary>
        public void AddSelectedItem(int id) {
            T item = treeViewBuilder.Items.FirstOrDefault(node => id == node.GetId());
            if (item != null) {
                doNotUncolor = true;
                TreeViewItemMultiSelect treeViewItem = item.GetRealItem();
                trvDatabase.justSelectTreeViewItem(treeViewItem);
                // When the tree had no selection yet, IsSelected makes this item the tree's
                // SelectedItem as well.
                if (trvDatabase.SelectedItem == null) {
                    treeViewItem.IsSelected = true;
                }
                treeViewItem.Highlight();
                doNotUncolor = false;
            }
        }

        /// <summary>
        /// The selection is cleared even for an empty list. For ids [3, 7] and items with ids 3, 5
        /// and 7, the items 3 and 7 are selected and highlighted.
        /// </summary>
        public void SelectItemsWithIds(List<int> ids) {
            trvDatabase.SelectedTreeViewItems.Clear();

            if (ids.Count > 0) {
                doNotUncolor = true;

                // ids.Contains scans the list for every node, so the cost grows with the number of
                // items times the number of ids.
                var itemArray = treeViewBuilder.Items.Where(node => ids.Contains(node.GetId())).ToList();
                if (itemArray.Count > 0) {
                    foreach (TreeViewItemMultiSelect item in itemArray.Select(node => node.GetRealItem())) {
                        trvDatabase.justSelectTreeViewItem(item);
                        item.Highlight();
                    }

                    //for the mapwindow
                    if (typeof(T) == typeof(DocumentNode) && tree.HasValue) {
                        // Passes all matched documents at once, not one call per item.
                        main.AddSelectedBooks(itemArray.Select(node => (IDatabaseNode)node).ToList(), tree.Value);
                    }
                }
                doNotUncolor = false;
            }
        }

        /// <summary>
        /// Same pattern as SelectItemsWithIds, but matches categories by Id and nothing is passed
        /// to IMain.
        /// </summary>
        public void SelectCategoriesWithIds(List<int> ids) {
            trvDatabase.SelectedTreeViewItems.Clear();

            if (ids.Count > 0) {
                doNotUncolor = true;

                var itemArray = treeViewBuilder.Categories.Where(node => ids.Contains(node.Id)).ToList();
                if (itemArray.Count > 0) {
                    foreach (TreeViewItemMultiSelect item in itemArray.Select(node => node.RealItem)) {
                        trvDatabase.justSelectTreeViewItem(item);
                        item.Highlight();
                    }
                }
                doNotUncolor = false;
            }
        }

        /// <summary>
        /// selects the item in the treeView
        /// this is a function only by id, because it does no make sense to pass it a document/picture
        /// </summary> 
        public void SelectItem(int id) {
            // Unknown ids leave the tree unchanged.
            var item = treeViewBuilder.Items.FirstOrDefault(node => node.GetId() == id);

            if (item != null) {
                TreeViewItemMultiSelect treeViewItem = item.GetRealItem();                

                // Selected twice for the same reason given in AddCategory.
                SelectTreeViewItem(treeViewItem);
                SelectTreeViewItem(treeViewItem);

                //for the mapwindow
                if (typeof(T) == typeof(DocumentNode) && tree.HasValue) {
                    main.AddSelectedBook(item, tree.Value);
                }

                // Expanding every ancestor makes the newly selected item visible in the tree.
                ExpandParentCategories(item);
            }
        }

        private void ExpandParentCategories(T item) {
            ExpandParentCategory(item.GetParentCategory());
        }

        /// <summary>
        /// Walks up through ParentCategory until null, expanding each category on the way.
        /// </summary>
        private void ExpandParentCategory(CategoryNode categoryNode) {
            if (categoryNode != null) {
                categoryNode.RealItem.IsExpanded = true;
                ExpandParentCategory(categoryNode.ParentCategory);
            }
        }

        /// <summary>
        /// Depth-first search through the subtree under curChild for the item whose tag has the
        /// given id; returns null when none is found.
        /// </summary>
        private TreeViewItemMultiSelect getItemWithId(int id, TreeViewItemMultiSelect curChild) {
            if (curChild.Tag != null && DatabaseNode.GetId(curChild.Tag) == id) {
                return curChild;
            } else {
                TreeViewItemMultiSelect temp;
                foreach (TreeViewItemMultiSelect child in curChild.Items) {
                    if (curChild.Tag != null && DatabaseNode.GetId(curChild.Tag) == id) {
                        return child;
                    }
                    temp = this.getItemWithId(id, child);
                    if (temp != null) {
                        return temp;
                    }
                }
                return null;
            }
        }
        #endregion
    }
}
