/*
 * Declares WPF drag-and-drop handlers: mouse-down and mouse-move on any item, drag-over on
 * document and category items, and drop only on category items.
 */
using System.Windows;
using System.Windows.Input;

namespace SingleFeeder
{
    public interface IDragAndDropHelper
    {

        void documentItem_DragOver(object sender, DragEventArgs e);

        void categoryItem_DragOver(object sender, DragEventArgs e);

        void anyItem_PreviewMouseDown(object sender, MouseButtonEventArgs e);

        void anyItem_MouseMove(object sender, MouseEventArgs e);

        void categoryItem_Drop(object sender, DragEventArgs e);
    }
}
