// Stands in for the missing DB model enums DocumentDetails and ChildDocumentDetails. GetNode reads
// each column by the enum name, so the first name of a value is the column name (or alias) of the
// document query; the other names are aliases of it.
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
        pic_count,
        id = id_document,
        DocumentId = id_document,
        DocumentName = name,
        category = category_id,
        DocumentCategoryId = category_id,
        frameMaker = id_framemaker_document,
        FramemakerDocument = id_framemaker_document,
        docx = id_docx_document,
        DOCXDocument = id_docx_document,
        pptx = id_pptx_document,
        PPTXDocument = id_pptx_document,
        idml = id_idml_document,
        IDMLDocument = id_idml_document,
        xliff = id_xliff_document,
        XLIFFDocument = id_xliff_document,
        numberOfPictures = pic_count,
        PictureCount = pic_count
    }

    public enum ChildDocumentDetails
    {
        ChildDocumentId,
        Name,
        Xml
    }
}
