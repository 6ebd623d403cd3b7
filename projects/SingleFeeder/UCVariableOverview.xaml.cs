using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Threading;
using System.Collections.ObjectModel;

namespace SingleFeeder
{
    /// <summary>
    /// Interaktionslogik für UCVariableOverview.xaml
    /// </summary>
    public partial class UCVariableOverview : UserControl
    {
        #region Nested Classes

        /// <summary>
        /// Possible working modes
        /// </summary>
        public enum WorkMode
        {
            /// <summary>
            /// The main application mode (with database mangement)
            /// </summary>
            SfMainApp,

            /// <summary>
            /// Working in Word add-in
            /// </summary>
            SfWordAddIn,

            /// <summary>
            /// Working in FrameMaker client
            /// </summary>
            SfFrameMakerClient
        }

        #endregion

        #region Private

        /// <summary>
        /// Static, so every overview instance shares the single resolved database command object.
        /// </summary>
        private static IDatabaseCommands dbManager = SF_Resolver.Resolve<IDatabaseCommands>();       //db manager

        /// <summary>
        /// Backing list of the grid; Delete, New and Edit change it directly so the grid follows
        /// without reloading from the database.
        /// </summary>
        private ObservableCollection<Variable> variableCollection;      //array of observable variables
        private string sortingProperty;                                 //sorting property
        private ListSortDirection sortingDirection;                     //sorting direction
        /// <summary>
        /// Filled by SaveSelectedVariable; Edit and Insert use it as the variable they act on.
        /// </summary>
        private Variable currentSelection;                              //current selection

        /// <summary>
        /// Defaults to the main application; setting Mode after construction changes which buttons
        /// and context entries exist.
        /// </summary>
        private WorkMode mode = WorkMode.SfMainApp;                     //work mode
        #endregion

        #region Events

        /// <summary>
        /// Event to show a variable
        /// </summary>
        public event EventHandler<VariableEventArgs> InsertVariable;

        /// <summary>
        /// Event to close window
        /// </summary>
        public event EventHandler CloseWindow;

        /// <summary>
        /// Selection changes in DataGrid
        /// </summary>
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        #endregion
        #region Properties

        /// <summary>
        /// Set work mode
        /// </summary>
        public WorkMode Mode
        {
            // Write-only: nothing outside reads the mode back.
            set
            {
                mode = value;

                // Only the two plug-in modes show Insert; Delete is offered only in the main
                // application.
                switch (mode)       //set visibility of buttons
                {
                    case WorkMode.SfMainApp:
                        btnNew.Visibility = Visibility.Visible;
                        btnEdit.Visibility = Visibility.Visible;
                        btnDelete.Visibility = Visibility.Visible;
                        btnInsert.Visibility = Visibility.Collapsed;
                        btnCancel.Visibility = Visibility.Collapsed;
                        break;
                    // btnCancel visibility is left as it is here, so the XAML default applies in
                    // plug-in modes.
                    case WorkMode.SfWordAddIn:
                    case WorkMode.SfFrameMakerClient:
                        btnNew.Visibility = Visibility.Visible;
                        btnEdit.Visibility = Visibility.Visible;
                        btnDelete.Visibility = Visibility.Collapsed;
                        btnInsert.Visibility = Visibility.Visible;
                        break;
                }

                // Each assignment of SfMainApp appends one more Delete entry, so setting the mode
                // twice shows Delete twice.
                ContextMenu context = dgvVariables.Resources["DataGridContextMenu"] as ContextMenu;     //context menu in data grid
                if ((context != null) && (mode == WorkMode.SfMainApp))
                {
                    MenuItem item = new MenuItem();             //menu item - delete
                    item.Header = SharedTextResources.Delete;   //header text
                    item.Click += Delete_Click;                 //connect to delete action
                    context.Items.Add(item);                    //allow deleting in context menu
                }
            }
        }

        #endregion

