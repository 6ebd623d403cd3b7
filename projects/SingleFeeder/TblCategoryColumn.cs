/*
 * Gives the four category table columns the fixed numbers 0 to 3.
 */
using System.Windows.Controls;

namespace SingleFeeder
{
    public enum TblCategoryColumn
    {
        id_category = 0,
        name = 1,
        parent_id = 2,
        tree = 3
    }
}
