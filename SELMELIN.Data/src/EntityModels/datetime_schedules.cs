/*
 * Holds a scheduled entry for a person and company, with subject, message, three send flags, start
 * and end stamps and an all-day flag. A separate small class maps each status id to a description
 * and a colour.
 */
using System;

namespace SELMELIN.Data.EntityModels
{
    public class datetime_schedules
    {
        public int schedule_id { get; set; }
        public string subject { get; set; }
        public string message { get; set; }
        public short send_notify { get; set; }
        public short send_message { get; set; }
        public short send_mail { get; set; }

        public DateTime start_date { get; set; }
        public TimeSpan start_time { get; set; }

        /// <summary>
        /// status_id is a short here but an int on datetime_schedule_status, so matching the two
        /// needs a widening conversion from short to int.
        /// </summary>
        public short status_id { get; set; }
        public int person_id { get; set; }

        public DateTime end_date { get; set; }
        public TimeSpan end_time { get; set; }

        public bool allDay { get; set; }

        public int company_id { get; set; }

        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
    }

    public class datetime_schedule_status
    {
        public int status_id { get; set; }
        public string status_description { get; set; }
        public string status_color { get; set; }
    }
}
