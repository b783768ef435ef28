using AutoMapper;
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs.Tasks
{
    /// <summary>
    /// One logged action on a task (company_task_history); action_type holds a TaskHistoryEnum value.
    /// </summary>
    public class TaskHistory : IObjectWithState
    {
        public int record_id { get; set; }
        public int task_id { get; set; }
        public int person_id { get; set; }
        public DateTime action_date { get; set; }
        public int action_type { get; set; }
        public string extras { get; set; }
        public int company_id { get; set; }
        [IgnoreMap]
        public State State { get; set; }

        public TaskHistory()
        {

        }

        /// <summary>
        /// Copies the matching properties of a TaskHistoryDTO; properties that exist only in the DTO are ignored.
        /// </summary>
        public TaskHistory(TaskHistoryDTO taskHistoryDTO)
        {
            record_id = taskHistoryDTO.record_id;
            task_id = taskHistoryDTO.task_id;
            person_id = taskHistoryDTO.person_id;
            action_date = taskHistoryDTO.action_date;
            action_type = taskHistoryDTO.action_type;
            extras = taskHistoryDTO.extras;
            company_id = taskHistoryDTO.company_id;
            State = taskHistoryDTO.State;
        }
    }
}
