/*
 * Wraps a VariableFormat element whose VariableName and VariableDef children carry their text in
 * the SFMIFString attribute. The file-reading constructor only wraps the element, while the
 * building constructor appends both children in that order and writes an empty definition for a
 * null value.
 */
using System;
using System.Xml;

namespace SingleFeeder
{
    public class MIFVariableFormat : MIFElementBase
    {
        public enum XmlName
        {
            VariableName,
            VariableDef
        }

        /// <summary>
        /// Kept for the Value setter, which needs it to encode text and append elements.
        /// </summary>
        private MIFContainerBase container;

        public MIFVariableFormat(MIFContainerBase container, XmlElement varFmt)
            : base(varFmt, MIFElementName.VariableFormat)
        {
            this.container = container;
        }

        public MIFVariableFormat(MIFContainerBase container, MIFVariableFormats parent, Object name, Object value)
            : base(container, MIFElementName.VariableFormat, parent)
        {
            this.container = container;

            AllowChildren();
            AppendStringElement(container, XmlName.VariableName, name.ToString(), null);
            AppendStringElement(container, XmlName.VariableDef, (value != null ? value.ToString() : string.Empty), null);
        }

        public MIFSFVariable Name
        {
            // Parsed as MIFSFVariable, so it suits only the SingleFeeder variables listed there.
            get { return GetAttributeEnumValue<MIFSFVariable>(XmlName.VariableName, MIFSFXmlAttribute.SFMIFString); }
        }

        public String Value
        {
            get { return GetAttributeValue(XmlName.VariableDef, MIFSFXmlAttribute.SFMIFString); }
            // Stores the MIF-encoded value; the getter returns the stored text without decoding
            // it, so callers such as MIFVariableHelper decode it themselves.
            set { SetOrAppendStringElement(container, XmlName.VariableDef, container.MIFEncode(value), null); }
        }
    }
}
