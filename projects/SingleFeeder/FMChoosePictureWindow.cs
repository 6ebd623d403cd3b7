/*
 * A dialog for picking an image from a tree and handing back the image's file path. The
 * constructor centres the window over its parent and sets the title. It then fills the tree for
 * the given language, or for the base language when none is given. Choosing an image builds an
 * SFImageInline from the picture set id and the language, and stores its original file path in
 * PicturePath. If that throws an ArgumentException, a message box shows the error and the dialog
 * stays open. Cancelling sets DialogResult to false.
 */
using System;
using System.Windows;

namespace SingleFeeder
{
    /// <summary>
    /// Interaktionslogik für FMChoosePictureWindow.xaml
    /// </summary>
    public partial class FMChoosePictureWindow : Window
    {
        private FMWindowCentering centering;

        /// <summary>
        /// Set only on a successful choice, so it is null after a cancel.
        /// </summary>
        public string PicturePath { get; private set; }

        public FMChoosePictureWindow(FrameMakerMainWindow parent, string languageShort)
        {
            InitializeComponent();

            centering = new FMWindowCentering(parent, this);

            Title = FMClient.FM_ChoosePicture_title;

            // default picture lang to main lang            
            if (string.IsNullOrEmpty(languageShort))
            {
                languageShort = SFSpan.GetBaseLanguageShort();
            }

            chooseImageFromTree.BuildTree(languageShort);
        }

        private void chooseImageFromTree_Chosen(object sender, UCChooseImageFromTree.ImageChosenEventArgs e)
        {            
            SFImageInline image;
            try
            {
                // If this throws, PicturePath and DialogResult are left untouched.
                image = new SFImageInline(e.Image.PictureSetId, e.Image.LangShort);
            }
            catch (ArgumentException ex)
            {
                MessageBoxImage msgType = MessageBoxImage.Exclamation;
                FGMessageBox.Show(ex.Message, null, MessageBoxButton.OK, msgType, MessageBoxResult.OK);
                return;
            }

            PicturePath = image.FilePathOriginal;
            // When the window is shown with ShowDialog, setting DialogResult closes it, so callers
            // read PicturePath only after a true result.
            DialogResult = true;
        }

        private void chooseImageFromTree_Canceled(object sender, EventArgs e)
        {
            DialogResult = false;
        }
    }
}
