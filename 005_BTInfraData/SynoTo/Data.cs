namespace SynoTo.Data
{
    /// <summary>
    /// The paging parameters under the namespace that part of the services import.
    /// </summary>
    public class PagingParams<T> : BTInfra.Data.PagingParams<T>
    {
    }
}
