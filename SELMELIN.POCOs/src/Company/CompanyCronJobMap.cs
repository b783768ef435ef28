/*
 * Binds CompanyCronJob to company_cron_jobs, with job_id as a read-only key and each other
 * property paired with a same-named column.
 */
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;

namespace SELMELIN.POCOs.Company
{
    public class CompanyCronJobMap : EntityMap<CompanyCronJob>
    {
        public CompanyCronJobMap()
        {
            EntityName = "company_cron_jobs";

            Map(f => f.job_id).Column("job_id").Key().ReadOnly();
            // The same job_type field also appears on QuartzJobDetail, which is mapped to
            // company_cron_job_detail.
            Map(f => f.job_type).Column("job_type");
            Map(f => f.description).Column("description");
            Map(f => f.comments).Column("comments");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.target_id).Column("target_id");

            AutoMap();

        }
    }

   
}
