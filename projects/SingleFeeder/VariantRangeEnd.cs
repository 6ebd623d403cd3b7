/*
 * Defines the end marker of a custom annotation range in the Telerik document model, built on the
 * field range end base. It asks the editor to skip the caret position before it, allows itself to
 * be copied, and chooses how backspace deletes it. It is paired with a VariantRangeStart and
 * cloned through the two factory overrides at the bottom, while the copy overrides only defer to
 * the base.
 */
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents;

namespace SingleFeeder
{
    public class VariantRangeEnd : FieldRangeEndBase
    {
        #region SkipPositionBefore
        public override bool SkipPositionBefore
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region IsCopyable
        public override bool IsCopyable
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region BackspaceBehavior

        public override AnnotationMarkerDeleteBehavior BackspaceBehavior
        {
            get
            {
                // On backspace the marker is removed together with its placeholder.
                return AnnotationMarkerDeleteBehavior.DeleteMarkerWithPlaceHolder;
            }
        }
        #endregion
        #region CopyFromPositionToEndOfInline
        public override Inline CopyFromPositionToEndOfInline(DocumentPosition startPosition, DocumentPosition endPosition)
        {
           
            return base.CopyFromPositionToEndOfInline(startPosition, endPosition);
        }
        #endregion
        #region CopyFromStartOfInlineToEndPosition
        public override Inline CopyFromStartOfInlineToEndPosition(DocumentPosition endPosition)
        {
            return base.CopyFromStartOfInlineToEndPosition(endPosition);
        }
        #endregion
        #region CopyContentFromOverride

        protected override void CopyContentFromOverride(DocumentElement fromElement)
        {
            base.CopyPropertiesFromOverride(fromElement);
        }
        #endregion
        #region CreateRangeStartInstance
        /// <summary>
        /// Supplies VariantRangeStart as the partner type whenever the model creates the start that
        /// matches this end.
        /// </summary>
        protected override AnnotationRangeStart CreateRangeStartInstance()
        {
            return new VariantRangeStart();
        }
        #endregion

        #region CreateNewElementInstance
        /// <summary>
        /// Returns a fresh VariantRangeEnd so that copies keep this custom type rather than the
        /// base type.
        /// </summary>
        protected override DocumentElement CreateNewElementInstance()
        {
            return new VariantRangeEnd();
        }
        #endregion
    }
}
