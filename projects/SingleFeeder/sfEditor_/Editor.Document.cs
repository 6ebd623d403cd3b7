using System.IO;
using System.Windows;
using Microsoft.Win32;
using sfEditor_.Assist;
using sfEditor_.dbSchnittstelle;
using SingleFeeder;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.FormatProviders;
using Telerik.Windows.Documents.FormatProviders.Html;
using Telerik.Windows.Documents.FormatProviders.OpenXml.Docx;
using Telerik.Windows.Documents.FormatProviders.Rtf;
using Telerik.Windows.Documents.FormatProviders.Txt;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Styles;

namespace sfEditor_
{
    public partial class Editor
    {
        #region kind of document

        /// <summary>
        /// Set while a change of the document is still to come; RestoreScrollingAndCaret waits for it.
        /// </summary>
        bool waitForUpdate = false;

        /// <summary>
        /// The open document came from a MIF, DOCX, PPTX or IDML file; it is changed in its own
        /// program and here only read.
        /// </summary>
        public bool IsMif { get { return documentType == DocumentType.MIF; } }
        private bool isDocx { get { return documentType == DocumentType.DOCX; } }
        private bool isPPTX { get { return documentType == DocumentType.PPTX; } }
        private bool IsIDML { get { return documentType == DocumentType.IDML; } }

        /// <summary>
        /// Only copy, find and formatting symbols are allowed in such a document (richTextBox_editor_CommandExecuting).
        /// </summary>
        private bool IsReadOnlyDocumentOrSpecialType
        {
            get { return IsReadOnlyDocument || IsMif || isDocx || isPPTX || IsIDML; }
        }

        /// <summary>
        /// A document shown in a language in which translation units are missing (not-found spans)
        /// cannot be saved.
        /// </summary>
        private void IsReadOnlyDocumentUpdate()
        {
            isReadOnlyDocument = XamlValidator.doesDocumentContainNotFounds(richTextBox_editor.Document);
        }

        #endregion

        #region notifications

        private void NotifyReadOnly()
        {
            MessageBox.Show(SharedTextResources.Editor_DocumentNotFullyTranslated);
        }

        private void NotifyMIF(bool formatLost)
        {
            NotifyExternalEditor(DocumentType.MIF, formatLost);
        }

        private void NotifyDOCX(bool formatLost)
        {
            NotifyExternalEditor(DocumentType.DOCX, formatLost);
        }

        private void NotifyPPTX(bool formatLost)
        {
            NotifyExternalEditor(DocumentType.PPTX, formatLost);
        }

        private void NotifyIDML(bool formatLost)
        {
            NotifyExternalEditor(DocumentType.IDML, formatLost);
        }

        /// <summary>
        /// The document belongs to the program of its type: either it is read-only here, or a change
        /// here loses its formatting there.
        /// </summary>
        private void NotifyExternalEditor(DocumentType type, bool formatLost)
        {
            MessageBox.Show(string.Format(formatLost ? SharedTextResources.Editor_ExternalEditorFormatLost_Format : SharedTextResources.Editor_ExternalEditorReadOnly_Format, type.GetExternalProgramName()));
        }

        /// <summary>
        /// The validation found translation units whose stored formatting does not fit their text;
        /// they are shown unformatted.
        /// </summary>
        private void NotifyStyleBoundsError(AsyncLoadSaveArgs args)
        {
            if (args != null && args.Error)
            {
                MessageBox.Show(SharedTextResources.Editor_StyleBoundsError);
            }
        }

        #endregion

        #region ribbon and layers

        /// <summary>
        /// The tabs that work on an open document are enabled only while one is open.
        /// </summary>
        public void RibbonSetEnabled(bool enabled)
        {
            tab_insert.IsEnabled = enabled;
            tab_languages.IsEnabled = enabled;
            tab_formatting.IsEnabled = enabled;
            tab_export.IsEnabled = enabled;
        }

        /// <summary>
        /// Switches between the performant custom layers and the full ones (table and header/footer
        /// tools, variants).
        /// </summary>
        public void ToggleCustomLayers()
        {
            performantCustomLayersActive = !performantCustomLayersActive;
            if (performantCustomLayersActive)
            {
                richTextBox_editor.UILayersBuilder = new PerformantCustomUILayersBuilder();
            }
            else
            {
                richTextBox_editor.UILayersBuilder = new FullCustomUILayersBuilder();
            }
            SetConditionalTabs();
            btnToggleCustomLayers.GetBindingExpression(ContentProperty)?.UpdateTarget();
        }

        /// <summary>
        /// The styles of the open document, for another box that shows its text (changeSentences_UC).
        /// </summary>
        public Stylesheet GetCurrentStylesheet()
        {
            Stylesheet stylesheet = new Stylesheet();
            stylesheet.ExtractStylesheetFromDocument(richTextBox_editor.Document, false);
            return stylesheet;
        }

