using System.Xml.Serialization;

namespace SingleFeeder
{
    /// <summary>
    /// Asks which database the client works with, and whether it can be used.
    /// </summary>
    [XmlRoot("Envelope")]
    public class SingleFeederDatabaseRequest : SingleFeederRequest
    {
        public SingleFeederDatabaseRequest(string clientId)
            : base(SingleFeederIOCommand.SingleFeederIOType.Database, clientId)
        {
        }

        public SingleFeederDatabaseRequest()
        {
            // Xml Serialization
        }
    }
}
