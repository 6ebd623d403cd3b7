/*
 * Wraps one WordprocessingML run and converts between it and SFSpan objects in both directions. On
 * import, the constructor reads the run's children into a plain string, turning tabs, line breaks,
 * page breaks and non-breaking hyphens into single placeholder characters, or passes a picture to
 * the container's picture handler. GetSpans then turns that text or image into spans, and
 * FormatSFSpan copies the run's formatting, hyperlink target, comment indexes and bookmark ids
 * onto each span. On export, the static CreateRunsFromSpan splits a span's text at the same
 * placeholders and rebuilds runs and bookmarks, while FormatRun writes the span's formatting back
 * as run properties. Bookmark ids are collected per run through the Store methods and can be
 * renumbered by TransformBookmarks.
 */
namespace SingleFeeder
{
    using DocumentFormat.OpenXml;
    using DocumentFormat.OpenXml.Packaging;
    using DocumentFormat.OpenXml.Wordprocessing;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Holds the source run, its extracted text or image, the field infos that cover it, and
    /// per-run comment, bookmark and correction state used while spans are produced and formatted.
    /// </summary>
    public class DOCXRun
    {
        /// <summary>
        /// Text of a FieldCode that marks a temporary run standing for the start of a hyperlink;
        /// CreateHyperlinkStartTempRun writes it and IsHyperlinkStartTempRun looks for it.
        /// </summary>
        public const string HyperlinkStartTempMarker = "SFHyperlinkStart";
        public const string HyperlinkEndTempMarker = "SFHyperlinkEnd";
        /// <summary>
        /// Captures the quoted target after HYPERLINK in a field code, so HYPERLINK "abc" yields
        /// abc in group 1; a target holding a double quote does not match.
        /// </summary>
        private static Regex regexFieldCodeHyperlink = new Regex("HYPERLINK \"([^\"]+)\"", RegexOptions.Compiled);
        /// <summary>
        /// Matches a tab or any of the three placeholder characters that GetTextFromRun writes for
        /// a non-breaking hyphen, a page break and a line break; the capture group makes
        /// Regex.Split keep each match as its own array entry.
        /// </summary>
        private static Regex regexSplitRunText = new Regex(string.Format("([\t{0}])", string.Concat("–", "◊", "¬")), RegexOptions.Compiled);
        /// <summary>
        /// Shared by every instance: GetSpans passes these to FormatStringConverter, and the tags
        /// container is passed by ref, so whatever GetSpans stores in it carries over between runs.
        /// </summary>
        private static PictureTranslationHelper dummyPicHelper = new PictureTranslationHelper();
        private static TagsContainer dummyTagsContainer = new TagsContainer();
        /// <summary>
        /// Backing field for Helper; it is static, so one resolved instance serves every run.
        /// </summary>
        private static IHelperFunctions _helper;

        private string _txt;
        private Image _image;
        private BitmapImage _bitmapImage;
        private SFImageInline _imageInline;
        DOCXContainer _container;
        private bool _isAnchor = false;
        /// <summary>
        /// Bookmark ids attached to this run: start ids are kept on the left side and end ids on
        /// the right side of the container.
        /// </summary>
        private MoveIdsContainer bookmarks = new MoveIdsContainer();

        public Run Run { get; private set; }
        public List<DOCXRun> OLD_RunsInFieldCharRange { get; set; }
        public List<DOCXFieldInfo> FieldInfo { get; set; }
        public int RangeSection { get; set; }
        /// <summary>
        /// Comment range of the variant this run belongs to, taken from the data container at
        /// construction; the three CommentId properties below read from it.
        /// </summary>
        public DOCXCommentRange VariantCommentRange { get; private set; }
        public List<string> CommentIds { get; private set; }
        public DOCXParagraph Parent { get; private set; }