        public UCVariableOverview()
        {
            InitializeComponent();                                                                  //init XAML components

            // Name must match the Name column binding, otherwise the sort has no effect.
            sortingProperty = "Name";                                                               //initial sorting property
            sortingDirection = ListSortDirection.Ascending;                                         //initial sorting direction

            // Sorting is applied before any items are bound, so the first load already appears
            // sorted.
            dgvVariables.Items.SortDescriptions.Clear();
            dgvVariables.Items.SortDescriptions.Add(new SortDescription(sortingProperty, sortingDirection));     //default sorting
            ShowAllVariables();     //show all variables in the data grid
        }

        #region Private

        /// <summary>
        /// Display all variables (sorted by columns) in data grid
        /// </summary>
        private void ShowAllVariables()
        {
            List<Variable> variableList = dbManager.GetAllVariables();      //get all Variables

            // A null list from the database binds an empty collection, so later Add and Remove
            // calls always have a collection to work on.
            if (variableList != null)
            {
                variableCollection = new ObservableCollection<Variable>(variableList);      //create observable collection
                dgvVariables.ItemsSource = variableCollection;                              //data binding
            }
            else
            {
                variableCollection = new ObservableCollection<Variable>();                  //empty observable collection
                dgvVariables.ItemsSource = variableCollection;                              //data binding
            }
        }

        /// <summary>
        /// Select given item and give focus to data grid.
        /// </summary>
        private void HighlightVariableInDataGrid(Variable var)
        {
            // Focus must come before SelectedItem, or a selection set from code is not
            // highlighted.
            dgvVariables.Focus();                           //give focus (otherwise programatic highlight doesn't work)
            if (dgvVariables.Items.Contains(var))           //check if var is in grid
            {
                dgvVariables.SelectedItem = var;            //select var in grid (highlight)
            }
        }

        /// <summary>
        /// Disable all control buttons
        /// </summary>
        private void DisableAllButtons()
        {
            btnEdit.IsEnabled = false;      //disable edit button
            btnDelete.IsEnabled = false;    //disable delete button
            btnNew.IsEnabled = false;       //disable new button
            btnInsert.IsEnabled = false;    //disable insert button
        }

        /// <summary>
        /// Enable all control buttons
        /// </summary>
        private void EnableAllButtons()
        {
            btnEdit.IsEnabled = true;       //enable edit button
            btnDelete.IsEnabled = true;     //enable delete button
            btnNew.IsEnabled = true;        //enable new button
            btnInsert.IsEnabled = true;     //enable insert button
        }

        /// <summary>
        /// Save information about column sorting
        /// </summary>
        private void SaveDataGridSorting()
        {
            // Without any sort description the previously saved sorting is kept.
            if (dgvVariables.Items.SortDescriptions.Count == 0)
            {
                return;
            }
            SortDescription sortDescription = dgvVariables.Items.SortDescriptions[0];       //current sorting description

            //save sorting property and direction
            sortingProperty = sortDescription.PropertyName;
            sortingDirection = sortDescription.Direction;
        }

        /// <summary>
        /// Restore saved column sorting
        /// </summary>
        private void RestoreDataGridSorting()
        {
            //re-add column sorting
            dgvVariables.Items.SortDescriptions.Clear();
            // Needed after each Add, because an item appended to the collection is not placed by
            // the earlier sort alone.
            dgvVariables.Items.SortDescriptions.Add(new SortDescription(sortingProperty, sortingDirection));
        }

        /// <summary>
        /// Save currently selected object
        /// </summary>
        private void SaveSelectedVariable()
        {
            // Cleared first so that a non-variable selection leaves null rather than an older
            // variable.
            currentSelection = null;

            if (dgvVariables.SelectedItem != null && dgvVariables.SelectedItem is Variable)         //check for a variable selection
            {
                currentSelection = (Variable)dgvVariables.SelectedItem;                             //save selection
            }
        }

        /// <summary>
        /// Restore saved selection
        /// </summary>
        public void RestoreSelectedVariable()
        {
            if (currentSelection != null)                       //check if there's a selection to restore
            {
                // Without focus the grid can move the selection to a different row.
                dgvVariables.Focus();                           //make sure grid has focus, so selection doesn't jump to a different item
                dgvVariables.SelectedItem = currentSelection;   //set selection back to previous item
            }
        }

