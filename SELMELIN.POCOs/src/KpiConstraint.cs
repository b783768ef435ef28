/*
 * Describes one row of the score_scale_constraints_view view: a KPI line's minimum and maximum
 * points, its achievement percentage and description, and its KPI, line, scorecard, category and
 * company ids. KpiConstraintMap binds every property to a column of the same name in that view and
 * then calls AutoMap. KpiConstraintKo exposes the same class as a KoObject under the object name
 * KPIConstraint.
 */
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    public class KpiConstraint
    {
        public int maxpoints
        {
            get;
            set;
        }
        public int minpoints
        {
            get;
            set;
        }
        public string line_description
        {
            get;
            set;
        }
        public decimal achievement_pct
        {
            get;
            set;
        }
        public int kpi_id
        {
            get;
            set;
        }
        public int line_id
        {
            get;
            set;
        }
        public int scorecard_id
        {
            get;
            set;
        }
        public int category_id
        {
            get;
            set;
        }
        public int company_id
        {
            get;
            set;
        }
    }

    /// <summary>
    /// No property is marked Key in this map, unlike the edit maps, so these view rows have no
    /// declared key here.
    /// </summary>
    public class KpiConstraintMap : EntityMap<KpiConstraint>
    {
        public KpiConstraintMap()
        {
            EntityName = "score_scale_constraints_view";

            Map(f => f.maxpoints).Column("maxpoints");

            Map(f => f.minpoints).Column("minpoints");

            Map(f => f.line_description).Column("line_description");

            Map(f => f.achievement_pct).Column("achievement_pct");

            Map(f => f.kpi_id).Column("kpi_id");

            Map(f => f.line_id).Column("line_id");

            Map(f => f.scorecard_id).Column("scorecard_id");

            Map(f => f.category_id).Column("category_id");

            Map(f => f.company_id).Column("company_id");

            AutoMap();
        }
    }

    public class KpiConstraintKo : KoObject<KpiConstraint>
    {
        public KpiConstraintKo()
        {
            ObjectName = "KPIConstraint";

            AutoMap();
        }
    }
}
