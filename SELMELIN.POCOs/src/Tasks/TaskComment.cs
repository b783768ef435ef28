using AutoMapper;
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs.Tasks
{
    /// <summary>
    /// A comment written on a task (company_task_comment); type_id and type_name tell the
    /// kind of comment, such as a not-doable reason.
    /// </summary>
    public class TaskComment : IObjectWithState
    {
        public int record_id { get; set; }
        public int task_id { get; set; }
        public int person_id { get; set; }
        public string comment { get; set; }
        public int type_id { get; set; }
        public string type_name { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        [IgnoreMap]
        public State State { get; set; }

        public TaskComment()
        {

        }

        /// <summary>
        /// Copies the matching properties of a TaskCommentDTO; properties that exist only in the DTO are ignored.
        /// </summary>
        public TaskComment(TaskCommentDTO taskCommentDTO)
        {
            record_id = taskCommentDTO.record_id;
            task_id = taskCommentDTO.task_id;
            person_id = taskCommentDTO.person_id;
            comment = taskCommentDTO.comment;
            type_id = taskCommentDTO.type_id;
            type_name = taskCommentDTO.type_name;
            create_date = taskCommentDTO.create_date;
            create_user = taskCommentDTO.create_user;
            last_update = taskCommentDTO.last_update;
            last_user = taskCommentDTO.last_user;
            company_id = taskCommentDTO.company_id;
            State = taskCommentDTO.State;
        }
    }
}
