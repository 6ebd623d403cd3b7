/*
 * Holds one validation problem found while checking a correction, either in a field or in span
 * segmentation, with its paragraph and translation set.
 */
using System;

namespace SingleFeeder
{
    public class CorrectionValidationError
    {
        public enum ErrorType : int { FieldError, SegmentationError }

        public ErrorType Type { get; set; }

        public SpanSegmentationConflict? SegmentationErrorType { get; set; }

        public string FieldCode { get; set; }

        public string Error { get; set; }

        public string ParagraphText { get; set; }

        public int TranslationSetId { get; set; }
    }
}
