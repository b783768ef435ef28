/*
 * Describes one quote request: ids, description, requester and company, the open window as date
 * and time strings, delivery details, currency, status and folder, extra rules, bidding flags, who
 * is notified and on which events, the target companies, and view, offer and unread counts.
 * Several public property names differ from their backing field names, so a search by one name
 * misses the other. All members are plain storage; nothing here validates or derives a value or
 * keeps any two members consistent.
 */
using System;
using System.Collections.Generic;

namespace SELMELIN.Data
{
    public class QuoteRequest
    {
        /// <summary>
        /// Ids are ints here but strings on QuoteOffer, so matching quote_id across the two needs a
        /// conversion, such as 7 against "7".
        /// </summary>
        private int _quote_id;
        private string _quote_description;
        private int _person_id;
        private string _person_name;
        private int _company_id;
        private string _companydescr;
        /// <summary>
        /// The request's start and end are strings exposed as datefrom and dateto, with their times
        /// as timefrom and timeto; callers do any parsing.
        /// </summary>
        private string _startdate;
        private string _Enddate;
        private string _timefrom;
        private string _timeto;
        private int _delivery_id;
        private string _delivery_date;
        private string _deliverydescr;
        /// <summary>
        /// The delivery cost is text here but an int in QuoteReqDbProcMap under the same name.
        /// </summary>
        private string _deliverycostin;
        private string _comments;
        /// <summary>
        /// This field is public and is also wrapped by currency_id, so a write through either one
        /// is seen by both.
        /// </summary>
        public int _currency_id;
        private int _status;
        private int _folder;
        private string _ui_source;

        /// <summary>
        /// List members start as null, not empty; a caller must assign a list before calling Add on
        /// it, or it gets a NullReferenceException.
        /// </summary>
        private List<String> _extrarules;
        private string _target_cost_total;
        private int _allowovarqty;
        private int _allowmessaging;
        private int _visiblebestoffer;
        private int _visiblemaxcost;
        /// <summary>
        /// The _receiver* fields back the notification_* properties; this class has no properties
        /// named receiver*.
        /// </summary>
        private int _receivertype;
        private int _receivergroup;
        private string _receivertypedescr;
        private string _receivergroupdescr;
        private List<String> _receiverindividuals;
        private int _onopen;
        private int _onclose;
        private int _onoffer;
        private int _onchangeoffer;

        private int _target_id;
        private int _target_group_id;
        private string _target_group_descr;
        private List<String> _target_companies;

        private int _offers_count;
        private int _replies;
        private int _view_status;
        private int _view_count;
        private int _company_view_count;

        /// <summary>
        /// These three are stored as given; nothing here computes them from datefrom, dateto,
        /// timefrom or timeto.
        /// </summary>
        private int _offersOverCount;
        private string _timeLeftToEndDate;
        private string _totalStartEndDuration;

        private int _unread_offers_count;
        private int _has_unread_messages;

        public int quote_id
        {
            get { return _quote_id; }
            set { _quote_id = value; }
        }

        /// <summary>
        /// Exposed as quote_descr though the field is _quote_description; QuoteRequestMain uses the
        /// name quote_descr for both its property and its field.
        /// </summary>
        public string quote_descr
        {
            get { return _quote_description; }
            set { _quote_description = value; }
        }

        public int person_id
        {
            get { return _person_id; }
            set { _person_id = value; }
        }

        /// <summary>
        /// requestor is backed by _person_name, as in QuoteOffer and QuoteRequestMain.
        /// </summary>
        public string requestor
        {
            get { return _person_name; }
            set { _person_name = value; }
        }

        public int company_id
        {
            get { return _company_id; }
            set { _company_id = value; }
        }
        public string company_descr
        {
            get { return _companydescr; }
            set { _companydescr = value; }
        }
        /// <summary>
        /// datefrom reads _startdate and dateto reads _Enddate; QuoteRequestMain names its matching
        /// properties Startdate and Enddate.
        /// </summary>
        public string datefrom
        {
            get { return _startdate; }
            set { _startdate = value; }
        }

        public string dateto
        {
            get { return _Enddate; }
            set { _Enddate = value; }
        }

        public string timefrom
        {
            get { return _timefrom; }
            set { _timefrom = value; }
        }

        public string timeto
        {
            get { return _timeto; }
            set { _timeto = value; }
        }

        public int delivery_id
        {
            get { return _delivery_id; }
            set { _delivery_id = value; }
        }

        public string delivery_date
        {
            get { return _delivery_date; }
            set { _delivery_date = value; }
        }

        public string delivery_descr
        {
            get { return _deliverydescr; }
            set { _deliverydescr = value; }
        }

        public string deliverycostin
        {
            get { return _deliverycostin; }
            set { _deliverycostin = value; }
        }

