using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace SingleFeeder
{
    /// <summary>
    /// Keeps tracked changes out of the way of the import: accepts them in a part's root element.
    /// </summary>
    public static class DOCXRevisionHelper
    {
        /// <summary>
        /// With preventRevisions set, deleted and moved-away content is removed, inserted and
        /// moved-to content is kept without its revision wrapper and recorded format changes are
        /// dropped. Without it the root is returned as it is, so pending revisions stay visible.
        /// </summary>
        public static OpenXmlPartRootElement PreventRevisionElements(OpenXmlPartRootElement root, bool preventRevisions)
        {
            if (root == null || !preventRevisions)
            {
                return root;
            }
            foreach (var element in root.Descendants().Where(IsRemovedRevision).ToList())
            {
                element.Remove();
            }
            foreach (var wrapper in root.Descendants().Where(e => e is InsertedRun || e is MoveToRun).ToList())
            {
                foreach (var child in wrapper.ChildElements.ToList())
                {
                    child.Remove();
                    wrapper.InsertBeforeSelf(child);
                }
                wrapper.Remove();
            }
            return root;
        }

        private static bool IsRemovedRevision(OpenXmlElement element)
        {
            return element is DeletedRun || element is MoveFromRun || element is RunPropertiesChange
                || element is ParagraphPropertiesChange || element is SectionPropertiesChange
                || element is TableCellPropertiesChange || element is TablePropertiesChange
                || element is TableRowPropertiesChange || element is ParagraphMarkRunPropertiesChange
                || element is MoveFromRangeStart || element is MoveFromRangeEnd
                || element is MoveToRangeStart || element is MoveToRangeEnd;
        }
    }
}
