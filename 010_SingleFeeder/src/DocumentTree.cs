// Stands in for the missing DB model enums of the document trees (DocumentTree, DocumentTreeType,
// CategoryTree). The values are those stored in tbl_document.tree and tbl_category.tree
// (1 = documents, "doc.tree = 1", 3 = pictures in tbl_category); names of other code versions
// are aliases of one value.
namespace SingleFeeder
{
    public enum DocumentTree
    {
        /// <summary>No child document (a span without module).</summary>
        FrontMatter = 0,
        Document = 1,
        DocumentTree = Document,
        MainTree = Document,
        Book = Document,
        BookTree = Document,
        Documents = Document,
        DOCX = Document,
        Docx = Document,
        Translatable = Document,
        Translation_Db = Document,
        ChildDocument = Document,
        Module = 2,
        MODULE = Module,
        Module_Db = Module,
        ModuleTree = Module,
        Modules = Module,
        ChildTree = Module,
        DOCXModule = Module,
        Article = Module,
        Base = Module,
        Backmatter = Module,
        Text = 4,
        TEXT = Text,
        Textblock = Text,
        TextBlock = Text,
        Satellite = 5,
        OnlySF = 6,
        WholeDocuments = 7,
        SF_TellingTheWorld = 8
    }

    public enum DocumentTreeType
    {
        DocModule = DocumentTree.Module
    }

    public enum CategoryTree
    {
        Documents = 1,
        Pictures = 3
    }
}
