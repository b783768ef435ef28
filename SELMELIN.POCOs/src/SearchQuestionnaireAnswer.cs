/*
 * Holds one row of a questionnaire answer search result, with both raw columns and read-only
 * string properties computed for spreadsheet export. Attributes pick which members appear in the
 * Excel report and at which column position. Raw date and point members are hidden there and shown
 * through formatted wrappers instead. State comes from IObjectWithState and is kept out of
 * AutoMapper mapping.
 */
using AutoMapper;
using BTInfra.Data;
using SELMELIN.Utilities.Reporting;
namespace SELMELIN.POCOs
{
    using System;
    using System.ComponentModel.DataAnnotations;

    public class SearchQuestionnaireAnswer : IObjectWithState
    {
        /// <summary>
        /// Key marks the answer id as the entity key; it is the first report column, at position 0.
        /// </summary>
        [Key]
        [ExcelReportColumn(columnName = @"Answer", position = 0)]
        public int questionnaire_answer_id { get; set;}
        [ExcelReportIgnore]
        public int questionnaire_id { get; set;}
        [ExcelReportIgnore]
        public int store_id { get; set;}
        [ExcelReportColumn(columnName = @"Store", position = 2)]
        [ExcelReportIgnore]
        public string store_descr { get; set;}
        [ExcelReportColumn(columnName = @"Store ID", position = 1)]
        public string store_code { get; set;}
        [ExcelReportColumn(columnName = @"Person", position = 3)]
        public string person_descr { get; set;}
        [ExcelReportIgnore]
        public int person_id { get; set;}
        [ExcelReportIgnore]
        public string user_first_name { get; set;}
        [ExcelReportIgnore]
        public string user_last_name { get; set;}
        [ExcelReportIgnore]
        public string user_employee_code { get; set;}
        [ExcelReportIgnore]
        public string tot_points { get; set;}
        [ExcelReportColumn(columnName = @"Related Codes", position = 4)]
        public string related_entity_code { get; set;}
        [ExcelReportColumn(columnName = @"Related Titles", position = 5)]
        public string related_entity_title { get; set;}
        [ExcelReportColumn(columnName = @"Related Descriptions", position = 6)]
        public string related_entity_description { get; set;}
        [ExcelReportIgnore]
        public DateTime start_date { get; set;}
        [ExcelReportColumn(columnName = @"Start Date", position = 7)]
        public string start_date_excel 
        {
            // Adds create_time to start_date before formatting, e.g. a start_date at midnight plus
            // a create_time of 9 h 30 min shows 09:30:00 as its time; in .NET custom formats the
            // slash and colon become the current culture's date and time separators.
            get { return (start_date + create_time).ToString(@"dd/MM/yyyy HH:mm:ss"); } 
        }
        [ExcelReportIgnore]
        public DateTime end_date { get; set;}
        [ExcelReportColumn(columnName = @"End Date", position = 8)]
        public string end_date_excel 
        {
            // Formats the end date without a time of day, using the same culture-dependent
            // separators as the start column.
            get { return (end_date).ToString(@"dd/MM/yyyy"); } 
        }
        [ExcelReportColumn(columnName = @"POI", position = 9)]
        public string poi_description { get; set;}
        [ExcelReportIgnore]
        public DateTime? date_finished { get; set;}
        [ExcelReportColumn(columnName = @"Finished On", position = 10)]
        public string date_finished_excel 
        {
            // A null date_finished yields an empty string; otherwise the value uses the current
            // culture's default date and time format.
            get { return (date_finished).ToString(); } 
        }
        [ExcelReportColumn(columnName = @"Iteration", position = 11)]
        public int iteration { get; set;}
        [ExcelReportIgnore]
        public int questionnaire_iteration { get; set;}
        [ExcelReportIgnore]
        public decimal points { get; set;}
        [ExcelReportColumn(columnName = @"Points", position = 12)]
        public string points_pct 
        {
            // Appends a percent sign without scaling, so points of 75.5 show as 75.5%; the number
            // itself follows the current culture's decimal separator.
            get { return (points).ToString()+ @"%"; } 
        }
        [ExcelReportIgnore]
        public decimal totalpoints { get; set;}
        [ExcelReportColumn(columnName = @"Is Deleted", position = 13)]
        public bool is_deleted { get; set;}
        [ExcelReportIgnore]
        public int rating { get; set;}
        [ExcelReportIgnore]
        public string comments { get; set;}
        [ExcelReportIgnore]
        public int completion_time { get; set;}
        [ExcelReportIgnore]
        public bool paused { get; set;}
        [ExcelReportIgnore]
        public bool stopped { get; set;}
        [ExcelReportIgnore]
        public bool finished { get; set;}
        [ExcelReportIgnore]
        public int confirmed_questions { get; set;}
        [ExcelReportIgnore]
        public int total_questions { get; set;}
        [ExcelReportIgnore]
        public bool created_by_recurrence { get; set;}
        [ExcelReportIgnore]
        public bool allow_revision { get; set;}
        [ExcelReportIgnore]
        public int revision_for { get; set;}
        [ExcelReportIgnore]
        public int revision_number { get; set;}
        [ExcelReportIgnore]
        public int revised_by { get; set;}
        [ExcelReportIgnore]
        public bool mandatory { get; set;}
        [ExcelReportIgnore]
        public bool is_advanced_search { get; set;}
        [ExcelReportIgnore]
        public int task_id { get; set;}            
        [ExcelReportIgnore]
        public int poi_id { get; set;}
        [ExcelReportIgnore]
        public TimeSpan create_time { get; set; }
        /// <summary>
        /// IgnoreMap keeps State out of AutoMapper mappings, so mapping into this type leaves it
        /// unset by the mapper.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }
    }
}
