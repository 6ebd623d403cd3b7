/*
 * Translates between database variable names and MIF names, where a MIF name is the lower-cased
 * database name with the SF_ prefix, and matches a document's variable values against values
 * loaded from the database. The two delegates are static and must be set with SetDatabaseDelegates
 * before any instance is created, because the constructor loads all variables at once. Each
 * instance caches the translations it finds and remembers unknown names, so each name is looked up
 * and reported only once. Conversion first fills that cache, then fetches values for all
 * translated names in one language and keeps the variables whose document value matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SingleFeeder
{
    public class MIFVariableHelper
    {
        public const string mifVariablePrefix = "SF_";

        private static MIFDbDelegates.GetAllVariablesDelegate getAllVariables;
        private static MIFDbDelegates.GetVariablesAndValuesDelegate getVariablesAndValues;

        /// <summary>
        /// Loaded once per instance; every uncached name lookup scans this list.
        /// </summary>
        private List<Variable> allVariables;

        public Dictionary<string, string> MIFToDbNameTranslation { get; private set; }

        private HashSet<string> unknownMIFVarNames = new HashSet<string>();

        public MIFVariableHelper()
        {
            MIFToDbNameTranslation = new Dictionary<string, string>();
            allVariables = getAllVariables();
        }

        /// <summary>
        /// For example, "Title" becomes "SF_title"; because of the lower-casing, database names
        /// that differ only in case share one MIF name, and the first match wins.
        /// </summary>
        public static string GetMIFVariableName(string databaseVariableName)
        {
            if (!string.IsNullOrEmpty(databaseVariableName))
            {
                return mifVariablePrefix + databaseVariableName.ToLower();
            }
            else
            {
                Console.WriteLine("MIFVariableHelper.GetMIFVariableName(): An empty or NULL variable Name has been passed.");
                return null;
            }
        }

        public static void SetDatabaseDelegates(MIFDbDelegates.GetAllVariablesDelegate getAllVariables,
                                                MIFDbDelegates.GetVariablesAndValuesDelegate getVariablesAndValues)
        {
            MIFVariableHelper.getAllVariables = getAllVariables;
            MIFVariableHelper.getVariablesAndValues = getVariablesAndValues;
        }

        public void FindDatabaseVariableNames(IEnumerable<string> mifVariableNames)
        {
            foreach (string mifName in mifVariableNames)
            {
                GetDatabaseVariableName(mifName);
            }
        }

        public string GetDatabaseVariableName(string mifVariableName)
        {
            // Empty names and names already reported as unknown return null without another scan.
            if (!string.IsNullOrEmpty(mifVariableName) && !unknownMIFVarNames.Contains(mifVariableName))
            {
                if (MIFToDbNameTranslation.ContainsKey(mifVariableName))
                {
                    return MIFToDbNameTranslation[mifVariableName];
                }
                else
                {
                    // Linear search that converts each database name in turn; an empty database
                    // name converts to null, so it never matches.
                    Variable variable = allVariables.FirstOrDefault(v => GetMIFVariableName(v.Name) == mifVariableName);
                    if (variable != null)
                    {
                        string dbName = variable.Name;

                        MIFToDbNameTranslation.Add(mifVariableName, dbName);

                        return dbName;
                    }
                    else
                    {
                        Console.WriteLine("MIFVariableHelper.GetDatabaseVariableName(): unknown MIF Variable Name {0}", mifVariableName);
                        unknownMIFVarNames.Add(mifVariableName);
                    }
                }
            }

            return null;
        }

        public List<Variable> ConvertVariablesOfDocument(Dictionary<string, string> mifVarNamesAndValues,
                                                         string languageShort,
                                                         bool valuesMustExist)
        {
            List<Variable> variables = new List<Variable>();

            // Fills MIFToDbNameTranslation; the cache may also hold names from earlier calls, and
            // all of them go into the database query.
            FindDatabaseVariableNames(mifVarNamesAndValues.Keys);

            // With no known names the database is not queried and the result is empty.
            if (MIFToDbNameTranslation.Count > 0)
            {
                List<Variable> variablesDb = getVariablesAndValues(MIFToDbNameTranslation.Values.ToArray(), languageShort);

                foreach (string mifVarName in mifVarNamesAndValues.Keys)
                {
                    string mifVarValue = mifVarNamesAndValues[mifVarName];
                    string varName;
                    // Document names with no translation are dropped.
                    if (MIFToDbNameTranslation.TryGetValue(mifVarName, out varName))
                    {
                        Variable matchnedVariable = MatchVariableAndSelectValue(variablesDb, varName, mifVarValue, valuesMustExist);
                        if (matchnedVariable != null)
                        {
                            variables.Add(matchnedVariable);
                        }
                    }
                }
            }

            return variables;
        }

        private static Variable MatchVariableAndSelectValue(List<Variable> variablesToMatch, string name, string value, bool valueMustExist)
        {
            // Takes the first variable with that name; SelectedValue is set to the value whose
            // text equals the document value, or to null.
            Variable matchedVariable = variablesToMatch.FirstOrDefault(v => v.Name == name);
            if (matchedVariable != null)
            {
                // With valueMustExist false a variable is kept even when SelectedValue is null;
                // for example, document value "B" checked against values "A" and "C" returns the
                // variable with no selection.
                if ((matchedVariable.SelectedValue = matchedVariable.Values.FirstOrDefault(v => v.Value == value)) != null || !valueMustExist)
                {
                    return matchedVariable;
                }
            }

            return null;
        }

        public List<Variable> ConvertVariablesOfDocument(MIFVariableFormats variableFormats)
        {
            Dictionary<string, string> mifVariablesAndValues = MIFVariableFormatsToDictionary(variableFormats);
            // Values must exist here, so only variables whose document value is among the database
            // values come back.
            return ConvertVariablesOfDocument(mifVariablesAndValues, SFSpan.GetBaseLanguageShort(), true);
        }

        private Dictionary<string, string> MIFVariableFormatsToDictionary(MIFVariableFormats variableFormats)
        {
            // Keys come only from names already in the translation cache, so on a fresh instance
            // this dictionary is empty; formats that are missing from the document are filtered
            // out next.
            Dictionary<string, MIFVariableFormat> mifVarFormats = MIFToDbNameTranslation.ToDictionary(pair => pair.Key, pair => variableFormats.GetVariableFormat(pair.Key));

            // Values are decoded from their MIF-encoded form before they are matched.
            Dictionary<string, string> mifVariablesAndValues = mifVarFormats.Where(pair => pair.Value != null).ToDictionary(pair => pair.Key, pair => MIFContainerBase.MIFDecode(pair.Value.Value));

            return mifVariablesAndValues;
        }

        /// <summary>
        /// Sets SelectedValue on the given variables in place, matching each one against its entry
        /// in the document.
        /// </summary>
        public void SelectVariableValues(List<Variable> variables, MIFVariableFormats variableFormats)
        {
            foreach (Variable variable in variables)
            {
                string mifVariableName = GetMIFVariableName(variable.Name);
                MIFVariableFormat variableFormat = variableFormats.GetVariableFormat(mifVariableName);
                if (variableFormat != null)
                {
                    // Matches within the same list that was passed in; names are looked up with
                    // FirstOrDefault, so a duplicate name updates only its first entry.
                    MatchVariableAndSelectValue(variables, variable.Name, MIFContainerBase.MIFDecode(variableFormat.Value), true);
                }
            }
        }
    }
}
