/*
 * Holds one value row of score_scorecard_values_store: a store's KPI value and target for a
 * scorecard and period, plus the users and times of creation and last update, and two
 * recalculation flags. ScorecardEditStoreMap binds each property to a column, with value_id as the
 * read-only key. The class mirrors the group and person edit classes except for its table and the
 * column that table_id maps to.
 */
using Binarytree.Data.Mapping;
using System;

namespace SELMELIN.POCOs
{
    public class ScorecardEditStore
    {
        /// <summary>
        /// value_id is the only property flagged Key and ReadOnly in the map; the rest, including
        /// table_id, are plain columns.
        /// </summary>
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
        public int create_user
        {
            get;
            set;
        }
        public DateTime create_date
        {
            get;
            set;
        }
        public int last_user
        {
            get;
            set;
        }
        public DateTime last_update
        {
            get;
            set;
        }
        public bool recalculate_percentage
        {
            get;
            set;
        }
        public bool recalculate_points
        {
            get;
            set;
        }
    }

    public class ScorecardEditStoreMap : EntityMap<ScorecardEditStore>
    {
        public ScorecardEditStoreMap()
        {
            EntityName = "score_scorecard_values_store";

            Map(f => f.value_id).Column("value_id").ReadOnly().Key();

            Map(f => f.scorecard_id).Column("scorecard_id");

            Map(f => f.kpi_id).Column("kpi_id");

            // table_id is bound to the store_id column, so on this entity it holds a store id.
            Map(f => f.table_id).Column("store_id");

            Map(f => f.period_id).Column("period_id");

            Map(f => f.value).Column("value");

            Map(f => f.target).Column("target");

            Map(f => f.create_user).Column("create_user");

            Map(f => f.create_date).Column("create_date");

            Map(f => f.last_user).Column("last_user");

            Map(f => f.last_update).Column("last_update");

            Map(f => f.recalculate_percentage).Column("recalculate_percentage");

            Map(f => f.recalculate_points).Column("recalculate_points");

            AutoMap();
        }
    }
}
