/*
 * Binds ScorecardCalculatedData to the scn_scorecard_data entity by naming a column for every
 * property but State, then calls AutoMap.
 */
using Binarytree.Data.Mapping;
using System.ComponentModel;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardCalculatedDataMap : EntityMap<ScorecardCalculatedData>
	{
		public ScorecardCalculatedDataMap()
		{
			EntityName = "scn_scorecard_data";
            #region Mappings

            // id is the only member chained with Key, ReadOnly and OrderBy; each other line gives
            // just a column name, and that name matches the property name.
            Map(f => f.id).Column("id").Key().ReadOnly().OrderBy();
            Map(f => f.scorecard_id).Column("scorecard_id");
            Map(f => f.kpi_id).Column("kpi_id");
            Map(f => f.period_id).Column("period_id");
            Map(f => f.entity_id).Column("entity_id");
            Map(f => f.points).Column("points");
            Map(f => f.value).Column("value");
            Map(f => f.coverage).Column("coverage");
            Map(f => f.negative).Column("negative");
            Map(f => f.hyper_achievement_enabled).Column("hyper_achievement_enabled");
            Map(f => f.points_spnp).Column("points_spnp");
            Map(f => f.comment).Column("comment");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.is_deleted).Column("is_deleted");
			#endregion
			// AutoMap is called after all explicit Map calls, so a property added to the entity
			// should get its Map line inside the region above, before this call.
			AutoMap();
		}
	}
}
