using System.Xml.Serialization;
using System.Xml.Schema;

namespace SingleFeeder
{
    /// <summary>
    /// The serialized root element is named Envelope, whatever the class is called. XmlSerializer
    /// creates instances through the parameterless constructor and fills them through public
    /// setters, so these properties keep public set accessors.
    /// </summary>
    [XmlRootAttribute(ElementName = "Envelope")]
    public class SingleFeederLoadMIFRequest : SingleFeederRequest
    {
        /// <summary>
        /// Id ot the document in the database
        /// </summary>
        private int _documentID = 0;

        /// <summary>
        /// Id ot the document in the database
        /// </summary>
        public int DocumentId
        {
            // Stays 0 when the object comes from the parameterless constructor and the XML carries
            // no value for it.
            get { return this._documentID; }
            set { this._documentID = value; }
        }

        /// <summary>
        /// Document node (from B++ interface)
        /// </summary>
        private DocumentTree? _tree = null;

        /// <summary>
        /// Document node (from B++ interface)
        /// </summary>
        public DocumentTree? Tree
        {
            // XmlSerializer leaves out the element when Tree is null, so such a request reads back
            // with Tree still null.
            get { return this._tree; }
            set { this._tree = value; }
        }

        /// <summary>
        /// id of the FrameMaker document to process
        /// </summary>
        private int _frameMakerDocumentID = 0;

        /// <summary>
        /// id of the FrameMaker document to process
        /// </summary>
        public int FrameMakerDocumentId
        {
            get { return this._frameMakerDocumentID; }
            set { this._frameMakerDocumentID = value; }
        }

        /// <summary>
        /// Language of the FrameMaker document
        /// </summary>
        private string _languageShort;

        /// <summary>
        /// Language of the FrameMaker document
        /// </summary>
        public string LanguageShort
        {
            get { return this._languageShort; }
            set { this._languageShort = value; }
        }

        /// <summary>
        /// Name of the document before sent to SingleFeeder
        /// </summary>
        private string _documentName;

        /// <summary>
        /// Name of the document before sent to SingleFeeder
        /// </summary>
        public string DocumentName
        {
            get { return this._documentName; }
            set { this._documentName = value; }
        }

        /// <summary>
        /// temp folder to which we must deposit the output files
        /// </summary>
        private string _tempPath;

        /// <summary>
        /// temp folder to which we must deposit the output files
        /// </summary>
        public string TempPath
        {
            get { return this._tempPath; }
            set { this._tempPath = value; }
        }

        /// <summary>
        /// constructor
        /// </summary>
        public SingleFeederLoadMIFRequest(string clientId, int documentId, DocumentTree tree, int frameMakerDocumentId, string languageShort, string documentName, string tempPath)
            : base(SingleFeederIOCommand.SingleFeederIOType.LoadMIF, clientId)
        {
            // Values are stored as passed, with no checks; null strings or a null tree are
            // accepted here.
            DocumentId = documentId;
            Tree = tree;
            FrameMakerDocumentId = frameMakerDocumentId;
            LanguageShort = languageShort;
            DocumentName = documentName;
            TempPath = tempPath;
        }

        /// <summary>
        /// default constructor for serialization of SingleFeederLoadMIFRequest
        /// </summary>
        public SingleFeederLoadMIFRequest()
        {
        }
    }
}
