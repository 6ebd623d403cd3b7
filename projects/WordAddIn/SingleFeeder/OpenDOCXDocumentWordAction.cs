using System;
using SingleFeederWordAddIn;

namespace SingleFeeder
{
    /// <summary>
    /// Word's part in opening a stored document: the WPF side exports the document and then its
    /// child modules, coming back after each export; once all are exported, Word opens the
    /// document (DOCXTempPath).
    /// </summary>
    [WordAction(WordAction.OpenDOCXDocument)]
    class OpenDOCXDocumentWordAction : ActionBase, IAddInAction
    {
        public OpenDOCXDocumentWordAction(ThisAddIn addIn, WPFWordController controller)
            : base(addIn, controller)
        {
        }

        public void PerformAction(WPFWordActionEventArgs actionArgs)
        {
            switch (actionArgs.Step)
            {
                case SFAddInStep.FirstAddInStep:
                    actionArgs.NextStep();
                    break;
                case SFAddInStep.SecondAddInStep:
                    try
                    {
                        addIn.Application.Documents.Open(actionArgs.DOCXTempPath);
                        actionArgs.NextStep();
                    }
                    catch (Exception ex)
                    {
                        SimpleHelper.LogExceptionAndMethod(ex);
                        actionArgs.SetError(string.Format(SharedTextResources.OpenDOCXDocumentWordAction_msgWordDocumentCannotOpen_Format, ex.Message));
                        actionArgs.Finish();
                    }
                    break;
                default:
                    actionArgs.Finish();
                    break;
            }
        }

        public bool BeforeNextAction(WPFWordActionEventArgs actionArgs)
        {
            return true;
        }
    }
}
