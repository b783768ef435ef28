/*
 * Carries the filter choices for an event chart: a grouping type, a start and end date, a status
 * target type, task ids held in one string, a task description and an event category id.
 */
using System;
using BTInfra.Data;

namespace SELMELIN.POCOs.Magazine.Events
{
    public class EventChartViewModel : IObjectWithState
    {
        public int filter_grouping_type { get; set; }
        public DateTime filter_start_date { get; set; }
        public DateTime filter_end_date { get; set; }
        public int filter_action_status_target_type { get; set; }
       
        public State State { get; set; }
        public string filter_task_id_comma_sep { get; set; }
        public string filter_task_description { get; set; }
        public int filter_event_category_id { get; set; }
    }
    
}
