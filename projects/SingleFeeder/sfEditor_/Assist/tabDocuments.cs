using Telerik.Windows.Controls;

namespace sfEditor_.Assist
{
    /// <summary>
    /// The save state of a document tab, kept in the tabObject that the tab's Tag holds.
    /// </summary>
    class tabDocuments
    {
        /// <summary>
        /// A tab without a tabObject is left as it is.
        /// </summary>
        public void setSaveStatusToSaved(RadTabItem item)
        {
            tabObject to = item.Tag as tabObject;
            if (to != null)
            {
                to.setSaveStatus(true);
            }
        }
    }
}
