/*
 * Wraps a PowerPoint package so its text can be imported for translation and later written back.
 * The file-path constructor loads the package, reads the theme colours, collects every
 * text-bearing part (used masters and layouts, slides, diagram data, charts and chart user shapes)
 * into allSlides keyed by relationship id, and then builds a stylesheet. XAML appended through
 * AppendXaml is only kept while IsImporting is true, which is only inside that constructor. The id
 * constructor reads only database metadata. CreateInDB and GetBackPPTXDocument load the package
 * lazily, and export groups translated spans by slide id, has each matching slide replace its
 * text, and flushes the package.
 */
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using _Drawings = DocumentFormat.OpenXml.Drawing;
using _Charts = DocumentFormat.OpenXml.Drawing.Charts;
using _Diagrams = DocumentFormat.OpenXml.Drawing.Diagrams;

namespace SingleFeeder
{
    public class PPTXContainer : OfficeContainer
    {
        /// <summary>
        /// Set only for the span of the file-path constructor; it gates the XAML append methods so
        /// later calls add nothing.
        /// </summary>
        public bool IsImporting { get; private set; }

        /// <summary>
        /// True only between loading the package and flushing it in GetBackPPTXDocument.
        /// </summary>
        public bool IsExporting { get; private set; }

        public string OriginalLanguage { get; private set; }

        public string OriginalFileName { get; private set; }

        public string ExportLanguageShort { get { return exportLanguage; } set { exportLanguage = value; } }

        /// <summary>
        /// Id of the owning document; CreateInDB compares it with its argument to choose between
        /// updating the stored record and creating a new one.
        /// </summary>
        public int ExistingDocumentId { get; private set; }

        /// <summary>
        /// Database id of this presentation record; any value above zero counts as stored, and it
        /// is 0 for a container built from a file until CreateInDB succeeds.
        /// </summary>
        public int PPTXDocumentId { get; private set; }

        public bool ParagraphIdsAdded { get; set; }

        /// <summary>
        /// Created only by the file-path constructor, so it stays null for a container built from
        /// an id; the append methods never reach it then because IsImporting is false.
        /// </summary>
        private StringBuilder xamlBuilder;

        private PresentationDocument pptxDocument;

        /// <summary>
        /// Keyed by relationship id. It is set to null whenever pptxDocument is replaced, so the
        /// next export rebuilds it from the current package. Dictionary.Add throws
        /// ArgumentException on a repeated key.
        /// </summary>
        private Dictionary<string, PPTXSlide> allSlides;

        private PresentationPart presentationPart;
        /// <summary>
        /// Filled from the slides' own relationships, so only layouts and masters that some slide
        /// references are collected later.
        /// </summary>
        private HashSet<SlideLayoutPart> slideLayoutsInUse;
        private HashSet<SlideMasterPart> slideMastersInUse;

        /// <summary>
        /// Distinct lists of style names. Each stored entry is a copy, and lists with equal entries
        /// are kept once.
        /// </summary>
        private List<List<Enum>> styleNamesInUse = new List<List<Enum>>();

        /// <summary>
        /// Stays null when the theme has no extra color scheme and lacks either a main scheme or a
        /// first master's map; ConvertStyleDefinitions then builds no stylesheet.
        /// </summary>
        private DocumentFormat.OpenXml.Drawing.ColorMap colorMap;
        private DocumentFormat.OpenXml.Drawing.ColorScheme colorScheme;

        public PPTXContainer(string filePath) : base(OfficeDocumentType.PPTX)
        {
            IsImporting = true;
            xamlBuilder = new StringBuilder();

            byte[] data = base.ReadData(filePath, null);

            pptxDocument = base.LoadFromData<PresentationDocument>(data);
            presentationPart = pptxDocument.PresentationPart;

            // The theme is read first because ConvertStyleDefinitions needs colorMap. That
            // conversion runs last so it sees any style names reported while the parts were
            // collected.
            ReadTheme();
            GetAllSlides();
            ConvertStyleDefinitions();

            IsImporting = false;
        }

        /// <summary>
        /// Does not load the package here; CreateInDB or GetBackPPTXDocument loads it from the
        /// database when noDocument is set.
        /// </summary>
        public PPTXContainer(int pptxDocumentId) : base (OfficeDocumentType.PPTX)
        {
            PPTXDocumentId = pptxDocumentId;

            GetDocumentInformation(PPTXDocumentId);
        }

        /// <summary>
        /// Clearing allSlides keeps the collection from pointing at parts of the previously loaded
        /// package.
        /// </summary>
        private void LoadDocumentFromDb()
        {
            pptxDocument = base.LoadFromDatabase<PresentationDocument>(PPTXDocumentId);
            allSlides = null;
        }

