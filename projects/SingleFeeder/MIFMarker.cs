/*
 * Wraps a Marker element and exposes its unique id, its numeric marker type, its moved-to id and
 * its text. The text is read from the string attribute of the MText child and split on ';' and ':'
 * into index parts, each recording the separator that follows it. SetText encodes new text through
 * the container and writes it back to that child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Text.RegularExpressions;

namespace SingleFeeder
{
	public class MIFMarker : MIFElementBase
	{
		#region Fields

		private static readonly char[] indexSeperators = new char[] { ';', ':' };
		/// <summary>
		/// The capturing group makes Regex.Split keep each separator as its own array item.
		/// </summary>
		private static Regex regexSplitIndex = new Regex(string.Format("([{0}])", String.Concat(indexSeperators)), RegexOptions.Compiled);

		#endregion Fields

		#region Constructors

		public MIFMarker(XmlElement marker)
			: base(marker, MIFElementName.Marker)
		{
		}

		#endregion Constructors

		#region Properties

		public List<MIFIndexMarkerPart> TextParts
		{
			get
			{
				string text = GetAttributeValue(XmlName.MText, MIFSFXmlAttribute.SFMIFString);
				if (text != null)
				{
					List<MIFIndexMarkerPart> parts = new List<MIFIndexMarkerPart>();
					MIFIndexMarkerPart part = null;
					string[] texts = regexSplitIndex.Split(text); //regex is importend to keep the seperator character
					foreach (var t in texts)
					{
						// A separator attaches to the preceding part, and one at the very start is
						// dropped. "a;b:c" gives parts a(;), b(:) and c with no follower. Two
						// separators in a row produce an empty part between them.
						if (t.Length == 1 && indexSeperators.Contains(t.First()))
						{
							if (part != null)
							{
								part.FollowedBy = t.First();
							}
						}
						else
						{
							part = new MIFIndexMarkerPart() { Text = t };
							parts.Add(part);
						}
					}
					return parts;
				}
				else
				{
					// Null means there is no MText attribute, whereas empty text gives one part
					// with empty text.
					return null;
				}
			}
		}

		public int Unique
		{
			get
			{
				return GetElementIntValue(XmlName.Unique);
			}
		}

		public int MoveId
		{
			get
			{
				return GetAttributeIntValue(MIFSFXmlAttribute.SFMovedToId);
			}
		}

		public Types Type
		{
			get
			{
				// The stored number is cast directly, so values outside Types give unnamed enum
				// values.
				return (Types)GetElementIntValue(XmlName.MType); ;
			}
		}
		#endregion Properties

		#region Methods

		public void SetText(MIFContainerBase container, string text)
		{
			XmlElement refParent = xmlElement;
			// xmlElement is pointed at the MText child for a moment so that SetAttributeValue
			// writes there. It is then restored; without the restore, later calls would act on the
			// child. Without an MText child nothing is written.
			xmlElement = SelectNodes<XmlElement>(XmlName.MText).FirstOrDefault();
			if (xmlElement != null)
			{
				SetAttributeValue(MIFSFXmlAttribute.SFMIFString, container.MIFEncode(text));
			}
			xmlElement = refParent;
		}

		#endregion Methods

		#region Nested Types

		public class MIFIndexMarkerPart
		{
			#region Properties

			public string Text { get; set; }
			public char? FollowedBy { get; set; }
			public string FollowedByString
			{
				get
				{
					return FollowedBy.HasValue ? FollowedBy.Value.ToString() : null;
				}
			}

			#endregion Properties
		}

		public enum Types : int
		{
			/// <summary>
			/// Order matters because Type casts the stored integer to these values.
			/// </summary>
			HeaderFooter1, HeaderFooter2, Index, Comment, Subject, Author, Glossary, Equation, Hypertext, XRef, ConditionalText
		}

		private enum XmlName
		{
			Unique, MText, MType
		}

		#endregion Nested Types
	}
}
