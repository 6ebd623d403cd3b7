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

            Assert.Equal("Press <style:Bold>Start</style>", tagged);
            Assert.Equal(new[] { "Press ", "Start" }, back.Select(span => span.Text));
            Assert.Equal("Bold", back[1].StyleName);
        }

        [Fact]
        public void FragmentedTagIsJoinedIntoTheRunItStartsIn()
        {
            var runs = new[] { new SFSpan { Text = "Press <sty" }, new SFSpan { Text = "le:Bold>Start</style>" } };

            var corrected = FormatStringConverter.CorrectFragmentedTags(runs, "Press <style:Bold>Start</style>");

            Assert.Equal("Press <style:Bold>", corrected[0].CorrectedText);
            Assert.Equal("Start</style>", corrected[1].CorrectedText);
        }

        [Fact]
        public void SentenceTheMemoryHoldsIsTranslatedAndOneItLacksIsNot()
        {
            var source = new List<SFSpan> { new SFSpan { Text = "Press Start" } };
            var translator = new AutoTranslator("en", "de",
                new Dictionary<int, Dictionary<int, List<SFSpan>>> { { 10, new Dictionary<int, List<SFSpan>> { { 11, new List<SFSpan> { new SFSpan { Text = "Press Start" } } } } } },
                new Dictionary<int, Dictionary<int, List<SFSpan>>> { { 10, new Dictionary<int, List<SFSpan>> { { 11, new List<SFSpan> { new SFSpan { Text = "Start drücken" } } } } } });

            List<SFSpan> translated, missing;
            bool modified;
            Assert.True(translator.AutoTranslate(12, source, 10, out translated, out modified));
            Assert.Equal("Start drücken", translated.GetText());
            Assert.False(modified);
            Assert.False(translator.AutoTranslate(13, source, 99, out missing, out modified));
        }

        [Theory]
        [InlineData(TranslationGroupEqBounds.AddingMode.ComplexAdding)]
        [InlineData(TranslationGroupEqBounds.AddingMode.RestoreStyle)]
        public void UserTranslationThatLostASourceStyleIsFlaggedAsFormatsMissing(TranslationGroupEqBounds.AddingMode targetMode)
        {
            SFSpan.SetDatabaseDelegates(null, () => "de", () => "Deutsch");
            var book = new BookTranslationWrapper("de", "en", true, false);
            var group = new TranslationGroupEqSpan(10, "Press Start", "de") { Parent = book };
            book.AddTranslationGroup(10, group);
            group.AddSourceSentence(new List<SFSpan> { new SFSpan { Text = "Press " }, new SFSpan { Text = "Start", StyleName = "Bold" } }, 100, 5);
            group.AddTargetInfo(20, "Press Start", "en", false);

            TranslationGroupEqBounds extractedGroup = null;
            Assert.True(group.AddFirstTargetSentence(new List<SFSpan> { new SFSpan { Text = "Press Start" } },
                TranslationGroupEqBounds.AddingMode.FirstBounds | targetMode, 100, 6, ref extractedGroup));
            book.Validate(false, new List<int>());

            Assert.True(group.SentenceGroups.Single().TargetSentences[100].TargetStylesMissing);
            Assert.True(group.Warning);
            Assert.Equal(TranslationReadInStatus.FormatsMissing, group.Status);
        }

        [Fact]
        public void TranslationSpansAreSavedWithTheirStylesAndReadBack()
        {
            // XamlValidator.SaveSpansInDatabase (behind AutoTranslator.Save) holds Telerik spans and
            // SFSpan.LoadFromDB reads through ReadTranslationCommands with the WPF MessageBox, so
            // neither loads under Mono: the test makes their database calls in their order.
            using (var t = new TestDatabase("sf_test_span_styles"))
            {
                var spans = new List<SFSpan> { new SFSpan { Text = "Start " }, new SFSpan { Text = "drücken", StyleName = "Bold" } };
                string text = SFSpan.TextFromList(spans);
                List<Dictionary<StyleAttribute, object>> spanStyles = spans.GetStyles(true, false);
                int spanId, styleSetId, translationId = -1;

                Assert.True(t.Db.AddNewSpanAndStyle(text, "de", text.Length, 2, SF_Resolver.Resolve<IHelperFunctions>().CRC32OfString(text), spanStyles[0], out spanId, out styleSetId, ref translationId));
                Assert.True(t.Db.AddStyleToSet(styleSetId, spanStyles[1]));

                Dictionary<int, string> texts;
                Dictionary<int, List<int>> translationIds;
                Dictionary<int, int> byTranslationIds, styleSetIds;
                Dictionary<int, List<int>> styleIds;
                Dictionary<int, Dictionary<StyleAttribute, object>> styles;
                Assert.Equal(1, t.Db.GetSpanTextsAndIds("de", out texts, out translationIds));
                Assert.Equal(1, t.Db.GetStyles(new List<int> { spanId }, out byTranslationIds, out styleSetIds, out styleIds, out styles));
                List<SFSpan> back = styleIds[styleSetIds[translationId]].Select(styleId => new SFSpan(spanId, styleId, styleSetId, translationId, texts[spanId], styles[styleId])).ToList();

                Assert.Equal(new[] { translationId }, translationIds[spanId]);
                Assert.Equal(new[] { "Start ", "drücken" }, back.Select(span => span.Text));
                Assert.Equal("Bold", back[1].StyleName);
                Assert.True(back.SpansEqual(spans, false));
            }
        }
    }
}
