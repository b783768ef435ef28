using System.ComponentModel;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Codes for the different table create types.
    /// </summary>
    public enum DatabaseTableCreateCode
    {
        /// <summary>
        /// Create tables from scratch.
        /// </summary>
        [Description("Create")]
        Create = 1000,
        /// <summary>
        /// Append data to the tables.
        /// </summary>
        [Description("Append")]
        Append = 2000,
        /// <summary>
        /// Truncate all data in tables before inserting rows.
        /// </summary>
        [Description("Truncate")]
        Truncate = 3000
    }
}
