/*
 * Wraps an SFMIFInset element and reads its id, its type and the Unique value of the element two
 * levels above it.
 */
using System;
using System.Xml;

namespace SingleFeeder
{
    public class SFMIFInset : MIFElementBase
    {
        public SFMIFInset(XmlElement inset)
            : base(inset, MIFElementName.SFMIFInset)
        {
        }

        public String Id
        {
            get
            {
                return GetElementValue(MIFElementName.SFMIFInsetId);
            }
            // Only an existing SFMIFInsetId child is updated. When there is none, the value is
            // dropped.
            set
            {
                SetElementValue(MIFElementName.SFMIFInsetId, value);
            }
        }

        public MIFGraphicType? GraphicType
        {
            get
            {
                return GetElementEnumValueNullable<MIFGraphicType>(MIFElementName.SFMIFInsetType);
            }
        }

        public String InsetType
        {
            get
            {
                return GetElementValue(MIFElementName.SFMIFInsetType);
            }
        }
        /// <summary>
        /// Goes up two levels, which in the ImportObject/SFMIFInsets/SFMIFInset layout that
        /// MIFFrame selects reaches the import object, and reads its Unique child.
        /// </summary>
        public int ParentUnique
        {
            get
            {
                return GetElementIntValue("..", "..", MIFImportObject.XmlName.Unique);
            }
        }
    }
}
