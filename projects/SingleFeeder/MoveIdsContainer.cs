/*
 * Holds two ordered lists of integer ids, a left side and a right side, and converts them to and
 * from a text form. In that form ids are joined by underscores, and a single empty token separates
 * left from right. The string constructor parses that form and ToString writes it back, so
 * "3_4__7" yields left [3,4] and right [7] and turns back into "3_4__7". The other members add,
 * remove, merge, shift and bound the ids in place, and the static helpers gather and sort values
 * from lists of SFSpan.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SingleFeeder
{
    public class MoveIdsContainer
    {
        List<int> idsLeft;
        List<int> idsRight;

        /// <summary>
        /// IdsLeft and IdsRight return copies, so changing the returned list leaves the container
        /// untouched.
        /// </summary>
        public List<int> IdsLeft
        {
            get { return new List<int>(idsLeft); }
        }

        public List<int> IdsRight
        {
            get { return new List<int>(idsRight); }
        }

        /// <summary>
        /// Union drops duplicates both within and across the sides and lists left ids first; left
        /// [3,3] with right [3,5] gives [3,5].
        /// </summary>
        public List<int> AllIds
        {
            get { return idsLeft.Union(idsRight).ToList(); }
        }

        /// <summary>
        /// Null or empty input gives an empty container. Chaining to this() creates both lists
        /// first, so a branch below that fills only one side leaves the other empty rather than
        /// null.
        /// </summary>
        public MoveIdsContainer(string idString)
            : this()
        {
            if (string.IsNullOrEmpty(idString))
            {
                idsLeft = new List<int>();
                idsRight = new List<int>();
            }
            else
            {
                List<string> split = idString.Split('_').ToList();
                // The text is accepted only with at most one empty token and with every non-empty
                // token matching SFConstants.regexDigits. "3__4__5" has two empty tokens and
                // throws FormatException.
                if (split.Count(id => string.IsNullOrEmpty(id)) <= 1 && split.Count(id => IsNotValidToken(id)) == 0)
                {
                    // The position of the empty token decides the sides: -1 means no separator, 0
                    // means a leading one, and the last index means a trailing one.
                    int emptyTokenIndex = split.IndexOf(string.Empty);
                    int n = split.Count;
                    if (split.Count(id => !string.IsNullOrEmpty(id)) > 0)
                    {
                        if (emptyTokenIndex == 0)
                        {
                            // With a leading separator, "_5_6" splits into ["","5","6"] and every
                            // id goes to the right.
                            idsRight = ParseNonEmptyIds(split);
                        }
                        else if (emptyTokenIndex > 0 && emptyTokenIndex < n - 1)
                        {
                            // With the separator in the middle, "3_4__7" has its empty token at
                            // index 2 of 4, so indexes 0 and 1 go left and index 3 goes right.
                            idsLeft = split.GetRange(0, emptyTokenIndex).Select(id => int.Parse(id)).ToList();
                            idsRight = split.GetRange(emptyTokenIndex + 1, n - (emptyTokenIndex + 1)).Select(id => int.Parse(id)).ToList();
                        }
                        else
                        {
                            // With no separator ("3_4") or a trailing one ("3_4_"), every id goes
                            // to the left.
                            idsLeft = ParseNonEmptyIds(split);
                        }
                    }
                }
                else
                {
                    throw new FormatException(string.Format(XamlInterfaceResources.MoveIdsContainer_ExInvalidIDs_Format, idString));
                }
            }
        }

        private static List<int> ParseNonEmptyIds(List<string> split)
        {
            return split.Where(id => !string.IsNullOrEmpty(id)).Select(id => int.Parse(id)).ToList();
        }

        /// <summary>
        /// This is true only for a non-empty token that fails the digit pattern; empty tokens are
        /// counted separately as separators.
        /// </summary>
        private bool IsNotValidToken(string id)
        {
            var match = SFConstants.regexDigits.Match(id);
            return !string.IsNullOrEmpty(id) && !match.Success;
        }

        public MoveIdsContainer()
        {
            idsLeft = new List<int>();
            idsRight = new List<int>();
        }

        public void AddIdLeft(int id)
        {
            idsLeft.Add(id);
        }

        public void AddIdRight(int id)
        {
            idsRight.Add(id);
        }

        /// <summary>
        /// Each Remove call deletes one occurrence, so the loop repeats until every copy of id is
        /// gone; RemoveIdRight does the same on the right.
        /// </summary>
        public void RemoveIdLeft(int id)
        {
            while (idsLeft.Remove(id)) ;
        }
        
        public void RemoveIdRight(int id)
        {
            while (idsRight.Remove(id)) ;
        }

        /// <summary>
        /// Parsing happens first, so malformed text throws before anything is added.
        /// </summary>
        public void AddIdString(string idString)
        {
            MoveIdsContainer toAdd = new MoveIdsContainer(idString);
            AddIds(toAdd);
        }

        /// <summary>
        /// Ids are appended without removing duplicates.
        /// </summary>
        public void AddIds(MoveIdsContainer otherContainer)
        {
            idsRight.AddRange(otherContainer.idsRight);
            idsLeft.AddRange(otherContainer.idsLeft);
        }

        public override string ToString()
        {
            const string seperator = "_";
            // The tokens are the left ids, one empty token, then the right ids, so the sides show
            // a double underscore between them. TrimEnd drops trailing underscores, so left [3]
            // with no right ids gives "3", and an empty container gives "".
            IEnumerable<string> tokens = idsLeft.Select(id => id.ToString()).Concat(new string[]{string.Empty}).Concat(idsRight.Select(id => id.ToString()));
            return string.Join(seperator, tokens.ToArray()).TrimEnd(new char[]{ '_' });
        }

        public bool IsEmpty()
        {
            return idsLeft.Count == 0 && idsRight.Count == 0;
        }

        public int Min
        {
            get
            {
                // An empty side counts as int.MaxValue, so an empty container returns
                // int.MaxValue.
                return Math.Min(idsLeft.Count == 0 ? int.MaxValue : idsLeft.Min(), idsRight.Count == 0 ? int.MaxValue : idsRight.Min());
            }
        }

        public int Max
        {
            get
            {
                // An empty side counts as -1, so an empty container returns -1.
                return Math.Max(idsLeft.Count == 0 ? -1 : idsLeft.Max(), idsRight.Count == 0 ? -1 : idsRight.Max());
            }
        }

        /// <summary>
        /// Every id on both sides is shifted in place, and the method returns this same instance
        /// rather than a copy. Left [3] and right [7] with value 10 become [13] and [17].
        /// </summary>
        public MoveIdsContainer AddValueToIds(int value)
        {
            for (int i = 0; i < this.idsLeft.Count; i++)
            {
                var list = this.idsLeft;
                list[i] = list[i] + value;
            }
            for (int i = 0; i < this.idsRight.Count; i++)
            {
                var list = this.idsRight;
                list[i] = list[i] + value;
            }
            return this;
        }

        /// <summary>
        /// Joining markers from spans in list and return them as a sorted list.
        /// </summary>
        /// <param name="spans"></param>
        /// <returns>List of sorted marker ids</returns>
        public static IEnumerable<int> JoinAndSortMarkers(List<SFSpan> spans)
        {
            // Spans with empty MarkerIds are skipped. Each span's ids are deduplicated, but equal
            // ids from different spans stay. The query is lazy, so malformed MarkerIds throw only
            // when the result is enumerated.
            return spans.Where(s => !string.IsNullOrEmpty(s.MarkerIds)).SelectMany(s => new MoveIdsContainer(s.MarkerIds).AllIds).OrderBy(n => n);
        }

        /// <summary>
        /// Joining xrefs from spans in list and return them as a sorted list.
        /// </summary>
        /// <param name="spans"></param>
        /// <returns>List of sorted xrefIds</returns>
        public static IEnumerable<int> JoinAndSortXRefIds(List<SFSpan> spans)
        {
            // Only spans with a positive XRefId count, and the query runs lazily.
            return spans.Where(s => s.XRefId > 0).Select(s => s.XRefId).OrderBy(n => n);
        }

        /// <summary>
        /// Joining text from spans in list and return them as a sorted list.
        /// </summary>
        /// <param name="spans"></param>
        /// <returns>List of sorted spantexts</returns>
        public static IEnumerable<string> JoinAndSortXRefNames(List<SFSpan> spans)
        {
            // The filter is the same as in JoinAndSortXRefIds, but the texts are sorted on their
            // own, so the i-th name need not belong to the i-th id.
            return spans.Where(s => s.XRefId > 0).Select(s => s.Text).OrderBy(t => t);
        }

    }
}
