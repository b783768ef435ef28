using AutoMapper;
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs.Tasks
{
    /// <summary>
    /// A file uploaded as feedback on a task (company_task_feedback). file_data is not a column of
    /// that table; the bytes are stored apart under feedback_id.
    /// </summary>
    public class TaskFeedback : IObjectWithState
    {
        public int feedback_id { get; set; }
        public int task_id { get; set; }
        public int person_id { get; set; }
        public string file_extension { get; set; }
        public string file_name { get; set; }
        public byte[] file_data { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        [IgnoreMap]
        public State State { get; set; }
    }
}
