/*
 * Connects the editor to its hosting window through callback delegates, loads XAML documents into
 * tabs and saves them back through those callbacks. A host first hands over its callbacks through
 * the setDelegate methods. displayXamlAndSaveBookId then validates the incoming XAML, on a
 * BackgroundWorker for a stored book or inline when the book id is -1. Both paths end in
 * displayXamlAndSaveBookId_RunWorkerCompleted, which builds the RadDocument, applies language
 * images, TOC marks and the stylesheet, and attaches a tabObject to a tab. btnSave_Click takes the
 * reverse path: it serialises the editor document and passes it to the stored recallFunction. The
 * progress-bar helpers disable and re-enable the main window around long work, and the remaining
 * methods handle drag and drop and collect or replace images in the document tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;
using sfEditor_.Assist;
using sfEditor_.dbSchnittstelle;
using sfEditor_.Intellisence;
using SingleFeeder;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.Model;

namespace sfEditor_
{
    public partial class Editor
    {
        private void btnInsertCrossReferences_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnInsertHyperlinks_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnTranslations_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnCreateTranslation_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnOverview_Click(object sender, RoutedEventArgs e)
        {

        }

        #region Delegates

        /// <summary>
        /// The holder receives the sentence lookup callback only through its constructor, so
        /// setting a new callback means building a new IntellisenceHolder.
        /// </summary>
        public void setDelegateForGettingSentenceStartingWith(Func<string, List<string>> function)
        {
            this.recallForSentenceStartingWith = function;
            // If there was no previous holder, the new one is moved to (0,0), the default Point.
            var lastKnownPos = new Point();
            // The old holder's position is read before it is replaced, so the new holder can be
            // moved to the same place.
            if (intellisenceHolder != null) lastKnownPos = intellisenceHolder.getLastKnownPosition();
            intellisenceHolder = new IntellisenceHolder(this.intellisence, this.richTextBox_editor, recallForSentenceStartingWith, this);
            // Convert.ToInt32 rounds the double coordinates to the nearest integer, with .5 going
            // to the even neighbour. For example, 10.5 becomes 10 and 11.5 becomes 12.
            intellisenceHolder.wasMoved(Convert.ToInt32(lastKnownPos.X), Convert.ToInt32(lastKnownPos.Y));
        }

        public void setDelegateForGettingSentenceFromDatabase(Func<int, string, string> function)
        {
            // Stored only. It is called elsewhere with a number and a string to fetch a sentence
            // text.
            this.recallForGetSentenceById = function;
        }
        public void setDelegateForSaveUnder(Func<DocumentTree,int, int, string, string, string, SaveUnderResult> recallSaveUnder)
        {
            // The save-as callback returns a SaveUnderResult. Its BookId, Tree and TabObject are
            // what btnSave_Click hands to recallFunction after a save-as.
            this.recallSaveUnder = recallSaveUnder;
        }

        public void setDelegateForSavePdf(Action<string,int> recallForSavePdf)
        {
            this.recallForSavePdf = recallForSavePdf;
        }

        public void setDelegateForrecallFunctionSelectImageWithSetId(Action<int> recallFunctionSelectImageWithSetId)
        {
            this.recallFunctionSelectImageWithSetId = recallFunctionSelectImageWithSetId;
        }


        public void setDelegateForRecallFunctionAddVariable(Func<string,int> recallFunctionAddVariable)
        {
            this.recallFunctionAddVariable = recallFunctionAddVariable;
        }

        public void setDelegateForRecallForGettingTreeView(Func<TreeViewMultiSelect> recallFunctionGetTreeView)
        {
            this.recallFunctionGetTreeView = recallFunctionGetTreeView;
        }
        public void setDelegateForRecallForEmptyDocument(Action recallForEmptyDocument)
        {
            this.recallForEmptyDocument = recallForEmptyDocument;
        }

        /// <summary>
        /// main is a factory that is invoked on each use as main.Invoke(). The progress and save
        /// code check it for null first and skips the main-window calls when it has not been set.
        /// </summary>
        public void setDelegateToGetMainWindow(Func<IMain> mainWindow)
        {
            this.main = mainWindow;
        }
        #endregion

        /// <summary>
        /// Checks, if a tab with a given tree on a given book is allready open.
        /// If the bookId/tree-combination is found, the first-best matching tab is selected
        /// </summary>
        /// <param name="bookId"></param>
        /// <param name="tree"></param>
        /// <returns>True if a tab with the given attributes was found, otherwise false</returns>
        public bool checkForOpenedTab(int bookId, DocumentTree tree)
        {
            RadTabItem tab;
            // This overload always asks for selection, so a matching tab becomes the selected tab,
            // and the found tab is discarded.
            return checkForOpenedTab(bookId, tree, true, out tab);
        }



        /// <summary>
        /// Checks, if a tab with a given tree on a given book is allready open.
        /// If the bookId/tree-combination is found, the first-best matching tab can optionally be selected
        /// </summary>
        /// <param name="bookId"></param>
        /// <param name="tree"></param>
        /// <param name="select">true selects the found tab, false only looks for it and returns true/false</param>
        /// <returns>True if a tab with the given attributes was found, otherwise false</returns>
        public bool checkForOpenedTab(int bookId, DocumentTree tree, bool select, out RadTabItem tab)
        {
            var tabMnmgmt = new tabManagement(this);
            // Tabs are checked in display order, so when several match, the first one wins.
            foreach (RadTabItem child in tab_documents.Items)
            {
                tabObject childTabObj = child.Tag as tabObject;
                // Tabs whose Tag is not a tabObject, including tabs with no Tag, are skipped and
                // do not end the search.
                if (childTabObj != null)
                {
                    // Both the book id and the tree must match. The same book opened under another
                    // tree does not count.
                    if (childTabObj.BookId == bookId && childTabObj.Tree == tree)
                    {
                        if (select)
                        {
                            tab = child;
                            tab_documents.SelectedItem = child;
                        }
                        // The out parameter is assigned on every return path, whether or not the
                        // tab was selected.
                        tab = child;
                        return true;
                    }
                    // The search ends with false at the first tagged, non-matching tab whose
                    // header is not a StackPanel. Only tagged tabs with a StackPanel header let
                    // the loop go on to later tabs.
                    if (!(child.Header is System.Windows.Controls.StackPanel))
                    {
                        tab = null;
                        return false;
                    }
                }
            }
            tab = null;
            return false;
        }

        public void displayXamlAndSaveBookId(string xaml, int bookId, string name, Action<string, bool, string, int, DocumentTree, bool, tabObject> recallFunction, DocumentTree tree, DocumentTypeInfo docTypeInfo)
        {
            try
            {
                // documentType is reset here and set again in the completion handler only when
                // DocTypeInfo is not null. A document without type info therefore stays at None.
                documentType = DocumentType.None;


                // The language is read once here and carried in args, so the worker path and the
                // inline path both use the same value.
                string langShort_ = getSelectedShortLang();

                // This validator is built from the XAML as received, before the stylesheet is
                // removed. Only the inline path for book id -1 uses it.
                var xaml_validator_all = new XamlValidator(xaml);
                var tabMnmgmt = new tabManagement(this);
                
                // Everything from here on works on the XAML without its stylesheet. The completion
                // handler reloads the stylesheet by id from xamlValidator.StylesheetId.
                xaml = removeStylesheet(xaml);

                // The current cursor travels in args and is restored in the completion handler,
                // which may run after this method has returned.
                var CurrentCursor = this.Cursor;
                this.Cursor = System.Windows.Input.Cursors.Wait;
                XamlValidator xamlValidator = new XamlValidator(xaml, bookId, tree);
                // args holds everything the completion handler needs. The worker path hands it to
                // RunWorkerAsync, and the handler reads it back from e.Result.
                AsyncLoadSaveArgs args = new AsyncLoadSaveArgs
                {
                    IntermediateXaml = xaml,
                    DisplayXaml = xaml,
                    Langshort = langShort_,
                    XamlValidator = xamlValidator,
                    BookId = bookId,
                    BookName = name,
                    Tree = tree,
                    TabManagement = tabMnmgmt,
                    CurrentCursor = CurrentCursor,
                    RecallFunction = recallFunction,
                    DocTypeInfo = docTypeInfo
                };
                // A book id of -1 selects the synchronous path. Any other id, including 0, goes
                // through the BackgroundWorker.
                if (bookId != -1)
                {
                    BackgroundWorkerWrapper wrap = new BackgroundWorkerWrapper();
                    BackgroundWorker bgwValidateXAML = new BackgroundWorker();

                    wrap.BackgroundWorker = bgwValidateXAML;
                    bgwValidateXAML.DoWork += new DoWorkEventHandler(bgwValidateXAML_DoWork);
                    bgwValidateXAML.ProgressChanged += new ProgressChangedEventHandler(bgwValidateXAML_ProgressChanged);
                    // The completion handler reads e.Result as AsyncLoadSaveArgs. The DoWork
                    // handler must put the args there as its result, or the handler only shows the
                    // log error message.
                    bgwValidateXAML.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.displayXamlAndSaveBookId_RunWorkerCompleted);

                    bgwValidateXAML.WorkerReportsProgress = true;
                    // ProgressBarStart disables the main window. The completion handler re-enables
                    // it through ProgressBarFinish only when sender is not null, which is true
                    // only on this worker path.
                    ProgressBarStart();
                    
                    args.wrapper = wrap;
                    bgwValidateXAML.RunWorkerAsync(args);
                }
                else
                {
                    // On the inline path the stripped XAML is validated synchronously, and the
                    // result is used both as the display XAML and as the intermediate XAML.
                    xaml = xaml_validator_all.validateXAML(xaml, langShort_);
                    args.DisplayXaml = xaml;
                    args.IntermediateXaml = xaml;
                    // The RunWorkerCompletedEventArgs constructor takes (result, error,
                    // cancelled), so e.Result is args. The null sender tells the handler that no
                    // progress bar was started.
                    displayXamlAndSaveBookId_RunWorkerCompleted(null, new RunWorkerCompletedEventArgs(args, null, false));
                }
            }
            catch (OutOfMemoryException)
            {
                // Only out-of-memory is caught here. Other exceptions from the synchronous part go
                // to the caller.
                HandleMemoryException();
            }
        }

        void displayXamlAndSaveBookId_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // A null sender marks the direct call from the book id -1 path, where
                // ProgressBarStart was never called.
                if (sender != null)
                {
                    ProgressBarFinish();
                }

                // A missing or mistyped result skips all loading and ends in ErrorInLogMessage.
                var args = e.Result as AsyncLoadSaveArgs;
                if (args != null)
                {
                    XamlValidator xamlValidator = args.XamlValidator;
                    tabManagement tabMnmgmt = args.TabManagement;
                    var recallFunction = args.RecallFunction;
                    this.Cursor = args.CurrentCursor;

                    RadDocument radDoc;
                    // There are three ways to build the document. Module XAMLs are merged into the
                    // document XAML when the validator found any with names. Otherwise the
                    // validator's XmlDocument is imported as a stream when it used one. Otherwise
                    // the display string is imported directly.
                    if (xamlValidator != null && xamlValidator.ModuleXamls != null && xamlValidator.ModuleXamls.Count > 0 && xamlValidator.ModuleNames != null)
                    {
                        radDoc = SFDropContainer.AddModuleXamlToDocumentXaml(args.DisplayXaml, xamlValidator.ModuleXamls, xamlValidator.ModuleNames);
                    }
                    else if (xamlValidator != null && xamlValidator.UsingXmlDocument)
                    {
                        using (Stream xamlStream = xamlValidator.GetXamlStream())
                        {
                            radDoc = XamlFormatProvider.Import(xamlStream);
                        }
                    }
                    else
                    {
                        radDoc = XamlFormatProvider.Import(args.DisplayXaml);
                    }

                    // The images in the document are replaced by their versions for the language
                    // captured when loading started.
                    imageManager.ReplaceImagesInXamlWithImagesInLanguage(radDoc, args.Langshort);

                    //By visiting the document structure once in document order, mark all section header contents with
                    //a style that will have the right numbering format.
                    SFRangeHelper helper = new SFRangeHelper(radDoc);
                    helper.MarkHeadingParagraphsForToc();
                    helper.CreateTocRanges();

                    // A stylesheet id of 0 or below loads no stylesheet and leaves the document as
                    // imported.
                    int styleId = xamlValidator.StylesheetId;

                    if (styleId > 0)
                    {
                        SFStylesheet stylesheet = new SFStylesheet(radDoc);
                        stylesheet.StylesheetId = styleId;
                        stylesheet.LoadStylesheetIntoDocument();
                    }
                    
                    
                    // The tabObject records book id, name and tree. It becomes the Tag that
                    // checkForOpenedTab and btnSave_Click later read.
                    tabObject infoObject = new tabObject(args.BookId, args.BookName, true, args.Tree);

                    if (args.DocTypeInfo != null)
                    {
                        infoObject.Type = args.DocTypeInfo.Type;
                        documentType = infoObject.Type;

                        if (args.DocTypeInfo.Type == DocumentType.MIF)
                        {
                            infoObject.SpecialTypeObject = new MIFContainer(args.DocTypeInfo.SpecialDocumentId, infoObject.BookId, infoObject.Tree, false);
                        }
                        else if (args.DocTypeInfo.Type == DocumentType.DOCX)
                        {
                            // The DOCX container's ModuleHandling value is derived from the tree.
                            // A tree of DocumentTree.Module casts 1, and any other tree casts 0.
                            infoObject.SpecialTypeObject = new DOCXContainer(args.DocTypeInfo.SpecialDocumentId, (ModuleHandling)(infoObject.Tree == DocumentTree.Module ? 1 : 0));
                        }
                        else if (args.DocTypeInfo.Type == DocumentType.PPTX)
                        {
                            infoObject.SpecialTypeObject = new PPTXContainer(args.DocTypeInfo.SpecialDocumentId);
                        }
                        else if (args.DocTypeInfo.Type == DocumentType.IDML)
                        {
                            infoObject.SpecialTypeObject = new IDMLContainer(args.DocTypeInfo.SpecialDocumentId, dbmanager);
                        }
                        else if (args.DocTypeInfo.Type == DocumentType.XLIFF)
                        {
                            infoObject.SpecialTypeObject = new XLIFFContainer(args.DocTypeInfo.SpecialDocumentId, infoObject.BookId);
                        }
                    }

                    // The save callback travels with the tab, so each tab keeps the callback it
                    // was opened with.
                    infoObject.setSaveRecall(recallFunction);
                    infoObject.setLang(getSelectedShortLang());
                    infoObject.documentSrc = radDoc;
                    // when importing document from files, we need to restore hyper link and variant instances, since these variables
                    // are not restored automatically. the reason is that these method parse the document model, but the information we need are not checked
                    // into the archive with the documents. so we must do it this way.
                    // note: the method restoring hyperlink instances checks if there are no such instances in the document model,
                    // so restoring the hyper link instances is done only on import of documents from archive
                    DocumentSegmentation.RestoreVariantRanges(infoObject.documentSrc, infoObject.SpecialTypeObject as DOCXContainer);
                    DocumentSegmentation.RestoreHyperlinkRanges(infoObject.documentSrc);
                    try
                    {
                        // A selected tab with no Tag is an empty tab, so the document is placed
                        // into it. Otherwise a new tab is added.
                        if (tab_documents.SelectedItem != null && (tab_documents.SelectedItem as RadTabItem).Tag == null)
                        {
                            tabMnmgmt.setTabInformation(infoObject, tab_documents.SelectedItem as RadTabItem);
                        }
                        else
                        {
                            tabMnmgmt.addTab(tab_documents, infoObject);
                        }

                    }
                    catch (NullReferenceException)
                    {
                        tabMnmgmt.addTab(tab_documents, infoObject);
                        richTextBox_editor.Document = new RadDocument();
                        richTextBox_editor.Commands.NewDocumentCommand.Execute();
                    }

                    // The top-level document elements are passed to the validator's
                    // outline-numbering section scan.
                    setGliederung();
                    // These fields are what btnSave_Click later reads. Its "bookId < 1" check
                    // decides whether it still has to take ids from the tab or run save-as.
                    this.bookName = args.BookName;
                    this.bookId = args.BookId;
                    this.Tree = args.Tree;
                    this.recallFunction = recallFunction;

                    var list = new List<SFDropContainer>();
                    // With a set id of -1, untagged images are left unchanged. Only tagged images
                    // with a positive PictureSetId are added to the list.
                    this.getAllImagesFromDocument(richTextBox_editor.Document.Children, ref list, -1, -1, string.Empty, string.Empty);

                    NotifyStyleBoundsError(args);
                }
                else
                {
                    ErrorInLogMessage();
                }
            }
            catch (OutOfMemoryException)
            {
                HandleMemoryException();
            }
            catch (Exception ex)
            {
                SimpleHelper.ConsoleWriteLine(ex);
                ErrorInLogMessage();
            }
        }

        public void ProgressBarStart()
        {
            // The bar restarts from 0 each time. Its Maximum is set separately through
            // ProgressBarSetMaxValue.
            progress.Value = 0;
            progress.Visibility = Visibility.Visible;
            if (null != this.main) this.main.Invoke().SetEnabled(false);
        }

        public void ProgressBarFinish()
        {
            // The wait cursor set by the save code through Mouse.OverrideCursor is cleared here
            // too, so finishing always returns the normal cursor.
            Mouse.OverrideCursor = null;
            progress.Visibility = Visibility.Hidden;
            if (null != this.main) this.main.Invoke().SetEnabled(true);
        }

        public void ProgressBarSetMaxValue(int maxValue)
        {
            progress.Maximum = maxValue;
        }

        public void ProgressBarSetValue(int value)
        {
            // Values above Maximum are ignored, not clamped. With Maximum 100, a value of 120
            // leaves the bar where it was.
            if (value <= progress.Maximum)
                progress.Value = value;
        }

        public void SetEnabled(bool isEnabled)
        {
            // Disabling LayoutRoot blocks input to everything inside it while the window stays
            // visible.
            this.LayoutRoot.IsEnabled = isEnabled;
        }
        

        /// <summary>
        /// Handles occurrences of OutOfMemoryException. Displays an error message to the user.
        /// </summary>
        private void HandleMemoryException()
        {
            //show error message in UI-thread
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {
                // Dispatcher.Invoke runs this block synchronously on the UI thread, so the handler
                // can be called from a worker thread too. The override cursor is cleared before
                // the message box opens.
                Mouse.OverrideCursor = null;
                MessageBox.Show(SharedTextResources.Editor_msgNotEnoughMemory, SharedTextResources.Editor_msgNotEnoughMemory_Title, MessageBoxButton.OK, MessageBoxImage.Error);
                // ProgressBarFinish also re-enables the main window, so an out-of-memory error
                // during loading does not leave it disabled.
                ProgressBarFinish();
            });
        }


        private void setGliederung()
        {
            // The validator is created with an empty string because only getSectionsWithGliederung
            // is used here. It collects into the local sections list.
            XamlValidator vali = new XamlValidator("");
            var sections = new List<Section>();
            foreach (DocumentElement child in
                (richTextBox_editor).Document.Children)
            {
                vali.getSectionsWithGliederung(child, ref sections);

            }
        }

        /// <summary>
        /// Secures the xaml so that images are displayed correctly in the RadRichtextbox
        /// </summary>
        /// <param name="xaml">Current Xaml to secure</param>
        /// <returns></returns>
        private string secureXaml(string xaml)
        {
            // string.Replace changes every occurrence at once, so the loop normally finishes after
            // one pass.
            while (xaml.Contains("BaseUri=\"{x:Null}\""))
            {
                // Every bare <Image> tag gets the same 19 by 220 size, not only the ones whose
                // BaseUri is null.
                xaml = xaml.Replace("<Image>", "<Image Height=\"19\" Width=\"220\">");
                // The null BaseUri is replaced by a pack URI to a loading image in the
                // application's resources.
                xaml = xaml.Replace("BaseUri=\"{x:Null}\"", "UriSource=\"pack://application:,,,/Images/loading.gif\"");
            }
            return xaml;
        }

        private void Btn_ChangeTextart_Click(object sender, RoutedEventArgs e)
        {
        }

        private void menu_SaveDocument_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void menu_ExitDocument_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void menu_ExitDocument_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void RibbonWindow_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void richTextBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            
        }

        public Stream GenerateStreamFromString(string s)
        {
            // StreamWriter without an explicit encoding writes UTF-8 without a byte order mark.
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.Write(s);
            // Flush moves the buffered text into the MemoryStream. The writer is not disposed,
            // because disposing it would also close the returned stream.
            writer.Flush();
            // Rewinding lets the caller read the stream from the first byte.
            stream.Position = 0;
            return stream;
        }

        private void btnConvert_Click(object sender, RoutedEventArgs e)
        {
            XmlDocument doc = new XmlDocument();

            // XamlWriter.Save serialises the current textbox to a XAML string. LoadXml throws an
            // XmlException if that string is not well-formed XML.
            string xamlCode = XamlWriter.Save(this.currentTextbox);
            doc.LoadXml(xamlCode);

        }

        /// <summary>
        /// e.Source also serves as a result channel. The value false means the save was cancelled,
        /// and a SaveUnderResult means a save-as has finished. XAML is optional; when it is null,
        /// the document is serialised from the editor.
        /// </summary>
        void btnSave_Click(object sender, RoutedEventArgs e, string XAML = null)
        {
            if (!IsReadOnlyDocument)
            {
                string langShort_ = getSelectedShortLang();
                Mouse.OverrideCursor = Cursors.Wait;



                // Without a main-window factory the whole save is skipped, and only the cursor
                // reset below runs.
                if (null != this.main)
                {
                    this.main.Invoke().setStatusLabelAndStatusProgress(null, true, false, log_target.LOGGING_AREA, log_formatting.NONE);

                    try
                    {
                        CancelEventArgs cargs = null;
                        // With no tab selected, the cast throws a NullReferenceException, which is
                        // caught below and reported as "no document open".
                        tabObject dataObject = (tabObject)(tab_documents.SelectedItem as RadTabItem).Tag;
                        // The license check runs only for the two database-save buttons or for a
                        // CancelEventArgs sender. Because || short-circuits, cargs is assigned
                        // only when neither button matched.
                        if (sender == btn_save_document_in_database || sender == btn_save_sentences_in_database || (cargs = sender as CancelEventArgs) != null)
                        {
                            if (dataObject.BookId > 0 && //don't warn if this is "save as"-Operation (changes are allowed to this document, newly created)
                                UCLicenseWarning.ShowWarnWindowIfNecessary(true, true))
                            {
                                // Setting e.Source to false and cargs.Cancel to true tells the
                                // caller the save did not happen. A close triggered through
                                // CancelEventArgs is then cancelled.
                                if (e != null)
                                {
                                    e.Source = false;
                                }
                                if (cargs != null)
                                {
                                    cargs.Cancel = true;
                                }
                                this.main.Invoke().setStatusLabelAndStatusProgress(null, false, false, log_target.LOGGING_AREA, log_formatting.NONE);
                                return;
                            }
                        }
                        if (sender == btn_save_document_in_database)
                        {
                            // Only a full document save re-marks heading paragraphs for the TOC
                            // before the document is serialised.
                            var helper = new SFRangeHelper(this.richTextBox_editor.Document);
                            helper.MarkHeadingParagraphsForToc();
                        }
                        tabManagement tabMgt = new tabManagement(this);


                        var mifObject = dataObject.SpecialTypeObject as MIFContainer;
                        // A MIF document with pending changes writes its MIF XML to the database
                        // before the editor XAML is saved.
                        if (dataObject.Type == DocumentType.MIF && mifObject != null && mifObject.Updated)
                        {
                            mifObject.UpdateMIFXmlInDB(true);
                        }
                        // A bookId field below 1 means the editor has not stored this document
                        // yet, so the ids are taken from the tab's tabObject.
                        if (bookId < 1)
                        {
                            bookId = dataObject.BookId;
                            this.Tree = dataObject.Tree;

                            bookName = dataObject.getDocumentName();
                            // A book id of -1 on the tab means the document is new, so the save
                            // becomes a save-as and the normal save below is skipped.
                            if (bookId == -1)
                            {
                                Mouse.OverrideCursor = null;
                                btn_save_as_Click(sender, e, XAML);
                                // btn_save_as_Click reports back through e.Source. The value false
                                // aborts, and a SaveUnderResult provides the book id, tree and tab
                                // for the callback.
                                if (e.Source is bool && !(bool)e.Source)
                                {
                                    return;
                                }
                                else if (e.Source is SaveUnderResult)
                                {
                                    SaveUnderResult saveResult = e.Source as SaveUnderResult;
                                    string xaml = XAML;
                                    if (string.IsNullOrEmpty(xaml))
                                    {
                                        xaml = getXaml(this.richTextBox_editor.Document);
                                    }
                                    recallFunction(xaml, false, getSelectedShortLang(), saveResult.BookId, saveResult.Tree, true, saveResult.TabObject);
                                    RestoreImages();
                                }
                                return;
                            }

                        }
                        // If book access fails, the save stops and e.Source is set to false. The
                        // wait cursor is cleared here only for the document-save button; the other
                        // paths clear it through ProgressBarFinish or elsewhere.
                        if (!BookAccess.CheckAndWarn(bookId, Tree))
                        {
                            if (sender == btn_save_document_in_database) Mouse.OverrideCursor = null;
                            e.Source = false;
                            return;
                        }
                        
                        if (sender != btn_save_sentences_in_database) // in fall dass nur sätze gespeichert aber nicht xaml mit XmlWriter erzeugt und in DB gesaved werden soll
                        {
                            XAML = getXaml(this.richTextBox_editor.Document);
                            if (bookId > 0 && dbmanager.GetTranslationCountForDocument(bookId, Tree, false) > 0) //neuer Aufruf des validators beim speichern; das Prüft ob der satz bereits in der datenbank vorhanden ist, wenn er es nicht ist wird es nachgetragen
                            {
                                XamlValidator saveValidator = new XamlValidator(XAML, this.bookId, Tree);
                                XAML = saveValidator.WriteDocumentInDb(getSelectedShortLang(), null, true);
                            }
                            // The host callback receives the XAML, the language, the ids and the
                            // current tab. The document is then flagged as modified in the
                            // database.
                            recallFunction(XAML, false, getSelectedShortLang(), bookId, Tree, true, CurrentTab);
                            dbmanager.UpdateDocumentSaveState(bookId, BookSaveState.MODIFIED);
                            // The editor is reloaded from the XAML that was just saved, so what is
                            // shown matches what was stored.
                            this.setXaml(XAML);
                            imageManager.ReplaceImagesInXamlWithImagesInLanguage(this.richTextBox_editor.Document, getSelectedShortLang()); //XAML in Editor wird nochmal aktualisiert; dauert bisschen aber ist notwendig wegen imagesourcereplacing; dort wird nochmal geprüft ob die aktuell displayed images auch stimmen
                            richTextBox_editor.Focus();
                        }
                        // The tab is marked as saved only when this point is reached. Every early
                        // return above leaves its save state unchanged.
                        tabMgt.toSaved(tab_documents.SelectedItem as RadTabItem);
                        dataObject.setSaveStatus(true);
                        updateLabel_KindOfDocument(dataObject.BookId);
                        this.main.Invoke().setStatusLabelAndStatusProgress(null, false, false, log_target.LOGGING_AREA, log_formatting.NONE);
                    }
                    catch (OutOfMemoryException)
                    {
                        HandleMemoryException();
                    }
                    catch (NullReferenceException ex)
                    {
                        Mouse.OverrideCursor = null;
                        MessageBox.Show(String.Format(SharedTextResources.Editor_msgNoDocumentOpen_Format, ex.Message));
                        this.main.Invoke().setStatusLabelAndStatusProgress(null, false, false, log_target.CONSOLE, log_formatting.NONE);
                        System.Console.WriteLine("Es wurde versucht zu speichern, es war jedoch kein Dokument geöffnet.");
                    }
                    catch (Exception ex)
                    {
                        Mouse.OverrideCursor = null;
                        this.main.Invoke().setStatusLabelAndStatusProgress(null, false, false, log_target.CONSOLE, log_formatting.NONE);
                        SimpleHelper.LogExceptionAndMethod(ex);
                    }

                    // The override cursor is cleared on every path that reaches the end of the try
                    // block, including the caught exceptions.
                    Mouse.OverrideCursor = null;
                }
                Mouse.OverrideCursor = null;
                // After a document save, even one that ended in a caught exception, the main
                // window's using view is refreshed and images are checked by RestoreImages.
                if (sender == btn_save_document_in_database)
                {
                    this.main.Invoke().refreshUCUsing();
                    RestoreImages();
                }
            }
            else
            {
                // Read-only documents are never serialised or passed to the callbacks.
                NotifyCannotSave();
            }
        }

        private void RestoreImages()
        {
            // Images are reloaded only if at least one image's raw data equals one of these two
            // fixed values. Otherwise the document is left untouched.
            if (richTextBox_editor.Document.GetAllImages().FirstOrDefault(
                    img => img.RawData == "IA==" || img.RawData == "Qk06AAAAAAAAADYAAAAoAAAAAQAAAAEAAAABABgAAAAAAAQAAAAAAAAAAAAAAAAAAAAAAAAA////AA=="
                ) != null)
            {
                // Here the language comes from getShortLanguage, while the load and save paths use
                // getSelectedShortLang.
                imageManager.ReplaceImagesInXamlWithImagesInLanguage(richTextBox_editor.Document, getShortLanguage());
            }
        }

        private int GetCurrentStylesheetId()
        {
            // The stylesheet id is parsed from the document's Tag through SFDocumentTag and is not
            // stored separately in the editor.
            var tag = new SFDocumentTag(this.richTextBox_editor.Document.Tag);
            return tag.StylesheetId;
        }

        private void tab_documents_Drop(object sender, System.Windows.DragEventArgs e)
        {
            
            //only translationunits are allowed to be dragged between tabcontrols, don't allow this, when no tab is open
            if (e.Data.GetDataPresent("moveItems") && tab_documents.Items.Count == 0)
            {
                // Setting Handled together with the None effect rejects the drop before the
                // message is shown.
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                FGMessageBox.Show(SharedTextResources.Editor_msgDocumentHasToBeOpenForTranslationunits, SharedTextResources.Editor_msgDocumentHasToBeOpenForTranslationunits_Title);
            }
            
        }

        //useful for rejecting some dragdrop events
        private void richTextBox_editor_DragEnter(object sender, DragEventArgs e)
        {
            // DragEnter checks the "moveItem" format, while the tab drop handler checks
            // "moveItems".
            if (e.Data.GetDataPresent("moveItem"))
            {
                SFDropContainer container = e.Data.GetData("moveItem") as SFDropContainer;
                // Only image and textart containers may be dropped into the editor. Any other
                // container type is refused.
                if (container != null && container.DataType != DatabaseItemType.Image && container.DataType != DatabaseItemType.Textart)
                {
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;
                    return;
                }
            }
            // Data without "moveItem", or whose "moveItem" is not an SFDropContainer, is accepted
            // as a copy.
            e.Effects = DragDropEffects.Copy;
        }

        private PointF pointToPointF(Point point)
        {
            // The double coordinates are narrowed to float, so very precise values lose digits.
            PointF pt = new PointF((float)point.X, (float)point.Y);
            return pt;
        }


        public void editor_base_DragOver(object sender, DragEventArgs e)
        {
            RadRichTextBox richbox = (sender as Editor).richTextBox_editor;

            if (richbox != null)
            {
                DocumentPosition dp = new DocumentPosition(richbox.Document);
                var p = e.GetPosition(richbox);
                dp.MoveDown();
                dp.MoveUp();

                // Scrolling starts when the pointer is within 10 pixels of the top or bottom edge,
                // and each DragOver event moves the view by 7 pixels.
                double autoScrollOffSet = 10;

                double mousePosition = e.GetPosition(richbox).Y;


                double verticalScrollAmount = 7;


                // With ActualHeight 500, a pointer at Y 495 is above 490 and scrolls down 7
                // pixels. A pointer at Y 4 scrolls up 7 pixels.
                if (mousePosition < autoScrollOffSet)
                {
                    richbox.ScrollToVerticalOffset(richbox.VerticalOffset - verticalScrollAmount);
                }
                else if (mousePosition > richbox.ActualHeight - autoScrollOffSet)
                {
                    richbox.ScrollToVerticalOffset(richbox.VerticalOffset + verticalScrollAmount);
                }

            }
        }

        

        /// <summary>
        /// The document tree is walked depth-first. Floating blocks contribute their inner
        /// ImageInline, plain ImageInlines are added directly, and every child's Children are
        /// searched recursively.
        /// </summary>
        private void getAllImagesFromDocument(DocumentElementCollection children, ref List<ImageInline> pics)
        {
            foreach (DocumentElement child in children)
            {
                if (child is FloatingImageBlock)
                {
                    FloatingImageBlock fl = (FloatingImageBlock)child;
                    pics.Add(fl.ImageInline);
                }
                if (child is ImageInline)
                {
                    var image = child as ImageInline;
                    pics.Add(image);
                }
                getAllImagesFromDocument(child.Children, ref pics);
            }
        }

        /// <summary>
        /// The document tree is walked depth-first, and the same set id, language and name are
        /// passed to every level. With a positive newPictureSetId, every untagged image in the tree
        /// receives that same set. Tagged images are only collected.
        /// </summary>
        private void getAllImagesFromDocument(DocumentElementCollection children, ref List<SFDropContainer> pics, int newPictureSetId, int newPictureId, string newShortLang, string name)
        {
            foreach (DocumentElement child in children)
            {
                bool isFloating = false;
                ImageInline image = null;

                if (child is ImageInline)
                {
                    image = child as ImageInline;
                }
                if (child is FloatingImageBlock)
                {
                    isFloating = true;
                    image = (child as FloatingImageBlock).ImageInline;
                }

                if (image != null)
                {
                    // The stream source is read before any replacement, so the container keeps the
                    // original image's stream.
                    BitmapImage source = image.ImageSource;
                    if (image.Tag == null)
                    {
                        if (newPictureSetId > 0)
                        {
                            var newShortLangForComparison = getSelectedShortLang();
                            // The tag stores the lowercased name. For example, name "Logo" with
                            // set 12 produces a tag built from "logo", 12 and the floating flag.
                            image.Tag = new SFImageInlineTag(name.ToLower(), newPictureSetId, isFloating).ToString();
                            // An image whose language differs from the selected one, unless it is
                            // "uni", is shown as the not-found image in the document.
                            if (newShortLang != newShortLangForComparison && newShortLang != "uni")
                            {
                                ReplaceImageWithNotFound(image);
                            }
                            var newElement = new SFDropContainer(DatabaseItemType.Image)
                                                             {
                                                                 ImageStream = source.StreamSource,
                                                                 SetId = newPictureSetId,
                                                                 Name = name
                                                             };
                            pics.Add(newElement);
                            // The name and set id are also passed to the menu builder for the new
                            // image.
                            menuBuild.setImageNameAndId(name, newPictureSetId);
                        }
                    }
                    else 
                    {
                        var tag = new SFImageInlineTag(image.Tag);
                        // Only tags with a positive PictureSetId are collected. Tags with 0 or
                        // less are skipped.
                        if (tag.PictureSetId > 0)
                        {
                            var newElement = new SFDropContainer(DatabaseItemType.Image)
                            {
                                ImageStream = source.StreamSource,
                                SetId = tag.PictureSetId
                            };
                            pics.Add(newElement);
                        }
                    }
                }
                getAllImagesFromDocument(child.Children, ref pics, newPictureSetId, newPictureId, newShortLang, name);
            }
        }

        private void ReplaceImageWithNotFound(ImageInline ii)
        {
            // The not-found image comes from a fresh stream and takes over the old image's size
            // and tag through ReplaceImageInDocument.
            ReplaceImageInDocument(ii, new ImageInline(SFImageInline.ImageNotFoundStream()));
        }

        private void ReplaceImageInDocument(ImageInline oldImage, ImageInline newImage)
        {
            // Size and tag are copied first, so the new image keeps the layout and the database
            // link of the old one.
            newImage.Height = oldImage.Height;
            newImage.Width = oldImage.Width;
            newImage.Tag = oldImage.Tag;
            var parent = oldImage.Parent;
            // Inserting after the old image and then removing it keeps the new image in the old
            // one's position inside the same parent.
            parent.Children.AddAfter(oldImage, newImage);
            parent.Children.Remove(oldImage);
            richTextBox_editor.Document.UpdateSelectedParagraphsStyle(updateParagraph);
        }
    }
}
