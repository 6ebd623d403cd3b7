/*
 * Turns a formatted sentence into plain spans that carry only a few substitute styles (weight,
 * oblique, decoration and text color), and later maps a translated plain sentence back onto the
 * source's full formatting. SimplifyStyle groups source wrappers by equal complex style and orders
 * the groups. It then gives each group a substitute style derived from its position. A target
 * sentence is grouped by matching its wrappers to the source groups, so the IndexInList and
 * TotalCountInList recorded on the source groups must exist before any target call.
 * RestoreStyleOfTranslation matches target simple styles to source wrappers and copies their
 * complex styles and grouping, flagging images, fields, cross-references and variables that do not
 * line up.
 */
using SingleFeeder;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SingleFeeder
{
    /// <summary>
    /// All state is static. The SFSpanStyleGroup comparer that SimplifyStyle sets stays in force
    /// for every group comparison until the next call.
    /// </summary>
    public class TranslationSimplifier
    {
        /// <summary>
        /// Bit flags for the base substitutions. A style index's low three bits select any
        /// combination of these three entries. Each inner dictionary must keep its substitute as
        /// its first entry, because AddSubstitution and UsedStyleAttributes read only First().
        /// </summary>
        static Dictionary<int, Dictionary<StyleAttribute, object>> substitutionBase = new Dictionary<int, Dictionary<StyleAttribute, object>>
        {
            { 1, new Dictionary<StyleAttribute, object>
            {
                {StyleAttribute.FontWeight, "Bold" },
            } },
            {  2, new Dictionary<StyleAttribute, object>
            {
                {StyleAttribute.IsOblique, "Italic" },
            } },
            {  4, new Dictionary<StyleAttribute, object>
            {
                {StyleAttribute.TextDecorations, "Line" },
            } },
        };
        /// <summary>
        /// Color extension keyed by styleIndex / 8. Key 0 is absent on purpose, so indexes 0 to 7
        /// get no color.
        /// </summary>
        static Dictionary<int, Dictionary<StyleAttribute, object>> substitutionColorExtension = new Dictionary<int, Dictionary<StyleAttribute, object>>
        {
            { 1, new Dictionary<StyleAttribute, object>
            {
                {StyleAttribute.TextColor, SFSpan.HexConverter(Color.Red) },
            } },
            {  2, new Dictionary<StyleAttribute, object>
            {
                {StyleAttribute.TextColor, SFSpan.HexConverter(Color.Green) },
            } },
            {  3, new Dictionary<StyleAttribute, object>
            {
                {StyleAttribute.TextColor, SFSpan.HexConverter(Color.Blue) },
            } },
            {  4, new Dictionary<StyleAttribute, object>
            {
                {StyleAttribute.TextColor, SFSpan.HexConverter(Color.Magenta) },
            } },
            {  5, new Dictionary<StyleAttribute, object>
            {
                {StyleAttribute.TextColor, SFSpan.HexConverter(Color.Cyan) },
            } },
        };

        /// <summary>
        /// Static initializers run in text order, so this must stay below both tables. Distinct
        /// folds the five TextColor entries into one, giving FontWeight, IsOblique, TextDecorations
        /// and TextColor.
        /// </summary>
        public static readonly StyleAttribute[] UsedStyleAttributes = substitutionBase.Values.Select(v => v.First().Key).Concat(substitutionColorExtension.Values.Select(v => v.First().Key)).Distinct().ToArray();
        public static readonly StyleAttribute[] StyleAttributesAffectingSpaces = { StyleAttribute.BackgroundColor, StyleAttribute.Typeface, StyleAttribute.FontSize, StyleAttribute.CharacterSpacing, StyleAttribute.TextPosition, StyleAttribute.TextDecorations };
        static StyleAttribute[] bypassStyleAttributes = { StyleAttribute.BackgroundColor };
        /// <summary>
        /// An attribute listed here is kept in the simple span when its value is in the list.
        /// Groups holding such values are moved to the end and numbered separately.
        /// </summary>
        static Dictionary<StyleAttribute, List<object>> styleToKeep = new Dictionary<StyleAttribute, List<object>>
        {
            { StyleAttribute.Typeface, new List<object>{"Wingdings", "Wingdings 2", "Wingdings 3", "Symbol", "Webdings" } },
        };

        /// <summary>
        /// In inexact mode, an attribute whose value appears here counts as absent. The comparer is
        /// built from this table, and IgnoreStylesIfUnexact removes such pairs from the wrappers.
        /// </summary>
        public static readonly Dictionary<StyleAttribute, List<object>> styleToIgnoreUnexact = new Dictionary<StyleAttribute, List<object>>
        {
            { StyleAttribute.BackgroundColor, new List<object>{"Baseline" } },
            { StyleAttribute.IsOblique, new List<object>{"Normal" } },
            { StyleAttribute.TextDecorations, new List<object>{"None" } },
        };

        /// <summary>
        /// Eight combinations of the three base bits: the largest key 4 times 2, covering indexes 0
        /// to 7 before a color is added.
        /// </summary>
        public static readonly int numberOfStylesPerColor = substitutionBase.Keys.Max() * 2;
        /// <summary>
        /// 8 - 1 + 8 * 5 = 47. Index 47 gives all three base styles plus the fifth color. Any
        /// higher index has no color entry.
        /// </summary>
        public static readonly int maxAllowedStyleIndex = numberOfStylesPerColor - 1 + 8 * substitutionColorExtension.Keys.Max();

        #region Simplify Style

        /// <summary>
        /// Returns the simple spans for the sentence. A null sourceSentenceWrapperForTarget means
        /// the sentence is a source. The out flags report failed target matching, a single group
        /// spread over several spans, removed formatting, and a switch to the one-span fallback.
        /// </summary>
        public static List<SFSpan> SimplifyStyle(SentenceWrapper sentenceWrapper, bool exactFormatting, out List<SFSpanStyleWrapper> wrappers, out bool targetStylesMissing,
            out Dictionary<StyleAttribute, object> excludedStyleBegin, out Dictionary<StyleAttribute, object> excludeStyleEnd, out bool notNormalized, out bool formattingsIgnored, out bool fallback,
            SentenceWrapper sourceSentenceWrapperForTarget = null, string targetLangShort = null, bool isTargetOverride = false)
        {
            List<SFSpan> complexSpans = sentenceWrapper.SentenceComplex;
            // This sets static state, so the exactFormatting of this call decides how every later
            // group equality is judged. Exact mode passes an empty table, so nothing is ignored.
            SFSpanStyleGroup.Comparer = new SimplifierStyleComparer(exactFormatting ? new Dictionary<StyleAttribute, List<object>>() : styleToIgnoreUnexact);
            excludedStyleBegin = new Dictionary<StyleAttribute, object>();
            excludeStyleEnd = new Dictionary<StyleAttribute, object>();
            targetStylesMissing = false;
            notNormalized = false;
            formattingsIgnored = false;
            fallback = false;

            List<SFSpan> simpleSpans;
            bool isSource = sourceSentenceWrapperForTarget == null;
            if (complexSpans.Count > 1)
            {
                try
                {
                    // The flag is true only for target (or overridden) sentences whose language
                    // differs from the base language.
                    wrappers = SFSpanStyleWrapper.GetList(complexSpans, (!isSource || isTargetOverride) && targetLangShort != SFSpan.GetBaseLanguageShort(), out simpleSpans);
                    // Markers split off the first and last wrappers are returned separately.
                    // RestoreStyleOfTranslation adds them back to the first and last target
                    // wrappers.
                    excludedStyleBegin = wrappers.First().TryExcludeMarkerFromComplexStyle(true);
                    excludeStyleEnd = wrappers.Last().TryExcludeMarkerFromComplexStyle(false);

                    List<SFSpanStyleGroup> groups;
                    if (isSource)
                    {
                        groups = new List<SFSpanStyleGroup>();
                        foreach (SFSpanStyleWrapper wrapper in wrappers)
                        {
                            // Groups form in order of first appearance. A wrapper joins the first
                            // existing group that accepts it, and otherwise starts a new one.
                            if (!groups.TryAdd(wrapper))
                                groups.Add(new SFSpanStyleGroup(wrapper));
                        }

                        // When space-only groups were merged, the normalization check and unexact
                        // removal are skipped, and formattingsIgnored already reads true.
                        if (!exactFormatting)
                            formattingsIgnored = IgnoreSpaceFormatting(groups);

                        if (!formattingsIgnored)
                        {
                            // Example: three wrappers that all fall into one group means the spans
                            // did not need to be split.
                            notNormalized = IsNotNormalized(wrappers, groups);
                            formattingsIgnored = IgnoreStylesIfUnexact(wrappers, exactFormatting);
                        }

                        // The order matters. The largest group first takes index 0 and so the
                        // empty simple style. Moving the keep groups afterwards can then push a
                        // largest group that has kept styles to the end.
                        MoveLargestGroupToFirstPos(groups);
                        MoveGroupsWithStylesToKeepToLastPos(groups);
                    }
                    else
                    {
                        groups = TryToGroupTargetStyle(wrappers, sourceSentenceWrapperForTarget, out targetStylesMissing);
                        if (!targetStylesMissing)
                            notNormalized = IsNotNormalized(wrappers, groups);

                        formattingsIgnored = IgnoreStylesIfUnexact(wrappers, exactFormatting);
                    }

                    // Indexes restart at zero from the first group with kept styles. Example:
                    // groups A, B, C, K1, K2 with K1 and K2 keeping a typeface give indexes 0, 1,
                    // 2, 0, 1. A and K1 get no substitute, B and K2 bold, and C oblique.
                    var totalCount = groups.Count;
                    int startStylesToKeep = -1;
                    for (int index = 0; index < totalCount; index++)
                    {
                        var group = groups[index];
                        if (startStylesToKeep == -1 && group.HasStylesToKeepInSimpleSpans)
                            startStylesToKeep = index;

                        Dictionary<StyleAttribute, object> simpleStyle = GetSimpleStyle(index - Math.Max(0, startStylesToKeep));

                        group.ApplySimpleStyle(simpleStyle);

                        // Only source groups record their position and the total. Target grouping
                        // reads these back through the source wrappers.
                        if (sourceSentenceWrapperForTarget == null)
                        {
                            group.IndexInList = index;
                            group.TotalCountInList = totalCount;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure inside the try, including a style index above
                    // maxAllowedStyleIndex, lands here. The sentence is rebuilt as one span
                    // holding its full text and simplified through the single-span path.
                    Console.WriteLine("SimplifyStyle(): Fallback... \r\nSpans: {0}\r\nError\r\n{1}", SFSpan.ListToString(complexSpans), e);
                    complexSpans = new SFSpan(sentenceWrapper.SpanId, sentenceWrapper.StyleSetId, sentenceWrapper.TranslationId, complexSpans.GetText()).GetList();
                    fallback = true;
                    targetStylesMissing = SimplifyStyleSingle(complexSpans, targetStylesMissing, sourceSentenceWrapperForTarget, out wrappers,
                        out simpleSpans);
                }
            }
            else
            {
                targetStylesMissing = SimplifyStyleSingle(complexSpans, targetStylesMissing, sourceSentenceWrapperForTarget, out wrappers, out simpleSpans);
            }

            // Runs for both paths, after all simple styles are set.
            wrappers.ForEach(wrapper => wrapper.CopyStyleBoundsToSimpleSpan());
            // A mismatch is flagged on every wrapper, and only when there is more than one simple
            // span.
            if (targetStylesMissing && simpleSpans.Count > 1)
                wrappers.ForEach(wrapper => wrapper.TargetStyleMissing = true);

            return simpleSpans;
        }

        /// <summary>
        /// For exactly one complex span, it builds one simple span with the same text and an
        /// index-0 wrapper holding the complex style. For any other count it returns empty lists.
        /// The returned flag becomes true for a target when the source's simple sentence had more
        /// than one span, since one target span cannot carry those styles.
        /// </summary>
        private static bool SimplifyStyleSingle(List<SFSpan> complexSpans, bool targetStylesMissing, SentenceWrapper sourceSentenceWrapperForTarget, out List<SFSpanStyleWrapper> wrappers, out List<SFSpan> simpleSpans)
        {
            simpleSpans = new List<SFSpan>();
            wrappers = new List<SFSpanStyleWrapper>();
            if (complexSpans.Count == 1)
            {
                SFSpan complexSpan = complexSpans.First();
                Dictionary<StyleAttribute, object> complexStyle = complexSpans.GetStyles(true, true).First();
                SFSpan simpleSpan = new SFSpan { Text = complexSpan.Text };
                simpleSpans.Add(simpleSpan);
                var wrapper = new SFSpanStyleWrapper(complexSpan, complexStyle, 0, true, false);
                wrapper.ApplySimpleSpan(simpleSpan);
                wrapper.ApplySimpleStyle(simpleSpan.Style);
                wrappers.Add(wrapper);

                var wrapperList = new List<SFSpanStyleGroup> { new SFSpanStyleGroup(wrapper) };
            }

            if (sourceSentenceWrapperForTarget != null && sourceSentenceWrapperForTarget.SentenceSimple.Count > 1)
                targetStylesMissing = true;
            return targetStylesMissing;
        }

        /// <summary>
        /// It removes, in place, each complex-style pair whose value is listed in
        /// styleToIgnoreUnexact, for example IsOblique "Normal". It iterates over a copy so that
        /// removal is allowed. It returns whether anything was removed, and it always returns false
        /// in exact mode.
        /// </summary>
        private static bool IgnoreStylesIfUnexact(List<SFSpanStyleWrapper> wrappers, bool exactFormatting)
        {
            bool ignored = false;
            if (!exactFormatting)
                foreach (var wrapper in wrappers)
                {
                    foreach (var pair in wrapper.ComplexStyle.ToList())
                    {
                        if (styleToIgnoreUnexact.ContainsKey(pair.Key) && styleToIgnoreUnexact[pair.Key].Contains(pair.Value))
                        {
                            ignored = true;
                            wrapper.ComplexStyle.Remove(pair.Key);
                        }
                    }
                }

            return ignored;
        }

        /// <summary>
        /// True only when several wrappers collapsed into a single group.
        /// </summary>
        private static bool IsNotNormalized(List<SFSpanStyleWrapper> wrappers, List<SFSpanStyleGroup> groups)
        {
            return groups.Count == 1 && wrappers.Count > 1;
        }

        /// <summary>
        /// The index is fixed at Count - 1. After the Remove, the list is one shorter, so each
        /// Insert appends. The keep groups therefore end up last in their original relative order.
        /// </summary>
        private static void MoveGroupsWithStylesToKeepToLastPos(List<SFSpanStyleGroup> groups)
        {
            var index = groups.Count - 1;
            foreach (var group in groups.ToList())
            {
                if (group.HasStylesToKeepInSimpleSpans)
                {
                    groups.Remove(group);
                    groups.Insert(index, group);
                }
            }
        }

        /// <summary>
        /// Space-only groups are removed from the list and their wrappers marked DoNotRestoreFrom,
        /// so restoring ignores them. A space group after a non-space group merges into it. A
        /// leading space group is held as prev and merged into the next non-space group.
        /// </summary>
        private static bool IgnoreSpaceFormatting(List<SFSpanStyleGroup> groups)
        {
            SFSpanStyleGroup prev = null;
            int count = groups.Count;
            bool isSpaceIgnored = false;
            foreach (SFSpanStyleGroup group in groups.ToList())
            {
                if (group.IsSpaceOnly)
                {
                    isSpaceIgnored = true;
                    group.Styles.ForEach(style => style.DoNotRestoreFrom = true);
                    // After a leading space group becomes prev, later consecutive space groups
                    // merge into that held group, not into a listed one.
                    if (prev != null)
                        prev.AddStyles(group);
                    else
                        prev = group;
                    groups.Remove(group);
                }
                else
                {
                    if (prev != null && prev.IsSpaceOnly)
                        group.AddStyles(prev);
                    prev = group;
                }
            }
            return isSpaceIgnored;
        }

        /// <summary>
        /// The group that lands at position 0 receives the empty simple style.
        /// </summary>
        private static void MoveLargestGroupToFirstPos(List<SFSpanStyleGroup> groups)
        {
            SFSpanStyleGroup largestGroup = DetectFirstGroup(groups);
            groups.Remove(largestGroup);
            groups.Insert(0, largestGroup);
        }

        static bool IsStyleAttributeToKeep(StyleAttribute attribute)
        {
            return styleToKeep.ContainsKey(attribute);
        }

        static bool IsStyleToKeep(StyleAttribute attribute, object value)
        {
            return styleToKeep[attribute].Contains(value);
        }

        /// <summary>
        /// It picks the group with the most text that has no markers and no cross-references, and
        /// falls back to the longest group of all. OrderByDescending is stable, so on equal lengths
        /// the earlier group wins.
        /// </summary>
        static SFSpanStyleGroup DetectFirstGroup(List<SFSpanStyleGroup> groups)
        {
            var orderdList = groups.OrderByDescending(group => group.TotalLength).ToList();
            SFSpanStyleGroup firstGroup = orderdList.FirstOrDefault(group => !group.HasMarkers && !group.HasXRefs);
            if (firstGroup == null)
                firstGroup = orderdList.First();
            return firstGroup;
        }
        #endregion

        #region Simplify Only Target Style
        /// <summary>
        /// It builds as many empty groups as the source had, so that each target group shares its
        /// source group's index and therefore its simple style. A target wrapper matching no source
        /// group, even with background color removed, goes to group 0 and sets targetStylesMissing.
        /// </summary>
        static List<SFSpanStyleGroup> TryToGroupTargetStyle(List<SFSpanStyleWrapper> targetWrappers, SentenceWrapper sourceSentenceWrapperForTarget, out bool targetStylesMissing)
        {
            targetStylesMissing = false;
            List<SFSpanStyleWrapper> sourceWrappers = sourceSentenceWrapperForTarget.Wrappers;
            var groups = SFSpanStyleGroup.NewListOfEmptyGroups(sourceWrappers.First().Group.TotalCountInList);
            var sourceGroups = sourceWrappers.Select(wrapper => wrapper.Group).Distinct().OrderBy(group => group.IndexInList).ToList();
            foreach (var targetWrapper in targetWrappers)
            {
                // Source groups are tried in IndexInList order, so the lowest-index equal group
                // wins.
                var sourceGroup = sourceGroups.FirstOrDefault(group => GroupEqualsTargetWrapper(group, targetWrapper));
                if (sourceGroup == null && targetWrapper.HasBypassStyle) 
                    sourceGroup = sourceGroups.FirstOrDefault(group => GroupEqualsTargetWrapperExceptBypassStyle(group, targetWrapper));

                SFSpanStyleGroup group;
                if (sourceGroup != null)
                    group = groups.First(g => g.IndexInList == sourceGroup.IndexInList);
                else
                {
                    sourceGroup = sourceGroups[0];
                    group = groups[0];
                    targetStylesMissing = true;
                }
                // Background color that the matched source group also has is dropped from the
                // target's bypass style. Only background color the source lacks is carried
                // separately.
                RemoveBypassStyleUsedInSource(sourceGroup, targetWrapper);

                group.AddStyle(targetWrapper);
            }
            return groups;
        }

        private static void RemoveBypassStyleUsedInSource(SFSpanStyleGroup sourceGroup, SFSpanStyleWrapper targetWrapper)
        {
            var sourceStyle = sourceGroup.Styles.First().ComplexStyle;
            foreach (StyleAttribute attribute in bypassStyleAttributes)
            {
                if (sourceStyle.ContainsKey(attribute))
                    targetWrapper.RemoveFromBypassStyle(attribute);
            }
        }

        private static bool GroupEqualsTargetWrapper(SFSpanStyleGroup group, SFSpanStyleWrapper targetWrapper)
        {
            return group.Equals(targetWrapper);
        }

        /// <summary>
        /// The comparison uses the target's complex style with every bypass attribute (background
        /// color) stripped.
        /// </summary>
        private static bool GroupEqualsTargetWrapperExceptBypassStyle(SFSpanStyleGroup group, SFSpanStyleWrapper targetWrapper)
        {
            var targetStyleWithoutHighlight = targetWrapper.ComplexStyle.Where(pair => !bypassStyleAttributes.Contains(pair.Key)).ToDictionary();
            return group.Equals(targetStyleWithoutHighlight);
        }
        #endregion

        /// <summary>
        /// It decodes an index into a simple style. Example: 13 &amp; 7 = 5 adds bold (bit 1) and
        /// line (bit 4), and 13 / 8 = 1 adds red. Index 0 gives an empty style.
        /// </summary>
        static Dictionary<StyleAttribute, object> GetSimpleStyle(int styleIndex)
        {
            var simpleStyle = new Dictionary<StyleAttribute, object>();
            var baseStyleIndex = styleIndex & 0x07;
            int extension = styleIndex / 8;
            foreach (var pair in substitutionBase)
            {
                if ((baseStyleIndex & pair.Key) > 0)
                    AddSubstitution(simpleStyle, pair);
            }
            if (extension > 0)
            {
                // This throws when the extension has no table entry, that is, for any index above
                // 47.
                AddSubstitution(simpleStyle, substitutionColorExtension.First(pair => pair.Key == extension));
            }

            return simpleStyle;
        }

        /// <summary>
        /// Only the first entry of the substitution is copied. Add throws if that attribute is
        /// already in the style, which cannot happen here because the four substitutes use distinct
        /// attributes.
        /// </summary>
        private static void AddSubstitution(Dictionary<StyleAttribute, object> simpleStyle, KeyValuePair<int, Dictionary<StyleAttribute, object>> pair)
        {
            var style = pair.Value.First();
            simpleStyle.Add(style.Key, style.Value);
        }

        #region Restore Style

        /// <summary>
        /// Each target wrapper starts with a complex span holding only its bypass attributes. Every
        /// restorable source wrapper is then matched to all targets with the same simple style. A
        /// target takes its complex style and group from the first source that matches it. foundAll
        /// turns false when any restorable source has no matching target.
        /// </summary>
        public static void RestoreStyleOfTranslation<T>(List<T> simpleTargetSpans, SentenceWrapper sourceSentenceWrapper, bool extractTargetBypassStyle,
            out bool foundAll, out List<SFSpanStyleWrapper> targetWrappers)
        {
            List<SFSpanStyleWrapper> sourceWrappers = sourceSentenceWrapper.Wrappers;
            targetWrappers = SFSpanStyleWrapper.GetListFromSimple(simpleTargetSpans, extractTargetBypassStyle);
            foreach (SFSpanStyleWrapper targetWrapper in targetWrappers)
                PrepareComplexSpan(targetWrapper);

            foundAll = true;
            List<SFSpanStyleGroup> orderedGroups = new List<SFSpanStyleGroup>();
            // Sources marked DoNotRestoreFrom are never visited below, so they stay in this list
            // and count in the not-found checks.
            List<SFSpanStyleWrapper> notFoundSources = sourceWrappers.ToList();
            using (var enumerator = sourceWrappers.Where(wrapper => !wrapper.DoNotRestoreFrom).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var sourceWrapper = enumerator.Current;
                    bool found = false;
                    foreach (var targetWrapper in targetWrappers.Where(target => target.SimpleStyleIsMatching(sourceWrapper)))
                    {
                        notFoundSources.Remove(sourceWrapper);
                        found = true;
                        // A target already grouped by an earlier source keeps that source's
                        // complex style.
                        if (targetWrapper.Group == null)
                            targetWrapper.AddComplexStylesAndGrouping(sourceWrapper, orderedGroups);

                        // Each Bad flag only moves from false to true. Once set by any matching
                        // source, it stays set.
                        if (!targetWrapper.BadImageTranslation)
                            targetWrapper.BadImageTranslation = sourceWrapper.IsImage != targetWrapper.IsImage;

                        if (!targetWrapper.BadFieldTranslation)
                            targetWrapper.BadFieldTranslation = sourceWrapper.IsField != targetWrapper.IsField;

                        // Cross-references and variables must also keep identical text. Example:
                        // source xref "Fig. 1" and target xref "Abb. 1" set the flag.
                        if (!targetWrapper.BadXRefTranslation)
                            targetWrapper.BadXRefTranslation = sourceWrapper.IsXRef != targetWrapper.IsXRef || (sourceWrapper.IsXRef && sourceWrapper.Text != targetWrapper.Text);

                        if (!targetWrapper.BadVariableTranslation)
                            targetWrapper.BadVariableTranslation = sourceWrapper.IsVariable != targetWrapper.IsVariable || (sourceWrapper.IsVariable && sourceWrapper.Text != targetWrapper.Text);
                    }
                    if (!found)
                        foundAll = false;
                }
            }

            // These re-apply the markers split off by TryExcludeMarkerFromComplexStyle during
            // simplification, to the first and last target wrappers.
            if (sourceSentenceWrapper.ExcludedStyleBegin != null)
                targetWrappers.First().AddStyleOnlyToComplexSpan(sourceSentenceWrapper.ExcludedStyleBegin);

            if (sourceSentenceWrapper.ExcludedStyleEnd != null)
                targetWrappers.Last().AddStyleOnlyToComplexSpan(sourceSentenceWrapper.ExcludedStyleEnd);

            // Unmatched special sources are reported on the first target wrapper, since there is
            // no position to attach them to.
            if (notFoundSources.Exists(wrapper => wrapper.IsImage))
                targetWrappers.First().BadImageTranslation = true;

            if (notFoundSources.Exists(wrapper => wrapper.IsField))
                targetWrappers.First().BadFieldTranslation = true;

            if (notFoundSources.Exists(wrapper => wrapper.IsXRef))
                targetWrappers.First().BadXRefTranslation = true;

            if (notFoundSources.Exists(wrapper => wrapper.IsVariable))
                targetWrappers.First().BadVariableTranslation = true;

            SFSpanStyleWrapper sourceWrapperForMissings = null;
            // Ungrouped targets take the style of the source's index-0 group, the same group that
            // unmatched targets join during simplification. The lookup is made once, and the loop
            // stops with a log line if no such source exists.
            foreach (var missingWrapper in targetWrappers.Where(wr => wr.Group == null).ToList())
            {
                if (sourceWrapperForMissings == null)
                    sourceWrapperForMissings = sourceWrappers.FirstOrDefault(wr => wr.Group.IndexInList == 0);
                if (sourceWrapperForMissings == null)
                {
                    Console.WriteLine("Cannot find group with index 0: TranslationId {0}", sourceSentenceWrapper.TranslationId);
                    break;
                }
                missingWrapper.AddComplexStylesAndGrouping(sourceWrapperForMissings, orderedGroups);
            }
        }

        /// <summary>
        /// The complex span starts from the target text plus only the bypass attributes taken from
        /// its simple style.
        /// </summary>
        private static void PrepareComplexSpan(SFSpanStyleWrapper targetWrapper)
        {
            var span = new SFSpan() { Text = targetWrapper.Text };
            AddBypassStyleToSpan(span, targetWrapper.SimpleStyle);
            targetWrapper.ApplyComplexSpan(span);
        }

        /// <summary>
        /// It filters the style down to bypass attributes (background color) before adding them to
        /// the span.
        /// </summary>
        public static void AddBypassStyleToSpan(SFSpan span, Dictionary<StyleAttribute, object> style)
        {
            span.AddStyles(style.Where(pair => bypassStyleAttributes.Contains(pair.Key)).ToDictionary(), true);
        }

        /// <summary>
        /// It copies listed typeface values from the complex style into the wrapper, then writes
        /// them into the simple span.
        /// </summary>
        internal static void KeepSpecialStylesInSimpleSpan(SFSpanStyleWrapper wrapper)
        {
            ExtractSpecialStylesToKeep(wrapper, wrapper.ComplexStyle);
            wrapper.ApplyStyleToKeepToSimpleSpan();
        }

        /// <summary>
        /// A pair is kept only when its attribute is in styleToKeep and its value is one of that
        /// attribute's listed values.
        /// </summary>
        private static void ExtractSpecialStylesToKeep(SFSpanStyleWrapper wrapper, Dictionary<StyleAttribute, object> style)
        {
            foreach (var pair in style.Where(p => IsStyleAttributeToKeep(p.Key)))
            {
                StyleAttribute attribute = pair.Key;
                object value = pair.Value;
                if (IsStyleToKeep(attribute, value))
                    wrapper.StyleToKeep.Add(attribute, value);
            }
        }

        /// <summary>
        /// Same extraction as above, but read from the simple style instead of the complex one.
        /// </summary>
        internal static void ExtractSpecialStylesToKeepFromSimpleSpans(SFSpanStyleWrapper wrapper)
        {
            ExtractSpecialStylesToKeep(wrapper, wrapper.SimpleStyle);
        }
        #endregion

        #region Helpers

        /// <summary>
        /// It builds one span per wrapper with only its text and bypass style, then normalizes the
        /// list. It returns null when the sentence has no bypass style, so callers must check for
        /// null.
        /// </summary>
        internal static List<SFSpan> TryExtractTargetBypassFormats(SentenceWrapper sentenceWrapper)
        {
            if (sentenceWrapper.HasBypassStyle)
            {
                List<SFSpan> spans = new List<SFSpan>();
                foreach (SFSpanStyleWrapper wrapper in sentenceWrapper.Wrappers)
                {
                    SFSpan span = new SFSpan { Text = wrapper.Text };
                    span.AddStyles(wrapper.BypassStyle, true);
                    spans.Add(span);
                }
                SFSpan.NormalizeSpans(ref spans);
                return spans;
            }
            return null;
        }

        /// <summary>
        /// It returns a new dictionary with only the bypass entries. The input is not changed.
        /// </summary>
        internal static Dictionary<StyleAttribute, object> ExtractBypassStyle(Dictionary<StyleAttribute, object> complexStyle)
        {
            return complexStyle.Where(pair => bypassStyleAttributes.Contains(pair.Key)).ToDictionary();
        }
        #endregion

        #region Helpers Old
        /// <summary>
        /// Passing true returns the four substitute attributes. Passing false also adds Typeface,
        /// so kept styles take part in the comparison.
        /// </summary>
        internal static IEnumerable<StyleAttribute> GetAttributesToCompareWith(bool exceptStylesToKeep)
        {
            if (exceptStylesToKeep)
                return UsedStyleAttributes;
            return UsedStyleAttributes.Concat(styleToKeep.Keys);
        }
        #endregion
    }
}
