/*
 * Models a Gantt chart as a date window holding named rows. Each row is a list of bars, and each
 * bar can nest further bars through sub_series.
 */
using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs
{
    public class GanttChart
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public List<GanttChartItem> ganntChartItems { get; set; }

        public GanttChart()
        {
            // Both bounds start at the current UTC time, taken in two separate reads, and the item
            // list starts empty so rows can be added at once.
            this.StartDate = DateTime.UtcNow;
            this.EndDate = DateTime.UtcNow;
            this.ganntChartItems = new List<GanttChartItem>();
        }
    }

    public class GanttChartItem
    {
        public string name { get; set; }
        public List<ItemSeriesDetails> series { get; set; }
    }

    public class ItemSeriesDetails
    {
        public int id { get; set; }
        public int task_action_id { get; set; }
        public int task_id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// start and end are strings, not DateTime, so their format is set by whatever code fills
        /// them.
        /// </summary>
        public string start { get; set; }
        public string end { get; set; }
        public string color { get; set; }
        public string title { get; set; }
        public string link { get; set; }
        public string user_name { get; set; }
        public string user_avatar { get; set; }
        public int base_schedule_action_id { get; set; }
        public int iteration_number { get; set; }
        public string stores_description { get; set; }
        /// <summary>
        /// Uses the same type recursively; a null sub_series and an empty one are different states.
        /// </summary>
        public List<ItemSeriesDetails> sub_series { get; set; }
    }
}
