/*
 * Builds database connection settings from named entries in the application configuration file:
 * PostgreSQL settings for the PgSqlServices, FilesDb and MobileDb entries, SQL Server settings for
 * MSSQLServices, and a bare PostgreSQL connection for MobileDb. Every call reads the configuration
 * again and returns a new, unopened connection, so the caller owns its lifetime and disposal.
 */
using Binarytree.Data.Configuration;
using Binarytree.Data.Enums;
using Npgsql;
using System.Configuration;
using System.Data.SqlClient;

namespace SELMELIN.Data.Data_Helpers
{
    public static class ConnectionHelpers
    {
        public static ConnectionInfo GetConnectionInfo()
        {
            // The constructor gets SQLServer and null values, but the assignments below set PGSQL
            // plus the string and connection, so the result describes PostgreSQL.
            ConnectionInfo connectioninfo = new ConnectionInfo(null, null, dbType.SQLServer, 3600, false);
            // A missing entry makes the indexer return null, and ToString then throws a
            // NullReferenceException, so bad configuration fails here.
            connectioninfo.ConnectionString = ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString();
            connectioninfo.Connection = new NpgsqlConnection(connectioninfo.ConnectionString);
            connectioninfo.DatabaseType = dbType.PGSQL;
            connectioninfo.QueryCaching = false;
            connectioninfo.TimeOut = 3600;

            return connectioninfo;
        }
        
        public static ConnectionInfo GetFilesConnectionInfo()
        {
            ConnectionInfo connectioninfo = new ConnectionInfo(null, null, dbType.SQLServer, 3600, false);
            // Differs from GetConnectionInfo only in reading the FilesDb entry.
            connectioninfo.ConnectionString = ConfigurationManager.ConnectionStrings["FilesDb"].ToString();
            connectioninfo.Connection = new NpgsqlConnection(connectioninfo.ConnectionString);
            connectioninfo.DatabaseType = dbType.PGSQL;
            connectioninfo.QueryCaching = false;
            connectioninfo.TimeOut = 3600;

            return connectioninfo;
        }

        /// <summary>
        /// Same settings as GetConnectionInfo, but read from the "MobileDb" connection string (the
        /// mobile devices database).
        /// </summary>
        public static ConnectionInfo GetMobileDBConnectionInfo()
        {
            ConnectionInfo connectioninfo = new ConnectionInfo(null, null, dbType.SQLServer, 3600, false);
            connectioninfo.ConnectionString = ConfigurationManager.ConnectionStrings["MobileDb"].ToString();
            connectioninfo.Connection = new NpgsqlConnection(connectioninfo.ConnectionString);
            connectioninfo.DatabaseType = dbType.PGSQL;
            connectioninfo.QueryCaching = false;
            connectioninfo.TimeOut = 3600;

            return connectioninfo;
        }

        /// <summary>
        /// An open-on-use connection to the mobile devices database, for Dapper calls.
        /// </summary>
        public static NpgsqlConnection GetMobileDBConnection()
        {
            // Nothing here disposes the connection, so callers should wrap it in a using block.
            return new NpgsqlConnection(ConfigurationManager.ConnectionStrings["MobileDb"].ToString());
        }

        public static ConnectionInfo GetConnectionInfoSQL()
        {
            // Reads MSSQLServices twice, once for the SqlConnection and once for ConnectionString;
            // both copies hold the same text.
            return new ConnectionInfo(null, null, dbType.SQLServer, 3600, false)
            {
                Connection = new SqlConnection(ConfigurationManager.ConnectionStrings["MSSQLServices"].ToString()),
                ConnectionString = ConfigurationManager.ConnectionStrings["MSSQLServices"].ToString(),
                DatabaseType = dbType.SQLServer,
                QueryCaching = false,
                TimeOut = 3600
            };
        }
    }
}
