/*
 * Builds and saves book translations. Source and target sentences are read as span and style rows
 * through the static DbManager, which is resolved on first use. SFSpan.CollectSpansFromDB groups
 * these rows by translation id, and they are arranged into a BookTranslationWrapper whose
 * TranslationGroupEqSpan groups are keyed by source span id. The core GetTranslationGroups path
 * adds each source sentence with its style duplicates. Unless only the source is wanted, it then
 * feeds target sentences into the groups over repeated passes, links variable values, assigns
 * variables to groups and runs final processing, in that order. The pass loops share the
 * keysInfinityCheck and runsInfinityCheck fields to detect a loop whose remaining keys have
 * stopped changing. Other members merge duplicates, propose targets, validate, autotranslate, and
 * write unsaved target sentences, raising TranslationIdWritten for each one saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SingleFeeder
{
    public class TranslationHelper
    {
        #region Fields
        /// <summary>
        /// Static, so every instance shares one database command object; it is filled on first
        /// access through the DbManager getter.
        /// </summary>
        private static IDatabaseCommands _dbmanager;
        /// <summary>
        /// Static and shared like _dbmanager; it is filled on first access through the Config
        /// getter.
        /// </summary>
        private static IConfigManager _config;
        /// <summary>
        /// Language code for the source side, fixed by the constructor; it is used when loading
        /// source spans and when splitting variable values into source and target.
        /// </summary>
        string sourceLangShort;
        /// <summary>
        /// Language code for the target side, fixed by the constructor; it is used for loading
        /// target spans and as the language under which WriteChanges saves spans.
        /// </summary>
        string targetLangShort;

        /// <summary>
        /// Created once per instance and used only by WriteChanges to store the normalized spans of
        /// each unsaved target sentence.
        /// </summary>
        XamlValidator validator;

        /// <summary>
        /// Snapshot of the keys still pending at the end of the previous pass; null means no
        /// snapshot exists yet or the last check tripped.
        /// </summary>
        int[] keysInfinityCheck = null;
        /// <summary>
        /// Number of consecutive passes that ended with the same pending keys as the snapshot; it
        /// is reset to zero whenever the keys change.
        /// </summary>
        ushort runsInfinityCheck = 0;

        #endregion
        #region Properties
        /// <summary>
        /// Every database call in the class goes through this getter, which hands the static field
        /// to SF_Resolver by reference so the resolver can fill it before it is returned.
        /// </summary>
        private static IDatabaseCommands DbManager
        {
            get
            {
                SF_Resolver.ResolveOnce(ref _dbmanager);
                return _dbmanager;
            }
        }

        private static IConfigManager Config
        {
            get
            {
                SF_Resolver.ResolveOnce(ref _config);
                return _config;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Event payload that carries the translation id whose target sentence was just saved by
        /// WriteChanges.
        /// </summary>
        public class TranslationIdEventArgs : EventArgs
        {
            public int TranslationdId { get; private set; }
            public TranslationIdEventArgs(int translationdId)
            {
                TranslationdId = translationdId;
            }
        }

        /// <summary>
        /// Raised once for each sentence whose SaveSpansInDatabase call returned true during
        /// WriteChanges.
        /// </summary>
        public event EventHandler<TranslationIdEventArgs> TranslationIdWritten;

        #endregion
        #region Constructor
        /// <summary>
        /// Stores the language pair and creates the validator. No database access happens here;
        /// that is deferred to the lazy DbManager getter.
        /// </summary>
        public TranslationHelper(string sourceLangShort, string targetLangShort)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            this.validator = new XamlValidator(string.Empty);
            
            this.sourceLangShort = sourceLangShort;
            this.targetLangShort = targetLangShort;
        }
        #endregion
        #region Loading


        /// <summary>
        /// Loads every source sentence of a book, optionally leaving out sentences excluded for the
        /// given language, and groups their spans per translation id. A negative database result
        /// sets error. Any result of zero or less returns false.
        /// </summary>
        public bool GetSpansSourceLanguage(int bookId, bool isDocument, string excludeTranslationInProgressForlanguage, out Dictionary<int, List<SFSpan>> allSourceSpans, out Dictionary<int, int> sourceSpanIds, out Dictionary<int, string> sourceTexts, out bool error)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            allSourceSpans = new Dictionary<int, List<SFSpan>>();
            Dictionary<int, List<int>> sourceStyleIds;
            Dictionary<int, Dictionary<StyleAttribute, object>> sourceStyles;
            Dictionary<int, int> sourceStyleSetIds;

            int result = DbManager.GetSpansAndStylesSourceLanguage(bookId, isDocument, sourceLangShort, excludeTranslationInProgressForlanguage, out sourceSpanIds, out sourceTexts, out sourceStyleSetIds, out sourceStyleIds, out sourceStyles);
            // Only negative results count as errors. For example, -1 gives error true, while 0
            // gives error false but still returns false.
            error = result < 0;
            // allSourceSpans was already created above, so callers get an empty dictionary rather
            // than null when nothing is found.
            if (result <= 0)
            {
                return false;
            }

            List<int> faultyspanIDs = new List<int>();

            SFSpan.CollectSpansFromDB(allSourceSpans, sourceSpanIds, sourceTexts, sourceStyleSetIds, sourceStyleIds, sourceStyles, faultyspanIDs, true);
            return true;
        }
        /// <summary>
        /// Gets Sentences and its Spans and Styles of the given translation ids in the source language.
        /// Collects them properly to SpanCollections ordered by translationId.
        /// </summary>
        /// <param name="translationIds">Translation ids of the sentences to load</param>
        /// <param name="allSourceSpans">All Spans sorted by translationId. Sentence Collections in a List.</param>
        /// <param name="sourceSpanIds">Span Id of Spans by translationId</param>
        /// <param name="sourceTexts">Text of Spans by translationId</param>
        /// <returns>False if no Spans were found in the source language</returns>
        public bool GetSpansSourceLanguage(List<int> translationIds, out Dictionary<int, List<SFSpan>> allSourceSpans, out Dictionary<int, int> sourceSpanIds, out Dictionary<int, int> sourceStyleSetIds, out Dictionary<int, string> sourceTexts)
        {
            // Convenience overload for callers that do not need the raw style ids and style
            // attribute tables.
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            Dictionary<int, List<int>> styleIds;
            Dictionary<int, Dictionary<StyleAttribute, object>> styles;
            // The style ids and styles are loaded by the longer overload and then dropped here.
            return GetSpansSourceLanguage(translationIds, out allSourceSpans, out sourceSpanIds, out sourceStyleSetIds, out sourceTexts, out styleIds, out styles);
        }

        /// <summary>
        /// Gets Sentences and its Spans and Styles of the given translation ids in the source language.
        /// Collects them properly to SpanCollections ordered by translationId.
        /// </summary>
        /// <param name="translationIds">Translation ids of the sentences to load</param>
        /// <param name="allSourceSpans">All Spans sorted by translationId. Sentence Collections in a List.</param>
        /// <param name="sourceSpanIds">Span Id of Spans by translationId</param>
        /// <param name="sourceTexts">Text of Spans by translationId</param>
        /// <param name="styleIds">Style Ids of Spans translationId. Multiple styles to many spans</param>
        /// <param name="styles">Styles sorted by Ids</param>
        /// <returns>False if no Spans were found in the source language</returns>
        public bool GetSpansSourceLanguage(List<int> translationIds, out Dictionary<int, List<SFSpan>> allSourceSpans, out Dictionary<int, int> sourceSpanIds, out Dictionary<int, int> sourceStyleSetIds, out Dictionary<int, string> sourceTexts, out Dictionary<int, List<int>> styleIds, out Dictionary<int, Dictionary<StyleAttribute, object>> styles)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // The source language code is what makes GetSpans read source rather than target rows.
            return GetSpans(translationIds, sourceLangShort, out allSourceSpans, out sourceSpanIds, out sourceStyleSetIds, out sourceTexts, out styleIds, out styles);
        }
        /// <summary>
        /// Shared by the source and target overloads; only the language argument decides which
        /// texts are loaded. The out dictionaries other than allSourceSpans are whatever the
        /// database call assigns.
        /// </summary>
        private bool GetSpans(List<int> translationIds, string language, out Dictionary<int, List<SFSpan>> allSourceSpans, out Dictionary<int, int> sourceSpanIds, out Dictionary<int, int> sourceStyleSetIds, out Dictionary<int, string> sourceTexts, out Dictionary<int, List<int>> styleIds, out Dictionary<int, Dictionary<StyleAttribute, object>> styles)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // Created before the query so the collection is empty, not null, when the method
            // returns false.
            allSourceSpans = new Dictionary<int, List<SFSpan>>();
            int result = DbManager.GetSpansAndStyles(translationIds, language, out sourceSpanIds, out sourceTexts, out sourceStyleSetIds, out styleIds, out styles);
            // A result of zero or below means nothing to collect, so the span collections stay
            // empty.
            if (result <= 0)
            {
                return false;
            }
            List<int> faultyspanIDs = new List<int>();
            // Builds one span list per translation id from the flat id, text and style tables.
            SFSpan.CollectSpansFromDB(allSourceSpans, sourceSpanIds, sourceTexts, sourceStyleSetIds, styleIds, styles, faultyspanIDs, true);
            return true;
        }

        /// <summary>
        /// Gets Sentences and its Spans and Styles of all texts in a book.
        /// Collects them properly to SpanCollections ordered by translationId.
        /// </summary>
        /// <param name="bookId">Book with Spans that need translation</param>
        /// <param name="includeModules">Include Texts in Modules?</param>
        /// <param name="allTargetSpans">All Spans sorted by translationId. Sentence Collections in a List.</param>
        /// <param name="spanIds">Span Id of Spans by translationId</param>
        /// <param name="texts">Text of Spans by translationId</param>
        public void GetSpansTargetLanguage(int bookId, bool includeModules, out Dictionary<int, List<SFSpan>> allTargetSpans, out Dictionary<int, int> spanIds, out Dictionary<int, string> texts)
        {
            // Loads the target sentences of a whole book. There is no return value, so callers can
            // only judge success by whether allTargetSpans is empty.
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            allTargetSpans = new Dictionary<int, List<SFSpan>>();
            Dictionary<int, int> styleSetIds;
            Dictionary<int, List<int>> styleIds;
            Dictionary<int, Dictionary<StyleAttribute, object>> styles;
            int result = DbManager.GetSpansAndStylesTargetLanguage(bookId, includeModules, targetLangShort, out spanIds, out texts, out styleSetIds, out styleIds, out styles);

            // Spans are collected only when the result is exactly 1. Any other value leaves
            // allTargetSpans empty, while spanIds and texts keep what the database call assigned.
            if (1 == result)
            {
                List<int> faultyspanIDs = new List<int>();
                SFSpan.CollectSpansFromDB(allTargetSpans, spanIds, texts, styleSetIds, styleIds, styles, faultyspanIDs, true);
            }
        }


        /// <summary>
        /// Gets Sentences and its Spans and Styles of the given translation ids in the target language.
        /// Collects them properly to SpanCollections ordered by translationId.
        /// </summary>
        /// <param name="translationIds">Translation ids of the sentences to load</param>
        /// <param name="allSourceSpans">All Spans sorted by translationId. Sentence Collections in a List.</param>
        /// <param name="sourceSpanIds">Span Id of Spans by translationId</param>
        /// <param name="sourceTexts">Text of Spans by translationId</param>
        /// <returns>False if no Spans were found in the target language</returns>
        public bool GetSpansTargetLanguage(List<int> translationIds, out Dictionary<int, List<SFSpan>> allSourceSpans, out Dictionary<int, int> sourceSpanIds, out Dictionary<int, int> sourceStyleSetIds, out Dictionary<int, string> sourceTexts)
        {
            // Target-language counterpart of the short source overload; style ids and styles are
            // loaded and discarded.
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            Dictionary<int, List<int>> styleIds;
            Dictionary<int, Dictionary<StyleAttribute, object>> styles;
            // Forwards to the longer target overload with two throwaway out variables.
            return GetSpansTargetLanguage(translationIds, out allSourceSpans, out sourceSpanIds, out sourceStyleSetIds, out sourceTexts, out styleIds, out styles);
        }

        /// <summary>
        /// Gets Sentences and its Spans and Styles of the given translation ids in the target language.
        /// Collects them properly to SpanCollections ordered by translationId.
        /// </summary>
        /// <param name="translationIds">Translation ids of the sentences to load</param>
        /// <param name="allSourceSpans">All Spans sorted by translationId. Sentence Collections in a List.</param>
        /// <param name="sourceSpanIds">Span Id of Spans by translationId</param>
        /// <param name="sourceTexts">Text of Spans by translationId</param>
        /// <param name="styleIds">Style Ids of Spans translationId. Multiple styles to many spans</param>
        /// <param name="styles">Styles sorted by Ids</param>
        /// <returns>False if no Spans were found in the target language</returns>
        public bool GetSpansTargetLanguage(List<int> translationIds, out Dictionary<int, List<SFSpan>> allSourceSpans, out Dictionary<int, int> sourceSpanIds, out Dictionary<int, int> sourceStyleSetIds, out Dictionary<int, string> sourceTexts, out Dictionary<int, List<int>> styleIds, out Dictionary<int, Dictionary<StyleAttribute, object>> styles)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // Same loader as the source overloads, but with the target language code.
            return GetSpans(translationIds, targetLangShort, out allSourceSpans, out sourceSpanIds, out sourceStyleSetIds, out sourceTexts, out styleIds, out styles);
        }



        /// <summary>
        /// Returns a list of all exactly duplicated styles in the book.
        /// </summary>
        /// <param name="sourceSpanIds">All source spans of the given book</param>
        /// <param name="sourceTexts">All texts ot the given book</param>
        public void GetTextDuplicates(Dictionary<int, int> sourceSpanIds, Dictionary<int, string> sourceTexts, out Dictionary<int, List<int>> duplicateTranslationIds, out Dictionary<int, Dictionary<int, List<SFSpan>>> allDuplicateSourceSpans, ref Dictionary<int, int> spanIds, ref Dictionary<int, int> styleSetIds)
        {
            // Asks the database for sentences whose styles duplicate those of the given source
            // spans. For each primary translation id it builds a separate span collection covering
            // only that primary's duplicates. Finally it merges the span and style set ids it
            // found into the caller's dictionaries.
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            allDuplicateSourceSpans = new Dictionary<int, Dictionary<int, List<SFSpan>>>();
            Dictionary<int, int> currentSpanIds;
            Dictionary<int, int> currentStyleSetIds;
            Dictionary<int, List<int>> sourceStyleIds;
            Dictionary<int, Dictionary<StyleAttribute, object>> sourceStyles;
            DbManager.GetStyleDuplicates(sourceSpanIds, out duplicateTranslationIds, out currentSpanIds, out currentStyleSetIds, out sourceStyleIds, out sourceStyles);
            // out parameters cannot be captured inside a lambda, so this local copy is what the
            // filter below reads.
            var _duplicateTranslationIds = duplicateTranslationIds;
            foreach (var translationId in duplicateTranslationIds.Keys)
            {
                // Keeps only the span id pairs whose translation id is listed as a duplicate of
                // this primary. The whole map is rescanned for every primary.
                var currentSpanIds2 = currentSpanIds.Where(pair => _duplicateTranslationIds[translationId].Contains(pair.Key)).ToList();
                Dictionary<int, List<SFSpan>> currentAllSpans = new Dictionary<int, List<SFSpan>>();
                Dictionary<int, int> currentSpanIds3 = new Dictionary<int, int>();
                // Keys come from an existing dictionary and are therefore unique, so Add cannot
                // throw on a repeated key here.
                currentSpanIds2.ForEach(pair => currentSpanIds3.Add(pair.Key, pair.Value));
                List<int> faultyspanIDs = new List<int>();
                // The full text and style tables are passed, but only translation ids present in
                // currentSpanIds3 end up in the result.
                SFSpan.CollectSpansFromDB(currentAllSpans, currentSpanIds3, sourceTexts, currentStyleSetIds, sourceStyleIds, sourceStyles, faultyspanIDs, true);
                allDuplicateSourceSpans.Add(translationId, currentAllSpans);
            }

            // The indexer overwrites existing entries rather than throwing, so ids already present
            // take the value from this query.
            foreach (var pair in currentSpanIds)
                spanIds[pair.Key] = pair.Value;
            foreach (var pair in currentStyleSetIds)
                styleSetIds[pair.Key] = pair.Value;

        }
        /// <summary>
        /// For every primary in duplicateTranslationIds, collects the target-language sentences
        /// that its duplicates already have, keyed first by primary and then by duplicate id. These
        /// serve as translation proposals.
        /// </summary>
        public void ProposeTranslationsFromDuplicates(Dictionary<int, List<int>> duplicateTranslationIds, out Dictionary<int, Dictionary<int, List<SFSpan>>> allProposedSpansNoFormat)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // The local alias lets the lambda below write into the out parameter, which it could
            // not capture directly.
            var _allProposedSpansNoFormat = allProposedSpansNoFormat = new Dictionary<int, Dictionary<int, List<SFSpan>>>();
            Dictionary<int, string> targetTexts;
            Dictionary<int, int> currentSpanIds;
            Dictionary<int, int> currentStyleSetIds;
            Dictionary<int, List<int>> targetStyleIds;
            Dictionary<int, Dictionary<StyleAttribute, object>> targetStyles;
            // Loads target spans for all duplicate ids in a single query. Only a result of exactly
            // 1 fills the proposals; otherwise every primary is missing from the returned
            // dictionary.
            if (1 == DbManager.GetSpansAndStyles(duplicateTranslationIds.SelectMany(pair => pair.Value).ToList(), targetLangShort, out currentSpanIds, out targetTexts, out currentStyleSetIds, out targetStyleIds, out targetStyles))
            {
                Dictionary<int, List<SFSpan>> allTargetSpans = new Dictionary<int, List<SFSpan>>();
                List<int> faultyspanIDs = new List<int>();
                SFSpan.CollectSpansFromDB(allTargetSpans, currentSpanIds, targetTexts, currentStyleSetIds, targetStyleIds, targetStyles, faultyspanIDs, true);

                // Every primary gets an entry, even an empty one, once the query succeeded.
                foreach (var translationId in duplicateTranslationIds.Keys)
                {
                    allProposedSpansNoFormat.Add(translationId, new Dictionary<int, List<SFSpan>>());
                    // Duplicates without a target sentence are simply absent from the primary's
                    // inner dictionary. MergeDuplicatesToSpanCollections later uses that absence
                    // to list ids for autotranslation.
                    allTargetSpans.Where(pair => duplicateTranslationIds[translationId].Contains(pair.Key)).ToList() // if any spans were found
                        .ForEach(pair => _allProposedSpansNoFormat[translationId].Add(pair.Key, pair.Value));
                }
            }
        }

        /// <summary>
        /// Passes null for the proposals and the target map, so no autotranslation ids are produced
        /// and no target sentences are filled in.
        /// </summary>
        public void MergeDuplicatesToSpanCollections(Dictionary<int, Dictionary<int, List<SFSpan>>> allDuplicateSourceSpans, ref Dictionary<int, List<SFSpan>> allSourceSpans, out List<int> translationIdsToShow)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            Dictionary<int, List<SFSpan>> d = null;
            List<int> l;
            // The discarded list l receives the autotranslation ids, which are always empty in
            // this overload.
            this.MergeDuplicatesToSpanCollections(allDuplicateSourceSpans, null, ref allSourceSpans, ref d, out translationIdsToShow, out l);
        }


        /// <summary>
        /// Walks the source sentences in dictionary order and decides which translation ids are
        /// shown. It folds style duplicates into the visible set, copies proposed target sentences
        /// for duplicates that lack one, and collects duplicates that have no proposal for
        /// autotranslation. Every sentence list must be non-empty because First() is read from
        /// each.
        /// </summary>
        public void MergeDuplicatesToSpanCollections(Dictionary<int, Dictionary<int, List<SFSpan>>> allDuplicateSourceSpans, Dictionary<int, Dictionary<int, List<SFSpan>>> allProposedSpansNoFormat, ref Dictionary<int, List<SFSpan>> allSourceSpans, ref Dictionary<int, List<SFSpan>> allTargetSpans, out List<int> translationIdsToShow, out List<int> idsTryAutotranslate)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            SFSpanHelper spanHelper = new SFSpanHelper();
            var _allSourceSpans = allSourceSpans;
            var newSourceCollection = new List<List<SFSpan>>();
            translationIdsToShow = new List<int>();
            idsTryAutotranslate = new List<int>();
            var changed = false;
            HashSet<int> passedTranslationIds = new HashSet<int>();
            foreach (var sourcePair in allSourceSpans)
            {
                var id = sourcePair.Key;
                // Adds the sentence only if no collected list starts with the same
                // TranslationSetId. This keeps the keys unique for the ToDictionary call at the
                // end.
                if (newSourceCollection.Count(spans => (spans.First().TranslationSetId == sourcePair.Key)) == 0)
                    newSourceCollection.Add(sourcePair.Value);
                // An id already marked as passed, for example as a duplicate of an earlier
                // primary, is not shown a second time.
                if (!passedTranslationIds.Contains(id))
                {
                    passedTranslationIds.Add(sourcePair.Key);
                    translationIdsToShow.Add(sourcePair.Key);
                }
                // Only primaries listed in allDuplicateSourceSpans have duplicates to merge.
                if (allDuplicateSourceSpans.ContainsKey(id))
                {
                    // Duplicates of this primary that have no proposed target sentence are queued
                    // for autotranslation; Except leaves those without a proposal.
                    if (allProposedSpansNoFormat != null && allProposedSpansNoFormat.ContainsKey(id))
                        idsTryAutotranslate.AddRange(allDuplicateSourceSpans[id].Select(pair => pair.Key).Except(allProposedSpansNoFormat[id].Select(pair => pair.Key)));

                    // Duplicates already shown or merged under an earlier primary are skipped, so
                    // each id is handled by at most one primary.
                    var toAdd = allDuplicateSourceSpans[id].Where(pair => !passedTranslationIds.Contains(pair.Key)).ToList();
                    toAdd.AddRange(allDuplicateSourceSpans[id].Where(pair => _allSourceSpans.ContainsKey(pair.Key) && !passedTranslationIds.Contains(pair.Key) && toAdd.Count(pair2 => pair.Key == pair2.Key) == 0));
                    if (toAdd.Count > 0)
                    {
                        changed = true;
                        // When the primary is a one-span sentence and some duplicate has several
                        // spans, the primary is hidden and its target is offered to its duplicates
                        // instead. Example: primary 10 with [a] and duplicate 20 with [b1, b2]
                        // hides 10, and 20 can receive 10's target as a proposal.
                        if (sourcePair.Value.Count == 1 && toAdd.Count(pair => pair.Value.Count > 1) > 0)
                        {
                            translationIdsToShow.Remove(sourcePair.Key);
                            this.ProposeRemovedTranslaton(sourcePair.Key, allDuplicateSourceSpans, allTargetSpans, ref allProposedSpansNoFormat);
                        }
                        // A duplicate is shown on its own when it has several spans and no equal
                        // sentence, apart from uniform styling, is collected yet. It is also shown
                        // when it is itself a source sentence and the multi-span primary has no
                        // such equivalent.
                        foreach (var addThis in toAdd.Where(pair => (pair.Value.Count > 1 && !spanHelper.SentenceExistsExceptUniformStyle(pair.Value, newSourceCollection))
                            || (_allSourceSpans.ContainsKey(pair.Key) && sourcePair.Value.Count > 1 && !spanHelper.SentenceExistsExceptUniformStyle(sourcePair.Value, newSourceCollection))))
                        {
                            // The same TranslationSetId guard as above prevents a second list with
                            // the same key.
                            if (newSourceCollection.Count(spans => (spans.First().TranslationSetId == addThis.Key)) == 0)
                                newSourceCollection.Add(addThis.Value);
                            translationIdsToShow.Add(addThis.Key);
                        }
                        // All handled duplicates are marked passed, so they will not be processed
                        // again when the outer loop reaches them as keys.
                        foreach (var translationId in toAdd.Select(pair => pair.Key))
                        {
                            passedTranslationIds.Add(translationId);
                            // Target filling happens only in the full overload, where both
                            // dictionaries are supplied.
                            if (allTargetSpans != null && allProposedSpansNoFormat != null)
                            {
                                // An existing target sentence is never replaced; only a missing
                                // one is filled from this primary's proposals.
                                if (!allTargetSpans.ContainsKey(translationId) && allProposedSpansNoFormat.ContainsKey(id) && allProposedSpansNoFormat[id].ContainsKey(translationId))
                                    allTargetSpans.Add(translationId, allProposedSpansNoFormat[id][translationId]);
                            }
                        }
                    }
                }
            }
            // The dictionary is rebuilt only when a duplicate was handled. Its keys are each
            // list's first TranslationSetId, so it can differ in content and order from the input.
            if (changed)
                allSourceSpans = newSourceCollection.ToDictionary(spans => spans.First().TranslationSetId);
            // Distinct removes ids queued more than once.
            if (idsTryAutotranslate.Count > 0)
                idsTryAutotranslate = idsTryAutotranslate.Distinct().ToList();
        }
        /// <summary>
        /// Hands the target sentence of a hidden primary to each of its duplicates as a proposal.
        /// It does nothing when either dictionary is null or the primary has no duplicates or no
        /// target.
        /// </summary>
        private void ProposeRemovedTranslaton(int translationIdToRemove, Dictionary<int, Dictionary<int, List<SFSpan>>> allDuplicateSourceSpans, Dictionary<int, List<SFSpan>> allTargetSpans, ref Dictionary<int, Dictionary<int, List<SFSpan>>> allProposedSpansNoFormat)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            if (allTargetSpans == null || allProposedSpansNoFormat == null)
                return;
            // Requires at least one duplicate; otherwise there is nobody to propose to.
            if (allDuplicateSourceSpans.ContainsKey(translationIdToRemove) && allDuplicateSourceSpans[translationIdToRemove].Count > 0)
            {
                // Without a target sentence for the hidden primary there is nothing to copy.
                if (allTargetSpans.ContainsKey(translationIdToRemove))
                {
                    foreach (var translationId in allDuplicateSourceSpans[translationIdToRemove].Keys)
                    {
                        // Creates the duplicate's proposal bucket on demand.
                        if (!allProposedSpansNoFormat.ContainsKey(translationId))
                            allProposedSpansNoFormat.Add(translationId, new Dictionary<int, List<SFSpan>>());
                        // An existing proposal under the same key is kept, not replaced.
                        if (!allProposedSpansNoFormat[translationId].ContainsKey(translationIdToRemove))
                            allProposedSpansNoFormat[translationId].Add(translationIdToRemove, allTargetSpans[translationIdToRemove]);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Gets important information about a certain text selection from the DB. Returns a BookTranslationWrapper which contains TranslationGroups for texts
        /// </summary>
        /// <param name="translationIds">Translation ids of the selection</param>
        /// <param name="exactFormatting">Exact formatting</param>
        /// <param name="targetReplaceSpacesAndVariables">Replace spaces and variables in the target</param>
        public BookTranslationWrapper GetTranslationGroups(List<int> translationIds, bool exactFormatting, bool targetReplaceSpacesAndVariables, out bool error)
        {
            // Builds full translation groups, with targets and variables, for an explicit list of
            // translation ids.
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            Dictionary<int, string> sourceTexts;
            Dictionary<int, int> sourceSpanIds;
            Dictionary<int, List<int>> styleIds;
            Dictionary<int, Dictionary<StyleAttribute, object>> styles;
            Dictionary<int, int> styleSetIds;
            Dictionary<int, List<SFSpan>> allSpans = new Dictionary<int, List<SFSpan>>();
            // The raw query result is passed along so that the core method can set the error flag
            // from it.
            int result = DbManager.GetSpansAndStyles(translationIds, sourceLangShort, out sourceSpanIds, out sourceTexts, out styleSetIds, out styleIds, out styles);
            // sourceOnly is false here, so targets, variables and final processing are included.
            return GetTranslationGroups(sourceTexts, sourceSpanIds, styleIds, styles, styleSetIds, allSpans, result, false, exactFormatting, out error, targetReplaceSpacesAndVariables);
        }

        public BookTranslationWrapper GetTranslationGroupsForBook(int bookId, bool isDocument, string excludeTranslationInProgressForlanguage, bool exactFormatting, out bool error)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // The public book overload always builds source and target.
            return GetTranslationGroupsForBook(bookId, isDocument, excludeTranslationInProgressForlanguage, false, exactFormatting, out error);
        }

        /// <summary>
        /// Gets important information about a certain text selection from the DB. Returns a BookTranslationWrapper which contains TranslationGroups for texts
        /// </summary>
        /// <param name="bookId">BookId of the whole book</param>
        private BookTranslationWrapper GetTranslationGroupsForBook(int bookId, bool isDocument, string excludeTranslationInProgressForlanguage, bool sourceOnly, bool exactFormatting, out bool error)
        {
            // Book-wide loader; sourceOnly lets AutoTranslateBook build the source groups once and
            // add targets per language afterwards.
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            Dictionary<int, string> sourceTexts;
            Dictionary<int, int> sourceSpanIds;
            Dictionary<int, List<int>> styleIds;
            Dictionary<int, Dictionary<StyleAttribute, object>> styles;
            Dictionary<int, int> styleSetIds;
            Dictionary<int, List<SFSpan>> allSpans = new Dictionary<int, List<SFSpan>>();
            // The exclusion language is forwarded to the database query, which receives it as
            // excludeTranslationInProgressForlanguage.
            int result = DbManager.GetSpansAndStylesSourceLanguage(bookId, isDocument, sourceLangShort, excludeTranslationInProgressForlanguage, out sourceSpanIds, out sourceTexts, out styleSetIds, out styleIds, out styles);
            // targetReplaceSpacesAndVariables is not passed, so the core method's default of true
            // applies.
            return GetTranslationGroups(sourceTexts, sourceSpanIds, styleIds, styles, styleSetIds, allSpans, result, sourceOnly, exactFormatting, out error);
        }

        public BookTranslationWrapper GetTranslationGroups(Dictionary<int, string> sourceTexts, Dictionary<int, int> sourceSpanIds, Dictionary<int, List<int>> styleIds, Dictionary<int, Dictionary<StyleAttribute, object>> styles, Dictionary<int, int> styleSetIds, Dictionary<int, List<SFSpan>> allSpans, bool exactFormatting)
        {
            // For callers that already hold the loaded source tables.
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            bool t;
            // The result is passed as 1 and sourceOnly as true. Only source groups are built, the
            // style duplicate query still runs, and the error flag is discarded.
            return this.GetTranslationGroups(sourceTexts, sourceSpanIds, styleIds, styles, styleSetIds, allSpans, 1, true, exactFormatting, out t);
        }

        /// <summary>
        /// Core builder. A negative initial result returns an empty wrapper with error set.
        /// Otherwise it queries style duplicates, builds one group per source span id, then adds
        /// targets and variables unless sourceOnly is set. The styleSetIds, styleIds and styles
        /// arguments are replaced by the duplicate query's output.
        /// </summary>
        private BookTranslationWrapper GetTranslationGroups(Dictionary<int, string> sourceTexts, Dictionary<int, int> sourceSpanIds, Dictionary<int, List<int>> styleIds, Dictionary<int, Dictionary<StyleAttribute, object>> styles, Dictionary<int, int> styleSetIds, Dictionary<int, List<SFSpan>> allSpans, int result, bool sourceOnly, bool exactFormatting, out bool error, bool targetReplaceSpacesAndVariables = true)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // Created before the result check, so an empty wrapper is returned even on error.
            BookTranslationWrapper bookTranslation = new BookTranslationWrapper(sourceLangShort, targetLangShort, exactFormatting, targetReplaceSpacesAndVariables);

            // add source
            if (result >= 0)
            {
                // Map from translation id to span id, covering both the source ids and their style
                // duplicates. It is used below for collecting spans and for target lookup.
                Dictionary<int, int> duplicates;
                Dictionary<int, List<int>> duplicateTranslationIds;
                // Reassigns result: a failure here skips group building, yet error is still
                // reported as false further down.
                result = DbManager.GetStyleDuplicates(sourceSpanIds, out duplicateTranslationIds, out duplicates, out styleSetIds, out styleIds, out styles);

                // Variables are loaded whether or not the duplicate query succeeded, and before
                // the result is checked.
                List<Variable> variables = DbManager.GetVariablesAndLanguageBasedValues(styleSetIds.Values.ToArray(), sourceLangShort, targetLangShort);

                // Everything below needs the duplicate tables that were just loaded.
                if (result >= 0)
                {

                    List<int> faultyspanIDs = new List<int>();

                    // Collected through the duplicates map, so duplicate sentences also get span
                    // lists in allSpans.
                    SFSpan.CollectSpansFromDB(allSpans, duplicates, sourceTexts, styleSetIds, styleIds, styles, faultyspanIDs, !bookTranslation.IsMainLanguageToItself);

                    //append sourceTranslationErrors, if any
                    bookTranslation.TranslationDataErrors.AddRange(faultyspanIDs.Select(id => new TranslationDataError { TranslationSetId = id, IsSource = true, Type = TranslationDataErrorType.RowError }));

                    // Each primary source translation id is tried at most twice. The first attempt
                    // keeps the spans as loaded. On failure, the second flattens the sentence and
                    // its duplicates into one plain span each.
                    foreach (int primaryTranslationId in sourceSpanIds.Keys)
                    {
                        // Groups are keyed by span id, and sourceTexts is looked up by that same
                        // span id.
                        int primarySpanId = sourceSpanIds[primaryTranslationId];
                        // The for loop has no braces, so its body is the whole try/catch. The
                        // break after success ends it early.
                        for (int retry = 0; retry < 2; retry++)
                        try
                        {
                            // If another translation id already created the group for this span
                            // id, nothing is added here and the loop moves on.
                            if (!bookTranslation.TranslationGroups.ContainsKey(primarySpanId))
                            {
                                TranslationGroupEqSpan newGroup = new TranslationGroupEqSpan(primarySpanId, sourceTexts[primarySpanId], sourceLangShort);

                                // Remembers the source style set ids of the primary and its
                                // duplicates. AddTargetTranslationsToGroups later uses them to
                                // seed the group's TargetStyleSetIdsBackup.
                                newGroup.SourceStyleSetIdsBackup = styleSetIds.Where(p => p.Key == primaryTranslationId || (duplicateTranslationIds.ContainsKey(primaryTranslationId) && duplicateTranslationIds[primaryTranslationId].Contains(p.Key))).ToDictionary(p => p.Key, p => p.Value);
                                bookTranslation.AddTranslationGroup(primarySpanId, newGroup);

                                // Only on the retry: replace the primary's styled spans with one
                                // span holding its whole text.
                                if (retry == 1)
                                {
                                    ConvertToSingleSpan(allSpans[primaryTranslationId], primarySpanId, primaryTranslationId, styleSetIds[primaryTranslationId]);
                                }
                                // The primary sentence always goes in first, ahead of its
                                // duplicates.
                                newGroup.AddSourceSentence(allSpans[primaryTranslationId], primaryTranslationId, styleSetIds[primaryTranslationId]);

                                // Duplicates are only added to the group when the primary has any.
                                if (duplicateTranslationIds.ContainsKey(primaryTranslationId))
                                {
                                    if (retry == 1)
                                    {
                                        // On retry, every duplicate is flattened too, including
                                        // those outside the loaded selection.
                                        foreach (int duplTranslationId in duplicateTranslationIds[primaryTranslationId])
                                        {
                                            int duplSpanId = duplTranslationId;
                                            ConvertToSingleSpan(allSpans[duplSpanId], primarySpanId, duplSpanId, styleSetIds[duplSpanId]);
                                        }
                                    }

                                    // Duplicates that are themselves in the loaded selection go in
                                    // first. Intersect yields distinct ids, so none is added
                                    // twice.
                                    foreach (int duplTranslationId in duplicateTranslationIds[primaryTranslationId].Intersect(sourceSpanIds.Keys))
                                    {
                                        int duplSpanId = duplTranslationId;
                                        newGroup.AddSourceSentence(allSpans[duplSpanId], duplSpanId, styleSetIds[duplSpanId]);
                                    }
                                    // Then duplicates from outside the selection. Together with
                                    // the pass above, every distinct duplicate id is added exactly
                                    // once.
                                    foreach (int duplTranslationId in duplicateTranslationIds[primaryTranslationId].Except(sourceSpanIds.Keys))
                                    {
                                        int duplSpanId = duplTranslationId;
                                        newGroup.AddSourceSentence(allSpans[duplSpanId], duplSpanId, styleSetIds[duplSpanId]);
                                    }
                                }

                            }

                            // Success: the retry loop ends without the second attempt.
                            break;
                        }
                        catch (Exception e)
                        {
                            // Failure is logged, and the partial group is dropped so the retry can
                            // start fresh.
                            Console.WriteLine("GetTranslationGroups(): Error adding Source, translationId {0}\r\n\r\n{1}", primaryTranslationId, e);
                            // Only the first failure is recorded, so a sentence that fails twice
                            // still produces one error entry.
                            if (retry == 0)
                            {
                                bookTranslation.TranslationDataErrors.Add(new TranslationDataError { Type = TranslationDataErrorType.Exception, SpanId = primarySpanId, TranslationSetId = primaryTranslationId, IsSource = true });
                            }

                            // Removes whatever was added before the exception. If the retry also
                            // fails, this span id ends up with no group.
                            if (bookTranslation.TranslationGroups.ContainsKey(primarySpanId))
                                bookTranslation.TranslationGroups.Remove(primarySpanId);
                        }

                    }

                    // Order matters here. Targets must sit in the groups before variables are
                    // matched to sentences, and final processing runs last.
                    if (!sourceOnly)
                    {
                        // add target
                        AddTargetTranslationsToGroups(bookTranslation, duplicates);

                        // Links source and target values of each variable before the variables are
                        // spread over the groups.
                        GroupVariableTranslation(variables);
                        AddVariablesToGroups(bookTranslation, variables);
                        TranslationGroupsFinalProcessing(bookTranslation);
                    }
                }
                // Reached even when the duplicate query returned a negative value and no group was
                // built.
                error = false;
            }
            else
                error = true;

            return bookTranslation;
        }
        
        /// <summary>
        /// Pairs each source-language variable value with the target-language value of the same
        /// VariableValueId, linking both ways. Example: values with id 5 in both languages point to
        /// each other; a source value with no target match stays unlinked.
        /// </summary>
        private void GroupVariableTranslation(List<Variable> variables)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            foreach (Variable v in variables)
            {
                // Only source-language values start a pairing; each one looks for its partner
                // among the same variable's values.
                foreach (var value in v.Values.Where(val => val.LanguageShort == sourceLangShort))
                {
                    // When no target value shares the id, FirstOrDefault gives null and no link is
                    // made.
                    VariableValue match = v.Values.FirstOrDefault(val => val.VariableValueId == value.VariableValueId && val.LanguageShort == targetLangShort);
                    if (match != null)
                    {
                        value.TranslationPartner = match;
                        match.TranslationPartner = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gives each variable to the first group, in enumeration order, that has a source sentence
        /// whose StyleSetId is in the variable's ParentStyleSetIds. It then records the translation
        /// ids of that group's matching sentences on the variable.
        /// </summary>
        private void AddVariablesToGroups(BookTranslationWrapper bookTranslation, List<Variable> variables)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // A working copy, so removing assigned variables leaves the caller's list untouched.
            List<Variable> notAssignedVariables = variables.ToList();

            foreach (TranslationGroupEqSpan group in bookTranslation.TranslationGroups.Values)
            {
                // Each group gets a fresh list, replacing any list it held before.
                group.Variables = new List<Variable>();
                // Once every variable has been assigned, the method returns. Groups enumerated
                // after this point keep their earlier Variables value.
                if (notAssignedVariables.Count == 0) return;

                foreach (TranslationGroupEqBounds bounds in group.SentenceGroups)
                {
                    foreach (SentenceWrapper sourceSentence in bounds.SourceSentences.Values)
                    {
                        // Claims the still-unassigned variables that belong to this sentence's
                        // style set.
                        List<Variable> newVariables = notAssignedVariables.Where(v => v.ParentStyleSetIds.Contains(sourceSentence.StyleSetId)).ToList();
                        if (newVariables.Count > 0)
                        {
                            // Removed from the pool so no later group can claim the same variable.
                            notAssignedVariables.RemoveAll(v => newVariables.Contains(v));
                            group.Variables.AddRange(newVariables);
                        }
                        // Covers variables claimed earlier in the same group too, so every
                        // matching sentence in the group adds its translation id.
                        foreach (Variable v in group.Variables.Where(v => v.ParentStyleSetIds.Contains(sourceSentence.StyleSetId)))
                        {
                            v.ParentTranslationSetIds.Add(sourceSentence.TranslationId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the list's contents in place with a single span carrying the combined text and
        /// the given ids. Every dictionary holding this list therefore sees the flattened sentence.
        /// </summary>
        private void ConvertToSingleSpan(List<SFSpan> list, int spanId, int translationId, int styleSetId)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // GetText gathers the text of the spans being replaced, so it must run before the list
            // is cleared.
            SFSpan newSpan = new SFSpan(spanId, styleSetId, translationId, list.GetText());
            list.Clear();
            list.Add(newSpan);
        }

        /// <summary>
        /// Adds new target spans to the translation groups they belong to.
        /// </summary>
        /// <param name="bookTranslation">Book Translation with eventual translation groups</param>
        /// <param name="spanGroupsByTranslationId">Translation groups by translation id</param>
        public void AddNewTargetSpansToGroups(BookTranslationWrapper bookTranslation, Dictionary<int, TranslationGroupEqSpan> spanGroupsByTranslationId, Dictionary<int, List<SFSpan>> simpleSpans = null, Dictionary<int, List<SFSpan>> complexSpans = null, bool restoreStyleFromExistingTarget = false)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // Complex spans take priority; when they are null, simpleSpans must be supplied, since
            // ToDictionary on null throws ArgumentNullException.
            bool complexMode = complexSpans != null;
            // Works on a copy, so removing finished sentences does not change the caller's
            // dictionary.
            Dictionary<int, List<SFSpan>> allTargetSpans = complexMode ? complexSpans.ToDictionary(pair => pair.Key, pair => pair.Value) : simpleSpans.ToDictionary(pair => pair.Key, pair => pair.Value);

            // Set when a bounds group is extracted during a FirstBounds pass. It keeps FirstBounds
            // on for the next pass and skips the extraction routine for this one.
            bool moveOnFromScratch = false;

            // Every call starts in first-bounds mode, looking for remaining text. Complex adding
            // and style restoring exclude each other, and complex adding wins.
            TranslationGroupEqBounds.AddingMode mode = TranslationGroupEqBounds.AddingMode.FirstBounds | TranslationGroupEqBounds.AddingMode.LookForLeftRemains;
            if (complexMode)
                mode |= TranslationGroupEqBounds.AddingMode.ComplexAdding;
            else if (restoreStyleFromExistingTarget)
                mode |= TranslationGroupEqBounds.AddingMode.RestoreStyle;

            TranslationGroupEqBounds extractedGroup = null;
            var fallbackDictionary = new Dictionary<int, List<SFSpan>>();
            // Repeats passes over the sentences still pending. Sentences a group accepts are
            // removed inside AddATargetTranslationToAGroup. Anything left over is retried in the
            // next pass until the dictionary is empty or the loop guard stops it.
            while (allTargetSpans.Count > 0)
            {
                // ToList takes a snapshot, so removals during the pass do not break the
                // enumeration.
                foreach (var targetSpanPair in allTargetSpans.ToList())
                {
                    int translationId = targetSpanPair.Key;
                    List<SFSpan> sentence = targetSpanPair.Value;
                    
                    TranslationGroupEqSpan group = null;
                    int retryCount;
                    // Up to two attempts. After a failure, the sentence is flattened to one span
                    // before the second attempt.
                    for (retryCount = 0; retryCount < 2; retryCount++)
                    {
                        try
                        {
                            string targetText = sentence.GetText();
                            // The group for this translation id comes from the caller's map. The
                            // span id and text arguments are passed as 0, since targetSpanId and
                            // targetStyleSetId are not known here.
                            if (spanGroupsByTranslationId.TryGetValue(translationId, out group))
                            {
                                AddATargetTranslationToAGroup(allTargetSpans, group, sentence, mode, translationId, 0, 0, targetText, ref extractedGroup);

                                // Only in first-bounds mode is an extracted group attached right
                                // away; later passes leave it to ProcessExtractedGroup.
                                if (mode.HasFlag(TranslationGroupEqBounds.AddingMode.FirstBounds))
                                {
                                    // first translation sentence or the first one for the current bounds

                                    if (extractedGroup != null)
                                    {
                                        // Attaches the extracted bounds to its parent group. The
                                        // break that follows leaves only the retry loop, so the
                                        // current pass continues with the next sentence.
                                        extractedGroup.Parent.SentenceGroups.Add(extractedGroup);
                                        extractedGroup = null;
                                        moveOnFromScratch = true;
                                        break;
                                    }
                                }
                            }
                            else if (!bookTranslation.DetectTranslationUnkownError(translationId))
                            {
                                // The sentence is not removed here, so it stays pending in later
                                // passes until the loop guard moves it out.
                                Console.WriteLine("AddNewTargetSpansToGroups(): There is no group for translation id {0}. Also no error was registered.", translationId);
                                bookTranslation.TranslationDataErrors.Add(new TranslationDataError { IsSource = false, TranslationSetId = translationId, Type = TranslationDataErrorType.Exception });
                            }
                            // Leaves the retry loop after a normal attempt, whether or not a group
                            // was found.
                            break;
                        }
                        catch (Exception e)
                        {
                            // Every failed attempt is logged and recorded, and the sentence leaves
                            // the pending set. A retry then works only on the local list.
                            Console.WriteLine("AddNewTargetSpansToGroups() FALLBACK. ERROR at translation id {0}:\r\n{1}\r\n\r\n", translationId, e);
                            bookTranslation.TranslationDataErrors.Add(new TranslationDataError { IsSource = false, TranslationSetId = translationId, Type = TranslationDataErrorType.Exception });

                            allTargetSpans.Remove(translationId);
                            // Without a group there is nothing to retry against; the loop simply
                            // tries once more with the same sentence.
                            if (group!=null)
                            {
                                // If the group already took a target for this id before failing,
                                // no second attempt is made.
                                if (group.IsTargetUpdated(translationId))
                                    break;

                                // Flattens the sentence to a single span with the group's target
                                // span id and style set id 0, so the retry adds plain text.
                                ConvertToSingleSpan(sentence, group.TargetSpanId, translationId, 0);
                            }
                        }

                    }

                    
                }

                // After a normal pass, FirstBounds is cleared for good and any extracted group is
                // processed. After a pass that attached an extracted group, both are skipped once.
                if (!moveOnFromScratch)
                {
                    // Later passes use AddTargetSentence instead of AddFirstTargetSentence.
                    mode &= ~TranslationGroupEqBounds.AddingMode.FirstBounds;
                    ProcessExtractedGroup(allTargetSpans, ref extractedGroup);
                }
                else
                    moveOnFromScratch = false;
                

                // The loop stops when the pending keys have not changed for 65535 consecutive
                // checks.
                if (!CheckAgainstInfinity(allTargetSpans))
                {
                    // The first pending sentence is moved aside, and the break then ends the whole
                    // loop, leaving any other pending sentences unadded.
                    MoveToFallbackDictionary(allTargetSpans, fallbackDictionary);
                    break;
                }
            }

            // Runs once all passes are finished.
            bookTranslation.ClearCache();
        }

        /// <summary>
        /// Moves the first enumerated entry into the fallback dictionary. The source dictionary
        /// must not be empty, since First() throws otherwise.
        /// </summary>
        private static void MoveToFallbackDictionary<T>(Dictionary<int, T> dictionary, Dictionary<int, T> fallback)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // This is whichever pair the dictionary enumerates first, which is not necessarily the
            // lowest id.
            var firstPair = dictionary.First();
            Console.WriteLine("Infinite Loop Prevented. Moving first Span to fallback list. Translation Id: {0}", firstPair.Key);
            fallback.Add(firstPair.Key, firstPair.Value);
            dictionary.Remove(firstPair.Key);
        }

        private bool CheckAgainstInfinity<T>(Dictionary<int, T> dict)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // On the first call, or whenever the pending keys differ from the snapshot, the
            // snapshot is replaced and the counter restarts at zero.
            if (keysInfinityCheck == null || !keysInfinityCheck.ValuesEqual(dict.Keys))
            {
                keysInfinityCheck = dict.Keys.ToArray();
                runsInfinityCheck = 0;
                return true;
            }

            // With unchanged keys the counter rises by one per call. Example: after the snapshot
            // is taken, the 65535th unchanged call returns false. The snapshot is then cleared, so
            // the next call starts over.
            if (++runsInfinityCheck == UInt16.MaxValue)
            {
                keysInfinityCheck = null;
                return false;
            }
            return true;
        }


        /// <summary>
        /// Loads the target translations of all groups from the DB and adds them to the groups.
        /// </summary>
        /// <param name="bookTranslation">Book Translation with the source groups</param>
        /// <param name="sourceSpanIds">Source span ids by translation id</param>
        private void AddTargetTranslationsToGroups(BookTranslationWrapper bookTranslation, Dictionary<int, int> sourceSpanIds)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // Every translation id already in a group, primaries and duplicates, is loaded in one
            // target-language query. The query result is not checked; empty outputs just leave
            // nothing to add.
            List<int> allTranslationIds = bookTranslation.TranslationGroups.SelectMany(pair => pair.Value.TranslationSetIds).ToList();
            Dictionary<int, string> targetTexts;
            Dictionary<int, int> currentSpanIds;
            Dictionary<int, int> targetStyleSetIds;
            Dictionary<int, List<int>> targetStyleIds;
            Dictionary<int, Dictionary<StyleAttribute, object>> targetStyles;

            Dictionary<int, List<SFSpan>> allTargetSpans = new Dictionary<int, List<SFSpan>>();

            // currentSpanIds maps translation id to target span id, and targetTexts is keyed by
            // that target span id.
            int result = DbManager.GetSpansAndStyles(allTranslationIds, targetLangShort, out currentSpanIds, out targetTexts, out targetStyleSetIds, out targetStyleIds, out targetStyles);

            List<int> faultyspanIDs = new List<int>();

            // Faulty target rows are collected and reported below as target-side RowErrors.
            SFSpan.CollectSpansFromDB(allTargetSpans, currentSpanIds, targetTexts, targetStyleSetIds, targetStyleIds, targetStyles, faultyspanIDs, !bookTranslation.IsMainLanguageToItself);

            // append spans with errors
            bookTranslation.TranslationDataErrors.AddRange(faultyspanIDs.Select(id => new TranslationDataError { TranslationSetId = id, IsSource = false, Type = TranslationDataErrorType.RowError }));

            // Only the first pass uses first-bounds mode. Unlike AddNewTargetSpansToGroups, no
            // extra flags are set here.
            TranslationGroupEqBounds.AddingMode mode = TranslationGroupEqBounds.AddingMode.FirstBounds;
            TranslationGroupEqBounds extractedGroup = null;
            var fallbackDictionary = new Dictionary<int, List<SFSpan>>();
            // Pass loop: pending sentences are retried until all are placed. When the guard trips,
            // one sentence moves to the fallback set and the loop continues.
            while (allTargetSpans.Count > 0)
            {
                foreach (var targetPair in allTargetSpans.ToList())
                {
                    int translationId = targetPair.Key;
                    List<SFSpan> sentence = targetPair.Value;
                    
                    // Read outside the try, so every collected translation id must have an entry
                    // in currentSpanIds.
                    var iCountryId = currentSpanIds[translationId];

                    for (int retryCount = 0; retryCount < 2; retryCount++)
                    {
                        try
                        {
                            // sourceSpanIds here is the duplicates map from GetTranslationGroups,
                            // so duplicates also find the span id of their group.
                            int spanId = sourceSpanIds[translationId];
                            // Looked up by target span id, not by translation id.
                            var targetText = targetTexts[iCountryId];
                            int styleSetId = targetStyleSetIds[translationId];
                            // Throws when no group exists for the span, for example after both
                            // source attempts failed; the catch then handles it.
                            TranslationGroupEqSpan group = bookTranslation.TranslationGroups[spanId];
                            // Seeded once per group with the target style set ids of the sentences
                            // in the source backup. ValidateAndGetTargetIds later uses it to
                            // restore missing style set ids.
                            if (group.TargetStyleSetIdsBackup == null && group.SourceStyleSetIdsBackup != null)
                            {
                                group.TargetStyleSetIdsBackup = targetStyleSetIds.Where(p => group.SourceStyleSetIdsBackup.ContainsKey(p.Key)).ToDictionary(p => p.Key, p => p.Value);
                            }
                            // The target span id and style set id found above are handed on, so
                            // the group can record them.
                            AddATargetTranslationToAGroup(allTargetSpans, group, sentence, mode, translationId, styleSetId, iCountryId, targetText, ref extractedGroup);

                            break;

                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("AddTargetTranslationsToGroups() FALLBACK. ERROR at translation id {0}:\r\n{1}\r\n\r\n", translationId, e);
                            bookTranslation.TranslationDataErrors.Add(new TranslationDataError { IsSource = false, TranslationSetId = translationId, Type = TranslationDataErrorType.Exception });
                            // The first failure flattens the sentence to a single span under its
                            // target span id. The second removes it, so a sentence that fails
                            // twice is dropped and logged twice.
                            if (retryCount == 0)
                            {
                                ConvertToSingleSpan(sentence, iCountryId, translationId, 0);
                            }
                            else
                                allTargetSpans.Remove(translationId);
                        }
                    }
                    
                }

                // remove flag
                mode &= ~TranslationGroupEqBounds.AddingMode.FirstBounds;

                // extraction routine
                ProcessExtractedGroup(allTargetSpans, ref extractedGroup);

                // Here the loop keeps going after a sentence is moved out. Each trip of the guard
                // removes one more sentence, until the pending set is empty.
                if (!CheckAgainstInfinity(allTargetSpans))
                {
                    MoveToFallbackDictionary(allTargetSpans, fallbackDictionary);
                }

            }

            // Sentences moved out by the guard are placed by forcing an extraction in their group,
            // instead of the normal adding.
            ForceExtraction(fallbackDictionary, bookTranslation, sourceSpanIds, false);
            
            bookTranslation.ClearCache();

        }

        private void ForceExtraction(Dictionary<int, List<SFSpan>> targetSpans, BookTranslationWrapper bookTranslation, Dictionary<int, int> sourceSpanIds, bool isUpdate)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // Iterates over a key snapshot because ProcessExtractedGroup removes entries from the
            // same dictionary.
            foreach (int translationId in targetSpans.Keys.ToList())
            {
                List<SFSpan> sentence = targetSpans[translationId];
                int spanId = sourceSpanIds[translationId];
                TranslationGroupEqSpan group = bookTranslation.TranslationGroups[spanId];
                // The group creates the bounds for this sentence directly. ProcessExtractedGroup
                // then attaches them and removes their first translation id.
                TranslationGroupEqBounds extractedGroup = group.ForceExtraction(translationId, sentence);
                ProcessExtractedGroup(targetSpans, ref extractedGroup);
            }
        }



        private void AddATargetTranslationToAGroup(Dictionary<int, List<SFSpan>> allSpansToAdd, TranslationGroupEqSpan group, List<SFSpan> sentence, TranslationGroupEqBounds.AddingMode mode, int translationId, int targetStyleSetId, int targetSpanId, string targetText, ref TranslationGroupEqBounds extractedGroup)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());

            bool firstBounds = mode.HasFlag(TranslationGroupEqBounds.AddingMode.FirstBounds);
            bool restoreStyle = mode.HasFlag(TranslationGroupEqBounds.AddingMode.RestoreStyle);
            bool complexMode = mode.HasFlag(TranslationGroupEqBounds.AddingMode.ComplexAdding);

            // This literal text marks a missing target row; the sentence is dropped without
            // touching the group.
            if (targetText == "not_found")
            {
                allSpansToAdd.Remove(translationId);
            }
            else if (firstBounds)
            {
                // first translation sentence
                group.AddTargetInfo(targetSpanId, targetText, targetLangShort, restoreStyle);

                // The first sentence of a group also sets the group's target span id and text. A
                // false return leaves the sentence pending for the next pass.
                if (group.AddFirstTargetSentence(sentence, mode, translationId, targetStyleSetId, ref extractedGroup))
                {
                    allSpansToAdd.Remove(translationId);
                }
            }
            else
            {
                // After the first pass, sentences join existing bounds. They are removed only when
                // the group accepts them.
                if (group.AddTargetSentence(sentence, mode, translationId, targetStyleSetId, ref extractedGroup))
                {
                    allSpansToAdd.Remove(translationId);
                }
            }
        }


        private static void ProcessExtractedGroup(Dictionary<int, List<SFSpan>> allSpans, ref TranslationGroupEqBounds extractedGroup)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // A null reference means nothing was extracted.
            if (extractedGroup != null)
            {
                // A flagged group is attached once. Its flag is then cleared but the reference is
                // kept, and the next call with the flag cleared sets the reference to null.
                if (extractedGroup.IsExtracted)
                {
                    extractedGroup.Parent.SentenceGroups.Add(extractedGroup);
                    extractedGroup.AssignFirstSentences();
                    // The extracted group's first sentence is now placed, so it leaves the pending
                    // set.
                    allSpans.Remove(extractedGroup.FirstTranslationSetId);
                    extractedGroup.IsExtracted = false;
                }
                else
                    extractedGroup = null;
            }
        }

        private void TranslationGroupsFinalProcessing(BookTranslationWrapper bookTranslation)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            foreach (KeyValuePair<int, TranslationGroupEqSpan> pair in bookTranslation.TranslationGroups)
            {
                TranslationGroupEqSpan group = pair.Value;
                // Runs after targets and variables have been added, as the last step of group
                // building.
                group.FinalProcessing();
            }
        }

        /// <summary>
        /// Tries autotranslation with translation memory
        /// </summary>
        /// <param name="bookTranslation">book translation to use for autotranslation</param>
        /// <returns>if a new translation is found in the translation memory</returns>
        public bool TryAutoTranslate(BookTranslationWrapper bookTranslation)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // Each group is tried on its own. An exception is recorded against the span id, and
            // the loop carries on with the next group.
            foreach (var pair in bookTranslation.TranslationGroups)
            {
                try
                {
                    var group = pair.Value;
                    if (group != null)
                        group.TryAutotranslate();
                    else
                        Console.WriteLine("TryAutoTranslate(): Group is null. SpanId: {0}", pair.Key);
                }
                catch (Exception e)
                {
                    Console.WriteLine("TryAutoTranslate(): Unknown Error:\r\n\r\n{0}", e);
                    bookTranslation.TranslationDataErrors.Add(new TranslationDataError { SpanId = pair.Key, Type = TranslationDataErrorType.Unknown });
                }
            }
            // Saves with noTextChange set, so every unsaved sentence needs an existing target span
            // id. The method returns true when at least one translation id was written.
            return WriteChanges(bookTranslation, true).Count > 0;
        }

        public void ValidateTargetTranslations(BookTranslationWrapper bookTranslation, bool isFullImport)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // Maps each status id to the target span ids that have that status.
            Dictionary<int, List<int>> mapping = DbManager.GetSpanStatusIds(bookTranslation.GetAllTargetSpanIds());
            // Collects every status id carrying the Frozen, Final or Skip flag.
            List<int> blockedStatuses = new[] { TblStatusFlag.Frozen, TblStatusFlag.Final, TblStatusFlag.Skip }.SelectMany(flag => DbManager.GetStatusIdsWithFlag(flag, null)).ToList();
            // Target spans whose status is one of those blocked ids; they are passed to Validate
            // together with the import mode.
            List<int> blockedSpanIds = mapping.Where(pair => blockedStatuses.Contains(pair.Key)).SelectMany(pair => pair.Value).ToList();
            bookTranslation.Validate(isFullImport, blockedSpanIds);
        }


        /// <summary>
        /// Saves a translation group in a database
        /// </summary>
        /// <param name="bookTranslation">Translation group to save</param>
        /// <param name="noTextChange"> true = text id & style set ids are already in the database, no insert is required</param>
        /// <returns>List of successfully written translation ids</returns>
        public List<int> WriteChanges(BookTranslationWrapper bookTranslation, bool noTextChange = false, bool markWritten = false)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // Snapshot of the sentences unsaved at the start; the return value is computed from
            // this same list.
            List<SentenceWrapper> unsavedSentences = bookTranslation.GetUnsavedTargetSentences();
            // Tracks target span ids already seen in this call. It makes sure the add flag is
            // passed only for the first sentence written under each span.
            HashSet<int> spanIds = new HashSet<int>();

            // save all spans and styleSetIds
            foreach (SentenceWrapper sentence in unsavedSentences)
            {
                int translationId; int styleSetId;
                ValidateAndGetTargetIds(sentence, out translationId, out styleSetId);

                try
                {
                    var global = sentence.Parent.Parent;
                    int spanId = global.TargetSpanId;

                    // Example: two sentences in a group with TargetSpanId 42. The first gets the
                    // add flag, provided noTextChange is false; the second does not.
                    bool addSpanIfWritten = false;
                    // A missing span id is allowed only when text may be inserted. In that case
                    // the save call is expected to return the new id through spanId.
                    if (spanId > 0)
                    {
                        if (!spanIds.Contains(spanId))
                        {
                            spanIds.Add(spanId);
                            addSpanIfWritten = true;
                        }
                    }
                    else if (noTextChange)
                    {
                        // The catch below turns this into a row error for the sentence, and the
                        // other sentences are still written.
                        throw new ArgumentException("Error: no span id found but flag noTextChange is set to true");
                    }

                    // A separate list, so normalizing, which may reassign the list reference, does
                    // not replace the sentence's own span list.
                    var writeSpans = new List<SFSpan>(sentence.SentenceComplex);
                    SFSpan.NormalizeSpans(ref writeSpans);

                    // translationId, styleSetId and spanId are passed by reference and may come
                    // back with the ids the save assigned.
                    if (validator.SaveSpansInDatabase(writeSpans, targetLangShort, addSpanIfWritten && !noTextChange, ref translationId, ref styleSetId, ref spanId, false))
                    {
                        // A new style set id is adopted only when the sentence had none.
                        if (sentence.StyleSetId <= 0)
                        {
                            sentence.StyleSetId = styleSetId;
                        }
                        // The first successful write fills in a missing group span id. Later
                        // sentences of that group then go through the spanId > 0 branch.
                        if (global.TargetSpanId <= 0)
                        {
                            global.TargetSpanId = spanId;

                            if (!spanIds.Contains(spanId))
                                spanIds.Add(spanId);
                        }
                        sentence.Unsaved = false;
                        // Marks the linked sentence as having its target written, but only when
                        // the caller asks for it.
                        if (markWritten && sentence.Partner != null)
                        {
                            sentence.Partner.TargetWritten = true;
                        }
                        // Subscribers hear about each sentence individually as soon as it is
                        // saved.
                        if (this.TranslationIdWritten != null)
                        {
                            this.TranslationIdWritten(this, new TranslationIdEventArgs(translationId));
                        }
                    }
                    else
                    {
                        Console.WriteLine("TranslatonHelper.WriteChanges: Spans NOT Saved at translation id {0}.", translationId);
                        bookTranslation.AddUnknownRowError(translationId, false);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("TranslatonHelper.WriteChanges: Error at translation id {0}.\r\n{1}\r\n\r\n", translationId, e);
                    bookTranslation.AddUnknownRowError(translationId, false);
                }

            }

            // The ids of every sentence that was unsaved at the start and whose write succeeded.
            List<int> idsWrittenToDB = unsavedSentences.Where(wrapper => !wrapper.Unsaved).Select(wrapper => wrapper.TranslationId).ToList();
            // Contains every sentence that was unsaved at the start and is no longer flagged
            // Unsaved.
            return idsWrittenToDB;
        }

        private static void ValidateAndGetTargetIds(SentenceWrapper sentence, out int translationId, out int styleSetId)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // The sentence's own ids are the starting values.
            translationId = sentence.TranslationId;
            styleSetId = sentence.StyleSetId;

            // A missing style set id is restored from the group's target backup, when a backup
            // entry exists for this translation id. The restored value is also written back onto
            // the sentence.
            if (styleSetId <= 0 && sentence.Parent != null && sentence.Parent.Parent != null && sentence.Parent.Parent.TargetStyleSetIdsBackup != null && sentence.Parent.Parent.TargetStyleSetIdsBackup.ContainsKey(translationId))
            {
                styleSetId = sentence.StyleSetId = sentence.Parent.Parent.TargetStyleSetIdsBackup[translationId];
                Console.WriteLine("Error: Restored the target style set id {0}, translation id {1}", styleSetId, translationId);
            }
        }

        #region staticTranslationHelper

        public static bool AutoTranslateBook(int bookId, List<string> targetLanguages, bool isDocument, bool exactFormatting)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // True as soon as any language writes at least one autotranslated sentence.
            bool changed = false;
            BookTranslationWrapper bookTranslationClone = null;
            Dictionary<int, int> sourceSpanIds = null;
            // With an empty list, nothing is loaded and the result is false.
            for (int i = 0; i < targetLanguages.Count; i++)
            {
                string targetLanguage = targetLanguages.ElementAt(i);
                var translationHelper = new TranslationHelper(SFSpan.GetBaseLanguageShort(), targetLanguage);
                
                BookTranslationWrapper bookTranslation;
                // The source groups are built only once, from the base language and without
                // targets, and are reused for every language.
                if (i == 0)
                {
                    bool error;
                    // A load error aborts the whole run before any language is processed.
                    bookTranslationClone = translationHelper.GetTranslationGroupsForBook(bookId, isDocument, null, true, exactFormatting, out error);
                    if (error)
                        return false;
                    sourceSpanIds = bookTranslationClone.SourceSpanIds;
                }
                // The loaded wrapper is used directly only when the list holds exactly one
                // language. With several languages, every iteration works on its own source-only
                // deep copy for that language.
                if (i > 0 || targetLanguages.Count > 1)
                    bookTranslation = bookTranslationClone.GetDeepCopySourceOnly(targetLanguage);
                else // last target language can use the same objects to save time
                    bookTranslation = bookTranslationClone;

                // Only targets and final processing are added here. The variable steps of
                // GetTranslationGroups are not run on this path.
                translationHelper.AddTargetTranslationsToGroups(bookTranslation, sourceSpanIds);
                translationHelper.TranslationGroupsFinalProcessing(bookTranslation);
                changed |= translationHelper.TryAutoTranslate(bookTranslation);
            }
            
            return changed;
        }

        public bool AutoTranslateBook(int bookId, bool isDocument, bool exactFormatting)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            bool error;
           // Builds full groups for the book, including targets, variables and final processing,
           // with no language excluded.
           BookTranslationWrapper bookTranslation = GetTranslationGroupsForBook(bookId, isDocument, null, exactFormatting, out error);
            // Autotranslation is skipped when loading failed.
            return !error && TryAutoTranslate(bookTranslation);
        }
        #endregion

        public void CollectBookTranslationForReporting(BookTranslationWrapper bookTranslation, List<BookTranslationWrapper> bookTranslationsForReporting, bool errorReportMode, string reportPath, string originalPath)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());

            // When the same wrapper is already listed, a deep copy is reported instead, so the
            // report settings below do not overwrite the earlier entry's.
            if (bookTranslationsForReporting.Contains(bookTranslation))
                bookTranslation = bookTranslation.GetDeepCopyForNextReport();

            bookTranslation.ReportPath = reportPath;
            bookTranslation.OriginalPath = originalPath;
            // An error report collects errors and warnings; any other mode reports issues.
            bookTranslation.ReportMode = errorReportMode ? TranslationImportReportCategory.ErrorsAndWarnings : TranslationImportReportCategory.ReportingIssues;
            bookTranslationsForReporting.Add(bookTranslation);
        }
    }
}
