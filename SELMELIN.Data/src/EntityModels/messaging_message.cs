using System;

namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Holds one message with its author, subject, body, type, an int delivered flag and its
    /// recipients as one string. messaging_recipient holds per-person rows for the same message_id.
    /// </summary>
    public class messaging_message
    {
        public int message_id { get; set; }
        public int person_id { get; set; }
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        public string subject { get; set; }
        public string message { get; set; }
        public int delivered { get; set; }
        public int message_type { get; set; }
        public DateTime last_date { get; set; }
        public TimeSpan last_time { get; set; }
        public string recipients { get; set; }
    }
}
