/*
 * Wraps a Marker element that carries an SFMoveId attribute. The creating constructor writes the
 * id as text, and MoveId reads it back as an integer.
 */
using System.Xml;

namespace SingleFeeder
{
	public class MIFMarkerPH : MIFElementBase
	{
		#region MIFMarkerPH()

		public MIFMarkerPH(
			XmlElement xmlElement) : 
			base(xmlElement, MIFElementName.Marker)
		{
		}

		public MIFMarkerPH(
			MIFContainerBase container,
			MIFParaLine line,
			int moveId) :
			base(container, MIFElementName.Marker, line)
		{
			this.SetAttributeValue(MIFSFXmlAttribute.SFMoveId, moveId.ToString());
		}

		#endregion

		#region MoveId

		public int MoveId
		{
			get { return this.GetAttributeIntValue(MIFSFXmlAttribute.SFMoveId); }
		}
		#endregion
	}
}
