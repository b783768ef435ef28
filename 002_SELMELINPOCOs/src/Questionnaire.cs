using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Header of a questionnaire (table questionnaire): its dates, targets, recurrence and scoring
    /// settings. The list members are not columns; they carry the split targets and, when the
    /// scoring report loads a definition, its questions and question groups.
    /// </summary>
    public class Questionnaire : SelmelinBaseEntity
    {
        [PrimaryKey]
        public int questionnaire_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
        public DateTime? release_date { get; set; }
        public DateTime? revision_date { get; set; }
        public int completion_days_limit { get; set; }
        public decimal points { get; set; }
        public bool points_calculated_to_scorecard { get; set; }
        public int reminder_days { get; set; }
        public int reminder_recurrences { get; set; }
        public int estimated_completion_seconds { get; set; }
        public int render_type { get; set; }
        public bool require_qr_code { get; set; }
        public int version { get; set; }
        public int status { get; set; }
        public bool can_pause { get; set; }
        public string categories { get; set; }
        public string target { get; set; }
        public string target_stores { get; set; }
        public DateTime? date_finished { get; set; }
        public string reason_finished { get; set; }
        public int user_finished { get; set; }
        public int questionnaire_iterations { get; set; }
        public bool scheduled_republish { get; set; }
        public int schedule_attached { get; set; }
        public DateTime? last_recurrence_at { get; set; }
        public bool confirm { get; set; }
        public bool evaluate { get; set; }
        public bool available_on_demand { get; set; }
        public string related_entities { get; set; }
        public int total_questions { get; set; }
        public bool expose_via_url { get; set; }
        public bool allow_revision { get; set; }
        public string relations_question_title { get; set; }
        public int campaign_id { get; set; }
        public bool has_used_in_campaign { get; set; }
        public int used_for { get; set; }
        public string custom_thanks_message { get; set; }
        public int questionnaire_type { get; set; }
        public int questionnaire_pool_id { get; set; }

        /// <summary>
        /// Read from the status translation, not stored with the questionnaire.
        /// </summary>
        [Ignore]
        public string status_descr { get; set; }

        /// <summary>
        /// Filled only by count queries over questionnaires.
        /// </summary>
        [Ignore]
        public int requested_answers_count { get; set; }

        [Ignore]
        public List<string> categories_list { get; set; }
        [Ignore]
        public List<string> targetList { get; set; }
        [Ignore]
        public List<string> target_storesList { get; set; }
        /// <summary>
        /// Notification targets; "u_" entries are user lists, the others are taken by their prefix.
        /// </summary>
        [Ignore]
        public List<string> target_mailsList { get; set; }
        [Ignore]
        public List<int> related_entitiesList { get; set; }

        [Ignore]
        public List<QuestionnaireQuestion> Questions { get; set; }
        [Ignore]
        public List<QuestionnaireQuestionGroup> QuestionsGroups { get; set; }

        /// <summary>
        /// Question types whose settings are checked before publishing: the choice types (30, 40,
        /// 100) need choices, the range types (70, 90) a range.
        /// </summary>
        public enum Type
        {
            CheckBox = 30,
            Dropdown = 40,
            RangeEmoji = 70,
            Range = 90,
            Radio = 100
        }
    }
}
