namespace SingleFeeder
{
  #region Using

  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Text.RegularExpressions;
  using System.Windows;
  using System.Windows.Media;

  using DocumentFormat.OpenXml;

  using Telerik.Windows.Documents.Model;
  using Telerik.Windows.Documents.Model.Styles;
  using Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders;


  #endregion

  public class OfficeStyleConverter
  {
    #region Fields

    /// <summary>
    /// Accepts only "#" followed by eight hex digits, such as "#FF336699"; \A and $ anchor the
    /// whole string.
    /// </summary>
    static Regex regexArgb = new Regex(@"\A#[0-9A-Fa-f]{8}$", RegexOptions.Compiled);
    /// <summary>
    /// Accepts six hex digits with no "#", such as "336699", the form AddAlphaColor expects.
    /// </summary>
    static Regex regexRgb = new Regex(@"\A[0-9A-Fa-f]{6}$", RegexOptions.Compiled);


    protected static IHelperFunctions helper = SF_Resolver.Resolve<IHelperFunctions>();

    private static System.Drawing.ColorConverter _colorConverter = new System.Drawing.ColorConverter();
    #endregion

    #region Properties

    /// <summary>
    /// Lazily recreates the converter if the field has been set to null.
    /// </summary>
    public static System.Drawing.ColorConverter ColorConverter
    {
      get
      {
        if (_colorConverter == null)
        {
          _colorConverter = new System.Drawing.ColorConverter();
        }

        return _colorConverter;
      }
    }

    protected static string FontSizeHalfPointStringToPx(double size)
    {
        // The size is in half points, so 24 becomes 12 points before conversion to pixels.
        return helper.FormatPointsToPixels(size * 0.5);
    }

    private static DecorationUIConverter _decorationConverter = new DecorationUIConverter(); 
    public static DecorationUIConverter DecorationConverter
    {
      get
      {
        if (_decorationConverter == null)
        {
          _decorationConverter = new DecorationUIConverter();
        }

        return _decorationConverter;
      }
    }

    #endregion

    #region Methods

    #region Common

    protected static string GetFontStyle(bool italic)
    {
      return italic ? FontStyles.Italic.ToString() : FontStyles.Normal.ToString();
    }

    protected static string GetFontWeight(bool bold)
    {
      return bold ? FontWeights.Bold.ToString() : FontWeights.Normal.ToString();
    }

    /// <summary>
    /// Gets a value indicating whether a given font style is italic.
    /// </summary>
    /// <param name="fontStyle">
    /// The font style.
    /// </param>
    /// <returns>
    /// True if <see cref="fontStyle"/> is italic; otherwise false.
    /// </returns>
    protected static bool GetFontStyleItalic(string fontStyle)
    {
      // The comparison is an exact string match with the WPF style name.
      return fontStyle == FontStyles.Italic.ToString();
    }

    /// <summary>
    /// Gets a value indicating whether a given font weight is bold.
    /// </summary>
    /// <param name="fontWeight">
    /// The font weight.
    /// </param>
    /// <returns>
    /// True if <see cref="fontWeight"/> is bold; otherwise false.
    /// </returns>
    protected static bool GetFontWeightBold(string fontWeight)
    {
      return FontWeights.Bold.ToString() == fontWeight;
    }

    /// <summary>
    /// Extracts the value without out of a Value object.
    /// If the value is null or HasValue is false, false is returned; otherwise true.
    /// For example, <see cref="Paragraph.Indentation.FirstLine"/>.
    /// </summary>
    public static bool TryGetValue<T>(OpenXmlSimpleValue<T> simpleValue, out T value) where T : struct
    {
      if (simpleValue != null && simpleValue.HasValue)
      {
        value = simpleValue.Value;
        return true;
      }

      value = default(T);
      return false;
    }

    public static bool TryGetValue<T>(EnumValue<T> enumValue, out T value) where T : struct
    {
      if (enumValue != null && enumValue.HasValue)
      {
        value = enumValue.Value;
        return true;
      }

      value = default(T);
      return false;
    }

    /// <summary>
    /// Only StringValue and HexBinaryValue are read; any other type yields null and false even when
    /// a value is set.
    /// </summary>
    public static bool TryGetValue<T>(T simpleType, out string value)
      where T : OpenXmlSimpleType
    {
      Type t = typeof(T);
      if ((simpleType != null) && simpleType.HasValue)
      {
        if (t == typeof(StringValue))
        {
          value = ((StringValue)Convert.ChangeType(simpleType, typeof(StringValue))).Value;
          return true;
        }

        if (t == typeof(HexBinaryValue))
        {
          value = ((HexBinaryValue)Convert.ChangeType(simpleType, typeof(HexBinaryValue))).Value;
          return true;
        }
      }

      value = null;
      return false;
    }

    protected static string AddAlphaColor(string rgb)
    {
      // Prefixes opaque alpha, so "336699" becomes "#FF336699".
      return "#FF" + rgb;
    }

    

    /// <summary>
    /// Tries the convert the color.
    /// </summary>
    /// <param name="color">Color to convert.</param>
    /// <returns><see cref="Color"/> or Transparent in case of error.</returns>
    public static System.Drawing.Color TryConvertColor(string color)
    {
      try
      {
        // Any conversion exception is caught; Color.Empty is returned for unknown names, not
        // Transparent.
        return (System.Drawing.Color)ColorConverter.ConvertFromInvariantString(color);
      }
      catch (Exception)
      {
        Console.WriteLine("Warning: Unkown color string '{0}'", color);

        return System.Drawing.Color.Empty;
      }
    }

    public static string SubstractAlphaColor(string argb)
    {
      if (IsValidARGB(argb))
      {
        // Drops "#" and the two alpha digits, so "#FF336699" becomes "336699".
        return argb.Substring(3);
      }

      // Callers must handle null for any string that is not "#" plus eight hex digits.
      return null; // Warning: Invalid color string
    }

    public static Boolean IsValidARGB(String color)
    {
      // A null argument makes IsMatch throw.
      return regexArgb.IsMatch(color);
    }

    public static Boolean IsValidRGB(String color)
    {
      return regexRgb.IsMatch(color);
    }

    #endregion

    #region Word 

    protected static Stylesheet CreateEmptyStylesheet()
    {
      return new Stylesheet
      {
        Styles = new List<StyleDefinition>(),
        Lists = new List<ListSerializationData>(),
        ListStyles = new List<ListStyle>()
      };
    }

    protected static void LinkStyleDefinitions(Stylesheet stylesheet)
    {
      // The styles need linking after they are added so definitions can resolve their references
      // to each other.
      StyleBuilder.LinkStyleDefinitions(stylesheet.Styles);
    }

    #endregion

    #endregion
  }
}
