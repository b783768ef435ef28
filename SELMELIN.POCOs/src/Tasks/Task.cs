/*
 * Models a task for data-contract serialization and AutoMapper mapping. It also carries state
 * tracking through IObjectWithState. Scalar columns are mapped, while display-only fields and
 * child collections carry IgnoreMap and must be filled by hand. The constructor taking a TaskDTO
 * is that manual path: it copies a fixed subset of scalars, replaces missing dates with
 * DateTime.MinValue, and rebuilds the assignee, comment, eligible-assignee and history lists
 * through their DTO-converting constructors. Feedback lists are copied by reference per item.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web;

namespace SELMELIN.POCOs.Tasks
{
    /// <summary>
    /// With DataContract present, data contract serializers write only DataMember properties.
    /// State, chosen_assignees, RequiredFeedBacks, Reviews, Reviewers, Histories and Reminders are
    /// therefore not written.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Task : IObjectWithState
    {
        [DataMember]
        public int task_id { get; set; }

        [DataMember]
        public string title { get; set; }

        [DataMember]
        public string description { get; set; }

        [DataMember]
        public string limitations { get; set; }

        [DataMember]
        public int status { get; set; }

        [DataMember]
        public int assignment_type { get; set; }

        [DataMember]
        public int priority { get; set; }

        [DataMember]
        public string tags { get; set; }

        [DataMember]
        public DateTime? start_date { get; set; }

        [DataMember]
        public DateTime? deadline { get; set; }

        [DataMember]
        public DateTime? release_date { get; set; }

        [DataMember]
        public DateTime create_date { get; set; }

        [DataMember]
        public int create_user { get; set; }

        [DataMember]
        public DateTime last_update { get; set; }

        [DataMember]
        public int last_user { get; set; }

        [DataMember]
        public int company_id { get; set; }

        [DataMember]
        public int task_action_header_id { get; set; }

        [DataMember]
        public int parent_task_id { get; set; }

        [DataMember]
        public int completion_number { get; set; }

        [DataMember]
        public int department { get; set; }

        [DataMember]
        public int completion_type { get; set; }

        [DataMember]
        public DateTime? visible_from { get; set; }

        [DataMember]
        public string required_file_type { get; set; }

        [DataMember]
        public int store_id { get; set; }

        [DataMember]
        public string store_description { get; set; }

        [DataMember]
        public int questionnaire_id { get; set; }

        [DataMember]
        public bool allow_main_reassignment { get; set; }

        [DataMember]
        public bool allow_subtask_creation { get; set; }

        [DataMember]
        public bool allow_completion_steping { get; set; }

        [DataMember]
        public bool dropbox_taken { get; set; }

        [DataMember]
        public bool file_uploaded { get; set; }

        [DataMember]
        public bool is_personal_task { get; set; }

        [DataMember]
        public bool is_new { get; set; }

        [DataMember]
        public bool is_pinned { get; set; }

        /// <summary>
        /// From here, properties marked IgnoreMap are skipped by AutoMapper, so any mapping leaves
        /// them at their defaults and code must set them separately.
        /// </summary>
        [DataMember]
        [IgnoreMap]
        public string full_name_of_create_user { get; set; }

        [DataMember]
        [IgnoreMap]
        public string roles_description { get; set; }

        [DataMember]
        [IgnoreMap]
        public int assignee_person_id { get; set; }

        [DataMember]
        [IgnoreMap]
        public bool is_sent_to_gatekeeper { get; set; }

        [DataMember]
        [IgnoreMap]
        public string image { get; set; }

        [DataMember]
        [IgnoreMap]
        public string full_name_of_assignee { get; set; }

        [DataMember]
        [IgnoreMap]
        public int feedback_id { get; set; }

        [DataMember]
        [IgnoreMap]
        public string feedback_filename { get; set; }

        /// <summary>
        /// This has IgnoreMap but no DataMember, so it is neither mapped nor serialized by the data
        /// contract.
        /// </summary>
        [IgnoreMap]
        public List<int> chosen_assignees { get; set; }

        [DataMember]
        [IgnoreMap]
        public bool assigned_to_me { get; set; }

        [DataMember]
        [IgnoreMap]
        public bool working_today { get; set; }

        [DataMember]
        [IgnoreMap]
        public bool all_users { get; set; }

        [DataMember]
        [IgnoreMap]
        public bool is_not_subtask { get; set; }

        [DataMember]
        [IgnoreMap]
        public bool add_from_calendar { get; set; }

        [DataMember]
        [IgnoreMap]
        public int task_frequency { get; set; }

        [DataMember]
        [IgnoreMap]
        public string task_assignee_role { get; set; }

        [DataMember]
        [IgnoreMap]
        public int role_total_tasks { get; set; }

        [DataMember]
        [IgnoreMap]
        public int role_completed_tasks { get; set; }

        [DataMember]
        [IgnoreMap]
        public string task_action_name { get; set; }

        [DataMember]
        [IgnoreMap]
        public string task_action_description { get; set; }

        /// <summary>
        /// State is copied from the DTO only by the TaskDTO constructor; AutoMapper ignores it and
        /// the data contract does not include it.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        [DataMember]
        [IgnoreMap]
        public List<TaskAssignee> Assignees { get; set; }

        [DataMember]
        [IgnoreMap]
        public List<TaskComment> Comments { get; set; }

        [DataMember]
        [IgnoreMap]
        public List<TaskEligibleAssignee> ElligibleAssignees { get; set; }

        [DataMember]
        [IgnoreMap]
        public List<TaskAssigneeRoleStatistics> AssigneeRoleStatistics { get; set; }

        [DataMember]
        [IgnoreMap]
        public List<TaskFeedback> FeedBacks { get; set; }

        [DataMember]
        [IgnoreMap]
        public List<TaskFollower> Followers { get; set; }

        [DataMember]
        [IgnoreMap]
        public List<TaskManagerAssignee> ManagerAssignees { get; set; }

        [DataMember]
        [IgnoreMap]
        public List<TaskActionSupportMaterialView> Materials { get; set; }

        /// <summary>
        /// These five lists have IgnoreMap and no DataMember, so they exist only in memory and are
        /// dropped by data contract serialization.
        /// </summary>
        [IgnoreMap]
        public List<TaskRequiredFeedback> RequiredFeedBacks { get; set; }

        [IgnoreMap]
        public List<TaskReview> Reviews { get; set; }

        [IgnoreMap]
        public List<TaskReviewer> Reviewers { get; set; }

        [IgnoreMap]
        public List<TaskHistory> Histories { get; set; }

        [IgnoreMap]
        public List<TaskReminder> Reminders { get; set; }

        [DataMember]
        public int estimated_time { get; set; }

        /// <summary>
        /// Unlike estimated_time and user_actual_time, calculated_actual_time is ignored by
        /// AutoMapper; only the TaskDTO constructor fills it.
        /// </summary>
        [DataMember]
        [IgnoreMap]
        public int calculated_actual_time { get; set; }

        [DataMember]
        public int user_actual_time { get; set; }

        [DataMember]
        public int task_template_id { get; set; }

        [DataMember]
        public bool requires_review { get; set; }

        [DataMember]
        public bool has_different_assignee { get; set; }

        [IgnoreMap]
        [DataMember]
        public string person_description { get; set; }

        [DataMember]
        public int task_type { get; set; }

        [DataMember]
        public int created_by_answer_id { get; set; }

        [DataMember]
        public int base_task_template_id { get; set; }

        [DataMember]
        public string quick_response { get; set; }

        /// <summary>
        /// Leaves every list property null; only the TaskDTO constructor creates the lists.
        /// </summary>
        public Task()
        {

        }
        /// <summary>
        /// Properties not assigned here keep their defaults even when TaskDTO has a matching
        /// property, for example is_new, is_personal_task, file_uploaded, questionnaire_id,
        /// quick_response, store_description and is_sent_to_gatekeeper. Lists the constructor does
        /// not create (Followers, Reviews, Reviewers, Reminders, ManagerAssignees,
        /// AssigneeRoleStatistics) stay null.
        /// </summary>
        public Task(TaskDTO taskDTO)
        {
            this.task_id = taskDTO.task_id;
            this.title = taskDTO.title;
            this.description = taskDTO.description;
            this.status = taskDTO.status;
            this.assignment_type = taskDTO.assignment_type;
            this.priority = taskDTO.priority;
            this.release_date = taskDTO.release_date;
            this.create_date = taskDTO.create_date;
            this.create_user = taskDTO.create_user;
            this.last_update = taskDTO.last_update;
            this.last_user = taskDTO.last_user;
            this.completion_number = taskDTO.completion_number;
            this.department = taskDTO.department;
            this.State = taskDTO.State;
            this.completion_type = taskDTO.completion_type;
            this.task_action_header_id = taskDTO.task_action_header_id;
            this.required_file_type = taskDTO.required_file_type;
            this.estimated_time = taskDTO.estimated_time;
            this.calculated_actual_time = taskDTO.calculated_actual_time;
            this.user_actual_time = taskDTO.user_actual_time;
            this.requires_review = taskDTO.requires_review;
            this.allow_subtask_creation = taskDTO.allow_subtask_creation;
            this.allow_main_reassignment = taskDTO.allow_main_reassignment;
            this.allow_completion_steping = taskDTO.allow_completion_steping;
            // A missing date becomes new DateTime(), which is DateTime.MinValue (0001-01-01
            // 00:00). For example, a DTO with start_date null yields start_date.HasValue true with
            // that minimum value, so these three nullable properties are never null after this
            // constructor.
            if (taskDTO.start_date.HasValue == false)
            {
                this.start_date = new DateTime();
            }
            else
            {
                this.start_date = taskDTO.start_date;
            }
            if (taskDTO.deadline.HasValue == false)
            {
                this.deadline = new DateTime();
            }
            else
            {
                this.deadline = taskDTO.deadline;
            }
            if (taskDTO.visible_from.HasValue == false)
            {
                this.visible_from = new DateTime();
            }
            else
            {
                this.visible_from = taskDTO.visible_from;
            }
            this.company_id = taskDTO.company_id;
            this.parent_task_id = taskDTO.parent_task_id;
            this.dropbox_taken = taskDTO.dropbox_taken;
            this.store_id = taskDTO.store_id;
            // These have no source in TaskDTO and are set to empty strings, so they are never null
            // after this constructor.
            this.limitations = string.Empty;
            this.tags = string.Empty;

            // All seven lists are created before the copy loops, so each is non-null even when the
            // DTO's matching list is null.
            this.Comments = new List<TaskComment>();
            this.Histories = new List<TaskHistory>();
            this.Assignees = new List<TaskAssignee>();
            this.ElligibleAssignees = new List<TaskEligibleAssignee>();
            // Materials stays empty here: TaskDTO.Materials holds TaskMaterial items, a different
            // type that is not converted.
            this.Materials = new List<TaskActionSupportMaterialView>();
            this.FeedBacks = new List<TaskFeedback>();
            this.RequiredFeedBacks = new List<TaskRequiredFeedback>();

            // TaskDTO's own constructor creates its lists, but the setters can still assign null,
            // so each list is checked before it is iterated.
            if (taskDTO.Assignees != null)
            {
                foreach (var assigneeDTO in taskDTO.Assignees)
                {
                    // Each element goes through that type's constructor taking the DTO, producing
                    // a new object rather than sharing the DTO instance.
                    this.Assignees.Add(new TaskAssignee(assigneeDTO));
                }
            }
            if (taskDTO.Comments != null)
            {
                foreach (var commentDTO in taskDTO.Comments)
                {
                    this.Comments.Add(new TaskComment(commentDTO));
                }
            }
            if (taskDTO.ElligibleAssignees != null)
            {
                foreach (var eligibleAssigneeDTO in taskDTO.ElligibleAssignees)
                {
                    this.ElligibleAssignees.Add(new TaskEligibleAssignee(eligibleAssigneeDTO));
                }
            }
            if (taskDTO.Histories != null)
            {
                foreach (var historyDTO in taskDTO.Histories)
                {
                    this.Histories.Add(new TaskHistory(historyDTO));
                }
            }
            // FeedBacks and RequiredFeedBacks use the same item types in both classes, so the item
            // instances are shared with the DTO and a change through one object shows in the
            // other.
            if (taskDTO.FeedBacks != null)
            {
                foreach (var FeedBackDTO in taskDTO.FeedBacks)
                {
                    this.FeedBacks.Add(FeedBackDTO);
                }
            }
            if (taskDTO.RequiredFeedBacks != null)
            {
                foreach (var RequiredFeedBackDTO in taskDTO.RequiredFeedBacks)
                {
                    this.RequiredFeedBacks.Add(RequiredFeedBackDTO);
                }
            }
        }
    }
}
