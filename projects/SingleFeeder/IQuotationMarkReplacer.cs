/*
 * Names four quotation mark kinds: a start and an end for primary and for secondary marks.
 */
namespace SingleFeeder
{
    public enum QuotationMarkType
    {
        /// <summary>
        /// With no explicit values, PrimaryStart is 0 and SecondaryEnd is 3.
        /// </summary>
        PrimaryStart,
        PrimaryEnd,
        SecondaryStart,
        SecondaryEnd
    }
}
