/*
 * Splits a run of inline content into sentence-sized segments, using per-language separators and
 * blacklist entries loaded in the constructor. It can also report conflicts between those segments
 * and the translation-set ids carried by the spans, and it replaces ASCII quotation marks with the
 * language's typographic ones. SeperateSpans drives the work in a fixed order. PreSeperateStep1
 * cuts module spans into their own chunks. PreSeperateStep2 moves edge images aside and builds the
 * chunk text. PrepareRegex compiles a pattern for that text, the match loop feeds AppendUntilMatch
 * and AddSentenceToList, and ConcatImagesAndSpans reassembles the result. These steps pass their
 * data through instance fields, so calls on one instance must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SingleFeeder
{
    public class SpanSegmentation
    {
        /// <summary>
        /// Whitespace class used for the start, end and all-whitespace tests. It is \s plus ◊ and
        /// ¬, so those two symbols count as whitespace wherever this pattern is used.
        /// </summary>
        private const string regexPatternWhitespacesWithNonBreaking = @"[◊¬\s]";

        /// <summary>
        /// Index 0 is the ASCII double quote itself, so the first combination built in
        /// IncludeTypographicQuotationMarks gives back the separator unchanged. This must stay the
        /// same length as closingQuotationMarksSecondary, which IncludeTypographicQuotationMarks
        /// checks.
        /// </summary>
        private const string closingQuotationMarksPrimary = "\"”“«»";
        /// <summary>
        /// Secondary counterparts to the list above, one per index; index 0 is the ASCII
        /// apostrophe.
        /// </summary>
        private const string closingQuotationMarksSecondary = "'’‘‹›";
        
        /// <summary>
        /// Regex.Escape turns the two characters \d into \\d. PrepareBlacklistForRegex searches an
        /// already escaped blacklist entry for exactly this text and swaps it for \d+.
        /// </summary>
        private static string decimalPlaceholder = Regex.Escape(@"\d");

        private static BlacklistComparer blacklistComparer = new BlacklistComparer();

        /// <summary>
        /// Built in the static constructor. It lists explicit characters, including ◊ and ¬,
        /// instead of \s. Separator and blacklist patterns use it to require trailing whitespace.
        /// </summary>
        private static string whitespacesExceptNonBreaking;
        /// <summary>
        /// Blacklist entries that do not end in a whitespace-only separator; they become the
        /// unnamed alternatives in PrepareRegex.
        /// </summary>
        private List<string> blacklist;
        /// <summary>
        /// Blacklist entries that end in a whitespace-only separator; they become the blacklistWS
        /// groups, which never close a sentence.
        /// </summary>
        private List<string> blacklistWhitespace;
        /// <summary>
        /// Alternation of non-excluded separators, each escaped and followed by one or more
        /// whitespace characters. A mark such as "." splits only when whitespace follows it.
        /// </summary>
        private string seperators;
        /// <summary>
        /// Alternation of escaped separators that end up as sentences of their own: those flagged
        /// ExcludedFromSentence plus every whitespace-only separator.
        /// </summary>
        private string seperatorsExclude;
        /// <summary>
        /// Rebuilt by PrepareRegex for every chunk, because the blacklist part only keeps entries
        /// present in that chunk's text.
        /// </summary>
        private Regex regexSegmentation;
        private static Regex regexWhitespaces;
        private static Regex regexWhitespacesWithNonBreaking;
        private static Regex regexSeperatorExcluding;
        private static Regex regexImgWhitespaceOrOther;
        private static Regex regexImgModuleWhitespaceOrOther;

        private static string regexSimpleQuotationMarksFormat;
        private static Regex regexSimpleQuotationMarksPrimary;
        private static Regex regexSimpleQuotationMarksSecondary;
        private static Regex regexSimpleQuotationMarkType;

        private static readonly string[] closingQuotationMarkCharsPrimary;
        private static readonly string[] closingQuotationMarkCharsSecondary;
        /// <summary>
        /// Separators made only of whitespace. EndsWithWhitespaceSeperator and
        /// SegmentationEntryForbidden compare against these literal strings.
        /// </summary>
        private List<string> seperatorsWhitespace = new List<string>();


        /// <summary>
        /// Chunks produced by PreSeperateStep1; a module span always sits alone in its chunk.
        /// </summary>
        private List<List<SFInline>> InlinesAndModules;
        /// <summary>
        /// Text-bearing spans of the current chunk after edge images were removed. Character
        /// offsets from regexSegmentation refer to this list's GetText.
        /// </summary>
        private List<SFSpan> spansToSeperate;
        private List<SFSpan> currentSentence;
        private List<List<SFSpan>> seperatedSpans;
        private List<SFImageInline> leadingImages;
        private List<SFImageInline> followingImages;
        /// <summary>
        /// End offset of the previous regex match in the chunk text, where the next append starts.
        /// </summary>
        private int prevIndex;
        /// <summary>
        /// Characters between prevIndex and the current match start.
        /// </summary>
        private int prevLength;
        private SFSpanHelper spanHelper = new SFSpanHelper();
        /// <summary>
        /// <key>QuotationMarkType</key>
        /// </summary>
        private Dictionary<Enum, string> quotationMarks;
        /// <summary>
        /// Filled only by CollectAllowedCorrectionTranslationIds. It must be called before any
        /// conflict detection, because Enumerable.Except in CheckTranslationIdsAllowed throws on a
        /// null sequence.
        /// </summary>
        private List<int> allowedTranslationIdsForCorrection;
        private static IDatabaseCommands _dbmanager;
        /// <summary>
        /// Every database call goes through here, passing the static field by ref to
        /// SF_Resolver.ResolveOnce before returning it.
        /// </summary>
        private static IDatabaseCommands DbManager
        {
            get
            {
                SF_Resolver.ResolveOnce<IDatabaseCommands>(ref _dbmanager);
                return _dbmanager;
            }
        }

        /* error messages */
        private static string conflictMultipleSegmentsInTranslationUnit;
        private static string conflictSegmentLargerThanTranslatonUnit;
        private static string conflictBoundariesNotMatching;
        private static string conflictTextOutside;
        private static string conflictInvalidWhitespacesStartEnd;
        private static string conflictFullWhitespace;
        private static string conflictTranslationIdNotAllowed;

        /// <summary>
        /// Separators must be prepared before the blacklist, because PrepareBlacklist sorts entries
        /// with EndsWithWhitespaceSeperator, which reads seperatorsWhitespace. The static
        /// constructor has already built regexWhitespacesWithNonBreaking, which PrepareSeperators
        /// uses.
        /// </summary>
        public SpanSegmentation(string languageShort)
        {
            PrepareSeperators(Seperator.LoadList(languageShort, true));
            PrepareBlacklist(DbManager.GetBlackListEntries(languageShort, true));
            quotationMarks = DbManager.GetQuotationMarks(languageShort);
        }

        /// <summary>
        /// Builds three named alternatives: Full for text that is entirely whitespace, Left for a
        /// leading run, and Right for a trailing run. Full is listed first, so all-whitespace text
        /// reports Full rather than Left. Matches can return both a Left and a Right match, e.g.
        /// for " a ".
        /// </summary>
        private static Regex NewRegexWhitespaces(string whiteSpaceElement)
        {
            return new Regex(
                    string.Format(@"((?<{1}>\A{0}+\z)|(?<{2}>\A{0}+)|(?<{3}>{0}+\z))",
                        whiteSpaceElement, PositionGroup.Full, PositionGroup.Left, PositionGroup.Right),
                    RegexOptions.Compiled);
        }

        /// <summary>
        /// PrepareSeperators makes the same call, with the Full position group, to decide whether a
        /// separator variant counts as whitespace.
        /// </summary>
        public static bool IsWhitespace(string text)
        {
            return regexWhitespacesWithNonBreaking.IsMatch(text, PositionGroup.Full);
        }

        /// <summary>
        /// Only the first match is checked. Leading whitespace always forbids the entry. Trailing
        /// whitespace forbids it unless isBlacklist is set and the trailing run is exactly one of
        /// the whitespace-only separators. Example: blacklist "z.B.\n" passes when "\n" is such a
        /// separator. Text that is entirely whitespace hits the Full group, which is not tested
        /// here, so the result is false.
        /// </summary>
        public bool SegmentationEntryForbidden(string text, bool isBlacklist)
        {
            Match match = regexWhitespacesWithNonBreaking.Match(text);
            return match.Success 
                && (match.Groups[PositionGroup.Left.ToString()].Success
                    || (match.Groups[PositionGroup.Right.ToString()].Success
                        && (!isBlacklist || !seperatorsWhitespace.Contains(match.Groups[PositionGroup.Right.ToString()].Value))));
        }

        private void PrepareSeperators(List<Seperator> seperators)
        {
            seperatorsWhitespace = new List<string>();
            List<string> excludingSeperatorsWithoutWhitespace = new List<string>();
            List<string> allSeperatorsIncludingWhitespace = new List<string>();
            // Each separator may expand into several variants with typographic quotes, and each
            // variant is sorted into one of the two alternations.
            foreach (Seperator seperator in seperators)
            {
                foreach(string separatorExtended in IncludeTypographicQuotationMarks(seperator.ToString()))
                {
                    bool isWhitespace = regexWhitespacesWithNonBreaking.IsMatch(separatorExtended, PositionGroup.Full);
                    // A whitespace-only variant goes into the excluded alternation even when the
                    // separator is not flagged ExcludedFromSentence.
                    bool isExcluding = seperator.ExcludedFromSentence || isWhitespace; // always add white space
                    if (isExcluding)
                    {
                        // Excluded variants are escaped but get no whitespace suffix, so they
                        // match on their own anywhere.
                        excludingSeperatorsWithoutWhitespace.Add(Regex.Escape(separatorExtended));
                        if (isWhitespace)
                            seperatorsWhitespace.Add(separatorExtended);
                    }
                    else
                    {
                        // Example: separator "." becomes \.[…]+, so "end. Next" splits after the
                        // space but "3.5" does not split.
                        allSeperatorsIncludingWhitespace.Add(string.Format(@"{0}{1}+", Regex.Escape(separatorExtended), whitespacesExceptNonBreaking));
                    }
                }
            }
            // These joins are built once per instance, while the blacklist part of the final
            // pattern is added per chunk in PrepareRegex.
            this.seperators = string.Join("|", allSeperatorsIncludingWhitespace.ToArray());
            this.seperatorsExclude = string.Join("|", excludingSeperatorsWithoutWhitespace.ToArray());
            regexSeperatorExcluding = new Regex(
                string.Format(@"((?<{1}>\A({0})\z)|(?<{2}>\A({0}))|(?<{3}>({0})\z))",
                    seperatorsExclude, PositionGroup.Full, PositionGroup.Left, PositionGroup.Right),
                RegexOptions.Compiled);
        }

        /// <summary>
        /// Yields the separator with every ASCII " or ' swapped for each candidate closing mark of
        /// its level. A separator with no ASCII quotes, or with more than three, is yielded
        /// unchanged. The three-mark limit keeps the output at most 5^3 = 125 variants.
        /// </summary>
        private IEnumerable<string> IncludeTypographicQuotationMarks(string seperator)
        {
            List<Match> matches = regexSimpleQuotationMarkType.Matches(seperator).OfType<Match>().ToList();
            if (matches.Count == 0 || matches.Count > 3)
            {
                yield return seperator;
                yield break;
            }

            // Both constant lists have five characters. On a length mismatch the separator is
            // yielded unchanged after a console message, since the index counter below assumes one
            // shared base.
            int countClosingMarks = closingQuotationMarkCharsPrimary.Length;
            if (countClosingMarks != closingQuotationMarkCharsSecondary.Length)
            {
                Console.WriteLine(@"Error SpanSegmentation: typographicQuotationMarkCharsPrimary and typographicQuotationMarkCharsSecondary do not have equal lengths");
                yield return seperator;
                yield break;
            }

            List<List<KeyValuePair<int, Match>>> cmbinations = new List<List<KeyValuePair<int, Match>>>();
            KeyValuePair<int, Match>[] choices = new KeyValuePair<int, Match>[matches.Count];
            // The loop works like an odometer in base countClosingMarks, with the first match as
            // the lowest digit. For two marks it gives (0,0), (1,0) … (4,0), (0,1) … 25
            // combinations in all. Each choice keeps its Match so the mark level can be read
            // later.
            int amountOfCombos = (int)Math.Pow(countClosingMarks, matches.Count);
            for (var i = 0; i < amountOfCombos; i++)
            {
                bool incrementNext = true;
                for (var j = 0; j < matches.Count; j++)
                {
                    int choice = choices[j].Key;
                    if (incrementNext)
                    {
                        // No increment on the first pass, so combination 0 is all zeros, which is
                        // the unchanged separator because index 0 holds the ASCII marks.
                        if (i > 0)
                            choice++;
                        incrementNext = false;
                    }
                    // Overflow of a digit resets it to 0 and carries into the next match, exactly
                    // like a digit rolling over from 9 to 0.
                    if (choice == countClosingMarks)
                    {
                        incrementNext = true;
                        choice = 0;
                    }
                    choices[j] = new KeyValuePair<int, Match>(choice, matches[j]);
                }
                // A copy of the array is stored, because choices is reused and overwritten on the
                // next pass.
                cmbinations.Add(new List<KeyValuePair<int, Match>>(choices));
            }
            
            foreach (List<KeyValuePair<int, Match>> combo in cmbinations)
            {
                string sep = seperator;
                foreach (KeyValuePair<int, Match> comboEntry in combo)
                {
                    int indexInClosingMarks = comboEntry.Key;
                    Match match = comboEntry.Value;
                    // The primary or secondary named group of the original match decides which
                    // closing list supplies the character.
                    string mark = match.Groups[QuotationMarkLevel.Primary.ToString()].Success
                        ? closingQuotationMarkCharsPrimary[indexInClosingMarks]
                        : closingQuotationMarkCharsSecondary[indexInClosingMarks];
                    // Every replacement is one character, so later match indexes stay valid after
                    // this in-place swap.
                    sep = sep.Remove(match.Index, 1);
                    sep = sep.Insert(match.Index, mark);
                    
                }
                yield return sep;
            }
        }

        private void PrepareBlacklist(List<string> blacklist)
        {
            // The filter works on the literal entry, before any escaping is applied.
            this.blacklist = blacklist.Where(blk => !EndsWithWhitespaceSeperator(blk)).ToList();
            blacklistWhitespace = blacklist.Where(blk => EndsWithWhitespaceSeperator(blk)).ToList();
        }

        /// <summary>
        /// Named groups of regexSegmentation. seperator and seperatorEx close a sentence; the two
        /// blacklistWS groups mark matches that must not close one.
        /// </summary>
        private enum GroupName
        {
            seperator,
            seperatorEx,
            blacklistWSStart,
            blacklistWS
        }
        
        private enum PositionGroup
        {
            Full,
            Left,
            Right,
        }

        /// <summary>
        /// Keeps only entries that can matter for this text. Entries containing the literal
        /// placeholder \d are always kept, because their digits vary. Both lists come back escaped
        /// and sorted longest first.
        /// </summary>
        private string[] PrepareBlacklistForRegex(string fulltext, out string[] blacklistWhitespace)
        {
            List<string> blacklistUsed = new List<string>();
            List<string> blacklistWhitespaceUsed = new List<string>();
            // Placeholder entries skip the Contains test, since "S. \d" never appears literally in
            // text like "S. 12".
            foreach (string blk in this.blacklist.Where(blk => blk.Contains(@"\d") || fulltext.Contains(blk)))
            {
                // Example: entry "Nr.\d" escapes to "Nr\.\\d" and becomes "Nr\.\d+", which matches
                // "Nr.7" and "Nr.123".
                blacklistUsed.Add(Regex.Escape(blk).Replace(decimalPlaceholder, @"\d+"));
            }
            foreach (string blk in this.blacklistWhitespace.Where(blk => fulltext.Contains(blk)))
            {
                blacklistWhitespaceUsed.Add(Regex.Escape(blk));
            }
            // .NET alternation takes the first alternative that matches. Longest-first order lets
            // "z.B." win over a shorter entry "B." at the same position. The comparer measures the
            // escaped pattern length, not the literal length.
            blacklistUsed.Sort(blacklistComparer);
            blacklistWhitespaceUsed.Sort(blacklistComparer);
            blacklistWhitespace = blacklistWhitespaceUsed.ToArray();
            return blacklistUsed.ToArray();
        }
                
        private void PrepareRegex(string fulltext)
        {
            string[] blacklistWhitespace;
            // The alternatives are tried in this order. First comes a blacklist entry at the
            // continuation point (\G) or after whitespace, followed by whitespace or the end of
            // text; these matches swallow the entry so a separator inside it cannot fire. Next
            // come the whitespace blacklist groups, then named separators, then excluded
            // separators. Example: in "etwa z.B. hier" with blacklist "z.B.", the match " z.B. "
            // starts at the space and consumes the dot.
            string pattern = string.Format(
                @"((\G({0}){2}+)|({2}({0}){2}+)|(\G({0})\Z)|({2}({0})\Z){6}|(?<{4}>({1}))|(?<{5}>({3})))",
                string.Join("|",PrepareBlacklistForRegex(fulltext, out blacklistWhitespace)),
                seperators,
                whitespacesExceptNonBreaking,
                seperatorsExclude,
                GroupName.seperator,
                GroupName.seperatorEx,
                FormatBlacklistWhitespaceForRegex(blacklistWhitespace));
            regexSegmentation = new Regex(pattern);
        }
        
        /// <summary>
        /// With no whitespace entries for this text, nothing is added, so the pattern contains no
        /// blacklistWS groups and those group lookups simply fail.
        /// </summary>
        private string FormatBlacklistWhitespaceForRegex(string[] blacklistWhitespace)
        {
            if (blacklistWhitespace.Length == 0)
                return string.Empty;
            else
                return string.Format(@"|(?<{2}>\G({0}))|(?<{3}>{1}({0}))"
                    , string.Join("|", blacklistWhitespace)
                    , whitespacesExceptNonBreaking
                    , GroupName.blacklistWSStart
                    , GroupName.blacklistWS);
        }

        // detects just a few specific and important conflicts
        public static bool DetectWhitespaceConflict(string text, out SpanSegmentationConflict? conflict)
        {
            // Returns on the first match. A Full match means the text is entirely whitespace; any
            // other match means whitespace at the start or end. The method returns true only when
            // there is no match at all.
            foreach (Match match in regexWhitespacesWithNonBreaking.Matches(text))
            {
                if (match.Groups[PositionGroup.Full.ToString()].Success)
                {
                    conflict = SpanSegmentationConflict.FullWhitespace;
                    return false;
                }
                else
                {
                    conflict = SpanSegmentationConflict.InvalidWhitespacesStartEnd;
                    return false;
                }
            }
            conflict = null;
            return true;
        }

        /// <summary>
        /// Passes a null conflict dictionary, which switches conflict detection off inside the
        /// private overload.
        /// </summary>
        public List<List<SFInline>> SeperateSpans(List<SFInline> spans, bool createTranslationPlaceholders = false)
        {
            Dictionary<int, SpanSegmentationConflict> conflicts = null;
            return SeperateSpans(spans, ref conflicts, createTranslationPlaceholders);
        }

        /// <summary>
        /// Always creates the dictionary, so translation texts are collected. The strict check in
        /// the private overload depends on that list existing.
        /// </summary>
        public List<List<SFInline>> SeperateSpans(List<SFInline> spans, bool strictConflictDetection, out Dictionary<int, SpanSegmentationConflict> conflicts)
        {
            conflicts = new Dictionary<int, SpanSegmentationConflict>();
            return SeperateSpans(spans, ref conflicts, strictConflictDetection: strictConflictDetection);
        }

        /// <summary>
        /// The pattern splits text into ###img### markers, ###module### markers when orModule is
        /// set, whitespace runs and other runs. Any other run makes the result false, and empty
        /// text gives true. Because the marker alternatives come first, "###img### " is classed as
        /// image plus whitespace, not other.
        /// </summary>
        public static bool ImageOrWhitespaceOnly(string fulltext, bool orModule = false)
        {
            Regex re = orModule ? regexImgModuleWhitespaceOrOther : regexImgWhitespaceOrOther;
            foreach (Match match in re.Matches(fulltext))
            {
                if (match.Groups["other"].Success)
                    return false;
            }
            return true;
        }

        private List<List<SFInline>> SeperateSpans(List<SFInline> inlines,
            ref Dictionary<int, SpanSegmentationConflict> conflicts,
            bool createTranslationPlaceholders = false,
            bool strictConflictDetection = false)
        {
            List<List<SFInline>> resultingSentences = new List<List<SFInline>>();
            // Chunking must happen first; every later step works on one chunk from
            // InlinesAndModules at a time.
            PreSeperateStep1(inlines);
            foreach (List<SFInline> spans in InlinesAndModules)
            {
                bool detectConflicts = conflicts != null;
                bool fullyExclude;
                List<KeyValuePair<int, string>> translationTexts;
                string fulltext;
                PreSeperateStep2(spans, detectConflicts, out fullyExclude,
                    out translationTexts, out fulltext);

                // obvious conflicts, will never be accepted by translators
                if (strictConflictDetection
                    && translationTexts.Count(pair => pair.Key <= 0 && !ImageOrWhitespaceOnly(pair.Value, true)) > 0)
                {
                    // Text outside any translation set, other than images, modules or whitespace,
                    // aborts the whole call under key 0. Only sentences from earlier chunks are
                    // returned.
                    AddConflict(0, SpanSegmentationConflict.TextOutside, ref conflicts);
                    return resultingSentences;
                }
                

                // Per-chunk sentence state is reset here, because AppendUntilMatch and
                // AddSentenceToList write into these fields.
                seperatedSpans = new List<List<SFSpan>>();
                currentSentence = new List<SFSpan>();
                prevIndex = 0;
                if (!fullyExclude)
                {
                    PrepareRegex(fulltext);
                    foreach (Match match in regexSegmentation.Matches(fulltext))
                    {
                        // Example: with the previous match ending at 10 and this one starting at
                        // 14, prevLength is 4, the gap text not yet copied.
                        prevLength = match.Index - prevIndex;
                        bool withSeperatorEx = false;
                        // For an ordinary match the gap and the match go into the current
                        // sentence. For an excluded separator only the gap does, so the separator
                        // can become a sentence of its own below.
                        AppendUntilMatch(match, withSeperatorEx);

                        // Blacklist matches continue the sentence unless their text ends in a
                        // whitespace-only separator. The blacklistWS groups are exempt from that
                        // rule, see EndsWithWhitespaceSeperator.
                        if (match.Groups[GroupName.seperator.ToString()].Success
                            || match.Groups[GroupName.seperatorEx.ToString()].Success
                            || EndsWithWhitespaceSeperator(match))
                            AddSentenceToList();

                        // Example with "\n" as a whitespace separator in "A\nB": "A" closes as a
                        // sentence, then "\n" alone is appended and stored as a NonSentence entry.
                        // Scanning resumes at offset 2.
                        if (match.Groups[GroupName.seperatorEx.ToString()].Success)
                        {
                            prevIndex = match.Index;
                            prevLength = 0;
                            withSeperatorEx = true;
                            AppendUntilMatch(match, withSeperatorEx);
                            withSeperatorEx = true;
                            AddSentenceToList(withSeperatorEx);
                        }
                        // Must run after both branches, so the next gap starts after the whole
                        // match.
                        prevIndex = match.Index + match.Length;
                    }
                }

                // Collects the text after the last match. When fullyExclude skipped the loop, it
                // collects the whole chunk, which is then stored as a single NonSentence entry.
                AppendUntilEnd();
                AddSentenceToList(fullyExclude);
                if (createTranslationPlaceholders)
                    seperatedSpans.ForEach(sentence => SFSpan.CreateTranslationPlaceholders(ref sentence));

                // Normalizing runs after placeholders are created, so any placeholders go through
                // normalization too.
                seperatedSpans.ForEach(sentence => SFSpan.NormalizeSpans(ref sentence));

                // get translations that are really used, other translations have been prepared beforehand
                List<string> resultingTexts = seperatedSpans.Where(
                        sp => sp.FirstOrDefault(s => s.TranslationSetId > 0) != null)
                    .Select(sp => sp.GetText()).ToList();
                // resultingTexts only includes sentences with at least one span in a translation
                // set. DetectConflicts compares them with the prepared per-set texts.
                if (detectConflicts)
                    DetectConflicts(translationTexts, resultingTexts, ref conflicts);


                resultingSentences.AddRange(ConcatImagesAndSpans(fullyExclude));
            }
            return resultingSentences;
        }

        /// <summary>
        /// Matches from the whitespace blacklist groups never count, even though their text may end
        /// in whitespace, so such abbreviations keep the sentence open.
        /// </summary>
        private bool EndsWithWhitespaceSeperator(Match match)
        {
            if (match.Groups[GroupName.blacklistWSStart.ToString()].Success || match.Groups[GroupName.blacklistWS.ToString()].Success)
                return false;
            else
                return EndsWithWhitespaceSeperator(match.Value);
        }
        /// <summary>
        /// Literal suffix comparison against the whitespace-only separators; with none configured
        /// it is always false.
        /// </summary>
        private bool EndsWithWhitespaceSeperator(string text)
        {
            return seperatorsWhitespace.Count(sep => text.EndsWith(sep)) > 0;
        }

        // Step 2 separate multiple translations
        private void PreSeperateStep2(List<SFInline> spans,
            bool detectConflicts,
            out bool fullyExclude,
            out List<KeyValuePair<int, string>> translationTexts,
            out string fulltext)
        {
            // A lone module span is never segmented; it is kept whole and marked NonSentence
            // later.
            fullyExclude = spans.Count == 1 && IsModule(spans.First());
            // Must run before the next two lines, because both read spansToSeperate, which this
            // call replaces.
            SeperateImagesFromSpans(spans);
            translationTexts = detectConflicts ? GetFulltextsGroupByTranslationSetId() : null;
            fulltext = spansToSeperate.GetText();
            // Chunks with only images or whitespace are also kept whole. Module markers do not
            // count here, since orModule is left false.
            if (!fullyExclude)
                fullyExclude = ImageOrWhitespaceOnly(fulltext);
        }

        

        // Conflict detection
        // Step 3 Translations for missing tags
        private void DetectConflicts(List<KeyValuePair<int, string>> translationTexts,
            List<string> resultingTexts,
            ref Dictionary<int, SpanSegmentationConflict> conflicts)
        {
            // Each prepared text is compared by content, not by id, because the same id can appear
            // in several non-adjacent runs. Duplicated texts are therefore counted on both sides.
            // Example: a text prepared twice and produced twice as a sentence is fine; produced
            // once, it is a conflict.
            foreach (KeyValuePair<int, string> idAndText in translationTexts.Where(
                        pair => pair.Key > 0))
            {
                int countPrepared = translationTexts.Count(
                    pair => pair.Value == idAndText.Value);
                int countResult = resultingTexts.Count(
                    res => res == idAndText.Value);
                if (countResult != countPrepared)
                {
                    SpanSegmentationConflict conflict = SpanSegmentationConflict.None;

                    // Results contained in the unit mean the segmenter cut inside it. Example:
                    // unit "A. B." against sentences "A. " and "B." gives
                    // MultipleSegmentsInTranslationUnit.
                    int countMultiple = resultingTexts.Count(
                        res => idAndText.Value.Contains(res));

                    int countResultLarger = resultingTexts.Count(
                        res => res.Contains(idAndText.Value));

                    // Inside-split takes priority over a larger sentence. When neither holds, the
                    // boundaries simply disagree, so every mismatch gets some non-None flag.
                    if (countMultiple > 0) // sentence segmentation
                        conflict = SpanSegmentationConflict.MultipleSegmentsInTranslationUnit;
                    else if (countResultLarger > 0) // large elements containing segments
                        conflict = SpanSegmentationConflict.SegmentLargerThanTranslatonUnit;
                    if (countResultLarger == 0 && countMultiple == 0) // inline translations not matching
                        conflict = SpanSegmentationConflict.BoundariesNotMatching;

                    AddConflict(idAndText.Key, conflict, ref conflicts);
                }
            }
            // only allow translation ids for corrected documents
            CheckTranslationIdsAllowed(translationTexts, ref conflicts);
        }

        /// <summary>
        /// Reports each id once, except pieces whose text is exactly "not_found". Ids in the
        /// allowed list never get this conflict.
        /// </summary>
        private void CheckTranslationIdsAllowed(List<KeyValuePair<int, string>> translationTexts, ref Dictionary<int, SpanSegmentationConflict> conflicts)
        {
            foreach (int id in translationTexts
                    .Where(pair => pair.Key > 0 && pair.Value != "not_found")
                    .Select(pair => pair.Key)
                    .Except(allowedTranslationIdsForCorrection).Distinct())
            {
                AddConflict(id, SpanSegmentationConflict.TranslationIdNotAllowed, ref conflicts);
            }
        }


        /// <summary>
        /// Flags are combined with bitwise OR, so one id can collect several conflict kinds across
        /// chunks and checks.
        /// </summary>
        private static void AddConflict(int translationId, SpanSegmentationConflict conflict, ref Dictionary<int, SpanSegmentationConflict> conflicts)
        {
            if (!conflicts.ContainsKey(translationId))
            {
                conflicts.Add(translationId, conflict);
            }
            else
            {
                conflicts[translationId] |= conflict;
            }
        }

        /// <summary>
        /// Runs only the chunking, image separation and text grouping, with no sentence matching.
        /// It checks allowed ids, whitespace at the edges of each translated piece, and text
        /// outside any translation. The result stays null when the input yields no chunks.
        /// </summary>
        public Dictionary<int, SpanSegmentationConflict> DetectConflictsForeignCorrection(List<SFInline> inlines)
        {
            PreSeperateStep1(inlines);
            Dictionary<int, SpanSegmentationConflict> conflicts = null;
            
            foreach (List<SFInline> spans in InlinesAndModules)
            {
                bool fullyExclude;
                List<KeyValuePair<int, string>> translationTexts;
                string fulltext;
                PreSeperateStep2(spans, true, out fullyExclude,
                    out translationTexts, out fulltext);
                if (conflicts == null)
                    conflicts = new Dictionary<int, SpanSegmentationConflict>();
                CheckTranslationIdsAllowed(translationTexts, ref conflicts);

                int prevInvalidId = 0;
                // Owner for outside text that appears before any translated piece in the chunk; 0
                // if the chunk has no translated piece.
                int defaultId = translationTexts.Where(pair => pair.Key > 0)
                    .Select(pair => pair.Key).FirstOrDefault();
                foreach (KeyValuePair<int, string> pair in translationTexts)
                {
                    if (pair.Key > 0)
                    {
                        prevInvalidId = pair.Key;
                        // conflict detection
                        Match match = regexWhitespacesWithNonBreaking.Match(pair.Value);
                        if (match.Success)
                        {
                            if (match.Groups[PositionGroup.Full.ToString()].Success)
                                AddConflict(prevInvalidId, SpanSegmentationConflict.FullWhitespace, ref conflicts);
                            else
                                AddConflict(prevInvalidId, SpanSegmentationConflict.InvalidWhitespacesStartEnd, ref conflicts);
                        }
                    }
                    else if (!ImageOrWhitespaceOnly(pair.Value))
                    {
                        // Outside text after a translated piece is stored under that piece's id
                        // made negative, so it does not mix with the piece's own flags. Example:
                        // pieces (0,"Intro"), (5,"Text"), (0,"tail") record "Intro" under 5 and
                        // "tail" under -5.
                        AddConflict(prevInvalidId > 0 ? prevInvalidId * -1 : defaultId, SpanSegmentationConflict.TextOutside, ref conflicts);
                    }
                }
                // Conflicts of all chunks are collected in one dictionary.
            }

            return conflicts;
        }
        
        /// <summary>
        /// Groups consecutive spans with the same TranslationSetId into one text, in document
        /// order. Runs are not merged across gaps, so one id can appear several times. Ids at or
        /// below zero are reported as 0, so "no translation" pieces share one key.
        /// </summary>
        private List<KeyValuePair<int, string>> GetFulltextsGroupByTranslationSetId()
        {
            List<KeyValuePair<int, string>> texts = new List<KeyValuePair<int, string>>();
            List<SFSpan> spans = new List<SFSpan>();
            int prevTranslationSetId = -1; // -1 arbitrary non translationSetId value
            foreach (SFSpan span in spansToSeperate)
            {
                // A change of id closes the previous run. Adjacent runs with ids 0 and -1 stay
                // separate pieces even though both are reported as 0.
                if (prevTranslationSetId != span.TranslationSetId)
                {
                    if (spans.Count > 0)
                    {
                        // treat no translations as equal (0 >= -1)
                        texts.Add(new KeyValuePair<int, string>(
                            Math.Max(0, prevTranslationSetId), spans.GetText()));
                    }
                    spans = new List<SFSpan>();
                    prevTranslationSetId = span.TranslationSetId;
                }
                spans.Add(span);
            }
            // The last run is never closed inside the loop, so it is flushed here.
            if (spans.Count > 0)
            {
                // treat no translations as equal (0 >= -1)
                texts.Add(new KeyValuePair<int, string>(
                    Math.Max(0, prevTranslationSetId), spans.GetText()));
            }
            return texts;
        }

        /// <summary>
        /// Edge images are wrapped as separate entries before and after the sentences. Sentences
        /// pass fullyExclude to ToInlineList, while the image groups always pass false.
        /// </summary>
        private List<List<SFInline>> ConcatImagesAndSpans(bool fullyExclude)
        {
            List<List<SFInline>> resultingSentences = new List<List<SFInline>>();
            if (leadingImages.Count > 0)
                resultingSentences.Add(leadingImages.ToInlineList(false));
            resultingSentences.AddRange(
                seperatedSpans.Select(sentence => sentence.ToInlineList(fullyExclude)));
            if (followingImages.Count > 0)
                resultingSentences.Add(followingImages.ToInlineList(false));
            return resultingSentences;
        }




        /// <summary>
        /// Example: inlines [a, M, b, c] with module M give chunks [a], [M], [b, c]. Empty input
        /// gives no chunks.
        /// </summary>
        private void PreSeperateStep1(List<SFInline> inlines)
        {
            InlinesAndModules = new List<List<SFInline>>();

            // split modules tags from regular text as seen by the database
            List<SFInline> thisSegment = new List<SFInline>();
            bool isModule;
            foreach (SFInline i in inlines)
            {
                // Flushing before and after a module isolates it. AddModuleSegment ignores empty
                // lists, so adjacent modules produce no empty chunks.
                isModule = IsModule(i);
                if (isModule)
                {
                    thisSegment = AddModuleSegment(thisSegment);
                }
                thisSegment.Add(i);
                if (isModule)
                {
                    thisSegment = AddModuleSegment(thisSegment);
                }
            }
            thisSegment = AddModuleSegment(thisSegment);
        }

        /// <summary>
        /// Only an SFSpan with a positive ChildDocumentId whose ChildTree is Module counts; images
        /// and other inline kinds never do.
        /// </summary>
        private static bool IsModule(SFInline inline)
        {
            SFSpan span = inline as SFSpan;
            return span != null && span.ChildDocumentId > 0 && span.ChildTree == DocumentTree.Module;
        }

        // replaces currentSegment
        private List<SFInline> AddModuleSegment(List<SFInline> currentSegment)
        {
            // Returns the same list when it is empty, so callers must keep using the returned
            // reference.
            if (currentSegment.Count > 0)
            {
                InlinesAndModules.Add(currentSegment);
                currentSegment = new List<SFInline>();
            }
            return currentSegment;
        }

        // step 1
        private void SeperateImagesFromSpans(List<SFInline> inlines)
        {
            // Images are first typed Image and everything else Span. The two loops below then turn
            // leading and trailing image runs into ImageHolder.
            SFInlineType[] images = inlines.Select(inline => inline is SFImageInline ? SFInlineType.Image : SFInlineType.Span).ToArray();

            for (int i = 0; i < images.Length; i++)
            {
                if (!ChangeImageType(ref images[i]))
                    break;
            }
            // The backward pass stops at the first non-Image. If the forward pass already
            // converted every item, it stops at once. Example: [img, text, img, img] yields
            // holders at indexes 0, 2 and 3.
            for (int i = images.Length - 1; i > -1; i--)
            {
                if (!ChangeImageType(ref images[i]))
                    break;
            }

            SFSpan prevSpan = null;
            spansToSeperate = new List<SFSpan>();
            leadingImages = new List<SFImageInline>();
            followingImages = new List<SFImageInline>();
            // Holders before the first non-holder are leading; holders seen later, which can only
            // be the trailing run, are following.
            bool isLeading = true;
            for (var i = 0; i < images.Length; i++)
            {
                SFInlineType type = images[i];
                // The computed type is written back onto the caller's inline objects.
                inlines[i].InlineType = type;
                if (type == SFInlineType.ImageHolder)
                {
                    List<SFImageInline> imagesList = isLeading ? leadingImages : followingImages;
                    imagesList.Add(PerformImage(inlines[i]).ToPlaceholderImage());
                }
                else
                {
                    isLeading = false;
                    if (type == SFInlineType.Image)
                    {
                        SFImageInline image = PerformImage(inlines[i]);
                        // Floating images inside the text are moved to leadingImages and never
                        // become part of the text being segmented.
                        if (image.Floating)
                        {
                            image.InlineType = SFInlineType.FloatingImage;
                            leadingImages.Add(image);
                        }
                        else
                        {
                            SFSpan imageSpan = image.ToSpan();
                            // When an image span repeats the previous span's image and comment
                            // ids, its Alternating flag is set opposite to the previous one. A run
                            // of identical images therefore alternates true/false.
                            if (prevSpan != null &&
                                prevSpan.ImageEquals(imageSpan) &&
                                prevSpan.CommentIds.StringsEqual(imageSpan.CommentIds))
                            {
                                imageSpan.Alternating = !prevSpan.Alternating;
                            }
                            spansToSeperate.Add(prevSpan = imageSpan);
                        }
                    }
                    else if (type == SFInlineType.Span)
                    {
                        spansToSeperate.Add(prevSpan = (SFSpan)inlines[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Throws when an inline typed as image is not an SFImageInline.
        /// </summary>
        private static SFImageInline PerformImage(SFInline inline)
        {
            SFImageInline image = inline as SFImageInline;
            if (image == null)
                throw new Exception("Image is NULL, please check SFInlineType");
            return image;
        }

        /// <summary>
        /// Returns false at the first non-Image, which stops the scan in SeperateImagesFromSpans.
        /// Items already converted are not Image either, so they stop it too.
        /// </summary>
        private bool ChangeImageType(ref SFInlineType type)
        {
            if (type == SFInlineType.Image)
            {
                type = SFInlineType.ImageHolder;
                return true;
            }
            return false;
        }

        private void AppendUntilMatch(Match match, bool withSeperatorEx)
        {
            // The match is included when the caller asks for it or when it is not an excluded
            // separator. Example: gap 4 and match length 2 appends 6 characters; for an excluded
            // separator in the first call only the 4 gap characters.
            int appendUntil = withSeperatorEx || !match.Groups[GroupName.seperatorEx.ToString()].Success
                ? prevLength + match.Length
                : prevLength;
            if (appendUntil > 0)
            {
                Append(spansToSeperate.GetSubSpans(prevIndex, appendUntil));
            }
        }

        /// <summary>
        /// Passes -1 as the length to take the text from prevIndex onward.
        /// </summary>
        private void AppendUntilEnd()
        {
            Append(spansToSeperate.GetSubSpans(prevIndex, -1));
        }

        private void Append(IEnumerable<SFSpan> spans)
        {
            currentSentence.AddRange(spans);
        }

        /// <summary>
        /// Splits leading and trailing whitespace off as separate sentences with GetSubSpans' third
        /// argument set. An all-whitespace or fully excluded sentence is stored whole with every
        /// span marked NonSentence. currentSentence is always reset, even when nothing was added.
        /// </summary>
        private void AddSentenceToList(bool fullyExclude = false)
        {
            if (currentSentence != null && currentSentence.Count > 0)
            {
                string sentence = currentSentence.GetText();

                List<SFSpan> excludedSelection = null;
                int excludeLeftLength = 0;
                int indexExcludeRight = 0;
                bool exclude = false;
                // Only a Full match can set fullyExclude here; a Left or Right match just records
                // the split points.
                if (!fullyExclude)
                    foreach (Match match in regexWhitespacesWithNonBreaking.Matches(sentence))
                    {
                        CalcExclude(match, ref excludeLeftLength, ref indexExcludeRight, ref fullyExclude, ref exclude);
                    }

                if (fullyExclude)
                {
                    currentSentence.ForEach(span => span.NonSentence = true);
                    seperatedSpans.Add(currentSentence);
                }
                else
                {
                    if (exclude)
                    {
                        excludedSelection = new List<SFSpan>(currentSentence);
                        if (excludeLeftLength > 0)
                            seperatedSpans.Add(excludedSelection
                                .GetSubSpans(0, excludeLeftLength, true));
                        // Example: "  Hi " has a Left run of 2 and a Right run at index 4. The
                        // pieces are "  ", "Hi" (2 characters from offset 2) and " " from offset
                        // 4.
                        seperatedSpans.Add(currentSentence = excludedSelection
                                .GetSubSpans(excludeLeftLength, indexExcludeRight > 0 ? indexExcludeRight - excludeLeftLength : -1));
                        if (indexExcludeRight > 0)
                            seperatedSpans.Add(excludedSelection
                                    .GetSubSpans(indexExcludeRight, -1, true));
                    }
                    else
                    {
                        seperatedSpans.Add(currentSentence);
                    }
                }
            }
            currentSentence = new List<SFSpan>();
        }

        /// <summary>
        /// Any whitespace match sets exclude. Full overrides splitting; Left gives the prefix
        /// length; Right gives the start index of the suffix.
        /// </summary>
        private static void CalcExclude(Match match, ref int excludeLeftLength, ref int indexExcludeRight, ref bool fullyExclude, ref bool exclude)
        {
            exclude = true;
            if (match.Groups[PositionGroup.Full.ToString()].Success)
                fullyExclude = true;
            else if (match.Groups[PositionGroup.Left.ToString()].Success)
                excludeLeftLength = match.Length;
            else if (match.Groups[PositionGroup.Right.ToString()].Success)
                indexExcludeRight = match.Index;
        }

        /// <summary>
        /// Maps each set flag to its localized message in a fixed order, so a combined value yields
        /// several strings and None yields an empty list.
        /// </summary>
        public static List<string> GetConflictDescriptions(SpanSegmentationConflict conflict)
        {
            List<string> conflictStrings = new List<string>();

            if (conflict.HasFlag(SpanSegmentationConflict.MultipleSegmentsInTranslationUnit))
                conflictStrings.Add(conflictMultipleSegmentsInTranslationUnit);
            if (conflict.HasFlag(SpanSegmentationConflict.SegmentLargerThanTranslatonUnit))
                conflictStrings.Add(conflictSegmentLargerThanTranslatonUnit);
            if (conflict.HasFlag(SpanSegmentationConflict.BoundariesNotMatching))
                conflictStrings.Add(conflictBoundariesNotMatching);
            if (conflict.HasFlag(SpanSegmentationConflict.TextOutside))
                conflictStrings.Add(conflictTextOutside);
            if (conflict.HasFlag(SpanSegmentationConflict.InvalidWhitespacesStartEnd))
                conflictStrings.Add(conflictInvalidWhitespacesStartEnd);
            if (conflict.HasFlag(SpanSegmentationConflict.FullWhitespace))
                conflictStrings.Add(conflictFullWhitespace);
            if (conflict.HasFlag(SpanSegmentationConflict.TranslationIdNotAllowed))
                conflictStrings.Add(conflictTranslationIdNotAllowed);

            return conflictStrings;
        }

        /// <summary>
        /// Must precede any conflict detection; see allowedTranslationIdsForCorrection.
        /// </summary>
        public void CollectAllowedCorrectionTranslationIds(int existingDocumentId, string originalLanguageShort)
        {
            allowedTranslationIdsForCorrection = DbManager.GetDocumentFoundTranslationIds(existingDocumentId, originalLanguageShort);
        }

        /// <summary>
        /// Group names in the quotation-mark patterns. CollectQuotationMarkReplacement checks them
        /// in this declaration order, with Unknown last.
        /// </summary>
        private enum QuotationMarkPos
        {
            StringStart,
            WordStart,
            WordEnd,
            StringEnd,
            Unknown
        }

        private enum QuotationMarkLevel
        {
            Primary,
            Secondary
        }

        /// <summary>
        /// Runs before any instance exists, so the constructor's PrepareSeperators can use the
        /// whitespace regex and quote tables built here.
        /// </summary>
        static SpanSegmentation()
        {
            conflictMultipleSegmentsInTranslationUnit = SharedTextResources
                .SpanSegmentation_constConflictMultipleSegmentsInTranslationUnit;
            conflictSegmentLargerThanTranslatonUnit = SharedTextResources
                .SpanSegmentation_constConflictSegmentLargerThanTranslatonUnit;
            conflictBoundariesNotMatching = SharedTextResources
                .SpanSegmentation_constConflictBoundariesNotMatching;
            conflictTextOutside = SharedTextResources
                .SpanSegmentation_constConflictTextOutside;
            conflictInvalidWhitespacesStartEnd = SharedTextResources
                .SpanSegmentation_constConflictInvalidWhitespacesStartEnd;
            conflictFullWhitespace = SharedTextResources
                .SpanSegmentation_constConflictFullWhitespace;
            conflictTranslationIdNotAllowed = SharedTextResources
                .SpanSegmentation_constConflictTranslationIdNotAllowed;

            whitespacesExceptNonBreaking = @"[◊¬\u0020\t\r\n\f\v\u0085\u1680\u180E\u2000\u2001\u2002\u2003\u2004\u2005\u2006\u2007\u2008\u2009\u200A\u2028\u2029\u3000]";

            regexWhitespaces = NewRegexWhitespaces(whitespacesExceptNonBreaking);
            regexWhitespacesWithNonBreaking = NewRegexWhitespaces(regexPatternWhitespacesWithNonBreaking);

            // [^\a] matches every character except the bell character, so any text not taken by an
            // earlier alternative becomes "other".
            regexImgWhitespaceOrOther = new Regex(string.Format(
                @"((?<image>{0})|(?<whitespace>{1}+)|(?<other>[^\a]+))",
                "###img###", regexPatternWhitespacesWithNonBreaking), RegexOptions.Compiled);

            regexImgModuleWhitespaceOrOther = new Regex(string.Format(
                @"((?<image>{0})|(?<module>{1})|(?<whitespace>{2}+)|(?<other>[^\a]+))",
                "###img###", "###module###", regexPatternWhitespacesWithNonBreaking), RegexOptions.Compiled);

            // Five alternatives: mark at string start before a non-space; mark after whitespace
            // and an optional opening bracket; mark after a non-space, before optional punctuation
            // and whitespace; the same at string end; or a bare mark as Unknown. Doubled braces
            // survive string.Format as {1} quantifiers. Example: in say "hi" now, the first quote
            // is WordStart and the second WordEnd.
            regexSimpleQuotationMarksFormat = @"((\A(?<{1}>{0}){{1}}\S{{1}})|(\s{{1}}[(\[{{]?(?<{2}>{0}){{1}}\S{{1}})|(\S{{1}}(?<{3}>{0}){{1}}[.?!,)\]}}]?\s{{1}})|(\S{{1}}(?<{4}>{0}){{1}}[.?!,)\]}}]?\z)|((?<{5}>{0}){{1}}))";
            regexSimpleQuotationMarksPrimary = new Regex(string.Format(regexSimpleQuotationMarksFormat, "\"",
                    QuotationMarkPos.StringStart, QuotationMarkPos.WordStart, QuotationMarkPos.WordEnd, QuotationMarkPos.StringEnd, QuotationMarkPos.Unknown),
                    RegexOptions.Compiled);
            regexSimpleQuotationMarksSecondary = new Regex(string.Format(regexSimpleQuotationMarksFormat, "'",
                    QuotationMarkPos.StringStart, QuotationMarkPos.WordStart, QuotationMarkPos.WordEnd, QuotationMarkPos.StringEnd, QuotationMarkPos.Unknown),
                    RegexOptions.Compiled);
            // Finds ASCII " or ' in a separator and tags each by level for
            // IncludeTypographicQuotationMarks.
            regexSimpleQuotationMarkType = new Regex(string.Format(@"((?<{0}>\"")|(?<{1}>'))",
                QuotationMarkLevel.Primary, QuotationMarkLevel.Secondary));

            // One string per character, so a mark can be indexed and inserted as a string.
            closingQuotationMarkCharsPrimary = closingQuotationMarksPrimary.Select<char, string>(c => c.ToString()).ToArray();
            closingQuotationMarkCharsSecondary = closingQuotationMarksSecondary.Select<char, string>(c => c.ToString()).ToArray();
        }

        /// <summary>
        /// Requires the dictionary to exist, every QuotationMarkType key to be a defined value, and
        /// at least one non-empty mark.
        /// </summary>
        private bool QuotationMarksExistForLanguage()
        {
            return quotationMarks != null
                && quotationMarks.Keys.OfType<QuotationMarkType>().Except(Enum.GetValues(typeof(QuotationMarkType)).OfType<QuotationMarkType>()).Count() == 0
                && quotationMarks.Values.Count(mark => !string.IsNullOrEmpty(mark)) != 0;
        }
        /// <summary>
        /// Collects replacements for both levels before changing anything, then applies them in one
        /// ReplaceCharacters call keyed by character offset. Returns 0 when the language has no
        /// marks. Exceeded flags are combined with HasQuotationMarksInText.
        /// </summary>
        public QuotationMarkReplacementResult ReplaceQuotationMarksASCIIToTypographic(ref List<SFSpan> spans)
        {
            QuotationMarkReplacementResult result = QuotationMarkReplacementResult.NoQuotationMarks; // 0

            if (QuotationMarksExistForLanguage())
            {
                string text = spans.GetText();
                int occurredWithUnknownPos = 0;
                int countMarks = 0;
                bool foundStatus = false;
                bool foundConfirmation = false;

                Dictionary<int, string> replacements = new Dictionary<int, string>();

                // Marks that fit no position are counted but left unchanged, and they set
                // PrimaryExceeded.
                foreach (Match match in regexSimpleQuotationMarksPrimary.Matches(text))
                {
                    countMarks++;
                    foundStatus = true;
                    if (CollectQuotationMarkReplacement(match, replacements) == QuotationMarkPos.Unknown)
                        occurredWithUnknownPos++;
                }
                if (occurredWithUnknownPos > 0)
                    result |= QuotationMarkReplacementResult.PrimaryExceeded;

                occurredWithUnknownPos = 0;
                countMarks = 0;
                foreach (Match match in regexSimpleQuotationMarksSecondary.Matches(text))
                {
                    countMarks++;
                    foundStatus = true;
                    if (CollectQuotationMarkReplacement(match, replacements) == QuotationMarkPos.Unknown)
                        occurredWithUnknownPos++;
                }
                // Only the secondary pass also treats an odd count as a warning.
                if (occurredWithUnknownPos > 0 || countMarks % 2 == 1)
                    result |= QuotationMarkReplacementResult.SecondaryExceeded;

                // Reached only when neither pass matched anything; the early return drops any
                // flags set above.
                if (!foundStatus && !foundConfirmation)
                    return QuotationMarkReplacementResult.NoQuotmarksInText;
                
                if (replacements.Count > 0)
                {
                    result |= QuotationMarkReplacementResult.HasQuotationMarksInText;
                    spans.ReplaceCharacters(replacements);
                }
            }
            return result;
        }
        
        /// <summary>
        /// Takes the first named group that succeeded and records the index of the mark itself, not
        /// of its surrounding context. Start positions get the language's start mark, end positions
        /// its end mark. The dictionary must hold that key for the level. Unknown adds nothing.
        /// </summary>
        private QuotationMarkPos CollectQuotationMarkReplacement(Match match, Dictionary<int, string> replacements)
        {
            string mark = "\"";
            QuotationMarkPos markPos = QuotationMarkPos.Unknown;
            int idx = 0;
            Group group;
            foreach (QuotationMarkPos pos in Enum.GetValues(typeof(QuotationMarkPos)))
            {
                if ((group = match.Groups[pos.ToString()]).Success)
                {
                    mark = group.Value;
                    markPos = pos;
                    idx = group.Index;
                    break;
                }
            }
            bool isPrimary = mark == "\"";
            if (markPos != QuotationMarkPos.Unknown)
            {
                string trueMark = mark;
                switch (markPos)
                {
                    case SpanSegmentation.QuotationMarkPos.StringStart:
                    case SpanSegmentation.QuotationMarkPos.WordStart:
                        trueMark = isPrimary ? quotationMarks[QuotationMarkType.PrimaryStart] : quotationMarks[QuotationMarkType.SecondaryStart];
                        break;
                    case SpanSegmentation.QuotationMarkPos.WordEnd:
                    case SpanSegmentation.QuotationMarkPos.StringEnd:
                        trueMark = isPrimary ? quotationMarks[QuotationMarkType.PrimaryEnd] : quotationMarks[QuotationMarkType.SecondaryEnd];
                        break;
                    default:
                        break;
                }
                replacements[idx] = trueMark;
            }
            return markPos;
        }

        /// <summary>
        /// Sorts longer strings first by reversing the length comparison; strings of equal length
        /// keep no defined order.
        /// </summary>
        private class BlacklistComparer : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                return x.Length.CompareTo(y.Length) * -1;
            }
        }
    }

    /// <summary>
    /// ReplaceQuotationMarksASCIIToTypographic combines these values with bitwise OR, so a result
    /// can carry warnings together with HasQuotationMarksInText.
    /// </summary>
    [Flags]
    public enum QuotationMarkReplacementResult
    {
        NoQuotationMarks = 0x0000,
        NoQuotmarksInText = 0x0001, // language marks exist, but no marks of this language are found in text
        /// <summary>
        /// Same value as NoQuotationMarks, so a zero result is reported under both names.
        /// </summary>
        Perfect = 0x0000, // no error /warning
        HasQuotationMarksInText = 0x0020,
        PrimaryExceeded = 0x0002,
        SecondaryExceeded = 0x0004,
        Replaced = 0x8,
        ConversionPerformed = 0x10
    }
}
