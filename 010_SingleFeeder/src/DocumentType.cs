// Stands in for the missing DB model enum DocumentType: the file types of a document and the
// statement filters of XamlValidator. Names of other code versions are aliases of one value.
namespace SingleFeeder
{
    public enum DocumentType
    {
        None = 0,
        MIF = 1,
        mif = MIF,
        Framemaker = MIF,
        FrameMaker = MIF,
        Module = MIF,
        MasterDocumentModule = MIF,
        DOCX = 2,
        Docx = DOCX,
        Image = DOCX,
        PPTX = 3,
        IDML = 4,
        Idml = IDML,
        XLIFF = 5,
        Xliff = XLIFF,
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
