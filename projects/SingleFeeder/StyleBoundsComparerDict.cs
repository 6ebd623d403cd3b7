/*
 * Compares int-keyed span lists by the list alone through one shared StyleBoundsComparer; the int
 * key plays no part in equality or hashing.
 */
using System;
using System.Collections.Generic;


namespace SingleFeeder
{
    public class StyleBoundsComparerDict : IEqualityComparer<KeyValuePair<int, List<SFSpan>>>
    {
        private StyleBoundsComparer comparer = new StyleBoundsComparer();

        public bool Equals(KeyValuePair<int, List<SFSpan>> x, KeyValuePair<int, List<SFSpan>> y)
        {
            return comparer.Equals(x.Value, y.Value);
        }

        public int GetHashCode(KeyValuePair<int, List<SFSpan>> obj)
        {
            return comparer.GetHashCode(obj.Value);
        }
    }
}
