/*
 * Carries the filter values for a team task list. It has the same fields as MyTasksFilters plus
 * assignee text, status and an assigned-by-me filter. A default-constructed instance has null
 * strings, zero integers, false, and DateTime.MinValue in both date bounds.
 */
using System;

namespace SELMELIN.POCOs.Tasks
{
    public class TeamTasksFilters
    {
        public string filter_task_code_title { get; set; }
        public string filter_task_assignee_code_title { get; set; }
        public int filter_task_status { get; set; }
        public int filter_task_date_type { get; set; }
        public DateTime filter_date_from { get; set; }
        public DateTime filter_date_to { get; set; }
        public string filter_action_code_title { get; set; }
        public int filter_priority { get; set; }
        public string filter_department { get; set; }
        public string filter_category { get; set; }
        /// <summary>
        /// This is an int, not a bool like current_store_only, so callers can pass values other
        /// than 0 and 1; this class does not define their meaning.
        /// </summary>
        public int filter_assign_by_me { get; set; }
        public int filter_task_type { get; set; }
        public bool current_store_only { get; set; }

        public TeamTasksFilters()
        {

        }
    }
}
