/*
 * Runs one SQL text on a new PostgreSQL connection built from the PgSqlServices connection string,
 * disposed after the call, and returns the first row as T or T's default.
 */
using System.Configuration;
using Npgsql;

namespace SynoTo.Data
{
    /// <summary>
    /// Plain SQL over the PgSqlServices connection.
    /// </summary>
    public static class SQLExecute
    {
        public static T QuerySingle<T>(string sql)
        {
            using (var conn = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString))
            {
                return global::Dapper.SqlMapper.QueryFirstOrDefault<T>(conn, sql);
            }
        }
    }
}
