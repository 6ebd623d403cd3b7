using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using sfEditor_;
using sfEditor_.Assist;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Controls;
using System.Windows.Threading;
using Telerik.Windows.Documents.Model.Styles;
using Telerik.Windows.Documents.FormatProviders.Xaml;
using Telerik.Windows.Documents.FormatProviders.Pdf;

namespace SingleFeeder
{
    /// <summary>
    /// interface class for import and export of id(ml) 
    /// </summary>
	class IDMLMainInterface : OfficeMainInterface
    {
        private string fileName;
        private Editor editor;
        private IDMLContainer container;
        private XamlValidator validator;
        private string exportDocumentName;

        public string ExportPath { get; private set; }
        /// <summary>
        /// directory in which (default directory) the imported file lies (if there are further desired files) 
        /// 
        /// maybe in the future this property is extended on package level or more specific
        /// </summary>
        public string ImportDirectory { get { return container != null && !string.IsNullOrEmpty(container.Filename) ? Path.GetDirectoryName(container.Filename) : null; } }

        public bool ExportError { get { return container != null && container.ExportError; } }

        private IDatabaseCommands dbCommands = SF_Resolver.Resolve<IDatabaseCommands>();
        private IHelperFunctions helper = SF_Resolver.Resolve<IHelperFunctions>();
        private IConfigManager config = SF_Resolver.Resolve<IConfigManager>();

        /// <summary>
        /// import constructor
        /// </summary>
        public IDMLMainInterface(string fileName, Editor editor, XamlFormatProvider xamlFormatProvider)
            : base(xamlFormatProvider)
        {
            this.fileName = fileName;
            this.editor = editor;
        }

        /// <summary>
        /// export constructor. it would be better to use database query for queried id
        /// 
        /// </summary>
        /// <param name="idmlDocumentId"></param>
        /// <param name="language"></param>
        public IDMLMainInterface(IDMLContainer idmlContainer, int idmlDocumentId, DocumentTree existingDocumentTree, XamlValidator validator, string documentName, int existingDocumentId, string language, BackgroundWorkerWrapper bgwWrapper) :
            base(existingDocumentId, existingDocumentTree, language)
        {
            // When no container is passed in, the container is rebuilt from the stored document id
            // through the database commands.
            this.container = idmlContainer;

            if (this.container == null)
            {
                this.container = new IDMLContainer(idmlDocumentId, dbCommands);
            }
            this.validator = validator;
            this.exportDocumentName = documentName;
            this.bgwWrapper = bgwWrapper;
        }

        public void ImportStep1Background()
        {
            // Runs on a background thread. It only builds the container and must finish before
            // ImportStep2Foreground reads it.
            this.container = new IDMLContainer(fileName);
        }

        /// <summary>
        /// method called after document import - necessary changes in editor window based on imported file
        /// </summary>
        public Telerik.Windows.Documents.Model.RadDocument ImportStep2Foreground()
        {
            if (IsImport)
            {
                // The editor is reset for an empty document before the imported content is
                // converted and attached to the current tab.
                editor.RecallForEmptyDocument();
                string newXamlText = container.GetInnerXaml();
                // The xaml is passed by ref, so the text kept as ReadOnlyXaml is whatever
                // ConvertXaml leaves in it, not the raw container output.
                RadDocument document = base.ConvertXaml(new Stylesheet(), ref newXamlText);

                sfEditor_.Assist.tabObject thisTabObject = editor.CurrentTab;
                RadTabItem thisTabitem = editor.CurrentTabItem;
                tabManagement tabManager = new tabManagement(editor);

                if (thisTabObject != null)
                {
                    thisTabObject.setDocumentName(Path.GetFileNameWithoutExtension(fileName));
                    tabManager.setTabInformation(thisTabObject, thisTabitem);
                    thisTabObject.Type = DocumentType.IDML;
                    thisTabObject.ReadOnlyXaml = newXamlText;
                    thisTabObject.documentSrc = document;
                    // The container is stored on the tab so a later export can reuse it instead of
                    // reloading it from the database.
                    thisTabObject.SpecialTypeObject = container;
                    thisTabObject.setSaveStatus(false);
                    tabManager.tounSaved(thisTabitem);

                    return document;
                }
            }

            // Returns null when this instance was built for export or when there is no current
            // tab, and no tab state is changed then.
            return null;
        }

        /// <summary>
        /// called after save of editor window on export
        /// </summary>
        public void Export()
        {
            if (IsExport)
            {
                // use same dispatcher as bgwWrapper because export is always originated from bgwExportIdml
                Dispatcher dispatcher = bgwWrapper.ParentDispatcher ?? Dispatcher.CurrentDispatcher;
                bool? dialogResult = null;
                SaveFileDialog dlg = null;
                // The dialog must be shown on the UI dispatcher. Invoke blocks until the user
                // closes it, so dialogResult and dlg are set before the check below.
                dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    dlg = helper.SafeSaveFileDialog(
                                SharedTextResources.SaveAs3Dots,
                                SharedTextResources.idmlFilter,
                                false);
                    string initFolder = config.GetIDMLLastExportPath();
                    if (!string.IsNullOrEmpty(initFolder) && Directory.Exists(initFolder))
                    {
                        dlg.InitialDirectory = initFolder;
                    }
                    dlg.FileName = helper.BuildFileName(exportDocumentName, exportLanguageShort);
                    dialogResult = dlg.ShowDialog();
                }));

                // A cancelled or closed dialog gives false or null, and then nothing is translated
                // or written.
                if (dialogResult ?? false)
                {
                    // in base class AutoTranslatePortion is done in validator
                    // now for idml validator.ValidateXamlAndGetSpans has to be called first

                    base.AutoTranslate(false);
                    // Auto-translation must run before validation so the spans already carry the
                    // translated text.
                    var spans = validator.ValidateXamlAndGetSpans(exportLanguageShort, bgwWrapper, DocumentType.IDML, false); // tagSelection is done on base class

                    // Export continues only when the not-found check does not cancel. ExportPath
                    // stays unset when it is cancelled.
                    if (!ExportHelper.WarnOrCancelDueToNotFounds(spans, exportDocumentName, exportLanguageShort, true))
                    {
                        container.Export(spans, exportLanguageShort, dbCommands);
                        // ExportPath is set only after a successful container export, right before
                        // the file is saved.
                        container.SaveAs(ExportPath = dlg.FileName);
                    }
                }
            }
        }
    }
}
