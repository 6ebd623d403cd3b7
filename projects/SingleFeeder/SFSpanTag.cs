/*
 * SFSpanTag holds the metadata of one span and converts it to and from a flat text form made of
 * "Name:value " pairs. The string constructor reads each field with its own regex from a shared
 * static table, and ToString writes back only the fields that differ from their defaults, so the
 * two together round-trip a tag. Every constructor chains to the parameterless one, which fills
 * that regex table before any parsing can happen. Equals, the copy constructor and RemoveIds work
 * on the same private fields, and SFSpanTagUrlComparer groups tags by their decoded hyperlink
 * alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace SingleFeeder
{
	/// <summary>
	/// This class could be considered as Metadata of the Spans in Word
	/// </summary>
	public class SFSpanTag
	{
        /// <summary>
        /// The member names are the keys in the text form, because String.Format turns each one
        /// into its name; renaming a member changes the format and makes old tag strings
        /// unreadable.
        /// </summary>
        private enum Attribute
        {
            SpanId, StyleId, StyleSetId, NotFoundId, TranslationSetId,
            Spacing, FootNodeId, MarkerIds, XRefId, HyperlinkUrl, CommentIds,
            PictureSetId, PictureWidth, PictureHeight, FieldCode, FieldValue, HLTextOnly, Error, Alternating,
            OriginalStyleName, ChildDocumentId, ChildTree, ChildRefId, VariableName,
        }
        /// <summary>
        /// Matches a key followed by a run of digits and a space. ToString puts a space after every
        /// pair, including the last one, so the final pair still matches. There is no minus sign,
        /// which fits ToString writing only positive numbers.
        /// </summary>
        private const string regexFormatDigits = @"{0}:(\d+) ";
        /// <summary>
        /// \w+ accepts letters, digits and underscores, so Spacing can be stored by its enum name,
        /// for example "Spacing:HardSpace ".
        /// </summary>
        private const string regexFormatWord = @"{0}:(\w+) ";
        /// <summary>
        /// Angle brackets let the value hold spaces; it cannot hold &lt; or &gt;, and no trailing
        /// space is required.
        /// </summary>
        private const string regexFormatSpecial = "{0}:<([^<>]+)>";
        private const string appendFormat = "{0}:{1} ";
        private const string appendFormatSpecial = "{0}:<{1}> ";

        /// <summary>
        /// Attributes listed here get the word regex and those in the next array get the bracketed
        /// one. Every other attribute is parsed as digits.
        /// </summary>
        private static Attribute[] wordAttributes = new[] { Attribute.Spacing, Attribute.MarkerIds, Attribute.FieldCode, Attribute.OriginalStyleName, Attribute.VariableName, Attribute.ChildRefId };
        private static Attribute[] specialAttributes = new[] { Attribute.HyperlinkUrl, Attribute.FieldValue, Attribute.CommentIds };
        /// <summary>
        /// Built once in the static constructor and exposed through RegexNotFoundId, so callers can
        /// test for a NotFoundId without creating a tag.
        /// </summary>
        private static readonly string _regexNotFoundIdFormat;
        private static readonly Regex _regexNotFoundId;

        public const char listSeperator = ';';

        /// <summary>
        /// This is the attribute added to words in Word that behave like spaces
        /// </summary>
        public enum SpaceType
        {
            None,
            /// <summary>
            /// Hard space from Word
            /// </summary>
            HardSpace,
            /// <summary>
            /// Figure space from Word
            /// </summary>
            NumberSpace,
            /// <summary>
            /// Thin space from Word
            /// </summary>
            ThinSpace,
            /// <summary>
            /// En Space from Word
            /// </summary>
            EnSpace,
            /// <summary>
            /// Em Space from Word
            /// </summary>
            EmSpace,
            /// <summary>
            /// Space character of another kind (MIF import)
            /// </summary>
            Character
        }

        private SpaceType _spacing;

        public SpaceType Spacing
        {
            get { return _spacing; }
            set { _spacing = value; }
        }

        private string _markerIds;
        private string _hyperlinkUrl;
        private string _fieldCode;
        private string _fieldValue;
        private string _variableName;
        private DocumentTree _childTree;
        private string _childRefId;
        private string _originalStyleName;

		/// <summary>
		/// Keyed by the boxed Attribute value. CheckRegexDictionary fills it lazily the first time
		/// a tag is constructed or HasChildDocumentId is called.
		/// </summary>
		private static readonly Dictionary<Enum, Regex> dictAttributeRegex = new Dictionary<Enum, Regex>();

		/// <summary>
		/// Integer ids use -1 for "not set"; ToString skips any value that is not positive.
		/// </summary>
		private int _spanId = -1;

        public int SpanId
		{
			get { return _spanId; }
			set {_spanId= value; }
		}

		private int _styleId = -1;
		public int StyleId { get { return _styleId; } }

		private int _styleSetId = -1;
		public int StyleSetId
		{
			get { return _styleSetId; }
			set { _styleSetId = value; }
		}

		private int _translationSetId = -1;
		public int TranslationSetId
		{
			get { return _translationSetId; }
			set { _translationSetId = value; }
		}

		private int _notFoundId = -1;
		public int NotFoundId { get { return _notFoundId; } }

		private int _footNoteId = -1;

		public int FootNoteId
		{
			get { return _footNoteId; }
			set { _footNoteId = value; }
		}

		/// <summary>
		/// An empty string reads back as null, so callers only need a null check.
		/// </summary>
		public string MarkerIds
		{
			get
			{
				if (!String.IsNullOrEmpty(_markerIds))
				{
					return _markerIds;
				}
				else
					return null;
			}

			set
			{
				_markerIds = value;
			}
		}

		private int _xRefId = -1;
		public int XRefId
		{
			get { return _xRefId; }
			set { _xRefId = value; }
		}

		/// <summary>
		/// The URL is kept UrlEncoded internally so it fits inside the angle brackets of the text
		/// form (spaces become '+', and &lt; and &gt; are escaped). The getter decodes it; for
		/// example, setting "a b" stores "a+b" and reads back "a b".
		/// </summary>
		public string HyperlinkUrl
		{
			get
			{
				if (String.IsNullOrEmpty(_hyperlinkUrl))
				{
					return null;
				}
				else
					return HttpUtility.UrlDecode(_hyperlinkUrl);
			}

			set
			{
				if (String.IsNullOrEmpty(value))
				{
					_hyperlinkUrl = null;
				}
				else
				{
					_hyperlinkUrl = HttpUtility.UrlEncode(value);
				}
			}
		}

		private List<string> _commentIds = new List<string>();
		/// <summary>
		/// The setter replaces null with an empty list, which keeps ToString's Count check safe.
		/// The getter returns the live list, so changes made through it affect this tag.
		/// </summary>
		public List<string> CommentIds
		{
			get { return _commentIds; }
			set
			{
				if (value == null)
				{
					_commentIds = new List<string>();
				}
				else
				{
					_commentIds = value;
				}
			}
		}

		private int _pictureSetId = -1;

		public int PictureSetId
		{
			get { return _pictureSetId; }
			set { _pictureSetId = value; }
		}

        private int _pictureWidth = -1;

        public int PictureWidth
        {
            get { return _pictureWidth; }
            set { _pictureWidth = value; }
        }

        private int _pictureHeight = -1;

        public int PictureHeight
        {
            get { return _pictureHeight; }
            set { _pictureHeight = value; }
        }

        public string FieldCode
        {
            get { return _fieldCode; }
            set { _fieldCode = value; }
        }

        public string FieldValue
        {
            get { return _fieldValue; }
            set { _fieldValue = value; }
        }

        public string VariableName
        {
            get { return _variableName; }
            set { _variableName = value; }
        }

        private int _childDocumentId = -1;
        public int ChildDocumentId
        {
            get { return _childDocumentId; }
            set { _childDocumentId = value; }
        }

        public DocumentTree ChildTree
        {
            get { return _childTree; }
            set { _childTree = value; }
        }

        public string ChildRefId
        {
            get { return _childRefId; }
            set { _childRefId = value; }
        }

        private bool _hlTextOnly = false;
        public bool HLTextOnly
        {
            get { return _hlTextOnly; }
            set { _hlTextOnly = value; }
        }

        private bool _error = false;
        public bool Error
        {
            get { return _error; }
            set { _error = value; }
        }

        private bool _alternating = false;
        public bool Alternating
        {
            get { return _alternating; }
            set { _alternating = value; }
        }

        public string OriginalStyleName
        {
            get { return _originalStyleName; }
            set { _originalStyleName = value; }
        }

		/// <summary>
		/// This is a separate compiled instance with the same pattern as the NotFoundId entry in
		/// the dictionary.
		/// </summary>
		public static Regex RegexNotFoundId
		{
			get { return SFSpanTag._regexNotFoundId; }
		}

		static SFSpanTag()
		{
            _regexNotFoundIdFormat = String.Format(SFSpanTag.regexFormatDigits, SFSpanTag.Attribute.NotFoundId);
            _regexNotFoundId = new Regex(SFSpanTag._regexNotFoundIdFormat, RegexOptions.Compiled);
		}

		public SFSpanTag()
		{
			CheckRegexDictionary();
		}

		/// <summary>
		/// Runs only while the table is empty, so later calls cost just the Count check. Each
		/// attribute gets exactly one regex, chosen by the two arrays above.
		/// </summary>
		private static void CheckRegexDictionary()
		{
			if (dictAttributeRegex.Count == 0)
			{
                foreach (Attribute a in Enum.GetValues(typeof(Attribute)))
                {
                    if (wordAttributes.Contains(a))
                    {
                        dictAttributeRegex.Add(a, new Regex(String.Format(regexFormatWord, a),RegexOptions.Compiled));
                    }
                    else if (specialAttributes.Contains(a))
                    {
                        dictAttributeRegex.Add(a, new Regex(String.Format(regexFormatSpecial, a), RegexOptions.Compiled));
                    }
                    else
                    {
                        dictAttributeRegex.Add(a, new Regex(String.Format(regexFormatDigits, a), RegexOptions.Compiled));
                    }
                }
			}
		}

		/// <summary>
		/// Fields not passed in keep their defaults: -1 for ids, None for spacing and empty for
		/// strings.
		/// </summary>
		public SFSpanTag(int spanId, int styleId, int styleSetId, int translationSetId)
			: this()
		{
			_spanId = spanId;
			_styleId = styleId;
			_styleSetId = styleSetId;
			_translationSetId = translationSetId;
		}

        /// <summary>
        /// NotFoundId, ChildDocumentId, ChildTree, ChildRefId, Error, Alternating and
        /// OriginalStyleName are not parameters and keep their defaults.
        /// </summary>
        public SFSpanTag(int spanId, int styleId, int styleSetId, int translationSetId, SpaceType spacing, int footNoteId, string markerIds, int xRefId, string hyperlinkUrl, string commentIdsString, int pictureSetId, int pictureWidth, int pictureHeight, string fieldCode, string fieldValue, string variableName, bool hlTextOnly)
            : this()
		{
			_spanId = spanId;
			_styleId = styleId;
			_styleSetId = styleSetId;
			_translationSetId = translationSetId;
			_spacing = spacing;
			_footNoteId = footNoteId;
			_markerIds = markerIds;
			_xRefId = xRefId;
			HyperlinkUrl = hyperlinkUrl; // this will do Url encoding, but returns null if null or empty inputs
            // Splits on ';' and appends the parts to the list the field initializer created.
            AddCommentIds(commentIdsString);
			_pictureSetId = pictureSetId;
			_pictureHeight = pictureHeight;
			_pictureWidth = pictureWidth;
			_fieldCode = fieldCode;
			_fieldValue = fieldValue;
			_variableName=variableName;
            _hlTextOnly = hlTextOnly;
		}

		public SFSpanTag(int notFoundId)
			: this()
		{
			_notFoundId = notFoundId;
		}


		/// <summary>
		/// Each attribute is searched anywhere in the string, so the order of the pairs does not
		/// matter, and a missing key leaves its default. Int32.TryParse writes 0 on failure, so a
		/// digit run too large for an int (for example "SpanId:99999999999 ") sets that field to 0
		/// instead of keeping -1.
		/// </summary>
		public SFSpanTag(string tag)
			: this()
		{
			if (!String.IsNullOrEmpty(tag))
			{
				Match m;
                if ((m = dictAttributeRegex[Attribute.SpanId].Match(tag)).Success)
				{
                    Int32.TryParse(m.Groups[1].Value, out _spanId);
				}

                if ((m = dictAttributeRegex[Attribute.StyleId].Match(tag)).Success)
				{
                    Int32.TryParse(m.Groups[1].Value, out _styleId);
				}

                if ((m = dictAttributeRegex[Attribute.StyleSetId].Match(tag)).Success)
				{
                    Int32.TryParse(m.Groups[1].Value, out _styleSetId);
				}

                if ((m = dictAttributeRegex[Attribute.TranslationSetId].Match(tag)).Success)
				{
                    Int32.TryParse(m.Groups[1].Value, out _translationSetId);
				}

                if ((m = dictAttributeRegex[Attribute.NotFoundId].Match(tag)).Success)
				{
                    Int32.TryParse(m.Groups[1].Value, out _notFoundId);
				}

                if ((m = dictAttributeRegex[Attribute.Spacing].Match(tag)).Success)
				{
                    string val = m.Groups[1].Value;
                    if (!String.IsNullOrEmpty(val))
                    {
                        // A name that is not a SpaceType member falls back to None.
                        if (!Enum.TryParse<SpaceType>(val, out _spacing))
                        {
                            _spacing = SpaceType.None;
                        }
                    }
				}

                if ((m = dictAttributeRegex[Attribute.FootNodeId].Match(tag)).Success)
				{
                    Int32.TryParse(m.Groups[1].Value, out _footNoteId);
				}

                if ((m = dictAttributeRegex[Attribute.MarkerIds].Match(tag)).Success)
				{
                    if (!String.IsNullOrEmpty(m.Groups[1].Value))
                    {
                        // This matches the same regex on the same tag again, which gives the same
                        // value as m.
                        _markerIds = dictAttributeRegex[Attribute.MarkerIds].Match(tag).Groups[1].Value;
                    }
				}

                if ((m = dictAttributeRegex[Attribute.XRefId].Match(tag)).Success)
				{
                    Int32.TryParse(m.Groups[1].Value, out _xRefId);
				}

                if ((m = dictAttributeRegex[Attribute.HyperlinkUrl].Match(tag)).Success)
				{
                    // The text form already holds the encoded URL, so it is stored as read without
                    // encoding it again.
                    _hyperlinkUrl = m.Groups[1].Value;
				}

                if ((m = dictAttributeRegex[Attribute.CommentIds].Match(tag)).Success)
                {
                    // Appends to the list instead of replacing it; the bracketed value is split on
                    // ';'.
                    AddCommentIds(m.Groups[1].Value);
                }

                if ((m = dictAttributeRegex[Attribute.PictureSetId].Match(tag)).Success)
                {
                    Int32.TryParse(m.Groups[1].Value, out _pictureSetId);
                }

                if ((m = dictAttributeRegex[Attribute.PictureWidth].Match(tag)).Success)
				{
                    Int32.TryParse(m.Groups[1].Value, out _pictureWidth);
				}

                if ((m = dictAttributeRegex[Attribute.PictureHeight].Match(tag)).Success)
				{
                    Int32.TryParse(m.Groups[1].Value, out _pictureHeight);
				}

                if ((m = dictAttributeRegex[Attribute.FieldCode].Match(tag)).Success)
				{
                    if (!String.IsNullOrEmpty(m.Groups[1].Value))
                    {
                        _fieldCode = m.Groups[1].Value;
                    }
				}

                if ((m = dictAttributeRegex[Attribute.FieldValue].Match(tag)).Success)
				{
                    if (!String.IsNullOrEmpty(m.Groups[1].Value))
                    {
                        _fieldValue = m.Groups[1].Value;
                    }
				}

                if ((m = dictAttributeRegex[Attribute.VariableName].Match(tag)).Success)
                {
                    if (!String.IsNullOrEmpty(m.Groups[1].Value))
                    {
                        _variableName = m.Groups[1].Value;
                    }
                }

                if ((m = dictAttributeRegex[Attribute.ChildDocumentId].Match(tag)).Success)
                {
                    Int32.TryParse(m.Groups[1].Value, out _childDocumentId);
                }

                if ((m = dictAttributeRegex[Attribute.ChildTree].Match(tag)).Success)
                {
                    Int32 iTree;
                    if (Int32.TryParse(m.Groups[1].Value, out iTree))
                    {
                        if (!String.IsNullOrEmpty(m.Groups[1].Value))
                        {
                            // An enum cast does not check its value, so any integer is accepted
                            // even if DocumentTree has no such member.
                            _childTree = (DocumentTree)iTree;
                        }
                    }
                }

                if ((m = dictAttributeRegex[Attribute.ChildRefId].Match(tag)).Success)
                {
                    _childRefId = m.Groups[1].Value;
                }

                if ((m = dictAttributeRegex[Attribute.HLTextOnly].Match(tag)).Success)
                {
                    Int32 i;
                    if (Int32.TryParse(m.Groups[1].Value, out i))
                    {
                        // Any non-zero number means true; ToString always writes 1.
                        _hlTextOnly = i != 0;
                    }
                }

                if ((m = dictAttributeRegex[Attribute.Error].Match(tag)).Success)
                {
                    int i;
                    if (int.TryParse(m.Groups[1].Value, out i))
                    {
                        _error = i != 0;
                    }
                }

                if ((m = dictAttributeRegex[Attribute.Alternating].Match(tag)).Success)
                {
                    Int32 i;
                    if (Int32.TryParse(m.Groups[1].Value, out i))
                    {
                        _alternating = i != 0;
                    }
                }

                if ((m = dictAttributeRegex[Attribute.OriginalStyleName].Match(tag)).Success)
                {
                    if (!String.IsNullOrEmpty(m.Groups[1].Value))
                    {
                        _originalStyleName = m.Groups[1].Value;
                    }
                }
			}
		}

		/// <summary>
		/// Copies every field. Only the comment list gets a new instance, so changing the copy's
		/// list leaves the source alone. A null source gives a tag with all defaults.
		/// </summary>
		public SFSpanTag(SFSpanTag tag)
			: this()
		{
			if (tag != null)
			{
				_spanId = tag._spanId;
				_styleId = tag._styleId;
				_styleSetId = tag._styleSetId;
				_translationSetId = tag._translationSetId;
				_notFoundId = tag._notFoundId;
				_spacing = tag._spacing;
				_footNoteId = tag._footNoteId;
				_markerIds = tag._markerIds;
				_xRefId = tag._xRefId;
				_hyperlinkUrl = tag._hyperlinkUrl;
				_commentIds = tag._commentIds.ToList<string>(); // creates new list
				_pictureSetId= tag._pictureSetId;
				_pictureWidth = tag._pictureWidth;
				_pictureHeight = tag._pictureHeight;
				_fieldCode=tag._fieldCode;
				_fieldValue = tag._fieldValue;
				_variableName = tag._variableName;

                _childDocumentId = tag._childDocumentId;
                _childTree = tag._childTree;
                _childRefId = tag._childRefId;
                _hlTextOnly = tag._hlTextOnly;

                _error = tag._error;
                _alternating = tag._alternating;
                _originalStyleName = tag._originalStyleName;
			}
		}

		/// <summary>
		/// Empty or null input adds nothing. Parts are appended without checking for duplicates, so
		/// "a;;b" adds "a", an empty string and "b".
		/// </summary>
		internal void AddCommentIds(string commentIdsString)
		{
			if (!String.IsNullOrEmpty(commentIdsString))
			{
				_commentIds.AddRange(commentIdsString.Split(listSeperator));
			}
		}

		/// <summary>
		/// Writes the pairs in a fixed order and skips every unset value. A tag with SpanId 12 and
		/// StyleId 3 and nothing else gives "SpanId:12 StyleId:3 ", and a new tag gives an empty
		/// string. Bracketed attributes use the special format so the string constructor's
		/// bracketed regexes can read them back.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder(String.Empty);

			if (_spanId > 0)
			{
				sb.AppendFormat(appendFormat, Attribute.SpanId, _spanId);
			}

			if (_styleId > 0)
			{
				sb.AppendFormat(appendFormat, Attribute.StyleId, _styleId);
			}

			if (_styleSetId > 0)
			{
				sb.AppendFormat(appendFormat, Attribute.StyleSetId, _styleSetId);
			}

			if (_translationSetId > 0)
			{
				sb.AppendFormat(appendFormat, Attribute.TranslationSetId, _translationSetId);
			}

			if (_notFoundId > 0)
			{
				sb.AppendFormat(appendFormat, Attribute.NotFoundId, _notFoundId);
			}

			if (_spacing != SpaceType.None)
			{
				sb.AppendFormat(appendFormat, Attribute.Spacing, _spacing);
			}

			if (_footNoteId > 0)
			{
				sb.AppendFormat(appendFormat, Attribute.FootNodeId, _footNoteId);
			}

			if (!String.IsNullOrEmpty(_markerIds))
			{
				sb.AppendFormat(appendFormat, Attribute.MarkerIds, _markerIds);
			}

			if (XRefId > 0)
			{
				sb.AppendFormat(appendFormat, Attribute.XRefId, _xRefId);
			}

			if (!String.IsNullOrEmpty(_hyperlinkUrl))
			{
				// The stored encoded form is written, matching what the string constructor stores.
				sb.AppendFormat(appendFormatSpecial, Attribute.HyperlinkUrl, _hyperlinkUrl);
			}

			if (_commentIds.Count > 0)
			{
				// The ids are joined with ';' inside angle brackets, which AddCommentIds splits
				// again when the tag is parsed.
				sb.AppendFormat(appendFormatSpecial, Attribute.CommentIds, CommentIdsString);
			}

			if (_pictureSetId > 0)
			{
				sb.AppendFormat(appendFormat, Attribute.PictureSetId, _pictureSetId);
			}

			// Height comes before width here, unlike the parse order; this is harmless because
			// parsing does not depend on position.
			if (_pictureHeight > 0)
			{
				sb.AppendFormat(appendFormat, Attribute.PictureHeight, _pictureHeight);
			}

			if (_pictureWidth > 0)
			{
				sb.AppendFormat(appendFormat, Attribute.PictureWidth, _pictureWidth);
			}

			if (!String.IsNullOrEmpty(_fieldCode))
			{
				sb.AppendFormat(appendFormat, Attribute.FieldCode, _fieldCode);
			}

			if (!String.IsNullOrEmpty(_fieldValue))
			{
				sb.AppendFormat(appendFormatSpecial, Attribute.FieldValue, _fieldValue);
			}

            if (!String.IsNullOrEmpty(_variableName))
            {
                sb.AppendFormat(appendFormat, Attribute.VariableName, _variableName);
            }

            if (_childDocumentId > 0)
            {
                sb.AppendFormat(appendFormat, Attribute.ChildDocumentId, _childDocumentId);
            }

            // Only values above 1 are written, so a tree value of 0 or 1 never appears in the text
            // and parsing leaves the field at its default.
            if ((Int32)_childTree > 1)
            {
                sb.AppendFormat(appendFormat, Attribute.ChildTree, (Int32)_childTree);
            }

            if (!String.IsNullOrEmpty(_childRefId))
            {
                sb.AppendFormat(appendFormat, Attribute.ChildRefId, _childRefId);
            }

            if (_hlTextOnly)
            {
                // Flags are written only when true, as 1; a missing key parses back as false.
                sb.AppendFormat(appendFormat, Attribute.HLTextOnly, 1);
            }

            if (_error)
            {
                sb.AppendFormat(appendFormat, Attribute.Error, 1);
            }

            if (_alternating)
            {
                sb.AppendFormat(appendFormat, Attribute.Alternating, 1);
            }

            if (!String.IsNullOrEmpty(_originalStyleName))
            {
                sb.AppendFormat(appendFormat, Attribute.OriginalStyleName, _originalStyleName);
            }

			return sb.ToString();
		}

		/// <summary>
		/// Joins the list with ';'; an empty list gives an empty string.
		/// </summary>
		public string CommentIdsString
		{
			get { return String.Join(listSeperator.ToString(), _commentIds.ToArray()); }
		}

		/// <summary>
		/// Compares field by field, using ordinal string equality for the string fields. Error and
		/// OriginalStyleName are not compared, so tags that differ only in those count as equal.
		/// Comment lists are compared through StringsEqual.
		/// </summary>
		public override bool Equals(object obj)
		{
			SFSpanTag other = obj as SFSpanTag;
			if (other == null) return false;
			return (_spanId == other._spanId) &&
			(_styleId == other._styleId) &&
			(_styleSetId == other._styleSetId) &&
			(_translationSetId == other._translationSetId) &&
			(_notFoundId == other._notFoundId) &&
			(_spacing == other._spacing) &&
			(_footNoteId == other._footNoteId) &&
			(_markerIds == other._markerIds) &&
			(_xRefId == other._xRefId) &&
			(_hyperlinkUrl == other._hyperlinkUrl) &&
            _commentIds.StringsEqual(other._commentIds) &&
			(_pictureSetId == other._pictureSetId) &&
			(_pictureHeight == other._pictureHeight) &&
			(_pictureWidth == other._pictureWidth) &&
			(_fieldCode == other._fieldCode) &&
			(_fieldValue == other._fieldValue) &&
			(_childDocumentId == other._childDocumentId) && 
			(_childTree == other._childTree) &&
			(_childRefId == other._childRefId) &&
            (_hlTextOnly == other._hlTextOnly) &&
            (_alternating == other._alternating) &&
            (_variableName == other._variableName);
		}

		/// <summary>
		/// Based on the span id only, which Equals compares too, so equal tags hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			// Tags with different field values can still share a span id and hash alike, and all
			// unset tags hash to -1.
			return _spanId;
		}

		/// <summary>
		/// Only the four identity ids go back to -1, which drops them from ToString; all other
		/// metadata stays. This changes the hash code, so a tag should not be changed this way
		/// while it is a key in a hashed collection.
		/// </summary>
		public void RemoveIds()
		{
			_spanId = -1;
			_styleId = -1;
			_styleSetId = -1;
			_translationSetId = -1;
		}

		internal static bool HasChildDocumentId(string tagString)
		{
			// Needed because this static method can run before any instance has filled the
			// dictionary.
			CheckRegexDictionary();

			// Looks for "ChildDocumentId:" followed by digits and a space anywhere in the string.
			return SFSpanTag.dictAttributeRegex[Attribute.ChildDocumentId].IsMatch(tagString);
		}
	}

	/// <summary>
	/// Treats tags as equal when their decoded hyperlinks are equal, ignoring every other field.
	/// Both arguments must be non-null because their properties are read directly.
	/// </summary>
	public class SFSpanTagUrlComparer : IEqualityComparer<SFSpanTag>
	{
		#region IEqualityComparer<SFSpanTag> Members

		public bool Equals(SFSpanTag x, SFSpanTag y)
		{
			return String.Equals(x.HyperlinkUrl, y.HyperlinkUrl);
		}

		public int GetHashCode(SFSpanTag obj)
		{
			// Tags without a URL hash to 0, which matches Equals treating two null URLs as equal.
			return obj.HyperlinkUrl == null ? 0 : obj.HyperlinkUrl.GetHashCode();
		}

		#endregion
	}
}
