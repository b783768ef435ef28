using System.Data;
using Binarytree.Data.Enums;

namespace Binarytree.Data.Configuration
{
    /// <summary>
    /// The connection an executor runs its commands on, and the dialect to speak on it.
    /// </summary>
    public interface IConnectionInfo
    {
        string ConnectionString { get; set; }
        IDbConnection Connection { get; set; }
        dbType DatabaseType { get; set; }
        int TimeOut { get; set; }
        bool QueryCaching { get; set; }
    }

    public class ConnectionInfo : IConnectionInfo
    {
        public ConnectionInfo(string connectionString, IDbConnection connection, dbType databaseType, int timeOut, bool queryCaching)
        {
            ConnectionString = connectionString;
            Connection = connection;
            DatabaseType = databaseType;
            TimeOut = timeOut;
            QueryCaching = queryCaching;
        }

        public string ConnectionString { get; set; }
        public IDbConnection Connection { get; set; }
        public dbType DatabaseType { get; set; }
        /// <summary>Command timeout in seconds.</summary>
        public int TimeOut { get; set; }
        /// <summary>Whether an executor keeps the prepared form of repeated commands.</summary>
        public bool QueryCaching { get; set; }
    }
}
