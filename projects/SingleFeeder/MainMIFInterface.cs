// The missing MainMIFInterface: imports a MIF file into the editor in two steps (background, then
// UI thread), either as a new document or as an update of a stored one.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Telerik.Windows.Documents.FormatProviders.Xaml;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Styles;

namespace SingleFeeder
{
    /// <summary>
    /// Interface class for the import of MIF files: step 1 reads the file into a MIFContainer and
    /// builds the paragraph XAML, step 2 turns it into a document on the UI thread.
    /// </summary>
    public class MainMIFInterface : OfficeMainInterface
    {
        #region Event

        public class ImportedEventArgs : EventArgs
        {
            public RadDocument Document { get; set; }
            public string Xaml { get; set; }
            public MIFContainer ContainerImport { get; set; }
        }

        public event EventHandler<ImportedEventArgs> ImportFinished;

        #endregion Event

        #region Members

        public string FileName { get; private set; }
        /// <summary>
        /// True when the file updates the stored document (existingDocumentId) instead of opening
        /// a new one.
        /// </summary>
        public bool IsUpdate { get; private set; }
        private bool updatePictures;
        private MIFContainer containerImport;
        private MIFContainer containerExisting;
        private MIFStyleConverter styleConverter;
        private Stylesheet stylesheet;
        private Dictionary<int, IMIFParagraph> paragraphs;
        private XamlValidator existingValidator;
        private string exportDocumentName;

        /// <summary>
        /// Tags of the imported paragraphs that the stored document holds unchanged; their XAML
        /// (with the translations) is taken over from the stored document.
        /// </summary>
        public List<SFParagraphTag> TagsExisting { get; private set; }

        /// <summary>
        /// Id of the stored FrameMaker document that the update is written to.
        /// </summary>
        public int TargetFMDocumentId
        {
            get { return containerExisting != null ? containerExisting.FramemakerDocumentId : containerImport.FramemakerDocumentId; }
        }

        #endregion Members

        #region Constructors

        /// <summary>
        /// Opens a MIF file as a new document.
        /// </summary>
        public MainMIFInterface(string fileName, XamlFormatProvider xamlFormatProvider, BackgroundWorker bgw)
            : base(xamlFormatProvider)
        {
            FileName = fileName;
            bgwWrapper = new BackgroundWorkerWrapper { BackgroundWorker = bgw };
            TagsExisting = new List<SFParagraphTag>();
        }

        /// <summary>
        /// Updates the stored document bookId with a new version of its MIF file; the update must
        /// be made in the document's original language.
        /// </summary>
        public MainMIFInterface(string fileName, XamlFormatProvider xamlFormatProvider, int bookId, DocumentTree tree, bool updatePictures,
            string languageShort, BackgroundWorker bgw)
            : this(fileName, xamlFormatProvider, bgw)
        {
            IsUpdate = true;
            existingDocumentId = bookId;
            existingDocumentTree = tree;
            originalLanguageShort = languageShort;
            this.updatePictures = updatePictures;
        }

        /// <summary>
        /// Writes the stored document bookId as MIF in the language languageShort, on the MIF
        /// file it was imported from (container).
        /// </summary>
        public MainMIFInterface(string documentName, int bookId, DocumentTree tree, string languageShort, MIFContainer container,
            XamlValidator validator, BackgroundWorkerWrapper bgwWrapper)
            : base(bookId, tree, languageShort)
        {
            exportDocumentName = documentName;
            containerImport = container;
            _validator = validator;
            this.bgwWrapper = bgwWrapper;
        }

        #endregion Constructors

        #region Import

