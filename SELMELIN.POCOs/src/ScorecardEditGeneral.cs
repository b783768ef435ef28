/*
 * Holds one scorecard value edit keyed by value_id: the KPI, table row and period it belongs to,
 * its value and target, and the KPI and period codes alongside their ids. Unlike the group, person
 * and store edit classes, it has no audit or recalculation fields, and its map binds table_id to a
 * column named table_id.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class ScorecardEditGeneral
    {
        public int value_id
        {
            get;
            set;
        }
        public int scorecard_id
        {
            get;
            set;
        }
        public int kpi_id
        {
            get;
            set;
        }
        public int table_id
        {
            get;
            set;
        }
        public int period_id
        {
            get;
            set;
        }
        public decimal value
        {
            get;
            set;
        }
        public decimal target
        {
            get;
            set;
        }

        public string kpi_code
        {
            get;
            set;
        }

        public string period_code
        {
            get;
            set;
        }
    }

    public class ScorecardEditGeneralMap : EntityMap<ScorecardEditGeneral>
    {
        public ScorecardEditGeneralMap()
        {
            EntityName = "";
            // value_id is flagged ReadOnly as well as Key; no other property carries either flag.
            Map(f => f.value_id).Column("value_id").ReadOnly().Key();

            Map(f => f.scorecard_id).Column("scorecard_id");

            Map(f => f.kpi_id).Column("kpi_id");

            Map(f => f.table_id).Column("table_id");

            Map(f => f.period_id).Column("period_id");

            Map(f => f.value).Column("value");

            Map(f => f.target).Column("target");

            Map(f => f.kpi_code).Column("kpi_code");

            Map(f => f.period_code).Column("period_code");
   
            AutoMap();
        }
    }
}
