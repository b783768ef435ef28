/*
 * Holds one message in a conversation, linked through conv_id, with its sender, company and text.
 * The send, create and last stamps are each stored as a separate date and time-of-day pair.
 */
using System;

namespace SELMELIN.Data.EntityModels
{
    public class conv_message
    {
        public int msg_id { get; set; }
        public int conv_id { get; set; }
        public int sender_id { get; set; }
        public int company_id { get; set; }
        public DateTime send_date { get; set; }
        public TimeSpan send_time { get; set; }
        public string message { get; set; }
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        public DateTime last_date { get; set; }
        public TimeSpan last_time { get; set; }
    }
}
