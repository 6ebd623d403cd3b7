/*
 * Plain data holder pairing a source sentence with its target sentence as span lists, along with a
 * translation id, source checksum string, wrapper and group.
 */
using System.Collections.Generic;

namespace SingleFeeder
{
    internal class ExcelSentencePair
    {
        #region Properties
        public int TranslationId { get; set; }
        public string SourceCRC32 { get; set; }
        public List<SFSpan> SourceSentence { get; set; }
        public List<SFSpan> TargetSentence { get; set; }
        public SentenceWrapper SourceSentenceWrapper { get; set; }
        public TranslationGroupEqBounds Group { get; set; }
        #endregion
    }
}
