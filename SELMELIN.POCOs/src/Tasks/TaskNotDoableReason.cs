using AutoMapper;
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs.Tasks
{
    /// <summary>
    /// A reason given when a task cannot be done (company_task_not_doable_reason).
    /// </summary>
    public class TaskNotDoableReason : IObjectWithState
    {
        public int row_id { get; set; }
        public int task_id { get; set; }
        public int person_id { get; set; }
        public int comment_id { get; set; }
        public DateTime create_date { get; set; }
        public string reason { get; set; }
        [IgnoreMap]
        public State State { get; set; }
    }
}
