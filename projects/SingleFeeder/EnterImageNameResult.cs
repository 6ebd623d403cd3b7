namespace SingleFeeder
{
    /// <summary>
    /// How the EnterNameForNewImage dialog ended (its MyDialogResult).
    /// </summary>
    public enum EnterImageNameResult
    {
        /// <summary>The name was accepted.</summary>
        Ok,
        Cancelled,
        /// <summary>The image is already in the database; the existing one is used.</summary>
        ImageFound,
        /// <summary>The user chose another image from the database.</summary>
        AnotherImage,
        /// <summary>The image is too big for the database.</summary>
        ActionTooBig
    }
}
