/*
 * Defines the end marker of a module annotation range in a Telerik rich text document, paired with
 * moduleRangeStart. When it creates its paired start or a new copy of itself, it yields a
 * moduleRangeStart and a moduleRangeEnd, so copied ranges keep both marker types. Backspace
 * deletes both markers together. A compiled regex exposes the serialized end tag so its
 * AnnotationID can be rewritten.
 */
using System.Text.RegularExpressions;

using Telerik.Windows.Documents;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.FormatProviders.Xaml;

namespace SingleFeeder
{
    public class moduleRangeEnd : FieldRangeEndBase
    {
        /// <summary>
        /// Group 2 captures the quoted AnnotationID value, and the lazy match stops at its closing
        /// quote, so callers can swap the ID while keeping groups 1 and 3 unchanged.
        /// </summary>
        private static Regex regExReplaceAnnotationId = new Regex("(<custom1:moduleRangeEnd AnnotationID=)(\".+?\")( />)", RegexOptions.Compiled);

        public static Regex RegExReplaceAnnotationId
        {
            get { return regExReplaceAnnotationId; }
        }


        public override bool SkipPositionBefore
        {
            get { return true; }
        }

        public override bool IsCopyable
        {
            get { return true; }
        }

        public override AnnotationMarkerDeleteBehavior BackspaceBehavior
        {
            get
            {
                return AnnotationMarkerDeleteBehavior.DeleteBothAnnotationMarkers;
            }
        }

        public override Inline CopyFromPositionToEndOfInline(DocumentPosition startPosition, DocumentPosition endPosition)
        {
            return base.CopyFromPositionToEndOfInline(startPosition, endPosition);
        }

        public override Inline CopyFromStartOfInlineToEndPosition(DocumentPosition endPosition)
      {
            return base.CopyFromStartOfInlineToEndPosition(endPosition);
      }

        /// <summary>
        /// Left empty, so nothing extra is copied from the source element here.
        /// </summary>
        protected override void CopyContentFromOverride(DocumentElement fromElement)
        {

        }

        protected override AnnotationRangeStart CreateRangeStartInstance()
        {
            return new moduleRangeStart();
        }

        protected override DocumentElement CreateNewElementInstance()
        {
            return new moduleRangeEnd();
        }
    }
}
