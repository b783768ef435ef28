using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using System;

namespace SELMELIN.POCOs.Spif
{
    /// <summary>
    /// SPIF Transaction Type POCO/DTO 
    /// </summary>
    /// <remarks>
    /// Created on Mar 22 2017 11:15:00 AM
    /// </remarks>
    public class SpifTransactionType
    {
        /// <summary>
        /// Gets or sets Spif Transaction Type Id.
        /// </summary>
        [PrimaryKey]
        public int spif_transaction_type_id { get; set; }
        /// <summary>
        /// Gets or sets Code.
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// Gets or sets Description.
        /// </summary>
        public string description { get; set; }
        /// <summary>
        /// Gets or sets Create Date.
        /// </summary>
        public DateTime create_date { get; set; }
        /// <summary>
        /// Gets or sets Last Update.
        /// </summary>
        public DateTime last_update { get; set; }
        /// <summary>
        /// Gets or sets Create User.
        /// </summary>
        public int create_user { get; set; }
        /// <summary>
        /// Gets or sets Last User.
        /// </summary>
        public int last_user { get; set; }
        /// <summary>
        /// Gets or sets Company Id.
        /// </summary>
        public int company_id { get; set; }
    }

    /// <summary>
    /// SPIF Transaction Type Mapper 
    /// </summary>
    /// <remarks>
    /// Created on Mar 22 2017 11:15:00 AM
    /// </remarks>
    public class SpifTransactionTypeMap : EntityMap<SpifTransactionType>
    {
        /// <summary>
        /// Lookup table of transaction types; code and description are plain strings and may come
        /// back null.
        /// </summary>
        public SpifTransactionTypeMap()
        {
            // Each row is one transaction type, keyed by spif_transaction_type_id.
            EntityName = "spif_transaction_type";

            // The key is read-only, so inserts rely on the database to assign it.
            Map(f => f.spif_transaction_type_id).Column("spif_transaction_type_id").Key().ReadOnly();
            Map(f => f.code).Column("code");
            Map(f => f.description).Column("description");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.company_id).Column("company_id");
            
            // AutoMap runs after the explicit maps, so the explicit column names take precedence
            // for these properties.
            AutoMap();
        }
    }

    /// <summary>
    /// SPIF Transaction Type Log POCO/DTO 
    /// </summary>
    /// <remarks>
    /// Created on March 23 2017 09:00:00 AM
    /// </remarks>
    public class SpifTransactionTypeLog
    {
        /// <summary>
        /// Gets or sets Spif Transaction Type Log Id.
        /// </summary>
        [PrimaryKey]
        public int spif_transaction_type_log_id { get; set; }
        /// <summary>
        /// Gets or sets Spif Id.
        /// </summary>
        public int spif_id { get; set; }
        /// <summary>
        /// Gets or sets Transaction Type Id.
        /// </summary>
        public int transaction_type_id { get; set; }
        /// <summary>
        /// Gets or sets Create Date.
        /// </summary>
        public DateTime create_date { get; set; }
        /// <summary>
        /// Gets or sets Last Update.
        /// </summary>
        public DateTime last_update { get; set; }
        /// <summary>
        /// Gets or sets Create User.
        /// </summary>
        public int create_user { get; set; }
        /// <summary>
        /// Gets or sets Last User.
        /// </summary>
        public int last_user { get; set; }
        /// <summary>
        /// Gets or sets Company Id.
        /// </summary>
        public int company_id { get; set; }
    }

    /// <summary>
    /// SPIF Transaction Type Log Mapper 
    /// </summary>
    /// <remarks>
    /// Created on March 23 2017 09:00:00 AM
    /// </remarks>
    public class SpifTransactionTypeLogMap : EntityMap<SpifTransactionTypeLog>
    {
        /// <summary>
        /// Links a SPIF to a transaction type; one row per pair, with its own read-only key.
        /// </summary>
        public SpifTransactionTypeLogMap()
        {
            // Each row joins spif_id to transaction_type_id, which refers to
            // spif_transaction_type_id in the table above.
            EntityName = "spif_transaction_type_log";

            // The log id is read-only and never written on save.
            Map(f => f.spif_transaction_type_log_id).Column("spif_transaction_type_log_id").Key().ReadOnly();
            Map(f => f.spif_id).Column("spif_id");
            // The column is named transaction_type_id here, not spif_transaction_type_id as on the
            // type table.
            Map(f => f.transaction_type_id).Column("transaction_type_id");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.company_id).Column("company_id");

            AutoMap();
        }
    }
}
