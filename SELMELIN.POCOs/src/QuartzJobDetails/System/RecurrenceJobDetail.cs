/*
 * Carries a target id and an optional recurrence end time in a serializable form. The
 * parameterless constructor leaves target_id at 0 and end_recurrence_at at null.
 */
using System;

namespace SELMELIN.POCOs.QuartzJobDetails.System
{
    [Serializable]
    public class RecurrenceJobDetail
    {
        #region Properties
        public int target_id { get; set; }
        public DateTime? end_recurrence_at { get; set; } 
        #endregion

        public RecurrenceJobDetail()
        {

        }

        public RecurrenceJobDetail(int targetID, DateTime? end_at)
        {
            target_id = targetID;
            end_recurrence_at = end_at;
        }
    }
}
