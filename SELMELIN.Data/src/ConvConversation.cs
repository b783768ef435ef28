/*
 * Summarises one conversation for a listing: the subject, the latest activity split into a
 * DateTime date, a TimeSpan time and preformatted text, the last message and person, an unread
 * count, and participants, which stays null until assigned.
 */
using System;
using System.Collections.Generic;

namespace SELMELIN.Data
{
    public class ConvConversation
    {
        public int conversation_id { get; set; }
        public string subject { get; set; }
        public DateTime last_activity_date { get; set; }
        public TimeSpan last_activity_time { get; set; }
        public string last_activity_date_descr { get; set; }
        public int last_msg_id { get; set; }
        public int last_activity_person { get; set; }
        public string last_activity_person_descr { get; set; }
        public int unread_msg_count { get; set; }
        public int new_conversation { get; set; }
        public string msg { get; set; }
        public List<ConvParticipant> participants { get; set; }
    }
}
