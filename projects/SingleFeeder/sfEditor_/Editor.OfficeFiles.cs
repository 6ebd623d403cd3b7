using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

using Telerik.Windows;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;

using SingleFeeder;

namespace sfEditor_
{
    public partial class Editor : UserControl, IEditorImageClient
    {
        #region Main events

        private void addTreeViewItem(DocumentElement elem)
        {
            try
            {
                System.Windows.Controls.TreeViewItem item = new System.Windows.Controls.TreeViewItem();
                item.MouseDoubleClick += new MouseButtonEventHandler(item_MouseDoubleClick);

                if (elem is Paragraph)
                {
                    Paragraph para = elem as Paragraph;

                    if ((para.Inlines != null) && (para.Inlines.First() != null) && ((para.Inlines.First()) is Span))
                    {
                        Span sp = (para.Inlines.First()) as Span;
                        if (sp != null)
                        {
                            int sp_length = sp.Text.Length;
                            string sp_text = sp.Text;
                            if (sp_length > 1)
                            {
                                if (sp_text.Contains("¬"))
                                {
                                    item.Header = sp.Text.Substring(0, sp_text.IndexOf("¬"));
                                }
                                else
                                {
                                    item.Header = sp.Text;
                                }
                                bookmarkTreeview.Items.Add(item);

                                item.Tag = para;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message + " at " + e.StackTrace);
            }
        }

        private void item_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if ((sender as System.Windows.Controls.TreeViewItem).Tag is RadDocument)
            {
                richTextBox_editor.Document = (sender as System.Windows.Controls.TreeViewItem).Tag as RadDocument;
            }
            else
            {
                RadDocument document = new RadDocument();
                Section section = new Section();
                section.PageMargin = new Telerik.Windows.Documents.Layout.Padding(10, 10, 10, 10);
                Paragraph item = (sender as System.Windows.Controls.TreeViewItem).Tag as Paragraph;
                section.Children.Add(item);
                document.Sections.Add(section);
                richTextBox_editor.Document = new RadDocument();
                richTextBox_editor.Document.InsertFragment(new DocumentFragment(document), richTextBox_editor.Document.CaretPosition);
            }
        }

        private void testbuttonclick(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region RESTORESCROLLING        
        private void btnToggleCustomLayers_Click(object sender, RoutedEventArgs e)
        {
            ToggleCustomLayers();
        }

        public void BufferScrollingAndCaret(bool restoreByTranslationUnit)
        {
            tempVerticalOffset = richTextBox_editor.VerticalOffset;

            if (restoreByTranslationUnit)
            {
                GetFirstVisibleTranslationUnit(out tempFirstVisibleTranslationId, out tempFirstVisiblePosNumber);
            }

            this.restoreByTranslationUnit = restoreByTranslationUnit;

            if (!restoreByTranslationUnit || tempFirstVisibleTranslationId < 0 ||
                !GetTranslationIdAtCaret(out tempCaretPosTranslationId, out tempCaretPosNumber))
            {
                InlineLayoutBox currentInlineBox = richTextBox_editor.Document.CaretPosition.GetCurrentInlineBox();

                if (currentInlineBox != null)
                {
                    tempCaretPos = currentInlineBox.BoundingRectangle.Location;
                    tempCaretPosNumber = richTextBox_editor.Document.CaretPosition.GetCurrentPositionInSpan();
                }
                else
                {
                    tempCaretPos = Telerik.Windows.Documents.Model.PointF.Empty;
                }
            }
            else
            {
                tempCaretPos = Telerik.Windows.Documents.Model.PointF.Empty; //second priority
            }

        }

        public bool GetTranslationIdAtCaret(out int translationId, out int posNumber)
        {
            SpanLayoutBox SpanLayoutBox = richTextBox_editor.Document.CaretPosition.GetCurrentSpanBox();
            if (SpanLayoutBox != null)
            {
                Span currentSpan = SpanLayoutBox.AssociatedSpan;

                if (currentSpan != null)
                {
                    if (!string.IsNullOrEmpty(currentSpan.Tag))
                    {
                        SFSpanTag tagObject = new SFSpanTag(currentSpan.Tag);

                        if (tagObject.TranslationSetId > 0)
                        {
                            translationId = tagObject.TranslationSetId;
                        }
                        else
                        {
                            translationId = tagObject.NotFoundId;
                        }

                        List<Span> spans = GetSpansWithTranslationId(translationId);

                        posNumber = spans.IndexOf(currentSpan);
                        return translationId > 0;
                    }
                }
            }
            translationId = -1;
            posNumber = -1;
            return false;
        }

        public void RestoreScrollingAndCaret()
        {
            var restoreScrollingTimer = new System.Windows.Threading.DispatcherTimer();
            restoreScrollingTimer.Tick += (dosender, doe) =>
                {
                    if (!waitForUpdate)
                    {
                        restoreScrollingTimer.IsEnabled = false;

                        if (restoreByTranslationUnit)
                        {
                            if (!ScrollBackToTranslationUnit(tempCaretPosTranslationId, tempCaretPosNumber) &&
                                !ScrollBackToTranslationUnit(tempFirstVisibleTranslationId, tempFirstVisiblePosNumber))
                            {
                                ScrollBackToOffset(tempVerticalOffset);
                            }
                        }
                        else
                        {
                            if (tempCaretPos != Telerik.Windows.Documents.Model.PointF.Empty) //scrollToCaret should get preference here
                            {
                                richTextBox_editor.ScrollToVerticalOffset(tempCaretPos.Y + NumberExtensions.DipsToCurrentUnit(30.0));
                            }
                            else
                            {
                                ScrollBackToOffset(tempVerticalOffset);
                            }
                        }

                    }
                };
            restoreScrollingTimer.Interval = new TimeSpan(1000);
            restoreScrollingTimer.IsEnabled = true; //restoreScrolling will be called as soon as there is an update
        }

        private List<Span> GetSpansWithTranslationId(int translationId)
        {
            string existingPart = new SFSpanTag(-1, -1, -1, translationId).ToString();
            string notFoundPart = new SFSpanTag(translationId).ToString();

            return richTextBox_editor.Document.EnumerateChildrenOfType<Span>().Where(s => (s.Tag != null && s.Tag.Contains(existingPart)) || s.Tag == notFoundPart).ToList();
        }

        private bool ScrollBackToTranslationUnit(int translationId, int posNumber)
        {
            if (translationId > 0)
            {
                List<Span> spans = GetSpansWithTranslationId(translationId);

                if (spans.Count > posNumber)
                {
                    ScrollBackToOffset(spans[posNumber].FirstLayoutBox.BoundingRectangle.Top);
                    return true;
                }
            }
            return false;
        }

        private bool GetFirstVisibleTranslationUnit(out int translationId, out int posnumber)
        {
            double scrollOffset = richTextBox_editor.VerticalOffset;

            Span lastVisibleSpan =
                richTextBox_editor.Document
                .EnumerateChildrenOfType<Span>()
                .FirstOrDefault(span => span.FirstLayoutBox.BoundingRectangle.Top >= scrollOffset);

            if (lastVisibleSpan != null)
            {
                SFSpanTag tagObject = new SFSpanTag(lastVisibleSpan.Tag);

                if (tagObject.TranslationSetId > 0)
                {
                    translationId = tagObject.TranslationSetId;
                }
                else
                {
                    translationId = tagObject.NotFoundId;
                }

                List<Span> spans = GetSpansWithTranslationId(translationId);

                posnumber = spans.IndexOf(lastVisibleSpan);
                return true;
            }
            else
            {
                translationId = -1;
                posnumber = -1;
                return false;
            }
        }

        private void ScrollBackToOffset(double offset)
        {
            if (offset >= 0)
            {
                richTextBox_editor.ScrollToVerticalOffset(offset);
            }
        }

        #endregion
        
        #region buttons
        private void btn_openDOCX_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = helperFunc.SafeOpenFileDialog("", SharedTextResources.docxFilter, false,
                    cfgManager.GetDOCXLastImportPath());

            if (openFileDialog.ShowDialog() == true)
            {
                memoryBeforeWord = GC.GetTotalMemory(true);

                ProgressBarStart();

                System.ComponentModel.BackgroundWorker bgThread = new System.ComponentModel.BackgroundWorker();

                bgThread.WorkerReportsProgress = true;
                bgThread.DoWork += new System.ComponentModel.DoWorkEventHandler(bgwImportDOCX_DoWork);
                bgThread.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(anyBackgroundWorker_ProgressChanged);
                bgThread.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bgwImportDOCX_RunWorkerCompleted);

                bgThread.RunWorkerAsync(new DOCXMainInterface(openFileDialog.FileName,
                    getSelectedShortLang(), xamlFormatProvider,
                    new BackgroundWorkerWrapper { BackgroundWorker = bgThread, ParentDispatcher = Dispatcher }));
            }
        }

        private void bgwImportDOCX_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            DOCXMainInterface docxMainInterface = e.Argument as DOCXMainInterface;

            if (docxMainInterface != null)
            {
                try
                {
                    DOCXWarnings warnings = new DOCXWarnings();

                    if (docxMainInterface.ImportStep1InBackgroundThread(warnings))
                    {
                        docxMainInterface.warningsSave = warnings;
                        e.Result = docxMainInterface;
                    }

                    cfgManager.SetDOCXLastImportPath(Path.GetDirectoryName(docxMainInterface.FileName));
                }
                catch (DOCXException ex)
                {
                    FGMessageBox.Show(ex.Message, null, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                }
                catch (OutOfMemoryException)
                {
                    HandleMemoryException();
                }
                catch (Exception ex)
                {
                    SimpleHelper.LogExceptionAndMethod(ex);
                    FGMessageBox.ShowErrorDetailsInLog();
                }
            }
        }

        private void bgwImportDOCX_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            var docxMainInterface = e.Result as DOCXMainInterface;
            if (docxMainInterface != null)
            {
                docxMainInterface.ImportFinished += docxMainInterface_ImportFinished;
                try
                {
                    RadDocument RadDocx = docxMainInterface.ImportStep2InForegroundThread<RadDocument>();
                }
                catch (DOCXException ex)
                {
                    FGMessageBox.Show(ex.Message, null, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                }
                catch (OutOfMemoryException)
                {
                    HandleMemoryException();
                }
            }

            ProgressBarFinish();

            if (docxMainInterface != null)
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    if (docxMainInterface.warningsSave != null)
                    {
                        string notSupportedDocxFeature = docxMainInterface.warningsSave.ToString();
                        if (notSupportedDocxFeature != "")
                        {
                            string message = SharedTextResources.Editor_msgDocxFeatureNotSupported + "\r" + notSupportedDocxFeature;
#if REVIEW
                            FGMessageBox.Show(message);
#endif
                        }
                    }
                }
                ));
            }
        }

        private void docxMainInterface_ImportFinished(object sender, ImportFinishedEventArgs<DOCXContainer> e)
        {
            RecallForEmptyDocument();
            Assist.tabObject currentTabObject = CurrentTab;
            Telerik.Windows.Controls.RadTabItem currentTabItem = CurrentTabItem;
            if (currentTabObject != null)
            {
                currentTabObject.setDocumentName(e.DocumentName);
                Assist.tabManagement tabmanagement = new Assist.tabManagement(this);
                tabmanagement.setTabInformation(currentTabObject, currentTabItem);
                currentTabObject.documentSrc = e.RadDocument; //Save radDoucument for incremental building
                currentTabObject.Type = DocumentType.DOCX;
                currentTabObject.SpecialTypeObject = e.Container;
                currentTabObject.setSaveStatus(false);
                tabmanagement.tounSaved(currentTabItem);

                documentType = DocumentType.DOCX;

                richTextBox_editor.Document = e.RadDocument;
            }
        }

        private void btn_saveDocx_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SFImageInline.GetSharedPictureDirectory();
            }
            catch (ArgumentException ex)
            {
                const MessageBoxImage icon = MessageBoxImage.Hand;
                FGMessageBox.Show(ex.Message, SharedTextResources.ErrorHeader, MessageBoxButton.OK, icon, MessageBoxResult.OK);

                return;
            }

            DOCXContainer docxContainer = CurrentTab.SpecialTypeObject as DOCXContainer;
            if (docxContainer != null)
            {
                if (CurrentTab.getSaveStatus() && XamlValidator.GetBookSaveStatus(bookId) == (int)BookSaveState.SegmentsSaved)
                {
                    string language = getSelectedShortLang();
                    string documentName = currentTab.getDocumentName();

                    bool canCancelDueToNotFounds = true;

                    SaveDocx(language, bookId, Tree, documentName, docxContainer, 0,
                        canCancelDueToNotFounds: canCancelDueToNotFounds);
                }
                else
                {
                    MessageBox.Show(SharedTextResources.Editor_msgFirstSaveDocumentInDatabase);
                }
            }
            else
            {
                MessageBox.Show(SharedTextResources.Editor_msgDocumentNotFromDOCX);
            }
        }

        public void SaveDocx(string language, int documentId, DocumentTree tree, string documentName, DOCXContainer docxContainer = null,
            int docxDocumentId = 0, bool addInMode = false, bool neverOpen = false, bool embedImages = false, bool imageMarker = false,
            bool canCancelDueToNotFounds = false)
        {
            ProgressBarStart();

            if (docxContainer == null)
            {
                ModuleHandling moduleHandling = tree == DocumentTree.Module ?
                    ModuleHandling.LoadModules : ModuleHandling.NoModulesAllowed;

                //First time edit a document
                docxContainer = new DOCXContainer(docxDocumentId, moduleHandling
                    , embedImages);

                if (addInMode)
                {
                    string safeName = helperFunc.GetSafeFileName(documentName + ".docx");
                    docxContainer.ExportFilePath = Path.Combine(TempFileManager.GetTempPath(), safeName);
                }
            }

            XamlValidator xamlValidator = new XamlValidator(documentId, tree);
            BackgroundWorkerWrapper bgwWrapper = new BackgroundWorkerWrapper { ParentDispatcher = Dispatcher };

            System.ComponentModel.BackgroundWorker bgwExportDOCX = new System.ComponentModel.BackgroundWorker();
            bgwWrapper.BackgroundWorker = bgwExportDOCX;
            bgwExportDOCX.DoWork += (sender, e) => bgwExportDOCX_DoWork(sender, e, addInMode, canCancelDueToNotFounds);
            bgwExportDOCX.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(anyBackgroundWorker_ProgressChanged);
            bgwExportDOCX.RunWorkerCompleted += (sender, e) => bgwExportDOCX_RunWorkerCompleted(sender, e, addInMode, neverOpen);

            try
            {
                DOCXMainInterface docxMainInterface = new DOCXMainInterface(documentName, documentId, tree, language, docxContainer, xamlValidator, bgwWrapper)
                {
                    ImageMarker = imageMarker
                };

                //It seems that RunWorkerAsync is not failsafe.
                //Therefore the following order of code sections should prevent running a BGT on a non-working editor... 
                //1. Create bgw. 2. create dmi for bgw.
                bgwExportDOCX.WorkerReportsProgress = true;
                bgwExportDOCX.RunWorkerAsync(docxMainInterface);

            }
            catch (DOCXException ex)
            {
                Console.WriteLine("Editor.SaveDocx: {0}", ex);
                FGMessageBox.Show(ex.Message, null, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                ProgressBarFinish();
            }
        }

        private void bgwExportDOCX_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e, bool addInMode, bool canCancelDueToNotFounds)
        {
            DOCXMainInterface docxMainInterface = e.Argument as DOCXMainInterface;

            if (docxMainInterface != null)
            {
                try
                {
                    if (docxMainInterface.Export(addInMode || docxMainInterface.IsChildModule,
                        canCancelDueToNotFounds: canCancelDueToNotFounds))
                    {
                        e.Result = docxMainInterface;
                    }
                }
                catch (OutOfMemoryException)
                {
                    HandleMemoryException();
                }
                catch (DOCXException ex)
                {
                    FGMessageBox.Show(ex.Message, null, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                }
                catch (Exception ex)
                {
                    const MessageBoxImage image = MessageBoxImage.Error;
                    FGMessageBox.Show(SharedTextResources.Message_UnknownErrorPleaseInformUs, null, MessageBoxButton.OK, image, MessageBoxResult.OK);
                    Console.Write("bgwExportDOCX_DoWork: Error:\r\n\r\n{0}", ex);
                }
            }
        }

        private void bgwExportDOCX_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e, bool addInMode, bool neverOpen)
        {
            DOCXMainInterface docxMainInterface = e.Result as DOCXMainInterface;
            System.ComponentModel.BackgroundWorker bgwExportDOCX;
            if (docxMainInterface != null && (bgwExportDOCX = sender as System.ComponentModel.BackgroundWorker) != null)
            {
                DOCXMainInterface docxChildInterface;

                if (docxMainInterface.PrepareNextChildModuleExport(out docxChildInterface))
                {
                    bgwExportDOCX.RunWorkerAsync(docxChildInterface);
                }
                else
                {
                    string filePath;

                    if (docxMainInterface.ParentInterface == null)
                    {
                        filePath = docxMainInterface.FileName;
                    }
                    else
                    {
                        filePath = docxMainInterface.ParentInterface.FileName;
                    }

                    if (!addInMode)
                    {
                        cfgManager.SetDOCXLastExportPath(Path.GetDirectoryName(filePath));
                    }

                    if (!neverOpen && (addInMode || TogStartWordProcess.IsChecked.Value))
                    {
                        System.Diagnostics.Process.Start(filePath);
                    }

                    if (officeDocumentExported != null)
                    {
                        officeDocumentExported(this, new OfficeExportFinishedEventArgs
                        {
                            DocumentType = OfficeDocumentType.DOCX,
                            FilePath = filePath,
                            DocumentName = docxMainInterface.DocxContainer.ExportDocumentName,
                            HasInternalFileLinks = docxMainInterface.ImageMarker && !docxMainInterface.DocxContainer.EmbedImages
                        });
                    }
                }
            }
            ProgressBarFinish();
        }

        private void btn_openPPTX_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = helperFunc.SafeOpenFileDialog("", SharedTextResources.pptxFilter, false,
                        cfgManager.GetPPTXLastImportPath());

            if (openFileDialog.ShowDialog() == true)
            {
                memoryBeforeWord = GC.GetTotalMemory(true);

                ProgressBarStart();

                System.ComponentModel.BackgroundWorker bgThread = new System.ComponentModel.BackgroundWorker();

                bgThread.WorkerReportsProgress = true;
                bgThread.DoWork += new System.ComponentModel.DoWorkEventHandler(bgwImportPPTX_DoWork);
                bgThread.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(anyBackgroundWorker_ProgressChanged);
                bgThread.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bgwImportPPTX_RunWorkerCompleted);

                bgThread.RunWorkerAsync(new PPTXMainInterface(openFileDialog.FileName,
                    getSelectedShortLang(), xamlFormatProvider,
                    new BackgroundWorkerWrapper { BackgroundWorker = bgThread, ParentDispatcher = Dispatcher }));
            }
        }

        private void bgwImportPPTX_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            PPTXMainInterface pptxMainInterface = e.Argument as PPTXMainInterface;

            if (pptxMainInterface != null)
            {
                try
                {
                    if (pptxMainInterface.ImportStep1InBackgroundThread())
                    {
                        e.Result = pptxMainInterface;
                    }

                    cfgManager.SetPPTXLastImportPath(Path.GetDirectoryName(pptxMainInterface.ImportFilePath));
                }
                catch (OutOfMemoryException)
                {
                    HandleMemoryException();
                }
                catch (Exception ex)
                {
                    SimpleHelper.LogExceptionAndMethod(ex);
                    FGMessageBox.ShowErrorDetailsInLog();
                }
            }
        }

        private void bgwImportPPTX_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            PPTXMainInterface pptxMainInterface = e.Result as PPTXMainInterface;
            if (pptxMainInterface != null)
            {
                pptxMainInterface.ImportFinished += pptxMainInterface_ImportFinished;
                try
                {
                    pptxMainInterface.ImportStep2InForegroundThread();

                }
                catch (OutOfMemoryException)
                {
                    HandleMemoryException();
                }
            }

            ProgressBarFinish();
        }

        private void pptxMainInterface_ImportFinished(object sender, ImportFinishedEventArgs<PPTXContainer> e)
        {
            RecallForEmptyDocument();
            Assist.tabObject currentTabObject = CurrentTab;
            Telerik.Windows.Controls.RadTabItem currentTabItem = CurrentTabItem;
            if (currentTabObject != null)
            {
                currentTabObject.setDocumentName(e.DocumentName);
                Assist.tabManagement tabmanagement = new Assist.tabManagement(this);
                tabmanagement.setTabInformation(currentTabObject, currentTabItem);
                currentTabObject.documentSrc = e.RadDocument; //Save radDoucument for incremental building
                currentTabObject.Type = DocumentType.PPTX;
                currentTabObject.SpecialTypeObject = e.Container;
                currentTabObject.setSaveStatus(false);
                tabmanagement.tounSaved(currentTabItem);

                documentType = DocumentType.PPTX;

                richTextBox_editor.Document = e.RadDocument;
            }
        }

        private void btn_savePPTX_Click(object sender, RoutedEventArgs e)
        {
            if (isReadOnlyDocument && MessageBoxResult.No == MessageBox.Show(
                SharedTextResources.Editor_msgDocumentNotFullyTranslatedFromPPTX, SharedTextResources.Editor_msgDocumentNotFullyTranslatedFromPPTX_Title, MessageBoxButton.YesNo))
            {
                return;
            }

            PPTXContainer pptxContainer = CurrentTab.SpecialTypeObject as PPTXContainer;
            if (pptxContainer != null)
            {
                if (CurrentTab.getSaveStatus() && XamlValidator.GetBookSaveStatus(bookId) == (int)BookSaveState.SegmentsSaved)
                {
                    string language = getSelectedShortLang();
                    string documentName = currentTab.getDocumentName();

                    SavePPTX(language, bookId, Tree, documentName, pptxContainer);
                }
                else
                {
                    MessageBox.Show(SharedTextResources.Editor_msgFirstSaveDocumentInDatabase);
                }
            }
            else
            {
                MessageBox.Show(SharedTextResources.Editor_msgDocumentNotFromPPTX);
            }
        }


        public void SavePPTX(string language, int documentId, DocumentTree tree, string documentName, PPTXContainer pptxContainer = null,
            int pptxDocumentId = 0, bool neverOpen = false, bool alwaysOpen = false)
        {
            ProgressBarStart();

            if (pptxContainer == null)
            {
                if (pptxDocumentId > 0)
                {
                    //First time edit a document

                    pptxContainer = new PPTXContainer(pptxDocumentId);
                }
                else
                {
                    ProgressBarFinish();
                    return;
                }
            }

            XamlValidator xamlValidator = new XamlValidator(documentId, tree);
            BackgroundWorkerWrapper bgwWrapper = new BackgroundWorkerWrapper { ParentDispatcher = Dispatcher };

            System.ComponentModel.BackgroundWorker bgThread = new System.ComponentModel.BackgroundWorker();
            bgwWrapper.BackgroundWorker = bgThread;
            bgThread.DoWork += new System.ComponentModel.DoWorkEventHandler(bgwExportPPTX_DoWork);
            bgThread.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(anyBackgroundWorker_ProgressChanged);
            bgThread.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bgwExportPPTX_RunWorkerCompleted);

            PPTXMainInterface pptxMainInterface = new PPTXMainInterface(documentName, documentId, tree, language, pptxContainer, xamlValidator, bgwWrapper,
                neverOpen, alwaysOpen)
            {
            };

            //It seems that RunWorkerAsync is not failsafe.
            //Therefore the following order of code sections should prevent running a BGT on a non-working editor... 
            //1. Create bgw. 2. create dmi for bgw.
            bgThread.WorkerReportsProgress = true;
            bgThread.RunWorkerAsync(pptxMainInterface);

        }

        private void bgwExportPPTX_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            PPTXMainInterface pptxMainInterface = e.Argument as PPTXMainInterface;

            if (pptxMainInterface != null)
            {
                try
                {
                    if (pptxMainInterface.Export())
                    {
                        e.Result = pptxMainInterface;
                    }
                }
                catch (Exception ex)
                {
                    const MessageBoxImage image = MessageBoxImage.Hand;
                    FGMessageBox.Show(SharedTextResources.Message_UnknownErrorPleaseInformUs, null, MessageBoxButton.OK, image, MessageBoxResult.OK);
                    Console.Write("bgwExportPPTX_DoWork: Error:\r\n\r\n{0}", ex);
                }
            }
        }

        private void bgwExportPPTX_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            PPTXMainInterface pptxMainInterface = e.Result as PPTXMainInterface;
            System.ComponentModel.BackgroundWorker bgThread;
            if (pptxMainInterface != null && (bgThread = sender as System.ComponentModel.BackgroundWorker) != null)
            {
                string filePath = pptxMainInterface.ExportFilePath;

                cfgManager.SetPPTXLastExportPath(Path.GetDirectoryName(filePath));

                if (TogStartPowerPointProcess.IsChecked.Value && !pptxMainInterface.NeverOpen)
                {
                    System.Diagnostics.Process.Start(filePath);
                }
            }

            ProgressBarFinish();
        }

        #endregion

        #region Find a icon through the click and Checked or Unchecked ToggleButton
        private void ToggleBtnClickHandler(Telerik.Windows.Controls.RadRibbonToggleButton toggleBtn, bool isChecked)
        {
            if (toggleBtn != null && toggleBtn.Tag is string)
            {
                int index = isChecked ? 0 : 1;
                string[] strToken = ((string)toggleBtn.Tag).Split(new[] { "***" }, StringSplitOptions.None);//a flag as "***"

                if (strToken.Length == 4 && Uri.IsWellFormedUriString(strToken[index], UriKind.Absolute))//find a matched icon
                {
                    BitmapImage bitmap = new BitmapImage(new Uri(strToken[index]));// show icons

                    if (toggleBtn.SmallImage != null)
                    {
                        toggleBtn.SmallImage = bitmap;
                    }
                    else if (toggleBtn.LargeImage != null)
                    {
                        toggleBtn.LargeImage = bitmap;
                    }

                    toggleBtn.ToolTip = SharedTextResources.ResourceManager.GetString(strToken[index + 2]);// get a matching resourceFile from a ToolTip(strToken[index + 2])
                }

                cfgManager.SetToggleButtonChecked(toggleBtn.Name, isChecked);
            }
        }

        private void RadRibbonToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            ToggleBtnClickHandler(sender as Telerik.Windows.Controls.RadRibbonToggleButton, true);
        }

        private void RadRibbonToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            ToggleBtnClickHandler(sender as Telerik.Windows.Controls.RadRibbonToggleButton, false);
        }
        #endregion
    }
}
