// Stands in for the missing SFConstants: the shared constants that the code reads (here the ones
// of the span model).
using System.Text.RegularExpressions;

namespace SingleFeeder
{
    public static class SFConstants
    {
        /// <summary>The non-breaking space (U+00A0) as text.</summary>
        public const string NonBreakingSpace = "\u00A0";

        /// <summary>Standard font size in points.</summary>
        public const double standardFontSizeD = 12d;

        /// <summary>A text of digits only.</summary>
        public static readonly Regex regexDigits = new Regex(@"^\d+$", RegexOptions.Compiled);
    }
}
