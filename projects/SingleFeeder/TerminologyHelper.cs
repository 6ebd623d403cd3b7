/*
 * Loads source-to-target term pairs from the database once per instance and finds which of those
 * terms occur as whole words in a text. A case-insensitive substring test first narrows the keys.
 * One regular expression over just those keys then confirms word boundaries, and each hit is
 * mapped back to its key and translation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Shared = SharedControls;

namespace SingleFeeder
{
	public class TerminologyHelper
	{
		private Dictionary<string, string> terminology;
		/// <summary>
		/// The lookarounds demand a non-word character on each side of a term without consuming it,
		/// so neighbouring terms that share one space, as in "data data", both match.
		/// </summary>
		private static string regexFormat = @"(?<=\W)({0})(?=\W)";
		private static TerminologyComparer comparer = new TerminologyComparer();

		public TerminologyHelper(string sourceLangShort, string targetLangShort, List<int> categoryIds)
		{
            IDatabaseCommands dbmanager = SF_Resolver.Resolve<IDatabaseCommands>();
			terminology = dbmanager.GetTerminologyPairs(sourceLangShort, targetLangShort, categoryIds);
		}

		/// <summary>
		/// Sorts longer strings first: comparing "data" with "database" gives 4.CompareTo(8) = -1,
		/// negated to 1, so "database" comes first.
		/// </summary>
		private class TerminologyComparer : IComparer<string>
		{
			public int Compare(string x, string y)
			{
				return x.Length.CompareTo(y.Length) * -1;
			}
		}

		/// <summary>
		/// Finds all saved terminologies in the given text. Found terminologies are sorted from longest to shortest text.
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public Dictionary<string, string> GetTerminologyFoundInText(string text)
		{
			var result = new Dictionary<string, string>();
			string lowerText = text.ToLower();
			var foundKeys = terminology.Keys.Where(term => lowerText.Contains(term.ToLower())).ToList();
			if (foundKeys.Count() > 0)
			{
				Regex regex = CreateRegexForTerms(foundKeys);
				string textWithLPadding = ' ' + text + ' '; //WORKAROUND for match at start of string
				// Because the lookarounds are zero-width, group 0 and group 1 hold the same text,
				// and the last successful group is the captured term.
				foreach (string foundTerm in
					from Match match in regex.Matches(textWithLPadding)
					let lastGroup = match.Groups.OfType<Group>().LastOrDefault(g => g.Success)
					where lastGroup != null && lastGroup.Success select lastGroup.Value)
				{
					AddFoundTerminology(foundTerm, ref result);
				}
			}
			return result;
		}

		private static Regex CreateRegexForTerms(IEnumerable<string> terms)
		{
			var escapedTerms = terms.Select(term => Regex.Escape(term)).ToList();
			// Trying the longest alternative first means that with the keys "data" and "data
			// base", the text "data base" yields the longer term rather than stopping at "data".
			escapedTerms.Sort(comparer);
			var regex = new Regex(String.Format(regexFormat, String.Join("|", escapedTerms)), RegexOptions.IgnoreCase);
			return regex;
		}

		/// <summary>
		/// A match keeps the casing of the text, so when it is not exactly a key, the first key
		/// equal to it ignoring case is used; a term found more than once is added only once.
		/// </summary>
		private void AddFoundTerminology(string term, ref Dictionary<string, string> dictionary)
		{
			if (terminology.ContainsKey(term))
			{
				if (!dictionary.ContainsKey(term))
					dictionary.Add(term, terminology[term]);
			}
			else
			{
				string lowerTerm = term.ToLower();
				KeyValuePair<string, string> pair = terminology.First(p => p.Key.ToLower() == lowerTerm);
				if (!dictionary.ContainsKey(pair.Key))
					dictionary.Add(pair.Key, pair.Value);
			}
		}

		/// <summary>
		/// Writes one "key" =&gt; "value" line per pair, joined with CRLF; an empty dictionary
		/// gives an empty string.
		/// </summary>
		public static string TerminologyToString(Dictionary<string, string> terminology)
		{
			return String.Join("\r\n", terminology.Select(pair => String.Format("\"{0}\" => \"{1}\"", pair.Key, pair.Value)).ToArray());
		}
	}
}
