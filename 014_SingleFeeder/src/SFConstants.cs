// Stands in for the missing SFConstants: constants shared across the code (here the members the
// MIF converters use).
namespace SingleFeeder
{
    public static class SFConstants
    {
        #region NonBreakingSpace

        /// <summary>The non-breaking space (U+00A0) as the editor text holds it.</summary>
        public const string NonBreakingSpace = "\u00A0";

        #endregion
    }
}
