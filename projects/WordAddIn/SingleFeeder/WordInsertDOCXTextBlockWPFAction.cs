/*
 * Inserts a DOCX text block in one step: the first WPF step converts the document through
 * WordWPFOpenHelper under a temporary file name with no variable list and advances only if that
 * succeeds; otherwise, or on any other step, the action finishes.
 */
namespace SingleFeeder
{
    [WordActionAttribute(WordAction.InsertDOCXTextBlock)]
    class WordInsertDOCXTextBlockWPFAction : IWordWPFAction
    {
        private IDatabaseCommands dbCommands = SF_Resolver.Resolve<IDatabaseCommands>();

        public void PerformAction(WPFWordActionEventArgs actionEventArgs, WPFWordController controller, BackgroundWorkerWrapper bgwWrapper)
        {
            // Because of &&, the helper is built and the conversion run only when the step is the
            // first one.
            if (actionEventArgs.Step == SFAddInStep.FirstWPFStep &&
                new WordWPFOpenHelper(this, actionEventArgs, bgwWrapper).
                ConvertDOCXAndSaveToFilesystem(actionEventArgs, true, WordWPFOpenHelper.FileNameOption.TempFileName,
                                               false, false, null))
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
            return null;
        }
    }
}
