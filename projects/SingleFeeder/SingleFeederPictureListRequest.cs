using System.Xml.Serialization;

namespace SingleFeeder
{
    /// <summary>
    /// Asks the user for a picture of the database, in LanguageShort (base language if empty).
    /// </summary>
    [XmlRoot("Envelope")]
    public class SingleFeederPictureListRequest : SingleFeederRequest
    {
        public string LanguageShort { get; set; }

        public SingleFeederPictureListRequest(string clientId, string languageShort)
            : base(SingleFeederIOCommand.SingleFeederIOType.PictureList, clientId)
        {
            LanguageShort = languageShort;
        }

        public SingleFeederPictureListRequest()
        {
            // Xml Serialization
        }
    }
}
