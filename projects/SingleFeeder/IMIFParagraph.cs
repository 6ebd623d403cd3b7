/*
 * Paragraph contract covering a unique id, unchanged and existing flags, content, comparison and
 * module-range membership.
 */
namespace SingleFeeder
{
    public interface IMIFParagraph
    {
        int GetUnique();

        bool GetIsUnchanged();
        void SetIsUnchanged(bool value, bool updateAllPictures);
        bool GetIsExisting();
        void SetIsExisting(bool value);
        bool GetHasContent();

        bool CheckIfUnchanged(IMIFParagraph paraB);
        void SetIsInModuleRange(bool value);
        bool GetIsInModuleRange();
    }
}
