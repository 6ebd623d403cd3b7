/*
 * A text flow exposes its paragraphs and whether it is empty.
 */
namespace SingleFeeder
{
    public interface IMIFTextFlow
    {
        bool GetIsEmpty();

        IMIFParagraph[] GetParagraphs();
    }
}
