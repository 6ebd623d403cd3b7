using System.Xml.Serialization;

namespace SingleFeeder
{
    /// <summary>
    /// The login takes three Hellos: the first carries nothing and gets a login id; the second
    /// carries the login word for it (LoginId) and gets the client id; the third carries the client
    /// id and the id of the database the plug-in last worked with.
    /// </summary>
    [XmlRoot("Envelope")]
    public class SingleFeederHelloRequest : SingleFeederRequest
    {
        public string LoginId { get; set; }
        public string DatabaseId { get; set; }

        public SingleFeederHelloRequest(string clientId, string loginId, string databaseId)
            : base(SingleFeederIOCommand.SingleFeederIOType.Hello, clientId)
        {
            LoginId = loginId;
            DatabaseId = databaseId;
        }

        /// <summary>
        /// Needed by XmlSerializer when reading the request back.
        /// </summary>
        public SingleFeederHelloRequest()
        {
        }
    }
}
