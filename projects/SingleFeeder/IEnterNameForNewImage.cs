namespace SingleFeeder
{
    /// <summary>
    /// The dialog that names new images (EnterNameForNewImage), as the document containers keep
    /// it.
    /// </summary>
    public interface IEnterNameForNewImage
    {
        bool GetIsDummy();
        void ReleaseAndClose();
    }
}
