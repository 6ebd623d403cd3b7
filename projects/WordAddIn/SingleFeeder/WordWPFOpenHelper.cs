using System.Collections.Generic;
using System.IO;

namespace SingleFeeder
{
    /// <summary>
    /// The open and insert actions' shared parts: for a control, the tree to choose a stored
    /// document from, whose choice starts the action in the window; for a WPF action, the export of
    /// the chosen document to a DOCX file that Word opens or inserts (DOCXTempPath).
    /// </summary>
    public class WordWPFOpenHelper
    {
        /// <summary>
        /// Where the exported file goes: a new temp file, the temp folder under the document's
        /// name, or the folder the Word document was saved to.
        /// </summary>
        public enum FileNameOption
        {
            TempFileName,
            GenerateFromDocument,
            UseSavedToPath
        }

        #region Fields

        private IDatabaseCommands dbCommands;
        private IHelperFunctions helperFunctions;
        private DocumentTree tree;
        private WordAction action;
        private WPFWordController.LanguageMode languageMode;
        private BackgroundWorkerWrapper bgwWrapper;

        #endregion

        /// <summary>
        /// For a control: Controller and Window are set in its ApplyContext.
        /// </summary>
        public WordWPFOpenHelper(UCChooseFromTree choose, DocumentTree tree, WordAction action, WPFWordController.LanguageMode languageMode)
        {
            this.tree = tree;
            this.action = action;
            this.languageMode = languageMode;
            choose.Init<DocumentNode>(CategoryTree.Documents, tree, DocumentType.DOCX);
            choose.Chosen += choose_Chosen;
            choose.Cancel += (sender, e) => Window.Close();
        }

        /// <summary>
        /// For a WPF action, in its step.
        /// </summary>
        public WordWPFOpenHelper(IWordWPFAction wpfAction, WPFWordActionEventArgs actionEventArgs, BackgroundWorkerWrapper bgwWrapper)
        {
            this.bgwWrapper = bgwWrapper;
        }

        public WPFWordController Controller { get; set; }

        public WordMainWindow Window { get; set; }

        private IDatabaseCommands DbCommands
        {
            get
            {
                SF_Resolver.ResolveOnce(ref dbCommands);
                return dbCommands;
            }
        }

        private void choose_Chosen(object sender, UCChooseFromTree.NodeChosenEventArgs e)
        {
            DocumentNode node = (DocumentNode)e.Node;
            Window.StartAction(new WPFWordActionEventArgs()
            {
                Action = action,
                DocumentId = node.Id,
                DocumentName = node.Name,
                DOCXDocumentId = node.DOCXDocumentId,
                Tree = tree,
                Language = Controller.GetLanguage(languageMode)
            });
        }

        /// <summary>
        /// Exports the stored DOCX of the action's document in its language and sets DOCXTempPath;
        /// false when the export fails or the user cancels it.
        /// </summary>
        public bool ConvertDOCXAndSaveToFilesystem(WPFWordActionEventArgs actionEventArgs, bool suppressMessages, FileNameOption fileNameOption,
            bool keepFileNameUnchanged, bool alwaysAskForVariableValue, List<Variable> valuesKnown)
        {
            if (actionEventArgs.DOCXDocumentId <= 0)
            {
                actionEventArgs.DOCXDocumentId = DbCommands.GetDOCXDocumentId(actionEventArgs.DocumentId);
            }
            string documentName = DbCommands.GetDocumentName(actionEventArgs.DocumentId);
            DOCXContainer container = new DOCXContainer(actionEventArgs.DOCXDocumentId);
            container.ExportFilePath = GetExportFilePath(actionEventArgs, documentName, fileNameOption);
            DOCXMainInterface mainInterface = new DOCXMainInterface(documentName, actionEventArgs.DocumentId, actionEventArgs.Tree,
                actionEventArgs.Language, container, new XamlValidator(actionEventArgs.DocumentId, actionEventArgs.Tree), bgwWrapper, true);
            if (!mainInterface.Export(true, keepFileNameUnchanged, suppressMessages, false, alwaysAskForVariableValue, valuesKnown))
            {
                return false;
            }
            actionEventArgs.DOCXTempPath = mainInterface.FileName;
            return true;
        }

        private string GetExportFilePath(WPFWordActionEventArgs actionEventArgs, string documentName, FileNameOption fileNameOption)
        {
            SF_Resolver.ResolveOnce(ref helperFunctions);
            string safeFileName = helperFunctions.GetSafeFileName(documentName + ".docx");
            switch (fileNameOption)
            {
                case FileNameOption.GenerateFromDocument:
                    return Path.Combine(TempFileManager.GetTempPath(), safeFileName);
                case FileNameOption.UseSavedToPath:
                    if (!string.IsNullOrEmpty(actionEventArgs.DOCXSavedToPath))
                    {
                        return Path.Combine(Path.GetDirectoryName(actionEventArgs.DOCXSavedToPath), safeFileName);
                    }
                    return Path.Combine(TempFileManager.GetTempPath(), safeFileName);
                default:
                    return TempFileManager.GetTempFileName() + ".docx";
            }
        }
    }
}