        /// <summary>
        /// Runs on the background thread: reads the file, compares it with the stored document on
        /// update, converts the paragraphs to spans and builds their XAML.
        /// </summary>
        public void ImportStep1Background()
        {
            containerImport = new MIFContainer(FileName, existingDocumentId, existingDocumentTree, false);
            paragraphs = containerImport.GetParagraphsWithStrings();
            if (IsUpdate)
            {
                CompareWithExisting();
            }

            styleConverter = new MIFStyleConverter(containerImport);
            stylesheet = styleConverter.ConvertStyleCatalogs();
            inlinesImport = new Dictionary<SFParagraphTag, List<SFInline>>();
            sbXaml = new System.Text.StringBuilder();
            bgwWrapper.CurrentNumberOfRuns = paragraphs.Count * 2;
            bgwWrapper.InitProgress();

            foreach (var paragraph in paragraphs.Values)
            {
                if (paragraph is MIFParagraph)
                {
                    ConvertParagraph((MIFParagraph)paragraph);
                }
                else if (paragraph is MIFImportObject)
                {
                    ConvertPictures((MIFImportObject)paragraph);
                }
                bgwWrapper.ReportProgress(false, false);
            }
            // The definitions of the cross-reference formats are translated as well; the export
            // finds them again by their safe names.
            foreach (var xRefFormat in containerImport.GetXRefFormats())
            {
                var inlines = new List<SFInline> { new SFSpan { Text = MIFContainer.MIFDecode(xRefFormat.Definition) } };
                ValidateAndStoreInlines(new SFParagraphTag(containerImport.GetSafeXRefName(xRefFormat.Name), true), ref inlines);
            }
            BuildXamlAndDoAddInSave(ApplyParagraphStyling);
        }

        /// <summary>
        /// Runs on the UI thread: makes the document of the XAML built in step 1 and reports it
        /// through ImportFinished. T is RadDocument or String (the XAML).
        /// </summary>
        public T ImportStep2Foreground<T>()
        {
            if (containerImport == null || sbXaml == null)
            {
                return default(T);
            }
            string xaml = sbXaml.ToString();
            RadDocument document = ConvertXaml(stylesheet, ref xaml);
            sbXaml.Clear();

            if (ImportFinished != null)
            {
                ImportFinished(this, new ImportedEventArgs { Document = document, Xaml = xaml, ContainerImport = containerImport });
            }
            if (typeof(T) == typeof(RadDocument))
            {
                return (T)(object)document;
            }
            return typeof(T) == typeof(string) ? (T)(object)xaml : default(T);
        }

        /// <summary>
        /// Marks the paragraphs that the stored document holds (unchanged) and keeps their tags;
        /// the picture identifiers of the stored document pass to the imported one.
        /// </summary>
        private void CompareWithExisting()
        {
            int framemakerDocumentId = dbManager.GetFramemakerDocumentId(existingDocumentId);
            containerExisting = new MIFContainer(framemakerDocumentId, existingDocumentId, existingDocumentTree, false);
            // Only its ids are read after the comparison, so its temp files go right away.
            using (containerExisting)
            {
                if (!string.Equals(containerExisting.OriginalLanguageShort, originalLanguageShort, StringComparison.OrdinalIgnoreCase))
                {
                    throw new SFMIFException(string.Format(SharedTextResources.MainMIFInterface_ExMIFUpdateNotOriginalLanguage_Format,
                        originalLanguageShort, containerExisting.OriginalLanguageShort));
                }
                containerExisting.FlagUnchangedExternalParagraphs(paragraphs, updatePictures);
                containerExisting.FlagUnchangedExternalXRefFormats(containerImport.GetXRefFormats());
                containerExisting.CopyPictureIdentifiersForUpdate(containerImport);
            }
            TagsExisting = paragraphs.Values.OfType<MIFParagraph>().Where(para => para.GetIsExisting() && para.GetIsUnchanged())
                .Select(para => new SFParagraphTag(para.Unique)).ToList();
            existingValidator = new XamlValidator(dbManager.GetDocumentXml(existingDocumentId), existingDocumentId, existingDocumentTree);
        }

        /// <summary>
        /// The spans of one paragraph under its unique; each index marker becomes its own part,
        /// linked to the paragraph.
        /// </summary>
        private void ConvertParagraph(MIFParagraph paragraph)
        {
            styleConverter.NextParagraph();
            var inlines = new List<SFInline>();
            int currentXRefId = -1;
            foreach (var line in paragraph.GetAllLinesWithStrings(containerImport))
            {
                foreach (var mifString in line.StoredStrings)
                {
                    SFSpan span = styleConverter.FormatSpan(mifString, paragraph.Font, ref currentXRefId);
                    if (span != null)
                    {
                        inlines.Add(span);
                    }
                }
            }
            ValidateAndStoreInlines(new SFParagraphTag(paragraph.Unique), ref inlines);

            foreach (var marker in paragraph.AllMarkers.Where(marker => marker.Type == MIFMarker.Types.Index && marker.TextParts != null))
            {
                int part = 0;
                foreach (var markerPart in marker.TextParts)
                {
                    inlines.Add(styleConverter.FormatSpan(markerPart));
                    ValidateAndStoreInlines(new SFParagraphTag(marker.Unique, paragraph.Unique, ++part, markerPart.FollowedByString), ref inlines);
                }
            }
        }

