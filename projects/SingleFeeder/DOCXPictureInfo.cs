/*
 * Holds one Word picture element along with inner drawing, VML and property elements that callers
 * record against it, and hands each back by its type. The constructor fixes the outer element (an
 * embedded object, drawing or picture) from its runtime type. Set then records inner elements one
 * type at a time, and Get returns the field matching the requested type. The non-visual drawing
 * properties are not stored; they are read from the recorded picture element on each Get. The
 * embedded, linked and anchor flags, URIs and part references are plain slots that this class
 * never reads or sets itself.
 */
#region		imports
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using DocumentFormat.OpenXml.Packaging;
using System;
using System.IO.Packaging;
using Blip = DocumentFormat.OpenXml.Drawing.Blip;
using GraphicData = DocumentFormat.OpenXml.Drawing.GraphicData;
using Shape = DocumentFormat.OpenXml.Vml.Shape;
using OleObject = DocumentFormat.OpenXml.Vml.Office.OleObject;
using ImageData = DocumentFormat.OpenXml.Vml.ImageData;
using NonVisualDrawingProperties = DocumentFormat.OpenXml.Drawing.Pictures.NonVisualDrawingProperties;
using DocProperties = DocumentFormat.OpenXml.Drawing.Wordprocessing.DocProperties;
#endregion

namespace SingleFeeder
{
    internal class DOCXPictureInfo<TPic> where TPic : OpenXmlElement
    {
        #region	 members
        /// <summary>
        /// The constructor sets exactly one of these three outer-element fields and the other two
        /// stay null, so Get of a different outer type returns null.
        /// </summary>
        EmbeddedObject embeddedObject;
        Drawing drawing;
        Picture picture;

        /// <summary>
        /// Nothing in this class writes or checks the values below; only their property accessors
        /// touch them.
        /// </summary>
        bool isEmbedded;
        bool isLinked;
        bool isAnchor;
        Uri uriEmbedded;
        Uri uriLinked;
        PackagePart imageDataPart;
        ExternalRelationship externalImageRelationship;

        public bool IsEmbedded { get => isEmbedded; set => isEmbedded = value; }
        public bool IsLinked { get => isLinked; set => isLinked = value; }
        public bool IsAnchor { get => isAnchor; set => isAnchor = value; }
        public Uri UriEmbedded { get => uriEmbedded; set => uriEmbedded = value; }
        public Uri UriLinked { get => uriLinked; set => uriLinked = value; }
        public PackagePart ImageDataPart { get => imageDataPart; set => imageDataPart = value; }
        public ExternalRelationship ExternalImageRelationship { get => externalImageRelationship; set => externalImageRelationship = value; }
        #endregion

        #region for picture
        /// <summary>
        /// Inner elements recorded through Set. Each stays null until Set is called with its type,
        /// and a later Set of the same type replaces the earlier element.
        /// </summary>
        Blip blip = null;
        Shape shape = null;
        OleObject oleObject = null;
        GraphicData graphicData = null;
        ImageData imageData = null;
        DocumentFormat.OpenXml.Drawing.Pictures.Picture picPicture = null;
        NonVisualDrawingProperties nvDrawingProperties = null;
        DocProperties docProperties = null;
        #endregion

        #region setters
        public DOCXPictureInfo(TPic picture)
        {
            // Dispatch follows the argument's runtime type, so a TPic declared as OpenXmlElement
            // still works when it holds one of the three accepted elements. The cast goes through
            // OpenXmlElement because a generic parameter cannot be cast directly to an unrelated
            // concrete type.
            if (   picture is EmbeddedObject)
            {
                embeddedObject = (EmbeddedObject)((OpenXmlElement)picture);
            }
            else if (picture is Drawing)
            {
                drawing = (Drawing)((OpenXmlElement)picture);
            }
            else if (picture is Picture)
            {
                this.picture = (Picture)((OpenXmlElement)picture);
            }
            else
            {
                throw new ArgumentException($"DOCXPictureInfo: Wrong Type: {picture.GetType()}");
            }
        }

