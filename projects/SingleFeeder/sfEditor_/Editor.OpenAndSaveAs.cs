/*
 * This partial class exports the editor's current document to HTML, plain text or XAML files, and
 * opens documents in several formats. The simple formats are handed to importDocument with a fixed
 * document type. MIF, IDML and XLIFF use a two-phase import: a BackgroundWorker runs
 * ImportStep1Background off the UI thread and hands the importer object back through e.Result,
 * then the completion handler calls ImportStep2Foreground on the UI thread to build the
 * RadDocument. A MIF update goes further: it merges the imported paragraphs into the tab's XAML
 * with a XamlValidator and starts a second worker for validation. Saving back to MIF is allowed
 * only for a tab that came from MIF and whose content is already saved in the database.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using SingleFeeder;
using System.ComponentModel;
using System.ServiceModel;
using System.Web;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.FormatProviders.Xaml;
using Telerik.Windows.Documents.FormatProviders.Pdf;
using Telerik.Windows;
using Telerik.Windows.Documents.Proofing;
using Telerik.Windows.Controls.RichTextBoxUI;
using System.Windows.Automation.Peers;
using Microsoft.Win32;


namespace sfEditor_
{
    public partial class Editor : UserControl, IEditorImageClient
    {
        #region SaveFromEditor
        /// <summary>
        /// Exports the editor content as HTML to a file the user picks. The status area is marked
        /// busy first and reset after the dialog is answered or after an exception is caught. The
        /// content is read and encoded before the dialog opens, so the bytes written are the
        /// content as it was when the export started.
        /// </summary>
        private void SaveAs_HTML(object sender, MouseButtonEventArgs e)
        {
            string saveMsg = "tab_export/export_html";
            main().setStatusLabelAndStatusProgress(null, true, true, log_target.status_label, log_formatting.welcomeMessage);
            try
            {

                string exportDir = cfgManager.getHTMLDirectory();
                // A non-empty remembered last export path takes precedence over the configured
                // HTML directory, so the dialog opens where the previous export went.
                if (!string.IsNullOrEmpty(cfgManager.GetHTMLLastExportPath())) exportDir = cfgManager.GetHTMLLastExportPath();
                SaveFileDialog fileSaver = helperFunc.SafeSaveFileDialog(
                    "",
                    SharedTextResources.htmlFilter,
                    false,
                    exportDir,
                    ".html"
                    );

                // The selected tab's header text supplies the suggested file name. If
                // SelectedIndex is invalid or the item is not a RadTabItem, the exception is
                // caught below and logged.
                RadTabItem radTabItemSelected = (RadTabItem)tab_documents.Items[tab_documents.SelectedIndex];

                string htmlString = richTextBox_editor.GetContent("html");
                // UTF8Encoding.GetBytes writes no byte-order mark, so the file starts directly
                // with the HTML text.
                var enc = new System.Text.UTF8Encoding();
                byte[] bytes = enc.GetBytes(htmlString);
                // Only the first TextBlock inside the tab item is used, because of the break. If
                // the tab has none, the dialog keeps the empty default name.
                foreach (TextBlock textBlock in radTabItemSelected.ChildrenOfType<TextBlock>())
                {
                    fileSaver.FileName = textBlock.Text;
                    break;
                }

                bool? dialogResult = fileSaver.ShowDialog();
                if (dialogResult == true)
                {
                    // The folder is remembered before the file is written, so it is kept even if
                    // the write below throws.
                    cfgManager.SetHTMLLastExportPath(Path.GetDirectoryName(fileSaver.FileName));

                    // FileMode.Create truncates an existing file, so a shorter export leaves none
                    // of the old file's bytes behind.
                    using (FileStream writtenFS = new FileStream(fileSaver.FileName, FileMode.Create))
                    {
                        writtenFS.Write(bytes, 0, bytes.Length);
                    }

                    // Check checkbox for using selected directory as default
                    if (cfgManager.getIsHTMLDirectoryAlwaysDefault() == "FALSE")
                    {
                        // When the stored always-default value is the string FALSE, the folder of
                        // the saved file also becomes the configured HTML directory.
                        FileInfo fileInfo = new FileInfo(fileSaver.FileName);
                        string directory = fileInfo.DirectoryName;
                        cfgManager.setHTMLDirectory(directory);
                    }

                    main().setStatusLabelAndStatusProgress(null, false, false, log_target.status_label, log_formatting.welcomeMessage);
                }
                else if (dialogResult == false)
                {
                    main().setStatusLabelAndStatusProgress(null, false, false, log_target.status_label, log_formatting.welcomeMessage);
                    return;
                }
            }
            catch (Exception ex)
            {
                // On failure the log target covers the log as well as the status label, and the
                // exception itself goes to LogExceptionAndMethod.
                main().setStatusLabelAndStatusProgress(null, false, false, log_target.status_label_and_log, log_formatting.welcomeMessage);
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        /// <summary>
        /// Text export follows the same dialog-and-write flow as SaveAs_HTML. The differences are
        /// that the bytes come from DatabaseHelper.EncodeString and that the suggested name is the
        /// bookName field rather than the tab header.
        /// </summary>
        private void SaveAs_TXT(object sender, MouseButtonEventArgs e)
        {
            string saveMsg = "tab_export/export_text";
            main().setStatusLabelAndStatusProgress(null, true, true, log_target.status_label, log_formatting.welcomeMessage);
            try
            {
                string exportDir = cfgManager.getTXTDirectory();
                if (!string.IsNullOrEmpty(cfgManager.GetTXTLastExportPath())) exportDir = cfgManager.GetTXTLastExportPath();
                SaveFileDialog fileSaver = helperFunc.SafeSaveFileDialog(
                    "",
                    SharedTextResources.txtFilter,
                    false,
                    exportDir,
                    ".txt"
                    );

                string Txt_string = richTextBox_editor.GetContent("txt");
                // Turning the text into bytes is left to DatabaseHelper.EncodeString instead of
                // the UTF8Encoding used for HTML.
                byte[] bytes_likeUTF8 = DatabaseHelper.EncodeString(Txt_string);
                fileSaver.FileName = bookName;

                bool? dialogResult = fileSaver.ShowDialog();
                if (dialogResult == true)
                {
                    // As with HTML, the last export folder is stored before the write, so a failed
                    // write still updates it.
                    cfgManager.SetTXTLastExportPath(Path.GetDirectoryName(fileSaver.FileName));

                    using (FileStream writtenFS = new FileStream(fileSaver.FileName, FileMode.Create))
                    {
                        writtenFS.Write(bytes_likeUTF8, 0, bytes_likeUTF8.Length);
                    }

                    if (cfgManager.getTXTDirectory() == "FALSE")
                    {
                        FileInfo fileInfo = new FileInfo(fileSaver.FileName);
                        string directory = fileInfo.DirectoryName;
                        cfgManager.setTXTDirectory(directory);
                    }

                    main().setStatusLabelAndStatusProgress(null, false, false, log_target.status_label, log_formatting.welcomeMessage);
                }
                else if (dialogResult == false)
                {
                    main().setStatusLabelAndStatusProgress(null, false, false, log_target.status_label, log_formatting.welcomeMessage);
                    return;
                }
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, log_target.status_label_and_log, log_formatting.welcomeMessage);
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }


        /// <summary>
        /// XAML export serializes the RadDocument itself through XamlFormatProvider instead of
        /// calling GetContent. The dialog opens only at the remembered XAML path; there is no
        /// fallback to a configured directory.
        /// </summary>
        private void SaveAs_XAML(object sender, MouseButtonEventArgs e)
        {
            string saveMsg = "tab_export/export_xaml";
            main().setStatusLabelAndStatusProgress(null, true, true, log_target.status_label, log_formatting.welcomeMessage);

            try
            {
                SaveFileDialog fileSaver = helperFunc.SafeSaveFileDialog(
                    "",
                    SharedTextResources.xamlFilter,
                    false,
                    cfgManager.GetXAMLLastExportPath(),
                    ".xaml"
                    );

                RadTabItem radTabItemSelected = (RadTabItem)tab_documents.Items[tab_documents.SelectedIndex];

                foreach (TextBlock textBlock in radTabItemSelected.ChildrenOfType<TextBlock>())
                {
                    // Unlike the HTML export, the header text is passed through GetSafeFileName
                    // before it is used as the suggested name.
                    fileSaver.FileName = helperFunc.GetSafeFileName(textBlock.Text);
                    break;
                }

                bool? dialogResult = fileSaver.ShowDialog();
                if (dialogResult == true)
                {
                    // SaveFileDialog.OpenFile creates or overwrites the chosen file. Disposing the
                    // stream after Export flushes it and closes the file.
                    using (var stream = fileSaver.OpenFile())
                    {
                        XamlFormatProvider.Export(richTextBox_editor.Document, stream);
                    }
                    // The folder is remembered only after the export succeeds, which is the
                    // reverse of the order used for HTML and TXT.
                    cfgManager.SetXAMLLastExportPath(Path.GetDirectoryName(fileSaver.FileName));
                    main().setStatusLabelAndStatusProgress(null, false, false, log_target.status_label, log_formatting.welcomeMessage);
                }
                else if (dialogResult == false)
                {
                    main().setStatusLabelAndStatusProgress(null, false, false, log_target.status_label, log_formatting.welcomeMessage);
                    return;
                }
            }
            catch (Exception ex)
            {
                main().setStatusLabelAndStatusProgress(null, false, false, log_target.status_label_and_log, log_formatting.welcomeMessage);
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }



        #endregion

        #region Open from Button

        /// <summary>
        /// Each open button passes a fixed enuDocumentType to importDocument, and all
        /// format-specific loading happens there.
        /// </summary>
        private void btn_openDocx_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            importDocument(enuDocumentType.DOCX);
        }

        #endregion

        #region Open from File dialog
        private void btn_openPDF_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            importDocument(enuDocumentType.PDF);
        }
        #endregion

        private void btn_openRTF_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            importDocument(enuDocumentType.RTF);
        }

        private void btn_openHTML_Click(object sender, RoutedEventArgs e)
        {
            importDocument(enuDocumentType.HTML);
        }

        private void btn_openTXT_Click(object sender, RoutedEventArgs e)
        {
            importDocument(enuDocumentType.TXT);
        }

        private void btn_openXAML_Click(object sender, RoutedEventArgs e)
        {
            importDocument(enuDocumentType.XAML);
        }

        /// <summary>
        /// Creates the MIF open dialog and reports whether the user confirmed it. ofd is assigned
        /// in every case, so callers may read it even when false is returned. The update flag
        /// chooses which remembered folder is used, plain import or update, and matches the flag
        /// passed to SetMIFLastImportPath.
        /// </summary>
        public bool ShowOpenMIFDialog(out OpenFileDialog ofd, bool update)
        {
            ofd = helperFunc.SafeOpenFileDialog(
                "",
                SharedTextResources.mifFilter,
                false,
                cfgManager.GetMIFLastImportPath(update));
            return ofd.ShowDialog() == true;
        }

        /// <summary>
        /// Starts a fresh MIF import. The chain runs from bgwOpenMIF_DoWork (step 1, background) to
        /// bgwOpenMIF_RunWorkerCompleted (step 2, UI thread), and mifInterface_ImportFinished
        /// updates the tab when the importer raises ImportFinished.
        /// </summary>
        public void btn_openMIF_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fd;
            if (ShowOpenMIFDialog(out fd, false))
            {
                try
                {
                    // The progress bar is stopped in bgwOpenMIF_RunWorkerCompleted, or in the
                    // catch blocks here if setting up the worker throws.
                    ProgressBarStart();

                    var bgw = new BackgroundWorker();
                    // WorkerReportsProgress must be true before the importer calls ReportProgress,
                    // or BackgroundWorker throws InvalidOperationException.
                    bgw.WorkerReportsProgress = true;
                    bgw.DoWork += bgwOpenMIF_DoWork;
                    bgw.ProgressChanged += anyBackgroundWorker_ProgressChanged;
                    bgw.RunWorkerCompleted += bgwOpenMIF_RunWorkerCompleted;

                    // The importer is given the worker so that its progress reaches
                    // anyBackgroundWorker_ProgressChanged.
                    var mif = new MainMIFInterface(fd.FileName, XamlFormatProvider, bgw);
                    mif.ImportFinished += mifInterface_ImportFinished;

                    // RunWorkerAsync returns immediately, so the folder below is remembered as
                    // soon as the worker starts, before the import has succeeded.
                    bgw.RunWorkerAsync(mif);
                    cfgManager.SetMIFLastImportPath(Path.GetDirectoryName(fd.FileName), false);
                }
                catch (SFMIFException mife)
                {
                    FGMessageBox.Show(mife.Message);
                    ProgressBarFinish();
                }
                catch (Exception ex)
                {
                    MessageBoxImage img = MessageBoxImage.Error;
                    FGMessageBox.Show(SharedTextResources.Message_UnknownErrorPleaseInformUs, null, MessageBoxButton.OK, img);
                    Console.WriteLine("btn_openMIF_Click:\r\n" + ex);
                    ProgressBarFinish();
                }
            }
        }

        /// <summary>
        /// Runs on a worker thread. e.Result is set only when step 1 completes. If step 1 throws,
        /// the exception is handled here, e.Result stays null, and the completion handler skips
        /// step 2.
        /// </summary>
        private void bgwOpenMIF_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                var mif = e.Argument as MainMIFInterface;
                if (mif != null)
                {
                    mif.ImportStep1Background();
                    e.Result = mif;
                }
            }
            catch (SFMIFException mife)
            {
                FGMessageBox.Show(mife.Message);
            }
            catch (Exception ex)
            {
                MessageBoxImage img = MessageBoxImage.Error;
                FGMessageBox.Show(SharedTextResources.Message_UnknownErrorPleaseInformUs, null, MessageBoxButton.OK, img);
                Console.WriteLine("btn_openMIF_Click:\r\n" + ex);
            }
        }
        /// <summary>
        /// Runs on the UI thread, which is where the RadDocument must be built and assigned.
        /// ProgressBarFinish sits outside the try, so it runs whether step 2 succeeds, fails or is
        /// skipped because e.Result is null.
        /// </summary>
        private void bgwOpenMIF_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                var mif = e.Result as MainMIFInterface;
                if (mif != null)
                {
                    richTextBox_editor.Document = mif.ImportStep2Foreground<RadDocument>();
                    documentType = DocumentType.MIF;
                }
            }
            catch (SFMIFException mife)
            {
                FGMessageBox.Show(mife.Message);
            }
            catch (Exception ex)
            {
                MessageBoxImage img = MessageBoxImage.Error;
                FGMessageBox.Show(SharedTextResources.Message_UnknownErrorPleaseInformUs, null, MessageBoxButton.OK, img);
                Console.WriteLine("btn_openMIF_Click:\r\n" + ex);
            }
            ProgressBarFinish();
        }

        /// <summary>
        /// Moves the finished import's results onto the current tab. For a fresh import (IsUpdate
        /// false), it resets the editor, names the tab, sets the MIF type and swaps images to the
        /// import's original language. For an update it copies the updated container info instead.
        /// Both paths store the XAML, document and container on the tab and mark it unsaved. If
        /// there is no current tab, only the reset and ApplyUpdatedStates happen.
        /// </summary>
        private void mifInterface_ImportFinished(object sender, MainMIFInterface.ImportedEventArgs e)
        {
            var mif = (MainMIFInterface)sender;
            if (!mif.IsUpdate)
            {
                RecallForEmptyDocument();
            }
            var tabObject = CurrentTab;
            var radItem = CurrentTabItem;
            var tabManagement = new sfEditor_.Assist.tabManagement(this);
            mif.ApplyUpdatedStates();
            if (tabObject != null)
            {
                if (!mif.IsUpdate)
                {
                    // For example, a file named Manual.mif gives the tab the name Manual.
                    tabObject.setDocumentName(Path.GetFileNameWithoutExtension(mif.FileName));
                    tabManagement.setTabInformation(tabObject, radItem);
                    tabObject.Type = DocumentType.MIF;
                    imageManager.ReplaceImagesInXamlWithImagesInLanguage(e.Document, e.ContainerImport.OriginalLanguageShort);
                }
                else
                {
                    mif.CopyUpdatedContainerInfo();
                }
                // bgwUpdateMIF_RunWorkerCompleted reads this XAML and then clears it.
                tabObject.ReadOnlyXaml = e.Xaml;
                tabObject.documentSrc = e.Document;
                tabObject.SpecialTypeObject = e.ContainerImport;
                // Marking the tab object and its header unsaved makes btn_saveMIF_Click refuse a
                // MIF save until the document is saved in the database.
                tabObject.setSaveStatus(false);
                tabManagement.tounSaved(radItem);
            }
        }
        /// <summary>
        /// Updates an already imported MIF tab from a new MIF file and does nothing unless IsMif
        /// holds. The chain continues through bgwUpdateMIF_DoWork, bgwUpdateMIF_RunWorkerCompleted,
        /// a validation worker, and finally bgwValidateMIFXAML_RunWorkerCompleted.
        /// </summary>
        public void btn_updateMIF_Click(object sender, RoutedEventArgs e)
        {
            if (IsMif)
            {
                OpenFileDialog fd;
                if (ShowOpenMIFDialog(out fd, true))
                {
                    try
                    {
                        // The answer is compared with MessageBoxResult.Yes by integer value, and
                        // any other answer leaves updatepics false.
                        bool updatepics = (int)FGMessageBox.Show(SharedTextResources.Editor_msgUpdatePictures, SharedTextResources.Editor_msgUpdatePictures_Title,
                            MessageBoxButton.YesNo) == (int)MessageBoxResult.Yes;

                        ProgressBarStart();
                        var bgw = new BackgroundWorker();
                        bgw.WorkerReportsProgress = true;
                        bgw.DoWork += bgwUpdateMIF_DoWork;
                        bgw.ProgressChanged += anyBackgroundWorker_ProgressChanged;
                        bgw.RunWorkerCompleted += bgwUpdateMIF_RunWorkerCompleted;

                        // Unlike a fresh import, the importer gets the book id, tree, picture
                        // choice and selected language, so it can match the file against existing
                        // content.
                        var mif = new MainMIFInterface(fd.FileName, XamlFormatProvider, bookId, Tree, updatepics, getSelectedShortLang(), bgw);
                        mif.ImportFinished += mifInterface_ImportFinished;
                        
                        bgw.RunWorkerAsync(mif);

                        
                        // Passing true stores the folder under the update path, the same one
                        // ShowOpenMIFDialog read with update set to true.
                        cfgManager.SetMIFLastImportPath(Path.GetDirectoryName(fd.FileName), true);
                    }
                    catch (SFMIFException mife)
                    {
                        FGMessageBox.Show(mife.Message);
                        ProgressBarFinish();
                    }
                    catch (Exception ex)
                    {
                        MessageBoxImage img = MessageBoxImage.Error;
                        FGMessageBox.Show(SharedTextResources.Message_UnknownErrorPleaseInformUs, null, MessageBoxButton.OK, img);
                        Console.WriteLine("btn_updateMIF_Click:\r\n" + ex);
                        ProgressBarFinish();
                    }
                }
            }
        }


        /// <summary>
        /// This is the update counterpart of bgwOpenMIF_DoWork. e.Result is left null when the
        /// argument is missing or step 1 throws, and the completion handler then only stops the
        /// progress bar.
        /// </summary>
        private void bgwUpdateMIF_DoWork(object sender, DoWorkEventArgs e)
        {
            var mif = e.Argument as MainMIFInterface;
            if (mif != null)
            {
                try
                {
                    mif.ImportStep1Background();
                    e.Result = mif;
                }
                catch (SFMIFException mife)
                {
                    FGMessageBox.Show(mife.Message);
                }
                catch (Exception ex)
                {
                    MessageBoxImage img = MessageBoxImage.Error;
                    FGMessageBox.Show(SharedTextResources.Message_UnknownErrorPleaseInformUs, null, MessageBoxButton.OK, img);
                    Console.WriteLine("bgwUpdateMIF_DoWork:\r\n" + ex);
                }
            }
        }

        /// <summary>
        /// Builds the merged XAML for an update. The source is the tab's ReadOnlyXaml if it is
        /// present; otherwise the freshly built document is exported. Each existing tag's paragraph
        /// is replaced, the modules are synced, and everything is packed into AsyncLoadSaveArgs for
        /// a second worker that validates the result.
        /// </summary>
        private void bgwUpdateMIF_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var mif = e.Result as MainMIFInterface;
            if (mif != null)
            {
                try
                {
                    var tabObject = CurrentTab;
                    var doc = mif.ImportStep2Foreground<RadDocument>();
                    string mifXamlData;
                    // After the source XAML is taken from the tab, ReadOnlyXaml is cleared. It is
                    // set again to the merged result further down.
                    if (!string.IsNullOrEmpty(tabObject.ReadOnlyXaml))
                    {
                        mifXamlData = tabObject.ReadOnlyXaml;
                        tabObject.ReadOnlyXaml = null;
                    }
                    else
                    {
                        mifXamlData = xamlFormatProvider.Export(doc);
                    }
                    
                    var validator = new XamlValidator(mifXamlData, bookId, DocumentTree.TextBlock);

                    //Update existing para
                    foreach (var tag in mif.TagsExisting)
                    {
                        validator.UpdateParagraphInnerXaml(
                            tag,
                            mif.GetExistingParaXaml(tag));
                    }

                    //Sync modules
                    validator.SyncXaml();
                    // The synced XAML is taken back from the validator, so the args and the tab
                    // both carry the merged text rather than the source.
                    mifXamlData = validator.XAML;

                    // SpecialDocumentId links the validated document to the importer's target
                    // document id, and the validator travels along so the completion handler can
                    // read its module lists.
                    var args = new AsyncLoadSaveArgs()
                    {
                        BookId = bookId,
                        DocTypeInfo = new DocumentTypeInfo()
                        {
                            SpecialDocumentId = mif.TargetFMDocumentId,
                            Type = DocumentType.MIF
                        },
                        IntermediateXaml = mifXamlData,
                        Tree = DocumentTree.TextBlock,
                        Langshort = getSelectedShortLang(),
                        TabManagement = new sfEditor_.Assist.tabManagement(this),
                        TabObject = tabObject,
                        XamlValidator = validator
                    };
                    args.TabObject.ReadOnlyXaml = mifXamlData;

                    // The DoWork and ProgressChanged handlers are the general validation ones;
                    // only the completion handler is specific to MIF.
                    var wrapper = new BackgroundWorkerWrapper();
                    var bgw = new BackgroundWorker();
                    wrapper.BackgroundWorker = bgw;
                    bgw.DoWork += bgwValidateXAML_DoWork;
                    bgw.ProgressChanged += bgwValidateXAML_ProgressChanged;
                    bgw.RunWorkerCompleted += bgwValidateMIFXAML_RunWorkerCompleted;
                    ProgressBarStart();
                    bgw.WorkerReportsProgress = true;
                    args.wrapper = wrapper;

                    // The progress bar started here is stopped in
                    // bgwValidateMIFXAML_RunWorkerCompleted.
                    bgw.RunWorkerAsync(args);
                }
                catch (SFMIFException mife)
                {
                    FGMessageBox.Show(mife.Message);
                    ProgressBarFinish();
                }
                catch (Exception ex)
                {
                    MessageBoxImage img = MessageBoxImage.Error;
                    FGMessageBox.Show(SharedTextResources.Message_UnknownErrorPleaseInformUs, null, MessageBoxButton.OK, img);
                    Console.WriteLine("bgwUpdateMIF_RunWorkerCompleted:\r\n" + ex);
                    ProgressBarFinish();
                }
            }
            else
            {
                ProgressBarFinish();
            }
            
        }

        /// <summary>
        /// Expects the AsyncLoadSaveArgs back in e.Result. It builds the display document from
        /// DisplayXaml plus the validator's module XAMLs and names, swaps in images for the
        /// selected language, and shows the document. The tab is then marked unsaved and
        /// style-bounds problems are reported.
        /// </summary>
        private void bgwValidateMIFXAML_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var args = e.Result as AsyncLoadSaveArgs;
            if (args != null)
            {
                RadDocument data = setXaml(args.DisplayXaml, args.XamlValidator.ModuleXamls, args.XamlValidator.ModuleNames);
                imageManager.ReplaceImagesInXamlWithImagesInLanguage(data, getSelectedShortLang());
                richTextBox_editor.Document = data;
                ProgressBarFinish();
                updateLabel_KindOfDocument(args.TabObject.BookId);
                // This is called after the new document is assigned, because the assignment
                // replaces the content the scroll position and caret refer to.
                RestoreScrollingAndCaret();
                args.TabObject.setSaveStatus(false);
                args.TabManagement.tounSaved(CurrentTabItem);

                NotifyStyleBoundsError(args);
            }
            else
            {
                ErrorInLogMessage();   
            }
        }

        /// <summary>
        /// Starts an IDML import. Instead of a progress bar, the main window is disabled while the
        /// worker runs and is enabled again in bgwOpenIDML_RunWorkerCompleted.
        /// </summary>
        public void btn_openIDML_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = helperFunc.SafeOpenFileDialog(
                "",
                SharedTextResources.idmlFilter,
                false,
                cfgManager.GetIDMLLastImportPath()
                );
            // The if has no braces, so the whole try/catch is its body and nothing runs when the
            // dialog is cancelled.
            if (ofd.ShowDialog() == true)
                try
                {
                    var bgw = new BackgroundWorker() { WorkerReportsProgress = true };
                    bgw.DoWork += bgwOpenIDML_DoWork;
                    bgw.RunWorkerCompleted += bgwOpenIDML_RunWorkerCompleted;
                    // The importer is built before the window is disabled, so an exception from
                    // its constructor leaves the window enabled.
                    var idml = new IDMLMainInterface(ofd.FileName, this, XamlFormatProvider);
                    main().SetEnabled(false, true);
                    bgw.RunWorkerAsync(idml);
                }
                catch (IDMLException idmle)
                {
                    MessageBoxImage messageIcon = MessageBoxImage.Error;
                    FGMessageBox.Show(idmle.Message, null, MessageBoxButton.OK, messageIcon);
                }
                catch (Exception ex)
                {
                    SimpleHelper.LogExceptionAndMethod(ex);
                    ErrorInLogMessage();
                }

        }

        /// <summary>
        /// If step 1 throws, e.Result stays null, so the completion handler skips step 2 but still
        /// enables the window again.
        /// </summary>
        private void bgwOpenIDML_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ((IDMLMainInterface)e.Argument).ImportStep1Background();
                e.Result = e.Argument;
            }
            catch (IDMLException idmle)
            {
                MessageBoxImage messageIcon = MessageBoxImage.Error;
                FGMessageBox.Show(idmle.Message, null, MessageBoxButton.OK, messageIcon);
            }
            catch (Exception ex)
            {
                SimpleHelper.LogExceptionAndMethod(ex);
                ErrorInLogMessage();
            }
        }

        private void bgwOpenIDML_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var idml = e.Result as IDMLMainInterface;
            if (idml != null)
            {
                try
                {
                    richTextBox_editor.Document = idml.ImportStep2Foreground();
                    // The import folder is remembered only after step 2 succeeds, and it comes
                    // from the importer's ImportDirectory rather than the dialog.
                    cfgManager.SetIDMLLastImportPath(idml.ImportDirectory);
                    documentType = DocumentType.IDML;
                }
                catch (IDMLException idmle)
                {
                    MessageBoxImage messageIcon = MessageBoxImage.Error;
                    FGMessageBox.Show(idmle.Message, null, MessageBoxButton.OK, messageIcon);
                }
                catch (Exception ex)
                {
                    SimpleHelper.LogExceptionAndMethod(ex);
                    ErrorInLogMessage();
                }
            }
            // This sits outside the null check and the try, so the window is enabled again after
            // every completion, including failed ones.
            main().SetEnabled(true);
        }

        /// <summary>
        /// The XLIFF import mirrors the IDML flow with the XLIFF importer and exception types.
        /// </summary>
        public void btn_openXLIFF_Click(object sender, RoutedEventArgs e)
        { 
            OpenFileDialog ofd = helperFunc.SafeOpenFileDialog(
                "",
                SharedTextResources.xliffFilter,
                false,
                cfgManager.GetXLIFFLastImportPath()
                );
            if (ofd.ShowDialog() == true)
                try
                {
                    var bgw = new BackgroundWorker() { WorkerReportsProgress = true };
                    bgw.DoWork += bgwOpenXLIFF_DoWork;
                    bgw.RunWorkerCompleted += bgwOpenXLIFF_RunWorkerCompleted;
                    var xliff = new XLIFFMainInterface(ofd.FileName, this, XamlFormatProvider);
                    main().SetEnabled(false, true);
                    bgw.RunWorkerAsync(xliff);
                }
                catch (XLIFFException xliffe)
                {
                    MessageBoxImage messageIcon = MessageBoxImage.Error;
                    FGMessageBox.Show(xliffe.Message, null, MessageBoxButton.OK, messageIcon);
                }
                catch (Exception ex)
                {
                    SimpleHelper.LogExceptionAndMethod(ex);
                    ErrorInLogMessage();
                }
        }
        /// <summary>
        /// If step 1 throws, e.Result stays null; bgwOpenXLIFF_RunWorkerCompleted then skips step 2
        /// and only enables the window again.
        /// </summary>
        private void bgwOpenXLIFF_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ((XLIFFMainInterface)e.Argument).ImportStep1Background();
                e.Result = e.Argument;
            }
            catch (XLIFFException xliffe)
            {
                MessageBoxImage messageIcon = MessageBoxImage.Error;
                FGMessageBox.Show(xliffe.Message, null, MessageBoxButton.OK, messageIcon);
            }
            catch (Exception ex)
            {
                SimpleHelper.LogExceptionAndMethod(ex);
                ErrorInLogMessage();
            }
        }

        private void bgwOpenXLIFF_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var xliff = e.Result as XLIFFMainInterface;
            if (xliff != null)
            {
                try
                {
                    richTextBox_editor.Document = xliff.ImportStep2Foreground();
                    // The XLIFF import folder is remembered only after step 2 succeeds.
                    cfgManager.SetXLIFFLastImportPath(xliff.ImportDirectory);
                    documentType = DocumentType.XLIFF;
                }
                catch (XLIFFException idmle)
                {
                    MessageBoxImage messageIcon = MessageBoxImage.Error;
                    FGMessageBox.Show(idmle.Message, null, MessageBoxButton.OK, messageIcon);
                }
                catch (Exception ex)
                {
                    SimpleHelper.LogExceptionAndMethod(ex);
                    ErrorInLogMessage();
                }
            }
            // The window is enabled again whether or not step 2 ran or succeeded.
            main().SetEnabled(true);
        }


        /// <summary>
        /// Delegates to FGMessageBox.ShowErrorDetailsInLog. The import handlers use it after an
        /// exception has been passed to LogExceptionAndMethod.
        /// </summary>
        private void ErrorInLogMessage()
        {
            FGMessageBox.ShowErrorDetailsInLog();
        }
        /// <summary>
        /// Public entry to recallForEmptyDocument. mifInterface_ImportFinished calls it before a
        /// fresh, non-update MIF import fills the tab.
        /// </summary>
        public void RecallForEmptyDocument()
        {
            recallForEmptyDocument();
        }
        #region SaveFromButtons

        /// <summary>
        /// Writes the current tab back to MIF. Three conditions must hold: the tab's
        /// SpecialTypeObject is a MIFContainer, which only MIF imports set; the tab is saved; and
        /// the book's save state is SegmentsSaved. If the first fails, the user is told the
        /// document is not from MIF; if either of the others fails, the user is asked to save in
        /// the database first.
        /// </summary>
        private void btn_saveMIF_Click(object sender, RoutedEventArgs e)
        {
            var lang = getSelectedShortLang();
            var tabObject = CurrentTab;
            var mifContainer = tabObject.SpecialTypeObject as MIFContainer;

            if (mifContainer != null) // MIF
            {
                // Right after an import or update the tab is marked unsaved, so this test fails
                // until the document has been saved.
                if (tabObject.getSaveStatus() && XamlValidator.GetBookSaveStatus(bookId) == (int)BookSaveState.SegmentsSaved)
                {
                    SaveMIF(lang, tabObject.BookId, tabObject.Tree, tabObject.getDocumentName(), mifContainer);
                }
                else
                {
                    FirstSaveDocumentInDatabaseMsg();
                }
            }
            else
            {
                MessageBox.Show(SharedTextResources.Editor_msgDocumentNotFromMIF);
            }
        }

        /// <summary>
        /// Static because it uses no instance state; it only shows the fixed message.
        /// </summary>
        private static void FirstSaveDocumentInDatabaseMsg()
        {
            MessageBox.Show(SharedTextResources.Editor_msgFirstSaveDocumentInDatabase);
        }

        #endregion
    }
}
