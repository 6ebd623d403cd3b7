using System;
using System.Linq;
using System.Web;
using System.Xml;

namespace SingleFeeder
{
    /// <summary>
    /// Clipboard copy of a MIF document, trimmed to the catalogs and settings that export needs
    /// plus the first text flow.
    /// </summary>
    public class ClipboardMIFContainer : MIFContainerBase
    {
        protected MIFTextFlow textFlow;

        /// <summary>
        /// Indicating if the content of the container is reduced to a empty text flow. Happens if the clipboard contains Tables and Catalogs, but no actual content.
        /// Furthermore the Text Flow may be empty.
        /// </summary>
        public bool IsEmpty { get; private set; }

        public ClipboardMIFContainer(XmlDocument originalXmlDocument, bool addInMode)
            : base(getMIFClipboardXml, updateMIFClipboardXml, ContainerMode.Clipboard | ContainerMode.Export | (addInMode ? ContainerMode.AddIn : 0))
        {
            // Works on a clone so that removing top-level elements leaves the caller's document
            // untouched.
            xmlDocument = originalXmlDocument.Clone() as XmlDocument;
            var docElement = xmlDocument.DocumentElement;
            if (docElement.Name == MIFElementName.MIFFile.ToString())
            {
                // ToList takes a snapshot first, because removing children while iterating the
                // live ChildNodes list would skip siblings.
                foreach (XmlElement child in docElement.ChildNodes.OfType<XmlElement>().ToList())
                {
                    // Only direct children of MIFFile are filtered; any top-level element whose
                    // name is not in remainingXmlElementNames is dropped, including pages and text
                    // flows.
                    if (!remainingXmlElementNames.Contains(child.Name))
                    {
                        // remove all xml nodes that are not required for export
                        docElement.RemoveChild(child);
                    }
                }
            }

            // Must run after trimming so that the root and its unique index see only the reduced
            // tree.
            LoadMIFFileRoot();

            textFlow = new MIFTextFlow(this, root);
        }

        // updates Xml in database - is necessary when the container is created in the Add-in during paste-operation, when target document already exists
        // called by MIFConverter.CheckPastedContainer()
        public void UpdateInDB(int framemakerDocumentId) { this.UpdateXml(framemakerDocumentId); }

        /// <summary>
        /// Mixes values from two enums; only their ToString names matter, which must equal the MIF
        /// element names exactly.
        /// </summary>
        private static readonly Enum[] remainingXmlElements = new Enum[]
     {
         XmlName.Units, XmlName.CharUnits, 
         MIFElementName.ColorCatalog, XmlName.ConditionCatalog, XmlName.CombinedFontCatalog, MIFElementName.PgfCatalog, XmlName.ElementDefCatalog,
         XmlName.FmtChangeListCatalog, MIFElementName.FontCatalog, XmlName.RulingCatalog, XmlName.TblCatalog, XmlName.KumihanCatalog,
         XmlName.VariableFormats, XmlName.MarkerTypeCatalog, MIFElementName.XRefFormats,   
         MIFElementName.Document,   
         XmlName.InitialAutoNums
     };

        /// <summary>
        /// Built after remainingXmlElements by static field order; moving this field above that one
        /// would make Select run on null.
        /// </summary>
        private static readonly string[] remainingXmlElementNames = remainingXmlElements.Select(element => element.ToString()).ToArray();

        /// <summary>
        /// Starts as empty and stays so when the id is not positive, the XML cannot be loaded, or
        /// no text flow wraps.
        /// </summary>
        public ClipboardMIFContainer(int frameMakerDocumentId, bool addInMode) : base(getMIFClipboardXml, updateMIFClipboardXml, ContainerMode.NoIOMode | ContainerMode.Export | (addInMode ? ContainerMode.AddIn : 0))
        {
            IsEmpty = true;
            if (frameMakerDocumentId > 0 && LoadXml(frameMakerDocumentId))
            {
                this.FramemakerDocumentId = frameMakerDocumentId;
                LoadMIFFileRoot();
                var firstTextFlow = root.GetFirstTextFlow();
                textFlow = new MIFTextFlow(firstTextFlow);

                // IsEmpty tracks only whether a text flow was found; a text flow with no paragraphs
                // still counts as not empty.
                IsEmpty = firstTextFlow == null;
            }
        }

        private enum XmlName
        {
            Units,
            CharUnits,
            ConditionCatalog,
            CombinedFontCatalog,
            ElementDefCatalog,
            FmtChangeListCatalog,
            RulingCatalog,
            TblCatalog,
            KumihanCatalog,
            VariableFormats,
            MarkerTypeCatalog,
            InitialAutoNums
        }
    }
}
