/*
 * Represents one imported row linking a salesman, with code, names and type, to a store code,
 * along with a flag, an action type id and insertion timestamps. It is mapped to
 * import_sync_daily_salesman_store with table_id as the read-only key.
 */
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using System;

namespace SELMELIN.POCOs
{
    public class SyncDailySalesmanEntry
    {
        public Int32 table_id { get; set; }
        public String salesman_code { get; set; }
        public String salesman_firstname { get; set; }
        public String salesman_lastname { get; set; }
        public String salesman_type { get; set; }
        public String store_zap_code { get; set; }
        public Int32 flag { get; set; }
        /// <summary>
        /// create_user is a string here, while every other record in these files that has
        /// create_user keeps it as an int id.
        /// </summary>
        public String create_user { get; set; }
        public Int32 action_type_id { get; set; }
        /// <summary>
        /// insert_time, create_date and create_time are all full DateTime values, unlike
        /// CompanyStoreEvents, where the time of day is a separate TimeSpan.
        /// </summary>
        public DateTime insert_time { get; set; }
        public DateTime create_date { get; set; }
        public DateTime create_time { get; set; }
        public String source_category { get; set; }
    }

    public class SyncDailySalesmanEntryMap : EntityMap<SyncDailySalesmanEntry>
    {
        public SyncDailySalesmanEntryMap()
        {
            EntityName = "import_sync_daily_salesman_store";

            //PK
            Map(f => f.table_id).Column("table_id").Key().ReadOnly();
            //props
            Map(f => f.salesman_code).Column("salesman_code");
            Map(f => f.salesman_firstname).Column("salesman_firstname");
            Map(f => f.salesman_lastname).Column("salesman_lastname");
            Map(f => f.salesman_type).Column("salesman_type");
            Map(f => f.store_zap_code).Column("store_zap_code");
            Map(f => f.flag).Column("flag");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.action_type_id).Column("action_type_id");
            Map(f => f.insert_time).Column("insert_time");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_time).Column("create_time");
            Map(f => f.source_category).Column("source_category");
            AutoMap();
        }
    }
}