        public string comments
        {
            get { return _comments; }
            set { _comments = value; }
        }

        public int currency_id
        {
            get { return _currency_id; }
            set { _currency_id = value; }
        }

        public int status
        {
            get { return _status; }
            set { _status = value; }
        }

        public int folder
        {
            get { return _folder; }
            set { _folder = value; }
        }

        public string ui_source
        {
            get { return _ui_source; }
            set { _ui_source = value; }
        }

        public List<String> extrarules
        {
            get { return _extrarules; }
            set { _extrarules = value; }
        }


        public string target_cost_total
        {
            get { return _target_cost_total; }
            set { _target_cost_total = value; }
        }
        /// <summary>
        /// allowovarqty keeps this spelling; QuoteReqDbProcMap has a member named allowvarqty, so
        /// mapping between the two must pair the names by hand.
        /// </summary>
        public int allowovarqty
        {
            get { return _allowovarqty; }
            set { _allowovarqty = value; }
        }
        /// <summary>
        /// These flags are ints, so the class does not limit them to 0 or 1.
        /// </summary>
        public int allowmessaging
        {
            get { return _allowmessaging; }
            set { _allowmessaging = value; }
        }
        public int visiblebestoffer
        {
            get { return _visiblebestoffer; }
            set { _visiblebestoffer = value; }
        }
        public int visiblemaxcost
        {
            get { return _visiblemaxcost; }
            set { _visiblemaxcost = value; }
        }

        /// <summary>
        /// The public name and the field name differ: notification_type reads and writes
        /// _receivertype.
        /// </summary>
        public int notification_type
        {
            get { return _receivertype; }
            set { _receivertype = value; }
        }
        public int notification_group
        {
            get { return _receivergroup; }
            set { _receivergroup = value; }
        }
        public string notification_type_descr
        {
            get { return _receivertypedescr; }
            set { _receivertypedescr = value; }
        }
        public string notification_group_descr
        {
            get { return _receivergroupdescr; }
            set { _receivergroupdescr = value; }
        }
        /// <summary>
        /// The individuals are strings here, while QuoteRequestMain holds receiverindividuals as
        /// List&lt;Int32&gt; plus a comma-separated string.
        /// </summary>
        public List<String> notification_individuals
        {
            get { return _receiverindividuals; }
            set { _receiverindividuals = value; }
        }

        public int onopen
        {
            get { return _onopen; }
            set { _onopen = value; }
        }
        public int onclose
        {
            get { return _onclose; }
            set { _onclose = value; }
        }
        public int onoffer
        {
            get { return _onoffer; }
            set { _onoffer = value; }
        }
        public int onchangeoffer
        {
            get { return _onchangeoffer; }
            set { _onchangeoffer = value; }
        }

        public int target_id
        {
            get { return _target_id; }
            set { _target_id = value; }
        }
        public int target_group_id
        {
            get { return _target_group_id; }
            set { _target_group_id = value; }
        }

        public string target_group_descr
        {
            get { return _target_group_descr; }
            set { _target_group_descr = value; }
        }
        /// <summary>
        /// Target companies are a list of strings here, while QuoteRequestMain keeps
        /// auctiontargetcompanies as List&lt;Int32&gt;.
        /// </summary>
        public List<String> target_companies
        {
            get { return _target_companies; }
            set { _target_companies = value; }
        }

        /// <summary>
        /// offers_count and unread_offers_count are separate values; nothing here keeps
        /// unread_offers_count at or below offers_count.
        /// </summary>
        public int offers_count
        {
            get { return _offers_count; }
            set { _offers_count = value; }
        }

        public int replies
        {
            get { return _replies; }
            set { _replies = value; }
        }

        public int view_status
        {
            get { return _view_status; }
            set { _view_status = value; }
        }

        public int view_count
        {
            get { return _view_count; }
            set { _view_count = value; }
        }
        public int company_view_count
        {
            get { return _company_view_count; }
            set { _company_view_count = value; }
        }

        public int offersOverCount
        {
            get { return _offersOverCount; }
            set { _offersOverCount = value; }
        }
        public string timeLeftToEndDate
        {
            get { return _timeLeftToEndDate; }
            set { _timeLeftToEndDate = value; }
        }
        public string totalStartEndDuration
        {
            get { return _totalStartEndDuration; }
            set { _totalStartEndDuration = value; }
        }

        public int unread_offers_count
        {
            get { return _unread_offers_count; }
            set { _unread_offers_count = value; }
        }

        /// <summary>
        /// An int, not a bool, so any value that is set is kept as it is.
        /// </summary>
        public int has_unread_messages
        {
            get { return _has_unread_messages; }
            set { _has_unread_messages = value; }
        }
    }
}
