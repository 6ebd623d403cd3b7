/*
 * Wraps a TextInsetEnd element that stores a module id in its SFMIFModuleId attribute. The id is
 * written as decimal text and read back as an int.
 */
using System.Xml;

namespace SingleFeeder
{
	public class MIFTextInsetEnd : MIFElementBase
	{
		#region MIFTextInsetEnd()

		public MIFTextInsetEnd(
			XmlElement TextInsetEnd) : 
			base(TextInsetEnd, MIFElementName.TextInsetEnd)
		{
		}

		/// <summary>
		/// This constructor does not set ModuleId; assign it afterwards.
		/// </summary>
		public MIFTextInsetEnd(
			MIFContainerBase container,
			MIFParaLine parent) : 
			base(container, MIFElementName.TextInsetEnd, parent)
		{
		}
		#endregion
		
		public int ModuleId
		{
			get { return this.GetAttributeIntValue(MIFSFXmlAttribute.SFMIFModuleId); }
			set { this.SetAttributeValue(MIFSFXmlAttribute.SFMIFModuleId, value.ToString()); }
		}
		
	}
}
