// Stands in for the missing SFConstants: the constants that the code calls and that nothing
// declares (here the members that SimpleHelper uses).
namespace SingleFeeder
{
    public static class SFConstants
    {
        #region font size

        /// <summary>Pixels per point (96 dpi / 72 points per inch).</summary>
        public const double FontSizeMultiplier = 96.0 / 72.0;

        /// <summary>The font size in points where none is given.</summary>
        public const double standardFontSizeD = 12.0;

        #endregion
    }
}
