/*
 * Describes one conversation thread for a company, with a title, description and topic id, and
 * creation and last-activity stamps each split into a DateTime date and a TimeSpan time of day.
 */
using System;

namespace SELMELIN.Data.EntityModels
{
    public class conv_conversation
    {
        public int conv_id { get; set; }
        public int company_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        public DateTime last_date { get; set; }
        public TimeSpan last_time { get; set; }
        public int topic_id { get; set; }
    }
}
