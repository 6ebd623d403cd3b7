namespace SingleFeeder
{
    /// <summary>
    /// Describes an error found during translation.
    /// </summary>
    public class TranslationError
    {
        /// <summary>
        /// Name of the file the error belongs to.
        /// </summary>
        public string fileName;
        /// <summary>
        /// Description of the error.
        /// </summary>
        public string errorDescription;
        /// <summary>
        /// Index of the cell where the error occurred.
        /// </summary>
        public string cellIndex;
        /// <summary>
        /// Additional information.
        /// </summary>
        public string extraInfo;
    }
}
