/*
 * Holds the filter settings for a company task overview together with the task action's id, code
 * and title. It is a plain property bag with no logic, so callers interpret each value.
 */
using System;

namespace SELMELIN.POCOs.Tasks
{
    public class SearchCompanyTasksFiltersOverview
    {
        public int task_action_id { get; set; }
        public string code { get; set; }
        public string title { get; set; }
        /// <summary>
        /// All four date bounds are non-nullable DateTime. When left unset they are
        /// DateTime.MinValue rather than null, so consumers must treat that value as "no bound"
        /// themselves.
        /// </summary>
        public DateTime filter_start_date { get; set; }
        public DateTime filter_end_date { get; set; }
        public DateTime filter_completion_date_from { get; set; }
        public DateTime filter_completion_date_to { get; set; }
        public int filter_priority { get; set; }
        public int filter_status { get; set; }
        public bool filter_feedbacks { get; set; }
        public bool is_read { get; set; }
        public int filter_tab { get; set; }

        public SearchCompanyTasksFiltersOverview()
        {

        }
    }
}
