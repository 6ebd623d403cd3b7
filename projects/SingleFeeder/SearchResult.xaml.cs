namespace SingleFeeder
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary> Interaction logic for UCSearchResults.xaml. </summary>
    public partial class UCSearchResults : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UCSearchResults"/> class.
        /// </summary>
        public UCSearchResults()
        {
            InitializeComponent();

            // The list's item container generator events are forwarded to the host so it can react
            // once item containers exist, for example to scroll to or restyle items after a
            // refill. This needs the named list to exist, so InitializeComponent must run first.
            this.lbFoundTranslations.ItemContainerGenerator.StatusChanged += this.ItemContainerGenerator_StatusChanged;
            this.lbFoundTranslations.ItemContainerGenerator.ItemsChanged += this.ItemContainerGenerator_ItemsChanged;
        }

        /// <summary>
        /// Gets or sets the translation item template.
        /// </summary>
        /// <value>
        /// The translation item template.
        /// </value>
        public DataTemplate TranslationItemTemplate
        {
            get { return this.GetValue(TranslationItemTemplateProperty) as DataTemplate; }
            set { this.SetValue(TranslationItemTemplateProperty, value); }
        }


        /// <summary>
        /// Gets or sets the document item template.
        /// </summary>
        /// <value>
        /// The document item template.
        /// </value>
        public DataTemplate DocumentItemTemplate
        {
            get { return this.GetValue(DocumentItemTemplateProperty) as DataTemplate; }
            set { this.SetValue(DocumentItemTemplateProperty, value); }
        }


        /// <summary>
        /// Gets or sets the translation items source.
        /// </summary>
        /// <value>
        /// The translation items source.
        /// </value>
        public IEnumerable TranslationItemsSource
        {
            get { return this.GetValue(TranslationItemsSourceProperty) as IEnumerable; }
            set { this.SetValue(TranslationItemsSourceProperty, value); }
        }


        /// <summary>
        /// Gets or sets a value indicating whether [show documents hint].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show documents hint]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowDocumentsHint
        {
            get
            {
                var val = this.GetValue(ShowDocumentsHintProperty);
                // This returns false when the stored value is not a bool, mirroring the rule the
                // callback uses.
                return val is bool && (bool)val;
            }
            set { this.SetValue(ShowDocumentsHintProperty, value); }
        }


        /// <summary>
        /// Gets or sets the translation button caption.
        /// </summary>
        /// <value>
        /// The translation button caption.
        /// </value>
        public string TranslationButtonCaption
        {
            get { return this.GetValue(TranslationButtonCaptionProperty) as string; }
            set { this.SetValue(TranslationButtonCaptionProperty, value); }
        }


        /// <summary>
        /// Gets or sets the translation button2 caption.
        /// </summary>
        /// <value>
        /// The translation button2 caption.
        /// </value>
        public string TranslationButton2Caption
        {
            get { return this.GetValue(TranslationButton2CaptionProperty) as string; }
            set { this.SetValue(TranslationButton2CaptionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the document button caption.
        /// </summary>
        /// <value>
        /// The document button caption.
        /// </value>
        public string DocumentButtonCaption
        {
            get { return this.GetValue(DocumentButtonCaptionProperty) as string; }
            set { this.SetValue(DocumentButtonCaptionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the document button tag.
        /// </summary>
        /// <value>
        /// The document button tag.
        /// </value>
        public object DocumentButtonTag
        {
            get { return this.GetValue(DocumentButtonTagProperty); }
            set { this.SetValue(DocumentButtonTagProperty, value); }
        }


        /// <summary>
        /// Gets or sets a value indicating whether [document button is enabled].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [document button is enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool DocumentButtonIsEnabled
        {
            get
            {
                var val = this.GetValue(DocumentButtonIsEnabledProperty);
                return val is bool && (bool)val;
            }
            set { this.SetValue(DocumentButtonIsEnabledProperty, value); }
        }


        /// <summary>
        /// Gets or sets a value indicating whether [show documents].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show documents]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowDocuments
        {
            get
            {
                var val = this.GetValue(ShowDocumentsProperty);
                return val is bool && (bool)val;
            }
            set { this.SetValue(ShowDocumentsProperty, value); }
        }


        /// <summary>
        /// Gets or sets a value indicating whether [translations multiselect].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [translations multiselect]; otherwise, <c>false</c>.
        /// </value>
        public bool TranslationsMultiselect
        {
            get
            {
                var val = this.GetValue(TranslationsMultiselectProperty);
                return val is bool && (bool)val;
            }
            set { this.SetValue(TranslationsMultiselectProperty, value); }
        }


        /// <summary>
        /// Gets the translation item collection.
        /// </summary>
        /// <value>
        /// The translation item collection.
        /// </value>
        public ItemCollection TranslationItemCollection
        {
            // This is the same collection as TranslationItems. Both expose the list's Items
            // directly, not a copy.
            get { return this.lbFoundTranslations.Items; }
        }


        /// <summary>
        /// Occurs when [translation item container generator status changed].
        /// </summary>
        public event EventHandler TranslationItemContainerGeneratorStatusChanged;

        /// <summary>
        /// Handles the StatusChanged event of the TranslationItemContainerGenerator control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            // The generator is passed on as sender, not this control, so handlers can query
            // container status directly.
            if (this.TranslationItemContainerGeneratorStatusChanged != null)
            {
                this.TranslationItemContainerGeneratorStatusChanged(sender, e);
            }
        }


        /// <summary>
        /// Occurs when [translation item container items changed].
        /// </summary>
        public event EventHandler<ItemsChangedEventArgs> TranslationItemContainerItemsChanged;

        /// <summary>
        /// Handles the ItemsChanged event of the TranslationItemContainerGenerator control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ItemsChangedEventArgs"/> instance containing the event data.</param>
        private void ItemContainerGenerator_ItemsChanged(object sender, ItemsChangedEventArgs e)
        {
            if (this.TranslationItemContainerItemsChanged != null)
            {
                this.TranslationItemContainerItemsChanged(sender, e);
            }
        }

        /// <summary>
        /// Properties the changed handler.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void PropertyChangedHandler(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // One static callback serves every dependency property of this control and dispatches
            // on e.Property. Each branch pushes the new value into the matching named child
            // element. A property added to the region below is ignored until it gets a branch
            // here.
            var usc = obj as UCSearchResults;
            if (usc != null)
            {
                DataTemplate tmpl = e.NewValue as DataTemplate;
                string strVal     = e.NewValue as string;
                // Any non-bool or null value counts as false. Clearing one of the bool properties
                // therefore hides or disables what it controls, because the cast never sees a
                // null.
                bool boolVal      = e.NewValue is bool && (bool)e.NewValue;

                if (e.Property == TranslationItemTemplateProperty)
                {
                    usc.lbFoundTranslations.ItemTemplate = tmpl;
                }
                else
                    if (e.Property == DocumentItemTemplateProperty)
                    {
                        usc.lbDocuments.ItemTemplate = tmpl;
                    }
                    else
                        if (e.Property == TranslationItemsSourceProperty)
                        {
                            // Once ItemsSource is non-null, WPF makes Items read-only.
                            // AddTranslationItem, RemoveTranslationItem and ClearItems on this
                            // list then throw InvalidOperationException until the source is
                            // cleared.
                            usc.lbFoundTranslations.ItemsSource = e.NewValue as System.Collections.IEnumerable;
                        }
                        else
                            if (e.Property == ShowDocumentsHintProperty)
                            {
                                usc.tbDocumentsHint.Visibility = boolVal ? Visibility.Visible : Visibility.Collapsed;
                            }
                            else
                                if (e.Property == TranslationButtonCaptionProperty)
                                {
                                    usc.btnTranslationAction.Content = strVal;
                                    // A null caption hides the button, while an empty string still
                                    // shows an empty button. Only null means "no button".
                                    usc.btnTranslationAction.Visibility = strVal == null ? Visibility.Collapsed : Visibility.Visible;
                                    // The refresh button has no caption property of its own. Its
                                    // visibility always follows the first translation button, so
                                    // setting TranslationButtonCaption to null hides both.
                                    usc.btnRefresh.Visibility = usc.btnTranslationAction.Visibility;
                                }
                                else
                                    if (e.Property == TranslationButton2CaptionProperty)
                                    {
                                        usc.btnTranslationAction2.Content = strVal;
                                        usc.btnTranslationAction2.Visibility = strVal == null ? Visibility.Collapsed : Visibility.Visible;
                                    }
                                    else
                                        if (e.Property == DocumentButtonCaptionProperty)
                                        {
                                            usc.btnDocumentAction.Content = strVal;
                                            usc.btnDocumentAction.Visibility = strVal == null ? Visibility.Collapsed : Visibility.Visible;
                                        }
                                        else
                                            if (e.Property == DocumentButtonTagProperty)
                                            {
                                                // The tag is stored on the button itself, so a click
                                                // handler can read it back from the sender.
                                                usc.btnDocumentAction.Tag = e.NewValue;
                                            }
                                            else
                                                if (e.Property == DocumentButtonIsEnabledProperty)
                                                {
                                                    usc.btnDocumentAction.IsEnabled = boolVal;
                                                }
                                                else
                                                    if (e.Property == ShowDocumentsProperty)
                                                    {
                                                        // The layout is rebuilt from the raw value rather
                                                        // than from boolVal, but the rule is the same:
                                                        // anything other than true collapses the documents
                                                        // area.
                                                        if (e.NewValue is bool && (bool)e.NewValue)
                                                        {
                                                            usc.grpDocuments.Visibility = Visibility.Visible;
                                                            usc.gridSplitter.Visibility = Visibility.Visible;

                                                            // These values match the documents row in the XAML:
                                                            // a star height sharing space with the translations
                                                            // row, and a floor of 160 so the splitter cannot
                                                            // squeeze the document list away.
                                                            usc.rowDefDocuments.Height = new GridLength(1, GridUnitType.Star);
                                                            usc.rowDefDocuments.MinHeight = 160;

                                                            // The splitter row stays Auto in both branches. With
                                                            // the splitter collapsed it measures to zero, and
                                                            // when visible it takes the splitter's 5 pixels.
                                                            usc.rowDefSplitter.Height = GridLength.Auto;
                                                        }
                                                        else
                                                        {
                                                            usc.grpDocuments.Visibility = Visibility.Collapsed;
                                                            usc.gridSplitter.Visibility = Visibility.Collapsed;

                                                            // When the group is collapsed, an Auto height with a
                                                            // MinHeight of 0 lets the row shrink to nothing. The
                                                            // translations row then takes the whole height. A
                                                            // star height or a MinHeight of 160 left here would
                                                            // keep an empty band below the list.
                                                            usc.rowDefDocuments.Height = GridLength.Auto;
                                                            usc.rowDefDocuments.MinHeight = 0;

                                                            usc.rowDefSplitter.Height = GridLength.Auto;
                                                        }
                                                    }
                                                    else
                                                        if (e.Property == TranslationsMultiselectProperty)
                                                        {
                                                            // Extended allows Ctrl and Shift multi-selection.
                                                            // Single keeps at most one item in SelectedItems,
                                                            // which also means the second translation button's
                                                            // "exactly one" rule is met whenever anything is
                                                            // selected.
                                                            usc.lbFoundTranslations.SelectionMode = boolVal ? SelectionMode.Extended : SelectionMode.Single;
                                                        }
            }
        }

        #region Translation item accessors
        /// <summary>
        /// Return the collection of translation items
        /// </summary>
        public ItemCollection TranslationItems
        {
            get { return this.lbFoundTranslations.Items; }
        }


        /// <summary>
        /// Gets or sets the selected translation item.
        /// </summary>
        /// <value>
        /// The selected translation item.
        /// </value>
        public object SelectedTranslationItem
        {
            // In Extended mode this returns only the first selected item. Use
            // SelectedTranslationItems to read the full selection.
            get { return this.lbFoundTranslations.SelectedItem; }
            set { this.lbFoundTranslations.SelectedItem = value; }
        }


        /// <summary>
        /// Gets the selected translation items.
        /// </summary>
        /// <value>
        /// The selected translation items.
        /// </value>
        public IList SelectedTranslationItems
        {
            get { return this.lbFoundTranslations.SelectedItems; }
        }


        /// <summary>
        /// Gets or sets the index of the selected translation.
        /// </summary>
        /// <value>
        /// The index of the selected translation.
        /// </value>
        public int SelectedTranslationIndex
        {
            // The index is -1 when nothing is selected. Setting -1 clears the selection.
            get { return this.lbFoundTranslations.SelectedIndex; }
            set { this.lbFoundTranslations.SelectedIndex = value; }
        }


        /// <summary>
        /// Adds the translation item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void AddTranslationItem(object item)
        {
            // This works only while TranslationItemsSource is null. Items added here live in the
            // list itself, not in any host collection.
            this.lbFoundTranslations.Items.Add(item);
        }


        /// <summary>
        /// Adds the translation item sort description.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="direction">The direction.</param>
        public void AddTranslationItemSortDescription(string propertyName, ListSortDirection direction)
        {
            // Sort descriptions apply to the list's view and accumulate. Each call adds another
            // key, so two calls sort by the first property and then by the second. propertyName
            // must name a property on the items.
            this.lbFoundTranslations.Items.SortDescriptions.Add(new SortDescription(propertyName, direction));
        }


        /// <summary>
        /// Removes the translation item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void RemoveTranslationItem(object item)
        {
            // Removing an item that is not in the list has no effect.
            this.lbFoundTranslations.Items.Remove(item);
        }


        /// <summary>
        /// Gets a value indicating whether this instance has translation items.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has translation items; otherwise, <c>false</c>.
        /// </value>
        public bool HasTranslationItems
        {
            get { return this.lbFoundTranslations.HasItems; }
        }
        #endregion

        #region Document item accessors
        /// <summary>
        /// Return the collection of document items
        /// </summary>
        public ItemCollection DocumentItems
        {
            get { return this.lbDocuments.Items; }
        }

        /// <summary>
        /// Gets or sets the document items source.
        /// </summary>
        /// <value>
        /// The document items source.
        /// </value>
        public IEnumerable DocumentItemsSource
        {
            // Unlike the translation source, this is not a dependency property and cannot be bound
            // in XAML. It sets the list directly and makes DocumentItems read-only while non-null.
            get { return this.lbDocuments.ItemsSource; }
            set { this.lbDocuments.ItemsSource = value; }
        }

        /// <summary>
        /// Gets the document item container generator.
        /// </summary>
        /// <value>
        /// The document item container generator.
        /// </value>
        public ItemContainerGenerator DocumentItemContainerGenerator
        {
            get { return this.lbDocuments.ItemContainerGenerator; }
        }

        /// <summary>
        /// Gets or sets the selected document item.
        /// </summary>
        /// <value>
        /// The selected document item.
        /// </value>
        public object SelectedDocumentItem
        {
            get { return this.lbDocuments.SelectedItem; }
            set { this.lbDocuments.SelectedItem = value; }
        }


        /// <summary>
        /// Gets or sets the index of the selected document.
        /// </summary>
        /// <value>
        /// The index of the selected document.
        /// </value>
        public int SelectedDocumentIndex
        {
            // The index is -1 when nothing is selected, as with the translation list.
            get { return this.lbDocuments.SelectedIndex; }
            set { this.lbDocuments.SelectedIndex = value; }
        }


        /// <summary>
        /// Adds the document item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void AddDocumentItem(object item)
        {
            // This works only while DocumentItemsSource is null.
            this.lbDocuments.Items.Add(item);
        }


        /// <summary>
        /// Gets a value indicating whether this instance has document items.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has document items; otherwise, <c>false</c>.
        /// </value>
        public bool HasDocumentItems
        {
            get { return this.lbDocuments.HasItems; }
        }


        /// <summary>
        /// Removes all the document items
        /// </summary>
        public void ClearDocumentItems()
        {
            // This throws while DocumentItemsSource is set, because Items is then read-only.
            this.lbDocuments.Items.Clear();
        }
        #endregion

        #region Item Accessors Members
        /// <summary>
        /// Removes all the items in collections
        /// </summary>
        public void ClearItems()
        {
            // Both lists must be in direct-items mode. If either has an ItemsSource, the call
            // throws, and when only the document list has one, the translation list has already
            // been emptied.
            this.lbFoundTranslations.Items.Clear();
            this.lbDocuments.Items.Clear();
        }


        /// <summary>
        /// Clears the sources of the items.
        /// </summary>
        public void ClearItemsSources()
        {
            // Nulling both sources first puts the lists back into direct-items mode, so the Add
            // and Clear methods work again. The TranslationItemsSource dependency property keeps
            // its old value, so setting that same value again raises no change and does not
            // reattach it.
            this.lbFoundTranslations.ItemsSource = null;
            this.lbDocuments.ItemsSource = null;
        }


        /// <summary>
        /// Selects the translation items.
        /// </summary>
        /// <param name="items">The items.</param>
        public void SelectTranslationItems(IEnumerable items)
        {
            // Selection is delegated to the list; items not present in the list cannot become
            // selected.
            this.lbFoundTranslations.SelectItems(items);
        }

        #endregion

        #region Translation Event Handlers

        /// <summary>
        /// Occurs when [translation selection changed].
        /// </summary>
        public event EventHandler<SelectionChangedEventArgs> TranslationSelectionChanged;

        /// <summary>
        /// Occurs when [translation selection changing buttons].
        /// </summary>
        public event EventHandler<SelectionChangingButtonsEventArgs> TranslationSelectionChangingButtons;

        /// <summary>
        /// Handles the SelectionChanged event of the lbFoundTranslations control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void lbFoundTranslations_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Without a subscriber, the first button needs any selection and the second needs
            // exactly one selected item. For example, with three items selected the first is
            // enabled and the second is disabled.
            if (this.TranslationSelectionChangingButtons == null)
            {
                this.btnTranslationAction.IsEnabled = this.lbFoundTranslations.SelectedItem != null;

                this.btnTranslationAction2.IsEnabled = this.lbFoundTranslations.SelectedItems.Count == 1;
            }
            else
            {
                // When a subscriber exists it decides both states completely. Whatever it leaves
                // in the args is applied as-is, and the built-in rules above are skipped.
                SelectionChangingButtonsEventArgs selArgs = new SelectionChangingButtonsEventArgs();
                this.TranslationSelectionChangingButtons(this, selArgs);

                this.btnTranslationAction.IsEnabled = selArgs.EnableButton1;
                this.btnTranslationAction2.IsEnabled = selArgs.EnableButton2;
            }

            // The host's selection event is raised after the button states are updated, so
            // handlers see buttons that already reflect the new selection.
            if (this.TranslationSelectionChanged != null)
            {
                this.TranslationSelectionChanged(this, e);
            }
        }
        #endregion

        #region Document Event Handlers
        public double ItemWidthLeft
        {
            get
            {
                // DesiredSize comes from the last layout measure pass. It is 0 before the control
                // has been measured, and it is not updated by item changes until layout runs
                // again.
                return lbDocuments.DesiredSize.Width;
            }
        }

        /// <summary>
        /// Occurs when [document selection changed].
        /// </summary>
        public event EventHandler<SelectionChangedEventArgs> DocumentSelectionChanged;

        /// <summary>
        /// Handles the SelectionChanged event of the lbDocuments control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void lbDocuments_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The document list's selection is forwarded unchanged, with this control as sender.
            // It does not change any button state.
            if (this.DocumentSelectionChanged != null)
            {
                this.DocumentSelectionChanged(this, e);
            }
        }
        #endregion

        #region Other Miscellaneous Members
        /// <summary>
        /// Scrolls to translation item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void ScrollToTranslation(object item)
        {
            // Scrolling needs the list to have been laid out. Calling it before the control is
            // loaded may have no visible effect.
            this.lbFoundTranslations.ScrollIntoView(item);
        }


        /// <summary>
        /// Scrolls to document item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void ScrollToDocument(object item)
        {
            this.lbDocuments.ScrollIntoView(item);
        }
        #endregion

        #region Button Click Event Handlers

        /// <summary>
        /// Occurs when [translation button click].
        /// </summary>
        public event EventHandler<RoutedEventArgs> TranslationButtonClick;

        /// <summary>
        /// Occurs when [translation button2 click].
        /// </summary>
        public event EventHandler<RoutedEventArgs> TranslationButton2Click;

        /// <summary>
        /// Occurs when [document button click].
        /// </summary>
        public event EventHandler<RoutedEventArgs> DocumentButtonClick;

        /// <summary>
        /// Occurs when [translation refresh button click].
        /// </summary>
        public event EventHandler<RoutedEventArgs> TranslationRefreshButtonClick;

        /// <summary>
        /// Handles the btnActionClick event of all buttons.
        /// </summary>
        /// <param name="sender">The object on which the event occurred.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnAction_Click(object sender, RoutedEventArgs e)
        {
            // All four buttons share this handler. The sender identifies which button was clicked,
            // and only the event for that button is raised.
            if (this.btnTranslationAction.Equals(sender) && this.TranslationButtonClick != null)
            {
                this.TranslationButtonClick(sender, e);
            }

            if (this.btnTranslationAction2.Equals(sender) && this.TranslationButton2Click != null)
            {
                this.TranslationButton2Click(sender, e);
            }
            else
                if (this.btnDocumentAction.Equals(sender) && this.DocumentButtonClick != null)
                {
                    this.DocumentButtonClick(sender, e);
                }
                else
                    if (this.btnRefresh.Equals(sender) && this.TranslationRefreshButtonClick != null)
                    {
                        this.TranslationRefreshButtonClick(sender, e);
                    }
        }

        #endregion

        #region Dependency Properties for XAML support
        /// <summary>
        /// A PropertyChangedCallback runs only when the value actually changes from its default.
        /// Until a property is set, the children keep the state declared in the XAML.
        /// </summary>
        public static readonly DependencyProperty TranslationItemTemplateProperty = DependencyProperty.Register(
            "TranslationItemTemplate",
            typeof(DataTemplate),
            typeof(UCSearchResults),
            new PropertyMetadata(new PropertyChangedCallback(PropertyChangedHandler)));


        public static readonly DependencyProperty DocumentItemTemplateProperty = DependencyProperty.Register(
            "DocumentItemTemplate",
            typeof(DataTemplate),
            typeof(UCSearchResults),
            new PropertyMetadata(new PropertyChangedCallback(PropertyChangedHandler)));


        public static readonly DependencyProperty TranslationItemsSourceProperty = DependencyProperty.Register(
            "TranslationItemsSource",
            typeof(IEnumerable),
            typeof(UCSearchResults),
            new PropertyMetadata(new PropertyChangedCallback(PropertyChangedHandler)));


        public static readonly DependencyProperty TranslationButtonCaptionProperty = DependencyProperty.Register(
            "TranslationButtonCaption",
            typeof(string),
            typeof(UCSearchResults),
            new PropertyMetadata(new PropertyChangedCallback(PropertyChangedHandler)));


        public static readonly DependencyProperty TranslationButton2CaptionProperty = DependencyProperty.Register(
            "TranslationButton2Caption",
            typeof(string),
            typeof(UCSearchResults),
            new PropertyMetadata(new PropertyChangedCallback(PropertyChangedHandler)));


        public static readonly DependencyProperty DocumentButtonCaptionProperty = DependencyProperty.Register(
            "DocumentButtonCaption",
            typeof(string),
            typeof(UCSearchResults),
            new PropertyMetadata(new PropertyChangedCallback(PropertyChangedHandler)));


        /// <summary>
        /// The default of true matches a button's own default IsEnabled, so the document button
        /// starts enabled without the callback running.
        /// </summary>
        public static readonly DependencyProperty DocumentButtonIsEnabledProperty = DependencyProperty.Register(
            "DocumentButtonIsEnabled",
            typeof(bool),
            typeof(UCSearchResults),
            new PropertyMetadata(true, new PropertyChangedCallback(PropertyChangedHandler)));


        /// <summary>
        /// The default of true matches the XAML, where the documents group, splitter and star row
        /// start visible. Leaving ShowDocuments unset therefore gives the same layout as setting it
        /// to true.
        /// </summary>
        public static readonly DependencyProperty ShowDocumentsProperty = DependencyProperty.Register(
            "ShowDocuments",
            typeof(bool),
            typeof(UCSearchResults),
            new PropertyMetadata(true, new PropertyChangedCallback(PropertyChangedHandler)));


        public static readonly DependencyProperty ShowDocumentsHintProperty = DependencyProperty.Register(
            "ShowDocumentsHint",
            typeof(bool),
            typeof(UCSearchResults),
            new PropertyMetadata(new PropertyChangedCallback(PropertyChangedHandler)));

        public static readonly DependencyProperty DocumentButtonTagProperty = DependencyProperty.Register(
            "DocumentButtonTag",
            typeof(object),
            typeof(UCSearchResults),
            new PropertyMetadata(new PropertyChangedCallback(PropertyChangedHandler)));


        /// <summary>
        /// The default of true agrees with SelectionMode="Extended" in the XAML, so an unset
        /// property and the markup describe the same behaviour.
        /// </summary>
        public static readonly DependencyProperty TranslationsMultiselectProperty = DependencyProperty.Register(
            "TranslationsMultiselect",
            typeof(bool),
            typeof(UCSearchResults),
            new PropertyMetadata(true, new PropertyChangedCallback(PropertyChangedHandler)));
        #endregion
    }
}
