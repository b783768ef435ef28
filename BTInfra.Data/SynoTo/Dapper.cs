using System.Data;
using System.Data.Common;
using System.Linq;

namespace SynoTo.Data.Dapper
{
    /// <summary>
    /// The context under the namespace that part of the repositories import. It converts to and
    /// from BTInfra.Data.Dapper.DapperContext both ways, and the converted context is the same
    /// context, so repositories of either kind can share one connection and its transaction.
    /// </summary>
    public class DapperContext
    {
        private readonly BTInfra.Data.Dapper.DapperContext ctx;

        public DbProviderFactory dbFact { get { return ctx.dbFact; } }
        public IDbConnection conn { get { return ctx.conn; } }

        public DapperContext(string connstr) : this(new BTInfra.Data.Dapper.DapperContext(connstr))
        {
        }

        public DapperContext(string connstr, string providerName) : this(new BTInfra.Data.Dapper.DapperContext(connstr, providerName))
        {
        }

        private DapperContext(BTInfra.Data.Dapper.DapperContext ctx)
        {
            this.ctx = ctx;
        }

        public static implicit operator DapperContext(BTInfra.Data.Dapper.DapperContext ctx)
        {
            return ctx == null ? null : new DapperContext(ctx);
        }

        public static implicit operator BTInfra.Data.Dapper.DapperContext(DapperContext ctx)
        {
            return ctx == null ? null : ctx.ctx;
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

        /// <summary>
        /// The where-text reads of the base, so that a call such as GetData("title = 'x'", null)
        /// is not taken by the filters form below as its filters object.
        /// </summary>
        public new IQueryable<T> GetData(string where, BTInfra.Data.PagingParams pagingParams)
        {
            return base.GetData(where, pagingParams);
        }

        public new int GetTotalCount(string where, BTInfra.Data.PagingParams pagingParams)
        {
            return base.GetTotalCount(where, pagingParams);
        }

        public new IQueryable<T> GetData(object filters, string where, BTInfra.Data.PagingParams<string> pagingParams = null)
        {
            return base.GetData(filters, where, pagingParams);
        }

        public new int GetTotalCount(object filters, string where, BTInfra.Data.PagingParams<string> pagingParams = null)
        {
            return base.GetTotalCount(filters, where, pagingParams);
        }
    }
}
