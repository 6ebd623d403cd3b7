using System.Collections.Generic;
using System.Linq;

namespace SingleFeeder
{
    /// <summary>
    /// Matches the SingleFeeder document properties of the Word document with the variables of
    /// the database.
    /// </summary>
    public static class WordWPFVariableHelper
    {
        /// <summary>
        /// The database's variables named by the properties (without the SingleFeeder prefix) that
        /// have the property's value in the language, that value selected; null when the database
        /// gives no answer.
        /// </summary>
        public static List<Variable> CheckIfVariablesExistInSFDatabase(List<WordDocumentProperty> wordDocProps, string languageShort)
        {
            Dictionary<string, string> values = wordDocProps.GroupBy(property => DOCXVariables.RemoveSingleFeederPrefix(property.Name))
                .ToDictionary(group => group.Key, group => group.First().Value);
            List<Variable> variables = SF_Resolver.Resolve<IDatabaseCommands>().GetVariablesAndValues(values.Keys.ToArray(), languageShort);
            if (variables == null)
            {
                return null;
            }
            List<Variable> existingVariables = new List<Variable>();
            foreach (Variable variable in variables.Where(variable => variable.Values != null && values.ContainsKey(variable.Name)))
            {
                VariableValue value = variable.Values.FirstOrDefault(candidate => candidate.Value == values[variable.Name]);
                if (value != null)
                {
                    variable.SelectedValue = value;
                    existingVariables.Add(variable);
                }
            }
            return existingVariables;
        }
    }
}
