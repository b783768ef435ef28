/*
 * Binds ScorecardCalculatedDataRanking to the scn_scorecard_data_ranking entity, one column per
 * property apart from State, then calls AutoMap.
 */
using Binarytree.Data.Mapping;
using System.ComponentModel;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardCalculatedDataRankingMap : EntityMap<ScorecardCalculatedDataRanking>
	{
		public ScorecardCalculatedDataRankingMap()
		{
			EntityName = "scn_scorecard_data_ranking";
            #region Mappings

            // Only id is chained with Key, ReadOnly and OrderBy; each column name is a string
            // literal, so renaming a property leaves its column name unchanged.
            Map(f => f.id).Column("id").Key().ReadOnly().OrderBy();
            Map(f => f.scorecard_id).Column("scorecard_id");
            Map(f => f.period_id).Column("period_id");
            Map(f => f.entity_id).Column("entity_id");
            Map(f => f.ranking_value).Column("ranking_value");
            Map(f => f.ranking_parameter_id).Column("ranking_parameter_id");
            Map(f => f.total_ranking_no).Column("total_ranking_no");
            Map(f => f.comment).Column("comment");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.is_deleted).Column("is_deleted");
			#endregion
			// AutoMap follows all explicit Map calls.
			AutoMap();
		}
	}
}
