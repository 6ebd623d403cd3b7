/*
 * Sorts search results by their SearchText. A null result, or a result with a null SearchText,
 * sorts before all others. When the comparer's search text is not empty, results whose text is a
 * prefix of it come first. Ties fall back to culture-sensitive string comparison.
 */
namespace SingleFeeder {
	using System;
	using System.Xml.Serialization;
	using System.Collections.Generic;
	
	using System.Collections;
	
	/// <summary>
	/// Used to provide a custom sort, so results that the search text starts with are given priority
	/// </summary>
	public class SearchResultComparer : IComparer<SearchResult> {
		string searchText;
		public SearchResultComparer(string searchText) {
			this.searchText = searchText;
		}
		
		private bool StartsWith(string text) {
			return searchText.StartsWith(text);
		}
		
		#region IComparer[SearchResult] Members
		
		public int Compare(SearchResult x, SearchResult y) {
			string xVal = x == null ? null : x.SearchText;
			string yVal = y == null ? null : y.SearchText;
			if (xVal == null && yVal == null)
				return 0;
			else if (xVal == null || yVal == null)
				return xVal == null ? -1 : 1;
			else {
				if (!string.IsNullOrEmpty(searchText)) {
					// For example, with search text "printer", "print" is a prefix but "paper" is
					// not, so "print" sorts first.
					if (StartsWith(xVal) && !StartsWith(yVal))
						return -1;
					if (!StartsWith(xVal) && StartsWith(yVal))
						return 1;
				}
				return xVal.CompareTo(yVal);
			}
		}
		
		#endregion
	}
}
