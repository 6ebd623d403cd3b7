/*
 * Models one variant assignment: a comment text tied to a database variant id, plus one or more
 * comment ranges that each pair a Word comment with an SF comment. BuildFromPart and
 * LoadListFromDB build lists of assignments through AddAssignment. Static helpers use those lists
 * to filter paragraph spans, to spot disabled paragraphs and to strip comment markup from
 * paragraphs. On export, invalid ranges are dropped, unlinked ranges are attached to a Comment,
 * text and author are written, and comments are tagged or removed. Database access goes through
 * the static DbCommands property.
 */
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace SingleFeeder
{
    /// - a variant assignment can have multiple comment ranges
    /// - a range can have two comments - one SF and one Word
    public class DOCXVariantAssignment
    {
        /// <summary>
        /// On each access, the static _dbCommands field is passed by reference to
        /// SF_Resolver.ResolveOnce and then returned. The field is shared by every instance, and
        /// LoadListFromDB reaches the database only through this property.
        /// </summary>
        static IDatabaseCommands DbCommands
        {
            get
            {
                SF_Resolver.ResolveOnce(ref _dbCommands);
                return _dbCommands;
            }
        }

        /// <summary>
        /// Upper bound used by WordCommentValid: a comment text of 80 characters passes, and one of
        /// 81 fails.
        /// </summary>
        public const int maxAllowedCharacters = 80;

        /// <summary>
        /// Joined with DatabaseVariantId in ApplyCommentTextAndAuthor, so variant 12 gets the
        /// author "SF Variant 12".
        /// </summary>
        public const string variantcommentAuthorPrefix = "SF Variant ";
        public const string variantcommentInitialsPrefix = "V";

        int dbVariantId;
        public int DatabaseVariantId { get => dbVariantId; set => dbVariantId = value; }

        /// The comment range is the range of the Word Comment and SF Comment in DOCX
        /// Usually this is only a single range
        List<DOCXCommentRange> ranges = new List<DOCXCommentRange>();
        public List<DOCXCommentRange> Ranges
        {
            // Returns a copy, so callers cannot change the internal list. RemoveInvalidRanges
            // relies on this to remove from ranges while it iterates.
            get { return ranges.ToList(); }
        }
        public List<string> SingleFeederCommentIds
        {
            // Yields one entry per range, in range order; the two lists below follow the same
            // order.
            get { return ranges.Select(range => range.SingleFeederCommentId).ToList(); }
        }
        public List<string> SingleFeederCommentIdsUnlinked
        {
            get { return ranges.Select(range => range.SingleFeederCommentIdUnlinked).ToList(); }
        }
        public List<string> WordCommentIds
        {
            get { return ranges.Select(range => range.WordCommentId).ToList(); }
        }

        string commentText;
        string variantText;

        public string CommentText { get => commentText; set => commentText = value; }
        public string VariantText { get => variantText; set => variantText = value; }

        public bool AllCommentRangesValid
        {
            get
            {
                // Distinct collapses the IsValid values. All true gives [true]; mixed values give
                // two entries. No ranges gives an empty array, so an assignment without ranges
                // counts as not valid.
                var results = ranges.Select(range => range.IsValid).Distinct().ToArray();
                return results.Length == 1 && results[0] == true;
            }
        }
        public bool WordCommentValid
        {
            get
            {
                // Null or empty text is invalid, and the length must not exceed
                // maxAllowedCharacters.
                return !string.IsNullOrEmpty(CommentText) && CommentText.Length <= maxAllowedCharacters;
            }
        }
        List<string> wordCommentIdsIncludedByModule;
        List<string> singleFeederCommentIdsIncludedByModule;

        public List<string> WordCommentIdsIncludedByModule
        {
            get => wordCommentIdsIncludedByModule;
            private set => wordCommentIdsIncludedByModule = value;
        }

        public List<string> SingleFeederCommentIdsIncludedByModule {
            get => singleFeederCommentIdsIncludedByModule;
            private set => singleFeederCommentIdsIncludedByModule = value;
        }

        public bool AllWordCommentsIncludedByModule
        {
            // Except leaves the word comment ids not listed by the module, and an empty result
            // means all are covered. An assignment with no ranges therefore yields true.
            get { return WordCommentIds.Except(WordCommentIdsIncludedByModule).Count() == 0; }
        }

        public bool AllSingleFeederCommentsIncludedByModule
        {
            get { return SingleFeederCommentIds.Except(SingleFeederCommentIdsIncludedByModule).Count() == 0; }
        }

        /// <summary>
        /// A disabled assignment makes FilterSpans drop the matching spans and makes
        /// ParagraphIsFullyDisabled return true.
        /// </summary>
        bool enable;
        public bool Enable { get => enable; set => enable = value; }

        /// <summary>
        /// Walks every Comment in the part in order; AddAssignment decides whether a comment starts
        /// a new assignment or joins an existing one.
        /// </summary>
        public static List<DOCXVariantAssignment> BuildFromPart(Comments comments)
        {
            var assignments = new List<DOCXVariantAssignment>();
            foreach (Comment comment in comments)
            {
                assignments.AddAssignment(comment);
            }
            return assignments;
        }

        #region Constructor
        /// <summary>
        /// Use this constructor for existing comments
        /// </summary>
        public DOCXVariantAssignment(string commentText, Comment comment) : this(commentText, comment, null)
        {
        }

        /// <summary>
        /// Use this constructor for new comments
        /// </summary>
        public DOCXVariantAssignment(string commentText, string singleFeederCommentIdUnlinked) : this(commentText, null, singleFeederCommentIdUnlinked)
        {
        }

        /// <summary>
        /// Every assignment starts enabled, with VariantText equal to CommentText, and with exactly
        /// one range: one from the comment when it is given, otherwise one from the unlinked id.
        /// The module lists start empty so that Except in the AllXIncluded properties never
        /// receives null.
        /// </summary>
        DOCXVariantAssignment(string commentText, Comment comment, string singleFeederCommentIdUnlinked)
        {
            Enable = true;
            CommentText = commentText;
            VariantText = commentText;
            if (comment != null)
            {
                AddRange(comment);
            }
            else
            {
                AddRange(singleFeederCommentIdUnlinked);
            }
            WordCommentIdsIncludedByModule = new List<string>();
            SingleFeederCommentIdsIncludedByModule = new List<string>();
        }
        #endregion

        #region ranges
        public void AddRange(Comment comment)
        {
            // The range receives a back-reference to this assignment.
            ranges.Add(new DOCXCommentRange(comment, this));
        }

        public void AddRange(string singleFeederCommentIdUnlinked)
        {
            ranges.Add(new DOCXCommentRange(singleFeederCommentIdUnlinked, this));
        }
        #endregion

        /// <summary>
        /// Keeps a span group when its tag has no comment id, or when an enabled assignment has a
        /// range whose SingleFeederCommentId equals that id. For example, a tag with id "5" whose
        /// only matching assignment is disabled is dropped.
        /// </summary>
        internal static IEnumerable<KeyValuePair<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>>> FilterSpans(IEnumerable<KeyValuePair<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>>> spansForPara, List<DOCXVariantAssignment> list)
        {
            return spansForPara.Where(pair => {
                return string.IsNullOrEmpty(pair.Key.DOCXCommentId)
                || 0 < list.Count(assignment => assignment.Ranges.FirstOrDefault(range => range.SingleFeederCommentId == pair.Key.DOCXCommentId) != null && assignment.Enable);
            });
        }

        internal static bool ParagraphIsFullyDisabled(DOCXParagraph paragraph, List<DOCXVariantAssignment> list)
        {
            // Only paragraphs with a FullCommentId are checked. The result is true only when a
            // matching assignment exists and is disabled; when none is found, the result is false.
            if (paragraph.FullCommentId != null && list.GetAssignmentByCommentId(paragraph.FullCommentId) is var assignment && assignment != null)
            {
                return !assignment.Enable;
            }
            return false;
        }

        /// <summary>
        /// Steps run in order: markers before the paragraph, markers inside it, runs holding a
        /// CommentReference, then markers after it. When a buffer is given, each removed reference
        /// run is kept under its Id so that it can be used later.
        /// </summary>
        public static void RemoveCommentElements(Paragraph paragraph, Dictionary<string, Run> bufferForCommentReferences = null)
        {
            RemoveCommentSiblings(paragraph, false);
            // ToList materializes the matches before removal, so the child collection is not
            // changed during enumeration.
            paragraph.ChildElements.OfType<OpenXmlElement>()
                .Where(c => c is CommentRangeStart || c is CommentRangeEnd)
                .ToList()
                .ForEach(c => c.TryRemove());

            foreach (var run in paragraph.ChildElements.OfType<Run>().Where(run => IsRunWithCommentReference(run)).ToList())
            {
                // The "is var" patterns always match; they only bind the reference and its Id as a
                // string.
                if (bufferForCommentReferences != null
                    && run.GetFirstChild<CommentReference>() is var examinedCommentReference
                    && (string)examinedCommentReference.Id is var id)
                {
                    // A repeated Id writes to the console and throws DOCXException rather than
                    // overwriting the earlier run.
                    if (bufferForCommentReferences.ContainsKey(id))
                    {
                        System.Console.WriteLine("The CommentReference with Id {0} occures multiple times", id);
                        throw new DOCXException();
                    }
                    bufferForCommentReferences.Add(id, run);
                }
                run.TryRemove();
            }
            RemoveCommentSiblings(paragraph, true);
        }

        public static bool IsRunWithCommentReference(Run run)
        {
            return run.GetFirstChild<CommentReference>() != null;
        }

        /// <summary>
        /// Walks outward from the paragraph in one direction, repeatedly calling
        /// MoveToParagraphSibling with FindCommentElements until it fails. The walk continues while
        /// the current element is non-null and not a Paragraph. Range markers are collected first
        /// and removed afterwards, so the sibling walk is not disturbed.
        /// </summary>
        static void RemoveCommentSiblings(Paragraph paragraph, bool moveForward)
        {
            var commentsForRemoval = new List<OpenXmlElement>();

            OpenXmlElement child = paragraph;
            HowToMoveToSibling relType = moveForward ? HowToMoveToSibling.NextSibling : HowToMoveToSibling.PreviousSibling;
            relType |= HowToMoveToSibling.FindCommentElements;
            bool condition;
            do
            {
                while (DOCXContainer.MoveToParagraphSibling(relType, ref child))
                {
                }
                condition = child != null && !(child is Paragraph);
                if (child is CommentRangeStart || child is CommentRangeEnd)
                {
                    commentsForRemoval.Add(child);
                }
            }
            while (condition);

            commentsForRemoval.ForEach(range => range.TryRemove());
        }

        static IDatabaseCommands _dbCommands = null;

        #region DB
        /// <summary>
        /// The outer dictionary is keyed by the ids from GetVariantsForDOCXDocument. Each inner map
        /// goes from SF comment id to a variant id, whose text is looked up in GetVariants before
        /// AddAssignment groups the results.
        /// </summary>
        public static Dictionary<int, List<DOCXVariantAssignment>> LoadListFromDB(int docxDocumentId, bool includeModules)
        {
            var dbVariants = DbCommands.GetVariantsForDOCXDocument(docxDocumentId, includeModules);
            var variantDefs = DbCommands.GetVariants();

            var asssignments = new Dictionary<int, List<DOCXVariantAssignment>>();
            foreach (var dbVariantId in dbVariants.Keys)
            {
                asssignments.Add(dbVariantId, new List<DOCXVariantAssignment>());
                foreach (var ssfCommentId in dbVariants[dbVariantId].Keys)
                {
                    var innerVariantId = dbVariants[dbVariantId][ssfCommentId];
                    asssignments[dbVariantId].AddAssignment(variantDefs[innerVariantId], innerVariantId, ssfCommentId);
                }
            }
            return asssignments;
        }
        #endregion

        #region export
        /// <summary>
        /// Iterates the copy returned by Ranges, so removing from ranges here does not break the
        /// loop.
        /// </summary>
        internal void RemoveInvalidRanges()
        {
            foreach (var range in Ranges.Where(_range => !_range.IsValid))
            {
                ranges.Remove(range);
            }
        }

        /// <summary>
        /// Tags the comment if needed, then finds the range whose unlinked id equals the tag's id;
        /// such a range must already exist. The range is then bound to the comment, marked valid,
        /// and given its text and author.
        /// </summary>
        public void LinkToComment(Comment comment)
        {
            if (!comment.IsTagged())
            {
                comment.CreateSingleFeederCommentId();
            }
            var commentId = comment.GetCommentIdFromTag();
            var range = ranges.FirstOrDefault(rng => rng.SingleFeederCommentIdUnlinked == commentId);
            range.CommentElement = comment;
            range.IsValid = true;
            ApplyCommentTextAndAuthor(comment);
        }

        public void ApplyCommentTextAndAuthor(Comment comment)
        {
            // Writes VariantText, which can differ from CommentText once it is changed.
            comment.ApplyCommentText(VariantText);
            comment.Author = new StringValue(variantcommentAuthorPrefix + DatabaseVariantId);
        }

        /// <summary>
        /// Every range shares the same commentIdsInUse dictionary, so ids taken by one range are
        /// visible to the next.
        /// </summary>
        public void TagComments(Dictionary<int, List<Comment>> commentIdsInUse)
        {
            foreach (var range in ranges)
            {
                range.TagComment(commentIdsInUse);
            }
        }

        /// <summary>
        /// Each range removes its own comment element from the comments part.
        /// </summary>
        public void RemoveCommentsFromPart()
        {
            foreach (var range in ranges)
            {
                range.RemoveCommentFromPart();
            }
        }
        #endregion
    }
}
