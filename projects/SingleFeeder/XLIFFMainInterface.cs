/*
 * Drives XLIFF import into an editor tab and XLIFF export of a stored document, with one
 * constructor for each direction. Import runs in two steps. ImportStep1Background parses the file
 * into an XLIFFContainer. ImportStep2Foreground, which needs that container, then converts its
 * inner XAML to a RadDocument and attaches both to the editor's current tab. Export asks for a
 * target file, validates the document's XAML into per-paragraph span lists, lets the user cancel
 * on warnings, sets the container's export language and LCID, and writes the container to the
 * chosen path. The container field is the state both paths share.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using SingleFeeder;
using sfEditor_;
using Microsoft.Win32;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.FormatProviders.Xaml;
using Telerik.Windows.Documents.Model;
using System.IO;
using Telerik.Windows.Documents.Model.Styles;
using sfEditor_.Assist;

namespace SingleFeeder
{
    class XLIFFMainInterface : OfficeMainInterface
    {
        /// <summary>
        /// Source file for import; its name without extension becomes the tab's document name.
        /// </summary>
        private string fileName;
        private sfEditor_.Editor editor;

        private XLIFFContainer container;
        private XamlValidator validator;

        /// <summary>
        /// Document name used to build the suggested export file name.
        /// </summary>
        private string exportDocumentName;
        /// <summary>
        /// LCID looked up for the export language; it is set each time ApplyLCID runs.
        /// </summary>
        private int exportLCID;
        
        /// <summary>
        /// Set to the chosen file only when Export reaches the save step; until then it stays null.
        /// </summary>
        public String ExportPath { get; private set; }
        
        /// <summary>
        /// Folder of the file the container came from; null when there is no container or its
        /// Filename is null or empty.
        /// </summary>
        public String ImportDirectory
        {
            get
            {
                if (container != null && !String.IsNullOrEmpty(container.Filename))
                    return Path.GetDirectoryName(container.Filename);

                return null;
            }
        }

        private IHelperFunctions helper = SF_Resolver.Resolve<IHelperFunctions>();
        private IConfigManager config = SF_Resolver.Resolve<IConfigManager>();

        /// <summary>
        /// Import constructor: it only stores its arguments, and the container is created later by
        /// ImportStep1Background.
        /// </summary>
        public XLIFFMainInterface(string fileName, sfEditor_.Editor editor, XamlFormatProvider xamlFormatProvider)
            : base(xamlFormatProvider)
        {
            this.fileName = fileName;
            this.editor = editor;
            
        }

        /// <summary>
        /// Export constructor. A passed container is reused and is first reloaded from XML when it
        /// is dirty. Without one, a new container is built from the XLIFF and existing document
        /// ids. The BackgroundWorker is wrapped and later handed to the validator during Export.
        /// </summary>
        public XLIFFMainInterface(XLIFFContainer xliffContainer, int xliffDocumentId, DocumentTree existingDocumentTree, XamlValidator validator, string documentName, int existingDocumentId, string language, BackgroundWorker bgwExport)
            : base(existingDocumentId, existingDocumentTree, language)
        {
            this.container = xliffContainer;

            if (container == null)
                container = new XLIFFContainer(xliffDocumentId, existingDocumentId);
            else if (container.IsDirty)
                container.LoadXml();
            
            this.validator = validator;
            
            this.exportDocumentName = documentName;
            bgwWrapper = new BackgroundWorkerWrapper() { BackgroundWorker = bgwExport };

        }

        /// <summary>
        /// Parses fileName into a new container and must run before ImportStep2Foreground, which
        /// reads it. It touches no editor or window state.
        /// </summary>
        public void ImportStep1Background()
        { 
            container = new XLIFFContainer(fileName);
        }

        /// <summary>
        /// Returns null when IsImport is false or the editor has no current tab. In the second case
        /// RecallForEmptyDocument has already run and the converted document is dropped.
        /// </summary>
        public RadDocument ImportStep2Foreground()
        {
            if(IsImport)
            {
                editor.RecallForEmptyDocument();

                string xamlText = container.GetInnerXaml();
                // xamlText is passed by ref, so the text stored below as ReadOnlyXaml is whatever
                // ConvertXaml leaves in it.
                RadDocument document = ConvertXaml(new Stylesheet(), ref xamlText);

                tabObject currentTab = editor.CurrentTab;
                RadTabItem tabItem = editor.CurrentTabItem;
                tabManagement tabMng = new tabManagement(editor);

                if (currentTab != null)
                {
                    currentTab.setDocumentName(Path.GetFileNameWithoutExtension(fileName));
                    tabMng.setTabInformation(currentTab, tabItem);
                    currentTab.Type = DocumentType.XLIFF;
                    currentTab.ReadOnlyXaml = xamlText;
                    currentTab.documentSrc = document;
                    currentTab.SpecialTypeObject = container;
                    // The tab is marked unsaved twice: in the tab object here and in the tab item
                    // through tounSaved.
                    currentTab.setSaveStatus(false);

                    tabMng.tounSaved(tabItem);

                    
                    return document;
                }
            }

            return null;
        }

        /// <summary>
        /// Does nothing unless IsExport is true. The dialog opens in the last export folder only
        /// when that folder still exists. Cancelling the dialog, cancelling at the warning, or
        /// declining the LCID prompt ends the export without writing anything.
        /// </summary>
        public void Export()
        {
            if (this.IsExport)
            {
                SaveFileDialog saveFileDialog = helper.SafeSaveFileDialog(SharedTextResources.SaveAs3Dots, SharedTextResources.xliffFilter, false);
                AutoTranslate(false); 
                var lastExportPath = config.GetXLIFFLastExportPath();

                if (!String.IsNullOrEmpty(lastExportPath) && Directory.Exists(lastExportPath))
                    saveFileDialog.InitialDirectory = lastExportPath;
                
                saveFileDialog.FileName = helper.BuildFileName(exportDocumentName, exportLanguageShort);
                
                if (saveFileDialog.ShowDialog().GetValueOrDefault())
                {
                    // Maps each paragraph tag to its list of index and span-list pairs for the
                    // export language; container.Export consumes this map below.
                    Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>> lastExportList = validator.ValidateXamlAndGetSpans(exportLanguageShort, bgwWrapper, DocumentType.XLIFF, false);

                    if (!ExportHelper.WarnOrCancelDueToNotFounds(lastExportList, exportDocumentName, exportLanguageShort, true))
                    {
                        if (ApplyLCID())
                        {
                            container.Export(lastExportList);
                            // ExportPath is assigned before SaveAs runs, so it holds the chosen
                            // path even if saving then throws.
                            container.SaveAs(ExportPath = saveFileDialog.FileName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the LCID for the export language and hands both to the container. The user is
        /// asked to confirm only when the container's ExportLanguageCode then equals the short
        /// language code. Because || short-circuits, a differing code returns true with no prompt.
        /// </summary>
        private bool ApplyLCID()
        {
            exportLCID = dbManager.GetLanguageLCID(exportLanguageShort);
            container.SetExportLanguage(exportLanguageShort, exportLCID);

            return container.ExportLanguageCode != exportLanguageShort || UserConfirmMissingLCID();
        }

        /// <summary>
        /// Builds a two-line message, the formatted missing-locale note followed by a continue
        /// question, and returns true only when the user answers Yes.
        /// </summary>
        private bool UserConfirmMissingLCID()
        {
            var strBuilder = new StringBuilder();
            strBuilder.AppendFormat(XamlInterfaceResources.msg_XLIFFMissingExportLocale_Format, exportLanguageShort);
            strBuilder.AppendLine();
            strBuilder.Append(XamlInterfaceResources.msg_ContinueAnyway);

            return MessageBoxResult.Yes == FGMessageBox.Show(
                strBuilder.ToString(), 
                XamlInterfaceResources.msg_MissingExportLocale_Header, 
                MessageBoxButton.YesNo, 
                MessageBoxImage.Warning, 
                MessageBoxResult.OK);
        }
    }
}
