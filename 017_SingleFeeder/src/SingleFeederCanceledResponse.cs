using System.Xml.Serialization;
using InterfaceLibrary;
using InterfaceLibrary.FrameMaker.IO.Commands;
using InterfaceLibrary.FrameMaker.IO.Commands.Request;

namespace SingleFeeder
{
    /// <summary>
    /// It shares the Envelope XML root used by the other responses; the concrete type is set by the
    /// Canceled command type given to the base.
    /// </summary>
    [XmlRoot("Envelope")]
    public class SingleFeederCanceledResponse : SingleFeederResponse
    {
        public SingleFeederCanceledResponse() : base(SingleFeederIOCommand.SingleFeederIOType.Canceled)
        {

        }
    }
}
