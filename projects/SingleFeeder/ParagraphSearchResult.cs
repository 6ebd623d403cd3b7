namespace SingleFeeder {
	using System;
	using System.Xml.Serialization;
	using System.Collections.Generic;
	using System.Linq;
	
	using System.Collections;
	
	/// <summary>
	/// A Paragraph Search Result contains one or more Spans
	/// </summary>
	public class ParagraphSearchResult {
		public DocumentSearchResult Parent { get; set; }
		public string ParagraphUnique { get; set; }
		public string StyleName { get; set; }
		public string LatentStyleName { get; set; }
		public string DisplayStyleName { get; set; }
		public bool IsNumberedHeading { get; set; }	
		
		/// <summary>
		/// The list of ParagraphSearchResultParts in forming the HTML of the formatted text
		/// </summary>
		public List<ParagraphSearchResultPart> Parts { get; set; }

		/// <summary>
		/// The paragraph number from the structure of the imported document
		/// </summary>
		public int ParaNum { get; set; }
		
		/// <summary>
		/// Returns the concatenated Parts as text, in other words, without formatting
		/// </summary>
		public string Text {
			get {
				if (Parts == null)
					return string.Empty;
				// Null part texts concatenate as empty.
				return string.Concat(Parts.Select(part => part.Text).ToArray());
			}
		}
		
		/// <summary>
		/// Index of part with the highlighted search text
		/// </summary>
		public int HighlightIndex { get; set; }
		
		public bool IsMIF { get; set; }
	}
		
	/// <summary>
	/// A list of ParagraphSearchResultPart will be built from the span styles
	/// Each ParagraphSearchResultPart is used in building the HTML formatted text
	/// </summary>
	public class ParagraphSearchResultPart {
		public int TranslationSetId { get; set; }
		public int SpanId { get; set; }
		public string Text { get; set; }
		public bool IsSearchSpan { get; set; }
		public int Pos { get; set; }
		public string StyleName { get; set; }
		public string FieldCode { get; set; }
		public string FieldValue { get; set; }
		public bool IsNotFound { get; set; }
	
		/// <summary>
		/// Discards the running position, so parts are numbered from 0.
		/// </summary>
		public static List<ParagraphSearchResultPart> ListFromSpanStyle(List<SearchResultSpanStyle> spanStyle, SearchResult result) {
			int ignored = 0;
			return ListFromSpanStyle(spanStyle, result, ref ignored);
		}
		
		/// <summary>
		/// Uses the output text of the result; a result that was not found gives a single part
		/// </summary>
		public static List<ParagraphSearchResultPart> ListFromSpanStyle(List<SearchResultSpanStyle> spanStyle, SearchResult result, ref int pos) {
			bool isNotFound;
			var text = result.GetOutputText(out isNotFound);
			// A result that was not found ignores the span styles and leaves the position
			// unchanged.
			if (isNotFound) {
				return new List<ParagraphSearchResultPart>() {
					new ParagraphSearchResultPart() {
						Text = text,
						IsNotFound = true
					}
				};
			}
			return ListFromSpanStyle(spanStyle, text, ref pos);

		}

		/// <summary>
		/// Populate a list of ParagraphSearchResultPart by splitting the text at the span style boundaries
		/// </summary>
		public static List<ParagraphSearchResultPart> ListFromSpanStyle(List<SearchResultSpanStyle> spanStyle, string text, ref int pos) {
			var list = new List<ParagraphSearchResultPart>();

			// Sorts the caller's list in place.
			spanStyle.Sort(new SearchResultSpanStyleIndexComparer());
			
			int posStart = 0;
			foreach (SearchResultSpanStyle style in spanStyle) {
				var ix = style.FormatStartIndex ?? 0;
				// Any gap before a style becomes an unstyled part carrying that style's
				// translation set id.
				if (ix > posStart) { // text before
					string nextText = text.Substring(posStart, ix - posStart);
					AddNextPart(list, nextText, style.TranslationSetId, ref pos);
				}

				string nextPart;
				// The style must lie within the text, or Substring throws. Styles are expected not
				// to overlap: a style starting before posStart repeats text already emitted.
				if (style.FormatLength.HasValue) {
					nextPart = text.Substring(ix, style.FormatLength.Value);
				} else {
					nextPart = text.Substring(ix);
				}
				var part = AddNextPart(list, nextPart, style.TranslationSetId, ref pos);
				part.StyleName = style.SpanStyleName;
				part.FieldCode = style.FieldCode;
				part.FieldValue = style.FieldValue;
				
				// E.g. "Hello world" with one style at 6, length 5: parts "Hello " and styled
				// "world", posStart becomes 11 and no remainder is added.
				posStart = ix + nextPart.Length;
			}

			// whatever text might be left
			if (posStart < text.Length) {
				// The trailing text takes the first style's translation set id, or 0 when there
				// are no styles. Empty text with no styles gives an empty list.
				AddNextPart(list, text.Substring(posStart), spanStyle.Select(style => style.TranslationSetId).FirstOrDefault(), ref pos);
			}
			
			return list;
		}

		/// <summary>
		/// Adds a new part with the given text and translation set id, advancing the position
		/// </summary>
		private static ParagraphSearchResultPart AddNextPart(List<ParagraphSearchResultPart> parts, string nextText, int translationSetId, ref int pos) {
			// pos runs across calls through ref, so parts from several spans get consecutive Pos
			// values.
			parts.Add(new ParagraphSearchResultPart() {
				Text = nextText,
				TranslationSetId = translationSetId,
				Pos = pos++
			});

			return parts.Last();
		}
	}
	
	/// <summary>
	/// Used to sort the ParagraphSearchResult by paragraph number
	/// </summary>
	public class ParagraphSearchResultComparer : IComparer<ParagraphSearchResult> {
		#region IComparer[ParagraphSearchResult] Members
		public int Compare(ParagraphSearchResult x, ParagraphSearchResult y) {
			if (x != null && y != null) {
				return x.ParaNum.CompareTo(y.ParaNum);
			}
			// false sorts before true, so nulls go last, unlike SearchResultComparer; two nulls
			// compare equal.
			return (x == null).CompareTo(y == null);
		}
		#endregion
	}
}
