/*
 * Closes document tabs, saves the current document to the database, and keeps the editor's
 * language list and spell-check dictionary in step with the selected language. A database save
 * runs in stages: the click handler checks the language and the inserted images, then builds a
 * XamlValidator and packs everything into an AsyncLoadSaveArgs. A first BackgroundWorker writes
 * the document. Its completion handler either starts a second validation worker or, for a save
 * caused by a language change, stores the result directly. The last handler reloads the editor
 * from the validated XAML. These stages share bookId, Tree, currentTab, the selected tab and the
 * progress bar, so they must run in this order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.ComponentModel;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.IO;

using sfEditor_.Assist;
using sfEditor_;
using sfEditor_.XMLSchema;
using System.Xml.Linq;
using Microsoft.Win32;


using System.Security.Permissions;
using SingleFeeder;


using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.FormatProviders.Xaml;
using Telerik.Windows.Documents.FormatProviders.Pdf;
using Telerik.Windows.Documents.UI;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Telerik.Windows.Documents.Proofing;
using Telerik.Windows.Controls.RichTextBoxUI;

namespace sfEditor_
{
    public partial class Editor : System.Windows.Controls.UserControl, IEditorImageClient
    {
        #region Private fields

        #endregion

        #region Public properties


        /// <summary>
        /// Both save handlers check this flag first and show NotifyCannotSave instead of saving
        /// when it is set.
        /// </summary>
        public bool IsReadOnlyDocument { get { return isReadOnlyDocument; } }
        #endregion

        #region Private methods

        #region Load and Save

        /// <summary>
        /// Acts only when the sender is a RadRibbonButton whose Tag is a RadTabItem whose Tag is a
        /// tabObject; any other shape does nothing. The "EmptyDocument" placeholder and named
        /// documents both ask Yes/No/Cancel when unsaved. Cancel always keeps the tab open. No
        /// always closes it without saving. Yes saves first: a named document goes through
        /// btnSave_Click, and the placeholder goes through the save-under dialog.
        /// </summary>
        public void btn_close_document_Click(object sender, RoutedEventArgs e)
        {
            // Only used to unload the ruler content once the last tab has been closed.
            tabManagement tm = new tabManagement(this);
            RadRibbonButton rb = sender as RadRibbonButton;
            if (rb != null)
            {
                RadTabItem rti = rb.Tag as RadTabItem;
                if (rti != null)
                {
                    tabObject to = rti.Tag as tabObject;
                    if (to != null)
                    {
                        bool lastDoc = false;
                        string documentName = to.getDocumentName();
                        // Taken before any removal, because afterwards the count would already be
                        // zero. A count of 1 means the tab being closed is the only one.
                        if (tab_documents.Items.Count == 1) lastDoc = true;

                        if (!string.Equals(documentName, "EmptyDocument"))
                        {
                            if (to.getSaveStatus() == false)
                            {
                                MessageBoxResult result = MessageBox.Show(SharedTextResources.Editor_msgDocumentHasChangedSaveNow, SharedTextResources.Editor_msgDocumentHasChangedSaveNow_Title, MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation);
                                if (result == MessageBoxResult.Yes)
                                {
                                    try
                                    {
                                        // A fresh CancelEventArgs is passed to btnSave_Click as
                                        // the sender. If Cancel comes back set, the method returns
                                        // and the tab stays open.
                                        System.ComponentModel.CancelEventArgs saveEventArgs = new System.ComponentModel.CancelEventArgs();
                                        btnSave_Click(saveEventArgs, e, getXaml(richTextBox_editor.Document));
                                        if (saveEventArgs.Cancel)
                                        {
                                            return;
                                        }
                                        else
                                        {
                                            currentDocumentSaved = true;
                                            RemoveTabItem(rti);
                                        }
                                    }
                                    catch (OutOfMemoryException)
                                    {
                                        // An out-of-memory error during the save skips
                                        // RemoveTabItem, so the tab is not removed.
                                        HandleMemoryException();
                                    }
                                }
                                else if (result == MessageBoxResult.No)
                                {

                                    currentDocumentSaved = true;
                                    RemoveTabItem(rti);
                                }
                                else if (result == MessageBoxResult.Cancel)
                                {
                                    return;
                                }
                            }
                            else
                            {
                                currentDocumentSaved = true;
                                RemoveTabItem(rti);
                            }
                            // A Cancel answer returned earlier, so this unload runs only after the
                            // closing branch was taken.
                            if (lastDoc)
                                tm.unloadContent(editor_documentRuler);
                        }
                        else
                        {
                            if (to.getSaveStatus() == false)
                            {
                                MessageBoxResult result = MessageBox.Show(SharedTextResources.Editor_msgDocumentHasChangedSaveNow, SharedTextResources.Editor_msgDocumentHasChangedSaveNow_Title, MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation);
                                if (result == MessageBoxResult.Yes)
                                {
                                    string proposal = to.ProposeDocumentName();
                                    // The placeholder has no book yet, so the save-under dialog
                                    // opens with null XAML and a name proposed by the tab.
                                    // Canceling that dialog leaves the tab open.
                                    SaveUnderResult newValues = this.recallSaveUnder.Invoke(Tree, bookId, GetCurrentStylesheetId(), getSelectedShortLang(), null, proposal);
                                    if (newValues.Canceled) return;

                                    RemoveTabItem(rti);
                                }
                                else if (result == MessageBoxResult.No)
                                {
                                    RemoveTabItem(rti);
                                }
                                else if (result == MessageBoxResult.Cancel)
                                {
                                    return;
                                }
                            }
                            else
                            {
                                RemoveTabItem(rti);
                            }

                            if (lastDoc)
                                tm.unloadContent(editor_documentRuler);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the tab from the control first, then releases the tab's special-type container.
        /// The container types are tested in order: Office, MIF, IDML, then XLIFF. The first three
        /// are disposed, while an XLIFF container is closed instead. A tab with no matching
        /// container just loses its references before the forced collection.
        /// </summary>
        private void RemoveTabItem(RadTabItem ItemToRemove)
        {
            tab_documents.Items.Remove(ItemToRemove);
            tabObject to = ItemToRemove.Tag as tabObject;
            if (to != null)
            {
                // Records the generation the tabObject currently lives in, so the first collection
                // targets up to that generation. A finalizer pass and a full collection follow.
                int gcCall = GC.GetGeneration(to);
                OfficeContainer container;
                if ((container = to.SpecialTypeObject as OfficeContainer) != null)
                {
                    container.Dispose();
                }
                else
                {
                    MIFContainer mifContainer;
                    if ((mifContainer = to.SpecialTypeObject as MIFContainer) != null)
                    {
                        mifContainer.Dispose();
                    }
                    else
                    {
                        IDMLContainer idmlContainer;
                        if ((idmlContainer = to.SpecialTypeObject as IDMLContainer) != null)
                        {
                            idmlContainer.Dispose();
                        }
                        else
                        {
                            XLIFFContainer xliffContainer;
                            if ((xliffContainer = to.SpecialTypeObject as XLIFFContainer) != null)
                            {
                                xliffContainer.Close();
                            }
                        }
                    }
                }

                to = null;
                ItemToRemove = null;
                // currentTab is cleared whichever tab was removed.
                currentTab = null;
                GC.Collect(gcCall);
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
            // The ribbon is enabled only while at least one tab remains. When none are left, the
            // document-kind label is reset with -1.
            RibbonSetEnabled(tab_documents.Items.Count > 0);
            if (tab_documents.Items.Count == 0)
            {
                updateLabel_KindOfDocument(-1);
            }
        }

        /// <summary>
        /// Saves the selected tab's document into the database. Only the base language may be
        /// saved, and the user must confirm with OK. Inserted images are checked and hyperlink
        /// ranges copied to tags before the XAML is taken. Then either btnSave_Click or the save-as
        /// dialog settles the book id. Finally a XamlValidator is handed to SaveSentencesInDbAsync,
        /// which continues the work in the background.
        /// </summary>
        private void btn_save_sentences_in_database_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            if (main != null)
            {
                if (!IsReadOnlyDocument)
                {

                    LanguageWrapper selectedLanguage = GetSelectedLanguage();
                    // Saving from a translation is refused; the message names the base language so
                    // the user knows which one to switch to.
                    if (!selectedLanguage.IsBaseLanguage)
                    {
                        Mouse.OverrideCursor = null;
                        FGMessageBox.Show(
                            string.Format(SharedTextResources.msgDocumentSaveOnlyBaseLanguage_Format, dbmanager.GetBaseLanguageLong()),
                            SharedTextResources.msgDocumentSaveOnlyBaseLanguage_Header, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
                        return;
                    }

                    if (FGMessageBox.Show(
                        string.Format(SharedTextResources.Editor_msgDocumentSaveWithLanguage_Format, selectedLanguage.LanguageLong),
                        SharedTextResources.Save, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk, MessageBoxResult.OK) == MessageBoxResult.OK)
                    {
                        string log_menu = "titlebar/save_sentences_in_database";
                        main().setStatusLabelAndStatusProgress(null, true, true, log_target.ALL, log_formatting.NONE);
                        tabObject to = (tabObject)((tab_documents.SelectedItem as RadTabItem).Tag);
                        // Turned off so that the write worker skips
                        // ShowTranslationUnitsInSatellite for this save.
                        to.ApplyShowInSatelliteState = false;

                        // Starts from the tab's stored read-only XAML when there is one.
                        // checkInsertedImages receives it by ref and may replace it.
                        var xaml = to.ReadOnlyXaml;
                        HashSet<int> crcsOfMergedImages;
                        Dictionary<string, List<string>> crcGroupsOfMergedImages;
                        // A false result aborts the save with an error message. The set of image
                        // CRCs is used for a new book below, and the CRC groups travel with the
                        // args to the completion handler.
                        if (!checkInsertedImages(richTextBox_editor.ActiveDocumentEditor.Document, false, out crcsOfMergedImages, out crcGroupsOfMergedImages, ref xaml))
                        {
                            FGMessageBox.Show(SharedTextResources.Editor_msgDocumentSaveWasAborted, SharedTextResources.Editor_msgDocumentSaveWasAborted_Title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                            ProgressBarFinish();
                            return;
                        }

                        // Hyperlink ranges are copied to tags here and rebuilt by
                        // RestoreHyperlinkRanges on the document that is reloaded after
                        // validation.
                        DocumentSegmentation.CopyHyperlinkRangesToTags(richTextBox_editor.ActiveDocumentEditor.Document);

                        // Captured before btnSave_Click because that call can change bookId.
                        // Example: a book at 0 becomes 42 during the call, so newBook is true and
                        // bookId > 0, and the merged images' picture sets are attached to book 42.
                        var newBook = bookId <= 0;
                        try
                        {
                            // Stored read-only XAML is consumed once and then cleared on the tab.
                            // Without it, the live editor document is serialized.
                            if (String.IsNullOrEmpty(xaml))
                                xaml = getXaml(richTextBox_editor.Document, true);
                            else
                                to.ReadOnlyXaml = null;

                            // Heading paragraphs are marked for the table of contents only when
                            // the ribbon button itself started the save, not when this handler is
                            // called with another sender.
                            if (sender == btn_save_sentences_in_database)
                            {
                                var rangeHelper = new SFRangeHelper(richTextBox_editor.Document);
                                rangeHelper.MarkHeadingParagraphsForToc();
                            }


                            if (sender != null && e != null)
                            {
                                btnSave_Click(sender, e, xaml);
                                // A Source of false means the save was canceled, as
                                // btn_save_as_Click sets it when its dialog is canceled. The XAML
                                // is released and nothing is written.
                                if (e.Source is bool && !(bool)e.Source)
                                {
                                    Mouse.OverrideCursor = null;
                                    helperFunc.ClearAndGarbageCollect(ref xaml);
                                    return;
                                }                                                       
                                
                                if (newBook && bookId > 0)
                                {
                                    imageManager.AddPictureSetsToBook(bookId, crcsOfMergedImages);
                                }

                            }
                            tabManagement tm = new tabManagement(this);

                            string lan = getSelectedShortLang();

                            // With no book id yet, the id, name and tree are taken from the tab.
                            // If the tab still reports -1, the document has never been stored, so
                            // the save-as dialog takes over. Example: a new tab with BookId -1
                            // goes to btn_save_as_Click and returns.
                            if (bookId < 1)
                            {
                                bookId = to.BookId;
                                bookName = to.getDocumentName();
                                Tree = to.Tree;

                                if (bookId == -1)
                                {
                                    Mouse.OverrideCursor = null;
                                    btn_save_as_Click(sender, e, xaml);
                                    helperFunc.ClearAndGarbageCollect(ref xaml);
                                    return;
                                }
                            }

                            // The validator keeps what it needs from the XAML, so the large string
                            // is released right after construction to lower peak memory.
                            var validator = new XamlValidator(xaml, bookId, Tree);
                            helperFunc.ClearAndGarbageCollect(ref xaml);
                            // Read again because the dialogs run before this point.
                            lan = getSelectedShortLang();

                            // Paired with RestoreScrollingAndCaret in the validated completion
                            // handler, which runs after the editor document has been replaced.
                            BufferScrollingAndCaret(false);
                            // The args object carries the language, validator, tab management and
                            // tab through every background stage. CrcsOfMergedImages receives the
                            // CRC groups, not the CRC set.
                            AsyncLoadSaveArgs args = new AsyncLoadSaveArgs() { 
                                Langshort = lan, XamlValidator = validator, TabManagement = tm, TabObject = to,
                                CrcsOfMergedImages = crcGroupsOfMergedImages
                            };
                            // Returns as soon as the worker is started. The worker reaches the
                            // validator through args, so clearing the local reference here does
                            // not stop the write.
                            SaveSentencesInDbAsync(args);
                            helperFunc.ClearAndGarbageCollect(ref validator);
                        }
                        catch (OutOfMemoryException)
                        {
                            HandleMemoryException();
                        }
                        catch (Exception ex)
                        {
                            Mouse.OverrideCursor = null;
                            main().setStatusLabelAndStatusProgress(null, false, false, log_target.EXCEPTION, log_formatting.NONE);
                            SimpleHelper.LogExceptionAndMethod(ex);
                        }
                    }
                }
                else
                {
                    NotifyCannotSave();
                }
            }
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// The message includes the combo box's selected language text, or an empty string when
        /// nothing is selected.
        /// </summary>
        private void NotifyCannotSave()
        {
            MessageBox.Show(string.Format(SharedTextResources.Editor_msgDocumentCouldNotBeSaved_Format, 
                (cmbAllUsedLanguages.SelectedItem != null ? cmbAllUsedLanguages.SelectedItem.ToString() : string.Empty)));
        }

        /// <summary>
        /// Creates a new BackgroundWorker for each save, with progress handled by
        /// anyBackgroundWorker_ProgressChanged. The write happens on the worker thread, and the
        /// completion handler continues on the UI thread. Out of memory while starting the worker
        /// goes to HandleMemoryException.
        /// </summary>
        private bool SaveSentencesInDbAsync(AsyncLoadSaveArgs args)
        {
            bool ok = true;
            try
            {
                var doSync = currentTab == args.TabObject;

                BackgroundWorker bgwWriteToDb = new BackgroundWorker();
                bgwWriteToDb.WorkerReportsProgress = true;
                bgwWriteToDb.DoWork += new DoWorkEventHandler(bgwWriteDocumentInDb_DoWork);
                bgwWriteToDb.ProgressChanged += new ProgressChangedEventHandler(anyBackgroundWorker_ProgressChanged);
                bgwWriteToDb.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwWriteDocumentInDb_RunWorkerCompleted);
                ProgressBarStart();
                // The XAML fields are emptied before the worker starts, so the completion stages
                // only see what this run produces.
                args.DisplayXaml = string.Empty;
                args.IntermediateXaml = string.Empty;
                bgwWriteToDb.RunWorkerAsync(args);
            }
            catch (OutOfMemoryException)
            {
                
                HandleMemoryException();
            }

            return ok;
        }

        /// <summary>
        /// A null result means the write did not finish: DoWork sets Result only on success. In
        /// that case only the progress bar is finished. On success, DOCX and MIF containers get
        /// picture-set ids for the merged images. Then either the validation stage starts, or a
        /// save caused by a language change is completed directly.
        /// </summary>
        private void bgwWriteDocumentInDb_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            AsyncLoadSaveArgs args = e.Result as AsyncLoadSaveArgs;
            if (args != null)
            {
                try
                {
                    var to = args.TabObject;
                    var docxContainer = to.SpecialTypeObject as DOCXContainer;
                    if (docxContainer != null)
                    {
                        docxContainer.AssignPictureSetIds((to.BookId), args.CrcsOfMergedImages);
                    }
                    else
                    {
                        MIFContainer mifContainer;
                        if ((mifContainer = to.SpecialTypeObject as MIFContainer) != null)
                        {
                            mifContainer.AssignPictureSetIds((to.BookId), args.CrcsOfMergedImages);
                            // A MIF container with a pending variable set updates its default
                            // variable value set once the picture sets are assigned.
                            if (mifContainer.VariableSetPending)
                            {
                                mifContainer.UpdateDefaultVariableValueSet(false);
                            }
                        }
                    }

                    // With no language-change arguments, this is an ordinary save. It continues to
                    // validation only if the saved tab is still the selected one.
                    if (args.LanguageChangedEventArgs == null)
                    {
                        var currentlyActiveTo = (tabObject)(tab_documents.SelectedItem as RadTabItem).Tag;
                        if (currentlyActiveTo == to)
                        {
                            main().refreshUCUsing();

                            // The wrapper is stored on the args so that the validation worker
                            // reports through the same BackgroundWorker. Its completion handler,
                            // bgwWriteDocumentInDbValidated_RunWorkerCompleted, reloads the
                            // editor.
                            BackgroundWorkerWrapper wrapper = new BackgroundWorkerWrapper();
                            BackgroundWorker bgwValidateXAML = new BackgroundWorker();
                            wrapper.BackgroundWorker = bgwValidateXAML;
                            args.wrapper = wrapper;
                            bgwValidateXAML.DoWork += new DoWorkEventHandler(bgwValidateXAML_DoWork);
                            bgwValidateXAML.ProgressChanged += new ProgressChangedEventHandler(bgwValidateXAML_ProgressChanged);
                            bgwValidateXAML.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwWriteDocumentInDbValidated_RunWorkerCompleted);
                            ProgressBarStart();
                            bgwValidateXAML.WorkerReportsProgress = true;
                            bgwValidateXAML.RunWorkerAsync(args);
                            int i = to.BookId;
                            // The saved book is added to the main window's selection under its
                            // name, id and database category.
                            DocumentNode n = new DocumentNode(to.getDocumentName(), i, dbmanager.GetDocumentCategoryId(i));
                            main().AddSelectedBook(n, to.Tree);
                        }
                    }
                    else 
                    {
                        // A save caused by a language change skips validation. The intermediate
                        // XAML goes straight to the tab's own save callback, and SavedTabAsync is
                        // then raised with the original language-change arguments.
                        Action<string, bool, string, int, DocumentTree, bool, tabObject> save = to.getSaveRecall();

                        save(args.IntermediateXaml, true, to.getLang(), to.BookId, to.Tree, true, to);
                        to.setSaveStatus(true);
                        to.setIsSaving(false);
                        ProgressBarFinish();

                        if (SavedTabAsync != null)
                        {
                            this.SavedTabAsync.Invoke(this, args.LanguageChangedEventArgs);
                        }
                    }                
                }
                catch (OutOfMemoryException)
                {                   
                    HandleMemoryException();
                    ProgressBarFinish();
                }
                catch (Exception ex)
                {
                    SimpleHelper.LogExceptionAndMethod(ex);

                    MessageBoxImage mgBoxImg = MessageBoxImage.Error;
                    FGMessageBox.Show(SharedTextResources.Message_UnknownErrorPleaseInformUs, null, MessageBoxButton.OK, mgBoxImg, MessageBoxResult.OK);
                    ProgressBarFinish();
                }
            }
            else ProgressBarFinish();
        }

        /// <summary>
        /// Final stage of a database save. If the saved tab is closed or no longer selected, its
        /// XAML is stored through the tab's callback and the editor is left alone. Otherwise the
        /// document is rebuilt from the display XAML and module XAMLs. Table-of-contents, hyperlink
        /// and variant ranges are restored, language images are swapped in, and the caret position
        /// is restored.
        /// </summary>
        private void bgwWriteDocumentInDbValidated_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            AsyncLoadSaveArgs args = e.Result as AsyncLoadSaveArgs;
            if (args != null)
            {
                try
                {
                    string log_menu = "titlebar/save_sentences_in_database";
                    // When another tab was selected meanwhile, the saved document is not loaded
                    // into the editor; its XAML is stored under the saved tab's own book and tree
                    // and only that tab is marked as saved.
                    var savedItem = tab_documents.Items.OfType<RadTabItem>().FirstOrDefault(t => (t.Tag as tabObject) == args.TabObject);
                    // savedItem is null when the tab was closed while the workers ran. In that
                    // case nothing is marked as saved.
                    if (savedItem == null || savedItem != tab_documents.SelectedItem)
                    {
                        args.DisplayXaml = null;
                        args.XamlValidator = null;
                        args.TabObject.getSaveRecall()(args.IntermediateXaml, true, args.Langshort, args.TabObject.BookId, args.TabObject.Tree, false, args.TabObject);
                        args.IntermediateXaml = null;
                        if (savedItem != null)
                        {
                            args.TabManagement.toSaved(savedItem);
                            args.TabObject.setSaveStatus(true);
                        }
                        ProgressBarFinish();
                        main().setStatusLabelAndStatusProgress(null, false, false, log_target.ALL, log_formatting.NONE);
                        return;
                    }

                    // The display XAML and the validator's module XAMLs and names together form
                    // the new editor document.
                    Telerik.Windows.Documents.Model.RadDocument doc = setXaml(
                        args.DisplayXaml, args.XamlValidator.ModuleXamls, args.XamlValidator.ModuleNames);
                    // The large strings and the validator are dropped before collecting, so their
                    // memory can be reclaimed while the document is built.
                    args.DisplayXaml = null;
                    args.XamlValidator = null;
                    GC.Collect();

                    // Headings must be marked before CreateTocRanges, which builds the
                    // table-of-contents ranges from them.
                    var rangeHelper = new SFRangeHelper(doc);
                    rangeHelper.MarkHeadingParagraphsForToc();
                    rangeHelper.CreateTocRanges();

                    DocumentSegmentation.RestoreHyperlinkRanges(doc);
                    // Variant ranges use the DOCX container. For any other container type, the
                    // cast passes null.
                    DocumentSegmentation.RestoreVariantRanges(doc, args.TabObject.SpecialTypeObject as DOCXContainer);

                    richTextBox_editor.Document = doc;

                    ProgressBarFinish();

                    // Editor-level bookId, Tree and CurrentTab are used here, because this point
                    // is reached only when the saved tab is the selected one.
                    recallFunction(args.IntermediateXaml, true, args.Langshort, bookId, Tree, false, CurrentTab);
                    args.IntermediateXaml = null;
                    GC.Collect();

                    args.TabManagement.toSaved(tab_documents.SelectedItem as RadTabItem);
                    args.TabObject.setSaveStatus(true);
                    updateLabel_KindOfDocument(args.TabObject.BookId);

                    // Runs after the document has been assigned, so the images replaced are those
                    // of the document now shown, for the saved language.
                    imageManager.ReplaceImagesInXamlWithImagesInLanguage(doc, args.Langshort);

                    RestoreScrollingAndCaret();

                    main().setStatusLabelAndStatusProgress(null, false, false, log_target.ALL, log_formatting.NONE);

                    NotifyStyleBoundsError(args);
                }
                catch (OutOfMemoryException)
                {                    
                    HandleMemoryException();
                    ProgressBarFinish();
                }
                catch (Exception ex)
                {
                    SimpleHelper.LogExceptionAndMethod(ex);
                    ErrorInLogMessage();
                    ProgressBarFinish();
                }
            }
            else 
            {
                ErrorInLogMessage();   
                ProgressBarFinish();
            }
        }


        /// <summary>
        /// A progress value of -1 is a signal that UserState holds the new maximum as a boxed int.
        /// Any other value becomes the bar's current value. Example: ReportProgress(-1, 250) sets
        /// Maximum to 250, and a later ReportProgress(125) shows the bar half full.
        /// </summary>
        private void anyBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == -1)
            {
                this.progress.Maximum = (int)e.UserState;
            }
            else
            {
                this.progress.Value = e.ProgressPercentage;
            }
        }

        /// <summary>
        /// Runs on the worker thread. WriteDocumentInDb reports progress through a wrapper around
        /// the worker and returns the intermediate XAML that the completion stages store. Result is
        /// set only when the write succeeds. After an exception it stays null, and the completion
        /// handler then only finishes the progress bar.
        /// </summary>
        private void bgwWriteDocumentInDb_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                AsyncLoadSaveArgs args = e.Argument as AsyncLoadSaveArgs;                
                if (args != null && args.XamlValidator != null)
                {
                    args.IntermediateXaml = args.XamlValidator.WriteDocumentInDb(
                        args.Langshort, new BackgroundWorkerWrapper() { BackgroundWorker = sender as BackgroundWorker }, false);

                    // ApplyShowInSatelliteState is turned off by the database save handler before
                    // it starts, so this step runs only when other code leaves the flag set.
                    if (args.TabObject != null && args.TabObject.ApplyShowInSatelliteState)
                    {                        
                        args.XamlValidator.ShowTranslationUnitsInSatellite();
                    }
                    e.Result = args;
                }
            }
            catch (OutOfMemoryException)
            {
                HandleMemoryException();
            }
            catch (Exception ex)
            {
                SimpleHelper.LogExceptionAndMethod(ex);

                MessageBoxImage mgBoxImg = MessageBoxImage.Error;
                FGMessageBox.Show(SharedTextResources.Message_UnknownErrorPleaseInformUs, null, MessageBoxButton.OK, mgBoxImg, MessageBoxResult.OK);
            }
        }

        /// <summary>
        /// Opens the save-under dialog with a proposed name and the given XAML. A cancel is
        /// reported as e.Source = false, or, when e is null, through Cancel on a CancelEventArgs
        /// sender. On success, bookId and Tree take the dialog's values and e.Source carries the
        /// SaveUnderResult back to the caller. The document is reloaded and images restored only
        /// when the ribbon button itself was the sender.
        /// </summary>
        public void btn_save_as_Click(object sender, RoutedEventArgs e, string xaml)
        {
            string lan = getSelectedShortLang();

            if (main != null)
            {
                if (!IsReadOnlyDocument)
                {
                    string log_menu = "titlebar/save_document_in_database_dialog";
                    main().setStatusLabelAndStatusProgress(null, true, false, log_target.ALL, log_formatting.NONE);

                    try
                    {
                        if (sender == btn_save_as)
                        {
                            var rangeHelper = new SFRangeHelper(richTextBox_editor.Document);
                            rangeHelper.MarkHeadingParagraphsForToc();
                        }

                        string proposal = CurrentTab.ProposeDocumentName();
                        SaveUnderResult newValues = this.recallSaveUnder.Invoke(Tree, bookId, GetCurrentStylesheetId(), getSelectedShortLang(), xaml, proposal);

                        // The database save handler checks e.Source for false to stop its save, so
                        // this flag must be set before returning.
                        if (newValues.Canceled)
                        {
                            if (e != null)
                            {
                                e.Source = false;
                            }
                            else if (sender is CancelEventArgs)
                            {
                                ((CancelEventArgs)sender).Cancel = true;
                            }
                        }
                        else
                        {
                            // bookId and Tree are replaced here, so callers that check them
                            // afterwards see the new book.
                            bookId = newValues.BookId;
                            Tree = newValues.Tree;
                            if (e != null)
                            {
                                e.Source = newValues;
                            }

                            if (sender == btn_save_as)
                            {
                                // Reloads the editor only when the dialog returned XAML, then
                                // restores images and returns focus to the editor.
                                if (!string.IsNullOrEmpty(newValues.Xaml))
                                {
                                    recallFunction(newValues.Xaml, false, getSelectedShortLang(), bookId, Tree, true, CurrentTab);
                                }

                                RestoreImages();

                                richTextBox_editor.Focus();
                            }
                        }

                        // Runs after a cancel as well, and then reflects the unchanged bookId.
                        updateLabel_KindOfDocument(bookId);
                        main().setStatusLabelAndStatusProgress(null, false, false, log_target.ALL, log_formatting.NONE);
                    }
                    catch (OutOfMemoryException)
                    {
                        HandleMemoryException();
                    }
                    catch (Exception ex)
                    {
                        main().setStatusLabelAndStatusProgress(null, false, false, log_target.EXCEPTION, log_formatting.NONE);
                        SimpleHelper.LogExceptionAndMethod(ex);
                    }
                }
                else
                {
                    NotifyCannotSave();
                }
            }
        }

        /// <summary>
        /// Each ribbon command here follows the same pattern. It sets the status before the action
        /// and clears it afterwards. On an exception it reports the EXCEPTION target and logs the
        /// error instead of throwing.
        /// </summary>
        private void btnUndo_Click(object sender, RoutedEventArgs e)
        {
            if (main != null)
            {
                string log_menu = "titlebar/undo";
                main().setStatusLabelAndStatusProgress(null, true, true, log_target.ALL, log_formatting.NONE);
                try
                {
                    richTextBox_editor.Undo();
                    main().setStatusLabelAndStatusProgress(null, false, false, log_target.ALL, log_formatting.NONE);
                }
                catch (Exception ex)
                {
                    main().setStatusLabelAndStatusProgress(null, false, false, log_target.EXCEPTION, log_formatting.NONE);
                    SimpleHelper.LogExceptionAndMethod(ex);
                }
            }
        }

        private void btnRedo_Click(object sender, RoutedEventArgs e)
        {
            if (main != null)
            {
                string log_menu = "titlebar/redo";
                main().setStatusLabelAndStatusProgress(null, true, true, log_target.ALL, log_formatting.NONE);
                try
                {
                    richTextBox_editor.Redo();
                    main().setStatusLabelAndStatusProgress(null, false, false, log_target.ALL, log_formatting.NONE);
                }
                catch (Exception ex)
                {                    
                    main().setStatusLabelAndStatusProgress(null, false, false, log_target.EXCEPTION, log_formatting.NONE);
                    SimpleHelper.LogExceptionAndMethod(ex);
                }
            }
        }

        private void btn_print_document_Click(object sender, RoutedEventArgs e)
        {
            if (main != null)
            {
                string log_menu = "titlebar/print_dialog";
                main().setStatusLabelAndStatusProgress(null, true, true, log_target.ALL, log_formatting.NONE);
                try
                {
                    PrintSettings settings = new PrintSettings();
                    richTextBox_editor.Print(settings);
                    main().setStatusLabelAndStatusProgress(null, false, false, log_target.ALL, log_formatting.NONE);
                }
                catch (Exception ex)
                {
                    main().setStatusLabelAndStatusProgress(null, false, false, log_target.EXCEPTION, log_formatting.NONE);
                    SimpleHelper.LogExceptionAndMethod(ex);
                }
            }
        }

        /// <summary>
        /// Opening a new empty document goes through recallForEmptyDocument; this handler adds only
        /// the status and logging around it.
        /// </summary>
        private void btn_new_document_Click(object sender, RoutedEventArgs e)
        {
            string log_new_document = "titlebar/create_new_document";
            if (main != null)
            {
                main().setStatusLabelAndStatusProgress(null, true, true, log_target.ALL, log_formatting.NONE);
                try
                {
                    recallForEmptyDocument();
                    main().setStatusLabelAndStatusProgress(null, false, false, log_target.ALL, log_formatting.NONE);
                }
                catch (Exception ex)
                {
                    main().setStatusLabelAndStatusProgress(null, false, false, log_target.EXCEPTION, log_formatting.NONE);
                    SimpleHelper.LogExceptionAndMethod(ex);
                }
            }
        }
        #endregion

        #region Language changes


        /// <summary>
        /// Entries with the short code "uni" are filtered out. The previous selection is found
        /// again by short code, because the list objects are new. If it is gone, the base language
        /// is selected, and with no base language the selection stays empty. Example: "de" selected
        /// before and still present stays selected; if removed, the base language is chosen.
        /// </summary>
        public void setAllUserLanguages(List<LanguageWrapper> languages, bool dbChange)
        {
            availablelanguages = languages.Where(lang => lang.LanguageShort != "uni").ToList();

            var preSelectedLanguage = cmbAllUsedLanguages.SelectedItem as LanguageWrapper;
            this.dbChange = dbChange;
            cmbAllUsedLanguages.Items.Clear();
            cmbAllUsedLanguages.Items.AddRange(availablelanguages);
            if (preSelectedLanguage != null)
                cmbAllUsedLanguages.SelectedItem = availablelanguages.FirstOrDefault(lang => lang.LanguageShort == preSelectedLanguage.LanguageShort);
            if (cmbAllUsedLanguages.SelectedItem == null)
            {
                cmbAllUsedLanguages.SelectedItem = availablelanguages.FirstOrDefault(lang => lang.IsBaseLanguage);
            }
        }

        private void getWhichDictionaryYouUse()
        {
            UpdateSpellCheckerDictionary(cmbAllUsedLanguages.SelectedItem as LanguageWrapper);
        }

        /// <summary>
        /// Does nothing for a null language. With no target, the main editor is used; any other
        /// target is given the main editor's spell checker first. The dictionary file for the
        /// language's culture is tried first, then the current culture's file. If neither exists,
        /// nothing is loaded and the spell-check culture is left unchanged.
        /// </summary>
        public void UpdateSpellCheckerDictionary(LanguageWrapper language, RadRichTextBox target = null)
        {
            if (language != null)
            {
                if (target == null)
                {
                    target = richTextBox_editor;
                }
                else
                {
                    target.SpellChecker = richTextBox_editor.SpellChecker;
                }
                var targetCulture = language.Culture ?? System.Globalization.CultureInfo.CurrentCulture;
                var dictionaryPath = GetDictionaryPath(targetCulture);
                if (!File.Exists(dictionaryPath))
                {
                    targetCulture = System.Globalization.CultureInfo.CurrentCulture;
                    dictionaryPath = GetDictionaryPath(targetCulture);
                }

                if (File.Exists(dictionaryPath))
                {
                    LoadDictionary(dictionaryPath, targetCulture, target);
                }                
            }
        }

        /// <summary>
        /// The file name is the culture name plus ".tdf", relative to the working directory.
        /// Example: a culture named "de-DE" gives "de-DE.tdf".
        /// </summary>
        private static string GetDictionaryPath(System.Globalization.CultureInfo culture)
        {
            return culture + ".tdf";
        }

        /// <summary>
        /// Loads the file only when no dictionary is registered for the culture or the registered
        /// one has no words. Otherwise the existing dictionary is reused and only the culture is
        /// switched. The spell checker must be a DocumentSpellChecker, or the cast throws.
        /// </summary>
        private void LoadDictionary(string path, System.Globalization.CultureInfo culture, RadRichTextBox target)
        {
            DocumentSpellChecker superSpeller = (DocumentSpellChecker)target.SpellChecker;
            RadDictionary currentDictionary = superSpeller.GetDictionary(culture) as RadDictionary;
            if (currentDictionary == null || currentDictionary.Words.Count() == 0)
            {
                RadDictionary dictionary = new RadDictionary();
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    dictionary.Load(stream);
                }
                superSpeller.AddDictionary(dictionary, culture);
            }

            superSpeller.SpellCheckingCulture = culture;
        }

        /// <summary>
        /// Reads the language label's Tag, not the combo box. The result can therefore differ from
        /// the combo selection, and it is null when the Tag is not a string.
        /// </summary>
        public string getSelectedShortLang()
        {
            return lblUsedLanguage.Tag as string;
        }

        /// <summary>
        /// When nothing is selected, the base language is selected in the combo box as a side
        /// effect. The result is null if the list has no base language.
        /// </summary>
        public LanguageWrapper GetSelectedLanguage()
        {
            var language = cmbAllUsedLanguages.SelectedItem as LanguageWrapper;
            if (language == null)
            {
                language = cmbAllUsedLanguages.Items.OfType<LanguageWrapper>().FirstOrDefault(lang => lang.IsBaseLanguage);
                cmbAllUsedLanguages.SelectedItem = language;
            }
            return language;
        }

        #endregion

        #region Schema Management
        /// <summary>
        /// Opens the schema management window modally on mouse down and blocks until it closes.
        /// </summary>
        private void b_showSchemaManagement_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            XMLSchema.schemaManagement wind_schemaManagement = new XMLSchema.schemaManagement();
            wind_schemaManagement.ShowDialog();
        }
        #endregion
        #endregion
    }
}
