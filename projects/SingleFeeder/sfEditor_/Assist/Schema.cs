/*
 * Wraps an XML schema file loaded from disk and answers lookups over the direct children of its
 * root element. A lookup can fetch a child's name attribute by element name, its function
 * attribute, all element names, or the element carrying a given attribute value. Each lookup
 * returns the first match in document order, or null when nothing matches. Separately,
 * setStylesToDocument merges style definitions into a RadDocument XAML string, and
 * getCurrentParagraph climbs the Telerik document tree from an inline to its paragraph. Neither of
 * these two reads the loaded schema.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Xsl;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.Model;
using Styles = Telerik.Windows.Documents.Model.Styles;
using Telerik.Windows.Documents.Proofing;
using Telerik.Windows.Documents.FormatProviders.Xaml;
using System.Windows;
using SingleFeeder;

namespace sfEditor_.Assist
{
    class Schema
    {
        private string path;
        private XmlDocument xDoc = null;

        /// <summary>
        /// If loading fails, a message is shown and xDoc stays an empty XmlDocument with no root
        /// element, so the root-based lookups below depend on a successful load.
        /// </summary>
        public Schema(string path)
        {
            try { 
                this.path = path;
	            xDoc = new XmlDocument();
	            xDoc.Load(path);
            } catch(Exception e) { 
                MessageBox.Show(string.Format(SharedTextResources.XMLSchema_msgCouldNotBeLoaded_Format, e.Message));
            }
        }

        /// <summary>
        /// Finds the first root child named elementName that has a name attribute and returns the
        /// attribute node itself, not just its value. Matching children that lack a name attribute
        /// are passed over.
        /// </summary>
        public XmlAttribute getRealNameFromXMLElement(string elementName)
        {
            
            XmlElement root = xDoc.DocumentElement;
            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.Name == elementName)
                {
                    if (node.Attributes.Count > 0)
                    {
                        foreach (XmlAttribute attribute in node.Attributes)
                        {
                            if (attribute.Name == "name")
                            {
                                return attribute;
                            }
                        }
                    }
                }
            }

            return null;
        }

        private void updateXMLSchema()
        {
            this.xDoc.Save(this.path);
        }

        /// <summary>
        /// Appends the names of node's direct children to the list; text and comment children add
        /// names such as #text and #comment. The list is not cleared first.
        /// </summary>
        public void getAllowedChildNodes(XmlNode node,ref List<string> children)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
               children.Add(child.Name);
            }
        }

        /// <summary>
        /// Only children that have child nodes of their own are considered, so an empty element
        /// with a matching name yields null.
        /// </summary>
        public string getFunctionTypeFromElementName(string elementName)
        {
            XmlElement root = xDoc.DocumentElement;
            foreach (XmlNode child in root.ChildNodes)
            {
                if (child.HasChildNodes && child.Name == elementName)
                {
                    foreach (XmlAttribute attribute in child.Attributes)
                    {
                        if (attribute.Name == "function")
                        {
                            return attribute.Value;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Appends the name of each root child, without clearing the list or removing duplicates.
        /// </summary>
        public void getXMLElements(ref List<string> elements)
        {
            XmlElement root = xDoc.DocumentElement;
            foreach (XmlNode child in root.ChildNodes)
            {
                elements.Add(child.Name);
            }
        }

        /// <summary>
        /// If the inline's parent is not a Paragraph, the search continues from the grandparent
        /// cast to Inline. The tree is therefore climbed two levels per step until a Paragraph
        /// parent is found.
        /// </summary>
        public Telerik.Windows.Documents.Model.Paragraph getCurrentParagraph(Telerik.Windows.Documents.Model.Inline currentInline)
        {
            if (currentInline.Parent as Paragraph != null)
            {
                return (currentInline.Parent as Paragraph);
            }
            else
            {
                DocumentElement parent = currentInline.Parent;
                return getCurrentParagraph(parent.Parent as Inline);
            }
        }

        /// <summary>
        /// stylesXAML and styleNames are parallel, so entry i of each describes one style. A style
        /// counts as already present when any attribute of any grandchild of the document root
        /// equals its name. Otherwise the first child of the style XAML's root is imported and
        /// appended under the t:RadDocument.Styles node. Example: with names A and B, where A is
        /// already in the document, A is left alone and B is appended. The result is an empty
        /// string if any style XAML fails to parse, which drops the styles merged before it.
        /// </summary>
        public string setStylesToDocument(string documentXAML,List<string> stylesXAML,List<string> styleNames)
        {

            XmlDocument doccument = new XmlDocument();
            doccument.LoadXml(documentXAML);
            XmlElement root = doccument.DocumentElement;

            bool styleAlreadyApplied = false;
            XmlNode parentNodeForStyles =null;

            for (int i = 0; i < stylesXAML.Count;i++)
            { 

                styleAlreadyApplied = false;
       
                foreach(XmlNode node in root.ChildNodes)
                {
                    // Set by the inner scan; once a match is found, it ends the outer scan at the
                    // next child.
                    if(styleAlreadyApplied){break;}
                    if (node.HasChildNodes){
                        
                        // The styles node is remembered while scanning; the append below looks it
                        // up, or creates it, when it is still unset.
                        if(node.Name == "t:RadDocument.Styles"){
                            parentNodeForStyles = node;
                        }

                        // Any attribute value counts as a match, not only a name attribute.
                        foreach(XmlNode child in node.ChildNodes){
                            if (child.Attributes.Count > 0)
                            {
                                foreach (XmlAttribute attr in child.Attributes)
                                {
                                    if (attr.Value == styleNames[i])
                                    {
                                        styleAlreadyApplied = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }


                if(!styleAlreadyApplied){
                	XmlNode parentChild = null;
                    XmlDocument doc = new XmlDocument();
                    try { 
                        doc.LoadXml(stylesXAML[i]);
                    }catch(Exception e) {
                        Console.Error.Write("SyleXAML konnte nicht geladen werden!.\r\n" + e.Message + " at " + e.StackTrace);
                        return "";
                    }
                    XmlElement rootChild = doc.DocumentElement;
		            parentChild = rootChild.FirstChild;
		            XmlNode importedNode = doccument.ImportNode(parentChild,true);
		            // A Styles node with no children is not seen by the scan above, because that
		            // scan requires child nodes, so it is looked for again here before a new one
		            // is made.
		            if (parentNodeForStyles == null)
		            {
		                foreach (XmlNode node in root.ChildNodes)
		                {
		                    if (node.Name == "t:RadDocument.Styles") { parentNodeForStyles = node; break; }
		                }
		                if (parentNodeForStyles == null)
		                {
		                    // The new node uses the namespace bound to the root's t prefix and is
		                    // placed first among the root's children.
		                    parentNodeForStyles = root.PrependChild(doccument.CreateElement("t:RadDocument.Styles", root.GetNamespaceOfPrefix("t")));
		                }
		            }
		            parentNodeForStyles.AppendChild(importedNode);
                } 
            }

            // Returns the OuterXml of the edited copy; the input string itself is not changed.
            return doccument.OuterXml;
        }

        /// <summary>
        /// Returns the first root child with any attribute whose value equals realName. Attributes
        /// is null for non-element nodes, hence the null check.
        /// </summary>
        public XmlNode getXMLElementFromRealName(string realName)
        {
            XmlElement root = xDoc.DocumentElement;
            foreach (XmlNode child in root.ChildNodes)
            {
                if (child.Attributes != null && child.Attributes.Count > 0)
                {
                    foreach (XmlAttribute attribute in child.Attributes)
                    {
                        if (attribute.Value == realName)
                        {
                            return child;
                        }
                    }
                }
            }

            return null;
        }
    }
}
