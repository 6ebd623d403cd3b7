/*
 * Copies the settings of a Telerik list level style into plain strings plus a span-properties
 * copy, and turns the strings back into a dictionary keyed by ListLevelStyleAttribute. The
 * constructor reads every setting once. Each property simply gets or sets its field, and Style
 * rebuilds the dictionary on every read from whatever the fields then hold.
 */
using System.Windows.Ink;
using System.Windows.Media;
using Telerik.Windows.Documents.Model;
namespace SingleFeeder
{
	public class SFListLevelStyle
	{
		private SFSpanProperties SpanProperties_ = null;
		private string FontFamily_ = null;
		private string FontWeight_ = null;
		private string ForeColor_ = null;
		private string HangingIndent_ = null;
		private string Indent_ = null;
		private string LevelText_ = null;
		private string NumberingFormat_ = null;
		private string StartingIndex_ = null;
		private string StyleName_ = null;
		/// <summary>
		/// Not set by the constructor, so it stays 0 until assigned.
		/// </summary>
		public int DatabaseId { get; set; }
		public SFSpanProperties SpanProperties
		{
			get
			{
				return SpanProperties_;
			}
			set
			{
				SpanProperties_ = value;
			}
		}
		public string FontFamily
		{
			get
			{
				return FontFamily_;
			}
			set
			{
				FontFamily_ = value;
			}
		}
		public string FontWeight
		{
			get
			{
				return FontWeight_;
			}
			set
			{
				FontWeight_ = value;
			}
		}
		public string ForeColor
		{
			get
			{
				return ForeColor_;
			}
			set
			{
				ForeColor_ = value;
			}
		}
		public string HangingIndent
		{
			get
			{
				return HangingIndent_;
			}
			set
			{
				HangingIndent_ = value;
			}
		}
		public string Indent
		{
			get
			{
				return Indent_;
			}
			set
			{
				Indent_ = value;
			}
		}
		public string LevelText
		{
			get
			{
				return LevelText_;
			}
			set
			{
				LevelText_ = value;
			}
		}
		public string NumberingFormat
		{
			get
			{
				return NumberingFormat_;
			}
			set
			{
				NumberingFormat_ = value;
			}
		}
		public string StartingIndex
		{
			get
			{
				return StartingIndex_;
			}
			set
			{
				StartingIndex_ = value;
			}
		}
		public string StyleName
		{
			get
			{
				return StyleName_;
			}
			set
			{
				StyleName_ = value;
			}
		}
		/// <summary>
		/// Builds a new dictionary on each read that holds only the fields that are neither null
		/// nor empty; SpanProperties and DatabaseId are never included. The constructor always
		/// assigns FontWeight, ForeColor, HangingIndent, Indent, NumberingFormat and StartingIndex
		/// from ToString, so those entries are normally present unless a setter has cleared them.
		/// </summary>
		public System.Collections.Generic.Dictionary<ListLevelStyleAttribute, object> Style
		{
			get
			{
				System.Collections.Generic.Dictionary<ListLevelStyleAttribute, object> dictionary = new System.Collections.Generic.Dictionary<ListLevelStyleAttribute, object>();
				if (!string.IsNullOrEmpty(FontFamily_))
				{
					dictionary.Add(ListLevelStyleAttribute.FontFamily, FontFamily);
				}
				if (!string.IsNullOrEmpty(FontWeight_))
				{
					dictionary.Add(ListLevelStyleAttribute.FontWeight, FontWeight);
				}
				if (!string.IsNullOrEmpty(ForeColor_))
				{
					dictionary.Add(ListLevelStyleAttribute.ForeColor, ForeColor);
				}
				if (!string.IsNullOrEmpty(HangingIndent_))
				{
					dictionary.Add(ListLevelStyleAttribute.HangingIndent, HangingIndent);
				}
				if (!string.IsNullOrEmpty(Indent_))
				{
					dictionary.Add(ListLevelStyleAttribute.Indent, Indent);
				}
				if (!string.IsNullOrEmpty(LevelText_))
				{
					dictionary.Add(ListLevelStyleAttribute.LevelText, LevelText);
				}
				if (!string.IsNullOrEmpty(NumberingFormat_))
				{
					dictionary.Add(ListLevelStyleAttribute.NumberingFormat, NumberingFormat);
				}
				if (!string.IsNullOrEmpty(StartingIndex_))
				{
					dictionary.Add(ListLevelStyleAttribute.StartingIndex, StartingIndex);
				}
				if (!string.IsNullOrEmpty(StyleName_))
				{
					dictionary.Add(ListLevelStyleAttribute.StyleName, StyleName);
				}
				return dictionary;
			}
		}

		/// <summary>
		/// FontFamily, LevelText and StyleName stay null when the source has none, so Style omits
		/// them; the span properties are copied only when the source has a span style.
		/// </summary>
		public SFListLevelStyle(ListLevelStyle lvs)
		{
			if (lvs.SpanStyle != null) SpanProperties_ = new SFSpanProperties(lvs.SpanProperties);
			if (lvs.FontFamily != null) FontFamily_ = lvs.FontFamily.ToString();
			FontWeight_ = lvs.FontWeight.ToString();
			ForeColor_ = lvs.ForeColor.ToString();
			// Indents are formatted with the invariant culture, so a fractional value always uses
			// a period as its decimal separator, whatever the current culture.
			HangingIndent_ = lvs.HangingIndent.ToString(System.Globalization.CultureInfo.InvariantCulture);
			Indent_ = lvs.Indent.ToString(System.Globalization.CultureInfo.InvariantCulture);
			if (!string.IsNullOrEmpty(lvs.LevelText)) LevelText_ = lvs.LevelText;
			NumberingFormat_ = lvs.NumberingFormat.ToString();
			StartingIndex_ = lvs.StartingIndex.ToString();
			if (!string.IsNullOrEmpty(lvs.StyleName)) StyleName_ = lvs.StyleName;
		}
	}
}
