namespace SingleFeeder {
	using System;
	using System.Xml.Serialization;
	using System.Linq;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Web;
	

	/// <summary>
	/// Base class for all formatted text, like spans and paragraphs
	/// </summary>
	public class HtmlElement {
		/// <summary>
		/// The text to be output, some of which are also Field Codes with Field Values
		/// </summary>
		public string Text { get; protected set; }
		/// <summary>
		/// Character style for span
		/// </summary>
		public string ClassName { get; set; }
		/// <summary>
		/// Embedded calculated style from parent(s) for span
		/// </summary>
		public string Style { get; set; }
		public bool IsNotFound { get; set; }
	}

	/// <summary>
	/// Individual HTML item generated from a single ParagraphSearchResultPart
	/// </summary>
	public class SatelliteSpan : HtmlElement {
		/// <summary>
		/// Wrapped around Field Codes, with place holders {0} and {1} to fill with calculated text at generation
		/// </summary>
		const string FieldStartFormat = @"<!--[if supportFields]>
<span{0}>
<span style='mso-element:field-begin'></span>
<span style='mso-spacerun:yes'>" + "\u00A0" + @"</span>{1}
<span style='mso-element:field-separator'></span>
</span>
<![endif]-->";

		/// <summary>
		/// Wrapped after Field Codes, with place holder {0} which will be filled appropriately to your CSS
		/// </summary>
		const string FieldEndFormat = @"<!--[if supportFields]>
<span{0}>
<span style='mso-element:field-end'></span>
</span>
<![endif]-->";

		/// <summary>
		/// Added to field codes to create valid formatting codes
		/// </summary>
		const string mergeFormat = @"\* MERGEFORMAT";

		/// <summary>
		/// Values made only of word characters are treated as a \* format switch; anything else
		/// becomes a quoted \@ picture.
		/// </summary>
		static Regex regexWordOnly = new Regex(@"\A[\w]+\z", RegexOptions.Compiled);

		bool withoutTags;
		/// <summary>
		/// Plain text is the default; markup is produced only when withoutTags is false.
		/// </summary>
		public SatelliteSpan(string text, bool withoutTags = true) {
			Text = text;
			this.withoutTags = withoutTags;
		}

		#region Properties Field Code and Field Value

		/// <summary>
		/// The Field Code, like TIME
		/// </summary>
		public string FieldCode { get; set; }
		/// <summary>
		/// The format value applied to the Field Code
		/// </summary>
		public string FieldValue { get; set; }

		#endregion

		#region ToString() - Generates the final HTML

		/// <summary>
		/// Bulk of the action is in here, with a call to HttpUtility.HtmlEncode() for each block of text
		/// </summary>
		public override string ToString() {
			string _markupStyle;
			bool isField = FieldCode != null;
			// Text is overwritten with the current time on every call. An invalid format keeps the
			// previous Text and only writes a warning.
			if (isField && FieldCode == "TIME")
				try {
					Text = DateTime.Now.ToString(FieldValue);
				}
				catch (FormatException) {
					Console.WriteLine("Warning: invalid {0} Format: {1}", FieldCode, FieldValue);
				}

			// Plain output skips HTML encoding and field markup.
			if (withoutTags) {
				return ReplaceHardReturn(Text);
			}
			_markupStyle = string.IsNullOrEmpty(Style) ? string.Empty : string.Format(" style='{0}'", Style);

			var sb = new StringBuilder();

			// The begin, result text and end spans must stay in this order. Word shows the middle
			// span as the field's result; other browsers skip the conditional comments and see
			// only that span.
			if (isField) {
				// The field instruction is HTML-encoded, so quotes around a picture become &quot;.
				sb.AppendFormat(FieldStartFormat, _markupStyle, HttpUtility.HtmlEncode(FormatField()));
			}

			// Text
			sb.Append("<span");
			if (!string.IsNullOrEmpty(ClassName)) {
				sb.AppendFormat(" class=\"{0}\"", ClassName);
			}
			sb.Append(_markupStyle);
			sb.AppendFormat(">{0}</span>", HtmlEncodeText());

			if (isField) {
				sb.AppendFormat(FieldEndFormat, _markupStyle);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Converts "¬" hard return markers into line breaks
		/// </summary>
		public static string ReplaceHardReturn(String text) {
			if (string.IsNullOrEmpty(text))
				return string.Empty;
			return text.Replace("¬", "\r\n");
		}

		/// <summary>
		/// Converts Text value via HttpUtility HTML encoding, for inclusion
		/// </summary>
		private string HtmlEncodeText() {
			if (string.IsNullOrEmpty(Text))
				return string.Empty;
			// Each line is encoded separately so that the inserted <br/> tags stay unencoded.
			var lines = Text.Split("¬".GetArray(), StringSplitOptions.None);
			return string.Join("<br/>", lines.Select(line => HttpUtility.HtmlEncode(line)).ToArray());
		}

		/// <summary>
		/// Converts FieldCode and FieldValue into correct formatting technique for inserting
		/// </summary>
		private string FormatField() {
			// E.g. TIME with no value gives "TIME \* MERGEFORMAT"; "Upper" gives "TIME \* Upper \*
			// MERGEFORMAT"; "HH:mm" gives "TIME \@ "HH:mm" \* MERGEFORMAT".
			if (string.IsNullOrEmpty(FieldValue))
				return string.Join(" ", FieldCode, mergeFormat);
			if (regexWordOnly.IsMatch(FieldValue))
				return string.Join(" ", FieldCode, @"\*", FieldValue, mergeFormat);

			return string.Join(" ", FieldCode, @"\@", string.Format("\"{0}\"", FieldValue), mergeFormat);
		}

		#endregion
	}
}
