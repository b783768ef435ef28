/*
 * Data holder for one recovery row: a job id, a cron schedule id, a description and the scheduled
 * date.
 */
using System;

namespace SELMELIN.POCOs
{
    public class QuartzRecoveryRecord
    {

        public int table_id { get;set; }
        public int job_id { get; set; }
        public int cron_schedule_id { get; set; }
        public string description { get; set; }
        public DateTime date_scheduled { get; set; }

    }
}
