/*
 * Wraps a String element of a paragraph line. Its text is kept MIF-encoded in the SFMIFString
 * attribute and decoded on read. Alongside it, the object keeps in memory the font, special
 * characters before and after the text, marker move ids, footnote, cross-reference and variable
 * that callers store on it. Its query members combine these into complete text, space-character
 * tests and cross-reference boundaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace SingleFeeder
{
	public class MIFString : MIFElementBase, IMIFString
	{
		public MIFString(XmlElement elemString) : base(elemString, MIFElementName.String)
		{}

		public MIFString(MIFContainerBase container, MIFParaLine parent, string text) : base(container, MIFElementName.String, parent)
		{
			SetAttributeValue(MIFSFXmlAttribute.SFMIFString, container.MIFEncode(text));
		}

		private MIFFont storedFont;
		/// <summary>
		/// Starts empty; the Store methods replace it with a copy, so later changes to the caller's
		/// list do not leak in.
		/// </summary>
		private List<MIFChar> storedCharsBegin = new List<MIFChar>();
		private List<MIFChar> storedCharsEnd = new List<MIFChar>();
		/// <summary>
		/// Collects move ids of markers found before (left) and after (right) the text.
		/// </summary>
		private MoveIdsContainer storedMarkerIds = new MoveIdsContainer();
		private MIFFNote storedFootNode;
		private MIFXRefPH storedXRef;
		private MIFVariable variable;

		public bool IsInModuleRange { get; set; } = false;
		public string Text
		{
			get { return MIFContainerBase.MIFDecode(GetAttributeValue(MIFSFXmlAttribute.SFMIFString)); }
		}

		public bool IsVariable
		{
			get { return this.variable != null; }
		}

		public string VariableName
		{
			get
			{
				if(this.IsVariable)
					return this.variable.Name;
				return null;
			}
		}

		public bool IsFootNote
		{
			get { return this.storedFootNode != null; }
		}

		public int FootNoteId 
		{
			get
			{
				if(this.IsFootNote)
					return this.storedFootNode.Id;
				return -1;
			}
		}

		/// <summary>
		/// Returns the type of the first stored space character, begin list before end list, or Tab
		/// when there is none.
		/// </summary>
		public MIFCharType SpaceCharType
		{
			get
			{
				var spaceChar = this.storedCharsBegin.Union(this.storedCharsEnd).FirstOrDefault(c => MIFContainerBase.SpaceChars.Contains(c.Type));
				if(spaceChar != null)
					return spaceChar.Type;
				return MIFCharType.Tab;
			}
		}

		/// <summary>
		/// True only when exactly one character is stored in total and it is a space character. One
		/// tab gives true; a tab plus any other character gives false, and so does an empty list.
		/// </summary>
		public bool IsSpaceChar
		{
			get
			{
				int start = 0;
				foreach(var c in this.storedCharsBegin.Union(this.storedCharsEnd))
				{
					if(start > 0 || !MIFContainerBase.SpaceChars.Contains(c.Type))
						return false;
					start++;
				}
				return start == 1;
			}
		}

		public MIFFont StoredFont
		{
			get { return storedFont; }
		}

		public void StoreFont(MIFFont font)
		{
			this.storedFont = font;
		}

		public void StoreFootNote(MIFFNote footNote)
		{
			this.storedFootNode = footNote;
		}

		public void StoreCharsAtBegin(List<MIFChar> mifChars)
		{
			this.storedCharsBegin = new List<MIFChar>(mifChars);
		}

		public void StoreCharsAtEnd(List<MIFChar> mifChars)
		{
			this.storedCharsEnd = new List<MIFChar>(mifChars);
		}

		/// <summary>
		/// Adds to the ids already held instead of replacing them; markers at the start go left and
		/// markers at the end go right.
		/// </summary>
		public void StoreMarkersAtBegin(List<MIFMarkerPH> markers)
		{
			markers.ForEach(marker => this.storedMarkerIds.AddIdLeft(marker.MoveId));
		}

		public void StoreMarkersAtEnd(List<MIFMarkerPH> markers)
		{
			markers.ForEach(marker => this.storedMarkerIds.AddIdRight(marker.MoveId));
		}

		public void StoreXRef(MIFXRefPH xref)
		{
			this.storedXRef = xref;
		}

		internal void SetVariable(MIFVariable variable)
		{
			this.variable = variable;
		}

		/// <summary>
		/// Joins the begin characters, the decoded text and the end characters.
		/// </summary>
		public string GetCompleteText()
		{
			string startText = string.Empty;
			string endText = string.Empty;
			if(this.storedCharsBegin != null)
			{
				startText = string.Concat(this.storedCharsBegin.Select(c => c.Character).ToArray());
			}
			if(this.storedCharsEnd != null)
			{
				endText = string.Concat(this.storedCharsEnd.Select(c => c.Character).ToArray());
			}
			return startText + this.Text + endText;
		}

		public void InitText()
		{
			SetAttributeValue(MIFSFXmlAttribute.SFMIFString, string.Empty);
		}

		public int XRefMoveId
		{
			get { return this.storedXRef == null ? -1 : this.storedXRef.MoveId; }
		}

		public string XRefName
		{
			get { return this.storedXRef == null ? null : this.storedXRef.XRefName; }
		}

		/// <summary>
		/// An end is needed when this string has a cross-reference and the other string has none or
		/// one with a different move id.
		/// </summary>
		public bool XRefEndNeeded(MIFString otherString)
		{
			if(this.storedXRef == null)
				return false;
			if(otherString.storedXRef == null)
				return true;
			return this.storedXRef.MoveId != otherString.storedXRef.MoveId;
		}

		public string MarkerMoveIds
		{
			get { return this.storedMarkerIds.ToString(); }
		}

		public List<int> ListOfMarkerMoveIds
		{
			// Returns a new list with the left ids first, then the right ids.
			get { return new List<int>(this.storedMarkerIds.IdsLeft.Concat(this.storedMarkerIds.IdsRight)); }
		}

		public bool HasMarkers()
		{
			return !this.storedMarkerIds.IsEmpty();
		}

		public bool IsEmptyText
		{
			// Empty only when the text is empty and no special characters are stored on either
			// side.
			get { return string.IsNullOrEmpty(Text) && storedCharsBegin.Count == 0 && storedCharsEnd.Count == 0; }
		}

		public void CopyMarkersTo(MIFString destination)
		{
			destination.storedMarkerIds.AddIds(this.storedMarkerIds);
		}

		/// <summary>
		/// Removes the following sibling only when it is a Variable element.
		/// </summary>
		public void RemoveVariable()
		{
			var nextSibling = this.xmlElement.NextSibling<XmlElement>();
			if(nextSibling != null && nextSibling.HasName(MIFElementName.Variable))
				nextSibling.Remove();
		}
	}
}
