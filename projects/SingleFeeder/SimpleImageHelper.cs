/*
 * Reads picture files and either reuses a known picture id or prepares temp files for them. The
 * reuse check hashes the file's Base64 text and looks it up in the shared crcOfPictures map.
 * WMF/EMF metafiles are converted to PNG temp files, and every supported picture gets a JPEG
 * preview that fits within 300x200. The rest of the class converts between WPF BitmapImage and
 * System.Drawing images, resizes them and fills their backgrounds. It also renders text into
 * bitmaps and builds and parses "SF:<guid>:SId:<n>:Id:<n>" satellite image tags. Temp paths come
 * from TempFileManager, and callers own and delete the files.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Media.Imaging;

namespace SingleFeeder
{
    public class SimpleImageHelper
    {
        /// <summary>
        /// 1048576 bytes is 1024 * 1024; IsTooLarge falls back to it when the configured limit is
        /// zero or negative.
        /// </summary>
        public const int DefaultMaxDisplayFileSize = 1048576;
        /// <summary>
        /// Entries are lowercase and have no dot, because IsMetafile lower-cases and trims the
        /// extension before it looks one up here.
        /// </summary>
        static string[] metaFileExtensions = new string[] { "wmf", "emf" };
        /// <summary>
        /// Maps a hash string from CRC32OfString to a picture id. A dictionary the caller passes in
        /// is kept as the same instance, so entries the caller adds later are seen here; this class
        /// only reads it.
        /// </summary>
        private Dictionary<string, int> crcOfPictures;
        private int maxDisplayFileSize;

        /// <summary>
        /// Preview bounds applied by GetPreviewImageDimensions: landscape images are limited by
        /// width, all others by height.
        /// </summary>
        private const int previewImageMaxHeight = 200;
        private const int previewImageMaxWidth = 300;

        public SimpleImageHelper(Dictionary<string,int> crcOfPictures = null, int maxDisplayFileSize = DefaultMaxDisplayFileSize)
        {
            if (crcOfPictures != null)
            {
                this.crcOfPictures = crcOfPictures;
            }
            else
            {
                this.crcOfPictures = new Dictionary<string, int>();
            }
            this.maxDisplayFileSize = maxDisplayFileSize;

        }

        /// <summary>
        /// If the hash is already known and alwaysConvert is false, only crc32 and pictureId are
        /// filled, with null paths and 0x0 size. Otherwise pictureId is 0, and metafiles are
        /// converted to a PNG temp file whose size replaces the input size. Unsupported images
        /// return with null paths. Supported ones get a JPEG preview. When the relevant size
        /// exceeds the limit, convertedFilePath points at that preview so callers use the small
        /// copy. For a non-metafile within the limit, convertedFilePath stays null.
        /// </summary>
        public void PerformImageInfoAndTempfilePaths(string inputFilePath, out string convertedFilePath, out string previewFilePath, bool isMetafile, out string crc32, out int pictureId, out bool unsupported, out int width, out int height, bool alwaysConvert = false)
        {
            convertedFilePath = null;
            byte[] imageBytes = File.ReadAllBytes(inputFilePath);
            int fileSize = imageBytes.Length;
            // The hash is taken over the Base64 text rather than the raw bytes, so stored hashes
            // are only comparable if they were computed the same way.
            string imageString = Convert.ToBase64String(imageBytes);
            crc32 = CRC32OfString(imageString);
            if (!alwaysConvert && crcOfPictures.ContainsKey(crc32))
            {
                pictureId = crcOfPictures[crc32];
                convertedFilePath = null;
                previewFilePath = null;
                unsupported = false;
                width = height = 0;
                return;
            }
            pictureId = 0;

            if (isMetafile)
            {
                unsupported = ConvertMetafile(imageBytes, out convertedFilePath, ref fileSize, out width, out height);
            }
            else
            {
                unsupported = !GetImageInfo(imageBytes, out width, out height);
            }
            if (unsupported)
            {
                previewFilePath = null;
                return;
            }
            // For a metafile this is the PNG's size. For example, a 2,000,000-byte PNG exceeds
            // 1,048,576 and is replaced by its preview.
            bool isTooLarge = IsTooLarge(fileSize);
            // The preview is drawn from the converted PNG when there is one, because
            // System.Drawing.Bitmap is used to read it.
            string pathToPreview = string.IsNullOrEmpty(convertedFilePath) ? inputFilePath : convertedFilePath;
            previewFilePath = TempFileManager.GetTempFileName();
            CreatePreviewImage(pathToPreview, previewFilePath);
            if (isTooLarge)
            {
                convertedFilePath = previewFilePath;
            }
        }

        private bool IsTooLarge(int fileSize)
        {
            int maxSize = maxDisplayFileSize > 0 ? maxDisplayFileSize : DefaultMaxDisplayFileSize;
            return fileSize > maxSize;
        }

        /// <summary>
        /// Returns true when GDI+ rejects the metafile with an ExternalException. In that case the
        /// path is null and the size and dimensions are 0. Other exceptions propagate. The temp
        /// file is created before the try block, so it exists even on failure.
        /// </summary>
        private bool ConvertMetafile(byte[] imageBytes, out string convertedFilePath, ref int filesize, out int width, out int height)
        {
            bool unsupported = false;
            convertedFilePath = TempFileManager.GetTempFileName();
            using (MemoryStream msIn = new MemoryStream(imageBytes))
            {
                using (FileStream fileStream = new FileStream(convertedFilePath, FileMode.Append))
                {
                    try
                    {
                        ConvertMetafile(msIn, fileStream, out width, out height);
                    }
                    catch (ExternalException)
                    {
                        unsupported = true;
                        convertedFilePath = null;
                        height = 0;
                        width = 0;
                    }
                }
                // The file length is read after the FileStream's using block has closed it, so it
                // reflects all the PNG bytes written.
                filesize = unsupported ? 0 : (int)new FileInfo(convertedFilePath).Length;
            }
            return unsupported;
        }

        /// <summary>
        /// Base64 text is pure ASCII, so Encoding.Default yields the same bytes whichever code page
        /// it maps to. Each hash byte becomes two lowercase hex digits, for example 0x0A becomes
        /// "0a".
        /// </summary>
        public string CRC32OfString(string s)
        {
            CRC32 crc32 = new CRC32();
            byte[] bytes = Encoding.Default.GetBytes(s);
            byte[] hash = crc32.ComputeHash(bytes);
            var sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
                sb.Append(hash[i].ToString("x2"));

            return sb.ToString();
        }




        /// <summary>
        /// Returns null for null or empty data. Freezing makes the image read-only and usable from
        /// other threads. OnLoad caching has already read all the bytes, so disposing the
        /// MemoryStream afterwards is harmless.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage LoadImage(byte[] imageData, int decodePixelWidth = -1, int decodedPixelHeight = -1)
        {
            if (imageData == null || imageData.Length == 0) return null;
            BitmapImage bitmapImage;
            using (var mStream = new System.IO.MemoryStream(imageData))
            {
                bitmapImage = LoadImage(mStream, decodePixelWidth, decodedPixelHeight);
            }

            bitmapImage.Freeze();

            return bitmapImage;
        }

        /// <summary>
        /// The stream is rewound first, so a stream that was just written can be passed directly.
        /// -1 leaves a decode size unset. Setting only one of them makes WPF scale the other to
        /// keep the aspect ratio. Unlike the byte-array overload, the result is not frozen.
        /// </summary>
        public BitmapImage LoadImage(Stream stream, int decodePixelWidth = -1, int decodedPixelHeight = -1)
        {
            var bitmapImage = new BitmapImage();
            stream.Position = 0;
            bitmapImage.BeginInit();
            bitmapImage.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
            // OnLoad reads the whole stream during EndInit, so the caller may close the stream
            // afterwards.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.UriSource = null;
            bitmapImage.StreamSource = stream;
            if (decodedPixelHeight != -1)
            {
                bitmapImage.DecodePixelHeight = decodedPixelHeight;
            }
            if (decodePixelWidth != -1)
            {
                bitmapImage.DecodePixelWidth = decodePixelWidth;
            }

            bitmapImage.EndInit();
            return bitmapImage;
        }

        /// <summary>
        /// Returns false only for NotSupportedException, which WPF throws for formats it cannot
        /// decode. Any other exception reaches the caller.
        /// </summary>
        public bool GetImageInfo(byte[] imageData, out int width, out int height)
        {
            try
            {
                var bitmapImage = LoadImage(imageData);
                width = bitmapImage.PixelWidth;
                height = bitmapImage.PixelHeight;
            }
            catch (NotSupportedException)
            {
                width = height = 0;
                return false;
            }

            return true;
        }
        /// <summary>
        /// Width and Height are read before the metafile is rendered to PNG. Nothing is written if
        /// the Metafile constructor throws.
        /// </summary>
        public void ConvertMetafile(Stream streamIn, Stream streamOut, out int width, out int height)
        {
            var metafile = new System.Drawing.Imaging.Metafile(streamIn);
            width = metafile.Width;
            height = metafile.Height;
            SavePng(metafile, streamOut);
            metafile.Dispose();
        }

        /// <summary>
        /// The PNG encoder is looked up by its format GUID. First() throws if no such encoder is
        /// installed.
        /// </summary>
        private static void SavePng(Image image, Stream streamOut, long quality = 100L)
        {
            var pngCodecInfo = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Png.Guid);
            var pngEncoderParams = new EncoderParameters(1);
            pngEncoderParams.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
            image.Save(streamOut, pngCodecInfo, pngEncoderParams);
        }
        /// <summary>
        /// The quality parameter applies on a 0 to 100 scale, and the default of 100 gives the
        /// least compression.
        /// </summary>
        private static void SaveJpg(Image image, Stream streamOut, long quality = 100L)
        {
            var pngCodecInfo = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
            var pngEncoderParams = new EncoderParameters(1);
            pngEncoderParams.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
            image.Save(streamOut, pngCodecInfo, pngEncoderParams);
        }

        /// <summary>
        /// Reads any GDI+-readable file, scales it to the preview size and writes it as JPEG.
        /// Because JPEG has no alpha channel, the white fill turns transparent areas white.
        /// fileNameOut is created or overwritten.
        /// </summary>
        public void CreatePreviewImage(string fileNameIn, string fileNameOut)
        {
            using (FileStream msIn = new FileStream(fileNameIn, FileMode.Open, FileAccess.Read))
            {
                var metafile = new System.Drawing.Bitmap(msIn);
                int width = metafile.Width, height = metafile.Height;
                GetPreviewImageDimensions(ref width, ref height);
                Bitmap newBmp = new Bitmap(width, height);
                Graphics gph = Graphics.FromImage(newBmp);

                //fill background with white
                gph.Clear(System.Drawing.Color.White);
                gph.DrawImage(metafile, 0, 0, width, height);
                Bitmap newBmp2 = new Bitmap(newBmp);
                metafile.Dispose();
                newBmp.Dispose();
                using (FileStream msOut = new FileStream(fileNameOut, FileMode.Create))
                {
                    SaveJpg(newBmp2, msOut);
                }
                newBmp2.Dispose();
            }
        }

        /// <summary>
        /// Landscape images (width &gt; height) are capped at 300 wide, and portrait or square ones
        /// at 200 high. For example, 1200x800 uses a ratio of 0.25 and becomes 300x200, and
        /// 400x1000 uses 0.2 and becomes 80x200. Images within bounds are unchanged. If truncation
        /// gives 0, as with 3000x5 whose height becomes 0, the original size is kept.
        /// </summary>
        public void GetPreviewImageDimensions(ref int width, ref int height)
        {
            int newHeight = -1, newWidth = -1;
            if (width > height)
            {
                if (width > previewImageMaxWidth)
                {
                    newWidth = previewImageMaxWidth;
                    double ratio = (double)newWidth / (double)width;
                    newHeight = (int)(height * ratio);
                }
            }
            else
            {
                if (height > previewImageMaxHeight)
                {
                    newHeight = previewImageMaxHeight;
                    double ratio = (double)newHeight / (double)height;
                    newWidth = (int)(width * ratio);
                }
            }
            if (newHeight > 0 && newWidth > 0)
            {
                height = newHeight;
                width = newWidth;
            }
        }

        public delegate MemoryStream GetPreviewPictureDataDelegate(int pictureId);
        /// <summary>
        /// The delegate's stream is disposed when the method returns, which is why OnLoad caching
        /// is needed to read everything during EndInit.
        /// </summary>
        public BitmapImage GetPreviewImage(int pictureId, GetPreviewPictureDataDelegate getDataMethod)
        {
            using (var imageStream = getDataMethod(pictureId))
            {
                imageStream.Seek(0, SeekOrigin.Begin);
                var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                bitmap.BeginInit();
                bitmap.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = imageStream;
                bitmap.EndInit();
                return bitmap;
            }
        }


        /// <summary>
        /// The member names serve both as the literal labels in the tag text and as the regex group
        /// names, through nameof.
        /// </summary>
        private enum ImageTagValue
        {
            SF,
            Id,
            SId
        }



        /// <summary>
        /// The whole string must match, for example
        /// "SF:0F8FAD5B-D9CB-469F-A165-70867728950E:SId:3:Id:-1". The GUID accepts hex digits in
        /// either case, SId accepts digits only, and Id accepts an optional minus sign.
        /// </summary>
        private static Regex BuildRegexSatelliteImageTag()
        {
            return new Regex($@"\A{nameof(ImageTagValue.SF)}\:(?<{nameof(ImageTagValue.SF)}>[A-F0-9a-f]{{8}}-[A-F0-9a-f]{{4}}-[A-F0-9a-f]{{4}}-[A-F0-9a-f]{{4}}-[A-F0-9a-f]{{12}})\:{nameof(ImageTagValue.SId)}\:(?<{nameof(ImageTagValue.SId)}>[\d]+):{nameof(ImageTagValue.Id)}\:(?<{nameof(ImageTagValue.Id)}>[-]?[\d]+)\z", RegexOptions.Compiled);
        }

        /// <summary>
        /// Built once, as a compiled regex, when the class's static fields are initialised.
        /// </summary>
        public static Regex regexSatelliteImageTag = BuildRegexSatelliteImageTag();

        /// <summary>
        /// The GUID is written in hyphenated form and upper-cased, and the values are joined with
        /// ':'. pictureSetId must be non-negative for the regex to parse the tag back.
        /// </summary>
        public string FormatSatelliteImageTag(Guid databaseId, int pictureSetId, int pictureId)
        {
            return string.Join(":",
                nameof(ImageTagValue.SF), databaseId.ToString().ToUpper(),
                nameof(ImageTagValue.SId), pictureSetId,
                nameof(ImageTagValue.Id), pictureId);
        }

        /// <summary>
        /// On a mismatch the outputs are Guid.Empty, -1 and -1. A digit run too long for an int
        /// still matches the regex, but int.Parse then throws OverflowException.
        /// </summary>
        public bool ParseSatelliteImageTag(string tag, out Guid databaseId, out int pictureSetId, out int pictureId)
        {
            Match match = regexSatelliteImageTag.Match(tag);
            if (!match.Success)
            {
                databaseId = Guid.Empty;
                pictureSetId = -1;
                pictureId = -1;
                return false;
            }
            databaseId = Guid.Parse(match.Groups[nameof(ImageTagValue.SF)].Value);
            pictureSetId = int.Parse(match.Groups[nameof(ImageTagValue.SId)].Value);
            pictureId = int.Parse(match.Groups[nameof(ImageTagValue.Id)].Value);
            return true;
        }

        /// <summary>
        /// For example, "Logo.EMF" gives extension "emf" and returns true. A name without an
        /// extension gives "" and returns false.
        /// </summary>
        public bool IsMetafile(string filename, out string extension)
        {
            extension = Path.GetExtension(filename).ToLower().Trim('.');
            return IsMetafile(extension);
        }
        public bool IsMetafile(string extension)
        {
            return metaFileExtensions.Contains(extension);
        }
        /// <summary>
        /// Returns the PNG bytes of the converted metafile; the width and height are discarded.
        /// </summary>
        public byte[] ConvertMetafile(byte[] imageData)
        {
            byte[] result;
            using (MemoryStream msOut = new MemoryStream())
            {
                using (MemoryStream msIn = new MemoryStream(imageData))
                {
                    int width, height;
                    ConvertMetafile(msIn, msOut, out width, out height);
                }
                result = new byte[msOut.Length];
                msOut.Position = 0;
                msOut.Read(result, 0, result.Length);
            }
            GC.Collect();
            return result;
        }

        /// <summary>
        /// Fits the image within maxWidth x maxHeight using ResizeImage and returns it as JPEG
        /// bytes.
        /// </summary>
        public byte[] GetSmallerImage(BitmapImage imageData, int maxWidth, int maxHeight)
        {
            Bitmap bitmap = BitmapImage2Bitmap(imageData);
            Image result = ResizeImage(bitmap, maxWidth, maxHeight);
            return ImageToByte2(result);
        }
        /// <summary>
        /// Images whose pixel format has no masks or at most three channel masks are encoded as
        /// JPEG, and others as PNG so that alpha survives. The result is a copy, so it does not
        /// depend on the MemoryStream the using block disposes; GDI+ needs a Bitmap's source stream
        /// to stay open.
        /// </summary>
        public Bitmap BitmapImage2Bitmap(BitmapImage bitmapImage)
        {
            using (MemoryStream outStream = new MemoryStream())
            {
                BitmapEncoder enc;
                var type = bitmapImage.Format;
                if (bitmapImage.Format.Masks == null || bitmapImage.Format.Masks.Count <= 3)
                    enc = new JpegBitmapEncoder();
                else
                    enc = new PngBitmapEncoder();

                enc.Frames.Add(BitmapFrame.Create(bitmapImage));
                enc.Save(outStream);
                Bitmap bitmap = new Bitmap(outStream);

                return new Bitmap(bitmap);
            }
        }


        /// <summary>
        /// Stretches to exactly the given size without keeping the aspect ratio.
        /// </summary>
        public Image ResizeImage(Image imgToResize, Size size)
        {
            return new Bitmap(imgToResize, size);
        }

        /// <summary>
        /// Saves as JPEG. MemoryStream.ToArray still returns the data after Close.
        /// </summary>
        public byte[] ImageToByte2(System.Drawing.Image img)
        {
            byte[] byteArray = new byte[0];
            using (MemoryStream stream = new MemoryStream())
            {
                img.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                stream.Close();
                byteArray = stream.ToArray();
            }
            return byteArray;
        }

        /// <summary>
        /// Draws the source onto a same-size 32bpp canvas filled with the given colour, so
        /// transparent pixels take that colour. The result is then passed through JPEG into a
        /// frozen BitmapImage.
        /// </summary>
        public BitmapImage changeBackgroundColor(System.Drawing.Bitmap sourceImage, System.Drawing.Color destinationBackgroundColor)
        {
            System.Drawing.Bitmap sourceBitmap = new System.Drawing.Bitmap(sourceImage.Width, sourceImage.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(sourceBitmap))
            {
                gr.Clear(destinationBackgroundColor);
                // Indiciamos la interpolacion que se usara en los redimensiones de la imagen
                gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                System.Drawing.Rectangle rectSource = new System.Drawing.Rectangle(0, 0, sourceImage.Width, sourceImage.Height);
                System.Drawing.Rectangle rectDestination = new System.Drawing.Rectangle(0, 0, sourceImage.Width, sourceImage.Height);
                gr.DrawImage(sourceImage, rectDestination, rectSource, System.Drawing.GraphicsUnit.Pixel);
            }
            byte[] imageData = ImageToByte2(sourceBitmap);
           return LoadImage(imageData);
        }


        /// <summary>
        /// Dividing by the larger ratio makes both sides fit and keeps the aspect ratio. For
        /// example, 1000x500 into 300x300 gives ratios 3.33 and 1.67, so 3.33 is used and the
        /// result is 300x150. Images smaller than the box are enlarged.
        /// </summary>
        public Image ResizeImage(Image sourceImage, int maxWidth, int maxHeight)
        {   // Calculamos la escala para el redimensionamiento
            double ratioX = (double)sourceImage.Width / maxWidth;
            double ratioY = (double)sourceImage.Height / maxHeight;
            double ratio = Math.Max(ratioX, ratioY);

            // Calculamos las nuevas dimensiones
            int newWidth = (int)Math.Floor(sourceImage.Width / ratio);
            int newHeight = (int)Math.Floor(sourceImage.Height / ratio);

            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(newWidth, newHeight, PixelFormat.Format32bppPArgb);

            using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(bitmap))
            {
                // Indiciamos la interpolacion que se usara en los redimensiones de la imagen
                gr.Clear(System.Drawing.Color.White);
                gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                System.Drawing.Rectangle rectSource = new System.Drawing.Rectangle(0, 0, sourceImage.Width, sourceImage.Height);
                System.Drawing.Rectangle rectDestination = new System.Drawing.Rectangle(0, 0, newWidth, newHeight);
                // Dibujamos la nueva imagen con las dimensiones x e y corregidas
                gr.DrawImage(sourceImage, rectDestination, rectSource, System.Drawing.GraphicsUnit.Pixel);
            }

            return bitmap;
        }

        /// <summary>
        /// The returned MemoryStream is rewound to 0, and the caller owns it.
        /// </summary>
        public Stream ToStream(BitmapImage image, ImageFormat formaw)
        {
            MemoryStream ms = new System.IO.MemoryStream();
            System.Drawing.Image img = BitmapImage2Bitmap(image);

            img.Save(ms, formaw);
            ms.Position = 0;
            return ms;
        }

        /// <summary>
        /// The MemoryStream is left undisposed because, with the default cache option, the
        /// BitmapImage may still read from it. On any exception the error is logged and the partly
        /// initialised BitmapImage is still returned.
        /// </summary>
        private BitmapImage ConvertBitmapToBitmapImage(Bitmap bitmap)
        {
            var bitmapImage = new BitmapImage();
            var ms = new MemoryStream();
            try
            {
                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                bitmapImage.BeginInit();
                ms.Position = 0;
                bitmapImage.StreamSource = ms;
                bitmapImage.EndInit();
            }
            catch (Exception e)
            {
                Console.WriteLine("{0} - Fehler in SimpleImageHelper.ConvertBitmapToBitmapImage(): {1}", DateTime.Now, e.Message);
            }
            return bitmapImage;
        }

        /// <summary>
        /// The source must have a StreamSource. Its bytes are copied from position 0 into a new
        /// stream, so the copy does not share the original stream, and the source stream is left at
        /// its end.
        /// </summary>
        public BitmapImage CopyImage(BitmapImage image)
        {
            Stream stream = new System.IO.MemoryStream();

            image.StreamSource.Position = 0;
            image.StreamSource.CopyTo(stream);

            stream.Position = 0;
            BitmapImage result = new BitmapImage();
            result.BeginInit();
            result.StreamSource = stream;
            result.EndInit();
            return result;

        }

        /// <summary>
        /// Draws black Arial 54 text centred on a white 1024x768 canvas, within a rectangle inset
        /// by 80 px at left and right (864 px wide), where DrawString wraps it.
        /// </summary>
        private Bitmap GenerateTextBitmap(string text)
        {
            Bitmap bitmap = new Bitmap(1024, 768);
            int borderWidth = 80;
            Font font = new Font("Arial", 54);
            StringFormat drawFormat = new StringFormat();
            drawFormat.Alignment = StringAlignment.Center;
            drawFormat.LineAlignment = StringAlignment.Center;
            Rectangle rectangle = new Rectangle(borderWidth, 0, bitmap.Width - (2 * borderWidth), bitmap.Height);
            Graphics gr = Graphics.FromImage(bitmap);
            //fill background with white
            gr.Clear(System.Drawing.Color.White);
            gr.DrawString(text, font, Brushes.Black, rectangle, drawFormat);
            return bitmap;
        }
        /// <summary>
        /// Returns null if drawing or conversion throws, after logging the message.
        /// </summary>
        public BitmapImage GenerateTextBitmapImage(string text)
        {
            BitmapImage result = null;
            try
            {
                System.Drawing.Bitmap newBmp = GenerateTextBitmap(text);
                result = ConvertBitmapToBitmapImage(newBmp);
            }
            catch (Exception e)
            {
                Console.WriteLine("{0} - Fehler in SimpleImageHelper.GenerateTextBitmapImage(): {1}", DateTime.Now, e.Message);
            }
            return result;
        }

    }
}
