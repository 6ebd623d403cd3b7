using System.Xml.Serialization;

namespace SingleFeeder
{
    /// <summary>
    /// The file of the chosen picture, to be imported by FrameMaker.
    /// </summary>
    [XmlRoot("Envelope")]
    public class SingleFeederImportPictureResponse : SingleFeederResponse
    {
        public string PicturePath { get; set; }

        public SingleFeederImportPictureResponse(string picturePath)
            : base(SingleFeederIOCommand.SingleFeederIOType.ImportPicture)
        {
            PicturePath = picturePath;
        }

        public SingleFeederImportPictureResponse()
        {
            // Xml Serialization
        }
    }
}
