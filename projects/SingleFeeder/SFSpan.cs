/*
 * Models one formatted run of text that is written as a self-closing t:Span element with
 * name="value" attributes. Text is kept HTML-encoded, the visual style is kept as raw strings, and
 * ids, links, pictures, fields and flags live in an SFSpanTag that is created when first needed. A
 * span is built by regex-parsing serialized markup, by reading an XmlElement, by copying another
 * span, or from database results, where a style dictionary and a format start and length cut the
 * span's piece out of a shared full text. The Style getter produces that same dictionary shape,
 * which ApplyStyle, ApplyStyleToTag and RemoveStyles consume. Static helpers load span lists
 * through delegates that SetDatabaseDelegates must install first, merge neighbours that have equal
 * styles, and collapse runs of spans into translation-set placeholders.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows;
using System.Xml;

namespace SingleFeeder
{
    public class SFSpan : SFInline
    {
        /// <summary>
        /// The int result is treated as success only when it equals 1 (see LoadFromDB). The styles
        /// map is keyed by style id, and each inner dictionary becomes one span.
        /// </summary>
        public delegate int GetSpansAndStylesSingleDelegate(int translationSetId, string langShort, out int spanId, out string text, out int styleSetId,
                                                            out Dictionary<int, Dictionary<StyleAttribute, object>> styles);
        public delegate string GetLanguageDelegate();

        public const string strikethroughTrue = "True";
        public const string standardFont = "Verdana";
        public const string standardFontWeight = "Normal";
        public const string FontWeightBold = "Bold";
        public const string standardFontStyle = "Normal";
        public const string FontStyleItalic = "Italic";
        public const string standardUnderlineDecoration = "None";
        public const string UnderlineDecorationLine = "Line";
        public const string standardStrikethrough = "False";
        public const string standardForeColor = "#FF000000";        
        public const string standardHighlightColor = "#00FFFFFF";
        public const string standardBaselineAlignment = "None";
        public const string BaselineAlignmentSuperscript = "Superscript";
		public const string BaselineAlignmentSubscript = "Subscript";
        /// <summary>
        /// In XAML an attribute value that begins with '{' is read as a markup extension, and a
        /// leading "{}" escapes it. Text setter adds this prefix and the Text getter strips it.
        /// </summary>
        private const string escapeCurlyBraces = "{}";

		public const string ElementName = "t:Span";

		/// <summary>
		/// ModulePlaceholderText is used by CreateModulePlaceholder as the visible text of a module
		/// placeholder span.
		/// </summary>
		public const string ImagePlaceholderText = "###img###";
        public const string FieldPlaceholderText = "###field###";
        public const string ModulePlaceholderText = "###module###";
        public const string VariablePlaceholderText = "###var###";

		/// <summary>
		/// Holds every id and link for the span. Property setters create it on demand, so a null
		/// tag means none of those values were ever set.
		/// </summary>
		private SFSpanTag tag;
        /// <summary>
        /// Stored HTML-encoded, with tabs as &amp;#x9; and possibly a leading "{}" escape. Read it
        /// through Text to get the plain string back.
        /// </summary>
        private string text;
        private string fontWeight;       
        private string baselineAlignment;
        private string fontFamily;
		private string fontSize;
		private string fontStyle;
        private string foreColor;
        private string highlightColor;
        private string strikethrough;
        private string underlineDecoration;
        private string styleName;
        private bool translationSetIdOnly = false;
        private int translationSetId = -1;
        /// <summary>
        /// Set only for the moment the XmlElement constructor assigns Text, so text read from XML
        /// gets no extra "{}" prefix.
        /// </summary>
        private bool dontConvertCurlyBraces = false;

        /// <summary>
        /// Shared span parsed from _hlTextOnlySpanFormat. Its style is written for every span whose
        /// HLTextOnly flag is set.
        /// </summary>
        private static SFSpan _hlTextOnlySpan = null;

		/// <summary>
		/// Static and shared by all instances. They stay null until SetDatabaseDelegates runs, so
		/// LoadFromDB and the GetBaseLanguage methods throw NullReferenceException if called before
		/// that.
		/// </summary>
		private static GetSpansAndStylesSingleDelegate getSpansAndStylesSingle;
        private static GetLanguageDelegate getBaseLanguageShort;
        private static GetLanguageDelegate getBaseLanguageLong;

        public bool TranslationSetIdOnly {get {return translationSetIdOnly;}}

        private static SFSpan hlTextOnlySpan
        {
            get
            {
                if (_hlTextOnlySpan == null)
                {
                    // Parsing goes through the string constructor, which chains to the
                    // parameterless one, so the attribute regex table is filled before it is used.
                    _hlTextOnlySpan = new SFSpan(_hlTextOnlySpanFormat);
                }
                return _hlTextOnlySpan;
            }
        }

        public static string hlTextOnlySpanFormat
        {
            get { return _hlTextOnlySpanFormat; }
            set
            {
                // Clearing the cache makes the next highlight-only serialization re-parse the new
                // format.
                _hlTextOnlySpanFormat = value;
                //reset hl text only span to be recreated
                _hlTextOnlySpan = null;
            }
        }

        public string Text
        {
            // An unset or empty text reads as a single space, never as null or "". Otherwise the
            // stored form is decoded and a leading "{}" escape is dropped. Example: setting "{x}"
            // stores "{}{x}", and reading it back gives "{x}".
            get
            {
                if (string.IsNullOrEmpty(text))
                {
                    return standardText;
                }

                return ConvertCurlyBracesFromHtml(HttpUtility.HtmlDecode(text));
            }
            set
            {
                // Encoding runs first so that the "&" of the inserted &#x9; entity is not encoded
                // a second time. The brace escape is added last, on the already encoded string.
                text = ConvertCurlyBracesToHtml(HttpUtility.HtmlEncode(value).Replace("\t", "&#x9;"));
            }
        }

        private string ConvertCurlyBracesToHtml(string text)
        {
			// Only a leading '{' matters, because only a value that starts with a brace would be
			// taken as a markup extension.
			if (!dontConvertCurlyBraces && !string.IsNullOrEmpty(text) && text[0] == '{')
			{
				return escapeCurlyBraces + text;
			}
			return text;
		}

		private static string ConvertCurlyBracesFromHtml(string text)
		{
			// Strips exactly the two escape characters, and only when something follows them. A
			// value of just "{}" is returned unchanged.
			if (!(text == null || text.Length <= 2 || !text.StartsWith(escapeCurlyBraces)))
			{
				return text.Substring(2);
			}
			return text;
		}

		public string FontWeight
        {
            // An empty stored value reads as null, so callers and StyleEquals treat "" and unset
            // alike. The setter stores whatever it is given.
            get
            {
                if (fontWeight == string.Empty)
                {
                    return null;
                }

                return fontWeight;
            }
            set
            {
                fontWeight = value;
            }
        }


        public string BaselineAlignment
        {
            get
            {
                if (baselineAlignment == string.Empty)
                {
                    return null;
                }

                return baselineAlignment;
            }
            set
            {
                baselineAlignment = value;
            }
        }

        public string FontFamily
        {
            get
            {
                if (fontFamily == string.Empty)
                {
                    return null;
                }

                return fontFamily;
            }
            set
            {
                fontFamily = value;
			}
		}

		/// <summary>
		/// Tells an unset size apart from an explicit one, which FontSize alone cannot do because
		/// it falls back to the standard size.
		/// </summary>
		public bool HasFontSize
		{
			get { return !string.IsNullOrEmpty(fontSize); }
		}
		public double FontSize
		{
			// Returns the standard pixel size when the field equals the standard string, is null,
			// or cannot be parsed. Otherwise the value is rounded to 4 decimals with banker's
			// rounding, so 13.33335 becomes 13.3334.
			get
			{
				double size;
				if (fontSize == standardFontSizePx || !double.TryParse(fontSize, NumberStyles.Any, CultureInfo.InvariantCulture, out size))
				{
					return standardFontSizePxD;
				}
				return Math.Round(size, 4, MidpointRounding.ToEven);
			}
			set
			{
				// The invariant culture keeps '.' as the decimal separator, which matches the
				// invariant parse in the getter and the serialized attribute.
				fontSize = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        public string FontStyle
        {
            get
            {
                if (fontStyle == string.Empty)
                {
                    return null;
                }
                return fontStyle;
            }
            set
            {
                fontStyle = value;
            }
        }
        public int ForeColor
        {
            // Null, empty or the standard black all map to the cached standard OLE value. Any
            // other value is parsed from its "#AARRGGBB" string and turned into an OLE integer,
            // which holds no alpha.
            get
            {
                if (string.IsNullOrEmpty(foreColor) || foreColor == standardForeColor)
                {
                    return standardForeColorI;
                }
                Color c = (Color)colorConverter.ConvertFromString(foreColor);
                return ColorTranslator.ToOle(c);
            }
            set
            {
                SetForeColor(value);
            }
        }

        /// <summary>
        /// With ignoreDefault true, an OLE value that converts to standard black is stored as null,
        /// so no ForeColor attribute gets written. ApplyStyle passes false so that an explicit
        /// black from the database is kept.
        /// </summary>
        private void SetForeColor(int oleColor, bool ignoreDefault = true)
        {
            foreColor = ConvertForeColor(oleColor, ignoreDefault);
		}

		/// <summary>
		/// Example: OLE 0 becomes Color black, which gives "#FF000000". That equals
		/// standardForeColor, so the result is null when ignoreDefault is true and "#FF000000" when
		/// it is false.
		/// </summary>
		private static string ConvertForeColor(int oleColor, bool ignoreDefault = true)
		{
			Color c = ColorTranslator.FromOle(oleColor);
			string hex = HexConverter(c);
			if (hex == standardForeColor && ignoreDefault)
			{
				hex = null;
			}
			return hex;
		}

		/// <summary>
		/// Returns the raw stored string, which may be null. Unlike ForeColor, it does not fall
		/// back to the standard.
		/// </summary>
		public string ForeColorString
        {
			get { return foreColor; }
        }

        public int HighlightColor
        {
            // Works like ForeColor: an unset or standard value gives the cached standard OLE
            // value, and anything else is parsed from the stored hex string.
            get
            {
                if (string.IsNullOrEmpty(highlightColor) || highlightColor == standardHighlightColor)
                {
                    return standardHighlightColorI;
                }
                Color c = (Color)colorConverter.ConvertFromString(highlightColor);
                return ColorTranslator.ToOle(c);
            }
            set
            {
                // HexConverter always writes an FF alpha before comparing against the standard
                // string. A match is stored as null.
                Color c = ColorTranslator.FromOle(value);
                highlightColor = HexConverter(c);
                if (highlightColor == standardHighlightColor)
                {
                    highlightColor = null;
                }
            }
        }

        public string HighlightColorString
        {
			get { return highlightColor; }
        }

        public bool Strikethrough
        {
            // Only the exact string "True" counts as set. Setting false stores string.Empty rather
            // than null, so HasStriketrough stays true while Style and AppendStyle skip the empty
            // value.
            get { return strikethrough == strikethroughTrue; }
            set { strikethrough = value ? strikethroughTrue : string.Empty; }
        }

		public bool HasStriketrough
		{
			// Also true when strikethrough was explicitly set to false (the empty string). It
			// turns false only after RemoveStyle or RemoveStyles clears the field to null.
			get
			{
				return strikethrough != null;
			}
		}

        public string UnderlineDecoration
        {
            get
            {
                if (underlineDecoration == string.Empty)
                {
                    return null;
                }
                return underlineDecoration;
            }
            set
            {
                underlineDecoration = value;
            }
        }

        /// <summary>
        /// The four id getters below read from the tag and return -1 when there is no tag. They
        /// have no setters here.
        /// </summary>
        public int SpanId {
			get
			{
				if (tag != null)
				{
					return tag.SpanId;
				}
				return -1;
			}
        }

        public int StyleId
        {
            get
            {
				if (tag != null)
				{
					return tag.StyleId;
				}
				return -1;
			}
        }
        public int StyleSetId
        {
            get
            {
				if (tag != null)
				{
					return tag.StyleSetId;
				}
				return -1;
			}
        }

        public int TranslationSetId
        {
            // In placeholder mode the id comes from the private field, otherwise from the tag. The
            // setter writes only the tag, so in placeholder mode the getter keeps returning the
            // field.
            get
            {
                if (translationSetIdOnly)
                {
                    return translationSetId;
                }
                else if (tag != null)
                {
                    return tag.TranslationSetId;
                }
                return -1;
            }
            set
            {
                if(tag == null)
                {
                    tag = new SFSpanTag { TranslationSetId = value };
                }
                else
                {
                    tag.TranslationSetId = value;
                }
            }
        }

        public string StyleName
        {
            // An original name kept in the tag by OverrideStyleName wins over the current field.
            // Serialization still writes the field, which holds the overriding XAML name.
            get
            {
                if (tag != null && !string.IsNullOrEmpty(tag.OriginalStyleName))
                {
                    return tag.OriginalStyleName;
                }
                if (string.IsNullOrEmpty(styleName))
                {
                    return null;
                }
                return styleName;
            }
            set
            {
                styleName = value;
            }
        }

        /// <summary>
        /// Keeps the first real name: once the tag holds a non-empty OriginalStyleName, further
        /// calls change nothing. If styleName was null or empty when first called, nothing is
        /// recorded, and a later call can override again.
        /// </summary>
        public void OverrideStyleName(string xamlStyleName)
        {
            if(tag == null)
            {
                tag = new SFSpanTag();
            }
            if (string.IsNullOrEmpty(tag.OriginalStyleName))
            {
                tag.OriginalStyleName = styleName;
                styleName = xamlStyleName;
            }
        }

        /// <summary>
        /// Tag-backed property pattern used down to Alternating: reading without a tag gives a
        /// neutral value (None, -1, null, false or FrontMatter), and writing creates the tag with
        /// only that member set.
        /// </summary>
        public SFSpanTag.SpaceType Spacing
        {
            get
            {
                if (tag != null)
                {
                    return tag.Spacing;
                }
                return SFSpanTag.SpaceType.None;
            }
            set
            {
                if (tag == null)
                {
                    tag = new SFSpanTag { Spacing = value };
                }
                else
                {
                    tag.Spacing = value;
                }
            }
        }

        public int FootNoteId
        {
            get
            {
                if (tag != null)
                {
                    return tag.FootNoteId;
                }
                return -1;
            }
            set
            {
                if (tag == null)
                {
                    tag = new SFSpanTag { FootNoteId = value };
                }
                else
                {
                    tag.FootNoteId = value;
                }
            }
        }


        public string MarkerIds
        {
            get
            {
                if (tag != null)
                {
                    return tag.MarkerIds;
                }
                return null;
            }
            set
            {
                if (tag == null)
                {
                    tag = new SFSpanTag { MarkerIds = value };
                }
                else
                {
                    tag.MarkerIds = value;
                }
            }
        }
         
        
        public int XRefId
        {
            get
            {
                if (tag != null)
                {
                    return tag.XRefId;
                }
                return -1;
            }
            set
            {
                if (tag == null)
                {
                    tag = new SFSpanTag { XRefId = value };
                }
                else
                {
                    tag.XRefId = value;
                }
            }
        }


        public string HyperlinkUrl
        {
            get
            {
                if (tag != null)
                {
                    return tag.HyperlinkUrl;
                }
                return null;
            }
            set
            {
                if (tag == null)
                {
                    tag = new SFSpanTag { HyperlinkUrl = value };
                }
                else
                {
                    tag.HyperlinkUrl = value;
                }
            }
        }

		/// <summary>
		/// Without a tag a new empty list is returned on each read, so adding to that list is lost.
		/// Assign the property instead.
		/// </summary>
		public List<string> CommentIds
		{
			get
			{
				if (tag != null)
				{
					return tag.CommentIds;
				}
                return new string[0].ToList();
			}
			set
			{
				if (tag == null)
				{
					tag = new SFSpanTag { CommentIds = value };
				}
				else
				{
					tag.CommentIds = value;
				}
			}
		}


		public int PictureSetId
        {
            get
            {
                if (tag != null)
                {
                    return tag.PictureSetId;
                }
                return -1;
            }
            set
            {
                if (tag == null)
                {
                    tag = new SFSpanTag { PictureSetId = value };
                }
                else
                {
                    tag.PictureSetId = value;
                }
            }
        }
        public int PictureWidth
        {
            get
            {
                if (tag != null)
                {
                    return tag.PictureWidth;
                }
                return -1;
            }
            set
            {
                if (tag == null)
                {
                    tag = new SFSpanTag { PictureWidth = value };
                }
                else
                {
                    tag.PictureWidth = value;
                }
            }
        }
        public int PictureHeight
        {
            get
            {
                if (tag != null)
                {
                    return tag.PictureHeight;
                }
                return -1;
            }
            set
            {
                if (tag == null)
                {
                    tag = new SFSpanTag { PictureHeight = value };
                }
                else
                {
                    tag.PictureHeight = value;
                }
            }
        }
        public string FieldCode
        {
            get
            {
                if (tag != null)
                {
                    return tag.FieldCode;
                }
                return null;
            }
            set
            {
                if (tag == null)
                {
                    tag = new SFSpanTag { FieldCode = value };
                }
                else
                {
                    tag.FieldCode = value;
                }
            }
        }
        public string FieldValue
        {
            get
            {
                if (tag != null)
                {
                    return tag.FieldValue;
                }
                return null;
            }
            set
            {
                if (tag == null)
                {
                    tag = new SFSpanTag { FieldValue = value };
                }
                else
                {
                    tag.FieldValue = value;
                }
            }
        }

        public string VariableName
        {
            get
            {
                if (tag != null)
                {
                    return tag.VariableName;
                }
                return null;
            }
            set
            {
                if (tag == null)
                {
                    tag = new SFSpanTag { VariableName = value };
                }
                else
                {
                    tag.VariableName = value;
                }
            }
        }


        public int ChildDocumentId
		{
			get
			{
                if (tag != null)
                {
                    return tag.ChildDocumentId;
                }
                return -1;
			}
			set
			{
				if (tag == null)
				{
					tag = new SFSpanTag { ChildDocumentId = value };
				}
				else
				{
					tag.ChildDocumentId = value;
				}
			}
        }

        /// <summary>
        /// Defaults to DocumentTree.FrontMatter when there is no tag. The pattern constructor
        /// copies child settings only for trees at or after Module.
        /// </summary>
        public DocumentTree ChildTree
        {
            get
            {
                if (tag != null)
                {
                    return tag.ChildTree;
                }
                return DocumentTree.FrontMatter;
            }
            set
            {
                if(tag == null)
                {
                    tag = new SFSpanTag{ ChildTree = value };
                }
                else
                {
                    tag.ChildTree = value;
                }
            }
        }

        public string ChildRefId
        {
            get
            {
                if (tag != null)
                {
                    return tag.ChildRefId;
                }
                return null;
            }
            set
            {
                if (tag == null)
                {
                    tag = new SFSpanTag { ChildRefId = value };
                }
                else
                {
                    tag.ChildRefId = value;
                }
            }
		}

		public bool HLTextOnly
		{
			get
			{
				if (tag != null)
				{
					return tag.HLTextOnly;
				}
				return false;
			}
			set
			{
				if (tag == null)
				{
					tag = new SFSpanTag { HLTextOnly = value };
				}
				else
				{
					tag.HLTextOnly = value;
				}
			}
		}

		public bool Error
		{
			get
			{
				if (tag != null)
				{
					return tag.Error;
				}
				return false;
			}
			set
			{
				if (tag == null)
				{
					tag = new SFSpanTag { Error = value };
				}
				else
				{
					tag.Error = value;
				}
			}
		}

		public bool Alternating
		{
			get
			{
				return tag != null && tag.Alternating;
			}
			// Setting false on a span with no tag creates no tag, because false is already what
			// the getter returns.
			set
			{
				if (tag != null || value)
				{
					if (tag == null)
					{
						tag = new SFSpanTag();
					}
					tag.Alternating = value;
				}
			}
		}

		/// <summary>
		/// The start and length of this span's piece inside the shared full text from the database.
		/// The parameterless constructor sets both to -1, and the dictionary constructor sets them
		/// from FormatStartIndex and FormatLength keys.
		/// </summary>
		public int FormatStartIndex { get; internal set; }

		public int FormatLength { get; internal set; }

		/// <summary>
		/// Inclusive end. Example: start 5 and length 3 give 7.
		/// </summary>
		public int FormatEndIndex
		{
            get
            {
                return FormatStartIndex + FormatLength - 1;
            }
		}

		public int[] FormatIndexRange
		{
			// Lists every index the span covers. Example: start 5 and length 3 give [5, 6, 7]. The
			// result is empty when the length is below 1 or the start is negative, which covers
			// the -1 defaults.
			get
			{
				if (FormatLength < 1 || FormatStartIndex < 0)
				{
					return new int[0];
				}
				return Enumerable.Range(FormatStartIndex, FormatLength).ToArray();
			}
		}

		public Dictionary<StyleAttribute, object> Style
		{
			get
			{
                // The dictionary holds typed values that ApplyStyle and the dictionary constructor
                // unbox directly: FontSize as a double, the colors as OLE ints, Strikethrough as a
                // bool and SpaceType as an int. A highlight-only span reports only its HLTextOnly
                // flag.
                Dictionary<StyleAttribute, object> style = new Dictionary<StyleAttribute, object>();
                if (HLTextOnly)
                {
                    style.Add(StyleAttribute.HLTextOnly, true);
                    return style;
                }
				if (!string.IsNullOrEmpty(StyleName))
				{
					style.Add(StyleAttribute.StyleName, StyleName);
				}
				// The checks use the raw fields, so empty strings are left out. The values come
				// from the getters, which is where the type conversion happens.
				if (!string.IsNullOrEmpty(fontWeight))
				{
					style.Add(StyleAttribute.FontWeight, FontWeight);
				}
				if (!string.IsNullOrEmpty(baselineAlignment))
				{
					style.Add(StyleAttribute.BaselineAlignment, BaselineAlignment);
				}
				if (!string.IsNullOrEmpty(fontFamily))
				{
					style.Add(StyleAttribute.FontFamily, FontFamily);
				}
				if (!string.IsNullOrEmpty(fontSize))
				{
					style.Add(StyleAttribute.FontSize, FontSize);
				}
				if (!string.IsNullOrEmpty(fontStyle))
				{
					style.Add(StyleAttribute.FontStyle, FontStyle);
				}
				if (!string.IsNullOrEmpty(foreColor))
				{
					style.Add(StyleAttribute.ForeColor, ForeColor);
				}
				if (!string.IsNullOrEmpty(highlightColor))
				{
					style.Add(StyleAttribute.HighlightColor, HighlightColor);
				}
				if (!string.IsNullOrEmpty(strikethrough))
				{
					style.Add(StyleAttribute.Strikethrough, Strikethrough);
				}
				if (!string.IsNullOrEmpty(underlineDecoration))
				{
					style.Add(StyleAttribute.UnderlineDecoration, UnderlineDecoration);
				}
				if (!string.IsNullOrEmpty(MarkerIds))
				{
					style.Add(StyleAttribute.Marker, MarkerIds);
				}
                if (XRefId > 0)
                {
                    style.Add(StyleAttribute.XRef, XRefId);
                }
                if (!string.IsNullOrEmpty(HyperlinkUrl))
                {
                    style.Add(StyleAttribute.Hyperlink, HyperlinkUrl);
				}
				// Comment ids go out as the tag's joined string. The dictionary constructor passes
				// that string back into the SFSpanTag constructor.
				if (tag != null && tag.CommentIds.Count > 0)
				{
					style.Add(StyleAttribute.Comment, tag.CommentIdsString);
				}
				if (PictureSetId > 0)
				{
					style.Add(StyleAttribute.Picture, PictureSetId);
				}
				if (PictureWidth > 0)
				{
					style.Add(StyleAttribute.PictureWidth, PictureWidth);
				}
				if (PictureHeight > 0)
				{
					style.Add(StyleAttribute.PictureHeight, PictureHeight);
				}
				if (!string.IsNullOrEmpty(FieldCode))
				{
					style.Add(StyleAttribute.FieldCode, FieldCode);
				}
				if (!string.IsNullOrEmpty(FieldValue))
				{
					style.Add(StyleAttribute.FieldValue, FieldValue);
				}
                if (!string.IsNullOrEmpty(VariableName))
                {
                    style.Add(StyleAttribute.variable_name, VariableName);
                }
                if (Spacing != SFSpanTag.SpaceType.None)
                {
                    style.Add(StyleAttribute.SpaceType, (int)Spacing);
                }
                if (FootNoteId > 0)
                {
                    style.Add(StyleAttribute.FootNote, FootNoteId);
                }
                // A start of 0 is included but the default -1 is not. So a span that was not built
                // from format data does not pass a start index on to spans copied from its Style.
                if (FormatStartIndex >= 0)
				{
					style.Add(StyleAttribute.FormatStartIndex, FormatStartIndex);
				}
				if (FormatLength > 0)
				{
					style.Add(StyleAttribute.FormatLength, FormatLength);
				}

				return style;
			}
		}

		/// <summary>
		/// A span counts as not-found only when its tag has a positive NotFoundId, as set by the
		/// SFSpan(int) constructor.
		/// </summary>
		public bool IsNotFound
        {
            get
            {
                return tag != null && tag.NotFoundId > 0;
            }
        }
		/// <summary>
		/// Copied only by the full path of the copy constructor. It is not part of Style or of the
		/// serialized markup.
		/// </summary>
		public bool NonSentence {get; set;}

        public bool HasXRefFormatText
        {
            // Tests the raw stored text. The regex is anchored to the whole string and allows no
            // whitespace inside.
            get
            {
                return !string.IsNullOrWhiteSpace(text) && regExXRefFormat.IsMatch(text);
            }
		}

		public static Regex RegExNotFound
		{
			get { return regExNotFound; }
		}

		public static Regex RegExAnySpan
		{
			get { return regExAnySpan; }
		}

		public static Regex RegexTag
		{
			get { return regexTag; }
		}

		public static Regex RegexTranslationSetId
		{
			get { return regexTranslationSetId; }
		}

		public static string SpanStart
		{
			get { return spanStart; }
		}

		public static double StandardFontSizeD
		{
			get { return SFConstants.standardFontSizeD; }
		}
		/// <summary>
		/// Returns the one cached instance to every caller until hlTextOnlySpanFormat changes, so
		/// changes made to it show up in the output of every highlight-only span.
		/// </summary>
		public static SFSpan HLTextOnlySpan
        {
            get
            {
                if(hlTextOnlySpan == null)
                {
                    new SFSpan();
                }
                return hlTextOnlySpan;
            }
        }



		/// <summary>
		/// Member names serve directly as XML attribute names through ToString. They also share the
		/// regex table with StyleAttribute, where boxed enums of different types stay separate keys
		/// even when their numeric values match.
		/// </summary>
		public enum Attribute
		{
			Tag,
			Text,
			StyleName,
			TranslationSetID
		}

        public SFSpan()
        {
            // -1 marks "no format data", so ParseText keeps the full text and Style leaves out
            // both format keys.
            FormatStartIndex = -1;
            FormatLength = -1;
            // Fills the shared static table on first construction, with one compiled regex per
            // attribute name. Example: FontWeight gets the pattern FontWeight="(.+?)", and its
            // lazy group stops at the first closing quote.
            if (dictAttributeRegex.Count == 0)
            {
                foreach (Attribute attribute in Enum.GetValues(typeof(Attribute)))
                {
                    dictAttributeRegex.Add(attribute, new Regex(string.Format(attributeRegexFormat, attribute), RegexOptions.Compiled));
                }
                foreach (StyleAttribute attribute in Enum.GetValues(typeof(StyleAttribute)))
                {
                    dictAttributeRegex.Add(attribute, new Regex(string.Format(attributeRegexFormat, attribute), RegexOptions.Compiled));
                }
            }
        }

        public SFSpan(string s)
            : this()
        {
            Match match;
            if ((match = dictAttributeRegex[Attribute.Tag].Match(s)).Success)
            {
                // ToString HTML-encodes the tag string, so it is decoded here before SFSpanTag
                // parses it.
                tag = new SFSpanTag(HttpUtility.HtmlDecode(match.Groups[1].Value));
            }
            else if ((match = dictAttributeRegex[Attribute.TranslationSetID].Match(s)).Success)
            {
                if (int.TryParse(match.Groups[1].Value, out translationSetId))
                {
                    translationSetIdOnly = true;
                    return;
                }
            }

            if ((match = dictAttributeRegex[Attribute.Text].Match(s)).Success)
            {
                // Goes straight to the field because the markup already holds the encoded,
                // brace-escaped form. Using the setter would encode it again.
                text = match.Groups[1].Value;
            }

			// A highlight-only span takes its look from the shared highlight span, so its own
			// style attributes are not read.
			if (HLTextOnly)
			{
				return;
			}

			if ((match = dictAttributeRegex[StyleAttribute.FontWeight].Match(s)).Success)
            {
                fontWeight = match.Groups[1].Value;
            }
            if ((match = dictAttributeRegex[StyleAttribute.BaselineAlignment].Match(s)).Success)
            {
                baselineAlignment = match.Groups[1].Value;
            }
            if ((match = dictAttributeRegex[StyleAttribute.FontFamily].Match(s)).Success)
            {
                fontFamily = match.Groups[1].Value;
			}
			if ((match = dictAttributeRegex[StyleAttribute.FontSize].Match(s)).Success)
			{
				fontSize = match.Groups[1].Value;
			}
			if ((match = dictAttributeRegex[StyleAttribute.FontStyle].Match(s)).Success)
            {
                fontStyle = match.Groups[1].Value;
            }
            if ((match = dictAttributeRegex[StyleAttribute.ForeColor].Match(s)).Success)
            {
                foreColor = match.Groups[1].Value;
            }
            if ((match = dictAttributeRegex[StyleAttribute.HighlightColor].Match(s)).Success)
            {
                highlightColor = match.Groups[1].Value;
            }
            if ((match = dictAttributeRegex[StyleAttribute.Strikethrough].Match(s)).Success)
            {
                strikethrough = match.Groups[1].Value;
            }
            if ((match = dictAttributeRegex[StyleAttribute.UnderlineDecoration].Match(s)).Success)
            {
                underlineDecoration = match.Groups[1].Value;
            }
            if ((match = dictAttributeRegex[Attribute.StyleName].Match(s)).Success)
            {
                styleName = match.Groups[1].Value;
            }

        }


        /// <summary>
        /// Convenience form with no style dictionary. The style id becomes -1 and the whole text is
        /// kept.
        /// </summary>
        public SFSpan(int spanId, int styleSetId, int translationSetId, string text)
            : this(spanId, -1, styleSetId, translationSetId, text, null)
        {
        }

        public SFSpan(int spanId, int styleId, int styleSetId, int translationSetId, string fulltext,  Dictionary<StyleAttribute, object> style) : this()
        {
			// Runs in two passes. The first pass gathers the tag-bound values and format range,
			// and builds the tag. Then the text is cut from fulltext, and the visual attributes
			// are applied, unless the span is highlight-only.
			bool hlTextOnly = false;
			if (style != null)
            {
                string marker = null;
                int xref = -1;
                string hyperlink = null;
				string comment = null;
                int pictureId = -1;
                int pictureWidth = -1;
                int pictureHeight = -1;
                string field = null;
                string fieldValue = null;
                string variableName = null;
                SFSpanTag.SpaceType spacing = SFSpanTag.SpaceType.None;
                int footNoteId = -1;
                // With a dictionary present, the defaults become start 0 and length -1. A
                // dictionary without format keys therefore still keeps the whole text through
                // ParseText's first branch.
                FormatStartIndex = 0;
                FormatLength = -1;
                foreach (var kv in style)
                {
                    switch (kv.Key)
                    {
                    case StyleAttribute.FormatStartIndex:
                        FormatStartIndex = (int)kv.Value;
                        break;
                    case StyleAttribute.FormatLength:
                        FormatLength = (int)kv.Value;
                        break;
                    case StyleAttribute.Marker:
                        marker = (string)kv.Value;
                        break;
                    case StyleAttribute.XRef:
                        xref = (int)kv.Value;
                        break;
                    case StyleAttribute.Hyperlink:
                        hyperlink = (string)kv.Value;
						break;
					case StyleAttribute.Comment:
						comment = (string)kv.Value;
						break;
					case StyleAttribute.Picture:
						pictureId = (int)kv.Value;
						break;
					case StyleAttribute.PictureWidth:
						pictureWidth = (int)kv.Value;
						break;
					case StyleAttribute.PictureHeight:
						pictureHeight = (int)kv.Value;
						break;
                    case StyleAttribute.FieldCode:
                        field = (string)kv.Value;
                        break;
                    case StyleAttribute.FieldValue:
                        fieldValue = (string)kv.Value;
                        break;
                    case StyleAttribute.variable_name:
                        variableName = (string)kv.Value;
                        break;
                    case StyleAttribute.HLTextOnly:
                        // ChangeType accepts a boxed bool as well as convertible forms such as the
                        // string "True".
                        hlTextOnly = (bool)Convert.ChangeType(kv.Value, typeof(bool));
                        break;
                    case StyleAttribute.SpaceType:
                        // Spacing travels as a boxed int, the form that the Style getter writes.
                        spacing = (SFSpanTag.SpaceType)(int)kv.Value;
                        break;
                    case StyleAttribute.FootNote:
                        footNoteId = (int)kv.Value;
                        break;
                    default:
                        break;
                    }
                }
                tag = new SFSpanTag(spanId, styleId, styleSetId, translationSetId, spacing, footNoteId, marker, xref, hyperlink, comment,
                        pictureId, pictureWidth, pictureHeight, field, fieldValue, variableName, hlTextOnly);
            }
            else
            {
                tag = new SFSpanTag(spanId, styleId, styleSetId, translationSetId);
            }

            // Must come after the loop, because it reads the FormatStartIndex and FormatLength set
            // there.
            ParseText(fulltext, styleSetId);

            if (style != null && !hlTextOnly)
            {
                ApplyStyle(style);
            }


        }

        /// <summary>
        /// Applies only the visual keys and ignores every other key. The direct casts unbox, so
        /// each value must already be of the exact boxed type: a FontSize stored as an int rather
        /// than a double throws InvalidCastException.
        /// </summary>
        private void ApplyStyle(Dictionary<StyleAttribute, object> style)
        {
            foreach (StyleAttribute key in style.Keys)
			{
				switch (key)
				{
					case StyleAttribute.StyleName:
						// Written to the field directly, so any name kept by OverrideStyleName in
						// the tag still wins in the StyleName getter.
						styleName = (string)style[StyleAttribute.StyleName];
						break;
					case StyleAttribute.FontWeight:
						FontWeight = (string)style[StyleAttribute.FontWeight];
						break;
					case StyleAttribute.BaselineAlignment:
						BaselineAlignment = (string)style[StyleAttribute.BaselineAlignment];
						break;
					case StyleAttribute.FontFamily:
						FontFamily = (string)style[StyleAttribute.FontFamily];
						break;
					case StyleAttribute.FontSize:
						FontSize = (double)style[StyleAttribute.FontSize];
						break;
					case StyleAttribute.FontStyle:
						FontStyle = (string)style[StyleAttribute.FontStyle];
						break;
					case StyleAttribute.ForeColor:
						bool ignoreDefault = false;
						SetForeColor((int)style[StyleAttribute.ForeColor], ignoreDefault);
						break;
					case StyleAttribute.HighlightColor:
						HighlightColor = (int)style[StyleAttribute.HighlightColor];
						break;
					case StyleAttribute.Strikethrough:
						Strikethrough = (bool)Convert.ChangeType(style[StyleAttribute.Strikethrough], typeof(bool));
						break;
					case StyleAttribute.UnderlineDecoration:
						UnderlineDecoration = (string)style[StyleAttribute.UnderlineDecoration];
						break;
				}
			}
        }

        /// <summary>
        /// Applies the tag-bound keys through the properties, so the tag is created when missing.
        /// Comment ids are added to the existing ones rather than replacing them. An HLTextOnly key
        /// turns the flag on whatever its value is, and exceptMarker keeps the current markers.
        /// </summary>
        private void ApplyStyleToTag(Dictionary<StyleAttribute, object> style, bool exceptMarker)
        {
            foreach (var kv in style)
            {
                switch (kv.Key)
                {
                    case StyleAttribute.Marker:
                        if(!exceptMarker)
                        {
                            MarkerIds = (string)kv.Value;
                        }
                        break;
                    case StyleAttribute.XRef:
                        XRefId = (int)kv.Value;
                        break;
                    case StyleAttribute.Hyperlink:
                        HyperlinkUrl = (string)kv.Value;
						break;
					case StyleAttribute.Comment:
						if (tag == null)
						{
							tag = new SFSpanTag();
						}
						tag.AddCommentIds((string)kv.Value);
						break;
					case StyleAttribute.Picture:
						PictureSetId = (int)kv.Value;
						break;
					case StyleAttribute.PictureWidth:
						PictureWidth = (int)kv.Value;
						break;
					case StyleAttribute.PictureHeight:
						PictureHeight = (int)kv.Value;
						break;
                    case StyleAttribute.FieldCode:
                        FieldCode = (string)kv.Value;
                        break;
                    case StyleAttribute.FieldValue:
                        FieldValue = (string)kv.Value;
                        break;
                    case StyleAttribute.variable_name:
                        VariableName = (string)kv.Value;
                        break;
                    case StyleAttribute.SpaceType:
                        Spacing = (SFSpanTag.SpaceType)(int)kv.Value;
                        break;
                    case StyleAttribute.FootNote:
                        FootNoteId = (int)kv.Value;
                        break;
                    case StyleAttribute.HLTextOnly:
                        HLTextOnly = true;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Visual attributes go first, then tag values. Both passes read the same dictionary and
        /// ignore the keys that belong to the other pass.
        /// </summary>
        public void AddStyles(Dictionary<StyleAttribute, object> style, bool exceptMarker)
        {
            ApplyStyle(style);
            ApplyStyleToTag(style, exceptMarker);
        }

		/// <summary>
		/// Removes an attribute only when its current value equals the given one. String attributes
		/// are compared through their getters, so "" and null count as equal. Example: removing
		/// FontWeight "Bold" from a span whose weight is "Normal" leaves it untouched.
		/// </summary>
		public void RemoveStyles(Dictionary<StyleAttribute, object> style, bool exceptMarker)
		{
			foreach (StyleAttribute key in style.Keys)
			{
				switch (key)
				{
					case StyleAttribute.StyleName:
						if (styleName == (string)style[StyleAttribute.StyleName])
						{
							styleName = null;
						}
						break;
					case StyleAttribute.FontWeight:
						if (FontWeight == (string)style[StyleAttribute.FontWeight])
                        {
                            fontWeight = null;
                        }
                        break;
                    case StyleAttribute.BaselineAlignment:
                        if (BaselineAlignment == (string)style[StyleAttribute.BaselineAlignment])
                        {
                            baselineAlignment = null;
                        }
                        break;
                    case StyleAttribute.FontFamily:
						if (FontFamily == (string)style[StyleAttribute.FontFamily])
						{
							fontFamily = null;
						}
						break;
					case StyleAttribute.FontSize:
						// The getter returns the standard size when nothing is set, so passing the
						// standard size here also matches an unset span. Clearing it then has no
						// visible effect.
						if (FontSize == (double)style[StyleAttribute.FontSize])
						{
							fontSize = null;
						}
						break;
					case StyleAttribute.FontStyle:
						if (FontStyle == (string)style[StyleAttribute.FontStyle])
						{
							fontStyle = null;
						}
						break;
					case StyleAttribute.ForeColor:
						bool ignoreDefault = false;
						// Compares raw hex strings. ignoreDefault false makes an explicit black
						// value come out as "#FF000000" instead of null, so it can match.
						if (foreColor == ConvertForeColor((int)style[StyleAttribute.ForeColor], ignoreDefault))
						{
							foreColor = null;
						}
						break;
					case StyleAttribute.HighlightColor:
						if (HighlightColor == (int)style[StyleAttribute.HighlightColor])
						{
							highlightColor = null;
						}
						break;
					case StyleAttribute.Strikethrough:
						// When both sides are false, the empty "explicitly false" marker is
						// cleared to null as well.
						if (Strikethrough == (bool)Convert.ChangeType(style[StyleAttribute.Strikethrough], typeof(bool)))
						{
							strikethrough = null;
						}
						break;
					case StyleAttribute.UnderlineDecoration:
						if (UnderlineDecoration == (string)style[StyleAttribute.UnderlineDecoration])
						{
							underlineDecoration = null;
						}
						break;
				}
                if (tag != null)
                {
                    switch (key)
                    {
                        case StyleAttribute.Marker:
                            if (!exceptMarker && MarkerIds == (string)style[key])
                            {
                                MarkerIds = null;
                            }
                            break;
                        case StyleAttribute.XRef:
                            if (XRefId == (int)style[key])
                            {
                                XRefId = -1;
                            }
                            break;
                        case StyleAttribute.Hyperlink:
                            if (HyperlinkUrl == (string)style[key])
                            {
                                HyperlinkUrl = null;
                            }
							break;
						case StyleAttribute.Comment:
							// Matches only when the tag's joined comment string equals the given
							// string exactly. A subset of the ids clears nothing.
							if (tag.CommentIdsString == (string)style[key])
							{
								tag.CommentIds = null;
							}
							break;
						case StyleAttribute.Picture:
							if (PictureSetId == (int)style[key])
							{
								PictureSetId = -1;
							}
							break;
						case StyleAttribute.PictureWidth:
							if (PictureWidth == (int)style[key])
							{
								PictureWidth = -1;
							}
							break;
						case StyleAttribute.PictureHeight:
							if (PictureHeight == (int)style[key])
							{
								PictureHeight = -1;
							}
							break;
 						case StyleAttribute.FieldCode:
                            if (FieldCode == (string)style[key])
                            {
                                FieldCode = null;
                            }
                            break;
                        case StyleAttribute.FieldValue:
                            if (FieldValue == (string)style[key])
                            {
                                FieldValue = null;
                            }
                            break;
                        case StyleAttribute.variable_name:
                            if (VariableName == (string)style[key])
                            {
                                VariableName = null;
                            }
                            break;
                        case StyleAttribute.SpaceType:
                            if ((int)Spacing == (int)style[key])
                            {
                                Spacing = SFSpanTag.SpaceType.None;
                            }
                            break;
                        case StyleAttribute.FootNote:
                            if (FootNoteId == (int)style[key])
                            {
                                FootNoteId = -1;
                            }
                            break;
                        default:
                            break;
                    }
                }
			}
		}

		/// <summary>
		/// Unconditional removal of one attribute. Tag-bound values are reset only when a tag
		/// exists, and keys such as HLTextOnly or the format indexes do nothing.
		/// </summary>
		public void RemoveStyle(StyleAttribute styleAttrib)
		{
			switch (styleAttrib)
			{
				case StyleAttribute.StyleName:
					styleName = null;
					break;
				case StyleAttribute.FontWeight:
					fontWeight = null;
					break;
				case StyleAttribute.BaselineAlignment:
					baselineAlignment = null;
					break;
				case StyleAttribute.FontFamily:
					fontFamily = null;
					break;
				case StyleAttribute.FontSize:
					fontSize = null;
					break;
				case StyleAttribute.FontStyle:
					fontStyle = null;
					break;
				case StyleAttribute.ForeColor:
					foreColor = null;
					break;
				case StyleAttribute.HighlightColor:
					highlightColor = null;
					break;
				case StyleAttribute.Strikethrough:
					strikethrough = null;
					break;
				case StyleAttribute.UnderlineDecoration:
					underlineDecoration = null;
					break;
				default:
					if (tag != null)
					{
						switch (styleAttrib)
						{
							case StyleAttribute.Marker:
								MarkerIds = null;
								break;
							case StyleAttribute.XRef:
								XRefId = -1;
								break;
							case StyleAttribute.Hyperlink:
								HyperlinkUrl = null;
								break;
							case StyleAttribute.Comment:
								tag.CommentIds = null;
								break;
							case StyleAttribute.Picture:
								PictureSetId = -1;
								break;
							case StyleAttribute.PictureWidth:
								PictureWidth = -1;
								break;
							case StyleAttribute.PictureHeight:
								PictureHeight = -1;
								break;
							case StyleAttribute.FieldCode:
								FieldCode = null;
								break;
							case StyleAttribute.FieldValue:
								FieldValue = null;
								break;
                            case StyleAttribute.variable_name:
                                VariableName = null;
                                break;
                            case StyleAttribute.SpaceType:
								Spacing = SFSpanTag.SpaceType.None;
								break;
							case StyleAttribute.FootNote:
								FootNoteId = -1;
								break;
							default:
								break;
						}
					}
					break;
			}
		}
		private void ParseText(string fulltext, int styleSetId)
		{
			// Null or empty text, or no positive start and no positive length, keeps the whole
			// text. Example with "Hello world": start 6 and length 5 give "world", start 0 and
			// length 5 give "Hello", and start 6 with length -1 gives "world" through the second
			// branch.
			if (string.IsNullOrEmpty(fulltext) || (FormatStartIndex <= 0 && FormatLength <= 0))
			{
				Text = fulltext;
				return;
			}

			if (FormatLength > 0)
			{
				// The piece must fit inside the full text. Example: "Hello world" with start 6 and
				// length 10 leaves only 5 characters, so Text stays unset (reading as " ") and
				// Error is set.
				if (fulltext.Length > FormatStartIndex && fulltext.Length - FormatStartIndex >= FormatLength)
				{
					Text = fulltext.Substring(FormatStartIndex, FormatLength);
				}
				else
				{
					Console.WriteLine("Invalid span format start index or format length in DB at style id: {0}", styleSetId);
                    // CollectSpansFromDB looks for this flag and replaces the whole span list with
                    // one unstyled error span.
                    Error = true;
				}
			}
			else
			{
				if (fulltext.Length > FormatStartIndex)
				{
					Text = fulltext.Substring(FormatStartIndex);
				}
				else
				{
					Console.WriteLine("Invalid span format start index in DB at style id {0}", styleSetId);
                    Error = true;
				}
			}
        }



        /// <summary>
        /// The not-found form: the tag records the id, and the text is the literal "not_found".
        /// </summary>
        public SFSpan(int notFoundId) : this()
        {
            tag = new SFSpanTag(notFoundId);
            text = "not_found";
        }        

        /// <summary>
        /// Makes a placeholder that serializes to TranslationSetID alone. The mode is switched on
        /// whatever bool is passed. A call with one int argument reaches the not-found constructor
        /// instead, so callers pass true explicitly.
        /// </summary>
        public SFSpan(int translationSetId, bool translationSetIdOnly = true) : this()
        {
            this.translationSetId = translationSetId;
            this.translationSetIdOnly = true;
        }


        /// <summary>
        /// Cuts a new full text the same way the pattern was cut, by passing the pattern's ids and
        /// Style dictionary, including any format keys. Child document links and Alternating are
        /// not in Style, so they are copied after that.
        /// </summary>
        internal SFSpan(SFSpan pattern, string fulltext)
            : this(pattern.SpanId, pattern.StyleId, pattern.StyleSetId, pattern.TranslationSetId, fulltext, pattern.Style)
        {
            if (pattern.ChildDocumentId > 0 && pattern.ChildTree >= DocumentTree.Module)
            {
                ChildDocumentId = pattern.ChildDocumentId;
                ChildTree = pattern.ChildTree;
                ChildRefId = pattern.ChildRefId;
			}
			Alternating = pattern.Alternating;
        }

        /// <summary>
        /// A null source gives an empty span. A placeholder copies only its tag and id. A
        /// highlight-only span copies tag and text but no style. FormatStartIndex and FormatLength
        /// are not copied and stay at -1.
        /// </summary>
        public SFSpan(SFSpan span) : this()
        {
            if(span != null)
            {
                // Runs before the early returns, so every non-null copy gets its own SFSpanTag
                // built from the source tag.
                tag = new SFSpanTag(span.tag);
                if (span.translationSetIdOnly)
                {
                    translationSetIdOnly = true;
                    translationSetId = span.translationSetId;
                    return;
                }
                text = span.text;
                if (span.HLTextOnly)
                {
                    HLTextOnly = true;
                    return;
                }
                fontWeight = span.fontWeight;
                baselineAlignment = span.baselineAlignment;
                fontFamily = span.fontFamily;
                fontSize = span.fontSize;
				fontStyle = span.fontStyle;
                foreColor = span.foreColor;
                highlightColor = span.highlightColor;
                strikethrough = span.strikethrough;
                underlineDecoration = span.underlineDecoration;
                styleName = span.styleName;
                NonSentence = span.NonSentence;
            }

        }


        /// <summary>
        /// Does not chain to the parameterless constructor, so the format indexes stay at 0 rather
        /// than -1, and the shared regex table is not filled here. Attributes are read in document
        /// order. The Tag attribute is read first, so the HLTextOnly check below sees it.
        /// </summary>
        public SFSpan(XmlElement spanElement)
        {
            XmlOrigin = spanElement;
            string tagString = spanElement.GetAttribute(Attribute.Tag.ToString());
            if (!string.IsNullOrEmpty(tagString))
            {
                tag = new SFSpanTag(tagString);
            }
            foreach (XmlAttribute attr in spanElement.Attributes)
            {
                if (attr.Name == Attribute.Tag.ToString()) {}
                else if (attr.Name == Attribute.TranslationSetID.ToString() && int.TryParse(attr.Value, out translationSetId))
                {
                    translationSetIdOnly = true;
                    // A TranslationSetID that parses turns the span into a placeholder and skips
                    // every attribute after it.
                    return;
                }
                else if (attr.Name == Attribute.Text.ToString())
                {
                    // XML parsing has already decoded entities, so the setter encodes the value
                    // again. The brace escape is left out, so a value such as "{}{x}" keeps its
                    // escape, and Text later returns "{x}".
                    dontConvertCurlyBraces = true;
                    Text = attr.Value;
                    dontConvertCurlyBraces = false;
                }
                else if (HLTextOnly) {}
                else if (attr.Name == StyleAttribute.FontWeight.ToString())
                {
                    fontWeight = attr.Value;
                }
                else if (attr.Name == StyleAttribute.BaselineAlignment.ToString())
                {
                    baselineAlignment = attr.Value;
                }
                else if (attr.Name == StyleAttribute.FontFamily.ToString())
                {
                    fontFamily = attr.Value;
				}
				else if (attr.Name == StyleAttribute.FontSize.ToString())
				{
					fontSize = attr.Value;
				}
				else if (attr.Name == StyleAttribute.FontStyle.ToString())
				{
					fontStyle = attr.Value;
				}
				else if (attr.Name == StyleAttribute.ForeColor.ToString())
				{
					foreColor = attr.Value;
				}
				else if (attr.Name == StyleAttribute.HighlightColor.ToString())
				{
					highlightColor = attr.Value;
				}
				else if (attr.Name == StyleAttribute.Strikethrough.ToString())
				{
					strikethrough = attr.Value;
				}
				else if (attr.Name == StyleAttribute.UnderlineDecoration.ToString())
				{
					underlineDecoration = attr.Value;
				}
				else if (attr.Name == Attribute.StyleName.ToString())
				{
					styleName = attr.Value;
				}
			}
		}

        /// <summary>
        /// Must run before LoadFromDB, GetBaseLanguageShort or GetBaseLanguageLong. The delegates
        /// are static and shared by every caller.
        /// </summary>
        public static void SetDatabaseDelegates(GetSpansAndStylesSingleDelegate getSpansAndStylesSingle, GetLanguageDelegate getBaseLanguageShort, GetLanguageDelegate getBaseLanguageLong)
        {
            SFSpan.getSpansAndStylesSingle = getSpansAndStylesSingle;
            SFSpan.getBaseLanguageShort = getBaseLanguageShort;
            SFSpan.getBaseLanguageLong = getBaseLanguageLong;
        }

        public static string GetBaseLanguageShort()
        {
            return getBaseLanguageShort();
        }

        public static string GetBaseLanguageLong()
        {
            return getBaseLanguageLong();
        }

        /// <summary>
        /// Makes one span per style id, each cutting its own piece out of the same database text.
        /// With no styles the whole text becomes one span. When comment ids are flattened, the ids
        /// are removed and neighbours merged afterwards.
        /// </summary>
        public static List<SFSpan> LoadFromDB(int translationSetId, string shortlang, bool flattenCommentIds = false)
        {
            List<SFSpan> spans = new List<SFSpan>();
            int spanId;
            string text;
            int styleSetId;
            Dictionary<int, Dictionary<StyleAttribute, object>> styles;
			bool removeIds = false;
			if (getSpansAndStylesSingle(translationSetId, shortlang, out spanId, out text, out styleSetId, out styles) == 1)
            {
                if (styles.Count > 0)
                {
                    foreach (int styleId in styles.Keys)
                    {
                        spans.Add(new SFSpan(spanId, styleId, styleSetId, translationSetId, text, styles[styleId]));
                    }
					if(flattenCommentIds)
					{
						removeIds = FlattenCommentIds(ref spans);
					}
                }
                else
                {
                    spans.Add(new SFSpan(spanId, styleSetId, translationSetId, text));
                }
            }
            else
            {
				// With one int argument, C# overload resolution prefers SFSpan(int notFoundId) to
				// the overload whose bool is optional, so a failed lookup yields a not-found span
				// that carries the translation set id.
				spans.Add(new SFSpan(translationSetId));
            }
            // removeIds becomes true only in the success branch, where the out values spanId and
            // styleSetId hold what the lookup returned.
            if (removeIds)
            {
                RemoveIdsAndNormalize(ref spans, translationSetId, spanId, styleSetId);
            }
            return spans;
        }



        /// <summary>
        /// Bulk version of LoadFromDB over lookup tables that are linked by ids: translation set to
        /// span id and style set id, span id to text, style set id to style ids, and style id to
        /// style. A missing key in spanIds' partner tables throws KeyNotFoundException. When an id
        /// is already in allSpans, the first list stays and the new one is dropped.
        /// </summary>
        public static void CollectSpansFromDB(Dictionary<int, List<SFSpan>> allSpans, Dictionary<int, int> spanIds, Dictionary<int, string> texts 
                                        , Dictionary<int, int> styleSetIds, Dictionary<int, List<int>> styleIds
                                        , Dictionary<int, Dictionary<StyleAttribute, object>> styles, List<int> errorTranslationIds, bool flattenCommentIds = false)
        {
            foreach (int translationSetId in spanIds.Keys)
            {
                bool removeIds = false;
                var spans = new List<SFSpan>();
                int spanId = spanIds[translationSetId];
                int styleSetId = styleSetIds[translationSetId];
                if (styleIds.ContainsKey(styleSetId) && styleIds[styleSetId].Count > 0)
                {
                    foreach (int styleId in styleIds[styleSetId])
                    {
                        var style = styles[styleId];
                        spans.Add(new SFSpan(spanId, styleId, styleSetId, translationSetId, texts[spanId], style));
                    }
					// Check: no piece failed to cut, and the decoded pieces rebuild the stored
					// text. Example: "Hello world" cut as (0,5) and (6,5) rebuilds "Helloworld",
					// so the space is missing and the set is marked as an error.
					if(spans.Exists(sp => sp.Error) || TextFromList(spans) != texts[spanId])
					{
                        Console.WriteLine("Invalid span formatting in DB at style set id: {0}; translation set id {1}", styleSetId, translationSetId);
                        spans.Clear();
                        spans.Add(new SFSpan(spanId, styleSetId, translationSetId, texts[spanId]) { Error = true });
                        errorTranslationIds.Add(translationSetId);
					}
					if(flattenCommentIds)
					{
						removeIds = FlattenCommentIds(ref spans);
					}
                }
                else
                {
                    spans.Add(new SFSpan(spanId, styleSetId, translationSetId, texts[spanId]));
                }
                if (!allSpans.ContainsKey(translationSetId))
                {
                    if (removeIds)
                    {
                        RemoveIdsAndNormalize(ref spans, translationSetId, spanId, styleSetId);
                    }
                    allSpans.Add(translationSetId, spans);
                }
            }
		}

		/// <summary>
		/// Gives every span its own copy of all distinct comment ids found in the list. Example:
		/// spans with [a], [b] and [] all end up with a and b. The result tells whether there were
		/// any ids, which decides whether ids are removed and spans merged.
		/// </summary>
		public static bool FlattenCommentIds(ref List<SFSpan> spans)
		{
			bool removeIds = false;
			string[] distinctCommentIds = spans.SelectMany(span => span.CommentIds).Distinct().ToArray();
			if (distinctCommentIds.Length > 0)
			{
				removeIds = true;
				spans.ForEach(span => span.CommentIds = new List<string>(distinctCommentIds));
			}
			return removeIds;
		}

        /// <summary>
        /// Ids are stripped before merging, then every remaining span gets the given ids back. The
        /// tag is used without a null check because every span here came from the dictionary
        /// constructor or its copies, which always set a tag.
        /// </summary>
        private static void RemoveIdsAndNormalize(ref List<SFSpan> spans, int newTranslationId, int newSpanId, int newStyleSetId)
        {
			foreach (var span in spans)
			{
				span.RemoveIds();
			}
			NormalizeSpans(ref spans);
            foreach (var span in spans)
            {
                span.tag.SpanId = newSpanId;
                span.tag.TranslationSetId = newTranslationId;
                span.tag.StyleSetId = newStyleSetId;
            }
        }

		/// <summary>
		/// Each match is one complete "&lt;t:Span ... /&gt;" element, found lazily up to its first
		/// "/&gt;". Text between elements is ignored.
		/// </summary>
		public static List<SFSpan> ListFromString(string xaml)
		{
            List<SFSpan> spans = new List<SFSpan>();
            foreach (Match match in regExAnySpan.Matches(xaml))
            {
                spans.Add(new SFSpan(match.Value));
            }
            return spans;
		}

		public static string ListToString(List<SFSpan> spans)
		{
            // string.Concat over objects calls each span's ToString.
            return string.Concat(spans);
        }


        public static string ListToStringWithImages(List<SFSpan> spans)
        {
            // Spans that carry a picture are written as the markup of their placeholder image
            // inline instead of as a span.
            return string.Concat(spans.Select(s => s.PictureSetId > 0 ? s.ToPlaceholderImage().ToString() : s.ToString() ).ToArray());
        }

        public static string TextFromList(List<SFSpan> spans)
        {
            if (spans == null)
                return null;
            // Uses the decoded Text, so a span with no text adds a single space.
            return string.Concat(spans.Select(s => s.Text));
        }

        /// <summary>
        /// Merges neighbours that have equal styles, checked with combineMarkers, which can also
        /// rewrite MarkerIds on the spans compared. Placeholders never merge. A span takes part
        /// only if its SpanId is negative or its tag equals the neighbour's tag. Merged spans are
        /// new copies of the earlier span, with the raw texts joined.
        /// </summary>
        public static void NormalizeSpans(ref List<SFSpan> spans)
        {
            if (spans.Count > 1)
            {
                for (int i = 0; i < spans.Count; i++)
                {
                    SFSpan currentSpan = spans[i];
                    SFSpan previousSpan = i != 0 ? spans[i - 1] : null;
                    SFSpan nextSpan = i != spans.Count - 1 ? spans[i + 1] : null;
                    bool previousSame = false;
                    bool nextSame=false;
                    if (previousSpan != null && (!currentSpan.translationSetIdOnly && !previousSpan.translationSetIdOnly)
                        && (currentSpan.SpanId < 0 || currentSpan.tag.Equals(previousSpan.tag)))
                    {
						previousSame = previousSpan.StyleEquals(currentSpan, true);
					}
                    if (nextSpan != null && (!currentSpan.translationSetIdOnly && !nextSpan.translationSetIdOnly) 
                        && (currentSpan.SpanId < 0 || currentSpan.tag.Equals(nextSpan.tag)))
                    {
						nextSame = currentSpan.StyleEquals(nextSpan, true);
					}
					if (previousSame && nextSame)
					{
						// A three-way merge goes ahead only if the outer neighbours' tags agree.
						// Otherwise just the previous span absorbs the current one.
						if ((previousSpan.tag == null && nextSpan.tag != null) || (previousSpan.tag != null && nextSpan.tag == null))
						{
							nextSame = false;
						}
						if (previousSpan.tag != null && nextSpan.tag != null && !previousSpan.tag.Equals(nextSpan.tag))
						{
							nextSame = false;
						}
					}
					if (previousSame && nextSame)
                    {
                        // Example: A, B and C, all bold, with i = 1: spans[0] becomes the text of
                        // A, B and C joined, the two later items are removed, and i is moved back
                        // so the loop looks again from the merged span.
                        spans[i - 1] = new SFSpan(spans[i - 1]) { text = previousSpan.text + currentSpan.text + nextSpan.text };
                        spans.RemoveAt(i + 1);
                        spans.RemoveAt(i);
                        i--;
                    }
                    else if (previousSame)
                    {
                        spans[i - 1] = new SFSpan(spans[i - 1]) { text = previousSpan.text + currentSpan.text };
                        spans.RemoveAt(i);
                        i--;
                    }
                    else if (nextSame)
                    {
                        // The merged span replaces the next one. After the current one is removed,
                        // the merged span sits at index i.
                        spans[i + 1] = new SFSpan(spans[i + 1]) { text = currentSpan.text + nextSpan.text };
                        spans.RemoveAt(i);
                    }
                }
            }
        }


        /// <summary>
        /// Collapses each run of neighbouring spans with the same positive translation set id into
        /// one placeholder. Example: ids 5, 5, 7, -1, -1 become placeholder 5, placeholder 7 and
        /// both -1 spans unchanged. Runs that are not neighbours, such as 5, 7, 5, give separate
        /// placeholders.
        /// </summary>
        public static void CreateTranslationPlaceholders(ref List<SFSpan> spans)
        {
            int lastTranslationSetId = -1;
            for (int spanIndex = 0; spanIndex < spans.Count; spanIndex++)
            {
                if(spans[spanIndex].TranslationSetId != lastTranslationSetId)
                {
                    lastTranslationSetId = spans[spanIndex].TranslationSetId;
                    if(lastTranslationSetId > 0)
                    {
                        spans[spanIndex] = new SFSpan(lastTranslationSetId, true);
                    }
                }
                else if (lastTranslationSetId > 0)
                {
                    spans.RemoveAt(spanIndex);
                    spanIndex--;
                }
            }
        }



        /// <summary>
        /// Each attribute ends with a space, which is why the placeholder regex below expects a
        /// space before "/&gt;".
        /// </summary>
        static string attributeFormat = "{0}=\"{1}\" ";
        static string attributeRegexFormat = "{0}=\"(.+?)\"";
        public static readonly string spanStart = '<' + ElementName + ' ';
        static string spanEnd = "/>";

        /// <summary>
        /// What Text returns for a missing text. ToString also writes a single space for empty
        /// text, because the attribute regex needs at least one character.
        /// </summary>
        private static string standardText = " ";
        private static System.Drawing.ColorConverter colorConverter = new System.Drawing.ColorConverter();
        private static System.Windows.FontSizeConverter fontSizeConverter = new System.Windows.FontSizeConverter();
        /// <summary>
        /// WPF's FontSizeConverter turns "12pt" into device-independent pixels at 96 per inch,
        /// which is 16.
        /// </summary>
        private static double standardFontSizePxD = (double)fontSizeConverter.ConvertFromInvariantString(string.Format("{0}pt", 12));
		/// <summary>
		/// The integer part, "16", compared against the raw fontSize string.
		/// </summary>
		private static string standardFontSizePx = ((int)standardFontSizePxD).ToString();

		private static int standardForeColorI = ColorTranslator.ToOle((Color)colorConverter.ConvertFromString(standardForeColor));
        private static int standardHighlightColorI = ColorTranslator.ToOle((Color)colorConverter.ConvertFromString(standardHighlightColor));


        /// <summary>
        /// Matches any serialized span from its start tag to the first "/&gt;".
        /// </summary>
        static Regex regExAnySpan = new Regex(string.Format("{0}(.+?){1}", spanStart, spanEnd), RegexOptions.Compiled);
        static Regex regExNotFound = new Regex(string.Format("{0}(.+?){1}=\"{2}\"(.+?){3}", spanStart.TrimEnd(), Attribute.Tag, SFSpanTag.RegexNotFoundId, spanEnd), RegexOptions.Compiled);
        /// <summary>
        /// Matches only the exact placeholder shape that ToString writes, for example &lt;t:Span
        /// TranslationSetID="5" /&gt;.
        /// </summary>
        static Regex regexTranslationSetId = new Regex(string.Format("{0}TranslationSetID=\"(.+?)\" {1}", spanStart, spanEnd), RegexOptions.Compiled);
        static Regex regexTag = new Regex(string.Format("{0}.+?Tag=\"(.+?)\".+?{1}", spanStart.Trim(), spanEnd), RegexOptions.Compiled);

        /// <summary>
        /// Keyed by boxed Attribute and StyleAttribute values. It is filled once by the
        /// parameterless constructor, which the string constructor chains to.
        /// </summary>
        static Dictionary<Enum, Regex> dictAttributeRegex = new Dictionary<Enum, Regex>();

        /// <summary>
        /// xRefFormat is a compile-time constant, so this static initializer sees its value even
        /// though it is declared below. The result is "###xref:###".
        /// </summary>
        public static readonly string DummyXRefText = string.Format(xRefFormat, string.Empty);
        private const string xRefFormat = "###xref:{0}###";
        /// <summary>
        /// \A and \z make the whole text match. Example: "###xref:12###" captures "12", while
        /// "###xref:1 2###" does not match.
        /// </summary>
        static Regex regExXRefFormat = new Regex(@"\A" + string.Format(xRefFormat, @"(\S*)") + @"\z", RegexOptions.Compiled);

        /// <summary>
        /// Default look for highlight-only spans. It is parsed lazily into the cached
        /// hlTextOnlySpan.
        /// </summary>
        private static string _hlTextOnlySpanFormat = @"<t:Span FontWeight=""Bold"" ForeColor=""#FF9C0006"" Text="" "" />";

		internal static string HexConverter(Color c)
		{
			// The alpha is always FF. Example: pure red gives "#FFFF0000".
			return string.Format("#FF{0}{1}{2}", c.R.ToString("X2"), c.G.ToString("X2"), c.B.ToString("X2"));
		}
        /// <summary>
        /// Returns true only when the id is unchanged and positive, so only the first span of a run
        /// with the same xref is handled. Example: ids 3, 3, 0, 0 give false, true, false, false.
        /// </summary>
        public static bool SkipXRef(ref int currentXRefId, int nextXrefId)
        {
            if(currentXRefId != nextXrefId)
            {
                currentXRefId = nextXrefId;
                return false;
            }
            if(currentXRefId > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each of the four attributes is handled the same way. If some targets lack the value,
        /// every source has it, and at least one source uses the standard value, the targets that
        /// lack it get the standard value. Example: source weights "Bold" and "Normal" with target
        /// weights null and "Bold" set the first target to "Normal". An empty source list changes
        /// nothing.
        /// </summary>
        public static void CopyMissingStandardValues(List<SFSpan> sourceSpans, List<SFSpan> targetSpans)
        {
            int sourceCount = sourceSpans.Count;
            int targetCount = targetSpans.Count;
            if(targetSpans.Count(span => !span.HasFontSize) > 0 && sourceSpans.Count(span => span.HasFontSize) == sourceCount
               && sourceSpans.Count(span => span.fontSize == standardFontSizePx) > 0)
            {
                foreach (var span in targetSpans.Where(span => !span.HasFontSize).ToList())
                {
					span.fontSize = standardFontSizePx;
                }
            }

            if (targetSpans.Count(span => span.fontWeight == null) > 0 && sourceSpans.Count(span => span.fontWeight != null) == sourceCount
                && sourceSpans.Count(span => span.fontWeight == standardFontWeight) > 0)
            {
                foreach (var span in targetSpans.Where(span => span.fontWeight == null).ToList())
                {
                    span.fontWeight = standardFontWeight;
                }
            }

            if (targetSpans.Count(span => span.foreColor == null) > 0 && sourceSpans.Count(span => span.foreColor != null) == sourceCount
                && sourceSpans.Count(span => span.foreColor == standardForeColor) > 0)
            {
                foreach (var span in targetSpans.Where(span => span.foreColor == null).ToList())
                {
                    span.foreColor = standardForeColor;
                }
            }

            if (targetSpans.Count(span => span.fontFamily == null) > 0 && sourceSpans.Count(span => span.fontFamily != null) == sourceCount
                && sourceSpans.Count(span => span.fontFamily == standardFont) > 0)
            {
                foreach (var span in targetSpans.Where(span => span.fontFamily == null).ToList())
                {
                    span.fontFamily = standardFont;
                }
            }
        }

        public List<SFSpan> GetList()
        {
            return new List<SFSpan>{this};
        }
        /// <summary>
        /// Converts an index in the full text to one inside this span. Example: start 6 and index 8
        /// give 2.
        /// </summary>
        internal int GetIndexInSpan(int index)
        {
            return index - FormatStartIndex;
        }

		public bool ApplyMissingXRefFormatText()
		{
			// Wraps the decoded text in the xref marker, unless the stored text already has that
			// form. Returns whether it wrapped.
			if (!HasXRefFormatText)
			{
				ApplyXRefFormatText(Text);
                return true;
			}
            return false;
		}

		public void ApplyXRefFormatText(string text)
		{
			Text = string.Format(xRefFormat, text);
		}

		public string ParseXRefText()
		{
			// Returns what the xref marker wraps, or the plain Text when there is no marker.
			// Example: "###xref:12###" gives "12".
			Match match;
			if (!string.IsNullOrWhiteSpace(Text) && (match = regExXRefFormat.Match(Text)).Success)
			{
				return match.Groups[1].Value;
			}
			return Text;
		}

        public static SFSpan CreateModulePlaceholder(int ModuleId, string childRefId = null)
        {
            // The tag is created by the ChildDocumentId setter, because the parameterless
            // constructor creates none.
            return new SFSpan() { Text = ModulePlaceholderText, ChildDocumentId = ModuleId, ChildTree = DocumentTree.Module, ChildRefId = childRefId };
        }

        public static bool XamlContainsModulePlaceholder(string xaml)
        {
            // Looks at the Tag attribute of each span in the markup and stops at the first one
            // with a child document id.
            foreach (Match match in regexTag.Matches(xaml))
            {
                var tag = match.Groups[1].Value;
                if (SFSpanTag.HasChildDocumentId(tag))
                {
                    return true;
                }
            }
            return false;
        }

        public bool ImageEquals(SFSpan imageSpan)
        {
            // Compares only the picture id and size, not text or style.
            return PictureSetId == imageSpan.PictureSetId && PictureWidth == imageSpan.PictureWidth && PictureHeight == imageSpan.PictureHeight;
        }
        public SFImageInline ToPlaceholderImage()
        {
            return new SFImageInline(PictureSetId, PictureWidth, PictureHeight, true);
        }

		/// <summary>
		/// Writes the raw stored fields in a fixed order and skips empty ones. StyleName writes the
		/// field, so an override from OverrideStyleName is what gets serialized.
		/// </summary>
		private void AppendStyle(StringBuilder spanBuilder)
		{
			if (!string.IsNullOrEmpty(fontWeight))
			{
				spanBuilder.AppendFormat(attributeFormat, StyleAttribute.FontWeight, fontWeight);
			}
			if (!string.IsNullOrEmpty(baselineAlignment))
			{
				spanBuilder.AppendFormat(attributeFormat, StyleAttribute.BaselineAlignment, baselineAlignment);
			}
			if (!string.IsNullOrEmpty(fontFamily))
			{
				spanBuilder.AppendFormat(attributeFormat, StyleAttribute.FontFamily, fontFamily);
			}
			if (!string.IsNullOrEmpty(fontSize))
			{
				spanBuilder.AppendFormat(attributeFormat, StyleAttribute.FontSize, fontSize);
			}
			if (!string.IsNullOrEmpty(fontStyle))
			{
				spanBuilder.AppendFormat(attributeFormat, StyleAttribute.FontStyle, fontStyle);
			}
			if (!string.IsNullOrEmpty(foreColor))
			{
				spanBuilder.AppendFormat(attributeFormat, StyleAttribute.ForeColor, foreColor);
			}
			if (!string.IsNullOrEmpty(highlightColor))
			{
				spanBuilder.AppendFormat(attributeFormat, StyleAttribute.HighlightColor, highlightColor);
			}
			if (!string.IsNullOrEmpty(strikethrough))
			{
				spanBuilder.AppendFormat(attributeFormat, StyleAttribute.Strikethrough, strikethrough);
			}
			if (!string.IsNullOrEmpty(underlineDecoration))
			{
				spanBuilder.AppendFormat(attributeFormat, StyleAttribute.UnderlineDecoration, underlineDecoration);
			}
			if (!string.IsNullOrEmpty(styleName))
			{
				spanBuilder.AppendFormat(attributeFormat, Attribute.StyleName, styleName);
			}
		}

        public override string ToString()
        {
            // A placeholder writes only its id. Example: id 5 gives <t:Span TranslationSetID="5"
            // />. The format matches regexTranslationSetId, including the space before "/>".
            if (translationSetIdOnly)
            {
                return string.Format("{0}{1}=\"{2}\" {3}", spanStart, Attribute.TranslationSetID, translationSetId, spanEnd);
            }
            StringBuilder spanBuilder = new StringBuilder(spanStart);
			if (!string.IsNullOrEmpty(text))
			{
				// The stored text is already encoded and escaped, so it is written as it stands.
				spanBuilder.AppendFormat(attributeFormat, Attribute.Text, text);
			}
			else
			{
				spanBuilder.AppendFormat(attributeFormat, Attribute.Text, ' ');
			}
			if (tag != null)
            {
                var tagString = tag.ToString();
                if (!string.IsNullOrEmpty(tagString))
                {
                    // Encoded here so that its quotes cannot end the attribute early. The string
                    // constructor decodes it again.
                    spanBuilder.AppendFormat(attributeFormat, Attribute.Tag, HttpUtility.HtmlEncode(tagString));
                }
            }
            if (!HLTextOnly)
            {
                AppendStyle(spanBuilder);
			}
			else
			{
				// A highlight-only span borrows the shared highlight span's style in place of its
				// own.
				hlTextOnlySpan.AppendStyle(spanBuilder);
			}
			spanBuilder.Append(spanEnd);
			return spanBuilder.ToString();
		}


        public bool SpansEqual(SFSpan otherSpan, bool ignoreCommentIds = false)
        {
            // Texts are compared in decoded form. Markers must match exactly because
            // combineMarkers is false, and not-found status must agree.
            return otherSpan != null && TextEquals(otherSpan) && StyleEquals(otherSpan, false, ignoreCommentIds) && otherSpan.IsNotFound == IsNotFound;
        }

        public bool TextEquals(SFSpan otherSpan)
        {
            return otherSpan.Text == Text;
        }

        public bool StyleEquals(SFSpan nextSpan, bool combineMarkers = false, bool ignoreCommentIds = false)
        {
            // Mostly compares getters, so "" and null match for string attributes. foreColor is
            // compared raw, so an explicit "#FF000000" differs from an unset color. HasFontSize is
            // checked as well, because FontSize alone makes an unset size equal the standard.
            bool equals = nextSpan.StyleName == StyleName && nextSpan.BaselineAlignment == BaselineAlignment &&
                          nextSpan.FontFamily == FontFamily && nextSpan.FontSize == FontSize &&
						  nextSpan.HasFontSize == HasFontSize && nextSpan.FontStyle == FontStyle
                          && nextSpan.FontWeight == FontWeight && nextSpan.foreColor == foreColor && nextSpan.HighlightColor == HighlightColor
                          && nextSpan.Strikethrough == Strikethrough && nextSpan.UnderlineDecoration == UnderlineDecoration
                          && nextSpan.Spacing == Spacing && nextSpan.FootNoteId == FootNoteId
                          && nextSpan.XRefId == XRefId && nextSpan.HyperlinkUrl == HyperlinkUrl && (ignoreCommentIds || nextSpan.CommentIds.StringsEqual(CommentIds))
                          && nextSpan.PictureSetId == PictureSetId && nextSpan.PictureHeight == PictureHeight && nextSpan.PictureWidth == PictureWidth
                          && nextSpan.FieldCode == FieldCode && nextSpan.FieldValue == FieldValue && nextSpan.VariableName == VariableName
                          && nextSpan.ChildDocumentId == ChildDocumentId && nextSpan.ChildTree == ChildTree && nextSpan.ChildRefId == ChildRefId
                          && nextSpan.HLTextOnly == HLTextOnly
						  && nextSpan.Alternating == Alternating;
            if (equals)
            {
                // Without combining, the marker strings must be equal. With combining, different
                // markers can still count as equal, and then this method writes the shared result
                // into one or both spans.
                if (!combineMarkers)
                {
                    equals = nextSpan.MarkerIds == MarkerIds;
                }
                else if (MarkerIds != nextSpan.MarkerIds)
                {
                    MoveIdsContainer firstContainer = new MoveIdsContainer(MarkerIds);
                    MoveIdsContainer secondContainer = new MoveIdsContainer(nextSpan.MarkerIds);
                    // This span has only left-side ids and the next has none: the next span takes
                    // this span's markers.
                    if (firstContainer.IdsLeft.Count > 0 && firstContainer.IdsRight.Count == 0 
                        && secondContainer.AllIds.Count == 0)
                    {
                        equals = true;
                        nextSpan.MarkerIds = MarkerIds;
                    }
                    else if (firstContainer.AllIds.Count == 0 && secondContainer.IdsLeft.Count == 0 
                             && secondContainer.IdsRight.Count > 0)
                    {
                        equals = true;
                        MarkerIds = nextSpan.MarkerIds;
                    }
                    else if (firstContainer.IdsLeft.Count > 0 && firstContainer.IdsRight.Count == 0 
                             && secondContainer.IdsLeft.Count == 0 && secondContainer.IdsRight.Count > 0)
                    {
                        equals = true;
                        firstContainer.AddIds(secondContainer);
                        MarkerIds = firstContainer.ToString();
                        nextSpan.MarkerIds = MarkerIds;
                    }
                    else
                    {
                        equals = false;
                    }
                }
            }
            return equals;
        }

		public double GetFontSizeInPoints()
		{
			// Converts the raw stored pixel string, which may be null, through SimpleHelper.
			return SimpleHelper.PixelsToPoints(fontSize);
		}
		public void SetFontSizeInPoints(double? fontSizePoints)
		{
			// Null leaves the size as it was. Zero means the standard size. Any other value is
			// formatted as pixels by SimpleHelper.
			if (fontSizePoints.HasValue && fontSizePoints == 0)
			{
				fontSizePoints = SFConstants.standardFontSizeD;
			}
			if (fontSizePoints.HasValue)
			{
				fontSize = SimpleHelper.FormatPointsToPixels(fontSizePoints.Value);
			}
		}

		public void SetForeColorObject(System.Drawing.Color color)
		{
			// Color.Empty clears the color. Any other color, black included, is stored with an FF
			// alpha. Unlike the ForeColor setter, the standard color is not dropped.
			if (color != System.Drawing.Color.Empty)
			{
				foreColor = HexConverter(color);
			}
			else
			{
				foreColor = null;
			}
		}
		public void SetHighlightColorObject(System.Drawing.Color color)
		{
			// Same rule as the HighlightColor setter, applied to a Color in place of an OLE value.
			highlightColor = HexConverter(color);
			if (highlightColor == standardHighlightColor)
			{
				highlightColor = null;
			}
		}

        public void RemoveIds()
        {
			if (tag != null)
			{
				tag.RemoveIds();
			}
        }

        public void ConvertPlaceholderToNotFound()
        {
            // Turns a placeholder into the same shape the SFSpan(int) constructor builds: a tag
            // made from the id, and the text "not_found".
            if (translationSetIdOnly && translationSetId > 0)
            {
                translationSetIdOnly = false;
                tag = new SFSpanTag(translationSetId);
                translationSetId = 0;
                this.text = "not_found";
            }
        }
        public void ConvertNotFoundToPlaceholder()
        {
            // The reverse for a not-found span: the tag's NotFoundId becomes the placeholder id,
            // and the tag and text are dropped.
            if (IsNotFound)
            {
                translationSetId = tag.NotFoundId;
                translationSetIdOnly = true;
                tag = null;
                text = null;
            }
        }
	}
}
