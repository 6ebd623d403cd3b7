/*
 * Wraps a TextRect element and exposes its ID child as an integer.
 */
using System.Xml;

namespace SingleFeeder
{
    public class MIFTextRect : MIFElementBase, IMIFTextRect
    {
        public MIFTextRect(XmlElement xmlElement) : base(xmlElement, MIFElementName.TextRect)
        {
        }

        public int Id { get { return GetElementIntValue(XmlName.ID); } }

        private enum XmlName
        {
            ID
        }
    }
}
