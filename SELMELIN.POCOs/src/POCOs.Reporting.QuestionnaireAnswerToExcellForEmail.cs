/*
 * Describes one row of questionnaire answers read from the questionnaire_answers_info_for_email
 * entity and written to an Excel report. ExcelReportColumn gives each exported property a header
 * and a position from 0 to 14, and ExcelReportIgnore keeps ids, the question type, the selection
 * flag and questionnaire-level fields out of the sheet. The map class binds most properties to
 * columns of the same names and calls AutoMap last.
 */
using System;

using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;

using Binarytree.Data;
using System.ComponentModel.DataAnnotations;
using SELMELIN.Utilities.Reporting;
using Binarytree.Data.Enums;
using AutoMapper;

namespace SELMELIN.POCOs
{ 
	/// <summary>
	/// An answer is spread over typed nullable properties (text, number, number range, boolean,
	/// date and date range), so a row can leave the answer kinds that do not apply empty.
	/// </summary>
	public class QuestionnaireAnswersToExcellForEmail
	{
        /// <summary>
        /// Row identifier, mapped from the entity but kept out of the exported columns.
        /// </summary>
        [ExcelReportIgnore]
        public int questionnaire_question_answer_id { get; set; }

        [ExcelReportColumn(columnName = "Question", position = 0)]
        public string question_title { get; set; }

        /// <summary>
        /// question_type, and answer_selected below, are read through the map but excluded from the
        /// sheet.
        /// </summary>
        [ExcelReportIgnore]
        public string question_type { get; set; }

        [ExcelReportColumn(columnName = "Choice Description", position = 1)]
        public string choice_description { get; set; }

        [ExcelReportColumn(columnName = "Answer(Text)", position = 2)]
        public string answer_text { get; set; }

        [ExcelReportColumn(columnName = "Answer(Number)", position = 3)]
        public int? answer_integer { get; set; }

        [ExcelReportColumn(columnName = "Answer(Number From)", position = 4)]
        public int? answer_integer_from { get; set; }

        [ExcelReportColumn(columnName = "Answer(Number To)", position = 5)]
        public int? answer_integer_to { get; set; }

        [ExcelReportColumn(columnName = "Answer(Boolean)", position = 6)]
        public bool? answer_boolean { get; set; }

        [ExcelReportIgnore]
        public bool? answer_selected { get; set; }

        [ExcelReportColumn(columnName = "Answer(Date)", position = 7)]
        public DateTime? answer_date { get; set; }

        [ExcelReportColumn(columnName = "Answer(Date From)", position = 8)]
        public DateTime? answer_date_from { get; set; }

        [ExcelReportColumn(columnName = "Answer(Date To)", position = 9)]
        public DateTime? answer_date_to { get; set; }

        [ExcelReportColumn(columnName = "Comments", position = 10)]
        public string comments { get; set; }

        [ExcelReportColumn(columnName = "Answered By", position = 11)]
        public string full_name { get; set; }

        [ExcelReportColumn(columnName = "Team", position = 12)]
        public string store_description { get; set; }

        [ExcelReportColumn(columnName = "Role Description", position = 13)]
        public string role_description { get; set; }

        [ExcelReportColumn(columnName = "General Comments", position = 14)]
        public string general_comments { get; set; }        
        /************************************************new for email*************/




        [ExcelReportIgnore]
        public DateTime start_date { get; set; }

        /// <summary>
        /// start_date, end_date and the fields that follow describe the answer session as a whole;
        /// all carry ExcelReportIgnore, so they are mapped from the entity but never exported.
        /// </summary>
        [ExcelReportIgnore]
        public DateTime end_date { get; set; }

        [ExcelReportIgnore]
        public int company_id { get; set; }

        [ExcelReportIgnore]
        public int questionnaire_answer_id { get; set; }

        [ExcelReportIgnore]
        public int questionnaire_id { get; set; }

        [ExcelReportIgnore]
        public bool finished { get; set; }

        [ExcelReportIgnore]
        public int questionnaire_iteration { get; set; }
        [ExcelReportIgnore]
        public int completion_time { get; set; }

        [ExcelReportIgnore]
        public bool is_deleted { get; set; }

        [ExcelReportIgnore]
        public DateTime date_finished { get; set; }

        /************************************************new for email*************/

    }
    
	/// <summary>
	/// Binds QuestionnaireAnswersToExcellForEmail to the questionnaire_answers_info_for_email
	/// entity, naming each column explicitly before calling AutoMap.
	/// </summary>
	public class QuestionnaireAnswersToExcellForEmailMap : EntityMap<QuestionnaireAnswersToExcellForEmail>
    {
        public QuestionnaireAnswersToExcellForEmailMap()
            : base()
        {

            this.EntityName = "questionnaire_answers_info_for_email";

            // Mapped as a plain column with no Key call, unlike the template map above.
            this.Map(f => f.questionnaire_question_answer_id).Column("questionnaire_question_answer_id");

            this.Map(f => f.store_description).Column("store_description");

            this.Map(f => f.full_name).Column("full_name");

            this.Map(f => f.question_type).Column("question_type");

            this.Map(f => f.question_title).Column("question_title");

            this.Map(f => f.choice_description).Column("choice_description");

            this.Map(f => f.answer_text).Column("answer_text");

            this.Map(f => f.answer_integer).Column("answer_integer");

            this.Map(f => f.answer_integer_from).Column("answer_integer_from");

            this.Map(f => f.answer_integer_to).Column("answer_integer_to");

            this.Map(f => f.answer_selected).Column("answer_selected");

            this.Map(f => f.answer_boolean).Column("answer_boolean");

            this.Map(f => f.answer_date).Column("answer_date");

            this.Map(f => f.answer_date_from).Column("answer_date_from");

            this.Map(f => f.answer_date_to).Column("answer_date_to");

            this.Map(f => f.comments).Column("comments");

            /************************************************new for email*************/
            this.Map(f => f.start_date).Column("start_date");
            // Session-level columns for the email flow; general_comments is mapped in this group
            // although it is also exported at position 14.
            this.Map(f => f.end_date).Column("end_date");
            this.Map(f => f.company_id).Column("company_id");
            this.Map(f => f.questionnaire_answer_id).Column("questionnaire_answer_id");
            this.Map(f => f.questionnaire_id).Column("questionnaire_id");
            this.Map(f => f.finished).Column("finished");
            this.Map(f => f.questionnaire_iteration).Column("questionnaire_iteration");
            this.Map(f => f.completion_time).Column("completion_time");
            this.Map(f => f.is_deleted).Column("is_deleted");
            this.Map(f => f.date_finished).Column("date_finished");
            this.Map(f => f.general_comments).Column("general_comments");
            /************************************************new for email*************/

            this.AutoMap();
        }
    }

}
