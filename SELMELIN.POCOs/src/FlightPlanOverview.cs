/*
 * Nests a store's flight plan as a titled date span holding groups of actions. Each action has its
 * own span, a length in days and an integer percent completed. FlightPlanOverviewFilter holds the
 * matching filter criteria.
 */
using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs
{
    public class FlightPlanOverview
    {
        public int store_id { get; set; }
        public string plan_title { get; set; }
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
        public List<FlightPlanActionEventGroup> action_groups { get; set; }
    }

    public class FlightPlanActionEventGroup
    {
        public int group_id { get; set; }
        public string group_title { get; set; }
        public List<FlightPlanActionEvent> group_actions { get; set; }
    }

    public class FlightPlanActionEvent
    {
        public int action_id { get; set; }
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
        public string title { get; set; }
        public int days_length { get; set; }
        public int pct_completed { get; set; }
    }

    /// <summary>
    /// Action and task ids travel as comma-separated strings. Each of these ten fields has a
    /// filter_-prefixed twin of the same type in FlightPlanViewModel.
    /// </summary>
    public class FlightPlanOverviewFilter
    {
        public int store_id { get; set; }
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
        public int grouping_type { get; set; }
        public string action_id_comma_sep { get; set; }
        public string action_description { get; set; }
        public int action_department_id { get; set; }
        public int action_category_id { get; set; }
        public string task_id_comma_sep { get; set; }
        public string task_description { get; set; }
    }

}
