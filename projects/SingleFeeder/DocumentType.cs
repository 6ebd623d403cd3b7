// Stands in for the missing DB model enum DocumentType: the file types of a document and the
// statement filters of XamlValidator. One name per value (the names are file extensions and resource keys).
namespace SingleFeeder
{
    public enum DocumentType
    {
        None = 0,
        MIF = 1,
        DOCX = 2,
        PPTX = 3,
        IDML = 4,
        XLIFF = 5,
        All = 10,
        BookDocument,
        Layout,
        Glossary,
        Toc,
        Issue,
        Author,
        Custom,
        Resource
    }
}
