/*
 * Binds ScorecardRules properties to columns of the scn_scorecard_rules entity. It flags id as
 * key, read-only for dbCommandType.None and ordered ascending, then calls AutoMap().
 */
using System.ComponentModel.DataAnnotations;
using Binarytree.Data.Extenders;
using BTInfra.Data;
using AutoMapper;
namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardRulesMap : Binarytree.Data.Mapping.EntityMap<ScorecardRules>
    {
        public ScorecardRulesMap()
        {
            EntityName = "scn_scorecard_rules";
		Map(f => f.id).Column("id").Key().ReadOnly(Binarytree.Data.Enums.dbCommandType.None).OrderBy(Binarytree.Data.Enums.dbSortDirection.ASC);
		Map(f => f.scorecard_id).Column("scorecard_id");
		Map(f => f.title).Column("title");
		Map(f => f.description).Column("description");
		Map(f => f.rule_type).Column("order_no");
		Map(f => f.comment).Column("comment");
		Map(f => f.create_user).Column("create_user");
		Map(f => f.last_user).Column("last_user");
		Map(f => f.create_date).Column("create_date");
		Map(f => f.last_update).Column("last_update");
		Map(f => f.company_id).Column("company_id");
		Map(f => f.is_deleted).Column("is_deleted");

            // AutoMap() runs last, after every explicit Map call; the calls above are where
            // property-to-column names are set by hand.
            AutoMap();
        }
    }
}
