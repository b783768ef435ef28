/*
 * Maps KpiScaleItemTemplates onto scn_kpi_scale_item_templates, with one column per property and
 * the names unchanged. id is the sole key and carries ReadOnly and OrderBy. AutoMap is called
 * last, after the explicit column list.
 */
using Binarytree.Data.Mapping;
using System.Linq.Expressions;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class KpiScaleItemTemplatesMap : EntityMap<KpiScaleItemTemplates>
    {
        public KpiScaleItemTemplatesMap()
        {
			EntityName = "scn_kpi_scale_item_templates";
            
			Map(f => f.id).Column("id").Key().ReadOnly().OrderBy();
			Map(f => f.title).Column("title");
			Map(f => f.description).Column("description");
			Map(f => f.points).Column("points");
			Map(f => f.from_value).Column("from_value");
			Map(f => f.to_value).Column("to_value");
			// kpi_scale_templates_id is an ordinary column. Nothing in this map flags it as a key.
			Map(f => f.kpi_scale_templates_id).Column("kpi_scale_templates_id");
			Map(f => f.scale_type_id).Column("scale_type_id");
			Map(f => f.point_incremental_ratio).Column("point_incremental_ratio");
			Map(f => f.upper_point_limit).Column("upper_point_limit");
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
