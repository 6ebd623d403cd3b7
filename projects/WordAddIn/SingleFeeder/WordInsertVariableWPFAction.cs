/*
 * Runs the insert-variable action. The first WPF step advances at once. The second step shows a
 * variable editor dialog on the UI thread, in Insert mode when the document property has no name,
 * or in Modify mode seeded with the property's existing value. A confirmed dialog stores the
 * chosen value and advances; a dialog closed any other way ends the action. Any other step also
 * ends it.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace SingleFeeder
{
    [WordActionAttribute(WordAction.InsertVariable)]
    class WordInsertVariableWPFAction : IWordWPFAction
    {
        public void PerformAction(WPFWordActionEventArgs actionEventArgs, WPFWordController controller, BackgroundWorkerWrapper bgwWrapper)
        {
            switch (actionEventArgs.Step)
            {
                case SFAddInStep.FirstWPFStep:
                    actionEventArgs.NextStep();
                    break;

                case SFAddInStep.SecondWPFStep:
                    // Dispatcher.Invoke runs the delegate synchronously on the application's UI
                    // thread, so the dialog window is created there whichever thread calls
                    // PerformAction, and the step outcome is known before the method returns.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                        new ThreadStart(() =>
                        {
                            Variable variable = new Variable() { Name = actionEventArgs.VariableName };
                            UCVariableEditor varEditor = new UCVariableEditor(variable);
                            varEditor.Mode = UCVariableOverview.WorkMode.SfWordAddIn;
                            if (actionEventArgs.WordDocProperty.Name == null)
                            {
                                varEditor.DlgMode = UCVariableEditor.DialogMode.Insert;
                            }
                            else
                            {
                                varEditor.ExistingDocPropValue = actionEventArgs.WordDocProperty.Value;
                                varEditor.DlgMode = UCVariableEditor.DialogMode.Modify;
                            }
                            // ShowDialog returns bool?, so both false and null (a dialog closed
                            // without a result) go to Finish.
                            if (varEditor.ShowDialog() == true)
                            {
                                actionEventArgs.VariableValue = varEditor.SelectedValue.Value;
                                actionEventArgs.NextStep();
                            }
                            else
                                actionEventArgs.Finish();
                        }
                    ));
                    break;

                default:
                    actionEventArgs.Finish();
                    break;
            }
        }


        public object GetDataForUC()
        {
            throw new NotImplementedException();
        }
    }
}
