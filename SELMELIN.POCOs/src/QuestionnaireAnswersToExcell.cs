/*
 * Describes one flattened row of questionnaire answer data and how it is both read and written.
 * The map class binds each property to a column of questionnaire_answers_info with the same name.
 * The ExcelReportColumn attributes give each property its header text and sheet position. The two
 * are set separately, so the order of the Map calls has no bearing on the position values.
 * Properties marked ExcelReportIgnore are still bound by the map but have no sheet position.
 */
using SELMELIN.Utilities.Reporting;
using Binarytree.Data.Mapping;
using System;

namespace SELMELIN.POCOs
{
    #region PocoClass
    /// <summary>
    /// One export row for each answer detail of a question, read from the
    /// questionnaire_answers_info source; the first 36 properties are spreadsheet columns at
    /// positions 0 to 35.
    /// </summary>
    public class QuestionnaireAnswersToExcell
    {
        /// <summary>
        /// Positions here run from 0 to 35 with no gaps or repeats. Adding a column means taking 36
        /// or renumbering every later position by hand.
        /// </summary>
        [ExcelReportColumn(columnName = @"Answer ID", position = 0)]
        public int questionnaire_question_answer_id { get; set;}
        /// <summary>
        /// The header text is separate from the property and source column names: this value comes
        /// from questionnaire_title but is headed "Questionnaire".
        /// </summary>
        [ExcelReportColumn(columnName = @"Questionnaire", position = 1)]
        public string questionnaire_title { get; set;}
        /// <summary>
        /// The store_code and store_description columns are headed as team fields. Renaming a
        /// header changes only the sheet label, not the mapped source column.
        /// </summary>
        [ExcelReportColumn(columnName = @"Team Code", position = 2)]
        public string store_code { get; set;}
        [ExcelReportColumn(columnName = @"Team", position = 3)]
        public string store_description { get; set;}
        [ExcelReportColumn(columnName = @"Username", position = 4)]
        public string username { get; set;}
        [ExcelReportColumn(columnName = @"Full Name", position = 5)]
        public string full_name { get; set;}
        [ExcelReportColumn(columnName = @"Employee Code", position = 6)]
        public string employee_code { get; set;}
        [ExcelReportColumn(columnName = @"Role Description", position = 7)]
        public string role_description { get; set;}
        [ExcelReportColumn(columnName = @"Question Type", position = 8)]
        public string question_type { get; set;}
        [ExcelReportColumn(columnName = @"Section", position = 9)]
        public string section_title { get; set;}
        [ExcelReportColumn(columnName = @"Question", position = 10)]
        public string question_title { get; set;}
        [ExcelReportColumn(columnName = @"Question Hint", position = 11)]
        public string question_hint { get; set;}
        [ExcelReportColumn(columnName = @"Choice Description", position = 12)]
        public string choice_description { get; set;}
        [ExcelReportColumn(columnName = @"Answer(Text)", position = 13)]
        public string answer_text { get; set;}
        /// <summary>
        /// The three integer answers are nullable so that a detail holding text, a date or a choice
        /// keeps null here instead of 0.
        /// </summary>
        [ExcelReportColumn(columnName = @"Answer(Number)", position = 14)]
        public int? answer_integer { get; set;}
        [ExcelReportColumn(columnName = @"Answer(Number From)", position = 15)]
        public int? answer_integer_from { get; set;}
        [ExcelReportColumn(columnName = @"Answer(Number To)", position = 16)]
        public int? answer_integer_to { get; set;}
        /// <summary>
        /// Both boolean answers are nullable, so a detail that stores no boolean value keeps null
        /// rather than false.
        /// </summary>
        [ExcelReportColumn(columnName = @"Answer(Boolean)", position = 17)]
        public bool? answer_boolean { get; set;}
        [ExcelReportColumn(columnName = @"Was choice from Multiple Choice selected?", position = 18)]
        public bool? answer_selected { get; set;}
        /// <summary>
        /// The three answer dates are nullable for the same reason as the integer answers.
        /// </summary>
        [ExcelReportColumn(columnName = @"Answer(Date)", position = 19)]
        public DateTime? answer_date { get; set;}
        [ExcelReportColumn(columnName = @"Answer(Date From)", position = 20)]
        public DateTime? answer_date_from { get; set;}
        [ExcelReportColumn(columnName = @"Answer(Date To)", position = 21)]
        public DateTime? answer_date_to { get; set;}
        [ExcelReportColumn(columnName = @"Comments", position = 22)]
        public string comments { get; set;}
        /// <summary>
        /// Unlike the answer columns, this is a plain bool, so it has no null state to hold.
        /// </summary>
        [ExcelReportColumn(columnName = @"Is Mandatory Question", position = 23)]
        public bool mandatory_question { get; set;}
        [ExcelReportColumn(columnName = @"Answer Finished on", position = 24)]
        public DateTime? question_answer_datetime { get; set;}
        /// <summary>
        /// start_date is a non-nullable DateTime, while the end date is declared as a string.
        /// </summary>
        [ExcelReportColumn(columnName = @"Start Date", position = 25)]
        public DateTime start_date { get; set;}
        /// <summary>
        /// end_date is a string here, not a DateTime, so it is written to the sheet exactly as the
        /// source gives it.
        /// </summary>
        [ExcelReportColumn(columnName = @"Questionnaire End Date", position = 26)]
        public string end_date { get; set;}
        [ExcelReportColumn(columnName = @"Related Entity Code", position = 27)]
        public string related_entity_code { get; set;}
        [ExcelReportColumn(columnName = @"Related Entity Title", position = 28)]
        public string related_entity_title { get; set;}
        [ExcelReportColumn(columnName = @"Related Entity Description", position = 29)]
        public string related_entity_description { get; set;}
        /// <summary>
        /// This column is never loaded from the database, since the map ignores it; it stays null
        /// unless filled after loading.
        /// </summary>
        [ExcelReportColumn(columnName = "Attachments (URL Link)", position = 30)]
        public string file_name { get; set; }
        /// <summary>
        /// poi_id is a non-nullable int, unlike the nullable answer integers above.
        /// </summary>
        [ExcelReportColumn(columnName = "Poi ID", position = 31)]
        public int poi_id { get; set; }
        [ExcelReportColumn(columnName = "Poi Description", position = 32)]
        public string poi_description { get; set; }
        [ExcelReportColumn(columnName = "General Comments", position = 33)]
        public string general_comments { get; set; }
        /// <summary>
        /// The confirmed and answered columns are typed as strings, so their sheet values are
        /// whatever text the source column holds.
        /// </summary>
        [ExcelReportColumn(columnName = @"Confirmed", position = 34)]
        public string confirmed_text { get; set; }
        [ExcelReportColumn(columnName = @"Answered", position = 35)]
        public string answered_text { get; set; }
        //Extra fields
        [ExcelReportIgnore]
        public string questionnaire_open_date { get; set; }
        /// <summary>
        /// Like questionnaire_open_date, this date is kept as a string rather than a DateTime.
        /// </summary>
        [ExcelReportIgnore]
        public string final_submit_date { get; set; }
        /// <summary>
        /// An int loaded from has_attachments, not a bool.
        /// </summary>
        [ExcelReportIgnore]
        public int has_attachments { get; set; }
        /// <summary>
        /// The company, answer and questionnaire ids are loaded for use in code but have no sheet
        /// position.
        /// </summary>
        [ExcelReportIgnore]
        public int company_id { get; set; }
        [ExcelReportIgnore]
        public int questionnaire_answer_id { get; set; }
        [ExcelReportIgnore]
        public int questionnaire_id { get; set; }
        /// <summary>
        /// finished sits beside date_finished below; both are loaded, and neither has a sheet
        /// position.
        /// </summary>
        [ExcelReportIgnore]
        public bool finished { get; set; }
        [ExcelReportIgnore]
        public int questionnaire_iteration { get; set; }
        [ExcelReportIgnore]
        public int completion_time { get; set; }
        [ExcelReportIgnore]
        public bool is_deleted { get; set; }
        /// <summary>
        /// person_descr and store_descr are loaded alongside the exported full_name and
        /// store_description, but have no sheet position.
        /// </summary>
        [ExcelReportIgnore]
        public string person_descr { get; set; }
        [ExcelReportIgnore]
        public string store_descr { get; set; }
        /// <summary>
        /// Null while the answer is not yet finished.
        /// </summary>
        [ExcelReportIgnore]
        public DateTime? date_finished { get; set; }
    }
    #endregion

