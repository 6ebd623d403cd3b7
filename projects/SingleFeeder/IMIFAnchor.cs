/*
 * Anchored items take a parsed number and a position within their line.
 */
namespace SingleFeeder
{
    public interface IMIFAnchor
    {
        void SetValue(int value);

        void SetPosition(MIFAnchorPosition position);
    }

    public enum MIFAnchorPosition
    {
        LineStart,
        LineEnd
    };
}
