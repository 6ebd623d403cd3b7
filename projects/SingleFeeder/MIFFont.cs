/*
 * Reads and builds the font description of a MIF Font or PgfFont element. Each property is one
 * child element. String-valued properties are kept in the child's SFMIFString attribute, while
 * size, underlining, strike and position are kept in the child's text. The Has properties report
 * whether exactly one such child exists. SubtractFont removes the properties that equal those of
 * another font, so the element keeps only what differs.
 */
using System;
using System.Linq;
using System.Xml;
using System.Globalization;

namespace SingleFeeder
{
    public class MIFFont : MIFElementBase
    {
        /// <summary>
        /// Set only by the constructor that builds a new font. A font wrapped from an existing
        /// element has no container, so the Append methods add nothing to it.
        /// </summary>
        MIFContainerBase container;

        /// <summary>
        /// Enum.Parse throws if the tag is not a MIFElementName member. The check below then
        /// accepts only Font and PgfFont.
        /// </summary>
        public MIFFont(XmlElement font)
            : base(font, (MIFElementName)Enum.Parse(typeof(MIFElementName), font.Name))
        {
            if (xmlElement.Name != MIFElementName.Font.ToString() && xmlElement.Name != MIFElementName.PgfFont.ToString())
            {
                throw new Exception(String.Format("MIFFont: The Name of the XmlElement does not match: {0} ", xmlElement.Name));
            }
        }

        /// <summary>
        /// Builds a new Font under the paragraph line. It marks the element as allowed to have
        /// children and adds the three children FTag, FLocked and FEncoding that SubtractFont never
        /// removes.
        /// </summary>
        public MIFFont(MIFContainerBase container, MIFParaLine parent)
            : base(container, MIFElementName.Font, parent)
        {
            this.container = container;
            AllowChildren();
            AppendStringElement(container, XmlName.FTag, string.Empty, null);
            AppendBoolElement(container, XmlName.FLocked, MIFBoolean.No, null);
            AppendStringElement(container, XmlName.FEncoding, "FrameRoman", null);
        }

        private enum XmlName
        {
            FFamily,
            FAngle,
            FSize,
            FColor,
            FUnderlining,
            FWeight,
            FStrike,
            FPosition,
            FLocked,
            FTag,
            FEncoding,
        }

