namespace SingleFeederWordAddIn
{
    /// <summary>
    /// The table of contents of the active document. The save actions keep one; none of them
    /// calls on it yet.
    /// </summary>
    internal class TOCHelper
    {
    }
}
