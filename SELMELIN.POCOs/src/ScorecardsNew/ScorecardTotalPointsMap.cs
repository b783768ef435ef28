/*
 * Binds ScorecardTotalPoints to the scn_scorecard_total_points entity, naming columns for its id,
 * scorecard, period and entity ids, total points, incremental_factor_value,
 * total_points_with_incremental_factor, an incremental_factor_enabled flag, comment, audit fields,
 * company_id and is_deleted, then calls AutoMap.
 */
using Binarytree.Data.Mapping;
using System.ComponentModel;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardTotalPointsMap : EntityMap<ScorecardTotalPoints>
	{
		public ScorecardTotalPointsMap()
		{
			EntityName = "scn_scorecard_total_points";
            #region Mappings

            // As in the other maps, only id is chained with Key, ReadOnly and OrderBy.
            Map(f => f.id).Column("id").Key().ReadOnly().OrderBy();
            Map(f => f.scorecard_id).Column("scorecard_id");
            Map(f => f.period_id).Column("period_id");
            Map(f => f.entity_id).Column("entity_id");
            Map(f => f.total_points).Column("total_points");
            Map(f => f.incremental_factor_value).Column("incremental_factor_value");
            Map(f => f.total_points_with_incremental_factor).Column("total_points_with_incremental_factor");
            Map(f => f.incremental_factor_enabled).Column("incremental_factor_enabled");
            Map(f => f.comment).Column("comment");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.is_deleted).Column("is_deleted");
			#endregion
			// AutoMap is called after every explicit mapping.
			AutoMap();
		}
	}
}
