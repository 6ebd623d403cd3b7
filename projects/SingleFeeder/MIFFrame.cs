/*
 * Wraps a MIF Frame element, reads its ID child, and lists the frame's text-bearing children,
 * either text rectangles or qualifying import objects, as IMIFTextRect values in document order.
 */
using System;
using System.Linq;
using System.Xml;

namespace SingleFeeder
{
    public class MIFFrame : MIFElementBase
    {
        MIFContainerBase container;

        public MIFFrame(XmlElement xmlElement, MIFContainerBase container)
            : base(xmlElement, MIFElementName.Frame)
        {
            this.container = container;
        }

        private enum XmlName
        {
            ID,
        }


        public int Id { get { return GetElementIntValue(XmlName.ID); } }
        /// <summary>
        /// Each access runs the XPath query again and builds new wrapper objects.
        /// </summary>
        public IMIFTextRect[] TextRects {
            get {
                // Keeps direct children that are TextRect elements, or ImportObject elements that
                // either have an SFMIFInsets/SFMIFInset child meeting MIFImportObject's inset
                // condition or meet its external-file condition.
                return SelectNodes<XmlElement>(String.Format("*[self::{0} or (self::{1} and ({2}/{3}[{4}] or {5}))]", MIFElementName.TextRect, MIFElementName.ImportObject, MIFElementName.SFMIFInsets, MIFElementName.SFMIFInset, MIFImportObject.InsetTypeWithGraphicTypeCondition(true), MIFImportObject.ExternalFileGraphicTypeCondition()))
                .Select(element =>
                {
                    IMIFTextRect textRect;
                    if (element.Name != MIFElementName.TextRect.ToString())
                    {
                        // Import objects need the container, so the frame's container is passed
                        // on.
                        var importObject = new MIFImportObject(element, container, -1);
                        textRect = importObject;
                    }
                    else
                    {
                        textRect = new MIFTextRect(element);
                    }
                    return textRect;
                })
                .ToArray();
            }
        }
    }
}
