// Stands in for WPF's PresentationCore under Mono: only the types named in the signatures of
// IConfigManager, IHelperFunctions and IDragAndDropHelper and of the classes that implement them
// (nothing of these runs), the font weights and styles whose names the Office converters read
// (FontWeights.Bold.ToString() gives "Bold"), and the colour that the Telerik stand-in's Span keeps;
// for StyleBuilder, which fills the Telerik stand-in's style properties from the DOCX and PPTX styles:
// the flow direction, the font family by name, and the converters of font weights, font styles and
// colours ("#AARRGGBB" or "#RRGGBB") from their text; the image source that the editor's tab keeps
// its icons as (so that the tab's container can be stored with its book).
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class DragEventArgs : EventArgs { }

    public struct FontWeight
    {
        private readonly string name;
        internal FontWeight(string name) { this.name = name; }
        public bool Equals(FontWeight other) { return name == other.name; }
        public override string ToString() { return name; }
    }

    public enum FlowDirection { LeftToRight, RightToLeft }

    public static class FontWeights
    {
        public static FontWeight Normal { get { return new FontWeight("Normal"); } }
        public static FontWeight Bold { get { return new FontWeight("Bold"); } }
    }

    public struct FontStyle
    {
        private readonly string name;
        internal FontStyle(string name) { this.name = name; }
        public bool Equals(FontStyle other) { return name == other.name; }
        public override string ToString() { return name; }
    }

    public static class FontStyles
    {
        public static FontStyle Normal { get { return new FontStyle("Normal"); } }
        public static FontStyle Italic { get { return new FontStyle("Italic"); } }
    }

    /// <summary>The names of FontWeights; another text is refused as WPF refuses it.</summary>
    public class FontWeightConverter : System.ComponentModel.TypeConverter
    {
        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            return FontStyleConverter.ByName(typeof(FontWeights), (string)value);
        }
    }

    /// <summary>The names of FontStyles; another text is refused as WPF refuses it.</summary>
    public class FontStyleConverter : System.ComponentModel.TypeConverter
    {
        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            return ByName(typeof(FontStyles), (string)value);
        }

        internal static object ByName(Type names, string name)
        {
            var property = names.GetProperty(name.Trim(), Reflection.BindingFlags.Public | Reflection.BindingFlags.Static | Reflection.BindingFlags.IgnoreCase);
            if (property == null)
            {
                throw new FormatException("Unknown " + names.Name + ": " + name);
            }
            return property.GetValue(null);
        }
    }
}

namespace System.Windows.Input
{
    public class MouseEventArgs : EventArgs { }
    public class MouseButtonEventArgs : MouseEventArgs { }
}

namespace System.Windows.Media
{
    public class FontFamily
    {
        public FontFamily() { }
        public FontFamily(string familyName) { Source = familyName; }
        public string Source { get; }
        public override bool Equals(object o) { return o is FontFamily && ((FontFamily)o).Source == Source; }
        public override int GetHashCode() { return (Source ?? string.Empty).GetHashCode(); }
        public override string ToString() { return Source; }
    }

    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { A = a, R = r, G = g, B = b }; }
        public bool Equals(Color color) { return A == color.A && R == color.R && G == color.G && B == color.B; }
        public override string ToString() { return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B); }
    }

    /// <summary>"#AARRGGBB" or "#RRGGBB"; another text is refused.</summary>
    public class ColorConverter : System.ComponentModel.TypeConverter
    {
        public static new object ConvertFromString(string value)
        {
            string text = value.Trim();
            if (!text.StartsWith("#") || (text.Length != 7 && text.Length != 9))
            {
                throw new FormatException("Unknown colour: " + value);
            }
            uint argb = Convert.ToUInt32(text.Substring(1), 16) | (text.Length == 7 ? 0xFF000000 : 0);
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }
    }
    public class Visual { }
    public class ImageSource { }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage { }
}
