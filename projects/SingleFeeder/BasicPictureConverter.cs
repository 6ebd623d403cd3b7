// Stands in for the missing BasicPictureConverter: the base of the document picture converters
// (DOCXPictureHandler, MIFPictureConverter), written from its callers.
using System;
using System.Collections.Generic;
using System.IO;

namespace SingleFeeder
{
    /// <summary>
    /// Registers the images found while importing a document, stores the new ones in the database
    /// and gives the localized image of a picture set on export.
    /// </summary>
    public class BasicPictureConverter
    {
        #region vars
        /// <summary>
        /// Language of the pictures stored on import: the picture is used in every language.
        /// </summary>
        private const string importLanguageShort = "uni";

        private IDocumentContainer documentContainer;
        private IEnterNameForNewImage enterNameForImage;
        /// <summary>
        /// Picture ids of the database per CRC; stored images are added.
        /// </summary>
        private Dictionary<string, int> allPictureIdsByCRC;
        /// <summary>
        /// Picture ids and their languages per picture set id; stored images are added.
        /// </summary>
        protected Dictionary<int, Dictionary<int, string>> allPictureIdsBySetIds;

        /// <summary>
        /// Picture set ids used by the document, linked to it by AddImagesToDatabase.
        /// </summary>
        private List<int> pictureSetIds = new List<int>();
        /// <summary>
        /// Images without a picture set, one per CRC, with the files they were read from.
        /// </summary>
        private Dictionary<string, NewImage> newImages = new Dictionary<string, NewImage>();
        private SimpleImageHelper imageHelper;

        private Dictionary<string, List<string>> crcsOfMergedImages = new Dictionary<string, List<string>>();
        /// <summary>
        /// CRCs of images merged into the image of the key CRC.
        /// </summary>
        public Dictionary<string, List<string>> CrcsOfMergedImages
        {
            get { return crcsOfMergedImages; }
            set { crcsOfMergedImages = value ?? new Dictionary<string, List<string>>(); }
        }

        private class NewImage
        {
            public SFImageInline Image;
            public string FilePath, ConvertedFilePath, PreviewFilePath;
            public int Width, Height;
        }
        #endregion vars

        #region init
        public BasicPictureConverter(DocumentType documentType, IDocumentContainer container, SFImageManagerBase imageManager, IEnterNameForNewImage enterNameForImage,
            Dictionary<string, int> allPictureIdsByCRC, Dictionary<int, Dictionary<int, string>> allPictureIdsBySetIds)
        {
            this.documentContainer = container;
            this.enterNameForImage = enterNameForImage;
            this.allPictureIdsByCRC = allPictureIdsByCRC ?? new Dictionary<string, int>();
            this.allPictureIdsBySetIds = allPictureIdsBySetIds ?? new Dictionary<int, Dictionary<int, string>>();
            this.imageHelper = new SimpleImageHelper(this.allPictureIdsByCRC, SimpleImageHelper.DefaultMaxDisplayFileSize);
        }
        #endregion init

        #region import
        /// <summary>
        /// Reads CRC, size and format of an image file; a known CRC gives the picture id of the
        /// database and no temp files. The converted file (metafile as PNG, or the preview of a
        /// too large image) and the preview are temp files. False if the file cannot be read.
        /// </summary>
        protected virtual bool RequestImageInfo(string filePath, bool isMetafile, out string crc, out int pictureId, out bool unsupported, out string convertedFilePath, out string previewFilePath, out int width,
            out int height)
        {
            try
            {
                imageHelper.PerformImageInfoAndTempfilePaths(filePath, out convertedFilePath, out previewFilePath, isMetafile, out crc, out pictureId, out unsupported, out width, out height);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("BasicPictureConverter.RequestImageInfo(\"{0}\"): {1}", filePath, e.Message);
                crc = convertedFilePath = previewFilePath = null;
                pictureId = width = height = 0;
                unsupported = true;
                return false;
            }
        }

        /// <summary>
        /// Creates the file based image inline; an image of the database is listed for the
        /// document, a new one is registered once per CRC for AddImagesToDatabase.
        /// </summary>
        protected SFImageInline RegisterAndCreateImageInline(string filePath, string extension, string crc, int pictureId, bool isMetafile, bool unsupported,
            int width, int height, string convertedFilePath, string previewFilePath, int numberInDocument)
        {
            var image = new SFImageInline(filePath, convertedFilePath, previewFilePath, extension, crc, pictureId, isMetafile, unsupported, width, height, numberInDocument);
            if (image.PictureSetId > 0)
            {
                AddPictureIdToList(image.PictureSetId, image.PictureId);
            }
            else if (!newImages.ContainsKey(crc))
            {
                newImages.Add(crc, new NewImage() { Image = image, FilePath = filePath, ConvertedFilePath = convertedFilePath, PreviewFilePath = previewFilePath, Width = width, Height = height });
            }
            return image;
        }

