/*
 * Lists three office document kinds: DOCX, PPTX and Sheet.
 */
namespace SingleFeeder
{
    public enum OfficeDocumentType
    {
        DOCX,
        PPTX,
        Sheet
    }
}
