/*
 * Response type for the Canceled command: its XML root is "Envelope", and it passes Canceled to
 * the base constructor.
 */
using System.Xml.Serialization;

namespace SingleFeeder
{
    [XmlRoot("Envelope")]
    public class SingleFeederCanceledResponse : SingleFeederResponse
    {
        public SingleFeederCanceledResponse() : base(SingleFeederIOCommand.SingleFeederIOType.Canceled)
        {

        }
    }
}
