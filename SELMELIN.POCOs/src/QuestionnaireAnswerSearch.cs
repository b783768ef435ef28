/*
 * Defines the row type for questionnaire answer searches and its mapping onto
 * search_questionnaire_answers. QuestionnaireAnswerSearch holds answer fields plus store, person,
 * POI and related-entity descriptions, and ExcelReportColumn attributes pick thirteen of them for
 * export, each with an explicit position. QuestionnaireAnswerSearchMap binds the properties to
 * columns, ignores is_advanced_search, and then calls AutoMap. company_id and the audit fields it
 * maps are not declared here but come from SelmelinBaseEntity.
 */
using Binarytree.Data;
using Binarytree.Data.Enums;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using SELMELIN.Utilities.Reporting;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Class QuestionnaireAnswerSearch.
    /// </summary>
    public class QuestionnaireAnswerSearch : SelmelinBaseEntity
    {
        /// <summary>
        /// The id is both the primary key and export column 0, labelled Answer. Positions 0 to 12
        /// are each used once across the class, in an order unrelated to declaration order, so a
        /// new export column needs an unused position.
        /// </summary>
        [PrimaryKey]
        [ExcelReportColumn(columnName = "Answer", position = 0)]
        public int questionnaire_answer_id { get; set; }
        public int questionnaire_id { get; set; }
        public int store_id { get; set; }
        public int person_id { get; set; }
        public int rating { get; set; }
        public string comments { get; set; }
        [ExcelReportColumn(columnName = "Start Date", position = 7)]
        public DateTime start_date { get; set; }
        [ExcelReportColumn(columnName = "End Date", position = 8)]
        public DateTime end_date { get; set; }
        public int completion_time { get; set; }
        public bool paused { get; set; }
        public bool stopped { get; set; }
        public bool finished { get; set; }
        public int confirmed_questions { get; set; }
        public int total_questions { get; set; }
        [ExcelReportColumn(columnName = "Store", position = 2)]
        public string store_descr { get; set; }
        [ExcelReportColumn(columnName = "Person", position = 3)]
        public string person_descr { get; set; }
        [ExcelReportColumn(columnName = "Points", position = 12)]
        public decimal points { get; set; }
        public string user_first_name { get; set; }
        public string user_last_name { get; set; }
        public string user_employee_code { get; set; }
        [ExcelReportColumn(columnName = "Finished On", position = 10)]
        public DateTime? date_finished { get; set; }
        /// <summary>
        /// tot_points is a string with no explicit mapping in QuestionnaireAnswerSearchMap, unlike
        /// the decimal totalpoints below, which is mapped to its own column.
        /// </summary>
        public string tot_points { get; set; }
        public int questionnaire_iteration { get; set; }
        public bool created_by_recurrence { get; set; }
        public bool allow_revision { get; set; }
        public int revision_for { get; set; }
        public int revision_number { get; set; }
        public int revised_by { get; set; }
        /// <summary>
        /// iteration is exported at position 11 and mapped to its own column, separate from
        /// questionnaire_iteration, which is not exported.
        /// </summary>
        [ExcelReportColumn(columnName = "Iteration", position = 11)]
        public int iteration { get; set; }
        public decimal totalpoints { get; set; }
        public bool mandatory { get; set; }
        /// <summary>
        /// The map ignores this property, so it is never read from a column and only holds what
        /// code sets on it.
        /// </summary>
        public bool is_advanced_search { get; set; }

        [ExcelReportColumn(columnName = "Related Codes", position = 4)]
        public string related_entity_code { get; set; }

        [ExcelReportColumn(columnName = "Related Titles", position = 5)]
        public string related_entity_title { get; set; }

        [ExcelReportColumn(columnName = "Related Descriptions", position = 6)]
        public string related_entity_description { get; set; }
        public bool is_deleted { get; set; }


        public int task_id { get; set; }
        public int poi_id { get; set; }
        /// <summary>
        /// Only the POI description is exported; task_id and poi_id stay out of the report.
        /// </summary>
        [ExcelReportColumn(columnName = "POI", position = 9)]
        public string poi_description { get; set; }
        /// <summary>
        /// Exported at position 1, right after the answer id, under the label Store ID, although it
        /// holds the string store code rather than the integer store_id.
        /// </summary>
        [ExcelReportColumn(columnName = "Store ID", position = 1)]
        public string store_code { get; set; }
    }

    /// <summary>
    /// Class QuestionnaireAnswerSearchMap - POCO Class mapping for QuestionnaireAnswerSearch Table.
    /// </summary>
    public class QuestionnaireAnswerSearchMap : EntityMap<QuestionnaireAnswerSearch>
    {
        public QuestionnaireAnswerSearchMap()
        {
            // The search source is a separate entity from questionnaire_answer, which is why the
            // descriptive names ignored there are mapped to columns here.
            EntityName = "search_questionnaire_answers";

            Map(f => f.questionnaire_answer_id).Column("questionnaire_answer_id").Key().OrderBy().ReadOnly();
            Map(f => f.questionnaire_id).Column("questionnaire_id");
            // company_id and the audit fields are not declared on QuestionnaireAnswerSearch, so
            // these mappings rely on members inherited from SelmelinBaseEntity.
            Map(f => f.company_id).Column("company_id");
            Map(f => f.store_id).Column("store_id");
            Map(f => f.person_id).Column("person_id");
            Map(f => f.rating).Column("rating");
            Map(f => f.comments).Column("comments");
            Map(f => f.start_date).Column("start_date");
            Map(f => f.end_date).Column("end_date");
            Map(f => f.completion_time).Column("completion_time");
            Map(f => f.paused).Column("paused");
            Map(f => f.stopped).Column("stopped");
            Map(f => f.total_questions).Column("total_questions");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_time).Column("create_time");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_time).Column("last_time");
            Map(f => f.finished).Column("finished");
            Map(f => f.date_finished).Column("date_finished");
            Map(f => f.store_descr).Column("store_descr");
            Map(f => f.person_descr).Column("person_descr");
            Map(f => f.user_first_name).Column("user_first_name");
            Map(f => f.user_last_name).Column("user_last_name");
            Map(f => f.user_employee_code).Column("user_employee_code");
            Map(f => f.points).Column("points");
            Map(f => f.questionnaire_iteration).Column("questionnaire_iteration");
            Map(f => f.created_by_recurrence).Column("created_by_recurrence");
            Map(f => f.allow_revision).Column("allow_revision");
            Map(f => f.revision_for).Column("revision_for");
            Map(f => f.revision_number).Column("revision_number");
            Map(f => f.revised_by).Column("revised_by");

            Map(f => f.iteration).Column("iteration");
            Map(f => f.totalpoints).Column("totalpoints");
            Map(f => f.mandatory).Column("mandatory");
            Map(f => f.is_advanced_search).Ignore();

            Map(f => f.related_entity_code).Column("related_entity_code");
            Map(f => f.related_entity_title).Column("related_entity_title");
            Map(f => f.related_entity_description).Column("related_entity_description");

			Map(f => f.is_deleted).Column("is_deleted");

            // These three mappings give no column name, unlike the rest of the map.
            Map(f => f.task_id);
            Map(f => f.poi_id);
            Map(f => f.poi_description);
            Map(f => f.store_code).Column("store_code");

            // AutoMap is called after all explicit mappings, including for tot_points, which has
            // none.
            AutoMap();
        }
    }
}
