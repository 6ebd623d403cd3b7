/*
 * An XML-serializable response of type Rejected with an Envelope root that carries a single
 * RejectionCause value.
 */
using System.Xml.Serialization;

namespace SingleFeeder
{
    [XmlRoot("Envelope")]
    public class SingleFeederRejectedResponse : SingleFeederResponse
    {
        public enum RejectionCause
        {
            Busy,
            InvalidRequest,
            UnknownRequest,
            RemoteError,
            LoginFailed,
            DatabaseChanged,
            DatabaseFailed,
            MissingDocument
        }

        private RejectionCause _cause;
        public RejectionCause Cause
        {
            get { return this._cause; }
            set { this._cause = value; }
        }

        public SingleFeederRejectedResponse(RejectionCause cause)
            : base (SingleFeederIOCommand.SingleFeederIOType.Rejected)
        {
            this.Cause = cause;
        }

        /// <summary>
        /// Without arguments, Cause keeps its default value, Busy, the first enum member, until
        /// XmlSerializer sets it from the XML.
        /// </summary>
        public SingleFeederRejectedResponse()
            : base ()
        {
        }
    }
}
