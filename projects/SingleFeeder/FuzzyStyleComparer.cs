/*
 * An equality comparer for style dictionaries that hands both equality and hashing to
 * StyleComparer, always passing the same fixed table of caption style, picture style and picture
 * X-position type as the attributes to skip.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SingleFeeder
{
    class FuzzyStyleComparer : EqualityComparer<Dictionary<StyleAttribute, object>>
    {
        private static Dictionary<StyleAttribute, List<object>> stylesToSkip = new Dictionary<StyleAttribute, List<object>>()
        {
            { StyleAttribute.CaptionStyle, new List<object>() },
            { StyleAttribute.PictureStyle, new List<object>() },
            { StyleAttribute.PictureFormatXPosType, new List<object>() },
        };

        /// <summary>
        /// Exposes the table's keys so that HasFuzzyCompareAttribute can test whether a style
        /// carries any of them.
        /// </summary>
        public static StyleAttribute[] AttributesToSkip
        {
            get
            {
                return stylesToSkip.Keys.ToArray();
            }
        }

        public override bool Equals(Dictionary<StyleAttribute, object> x, Dictionary<StyleAttribute, object> y)
        {
            return StyleComparer.Equals(x, y, stylesToSkip);
        }

        public override int GetHashCode(Dictionary<StyleAttribute, object> obj)
        {
            return StyleComparer.GetHashCode(obj, stylesToSkip);
        }
    }
}
