using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace SingleFeeder
{
    /// <summary>
    /// A MIFContainer which can be written to the clipboard, to be pasted into Word or FrameMaker.
    /// </summary>
    public class SatelliteMIFContainer : ClipboardMIFContainer
    {
        #region Private fields and constants -----

        private const string MIFKey = "FrameMaker Interchange";
        private const string MIFKeyUnicode = "FrameMaker UNICODE Interchange";
        private const string uniqueKey = "unique";

        private HtmlElement[] htmlElements;
        private Dictionary<string, XmlElement> paragraphFormatsByTag;

        #endregion
        
        #region SatelliteMIFContainer() -----

        /// <summary>
        /// A new container with paragraphs for writing to the clipboard.
        /// </summary>
        /// <param name="documentSearchResult">
        /// The FrameMaker document the container is bound to.
        /// Is needed for copying the paragraph formats.</param>
        /// <param name="htmlElements">
        /// The paragraphs to write to the container.</param>
        public SatelliteMIFContainer(
            DocumentSearchResult documentSearchResult,
            params HtmlElement[] htmlElements)
            : base(documentSearchResult != null ? documentSearchResult.FrameMakerDocumentId : -1, false)
        {
            this.htmlElements = htmlElements;
        }

        #endregion

        #region WriteToClipboard() -----

        /// <summary>
        /// Write this container the given clipboard data object, in format MIF and UNICODE MIF.
        /// </summary>
        /// <param name="dataObject">
        /// The clipboard data object to write this container to.</param>
        public void WriteToClipboard(DataObject dataObject)
        {
            // Nothing is written unless every element is a SatelliteParagraph, because
            // AddParagraphs casts each one to that type.
            if (!this.IsEmpty &&
                this.htmlElements != null && this.htmlElements.Length > 0 &&
                this.htmlElements.OfType<SatelliteParagraph>().Count() == this.htmlElements.Length)
            {
                this.PrepareForExport();
                // The text flow is emptied so only the selected paragraphs end up in the exported
                // MIF.
                this.textFlow.Clear();
                // Formats must be collected before AddParagraphs, which looks them up by class
                // name.
                this.CollectParagraphFormats();
                this.AddParagraphs();
                this.AddStream(dataObject);
            }
        }

        #endregion

        #region CollectParagraphFormats() -----

        private void CollectParagraphFormats()
        {
            XmlElement[] paraTags = 
                this.root.GetParagraphTagsFromCatalog();
            // Keys are the decoded tag names; ToDictionary throws if two catalog entries decode to
            // the same tag.
            this.paragraphFormatsByTag = paraTags.ToDictionary(
                tag => MIFContainerBase.MIFDecode(
                    tag.GetAttribute(MIFSFXmlAttribute.SFMIFString.ToString())),
                tag => (tag.ParentNode as XmlElement));
        }

        #endregion

        #region AddParagraphs() -----

        private void AddParagraphs()
        {
            foreach (SatelliteParagraph satteliteParagraph in this.htmlElements)
            {
                string unique = null;
                // A Unique such as "12__345" yields "345"; any other form leaves the paragraph
                // without a Unique element.
                Match mUnique = regexParagraphUnique.Match(satteliteParagraph.Unique);
                if (mUnique.Success)
                {
                    unique = mUnique.Groups[uniqueKey].Value;
                }
                MIFParagraph mifPara = new MIFParagraph(
                    this, this.textFlow, unique);

                // Falls back to a bare format carrying only the tag when the catalog has no
                // matching entry.
                if (!this.CopyFormatFromParagraphCatalog(mifPara, satteliteParagraph.ClassName))
                {
                    MIFParagraphFormat mifParaFormat = mifPara.AddFormat(this);
                    if (!string.IsNullOrEmpty(satteliteParagraph.ClassName))
                    {
                        mifParaFormat.SetTag(
                            this, this.MIFEncode(satteliteParagraph.ClassName));
                    }
                }

                MIFParaLine mifLine = mifPara.AddLine(this);
                foreach (SatelliteSpan satelliteSpan in satteliteParagraph)
                {
                    // mifLine is passed by ref because a hard return in the text starts a new
                    // line, and later spans must go there.
                    mifPara.AddText(this, satelliteSpan.Text, ref mifLine);
                }
            }
        }

        private bool CopyFormatFromParagraphCatalog(MIFParagraph mifPara, string tag)
        {
            if ((tag != null) && this.paragraphFormatsByTag.ContainsKey(tag))
            {
                // The catalog element is cloned so the catalog keeps its own copy and can serve
                // further paragraphs.
                mifPara.AddFormat(
                    (XmlElement)this.paragraphFormatsByTag[tag].Clone());
                return true;
            }
            return false;
        }

        private static Regex regexParagraphUnique = new Regex(
            string.Format(
                @"\A\d+__(?<{0}>\d+)\z",
                uniqueKey),
            RegexOptions.Compiled);

        #endregion
        
        #region AddStream()

        /// <summary>
        /// Adds the containers InnerXml to the clipbaord data object.
        /// </summary>
        /// <param name="dataObject">
        /// The clipboard data object to add the container's InnerXml to.</param>
        private void AddStream(DataObject dataObject)
        {
            // The clipboard format name must match the encoding the container writes.
            string key = 
                this.SupportsUnicode ? MIFKeyUnicode : MIFKey;
            MemoryStream stream = new MemoryStream();
            bool withSpokenVariables = false;
            // Exported without spoken variables.
            this.GetBackAndWriteMIF(stream, withSpokenVariables);
            dataObject.SetData(key, stream);
        }

        #endregion
    }
}
