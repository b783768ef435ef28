/*
 * Carries the filter values for a task list query as plain settable properties with no logic. A
 * default-constructed instance holds null strings, zero integers, false flags, and
 * DateTime.MinValue in both date bounds.
 */
using System;

namespace SELMELIN.POCOs.Tasks
{
    public class MyTasksFilters
    {
        public string filter_task_code_title { get; set; }
        public int filter_task_date_type { get; set; }
        public DateTime filter_date_from { get; set; }
        public DateTime filter_date_to { get; set; }
        public string filter_action_code_title { get; set; }
        public int filter_priority { get; set; }
        public string filter_department { get; set; }
        public string filter_category{ get; set; }
        public int filter_task_type { get; set; }
        public bool current_store_only { get; set; }

        public MyTasksFilters()
        {

        }
    }
}
