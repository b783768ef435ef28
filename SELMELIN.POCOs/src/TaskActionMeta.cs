/*
 * Groups the data transfer shapes for a task action. TaskActionDTO pairs the TaskAction header
 * with TaskActionMeta. TaskActionMeta gathers the department, category and schedule as id and
 * description pairs, plus lists of value and text options for reviewers, reassigners, targets and
 * questionnaires. TaskActionAssignmentSelectedDTO carries one selected assignment as area, store,
 * person and role ids with their codes and descriptions.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs
{
    //Final object to send to client side
    public class TaskActionDTO
    {
        public TaskAction Header { get; set; }
        public TaskActionMeta HeaderMeta { get; set; }
    }

    public class TaskActionMeta
    {
        public TaskDepartmentDTO department { get; set; }
        public TaskCategoryDTO category { get; set; }
        public TaskScheduleDTO schedule { get; set; }

        public List<TaskReviewerDTO> reviewersDTO { get; set; }
        public List<TaskReAssignerDTO> reassignersDTO { get; set; }
        public List<TaskBuildTargetDTO> targetsDTO { get; set; }

        public List<TaskActionTaskQuestionnairesMeta> questionnairesMeta { get; set; }
        public List<TaskActionTaskQuestionnairesMeta> questionnairesTeamPVRMeta { get; set; }
    }

    public class TaskBuildTargetDTO
    {
        /// <summary>
        /// value is a string here and in TaskReAssignerDTO but an int in TaskReviewerDTO and
        /// TaskActionTaskQuestionnairesMeta, so client code must not assume one key type across
        /// these option lists.
        /// </summary>
        public string value { get; set; }
        public string text { get; set; }
    }

    public class TaskDepartmentDTO
    {
        public int id { get; set; }
        public string description { get; set; }
    }

    public class TaskCategoryDTO
    {
        public int id { get; set; }
        public string description { get; set; }
    }

    public class TaskScheduleDTO
    {
        public int id { get; set; }
        public string description { get; set; }
    }

    public class TaskReviewerDTO
    {
        public int value { get; set; }
        public string text { get; set; }
    }

    public class TaskReAssignerDTO
    {
        public string value { get; set; }
        public string text { get; set; }
    }

    public class TaskActionTaskQuestionnairesMeta
    {
        public int value { get; set; }
        public string text { get; set; }
    }

	public class TaskActionAssignmentSelectedDTO
	{
		public int store_area_id { get; set; }
		public string store_area_code { get; set; }
		public string store_area_description { get; set; }

		public int store_id { get; set; }
		public string store_code { get; set; }
		public string store_description { get; set; }

		public int person_id { get; set; }
		public string person_code { get; set; }
		public string person_description { get; set; }

		/// <summary>
		/// attributes_ids is a single int here, while the eligible-target view and tree node carry
		/// attribute ids as a string.
		/// </summary>
		public int attributes_ids { get; set; }

		public int role_id { get; set; }
		public string role_code { get; set; }
		public string role_description { get; set; }

		public int assignment_type { get; set; }

	}
}
