/*
 * Carries the outcome of a drag-and-drop: the database node that was dropped and the category node
 * it landed on, both set by whoever raises the event.
 */
using System;

namespace SingleFeeder
{
    public class DragAndDropFinishedEventArgs : EventArgs
    {
        CategoryNode targetCategory;

        /// <summary>
        /// 拖拽目的类节点
        /// </summary>
        public CategoryNode TargetCategory
        {
            get => targetCategory;
            set => targetCategory = value;
        }

        DatabaseNode dropNode;

        /// <summary>
        /// 拖拽节点
        /// </summary>
        public DatabaseNode DropNode
        {
            get => dropNode;
            set => dropNode = value;
        }
    }
}
