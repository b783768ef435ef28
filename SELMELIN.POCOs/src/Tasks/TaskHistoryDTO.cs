using AutoMapper;
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs.Tasks
{
    /// <summary>
    /// A task history row with the acting person's names and the action's code and description,
    /// read from company_task_history_full.
    /// </summary>
    public class TaskHistoryDTO : IObjectWithState
    {
        public int record_id { get; set; }
        public int task_id { get; set; }
        public int person_id { get; set; }
        public DateTime action_date { get; set; }
        public int action_type { get; set; }
        public string extras { get; set; }
        public int company_id { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        [IgnoreMap]
        public State State { get; set; }
    }
}
