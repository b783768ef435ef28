/*
 * Maps KpiManagement onto the scn_kpi table, each property to a column of the same name. Both id
 * and version carry the Key flag, so two rows may share an id as long as their version differs.
 * AutoMap is called last, after every explicit Map call has been made.
 */
using Binarytree.Data.Mapping;
using System.Linq.Expressions;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class KpiManagementMap : EntityMap<KpiManagement>
    {
        public KpiManagementMap()
        {
			EntityName = "scn_kpi";
            
			// RowsCount holds the paging count and is not part of the key, so lookups, updates and
			// deletes by key need only id and version.
			Map(f => f.RowsCount).Column("RowsCount");
			// The column flagged OrderBy is rec_no, not id. It is also flagged ReadOnly and sits
			// outside the key.
			Map(f => f.rec_no).Column("rec_no").ReadOnly().OrderBy();
			// A version change is a different key, so code that holds only an id has not yet named
			// a single KPI row.
			Map(f => f.id).Column("id").Key();
			Map(f => f.version).Column("version").Key();
			Map(f => f.code).Column("code");
			Map(f => f.title).Column("title");
			Map(f => f.description).Column("description");
            Map(f => f.symbol).Column("symbol");
            Map(f => f.category_management_id).Column("category_management_id");
			Map(f => f.target).Column("target");
			Map(f => f.calculation_type_id).Column("calculation_type_id");
			Map(f => f.per_item_ratio).Column("per_item_ratio");
			Map(f => f.hyper_achievement).Column("hyper_achievement");
			Map(f => f.incremental_type).Column("incremental_type");
			Map(f => f.incremental_value).Column("incremental_value");
            Map(f => f.color).Column("color");
			Map(f => f.lower_point_limit).Column("lower_point_limit");
			Map(f => f.upper_point_limit).Column("upper_point_limit");
			Map(f => f.malus_bonus).Column("malus_bonus");
			Map(f => f.negative).Column("negative");
			Map(f => f.hyper_achievement_upper_point_limit).Column("hyper_achievement_upper_point_limit");
			Map(f => f.current_version).Column("current_version");
			Map(f => f.comment).Column("comment");
			Map(f => f.create_user).Column("create_user");
			Map(f => f.last_user).Column("last_user");
			Map(f => f.create_date).Column("create_date");
			Map(f => f.last_update).Column("last_update");
			Map(f => f.company_id).Column("company_id");
			Map(f => f.is_deleted).Column("is_deleted");
			Map(f => f.category_name).Column("category_name");

			AutoMap();
        }
    }
}
