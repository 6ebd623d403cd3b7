using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace SingleFeeder
{
    /// <summary>
    /// Interaction logic for WordSaveSentencesUC.xaml
    /// </summary>
    [WordActionAttribute(WordAction.SaveSentences)]
    public partial class WordSaveSentencesUC : UserControl, IWordActionUC
    {
        private IHelperFunctions helper = SF_Resolver.Resolve<IHelperFunctions>();

        private WPFWordController controller;
        private WordMainWindow window;

        public WordSaveSentencesUC()
        {
            InitializeComponent();
        }

        
        public void ApplyContext(WPFWordController controller, WordMainWindow window, WPFWordActionEventArgs nextAction)
        {
            this.controller = controller;
            this.window = window;
        }

        /// <summary>
        /// Runs before the save starts, and setting e.Cancel stops it. The language checks come
        /// first, then a confirmation, then a sync check for existing books.
        /// </summary>
        private void saveUnderUC_Saving(object sender, System.ComponentModel.CancelEventArgs e)
        {

            // if document language is set (i.e. an existing document has been opened) and the target saving language is different => save as new doc, do not replace
            if (!string.IsNullOrEmpty(controller.DocumentLanguageShort) && controller.DocumentLanguageShort != SFSpan.GetBaseLanguageShort())
            {
                // An opened document whose language differs from the base language cannot replace
                // the stored one.
                DOCXMainInterface.NotifyDocumentOpenedInDifferentLanguage();
                e.Cancel = true;
            }

            // if document language is not set (i.e. a new document is being saved) and the ribbon language is not the main language
            if (string.IsNullOrEmpty(controller.DocumentLanguageShort) && controller.RibbonLanguageShort != SFSpan.GetBaseLanguageShort())
            {
                // A new document can only be saved while the ribbon is set to the base language.
                DOCXMainInterface.NotifyNotSavingInMainLanguage();
                e.Cancel = true;
            }
            else
            {
                bool showErrorOnCancel = true;

                // A declined confirmation cancels the save, so the sync check is only reached
                // after the user confirms.
                if (ConditionallyMessageBox.Show("DOCXWarningBeforeSaveSentences",
                    SharedTextResources.WordSaveSentencesUC_condMsgDocxWarningBeforeSaveSentences,
                    SharedTextResources.WordSaveCorrectionsUC_condMsgDocxSuperImportantMessage_Title,
                    showErrorOnCancel).Value == false)
                {
                    e.Cancel = true;
                }

                // if an existing document is opened, check if user has sync'ed
                else if (saveUnderUC.BookId > 0)
                {
                    // A BookId above zero means an existing book. A missing tree selection falls
                    // back to the enum default.
                    if (!BookAccess.CheckAndWarn(saveUnderUC.BookId, saveUnderUC.Tree.GetValueOrDefault()))
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the SaveSentences action from the dialog state and starts it in the host window.
        /// </summary>
        private void saveUnderUC_Saved(object sender, EventArgs e)
        {
            var path = pathHiddenLabel.Content as string;
            var name = nameHiddenLabel.Content as string;
            string tempPath = null;

            // create temp path only if the file does not exist in DB
            // WPFWordController will create the temp path and provide it to the next run of the macro
            if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(System.IO.Path.Combine(path, name)))
            {
                tempPath = System.IO.Path.Combine(TempFileManager.GetTempPath(), helper.GetSafeFileName(string.Format("{0}.docx", name)));
            }

            // For a new book, the DOCX id is forced to 0 before it is copied into the event args
            // below.
            controller.ResetDOCXData();
            if (saveUnderUC.IsNew)
            {
                // the save process (with progress window) has been initiated from the save window - reset the document id here
                controller.CurrentDOCXDocumentId = 0;
                
            }

            // DOCXTempPath stays null unless the branch above built one.
            window.StartAction(
                new WPFWordActionEventArgs()
                {
                    Action = WordAction.SaveSentences,
                    DocumentName = saveUnderUC.BookName,
                    DocumentId = saveUnderUC.BookId,
                    DOCXDocumentId = controller.CurrentDOCXDocumentId,
                    Tree = saveUnderUC.Tree.GetValueOrDefault(),
                    IsNew = saveUnderUC.IsNew,
                    DOCXTempPath = tempPath,
                    Language = controller.GetAvailableLanguage()
                });

        }

        /// <summary>
        /// Cancelling closes the whole host window.
        /// </summary>
        private void saveUnderUC_CancelClick(object sender, EventArgs e)
        {
            window.Close();
        }

        public void GetWindowSizing(out System.Windows.SizeToContent sizeToContent, out System.Windows.ResizeMode resizeMode, out double width, out double height, out bool hide)
        {
            // Sizes to content and cannot be resized, so the zero width and height go with that
            // mode.
            sizeToContent = SizeToContent.WidthAndHeight;
            resizeMode = ResizeMode.NoResize;
            width = 0;
            height = 0;
            hide = false;
        }

        /// <summary>
        /// Broadcast that a new step is performing.
        /// Allows swaping header of window.
        /// </summary>
        public void PerformingNewStep(WPFWordActionEventArgs actionEventArgs, IWordWPFAction action)
        {

            // called from WordOpenDOCXDocument action to show initialize the Reopen controls
            if (actionEventArgs.Action == WordAction.OpenDOCXDocument)
            {
                // The reopen action reuses this control as a status view: the save form is
                // collapsed and the reopen grid is shown.
                saveUnderUC.Visibility = Visibility.Collapsed;
                this.GridReopen.Visibility = Visibility.Visible;

            }
            else if (actionEventArgs.Step == SFAddInStep.SecondWPFStep)
            {
                ((WordSaveSentencesWPFAction)action).ShowTranslationUnitsInSatellite = saveUnderUC.ApplyShowInSatelliteState.Value;
            }
        }

        public void Close()
        {
            // Close is forwarded to the embedded save dialog.
            saveUnderUC.Close();
        }

  
    }
}
