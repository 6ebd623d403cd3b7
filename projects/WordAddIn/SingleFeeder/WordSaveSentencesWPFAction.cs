using System;
using System.Windows;
using System.Windows.Threading;

namespace SingleFeeder
{
    /// <summary>
    /// The first WPF step only advances, the second saves, and any other step finishes the action.
    /// </summary>
    [WordActionAttribute(WordAction.SaveSentences)]
    public class WordSaveSentencesWPFAction : IWordWPFAction
    {
        /// <summary>
        /// Set by WordSaveSentencesUC from the satellite checkbox when the second WPF step starts,
        /// before the save reads it.
        /// </summary>
        public bool ShowTranslationUnitsInSatellite { get; set; }

        public void PerformAction(WPFWordActionEventArgs actionEventArgs, WPFWordController controller, BackgroundWorkerWrapper bgwWrapper)
        {
            // firstWPFStep (wordSaveSentencesUC) -> SecondWPFStep (this method) -> AddInStep
            if (actionEventArgs.Step == SFAddInStep.FirstWPFStep)
            {
                actionEventArgs.NextStep();
            }
            else if (actionEventArgs.Step == SFAddInStep.SecondWPFStep)
            {
                WordWPFSaveHelper helper = new WordWPFSaveHelper(actionEventArgs, controller, bgwWrapper);

                // If the action is already stopped, nothing is saved and Finish is not called
                // here.
                if (!actionEventArgs.IsStopped)
                {
                    helper.SaveSentences(actionEventArgs);

                    if (ShowTranslationUnitsInSatellite)
                    {
                        helper.ShowTranslationUnitsInSatellite();
                    }

                    // The warnings window is shown through the parent dispatcher, and Invoke waits
                    // for it.
                    bgwWrapper.ParentDispatcher.Invoke(DispatcherPriority.Normal,
                        
                        new Action(() => WarningsDisplayer.ShowDOCXWarnings(actionEventArgs.Warnings, DOCXWarningSource.WordWPFSaveHandler)));


                    // this is used to trigger AddIn to open the saved DOCX document (added or replaced) to tree, even if this tree
                    // is not normally opened by the AddIN (e.g. if the document is segmented by paragraph and opened normally in corrections tree)
                    helper.PrepareReopenAction(actionEventArgs);

                    // Finish runs after PrepareReopenAction, so NextAction is already set when the
                    // action ends.
                    actionEventArgs.Finish();
                }
            }
            else
            {
                actionEventArgs.Finish();
            }
        }


        public object GetDataForUC()
        {
            throw new NotImplementedException();
        }
    }
}
