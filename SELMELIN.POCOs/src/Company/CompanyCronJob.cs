using System;

namespace SELMELIN.POCOs.Company
{
    /// <summary>
    /// Stores parent jobs that contain task information as a Quartz Job Detail record.
    /// This is used to store recurring and / or made up tasks by companies.
    /// </summary>
    public class CompanyCronJob
    {
        /// <summary>
        /// Parent record; QuartzJobDetail.job_id points at this job_id.
        /// </summary>
        public int job_id { get; set; }
        public int job_type { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int target_id { get; set; }

    }

}
