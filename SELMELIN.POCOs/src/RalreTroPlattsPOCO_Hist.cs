/*
 * Records the audit history of parameter rows in company_oil_param_hist. Each history row keeps
 * the original param_id, the port, oiler and fuel ids, the value and code, the period link and the
 * recalculation fields. It adds its own table_id key, an action_type and deleted_by. The map also
 * binds company_id and the audit columns that come from SelmelinBaseEntity.
 */
using System;
using Binarytree.Data;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;


namespace SELMELIN.POCOs
{
    public class RalreTroParam_Hist : SelmelinBaseEntity
    {       
        /// <summary>
        /// table_id identifies the history row, and param_id points back to the parameter it
        /// copies. Many history rows can share one param_id.
        /// </summary>
        public int table_id { get; set; }
        public int param_id { get; set; }
        /// <summary>
        /// These are ids, unlike the descriptions in RalreTroParamView.
        /// </summary>
        public int port_id { get; set; }
        public int oiler_id { get; set; }
        public int fuel_id { get; set; }
        public decimal param_value { get; set; }
        public string param_code { get; set; }
        public int rule_period_id { get; set; }
        public int recalculate { get; set; }
        public DateTime last_calculation { get; set; }
        public string action_type { get; set; }
        public int deleted_by { get; set; }
        
        public RalreTroParam_Hist()
        {
        }
    }
    
    public class RalreTroParam_HistMap : EntityMap<RalreTroParam_Hist>
    {
        public RalreTroParam_HistMap()
        {
            EntityName = "company_oil_param_hist";
            // Marked Key and ReadOnly, as in the other history map.
            Map(f => f.table_id).Column("table_id").Key().ReadOnly();
            Map(f => f.param_id).Column("param_id");
            Map(f => f.port_id).Column("port_id");
            Map(f => f.oiler_id).Column("oiler_id");
            Map(f => f.fuel_id).Column("fuel_id");
            Map(f => f.param_value).Column("param_value");
            Map(f => f.param_code).Column("param_code");
            Map(f => f.company_id).Column("company_id");
            // The period link is rule_period_id, the same name RalreTroParamView uses.
            Map(f => f.rule_period_id).Column("rule_period_id");
            Map(f => f.recalculate).Column("recalculate");
            Map(f => f.last_calculation).Column("last_calculation");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_time).Column("create_time");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_time).Column("last_time");
            Map(f => f.action_type).Column("action_type");
            Map(f => f.deleted_by).Column("deleted_by");
            AutoMap();
        }
    }
}
