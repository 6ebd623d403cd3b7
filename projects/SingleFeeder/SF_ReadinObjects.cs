/*
 * Names the outcome of reading in one translation, the top-level categories of an import report,
 * and the bit kinds of reporting issues.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace SingleFeeder
{
    public enum TranslationReadInStatus
    {
        /// <summary>
        /// Valid has the value 0, so an unassigned field of this type reads as Valid.
        /// </summary>
        Valid,
        Disabled,

        MissingDuplicate,
        TextsNotEqual,
        MissingDuplicateNewText,

        SpanChangeNotAllowed,

        TranslationUnitBlocked,

        FormatsMissing,

        BadImageTranslation,

        BadFieldTranslation,

        BadXRefTranslation,

        BadVariableTranslation,

        StyleBoundsError,
        StyleSimplificationError,

        UnknownError,
        AlreadyTranslated,
        Ambiguous,
        AutoTranslated,
        BadTextChange,
        OriginalSpansChanged,
        OriginalSpansNotFound,
        StyleMismatch,
        OriginalSpansNotFoundTranslationIsFieldCode,
        OriginalSpansNotFoundTranslationLinkedElsewhere,
        FORMAT_VARIANTS_DISCREPANT,
        SOURCE_OCCURRENCE_USED_MULTIPLE_TIMES,
        FormatOrTerminologyChange,
        SpanChangeStarted
    }

    //reporting
    public enum TranslationImportReportCategory
    {
        Empty = 0,

        UnknownError,

        UnknownErrorContinue,

        UnknownRowErrors,

        FileFormatErrors,

        FundamentalErrorsInData,

        SentenceSegmentationErrors,

        ErrorsAndWarnings,

        ReportingIssues,

        NotMovedToFinishedFolder,
        /// <summary>
        /// The members before this one count up from 0 to 9, ending at NotMovedToFinishedFolder.
        /// The values 10, 11 and 13 have no name.
        /// </summary>
        ColumnHeaderLanguageMismatch = 12,
        Misc = 14

    }

    /// <summary>
    /// Apart from Empty, each value is a separate bit, so issues can be or-ed together: TextChanges
    /// | TextLengths is 5, which has no member name of its own.
    /// </summary>
    public enum ReportingIssuesCategory
    {
        Empty = 0,

        TextChanges = 1,

        UserComments = 2,

        TextLengths = 4,
        MissingSource = 0x8,
        WILL_BE_SAVED = 0x10,
        EmptyText = 0x20
    }
}
