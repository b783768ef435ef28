using System.Data;
using System.Data.Common;
using Npgsql;

namespace BTInfra.Data.Dapper
{
    /// <summary>
    /// One connection for one database, made by the ADO.NET provider named by providerName
    /// ("Npgsql" or any provider registered with DbProviderFactories, such as
    /// "System.Data.SqlClient"). Repositories that share a context share its connection while it
    /// is open, so a transaction begun on conn covers all of them. A closed connection may have
    /// been disposed by its last user (using (context.conn)), so conn then gives a new one to the
    /// same database, which its user may open and dispose in turn.
    /// </summary>
    public class DapperContext
    {
        private readonly string connstr;
        private IDbConnection connection;

        public DbProviderFactory dbFact { get; private set; }

        public IDbConnection conn
        {
            get
            {
                if (connection == null || connection.State == ConnectionState.Closed)
                {
                    connection = dbFact.CreateConnection();
                    connection.ConnectionString = connstr;
                }
                return connection;
            }
        }

        public DapperContext(string connstr) : this(connstr, "System.Data.SqlClient")
        {
        }

        public DapperContext(string connstr, string providerName)
        {
            dbFact = providerName == "Npgsql" ? NpgsqlFactory.Instance : DbProviderFactories.GetFactory(providerName);
            this.connstr = connstr;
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
