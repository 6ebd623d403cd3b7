using System.Collections.Generic;

namespace SFEditorBase
{
    internal class XMLSFElement
    {
        public string name;
        public sfElement element;
        public List<sfElement> allowedChildren;
        public XMLSFElement parent;
        public List<XMLSFElement> children = new List<XMLSFElement>();
        /// <summary>
        /// The parent must be non-null, or the constructor throws.
        /// </summary>
        public XMLSFElement(sfElement element, XMLSFElement parent)
        {
            name = element.ToString();
            this.element = element;
            allowedChildren = XMLSFElementHelper.getAllowedChildrenForElement(this);
            this.parent = parent;
            parent.children.Add(this);
        }

        public XMLSFElement(XMLSFElement parent, string name)
        {
            this.name = name;
            this.parent = parent; // these are just text elements without children
            parent.children.Add(this);
        }
    }
}
