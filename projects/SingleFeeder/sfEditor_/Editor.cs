  /*
   * Hosts the SingleFeeder rich text editor as a WPF user control built on a Telerik
   * RadRichTextBox, with documents shown in tabs. The constructor sets Telerik localization and
   * then builds the XAML. Outside the designer it resolves the database, helper and config
   * services and hands database delegates to the static span, image and MIF types. It also wires
   * the save and formatting-symbol buttons, restores toggle states from config, installs a custom
   * context menu builder and makes the control its own DataContext. The remaining members are
   * lazily created helpers, a lock-free event, clipboard and dialog handlers, and fields that hold
   * tab, language and caret state.
   */
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Controls.Primitives;
  using System.Windows.Documents;
  using System.Windows.Media;
  using System.Windows.Threading;
  using SingleFeeder;
  using sfEditor_.Windows;
  using sfEditor_.Assist;
  using Telerik.Windows.Controls;
  using Telerik.Windows.Documents.RichTextBoxCommands;
  using Telerik.Windows.Documents.Proofing;
  using System.Drawing.Printing;
  using Telerik.Windows.Documents.Model;
  using sfEditor_.Intellisence;
  using Telerik.Windows.Documents.Model.Styles;
  using Telerik.Windows.Documents.FormatProviders.Pdf;
  using Telerik.Windows.Documents.Layout;
  using System.Windows.Media.Effects;
  using Telerik.Windows.Documents.FormatProviders.Xaml;
  using Telerik.Windows.Documents.UI;

  namespace sfEditor_
  {
    public partial class Editor : UserControl, IEditorImageClient
    {
        /// <summary>
        /// Set in the constructor from SimpleHelper.GetIsDesignerMode; when true, the constructor
        /// skips every service lookup and all event wiring.
        /// </summary>
        bool isDesignerMode;
        /// <summary>
        /// The constructor sets this to true. While it is true, CustomLayersToggleText returns the
        /// TurnOn resource text, SetConditionalTabs keeps TableTools and HeaderFooterTools
        /// inactive, and CurrentEditingContext_PropertyChanged ignores every change.
        /// </summary>
        bool performantCustomLayersActive;

        private XamlFormatProvider xamlFormatProvider;
        
        private SimpleImageHelper _simpleImageHelper;
        
        
        /// <summary>
        /// Creates the provider on first read and returns that same instance on every later read.
        /// </summary>
        private XamlFormatProvider XamlFormatProvider {
            get {
                if (this.xamlFormatProvider == null) {
                    this.xamlFormatProvider = new XamlFormatProvider();
                }
                return xamlFormatProvider;
            }
        }


        
        /// <summary>
        /// Creates the helper on first read with a null first argument and the helper's default
        /// maximum display file size, then reuses it.
        /// </summary>
        private SimpleImageHelper SimpleImageHelper {
            get {
                if (this._simpleImageHelper == null) {
                    this._simpleImageHelper = new SimpleImageHelper(null, SimpleImageHelper.DefaultMaxDisplayFileSize);
                }
                return _simpleImageHelper;
            }
        }
        
        /// <summary>
        /// Returns the TurnOn resource text while performant custom layers are active and the
        /// TurnOff text otherwise.
        /// </summary>
        public string CustomLayersToggleText {
            get {
                if (performantCustomLayersActive)
                {
                    return SingleFeeder.SharedTextResources.Editor_constMenuFullCustomLayersTurnOn;
                }
                return SingleFeeder.SharedTextResources.Editor_constMenuFullCustomLayersTurnOff;
            }
        }


        bool currentDocumentSaved = false;
        DispatcherTimer dispatcherTimer;
        string bookName = "";
        public int bookId = -1;

        public DocumentTree Tree { get; private set; }

        private Func<DocumentTree, int, int, string, string, string, SaveUnderResult> recallSaveUnder = null;

        private Action<string, bool, string, int, DocumentTree, bool, tabObject> recallFunction = null;

        public RichTextBox currentTextbox = null;

        private customMenuBuilder menuBuild;

        /// <summary>
        /// Returns null when no tab is selected or when the selected item is not a RadTabItem,
        /// because of the "as" cast.
        /// </summary>
        public RadTabItem CurrentTabItem {
            get {
                return tab_documents.SelectedItem as RadTabItem;
            }
        }

        /// <summary>
        /// Reading this property also overwrites the public currentTab field with the selected
        /// item's Tag. When there is no tab item, it returns null and leaves currentTab untouched.
        /// The hard cast throws if the Tag is a non-null object that is not a tabObject.
        /// </summary>
        public tabObject CurrentTab { 
            get {
                if (CurrentTabItem == null)
                {
                    return null;
                }
                else
                {
                    currentTab = (tabObject)CurrentTabItem.Tag;
                    return currentTab;
                }
            } 
        }

        public Action<int> recallFunctionSelectImageWithSetId = null;

        private Func<int, string, string> recallForGetSentenceById;

        private Func<string, List<string>> recallForSentenceStartingWith;

        private Action<string, int> recallForSavePdf;

        private Func<string, int> recallFunctionAddVariable = null;

        private Action recallForEmptyDocument = null;
        public Func<TreeViewMultiSelect> recallFunctionGetTreeView = null;
        public bool allowInsertImageFromClipboard = true;

        IntellisenceHolder intellisenceHolder;

        /// <summary>
        /// Adds the handler without a lock. It reads the current delegate, builds the combined
        /// delegate, and CompareExchange stores it only if the field still holds what was read. If
        /// another thread has changed the field in the meantime, the loop retries with the newer
        /// value, so no concurrent add is lost.
        /// </summary>
        public event EventHandler<OfficeExportFinishedEventArgs> OfficeDocumentExported
        {
            add
            {
                EventHandler<OfficeExportFinishedEventArgs> oldHandler;
                EventHandler<OfficeExportFinishedEventArgs> currentHandler = this.officeDocumentExported;
                do
                {
                    oldHandler = currentHandler;
                    EventHandler<OfficeExportFinishedEventArgs> newHandler = (EventHandler<OfficeExportFinishedEventArgs>)Delegate.Combine(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref this.officeDocumentExported, newHandler, oldHandler);
                }
                while ((object)currentHandler != (object)oldHandler);
            }
            remove
            {
                EventHandler<OfficeExportFinishedEventArgs> oldHandler;
                EventHandler<OfficeExportFinishedEventArgs> currentHandler = this.officeDocumentExported;
                do
                {
                    oldHandler = currentHandler;
                    // If value is not in the invocation list, Delegate.Remove returns the list
                    // unchanged, so the swap succeeds and nothing is removed.
                    EventHandler<OfficeExportFinishedEventArgs> newHandler = (EventHandler<OfficeExportFinishedEventArgs>)Delegate.Remove(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref this.officeDocumentExported, newHandler, oldHandler);
                }
                while ((object)currentHandler != (object)oldHandler);
            }
        }
        private IConfigManager cfgManager;

        public int currentOffsetForIntellisence = 0;

        
        public void showTabs()
        {
            tab_documents.Visibility = Visibility.Visible;
        }
        
        #region setStyleAndVariables

        /// <summary>
        /// Changes only the ribbon UI's font settings, not the document's text.
        /// </summary>
        public void setFontSize(double font_size, System.Windows.Media.FontFamily font_family) {
            radRichTextBoxRibbonUI1.FontSize = font_size;
            radRichTextBoxRibbonUI1.FontFamily = font_family;
        }
        #endregion

        public Editor()
        {
            // Set before InitializeComponent, so bindings created from XAML already see the active
            // state.
            this.performantCustomLayersActive = true;

            // Runs before InitializeComponent so the static Telerik localization manager is
            // already in place when the XAML-defined Telerik controls are built.
            localization();
            Console.WriteLine("Editor(): 0");
            this.InitializeComponent();
            isDesignerMode = SimpleHelper.GetIsDesignerMode();
           

            // In the designer nothing below runs, so the designer needs no database or
            // configuration services.
            if (isDesignerMode)
            {
            }
            
            else

            {
                

                Console.WriteLine("Editor(): 1");

                // dbmanager must be resolved first, because the SetDatabaseDelegates calls below
                // receive its members.
                dbmanager = SingleFeeder.SF_Resolver.Resolve<IDatabaseCommands>();
                // XamlValidator puts the stored sentences back into a document through SFSpan; the
                // pictures, their tags and the MIF documents read and write through these.
                SFSpan.SetDatabaseDelegates(dbmanager.GetSpansAndStylesSingle, dbmanager.GetBaseLanguageShort, dbmanager.GetBaseLanguageLong);
                SFImageInline.SetDatabaseDelegates(dbmanager);
                PictureTranslationHelper.SetDatabaseDelegates(dbmanager.GetAllPictureSetIdsAndNames);
                MIFContainerBase.SetDatabaseDelegates(dbmanager);
                Console.WriteLine("Editor(): 2");
                helperFunc = SingleFeeder.SF_Resolver.Resolve<IHelperFunctions>();
                Console.WriteLine("Editor(): 3");
                
                // Installs the performant layers builder, which matches
                // performantCustomLayersActive being true.
                richTextBox_editor.UILayersBuilder = new PerformantCustomUILayersBuilder();

                Console.WriteLine("Editor(): 4");

                Console.WriteLine("Editor(): 5");

                // The lambdas adapt the click signature and pass string.Empty as the third
                // argument of each handler.
                btn_save_document_in_database.Click += (sender, e) => btnSave_Click(sender, e, string.Empty);

                Console.WriteLine("Editor(): 6");
                btn_save_as.Click += (sender, e) => btn_save_as_Click(sender, e, string.Empty);
                Console.WriteLine("Editor(): 7");
                btn_toggle_formattingsymbols.Click += btn_toggle_formattingsymbols_Click;
                Console.WriteLine("Editor(): 8");
                cfgManager = SingleFeeder.SF_Resolver.Resolve<IConfigManager>();
                Console.WriteLine("Editor(): 9");
                // The toggle command flips the current state, so it runs once only when config has
                // formatting symbols switched on.
                if (cfgManager.getFormatierungssymbole())
                {
                    Console.WriteLine("Editor(): 10");
                    this.richTextBox_editor.Commands.ToggleFormattingSymbolsCommand.Execute();
                }
                Console.WriteLine("Editor(): 11");

                var toggleButtons = new RadToggleButton[] { TogStartFMProcess, TogStartWordProcess, TogStartPowerPointProcess };
                Console.WriteLine("Editor(): 12");
                var NameToggle = cfgManager.GetAllToggleButtonsChecked();
                Console.WriteLine("Editor(): 13");
                // A button is checked only when its Name is a key in the config dictionary with
                // the value true. Missing names and false values leave the state that the XAML
                // set.
                foreach (var toggle in toggleButtons)
                {
                    Console.WriteLine("Editor(): 14");
                    if (NameToggle.ContainsKey(toggle.Name) && NameToggle[toggle.Name])
                    {
                        Console.WriteLine("Editor(): 15");
                        toggle.IsChecked = true;
                    }

                }
                Console.WriteLine("Editor(): 16");

                Console.WriteLine("Editor(): 16a");
                // Hard cast: the initially active document editor becomes lastActiveEditor.
                lastActiveEditor = (RadRichTextBox)this.richTextBox_editor.ActiveDocumentEditor;
                Console.WriteLine("Editor(): 16b");

                // Hard cast to the Telerik ContextMenu. Its ContentBuilder is replaced below so
                // that customMenuBuilder supplies the menu items.
                var cm = (Telerik.Windows.Controls.RichTextBoxUI.ContextMenu)this.richTextBox_editor.ContextMenu;
                Console.WriteLine("Editor(): 17");

                menuBuild = new customMenuBuilder(richTextBox_editor, this);

                Console.WriteLine("Editor(): 18");

                cm.ContentBuilder = menuBuild;
                Console.WriteLine("Editor(): 19");
                cm.Showing += this.contextMenu_Showing;
                Console.WriteLine("Editor(): 20");
                // Editing-context property changes feed CurrentEditingContext_PropertyChanged,
                // which recomputes the conditional ribbon tabs.
                this.richTextBox_editor.CurrentEditingContext.PropertyChanged += this.CurrentEditingContext_PropertyChanged;
                Console.WriteLine("Editor(): 22");
                this.richTextBox_editor.Focus();
                Console.WriteLine("Editor(): 23");
                // Lets XAML bindings resolve against this control's own public properties.
                this.DataContext = this;
                Console.WriteLine("Editor(): 24");
                // On this first call the counter is still 0, so no layout is applied and the
                // counter only moves to 1.
                this.getAndSetSavedConfiguration();
                Console.WriteLine("Editor(): 25");
                this.appendCustomColorToTextColorPicker();
                Console.WriteLine("Editor(): 26");
                this.add_multicolum_buttons(true, 1);
                Console.WriteLine("Editor(): 27");

            }



        }


        bool isReadOnlyDocument = false;

        /// <summary>
        /// Stores the button's checked state in config; IsChecked.Value throws if the button is
        /// ever in the indeterminate (null) state.
        /// </summary>
        private void btn_toggle_formattingsymbols_Click(object sender, RoutedEventArgs e)
        {
            cfgManager.setFormatierungssymbole(this.btn_toggle_formattingsymbols.IsChecked.Value);

        }
        private void SetConditionalTabs()
        {

            // Because of short-circuit evaluation, while custom layers are active the caret and
            // table checks are skipped and both tabs are set inactive. Otherwise TableTools needs
            // the caret inside a table and ActualMultiColumnTextTable() to return null.
            this.TableTools.IsActive = !performantCustomLayersActive && this.richTextBox_editor.ActiveDocumentEditor.Document.CaretPosition.IsPositionInsideTable && ActualMultiColumnTextTable() == null;
            this.HeaderFooterTools.IsActive = !performantCustomLayersActive && this.richTextBox_editor.IsInHeaderFooterEditMode;

        }

        private void CurrentEditingContext_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change of the "Type" property triggers a recompute; all other property names
            // are ignored.
            if (!performantCustomLayersActive && e.PropertyName == "Type")
            {
                SetConditionalTabs();
            }
        }



        /// <summary>
        /// First tries RemoveTabItem on tab_document_1. If that throws, it removes the item at
        /// index 0. A second failure, such as an empty Items collection throwing
        /// ArgumentOutOfRangeException, is swallowed.
        /// </summary>
        public void deleteFirstTab()
        {
            try
            {
                this.RemoveTabItem(this.tab_document_1);
            }
            catch
            {
                try
                {
                    this.tab_documents.Items.RemoveAt(0);
                }
                catch
                {

                }
            }
        }

        public void setDefaultLang()
        {

            // The selected tab is read before the language combo box changes, so its own tabObject
            // gets the base language.
            tabObject currentTab = null;
            if (this.tab_documents.SelectedItem != null)
            {
                currentTab = (tabObject)(this.tab_documents.SelectedItem as RadTabItem).Tag;
            }

            // Picks the first LanguageWrapper flagged IsBaseLanguage. FirstOrDefault yields null
            // when none is flagged, which clears the selection.
            this.cmbAllUsedLanguages.SelectedItem = this.cmbAllUsedLanguages.Items.OfType<LanguageWrapper>().FirstOrDefault(item => item.IsBaseLanguage);

            if (currentTab != null)
            {
                // Sets the tab to the base language in its short form, taken from the database.
                currentTab.setLang(dbmanager.GetBaseLanguageShort());
            }

            getWhichDictionaryYouUse();
        }

        /// <summary>
        /// Creates three buttons with the same caption, each wired to a different click handler and
        /// placed as the AdditionalContent of its own color picker.
        /// </summary>
        public void appendCustomColorToTextColorPicker()
        {

            RadRibbonButton colorPick1 = new RadRibbonButton();
            RadRibbonButton colorPick2 = new RadRibbonButton();
            RadRibbonButton colorPick3 = new RadRibbonButton();
            colorPick1.Content = SingleFeeder.SharedTextResources.Editor_btnColorPicker;
            colorPick2.Content = SingleFeeder.SharedTextResources.Editor_btnColorPicker;
            colorPick3.Content = SingleFeeder.SharedTextResources.Editor_btnColorPicker;
            colorPick1.Click += this.btnColorPicker_textForeground_Click;
            colorPick2.Click += this.btnColorPicker_textBackground_Click;
            colorPick3.Click += this.btnColorPicker_lineBackground_Click;
            this.colorPicker_textForeground.AdditionalContent = colorPick1;
            this.colorPicker_textBackground.AdditionalContent = colorPick2;
            this.colorPicker_lineBackground.AdditionalContent = colorPick3;
        }


        public void btnColorPicker_textForeground_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is modal. After it closes, getNewColor's result is assigned no matter how
            // the dialog was closed.
            selectColorDialog customColorDiag = new selectColorDialog(colorPicker_textForeground.SelectedColor);
            customColorDiag.ShowDialog();
            this.colorPicker_textForeground.SelectedColor = customColorDiag.getNewColor();
        }

        public void btnColorPicker_textBackground_Click(object sender, RoutedEventArgs e)
        {
            selectColorDialog customColorDiag = new selectColorDialog(colorPicker_textBackground.SelectedColor);
            customColorDiag.ShowDialog();
            this.colorPicker_textBackground.SelectedColor = customColorDiag.getNewColor();
        }


        private int howManyTabsHasBeenOpened = 0;

        public tabObject currentTab = null;

        /// <summary>
        /// Applies the saved layout only from the second call on. For example, the constructor's
        /// call sees 0, skips, and leaves 1. A later call with config "PageLayout" sets Paged and
        /// with "WebLayout" sets Flow; any other value keeps the current mode. getEditorLayout may
        /// be read twice per call.
        /// </summary>
        private void getAndSetSavedConfiguration()
        {
            if (howManyTabsHasBeenOpened > 0)
            {
                if (cfgManager.getEditorLayout() == pageLayout.PageLayout.ToString()) this.richTextBox_editor.LayoutMode = DocumentLayoutMode.Paged;
                else if (cfgManager.getEditorLayout() == pageLayout.WebLayout.ToString()) this.richTextBox_editor.LayoutMode = DocumentLayoutMode.Flow;
            }
            howManyTabsHasBeenOpened++;

        }



        #region Localization

        void localization()
        {


            // localizes all telerik things
            Telerik.Windows.Controls.LocalizationManager.Manager = new Telerik.Windows.Controls.LocalizationManager { Culture = Thread.CurrentThread.CurrentUICulture, ResourceManager = RadRichTextBoxResources.ResourceManager };

        }


        #endregion


        IDatabaseCommands dbmanager = null;
        IHelperFunctions helperFunc = null;

        #region document Logik save, save as, ...

        private DocumentType documentType;

        public Dictionary<string, string> tab_language = new Dictionary<string, string>();

        public Func<IMain> main = null;

        public string progress_Loading = "/SingleFeeder/sf_editor/Progress_Messages/inProgress/";
        public string progress_Success = "/SingleFeeder/sf_editor/Progress_Messages/ProgressDone_Result_is_Success/";
        public string progress_Failure = "/SingleFeeder/sf_editor/Progress_Messages/ProgressDone_Result_is_Fail/";

        EnterNameForNewImage enterImageName;

        #endregion

        int docId = 0;

        /// <summary>
        /// Shared image manager field; btnInsertImage_Click declares a local of the same name with
        /// a different type, which hides this field inside that method.
        /// </summary>
        SFImageManager imageManager = new SFImageManager();

        EventHandler<OfficeExportFinishedEventArgs> officeDocumentExported;

        private void btnPaste_Click(object sender, RoutedEventArgs e)
        {
            // only paste at current tab ... ^:
            this.currentTextbox.Paste();
        }

        private void btnCut_Click(object sender, RoutedEventArgs e)
        {
            // only cut at current tab ... ^:
            this.currentTextbox.Cut();
        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            // only copy at current tab ... ^:
            this.currentTextbox.Copy();
        }

        private void btnInsertImage_Click(object sender, RoutedEventArgs e)
        {
            // This local Images window hides the imageManager field and is shown modelessly, so
            // the method returns immediately.
            Images imageManager = new Images();
            imageManager.Show();
        }

        private void btnCreateTable_Click(object sender, RoutedEventArgs e)
        {
            // The TableCreator receives this editor and runs as a modal dialog.
            TableCreator tc = new TableCreator(this);
            tc.ShowDialog();
        }

        private void btnInsertModules_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnInsertVariables_Click(object sender, RoutedEventArgs e)
        {
        }
        #region Tab-Allgemeines

        #region helpFunctionForTab

        /// <summary>
        /// Tab bookkeeping: emptyTabItem, lastActiveEditor and lastlastActiveEditor start null, and
        /// lastActiveEditor is first set in the constructor.
        /// </summary>
        tabDocuments tD = new tabDocuments();

        bool bIsChangedTab = false;

        RadTabItem emptyTabItem = null;

        public EventHandler SavedTabAsync;

        RadRichTextBox lastActiveEditor = null;

        RadRichTextBox lastlastActiveEditor = null;

        #endregion

        #endregion

        #region Eigentliches Change drumherum


        #region partialChange


        Telerik.Windows.Documents.Model.Styles.StyleDefinition styles;

        /// <summary>
        /// tabHistory starts empty and holds tab entries as strings.
        /// </summary>
        List<string> tabHistory = new List<string>();

        bool savingTabAsync = false;

        #endregion

        #endregion

        bool dbChange = false;

        private List<LanguageWrapper> availablelanguages;

        private List<ImageInline> allImages = new List<ImageInline>();

        /// <summary>
        /// Flags that guard language changes, restore and intellisense handling; all start false.
        /// </summary>
        bool languageChangeCanceled = false;


        #region changeTab tabDocuments_SelectionChanged TabStack...


        bool restoreByTranslationUnit = false;

        bool stopRecursiveTagForNewVarMethod = false;

        bool wasIntellisenceClicked = false;

        #endregion

        #region data

        /// <summary>
        /// Starts at -1, unlike the other numeric state fields here, which start at 0.
        /// </summary>
        double testOffset = -1;

        int testclickcount = 0;

        Telerik.Windows.Documents.Model.RadDocument currentDoc = null;

        #endregion
        /// <summary>
        /// Scroll and caret snapshot fields; they stay at their zero defaults until assigned.
        /// </summary>
        double tempVerticalOffset = 0;
        int tempFirstVisibleTranslationId = 0;
        int tempFirstVisiblePosNumber = 0;
        int tempCaretPosTranslationId = 0;
        int tempCaretPosNumber = 0;
        PointF tempCaretPos;

        long memoryBeforeWord = 0;


    }
  }
