/*
 * Records one person's review of a task: review_number, review_completed and task_result_status
 * describe it, and review_date gives when it was made, next to the usual audit columns.
 */
using AutoMapper;
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs.Tasks
{
    /// <summary>
    /// One review of a task's result (company_task_review).
    /// </summary>
    public class TaskReview : IObjectWithState
    {
        public int review_id { get; set; }
        public int task_id { get; set; }
        public int person_id { get; set; }
        public int review_number { get; set; }
        public bool review_completed { get; set; }
        public int task_result_status { get; set; }
        public DateTime review_date { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        /// <summary>
        /// [IgnoreMap] keeps State out of AutoMapper mappings.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }
    }
}
