using AutoMapper;
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs.Tasks
{
    /// <summary>
    /// A file type that a task requires as feedback, with the minimum count (company_task_required_feedback).
    /// </summary>
    public class TaskRequiredFeedback : IObjectWithState
    {
        public int record_id { get; set; }
        public int task_id { get; set; }
        public int min_required_count { get; set; }
        public int file_type { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        [IgnoreMap]
        public State State { get; set; }
    }
}
