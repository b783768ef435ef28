/*
 * Maps TargetSubmitAdminView onto the activity_log_target_submits_view entity. Each of the five
 * properties is mapped to a column of the same name.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class TargetSubmitAdminViewMap : EntityMap<TargetSubmitAdminView>
    {
        /// <summary>
        /// Maps ActivityLogTargetsSubmitView
        /// </summary>
        public TargetSubmitAdminViewMap()
        {
            // Rows come from a view rather than a table, and no key column is mapped.
            EntityName = "activity_log_target_submits_view";          
            Map(f => f.last_name).Column("last_name");
            Map(f => f.first_name).Column("first_name");
            Map(f => f.employee_code).Column("employee_code");
            Map(f => f.store_code).Column("store_code");            
            Map(f => f.submit_time).Column("submit_time");

            // AutoMap runs after the five explicit column mappings.
            AutoMap();
        }
    }
}
