// Stands in for WPF's PresentationFramework under Mono: only the types named in the signatures of
// IHelperFunctions; nothing here runs.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace Microsoft.Win32
{
    public class OpenFileDialog { }
    public class SaveFileDialog { }
}

namespace System.Windows.Controls
{
    public class ItemsControl { }
    public class DataGrid : ItemsControl { }
    public class DataGridCell { }
}
