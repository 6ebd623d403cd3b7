/*
 * Provides the HTML elements a fragment is built from: a paragraph made from a
 * ParagraphSearchResult, and an image backed by SFImageBase. While it is built, a paragraph takes
 * its class, heading number and list styles from HtmlFragmentBuilder.SetParagraphStyling. It then
 * writes itself as an h or p element around its spans. An image writes an img element pointing at
 * its original file, with size attributes when both sizes are known. The image delegates are
 * static and reach SFImageBase only when an image is constructed, so SetDatabaseDelegates has to
 * run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

namespace SingleFeeder
{
    public class SatelliteParagraph : HtmlElement, IEnumerable<HtmlElement>
    {
        /// <summary>
        /// Non-zero only for heading latent styles; it picks the element name, h1 to h9.
        /// </summary>
        public int HeadingNumber { get; set; }
        public int ListEntryNumber { get; set; }
        public Dictionary<string, string> Styles { get; private set; }
        public bool IsNumberedHeading { get; set; }

        private object[] inlines;
        private string elementName;

        /// <summary>
        /// used to determine if the style of neighbouring paragraphs are the same for padding-bottom
        /// </summary>
        public string Unique { get; set; }

        public SatelliteParagraph(ParagraphSearchResult result)
        {

            // Must exist before SetParagraphStyling runs, since that call can add the mso-list
            // entry.
            Styles = new Dictionary<string, string>();

            // The paragraph counts as not found when any one of its parts is.
            IsNotFound = result.Parts.Count(part => part.IsNotFound) > 0;

            // Styling runs before the element name is chosen, because that name depends on
            // HeadingNumber.
            HtmlFragmentBuilder.SetParagraphStyling(result, this);

            if (HeadingNumber > 0)
            {
                elementName = "h" + HeadingNumber;
            }
            else
            {
                elementName = "p";
            }

            // One span per part, carrying the part's style name as its class along with its field
            // code and value.
            var inlines = from part in result.Parts
                          select new SatelliteSpan(part.Text, false) { ClassName = part.StyleName, FieldCode = part.FieldCode, FieldValue = part.FieldValue };

            this.inlines = inlines.ToArray();

            // Text is the spans' text joined and ended by CRLF, which the builder's InnerText uses
            // to separate paragraphs.
            this.Text = string.Format("{0}\r\n", string.Concat(inlines.Select(inline => inline.Text).ToArray()));

            Unique = result.ParagraphUnique;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // A list paragraph comes out as <p class=MsoListParagraphCxSpFirst style='mso-list:l0
            // level1 lfo1;'>, then its spans and </p>; the class value is written without quotes.
            sb.AppendFormat("<{0}", elementName);
            if (!string.IsNullOrEmpty(ClassName))
            {
                sb.AppendFormat(" class={0}", ClassName);
            }
            if (Styles != null && Styles.Count > 0)
            {
                sb.AppendFormat(" style='{0};'", string.Join(";", Styles.Select(pair => string.Format("{0}:{1}", pair.Key, pair.Value)).ToArray()));
            }
            sb.AppendFormat(">{0}</{1}>", string.Concat(inlines), elementName);
            return sb.ToString();
        }

        public IEnumerator<HtmlElement> GetEnumerator()
        {
            // The typed enumerator filters to HtmlElement, while the non-generic one returns the
            // raw array's enumerator.
            return inlines.OfType<HtmlElement>().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.inlines.GetEnumerator();
        }
    }

    public class SatelliteImage : HtmlElement
    {
        Guid _databaseId;
        private SFImageBase _simpleImage;

        public SatelliteImage(int pictureSetId, string outputLanguageShort)
        {
            // The static delegates are passed as they stand at this moment, so they must be set
            // before any image is made.
            _simpleImage = new SFImageBase(pictureSetId, outputLanguageShort, getSharedPictureDirectory, getPictureFileCrc32, registerPictureFile, getPictureNameByPictureSet, getPictureId, getPictureFormatData, getOriginalPictureData);
        }
        
        private static SFImageBase.GetSharedPictureDirectoryDelegate getSharedPictureDirectory;
        private static SFImageBase.GetPictureFileCrc32Delegate getPictureFileCrc32;
        private static SFImageBase.RegisterPictureFileDelegate registerPictureFile;
        private static SFImageBase.GetPictureNameByPictureSetDelegate getPictureNameByPictureSet;
        private static SFImageBase.GetPictureIdDelegate getPictureId;
        private static SFImageBase.GetPictureFormatDataDelegate getPictureFormatData;
        private static SFImageBase.GetOriginalPictureDataIntoStreamDelegate getOriginalPictureData;
        private static SFImageBase.GetDatabaseIdDelegate getDatabaseId;

        public static void SetDatabaseDelegates(SFImageBase.GetSharedPictureDirectoryDelegate getSharedPictureDirectory, SFImageBase.GetPictureFileCrc32Delegate getPictureFileCrc32, SFImageBase.RegisterPictureFileDelegate registerPictureFile, SFImageBase.GetPictureNameByPictureSetDelegate getPictureNameByPictureSet, SFImageBase.GetPictureIdDelegate getPictureId, SFImageBase.GetPictureFormatDataDelegate getPictureFormatData, SFImageBase.GetOriginalPictureDataIntoStreamDelegate getOriginalPictureData, SFImageBase.GetDatabaseIdDelegate getDatabaseId)
        {
            SatelliteImage.getSharedPictureDirectory = getSharedPictureDirectory;
            SatelliteImage.getPictureFileCrc32 = getPictureFileCrc32;
            SatelliteImage.registerPictureFile = registerPictureFile;
            SatelliteImage.getPictureNameByPictureSet = getPictureNameByPictureSet;
            SatelliteImage.getPictureId = getPictureId;
            SatelliteImage.getPictureFormatData = getPictureFormatData;
            SatelliteImage.getOriginalPictureData = getOriginalPictureData;
            SatelliteImage.getDatabaseId = getDatabaseId;
        }

        public override string ToString()
        {
            var width = Width;
            var height = Height;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<img src='{0}' alt='{1}'", _simpleImage.FilePathOriginal, this.Tag);

            // Width and height are written only when both are positive; otherwise the img element
            // carries neither.
            if (width > 0 && height > 0)
            {
                sb.AppendFormat(" width='{0}' height='{1}'", width, height);
            }

            sb.Append(" />");
            return sb.ToString();
        }

        public int Width
        {
            get
            {
                // Scaled width first, then data width, else 0; for ScaledWidth 0 and DataWidth 640
                // the result is 640.
                int width = _simpleImage.ScaledWidth;
                
                if (width <= 0 && (width = _simpleImage.DataWidth) <= 0)
                {
                    return 0;
                }
                return width;
            }
        }

        public int Height
        {
            get
            {
                int height = _simpleImage.ScaledHeight;
                // Same fallback as Width: scaled height, then data height, else 0.
                if (height <= 0 && (height = _simpleImage.DataHeight) <= 0)
                {
                    return 0;
                }
                return height;
            }
        }

        public string Tag
        {
            get
            {
                // getDatabaseId is called on every read, so it must have been set through
                // SetDatabaseDelegates.
                return ImageHelper.FormatSatelliteImageTag(getDatabaseId(false), _simpleImage.PictureSetId, _simpleImage.PictureId);
            }
        }

        public string Path
        {
            get
            {
                return _simpleImage.FilePathOriginal;
            }
        }

        public bool Metafile
        {
            get
            {
                return _simpleImage.Metafile;
            }
        }

        private static SimpleImageHelper _imageHelper;
        /// <summary>
        /// Created on first use and then shared by all images.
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


    }
}
