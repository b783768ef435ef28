/*
 * Binds QuartzJobDetail to company_cron_job_detail, with detail_id as a read-only key and the
 * serialized job_details bytes mapped as an ordinary column.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class QuartzJobDetailMap : EntityMap<QuartzJobDetail>
    {
        public QuartzJobDetailMap()
        {
            
            EntityName = "company_cron_job_detail";
            
            Map(f => f.detail_id).Column("detail_id").Key().ReadOnly();
            Map(f => f.job_id).Column("job_id");
            Map(f => f.job_type).Column("job_type");
            Map(f => f.job_details).Column("job_details");

            AutoMap();
        }
    }
}
