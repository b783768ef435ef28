/*
 * Links a person to a task as its reviewer, with creation and last-update audit columns. It holds
 * no result; TaskReview keeps review outcomes.
 */
using AutoMapper;
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs.Tasks
{
    /// <summary>
    /// A person who reviews a task (company_task_reviewer).
    /// </summary>
    public class TaskReviewer : IObjectWithState
    {
        public int record_id { get; set; }
        public int task_id { get; set; }
        public int person_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        [IgnoreMap]
        public State State { get; set; }
    }
}
