/*
 * Defines two overview row shapes for questionnaires: a full per-store view and a lighter list of
 * open ones. Each shape has an EntityMap that binds columns and a KoObject that formats dates for
 * the client. The full overview is keyed on its title rather than its id. The open-list map uses
 * the entity name NoDBTable, and some properties in each shape are excluded from the map or left
 * to AutoMap.
 */
using System;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs.QuestionnaireOverviews
{
    public class QuestionnaireOverview
    {
        public int quest_id { get; set; }
        public string questionnaire_title { get; set; }
        public string store_description { get; set; }
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
        /// <summary>
        /// complete_percent is a string and is excluded from the map, so it stays null after a load
        /// unless code fills it.
        /// </summary>
        public string complete_percent { get; set; }
        /// <summary>
        /// points is decimal and total_points is int, so partial points can be compared against a
        /// whole-number maximum.
        /// </summary>
        public decimal points { get; set; }
        public int status { get; set; }
        public int total_points { get; set; }
        public bool finished { get; set; }
        public bool require_qr_code { get; set; }
        public int total_questions { get; set; }
        public int reminder_days { get; set; }
        public int confirmed_questions { get; set; }
        /// <summary>
        /// date_finished is nullable, so an unfinished questionnaire can keep it null even when
        /// finished is false.
        /// </summary>
        public DateTime? date_finished { get; set; }
        public int answered_questions { get; set; }
        public int iteration { get; set; }
        public bool created_by_recurrence { get; set; }
        public bool created_on_demand { get; set; }
        /// <summary>
        /// IsVisible has no explicit Map call, so how it is treated rests on AutoMap.
        /// </summary>
        public bool IsVisible { get; set; }
        public int revision_number { get; set; }
        public bool allow_revision { get; set; }
    }

    public class QuestionnaireOverviewMap : EntityMap<QuestionnaireOverview>
    {
        public QuestionnaireOverviewMap()
        {
            EntityName = "QuestionnaireOverview";
            Map(f => f.quest_id).Column("quest_id");
            // The key is questionnaire_title, not quest_id. Two rows with the same title therefore
            // share a key.
            Map(f => f.questionnaire_title).Column("questionnaire_title").Key();
            Map(f => f.store_description).Column("store_description");
            Map(f => f.start_date).Column("start_date");
            Map(f => f.end_date).Column("end_date");
            Map(f => f.points).Column("points");
            Map(f => f.status).Column("status");
            Map(f => f.total_points).Column("total_points");
            Map(f => f.finished).Column("finished");
            Map(f => f.require_qr_code).Column("require_qr_code");
            // No column is named here, and Ignore keeps this derived text out of reads and writes.
            Map(f => f.complete_percent).Ignore();
            Map(f => f.total_questions).Column("total_questions");
            Map(f => f.confirmed_questions).Column("confirmed_questions");
            Map(f => f.date_finished).Column("date_finished");
            Map(f => f.answered_questions).Column("answered_questions");
            Map(f => f.iteration).Column("iteration");
            Map(f => f.created_by_recurrence).Column("created_by_recurrence");
            Map(f => f.created_on_demand).Column("created_on_demand");
            Map(f => f.revision_number).Column("revision_number");
            Map(f => f.allow_revision).Column("allow_revision");
            Map(f => f.reminder_days).Column("reminder_days");
            AutoMap();

        }
    }
    public class QuestionnaireOverviewKo : KoObject<QuestionnaireOverview>
    {
        public QuestionnaireOverviewKo()
        {
            ObjectName = "QuestionnaireOverview";
            // This uses plain moment, which formats in local time. PersonEvents uses moment.utc
            // instead, so the same instant can show a different day near midnight.
            Map(f => f.start_date).Format("moment(#Data#).format('DD/MM/YYYY')");
            Map(f => f.end_date).Format("moment(#Data#).format('DD/MM/YYYY')");
            AutoMap();

        }

    }


    /// <summary>
    /// A summary row for open questionnaires. Unlike QuestionnaireOverview, it holds finished as an
    /// int count beside total_questions and pending.
    /// </summary>
    public class OpenQuestionnaireOverview
    {
        public int questionnaire_id { get; set; }
        public string questionnaire_title { get; set; }
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
        /// <summary>
        /// finished is an int here but a bool in QuestionnaireOverview, so the two types cannot
        /// share mapping code for it.
        /// </summary>
        public int finished { get; set; }
        public int total_questions { get; set; }
        public int pending { get; set; }
        public bool IsVisible { get; set; }
        public int reminder_days { get; set; }
        public bool show_reminder { get; set; }
    }

    public class OpenQuestionnaireOverviewMap : EntityMap<OpenQuestionnaireOverview>
    {
        public OpenQuestionnaireOverviewMap()
        {
            // The entity name NoDBTable names no table in this code. Rows of this shape are meant
            // to be filled from query results.
            EntityName = "NoDBTable";
            Map(f => f.questionnaire_id).Column("questionnaire_id");
            Map(f => f.questionnaire_title).Column("questionnaire_title");
            Map(f => f.start_date).Column("start_date");
            Map(f => f.end_date).Column("end_date");
            Map(f => f.finished).Column("finished");
            Map(f => f.total_questions).Column("total_questions");
            Map(f => f.pending).Column("pending");
            Map(f => f.reminder_days).Column("reminder_days");
            // show_reminder sits next to reminder_days. This file does not derive one from the
            // other, so whatever fills the row must set both.
            Map(f => f.show_reminder).Column("show_reminder");
            AutoMap();

        }
    }
    /// <summary>
    /// Formats both dates the same way as QuestionnaireOverviewKo, using local-time moment and
    /// DD/MM/YYYY.
    /// </summary>
    public class OpenQuestionnaireOverviewKo : KoObject<OpenQuestionnaireOverview>
    {
        public OpenQuestionnaireOverviewKo()
        {
            ObjectName = "OpenQuestionnaireOverview";
            Map(f => f.start_date).Format("moment(#Data#).format('DD/MM/YYYY')");
            Map(f => f.end_date).Format("moment(#Data#).format('DD/MM/YYYY')");
            AutoMap();

        }

    }
}
