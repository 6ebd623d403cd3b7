/*
 * Carries the paragraph style data from a search result and passes itself, with its
 * numbered-heading flag, to HtmlFragmentBuilder to get a user-facing style label.
 */
namespace SingleFeeder {
	/// <summary>
	/// Paragraph style information is found in each Search Result
	/// </summary>
	public class SearchResultParagraphStyle {
		public int TranslationSetId { get; set; }
		public string ParagraphUnique { get; set; }
		public string ParagraphStyleName { get; set; }
		public string ParagraphLatentStyleName { get; set; }
		public string ParagraphDisplayStyleName { get; set; }
		public bool IsNumberedHeading { get; set; }
		public int DocxDocumentId { get; set; }
		public int FrameMakerDocumentId { get; set; }
		public string GetUserLabel() {
			return HtmlFragmentBuilder.GetUserLabelForStyle(this, IsNumberedHeading);
		}
	}
}
