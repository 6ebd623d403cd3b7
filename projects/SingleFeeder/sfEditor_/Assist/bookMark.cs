/*
 * Builds a bookmark tree in a WPF TreeView from a FlowDocument. The document is serialized to XAML
 * and loaded as XML. Every node is then walked depth-first, and a row with an icon and text is
 * added for each element whose Tag attribute is chapter, sec1, sec2 or sec3. Each row's Tag holds
 * the occurrence number of its text (1 for the first), which tells repeated headings apart. A
 * separate text search finds a string in a RichTextBox's content.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using System.Xml;
using System.Windows.Markup;
using System.Windows.Media;

namespace sfEditor_.Assist {
    class bookMark {
        /// <summary>
        /// Replaced by the TreeView passed to updateTreeView. allEntries is never cleared, so on a
        /// later call the occurrence numbers continue counting from the earlier entries.
        /// </summary>
        TreeView tv = new TreeView();
        List<string> allEntries = new List<string>();
        Dictionary<string, ImageSource> typeIcons = new Dictionary<string, ImageSource>();
        public bookMark() {
            // Pack URIs point at images in the sfEditor_ assembly; the three section levels share
            // one image.
            typeIcons.Add("chapter",new BitmapImage(new Uri("pack://application:,,,/sfEditor_;Component/Images/chapter.png")));
            typeIcons.Add("sec1",new BitmapImage(new Uri("pack://application:,,,/sfEditor_;Component/Images/PDF.png")));
            typeIcons.Add("sec2", new BitmapImage(new Uri("pack://application:,,,/sfEditor_;Component/Images/PDF.png")));
            typeIcons.Add("sec3", new BitmapImage(new Uri("pack://application:,,,/sfEditor_;Component/Images/PDF.png")));
        }

        /// <summary>
        /// Appends to the items already in tv: a bold title, an empty-string item, then one item
        /// per tagged element.
        /// </summary>
        public void updateTreeView(FlowDocument flowDoc, TreeView tv) {
            this.tv = tv;
            TreeViewItem title = new TreeViewItem();
            title.SetValue(TreeViewItem.FontWeightProperty, FontWeights.Bold);
            title.FontSize = 15;
            title.Header = "Lesezeichen";
            tv.Items.Add(title);
            tv.Items.Add("");
        
            XmlDocument output = new XmlDocument();
            // XamlWriter writes the Tag values of document elements as Tag attributes, which
            // Process reads back.
            output.LoadXml(XamlWriter.Save(flowDoc));
            this.Process(output);
        }
        private void Process(XmlNode node) {
                     Process(node, 0);
        }

        /// <summary>
        /// Counts the earlier entries with exactly this text and adds 1. Process calls it through
        /// addImgAndText before adding the current text, so the first occurrence gets 1 and the
        /// second gets 2.
        /// </summary>
        private int countExistingEntries(string entryName) {
            int i = 1;
            foreach(string entry in allEntries) {
                if(entry == entryName) {
                    i++;
                }
            }
            return i;
        }

        /// <summary>
        /// Pre-order walk: a tagged element is added before its descendants, so the rows follow
        /// document order. All rows are added at the top level of tv whatever their depth. Elements
        /// with other or no Tag values are skipped, but their children are still visited.
        /// </summary>
        private void Process(XmlNode node, int level) {
            if (node.Attributes != null) {
                if (node.Attributes.Count > 0) {
                    XmlAttribute xmlatr = node.Attributes["Tag"];
                    if (xmlatr != null && (xmlatr.Value != null)) {
                        TreeViewItem ti;
                        switch (xmlatr.Value) {
                            case "chapter":
                                ti = addImgAndText(new TreeViewItem(),"chapter", node);
                                allEntries.Add(node.InnerText);
                                tv.Items.Add(ti);
                                break;
                            case "sec1":
                                ti = addImgAndText(new TreeViewItem(), "sec1",node);
                                allEntries.Add(node.InnerText);
                                tv.Items.Add(ti);
                                break;
                            case "sec2":
                                ti = addImgAndText(new TreeViewItem(), "sec2", node);
                                allEntries.Add(node.InnerText);
                                tv.Items.Add(ti);
                                break;
                            case "sec3":
                                ti = addImgAndText(new TreeViewItem(), "sec3", node);
                                allEntries.Add(node.InnerText);
                                tv.Items.Add(ti);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            foreach (XmlNode tmp in node.ChildNodes) {
                
                this.Process(tmp, level + 1);
            }
        }

        private TreeViewItem addImgAndText(TreeViewItem tv, string section, XmlNode node) {
            StackPanel sp = new StackPanel();
            Image img = new Image();
            TextBlock blk = new TextBlock();
            // Process only passes the four keys added in the constructor.
            img.Source = typeIcons[section];
            img.Width = 16;
            img.Height = 16;
            // Uses the first child's text for display, while the duplicate count uses the whole
            // node text; a node with no children shows its own text.
            blk.Text = node.FirstChild != null ? node.FirstChild.InnerText : node.InnerText;
            img.Margin = new Thickness(0, 0, 8, 0);
            sp.Children.Add(img);
            sp.Children.Add(blk);
            sp.Orientation = Orientation.Horizontal;
            sp.Margin = new Thickness(8, 0, 0, 0);
            tv.Header = sp;
            // The occurrence number, counted over the node's whole inner text.
            tv.Tag = countExistingEntries(node.InnerText);
            return tv;
        }

        /// <summary>
        /// searchNext starts the range one position after the current selection start, so repeating
        /// the search moves to the next match instead of finding the same one. Otherwise the whole
        /// document is searched.
        /// </summary>
        public TextRange DoSearch(RichTextBox richTextBox, string searchText, bool searchNext) {
            TextRange searchRange;
            if(searchNext)
                searchRange = new TextRange(richTextBox.Selection.Start.GetPositionAtOffset(1), richTextBox.Document.ContentEnd);
            else
                searchRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
            TextRange foundReference = this.FindTextInRange(searchRange, searchText);
            if (foundReference == null) return null;
            return foundReference;
        }

        /// <summary>
        /// IndexOf gives an offset in the plain text, but TextPointer offsets also count element
        /// boundaries. The plain-text offset is therefore used only as a starting point. From there
        /// the loop steps forward one position at a time until a range of searchText.Length
        /// positions reads exactly searchText. Returns null when the text is absent, when the end
        /// of the range is reached, or when a candidate end falls past the document.
        /// </summary>
        public TextRange FindTextInRange(TextRange searchRange, string searchText) {
            int offset = searchRange.Text.IndexOf(searchText);
            if (offset < 0) return null;
            for (TextPointer current = searchRange.Start.GetPositionAtOffset(offset);
                current != null && current.CompareTo(searchRange.End) < 0;
                current = current.GetPositionAtOffset(1)) {
                TextPointer end = current.GetPositionAtOffset(searchText.Length);
                if (end == null) break;
                TextRange result = new TextRange(current, end);
                if (result.Text == searchText) return result;
            }
            return null;
        }

    }
}
