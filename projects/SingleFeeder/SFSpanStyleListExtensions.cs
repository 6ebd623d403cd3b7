/*
 * Adds first-match helpers for lists of style groups and sentence groups. Each helper offers the
 * item to the groups in list order and stops at the first group that accepts it, so list order
 * decides which group owns it. GetGroup returns the group with a given index, or creates one and
 * appends it.
 */
using System.Collections.Generic;
using System.Linq;

namespace SingleFeeder
{
    public static class SFSpanStyleListExtensions
    {
        public static bool TryAdd(this List<SFSpanStyleGroup> groups, SFSpanStyleWrapper style)
        {
            foreach (var g in groups)
            {
                if(g.TryAdd(style))
                {
                    return true;
                }
            }
            return false;
        }

        public static SFSpanStyleGroup GetGroup(this List<SFSpanStyleGroup> groups, int index, int count)
        {
            SFSpanStyleGroup group = groups.FirstOrDefault(g => g.IndexInList == index);
            if (group == null)
            {
                // A missing group is created with count, but an existing group keeps its
                // TotalCountInList even if count differs.
                group = new SFSpanStyleGroup(){IndexInList = index, TotalCountInList = count};
                groups.Add(group);
            }
            return group;
        }

        public static bool TryAddSource(this List<TranslationGroupEqBounds> sentenceGroups, List<SFSpan> sentence, int translationSetId, int styleSetId)
        {
            foreach (var group in sentenceGroups)
            {
                if (group.TryAddSource(sentence, translationSetId, styleSetId))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// extractedGroup is passed by reference to each group tried, so a group can hand a value
        /// back to the caller through it.
        /// </summary>
        public static bool AddFirstTarget(this List<TranslationGroupEqBounds> sentenceGroups, List<SFSpan> targetSentence, TranslationGroupEqBounds.AddingMode mode, int translationSetId, int styleSetId, ref TranslationGroupEqBounds extractedGroup)
        {
            foreach (var group in sentenceGroups)
            {
                if(group.AddFirstTarget(targetSentence, mode, translationSetId, styleSetId, ref extractedGroup))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
