/*
 * Extension helpers that build "prefix:name" strings from the IDML enum values, and read, write
 * and remove attributes, mostly attributes in the standard XML namespace. Attribute names come
 * from the enum member names through ToString, and values are turned into strings with ToString,
 * so a null value throws.
 */
using System.Xml;
using Ionic.Zip;

namespace SingleFeeder
{
    static class IDMLExtensions
    {
        const string xmlns = "http://www.w3.org/XML/1998/namespace";

        /// <summary>
        /// Example: the element name X with the idPkg namespace gives "idPkg:X".
        /// </summary>
        public static string Xmlns(this IDMLElementName element, IDMLNamespace ns)
        {
            return ns.ToString() + ':' + element;
        }

        public static string Xmlns(this IDMLAttributeName attribute, IDMLNamespace ns)
        {
            return ns.ToString() + ':' + attribute;
        }

        /// <summary>
        /// Stores the id as an xml:SFId attribute through SetAttributeXml.
        /// </summary>
        public static void SetSFId(this XmlElement element, int id)
        {
            element.SetAttributeXml(IDMLAttributeName.SFId, id);
        }
        public static void SetId(this XmlElement element, IDMLAttributeName idAttribute, int id)
        {
            element.SetAttributeXml(idAttribute, id);
        }
        /// <summary>
        /// Writes an attribute with no namespace, named after the enum member.
        /// </summary>
        public static void SetAttribute(this XmlElement element, IDMLAttributeName name, object value)
        {
            element.SetAttribute(name.ToString(), value.ToString());
        }
        public static void SetAttributeXml(this XmlElement element, IDMLAttributeName name, object value)
        {
            //this must be executed in this manner, otherwise the xml:whatever attribute will be saved in this format: '<[Elements] xmlns:xml="http://www.w3.org/XML/1998/namespace" xml:SFId="12">'; it actually needs to be '<[Elements] xml:SFId="12">'
            var attr = element.GetDocument().CreateAttribute(IDMLNamespace.xml.ToString(), name.ToString(), xmlns);
            attr.Value = value.ToString();
            element.SetAttributeNode(attr);
        }
        /// <summary>
        /// Looks the attribute up by local name under the XML namespace URI; returns null when it
        /// is absent.
        /// </summary>
        public static XmlAttribute GetAttributeNodeXml(this XmlElement element, IDMLAttributeName name)
        {
            return element.GetAttributeNode(name.ToString(), xmlns);
        }

        /// <summary>
        /// Returns the value that XmlElement.SetAttribute sets under the given namespace URI.
        /// </summary>
        public static string SetAttribute(this XmlElement element, IDMLAttributeName name, string namespaceUri, object value)
        {
            return element.SetAttribute(name.ToString(), namespaceUri, value.ToString());
        }
        public static void RemoveAttributeXml(this XmlElement element, IDMLAttributeName name)
        {
            element.RemoveAttribute(name.ToString(), xmlns);
        }

        /// <summary>
        /// Compares the prefix text and not the namespace URI, so an attribute that uses a
        /// different prefix for the same URI does not match.
        /// </summary>
        public static bool HasName(this XmlAttribute attrib, IDMLAttributeName name, IDMLNamespace ns)
        {
            return attrib.LocalName == name.ToString() && attrib.Prefix == ns.ToString();
        }
    }
}
