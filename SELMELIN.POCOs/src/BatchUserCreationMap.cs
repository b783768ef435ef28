/*
 * Binds BatchUserCreation to the batch_user_creation entity with one Map call per property, each
 * naming a column of the same name, and calls AutoMap only after all of them.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class BatchUserCreationMap : EntityMap<BatchUserCreation>
    {
        public BatchUserCreationMap()
        {
            EntityName = "batch_user_creation";

            // Of all the properties, only the id carries Key and OrderBy; password is the one
            // other property chained with ReadOnly.
            Map(f => f.batch_user_creation_id).Column("batch_user_creation_id").Key().ReadOnly().OrderBy();
            Map(f => f.name).Column("name");
            Map(f => f.lastname).Column("lastname");
            Map(f => f.username).Column("username");
            // The plain password is read but never written: only the encrypted one is stored.
            Map(f => f.password).Column("password").ReadOnly();
            Map(f => f.password_encrypted).Column("password_encrypted");
            Map(f => f.store_id).Column("store_id");
            Map(f => f.store_code).Column("store_code");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.employee_code).Column("employee_code");
            Map(f => f.role_id).Column("role_id");
            Map(f => f.role_code).Column("role_code");
            Map(f => f.result_comment).Column("result_comment");
            Map(f => f.success).Column("success");
            Map(f => f.normalized).Column("normalized");
            AutoMap();
        }
    }
}
