// Stands in for the missing DB model enums DocumentDetails and ChildDocumentDetails. GetNode reads
// each column by the enum name, so each name is the column name (or alias) of the document query.
namespace SingleFeeder
{
    public enum DocumentDetails
    {
        id_document,
        name,
        category_id,
        id_framemaker_document,
        id_docx_document,
        id_pptx_document,
        id_idml_document,
        id_xliff_document,
        pic_count
    }

    public enum ChildDocumentDetails
    {
        ChildDocumentId,
        Name,
        Xml
    }
}
