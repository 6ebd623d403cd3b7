/*
 * Builds a UCVariableSelection window from a document id, language code and variable list, and
 * passes it with the main window to the FMWindowCentering base. ShowDialog opens it modally only
 * when IsValid is true; otherwise it closes the window and returns false.
 */
using System.Collections.Generic;
using System.Windows;

namespace SingleFeeder
{
    class FMVariableSelectionWrapper : FMWindowCentering
    {
        private UCVariableSelection variableSelection = null;

        /// <summary>
        /// List of selected Variables
        /// </summary>
        public List<Variable> Variables { get; private set; }

        public FMVariableSelectionWrapper(FrameMakerMainWindow main, int documentId, string languageShort, List<Variable> variables)
            : base(main, new UCVariableSelection(documentId, languageShort, variables))
        {
            variableSelection = (UCVariableSelection)window;
            // This is the same list instance the window received, so any in-place edits the window
            // makes are visible here.
            Variables = variables;
        }

        public bool? ShowDialog()
        {
            if (variableSelection.IsValid == true)
            {
                return (bool?)variableSelection.ShowDialog();
            }
            else
            {
                variableSelection.Close();
				return false;
            }
        }
    }
}
