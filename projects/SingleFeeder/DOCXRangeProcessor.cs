/*
 * Tracks Word comment ranges and temporary hyperlink markers while a document's elements are
 * processed in order. It inserts CommentRangeStart, CommentRangeEnd, comment reference runs and
 * hyperlink start/end runs around the affected elements. The two Insert methods share anchor
 * fields that remember the last affected element, so a range's closing markup can be placed after
 * it on a later call, once the range is found to have ended. GetCurrentVariantAssignment is fed
 * each element in turn: it keeps the set of open comment ids and switches the current comment
 * range in the shared data container. It also runs a small state machine that detects a start, a
 * mismatched end and a reference run appearing back to back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace SingleFeeder
{
    public class DOCXRangeProcessor
    {
        private DOCXRunDataContainer data;
        /// <summary>
        /// Element after which the next CommentRangeEnd and its reference run are inserted; it
        /// moves forward after each insertion so several ends chain in order, and the hyperlink
        /// method moves it onto an inserted end run when both point at the same element.
        /// </summary>
        private DocumentFormat.OpenXml.OpenXmlElement __lastCommentRangeAnchor;
        /// <summary>
        /// Every comment id ever passed to SetComment, used so an id is queued for conversion only
        /// on its first start.
        /// </summary>
        private HashSet<string> allCommentIds = new HashSet<string>();
        /// <summary>
        /// Ids seen for the first time and not yet collected; the CommentIdsConvert getter empties
        /// it.
        /// </summary>
        private HashSet<string> commentIdsConvert = new HashSet<string>();
        /// <summary>
        /// Ids whose start has been seen and whose end has not; SetComment rejects a second start
        /// and ClearComment rejects an end without a start.
        /// </summary>
        private HashSet<string> runCommentIds = new HashSet<string>();

        public DOCXRangeProcessor(DOCXRunDataContainer data)
        {
            this.data = data;
            // Keyed by comment id; a reference run must be stored here for each id before
            // InsertNecessaryCommentRangeElements closes that range, or that method throws.
            this.BufferForCommentReferences = new Dictionary<string, Run>();
            // Ids whose CommentRangeStart has been inserted into the output but whose end has not.
            this.openCommentRanges = new HashSet<string>();

            
        }

        #region Properties

        private DocumentFormat.OpenXml.OpenXmlElement lastCommentRangeAnchor
        {
            get { return __lastCommentRangeAnchor; }
            set
            {
                __lastCommentRangeAnchor = value;
            }
        }

        public Dictionary<string, Run> BufferForCommentReferences { get; private set; }

        public DOCXVariantAssignment OverlappingAssignment { get; private set; }

        public DOCXCommentRange OverlappingCommentRange { get; private set; }

        #endregion


        #region public methods

        /// <summary>
        /// Closes all open comment ranges if neccessary. Then the range start tags for commentIds are inserted if necessary. When comment reference searches, then these specific string holding tags will be used in example result file generation.
        /// </summary>
        /// <param name="commentIds"></param>
        /// <param name="firstAffectedElement"></param>
        /// <param name="lastAffectedElement"></param>
        /// <param name="paragraphId"></param>
        /// <param name="translationId"></param>
        public void InsertNecessaryCommentRangeElements(List<string> commentIds, ref DocumentFormat.OpenXml.OpenXmlElement firstAffectedElement, DocumentFormat.OpenXml.OpenXmlElement lastAffectedElement, string paragraphId, int translationId)
        {
            // Skipped entirely when nothing is requested and nothing is open. Example: with open
            // {A, B} and commentIds [B, C], an end and reference for A go after the anchor, a
            // start for C goes before the first element, and the open set becomes {B, C}.
            if (commentIds.Count > 0 || openCommentRanges.Count > 0)
            {
                List<string> toRemove = new List<string>();
                List<string> toAdd = new List<string>();

                // Without an anchor, open ranges are neither closed nor removed from the open set.
                if (lastCommentRangeAnchor != null)
                    foreach (string id in this.openCommentRanges.Where(id => !commentIds.Contains(id)))
                    {
                        if (!this.BufferForCommentReferences.ContainsKey(id))
                        {
                            Console.WriteLine("Paragraph {1}/Translation {2}: Unknown commentId in spans: {0}", id, paragraphId, translationId);
                            throw new DOCXException();
                        }

                        // Removal is deferred because openCommentRanges is being enumerated here;
                        // changing a HashSet during enumeration throws.
                        toRemove.Add(id);
                        // Each inserted element becomes the new anchor, so the reference run
                        // follows its own end and any further end follows that run.
                        lastCommentRangeAnchor = lastCommentRangeAnchor.TryInsertAfterSelf(
                        new DocumentFormat.OpenXml.Wordprocessing.CommentRangeEnd()
                        { Id = id });


                        //insert corresponding CommentReference!
                        lastCommentRangeAnchor = lastCommentRangeAnchor.TryInsertAfterSelf(this.BufferForCommentReferences[id]);
                    }


                if (firstAffectedElement != null && lastAffectedElement != null)
                {
                    // Set after the ends above are placed, so ranges closed now end after the
                    // previous segment, and ranges still open will end after this segment's last
                    // element.
                    lastCommentRangeAnchor = lastAffectedElement;
                    // Ids already open get no new start; Distinct keeps a repeated id from
                    // producing two starts.
                    foreach (string id in commentIds.Where(id => !this.openCommentRanges.Contains(id)).Distinct())
                    {

                        toAdd.Add(id);
                        // firstAffectedElement is replaced through the ref parameter by the
                        // inserted start, so the next start goes before it and the caller sees the
                        // new front of the segment.
                        firstAffectedElement = firstAffectedElement.TryInsertBeforeSelf(new DocumentFormat.OpenXml.Wordprocessing.CommentRangeStart() { Id = id });
                    }
                }
           
                toRemove.ForEach(id => openCommentRanges.Remove(id));
                toAdd.ForEach(id => openCommentRanges.Add(id));
            }
        }

        public void InsertNecessaryHyperlinkTempRangeElements(String url, ref DocumentFormat.OpenXml.OpenXmlElement firstAffectedElement, DocumentFormat.OpenXml.OpenXmlElement lastAffectedElement)
        {

            // Nothing happens while consecutive calls carry the same url, so one start/end pair
            // spans all of them; a null url means no hyperlink.
            if (url != lastUrl)
            {
                if (lastTempHyperlinkRangeAnchor != null && lastUrl != null)
                {
                    // Checked before the insertion, because the insertion moves
                    // lastTempHyperlinkRangeAnchor.
                    Boolean outdatedBookmarkTagCanThenBeRemovedOrValidOneAchanged = lastTempHyperlinkRangeAnchor.Equals(lastCommentRangeAnchor);
                    
                    lastTempHyperlinkRangeAnchor = lastTempHyperlinkRangeAnchor.TryInsertAfterSelf(DOCXRun.CreateHyperlinkEndTempRun());

                    // Comment ends that would have followed the same element now follow the
                    // hyperlink end run, so the hyperlink end comes before the comment end.
                    if (outdatedBookmarkTagCanThenBeRemovedOrValidOneAchanged)
                    {
                        lastCommentRangeAnchor = lastTempHyperlinkRangeAnchor;
                    }
                }

                if (url != null)
                {
                    lastTempHyperlinkRangeAnchor = lastAffectedElement;
                    // As with comment starts, the inserted start run replaces firstAffectedElement
                    // for the caller.
                    firstAffectedElement = firstAffectedElement.TryInsertBeforeSelf(DOCXRun.CreateHyperlinkStartTempRun(url));
                }

                lastUrl = url;
            }



        }


        #endregion

        #region private methods

        #region variant switching overlapping range solving helper enum, variables, method


        /// <summary>
        /// Stages of matching three consecutive elements: a CommentRangeStart, then a
        /// CommentRangeEnd with another id, then a run carrying a comment reference.
        /// </summary>
        private enum PreventOverlappingStage
        {
            none, start, end
        }

        private HashSet<String> openCommentRanges;
        private DocumentFormat.OpenXml.OpenXmlElement lastTempHyperlinkRangeAnchor;
        private string lastUrl;

        private CommentRangeStart overlappingStart = null;
        private CommentRangeEnd overlappingEnd = null;
        private PreventOverlappingStage stage = PreventOverlappingStage.none;



        /// <summary>
        /// Must see every element in document order. Any element that does not match the expected
        /// next step resets the machine to none, including a second CommentRangeStart while in
        /// stage start. Returns true only on the third element of a match.
        /// </summary>
        private bool AreCommentMarkupRangesOverlapping(DocumentFormat.OpenXml.OpenXmlElement element, DOCXContainer container)
        {

            switch (stage)
            {
                case PreventOverlappingStage.none:
                    if (element is CommentRangeStart)
                    {
                        this.overlappingStart = element as CommentRangeStart;
                        return NextStage();
                    }
                    break;

                case PreventOverlappingStage.start:
                    if (element is CommentRangeEnd)
                    {
                        this.overlappingEnd = element as CommentRangeEnd;
                        // Compares the two Id attributes by their string values, so the stage only
                        // advances when the end tag's Id differs from the start tag's Id.
                        if (overlappingEnd.Id.Value != overlappingStart.Id.Value)
                        {
                            return NextStage();
                        }
                    }
                    break;

                case PreventOverlappingStage.end:
                    if (element is Run && DOCXVariantAssignment.IsRunWithCommentReference(element as Run))
                    {
                        return SolveVariantOverlapping(element, container);
                    }
                    break;
            }

            return NoVariantOverlapping();

        }


        private bool SolveVariantOverlapping(DocumentFormat.OpenXml.OpenXmlElement element, DOCXContainer container)
        {

            // The range is looked up by the start tag's id, not the end tag's, and stays in
            // OverlappingCommentRange after the reset below.
            this.OverlappingCommentRange = container.DocumentVariantAssignment.GetRangeByWordCommentId(this.overlappingStart.Id.Value);
            if (data.IsModule && this.OverlappingCommentRange != null)
            {
                this.OverlappingCommentRange.VariantAssignment.WordCommentIdsIncludedByModule.Add(this.overlappingStart.Id.Value);
            }
            // Resets to none so matching starts over with the next element; the result is still
            // true.
            NoVariantOverlapping();
            return true;
            
        }
        private bool NoVariantOverlapping()
        {
            stage = PreventOverlappingStage.none;
            overlappingStart = null;
            overlappingEnd = null;
            return false;
        }

        private bool NextStage()
        {
            // Relies on the enum order none, start, end; it is only called from none and start, so
            // it never steps past end.
            stage = (PreventOverlappingStage)((int)stage + 1);
            return false;
        }

        #endregion

        /// <summary>
        /// Finds corresponding variant assignment in data structure for comment start/end tags and while comment ist active.Uses it as current in variant switching stuff (DocumentVariantAssigment).
        /// </summary>
        /// <param name="element"></param>
        /// <param name="container"></param>
        public void GetCurrentVariantAssignment(DocumentFormat.OpenXml.OpenXmlElement element, DOCXContainer container)
        {
            DOCXCommentRange variantAndLanguages = null;
            String commentId = null;

            bool isCommentStart = element is CommentRangeStart;
            bool isCommentEnd = !isCommentStart && element is CommentRangeEnd;

            // Called before the start/end handling so the overlap state sees every element, though
            // its result is used only for elements that are neither a start nor an end.
            bool areCommentMarkupRangesOverlapping = AreCommentMarkupRangesOverlapping(element, container);

            if (isCommentStart || isCommentEnd)
            {
                commentId = (element as MarkupRangeType).Id.Value;

                // Outside modules every started id is recorded; inside a module, the end of an id
                // recorded earlier removes it, so ids closed within a module drop out of that set.
                if (!data.IsModule && isCommentStart)
                {
                    data.AllCommentIdsExceptModules.Add(commentId);
                }
                else if (data.IsModule && isCommentEnd && data.AllCommentIdsExceptModules.Contains(commentId))
                {
                    data.AllCommentIdsExceptModules.Remove(commentId);
                }



                variantAndLanguages = container.DocumentVariantAssignment.GetRangeByWordCommentId(commentId);

                // Ids with no variant range are never added to runCommentIds, so their starts and
                // ends are not checked for pairing.
                if (variantAndLanguages != null)
                {
                    if (data.IsModule)
                    {
                        variantAndLanguages.VariantAssignment.WordCommentIdsIncludedByModule.Add(commentId);
                    }

                    if (isCommentStart)
                    {
                        this.SetComment(commentId);

                        // Only set when no range is current, so a nested range does not replace
                        // the outer one; the nested range's end leaves the outer one in place
                        // because of the reference check below.
                        if (data.CommentRange == null)
                        {
                            data.CommentRange = variantAndLanguages;
                            data.CommentRange.IsValid = true;
                        }
                    }
                    else
                    {
                        this.ClearComment(commentId);
                        // Compared by reference, so only the end of the range that became current
                        // clears it.
                        if (data.CommentRange == variantAndLanguages)
                        {
                            data.CommentRange = null;
                        }
                    }
                }
            }
            else if (areCommentMarkupRangesOverlapping && this.OverlappingCommentRange != null)
            {
                // Reached only when the element is neither a range start nor a range end, so the
                // range found by the overlap matcher becomes current; if the lookup found no range,
                // the current range is left as it is.
                this.data.CommentRange = this.OverlappingCommentRange;
                this.data.CommentRange.IsValid = true;
            }
        }






        /// <summary>
        /// Throws DOCXException when the id is already open. An id that was closed and is started
        /// again is accepted, but it is not queued a second time.
        /// </summary>
        public void SetComment(string commentId)
        {
            if (this.runCommentIds.Contains(commentId))
            {
                Console.WriteLine("Comment with id {0} occures multiple times", commentId);
                throw new DOCXException();
            }

            this.runCommentIds.Add(commentId);

            if (!this.allCommentIds.Contains(commentId))
            {
                this.allCommentIds.Add(commentId);
                this.commentIdsConvert.Add(commentId);
            }
        }


        public void ClearComment(string commentId)
        {
            // Remove returns false when the id is not open, which covers both an end without a
            // start and a second end.
            if (!this.runCommentIds.Remove(commentId))
            {
                Console.WriteLine("Comment with id {0} ends but start range not found", commentId);
                throw new DOCXException();
            }
        }

        /// <summary>
        /// A list of CommentReference-substituting-tag-IDs, for which we need to insert CommentRangeStart tags before the current element in the result file.
        /// </summary>
        public List<string> CommentIdsConvert
        {
            get
            {
                // Reading drains the set: a second read returns an empty list until SetComment
                // queues new ids.
                List<string> result = this.commentIdsConvert.ToList();
                this.commentIdsConvert.Clear();
                return result;
            }
        }

        public List<string> RunCommentIds
        {
            get
            {
                // Returns a copy, so callers cannot change the open set through it.
                return this.runCommentIds.ToList();
            }
        }

        #endregion
    }
}
