using System.Xml.Serialization;

namespace SingleFeeder
{
    /// <summary>
    /// MIFPath is where FrameMaker writes the MIF file that the following SaveMIF request hands in.
    /// </summary>
    [XmlRoot("Envelope")]
    public class SingleFeederSaveAsResponse : SingleFeederResponse
    {
        public string MIFPath { get; set; }
        public int DocumentId { get; set; }
        public DocumentTree Tree { get; set; }
        public string DocumentName { get; set; }
        public bool IsUpdate { get; set; }

        public SingleFeederSaveAsResponse(string mifPath, int documentId, DocumentTree tree, string documentName, bool isUpdate)
            : base(SingleFeederIOCommand.SingleFeederIOType.SaveAs)
        {
            MIFPath = mifPath;
            DocumentId = documentId;
            Tree = tree;
            DocumentName = documentName;
            IsUpdate = isUpdate;
        }

        public SingleFeederSaveAsResponse()
        {
            // Xml Serialization
        }
    }
}
