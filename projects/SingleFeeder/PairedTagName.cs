/*
 * Declares three named values, style, sup and url, numbered zero to two.
 */
namespace SingleFeeder
{
    public enum PairedTagName
    {
        style,
        sup,
        url
    }
}
