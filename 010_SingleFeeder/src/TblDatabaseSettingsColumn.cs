using System.Data.Common;
using System.Windows.Controls;

namespace SingleFeeder
{
    /// <summary>
    /// The values are explicit from 0 to 4, and each max setting pairs with a statistic column.
    /// </summary>
    public enum TblDatabaseSettingsColumn
    {
        maxNumberOfTargetlanguages = 0,
        maxNumberOfNewDocumentsDuringLastYear = 1,
        maxTranslationPercentage = 2,
        maxPublishedPagesDuringLastYear = 3,
        maxReusageRate = 4
    }
}
