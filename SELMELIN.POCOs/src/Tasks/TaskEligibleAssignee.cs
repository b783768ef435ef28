using AutoMapper;
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs.Tasks
{
    /// <summary>
    /// A person who may take a task (company_task_eligible_assignee).
    /// </summary>
    public class TaskEligibleAssignee : IObjectWithState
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

        public TaskEligibleAssignee()
        {

        }

        /// <summary>
        /// Copies the matching properties of a TaskEligibleAssigneeDTO; properties that exist only in the DTO are ignored.
        /// </summary>
        public TaskEligibleAssignee(TaskEligibleAssigneeDTO taskEligibleAssigneeDTO)
        {
            record_id = taskEligibleAssigneeDTO.record_id;
            task_id = taskEligibleAssigneeDTO.task_id;
            person_id = taskEligibleAssigneeDTO.person_id;
            create_date = taskEligibleAssigneeDTO.create_date;
            create_user = taskEligibleAssigneeDTO.create_user;
            last_update = taskEligibleAssigneeDTO.last_update;
            last_user = taskEligibleAssigneeDTO.last_user;
            company_id = taskEligibleAssigneeDTO.company_id;
            State = taskEligibleAssigneeDTO.State;
        }
    }
}
