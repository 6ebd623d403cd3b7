namespace SingleFeeder
{
    /// <summary>
    /// A problem found while the translations of a book were read in, by translation set.
    /// </summary>
    public class TranslationDataError
    {
        public TranslationDataErrorType Type { get; set; }
        public int TranslationSetId { get; set; }
        public int SpanId { get; set; }
        /// <summary>True when the error concerns the source sentence, false for the target.</summary>
        public bool IsSource { get; set; }

        public override string ToString()
        {
            return string.Format("{0} ({1} {2})", Type, IsSource ? "source" : "target", TranslationSetId);
        }
    }
}
