/*
 * Gives the database statistics table's seventeen columns the fixed numbers 0 to 16. They cover
 * language, document, span and page counts, translation and reuse rates, and the created and
 * modified stamps.
 */
namespace SingleFeeder
{
    public enum TblDatabaseStatisticsColumn
    {
        id_database_statistics = 0,
        numberOfCurrentTargetlanguages = 1,
        numberOfNewDocuments_DuringLastYear = 2,
        characterSumOfNewMainLanguageSpans_DuringLastYear = 3,
        numberOfNewMainLanguageSpans_DuringLastYear = 4,
        numberOfMainLanguageSpans_Overall = 5,
        numberOfNewPages_DuringLastYear = 6,
        pagesMainLanguage_Overall = 7,
        pagesMainLanguage_Translated_Overall = 8,
        translationPercentage = 9,
        publishedPages_DuringLastYear = 10,
        reusageRate = 11,
        pages_overall = 12,
        spanCount_overall = 13,
        documents_overall = 14,
        created_on = 15,
        modified_on = 16
    }
}
