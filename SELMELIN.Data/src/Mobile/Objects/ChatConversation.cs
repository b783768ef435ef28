/*
 * Describes one chat conversation with company and topic ids, a title, and creation and last
 * dates; the constructor zeroes ids, empties strings and sets both dates to DateTime.MinValue.
 */
using System;

namespace SELMELIN.Data.Mobile.Objects
{
    public class ChatConversation
    {
        public ChatConversation()
        {
            ID = 0;
            company_id = 0;
            conversation_id = 0;
            topic_id = 0;
            title = string.Empty;
            description = string.Empty;
            create_date = new DateTime();
            last_date = new DateTime();
            read = 0;
        }

        public int ID { get; set; }
        public int conversation_id { get; set; }
        public int company_id { get; set; }
        public int topic_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_date { get; set; }
        /// <summary>
        /// read is an int, not a bool, and starts at 0; this type puts no range on it.
        /// </summary>
        public int read { get; set; }
    }
}
