/*
 * Flattens a running request into one record: request status, dates and times, delivery and
 * notification settings, address, contact and company, offer data and unread counts. The class is
 * internal, holds only auto-properties and has no logic.
 */
using System;

namespace SELMELIN.Data
{
    class RunningReqDbProcMapClass
    {
        public int company_id { get; set; }
        public DateTime last_update { get; set; }
        public string last_user { get; set; }
        public string status_descr { get; set; }
        public int status { get; set; }
        public int quote_id { get; set; }
        public int currency_id { get; set; }
        /// <summary>
        /// Dates and times are split into DateTime and TimeSpan pairs, here datefrom with timefrom
        /// and dateto with timeto, so a full moment needs both parts combined by the caller.
        /// </summary>
        public DateTime dateto { get; set; }
        public DateTime datefrom { get; set; }
        public TimeSpan timefrom { get; set; }
        public TimeSpan timeto { get; set; }
        /// <summary>
        /// create_date and create_time follow the same split; an unset DateTime reads
        /// DateTime.MinValue and an unset TimeSpan reads TimeSpan.Zero.
        /// </summary>
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        public DateTime delivery_date { get; set; }
        public int delivery_id { get; set; }
        public int deliverycostin { get; set; }
        public string comments { get; set; }
        public string ui_source { get; set; }
        public string extra_rules { get; set; }
        public string quote_description { get; set; }
        public int setting_id { get; set; }
        /// <summary>
        /// These settings are ints rather than bools, so any integer can be stored; nothing here
        /// limits them to 0 and 1.
        /// </summary>
        public int allowovarqty { get; set; }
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
        public string address_description { get; set; }
        public string address { get; set; }
        public string postcode { get; set; }
        public int city_id { get; set; }
        public string state_description { get; set; }
        public string country_description { get; set; }
        public int person_id { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string company_name { get; set; }
        public string company_description { get; set; }
        public string uid { get; set; }
        public int offer_id { get; set; }
        public DateTime last_date { get; set; }
        public int enable_upgrade_offer { get; set; }
        public int view_status { get; set; }
        public int offers_count { get; set; }
        public string city_description { get; set; }
        /// <summary>
        /// A decimal total that reads 0 when not set.
        /// </summary>
        public decimal total_request_cost { get; set; }
        /// <summary>
        /// The unread figures are separate ints, and none of them is derived from another here.
        /// </summary>
        public int unread_messages_flag_entries_count { get; set; }
        public int unread_messages_flag_my_entries_count { get; set; }
        public int unread_messages_flag { get; set; }
        public int unread_offers_count { get; set; }


    }
}
