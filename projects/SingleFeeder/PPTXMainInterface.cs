/*
 * Loads a PowerPoint file into a PPTXContainer and writes it back out, with one constructor for
 * each direction. Import runs in two steps: the first loads the file, and the second turns the
 * container's XAML into a RadDocument for ImportFinished subscribers. Export validates the edited
 * XAML into span lists that the container rebuilds and saves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.FormatProviders.Xaml;
namespace SingleFeeder
{
    class PPTXMainInterface : OfficeMainInterface
    {
        public event EventHandler<ImportFinishedEventArgs<PPTXContainer>> ImportFinished;

        private string originalLanguageShort;
        private BackgroundWorkerWrapper backgroundWorkerWrapper;

        // Import
        public string ImportFilePath { get; private set; }

        // Export
        private PPTXContainer container;
        private string documentName;
        private XamlValidator validator;
        public string ExportFilePath { get; private set; }
        public bool NeverOpen { get; private set; }
        public bool AlwaysOpen { get; private set; }

        /// <summary>
        /// Import-mode constructor: only the source path, language and worker are stored, and the
        /// container stays unset until ImportStep1InBackgroundThread runs.
        /// </summary>
        public PPTXMainInterface(string importFilePath, string originalLanguageShort, XamlFormatProvider xamlFormatProvider, BackgroundWorkerWrapper backgroundWorkerWrapper)
            : base(xamlFormatProvider)
        {
            ImportFilePath = importFilePath;
            this.originalLanguageShort = originalLanguageShort;
            this.backgroundWorkerWrapper = backgroundWorkerWrapper;
        }

        /// <summary>
        /// Export-mode constructor: receives an already built container and the validator that
        /// Export depends on.
        /// </summary>
        public PPTXMainInterface(string documentName, int documentId, DocumentTree existingDocumentTree, string language, PPTXContainer container, XamlValidator validator, BackgroundWorkerWrapper backgroundWorkerWrapper, bool neverOpen, bool alwaysOpen)
            : base(documentId, existingDocumentTree, language)
        {
            this.documentName = documentName;
            this.container = container;
            this.validator = validator;
            this.backgroundWorkerWrapper = backgroundWorkerWrapper;
            this.NeverOpen = neverOpen;
            this.AlwaysOpen = alwaysOpen;
        }

        /// <summary>
        /// Returns false and does nothing unless the base reports import mode.
        /// </summary>
        internal bool ImportStep1InBackgroundThread()
        {
            if (IsImport)
            {
                container = new PPTXContainer(ImportFilePath);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reads the container set in step 1, so step 1 must finish first; if ImportFinished has no
        /// subscriber, nothing is converted.
        /// </summary>
        internal void ImportStep2InForegroundThread()
        {
            if (IsImport && ImportFinished != null)
            {
                string xamlString = container.GetXaml();
                RadDocument document = ConvertXaml(container.StylesheetTelerik, ref xamlString);
                // DocumentName is the file name without folder or extension, so a path ending in
                // slides.pptx gives slides.
                ImportFinished(this, new ImportFinishedEventArgs<PPTXContainer>
                {
                    Container = container,
                    DocumentName = Path.GetFileNameWithoutExtension(ImportFilePath),
                    RadDocument = document
                });
            }
        }

        internal bool Export()
        {
            if (IsExport)
            {
                // Validation runs before the container is touched because its span lists, keyed by
                // paragraph tag, are the input that GetBackPPTXDocument writes back.
                AutoTranslate(false);
                Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>> validationResult = validator.ValidateXamlAndGetSpans(
                    exportLanguageShort, backgroundWorkerWrapper,
                    DocumentType.PPTX, false);
                // These are set on the container before the rebuild and save that follow.
                container.ExportLanguageShort = exportLanguageShort;
                container.ExportDocumentName = documentName;
                // The file is saved and ExportFilePath is set only if the rebuild succeeds;
                // otherwise the method returns false.
                if (container.GetBackPPTXDocument(validationResult, backgroundWorkerWrapper))
                {
                    container.SaveExportDocument();
                    ExportFilePath = container.ExportFilePath;
                    return true;
                }
            }
            return false;
        }
    }
}