        /// <summary>
        /// Stores the styles of the open document as a stylesheet (SaveStylesheetDlg): under a new
        /// name as a new one, under the name of a stored one in its place. The book of the tab and
        /// the document take it.
        /// </summary>
        private void btnStyleSave_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveStylesheetDlg { Title = SharedTextResources.SaveStylesheetDlg_Title, Owner = Window.GetWindow(this), ExistingStylesheetId = GetCurrentStylesheetId() };
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            try
            {
                SFStylesheet stylesheet;
                if (dialog.ExistingStylesheetId > 0)
                {
                    stylesheet = new SFStylesheet(richTextBox_editor.Document, dialog.ExistingStylesheetId, bookId);
                    stylesheet.UpdateStylesheetInDb();
                }
                else
                {
                    stylesheet = new SFStylesheet(richTextBox_editor.Document, dialog.StylesheetName, bookId);
                    stylesheet.InsertStylesheetIntoDb();
                }
                richTextBox_editor.Document.Tag = new SFDocumentTag(stylesheet.StylesheetId).ToString();
            }
            catch (System.Exception ex)
            {
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        /// <summary>
        /// Gives the open document the styles of the stored stylesheet that is double-clicked in the
        /// stylesheet list; the book of the tab takes it.
        /// </summary>
        private void btnStyleLoad_Click(object sender, RoutedEventArgs e)
        {
            var list = new StylesheetList();
            list.LoadData();
            var dialog = new Window { Title = SharedTextResources.LoadStylesheetDlg_Title, Content = list, Height = 360, Width = 400, Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner };
            list.ItemDoubleClick += (s, args) => dialog.DialogResult = true;
            if (dialog.ShowDialog() != true || list.SelectedId <= 0)
            {
                return;
            }
            try
            {
                var stylesheet = new SFStylesheet(richTextBox_editor.Document, list.SelectedId, bookId);
                stylesheet.LoadStylesheetIntoDocument();
                stylesheet.LinkToBook();
            }
            catch (System.Exception ex)
            {
                SimpleHelper.LogExceptionAndMethod(ex);
            }
        }

        /// <summary>
        /// Headers and footers are subscribed for every section of the document: of a new document
        /// (richTextBox_editor_DocumentChanged) and of one a module was dropped into. The detach
        /// before each attach keeps one handler per collection when the same sections are seen
        /// more than once.
        /// </summary>
        private void updateSections(RadDocument document)
        {
            foreach (Section section in document.Sections)
            {
                section.Footers.Changed -= Footers_Changed;
                section.Headers.Changed -= Headers_Changed;
                section.Headers.Changed += Headers_Changed;
                section.Footers.Changed += Footers_Changed;
            }
        }

        #endregion

        #region import

        /// <summary>
        /// Opens a PDF in the viewer, or reads an RTF, HTML, TXT, XAML or plain DOCX file (without
        /// the DOCX container of btn_openDOCX_Click) into a new, unsaved tab.
        /// </summary>
        private void importDocument(enuDocumentType type)
        {
            string filter;
            string directory;
            IDocumentFormatProvider provider;
            switch (type)
            {
                case enuDocumentType.PDF:
                    filter = SharedTextResources.pdfFilter; directory = cfgManager.getPDFDirectory(); provider = null; break;
                case enuDocumentType.DOCX:
                    filter = SharedTextResources.docxFilter; directory = cfgManager.GetDOCXLastImportPath(); provider = new DocxFormatProvider(); break;
                case enuDocumentType.RTF:
                    filter = "*.rtf|*.rtf"; directory = cfgManager.getWorkingDirectory(); provider = new RtfFormatProvider(); break;
                case enuDocumentType.HTML:
                    filter = SharedTextResources.htmlFilter; directory = cfgManager.GetHTMLLastImportPath(); provider = new HtmlFormatProvider(); break;
                case enuDocumentType.TXT:
                    filter = SharedTextResources.txtFilter; directory = cfgManager.GetTXTLastImportPath(); provider = new TxtFormatProvider(); break;
                default:
                    filter = SharedTextResources.xamlFilter; directory = cfgManager.GetXAMLLastImportPath(); provider = XamlFormatProvider; break;
            }

            OpenFileDialog ofd = helperFunc.SafeOpenFileDialog("", filter, false, directory);
            if (ofd.ShowDialog() != true)
            {
                return;
            }

            try
            {
                if (provider == null)
                {
                    pdfViewer.DocumentSource = new System.Uri(ofd.FileName);
                    popup_pdfViewer.IsOpen = true;
                    return;
                }

                RadDocument document;
                using (Stream stream = ofd.OpenFile())
                {
                    document = provider.Import(stream);
                }
                string importDirectory = Path.GetDirectoryName(ofd.FileName);
                switch (type)
                {
                    case enuDocumentType.DOCX: cfgManager.SetDOCXLastImportPath(importDirectory); break;
                    case enuDocumentType.HTML: cfgManager.SetHTMLLastImportPath(importDirectory); break;
                    case enuDocumentType.TXT: cfgManager.SetTXTLastImportPath(importDirectory); break;
                    case enuDocumentType.XAML: cfgManager.SetXAMLLastImportPath(importDirectory); break;
                }

                // As after a DOCX or PPTX import: the main program opens an empty tab, which takes the document.
                if (recallForEmptyDocument != null)
                {
                    RecallForEmptyDocument();
                }
                tabObject currentTabObject = CurrentTab;
                RadTabItem currentTabItem = CurrentTabItem;
                if (currentTabObject != null)
                {
                    currentTabObject.setDocumentName(Path.GetFileNameWithoutExtension(ofd.FileName));
                    tabManagement tabmanagement = new tabManagement(this);
                    tabmanagement.setTabInformation(currentTabObject, currentTabItem);
                    currentTabObject.documentSrc = document;
                    currentTabObject.Type = DocumentType.None;
                    currentTabObject.setSaveStatus(false);
                    tabmanagement.tounSaved(currentTabItem);
                }
                documentType = DocumentType.None;
                richTextBox_editor.Document = document;
            }
            catch (System.Exception ex)
            {
                SimpleHelper.LogExceptionAndMethod(ex);
                ErrorInLogMessage();
            }
        }

        #endregion
    }
}
