/*
 * Text frame element from an IDML spread, with no members beyond IDMLElement.
 */
using System.Xml;

namespace SingleFeeder
{
    class IDMLTextFrame : IDMLElement
    {
        public IDMLTextFrame(XmlElement element, IDMLContainer container) : base(element, container)
        {
        }
    }
}
