/*
 * Wraps a TextInset element and exposes its unique, its source file, its auto-update flag and a
 * module id held in the SFMIFModuleId attribute. MoveTo reattaches the element under another
 * parent. SetLinkFileProperties replaces the inset's link children with a new source file, a
 * last-update value and auto-update set to Yes, placed directly after the Unique element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace SingleFeeder
{
    public class MIFTextInset : MIFElementBase
    {
        public MIFTextInset(XmlElement textInset) :
            base(textInset, MIFElementName.TextInset)
        {
        }
        public int Unique
        {
            get
            {
                return GetUniqueElementValue();
            }
        }
        public string SourceFile
        {
            get
            {
                return GetAttributeValue(XmlName.TiSrcFile, MIFSFXmlAttribute.SFMIFString);
            }
        }
        public bool AutoUpdate
        {
            get
            {
                return GetElementBooleanValue(XmlName.TiAutoUpdate);
            }
        }

        public int ModuleId
        {
            // The module id is an attribute on the inset element, so it does not change the
            // inset's MIF child elements.
            get { return this.GetAttributeIntValue(MIFSFXmlAttribute.SFMIFModuleId); }
            set { SetAttributeValue(MIFSFXmlAttribute.SFMIFModuleId, value.ToString()); }
        }

        public void MoveTo(XmlElement newParent)
        {
            // Detaches the element from its current parent and appends it as the last child of
            // newParent; the element must have a parent.
            newParent.AppendChild(xmlElement.ParentNode.RemoveChild(xmlElement));
        }

        /// <summary>
        /// Sets / updates the file link inside a text inset
        /// </summary>
        /// <param name="sourceFile">Source file name</param>
        /// <param name="container">The container.</param>
        public void SetLinkFileProperties(string sourceFile, MIFContainerBase container)
        {
            // Existing link children are removed first, so a repeated call does not leave
            // duplicates.
            List<XmlElement> existingLinkProperties = SelectNodes<XmlElement>(
                    XmlExtensions.GetMultiElementNameStatement(XmlName.TiSrcFile, XmlName.TiLastUpdate, XmlName.TiAutoUpdate)).ToList();
            existingLinkProperties.ForEach(child => child.Remove());

            XmlElement uniqueElement = SelectNodes<XmlElement>(MIFElementName.Unique).FirstOrDefault();

            if (uniqueElement != null)
            {
                // The variable is reused as the insertion anchor, so the new children follow
                // Unique in the order TiSrcFile, TiLastUpdate, TiAutoUpdate.
                uniqueElement = AppendStringElement(container, XmlName.TiSrcFile, sourceFile, uniqueElement);


                uniqueElement = AppendElementAfter(container, XmlName.TiLastUpdate.ToString(), uniqueElement);
                uniqueElement.InnerText = "0 0";
                AppendBoolElement(container, XmlName.TiAutoUpdate, MIFBoolean.Yes, uniqueElement);
            }
            else
            {
                // At this point the old link children are already gone and no new ones are added.
                Console.WriteLine("WARNING: Unique not found in MIFTextInset.SetLinkFileProperties('{0}')", sourceFile);
            }
        }

        private enum XmlName
        {
            TiSrcFile,
            TiLastUpdate,
            TiAutoUpdate,
        }
    }

}