        #endregion

        /// <summary>
        /// Return selected variable
        /// </summary>
        /// <returns>Selected variable or null</returns>
        public Variable GetSelectedVariable()
        {
            if (dgvVariables.SelectedItem == null)          //check if an item is selected
            {
                return null;
            }
            else
            {
                return dgvVariables.SelectedItem as Variable;   //return selected variable
            }
        }

        /// <summary>
        /// KeyUp handler: if delete key was pressed, call delete
        /// </summary>
        private void dgvVariables_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Delete key works only in the main application, matching the hidden Delete button in
            // plug-in modes.
            if (mode == WorkMode.SfMainApp)     //delete with key only allowed in main mode
            {
                if (e.Key == System.Windows.Input.Key.Delete)       //check for delete key down
                {
                    // Null sender and args are fine, because Delete_Click ignores both.
                    Delete_Click(null, null);   //if delete is pressed, call the same code as 'delete' button
                }
            }
        }

        /// <summary>
        /// Delete selected variable from workspace and database
        /// Delete only allowed in main app
        /// </summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // Repeated here so the context menu and key paths are blocked in plug-in modes too.
            if (mode != WorkMode.SfMainApp)     //delete only allowed in in main application
            {
                return;
            }

            // Buttons stay disabled while the message boxes are open so a second action cannot
            // start meanwhile.
            DisableAllButtons();                                                //disable control buttons to prevent restart edit window etc.

            if (dgvVariables.SelectedItem == null || !(dgvVariables.SelectedItem is Variable))      //check for a selection
            {
                EnableAllButtons();                                             //enable control buttons so editing can be restarted
                return;                                                         //nothing to delete
            }

            Variable var = (Variable)dgvVariables.SelectedItem;                 //convert selection to variable object

            //Check if the database is using the item
            bool existenceCheckError = false;
            // Variables still referenced are never deleted; the check runs before the user is
            // asked to confirm.
            bool isUsedInDb = dbManager.IsVariableUsed(var, out existenceCheckError);
            // An OK-only box always returns OK, so an error here always ends the delete.
            if (existenceCheckError)                                            //error occured
            {
                Console.WriteLine(DateTime.Now.ToString() + " - " + String.Format(SharedTextResources.UCVariableOverview_btnDelete_Click_Format, var.Name));     //write error to output window of Visual Studio
                MessageBoxImage image = MessageBoxImage.Exclamation;
                if (MessageBox.Show(String.Format(SharedTextResources.UCVariableOverview_btnDelete_Click_Format, var.Name), SharedTextResources.ErrorHeader, MessageBoxButton.OK, image) == MessageBoxResult.OK)    //show error message
                {
                    HighlightVariableInDataGrid(var);                           //highlight value that could not be deleted
                    EnableAllButtons();                                         //enable control buttons so editing can be restarted
                    return;
                }
            }
            if (isUsedInDb)
            {
                String message;
                message = string.Format(SharedTextResources.UCVariableOverview_btnDelete_Click_Warning_Format, var.Name);
                System.Console.WriteLine(DateTime.Now.ToString() + " - " + string.Format("Die Variable '{0}' wird verwendet und kann daher im Moment nicht gelöscht werden.", var.Name));
                MessageBoxImage image = MessageBoxImage.Exclamation;
                if (MessageBox.Show(message, SharedTextResources.HintHeader, MessageBoxButton.OK, image) == MessageBoxResult.OK)
                {
                    HighlightVariableInDataGrid(var);                           //highlight value that could not be deleted
                    EnableAllButtons();                                         //enable control buttons so editing can be restarted
                    return;                                                     //break action
                }
            }
            // The user is asked to confirm only after both checks pass.
            MessageBoxImage warningMessageBoxButton = MessageBoxImage.Exclamation;
            if (MessageBox.Show(string.Format(SharedTextResources.UCVariableOverview_btnDelete_Click_Warning_2_Format, var.Name), SharedTextResources.Warning, MessageBoxButton.YesNo, warningMessageBoxButton) == MessageBoxResult.No)
            {
                HighlightVariableInDataGrid(var);                               //highlight value that could not be deleted
                EnableAllButtons();                                             //enable control buttons so editing can be restarted
                return;                                                         //break action
            }

