/*
 * Extension methods over span lists and style dictionaries, built around the FormatStartIndex and
 * FormatLength bounds that SetBounds lays out as running offsets into the concatenated span text.
 * The replacement methods and GetSubSpans locate spans by these offsets, so they call SetBounds or
 * CheckBounds first; GetStyles sets or clears them before reading styles. Other helpers compare
 * span lists by text and per-span equality, tidy marker ids, pair source and target styles through
 * FuzzyStyleComparer and StyleComparer, and convert between inline and span lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SingleFeeder
{
    public static class SFSpanListExtensions
    {
        /// <summary>
        /// One shared comparer, used by CanAutoTranslateFrom for lists with several spans.
        /// </summary>
        static StyleBoundsComparer styleBoundsComparer = new StyleBoundsComparer();

        /// <summary>
        /// True only for a list of exactly one span that is flagged IsNotFound; an empty list gives
        /// false without calling First.
        /// </summary>
        public static bool IsNotFound<T>(this List<T> list) where T : SFSpan
        {
            return list.Count == 1 && ((SFSpan)Convert.ChangeType(list.First(), typeof(SFSpan))).IsNotFound;
        }

        /// <summary>
        /// Same one-span test, but it checks the literal text "not_found" instead of the flag.
        /// </summary>
        public static bool IsNotFoundText<T>(this List<T> list) where T : SFSpan
        {
            return list.Count == 1 && ((SFSpan)Convert.ChangeType(list.First(), typeof(SFSpan))).Text == "not_found";
        }

        /// <summary>
        /// Rejects on span count first, then on concatenated text, and only then compares spans
        /// pair by pair at equal positions.
        /// </summary>
        public static bool SpansEqual(this List<SFSpan> spans1, List<SFSpan> spans2, bool ignoreComments = false)
        {
            if (spans2.Count != spans1.Count)
                return false;

            if (SFSpan.TextFromList(spans1) != SFSpan.TextFromList(spans2))
                return false;

            for (int i = 0; i < spans1.Count; i++)
            {
                if(!spans1[i].SpansEqual(spans2[i], false))
                    return false;
            }

            return true;
        }

        public static bool TextsEqual(this List<SFSpan> spans1, List<SFSpan> spans2)
        {
            return SFSpan.TextFromList(spans1) == SFSpan.TextFromList(spans2);
        }
        public static void UnifyMarkerIdsForDOCX(this List<SFSpan> spans)
        {
            // Runs only when at least two spans carry marker ids. Every span, including those
            // without ids, gets a container and has MarkerIds rewritten in the second loop.
            if (spans.Count(s => !string.IsNullOrEmpty(s.MarkerIds)) > 1)
            {
                List<MoveIdsContainer> containerList = new List<MoveIdsContainer>();
                spans.ForEach(sp => containerList.Add(new MoveIdsContainer(sp.MarkerIds)));

                HashSet<int> ends = new HashSet<int>();
                HashSet<int> starts = new HashSet<int>();

                //Remove all ids on the right side, which are also on the left side
                //This allows to separate the start-marker from end-marker and stops MW from exporting the move-id for both, instead of defining a replacement
                for (int i = containerList.Count - 1; i >= 0; i--)
                {
                    foreach (int id in containerList[i].IdsRight.Intersect(ends))
                        containerList[i].RemoveIdRight(id);
                    containerList[i].IdsRight.ForEach(id => ends.Add(id));
                }

                // Forward pass: a left-side id stays only on the first span that has it, so in the
                // example A keeps 5 on the left and B loses it. The result is written back here,
                // after both passes.
                for (int i = 0; i < containerList.Count; i++)
                {
                    foreach (int id in containerList[i].IdsLeft.Intersect(starts))
                        containerList[i].RemoveIdLeft(id);
                    containerList[i].IdsLeft.ForEach(id => starts.Add(id));
                    spans[i].MarkerIds = containerList[i].ToString();
                }
            }
        }

        /// <summary>
        /// Combines all the Text-Strings from the spans to a combined string
        /// </summary>
        /// <param name="spans"></param>
        /// <returns></returns>
        public static string GetText(this List<SFSpan> spans)
        {
            return SFSpan.TextFromList(spans);
        }

        /// <summary>
        /// Sets FormatStartIndex and FormatLength, if there is more than one span or if complete == true
        /// </summary>
        /// <param name="spans"></param>
        /// <param name="complete">complete == true also sets indexes and lengths for spans with a single or no element in the list</param>
        internal static void SetBounds(this List<SFSpan> spans, bool complete = false)
        {
            // Example with texts "ab","cde","f": without complete, the first span gets length 2
            // but no start, the second gets 2/3, and the last gets start 5 but no length. With
            // complete, the values are 0/2, 2/3 and 5/1. A single span without complete, or an
            // empty list, is left unchanged.
            if (spans.Count > 1 || complete) //only in this case boundaries are needed, otherwise text commands will not work!
            {
                int formatStartIndex = 0;
                var lastSpan = spans.LastOrDefault();
                var firstSpan = spans.FirstOrDefault();
                foreach (var span in spans)
                {
                    if (firstSpan != span || complete)
                        span.FormatStartIndex = formatStartIndex;
                    if (lastSpan != span || complete)
                    {
                        int length = span.Text.Length;
                        span.FormatLength = length;
                        formatStartIndex += length;
                    }
                }
            }
        }

        internal static void ClearBounds(this List<SFSpan> spans)
        {
            // -1 marks the bounds as unset. CheckBounds treats this as invalid and recomputes.
            spans.ForEach(sp => sp.FormatStartIndex = sp.FormatLength = -1);
        }

        public static void ReplaceCharacters(this List<SFSpan> spans, Dictionary<int, string> indexesAndReplacements)
        {
            // Bounds are set once, from the text before any replacement. Working from the highest
            // index down means a replacement longer than one character never shifts an offset that
            // is still to be processed, so those stored bounds stay valid.
            bool complete = true;
            SetBounds(spans, complete);  //needed for text-command

            foreach (var pair in indexesAndReplacements.OrderByDescending(pair => pair.Key))
            {
                ReplaceSingleCharacter(spans, pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Passes no replacement, so the character at the index is re-encoded with
        /// FormatStringConverter.EncodeSingleSpace.
        /// </summary>
        internal static void ReplaceSingleSpace(this List<SFSpan> spans, int index)
        {
            ReplaceSingleCharacterPrivate(spans, index);
        }

        internal static void ReplaceSingleCharacter(this List<SFSpan> spans, int index, string replacement)
        {
            ReplaceSingleCharacterPrivate(spans, index, replacement);
        }

        private static void ReplaceSingleCharacterPrivate(List<SFSpan> spans, int index, string replacement = null)
        {
            CheckBounds(spans);

            // Uses the stored bounds, which are not updated after the text changes. Example: span
            // "a b" starting at 0, index 1, replacement "X" gives "aXb".
            var span = spans.FirstOrDefault(sp => sp.FormatIndexRange.Contains(index));
            if (span == null)
                throw new ArgumentException("The Index could not be found in the sentence");

            int indexInSpan = span.GetIndexInSpan(index); //index for that specific span
            string text = span.Text;
            if (replacement == null)
            {
                char sfChar = text[indexInSpan];
                replacement = FormatStringConverter.EncodeSingleSpace(sfChar);
            }
            text = text.Remove(indexInSpan, 1);
            text = text.Insert(indexInSpan, replacement);
            span.Text = text;
        }

        /// <summary>
        /// Sets FormatStartIndex and FormatLength of all spans, if any span has no valid bounds
        /// </summary>
        /// <param name="spans"></param>
        private static void CheckBounds(List<SFSpan> spans)
        {
            // Recomputes complete bounds for all spans when any span has a negative start or a
            // length that is not positive. An empty-text span gets length 0 and so triggers this
            // on every call.
            if (spans.FirstOrDefault(sp => sp.FormatStartIndex < 0 || !(sp.FormatLength > 0)) != null)
            {
                bool complete = true;
                SetBounds(spans, complete);  //needed for text-command
            }
        }

        public static string RestoreReplacementsSimple(this List<SFSpan> spans, string targetText)
        {
            return FormatStringConverter.RestoreReplacementsSimple(spans, targetText);
        }

        /// <summary>
        /// Replaces the characters at index..index+length-1 across spans. Example: "abc"(0-2),
        /// "de"(3-4), "fgh"(5-7) with ReplaceAt(2,4,"X") gives "abX" and "gh", so "cdef" is
        /// replaced in "abcdefgh".
        /// </summary>
        internal static void ReplaceAt(this List<SFSpan> spans, int index, int length, string replacement)
        {
            CheckBounds(spans);

            var spaceRange = Enumerable.Range(index, length);
            // Each span whose stored range overlaps the replaced range is affected. The loop
            // removes spans from the list itself but iterates this separate copy.
            var affectedSpans = spans.Where(span => span.FormatIndexRange.Intersect(spaceRange).Count() > 0).ToList();

            for (int i = 0; i < affectedSpans.Count; i++)
            {
                var span = affectedSpans[i];
                var text = span.Text;
                if (i == 0)
                {
                    var indexInSpan = span.GetIndexInSpan(index);

                    // If the range ends inside the first span, exactly length characters are cut.
                    // Otherwise everything from the start index to the span's end is cut, and the
                    // rest of the range is handled by later spans.
                    if (spaceRange.Last() < span.FormatIndexRange.Last())
                    {
                        text = text.Remove(indexInSpan, length);
                    }
                    else
                        text = text.Remove(indexInSpan);
                    text = text.Insert(indexInSpan, replacement);
                }
                else if(i == affectedSpans.Count-1)
                {
                    var rangeIndex = span.FormatIndexRange.Intersect(spaceRange).Last();
                    var indexInSpan = span.GetIndexInSpan(rangeIndex);
                    // Drops the start of the last span up to its last affected character.
                    text = text.Remove(0, indexInSpan + 1);
                }
                else
                {
                    // Spans lying wholly between the first and last affected span are dropped.
                    spans.Remove(span);
                    continue;
                }
                
                // A span left with no text is removed rather than kept empty.
                if (text == string.Empty)
                    spans.Remove(span);
                else span.Text = text;
            }

        }

        public static List<Dictionary<StyleAttribute, object>> GetStyles(this List<SFSpan> spans, bool withBounds = true, bool withCompleteBounds = false)
        {
            // Both branches change the spans' bounds, so calling this changes the spans as well as
            // returning their styles.
            if (withBounds)
                SetBounds(spans, withCompleteBounds); //bounds have to be set because text can change (for example with adding or removing something like a translation-command)
            else
                ClearBounds(spans);
            return spans.Select(s => s.Style).ToList();
        }

        public static List<SFSpan> GetDeepCopy(this List<SFSpan> spans)
        {
            // Builds a new list of new SFSpan instances, each made with the SFSpan copy
            // constructor.
            return spans.Select(span => new SFSpan(span)).ToList();
        }

        public static List<SFSpan> GetSubSpans(this List<SFSpan> spans, int start, int length = -1, bool nonSentence = false)
        {
            if (spans == null || spans.Count == 0)
                return new List<SFSpan>();

            // This also changes the caller's spans; they are cleared again below once the new
            // spans are built.
            SetBounds(spans, true); //sets bounds for all spans so that the returned spans also have boundaries set

            // A negative length means to the end of the text. With FormatEndIndex 9 and start 4,
            // length becomes 6.
            if (length < 0)
                length = spans.Last().FormatEndIndex - start + 1;

            string fulltext = GetText(spans);
            var indexes = Enumerable.Range(start, length);
            // The result first holds the caller's own span objects, so the bound edits below act
            // on the input list.
            var result = new List<SFSpan>(spans.Where(sp => indexes.Intersect(sp.FormatIndexRange).Count() > 0));

            if (result.Count > 0)
            {
                if (result.Count == 1)
                {
                    result.First().FormatStartIndex = start;
                    result.First().FormatLength = length;
                }
                else
                {
                    // With several spans, only the first and last are trimmed to the overlap. For
                    // "abc","def" with start 2 and length 3, the first gets 2/1 and the last gets
                    // 3/2, while middle spans keep their full bounds.
                    var firstIndeces = result.First().FormatIndexRange;
                    var lastIndeces = result.Last().FormatIndexRange;
                    firstIndeces = firstIndeces.Intersect(indexes).ToArray();
                    lastIndeces = lastIndeces.Intersect(indexes).ToArray();

                    result.First().FormatStartIndex = firstIndeces[0];
                    result.First().FormatLength = firstIndeces.Length;

                    result.Last().FormatStartIndex = lastIndeces[0];
                    result.Last().FormatLength = lastIndeces.Length;
                }
                //text command needs the bounds!
                result = new List<SFSpan>(result.Select(sp => sp.TranslationSetIdOnly ? new SFSpan(sp.TranslationSetId, true) : new SFSpan(sp, fulltext)));
                // Clearing happens only after the new spans are built from the trimmed bounds;
                // when nothing overlaps, the input spans keep their complete bounds.
                ClearBounds(spans);
                ClearBounds(result);
            }
            if (nonSentence)
            {
                result.ForEach(span => span.NonSentence = true);
            }
            return result;
        }

        public static bool CanAutoTranslateFrom(this List<SFSpan> spans, List<SFSpan> otherSpans)
        {
            // One span with the same text passes regardless of how many spans the other list has.
            // Otherwise the counts must match and StyleBoundsComparer decides.
            if (otherSpans == null || SFSpan.TextFromList(spans) != SFSpan.TextFromList(otherSpans) || (spans.Count != 1 && spans.Count != otherSpans.Count))
            {
                return false;
            }
            else if (spans.Count == 1)
                return true;
            else
                return styleBoundsComparer.Equals(spans, otherSpans);
        }

        /// <summary>
        /// Checks if for every style in sourceStyle one and only one fitting style from targetStyle (based on lenght and PictureStyle) exists.
        /// If this is the case, the method return true and outputs a dictionary where the indexes of the styles from sourceStyle are dictionary-keys 
        /// and the indexes of the partner styles are the values.
        /// </summary>
        /// <param name="sourceStyle"></param>
        /// <param name="targetStyle"></param>
        /// <param name="partnerStyleDictionary"></param>
        /// <returns></returns>
        public static bool GetPartnerStyleIndexes(this List<Dictionary<StyleAttribute, object>> sourceStyle, List<Dictionary<StyleAttribute, object>> targetStyle, out Dictionary<int, int> partnerStyleIndexes)
        {
            //partnerStyleIndexes <index-in-source-style, index-in-target-style>
            FuzzyStyleComparer comparerFuzzy = new FuzzyStyleComparer();
            StyleComparer comparerExact = new StyleComparer();

            // Assigned before any early return, so a failure returns an empty dictionary, except
            // when the loop stops partway, which leaves the entries added so far.
            partnerStyleIndexes = new Dictionary<int, int>();
            // Any style in either list with no fuzzy-equal style in the other fails at once.
            if (sourceStyle.Except(targetStyle, comparerFuzzy).Count() > 0)
                return false;

            if (targetStyle.Except(sourceStyle, comparerFuzzy).Count() > 0)
                return false;

            for (int i = 0; i < sourceStyle.Count; i++)
            {
                if (HasFuzzyCompareAttribute(sourceStyle[i]))
                {
                    var fuzzyPartner = targetStyle.Where(target => comparerFuzzy.Equals(sourceStyle[i], target)).ToList();
                    if (fuzzyPartner.Count == 1)
                        partnerStyleIndexes.Add(i, targetStyle.IndexOf(fuzzyPartner[0]));
                    else
                        return false; //there should be one and only one partner
                }
                else
                    partnerStyleIndexes.Add(i, targetStyle.IndexOf(targetStyle.First(target => comparerExact.Equals(sourceStyle[i], target))));
            }
            return true;
        }

        public static IEnumerable<StyleAttribute> KeysExceptPosition(this Dictionary<StyleAttribute, object> style)
        {
            // Leaves out the two position keys, so styles that differ only in bounds give the same
            // keys.
            return style.Keys.Where(key => key != StyleAttribute.FormatStartIndex && key != StyleAttribute.FormatLength);
        }

        public static int CountExceptPosition(this Dictionary<StyleAttribute, object> style)
        {
            return style.KeysExceptPosition().Count();
        }

        public static bool HasFuzzyCompareAttribute(this Dictionary<StyleAttribute, object> style)
        {
            // True when the style holds at least one key from FuzzyStyleComparer's skip table.
            return style.Keys.Intersect(FuzzyStyleComparer.AttributesToSkip).Count() > 0;
        }

        public static List<SFInline> ToInlineList<T>(this List<T> inlines, bool restoreImages = false) where T : SFInline
        {
            return inlines.Select(inline => 
            {
                SFSpan span;
                // When restoring, a span with a picture set id above 0 or a positive width or
                // height becomes the result of ToPlaceholderImage. Every other inline is passed on
                // unchanged and in order.
                if (restoreImages && (span = inline as SFSpan) != null && (span.PictureSetId > 0 || span.PictureWidth > 0 || span.PictureHeight > 0))
                    return span.ToPlaceholderImage();
                else return (SFInline)inline; 
            }
            ).ToList();
        }

        public static List<SFSpan> ToSpanList(this List<SFInline> inlines)
        {
            // Inlines that are not SFSpan are dropped.
            return inlines.Where(inline => inline is SFSpan).Select(inline => (SFSpan)inline).ToList();
        }

        public static string ListToString(this List<SFInline> inlines)
        {
            // Casting to object selects string.Concat(params object[]), which joins each inline's
            // ToString output.
            return string.Concat(inlines.Select(inline => (object)inline).ToArray());
        }

        public static void OverrideStyleNames(this List<SFSpan> spans, Dictionary<string, string> styleNamesDictionary)
        {
            if (styleNamesDictionary.Count > 0)
            {
                foreach (var span in spans)
                {
                    string currentName = span.StyleName;
                    // Spans with no style name, or one not in the dictionary, keep their name.
                    if (!string.IsNullOrEmpty(currentName) && styleNamesDictionary.ContainsKey(currentName))
                    {
                        span.OverrideStyleName(styleNamesDictionary[currentName]);
                    }
                }
            }
        }

        /// <summary>
        /// Returns -1 for an invalid length
        /// </summary>
        /// <param name="style"></param>
        /// <returns></returns>
        public static int GetLength(this Dictionary<StyleAttribute, object> style)
        {
            object lengthObj;
            // A value stored as any type other than a boxed int, such as a long, also gives -1.
            if (style.TryGetValue(StyleAttribute.FormatLength, out lengthObj) && lengthObj is int)
                return (int)lengthObj;
            else
                return -1;
        }

        public static bool SimpleStyleEquals(this Dictionary<StyleAttribute, object> style, Dictionary<StyleAttribute, object> otherStyle, bool exceptColor, bool exceptStylesToKeep)
        {
            // Only the attributes TranslationSimplifier lists are compared, and any others are
            // ignored. For each listed attribute, both styles must have it or both lack it; when
            // present, both values must be null or be Equals. With exceptColor, FontColor is
            // skipped, so styles differing only in colour are equal.
            var attributesToComare = TranslationSimplifier.GetAttributesToCompareWith(exceptStylesToKeep);
            foreach (var attribute in attributesToComare)
            {
                if (exceptColor && attribute == StyleAttribute.FontColor)
                    continue;
                bool hasAttribute = style.ContainsKey(attribute);
                if (hasAttribute != otherStyle.ContainsKey(attribute))
                    return false;

                if (hasAttribute)
                {
                    object valueThis = style[attribute];
                    object valueOther = otherStyle[attribute];

                    bool notNull = valueThis != null;
                    if (notNull != (valueOther != null))
                        return false;
                    if (notNull && !valueThis.Equals(valueOther))
                        return false;
                }
            }
            return true;
        }
    }
}
