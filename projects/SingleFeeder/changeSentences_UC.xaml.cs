/*
 * Hosts an editing window for one translation unit in one language: the sentence and its format
 * variants are loaded from the database, shown as tagged paragraphs, and written back when the
 * user accepts. The constructor resolves the database service, picks the language, fills the
 * language selector and calls LoadSentence, which fills allSpans, spansToShow and the marker and
 * cross-reference buffers that ApplyChanges later compares against. Accepting runs ApplyChanges on
 * a BackgroundWorker, which reads the edited XAML back through the UI dispatcher, splits it by
 * paragraph Tag, validates it and saves it. Separate handlers delete the unit or one translation,
 * switch language and handle blocked spans.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Threading;
using System.Collections.Generic;
using sfEditor_;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.RichTextBoxCommands;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.Model.Styles;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.RichTextBoxUI;
using System.Text.RegularExpressions;

namespace SingleFeeder
{
	/// <summary>
	/// Interaction logic for changeSentences_UC.xaml
	/// </summary>
	public partial class changeSentences_UC : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// True only after LoadSentence has found a source span; ShowWindow displays the window
		/// only in that case.
		/// </summary>
		public bool CanShow { get { return canShow; } }
		/// <summary>
		/// Set by ApplyChanges as soon as it starts, and after a successful full delete, so callers
		/// can tell that the database may have changed.
		/// </summary>
		public bool SentenceHasChanged { get { return sentenceHasChanged; } }

		private XamlValidator validator = new XamlValidator(string.Empty); // use own instance since we may want to work on a different sentence than the editor currently works on
		private bool sentenceHasChanged = false;

		private sfEditor_.Editor editor;
		private DocumentTree tree;
		private String currentShortLang;
		private Window window;
		private bool canShow = false;
		/// <summary>
		/// Span lists keyed by translation set id: the loaded set plus every style duplicate that
		/// LoadDuplicates collects. Lists that are displayed are replaced in place by their
		/// tag-converted form.
		/// </summary>
		private Dictionary<int, List<SFSpan>> allSpans;
		private Dictionary<int, List<SFSpan>> spansToShow; // is divided in two ways: one way consists of one span list per sentence, i.e. sentence+1 span lists. The other division considers format variants: only one variant per sentence must be shown. This should display the very variant with which the sentence was loaded, no other one. 
		private string text;
		private int translationSetId;
		private int spanId;
		/// <summary>
		/// Style set id for each translation set id, used as the ref style id when ApplyChanges
		/// saves a paragraph.
		/// </summary>
		private Dictionary<int, int> styleSetIds;
		/// <summary>
		/// Filled by GetStyleDuplicates: for a translation set id, the ids of the other translation
		/// sets that share its style.
		/// </summary>
		private Dictionary<int, List<int>> otherTranslationSetIds;
		/// <summary>
		/// These three are filled together by GetDependentTranslations in CheckDependencies: span
		/// id per language short, style set ids per span id, and translation id per style set id.
		/// </summary>
		private Dictionary<string, int> dependentSpanIds;
		private Dictionary<int, List<int>> dependentStyleSetIds;
		private Dictionary<int, int> dependentTranslationIds;

		private List<SFSpan> spansMain = new List<SFSpan>();
		/// <summary>
		/// Sorted marker ids, cross-reference ids and cross-reference names per translation set,
		/// captured by BufferIds at load time; ApplyChanges rejects an edit whose spans no longer
		/// yield the same values.
		/// </summary>
		private Dictionary<int, List<int>> MarkersPre, XrefIdsPre;
		private Dictionary<int, List<string>> XrefNamesPre;

		private Stylesheet stylesheet;
		
		private IConfigManager cfgManager;
		private BackgroundWorkerWrapper bgwWrapper;
		private IDatabaseCommands dbmanager = null;

		/// <summary>
		/// keepTranslations mirrors the keep radio button; overrideBlock is the toggle state passed
		/// to SaveSpansInDatabase; spanIsBlocked caches the last SpanIsBlocked result so
		/// UpdateOverrideBlocked can detect a change.
		/// </summary>
		private bool keepTranslations = true, overrideBlock = false, spanIsBlocked = false;

		/// <summary>
		/// Holds comment ids per translation set from load time so they can be put back into edited
		/// and auto-translated spans.
		/// </summary>
		private CommentIdBuffer commentIdBuffer; 

		private List<LanguageWrapper> languagesFromDB;

		/// <summary>
		/// Captures each paragraph whose Tag attribute is a number as "id", and its inner XAML as
		/// "spans". The lookahead stops "spans" at the first closing paragraph tag, and [^\a]
		/// matches any character including newlines. Untagged empty paragraphs from LoadDocument do
		/// not match.
		/// </summary>
		private static Regex regPara = new Regex("<t:Paragraph[^<>]*Tag=\"(?<id>\\d+)\"[^<>]*>(?<spans>((?!</t:Paragraph)[^\\a])+)</t:Paragraph>", RegexOptions.Compiled);

		/// <summary>
		/// The call order matters: dbmanager must exist before ApplyLanguage. currentShortLang must
		/// be set before FillLanguageSelector and LoadSentence. LoadSentence sets spanId, which
		/// UpdateOverrideBlocked queries.
		/// </summary>
		private changeSentences_UC(sfEditor_.Editor editor, Window window, string languageShort, int translationSetId)
		{
			InitializeComponent();
			dbmanager = SF_Resolver.Resolve <IDatabaseCommands>();
			languagesFromDB = dbmanager.GetAllLanguages();

			this.editor = editor;
			tree = editor.Tree;
			this.translationSetId = translationSetId;

			ApplyLanguage(languageShort);
			FillLanguageSelector();
			LoadSentence();
			UpdateOverrideBlocked();

			ApplyStylesheet(editor);

			this.window = window;
			// The box's Tag is the constant from RichTextBoxTag, so code holding only the control
			// can recognise this editor.
			radRichTextBoxChangeSentences.Tag = RichTextBoxTag;
			cfgManager = SF_Resolver.Resolve<IConfigManager>();
			if (cfgManager.getFormatierungssymbole()){
				radRichTextBoxChangeSentences.Commands.ToggleFormattingSymbolsCommand.Execute();
			}

			//for using ConditionallyMessageBox the UC must be loadad first - execute after some time
			var messageTimer = new DispatcherTimer()
			{
				Interval = new TimeSpan(0, 0, 0, 0, 500),
				IsEnabled = true
			};
			messageTimer.Tick += new EventHandler(messageTimer_Elapsed);
		}

		/// <summary>
		/// The stylesheet comes from the main editor, so the sentence is shown with the same styles
		/// as there. It is applied after LoadSentence has set the document.
		/// </summary>
		private void ApplyStylesheet(sfEditor_.Editor editor) {
			stylesheet = editor.GetCurrentStylesheet();
			stylesheet.ApplyStylesheetToDocument(radRichTextBoxChangeSentences.Document);
		}


		/// <summary>
		/// A null or empty argument falls back to the editor's language. Only the base language
		/// allows choosing to delete translations; for any other language, keep is forced and both
		/// radio buttons are locked.
		/// </summary>
		private void ApplyLanguage(string languageShort) {
			if (string.IsNullOrEmpty(languageShort)) {
				currentShortLang = editor.getShortLanguage();
			} else {
				currentShortLang = languageShort;
			}

			if (currentShortLang == dbmanager.GetBaseLanguageShort()) {
				radioDeleteTranslation.IsEnabled = radioKeepTranslation.IsEnabled = true;
			} else {
				radioKeepTranslation.IsChecked = true;
				radioDeleteTranslation.IsEnabled = radioKeepTranslation.IsEnabled = false;
			}

			editor.UpdateSpellCheckerDictionary(languagesFromDB.FirstOrDefault(lang => lang.LanguageShort == languageShort), radRichTextBoxChangeSentences);
		}


		/*Opens a UC*/
		public static changeSentences_UC ShowWindow(sfEditor_.Editor editor, int translationSetId, out System.Windows.Window editWindow)
			{ return ShowWindow(editor, null, translationSetId, out editWindow); }
		/// <summary>
		/// The control is always returned, but the window is shown only when loading succeeded. The
		/// window's Tag and Content both point to the control, and the caller receives the window
		/// through editWindow.
		/// </summary>
		public static changeSentences_UC ShowWindow(sfEditor_.Editor editor, string langShort, int translationSetId, out System.Windows.Window editWindow) {
			editWindow = new Window();
			changeSentences_UC uc = new changeSentences_UC(editor, editWindow, langShort, translationSetId);
			editWindow.Title = SharedTextResources.ChangeSentencesUC_editWindowTitle;
			editWindow.Icon = editor.main().GetIcon();
			editWindow.Content = uc;
			editWindow.Tag = uc;
			editWindow.ResizeMode = ResizeMode.CanResizeWithGrip;
			editWindow.Topmost = true;
			if (uc.CanShow)
				editWindow.Show();
			return uc;
		}


		/// <summary>
		/// Guarded by the cast because only the constructor's timer is wired here. The
		/// duplicate-variant warning appears only when more than one paragraph, meaning more than
		/// one variant, is displayed.
		/// </summary>
		private void messageTimer_Elapsed(object sender, EventArgs e) {
			DispatcherTimer timer = sender as DispatcherTimer;
			if (timer != null)
			{
				timer.IsEnabled = false;
				ConditionallyMessageBox.Show("ChangeSentencesParagraph", SharedTextResources.changeSentencesUC_msgCannotChangeFormat, SharedTextResources.Warning, false);
				if (spansToShow != null && spansToShow.Count > 1)
				{
					ConditionallyMessageBox.Show("ChangeSentencesDuplicates", SharedTextResources.changeSentencesUC_msgVariantsForTranslationUnit, SharedTextResources.changeSentencesUC_msgVariantsForTranslationUnit_Title, false);
				}
			}
		}

		/// <summary>
		/// Loads the sentences from the server for translation
		/// </summary>
		public bool LoadSentence() {
            // Loads the spans of the translation set in the current language. The first span is
            // taken as the source span, and its SpanId must be positive; otherwise an error
            // message is shown and false is returned without touching canShow.
            spansMain = SFSpan.LoadFromDB(translationSetId, currentShortLang, true);

            // given within translationUnit
            var sourceSpan = spansMain.FirstOrDefault();

            if (sourceSpan != null && (spanId = sourceSpan.SpanId) > 0)
            {
                // Steps in order: seed allSpans and styleSetIds with the loaded set, add
                // duplicates, read dependencies, then buffer ids before any tag conversion changes
                // the spans.
                allSpans = new Dictionary<int, List<SFSpan>>();
                allSpans.Add(translationSetId, spansMain);

                styleSetIds = new Dictionary<int, int>();
                styleSetIds.Add(translationSetId, sourceSpan.StyleSetId);

                text = SFSpan.TextFromList(spansMain);

                LoadDuplicates();
                CheckDependencies();

                BufferIds();

                // finally only one variant of each translation unit is dislayend, i.e.:
                // any variant that contains styles not equal to their duplicate
                spansToShow = new Dictionary<int, List<SFSpan>>();
                var spanHelper = new SFSpanHelper();

                // Keys are copied with ToList because entries of allSpans are reassigned inside
                // the loop. The loaded set is always shown. Another set is shown only if it has
                // more than one span and no already chosen list matches it except for uniform
                // style. Single-span variants are never shown here; ApplyChanges treats them as
                // auto-translatable for the first paragraph.
                foreach (int trsetId in allSpans.Keys.ToList())
                {
                    // display the primary translation and near duplicates
                    if (allSpans[trsetId] == spansMain ||
                        allSpans[trsetId].Count > 1 &&
                        !spanHelper.SentenceExistsExceptUniformStyle(allSpans[trsetId], spansToShow))
                    {
                        // Re-encodes the spans with occurrence tracking and cross-references as
                        // strings, so formatting becomes editable tags. The converted list
                        // replaces the entry in allSpans, and spansToShow holds the same list.
                        var spanConverter = new FormatStringConverter(allSpans[trsetId], allSpans[trsetId], new PictureTranslationHelper(), FormatStringConverter.EncodingOptions.OccuranceTracking | FormatStringConverter.EncodingOptions.CrossReferenceAsString, false);
                        allSpans[trsetId] = spanConverter.GetSpansWithTags();
                        spansToShow.Add(trsetId, allSpans[trsetId]);
                    }
                }
                LoadDocument();
                canShow = true;
            }
            else
            {
                System.Windows.MessageBox.Show(SharedTextResources.changeSentencesUC_msgCouldNotFindSentenceInDatabase);
                return false;
            }
            return true;
        }


		/// <summary>
		/// Rebuilds all buffers from scratch for every id in allSpans, so it must run after
		/// LoadDuplicates has added the variants.
		/// </summary>
		private void BufferIds() {
			commentIdBuffer = new CommentIdBuffer();
			MarkersPre = new Dictionary<int, List<int>>();
			XrefIdsPre = new Dictionary<int, List<int>>();
			XrefNamesPre = new Dictionary<int, List<string>>();
			foreach (int id in allSpans.Keys) {
				MarkersPre.Add(id, MoveIdsContainer.JoinAndSortMarkers(allSpans[id]).ToList());
				XrefIdsPre.Add(id, MoveIdsContainer.JoinAndSortXRefIds(allSpans[id]).ToList());
				XrefNamesPre.Add(id, MoveIdsContainer.JoinAndSortXRefNames(allSpans[id]).ToList());
				commentIdBuffer.Buffer(id, allSpans[id]);
			}
		}


		/// <summary>
		/// Asks whether other translations are influenced by the changes made.
		/// Returns false when user cancels the operation.
		/// </summary>
		private bool CheckDependencies() {
			// Reloads the dependent ids on every call, which also refreshes what
			// DeleteExistingTranslations later modifies.
			dbmanager.GetDependentTranslations(spanId, out dependentSpanIds, out dependentStyleSetIds, out dependentTranslationIds);
			bool canDeleteOtherTranslations = true;

			// Collects the translation ids behind this span's style sets. If another language has
			// any translation id outside that list, other translations cannot be deleted. Example:
			// this list is {5, 6} and German has {5, 7}; Except leaves {7}, so deletion is
			// disallowed.
			var thisIdList = dependentStyleSetIds[spanId].Select(stId => dependentTranslationIds[stId]).ToList();
			foreach (var lang in dependentSpanIds.Keys.Where(lang => lang != currentShortLang)) {
				var otherStyleList = dependentStyleSetIds[dependentSpanIds[lang]];
				var otherIdList = otherStyleList.Select(stId => dependentTranslationIds[stId]).ToList();
				if (otherIdList.Except(thisIdList).Count() > 0) {
					canDeleteOtherTranslations = false;
					break;
				}
			}

			// Returns false only when the user chose to delete translations but deletion is not
			// possible. This is the case that makes ApplyChanges stop.
			if (!keepTranslations && !canDeleteOtherTranslations) {
				System.Windows.MessageBox.Show(SharedTextResources.changeSentencesUC_msgExistingTranslationCannotDelete, SharedTextResources.changeSentencesUC_msgExistingTranslationCannotDelete_Title);
				return false;
			}

			if (!canDeleteOtherTranslations) {
				// Runs through the Dispatcher because ApplyChanges calls this method from a worker
				// thread. It forces keep and locks both radio buttons.
				this.Dispatcher.Invoke(DispatcherPriority.Normal, (System.Threading.ThreadStart)delegate() {
					radioKeepTranslation.IsChecked = true;
					radioDeleteTranslation.IsEnabled = radioKeepTranslation.IsEnabled = canDeleteOtherTranslations;
				});
			}

			return true;
		}


		/// <summary>
		/// Each displayed id produces an empty paragraph, a paragraph whose Tag is the translation
		/// set id holding the span XAML, and another empty paragraph. The Tag is what regPara reads
		/// back in ApplyChanges.
		/// </summary>
		private void LoadDocument() {
			StringBuilder combinedXaml = new StringBuilder();
			bool first = true;

			foreach (int id in spansToShow.Keys) {
				combinedXaml.AppendFormat("<t:Paragraph/>\r\n<t:Paragraph Tag=\"{0}\">{1}</t:Paragraph>\r\n<t:Paragraph/>\r\n", id, SFSpan.ListToString(spansToShow[id]));
				if (!first) {
					combinedXaml.AppendLine("</t:Section><t:Section>");
				}
				first = false;
			}

			// Wraps the paragraphs in a full RadDocument with a fixed default style and page
			// layout. Tabs are replaced before the editor parses the XAML.
			radRichTextBoxChangeSentences.Document = editor.setXaml(XamlValidator.ReplaceTabs(string.Format("<t:RadDocument xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:t=\"clr-namespace:Telerik.Windows.Documents.Model;assembly=Telerik.Windows.Documents\" xmlns:s=\"clr-namespace:Telerik.Windows.Documents.Model.Styles;assembly=Telerik.Windows.Documents\" xmlns:r=\"clr-namespace:Telerik.Windows.Documents.Model.Revisions;assembly=Telerik.Windows.Documents\" xmlns:n=\"clr-namespace:Telerik.Windows.Documents.Model.Notes;assembly=Telerik.Windows.Documents\" xmlns:th=\"clr-namespace:Telerik.Windows.Documents.Model.Themes;assembly=Telerik.Windows.Documents\" version=\"1.2\" LayoutMode=\"Paged\" LineSpacing=\"1.15\" LineSpacingType=\"Auto\" ParagraphDefaultSpacingAfter=\"12\" ParagraphDefaultSpacingBefore=\"0\" StyleName=\"defaultDocumentStyle\"><t:RadDocument.Captions><t:CaptionDefinition IsDefault=\"True\" IsLinkedToHeading=\"False\" Label=\"Figure\" LinkedHeadingLevel=\"0\" NumberingFormat=\"Arabic\" SeparatorType=\"Hyphen\" /><t:CaptionDefinition IsDefault=\"True\" IsLinkedToHeading=\"False\" Label=\"Table\" LinkedHeadingLevel=\"0\" NumberingFormat=\"Arabic\" SeparatorType=\"Hyphen\" /></t:RadDocument.Captions><t:RadDocument.ProtectionSettings><t:DocumentProtectionSettings EnableDocumentProtection=\"False\" Enforce=\"False\" HashingAlgorithm=\"None\" HashingSpinCount=\"0\" ProtectionMode=\"ReadOnly\" /></t:RadDocument.ProtectionSettings><t:RadDocument.Styles><s:StyleDefinition DisplayName=\"Document Default Style\" IsCustom=\"False\" IsDefault=\"False\" IsPrimary=\"True\" Name=\"defaultDocumentStyle\" Type=\"Default\"><s:StyleDefinition.ParagraphStyle><s:ParagraphProperties LineSpacing=\"1.15\" SpacingAfter=\"12\" /></s:StyleDefinition.ParagraphStyle><s:StyleDefinition.SpanStyle><s:SpanProperties FontFamily=\"Verdana\" FontSize=\"16\" FontStyle=\"Normal\" FontWeight=\"Normal\" /></s:StyleDefinition.SpanStyle></s:StyleDefinition><s:StyleDefinition DisplayName=\"Normal\" IsCustom=\"False\" IsDefault=\"True\" IsPrimary=\"True\" Name=\"Normal\" Type=\"Paragraph\" /><s:StyleDefinition DisplayName=\"TableNormal\" IsCustom=\"False\" IsDefault=\"True\" IsPrimary=\"True\" Name=\"TableNormal\" Type=\"Table\"><s:StyleDefinition.TableStyle><s:TableProperties CellPadding=\"5,0,5,0\"><s:TableProperties.TableLook><t:TableLook /></s:TableProperties.TableLook></s:TableProperties></s:StyleDefinition.TableStyle></s:StyleDefinition></t:RadDocument.Styles><t:Section>{0}</t:Section></t:RadDocument>".Replace("StyleName=\"defaultDocumentStyle\"", "StyleName=\"defaultDocumentStyle\" DefaultPageLayoutSettings = \"900,300\""), combinedXaml)));
			// Hyperlinks kept as tags in the span XAML are turned back into hyperlink ranges;
			// ApplyChanges does the reverse before reading the XAML.
			DocumentSegmentation.RestoreHyperlinkRanges(radRichTextBoxChangeSentences.Document);
		}


		/// <summary>
		/// Loads all sentences which match the current one in style IDs
		/// </summary>
		private void LoadDuplicates() {
			// The query is keyed by this span id mapped to the loaded translation set, with the
			// sentence text as the text to match.
			var idMapper = new Dictionary<int, int>() { { spanId, translationSetId } };
			var textMapper = new Dictionary<int, string>() { { spanId, text } };
			var xrns = new List<int>();

			Dictionary<int, int> spanIdOut, styleSetIdsOut;
			Dictionary<int, List<int>> markersOut;
			Dictionary<int, Dictionary<StyleAttribute, object>> stylesOut;

			dbmanager.GetStyleDuplicates(idMapper, out otherTranslationSetIds, out spanIdOut, out styleSetIdsOut, out markersOut, out stylesOut);

			// Adds only style set ids not already known, so the entry for the loaded set keeps the
			// source span's value.
			foreach (int id in styleSetIdsOut.Keys) {
				if (!styleSetIds.ContainsKey(id)) {
					styleSetIds.Add(id, styleSetIdsOut[id]);
				}
			}

			if (otherTranslationSetIds.ContainsKey(translationSetId)) {
				// Each other translation set is collected separately into allSpans, with the same
				// span id mapped to that set.
				foreach (int otherTranslationSetId in otherTranslationSetIds[translationSetId]) {
					var idMapper2 = new Dictionary<int, int>() { { spanId, otherTranslationSetId } };
					SFSpan.CollectSpansFromDB(allSpans, idMapper2, textMapper, styleSetIdsOut, markersOut, stylesOut, xrns, true);
				}
			}
		}


		private void btn_Accept_Click(object sender, RoutedEventArgs e) {
            // Returns early without doing anything when the license warning applies.
            if (UCLicenseWarning.ShowWarnWindowIfNecessary(true, true)) return;
						
			// Both accept buttons share this handler; only btnAcceptAndClose asks for closing
			// afterwards. The control stays disabled until the worker completes.
			bool closeAfter = sender.Equals(btnAcceptAndClose);

			var bgwApplyChanges = new BackgroundWorker();
			bgwApplyChanges.DoWork += new DoWorkEventHandler(bgwApplyChanges_DoWork);
			bgwApplyChanges.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwApplyChanges_RunWorkerCompleted);
			this.IsEnabled = false;
			bgwApplyChanges.RunWorkerAsync(closeAfter);			
		}


		private void bgwApplyChanges_DoWork(object sender, DoWorkEventArgs e) {
			// The result is true only when the changes were applied and closing was requested, so
			// a failed apply never closes the window.
			e.Result = ApplyChanges() && (e.Argument as bool?).GetValueOrDefault();
		}


		private void bgwApplyChanges_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
			this.IsEnabled = true;

			if (e.Result is bool && (bool) e.Result)
				this.Close();
		}


		/// <summary>
		/// Applies the changes user made to the spans in the database server
		/// </summary>
		/// <returns>True if import was successful. False if not or if the process was canceled by the user</returns>
		private bool ApplyChanges() {
			// Set before any check, so a later validation failure still reports a change.
			sentenceHasChanged = true;

			if (CheckDependencies()) {
				string editXaml = null;
				Dispatcher.Invoke(DispatcherPriority.Normal, (ThreadStart)delegate {
					// Both steps touch the document and must run on the UI thread. Hyperlink
					// ranges are copied into tags first, so they survive in the XAML read next.
					DocumentSegmentation.CopyHyperlinkRangesToTags(radRichTextBoxChangeSentences.Document); 
				});
				Dispatcher.Invoke(DispatcherPriority.Normal, (ThreadStart) delegate { editXaml = editor.getXaml(radRichTextBoxChangeSentences.Document); });

				var foreignData = new List<TranslationImportInfo>();
				bool first = true;
				var spanHelper = new SFSpanHelper();
				// One pass per tagged paragraph, in document order. Ids are stripped, spans
				// normalized, tags converted back, comment ids restored from the load-time buffer
				// and the result normalized again. The order follows ConvertTags' own note: tags
				// are converted before comment ids are restored.
				foreach (Match match in regPara.Matches(editXaml)) {
					var spansCurrent = match.Groups["spans"].Value;
					int id = int.Parse(match.Groups["id"].Value);
				
					var spanObjects = SFSpan.ListFromString(spansCurrent);
					spanObjects.ForEach(sp => sp.RemoveIds());
					SFSpan.NormalizeSpans(ref spanObjects);
					ConvertTags(ref spanObjects);
					commentIdBuffer.RestoreCommentIds(id, ref spanObjects);
					SFSpan.NormalizeSpans(ref spanObjects);
					var editedText = SFSpan.TextFromList(spanObjects);
				
					// OldText is always the loaded sentence's text, and every paragraph lists all
					// displayed ids as linked translations.
					var info = new TranslationImportInfo() {
						Container = foreignData,
						OldText = text,
						SourceSpanId = spanId,
						TargetSpanId = spanId,
						Spans = spanObjects,
						Text = editedText,
						TextHasChanged = true,
						TranslationId = id,
						WriteEnable = true,
						LinkedTranslationIds = spansToShow.Select(pair => pair.Key).ToList(),
						LangShort = currentShortLang
					};

					// Hidden variants are auto-translated from the edited paragraph. Single-span
					// variants go only to the first paragraph, because first is cleared after it;
					// multi-span variants go to any paragraph they equal except for uniform style.
					// The dictionary key is the translation set id of each list's first span.
					info.AutoTranslatableSpans = allSpans.Where(pair => !spansToShow.ContainsKey(pair.Key) &&
						(first && pair.Value.Count == 1 || pair.Value.Count > 1 && spanHelper.SentencesEqualExceptUniformStyle(allSpans[info.TranslationId], pair.Value)))
						.Select(pair => pair.Value).ToDictionary(spns => spns.First().TranslationSetId);
					// Hidden variants with more than one span take the uniform-style path when
					// auto-translating; the rest are translated simply.
					info.AutoTranslatableIdsWithUniformStyle = info.AutoTranslatableSpans
						.Where(pair => pair.Value.Count > 1).Select(pair => pair.Key).ToList();

					first = false;
					foreignData.Add(info);
				}

				// pre-check translations
				bool result = true;
				// Validation stops at the first failing paragraph and shows one message. Markers,
				// cross-reference ids and cross-reference names must equal the sorted values
				// buffered at load time, so these cannot be added, removed or changed by editing.
				foreach (var info in foreignData) {
					TranslationReadInStatus info_readInstatusProp;
					if (!info.Validate(out info_readInstatusProp)) {
						if (info_readInstatusProp == TranslationReadInStatus.FORMAT_VARIANTS_DISCREPANT)
							System.Windows.MessageBox.Show(SharedTextResources.changeSentencesUC_msgDifferentTextsInVariants, SharedTextResources.changeSentencesUC_msgDifferentTextsInVariants_Title);
						else if (info_readInstatusProp == TranslationReadInStatus.SOURCE_OCCURRENCE_USED_MULTIPLE_TIMES)
							System.Windows.MessageBox.Show(SharedTextResources.changeSentencesUC_msgTextIsUsedByTranslationunits, SharedTextResources.changeSentencesUC_msgTextIsUsedByTranslationunits_Title);
						else
							System.Windows.MessageBox.Show(SharedTextResources.changeSentencesUC_msgFormatvariantsMissing, SharedTextResources.changeSentencesUC_msgFormatvariantsMissing_Title);
						result = false;
						break;
					} else if (!MarkersPre[info.TranslationId].ValuesEqual(MoveIdsContainer.JoinAndSortMarkers(info.Spans))) {
						System.Windows.MessageBox.Show(SharedTextResources.changeSentencesUC_msgTextmarkChangeNotAllowed);
						result = false;
						break;
					} else if (!XrefIdsPre[info.TranslationId].ValuesEqual(MoveIdsContainer.JoinAndSortXRefIds(info.Spans))
						|| !XrefNamesPre[info.TranslationId].StringsEqual(MoveIdsContainer.JoinAndSortXRefNames(info.Spans))) {
						System.Windows.MessageBox.Show(SharedTextResources.changeSentencesUC_msgCrossreferenceChangeNotAllowed);
						result = false;
						break;
					}
				}

				if (result) {
					// processs import info
					if (!keepTranslations) {
						// Runs only when the user chose delete and CheckDependencies allowed it.
						DeleteExistingTranslations();
					}

					// Source and target language are the same, because the hidden variants are
					// re-derived from the edited text in the current language.
					var autoTranslator = new AutoTranslator(currentShortLang, currentShortLang);

					foreach (var info in foreignData) {
						// The ids are copied into locals because SaveSpansInDatabase takes them by
						// ref. The style set id comes from styleSetIds for this paragraph's
						// translation set.
						int translationId = info.TranslationId, sourceSpanId = info.SourceSpanId, styleId = styleSetIds[info.TranslationId];
						validator.SaveSpansInDatabase(info.Spans, currentShortLang,
							true, ref translationId, ref styleId,
							ref sourceSpanId, overrideBlock);

						// changed sentences may change other sentences
						if (info.AutoTranslatableSpans != null) {
							foreach (int id in info.AutoTranslatableSpans.Keys) {
								var spns = info.AutoTranslatableSpans[id];
								// Comment ids buffered at load are put back into the variant
								// before it is auto-translated from the saved spans.
								commentIdBuffer.RestoreCommentIds(id, ref spns);

								if (info.AutoTranslatableIdsWithUniformStyle.Contains(id))
									autoTranslator.AutoTranslateUsingUniformStyle(spns, info.Spans, id, spanId);
								else
									autoTranslator.AutoTranslateSimple(spns, info.Spans, id, spanId);
							}
						}
					}

					// Fuzzy search is enabled again only after a successful save; editing in the
					// box disables it.
					Dispatcher.Invoke(DispatcherPriority.Normal, (ThreadStart)delegate { btnSearchFuzzyUnit.IsEnabled = true; });
				}

				return result;
			} else
				return false;
		}


		/// <summary>
		/// Deletes all translations which are not base language translations 
		/// </summary>
		private bool DeleteExistingTranslations() {
			// Statuses are cleared on every dependent span not in the base language. If that
			// fails, nothing is deleted.
			List<int> translationIds = dependentSpanIds.Where(pair => pair.Key != dbmanager.GetBaseLanguageShort()).Select(pair => pair.Value).ToList();
			if (!dbmanager.RemoveAllStatusesFromSpans(translationIds))
				return false;

			dependentStyleSetIds.Remove(spanId); //the span with which the change took place must not be deleted.
			// The mutated dictionary is not a problem for later applies, because CheckDependencies
			// refetches it.
			return dbmanager.DeleteSpansAndStyles(dependentStyleSetIds);
		}


		/// <summary>
		/// Performs tag corrections and removes foreign span ids.
		/// Do before comment id buffering.
		/// </summary>
		private void ConvertTags(ref List<SFSpan> spanObjects) {
			// Tags split across spans are corrected first. A span whose corrected text is empty is
			// removed; otherwise its text is replaced. The list is then rebuilt by
			// FormatStringConverter, and the ref parameter receives that new list.
			var sourceText = SFSpan.TextFromList(spanObjects);
            var corrections = FormatStringConverter.CorrectFragmentedTags(spanObjects.ToArray(), sourceText);
			foreach (TextCorrectionWrapper<SFSpan> corrPair in corrections) {
				if (corrPair.CorrectedText != null && corrPair.TextObject.Text != corrPair.CorrectedText) {
					if (corrPair.CorrectedText == string.Empty)
                    {
						spanObjects.Remove(corrPair.TextObject);
					} else {
						corrPair.TextObject.Text = corrPair.CorrectedText;
					}
				}
			}

			var tagContainer = new TagsContainer();
			spanObjects = new FormatStringConverter(spanObjects, new SingleFeeder.PictureTranslationHelper()).GetSpans(ref tagContainer);
		}

		/// <summary>
		/// Only closes the hosting window; the control does not own other resources here.
		/// </summary>
		public void Close()
		{
			if(window != null)
				window.Close();
		}


		/// <summary>
		/// Fixed string used as the rich text box's Tag.
		/// </summary>
		public static string RichTextBoxTag { get { return "radRichTextBoxChangeSentences"; } }


		/// <summary>
		/// Keeps the paragraph structure intact, because each tagged paragraph maps to one
		/// translation set. Enter becomes a line break instead of a new paragraph. A delete over a
		/// selection spanning several paragraphs is cancelled.
		/// </summary>
		private void radRichTextBoxChangeSentences_CommandExecuting(object sender, CommandExecutingEventArgs e)
		{
			if (e.Command is InsertTextCommand && e.CommandParameter is string && ((string)e.CommandParameter) == "\r\n") {
				e.Cancel = true;
				this.radRichTextBoxChangeSentences.Commands.InsertLineBreakCommand.Execute();
			} else if (e.Command is DeleteCommand && e.CommandParameter is bool) {
				if (radRichTextBoxChangeSentences.Document.Selection.GetSelectedParagraphs().Count() > 1) {
					e.Cancel = true;
					return;
				}
				bool toTheRight = (bool)e.CommandParameter;
				var startPosition = new DocumentPosition(radRichTextBoxChangeSentences.Document.CaretPosition);
				var endPosition = new DocumentPosition(radRichTextBoxChangeSentences.Document.CaretPosition);
				startPosition.MoveToFirstPositionInParagraph();
				endPosition.MoveToLastPositionInParagraph();
				// In an empty paragraph the caret is both at start and at end, so a delete is
				// cancelled in either direction.
				bool leftStart = radRichTextBoxChangeSentences.Document.CaretPosition == startPosition;
				bool rightEnd = radRichTextBoxChangeSentences.Document.CaretPosition == endPosition;

				e.Cancel = (leftStart && toTheRight) // trying to delete the newline after the paragraph. 
					|| (rightEnd && !toTheRight); // trying to delete the newline before the paragraph.
			}

			// Any insert or delete, even a cancelled one, disables fuzzy search until the changes
			// are applied or the language is switched.
			if (e.Command is InsertTextCommand || e.Command is DeleteCommand) {
				btnSearchFuzzyUnit.IsEnabled = false;
			}
		}


		/// <summary>
		/// The language list comes from the database. The "uni" entry is left out, and languages
		/// without a translation for this set are shown but disabled.
		/// </summary>
		private void FillLanguageSelector() {
			this.cmbAllUsedLanguages.Items.Clear();

			Dictionary<string, string> allLanguages;
			dbmanager.GetAllLanguages(out allLanguages);
			var availableLanguages = dbmanager.GetTranslationSetAvailableLanguages(translationSetId);

			// "uni"=HTML5 is not yet available:
			cmbAllUsedLanguages.Tag = "loading";
			this.cmbAllUsedLanguages.Items.AddRange(
				allLanguages.Where(pair => pair.Key != "uni")
				.Select(pair => new RadRibbonComboBoxItem() {
					Content = pair.Value,
					Tag = pair.Key,
					IsSelected = pair.Key == currentShortLang,
					IsEnabled = availableLanguages.Contains(pair.Key)
				}));
			cmbAllUsedLanguages.Tag = null;
		}


		/// <summary>
		/// Switches the language of the sentence displayed.
		/// If no new sentence was loaded because a format discrepance would result,
		/// then the language switches back.
		/// </summary>
		private void cmbAllUsedLanguages_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
			// The local currentShortLang keeps the previous language before ApplyLanguage
			// overwrites the field, so it can be restored.
			var lastRadRibbonComboBoxItem = this.cmbAllUsedLanguages.SelectedItem as RadRibbonComboBoxItem;
			string currentShortLang = this.currentShortLang, otherShortLang;
			if (cmbAllUsedLanguages.Tag == null && lastRadRibbonComboBoxItem != null && (otherShortLang = lastRadRibbonComboBoxItem.Tag as string) != null) {
				ApplyLanguage(otherShortLang);
				// On a failed load with one removed item, the previous language and selection are
				// restored under the "loading" guard so that restoring does not fire another load.
				// On success, the delete button text and fuzzy search are refreshed for the new
				// language.
				if (!LoadSentence() && e.RemovedItems.Count == 1) {
					// revert to previous language, no canShow has been set yet
					cmbAllUsedLanguages.Tag = "loading";
					ApplyLanguage(currentShortLang);
					cmbAllUsedLanguages.SelectedItem = e.RemovedItems[0];
					cmbAllUsedLanguages.Tag = null;
				} else {
					ApplyDeleteButtonStyle();
					btnSearchFuzzyUnit.IsEnabled = true;
				}
			}
		}


		/// <summary>
		/// keepTranslations follows the keep radio button. While delete is checked, btnAccept is
		/// disabled; btnAcceptAndClose is not changed here.
		/// </summary>
		private void OnToggleKeepTranslation(object sender, RoutedEventArgs e) {
			keepTranslations = radioKeepTranslation.IsChecked.GetValueOrDefault();
            if (this.radioDeleteTranslation != null)
            {
                if (this.radioDeleteTranslation.IsChecked.Value)
                {
                    this.btnAccept.IsEnabled = false;
                }
                else
                {
                    this.btnAccept.IsEnabled = true;
                }
            }
		}


		private void AssignStatus_Click(object sender, RoutedEventArgs e) {
			var otherTranslationSetIds = this.otherTranslationSetIds.SelectMany(pair => pair.Value).Concat(this.otherTranslationSetIds.Keys).Distinct().ToList(); // the span connected with this UC

			// Statuses are assigned in a dialog. Afterwards the block state is re-read, because a
			// new status can block or unblock the span.
			AssignStatusUC.ShowDialog(translationSetId);

			UpdateOverrideBlocked();
		}


		/// <summary>
		/// The override toggle is reset to off only when the blocked state actually changes, so a
		/// user's override persists while the state stays the same.
		/// </summary>
		private void UpdateOverrideBlocked() {
			bool newSpanIsBlocked = dbmanager.SpanIsBlocked(spanId);
			if (spanIsBlocked != newSpanIsBlocked) {
				spanIsBlocked = newSpanIsBlocked;
				tbOverrideBlock.IsChecked = overrideBlock = false;
			}
			ApplyOverrideBlockStyle(overrideBlock, spanIsBlocked);
			ApplyDeleteButtonStyle();
		}


		private void tbOverrideBlock_Click(object sender, System.Windows.RoutedEventArgs e) {
			overrideBlock = tbOverrideBlock.IsChecked.Value;
			ApplyOverrideBlockStyle(tbOverrideBlock.IsChecked.Value, true);
		}


		/// <summary>
		/// Accept buttons are enabled when the span is not blocked or the block is overridden. The
		/// toggle is visible only for blocked spans, and its text, screen tip and icon follow the
		/// override state.
		/// </summary>
		private void ApplyOverrideBlockStyle(bool overrideBlock, bool blocked) {
			tbOverrideBlock.Visibility = blocked ? Visibility.Visible : Visibility.Collapsed;
			btnAccept.IsEnabled = btnAcceptAndClose.IsEnabled = !blocked || overrideBlock;

			if (blocked) {
				tbOverrideBlock.Text = overrideBlock ? SharedTextResources.changeSentencesUC_tbOverrideBlockVar1 : SharedTextResources.changeSentencesUC_tbOverrideBlockVar2;
				tbOverrideBlock.SetValue(ScreenTip.DescriptionProperty, overrideBlock ? SharedTextResources.changeSentencesUC_tbOverrideBlockVar1_Screentip : SharedTextResources.changeSentencesUC_tbOverrideBlockVar2_Screentip);
				tbOverrideBlock.SetValue(ScreenTip.TitleProperty, overrideBlock ? SharedTextResources.changeSentencesUC_tbOverrideBlockVar1_ScreentipTitle : SharedTextResources.changeSentencesUC_tbOverrideBlockVar2_ScreentipTitle);
				var iconPath = overrideBlock ? "done.gif" : "abort.gif";
				tbOverrideBlock.LargeImage = new BitmapImage(new Uri("pack://application:,,,/Images/" + iconPath));
			}
		}


		/// <summary>
		/// The delete button is hidden for blocked spans. In the base language it deletes the whole
		/// translation unit; in other languages it deletes only that language, named from the combo
		/// box text.
		/// </summary>
		private void ApplyDeleteButtonStyle() {
			if (spanIsBlocked) {
				btnDelete.Visibility = System.Windows.Visibility.Collapsed;
			} else {
				if (currentShortLang.Equals(dbmanager.GetBaseLanguageShort())) {
					btnDelete.Text = SharedTextResources.ChangeSentences_UC_RadRibbonButton_Delete;
					btnDelete.SetValue(ScreenTip.TitleProperty, SharedTextResources.ChangeSentences_UC_RadRibbonButton_Delete_ScreenTip_Title);
					btnDelete.SetValue(ScreenTip.DescriptionProperty, SharedTextResources.ChangeSentences_UC_RadRibbonButton_Delete_ScreenTip_Description);
				} else {
					var langName = this.cmbAllUsedLanguages.Text;
					btnDelete.Text = string.Format(SharedTextResources.ChangeSentences_UC_RadRibbonButton_Delete_Alternative, langName);
					btnDelete.SetValue(ScreenTip.TitleProperty, string.Format(SharedTextResources.ChangeSentences_UC_RadRibbonButton_Delete_Alternative_ScreenTip_Title, langName));
					btnDelete.SetValue(ScreenTip.DescriptionProperty, string.Format(SharedTextResources.ChangeSentences_UC_RadRibbonButton_Delete_Alternative_ScreenTip_Description, langName));
				}
				btnDelete.Visibility = System.Windows.Visibility.Visible;
			}
		}


		private void btnDelete_Click(object sender, System.Windows.RoutedEventArgs e) {
			this.IsEnabled = false;

			// The action is chosen by comparing the button text with the base-language resource
			// set in ApplyDeleteButtonStyle, so both must stay in sync.
			if (btnDelete.Text.Equals(SharedTextResources.ChangeSentences_UC_RadRibbonButton_Delete)) {
				System.Windows.MessageBoxImage icon = MessageBoxImage.Exclamation;
				if (MessageBox.Show(SharedTextResources.ChangeSentences_UC_RadRibbonButton_Delete_MBox, SharedTextResources.ChangeSentences_UC_RadRibbonButton_Delete_MBox_Caption, MessageBoxButton.YesNo, icon) == MessageBoxResult.No)
					this.IsEnabled = true;
				else {
					var bgwDelete = new BackgroundWorker();
					bgwDelete.DoWork += new DoWorkEventHandler(bgwDeleteEverything_DoWork);
					bgwDelete.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwDeleteEverything_RunWorkerCompleted);
					bgwDelete.WorkerReportsProgress = true;
					bgwDelete.ProgressChanged += bgwDeleteEverything_ProgressChanged;
					// The wrapper lets DeleteEntireTranslationUnit report progress to
					// bgwDeleteEverything_ProgressChanged; the wait cursor is reset in the
					// completed handler.
					bgwWrapper = new BackgroundWorkerWrapper();
					bgwWrapper.BackgroundWorker = bgwDelete;
					System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
					bgwDelete.RunWorkerAsync();
				}				 
			} else {
				var langName = this.cmbAllUsedLanguages.Text;
				System.Windows.MessageBoxImage icon = MessageBoxImage.Exclamation;
				if (MessageBox.Show(string.Format(SharedTextResources.ChangeSentences_UC_RadRibbonButton_Delete_Alternative_MBox, langName), string.Format(SharedTextResources.ChangeSentences_UC_RadRibbonButton_Delete_Alternative_MBox_Caption, langName), MessageBoxButton.YesNo, icon) == MessageBoxResult.No)
					this.IsEnabled = true;
				else {
					var bgwDeleteTranslation = new BackgroundWorker();
					bgwDeleteTranslation.DoWork += new DoWorkEventHandler(bgwDeleteCurrentTranslation_DoWork);
					bgwDeleteTranslation.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwDeleteCurrentTranslation_RunWorkerCompleted);
					bgwDeleteTranslation.RunWorkerAsync();
				}
			}
		}


		private void bgwDeleteEverything_ProgressChanged(object sender, ProgressChangedEventArgs e) {
			int max, value;
			// A report with a positive max starts the editor's progress bar with that maximum; any
			// other report only sets the current value.
			BackgroundWorkerWrapper.GetInfo(e, out value, out max);
			if (max > 0) {
				editor.ProgressBarSetMaxValue(max);
				editor.ProgressBarStart();
			} else {
				editor.ProgressBarSetValue(value);
			}
		}


		private void bgwDeleteCurrentTranslation_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e) {
			// Deletes the current span's translation in this one language and stores the outcome
			// as the result.
			e.Result = DatabaseCleanUp.DeleteTranslationUnitInOneLanguage(spanId);
		}


		private void bgwDeleteCurrentTranslation_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e) {
			// The deleted language's item is disabled. Selecting the base language item then fires
			// cmbAllUsedLanguages_SelectionChanged, which loads the sentence in the base language.
			RadRibbonComboBoxItem currentItem;
			if ((currentItem = this.cmbAllUsedLanguages.SelectedItem as RadRibbonComboBoxItem) != null) {
				currentItem.IsEnabled = false;
			}

			var mainLanguage = dbmanager.GetBaseLanguageShort();
			var changedItem = this.cmbAllUsedLanguages.Items.OfType<RadRibbonComboBoxItem>().FirstOrDefault(item => mainLanguage.Equals(item.Tag));
			if (changedItem != null) {
				this.cmbAllUsedLanguages.SelectedItem = changedItem;
			}

			this.IsEnabled = true;
		}


		private void bgwDeleteEverything_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e) {
			// Passes the wrapper so progress reaches the editor's progress bar.
			e.Result = DatabaseCleanUp.DeleteEntireTranslationUnit(spanId, bgwWrapper);
		}


		/// <summary>
		/// The control is re-enabled and the progress bar and cursor are reset in all cases. Only a
		/// true result marks the sentence changed and closes the window.
		/// </summary>
		private void bgwDeleteEverything_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e) {
			this.IsEnabled = true;
			editor.ProgressBarFinish();
			System.Windows.Input.Mouse.OverrideCursor = null;
			if (e.Result is bool && (bool)e.Result) {
				sentenceHasChanged = true;
				Close();
			}
		}


		/// <summary>
		/// Closes this window first, then starts the main window's fuzzy search for this span and
		/// language.
		/// </summary>
		private void btnSearchFuzzyUnitClick(object sender, System.Windows.RoutedEventArgs e) {
			Close();
			editor.main().SearchFuzzyUnit(spanId, currentShortLang);
		}
	}
}
