/*
 * Handles inserting a DOCX module as a step sequence driven by the event args. The first WPF step
 * only advances. The second collects the document properties found in the Word document, keeps
 * those that have variables in the database, and passes them to WordWPFOpenHelper for conversion
 * and saving. Any other step finishes, and a failed conversion also ends the action instead of
 * advancing it.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace SingleFeeder
{
    [WordActionAttribute(WordAction.InsertDOCXModule)]
    class WordInsertDOCXModuleWPFAction : IWordWPFAction
    {
        private IDatabaseCommands dbCommands = SF_Resolver.Resolve<IDatabaseCommands>();

        public void PerformAction(WPFWordActionEventArgs actionEventArgs, WPFWordController controller, BackgroundWorkerWrapper bgwWrapper)
        {
            if (actionEventArgs.Step == SFAddInStep.FirstWPFStep)
            {
                actionEventArgs.NextStep();
            }
            else if (actionEventArgs.Step == SFAddInStep.SecondWPFStep)
            {
                // Hole alle Variablennamen aus der WordDocProps
                List<WordDocumentProperty> WordDocProps = actionEventArgs.ExistingSFDocProps;
                // Stays null when the document carries no properties, so the converter then gets
                // no variable list.
                List<Variable> existingVariables = null;
                if (WordDocProps != null && WordDocProps.Count > 0)
                {
                    // Lege als VariablenListe die schon bekannten Variablen an.
                    existingVariables = WordWPFVariableHelper.CheckIfVariablesExistInSFDatabase(WordDocProps,
                                                                              actionEventArgs.Language);

                    // A null result is only logged; existingVariables stays null and the
                    // conversion below still runs.
                    if (existingVariables == null)
                    {
                        Console.WriteLine(System.DateTime.Now.ToString() +
                            " - Fehler in WordInsertDOCXModuleWPPAction.PerformAction() - Step 2: WordWPFVariableHelper.CheckIfVariablesExistInSFDatabase(...) hat null zurückgegeben.");
                    }
                    else if (existingVariables.Count <= 0)
                    {
                        Console.WriteLine(
                            System.DateTime.Now.ToString() +
                            " - WordInsertDOCXModuleWPPAction.PerformAction() - Step 2: Zu keinem der im Word-Dokument gefundenen SFDocProps gibt es aktuell Variablen und passende Werte in SF-DB.");
                        // An empty match list is turned into null, so the converter sees the same
                        // input as when no properties were found.
                        existingVariables = null;
                    }
                }


                // We don't want to export a module at this stage but convert it into a textblock
                WordWPFOpenHelper helper = new WordWPFOpenHelper(this, actionEventArgs, bgwWrapper);
                bool proceed = helper.ConvertDOCXAndSaveToFilesystem(actionEventArgs, false, WordWPFOpenHelper.FileNameOption.UseSavedToPath,
                                                                        true, true, existingVariables);
                // The helper's result decides the flow: false finishes the action, true moves on
                // to the next step.
                if (!proceed)
                {
                    actionEventArgs.Finish();
                }
                else actionEventArgs.NextStep();
            }
            else
            {
                // Every step after the second finishes the action.
                actionEventArgs.Finish();
            }
        }

        /// <summary>
        /// This action supplies no data to its user control.
        /// </summary>
        public object GetDataForUC()
        {
            return null;
        }
    }
}
