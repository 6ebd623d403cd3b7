using System.Xml;

namespace SingleFeeder
{
    /// <summary>
    /// Base class for low level operation with xml element
    /// responsible for assigning or detecting custom id of element
    /// </summary>
    internal class IDMLElement
    {
        // underlying xml element
        protected XmlElement element;
        protected IDMLContainer container;

        internal IDMLElement(XmlElement element, IDMLContainer container)
        {
            this.element = element;
            this.container = container;
        }

        /// <summary>
        /// Both Apply methods return the id they were given so callers can assign and use it in one
        /// expression.
        /// </summary>
        protected int ApplySFId(int id)
        {
            // set value for sf_id attribute
            element.SetSFId( id);
            return id;
        }

        protected int ApplyId(IDMLAttributeName idAttribute, int id)
        {
            element.SetId(idAttribute, id);
            return id;
        }

        protected int DetectSFId()
        {
            return DetectId(IDMLAttributeName.SFId);
        }

        /// <summary>
        /// The attribute is looked up in the xml namespace; the value returned when it is missing
        /// depends on GetAttributeIntValue.
        /// </summary>
        protected int DetectId(IDMLAttributeName idAttribute)
        {
            return element.GetAttributeIntValue(idAttribute.Xmlns(IDMLNamespace.xml));
        }
    }
}
