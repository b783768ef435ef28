namespace Binarytree.Data.Enums
{
    /// <summary>
    /// The database engine a connection talks to; it picks the SQL dialect.
    /// </summary>
    public enum dbType
    {
        PostgreSQL,
        PGSQL = PostgreSQL,
        SQLServer,
        // the spellings the callers use
        Postgre = PostgreSQL, POSTGRE = PostgreSQL, Postgres = PostgreSQL, postgres = PostgreSQL, POSTGRES = PostgreSQL,
        POSTGRESQL = PostgreSQL, postgreSQL = PostgreSQL, PostGresSQL = PostgreSQL, PostGreSQL = PostgreSQL,
        POSTGRESQL_DB = PostgreSQL, POSTSQL = PostgreSQL, NPGSQL = PostgreSQL, psql = PostgreSQL, pgsql = PostgreSQL,
        PgSql = PostgreSQL, PGSql = PostgreSQL, PgSQL = PostgreSQL,
        SqlServer = SQLServer, sqlserver = SQLServer, SqlSERVER = SQLServer, MSSQL = SQLServer, MSSQLServer = SQLServer,
        Standard = PostgreSQL, generic = PostgreSQL, MySQL = PostgreSQL, Normal = PostgreSQL, ANALYTICS = PostgreSQL
    }

    public enum dbSortDirection
    {
        Ascending,
        Descending,
        ASC = Ascending,
        DESC = Descending,
        Asc = Ascending, asc = Ascending, ASCENDING = Ascending, sdAscending = Ascending,
        Desc = Descending, desc = Descending, DESCENDING = Descending, sdDescending = Descending, dbDescending = Descending
    }

    /// <summary>
    /// The write commands a read-only column is left out of.
    /// </summary>
    [System.Flags]
    public enum dbCommandType
    {
        None = 0,
        Insert = 1,
        Update = 2,
        Both = Insert | Update,
        All = Both,
        Select = Both,
        SelectOnly = Both,
        SpInsert = Insert,
        Batch = Insert
    }
}
