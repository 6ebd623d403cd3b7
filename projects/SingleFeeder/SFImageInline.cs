/*
 * Represents one inline image in the document model. The image bytes, a base64 copy and a decoded
 * BitmapImage are kept here, while SFImageBase holds the name, ids, extension, CRC, file paths and
 * sizes. All database work goes through static delegates that SetDatabaseDelegates installs, so it
 * has to run before the constructors and database methods use them. A constructor builds the image
 * from a picture id, a picture set and language, a placeholder size, in-memory bytes, files on
 * disk, a tag string or a XAML element. After that, TryAddToDB or OverwriteExistingPictureInDB
 * stores it, existsInDB matches it by CRC, and ToString writes it back as a t:ImageInline element.
 * A shared not-found image is turned once into bytes, base64 and a CRC, which are used as a
 * fallback and to recognise that image later.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Web;
using System.Windows.Media.Imaging;
using System.Xml;

namespace SingleFeeder
{
    /// <summary>
    /// Inline image node. The byte arrays and the bitmap belong to this instance. Everything about
    /// identity and size is forwarded to _simpleImage, which every constructor assigns.
    /// </summary>
    public class SFImageInline : SFInline
    {
        /// <summary>
        /// ToString writes this element name as a literal rather than reading the constant. The
        /// Floating flag travels inside the Tag.
        /// </summary>
        public const string ElementName = "t:ImageInline";
        public const string FloatingElementName = "t:FloatingImageBlock";

        /// <summary>
        /// The tag-string constructor copies this array into a new array before storing it, so no
        /// instance holds the shared static array itself.
        /// </summary>
        private static readonly byte[] EmptyImageBytes = DatabaseHelper.EncodeString(" ");
        /// <summary>
        /// Placeholder RawData value. TestIfImagePresentInDb treats a _base64String equal to this
        /// (for a supported image) as having no real content and skips the CRC lookup.
        /// </summary>
        public const string EmptyImageData = "IA==";
        public const string WhiteImageData = "Qk06AAAAAAAAADYAAAAoAAAAAQAAAAEAAAABABgAAAAAAAQAAAAAAAAAAAAAAAAAAAAAAAAA////AA==";

        /// <summary>
        /// Pixel cap for the longer side in LimitImageDimensions.
        /// </summary>
        private const int limitedImageDimension = 600;

        /// <summary>
        /// Cache for the not-found image, filled once by InitNotFoundData and shared by all
        /// instances. ImageNotFound hands this same array to the instance fields.
        /// </summary>
        private static byte[] _bitmapImageByteArrayNotFound;
        private static string _base64StringNotFound;
        /// <summary>
        /// CRC of the not-found image's base64 text. It is computed the same way CRCInit computes
        /// CRCs, so TestIfImagePresentInDb can compare the two directly.
        /// </summary>
        private static string _crcNotFound;

        private static SimpleImageHelper _simpleHelper;
        /// <summary>
        /// Created lazily on first use and then shared by all instances for CRCs, metafile
        /// detection, preview scaling and satellite tags.
        /// </summary>
        private static SimpleImageHelper SimpleHelper
        {
            get
            {
                if (_simpleHelper == null)
                {
                    _simpleHelper = new SimpleImageHelper(null, SimpleImageHelper.DefaultMaxDisplayFileSize);
                }
                return _simpleHelper;
            }
        }

        /// <summary>
        /// Metadata holder. Name, ids, extension, CRC, file paths, scaled and data dimensions, and
        /// the database flag all live here, not in this class.
        /// </summary>
        private SFImageBase _simpleImage;

        private bool _floating;
        /// <summary>
        /// Only copied into the Tag. No constructor here sets it.
        /// </summary>
        public bool Floating
        {
            get { return _floating; }
            set { _floating = value; }
        }

        private BitmapImage _bitmapImage;
        /// <summary>
        /// When there is no separate original, _imageBytesOriginal points to this same array.
        /// CRCInit, TryAddToDB and OverwriteExistingPictureInDB compare the two references to
        /// decide whether the original needs its own base64 or database write.
        /// </summary>
        private byte[] _imageBytesDisplay;
        private byte[] _imageBytesOriginal;
        /// <summary>
        /// The RawData value written by ToString. It can be real data, EmptyImageData, the
        /// not-found base64, or null (written as empty).
        /// </summary>
        private string _base64String;
        /// <summary>
        /// Position of the image in its source document. It is read from a tag and written back
        /// into the Tag.
        /// </summary>
        private int _numberInDocument;

        #region database callback functions
        /// <summary>
        /// Signatures of the database callbacks. The matching static fields below are invoked
        /// directly, so calling a method whose delegate was never set throws
        /// NullReferenceException.
        /// </summary>
        public delegate void GetPictureInfoDelegate(int id, out string name, out int categoryId, out string languageShort);

        public delegate byte[] GetOriginalPictureDataDelegate(int id, bool fallback = false);

        /// <summary>
        /// Used by GetImageFromDb. It returns a stream the bitmap can be decoded from, plus the
        /// display bytes, the original bytes, the unsupported flag, the data type (used as the
        /// extension) and the CRC.
        /// </summary>
        public delegate MemoryStream GetPictureDataCombinedDelegate(int id, out byte[] bytes, out byte[] originalBytes, out bool unsupported, out string datatype, out string crc32);

        public delegate int GetPictureIdByNameDelegate(string name, int categoryId, string langShort);

        public delegate bool UpdatePictureOriginalDataDelegate(int pictureId, byte[] data);
        public delegate bool UpdatePictureOriginalDataFromStreamDelegate(int pictureId, Stream dataStream);
        public delegate bool UpdatePicturePreviewDataDelegate(int pictureId, byte[] data);
        public delegate int UpdatePictureCRCDelegate(int pictureId, string crc32);
        public delegate bool UpdatePictureDataDelegate(int pictureId, byte[] data);
        public delegate bool UpdatePictureDataAndOriginalDelegate(int pictureId, byte[] data, byte[] originalData);
        public delegate bool UpdatePictureDataAndOriginalFromStreamDelegate(int pictureId, Stream dataStream, Stream originalDataStream);
        public delegate int UpdatePictureDimensionsDelegate(int pictureId, int width, int height);

        /// <summary>
        /// Creates a picture set and a picture together. It returns the set id and gives the
        /// picture id through the out parameter; InsertRecord treats a set id of 0 or less as
        /// failure.
        /// </summary>
        public delegate int AddPictureAndPictureSetDelegate(byte[] data, string datatype, string name, int categoryId, string crc32, string lang, bool unsupported, int width, int height, out int pictureId);
        public delegate int AddPictureAndPictureSetFromStreamDelegate(Stream dataStream, string datatype, string name, int categoryId, string crc32, string lang, bool unsupported, int width, int height, out int pictureId);
        /// <summary>
        /// Adds a picture without a set and returns its id. InsertRecord then links it to the
        /// current set with AddPictureToSetDelegate.
        /// </summary>
        public delegate int AddPictureDelegate(byte[] data, string datatype, string name, int categoryId, string crc32, bool unsupported, int width, int height);
        public delegate int AddPictureFromStreamDelegate(Stream dataStream, string datatype, string name, int categoryId, string crc32, bool unsupported, int width, int height);
        public delegate int AddPictureToSetDelegate(int pictureSetId, int pictureId, string langShort);

        /// <summary>
        /// Process-wide callback fields. The SFImageBase-typed ones are passed into the SFImageBase
        /// constructors; the others are called by this class itself.
        /// </summary>
        private static SFImageBase.GetPictureSetIdDelegate getPictureSetId;
        private static SFImageBase.GetPictureIdDelegate getPictureId;
        private static SFImageBase.GetPictureNameByPictureSetDelegate getPictureNameByPictureSet;
        private static SFImageBase.GetPictureNameDelegate getPictureName;
        private static SFImageBase.GetSharedPictureDirectoryDelegate getSharedPictureDirectory;
        private static SFImageBase.GetPictureFileCrc32Delegate getPictureFileCrc32;
        private static SFImageBase.RegisterPictureFileDelegate registerPictureFile;
        private static SFImageBase.GetPictureFormatDataDelegate getPictureFormatData;
        private static SFImageBase.GetOriginalPictureDataIntoStreamDelegate getOriginalPictureDataIntoStream;
        private static SFImageBase.GetPictureIdByCRCDelegate getPictureIdByCRC;
        private static SFImageBase.GetPictureSetIdByNameCatDelegate getPictureSetIdByNameCat;
        private static SFImageBase.GetPictureIdsByCRCDelegate getPictureIdsByCRC;

        /// <summary>
        /// Called only by GetSatelliteTag.
        /// </summary>
        private static SFImageBase.GetDatabaseIdDelegate getDatabaseId;

        private static GetOriginalPictureDataDelegate getOriginalPictureData;
        private static GetPictureIdByNameDelegate getPictureIdByName;
        private static GetPictureInfoDelegate getPictureInfo;
        private static GetPictureDataCombinedDelegate getPictureDataCombined;

        private static UpdatePictureOriginalDataDelegate updatePictureOriginalData;
        private static UpdatePictureOriginalDataFromStreamDelegate updatePictureOriginalDataFromStream;
        private static UpdatePicturePreviewDataDelegate updatePicturePreviewData;
        private static UpdatePictureCRCDelegate updatePictureCRC;
        private static UpdatePictureDataDelegate updatePictureData;
        private static UpdatePictureDataAndOriginalDelegate updatePictureDataAndOriginal;
        private static UpdatePictureDataAndOriginalFromStreamDelegate updatePictureDataAndOriginalFromStream;
        private static UpdatePictureDimensionsDelegate updatePictureDimensions;

        private static AddPictureAndPictureSetFromStreamDelegate addPictureAndPictureSetFromStream;
        private static AddPictureAndPictureSetDelegate addPictureAndPictureSet;
        private static AddPictureFromStreamDelegate addPictureFromStream;
        private static AddPictureDelegate addPicture;
        private static AddPictureToSetDelegate addPictureToSet;
        #endregion database callback functions
        /// <summary>
        /// Every parameter defaults to null and every field is overwritten. A later call that
        /// leaves out an argument therefore clears that callback instead of keeping the earlier
        /// one.
        /// </summary>
        public static void SetDatabaseDelegates(
                SFImageBase.GetPictureSetIdDelegate getPictureSetId = null,
                SFImageBase.GetPictureIdDelegate getPictureId = null,
                SFImageBase.GetPictureNameByPictureSetDelegate getPictureNameByPictureSet = null,
                 SFImageBase.GetPictureNameDelegate getPictureName = null,
                 SFImageBase.GetSharedPictureDirectoryDelegate getSharedPictureDirectory = null,
                   SFImageBase.GetPictureFileCrc32Delegate getPictureFileCrc32 = null,
                   SFImageBase.RegisterPictureFileDelegate registerPictureFile = null,
                   SFImageBase.GetPictureFormatDataDelegate getPictureFormatData = null,
                   SFImageBase.GetOriginalPictureDataIntoStreamDelegate getOriginalPictureDataIntoStream = null,
                   SFImageBase.GetPictureIdByCRCDelegate getPictureIdByCRC = null,
                   SFImageBase.GetPictureSetIdByNameCatDelegate getPictureSetIdByNameCat = null,
                   SFImageBase.GetPictureIdsByCRCDelegate getPictureIdsByCRC = null,
                   SimpleImageHelper.GetPreviewPictureDataDelegate getPreviewPictureData = null,
                       GetOriginalPictureDataDelegate getOriginalPictureData = null,
                       GetPictureIdByNameDelegate getPictureIdByName = null,
                       GetPictureInfoDelegate getPictureInfo = null,
                       GetPictureDataCombinedDelegate getPictureDataCombined = null,
                       UpdatePictureOriginalDataDelegate updatePictureOriginalData = null,
                       UpdatePictureOriginalDataFromStreamDelegate updatePictureOriginalDataFromStream = null,
                       UpdatePicturePreviewDataDelegate updatePicturePreviewData = null,
                       UpdatePictureCRCDelegate updatePictureCRC = null,
                       UpdatePictureDataDelegate updatePictureData = null,
                       UpdatePictureDataAndOriginalDelegate updatePictureDataAndOriginal = null,
                       UpdatePictureDataAndOriginalFromStreamDelegate updatePictureDataAndOriginalFromStream = null,
                       UpdatePictureDimensionsDelegate updatePictureDimensions = null,
                       AddPictureAndPictureSetFromStreamDelegate addPictureAndPictureSetFromStream = null,
                       AddPictureAndPictureSetDelegate addPictureAndPictureSet = null,
                       AddPictureFromStreamDelegate addPictureFromStream = null,
                       AddPictureDelegate addPicture = null,
                       AddPictureToSetDelegate addPictureToSet = null,
                       SFImageBase.GetDatabaseIdDelegate getDatabaseId = null)
        {
            SFImageInline.getPictureSetId = getPictureSetId;
            SFImageInline.getPictureId = getPictureId;
            SFImageInline.getPictureNameByPictureSet = getPictureNameByPictureSet;
            SFImageInline.getPictureName = getPictureName;
            SFImageInline.getSharedPictureDirectory = getSharedPictureDirectory;
            SFImageInline.getPictureFileCrc32 = getPictureFileCrc32;
            SFImageInline.registerPictureFile = registerPictureFile;
            SFImageInline.getPictureFormatData = getPictureFormatData;
            SFImageInline.getOriginalPictureDataIntoStream = getOriginalPictureDataIntoStream;
            SFImageInline.getPictureIdByCRC = getPictureIdByCRC;
            SFImageInline.getPictureSetIdByNameCat = getPictureSetIdByNameCat;
            SFImageInline.getPictureIdsByCRC = getPictureIdsByCRC;

            // The preview reader is stored on SFImageBase rather than here, and the static
            // GetPreview reads it from there.
            SFImageBase.getPreviewPictureData = getPreviewPictureData;
            SFImageInline.getOriginalPictureData = getOriginalPictureData;
            SFImageInline.getPictureIdByName = getPictureIdByName;
            SFImageInline.getPictureInfo = getPictureInfo;
            SFImageInline.getPictureDataCombined = getPictureDataCombined;
            SFImageInline.updatePictureOriginalData = updatePictureOriginalData;
            SFImageInline.updatePictureOriginalDataFromStream = updatePictureOriginalDataFromStream;
            SFImageInline.updatePicturePreviewData = updatePicturePreviewData;
            SFImageInline.updatePictureCRC = updatePictureCRC;
            SFImageInline.updatePictureData = updatePictureData;
            SFImageInline.updatePictureDataAndOriginal = updatePictureDataAndOriginal;
            SFImageInline.updatePictureDataAndOriginalFromStream = updatePictureDataAndOriginalFromStream;
            SFImageInline.updatePictureDimensions = updatePictureDimensions;
            SFImageInline.addPictureAndPictureSetFromStream = addPictureAndPictureSetFromStream;
            SFImageInline.addPictureAndPictureSet = addPictureAndPictureSet;
            SFImageInline.addPictureFromStream = addPictureFromStream;
            SFImageInline.addPicture = addPicture;
            SFImageInline.addPictureToSet = addPictureToSet;
            SFImageInline.getDatabaseId = getDatabaseId;
        }

        /// <summary>
        /// The delegates as the database commands give them, the preview reader among them.
        /// </summary>
        public static void SetDatabaseDelegates(IDatabaseCommands db)
        {
            // All arguments are positional, so their order has to match the parameter list of the
            // overload above exactly, one method group per delegate type.
            SetDatabaseDelegates(db.GetPictureSetId, db.GetPictureId, db.GetPictureNameByPictureSet, db.GetPictureName,
                db.GetSharedPictureDirectory, db.GetPictureFileCrc32, db.RegisterPictureFile, db.GetPictureFormatData,
                db.GetOriginalPictureDataIntoStream, db.GetPictureIdByCRC, db.GetPictureSetIdByNameCat, db.GetPictureIdsByCRC,
                db.GetPreviewPictureData, db.GetOriginalPictureData, db.GetPictureIdByName, db.GetPictureInfo,
                db.GetPictureDataCombined, db.UpdatePictureOriginalData, db.UpdatePictureOriginalDataFromStream,
                db.UpdatePicturePreviewData, db.UpdatePictureCRC, db.UpdatePictureData, db.UpdatePictureDataAndOriginal,
                db.UpdatePictureDataAndOriginalFromStream, db.UpdatePictureDimensions, db.AddPictureAndPictureSetFromStream,
                db.AddPictureAndPictureSet, db.AddPictureFromStream, db.AddPicture, db.AddPictureToSet, db.GetDatabaseId);
        }

        /// <summary>
        /// Wrapper that drops the unsupported flag. The delegate returns crc32 last, but this
        /// method exposes it first.
        /// </summary>
        public static void GetPictureFormatData(int pictureId, out string crc32, out int width, out int height, out string extension)
        {
            bool unsupported;
            getPictureFormatData(pictureId, out unsupported, out width, out height, out extension, out crc32);
        }

        /// <summary>
        /// Null for placeholders, file-based images, images built from a tag or XAML element, and
        /// database images that are unsupported or have no stream.
        /// </summary>
        public BitmapImage bitmapImage
        {
            get
            {
                return _bitmapImage;
            }
        }

        public byte[] ImageBytesDisplay
        {
            get
            {
                return _imageBytesDisplay;
            }
        }

        /// <summary>
        /// May be the same reference as ImageBytesDisplay; see the field notes above.
        /// </summary>
        public byte[] ImageBytesOriginal
        {
            get { return _imageBytesOriginal; }
        }

        public string Name
        {
            get { return _simpleImage.Name; }
            set { _simpleImage.Name = value; }
        }

        public string Extension
        {
            get { return _simpleImage.Extension; }
        }

        public int PictureSetId
        {
            get { return _simpleImage.PictureSetId; }
            set { _simpleImage.PictureSetId = value; }
        }

        public int PictureId
        {
            get { return _simpleImage.PictureId; }
            set { _simpleImage.PictureId = value; }
        }

        /// <summary>
        /// Setting this changes only the RawData output; the bytes and CRC stay as they were.
        /// </summary>
        public string Base64String
        {
            get { return _base64String; }
            set { _base64String = value; }
        }

        public string CRC32
        {
            get { return _simpleImage.CRC32; }
        }

        public bool ImageIsInDatabase
        {
            get { return _simpleImage.ImageIsInDatabase; }
        }

        /// <summary>
        /// A scaled size set by Scale wins over the data size. For example, data of 1200 wide
        /// scaled to 300 gives 300. With neither a scaled nor a data width, the result comes from
        /// DataWidth and may be -1.
        /// </summary>
        public int Width
        {
            get
            {
                if (_simpleImage.UseScaledDimensions)
                {
                    return _simpleImage.ScaledWidth;
                }
                return DataWidth;
            }
        }

        /// <summary>
        /// Order: stored data width, then the decoded bitmap's pixel width, then -1. ToString omits
        /// the attribute when the value is -1, and LimitImageDimensions does nothing.
        /// </summary>
        private int DataWidth
        {
            get
            {
                if (_simpleImage.UseDataDimensions)
                {
                    return _simpleImage.DataWidth;
                }
                else if (_bitmapImage != null)
                {
                    return _bitmapImage.PixelWidth;
                }
                return -1; // Not relevant if no image/data.
            }
        }

        /// <summary>
        /// Same precedence as Width: the scaled height, else DataHeight.
        /// </summary>
        public int Height
        {
            get
            {
                if (_simpleImage.UseScaledDimensions)
                {
                    return _simpleImage.ScaledHeight;
                }
                return DataHeight;
            }
        }

        /// <summary>
        /// Same fallback chain as DataWidth, with -1 when there is neither data nor a bitmap.
        /// </summary>
        private int DataHeight
        {
            get
            {
                if (_simpleImage.UseDataDimensions)
                {
                    return _simpleImage.DataHeight;
                }
                else if (_bitmapImage != null)
                {
                    return _bitmapImage.PixelHeight;
                }
                return -1; // Not relevant if no image/data.
            }
        }

        public bool Unsupported
        {
            get { return _simpleImage.Unsupported; }
        }

        private bool Metafile
        {
            get { return _simpleImage.Metafile; }
        }

        private string FilePathDisplay
        {
            get { return _simpleImage.FilePathDisplay; }
        }

        public string FilePathOriginal
        {
            get { return _simpleImage.FilePathOriginal; }
        }

        private string FilePathPreview
        {
            get { return _simpleImage.FilePathPreview; }
        }

        public bool IsFileBased
        {
            get { return _simpleImage.IsFileBased; }
        }

        private List<String> _commentIds;
        public List<string> CommentIds
        {
            get { return _commentIds; }
            set { _commentIds = value; }
        }

        public int NumberInDocument
        {
            get { return _numberInDocument; }
            set { _numberInDocument = value; }
        }

        public string LanguageShort
        {
            get { return _simpleImage.LanguageShort; }
        }

        /// <summary>
        /// A new SFImageInlineTag is built on every read. The CRC goes into a different slot
        /// depending on the image kind, so a reader of the tag can tell which kind it came from.
        /// </summary>
        public SFImageInlineTag Tag
        {
            get
            {
                bool unsupported = this.Unsupported;
                // An image that is both unsupported and a metafile gets its CRC in both slots.
                string CrcUnsupported = (this.Unsupported ? this.CRC32 : null);
                bool metafile = this.Metafile;
                string CrcMetafile = (this.Metafile ? this.CRC32 : null);
                string FilePathOriginal = this.FilePathOriginal;
                string FilePathDisplay = this.FilePathDisplay;
                string FilePathPreview = this.FilePathPreview;
                // Set only for file-based images that are neither metafiles nor unsupported.
                string TypeBasedCrc = ((this.IsFileBased && !this.Metafile && !this.Unsupported) ? this.CRC32 : null);
                // Raw data dimensions from _simpleImage, not the DataWidth property, so the bitmap
                // fallback and -1 are never written into the tag.
                int dataWidth = _simpleImage.DataWidth;
				int dataHeight = _simpleImage.DataHeight;
                List<string> commentIds = this.CommentIds;
                int numberInDocument = _numberInDocument;

                return new SFImageInlineTag(this.Name, this.PictureSetId, this.Floating, unsupported, CrcUnsupported, metafile, CrcMetafile, FilePathOriginal, FilePathDisplay, FilePathPreview, TypeBasedCrc, dataWidth, dataHeight, commentIds, numberInDocument);
            }
        }

        public string XamlExtension
        {
            get
            {
                // We do this because the consuming viewer doesn't understand/can't handle WMFs.
                // When the time comes and the viewer can understand the metafile types, the 
                // metafiles that are created when asking for XAML should be given out as
                // either WMF or EMF and not converted (lossy) to PNG.
                if (Metafile && Extension == "wmf")
                {
                    return "png";
                }
                else
                {
                    // Only a lowercase "wmf" metafile is renamed. "emf" and any other case, such
                    // as "WMF", pass through unchanged.
                    return Extension;
                }
            }
        }

        // This function will return the a BitmapImage object with the preview picture (if there is one)
        public BitmapImage GetFileBasedPreviewImage()
        {
            if (string.IsNullOrEmpty(FilePathPreview) ||
                !File.Exists(FilePathPreview))
            {
                // There is no preview picture (or, it doesn't exist)
                return null;
            }
            else
            {
                // Load the preview picture.
                BitmapImage previewPicture = new BitmapImage();

                FileStream reader = File.OpenRead(FilePathPreview);

                previewPicture.BeginInit();
                // OnLoad decodes the whole file during EndInit. That is what allows the stream to
                // be closed on the next lines while the image stays usable.
                previewPicture.CacheOption = BitmapCacheOption.OnLoad;
                previewPicture.StreamSource = reader;
                previewPicture.EndInit();

                reader.Close();
                reader.Dispose();

                return previewPicture;
            }
        }

        /// <summary>
        /// Loads a stored picture. If either id is not positive, or the load fails, the instance
        /// falls back to the not-found image. The CRC comes from the database and is not
        /// recomputed.
        /// </summary>
        public SFImageInline(int pictureId, int pictureSetId)
        {
            _simpleImage = new SFImageBase(pictureId, pictureSetId, getPictureSetId, getPictureId, getPictureNameByPictureSet);

            // Because of short-circuit evaluation, GetImageFromDb runs only when both ids are
            // positive. It reports success whenever PictureId is positive, even if no stream came
            // back.
            if ((this.PictureId > 0) && (this.PictureSetId > 0) && GetImageFromDb())
            {
                Base64Init();
            }
            else
            {
                ImageNotFound();
            }
        }

        /// <summary>
        /// Defaults to the file-based variant.
        /// </summary>
        public SFImageInline(int pictureSetId, string outputLanguageShort)
            : this(pictureSetId, outputLanguageShort, true)
        {

        }

        /// <summary>
        /// Only the metadata is set up here; no bytes are loaded. _base64String stays null, so
        /// ToString writes an empty RawData value.
        /// </summary>
        public SFImageInline(int pictureSetId, string outputLanguageShort, bool fileBased)
        {
            if (fileBased)
            {
                _simpleImage = new SFImageBase(pictureSetId, outputLanguageShort, getSharedPictureDirectory, getPictureFileCrc32, registerPictureFile, getPictureNameByPictureSet, getPictureId, getPictureFormatData, getOriginalPictureDataIntoStream);
            }
            else
            {
                _simpleImage = new SFImageBase(pictureSetId, outputLanguageShort, getPictureNameByPictureSet, getPictureId, getPictureFormatData, getOriginalPictureDataIntoStream);
            }
        }

        /// <summary>
        /// Placeholder of a given size with no bytes or bitmap, used by ToPlaceholderImage. Its
        /// RawData is EmptyImageData, and its Width and Height come from the scaled size.
        /// </summary>
        public SFImageInline(int pictureSetId, int width, int height, bool ISPLACEHOLDER = true)
        {
            _simpleImage = new SFImageBase(pictureSetId, width, height, true);

            _base64String = EmptyImageData;
        }

        /// <summary>
        /// In-memory image with no separate original and metafile set to false.
        /// </summary>
        public SFImageInline(BitmapImage image, byte[] imageBytes, bool unsupported, string extension)
            : this(image, imageBytes, null, unsupported, false, extension)
        {
        }

        /// <summary>
        /// Without a separate original, both fields point to the display array, so the later
        /// reference checks see one image. AdditionalInit then fills in the base64, the CRC and the
        /// database match.
        /// </summary>
        public SFImageInline(BitmapImage image, byte[] imageBytes, byte[] imageBytesOriginal, bool unsupported, bool metafile, string extension)
        {
            // The last argument tells SFImageBase whether a separate original exists.
            _simpleImage = new SFImageBase(unsupported, metafile, extension, (imageBytesOriginal != null));

            _bitmapImage = image;
            _imageBytesDisplay = imageBytes;
            if (imageBytesOriginal != null)
            {
                _imageBytesOriginal = imageBytesOriginal;
            }
            else
            {
                _imageBytesOriginal = _imageBytesDisplay;
            }
            AdditionalInit();
        }

        /// <summary>
        /// The content stays on disk. The CRC is taken from the caller rather than computed, and
        /// RawData is the placeholder value.
        /// </summary>
        public SFImageInline(string filePath, string convertedFilePath, string filePathPreview, string extension, string crc32, int pictureId, bool metafile, bool unsupported, int width, int height, int numberInDocument = 0)
        {
            _simpleImage = new SFImageBase(filePath, convertedFilePath, filePathPreview, extension, crc32, pictureId, metafile, unsupported, width, height, getPictureSetId, getPictureFormatData);
            _base64String = EmptyImageData;
            _numberInDocument = numberInDocument;
        }

        /// <summary>
        /// The double sizes are cast to int by truncation, so 120.9 becomes 120. The CRC is null,
        /// and no bitmap or database lookup is made.
        /// </summary>
        public SFImageInline(string tagString, string extension, double width, double height, bool DONOTLOAD = true)
        {
            // Separate the tag into its usable components.
            SFImageInlineTag tag = new SFImageInlineTag(tagString);

            // Set up the image with the extension from the parent xaml inline.
            _simpleImage = new SFImageBase(tag.ImageName, tag.PictureSetId, (int)width, (int)height, extension, null, false, false);

            // Copy of the shared static array (see EmptyImageBytes).
            _imageBytesDisplay = new List<byte>(EmptyImageBytes).ToArray();

            // Copy any comment ids into this image object.
            CommentIds = tag.CommentIds;
        }

        //used when converting from STREAMIN format
        public SFImageInline(string tagString, string extension, string langshort, double width, double height, BitmapImage imageSource, string rawData)
        {
            // Assigned first so the early return for file-based tags still keeps the bitmap.
            _bitmapImage = imageSource;

            SFImageInlineTag tag = null;

            if (!string.IsNullOrEmpty(tagString))
            {
                tag = new SFImageInlineTag(tagString);

                // Set this image's number in document (for use with images in the Original Document Images viewer)
                _numberInDocument = tag.NumberInDocument;

                // Set comment ids
                CommentIds = tag.CommentIds;
                
                // File-based tags ignore rawData entirely. The size given here becomes the scaled
                // size, and the database check at the end is skipped.
                if(tag.FileBased)
                {
                    _simpleImage = new SFImageBase(tag.FilePathOriginal, tag.FilePathDisplay, tag.FilePathPreview, extension, tag.TypeBasedCrc, -1, tag.Metafile, tag.Unsupported, tag.DataWidth, tag.DataHeight, getPictureSetId, getPictureFormatData, getPictureIdByCRC);
                    _simpleImage.Scale((int)width, (int)height);
                    _simpleImage.SwitchToDBExtension();
                    _simpleImage.Name = tag.ImageName;
                    return;
                }
            }

            // Needs rawData to be valid base64: null throws ArgumentNullException, and malformed
            // text throws FormatException.
            _imageBytesDisplay = Convert.FromBase64String(rawData);
            _base64String = rawData;

            string crc;

            if (tag == null)
            {
                // Without a tag there is no name, the set id is -1, and the CRC is taken over the
                // rawData text.
                _simpleImage = new SFImageBase(null, -1, (int)width, (int)height, extension, SimpleHelper.CRC32OfString(_base64String), false, false);
            }
            else
            {
                // A CRC stored in the tag comes first: CrcUnsupported, then CrcMetafile. Only
                // without one is it computed from rawData. The Tag getter fills these slots from
                // CRC32, so the value read back is the one written.
                if (tag.Unsupported && !(string.IsNullOrEmpty(tag.CrcUnsupported)))
                {
                    crc = tag.CrcUnsupported;
                }
                else if (tag.Metafile && !(string.IsNullOrEmpty(tag.CrcMetafile)))
                {
                    crc = tag.CrcMetafile;
                }
                else
                {
                    crc = SimpleHelper.CRC32OfString(_base64String);
                }

                _simpleImage = new SFImageBase(tag.ImageName, tag.PictureSetId, (int)width, (int)height, extension, crc, tag.Unsupported, tag.Metafile);
                _simpleImage.SwitchToDBExtension();

                // Resolves the picture id for this language. When one is found, the original bytes
                // come from the database and are a different array from the display bytes.
                _simpleImage.PictureIdInit(langshort, getPictureId);
                if (_simpleImage.PictureId > 0)
                {
                    _imageBytesOriginal = getOriginalPictureData(_simpleImage.PictureId, false);
                }
            }

            // When the original came from the database and the tag carried neither stored CRC, the
            // CRC is recomputed over the original bytes. This replaces the one taken from rawData.
            if ((_imageBytesOriginal != null)
                    && (tag != null)
                    && (tag.CrcMetafile == null)
                    && (tag.CrcUnsupported == null))
            {
                CRCInit();
            }            
            else
            {
                if (ImageBytesOriginal == null)
                {
                    // Otherwise the original points to the display array, so the two are treated
                    // as one image.
                    _imageBytesOriginal = _imageBytesDisplay;
                }
            }

            if (!_simpleImage.ImageIsInDatabase)
            {
                TestIfImagePresentInDb();
            }
        }

        /// <summary>
        /// Builds a placeholder-like image from a XAML element. Only Tag, Width and Height are
        /// read.
        /// </summary>
        public SFImageInline(XmlElement inlineElement)
        {
            XmlOrigin = inlineElement;

            SFImageInlineTag tag = new SFImageInlineTag(inlineElement.GetAttribute("Tag"));

            int width = -1, height = -1;
            string temp;

            // GetAttribute returns an empty string, not null, for a missing attribute. TryParse
            // then fails and sets the value to 0, which overrides the -1 default; "12.5" also
            // gives 0.
            if ((temp = inlineElement.GetAttribute("Width")) != null)
            {
                Int32.TryParse(temp, out width);
            }
            if ((temp = inlineElement.GetAttribute("Height")) != null)
            {
                Int32.TryParse(temp, out height);
            }
            
            // Same kind of SFImageBase as the size-only placeholder constructor.
            _simpleImage = new SFImageBase(tag.PictureSetId, width, height, true);
            _base64String = EmptyImageData;

            CommentIds = tag.CommentIds;
        }

        /// <summary>
        /// Changes only the scaled size that Width and Height report. DataWidth and DataHeight are
        /// unchanged.
        /// </summary>
        public void Scale(int newWidth, int newHeight)
        {
            _simpleImage.Scale(newWidth, newHeight);
        }

        #region Additional init for process based images

        private void AdditionalInit()
        {
            AdditionalInit(true);
        }

        /// <summary>
        /// Base64Init must run before CRCInit, because CRCInit reuses _base64String when the
        /// display and original arrays are the same. TestIfImagePresentInDb in turn needs the CRC.
        /// </summary>
        private void AdditionalInit(bool checkIfIsPresent)
        {
            Base64Init();
            CRCInit();

            if (checkIfIsPresent)
            {
                TestIfImagePresentInDb();
            }
        }

        /// <summary>
        /// Null display bytes give an empty string, not EmptyImageData.
        /// </summary>
        private void Base64Init()
        {
            if (_imageBytesDisplay != null)
            {
                _base64String = Convert.ToBase64String(_imageBytesDisplay);
            }
            else
            {
                _base64String = String.Empty;
            }
        }

        /// <summary>
        /// The CRC is computed over the base64 text of the original, not over the raw bytes. If
        /// both arrays are null they count as the same, and the empty base64 is used.
        /// </summary>
        private void CRCInit()
        {
            string crcString;
            if (_imageBytesDisplay == _imageBytesOriginal)
            {
                // Don't need to convert to a new base64 string if the arrays are the same.
                // crcString is what will be written to the database table.
                crcString = _base64String;
            }
            else
            {
                // Reached only when the references differ. A null original with non-null display
                // bytes makes Convert throw ArgumentNullException.
                crcString = Convert.ToBase64String(_imageBytesOriginal);
            }

            _simpleImage.CRC32 = SimpleHelper.CRC32OfString(crcString);

            crcString = "";
        }

        /// <summary>
        /// Only the field is replaced. The CRC and base64 are left as they were, and unless the
        /// same array is passed, the display and original now differ by reference, which changes
        /// the write paths in TryAddToDB and OverwriteExistingPictureInDB.
        /// </summary>
        public void OverwriteImageBytesOriginal(byte[] newByteArray)
        {
            _imageBytesOriginal = newByteArray;
        }
        #endregion

        /// <summary>
        /// Returns true only after a new insert. It returns false with error=false when the name is
        /// taken, when the CRC matches an existing picture, or when a file-based image has no
        /// primary file. It returns false with error=true when the insert fails.
        /// </summary>
        public bool TryAddToDB(string languageShort, int categoryId, out int existingPictureId,
                out string existingName, out int existingCategoryId, out string existingLanguage, out bool error)
        {
            // Checks the name first, in the given category and language, before the content match.
            existingPictureId = getPictureIdByName(this.Name, categoryId, languageShort);

            if (existingPictureId > 0) //this is not a case that should occur since we check for existence pre-conversion, should probably just overwrite...
            {
                existingName = null;
                existingCategoryId = -1;
                existingLanguage = null;
                error = false;
                return false; //leave and rename to something unused!
            }
            else if (existsInDB(out existingPictureId, out existingName, out existingCategoryId, out existingLanguage))
            {
                getPictureInfo(existingPictureId, out existingName, out existingCategoryId, out existingLanguage);
                error = false;
                return false; // notice exists, later code will assign the new output to that existing one.
            }
            else
            {
                existingName = null;

                // Lets SFImageBase look up a picture set by name and category. InsertRecord then
                // branches on whether PictureSetId is still negative.
                _simpleImage.PictureIdInit(categoryId, getPictureSetIdByNameCat);

                if (IsFileBased && File.Exists(_simpleImage.PrimaryPath))
                {
                    using (var dataStream = new FileStream(_simpleImage.PrimaryPath, FileMode.Open))
                    {
                        if (!InsertRecord(languageShort, categoryId, dataStream))
                        {
                            existingName = null;
                            existingLanguage = null;
                            existingCategoryId = -1;

                            error = true;
                            return false;
                        }
                    }
                }
                else if (!IsFileBased)
                {
                    if (!InsertRecord(languageShort, categoryId))
                    {
                        existingName = null;
                        existingLanguage = null;
                        existingCategoryId = -1;

                        error = true;
                        return false;
                    }
                }
                else/* IsFileBased and source docx does not support file-based images*/
                {
                    existingName = null;
                    existingLanguage = null;
                    existingCategoryId = -1;

                    error = false;
                    return false;
                }

                // Original data is stored separately from the file at the original path, or, in
                // memory, only when the original array differs from the display array.
                if (IsFileBased && _simpleImage.UseOriginalPath)
                {
                    using (var dataStream = new FileStream(FilePathOriginal, FileMode.Open, FileAccess.Read))
                    {
                        updatePictureOriginalDataFromStream(PictureId, dataStream);
                    }
                }
                else if (!IsFileBased && _imageBytesOriginal != _imageBytesDisplay)
                {
                    updatePictureOriginalData(PictureId, _imageBytesOriginal);
                }

                // The preview comes from the preview file for file-based images. For in-memory
                // images it is a scaled-down copy of the bitmap from GetPreviewImageBytes.
                if (IsFileBased && !String.IsNullOrEmpty(FilePathPreview))
                {
                    using (var dataStream = new FileStream(FilePathPreview, FileMode.Open))
                    {
                        byte[] previewImageData = new byte[dataStream.Length];

                        dataStream.Read(previewImageData, 0, previewImageData.Length);
                        updatePicturePreviewData(PictureId, previewImageData);
                    }
                }
                else if (!IsFileBased)
                {
                    updatePicturePreviewData(PictureId, GetPreviewImageBytes());
                }

                // Marks the image as stored so the database check is skipped from now on, and
                // records the language it was stored under.
                _simpleImage.ImageIsInDatabase = true;
                _simpleImage.LanguageShort = languageShort;

                existingName = null;
                existingCategoryId = -1;
                existingLanguage = null;
                error = false;
                return true;
            }
        }

        /// <summary>
        /// Overload that only reports whether the content matches a stored picture; the out values
        /// are thrown away.
        /// </summary>
        public bool existsInDB(int existingPictureId)
        {
            string existingName = null;
            int existingCategoryId = -1;
            string existingLanguage = null;
            return existsInDB(out existingPictureId, out existingName, out existingCategoryId, out existingLanguage);
        }

        /// <summary>
        /// The match uses the CRC alone, and any positive id counts as a match. Without one, the
        /// outputs are reset to null or -1.
        /// </summary>
        public bool existsInDB(out int existingPictureId, out string existingName, out int existingImageCategoryId, out string existingLanguage)
        {
            existingPictureId = getPictureIdByCRC(_simpleImage.CRC32);
            if (existingPictureId > 0)
            {
                getPictureInfo(existingPictureId, out existingName, out existingImageCategoryId, out existingLanguage);
                return true;
            }
            existingName = null;
            existingImageCategoryId = -1;
            existingLanguage = null;
            return false;
        }

        /// <summary>
        /// Inserts a new record into the database, depending on whether or not a PS already exists.
        /// </summary>
        /// <param name="languageShort">The two-letter language code.</param>
        /// <param name="categoryId">The number representing the category in the database.</param>
        /// <param name="fileStream">If fileStream is set to non-null, image will be read from the stream.</param>
        private bool InsertRecord(string languageShort, int categoryId, FileStream fileStream = null)
        {
            if (_simpleImage.PictureSetId < 0)
            {
                int pictureId;

                if (fileStream == null)
                {
                    _simpleImage.PictureSetId = addPictureAndPictureSet(
                                            _imageBytesDisplay,
                                            Extension,
                                            Name.ToLower(),
                                            categoryId,
                                            _simpleImage.CRC32,
                                            languageShort,
                                            _simpleImage.Unsupported,
                                            DataWidth,
                                             DataHeight,
                                             out pictureId
                                        );

                    if (!(_simpleImage.PictureSetId > 0))
                    {
                        return false;
                    }
                }
                else
                {
                    _simpleImage.PictureSetId = addPictureAndPictureSetFromStream(
                                            fileStream,
                                            Extension,
                                            Name.ToLower(),
                                            categoryId,
                                            _simpleImage.CRC32,
                                            languageShort,
                                            _simpleImage.Unsupported,
                                            DataWidth,
                                            DataHeight,
                                            out pictureId
                                        );

                    if (!(_simpleImage.PictureSetId > 0))
                    {
                        return false;
                    }
                }

                // The picture id is taken only after the set insert succeeded.
                _simpleImage.PictureId = pictureId;
            }
            else
            {
                if (fileStream == null)
                {
                    _simpleImage.PictureId = addPicture(
                                            _imageBytesDisplay,
                                            Extension,
                                            Name.ToLower(),
                                            categoryId,
                                            _simpleImage.CRC32,
                                            _simpleImage.Unsupported,
                                            DataWidth,
                                             DataHeight
                                        );

                    if (!(_simpleImage.PictureId > 0))
                    {
                        return false;
                    }
                }
                else
                {
                    _simpleImage.PictureId = addPictureFromStream(
                                            fileStream,
                                            Extension,
                                            Name.ToLower(),
                                            categoryId,
                                            _simpleImage.CRC32,
                                            _simpleImage.Unsupported,
                                            DataWidth,
                                            DataHeight
                                        );

                    if (!(_simpleImage.PictureId > 0))
                    {
                        return false;
                    }
                }

                addPictureToSet(_simpleImage.PictureSetId, _simpleImage.PictureId, languageShort);
            }
            return true;
        }

        /// <summary>
        /// True when a set with this name already exists in the category, whatever its language.
        /// </summary>
        public bool isImageExistingInOtherLanguage(int categoryId, string curName)
        {
            int codId = getPictureSetIdByNameCat(curName, categoryId);

            return codId > 0;
        }

        /// <summary>
        /// Rewrites an existing picture in place. The bytes come from memory if either array is
        /// set, otherwise from SFImageBase. This instance adopts the picture's set, then the CRC,
        /// data, preview and dimensions are written in turn.
        /// </summary>
        public void OverwriteExistingPictureInDB(int existingPictureId)
        {
            byte[] bytes, bytesOriginal, previewBytes;

            if ((_imageBytesOriginal != null) || (_imageBytesDisplay != null))
            {
                bytes = _imageBytesDisplay;
                bytesOriginal = _imageBytesOriginal;

                // Change the preview image based on what we have now.
                previewBytes = GetPreviewImageBytes();
            }
            else
            {
                // We can call into the class for this even though the image is new (since we have ImageIsInDb).

                _simpleImage.GetBytes(out bytes, out bytesOriginal, out previewBytes);
            }

            // From here on, this image points to the set of the picture it overwrote.
            _simpleImage.PictureSetId = getPictureSetId(existingPictureId);

            updatePictureCRC(existingPictureId, _simpleImage.CRC32);

            // A reference comparison: the same array means there is no separate original to store.
            if (bytesOriginal == bytes)
            {
                updatePictureData(existingPictureId, bytes);
            }
            else
            {
                updatePictureDataAndOriginal(existingPictureId, bytes, bytesOriginal);
            }

            updatePicturePreviewData(existingPictureId, previewBytes);
            updatePictureDimensions(existingPictureId, DataWidth, DataHeight);
        }

        /// <summary>
        /// The out arguments write straight into the byte fields. The bitmap is decoded only for
        /// supported data with a stream; the metafile flag is set only when a separate original
        /// came back, and otherwise the original points to the display bytes.
        /// </summary>
        private bool GetImageFromDb()
        {
            if (PictureId > 0)
            {
                bool unsupported;
                string datatype, crc32;
                MemoryStream image = getPictureDataCombined(PictureId, out _imageBytesDisplay, out _imageBytesOriginal, out unsupported, out datatype, out crc32);

                _simpleImage.Unsupported = unsupported;
                _simpleImage.Extension = datatype;
                _simpleImage.CRC32 = crc32;

                if (!unsupported && image != null)
                {
                    _bitmapImage = new BitmapImage();
                    _bitmapImage.BeginInit();
                    _bitmapImage.StreamSource = image;
                    // The cache option may be set after StreamSource because it only needs to be
                    // in place before EndInit.
                    _bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    _bitmapImage.EndInit();
                }

                if (_imageBytesOriginal == null)
                {
                    _imageBytesOriginal = this.ImageBytesDisplay;
                }
                else
                {
                    _simpleImage.Metafile = SimpleHelper.IsMetafile(datatype);
                }
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Placeholders and the not-found image are never looked up by CRC. They count as stored
        /// exactly when their set id is positive; any other image is resolved through SFImageBase
        /// by its CRC.
        /// </summary>
        private void TestIfImagePresentInDb()
        {
            {
                InitNotFoundData();

                // Is image a duplicate of another image already known to us from the db? 
                if ((!_simpleImage.Unsupported && _base64String == EmptyImageData)
                    || (_simpleImage.CRC32 == _crcNotFound))
                {
                    _simpleImage.ImageIsInDatabase = _simpleImage.PictureSetId > 0; // evaluates to true/false
                }
                else _simpleImage.PictureIdInit(getPictureIdsByCRC, getPictureName);
            }
        }

        /// <summary>
        /// The preview is scaled from the decoded bitmap to at most 800 by 420.
        /// </summary>
        private byte[] GetPreviewImageBytes()
        {
            return SimpleHelper.GetSmallerImage(_bitmapImage, 800, 420);
        }

        /// <summary>
        /// ToArray copies the whole buffer whatever the stream's position.
        /// </summary>
        private static string ImageToBase64String(MemoryStream stream)
        {
            byte[] bytes = stream.ToArray();
            string base64String = Convert.ToBase64String(bytes);
            return base64String;
        }

        /// <summary>
        /// Unsupported images write EmptyImageData instead of their data. The Tag is written only
        /// when there is a positive set id or a name, and is HTML-encoded so it fits inside the
        /// attribute. Sizes of 0 or less are left out.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("<t:ImageInline Extension=\"{0}\"", XamlExtension);

            if (!Unsupported)
            {
                builder.AppendFormat(" RawData=\"{0}\"", _base64String);
            }
            else
            {
                builder.AppendFormat(" RawData=\"{0}\"", EmptyImageData);
            }

            if (PictureSetId > 0 || !string.IsNullOrEmpty(Name))
            {
                // This changes the image's state: a named image with set id 0 gets -1 before the
                // Tag is built. For example, Name "logo" with set 0 produces a tag carrying -1.
                if (PictureSetId == 0)
                {
                    _simpleImage.PictureSetId = -1;
                }
                builder.AppendFormat(" Tag=\"{0}\"", HttpUtility.HtmlEncode(Tag.ToString()));
            }

            int width = Width;
            int height = Height;

            if (width > 0)
            {
                builder.AppendFormat(" Width=\"{0}\"", width);
            }
            if (height > 0)
            {
                builder.AppendFormat(" Height=\"{0}\"", height);
            }

            builder.Append("/>");
            return builder.ToString();
        }

        #region Handle metadata/visible/not not found data
        /// <summary>
        /// Runs its body once per process. The base64 and CRC are derived the same way as in
        /// Base64Init and CRCInit, so TestIfImagePresentInDb can compare them directly.
        /// </summary>
        private static void InitNotFoundData()
        {
            if (_bitmapImageByteArrayNotFound == null)
            {
                Stream stream = SFImageBase.NotFoundImage.StreamSource;
                // The stream is shared, and earlier reads may have left it at the end, so it is
                // rewound before reading.
                stream.Seek(0, SeekOrigin.Begin);

                _bitmapImageByteArrayNotFound = new byte[stream.Length];
                stream.Read(_bitmapImageByteArrayNotFound, 0, _bitmapImageByteArrayNotFound.Length);
                _base64StringNotFound = Convert.ToBase64String(_bitmapImageByteArrayNotFound);
                _crcNotFound = SimpleHelper.CRC32OfString(_base64StringNotFound);
            }
        }

        //If no picture, set ImageNotFound as the source for this XAML Image element.
        private void ImageNotFound()
        {
            // Display and original share the static cached array and are the same reference, so
            // the CRC and write paths treat them as one image.
            InitNotFoundData();

            // Use a new SimpleImageHelper here since the object can be shared. If we use a shared
            // object, a race condition may occur.
            SimpleImageHelper simpleHelper = new SimpleImageHelper(null, SimpleImageHelper.DefaultMaxDisplayFileSize);

            _bitmapImage = simpleHelper.CopyImage(SFImageBase.NotFoundImage);
            _imageBytesDisplay = _bitmapImageByteArrayNotFound;
            _imageBytesOriginal = _imageBytesDisplay;

            _base64String = _base64StringNotFound;

            _simpleImage.ImageNotFound();
        }
        #endregion

        //DO NOT OVERUSE OR ALLOW TO BE CALLED ACCIDENTALLY
        public void Whipe()
        {
            _base64String = String.Empty;

            _imageBytesDisplay = new byte[0];
            _imageBytesOriginal = new byte[0];

            if (this._bitmapImage != null)
            {
                if (bitmapImage.StreamSource != null)
                {
                    _bitmapImage.StreamSource.Close();
                }
            }

            this._bitmapImage = null;
        }

        public SFSpan ToSpan()
        {
            return new SFSpan()
            {
                Text = "###img###",
                PictureSetId = PictureSetId,
                PictureWidth = Width,
                PictureHeight = Height,
                CommentIds = CommentIds
            };
        }

        //Returns a copy of this image, just this image as a white space of the same definitions.
        public SFImageInline ToPlaceholderImage()
        {
            // The comment id list is shared by reference with this image, not copied.
            return new SFImageInline(this.PictureSetId, this.Width, this.Height)
            {
                CommentIds = this.CommentIds
            };
        }

        /// <summary>
        /// The caller owns the returned stream. CopyTo leaves it positioned at the end, so it has
        /// to be rewound before reading.
        /// </summary>
        public static MemoryStream ImageNotFoundStream()
        {
            MemoryStream stream = new MemoryStream();

            // Rewinds the shared source stream so the copy starts at the beginning.
            SFImageBase.NotFoundImage.StreamSource.Position = 0;
            SFImageBase.NotFoundImage.StreamSource.CopyTo(stream);

            return stream;
        }

        public static BitmapImage GetPreview(int pictureId)
        {
            return SFImageBase.GetPreview(pictureId);
        }

        /// <summary>
        /// Passes the installed delegate through to SFImageBase.
        /// </summary>
        public static string GetSharedPictureDirectory()
        {
            return SFImageBase.GetSharedPictureDirectory(getSharedPictureDirectory);
        }
        public void TEST_ImageInvert()
        {
            // Building the Bitmap throws ArgumentException if the original bytes are not a
            // decodable image; the object itself is not used further.
            using (var s = new MemoryStream(_imageBytesOriginal))
            {
                var bmp = new Bitmap(s);
            }


            // Display and original become the same reference, so CRCInit computes the CRC over the
            // new base64.
            _imageBytesDisplay = _imageBytesOriginal;

            Base64Init();
            CRCInit();
        }

        public string GetSatelliteTag()
        {
            // Combines the database id, the set id and the picture id into the satellite tag
            // format.
            return SimpleHelper.FormatSatelliteImageTag(getDatabaseId(false), PictureSetId, PictureId);
        }

        public void Freeze()
        {
            if (_bitmapImage != null)
            {
                // Freezing makes the bitmap read-only, which lets WPF use it from threads other
                // than the one that created it.
                _bitmapImage.Freeze();
            }
        }

        /// <summary>
        /// Resize the picture if it has exceeded our limitation.
        /// </summary>
        public void LimitImageDimensions()
        {
            // Uses the data size, so an earlier Scale does not count. For example, 1200x800 gives
            // a ratio of 0.667 and becomes 600x400; 800x1200 gives 1.5 and becomes 400x600. A
            // square image such as 900x900 takes the height branch and becomes 600x600.
            if (DataWidth > 0 && DataHeight > 0 && (DataWidth > limitedImageDimension || DataHeight > limitedImageDimension))
            {
                // Picture height exceeds our limitation. Get height percentage to keep aspect ratio.
                double resizePercentage = ((double)DataHeight / (double)DataWidth);
                int newWidth = DataWidth > DataHeight ? limitedImageDimension : (int)(limitedImageDimension / resizePercentage);
                int newHeight = DataWidth > DataHeight ? (int)(limitedImageDimension * resizePercentage) : limitedImageDimension;

                Scale(newWidth, newHeight);
            }
        }

        public void LoadImageIntoStream(Stream streamOut)
        {
            // Writes the image content into the caller's stream through SFImageBase.
            _simpleImage.LoadImageIntoStream(streamOut);
        }

        public string GetOutputFileName(bool packagingSafe = false)
        {
            return _simpleImage.GetOutputFileName(packagingSafe);
        }
    }
}
