using System.Xml.Serialization;

namespace SingleFeeder
{
    /// <summary>
    /// DatabaseId is empty when there is no usable connection. VersionId is the database's version
    /// when it is older than the program's, else 0.
    /// </summary>
    [XmlRoot("Envelope")]
    public class SingleFeederDatabaseResponse : SingleFeederResponse
    {
        public string DatabaseId { get; set; }
        public int VersionId { get; set; }

        public SingleFeederDatabaseResponse(string databaseId, int versionId)
            : base(SingleFeederIOCommand.SingleFeederIOType.Database)
        {
            DatabaseId = databaseId;
            VersionId = versionId;
        }

        public SingleFeederDatabaseResponse()
        {
            // Xml Serialization
        }
    }
}
