/*
 * Returns the element kinds allowed under a given element: a base element may hold only Kapitel,
 * and every other kind gets an empty list.
 */
using System.Collections.Generic;


namespace SFEditorBase
{
    class XMLSFElementHelper
    {
        public static List<sfElement> getAllowedChildrenForElement(XMLSFElement xmlsfelement)
        {
            List<sfElement> children = new List<sfElement>();

            if (xmlsfelement.element == sfElement.baseElement)
            {
                children.Add(sfElement.Kapitel);
            }
            return children;
        }
    }
}
