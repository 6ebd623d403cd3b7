/*
 * Builds or extends a translation import report entry per category.
 */
namespace SingleFeeder
{
    public interface ITranslationImportReporter
    {
        TranslationReportEntry GetReportEntryForCategory(TranslationImportReportCategory category, TranslationReportEntry addTo = null);
    }
}
