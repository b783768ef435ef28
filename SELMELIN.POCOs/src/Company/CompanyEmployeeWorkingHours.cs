/*
 * Data holder for one employee clock record: the batch it arrived in, the employee code, the
 * action's date, type and time of day, plus comments, audit fields and company id.
 */
using SELMELIN.POCOs.Helpers;
using System;

namespace SELMELIN.POCOs.Company
{
    public class CompanyEmployeeWorkingHours
    {
        [PrimaryKey]
        public int record_id { get; set; }
        public Guid batch_id { get; set; }
        public string employee_code { get; set; }
        public DateTime action_date { get; set; }
        public string action_type { get; set; }
        /// <summary>
        /// Held as a TimeSpan time of day rather than a full DateTime.
        /// </summary>
        public TimeSpan action_time { get; set; }
        public string has_record { get; set; }
        public string comments { get; set; }
        public int company_id { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
    }
}
