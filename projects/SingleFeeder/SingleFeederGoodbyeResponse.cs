using System.Xml.Serialization;

namespace SingleFeeder
{
    /// <summary>
    /// Confirms the end of the session of ClientId.
    /// </summary>
    [XmlRoot("Envelope")]
    public class SingleFeederGoodbyeResponse : SingleFeederResponse
    {
        public string ClientId { get; set; }

        public SingleFeederGoodbyeResponse(string clientId)
            : base(SingleFeederIOCommand.SingleFeederIOType.Goodbye)
        {
            ClientId = clientId;
        }

        public SingleFeederGoodbyeResponse()
        {
            // Xml Serialization
        }
    }
}
