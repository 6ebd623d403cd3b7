using System;
using System.Xml;

namespace SingleFeeder
{
    /// <summary>
    /// Base of the inline elements of a paragraph (<see cref="SFSpan"/>, <see cref="SFImageInline"/>).
    /// </summary>
    public abstract class SFInline
    {
        /// <summary>
        /// The kind of the inline as the segmentation classified it.
        /// </summary>
        public SFInlineType InlineType { get; set; }

        /// <summary>
        /// The XAML element this inline was read from; null when built in code.
        /// </summary>
        public XmlElement XmlOrigin { get; protected set; }
    }
}
