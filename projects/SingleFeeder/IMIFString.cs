namespace SingleFeeder
{
    /// <summary>
    /// One item stored on a paragraph line for the import: a string (MIFString) or the module of
    /// a text inset (MIFModuleWrapper).
    /// </summary>
    public interface IMIFString
    {
    }
}
