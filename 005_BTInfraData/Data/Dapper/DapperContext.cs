using System.Data;
using System.Data.Common;
using Npgsql;

namespace BTInfra.Data.Dapper
{
    /// <summary>
    /// One connection for one database, made by the ADO.NET provider named by providerName
    /// ("Npgsql" or any provider registered with DbProviderFactories, such as
    /// "System.Data.SqlClient"). Repositories that share a context share its connection, so a
    /// transaction begun on conn covers all of them.
    /// </summary>
    public class DapperContext
    {
        public DbProviderFactory dbFact { get; private set; }
        public IDbConnection conn { get; private set; }

        public DapperContext(string connstr) : this(connstr, "System.Data.SqlClient")
        {
        }

        public DapperContext(string connstr, string providerName)
        {
            dbFact = providerName == "Npgsql" ? NpgsqlFactory.Instance : DbProviderFactories.GetFactory(providerName);
            conn = dbFact.CreateConnection();
            conn.ConnectionString = connstr;
        }

        /// <summary>
        /// Another context on the same connection.
        /// </summary>
        internal DapperContext(DbProviderFactory dbFact, IDbConnection conn)
        {
            this.dbFact = dbFact;
            this.conn = conn;
        }

        /// <summary>
        /// Opens the connection if it is not open; it then stays open until the caller closes it.
        /// </summary>
        public void EnsureOpenConnection()
        {
            if (conn.State != ConnectionState.Open)
                conn.Open();
        }
    }
}
