using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace SingleFeeder
{
    /// <summary>
    /// Control for picture selection
    /// </summary>
    public partial class UCChooseImageFromTree : UserControl
    {
        /// <summary>
        /// Event argument for image chosen event
        /// </summary>
        public class ImageChosenEventArgs : EventArgs
        {
            /// <summary>
            /// The image that was selected
            /// </summary>
            public PictureNode Image { get; set; }
        }

        /// <summary>
        /// Shared by every instance as the preview shown whenever no picture node is selected;
        /// loaded once from the SharedControls assembly resources.
        /// </summary>
        private static BitmapImage nothingSelected = new BitmapImage(new Uri("pack://application:,,,/SharedControls;component/Images/osterhase.jpg"));     //nothing selected picture

        #region Events

        /// <summary>
        /// Image selection accepted event
        /// </summary>
        public event EventHandler<ImageChosenEventArgs> Chosen;

        /// <summary>
        /// Image selection canceled event
        /// </summary>
        public event EventHandler Canceled;

        #endregion

        #region Private

        /// <summary>
        /// Owns filling documentTreeView and maps tree items back to PictureNode objects.
        /// </summary>
        private DatabaseTreeViewBuilder<PictureNode> treeViewBuilder;           //tree view builder
        private CategoryHelper<PictureNode> categoryHelper;                     //category helper
        private IDatabaseCommands dbManager = SF_Resolver.Resolve<IDatabaseCommands>();     //db manager

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public UCChooseImageFromTree()
            : base()
        {
            // Must run first: the named XAML elements used below are null until it returns.
            InitializeComponent();
            imagePreview.Source = nothingSelected;
            documentTreeView.AllowMultiSelect = false;                                                                                  //only allow single selections
            // Restricts the tree to the picture category tree, so selected nodes can be read as
            // PictureNode.
            categoryHelper = new CategoryHelper<PictureNode>(DatabaseItemType.Picture, CategoryTree.Pictures, EditorType.SfMainApp);     //create category helper, that only shows the picture tree
            // Needs both the tree view and the category helper, so it is created after them.
            treeViewBuilder = new DatabaseTreeViewBuilder<PictureNode>(documentTreeView, categoryHelper);                               //create treeview bulder
        }

        /// <summary>
        /// Build picture selection tree
        /// </summary>
        /// <param name="languageShort">short form of language</param>
        public void BuildTree(string languageShort)
        {
            // Nothing appears in the tree until this is called; the constructor only prepares the
            // builder.
            treeViewBuilder.BuildTree(true, languageShort);     //build trree
        }

        /// <summary>
        /// Return the selected image node, if one is selected in the tree
        /// </summary>
        /// <returns>the selected image node, or null</returns>
        private PictureNode GetSelectedPicture()
        {
            // Yields null when nothing is selected or the selected item is not a picture, for
            // example a category node.
            PictureNode pic = treeViewBuilder.GetNode<PictureNode>(documentTreeView.SelectedItem as TreeViewItemMultiSelect);    //extract image node from tree view
            return pic;
        }

        /// <summary>
        /// Selection changed in picture tree was changed: update preview
        /// </summary>
        private void documentTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            PictureNode node = GetSelectedPicture();
            if (node != null)
            {
                // Preview is looked up by node Id rather than taken from the node itself.
                imagePreview.Source = SFImageBase.GetPreview(node.Id);      //update preview
            }
            else
            {
                // Falls back to the shared placeholder so an earlier preview does not linger after
                // deselection.
                imagePreview.Source = nothingSelected;      //no preview image
            }
        }

        /// <summary>
        /// User pressed control button: raise corresponding events if there are event handlers
        /// </summary>
        private void onButtonClick(object sender, RoutedEventArgs e)
        {
            PictureNode node;
            // OK with no picture selected, or with no subscriber, raises nothing and leaves the
            // control open.
            if (btnOk.Equals(sender) && ((node = GetSelectedPicture()) != null) && (Chosen != null))        //user confirmed selection
            {
                Chosen(this, new ImageChosenEventArgs() { Image = node });  //raise chosen event
            }
            else if (btnCancel.Equals(sender) && (Canceled != null))        //user canceled selection
            {
                Canceled(this, EventArgs.Empty);      //raise canceled event
            }
        }
    }
}
