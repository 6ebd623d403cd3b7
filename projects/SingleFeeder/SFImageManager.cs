/*
 * Manages the images inside a rich-text document. It gives newly inserted images a picture-set id
 * through a naming dialog, swaps images for versions in a chosen language from the database or
 * from disk, and controls how images are written during XAML export. Each image's Tag string is
 * parsed into SFImageInline or SFImageInlineTag and then written back, so the tag carries image
 * state between editing, reloading and export. The database object is resolved lazily through the
 * DbManager property. SetExportSettingsForPlaceholderImages must be called on a provider before
 * export so that the static handler runs for each image.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Telerik.Windows.Documents.FormatProviders.Xaml;
using Telerik.Windows.Documents.Model;
using System.Windows;
using System.IO;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using SharedControls;

namespace SingleFeeder
{
    /// <summary>
    /// Image Manager class for SF_EditorInterface
    /// </summary>
    public class SFImageManager : SFImageManagerBase
    {
        /// <summary>
        /// Database Manager Object
        /// </summary>
        private IDatabaseCommands _dbmanager;

        /// <summary>
        /// Get DbManager
        /// </summary>
        private IDatabaseCommands DbManager
        {
            get
            {
                // Passing the field by ref lets the resolver fill it in place; the getter returns
                // whatever the field holds afterwards.
                SF_Resolver.ResolveOnce(ref this._dbmanager);
                return this._dbmanager;
            }
        }

        /// <summary>
        /// Hands the same lazily resolved instance to the base class, so base-class logic uses the
        /// same database object.
        /// </summary>
        protected override IDatabaseCommands GetDbManager()
        {
            return this.DbManager;
        }

        /// <summary>
        /// check inserted image objects and store the values in the imageInfo, the language and resizing are not initialized
        /// </summary>
        /// <param name="doc">a doc to be checked</param>
        /// <param name="showErrorTooBig">set if the dialog of too big images should be displayed </param>
        /// <param name="pictureSetIds">a list for all new Picturesets in a document</param>
        /// <param name="shortLang">present language</param>
        /// <param name="docId">document Id for inserting picture sets into the new database</param>
        /// <returns>true if everything went right, false if the user canceled process</returns>
        public bool checkInsertedImages(RadDocument doc, bool showErrorTooBig, out HashSet<int> pictureSetIds, string shortLang, int docId)
        {
            // A single dialog is created for the first image that has no picture-set id and is
            // reused through Reset for later ones. It is closed once after the loop, or straight
            // away on cancel.
            EnterNameForNewImage enterNameDialog = null;
            // Assigned before the loop so the out parameter is defined even when a cancel returns
            // false early; in that case the ids gathered so far are not attached to the document.
            pictureSetIds = new HashSet<int>();

            var presentShortLanguage = shortLang;

            var allImages = doc.GetAllImages();
            foreach (var t in allImages)
            {
                var tmpImgInline = t;
                BitmapImage imgSource = tmpImgInline.ImageSource;
                // A PictureSetId of zero or less marks the image as new and sends it through the
                // dialog; a positive one means the image already belongs to a set.
                var imageInformation = new SFImageInline(tmpImgInline.Tag, tmpImgInline.Extension,
                    presentShortLanguage,
                    tmpImgInline.Width,
                    tmpImgInline.Height,
                    tmpImgInline.ImageSource,
                    tmpImgInline.RawData);

                if (imageInformation.PictureSetId <= 0)
                {
                    // neue Bilder
                    ImageInline imgInline = tmpImgInline;
                    var dialogText = imageInformation.Name;

                    // create dialog window or switch parameters
                    if (enterNameDialog == null)
                    {
                        // A non-empty name from the tag is preloaded into the dialog; otherwise
                        // the dialog opens with only the image and the language.
                        if (!string.IsNullOrEmpty(dialogText))
                        {
                            enterNameDialog = new EnterNameForNewImage(
                                imageInformation, dialogText,
                                presentShortLanguage, 1, false, true, false);
                        }
                        else
                        {
                            enterNameDialog = new EnterNameForNewImage(imageInformation,
                                    presentShortLanguage);
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(dialogText))
                        {
                            enterNameDialog.Reset(imageInformation, dialogText, false);
                        }
                        else
                        {
                            enterNameDialog.Reset(imageInformation);
                        }
                    }
                    enterNameDialog.ShowErrorTooBig = showErrorTooBig;

                    // ShowDialog blocks until the user closes the dialog. PictureSetId, which was
                    // zero or less, is read again after an Ok result, and only a positive value
                    // leads to tagging.
                    enterNameDialog.ShowDialog();
                    if (enterNameDialog.MyDialogResult == EnterImageNameResult.Cancelled)
                    {
                        // With oversized-image errors enabled, a cancel also overwrites the
                        // image's raw data with a fixed placeholder base64 value before the whole
                        // check aborts.
                        if (showErrorTooBig)
                        {
                            tmpImgInline.RawData = "IA==";
                        }
                        enterNameDialog.ReleaseAndClose();
                        return false;
                    }
                    if (enterNameDialog.MyDialogResult == EnterImageNameResult.Ok)
                    {
                        if (imageInformation.PictureSetId > 0)
                        {
                            // Writes a first tag from the name and set id and records whether the
                            // image sits in a floating block; the tag is set again from
                            // imageInformation a few steps later.
                            tmpImgInline.Tag = new SFImageInlineTag(imageInformation.Name,
                                imageInformation.PictureSetId,
                                tmpImgInline.Parent is FloatingImageBlock,
                                false,
                                null,
                                false,
                                null,
                                null,
                                null,
                                null,
                                null,
                                0,
                                0).ToString();
                            // If the user picked a language other than the current one and other
                            // than "uni", the image is swapped in the document for a not-found
                            // image with the same size and the tag written above.
                            if (enterNameDialog.LanguageShort != presentShortLanguage && enterNameDialog.LanguageShort != "uni")
                            {
                                this.ReplaceImageWithNotFound(tmpImgInline);
                            }
                            tmpImgInline.Tag = imageInformation.Tag.ToString();
                            // Each set id is recorded once, even when several images share it.
                            if (imageInformation.PictureSetId > 0 && !pictureSetIds.Contains(imageInformation.PictureSetId))
                            {
                                pictureSetIds.Add(imageInformation.PictureSetId);
                            }
                            // Called once the tag has been copied out, as on every path that
                            // finishes with an image info object.
                            imageInformation.Whipe();
                        }
                    }
                    else
                    {
                        // import of expanded file cancled
                    }
                }
                else
                {
                    // we have pictureset id - it is file based - can be imported from DB because of re-saving
                    tmpImgInline.Tag = imageInformation.Tag.ToString();
                    // Images that already have a set id skip the dialog but still add their id to
                    // the same collection.
                    if (imageInformation.PictureSetId > 0 && !pictureSetIds.Contains(imageInformation.PictureSetId))
                    {
                        pictureSetIds.Add(imageInformation.PictureSetId);
                    }
                    imageInformation.Whipe();
                }
            }

            if (enterNameDialog != null)
            {
                enterNameDialog.ReleaseAndClose();
            }

            //set document picture sets
            if (docId > 0)
            {
                // The collected sets are attached only for a positive document id; with docId 0
                // they are only returned through the out parameter.
                this.AddPictureSetsToBook(docId, pictureSetIds);
            }

            return true;
        }

        private void ReplaceImageWithNotFound(ImageInline ii)
        {
            // Wraps the not-found stream in a new inline and hands it to ReplaceImageInDocument.
            this.ReplaceImageInDocument(ii, new ImageInline(SFImageInline.ImageNotFoundStream()));
        }

        private void ReplaceImageInDocument(ImageInline oldImage, ImageInline newImage)
        {
            // Size and tag are copied so the replacement keeps the old layout and identity.
            newImage.Height = oldImage.Height;
            newImage.Width = oldImage.Width;
            newImage.Tag = oldImage.Tag;
            var parent = oldImage.Parent;
            // Inserting after the old image before removing it keeps the new image at the same
            // position among the parent's children.
            parent.Children.AddAfter(oldImage, newImage);
            parent.Children.Remove(oldImage);
        }

        /// <summary>
        /// Reloads every image for the given language. Picture-set images get data from the
        /// database, and file-based images get data read from disk.
        /// </summary>
        public void ReplaceImagesInXamlWithImagesInLanguage(RadDocument doc, string shortLang)
        {
            var allImages = doc.GetAllImages();
            foreach (var t in allImages)
            {
                var sit = new SFImageInlineTag(t.Tag);
                if (sit.PictureSetId > 0)
                {
                    // A picture id below 1 means no version exists for this language, so the "uni"
                    // version is tried next.
                    var newPictureId = DbManager.GetPictureId(sit.PictureSetId, shortLang);
                    if (newPictureId < 1)
                    {
                        //try to get uni-version of picture
                        newPictureId = DbManager.GetPictureId(sit.PictureSetId, "uni");
                    }
                    // Built from the picture id and set id, it supplies the base64 data, tag and
                    // XAML extension written into the inline. NumberInDocument is carried over
                    // only when it is positive, while CommentIds are always carried over.
                    var imgInfoPSet = new SFImageInline(newPictureId, sit.PictureSetId);
                    if (sit.NumberInDocument > 0)
                    {
                        imgInfoPSet.NumberInDocument = sit.NumberInDocument;
                    }
                    imgInfoPSet.CommentIds = sit.CommentIds;
                    t.RawData = imgInfoPSet.Base64String;
                    t.Tag = imgInfoPSet.Tag.ToString();
                    t.Extension = imgInfoPSet.XamlExtension;
                    imgInfoPSet.Whipe();

                }
                else if(sit.FileBased)
                {
                    if (!string.IsNullOrEmpty(sit.FilePathDisplay))
                    {
                        var displayFile = new FileInfo(sit.FilePathDisplay);
                        if (displayFile.Exists)
                        {
                            // Display files up to 1 MiB (1,048,576 bytes) are embedded directly.
                            // For example, a 2 MB display file falls back to the preview file when
                            // a preview path is set; otherwise the image is left unchanged.
                            if (displayFile.Length<=1024*1024)
                            {
                                t.RawData = Convert.ToBase64String(File.ReadAllBytes(sit.FilePathDisplay));
                            } else if (!string.IsNullOrEmpty(sit.FilePathPreview))
                            {
                                t.RawData = Convert.ToBase64String(File.ReadAllBytes(sit.FilePathPreview));
                                
                            } else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // A missing display file is logged and the image gets the fixed
                            // placeholder data.
                            Console.WriteLine("File-Based Image: File for display data \"{0}\" does not exist.", sit.FilePathDisplay);
                            t.RawData = "IA==";
                        }
                    }

                } 
            }
        }


        /// <summary>
        /// Sets the export handler for the RadDocument for placeholder images
        /// </summary>
        /// <param name="provider">XamlFormatProvider from RadDocument</param>
        /// <param name="langshort">language of present document</param>
        /// <param name="imagesChecked">true if pictures are checked</param>
        public void SetExportSettingsForPlaceholderImages(XamlFormatProvider provider, string langshort, bool imagesChecked)
        {
            var exportSettings = new XamlExportSettings();
            // Event mode sends every image through the ImageExporting handler. The lambda fetches
            // the picture-set ids from the database again for each exported image.
            exportSettings.ImageExportMode = ImageExportMode.ImageExportingEvent;
            exportSettings.ImageExporting += (sender, e) =>
                RadDocumentGetXaml_ImageExport(sender, e, DbManager.GetPictureSetIDs(), langshort, imagesChecked);
            provider.ExportSettings = exportSettings;
        }

        /// <summary>
        /// Gets called before a DocumentImage is exported to Xaml, to be able to finetune the xaml export
        /// </summary>
        /// <param name="sender">RadflowDocument</param>
        /// <param name="e">Argument for image exportation</param>
        /// <param name="pictureSetIds">All Pictureset Ids of the current document</param>
        /// <param name="langshort">present language for document</param>
        /// <param name="imagesChecked">true if pictures are checked</param>
        public static void RadDocumentGetXaml_ImageExport(object sender, ImageExportingEventArgs e, List<int> pictureSetIds, string langshort, bool imagesChecked)
        {
            try
            {
                // When imagesChecked is true, the info comes from tag, extension and size alone;
                // otherwise the full constructor also takes the language, image source and raw
                // data.
                SFImageInline imgInfo = imagesChecked ? new SFImageInline(e.Image.Tag, e.Image.Extension, e.Image.Width, e.Image.Height, true) : new SFImageInline(e.Image.Tag, e.Image.Extension, langshort, e.Image.Width, e.Image.Height, e.Image.ImageSource, e.Image.RawData);
                
                // When unchecked and the id is in the list, the image bytes become the placeholder
                // and a collection is forced. When checked and the id is not in the list, the
                // image's own raw data is kept. In every other case the info object's data stays
                // as built.
                if (!imagesChecked && pictureSetIds.Contains(imgInfo.PictureSetId))
                {
                    imgInfo.Base64String = "IA==";
                    GC.Collect();
                }
                else if (imagesChecked &&  !pictureSetIds.Contains(imgInfo.PictureSetId))
                {
                    imgInfo.Base64String = e.Image.RawData;
                }

                // The info object's string form becomes the XAML written for this image in place
                // of the default output.
                e.XamlContent = imgInfo.ToString();
                imgInfo.Whipe();
            }
            catch (Exception ex)
            {
                // The message and stack trace go to standard error, then the exception is rethrown
                // so the export fails.
                Console.Error.WriteLine(ex.Message+" at "+ex.StackTrace);
                throw;
            }
        }
    }
}
