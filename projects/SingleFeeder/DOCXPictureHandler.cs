/*
 * Moves pictures between Word DOCX documents and the picture store kept by BasicPictureConverter.
 * On import, ExtractImage calls GetImageLocation to read a Drawing, VML Picture or EmbeddedObject
 * into a DOCXPictureInfo. It then reads the image from a linked file, a download or an embedded
 * part, registers it as an SFImageInline, sizes it, and puts an SF_IMG_CRC or SF_IMG_ID field
 * before the picture; AssignPictureSetIds later turns the CRC marks into SF_IMG_ID fields. On
 * export, paragraphs buffer picture elements, and GetReplacedDrawing either repoints a buffered
 * element through SetImageLocation or builds a new inline Drawing with CreateNewDrawing. Caches
 * keyed by part URI and picture set id make each image part and relationship get added only once
 * per part, and replacedEmbeddedImageIds lets RemoveUnusedImageParts delete image parts nothing
 * refers to any more.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Drawing.Wordprocessing;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Vml;
using DocumentFormat.OpenXml.Wordprocessing;
using SingleFeeder;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Drawing = DocumentFormat.OpenXml.Wordprocessing.Drawing;
using Picture = DocumentFormat.OpenXml.Wordprocessing.Picture;
using Run = DocumentFormat.OpenXml.Wordprocessing.Run;
using Shape = DocumentFormat.OpenXml.Vml.Shape;
using Extent = DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent;
using Path = System.IO.Path;

namespace SingleFeeder
{
	/// <summary>
	/// ImageHandler class is used to
	/// register images and add images to
	/// DOCX elements.
	/// </summary>
	public class DOCXPictureHandler : BasicPictureConverter
	{
		/// <summary>
		/// Group names used both to build regexShapeDimensions and to read its matches, so the
		/// pattern and the lookups in ExtractImage always use the same names.
		/// </summary>
		private const string strHeight = "height";
		private const string strWidth = "width";
		private const string strValue = "value";
		private const string strUnit = "unit";

		/// <summary>
		/// Image Format strings
		/// </summary>
		private const string oldFieldCodeCRCPrefix = "SF_IMG_CRC:";

		/// <summary>
		/// Start of a picture set id field code in the older format; IsOldPictureSetIdFieldCode
		/// only accepts text longer than this prefix, so the prefix on its own does not count.
		/// </summary>
		private const string oldFieldCodePictureSetIdPrefix = "SF_IMG_ID:";

		private const string imagePartMimeType = "image/jpeg";

		/// <summary>
		/// Dictionary of Image RelationsipIDs per OpenXmlPart per PictureSetID to prevent
		/// adding the same image multiple times to the same part
		/// </summary>
		private Dictionary<string, Dictionary<int, string>> imageRelationshipIds = new Dictionary<string, Dictionary<int, string>>();

		/// <summary>
		/// Dictionary of ImagePart Elements per PictureSetID to prevent
		/// loading the same image from external link multiple times
		/// </summary>
		private Dictionary<int, ImagePart> imagePartsPerPictureSet = new Dictionary<int, ImagePart>();

		/// <summary>
		/// Dictionary of ImagePart PackageParsts per PictureSetID to prevent
		/// loading the same image from embedded variable multiple times
		/// </summary>
		private Dictionary<int, PackagePart> imageDataPartsPerPictureSet = new Dictionary<int, PackagePart>();

		/// <summary>
		/// Dictionary of Unknown/Unsupported Images with CRC as keys
		/// </summary>
		private Dictionary<string, SFImageInline> unknownUnsupportedImages = new Dictionary<string, SFImageInline>();

		/// <summary>
		/// Dictionary of Unknown/Unsupported Images with CRC as keys
		/// </summary>
		public Dictionary<string, SFImageInline> UnknownUnsupportedImages
		{
			// Returns the live dictionary, not a snapshot, so callers see entries that
			// RegisterUnsupportedImage adds in later imports.
			get
			{
				return unknownUnsupportedImages;
			}
		}

		/// <summary>
		/// Dictionary of unknown Metafiles with CRC as keys
		/// </summary>
		private Dictionary<string, SFImageInline> unknownMetafiles = new Dictionary<string, SFImageInline>();

		/// <summary>
		/// Dictionary of unknown Metafiles with CRC as keys
		/// </summary>
		public Dictionary<string, SFImageInline> UnknownMetafiles
		{
			// Returns the live dictionary that RegisterMetafile fills, keyed by CRC32.
			get
			{
				return unknownMetafiles;
			}
		}

		/// <summary>
		/// Dictionary of embedded objects as TempFileen stored on disk
		/// and opened with streams: describing URI : Temporary File path
		/// </summary>
		private Dictionary<string, string> tempFileNamesForEmbeddedObjects = new Dictionary<string, string>();

		/// <summary>
		/// Gives the current database id; a satellite tag in a picture description is honoured only
		/// when its id matches this one.
		/// </summary>
		private IDatabaseCommands dbCommands;
		/// <summary>
		/// Converts VML style lengths with a SizeUnit into pixels while ExtractImage reads shape
		/// dimensions.
		/// </summary>
		private IHelperFunctions helper;

		/// <summary>
		/// Image Helper
		/// </summary>
		private SimpleImageHelper imageHelper = new SimpleImageHelper(null, SimpleImageHelper.DefaultMaxDisplayFileSize);

		/// <summary>
		/// Dictionary of downloaded Images
		/// </summary>
		private Dictionary<string, string> downloadedImages = new Dictionary<string, string>();

		/// <summary>
		/// Supplies the import/export mode, the document directories, the EmbedImages switch, the
		/// main part and the package that the image parts live in.
		/// </summary>
		private DOCXContainer container;

		/// <summary>
		/// When this is null, ExtractImage and PerformEmbeddedImage use the current thread's
		/// dispatcher instead; both run their work synchronously through Invoke.
		/// </summary>
		private Dispatcher parentDispatcher;

		/// <summary>
		/// Matches one VML style length. For "width:12.5" followed directly by a SizeUnit name, the
		/// width group succeeds, value is "12.5" and unit holds that name. A length with no unit
		/// name does not match at all, because the unit group is required.
		/// </summary>
		private static Regex regexShapeDimensions = new Regex(String.Format(@"((?<{0}>{0})|(?<{1}>{1})):(?<{2}>\d+\.*\d*)(?<{3}>({4}))", strWidth, strHeight, strValue, strUnit, String.Join("|", Enum.GetNames(typeof(SizeUnit)))));

		/// <summary>
		/// Relationship type used for new external image links when the element has no existing
		/// relationship whose type could be kept.
		/// </summary>
		private static string uriImageRelationshipType2006 = DOCXContainer.UriConcat("http://schemas.openxmlformats.org/officeDocument/2006/relationships", "image");

		private static string uriOleObjectRelationshipType2006 = DOCXContainer.UriConcat("http://schemas.openxmlformats.org/officeDocument/2006/relationships", "oleObject");

		/// <summary>
		/// Bound to the "a" prefix on the graphic and frame-lock elements that CreateNewDrawing
		/// builds.
		/// </summary>
		private static string uriDrawing2006Main = DOCXContainer.UriConcat("http://schemas.openxmlformats.org/drawingml/2006", "main");

		/// <summary>
		/// Serves both as the GraphicData Uri that marks picture content and as the namespace bound
		/// to the "pic" prefix.
		/// </summary>
		private static string uriDrawing2006Picture = DOCXContainer.UriConcat("http://schemas.openxmlformats.org/drawingml/2006", "picture");

		/// <summary>
		/// Namespace bound to the "a14" prefix of the UseLocalDpi extension in new drawings.
		/// </summary>
		private static string uriDrawing2010Main = DOCXContainer.UriConcat("http://schemas.microsoft.com/office/drawing/2010", "main");

		/// <summary>
		/// Maps an upper-case file extension to the ImagePart type used when embedding.
		/// GetImagePartType upper-cases before the lookup, so keys must stay upper-case; extensions
		/// not listed here fall back to JPEG.
		/// </summary>
		private static Dictionary<string, ImagePartType> imagePartTypeMapping = new Dictionary<string, ImagePartType>
		{
			 { "BMP", ImagePartType.Bmp },
			 { "DIB", ImagePartType.Bmp },
			 { "RLE", ImagePartType.Bmp },
			 { "JPG", ImagePartType.Jpeg } ,
			 { "JPEG", ImagePartType.Jpeg } ,
			 { "JPE", ImagePartType.Jpeg } ,
			 { "JFIF", ImagePartType.Jpeg } ,
			 { "GIF", ImagePartType.Gif } ,
			 { "TIF", ImagePartType.Tiff } ,
			 { "TIFF", ImagePartType.Tiff } ,
			 { "PNG", ImagePartType.Png } ,
			 { "WMF", ImagePartType.Wmf } ,
			 { "EMF", ImagePartType.Emf } ,
		};

		/// <summary>
		/// The length of image Format strings
		/// </summary>
		static readonly int fcCRCPrefixLength = oldFieldCodeCRCPrefix.Length;

		/// <summary>
		/// Worked out once so the field code checks and Substring calls do not measure the prefix
		/// again each time.
		/// </summary>
		static readonly int fcPictureSetIdPrefixLength = oldFieldCodePictureSetIdPrefix.Length;

		/// <summary>
		/// The size for one inch. 1 inch = 2.54cm.
		/// Sizer to calculate the image size.
		/// <remarks>
		/// SF Formats (e.g. PDF or RES) uses 72 pixel per
		/// inch, whereas <see cref="PresentationSource.CompositionTarget"/>
		/// expects 96 pixel per inch, meaning 1 inch can hold 96 pixel.
		/// The following resizing is not necessary since 
		/// XPS doesn't support images in its own format.
		/// </remarks>
		/// </summary>
		private static int wordEMUSizer = 914400;

		/// <summary>
		/// Per part, the relationship ids of embedded images that GetImageLocation read.
		/// RemoveUnusedImageParts walks these afterwards and deletes images that are no longer
		/// referenced.
		/// </summary>
		private Dictionary<OpenXmlPart, HashSet<string>> replacedEmbeddedImageIds;

		/// <summary>
		/// Element types which encapsulate pictures
		/// </summary>
		public static readonly Type[] pictureElementTypes = new Type[] { typeof(Drawing), typeof(Picture), typeof(EmbeddedObject) };

		/// <summary>
		/// Constructor
		/// </summary>
		public DOCXPictureHandler(DOCXContainer container,
			Dictionary<string, int> allPictureIdsByCRC, 
			Dictionary<int, Dictionary<int, string>> allPictureIdsBySetIds,
			Dispatcher parentDispatcher)
			: base(DocumentType.DOCX, container, new SFImageManager(), EnterNameForNewImage.GetDummy(), allPictureIdsByCRC, allPictureIdsBySetIds)
		{
			this.dbCommands = SF_Resolver.Resolve<IDatabaseCommands>();
			this.helper = SF_Resolver.Resolve<IHelperFunctions>();
			this.container = container;
			this.parentDispatcher = parentDispatcher;
			// Services come from SF_Resolver rather than from parameters; the base class gets a
			// fresh SFImageManager and the dummy from EnterNameForNewImage.GetDummy().
			this.replacedEmbeddedImageIds = new Dictionary<OpenXmlPart, HashSet<string>>();
		}

		#region Element Extraction Methods
		/// <summary>
		/// Gets a child element with a picture in given run
		/// </summary>
		/// <param name="run">the run to search in</param>
		/// <returns>the element containing a picture</returns>
		public OpenXmlElement GetchildWithPicture(Run run)
		{
			// Checks in a fixed order (DrawingML drawing, then embedded OLE object, then VML
			// picture), so a run holding several kinds yields the Drawing; returns null when the
			// run has none.
			OpenXmlElement iType = run.Descendants<Drawing>().FirstOrDefault();
			if (iType == null)
			{
				iType = run.Descendants<EmbeddedObject>().FirstOrDefault();
			}
			if (iType == null)
			{
				iType = run.Descendants<Picture>().FirstOrDefault();
			}
			return iType;
		}

		/// <summary>
		/// Imports one picture element, or on export only buffers it. Failures inside the
		/// dispatcher delegate are stored as an error message and thrown as DOCXException once
		/// Invoke returns. The method therefore returns true, returns false when the picture
		/// location cannot be resolved, or throws. isAnchor tells whether the Drawing was anchored
		/// instead of inline.
		/// </summary>
		public bool ExtractImage<TPic>(DOCXRun run, DOCXParagraph paragraph, DOCXRunDataContainer data, TPic pic, out bool isAnchor, out bool abort)
			where TPic : OpenXmlElement
		{
			// Compares the exact runtime type, so only Drawing, Picture and EmbeddedObject
			// themselves pass; any other element throws ArgumentException.
			if (!pictureElementTypes.Contains(pic.GetType()))
			{
				throw new ArgumentException("GetImageLocation<TPic>: pic must be one of the following: " + string.Join(", ", pictureElementTypes.Select(t => t.Name).ToArray()));
			}

			// The delegate cannot assign out parameters, which C# forbids inside anonymous
			// methods, so it writes these locals and they are copied to the outs after Invoke.
			bool _isAnchor = false;
			isAnchor = false;
			bool _abort = false;
			abort = false;
			bool ret = true;
			string _error = null;

			Drawing drawing = null;

			try
			{
				// Document access is marshalled to the parent dispatcher when one was given,
				// otherwise to the calling thread's own dispatcher.
				var dispatcher = parentDispatcher != null ? parentDispatcher : Dispatcher.CurrentDispatcher;

				dispatcher.Invoke(DispatcherPriority.Normal,
				new Action(delegate
				{
					try
					{
						// Import path when the run carries no picture set id field (0 or negative)
						// or the container is importing. For example, set id 42 during export goes
						// to the buffering branch instead.
						if (data.FieldPictureSetId <= 0 || !container.IsExport)
						{//Import
							PackagePart imagePart = null;

							DOCXPictureInfo<TPic> pictureInfo;
							// An unresolvable location is not treated as an error: ret becomes
							// false and ExtractImage returns false without throwing.
							if (!GetImageLocation(pic, data, container.GetParentPart(pic), out pictureInfo))
							{
								ret = false;
								return;
							}


							// The linked URI wins for the display file name. Example: relative
							// "media/my%20pic.png" splits to "my%20pic.png" and decodes to "my
							// pic.png"; an absolute URI uses its last segment.
							Uri uri = pictureInfo.UriLinked == null ? pictureInfo.UriEmbedded : pictureInfo.UriLinked;
							string originalFileName = HttpUtility.UrlDecode(
								uri.IsAbsoluteUri ? uri.Segments.Last() : uri.OriginalString.Split('/').Last());
							string extFromMetafileName;
							// The extension found here is also used for the downloaded temp file
							// name and for registration.
							bool isMetafile = imageHelper.IsMetafile(originalFileName, out extFromMetafileName);

							string extPresentationImageFileName = null;
							int id = 0;


							int originalWidth = 0;
							int originalHeight = 0;

							string resolution = string.Empty;
							string colorSchema = string.Empty;

							bool isUnsupportedImage = false;



							string filePath = null;

							DocumentFormat.OpenXml.Drawing.Pictures.NonVisualDrawingProperties nonVisualDrawingProperties = null;

							//try to get SatellitePictureIds
							int pictureId = -1;
							int pictureSetId = -1;

							DocProperties docProp = null;

							pictureInfo.Get(out docProp);

							// A satellite image carries a tag from this same database in its
							// description; its file is not read again, and only the existing
							// picture set is referenced.
							bool isSatelliteImage = GetSatellitePictureIds(docProp, out pictureSetId, out pictureId);

							if (!isSatelliteImage) //generic Image
							{
								if (pictureInfo.IsLinked)
								{
									string filePathLinked = "";

									if (pictureInfo.UriLinked != null)
									{
										if (pictureInfo.UriLinked != null && !pictureInfo.UriLinked.IsAbsoluteUri)
										{
											//Relative
											string filePath2 = string.IsNullOrEmpty(container.ImportDirectory) ? container.ExportDirectory : container.ImportDirectory;
											if (string.IsNullOrEmpty(filePath2))
											{
												_error = "Fehler beim Analysieren eines externen Bildes: Kein Dokumentenordner bekannt. Bitte Informieren Sie die Hersteller";
												return;
											}

											// Example: directory D and link "img%20a.png" give D
											// combined with "img a.png".
											filePathLinked = Path.Combine(filePath2, HttpUtility.UrlDecode(pictureInfo.UriLinked.OriginalString));
										}
										else if (pictureInfo.UriLinked.IsFile && pictureInfo.UriLinked.IsAbsoluteUri)
										{
											//absolute
											filePathLinked = HttpUtility.UrlDecode(pictureInfo.UriLinked.AbsolutePath);
										}
										else
										{
											//Http(s)
											try
											{
												// Web links are downloaded to a temp file;
												// DownloadExternalImage caches the result per URI
												// string, so a repeated link is fetched only once.
												filePathLinked = DownloadExternalImage(pictureInfo.UriLinked, extFromMetafileName);
											}
											catch (System.Net.WebException)
											{
												// An unreachable link is an error only when there is
												// no embedded copy; otherwise the picture falls back
												// to its embedded data.
												filePathLinked = null;
												if (!pictureInfo.IsEmbedded)
												{
													_error = string.Format("Fehler beim Analysieren eines externen Bildes: Das Bild mit der Webadresse \"{0}\" ist nicht erreichbar. Bitte prüfen Sie Ihre Internetverbindung oder stellen Sie sicher, dass das Bild noch online verfügbar ist. Entfernen Sie andernfalls den Link aus Ihrem Word-Dokument und probieren Sie es erneut", pictureInfo.UriLinked.OriginalString);
													return;
												}

												pictureInfo.IsLinked = false;
											}
										}
									}
									else
									{
										// Flagged as linked but with no URI, so the picture is
										// treated as unlinked; this happens for a Drawing that has
										// both Embed and Link, because GetImageLocation only fills
										// UriLinked when the picture is not embedded.
										pictureInfo.IsLinked = false;
									}

									// Only a file that exists is analysed; RequestImageInfo from
									// the base class fills id, format, resolution, colour scheme
									// and original size.
									if (!string.IsNullOrEmpty(filePathLinked) && File.Exists(filePathLinked))
									{
										if (RequestImageInfo(filePathLinked, isMetafile, out extPresentationImageFileName, out id, out isUnsupportedImage, out resolution, out colorSchema, out originalWidth, out originalHeight))
										{
											filePath = filePathLinked;
										}
										else
										{
											_error = string.Format("Das externe Bild/Objekt \"{0}\" konnte nicht gelesen oder umgewandelt werden. Bitte informieren Sie den Hersteller.", originalFileName);
											return;
										}
									}
									else
									{
										// A missing linked file is fatal only without an embedded
										// copy; otherwise the embedded data is used.
										if (!pictureInfo.IsEmbedded)
										{
											Console.WriteLine("DOCXPictureHandler.ExtractImage(): Could not find the external Image \"{0}\"", pictureInfo.UriLinked);
											_error = string.Format("Das externe Bild \"{0}\" aus dem Word-Dokument kann nicht gefunden werden. Bitte kontrollieren Sie die Bilder in Ihrem Word-Dokument.", originalFileName);
											return;
										}
										else
										{
											pictureInfo.IsLinked = false;
										}
									}
								}


								if (pictureInfo.IsEmbedded)
								{
									imagePart = pictureInfo.ImageDataPart;

									// Embedded data is copied to a temp file once per part URI, so
									// the same part referenced by several pictures is written only
									// once.
									if (!tempFileNamesForEmbeddedObjects.ContainsKey(pictureInfo.UriEmbedded.OriginalString))
									{
										using (Stream stream = imagePart.GetStream())
										{
											filePath = TempFileManager.GetTempFileName();
											using (FileStream fileStream = File.OpenWrite(filePath))
											{
												// Rewinds the part stream so the whole image is
												// copied even if the stream was read before.
												stream.Seek(0, SeekOrigin.Begin);
												stream.CopyTo(fileStream);

												tempFileNamesForEmbeddedObjects.Add(pictureInfo.UriEmbedded.OriginalString, filePath);
											}
										}
									}
									else //same embedded image already handled
									{
										filePath = tempFileNamesForEmbeddedObjects[pictureInfo.UriEmbedded.OriginalString];
									}

									// Embedded data is analysed even when a linked file was
									// already read, so the embedded copy's info is the one that
									// wins.
									if (!RequestImageInfo(filePath, isMetafile, out extPresentationImageFileName, out id, out isUnsupportedImage, out resolution, out colorSchema, out originalWidth, out originalHeight))
									{
										_error = string.Format("Das eingebettete Bild/Objekt \"{0}\" konnte nicht gelesen oder umgewandelt werden. Bitte informieren Sie den Hersteller.", originalFileName);
										return;
									}
								}
							}

							// Neither source is left after the fallbacks above, so the picture
							// cannot be imported.
							if (!pictureInfo.IsEmbedded && !pictureInfo.IsLinked)
							{
								_error = string.Format("Das Bild \"{0}\" konnte nicht gelesen werden", originalFileName);
								return;
							}


							// The display size comes from the DrawingML extent in EMU or from the
							// VML style; when neither gives both sides, the original pixel size is
							// used below.
							long newPicWidth = 0,
								newPicHeight = 0;
							int w = 0, h = 0;

							//try to query image dimensions in <pic.
							pictureInfo.Get(out drawing);

							Shape shape;
							pictureInfo.Get(out shape);

							if (drawing != null)
							{
								Extent ext = null;
								if (drawing.Inline != null)
								{
									ext = drawing.Inline.Extent;
								}
								else if (drawing.Anchor != null)
								{
									// Only the anchored case sets the flag; an inline drawing
									// leaves isAnchor false.
									_isAnchor = true;
									ext = drawing.Anchor.Extent;
								}
								if (ext != null)
								{
									newPicWidth = ext.Cx;
									newPicHeight = ext.Cy;
								}
								// Example: an extent of 1905000 EMU becomes 200 px at 9525 EMU per
								// pixel.
								w = EmuToPixels(newPicWidth);
								h = EmuToPixels(newPicHeight);
							}

							else if (shape != null && shape.Style != null && shape.Style.HasValue)
							{
								// Each width or height match overwrites the earlier value, so the
								// last occurrence in the style wins.
								foreach (Match m in regexShapeDimensions.Matches(shape.Style.Value))
								{
									if (Double.TryParse(m.Groups[strValue].Value, System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo, out double val))
									{

										if (m.Groups[strUnit].Success && Enum.TryParse<SizeUnit>(m.Groups[strUnit].Value, out SizeUnit unit))
										{
											val = helper.ToPixels(val, unit);//using word resolution 
										}

										if (m.Groups[strWidth].Success)
										{
											// The cast truncates, so 75.9 px becomes 75.
											w = (int)val;
										}
										else if (m.Groups[strHeight].Success)
										{
											h = (int)val;
										}
									}
								}
							}

							if (isSatelliteImage)
							{
								// A satellite image makes a new inline for its existing set, with
								// the original size from RequestImageInfo; for these images that
								// is still 0 because the file is not read. The set id is added to
								// the base class list with picture id -1.
								run.ImageInline = new SFImageInline(pictureSetId, originalWidth, originalHeight, true);
								AddPictureIdToList(pictureSetId, -1);
							}
							else
							{
								// Registers the file through the base class, which gives the
								// inline its CRC32 and other data used below.
								SFImageInline iI = RegisterAndCreateImageInline(
								filePath,
								extFromMetafileName,
								extPresentationImageFileName,
								id,
								isMetafile,
								isUnsupportedImage,
								originalWidth,
								originalHeight,
								resolution,
								colorSchema,
								0);

								//set updating Image as referenced Image of current run
								run.ImageInline = iI;
							}

							//create required Image tag


							string name = null;

							//try using the image name declared in the document
							GraphicData graphicData;
							// Name lookup only applies to DrawingML content; VML pictures have no
							// graphic data and fall back to the file name.
							pictureInfo.Get(out graphicData);
							if (graphicData != null)
							{
								if (nonVisualDrawingProperties == null)
								{
									pictureInfo.Get(out nonVisualDrawingProperties);
								}
								if (nonVisualDrawingProperties != null)
								{
									name = nonVisualDrawingProperties.Name;
								}
							}

							if (!string.IsNullOrEmpty(name))
							{//If there is a valid description, the application should use it as image tag name, overriding any file name.
								// Only the base name is kept, so "logo.png" becomes "logo".
								run.ImageInline.Name = Path.GetFileNameWithoutExtension(name);
							}

							else
							{//otherwise the image file name of the Shape should be used as image tag name
								run.ImageInline.Name = Path.GetFileNameWithoutExtension(originalFileName);
							}

							// Unsupported images are collected by CRC only while they have no
							// picture set id; RegisterUnsupportedImage keeps the first inline seen
							// for a CRC.
							if (isUnsupportedImage)
								RegisterUnsupportedImage(run.ImageInline);

							// Both sides must be positive, otherwise the original size is used; a
							// style that gives only a width is ignored.
							if (w > 0 && h > 0)
							{
								run.ImageInline.Scale(w, h);
							}
							else
							{
								run.ImageInline.Scale(originalWidth, originalHeight);
							}

							if (!isSatelliteImage)
							{
								// Puts an SF_IMG_CRC field before the picture and stores the CRC
								// as an attribute on the run it returns; AssignPictureSetIds later
								// finds runs by this attribute.
								string crc32 = run.ImageInline.CRC32;
								Run fieldRun = DOCXFieldInfo.InsertSFIdFieldRuns(run.Run, SFDocVariableType.SF_IMG_CRC, crc32, DOCXFieldInfo.InsertFieldRunMethod.BeforeAnchorReturnFirstRun);
								ContentControlExtensions.SetAttribute(fieldRun, SFDocVariableType.SF_IMG_CRC.ToString(), crc32);
							}
							else
							{
								DOCXFieldInfo.InsertSFIdFieldRuns(run.Run, SFDocVariableType.SF_IMG_ID, pictureSetId, DOCXFieldInfo.InsertFieldRunMethod.BeforeAnchorReturnFirstRun);
							}

						}
						else
						{//Export
							// Export only stores the element for GetReplacedDrawing. The id is
							// then reset so that the next picture in the same run data is not tied
							// to the same set.
							paragraph.BufferPictureElement(data.FieldPictureSetId, pic);
							data.FieldPictureSetId = 0;
						}
					}
					catch (Exception e)
					{
						// Any failure inside the delegate, including a missing external
						// relationship, ends as the generic corrupted-document message.
						Console.WriteLine("ExtractImage Delegate: Error\r\n{0}", e);
						if (e.InnerException != null)
						{
							Console.WriteLine("Inner Exception:\r\n{0}", e.InnerException);
						}

						_error = XamlInterfaceResources.msg_CorruptedDocument;

						return;
					}

				}));

				abort = _abort;
				if (abort)
				{
					return false;
				}
				// isAnchor is published only after the delegate finished and no abort was
				// reported.
				isAnchor = _isAnchor;
			}
			catch (OutOfMemoryException e)
			{
				Console.WriteLine("OutOfMemoryException in DOCXPictureHandler.ExtractImage:\r\n\r\n" + e);
				throw new DOCXException(SharedTextResources.DOCXPictureHandler_msgImageImportErrorNotEnoughRAM);
			}
			catch (Exception e)
			{
				Console.WriteLine("Error in DOCXPictureHandler.ExtractImage:\r\n\r\n" + e);
				throw new DOCXException(SharedTextResources.DOCXPictureHandler_msgImageImportErrorGeneric);
			}

			// Thrown outside the try, so the specific message is not replaced by the generic one
			// from the catch above.
			if (_error != null)
			{
				throw new DOCXException(_error);
			}
			return ret;
		}

		/// <summary>
		/// Downloads a web image once per URI string into a temp file named from a new GUID and the
		/// extension. A WebException reaches the caller, and failed downloads are not cached.
		/// </summary>
		private string DownloadExternalImage(Uri uri, string extension)
		{
			if (downloadedImages.ContainsKey(uri.OriginalString))
			{
				return downloadedImages[uri.OriginalString];
			}


			string filePath = String.Join(".", new Object[] { Guid.NewGuid(), extension });
			filePath = Path.Combine(TempFileManager.GetTempPath(), filePath);

			using (System.Net.WebClient webClient = new System.Net.WebClient())
			{
				webClient.DownloadFile(uri.OriginalString, filePath);
			}

			downloadedImages[uri.OriginalString] = filePath;

			return filePath;
		}

		/// <summary>
		/// Returns true only when the description parses as a satellite tag and its database id
		/// equals the current database. Without a description both outs stay -1.
		/// </summary>
		private bool GetSatellitePictureIds(DocProperties docProperties, out int pictureSetId, out int pictureId)
		{
			pictureId = -1;
			pictureSetId = -1;
			if (docProperties != null && docProperties.Description != null)
			{
				string desc = docProperties.Description.Value;
				return imageHelper.ParseSatelliteImageTag(desc, out Guid dbId, out pictureSetId, out pictureId) && dbId == dbCommands.GetDatabaseId(false);
			}
			return false;
		}

		/// <summary>
		/// Images that already belong to a picture set are never listed as unknown; for a repeated
		/// CRC the first inline is kept.
		/// </summary>
		private void RegisterUnsupportedImage(SFImageInline imageInline)
		{
			if (imageInline.PictureSetId <= 0)
			{
				if (!unknownUnsupportedImages.ContainsKey(imageInline.CRC32))
				{
					unknownUnsupportedImages.Add(imageInline.CRC32, imageInline);
				}
			}
		}

		/// <summary>
		/// Same rule as for unsupported images: only metafiles without a picture set id, and only
		/// the first one per CRC.
		/// </summary>
		private void RegisterMetafile(SFImageInline metafileImage)
		{
			if (metafileImage.PictureSetId <= 0)
			{
				if (!unknownMetafiles.ContainsKey(metafileImage.CRC32))
				{
					unknownMetafiles.Add(metafileImage.CRC32, metafileImage);
				}
			}
		}

		/// <summary>
		/// Help Method to calculate a length in px for
		/// DOCX and PDF Exports
		/// </summary>
		/// <param name="emu">length in EMU Size</param>
		/// <returns>length in px</returns>
		public static int EmuToPixels(long emu)
		{
			if (emu != 0)
			{
				// Uses decimal to avoid rounding drift at 96 px per inch. Example: 914400 EMU is
				// 96 px, and 1905000 EMU is 200 px.
				var inPx = (int)Math.Round((Decimal)emu * (Decimal)96 / (Decimal)wordEMUSizer);
				return inPx;
			}
			return 0;
		}
		#endregion Element Extraction Methods



		#region set image locations

		/// <summary>
		/// Points an existing picture element at the given image. Returns false when there is no
		/// original path and embedding is off, when the element is a VML OLE object or picture, or
		/// when no blip is found. GetReplacedDrawing then builds a new Drawing. Returns true when
		/// the blip now refers to the image, or when it already linked to the cached relationship.
		/// </summary>
		private bool SetImageLocation<TPic>(
			 DOCXPictureInfo<TPic> pictureInfo,
			OpenXmlPart parentPart,
			SFImageInline image)
			 where TPic : OpenXmlElement
		{
			bool embedImages = container.EmbedImages;

			if (!string.IsNullOrEmpty(image.FilePathOriginal) || embedImages)
			{
				string rId = GetBufferedImageRelationshipId(parentPart, image);

				ExternalRelationship externalImageRelationship = null;
				ImagePart imagePart = null;


				// Rewrites unless the picture is linked and its existing external relationship id
				// already equals the id cached for this part and set; the assignment inside the
				// condition keeps that relationship for reuse below.
				if (embedImages || (externalImageRelationship = pictureInfo.ExternalImageRelationship) == null || rId != externalImageRelationship.Id)
				{
					DocumentFormat.OpenXml.Vml.Office.OleObject oleObject;
					pictureInfo.Get(out oleObject);
					// VML elements are not rewritten here; the false result makes the caller
					// replace them with a newly built Drawing.
					if (oleObject != null)
					{
						return false;//OleObjects are not supported
					}

					pictureInfo.Get(out oleObject);
					if (oleObject != null)
					{
						return false;//OleObjects are not supported
					}

					Picture pictPicture;
					pictureInfo.Get(out pictPicture);
					if (pictPicture != null)
					{
						return false;
					}

					if (!embedImages)
					{
						PerformExternalImageRelationship(parentPart, image, ref externalImageRelationship, ref rId);
					}
					else
					{
						PerformEmbeddedImage(parentPart, image, ref imagePart, ref rId);
					}


					Blip blip;
					pictureInfo.Get(out blip);

					// The blip holds either Embed or Link, so the other attribute is cleared to
					// keep Word from seeing both.
					if (blip != null)
					{
						blip.Embed = embedImages ? rId : null;
						blip.Link = embedImages ? null : rId;
					}
					else
					{
						return false;
					}

					// Updates the info to match the new target, including the package part cached
					// for this picture set when embedding.
					pictureInfo.IsEmbedded = embedImages;
					pictureInfo.ExternalImageRelationship = externalImageRelationship;
					pictureInfo.ImageDataPart = GetBufferedImageDataPart(image);
					pictureInfo.IsLinked = true;
					return true;
				}
				return true;
			}

			return false;
		}

		/// <summary>
		/// Keeps one ImagePart per picture set, created under the main part and related from other
		/// parts as needed. Returns at once when both the part and this parent part's relationship
		/// id are already cached.
		/// </summary>
		private void PerformEmbeddedImage(OpenXmlPart parentPart, SFImageInline image, ref ImagePart imagePart, ref string rId)
		{
			imagePart = GetBufferedImagePart(image);
			rId = GetBufferedImageRelationshipId(parentPart, image);

			if (!string.IsNullOrEmpty(rId) && imagePart != null)
			{
				return;
			}


			if (imagePart == null)
			{
				ImagePartType ipt = GetImagePartType(image);
				// New parts are typed from the image extension; the image bytes are loaded and fed
				// on the dispatcher.
				ImagePart newImagePart = imagePart = container.MainPart.AddImagePart(ipt);

				var dispatcher = parentDispatcher != null ? parentDispatcher : Dispatcher.CurrentDispatcher;


				dispatcher.Invoke(DispatcherPriority.Normal,
				 new Action(delegate
				 {
					 using (MemoryStream ms = new MemoryStream())
					 {
						 image.LoadImageIntoStream(ms);
						 // Rewinds the memory stream, since FeedData reads from the current
						 // position.
						 ms.Seek(0, SeekOrigin.Begin);
						 newImagePart.FeedData(ms);
					 }
				 }));
			}

			// Relates the shared image part to this parent part and caches the id, so later
			// pictures of the same set in this part reuse it.
			imagePart = parentPart.AddPart(imagePart);


			rId = parentPart.GetIdOfPart(imagePart);
			SetBufferedImageRelationshipId(parentPart, image, rId, imagePart);
		}

		private ImagePartType GetImagePartType(SFImageInline image)
		{
			// Example: "png" becomes "PNG" and maps to Png; an unknown extension or an empty one
			// gives Jpeg.
			var extension = image.Extension;
			if (!string.IsNullOrEmpty(extension))
			{
				extension = extension.ToUpper();

				if (imagePartTypeMapping.ContainsKey(extension))
				{
					return imagePartTypeMapping[extension];
				}
			}
			return ImagePartType.Jpeg;
		}

		/// <summary>
		/// Links the image file as an external relationship of the parent part. The type of an
		/// existing relationship is kept, otherwise the 2006 image type is used.
		/// </summary>
		private void PerformExternalImageRelationship(OpenXmlPart parentPart, SFImageInline image, ref ExternalRelationship externalImageRelationship, ref string rId)
		{
			string uriString = externalImageRelationship != null ? externalImageRelationship.RelationshipType : uriImageRelationshipType2006;
			bool deleted = false;
			bool externalImageRelationshipSet = false;

			Uri urlLink = new Uri(image.FilePathOriginal);

			// Decodes the absolute URI and then escapes only spaces again. Example: a path
			// containing "My Pics" becomes a file URI with "My%20Pics", and other escaped
			// characters stay decoded.
			string tmp = HttpUtility.UrlDecode(urlLink.AbsoluteUri).Replace(" ", "%20");

			urlLink = new Uri(tmp);

			// With no cached id, the element's own relationship id is reused; if it points
			// elsewhere it is deleted, so it can be added again under the same id and the
			// document's references stay valid.
			if (string.IsNullOrEmpty(rId) && externalImageRelationship != null)
			{
				rId = externalImageRelationship.Id;
				if (externalImageRelationship.Uri != urlLink)
				{
					parentPart.DeleteExternalRelationship(rId);
					deleted = true;
				}
			}

			// No id from the cache or the element, so a new relationship with a generated id is
			// added.
			if (string.IsNullOrEmpty(rId))
			{
				externalImageRelationship = parentPart.AddExternalRelationship(uriString, urlLink);
				rId = externalImageRelationship.Id;
				externalImageRelationshipSet = true;
			}
			else if (deleted)
			{
				externalImageRelationship = parentPart.AddExternalRelationship(uriString, urlLink, rId);
				externalImageRelationshipSet = true;
			}
			else if (externalImageRelationship == null)
			{
				externalImageRelationship = parentPart.GetExternalRelationship(rId);
			}

			// Only relationships created or re-created here are cached; a reused one is already
			// known.
			if (externalImageRelationshipSet)
			{
				SetBufferedImageRelationshipId(parentPart, image, rId);
			}
		}

		/// <summary>
		/// Caches per parent part URI and picture set. The first id stored for a set in a part is
		/// kept, and the image part and its package part are cached once per set.
		/// </summary>
		private void SetBufferedImageRelationshipId(OpenXmlPart parentPart, SFImageInline image, string rId, ImagePart imagePart = null)
		{
			string fileName = parentPart.Uri.OriginalString;

			bool added = false;
			if (!imageRelationshipIds.ContainsKey(fileName))
			{
				added = true;
				imageRelationshipIds[fileName] = new Dictionary<int, string>();
			}

			if (added || !(imageRelationshipIds[fileName].ContainsKey(image.PictureSetId)))
			{
				imageRelationshipIds[fileName][image.PictureSetId] = rId;
			}

			if ((imagePart != null) && !(imagePartsPerPictureSet.ContainsKey(image.PictureSetId)))
			{
				imagePartsPerPictureSet[image.PictureSetId] = imagePart;
				imageDataPartsPerPictureSet[image.PictureSetId] = container.DOCXDocument.Package.GetPart(imagePart.Uri);
			}
		}

		/// <summary>
		/// Returns null when this part has no relationship cached for the picture set.
		/// </summary>
		private string GetBufferedImageRelationshipId(OpenXmlPart parentPart, SFImageInline image)
		{
			string fileName = parentPart.Uri.OriginalString;

			if (imageRelationshipIds.ContainsKey(fileName) &&
				imageRelationshipIds[fileName].ContainsKey(image.PictureSetId))
			{
				return imageRelationshipIds[fileName][image.PictureSetId];
			}
			return null;
		}

		private ImagePart GetBufferedImagePart(SFImageInline image)
		{
			if (imagePartsPerPictureSet.ContainsKey(image.PictureSetId))
			{
				return imagePartsPerPictureSet[image.PictureSetId];
			}
			return null;
		}

		private PackagePart GetBufferedImageDataPart(SFImageInline image)
		{
			if (imageDataPartsPerPictureSet.ContainsKey(image.PictureSetId))
			{
				return imageDataPartsPerPictureSet[image.PictureSetId];
			}
			return null;
		}
		#endregion set image locations


		#region get infos from pic


		/// <summary>
		/// Reads a picture element into pictureInfo and resolves its data source. Returns false,
		/// logging the reason, when the needed child elements are missing or the content is
		/// SmartArt. An embedded relationship id is resolved to its part. A link is only resolved
		/// when the picture is not embedded.
		/// </summary>
		private bool GetImageLocation<TPic>(TPic pic, DOCXRunDataContainer data, OpenXmlPart parentPart, out DOCXPictureInfo<TPic> pictureInfo)
			where TPic : OpenXmlElement
		{
			if (!pictureElementTypes.Contains(pic.GetType()))
			{
				throw new ArgumentException("GetImageLocation<TPic>: TPic must be one of the following: " + string.Join(", ", pictureElementTypes.Select(t => t.Name).ToArray()));
			}

			pictureInfo = new DOCXPictureInfo<TPic>(pic);


			DocumentFormat.OpenXml.Drawing.Blip blip = null; // this stores the actual image including its id

			DocumentFormat.OpenXml.Vml.Shape shape = null;
			DocumentFormat.OpenXml.Vml.Office.OleObject oleObject = null;

			DocumentFormat.OpenXml.Drawing.GraphicData graphicData = null;
			DocumentFormat.OpenXml.Vml.ImageData imageData = null;

			string relationshipId = null;
			string link = null;



			if (pic is Drawing)
			{
				//find elements
				if (!GetDataFromDrawing(pictureInfo))
				{
					Console.WriteLine("GetImageLocation<TPic>: the following has occurred: (graphicData == null)");
					return false;
				}
				pictureInfo.Get(out graphicData);


				// get properties we need
				var picPicture = graphicData.GetFirstChild<DocumentFormat.OpenXml.Drawing.Pictures.Picture>();
				DocumentFormat.OpenXml.Drawing.Diagrams.RelationshipIds relationsipIdsElem = null;
				if (picPicture == null)
				{
					relationsipIdsElem = graphicData.GetFirstChild<DocumentFormat.OpenXml.Drawing.Diagrams.RelationshipIds>();
				}

				// Requires either a picture with a blip or a relationship id list; the second is
				// rejected just below, so only a blip picture passes.
				if ((picPicture == null || picPicture.BlipFill == null || picPicture.BlipFill.Blip == null) && relationsipIdsElem == null)//check for preformated graphic to be editable from the client side
				{
					Console.WriteLine("GetImageLocation<TPic>: the following has occurred: (picPicture == null || picture.BlipFill == null || picture.BlipFill.Blip == null) && relationsipIdsElem == null");
					return false;
				}

				if (picPicture != null)
				{
					pictureInfo.Set(picPicture);
					blip = picPicture.BlipFill.Blip;
					pictureInfo.Set(blip);
					pictureInfo.Set(graphicData);
					// Embed and Link may both be present; both flags are set, and the resolution
					// below prefers the embedded data.
					if (!string.IsNullOrEmpty(blip.Embed))
					{
						pictureInfo.IsEmbedded = true;
						relationshipId = blip.Embed;
					}
					if (!string.IsNullOrEmpty(blip.Link))
					{

						pictureInfo.IsLinked = true;
						link = blip.Link;
					}
				}
				else if (relationsipIdsElem != null)//Smartart 
				{
					Console.WriteLine("GetImageLocation<TPic>: Image Data of type \"relationsipIds\" currently not supported");
					return false;
				}
			}
			else if (pic is Picture)
			{
				pictureInfo.Get(out Picture picture);
				shape = picture.GetFirstChild<Shape>();
				if (shape == null || shape.Id == null)
				{
					Console.WriteLine("GetImageLocation<TPic>: the following has occurred: (shape == null || shape.Id == null)");
					return false;
				}

				imageData = shape.GetFirstChild<ImageData>();



				if (imageData == null)
				{
					Console.WriteLine("GetImageLocation<TPic>: the following has occurred: (imageData == null)");
					return false;
				}
				pictureInfo.Set<Shape>(shape);
				pictureInfo.Set<ImageData>(imageData);

				// A VML picture is linked only through an absolute URI from the run's
				// include-picture field data; a relative one is ignored.
				if (data != null && !string.IsNullOrEmpty(data.IncludePictureUri) && Uri.TryCreate(data.IncludePictureUri, UriKind.Absolute, out Uri uri))
				{
					pictureInfo.IsLinked = true;
					pictureInfo.UriLinked = uri;
				}

				relationshipId = imageData.RelationshipId;

				if (!string.IsNullOrEmpty(relationshipId))
				{
					pictureInfo.IsEmbedded = true;
				}
			}
			else //now it is EmbeddedObject
			{
				pictureInfo.Get(out EmbeddedObject embeddedObject);
				shape = embeddedObject.GetFirstChild<Shape>();
				if (shape == null || shape.Id == null)
				{
					Console.WriteLine("GetImageLocation<TPic>: the following has occurred: (shape == null || shape.Id == null)");
					return false;
				}
				imageData = shape.GetFirstChild<ImageData>();
				// The OLE object must belong to this shape, matched by ShapeId equal to the
				// shape's Id.
				oleObject = embeddedObject.ChildElements.OfType<DocumentFormat.OpenXml.Vml.Office.OleObject>().FirstOrDefault(
				o => o.ShapeId != null && o.ShapeId.Value == shape.Id.Value);

				if (imageData == null || oleObject == null || oleObject.Type == null)
				{
					Console.WriteLine("GetImageLocation<TPic>: the following has occurred: (imageData == null || oleObject == null || oleObject.Type == null)");
					return false;
				}

				pictureInfo.Set(shape);
				pictureInfo.Set(imageData);
				pictureInfo.Set(oleObject);

				// Embedded or linked, the OLE object's preview image is embedded in the document.
				pictureInfo.IsEmbedded = true;
				relationshipId = imageData.RelationshipId;
			}

			// Embedded data takes precedence: when both flags are set the link branch is skipped,
			// so UriLinked stays unset.
			if (pictureInfo.IsEmbedded)
			{
				if (relationshipId != null)
				{
					// The relationship id is looked up among the parent part's child parts; an
					// unknown id means the picture counts as not embedded.
					var embeddedPart = parentPart.Parts.Where(part => part.RelationshipId == relationshipId).Select(part => part.OpenXmlPart).FirstOrDefault();
					if (embeddedPart != null)
					{
						// Recorded so RemoveUnusedImageParts can delete this part later if nothing
						// references it any more.
						replacedEmbeddedImageIds.AddSingle(parentPart, relationshipId);
						pictureInfo.UriEmbedded = embeddedPart.Uri;
						pictureInfo.ImageDataPart = container.DOCXDocument.Package.GetPart(pictureInfo.UriEmbedded);
					}
					else
					{
						pictureInfo.IsEmbedded = false;
					}
				}
				else
				{
					pictureInfo.IsEmbedded = false;
				}

			}
			else if (pictureInfo.IsLinked)
			{
				if (link != null)
				{
					// First throws when the part has no external relationship with this id; in
					// ExtractImage that becomes the corrupted-document message.
					pictureInfo.ExternalImageRelationship = parentPart.ExternalRelationships.First(part => part.Id == link);
					pictureInfo.UriLinked = pictureInfo.ExternalImageRelationship.Uri;
				}
				else
				{
					pictureInfo.IsLinked = false;
				}
			}
			return true;

		}
		private BitmapImage resizeImage(BitmapImage bitmapImage, System.Drawing.Size size)
		{
			bitmapImage.BeginInit();
			bitmapImage.DecodePixelWidth = size.Width;
			bitmapImage.EndInit();
			return bitmapImage;
		}

		#endregion get infos from pic


		#region create drawings
		/// <summary>
		/// Builds a new inline Drawing for the image with width and height in EMU. It embeds when
		/// EmbedImages is on or the image has no original path, otherwise it links. The
		/// DocProperties carry the satellite tag, so importing the result again recognises the
		/// picture set.
		/// </summary>
		public Drawing CreateNewDrawing(SFImageInline image, OpenXmlPart parentPart, long width, long height, string name = "none")
		{

			string rId = GetBufferedImageRelationshipId(parentPart, image);
			ExternalRelationship imageRelationship = null;
			ImagePart imagePart = null;
			bool embedImages = container.EmbedImages || string.IsNullOrEmpty(image.FilePathOriginal);

			if (embedImages)
			{
				PerformEmbeddedImage(parentPart, image, ref imagePart, ref rId);
			}
			else
			{
				PerformExternalImageRelationship(parentPart, image, ref imageRelationship, ref rId);
			}

			DocumentFormat.OpenXml.Drawing.GraphicFrameLocks graphicFrameLocks = new DocumentFormat.OpenXml.Drawing.GraphicFrameLocks()
			{
				NoChangeAspect = true
			};

			DocumentFormat.OpenXml.Office2010.Drawing.UseLocalDpi useLocalDpi = new DocumentFormat.OpenXml.Office2010.Drawing.UseLocalDpi()
			{
				Val = false
			};

			// The pic name is built from the image name and extension, passed through
			// GetSafeFileName.
			DocumentFormat.OpenXml.Drawing.Pictures.Picture picture = new DocumentFormat.OpenXml.Drawing.Pictures.Picture(
				new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualPictureProperties(
					new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualDrawingProperties()
					{
						Id = (UInt32Value)0U,
						Name = (StringValue)SimpleHelper.GetSafeFileName(String.Format("{0}.{1}", image.Name, image.Extension))
					},
					new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualPictureDrawingProperties()
				),
				//Here is where the actual image is linked
				new DocumentFormat.OpenXml.Drawing.Pictures.BlipFill(
					new Blip(
						new BlipExtensionList(new BlipExtension(useLocalDpi) { Uri = Guid.NewGuid().ToString("B") })
					)
					{
						// The relationship id goes into exactly one of Embed or Link, matching how
						// it was created above.
						Embed = embedImages ? rId : null,
						Link = embedImages ? null : rId
					},
					//this sets the size of what's to show up -- NOT ACTUAL SIZE OF IMAGE
					new Stretch(new FillRectangle())
				),
				new DocumentFormat.OpenXml.Drawing.Pictures.ShapeProperties(
					new Transform2D(
						new Offset() { X = 0L, Y = 0L },
						new Extents() { Cx = width, Cy = height }
					),
					//Define the type of shape we're using
					new PresetGeometry(
						new AdjustValueList()
					)
					{
						Preset = ShapeTypeValues.Rectangle
					}
				)
			);

			// The GraphicData Uri marks the content as a picture, the same value the import path
			// looks for.
			Graphic graphic = new Graphic(//specific element to be shared across standards
				new GraphicData(picture)
				{
					Uri = uriDrawing2006Picture
				}
			);

			Drawing drawing = new Drawing(
				new DocumentFormat.OpenXml.Drawing.Wordprocessing.Inline(
					//Size of whole shape
					new Extent()
					{
						Cx = width,
						Cy = height,
					},
					new DocumentFormat.OpenXml.Drawing.Wordprocessing.EffectExtent()
					{
						LeftEdge = 0L,
						TopEdge = 0L,
						RightEdge = 0L,
						BottomEdge = 0L
					},
					PerformDocPropertiesWithSatelliteImageTag(image),
					new DocumentFormat.OpenXml.Drawing.Wordprocessing.NonVisualGraphicFrameDrawingProperties(
						graphicFrameLocks
					),
					graphic
				)
				{
					//This are some distance values for the image - these are defualts
					DistanceFromTop = (UInt32Value)0U,
					DistanceFromBottom = (UInt32Value)0U,
					DistanceFromLeft = (UInt32Value)0U,
					DistanceFromRight = (UInt32Value)0U
				}
			);

			// Binds the prefixes for the child namespaces, so the serialized XML uses the usual a,
			// pic and a14 prefixes.
			graphicFrameLocks.AddNamespaceDeclaration("a", uriDrawing2006Main);
			graphic.AddNamespaceDeclaration("a", uriDrawing2006Main);
			picture.AddNamespaceDeclaration("pic", uriDrawing2006Picture);
			useLocalDpi.AddNamespaceDeclaration("a14", uriDrawing2010Main);

			return drawing;

		}

		/// <summary>
		/// The DocProperties id is the picture set id, and the description holds the satellite tag
		/// read back by GetSatellitePictureIds.
		/// </summary>
		private DocProperties PerformDocPropertiesWithSatelliteImageTag(SFImageInline image)
		{
			return new DocProperties()
			{
				Id = (uint)image.PictureSetId,
				Name = image.Name,
				Description = PerformSatellitePictureTag(image)
			};
		}

		private void GetDOCXSizeForImage(SFImageInline img, int scaledWidth, int scaledHeight, out long newWidth, out long newHeight)
		{
			// Converts pixels to EMU at 9525 EMU per pixel; for example 200 px becomes 1905000
			// EMU. If either scaled side is not positive, the image's own size is used for both.
			if (scaledWidth > 0 && scaledHeight > 0)
			{
				newWidth = (long)Math.Round((decimal)scaledWidth * (decimal)wordEMUSizer / (decimal)96);
				newHeight = (long)Math.Round((decimal)scaledHeight * (decimal)wordEMUSizer / (decimal)96);
			}
			else
			{
				newWidth = (long)Math.Round((decimal)img.Width * (decimal)wordEMUSizer / (decimal)96);
				newHeight = (long)Math.Round((decimal)img.Height * (decimal)wordEMUSizer / (decimal)96);
			}
		}



		#region Helper methods for finding out graphicData 

		private DocumentFormat.OpenXml.Drawing.GraphicData getGraphicDataFromDrawing(Drawing d, out bool isAnchor)
		{
			// Inline wins over anchor; for an anchor the graphic is searched among its children
			// and isAnchor is set even when none is found.
			if ((d.Inline != null) && (d.Inline.Graphic != null))
			{
				isAnchor = false;
				return d.Inline.Graphic.GraphicData;
			}

			if ((d.Anchor != null) && (d.Anchor != null))
			{
				isAnchor = true;
				Graphic graphic = d.Anchor.GetFirstChild<Graphic>();
				if (graphic != null)
				{
					return graphic.GraphicData;
				}
			}
			isAnchor = false;
			return null;
		}

		private bool GetDataFromDrawing<TPic>(DOCXPictureInfo<TPic> pictureInfo)
			where TPic : OpenXmlElement
		{//this is the drawing container
			// Stores DocProperties and GraphicData in pictureInfo. For an anchor every child is
			// scanned, so the last Graphic wins, and the result is true only if one was found.
			pictureInfo.Get(out Drawing d);
			if (d != null)
			{

				if (d.Inline != null && d.Inline.Graphic != null)
				{
					pictureInfo.Set(d.Inline.DocProperties);
					pictureInfo.Set(d.Inline.Graphic.GraphicData);
					return true;
				}
				else if (d.Anchor != null && d.Anchor != null)
				{
					bool anchorFound = false;
					foreach (OpenXmlElement anchorChild in d.Anchor.ChildElements)
					{
						if (anchorChild is DocumentFormat.OpenXml.Drawing.Graphic)
						{
							pictureInfo.Set((anchorChild as DocumentFormat.OpenXml.Drawing.Graphic).GraphicData);
							anchorFound = true;
						}
						if (anchorChild is DocProperties)
						{
							pictureInfo.Set(anchorChild as DocProperties);
						}
					}

					return anchorFound;
				}
			}
			return false;
		}

		private Extent getExtendFromDrawing(Drawing d)
		{
			// Returns the inline extent, or else the first Extent child of the anchor; null when
			// there is neither.
			if ((d.Inline != null) && (d.Inline.Extent != null))
			{
				return d.Inline.Extent;
			}

			if ((d.Anchor != null) && (d.Anchor != null))
			{
				foreach (OpenXmlElement child in d.Anchor.ChildElements)
				{
					if (child is Extent)
					{
						return child as Extent;
					}
				}
			}
			return null;
		}

		#endregion Helper methods for finding out graphicData 
		#endregion create drawings

		#region replace image

		/// <summary>
		/// Export: returns the element that shows the localized image of the span's picture set. A
		/// buffered element is repointed and resized in place, and a new Drawing is built when
		/// there is no buffer or the element cannot be repointed. An ArgumentException from loading
		/// the image is turned into DOCXException.
		/// </summary>
		public OpenXmlElement GetReplacedDrawing(DOCXParagraph parentPara, SFSpan span)
		{
			int pictureSetId = span.PictureSetId;

			OpenXmlElement pic = null;

			SFImageInline loadImage;

			try
			{
				loadImage = GetLocalizedImageInline(pictureSetId, container.ExportLanguage, true);
			}
			catch (ArgumentException e)
			{
				throw new DOCXException(e.Message);
			}

			long newWidth, newHeight;
			// Sizes come from the span's pixel size, or from the image's own size when the span
			// gives none.
			GetDOCXSizeForImage(loadImage, span.PictureWidth, span.PictureHeight, out newWidth, out newHeight);

			if (
				(pic = parentPara.GetBufferedPictureElement(pictureSetId))
				!=
				null)
			{

				#region find blip
				OpenXmlPart parentPart = container.GetParentPart(parentPara.Para);

				#endregion find blip
				DOCXPictureInfo<OpenXmlElement> pictureInfo;


				// An element whose picture data cannot be resolved is returned unchanged.
				if (!GetImageLocation(pic, null, parentPart, out pictureInfo))
				{
					return pic;
				}

				if (!SetImageLocation(pictureInfo, parentPart, loadImage))
				{
					// After this the element no longer counts as a Drawing below, and a new one is
					// created.
					pic = null;
				}

				if (pic is Drawing)
				{
					Drawing d = pic as Drawing;

					//Update Picture Ids
					PerformSatellitePictureIds(pictureInfo, loadImage);

					Extent ext = getExtendFromDrawing(d);

					if (ext != null)
					{
						// Only the inline or anchor extent is changed to the new EMU size.
						ext.Cx = newWidth;
						ext.Cy = newHeight;
					}

				}

			}
			if (pic == null)
			{
				pic = CreateNewDrawing(loadImage, container.GetParentPart(parentPara.Para), newWidth, newHeight, loadImage.Name);
			}

			return pic;//return the drawing without resizing
		}

		/// <summary>
		/// Writes the satellite tag for loadImage unless the DocProperties already name this
		/// picture set. Without DocProperties, new ones are put on the inline, or for an anchor
		/// after the element that follows EffectExtent.
		/// </summary>
		private void PerformSatellitePictureIds<T>(DOCXPictureInfo<T> pictureInfo, SFImageInline loadImage)
			where T : OpenXmlElement
		{
			pictureInfo.Get(out Drawing d);
			pictureInfo.Get(out DocProperties docProperties);

			bool found = docProperties != null && GetSatellitePictureIds(docProperties, out int pictureSetId, out int pictureId) && pictureSetId == loadImage.PictureSetId;

			if (!found)
			{
				if (docProperties != null)
				{
					docProperties.Description = PerformSatellitePictureTag(loadImage);
				}
				else
				{
					if (d.Inline != null)
					{
						d.Inline.DocProperties = PerformDocPropertiesWithSatelliteImageTag(loadImage);
					}
					else
					{
						if (d.Anchor != null && d.Anchor.EffectExtent != null)
						{
							d.Anchor.EffectExtent.NextSibling().InsertAfterSelf(PerformDocPropertiesWithSatelliteImageTag(loadImage));
						}
					}
				}
			}
		}

		private string PerformSatellitePictureTag(SFImageInline loadImage)
		{
			// The tag combines the current database id with the set and picture ids, so
			// GetSatellitePictureIds rejects tags from other databases.
			return imageHelper.FormatSatelliteImageTag(
				dbCommands.GetDatabaseId(false),
				loadImage.PictureSetId, loadImage.PictureId);
		}
		#endregion

		#region Picture Id Mapping

		/// <summary>
		/// Turns the CRC attributes left by ExtractImage into SF_IMG_ID fields. The set id comes
		/// from crc2id directly or through the CRC of a merged image. The attribute is always
		/// removed. Returns true if at least one field was inserted. Example: with crc2id {"A1":
		/// 7}, a run marked "A1" gets an SF_IMG_ID field with 7.
		/// </summary>
		public bool AssignPictureSetIds(Dictionary<string, int> crc2id)
		{
			bool result = false;
			string attributeName = SFDocVariableType.SF_IMG_CRC.ToString();

			// Collected into a list first, because inserting field runs changes the tree being
			// walked.
			List<Run> runsWithImages = container.ParagraphElements.SelectMany(para => para.Descendants<Run>()).Where(run => run.GetExtendedXmlAttribute(attributeName) != null).ToList();

			foreach (Run r in runsWithImages)
			{
				string crc32 = r.GetExtendedXmlAttribute(attributeName);

				if (crc32 != null)
				{
					int setId = -1;
					if (crc2id.ContainsKey(crc32))
					{
						setId = crc2id[crc32];
					}
					else
					{
						if (CrcsOfMergedImages.TryGetKey(crc32, out string mergedCrc32) && crc2id.ContainsKey(mergedCrc32))
						{
							setId = crc2id[mergedCrc32];
						}
					}

					// Only positive set ids are written; an unmapped CRC is just dropped.
					if (setId > 0)
					{
						result = true;
						//to img id
						DOCXFieldInfo.InsertSFIdFieldRuns(r, SFDocVariableType.SF_IMG_ID, setId, DOCXFieldInfo.InsertFieldRunMethod.BeforeAnchorReturnFirstRun);
					}
					r.RemoveAttribute(attributeName);
				}
			}
			return result;
		}


		#region Import - Update Field Codes


		static string TextOf(OpenXmlElement element)
		{
			// Field code text may come from a known text element or an unknown element; anything
			// else counts as empty.
			if (element is OpenXmlLeafTextElement)
				return (element as OpenXmlLeafTextElement).Text;
			else if (element is OpenXmlUnknownElement)
				return (element as OpenXmlUnknownElement).Text;
			else
				return String.Empty;
		}

		public static bool IsOldCRCFieldCode(OpenXmlElement fc)
		{
			string text = TextOf(fc);
			// Needs at least one character after the prefix, so "SF_IMG_CRC:" alone is false.
			return text.Length > fcCRCPrefixLength && text.StartsWith(oldFieldCodeCRCPrefix);
		}

		private static string GetCRCOfOldFieldCode(OpenXmlElement fc)
		{
			var text = TextOf(fc);

			// Everything after the prefix is the CRC; callers check IsOldCRCFieldCode first, so
			// the text is long enough.
			string hash = text.Substring(fcCRCPrefixLength);
			return hash;
		}




		public static bool IsOldPictureSetIdFieldCode(OpenXmlElement fc)
		{
			string text = TextOf(fc);
			return text.Length > fcPictureSetIdPrefixLength && text.StartsWith(oldFieldCodePictureSetIdPrefix);
		}

		private static int GetPictureSetIdOfOldFieldCode(OpenXmlElement fc)
		{
			string text = TextOf(fc);

			int result;
			// Example: "SF_IMG_ID:42" gives 42, and "SF_IMG_ID:x" gives -1.
			string setIdStr = text.Substring(fcPictureSetIdPrefixLength);
			if (Int32.TryParse(setIdStr, out result))
				return result;
			return -1;
		}
		#endregion

		#endregion replace image

		#region Export
		public static bool IsPictureElement(OpenXmlElement child)
		{
			// Exact type match against the three picture element types, like the checks in
			// ExtractImage.
			return pictureElementTypes.Contains(child.GetType());
		}
		#endregion

		#region rels delete
		static readonly Type[] pictureRelationshipTypes = new Type[] { typeof(Blip), typeof(DocumentFormat.OpenXml.Vml.Office.OleObject) };

		/// <summary>
		/// Deletes the image part from every parent when no parent still refers to it through a
		/// blip Embed or a VML ImageData id. A single reference anywhere keeps it.
		/// </summary>
		internal void RemoveIfUnused(ImagePart imagePart)
		{
			if (imagePart != null)
			{
				// Copied to a list, because deleting the part changes its set of parents.
				var parents = imagePart.GetParentParts().ToList();
				foreach (var parent in parents)
				{
					string id = parent.GetIdOfPart(imagePart);
					if (parent.RootElement.Descendants<Blip>().Count(blip => (string)blip.Embed == id) > 0)
					{
						return;
					}
					if (parent.RootElement.Descendants<ImageData>().Count(imgData => (string)imgData.RelationshipId == id) > 0)
					{
						return;
					}
				}
				// Walks backwards while deleting from each parent's relationships.
				for (int ip = parents.Count - 1; ip >= 0; ip--)
				{
					parents[ip].DeletePart(imagePart);
				}
			}
		}
		/// <summary>
		/// For each recorded relationship id, finds that image part and removes it if unused. Parts
		/// is copied because removal changes it, and the loop stops at the first match since ids
		/// are unique within a part.
		/// </summary>
		internal void RemoveUnusedImageParts()
		{
			foreach (OpenXmlPart parent in replacedEmbeddedImageIds.Keys)
			{
				foreach (string id in replacedEmbeddedImageIds[parent])
				{
					foreach (var part in parent.Parts.ToList())
					{
						if (part.RelationshipId == id)
						{
							RemoveIfUnused(part.OpenXmlPart as ImagePart);
							break;
						}
					}
				}
			}
		}
		#endregion rels delete
	}
}
