/*
 * Groups text spans that nearly match each other. Each span is wrapped with its lowercased
 * characters, its length and its count of whitespace runs. CompareAll feeds each pair with
 * distinct ids, where at least one side is not filtered out, to a comparer, and a comparer that
 * returns true also joins the two wrappers into a shared list. FuzzySpanComparer accepts a pair
 * only when lengths and space counts differ by less than 20% and the Damerau-Levenshtein distance,
 * checked with early exit, stays within min(30% of the longer length, 3). Its nested comparers
 * apply just one of the first two tests and fill separate lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace SingleFeeder {
    /// <summary>
    /// GetHashCode returns a constant, so any hashing consumer puts every wrapper in one bucket and
    /// falls back to Equals on each pair. Because Equals joins wrappers as a side effect, the
    /// resulting groups depend on which pairs get compared and in what order.
    /// </summary>
    class FuzzySpanComparer : IEqualityComparer<SpanComparisonWrapper> {

        private const double stringLengthDeltaMaxPercent = 0.2;

        private const double countSpacesDeltaMaxPercent = 0.2;

        private const double distanceMaxPercent = 0.3;
        private const int distanceMaxAbsolute = 3;

        /// <summary>
        /// This is the row spacing used for the longer string in CheckAgainstLevenshteinDistance;
        /// the shorter string's step is scaled from it.
        /// </summary>
        private const int checkInterval = 4; //необходимо обеспечить при выполнении алгоритма Левенштейна

        /// <summary>
        /// Once set by SetCancel, Equals of this class returns false without joining; the nested
        /// comparers never read it.
        /// </summary>
        private bool cancel;

        public LengthComparer LenComparer { get; private set; }
        
        public SpaceCountComparer SpaceCntComparer { get; private set; }

        public FuzzySpanComparer() {
            LenComparer = new LengthComparer(this);
            SpaceCntComparer = new SpaceCountComparer(this);
        }

        /// <summary>
        /// Renders rows as tab-separated values, each row ending in CRLF; a 2x2 identity gives
        /// "1\t0\t\r\n0\t1\t\r\n".
        /// </summary>
        public static string MatrixString(int[,] matrix) {
            var stringBuilder = new StringBuilder();

            for (int i = 0; i <= matrix.GetUpperBound(0); i++) {
                for (int j = 0; j <= matrix.GetUpperBound(1); j++) {
                    stringBuilder.AppendFormat("{0}\t", matrix[i, j]);
                }
                stringBuilder.Append("\r\n");
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Damerau-Levenshtein with early exit. Returns false as soon as every cell of a checkpoint
        /// row and the row before it exceeds maxAllowedDistance, so the full matrix is filled only
        /// for likely matches.
        /// </summary>
        public static bool CheckAgainstLevenshteinDistance(SpanComparisonWrapper w1, SpanComparisonWrapper w2, int maxAllowedDistance) {
            // Cell [i,j] is the distance between the first i chars of w1 and the first j of w2;
            // row and column 0 hold the cost of deleting or inserting a whole prefix.
            int[,] matrix = new int[w1.Len + 1, w2.Len + 1];

            int i, j, temp;

            int checkStep1, checkStep2;


            // The checkpoint steps follow the length ratio. With lengths 8 and 6, div2 = 2,
            // checkStep1 = 4 and checkStep2 = 3, so the checks fall at (4,3) and (8,6). When both
            // strings are empty, checkStep1 and checkStep2 both stay 4.
            if (w1.Len > w2.Len) {
                var div2 = (double)w1.Len / checkInterval;
                checkStep1 = checkInterval;
                checkStep2 = div2 > 0 ? (int) ((double)w2.Len / div2) : checkInterval;
            }
            else {
                var div1 = (double)w2.Len / checkInterval;
                checkStep2 = checkInterval;
                checkStep1 = div1 > 0 ? (int) ((double)w1.Len / div1) : checkInterval;
            }

            var next_check1 = checkStep1;
            var next_check2 = checkStep2;

            for (i = 0; i <= w1.Len; i++) {
                matrix[i, 0] = i;
            }

            for (j = 0; j <= w2.Len; j++) {
                matrix[0, j] = j;
            }

            for (i = 1; i <= w1.Len; i++) {
                for (j = 1; j <= w2.Len; j++) {
                    // CharArray is lowercased in the constructor, so case differences cost
                    // nothing.
                    if (w1.CharArray[i - 1] == w2.CharArray[j - 1]) {
                        temp = 0;
                    }
                    else {
                        temp = 1;
                    }

                    // This takes the cheapest of deletion, insertion and substitution, where
                    // substitution is free when the characters match.
                    matrix[i, j] = System.Math.Min(matrix[i - 1, j] + 1, System.Math.Min(matrix[i, j - 1] + 1, matrix[i - 1, j - 1] + temp));

                    // An adjacent swap costs one edit, so "ab" against "ba" scores 1 instead of 2.
                    if (i > 1 && j > 1 && w1.CharArray[i - 1] == w2.CharArray[j - 2] && w1.CharArray[i - 2] == w2.CharArray[j - 1]) {
                        matrix[i, j] = System.Math.Min(matrix[i, j], matrix[i - 2, j - 2] + temp);
                    }

                    // A check runs when row i is a checkpoint row and is complete. Every path passes
                    // through row i or row i - 1, and costs never decrease along a path.
                    if (i == next_check1 && j == w2.Len) {
                        var rowMin = int.MaxValue;
                        for (var c = 0; c <= w2.Len; c++) {
                            rowMin = System.Math.Min(rowMin, System.Math.Min(matrix[i, c], matrix[i - 1, c]));
                        }
                        if (rowMin > maxAllowedDistance) {
                            return false;
                        }
                        else {
                            next_check1 += checkStep1;
                            next_check2 += checkStep2;
                        }
                    }

                }
            }


            // This is reached only when no checkpoint row exceeded the limit, and the corner cell
            // holds the full distance.
            return matrix[w1.Len, w2.Len] <= maxAllowedDistance;
        }

        private bool LengthEquals(SpanComparisonWrapper x, SpanComparisonWrapper y) {
            var maxAbsLen = System.Math.Max(x.dLen, y.dLen);
            // dLen is a double, so this divides in floating point: lengths 10 and 9 give 0.1 and
            // pass, while 10 and 8 give 0.2 and fail. Two empty spans give 0/0 = NaN, which
            // compares false.
            var lenDelta = System.Math.Abs(x.dLen - y.dLen) / maxAbsLen;

            return lenDelta < stringLengthDeltaMaxPercent;
        }

        private bool SpaceCountEquals(SpanComparisonWrapper x, SpanComparisonWrapper y) {
            var maxAbsSpaceCnt = System.Math.Max(x.Spaces, y.Spaces);
            // When neither span has any whitespace, the delta is 0 and the test passes. Counts 5
            // and 4 give 0.2, which fails because the comparison is strict.
            var spaceCntDelta = maxAbsSpaceCnt > 0 ? System.Math.Abs(x.Spaces - y.Spaces) / maxAbsSpaceCnt : 0;

            return spaceCntDelta < countSpacesDeltaMaxPercent;
        }

        public bool Equals(SpanComparisonWrapper x, SpanComparisonWrapper y) {
            bool result = false;

            if (!cancel) {
                if (LengthEquals(x, y)) {
                    if (SpaceCountEquals(x, y)) {
                        // For lengths 7 and 6 the limit is (int)(7 * 0.3) = 2; from length 10
                        // upward it is capped at 3.
                        var maxAllowedDist = System.Math.Min((int)(System.Math.Max(x.dLen, y.dLen) * distanceMaxPercent), distanceMaxAbsolute);

                        // Spans shorter than 4 characters yield a limit of 0, so they never match
                        // here.
                        if (maxAllowedDist > 0) {
                            result = CheckAgainstLevenshteinDistance(x, y, maxAllowedDist);
                        }
                    }
                }
            }

            // Only accepted pairs are joined, and x becomes the one whose Partners list is
            // examined first.
            if (result) {
                x.JoinAsPartner(y);
            }

            return result;
        }

        public int GetHashCode(SpanComparisonWrapper obj) {
            return 0;
        }

        /// <summary>
        /// Cancellation is one-way; nothing in this class clears the flag.
        /// </summary>
        public void SetCancel() {
            cancel = true;
        }

        /// <summary>
        /// This comparer applies only the length test, records matches in LengthRelated and ignores
        /// cancel.
        /// </summary>
        public class LengthComparer : IEqualityComparer<SpanComparisonWrapper> {

            private FuzzySpanComparer parent;

            public LengthComparer(FuzzySpanComparer parent) {
                this.parent = parent;
            }

            public bool Equals(SpanComparisonWrapper x, SpanComparisonWrapper y) {
                if (parent.LengthEquals(x, y)) {
                    x.JoinAsLengthRelated(y);
                    return true;
                }

                return false;
            }

            public int GetHashCode(SpanComparisonWrapper obj) {
                return 0;
            }
        }

        /// <summary>
        /// This comparer applies only the space-count test and records matches in
        /// SpaceCountRelated.
        /// </summary>
        public class SpaceCountComparer : IEqualityComparer<SpanComparisonWrapper> {

            private FuzzySpanComparer parent;

            public SpaceCountComparer(FuzzySpanComparer parent) {
                this.parent = parent;
            }

            public bool Equals(SpanComparisonWrapper x, SpanComparisonWrapper y) {
                if (parent.SpaceCountEquals(x, y)) {
                    x.JoinAsSpaceCountRelated(y);
                    return true;
                }

                return false;
            }

            public int GetHashCode(SpanComparisonWrapper obj) {
                return 0;
            }
        }
    }

    class SpanComparisonWrapper {
        public List<SpanComparisonWrapper> Partners { get; private set; }
        public List<SpanComparisonWrapper> LengthRelated { get; private set; }
        public List<SpanComparisonWrapper> SpaceCountRelated { get; private set; }

        public string Span { get; private set; }
        public int SpanId { get; private set; }
        public char[] CharArray { get; private set; }
        public bool FilteredOut { get; set; }
        public double Spaces { get; private set; }
        public int Len { get; private set; }
        public double dLen { get; private set; }

        
        /// <summary>
        /// This counts runs of whitespace, so "a  b c" gives 2.
        /// </summary>
        static Regex regexSpace = new Regex(@"\s+", RegexOptions.Compiled);

        public SpanComparisonWrapper(int spanId, string span) {
            SpanId = spanId;
            Span = span;
            Partners = new List<SpanComparisonWrapper>();
            LengthRelated = new List<SpanComparisonWrapper>();
            SpaceCountRelated = new List<SpanComparisonWrapper>();
            CharArray = span.Select(c=>char.ToLower(c)).ToArray();
            Spaces = regexSpace.Matches(Span).Count;
            Len = span.Length;
            // dLen is a double copy of Len, which makes the ratio in LengthEquals non-integer.
            dLen = Len;

            // The first construction caches the PropertyInfo objects for the three lists that
            // JointTo reads through reflection; later constructions skip this step.
            if (myType == null) {
                myType = typeof(SpanComparisonWrapper);
                var props = myType.GetProperties();
                partnersProp = props.First(prop => prop.Name == "Partners");
                lengthRelatedProp = props.First(prop => prop.Name == "LengthRelated");
                spaceCountRelatedProp = props.First(prop => prop.Name == "SpaceCountRelated");
            }
        }

        public override string ToString() {
            return Span;
        }

        public void JoinAsLengthRelated(SpanComparisonWrapper y) {
            JointTo(y, lengthRelatedProp);
        }

        public void JoinAsSpaceCountRelated(SpanComparisonWrapper y) {
            JointTo(y, spaceCountRelatedProp);
        }

        public void JoinAsPartner(SpanComparisonWrapper y) {
            JointTo(y, partnersProp);
        }

        /// <summary>
        /// This merges groups so that one wrapper holds the members. If a.Partners is [b] and c is
        /// joined to a, a's list is non-empty while c's is empty, so c is appended to a, giving
        /// [b,c]. If d holding [e] is then joined to a, d takes a followed by b and c, giving
        /// [e,a,b,c], and a's list is cleared.
        /// </summary>
        private void JointTo(SpanComparisonWrapper y, PropertyInfo listProperty) {
            var thisList = (List<SpanComparisonWrapper>)listProperty.GetValue(this, null);
            var yList = (List<SpanComparisonWrapper>)listProperty.GetValue(y, null);

            if (yList.Count == 0) {
                thisList.Add(y);
            } else if (thisList.Count > 0) {
                thisList.Add(y);
                thisList.AddRange(yList);
                yList.Clear();
            } else {
                yList.Add(this);
            }
        }

        private KeyValuePair<int, string> GetIdSpanPair() { 
            return new KeyValuePair<int, string>(SpanId, Span); 
        }

        public IEnumerable<KeyValuePair<int, string>> GetAllIdSpanPairs() {
            // This starts from this span's (SpanId, Span) pair via GetList, then adds one pair per
            // Partners entry, so only the wrapper that holds a group reports all of its members.
            return this.GetIdSpanPair().GetList().Concat(Partners.Select(w => w.GetIdSpanPair()));
        }

        static PropertyInfo partnersProp;
        static PropertyInfo lengthRelatedProp;
        static PropertyInfo spaceCountRelatedProp;
        static Type myType;
    }

    static class FuzzySpanComparisonExtensions {
        /// <summary>
        /// Each unordered pair is visited once, with the larger SpanId as the key, and only pairs
        /// where at least one side is not filtered out are included. The comparer's results are
        /// discarded, so what this method produces is the joining done inside Equals.
        /// </summary>
        public static void CompareAll(this List<SpanComparisonWrapper> wrappers, IEqualityComparer<SpanComparisonWrapper> comparer) {
            // Count forces the lazy query to run, so Equals executes for every selected pair.
            var pairsCount = wrappers.SelectMany(x => 
                wrappers.Select(y => new KeyValuePair<SpanComparisonWrapper, SpanComparisonWrapper>(x, y))
                .Where(pair => pair.Key.SpanId > pair.Value.SpanId && (!pair.Key.FilteredOut || !pair.Value.FilteredOut))
            ).Select(pair => comparer.Equals(pair.Key, pair.Value)).Count();
        }

        /// <summary>
        /// The ids come back ordered, so (5,2) and (2,5) both give (2,5).
        /// </summary>
        private static KeyValuePair<int, int> GetIdPair(int x, int y) {
            return new KeyValuePair<int, int>(System.Math.Min(x, y), System.Math.Max(x, y));
        }
    }
}
