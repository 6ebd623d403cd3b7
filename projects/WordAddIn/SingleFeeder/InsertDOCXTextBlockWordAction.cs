using System;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Word;
using System.ServiceModel;
using SingleFeeder;
using SingleFeederWordAddIn;
using WordAddInWPF;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Security;
using System.IO.Compression;
using System.Windows;
using System.Net.NetworkInformation;
using System.IO.Packaging;
using System.Security;
using System.Deployment.Application;
using System.Security.Principal;

namespace SingleFeeder {
    /// <summary>
    /// A word action that inserts the text of a .DOCX file, at the current position
    /// (usually where the cursor is).
    /// </summary>
    [WordAction(WordAction.InsertDOCXTextBlock)]
    class InsertDOCXTextBlockWordAction : ActionBase, IAddInAction {
        /// <summary>
        /// Initializes a new instance of the <see cref="InsertDOCXTextBlockWordAction"/> class.
        /// </summary>
        /// <param name="addIn">The current workspace as <see cref="ThisAddIn"/>.</param>
        /// <param name="controller">The current Word controller</param>
        public InsertDOCXTextBlockWordAction(ThisAddIn addIn, WPFWordController controller) :
            base(addIn, controller) {
        }

        /// <summary>
        /// Inserts the temporary .DOCX file at the selection during the action body step.
        /// </summary>
        /// <param name="actionArgs">The additional action arguments.</param>
        public void PerformAction(WPFWordActionEventArgs actionArgs) {
            if (actionArgs.Step == SFAddInStep.FirstAddInStep) {
                //Inserts the .DOCX file into the document.
                addIn.Application.ActiveDocument.EnforceStyle = false;
                // Missing.Value leaves these optional COM arguments to Word's defaults, so the
                // whole file is inserted with no conversion prompt and no link.
                object confirmConversions = System.Reflection.Missing.Value;
                object link = System.Reflection.Missing.Value;
                object attachment = System.Reflection.Missing.Value;
                object oRange = System.Reflection.Missing.Value;
        
                addIn.Application.Selection.Range.InsertFile(actionArgs.DOCXTempPath,
                                    ref confirmConversions, ref link, ref attachment, ref oRange);

                // The temp file is removed only after a successful insert; if InsertFile throws,
                // neither cleanup nor Finish runs.
                controller.CleanDocxFilePath(actionArgs.DOCXTempPath);


                actionArgs.Finish();
            }
            else {
                // Every other step does no work but must still call Finish so the workflow moves
                // on.
                actionArgs.Finish();
            }
        }


        /// <summary>
        /// Allows the workflow to continue with the next action.
        /// </summary>
        /// <param name="actionArgs">The additional action arguments.</param>
        /// <returns>Always true.</returns>
        public bool BeforeNextAction(WPFWordActionEventArgs actionArgs) {
            // This action never holds back or alters the following workflow.
            return true;
        }
    }
}
