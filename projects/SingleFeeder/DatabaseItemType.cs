// Stands in for the missing DB model enums DatabaseItemType, EditorType, BookSaveState and
// DatabaseConnectionParameter. BookSaveState is stored as int in tbl_document.save_state.
namespace SingleFeeder
{
    public enum DatabaseItemType
    {
        Unknow,
        Document,
        Category,
        Image,
        ImageForEditor,
        Story,
        MediaDatabase,
        Project,
        ProjectReview,
        Textart,
        Picture,
        // the document trees of the same names (ToDatabaseItemType), whose books a tree view lists
        Module,
        TextBlock
    }

    public enum EditorType
    {
        None,
        Text,
        Document,
        Word,
        MIF,
        IDML,
        SfMainApp
    }

    public enum BookSaveState
    {
        Saved = 0,
        MODIFIED = 1,
        // the book's translation units are saved: the exports and DocumentIsFullyTranslated ask for 2
        SegmentsSaved = 2,
        ChangeInSpans = 3,
        DocumentGenerated = 4,
        isInEditMode = 5,
        isReadOnly = 6
    }

    public enum DatabaseConnectionParameter
    {
        Server,
        Port,
        User,
        Password,
        Name
    }
}
