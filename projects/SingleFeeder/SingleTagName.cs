/*
 * Declares twelve named values, spacing through filename, numbered from zero in declaration order.
 */
namespace SingleFeeder
{
    public enum SingleTagName
    {
        spacing,
        footNote,
        markerIds,
        image,
        page,
        time,
        numPages,
        xRef,
        date,
        symbol,
        numbering,
        filename
    }
}
