#region

using System;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace SingleFeeder
{
    /// <summary>
    ///     Interaction logic for WordInsertDataBaseImageUC.xaml
    /// </summary>
    [WordAction(WordAction.InsertDataBaseImage)]
    public partial class WordInsertDataBaseImageUC : UserControl, IWordActionUC
    {
        #region Fields

        private WPFWordController controller;
        private WordMainWindow window;

        #endregion

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="WordInsertDataBaseImageUC" /> class.
        /// </summary>
        public WordInsertDataBaseImageUC()
        {
            InitializeComponent();
        }

        #endregion

        #region Public methods

        /// <summary>
        ///     Applies the context.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="window">The main window.</param>
        /// <param name="nextAction">The next action.</param>
        public void ApplyContext(WPFWordController controller, WordMainWindow window,
            WPFWordActionEventArgs nextAction)
        {
            // Both tree handlers dereference controller and window, so ApplyContext must run
            // before the tree can raise Chosen or Canceled.
            this.controller = controller;
            this.window = window;
            chooseImageFromTree.BuildTree(controller.GetAvailableLanguage());
        }

        /// <summary>
        ///     Gets the window sizing.
        /// </summary>
        /// <param name="sizeToContent">Content of the size to.</param>
        /// <param name="resizeMode">The resize mode.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="hide">The hide.</param>
        public void GetWindowSizing(out SizeToContent sizeToContent, out ResizeMode resizeMode, out double width,
            out double height, out bool hide)
        {
            hide = false;
            // Manual sizing makes the fixed 600 by 600 size apply instead of fitting the tree's
            // content, and the grip still lets the user resize.
            sizeToContent = SizeToContent.Manual;
            resizeMode = ResizeMode.CanResizeWithGrip;
            width = 600;
            height = 600;
        }
        /// <summary>
        ///     Performings the new step.
        /// </summary>
        /// <param name="actionEventArgs">The <see cref="WPFWordActionEventArgs" /> instance containing the event data.</param>
        /// <param name="action">The action.</param>
        public void PerformingNewStep(WPFWordActionEventArgs actionEventArgs, IWordWPFAction action)
        {
        }
        /// <summary>
        ///     Closes the control.
        /// </summary>
        public void Close()
        {
        }

        #endregion

        #region Events

        private void chooseImageFromTree_Chosen(object sender, UCChooseImageFromTree.ImageChosenEventArgs e)
        {
            // The action is started before the window is closed, and the language is read again
            // here rather than kept from when the tree was built.
            window.StartAction(new WPFWordActionEventArgs
            {
                Action = WordAction.InsertDataBaseImage,
                PictureId = e.Image.Id,
                PictureSetId = e.Image.PictureSetId,
                ImageFileName = "",
                Language = controller.GetAvailableLanguage()
   
            });
            // Closing follows StartAction, so the chosen image's ids are handed over before the
            // window goes away.
            controller.CloseWindow(null);
        }

        private void chooseImageFromTree_Canceled(object sender, EventArgs e)
        {
            // Cancelling starts no action; it only closes the window.
            controller.CloseWindow(null);
        }

        #endregion
    }
}
