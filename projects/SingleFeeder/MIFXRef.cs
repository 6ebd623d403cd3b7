/*
 * Wraps an XRef element, exposing its moved-to id and the name held in its XRefName child, and can
 * blank every XRefLastUpdate child.
 */
using System;
using System.Xml;

namespace SingleFeeder
{
	public class MIFXRef : MIFElementBase
	{
		#region Constructors

		public MIFXRef(XmlElement xmlElement) : base(xmlElement, MIFElementName.XRef) { }

		#endregion Constructors

		#region Properties

		public Int32 MoveId
		{
			get
			{
				return GetAttributeIntValue(MIFSFXmlAttribute.SFMovedToId);
			}
		}

		public string XRefName
		{
			get
			{
				return GetAttributeValue(XmlName.XRefName, MIFSFXmlAttribute.SFMIFString);
			}
		}

		#endregion Properties

		#region Methods

		internal void ClearDate()
		{
			foreach (XmlElement lastUpdate in SelectNodes<XmlElement>(XmlName.XRefLastUpdate))
			{
				// RemoveAll drops the content and attributes but keeps the element itself in
				// place.
				lastUpdate.RemoveAll();
			}
		}

		#endregion Methods

		#region Enums

		public enum XmlName
		{
			XRefName, XRefLastUpdate
		}

		#endregion Enums
	}
}
