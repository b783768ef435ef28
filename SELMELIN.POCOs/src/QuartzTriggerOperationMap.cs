/*
 * Binds QuartzTaskOperation to sys_cron_scheduled_tasks_operations, with record_id as a read-only
 * key and same-named columns for the rest.
 */
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class QuartzTriggerOperationMap : EntityMap<QuartzTaskOperation>
    {
        public QuartzTriggerOperationMap()
        {
             
            EntityName = "sys_cron_scheduled_tasks_operations";
            Map(f => f.record_id).Column("record_id").Key().ReadOnly();
            Map(f => f.trigger_id).Column("trigger_id");
            Map(f => f.job_id).Column("job_id");
            Map(f => f.operation).Column("operation");
            // The execute date is stored as text, as the string property type dictates.
            Map(f => f.execute_on).Column("execute_on");
            Map(f => f.requesting_user).Column("requesting_user");
            // insert_date is the only property here without a column, so this map neither loads
            // nor saves it.
            Map(f => f.insert_date).Ignore();
            Map(f => f.operation_executed).Column("operation_executed");
            Map(f => f.operation_result).Column("operation_result");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.comments).Column("comments");
            AutoMap();

        }
    }
}
