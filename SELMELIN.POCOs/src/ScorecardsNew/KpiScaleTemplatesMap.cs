/*
 * Maps KpiScaleTemplates onto scn_kpi_scale_templates, each property to a column of the same name.
 * id is the single key and is flagged ReadOnly and OrderBy. As in the other maps here, AutoMap
 * follows the explicit columns.
 */
using Binarytree.Data.Mapping;
using System.Linq.Expressions;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class KpiScaleTemplatesMap : EntityMap<KpiScaleTemplates>
    {
        public KpiScaleTemplatesMap()
        {
			EntityName = "scn_kpi_scale_templates";
            
			Map(f => f.id).Column("id").Key().ReadOnly().OrderBy();
			Map(f => f.title).Column("title");
			Map(f => f.description).Column("description");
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
