namespace BTInfra.Data
{
    /// <summary>
    /// What a caller has done to an object since it was read. The older names (New, NEW, Updated,
    /// UPDATED, Removed) stand for the same values as Added, Modified and Deleted.
    /// </summary>
    public enum State
    {
        Unchanged = 0,
        Added = 1,
        Modified = 2,
        Deleted = 3,
        New = Added,
        NEW = Added,
        Updated = Modified,
        UPDATED = Modified,
        Removed = Deleted
    }

    /// <summary>
    /// An object that carries its own State, so that a save can tell inserts, updates and
    /// deletes apart.
    /// </summary>
    public interface IObjectWithState
    {
        State State { get; set; }
    }
}
