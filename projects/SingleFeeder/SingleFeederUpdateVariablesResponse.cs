using System.Xml.Serialization;

namespace SingleFeeder
{
    /// <summary>
    /// The variables whose values changed; names and values are paired by index.
    /// </summary>
    [XmlRoot("Envelope")]
    public class SingleFeederUpdateVariablesResponse : SingleFeederResponse
    {
        [XmlArrayItem(ElementName = "Value")]
        public string[] VariableNames { get; set; }
        [XmlArrayItem(ElementName = "Value")]
        public string[] VariableValues { get; set; }

        public SingleFeederUpdateVariablesResponse(string[] variableNames, string[] variableValues)
            : base(SingleFeederIOCommand.SingleFeederIOType.UpdateVariables)
        {
            VariableNames = variableNames;
            VariableValues = variableValues;
        }

        public SingleFeederUpdateVariablesResponse()
        {
            // Xml Serialization
        }
    }
}
