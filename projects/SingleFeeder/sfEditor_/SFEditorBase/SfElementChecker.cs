/*
 * Works out which structural elements may be inserted at the current selection of the editor's
 * FlowDocument and builds context-menu items for them. It also provides static helpers for XML
 * attribute lookups and for locating paragraph breaks in the editor's text. Sections carry their
 * element type in Tag, such as "chapter". The two getAllowedChildsForParent overloads encode the
 * hierarchy: the document root allows "Kapitel" and a chapter allows "Paragraph".
 * getXmlNameForRealName maps those menu names back to tag names. Names offered for several
 * selected blocks are merged into one list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml;

namespace sfEditor_.SFEditorBase
{
    public class SfElementChecker
    {
        private string xaml = "";
        private Editor mainWin = null;

        public SfElementChecker(string xaml, Editor mainWin)
        {
            this.xaml = xaml;
            this.mainWin = mainWin;
        }

        /// <summary>
        /// Walks the document's top-level blocks. A selected paragraph directly in the document
        /// offers the root's children. A top-level Section offers the children allowed by the
        /// section that directly holds its first selected paragraph, but only when all selected
        /// paragraphs in it share one section Tag. Items from all blocks accumulate in a single
        /// list.
        /// </summary>
        public List<MenuItem> getPossibleChildElementsForSelection()
        {
            List<MenuItem> menuItems = new List<MenuItem>();
            bool wasThereAnyPara = false;
            foreach (Block block in mainWin.currentTextbox.Document.Blocks)
            {
                Paragraph currentPara = (block as Paragraph);
                if (currentPara != null)
                {
                    // Only paragraphs whose start lies inside the selection count, so a selection
                    // that begins mid-paragraph skips that paragraph.
                    if (mainWin.currentTextbox.Selection.Contains(currentPara.ContentStart))
                    {
                        if ((currentPara.Parent as Section) != null)
                        {
                            if ((currentPara.Parent as Section).Tag != null)
                            {
                                Section parentSection = (currentPara.Parent as Section);
                                if (parentSection.Tag == "chapter")
                                {
                                    foreach (string allowedChildForParent in getAllowedChildsForParent(sfElements.Kapitel))
                                    {
                                        string name = allowedChildForParent;
                                        MenuItem item = new MenuItem();
                                        item.Header = name;
                                        menuItems.Add(item);
                                    }
                                }
                            }
                        }
                        else
                        {
                            foreach (string allowedChildForParent in getAllowedChildsForParent(sfElements.None))
                            {
                                string name = allowedChildForParent;
                                bool foundEqualInList = false;
                                foreach (MenuItem item in menuItems)
                                {
                                    MenuItem w = item;
                                    if (w.Header == name)
                                        foundEqualInList = true;
                                }
                                if (!foundEqualInList)
                                {
                                    MenuItem item = new MenuItem();
                                    item.Header = name;
                                    menuItems.Add(item);
                                }
                            }
                        }
                    }
                }
                else
                {
                    Section section = (block as Section);
                    if (section != null)
                    {
                        List<Paragraph> paras = new List<Paragraph>();
                        // Collects selected paragraphs at any nesting depth. Each collected
                        // paragraph comes from a Section's Blocks, so its Parent is a Section,
                        // which the casts below rely on.
                        getParaFromTextSelection(mainWin.currentTextbox.Selection, section, ref paras);
                        if (paras.Count > 0)
                        {
                            bool appartsFromOtherSection = false;
                            foreach (Paragraph para in paras)
                            {
                                foreach (Paragraph paraInner in paras)
                                {
                                    // Compares every pair of selected paragraphs; a single
                                    // mismatched section Tag suppresses all suggestions for this
                                    // section.
                                    if ((paraInner.Parent is Section) && (para.Parent as Section).Tag != (paraInner.Parent as Section).Tag)
                                    {
                                        appartsFromOtherSection = true;
                                    }
                                }
                            }
                            if (!appartsFromOtherSection)
                            {
                                // When the first paragraph's section has no Tag, or its tag is
                                // unknown to the string overload, nothing is offered.
                                object firstTag = (paras[0].Parent as Section).Tag;
                                List<string> allowedChilds = (firstTag != null) ? getAllowedChildsForParent(firstTag.ToString()) : null;
                                foreach (string allowedChildForParent in allowedChilds ?? new List<string>())
                                {
                                    string name = allowedChildForParent;
                                    bool foundEqualInList = false;
                                    foreach (MenuItem item in menuItems)
                                    {
                                        MenuItem w = item;
                                        if (w.Header == name)
                                            foundEqualInList = true;
                                    }
                                    if (!foundEqualInList)
                                    {
                                        MenuItem item = new MenuItem();
                                        item.Header = name;
                                        menuItems.Add(item);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return menuItems;
        }

        /// <summary>
        /// Maps menu names to the tag names used on sections; any other name gives an empty string.
        /// </summary>
        public static string getXmlNameForRealName(string realName)
        {
            if (realName == "Kapitel")
            {
                return "chapter";
            }
            else if (realName == "Paragraph")
            {
                return "para";
            }
            else
                return "";
        }

        /// <summary>
        /// Adds each paragraph under s whose start lies in the selection, in document order and
        /// depth first. Nested sections are searched recursively, and other block types are
        /// skipped.
        /// </summary>
        public void getParaFromTextSelection(TextSelection ts, Section s, ref List<Paragraph> paras)
        {
            Paragraph currentPara = null;
            foreach (Block block in s.Blocks)
            {
                currentPara = (block as Paragraph);
                if (currentPara != null)
                {
                    if (ts.Contains(currentPara.ContentStart))
                    {
                        paras.Add(currentPara);
                    }
                }
                else
                {
                    Section currentSection = (block as Section);
                    if (currentSection != null)
                    {
                        getParaFromTextSelection(ts, currentSection, ref paras);
                    }
                }
            }
        }

        /// <summary>
        /// An unknown tag gives null, which the caller treats as having no allowed children. The
        /// empty string stands for the document root.
        /// </summary>
        private List<string> getAllowedChildsForParent(string element)
        {
            if (element == "chapter")
            {
                return getAllowedChildsForParent(sfElements.Kapitel);
            }
            else if (element == "")
            {
                return getAllowedChildsForParent(sfElements.None);
            }
            else if (element == "para")
            {
                return getAllowedChildsForParent(sfElements.Paragraph);
            }
            return null;
        }

        /// <summary>
        /// Each parent allows at most one child type; Paragraph allows none, so it gets an empty
        /// list.
        /// </summary>
        private List<string> getAllowedChildsForParent(sfElements element)
        {
            List<string> possibleChildElemens = new List<string>();

            if (element == sfElements.Kapitel)
            {
                possibleChildElemens.Add("Paragraph");
            }
            if (element == sfElements.None)
            {
                possibleChildElemens.Add("Kapitel");
            }
            return possibleChildElemens;
        }

        /// <summary>
        /// Searches the descendants of currentNode, but not currentNode itself, depth first in
        /// document order. A node matches when any attribute value (not name) equals contains
        /// exactly. A node's own attributes are checked before its subtree, so a matching ancestor
        /// wins over its descendants. Returns null if nothing matches.
        /// </summary>
        public static XmlNode getFirstXmlElementWhichContainsTag(string contains, XmlNode currentNode)
        {
            XmlNode result = null;
            foreach (XmlNode node in currentNode.ChildNodes)
            {
                if (node.Attributes != null)
                {
                    foreach (XmlAttribute attr in node.Attributes)
                    {
                        if (attr.Value == contains)
                        {
                            return node;
                        }
                    }
                }
                result = getFirstXmlElementWhichContainsTag(contains, node);
                if (result != null)
                {
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Same walk as getFirstXmlElementWhichContainsTag, but every match is appended to
        /// foundOnes in document order. A node with two matching attributes is added twice.
        /// </summary>
        public static void getAllXmlElementsWhichContainTag(string contains, XmlNode currentNode, ref List<XmlNode> foundOnes)
        {
            foreach (XmlNode node in currentNode.ChildNodes)
            {
                if (node.Attributes != null)
                {
                    foreach (XmlAttribute attr in node.Attributes)
                    {
                        if (attr.Value == contains)
                        {
                            foundOnes.Add(node);
                        }
                    }
                }
                getAllXmlElementsWhichContainTag(contains, node, ref foundOnes);
            }
        }

        /// <summary>
        /// Returns true when the two characters at addedOffset are a CR LF pair. An out-of-range
        /// offset or null text throws inside the try and yields false.
        /// </summary>
        public static bool wasParagraphAdded(int addedOffset, int addedLength, string currentText)
        {
            try
            {
                int length = currentText.Length;
                if (currentText.Substring(addedOffset, 2) == "\r\n")
                {
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Counts CR LF pairs whose CR sits before addedOffset, then subtracts one. For example,
        /// "a\r\nb\r\nc" with addedOffset 5 finds pairs at 1 and 4, giving 1. With no break before
        /// the offset the result is -1.
        /// </summary>
        public static int getNumOfAddedParagraph(int addedOffset, int addedLength, string currentText)
        {
            int result = 0;
            for (int i = 0; i < addedOffset; i++)
            {
                if (i - 1 < addedOffset)
                {
                    try
                    {
                        // Reading i + 1 past the end of the text throws; the catch skips only that
                        // position, and the loop continues.
                        string tempResult = currentText[i].ToString() + currentText[i + 1].ToString();
                        if (tempResult == "\r\n")
                        {
                            result++;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            result--;
            return result;
        }
    }
}
