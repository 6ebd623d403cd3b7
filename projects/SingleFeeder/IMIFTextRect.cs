namespace SingleFeeder
{
    /// <summary>
    /// Something on a page that holds text for the import: a text rect, or a picture (import
    /// object) that stands in the text flow.
    /// </summary>
    public interface IMIFTextRect
    {
    }
}
