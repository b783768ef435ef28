using System;

namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Logs one search by a person with IP, device info, a single DateTime, the search term and the
    /// search categories kept together in one string.
    /// </summary>
    public class log_search
    {
        public int log_search_id { get; set; }
        public int person_id { get; set; }
        public string ip { get; set; }
        public string device_info { get; set; }
        public DateTime search_date { get; set; }
        public string search_term { get; set; }
        public string search_categories { get; set; }
    }
}
