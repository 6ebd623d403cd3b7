/*
 * A tree item header control made of a label and an image, whose Text and ImageSource properties
 * read and write the Label's Content and the Image's Source.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SingleFeeder
{
    /// <summary>
    /// Interaktionslogik für TreeViewItemHeader.xaml
    /// </summary>
    public partial class TreeViewItemHeader : UserControl
    {
        public TreeViewItemHeader()
        {
            InitializeComponent();
        }

        public string Text
        {
            get { return Label.Content.ToString(); }
            set { Label.Content = value; }
        }

        public ImageSource ImageSource
        {
            get { return Image.Source; }
            set { Image.Source = value; }
        }
    }
}
