/*
 * Tracks how far one person has read in one conversation: the id, date and time of the last
 * message viewed, plus an unread message count. The count is a stored int, so nothing here keeps
 * it in step with the messages.
 */
using System;

namespace SELMELIN.Data.EntityModels
{
    public class conv_viewstate
    {
        public int viewstate_id { get; set; }
        public int conv_id { get; set; }
        public int person_id { get; set; }
        public int last_viewed_msg_id { get; set; }
        public DateTime last_viewed_msg_date { get; set; }
        public TimeSpan last_viewed_msg_time { get; set; }
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        public DateTime last_date { get; set; }
        public TimeSpan last_time { get; set; }
        public int unread_message_count { get; set; }
    }
}
