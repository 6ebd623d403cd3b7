/*
 * Defines the start marker of a module range in a Telerik rich-text document, with a Name and a
 * numeric ModuleID that are written to XAML next to the annotation id. Static compiled regexes
 * work on that serialized text: one finds start tags and captures their values, one matches a
 * start tag with the content up to an end tag, and one splits a start tag so its AnnotationID can
 * be swapped. The copy overrides carry Name and ModuleID across only when the source element is of
 * this same type.
 */
using System.Linq;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.Model;
using System.Text.RegularExpressions;
using System.Xml.XPath;

namespace SingleFeeder
{
    /// <summary>
    /// Marks the start of a module range in the document.
    /// </summary>
    public class moduleRangeStart : FieldRangeStartBase
    {
        /// <summary>
        /// This prefix is shared by the start tag and the moduleRangeEnd tag, so it matches either
        /// marker.
        /// </summary>
        public const string RangeSeperator = "<custom1:moduleRange";

        /// <summary>
        /// This is a format string for regExReplaceAnnotationId: string.Format with "42" gives
        /// $1"42"$3, which keeps groups one and three and replaces group two with the quoted new
        /// id.
        /// </summary>
        public const string ReplacementFormatAnnotationId = "$1\"{0}\"$3";

        public static Regex RegEx
        {
            get
            {
                return moduleRangeStart.regEx;
            }
        }

        public static Regex RegExPairWithContent
        {
            get
            {
                return moduleRangeStart.regExPairWithContent;
            }
        }

        public static Regex RegExReplaceAnnotationId
        {
            get
            {
                return moduleRangeStart.regExReplaceAnnotationId;
            }
        }

        /// <summary>
        /// The regexes below expect these attributes after AnnotationID in the order ModuleID,
        /// Name, and match nothing if the order differs.
        /// </summary>
        [XamlSerializable]
        public string Name { get; set; }
        [XamlSerializable]
        public int ModuleID { get; set; }

        /// <summary>
        /// Returns false.
        /// </summary>
        public override bool SkipPositionBefore
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true. Field characters should be copied.
        /// </summary>
        public override bool IsCopyable
        {
            get
            {
                return true;
            }
        }

        public override Inline CopyFromStartOfInlineToEndPosition(DocumentPosition endPosition)
        {
            return base.CopyFromStartOfInlineToEndPosition(endPosition);
        }

        public override Inline CopyFromPositionToEndOfInline(DocumentPosition startPosition, DocumentPosition endPosition)
        {
            return base.CopyFromPositionToEndOfInline(startPosition, endPosition);
        }

        public override bool SkipPositionsInRange
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// This is true when at least one start tag has the exact attribute layout of regEx; no end
        /// tag is required.
        /// </summary>
        public static bool XamlContainsModule(string xaml)
        {
            return regEx.IsMatch(xaml);
        }

        /// <summary>
        /// The groups capture AnnotationID, ModuleID and Name in that order, and each lazy .+?
        /// stops at its first closing quote.
        /// </summary>
        private static Regex regEx = new Regex(@"<custom1:moduleRangeStart AnnotationID=""(.+?)"" ModuleID=""(.+?)"" Name=""(.+?)"" />", RegexOptions.Compiled);
        /// <summary>
        /// The content takes one or more characters, newlines included, and stops before the first
        /// moduleRangeEnd tag. A nested range therefore ends at the inner end tag, and an empty
        /// range does not match.
        /// </summary>
        private static Regex regExPairWithContent = new Regex(@"<custom1:moduleRangeStart AnnotationID="".+?"" ModuleID="".+?"" Name="".+?"" />(((?!<custom1:moduleRangeEnd)[^\a])+)<custom1:moduleRangeEnd AnnotationID="".+?"" />", RegexOptions.Compiled);
        /// <summary>
        /// Group two holds only the quoted id, so a replacement keeps the tag prefix and the
        /// ModuleID and Name tail.
        /// </summary>
        private static Regex regExReplaceAnnotationId = new Regex(@"(<custom1:moduleRangeStart AnnotationID=)("".+?"")( ModuleID="".+?"" Name="".+?"" />)", RegexOptions.Compiled);

        public moduleRangeStart()
        {
        }

        /// <summary>
        /// Returns a new moduleRangeStart instance.
        /// </summary>
        /// <returns></returns>
        protected override DocumentElement CreateNewElementInstance()
        {
            return new moduleRangeStart();
        }

        /// <summary>
        /// Copies content from specified element.
        /// </summary>
        /// <param name="fromElement">The element to copy from.</param>
        protected override void CopyContentFromOverride(DocumentElement fromElement)
        {
            // Name and ModuleID are copied only from a moduleRangeStart, and other sources leave
            // them unchanged.
            base.CopyPropertiesFromOverride(fromElement);
            if (fromElement is moduleRangeStart)
            {
                this.Name = ((moduleRangeStart)fromElement).Name;
                this.ModuleID = ((moduleRangeStart)fromElement).ModuleID;
            }
        }


        /// <summary>
        /// Creates a deep copy of this instance.
        /// </summary>
        /// <returns>A deep copy of this instance.</returns>
        public override DocumentElement CreateDeepCopy()
        {
            DocumentElement copy = base.CreateDeepCopy();

            // Only ModuleID is set on the copy here, and a copy of another type is returned
            // untouched.
            if (copy is moduleRangeStart)
            {
                (copy as moduleRangeStart).ModuleID = this.ModuleID;
            }

            return copy;
        }

        protected override void CopyPropertiesFromOverride(DocumentElement fromElement)
        {
            base.CopyPropertiesFromOverride(fromElement);
            if (fromElement is moduleRangeStart)
            {
                this.Name = ((moduleRangeStart)fromElement).Name;
                this.ModuleID = ((moduleRangeStart)fromElement).ModuleID;
            }
        }
    }
}