        private void GetDocumentInformation(int pptxDocumentId)
        {
            dbmanager.GetPPTXDocument(pptxDocumentId, out string filename, out string originalLanguage, out int existingDocId);
            OriginalFilename = filename;
            OriginalLanguage = originalLanguage;
            ExistingDocumentId = existingDocId;
        }

        private void ReadTheme()
        {
            // The first extra color scheme is used; if the theme has none, the main color scheme
            // and the first master's color map are used instead.
            if (presentationPart.ThemePart?.Theme?.ExtraColorSchemeList is DocumentFormat.OpenXml.Drawing.ExtraColorSchemeList extraColorSchemes &&
                extraColorSchemes.GetFirstChild<DocumentFormat.OpenXml.Drawing.ExtraColorScheme>() is DocumentFormat.OpenXml.Drawing.ExtraColorScheme firstColorScheme)
            {
                colorMap = firstColorScheme.ColorMap;
                colorScheme = firstColorScheme.ColorScheme;
            }
            else if (presentationPart.ThemePart?.Theme?.ThemeElements?.ColorScheme is DocumentFormat.OpenXml.Drawing.ColorScheme mainColorScheme &&
                presentationPart.SlideMasterParts.FirstOrDefault()?.SlideMaster?.ColorMap is DocumentFormat.OpenXml.Presentation.ColorMap masterColorMap)
            {
                // The master's map is a Presentation ColorMap, a different element type from the
                // Drawing ColorMap stored here, so its attributes are copied onto a new element.
                colorMap = new DocumentFormat.OpenXml.Drawing.ColorMap();
                colorMap.SetAttributes(masterColorMap.GetAttributes());
                colorScheme = mainColorScheme;
            }
        }

        /// <summary>
        /// Works in three passes. It first records the slides and the layouts and masters they use.
        /// It then adds the used masters with their used layouts, diagrams and charts. Finally it
        /// adds the slides with their diagrams and charts.
        /// </summary>
        private void GetAllSlides()
        {
            Presentation presentation = presentationPart.Presentation;
            allSlides = new Dictionary<string, PPTXSlide>();

            Dictionary<string, SlidePart> allSlidesInFile = new Dictionary<string, SlidePart>();

            slideLayoutsInUse = new HashSet<SlideLayoutPart>();
            slideMastersInUse = new HashSet<SlideMasterPart>();

            string relId;
            SlidePart slidePart;
            
            // Relationship ids come from the presentation's slide id list, so slides are handled
            // in presentation order.
            foreach (SlideId slideId in presentation.SlideIdList.ChildElements.OfType<SlideId>())
            {
                relId = slideId.RelationshipId;
                slidePart = (SlidePart)presentationPart.GetPartById(relId);
                allSlidesInFile[relId] = slidePart;
                foreach (SlideLayoutPart layout in slidePart.Parts.Where(pair => pair.OpenXmlPart is SlideLayoutPart).
                    Select(pair => pair.OpenXmlPart as SlideLayoutPart))
                {
                    if (!slideLayoutsInUse.Contains(layout))
                    {
                        slideLayoutsInUse.Add(layout);
                    }
                    if (!slideMastersInUse.Contains(layout.SlideMasterPart))
                    {
                        slideMastersInUse.Add(layout.SlideMasterPart);
                    }
                }
            }

            SlideMasterPart masterPart;
            // A used master is added without a HasContent check, unlike every other part collected
            // here.
            foreach (SlideMasterId masterId in presentation.SlideMasterIdList.ChildElements.OfType<SlideMasterId>())
            {
                relId = masterId.RelationshipId;
                masterPart = (SlideMasterPart)presentationPart.GetPartById(relId);
                if (slideMastersInUse.Contains(masterPart))
                {
                    allSlides.Add(relId, new PPTXSlide<DocumentFormat.OpenXml.Presentation.SlideMaster>(masterPart.SlideMaster, relId, this, null));
                    GetSlidesOfLayoutParts(masterPart, relId);
                    GetSlidesOfDiagrammData(masterPart, relId);
                    GetSlidesOfChartData(masterPart, relId);
                }
            }
            
            PPTXSlide<DocumentFormat.OpenXml.Presentation.Slide> slide;
            // Diagram and chart parts of a slide are collected even when the slide itself has no
            // content and is left out of allSlides.
            foreach (KeyValuePair<string, SlidePart> slidePartPair in allSlidesInFile)
            {
                relId = slidePartPair.Key;
                slidePart = slidePartPair.Value;

                slide = new PPTXSlide<DocumentFormat.OpenXml.Presentation.Slide>(slidePart.Slide, relId, this, null);

                if (slide.HasContent)
                {
                    allSlides.Add(relId, slide);
                }

                GetSlidesOfDiagrammData(slidePart, relId);

                GetSlidesOfChartData(slidePart, slide.RelationshipId);
            }
            
        }

