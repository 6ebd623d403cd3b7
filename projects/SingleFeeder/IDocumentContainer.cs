// Stands in for the missing IDocumentContainer: the interface that the document containers
// (DOCXContainer, MIFContainerBase) implement.
namespace SingleFeeder
{
    /// <summary>
    /// A document read into memory for import or export; both containers give the id of the
    /// stored document it updates (0 for a new one).
    /// </summary>
    public interface IDocumentContainer
    {
        int GetExistingDocumentId();
    }
}
