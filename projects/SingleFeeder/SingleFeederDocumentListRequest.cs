/*
 * An XML-serializable request of type DocumentList with an Envelope root that carries a document
 * tree and the next action to take. It can also carry two string arrays of variable names and
 * variable values.
 */
using System.Xml.Serialization;

namespace SingleFeeder
{   
    [XmlRoot("Envelope")]
    public class SingleFeederDocumentListRequest : SingleFeederRequest
    {
        public enum NextAction
        {
            Open,
            Import
        }
        private DocumentTree _tree;
        public DocumentTree Tree 
        {
            get { return _tree; }
            set { _tree = value; }
        }

        private NextAction _next;
        public NextAction Next
        {
            get { return _next; }
            set { _next = value; }
        }

        private string[] _currentVariableNames;
        /// <summary>
        /// Each entry of the array is written as a Value element inside the array's own element.
        /// </summary>
        [XmlArrayItem(ElementName="Value")]
        public string[] CurrentVariableNames
        {
            get { return this._currentVariableNames; }
            set { this._currentVariableNames = value; }
        }

        private string[] _currentVariableValues;
        [XmlArrayItem(ElementName="Value")]
        public string[] CurrentVariableValues
        {
            get { return this._currentVariableValues; }
            set { this._currentVariableValues = value; }
        }

        public SingleFeederDocumentListRequest(string clientId, DocumentTree tree, NextAction next)
            : base(SingleFeederIOCommand.SingleFeederIOType.DocumentList, clientId)
        {
            this.Tree = tree;
            this.Next = next;
        }

        /// <summary>
        /// Runs the three-argument constructor first, then stores both arrays as given, null
        /// included.
        /// </summary>
        public SingleFeederDocumentListRequest(
                string clientId, 
                DocumentTree tree, 
                NextAction next,
                string[] currentVariableNames,
                string[] currentVariableValues)
            : this(clientId, tree, next)
        {
            this.CurrentVariableNames = currentVariableNames;
            this.CurrentVariableValues = currentVariableValues;
        }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor: it creates the object and then fills
        /// the public properties from the XML.
        /// </summary>
        public SingleFeederDocumentListRequest()
            : base ()
        {
        }
    }
}
