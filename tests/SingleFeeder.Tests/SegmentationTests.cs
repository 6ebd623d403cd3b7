/*
 * Tests two segmentation helpers. MatchReplacer rebuilds a regex match with new group values.
 * SplitSentences cuts a span at sentence ends but keeps a blacklisted abbreviation inside its
 * sentence.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace SingleFeeder.Tests
{
    public class SegmentationTests
    {
        [Fact]
        public void MatchReplacerReplacesGroupsOfOtherLengthAndSkipsGroupsThatDidNotTakePart()
        {
            // DocumentSegmentation renumbers module references this way.
            Match match = Regex.Match("x <Module 7 of 12> y", @"<Module (\d+) of (\d+)>(z)?");
            MatchReplacer replacer = new MatchReplacer(match, 3, 2, 1);
            replacer.GroupValues[1] = "1234";
            replacer.GroupValues[2] = "5";

            // The new values are longer (7 becomes 1234) and shorter (12 becomes 5) than the old
            // ones. The optional group (z) did not match and is skipped. The result covers only
            // the matched text, without " x" or " y".
            Assert.Equal("<Module 1234 of 5>", replacer.Replaced);
        }

        [Fact]
        public void SentenceWithABlacklistedAbbreviationIsCutWholeWithoutSkippingAWord()
        {
            var span = new SFSpan { Text = "Er kam z. B. heute. Dann ging er." };

            // "z. B." contains the split marker ". ", so without the blacklist entry the sentence
            // would be cut after "z.". The result also shows that "heute." is kept after the
            // abbreviation.
            var sentences = DocumentSegmentation.SplitSentences(span, new[] { "." }, new[] { ". " }, new[] { "z. B." }, "de", null);

            Assert.Equal(new[] { "Er kam z. B. heute.", "Dann ging er." }, sentences.Select(s => s.Text).ToArray());
        }
    }
}
