/*
 * Binds CompanyApprovalStage to the company_approval_stage entity, pairing each of its ten
 * properties with a column of the same name.
 */
using Binarytree.Data.Enums;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs.Company
{
    public class CompanyApprovalStageMap : EntityMap<CompanyApprovalStage>
    {
        public CompanyApprovalStageMap()
        {

            // The name the mapper addresses for this entity.
            EntityName = "company_approval_stage";

            // stage_id is mapped as a plain column, with no Key() or ReadOnly() chained as the
            // other maps in this project do for their ids.
            Map(f => f.stage_id).Column("stage_id");
            Map(f => f.code).Column("code");
            Map(f => f.description).Column("description");
            Map(f => f.active).Column("active");
            Map(f => f.comments).Column("comments");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.company_id).Column("company_id");
            AutoMap();

        }
    }
}
