/*
 * Rectangle element from an IDML spread, relying entirely on IDMLElement's behaviour.
 */
using System.Xml;

namespace SingleFeeder
{
    class IDMLRectangle : IDMLElement
    {
        public IDMLRectangle(XmlElement element, IDMLContainer container) : base(element, container)
        {

        }
    }
}
