using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Reflection;

namespace SingleFeeder
{
    //Used to import the translations from the Session to each TranslationGroupEqBounds
    public class TranslationGroupEqSpan
    {
        public bool IsPrimary { get; set; }
        public int SourceSpanId { get; private set; }
        public string SourceLanguage { get; private set; }
        public string SourceText { get; private set; }
        public string SourceTextReplaced { get; private set; }
        public List<TranslationGroupEqBounds> SentenceGroups { get; private set; }
        public int TargetSpanId { get; set; }
        public string TargetLanguage { get; private set; }
        public string TargetText { get; private set; }

        public IEnumerable<int> TranslationSetIds { get { return SentenceGroups.SelectMany(group => group.TranslationSetIds).Distinct(); } }

        //the text with which the original sentence within the <13> will be updated, the one that was found as a normal text in the session file, e.g. we need to preserve the original for the bypass doubles comparing
        public string UpdateTargetText { get; private set; }
        public bool TextHasChanged { get; private set; }
        private BypassFormatSpansWrapper targetBypassFormat = new BypassFormatSpansWrapper();
        private BypassFormatSpansWrapper updateTargetBypassFormat = new BypassFormatSpansWrapper();
        public bool BypassFormatHasChanged { get; private set; }  //should not be bypass copy when the text is changed.
        public bool Error { get; set; }
        public bool Warning { get; set; }
        public bool ShowInReport { get; set; }
        public TranslationReadInStatus Status { get; set; }
        public BookTranslationWrapper Parent { get; set; }

        public Dictionary<int, int> SourceStyleSetIdsBackup { get; set; }
        public Dictionary<int, int> TargetStyleSetIdsBackup { get; set; }

        public List<Variable> Variables { get; set; }

        //lookup for constraint propatation to get always the same SentenceWrapper (either new-translation or not), see GetTranslatedSentence(int translationId); at the end cleared (see ClearCache)
        private Dictionary<int, SentenceWrapper> targetSentenceCache = new Dictionary<int, SentenceWrapper>();  
        
        public bool HasTextChangesToReport { get { return ShowInReport && SentenceGroups.Exists(group => group.CauseOfReport.HasFlag(ReportingIssuesCategory.MissingSource)); } }

        public TranslationGroupEqSpan(int sourceSpanId, string sourceText, string sourceLanguage)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            SourceSpanId = sourceSpanId;
            SourceText = sourceText;
            SourceLanguage = sourceLanguage;
            SentenceGroups = new List<TranslationGroupEqBounds>();
            TargetSpanId = -1;
        }

