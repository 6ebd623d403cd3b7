using System.Xml.Serialization;

namespace SingleFeeder
{
    /// <summary>
    /// Ends the session of the client id.
    /// </summary>
    [XmlRoot("Envelope")]
    public class SingleFeederGoodbyeRequest : SingleFeederRequest
    {
        public SingleFeederGoodbyeRequest(string clientId)
            : base(SingleFeederIOCommand.SingleFeederIOType.Goodbye, clientId)
        {
        }

        public SingleFeederGoodbyeRequest()
        {
            // Xml Serialization
        }
    }
}
