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

            Assert.Equal("<Module 1234 of 5>", replacer.Replaced);
        }
    }
}
