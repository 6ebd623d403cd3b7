/*
 * Gives the database settings table's fifteen columns the fixed numbers 0 to 14, covering limits,
 * warning thresholds and last-update times.
 */
using System.Data.Common;
using System.Windows.Controls;

namespace SingleFeeder
{
    public enum TblDatabaseSettingsColumn
    {
        maxNumberOfTargetlanguages = 0,
        maxNumberOfNewDocumentsDuringLastYear = 1,
        maxTranslationPercentage = 2,
        maxPublishedPagesDuringLastYear = 3,
        maxReusageRate = 4,
        模具单束抽头数_TP = 5,
        模具标长_TL = 6,
        模具跳束数_PP = 7,
        模具进线抽头数_ND = 8,
        模款楞距_RR = 9,
        DbFileLimitWarn = 10,
        DbLastUpdatedTime = 11,
        LicenseLastUpdatedTime = 12,
        NumberOfLanguagesWarn = 13,
        NumberOfNodesWarn = 14
    }
}
