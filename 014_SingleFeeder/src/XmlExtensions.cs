using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace SingleFeeder
{
    /// <summary>
    /// XPath helpers over a names path: the parts (enum members, strings, '/' for any depth,
    /// '.' and '..') are joined with '/', so ('/', Unique) selects "//Unique". When attributes
    /// are read, the last part is the attribute name. Missing or unreadable numbers give -1.
    /// </summary>
    public static class XmlExtensions
    {
        #region Paths
        private static string GetXPath(object[] namesPath, bool lastIsAttribute)
        {
            string[] parts = namesPath.Select(part => part.ToString()).ToArray();
            if (lastIsAttribute && parts.Length > 0 && !parts[parts.Length - 1].StartsWith("@"))
            {
                parts[parts.Length - 1] = "@" + parts[parts.Length - 1];
            }
            return String.Join("/", parts);
        }

        public static IEnumerable<T> SelectNodes<T>(this XmlNode node, params object[] namesPath)
        {
            XmlNodeList nodes = node.SelectNodes(GetXPath(namesPath, typeof(T) == typeof(XmlAttribute)));
            return (nodes == null) ? Enumerable.Empty<T>() : nodes.OfType<T>();
        }

        public static bool HasNode<T>(this XmlNode node, params object[] namesPath)
        {
            return node.SelectNodes<T>(namesPath).Any();
        }

        /// <summary>
        /// A step that matches any of the names, e.g. "*[self::A or self::B]".
        /// </summary>
        public static string GetMultiElementNameStatement(params object[] names)
        {
            return String.Format("*[{0}]", String.Join(" or ", names.Select(name => "self::" + name).ToArray()));
        }
        #endregion Paths

        #region Elements
        public static string GetElementValue(this XmlNode node, params object[] namesPath)
        {
            XmlNode found = node.SelectNodes<XmlNode>(namesPath).FirstOrDefault();
            return (found == null) ? null : found.InnerText;
        }

        public static int GetElementIntValue(this XmlNode node, params object[] namesPath)
        {
            return ToInt(node.GetElementValue(namesPath));
        }

        public static double GetElementDoubleValue(this XmlNode node, params object[] namesPath)
        {
            return ToDouble(node.GetElementValue(namesPath));
        }

        public static T GetElementEnumValue<T>(this XmlNode node, params object[] namesPath) where T : struct, IConvertible
        {
            return node.GetElementEnumValueNullable<T>(namesPath) ?? default(T);
        }

        public static T? GetElementEnumValueNullable<T>(this XmlNode node, params object[] namesPath) where T : struct, IConvertible
        {
            return ToEnum<T>(node.GetElementValue(namesPath));
        }

        public static XmlElement ChildElement(this XmlElement element, object name)
        {
            return element.ChildNodes.OfType<XmlElement>().FirstOrDefault(child => child.Name == name.ToString());
        }

        public static T NextSibling<T>(this XmlNode node) where T : XmlNode
        {
            XmlNode sibling = node.NextSibling;
            while (sibling != null && !(sibling is T))
            {
                sibling = sibling.NextSibling;
            }
            return sibling as T;
        }

        public static bool HasName(this XmlNode node, object name)
        {
            return node.Name == name.ToString();
        }

        public static void Remove(this XmlNode node)
        {
            node.ParentNode.RemoveChild(node);
        }
        #endregion Elements

        #region Attributes
        public static string GetAttributeValue(this XmlNode node, params object[] namesPath)
        {
            XmlAttribute found = node.SelectNodes<XmlAttribute>(namesPath).FirstOrDefault();
            return (found == null) ? null : found.Value;
        }

        public static int GetAttributeIntValue(this XmlNode node, params object[] namesPath)
        {
            return ToInt(node.GetAttributeValue(namesPath));
        }

        public static double GetAttributeDoubleValue(this XmlNode node, params object[] namesPath)
        {
            return ToDouble(node.GetAttributeValue(namesPath));
        }

        public static T GetAttributeEnumValue<T>(this XmlNode node, params object[] namesPath) where T : struct, IConvertible
        {
            return node.GetAttributeEnumValueNullable<T>(namesPath) ?? default(T);
        }

        public static T? GetAttributeEnumValueNullable<T>(this XmlNode node, params object[] namesPath) where T : struct, IConvertible
        {
            return ToEnum<T>(node.GetAttributeValue(namesPath));
        }
        #endregion Attributes

        #region Values
        /// <summary>
        /// The first word of the value counts, so "12.0 pt" reads as 12.0.
        /// </summary>
        private static string FirstToken(string value)
        {
            return (value == null) ? null : value.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
        }

        private static int ToInt(string value)
        {
            int result;
            return Int32.TryParse(FirstToken(value), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : -1;
        }

        private static double ToDouble(string value)
        {
            double result;
            return Double.TryParse(FirstToken(value), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : -1;
        }

        private static T? ToEnum<T>(string value) where T : struct, IConvertible
        {
            T result;
            string token = FirstToken(value);
            return (token != null && !token.All(Char.IsDigit) && Enum.TryParse(token, out result)) ? result : (T?)null;
        }
        #endregion Values
    }
}
