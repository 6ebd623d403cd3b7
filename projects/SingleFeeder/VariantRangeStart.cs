/*
 * Defines the start marker of a Telerik rich-text field range that records a variant's name,
 * database id and comment id, plus a static helper that wraps a run of paragraphs between this
 * start and its paired end. The three serializable properties reach copies through CopyProperties,
 * which the content copy, the property copy and CreateDeepCopy all call, so copied ranges keep
 * their variant data.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Documents.Model;

namespace SingleFeeder
{
    public class VariantRangeStart : FieldRangeStartBase
    {
        [XamlSerializable]
        public string Name { get; set; }
        [XamlSerializable]
        public int VariantId { get; set; }
        [XamlSerializable]
        public string CommentId { get; set; }

        public override bool SkipPositionBefore
        {
            get
            {
                return false;
            }
        }
        public override bool IsCopyable
        {
            get
            {
                return true;
            }
        }

        public override Inline CopyFromStartOfInlineToEndPosition(Telerik.Windows.Documents.DocumentPosition endPosition)
        {
            return base.CopyFromStartOfInlineToEndPosition(endPosition);
        }

        public override Inline CopyFromPositionToEndOfInline(Telerik.Windows.Documents.DocumentPosition startPosition, Telerik.Windows.Documents.DocumentPosition endPosition)
        {
            return base.CopyFromPositionToEndOfInline(startPosition, endPosition);
        }
        public override bool SkipPositionsInRange
        {
            get
            {
                return true;
            }
        }

        protected override DocumentElement CreateNewElementInstance()
        {
            return new VariantRangeStart();
        }

        /// <summary>
        /// This override calls the base property copy rather than a content copy, then copies the
        /// three variant properties.
        /// </summary>
        protected override void CopyContentFromOverride(DocumentElement fromElement)
        {
            base.CopyPropertiesFromOverride(fromElement);

            this.CopyProperties(fromElement);
        }

        private void CopyProperties(DocumentElement fromElement)
        {
            // A source that is not a VariantRangeStart leaves all three properties unchanged.
            var source = fromElement as VariantRangeStart;
            if (source != null)
            {
                this.Name = source.Name;
                this.VariantId = source.VariantId;
                this.CommentId = source.CommentId;
            }
        }

        /// <summary>
        /// The variant fields are filled only when the base copy is a VariantRangeStart; otherwise
        /// the copy is returned as the base produced it.
        /// </summary>
        public override DocumentElement CreateDeepCopy()
        {
            DocumentElement copy = base.CreateDeepCopy();

            var output = copy as VariantRangeStart;
            if (output != null)
            {
                output.CopyProperties(this);
            }

            return copy;
        }

        protected override void CopyPropertiesFromOverride(DocumentElement fromElement)
        {
            base.CopyPropertiesFromOverride(fromElement);

            this.CopyProperties(fromElement);
        }

        /// <summary>
        /// Does nothing for a null or empty list; with one paragraph, first and last are the same
        /// paragraph, so both markers go into it.
        /// </summary>
        public static void AddNewRangeToParagraph(List<Paragraph> paragraphs, DOCXVariantAssignment assignment, string commentId)
        {
            if (paragraphs != null && paragraphs.Count > 0)
            {
                Paragraph first = paragraphs.First();
                Paragraph last = paragraphs.Last();

                first.SpacingBefore = 40;

                VariantRangeEnd variantRangeEnd = new VariantRangeEnd();
                // The start is created from the end so the two markers are paired, and the cast
                // assumes that paired start is a VariantRangeStart.
                VariantRangeStart variantRangeStart = (VariantRangeStart)variantRangeEnd.CreatePairedStart();
                variantRangeStart.CommentId = commentId;
                variantRangeStart.Name = assignment.VariantText;
                variantRangeStart.VariantId = assignment.DatabaseVariantId;

                // The start goes before the first inline of the first paragraph and the end after
                // the last inline of the last paragraph, so the range spans every given paragraph;
                // both calls need those paragraphs to already hold at least one child.
                first.Children.AddBefore(first.Children.First(), variantRangeStart);
                last.Children.AddAfter(last.Children.Last(), variantRangeEnd);
                // An empty span is placed after the end marker, leaving an inline after the range
                // end in the last paragraph.
                last.Children.AddAfter(variantRangeEnd, new Telerik.Windows.Documents.Model.Span(string.Empty));
            }
        }
    }
}
