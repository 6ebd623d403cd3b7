/*
 * Four status values numbered 2 to 5; 0, the type's default, has no name.
 */
using System.Data.Common;
using System.Windows.Controls;

namespace SingleFeeder
{
    //values
    public enum TblStatusValue
    {
        Terminology = 2,
        ShowInSatellite = 3,
        Edited = 4,
        Translationterm = 5
    }
}
