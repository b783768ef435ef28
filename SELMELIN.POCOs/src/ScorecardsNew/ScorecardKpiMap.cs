/*
 * Maps ScorecardKpi to the scn_scorecard_kpi table, pairing each stored property with a column of
 * the same name. ScaleItems, the three name fields and State get no explicit Map call. All
 * explicit mappings come first, and AutoMap is called last.
 */
using System.Linq;
using Binarytree.Data.Mapping;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardKpiMap : EntityMap<ScorecardKpi>
    {
        public ScorecardKpiMap()
        {
            base.EntityName = "scn_scorecard_kpi";
            // id is the only property flagged Key, and it also gets ReadOnly and a descending
            // OrderBy; the period item, quarter, ranking and target maps use the same chain for
            // their id.
            base.Map(f => f.id).Column("id").Key().ReadOnly(dbCommandType.None, null).OrderBy(dbSortDirection.Descending);
            base.Map(f => f.scorecard_id).Column("scorecard_id");
            base.Map(f => f.title).Column("title");
            base.Map(f => f.code).Column("code");
            base.Map(f => f.description).Column("description");
            base.Map(f => f.symbol).Column("symbol");
            base.Map(f => f.category_management_id).Column("category_management_id");
            base.Map(f => f.target).Column("target");
            base.Map(f => f.calculation_type_id).Column("calculation_type_id");
            base.Map(f => f.per_item_ratio).Column("per_item_ratio");
            base.Map(f => f.hyper_achievement).Column("hyper_achievement");
            base.Map(f => f.incremental_type).Column("incremental_type");
            base.Map(f => f.incremental_value).Column("incremental_value");
            base.Map(f => f.color).Column("color");
            base.Map(f => f.lower_point_limit).Column("lower_point_limit");
            base.Map(f => f.upper_point_limit).Column("upper_point_limit");
            base.Map(f => f.malus_bonus).Column("malus_bonus");
            base.Map(f => f.negative).Column("negative");
            base.Map(f => f.kpi_template_id).Column("kpi_template_id");
            base.Map(f => f.order_no).Column("order_no");
            base.Map(f => f.hyper_achievement_upper_point_limit).Column("hyper_achievement_upper_point_limit");
            base.Map(f => f.comment).Column("comment");
            base.Map(f => f.create_user).Column("create_user");
            base.Map(f => f.last_user).Column("last_user");
            base.Map(f => f.create_date).Column("create_date");
            base.Map(f => f.last_update).Column("last_update");
            base.Map(f => f.company_id).Column("company_id");
            base.Map(f => f.is_deleted).Column("is_deleted");
            
            // AutoMap is called once, after every explicit Map call; a new mapped property goes
            // above this line with the others.
            base.AutoMap();
        }
    }
}
