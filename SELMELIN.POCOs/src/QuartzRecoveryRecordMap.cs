/*
 * Binds QuartzRecoveryRecord to sys_quartz_recovery, with table_id as a read-only key and the
 * other four properties on same-named columns.
 */
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;

namespace SELMELIN.POCOs
{
    public class QuartzRecoveryRecordMap : EntityMap<QuartzRecoveryRecord>
    {
        public QuartzRecoveryRecordMap()
        {
            EntityName = "sys_quartz_recovery";

            Map(f => f.table_id).Column("table_id").Key().ReadOnly();
            Map(f => f.job_id).Column("job_id");
            Map(f => f.cron_schedule_id).Column("cron_schedule_id");
            Map(f => f.description).Column("description");
            Map(f => f.date_scheduled).Column("date_scheduled");
            
            AutoMap();
        }
    }
}
