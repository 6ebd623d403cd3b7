/*
 * Classifies database errors into a general case and size, duplicate and packet-limit cases.
 */
namespace SingleFeeder
{
    public enum SFDBExceptionType
    {
        GeneralException,
        RowSizeTooLarge,
        DuplicatePictureCRC,
        DuplicateEntries,
        MaxAllowedPacketExceeded
    }
}
