/*
 * Menu jobs of the main window: Excel read-out and read-in of the selected book, import of
 * translation pairs, status assignment, database clean-up and the getting-started window. The
 * longer jobs go through RunInBackground, which disables the window, runs the job on a
 * BackgroundWorker and hands its bool result to a callback on the window's thread. Each handler
 * reads its inputs first on the window's thread: the selected book, the target language, the files
 * and the settings. The job lambdas then capture them. The creators and importers are assigned
 * inside the job and read afterwards by the done callback, so the callback sees only what the job
 * got to build. GetTargetLanguage and AskExcelFilesToReadIn return null to end a handler early.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using Microsoft.Win32;

namespace SingleFeeder
{
    /// <summary>
    /// The jobs of the menu: translation read-out and read-in through Excel, translation pairs,
    /// statuses, clean-up, getting started.
    /// </summary>
    public partial class MainWindow
    {
        #region Helpers

        /// <summary>
        /// Runs a job in the background behind the wait message; done gets its result (false
        /// after an error) on the window's thread.
        /// </summary>
        private void RunInBackground(string message, Func<BackgroundWorker, bool> job, Action<bool> done)
        {
            // Progress reporting is switched on because the job gets this same worker, which the
            // creators and importers are handed.
            var worker = new BackgroundWorker { WorkerReportsProgress = true };
            // An exception thrown by the job does not escape here; BackgroundWorker stores it in
            // e.Error for RunWorkerCompleted.
            worker.DoWork += (sender, e) => e.Result = job(worker);
            worker.RunWorkerCompleted += (sender, e) =>
            {
                // The window is enabled again before done runs, whether the job succeeded, failed
                // or threw.
                SetEnabled(true);
                if (e.Error != null)
                {
                    SimpleHelper.LogExceptionAndMethod(e.Error);
                }
                // The check of e.Error comes first, so e.Result is read only after a normal end;
                // reading Result after an error would throw again. A thrown job therefore reaches
                // done as false.
                done(e.Error == null && (bool)e.Result);
            };
            // The wait message must be set up before the worker starts, since the completed
            // handler above undoes it.
            SetEnabled(false, true, message);
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// The language chosen as target; null (after a hint) if it is the base language.
        /// </summary>
        private LanguageWrapper GetTargetLanguage()
        {
            var language = cbLanguage.SelectedItem as LanguageWrapper;
            // No selection and the base language both count as no target; the hint is shown in
            // both cases.
            if (language == null || language.IsBaseLanguage)
            {
                MessageBox.Show(SharedTextResources.UCSwapTranslations_msgSelectTargetLanguage, SharedTextResources.HintHeader, MessageBoxButton.OK, MessageBoxImage.Information);
                return null;
            }
            return language;
        }

        /// <summary>
        /// The Excel files to read in; null if the user cancels.
        /// </summary>
        private string[] AskExcelFilesToReadIn()
        {
            // With showDialog false the helper returns the dialog unshown, so Multiselect can be
            // set before it is shown here with this window as owner.
            OpenFileDialog dialog = helper.SafeOpenFileDialog(SharedTextResources.Open, SharedTextResources.excelFilter, false, config.GetExcelLastImportPath());
            dialog.Multiselect = true;
            if (dialog.ShowDialog(this) != true)
            {
                return null;
            }
            // With several files chosen, FileName is the first of them, and its folder is kept for
            // next time.
            config.SetExcelLastImportPath(Path.GetDirectoryName(dialog.FileName));
            return dialog.FileNames;
        }

        #endregion

        #region Translation read-out and read-in

        /// <summary>
        /// The entries tagged "complex" use the complex layout.
        /// </summary>
        private static bool IsComplexLayout(object sender)
        {
            // string.Equals(object) is true only for a Tag that is the string "complex". A sender
            // without a FrameworkElement, or with any other Tag, gets the simplified layout.
            return "complex".Equals((sender as FrameworkElement)?.Tag);
        }

        /// <summary>
        /// The selected book as a workbook for the chosen target language, in the simplified or
        /// the complex layout; afterwards the report of what could not be written (simplified),
        /// and the offer to send the workbook by e-mail.
        /// </summary>
        private void mItemTranslationReadout_Click(object sender, RoutedEventArgs e)
        {
            bool complex = IsComplexLayout(sender);
            DocumentNode node = GetSelectedBook();
            // Each step runs only when the one before gave a value: no book means no language
            // question, and no target means no dialog. A null dialog covers all three ends, the
            // cancelled save included.
            LanguageWrapper target = node != null ? GetTargetLanguage() : null;
            SaveFileDialog dialog = target != null ? helper.SafeSaveFileDialog(SharedTextResources.SaveAs3Dots, SharedTextResources.excelFilter, true,
                config.GetExcelLastExportPath(), node.Name, ".xlsx") : null;
            if (dialog == null)
            {
                return;
            }
            // The folder is stored at once, before the export runs, so it is kept even if the
            // export fails.
            config.SetExcelLastExportPath(Path.GetDirectoryName(dialog.FileName));
            // Database and settings values are read here on the window's thread; the job lambda
            // only captures them.
            string sourceLong = dbCommands.GetBaseLanguageLong(), sourceShort = dbCommands.GetBaseLanguageShort();
            bool reUseExcel = config.GetAllowReUseExcel(), exactFormatting = config.GetExcelExactFormatting();
            // Exactly one of the two is set, inside the job, depending on the layout; done uses
            // them afterwards.
            ExcelFileCreatorSimplified creator = null;
            ExcelFileCreatorComplex complexCreator = null;
            RunInBackground(SharedTextResources.UCTranslationOut_btnExport_LoadingExcelTranslation, worker =>
            {
                if (complex)
                {
                    // The complex creator takes the target as one-element lists of long and short
                    // names, where the simplified one takes a short-to-long dictionary.
                    complexCreator = new ExcelFileCreatorComplex(node.Id, node.Tree == DocumentTree.Document, new List<string> { target.LanguageLong }, sourceLong,
                        new List<string> { target.LanguageShort }, sourceShort, dbCommands, dialog.FileName, true, true, -1, false, null, reUseExcel, false, worker);
                    return complexCreator.CreateExcelFilesWithInterop();
                }
                creator = new ExcelFileCreatorSimplified(node.Id, node.Tree == DocumentTree.Document, sourceLong, sourceShort,
                    new Dictionary<string, string> { { target.LanguageShort, target.LanguageLong } }, dbCommands, dialog.FileName,
                    true, true, -1, false, null, reUseExcel, false, exactFormatting, worker);
                return creator.CreateExcelFilesWithInterop();
            }, done =>
            {
                setStatusLabelAndStatusProgress(done ? SharedTextResources.UCTranslationOut_btnExport_LoadingSuccessful : SharedTextResources.UCTranslationOut_btnExport_LoadingFailure);
                // Only the simplified layout leaves a creator, so the report appears only there,
                // on failure as well as on success.
                if (creator != null)
                {
                    TranslationImportReport.ShowDialog(creator, true);
                }
                if (done)
                {
                    // done is true only when the job returned normally, so the creator of the
                    // chosen layout exists and gives the path.
                    OfferToSendEMail(new OfficeExportFinishedEventArgs { DocumentType = OfficeDocumentType.Sheet, DocumentName = node.Name, FilePath = complex ? complexCreator.SavedTo : creator.SavedTo });
                }
            });
        }

        /// <summary>
        /// Translated workbooks of the selected book into the translation memory, in the
        /// simplified layout with the import report, in the complex one with its own message.
        /// </summary>
        private void mItemTranslationReadIn_Click(object sender, RoutedEventArgs e)
        {
            DocumentNode node = GetSelectedBook();
            LanguageWrapper target = node != null ? GetTargetLanguage() : null;
            string[] fileNames = target != null ? AskExcelFilesToReadIn() : null;
            if (fileNames == null)
            {
                return;
            }
            string sourceLong = dbCommands.GetBaseLanguageLong();
            bool reUseExcel = config.GetAllowReUseExcel(), complex = IsComplexLayout(sender);
            ExcelFileImporterSimplified importer = null;
            RunInBackground(SharedTextResources.MainWindow_loadingTranslationReadIn, worker =>
            {
                if (complex)
                {
                    // The compound &= does not short-circuit, so every workbook is still imported
                    // after one fails. The result is true only if all succeed; with files A (ok)
                    // and B (failed) it ends false.
                    bool allImported = true;
                    foreach (string fileName in fileNames)
                    {
                        allImported &= new ExcelFileImporterComplex(fileName, node.Id, node.Tree, dbCommands, worker, true, sourceLong, target.LanguageLong,
                            false, false, reUseExcel, false, false).importExcelFile();
                    }
                    return allImported;
                }
                // The simplified importer takes all files at once and keeps the report that
                // ShowReadInResult shows.
                importer = new ExcelFileImporterSimplified(fileNames, node.Id, node.Tree, dbCommands, worker, true, sourceLong, target.LanguageLong,
                    false, false, reUseExcel, false, false);
                return importer.ImportExcelFile();
            }, done => ShowReadInResult(done, importer));
        }

        /// <summary>
        /// Translation pairs (the columns headed by the base and the target language) of
        /// workbooks into the translation memory, with the import report.
        /// </summary>
        private void mItemImportTranslationPairs_Click(object sender, RoutedEventArgs e)
        {
            LanguageWrapper target = GetTargetLanguage();
            string[] fileNames = target != null ? AskExcelFilesToReadIn() : null;
            if (fileNames == null)
            {
                return;
            }
            // Both language names of base and target are handed over, long and short, so the
            // importer can match column headers.
            string sourceLong = dbCommands.GetBaseLanguageLong(), sourceShort = dbCommands.GetBaseLanguageShort();
            TranslationPairImporterSimplified importer = null;
            RunInBackground(SharedTextResources.MainWindow_loadingTranslationReadIn, worker =>
            {
                importer = new TranslationPairImporterSimplified(fileNames, sourceLong, target.LanguageLong, sourceShort, target.LanguageShort, false, null, false, worker);
                importer.Import();
                // the importer sets no Result; it reports the files it could not read in
                return importer.GetReportEntryForCategory(TranslationImportReportCategory.ColumnHeaderLanguageMismatch) == null
                    && importer.GetReportEntryForCategory(TranslationImportReportCategory.UnknownError) == null;
            }, done => ShowReadInResult(done, importer));
        }

        /// <summary>
        /// The importer is null after a complex read-in, which then gets only the status line. The
        /// tree is refreshed after every outcome.
        /// </summary>
        private void ShowReadInResult(bool done, ITranslationImportReporter importer)
        {
            setStatusLabelAndStatusProgress(done ? SharedTextResources.MainWindow_loadingTranslationReadInSuccess : SharedTextResources.MainWindow_loadingTranslationReadInFailure);
            if (importer != null)
            {
                TranslationImportReport.ShowDialog(importer);
            }
            RefreshTreeView();
        }

        /// <summary>
        /// Asks whether the exported file goes out by e-mail, and hands it to the e-mail program.
        /// </summary>
        private void OfferToSendEMail(OfficeExportFinishedEventArgs export)
        {
            string question = string.Format(SharedTextResources.SendEMail_msgPart1, export.DocumentName) + Environment.NewLine + SharedTextResources.SendEMail_msgPart2;
            // The file goes out only on OK; Cancel or closing the box leaves just the status as it
            // was.
            if (MessageBox.Show(question, Title, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                setStatusLabelAndStatusProgress(SharedTextResources.UCDocumentDatabase_startingEmailClient);
                // The first status shows while the e-mail dialog is open; this one replaces it
                // with the dialog's outcome, where anything but true counts as failure.
                setStatusLabelAndStatusProgress(SendEMail.ShowDialog(export) == true ? SharedTextResources.UCDocumentDatabase_startingEmailClientSuccess : SharedTextResources.UCDocumentDatabase_startingEmailClientFailure);
            }
        }

        #endregion

        #region Statuses, clean-up, getting started

        /// <summary>
        /// The statuses of the selected book.
        /// </summary>
        private void mItemAssignStatus_Click(object sender, RoutedEventArgs e)
        {
            DocumentNode node = GetSelectedBook();
            if (node != null)
            {
                var window = new Window { Owner = this, Icon = Icon, SizeToContent = SizeToContent.WidthAndHeight, ResizeMode = ResizeMode.NoResize };
                window.Content = new AssignStatusUC(node.Id, node.Name, node.Tree, window);
                // The tree of the book's kind is rebuilt only when the status window closes with
                // true.
                if (window.ShowDialog() == true)
                {
                    BuildTree(node.Tree);
                }
            }
        }

        /// <summary>
        /// Removes what no book uses any more (terminology is kept), in the background.
        /// </summary>
        private void mItemCleanUp_Click(object sender, RoutedEventArgs e)
        {
            string question = string.Join(Environment.NewLine, SharedTextResources.UCConfigExtra_msgBtnCleanUp_Part01, SharedTextResources.UCConfigExtra_msgBtnCleanUp_Part02,
                SharedTextResources.UCConfigExtra_msgBtnCleanUp_Part03, SharedTextResources.UCConfigExtra_msgBtnCleanUp_Part04,
                SharedTextResources.UCConfigExtra_msgBtnCleanUp_Part05, SharedTextResources.UCConfigExtra_msgBtnCleanUp_Part06);
            if (MessageBox.Show(question, SharedTextResources.UCConfigExtra_msgBtnCleanUp_Title, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }
            // The job ignores the worker it is given and returns CleanUp's bool; an exception ends
            // as false through RunInBackground.
            RunInBackground(SharedTextResources.UCConfigExtra_btnCleanUp, worker => new DatabaseCleanUp(true, false, BackgroundWorkerWrapper.Empty).CleanUp(), done =>
            {
                if (done)
                {
                    MessageBox.Show(SharedTextResources.UCConfigExtra_msgBtnCleanUpSuccess, SharedTextResources.UCConfigExtra_msgBtnCleanUpSuccess_Title);
                }
                else
                {
                    FGMessageBox.Show(SharedTextResources.Message_UnknownErrorPleaseInformUs, null, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                }
                // The tree is refreshed after both outcomes, since the clean-up may have removed
                // entries either way.
                RefreshTreeView();
            });
        }

        private void mItemGettingStarted_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from building or showing the window is written to the log only;
                // the user sees no message.
                new GettingStartedWindow { Owner = this }.ShowDialog();
            }
            catch (Exception ex)
            {
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        #endregion
    }
}
