namespace SingleFeeder
{
    /// <summary>
    /// A custom document property of the Word document, as the add-in reads it; Name is null when
    /// the document has no such property.
    /// </summary>
    public class WordDocumentProperty
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
