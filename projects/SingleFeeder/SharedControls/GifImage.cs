using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace SharedControls
{
    /// <summary>
    /// An Image that plays an animated GIF: ApplyGifSourceFromImageSource takes the frames of the
    /// GIF behind Source and shows them one after the other, endlessly.
    /// </summary>
    public class GifImage : Image
    {
        /// <summary>
        /// GIF frames without a delay of their own are shown this long.
        /// </summary>
        private const int defaultFrameDelayMilliseconds = 100;

        private BitmapFrame[] frames;

        public static readonly DependencyProperty FrameIndexProperty = DependencyProperty.Register(
            "FrameIndex", typeof(int), typeof(GifImage), new PropertyMetadata(0, FrameIndexChanged));

        public int FrameIndex
        {
            get { return (int)GetValue(FrameIndexProperty); }
            set { SetValue(FrameIndexProperty, value); }
        }

        private static void FrameIndexChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var image = (GifImage)obj;
            if (image.frames != null)
            {
                image.Source = image.frames[(int)e.NewValue];
            }
        }

        /// <summary>
        /// Starts the animation of the GIF that Source shows. Without a Source, or with a still
        /// image, the image stays as it is.
        /// </summary>
        public void ApplyGifSourceFromImageSource()
        {
            BitmapDecoder decoder = GetDecoder(Source);
            if (decoder == null || decoder.Frames.Count < 2)
            {
                return;
            }
            frames = new BitmapFrame[decoder.Frames.Count];
            decoder.Frames.CopyTo(frames, 0);

            int delay = GetFrameDelay(decoder.Frames[0]);
            var animation = new Int32AnimationUsingKeyFrames
            {
                Duration = TimeSpan.FromMilliseconds(frames.Length * delay),
                RepeatBehavior = RepeatBehavior.Forever
            };
            for (int i = 0; i < frames.Length; i++)
            {
                animation.KeyFrames.Add(new DiscreteInt32KeyFrame(i, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(i * delay))));
            }
            BeginAnimation(FrameIndexProperty, animation);
        }

        /// <summary>
        /// A source set from a URI in XAML is a frame of its decoder; a BitmapImage is decoded
        /// again from its URI.
        /// </summary>
        private static BitmapDecoder GetDecoder(ImageSource source)
        {
            var frame = source as BitmapFrame;
            if (frame != null)
            {
                return frame.Decoder;
            }
            var bitmap = source as BitmapImage;
            if (bitmap != null && bitmap.UriSource != null)
            {
                return BitmapDecoder.Create(bitmap.UriSource, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            }
            return null;
        }

        /// <summary>
        /// The delay of a GIF frame is kept in hundredths of a second.
        /// </summary>
        private static int GetFrameDelay(BitmapFrame frame)
        {
            var metadata = frame.Metadata as BitmapMetadata;
            object delay = metadata != null && metadata.ContainsQuery("/grctlext/Delay") ? metadata.GetQuery("/grctlext/Delay") : null;
            return delay is ushort && (ushort)delay > 0 ? (ushort)delay * 10 : defaultFrameDelayMilliseconds;
        }
    }
}
