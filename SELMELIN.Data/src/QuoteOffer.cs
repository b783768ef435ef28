/*
 * Describes one offer made against a quote request: its ids, the requester, expiry, comments,
 * delivery cost and date, the offering company, status, creation stamps, cost totals, and unread
 * and item counts. Dates, times, costs and ids are all strings, so whoever fills or reads the
 * object does any formatting or parsing. QuoteOfferMapClass has the same property names typed as
 * DateTime, TimeSpan and decimal, so moving a value between the two takes an explicit conversion.
 */
namespace SELMELIN.Data
{
    public class QuoteOffer
    {
        /// <summary>
        /// Ids are text here, unlike the int ids on QuoteRequest; compare them with care, since
        /// "007" and "7" are different strings.
        /// </summary>
        private string _quote_id;
        private string _offer_id;
        private string _person_id;
        private string _person_name;
        private string _expiredate;
        private string _comments;
        private string _deliverycost;
        private string _delivery_date;
        private string _company_id;
        private string _companyuid;
        private string _companydescr;
        private int _status;
        private string _create_date;
        private string _create_time;
        private int _isInTopRanking;

        private string _total_request_cost;
        private string _total_offer_cost;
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
        /// requestor reads and writes _person_name; no property is named person_name.
        /// </summary>
        public string requestor
        {
            get { return _person_name; }
            set { _person_name = value; }
        }

        public string expiredate
        {
            get { return _expiredate; }
            set { _expiredate = value; }
        }

        public string comments
        {
            get { return _comments; }
            set { _comments = value; }
        }

        public string deliverycost
        {
            get { return _deliverycost; }
            set { _deliverycost = value; }
        }

        /// <summary>
        /// Deliverydate, with a capital D, is the exact name QuoteOfferMapClass and
        /// QuoteRequestMain also use, so keep the spelling when mapping.
        /// </summary>
        public string Deliverydate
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

        /// <summary>
        /// status, isInTopRanking, has_unread_messages and the two item counts are the only int
        /// members; they read 0 until set, while every string member reads null.
        /// </summary>
        public int status
        {
            get { return _status; }
            set { _status = value; }
        }

        public string create_date
        {
            get { return _create_date; }
            set { _create_date = value; }
        }

        public string create_time
        {
            get { return _create_time; }
            set { _create_time = value; }
        }

        public int isInTopRanking
        {
            get { return _isInTopRanking; }
            set { _isInTopRanking = value; }
        }

        /// <summary>
        /// The cost totals are strings, so "10.50" and "10.5" are different values here; parse them
        /// before adding or comparing.
        /// </summary>
        public string total_request_cost
        {
            get { return _total_request_cost; }
            set { _total_request_cost = value; }
        }

        public string total_offer_cost
        {
            get { return _total_offer_cost; }
            set { _total_offer_cost = value; }
        }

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
