/*
 * Record of one search request: the term, the categories searched, the caller's ip and device
 * text, the time and the person id.
 */
using System;
using System.Collections.Generic;

namespace SELMELIN.Data.objects
{
    public class SearchInfo
    {
        private string _search_term;
        private List<SearchCategoryEnum> _search_categories;
        private string _ip;
        private string _device_info;
        private DateTime _search_date;
        private int _person_id;

        /// <summary>
        /// The constructor assigns through the properties, which store straight into the private
        /// fields, so no string or list starts null.
        /// </summary>
        public SearchInfo()
        {
            person_id = 0;
            // DateTime.Now is the local time when the object is built, not when the search runs.
            search_date = DateTime.Now;
            search_categories = new List<SearchCategoryEnum>();
            search_term = string.Empty;
            ip = string.Empty;
            device_info = string.Empty;
        }
        public string search_term { get { return _search_term; } set { _search_term = value; } }
        public List<SearchCategoryEnum> search_categories { get { return _search_categories; } set { _search_categories = value; } }
        public string ip { get { return _ip; } set { _ip = value; } }
        public string device_info { get { return _device_info; } set { _device_info = value; } }
        public DateTime search_date { get { return _search_date; } set { _search_date = value; } }
        public int person_id { get { return _person_id; } set { _person_id = value; } }
    }
}
