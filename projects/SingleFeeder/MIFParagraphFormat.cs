/*
 * Wraps a Pgf paragraph format element and gives read access to its tag, font, indents, alignment,
 * spacing, line spacing and leading. Each value is paired with a Has property that only checks
 * whether the child element exists, so callers can tell a missing setting from a stored value
 * before reading it. A format can wrap an existing element or be created as a new Pgf under a
 * paragraph, and its tag can then be set.
 */
using System.Xml;

namespace SingleFeeder
{
    public class MIFParagraphFormat : MIFElementBase
    {
        /// <summary>
        /// Wraps a Pgf element that already exists.
        /// </summary>
        public MIFParagraphFormat(XmlElement pgf)
            : base(pgf, MIFElementName.Pgf)
        {
        }

        /// <summary>
        /// Creates a new Pgf element under the paragraph; AllowChildren is called so that child
        /// elements such as the tag can be added to it.
        /// </summary>
        public MIFParagraphFormat(MIFContainerBase container, MIFParagraph parent) :
            base(container, MIFElementName.Pgf, parent)
        {
            AllowChildren();
        }

        public bool HasTag { get { return this.HasNode<XmlElement>(XmlName.PgfTag); } }

        public string Tag
        {
            get
            {
                // The tag is read from the SFMIFString attribute of PgfTag, not from the element's
                // inner text.
                return this.GetAttributeValue(XmlName.PgfTag, MIFSFXmlAttribute.SFMIFString);
            }
        }

        public MIFFont Font
        {
            get
            {
                // The font is read from the PgfFont child.
                return GetFont(XmlName.PgfFont);
            }
        }

        public bool HasFirstIndent { get { return this.HasNode<XmlElement>(XmlName.PgfFIndent); } }

        public double FirstIndent
        {
            get
            {
                // Reads token 0 of the element's value as a double; check HasFirstIndent first to
                // know whether the element exists.
                return this.GetElementValueTokenDouble(0, XmlName.PgfFIndent);
            }
        }

        public bool HasLeftIndent { get { return this.HasNode<XmlElement>(XmlName.PgfLIndent); } }

        public double LeftIndent
        {
            get
            {
                return this.GetElementValueTokenDouble(0, XmlName.PgfLIndent);
            }
        }

        public bool HasRightIndent { get { return this.HasNode<XmlElement>(XmlName.PgfRIndent); } }

        public double RightIndent
        {
            get
            {
                return this.GetElementValueTokenDouble(0, XmlName.PgfRIndent);
            }
        }

        public bool HasAlignment { get { return this.HasNode<XmlElement>(XmlName.PgfAlignment); } }

        public MIFParagraphAlignment Alignment
        {
            get
            {
                // The element's value is parsed into the MIFParagraphAlignment enum.
                return this.GetElementEnumValue<MIFParagraphAlignment>(XmlName.PgfAlignment);
            }
        }

        public bool HasSpacingBefore { get { return this.HasNode<XmlElement>(XmlName.PgfSpBefore); } }

        public double SpacingBefore
        {
            get
            {
                return this.GetElementValueTokenDouble(0, XmlName.PgfSpBefore);
            }
        }

        public bool HasSpacingAfter { get { return this.HasNode<XmlElement>(XmlName.PgfSpAfter); } }

        public double SpacingAfter
        {
            get
            {
                return this.GetElementValueTokenDouble(0, XmlName.PgfSpAfter);
            }
        }

        public bool HasLineSpacing { get { return this.HasNode<XmlElement>(XmlName.PgfLineSpacing); } }

        public MIFParagraphLineSpacing LineSpacing
        {
            get
            {
                // The element's value is parsed into the MIFParagraphLineSpacing enum.
                return this.GetElementEnumValue<MIFParagraphLineSpacing>(XmlName.PgfLineSpacing);
            }
        }

        public bool HasLeading { get { return this.HasNode<XmlElement>(XmlName.PgfLeading); } }

        public double Leading
        {
            get
            {
                return this.GetElementValueTokenDouble(0, XmlName.PgfLeading);
            }
        }

        internal void SetTag(MIFContainerBase container, string tag)
        {
            // A null or empty tag leaves the format unchanged, so an existing PgfTag is never
            // cleared through this method.
            if (!string.IsNullOrEmpty(tag))
            {
                // Updates PgfTag if it is present, otherwise appends it; the null argument gives
                // no anchor element.
                SetOrAppendStringElement(container, XmlName.PgfTag, tag, null);
            }
        }

        private enum XmlName
        {
            PgfTag,
            PgfFont,
            PgfFIndent,
            PgfLIndent,
            PgfRIndent,
            PgfAlignment,
            PgfSpBefore,
            PgfSpAfter,
            PgfLineSpacing,
            PgfLeading,
        }
    }
}
