using System.Collections;
using System.Windows.Controls;

namespace SingleFeeder
{
    /// <summary>
    /// The list of found translations in UCSearchResults: a ListBox whose selection can be set
    /// from outside as a whole.
    /// </summary>
    public class SearchResultListBox : ListBox
    {
        /// <summary>
        /// Replaces the selection with the given items (SelectionMode Multiple or Extended).
        /// </summary>
        public void SelectItems(IEnumerable items)
        {
            SetSelectedItems(items);
        }
    }
}
