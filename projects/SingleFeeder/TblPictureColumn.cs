/*
 * Gives the picture table's fifteen columns the numbers 0 to 14, covering data, CRC32, size,
 * version, picture set and language.
 */
using System.Windows.Controls;

namespace SingleFeeder
{
    public enum TblPictureColumn
    {
        id_picture = 0,
        user_id = 1,
        name = 2,
        data = 3,
        crc32 = 4,
        datatyp = 5,
        svg = 6,
        width = 7,
        height = 8,
        category_id = 9,
        statistic_id = 10,
        version = 11,
        id_picture_set = 12,
        languages_short_id = 13,
        unsupported = 14
    }
}
