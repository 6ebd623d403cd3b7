/*
 * Identifies an action: WordActionAttribute tags action classes with one, and ActionSelector keys
 * its constructor map by it, so a value used twice makes Dictionary.Add throw.
 */
namespace SingleFeeder
{
    public enum WordAction
    {
        InsertDOCXModule,
        InsertDOCXTextBlock,
        InsertDOCXDocument,
        SaveSentences,
        OpenDOCXDocument,
        OpenDOCXModule,
        OpenDOCXTextBlock,
        InsertDataBaseImage,
        InsertFileSystemImage,
        SaveCorrections,
        InsertVariable,
        Settings,
        Create,
        CreateSaved,
        InsertVariableFromDb,
        InsertVariableToDb
    }
}
