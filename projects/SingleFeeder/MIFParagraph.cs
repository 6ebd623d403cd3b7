using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace SingleFeeder
{
	public class MIFParagraph : MIFElementBase, IMIFParagraph
	{
		#region Private fields
		private const string xrefQueryOrTwoFmt = "{0}/{1}|{0}/{2}";
		private const string xrefQueryOrThreeFmt = "{0}/{1}|{0}/{2}|{0}/{3}";

		/// <summary>
		/// Sentinel for "not read yet", kept apart from NOT_FOUND so a missing id is cached and not
		/// searched again.
		/// </summary>
		private const int NOT_LOADED = -2;
		private const int NOT_FOUND = -1;

		/// <summary>
		/// Uniques of variables removed by ClearText, reused by AddVariable so a rebuilt variable
		/// keeps its old identity.
		/// </summary>
		private HashSet<int> variableUniques = new HashSet<int>();

		private int textRectId = NOT_LOADED;

		private MIFParagraphIdPosition textRectIdPosition;

		private int aFrame = NOT_LOADED;
		private MIFParagraphIdPosition aFramePosition;

		private bool unchangedFlag;
		private bool existingFlag;
		#endregion

		#region MIFParagraph()

		public MIFParagraph(
			System.Xml.XmlElement paragraph) :
			base(paragraph, MIFElementName.Para)
		{
		}

		public void ClearXRefDates()
		{
			foreach (XmlElement xElem in SelectNodes<XmlElement>(MIFElementName.XRef))
			{
				MIFXRef xref = new MIFXRef(xElem);
				xref.ClearDate();
			}
		}

		/// <summary>
		/// Removes only String children of lines whose text attribute is empty.
		/// </summary>
		public void ClearDummyStrings()
		{
			// Remove all empty strings
			foreach (
				XmlElement xElem in 
				SelectNodes<XmlElement>(
					MIFElementName.ParaLine,
					string.Format(
						@"{0}[@{1}='']", 
						MIFElementName.String,
						MIFSFXmlAttribute.SFMIFString)))
			{
				xElem.Remove();
			}
		}
		
		public MIFParagraph(
			MIFContainerBase container,
			MIFElementBase parent,
			string unique) :
			base(container, MIFElementName.Para, parent)
		{
			// Children are enabled before the Unique element is appended, since it is the first
			// child added.
			this.AllowChildren();
			if (!string.IsNullOrEmpty(unique))
			{
				this.AppendElement(container, MIFElementName.Unique, unique);
			}
		}

		#endregion

		#region Properties

		public int Unique
		{
			get { return this.GetUniqueElementValue(); }
		}

		// needed by the interface IMIFParagraph
		public int GetUnique()
		{
			return this.Unique;
		}

		private enum XmlName
		{
			PgfTag,
		}

		public string FormatTag
		{
			get { return this.GetAttributeValue(XmlName.PgfTag, MIFSFXmlAttribute.SFMIFString); }
		}

		/// <summary>
		/// Returns the paragraphFormat of this element
		/// </summary>
		public MIFParagraphFormat Format
		{
			get
			{
				XmlElement FormatNode = this.SelectNodes<XmlElement>(MIFElementName.Pgf).FirstOrDefault();
				if (FormatNode != null)
					return new MIFParagraphFormat(FormatNode);
				return null;
			}
		}

		public MIFFont Font
		{
			get { return this.GetFont(MIFElementName.Pgf, MIFElementName.PgfFont); }
		}

		public int TextRectId
		{
			get
			{
				// The result is cached on first read; the line-level id takes precedence over a
				// paragraph-level one.
				if (textRectId == NOT_LOADED)
				{
					this.textRectId = this.GetElementIntValue(MIFElementName.ParaLine, MIFElementName.TextRectID);
					if (this.textRectId == NOT_FOUND)
					{
						this.textRectId = this.GetElementIntValue(MIFElementName.TextRectID);
						if (this.textRectId == NOT_FOUND)
						{
							this.textRectIdPosition = MIFParagraphIdPosition.None;
						}
						else
						{
							this.textRectIdPosition = MIFParagraphIdPosition.Paragraph;
						}
					}
					else
					{
						this.textRectIdPosition = MIFParagraphIdPosition.Line;
					}
				}
				return this.textRectId;
			}
		}

		public IMIFAnchor[] Anchors
		{
			get
			{
				return this.GetLines().SelectMany(line => line.GetAnchors<IMIFAnchor>()).ToArray();
			}
		}

		public bool HasText
		{
			get
			{
				// Any String, Char or Variable in a line counts as text, even a String with empty
				// content.
				return this.SelectNodes<XmlElement>(
					string.Format(
						xrefQueryOrThreeFmt, 
						MIFElementName.ParaLine, 
						MIFElementName.String, 
						MIFElementName.Char, 
						MIFElementName.Variable)).Count() != 0;
			}
		}

		/// <summary>
		/// Returns true if the MIFParagraph Element has a textInset
		/// </summary>
		public bool HasTextInset
		{
			get
			{
				// a text inset can be either directly in the paragraph line or
				// enclosed by a text inset end marker.
				return this.SelectNodes<XmlElement>(
					string.Format(
						xrefQueryOrTwoFmt, 
						MIFElementName.ParaLine, 
						MIFElementName.TextInset,
						MIFElementName.TextInsetEnd)).Count() != 0;
			}
		}

		/// <summary>
		/// Returns if the MIFParagrap Element has a anchor
		/// </summary>
		public bool HasAnchor
		{
			get
			{
				return this.SelectNodes<XmlElement>(
					string.Format(
						xrefQueryOrTwoFmt, 
						MIFElementName.ParaLine, 
						MIFElementName.AFrame,
						MIFElementName.ATbl)).Count() != 0;
			}
		}

		// needed by the interface IMIFParagraph
		public bool GetHasContent()
		{
			return this.HasText || this.HasTextInset || this.HasAnchor;
		}

		public MIFParagraphIdPosition TextRectIdPosition
		{
			get
			{
				if (this.textRectId == NOT_LOADED)
				{
					// Reading TextRectId fills textRectIdPosition as a side effect.
					int localTextRectId = this.TextRectId;
				}
				return this.textRectIdPosition;
			}
		}

		public MIFParaLine[] Lines
		{
			get { return this.GetLines().ToArray(); }
		}
		// needed by the interface IMIFParagraph
		public bool UnchangedFlag
		{
			get { return unchangedFlag; }
			set { unchangedFlag = value; }
		}

		// needed by the interface IMIFParagraph
		public bool GetIsUnchanged()
		{
			return this.UnchangedFlag;
		}

		// needed by the interface IMIFParagraph
		public void SetIsUnchanged(bool value, bool updateAllPictures)
		{
			this.UnchangedFlag = value;
		}

		public bool ExistingFlag
		{
			get { return existingFlag; }
			set { existingFlag = value; }
		}

		// needed by the interface IMIFParagraph
		public bool GetIsExisting()
		{
			return this.ExistingFlag;
		}

		// needed by the interface IMIFParagraph
		public void SetIsExisting(bool value)
		{
			this.ExistingFlag = value;
		}

		private IEnumerable<MIFParaLine> GetLines()
		{
			return
				this.SelectNodes<XmlElement>(MIFElementName.ParaLine).
					Select(line => new MIFParaLine(line));
		}
		
		#endregion

		#region Public Methods

        /// <summary>
        /// Returns a list of all enclosed MIFParaLines, with their strings stored
        /// </summary>
        public List<MIFParaLine> GetAllLinesWithStrings(MIFContainerBase container)
		{
			List<MIFParaLine> allLines = this.Lines.ToList();

			MIFFont currentFont = null;
			List<MIFChar> currentChars = new List<MIFChar>();
			List<MIFMarkerPH> currentMarkers = new List<MIFMarkerPH>();
			MIFXRefPH currentXRef = null;

			// Font and xref state carry over from one line to the next; chars and markers are
			// flushed at the end of each line.
			foreach (MIFParaLine line in allLines)
			{
				MIFString currentString = null;
				MIFElementBase[] lineItems = line.LineItems;

				foreach (MIFElementBase item in lineItems)
				{
					if (item is MIFFont)
					{
						// Process all unprocessed items (chars, marker, xrefs)
						ProcessRemainingItems(
							container, currentFont, currentXRef, 
							ref currentChars, ref currentMarkers, 
							line, ref currentString, null);

						currentFont = item as MIFFont;
					}
					else if (item is MIFFNote)
					{
						ProcessRemainingItems(container, currentFont, currentXRef, ref currentChars, ref currentMarkers, 
							line, ref currentString, null);
						// The footnote gets its own empty string so it is not merged into
						// preceding text.
						currentString = null;

						MIFString newString = AppendEmptyStringBefore(container, currentFont, currentXRef, line, currentString, item);
						newString.StoreFootNote((item as MIFFNote));
					}
					else if (item is MIFString)
					{
						MIFString itemMifString = item as MIFString;

						// assign refs
						itemMifString.StoreFont(currentFont);
						// Markers collected since the last string belong to the start of this one;
						// the list is replaced, not cleared, because the string keeps it.
						itemMifString.StoreMarkersAtBegin(currentMarkers);
						currentMarkers = new List<MIFMarkerPH>();

						itemMifString.StoreXRef(currentXRef);
						if (currentChars.Count > 0)
						{
							itemMifString.StoreCharsAtBegin(currentChars);
							currentChars = new List<MIFChar>();
						}
						line.StoreString(itemMifString, container);
						currentString = itemMifString;
					}
					else if (item is MIFChar)
					{
						MIFChar itemMifChar = item as MIFChar;

						// Space-like chars close the current string and start a new one; other
						// chars gather until the next string.
						if (MIFContainerBase.SpaceChars.Contains(itemMifChar.Type))
						{
							ProcessRemainingItems(
								container, currentFont, currentXRef, 
								ref currentChars, ref currentMarkers, 
								line, ref currentString, item);
							currentString = null;

							MIFString addString = AppendEmptyStringBefore(container, currentFont, currentXRef, line, currentString, item);
							addString.StoreCharsAtEnd(new List<MIFChar> { itemMifChar });
						}
						else
						{
							currentChars.Add(itemMifChar);
						}
					}
					else if (item is MIFVariable)
					{
						ProcessRemainingItems(container, currentFont, currentXRef, ref currentChars, ref currentMarkers, 
							line, ref currentString, item);
						currentString = null;

						MIFString currentStr = AppendEmptyStringBefore(container, currentFont, currentXRef, line, currentString, item);
						currentStr.SetVariable(item as MIFVariable);
					}
					else if (item is MIFMarkerPH)
					{
						currentMarkers.Add(item as MIFMarkerPH);
					}
					else if (item is MIFXRefPH)
					{
						currentXRef = item as MIFXRefPH;
					}
					else if (item is MIFXRefEnd)
					{
						currentXRef = null;
					}
					else if ((item is MIFTextInset) || (item is MIFTextInsetEnd))
					{
						ProcessRemainingItems(container, currentFont, currentXRef, 
							ref currentChars, ref currentMarkers, 
							line, ref currentString, null);
						currentString = null;

						if (item is MIFTextInset)
						{
							MIFModuleWrapper wrapper = container.BeginTextInset(item as MIFTextInset);
							if (wrapper != null)
							{
								line.StoredStrings.Add(wrapper);
							}
						}
						else if (item is MIFTextInsetEnd)
						{
							container.EndTextInset(item as MIFTextInsetEnd);
						}
					}
					else if (item is IMIFAnchor)
					{
						// Anchors inside a text inset range are flagged so the module keeps them.
						if (container.IsModuleRange)
						{
							item.SetIsInModuleRange(true);
						}
					}
				}

				// Flushes whatever is still pending at line end, positioned by the last line item.
				ProcessRemainingItems(container, currentFont, currentXRef, ref currentChars, ref currentMarkers, 
					line, ref currentString, lineItems.LastOrDefault());
			}

			return allLines;
		}

		/// <summary>
		/// Removes all text from this paragraph
		/// </summary>
		public void ClearText()
		{
			foreach (MIFParaLine paraLine in this.Lines)
			{
				// Create a copy to step through, otherwise we get errors when removing the xml
				List<MIFElementBase> list =
					paraLine.LineItems.ToList();
				list.ForEach(
					item => this.ClearTextItem(item));
				paraLine.Dispose();
			}
		}

		private void ClearTextItem(
			MIFElementBase item)
		{
			// Never remove these items
			if (
				(item is MIFAFrame) ||
				(item is MIFATbl))
			{
				return;
			}

			MIFTextInset textInset;
			if (
				(textInset = item as MIFTextInset) != null)
			{
				// Move the complete content to the paragraph end
				textInset.MoveTo(this.xmlElement);
				return;
			}

			MIFVariable variable;
			if (
				(variable = item as MIFVariable) != null)
			{
				// Store the unique so we can recreate the same variable
				int unique = variable.Unique;
				if (!this.variableUniques.Contains(unique))
				{
					this.variableUniques.Add(unique);
				}
				variable.Dispose();
				return;
			}
			
			// Remove the element
			item.Dispose();
		}

		/// <summary>
		/// Create a new text string from the given string, check for special characters
		/// </summary>
		/// <param name="container">The current MIFContainer</param>
		/// <param name="text">The text to add</param>
		/// <param name="line">The line to add it to, changed when a hard return starts a new line</param>
		public void AddText(
			MIFContainerBase container, 
			string text, 
			ref MIFParaLine line)
		{
			// Each match holds an optional special char part and an optional plain text part;
			// either may be empty.
			foreach (Match m in MIFChar.RegexIsMIFCharOrNot.Matches(text))
			{
				string stringCharacterPart = m.Groups[1].Value;
				string stringNotCharacterPart = m.Groups[2].Value;
				if (stringCharacterPart != string.Empty)
				{
					MIFChar mifChar = new MIFChar(container, line, stringCharacterPart);
					if (mifChar.Type == MIFCharType.HardReturn)
					{
						// A hard return ends the current line; following text goes to the new
						// line, which is also returned to the caller.
						line = this.AddLine(container, line);
					}
				}
				if (stringNotCharacterPart != string.Empty)
				{
					new MIFString(container, line, stringNotCharacterPart);
				}
			}
		}

		/// <summary>
		/// creates a new variable using variable name
		/// </summary>
		/// <param name="container">The current MIFContainer</param>
		/// <param name="line">The line to add it to</param>
		/// <param name="variableName">Name of the variable</param>
		public void AddVariable(
			MIFContainerBase container, 
			MIFParaLine line,
			string variableName)
		{
			int unique;
			// Reuses a stored unique before generating a new one from this paragraph's Unique.
			if (variableUniques.Count > 0)
			{
				unique = variableUniques.First();
				variableUniques.Remove(unique);
			}
			else
			{
				unique = container.GenerateUnique(this.Unique);
			}

			new MIFVariable(container, line, variableName, unique);
		}

		/// <summary>
		/// Add a new line. If a previous line is given, the new line is positioned after this line
		/// </summary>
		/// <param name="container">The current MIFContainer</param>
		/// <param name="previous">The line to add it after</param>
		/// <returns>The created line</returns>
		public MIFParaLine AddLine(
			MIFContainerBase container, 
			MIFParaLine previous = null)
		{
			if (previous == null)
			{
				return new MIFParaLine(container, this);
			}
			else
			{
				return new MIFParaLine(container, this, previous);
			}
		}

		/// <summary>
		/// Add a new format from the given container, positioned at the end of the paragraph
		/// </summary>
		/// <param name="container">The current MIFContainer</param>
		/// <returns>The created format</returns>
		public MIFParagraphFormat AddFormat(
			MIFContainerBase container)
		{
			return new MIFParagraphFormat(container, this);
		}

		/// <summary>
		/// Add a new format from the given XmlElement, after the last existing child
		/// </summary>
		/// <param name="paragraphFormat">The XmlElement to the created paragraphformat</param>
		/// <returns>The created paragraph format</returns>
		public MIFParagraphFormat AddFormat(
			XmlElement paragraphFormat)
		{
			// The element is appended as given, so the caller must pass a node of this document
			// and not attached elsewhere.
			return new MIFParagraphFormat(
				(XmlElement)this.xmlElement.AppendChild(paragraphFormat));
		}

		/// <summary>
		/// Returns all markers of this paragraph
		/// </summary>
		public IEnumerable<MIFMarker> AllMarkers
		{
			get
			{
				return
					this.SelectNodes<XmlElement>(MIFElementName.Marker).
						Select(marker => new MIFMarker(marker));
			}
		}

		#region source process specific methods

		public XmlElement GetMovedXRef(string movedToId, string xRefName)
		{
			// movedToId and xRefName are put into the XPath as is, so a quote in them breaks the
			// query.
			var nodes = SelectNodes<XmlElement>(
				string.Format(
					@"{0}[@{1}='{2}'][{3}/@{4}='{5}']",
					MIFElementName.XRef,
					MIFSFXmlAttribute.SFMovedToId,
					movedToId,
					MIFXRef.XmlName.XRefName,
					MIFSFXmlAttribute.SFMIFString,
					xRefName));
			return nodes.FirstOrDefault();
		}

		public XmlElement GetMovedMarker(string movedToId)
		{
			var nodes = SelectNodes<XmlElement>(
				string.Format(
					@"{0}[@{1}='{2}']",
					MIFElementName.Marker,
					MIFSFXmlAttribute.SFMovedToId,
					movedToId));
			return nodes.FirstOrDefault();
		}

		public XmlElement GetXRef(int moveId, string xRefName)
		{
			var nodes = SelectNodes<XmlElement>(
				string.Format(
					@"{0}/{1}[@{2}='{3}'][@{4}='{5}']",
					MIFElementName.ParaLine,
					MIFElementName.XRef,
					MIFSFXmlAttribute.SFMoveId,
					moveId,
					MIFSFXmlAttribute.SFXRefName,
					xRefName));
			return nodes.FirstOrDefault();
		}

		public XmlElement GetMarker(int moveId)
		{
			var nodes = SelectNodes<XmlElement>(
				string.Format(
					@"{0}/{1}[@{2}='{3}']",
					MIFElementName.ParaLine,
					MIFElementName.Marker,
					MIFSFXmlAttribute.SFMoveId,
					moveId));
			return nodes.FirstOrDefault();
		}
		#endregion

		/// <summary>
		/// Will return true if the compared MIFParagraph Element has the same
		/// unique value as the current MIFParagraph Element
		/// </summary>
		public override bool Equals(object obj)
		{
			// Two paragraphs are equal when their Unique values match; paragraphs without a Unique
			// compare by whatever GetUniqueElementValue returns.
			if (!(obj is MIFParagraph)) return false;

			return this.Unique == ((MIFParagraph)obj).Unique;
		}

		/// <summary>
		/// Returns the hashcode that belongs to the unique of the current MIFParagraph Element.
		/// </summary>
		public override int GetHashCode()
		{
			return this.Unique.GetHashCode();
		}

		/// <summary>
		/// Compares paraB with the current MIFParagraph Element and will return true if both have
		/// the same innerXml set, false if not.
		/// </summary>
		/// <param name="paraB">The paragraph to compare with</param>
		public bool CheckIfUnchanged(IMIFParagraph paraB)
		{
			if (paraB == null || !(paraB is MIFParagraph))
			{
				return false;
			}

			// Compares raw XML text, so a change in attribute order or whitespace counts as a
			// change.
			return this.xmlElement.InnerXml == ((MIFParagraph)paraB).xmlElement.InnerXml;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Write marker, xref or chars to a string if stored before there followed something different
		/// from chars (could be anything, even the bare font change is enough)
		/// </summary>
		/// <param name="container">The current MifContainer</param>
		/// <param name="currentFont">The current font element</param>
		/// <param name="currentXRef">The current xref</param>
		/// <param name="currentChars">List of all chars which haven't been stored in a string</param>
		/// <param name="currentMarkers">List of all markers which haven't been stored in a string</param>
		/// <param name="line">The current paragraph line</param>
		/// <param name="currentString">The current MIFString, change it if a new MIFString should be set</param>
		/// <param name="lastItem">The last item of the paragraph, is used for the initialisation as position</param>
		private static void ProcessRemainingItems(
			MIFContainerBase container, 
			MIFFont currentFont, 
			MIFXRefPH currentXRef, 
			ref List<MIFChar> currentChars, 
			ref List<MIFMarkerPH> currentMarkers, 
			MIFParaLine line, 
			ref MIFString currentString, 
			MIFElementBase lastItem)
		{
			// Nothing to flush when there are no chars, markers or open xref.
			if (currentChars.Count > 0 || currentXRef != null || currentMarkers.Count > 0)
			{
				bool isStringToCreate = false;
				if (currentString == null)
				{
					// With no position and no font there is nowhere to place a new string, so the
					// pending items stay for the next flush.
					if (lastItem == null &&
						currentFont == null)
					{
						return;
					}
					isStringToCreate = true;
					currentString = AppendEmptyStringBefore(container, currentFont, currentXRef, line, currentString, (lastItem != null) ? lastItem : currentFont);
				}
				if (currentChars.Count > 0)
				{
					currentString.StoreCharsAtEnd(currentChars);
					currentChars = new List<MIFChar>();
				}
				if (currentMarkers.Count > 0)
				{
					// A freshly created string is placed before the item, so markers go to its
					// start; on an existing string they follow its text.
					if (isStringToCreate)
					{
						currentString.StoreMarkersAtBegin(currentMarkers);
					}
					else
					{
						currentString.StoreMarkersAtEnd(currentMarkers);
					}
					currentMarkers = new List<MIFMarkerPH>();
				}
			}
		}

		/// <summary>
		/// Creates a new MIFString inside the given MIFParaLine and sets the given font and xref
		/// </summary>
		/// <param name="container">The current MifContainer</param>
		/// <param name="currentFont">Font to assign</param>
		/// <param name="currentXRef">XRef to assign</param>
		/// <param name="line">The current paragraph line</param>
		/// <param name="currentString">String to replace current string</param>
		/// <param name="refElement">At which place the string should be placed</param>
		/// <returns>The created string</returns>
		private static MIFString AppendEmptyStringBefore(
			MIFContainerBase container, 
			MIFFont currentFont, 
			MIFXRefPH currentXRef, 
			MIFParaLine line, 
			MIFString currentString, 
			MIFElementBase refElement)
		{
			// The incoming currentString is ignored; a new string is always created before
			// refElement.
			currentString = line.AppendStringBefore(container, refElement);
			line.StoreString(currentString, container);
			currentString.InitText();
			currentString.StoreFont(currentFont);
			currentString.StoreXRef(currentXRef);
			return currentString;
		}

		#endregion

		#region XpathFilterUnique
		public static string XpathFilterUnique(int unique)
		{
			// Finds a Para anywhere in the document whose Unique text equals the given value, e.g.
			// 12 gives //Para[Unique/text()='12'].
			return string.Format(
				"//{0}[{1}/text()='{2}']",
				MIFElementName.Para,
				MIFElementName.Unique,
				unique);
		}
		#endregion
	}
}
