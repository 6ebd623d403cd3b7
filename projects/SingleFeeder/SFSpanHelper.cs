using System;
using System.Collections.Generic;
using System.Linq;

namespace SingleFeeder
{
    /// <summary>
    /// Class to execute functions on SFSpan.
    /// </summary>
    public class SFSpanHelper
    {
        /// <summary>
        /// Style per span, filled once per sentence by DetectUniformStyle; Add throws if a span
        /// already belongs to a sentence cached earlier.
        /// </summary>
        private Dictionary<SFSpan, Dictionary<StyleAttribute, object>> styleCache = new Dictionary<SFSpan, Dictionary<StyleAttribute, object>>();
        /// <summary>
        /// Keyed by list reference, not content: two equal lists are cached separately, and a list
        /// changed after caching keeps its old entry.
        /// </summary>
        private Dictionary<List<SFSpan>, HashSet<StyleAttribute>> uniformStyleAttributes = new Dictionary<List<SFSpan>, HashSet<StyleAttribute>>();

        /// <summary>
        /// Transfers the uniform style of the source sentence to the target sentence.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="target">The target.</param>
        /// <param name="withCommentIds">if set to <c>true</c> the uniform comment ids are also considered.</param>
        public void CopyUniformStyle(List<SFSpan> source, List<SFSpan> target, bool withCommentIds)
        {
            if (source.Count > 0 && target.Count > 0)
            {
                SFSpan sourceSpan1 = source[0];
                // Uniform attributes must stay in the cache here, because the uniform values are
                // read from the first span's cached style just below.
                CacheStyle(source, true); //Uniform style have to be cached

                // Both source and target are checked above to be non-empty.
                SFSpan targetSpan1 = target[0];
                CacheStyle(target, true);

                // Because uniform attributes have one value on every span, the first span's values
                // stand for the whole sentence.
                var uniformStyleSource = styleCache[sourceSpan1].Where(pair => uniformStyleAttributes[source].Contains(pair.Key)).ToDictionary(pair => pair.Key, pair => pair.Value);
                var targetUniformStyle = styleCache[targetSpan1].Where(pair => uniformStyleAttributes[target].Contains(pair.Key)).ToDictionary(pair => pair.Key, pair => pair.Value);
                // Target uniform attributes that the source lacks or holds with a different value;
                // they are stripped so the source style can replace them.
                var styleAttributesToRemoveFromProposal = targetUniformStyle.Where(pair => !uniformStyleSource.ContainsKey(pair.Key) || !StyleValueEquals(uniformStyleSource[pair.Key], pair.Value)).Select(pair => pair.Key).ToList();
                var nonUniformStyleAttributesToRemoveFromProposal = targetUniformStyle.Where(pair => styleAttributesToRemoveFromProposal.Contains(pair.Key)).ToDictionary(pair => pair.Key, pair => pair.Value);
                if(!withCommentIds)
                {
                    // Without comment ids only formatting is copied, and the target keeps its own
                    // comment.
                    uniformStyleSource.Remove(StyleAttribute.OwnCommentId);
                    nonUniformStyleAttributesToRemoveFromProposal.Remove(StyleAttribute.OwnCommentId);
                }

                // The first span gets false; every later span gets true.
                bool exceptMarker = false;
                foreach (SFSpan targetSpan2 in target)
                {
                    targetSpan2.RemoveStyles(nonUniformStyleAttributesToRemoveFromProposal, exceptMarker);
                    targetSpan2.AddStyles(uniformStyleSource, exceptMarker);
                    exceptMarker = true;
                }
            }
        }

        /// <summary>
        /// Determines whether the specified sentence exists in the list except for the uniform style. This way all sentences are possible that have the same text and same formatting except the uniform styling and own comments.
        /// </summary>
        /// <param name="sentence">The sentence.</param>
        /// <param name="searchInList">The list to search in.</param>
        /// <returns>
        ///   <c>true</c> if the specified sentence exists in the list; otherwise, <c>false</c>.
        /// </returns>
        public bool SentenceExistsExceptUniformStyle(List<SFSpan> sentence, List<List<SFSpan>> searchInList)
        {
            CacheStyle(sentence);
            foreach (var searchSentence in searchInList)
            {
                CacheStyle(searchSentence);
                if (SentencesEqualExceptUniformStyle(sentence, searchSentence, true))
                {
                    return true; //at least one sentence consists the specified sentence with the exception of uniform styling and comments
                }
            }
            return false;
        }

        /// <summary>
        /// Determines whether the specified sentence exists in the list except for the uniform style. This way all sentences are possible that have the same text and same formatting except the uniform styling and own comments.
        /// </summary>
        /// <param name="sentence">The sentence.</param>
        /// <param name="searchInDictionary">The dictionary to search in in.</param>
        /// <returns>
        ///   <c>true</c> if the specified sentence exists in the list; otherwise, <c>false</c>.
        /// </returns>
        public bool SentenceExistsExceptUniformStyle(List<SFSpan> sentence, Dictionary<int, List<SFSpan>> searchInDictionary)
        {
            return SentenceExistsExceptUniformStyle(sentence, searchInDictionary.Select(pair => pair.Value).ToList());
        }

        /// <summary>
        /// Determines whether the specified sentence1 and sentence2 are equal except that they may differ in their uniform styling and comments.
        /// </summary>
        /// <param name="sentence1">The sentence1.</param>
        /// <param name="sentence2">The sentence2.</param>
        /// <returns>
        ///   <c>true</c> if [the specified sentence1] is equal to [the specified sentence2]; otherwise, <c>false</c>.
        /// </returns>
        public bool SentencesEqualExceptUniformStyle(List<SFSpan> sentence1, List<SFSpan> sentence2)
        {
            CacheStyle(sentence1);
            CacheStyle(sentence2);
            return SentencesEqualExceptUniformStyle(sentence1, sentence2, true);
        }

