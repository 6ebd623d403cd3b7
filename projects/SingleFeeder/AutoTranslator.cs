using System.Collections.Generic;
using System.Linq;

namespace SingleFeeder
{
    /// <summary>
    /// Translates sentences from the translations of their duplicates (translation memory): a
    /// duplicate's target is taken over and given the uniform style of the sentence to translate.
    /// </summary>
    public partial class AutoTranslator
    {
        /// <summary>[translationId][duplicate translationId][source spans]</summary>
        private readonly Dictionary<int, Dictionary<int, List<SFSpan>>> duplicateSourceSpans;
        /// <summary>[translationId][duplicate translationId][target spans]</summary>
        private readonly Dictionary<int, Dictionary<int, List<SFSpan>>> proposedTargetSpans;
        private readonly SFSpanHelper spanHelper = new SFSpanHelper();

        public AutoTranslator(string sourceLangShort, string targetLangShort)
            : this(sourceLangShort, targetLangShort, null, null)
        {
        }

        public AutoTranslator(string sourceLangShort, string targetLangShort,
            Dictionary<int, Dictionary<int, List<SFSpan>>> duplicateSourceSpans,
            Dictionary<int, Dictionary<int, List<SFSpan>>> proposedTargetSpans)
        {
            SourceLangShort = sourceLangShort;
            TargetLangShort = targetLangShort;
            this.duplicateSourceSpans = duplicateSourceSpans ?? new Dictionary<int, Dictionary<int, List<SFSpan>>>();
            this.proposedTargetSpans = proposedTargetSpans ?? new Dictionary<int, Dictionary<int, List<SFSpan>>>();
        }

        public string SourceLangShort { get; private set; }
        public string TargetLangShort { get; set; }

        /// <summary>
        /// Translates the source spans of a translation id with the translations proposed for
        /// <paramref name="translationIdSource"/>. The proposal of a duplicate whose source equals the
        /// spans exactly is taken as it is (isModified false); otherwise the first proposal gets the
        /// uniform style of the spans (isModified true). False when nothing is proposed.
        /// </summary>
        public bool AutoTranslate(int translationId, List<SFSpan> spansSource, int translationIdSource, out List<SFSpan> spansAutoTranslation, out bool isModified)
        {
            spansAutoTranslation = null;
            isModified = false;
            Dictionary<int, List<SFSpan>> proposals;
            if (spansSource == null || !proposedTargetSpans.TryGetValue(translationIdSource, out proposals) || proposals.Count == 0)
            {
                return false;
            }
            Dictionary<int, List<SFSpan>> duplicates;
            duplicateSourceSpans.TryGetValue(translationIdSource, out duplicates);
            KeyValuePair<int, List<SFSpan>> chosen = proposals.FirstOrDefault(pair => duplicates != null && duplicates.ContainsKey(pair.Key)
                && duplicates[pair.Key].SpansEqual(spansSource, false) && pair.Value != null && pair.Value.Count > 0);
            isModified = chosen.Value == null;
            if (isModified)
            {
                chosen = proposals.FirstOrDefault(pair => pair.Value != null && pair.Value.Count > 0);
                if (chosen.Value == null)
                {
                    return false;
                }
            }
            spansAutoTranslation = CopySpans(chosen.Value, translationId);
            if (isModified)
            {
                spanHelper.CopyUniformStyle(spansSource, spansAutoTranslation, false);
            }
            return true;
        }

        private static List<SFSpan> CopySpans(List<SFSpan> spans, int translationId)
        {
            return spans.Select(span => new SFSpan(span) { TranslationSetId = translationId }).ToList();
        }
    }
}
