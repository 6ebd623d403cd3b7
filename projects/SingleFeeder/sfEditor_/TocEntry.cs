/*
 * Holds one table-of-contents entry: a name, a hyperlink reference and a page number. All three
 * are set once through the constructor and read back through getter methods, and no member changes
 * them afterwards.
 */
using System.Windows;
using System.Windows.Controls;

namespace sfEditor_
{
    public class TocEntry
    {
        private string name;
        private string hyperlinkReference;
        private int pageNumber;

        public TocEntry(string name, string hyperlinkReference, int pageNum)
        {
            this.name = name;
            this.hyperlinkReference = hyperlinkReference;
            pageNumber = pageNum;
        }

        public string getName()
        {
            return name;
        }

        public string getHyperlinkReference()
        {
            return hyperlinkReference;
        }

        public int getPageNumber()
        {
            return pageNumber;
        }
    }
}
