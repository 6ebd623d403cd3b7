/*
 * Builds a table-of-contents tree from the hyperlinks in the editor's rich text document.
 * getTocThings turns each hyperlink start followed by a Span into a TocEntry of heading text, link
 * target and page number. setTreeview rebuilds bookmarkTreeview: for every entry it jumps to the
 * target bookmark, reads the style name of the paragraph there, turns its trailing digits into a
 * depth and nests the item under an item one level higher. Caret and scroll position are restored
 * afterwards, and clicking an item jumps to its bookmark.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using Telerik.Windows.Documents.Layout;

namespace sfEditor_
{
    public class TocHelper
    {

        Editor editor;
        public TocHelper(Editor editor)
        {
            this.editor = editor;
        }

        public List<TocEntry> getTocThings()
        {
            List<TocEntry> tocEntries = new List<TocEntry>();

            var hyperlinkRanges = editor.richTextBox_editor.Document.EnumerateChildrenOfType<Telerik.Windows.Documents.Model.HyperlinkRangeStart>();

            foreach (var hyperlinkRange in hyperlinkRanges)
            {
                if (hyperlinkRange != null)
                {
                    var text = "";
                    var hyperLinkTarget = hyperlinkRange.HyperlinkInfo.NavigateUri;
                    Telerik.Windows.Documents.Model.DocumentElement de = hyperlinkRange.Parent;

                    // First() throws if the hyperlink start has no layout boxes, so the document
                    // must already be laid out.
                    LayoutBox layoutBox = hyperlinkRange.GetAssociatedLayoutBoxes().First();

                    // Expected sibling order: hyperlink start, heading Span, one element,
                    // page-number Span. For start, "Intro", tab, "12" the entry is ("Intro",
                    // target, 12); when the page span is missing or not numeric, TryParse leaves
                    // pageNumber at 0.
                    if (hyperlinkRange.NextSibling is Telerik.Windows.Documents.Model.Span)
                    {
                        var headingSpan = hyperlinkRange.NextSibling as Telerik.Windows.Documents.Model.Span;
                        text = headingSpan.Text;

                        var second = hyperlinkRange.NextSibling.NextSibling;
                        var pageNumberSpan = ((second != null) ? second.NextSibling : null) as Telerik.Windows.Documents.Model.Span;
                        int pageNumber = 0;
                        if (pageNumberSpan != null && int.TryParse(pageNumberSpan.Text, out pageNumber))
                        {

                        }
                        TocEntry toc = new TocEntry(text, hyperLinkTarget, pageNumber);
                        tocEntries.Add(toc);

                    }
                }
            }
            return tocEntries;
        }

        public void setTreeview()
        {
            editor.bookmarkTreeview.Items.Clear();

            List<TocEntry> tocEntries = new List<TocEntry>();
            tocEntries = getTocThings();

            // Records each created item's depth so later items can look up a parent.
            Dictionary<System.Windows.Controls.TreeViewItem, int> dictIemDepth = new Dictionary<System.Windows.Controls.TreeViewItem, int>();

            // Jumping to each bookmark moves the caret and view, so the caret and scroll position
            // are saved here and restored after the loop.
            var v = editor.richTextBox_editor.VerticalScrollBar.Value;
            var savedCaret = new Telerik.Windows.Documents.DocumentPosition(editor.richTextBox_editor.Document.CaretPosition);
            foreach (TocEntry toc in tocEntries)
            {
                // The hyperlink target is used as the bookmark name; the jump moves the caret into
                // the heading's paragraph so its style can be read.
                editor.richTextBox_editor.Document.GoToBookmark(toc.getHyperlinkReference());
                var depthStyleName = editor.richTextBox_editor.Document.CaretPosition.GetCurrentParagraphBox().AssociatedParagraph.StyleName;
                System.Windows.Controls.TreeViewItem item = new System.Windows.Controls.TreeViewItem();
                SingleFeeder.TreeViewItemHeader itemHeader = new SingleFeeder.TreeViewItemHeader();
                itemHeader.Text = toc.getPageNumber() + " - " + toc.getName();
                item.Header = itemHeader;
                item.Tag = toc;
                item.MouseUp += item_MouseUp;
                dictIemDepth.Add(item, getDepthOfStyleName(depthStyleName));

                System.Windows.Controls.TreeViewItem parentItem = null;
                // Later matches overwrite earlier ones, so the parent is the last item of depth
                // minus one the enumeration yields. With depths 1, 2, 1, 2 the fourth item goes
                // under the third. Styles without trailing digits have depth 0, so a depth-1
                // heading can nest under them.
                foreach (var pair in dictIemDepth)
                {
                    if (pair.Value == (getDepthOfStyleName(depthStyleName)) - 1)
                    {
                        parentItem = pair.Key;
                    }
                }
                // Items with no candidate parent go to the root and are selected; a TreeView keeps
                // only one selection, so the last root item added ends up selected.
                if (parentItem != null)
                {
                    parentItem.Items.Add(item);
                    parentItem.ExpandSubtree();
                }
                else
                {
                    editor.bookmarkTreeview.Items.Add(item);

                    item.IsSelected = true;
                }
            }
            editor.richTextBox_editor.Document.CaretPosition.MoveToPosition(savedCaret);
            editor.richTextBox_editor.ScrollToVerticalOffset(v);


            System.Windows.Point p = new System.Windows.Point(0, 0);
            if (editor.bookmarkTreeview.Items.Count > 0)
            {
                // Walks up the visual tree from the first item to the nearest ScrollViewer and
                // scrolls it to its left edge; if no such ancestor is found, nothing happens.
                System.Windows.DependencyObject parent = System.Windows.Media.VisualTreeHelper.GetParent((editor.bookmarkTreeview.Items[0] as System.Windows.Controls.TreeViewItem));
                while (parent != null && !(parent is System.Windows.Controls.ScrollViewer))
                    parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
                if (parent is System.Windows.Controls.ScrollViewer)
                {
                    System.Windows.Controls.ScrollViewer scrollViewer = parent as System.Windows.Controls.ScrollViewer;
                    scrollViewer.ScrollToLeftEnd();
                }
            }

        }

        /// <summary>
        /// Returns the number formed by the style name's trailing digits, growing the suffix one
        /// character at a time until it no longer parses. "Heading2" gives 2, "Heading12" gives 12,
        /// "Normal" gives 0 and "" gives -1. A name of digits only makes Substring run past the
        /// start and throw.
        /// </summary>
        private int getDepthOfStyleName(string styleName)
        {
            int num = 0;
            int oldnum = 0;
            if (styleName.Length > 0)
            {
                bool end = false;
                int counter = 1;
                while (end == false)
                {
                    var sub = styleName.Substring(styleName.Length - counter, counter);
                    if (!int.TryParse(sub, out num))
                    {
                        end = true;
                        return oldnum;
                    }
                    else
                    {
                        oldnum = num;
                        counter++;
                    }
                }
            }
            return -1;
        }

        void item_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Controls.TreeViewItem item = (sender as System.Windows.Controls.TreeViewItem);
            editor.richTextBox_editor.Document.GoToBookmark((item.Tag as TocEntry).getHyperlinkReference());
            // MouseUp bubbles through the enclosing TreeViewItems, so without marking it handled
            // each ancestor would jump to its own bookmark afterwards.
            e.Handled = true;
        }

    }
}
