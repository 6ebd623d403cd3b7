/*
 * Tests three parts of the Satellite: matching a normalized search text by words under three
 * combination modes, turning a hit into an HTML clipboard fragment, and writing a FrameMaker hit
 * to the clipboard as MIF. The HTML test builds its hit by an XmlSerializer round trip and then
 * checks every byte offset named in the fragment's header. The MIF test first stores a document
 * and builds its clipboard catalogs from the stored XML, and only then asks SatelliteMIFContainer
 * for one paragraph.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using Xunit;

namespace SingleFeeder.Tests
{
    /// <summary>The Satellite's pieces: the search in search results and a hit as HTML clipboard fragment.</summary>
    public class SatelliteTests
    {
        /// <summary>
        /// Each row gives a query that must match and one that must not. Under Exact, "fördert
        /// pumpe" fails only because of word order. Under And, the second query fails because "öl"
        /// is absent. Under Or, one present word ("wasser") is enough and two absent ones are not.
        /// The queries are passed raw, so the upper case and the double space in "wasser  PUMPE"
        /// are left to Search.
        /// </summary>
        [Theory]
        [InlineData(SearchCombination.Exact, "pumpe fördert", "fördert pumpe")]
        [InlineData(SearchCombination.And, "wasser  PUMPE", "wasser öl")]
        [InlineData(SearchCombination.Or, "öl wasser", "öl benzin")]
        public void ASearchResultIsFoundByItsWordsAsTheCombinationAsks(SearchCombination combination, string found, string notFound)
        {
            // The no-break space sits between "Pumpe" and "fördert", so the Exact row passes only
            // if NormalizeText turns it into an ordinary word break.
            var result = new SearchResult { SearchText = SearchResult.NormalizeText("Die Pumpe\u00A0fördert Wasser") };
            Assert.True(result.Search(found, combination));
            Assert.False(result.Search(notFound, combination));
        }

        [Fact]
        public void AHitReadBackFromXmlBecomesAnHtmlFragmentWhoseHeaderNamesTheByteOffsetsOfItsParts()
        {
            // a hit as the Satellite keeps search results: written and read back by XmlSerializer
            var serializer = new XmlSerializer(typeof(List<SearchResult>));
            var xml = new StringWriter();
            serializer.Serialize(xml, new List<SearchResult> { new SearchResult
            {
                // "Drücke " takes characters 0 to 6, so start 7 with length 7 covers exactly
                // „Start“. That splits the text into three parts: before the style, styled, and
                // after it.
                Text = "Drücke „Start“ & warte",
                SpanStyles = new Dictionary<int, List<SearchResultSpanStyle>> { { 7, new List<SearchResultSpanStyle> { new SearchResultSpanStyle { TranslationSetId = 7, SpanStyleName = "Strong", FormatStartIndex = 7, FormatLength = 7 } } } }
            } });
            SearchResult result = ((List<SearchResult>)serializer.Deserialize(new StringReader(xml.ToString()))).Single();
            // A LatentStyleName of "heading 2" is expected to come out as an h2 element.
            var paragraph = new SatelliteParagraph(new ParagraphSearchResult { LatentStyleName = "heading 2", Parts = ParagraphSearchResultPart.ListFromSpanStyle(result.SpanStyles[7], result) });

            string html = new HtmlFragmentBuilder(null, paragraph).ToString();
            // The header fields have the form name:eight digits. They are collected by name and
            // used as offsets into the UTF-8 bytes, not into characters. Each of „ and “ takes
            // three bytes, so counting characters would shift every offset after them.
            var offsets = Regex.Matches(html, @"(\w+):(\d{8})").Cast<Match>().ToDictionary(match => match.Groups[1].Value, match => int.Parse(match.Groups[2].Value));
            byte[] bytes = Encoding.UTF8.GetBytes(html);
            Assert.Equal(bytes.Length, offsets["EndHTML"]);
            Assert.StartsWith("<html>", Encoding.UTF8.GetString(bytes, offsets["StartHTML"], 6));
            Assert.EndsWith("<!--StartFragment-->", Encoding.UTF8.GetString(bytes, 0, offsets["StartFragment"]));
            // ü comes out as a numeric entity and & as &amp;, while the typographic quotes stay as
            // they are.
            Assert.Equal("<h2><span>Dr&#252;cke </span><span class=\"Strong\">„Start“</span><span> &amp; warte</span></h2>",
                Encoding.UTF8.GetString(bytes, offsets["StartFragment"], offsets["EndFragment"] - offsets["StartFragment"]));
            Assert.StartsWith("<!--EndFragment-->", Encoding.UTF8.GetString(bytes, offsets["EndFragment"], bytes.Length - offsets["EndFragment"]));
        }

        [Fact]
        public void AHitOfAFrameMakerDocumentGoesOnTheClipboardAsMIFInTheDocumentsParagraphFormat()
        {
            using (var t = new TestDatabase("sf_test_satellite_mif"))
            {
                int doc;
                // Returns the FrameMaker document id that the container below looks up.
                int fm = MIFDatabaseTests.Store(t.Db, out doc);
                // the catalogs that MIFContainer keeps for the clipboard when it stores a document
                var stored = new MemoryStream();
                Assert.True(t.Db.GetFramemakerXml(fm, stored));
                stored.Position = 0;
                var xml = new XmlDocument();
                xml.Load(stored);
                new ClipboardMIFContainer(xml, false).UpdateInDB(fm);

                // The expected output puts the part after the double underscore of
                // ParagraphUnique, 200, into the Unique tag, and StyleName into PgfTag.
                var paragraph = new SatelliteParagraph(new ParagraphSearchResult { ParagraphUnique = "1__200", StyleName = "Body", IsMIF = true,
                    Parts = new List<ParagraphSearchResultPart> { new ParagraphSearchResultPart { Text = "Filter wechseln" } } });
                var data = new DataObject();
                new SatelliteMIFContainer(new DocumentSearchResult { FrameMakerDocumentId = fm }, paragraph).WriteToClipboard(data);

                // The MIF may come under either of the two format names, and both are read as a
                // MemoryStream.
                var mif = (MemoryStream)(data.GetData("FrameMaker UNICODE Interchange") ?? data.GetData("FrameMaker Interchange"));
                string text = Encoding.UTF8.GetString(mif.ToArray());
                Assert.Matches(@"<Para\s+<Unique 200>\s+<Pgf\s+<PgfTag `Body'>", text);
                Assert.Contains("<String `Filter wechseln'>", text);
                Assert.DoesNotContain("Grüß", text);
            }
        }
    }
}
