/*
 * Tests database settings and a backup round trip through IDatabaseCommands, each test on a
 * database that TestDatabase creates and drops. The first test stores shared folders and
 * segmentation separators and reads them back. The second backs up a database holding one
 * document, restores the file into a second database that the settings are then pointed at, and
 * checks the document, its translation, its spans, the version and a further store there.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace SingleFeeder.Tests
{
    /// <summary>The database's settings, its backup and restore through IDatabaseCommands, against MariaDB.</summary>
    public class SettingsDatabaseTests
    {
        [Fact]
        public void SharedDirectoriesAndSegmentationAreSavedAndReadBack()
        {
            using (var t = new TestDatabase("sf_test_settings"))
            {
                IDatabaseCommands db = t.Db;
                Assert.Equal(t.Name, db.GetCurrentDatabase());
                Assert.True(db.SetSharedPictureDirectory(@"\\server\bilder"));
                Assert.True(db.SetSharedDocumentDirectory(@"\\server\dokumente"));
                Assert.Equal(@"\\server\bilder", db.GetSharedPictureDirectory());
                Assert.Equal(@"\\server\dokumente", db.GetSharedDocumentDirectory());

                // A fresh database reads false here, while an empty segmentation table further
                // down reads null, so the three states stay apart.
                Assert.False(db.GetIsSegmentationBySentence());
                db.InitSegmentation(1);
                Assert.True(db.GetIsSegmentationBySentence());
                Assert.True(db.AddLanguage("Deutsch", "de") && db.AddLanguage("English", "en"));
                // A repeat of the same separator and language returns the same id. The same
                // separator in another language gets a new id, and only it is listed for en.
                int german = db.AddSeperator(";", "de", false);
                Assert.Equal(german, db.AddSeperator(";", "de", false));
                Assert.NotEqual(german, db.AddSeperator(";", "en", false));
                Assert.Equal(new List<string> { ";" }, db.GetSeperators("en", false));
                // The table is emptied with plain SQL to show that a missing row gives null, not
                // false.
                TestDatabase.Execute(t.Name, "DELETE FROM tbl_segmentation");
                Assert.Null(db.GetIsSegmentationBySentence());
            }
        }

        [Fact]
        public void BackupRestoredIntoANewDatabaseHoldsTheSameDocument()
        {
            string folder = Path.GetTempPath();
            using (var t = new TestDatabase("sf_test_backup"))
            {
                IDatabaseCommands db = t.Db;
                db.AddDefaultCategories();
                Assert.True(db.AddLanguage("Deutsch", "de"));
                int translationId;
                int doc = DocumentDatabaseTests.StoreDocument(db, "Handbuch", "Grüß Gott", out translationId);
                Assert.True(db.Backup("sf_test_backup.sql", folder));

                // An empty name connects without a default database, which DROP and CREATE
                // DATABASE need.
                TestDatabase.Execute(string.Empty, "DROP DATABASE IF EXISTS sf_test_restored");
                TestDatabase.Execute(string.Empty, "CREATE DATABASE sf_test_restored");
                // From here on db talks to the new, empty database, so Restore and every read
                // below go there.
                TestDatabase.PointSettingsAt("sf_test_restored", TestDatabase.Password);
                Assert.True(db.Restore(Path.Combine(folder, "sf_test_backup.sql")));
                Assert.Equal("Handbuch", db.GetDocumentName(doc));
                // The document and translation ids must survive the restore unchanged, since they
                // were taken from the first database.
                Assert.Equal(new List<int> { translationId }, db.GetTranslationIdsForDocument(doc, DocumentTree.Document, false));
                Assert.Equal(100088, db.CheckDatabaseVersion());
                Dictionary<int, string> spans;
                Dictionary<int, List<int>> translationIds;
                db.GetSpanTextsAndIds("de", out spans, out translationIds);
                Assert.Contains("Grüß Gott", spans.Values);
                // its stored procedures came along
                DocumentDatabaseTests.StoreDocument(db, "Katalog", "Hallo", out translationId);

                // The first delete succeeds and the second returns false, because the database no
                // longer exists.
                Assert.True(db.delete_Database("sf_test_restored"));
                Assert.False(db.delete_Database("sf_test_restored"));
                File.Delete(Path.Combine(folder, "sf_test_backup.sql"));
            }
        }
    }
}
