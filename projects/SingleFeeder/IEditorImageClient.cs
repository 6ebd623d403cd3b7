/*
 * Lookups returning an inline image or metafile for a CRC string.
 */
namespace SingleFeeder
{
    public interface IEditorImageClient
    {
        SFImageInline GetUnknownDOCXImageByCrc(string crc);
        SFImageInline GetUnknownDOCXMetafileByCrc(string crc);
    }
}
