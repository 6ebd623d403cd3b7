/*
 * Describes an UpdateVariables request for one client, carrying a document id, a short language
 * code and the document's variable names and values as two parallel arrays. The base constructor
 * gets the command type and client id. The parameterless constructor lets XmlSerializer create the
 * object and then fill the properties from the XML.
 */
using System.Xml.Serialization;

namespace SingleFeeder
{
    /// <summary>
    /// The variables of the FrameMaker document; names and values are paired by index.
    /// </summary>
    [XmlRoot("Envelope")]
    public class SingleFeederUpdateVariablesRequest : SingleFeederRequest
    {
        public int DocumentId { get; set; }
        public string LanguageShort { get; set; }
        /// <summary>
        /// Each array item is written as its own Value element inside the array's element, so names
        /// and values line up only by position.
        /// </summary>
        [XmlArrayItem(ElementName = "Value")]
        public string[] CurrentVariableNames { get; set; }
        [XmlArrayItem(ElementName = "Value")]
        public string[] CurrentVariableValues { get; set; }

        public SingleFeederUpdateVariablesRequest(string clientId, int documentId, string languageShort, string[] currentVariableNames, string[] currentVariableValues)
            : base(SingleFeederIOCommand.SingleFeederIOType.UpdateVariables, clientId)
        {
            DocumentId = documentId;
            LanguageShort = languageShort;
            CurrentVariableNames = currentVariableNames;
            CurrentVariableValues = currentVariableValues;
        }

        public SingleFeederUpdateVariablesRequest()
        {
            // Xml Serialization
        }
    }
}
