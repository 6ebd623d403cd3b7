using System.Xml.Serialization;

namespace SingleFeeder
{
    /// <summary>
    /// The chosen variable (name and FrameMaker name), or the value chosen for the variable of the
    /// request.
    /// </summary>
    [XmlRoot("Envelope")]
    public class SingleFeederInsertVariableResponse : SingleFeederResponse
    {
        public string VariableName { get; set; }
        public string FMVariableName { get; set; }
        public string VariableValue { get; set; }

        public SingleFeederInsertVariableResponse(string variableName, string fmVariableName)
            : base(SingleFeederIOCommand.SingleFeederIOType.InsertVariable)
        {
            VariableName = variableName;
            FMVariableName = fmVariableName;
        }

        public SingleFeederInsertVariableResponse(SingleFeederInsertVariableRequest request, string variableValue)
            : this(request.VariableName, request.FMVariableName)
        {
            VariableValue = variableValue;
        }

        public SingleFeederInsertVariableResponse()
        {
            // Xml Serialization
        }
    }
}