        /// <summary>
        /// Only layouts that some slide uses are kept. Each one records the master's relationship
        /// id as its parent, passed as the fourth argument.
        /// </summary>
        private void GetSlidesOfLayoutParts(SlideMasterPart slideMasterPart, string relationshipId)
        {
            PPTXSlide<DocumentFormat.OpenXml.Presentation.SlideLayout> slide;

            SlideLayoutPart layout;
            foreach (IdPartPair idPartPair in slideMasterPart.Parts.Where(pair => pair.OpenXmlPart is SlideLayoutPart))
            {
                layout = idPartPair.OpenXmlPart as SlideLayoutPart;
                if (slideLayoutsInUse.Contains(layout))
                {
                    slide = new PPTXSlide<DocumentFormat.OpenXml.Presentation.SlideLayout>(layout.SlideLayout, idPartPair.RelationshipId, this, relationshipId);
                    if (slide.HasContent)
                    {
                        allSlides.Add(slide.RelationshipId, slide);
                    }
                    GetSlidesOfDiagrammData(layout, slide.RelationshipId);
                    GetSlidesOfChartData(layout, slide.RelationshipId);
                }
            }
        }

        /// <summary>
        /// Looks only at diagram data parts directly under the given part. Each is added with the
        /// given relationship id as its parent.
        /// </summary>
        private void GetSlidesOfDiagrammData(OpenXmlPart slidePart, string relationshipId)
        {
            PPTXSlide<_Diagrams.DataModelRoot> slide;
            DiagramDataPart dataPart;

            foreach (IdPartPair idPartPair in slidePart.Parts.Where(pair => pair.OpenXmlPart is DiagramDataPart))
            {
                dataPart = idPartPair.OpenXmlPart as DiagramDataPart;
                slide = new PPTXSlide<_Diagrams.DataModelRoot>(dataPart.DataModelRoot, idPartPair.RelationshipId, this, relationshipId);
                if (slide.HasContent)
                {
                    allSlides.Add(slide.RelationshipId, slide);
                }
            }
        }

        /// <summary>
        /// For each chart directly under the part, the chart is added if it has content. Its
        /// drawing parts are scanned with the chart's relationship id as their parent, whether or
        /// not the chart itself was added.
        /// </summary>
        private void GetSlidesOfChartData(OpenXmlPart slidePart, string relationshipId)
        {
            PPTXSlide<_Charts.ChartSpace> slide;
            ChartPart chartPart;

            foreach (IdPartPair idPartPair in slidePart.Parts.Where(pair => pair.OpenXmlPart is ChartPart))
            {
                chartPart = idPartPair.OpenXmlPart as ChartPart;
                slide = new PPTXSlide<_Charts.ChartSpace>(chartPart.ChartSpace, idPartPair.RelationshipId, this, relationshipId);
                if (slide.HasContent)
                {
                    allSlides.Add(slide.RelationshipId, slide);
                }
                GetSlidesOfShapesWithText(chartPart, slide.RelationshipId);
            }
        }

        private void GetSlidesOfShapesWithText(OpenXmlPart slidePart, string relationshipId)
        {
            PPTXSlide<_Charts.UserShapes> slide;
            ChartDrawingPart shapePart;

            foreach (IdPartPair idPartPair in slidePart.Parts.Where(pair => pair.OpenXmlPart is ChartDrawingPart))
            {
                shapePart = idPartPair.OpenXmlPart as ChartDrawingPart;
                slide = new PPTXSlide<_Charts.UserShapes>(shapePart.UserShapes, idPartPair.RelationshipId, this, relationshipId);
                if (slide.HasContent)
                {
                    allSlides.Add(slide.RelationshipId, slide);
                }
            }
        }

        public void AppendParagraphXamlStart(SFParagraph paragraph)
        {
            if (IsImporting)
            {
                paragraph.AppendStart(xamlBuilder);
            }
        }

        public void AppendXaml(string xaml)
        {
            if (IsImporting)
            {
                xamlBuilder.Append(xaml);
            }
        }

        /// <summary>
        /// Returns null for a container built from an id, because no builder exists then.
        /// </summary>
        public string GetXaml()
        {
            return xamlBuilder?.ToString();
        }

        /// <summary>
        /// Scans the stored lists linearly. For example, reporting [A, B] twice stores one copy;
        /// reporting [B, A] afterwards depends on EntriesEqual.
        /// </summary>
        internal void ReportStyleNames(List<System.Enum> styleNames)
        {
            if (styleNamesInUse.Count(names => names.EntriesEqual(styleNames)) == 0)
            {
                styleNamesInUse.Add(styleNames.ToList());
            }
        }

