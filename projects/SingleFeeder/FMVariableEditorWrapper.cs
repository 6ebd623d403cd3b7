using System.Collections.Generic;
using System.Linq;

namespace SingleFeeder
{
    /// <summary>
    /// Lets the user choose the value of one variable (in the base language), starting from the
    /// value it has in the FrameMaker document.
    /// </summary>
    class FMVariableEditorWrapper : FMWindowCentering
    {
        private List<Variable> variables;

        public string SelectedVariableValue { get; private set; }

        public FMVariableEditorWrapper(FrameMakerMainWindow main, string variableName, string existingValue)
            : this(main, SF_Resolver.Resolve<IDatabaseCommands>(), variableName, existingValue)
        {
        }

        private FMVariableEditorWrapper(FrameMakerMainWindow main, IDatabaseCommands dbCommands, string variableName, string existingValue)
            : this(main, dbCommands.GetBaseLanguageShort(), dbCommands.GetVariablesAndValues(new[] { variableName }, dbCommands.GetBaseLanguageShort()), existingValue)
        {
        }

        private FMVariableEditorWrapper(FrameMakerMainWindow main, string languageShort, List<Variable> variables, string existingValue)
            : base(main, new UCVariableSelection(0, languageShort, SelectExisting(variables, existingValue)))
        {
            this.variables = variables;
        }

        private static List<Variable> SelectExisting(List<Variable> variables, string existingValue)
        {
            foreach (Variable variable in variables.Where(v => v.Values != null))
                variable.SelectedValue = variable.Values.FirstOrDefault(v => v.Value == existingValue);
            return variables;
        }

        public bool? ShowDialog()
        {
            var variableSelection = (UCVariableSelection)window;
            if (variableSelection.IsValid != true)
            {
                variableSelection.Close();
                return false;
            }
            bool? result = variableSelection.ShowDialog();
            Variable variable = variables.FirstOrDefault();
            SelectedVariableValue = variable != null && variable.SelectedValue != null ? variable.SelectedValue.Value : null;
            return result;
        }
    }
}
