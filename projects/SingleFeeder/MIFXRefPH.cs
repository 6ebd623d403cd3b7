/*
 * Wraps an XRef element that carries two custom attributes, a move id and a cross-reference name.
 * The creating constructor sets both on a new element under a line, and the properties read them
 * back, with MoveId as an int.
 */
using System.Xml;

namespace SingleFeeder
{
	public class MIFXRefPH : MIFElementBase
	{
		#region MIFXRefPH()

		public MIFXRefPH(
			XmlElement xmlElement) : 
			base(xmlElement, MIFElementName.XRef)
		{
		}

		public MIFXRefPH(
			MIFContainerBase container,
			MIFParaLine line,
			int moveId,
			string xrefName) :
			base(container, MIFElementName.XRef, line)
		{
			this.SetAttributeValue(MIFSFXmlAttribute.SFMoveId, moveId.ToString());
			this.SetAttributeValue(MIFSFXmlAttribute.SFXRefName, xrefName);
		}

		#endregion

		#region MoveId

		public int MoveId
		{
			get { return this.GetAttributeIntValue(MIFSFXmlAttribute.SFMoveId); }
		}
		#endregion

		#region XRefName

		public string XRefName
		{
			get { return this.GetAttributeValue(MIFSFXmlAttribute.SFXRefName); }
		}

		#endregion
	}
}
