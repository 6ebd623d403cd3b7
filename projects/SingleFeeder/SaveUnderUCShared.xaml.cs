/*
 * Lets the user choose a name, document tree and category for saving a book, and works out whether
 * that choice overwrites the book it was opened from or creates a new one. The host sets
 * dependency properties, and all of them feed one shared change callback. That callback records
 * the first tree it sees as the original, loads the original category through
 * SetExistingBookCategory, and then calls ToggleOverwrite to recompute IsNew, BookId and the
 * overwrite notice. Category choices are kept per tree in two dictionaries, so switching trees in
 * the combo box brings back that tree's own category. Saving raises the cancellable Saving event,
 * creates a document when the lookup finds no book with that name, category and tree, refuses when
 * a different book already has them, and then raises Saved; isSaving mutes the callback meanwhile.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SingleFeeder
{
    public partial class SaveUnderUCShared : UserControl
    {
        private static Type myType = typeof(SaveUnderUCShared);

        /// <summary>
        /// Every property registered in this class uses the PropertyChanged callback, which
        /// branches on e.Property.
        /// </summary>
        public static DependencyProperty BookNameProperty =
        DependencyProperty.Register("BookName", typeof(string), myType,
            new PropertyMetadata(PropertyChanged));

        public static DependencyProperty BookIdProperty =
            DependencyProperty.Register("BookId", typeof(int), myType,
            new PropertyMetadata(PropertyChanged));

        public static DependencyProperty OriginalBookIdProperty =
            DependencyProperty.Register("OriginalBookId", typeof(int), myType,
            new PropertyMetadata(PropertyChanged));

        public static DependencyProperty TreeProperty =
            DependencyProperty.Register("Tree", typeof(DocumentTree?), myType,
            new PropertyMetadata(PropertyChanged));

        /// <summary>
        /// Defaults to true. The shared callback has no branch for this property and it is not in
        /// the recompute list, so changing it never updates the overwrite state.
        /// </summary>
        public static DependencyProperty ShowSatelliteCheckboxProperty =
            DependencyProperty.Register("ShowSatelliteCheckbox", typeof(bool), myType,
            new PropertyMetadata(true, PropertyChanged));

        public static DependencyProperty ApplyShowInSatelliteStateProperty =
    DependencyProperty.Register("ApplyShowInSatelliteState", typeof(bool?), myType,
    new PropertyMetadata(true, PropertyChanged));

        public static DependencyProperty EditTypeProperty =
            DependencyProperty.Register("EditType", typeof(EditorType), myType,
            new PropertyMetadata(EditorType.None, PropertyChanged));

        public string BookName
        {
            get
            {
                return GetValue(BookNameProperty) as string;
            }
            set
            {
                SetValue(BookNameProperty, value);
            }
        }

        /// <summary>
        /// Falls back to 0 when the stored value is not an int. A BookId of 0 makes any existing
        /// book found by name, category and tree on save count as a conflict.
        /// </summary>
        public int BookId
        {
            get
            {
                object val = GetValue(BookIdProperty);
                if (val is Int32)
                    return (int)val;
                return 0;
            }
            set
            {
                SetValue(BookIdProperty, value);
            }
        }

        /// <summary>
        /// Id of the book the control was opened with. Setting it loads that book's name and
        /// category through the shared callback.
        /// </summary>
        public int OriginalBookId
        {
            get
            {
                object val = GetValue(OriginalBookIdProperty);
                if (val is Int32)
                    return (int)val;
                return 0;
            }
            set
            {
                SetValue(OriginalBookIdProperty, value);
            }
        }

        /// <summary>
        /// Null until the host or the combo box assigns a tree. The readers below use
        /// GetValueOrDefault, so a null tree acts as the enum's default value.
        /// </summary>
        public DocumentTree? Tree
        {
            get
            {
                object val = GetValue(TreeProperty);

                return val as DocumentTree?;
            }
            set
            {
                SetValue(TreeProperty, value);
            }
        }

        public EditorType EditType
        {
            get
            {
                object val = GetValue(EditTypeProperty);
                if (val is EditorType)
                    return (EditorType)val;
                else
                    return EditorType.None;
            }
            set
            {
                SetValue(EditTypeProperty, value);
            }
        }
        private string BookLabel
        {
            get
            {
                return Tree.GetValueOrDefault().GetBookLabel();
            }
        }

        /// <summary>
        /// Reads the current tree's entry. The constructor seeds an entry for every defined enum
        /// value, so lookups for those values always find one.
        /// </summary>
        public int CategoryId
        {
            get
            {
                return categoryId[Tree.GetValueOrDefault()];
            }
        }

        public string CategoryName
        {
            get
            {
                return categoryName[Tree.GetValueOrDefault()];
            }
        }
        /// <summary>
        /// Recomputed only by ToggleOverwrite; true means saving will not overwrite the original
        /// book.
        /// </summary>
        public bool IsNew { get; private set; }

        private IDatabaseCommands dbmanager = null;


        /// <summary>
        /// Keyed by tree, so each tree keeps its own chosen category id and caption.
        /// </summary>
        private Dictionary<DocumentTree, int> categoryId = new Dictionary<DocumentTree, int>();
        private Dictionary<DocumentTree, string> categoryName = new Dictionary<DocumentTree, string>();

        /// <summary>
        /// InitializeComponent must run first because the loop reads btnChangeCategory's caption
        /// and fills cbDocumentTree. Each tree starts with category id 1 and that caption, and gets
        /// a combo item tagged with its enum value.
        /// </summary>
        public SaveUnderUCShared()
        {
            InitializeComponent();
            dbmanager = SF_Resolver.Resolve<IDatabaseCommands>();
            foreach (DocumentTree item in Enum.GetValues(typeof(DocumentTree)))
            {
                categoryId[item] = 1;
                categoryName[item] = btnChangeCategory.Content.ToString();
                cbDocumentTree.Items.Add(new ComboBoxItem()
                {
                    Content = item.GetBookLabel(),
                    Tag = item
                });
            }

        }

        /// <summary>
        /// Writes the overwrite notice only once an original tree is known and an editor type is
        /// set. An editor type other than Word or MIF is logged and leaves the old text; a missing
        /// book label is logged but still formatted into the text.
        /// </summary>
        private void UpdateTbOverwriteText()
        {
            if (originalTree != null && EditType != (EditorType.None))
            {
                string bookLabel = originalTree.Value.GetBookWithArticleLabel();
                if (bookLabel == null)
                    System.Console.WriteLine("ApplyTbOverwriteText(): Unsupported DocumentTree: {0}", originalTree);
                string editorTypeString = null;
                switch (EditType)
                {
                    case EditorType.Word:
                        editorTypeString = SharedTextResources.ExtProgramDOCX;
                        break;
                    case EditorType.MIF:
                        editorTypeString = SharedTextResources.ExtProgramMIF;
                        break;
                    default:
                        System.Console.WriteLine("ApplyTbOverwriteText(): Unsupported Editor Type: {0}", EditType);
                        return;
                }
                // Apply the text. Used the tbOverwrite With SharedTextResources
                tbOverwrite.Text = string.Format(SharedTextResources.SaveUnderUCShared_tbOverwrite_Format, bookLabel, editorTypeString);
            }
        }
        
        /// <summary>
        /// Does nothing while isSaving is set, so setting BookName during a save neither rewrites
        /// tbName nor toggles the overwrite state. The branch for the changed property runs first,
        /// and ToggleOverwrite runs afterwards for the four properties listed below.
        /// </summary>
        private static void PropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            SaveUnderUCShared me = (SaveUnderUCShared)obj;
            if (!me.isSaving)
            {
                if (e.Property == EditTypeProperty)
                {
                    me.UpdateTbOverwriteText();
                    me.UpdateTbBaseLanguage(me.Tree.GetValueOrDefault(), me.EditType);
                }
                else if (e.Property == BookNameProperty && (me.IsNew || string.IsNullOrEmpty(me.tbName.Text)))
                {
                    me.tbName.Text = (string)e.NewValue;
                    me.SetExistingBookCategory();
                }
                else if (e.Property == TreeProperty && e.NewValue is DocumentTree?)
                {
                    DocumentTree? value = (DocumentTree?)e.NewValue;
                    if (value != null)
                    {
                        // The first non-null tree becomes originalTree. Moving to another tree
                        // later clears BookId, and returning to the original restores
                        // OriginalBookId when it is positive.
                        if (me.originalTree == null)
                        {
                            me.originalTree = value;
                            me.UpdateTbOverwriteText();
                        }
                        else if (value != me.originalTree)
                        {
                            me.BookId = 0;
                        }
                        else if (me.OriginalBookId > 0)
                        {
                            me.BookId = me.OriginalBookId;
                        }
                        // Keeps the combo box selection in step with a Tree value set from
                        // outside.
                        me.cbDocumentTree.SelectedItem = me.cbDocumentTree.Items.OfType<ComboBoxItem>()
                            .FirstOrDefault(item => value.Equals(item.Tag));
                        // Only the original tree reloads the book's stored category; other trees
                        // keep what their dictionary entries hold.
                        if (value == me.originalTree)
                        {
                            me.SetExistingBookCategory();
                        }
                        me.UpdateTbBaseLanguage(value.Value, me.EditType);
                    }
                }
                else if (e.Property == OriginalBookIdProperty)
                {
                    // Adopts the id and its database name only when the name lookup returns a
                    // non-empty string. Setting BookName here re-enters this callback, which then
                    // fills tbName if the conditions above allow it.
                    int original = (int)e.NewValue;
                    string name = me.dbmanager.GetDocumentName(original);
                    if (!string.IsNullOrEmpty(name))
                    {
                        me.BookId = original;
                        me.BookName = name;
                        me.SetExistingBookCategory();
                    }
                }

                // These properties change what counts as a new book, so the overwrite state is
                // recomputed after the specific handling above.
                if (e.Property == OriginalBookIdProperty
                  || e.Property == UserControl.IsEnabledProperty
                  || e.Property == TreeProperty
                  || e.Property == BookNameProperty)
                {
                    me.ToggleOverwrite();
                }
            }

        }

        /// <summary>
        /// The base-language line is shown only for MIF. Its text is refreshed only for tree values
        /// above 0; otherwise the previous text stays.
        /// </summary>
        private void UpdateTbBaseLanguage(DocumentTree documentTree, EditorType editorType)
        {
            tbMainLanguage.Visibility = editorType == EditorType.MIF ? Visibility.Visible : Visibility.Collapsed;
            if (documentTree > 0)
            {
                tbMainLanguage.Text = string.Format(SharedTextResources.SaveUnderUCShared_tbBaseLanguage, documentTree.GetBookLabel(), dbmanager.GetBaseLanguageLong());
            }
        }

        /// <summary>
        /// IsNew is true if any of these holds: no original id, typed name differs from BookName,
        /// no original tree, a different tree, or a category other than the original (a null
        /// originalCategoryId also counts as different). Example: OriginalBookId 12 with the same
        /// name, tree and category gives IsNew false, BookId 12, and a visible notice when enabled.
        /// Changing one letter of the name gives IsNew true and BookId 0.
        /// </summary>
        private void ToggleOverwrite()
        {
            IsNew = (OriginalBookId < 1 || BookName != tbName.Text || originalTree == null || Tree != originalTree || CategoryId != originalCategoryId);
            if (IsNew)
                BookId = 0;
            else
                BookId = OriginalBookId;
            tbOverwrite.Visibility = (IsEnabled && !IsNew ? Visibility.Visible : Visibility.Collapsed);

        }

        /// <summary>
        /// Set for the length of a save to mute the shared property callback.
        /// </summary>
        private bool isSaving;

        private CategoryWindow categoryWindow;
        /// <summary>
        /// Set once, from the first positive category found for OriginalBookId, and not changed
        /// afterwards.
        /// </summary>
        private int? originalCategoryId;
        private DocumentTree? originalTree;

        /// <summary>
        /// Needs a positive OriginalBookId and a positive category id from the database.
        /// applyNewCategory then stores the category for the current tree and recomputes the
        /// overwrite state.
        /// </summary>
        private void SetExistingBookCategory()
        {
            if (OriginalBookId > 0)
            {
                int categoryId = dbmanager.GetDocumentCategoryId(OriginalBookId);
                if (categoryId > 0)
                {
                    if (originalCategoryId == null)
                    {
                        originalCategoryId = categoryId;
                    }
                    applyNewCategory(categoryId);
                }
            }
        }

        public event EventHandler CancelClick;

        public event EventHandler Saved;

        /// <summary>
        /// Subscribers can set Cancel to stop the save before any database lookup or creation.
        /// </summary>
        public event EventHandler<CancelEventArgs> Saving;

        /// <summary>
        /// The save path runs only when Saved has a subscriber, and a license warning that gets
        /// shown is treated like Cancel. The name must be non-blank and must not be the literal
        /// EmptyDocument. It is written to BookName while isSaving is set, so the callback stays
        /// quiet.
        /// </summary>
        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            if (sender != null)
            {
                if (sender.Equals(btnSave))
                {
                    if (Saved != null)
                    {
                        if (UCLicenseWarning.ShowWarnWindowIfNecessary(true, true))
                        {
                            if (CancelClick != null)
                            {
                                CancelClick(this, e);
                            }
                            return;
                        }
                        isSaving = true;
                        if (!string.IsNullOrWhiteSpace(tbName.Text) && tbName.Text != "EmptyDocument")
                        {
                            SetValue(BookNameProperty, tbName.Text);
                            int existingBookId;
                            if (Saving != null)
                            {
                                CancelEventArgs cea = new CancelEventArgs();
                                Saving(this, cea);
                                if (cea.Cancel)
                                {
                                    isSaving = false;
                                    return;
                                }
                            }
                            // No id above zero means no book has this name, category and tree, so
                            // a new document is created and its id kept. An existing id equal to
                            // BookId is the overwrite case and falls through to Saved; any other
                            // id is a conflict.
                            if ((existingBookId = dbmanager.GetDocumentId(tbName.Text, CategoryId, Tree.GetValueOrDefault())) <= 0)
                            {
                                BookId = dbmanager.CreateDocument(tbName.Text, 1, CategoryId, Tree.GetValueOrDefault(), BookSaveState.Saved);
                            }
                            else if (BookId != existingBookId)
                            {
                                // Clears any override cursor so the message box shows the normal
                                // pointer.
                                Mouse.OverrideCursor = null;
                                MessageBox.Show(string.Format(SharedTextResources.SaveUnderUCShared_msgNameExistsAlreadyInCategory_Format, BookLabel));
                                isSaving = false;
                                return;
                            }
                            Saved(this, e);
                            isSaving = false;
                        }
                        else
                        {
                            Mouse.OverrideCursor = null;
                            if (tbName.Text == "EmptyDocument")
                            {
                                MessageBox.Show(string.Format(SharedTextResources.SaveUnderUCShared_msgDocumentEmptyNameNotAllowed_Format, "EmptyDocument"));
                            }
                            else
                            {
                                MessageBox.Show(SharedTextResources.SaveUnderUCShared_msgEnterName);
                            }
                            isSaving = false;
                        }
                    }
                }
                else if (sender.Equals(btnCancel) && CancelClick != null)
                {
                    CancelClick(this, e);
                }
            }
        }

        private void cbDocumentTree_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection sets Tree to null. The category window is then rebuilt for the
            // new tree, and the button shows that tree's stored category name.
            Tree = (cbDocumentTree.SelectedItem as ComboBoxItem)?.Tag as DocumentTree?;
            UpdateCategoryWindow();
            btnChangeCategory.Content = CategoryName;
        }

        private void btnChangeCategory_Click(object sender, RoutedEventArgs e)
        {
            // The window is created here only if no tree change has built one yet. Only an
            // accepted dialog changes the category.
            if (categoryWindow == null)
            {
                UpdateCategoryWindow();
            }
            categoryWindow.ShowDialog();
            if (categoryWindow.MyDialogResult)
            {
                applyNewCategory(categoryWindow.CategoryId, categoryWindow.CategoryName);
            }
        }

        /// <summary>
        /// Without a name, the caption is fetched by id. Both values are stored under the current
        /// tree before the overwrite state is recomputed.
        /// </summary>
        private void applyNewCategory(int categoryId, string categoryName = null)
        {
            if (string.IsNullOrEmpty(categoryName))
                categoryName = dbmanager.GetCategoryNameById(categoryId);
            this.categoryId[Tree.GetValueOrDefault()] = categoryId;
            btnChangeCategory.Content = categoryName;
            this.categoryName[Tree.GetValueOrDefault()] = categoryName;
            ToggleOverwrite();
        }

        private void UpdateCategoryWindow()
        {
            // Releases and closes any previous window, so only one is held at a time.
            CloseCategoryWindow();
            categoryWindow = new CategoryWindow(Tree.Value, CategoryId, EditType);
        }

        private void txt_name_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter behaves like the Save button, except that the event args passed on to
                // Saved are null.
                ButtonClick(btnSave, null);
            }
        }

        public void FocusTextBox()
        {
            tbName.Focus();
        }

        /// <summary>
        /// Hosts call this when done, so the category window is released and closed.
        /// </summary>
        public void Close()
        {
            CloseCategoryWindow();
        }

        private void CloseCategoryWindow()
        {
            if (categoryWindow != null)
            {
                categoryWindow.Release();
                categoryWindow.Close();
            }
        }

        private void tbName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each keystroke can turn an overwrite into a new book or back again, so the state is
            // recomputed.
            ToggleOverwrite();
        }

        public bool ShowSatelliteCheckbox
        {
            get { return (bool)this.GetValue(ShowSatelliteCheckboxProperty); }
            set { this.SetValue(ShowSatelliteCheckboxProperty, value); }
        }

        public bool? ApplyShowInSatelliteState
        {
            get { return (bool?)this.GetValue(ApplyShowInSatelliteStateProperty); }
            set { this.SetValue(ApplyShowInSatelliteStateProperty, value); }
        }
    }
}
