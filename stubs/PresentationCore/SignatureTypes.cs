// Stands in for WPF's PresentationCore under Mono: only the types named in the signatures of
// IConfigManager, IHelperFunctions and IDragAndDropHelper and of the classes that implement them
// (nothing of these runs), the font weights and styles whose names the Office converters read
// (FontWeights.Bold.ToString() gives "Bold"), and the colour that the Telerik stand-in's Span keeps.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class DragEventArgs : EventArgs { }

    public struct FontWeight
    {
        private readonly string name;
        internal FontWeight(string name) { this.name = name; }
        public override string ToString() { return name; }
    }

    public static class FontWeights
    {
        public static FontWeight Normal { get { return new FontWeight("Normal"); } }
        public static FontWeight Bold { get { return new FontWeight("Bold"); } }
    }

    public struct FontStyle
    {
        private readonly string name;
        internal FontStyle(string name) { this.name = name; }
        public override string ToString() { return name; }
    }

    public static class FontStyles
    {
        public static FontStyle Normal { get { return new FontStyle("Normal"); } }
        public static FontStyle Italic { get { return new FontStyle("Italic"); } }
    }
}

namespace System.Windows.Input
{
    public class MouseEventArgs : EventArgs { }
    public class MouseButtonEventArgs : MouseEventArgs { }
}

namespace System.Windows.Media
{
    public class FontFamily { }
    public struct Color { }
    public class Visual { }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage { }
}
