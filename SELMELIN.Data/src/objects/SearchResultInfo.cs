/*
 * Record of a chosen search result: the item id, its SearchCategoryEnum category and link, the
 * time of the choice, the caller's ip and device text, and the person id.
 */
using System;

namespace SELMELIN.Data.objects
{
    public class SearchResultInfo
    {
        private int _selection_item_id;
        private SearchCategoryEnum _selection_item_category;
        private string _selection_item_link;
        private DateTime _selection_date;
        private string _ip;
        private string _device_info;
        private int _person_id;

        public SearchResultInfo()
        {
            selection_item_id = 0;
            // The category starts at SearchCategoryEnum.All until a specific one is set.
            selection_item_category = SearchCategoryEnum.All;
            // selection_date takes the local DateTime.Now at construction, so it marks when the
            // object was built unless it is overwritten.
            selection_date = DateTime.Now;
            person_id = 0;
            // Strings start empty rather than null, so they can be joined or stored without a null
            // check.
            selection_item_link = string.Empty;
            ip = string.Empty;
            device_info = string.Empty;
        }
        public int selection_item_id { get { return _selection_item_id; } set { _selection_item_id = value; } }
        public SearchCategoryEnum selection_item_category { get { return _selection_item_category; } set { _selection_item_category = value; } }
        public string selection_item_link { get { return _selection_item_link; } set { _selection_item_link = value; } }
        public DateTime selection_date { get { return _selection_date; } set { _selection_date = value; } }
        public string ip { get { return _ip; } set { _ip = value; } }
        public string device_info { get { return _device_info; } set { _device_info = value; } }
        public int person_id { get { return _person_id; } set { _person_id = value; } }
    }
}
