/*
 * Saves the active Word document and keeps temp copies of it for later use. A save goes either to
 * a temp path given on the action arguments, or in place after rejecting documents whose extension
 * is not .docx. After a successful save, at most one copy is made per call: it fills the Original
 * slot first, and the XAML slot on a later call. The class also copies the whole document to the
 * clipboard and closes the current document, turning a failed close into a warning on the
 * arguments.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using SingleFeeder;



namespace SingleFeederWordAddIn
{
    class WordSaveHelper
    {
        private ThisAddIn addIn;

        public WordSaveHelper(ThisAddIn addIn)
        {
            this.addIn = addIn;
        }

        public bool SaveInFileSystem(WPFWordActionEventArgs actionEventArgs)
        {
            Microsoft.Office.Interop.Word.Document doc = addIn.Application.ActiveDocument;
            string path;
            try
            {
                // Saving to the temp path leaves DOCXSavedToPath unchanged; only the in-place save
                // below records it.
                if (!string.IsNullOrEmpty(actionEventArgs.DOCXTempPath))
                {
                    path = actionEventArgs.DOCXTempPath;
                    object pathForSave = path;
                    doc.SaveAs2(ref pathForSave,
                        Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                        Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                        Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                        Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                }
                else
                {
                    string docPath = doc.Path;
                    string docName = doc.Name;
                    // For example, a document saved as report.doc yields ".doc" and is rejected.
                    // ".DOCX" passes because the comparison is lowercase. An unsaved document has
                    // an empty path, so it skips this check and goes straight to Save.
                    if (!string.IsNullOrEmpty(docPath) &&
                        !string.IsNullOrEmpty(docName) &&
                        !string.IsNullOrEmpty(Path.GetExtension(Path.Combine(docPath, docName))) &&
                        Path.GetExtension(Path.Combine(docPath, docName)).ToLower() != ".docx")
                    {
                        MessageBoxIcon aIcon = System.Windows.Forms.MessageBoxIcon.Error;
                        ThisAddIn.MessageBoxShow(SharedTextResources.WordSaveHelper_msgFormatNotDOCX, null, System.Windows.Forms.MessageBoxButtons.OK, aIcon, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                        return false;
                    }

                    doc.Save();
                    path = Path.Combine(doc.Path, doc.Name);
                    actionEventArgs.DOCXSavedToPath = path;
                }
            }
            catch
            {
                MessageBoxIcon aIcon = System.Windows.Forms.MessageBoxIcon.Error;
                ThisAddIn.MessageBoxShow(SharedTextResources.WordSaveHelper_msgDocumentCannotBeCached, null, System.Windows.Forms.MessageBoxButtons.OK, aIcon, MessageBoxDefaultButton.Button1);
                return false;
            }


            // If both copy paths are already set, nothing is copied. If both are empty, only the
            // Original copy is made on this call.
            if (string.IsNullOrEmpty(actionEventArgs.DOCXCopyPathOriginal) || string.IsNullOrEmpty(actionEventArgs.DOCXCopyPathXAML))
            {
                bool isOriginalPath = string.IsNullOrEmpty(actionEventArgs.DOCXCopyPathOriginal);
                string documentType = isOriginalPath ? "Original" : "XAML";
                string newPath = WPFWordActionEventArgs.GenerateTempDocumentName(documentType);
                // This copy runs outside the try block, so an exception from it is not turned into
                // a false result.
                File.Copy(path, newPath);
                if (isOriginalPath)
                {
                    actionEventArgs.DOCXCopyPathOriginal = newPath;
                }
                else
                {
                    actionEventArgs.DOCXCopyPathXAML = newPath;
                }
            }
            return true;
        }

        /// <summary>
        /// Selecting the whole document replaces the user's current selection before copying.
        /// </summary>
        public void CopyDocumentToClipboard()
        {
            addIn.Application.ActiveDocument.Select();
            addIn.Application.Selection.Copy();
        }



        internal bool TryToCloseDocument(WPFWordActionEventArgs actionArgs)
        {
            // A failed close records a warning on the arguments instead of throwing, and the
            // caller gets false.
            if (!addIn.CloseCurrentDocument())
            {
                actionArgs.SetWarning(SharedTextResources.WordSaveHelper_msgCouldNotReloadDocument);
                return false;
            }
            return true;
        }
    }
}
