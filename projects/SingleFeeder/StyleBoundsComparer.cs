/*
 * Treats two span lists as equal when their style runs sit at the same positions with the same
 * lengths, whatever the styles are. Equals gets a run list from each side via GetStyles and
 * compares FormatStartIndex and FormatLength pairwise by index. GetHashCode builds a text key from
 * the same two attributes and hashes it, so lists with matching bounds land in the same bucket.
 */
namespace SingleFeeder
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;


    public class StyleBoundsComparer : IEqualityComparer<List<SFSpan>>
    {
        public bool Equals(List<SFSpan> spans, List<SFSpan> otherSpans)
        {
            bool combineSameStyles = true;
            bool includeAll = true;
            List<Dictionary<StyleAttribute, object>> thisStyleCollection = spans.GetStyles(combineSameStyles, includeAll);
            combineSameStyles = true;
            includeAll = true;
            List<Dictionary<StyleAttribute, object>> otherStyleCollection = otherSpans.GetStyles(combineSameStyles, includeAll);

            // Differing run counts fail at once; runs are then matched by their position in the
            // list, so their order matters.
            if (thisStyleCollection.Count != otherStyleCollection.Count) return false;
            for (int i = 0; i < thisStyleCollection.Count; i++)
            {
                // A missing FormatStartIndex or FormatLength becomes -1, so a run without the key equals another
                // run without it; the values are cast to int and must be ints.
                int thisStylePosition = thisStyleCollection[i].ContainsKey(StyleAttribute.FormatStartIndex)
                            ? (int)thisStyleCollection[i][StyleAttribute.FormatStartIndex]
                            : -1;
                int thisStyleLength = thisStyleCollection[i].ContainsKey(StyleAttribute.FormatLength)
                            ? (int)thisStyleCollection[i][StyleAttribute.FormatLength]
                            : -1;

                int otherStylePosition = otherStyleCollection[i].ContainsKey(StyleAttribute.FormatStartIndex)
                    ? (int)otherStyleCollection[i][StyleAttribute.FormatStartIndex]
                    : -1;
                int otherStyleLength = otherStyleCollection[i].ContainsKey(StyleAttribute.FormatLength)
                    ? (int)otherStyleCollection[i][StyleAttribute.FormatLength]
                    : -1;
                
                // Example: runs that both start at 0 but have lengths 5 and 6 differ, so the lists
                // are unequal.
                if ((thisStylePosition != otherStylePosition) ||
                    (thisStyleLength != otherStyleLength))
                {
                    return false;
                }
            }
            return true;
        }

        public int GetHashCode(List<SFSpan> spans)
        {
            var combineSameStyles = true;
            var includeAll = false;
            var styleCollection = spans.GetStyles(combineSameStyles, includeAll);
            StringBuilder byteCollection = new StringBuilder();
            foreach (var styleDict in styleCollection)
            {
                // The separator marks each run even if it has neither key, so the number of runs
                // still changes the text key.
                byteCollection.Append('|');
                // Only the two bound keys count, and they are sorted by key so insertion order
                // doesn't change the text.
                foreach (var styleItem in
                    styleDict.Where(p => p.Key == StyleAttribute.FormatStartIndex || p.Key == StyleAttribute.FormatLength).OrderBy(p => p.Key))
                {
                    byteCollection.AppendFormat("<{0},{1}>", styleItem.Key, styleItem.Value);
                }
            }

            var hashCode = byteCollection.ToString().GetHashCode();
            return hashCode;
        }
    }
}
