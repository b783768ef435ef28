/*
 * Binds ScorecardKpiScaleItem to the scn_kpi_scale_item entity, one explicit column per property
 * except State, followed by AutoMap.
 */
using Binarytree.Data.Mapping;
using System.ComponentModel;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardKpiScaleItemMap : EntityMap<ScorecardKpiScaleItem>
	{
		public ScorecardKpiScaleItemMap()
		{
			EntityName = "scn_kpi_scale_item";
            #region Mappings

            // Only id is marked Key, ReadOnly and OrderBy.
            Map(f => f.id).Column("id").Key().ReadOnly().OrderBy();
            // scorecard_kpi_id is a plain int column here; this map declares no link to another
            // entity.
            Map(f => f.scorecard_kpi_id).Column("scorecard_kpi_id");
            Map(f => f.title).Column("title");
            Map(f => f.description).Column("description");
            Map(f => f.points).Column("points");
            Map(f => f.from_value).Column("from_value");
            Map(f => f.to_value).Column("to_value");
            Map(f => f.scale_type_id).Column("scale_type_id");
            Map(f => f.point_incremental_ratio).Column("point_incremental_ratio");
            Map(f => f.upper_point_limit).Column("upper_point_limit");
            // color is declared as String, the same type as string, so it maps like the other text
            // columns.
            Map(f => f.color).Column("color");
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
