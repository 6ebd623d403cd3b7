/*
 * Dialog that resizes an image live. The boxes start with the image's rendered size, and each
 * handled edit applies both values to the image once both parse as numbers.
 */
using System.Windows;
using System.Windows.Controls;

namespace sfEditor_.Windows
{
    /// <summary>
    /// Interaction logic for ImagePropertyChanger.xaml
    /// </summary>
    public partial class ImagePropertyChanger : Window
    {
        private Image theImage;
        public ImagePropertyChanger(Image image)
        {
            this.InitializeComponent();
            theImage = image;
            textHeight.Text = image.ActualHeight.ToString();
            textWidth.Text = image.ActualWidth.ToString();
        }

        private void textHeight_TextChanged(object sender, TextChangedEventArgs e)
        {
            double width = 0;
            double height = 0;
            // Invalid or partly typed text leaves the image at its last size. Both values parse
            // with the current culture, the same one ToString used to fill the boxes.
            if (double.TryParse(textWidth.Text, out width) && double.TryParse(textHeight.Text, out height))
            {
                theImage.Height = height;
                theImage.Width = width;
            }
        }
    }
}
