/*
 * Carries out the InsertFileSystemImage action on the WPF side. The WordActionAttribute tag lets
 * the action be looked up by its WordAction, and PerformAction only moves the event args through
 * their steps.
 */
using System;

namespace SingleFeeder
{
    [WordActionAttribute(WordAction.InsertFileSystemImage)]
    class WordInsertFileSystemImageWPFAction : IWordWPFAction
    {
        private IDatabaseCommands dbCommands = SF_Resolver.Resolve<IDatabaseCommands>();

        /// <summary>
        /// No WPF-side work: the first step only advances, and any other step finishes.
        /// </summary>
        public void PerformAction(WPFWordActionEventArgs actionEventArgs, WPFWordController controller, BackgroundWorkerWrapper bgwWrapper)
        {
            // SecondWPFStep and every later step fail this equality test, so they all reach
            // Finish.
            if (actionEventArgs.Step == SFAddInStep.FirstWPFStep)
            {
                actionEventArgs.NextStep();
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
