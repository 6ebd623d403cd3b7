using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace SingleFeeder
{
    /// <summary>
    /// The jobs of IHelperFunctions that need no WPF type: checksums, file names, files and
    /// folders, text and unit conversion, metafiles. No member names a WPF type, so this class
    /// loads and runs where WPF is missing (Mono).
    /// </summary>
    public class HelperFunctionsBase
    {
        #region Fields

        /// <summary>
        /// The characters Windows refuses in a file name, the same on every system.
        /// </summary>
        private static readonly char[] invalidFileNameChars =
            "\"<>|:*?\\/".Concat(Enumerable.Range(0, 32).Select(i => (char)i)).ToArray();

        private const double pixelsPerInch = 96.0;
        private const double centimetresPerInch = 2.54;
        private const char fileNamePartSeparator = '_';

        #endregion

        #region Helper

        /// <summary>
        /// The CRC-32 of the text's bytes in the system encoding, as eight lower-case hex digits.
        /// </summary>
        public string CRC32OfString(string s)
        {
            return new SimpleImageHelper().CRC32OfString(s);
        }

        public bool ParseHexWord(string word, out byte[] bytes)
        {
            bytes = null;
            if (word == null || word.Length % 2 != 0)
                return false;
            var result = new byte[word.Length / 2];
            for (int i = 0; i < result.Length; i++)
            {
                if (!byte.TryParse(word.Substring(2 * i, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out result[i]))
                    return false;
            }
            bytes = result;
            return true;
        }

        public void ClearAndGarbageCollect<T>(ref T value)
        {
            value = default(T);
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        #endregion

        #region File names

        /// <summary>
        /// Every character that Windows refuses in a file name becomes '_'; '*' stays when
        /// preserveAsterisk is set (for search patterns).
        /// </summary>
        public string GetSafeFileName(string unsafeFileName, bool preserveAsterisk)
        {
            var safe = new StringBuilder(unsafeFileName);
            for (int i = 0; i < safe.Length; i++)
            {
                if (invalidFileNameChars.Contains(safe[i]) && !(preserveAsterisk && safe[i] == '*'))
                    safe[i] = '_';
            }
            return safe.ToString();
        }

        public string GetSafeFileName(string unsafeFileName)
        {
            return GetSafeFileName(unsafeFileName, false);
        }

        public string BuildFileName(string documentName, string language)
        {
            return BuildFileName(documentName, Enumerable.Empty<string>(), language);
        }

        /// <summary>
        /// The document name, the versions and the language joined by '_' (empty parts left out),
        /// made safe as a file name; the caller adds the extension.
        /// </summary>
        public string BuildFileName(string documentName, IEnumerable<string> versions, string language)
        {
            var parts = new[] { documentName }.Concat(versions ?? Enumerable.Empty<string>()).Concat(new[] { language });
            return GetSafeFileName(string.Join(fileNamePartSeparator.ToString(), parts.Where(part => !string.IsNullOrEmpty(part))));
        }

        #endregion

        #region Files and folders

        /// <summary>
        /// A new empty folder under the temp path.
        /// </summary>
        public string GetTempFolderName()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// True when the folder that the file name points into exists.
        /// </summary>
        public bool checkIfDirectoryExists(string filename)
        {
            string directory = string.IsNullOrEmpty(filename) ? null : Path.GetDirectoryName(Path.GetFullPath(filename));
            return directory != null && Directory.Exists(directory);
        }

        /// <summary>
        /// True when the file exists and cannot be opened for exclusive use.
        /// </summary>
        public bool IsFileLocked(FileInfo file)
        {
            if (!file.Exists)
                return false;
            try
            {
                using (file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
            }
            catch (IOException)
            {
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region Space and tab

        /// <summary>
        /// Writes '%', ' ' and tab as "%25", "%20" and "%09", so the text holds no blanks.
        /// </summary>
        public string ReplaceSpaceAndTab(string text)
        {
            return text.Replace("%", "%25").Replace(" ", "%20").Replace("\t", "%09");
        }

        public string RevertSpaceAndTab(string text)
        {
            return text.Replace("%09", "\t").Replace("%20", " ").Replace("%25", "%");
        }

        #endregion

        #region Unit conversion

        public double PointsToPixels(double fontSizePoints)
        {
            return fontSizePoints * SFConstants.FontSizeMultiplier;
        }

        public string FormatPointsToPixels(double fontSizePoints)
        {
            return PointsToPixels(fontSizePoints).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Unreadable text gives the standard font size.
        /// </summary>
        public double PixelsToPoints(string fontSizePixels)
        {
            double pixels;
            if (!double.TryParse(fontSizePixels, NumberStyles.Any, CultureInfo.InvariantCulture, out pixels))
                return SFConstants.standardFontSizeD;
            return pixels / SFConstants.FontSizeMultiplier;
        }

        public double CentimetresToPixels(double cm)
        {
            return cm / centimetresPerInch * pixelsPerInch;
        }

        public string FormatCentimetresToPixels(double cm)
        {
            return CentimetresToPixels(cm).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Pixels at 96 per inch from cm, mm, inches, points (1/72 in) or picas (12 pt).
        /// </summary>
        public double ToPixels(double size, SizeUnit unit)
        {
            switch (unit)
            {
                case SizeUnit.cm: return CentimetresToPixels(size);
                case SizeUnit.mm: return CentimetresToPixels(size / 10);
                case SizeUnit.@in: return size * pixelsPerInch;
                case SizeUnit.pt: return PointsToPixels(size);
                case SizeUnit.pc: return PointsToPixels(size * 12);
                default: return size;
            }
        }

        #endregion

        #region Images

        /// <summary>
        /// Converts a metafile (WMF/EMF) into a PNG.
        /// </summary>
        public void ConvertMetafile(Stream streamIn, Stream streamOut)
        {
            using (var metafile = new Metafile(streamIn))
            {
                metafile.Save(streamOut, ImageFormat.Png);
            }
        }

        #endregion
    }
}
