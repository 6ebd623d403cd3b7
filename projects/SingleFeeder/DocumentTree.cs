// Stands in for the missing DB model enums of the document trees (DocumentTree, DocumentTreeType,
// CategoryTree). The values are those stored in tbl_document.tree and tbl_category.tree
// (1 = documents, "doc.tree = 1", 3 = pictures in tbl_category); one name per value, since
// the names are resource keys (ResourceExtensions).
namespace SingleFeeder
{
    public enum DocumentTree
    {
        /// <summary>No child document (a span without module).</summary>
        FrontMatter = 0,
        Document = 1,
        Module = 2,
        TextBlock = 4,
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
