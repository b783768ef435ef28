using System.Data;
using System.Data.Common;
using System.Linq;

namespace SynoTo.Data.Dapper
{
    /// <summary>
    /// The context under the namespace that part of the repositories import. It converts to and
    /// from BTInfra.Data.Dapper.DapperContext both ways, and the converted context keeps the same
    /// connection, so repositories of either kind can share one connection and its transaction.
    /// </summary>
    public class DapperContext
    {
        public DbProviderFactory dbFact { get; private set; }
        public IDbConnection conn { get; private set; }

        public DapperContext(string connstr) : this(new BTInfra.Data.Dapper.DapperContext(connstr))
        {
        }

        public DapperContext(string connstr, string providerName) : this(new BTInfra.Data.Dapper.DapperContext(connstr, providerName))
        {
        }

        private DapperContext(BTInfra.Data.Dapper.DapperContext ctx)
        {
            dbFact = ctx.dbFact;
            conn = ctx.conn;
        }

        public static implicit operator DapperContext(BTInfra.Data.Dapper.DapperContext ctx)
        {
            return ctx == null ? null : new DapperContext(ctx);
        }

        public static implicit operator BTInfra.Data.Dapper.DapperContext(DapperContext ctx)
        {
            return ctx == null ? null : new BTInfra.Data.Dapper.DapperContext(ctx.dbFact, ctx.conn);
        }
    }

    /// <summary>
    /// The repository base under the namespace that part of the repositories import; its filtered
    /// reads name their parameter object "filters".
    /// </summary>
    public class DapperRepository<T> : BTInfra.Data.Dapper.DapperRepository<T> where T : class
    {
        public DapperRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public DapperRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public new IQueryable<T> GetData(object filters, string where, BTInfra.Data.PagingParams<string> pagingParams = null)
        {
            return base.GetData(filters, where, pagingParams);
        }

        // Declared here as well, so that a call with a where text and no paging (GetData(where, null))
        // keeps taking the text as the condition and is not bound to the overload above.
        public new IQueryable<T> GetData(string where, BTInfra.Data.PagingParams pagingParams)
        {
            return base.GetData(where, pagingParams);
        }

        public new int GetTotalCount(object filters, string where, BTInfra.Data.PagingParams<string> pagingParams = null)
        {
            return base.GetTotalCount(filters, where, pagingParams);
        }

        public new int GetTotalCount(string where, BTInfra.Data.PagingParams pagingParams)
        {
            return base.GetTotalCount(where, pagingParams);
        }
    }
}
