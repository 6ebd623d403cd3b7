/*
 * Add-in error codes; None is the zero and default value.
 */
namespace SingleFeeder
{
    public enum SFWordAddinError
    {
        None,
        OpenDOCXCannotAccessFile
    }
}