        /// <summary>
        /// Returns false as soon as storing the record or its data fails, and true otherwise.
        /// </summary>
        public override bool CreateInDB(int documentID, string originalLanguage)
        {
            // A container built from an id has no package loaded yet, so it is fetched before any
            // data is written.
            if (PPTXDocumentId > 0 && noDocument)
            {
                LoadDocumentFromDb();
            }
            OriginalLanguage = originalLanguage;
            if (ParagraphIdsAdded)
            {
                ParagraphIdsAdded = false;
            }

            // The same document that is already stored is flushed and updated in place; anything
            // else gets a new record under documentID.
            if (ExistingDocumentId == documentID && PPTXDocumentId > 0)
            {
                if (!FlushAndUpdateDataInDB(PPTXDocumentId))
                {
                    return false;
                }
            }
            else
            {
                // ExistingDocumentId is changed before the new record is created, so it holds
                // documentID even when creation fails.
                ExistingDocumentId = documentID;

                PPTXDocumentId = dbmanager.AddPPTXDocument(documentID, OriginalFilename, originalLanguage);
                // Zero or a negative id from AddPPTXDocument counts as failure.
                if (!(PPTXDocumentId > 0))
                {
                    return false;
                }
                else
                {
                    if (UpdateDataInDB() == false)
                    {
                        return false;
                    }

                    // The original bytes are stored only when present and within the allowed size;
                    // skipping them does not make the call fail.
                    if (_originalData != null && dbmanager.SizeAllowed(_originalData))
                    {
                        dbmanager.UpdatePPTXDocumentOriginalBytes(PPTXDocumentId, _originalData);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// pptxDocument is replaced by what the base call returns, so allSlides is cleared to be
        /// rebuilt from the new package.
        /// </summary>
        private bool UpdateDataInDB()
        {
            allSlides = null;
            pptxDocument = base.UpdateDataInDB<PresentationDocument>(PPTXDocumentId, out bool success);
            return success;
        }

        public bool GetBackPPTXDocument(Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>> allSpans, BackgroundWorkerWrapper bgwWrapper)
        {
            this.bgwWrapper = bgwWrapper;

            // Returns false without touching the package when there is no stored record or the
            // not-found check returns true. Because the checks short-circuit, the file name is
            // requested only after the other two pass.
            if (PPTXDocumentId > 0 && !WarnOrCancelDueToNotFounds(allSpans, true) && RetrieveExportFileNameFromUser(null))
            {
                IsExporting = true;

                if (noDocument)
                {
                    LoadDocumentFromDb();
                }

                // After a reload allSlides is null. presentationPart is taken again from the
                // current package before collecting, since it may still refer to the previous one.
                if (allSlides == null)
                {
                    presentationPart = pptxDocument.PresentationPart;
                    GetAllSlides();
                }

                Dictionary<string, Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>>> spansForSlides
                    = GroupSpansBySlide(allSpans);

                // Slide ids with no entry in allSlides are skipped, such as parts that had no
                // content when collected.
                foreach (string slideId in spansForSlides.Keys)
                {
                    if (allSlides.ContainsKey(slideId))
                    {
                        allSlides[slideId].ReplaceWithTranslation(spansForSlides[slideId]);
                    }
                }

                FlushDocumentIntoStream();
                IsExporting = false;

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Paragraph tags with no PPTXSlideId are dropped. For example, T1 and T2 on rId2 and T3
        /// with null give {rId2: {T1, T2}}.
        /// </summary>
        private Dictionary<string, Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>>> GroupSpansBySlide(
        Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>> allSpans)
        {
            Dictionary<string, Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>>> spansForSlides
                = new Dictionary<string, Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>>>();
            string slideId;
            foreach (var pair in allSpans)
            {
                slideId = pair.Key.PPTXSlideId;
                if (slideId != null)
                {
                    if (!spansForSlides.ContainsKey(slideId))
                    {
                        spansForSlides[slideId] = new Dictionary<SFParagraphTag, List<KeyValuePair<int, List<SFSpan>>>>();
                    }
                    spansForSlides[slideId].Add(pair.Key, pair.Value);
                }
            }
            return spansForSlides;
        }

        /// <summary>
        /// colorScheme is set together with colorMap in ReadTheme, so both are present whenever
        /// this builds a stylesheet.
        /// </summary>
        public void ConvertStyleDefinitions()
        {
            if (colorMap != null)
            {
                StylesheetTelerik = PPTXStyleConverter.CreateStylesheet(colorMap, colorScheme, styleNamesInUse);
            }
        }
    }
}
