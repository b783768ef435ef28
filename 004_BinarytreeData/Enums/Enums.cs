namespace Binarytree.Data.Enums
{
    /// <summary>
    /// The database engine a connection talks to; it picks the SQL dialect.
    /// </summary>
    public enum dbType
    {
        PostgreSQL,
        PGSQL = PostgreSQL,
        PGSql = PostgreSQL,
        POSTGRE = PostgreSQL,
        POSTGRESQL = PostgreSQL,
        POSTGRESQL_DB = PostgreSQL,
        PostGreSQL = PostgreSQL,
        Postgres = PostgreSQL,
        postgres = PostgreSQL,
        // The main database's own dialect, for queries that name no engine.
        Normal = PostgreSQL,
        // Analytics tables live in the main PostgreSQL database.
        ANALYTICS = PostgreSQL,
        SQLServer,
        MSSQL = SQLServer
    }

    public enum dbSortDirection
    {
        Ascending,
        Descending,
        ASC = Ascending,
        DESC = Descending,
        Desc = Descending,
        dbDescending = Descending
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