        /// <summary>
        /// Here and in the other Has properties, duplicate children count as absent, because
        /// exactly one match is required.
        /// </summary>
        public bool HasFontFamily
        {
            get
            {
                return SelectNodes<XmlElement>(XmlName.FFamily).Count() == 1;
            }
        }
        public bool HasFontAngle
        {
            get
            {
                return SelectNodes<XmlElement>(XmlName.FAngle).Count() == 1;
            }
        }
        public bool HasFontSize
        {
            get
            {
                return SelectNodes<XmlElement>(XmlName.FSize).Count() == 1;
            }
        }
        public bool HasFontColor
        {
            get
            {
                return SelectNodes<XmlElement>(XmlName.FColor).Count() == 1;
            }
        }
        public bool HasUnderlining
        {
            get
            {
                return SelectNodes<XmlElement>(XmlName.FUnderlining).Count() == 1;
            }
        }
        public bool HasFontWeight
        {
            get
            {
                return SelectNodes<XmlElement>(XmlName.FWeight).Count() == 1;
            }
        }
        public bool HasStrike
        {
            get
            {
                return SelectNodes<XmlElement>(XmlName.FStrike).Count() == 1;
            }
        }
        public bool HasPosition
        {
            get
            {
                return SelectNodes<XmlElement>(XmlName.FPosition).Count() == 1;
            }
        }
        public bool HasFTag
        {
            get
            {
                return SelectNodes<XmlElement>(XmlName.FTag).Count() == 1;
            }
        }
        public String FontFamily
        {
            get
            {
                return GetAttributeValue(XmlName.FFamily, MIFSFXmlAttribute.SFMIFString);
            }
        }
        public void AppendFontFamily(String value)
        {
            AppendStringElement(container, XmlName.FFamily, value);
        }
        public String FontAngle
        {
            get
            {
                return GetAttributeValue(XmlName.FAngle, MIFSFXmlAttribute.SFMIFString);
            }
        }
        public void AppendFontAngle(String value)
        {
            AppendStringElement(container, XmlName.FAngle, value);
        }
        /// <summary>
        /// Reads the first token of the FSize text, so " 12.0 pt" gives 12. Returns -1 when the
        /// child is missing or not numeric.
        /// </summary>
        public double FontSize
        {
            get
            {
                return GetElementValueTokenDouble(0, XmlName.FSize);
            }
        }
        /// <summary>
        /// The format "##.0" keeps one decimal and drops a leading zero, so 12 is written as " 12.0
        /// pt" and 0.5 as " .5 pt". FontSize reads either form back.
        /// </summary>
        public void AppendFontSize(double value)
        {
            AppendElement(container, XmlName.FSize, ' ' + value.ToString("##.0", CultureInfo.InvariantCulture) + " pt");
        }
        public String FontColor
        {
            get
            {
                return GetAttributeValue(XmlName.FColor, MIFSFXmlAttribute.SFMIFString);
            }
        }
        public void AppendFontColor(String value)
        {
            AppendStringElement(container, XmlName.FColor, value);
        }
        public MIFFontUnderlining Underlining
        {
            get
            {
                return GetElementEnumValue<MIFFontUnderlining>(XmlName.FUnderlining);
            }
        }
        public void AppendUnderlining(MIFFontUnderlining value)
        {
            AppendElement(container, XmlName.FUnderlining, value.ToString());
        }
        public String FontWeight
        {
            get
            {
                return GetAttributeValue(XmlName.FWeight, MIFSFXmlAttribute.SFMIFString);
            }
        }
        public void AppendFontWeight(String value)
        {
            AppendStringElement(container, XmlName.FWeight, value);
        }
        public bool Strike
        {
            get
            {
                return GetElementBooleanValue(XmlName.FStrike);
            }
        }
        public void AppendStrike(bool value)
        {
            AppendElement(container, XmlName.FStrike, value ? MIFBoolean.Yes.ToString() : MIFBoolean.No.ToString());
        }
        public MIFFontPosition Position
        {
            get
            {
                return GetElementEnumValue<MIFFontPosition>(XmlName.FPosition);
            }
        }
        public void AppendPosition(MIFFontPosition value)
        {
            AppendElement(container, XmlName.FPosition, value.ToString());
        }
        public String FTag
        {
            get
            {
                return GetAttributeValue(XmlName.FTag, MIFSFXmlAttribute.SFMIFString);
            }
        }
        public void AppendFTag(String value)
        {
            AppendStringElement(container, XmlName.FTag, value);
        }

        /// <summary>
        /// The style name goes on the font element itself, not on a child.
        /// </summary>
        public void AppendSFStyleName(String styleName)
        {
            SetAttributeValue(MIFSFXmlAttribute.SFStyleName, styleName);
        }
        public String SFStyleName
        {
            get
            {
                return GetAttributeValue(MIFSFXmlAttribute.SFStyleName);
            }
        }

        /// <summary>
        /// Removes each child, except FLocked, FTag and FEncoding, whose OuterXml equals that of
        /// the first same-named child in otherFont. For example, if both fonts have the same FSize
        /// but different FWeight, FSize is removed and FWeight stays. Children missing from
        /// otherFont are kept.
        /// </summary>
        public void SubtractFont(MIFFont otherFont)
        {
            if (otherFont != null)
            {
                // The children are copied into an array first, because removing nodes while
                // enumerating the live ChildNodes list would skip siblings.
                var children = xmlElement.ChildNodes.OfType<XmlElement>().ToArray();
                foreach (var child in children)
                {
                    if (child.Name != XmlName.FLocked.ToString() &&
                        child.Name != XmlName.FTag.ToString() &&
                        child.Name != XmlName.FEncoding.ToString()
                        )
                    {
                        var isUnequal = true;
                        if (otherFont.HasNode<XmlElement>(child.Name))
                        {
                            // The comparison uses the serialized XML, so attributes and text must
                            // match exactly for the child to count as equal.
                            isUnequal = otherFont.SelectNodes<XmlElement>(child.Name).First().OuterXml != child.OuterXml;
                        }
                        if (!isUnequal)
                        {
                            child.ParentNode.RemoveChild(child);
                        }
                    }
                }
            }
        }
    }
}
