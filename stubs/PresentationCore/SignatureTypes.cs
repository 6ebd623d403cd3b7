// Stands in for WPF's PresentationCore under Mono: only the types named in the signatures of
// IConfigManager, IHelperFunctions and IDragAndDropHelper and of the classes that implement them,
// and the colour that the Telerik stand-in's Span keeps; nothing here runs.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class DragEventArgs : EventArgs { }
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
