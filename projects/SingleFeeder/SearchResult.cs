/*
 * Holds one search hit: its text in the source and output languages, normalized search text, ids,
 * styles and the documents it appears in. It also tests the hit against a user search. Search
 * upper-cases the query and compares it with SearchText as stored, either by whole phrase or word
 * by word. The static OtherOutputLanguage switch is shared by every instance and decides which
 * text GetOutputText returns. Span styles are kept in a dictionary at run time and serialized
 * through a flat array.
 */
using SharedControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace SingleFeeder
{
    public class SearchResult
    {
        private static SearchResult empty;
        /// <summary>
        /// Created once on first read; every caller shares this same instance.
        /// </summary>
        public static SearchResult Empty
        {
            get
            {
                if (empty == null)
                {
                    empty = new SearchResult();
                }
                return empty;
            }
        }

        private static bool otherOutputLanguage;
        /// <summary>
        /// Static, so switching it changes GetOutputText for every result at once.
        /// </summary>
        public static bool OtherOutputLanguage
        {
            get
            {
                return otherOutputLanguage;
            }
            set
            {
                otherOutputLanguage = value;
            }
        }

        public int SpanId { get; set; }
        public int SpanIdOutputLanguage { get; set; }
        public string Text { get; set; }
        public string TextOutputLanguage { get; set; }
        public string SearchText { get; set; }
        public List<int> TranslationSetIds { get; set; }
        public List<int> StatusIds { get; set; }
        public List<SearchResultParagraphStyle> ParagraphStyles { get; set; }
        [XmlIgnore]
        public List<DocumentSearchResult> Documents { get; set; }
        [XmlIgnore]
        public Dictionary<int, List<SearchResultSpanStyle>> SpanStyles { get; set; }
        /// <summary>
        /// XmlSerializer cannot write a Dictionary, so SpanStyles is ignored and this flat array is
        /// what gets serialized and read back. Each read builds a new array. An array, since
        /// XmlSerializer fills a List through its getter (here a copy, so the styles were lost)
        /// but reads an array whole and passes it to the setter.
        /// </summary>
        public SearchResultSpanStyle[] SpanStylesFlattened
        {
            get
            {
                if (SpanStyles == null)
                {
                    return new SearchResultSpanStyle[0];
                }
                return SpanStyles.SelectMany(pair => pair.Value).ToArray();
            }
            set
            {
                if (value == null)
                {
                    SpanStyles = new Dictionary<int, List<SearchResultSpanStyle>>();
                    return;
                }
                // Groups by translation set id and keeps input order in each list; styles with ids
                // 5, 5 and 7 give key 5 with two entries and key 7 with one.
                SpanStyles = value.Select(style => style.TranslationSetId).Distinct().ToDictionary(transId => transId, transId => value.Where(style => style.TranslationSetId == transId).ToList());
            }
        }
        [XmlIgnore]
        public bool Ignore
        {
            get
            {
                // True only when the result appears in exactly one document and that document is
                // marked Ignore.
                return Documents != null && Documents.Count == 1 && Documents.First().Ignore;
            }
        }

        public bool Search(string search, SearchCombination combinaton)
        {
            if (!string.IsNullOrEmpty(search))
            {
                // Only the query is normalized here. SearchText is compared as stored, so matches
                // depend on it having been normalized the same way.
                search = NormalizeText(search);

                if (combinaton == SearchCombination.Exact)
                {
                    // Exact needs the whole normalized phrase as one substring, spaces included;
                    // for "foo bar" the text must hold FOO BAR.
                    return SearchText.Contains(search);
                }

                // With Or the first matching word returns true, and with And the first missing
                // word returns false. For "foo bar" against a text holding only FOO, Or gives true
                // and And gives false.
                var words = search.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string word in words)
                    {
                        var isMatching = SearchText.Contains(word);
                        if (isMatching && combinaton == SearchCombination.Or)
                        {
                            return true;
                        }
                        if (!isMatching && combinaton == SearchCombination.And)
                        {
                            return false;
                        }
                    }

                // Getting here with And means no word was missing. Or falls
                // through to false because no word matched, and so does a search made only of
                // spaces.
                if (combinaton == SearchCombination.And)
                {
                    return true;
                }
            }
            // An empty or null query never matches.
            return false;
        }

        public static string NormalizeText(string text)
        {
            return text.ToUpper().ReplaceNBSP();
        }

        public string GetOutputText(out bool notFound)
        {
            notFound = false;
            // With the switch off, the source text is returned even when empty. With it on, an
            // empty output text sets notFound and returns the marker not_found.
            if (!OtherOutputLanguage)
            {
                return Text;
            }
            else if (!string.IsNullOrEmpty(TextOutputLanguage))
            {
                return TextOutputLanguage;
            }
            notFound = true;
            return "not_found";
        }
    }

    public class SearchResultsObs : System.Collections.ObjectModel.ObservableCollection<SearchResult>
    {

    }
}
