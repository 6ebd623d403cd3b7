/*
 * Inserts a variable into the active Word document in two passes chosen by the step carried on the
 * action arguments. The first pass checks that a document is open, fetches a document property on
 * the VSTO thread, stores it on the arguments and advances the step. The second pass hands the
 * whole arguments object to the helper on the VSTO thread and then finishes.
 */
using System;
using System.Windows;
using SingleFeederWordAddIn;


namespace SingleFeeder
{
    [WordAction(WordAction.InsertVariable)]
    class InsertVariableWordAction : ActionBase, SingleFeederWordAddIn.IAddInAction
    {
        private SingleFeederWordAddIn.WordVariableHelper varHelper;

        public InsertVariableWordAction(SingleFeederWordAddIn.ThisAddIn addIn, WPFWordController controller)
            : base(addIn, controller)
        {
            varHelper = new SingleFeederWordAddIn.WordVariableHelper(addIn);
        }

        /// <summary>
        /// Runs in two passes: FirstAddInStep fetches the document property and advances the step,
        /// then SecondAddInStep finishes the insert.
        /// </summary>
        public void PerformAction(WPFWordActionEventArgs actionArgs)
        {
            switch (actionArgs.Step)
            {
                case SFAddInStep.FirstAddInStep:
                    // Without an open document the action finishes at once, so the second pass
                    // never runs.
                    if (!varHelper.DoesActiveDocumentExist())
                    {
                        System.Console.WriteLine("Fehler in InsertVariableWordAction.PerformAction() - FirstAddInStep: Es gibt kein aktives Worddokument.");
                        actionArgs.Finish();
                        return;
                    }
                    // The cast assumes the helper's first step returns a WordDocumentProperty for
                    // the given variable name.
                    WordDocumentProperty AddInStepResult = (WordDocumentProperty)controller.RunInVSTOThread(varHelper.ExecuteAddInStep01, actionArgs.VariableName);
                    actionArgs.WordDocProperty = AddInStepResult;
                    actionArgs.NextStep();
                    break;

                case SFAddInStep.SecondAddInStep:
                    controller.RunInVSTOThread(varHelper.ExecuteAddInStep02, actionArgs);
                    actionArgs.Finish();
                    break;
                // Any other step value just finishes the action without touching the document.
                default:
                    actionArgs.Finish();
                    break;
            }
        }

        #region ActionEvents
        /// <summary>
        /// Always returns true, so this action sets no condition before the next action.
        /// </summary>
        public bool BeforeNextAction(WPFWordActionEventArgs actionArgs)
        {
            return true;
        }
        #endregion
    }
}