            //Check if variable has been used before.
            bool dbError = false;
            // Stored values and translations are removed before the variable itself, so the
            // variable row is deleted only after its dependent data.
            bool varHasValues = dbManager.DoesVariableHaveValues(var, out dbError);                             //get check database
            if (dbError)                                                        //error occured
            {
                Console.WriteLine(DateTime.Now.ToString() + " - " + String.Format(SharedTextResources.UCVariableOverview_btnDelete_Click_Format, var.Name));     //write error to output window of Visual Studio
                MessageBoxImage image = MessageBoxImage.Exclamation;
                if (MessageBox.Show(String.Format(SharedTextResources.UCVariableOverview_btnDelete_Click_Format, var.Name), SharedTextResources.ErrorHeader, MessageBoxButton.OK, image) == MessageBoxResult.OK)    //show error message
                {
                    HighlightVariableInDataGrid(var);                           //highlight value that could not be deleted
                    EnableAllButtons();                                         //enable control buttons so editing can be restarted
                    return;
                }
            }
            if (varHasValues)
            {
                if (dbManager.DeleteVariableValuesAndTranslations(var) == false)
                {
                    Console.WriteLine(DateTime.Now.ToString() + " - " + String.Format(SharedTextResources.UCVariableOverview_btnDelete_Click_Format, var.Name));   //write error to output window of Visual Studio
                    MessageBoxImage image = MessageBoxImage.Exclamation;
                    if (MessageBox.Show(String.Format(SharedTextResources.UCVariableOverview_btnDelete_Click_Format, var.Name), SharedTextResources.ErrorHeader, MessageBoxButton.OK, image) == MessageBoxResult.OK)  //show error message
                    {
                        HighlightVariableInDataGrid(var);                       //highlight value that could not be deleted
                        EnableAllButtons();                                     //enable control buttons so editing can be restarted
                        return;
                    }
                }
                Console.WriteLine(DateTime.Now.ToString() + " - " + string.Format("Werte der Variable '{0}' aus Datenbank gelöscht", var.Name));
            }

            //Delete variable in db
            if (dbManager.DeleteVariable(var) == false)     //try to delete
            {
                // If DeleteVariable fails, the row stays in the grid and the buttons come back on.
                Console.WriteLine(DateTime.Now.ToString() + " - " + String.Format(SharedTextResources.UCVariableOverview_btnDelete_Click_Format, var.Name));     //write error to output window of Visual Studio
                MessageBoxImage image = MessageBoxImage.Exclamation;
                if (MessageBox.Show(String.Format(SharedTextResources.UCVariableOverview_btnDelete_Click_Format, var.Name), SharedTextResources.ErrorHeader, MessageBoxButton.OK, image) == MessageBoxResult.OK)    //show error message
                {
                    HighlightVariableInDataGrid(var);                           //highlight value that could not be deleted
                    EnableAllButtons();                                         //enable control buttons so editing can be restarted
                    return;
                }
            }
            Console.WriteLine(DateTime.Now.ToString() + " - " + string.Format("Variable '{0}' aus Datenbank gelöscht", var.Name));

