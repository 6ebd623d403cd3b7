/*
 * A request serialized to XML with root element "Envelope" that asks for an InsertVariable
 * operation. The full constructor passes that command type and the client id to
 * SingleFeederRequest and stores the variable names and the existing value.
 */
using System.Xml.Serialization;

namespace SingleFeeder
{
    [XmlRoot("Envelope")]
    public class SingleFeederInsertVariableRequest : SingleFeederRequest
    {        
        public string VariableName { get; set; }
        public string FMVariableName { get; set; }
        public string ExistingValue { get; set; }
        
        public SingleFeederInsertVariableRequest(string clientId, string variableName, string fmVariableName, string existingValue)
            : base(SingleFeederIOCommand.SingleFeederIOType.InsertVariable, clientId)
        {
            VariableName = variableName;
            FMVariableName = fmVariableName;
            ExistingValue = existingValue;
        }   

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild the object when
        /// reading the XML.
        /// </summary>
        public SingleFeederInsertVariableRequest() 
        {
        }
    }
}
