using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;

namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Places a title in a per-company chart. parent_id points to another title, and each title has
    /// daily, monthly and yearly decimal limits plus three bool flags.
    /// </summary>
    public class company_titles_chart
    {
        public int title_id { get; set; }
        public int parent_id { get; set; }
        public int company_id { get; set; }
        public decimal max_day { get; set; }
        public decimal max_month { get; set; }
        public decimal max_year { get; set; }
        public bool canoveride { get; set; }
        public bool cantransactover { get; set; }
        public bool mustapproved { get; set; }
        /// <summary>
        /// The audit fields are strings, not DateTime values.
        /// </summary>
        public string last_update { get; set; }
        public string last_user { get; set; }
        public int chart_id { get; set; }
    }
}
