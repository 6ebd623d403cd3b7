namespace SingleFeeder
{
    public enum QuotationMarkType
    {
        PrimaryStart,
        PrimaryEnd,
        SecondaryStart,
        SecondaryEnd
    }

    public enum QuotationMarkReplacementResult
    {
        /// <summary>
        /// The values are bits, for example SkippedPrimary | SkippedSecondary is 6; none is 0.
        /// </summary>
        NoQuotationMarks = 1,
        SkippedPrimary = 2,
        SkippedSecondary = 4,
        Error = 8,
        NoRecord = 16,
        Converted = 32,
    }
}
