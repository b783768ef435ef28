/*
 * Data for an event Gantt chart: a date range and a list of rows. Each row holds series of bars,
 * and each bar can nest further bars through sub_series. EventUpdateDatesRequest carries new start
 * and end dates for one task action.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
namespace SELMELIN.POCOs.Magazine.Events
{
    public class EventGanttChart
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        public List<EventGanttChartItem> ganntChartItems { get; set; }

        /// <summary>
        /// A new chart starts with both dates at the current UTC time, a zero-length range, and an
        /// empty, non-null item list. Callers can add rows without a null check.
        /// </summary>
        public EventGanttChart()
        {
            StartDate = DateTime.UtcNow; 
            EndDate = DateTime.UtcNow; 
            ganntChartItems = new List<EventGanttChartItem>();
        }
    }

    public class EventGanttChartItem
    {
        public int id { get; set; }
        public int parent_id { get; set; } 
        public string name { get; set; }
        
        public int order { get; set; }

        /// <summary>
        /// Unlike the chart's item list, series is not created by any constructor and is null until
        /// assigned.
        /// </summary>
        public List<EventItemSeriesDetails> series { get; set; }
    }

    public class EventItemSeriesDetails
    {
        public int id { get; set; }
        public int task_action_id { get; set; }
        public int task_id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// start and end are strings, not DateTime, so no date type or format is enforced here.
        /// </summary>
        public string start { get; set; }
        public string end { get; set; }
        public string color { get; set; }

        public string  title { get; set; }
        public string link { get; set; }
        
        public string user_name { get; set; }
        
        public string user_avatar { get; set; }

        public int base_schedule_action_id { get; set; }

        public int iteration_number { get; set; }

        public string stores_description { get; set; }

        public List<EventItemSeriesDetails> sub_series { get; set; }
         
    }

    public class EventUpdateDatesRequest
    {
        public int task_action_id { get; set; } 
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
    }
}
