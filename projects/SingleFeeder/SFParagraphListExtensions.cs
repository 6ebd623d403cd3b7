using System;
using System.Collections.Generic;
using System.Linq;

namespace SingleFeeder
{
    /// <summary>
    /// Writes the paragraphs of a document (tag values by global unique id) to the database.
    /// </summary>
    public static class SFParagraphListExtensions
    {
        /// <summary>
        /// Sorts the paragraphs of the document against those the database holds for the book:
        /// unknown ones (or ones without global unique id) are to be inserted, known ones whose tag
        /// values differ are to be updated.
        /// </summary>
        public static void SeperateParagraphs(this List<SFParagraph> dbParagraphs, List<SFParagraph> documentParagraphs,
            out List<SFParagraph> paragraphsToInsert, out Dictionary<string, Dictionary<Enum, object>> paragraphsToUpdate)
        {
            var dbByUnique = new Dictionary<string, SFParagraph>();
            foreach (SFParagraph dbParagraph in dbParagraphs.Where(para => !string.IsNullOrEmpty(para.GlobalUnique)))
            {
                dbByUnique[dbParagraph.GlobalUnique] = dbParagraph;
            }
            paragraphsToInsert = new List<SFParagraph>();
            paragraphsToUpdate = new Dictionary<string, Dictionary<Enum, object>>();
            foreach (SFParagraph paragraph in documentParagraphs)
            {
                SFParagraph dbParagraph;
                if (string.IsNullOrEmpty(paragraph.GlobalUnique) || !dbByUnique.TryGetValue(paragraph.GlobalUnique, out dbParagraph))
                {
                    paragraphsToInsert.Add(paragraph);
                }
                else if (!ValuesEqual(paragraph.Tag.GetValues(), dbParagraph.Tag.GetValues()))
                {
                    paragraphsToUpdate[paragraph.GlobalUnique] = paragraph.Tag.GetValues();
                }
            }
        }

        /// <summary>Inserts the paragraphs; one without global unique id gets one for the book first.</summary>
        public static void InsertParagraphs(this List<SFParagraph> paragraphs, int bookId, DocumentTree tree)
        {
            if (paragraphs.Count == 0)
            {
                return;
            }
            var dbCommands = SF_Resolver.Resolve<IDatabaseCommands>();
            foreach (SFParagraph paragraph in paragraphs)
            {
                if (string.IsNullOrEmpty(paragraph.GlobalUnique))
                {
                    paragraph.GenerateGlobalUnique(bookId, tree);
                }
                dbCommands.PrepareInsertParagraph(paragraph.GlobalUnique, paragraph.Tag.GetValues());
            }
            dbCommands.ExecuteParagraphBulkInsert();
        }

        /// <summary>Writes the changed tag values, by global unique id.</summary>
        public static void UpdateParagraphs(this Dictionary<string, Dictionary<Enum, object>> paragraphs, int bookId)
        {
            var dbCommands = SF_Resolver.Resolve<IDatabaseCommands>();
            int i = 0;
            foreach (var pair in paragraphs)
            {
                i++;
                dbCommands.PrepareUpdateParagraph(dbCommands.GetPrepareCommandOption(paragraphs.Count, i), pair.Key, pair.Value, bookId);
            }
        }

        private static bool ValuesEqual(Dictionary<Enum, object> values, Dictionary<Enum, object> other)
        {
            return values.Count == other.Count && values.All(pair => other.ContainsKey(pair.Key) && Equals(other[pair.Key], pair.Value));
        }
    }
}
