// Stands in for WPF's PresentationFramework under Mono: only the types named in the signatures of
// IHelperFunctions and of FGMessageBox, the bases of the Word add-in's controls and window
// (empty), and the font size converter that SFSpan keeps in a static field.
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

    /// <summary>The base of the Word add-in's controls, so that its action lookup can list the assembly's types.</summary>
    public class UserControl { }
}

namespace System.Windows
{
    public enum MessageBoxButton { }
    public enum MessageBoxImage { }
    public enum MessageBoxResult { }
}