    #region Mapping
    /// <summary>
    /// Supplies the source binding for QuestionnaireAnswersToExcell. Each exported property that
    /// should be filled from the source needs a Map entry here as well as its column attribute.
    /// </summary>
    public class QuestionnaireAnswersToExcellMap: EntityMap<QuestionnaireAnswersToExcell>
    {
        public QuestionnaireAnswersToExcellMap()
        {
            // Every mapped column must exist in questionnaire_answers_info; a property missing
            // from that source fails when it is read.
            EntityName = @"questionnaire_answers_info";
            // Every Column string repeats its property name exactly. Renaming a property must keep
            // the string, or the property will bind to a different source column.
            Map(f => f.questionnaire_question_answer_id).Column(@"questionnaire_question_answer_id");
            Map(f => f.questionnaire_title).Column(@"questionnaire_title");
            // The mapping order does not follow the sheet order. For example, general_comments is
            // mapped third here but has position 33 in the sheet.
            Map(f => f.general_comments).Column(@"general_comments");
            Map(f => f.store_code).Column(@"store_code");
            Map(f => f.store_description).Column(@"store_description");
            Map(f => f.username).Column(@"username");
            Map(f => f.full_name).Column(@"full_name");
            Map(f => f.employee_code).Column(@"employee_code");
            // section_title is mapped before question_type, although the sheet places
            // question_type at 8 and section_title at 9.
            Map(f => f.section_title).Column(@"section_title");
            Map(f => f.question_type).Column(@"question_type");
            Map(f => f.question_title).Column(@"question_title");
            Map(f => f.question_hint).Column(@"question_hint");
            Map(f => f.choice_description).Column(@"choice_description");
            Map(f => f.answer_text).Column(@"answer_text");
            Map(f => f.answer_integer).Column(@"answer_integer");
            Map(f => f.answer_integer_from).Column(@"answer_integer_from");
            Map(f => f.answer_integer_to).Column(@"answer_integer_to");
            // answer_selected is mapped before answer_boolean, the reverse of their sheet
            // positions 18 and 17.
            Map(f => f.answer_selected).Column(@"answer_selected");
            Map(f => f.answer_boolean).Column(@"answer_boolean");
            Map(f => f.answer_date).Column(@"answer_date");
            Map(f => f.answer_date_from).Column(@"answer_date_from");
            Map(f => f.answer_date_to).Column(@"answer_date_to");
            Map(f => f.comments).Column(@"comments");
            // mandatory_question maps into a non-nullable bool.
            Map(f => f.mandatory_question).Column(@"mandatory_question");
            Map(f => f.question_answer_datetime).Column(@"question_answer_datetime");
            Map(f => f.start_date).Column(@"start_date");
            Map(f => f.end_date).Column(@"end_date");
            Map(f => f.related_entity_code).Column(@"related_entity_code");
            Map(f => f.related_entity_title).Column(@"related_entity_title");
            Map(f => f.related_entity_description).Column(@"related_entity_description");
            // From here down to has_attachments, the maps bind properties that have no sheet
            // position and are used outside the export.
            Map(f => f.company_id).Column(@"company_id");
            Map(f => f.questionnaire_answer_id).Column(@"questionnaire_answer_id");
            Map(f => f.questionnaire_id).Column(@"questionnaire_id");
            Map(f => f.finished).Column(@"finished");
            Map(f => f.questionnaire_iteration).Column(@"questionnaire_iteration");
            Map(f => f.completion_time).Column(@"completion_time");
            Map(f => f.is_deleted).Column(@"is_deleted");
            Map(f => f.person_descr).Column(@"person_descr");
            Map(f => f.store_descr).Column(@"store_descr");
            // has_attachments binds to an int property, so the source column is read as a number.
            Map(f => f.has_attachments).Column(@"has_attachments");
            // file_name has no column and must be filled after loading, or the attachments column
            // stays empty.
            Map(f => f.file_name).Ignore();
            // The poi columns and the extra dates follow the Ignore line. Placing a Map entry
            // before or after it has no bearing on where the value appears in the sheet.
            Map(f => f.poi_id).Column(@"poi_id");
            Map(f => f.poi_description).Column(@"poi_description");
            Map(f => f.date_finished).Column(@"date_finished");
            Map(f => f.questionnaire_open_date).Column(@"questionnaire_open_date");
            Map(f => f.final_submit_date).Column(@"final_submit_date");
            // confirmed_text and answered_text are mapped last but hold sheet positions 34 and 35.
            Map(f => f.confirmed_text).Column(@"confirmed_text");
            Map(f => f.answered_text).Column(@"answered_text");
            // AutoMap runs last so the explicit maps and the Ignore above take effect first.
            AutoMap();
        }
    }
    #endregion
}
