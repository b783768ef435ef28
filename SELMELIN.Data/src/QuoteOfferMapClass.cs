/*
 * Holds the same offer members as QuoteOffer under the same property names, but typed: the expiry,
 * delivery and creation dates are DateTime, the creation time is a separate TimeSpan, and the
 * delivery cost and totals are decimal. Ids and descriptive text stay strings. Nothing here
 * converts to or from QuoteOffer, so any copy between them must format or parse each typed member.
 */
using System;
using System.Data.SqlClient;

namespace SELMELIN.Data
{
    public class QuoteOfferMapClass
    {
        private string _quote_id;
        private string _offer_id;
        private string _person_id;
        private string _person_name;
        /// <summary>
        /// An unset DateTime field holds DateTime.MinValue rather than null, so callers must test
        /// for that value to tell whether a date was set.
        /// </summary>
        private DateTime _expiredate;
        private string _comments;
        /// <summary>
        /// decimal keeps exact base-10 amounts, so 0.1 + 0.2 gives exactly 0.3 here, which a double
        /// would not.
        /// </summary>
        private decimal _deliverycost;
        private DateTime _delivery_date;
        private string _company_id;
        private string _companyuid;
        private string _companydescr;
        private int _status;
        /// <summary>
        /// Creation is split into a date and a time: a full stamp is create_date.Date +
        /// create_time, so a date at midnight plus a create_time of 14:30:00 gives 14:30 on that
        /// day.
        /// </summary>
        private DateTime _create_date;
        private TimeSpan _create_time;   
        private int _isInTopRanking;

        private decimal _total_request_cost;
        private decimal _total_offer_cost;
        private int _has_unread_messages;
        private int _request_items_count;
        private int _offer_items_count;

        public string quote_id
        {
            get { return _quote_id; }
            set { _quote_id = value; }
        }

        public string offer_id
        {
            get { return _offer_id; }
            set { _offer_id = value; }
        }

        public string person_id
        {
            get { return _person_id; }
            set { _person_id = value; }
        }

        /// <summary>
        /// requestor is backed by _person_name, as in QuoteOffer.
        /// </summary>
        public string requestor
        {
            get { return _person_name; }
            set { _person_name = value; }
        }

        public DateTime expiredate
        {
            get { return _expiredate; }
            set { _expiredate = value; }
        }

        public string comments
        {
            get { return _comments; }
            set { _comments = value; }
        }

        public decimal deliverycost
        {
            get { return _deliverycost; }
            set { _deliverycost = value; }
        }

        public DateTime Deliverydate
        {
            get { return _delivery_date; }
            set { _delivery_date = value; }
        }

        public string company_id
        {
            get { return _company_id; }
            set { _company_id = value; }
        }

        public string companyuid
        {
            get { return _companyuid; }
            set { _companyuid = value; }
        }

        public string companydescr
        {
            get { return _companydescr; }
            set { _companydescr = value; }
        }

        public int status
        {
            get { return _status; }
            set { _status = value; }
        }

        public DateTime create_date
        {
            get { return _create_date; }
            set { _create_date = value; }
        }

        public TimeSpan create_time
        {
            get { return _create_time; }
            set { _create_time = value; }
        }

        public int isInTopRanking
        {
            get { return _isInTopRanking; }
            set { _isInTopRanking = value; }
        }

        public decimal total_request_cost
        {
            get { return _total_request_cost; }
            set { _total_request_cost = value; }
        }

        public decimal total_offer_cost
        {
            get { return _total_offer_cost; }
            set { _total_offer_cost = value; }
        }

        /// <summary>
        /// has_unread_messages is an int rather than a bool, and the class puts no limit on its
        /// value.
        /// </summary>
        public int has_unread_messages
        {
            get { return _has_unread_messages; }
            set { _has_unread_messages = value; }
        }

        public int request_items_count
        {
            get { return _request_items_count; }
            set { _request_items_count = value; }
        }

        public int offer_items_count
        {
            get { return _offer_items_count; }
            set { _offer_items_count = value; }
        }

    }
}