        public string CommentIdOfVariant
        {
            get
            {
                if (VariantCommentRange != null)
                {
                    return VariantCommentRange.SingleFeederCommentId;
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Returns the variant's comment id only when a variant range exists and its assignment is
        /// enabled, otherwise null.
        /// </summary>
        public string CommentIdIfEnabled
        {
            get
            {
                if (VariantCommentRange != null && VariantCommentRange.VariantAssignment.Enable)
                {
                    return CommentIdOfVariant;
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Returns the variant's comment id only when the variant already has a database id above
        /// zero, otherwise null.
        /// </summary>
        public string CommentIdIfInDB
        {
            get
            {
                if (VariantCommentRange != null && VariantCommentRange.VariantAssignment.DatabaseVariantId > 0)
                {
                    return CommentIdOfVariant;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// True when the flag was set or when any field info on this run is an SF document
        /// variable; the setter changes only the flag, so a document-variable field keeps output
        /// suppressed even after assigning false.
        /// </summary>
        public bool SuppressSpanOutput
        {
            get
            {
                return _suppressSpanOutput ||
                    FieldInfo != null && FieldInfo.FirstOrDefault(info => info.IsSFDocVariable) != null;
            }
            set
            {
                _suppressSpanOutput = value;
            }
        }
        /// <summary>
        /// Unlike SuppressSpanOutput, this makes GetSpans return an empty list without asking the
        /// container's SkipOutput.
        /// </summary>
        public bool AlwaysSuppressSpanOutput { get; set; }

        public int ModuleId { get; set; }
        /// <summary>
        /// Set to -1 by the private constructor.
        /// </summary>
        public int ModuleIndex { get; set; }

        public int CorrectionTranslationSetId { get; set; }
        /// <summary>
        /// Pairs the field translation set id with the span list taken from the data container; the
        /// pair is a struct, but its Value is the same list object as data.CorrectionSpans, so
        /// spans added in GetSpans land in that shared list.
        /// </summary>
        public KeyValuePair<int, List<SFSpan>> CorrectionSpans { get; set; }
        public List<SFSpan> ParagraphErrorSpans { get; set; }


        /// <summary>
        /// Set only on the text-only runs built by AddIndexEntryTextRuns.
        /// </summary>
        public int? IndexEntryId { get; private set; }
        public bool IsIndexEntryTextRun { get { return IndexEntryId != null; } }

        /// <summary>
        /// Picks the element that stands for this run in the document: the run itself when no field
        /// covers it, otherwise the first field's simple-field element if present, else the run of
        /// that field's first DOCXRun.
        /// </summary>
        public OpenXmlElement AnchorElement
        {
            get
            {
                if (FieldInfo.Count == 0)
                {
                    return Run;
                }
                else
                {
                    var info = FieldInfo.First();
                    if (info.ParentSimpleField != null)
                    {
                        return info.ParentSimpleField;
                    }
                    return info.Runs.First().Run;
                }
            }
        }

        public BitmapImage BitmapImage
        {
            get
            {
                return _bitmapImage;
            }
            set
            {
                _bitmapImage = value;
            }
        }
        public SFImageInline ImageInline
        {
            get
            {
                return _imageInline;
            }
            set
            {
                _imageInline = value;
            }
        }

        public Image Image
        {
            get
            {
                return _image;
            }
            set
            {
                _image = value;
            }
        }
        public string Text
        {
            get
            {
                return _txt;
            }
        }

        public List<OpenXmlElement> UnsupportedObjects { get; private set; }

        /// <summary>
        /// Resolves IHelperFunctions through SF_Resolver on first access and caches it in the
        /// static field for later calls.
        /// </summary>
        private static IHelperFunctions Helper
        {
            get
            {
                if (_helper == null)
                {
                    _helper = SF_Resolver.Resolve<IHelperFunctions>();
                }
                return _helper;
            }
        }

        /// <summary>
        /// True when any field info on this run carries the TOC or TOC-entry field code.
        /// </summary>
        public bool IsTOC
        {
            get
            {
                var fieldInfo = FieldInfo.FirstOrDefault(info => info.Code == DOCXFieldCodeNames.TOC || info.Code == DOCXFieldCodeNames.TOCEntry);
                return fieldInfo != null;
            }
        }
        /// <summary>
        /// Set when the run yields text, a tab, a symbol, a break, a hyphen or a picture element;
        /// runs holding only properties or field characters leave it false.
        /// </summary>
        public bool HasContent { get; private set; }
        public bool HasCorrectionError { get; set; }
        public FieldCharValues? FieldCharType { get; set; }
        public bool HasFieldCode { get; set; }

        /// <summary>
        /// Child types that GetTextFromRun skips without a warning because they carry no text of
        /// their own; the picture handler's element types are appended since pictures are handled
        /// separately in the constructor.
        /// </summary>
        private static System.Type[] DontAddToUnsupported = (new System.Type[] {
            typeof(FieldChar),
            typeof(FieldCode),
            typeof(RunProperties),
            typeof(SeparatorMark),
            typeof(ContinuationSeparatorMark),
            typeof(LastRenderedPageBreak),
            typeof(SoftHyphen),
            typeof(CommentReference)
                }).Concat(DOCXPictureHandler.pictureElementTypes).ToArray();

        /// <summary>
        /// Run property types that FormatSFSpan ignores without raising an unsupported-formatting
        /// warning.
        /// </summary>
        private static System.Type[] DontAddToUnsupportedFormat = {
                typeof(Languages),
                typeof(NoProof)
            };

        /// <summary>
        /// Shared initialisation: empty field info and unsupported lists so later code can
        /// enumerate them without null checks.
        /// </summary>
        private DOCXRun()
        {
            UnsupportedObjects = new List<OpenXmlElement>();
            FieldInfo = new List<DOCXFieldInfo>();
            ModuleIndex = -1;
        }

        /// <summary>
        /// abort is always assigned: it is set by ExtractImage when a picture is found and reset to
        /// false at the end, so it stays true only when picture extraction failed and asked to
        /// stop, in which case correction data is not prepared.
        /// </summary>
        public DOCXRun(Run run, DOCXParagraph paragraph, DOCXRunDataContainer data, DOCXContainer container, out bool abort)
            : this()
        {
            Run = run;
            Parent = paragraph;
            posInParagraph = data.RunPosInParagraph; VariantCommentRange = data.CommentRange;
            CommentIds = data.RangeProcessor.RunCommentIds;
            _container = container;

            // Runs before text and picture extraction so both read the run after the container has
            // processed its alternate-content children.
            WhipeAlternateContent();
            GetTextFromRun(run, data);

            OpenXmlElement unsuppElement = null;
            // Looks for a child holding a picture; when one is found the run counts as having
            // content even without text.
            unsuppElement = container.PictureHandler.GetchildWithPicture(Run);

            if (unsuppElement != null)
            {
                HasContent = true;
                // On success the picture handler fills ImageInline on this run; _isAnchor tells
                // whether the picture floats, and the run's comment ids are handed to the image.
                if (container.PictureHandler.ExtractImage(this, paragraph, data, unsuppElement, out _isAnchor, out abort))
                {
                    if (ImageInline != null)
                    {
                        ImageInline.Floating = _isAnchor;
                        ImageInline.CommentIds = this.CommentIds;
                    }
                }
                else
                {
                    // A failed extraction that asks to abort leaves the object out of
                    // UnsupportedObjects and skips PrepareCorrectionData.
                    if (abort)
                    {
                        return;
                    }

                    // wenn Image extrahiert, dann landet hier nicht! (wegen !abort)
                    UnsupportedObjects.Add(unsuppElement);
                    // The warning and console message are written only when AddType returns true
                    // for this element type.
                    if (data.Warnings.AddType(unsuppElement.GetType()))
                    {
                        data.Warnings.Add(DOCXWarningKind.UnsupportedImportObject);
                        string msg = "\r\nType: " + unsuppElement.GetType() + ", XMLName: " + unsuppElement.Prefix + ":" + unsuppElement.XmlQualifiedName.Name;
                        string caller = "DOCXRun.cs-DOXCRun()";
                        Console.WriteLine("DOCXUnsupported: " + caller + " -> Nicht Supportetes DOCXRun Element gefunden: " + msg);
                    }
                }

            }

            // Done last so correction spans are only wired up for runs that were fully built.
            PrepareCorrectionData(data);

            abort = false;
        }

        /// <summary>
        /// Only in SaveCorrections mode: a positive field translation set id links this run to that
        /// set and to the shared correction span list, and the paragraph's error span list is kept
        /// regardless of the id.
        /// </summary>
        private void PrepareCorrectionData(DOCXRunDataContainer data)
        {
            if (data.DOCXMode.HasFlag(OfficeMainInterface.Mode.SaveCorrections))
            {
                if (data.FieldTranslationSetId > 0)
                {
                    CorrectionTranslationSetId = data.FieldTranslationSetId;
                    CorrectionSpans = new KeyValuePair<int, List<SFSpan>>(data.FieldTranslationSetId, data.CorrectionSpans);
                }

                ParagraphErrorSpans = data.ParagraphErrorSpans;
            }
        }


        private void WhipeAlternateContent()
        {
            _container.WhipeAlternateContentChildren(Run);
        }

        /// <summary>
        /// Walks the run's children in order and appends one piece of text per child: text, a tab,
        /// a formatted symbol tag, or a placeholder character for a page break, line break or
        /// non-breaking hyphen; unknown children only raise a warning.
        /// </summary>
        private void GetTextFromRun(Run run, DOCXRunDataContainer data)
        {
            StringBuilder runStringBuilder = new StringBuilder();
            foreach (OpenXmlElement element in Run.ChildElements)
            {
                bool breakIndicatesNewParagraph = false;
                var type = element.GetType();
                if (element is Text)
                {
                    HasContent = true;
                    var txt = element as Text;
                    // Text marked to preserve space is copied unchanged; other text is trimmed at
                    // both ends.
                    if (txt.IsPreserveSpace())
                    {
                        runStringBuilder.Append(txt.Text);
                    }
                    else if (!string.IsNullOrEmpty(txt.Text))
                    {
                        // Non-breaking spaces are swapped for a control character before Trim and
                        // restored afterwards, so they survive trimming at the ends while ordinary
                        // spaces are removed.
                        string trimmedText = txt.Text.Replace(SFConstants.NonBreakingSpace, "\u0007"); // replace all nonbreaking spaces with another temporary character
                        trimmedText = trimmedText.Trim();
                        trimmedText = trimmedText.Replace("\u0007", SFConstants.NonBreakingSpace); // add the non-breaking spaces again

                        runStringBuilder.Append(trimmedText);
                    }
                }
                else if (element is TabChar)
                {
                    HasContent = true;
                    runStringBuilder.Append('\t');
                }
                else if (element is SymbolChar)
                {
                    HasContent = true;
                    var val = element as SymbolChar;
                    runStringBuilder.Append(FormatStringConverter.FormatSymbolTag(val.Font, val.Char));
                }
                else if (element is Break)
                {
                    HasContent = true;
                    var breakElement = (element as Break);
                    // Only a page break becomes the page placeholder; breaks of any other type, or
                    // without a type, become the line-break placeholder.
                    if (breakElement.Type != null && breakElement.Type.Value == BreakValues.Page)
                    {
                        // PrevBreak is rewritten after every child, so of two page breaks in a row
                        // the first writes a placeholder and sets the flag and the second writes
                        // nothing and clears it; three in a row give two placeholders. Since the
                        // flag lives on data, it also reaches the first child of the next run
                        // built with the same data.
                        if (!data.PrevBreak)
                        {
                            breakIndicatesNewParagraph = true;
                            runStringBuilder.Append("◊");
                        }
                    }
                    else
                    {
                        runStringBuilder.Append("¬");
                    }
                }
                else if (element is NoBreakHyphen)
                {
                    HasContent = true;
                    runStringBuilder.Append("–");
                }
                else
                {
                    // Listed text-free types are passed over silently; anything else raises an
                    // unsupported-element warning when AddType returns true.
                    if (DontAddToUnsupported.Contains(type) && !UnsupportedObjects.Contains(element))
                    {
                        // sofern nicht fehlender Text auftaucht... das kommt eigentlich nie vor...wir benötigen da auch keinen Text
                    }
                    else if (data.Warnings.AddType(type))
                    {
                        data.Warnings.Add(DOCXWarningKind.UnsupportedElement);

                        string msg = "\r\nType: " + element.GetType() + ", XMLName: " + element.Prefix + ":" + element.XmlQualifiedName.Name;
                        string caller = "DOCXRun.cs-GetTextFromRun()";
                        Console.WriteLine("DOCXUnsupported: " + caller + " -> Nicht Supportetes DOCXRun Element gefunden: " + msg);
                    }
                }

                // Every child resets the flag, so only a page break that directly precedes the
                // next child suppresses that child's page placeholder.
                data.PrevBreak = breakIndicatesNewParagraph;
            }
            _txt = runStringBuilder.ToString();
        }

        #region Performance-Test
        private void log(Stopwatch sw, string additionalIdentifier)
        {
        }
        #endregion

        /// <summary>
        /// Produces this run's spans: a module placeholder when ModuleId is positive, nothing when
        /// output is suppressed or there is no text, a single image span when an image was
        /// extracted, otherwise the spans parsed from the text.
        /// </summary>
        public List<SFSpan> GetSpans()
        {
            // In the next condition && binds before ||, so AlwaysSuppressSpanOutput suppresses on
            // its own while SuppressSpanOutput needs the container's SkipOutput to agree.
            if (ModuleId > 0)
            {
                return SFSpan.CreateModulePlaceholder(ModuleId).GetList();
            }
            else if (AlwaysSuppressSpanOutput ||
                SuppressSpanOutput && _container.SkipOutput(this))
            {
                return new List<SFSpan>();
            }
            
            List<SFSpan> spans;
            if (ImageInline == null)
            {
                if (string.IsNullOrEmpty(Text))
                {
                    return new List<SFSpan>();
                }

                // The placeholder characters written by GetTextFromRun stay inside the text handed
                // to the converter.
                var fs = new FormatStringConverter(Text, dummyPicHelper);
                spans = fs.GetSpans(ref dummyTagsContainer);
            }
            else
            {
                // Image spans get their comment indexes here because FormatSFSpan is given text
                // spans by the caller.
                var imgSpan = ImageInline.ToSpan();
                TransformAndApplyCommentIds(imgSpan);
                spans = new List<SFSpan>() { imgSpan };
            }

            if (_container.InterfaceMode.HasFlag(OfficeMainInterface.Mode.SaveCorrections))
            {
                // The |= keeps an error flag once set, even if a later call finds this run
                // unaffected.
                HasCorrectionError |= _container.IsAffectedByError(this);
                if (ParagraphErrorSpans != null && HasCorrectionError)
                {
                    // Spans are added to the paragraph's error list only when the run is affected
                    // by an error.
                    ParagraphErrorSpans.AddRange(spans);
                }

                if (CorrectionTranslationSetId > 0 && CorrectionSpans.Value != null)
                {
                    CorrectionSpans.Value.AddRange(spans);
                    // Stamps the set id on every span in the shared list, including spans added
                    // there by earlier runs of the same set.
                    CorrectionSpans.Value.ForEach(corrSpan => corrSpan.TranslationSetId = CorrectionTranslationSetId);
                }
            }
            return spans;
        }

        /// <summary>
        /// Returns false only when SkipXRef says the span's cross-reference is to be skipped; field
        /// infos are applied before that check, and the run properties, hyperlink, comments and
        /// bookmarks only after it.
        /// </summary>
        public bool FormatSFSpan(SFSpan span, DOCXStyleConverter styleConverter, List<KeyValuePair<int, DOCXFieldInfoBuffer>> refBuffer, ref int currentXRefId,
            DOCXWarnings warnings)
        {
            // Field infos run first so values they set, such as a font family, are not overwritten
            // by the run properties below.
            FieldInfo.ForEach(info => info.ApplyToSpan(span, refBuffer));

            if (SFSpan.SkipXRef(ref currentXRefId, span.XRefId))
            {
                return false;
            }

            // Index entry runs have no Run element, so they return here before any code reads Run.
            if (IsIndexEntryTextRun)
            {
                span.HLTextOnly = true;
                return true;
            }

            if (Run.RunProperties != null)
            {
                var properties = Run.RunProperties.ChildElements;

                foreach (OpenXmlElement childElement in properties)
                {
                    var elementType = childElement.GetType();
                    if (childElement is FontSizeComplexScript)
                    {
                        continue;
                    }
                    else if (string.IsNullOrEmpty(span.FontFamily) && childElement is RunFonts)
                    {
                        // The font family from the run is used only if nothing earlier set one on
                        // the span.
                        span.FontFamily = styleConverter.GetFontFamily(childElement as RunFonts);
                    }
                    else if (childElement is FontSize)
                    {
                        var fontSize = styleConverter.GetFontSize(childElement as FontSize);
                        if (fontSize != null)
                        {
                            // The converted size is halved before it is stored in points, so a
                            // value of 24 gives 12 points.
                            span.SetFontSizeInPoints(fontSize.Value * 0.5);
                        }
                    }
                    else if (childElement is Bold)
                    {
                        span.FontWeight = DOCXStyleConverter.GetFontWeight(childElement as Bold);
                    }
                    else if (childElement is DocumentFormat.OpenXml.Wordprocessing.Color)
                    {
                        var fontColor = DOCXStyleConverter.GetFontColor(childElement as DocumentFormat.OpenXml.Wordprocessing.Color);
                        if (!string.IsNullOrEmpty(fontColor) && OfficeStyleConverter.IsValidARGB(fontColor))
                        {
                            span.SetForeColorObject(OfficeStyleConverter.TryConvertColor(fontColor));
                        }
                    }
                    else if (childElement is Highlight)
                    {
                        System.Drawing.Color color;
                        if (DOCXStyleConverter.GetHighlightColorConverted(childElement as Highlight, out color))
                        {
                            span.SetHighlightColorObject(color);
                        }
                    }
                    else if (childElement is Italic)
                    {
                        span.FontStyle = DOCXStyleConverter.GetFontStyle(childElement as Italic);
                    }
                    else if (childElement is Underline)
                    {
                        span.UnderlineDecoration = DOCXStyleConverter.GetUnderline(childElement as Underline);
                    }
                    else if (childElement is VerticalTextAlignment)
                    {
                        span.BaselineAlignment = DOCXStyleConverter.GetBaselineAlignment(childElement as VerticalTextAlignment);
                    }
                    else if (childElement is Strike)
                    {
                        var strikeThrough = DOCXStyleConverter.GetStrikeThrough(childElement as Strike);
                        if (strikeThrough != null)
                        {
                            span.Strikethrough = strikeThrough.Value;
                        }
                    }
                    else if (childElement is RunStyle)
                    {
                        string runStyleValue = DOCXStyleConverter.GetRunStyle(childElement as RunStyle);
                        span.StyleName = runStyleValue;

                        // When the run style appears in the container's
                        // StyleNamesParagraphToCharacter map, the span's style name is overridden
                        // with the mapped value.
                        if (_container.StyleNamesParagraphToCharacter.ContainsKey(runStyleValue))
                        {
                            string paraStyleValue = _container.StyleNamesParagraphToCharacter[runStyleValue];
                            span.OverrideStyleName(paraStyleValue);
                        }
                    }
                    else
                    {
                        // Listed types are ignored quietly; other unknown formatting raises a
                        // warning only when AddType returns true.
                        if (DontAddToUnsupportedFormat.Contains(elementType)) // ignorierte Elemente ohne Warning (siehe oben)
                        { }
                        else if (warnings.AddType(elementType))
                        {
                            warnings.Add(DOCXWarningKind.UnsupportedFormatting);

                            string msg = "\r\nType: " + elementType + ", XMLName: " + childElement.Prefix + ":" + childElement.XmlQualifiedName.Name; ;
                            string caller = "DOCXRun.cs-FormatSFSpan()";
                            Console.WriteLine("DOCXUnsupported: " + caller + " -> Nicht Supportetes Format eines Runs gefunden: " + msg);
                        }
                    }
                }
            }

            // Hyperlink-Erkennung im Run
            string url = null;
            // Only a run whose direct parent is a Hyperlink element gets a URL, found by matching
            // the hyperlink's relationship id in the style converter's relationship list; a
            // missing id or no matching relationship leaves the span without one.
            if ((Run.Parent as DocumentFormat.OpenXml.Wordprocessing.Hyperlink) != null)
            {
                var hyperlink = (Run.Parent as DocumentFormat.OpenXml.Wordprocessing.Hyperlink);
                if (hyperlink.Id != null)
                {
                    var relationship = styleConverter.HyperlinkRelationships.FirstOrDefault(hr => (string)hr.Id == (string)hyperlink.Id);
                    if (relationship != null)
                    {
                        url = relationship.Uri.OriginalString;
                    }
                }
            }

            if (url != null)
            {
                span.HyperlinkUrl = url;
            }

            TransformAndApplyCommentIds(span);
            // Bookmark ids are written as the container's string form so CreateRunsFromSpan can
            // rebuild them from span.MarkerIds.
            if (!bookmarks.IsEmpty())
            {
                span.MarkerIds = bookmarks.ToString();
            }
            return true;
        }

        /// <summary>
        /// Comment ids are mapped to the container's comment indexes only when the run has at least
        /// one id and the container is not in foreign-correction mode.
        /// </summary>
        private void TransformAndApplyCommentIds(SFSpan span)
        {
            if (CommentIds != null && !_container.ForeignCorrection &&
                CommentIds.Count > 0)
            {
                span.CommentIds = _container.GetCommentIndexes(CommentIds);
            }
        }
        /// <summary>
        /// Same rule as TransformAndApplyCommentIds, but it writes the indexes onto ImageInline,
        /// which must be set.
        /// </summary>
        public void TransformAndCommentIdsOfImage()
        {
            if (CommentIds != null && !_container.ForeignCorrection &&
                CommentIds.Count > 0)
            {
                ImageInline.CommentIds = _container.GetCommentIndexes(CommentIds);
            }
        }

        private bool OLDHasHyperlinkInFieldCodes()
        {
            return OLDGetFirstHyperlinkFieldCodeRun() != null;
        }
        /// <summary>
        /// Returns the first run in the field range that holds exactly one FieldCode containing
        /// HYPERLINK, or null.
        /// </summary>
        private DOCXRun OLDGetFirstHyperlinkFieldCodeRun()
        {
            return OLD_RunsInFieldCharRange.FirstOrDefault(run => run.Run.Count(child => child is FieldCode && ((FieldCode)child).Text.Contains("HYPERLINK")) == 1);
        }

        #region Formatting (Callback)

        /// <summary>
        /// Builds a new RunProperties from the span and replaces the run's existing properties, so
        /// formatting not carried by the span is dropped.
        /// </summary>
        public static void FormatRun(Run r, SFSpan s)
        {
            DocumentFormat.OpenXml.Wordprocessing.RunProperties rProps = new DocumentFormat.OpenXml.Wordprocessing.RunProperties();
            if (!string.IsNullOrEmpty(s.FontFamily))
            {
                DocumentFormat.OpenXml.Wordprocessing.RunFonts rFonts = new DocumentFormat.OpenXml.Wordprocessing.RunFonts();
                rFonts.Ascii = new DocumentFormat.OpenXml.StringValue(s.FontFamily);
                rFonts.HighAnsi = new DocumentFormat.OpenXml.StringValue(s.FontFamily);
                rProps.RunFonts = rFonts;
            }

            if (s.HasFontSize)
            {
                DocumentFormat.OpenXml.Wordprocessing.FontSize fontSize = new DocumentFormat.OpenXml.Wordprocessing.FontSize();
                // The size is doubled, so a 12-point span is written as 24; the "##" format writes
                // no decimal places.
                fontSize.Val = new DocumentFormat.OpenXml.StringValue((s.GetFontSizeInPoints() * 2).ToString("##"));
                rProps.FontSize = fontSize;
            }

            if (!string.IsNullOrEmpty(s.FontWeight))
            {
                DocumentFormat.OpenXml.Wordprocessing.Bold bold = new DocumentFormat.OpenXml.Wordprocessing.Bold();
                // Any non-empty weight writes a Bold element, switched on only when the weight is
                // exactly "Bold"; Italic below follows the same rule.
                bold.Val = new DocumentFormat.OpenXml.OnOffValue(s.FontWeight == "Bold");
                rProps.Bold = bold;
            }

            if (!string.IsNullOrEmpty(s.FontStyle))
            {
                DocumentFormat.OpenXml.Wordprocessing.Italic italic = new DocumentFormat.OpenXml.Wordprocessing.Italic();
                italic.Val = new DocumentFormat.OpenXml.OnOffValue(s.FontStyle == "Italic");
                rProps.Italic = italic;
            }

            if (!string.IsNullOrEmpty(s.ForeColorString))
            {
                // The color is written without its alpha part; if nothing remains after stripping,
                // no Color element is written.
                string swithoutAlpha = OfficeStyleConverter.SubstractAlphaColor(s.ForeColorString);
                if (!string.IsNullOrEmpty(swithoutAlpha))
                {
                    rProps.Color = new DocumentFormat.OpenXml.Wordprocessing.Color() { Val = swithoutAlpha };
                }
            }

            if (!string.IsNullOrEmpty(s.HighlightColorString))
            {
                HighlightColorValues hlcvValue = DOCXStyleConverter.ConvertHighlightColor(s.HighlightColorString);

                Highlight highlightinFormat = new Highlight();
                highlightinFormat.Val = new DocumentFormat.OpenXml.EnumValue<HighlightColorValues>(hlcvValue);
                rProps.Highlight = highlightinFormat;
            }

            if (!string.IsNullOrEmpty(s.UnderlineDecoration))
            {
                Underline underlineInFormat = new Underline();
                underlineInFormat.Val = new DocumentFormat.OpenXml.EnumValue<UnderlineValues>(DOCXStyleConverter.ConvertUnderlineType(s.UnderlineDecoration));
                rProps.Underline = underlineInFormat;
            }

            if (!string.IsNullOrEmpty(s.BaselineAlignment))
            {
                VerticalPositionValues baselineAlignment;
                // The alignment is written only when its text parses as a VerticalPositionValues
                // name; other values are dropped.
                if (Enum.TryParse(s.BaselineAlignment, out baselineAlignment))
                {
                    VerticalTextAlignment vta = new VerticalTextAlignment();
                    vta.Val = new DocumentFormat.OpenXml.EnumValue<VerticalPositionValues>(baselineAlignment);
                    rProps.VerticalTextAlignment = vta;
                }
            }
            if (s.HasStriketrough)
            {
                Strike strike = new Strike();
                strike.Val = new DocumentFormat.OpenXml.OnOffValue(s.Strikethrough);
                rProps.Strike = strike;
            }

            if (!string.IsNullOrEmpty(s.StyleName))
            {
                rProps.RunStyle = new RunStyle() { Val = s.StyleName };
            }

            r.RunProperties = rProps;
        }

        #endregion

        /// <summary>
        /// Turns one span into one or more new runs inserted after lastAffectedElement, wraps them
        /// in the span's bookmarks and fields, and returns the runs; lastAffectedElement is moved
        /// forward so the next span continues after this one.
        /// </summary>
        public static List<Run> CreateRunsFromSpan(out OpenXmlElement firstAffectedElement, SFSpan span, DOCXPictureHandler pictureHandler, DOCXParagraph parentParagraph, DOCXRunDataContainer data, ref OpenXmlElement lastAffectedElement)
        {
            firstAffectedElement = null;
            string parentTextId = parentParagraph.UniqueID;

            string txt = span.Text;

            List<Run> createdRuns = new List<Run>();

            // With the capturing regex, "a\tb" splits into "a", "\t" and "b", and "\tb" into "",
            // "\t" and "b"; the empty entries are skipped below.
            string[] split = DOCXRun.regexSplitRunText.Split(txt);

            for (int i = 0; i < split.Length; i++)
            {
                if (string.IsNullOrEmpty(split[i]))
                {
                    continue;
                }

                // Each piece gets its own run, inserted after the previous one so the pieces keep
                // their order.
                lastAffectedElement = lastAffectedElement.TryInsertAfterSelf(new Run());
                createdRuns.Add(lastAffectedElement as Run);

                OpenXmlElement child;
                // A span with a picture set id gets the replaced drawing in place of its text
                // piece.
                if (span.PictureSetId > 0)
                {
                    child = pictureHandler.GetReplacedDrawing(parentParagraph, span);
                }
                else if (split[i] == "\t")
                {
                    child = new TabChar();
                }
                else if (split[i] == "¬")
                {
                    child = new Break();
                }
                else if (split[i] == "◊")
                {
                    child = new Break() { Type = BreakValues.Page };
                }
                else if (split[i] == "–")
                {
                    child = new NoBreakHyphen();
                }
                else
                {
                    child = new Text();
                    (child as Text).ApplyText(split[i]);
                }

                 lastAffectedElement.AppendChild(child);
            }

            // Rebuilds the bookmark ids that FormatSFSpan stored in MarkerIds; without them no
            // bookmark elements are inserted.
            var bookmarks = string.IsNullOrEmpty(span.MarkerIds) ? null : new MoveIdsContainer(span.MarkerIds);
            if (createdRuns.Count > 0)
            {
                // When the text gave no pieces, no runs are created, firstAffectedElement stays
                // null and lastAffectedElement is unchanged.
                OpenXmlElement firstElement = createdRuns.First();
                OpenXmlElement lastElement = lastAffectedElement;
                if (bookmarks != null)
                {
                    // Start bookmarks are inserted before the first run and end bookmarks after
                    // the last, with each returned element becoming the anchor for the next
                    // insertion.
                    bookmarks.IdsLeft.ForEach(id => firstElement = firstElement.TryInsertBeforeSelf(DOCXContainer.CreateBookmarkElement(true, id, data, parentTextId, span.TranslationSetId)));
                    bookmarks.IdsRight.ForEach(id => lastElement = lastElement.TryInsertAfterSelf(DOCXContainer.CreateBookmarkElement(false, id, data, parentTextId, span.TranslationSetId)));
                }
                // Fields may wrap the runs further and move the outer elements; the final first
                // and last elements are what the caller gets back.
                DOCXFieldInfo.ApplyFieldToRuns(span, createdRuns, data, bookmarks, ref firstElement, ref lastElement);
                lastAffectedElement = lastElement;
                firstAffectedElement = firstElement;
            }

            return createdRuns;
        }

        #region special runs
        /// <summary>
        /// True when at least one child matches ElementIsAWantedChild.
        /// </summary>
        public static bool RunHasWantedChild(Run run)
        {
            foreach (OpenXmlElement element in run.ChildElements)
            {
                if (ElementIsAWantedChild(element))
                {
                    return true;
                }
            }
            return false;
        }
        static System.Type[] wantedChildTypes = null;
        /// <summary>
        /// The type list is built on first use; the match uses the exact type from GetType, so
        /// derived types are not counted.
        /// </summary>
        public static bool ElementIsAWantedChild(OpenXmlElement element)
        {
            if (wantedChildTypes == null)
            {
                wantedChildTypes = new[]
                {
                    typeof(Text), typeof(Break), typeof(TabChar), typeof(Drawing), typeof(Picture),
                    typeof(EmbeddedObject), typeof(NoBreakHyphen), typeof(SymbolChar)};
            }
            return wantedChildTypes.Contains(element.GetType());
        }

        private static System.Type[] childTypesToKeep = null;
        /// <summary>
        /// Same lazily built exact-type check, for run properties and field characters and codes.
        /// </summary>
        public static bool ChildHasToBeKept(OpenXmlElement element)
        {
            if (childTypesToKeep == null)
            {
                childTypesToKeep = new[] { typeof(RunProperties), typeof(FieldChar), typeof(FieldCode) };
            }
            return childTypesToKeep.Contains(element.GetType());
        }

        public static Run CreateHyperlinkEndTempRun()
        {
            var run = new Run();
            run.Append(new FieldCode(HyperlinkEndTempMarker));
            return run;
        }
        /// <summary>
        /// The run holds two FieldCodes, the marker followed by the URL, which is the layout
        /// IsHyperlinkStartTempRun expects.
        /// </summary>
        public static Run CreateHyperlinkStartTempRun(string url)
        {
            var run = new Run();
            run.Append(new FieldCode(HyperlinkStartTempMarker), new FieldCode(url));
            return run;
        }
        public static bool IsHyperlinkStartTempRun(OpenXmlElement element, ref string url)
        {
            // Requires exactly one marker FieldCode and takes the URL from the last child, which
            // must be a FieldCode with different text; url is left unchanged when false is
            // returned.
            if ((element is Run) && element.ChildElements.Count(child => (child is FieldCode) && ((FieldCode)child).Text == HyperlinkStartTempMarker) == 1)
            {
                var urlElement = element.ChildElements.Last() as FieldCode;
                if (urlElement != null && urlElement.Text != HyperlinkStartTempMarker)
                {
                    url = urlElement.Text;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True for a run with exactly one FieldCode whose text is the end marker.
        /// </summary>
        public static bool IsHyperlinkEndTempRun(OpenXmlElement element)
        {
            return (element is Run) &&
                element.ChildElements.Count(child => (child is FieldCode) && ((FieldCode)child).Text == HyperlinkEndTempMarker) == 1;
        }

        #endregion special runs

        /// <summary>
        /// Each id is stored as a start bookmark; ids must be integer strings or StoreBookmark
        /// throws.
        /// </summary>
        public void StoreBookmarkStarts(List<string> bookmarks)
        {
            foreach (var id in bookmarks)
            {
                StoreBookmark(id, true);
            }
        }
        public void StoreBookmarkEnds(List<string> bookmarks)
        {
            foreach (var id in bookmarks)
            {
                StoreBookmark(id, false);
            }
        }
        public void StoreBookmarkEnd(string bookmark)
        {
            StoreBookmark(bookmark, false);
        }
        public bool HasBookmarks
        {
            get
            {
                return !bookmarks.IsEmpty();
            }
        }
        /// <summary>
        /// Bookmark ids must parse as integers; a start goes to the left side of the container, an
        /// end to the right, and any other id throws.
        /// </summary>
        private void StoreBookmark(string bookmark, bool start)
        {
            int i;
            if (int.TryParse(bookmark, out i))
            {
                if (start)
                {
                    bookmarks.AddIdLeft(i);
                }
                else
                {
                    bookmarks.AddIdRight(i);
                }
            }
            else
            {
                throw new Exception(string.Format("Unerwartete Bookmark Id: {0}", bookmark));
            }
        }
        /// <summary>
        /// Adds this run's ids to the target's container; this run keeps its own.
        /// </summary>
        public void CopyBookmarks(DOCXRun target)
        {
            target.bookmarks.AddIds(bookmarks);
        }
        private bool _suppressSpanOutput = false;
        private int posInParagraph;
        
        /// <summary>
        /// Replaces each stored id by its index in the buffer plus one, so index 0 becomes id 1; a
        /// result of 0 or less drops the id. Start and end sides are renumbered separately into a
        /// fresh container.
        /// </summary>
        public void TransformBookmarks(List<KeyValuePair<int, string>> bookmarkBuffer)
        {
            if (!bookmarks.IsEmpty())
            {
                var oldBookmarks = bookmarks;
                bookmarks = new MoveIdsContainer();
                foreach (var oldId in oldBookmarks.IdsLeft)
                {
                    int newId = DOCXParagraph.GetBookmarkIndex(oldId, bookmarkBuffer) + 1;
                    if (newId > 0)
                    {
                        bookmarks.AddIdLeft(newId);
                    }
                }
                foreach (var oldId in oldBookmarks.IdsRight)
                {
                    int newId = DOCXParagraph.GetBookmarkIndex(oldId, bookmarkBuffer) + 1;
                    if (newId > 0)
                    {
                        bookmarks.AddIdRight(newId);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the run's children for debugging.
        /// </summary>
        public override string ToString()
        {
            return Run.DebugChildren();
        }

        /// <summary>
        /// Returns one entry per pair. Non-positive ids seen before any field is inserted give
        /// null; later non-positive ids repeat the last inserted run. A positive id inserts a
        /// TranslationSetId field and then a TranslationSetId_Done field after the last run,
        /// records the last run of the first field, and chains the next field after the second. For
        /// ids 0, 5, 0, 7 the result is null, the end of the 5 field, the end of the 5 done field,
        /// the end of the 7 field.
        /// </summary>
        public List<Run> AddTranslationSetIdFieldsAfterSelf(List<KeyValuePair<int, List<SFSpan>>> idsAndSpans)
        {
            List<Run> runs = new List<Run>();
            Run lastRun = Run;
            foreach (var pair in idsAndSpans)
            {
                var id = pair.Key;
                if (lastRun == Run && id <= 0)
                {
                    runs.Add(null);
                    continue;
                }

                if (id <= 0)
                {
                    runs.Add(lastRun);
                    continue;
                }

                var preSpaceRun = DOCXFieldInfo.InsertSFIdFieldRuns(lastRun, SFDocVariableType.TranslationSetId, id, DOCXFieldInfo.InsertFieldRunMethod.AfterAnchorReturnLastRun);
                lastRun = preSpaceRun;
                runs.Add(lastRun);
                lastRun = DOCXFieldInfo.InsertSFIdFieldRuns(lastRun, SFDocVariableType.TranslationSetId_Done, id, DOCXFieldInfo.InsertFieldRunMethod.AfterAnchorReturnLastRun);
            }
            return runs;
        }

        internal void MoveParagraphIdInfoBeforeSelf(DOCXFieldInfo idFieldInfo)
        {
            // Moves the id field's runs only when it has runs, this run is not among them, and the
            // field's first run sits later in the paragraph than this run.
            if (idFieldInfo.Runs.Count > 0 &&
                idFieldInfo.Runs.Count(run => run.Equals(this)) == 0 &&
                idFieldInfo.Runs.First().posInParagraph > this.posInParagraph)
            {
                Run prevRun = null;
                // The first moved run goes directly before this run and each following one after
                // the previous, so the field keeps its internal order.
                foreach (var run in idFieldInfo.Runs.Select(r => r.Run))
                {
                    run.Remove();
                    if (prevRun == null)
                    {
                        prevRun = Run.InsertBeforeSelf(run);
                    }
                    else
                    {
                        prevRun = prevRun.InsertAfterSelf(run);
                    }
                }
            }
        }
        public bool HasChild(OpenXmlElement element)
        {
            return Run.ChildElements.Contains(element);
        }

        /// <summary>
        /// Inserts the new run after the old one before removing it, so the new run takes the old
        /// one's place; the property then points to the new run.
        /// </summary>
        internal void ReplaceRun(Run newRun)
        {
            Run.InsertAfterSelf(newRun);
            Run.Remove();
            Run = newRun;
        }

        /// <summary>
        /// Creates a text-only DOCXRun for each index entry id not yet in lastIndexEntryIds and
        /// records the id there, so the same entry is added once across calls.
        /// </summary>
        public void AddIndexEntryTextRuns(List<DOCXRun> target, List<int> lastIndexEntryIds)
        {
            foreach (var info in FieldInfo.Where(inf => inf.HasIndexEntryId).ToList())
            {
                if (!lastIndexEntryIds.Contains(info.IndexEntryId))
                {
                    // Built with the private constructor, so Run stays null; FormatSFSpan returns
                    // at the index-entry check before reading Run.
                    target.Add(new DOCXRun()
                    {
                        _txt = info.Value,
                        IndexEntryId = info.IndexEntryId,
                        _container = _container
                    });
                    
                    lastIndexEntryIds.Add(info.IndexEntryId);
                }
            }
        }
    }
}
