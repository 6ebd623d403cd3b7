using System;
using System.Collections.Generic;
using System.IO;

namespace SingleFeeder
{
    /// <summary>
    /// One run of an action as it passes between the window (WPF steps) and Word (add-in steps):
    /// the step it stands at, what it works on, and what each step hands on to the next.
    /// </summary>
    public class WPFWordActionEventArgs : EventArgs
    {
        #region Step

        public WordAction Action { get; set; }

        /// <summary>
        /// Stop until Start; NextStep walks the numbered steps up to Finished.
        /// </summary>
        public SFAddInStep Step { get; private set; }

        public bool IsStopped
        {
            get { return Step == SFAddInStep.Stop; }
        }

        public bool IsFinished
        {
            get { return Step == SFAddInStep.Finished; }
        }

        /// <summary>
        /// WPF steps are odd (FirstWPFStep is 1), add-in steps even, up to FifthAddInStep.
        /// </summary>
        public bool IsWPFStep
        {
            get { return Step < SFAddInStep.Finished && (int)Step % 2 == 1; }
        }

        /// <summary>
        /// A paused action waits in its step until the window continues it.
        /// </summary>
        public bool Paused { get; private set; }

        /// <summary>
        /// The action to start once this one is finished and the add-in has agreed
        /// (IAddInAction.BeforeNextAction).
        /// </summary>
        public WPFWordActionEventArgs NextAction { get; set; }

        public bool IsNextAction { get; set; }

        public void Start()
        {
            Step = SFAddInStep.FirstWPFStep;
            Paused = false;
        }

        public void NextStep()
        {
            if (Step < SFAddInStep.Finished)
            {
                Step++;
            }
        }

        public void ReturnToStep(SFAddInStep step)
        {
            Step = step;
        }

        public void Pause()
        {
            Paused = true;
        }

        public void Continue()
        {
            Paused = false;
        }

        public void Finish()
        {
            Step = SFAddInStep.Finished;
        }

        public void Stop()
        {
            Step = SFAddInStep.Stop;
        }

        #endregion

        #region Errors

        /// <summary>
        /// Shown to the user when the action ends.
        /// </summary>
        public string Error { get; private set; }

        public string Warning { get; private set; }

        public DOCXWarnings Warnings { get; set; }

        public void SetError(string error)
        {
            Error = error;
        }

        public void SetWarning(string warning)
        {
            Warning = warning;
        }

        #endregion

        #region Document

        public string Language { get; set; }
        public string OriginalLanguage { get; set; }
        public int DocumentId { get; set; }
        public string DocumentName { get; set; }
        public int DOCXDocumentId { get; set; }
        public DocumentTree Tree { get; set; }
        public bool IsNew { get; set; }

        /// <summary>
        /// Where the WPF side exported a DOCX for Word to open or insert, or where Word saves the
        /// document it hands to the WPF side.
        /// </summary>
        public string DOCXTempPath { get; set; }
        public string DOCXSavedToPath { get; set; }
        public string DOCXCopyPathOriginal { get; set; }
        public string DOCXCopyPathXAML { get; set; }

        #endregion

        #region Variables and pictures

        public string VariableName { get; set; }
        public string VariableValue { get; set; }
        public WordDocumentProperty WordDocProperty { get; set; }
        public List<WordDocumentProperty> ExistingSFDocProps { get; set; }

        public int PictureId { get; set; }
        public int PictureSetId { get; set; }
        public string PictureTag { get; set; }
        public string ImageFileName { get; set; }

        #endregion

        /// <summary>
        /// A new file name in the temp folder for a copy of the Word document, e.g.
        /// "Original_3f2a….docx".
        /// </summary>
        public static string GenerateTempDocumentName(string documentType)
        {
            return Path.Combine(TempFileManager.GetTempPath(), string.Format("{0}_{1:N}.docx", documentType, Guid.NewGuid()));
        }
    }
}
