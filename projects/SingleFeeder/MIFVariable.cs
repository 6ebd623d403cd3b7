/*
 * Wraps a Variable element. A new one gets a VariableName child holding the name and a Unique
 * child, and both are read back through the base element helpers.
 */
using System.Xml;

namespace SingleFeeder
{
	public class MIFVariable : MIFElementBase
	{
		public enum XmlName
		{
			VariableName
		}

		public MIFVariable(XmlElement variable) : base(variable, MIFElementName.Variable)
		{}

		public MIFVariable(MIFContainerBase container, MIFParaLine parent, string name, int unique) : base(container, MIFElementName.Variable, parent)
		{
			AllowChildren();
			AppendStringElement(container, XmlName.VariableName, name, null);
			AppendIntElement(container, MIFElementName.Unique, unique);
		}

		public string Name
		{
			get { return GetAttributeValue(XmlName.VariableName, MIFSFXmlAttribute.SFMIFString); }
		}

		public int Unique
		{
			get{ return GetUniqueElementValue(); }
		}

	}
}
