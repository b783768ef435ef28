using System;

namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Holds one notification for a person in a company: source, subject, message, type string, int
    /// read and sticky flags, and a folder_id. Its create and last stamps are each split into a
    /// date and a time of day.
    /// </summary>
    public class notifications
    {
        public int notification_id { get; set; }
        public int person_id { get; set; }
        public string source { get; set; }
        public string message { get; set; }
        public string subject { get; set; }
        public int read { get; set; }
        public string type { get; set; }
        public int sticky { get; set; }
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        public DateTime last_date { get; set; }
        public TimeSpan last_time { get; set; }
        public int folder_id { get; set; }
        public int company_id { get; set; }
    }
}
