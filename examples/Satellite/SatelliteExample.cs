using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

namespace SingleFeeder
{
    /// <summary>
    /// Example of the Satellite's pieces: searches the search results of an XML file for a phrase
    /// and writes the first hit as the HTML clipboard fragment for Word (hit.html) and, where its
    /// paragraph belongs to a FrameMaker document stored in the database, as MIF for FrameMaker
    /// (hit.mif).
    /// </summary>
    public static class SatelliteExample
    {
        private const string usage = "Satellite.exe <search results .xml> <phrase> <Exact|And|Or> [output folder]";

        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine(usage);
                return 1;
            }
            // SF_Resolver moves the current directory to the program's folder
            string resultsPath = Path.GetFullPath(args[0]);
            string output = Path.GetFullPath(args.Length > 3 ? args[3] : ".");
            var combination = (SearchCombination)Enum.Parse(typeof(SearchCombination), args[2]);

            List<SearchResult> results;
            using (var reader = File.OpenRead(resultsPath))
            {
                results = (List<SearchResult>)new XmlSerializer(typeof(List<SearchResult>)).Deserialize(reader);
            }
            SearchResult hit = results.FirstOrDefault(result => result.Search(args[1], combination));
            if (hit == null)
            {
                Console.WriteLine("'{0}' ({1}) not found in {2} search results", args[1], combination, results.Count);
                return 2;
            }
            Console.WriteLine("First hit: {0}", hit.Text);

            SearchResultParagraphStyle style = (hit.ParagraphStyles ?? new List<SearchResultParagraphStyle>()).FirstOrDefault() ?? new SearchResultParagraphStyle();
            List<SearchResultSpanStyle> spanStyles;
            if (!hit.SpanStyles.TryGetValue(style.TranslationSetId, out spanStyles))
            {
                spanStyles = new List<SearchResultSpanStyle>();
            }
            var paragraph = new SatelliteParagraph(new ParagraphSearchResult
            {
                ParagraphUnique = style.ParagraphUnique,
                StyleName = style.ParagraphStyleName,
                LatentStyleName = style.ParagraphLatentStyleName,
                DisplayStyleName = style.ParagraphDisplayStyleName,
                IsNumberedHeading = style.IsNumberedHeading,
                IsMIF = style.FrameMakerDocumentId > 0,
                Parts = ParagraphSearchResultPart.ListFromSpanStyle(spanStyles, hit)
            });
            var document = new DocumentSearchResult { FrameMakerDocumentId = style.FrameMakerDocumentId };

            string htmlPath = Path.Combine(output, "hit.html");
            File.WriteAllText(htmlPath, new HtmlFragmentBuilder(document, paragraph).ToString());
            Console.WriteLine("HTML clipboard fragment: {0}", htmlPath);

            if (document.FrameMakerDocumentId > 0)
            {
                WriteMIF(document, paragraph, Path.Combine(output, "hit.mif"));
            }
            return 0;
        }

        /// <summary>
        /// The paragraph in the formats of its FrameMaker document, which the database of the
        /// settings (AppSettings.ini) keeps; as SatelliteMIFContainer puts it on the clipboard.
        /// </summary>
        private static void WriteMIF(DocumentSearchResult document, SatelliteParagraph paragraph, string path)
        {
            IDatabaseCommands db = SF_Resolver.Resolve<IDatabaseCommands>();
            if (db.ResetConnection() <= 0)
            {
                Console.WriteLine("No database connection (AppSettings.ini beside Satellite.exe): no MIF");
                return;
            }
            MIFContainerBase.SetDatabaseDelegates(db);
            var data = new DataObject();
            new SatelliteMIFContainer(document, paragraph).WriteToClipboard(data);
            var mif = (data.GetData("FrameMaker UNICODE Interchange") ?? data.GetData("FrameMaker Interchange")) as MemoryStream;
            if (mif == null)
            {
                Console.WriteLine("FrameMaker document {0} is not in the database: no MIF", document.FrameMakerDocumentId);
                return;
            }
            File.WriteAllBytes(path, mif.ToArray());
            Console.WriteLine("MIF: {0}", path);
        }
    }
}
