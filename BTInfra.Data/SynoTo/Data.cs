namespace SynoTo.Data
{
    /// <summary>
    /// The paging parameters under the namespace that part of the services import.
    /// </summary>
    public class PagingParams<T> : BTInfra.Data.PagingParams<T>
    {
    }

    /// <summary>
    /// The object states under the namespace that part of the repositories import; the values are
    /// those of BTInfra.Data.State, so they compare with the State of any object.
    /// </summary>
    public static class State
    {
        public const BTInfra.Data.State Added = BTInfra.Data.State.Added;
        public const BTInfra.Data.State Modified = BTInfra.Data.State.Modified;
        public const BTInfra.Data.State Deleted = BTInfra.Data.State.Deleted;
    }
}

namespace SynoTo.Data.Repositories
{
    /// <summary>
    /// The paging parameters under the namespace that the administration services import.
    /// </summary>
    public class PagingParams<T> : BTInfra.Data.PagingParams<T>
    {
    }
}
