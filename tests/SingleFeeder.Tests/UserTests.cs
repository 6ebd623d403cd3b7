/*
 * Tests user accounts and book locking through IDatabaseCommands on a scratch database that each
 * TestDatabase creates and disposes. The first test adds, authenticates, queries and deletes
 * users. The second opens another connection to show that a book claimed by one connection is
 * refused to the other.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace SingleFeeder.Tests
{
    /// <summary>Users and the access to a book through IDatabaseCommands, against MariaDB.</summary>
    public class UserTests
    {
        [Fact]
        public void UserAuthenticatesWithTheRightPasswordOnlyAndAnInactiveOneIsReported()
        {
            using (var t = new TestDatabase("sf_test_users"))
            {
                IDatabaseCommands db = t.Db;
                int anna = db.AddUser("Anna", "Gänseblümchen", 1, 2);
                Assert.True(anna > 0);
                Assert.True(db.AddUser("Bert", "geheim", 0, 1) > anna);
                // A name that already exists is refused with -1, whatever the other arguments are.
                Assert.Equal(-1, db.AddUser("Anna", "anders", 1, 1));

                Assert.True(db.GetUserAuthentication("Anna", "Gänseblümchen"));
                // The password check is case-sensitive: only the first letter differs here.
                Assert.False(db.GetUserAuthentication("Anna", "gänseblümchen"));
                Assert.True(db.GetUserIsActive("Anna"));
                Assert.False(db.GetUserIsActive("Bert"));
                Assert.Equal("Anna", db.GetUserName(db.GetUserId("Anna")));
                Assert.Equal(2, db.GetUserPrivilege("Anna"));
                Assert.Equal(new List<string> { "Anna", "Bert" }, db.GetAllUserNames());

                // Deleting reports one affected user; afterwards the id lookup gives -1 and login
                // fails.
                Assert.Equal(1, db.DeleteUser("Bert"));
                Assert.Equal(-1, db.GetUserId("Bert"));
                Assert.False(db.GetUserAuthentication("Bert", "geheim"));
            }
        }

        [Fact]
        public void BookOpenedOnAnotherConnectionIsReported()
        {
            using (var t = new TestDatabase("sf_test_book_access"))
            {
                t.Db.AddDefaultCategories();
                int doc = t.Db.CreateDocument("Handbuch", 1, 1, DocumentTree.Document, BookSaveState.Saved);
                // A second program: the module's class, initialized as Ninject initializes it.
                var other = (IDatabaseCommands)Activator.CreateInstance(t.Db.GetType());
                ((Ninject.IInitializable)other).Initialize();
                string host;

                Assert.True(other.CheckBookAccess(doc, out host));
                // Asking again on the connection that holds the book still grants access.
                Assert.True(other.CheckBookAccess(doc, out host));
                // The test's own connection is refused and learns the holder's host.
                Assert.False(t.Db.CheckBookAccess(doc, out host));
                Assert.Contains(host, new[] { TestDatabase.Server, "localhost" });
                // A book that no connection holds is granted and leaves the host empty.
                Assert.True(t.Db.CheckBookAccess(doc + 1, out host));
                Assert.Equal(string.Empty, host);
                other.CloseConnection();
            }
        }
    }
}
