/*
 * Gives the externesdocument table's eight columns the numbers 0 to 7.
 */
using System.Windows.Controls;

namespace SingleFeeder
{
    public enum TblExternesDocumentColumn
    {
        id_externesdocument = 0,
        user_id = 1,
        name = 2,
        data = 3,
        category_id = 4,
        commentary = 5,
        language_short_id = 6,
        statistic_id = 7
    }
}
