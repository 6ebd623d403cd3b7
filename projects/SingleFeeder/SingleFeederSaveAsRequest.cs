using System.Xml.Serialization;

namespace SingleFeeder
{
    /// <summary>
    /// Asks where and under which name the current FrameMaker document is to be saved. With
    /// IsUpdate the document UpdateDocumentId is replaced and no dialog is shown.
    /// </summary>
    [XmlRoot("Envelope")]
    public class SingleFeederSaveAsRequest : SingleFeederRequest
    {
        public string CurrentPath { get; set; }
        public DocumentTree Tree { get; set; }
        public bool IsUpdate { get; set; }
        public int UpdateDocumentId { get; set; }

        public SingleFeederSaveAsRequest(string clientId, string currentPath, DocumentTree tree, bool isUpdate, int updateDocumentId)
            : base(SingleFeederIOCommand.SingleFeederIOType.SaveAs, clientId)
        {
            CurrentPath = currentPath;
            Tree = tree;
            IsUpdate = isUpdate;
            UpdateDocumentId = updateDocumentId;
        }

        public SingleFeederSaveAsRequest()
        {
            // Xml Serialization
        }
    }
}
