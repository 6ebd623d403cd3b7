/*
 * Decides whether a book may be opened. A positive id is checked against the database, and if
 * another person has the book open, the user gets a Yes/No warning that names them.
 */
using System.Windows;

namespace SingleFeeder
{
    public class BookAccess
    {
        static IDatabaseCommands _dbmanager;
        static IDatabaseCommands DbManager
        {
            get
            {
                SF_Resolver.ResolveOnce<IDatabaseCommands>(ref _dbmanager);
                return _dbmanager;
            }
        }
        public static bool CheckAndWarn(int bookId, DocumentTree tree)
        {
            // Ids of zero or less skip the check and count as free.
            if (bookId > 0)
            {
                string name;
                if (!DbManager.CheckBookAccess(bookId, out name))
                {
                    // Only a Yes answer lets the caller proceed; any other result returns false.
                    return MessageBoxResult.Yes == FGMessageBox.Show(string.Format(SharedTextResources.BookAcces_msgDocumentOpenedByAnotherPerson_Format, tree.GetBookWithArticleLabel(), name),
                        SharedTextResources.BookAcces_msgDocumentOpenedByAnotherPerson_Format_Title, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.OK);
                }
            }
            return true;
        }
    }
}
