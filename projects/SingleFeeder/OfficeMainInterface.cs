/*
 * Holds the state shared by one document import or export in the modes given by Mode. Incoming
 * inlines are gathered per paragraph tag through ValidateAndStoreInlines and StoreInline(s).
 * BuildXamlAndDoAddInSave then turns the import dictionary into paragraph XAML in sbXaml, saving
 * translation units in the add-in save modes, and WriteDocumentXamlAndPositions writes the
 * validator's document back to the database. Export paths can first ask the user for variable
 * values and check or auto-translate the target language. The validator and the segmentation
 * setting are created or loaded on first use and then reused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Documents.FormatProviders.Xaml;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Styles;

namespace SingleFeeder
{
    public class OfficeMainInterface
    {
        /// <summary>
        /// Values are bits that combine, so AddIn | SaveCorrections is 3. MainApp is zero and means
        /// that no other flag is set; HasFlag(Mode.MainApp) is true for every value.
        /// </summary>
        public enum Mode
        {
            MainApp = 0,
            AddIn = 1,
            SaveCorrections = 2,
            ForeignLanguage = 4,
            StreamBased = 8
        }

        public enum CorrectionsBehavior
        {
            Empty,
            AllowCreatingTranslations,
            Strict,
            NotApplicable,
            ErrorOnCorrectionMismatch
        }

        /// <summary>
        /// Variables from the last variable dialog that are not excluded, as a new list on each
        /// get; null when the dialog has not run or threw.
        /// </summary>
        public List<Variable> MissingVariables
        {
            get
            {
                if (exportVariables != null)
                {
                    return exportVariables.Where(exVar => !exVar.Exclude).ToList();
                }
                return null;
            }
        }

        public bool Error { get; protected set; }
        public bool AutoTranslationDone { get; private set; }
        public bool ImageMarker { get; set; }

        protected OfficeMainInterface.Mode interfaceMode;
        protected OfficeMainInterface.CorrectionsBehavior correctionsBehavior;
        private XamlFormatProvider xamlFormatProvider;
        protected bool IsExport;
        protected bool IsImport;

        protected DocumentTree existingDocumentTree = DocumentTree.SF_TellingTheWorld;
        protected int existingDocumentId;
        protected string exportLanguageShort;
        protected string originalLanguageShort;
        protected Dictionary<SFParagraphTag, List<SFInline>> inlinesFromExisting;
        protected Dictionary<SFParagraphTag, List<SFInline>> inlinesImport;
        protected StringBuilder sbXaml;
        protected Dictionary<SFParagraphTag, Dictionary<int, SpanSegmentationConflict>> correctionSegmentationConflicts;

        protected IDatabaseCommands dbManager = SF_Resolver.Resolve<IDatabaseCommands>();
        protected IConfigManager cfgManager = SF_Resolver.Resolve<IConfigManager>();
        protected BackgroundWorkerWrapper bgwWrapper;

        protected List<Variable> exportVariables;

        /// <summary>
        /// Null until SegmentationBySentence first queries the database; that answer is reused for
        /// the life of the instance.
        /// </summary>
        private bool? _segmentationBySentence;

        protected XamlValidator _validator;
        /// <summary>
        /// Created on first access from the document id, tree and original language as they are at
        /// that moment; later changes to those fields do not reach an existing validator.
        /// </summary>
        protected XamlValidator Validator
        {
            get
            {
                if (_validator == null)
                {
                    _validator = new XamlValidator(String.Empty, existingDocumentId, existingDocumentTree, originalLanguageShort);
                }
                return _validator;
            }
        }

        protected bool SegmentationBySentence
        {
            get
            {
                if (!this._segmentationBySentence.HasValue)
                {
                    this._segmentationBySentence = this.dbManager.GetIsSegmentationBySentence();
                }
                return this._segmentationBySentence.Value;
            }
        }

        /// <summary>
        /// Sentence saving and correction saving exclude each other, because SaveCorrections turns
        /// this one off. Both need sentence segmentation; with it off, both are false and
        /// ValidateAndStoreInlines normalizes spans instead.
        /// </summary>
        protected bool SaveSentencesAddIn => interfaceMode.HasFlag(Mode.AddIn) && !interfaceMode.HasFlag(Mode.SaveCorrections) && SegmentationBySentence;

        protected bool SaveCorrectionsAddIn => interfaceMode.HasFlag(Mode.SaveCorrections) && SegmentationBySentence;

        protected bool ForeignLanguage => interfaceMode.HasFlag(Mode.ForeignLanguage);

        /// <summary>
        /// Strict applies only while corrections are being saved; in any other mode a Strict
        /// setting has no effect.
        /// </summary>
        protected bool StrictCorrection => SaveCorrectionsAddIn && correctionsBehavior == CorrectionsBehavior.Strict;

        /// <summary>
        /// Import constructor; keeps the provider that ConvertXaml exports and imports with.
        /// </summary>
        public OfficeMainInterface(XamlFormatProvider xamlFormatProvider)
        {
            this.xamlFormatProvider = xamlFormatProvider;
            IsImport = true;
        }

        /// <summary>
        /// Export constructor; the id, tree and language feed the validator, the variable dialog
        /// and the translation checks.
        /// </summary>
        public OfficeMainInterface(int existingDocumentId, DocumentTree existingDocumentTree, string exportLanguageShort)
        {
            IsExport = true;
            this.existingDocumentId = existingDocumentId;
            this.existingDocumentTree = existingDocumentTree;
            this.exportLanguageShort = exportLanguageShort;
        }

        /// <summary>
        /// Runs the variable dialog synchronously on the parent dispatcher, or the current thread's
        /// dispatcher if there is none, so a background worker can call it. Returns false when the
        /// dialog is closed without a true result.
        /// </summary>
        protected bool GetExportVariableValuesFromUser(List<Variable> valuesKnown = null)
        {
            var dispatcher = bgwWrapper.ParentDispatcher ?? Dispatcher.CurrentDispatcher;
            bool result = true;
            dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    var _cursor = Mouse.OverrideCursor;
                    Mouse.OverrideCursor = null;
                    bool? dialogResult;
                    try
                    {
                        dialogResult = UCVariableSelection.ShowDialog(existingDocumentId, existingDocumentTree, exportLanguageShort, valuesKnown, out exportVariables);
                        result = dialogResult.HasValue && dialogResult.Value;
                    }
                    catch (Exception ex)
                    {
                        // A failing dialog does not stop the caller: the variables are cleared, so
                        // MissingVariables is null, and true is returned.
                        SimpleHelper.LogExceptionAndMethod(ex);
                        exportVariables = null;
                        result = true;
                    }
                    Mouse.OverrideCursor = _cursor;
                }));
            return result;
        }

        /// <summary>
        /// Always imports the result back into a RadDocument; xaml is replaced with the full
        /// document XAML.
        /// </summary>
        protected RadDocument ConvertXaml(Stylesheet stylesheet, ref string xaml)
        {
            RadDocument doc;
            ConvertXaml(true, stylesheet, out doc, ref xaml);
            return doc;
        }

        protected void ConvertXaml(bool importXaml, Stylesheet stylesheet, out RadDocument doc, ref string xaml)
        {
            doc = new RadDocument();
            doc.LayoutMode = DocumentLayoutMode.FlowNoWrap;
            var editor = new RadDocumentEditor(doc);
            // The single space gives the new document content before export; the regex below swaps
            // its match for the caller's XAML, which leaves that XAML inside a document shell
            // carrying the stylesheet's styles.
            editor.Insert(" ");
            if (stylesheet != null)
            {
                stylesheet.ApplyStylesheetToDocument(doc);
            }
            // Keeps the caller's text, because xaml is overwritten by the export on the next line.
            string _xaml = xaml;
            xaml = xamlFormatProvider.Export(doc);
            // A MatchEvaluator inserts the caller's XAML literally, so '$' sequences in it are not
            // read as substitution patterns; every match gets the same text.
            xaml = XamlValidator.RegexForParagraphSingleLine.Replace(xaml, (match) =>
            {
                return _xaml;
            });
            if (importXaml)
            {
                // White images are applied to the assembled XAML, and the document is rebuilt from
                // the validator's result; xaml itself keeps the unprocessed text.
                XamlValidator val = new XamlValidator(xaml);
                val.ApplyWhiteImages();
                doc = (RadDocument)xamlFormatProvider.Import(val.XAML);
            }
        }

        /// <summary>
        /// Returns false only when the target is not the base language, the document is not fully
        /// translated and the user answers No.
        /// </summary>
        protected bool ContinueExportIfNotFoundMsg(bool includeModules = false)
        {
            if (SFSpan.GetBaseLanguageShort() != exportLanguageShort && !dbManager.DocumentIsFullyTranslated(existingDocumentId, exportLanguageShort, includeModules))
            {
                if (MessageBoxResult.No == MessageBox.Show(String.Format(SharedTextResources.OfficeMainInterface_msgTranslationIncomlete_Format, "not_found"), SharedTextResources.OfficeMainInterface_msgTranslationIncomlete_Format_Title, MessageBoxButton.YesNo))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Uses the same check as ContinueExportIfNotFoundMsg; AutoTranslationDone holds the
        /// helper's result, or false when no translation was needed.
        /// </summary>
        protected void AutoTranslate(bool includeModules = false)
        {
            if (SFSpan.GetBaseLanguageShort() != exportLanguageShort && !dbManager.DocumentIsFullyTranslated(existingDocumentId, exportLanguageShort, includeModules))
            {
                List<string> onlyLangs = new List<string>() { exportLanguageShort };
                AutoTranslationDone = TranslationHelper.AutoTranslateBook(existingDocumentId, onlyLangs, includeModules, cfgManager.GetExcelExactFormatting());
            }
            else
            {
                AutoTranslationDone = false;
            }
        }

        /// <summary>
        /// Checks and stores one paragraph's inlines, then empties the list so the caller can fill
        /// it again. An empty list returns true and stores nothing. In correction mode, spans are
        /// separated for the native language and only checked for a foreign one; any conflicts are
        /// recorded under the tag, the inlines are dropped and false is returned. Outside both
        /// add-in save modes, spans are normalized first; in sentence mode they are stored
        /// unchanged.
        /// </summary>
        protected bool ValidateAndStoreInlines(SFParagraphTag tag, ref List<SFInline> inlines)
        {
            bool validated = true;
            if (inlines.Count > 0)
            {
                if (SaveCorrectionsAddIn)
                {
                    Dictionary<int, SpanSegmentationConflict> conflicts;
                    if (!ForeignLanguage)
                    {
                        Validator.SpanSegmentation.SeperateSpans(inlines, StrictCorrection, out conflicts);
                    }
                    else
                    {
                        conflicts = Validator.SpanSegmentation.DetectConflictsForeignCorrection(inlines);
                    }
                    if (conflicts != null && conflicts.Count > 0)
                    {
                        validated = false;
                        // Dictionary.Add throws if this tag already has conflicts recorded.
                        correctionSegmentationConflicts.Add(tag, conflicts);
                    }
                }
                else if (!SaveSentencesAddIn)
                {
                    List<SFSpan> spans = inlines.ToSpanList();
                    SFSpan.NormalizeSpans(ref spans);
                    inlines = spans.ToInlineList<SFSpan>();
                }
                if (validated)
                {
                    // A copy is stored because the list is cleared right after.
                    StoreInlines(tag, inlines.ToList());
                }
                inlines.Clear();
            }
            return validated;
        }

        /// <summary>
        /// The first call for a tag stores the given list object itself, so later calls append into
        /// that same list.
        /// </summary>
        protected void StoreInlines(SFParagraphTag tag, List<SFInline> inlines, bool fromExisting = false)
        {
            var dict = GetInlineDictionary(fromExisting);
            if (!dict.ContainsKey(tag))
            {
                dict.Add(tag, inlines);
            }
            else
            {
                dict[tag].AddRange(inlines);
            }
        }

        private Dictionary<SFParagraphTag, List<SFInline>> GetInlineDictionary(bool fromExisting)
        {
            return fromExisting ? inlinesFromExisting : inlinesImport;
        }

        protected void StoreInline(SFParagraphTag tag, SFInline inline, bool fromExisting = false)
        {
            var dict = GetInlineDictionary(fromExisting);
            if (!dict.ContainsKey(tag))
            {
                dict.Add(tag, new List<SFInline>());
            }
            dict[tag].Add(inline);
        }

        public delegate void ApplyParagraphStylingDelegate(SFParagraphTag paragraphTag, SFParagraph sfPara);

        /// <summary>
        /// Builds one XAML paragraph per stored import tag, in the dictionary's enumeration order,
        /// and appends each to sbXaml followed by CRLF. Progress is reported per paragraph when a
        /// worker is set.
        /// </summary>
        public void BuildXamlAndDoAddInSave(ApplyParagraphStylingDelegate applyParagraphStyling)
        {
            // Foreign-language corrections were only checked for conflicts in
            // ValidateAndStoreInlines, so there is nothing to build or save.
            if (SaveCorrectionsAddIn && ForeignLanguage)
            {
                return;
            }
            foreach (var tag_spans in inlinesImport)
            {
                var tag = tag_spans.Key;
                var inlines = tag_spans.Value;

                SFParagraph sfPara = new SFParagraph(tag);
                if (applyParagraphStyling != null)
                {
                    applyParagraphStyling(tag, sfPara);
                }

                // In either add-in save mode, the paragraph is registered with the validator and
                // its inlines are replaced by what SaveTranslationUnits returns.
                if (SaveSentencesAddIn || SaveCorrectionsAddIn)
                {
                    Validator.RegisterParagraph(sfPara, true);
                    inlines = Validator.SaveTranslationUnits(inlines, null, null, SaveCorrectionsAddIn, false);

                    if (inlines == null)
                    {
                        Error = true;//Invoked by SaveTranslationUnits above
                        // Stops at the first failing paragraph; paragraphs already appended stay
                        // in sbXaml.
                        return;
                    }
                }

                sfPara.InnerXaml = inlines.ListToString();
                sbXaml.AppendFormat("{0}\r\n", sfPara);
                if (bgwWrapper != null)
                {
                    bgwWrapper.ReportProgress(false);
                }
            }
        }

        public bool WriteDocumentXamlAndPositions()
        {
            // && binds tighter than ||, so this reads as SaveSentencesAddIn ||
            // (SaveCorrectionsAddIn && !ForeignLanguage), and foreign corrections never write.
            // Nothing is written unless the validator holds XAML.
            if ((SaveSentencesAddIn || SaveCorrectionsAddIn && !ForeignLanguage) && Validator.HasXaml)
            {
                Validator.CorrectStyleNamesOfRemainingSpans();
                Validator.SyncXaml();
                dbManager.UpdateDatabaseStatisticsIfTooOld();
                dbManager.UpdateDocumentXml(existingDocumentId, Validator.XAML);
                Validator.WriteDocumentPositions();
                Validator.ApplySentencesSavedState();
                // True only on this path, after the document XAML, its positions and the sentence
                // state have been written.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Delegates to the validator, creating it first if nothing has used it yet.
        /// </summary>
        public void ShowTranslationUnitsInSatellite()
        {
            Validator.ShowTranslationUnitsInSatellite();
        }
    }
}