            // Only New is enabled afterwards; the others wait for the next selection.
            variableCollection.Remove(dgvVariables.SelectedItem as Variable);   //remove item from observable collection
            btnNew.IsEnabled = true;                                            //enable new button
        }

        /// <summary>
        /// Add new Variable to DataGrid
        /// </summary>
        private void New_Click(object sender, RoutedEventArgs e)
        {
            // Sorting and selection are saved before the modal editor so both can be restored
            // afterwards.
            SaveDataGridSorting();                      //save current sorting of columns
            SaveSelectedVariable();                     //save current selection
            DisableAllButtons();                        //disable all control buttons

            UCVariableEditor variableNew = new UCVariableEditor(); //Create new instance of a variable editor user control.
            // The editor gets the same mode so it shows the same actions as this overview.
            variableNew.Mode = this.mode;               //transmit work mode

            variableNew.ShowDialog();                   //show editor window

            Variable resultVariable;
            // DialogResult is nullable; a window closed without setting it counts as cancelled.
            if (variableNew.DialogResult == true)                               //if variable was inserted into database
            {
                resultVariable = variableNew.Variable;                          //get new variable
                if (resultVariable != null)                                     //if there is a new variable
                {
                    // Adds only to the grid; the editor is expected to have already written the
                    // variable to the database.
                    variableCollection.Add(resultVariable);                     //add new variable to datagrid

                    RestoreDataGridSorting();                                   //restore sorting of columns
                    HighlightVariableInDataGrid(resultVariable);                //set focus on added variable
                    dgvVariables.ScrollIntoView(resultVariable);                //scroll new variable into view
                }
                EnableAllButtons();                                             //enable all control buttons
            }
            else                                                                //new variable is not inserted into database
            {
                RestoreSelectedVariable();                                      //restore previously selected variable
                // Edit, Delete and Insert are enabled again only when a row is selected.
                if (dgvVariables.SelectedItem != null)                          //if an variable is selected
                {
                    EnableAllButtons();                                         //enable all buttons
                }
                else                                                            //if no variable is selected
                {
                    btnNew.IsEnabled = true;                                    //just enable new button, everything else requires a variable to be selected
                }
            }
        }

        /// <summary>
        /// Edit selected Variable
        /// </summary>
        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            SaveSelectedVariable();                                                 //remember selected variable

            // Without a selection nothing is disabled, so the buttons remain as they are.
            if (currentSelection == null)                                           //check if an variable is selected
            {
                return;                                                             //nothing to edit
            }

            SaveDataGridSorting();                      //save current sorting of columns
            DisableAllButtons();                        //disable all buttons

            UCVariableEditor variableEdit = new UCVariableEditor(currentSelection);     //Create a new instance of the variable editor user control window with initial values
            variableEdit.Mode = this.mode;              //transmit work mode

            variableEdit.ShowDialog();                  //show editor window

            Variable resultVariable;
            if (variableEdit.DialogResult == true)                              //if variable was edited
            {
                resultVariable = variableEdit.Variable;
                if (resultVariable != null)                                     //if there is an edited variable
                {
                    // The edited variable replaces the old object rather than updating it, so the
                    // row moves to its sorted place and the grid refreshes.
                    variableCollection.Remove(currentSelection);                //delete old variable
                    variableCollection.Add(resultVariable);                     //add edited variable

                    RestoreDataGridSorting();                                   //restore sorting of columns
                    HighlightVariableInDataGrid(resultVariable);                //set focus on variable
                    dgvVariables.ScrollIntoView(resultVariable);                //scroll varied variable into view
                }
                EnableAllButtons();                                             //enable all control buttons
            }
            else                                                                //changes to variable are not applied
            {
                RestoreSelectedVariable();                                      //restore previously selected variable
                if (dgvVariables.SelectedItem != null)                          //if an variable is selected
                {
                    EnableAllButtons();                                         //enable all buttons
                }
                else                                                            //if no variable is selected
                {
                    btnNew.IsEnabled = true;                                    //just enable new button, everything else requires a variable to be selected
                }
            }
        }

        /// <summary>
        /// The selection has changed: Activate or deactivate buttons to edit, insert and delete variables
        /// </summary>
        private void dgvVariables_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Variable var = GetSelectedVariable();             //get selected variable

            if (var != null)                                //if variable is not null, there is a selected variable
            {
                btnEdit.IsEnabled = true;                   //enable edit variable button
                btnDelete.IsEnabled = true;                 //enable delete variable button
                btnInsert.IsEnabled = true;                 //enable insert variable button
            }
            else                                            //if variable is null, there is no selected variable
            {
                btnEdit.IsEnabled = false;                  //disable edit variable button
                btnDelete.IsEnabled = false;                //disable delete variable button
                btnInsert.IsEnabled = false;                //disable insert variable button
            }

            // Plug-in modes handle the selection here only and do not pass it on.
            if (mode == WorkMode.SfMainApp && SelectionChanged != null)     //only in main application mode
            {
                SelectionChanged(this, e);                  //selection is still forwarded to main window
            }
        }

        /// <summary>
        /// Select given variable in grid
        /// </summary>
        public void HighlightVariableInDataGrid(String variableName)
        {
            // Name comparison is exact and case-sensitive; if names repeat, the first match wins,
            // and a missing name does nothing.
            Variable var = variableCollection.FirstOrDefault(v => v.Name.Equals(variableName));         //get variable with the given name
            if (var == null)
                return;

            dgvVariables.SelectedItem = var;        //select var in grid (highlight)
            // Selecting is done twice on purpose: once at once and again after the delay, once the
            // grid can take focus.
            WaitAndHighlightVariable(var);
        }

        System.Windows.Threading.DispatcherTimer dTimer;        //timer for waiting

        /// <summary>
        /// One-shot timer from highlighting from outside (e.g. document selection tree).
        /// Timer ist nessessary, because otherwise there is no time for the grid to react on focus searching from the newly loaded document.
        /// </summary>
        /// <param name="var"></param>
        private void WaitAndHighlightVariable(Variable var)
        {
            // One timer is reused; a second call before it fires replaces the pending variable and
            // restarts the wait.
            if (dTimer == null)                             //check if there's already a timer
            {
                dTimer = new DispatcherTimer();             //if not create a new one
                // 50 ms gives a freshly loaded document time to finish its own focus changes
                // before the highlight.
                dTimer.Interval = TimeSpan.FromMilliseconds(50);        //set waiting time to 50 ms
                dTimer.Tick += dTimer_Tick;                 //connect tick event with action
            }
            dTimer.Tag = var;                               //save selected variable in timer
            dTimer.Start();                                 //start timer
        }

        private void dTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first so it fires only once per request.
            dTimer.Stop();                                  //stop timer

            Variable var = dTimer.Tag as Variable;          //retrieve variable from timer
            if (var != null)                                //if variable was sent
            {
                HighlightVariableInDataGrid(var);           //highlight variable
                dgvVariables.ScrollIntoView(var);           //scroll variable into view
            }
        }

        /// <summary>
        /// Send selected variable to main window to insert the variable into current loaded document.
        /// </summary>
        private void btnInsert_Click(object sender, RoutedEventArgs e)
        {
            SaveSelectedVariable();                                                         //remember selected variable

            // Insert does nothing in the main application, even when a row is selected.
            if (currentSelection == null || mode == WorkMode.SfMainApp)                     //exit if nothing is selected or if wrong mode
            {
                return;
            }

            // Buttons stay disabled after raising the event; they come back only through a later
            // selection change or dialog.
            DisableAllButtons();                                                            //disable controle buttons

            if (InsertVariable != null)                                                     //raise insert event
            {
                InsertVariable(this, new VariableEventArgs() { Variable = currentSelection });  //raise event
            }
        }

        /// <summary>
        /// Raise insert variable if user double-clicks a variable
        /// </summary>
        private void dgvVariables_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Double-click in the main application does nothing, since editing is offered by the
            // buttons and context menu.
            if (mode == WorkMode.SfWordAddIn || mode == WorkMode.SfFrameMakerClient)        //insert variables only in these modes
            {
                btnInsert_Click(null, null);                                                //call button click to insert variables
            }
        }

        /// <summary>
        /// User pressed cancel button
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel raises CloseWindow only in plug-in modes; the host window decides how to
            // close.
            if (mode != WorkMode.SfMainApp)     //just in case it's in main - but as long as it's invisible, it should not happen
            {
                if (CloseWindow != null)        //if there is an event attached
                {
                    CloseWindow(this, EventArgs.Empty);     //fire window close action
                }
            }
        }
    }

    /// <summary>
    /// Event argument for variable event
    /// </summary>
    public class VariableEventArgs : EventArgs
    {
        private Variable variable;      //variable

        /// <summary>
        /// Variable (for variable data grid)
        /// </summary>
        public Variable Variable
        {
            get
            {
                return variable;
            }
            set
            {
                variable = value;
            }
        }
    }
}
