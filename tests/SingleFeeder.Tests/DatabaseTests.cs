using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using Xunit;

namespace SingleFeeder.Tests
{
    /// <summary>The database layer through SF_Resolver and IDatabaseCommands, against MariaDB.</summary>
    public class DatabaseTests
    {
        [Fact]
        public void ResolverGivesTheModulesDatabaseCommands()
        {
            Assert.Equal("SingleFeederDB", TestDatabase.Commands.GetType().Assembly.GetName().Name);
        }

        [Fact]
        public void CreatedDatabaseHasTheVersionTheCodeChecks()
        {
            using (var t = new TestDatabase("sf_test_version"))
            {
                bool serverConnected, databaseExists;
                t.Db.TestConnection(false, out serverConnected, out databaseExists);

                Assert.True(serverConnected && databaseExists);
                Assert.Equal(100088, t.Db.CheckDatabaseVersion());
                Assert.True(t.Db.IsDatabaseUpToDate());
            }
        }

        [Fact]
        public void OldDatabaseVersionIsReported()
        {
            using (var t = new TestDatabase("sf_test_old_version"))
            {
                TestDatabase.Execute(t.Name, "UPDATE tbl_version_database SET versionnumber = 100001");

                Assert.Equal(100001, t.Db.CheckDatabaseVersion());
                Assert.False(t.Db.IsDatabaseUpToDate());
                Assert.Equal(100001, t.Db.UpdateDatabaseVersion(100001));
            }
        }

        [Fact]
        public void WrongPasswordGivesAccessDenied()
        {
            try
            {
                TestDatabase.PointSettingsAt(string.Empty, TestDatabase.Password + "-wrong");
                bool serverConnected, databaseExists;
                TestDatabase.Commands.TestConnection(false, out serverConnected, out databaseExists);
                Assert.False(serverConnected);
                Assert.True(TestDatabase.Commands.OpenConnection() < 0);

                var ex = Assert.ThrowsAny<DbException>(() => MySqlWrapper.CreateConnection(MySqlWrapper.BuildConnectionString(
                    TestDatabase.Server, TestDatabase.Port, TestDatabase.User, TestDatabase.Password + "-wrong", string.Empty)).Open());
                bool serverError;
                Assert.Equal(1045, MySqlWrapper.GetExceptionNumber(ex));
                Assert.NotEqual(DatabaseHelper.GetDbUnknownError(), DatabaseHelper.GetMessageForDbException(ex, TestDatabase.Server, string.Empty, out serverError));
            }
            finally
            {
                TestDatabase.PointSettingsAt(string.Empty, TestDatabase.Password);
            }
        }

        [Fact]
        public void CategoryIsCreatedRenamedMovedAndDeleted()
        {
            using (var t = new TestDatabase("sf_test_category"))
            {
                IDatabaseCommands db = t.Db;
                Assert.True(db.AddDefaultCategories());
                int a = db.AddCategory("Handbücher", 1, 0);
                int b = db.AddCategory("Entwürfe", 1, 0);
                Assert.True(a > 1 && b > a);

                Assert.True(db.UpdateCategoryName(a, "Manuals"));
                Assert.Equal("Manuals", db.GetCategoryNameById(a));

                Assert.True(db.UpdateCategoryParent(b, a));
                Assert.Equal(b, db.GetCategoryParentId(a));

                Assert.True(db.DeleteCategory(a));
                Assert.True(db.GetCategoryId("Manuals", b, 0) <= 0);
            }
        }
    }
}
