/*
 * Defines how daily platts rows are stored and how they appear in the browser. The entity map
 * binds RalreTroDailyPlatts to company_daily_platts with platts_id as the read-only key. The
 * Knockout object named DailyPlatts formats platt_date and adds two client-side members.
 */
using Binarytree.Data;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    public class RalreTroDailyPlattsMap : EntityMap<RalreTroDailyPlatts>
    {
        public RalreTroDailyPlattsMap()
        {
            EntityName = "company_daily_platts";

            Map(f => f.platts_id).Column("platts_id").Key().ReadOnly();
            Map(f => f.gas_oil).Column("gas_oil");
            Map(f => f.fuel_ls).Column("fuel_ls");
            Map(f => f.fuel_hs).Column("fuel_hs");
            // company_id and the create/last audit columns are not declared on
            // RalreTroDailyPlatts. They are inherited from SelmelinBaseEntity.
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
            Map(f => f.platt_date).Column("platt_date");
            Map(f => f.ifo_180_ls).Column("ifo_180_ls");
            Map(f => f.mgo_01_ld).Column("mgo_01_ld");
            AutoMap();
        }
    }
    
    public class RalreTroDailyPlattsKO : KoObject<RalreTroDailyPlatts>
    {
        public RalreTroDailyPlattsKO()
        {
            // The client name is DailyPlatts, not the class name.
            ObjectName = "DailyPlatts";
			// Renders platt_date as day-month-year. The Extends script below parses that same
			// DD-MM-YYYY pattern back, so the two format strings must change together.
			Map(f => f.platt_date).Format("moment(#Data#).format('DD-MM-YYYY')");
            Extends = @"
            self.dispDate = moment(self.platt_date(), 'DD-MM-YYYY').format('DD-MM-YYYY');
            self.hasFileAttached = ko.observable(false);
            ";
            AutoMap();
        }
    }

}
