using DocumentFormat.OpenXml.Wordprocessing;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SingleFeeder
{
    /// <summary>
    /// Class representing a Word comment
    /// </summary>
    public class DOCXCommentRange
    {
        private DOCXVariantAssignment variantAssignment;
        private string singleFeederCommentIdUnlinked;
        private CommentRangeStart start;
        private CommentRangeEnd end;
        private Comment commentElement;
        private bool isValid;
        /// <summary>
        /// The Variant Assignment associated with the creation of this comment.
        /// </summary>
        public DOCXVariantAssignment VariantAssignment
        {
            get => variantAssignment;
            private set => variantAssignment = value;
        }
        /// <summary>
        /// The SingleFeeder id of the comment if the comment is not associated with a Word comment element.
        /// </summary>
        public string SingleFeederCommentIdUnlinked
        {
            get => singleFeederCommentIdUnlinked;
            set => singleFeederCommentIdUnlinked = value;
        }

        /// <summary>
        /// Gets the id of the element associated with the comment.
        /// </summary>
        /// <returns>A string the represents the id of the comment.</returns>
        public string WordCommentId
        {
            // Requires CommentElement to be set. It is null for a comment built from an unlinked
            // id and after RemoveCommentFromPart.
            get => CommentElement.Id;
        }

        public string SingleFeederCommentId
        {
            get
            {
                // The id stored in the Word comment's tag takes precedence. Without an element, or
                // with an untagged one, the unlinked id is returned instead.
                if (CommentElement != null && CommentElement.IsTagged())
                {
                    return CommentElement.GetCommentIdFromTag();
                }
                return SingleFeederCommentIdUnlinked;
            }
        }
        /// <summary>
        /// Gets or sets the comment range start object from the document.
        /// </summary>
        public CommentRangeStart Start { get => start; set => start = value; }
        /// <summary>
        /// Gets or sets the comment range end object from the document.
        /// </summary>
        public CommentRangeEnd End { get => end; set => end = value; }
        /// <summary>
        /// Gets or sets the comment object from the document.
        /// </summary>
        public Comment CommentElement { get => commentElement; set => commentElement = value; }

        /// <summary>
        /// Determines whether this comment has a valid reference.
        /// </summary>
        /// <remarks>
        /// A new comment will be invalid until it has a valid range.
        /// A valid range is determined by the following items:
        ///  - Text is added to the document within the comment range.
        ///  - The document is modified in some manner
        /// </remarks>
        public bool IsValid { get => isValid; set => isValid = value; }

        /// <summary>
        /// Links this range to an existing Word comment element.
        /// </summary>
        public DOCXCommentRange(Comment comment, DOCXVariantAssignment variantAssignment)
        {
            CommentElement = comment;
            VariantAssignment = variantAssignment;
        }
        /// <summary>
        /// Creates a range with only a SingleFeeder id. CommentElement stays null until it is set.
        /// </summary>
        public DOCXCommentRange(string singleFeederCommentIdUnlinked, DOCXVariantAssignment variantAssignment)
        {
            SingleFeederCommentIdUnlinked = singleFeederCommentIdUnlinked;
            VariantAssignment = variantAssignment;
        }

        /// <summary>
        /// Creates the comment id and applies the variant's text and author to the comment.
        /// </summary>
        /// <param name="commentIdsInUse">Is used to store all the singlefeeder comment ids created to ensure that no duplicates are created.</param>
        internal void TagComment(Dictionary<int, List<Comment>> commentIdsInUse)
        {
            // Needs CommentElement and VariantAssignment to be set. Pass the same dictionary for
            // every comment so new ids are checked against all ids already created.
            CommentElement.CreateSingleFeederCommentId(commentIdsInUse);
            VariantAssignment.ApplyCommentTextAndAuthor(CommentElement);
        }
        internal void RemoveCommentFromPart()
        {
            // Repeated calls do nothing. Clearing the reference makes SingleFeederCommentId fall
            // back to the unlinked id.
            if (CommentElement != null)
            {
                CommentElement.Remove();
                CommentElement = null;
            }
        }
    }
}
