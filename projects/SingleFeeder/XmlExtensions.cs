using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;

namespace SingleFeeder
{
    /// <summary>
    /// XPath helpers over XmlNode. A path is given as its steps (element names, enum values,
    /// "." or ".."), which are joined with '/'; an attribute path ends with the attribute name.
    /// </summary>
    public static class XmlExtensions
    {
        #region Namespaces

        /// <summary>
        /// The namespace prefixes registered for each document, used by every query on it.
        /// </summary>
        private static readonly ConditionalWeakTable<XmlDocument, XmlNamespaceManager> namespaceManagers = new ConditionalWeakTable<XmlDocument, XmlNamespaceManager>();

        /// <summary>
        /// Registers prefix/URI pairs, given one after the other, for the queries on this document.
        /// </summary>
        public static void RegisterNamespaces(this XmlDocument document, params string[] prefixesAndUris)
        {
            XmlNamespaceManager manager = namespaceManagers.GetValue(document, doc => new XmlNamespaceManager(doc.NameTable));
            for (int i = 0; i + 1 < prefixesAndUris.Length; i += 2)
            {
                if (manager.LookupNamespace(prefixesAndUris[i]) != prefixesAndUris[i + 1])
                    manager.AddNamespace(prefixesAndUris[i], prefixesAndUris[i + 1]);
            }
        }

        public static void UnregisterNamespaces(this XmlDocument document)
        {
            namespaceManagers.Remove(document);
        }

        private static XmlNamespaceManager GetNamespaceManager(XmlNode node)
        {
            XmlNamespaceManager manager;
            XmlDocument document = node.GetDocument();
            return document != null && namespaceManagers.TryGetValue(document, out manager) ? manager : null;
        }

        #endregion

        #region Paths

        public static string GetPath(params object[] namesPath)
        {
            return string.Join("/", namesPath.Select(name => name.ToString()));
        }

        /// <summary>
        /// One step that matches an element of any of the names, e.g. "*[self::a or self::b]".
        /// </summary>
        public static string GetMultiElementNameStatement(this object[] names)
        {
            return string.Format("*[{0}]", string.Join(" or ", names.Select(name => "self::" + name)));
        }

        public static string GetMultiElementNameStatement(object name, params object[] names)
        {
            return new[] { name }.Concat(names).ToArray().GetMultiElementNameStatement();
        }

        /// <summary>
        /// For attributes (T is XmlAttribute) the last name of the path is the attribute's.
        /// </summary>
        public static IEnumerable<T> SelectNodes<T>(this XmlNode node, params object[] namesPath)
        {
            XmlNamespaceManager manager = GetNamespaceManager(node);
            if (typeof(T) == typeof(XmlAttribute))
                namesPath = namesPath.Take(namesPath.Length - 1).Concat(new object[] { "@" + namesPath.Last() }).ToArray();
            string path = GetPath(namesPath);
            XmlNodeList nodes = manager != null ? node.SelectNodes(path, manager) : node.SelectNodes(path);
            return nodes.OfType<T>();
        }

        public static bool HasNode<T>(this XmlNode node, params object[] namesPath)
        {
            return node.SelectNodes<T>(namesPath).Any();
        }

        /// <summary>
        /// The first child element of the name, or null.
        /// </summary>
        public static XmlElement ChildElement(this XmlNode node, object name)
        {
            return node.ChildNodes.OfType<XmlElement>().FirstOrDefault(child => child.Name == name.ToString());
        }

        #endregion

        #region Values

        /// <summary>
        /// The text of the first element on the path, or null when there is none.
        /// </summary>
        public static string GetElementValue(this XmlNode node, params object[] namesPath)
        {
            XmlNode element = node.SelectNodes<XmlNode>(namesPath).FirstOrDefault();
            return element != null ? element.InnerText : null;
        }

        /// <summary>
        /// The value of the attribute named last in the path, or null when there is none.
        /// </summary>
        public static string GetAttributeValue(this XmlNode node, params object[] namesPath)
        {
            XmlAttribute attribute = node.SelectNodes<XmlAttribute>(namesPath).FirstOrDefault();
            return attribute != null ? attribute.Value : null;
        }

        public static int GetElementIntValue(this XmlNode node, params object[] namesPath)
        {
            return ParseInt(node.GetElementValue(namesPath));
        }

        public static short GetElementInt16Value(this XmlNode node, params object[] namesPath)
        {
            short value;
            string text = node.GetElementValue(namesPath);
            return text != null && short.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : (short)0;
        }

        public static double GetElementDoubleValue(this XmlNode node, params object[] namesPath)
        {
            return ParseDouble(node.GetElementValue(namesPath));
        }

        public static T GetElementEnumValue<T>(this XmlNode node, params object[] namesPath) where T : struct, IConvertible
        {
            return ParseEnum<T>(node.GetElementValue(namesPath)) ?? default(T);
        }

        public static T? GetElementEnumValueNullable<T>(this XmlNode node, params object[] namesPath) where T : struct, IConvertible
        {
            return ParseEnum<T>(node.GetElementValue(namesPath));
        }

        public static int GetAttributeIntValue(this XmlNode node, params object[] namesPath)
        {
            return ParseInt(node.GetAttributeValue(namesPath));
        }

        public static double GetAttributeDoubleValue(this XmlNode node, params object[] namesPath)
        {
            return ParseDouble(node.GetAttributeValue(namesPath));
        }

        public static T GetAttributeEnumValue<T>(this XmlNode node, params object[] namesPath) where T : struct, IConvertible
        {
            return ParseEnum<T>(node.GetAttributeValue(namesPath)) ?? default(T);
        }

        public static T? GetAttributeEnumValueNullable<T>(this XmlNode node, params object[] namesPath) where T : struct, IConvertible
        {
            return ParseEnum<T>(node.GetAttributeValue(namesPath));
        }

        /// <summary>
        /// Numbers are read with the invariant culture; a missing or unreadable value gives 0.
        /// </summary>
        private static int ParseInt(string text)
        {
            int value;
            return text != null && int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        private static double ParseDouble(string text)
        {
            double value;
            return text != null && double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        private static T? ParseEnum<T>(string text) where T : struct
        {
            T value;
            return text != null && Enum.TryParse(text.Trim(), out value) ? value : (T?)null;
        }

        #endregion

        #region Tree changes

        /// <summary>
        /// The document of the node; the node itself when it is a document.
        /// </summary>
        public static XmlDocument GetDocument(this XmlNode node)
        {
            return node as XmlDocument ?? node.OwnerDocument;
        }

        public static T InsertAfterSelf<T>(this XmlNode node, T newNode) where T : XmlNode
        {
            return node.ParentNode.InsertAfter(newNode, node) as T;
        }

        public static T InsertBeforeSelf<T>(this XmlNode node, T newNode) where T : XmlNode
        {
            return node.ParentNode.InsertBefore(newNode, node) as T;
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

        /// <summary>
        /// Takes the node out of its parent; a node without parent stays as it is.
        /// </summary>
        public static void Remove(this XmlNode node)
        {
            if (node.ParentNode != null)
                node.ParentNode.RemoveChild(node);
        }

        #endregion
    }
}
