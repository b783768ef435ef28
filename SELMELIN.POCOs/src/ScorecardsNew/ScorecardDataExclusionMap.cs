/*
 * Binds ScorecardDataExclusion to the scn_scorecard_data_exclusion entity, naming a column for
 * every property except State before calling AutoMap.
 */
using Binarytree.Data.Mapping;
using System.ComponentModel;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardDataExclusionMap : EntityMap<ScorecardDataExclusion>
	{
		public ScorecardDataExclusionMap()
		{
			EntityName = "scn_scorecard_data_exclusion";
            #region Mappings

            // id alone gets Key, ReadOnly and OrderBy; the other calls only pair a property with
            // its same-named column.
            Map(f => f.id).Column("id").Key().ReadOnly().OrderBy();
            Map(f => f.scorecard_id).Column("scorecard_id");
            Map(f => f.period_id).Column("period_id");
            Map(f => f.entity_id).Column("entity_id");
            // The excluded flag maps to its own column, separate from is_deleted below.
            Map(f => f.excluded).Column("excluded");
            Map(f => f.comment).Column("comment");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.is_deleted).Column("is_deleted");
			#endregion
			AutoMap();
		}
	}
}
