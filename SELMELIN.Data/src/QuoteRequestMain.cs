/*
 * Describes a quote request with much of QuoteRequest's data under other names and shapes:
 * Startdate and Enddate instead of datefrom and dateto, receiver* instead of notification_*, extra
 * auction group and target members, and lists each paired with a comma-separated string. Dates,
 * times, delivery cost and delivery date stay strings. Every member is plain storage, so this
 * class never keeps a list and its string form in step.
 */
using System;
using System.Collections.Generic;

namespace SELMELIN.Data
{
    public class QuoteRequestMain
    {
        private int _quote_id;
        private string _quote_descr;
        private int _person_id;
        private string _person_name;
        /// <summary>
        /// The request's start and end are text, exposed as Startdate and Enddate rather than
        /// QuoteRequest's datefrom and dateto.
        /// </summary>
        private string _startdate;
        private string _Enddate;
        private string _timefrom;
        private string _timeto;
        private int _delivery_id;
        private string _deliverydescr;
        private string _comments;
        /// <summary>
        /// deliverycostin is text here and in QuoteRequest but an int in QuoteReqDbProcMap.
        /// </summary>
        private string _deliverycostin;
        private string _delivery_date;

        /// <summary>
        /// Extra rules are held twice, as a list and as a comma-separated string; setting
        /// extrarules to ["a", "b"] does not set extrarules_commasep to "a,b".
        /// </summary>
        private List<String> _extrarules;
        private string _extrarules_commasep;
        private int _visiblebestoffer;
        private int _visiblemaxcost;
        /// <summary>
        /// The auction group type, group and subgroup are int ids; only the first two have
        /// descriptions.
        /// </summary>
        private int _auctiongrouptype;
        private string _auctiongrouptypedescr;
        private int _auctiongroup;
        private string _auctiongroupdescr;
        private int _auctionsubgroup;

        /// <summary>
        /// Target companies are int ids here, while QuoteRequest keeps its target companies as
        /// strings, so moving ids between them needs parsing, such as "12" to 12.
        /// </summary>
        private List<Int32> _auctiontargetcompanies;
        private string _auctiontargetcompanies_commasep;
        private int _allowovarqty;
        private int _allowmessaging;
        /// <summary>
        /// QuoteRequest has fields of these same names but exposes them as notification_type and
        /// notification_group.
        /// </summary>
        private int _receivertype;
        private string _receivertypedescr;
        private int _receivergroup;
        private string _receivergroupdescr;

        /// <summary>
        /// As with the extra rules, the int list and the comma-separated string are independent; an
        /// empty list and a null string can be present together.
        /// </summary>
        private List<Int32> _receiverindividuals;
        private string _receiverindividuals_commasep;
        /// <summary>
        /// The on* members are ints, so any value is stored, not only 0 or 1.
        /// </summary>
        private int _onopen;
        private int _onclose;
        private int _onoffer;
        private int _onchangeoffer;

        private int _company_id;
        private string _companydescr;
        private int _replies;
        private int _view_status;
        /// <summary>
        /// The currency id is private here, unlike the public _currency_id field in QuoteRequest.
        /// </summary>
        private int _currency_id;
        private string _ui_source;

        public int quote_id
        {
            get { return _quote_id; }
            set { _quote_id = value; }
        }

        public string quote_descr
        {
            get { return _quote_descr; }
            set { _quote_descr = value; }
        }

        public int person_id
        {
            get { return _person_id; }
            set { _person_id = value; }
        }

        public string requestor
        {
            get { return _person_name; }
            set { _person_name = value; }
        }

        public string Startdate
        {
            get { return _startdate; }
            set { _startdate = value; }
        }

        public string Enddate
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

        public string deliverydescr
        {
            get { return _deliverydescr; }
            set { _deliverydescr = value; }
        }

        public string comments
        {
            get { return _comments; }
            set { _comments = value; }
        }

        public string deliverycostin
        {
            get { return _deliverycostin; }
            set { _deliverycostin = value; }
        }

        public string Deliverydate
        {
            get { return _delivery_date; }
            set { _delivery_date = value; }
        }

        /// <summary>
        /// The getter returns the stored list itself, so a caller that adds to it changes this
        /// object's state; it reads null until set.
        /// </summary>
        public List<String> extrarules
        {
            get { return _extrarules; }
            set { _extrarules = value; }
        }
        /// <summary>
        /// Nothing here derives this string from extrarules; a caller that fills one must also fill
        /// the other if both are read.
        /// </summary>
        public string extrarules_commasep
        {
            get { return _extrarules_commasep; }
            set { _extrarules_commasep = value; }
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

        public int auctiongrouptype
        {
            get { return _auctiongrouptype; }
            set { _auctiongrouptype = value; }
        }

        public string auctiongrouptypedescr
        {
            get { return _auctiongrouptypedescr; }
            set { _auctiongrouptypedescr = value; }
        }

        public int auctiongroup
        {
            get { return _auctiongroup; }
            set { _auctiongroup = value; }
        }

        public string auctiongroupdescr
        {
            get { return _auctiongroupdescr; }
            set { _auctiongroupdescr = value; }
        }

        public int auctionsubgroup
        {
            get { return _auctionsubgroup; }
            set { _auctionsubgroup = value; }
        }

        public List<Int32> auctiontargetcompanies
        {
            get { return _auctiontargetcompanies; }
            set { _auctiontargetcompanies = value; }
        }
        /// <summary>
        /// Stored as given: for ids 3 and 5 the list holds [3, 5], but this string stays null
        /// unless it is set to something like "3,5".
        /// </summary>
        public string auctiontargetcompanies_commasep
        {
            get { return _auctiontargetcompanies_commasep; }
            set { _auctiontargetcompanies_commasep = value; }
        }

        public int allowovarqty
        {
            get { return _allowovarqty; }
            set { _allowovarqty = value; }
        }

        public int allowmessaging
        {
            get { return _allowmessaging; }
            set { _allowmessaging = value; }
        }

        public int receivertype
        {
            get { return _receivertype; }
            set { _receivertype = value; }
        }

        public string receivertypedescr
        {
            get { return _receivertypedescr; }
            set { _receivertypedescr = value; }
        }

        public int receivergroup
        {
            get { return _receivergroup; }
            set { _receivergroup = value; }
        }

        public string receivergroupdescr
        {
            get { return _receivergroupdescr; }
            set { _receivergroupdescr = value; }
        }

        public List<Int32> receiverindividuals
        {
            get { return _receiverindividuals; }
            set { _receiverindividuals = value; }
        }
        /// <summary>
        /// Set independently of receiverindividuals, like the other _commasep members.
        /// </summary>
        public string receiverindividuals_commasep
        {
            get { return _receiverindividuals_commasep; }
            set { _receiverindividuals_commasep = value; }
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

        public int company_id
        {
            get { return _company_id; }
            set { _company_id = value; }
        }

        public string companydescr
        {
            get { return _companydescr; }
            set { _companydescr = value; }
        }

        public int replies
        {
            get { return _replies; }
            set { _replies = value; }
        }

        /// <summary>
        /// view_status is an int with no range check; QuoteRequest has a member with the same name
        /// and type.
        /// </summary>
        public int view_status
        {
            get { return _view_status; }
            set { _view_status = value; }
        }

        public int currency_id
        {
            get { return _currency_id; }
            set { _currency_id = value; }
        }

        public string ui_source
        {
            get { return _ui_source; }
            set { _ui_source = value; }
        }
    }
}
