/*
 * Holds one questionnaire answer as plain get/set properties with no logic of its own, adding to
 * what SelmelinBaseEntity supplies; QuestionnaireAnswerSearch repeats many of these fields for
 * search results and export.
 */
using SELMELIN.POCOs.Helpers;
using System;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// One person's answer to a questionnaire (table questionnaire_answer), with its progress,
    /// points, recurrence, revision and mobile sync fields. QuestionnaireAnswerMap maps it; the
    /// store, person and user name fields have no column there.
    /// </summary>
    public class QuestionnaireAnswer : SelmelinBaseEntity
    {
        /// <summary>
        /// questionnaire_answer_id is the only property here marked as the key.
        /// </summary>
        [PrimaryKey]
        public int questionnaire_answer_id { get; set; }
        public int questionnaire_id { get; set; }
        public int store_id { get; set; }
        public int person_id { get; set; }
        public int rating { get; set; }
        public string comments { get; set; }
        /// <summary>
        /// start_date and end_date are non-nullable, so they always hold a value, which is
        /// DateTime.MinValue if never set.
        /// </summary>
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
        public int completion_time { get; set; }
        public bool paused { get; set; }
        public bool stopped { get; set; }
        public bool finished { get; set; }
        public int total_questions { get; set; }
        public int confirmed_questions { get; set; }
        /// <summary>
        /// points is a decimal, while the search class also carries a decimal totalpoints and a
        /// string tot_points.
        /// </summary>
        public decimal points { get; set; }
        public bool require_qr_code { get; set; }
        /// <summary>
        /// date_finished, questionnaire_open_date and final_submit_date are the only nullable
        /// dates, so null means no date was recorded.
        /// </summary>
        public DateTime? date_finished { get; set; }
        public string store_descr { get; set; }
        public string person_descr { get; set; }
        public string user_first_name { get; set; }
        public string user_last_name { get; set; }
        public string user_employee_code { get; set; }
        /// <summary>
        /// The search export uses its own iteration property rather than questionnaire_iteration.
        /// </summary>
        public int questionnaire_iteration { get; set; }
        public bool created_by_recurrence { get; set; }
        public bool created_on_demand { get; set; }
        public bool exposed_via_url { get; set; }
        public string related_entity_code { get; set; }
        public bool allow_revision { get; set; }
        public int revision_for { get; set; }
        public int revision_number { get; set; }
        public int revised_by { get; set; }
        public int origin { get; set; }
        public int mobile_status { get; set; }
        public string mobile_error_message { get; set; }
        public Guid mobile_id { get; set; }
        public int person_aod_aa { get; set; }
        public bool is_deleted { get; set; }
        public int task_id { get; set; }
        public int poi_id { get; set; }
        public int answer_for_company_task_id { get; set; }
        public DateTime? questionnaire_open_date { get; set; }
        public DateTime? final_submit_date { get; set; }
    }
}
