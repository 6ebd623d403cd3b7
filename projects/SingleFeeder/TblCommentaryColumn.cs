/*
 * Gives the four commentary table columns the fixed numbers 0 to 3.
 */
using System.Data.Common;
using System.Windows.Controls;

namespace SingleFeeder
{
    public enum TblCommentaryColumn
    {
        id_commentary = 0,
        text = 1,
        user_id = 2,
        creationdate = 3
    }
}
