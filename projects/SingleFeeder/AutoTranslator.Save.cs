using System.Collections.Generic;

namespace SingleFeeder
{
    /// <summary>
    /// Auto translations written to the database (through the XamlValidator).
    /// </summary>
    public partial class AutoTranslator
    {
        private XamlValidator validator;

        private XamlValidator Validator
        {
            get { return validator ?? (validator = new XamlValidator(string.Empty)); }
        }

        /// <summary>
        /// Writes the translation of a duplicate: the target spans with the uniform style of the
        /// duplicate's source.
        /// </summary>
        public bool TryAutoTranslateAndSave(List<SFSpan> duplicateSourceSpans, List<SFSpan> sourceSpans, List<SFSpan> targetSpans, out List<SFSpan> defaultSpans, ref int translationId, ref int targetSpanId)
        {
            defaultSpans = CopySpans(targetSpans, translationId);
            if (!duplicateSourceSpans.SpansEqual(sourceSpans, false))
            {
                spanHelper.CopyUniformStyle(duplicateSourceSpans, defaultSpans, false);
            }
            int styleSetId = -1;
            return Validator.SaveSpansInDatabase(defaultSpans, TargetLangShort, true, ref translationId, ref styleSetId, ref targetSpanId);
        }

        /// <summary>The edited spans, given the uniform style (and comments) of the variant, replace the variant.</summary>
        public bool AutoTranslateUsingUniformStyle(List<SFSpan> variantSpans, List<SFSpan> editedSpans, int translationId, int spanId)
        {
            List<SFSpan> spans = CopySpans(editedSpans, translationId);
            spanHelper.CopyUniformStyle(variantSpans, spans, true);
            return Save(spans, translationId, spanId);
        }

        /// <summary>The edited spans replace the variant as they are.</summary>
        public bool AutoTranslateSimple(List<SFSpan> variantSpans, List<SFSpan> editedSpans, int translationId, int spanId)
        {
            return Save(CopySpans(editedSpans, translationId), translationId, spanId);
        }

        private bool Save(List<SFSpan> spans, int translationId, int spanId)
        {
            int styleSetId = -1;
            return Validator.SaveSpansInDatabase(spans, TargetLangShort, true, ref translationId, ref styleSetId, ref spanId);
        }
    }
}
