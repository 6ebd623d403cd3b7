using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using sfEditor_;
using sfEditor_.Assist;
using Telerik.Windows.Documents.Model;

namespace SingleFeeder
{
    /// <summary>
    /// The hosted editor: books open in it, it saves them back through the main window, and the
    /// IDML and XLIFF exports of a stored book.
    /// </summary>
    public partial class MainWindow
    {
        private Editor editor;

        private void InitEditor(List<LanguageWrapper> languages)
        {
            setStatusLabelAndStatusProgress(SharedTextResources.MainWindow_ctorLoadingEditor, true, true);
            editor = new Editor();
            editor.setDelegateToGetMainWindow(() => this);
            editor.setDelegateForSaveUnder(SaveUnder);
            editor.setDelegateForRecallForEmptyDocument(OpenEmptyDocument);
            editor.setDelegateForSavePdf(SavePdf);
            editor.setAllUserLanguages(languages, false);
            // an exported DOCX is offered by e-mail, as the Excel read-out is
            editor.OfficeDocumentExported += (sender, e) => OfferToSendEMail(e);
            editorHost.Content = editor;
            setStatusLabelAndStatusProgress(SharedTextResources.MainWindow_ctorLoadingEditorSuccess);
        }

        /// <summary>
        /// The editor's unsaved tabs are offered for saving first; the window stays open where
        /// that is cancelled, and closes when a save in the background ends (as the editor's
        /// language change goes on after it).
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            editor.SavedTabAsync += Editor_SavedTabAsync;
            Editor.SaveTabsResult result = editor.saveTabs(false, e);
            if (result != Editor.SaveTabsResult.Async)
            {
                editor.SavedTabAsync -= Editor_SavedTabAsync;
            }
            e.Cancel = result != Editor.SaveTabsResult.Saved;
        }

        private void Editor_SavedTabAsync(object sender, EventArgs e)
        {
            editor.SavedTabAsync -= Editor_SavedTabAsync;
            Close();
        }

        #region Open and save

