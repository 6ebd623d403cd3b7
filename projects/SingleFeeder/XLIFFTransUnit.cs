/*
 * Wraps one XLIFF trans-unit element and splits its text into XLIFFText pieces, in one of two ways
 * chosen by the container's mode. On import, each text node of <source> has its &nbsp; and <br>
 * sequences swapped for placeholder characters, its leading and trailing whitespace split off, and
 * its core wrapped in a new SFText element. On export, the source markup is cloned into <target>
 * and the SFText elements found there become the texts. Export later writes translated spans into
 * the target, strips the SFText wrappers and, if the unit was flagged at import, puts the HTML
 * sequences back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;

namespace SingleFeeder
{
	internal class XLIFFTransUnit
	{
		/// <summary>
		/// Ids longer than this are rejected in the constructor with an XLIFFException.
		/// </summary>
		private const int transUnitIdMaxSize = 150;

		/// <summary>
		/// Captures a run of whitespace or ¬ characters at the very start (WSStart) or very end
		/// (WSEnd) of a string; ¬ counts as whitespace because ReplaceTextNodeHTML writes it in
		/// place of &lt;br&gt;, so a line break at an edge stays outside the SFText element.
		/// </summary>
		static Regex regexDetectWhitespaces = new Regex(string.Format(@"((?<{0}>\A[\s{2}]+)|(?<{1}>[\s{2}]+\z))",
					RXWhitespaceGroup.WSStart, RXWhitespaceGroup.WSEnd, "¬"), RegexOptions.Compiled);

		/// <summary>
		/// Finds the literal &amp;nbsp; and &lt;br&gt; sequences; the group names come from
		/// RXHTMLGroup so the evaluators can tell which one matched.
		/// </summary>
		static Regex regexHTMLInTextNode = new Regex(string.Format(@"((?<{0}>&nbsp;)|(?<{1}><br>))",
					RXHTMLGroup.Nbsp, RXHTMLGroup.Br), RegexOptions.Compiled);

		/// <summary>
		/// Reverses regexHTMLInTextNode: U+00A0 maps back to &amp;nbsp; and ¬ back to &lt;br&gt;.
		/// </summary>
		static Regex regexRestoreHTMLInTextNode = new Regex(string.Format(@"((?<{0}>\xA0)|(?<{1}>{2}))",
					RXHTMLGroup.Nbsp, RXHTMLGroup.Br, "¬"), RegexOptions.Compiled);

		XmlElement transUnitElement;
		XmlElement sourceElement;
		XmlElement targetElement;
		List<XLIFFText> texts;

		public XLIFFFile File { get; private set; }
		public string Id { get; private set; }

		/// <summary>
		/// Set per text node by ReplaceTextNodeHTML; ImportText reads it straight after that call
		/// to decide whether to flag the unit.
		/// </summary>
		bool htmlInPlainText = false;
		/// <summary>
		/// On import, true when &lt;source&gt; has no child elements; on export, true when the
		/// cloned target holds no SFText element and exactly one text node.
		/// </summary>
		public bool IsPlainText { get; private set; }

		/// <summary>
		/// The id must be non-blank and at most transUnitIdMaxSize characters, otherwise the XML is
		/// logged and an XLIFFException thrown; GetTexts runs last because its log messages use
		/// File and Id.
		/// </summary>
		public XLIFFTransUnit(XLIFFFile file, XmlElement transUnitElement)
		{
			File = file;
			this.transUnitElement = transUnitElement;

			// get the id
			Id = transUnitElement.GetAttribute("id");
			if (string.IsNullOrWhiteSpace(Id))
			{
				Console.WriteLine("A Translation Unit has no Id:\r\n{0}", transUnitElement.OuterXml);
				throw new XLIFFException();
			}
			if (Id.Length > transUnitIdMaxSize)
			{
				Console.WriteLine("Translation Unit Id too large:\r\n{0}", transUnitElement.OuterXml);
				throw new XLIFFException(XamlInterfaceResources.msg_XLIFFTransUnitIdTooLarge_Format,
					transUnitIdMaxSize);
			}

			GetTexts();
		}

		/// <summary>
		/// Returns true and hands back the group only when the named group took part in the match;
		/// result is left untouched otherwise.
		/// </summary>
		private static bool DetectWhitespaceGroup(Match match, RXWhitespaceGroup toDetect, ref Group result)
		{
			var group = match.Groups[toDetect.ToString()];
			if (group.Success)
			{
				result = group;
				return true;
			}
			else
				return false;
		}

		private void GetTexts()
		{
			texts = new List<XLIFFText>();
			List<XmlText> textNodes;

			if (File.Container.IsImport)
			{
				IsPlainText = transUnitElement.SelectNodes<XmlElement>(ElementName.source, '*').Count() == 0;

				textNodes = transUnitElement.SelectNodes<XmlText>(ElementName.source, "text()").ToList();
				if (textNodes.Count > 0)
				{
					// The parent of the first text node is taken as the source element for the
					// whole unit.
					sourceElement = (XmlElement)textNodes.First().ParentNode;
					foreach (var textNode in textNodes)
					{
						ImportText(textNode);
					}
				}
				else
				{
					Console.WriteLine("XLIFFTransUnit.GetTexts(Import): No text nodes found. File: '{0}', TransUnit {1}", File.Id, Id);
				}
			}
			else if (File.Container.IsExport)
			{
				GetSource();
				GetTarget();

				// The target is rebuilt from the source markup, so any earlier target content is
				// replaced and the source's SFText elements are copied along with it. The nodes are
				// copied, not re-parsed, so they keep the document's names without namespace.
				while (targetElement.HasChildNodes)
					targetElement.RemoveChild(targetElement.FirstChild);
				foreach (XmlNode child in sourceElement.ChildNodes)
					targetElement.AppendChild(child.CloneNode(true));

				var sfTextElements = targetElement.SelectNodes<XmlElement>(ElementName.SFText).ToList();
				// SFText elements exist only where an earlier import wrapped text in them; each
				// becomes one text, valued by its inner text.
				if (sfTextElements.Count > 0)
				{
					foreach (var textElement in sfTextElements)
					{
						AddText(textElement.InnerText, textElement);
					}
				}
				else if ((textNodes = GetTargetTextNodes()).Count == 1)
				{
					IsPlainText = true;
					AddText(textNodes.First().Value, null);
				}
			}
		}

		private List<XmlText> GetTargetTextNodes()
		{
			return targetElement.ChildNodes.OfType<XmlText>().ToList();
		}

		/// <summary>
		/// Only direct text children of target and source are returned, not text nested in deeper
		/// elements.
		/// </summary>
		private List<XmlText> GetAllTextNodes()
		{
			return targetElement.ChildNodes.OfType<XmlText>().Concat(sourceElement.ChildNodes.OfType<XmlText>()).ToList();
		}

		private void GetTarget()
		{
			targetElement = transUnitElement.SelectNodes<XmlElement>(ElementName.target).FirstOrDefault();
			if (targetElement == null)
			{
				targetElement = CreateTargetElement();
			}
		}

		/// <summary>
		/// The new, empty &lt;target&gt; is placed directly after &lt;source&gt;, so GetSource must
		/// have run first.
		/// </summary>
		private XmlElement CreateTargetElement()
		{
			return sourceElement.InsertAfterSelf(sourceElement.OwnerDocument.CreateElement(ElementName.target.ToString()));
		}

		private XmlElement GetSource()
		{
			sourceElement = transUnitElement.SelectNodes<XmlElement>(ElementName.source).FirstOrDefault();
			if (sourceElement == null)
			{
				Console.WriteLine("XLIFFTransUnit.CreateTargetElement(): No <source> found. File: '{0}', TransUnit {1}", File.Id, Id);
				throw new XLIFFException();
			}
			return sourceElement;
		}

		private void ImportText(XmlText textNode)
		{
			string text = ReplaceTextNodeHTML(textNode.Value);
			if (htmlInPlainText)
			{
				transUnitElement.SetAttribute(ElementName.SFHTMLInPlainText.ToString(), "1");
			}

			XmlElement textElement = null;
			// Each edge match is cut from text (the evaluator returns an empty string) and moved
			// into the XML instead. For " Hello " the leading match inserts the SFText element
			// after the node and leaves " " in it; the trailing match finds the element already
			// attached and adds a new " " node after it, giving " ", SFText, " " with "Hello" as
			// the text.
			text = regexDetectWhitespaces.Replace(text, (match) =>
			{
				Group group = null;

				if (textElement == null)
				{
					textElement = CreateTextElement();
				}

				if (DetectWhitespaceGroup(match, RXWhitespaceGroup.WSStart, ref group))
				{
					textNode.InsertAfterSelf(textElement);
					textNode.InnerText = group.Value;
				}
				else if (DetectWhitespaceGroup(match, RXWhitespaceGroup.WSEnd, ref group))
				{
					if (textElement.ParentNode == null) // when RXWSGroup.WSStart found earlier in the same textNode
					{
						textNode.InsertBeforeSelf(textElement);
						textNode.InnerText = match.Value;
					}
					else
					{
						XmlText newTextNode = textNode.OwnerDocument.CreateTextNode(group.Value);
						textElement.InsertAfterSelf(newTextNode);
					}
				}
				return string.Empty;
			});

			// Without edge whitespace a mixed-content node still gets an SFText wrapper and is
			// emptied so the text is not held twice; a plain-text unit keeps its node and passes a
			// null element.
			if (textElement == null && !IsPlainText)
			{
				textElement = CreateTextElement();
				textNode.InsertAfterSelf(textElement);
				textNode.Value = string.Empty;
			}
			if (textElement != null)
			{
				textElement.InnerText = text;
			}

			AddText(text, textElement);
		}

		private string ReplaceTextNodeHTML(string text)
		{
			// Reset on every call, so the flag reflects only the current text node.
			htmlInPlainText = false;
			return regexHTMLInTextNode.Replace(text, (match) =>
			{
				htmlInPlainText = true;
				if (match.Groups[RXHTMLGroup.Br.ToString()].Success)
				{
					return "¬";
				}
				else if (match.Groups[RXHTMLGroup.Nbsp.ToString()].Success)
				{
					return SFConstants.NonBreakingSpace;
				}

				return string.Empty;
			});
		}

		private void AddText(string textValue, XmlElement textElement)
		{
			var text = new XLIFFText(this, textElement, textValue);
			texts.Add(text);
		}

		private XmlElement CreateTextElement()
		{
			return transUnitElement.OwnerDocument.CreateElement("SFText");
		}

		public int GetCurrentTextCount()
		{
			return texts.Count;
		}

		internal void AppendXaml(StringBuilder xamlBuilder, SFParagraphTag tag)
		{
			// Tags the paragraph with this unit's Id before each text appends its XAML.
			tag.XLIFFUnitId = Id;
			foreach (var text in texts)
			{
				text.AppendXaml(xamlBuilder, tag);
			}
		}

		/// <summary>
		/// Plain-text units overwrite the whole target with every span's text; otherwise each text
		/// receives only the entries whose paragraph tag carries its Id, and a text with none stops
		/// the export with an exception. Placeholders are restored last, in both source and target,
		/// only for flagged units.
		/// </summary>
		internal void Export(Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>> allExportSpanData)
		{
			if (targetElement == null)
			{
				Console.WriteLine("XLIFFTransUnit.Export(): no target element registered. translation unit '{0}' of file {1}", Id, File.Id);
				throw new XLIFFException();
			}

			if (IsPlainText)
			{
				targetElement.InnerText = JoinSpanTexts(allExportSpanData);
			}
			else
			{
				foreach (var text in texts)
				{
					Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>> textExportSpanData = allExportSpanData
						.Where(pair => pair.Key.XLIFFTextId == text.Id).ToDictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>>();
					if (textExportSpanData.Count == 0)
					{
						Console.WriteLine("XLIFFTransUnit.Export(): no spans found for Text {0} in translation unit '{1}' of file {2}", text.Id, Id, File.Id);
						throw new XLIFFException();
					}

					text.Export(textExportSpanData);
				}

				WhipeTextElements();
			}

			if (WhipeHTMLAttribute())
			{
				RestoreTextNodeHTML();
			}
		}

		/// <summary>
		/// The attribute is removed as it is tested, so the restore runs at most once per unit.
		/// </summary>
		private bool WhipeHTMLAttribute()
		{
			if (transUnitElement.HasAttribute(ElementName.SFHTMLInPlainText.ToString()))
			{
				transUnitElement.RemoveAttribute(ElementName.SFHTMLInPlainText.ToString());
				return true;
			}
			return false;
		}

		/// <summary>
		/// Removes the SFText wrappers through XLIFFText, from the target per text and from the
		/// source for every SFText element found there.
		/// </summary>
		private void WhipeTextElements()
		{
			foreach (var text in texts)
			{
				text.Whipe(targetElement);
			}
			foreach (var sfTextElement in sourceElement.SelectNodes<XmlElement>(ElementName.SFText))
			{
				XLIFFText.WhipeTextElement(sourceElement, sfTextElement);
			}
		}

		private void RestoreTextNodeHTML()
		{
			var allTextNodes = GetAllTextNodes();
			foreach (var textNodes in allTextNodes)
			{
				textNodes.Value = RestoreTextNodeHTML(textNodes.Value);
			}
		}

		private string RestoreTextNodeHTML(string text)
		{
			return regexRestoreHTMLInTextNode.Replace(text, (match) =>
			{
				if (match.Groups[RXHTMLGroup.Br.ToString()].Success)
				{
					return "<br>";
				}
				else if (match.Groups[RXHTMLGroup.Nbsp.ToString()].Success)
				{
					return "&nbsp;";
				}
				return string.Empty;
			});
		}

		/// <summary>
		/// Flattens every span of every entry, in enumeration order, into one string; an empty
		/// dictionary gives an empty string.
		/// </summary>
		public string JoinSpanTexts(Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>> exportSpanData)
		{
			return string.Concat(exportSpanData.SelectMany(pair => pair.Value.SelectMany(pairIn => pairIn.Value))
				.Select(span => span.Text).ToArray());
		}

		private enum ElementName
		{
			source,
			target,
			SFText,
			SFHTMLInPlainText
		}

		private enum RXHTMLGroup
		{
			Br,
			Nbsp
		}

		private enum RXWhitespaceGroup
		{
			None,
			WSStart,
			WSEnd
		}
	}
}
