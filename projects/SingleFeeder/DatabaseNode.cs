namespace SingleFeeder
{
    /// <summary>
    /// Base class of the tree nodes CategoryNode, DocumentNode and PictureNode. Each node keeps
    /// its own Id, ParentCategory and RealItem; these accessors read them by the node's type.
    /// </summary>
    public abstract class DatabaseNode : IDatabaseNode
    {
        /// <summary>
        /// The Id of a category, document or picture node; -1 for any other object.
        /// </summary>
        public static int GetId(object node)
        {
            if (node is CategoryNode)
                return ((CategoryNode)node).Id;
            if (node is DocumentNode)
                return ((DocumentNode)node).Id;
            if (node is PictureNode)
                return ((PictureNode)node).Id;
            return -1;
        }

        /// <summary>
        /// The Name of a category, document or picture node; empty for any other object.
        /// </summary>
        public static string GetName(object node)
        {
            if (node is CategoryNode)
                return ((CategoryNode)node).Name;
            if (node is DocumentNode)
                return ((DocumentNode)node).Name;
            if (node is PictureNode)
                return ((PictureNode)node).Name;
            return string.Empty;
        }

        public int GetId()
        {
            return GetId(this);
        }

        public CategoryNode GetParentCategory()
        {
            if (this is CategoryNode)
                return ((CategoryNode)this).ParentCategory;
            if (this is DocumentNode)
                return ((DocumentNode)this).ParentCategory;
            if (this is PictureNode)
                return ((PictureNode)this).ParentCategory;
            return null;
        }

        public TreeViewItemMultiSelect GetRealItem()
        {
            if (this is CategoryNode)
                return ((CategoryNode)this).RealItem;
            if (this is DocumentNode)
                return ((DocumentNode)this).RealItem;
            if (this is PictureNode)
                return ((PictureNode)this).RealItem;
            return null;
        }
    }
}
