using System.ComponentModel;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Supported database codes.
    /// </summary>
    public enum DatabaseTypeCode
    {
        /// <summary>
        /// Microsoft SQL Server.
        /// </summary>
        [Description("MS SQL Server")]
        MSSQLServer = 1000,
        /// <summary>
        /// PostgreSQL.
        /// </summary>
        [Description("PostgreSQL")]
        PostgreSQL = 2000,
        /// <summary>
        /// Oracle.
        /// </summary>
        [Description("Oracle")]
        Oracle = 3000,
        /// <summary>
        /// MySQL.
        /// </summary>
        [Description("My SQL")]
        MySQL = 4000,
        MsSqlServer = 1000, PostgreSql = 2000, MySql = 4000
    }
}
