/*
 * Flattens one assignee-role row, its task action and task action task, and the task's own fields
 * into a single record. It also carries per-role statistics and support materials, and implements
 * IObjectWithState to carry a State. Its dates are non-nullable, unlike Task's, and none of its
 * properties carry AutoMapper attributes. The empty constructor sets nothing, so strings and both
 * lists start null.
 */
using BTInfra.Data;
using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs.Tasks
{
    public class TeamTaskGroupedDTO : IObjectWithState
    {

        public string task_assignee_role_description { get; set; }
        public int task_assignee_role_id { get; set; }
        public int task_action_id { get; set; }
        public string task_action_title { get; set; }
        public int task_action_task_id { get; set; }
        public string task_action_task_title { get; set; }
        public string task_action_task_description { get; set; }
        public int task_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public int department { get; set; }
        public int status { get; set; }
        public int parent_task_id { get; set; }
        public int estimated_time { get; set; }
        public int completion_number { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public bool is_new { get; set; }
        public int company_id { get; set; }
        /// <summary>
        /// These three dates are non-nullable DateTime, so a missing value reads as
        /// DateTime.MinValue, the same value Task's TaskDTO constructor uses for absent dates.
        /// </summary>
        public DateTime start_date { get; set; }
        public DateTime deadline { get; set; }
        public DateTime visible_from { get; set; }
        public bool allow_main_reassignment { get; set; }
        public bool allow_subtask_creation { get; set; }
        public int priority { get; set; }
        public bool requires_review { get; set; }
        public int task_type { get; set; }
        public int store_id { get; set; }
        public string person_description { get; set; }
        public string assignee_username { get; set; }
        public int assignee_person_id { get; set; }
        public int assignment_type { get; set; }
        public int completion_type { get; set; }
        public bool dropbox_taken { get; set; }
        public bool is_sent_to_gatekeeper { get; set; }
        public string required_file_type { get; set; }
        public bool file_uploaded { get; set; }
        public bool is_personal_task { get; set; }
        public int base_task_template_id { get; set; }
        public bool front_end_created { get; set; }
        public string roles_description { get; set; }
        public string image { get; set; }
        public bool is_task_grouped { get; set; }
        public string full_name_of_create_user { get; set; }
        public int reassign_user { get; set; }
        public string quick_response { get; set; }

        /// <summary>
        /// Both lists are null until assigned, since the constructor does not create them.
        /// Consumers must check for null before iterating.
        /// </summary>
        public List<TaskAssigneeRoleStatistics> AssigneeRoleStatistics { get; set; }
        public List<TaskActionSupportMaterialView> Materials { get; set; }
        /// <summary>
        /// State has no IgnoreMap here, so if this type is mapped with AutoMapper, State is
        /// included.
        /// </summary>
        public State State { get; set; }

        public TeamTaskGroupedDTO()
        {

        }
    }
}
