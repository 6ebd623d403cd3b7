namespace SingleFeeder
{
    /// <summary>
    /// Base of the image manager (SFImageManager) that the document containers hand to their
    /// picture converters; the database comes from the derived class.
    /// </summary>
    public abstract class SFImageManagerBase
    {
        protected abstract IDatabaseCommands GetDbManager();
    }
}
