/*
 * Carries the answer that names a document for FrameMaker to load, written as an "Envelope"
 * message whose Type is LoadMIF when built through either constructor. The four-argument
 * constructor fills the identifying fields, and the five-argument one chains to it and adds
 * FilePath, so FilePath stays null in the shorter form.
 */
using System.Xml.Serialization;

namespace SingleFeeder
{
    /// <summary>
    /// Names the chosen document (answer to a document list), or the MIF file written for a
    /// LoadMIF request (FilePath).
    /// </summary>
    [XmlRoot("Envelope")]
    public class SingleFeederLoadMIFResponse : SingleFeederResponse
    {
        public int DocumentId { get; set; }
        public int FrameMakerDocumentId { get; set; }
        public string DocumentName { get; set; }
        public string LanguageShort { get; set; }
        public string FilePath { get; set; }

        public SingleFeederLoadMIFResponse(int documentId, int frameMakerDocumentId, string documentName, string languageShort)
            : base(SingleFeederIOCommand.SingleFeederIOType.LoadMIF)
        {
            DocumentId = documentId;
            FrameMakerDocumentId = frameMakerDocumentId;
            DocumentName = documentName;
            LanguageShort = languageShort;
        }

        public SingleFeederLoadMIFResponse(int documentId, int frameMakerDocumentId, string documentName, string languageShort, string filePath)
            : this(documentId, frameMakerDocumentId, documentName, languageShort)
        {
            FilePath = filePath;
        }

        /// <summary>
        /// Leaves Type at its enum default Hello and every property unset, so the serializer fills
        /// them from the XML.
        /// </summary>
        public SingleFeederLoadMIFResponse()
        {
            // Xml Serialization
        }
    }
}
