// Stands in for the missing VariableHelper: chooses the value of each document variable (a known
// value, the document's default value set, the first value) and keeps the document's default
// value set (tbl_document_variable_value_set, tbl_variable_value_set_entry) in the database.
using System.Collections.Generic;
using System.Linq;

namespace SingleFeeder
{
    public static class VariableHelper
    {
        private const string defaultValueSetName = "Default";

        #region choosing values

        /// <summary>Selects the value that the same variable has in valuesKnown; false if there is none.</summary>
        public static bool SelectKnownValue(Variable variable, List<Variable> valuesKnown)
        {
            Variable known = valuesKnown == null ? null : valuesKnown.FirstOrDefault(v => v.Name == variable.Name && v.SelectedValue != null);
            return known != null && Select(variable, value => value.VariableValueId == known.SelectedValue.VariableValueId);
        }

        /// <summary>Selects the value that the set stores for the variable; false if there is none.</summary>
        public static bool SelectValueFromSet(Variable variable, DocumentVariableValueSet set)
        {
            VariableValueSetEntry entry = set == null ? null : set.Entries.FirstOrDefault(e => e.VariableName == variable.Name);
            return entry != null && Select(variable, value => value.VariableValueId == entry.VariableValueId);
        }

        public static void SelectFirstAvailableValue(Variable variable)
        {
            variable.SelectedValue = variable.Values == null ? null : variable.Values.FirstOrDefault();
        }

        private static bool Select(Variable variable, System.Func<VariableValue, bool> match)
        {
            VariableValue value = variable.Values == null ? null : variable.Values.FirstOrDefault(match);
            if (value != null)
            {
                variable.SelectedValue = value;
            }
            return value != null;
        }

        #endregion

        #region default value set

        /// <summary>The default value set of the document: the stored one (setId) or a new one (id 0).</summary>
        public static DocumentVariableValueSet BuildDocumentDefaultValueSet(int documentId, int? setId)
        {
            return new DocumentVariableValueSet(setId ?? 0, documentId, true, defaultValueSetName, null);
        }

        /// <summary>Writes the selected value of each variable into the set; a variable without selection leaves it.</summary>
        public static void StoreVariableSelectionInSet(List<Variable> variables, DocumentVariableValueSet set)
        {
            foreach (Variable variable in variables)
            {
                VariableValueSetEntry entry = set.Entries.FirstOrDefault(e => e.VariableName == variable.Name);
                if (variable.SelectedValue == null)
                {
                    set.Entries.Remove(entry);
                }
                else if (entry != null)
                {
                    entry.VariableValueId = variable.SelectedValue.VariableValueId;
                }
                else
                {
                    set.Entries.Add(new VariableValueSetEntry(0, set, variable.Name, variable.SelectedValue.VariableValueId));
                }
            }
        }

        /// <summary>
        /// Stores the set: adds or updates the set, updates its stored entries, deletes the entries
        /// it no longer has and adds the new ones (id 0).
        /// </summary>
        public static bool SynchronizeVariableValueSetWithDB(DocumentVariableValueSet set)
        {
            IDatabaseCommands db = SF_Resolver.Resolve<IDatabaseCommands>();
            bool ok = set.Id > 0 ? db.UpdateDocumentVariableValueSet(set) : db.AddDocumentVariableValueSet(set);
            List<VariableValueSetEntry> stored = set.Entries.Where(e => e.Id > 0).ToList();
            ok = ok && (stored.Count > 0
                ? db.DeleteVariableValueSetEntriesExcept(stored) && db.UpdateVariableValueSetEntries(stored)
                : db.DeleteVariableValueSetEntries(set.Id));
            foreach (VariableValueSetEntry entry in set.Entries.Where(e => e.Id <= 0))
            {
                ok = ok && db.AddVariableValueSetEntry(entry);
            }
            return ok;
        }

        #endregion
    }
}
