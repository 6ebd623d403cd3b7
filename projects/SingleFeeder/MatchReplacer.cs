/*
 * Rebuilds a regex match's text with chosen capture groups swapped for the values in GroupValues,
 * which start as the captured text and can be changed by callers. Group offsets are stored
 * relative to the match start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SingleFeeder
{
    /// <summary>
    /// This class provides a variable-length-friendly Replace, no matter where the two strings are positioned in the original string.
    /// </summary>
    public class MatchReplacer
    {
        public Dictionary<int, string> GroupValues { get; set; }

        string completeMatch;
        List<int> lengths = new List<int>();
        List<int> indexes = new List<int>();
        List<int> groupIndexesSorted;

        public MatchReplacer(Match match, params int[] groupIndexes)
        {
            this.completeMatch = match.Value;
            this.groupIndexesSorted = new List<int>(groupIndexes);
            groupIndexesSorted.Sort();
            GroupValues = new Dictionary<int, string>();
            foreach (var i in groupIndexesSorted)
            {
                GroupValues.Add(i, match.Groups[i].Value);
                lengths.Add(match.Groups[i].Length);
                indexes.Add(match.Groups[i].Index - match.Index);
            }
        }

        public string Replaced
        {
            get
            {
                string toReturn = completeMatch;
                // Works from the highest group number down, so earlier offsets stay valid when
                // lengths change: for match "ab-cd" with group 1 "ab" at 0 and group 2 "cd" at 3,
                // values "x" and "yyy" give "ab-yyy" first, then "x-yyy".
                for (int i = groupIndexesSorted.Count - 1; i >= 0; i--)
                {
                    // Groups whose offset falls before the match start are skipped.
                    if (indexes[i] >= 0)
                    {
                        toReturn = toReturn.Remove(indexes[i], lengths[i]);
                        toReturn = toReturn.Insert(indexes[i], GroupValues[groupIndexesSorted[i]]);
                    }
                }

                return toReturn;
            }
        }
    }
}
