using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SingleFeeder
{
    public partial class UCVariableSelection : Window
    {
        private enum Mode
        {
            ExportDocument,
            UpdateDocumentVariables
        }

        /// <summary>
        /// Resolved once for the type and shared by all windows; the static ShowDialog needs it
        /// before any instance exists.
        /// </summary>
        static private IDatabaseCommands dbCommands = SF_Resolver.Resolve<IDatabaseCommands>();

        private List<Variable> variables;
        private int documentId;


        public bool IsValid { get; private set; } = false;

        private UCVariableSelection(Mode mode, int documentId, DocumentTree tree, string languageShort, List<Variable> variables)
        {
            this.documentId = documentId;
            this.InitializeComponent();
            // With a null or empty list the grid stays empty and IsValid stays false.
            if (variables != null && variables.Count > 0)
            {
                //other then selecting the variables from the document:
                //here the selected variables are shown to the user and the user is allowed to change the selected values
                // initialize non selected value with the first avaioable value
                foreach (var variable in variables.Where(v => v.SelectedValue == null).ToList())
                {
                    if (variable.Values != null && variable.Values.Count > 0)
                    {
                        variable.SelectedValue = variable.Values.First();
                    }
                    else
                    {
                        Console.WriteLine("UCVariableSelection.ShowDialog(UPDATE): variable '{0}' does not have any values assigned", variable.Name);
                    }
                }
                // Excluded variables still got a default selection above but are neither shown nor
                // stored later, because this.variables holds only the shown ones.
                this.gridVariables.ItemsSource = (this.variables = variables.Where(v => !v.Exclude).ToList());
                if (this.variables.Count > 0)
                {
                    IsValid = true;
                }
                // Values may only be edited in the base language.
                this.btnEdit.Visibility = (languageShort == dbCommands.GetBaseLanguageShort() ? Visibility.Visible : Visibility.Collapsed);

                // Checks all variables, excluded ones too.
                bool notFound = variables.Exists(variable => variable.Values != null && variable.Values.Any(value => value.IsNotFound));

                if (mode == Mode.ExportDocument)
                {
                    // The modules note applies only to books where some variable also belongs to
                    // another document.
                    String modulesNotAvailable = tree == DocumentTree.Document && variables.Exists(v => v.ParentDocumentIds.Exists(id => id != documentId)) ? SharedTextResources.UCVariableSelection_tbExportModules : string.Empty;
                    this.runExportMessage.Text = string.Format(SharedTextResources.UCVariableSelection_runExportMessage_Format, tree.GetBookWithArticleLabel(), modulesNotAvailable);
                    if (notFound)
                    {
                        // Added as a bullet on its own line below the export message.
                        this.runNotFoundMessage.Text = "\r\n• " + FormatNotFoundText(languageShort);
                    }
                }
                else if (notFound)
                {
                    this.runExportMessage.Text = FormatNotFoundText(languageShort);
                }
                else
                {
                    // In update mode with nothing missing there is no message, so the text area is
                    // hidden.
                    this.tbExport.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                Console.WriteLine("UCVariableSelection.ShowDialog(UPDATE): no variables (Either NULL or empty)");
            }
        }

        private static string FormatNotFoundText(string languageShort)
        {
            return string.Format(SharedTextResources.UCVariableSelection_runNotFoundMessage_Format, languageShort, "not_found");
        }

        /// <summary>
        /// Always update mode; the Book tree value is used only by export mode.
        /// </summary>
        public UCVariableSelection(int documentId, string languageShort, List<Variable> variables) : this(Mode.UpdateDocumentVariables, documentId, DocumentTree.Document, languageShort, variables)
        {
        }

        /// <summary>
        /// The selection order is: known value, then the document's default set, then the first
        /// available value. Returns true without opening the window when there are no variables or
        /// all are excluded.
        /// </summary>
        public static bool? ShowDialog(int documentId, DocumentTree tree, string languageShort, List<Variable> valuesKnown, out List<Variable> variables)
        {
            variables = dbCommands.GetDocumentVariablesAndValues(documentId, tree, languageShort);
            DocumentVariableValueSet defaultValueSet = dbCommands.GetDocumentDefaultVariableValueSet(documentId);
            if (variables.Count > 0)
            {
                foreach (Variable variable in variables)
                {
                    bool success = VariableHelper.SelectKnownValue(variable, valuesKnown);
                    if (!success)
                    {
                        success = VariableHelper.SelectValueFromSet(variable, defaultValueSet);
                        if (!success)
                        {
                            VariableHelper.SelectFirstAvailableValue(variable);
                        }
                    }
                }
                // only open the window when the document has exportable variables to show
                if (variables.Any(variable => variable.Exclude == false))
                {
                    var variablesWindow = new UCVariableSelection(Mode.ExportDocument, documentId, tree, languageShort, variables);
                    return variablesWindow.ShowDialog();
                }
            }
            return true;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // RemovedItems is empty when the binding sets the first selection on load, so loading
            // never marks a variable dirty. The binding is OneWay, so this handler writes the
            // choice back.
            if (e.RemovedItems.Count > 0 && (sender as ComboBox) is ComboBox sendingbox &&
                    (sendingbox.SelectedItem as VariableValue) is VariableValue sovalue &&
                    sovalue.Variable is Variable sovar)
            {
                sovalue.Variable.SelectedValue = sovalue;
                sovalue.Variable.IsDirty = true;
            }
            else if (e.RemovedItems.Count > 0)
            {
                Console.WriteLine("UCVariableSelection.ComboBox_SelectionChanged: could not detect variable from item");
            }
        }

        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            if(btnEdit.Equals(sender))
            {
                if (this.gridVariables.SelectedItem is Variable var)
                {
                    var varEditor = new UCVariableEditor(var);
                    varEditor.Mode = UCVariableOverview.WorkMode.SfFrameMakerClient;
                    bool? result = varEditor.ShowDialog();
                    if (result.HasValue && result.Value)
                    {
                        // Resetting ItemsSource makes the grid read the edited values again; the
                        // selected row is saved first and then restored.
                        var item = this.gridVariables.SelectedItem as Variable;
                        this.gridVariables.ItemsSource = null;
                        this.gridVariables.ItemsSource = variables;
                        this.gridVariables.SelectedItem = item;
                    }
                }
                else
                    Console.WriteLine("UCVariableSelection.ButtonClick(edit): No variable selected of invalid type");
                return;
            }

            if (btnOk.Equals(sender))
            {
                // Defaults are stored only for a positive id that still exists in the database;
                // either way the dialog closes with true.
                if (documentId > 0 && dbCommands.GetDocumentIdExists(documentId))
                {
                    StoreVariableSelectionInDefaultSet();
                }
                this.DialogResult = true;
            }
            else
                this.DialogResult = false;
        }

        /// <summary>
        /// write the changes of the variable section (selecte variable, changed values) 
        /// in the default variable value set of this document.
        /// </summary>
        private void StoreVariableSelectionInDefaultSet()
        {
            // Nothing is written when no variable changed, even if defaults were filled in on
            // open.
            if (this.variables.Exists(variable => variable.IsDirty))
            {
                DocumentVariableValueSet defaultValueSet = dbCommands.GetDocumentDefaultVariableValueSet(this.documentId);
                // Null means the document has no default set yet, so a new one is built.
                if (defaultValueSet == null)
                {
                    //not existing -> get the id for th enew one
                    int? setId = dbCommands.GetDocumentDefaultVariableValueSetId(this.documentId);
                    //create a new set for the whole Document variable section
                    defaultValueSet = VariableHelper.BuildDocumentDefaultValueSet(this.documentId, setId);
                }
                // write in the selected variables+values + all dirty variables+values
                VariableHelper.StoreVariableSelectionInSet(this.variables, defaultValueSet);
                // save it in the database
                VariableHelper.SynchronizeVariableValueSetWithDB(defaultValueSet);
            }
        }

        private void gridVariables_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.btnEdit.IsEnabled = gridVariables.SelectedCells.Count > 0;
        }
    }
}
