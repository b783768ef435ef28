/*
 * Binds the Score shape to score_scorecards_store_view for stores. StoreScore adds nothing to
 * Score, and StoreScoreMap maps each remaining Score property to the column of the same name.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class StoreScore : Score
    {

    }

    public class StoreScoreMap : EntityMap<StoreScore>
    {
        public StoreScoreMap()
        {
            EntityName = "score_scorecards_store_view";

            Map(f => f.title).Column("title");

            Map(f => f.scorecard_id).Column("scorecard_id");

            Map(f => f.category_id).Column("category_id");

            Map(f => f.kpi_id).Column("kpi_id");

            Map(f => f.categorytitle).Column("categorytitle");

            Map(f => f.kpititle).Column("kpititle");

            Map(f => f.table_id).Column("table_id");

            Map(f => f.table_code).Column("table_code");

            Map(f => f.table_description).Column("table_description");

            Map(f => f.value).Column("value");

            // value_id is mapped as an ordinary column here, with no Key or ReadOnly flag, unlike
            // the edit maps that use value_id as their key.
            Map(f => f.value_id).Column("value_id");

            Map(f => f.target).Column("target");

            Map(f => f.percentage).Column("percentage");

            Map(f => f.points).Column("points");

            Map(f => f.targetpoints).Column("targetpoints");

            Map(f => f.valuetype).Column("valuetype");

            Map(f => f.kpi_code).Column("kpi_code");

            Map(f => f.valuetypedescr).Column("valuetypedescr");

            Map(f => f.company_id).Column("company_id");

            Map(f => f.last_update).Column("last_update");

            Map(f => f.period_code).Column("period_code");

            Map(f => f.period_id).Column("period_id");

            // month, year, color and has_whatif_changes have no column in this view mapping and
            // are marked Ignore; if a caller needs them, they must be filled in code.
            Map(f => f.month).Ignore();

            Map(f => f.year).Ignore();

            Map(f => f.color).Ignore();

            Map(f => f.has_whatif_changes).Ignore();

            AutoMap();
        }
    }
}
