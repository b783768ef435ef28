/*
 * Maps RankingParametersManagement onto scn_ranking_parameters_management, with one column per
 * stored property and the names unchanged. id is the only key and is flagged ReadOnly and OrderBy.
 */
using Binarytree.Data.Mapping;
using System.Linq.Expressions;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class RankingParametersManagementMap : EntityMap<RankingParametersManagement>
    {
        public RankingParametersManagementMap()
        {
			EntityName = "scn_ranking_parameters_management";
            
			Map(f => f.id).Column("id").Key().ReadOnly().OrderBy();
			Map(f => f.title).Column("title");
			Map(f => f.description).Column("description");
			Map(f => f.mapping_name).Column("mapping_name");
			// calculation_id is an int?, so a parameter with no calculation carries null here.
			Map(f => f.calculation_id).Column("calculation_id");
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
