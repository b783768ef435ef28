using AutoMapper;
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs.Tasks
{
    /// <summary>
    /// A person who manages a task as well as being assigned to it.
    /// </summary>
    public class TaskManagerAssignee : IObjectWithState
    {
        public int record_id { get; set; }
        public int task_id { get; set; }
        public int person_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_date { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        [IgnoreMap]
        public State State { get; set; }
    }
}
