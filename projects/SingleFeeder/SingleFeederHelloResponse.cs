using System.Xml.Serialization;

namespace SingleFeeder
{
    /// <summary>
    /// Answers the three Hellos: the login id, then the client id, then whether the plug-in is
    /// accepted.
    /// </summary>
    [XmlRoot("Envelope")]
    public class SingleFeederHelloResponse : SingleFeederResponse
    {
        public int LoginId { get; set; }
        public string ClientId { get; set; }
        public bool Accepted { get; set; }

        public SingleFeederHelloResponse(int loginId)
            : base(SingleFeederIOCommand.SingleFeederIOType.Hello)
        {
            LoginId = loginId;
        }

        public SingleFeederHelloResponse(string clientId)
            : base(SingleFeederIOCommand.SingleFeederIOType.Hello)
        {
            ClientId = clientId;
        }

        public SingleFeederHelloResponse(bool accepted)
            : base(SingleFeederIOCommand.SingleFeederIOType.Hello)
        {
            Accepted = accepted;
        }

        public SingleFeederHelloResponse()
        {
            // Xml Serialization
        }
    }
}
