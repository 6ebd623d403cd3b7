/*
 * Loads the source spans, target spans and duplicate groups of a book through TranslationHelper.
 * It then turns the translations of duplicates into proposals, merges them into the span
 * collections, and tries automatic translation of items that have no target yet. The methods share
 * state through the protected fields and must run in order. FillSpanCollections creates
 * translationHelper and fills the span and duplicate maps, GetTranslationDuplicates fills
 * allProposedSpansNoFormat, translationIdsToShow and idsTryAutotranslate, and TryAutotranslate
 * reads all of them. Automatic results go to allTargetSpans when the translator reports a
 * modification, and to allProposedSpansExactFormat otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SingleFeeder
{
    /// <summary>
    /// Wraps methods to get spans from db, merges duplicates and translates these duplicates, and optionally retrieves auto translations
    /// </summary>
    public class AutoTranslationWrapper
    {
        protected int bookId;
        protected bool includeModules;
        protected TranslationHelper translationHelper;
        protected AutoTranslator autoTranslator;

        protected string sourceLangShort;
        protected bool isWordAddinMode;

        /// <summary>
        /// dictionary with [translationId][ list with duplicate ids]
        /// </summary>
        protected Dictionary<int, List<int>> duplicateTranslationIds;

        protected List<int> translationIdsToShow;
        /// <summary>
        /// Ids the merge step marks for automatic translation. TryAutotranslate removes each id it
        /// attempts as a main item, whatever the result.
        /// </summary>
        protected List<int> idsTryAutotranslate;

        protected Dictionary<int, List<SFSpan>> allSourceSpans = new Dictionary<int, List<SFSpan>>();
        /// <summary>
        /// list can be empty because of missing translation or auto translation. Null value not allowed
        /// </summary>
        protected Dictionary<int, List<SFSpan>> allTargetSpans = new Dictionary<int, List<SFSpan>>();

        /// <summary>
        /// [itemId_source][itemId_target][spans]
        /// </summary>
        protected Dictionary<int, Dictionary<int, List<SFSpan>>> allDuplicateSourceSpans = new Dictionary<int, Dictionary<int, List<SFSpan>>>();

        /// <summary>
        /// [itemId_source][itemId_target][spans]
        /// </summary>
        protected Dictionary<int, Dictionary<int, List<SFSpan>>> allProposedSpansNoFormat = new Dictionary<int, Dictionary<int, List<SFSpan>>>();

        /// <summary>
        /// [itemId_source][spans]
        /// </summary>
        protected Dictionary<int, List<SFSpan>> allProposedSpansExactFormat = new Dictionary<int, List<SFSpan>>();

        /// <summary>
        /// Returns false, with error set by the helper, only when loading the source spans fails.
        /// The target load and the duplicate search then run unconditionally, and their out values
        /// replace the field initializers. When filterByTranslationInProgressState is false, null
        /// is passed instead of the target language.
        /// </summary>
        protected bool FillSpanCollections(string targetLangShort, bool filterByTranslationInProgressState, out bool error)
        {
            Dictionary<int, int> allProgress;
            Dictionary<int, int> allTargetProgress;
            Dictionary<int, string> allNotes;

            translationHelper = new TranslationHelper(sourceLangShort, targetLangShort);
            if (!translationHelper.GetSpansSourceLanguage(
                    bookId,
                    includeModules,
                    filterByTranslationInProgressState ? targetLangShort : null,
                    out allSourceSpans,
                    out allProgress,
                    out allNotes,
                    out error))
            {
                return false;
            }

            // Receives whatever GetTextDuplicates writes through ref; nothing here reads it
            // afterwards.
            Dictionary<int, int> outIntPlaceholder = new Dictionary<int, int>();

            Dictionary<int, string> outStrPlaceholder;

            translationHelper.GetSpansTargetLanguage(
                bookId,
                includeModules,
                out allTargetSpans,
                out allTargetProgress,
                out outStrPlaceholder);

            translationHelper.GetTextDuplicates(
                allProgress,
                allNotes,
                out duplicateTranslationIds,
                out allDuplicateSourceSpans,
                ref allTargetProgress,
                ref outIntPlaceholder);

            return true;
        }

        protected void GetTranslationDuplicates()
        {
            if (!isWordAddinMode)
            {
                translationHelper.ProposeTranslationsFromDuplicates(
                    duplicateTranslationIds,
                    out allProposedSpansNoFormat);
            }

            // In Word add-in mode the proposals come from the duplicate map rather than the
            // helper: for each duplicate pair, the existing target spans of the outer id are
            // offered to the inner id. Example: allDuplicateSourceSpans[5][9] with
            // allTargetSpans[5] present yields allProposedSpansNoFormat[9][5] = allTargetSpans[5],
            // the same list object. Without allTargetSpans[5], key 9 still gets an empty
            // dictionary, which TryAutotranslate treats as no proposal because it checks Count >
            // 0.
            if (isWordAddinMode)
            { //              [duplicateSpanId], [translationID], [spans]             [translationId], [duplicateSpans]
                foreach (int trIdDuplicate in allDuplicateSourceSpans.Keys)
                {
                    foreach (int transIdSimilar in allDuplicateSourceSpans[trIdDuplicate].Keys)
                    {
                        if (!allProposedSpansNoFormat.ContainsKey(transIdSimilar))
                        {
                            allProposedSpansNoFormat[transIdSimilar] = new Dictionary<int, List<SFSpan>>();
                        }

                        if (allTargetSpans.ContainsKey(trIdDuplicate))
                        {
                            allProposedSpansNoFormat[transIdSimilar][trIdDuplicate] = allTargetSpans[trIdDuplicate];
                        }
                    }
                }
            }

            // Runs in both modes and updates allSourceSpans and allTargetSpans by ref.
            translationHelper.MergeDuplicatesToSpanCollections(
                allDuplicateSourceSpans,
                allProposedSpansNoFormat,
                ref allSourceSpans,
                ref allTargetSpans,
                out translationIdsToShow,
                out idsTryAutotranslate);
        }

        /// <summary>
        /// The sourceLangShort parameter hides the field of the same name, so the translator uses
        /// the argument. GetTranslationDuplicates must run first, because idsTryAutotranslate and
        /// duplicateTranslationIds are read here.
        /// </summary>
        protected void TryAutotranslate(string sourceLangShort, string targetLangShort)
        {
            autoTranslator = new AutoTranslator(sourceLangShort, targetLangShort, allDuplicateSourceSpans, allProposedSpansNoFormat);

            foreach (int translationId in allSourceSpans.Keys)
            {
                int translationIdSource = translationId;
                var isTranslated = allTargetSpans.ContainsKey(translationId);
                var isProposed = allProposedSpansNoFormat.ContainsKey(translationId) && allProposedSpansNoFormat[translationId].Count > 0;

                // An item with no target and no proposal of its own may borrow one. If it appears
                // in a duplicate list, the first group key in dictionary enumeration order whose
                // list contains it becomes the source id. The item then counts as proposed if that
                // key has a non-empty proposal.
                if (!isTranslated && !isProposed
                    && (duplicateTranslationIds.Count(pair => pair.Value.Contains(translationId)) > 0))
                {
                    translationIdSource = duplicateTranslationIds.First(pair => pair.Value.Contains(translationId)).Key;
                    if (allProposedSpansNoFormat.ContainsKey(translationIdSource) && allProposedSpansNoFormat[translationIdSource].Count > 0)
                    {
                        isProposed = true;
                    }
                }

                if (!isTranslated
                    && isProposed)
                {
                    List<SFSpan> spansSource = allSourceSpans[translationId];

                    List<SFSpan> spansAutoTranslation;
                    bool isModified;
                    var success = autoTranslator.AutoTranslate(
                        translationId,
                        spansSource,
                        translationIdSource,
                        out spansAutoTranslation,
                        out isModified);

                    // Removed whether or not translation succeeds, so the duplicate loop below
                    // skips this id.
                    idsTryAutotranslate.Remove(translationId);

                    if (success)
                    {
                        if (isModified)
                        {
                            // Add cannot collide here, since isTranslated was false and so
                            // allTargetSpans had no such key.
                            allTargetSpans.Add(translationId, spansAutoTranslation);
                        }
                        else
                        {
                            allProposedSpansExactFormat.Add(translationId, spansAutoTranslation);
                        }
                    }
                }

                SFSpanHelper spanHelp = new SFSpanHelper();
                // For each duplicate of this item that is still listed in idsTryAutotranslate, the
                // translator is run with this item as the source.
                if (allDuplicateSourceSpans.ContainsKey(translationId))
                {
                    foreach (var duplId in idsTryAutotranslate.Where(id => allDuplicateSourceSpans[translationId].ContainsKey(id)))
                    {
                        List<SFSpan> spansAutoTranslation;
                        List<SFSpan> spansSource = allDuplicateSourceSpans[translationId][duplId];

                        bool isModified;
                        var success = autoTranslator.AutoTranslate(
                                    duplId,
                                    spansSource,
                                    translationId,
                                    out spansAutoTranslation,
                                    out isModified);
                    }
                }
            }
        }
    }
}
