using System.Configuration;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;

namespace SingleFeeder
{
    /// <summary>
    /// Constants shared by the converters, the editor and the add-in.
    /// </summary>
    public static class SFConstants
    {
        #region Text

        /// <summary>
        /// The non-breaking space (U+00A0) as the texts carry it.
        /// </summary>
        public const string NonBreakingSpace = "\u00A0";

        /// <summary>
        /// A token of digits only, as the move ids are written.
        /// </summary>
        public static readonly Regex regexDigits = new Regex(@"^\d+$");

        #endregion

        #region Font sizes

        /// <summary>
        /// Pixels (96 per inch) per point (72 per inch).
        /// </summary>
        public const double FontSizeMultiplier = 96.0 / 72.0;

        /// <summary>
        /// The standard font size in points.
        /// </summary>
        public const double standardFontSizeD = 12.0;

        #endregion

        #region Culture

        /// <summary>
        /// Key of the application setting that names a culture to test the UI in.
        /// </summary>
        public const string TestCultureSetting = "TestCulture";

        /// <summary>
        /// Sets the culture named by the application setting "TestCulture" on the current thread;
        /// without that setting the culture stays as it is.
        /// </summary>
        public static void SetTestCulture()
        {
            string name = ConfigurationManager.AppSettings[TestCultureSetting];
            if (!string.IsNullOrEmpty(name))
            {
                CultureInfo culture = CultureInfo.GetCultureInfo(name);
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }

        #endregion
    }
}
