using System;
using System.Collections.Generic;
using System.Linq;

namespace SingleFeeder
{
    /// <summary>
    /// Container for a list of styles which each produce the same combined complex style.
    /// 
    /// It will be used for producing output in advance without matching complex elements first.
    /// </summary>
    public class SFSpanStyleGroup
    {
        /// <summary>
        /// Static and settable, so it must be assigned before Equals or TryAdd is used, and it is
        /// shared by every group.
        /// </summary>
        internal static SimplifierStyleComparer Comparer { get; set; }
        /// <summary>
        /// Reference style for group equality; only the first style added counts.
        /// </summary>
        private SFSpanStyleWrapper firstStyle;
        #region LengthComparer
        /// <summary>
        /// Standard comparer for sorting SFSpanStyleGroup elements by total length.
        /// </summary>
        public class LengthComparer : IComparer<SFSpanStyleGroup>
        {
            public int Compare(SFSpanStyleGroup x, SFSpanStyleGroup y)
            {
                // Throws on null arguments; sorting is ascending by total length.
                return x.TotalLength.CompareTo(y.TotalLength);
            }
        }
        #endregion
        #region Properties
        /// <summary>
        /// list of Styles in current simplification group.
        /// </summary>
        public List<SFSpanStyleWrapper> Styles { get; private set; }

        /// <summary>
        /// Number of elements in groups
        /// </summary>
        public int TotalCountInList { get; set; }
        /// <summary>
        /// Index of group in list of groups.
        /// </summary>
        public int IndexInList { get; set; }
        public int TotalLength
        {
            get
            {
                // Recomputed on every call by summing each wrapper's style length.
                return Styles.Sum(style => style.GetLength());
            }
        }
        /// <summary>
        /// Returns true if any of the styles in the group contains an XRef (Have not considered XrefFormat here, but I think we don't need that, as this belongs to xrefs only IMHO.
        /// </summary>
        public bool HasXRefs
        {
            get
            {
                return Styles.Exists(wrapper => wrapper.ComplexStyle.ContainsKey(StyleAttribute.XrefHash));
            }
        }
        /// <summary>
        /// Returns true if any of the styles in the group contains markers (move ids).
        /// </summary>
        public bool HasMarkers
        {
            get
            {
                return Styles.Exists(wrapper => wrapper.ComplexStyle.ContainsKey(StyleAttribute.MoveIds));
            }
        }
        /// <summary>
        /// Returns true if the simple styles of any of the list match hidden text, comments, change tracking or outline level tags.
        /// Used to decide whether or not the space replacements can be used in groups. Spaces are never replaced around Simple spans keeping any of these styles.
        /// </summary>
        public bool HasStylesToKeepInSimpleSpans
        {
            get
            {
                return Styles.Exists(wrapper => wrapper.HasStylesToKeepInSimpleSpans);
            }
        }
        public bool IsSpaceOnly
        {
            get
            {
                if (!_isSpaceOnly.HasValue)
                {
                    int spaceOnlyCount = Styles.Count(style => style.IsSpaceOnly);
                    // An empty group is not space-only. The value is cached, so styles added after
                    // the first read do not change it.
                    _isSpaceOnly = spaceOnlyCount > 0 && spaceOnlyCount == Styles.Count;
                }
                return _isSpaceOnly.Value;
            }
        }
        private bool? _isSpaceOnly;
        #endregion
        #region Constructors
        public SFSpanStyleGroup()
        {
            Styles = new List<SFSpanStyleWrapper>();
        }
        public SFSpanStyleGroup(SFSpanStyleWrapper style) : this()
        {
            AddStyle(style);
            // A group built from a single style counts as the only group in its list.
            TotalCountInList = 1;
        }
        #endregion
        /// <summary>
        /// Adds a new style to the target group in question.
        /// </summary>
        public void AddStyle(SFSpanStyleWrapper style)
        {
            Styles.Add(style);
            style.Group = this;
            if (firstStyle == null)
            {
                firstStyle = style;
            }
        }

        /// <summary>
        /// Neither firstStyle nor the space-only cache is updated. An empty group that is merged
        /// into therefore keeps a null reference style, and Equals would throw.
        /// </summary>
        public void AddStyles(SFSpanStyleGroup otherGroup)
        {
            Styles.AddRange(otherGroup.Styles);
            otherGroup.Styles.ForEach(style => style.Group = this);
        }

        /// <summary>
        /// Adds the style to the group only if it equals the styles of the other current style group.
        /// </summary>
        public bool TryAdd(SFSpanStyleWrapper style)
        {
            // Throws on an empty group, because firstStyle is still null.
            if (Equals(style))
            {
                AddStyle(style);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Here the comparison works only on the complex styles.
        /// </summary>
        public bool Equals(SFSpanStyleWrapper style)
        {
            return Comparer.Equals(style.ComplexStyle, firstStyle.ComplexStyle);
        }
        /// <summary>
        /// Here the comparison works on different styles.
        /// </summary>
        public bool Equals(Dictionary<StyleAttribute, object> style)
        {
            return Comparer.Equals(style, firstStyle.ComplexStyle);
        }

        internal void ApplySimpleStyle(Dictionary<StyleAttribute, object> simpleStyle)
        {
            foreach (SFSpanStyleWrapper wrapper in Styles)
            {
                wrapper.ApplySimpleStyle(simpleStyle);
                //Add styles to wrapper
                wrapper.SimpleSpan.AddStyles(simpleStyle, true);
            }
        }
        /// <summary>
        /// Fill a list of groups with an empty group for each of the groups existing in the source. 
        /// The groups will be initialized very early, will look for the same combination of complex styles in the complex spans and add the respective simple styles to the complex span.
        /// Eventually, space replacements can be executed. 
        /// </summary>
        internal static List<SFSpanStyleGroup> NewListOfEmptyGroups(int groupCount)
        {
            List<SFSpanStyleGroup> result = new List<SFSpanStyleGroup>();
            //we don't fill the source/sourceEditable group, these will be filled in the restore function. (will all be one group, because the complex styles are updated there.
            for (int i = 0; i < groupCount; i++)
            {
                // The groups start empty, so firstStyle is null until AddStyle is called; Equals
                // must not be used before that.
                SFSpanStyleGroup newGroup = new SFSpanStyleGroup()
                {
                    IndexInList = i,
                    TotalCountInList = groupCount
                };
                result.Add(newGroup);
            }
            return result;
        }

        internal SFSpanStyleGroup GetDeepCopy()
        {
            SFSpanStyleGroup result = new SFSpanStyleGroup()
            {
                 IndexInList = IndexInList,
                TotalCountInList = TotalCountInList 
            };
            SFSpanStyleWrapper wrapperCopy;
            foreach (SFSpanStyleWrapper wrapper in Styles)
            {
                wrapperCopy = wrapper.GetDeepCopy(result);
                result.Styles.Add(wrapperCopy);
                // Keeps the copy's reference style as the copy of the original first style, so
                // equality checks behave the same on the copy.
                if (wrapper == firstStyle)
                {
                    result.firstStyle = wrapperCopy;
                }
            }
            return result;
        }
    }
}
