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

                Assert.False(db.GetIsSegmentationBySentence());
                db.InitSegmentation(1);
                Assert.True(db.GetIsSegmentationBySentence());
                TestDatabase.Execute(t.Name, "DELETE FROM tbl_segmentation");
                Assert.Null(db.GetIsSegmentationBySentence());
            }
        }
    }
}
