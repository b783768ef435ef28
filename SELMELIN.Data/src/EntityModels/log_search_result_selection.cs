using System;

namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Logs which search result a person picked, with IP, device info, a DateTime, and the item's
    /// id, int category and link. Note that log_search keeps categories as a string, not an int.
    /// </summary>
    public class log_search_result_selection
    {
        public int log_search_result_selection_id { get; set; }
        public int person_id { get; set; }
        public string ip { get; set; }
        public string device_info { get; set; }
        public DateTime selection_date { get; set; }
        public int selection_item_id { get; set; }
        public int selection_item_category { get; set; }
        public string selection_item_link { get; set; }
    }
}