        /// <summary>
        /// Lists a picture set as used by the document; pictureId -1 if the picture is not known.
        /// </summary>
        protected void AddPictureIdToList(int pictureSetId, int pictureId = -1)
        {
            if (pictureSetId > 0 && !pictureSetIds.Contains(pictureSetId))
            {
                pictureSetIds.Add(pictureSetId);
            }
        }

        /// <summary>
        /// Stores every new image (display data, original data of a converted image, preview) as
        /// a picture set and links the used picture sets to the existing document. The images are
        /// named by the converters and stored in the last used category. False if one fails.
        /// </summary>
        public bool AddImagesToDatabase()
        {
            var dbManager = SF_Resolver.Resolve<IDatabaseCommands>();
            var categoryId = newImages.Count > 0 ? SF_Resolver.Resolve<IConfigManager>().GetLastUsedCategoryId() : 0;
            if (categoryId < 1)
            {
                categoryId = 1;
            }
            try
            {
                foreach (var pair in newImages)
                {
                    if (!StoreImage(dbManager, pair.Key, pair.Value, categoryId))
                    {
                        return false;
                    }
                }
                newImages.Clear();

                var documentId = documentContainer.GetExistingDocumentId();
                if (documentId > 0 && pictureSetIds.Count > 0)
                {
                    dbManager.PrepareAddPictureSetsToADocument(documentId, pictureSetIds);
                }
                return true;
            }
            catch (Exception e)
            {
                SimpleHelper.LogExceptionAndMethod(e);
                return false;
            }
            finally
            {
                if (enterNameForImage != null && !enterNameForImage.GetIsDummy())
                {
                    enterNameForImage.ReleaseAndClose();
                }
            }
        }

        private bool StoreImage(IDatabaseCommands dbManager, string crc, NewImage newImage, int categoryId)
        {
            var image = newImage.Image;
            var displayPath = !string.IsNullOrEmpty(newImage.ConvertedFilePath) ? newImage.ConvertedFilePath : newImage.FilePath;
            if (string.IsNullOrEmpty(displayPath) || !File.Exists(displayPath))
            {
                Console.WriteLine("BasicPictureConverter.AddImagesToDatabase(): image file \"{0}\" not found", displayPath);
                return false;
            }
            int pictureId, pictureSetId;
            using (var dataStream = new FileStream(displayPath, FileMode.Open, FileAccess.Read))
            {
                pictureSetId = dbManager.AddPictureAndPictureSetFromStream(dataStream, image.Extension, (image.Name ?? crc).ToLower(), categoryId, crc, importLanguageShort,
                    image.Unsupported, newImage.Width, newImage.Height, out pictureId);
            }
            if (pictureSetId <= 0)
            {
                return false;
            }
            if (displayPath != newImage.FilePath && File.Exists(newImage.FilePath))
            {
                using (var originalStream = new FileStream(newImage.FilePath, FileMode.Open, FileAccess.Read))
                {
                    dbManager.UpdatePictureOriginalDataFromStream(pictureId, originalStream);
                }
            }
            if (!string.IsNullOrEmpty(newImage.PreviewFilePath) && File.Exists(newImage.PreviewFilePath))
            {
                dbManager.UpdatePicturePreviewData(pictureId, File.ReadAllBytes(newImage.PreviewFilePath));
            }
            image.PictureSetId = pictureSetId;
            image.PictureId = pictureId;
            allPictureIdsByCRC[crc] = pictureId;
            allPictureIdsBySetIds[pictureSetId] = new Dictionary<int, string>() { { pictureId, importLanguageShort } };
            AddPictureIdToList(pictureSetId, pictureId);
            return true;
        }
        #endregion import

        #region export
        /// <summary>
        /// The image of a picture set in the language (else "uni"); withData writes its file into
        /// the shared picture directory (FilePathOriginal), otherwise only its format is read.
        /// Throws an ArgumentException if the set has no picture in either language.
        /// </summary>
        protected SFImageInline GetLocalizedImageInline(int pictureSetId, string languageShort, bool withData)
        {
            Dictionary<int, string> pictureLanguages;
            if (!allPictureIdsBySetIds.TryGetValue(pictureSetId, out pictureLanguages)
                || !(pictureLanguages.ContainsValue(languageShort) || pictureLanguages.ContainsValue(importLanguageShort)))
            {
                throw new ArgumentException(string.Format("Picture set {0} has no picture in language \"{1}\"", pictureSetId, languageShort));
            }
            return new SFImageInline(pictureSetId, languageShort, withData);
        }
        #endregion export
    }
}
