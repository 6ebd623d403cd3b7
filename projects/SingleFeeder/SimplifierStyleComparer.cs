/*
 * An equality comparer for style dictionaries whose skip table is given at construction. Two nulls
 * are equal and a single null is not; otherwise StyleComparer.CompareXToY must accept both x
 * against y and y against x.
 */
using System.Collections.Generic;

namespace SingleFeeder
{
    class SimplifierStyleComparer : EqualityComparer<Dictionary<StyleAttribute, object>>
    {
        Dictionary<StyleAttribute, List<object>> stylesToSkip;

        public SimplifierStyleComparer(Dictionary<StyleAttribute, List<object>> stylesToSkip)
        {
            this.stylesToSkip = stylesToSkip;
        }

        public override bool Equals(Dictionary<StyleAttribute, object> x, Dictionary<StyleAttribute, object> y)
        {
            if (x == null && y == null)
                return true;
            else if (x == null || y == null)
                return false;
            bool swap = false;
            return StyleComparer.CompareXToY(x, y, stylesToSkip, swap) && 
                   StyleComparer.CompareXToY(y, x, stylesToSkip, swap);
        }

        public override int GetHashCode(Dictionary<StyleAttribute, object> obj)
        {
            // A constant hash puts every dictionary in one bucket, so sets and LINQ set operators
            // decide entirely through Equals.
            return 0;
        }
    }
}
