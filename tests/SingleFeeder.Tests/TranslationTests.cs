/*
 * Checks three text helpers that need no database: fuzzy matching of sentences in the background,
 * splitting a run of characters that SymbolCharsetSplitter marks out of the text around it, and
 * tracked changes in a Word document built with the Open XML SDK.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DocumentFormat.OpenXml.Wordprocessing;
using Xunit;

namespace SingleFeeder.Tests
{
    public class TranslationTests
    {
        [Fact]
        public void FuzzyComparisonJoinsTheNearSentenceAndLeavesTheDistantOne()
        {
            // Sentences 1 and 2 have the same length: the Levenshtein checkpoints step with the
            // truncated length ratio, so near sentences of other lengths drift apart there.
            var comparison = new FuzzySpanComparison();
            // JoinFuzzyMatchesAsync returns before its work ends; the Finished handler sets this
            // handle so the test waits up to 10 seconds for the results.
            var finished = new ManualResetEvent(false);
            comparison.Finished += (sender, e) => finished.Set();
            comparison.JoinFuzzyMatchesAsync(new Dictionary<int, string>
            {
                { 1, "Press the red button to start the machine." },
                { 2, "Press the red button to start the machines" },
                { 3, "Warranty claims are handled by the dealer only." },
                { 4, "Close the lid." },
                { 5, "Keep the manual near the machine so that every operator can read it at any time." },
            }, null);

            Assert.True(finished.WaitOne(10000));
            // Sentences 1 and 2 differ only in the last word and the full stop, so both are in
            // Results, while the unrelated sentence 3 is not.
            Assert.Contains(1, comparison.Results.Keys);
            Assert.Contains(2, comparison.Results.Keys);
            Assert.DoesNotContain(3, comparison.Results.Keys);
        }

        [Fact]
        public void SymbolCharactersAreSplitFromTheText()
        {
            List<KeyValuePair<bool, string>> segments = new SymbolCharsetSplitter("Tip \uF0E0\uF0B7 here").Split();

            // Split keeps text order, and Key is true only for the marked run between the two
            // plain parts.
            Assert.Equal(new[] { "Tip ", "\uF0E0\uF0B7", " here" }, segments.Select(s => s.Value));
            Assert.Equal(new[] { false, true, false }, segments.Select(s => s.Key));
        }

        [Fact]
        public void TrackedChangesAreAcceptedOnlyWhenRevisionsArePrevented()
        {
            // Builds a new document for each call, so the two calls do not share one element tree.
            Document NewDocument() => new Document(new Body(new Paragraph(
                new Run(new Text("Keep ")),
                new InsertedRun(new Run(new Text("new"))),
                new DeletedRun(new Run(new DeletedText("old"))))));

            // With true the inserted text is kept and the deleted text dropped, so InnerText reads
            // "Keep new"; with false the deleted run stays.
            Document accepted = (Document)DOCXRevisionHelper.PreventRevisionElements(NewDocument(), true);
            Document pending = (Document)DOCXRevisionHelper.PreventRevisionElements(NewDocument(), false);

            Assert.Equal("Keep new", accepted.Body.InnerText);
            Assert.Empty(accepted.Descendants<InsertedRun>());
            Assert.Empty(accepted.Descendants<DeletedRun>());
            Assert.Single(pending.Descendants<DeletedRun>());
        }
    }
}
