/*
 * Extension methods that mark Word comments as variant tags and manage lists of
 * DOCXVariantAssignment objects built from them. A comment counts as tagged only when its Initials
 * start with "V" followed by an id and its Author starts with "SF Variant ". Assignments are
 * grouped either by comment text or by database variant id, linked to database ids through an
 * IDatabaseCommands obtained from SF_Resolver, and then flattened into a comment-id to variant-id
 * dictionary for storage. TagComments first collects the ids already used by tagged ranges into
 * one shared dictionary, then hands it to every assignment so that duplicate ids can be
 * renumbered.
 */
namespace SingleFeeder
{
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using DocumentFormat.OpenXml;
   using DocumentFormat.OpenXml.Wordprocessing;
   public static class DOCXVariantAssignmentExtensions
   {
      #region Comments

      /// <summary>
      /// The starting id comes from the existing tag, or from the Word comment id if the comment is
      /// untagged; int.Parse throws if that text is not numeric. When the shared dictionary already
      /// holds the id, the comment gets the largest key plus one instead, so keys {1, 2, 5} turn a
      /// clash on 2 into 6. With a null dictionary the starting id is kept as is.
      /// </summary>
      public static void CreateSingleFeederCommentId(this Comment comment, Dictionary<int, List<Comment>> commentIdsInUse = null)
      {
         int newId;
         var alreadyTagged = false;
         if (!(alreadyTagged = IsTagged(comment)))
         {
            newId = int.Parse(comment.Id.Value);
         }
         else
         {
            newId = int.Parse(GetCommentIdFromTag(comment)); //The tag might contain comment id in ranges that might be deleted. We now keep a set of comment ids in use, so we can defragment id list.
         }

         if (commentIdsInUse != null && commentIdsInUse.ContainsKey(newId))
         {
            // A tagged comment that is first in the list for its id keeps its tag unchanged. Any
            // later holder of that id is taken out of the list and renumbered below.
            if (alreadyTagged && commentIdsInUse[newId].Count > 0) //When exporting we need to not duplicate already tagged ranges or fix conflicts with other comments already tagged.
            {
               // The early return also skips the Add below, which would throw because the key
               // already exists.
               if (commentIdsInUse[newId].First() == comment) return;
               commentIdsInUse[newId].Remove(comment);
            }
            newId = commentIdsInUse.Keys.Max() + 1;
         }

         comment.Initials = new StringValue($"V{newId}");

         // At this point newId is either absent from the keys or equal to the maximum key plus
         // one, so Add cannot hit an existing key.
         commentIdsInUse?.Add(newId, new List<Comment>() { comment });
      }

      public static bool IsMatchingUnlinkedComment(this Comment comment, DOCXVariantAssignment assignment, bool tagsRequired)
      {
         if (tagsRequired && comment.IsTagged() && assignment.SingleFeederCommentIdsUnlinked.Contains(GetCommentIdFromTag(comment)))
         {
            return true;
         }
         // Without tags, the Word comment id is matched instead, because Initials may have been
         // changed by the user.
         if (!tagsRequired && assignment.SingleFeederCommentIdsUnlinked.Contains(comment.Id)) //comment.Initials is free to use by user!
         {
            return true;
         }
         return false;
      }

      public static bool IsTagged(this Comment comment)
      {
         return
         comment.Initials != null && comment.Initials.HasValue && comment.Initials.Value.StartsWith("V") &&
         comment.Author != null && comment.Author.HasValue && comment.Author.Value.StartsWith("SF Variant ");
      }

      /// <summary>
      /// Callers should check IsTagged first, because a null Initials would throw here.
      /// </summary>
      public static string GetCommentIdFromTag(this Comment comment)
      {
         return comment.Initials.Value.Substring("V".Length);
      }

      public static string GetVariantIdFromTag(this Comment comment)
      {
         return comment.Author.Value.Substring("SF Variant ".Length);
      }

      public static string GetCommentText(this Comment comment)
      {
         // Joins the Text elements of all runs in document order with no separator, so paragraphs
         // "A" and "B" give "AB".
         return string.Concat(comment.Descendants<Run>().SelectMany(run => run.Descendants<Text>()).Select(txt => txt.Text).ToArray());
      }

