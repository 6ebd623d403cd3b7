/*
 * Describes one picture for the application: its identity (set id, picture id, name, language,
 * CRC), its format (extension, unsupported and metafile flags, data and scaled sizes) and up to
 * three file paths. Constructors fill it from network data, as a sized placeholder, from the
 * database through passed-in delegates, or from files on disk. The database constructors look up
 * the picture id for a language and fall back to "uni". In verify mode the instance builds an
 * output file name, compares the CRC recorded for that name with the picture's CRC and registers
 * the name on a mismatch, then writes the picture data or the not-found bitmap into the shared
 * directory unless the file is current. Static members lazily create a shared image helper and
 * not-found bitmap, and hold a preview delegate that callers assign before GetPreview.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;


namespace SingleFeeder
{
    /// <summary>
    /// This class encapsulates the properties which should reflect an image
    /// for usage in the SingleFeeder application. 
    /// The primary path is determined by the value of the unsupported property.
    /// </summary>
    public class SFImageBase
    {
        #region DELEGATES

        /// <summary>
        /// Returns the picture id of a set in a language short code; callers here treat any result
        /// of zero or below as "no picture" and retry with "uni".
        /// </summary>
        public delegate int GetPictureIdDelegate(int pictureId, string shortLang);

        public delegate int GetPictureIdByCRCDelegate(string crc);

        public delegate int GetPictureSetIdDelegate(int pictureId);

        /// <summary>
        /// Both out values go straight into the instance fields in the CRC-based PictureIdInit, so
        /// a failed lookup overwrites any earlier ids.
        /// </summary>
        public delegate void GetPictureIdsByCRCDelegate(string crc, out int pictureSetId, out int pictureId);

        /// <summary>
        /// Writes a picture's original data into the given stream; LoadImageIntoStream always
        /// passes true for the fallback flag.
        /// </summary>
        public delegate void GetOriginalPictureDataIntoStreamDelegate(int id, bool fallback, Stream stream);

        public delegate int GetPictureSetIdByNameCatDelegate(string name, int categoryId);

        public delegate string GetSharedPictureDirectoryDelegate();

        public delegate Guid GetDatabaseIdDelegate(bool queryAnyway = false);

        /// <summary>
        /// The constructors pass their own fields as the out arguments, so one call overwrites the
        /// unsupported flag, data dimensions and extension together.
        /// </summary>
        public delegate bool GetPictureFormatDataDelegate(int pictureId, out bool unsupported, out int width, out int height, out string extension, out string crc32);

        public delegate string GetPictureFileCrc32Delegate(string fileName);

        public delegate bool RegisterPictureFileDelegate(string fileName, string crc32);

        public delegate string GetPictureNameByPictureSetDelegate(int pictureSetId);

        public delegate string GetPictureNameDelegate(int id);

        #endregion // DELEGATES

        #region CONSTANTS

        #region RESOLUTION

        public const int maxPreviewWidth = 800;
        public const int maxPreviewHeight = 420;

        #endregion // RESOLUTION

        #region SUPPORTED FILE EXTENSIONS (ONLY FOR IMAGE HELPERS)

        public const string extensionJPEG = "jpeg";
        public const string extensionWMF = "wmf";
        public const string extensionEMF = "emf";
        public const string extensionPNG = "png";
        public const string extensionGIF = "gif";
        public const string extensionBMP = "bmp";
        public const string extensionTIF = "tif";

        #endregion // SUPPORTED FILE EXTENSIONS (ONLY FOR IMAGE HELPERS)

        #region UNSUPPORTED FILE EXTENSIONS (DEFAULTS TO "jpg")

        private const string notFoundExtension = "jpg";

        #endregion // UNSUPPORTED FILE EXTENSIONS (DEFAULTS TO "jpg")

        #region NEVER SUPPORTED FILE EXTENSIRONS (UNSUPPORTED)

        private const string extensionTMP = "tmp";

        #endregion // NEVER SUPPORTED FILE EXTENSIRONS (UNSUPPORTED)

        #region IMPLICIT FILE EXTENSION (DEFAULTS TO "jpg")

        /// <summary>
        /// Returned by Extension when nothing is stored, and assigned when a picture exists neither
        /// in the requested language nor in "uni".
        /// </summary>
        public const string standardExtension = "jpg";

        #endregion // IMPLICIT FILE EXTENSION (DEFAULTS TO "jpg")

        #endregion // CONSTANTS

        #region STATIC PROPERTIES



        private static SimpleImageHelper _imageHelper;
        /// <summary>
        /// Created on first access and then reused by every instance and by GetPreview.
        /// </summary>
        private static SimpleImageHelper ImageHelper
        {
            get
            {
                if (_imageHelper == null)
                {
                    _imageHelper = new SimpleImageHelper(null, SimpleImageHelper.DefaultMaxDisplayFileSize);
                }
                return _imageHelper;
            }
        }

        #region BITMAP HELPERS



        private static BitmapImage _notFoundImage;
        /// <summary>
        /// Built once from the resource text on first access; LoadImageIntoStream copies its
        /// StreamSource whenever no picture id is known.
        /// </summary>
        public static BitmapImage NotFoundImage
        {
            get
            {
                if (_notFoundImage == null)
                {
                    _notFoundImage = new SimpleImageHelper(null, SimpleImageHelper.DefaultMaxDisplayFileSize).GenerateTextBitmapImage(Properties.Resources.SFImageBase_NotFoundImage);
                }
                return _notFoundImage;
            }
        }

        #endregion // BITMAP HELPERS

        #region FUNCTION DELEGATE HELPERS

        private static SimpleImageHelper.GetPreviewPictureDataDelegate _getPreviewPictureData;
        /// <summary>
        /// Static and shared by all instances; assign it before calling GetPreview, which hands it
        /// to the image helper.
        /// </summary>
        public static SimpleImageHelper.GetPreviewPictureDataDelegate getPreviewPictureData
        {
            get { return _getPreviewPictureData; }
            set { _getPreviewPictureData = value; }
        }

        #endregion // FUNCTION DELEGATE HELPERS

        #endregion // STATIC PROPERTIES

        #region PROPERTIES

        #region HIGH LEVEL PATH PROPERTIES

        /// <summary>
        /// Unsupported images resolve to the original path, all others to the display path. A
        /// file-based image built from a single unsupported path has no display path, so this is
        /// how its file is reached.
        /// </summary>
        public string PrimaryPath
        {
            get
            {
                if (_unsupported)
                {
                    return _filePathOriginal;
                }
                else
                {
                    return _filePathDisplay;
                }
            }
        }

        /// <summary>
        /// True only for a supported image whose display path differs from a non-empty original.
        /// Example: original "a.tif", display "a.png", supported gives "a.png" != "a.tif", so true;
        /// marking it unsupported makes PrimaryPath "a.tif", so false.
        /// </summary>
        public bool UseOriginalPath
        {
            get
            {
                return PrimaryPath != _filePathOriginal && !String.IsNullOrEmpty(_filePathOriginal);
            }
        }

        #endregion // HIGH LEVEL PATH PROPERTIES

        #region PICTURE INFORMATIONS

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// The getter falls back to "jpg" for a null or empty value, while the setter stores
        /// whatever it gets, including null.
        /// </summary>
        public string Extension
        {
            get 
            {
                if (!String.IsNullOrEmpty(_extension))
                {
                    return _extension;
                }
                else
                {
                    return standardExtension;
                }
            }
            set
            {
                _extension = value;
            }
        }

        public int PictureSetId
        {
            get
            {
                return _pictureSetId;
            }
            set
            {
                _pictureSetId = value;
            }
        }

        public int PictureId
        {
            get
            {
                return _pictureId;
            }
            set
            {
                _pictureId = value;
            }
        }

        public string CRC32
        {
            get
            {
                return _crc32;
            }
            set
            {
                _crc32 = value;
            }
        }

        public bool ImageIsInDatabase
        {
            get { return _isImageInDatabase; }
            set { _isImageInDatabase = value; }
        }

        #endregion // PICTURE INFORMATIONS

        #region DIMENSIONS

        private int _scaledWidth = -1;
        private int _scaledHeight = -1;

        /// <summary>
        /// Both scaled values must be positive; the -1 defaults, or a zero or negative value from
        /// Scale or a constructor, leave this false.
        /// </summary>
        public bool UseScaledDimensions
        {
            get
            {
                return _scaledWidth > 0 && _scaledHeight > 0;
            }
        }

        private int _dataWidth = -1;
        private int _dataHeight = -1;

        public bool UseDataDimensions
        {
            get
            {
                return _dataWidth > 0 && _dataHeight > 0;
            }
        }

        /// <summary>
        /// Returns -1 unless both data values are positive, so a width of 500 with a height of 0
        /// reports -1 for width and height alike.
        /// </summary>
        public int DataWidth
        {
            get
            {
                if (UseDataDimensions)
                {
                    return _dataWidth;
                }
                return -1;
            }
        }
        public int DataHeight
        {
            get
            {
                if (UseDataDimensions)
                {
                    return _dataHeight;
                }
                return -1;
            }
        }

        /// <summary>
        /// Same rule as the data sizes: -1 unless both scaled values are positive.
        /// </summary>
        public int ScaledWidth
        {
            get
            {
                if (UseScaledDimensions)
                {
                    return _scaledWidth;
                } return -1;
            }
        }
        public int ScaledHeight
        {
            get
            {
                if (UseScaledDimensions)
                {
                    return _scaledHeight;
                } return -1;
            }
        }

        #endregion // DIMENSION PROPERTIES

        #region FORMAT PROPERTIES

        public bool Unsupported
        {
            get { return _unsupported; }
            set { _unsupported = value; }
        }

        public bool Metafile
        {
            get { return _metafile; }
            set { _metafile = value; }
        }

        #endregion // FORMAT PROPERTIES

        #region PATH INFORMATIONS

        /// <summary>
        /// True whenever an original path is set; verify mode also sets that path, so such
        /// database-built instances count as file based too.
        /// </summary>
        public bool IsFileBased
        {
            get
            {
                return !String.IsNullOrEmpty(_filePathOriginal);
            }
        }

        public string FilePathDisplay
        {
            get { return _filePathDisplay; }
        }

        public string FilePathOriginal
        {
            get { return _filePathOriginal; }
        }

        public string FilePathPreview
        {
            get { return _filePathPreview; }
        }

        /// <summary>
        /// Affects only a metafile whose stored extension is exactly "png" (an ordinal,
        /// case-sensitive comparison); it becomes "wmf", and every other combination is left
        /// unchanged.
        /// </summary>
        public void SwitchToDBExtension()
        {
            if (_metafile && _extension == SFImageBase.extensionPNG)
            {
                _extension = SFImageBase.extensionWMF;
            }
        }

        #endregion

        #region TEMP

        public string LanguageShort
        {
            get { return _langShort; }
            set { _langShort = value; }
        }

        #endregion

        #endregion // PROPERTIES

        #region VARIABLES

        private string _filePathDisplay;
        /// <summary>
        /// Set by the file-based constructors, or in verify mode to the output file inside the
        /// shared picture directory.
        /// </summary>
        private string _filePathOriginal;
        private string _filePathPreview;
        /// <summary>
        /// Starts at -1; every check in this class tests for a value above zero, so 0 and -1 both
        /// mean "no set".
        /// </summary>
        private int _pictureSetId = -1;
        private int _pictureId;
        private string _name;
        private string _extension;
        private string _crc32;
        private bool _isImageInDatabase;
        private bool _isNotFoundImage;
        private bool _unsupported;
        private bool _metafile;
        /// <summary>
        /// Cached by PerformOutputFileName and read by SynchronizeFileNameWithDatabase and the
        /// verify constructor.
        /// </summary>
        private string _outputFileName;
        /// <summary>
        /// Set by SynchronizeFileNameWithDatabase; when true and the file exists, the verify
        /// constructor skips rewriting it.
        /// </summary>
        private bool _outputFileUpToDate;
        /// <summary>
        /// These delegates are assigned only by the two language-based database constructors;
        /// instances from other constructors hold null here, so LoadImageIntoStream with a positive
        /// id and the verify steps depend on those constructors.
        /// </summary>
        private GetPictureIdDelegate getPictureId;
        private GetPictureFormatDataDelegate getPictureFormatData;
        private GetOriginalPictureDataIntoStreamDelegate getOriginalPictureData;
        private GetPictureFileCrc32Delegate getPictureFileCrc32;
        private RegisterPictureFileDelegate registerPictureFile;
        
        #endregion // VARIABLES

        #region CONSTRUCTORS

        #region RAW TCP (FROM DB)

        /// <summary>
        /// Create SFImageBase from data sent over a TCP network connection.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="pictureSetId"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="extension"></param>
        /// <param name="crc32"></param>
        /// <param name="unsupported"></param>
        /// <param name="metafile"></param>
        public SFImageBase(string name, int pictureSetId, int width, int height, string extension, string crc32 = null, bool unsupported = false, bool metafile = false)
        {
            // The given width and height become the scaled size, not the data size.
            _name = name;
            _pictureSetId = pictureSetId;
            _scaledWidth = width;
            _scaledHeight = height;
            _extension = extension;
            _crc32 = crc32;
            _unsupported = unsupported;
            _metafile = metafile;
        }

        /// <summary>
        /// Create SFImageBase from data sent over a TCP network connection.
        /// </summary>
        /// <param name="unsupported"></param>
        /// <param name="metafile"></param>
        /// <param name="extension"></param>
        /// <param name="hasOriginalData"></param>
        public SFImageBase(bool unsupported, bool metafile, string extension, bool hasOriginalData)
        {
            _unsupported = unsupported;
            // Without original data the metafile flag stays false whatever the argument says.
            if (hasOriginalData)
            {
                _metafile = metafile;
            }
            _extension = extension;
        } 

        #endregion // RAW TCP

        #region PLACEHOLDER

        /// <summary>
        /// Creates an SFImageBase with explicit sizes set. This can be used as a placeholder
        /// if ScalingType is SizeOfCategory. The ISPLACEHOLDER parameter is used just to determine
        /// the overload used.
        /// </summary>
        /// <param name="pictureSetId">The image set id in the database.</param>
        /// <param name="width">The explicit width the image shall have.</param>
        /// <param name="height">The explicit height the image shall have</param>
        /// <param name="ISPLACEHOLDER">Not used. Determines the overload used</param>
        public SFImageBase(int pictureSetId, int width, int height, bool ISPLACEHOLDER = true)
        {
            _pictureSetId = pictureSetId;
            _scaledHeight = height;
            _scaledWidth = width;
            _name = "placeholder";
        }

        #endregion // PLACEHOLDER

        #region DATABASE BASED (DISPLAY MODE)

        public SFImageBase(int pictureId, int pictureSetId, GetPictureSetIdDelegate getPictureSetId,
                    GetPictureIdDelegate getPictureId, SFImageBase.GetPictureNameByPictureSetDelegate getPictureNameByPictureSet)
        {
            // Later lookups fill only what is missing. Example: (0, 7) stores set 7 and its
            // database name, then asks getPictureId(7, "uni"); (42, 0) asks getPictureSetId(42)
            // and keeps 42; with both at zero or below nothing is queried and the set id stays -1.
            _pictureId = pictureId;

            if (pictureSetId > 0)
            {
                PictureIdInit(pictureSetId, getPictureNameByPictureSet);
            }
            else if (_pictureId > 0)
            {
                _pictureSetId = getPictureSetId(_pictureId);
            }
            if (_pictureSetId > 0 && _pictureId <= 0)
            {
                _pictureId = getPictureId(_pictureSetId, "uni");
            }
        }

        public SFImageBase(int pictureSetId, string outputLanguageShort,
                           GetPictureNameByPictureSetDelegate getPictureNameByPictureSet, GetPictureIdDelegate getPictureId,
                           SFImageBase.GetPictureFormatDataDelegate getPictureFormatData,
                           SFImageBase.GetOriginalPictureDataIntoStreamDelegate getOriginalPictureData)
        {
            // The set id must be stored first, because GetPictureFormatInLanguage queries with
            // _pictureSetId.
            PictureIdInit(pictureSetId, getPictureNameByPictureSet);

            this.getPictureId = getPictureId;
            this.getPictureFormatData = getPictureFormatData;
            this.getOriginalPictureData = getOriginalPictureData;

            // A null directory skips the output file name, the CRC synchronisation and the
            // original path.
            GetPictureFormatInLanguage(ref outputLanguageShort, null);
        }

        #endregion // DATABASE BASED (DISPLAY MODE)

        #region DATABASE BASED (VERIFY MODE)

        /// <summary>
        /// Should be the primary constructor when accessing the database in VerifyMode for content packaging.
        /// </summary>
        /// <param name="pictureSetId"></param>
        /// <param name="outputLanguageShort"></param>
        /// <param name="getSharedPictureDirectory"></param>
        /// <param name="getPictureFileCrc32"></param>
        /// <param name="registerPictureFile"></param>
        /// <param name="getPictureNameByPictureSet"></param>
        /// <param name="getPictureId"></param>
        /// <param name="getPictureFormatData"></param>
        /// <param name="getOriginalPictureData"></param>
        public SFImageBase(int pictureSetId, string outputLanguageShort, GetSharedPictureDirectoryDelegate getSharedPictureDirectory, GetPictureFileCrc32Delegate getPictureFileCrc32, RegisterPictureFileDelegate registerPictureFile, 
                            GetPictureNameByPictureSetDelegate getPictureNameByPictureSet, GetPictureIdDelegate getPictureId,
                            SFImageBase.GetPictureFormatDataDelegate getPictureFormatData, 
                            SFImageBase.GetOriginalPictureDataIntoStreamDelegate getOriginalPictureData)
        {
            PictureIdInit(pictureSetId, getPictureNameByPictureSet);

            this.getPictureId = getPictureId;
            this.getPictureFormatData = getPictureFormatData;
            this.getOriginalPictureData = getOriginalPictureData;
            // Both delegates must be assigned before GetPictureFormatInLanguage runs with a
            // directory, because it calls SynchronizeFileNameWithDatabase, which invokes them.
            this.registerPictureFile = registerPictureFile;
            this.getPictureFileCrc32 = getPictureFileCrc32;

            string targetDirectory = GetSharedPictureDirectory(getSharedPictureDirectory);

            GetPictureFormatInLanguage(ref outputLanguageShort, targetDirectory);

            // The write is skipped only when the recorded CRC matched and the file is present;
            // otherwise FileMode.Create creates or truncates it and the picture data, or the
            // not-found bitmap, is written.
            if (_outputFileUpToDate && File.Exists(_filePathOriginal))
                return;

            using (var streamOut = new FileStream(_filePathOriginal, FileMode.Create))
            {
                LoadImageIntoStream(streamOut);
            }
        }

        /// <summary>
        /// Runs at most two passes: the requested language, then "uni". Example with "de": pass one
        /// returns 0, so the language becomes "uni"; pass two returns 15, and the format of picture
        /// 15 is loaded.
        /// </summary>
        private void GetPictureFormatInLanguage(ref string outputLanguageShort, string targetDirectory)
        {
            while (true)
            {
                _pictureId = getPictureId(_pictureSetId, outputLanguageShort);
                if (_pictureId > 0)
                {
                    getPictureFormatData(_pictureId, out _unsupported, out _dataWidth, out _dataHeight, out _extension, out _crc32);
                    break;
                }
                else if (outputLanguageShort == "uni")
                {
                    _extension = standardExtension;
                    break;
                }
                else
                {
                    outputLanguageShort = "uni";
                }
            }

            // Recomputed from the final extension, replacing any metafile value set earlier.
            _metafile = ImageHelper.IsMetafile(_extension);

            // Records the language actually used, so the output file name carries "uni" after a
            // fallback.
            LanguageShort = outputLanguageShort;

            if (targetDirectory != null)
            {
                // Order matters: the name is built first, the synchronisation reads it, and the
                // path is then combined from it.
                PerformOutputFileName(false);

                SynchronizeFileNameWithDatabase();

                _filePathOriginal = Path.Combine(targetDirectory, _outputFileName);
            }
        }

        public void LoadImageIntoStream(Stream streamOut)
        {
            // A positive id needs getOriginalPictureData, which only the language-based
            // constructors assign.
            if (_pictureId > 0)
            {
                getOriginalPictureData(_pictureId, true, streamOut);
            }
            else
            {
                // The bitmap and its stream are shared, and a previous copy leaves the position at
                // the end, so it is rewound before every copy.
                NotFoundImage.StreamSource.Position = 0;
                NotFoundImage.StreamSource.CopyTo(streamOut);
            }
        }

        public static string GetSharedPictureDirectory(GetSharedPictureDirectoryDelegate getSharedPictureDirectory)
        {
            string targetDirectory = getSharedPictureDirectory();
            // The directory from the delegate is passed to SimpleHelper.ThrowOnInvalidDirectory
            // with true before it is returned and used.
            SimpleHelper.ThrowOnInvalidDirectory(targetDirectory, true);
            return targetDirectory;
        }

        #endregion // DATABASE BASED (VERIFY MODE)

        #region FILE BASED

        public SFImageBase(string filePath, string convertedFilePath, string filePathPreview, string extension, string crc32,
            int pictureId, bool metafile, bool unsupported, int width, int height, GetPictureSetIdDelegate getPictureSetId, GetPictureFormatDataDelegate getPictureFormatData)
        {
            // Maps the inputs onto original and display paths: with a converted file, original is
            // filePath and display is the converted file; for a supported image both are filePath;
            // for an unsupported one only the original is set and display stays null. The width
            // and height become the data size.
            string targetPath;
            string sourcePath = null;
            if (!String.IsNullOrEmpty(convertedFilePath))
            {
                targetPath = filePath;
                sourcePath = convertedFilePath;
            }
            else
            {
                if (!unsupported)
                {
                    sourcePath = targetPath = filePath;
                }
                else
                {
                    targetPath = filePath;
                }
            }

            InitFileBased(targetPath, sourcePath, filePathPreview, extension, crc32, pictureId, metafile, unsupported, width, height, getPictureSetId, getPictureFormatData);
        }

        public SFImageBase(string filePathOriginal, string filePathDisplay, string filePathPreview, string extension, string crc32,
            int pictureId, bool metafile, bool unsupported, int dataWidth, int dataHeight, GetPictureSetIdDelegate getPictureSetId,
            GetPictureFormatDataDelegate getPictureFormatData, GetPictureIdByCRCDelegate getPictureIdByCRC)
        {
            // Passes initFromCrc as true, so the pictureId argument is ignored and the id comes
            // from the CRC lookup.
            InitFileBased(filePathOriginal, filePathDisplay, filePathPreview, extension, crc32,
                pictureId, metafile, unsupported, dataWidth, dataHeight, getPictureSetId, getPictureFormatData, getPictureIdByCRC, true);
        }

        #endregion // FILE BASED

        #endregion CONSTRUCTORS

        #region OTHER FUNCTIONS

        /// <summary>
        /// Nonpositive values are stored too and make UseScaledDimensions false.
        /// </summary>
        public void Scale(int newWidth, int newHeight)
        {
            _scaledWidth = newWidth;
            _scaledHeight = newHeight;
        }

        /// <summary>
        /// Keeps the current name when the database returns a null or empty one.
        /// </summary>
        private void PictureIdInit(int pictureSetId, GetPictureNameByPictureSetDelegate getPictureNameByPictureSet)
        {
            _pictureSetId = pictureSetId;

            var nameFromDB = getPictureNameByPictureSet(_pictureSetId);
            if (!String.IsNullOrEmpty(nameFromDB))
            {
                _name = nameFromDB;
            }
        }

        private string _langShort;

        /// <summary>
        /// Does nothing to the id without a positive set id and a language, but always recomputes
        /// ImageIsInDatabase from the current id.
        /// </summary>
        public void PictureIdInit(string langshort, GetPictureIdDelegate getPictureId)
        {
            if (_pictureSetId > 0 && !String.IsNullOrEmpty(langshort))
            {
                _pictureId = getPictureId(_pictureSetId, langshort);
                if (!(_pictureId > 0))
                {
                    _pictureId = getPictureId(_pictureSetId, "uni");
                }
            }
            _isImageInDatabase = _pictureId > 0;
        }

        public void PictureIdInit(GetPictureIdsByCRCDelegate getPictureIdsByCRC, GetPictureNameDelegate getPictureName)
        {
            // Both ids are overwritten even when nothing is found; the name then stays as it was.
            getPictureIdsByCRC(_crc32, out _pictureSetId, out _pictureId);
            if (_pictureId > 0)
            {
                _name = getPictureName(_pictureId);
                _isImageInDatabase = true;
            }
            else _isImageInDatabase = false;
        }

        /// <summary>
        /// Looks up a set id by the current Name and category only when none is known yet.
        /// </summary>
        public void PictureIdInit(int categoryId, GetPictureSetIdByNameCatDelegate getPictureSetId)
        {
            if (!(_pictureSetId > 0))
            {
                _pictureSetId = getPictureSetId(Name, categoryId);
            }
        }

        private void InitFileBased(string filePathOriginal, string filePathDisplay, string filePathPreview, string extension, string crc32,
            int pictureId, bool metafile, bool unsupported, int dataWidth, int dataHeight, GetPictureSetIdDelegate getPictureSetId, GetPictureFormatDataDelegate getPictureFormatData,
            GetPictureIdByCRCDelegate getPictureIdByCRC = null, bool initFromCrc = false)
        {
            _filePathOriginal = filePathOriginal;
            _filePathDisplay = filePathDisplay;
            _filePathPreview = filePathPreview;

            _metafile = metafile;
            _unsupported = unsupported;
            _crc32 = crc32;

            // A given positive id is used unless initFromCrc is set; with initFromCrc but no CRC
            // delegate the id stays at its default of 0.
            if (pictureId > 0 && !initFromCrc)
            {
                _pictureId = pictureId;
            }
            else if (initFromCrc && getPictureIdByCRC != null)
            {
                _pictureId = getPictureIdByCRC(crc32);
            }
            if (_pictureId > 0)
            {
                _pictureSetId = getPictureSetId(_pictureId);
            }
            
            // A database match overwrites the unsupported flag, data size and extension from the
            // database, ignoring the passed-in values, while _crc32 keeps the value passed in.
            if (_pictureSetId > 0)
            {
                _isImageInDatabase = true;
                
                string queryCrc32;
                
                getPictureFormatData(_pictureId, out _unsupported, out _dataWidth, out _dataHeight, out _extension, out queryCrc32);
                
            }
            else
            {
                // Without a database match the caller's size and extension are used as given.
                _dataWidth = dataWidth;
                _dataHeight = dataHeight;
                _extension = extension;
            }
        }

        #endregion // OTHER FUNCTIONS

        #region PACKAGING

        /// <summary>
        /// Rebuilds the name on every call and overwrites the cached name that the verify steps
        /// use.
        /// </summary>
        public string GetOutputFileName(bool packagingSafe = false)
        {
            PerformOutputFileName(packagingSafe);
            return _outputFileName;
        }

        private void PerformOutputFileName(bool packagingSafe = false)
        {
            // Example: Name "Logo", set 12, language "de", extension "png" gives "Logo_12_de.png"
            // before SimpleHelper.GetSafeFileName is applied; the raw field is used, not the
            // Extension fallback.
            _outputFileName = SimpleHelper.GetSafeFileName(String.Format("{0}_{1}_{2}.{3}", Name, _pictureSetId, LanguageShort, _extension));
            if (packagingSafe)
            {
                // Applied on top of the safe name only when requested.
                _outputFileName = SimpleHelper.GetPackagingSafeFileName(_outputFileName);
            }
        }

        private void SynchronizeFileNameWithDatabase()
        {
            if (!String.IsNullOrEmpty(_outputFileName))
            {
                // The CRC recorded for this output name is compared with the picture's CRC; on any
                // difference the name is registered with the picture's CRC, and the file counts as
                // out of date.
                string fileCrc32 = getPictureFileCrc32(_outputFileName);
                _outputFileUpToDate = _crc32 == fileCrc32;

                if (!_outputFileUpToDate)
                {
                    registerPictureFile(_outputFileName, _crc32);
                }
            }
        }
        #endregion // PACKAGING

        #region NOT FOUND HANDLING

        /// <summary>
        /// Signals to this instance that the image was not found.
        /// </summary>
        public void ImageNotFound()
        {
            // Clearing the unsupported flag switches PrimaryPath to the display path.
            _unsupported = false;
            _isNotFoundImage = true;
        }

        #endregion // NOT FOUND HANDLING

        #region STATIC IMAGE HELPER FUNCTIONS

        public static BitmapImage GetPreview(int pictureId)
        {
            return ImageHelper.GetPreviewImage(pictureId, _getPreviewPictureData);
        }

        #endregion // STATIC IMAGE HELPER FUNCTIONS

        #region WPF (RAWDATA)

        /// <summary>
        /// Each array is null when its path is empty or no file exists there.
        /// </summary>
        public void GetBytes(out byte[] imageBytesDisplay, out byte[] imageBytesOriginal, out byte[] imageBytesPreview)
        {
            imageBytesDisplay = GetBytes(FilePathDisplay);
            imageBytesOriginal = GetBytes(FilePathOriginal);
            imageBytesPreview = GetBytes(FilePathPreview);
        }

        private byte[] GetBytes(string filePath)
        {
            if (!String.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                return File.ReadAllBytes(filePath);
            }
            else return null;
        } 

        #endregion // WPF (RAWDATA)
    }
}
