/*
 * Fills a paragraph list with one book's paragraphs from the database, one SFParagraph per
 * dictionary key and field map, appended after any existing entries; the database commands are
 * resolved once per class.
 */
using System.Collections.Generic;

namespace SingleFeeder
{
    public static class EditorInterfaceExtensions
    {
        private static IDatabaseCommands dbCommands = SF_Resolver.Resolve<IDatabaseCommands>();

        public static void LoadParagraphsForBook(this List<SFParagraph> list, int bookId)
        {
            Dictionary<string, Dictionary<System.Enum, object>> dict = dbCommands.GetParagraphsForBook(bookId);
            foreach (KeyValuePair<string, Dictionary<System.Enum, object>> kv in dict)
            {
                list.Add(new SFParagraph(kv.Key, kv.Value));
            }
        }
    }
}
