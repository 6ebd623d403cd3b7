/*
 * Wraps one XmlElement of a MIF-style XML tree and gives subclasses typed access to its child
 * elements and attributes. Reads go through path-based extension methods on XmlElement. New nodes
 * are created with the XmlDocument that a MIFContainerBase hands out, so a container is needed for
 * anything that adds elements. String properties are kept in an SFMIFString attribute rather than
 * in inner text, and numbers are written with a leading space. Dispose detaches the wrapped
 * element from its parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Globalization;

namespace SingleFeeder
{
    public class MIFElementBase : IDisposable
    {
        protected XmlElement xmlElement;

        /// <summary>
        /// Checks that the element's tag equals the enum name and throws when it differs. A null
        /// element is accepted and leaves the field null.
        /// </summary>
        public MIFElementBase(XmlElement xmlElement, MIFElementName name)
        {
            if (xmlElement != null)
            {
                if (xmlElement.Name != name.ToString())
                {
                    throw new Exception(String.Format("The Name of the XmlElement does not match: {0} <-> {1}", xmlElement.Name, name));
                }
                this.xmlElement = xmlElement;
            }
        }

        /// <summary>
        /// Creates a detached element in the container's document; each protected constructor below
        /// then attaches it to the parent in its own way.
        /// </summary>
        private MIFElementBase(MIFContainerBase container, MIFElementName name)
        {
            xmlElement = container.GetXmlDocument().CreateElement(name.ToString());
        }

        protected MIFElementBase(MIFContainerBase container, MIFElementName name, MIFElementBase parent)
            : this(container, name)
        {
            parent.xmlElement.AppendChild(xmlElement);
        }

        protected MIFElementBase(MIFContainerBase container, MIFElementName name, MIFElementBase parent, MIFElementBase previousSibling)
            : this(container, name)
        {
            parent.xmlElement.InsertAfter(xmlElement, previousSibling.xmlElement);
        }

        /// <summary>
        /// The int argument is not read; it only makes this signature differ from the insert-after
        /// overload, which has the same other parameters.
        /// </summary>
        protected MIFElementBase(MIFContainerBase container, MIFElementName name, MIFElementBase parent, MIFElementBase nextSibling, int next)
            : this(container, name)
        {
            parent.xmlElement.InsertBefore(xmlElement, nextSibling.xmlElement);
        }

        protected string GetElementValue(params object[] namesPath)
        {
            return xmlElement.GetElementValue(namesPath);
        }
        protected int GetElementIntValue(params object[] namesPath)
        {
            return xmlElement.GetElementIntValue(namesPath);
        }
        protected double GetElementDoubleValue(params object[] namesPath)
        {
            return xmlElement.GetElementDoubleValue(namesPath);
        }
        protected T GetElementEnumValue<T>(params object[] namesPath) where T : struct, IConvertible
        {
            return xmlElement.GetElementEnumValue<T>(namesPath);
        }
        protected T? GetElementEnumValueNullable<T>(params object[] namesPath) where T : struct, IConvertible
        {
            return xmlElement.GetElementEnumValueNullable<T>(namesPath);
        }
        /// <summary>
        /// The enum's numeric value is converted to bool, so any non-zero member reads as true.
        /// </summary>
        protected bool GetElementBooleanValue(params object[] namesPath)
        {
            var boolean = GetElementEnumValue<MIFBoolean>(namesPath);
            return Convert.ToBoolean((int)boolean);
        }
        /// <summary>
        /// The text is split on spaces with empty entries dropped, so " 12.0 pt" gives ["12.0",
        /// "pt"] and index 0 returns "12.0". Returns null when the element is missing or has too
        /// few tokens.
        /// </summary>
        protected string GetElementValueToken(int index, params object[] namesPath)
        {
            string value = GetElementValue(namesPath);
            if (value != null)
            {
                var tokens = value.Split(new String[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length > index)
                {
                    return tokens[index];
                }
            }
            return null;
        }
        /// <summary>
        /// Parses with the invariant culture and returns -1 when the token is missing or not a
        /// number.
        /// </summary>
        protected double GetElementValueTokenDouble(int index, params object[] namesPath)
        {
            double doubleValue;
            string tokenValue = GetElementValueToken(index, namesPath);
            if (tokenValue != null)
            {
                if (Double.TryParse(tokenValue, NumberStyles.Any, CultureInfo.InvariantCulture, out doubleValue))
                {
                    return doubleValue;
                }
            }
            return -1;
        }
        protected int GetElementValueTokenInt(int index, params object[] namesPath)
        {
            int intValue;
            string tokenValue = GetElementValueToken(index, namesPath);
            if (tokenValue != null)
            {
                if (Int32.TryParse(tokenValue, out intValue))
                {
                    return intValue;
                }
            }
            return -1;
        }


        protected int GetUniqueElementValue()
        {
            return GetElementIntValue(MIFElementName.Unique);
        }

        protected string GetAttributeValue(params object[] namesPath)
        {
            return xmlElement.GetAttributeValue(namesPath);
        }
        protected int GetAttributeIntValue(params object[] namesPath)
        {
            return xmlElement.GetAttributeIntValue(namesPath);
        }
        protected double GetAttributeDoubleValue(params object[] namesPath)
        {
            return xmlElement.GetAttributeDoubleValue(namesPath);
        }
        protected T GetAttributeEnumValue<T>(params object[] namesPath) where T : struct, IConvertible
        {
            return xmlElement.GetAttributeEnumValue<T>(namesPath);
        }
        protected T? GetAttributeEnumValueNullable<T>(params object[] namesPath) where T : struct, IConvertible
        {
            return xmlElement.GetAttributeEnumValueNullable<T>(namesPath);
        }
        /// <summary>
        /// A missing or unparsable attribute gives null, which compares unequal to Yes, so the
        /// result is false.
        /// </summary>
        protected bool GetAttributeBooleanValue(params object[] namesPath)
        {
            var boolean = GetAttributeEnumValueNullable<MIFBoolean>(namesPath);
            return boolean == MIFBoolean.Yes && boolean.HasValue;
        }
        protected void SetAttributeValue(object name, string value)
        {
            xmlElement.SetAttribute(name.ToString(), value);
        }
        /// <summary>
        /// Writes the name of the enum member whose value is 1 for true and 0 for false.
        /// </summary>
        protected void SetAttributeBooleanValue(object name, bool value)
        {
            SetAttributeValue(name, ((MIFBoolean)(value ? 1 : 0)).ToString());
        }

        /// <summary>
        /// Changes only the first matching child and returns null without creating anything when
        /// there is none.
        /// </summary>
        protected XmlElement SetElementValue(object name, String value)
        {
            var element = GetElement(name);
            if (element != null)
            {
                element.InnerText = value;
            }
            return element;
        }

        private XmlElement GetElement(object name)
        {
            var element = SelectNodes<XmlElement>(name.ToString()).FirstOrDefault();
            return element;
        }

        /// <summary>
        /// Returns null and adds nothing when the container is null, because the container supplies
        /// the document that creates the node.
        /// </summary>
        protected XmlElement AppendElement(MIFContainerBase container, object name, String innerText)
        {
            if (container != null)
            {
                var element = AppendElement(container, name);
                element.InnerText = innerText;
                return element;
            }
            return null;
        }

        private XmlElement AppendElement(MIFContainerBase container, object name)
        {
            var element = (XmlElement)xmlElement.AppendChild(container.GetXmlDocument().CreateElement(name.ToString()));
            return element;
        }

        /// <summary>
        /// Updates the inner text of an existing child when there is one; otherwise it appends a
        /// new child.
        /// </summary>
        protected XmlElement SetOrAppendElement(MIFContainerBase container, object name, String value)
        {
            var element = SetElementValue(name, value);
            if (element == null)
            {
                element = AppendElement(container, name, value);
            }
            return element;
        }

        /// <summary>
        /// Unlike SetOrAppendElement, the value is stored in the SFMIFString attribute. A new child
        /// goes after refElementBefore when one is given; otherwise it goes at the end.
        /// </summary>
        protected XmlElement SetOrAppendStringElement(MIFContainerBase container, object name, String value, XmlElement refElementBefore = null)
        {
            var element = GetElement(name);
            if (element == null)
            {
                if (refElementBefore == null)
                {
                    element = AppendElement(container, name);
                }
                else
                {
                    element = AppendElementAfter(container, name.ToString(), refElementBefore);
                }
            }
            SetStringAttributeValue(element, value);
            return element;
        }

        /// <summary>
        /// Always adds a new child, even when a child with the same name exists, and returns null
        /// when the container is null.
        /// </summary>
        protected XmlElement AppendStringElement(MIFContainerBase container, object name, String value, XmlElement refElementBefore = null)
        {
            if (container != null)
            {
                XmlElement element;
                if (refElementBefore == null)
                {
                    element = AppendElement(container, name);
                }
                else
                {
                    element = AppendElementAfter(container, name.ToString(), refElementBefore);
                }
                SetStringAttributeValue(element, value);
                return element;
            }
            return null;
        }
        private void SetStringAttributeValue(XmlElement element, String value)
        {
            if (element != null)
            {
                element.SetAttribute(MIFSFXmlAttribute.SFMIFString.ToString(), value);
            }
        }

        protected void AppendBoolElement(MIFContainerBase container, object name, MIFBoolean boolValue, XmlElement refElementBefore = null)
        {
            if (refElementBefore == null)
            {
                AppendElement(container, name, boolValue.ToString());
            }
            else
            {
                var element = AppendElementAfter(container, name.ToString(), refElementBefore);
                element.InnerText = boolValue.ToString();
            }
        }

        /// <summary>
        /// Builds a format of "0." followed by numberOfDecimals characters, '0' when fixedLength
        /// and '#' otherwise. For 3.5 with 2 decimals, fixed gives "0.00", so the text is " 3.50",
        /// and non-fixed gives "0.##", so the text is " 3.5".
        /// </summary>
        protected void AppendDoubleElement(MIFContainerBase container, object name, double value, int numberOfDecimals, bool fixedLength)
        {
            var c = fixedLength ? '0' : '#';
            var format = "0.".PadRight(numberOfDecimals + 2, c);
            AppendElement(container, name, ' ' + value.ToString(format, CultureInfo.InvariantCulture));
        }

        protected void AppendIntElement(MIFContainerBase container, object name, int value)
        {
            AppendElement(container, name, ' ' + value.ToString());
        }

        protected IEnumerable<T> SelectNodes<T>(params object[] namesPath)
        {
            return xmlElement.SelectNodes<T>(namesPath);
        }

        protected bool HasNode<T>(params object[] namesPath)
        {
            return xmlElement.HasNode<T>(namesPath);
        }

        /// <summary>
        /// Returns a font only when exactly one element matches. Zero matches or several give null.
        /// </summary>
        protected MIFFont GetFont(params object[] namesPath)
        {
            var nodes = SelectNodes<XmlElement>(namesPath);
            if (nodes.Count() == 1)
            {
                return new MIFFont(nodes.First());
            }
            return null;
        }

        protected XmlElement AppendElementBefore(MIFContainerBase container, string name, MIFElementBase refElement)
        {
            return (XmlElement)xmlElement.InsertBefore(container.GetXmlDocument().CreateElement(name), refElement.xmlElement);
        }

        protected XmlElement AppendElementAfter(MIFContainerBase container, string name, XmlElement refElement)
        {
            return (XmlElement)xmlElement.InsertAfter(container.GetXmlDocument().CreateElement(name), refElement);
        }

        protected void AllowChildren()
        {
            SetAttributeValue(MIFSFXmlAttribute.SFMIFAllowChildren, MIFBoolean.Yes.ToString());
        }

        /// <summary>
        /// The element must have a parent, because it is removed through ParentNode.
        /// </summary>
        public void Dispose()
        {
            xmlElement.ParentNode.RemoveChild(xmlElement);
        }

        public void SetIsInModuleRange(bool value)
        {
            SetAttributeBooleanValue(MIFSFXmlAttribute.SFInModuleRange, value);
        }
        public bool GetIsInModuleRange()
        {
            return GetAttributeBooleanValue(MIFSFXmlAttribute.SFInModuleRange);
        }
    }
}
