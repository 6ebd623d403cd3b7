// The missing Editor.SaveMIF: the export of a stored MIF document in a language.
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using SingleFeeder;

namespace sfEditor_
{
    public partial class Editor
    {
        #region MIF export

        /// <summary>
        /// Asks for the target file, then writes the document as MIF in the language lang on a
        /// background worker.
        /// </summary>
        private void SaveMIF(string lang, int documentId, DocumentTree tree, string documentName, MIFContainer mifContainer)
        {
            SaveFileDialog dialog = helperFunc.SafeSaveFileDialog(SharedTextResources.SaveAs3Dots, SharedTextResources.mifFilter, false,
                cfgManager.GetMIFLastExportPath());
            dialog.FileName = helperFunc.BuildFileName(documentName, lang);
            // ShowDialog returns a nullable bool, so both a cancel (false) and null end here
            // without exporting.
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            // The folder is remembered only once the user has confirmed a file.
            cfgManager.SetMIFLastExportPath(Path.GetDirectoryName(dialog.FileName));

            var bgw = new BackgroundWorker { WorkerReportsProgress = true };
            var bgwWrapper = new BackgroundWorkerWrapper { BackgroundWorker = bgw, ParentDispatcher = Dispatcher };
            var mif = new MainMIFInterface(documentName, documentId, tree, lang, mifContainer, new XamlValidator(documentId, tree), bgwWrapper);
            bgw.DoWork += bgwSaveMIF_DoWork;
            bgw.ProgressChanged += anyBackgroundWorker_ProgressChanged;
            // Runs whether or not the export worked, because DoWork catches every exception.
            bgw.RunWorkerCompleted += (sender, e) => ProgressBarFinish();
            ProgressBarStart();
            // DoWork reads the exporter as Item1 and the target path as Item2, so this order must
            // match.
            bgw.RunWorkerAsync(Tuple.Create(mif, dialog.FileName));
        }

        private void bgwSaveMIF_DoWork(object sender, DoWorkEventArgs e)
        {
            var args = (Tuple<MainMIFInterface, string>)e.Argument;
            try
            {
                args.Item1.Export(args.Item2);
            }
            catch (SFMIFException mife)
            {
                // The message of an SFMIFException is shown as it is; any other error shows a
                // generic message and writes the details to the console.
                FGMessageBox.Show(mife.Message);
            }
            catch (Exception ex)
            {
                FGMessageBox.Show(SharedTextResources.Message_UnknownErrorPleaseInformUs, null, MessageBoxButton.OK, MessageBoxImage.Error);
                Console.WriteLine("bgwSaveMIF_DoWork:\r\n" + ex);
            }
        }

        #endregion
    }
}
