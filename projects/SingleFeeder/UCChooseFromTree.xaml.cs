/*
 * A WPF user control that shows a database tree in single-select mode so the user can pick one
 * document. Init must be called after construction to build the tree and hook up handlers. The
 * Chosen event fires with a DocumentNode when the user double-clicks a document item or presses OK
 * while a document is selected. In every other button case Cancel fires instead. The OK button is
 * enabled only while the current selection resolves to a DocumentNode.
 */
namespace SingleFeeder
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for UCChooseFromTree.xaml
    /// </summary>
    public partial class UCChooseFromTree: UserControl
    {
        public class NodeChosenEventArgs: EventArgs
        {

            private DatabaseNode node;

            public DatabaseNode Node
            {
                get => node;
                private set => node = value;
            }

            public NodeChosenEventArgs(DatabaseNode node)
            {
                Node = node;
            }
        }

        public UCChooseFromTree()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Picks an editor type from documentType: MIF and IDML map to their editor types, and
        /// anything else leaves None. The configured CategoryHelper is used only when documentTree
        /// is given and the editor type is not None. In that case categoryTree must also be
        /// non-null, because casting a null nullable to CategoryTree throws
        /// InvalidOperationException. Otherwise a default helper is used.
        /// </summary>
        public void Init<T>(CategoryTree? categoryTree = null, DocumentTree? documentTree = null, DocumentType? documentType = null) where T : DatabaseNode
        {
            CategoryHelper<T> categoryHelper = null;
            DatabaseTreeViewBuilder<T> treeViewBuilder = null;
            EditorType editorType = EditorType.None;
            if (documentType != null)
            {
                if (documentType == DocumentType.MIF && null != documentType)
                {
                    editorType = EditorType.MIF;
                }
                else if (documentType == DocumentType.IDML && null != documentType)
                {
                    editorType = EditorType.IDML;
                }
            }
            if (documentTree != null && editorType != EditorType.None)
            {
                categoryHelper = new CategoryHelper<T>(((DocumentTree)documentTree).ToDatabaseItemType(), (CategoryTree)categoryTree, editorType);
                treeViewBuilder = new DatabaseTreeViewBuilder<T>(this.treeView, categoryHelper, null, null, null, null, null, null, null, null, null, null, null, true);
            }
            else
            {
                categoryHelper = new CategoryHelper<T>();
                treeViewBuilder = new DatabaseTreeViewBuilder<T>(this.treeView, categoryHelper, null, null, null, null, null, null, null, null, null, null, null, true);
            }
            treeViewBuilder.ItemAdded += this.treeViewBuilder_ItemAdded<T>;
            // The document type filter is passed to BuildTree only when the tree holds documents
            // and both documentType and documentTree were given.
            if (typeof(T) == typeof(DocumentNode) && documentType != null && documentTree != null)
            {
                treeViewBuilder.BuildTree(true, null, categoryTree, documentType, null, null, false);
            }
            else
            {
                treeViewBuilder.BuildTree(true, null, categoryTree, null, null, null, false);
            }
            // register events
            this.treeView.SelectedItemChanged += (sender, e) => this.treeView_SelectedItemChanged<T>(sender, e, treeViewBuilder);
            this.btnOk.Click += (sender, e) => this.onButtonClick<T>(sender, e, treeViewBuilder);
            this.btnCancel.Click += (sender, e) => this.onButtonClick<T>(sender, e, treeViewBuilder);
            // single select
            this.treeView.AllowMultiSelect = false;
            // enable ok button when document is selected
            this.btnOk.IsEnabled = this.GetSelectedDocument(treeViewBuilder) != null;
        }


        /// <summary>
        /// Every item the builder adds gets the double-click handler, including categories;
        /// non-documents are ignored in the handler.
        /// </summary>
        private void treeViewBuilder_ItemAdded<T>(object sender, DatabaseTreeViewBuilder<T>.ItemEventArgs<T> e) where T: DatabaseNode
        {
            // register on double click item event
            e.TreeViewItem.MouseDoubleClick += this.TreeViewItem_MouseDoubleClick;
        }

        private void treeView_SelectedItemChanged<T>(object sender, RoutedPropertyChangedEventArgs<Object> e, DatabaseTreeViewBuilder<T> treeViewBuilder) where T: DatabaseNode
        {
            this.btnOk.IsEnabled = this.GetSelectedDocument(treeViewBuilder) != null;
        }


        /// <summary>
        /// Only items tagged with a DocumentNode raise Chosen; double-clicking any other item does
        /// nothing.
        /// </summary>
        public void TreeViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is TreeViewItemMultiSelect treeViewItem && treeViewItem.Tag is DocumentNode documentNode)
            {
                this.Chosen?.Invoke(sender, new UCChooseFromTree.NodeChosenEventArgs(documentNode));
            }
        }


        public DocumentNode GetSelectedDocument<T>(DatabaseTreeViewBuilder<T> treeViewBuilder) where T : DatabaseNode
        {
            // The as-cast gives null when nothing is selected or the selected node is not a
            // DocumentNode.
            DocumentNode documentNode = treeViewBuilder.GetNode<DocumentNode>(this.treeView.SelectedItem as TreeViewItemMultiSelect) as DocumentNode;
            return documentNode;
        }




        public event RoutedEventHandler Cancel;
        public event EventHandler<NodeChosenEventArgs> Chosen;

        /// <summary>
        /// Chosen fires only for the OK button when a document is selected and a handler is
        /// subscribed. Otherwise Cancel is raised, always with btnCancel as its sender, even when
        /// OK was clicked.
        /// </summary>
        public void onButtonClick<T>(object sender, RoutedEventArgs e, DatabaseTreeViewBuilder<T> treeViewBuilder) where T: DatabaseNode
        {
            DocumentNode selectedNode;
            if (sender.Equals(this.btnOk) && (selectedNode = this.GetSelectedDocument(treeViewBuilder)) != null && this.Chosen != null)
            {
                this.Chosen(sender, new NodeChosenEventArgs(selectedNode));
            }
            else if (this.Cancel != null)
            {
                this.Cancel(this.btnCancel, e);
            }
        }
    }
}
