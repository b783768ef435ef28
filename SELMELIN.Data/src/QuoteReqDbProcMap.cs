/*
 * Holds one quote request as a flat row of typed values: request settings, delivery, timing,
 * flags, notification settings, a delivery address, the requester's name, and view, offer and
 * unread-message counts. Every member is an auto-property with no checks, so until set each reads
 * 0, null, DateTime.MinValue or TimeSpan.Zero.
 */
using System;

namespace SELMELIN.Data
{
    public class QuoteReqDbProcMap
    {
        public int quote_id { get; set; }
        public int company_id { get; set; }
        public DateTime create_date { get; set; }
        /// <summary>
        /// The creation time is a TimeSpan kept beside a DateTime date, but last_time is a
        /// DateTime, so code that reads both stamps must handle the two shapes.
        /// </summary>
        public TimeSpan create_time { get; set; }
        public string create_user { get; set; }
        public DateTime last_update { get; set; }
        public DateTime last_time { get; set; }
        public string last_user { get; set; }
        public string from_wizard { get; set; }
        public int folder { get; set; }
        public DateTime datefrom { get; set; }
        public DateTime dateto { get; set; }
        public String comments { get; set; }
        public int delivery_id { get; set; }
        public DateTime delivery_date { get; set; }
        /// <summary>
        /// deliverycostin is an int here, while QuoteRequest and QuoteRequestMain keep a member of
        /// the same name as a string.
        /// </summary>
        public int deliverycostin { get; set; }
        public string extra_rules { get; set; }
        public string quote_description { get; set; }
        public int currency_id { get; set; }
        public TimeSpan timefrom { get; set; }
        public TimeSpan timeto { get; set; }
        public int setting_id { get; set; }
        /// <summary>
        /// These flags and the on* members are ints rather than bools, so any value, not only 0 or
        /// 1, is stored as given.
        /// </summary>
        public int allowvarqty { get; set; }
        public int allowmessaging { get; set; }
        public int visiblebestoffer { get; set; }
        public int visiblemaxcost { get; set; }
        public int group_id { get; set; }
        public int type_id { get; set; }
        public int notification_id { get; set; }
        public int notification_type { get; set; }
        public int notification_group { get; set; }
        public int onclose { get; set; }
        public int onchangeoffer { get; set; }
        public int onoffer { get; set; }
        public int onopen { get; set; }
        public string description { get; set; }
        public string address { get; set; }
        public string postcode { get; set; }
        public string city { get; set; }
        public string state_description { get; set; }
        public string country_description { get; set; }

        /// <summary>
        /// The members from here on cover the requester and the counts; read_offers_count and
        /// unread_offers_count are stored separately, and neither is derived from offers_count.
        /// </summary>
        public int person_id { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public int view_status { get; set; }
        public decimal total_request_cost { get; set; }
        public int view_count { get; set; }
        public int company_view_count { get; set; }
        public int offers_count { get; set; }
        public int read_offers_count { get; set; }
        public int unread_offers_count { get; set; }
        public int unread_messages_flag_entries_count { get; set; }
        public int unread_messages_flag_my_entries_count { get; set; }
        public int unread_messages_flag { get; set; }
    }
}
