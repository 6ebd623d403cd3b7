namespace SingleFeeder
{
    /// <summary>
    /// A node of the category tree (category, document or picture) as IMain receives it.
    /// </summary>
    public interface IDatabaseNode
    {
        int GetId();
    }
}
