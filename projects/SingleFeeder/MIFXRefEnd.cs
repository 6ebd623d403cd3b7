/*
 * Wraps an XRefEnd element, either read from existing XML or newly created under a paragraph line
 * within a container; it adds no members of its own.
 */
using System.Xml;

namespace SingleFeeder
{
	public class MIFXRefEnd : MIFElementBase
	{
		#region Constructors

		public MIFXRefEnd(XmlElement xmlElement)
			: base(xmlElement, MIFElementName.XRefEnd)
		{
		}

		public MIFXRefEnd(MIFContainerBase container, MIFParaLine parent) :
			base(container, MIFElementName.XRefEnd, parent)
		{
		}
		#endregion Constructors
	}
}
