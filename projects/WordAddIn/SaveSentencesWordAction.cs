/*
 * Runs the save step of the add-in for the active Word document, but only on the first step and
 * only while a document is open. It rejects documents that are not in the base language and moves
 * the cursor to the document start. For module or text-block trees it refuses the save when the
 * document includes a recognised module. Otherwise it saves through WordSaveHelper, writes the
 * database and document id variables, saves again, and then either advances or finishes the
 * action. BeforeNextAction hands closing of the document to the same helper before the next action
 * runs.
 */
using System;
using System.Windows;
using Word = Microsoft.Office.Interop.Word;
using System.Windows.Forms;
using SingleFeeder;
using Microsoft.Office.Core;

namespace SingleFeederWordAddIn
{
    [WordAction(WordAction.SaveSentences)]
    public class SaveSentencesWordAction : ActionBase, IAddInAction
    {
        private WordVariableHelper varHelper;
        private WordSaveHelper helper;
        private TOCHelper tocHelper = new TOCHelper();

        public SaveSentencesWordAction(ThisAddIn addIn, WPFWordController controller)
            : base(addIn, controller)
        {
            // The save helper is shared by PerformAction, which saves, and BeforeNextAction, which
            // closes the document, so both work through the same add-in instance.
            helper = new WordSaveHelper(addIn);
        }

        #region Custom Method(s)

        private const Word.WdFieldType idFieldType = Word.WdFieldType.wdFieldSet;
        internal enum ParagraphApplyIdsStep
        {
            ValidateIds,
            ReGenerateIds
        }

        #endregion



        public void PerformAction(WPFWordActionEventArgs actionEventArgs)
        {
            // Only the first step does any work; any later step, or a call with no open document,
            // finishes the action immediately.
            if (actionEventArgs.Step == SFAddInStep.FirstAddInStep && addIn.IsDocumentOpen)
            {         
                try
                {
                    // The short language code is compared, while the error text shows the long
                    // name of the base language.
                    if (actionEventArgs.Language != SFSpan.GetBaseLanguageShort()) // only base language allowed
                    {
                        actionEventArgs.SetError(string.Format(SharedTextResources.msgDocumentSaveOnlyBaseLanguage_Format, SFSpan.GetBaseLanguageLong()));
                        actionEventArgs.Finish();
                        return;
                    }

                    #region go to first paragraph

                        // move cursor to first paragraph
                        object jUnit = Word.WdGoToItem.wdGoToLine;
                        // Missing.Value leaves the optional count and name arguments unset, so
                        // GoTo simply places the selection at the first line.
                        object jDirection = Word.WdGoToDirection.wdGoToFirst;
                        object jCount = System.Reflection.Missing.Value;
                        object jName = System.Reflection.Missing.Value;
                        addIn.Application.ActiveDocument.GoTo(ref jUnit, ref jDirection, ref jCount, ref jName);

                    #endregion

                    #region validate module save

                    bool moduleSave;
                    // Because && short-circuits, the document is scanned for modules only when the
                    // tree is Module or TextBlock; other trees skip straight to saving.
                    if (
                        (moduleSave = (actionEventArgs.Tree == DocumentTree.Module)
                        || actionEventArgs.Tree == DocumentTree.TextBlock) &&
                        DetectModules()
                        )
                    {
                        if (moduleSave)
                        {
                            actionEventArgs.SetError(SharedTextResources.SaveSentencesWordAction_DocumentDontSaveAsModule);
                        }
                        else
                        {
                            actionEventArgs.SetError(SharedTextResources.SaveSentencesWordAction_DocumentDontSaveAsTextblock);
                        }

                        // Cancel clean-up runs before Finish on every refused or failed save in
                        // this method except the exception path.
                        WordWPFSaveHelper.CleanUpAfterCancel(actionEventArgs);

                        actionEventArgs.Finish();
                        return;
                    } 

                    #endregion

                    #region validate ids

                            // The whole document is copied to the clipboard before it is written
                            // to the file system.
                            helper.CopyDocumentToClipboard();

                        if (!helper.SaveInFileSystem(actionEventArgs))
                        {
                            WordWPFSaveHelper.CleanUpAfterCancel(actionEventArgs);
                            actionEventArgs.Finish();
                            return;
                        }

                    #endregion

                    #region update document id variable

                    // The id variables are written only after the first file-system save
                    // succeeded, and the second save below persists them.
                    addIn.ApplyDatabaseIdVariable();
                    addIn.ApplyDocumentIdVariable(actionEventArgs.DocumentId);

                    #endregion
                }
                catch (Exception e)
                {
                    // Any exception shows the generic message followed by the full exception text,
                    // and then finishes the action without saving again.
                    ThisAddIn.MessageBoxShow(SharedTextResources.SaveSentencesWordAction_msgAddinGenericError + e);
                    actionEventArgs.Finish();
                    return;
                }

                // The action moves to its next step only when this save succeeds; on failure it
                // just finishes.
                if (!helper.SaveInFileSystem(actionEventArgs))
                {
                    actionEventArgs.Finish();
                }
                else
                    actionEventArgs.NextStep();
            }
            else
            {
                actionEventArgs.Finish();
            }
        }

        /// <summary>
        /// Scans the document from position 0. At each position the range is extended by one
        /// paragraph and its fields are checked, then the range jumps to the next field named
        /// INCLUDETEXT. The scan ends once that jump leaves the start unchanged. It returns true as
        /// soon as the controller accepts an include field's code as a valid module.
        /// </summary>
        private bool DetectModules()
        {
            Word.Range range = addIn.Application.ActiveDocument.Range(0, 0);
            int i;
            do
            {
                i = range.Start;
                object unit = Word.WdUnits.wdParagraph;
                object count = System.Reflection.Missing.Value;
                range.MoveEnd(ref unit, ref count);

                // Word's Fields collection is 1-based, hence the j + 1 index.
                for (int j = 0; j < range.Fields.Count; j++)
                {
                    Word.Field field = range.Fields[j + 1];
                    // Only the first include-text field in the current range is tested: a valid
                    // module returns true, and any other ends the inner loop.
                    if (field.Type == Word.WdFieldType.wdFieldIncludeText)
                    {
                        if (controller.DOCXData.IsValidModule(field.Code.Text))
                        {
                            return true;
                        }
                        else
                            break;
                    }
                }

                object goToItem = Word.WdGoToItem.wdGoToField;
                object goToDirection = Word.WdGoToDirection.wdGoToNext;
                object placeholderObj = "INCLUDETEXT";
                object placeholderObjNull = System.Reflection.Missing.Value;

                // The loop condition compares this new start with the one saved in i, so a jump
                // that does not move ends the scan with false.
                range = range.GoTo(ref goToItem, ref goToDirection, ref placeholderObjNull, ref placeholderObj);

            } while (range.Start != i);

            return false;
        }

        public bool BeforeNextAction(WPFWordActionEventArgs actionArgs)
        {
            // Whether the next action may proceed depends entirely on the helper managing to close
            // the document.
            return helper.TryToCloseDocument(actionArgs);
        }
    }
}
