using System;
using System.Web;

namespace SELMELIN.POCOs.Mobile.Questionnaires {
    /// <summary>
    /// Mobile-facing copy of a questionnaire.
    /// </summary>
    public class Questionnaire {

        /// <summary>
        /// The parameter type is fully qualified because, inside this namespace, the simple name
        /// Questionnaire resolves to this class itself. A null entity throws
        /// NullReferenceException.
        /// </summary>
        public Questionnaire(SELMELIN.POCOs.Questionnaire questionnaire) {
            data_id = questionnaire.questionnaire_id;
            title = questionnaire.title;
            description = questionnaire.description;
            start = questionnaire.start_date;
            end = questionnaire.end_date;
            status = questionnaire.status;
            reminder = questionnaire.reminder_days;
            // The source column is in seconds, so a value of 300 means five minutes.
            completion = questionnaire.estimated_completion_seconds;
            can_pause = questionnaire.can_pause;
            evaluate = questionnaire.evaluate;
            confirm = questionnaire.confirm;
            require_qr = questionnaire.require_qr_code;
            target = questionnaire.target;
            // target_teams is filled from the entity's target_stores.
            target_teams = questionnaire.target_stores;
            points = questionnaire.points;
            // Nullable, and stays null when the source has no finish date.
            date_finished = questionnaire.date_finished;
            user_finished = questionnaire.user_finished;
            iterations = questionnaire.questionnaire_iterations;
            on_demand = questionnaire.available_on_demand;
            // q_total is copied from the entity, not counted from the questions here.
            q_total = questionnaire.total_questions;
            // relation_title is filled from relations_question_title.
            relation_title = questionnaire.relations_question_title;
            campaign_id = questionnaire.campaign_id;
            // The date and the time are summed, not replaced. If last_update already holds a time
            // of day, last_time is added on top of it. For example, a date at midnight plus
            // 14:30:00 gives that date at 14:30.
            date_last = questionnaire.last_update.Add(questionnaire.last_time);
            company_id = questionnaire.company_id;
            // render is filled from the entity's render_type.
            render = questionnaire.render_type;
        }

        /// <summary>
        /// This is the PRIMARY KEY of the table
        /// </summary>
        public int data_id { get; set; }

        /// <summary>
        /// The name of the questionnaire
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// The description of the questionnaire
        /// </summary>
        public string description { get; set; }

        /// <summary>
        /// The start date of the questionnaire
        /// </summary>
        public DateTime start { get; set; }

        /// <summary>
        /// The end date of questionnaire
        /// </summary>
        public DateTime end { get; set; }

        /// <summary>
        /// The questionnaire status
        /// </summary>
        public int status { get; set; }

        /// <summary>
        /// The number of days before the start date for sending reminders
        /// </summary>
        public int reminder { get; set; }

        /// <summary>
        /// The estimate completion time of the questionnaire
        /// </summary>
        public int completion { get; set; }

        /// <summary>
        /// Flag if the questionnaire can be paused
        /// </summary>
        public bool can_pause { get; set; }

        /// <summary>
        /// Flag if the questionnaire is evaluated
        /// </summary>
        public bool evaluate { get; set; }

        /// <summary>
        /// Flag if the questionnaire's answers are confirmed
        /// </summary>
        public bool confirm { get; set; }

        /// <summary>
        /// Flag if the questionnaire requires a QR code
        /// </summary>
        public bool require_qr { get; set; }

        /// <summary>
        /// A serialized string of roles targeted by the questionnaire
        /// </summary>
        public string target { get; set; }

        /// <summary>
        /// A serialized string of teams targeted by the questionnaire
        /// </summary>
        public string target_teams { get; set; }

        /// <summary>
        /// The max points of the questionnaire
        /// </summary>
        public decimal points { get; set; }

        /// <summary>
        /// The date when the finished flag was set to true (first one)
        /// </summary>
        public DateTime? date_finished { get; set; }

        /// <summary>
        /// The CompanyUser that set the finished flag to true (first one)
        /// </summary>
        public int user_finished { get; set; }

        /// <summary>
        /// The number of iterations for the questionnaire
        /// </summary>
        public int iterations { get; set; }

        /// <summary>
        /// Flag if the questionnaire can be answered on demand
        /// </summary>
        public bool on_demand { get; set; }

        /// <summary>
        /// The total number of questions
        /// </summary>
        public int q_total { get; set; }

        /// <summary>
        /// The description of the campaign subtitle 
        /// </summary>
        public string relation_title { get; set; }

        /// <summary>
        /// The id of the campaign
        /// </summary>
        public int campaign_id { get; set; }

        /// <summary>
        /// The company id
        /// </summary>
        public int company_id { get; set; }

        /// <summary>
        /// The last update
        /// </summary>
        public DateTime date_last { get; set; }

        /// <summary>
        /// The render type
        /// </summary>
        public int render { get; set; }
    }
}
