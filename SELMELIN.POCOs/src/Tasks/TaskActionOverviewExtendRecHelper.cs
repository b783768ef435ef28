/*
 * Small date holders. The first has a schedule description, a planned publish window and a
 * recurrence end. The second is a slimmer publish pair. The third pairs an action id with a new
 * date. The fourth is a publish window set through its constructor.
 */
using System;

namespace SELMELIN.POCOs.Tasks
{
    public class TaskActionOverviewExtendRecHelper
    {
        public string current_schedule_description { get; set; }
        public DateTime current_planned_last_publish_start { get; set; }
        public DateTime current_planned_last_publish_end { get; set; }
        public DateTime current_end_recurrence { get; set; }
    }

    /// <summary>
    /// Repeats only the two planned publish fields of TaskActionOverviewExtendRecHelper.
    /// </summary>
    public class TAOERHelper
    {
        public DateTime current_planned_last_publish_start { get; set; }
        public DateTime current_planned_last_publish_end { get; set; }
    }

    public class TAOERRecalcHelper
    {
        public int actionID { get; set; }
        public DateTime newLastRecDate { get; set; }
    }
    public class TAOERRecalcHelperPublishInfo 
    {
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
        /// <summary>
        /// The arguments are copied as given and not ordered, and the public setters still allow
        /// later changes.
        /// </summary>
        public TAOERRecalcHelperPublishInfo(DateTime startDate, DateTime endDate)
        {
            start_date = startDate;
            end_date = endDate;
        }
    }
}
