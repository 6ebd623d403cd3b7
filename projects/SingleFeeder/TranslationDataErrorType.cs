/*
 * Declares nine named values, StyleBounds through NoDependentSetInBook, numbered from zero in
 * declaration order.
 */
namespace SingleFeeder
{
    public enum TranslationDataErrorType
    {
        StyleBounds,
        Simplification,
        UnknownErrorFallback,
        AutoTranslation,
        Exception,
        RowError,
        Unknown,
        DependentSetInAnotherBook,
        NoDependentSetInBook
    }
}
