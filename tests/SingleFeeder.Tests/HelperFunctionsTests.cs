/*
 * Checks the IHelperFunctions jobs that run without WPF, using the instance that SF_Resolver
 * returns: checksum, safe file names, unit conversion at 96 pixels per inch, space and tab
 * escaping, temp folders, file locking, hex parsing and clearing a reference. Each test feeds
 * fixed input and compares exact results.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace SingleFeeder.Tests
{
    /// <summary>
    /// The jobs of IHelperFunctions that run without WPF, in the module that SF_Resolver loads.
    /// </summary>
    public class HelperFunctionsTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test resolves the helper again.
        /// </summary>
        private readonly IHelperFunctions helper = SF_Resolver.Resolve<IHelperFunctions>();

        [Fact]
        public void CRC32OfStringGivesTheStandardChecksumInHex()
        {
            // "123456789" is the standard CRC-32 check input; its checksum is expected as eight
            // lowercase hex digits.
            Assert.Equal("cbf43926", (string)helper.CRC32OfString("123456789"));
        }

        [Fact]
        public void SafeFileNamesReplaceWhatWindowsRefuses()
        {
            // By default ':', '?' and '*' each become '_'; with true the '*' is kept, so only ':'
            // and '?' are replaced.
            Assert.Equal("a_b__.txt", (string)helper.GetSafeFileName("a:b?*.txt"));
            Assert.Equal("a_b_*.txt", (string)helper.GetSafeFileName("a:b?*.txt", true));
            // The parts are joined with '_' and the empty variant is skipped, so only one
            // underscore stands between v1 and v2.
            Assert.Equal("Manual_v1_v2_de-DE", (string)helper.BuildFileName("Manual", new[] { "v1", "", "v2" }, "de-DE"));
        }

        [Fact]
        public void UnitsConvertToPixelsAt96PerInch()
        {
            // 12 pt × 96 / 72 = 16 px.
            Assert.Equal(16, (double)helper.PointsToPixels(12), 6);
            // 2.54 cm is one inch, so the result is 96 px, returned as text.
            Assert.Equal("96", (string)helper.FormatCentimetresToPixels(2.54));
            // 0.5 in × 96 = 48 px.
            Assert.Equal(48, (double)helper.ToPixels(0.5, SizeUnit.@in), 6);
            // The text "16" gives 16 px × 72 / 96 = 12 pt; on the next line, text that cannot be
            // parsed gives the standard font size instead.
            Assert.Equal(12, (double)helper.PixelsToPoints("16"), 6);
            Assert.Equal(SFConstants.standardFontSizeD, (double)helper.PixelsToPoints("x"));
        }

        [Fact]
        public void SpaceAndTabRoundTrip()
        {
            // The input holds a space, a tab and a literal "%20", so the round trip must also keep
            // a %20 that was already there.
            string text = "a b\t%20c";
            string replaced = helper.ReplaceSpaceAndTab(text);

            Assert.DoesNotContain(" ", replaced);
            Assert.Equal(text, (string)helper.RevertSpaceAndTab(replaced));
        }

        [Fact]
        public void TempFolderIsNewAndCheckDirectoryFindsIt()
        {
            string folder = helper.GetTempFolderName();

            Assert.Empty(Directory.GetFileSystemEntries(folder));
            // Only the directory part of the path is checked: the folder exists although file.docx
            // does not, while a missing subfolder gives false.
            Assert.True((bool)helper.checkIfDirectoryExists(Path.Combine(folder, "file.docx")));
            Assert.False((bool)helper.checkIfDirectoryExists(Path.Combine(folder, "missing", "file.docx")));
            // Directory.Delete without recursion succeeds only because the test created nothing
            // inside the folder.
            Directory.Delete(folder);
        }

        [Fact]
        public void AFileOpenedExclusivelyIsLocked()
        {
            var file = new FileInfo(Path.GetTempFileName());
            // FileShare.None keeps the file open exclusively until the using block ends.
            using (file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                Assert.True((bool)helper.IsFileLocked(file));

            // Once the handle is closed, the same FileInfo reports the file as unlocked.
            Assert.False((bool)helper.IsFileLocked(file));
            file.Delete();
        }

        [Fact]
        public void HexWordsParseIntoBytes()
        {
            byte[] bytes;
            // Two hex digits make one byte: "00ff10" gives 0, 255 and 16.
            Assert.True(helper.ParseHexWord("00ff10", out bytes));
            Assert.Equal(new byte[] { 0, 255, 16 }, bytes);
            // 'g' is not a hex digit, so parsing fails.
            Assert.False((bool)helper.ParseHexWord("0g", out bytes));
        }

        [Fact]
        public void ClearAndGarbageCollectDropsTheReference()
        {
            object value = new object();
            // The ref parameter lets the helper set the caller's own variable to null.
            helper.ClearAndGarbageCollect(ref value);

            Assert.Null(value);
        }
    }
}
