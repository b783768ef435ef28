/*
 * Holds minimum and maximum points for one KPI within a category and scorecard. It maps them onto
 * score_scorecard_kpi_constraint and exposes a Knockout view model built by AutoMap alone.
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
    public class ScorecardKPIConstraint : SelmelinBaseEntity
    {
        [PrimaryKey]
        public int kpi_id { get; set; }
        public int category_id { get; set; }
        public int scorecard_id { get; set; }
        /// <summary>
        /// No rule in this file checks that minpoints stays at or below maxpoints.
        /// </summary>
        public int maxpoints { get; set; }
        public int minpoints { get; set; }
        public string comments { get; set; }

    }


    public class ScorecardKPIConstraintMap : EntityMap<ScorecardKPIConstraint>
    {
        public ScorecardKPIConstraintMap()
        {
            EntityName = "score_scorecard_kpi_constraint";

            // kpi_id is marked Key but not ReadOnly, unlike the id columns in the category, scale
            // and period maps.
            Map(f => f.kpi_id).Column("kpi_id").Key().OrderBy(dbSortDirection.Ascending);
            Map(f => f.category_id).Column("category_id");
            Map(f => f.scorecard_id).Column("scorecard_id");
            Map(f => f.maxpoints).Column("maxpoints");
            Map(f => f.minpoints).Column("minpoints");
            Map(f => f.comments).Column("comments");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");
            // As in the sibling maps, create_time and last_time are ignored.
            Map(f => f.create_time).Ignore();
            Map(f => f.last_time).Ignore();



            AutoMap();
        }
    }

    /// <summary>
    /// No field is customised, so the client model is exactly what AutoMap produces.
    /// </summary>
    public class ScorecardKPIConstraintKo : KoObject<ScorecardKPIConstraint>
    {
        public ScorecardKPIConstraintKo()
        {
            ObjectName = "ScorecardKPIConstraint";




            AutoMap();
        }
    }

}
