/*
 * Holds the stylesheet id read from, or written into, tag paragraph text. The first construction
 * fills a shared regex table. The string constructor reads the id from text such as
 * "stylesheetid:42 ", ToString writes it back in the same form, and Equals compares only the id.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SingleFeeder {
  /// <summary>
  /// Tag information from tag paragraphs like
  /// "TagInfo categoryid:101674;tagno:14016;left:-(--);right:-(--);facing:1; ProjInvisible@@" ({@@} is SF_Flat.SFDocument.ParagraphSplitted postfix) or
  /// "TagInfo stylesheetid:{0} ProjInvisible@@"
  /// </summary>
  internal class SFDocumentTag {
    /// <summary>
    /// The pattern needs a space after the digits, so "stylesheetid:42" at the very end of the text
    /// does not match.
    /// </summary>
    private static string regexFormatIds = @"{0}:(\d+) ";
    private static string appendFormat = "{0}:{1} ";

    private enum Attribute {
      StylesheetId
    }

    /// <summary>
    /// Shared by all instances and filled by the first constructor call, with one regex for each
    /// Attribute value.
    /// </summary>
    private static Dictionary<Enum, Regex> dictAttributeRegex = new Dictionary<Enum, Regex>();

    public int StylesheetId {
      get { return _stylesheetId; }
    } int _stylesheetId = -1;
    private static string _regexAttrFormat = String.Format(regexFormatIds, Attribute.StylesheetId);

    // avoid unused ctors
    private SFDocumentTag() {
      if( dictAttributeRegex.Count == 0 ) {
        foreach( Attribute attr in Enum.GetValues(typeof(Attribute)) ) {
          dictAttributeRegex.Add(attr, new Regex(String.Format(regexFormatIds, attr), RegexOptions.Compiled | RegexOptions.IgnoreCase));
        }
      }
    }

    public SFDocumentTag(int stylesheetId)
      : this() {
      this._stylesheetId = stylesheetId;
    }

    //"TagInfo categoryid:101674;tagno:14016;left:-(--);right:-(--);facing:1; ProjInvisible@@"
    public SFDocumentTag(string tag)
      : this() {
      if( tag != null ) {
        if( dictAttributeRegex[Attribute.StylesheetId].IsMatch(tag) ) {
          // Text with no match keeps -1. Digits outside the Int32 range fail TryParse, which sets
          // the id to 0.
          Int32.TryParse(dictAttributeRegex[Attribute.StylesheetId].Match(tag).Groups[1].Value, out _stylesheetId);
        }
      }
    }

    public override string ToString() {
      System.Text.StringBuilder sb = new System.Text.StringBuilder(string.Empty);

      // An id of 0 or less, including the -1 default, gives an empty string.
      if( _stylesheetId > 0 ) {
        sb.AppendFormat(appendFormat, Attribute.StylesheetId, _stylesheetId);
      }
      return sb.ToString();
    }

    public override bool Equals(Object obj) {
      var other = obj as SFDocumentTag;
      if( other == null ) {
        return false;
      }

      return this._stylesheetId == other._stylesheetId;
    }
  }
}
