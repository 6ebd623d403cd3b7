/*
 * Decides whether two OpenXML elements are structurally equal. Both must have the same element
 * type and the same attributes in the same order, leaving out the listed rsid revision attributes.
 * Their children are then compared pair by pair through recursion, and the child counts must
 * match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace SingleFeeder
{
    internal class OpenXmlElementComparer
    {
        private DocumentFormat.OpenXml.OpenXmlElement element1, element2;

        internal OpenXmlElementComparer(DocumentFormat.OpenXml.OpenXmlElement element1, DocumentFormat.OpenXml.OpenXmlElement element2)
        {
            this.element1 = element1;
            this.element2 = element2;
        }

        /// <summary>
        /// compare the elements and its contents
        /// </summary>
        /// <returns>true: if both elements are equal</returns>
        public bool AreEqual()
        {
            return AreEqual(element1, element2);
        }

        private bool AreEqual(DocumentFormat.OpenXml.OpenXmlElement element1, DocumentFormat.OpenXml.OpenXmlElement element2)
        {
            using (OpenXmlDomReader reader1 = new OpenXmlDomReader(element1, true), reader2 = new OpenXmlDomReader(element2, true))
            {
                // The first Read places each reader on the root element, whose type and attributes
                // are checked before any child.
                reader1.Read();
                reader2.Read();
                if (reader1.ElementType != reader2.ElementType || !AttributesEqual(reader1, reader2))
                {
                    return false;
                }

                bool readChild1 = reader1.ReadFirstChild();
                bool readChild2 = reader2.ReadFirstChild();
                while (readChild1 && readChild2)
                {
                    // Each child is loaded as an element and compared recursively, so an entire
                    // subtree must match and not just the top level.
                    if (!AreEqual(reader1.LoadCurrentElement(), reader2.LoadCurrentElement()))
                    {
                        return false;
                    }
                    readChild1 = reader1.ReadNextSibling();
                    readChild2 = reader2.ReadNextSibling();
                }

                // When one element runs out of children first, for example two children against
                // three, one flag is still true and the elements differ.
                if (readChild1 != readChild2)
                {
                    return false;
                }
            }
            return true;
        }

        // compare the attributes of the current element from both readers
        // skips all attributes listed in ignoreAttributeNames
        private bool AttributesEqual(OpenXmlDomReader reader1, OpenXmlDomReader reader2)
        {
            // Both sides are filtered the same way before the positional comparison, so attributes
            // that differ only in the ignored rsid names still compare as equal.
            return reader1.Attributes.Where(attrib => !ignoreAttributeNames.Contains(attrib.LocalName)).AreEqual(reader2.Attributes.Where(attrib => !ignoreAttributeNames.Contains(attrib.LocalName)));
        }

        /// <summary>
        /// These are Word revision-session ids, which can differ between copies of otherwise
        /// identical content.
        /// </summary>
        string[] ignoreAttributeNames = new String[] { "rsidDel", "rsidP", "rsidR", "rsidRDefault", "rsidRPr" };
    }

    internal static class OpenXmlElementComparerExtensions
    {
        internal static bool AreEqual(this IEnumerable<OpenXmlAttribute> attributes, IEnumerable<OpenXmlAttribute> otherAttributes)
        {
            // Checking the counts first keeps every ElementAt call below within range for both
            // sequences.
            if (attributes.Count<OpenXmlAttribute>() != otherAttributes.Count<OpenXmlAttribute>())
            {
                return false;
            }
            for (int i = 0; i < attributes.Count(); i++)
            {
                OpenXmlAttribute attribute1 = attributes.ElementAt(i), attribute2 = otherAttributes.ElementAt(i);
                // Only the local name and value are compared, position by position, so [a=1, b=2]
                // against [b=2, a=1] is unequal.
                if (attribute1.LocalName != attribute2.LocalName || attribute1.Value != attribute2.Value)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
