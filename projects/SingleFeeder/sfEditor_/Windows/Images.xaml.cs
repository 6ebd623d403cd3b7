/*
 * Shows a window with four pictures loaded from fixed local paths, each decoded at a reduced size,
 * and lets the user drag one of them into the editor. A left press records where it happened and
 * builds an SFDropContainer that holds the image's bytes. A move with the button still held past
 * the system drag threshold then starts a drag-drop that carries that container under the
 * "imageForEditor" format. The move handler depends on the press handler having run first, because
 * it reuses the container and the drag source that the press stored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace sfEditor_.Windows
{
    public partial class Images : Window
    {
        /// <summary>
        /// Position of the last left press, taken with GetPosition(null); the move handler measures
        /// its drag distance from this point.
        /// </summary>
        private Point startPoint;
        private SingleFeeder.SFDropContainer currentImage;
        private DependencyObject currentDragCreator;
        private ObservableCollection<MyImageClass> myImages;
        public ObservableCollection<MyImageClass> MyImages
        {
            get { return myImages; }
            set { myImages = value; }
        }
        public Images()
        {
            MyImages = new ObservableCollection<MyImageClass>();
            InitializeComponent();
            List<BitmapImage> photos = new List<BitmapImage>();
            photos.Add(createImage("C:\\Users\\Public\\Pictures\\Sample Pictures\\Koala.jpg"));
            photos.Add(createImage("C:\\Users\\Public\\Pictures\\Sample Pictures\\Penguins.jpg"));
            photos.Add(createImage("C:\\Users\\Public\\Pictures\\Sample Pictures\\Lighthouse.jpg"));
            photos.Add(createImage("C:\\Users\\Public\\Pictures\\Sample Pictures\\Tulips.jpg"));
            foreach(BitmapImage bi in photos)
            {
                // The display text is the URI's AbsolutePath, so it uses forward slashes and
                // escaped characters, for example
                // /C:/Users/Public/Pictures/Sample%20Pictures/Koala.jpg.
                MyImages.Add(new MyImageClass(bi.UriSource.AbsolutePath, bi));
            }            
        }
        public BitmapImage createImage(string uri)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(uri);
            // Setting both decode sizes decodes every picture at exactly 200 by 150 pixels,
            // whatever its aspect ratio.
            image.DecodePixelWidth = 200;
            image.DecodePixelHeight = 150;
            image.EndInit();
            return image;
        }
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(null);
            Image img = sender as Image;

            // StreamSource is null for images that createImage loads by URI, so the file is read
            // again from disk into a MemoryStream; a file missing at this point throws here.
            currentImage = new SingleFeeder.SFDropContainer(SingleFeeder.DatabaseItemType.ImageForEditor)
            {
                ImageStream = (img.Source as BitmapImage).StreamSource ?? new MemoryStream(File.ReadAllBytes((img.Source as BitmapImage).UriSource.LocalPath)),
                SetId = -1
            };
            currentDragCreator = img;
        }

        private void Image_PreviewMouseMove(object sender, MouseEventArgs e)
        {            
            Point point = e.GetPosition(null);
            Vector diff = startPoint - point;
            // A drag begins only after the pointer moves farther than the system minimum on either
            // axis, so a plain click starts no drag.
            if (e.LeftButton == MouseButtonState.Pressed &&
                (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance))
            {                
                DataObject dataObject = new DataObject("imageForEditor", currentImage);
                DragDrop.DoDragDrop(currentDragCreator, dataObject, DragDropEffects.Move);
            }
        }
    }
}
