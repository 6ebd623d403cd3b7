/*
 * Group element from an IDML spread, with all behaviour inherited from IDMLElement.
 */
using System.Xml;

namespace SingleFeeder
{
    class IDMLGroup : IDMLElement
    {
        public IDMLGroup(XmlElement element, IDMLContainer container) : base(element, container)
        {
        }
    }
}
