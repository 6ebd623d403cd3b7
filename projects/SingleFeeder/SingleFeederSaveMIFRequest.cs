using System.Xml.Serialization;

namespace SingleFeeder
{
    /// <summary>
    /// Hands in the MIF file written at the path of the SaveAs response, to be stored as the
    /// document DocumentName (new) or as document DocumentId (IsUpdate).
    /// </summary>
    [XmlRoot("Envelope")]
    public class SingleFeederSaveMIFRequest : SingleFeederRequest
    {
        public string MIFPath { get; set; }
        public int DocumentId { get; set; }
        public DocumentTree Tree { get; set; }
        public string DocumentName { get; set; }
        public bool IsUpdate { get; set; }
        public string LanguageShort { get; set; }

        public SingleFeederSaveMIFRequest(string clientId, string mifPath, int documentId, DocumentTree tree, string documentName, bool isUpdate, string languageShort)
            : base(SingleFeederIOCommand.SingleFeederIOType.SaveMIF, clientId)
        {
            MIFPath = mifPath;
            DocumentId = documentId;
            Tree = tree;
            DocumentName = documentName;
            IsUpdate = isUpdate;
            LanguageShort = languageShort;
        }

        public SingleFeederSaveMIFRequest()
        {
            // Xml Serialization
        }
    }
}
