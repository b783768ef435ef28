/*
 * Carries everything a flight plan screen exchanges in one flat object. It holds filter criteria,
 * the selected action's header figures, per-store and all-stores statistics, a row's action and
 * task fields, and lists of task details. FlightPlanViewModel implements IObjectWithState through
 * its State property. FPActionDetailsObject is the row type of its three detail lists, and
 * FPActionDetailsStoreCompletion is the row type of the fourth. All members are auto-properties
 * with no logic, so the caller fills only the groups it needs.
 */
using Binarytree.Data.Enums;
using Binarytree.Data.Mapping;
using BTInfra.Data;
using SELMELIN.POCOs.Helpers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// The constructor is empty, so every List property starts null, every DateTime starts at
    /// DateTime.MinValue and every int starts at 0 until set.
    /// </summary>
    public class FlightPlanViewModel :IObjectWithState
    {
        public FlightPlanViewModel()
        {
        }

        #region Filter Properties
        //For action tab
        public string action_title { get; set; }
        public string action_description { get; set; }
        public int status { get; set; }
        //For flight plan filter
        public int filter_store_id { get; set; }
        public System.DateTime filter_start_date { get; set; }
        public System.DateTime filter_end_date { get; set; }
        public int filter_grouping_type { get; set; }
        public int filter_appear_in_flight_plan { get; set; }
        /// <summary>
        /// Several action ids travel as one comma-separated string rather than a list, and
        /// filter_task_id_comma_sep does the same for tasks. An int filter left at 0 cannot be told
        /// apart from one set to 0.
        /// </summary>
        public string filter_action_id_comma_sep { get; set; }
        public string filter_action_title { get; set; }
        public string filter_action_description { get; set; }
        public int filter_action_department_id { get; set; }
        public string filter_action_department_description { get; set; }
        public int filter_action_category_id { get; set; }
        public string filter_task_id_comma_sep { get; set; }
        public string filter_task_title { get; set; }
        public string filter_task_description { get; set; }
        public int filter_task_department_id { get; set; }
        public int filter_action_status_target_type { get; set; }
        #endregion


        #region Header Properties 
        /// <summary>
        /// Header fields describe the one selected action: its ids, title, date span and totals.
        /// total_estimated_time is decimal, while the task counts are ints.
        /// </summary>
        public int selected_action_action_id { get; set; }
        public int selected_action_store_id { get; set; }
        public string selected_action_title { get; set; }
        public string selected_action_description { get; set; }
        public System.DateTime selected_action_start_date { get; set; }
        public System.DateTime selected_action_end_date { get; set; }
        public int total_completion_number { get; set; }
        public decimal total_estimated_time { get; set; }
        public int total_tasks { get; set; }
        public int completed_tasks { get; set; }
        #endregion


        #region Store Stats Properties
        /// <summary>
        /// Each store_statistics_ field from description to completed_tasks_count has an allstores_
        /// counterpart below with the same suffix and type. The three counts after them have no
        /// allstores_ counterpart.
        /// </summary>
        public string store_statistics_store_description { get; set; }
        public int store_statistics_days_length { get; set; }
        public int store_statistics_pct_completed { get; set; }
        public decimal store_statistics_estimated_workhours_total { get; set; }
        public decimal store_statistics_estimated_workhours_per_day { get; set; }
        public int store_statistics_total_tasks_count { get; set; }
        public int store_statistics_completed_tasks_count { get; set; }
        public int store_comments_count { get; set; }
        public int store_not_doable_tasks_count { get; set; }
        public int store_tasks_late { get; set; }
        #endregion

        #region Stream Stats Properties
        public string allstores_store_description { get; set; }
        public int allstores_days_length { get; set; }
        public int allstores_pct_completed { get; set; }
        public decimal allstores_estimated_workhours_total { get; set; }
        public decimal allstores_estimated_workhours_per_day { get; set; }
        public int allstores_total_tasks_count { get; set; }
        public int allstores_completed_tasks_count { get; set; }
        #endregion


        /// <summary>
        /// Required by IObjectWithState; unlike State in TaskActionReAssigner and
        /// TaskActionReviewer, it carries no IgnoreMap attribute here.
        /// </summary>
        public State State { get; set; }
        #region Main Properties
        /// <summary>
        /// task_action_id, base_schedule_action_id and iteration_number also appear by name on
        /// ItemSeriesDetails in the Gantt model.
        /// </summary>
        public int task_action_id { get; set; }
        public string action_code { get; set; }
        public int base_schedule_action_id { get; set; }
        public int iteration_number { get; set; }
        public string description { get; set; }
        public DateTime start_date { get; set; }
        public DateTime due_date { get; set; }
        public int department_id { get; set; }
        public string department_description { get; set; }
        public int category_id { get; set; }
        public string category_description { get; set; }
        public int store_id { get; set; }
        public string store_description { get; set; }
        #endregion

        #region Task Properties
        /// <summary>
        /// Task-level fields; the three counts at the end mirror by name the comment, not-doable
        /// and late counts in the store statistics.
        /// </summary>
        public int task_id { get; set; }
        public string task_action_description { get; set; }
        public string task_action_department { get; set; }
        public int parent_task_id { get; set; }
        public int total_tasks_comments_count { get; set; }
        public int not_doable_tasks { get; set; }
        public int total_tasks_late { get; set; }
        #endregion


        /// <summary>
        /// Store selection context: an int selection type, area and group ids with their
        /// descriptions, and store task totals split into completed and overdue.
        /// </summary>
        public int store_filter_selection_type { get; set; }
        public int area_id { get; set; }
        public int group_id { get; set; }
        public string area_description { get; set; }
        public string group_description { get; set; }
        public int total_store_tasks { get; set; }
        public int completed_store_tasks { get; set; }
        public int overdue_store_tasks { get; set; }


        /// <summary>
        /// None of these four lists is initialised in this class, so each stays null until a caller
        /// assigns it.
        /// </summary>
        public List<FPActionDetailsObject> ActionStoreCommentsList { get; set; }
        public List<FPActionDetailsObject> ActionStoreNotDoableList { get; set; }
        public List<FPActionDetailsObject> ActionStoreOverDoList { get; set; }
        public List<FPActionDetailsStoreCompletion> FPActionDetailsStoresCompletion { get; set; }
    }

    /// <summary>
    /// One task detail row, shared by the comment, not-doable and overdue lists, carrying the task,
    /// the person, the comment and its timing.
    /// </summary>
    public class FPActionDetailsObject
    {
        public int task_id { get; set; }
        public string task_title { get; set; }
        /// <summary>
        /// The thumbnail is raw bytes while profile_picture is a string, so the two images arrive
        /// in different forms.
        /// </summary>
        public byte[] image_thumbnail { get; set; }
        public string profile_picture { get; set; }
        public int person_id { get; set; }
        public string employee_code { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string role_descr { get; set; }
        public int task_code { get; set; }
        public string comment { get; set; }
        public DateTime due_date { get; set; }
        /// <summary>
        /// time_delay is text and overdue is an Int32; no conversion between them happens here.
        /// </summary>
        public string time_delay { get; set; }
        public Int32 overdue { get; set; }
        public bool is_read { get; set; }
        public Int32 comment_id { get; set; }
        public DateTime comment_create_date { get; set; }
    }
}
