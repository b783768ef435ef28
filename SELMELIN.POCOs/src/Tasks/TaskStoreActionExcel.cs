/*
 * Describes one exported row. Each property marked ExcelReportColumn becomes a sheet column with
 * that header at its position, and the positions run from 0 to 23 without gaps. ExcelReportIgnore
 * keeps the five id and helper properties out of the sheet. Nullable dates can carry no value,
 * while the plain int and bool columns always hold one.
 */
using SELMELIN.Utilities.Reporting;
using System;

namespace SELMELIN.POCOs.Tasks
{
    /// <summary>
    /// One task row of the "Tasks" sheet in the action Excel export, read from
    /// company_task_action_store_data_view. Ids are kept for lookups but not exported; the other
    /// columns keep the order of the query. completed_as_overdue, completion_date and response_time
    /// are only filled by the single-store query.
    /// </summary>
    public class TaskStoreActionExcel
    {
        [ExcelReportColumn(columnName = "Task Code", position = 0)]
        public string TaskCode { get; set; }
        [ExcelReportColumn(columnName = "Task Title", position = 1)]
        public string TaskTitle { get; set; }
        [ExcelReportColumn(columnName = "Status", position = 2)]
        public string Status { get; set; }
        [ExcelReportColumn(columnName = "Assignment Type", position = 3)]
        public string AssignmentType { get; set; }
        [ExcelReportColumn(columnName = "Priority", position = 4)]
        public string Priority { get; set; }
        [ExcelReportColumn(columnName = "Department", position = 5)]
        public string Department { get; set; }
        [ExcelReportColumn(columnName = "Start Date", position = 6)]
        public DateTime? StartDate { get; set; }
        [ExcelReportColumn(columnName = "Due Date", position = 7)]
        public DateTime? DueDate { get; set; }
        /// <summary>
        /// Ignored properties stay available to code but never reach the sheet. Positions 0 to 23
        /// are all taken, so a newly exported column needs position 24 or a shift of the others.
        /// </summary>
        [ExcelReportIgnore]
        public int company_id { get; set; }
        [ExcelReportIgnore]
        public int task_action_header_id { get; set; }
        [ExcelReportColumn(columnName = "Parent Task Code", position = 8)]
        public string ParentTaskCode { get; set; }
        [ExcelReportIgnore]
        public int parent_task_id { get; set; }
        [ExcelReportColumn(columnName = "Assignee", position = 9)]
        public string Assignee { get; set; }
        /// <summary>
        /// CompletionNumber and EstimatedTime are plain ints, so a value the query does not fill
        /// reads as 0.
        /// </summary>
        [ExcelReportColumn(columnName = "Completion Number", position = 10)]
        public int CompletionNumber { get; set; }
        [ExcelReportColumn(columnName = "Estimated Time", position = 11)]
        public int EstimatedTime { get; set; }
        [ExcelReportColumn(columnName = "Completion Type", position = 12)]
        public string CompletionType { get; set; }
        [ExcelReportColumn(columnName = "Visible From Date", position = 13)]
        public DateTime? VisibleFromDate { get; set; }
        [ExcelReportColumn(columnName = "Required File Types", position = 14)]
        public string RequiredFileTypes { get; set; }
        /// <summary>
        /// calculated_actual_time is not exported, and it is a separate property from ActualTime
        /// below, which feeds the Actual Time column; setting one does not fill the other.
        /// </summary>
        [ExcelReportIgnore]
        public int calculated_actual_time { get; set; }
        [ExcelReportColumn(columnName = "Actual Time", position = 15)]
        public int ActualTime { get; set; }
        [ExcelReportColumn(columnName = "Action", position = 16)]
        public string Action { get; set; }
        [ExcelReportColumn(columnName = "Store", position = 17)]
        public string Store { get; set; }
        [ExcelReportIgnore]
        public int store_id { get; set; }
        /// <summary>
        /// last_update is the one non-nullable date column, so it reads as DateTime.MinValue if the
        /// query does not set it.
        /// </summary>
        [ExcelReportColumn(columnName = "Last Update", position = 18)]
        public DateTime last_update { get; set; }
        [ExcelReportColumn(columnName = "Quick Response", position = 19)]
        public string quick_response { get; set; }
        /// <summary>
        /// Being a string or a nullable date, completed_as_overdue, completion_date and
        /// response_time simply stay null on rows from queries that do not fill them.
        /// </summary>
        [ExcelReportColumn(columnName = "Completed As Overdue", position = 20)]
        public string completed_as_overdue { get; set; }
        [ExcelReportColumn(columnName = "Completion Date", position = 21)]
        public DateTime? completion_date { get; set; }
        /// <summary>
        /// A bool, so unlike the text columns it always carries true or false.
        /// </summary>
        [ExcelReportColumn(columnName = "Marked Cannot Be Done Once", position = 22)]
        public bool marked_cannot_be_done_once { get; set; }
        [ExcelReportColumn(columnName = "Response Time", position = 23)]
        public string response_time { get; set; }
    }
}
