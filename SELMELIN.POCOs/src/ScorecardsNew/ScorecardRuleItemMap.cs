/*
 * Maps ScorecardRuleItem onto scn_scorecard_rule_item, each stored property to a column of the
 * same name. id alone is the key, flagged ReadOnly and OrderBy. State has no Map call.
 */
using Binarytree.Data.Mapping;
using System.Linq.Expressions;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardRuleItemMap : EntityMap<ScorecardRuleItem>
    {
        public ScorecardRuleItemMap()
        {
			EntityName = "scn_scorecard_rule_item";
            
			Map(f => f.id).Column("id").Key().ReadOnly().OrderBy();
			// scorecard_id, rule_id and kpi_id are ordinary columns with no key flag, so this map
			// declares no link between the row and its rule, scorecard or KPI.
			Map(f => f.scorecard_id).Column("scorecard_id");
			Map(f => f.rule_id).Column("rule_id");
			Map(f => f.kpi_id).Column("kpi_id");
			Map(f => f.title).Column("title");
			Map(f => f.description).Column("description");
			Map(f => f.point_operator).Column("point_operator");
			Map(f => f.points).Column("points");
			Map(f => f.coverage_operator).Column("coverage_operator");
			Map(f => f.coverage).Column("coverage");
			Map(f => f.comment).Column("comment");
			Map(f => f.create_user).Column("create_user");
			Map(f => f.last_user).Column("last_user");
			Map(f => f.create_date).Column("create_date");
			Map(f => f.last_update).Column("last_update");
			Map(f => f.company_id).Column("company_id");
			Map(f => f.is_deleted).Column("is_deleted");

			AutoMap();
        }
    }
}
