using System;
using System.Xml;

namespace SingleFeeder
{
    /// <summary>
    /// One cross-reference format (XRefFormat: XRefName and XRefDef). The format carries its safe
    /// name in the attribute SFSafeName, by which the export finds it again.
    /// </summary>
    public class MIFXRefFormat : MIFElementBase
    {
        public MIFXRefFormat(XmlElement xRefFormat, MIFContainerBase container)
            : base(xRefFormat, MIFElementName.XRefFormat)
        {
            if (String.IsNullOrEmpty(GetAttributeValue(MIFSFXmlAttribute.SFSafeName)) && Name != null)
            {
                SetAttributeValue(MIFSFXmlAttribute.SFSafeName, container.GetSafeXRefName(Name));
            }
        }

        public bool UnchangedFlag { get; set; }

        public string Name
        {
            get { return GetAttributeValue(XmlName.XRefName, MIFSFXmlAttribute.SFMIFString); }
        }

        public string Definition
        {
            get { return GetAttributeValue(XmlName.XRefDef, MIFSFXmlAttribute.SFMIFString); }
        }

        /// <summary>
        /// XPath from the MIFFile root to the format with the safe name.
        /// </summary>
        public static string GetXPathForSafeNamedDefinition(string safeName)
        {
            return String.Format("{0}/{1}[@{2}='{3}']", MIFElementName.XRefFormats, MIFElementName.XRefFormat, MIFSFXmlAttribute.SFSafeName, safeName);
        }

        public void SetDefinition(MIFContainerBase container, string definition)
        {
            SetOrAppendStringElement(container, XmlName.XRefDef, container.MIFEncode(definition));
        }

        /// <summary>
        /// Equal formats have the same name and definition.
        /// </summary>
        public override bool Equals(object obj)
        {
            MIFXRefFormat other = obj as MIFXRefFormat;
            return other != null && other.Name == Name && other.Definition == Definition;
        }

        public override int GetHashCode()
        {
            return (Name ?? String.Empty).GetHashCode() ^ (Definition ?? String.Empty).GetHashCode();
        }

        private enum XmlName
        {
            XRefName,
            XRefDef
        }
    }
}
