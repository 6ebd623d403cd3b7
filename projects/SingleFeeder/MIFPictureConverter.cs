/*
 * Turns MIF images into picture-set inlines on import and writes picture links back into import
 * objects on export. Import takes either embedded inset data, turned into a file first, or an
 * external file named in device-independent form. Each one is measured through RequestImageInfo,
 * registered with the base converter and tagged onto its import object with a CRC and picture set
 * id; UpdateRequired is raised when a tag changes anything. Failures add a container warning,
 * print to the console and give an empty list. Export resolves an object's picture set for the
 * export language and links either the original file or, with createPackage, a copy written once
 * into an Images folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace SingleFeeder
{
   public class MIFPictureConverter : BasicPictureConverter
   {
		private MIFInsetConverter insetConverter;
      private MIFContainerBase container;
		/// <summary>
		/// Maps graphic type to file extension. ConvertPicture indexes it directly, so an inset's
		/// type must be one of these seven keys.
		/// </summary>
		private Dictionary<MIFGraphicType, string> extensions = new Dictionary<MIFGraphicType, string>()
      {
         { MIFGraphicType.DIB, "bmp" },
         { MIFGraphicType.EMF, "emf" },
         { MIFGraphicType.GIF, "gif" },
         { MIFGraphicType.JPEG, "jpg" },
         { MIFGraphicType.PNG, "png" },
         { MIFGraphicType.TIFF, "tif" },
         { MIFGraphicType.WMF, "wmf" }
      };
      /// <summary>
      /// Turns an extension back into a graphic type at export; AddExportImage throws for any
      /// extension missing here.
      /// </summary>
      private Dictionary<string, MIFGraphicType> extensionsReverse;
		private bool createPackage;
		private string _imagesExportDirectory;
		/// <summary>
		/// Built lazily as ExportDirectoryName\Images, and the directory is created on first
		/// access. Only GetImagePath reads it, and only in package mode.
		/// </summary>
		private string ImagesExportDirectory
		{
			get
			{
				if(_imagesExportDirectory == null)
				{
					_imagesExportDirectory = Path.Combine(container.ExportDirectoryName, imagesSubDirectory);
					DirectoryInfo imageDirInfo = new DirectoryInfo(_imagesExportDirectory);
					if(!imageDirInfo.Exists)
						imageDirInfo.Create();
				}
				return _imagesExportDirectory;
			}
		}

      /// <summary>
      /// Counter for naming embedded images Image001, Image002 and so on; past 999 the padding
      /// stops mattering, e.g. Image1000.
      /// </summary>
      private int imageNumber = 0;
      private const string imageNamePrefix = "Image";
      private const string imagesSubDirectory = "Images";
      /// <summary>
      /// Maps CRC to picture set id, written whenever an object is tagged with a positive id.
      /// </summary>
      private Dictionary<string, int> pictureCRCsAndIds = new Dictionary<string, int>();
      /// <summary>
      /// Maps CRC to every import object registered with it, so a set id assigned later can be
      /// pushed to all of them.
      /// </summary>
      private Dictionary<string, List<MIFImportObject>> crcAndImportObjects = new Dictionary<string, List<MIFImportObject>>();
		/// <summary>
		/// Picture set ids already written into the package, so a picture shared by several objects
		/// is written once.
		/// </summary>
		private HashSet<int> exportPictureSetIds = new HashSet<int>();
		private SimpleImageHelper _simpleImageHelper;
		private SimpleImageHelper SimpleImageHelper
		{
			get
			{
				if(_simpleImageHelper == null)
					_simpleImageHelper = new SimpleImageHelper(null, SimpleImageHelper.DefaultMaxDisplayFileSize);
				return _simpleImageHelper;
			}
		}

      public MIFPictureConverter(MIFContainerBase container, Dictionary<string, int> allPictureIdsByCRC, Dictionary<int, Dictionary<int, string>> allPictureIdsBySetIds, bool createPackage = false)
			: base(DocumentType.MIF, container, container.ImageManager, container.EnterNameForImage, allPictureIdsByCRC, allPictureIdsBySetIds)
      {
         this.insetConverter = container.InsetConverter;
			this.container = container;
			this.createPackage = createPackage;
         // The forward map only yields "jpg", so "jpeg" is added by hand; ToDictionary works here
         // because all seven extensions differ.
         this.extensionsReverse = this.extensions.ToDictionary(pair => pair.Value, pair => pair.Key);
         this.extensionsReverse.Add("jpeg", MIFGraphicType.JPEG);
			fileNameConverter = new MIFInsetFileNameConverter(container, createPackage);
      }


		public bool UpdateRequired { get; set; }

      /// <summary>
      /// Handles an embedded inset. Three steps must succeed in order: a readable graphic type, a
      /// file path from the inset converter, and image info. Only then is the picture registered,
      /// named, size-limited and tagged.
      /// </summary>
      public List<SFInline> ConvertPicture(SFMIFInset inset, MIFImportObject importObject)
      {
			var result = new List<SFInline>();
         var id = inset.Id;
         var graphicType = inset.GraphicType;
         if(graphicType != null)
         {
            string path;
            if(this.insetConverter.ConvertAndWriteFile(id, importObject.GetUnique(), out path))
            {
					// WMF and EMF are passed to the image-info request as metafiles.
					var isMetaFile = graphicType == MIFGraphicType.WMF || graphicType == MIFGraphicType.EMF;
               var imageExt = this.extensions[graphicType.Value];

					string  crc, outputFilePath, previewFilePath;
					int pictureId, width, height;
					bool unsupported;
					if(RequestImageInfo(path, isMetaFile, out crc, out pictureId, out unsupported, out outputFilePath, out previewFilePath, out width, out height))
					{
						var pictureSetId = RegisterAndCreateImageInline(path, imageExt, crc, pictureId, isMetaFile, unsupported,
																						width, height, outputFilePath, previewFilePath, importObject.GetUnique());
						pictureSetId.Name = imageNamePrefix + (++this.imageNumber).ToString().PadLeft(3, '0');
						pictureSetId.LimitImageDimensions();
						result.Add(pictureSetId);

						// The |= keeps UpdateRequired true once any import object has changed.
						UpdateRequired |= TagImportObject(importObject, crc, pictureSetId.PictureSetId);
					}
					else
					{
						container.AddWarning(MIFWarning.OtherImageError);
						Console.WriteLine("Warning: inset: {0} Image data could not be converted", id);
					}
            }
            else
            {
					container.AddWarning(MIFWarning.OtherImageError);
					Console.WriteLine("Warning: inset: {0} Bytes could not be converted", id);
				}
			}
         else
         {
				container.AddWarning(MIFWarning.OtherImageError);
				Console.WriteLine("Warning: inset: {0} either there is no data or graphic Type could not be read", id);
			}
			return result;
      }

		private MIFInsetFileNameConverter fileNameConverter;

		/// <summary>
		/// Handles an external file. The device-independent name is converted to a Windows path,
		/// and the file must exist before any image work starts.
		/// </summary>
		public List<SFInline> ConvertPicture(string importObjFileDI, MIFImportObject importObject)
		{
			var result = new List<SFInline>();

			string fileName;
			if(fileNameConverter.ConvertIntoWindowsFileName(importObjFileDI, out fileName))
			{
				if(File.Exists(fileName))
				{
					var isMetafile = SimpleImageHelper.IsMetafile(fileName, out string imageExtension);
               string crc, outputFilePath, previewFilePath;
               bool unsupported;
					string extension = null;
					bool preprocessed = false;
					SFImageInline image = null;
					int pictureSetId, width, height;

					// If the file sits in a shared picture directory of this same database and its
					// set id is known, that set's stored format data is reused instead of
					// measuring the file.
					if(ParseSharedDirInfo(fileName, out pictureSetId, out string languageShort)
						&& allPictureIdsBySetIds.TryGetValue(pictureSetId, out var picturesIds2Ext))
					{
						// FirstOrDefault gives key 0 when no entry has the language, so 0 counts
						// as not found and the file goes through the regular path.
						var picturePath = picturesIds2Ext.FirstOrDefault(pair => pair.Value == languageShort).Key;
						if(picturePath > 0)
						{
							SFImageInline.GetPictureFormatData(picturePath, out extension, out width, out height, out imageExtension);
							image = new SFImageInline(pictureSetId, width, height, true);
							AddPictureIdToList(pictureSetId);
							preprocessed = true;
						}
					}
					if(!preprocessed)
					{
						// nicht id-basiert
						if(RequestImageInfo(fileName, isMetafile, out extension, out pictureSetId, out unsupported, out outputFilePath, out previewFilePath, out width, out height))
						{
							var uniqueId = importObject.GetUnique();
							image = RegisterAndCreateImageInline(fileName, imageExtension, extension, pictureSetId, isMetafile, unsupported,
																			width, height, outputFilePath, previewFilePath, uniqueId);
							image.LimitImageDimensions();
							image.Name = Path.GetFileNameWithoutExtension(fileName);
						}
						else
						{
							container.AddWarning(MIFWarning.OtherImageError);
							Console.WriteLine("Warning: External Image \"{0}\": Data could not be converted", fileName);
						}
					}
					if(image != null)
					{
						result.Add(image);
						UpdateRequired |= TagImportObject(importObject, extension, image.PictureSetId);
					}
				}
				else
				{
					container.AddWarning(MIFWarning.ImagesNotFound);
					Console.WriteLine("Warning: External Image \"{0}\": not found", fileName);
				}
			}
			else
			{
				container.AddWarning(MIFWarning.OtherImageError);
				Console.WriteLine("Warning: External Image \"{0}\": FileName could not be converted", importObjFileDI);
			}

			return result;
		}

		/// <summary>
		/// Returns true if either setter reported a change. Unless crcRegistered is set, it records
		/// the CRC on the object and files the object under it; the set id and the CRC-to-id entry
		/// are written only for ids above 0.
		/// </summary>
		private bool TagImportObject(MIFImportObject importObject, string crc, int pictureSetId, bool crcRegistered = false)
		{
			var result = false;
			if(!crcRegistered)
			{
				result |= importObject.SetPictureCrc(crc);
				crcAndImportObjects.AddSingle(crc, importObject);
			}
			if(pictureSetId > 0)
			{
				result |= importObject.SetPictureSetId(pictureSetId);
				this.pictureCRCsAndIds[crc] = pictureSetId;
			}
			return result;
		}

		/// <summary>
		/// Gives a set id to every object filed under this CRC, plus those filed under the CRCs
		/// listed for it in CrcsOfMergedImages. It passes crcRegistered so no object is registered
		/// twice.
		/// </summary>
		public bool TagImportObject(string crc, int pictureSetId)
		{
			var result = false;
			var importObjectsCollection = new List<MIFImportObject>();
			if(this.crcAndImportObjects.ContainsKey(crc))
			{
				importObjectsCollection.AddRange(this.crcAndImportObjects[crc]);
			}
			if(CrcsOfMergedImages.ContainsKey(crc))
			{
				importObjectsCollection.AddRange(
					this.crcAndImportObjects.Where(pair => this.CrcsOfMergedImages[crc].Contains(pair.Key)).SelectMany(pair => pair.Value));
			}
			if(importObjectsCollection != null)
			{
				foreach(MIFImportObject importObj in importObjectsCollection)
				{
					result |= TagImportObject(importObj, crc, pictureSetId, crcRegistered: true);
				}
			}
			return result;
		}



		private bool ParseSharedDirInfo(string filename, out int pictureSetId, out string languageShort)
		{
			// Matches only when the GUID in the path equals this container's database id.
			if(ParseSharedDirInfo(filename, out Guid databaseId, out pictureSetId, out languageShort))
					return databaseId == container.GetDatabaseId();
			return false;
		}

		/// <summary>
		/// Matches a path whose file sits right under a folder ending in a GUID, with a name ending
		/// in _digits_letters.ext. For example, &lt;guid&gt;\Logo_42_en.png gives set id 42 and
		/// language "en"; the language has 2–10 letters and the extension 2–4.
		/// </summary>
		private static Regex regexSharedPictureFile
			= new Regex($@"(?<{RegexGroup.DatabaseId}>{@"[A-F0-9a-f]{8}-[A-F0-9a-f]{4}-[A-F0-9a-f]{4}-[A-F0-9a-f]{4}-[A-F0-9a-f]{12}"})\\+[^\\]*_(?<{RegexGroup.PictureSetId}>\d+)_(?<{RegexGroup.LanguageShort}>[A-Za-z]{{2,10}})\.[A-Za-z]{{2,4}}\z", RegexOptions.Compiled);

		private enum RegexGroup { DatabaseId, PictureSetId, LanguageShort}

		public static bool ParseSharedDirInfo(string filename, out Guid databaseId, out int pictureSetId)
		{
			return ParseSharedDirInfo(filename, out databaseId, out pictureSetId, out string languageShort);
		}

		/// <summary>
		/// All outputs are reset first, so on false they are Guid.Empty, 0 and null.
		/// </summary>
		private static bool ParseSharedDirInfo(string filename, out Guid databaseId, out int pictureSetId, out string languageShort)
		{
			databaseId = Guid.Empty;
			pictureSetId = 0;
			languageShort = null;
			if(!string.IsNullOrEmpty(filename))
			{
				var match = regexSharedPictureFile.Match(filename);
				if(match.Success
					&& Guid.TryParse(SharedExtensions.Groups(match, RegexGroup.DatabaseId).Value, out databaseId)
					&& int.TryParse(SharedExtensions.Groups(match, RegexGroup.PictureSetId).Value, out pictureSetId)
					&& ((languageShort = SharedExtensions.Groups(match, RegexGroup.LanguageShort).Value) != null))
						return true;
			}
			return false;
		}

		/// <summary>
		/// Links an import object to the picture of its set in the export language. The steps are:
		/// check the set id, look up the image, decide the path, write data in package mode, check
		/// the extension, then reset the object and set its link properties.
		/// </summary>
		public void AddExportImage(MIFImportObject importObject)
		{
			var pictureSetId = importObject.PictureSetId;
			if(pictureSetId < 0)
			{
				Console.WriteLine($"Import Object {importObject.GetUnique()}: No picture set id found");
				// Throws, so a negative id never reaches the lookup; an id of 0 passes on.
				ExportImageException();
			}
			SFImageInline localizedImage;
			try
			{
				// Image data is requested only when linking originals; in package mode
				// PerformImageData writes the data instead. An ArgumentException from the lookup
				// is rethrown as SFMIFException.
				localizedImage = GetLocalizedImageInline(pictureSetId, container.ExportLanguageShort, withData: !createPackage);
			}
			catch(ArgumentException argexcp)
			{
				throw new SFMIFException(argexcp.Message);
			}
			var outputFile = GetImagePath(localizedImage);
			if(createPackage)
				PerformImageData(outputFile, localizedImage);
			var extension = localizedImage.Extension;
			if(extension == null || !extensionsReverse.ContainsKey(extension))
			{
				Console.WriteLine($"Import Object {importObject.GetUnique()}: picture set id: {pictureSetId}: unsupported extension '{extension}'");
				ExportImageException();
			}
			this.fileNameConverter.ConvertFileNamesForExport(outputFile, out string localFileName, out string localPath);
			importObject.ResetForExport();
			importObject.SetLinkFileProperties(localFileName, localPath, extensionsReverse[extension]);
		}


		/// <summary>
		/// Writes each picture set at most once for this converter; FileMode.Create overwrites an
		/// existing file at the path.
		/// </summary>
		private void PerformImageData(string path, SFImageInline localizedImage)
		{
			if(!exportPictureSetIds.Contains(localizedImage.PictureSetId))
			{
				using(var outputFileStream = new FileStream(path, FileMode.Create))
				{
					localizedImage.LoadImageIntoStream(outputFileStream);
				}
				exportPictureSetIds.Add(localizedImage.PictureSetId);
			}
		}

		/// <summary>
		/// Without a package the image's original file path is linked; with one, the path is its
		/// output file name inside the Images folder.
		/// </summary>
		private string GetImagePath(SFImageInline localizedImage)
		{
			string outputFile;
			if(!this.createPackage)
			{
				outputFile = localizedImage.FilePathOriginal;
			}
			else
			{
				var outputDir = this.ImagesExportDirectory;
            outputFile = Path.Combine(outputDir, localizedImage.GetOutputFileName(true));
			}
			return outputFile;
		}

		private static void ExportImageException()
		{
			throw new SFMIFException(XamlInterfaceResources.MIFPictureConverter_ExCouldNotExportAllImages);
		}

		/// <summary>
		/// After a successful base request, the converted and preview files are handed to the
		/// container under the CRC.
		/// </summary>
		protected override bool RequestImageInfo(string filePath, bool isMetafile, out string crc, out int pictureId, out bool unsupported, out string convertedFilePath, out string previewFilePath, out int width,
			out int height)
		{
			var result = base.RequestImageInfo(filePath, isMetafile, out crc, out pictureId, out unsupported, out convertedFilePath, out previewFilePath, out width, out height);
			if(result)
			{
				container.RegisterImageTempFiles(crc, convertedFilePath, previewFilePath);
			}
			return result;
		}

		internal bool ConvertIntoWindowsFileName(string deviceIndependentFilename, out string windowsFileName)
		{
			return this.fileNameConverter.ConvertIntoWindowsFileName(deviceIndependentFilename, out windowsFileName);
		}
	}
}