        private bool SentencesEqualExceptUniformStyle(List<SFSpan> sentence, List<SFSpan> sentenceInList, bool isPrivate)
        {
            // Same span count and same text are checked before comparing style span by span; both
            // sentences must already be cached.
            if (sentence.Count == sentenceInList.Count && SFSpanListExtensions.GetText(sentence) == SFSpanListExtensions.GetText(sentenceInList))
            {
                for (int wordId = 0; wordId < sentence.Count; wordId++)
                {
                    if (!StyleEquals(styleCache[sentence[wordId]], styleCache[sentenceInList[wordId]]))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs once per list reference; later calls do nothing, so the keepUniformStyleInCache of
        /// the first call decides the cache contents for good.
        /// </summary>
        private void CacheStyle(List<SFSpan> sentence, bool keepUniformStyleInCache = false)
        {
            if (!uniformStyleAttributes.ContainsKey(sentence))
            {
                uniformStyleAttributes.Add(sentence, new HashSet<StyleAttribute>());
                DetectUniformStyle(sentence);
                // Comparison calls strip uniform attributes so that sentences differing only in
                // uniform styling compare equal.
                if (!keepUniformStyleInCache)
                {
                    RemoveUniformStyleFromCache(sentence);
                }
            }
        }

        /// <summary>
        /// Detects the uniform style of the specified sentence.
        /// </summary>
        /// <param name="sentence">The sentence.</param>
        private void DetectUniformStyle(List<SFSpan> sentence)
        {
            bool firstIteration = true;
            Dictionary<StyleAttribute, object> firstStyle = null;
            // Assumed to return one style per span in the same order, since it is indexed by
            // spanId.
            List<Dictionary<StyleAttribute, object>> sentenceStyles = sentence.GetStyles(true, true);
            for (int spanId = 0; spanId < sentence.Count; spanId++)
            {
                SFSpan span = sentence[spanId];
                Dictionary<StyleAttribute, object> style = sentenceStyles[spanId];
                styleCache.Add(span, style);
                // The first span's attributes are the candidates; later spans can only remove
                // them. A one-span sentence keeps all its attributes as uniform.
                if (firstIteration) //uniform style may be stored on first iteration
                {
                    firstStyle = style;
                    foreach (StyleAttribute styleAttribute in style.Keys)
                    {
                        StyleAttribute styleType = styleAttribute;
                        // DisplayType and MD_Status are never treated as uniform, so they stay in
                        // the cache and still count in comparisons.
                        if (styleType != StyleAttribute.DisplayType && styleType != StyleAttribute.MD_Status)
                        {
                            uniformStyleAttributes[sentence].Add(styleType);
                        }
                    }
                    firstIteration = false;
                    continue;
                }
                //next iterations have to remove different style attributes that are not uniform
                foreach (StyleAttribute styleAttribute in uniformStyleAttributes[sentence].ToList())
                {
                    StyleAttribute styleType = styleAttribute;
                    // A CommentId is uniform only if it sits on the first span alone; any later
                    // span carrying one disqualifies it, whatever its value.
                    if (styleType == StyleAttribute.CommentId)
                    {
                        //think other way around: a CommentId on a following span is not uniform
                        if (style.ContainsKey(styleType))
                        {
                            uniformStyleAttributes[sentence].Remove(styleType);
                        }
                        continue;
                    }
                    if (!style.ContainsKey(styleType) || !StyleAttributeValueEquals(firstStyle, style, styleType))
                    {
                        uniformStyleAttributes[sentence].Remove(styleType);
                    }
                }
            }
        }

        /// <summary>
        /// Equal only when both hold the same attribute set and every value matches.
        /// </summary>
        private bool StyleEquals(Dictionary<StyleAttribute, object> style1, Dictionary<StyleAttribute, object> style2)
        {
            if (StyleAttributesEqual(style1, style2))
            {
                foreach (StyleAttribute styleAttribute in style1.Keys)
                {
                    if (!StyleAttributeValueEquals(style1, style2, styleAttribute))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        private bool StyleAttributesEqual(Dictionary<StyleAttribute, object> style1, Dictionary<StyleAttribute, object> style2)
        {
            return SharedExtensions.ValuesEqual(style1.Keys, style2.Keys);
        }

        private static bool StyleAttributeValueEquals(Dictionary<StyleAttribute, object> style1, Dictionary<StyleAttribute, object> style2, StyleAttribute attribute)
        {
            return StyleValueEquals(style1[attribute], style2[attribute]);
        }

        /// <summary>
        /// Two nulls count as equal; one null never does. Otherwise the value's own Equals decides.
        /// </summary>
        private static bool StyleValueEquals(object value1, object value2)
        {
            if (value1 == null && value2 == null)
            {
                return true;
            }
            if (value1 == null || value2 == null)
            {
                return false;
            }
            return value2.Equals(value1);
        }

        private void RemoveUniformStyleFromCache(List<SFSpan> sentence)
        {
            HashSet<StyleAttribute> uniformStyle = uniformStyleAttributes[sentence];
            // Removes uniform attributes from the shared style dictionaries, so the cached style
            // no longer matches the full span style.
            if (uniformStyle.Count > 0)
            {
                foreach (SFSpan span in sentence)
                {
                    Dictionary<StyleAttribute, object> style = styleCache[span];
                    foreach (StyleAttribute styleType in uniformStyle)
                    {
                        style.Remove(styleType);
                    }
                }
            }
        }
    }
}
