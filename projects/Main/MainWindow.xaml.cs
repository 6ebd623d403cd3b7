using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SingleFeeder
{
    /// <summary>
    /// The main window: the document, module and text block trees of the database, the search in
    /// the translation memory, the hosted editor and the jobs that only the main program starts.
    /// It is the IMain that the editor, TreeViewHelper and StatusFilterUC talk to.
    /// </summary>
    public partial class MainWindow : Window, IMain
    {
        #region Fields

        /// <summary>
        /// How many spans one search shows (the first page of FindTranslations).
        /// </summary>
        private const int searchResultCount = 500;

        private IDatabaseCommands dbCommands;
        private IConfigManager config;
        private IHelperFunctions helper;

        private Dictionary<DocumentTree, DatabaseTreeViewBuilder<DocumentNode>> treeBuilders = new Dictionary<DocumentTree, DatabaseTreeViewBuilder<DocumentNode>>();
        private Dictionary<DocumentTree, TreeViewHelper<DocumentNode>> treeHelpers = new Dictionary<DocumentTree, TreeViewHelper<DocumentNode>>();
        private Dictionary<DocumentTree, List<int>> statusFilterYes = new Dictionary<DocumentTree, List<int>>();
        private Dictionary<DocumentTree, List<int>> statusFilterNo = new Dictionary<DocumentTree, List<int>>();

        /// <summary>
        /// The translation ids of the spans found by the last search, by span id.
        /// </summary>
        private Dictionary<int, List<int>> searchTranslationIds = new Dictionary<int, List<int>>();

        private Window tipWindow;
        private tip_target_Editor tipTarget = tip_target_Editor.TAB_Write;

        #endregion

        public MainWindow()
        {
            InitializeComponent();
            Icon = BitmapFrame.Create(new Uri("pack://application:,,,/SharedControls;component/Images/logo.ico", UriKind.RelativeOrAbsolute));
            setStatusLabelAndStatusProgress(SharedTextResources.MainWindow_ctorSFStart, true, true);

            dbCommands = SF_Resolver.Resolve<IDatabaseCommands>();
            config = SF_Resolver.Resolve<IConfigManager>();
            helper = SF_Resolver.Resolve<IHelperFunctions>();
            // the Excel read-in asks the database through it (SFSpan, SFImageInline, PictureTranslationHelper
            // and the MIF containers get theirs from the editor)
            BookTranslationWrapper.SetDatabaseDelegates(dbCommands.IsSpanChangeAllowed);
            // the trees' books are renamed, moved and deleted through these
            DocumentNode.SetDatabaseDelegates(dbCommands.GetDocumentId, dbCommands.CreateDocument, dbCommands.UpdateDocumentName, dbCommands.UpdateDocumentCategory, dbCommands.DeleteDocument);

            List<LanguageWrapper> languages = dbCommands.GetAllLanguages();
            cbLanguage.ItemsSource = languages;
            cbLanguage.SelectedItem = languages.FirstOrDefault(language => language.IsBaseLanguage) ?? languages.FirstOrDefault();

            InitTree(DocumentTree.Document, trvDocuments, sfDocuments);
            InitTree(DocumentTree.Module, trvModules, sfModules);
            InitTree(DocumentTree.TextBlock, trvTextBlocks, sfTextBlocks);
            RefreshTreeView();
            sfSearch.LoadTranslationSetStatuses();
            ucSearchResults.ShowDocuments = true;

            InitEditor(languages);

            setStatusLabelAndStatusProgress(SharedTextResources.MainWindow_ctorSFStartSuccess);
        }

        #region Helpers

        private string SelectedLanguageShort
        {
            get
            {
                var language = cbLanguage.SelectedItem as LanguageWrapper;
                return language != null ? language.LanguageShort : dbCommands.GetBaseLanguageShort();
            }
        }

        private DocumentTree SelectedTree
        {
            get { return (DocumentTree)((TabItem)tabTrees.SelectedItem).Tag; }
        }

        /// <summary>
        /// The book selected in the tree shown; null (after a hint) if none is.
        /// </summary>
        private DocumentNode GetSelectedBook()
        {
            TreeViewItemMultiSelect item = treeHelpers[SelectedTree].SelectedItem;
            DocumentNode node = item != null ? item.Tag as DocumentNode : null;
            if (node == null)
            {
                MessageBox.Show(SharedTextResources.UCTranslationOut_msgNoDocument, SharedTextResources.HintHeader, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            return node;
        }

        #endregion

        #region IMain: status bar, GUI, icon

        public ImageSource GetIcon()
        {
            return Icon;
        }

        /// <summary>
        /// A status text goes to the log and, unless it is meant for the log only, to the status
        /// bar; null keeps the text shown. The animation and the wait cursor are shown while set.
        /// </summary>
        public void setStatusLabelAndStatusProgress(string status, bool show_loading_animation = false, bool show_loading_cursor = false,
            log_target target = log_target.status_label, log_formatting formatting = log_formatting.NONE)
        {
            if (status != null)
            {
                Console.WriteLine(status);
                if (target != log_target.CONSOLE && target != log_target.EXCEPTION)
                {
                    lblStatus.Text = status;
                }
            }
            pbStatus.Visibility = show_loading_animation ? Visibility.Visible : Visibility.Collapsed;
            Mouse.OverrideCursor = show_loading_cursor ? Cursors.Wait : null;
        }

        /// <summary>
        /// Disables the menu and the panels; keepUCRootEnabled leaves the hosted editor enabled,
        /// showWait lays the wait message over the window.
        /// </summary>
        public void SetEnabled(bool enabled, bool showWait = false, string showWaitMessage = null, bool keepUCRootEnabled = false)
        {
            mainMenu.IsEnabled = leftPanel.IsEnabled = enabled;
            editorHost.IsEnabled = enabled || keepUCRootEnabled;
            pleaseWait.SetValue(PleaseWaitUC.MessageProperty, showWaitMessage);
            pleaseWait.Visibility = !enabled && showWait ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool GetIsSegmentationBySentence()
        {
            // as the add-in reads it: without a setting the segmentation is by paragraph
            return dbCommands.GetIsSegmentationBySentence().GetValueOrDefault();
        }

        #endregion

        #region IMain: trees

        private void InitTree(DocumentTree tree, TreeViewMultiSelect treeView, StatusFilterUC statusFilter)
        {
            statusFilterYes[tree] = new List<int>();
            statusFilterNo[tree] = new List<int>();
            var categoryHelper = new CategoryHelper<DocumentNode>(tree.ToDatabaseItemType(), CategoryTree.Documents, EditorType.SfMainApp);
            var builder = new DatabaseTreeViewBuilder<DocumentNode>(treeView, categoryHelper, itemDoubleClick: treeItem_MouseDoubleClick, sortItems: true);
            treeBuilders[tree] = builder;
            treeHelpers[tree] = new TreeViewHelper<DocumentNode>(builder, treeView, this, tree);
            // one context menu per item (a menu can't be shared), and dragging to categories and the editor
            var categoryMenu = new TreeViewContextMenuFactory(new TreeViewContextMenuItemFactory[]
                {
                    new TreeViewContextMenuItemFactory(SharedTextResources.UCDocumentDatabase_conCategoryAdd, new RoutedEventHandler(conCategoryAdd_Click)),
                    new TreeViewContextMenuItemFactory(SharedTextResources.UCDocumentDatabase_conCategoryRename, new RoutedEventHandler(conCategoryRename_Click)),
                    new TreeViewContextMenuItemFactory(SharedTextResources.UCDocumentDatabase_conCategoryDelete, new RoutedEventHandler(conCategoryDelete_Click))
                });
            var itemMenu = new TreeViewContextMenuFactory(new TreeViewContextMenuItemFactory[]
                {
                    new TreeViewContextMenuItemFactory(SharedTextResources.ResourceManager.GetStringAdvanced("UCDocumentDatabase_Con", tree, "DoRename"), new RoutedEventHandler(conBookRename_Click)),
                    new TreeViewContextMenuItemFactory(SharedTextResources.ResourceManager.GetStringAdvanced("UCDocumentDatabase_Con", tree, "DoDelete"), new RoutedEventHandler(conBookDelete_Click))
                });
            var dragAndDrop = new TreeDragAndDropHelper();
            dragAndDrop.DragAndDropFinished += treeHelpers[tree].DragAndDropFinished;
            dragAndDrop.DragAndDropFinished += (sender, e) =>
            {
                if (e.DropNode is CategoryNode)
                {
                    BuildOtherTrees();
                }
            };
            builder.CategoryItemAdded += (sender, e) =>
            {
                e.TreeViewItem.ContextMenu = categoryMenu.Build();
                e.TreeViewItem.AllowDrop = true;
                e.TreeViewItem.PreviewMouseDown += dragAndDrop.anyItem_PreviewMouseDown;
                e.TreeViewItem.MouseMove += dragAndDrop.anyItem_MouseMove;
                e.TreeViewItem.DragOver += dragAndDrop.categoryItem_DragOver;
                e.TreeViewItem.Drop += dragAndDrop.categoryItem_Drop;
            };
            builder.ItemAdded += (sender, e) =>
            {
                e.TreeViewItem.ContextMenu = itemMenu.Build();
                e.TreeViewItem.PreviewMouseDown += dragAndDrop.anyItem_PreviewMouseDown;
                e.TreeViewItem.MouseMove += dragAndDrop.anyItem_MouseMove;
                e.TreeViewItem.DragOver += dragAndDrop.documentItem_DragOver;
            };
            statusFilter.Tag = tree;
            statusFilter.LoadDocumentStatuses(this, tree);
        }

        /// <summary>
        /// Reads the tree's categories and books anew under its status filter and selects the
        /// book selected before.
        /// </summary>
        private void BuildTree(DocumentTree tree)
        {
            int selectedId = treeHelpers[tree].SelectedId;
            treeBuilders[tree].BuildTree(true, null, CategoryTree.Documents, null, statusFilterYes[tree], statusFilterNo[tree]);
            if (selectedId > 0)
            {
                treeHelpers[tree].SelectItem(selectedId);
            }
        }

        public void RefreshTreeView()
        {
            setStatusLabelAndStatusProgress(SharedTextResources.MainWindow_loadingDocumentList, false, true);
            foreach (DocumentTree tree in treeBuilders.Keys)
            {
                BuildTree(tree);
            }
            setStatusLabelAndStatusProgress(SharedTextResources.MainWindow_loadingDocumentListSuccess);
        }

        /// <summary>
        /// The panel shown is read anew: the tree of the tab shown.
        /// </summary>
        public void refreshUC()
        {
            BuildTree(SelectedTree);
        }

        /// <summary>
        /// A book was saved: every tree is read anew, since it may be new or use other books now.
        /// </summary>
        public void refreshUCUsing()
        {
            RefreshTreeView();
        }

        public void AddSelectedBook(IDatabaseNode node, DocumentTree tree)
        {
            AddSelectedBooks(new List<IDatabaseNode> { node }, tree);
        }

        /// <summary>
        /// Selects the books in their tree (a book saved just now is in it: refreshUCUsing read
        /// every tree anew before).
        /// </summary>
        public void AddSelectedBooks(List<IDatabaseNode> nodes, DocumentTree tree)
        {
            TreeViewHelper<DocumentNode> treeHelper;
            if (!treeHelpers.TryGetValue(tree, out treeHelper))
            {
                return;
            }
            foreach (IDatabaseNode node in nodes)
            {
                treeHelper.AddSelectedItem(node.GetId());
            }
        }

        /// <summary>
        /// The status filter of a tree, as its StatusFilterUC shows it (empty: not filtered).
        /// </summary>
        public List<int> GetStatusFilter(DocumentTree tree, bool yes)
        {
            List<int> statusIds;
            return (yes ? statusFilterYes : statusFilterNo).TryGetValue(tree, out statusIds) ? statusIds : new List<int>();
        }

        private void treeStatusFilter_Changed(object sender, EventArgs e)
        {
            var statusFilter = (StatusFilterUC)sender;
            var tree = (DocumentTree)statusFilter.Tag;
            List<int> yes, no;
            statusFilter.GetStatusFilter(out yes, out no);
            statusFilterYes[tree] = yes;
            statusFilterNo[tree] = no;
            BuildTree(tree);
        }

        #endregion

        #region Trees: context menus

        /// <summary>
        /// The item whose context menu was clicked is selected: the tree's operations act on the
        /// selection.
        /// </summary>
        private TreeViewItemMultiSelect SelectMenuTarget(object sender)
        {
            var item = (TreeViewItemMultiSelect)((ContextMenu)((MenuItem)sender).Parent).PlacementTarget;
            treeHelpers[SelectedTree].SelectTreeViewItem(item);
            return item;
        }

        /// <summary>
        /// The three trees show the same categories: after a change in the tree shown the others
        /// are read anew.
        /// </summary>
        private void BuildOtherTrees()
        {
            foreach (DocumentTree tree in treeBuilders.Keys.Where(tree => tree != SelectedTree).ToList())
            {
                BuildTree(tree);
            }
        }

        /// <summary>
        /// Shows how a change of the categories ended, and after a change the other trees.
        /// </summary>
        private void CategoriesChanged(bool success, bool cancel, string successText, string cancelText, string failureText)
        {
            setStatusLabelAndStatusProgress(success ? successText : cancel ? cancelText : failureText);
            if (success)
            {
                BuildOtherTrees();
            }
        }

        private void conCategoryAdd_Click(object sender, RoutedEventArgs e)
        {
            SelectMenuTarget(sender);
            var dialog = new EnterNameDialog(string.Empty, EnterNameDialog.EnterNameUsage.CategoryNew) { Owner = this };
            bool added = false, cancel = dialog.ShowDialog() != true;
            if (!cancel)
            {
                int count = treeBuilders[SelectedTree].Categories.Count;
                treeHelpers[SelectedTree].AddCategory(dialog.NewName);
                added = treeBuilders[SelectedTree].Categories.Count > count;
            }
            CategoriesChanged(added, cancel, SharedTextResources.UCDocumentDatabase_conCategoryAddSuccess,
                SharedTextResources.UCDocumentDatabase_conCategoryAddCancel, SharedTextResources.UCDocumentDatabase_conCategoryAddFailure);
        }

        private void conCategoryRename_Click(object sender, RoutedEventArgs e)
        {
            SelectMenuTarget(sender);
            bool success, cancel;
            treeHelpers[SelectedTree].RenameCategory(out success, out cancel);
            CategoriesChanged(success, cancel, SharedTextResources.UCDocumentDatabase_conCategoryRenameSuccess,
                SharedTextResources.UCDocumentDatabase_conCategoryRenameCancel, SharedTextResources.UCDocumentDatabase_conCategoryRenameFailure);
        }

        /// <summary>
        /// DeleteCategory asks first.
        /// </summary>
        private void conCategoryDelete_Click(object sender, RoutedEventArgs e)
        {
            SelectMenuTarget(sender);
            bool success, cancel, failure;
            treeHelpers[SelectedTree].DeleteCategory(out success, out cancel, out failure);
            CategoriesChanged(success, cancel, SharedTextResources.UCDocumentDatabase_conCategoryDeleteSuccess,
                SharedTextResources.UCDocumentDatabase_conCategoryDeleteCancel, SharedTextResources.UCDocumentDatabase_conCategoryDeleteFailure);
        }

        private void conBookRename_Click(object sender, RoutedEventArgs e)
        {
            TreeViewItemMultiSelect item = SelectMenuTarget(sender);
            var node = (DocumentNode)item.Tag;
            var dialog = new EnterNameDialog(node.Name, EnterNameDialog.EnterNameUsage.BookRename, node.Tree) { Owner = this };
            if (dialog.ShowDialog() != true)
            {
                setStatusLabelAndStatusProgress(SharedTextResources.UCDocumentDatabase_conDocumentRenameCancel);
            }
            else if (node.Rename(dialog.NewName, node.Tree))
            {
                treeBuilders[node.Tree].ItemRenamed(node, item);
                setStatusLabelAndStatusProgress(SharedTextResources.UCDocumentDatabase_conDocumentRenameSuccess);
            }
            else
            {
                MessageBox.Show(SharedTextResources.UCDocumentDatabase_msgNameAlreadyExistsInCategory);
                setStatusLabelAndStatusProgress(SharedTextResources.UCDocumentDatabase_conDocumentRenameFailure);
            }
        }

        private void conBookDelete_Click(object sender, RoutedEventArgs e)
        {
            SelectMenuTarget(sender);
            DocumentNode node;
            if (MessageBox.Show(SharedTextResources.UCDocumentDatabase_msgConfirmDeletion, SharedTextResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
            {
                setStatusLabelAndStatusProgress(SharedTextResources.UCDocumentDatabase_conDocumentDeleteCancel);
            }
            else
            {
                setStatusLabelAndStatusProgress(treeHelpers[SelectedTree].DeleteSelectedItem(out node)
                    ? SharedTextResources.UCDocumentDatabase_conDocumentDeleteSuccess : SharedTextResources.UCDocumentDatabase_conDocumentDeleteFailure);
            }
        }

        #endregion

        #region IMain: search

        private void btnSearchText_Click(object sender, RoutedEventArgs e)
        {
            string[] searchTexts = tbSearch.Text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (searchTexts.Length == 0)
            {
                return;
            }
            setStatusLabelAndStatusProgress(SharedTextResources.MainWindow_loadingTextSearch, true, true);
            List<int> yes, no;
            sfSearch.GetStatusFilter(out yes, out no);
            Dictionary<int, string> spanTexts, bookNames;
            Dictionary<string, List<int>> languages;
            Dictionary<int, List<int>> translationIds;
            Dictionary<DocumentTree, Dictionary<int, List<int>>> bookIds;
            Dictionary<int, KeyValuePair<DocumentType, int>> externalDocumentIds;
            int found = dbCommands.FindTranslations(searchTexts, SelectedLanguageShort, yes, no, 0, searchResultCount, out spanTexts, out languages,
                out translationIds, out bookIds, out bookNames, out externalDocumentIds);
            ShowSearchResults(spanTexts, translationIds, bookIds, bookNames);
            setStatusLabelAndStatusProgress(found < 0 ? SharedTextResources.MainWindow_loadingTextSearchFailure : SharedTextResources.MainWindow_loadingTextSearchSuccess);
        }

        private void ShowSearchResults(Dictionary<int, string> spanTexts, Dictionary<int, List<int>> translationIds,
            Dictionary<DocumentTree, Dictionary<int, List<int>>> bookIds, Dictionary<int, string> bookNames)
        {
            ucSearchResults.ClearItems();
            searchTranslationIds = translationIds;
            foreach (KeyValuePair<int, string> span in spanTexts)
            {
                ucSearchResults.AddTranslationItem(span);
            }
            foreach (KeyValuePair<DocumentTree, Dictionary<int, List<int>>> books in bookIds)
            {
                foreach (int bookId in books.Value.Keys)
                {
                    string name;
                    ucSearchResults.AddDocumentItem(new DocumentNode(bookNames.TryGetValue(bookId, out name) ? name : bookId.ToString(), bookId, books.Key));
                }
            }
        }

        public void ResetSearch()
        {
            tbSearch.Clear();
            ucSearchResults.ClearItems();
            searchTranslationIds = new Dictionary<int, List<int>>();
        }

        /// <summary>
        /// The translation unit statuses are read anew (they were changed); the filter chosen stays.
        /// </summary>
        public void RefreshSearchStatusFilter()
        {
            List<int> yes, no;
            sfSearch.GetStatusFilter(out yes, out no);
            sfSearch.LoadTranslationSetStatuses();
            sfSearch.SetStatusFilter(yes, no);
        }

        /// <summary>
        /// The spans of the language that are near the given span.
        /// </summary>
        public void SearchFuzzyUnit(int spanId, string languageShort)
        {
            SearchFuzzy(languageShort, new List<int> { spanId });
        }

        /// <summary>
        /// The spans of the language that are near each other, among those the status filter of
        /// the search keeps.
        /// </summary>
        private void btnSearchFuzzy_Click(object sender, RoutedEventArgs e)
        {
            List<int> yes, no;
            sfSearch.GetStatusFilter(out yes, out no);
            string languageShort = SelectedLanguageShort;
            SearchFuzzy(languageShort, yes.Count + no.Count > 0 ? dbCommands.GetSpanIdsWithStatus(yes, no, languageShort) : null);
        }

        /// <summary>
        /// Compares the spans of the language in the background (FuzzySpanComparison); only
        /// groups with a span of spanIdsFiltered are compared (all where it is null).
        /// </summary>
        private void SearchFuzzy(string languageShort, List<int> spanIdsFiltered)
        {
            setStatusLabelAndStatusProgress(SharedTextResources.MainWindow_loadingTextSearch, true);
            Dictionary<int, string> spans;
            Dictionary<int, List<int>> translationIds;
            dbCommands.GetSpanTextsAndIds(languageShort, out spans, out translationIds);
            var comparison = new FuzzySpanComparison();
            comparison.Finished += (sender, e) => Dispatcher.BeginInvoke(new Action(() =>
            {
                Dictionary<int, List<int>> found = comparison.Results.Keys.Where(translationIds.ContainsKey).ToDictionary(spanId => spanId, spanId => translationIds[spanId]);
                Dictionary<DocumentTree, Dictionary<int, List<int>>> bookIds;
                Dictionary<int, string> bookNames;
                Dictionary<int, KeyValuePair<DocumentType, int>> externalDocumentIds;
                dbCommands.GetBooksForSearchResults(found, out bookIds, out bookNames, out externalDocumentIds);
                ShowSearchResults(comparison.Results, found, bookIds, bookNames);
                setStatusLabelAndStatusProgress(SharedTextResources.MainWindow_loadingTextSearchSuccess);
            }));
            comparison.JoinFuzzyMatchesAsync(spans, spanIdsFiltered);
        }

        /// <summary>
        /// The statuses of the translation unit found (and the units depending on it).
        /// </summary>
        private void ucSearchResults_TranslationButtonClick(object sender, RoutedEventArgs e)
        {
            List<int> translationIds;
            if (ucSearchResults.SelectedTranslationItem is KeyValuePair<int, string> span
                && searchTranslationIds.TryGetValue(span.Key, out translationIds) && translationIds.Count > 0)
            {
                AssignStatusUC.ShowDialog(translationIds[0]);
            }
        }

        private void ucSearchResults_TranslationButton2Click(object sender, RoutedEventArgs e)
        {
            if (ucSearchResults.SelectedTranslationItem is KeyValuePair<int, string> span)
            {
                SearchFuzzyUnit(span.Key, SelectedLanguageShort);
            }
        }

        /// <summary>
        /// The book found is selected in its tree and opened.
        /// </summary>
        private void ucSearchResults_DocumentButtonClick(object sender, RoutedEventArgs e)
        {
            var node = ucSearchResults.SelectedDocumentItem as DocumentNode;
            TreeViewHelper<DocumentNode> helper;
            if (node != null && treeHelpers.TryGetValue(node.Tree, out helper))
            {
                tabTrees.SelectedItem = tabTrees.Items.Cast<TabItem>().First(tab => node.Tree.Equals(tab.Tag));
                helper.SelectItem(node.Id);
                // the tree's node knows the format the book was imported from
                OpenInEditor(treeBuilders[node.Tree].Items.FirstOrDefault(item => item.Id == node.Id) ?? node);
            }
        }

        #endregion

        #region IMain: tips

        /// <summary>
        /// The tip window (while tips are on) shows the tip for the editor's tab.
        /// </summary>
        public void refreshTipWindow(tip_target_Editor tipTarget)
        {
            this.tipTarget = tipTarget;
            if (tipWindow != null)
            {
                tipWindow.Content = new TextBlock
                {
                    Margin = new Thickness(10),
                    TextWrapping = TextWrapping.Wrap,
                    Text = SharedTextResources.ResourceManager.GetStringAdvanced("Editor_tab", tipTarget.ToString().Replace("TAB_", string.Empty))
                        + Environment.NewLine + SharedTextResources.MainWindow_btnEnableDisableTipsScreenTipDesc
                };
            }
        }

        public void btnEnableDisableTips_Checked(object sender, RoutedEventArgs e)
        {
            if (tipWindow == null)
            {
                tipWindow = new Window
                {
                    Owner = this,
                    Title = SharedTextResources.MainWindow_btnEnableDisableTipsScreenTipTitle,
                    Width = 300,
                    SizeToContent = SizeToContent.Height,
                    ShowInTaskbar = false
                };
                // closing the tip window turns the tips off
                tipWindow.Closed += (s, args) =>
                {
                    tipWindow = null;
                    btnEnableDisableTips.IsChecked = false;
                    editor.uncheck_btn_tips();
                };
                refreshTipWindow(tipTarget);
                tipWindow.Show();
            }
        }

        public void btnEnableDisableTips_Unchecked(object sender, RoutedEventArgs e)
        {
            if (tipWindow != null)
            {
                tipWindow.Close();
            }
        }

        #endregion
    }
}
