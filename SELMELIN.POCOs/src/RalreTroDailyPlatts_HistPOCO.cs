/*
 * Holds the audit copies of daily platts rows in company_daily_platts_hist. Each copy keeps the
 * original platts_id, plus its own table_id key, an action_type and the user in deleted_by. The
 * map also binds company_id and the create/last audit columns. These are not declared here, so
 * they come from SelmelinBaseEntity.
 */
using System;
using Binarytree.Data;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Mirrors RalreTroDailyPlatts field for field but has no mgo_01_ld property. It adds table_id,
    /// action_type and deleted_by.
    /// </summary>
    public class RalreTroDailyPlatts_Hist : SelmelinBaseEntity
    {
        /// <summary>
        /// This is the history row's own key, while platts_id refers to the live row it copies.
        /// Several history rows can therefore share one platts_id.
        /// </summary>
        public int table_id { get; set; }
        public int platts_id { get; set; }
        public DateTime platt_date { get; set; }
        public decimal gas_oil { get; set; }
        public decimal fuel_ls { get; set; }
        public decimal fuel_hs { get; set; }
        public decimal fixing_price { get; set; }
        public int recalculate { get; set; }
        public DateTime last_calculation { get; set; }
        public decimal ifo_180_ls { get; set; }
        public string action_type { get; set; }
        public int deleted_by { get; set; }
        
        public RalreTroDailyPlatts_Hist()
        {
        }
    }
    
    public class RalreTroDailyPlatts_HistMap : EntityMap<RalreTroDailyPlatts_Hist>
    {
        public RalreTroDailyPlatts_HistMap()
        {
            EntityName = "company_daily_platts_hist";
            // Marked Key and ReadOnly, the same way platts_id is marked in the live map, so this
            // column's value is expected from the database.
            Map(f => f.table_id).Column("table_id").Key().ReadOnly();
            Map(f => f.platts_id).Column("platts_id");
            Map(f => f.gas_oil).Column("gas_oil");
            Map(f => f.fuel_ls).Column("fuel_ls");
            Map(f => f.fuel_hs).Column("fuel_hs");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.fixing_price).Column("fixing_price");
            Map(f => f.recalculate).Column("recalculate");
            Map(f => f.last_calculation).Column("last_calculation");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_time).Column("create_time");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_time).Column("last_time");
            // platt_date is mapped after the audit columns here, and in the live map too. The
            // order of Map calls does not tie properties to column positions, because each call
            // names its column.
            Map(f => f.platt_date).Column("platt_date");
            Map(f => f.ifo_180_ls).Column("ifo_180_ls");
            Map(f => f.action_type).Column("action_type");
            Map(f => f.deleted_by).Column("deleted_by");
            AutoMap();
        }
    }
}
