/*
 * Groups sentences of one source span by translation id and keeps a single target form for the
 * whole group. Sources enter through the constructor and TryAddSource, and each new source is
 * compared only with the first source already held. Targets enter through TryAddTarget:
 * CreateTarget builds them, and each one is compared with a target stored under another id. A
 * differing target moves with its source into an extracted group, either a new one handed out
 * through the ref parameter or the one handed out before. AssignFirstSentences and CleanUp re-pair
 * sources and targets after such moves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SingleFeeder
{
    /// <summary>
    /// Sentences of one source span (TranslationGroupEqSpan) whose simplified source sentences are equal
    /// ("equal bounds"), by translation id, together with their target sentences. A target that differs
    /// from the other targets of the group is extracted into a group of its own.
    /// </summary>
    public class TranslationGroupEqBounds
    {
        /// <summary>
        /// These are bit values combined with |. CreateTarget checks ComplexAdding to choose how a
        /// target is built, and passes whether LookForLeftRemains is set to
        /// NotifyBypassSpanStylesToGroup.
        /// </summary>
        [Flags]
        public enum AddingMode
        {
            /// <summary>
            /// HasFlag returns false for every flag when the mode is None, so None takes the
            /// RestoreTargetSentence path in CreateTarget.
            /// </summary>
            None = 0,
            FirstBounds = 1,            // the first target sentences are added
            LookForLeftRemains = 2,     // the target is an update of an existing one
            ComplexAdding = 4,          // targets come as complex spans (full format)
            RestoreStyle = 8            // targets come as simple spans, the style is restored from the source
        }

        #region Construction
        /// <summary>
        /// The private constructor runs first through : this(parent), so the dictionaries exist
        /// before AddSource writes into SourceSentences. The given id becomes
        /// FirstTranslationSetId.
        /// </summary>
        public TranslationGroupEqBounds(TranslationGroupEqSpan parent, List<SFSpan> sentence, int translationSetId, int styleSetId)
            : this(parent)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            AddSource(CreateSourceSentence(sentence, translationSetId, styleSetId));
            FirstTranslationSetId = translationSetId;
        }

        /// <summary>
        /// Used by ExtractTranslationPair and GetDeepCopySourceOnly to create a group that holds no
        /// source yet.
        /// </summary>
        private TranslationGroupEqBounds(TranslationGroupEqSpan parent)
        {
            Parent = parent;
            SourceSentences = new Dictionary<int, SentenceWrapper>();
            TargetSentences = new Dictionary<int, SentenceWrapper>();
        }
        #endregion

        #region Properties
        public TranslationGroupEqSpan Parent { get; private set; }
        /// <summary>
        /// Both dictionaries are keyed by translation id. SetTarget stores a target under its
        /// source's id, and CleanUp drops targets whose id no longer has a source.
        /// </summary>
        public Dictionary<int, SentenceWrapper> SourceSentences { get; private set; }
        public Dictionary<int, SentenceWrapper> TargetSentences { get; private set; }
        /// <summary>
        /// A live view of the source keys, not a snapshot, so it changes when sources are added or
        /// extracted.
        /// </summary>
        public IEnumerable<int> TranslationSetIds { get { return SourceSentences.Keys; } }
        /// <summary>
        /// Set at construction or extraction. ExtractTranslationPair moves it to another key when
        /// this id leaves, and AssignFirstSentences resets it to the first key.
        /// </summary>
        public int FirstTranslationSetId { get; private set; }

        public ReportingIssuesCategory CauseOfReport { get; set; }
        public string UserComment { get; set; }
        /// <summary>
        /// Stays null until BufferCurrentTargetSimpleSpans runs, and is set to null again when
        /// there is no target to buffer.
        /// </summary>
        public List<SFSpan> BufferedTargetSimpleSpans { get; private set; }

        public bool SuppressOutput { get; set; }
        public bool IsImportDisabled { get; set; }
        public bool IsExtracted { get; set; }

        /// <summary>
        /// Requires exactly one source; an empty group reports false.
        /// </summary>
        public bool IsSingle { get { return SourceSentences.Count == 1; } }
        /// <summary>
        /// These flags are true when at least one target carries the flag, so a group without
        /// targets reports false for all of them.
        /// </summary>
        public bool IsUserTranslated { get { return TargetSentences.Values.Any(s => s.IsUserTranslated); } }
        public bool HasUnsaved { get { return TargetSentences.Values.Any(s => s.Unsaved); } }
        public bool HasMissingTagetStyle { get { return TargetSentences.Values.Any(s => s.TargetStylesMissing); } }
        public bool HasBadImageTranslation { get { return TargetSentences.Values.Any(s => s.BadImageTranslation); } }
        public bool HasBadFieldTranslation { get { return TargetSentences.Values.Any(s => s.BadFieldTranslation); } }
        public bool HasBadXRefTranslation { get { return TargetSentences.Values.Any(s => s.BadXRefTranslation); } }
        public bool HasBadVariableTranslation { get { return TargetSentences.Values.Any(s => s.BadVariableTranslation); } }

        /// <summary>Every source sentence has a target translated by the user.</summary>
        public bool IsFullyTranslated
        {
            // All returns true on an empty collection, so a group whose sources were all extracted
            // counts as fully translated. With sources 5 and 7 and only 5 having a user-translated
            // target, the result is false.
            get { return SourceSentences.Keys.All(id => TargetSentences.ContainsKey(id) && TargetSentences[id].IsUserTranslated); }
        }

        /// <summary>Translation ids whose source has no target yet.</summary>
        public IEnumerable<int> Untranslated { get { return SourceSentences.Keys.Where(id => !TargetSentences.ContainsKey(id)); } }

        /// <summary>
        /// Evaluates to false when the span group has no parent; the value is passed on to each
        /// Simplify call.
        /// </summary>
        private bool ExactFormatting { get { return Parent.Parent != null && Parent.Parent.ExactFormatting; } }
        #endregion

        #region Sources
        /// <summary>
        /// A source has nothing to be simplified against, so Simplify gets null as its reference
        /// sentence.
        /// </summary>
        private SentenceWrapper CreateSourceSentence(List<SFSpan> sentence, int translationSetId, int styleSetId)
        {
            var source = new SentenceWrapper(sentence, Parent.SourceLanguage, translationSetId, styleSetId, Parent.SourceSpanId);
            source.Simplify(null, ExactFormatting);
            return source;
        }

        /// <summary>
        /// The true argument marks the sentence as a source; targets are assigned with false. A
        /// source added under an id that is already present replaces the earlier entry.
        /// </summary>
        private void AddSource(SentenceWrapper source)
        {
            source.AssignToParent(this, true);
            SourceSentences[source.TranslationId] = source;
        }

        /// <summary>
        /// Takes the sentence when its simplified form equals the group's; false otherwise.
        /// </summary>
        public bool TryAddSource(List<SFSpan> sentence, int translationSetId, int styleSetId)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // The sentence is built and simplified before the check, and it is discarded when it
            // cannot be grouped.
            SentenceWrapper source = CreateSourceSentence(sentence, translationSetId, styleSetId);
            SentenceWrapper first = SourceSentences.Values.FirstOrDefault();
            // first is null when the group holds no sources, for example after every source has
            // been extracted; such a group accepts no new source.
            if (first == null || !first.CanBeGrouped(source))
            {
                return false;
            }
            AddSource(source);
            return true;
        }

        public string GetSimpleSourceText()
        {
            // First throws InvalidOperationException when there are no sources; ToString checks
            // the count before calling this method.
            return SourceSentences.Values.First().SentenceSimple.GetText();
        }
        #endregion

        #region Targets
        public bool AddFirstTarget(List<SFSpan> targetSentence, AddingMode mode, int translationSetId, int styleSetId, ref TranslationGroupEqBounds extractedGroup)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // Takes the same path as every later target, with the mode flags passed through
            // unchanged.
            return TryAddTarget(targetSentence, mode, translationSetId, styleSetId, ref extractedGroup);
        }

        /// <summary>
        /// Adds the target of a source sentence of this group. A target whose simplified form differs
        /// from the targets already in the group is split off with its source into extractedGroup
        /// (or into the group extracted before, when its target equals this one).
        /// </summary>
        public bool TryAddTarget(List<SFSpan> targetSentence, AddingMode mode, int translationSetId, int styleSetId, ref TranslationGroupEqBounds extractedGroup)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            SentenceWrapper source;
            // A translation id that is not a source of this group returns false before any target
            // is built.
            if (!SourceSentences.TryGetValue(translationSetId, out source))
            {
                return false;
            }
            // CreateTarget has already cached the target in Parent and assigned it to this group
            // before the decision below, including when false is returned later.
            SentenceWrapper target = CreateTarget(source, targetSentence, mode, styleSetId);
            // Excludes the target of the same id, so replacing an existing target is compared
            // against the others. One other target is enough, because every target kept in the
            // group has passed this equality check.
            SentenceWrapper otherTarget = TargetSentences.Where(pair => pair.Key != translationSetId).Select(pair => pair.Value).FirstOrDefault();
            // Example: with ids 5 and 7 and the target of 5 simplifying to "Hallo", a target for 7
            // that also simplifies to "Hallo" is stored here. One that simplifies to "Servus" goes
            // on to the extraction steps.
            if (otherTarget == null || otherTarget.SimpleSentencesEqual(target))
            {
                SetTarget(source, target);
                return true;
            }
            // Reuses the group handed out earlier only when it was produced by extraction, belongs
            // to the same span group and its first target equals the new one.
            if (extractedGroup != null && extractedGroup.IsExtracted && extractedGroup.Parent == Parent
                && extractedGroup.TargetSentences.Values.First().SimpleSentencesEqual(target))
            {
                // Only the source is removed here. An earlier target under this id stays in
                // TargetSentences until CleanUp drops it.
                SourceSentences.Remove(translationSetId);
                extractedGroup.AddSource(source);
                extractedGroup.SetTarget(source, target);
                return true;
            }
            if (extractedGroup != null)
            {
                // one extraction at a time: the caller attaches it first and tries again
                return false;
            }
            // Removes the id from both dictionaries here and hands the new group back through the
            // ref parameter; the caller must take it from there.
            extractedGroup = ExtractTranslationPair(translationSetId, target, source);
            return true;
        }

        private SentenceWrapper CreateTarget(SentenceWrapper source, List<SFSpan> targetSentence, AddingMode mode, int styleSetId)
        {
            SentenceWrapper target;
            // With ComplexAdding, the target is built from full spans in the target language and
            // simplified against its source. Otherwise, the source rebuilds it from simple spans
            // via RestoreTargetSentence.
            if (mode.HasFlag(AddingMode.ComplexAdding))
            {
                target = new SentenceWrapper(targetSentence, Parent.TargetLanguage, source.TranslationId, styleSetId, Parent.TargetSpanId);
                target.Simplify(source, ExactFormatting);
            }
            else
            {
                target = source.RestoreTargetSentence(targetSentence, Parent.TargetLanguage);
                // A styleSetId of 0 or less keeps the style set that the restored sentence already
                // has.
                if (styleSetId > 0)
                    target.StyleSetId = styleSetId;
            }
            // Every target added this way counts as user-translated, which makes IsFullyTranslated
            // and AutoApplyTextChanges treat it as fixed.
            target.IsUserTranslated = true;
            target.AssignToParent(this, false);
            target.NotifyBypassSpanStylesToGroup(mode.HasFlag(AddingMode.LookForLeftRemains));
            // The cache key is the source's translation id, the same key used in TargetSentences.
            Parent.AddCachedTargetSentence(source.TranslationId, target);
            return target;
        }

        /// <summary>
        /// Links both sides: the target to this group and the source to its target. Storing under
        /// the source's id replaces any earlier target of that id.
        /// </summary>
        private void SetTarget(SentenceWrapper source, SentenceWrapper target)
        {
            target.AssignToParent(this, false);
            source.Assign(target);
            TargetSentences[source.TranslationId] = target;
        }

        /// <summary>
        /// Moves the source (and its target) of a translation id out of this group into a new one.
        /// </summary>
        public TranslationGroupEqBounds ExtractTranslationPair(int translationId, SentenceWrapper target, SentenceWrapper source)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            SourceSentences.Remove(translationId);
            TargetSentences.Remove(translationId);
            // IsExtracted is what TryAddTarget checks before reusing this group for later matching
            // targets.
            var extracted = new TranslationGroupEqBounds(Parent) { IsExtracted = true, FirstTranslationSetId = translationId };
            extracted.AddSource(source);
            // A null target yields an extracted group that holds only the source.
            if (target != null)
            {
                extracted.SetTarget(source, target);
            }
            // When the removed id was the first one and sources remain, the next key becomes
            // first. When none remain, the removed id is kept.
            if (FirstTranslationSetId == translationId && SourceSentences.Count > 0)
            {
                FirstTranslationSetId = SourceSentences.Keys.First();
            }
            return extracted;
        }

        /// <summary>
        /// After extraction: the first source is the one of the first translation id, sources and
        /// targets are paired again.
        /// </summary>
        public void AssignFirstSentences()
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // First throws InvalidOperationException when no source is left.
            FirstTranslationSetId = SourceSentences.Keys.First();
            foreach (var pair in TargetSentences)
            {
                // Every target id must still be in SourceSentences, or the indexer throws
                // KeyNotFoundException; CleanUp removes the targets that would fail here.
                SourceSentences[pair.Key].Assign(pair.Value);
                pair.Value.AssignToParent(this, false);
            }
        }

        /// <summary>Removes targets whose source left the group.</summary>
        public void CleanUp()
        {
            // ToList takes the ids first, because removing entries while enumerating the
            // dictionary's keys would throw InvalidOperationException.
            foreach (int id in TargetSentences.Keys.Where(id => !SourceSentences.ContainsKey(id)).ToList())
            {
                TargetSentences.Remove(id);
            }
        }

        public IEnumerable<int> GetTranslationIdToShow(bool includeExisting, bool writtenOnly)
        {
            // When includeExisting is false and writtenOnly is true, the result is empty, since
            // untranslated ids have no target to be written.
            IEnumerable<int> ids = includeExisting ? SourceSentences.Keys : Untranslated;
            if (writtenOnly)
            {
                // Keeps an id only when its target exists and TargetWritten is set. Example: with
                // sources 3 and 8 and only 8 written, the result is [8].
                ids = ids.Where(id => TargetSentences.ContainsKey(id) && TargetSentences[id].TargetWritten);
            }
            // one line per group: its sentences are equal
            return ids.Take(1).ToList();
        }

        public IEnumerable<SentenceWrapper> GetUnsavedTargetSentences()
        {
            // The ToList snapshot stays unchanged if targets are replaced afterwards.
            return TargetSentences.Values.Where(sentence => sentence.Unsaved).ToList();
        }

        public void UnmarkMissingTargetStyles()
        {
            foreach (var target in TargetSentences.Values)
            {
                target.TargetStylesMissing = false;
            }
        }

        public void BufferCurrentTargetSimpleSpans()
        {
            SentenceWrapper target = TargetSentences.Values.FirstOrDefault();
            // Only the first target is buffered, as new SFSpan objects built from its simple
            // spans. The result is null when there is no target or that target has no
            // SentenceSimple.
            BufferedTargetSimpleSpans = target == null || target.SentenceSimple == null ? null : target.SentenceSimple.Select(span => new SFSpan(span)).ToList();
        }
        #endregion

        #region Auto translation
        /// <summary>
        /// Sources without target get the target text of the span, formatted like the source.
        /// </summary>
        public bool TryAutotranslate()
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            bool success = false;
            // ToList fixes the untranslated ids before the loop adds targets for them.
            foreach (int id in Untranslated.ToList())
            {
                SentenceWrapper target = SourceSentences[id].AutoTranslateSingle(false);
                // Marking the target Unsaved makes HasUnsaved and GetUnsavedTargetSentences report
                // it.
                target.Unsaved = true;
                TargetSentences[id] = target;
                // Becomes true as soon as one target is added, so a group with every source
                // already translated returns false.
                success = true;
            }
            return success;
        }

        /// <summary>
        /// Applies a changed target text of the span (update) to the sentences of the group that the
        /// user did not translate.
        /// </summary>
        public bool AutoApplyTextChanges()
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // A non-null UpdateTargetText on the span group switches the method into update mode.
            bool isUpdate = Parent.UpdateTargetText != null;
            if (!isUpdate && !TargetSentences.Values.Any(s => s.IsAutoGenerated))
            {
                return false;
            }
            bool changed = false;
            foreach (var source in SourceSentences.Values.ToList())
            {
                SentenceWrapper old;
                if (TargetSentences.TryGetValue(source.TranslationId, out old) && (old.IsUserTranslated || !isUpdate && !old.IsAutoGenerated))
                    continue;
                SentenceWrapper target = source.AutoTranslateSingle(isUpdate);
                // A missing target or a different simple form replaces the entry and marks it
                // Unsaved. An equal result keeps the old target, and Assign links the source back
                // to it.
                if (old == null || !old.SimpleSentencesEqual(target))
                {
                    target.Unsaved = true;
                    TargetSentences[source.TranslationId] = target;
                    changed = true;
                }
                else
                {
                    source.Assign(old);
                }
            }
            return changed;
        }
        #endregion

        #region Spaces and variables
        public bool DetectSimpleSpacesToBeReplacedSource()
        {
            return DetectSimpleSpaces(SourceSentences.Values);
        }

        public bool DetectSimpleSpacesToBeReplacedTarget()
        {
            return DetectSimpleSpaces(TargetSentences.Values);
        }

        /// <summary>
        /// Uses |= rather than ||, so DetectSimpleSpacesToBeReplaced runs on every sentence even
        /// after one has returned true.
        /// </summary>
        private static bool DetectSimpleSpaces(IEnumerable<SentenceWrapper> sentences)
        {
            bool detected = false;
            foreach (var sentence in sentences)
            {
                detected |= sentence.DetectSimpleSpacesToBeReplaced();
            }
            return detected;
        }

        public void ReplaceSpaceInAllSpans(int index, bool isSource)
        {
            // The same index is passed unchanged to every sentence on the chosen side.
            foreach (var sentence in (isSource ? SourceSentences : TargetSentences).Values)
            {
                sentence.ReplaceSpace(index);
            }
        }

        public bool CheckVariablePlaceholderIntegrity(bool isSource, VariablesInSentenceInfo info)
        {
            // All stops at the first sentence that fails and returns true when that side has no
            // sentences.
            return (isSource ? SourceSentences : TargetSentences).Values.All(sentence => sentence.CheckVariablePlaceholderIntegrity(info));
        }

        public bool AddVariableNamesToText(bool isSource, VariablesInSentenceInfo info)
        {
            bool changed = false;
            foreach (var sentence in (isSource ? SourceSentences : TargetSentences).Values)
            {
                // |= lets every sentence add its variable names, even after one has reported a
                // change.
                changed |= sentence.AddVariableNamesToText(info);
            }
            return changed;
        }
        #endregion

        #region Copies
        /// <summary>
        /// Only sources are deep-copied, each owned by the copy. Targets, flags and comments are
        /// not carried over, and the copy is not marked as extracted.
        /// </summary>
        public TranslationGroupEqBounds GetDeepCopySourceOnly(TranslationGroupEqSpan newParent)
        {
            var copy = new TranslationGroupEqBounds(newParent) { FirstTranslationSetId = FirstTranslationSetId };
            foreach (var source in SourceSentences.Values)
            {
                copy.AddSource(source.GetDeepCopy(copy));
            }
            return copy;
        }

        /// <summary>The sources become their own targets (source language = target language).</summary>
        public void DeepCopySourceToTarget()
        {
            // Each source's deep copy goes through SetTarget, replacing any target stored under
            // that id.
            foreach (var source in SourceSentences.Values)
            {
                SetTarget(source, source.GetDeepCopy(this));
            }
        }
        #endregion

        public override string ToString()
        {
            // Example output: "Hallo (3,8)" for a group with ids 3 and 8. An empty group yields "
            // ()" because GetSimpleSourceText is skipped.
            return string.Format("{0} ({1})", SourceSentences.Count > 0 ? GetSimpleSourceText() : string.Empty, string.Join(",", TranslationSetIds));
        }
    }
}