      /// <summary>
      /// Reduces the comment to its first paragraph and a single run holding the new text. A
      /// comment with no paragraph is left untouched.
      /// </summary>
      public static void ApplyCommentText(this Comment comment, string text)
      {
         Paragraph paragraph = comment.GetFirstChild<Paragraph>();
         if (paragraph != null)
         {
            // Every paragraph after the first is removed, so multi-paragraph text collapses into
            // one.
            while (paragraph.NextSibling<Paragraph>() is Paragraph nextParagraph)
            {
               nextParagraph.Remove();
            }
            // The first run that has text is reused. Elements before it, such as paragraph
            // properties or runs without text, stay in place.
            Run run = paragraph.ChildElements.OfType<Run>().FirstOrDefault(r => r.GetFirstChild<Text>() != null);
            if (run == null)
            {
               run = paragraph.AppendChild(new Run());
            }
            while (run.NextSibling() is OpenXmlElement nextElement)
            {
               nextElement.Remove();
            }
            // This clears the run's properties as well as its text, so earlier run formatting is
            // lost.
            run.RemoveAllChildren();
            Text docText = run.AppendChild(new Text());
            docText.ApplyText(text);
         }
      }
      #endregion
      #region Assignment

      private static IDatabaseCommands _dbCommands = null;
      private static IDatabaseCommands DbCommands
      {
         get
         {
            SF_Resolver.ResolveOnce(ref _dbCommands);
            return _dbCommands;
         }
      }

      private static DOCXVariantAssignmentIdComparer _cermperer = null;

      /// <summary>
      /// Two assignments are treated as equal when they share a DatabaseVariantId, whatever their
      /// comments or text. DistinctDatabaseId relies on this.
      /// </summary>
      private class DOCXVariantAssignmentIdComparer : IEqualityComparer<DOCXVariantAssignment>
      {
         public bool Equals(DOCXVariantAssignment x, DOCXVariantAssignment y)
         {
            if (x == null && y == null) return true;
            if (x == null || y == null) return false;
            return x.DatabaseVariantId == y.DatabaseVariantId;
         }

         public int GetHashCode(DOCXVariantAssignment obj)
         {
            return obj.DatabaseVariantId.GetHashCode();
         }
      }

      private static DOCXVariantAssignmentIdComparer Comparer
      {
         get
         {
            if (_cermperer == null) _cermperer = new DOCXVariantAssignmentIdComparer();
            return _cermperer;
         }
      }

      /// <summary>
      /// Comments with identical text share one assignment, and each further comment is added to it
      /// as another range.
      /// </summary>
      public static void AddAssignment(this List<DOCXVariantAssignment> assignments, Comment comment)
      {
         string commentText = comment.GetCommentText();
         var found = assignments.FirstOrDefault(assignment => assignment.CommentText == commentText);
         if (found != null)
         {
            found.AddRange(comment);
         }
         else
         {
            assignments.Add(new DOCXVariantAssignment(commentText, comment));
         }
      }

      /// <summary>
      /// Here grouping is by database variant id. variantName is used only when a new assignment
      /// has to be created.
      /// </summary>
      public static void AddAssignment(this List<DOCXVariantAssignment> assignments, string variantName, int variantId, string commentId)
      {
         var found = assignments.FirstOrDefault(assignment => assignment.DatabaseVariantId == variantId);
         if (found != null)
         {
            found.AddRange(commentId);
         }
         else
         {
            assignments.Add(new DOCXVariantAssignment(variantName, commentId) { DatabaseVariantId = variantId });
         }
      }

      public static void LinkToDatabase(this List<DOCXVariantAssignment> assignments, bool addToDatabase = false)
      {
         // Each distinct text among enabled, still unlinked assignments (id <= 0) is looked up
         // once. addToDatabase is passed through to FindOrAddVariant.
         foreach (var userName in assignments.Where(assignment => assignment.Enable && assignment.DatabaseVariantId <= 0).Select(assignment => assignment.VariantText).Distinct())
         {
            var variantId = DbCommands.FindOrAddVariant(userName, addToDatabase);
            // The id is written to every enabled assignment with that text, including ones that
            // were already linked.
            assignments.Where(assignment => assignment.Enable && assignment.VariantText == userName).ToList().ForEach(assignment => assignment.DatabaseVariantId = variantId);
         }
      }

      public static void AddToDatabaseDOCXDocument(this List<DOCXVariantAssignment> assignments, int docxDocumentId)
      {
         DbCommands.AddVariantsToDOCXDocument(docxDocumentId, assignments.ToDBDictionary());
      }

