/*
 * Holds a paragraph's identifiers and converts them to and from a tag string made of " Name:value"
 * pairs. The parameterless constructor, which every constructor except the dictionary one chains
 * to, fills a static table with one compiled regex per attribute the first time it runs. The
 * string constructor then reads each attribute from that table on its own. ToString, GetValues and
 * the dictionary constructor go through DictPropInfo instead: a static map from each
 * SFParagraphTagAttribute to the public property of the same name. They skip values that GetValue
 * treats as unset. GenerateGlobalUnique builds GlobalUnique from whichever identifier attributes
 * are set, or from a new Guid.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SingleFeeder
{
    public class SFParagraphTag
    {
        #region Fields

        #region Common

        /// <summary>
        /// Read pattern for values wrapped in angle brackets, which may hold spaces: "
        /// DisplayStyleName:&lt;Heading 1&gt;" captures "Heading 1". The value must be non-empty
        /// and cannot contain &lt; or &gt;.
        /// </summary>
        private const string pointedBracketsRegexFormat = @"\s{0}:<([^<>]+)>";

        #endregion Common

        #region Element Fields

        /// <summary>
        /// Not an SFParagraphTagAttribute value: it is read with its own regex, written first by
        /// AppendGlobalUnique and left out of Equals.
        /// </summary>
        private string _globalUnique = default(string);

        /// <summary>
        /// Every field starts at its type default, and an attribute missing from a parsed tag keeps
        /// that default.
        /// </summary>
        private Guid _headingId = Guid.Empty;
        private Guid _targetHeadingId = Guid.Empty;
        private Guid _mifInsetId = Guid.Empty;
        private string _tocFieldId = default(string);
        private string _mifXRefFormatName;

        private string _docxUnique;
        private string _pptxSlideId;

        private int _linkToMIFUnique;
        private int _mifPart;
        private String _mifDelimiter;

        private int _modulePosition = default(int);
        private int _targetModulePosition = default(int);
        private int _mifUnique = default(int);

        private int _docxPart = default(int);
        private int _docxIndexEntry = default(int);

        private string _linkToDOCXUnique;

        private string _pptxParagraphId;

        private string _docxCommentId;
        private string _docxCommentTextId;

        private string _latentStyleName;
        private string _displayStyleName;
        private bool _isNumberedHeading;

        private string _idmlStoryId;
        private string _idmlParagraphId;
        private string _idmlBreakId;
        private string _idmlCharacterIndexes;

        private int _xliffFileId;
        private string _xliffUnitId;
        private int _xliffTextId;

        #endregion Element Fields

        #endregion Fields

        #region Name Regex Dictionaries

        /// <summary>
        /// Default read pattern: captures a run of letters, digits, underscores and hyphens, which
        /// covers Guids and signed integers but stops at any other character, so " TocFieldId:a.b"
        /// reads back as "a". The leading \s keeps " MIFUnique:" from matching inside "
        /// LinkToMIFUnique:". It also means a pair at the very start of the string, with no space
        /// before it, is not found.
        /// </summary>
        private static string regexFormat = @"\s{0}:([\w-]+)";
        /// <summary>
        /// Captures up to the next whitespace, so the value may hold punctuation but not spaces.
        /// </summary>
        private static string xRefRegexFormat = @"\s{0}:([\S]+)";
        /// <summary>
        /// Unbracketed values that may contain spaces or punctuation run to the next " Name:" pair
        /// or to the end of the tag.
        /// </summary>
        private static string untilNextAttributeRegexFormat = @"\s{0}:(.+?)(?=\s+\w+:|\s*$)";
        /// <summary>
        /// Every written pair starts with a space, which the \s at the start of each read pattern
        /// relies on.
        /// </summary>
        private static string appendFormat = @" {0}:{1}";

        /// <summary>
        /// Keyed by Enum so InternalAttribute and SFParagraphTagAttribute entries share one table;
        /// boxed values of different enum types never compare equal, even when their numbers match.
        /// </summary>
        private static Dictionary<Enum, Regex> dictAttributeRegex = new Dictionary<Enum, Regex>();

        #endregion

        /// <summary>
        /// Attributes written into the tag that are not SFParagraphTagAttribute values, so
        /// DictPropInfo never sees them.
        /// </summary>
        private enum InternalAttribute
        {
            GlobalUnique
        }

        public SFParagraphTag()
        {
            #region DictTagRegex population

            // The first instance builds the table and later instances reuse it; Dictionary.Add
            // would throw on a repeated key if it were filled twice.
            if (dictAttributeRegex.Count == 0)
            {
                foreach (SFParagraphTagAttribute attr in Enum.GetValues(typeof(SFParagraphTagAttribute)))
                {
                    // The pattern is chosen in this order: MIFXRefFormatName runs to the next
                    // whitespace, bracketed attributes read between < and >, LatentStyleName runs
                    // to the next " Name:" pair, and every other attribute uses the default
                    // pattern.
                    if (attr == SFParagraphTagAttribute.MIFXRefFormatName)
                        dictAttributeRegex.Add(attr, new Regex(String.Format(xRefRegexFormat, attr), RegexOptions.Compiled));
                    else if (attributesInPointedBrackets.Contains(attr))
                        dictAttributeRegex.Add(attr, new Regex(String.Format(pointedBracketsRegexFormat, attr), RegexOptions.Compiled));
                    else if (attr == SFParagraphTagAttribute.LatentStyleName)
                        dictAttributeRegex.Add(attr, new Regex(String.Format(untilNextAttributeRegexFormat, attr), RegexOptions.Compiled));
                    else
                        dictAttributeRegex.Add(attr, new Regex(String.Format(regexFormat, attr), RegexOptions.Compiled));
                }

                //internal attributes
                dictAttributeRegex.Add(InternalAttribute.GlobalUnique, new Regex(String.Format(untilNextAttributeRegexFormat, InternalAttribute.GlobalUnique), RegexOptions.Compiled));
            }

            #endregion
        }

        public SFParagraphTag(Guid headingId)
            : this()
        {
            _headingId = headingId;
        }

        /// <summary>
        /// Sets only the target side that TargetEquals compares against another tag's HeadingId and
        /// ModulePosition.
        /// </summary>
        public SFParagraphTag(Guid targetHeadingId, int targetModulePosition, string tocFieldId)
            : this()
        {
            _targetHeadingId = targetHeadingId;
            _targetModulePosition = targetModulePosition;
            _tocFieldId = tocFieldId;
        }

        public SFParagraphTag(int mifUnique)
            : this()
        {
            _mifUnique = mifUnique;
        }

        /// <summary>
        /// Fills MIFUnique together with the LinkToMIFUnique, MIFPart and MIFDelimiter fields; all
        /// other fields stay at their defaults.
        /// </summary>
        public SFParagraphTag(int mifUnique, int linkToMIFUnique, int mifPart, string mifDelimiter)
            : this()
        {
            _mifUnique = mifUnique;
            _linkToMIFUnique = linkToMIFUnique;
            _mifPart = mifPart;
            _mifDelimiter = mifDelimiter;
        }

        public SFParagraphTag(int mifUnique, Guid mifInsetId)
            : this()
        {
            _mifUnique = mifUnique;
            _mifInsetId = mifInsetId;
        }

        /// <summary>
        /// The bool is not stored; it only selects this overload instead of SFParagraphTag(string
        /// tag), which would parse its argument.
        /// </summary>
        public SFParagraphTag(string mifXRefFormatName, bool isMifXRefFormatName)
            : this()
        {
            _mifXRefFormatName = mifXRefFormatName;
        }

        /// <summary>
        /// A null or empty tag leaves every field at its default. Each attribute is searched for
        /// separately, so pair order does not matter, and only the first match of each name is
        /// used.
        /// </summary>
        public SFParagraphTag(string tag)
            : this()
        {
            if (!String.IsNullOrEmpty(tag))
            {
                // Reused for every lookup. The TryParse calls below write the type default when
                // the text does not parse, so " ModulePosition:x1" matches the pattern yet leaves
                // ModulePosition at 0.
                Match match;

                //internal attributes
                if ((match = dictAttributeRegex[InternalAttribute.GlobalUnique].Match(tag)).Success)
                    _globalUnique = match.Groups[1].Value;

                //element attributes
                if ((match = dictAttributeRegex[SFParagraphTagAttribute.HeadingId].Match(tag)).Success)
                    Guid.TryParse(match.Groups[1].Value, out _headingId);
                if ((match = dictAttributeRegex[SFParagraphTagAttribute.TargetHeadingId].Match(tag)).Success)
                    Guid.TryParse(match.Groups[1].Value, out _targetHeadingId);
                if ((match = dictAttributeRegex[SFParagraphTagAttribute.MIFInsetId].Match(tag)).Success)
                    Guid.TryParse(match.Groups[1].Value, out _mifInsetId);
                if ((match = dictAttributeRegex[SFParagraphTagAttribute.TocFieldId].Match(tag)).Success)
                    _tocFieldId = match.Groups[1].Value;
                if ((match = dictAttributeRegex[SFParagraphTagAttribute.ModulePosition].Match(tag)).Success)
                    Int32.TryParse(match.Groups[1].Value, out _modulePosition);
                if ((match = dictAttributeRegex[SFParagraphTagAttribute.TargetModulePosition].Match(tag)).Success)
                    Int32.TryParse(match.Groups[1].Value, out _targetModulePosition);
                if ((match = dictAttributeRegex[SFParagraphTagAttribute.MIFUnique].Match(tag)).Success)
                    Int32.TryParse(match.Groups[1].Value, out _mifUnique);
                // Uses the whitespace-bounded pattern, so a format name may keep dots or other
                // punctuation.
                if ((match = dictAttributeRegex[SFParagraphTagAttribute.MIFXRefFormatName].Match(tag)).Success)
                    _mifXRefFormatName = match.Groups[1].Value;

                if ((match = dictAttributeRegex[SFParagraphTagAttribute.DOCXUnique].Match(tag)).Success)
                    _docxUnique = match.Groups[1].Value;

                if ((match = dictAttributeRegex[SFParagraphTagAttribute.PPTXSlideId].Match(tag)).Success)
                    _pptxSlideId = match.Groups[1].Value;

                if ((match = dictAttributeRegex[SFParagraphTagAttribute.LinkToMIFUnique].Match(tag)).Success)
                    Int32.TryParse(match.Groups[1].Value, out _linkToMIFUnique);
                if ((match = dictAttributeRegex[SFParagraphTagAttribute.MIFPart].Match(tag)).Success)
                    Int32.TryParse(match.Groups[1].Value, out _mifPart);
                // Bracketed, so " MIFDelimiter:<, >" captures ", " with its space intact.
                if ((match = dictAttributeRegex[SFParagraphTagAttribute.MIFDelimiter].Match(tag)).Success)
                    _mifDelimiter = match.Groups[1].Value;

                if ((match = dictAttributeRegex[SFParagraphTagAttribute.DOCXPart].Match(tag)).Success)
                    Int32.TryParse(match.Groups[1].Value, out _docxPart);
                if ((match = dictAttributeRegex[SFParagraphTagAttribute.DOCXIndexEntry].Match(tag)).Success)
                    Int32.TryParse(match.Groups[1].Value, out _docxIndexEntry);
                if ((match = dictAttributeRegex[SFParagraphTagAttribute.LinkToDOCXUnique].Match(tag)).Success)
                    _linkToDOCXUnique = match.Groups[1].Value;

                if ((match = dictAttributeRegex[SFParagraphTagAttribute.PPTXParagraphId].Match(tag)).Success)
                    _pptxParagraphId = match.Groups[1].Value;

                if ((match = dictAttributeRegex[SFParagraphTagAttribute.DOCXCommentId].Match(tag)).Success)
                    _docxCommentId = match.Groups[1].Value;
                if ((match = dictAttributeRegex[SFParagraphTagAttribute.DOCXCommentTextId].Match(tag)).Success)
                    _docxCommentTextId = match.Groups[1].Value;

                // The capture is lazy and ends before the next whitespace-name-colon or at the
                // end, so " LatentStyleName:Body Text ModulePosition:3" gives "Body Text".
                if ((match = dictAttributeRegex[SFParagraphTagAttribute.LatentStyleName].Match(tag)).Success)
                    _latentStyleName = match.Groups[1].Value;
                if ((match = dictAttributeRegex[SFParagraphTagAttribute.DisplayStyleName].Match(tag)).Success)
                    _displayStyleName = match.Groups[1].Value;

                // bool.TryParse accepts True or False in any letter case, which matches how
                // AppendFormat writes a bool.
                if ((match = dictAttributeRegex[SFParagraphTagAttribute.IsNumberedHeading].Match(tag)).Success)
                    bool.TryParse(match.Groups[1].Value, out _isNumberedHeading);

                if ((match = dictAttributeRegex[SFParagraphTagAttribute.IDMLStoryId].Match(tag)).Success)
                    _idmlStoryId = match.Groups[1].Value;
                if ((match = dictAttributeRegex[SFParagraphTagAttribute.IDMLParagraphId].Match(tag)).Success)
                    _idmlParagraphId = match.Groups[1].Value;
                if ((match = dictAttributeRegex[SFParagraphTagAttribute.IDMLBreakId].Match(tag)).Success)
                    _idmlBreakId = match.Groups[1].Value;
                if ((match = dictAttributeRegex[SFParagraphTagAttribute.IDMLCharacterIndexes].Match(tag)).Success)
                    _idmlCharacterIndexes = match.Groups[1].Value;

                if ((match = dictAttributeRegex[SFParagraphTagAttribute.XLIFFFileId].Match(tag)).Success)
                    Int32.TryParse(match.Groups[1].Value, out _xliffFileId);
                if ((match = dictAttributeRegex[SFParagraphTagAttribute.XLIFFUnitId].Match(tag)).Success)
                    _xliffUnitId = match.Groups[1].Value;
                if ((match = dictAttributeRegex[SFParagraphTagAttribute.XLIFFTextId].Match(tag)).Success)
                    Int32.TryParse(match.Groups[1].Value, out _xliffTextId);
            }
        }

        /// <summary>
        /// Rebuilds a tag from a map shaped like GetValues output. For each DictPropInfo attribute
        /// found in data, the value is converted with Convert.ChangeType to the property type and
        /// set through reflection. Other keys are ignored. Each value must already have the
        /// property type or be convertible to it, or ChangeType throws; a Guid given as a string,
        /// for example, throws InvalidCastException. This constructor does not chain to this() and
        /// does not use the regex table.
        /// </summary>
        public SFParagraphTag(string globalUnique, Dictionary<Enum, object> data)
        {
            _globalUnique = globalUnique;

            object value;
            PropertyInfo prpInfo;

            foreach (KeyValuePair<SFParagraphTagAttribute, PropertyInfo> pair in DictPropInfo)
            {
                if (data.TryGetValue(pair.Key, out value))
                {
                    prpInfo = pair.Value;
                    prpInfo.SetValue(this, Convert.ChangeType(value, prpInfo.PropertyType), null);
                }
            }
        }

        #region Static
        private static Dictionary<SFParagraphTagAttribute, PropertyInfo> _dictPropInfo = null;
        /// <summary>
        /// Built on first use and then shared. Building throws if an SFParagraphTagAttribute member
        /// has no public property of the same name.
        /// </summary>
        private static Dictionary<SFParagraphTagAttribute, PropertyInfo> DictPropInfo
        {
            get
            {
                if (_dictPropInfo == null)
                    _dictPropInfo = GetPropertyInfoDictionary<SFParagraphTagAttribute>(typeof(SFParagraphTag));

                return _dictPropInfo;
            }
        }

        /// <summary>
        /// Used both to build the read regexes and to make ToString wrap values in &lt; &gt;, so an
        /// attribute listed here is read and written in brackets together.
        /// </summary>
        private static SFParagraphTagAttribute[] attributesInPointedBrackets =
        {
            SFParagraphTagAttribute.DisplayStyleName,
            SFParagraphTagAttribute.MIFDelimiter,
            SFParagraphTagAttribute.IDMLCharacterIndexes,
            SFParagraphTagAttribute.XLIFFUnitId, 
        };
        /// <summary>
        /// The array order sets the order of values inside a generated GlobalUnique.
        /// </summary>
        private static SFParagraphTagAttribute[] usedAsIdentifier =
        {
            SFParagraphTagAttribute.DOCXUnique,
            SFParagraphTagAttribute.DOCXCommentId,
            SFParagraphTagAttribute.DOCXPart,
            SFParagraphTagAttribute.MIFUnique,
            SFParagraphTagAttribute.MIFXRefFormatName,
            SFParagraphTagAttribute.MIFPart,
            SFParagraphTagAttribute.MIFInsetId,
            SFParagraphTagAttribute.PPTXSlideId,
            SFParagraphTagAttribute.PPTXParagraphId,
            SFParagraphTagAttribute.LinkToDOCXUnique,
            SFParagraphTagAttribute.DOCXIndexEntry,
            SFParagraphTagAttribute.IDMLStoryId,
            SFParagraphTagAttribute.IDMLParagraphId,
            SFParagraphTagAttribute.IDMLBreakId,
            SFParagraphTagAttribute.XLIFFFileId,
            SFParagraphTagAttribute.XLIFFUnitId,
            SFParagraphTagAttribute.XLIFFTextId,
        };
        #endregion

        /// <summary>
        /// Public but not named after an SFParagraphTagAttribute member, so it is never matched
        /// into DictPropInfo and is written only through AppendGlobalUnique.
        /// </summary>
        public string GlobalUnique
        {
            get { return _globalUnique; }
            set { _globalUnique = value; }
        }

        #region Element Properties

        /// <summary>
        /// Properties are looked up by exact name from SFParagraphTagAttribute member names, so
        /// renaming one without its member makes GetPropertyInfoDictionary throw.
        /// </summary>
        public Guid HeadingId
        {
            get { return _headingId; }
            set { _headingId = value; }
        }
        public Guid TargetHeadingId
        {
            get { return _targetHeadingId; }
            set { _targetHeadingId = value; }
        }
        public Guid MIFInsetId
        {
            get { return _mifInsetId; }
            set { _mifInsetId = value; }
        }
        public string TocFieldId
        {
            get { return _tocFieldId; }
            set { _tocFieldId = value; }
        }
        public int ModulePosition
        {
            get { return _modulePosition; }
            set { _modulePosition = value; }
        }
        public int TargetModulePosition
        {
            get { return _targetModulePosition; }
            set { _targetModulePosition = value; }
        }
        public int MIFUnique
        {
            get { return _mifUnique; }
            set { _mifUnique = value; }
        }
        public string MIFXRefFormatName
        {
            get { return _mifXRefFormatName; }
            set { _mifXRefFormatName = value; }
        }

        public string DOCXUnique
        {
            get { return _docxUnique; }
            set { _docxUnique = value; }
        }

        public string PPTXSlideId
        {
            get { return _pptxSlideId; }
            set { _pptxSlideId = value; }
        }


        public int LinkToMIFUnique
        {
            get { return _linkToMIFUnique; }
            set { _linkToMIFUnique = value; }
        }
        public int MIFPart
        {
            get { return _mifPart; }
            set { _mifPart = value; }
        }
        public String MIFDelimiter
        {
            get { return _mifDelimiter; }
            set { _mifDelimiter = value; }
        }

        public int DOCXPart
        {
            get { return _docxPart; }
            set { _docxPart = value; }
        }
        public int DOCXIndexEntry
        {
            get { return _docxIndexEntry; }
            set { _docxIndexEntry = value; }
        }
        public String LinkToDOCXUnique
        {
            get { return _linkToDOCXUnique; }
            set { _linkToDOCXUnique = value; }
        }

        public string PPTXParagraphId
        {
            get { return _pptxParagraphId; }
            set { _pptxParagraphId = value; }
        }

        public string DOCXCommentId
        {
            get { return _docxCommentId; }
            set { _docxCommentId = value; }
        }
        public string DOCXCommentTextId
        {
            get { return _docxCommentTextId; }
            set { _docxCommentTextId = value; }
        }

        public string LatentStyleName
        {
            get { return _latentStyleName; }
            set { _latentStyleName = value; }
        }
        public string DisplayStyleName
        {
            get { return _displayStyleName; }
            set { _displayStyleName = value; }
        }
        public bool IsNumberedHeading
        {
            get { return _isNumberedHeading; }
            set { _isNumberedHeading = value; }
        }

        public string IDMLStoryId
        {
            get { return _idmlStoryId; }
            set { _idmlStoryId = value; }
        }
        public string IDMLParagraphId
        {
            get { return _idmlParagraphId; }
            set { _idmlParagraphId = value; }
        }
        public string IDMLBreakId
        {
            get { return _idmlBreakId; }
            set { _idmlBreakId = value; }
        }
        public string IDMLCharacterIndexes
        {
            get { return _idmlCharacterIndexes; }
            set { _idmlCharacterIndexes = value; }
        }

        public int XLIFFFileId
        {
            get { return _xliffFileId; }
            set { _xliffFileId = value; }
        }
        public string XLIFFUnitId
        {
            get { return _xliffUnitId; }
            set { _xliffUnitId = value; }
        }
        public int XLIFFTextId
        {
            get { return _xliffTextId; }
            set { _xliffTextId = value; }
        }

        // The attributes that XamlValidator filters paragraphs by; DictPropInfo needs a property
        // for each SFParagraphTagAttribute.
        public string FileId { get; set; }
        public string GlossaryName { get; set; }
        public string TocEntryId { get; set; }
        public string XrefType { get; set; }
        #endregion Element Properties

        #region Overrides

        /// <summary>
        /// 返回标记
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Writes GlobalUnique first, then each set attribute as " Name:value" in
            // DictPropInfo's enumeration order. For example, HeadingId set plus ModulePosition 3
            // gives " HeadingId:{the Guid} ModulePosition:3". The result is empty if GlobalUnique
            // is empty and no value counts as set.
            StringBuilder tagBuilder = new StringBuilder(String.Empty);

            //internal attributes
            AppendGlobalUnique(tagBuilder);

            //element attributes
            object value;
            SFParagraphTagAttribute attribute;

            foreach (KeyValuePair<SFParagraphTagAttribute, PropertyInfo> pair in DictPropInfo)
            {
                attribute = pair.Key;
                // Unset values are never written, and the string constructor restores them simply
                // by leaving the field untouched.
                if (GetValue(pair.Value, out value))
                {
                    // Wrapped so the bracket pattern can read it back with spaces intact: "Heading
                    // 1" is written as <Heading 1>.
                    if (attributesInPointedBrackets.Contains(attribute))
                        value = "<" + value + ">";

                    // An enum value formats as its member name, which is the same name each read
                    // pattern was built from.
                    tagBuilder.AppendFormat(appendFormat, attribute, value);
                }
            }

            return tagBuilder.ToString();
        }

        /// <summary>
        /// Writes only the GlobalUnique pair, or returns an empty string when GlobalUnique is null
        /// or empty.
        /// </summary>
        public string GlobalUniqueToString()
        {
            StringBuilder tagBuilder = new StringBuilder(String.Empty);

            //internal attributes
            AppendGlobalUnique(tagBuilder);

            return tagBuilder.ToString();
        }

        private void AppendGlobalUnique(StringBuilder tagBuilder)
        {
            if (!string.IsNullOrEmpty(GlobalUnique))
                tagBuilder.AppendFormat(appendFormat, InternalAttribute.GlobalUnique, GlobalUnique);
        }
        #endregion

        /// <summary>
        /// Reads the property through reflection and sets value either way. Returns true only when
        /// value is non-null and differs from what GetDefaultValue returns for the property type.
        /// </summary>
        public bool GetValue(PropertyInfo property, out object value)
        {
            value = property.GetValue(this, null);
            return value != null && !value.Equals(property.PropertyType.GetDefaultValue());
        }

        public Dictionary<Enum, object> GetValues()
        {
            // Holds only the attributes that GetValue counts as set, keyed by
            // SFParagraphTagAttribute, and leaves out GlobalUnique. Each value keeps its property
            // type, so the map can be passed straight back to the dictionary constructor.
            Dictionary<Enum, object> retValues = new Dictionary<Enum, object>();

            object value;
            SFParagraphTagAttribute attribute;

            foreach (KeyValuePair<SFParagraphTagAttribute, PropertyInfo> pair in DictPropInfo)
            {
                attribute = pair.Key;
                if (GetValue(pair.Value, out value))
                    retValues.Add(attribute, value);
            }

            return retValues;
        }

        public override bool Equals(object obj)
        {
            SFParagraphTag tag2 = obj as SFParagraphTag;

            if (tag2 == null)
                return false;

            // Compares only the two heading ids, the two module positions and TocFieldId. Tags
            // that differ only in GlobalUnique or in format-specific identifiers are therefore
            // equal. Null or anything other than an SFParagraphTag gives false.
            return
                _headingId == tag2._headingId &&
                _targetHeadingId == tag2._targetHeadingId &&
                _tocFieldId == tag2.TocFieldId &&
                _modulePosition == tag2._modulePosition &&
                _targetModulePosition == tag2._targetModulePosition;
        }

        public bool TargetEquals(SFParagraphTag tag2)
        {
            // With all four heading ids empty there is nothing to link, so the result is false
            // even when the positions match.
            if (_headingId == Guid.Empty && tag2._headingId == Guid.Empty && _targetHeadingId == Guid.Empty && tag2._targetHeadingId == Guid.Empty)
                return false;

            // A tag with HeadingId G and ModulePosition 2 matches a tag whose TargetHeadingId is G
            // and TargetModulePosition is 2, whichever of the two is the caller.
            return (_headingId == tag2._targetHeadingId && _modulePosition == tag2._targetModulePosition) ||//当前对象为Heading，ol|ul|li的Target
                   (tag2._headingId == _targetHeadingId && tag2._modulePosition == _targetModulePosition);//当前对象为ol|ul|li的Target,tag2为Heading
        }

        /// <summary>
        /// Pairs each member of enum T with the public property of type whose name equals the
        /// member name. First() throws InvalidOperationException when no such property exists. Each
        /// matched property is removed from the list, so later searches run over fewer entries.
        /// </summary>
        public static Dictionary<T, PropertyInfo> GetPropertyInfoDictionary<T>(Type type)
        {
            Dictionary<T, PropertyInfo> retValue = new Dictionary<T, PropertyInfo>();

            List<PropertyInfo> propList = type.GetProperties().ToList();

            PropertyInfo propInfo;
            foreach (T attribute in Enum.GetValues(typeof(T)))
            {
                propInfo = propList.Where(prp => prp.Name == attribute.ToString()).First();
                propList.Remove(propInfo);

                retValue.Add(attribute, propInfo);
            }

            return retValue;
        }


        /// <summary>
        /// GlobalUnique becomes the SimpleHelper prefix followed by "_" segments. Without useGuid,
        /// each identifier attribute reported by GetValues is appended in usedAsIdentifier order.
        /// For example, DOCXUnique "p7" with DOCXPart 3 gives prefix_p7_3.
        /// </summary>
        public void GenerateGlobalUnique(int bookId, DocumentTree tree, bool useGuid = false)
        {
            string strGlobalUnique = SimpleHelper.GetParagraphGlobalUniquePrefix(bookId, tree);
            string format = "{0}_{1}";

            if (useGuid)
            {
                _globalUnique = String.Format(format, strGlobalUnique, Guid.NewGuid());
            }
            else
            {
                // GetValues drops unset values, so an identifier equal to its type default does
                // not count as present.
                Dictionary<Enum, object> dict = GetValues();
                bool hasUsedAsIdentifier = false;

                foreach (SFParagraphTagAttribute attr in usedAsIdentifier)
                {
                    if (dict.ContainsKey(attr))
                    {
                        hasUsedAsIdentifier = true;
                        strGlobalUnique = String.Format(format, strGlobalUnique, dict[attr]);
                    }
                }

                if (hasUsedAsIdentifier)
                    _globalUnique = strGlobalUnique;
                else
                {
                    // No identifier was set, so the method calls itself with useGuid true; that
                    // call takes the Guid branch, so the recursion stops after one step.
                    bool useGUID = true;
                    GenerateGlobalUnique(bookId, tree, useGUID);
                }
            }
        }
    }
}
