/*
 * Conflict kinds whose values are distinct powers of two, so they can be OR-combined; None is
 * zero.
 */
namespace SingleFeeder
{
    public enum SpanSegmentationConflict
    {
        None = 0,
        MultipleSegmentsInTranslationUnit = 1,
        SegmentLargerThanTranslatonUnit = 2,
        BoundariesNotMatching = 4,
        TextOutside = 8,
        InvalidWhitespacesStartEnd = 16,
        FullWhitespace = 32,
        TranslationIdNotAllowed = 64,

    }
}
