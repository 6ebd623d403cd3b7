/*
 * Each test builds its inputs by hand, checks one step of the translation memory, and looks only
 * at texts and style names. The last two tests also use shared state: SetDatabaseDelegates sets
 * static delegates before a book is built, and a test database holds spans saved by XamlValidator
 * and read back by SFSpan.LoadFromDB.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SingleFeeder.Tests
{
    /// <summary>
    /// The span side of the translation memory: tags in text and back, fragmented tags, auto-translation.
    /// </summary>
    public class SpanTranslationTests
    {
        [Fact]
        public void TextWithTagsBecomesSpansAndBack()
        {
            var spans = new List<SFSpan> { new SFSpan { Text = "Press " }, new SFSpan { Text = "Start", StyleName = "Bold" } };

            string tagged = new FormatStringConverter(spans, spans, null, FormatStringConverter.EncodingOptions.HardSpaceLeaveAsIs).ToString();
            var tags = new TagsContainer();
            List<SFSpan> back = new FormatStringConverter(tagged, null).GetSpans(ref tags);

            // A styled span becomes "<style:Name>…</style>" and an unstyled span stays bare.
            // Parsing back restores the two spans and the style name.
            Assert.Equal("Press <style:Bold>Start</style>", tagged);
            Assert.Equal(new[] { "Press ", "Start" }, back.Select(span => span.Text));
            Assert.Equal("Bold", back[1].StyleName);
        }

        [Fact]
        public void FragmentedTagIsJoinedIntoTheRunItStartsIn()
        {
            // The tag "<style:Bold>" is split as "<sty" + "le:Bold>" across the two runs. The
            // complete tagged text is passed as the second argument.
            var runs = new[] { new SFSpan { Text = "Press <sty" }, new SFSpan { Text = "le:Bold>Start</style>" } };

            var corrected = FormatStringConverter.CorrectFragmentedTags(runs, "Press <style:Bold>Start</style>");

            // The whole opening tag moves into the first run, and the second run keeps only what
            // follows it.
            Assert.Equal("Press <style:Bold>", corrected[0].CorrectedText);
            Assert.Equal("Start</style>", corrected[1].CorrectedText);
        }

        [Fact]
        public void SentenceTheMemoryHoldsIsTranslatedAndOneItLacksIsNot()
        {
            var source = new List<SFSpan> { new SFSpan { Text = "Press Start" } };
            // Source and target memories share the same keys, 10 on the outside and 11 inside. A
            // source under key 10 that matches "Press Start" is looked up there.
            var translator = new AutoTranslator("en", "de",
                new Dictionary<int, Dictionary<int, List<SFSpan>>> { { 10, new Dictionary<int, List<SFSpan>> { { 11, new List<SFSpan> { new SFSpan { Text = "Press Start" } } } } } },
                new Dictionary<int, Dictionary<int, List<SFSpan>>> { { 10, new Dictionary<int, List<SFSpan>> { { 11, new List<SFSpan> { new SFSpan { Text = "Start drücken" } } } } } });

            List<SFSpan> translated, missing;
            bool modified;
            // The third argument 10 selects the memory entry, and the stored German target comes
            // back unchanged.
            Assert.True(translator.AutoTranslate(12, source, 10, out translated, out modified));
            Assert.Equal("Start drücken", translated.GetText());
            Assert.False(modified);
            // Key 99 is not in the memory, so nothing is translated.
            Assert.False(translator.AutoTranslate(13, source, 99, out missing, out modified));
        }

        [Theory]
        [InlineData(TranslationGroupEqBounds.AddingMode.ComplexAdding)]
        [InlineData(TranslationGroupEqBounds.AddingMode.RestoreStyle)]
        public void UserTranslationThatLostASourceStyleIsFlaggedAsFormatsMissing(TranslationGroupEqBounds.AddingMode targetMode)
        {
            // Static delegates that supply the language code and name; they are set before the
            // book is built.
            SFSpan.SetDatabaseDelegates(null, () => "de", () => "Deutsch");
            var book = new BookTranslationWrapper("de", "en", true, false);
            var group = new TranslationGroupEqSpan(10, "Press Start", "de") { Parent = book };
            book.AddTranslationGroup(10, group);
            // The source has Bold on "Start"; the target added below has no style at all.
            group.AddSourceSentence(new List<SFSpan> { new SFSpan { Text = "Press " }, new SFSpan { Text = "Start", StyleName = "Bold" } }, 100, 5);
            group.AddTargetInfo(20, "Press Start", "en", false);

            TranslationGroupEqBounds extractedGroup = null;
            // FirstBounds is combined with each theory mode, and both modes must end in the same
            // flags.
            Assert.True(group.AddFirstTargetSentence(new List<SFSpan> { new SFSpan { Text = "Press Start" } },
                TranslationGroupEqBounds.AddingMode.FirstBounds | targetMode, 100, 6, ref extractedGroup));
            book.Validate(false, new List<int>());

            // The flags are checked after Validate: the target sentence is marked as lacking
            // source styles, and the group shows a warning and the FormatsMissing status.
            Assert.True(group.SentenceGroups.Single().TargetSentences[100].TargetStylesMissing);
            Assert.True(group.Warning);
            Assert.Equal(TranslationReadInStatus.FormatsMissing, group.Status);
        }

        [Fact]
        public void TranslationSpansAreSavedWithTheirStylesAndReadBack()
        {
            // as AutoTranslator.Save stores a sentence (XamlValidator.SaveSpansInDatabase) and the
            // translation code reads it back (SFSpan.LoadFromDB)
            using (var t = new TestDatabase("sf_test_span_styles"))
            {
                ExcelTests.PrepareLanguages(t.Db);
                var spans = new List<SFSpan> { new SFSpan { Text = "Start " }, new SFSpan { Text = "drücken", StyleName = "Bold" } };
                int translationId = -1, styleSetId = 0, spanId = 0;
                // The save fills the translation, style set and span ids through ref; LoadFromDB
                // then reads the spans back by the translation id it got.
                Assert.True(new XamlValidator(string.Empty).SaveSpansInDatabase(spans, "de", true, ref translationId, ref styleSetId, ref spanId));

                List<SFSpan> back = SFSpan.LoadFromDB(translationId, "de");
                Assert.Equal(new[] { "Start ", "drücken" }, back.Select(span => span.Text));
                Assert.Equal("Bold", back[1].StyleName);
                Assert.True(back.SpansEqual(spans, false));
            }
        }
    }
}
