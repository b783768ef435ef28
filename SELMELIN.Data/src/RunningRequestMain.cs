/*
 * Defines the objects that query rows are mapped into, plus one shared login cache.
 * RunningRequestMain and SearchRequest hold a request with its delivery settings, company and
 * offer columns, mostly as strings. The other classes carry companies, schedule events, search
 * hits, subscriptions, pricing rules, supplier groups, filters and fee charges as plain
 * properties. Subscription adds two copy methods: one pulls values in, and one pushes them out
 * only to a matching id and code. CurrentProfile keeps a static, locked dictionary of profiles
 * keyed by normalised user name, which PersonManager must fill on a miss before LoginUser reads it
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using BTInfra.Data;
using SELMELIN.POCOs;
using System.Data.Entity.Core.Objects;
using System.Data.SqlClient;
using Dapper;
using System.Data.Entity;
using Microsoft.AspNet.Identity.Owin;
using Npgsql;

namespace SELMELIN.Data
{
    /// <summary>
    /// Row shape for a running request joined with one supplier offer. Dapper fills it by matching
    /// column names to property names, so renaming a property silently leaves it unset.
    /// </summary>
    public class RunningRequestMain
    {
         #region Properties
        /// <summary>
        /// Identifiers in this class are strings, not numbers, so they sort and compare as text:
        /// "10" orders before "9". Parse them before numeric comparison or range checks.
        /// </summary>
        private String _quote_id;
	    /// <summary>
	    /// Held as an int, not a bool, so any integer the query returns is kept as is; nothing here
	    /// limits it to 0 or 1.
	    /// </summary>
	    private int  _isInTopRanking;
	    private String _quote_description;
	    private String _person_id;
	    private String _person_name;
	    /// <summary>
	    /// Start and end dates and the two time-of-day values are four separate strings. A full
	    /// start or end moment only exists once a caller parses and combines the matching date and
	    /// time.
	    /// </summary>
	    private String _startdate;
	    private String _Enddate;
	    private String _timefrom;
	    private String _timeto;
        /// <summary>
        /// Text exactly as supplied, and never recomputed. The value does not shrink as time passes
        /// after the object is filled, so it is only as current as the moment it was loaded.
        /// </summary>
        private String _timeLeftToEndDate;
        /// <summary>
        /// Also plain text with no calculation behind it. Nothing here checks that it agrees with
        /// the start and end strings.
        /// </summary>
        private String _totalStartEndDuration;
        private String _delivery_id;
        private String _deliverydescr;
        private String _comments;
        /// <summary>
        /// A cost kept as a string. Convert it with a fixed culture before arithmetic, since the
        /// decimal separator in text such as "12,50" or "12.50" depends on culture.
        /// </summary>
        private String _deliverycostin;
        private String _delivery_date;
        /// <summary>
        /// Starts as null. The property returns this same list instance, so items a caller adds or
        /// removes are seen by every other reader of this object.
        /// </summary>
        private List<String> _extrarules;
        /// <summary>
        /// These request settings are strings rather than bools, so any check must compare against
        /// the exact text the query puts in each column; a different casing or spelling reads as a
        /// different value.
        /// </summary>
        private String _visiblebestoffer;
        private String _visiblemaxcost;
        private String _allowovarqty;
        private String _allowmessaging;
        private String _onopen;
        private String _onclose;
        private String _onoffer;
        private String _onchangeoffer;

        /// <summary>
        /// Kept separate from offer_company_id and offer_companydescr further down, so one object
        /// can name two companies whose values are set independently.
        /// </summary>
        private String _company_id;
        private String _companydescr;
        private String _companyuid;
        private String _companyname;

        /// <summary>
        /// A total held as text. Nothing here adds up costs, so it stays whatever the source
        /// supplied, null included.
        /// </summary>
        private String _totalRequestCost;

        private String _offer_id;
        private String _offer_person_id;
        private String _offer_person_name;
        /// <summary>
        /// Offer dates are strings like the request dates, so ordering offers by expiry or creation
        /// needs parsing first; ordering as text only works if every value uses the same
        /// fixed-width format.
        /// </summary>
        private String _offer_expiredate;
        private String _offer_comments;
        private String _offer_deliverycost;
        private String _offer_delivery_date;
        private String _offer_company_id;
        private String _offer_companydescr;
        /// <summary>
        /// The status is held twice, as a code and as its description text. Both are set
        /// independently, so nothing here keeps the two consistent.
        /// </summary>
        private String _offer_status;
        private String _offer_status_descr;
        private String _offer_create_date;
        private String _offer_last_update;

        // Conversation status for the request tree
        private int _view_status;
        /// <summary>
        /// These ints accept any value. A caller testing them as flags should compare with zero
        /// rather than with 1.
        /// </summary>
        private int _has_unread_messages;
        private int _enable_upgrade_offer;

        /// <summary>
        /// Defaults to 0 when never assigned, which cannot be told apart from an explicit 0.
        /// </summary>
        private int _currency_id;
        // Offers count number. To show when multiple offer is on from some supplier
        private int _offers_count;

        /// <summary>
        /// Like every property in this class, it is a direct get and set on its field, with no
        /// validation, trimming or null handling.
        /// </summary>
        public string quote_id
        {
            get
            {
                return _quote_id;
            }
            set
            {
                _quote_id = value;
            }
        }
        /// <summary>
        /// Returns 0 for an object whose value was never set, the same as a stored 0.
        /// </summary>
        public int isInTopRanking
        {
            get
            {
                return _isInTopRanking;
            }
            set
            {
                _isInTopRanking = value;
            }
        }
        public string quote_description
        {
            get
            {
                return _quote_description;
            }
            set
            {
                _quote_description = value;
            }
        }
        public string person_id
        {
            get
            {
                return _person_id;
            }
            set
            {
                _person_id = value;
            }
        }
        /// <summary>
        /// Backed by the person-name field. The public name is what the query columns must match,
        /// not the field name.
        /// </summary>
        public string requestor
        {
            get
            {
                return _person_name;
            }
            set
            {
                _person_name = value;
            }
        }
        /// <summary>
        /// Same data as datefrom in SearchRequest. A query filling each class must alias the
        /// start-date column to the name of the class it targets.
        /// </summary>
        public string Startdate
        {
            get
            {
                return _startdate;
            }
            set
            {
                _startdate = value;
            }
        }
        /// <summary>
        /// Dates and times here are kept as strings exactly as the query returns them. Parse them
        /// before comparing or doing arithmetic.
        /// </summary>
        public string Enddate
        {
            get
            {
                return _Enddate;
            }
            set
            {
                _Enddate = value;
            }
        }
        public string timefrom
        {
            get
            {
                return _timefrom;
            }
            set
            {
                _timefrom = value;
            }
        }
        public string timeto
        {
            get
            {
                return _timeto;
            }
            set
            {
                _timeto = value;
            }
        }
        public string timeLeftToEndDate
        {
            get
            {
                return _timeLeftToEndDate;
            }
            set
            {
                _timeLeftToEndDate = value;
            }
        }
        public string totalStartEndDuration
        {
            get
            {
                return _totalStartEndDuration;
            }
            set
            {
                _totalStartEndDuration = value;
            }
        }
        public string delivery_id
        {
            get
            {
                return _delivery_id;
            }
            set
            {
                _delivery_id = value;
            }
        }
        public string deliverydescr
        {
            get
            {
                return _deliverydescr;
            }
            set
            {
                _deliverydescr = value;
            }
        }
        public string comments
        {
            get
            {
                return _comments;
            }
            set
            {
                _comments = value;
            }
        }
        public string deliverycostin
        {
            get
            {
                return _deliverycostin;
            }
            set
            {
                _deliverycostin = value;
            }
        }
        /// <summary>
        /// The public name has no underscore although the field does. Under Dapper's default name
        /// matching, a delivery_date column does not reach this property; the column must be named
        /// Deliverydate, in any casing.
        /// </summary>
        public string Deliverydate
        {
            get
            {
                return _delivery_date;
            }
            set
            {
                _delivery_date = value;
            }
        }
        /// <summary>
        /// Not filled by a plain column mapping. It stays null unless the loading code sets it, so
        /// check before iterating.
        /// </summary>
        public List<String> extrarules
        {
            get
            {
                return _extrarules;
            }
            set
            {
                _extrarules = value;
            }
        }
        public string visiblebestoffer
        {
            get
            {
                return _visiblebestoffer;
            }
            set
            {
                _visiblebestoffer = value;
            }
        }
        public string visiblemaxcost
        {
            get
            {
                return _visiblemaxcost;
            }
            set
            {
                _visiblemaxcost = value;
            }
        }
        /// <summary>
        /// The property name is used exactly as written, so the query column needs the same
        /// spelling.
        /// </summary>
        public string allowovarqty
        {
            get
            {
                return _allowovarqty;
            }
            set
            {
                _allowovarqty = value;
            }
        }
        public string allowmessaging
        {
            get
            {
                return _allowmessaging;
            }
            set
            {
                _allowmessaging = value;
            }
        }
        public string onopen
        {
            get
            {
                return _onopen;
            }
            set
            {
                _onopen = value;
            }
        }
        public string onclose
        {
            get
            {
                return _onclose;
            }
            set
            {
                _onclose = value;
            }
        }
        public string onoffer
        {
            get
            {
                return _onoffer;
            }
            set
            {
                _onoffer = value;
            }
        }
        public string onchangeoffer
        {
            get
            {
                return _onchangeoffer;
            }
            set
            {
                _onchangeoffer = value;
            }
        }
        public string company_id
        {
            get
            {
                return _company_id;
            }
            set
            {
                _company_id = value;
            }
        }
        public string companydescr
        {
            get
            {
                return _companydescr;
            }
            set
            {
                _companydescr = value;
            }
        }
        public string companyuid
        {
            get
            {
                return _companyuid;
            }
            set
            {
                _companyuid = value;
            }
        }
        public string companyname
        {
            get
            {
                return _companyname;
            }
            set
            {
                _companyname = value;
            }
        }
        /// <summary>
        /// Only a pass-through. Any arithmetic on the total must parse the string and handle null,
        /// since an unset value is null rather than "0".
        /// </summary>
        public string totalRequestCost
        {
            get
            {
                return _totalRequestCost;
            }
            set
            {
                _totalRequestCost = value;
            }
        }

        /// <summary>
        /// Null when the loaded row has no offer, so test it before treating the other offer_*
        /// values as meaningful.
        /// </summary>
        public string offer_id
        {
            get
            {
                return _offer_id;
            }
            set
            {
                _offer_id = value;
            }
        }
        public string offer_person_id
        {
            get
            {
                return _offer_person_id;
            }
            set
            {
                _offer_person_id = value;
            }
        }
        /// <summary>
        /// Name of the person who made the offer. Like requestor, it exposes the backing
        /// person-name field under a different public name.
        /// </summary>
        public string offer_requestor
        {
            get
            {
                return _offer_person_name;
            }
            set
            {
                _offer_person_name = value;
            }
        }
        public string offer_expiredate
        {
            get
            {
                return _offer_expiredate;
            }
            set
            {
                _offer_expiredate = value;
            }
        }
        public string offer_comments
        {
            get
            {
                return _offer_comments;
            }
            set
            {
                _offer_comments = value;
            }
        }
        public string offer_deliverycost
        {
            get
            {
                return _offer_deliverycost;
            }
            set
            {
                _offer_deliverycost = value;
            }
        }
        /// <summary>
        /// Capital D and an underscore prefix, unlike the backing field. A column must match this
        /// exact shape, apart from casing, to be mapped here.
        /// </summary>
        public string offer_Deliverydate
        {
            get
            {
                return _offer_delivery_date;
            }
            set
            {
                _offer_delivery_date = value;
            }
        }
        public string offer_company_id
        {
            get
            {
                return _offer_company_id;
            }
            set
            {
                _offer_company_id = value;
            }
        }
        public string offer_companydescr
        {
            get
            {
                return _offer_companydescr;
            }
            set
            {
                _offer_companydescr = value;
            }
        }
        /// <summary>
        /// Read together with offer_status_descr. Changing one does not change the other.
        /// </summary>
        public string offer_status
        {
            get
            {
                return _offer_status;
            }
            set
            {
                _offer_status = value;
            }
        }
        public string offer_status_descr
        {
            get
            {
                return _offer_status_descr;
            }
            set
            {
                _offer_status_descr = value;
            }
        }
        public string offer_create_date
        {
            get
            {
                return _offer_create_date;
            }
            set
            {
                _offer_create_date = value;
            }
        }
        public string offer_last_update
        {
            get
            {
                return _offer_last_update;
            }
            set
            {
                _offer_last_update = value;
            }
        }
        /// <summary>
        /// An int with no fixed range enforced here, so any value the source returns is kept.
        /// </summary>
        public int view_status
        {
            get
            {
                return _view_status;
            }
            set
            {
                _view_status = value;
            }
        }
        public int has_unread_messages
        {
            get
            {
                return _has_unread_messages;
            }
            set
            {
                _has_unread_messages = value;
            }
        }
        public int enable_upgrade_offer
        {
            get
            {
                return _enable_upgrade_offer;
            }
            set
            {
                _enable_upgrade_offer = value;
            }
        }
        /// <summary>
        /// Compared as an int. 0 means the column was absent or never set, unless the source really
        /// uses 0.
        /// </summary>
        public int currency_id
        {
            get
            {
                return _currency_id;
            }
            set
            {
                _currency_id = value;
            }
        }
        /// <summary>
        /// When one supplier has sent several offers on the same request, this is greater than one.
        /// </summary>
        public int offers_count
        {
            get
            {
                return _offers_count;
            }
            set
            {
                _offers_count = value;
            }
        }
        #endregion

    }

    /// <summary>
    /// SearchCompanyMapping in DAPPER
    /// </summary>
    public class SearchCompany
    {
        /// <summary>
        /// An int here, while company_id is a string in RunningRequestMain and SearchRequest.
        /// Moving a value across needs parsing or formatting, for example int.Parse("42").
        /// </summary>
        public int company_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string industry_descr { get; set; }
        /// <summary>
        /// Plain text exactly as returned, with no processing in this class.
        /// </summary>
        public string search_context { get; set; }
        /// <summary>
        /// Spelled priotity, so the query column must carry that same spelling for the value to
        /// arrive.
        /// </summary>
        public int priotity { get; set; }

        /// <summary>
        /// No initialiser, so both lists are null until code assigns them. Check for null before
        /// adding to them or iterating.
        /// </summary>
        public List<string> context_category { get; set; }
        public List<string> context_matched_info { get; set; }

        /// <summary>
        /// An explicit empty constructor, so mappers and callers can create an instance first and
        /// set properties afterwards.
        /// </summary>
        public SearchCompany() { }
    }

    /// <summary>
    /// SearchRequestMapping in DAPPER
    /// </summary>
    public class SearchRequest
    {
        #region Properties
        /// <summary>
        /// Field layout follows RunningRequestMain, but several public names differ, so the same
        /// query columns cannot fill both classes without different aliases.
        /// </summary>
        private String _quote_id;
        /// <summary>
        /// Present here but not in RunningRequestMain, so code that copies between the two classes
        /// has nowhere to put it.
        /// </summary>
        private String _quote_code;
        private String _quote_description;
        private String _person_id;
        private String _person_name;
        private String _startdate;
        private String _Enddate;
        private String _timefrom;
        private String _timeto;
        /// <summary>
        /// Creation date and time are two separate strings, like the start and end values. Combine
        /// them only after parsing both.
        /// </summary>
        private String _create_date;
        private String _create_time;
        /// <summary>
        /// Status description text with no matching code field in this class, so filtering by
        /// status means comparing text.
        /// </summary>
        private String _status_descr;

        private String _timeLeftToEndDate;
        private String _totalStartEndDuration;
        private String _delivery_id;
        private String _deliverydescr;
        private String _comments;
        private String _deliverycostin;
        private String _delivery_date;
        private List<String> _extrarules;
        private String _visiblebestoffer;
        private String _visiblemaxcost;
        private String _allowovarqty;
        private String _allowmessaging;
        private String _onopen;
        private String _onclose;
        private String _onoffer;
        private String _onchangeoffer;

        private String _company_id;
        private String _companydescr;
        private String _companyuid;
        private String _companyname;

        private String _totalRequestCost;

        /// <summary>
        /// Only four offer values are kept here, compared with the full offer set in
        /// RunningRequestMain. Offer dates, cost and company are not available from this class.
        /// </summary>
        private String _offer_id;
        private String _offer_status;
        private String _offer_status_descr;
        private String _offer_last_update;

        private int _view_status;
        private int _has_unread_messages;
        private int _enable_upgrade_offer;

        private int _currency_id;

        private int _offers_count;
        /// <summary>
        /// Starts at 0 like every int here. Neither count is derived from the other inside this
        /// class.
        /// </summary>
        private int _unread_offers_count;

        public string quote_id
        {
            get
            {
                return _quote_id;
            }
            set
            {
                _quote_id = value;
            }
        }
        public string quote_code
        {
            get
            {
                return _quote_code;
            }
            set
            {
                _quote_code = value;
            }
        }
        public string quote_description
        {
            get
            {
                return _quote_description;
            }
            set
            {
                _quote_description = value;
            }
        }
        public string person_id
        {
            get
            {
                return _person_id;
            }
            set
            {
                _person_id = value;
            }
        }
        /// <summary>
        /// Reads and writes the person-name field, the same pairing as requestor in
        /// RunningRequestMain.
        /// </summary>
        public string requestor
        {
            get
            {
                return _person_name;
            }
            set
            {
                _person_name = value;
            }
        }
        /// <summary>
        /// Backed by the start-date field, so datefrom corresponds to Startdate in
        /// RunningRequestMain.
        /// </summary>
        public string datefrom
        {
            get
            {
                return _startdate;
            }
            set
            {
                _startdate = value;
            }
        }
        /// <summary>
        /// Backed by the end-date field, corresponding to Enddate in RunningRequestMain.
        /// </summary>
        public string dateto
        {
            get
            {
                return _Enddate;
            }
            set
            {
                _Enddate = value;
            }
        }
        public string timefrom
        {
            get
            {
                return _timefrom;
            }
            set
            {
                _timefrom = value;
            }
        }
        public string timeto
        {
            get
            {
                return _timeto;
            }
            set
            {
                _timeto = value;
            }
        }
        public string create_date
        {
            get
            {
                return _create_date;
            }
            set
            {
                _create_date = value;
            }
        }
        public string create_time
        {
            get
            {
                return _create_time;
            }
            set
            {
                _create_time = value;
            }
        }
        public string status_descr
        {
            get
            {
                return _status_descr;
            }
            set
            {
                _status_descr = value;
            }
        }
        public string timeLeftToEndDate
        {
            get
            {
                return _timeLeftToEndDate;
            }
            set
            {
                _timeLeftToEndDate = value;
            }
        }
        public string totalStartEndDuration
        {
            get
            {
                return _totalStartEndDuration;
            }
            set
            {
                _totalStartEndDuration = value;
            }
        }
        public string delivery_id
        {
            get
            {
                return _delivery_id;
            }
            set
            {
                _delivery_id = value;
            }
        }
        public string deliverydescr
        {
            get
            {
                return _deliverydescr;
            }
            set
            {
                _deliverydescr = value;
            }
        }
        public string comments
        {
            get
            {
                return _comments;
            }
            set
            {
                _comments = value;
            }
        }
        public string deliverycostin
        {
            get
            {
                return _deliverycostin;
            }
            set
            {
                _deliverycostin = value;
            }
        }
        /// <summary>
        /// Lower-case deliverydate here against Deliverydate in RunningRequestMain. Dapper's
        /// case-insensitive fallback lets one column name fill either, but code written against one
        /// class will not compile against the other.
        /// </summary>
        public string deliverydate
        {
            get
            {
                return _delivery_date;
            }
            set
            {
                _delivery_date = value;
            }
        }
        /// <summary>
        /// Null until assigned, and the getter hands out the stored instance rather than a copy.
        /// </summary>
        public List<String> extrarules
        {
            get
            {
                return _extrarules;
            }
            set
            {
                _extrarules = value;
            }
        }
        public string visiblebestoffer
        {
            get
            {
                return _visiblebestoffer;
            }
            set
            {
                _visiblebestoffer = value;
            }
        }
        public string visiblemaxcost
        {
            get
            {
                return _visiblemaxcost;
            }
            set
            {
                _visiblemaxcost = value;
            }
        }
        public string allowovarqty
        {
            get
            {
                return _allowovarqty;
            }
            set
            {
                _allowovarqty = value;
            }
        }
        public string allowmessaging
        {
            get
            {
                return _allowmessaging;
            }
            set
            {
                _allowmessaging = value;
            }
        }
        public string onopen
        {
            get
            {
                return _onopen;
            }
            set
            {
                _onopen = value;
            }
        }
        public string onclose
        {
            get
            {
                return _onclose;
            }
            set
            {
                _onclose = value;
            }
        }
        public string onoffer
        {
            get
            {
                return _onoffer;
            }
            set
            {
                _onoffer = value;
            }
        }
        public string onchangeoffer
        {
            get
            {
                return _onchangeoffer;
            }
            set
            {
                _onchangeoffer = value;
            }
        }
        public string company_id
        {
            get
            {
                return _company_id;
            }
            set
            {
                _company_id = value;
            }
        }
        /// <summary>
        /// Named company_description here but companydescr in RunningRequestMain. The two classes
        /// need different column aliases for the same data.
        /// </summary>
        public string company_description
        {
            get
            {
                return _companydescr;
            }
            set
            {
                _companydescr = value;
            }
        }
        /// <summary>
        /// Same backing data as companyuid in RunningRequestMain, exposed with an underscore in the
        /// name.
        /// </summary>
        public string company_uid
        {
            get
            {
                return _companyuid;
            }
            set
            {
                _companyuid = value;
            }
        }
        public string company_name
        {
            get
            {
                return _companyname;
            }
            set
            {
                _companyname = value;
            }
        }
        /// <summary>
        /// A string like every amount in this class. Sum totals only after parsing with a fixed
        /// culture.
        /// </summary>
        public string totalRequestCost
        {
            get
            {
                return _totalRequestCost;
            }
            set
            {
                _totalRequestCost = value;
            }
        }


        public string offer_id
        {
            get
            {
                return _offer_id;
            }
            set
            {
                _offer_id = value;
            }
        }
        public string offer_status
        {
            get
            {
                return _offer_status;
            }
            set
            {
                _offer_status = value;
            }
        }
        public string offer_status_descr
        {
            get
            {
                return _offer_status_descr;
            }
            set
            {
                _offer_status_descr = value;
            }
        }
        public string offer_last_update
        {
            get
            {
                return _offer_last_update;
            }
            set
            {
                _offer_last_update = value;
            }
        }
        /// <summary>
        /// The three status ints below accept any value. Treat them as set when non-zero unless the
        /// source defines other values.
        /// </summary>
        public int view_status
        {
            get
            {
                return _view_status;
            }
            set
            {
                _view_status = value;
            }
        }
        public int has_unread_messages
        {
            get
            {
                return _has_unread_messages;
            }
            set
            {
                _has_unread_messages = value;
            }
        }
        public int enable_upgrade_offer
        {
            get
            {
                return _enable_upgrade_offer;
            }
            set
            {
                _enable_upgrade_offer = value;
            }
        }
        public int currency_id
        {
            get
            {
                return _currency_id;
            }
            set
            {
                _currency_id = value;
            }
        }
        public int offers_count
        {
            get
            {
                return _offers_count;
            }
            set
            {
                _offers_count = value;
            }
        }
        /// <summary>
        /// Kept separately from offers_count, so it may be lower than or equal to it.
        /// </summary>
        public int unread_offers_count
        {
            get
            {
                return _unread_offers_count;
            }
            set
            {
                _unread_offers_count = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// scheduleEventMapping in DAPPER
    /// </summary>
    public class scheduleEvent
    {
        #region fields
        /// <summary>
        /// Type, subject and message are free text. Nothing here limits type to a fixed set of
        /// values.
        /// </summary>
        private string _type;
        private string _subject;
        private string _message;

        /// <summary>
        /// The date is text while the time of day is a TimeSpan. A full start moment comes from
        /// parsing the date and adding startTime; a startTime of 9 hours 30 minutes added to the
        /// parsed date's midnight gives 09:30 on that day.
        /// </summary>
        private String _startDate;
        /// <summary>
        /// TimeSpan defaults to zero, so an event whose time was never set starts at midnight of
        /// its date.
        /// </summary>
        private TimeSpan _startTime;

        /// <summary>
        /// The end is built the same way as the start. Nothing here checks that the end falls after
        /// the start, so an inverted range is stored as given.
        /// </summary>
        private String _endDate;
        private TimeSpan _endTime;

        /// <summary>
        /// These are int flags rather than bool, so any non-zero value should be treated as set.
        /// </summary>
        private int _sendmsg;
        private int _sendnotify;
        private int _sendmail;

        /// <summary>
        /// For all-day events, startTime and endTime still hold values (TimeSpan.Zero by default),
        /// so consumers should check this flag first.
        /// </summary>
        private bool _allday_event;
        /// <summary>
        /// The ids are ints that default to 0 when unset, so 0 can mean either missing or a real id
        /// of 0.
        /// </summary>
        private int _status_id;
        private int _schedule_id;
        private int _company_id;
        /// <summary>
        /// Stored as plain text with no format check, so whatever string the source holds is passed
        /// on unchanged.
        /// </summary>
        private string _color;
        #endregion
        #region properties
        public string type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }
        public string subject
        {
            get
            {
                return _subject;
            }
            set
            {
                _subject = value;
            }
        }
        public string message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
            }
        }
        public string startDate
        {
            get
            {
                return _startDate;
            }
            set
            {
                _startDate = value;
            }
        }
        /// <summary>
        /// A TimeSpan can exceed one day or be negative, and nothing here limits it to a time of
        /// day. For example, 25 hours lands on the next day once added to a date.
        /// </summary>
        public TimeSpan startTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                _startTime = value;
            }
        }
        public string endDate
        {
            get
            {
                return _endDate;
            }
            set
            {
                _endDate = value;
            }
        }
        public TimeSpan endTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                _endTime = value;
            }
        }
        public int sendmsg
        {
            get
            {
                return _sendmsg;
            }
            set
            {
                _sendmsg = value;
            }
        }
        public int sendnotify
        {
            get
            {
                return _sendnotify;
            }
            set
            {
                _sendnotify = value;
            }
        }
        public int sendmail
        {
            get
            {
                return _sendmail;
            }
            set
            {
                _sendmail = value;
            }
        }
        /// <summary>
        /// A bool here, while the send flags above are ints, so the two kinds of setting are tested
        /// differently.
        /// </summary>
        public bool allday_event
        {
            get
            {
                return _allday_event;
            }
            set
            {
                _allday_event = value;
            }
        }
        public int status_id
        {
            get
            {
                return _status_id;
            }
            set
            {
                _status_id = value;
            }
        }
        public int schedule_id
        {
            get
            {
                return _schedule_id;
            }
            set
            {
                _schedule_id = value;
            }
        }
        public int company_id
        {
            get
            {
                return _company_id;
            }
            set
            {
                _company_id = value;
            }
        }
        public string color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// SearchResultMapping in DAPPER
    /// </summary>
    public class SearchResult
    {
        #region fields
        /// <summary>
        /// Holds one search hit as display text and a link, plus two int values. No logic is
        /// attached.
        /// </summary>
        private string _title;
        private string _description;
        /// <summary>
        /// Kept as the raw string it was given. Nothing builds or checks the link here.
        /// </summary>
        private string _link;
        private int _category;
        /// <summary>
        /// Defaults to 0 if the source does not supply it.
        /// </summary>
        private int _itemid;

        #endregion

        #region Properties
        public string title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }
        public string description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }
        public string link
        {
            get
            {
                return _link;
            }
            set
            {
                _link = value;
            }
        }
        public int category
        {
            get
            {
                return _category;
            }
            set
            {
                _category = value;
            }
        }
        public int itemid
        {
            get
            {
                return _itemid;
            }
            set
            {
                _itemid = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// The price fields are float, so a value such as 19.99 is held only approximately. Round
    /// before displaying or comparing amounts.
    /// </summary>
    public class Subscription
    {
        /// <summary>
        /// The id is used with code by GetSubscription to decide whether a copy may happen.
        /// </summary>
        private int _id;
        /// <summary>
        /// Nullable. A lifted comparison against null is false, so DateTime.Now &gt; dateto yields
        /// false when dateto is null, and a null end never tests as passed by that check.
        /// </summary>
        private DateTime? _datefrom;
        private DateTime? _dateto;
        /// <summary>
        /// Stored apart from the dates, so active can be true while dateto is already in the past.
        /// Nothing here keeps them in step.
        /// </summary>
        private bool _active;
        /// <summary>
        /// original_price and price are independent values. A saving exists only where a caller
        /// subtracts them, for example 100 minus 80 gives 20.
        /// </summary>
        private float _original_price;
        private float _price;
        private string _code;
        private string _description;
        /// <summary>
        /// Only a count. No code here turns months into an end date or checks it against datefrom
        /// and dateto.
        /// </summary>
        private int _months;
        /// <summary>
        /// The three user limits are plain ints with no range check, so negative values can be
        /// stored.
        /// </summary>
        private int _power_users;
        private int _simple_users;
        private int _viewers;
        private bool _odd;

        public int id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }
        public DateTime? datefrom
        {
            get
            {
                return _datefrom;
            }
            set
            {
                _datefrom = value;
            }
        }
        public DateTime? dateto
        {
            get
            {
                return _dateto;
            }
            set
            {
                _dateto = value;
            }
        }
        public bool active
        {
            get
            {
                return _active;
            }
            set
            {
                _active = value;
            }
        }
        public float original_price
        {
            get
            {
                return _original_price;
            }
            set
            {
                _original_price = value;
            }
        }
        public float price
        {
            get
            {
                return _price;
            }
            set
            {
                _price = value;
            }
        }
        public string code
        {
            get
            {
                return _code;
            }
            set
            {
                _code = value;
            }
        }
        public string description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }
        public int months
        {
            get
            {
                return _months;
            }
            set
            {
                _months = value;
            }
        }
        public int power_users
        {
            get
            {
                return _power_users;
            }
            set
            {
                _power_users = value;
            }
        }
        public int simple_users
        {
            get
            {
                return _simple_users;
            }
            set
            {
                _simple_users = value;
            }
        }
        public int viewers
        {
            get
            {
                return _viewers;
            }
            set
            {
                _viewers = value;
            }
        }
        public bool odd
        {
            get
            {
                return _odd;
            }
            set
            {
                _odd = value;
            }
        }
        /// <summary>
        /// Copies every field from the given subscription except odd, which keeps its current
        /// value. The ref modifier is not needed for this, since only the object's members are
        /// read.
        /// </summary>
        public void SetSubscription(ref Subscription subscription)
        {
            // Every member copied is a value type or a string, so after the copy the two objects
            // share no mutable state. A null argument throws NullReferenceException on this first
            // read.
            this.id = subscription.id;
            this.datefrom = subscription.datefrom;
            this.dateto = subscription.dateto;
            this.active = subscription.active;
            this.original_price = subscription.original_price;
            this.price = subscription.price;
            this.code = subscription.code;
            this.description = subscription.description;
            this.months = subscription.months;
            this.power_users = subscription.power_users;
            this.simple_users = subscription.simple_users;
            this.viewers = subscription.viewers;
        }
        /// <summary>
        /// Pushes this object's values into the argument, the reverse of SetSubscription. The id is
        /// never written, since the check below already requires it to be equal.
        /// </summary>
        public void GetSubscription(ref Subscription subscription)
        {
            // Writes back only when both id and code match. Otherwise the argument is left
            // untouched, with no error.
            if (subscription.id == this.id && subscription.code == this.code)
            {
                // Reaching here needs the codes to match by ordinal, case-sensitive equality.
                // "PRO" against "pro" skips the whole copy, while two null codes count as equal.
                subscription.datefrom = this.datefrom;
                subscription.dateto = this.dateto;
                subscription.active = this.active;
                subscription.original_price = this.original_price;
                subscription.price = this.price;
                // The code already matches at this point, so this assignment changes nothing. Like
                // SetSubscription, this copy also skips odd.
                subscription.code = this.code;
                subscription.description = this.description;
                subscription.months = this.months;
                subscription.power_users = this.power_users;
                subscription.simple_users = this.simple_users;
                subscription.viewers = this.viewers;
            }
        }
    }

    /// <summary>
    /// A pricing rule that applies within a unit range (units_from to units_to) and an amount range
    /// (amount_from to amount_to). Whether the bounds are inclusive is decided by the code that
    /// evaluates the rule, not here.
    /// </summary>
    public class SubscriptionPolicy
    {
        private int _policy_id;
        /// <summary>
        /// policy_type and code are free text. Any selection of a policy by type must match the
        /// stored text exactly.
        /// </summary>
        private string _policy_type;
        private string _code;
        private string _description;
        /// <summary>
        /// Nothing checks that units_from is at most units_to, so an inverted range such as 10 to 5
        /// can be stored. Evaluation code then matches nothing or everything, depending on how it
        /// tests.
        /// </summary>
        private int _units_from;
        private int _units_to;
        /// <summary>
        /// The amount bounds are float, so a bound written as 100.10 is held only approximately.
        /// Comparing a decimal amount against it can land just either side of the bound unless both
        /// are converted to the same type first.
        /// </summary>
        private float _amount_from;
        private float _amount_to;
        /// <summary>
        /// price and discount are stored side by side and never combined in this class. Any net
        /// figure is computed by the caller.
        /// </summary>
        private float _price;
        private float _discount;

        public int policy_id
        {
            get
            {
                return _policy_id;
            }
            set
            {
                _policy_id = value;
            }
        }
        public string policy_type
        {
            get
            {
                return _policy_type;
            }
            set
            {
                _policy_type = value;
            }
        }
        public string code
        {
            get
            {
                return _code;
            }
            set
            {
                _code = value;
            }
        }
        public string description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }
        public int units_from
        {
            get
            {
                return _units_from;
            }
            set
            {
                _units_from = value;
            }
        }
        public int units_to
        {
            get
            {
                return _units_to;
            }
            set
            {
                _units_to = value;
            }
        }
        public float amount_from
        {
            get
            {
                return _amount_from;
            }
            set
            {
                _amount_from = value;
            }
        }
        public float amount_to
        {
            get
            {
                return _amount_to;
            }
            set
            {
                _amount_to = value;
            }
        }
        public float price
        {
            get
            {
                return _price;
            }
            set
            {
                _price = value;
            }
        }
        public float discount
        {
            get
            {
                return _discount;
            }
            set
            {
                _discount = value;
            }
        }
    }

    /// <summary>
    /// Holds one supplier group as an active flag, an int id and three text values, with no logic
    /// attached.
    /// </summary>
    public class SupplierGroup
    {
        private bool _supplier_group_active;
        private string _supplier_group_name;
        private string _supplier_group_description;
        private int _supplier_group_id;
        private string _supplier_group_comments;

        /// <summary>
        /// Public names differ from the backing fields. For example, group_code reads the name
        /// field, so queries must alias the group name column to group_code.
        /// </summary>
        public bool active
        {
            get
            {
                return _supplier_group_active;
            }
            set
            {
                _supplier_group_active = value;
            }
        }
        public string group_code
        {
            get
            {
                return _supplier_group_name;
            }
            set
            {
                _supplier_group_name = value;
            }
        }
        public string description
        {
            get
            {
                return _supplier_group_description;
            }
            set
            {
                _supplier_group_description = value;
            }
        }
        /// <summary>
        /// Exposed as group_id while the field carries the supplier_group prefix, so a column named
        /// supplier_group_id does not reach it under default name matching.
        /// </summary>
        public int group_id
        {
            get
            {
                return _supplier_group_id;
            }
            set
            {
                _supplier_group_id = value;
            }
        }
        public string comments
        {
            get
            {
                return _supplier_group_comments;
            }
            set
            {
                _supplier_group_comments = value;
            }
        }
    }

    /// <summary>
    /// The *_chk values are int flags from the filter UI and are read as checked when non-zero.
    /// </summary>
    public class ToolboxCalcFilter
    {
        private int _avg_cost_chk;
        private int _only_accepted_avg_chk;
        private int _best_offer_chk;

        /// <summary>
        /// 0 when unset, so a filter built without a product looks the same as one asking for
        /// product 0.
        /// </summary>
        private int _product_id;
        private int _product_source_id;
        public int product_id
        {
            get
            {
                return _product_id;
            }
            set
            {
                _product_id = value;
            }
        }
        public int product_source_id
        {
            get
            {
                return _product_source_id;
            }
            set
            {
                _product_source_id = value;
            }
        }
        public int avg_cost_chk
        {
            get
            {
                return _avg_cost_chk;
            }
            set
            {
                _avg_cost_chk = value;
            }
        }
        public int only_accepted_avg_chk
        {
            get
            {
                return _only_accepted_avg_chk;
            }
            set
            {
                _only_accepted_avg_chk = value;
            }
        }
        public int best_offer_chk
        {
            get
            {
                return _best_offer_chk;
            }
            set
            {
                _best_offer_chk = value;
            }
        }
    }

    /// <summary>
    /// to centraly get login user data
    /// </summary>
    public static class CurrentProfile
    {
        /// <summary>
        /// Static, so one cache is shared by every request and user of the application domain. Keys
        /// are the trimmed, lower-cased user name, and an entry stays until it is overwritten.
        /// </summary>
        public static Dictionary<string, LoginInfo> usersCache = new Dictionary<string, LoginInfo>();
        /// <summary>
        /// Dictionary does not support concurrent writes, so every access to usersCache inside this
        /// class takes this lock. New code that touches the public dictionary should take it too.
        /// </summary>
        private static readonly object usersCacheLock = new object();
        /// <summary>
        /// Looks up the key exactly as given, so callers must pass the trimmed, lower-cased name.
        /// Returns null both when the key is absent and when it maps to null.
        /// </summary>
        private static LoginInfo GetCachedUser(string username)
        {
            lock (usersCacheLock)
            {
                LoginInfo data;
                return usersCache.TryGetValue(username, out data) ? data : null;
            }
        }
        /// <summary>
        /// Resolution order: no HTTP context gives null, an unauthenticated user gives null, a
        /// cache hit returns the stored object, and otherwise a load is tried. A hit returns the
        /// shared cached instance, so changes a caller makes to it are seen by later requests for
        /// the same user.
        /// </summary>
        public static LoginInfo LoginUser
        {
            get
            {
                // Outside a web request there is no user to resolve, so callers must handle a null
                // result here.
                if (System.Web.HttpContext.Current == null)
                {
                    return null;
                }
                System.Security.Principal.IPrincipal user = System.Web.HttpContext.Current.User;
                // Anonymous requests always get null and never touch the cache.
                if (user.Identity.IsAuthenticated)
                {
                    // Normalised the same way as in setLoginUserData, so "Alice " and "alice"
                    // resolve to one entry. Changing either side alone makes every lookup miss.
                    string username = user.Identity.Name.Trim().ToLower();
                    // A key holding null counts as a miss, so the profile is loaded again rather
                    // than returning null.
                    LoginInfo cached = GetCachedUser(username);
                    // Only this path avoids the database. The first access for each user after the
                    // application domain starts always goes through the load below.
                    if (cached != null)
                    {
                        return cached;
                    }
                    else
                    {
                        // Get User data if from LocalMachine not Cached
                        PersonManager p = new PersonManager(System.Web.HttpContext.Current.GetOwinContext().Get<SELMELIN.Data.Entity.ApplicationDbContext>());
                        // The loader is expected to store the profile through setLoginUserData
                        // under this same normalised name. If it returns true without doing so,
                        // the indexer below throws KeyNotFoundException.
                        if (p.SetLoginUserData(username))
                        {
                            // The lock is taken again because the load ran outside it. Two
                            // requests for the same user can both run the load, and the entry read
                            // here is whichever was stored last.
                            lock (usersCacheLock)
                            {
                                return usersCache[username];
                            }
                        }
                        // A failed load caches nothing, so the next call for this user tries the
                        // database again.
                        return null;
                    }
                }
                // Reached for any identity that is not authenticated.
                return null;
            }
        }
        /// <summary>
        /// Adds or replaces the cached profile for a user. It never returns false; invalid input
        /// throws instead.
        /// </summary>
        public static bool setLoginUserData(string username, LoginInfo data)
        {
            // A blank or whitespace-only name is rejected like null, because after trimming it
            // would become an empty key.
            if (username == null || String.IsNullOrWhiteSpace(username.Trim().ToLower()))
            {
                // Whitespace-only names also throw ArgumentNullException, not ArgumentException,
                // so callers catching by type must catch ArgumentNullException for both cases.
                throw new ArgumentNullException("username can not be null");
            }
            // Refusing null here lets LoginUser treat any non-null cache hit as a complete
            // profile.
            if (data == null)
            {
                throw new ArgumentNullException("LoginInfo data can not be null");
            }
            // Overwrites any existing entry, so this is also how a stale profile is refreshed.
            lock (usersCacheLock)
            {
                // ToLower uses the current culture, so the key for a name depends on the thread's
                // culture. LoginUser builds its key with the same call, so keys agree as long as
                // both run under one culture.
                usersCache[username.Trim().ToLower()] = data;
            }
            // Constant true, so the only failure signal is an exception.
            return true;
        }
    }

    /// <summary>
    /// Fee transaction object, calculated by operator fee configuration
    /// </summary>
    public class TransactionCharge
    {
        public int id { get; set; }
        /// <summary>
        /// quote_id and offer_id are ints here but strings in RunningRequestMain and SearchRequest.
        /// Moving ids between them needs parsing, for example int.Parse("42").
        /// </summary>
        public int quote_id { get; set; }
        public int offer_id { get; set; }
        public string quote_descr { get; set; }

        /// <summary>
        /// The requestor company's name and id are stored separately, and nothing here checks that
        /// they refer to the same company.
        /// </summary>
        public string requestor_company_name { get; set; }
        public int requestor_company_id { get; set; }

        /// <summary>
        /// These amounts are decimal, unlike the float prices in Subscription, so values such as
        /// 0.10 are held exactly. The three are set independently and nothing here derives
        /// charge_amount from the other two.
        /// </summary>
        public decimal offer_accepted_amount { get; set; }
        public decimal fee_percentage { get; set; }
        public decimal charge_amount { get; set; }
        /// <summary>
        /// Non-nullable, so a missing value in the source becomes DateTime.MinValue only if the
        /// mapping allows it; a NULL column makes Dapper fail.
        /// </summary>
        public DateTime resp_date { get; set; }
    }

}
