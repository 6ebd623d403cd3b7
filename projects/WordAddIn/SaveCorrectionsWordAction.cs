/*
 * Drives the save-corrections action as a series of add-in steps, and each PerformAction call
 * handles the step carried in its event args. On the first step with a document open, the document
 * is copied to the clipboard and saved before the action advances. The second and third steps only
 * advance, the fourth advances and pauses, and any other step finishes the action.
 */
using System.Windows;
using Word = Microsoft.Office.Interop.Word;
using System.Windows.Forms;
using SingleFeeder;
using System.IO.Compression;

namespace SingleFeederWordAddIn
{
    [WordAction(WordAction.SaveCorrections)]
    public class SaveCorrectionsWordAction : ActionBase, IAddInAction
    {

        #region Custom Method(s)

        private const Word.WdFieldType idFieldType = Word.WdFieldType.wdFieldSet;

        private bool idFieldError = false;
        private TOCHelper tocHelper = new TOCHelper();

        #endregion

        /// <summary>
        /// The constructor builds this helper once from the add-in, so PerformAction and
        /// BeforeNextAction share it.
        /// </summary>
        private WordSaveHelper helper;

        public SaveCorrectionsWordAction(ThisAddIn addIn, WPFWordController controller)
            : base(addIn, controller)
        {
            helper = new WordSaveHelper(addIn);
        }

        public void PerformAction(WPFWordActionEventArgs actionEventArgs)
        {
            // The document is saved twice in sequence; either failure ends the action without
            // reaching NextStep.
            if (actionEventArgs.Step == SFAddInStep.FirstAddInStep && addIn.IsDocumentOpen)
            {
                // The clipboard copy happens before the first save, so it takes place even when a
                // save then fails.
                helper.CopyDocumentToClipboard();

                        if (!helper.SaveInFileSystem(actionEventArgs))
                        {
                            actionEventArgs.Finish();
                            return;
                        }

                if (!helper.SaveInFileSystem(actionEventArgs))
                {
                    actionEventArgs.Finish();
                    return;
                }

                actionEventArgs.NextStep();
            }
            else
                if (actionEventArgs.Step == SFAddInStep.SecondAddInStep)
                {
                    actionEventArgs.NextStep();
                }
                else
                    if (actionEventArgs.Step == SFAddInStep.FourthAddInStep)
                    {
                            // NextStep is called before Pause, so the paused action already stands
                            // at the step after the fourth.
                            actionEventArgs.NextStep();
                            actionEventArgs.Pause();
                    }
                    else
                                if (actionEventArgs.Step == SFAddInStep.ThirdAddInStep)
                                    actionEventArgs.NextStep();
                                else
                                        actionEventArgs.Finish();
        }

        public bool BeforeNextAction(WPFWordActionEventArgs actionArgs)
        {
            // A document in another language than the base language stays open, and the next
            // action does not start.
            if (actionArgs.Language != SFSpan.GetBaseLanguageShort())
            {
                return false;
            }
            // The close result is returned unchanged, so a failed close also keeps the next action
            // from starting.
            return helper.TryToCloseDocument(actionArgs);
        }
    }
}
