/*
 * Exports a stored DOCX document, and then its child modules one at a time, to a temporary file.
 * The second WPF step does the work across repeated calls. The first call builds a
 * DOCXMainInterface for the main document, later calls swap it for the next child module's
 * interface, and each successful export sends the flow back to the first add-in step. When nothing
 * is left the action advances, and the third step advances again. The interface is kept in an
 * instance field between calls.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace SingleFeeder
{
    [WordActionAttribute(WordAction.OpenDOCXDocument)]
    class WordOpenDOCXDocumentWPFAction : IWordWPFAction
    {
        #region instance methods

        /// <summary>
        /// Created on the first GetInstance call and cleared by ResetInstance, so after a reset the
        /// next caller gets an instance with no export in progress.
        /// </summary>
        private static WordOpenDOCXDocumentWPFAction instance;

        private IDatabaseCommands dbCommands = SF_Resolver.Resolve<IDatabaseCommands>();
        private IHelperFunctions helper = SF_Resolver.Resolve<IHelperFunctions>();
        private DOCXRunDataContainer moduleData = new DOCXRunDataContainer(false);
        private List<int> childModuleIds;
        /// <summary>
        /// Null until the main document is set up; afterwards it holds the interface of whatever is
        /// exported next and is replaced through PrepareNextChildModuleExport.
        /// </summary>
        private DOCXMainInterface mainInterface;
        private Dictionary<int, List<DOCXVariantAssignment>> completeDocumentVariantAssignment; 
        private bool variantEditMode;

        private Dictionary<int, string> childModuleFileNames;

        public static WordOpenDOCXDocumentWPFAction GetInstance()
        {
            if (instance == null)
            {
                instance = new WordOpenDOCXDocumentWPFAction();
            }

            return instance;
        }

        public static void ResetInstance()
        {
            instance = null;
        }

        #endregion

        public void PerformAction(WPFWordActionEventArgs actionEventArgs, WPFWordController controller, BackgroundWorkerWrapper bgwWrapper)
        {
            SFConstants.SetTestCulture();

            if (actionEventArgs.Step == SFAddInStep.FirstWPFStep)
            {
                actionEventArgs.NextStep();
            }
            else if (actionEventArgs.Step == SFAddInStep.SecondWPFStep)
            {
                // A DOCX document id of zero or below counts as unset and is looked up from the
                // document id.
                if (actionEventArgs.DOCXDocumentId <= 0)
                {
                    actionEventArgs.DOCXDocumentId = dbCommands.GetDOCXDocumentId(actionEventArgs.DocumentId);
                }
                    
                if (mainInterface == null)
                {
                    string sffDocumentName = dbCommands.GetDocumentName(actionEventArgs.DocumentId);
                    // The document name plus .docx goes through GetSafeFileName before being
                    // joined to the temp folder path that becomes the export target.
                    string safeFileName = helper.GetSafeFileName(sffDocumentName + ".docx");
                    string destinationTempPath = Path.Combine(TempFileManager.GetTempPath(), safeFileName);

                    XamlValidator xamlValidator = new XamlValidator(actionEventArgs.DocumentId, actionEventArgs.Tree);

                    ModuleHandling mergeType = ModuleHandling.LoadModules;

                    Dictionary<int, List<DOCXVariantAssignment>> dummy = null;
                    DOCXContainer container = new DOCXContainer(actionEventArgs.DOCXDocumentId, mergeType, false, dummy);
                    container.ExportFilePath = destinationTempPath;

                    // Create new instance of MainInterface
                    mainInterface = new DOCXMainInterface(sffDocumentName, actionEventArgs.DocumentId, DocumentTree.Document,
                        actionEventArgs.Language, container, xamlValidator, bgwWrapper, true);
                }
                else
                {
                    // PrepareNextChildModuleExport replaces mainInterface through its out
                    // argument; false means nothing is left to export, so the action advances
                    // without exporting again.
                    if (!mainInterface.PrepareNextChildModuleExport(out mainInterface))
                    {
                        actionEventArgs.NextStep();
                        return;
                    }
                }

                if (!mainInterface.Export(true, mainInterface.IsChildModule,
                                         actionEventArgs.IsNextAction || mainInterface.IsChildModule, false, false, null))
                {
                    actionEventArgs.Finish();
                }
                else
                {
                    // Only the main document's export sets DOCXTempPath; child module exports
                    // leave it as it is.
                    if (!mainInterface.IsChildModule)
                    {
                        actionEventArgs.DOCXTempPath = mainInterface.FileName;
                    }
                    // A successful export returns to the first add-in step instead of advancing;
                    // on the next call mainInterface is already set, so the else branch above
                    // picks the next child module.
                    actionEventArgs.ReturnToStep(SFAddInStep.FirstAddInStep);
                }
            }
            else if (actionEventArgs.Step == SFAddInStep.ThirdWPFStep)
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
