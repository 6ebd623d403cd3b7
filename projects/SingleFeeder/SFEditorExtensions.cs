/*
 * Extension helpers over the Telerik document model and GDI+ bitmaps. EM_toString writes an
 * ImageInline as one self-closing XAML-style element. EndsWith checks a string against several
 * candidates, sending any containing \d through regexes cached in
 * DocumentSegmentation.SeperatorRegexDict. BitmapInvertColors inverts a bitmap's colour channels
 * in place.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Telerik.Windows.Documents.Model;

namespace SingleFeeder
{
    public static class SFEditorExtensions
    {
        public static string EM_toString(this ImageInline image)
        {
            if ( image != null )
            {
                // Attributes are appended in a fixed order, each followed by a space, giving for
                // example <t:ImageInline Height="10" Width="20" />. Optional attributes are left
                // out when they are empty or null.
                StringBuilder builder = new StringBuilder("<t:ImageInline ");
                if ( !string.IsNullOrEmpty(image.Extension) )
                {
                    builder.Append("Extension=\"" + image.Extension + "\" ");
                }
                // Height and Width are rounded to whole numbers, so 12.6 becomes 13.
                builder.Append("Height=\"" + Math.Round(image.Height, 0) + "\" ");
                if ( !string.IsNullOrEmpty(image.RawData) )
                {
                    builder.Append("RawData=\"" + image.RawData + "\" ");
                }
                if ( !string.IsNullOrEmpty(image.Tag) )
                {
                    builder.Append("Tag=\"" + image.Tag + "\" ");
                }
                builder.Append("Width=\"" + Math.Round(image.Width, 0) + "\" ");
                if ( image.UriSource != null )
                {
                    builder.Append("UriSource=\"" + image.UriSource.ToString() + "\" ");
                }
                builder.Append("/>");
                return builder.ToString();
            }
            else return string.Empty;
        }

        /// <summary>
        /// Values are tried in argument order and the first match wins. foundValue is null when
        /// nothing matches.
        /// </summary>
        public static bool EndsWith(this string s, out string foundValue, params string[] values)
        {
            foreach ( string v in values )
            {
                // A literal "\d" marks a value as a pattern. Its regex is built once, stored in
                // the shared dictionary under the value itself and reused on later calls. Plain
                // values use ordinary String.EndsWith.
                if ( v.Contains(@"\d") )
                {
                    if ( DocumentSegmentation.SeperatorRegexDict.ContainsKey(v) == false )
                    {
                        DocumentSegmentation.SeperatorRegexDict.Add(v, DocumentSegmentation.GetDecimalRegex(v, true));
                    }
                    if ( DocumentSegmentation.SeperatorRegexDict[v].IsMatch(s) )
                    {
                        foundValue = v;
                        return true;
                    }
                }
                else
                {
                    if ( s.EndsWith(v) )
                    {
                        foundValue = v;
                        return true;
                    }
                }
            }

            foundValue = null;
            return false;
        }

        public static void BitmapInvertColors(this Bitmap bitmapImage)
        {
            // Pixels are copied out under a read lock, changed in a managed buffer, then written
            // back under a separate write lock.
            var data = bitmapImage.LockBits(new Rectangle(0, 0, bitmapImage.Width, bitmapImage.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);

            var length = data.Stride * data.Height;
            var buffer = new byte[length];
            Marshal.Copy(data.Scan0, buffer, 0, length);
            bitmapImage.UnlockBits(data);

            // Each pixel is 4 bytes in blue, green, red, alpha order. The first three bytes are
            // inverted, so 200 becomes 55, and alpha at i + 3 is kept.
            for ( var i = 0; i < length; i += 4 )
            {
                buffer[i] = (byte)(255 - buffer[i]);
                buffer[i + 1] = (byte)(255 - buffer[i + 1]);
                buffer[i + 2] = (byte)(255 - buffer[i + 2]);
            }

            var dataTwo = bitmapImage.LockBits(new Rectangle(0, 0, bitmapImage.Width, bitmapImage.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppPArgb);
            Marshal.Copy(buffer, 0, dataTwo.Scan0, length);
            bitmapImage.UnlockBits(dataTwo);
        }
    }
}
