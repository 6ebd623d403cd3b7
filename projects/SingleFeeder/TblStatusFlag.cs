/*
 * Numbers status flags as plain ids, not bits. The values 2 and 3 equal TblStatusValue's
 * Terminology and ShowInSatellite, and 101 to 110 follow.
 */
using System;
using System.Data.Common;
using System.Windows.Controls;

namespace SingleFeeder
{
    //Flags
    public enum TblStatusFlag
    {
        isTerminology = 2,
        showInSatellite = 3,
        forDocuments = 101,
        forTranslations = 102,
        blocked = 103,
        translationInProgress = 104,
        Final = 105,
        Frozen = 106,
        Skip = 107,
        closed = 108,
        isAREDBinUSE = 109,
        isTranslatedInXAMLeditor = 110
    }
}
