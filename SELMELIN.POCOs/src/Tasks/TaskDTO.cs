/*
 * Carries task data between layers as flat properties, plus display fields such as department,
 * store, schedule and questionnaire titles that Task does not have. It implements
 * IObjectWithState, and its child lists are kept out of AutoMapper mappings. Task's constructor
 * taking a TaskDTO reads a subset of these properties and converts the assignee, comment,
 * eligible-assignee and history lists item by item.
 */
using System;
using System.Collections.Generic;
using AutoMapper;
using BTInfra.Data;

namespace SELMELIN.POCOs.Tasks
{
    public class TaskDTO : IObjectWithState
    {
        public int task_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public int priority { get; set; }
        public int status { get; set; }
        public int assignment_type { get; set; }
        public int department { get; set; }
        public string department_description { get; set; }
        public DateTime? start_date { get; set; }
        public DateTime? deadline { get; set; }
        public DateTime? release_date { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int parent_task_id { get; set; }
        public int company_id { get; set; }
        public string store_description { get; set; }
        public string store_code { get; set; }
        public int store_id { get; set; }
        public bool dropbox_taken { get; set; }
        public bool is_new { get; set; }
        public int completion_number { get; set; }
        public DateTime? visible_from { get; set; }
        public int task_action_header_id { get; set; }
        public string task_action_header_title { get; set; }
        public int schedule_id { get; set; }
        public string schedule_title { get; set; }
        public string employee_code { get; set; }
        public bool is_personal_task { get; set; }
        public bool file_uploaded { get; set; }
        public bool allow_subtask_creation { get; set; }
        public bool allow_main_reassignment { get; set; }
        public bool allow_completion_steping { get; set; }
        public bool is_sent_to_gatekeeper { get; set; }
        public int completion_type { get; set; }
        public string required_file_type { get; set; }
        public int estimated_time { get; set; }
        public int calculated_actual_time { get; set; }
        public int user_actual_time { get; set; }
        public int actual_time { get; set; }

        public bool requires_review { get; set; }
        public string review_roles { get; set; }
        public string quick_response { get; set; }
        public bool has_subtasks { get; set; }
        public int questionnaire_id { get; set; }
        public string questionnaire_title { get; set; }
        /// <summary>
        /// Unlike Task and SearchCompanyTask, State has no IgnoreMap here, so AutoMapper can map
        /// it.
        /// </summary>
        public State State { get; set; }

        /// <summary>
        /// Every list carries IgnoreMap, so a mapped DTO keeps the empty lists from the constructor
        /// until code fills them.
        /// </summary>
        [IgnoreMap]
        public List<RelatedTaskDTO> RelatedTasks { get; set; }
        [IgnoreMap]
        public List<TaskAssigneeDTO> Assignees { get; set; }
        [IgnoreMap]
        public List<TaskCommentDTO> Comments { get; set; }
        [IgnoreMap]
        public List<TaskEligibleAssigneeDTO> ElligibleAssignees { get; set; }
        [IgnoreMap]
        public List<TaskHistoryDTO> Histories { get; set; }
        /// <summary>
        /// Materials holds TaskMaterial, not TaskActionSupportMaterialView as in Task, which is why
        /// the Task constructor does not copy it.
        /// </summary>
        [IgnoreMap]
        public List<TaskMaterial> Materials { get; set; }
        [IgnoreMap]
        public List<TaskFeedback> FeedBacks { get; set; }
        [IgnoreMap]
        public List<TaskRequiredFeedback> RequiredFeedBacks { get; set; }
        /// <summary>
        /// All eight lists start empty rather than null, so callers can add items at once. Code
        /// that assigns null to a list still has to expect null on reading.
        /// </summary>
        public TaskDTO()
        {
            this.Materials = new List<TaskMaterial>();
            this.RelatedTasks = new List<RelatedTaskDTO>();
            this.RequiredFeedBacks = new List<TaskRequiredFeedback>();
            this.Assignees = new List<TaskAssigneeDTO>();
            this.Comments = new List<TaskCommentDTO>();
            this.ElligibleAssignees = new List<TaskEligibleAssigneeDTO>();
            this.FeedBacks = new List<TaskFeedback>();
            this.Histories = new List<TaskHistoryDTO>();
        }
    }
}
