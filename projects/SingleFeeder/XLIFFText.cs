using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace SingleFeeder
{
	/// <summary>
	/// One text of a translation unit: an SFText element of its source (import) or target
	/// (export), or the whole text of a plain-text unit, which has no element. Each text is one
	/// paragraph of the document.
	/// </summary>
	internal class XLIFFText
	{
		XLIFFTransUnit transUnit;
		XmlElement textElement;
		string text;

		/// <summary>
		/// The position of the text in its unit, counted from 1 (a tag does not write 0).
		/// </summary>
		public int Id { get; private set; }

		public XLIFFText(XLIFFTransUnit transUnit, XmlElement textElement, string text)
		{
			this.transUnit = transUnit;
			this.textElement = textElement;
			this.text = text;
			Id = transUnit.GetCurrentTextCount() + 1;
		}

		internal void AppendXaml(StringBuilder xamlBuilder, SFParagraphTag tag)
		{
			tag.XLIFFTextId = Id;
			xamlBuilder.Append(new SFParagraph(tag, new SFSpan { Text = text }));
		}

		internal void Export(Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>> textExportSpanData)
		{
			textElement.InnerText = transUnit.JoinSpanTexts(textExportSpanData);
		}

		internal void Whipe(XmlElement parentElement)
		{
			WhipeTextElement(parentElement, textElement);
		}

		/// <summary>
		/// Replaces the SFText element by its text, so that only the XLIFF markup stays.
		/// </summary>
		internal static void WhipeTextElement(XmlElement parentElement, XmlElement textElement)
		{
			parentElement.ReplaceChild(parentElement.OwnerDocument.CreateTextNode(textElement.InnerText), textElement);
		}
	}
}