      /// <summary>
      /// Keys are SingleFeeder comment ids and values are variant ids. Disabled or unlinked
      /// assignments are skipped, and so are ids included by module. For example, variant 7 with
      /// ids {"1","2"} and module id "2" yields {"1": 7}. Add throws if two assignments carry the
      /// same comment id.
      /// </summary>
      public static Dictionary<string, int> ToDBDictionary(this List<DOCXVariantAssignment> assignments)
      {
         Dictionary<string, int> dixie = new Dictionary<string, int>();
         assignments.Where(assignment => assignment.Enable && assignment.DatabaseVariantId > 0).ToList().ForEach(delegate (DOCXVariantAssignment assignment)
         {
            assignment.SingleFeederCommentIds.Where(commentId => !assignment.SingleFeederCommentIdsIncludedByModule.Contains(commentId)).ToList().ForEach(commentId => dixie.Add(commentId, assignment.DatabaseVariantId));
         });
         return dixie;
      }

      public static DOCXVariantAssignment GetAssignmentByCommentId(this List<DOCXVariantAssignment> assignments, string commentId)
      {
         if (string.IsNullOrEmpty(commentId)) return null;
         return assignments.FirstOrDefault(assignment => assignment.SingleFeederCommentIds.Contains(commentId));
      }

      public static DOCXCommentRange GetRangeByWordCommentId(this List<DOCXVariantAssignment> assignments, string wordCommentId)
      {
         if (string.IsNullOrEmpty(wordCommentId)) return null;
         return assignments.SelectMany(assignment => assignment.Ranges).FirstOrDefault(range => range.WordCommentId == wordCommentId);
      }

      public static IEnumerable<DOCXVariantAssignment> DistinctDatabaseId(this Dictionary<int, List<DOCXVariantAssignment>> assignments)
      {
         // Flattens all lists and drops unlinked entries. Of several entries with the same variant
         // id, the first one met in enumeration order is kept.
         return assignments.SelectMany(pair => pair.Value).Where(assignment => assignment.DatabaseVariantId > 0).Distinct(Comparer);
      }

      public static void ApplyEnableStateToAllComments(this Dictionary<int, List<DOCXVariantAssignment>> assignments, IEnumerable<DOCXVariantAssignment> source)
      {
         // For each source, every target with the same variant id takes the source's Enable value.
         // Targets whose comment ids match the source's, as judged by StringsEqual, are left
         // alone.
         source.ToList().ForEach(src => assignments.SelectMany(pair => pair.Value).Where(tgt => tgt.DatabaseVariantId == src.DatabaseVariantId && !tgt.SingleFeederCommentIds.StringsEqual(src.SingleFeederCommentIds)).ToList().ForEach(tgt => tgt.Enable = src.Enable));
      }

      public static void RemoveDisabled(this List<DOCXVariantAssignment> assignments)
      {
         // The ToList copy lets items be removed from the list without changing it while it is
         // being enumerated.
         assignments.Where(assignment => !assignment.Enable).ToList().ForEach(assignment => assignments.Remove(assignment));
      }

      public static void RemoveInvalidRanges(this List<DOCXVariantAssignment> assignments)
      {
         assignments.ForEach(assignment => assignment.RemoveInvalidRanges());
      }

      public static void TagComments(this List<DOCXVariantAssignment> assignments)
      {
         Dictionary<int, List<Comment>> commentIdsInUse = new Dictionary<int, List<Comment>>();
         // Groups the comments of tagged ranges by their parsed id, keeping their order. When
         // several comments share an id, the first one in its list keeps it during tagging.
         foreach (var range in assignments.SelectMany(ass => ass.Ranges).Where(rng => rng.CommentElement.IsTagged()).ToList())
         {
            int id = int.Parse(range.SingleFeederCommentId);
            if (!commentIdsInUse.ContainsKey(id))
            {
               commentIdsInUse.Add(id, new List<Comment>());
            }
            commentIdsInUse[id].Add(range.CommentElement);
         }
         foreach (var assignment in assignments)
         {
            assignment.TagComments(commentIdsInUse);
         }
      }

      public static string GetWordCommentIdForVariant(this List<DOCXVariantAssignment> assignments, string singleFeederCommentId)
      {
         // Returns the Word id of the first range carrying this SingleFeeder id, or null if no
         // range has it.
         DOCXCommentRange range = assignments.SelectMany(ass => ass.Ranges).FirstOrDefault(rng => rng.SingleFeederCommentId == singleFeederCommentId);
         if (range != null)
         {
            return range.WordCommentId;
         }
         return null;
      }
      #endregion

      public static List<string> GetAllWordCommentIds(this IEnumerable<DOCXVariantAssignment> assignments)
      {
         // Returns one entry per range across all assignments, in order, without removing repeats.
         return assignments.SelectMany(ass => ass.Ranges).Select(rng => rng.WordCommentId).ToList();
      }
   }
}
