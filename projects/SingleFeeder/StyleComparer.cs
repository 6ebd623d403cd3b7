namespace SingleFeeder
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;


    /// <summary>
    /// The style comparer.
    /// </summary>
    internal class StyleComparer : EqualityComparer<Dictionary<StyleAttribute, object>>
    {
        /// <summary>
        /// The equals.
        /// </summary>
        /// <param name="x">
        /// The x.
        /// </param>
        /// <param name="y">
        /// The y.
        /// </param>
        /// <param name="stylesToSkip">
        /// The styles to skip.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        internal static bool Equals(Dictionary<StyleAttribute, object> x, Dictionary<StyleAttribute, object> y, Dictionary<StyleAttribute, List<object>> stylesToSkip)
        {
            if (x == null && y == null)
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            // Sizes are compared without FormatStartIndex and FormatLength, so two dictionaries that differ only
            // in placement can still match.
            if (x.CountExceptPosition() != y.CountExceptPosition())
            {
                return false;
            }

            // Both directions of Except are checked so that the later indexer lookup in
            // CompareXToY always finds each key of x in y.
            if (x.KeysExceptPosition().Except(y.KeysExceptPosition()).Count() > 0)
            {
                return false;
            }

            if (y.KeysExceptPosition().Except(x.KeysExceptPosition()).Count() > 0)
            {
                return false;
            }

            // The key sets are known to be equal here, so CompareXToY runs with keyEqualityChecked
            // left at true and skips its own ContainsKey test.
            return CompareXToY(x, y, stylesToSkip);
        }

        /// <summary>
        /// The compare x to y.
        /// </summary>
        /// <param name="x">
        /// The x.
        /// </param>
        /// <param name="y">
        /// The y.
        /// </param>
        /// <param name="stylesToSkip">
        /// The styles to skip.
        /// </param>
        /// <param name="keyEqualityChecked">
        /// The key equality checked.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public static bool CompareXToY(
            Dictionary<StyleAttribute, object> x, 
            Dictionary<StyleAttribute, object> y, 
            Dictionary<StyleAttribute, List<object>> stylesToSkip, 
            bool keyEqualityChecked = true)
        {
            foreach (KeyValuePair<StyleAttribute, object> pair in x)
            {
                // FormatStartIndex and FormatLength are placement, not style, and are ignored; a key listed in
                // stylesToSkip is ignored too, for all values or only for the listed ones.
                if (pair.Key == StyleAttribute.FormatStartIndex || pair.Key == StyleAttribute.FormatLength || Skip(stylesToSkip, pair))
                {
                    continue;
                }

                // Only a caller that passes keyEqualityChecked as false gets this check; with
                // true, a key of x that is missing from y makes the indexer below throw.
                if (!keyEqualityChecked && !y.ContainsKey(pair.Key))
                {
                    return false;
                }

                // Values are compared with their own Equals, so a null value in x throws here.
                if (!pair.Value.Equals(y[pair.Key]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The skip.
        /// </summary>
        /// <param name="stylesToSkip">
        /// The styles to skip.
        /// </param>
        /// <param name="pair">
        /// The pair.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private static bool Skip(Dictionary<StyleAttribute, List<object>> stylesToSkip, KeyValuePair<StyleAttribute, object> pair)
        {
            if (stylesToSkip.ContainsKey(pair.Key))
            {
                // An empty list means every value of this attribute is skipped; a non-empty list
                // skips only the values it holds.
                if (stylesToSkip[pair.Key].Count == 0)
                {
                    return true;
                }

                return stylesToSkip[pair.Key].Contains(pair.Value);
            }

            return false;
        }

        /// <summary>
        /// The get hash code.
        /// </summary>
        /// <param name="obj">
        /// The obj.
        /// </param>
        /// <param name="stylesToSkip">
        /// The styles to skip.
        /// </param>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        internal static int GetHashCode(Dictionary<StyleAttribute, object> obj, Dictionary<StyleAttribute, List<object>> stylesToSkip)
        {
            var s = new StringBuilder();
            foreach (KeyValuePair<StyleAttribute, object> pair in obj.OrderBy(p => p.Key))
            {
                if (pair.Key == StyleAttribute.FormatStartIndex || pair.Key == StyleAttribute.FormatLength)
                {
                    continue;
                }

                // Any key found in stylesToSkip gives only its name to the hash, even when its
                // list would skip just some values, so dictionaries that Equals treats as equal
                // still hash the same.
                if (stylesToSkip.ContainsKey(pair.Key))
                {
                    s.AppendFormat("<{0}>", pair.Key);

                    continue;
                }

                // Example: a key Bold with value true adds "<Bold,True>"; pairs are visited in key
                // order, so equal sets built in different orders hash the same.
                s.AppendFormat("<{0},{1}>", pair.Key, pair.Value);
            }

            return s.ToString().GetHashCode();
        }

        /// <summary>
        /// The equals.
        /// </summary>
        /// <param name="x">
        /// The x.
        /// </param>
        /// <param name="y">
        /// The y.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public override bool Equals(Dictionary<StyleAttribute, object> x, Dictionary<StyleAttribute, object> y)
        {
            // An empty skip map means only FormatStartIndex and FormatLength are ignored.
            return Equals(x, y, new Dictionary<StyleAttribute, List<object>>());
        }

        /// <summary>
        /// The get hash code.
        /// </summary>
        /// <param name="obj">
        /// The obj.
        /// </param>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        public override int GetHashCode(Dictionary<StyleAttribute, object> obj)
        {
            return GetHashCode(obj, new Dictionary<StyleAttribute, List<object>>());
        }
    }
}