        /// <summary>
        /// Dispatch follows typeof(TValue), the type argument, not the value's runtime type. For
        /// example, Set&lt;OpenXmlElement&gt;(blip) reaches the final else and throws, while
        /// Set(blip) with blip declared as Blip infers TValue = Blip and stores it. The outer types
        /// and NonVisualDrawingProperties are not accepted here.
        /// </summary>
        public void Set<TValue>(TValue value) where TValue : OpenXmlElement
        {
            Type type = typeof(TValue);
            if ( type == typeof(Blip))
            {
                blip = (Blip)(OpenXmlElement)value;
            }
            else if (type == typeof(Shape))
            {
                shape = (Shape)(OpenXmlElement)value;
            }
            else if (type == typeof(OleObject))
            {
                oleObject = (OleObject)(OpenXmlElement)value;
            }
            else if (type == typeof(GraphicData))
            {
                graphicData = (GraphicData)(OpenXmlElement)value;
            }
            else if (type == typeof(DocumentFormat.OpenXml.Drawing.Pictures.Picture))
            {
                picPicture = (DocumentFormat.OpenXml.Drawing.Pictures.Picture)(OpenXmlElement)value;
            }
            else if (type == typeof(ImageData))
            {
                imageData = (ImageData)(OpenXmlElement)value;
            }
            else if (type == typeof(DocProperties))
            {
                docProperties = (DocProperties)(OpenXmlElement)value;
            }
            else
            {
                throw new ArgumentException($"DOCXPictureInfo.Set(): Wrong Type: {type}");
            }
        }

        /// <summary>
        /// Dispatch also follows typeof(TValue). The matching field goes through
        /// Convert.ChangeType, which returns null for a null reference, so a type that was never
        /// recorded comes back as null. An unlisted type throws rather than yielding null.
        /// </summary>
        public void Get<TValue>(out TValue value) where TValue : OpenXmlElement
        {
            Type tType = typeof(TValue);

            if (tType == typeof(Drawing))
                value = (TValue)Convert.ChangeType(drawing, tType);
            else if (tType == typeof(EmbeddedObject))
                value = (TValue)Convert.ChangeType(embeddedObject, tType);
            else if (tType == typeof(Picture))
                value = (TValue)Convert.ChangeType(picture, tType);
            else if (tType == typeof(Blip))
                value = (TValue)Convert.ChangeType(blip, tType);
            else if (tType == typeof(Shape))
                value = (TValue)Convert.ChangeType(shape, tType);
            else if (tType == typeof(OleObject))
                value = (TValue)Convert.ChangeType(oleObject, tType);
            else if (tType == typeof(GraphicData))
                value = (TValue)Convert.ChangeType(graphicData, tType);
            else if (tType == typeof(DocumentFormat.OpenXml.Drawing.Pictures.Picture))
                value = (TValue)Convert.ChangeType(picPicture, tType);
            else if (tType == typeof(NonVisualDrawingProperties))
                value = (TValue)Convert.ChangeType((object)GetNonVisualDrawingProperties(), tType);
            else if (tType == typeof(DocProperties))
                value = (TValue)Convert.ChangeType((object)docProperties, tType);
            else if (tType == typeof(ImageData))
                value = (TValue)Convert.ChangeType((object)imageData, tType);
            else
            {
                throw new ArgumentException($"DOCXPictureInfo.Get(): Wrong Type: {tType}");
            }
        }
        #endregion

        #region support functions
        /// <summary>
        /// Reads the properties from the picture element recorded by Set, so they reflect its
        /// current children. Returns null when no such picture was recorded or it lacks non-visual
        /// picture properties.
        /// </summary>
        NonVisualDrawingProperties GetNonVisualDrawingProperties()
        {
            if (picPicture != null && picPicture.NonVisualPictureProperties != null)
            {
                return picPicture.NonVisualPictureProperties.NonVisualDrawingProperties;
            }
            return null;
        }
        #endregion
    }

}
