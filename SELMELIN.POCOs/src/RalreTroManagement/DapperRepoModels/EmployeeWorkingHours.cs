using BTInfra.Data;
using SELMELIN.POCOs.Knockout;
using SELMELIN.Utilities.Reporting;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.RalreTroManagement.DapperRepoModels
{
    /// <summary>
    /// One clock action for an employee on a date; the column headers match the raw field names
    /// used in the file.
    /// </summary>
    public class EmployeeWorkingHours : IObjectWithState
    {
        [ExcelReportIgnore]
        [Key]
        public int record_id { get; set; } //NOT NULL AUTO_INCREMENT
        [ExcelReportIgnore]
        public Guid batch_id { get; set; } //NOT NULL 
        [ExcelReportColumn(columnName = "employee_code", position = 0)]
        public string employee_code { get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "action_date", position = 1)]
        public DateTime action_date { get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "action_type", position = 2)]
        public string action_type { get; set; } //NOT NULL
        /// <summary>
        /// The time of day is held apart from action_date, so the two must be combined to get the
        /// moment.
        /// </summary>
        [ExcelReportColumn(columnName = "action_time", position = 3)]
        public TimeSpan action_time { get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "has_record", position = 4)]
        public string has_record { get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "comments", position = 5)]
        public string comments { get; set; } //NOT NULL
        [ExcelReportIgnore]
        public int company_id { get; set; } //NOT NULL
        [ExcelReportIgnore]
        public int create_user { get; set; } //NOT NULL
        [ExcelReportIgnore]
        public DateTime create_date { get; set; } //NOT NULL
        [ExcelReportIgnore]
        public int last_user { get; set; } //NOT NULL
        [ExcelReportIgnore]
        public DateTime last_update { get; set; } //NOT NULL
        /// <summary>
        /// This State has no AutoMapper IgnoreMap attribute, unlike GroupMonthlyBudget, so mappings
        /// will try to copy it.
        /// </summary>
        [ExcelReportIgnore]
        public State State { get; set; }
    }

    /// <summary>
    /// Metadata for the client grid; it maps every property of EmployeeWorkingHours, including the
    /// audit fields and State.
    /// </summary>
    public class EmployeeWorkingHoursKO : KoObject<EmployeeWorkingHours>
    {
        public EmployeeWorkingHoursKO()
        {
            // Object name for meta data view model
            this.ObjectName = "EmployeeWorkingHoursOverview";

            // you can user the Map() function to explicitly map each property or AutoMap()
            AutoMap();
        }
    }
}
