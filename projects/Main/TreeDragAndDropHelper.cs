using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SingleFeeder
{
    /// <summary>
    /// Drag and drop of the items of one tree of the main window. A category or book dropped on a
    /// category raises DragAndDropFinished (handled by TreeViewHelper.DragAndDropFinished, which
    /// moves it); a book also carries the "moveItem" SFDropContainer that the editor's drop
    /// inserts as a module.
    /// </summary>
    public class TreeDragAndDropHelper : IDragAndDropHelper
    {
        #region Fields

        /// <summary>
        /// The data name that the editor's drop reads.
        /// </summary>
        private const string dataFormat = "moveItem";

        private Point startPoint;
        private TreeViewItemMultiSelect dragItem;

        #endregion

        public event EventHandler<DragAndDropFinishedEventArgs> DragAndDropFinished;

        #region IDragAndDropHelper

        /// <summary>
        /// Tunnels from the outer items in: the item pressed last is the innermost one.
        /// </summary>
        public void anyItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(null);
            dragItem = sender as TreeViewItemMultiSelect;
        }

        public void anyItem_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                dragItem = null;
                return;
            }
            Vector diff = startPoint - e.GetPosition(null);
            if (dragItem != null && (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance))
            {
                TreeViewItemMultiSelect item = dragItem;
                dragItem = null;
                // the outer items get the event next: only one drag starts
                e.Handled = true;
                DragDrop.DoDragDrop(item, new DataObject(dataFormat, CreateDropContainer(item.Tag as DatabaseNode)), DragDropEffects.Move | DragDropEffects.Copy);
            }
        }

        /// <summary>
        /// Nothing is dropped on a book.
        /// </summary>
        public void documentItem_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        public void categoryItem_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = GetDropNode(sender, e) != null ? DragDropEffects.Move : DragDropEffects.None;
            e.Handled = true;
        }

        public void categoryItem_Drop(object sender, DragEventArgs e)
        {
            DatabaseNode node = GetDropNode(sender, e);
            e.Handled = true;
            if (node != null && DragAndDropFinished != null)
            {
                DragAndDropFinished(this, new DragAndDropFinishedEventArgs { TargetCategory = (CategoryNode)((TreeViewItemMultiSelect)sender).Tag, DropNode = node });
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// A book with its stored XAML, as the editor inserts it; a category with its node only.
        /// </summary>
        private static SFDropContainer CreateDropContainer(DatabaseNode node)
        {
            DocumentNode book = node as DocumentNode;
            if (book == null)
            {
                return new SFDropContainer(DatabaseItemType.Category) { Node = node };
            }
            return new SFDropContainer(DatabaseItemType.Document)
            {
                Node = book,
                Id = book.Id,
                Name = book.Name,
                KatId = book.CategoryId,
                XAML = SF_Resolver.Resolve<IDatabaseCommands>().GetDocumentXml(book.Id)
            };
        }

        /// <summary>
        /// The node dragged from a tree that may go into the category item: a book, or a category
        /// that is neither this category nor one of its parents (it would go below itself); else
        /// null.
        /// </summary>
        private static DatabaseNode GetDropNode(object sender, DragEventArgs e)
        {
            SFDropContainer container = e.Data.GetData(dataFormat) as SFDropContainer;
            CategoryNode target = ((FrameworkElement)sender).Tag as CategoryNode;
            if (container == null || target == null || !(container.Node is DocumentNode || container.Node is CategoryNode))
            {
                return null;
            }
            for (CategoryNode category = target; category != null; category = category.ParentCategory)
            {
                if (category == container.Node)
                {
                    return null;
                }
            }
            return container.Node;
        }

        #endregion
    }
}
