// Stands in for WPF's PresentationFramework under Mono: only the types named in the signatures of
// IHelperFunctions and of FGMessageBox, the bases of the Word add-in's controls and window and of
// the trees' items (empty), the font size converter that SFSpan keeps in a static field, and the message box that
// the translation code shows its messages in.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace Microsoft.Win32
{
    public class OpenFileDialog { }
    public class SaveFileDialog { }
}

namespace System.Windows
{
    /// <summary>The base of the Word add-in's window, so that its action lookup can list the assembly's types.</summary>
    public class Window { }

    public enum MessageBoxButton { OK = 0, OKCancel = 1, YesNoCancel = 3, YesNo = 4 }
    public enum MessageBoxImage { None = 0, Hand = 16, Question = 32, Exclamation = 48, Asterisk = 64 }
    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }
    public enum MessageBoxOptions { None = 0, DefaultDesktopOnly = 0x20000 }

    /// <summary>Nobody answers under Mono: the message goes to the console and the default result comes back.</summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, null, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxOptions.None);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
        {
            Console.WriteLine("MessageBox: {0} {1}", caption, messageBoxText);
            return defaultResult;
        }
    }

    /// <summary>Converts "12pt", "16px", "1in", "2.54cm" or a plain number (pixels) to pixels at 96 DPI.</summary>
    public class FontSizeConverter : System.ComponentModel.TypeConverter
    {
        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            string text = ((string)value).Trim().ToLowerInvariant();
            double factor = 1;
            foreach (var unit in new[] { Tuple.Create("pt", 96.0 / 72), Tuple.Create("px", 1.0), Tuple.Create("in", 96.0), Tuple.Create("cm", 96.0 / 2.54) })
            {
                if (text.EndsWith(unit.Item1))
                {
                    text = text.Substring(0, text.Length - 2);
                    factor = unit.Item2;
                }
            }
            return double.Parse(text, culture ?? System.Globalization.CultureInfo.InvariantCulture) * factor;
        }
    }
}

namespace System.Windows.Controls
{
    public class ItemsControl { }
    public class DataGrid : ItemsControl { }
    public class DataGridCell { }

    /// <summary>The base of the trees' items, so that DocumentNode, which keeps its item, loads.</summary>
    public class TreeViewItem : ItemsControl { }

    /// <summary>The base of the Word add-in's controls, so that its action lookup can list the assembly's types.</summary>
    public class UserControl { }
}