        private void treeItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var node = ((TreeViewItemMultiSelect)sender).Tag as DocumentNode;
            if (node != null)
            {
                e.Handled = true;
                OpenInEditor(node);
            }
        }

        /// <summary>
        /// Opens the stored book in a tab of the editor (or shows the tab that has it), with the
        /// container of the format it was imported from.
        /// </summary>
        private void OpenInEditor(DocumentNode node)
        {
            if (editor.checkForOpenedTab(node.Id, node.Tree))
            {
                return;
            }
            setStatusLabelAndStatusProgress(SharedTextResources.MainWindow_loadingDocumentView);
            var formats = new[]
            {
                Tuple.Create(DocumentType.MIF, node.FramemakerDocumentId), Tuple.Create(DocumentType.DOCX, node.DOCXDocumentId),
                Tuple.Create(DocumentType.PPTX, node.PPTXDocumentId), Tuple.Create(DocumentType.IDML, node.IDMLDocumentId),
                Tuple.Create(DocumentType.XLIFF, node.XLIFFDocumentId)
            };
            var format = formats.FirstOrDefault(pair => pair.Item2 > 0);
            editor.displayXamlAndSaveBookId(dbCommands.GetDocumentXml(node.Id), node.Id, node.Name, SaveDocumentXaml, node.Tree,
                format == null ? null : new DocumentTypeInfo { Type = format.Item1, SpecialDocumentId = format.Item2 });
        }

        /// <summary>
        /// A new document in the editor: an empty tab without a book (saved through Save As),
        /// which the editor's New and its file imports fill.
        /// </summary>
        private void OpenEmptyDocument()
        {
            editor.displayXamlAndSaveBookId(editor.getXaml(new RadDocument()), -1, "EmptyDocument", SaveDocumentXaml, DocumentTree.Document, null);
        }

        /// <summary>
        /// The PDF exported from a stored book is kept beside it in the database.
        /// </summary>
        private void SavePdf(string path, int bookId)
        {
            if (bookId > 0 && (dbCommands.GetPdfDocumentData(bookId) == null ? dbCommands.AddPdfDocument(path, bookId) : dbCommands.UpdatePdfDocumentData(path, bookId)) < 0)
            {
                FGMessageBox.ShowErrorDetailsInLog();
            }
        }

        /// <summary>
        /// The editor's save of a tab: the XAML of the book (checked against the translation
        /// memory by the editor) is stored as the book's document.
        /// </summary>
        private void SaveDocumentXaml(string xaml, bool validated, string languageShort, int bookId, DocumentTree tree, bool showMessages, tabObject tab)
        {
            if (!dbCommands.UpdateDocumentXml(bookId, xaml))
            {
                Console.Error.WriteLine("MainWindow.SaveDocumentXaml(): UpdateDocumentXml failed for book {0}", bookId);
                FGMessageBox.ShowErrorDetailsInLog();
            }
        }

        /// <summary>
        /// The editor's Save As: name, kind and category of the book in SaveUnderUCShared, which
        /// creates a new book where they are new. The tab (the new one being saved, else the one
        /// shown) takes the book; in a new book the file it was imported from is kept, then its
        /// document (the editor's XAML where none is given) is stored.
        /// </summary>
        private SaveUnderResult SaveUnder(DocumentTree tree, int bookId, int stylesheetId, string languageShort, string xaml, string proposal)
        {
            var result = new SaveUnderResult { Canceled = true, Tree = tree, BookId = bookId, Xaml = xaml, TabObject = editor.CurrentTab };
            var window = new Window { Owner = this, Icon = Icon, Title = SharedTextResources.SaveAs3Dots, SizeToContent = SizeToContent.WidthAndHeight, ResizeMode = ResizeMode.NoResize };
            var saveUnder = new SaveUnderUCShared { Tree = tree, OriginalBookId = bookId, EditType = EditorType.Document };
            saveUnder.BookName = proposal;
            saveUnder.Saved += (sender, e) =>
            {
                result.Canceled = false;
                result.BookId = saveUnder.BookId;
                result.Tree = saveUnder.Tree.GetValueOrDefault();
                if (stylesheetId > 0)
                {
                    dbCommands.UpdateDocumentStyleSheet(result.BookId, stylesheetId);
                }
                result.Xaml = string.IsNullOrEmpty(xaml) ? editor.getXamlforSaveUnder() : xaml;
                result.TabObject = editor.changeNameFromSaveUnder(result.BookId, saveUnder.BookName, proposal, result.Tree);
                if (result.BookId != bookId && !result.TabObject.StoreImportedFile(languageShort, dbCommands))
                {
                    FGMessageBox.ShowErrorDetailsInLog();
                }
                SaveDocumentXaml(result.Xaml, false, languageShort, result.BookId, result.Tree, true, result.TabObject);
                window.Close();
            };
            saveUnder.CancelClick += (sender, e) => window.Close();
            window.Content = saveUnder;
            window.ShowDialog();
            saveUnder.Close();
            return result;
        }

        #endregion

        #region IDML and XLIFF export

        /// <summary>
        /// The selected book, imported from IDML, back as IDML in the chosen language (in the
        /// background; the export asks for the file on the window's thread).
        /// </summary>
        private void mItemExportIDML_Click(object sender, RoutedEventArgs e)
        {
            DocumentNode node = GetSelectedBook();
            if (node == null || !CheckFormat(node.IDMLDocumentId, SharedTextResources.Editor_msgDocumentNotFromIDML))
            {
                return;
            }
            var validator = new XamlValidator(dbCommands.GetDocumentXml(node.Id), node.Id, node.Tree);
            string languageShort = SelectedLanguageShort;
            IDMLMainInterface idml = null;
            RunInBackground(SharedTextResources.UCDocumentDatabase_ExportIDMLMenuItem, worker =>
            {
                idml = new IDMLMainInterface(null, node.IDMLDocumentId, node.Tree, validator, node.Name, node.Id, languageShort,
                    new BackgroundWorkerWrapper { BackgroundWorker = worker, ParentDispatcher = Dispatcher });
                idml.Export();
                return idml.ExportPath != null && !idml.ExportError;
            }, done => ExportFinished(done, idml != null ? idml.ExportPath : null, config.SetIDMLLastExportPath));
        }

        /// <summary>
        /// The selected book, imported from XLIFF, back as XLIFF in the chosen language.
        /// </summary>
        private void mItemExportXLIFF_Click(object sender, RoutedEventArgs e)
        {
            DocumentNode node = GetSelectedBook();
            if (node == null || !CheckFormat(node.XLIFFDocumentId, SharedTextResources.Editor_msgDocumentNotFromXLIFF))
            {
                return;
            }
            var validator = new XamlValidator(dbCommands.GetDocumentXml(node.Id), node.Id, node.Tree);
            var xliff = new XLIFFMainInterface(null, node.XLIFFDocumentId, node.Tree, validator, node.Name, node.Id, SelectedLanguageShort, null);
            xliff.Export();
            ExportFinished(xliff.ExportPath != null, xliff.ExportPath, config.SetXLIFFLastExportPath);
        }

        private bool CheckFormat(int formatDocumentId, string message)
        {
            if (formatDocumentId <= 0)
            {
                MessageBox.Show(message, SharedTextResources.HintHeader, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            return formatDocumentId > 0;
        }

        private void ExportFinished(bool done, string exportPath, Action<string> setLastExportPath)
        {
            if (done)
            {
                setLastExportPath(System.IO.Path.GetDirectoryName(exportPath));
            }
            setStatusLabelAndStatusProgress(done ? SharedTextResources.UCTranslationOut_btnExport_LoadingSuccessful : SharedTextResources.UCTranslationOut_btnExport_LoadingFailure);
        }

        #endregion
    }
}
