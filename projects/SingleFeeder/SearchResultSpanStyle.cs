namespace SingleFeeder {
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Character style information is found in each Search Result
	/// </summary>
	public class SearchResultSpanStyle {

		public int TranslationSetId { get; set; }
		public String SpanStyleName { get; set; }
		/// <summary>
		/// Null start is treated as 0 when sorting and splitting; null length makes the span run to
		/// the end of the text.
		/// </summary>
		public int? FormatStartIndex { get; set; }
		public int? FormatLength { get; set; }
		public String FieldCode { get; set; }
		public String FieldValue { get; set; }
		public int DocxDocumentId { get; set; }

	}

	/// <summary>
	/// Used to sort SearchResultSpanStyle objects by the FormatStartIndex
	/// </summary>
	public class SearchResultSpanStyleIndexComparer : IComparer<SearchResultSpanStyle> {
		#region IComparer<SearchResultSpanStyle> Members
		/// <summary>
		/// Entries must not be null; styles with equal start index keep no guaranteed order.
		/// </summary>
		public int Compare(SearchResultSpanStyle x, SearchResultSpanStyle y) {
			return (x.FormatStartIndex ?? 0).CompareTo(y.FormatStartIndex ?? 0);
		}
		#endregion
	}

}
