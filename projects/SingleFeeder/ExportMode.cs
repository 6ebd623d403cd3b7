using System;

namespace SingleFeeder
{
    /// <summary>
    /// How a MIF document is exported: from the program, for the add-in, or for an import through
    /// the add-in (which is an add-in export too).
    /// </summary>
    [Flags]
    public enum ExportMode
    {
        Normal = 0,
        AddIn = 0x01,
        AddInImport = 0x02 | AddIn
    }
}