        /// <summary>
        /// The pictures of an import object (its insets, or else the file it links), as inlines
        /// under its unique.
        /// </summary>
        private void ConvertPictures(MIFImportObject importObject)
        {
            var tag = new SFParagraphTag(importObject.GetUnique());
            var inlines = importObject.PictureInsets.SelectMany(inset => containerImport.ConvertPicture(inset, importObject)).ToList();
            if (inlines.Count == 0 && !string.IsNullOrEmpty(importObject.ImportObFileDI))
            {
                // A linked picture: the file named in the import object.
                inlines = containerImport.ConvertPicture(importObject.ImportObFileDI, importObject);
            }
            inlines.ForEach(inline => StoreInline(tag, inline));
        }

        /// <summary>
        /// Paragraph formats of the MIF paragraph (or of the paragraph that an index marker part
        /// links to).
        /// </summary>
        public void ApplyParagraphStyling(SFParagraphTag paragraphTag, SFParagraph sfPara)
        {
            int unique = paragraphTag.LinkToMIFUnique > 0 ? paragraphTag.LinkToMIFUnique : paragraphTag.MIFUnique;
            IMIFParagraph paragraph;
            if (paragraphs.TryGetValue(unique, out paragraph) && paragraph is MIFParagraph)
            {
                styleConverter.FormatParagraph(sfPara, (MIFParagraph)paragraph);
            }
        }

        #endregion Import

        #region Update

        /// <summary>
        /// Inner XAML of the stored document's paragraph with this tag (its translations included).
        /// </summary>
        public string GetExistingParaXaml(SFParagraphTag tag)
        {
            var paragraph = existingValidator == null ? null : existingValidator.GetParagraph(tag);
            return paragraph == null ? null : paragraph.InnerXml;
        }

        /// <summary>
        /// Runs on the UI thread after the import: shows the warnings of the import, which may ask
        /// the user.
        /// </summary>
        public void ApplyUpdatedStates()
        {
            containerImport.ShowWarnings();
        }

        /// <summary>
        /// On update the imported container takes the identity of the stored one (document ids,
        /// tree, language), so that saving writes to the stored document.
        /// </summary>
        public void CopyUpdatedContainerInfo()
        {
            if (containerExisting != null)
            {
                containerImport.ApplyDatabaseInfomationFrom(containerExisting);
            }
        }

        #endregion Update

        #region Export

        /// <summary>
        /// Runs on the background thread: asks for the variable values, fills each paragraph with
        /// its translation in the export language and writes the file. Returns false when the user
        /// cancels.
        /// </summary>
        public bool Export(string filePath)
        {
            if (!IsExport || !GetExportVariableValuesFromUser())
            {
                return false;
            }
            containerImport.PrepareForExport(bgwWrapper, false, false, exportLanguageShort, filePath, exportVariables);
            AutoTranslate(true);
            var spans = Validator.ValidateXamlAndGetSpans(exportLanguageShort, bgwWrapper, DocumentType.MIF, true);
            if (ExportHelper.WarnOrCancelDueToNotFounds(spans, exportDocumentName, exportLanguageShort, true))
            {
                return false;
            }
            // The language replacement marks the XML as changed, so it comes after the fill, which
            // reloads changed XML first.
            containerImport.FillParagraphsWithSpans(new MIFContainer.ExportData(spans), exportLanguageShort);
            containerImport.ReplaceLanguages(exportLanguageShort);
            using (var stream = File.Create(filePath))
            {
                containerImport.GetBackAndWriteMIF(stream);
            }
            return true;
        }

        #endregion Export
    }
}
