/*
 * Runs the open-DOCX-text-block action. Only the first WPF step does work: it converts the DOCX
 * and saves it to the file system through a WordWPFOpenHelper.
 */
using System;

namespace SingleFeeder
{
    [WordActionAttribute(WordAction.OpenDOCXTextBlock)]
    public class WordOpenDOCXTextBlockWPFAction : IWordWPFAction
    {
        private IDatabaseCommands dbCommands = SF_Resolver.Resolve<IDatabaseCommands>();
        private IHelperFunctions helper = SF_Resolver.Resolve<IHelperFunctions>();

        public void PerformAction(WPFWordActionEventArgs actionEventArgs, WPFWordController controller, BackgroundWorkerWrapper bgwWrapper)
        {
            // The && short-circuits, so the conversion runs only in the first step. If the
            // conversion returns false, or the step is a later one, the action finishes instead of
            // advancing.
            if (actionEventArgs.Step == SFAddInStep.FirstWPFStep && new WordWPFOpenHelper(this, actionEventArgs, bgwWrapper).ConvertDOCXAndSaveToFilesystem(actionEventArgs, false, WordWPFOpenHelper.FileNameOption.GenerateFromDocument, true, false, null))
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