        //isUpdate means that there are multiple <13> within one <11> and only the last one at the same time is also the latest existing <12>
        public void AddTargetInfo(int targetSpanId, string targetText, string targetLanguage, bool isUpdate)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // Zero or negative ids leave the previous TargetSpanId alone, which stays -1 when it
            // was never set.
            if (targetSpanId > 0)
            {
                TargetSpanId = targetSpanId;
            }
            // A first translation overwrites TargetText every time. An update goes only into
            // UpdateTargetText, so the original stays available for the comparison.
            if (!isUpdate)
            {
                TargetText = targetText;
            }
            else
            {
                if (UpdateTargetText == null)
                {
                    UpdateTargetText = targetText;
                    // TextHasChanged is set only on the first update text. With no original target
                    // (TargetText null) the update never counts as a change.
                    TextHasChanged = TargetText != null && UpdateTargetText != TargetText;
                }
                else if (UpdateTargetText != targetText)
                {
                    Error = true;
                    Status = TranslationReadInStatus.Ambiguous;
                }
            }
            TargetLanguage = targetLanguage;
        }
        /// <summary>
        /// Clears the update state and the error state before a new read. TextHasChanged and the
        /// bypass formats are kept.
        /// </summary>
        public void ResetUpdateTextAndError()
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            UpdateTargetText = null;
            Error = Warning = false;
            Status = 0;
        }

        public void AddSourceSentence(List<SFSpan> sentence, int translationSetId, int styleSetId)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            if (!SentenceGroups.TryAddSource(sentence, translationSetId, styleSetId))
            {
                SentenceGroups.Add(new TranslationGroupEqBounds(this, sentence, translationSetId, styleSetId));
            }
        }

        public bool AddFirstTargetSentence(List<SFSpan> targetSentence, TranslationGroupEqBounds.AddingMode mode, int targetTranslationSetId, int targetStyleSetId, ref TranslationGroupEqBounds extractedGroup)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            return SentenceGroups.AddFirstTarget(targetSentence, mode, targetTranslationSetId, targetStyleSetId, ref extractedGroup) ? true : false; 
        }

        public bool AddTargetSentence(List<SFSpan> targetSentence, TranslationGroupEqBounds.AddingMode mode, int targetTranslationSetId, int targetStyleSetId, ref TranslationGroupEqBounds extractedGroup)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            //any change here also meight have effect on tryAddFirstTarget
            bool looksLikeForcedExtraction = extractedGroup == null && targetTranslationSetId == 22621;
            // Groups are tried in list order and the first one that accepts the sentence wins. Any
            // change here must be mirrored in AddFirstTarget.
            foreach (var group in SentenceGroups)
            {
                if (group.TryAddTarget(targetSentence, mode, targetTranslationSetId, targetStyleSetId, ref extractedGroup))
                {
                    return true;
                }
                if (looksLikeForcedExtraction && extractedGroup != null)
                {
                    return false; // we should stop here
                }
            }
            return false;
        }

        internal void AddCachedTargetSentence(int translationId, SentenceWrapper targetSentence)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // The first wrapper stored for an id is kept and later ones are ignored. This way
            // every lookup for that id returns the same SentenceWrapper.
            if (!targetSentenceCache.ContainsKey(translationId))
            {
                targetSentenceCache.Add(translationId, targetSentence);
            }
        }
        internal SentenceWrapper GetCachedTargetSentence(int translationId)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            if (targetSentenceCache.ContainsKey(translationId))
            {
                return targetSentenceCache[translationId];
            }
            return null;
        }
        internal void ClearCache()
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            targetSentenceCache.Clear(); // to save memory
        }

        public void FinalProcessing()
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            bool detectBadSpacesSource = false;
            bool detectBadSpacesTarget = false;
            TranslationGroupEqBounds someGroup = null;
            //check only to get if bad spaces are everywhere concerning also export context
            foreach (var group in SentenceGroups)
            {
                // Each group is cleaned before it is inspected, so IsSingle and detection see the
                // cleaned state.
                group.CleanUp();
                if (group.IsSingle)
                {
                    someGroup = group;
                }
                // Bad-space detection runs only with exact formatting. Without it both flags stay
                // false and only regex matches are replaced.
                if (Parent.ExactFormatting)
                {
                    detectBadSpacesSource |= group.DetectSimpleSpacesToBeReplacedSource();
                    if (Parent.TargetReplaceSpacesAndVariables)
                    {
                        detectBadSpacesTarget |= group.DetectSimpleSpacesToBeReplacedTarget();
                    }
                }
            }
            // A single group is output-suppressed only when other groups exist. If it is the only
            // group, it stays visible.
            if (someGroup != null && SentenceGroups.Count > 1)
            { 
                someGroup.SuppressOutput = true;
            }
            // Source spaces and variable names are always processed. The target is processed only
            // when it has text and the parent asks for it.
            bool sourceReplaceSpace = ReplaceSpaces(true, detectBadSpacesSource);
            bool sourceTextChanged = AddVariableNamesToText(true);
            if (!string.IsNullOrEmpty(TargetText) && Parent.TargetReplaceSpacesAndVariables)
            {
                ReplaceSpaces(false, detectBadSpacesTarget);
                AddVariableNamesToText(false);
                //there is no need to change target text replaced
            }
            // SourceTextReplaced is set only when something in the source changed. Otherwise it
            // keeps its previous value, which is null for a new span.
            if (sourceReplaceSpace || sourceTextChanged)
            {
                ApplyReplacedSourceText(); // also == SourceTextReplaced = SourceTextCorrected
            }
        }

        public void CleanUp()
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            //in case a single remaing SFSpan of SentenceGroups... and other are not needed with spaces, there would be a drawing bug. So remove
            foreach (var group in SentenceGroups)
            {
                group.CleanUp();
            }
        }

        private void ApplyReplacedSourceText()
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            //only set required with simple spaces and when the match option 'exact formatting': All bad spaces would be detected, but not handeled when
            //in all sentence groups the bad space is in a backgrpundcolored span
            SourceTextReplaced = SentenceGroups.First().GetSimpleSourceText();
        }

        private bool ReplaceSpaces(bool sourceOrTarget, bool simpleSpaceReplacement) //or target
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // Collects every position of a tab or hard space in the whole source or target text.
            // Each match is a single character, so an index maps to exactly one replaced
            // character.
            List<int> indexes = regexHardSpaceOrTab.Matches(sourceOrTarget ? SourceText : TargetText).OfType<Match>().Select(match => match.Index).ToList();
            // SimpleSpaces - Caution because of Fontstack adding spaces and deleting them in translations (in order to hide faults of the export script/tool), there are translations with unwanted bold spaces, those bold simple spaces
            // exists in the source sentence as background-colored spaces, with different background colors over sentences. Indexes adding only string positions.
            // Furthermore with an exisiting variable inside underlined string, also inside the source sentence the spaces at the start and at the end are detected as
            // bad spaces, thats is manually overruled by IsAssumedValidSpace (each space which has a underlined neighbour, if there is a neighbour).
            // When one is detected, all positions in all spans within the group should be resettet to simple space.
            if (simpleSpaceReplacement)
            {
                // Adds the simple-space positions that the groups marked themselves, and only when
                // detection found such spaces. The list is then deduplicated because a position
                // can come from both the regex and several groups.
                indexes.AddRange(SentenceGroups.SelectMany(group => (sourceOrTarget ? group.SourceSentences : group.TargetSentences).SelectMany(sentence => sentence.Value.Wrappers.SelectMany(wrapper => wrapper.IndexesToReplaceSpace))));
                indexes = indexes.Distinct().ToList(); // only unique values
            }
            indexes.Sort();
            // Indexes go from right to left, so replacing one position never shifts the positions
            // still to be handled. Example: with matches at 3 and 10, index 10 is replaced first,
            // then 3.
            indexes.Reverse(); //in order to not change subsequent indexes so do it for the most right first
            foreach (int index in indexes)
            {
                foreach (TranslationGroupEqBounds group in SentenceGroups)
                {
                    group.ReplaceSpaceInAllSpans(index, sourceOrTarget);
                }
            }
            // True when at least one position was handled. FinalProcessing uses this to decide
            // whether the source text must be rebuilt.
            return indexes.Count > 0;
        }

        private bool AddVariableNamesToText(bool isSource)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            VariablesInSentenceInfo info = new VariablesInSentenceInfo();
            bool textChanged = false;
            // Names are inserted only when every group passes the integrity check and at least one
            // variable position was found. Otherwise the text stays unchanged.
            if (Variables != null && Variables.Count > 0 && DetectAndCheckVariableNamePositions(isSource, info)) // 'isSource' for source or false for target
            {
                if (info.Items.Count > 0)
                {
                    foreach (TranslationGroupEqBounds group in SentenceGroups)
                    {
                        textChanged |= group.AddVariableNamesToText(isSource, info);
                    }
                }
            }
            return textChanged;
        }

        private bool DetectAndCheckVariableNamePositions(bool isSource, VariablesInSentenceInfo info)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // One failing group stops the check and blocks variable insertion for the whole span.
            foreach (var group in SentenceGroups)
            {
                if (!group.CheckVariablePlaceholderIntegrity(isSource, info))
                {
                    return false;
                }
            }
            return true;
        }

        public override string ToString()   
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            //only used for debugging...
            if (string.IsNullOrEmpty(TargetText))
            {
                return SourceText;
            }
            else
            {
                return string.Format("{0} - {1}", SourceText, TargetText);
            }
        }

        public bool TryAutotranslate()
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            bool success = false;
            // Auto-translation is tried only when a first target text exists. An empty string
            // still counts as existing.
            if (TargetText != null)
            {
                foreach (TranslationGroupEqBounds group in SentenceGroups)
                {
                    success |= group.TryAutotranslate();
                }
            }
            return success;
        }
        
        public bool AutoApplyChanges()
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            bool hasTextChanged = false;
            // Nothing is applied while the span is in error, for example when it is ambiguous.
            // Changes are also skipped when there is neither a target nor an update text.
            if (!Error
              && (TargetText != null || UpdateTargetText != null)) //spaces should also been fixed, and also first-translated without translation not
            {
                foreach (TranslationGroupEqBounds group in SentenceGroups)
                {
                    hasTextChanged |= group.AutoApplyTextChanges();
                }
            }
            return hasTextChanged;
        }

        public IEnumerable<int> GetTranslationIdsToShow(bool includeExisting, bool writtenOnly = false)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            return SentenceGroups.Where(group => !group.SuppressOutput).SelectMany(group => group.GetTranslationIdToShow(includeExisting, writtenOnly));
        }

        internal IEnumerable<int> GetNewTranslationIds()
        {
            return SentenceGroups.SelectMany(group => group.Untranslated);
        }

        internal IEnumerable<SentenceWrapper> GetUnsavedTargetSentences()
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            return SentenceGroups.Where(group => !group.IsImportDisabled).SelectMany(group => group.GetUnsavedTargetSentences());
        }

        internal void UnmarkMissingTargetStyles()
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            SentenceGroups.ForEach(group => group.UnmarkMissingTargetStyles());
        }

        internal void TryRegisterTargetBypassFormats(SentenceWrapper sentenceWrapper, bool isUpdate)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // Bypass formats are registered only for a target language other than the base
            // language.
            if (TargetLanguage != SFSpan.GetBaseLanguageShort())
            {
                if (!isUpdate)
                {
                    //here for the first translation
                    targetBypassFormat.RegisterFormat(sentenceWrapper);
                }
                else if (updateTargetBypassFormat.RegisterFormat(sentenceWrapper))
                {
                    // The flag is recomputed only when the update wrapper accepts a registration.
                    // Which format is used is decided later, at the start of the import.
                    BypassFormatHasChanged = !targetBypassFormat.Equals(updateTargetBypassFormat);
                    // here do not apply changes. At the beginning of the import, either the first or the latest one will be choosen
                }
            }
        }

        public bool HasTargetBypassFormats()
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            return HasTargetBypassFormats(false);
        }

        internal bool HasTargetBypassFormats(bool forUpdate)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            return GetTargetBypassFormats(forUpdate).HasContent;
        }

        internal BypassFormatSpansWrapper GetTargetBypassFormats(bool forUpdate)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            return forUpdate ? updateTargetBypassFormat : targetBypassFormat;
        }

        public List<SFSpan> GetTargetBypassFormatSpans()
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            return targetBypassFormat.GetCopyOfSpans();
        }

        internal void DisableImportOfFullyTranslatedGroups()
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            foreach (var group in SentenceGroups)
            {
                if (group.IsFullyTranslated)
                {
                    group.IsImportDisabled = true;
                }
            }
        }

        internal void BufferCurrentTargetSimpleSpans()
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            foreach (var group in SentenceGroups)
            {
                group.BufferCurrentTargetSimpleSpans();
            }
        }

        internal bool CanOutput(bool errorsAndWarningsOnly, bool reportingOnly)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // The error-and-warning filter takes priority. The reporting filter excludes spans
            // that have an error or warning.
            if (errorsAndWarningsOnly)
            {
                return Warning || Error;
            }
            if (reportingOnly)
            {
                return !Warning && !Error && ShowInReport; // either only warnings or only regular translations possibly with margin_hints
            }
            return true;
        }

        internal TranslationGroupEqSpan GetDeepCopySourceOnly()
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // The copy gets a fresh object with TargetSpanId -1 and no target, status or flags.
            // Only the groups' source parts are copied.
            var source = new TranslationGroupEqSpan(SourceSpanId, SourceText, SourceLanguage);
            foreach (var group in SentenceGroups)
            {
                source.SentenceGroups.Add(group.GetDeepCopySourceOnly(source));
            }
            return source;
        }

        internal void DeepCopySourceToTarget()
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // Copies the source into the target as a first translation, never as an update, so
            // UpdateTargetText stays untouched.
            AddTargetInfo(SourceSpanId, SourceText, SourceLanguage, false);
            foreach (var group in SentenceGroups)
            {
                group.DeepCopySourceToTarget();
            }
        }

        public TranslationGroupEqBounds ForceExtraction(int translationId, List<SFSpan> sentence)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            foreach (TranslationGroupEqBounds group in SentenceGroups)
            {
                if (group.TranslationSetIds.Contains(translationId))
                {
                    //this will only work for first translations never for updates
                    return group.ExtractTranslationPair(translationId, GetCachedTargetSentence(translationId), group.SourceSentences[translationId]);
                }
            }
            return null;
        }

        public bool IsTargetUpdated(int translationId)
        {
            SimpleHelper.DebugMethodName(MethodBase.GetCurrentMethod());
            // False when no group holds the id, when the group has no target for it, or when that
            // target was not translated by the user.
            TranslationGroupEqBounds g = SentenceGroups.FirstOrDefault((group) => group.TranslationSetIds.Contains(translationId));
            SentenceWrapper translatedSentence;
            return g != null && g.TargetSentences.TryGetValue(translationId, out translatedSentence) && translatedSentence.IsUserTranslated;
        }

        //1 or more \t between  words, also the first and the last character NBSP of Word
        private static Regex regexHardSpaceOrTab = new Regex(string.Format("[\\t{0}]{{1}}", SFConstants.NonBreakingSpace));
    }

    //The original special tags in the *.sdlxliff should not been kept and instead simplified tags should been used in Word
    //they are recreated when the translations are imported upon one translated paragraph (13tag per paragraph) in the target. In this moment they should been reset to the original ones.
    public class TagsContainer
    {
        private Dictionary<PairedTagName, object> valuesPaired;
        private Dictionary<SingleTagName, object> valuesSingle;

        public TagsContainer()
        {
            valuesPaired = new Dictionary<PairedTagName, object>();
            valuesSingle = new Dictionary<SingleTagName, object>();
        }

        public void SetValue<T>(PairedTagName tag, T value) where T : IConvertible
        {
            valuesPaired[tag] = value;
        }

        public void SetValue<T>(SingleTagName tag, T value) where T : IConvertible
        {
            valuesSingle[tag] = value;
        }

        public T GetValue<T>(PairedTagName tag) where T : IConvertible
        {
            if (valuesPaired.ContainsKey(tag))
            {
                // The stored object is converted to the requested type on read. This throws when
                // the conversion is not possible. An unknown tag gives the default value of the
                // type.
                return (T)Convert.ChangeType(valuesPaired[tag], typeof(T));
            }
            else
            {
                return default(T);
            }
        }

        public T GetValue<T>(SingleTagName tag) where T : IConvertible
        {
            if (valuesSingle.ContainsKey(tag))
            {
                return (T)Convert.ChangeType(valuesSingle[tag], typeof(T));
            }
            else
            {
                return default(T);
            }
        }

        public bool Remove(PairedTagName tag)
        {
            return valuesPaired.Remove(tag);
        }

        public bool Remove(SingleTagName tag)
        {
            return valuesSingle.Remove(tag);
        }

        public void ReplaceWith(TagsContainer origin)
        {
            // Copies the dictionaries so that later changes to origin don't affect this container.
            // The stored values themselves are shared.
            valuesPaired = new Dictionary<PairedTagName, object>(origin.valuesPaired);
            valuesSingle = new Dictionary<SingleTagName, object>(origin.valuesSingle);
        }

        public bool ContainsKey(PairedTagName tag)
        {
            return valuesPaired.ContainsKey(tag);
        }

        public bool ContainsKey(SingleTagName tag)
        {
            return valuesSingle.ContainsKey(tag);
        }
    }

    public class CommentIdBuffer
    {

        private Dictionary<int, List<string>> buffer = new Dictionary<int, List<string>>();

        public void RestoreCommentIds(int translationId, ref List<SFSpan> spans)
        {
            if (buffer.ContainsKey(translationId))
            {
                var commentIds = buffer[translationId];
                // Every span gets its own copy of the same id list, so changing one span's list
                // doesn't change the others or the buffer.
                spans.ForEach(span => span.CommentIds = commentIds.ToList());
            }
        }

        public void Buffer(int transId, List<SFSpan> spans)
        {
            // The ids of all spans are merged without duplicates. Nothing is stored when there are
            // none, or when the id is already buffered, so the first snapshot wins.
            var commentIds = spans.SelectMany(span => span.CommentIds).Distinct().ToList();
            if (commentIds.Count > 0 && !buffer.ContainsKey(transId))
            {
                buffer.Add(transId, commentIds);
            }
        }
    }
}
