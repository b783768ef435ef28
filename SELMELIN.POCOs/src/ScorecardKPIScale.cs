/*
 * Models one band of a KPI's scoring scale and maps it onto score_scorecard_kpi_scales. A band has
 * a numeric range from limitfrom to limitto, an achievement percentage, an order number and a
 * description. It also builds a Knockout view model that adds a client-side check between the two
 * limits.
 */
using System.Web;
using SELMELIN.POCOs.Knockout;

using Binarytree.Data.Mapping;




using SELMELIN.POCOs.Helpers;
using Binarytree.Data;
using System.Linq;

using Binarytree.Data.Enums;



namespace SELMELIN.POCOs
{
    public class ScorecardKPIScale : SelmelinBaseEntity
    {
        [PrimaryKey]
        public int scale_id { get; set; }
        public int kpi_id { get; set; }
        public int order_number { get; set; }
        public string description { get; set; }
        /// <summary>
        /// Both limits are decimals. The only rule relating them is the client-side extender below;
        /// no server-side attribute compares them.
        /// </summary>
        public decimal limitfrom { get; set; }
        public decimal limitto { get; set; }
        public decimal achievement_pct { get; set; }
        public string comments { get; set; }

    }



    public class ScorecardKPIScaleMap : EntityMap<ScorecardKPIScale>
    {
        public ScorecardKPIScaleMap()
        {
            EntityName = "score_scorecard_kpi_scales";

            // scale_id is the Key, is ReadOnly and requests ascending ordering.
            Map(f => f.scale_id).Column("scale_id").Key().ReadOnly().OrderBy(dbSortDirection.Ascending);
            Map(f => f.kpi_id).Column("kpi_id");
            Map(f => f.order_number).Column("order_number");
            Map(f => f.description).Column("description");
            Map(f => f.limitfrom).Column("limitfrom");
            Map(f => f.limitto).Column("limitto");
            Map(f => f.achievement_pct).Column("achievement_pct");
            Map(f => f.comments).Column("comments");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.create_time).Ignore();
            Map(f => f.last_time).Ignore();



            AutoMap();
        }
    }

    public class ScorecardKPIScaleKo : KoObject<ScorecardKPIScale>
    {
        public ScorecardKPIScaleKo()
        {
            ObjectName = "ScorecardKPIScale";

            // The JavaScript passes the limitto observable to a ScaleLessThan extender on
            // limitfrom. This relates each band's lower bound to its own upper bound in the
            // browser.
            Extends = @"
                self.limitfrom.extend({ ScaleLessThan : self.limitto });
                ";

            AutoMap();
        }
    }
}
