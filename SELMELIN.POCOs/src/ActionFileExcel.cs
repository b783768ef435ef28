/*
 * Shapes per-store action data into flat rows for a spreadsheet export and bundles them with a
 * second row list. Attributes on each property either mark it as a column, with a header and a
 * position, or keep it out of the sheet. Read-only properties turn the numeric status, priority
 * and minute total into display text when read. The container holds the two row lists side by
 * side, and nothing here links one list's rows to the other's.
 */
namespace SELMELIN.POCOs
{
    using SELMELIN.Utilities;
    using SELMELIN.Utilities.Reporting;
    using SELMELIN.POCOs.Tasks;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using BTInfra.Data;
    using AutoMapper;
    /// <summary>
    /// Each row joins an action's code, title, status, priority and dates with one store's name,
    /// dates and task statistics. The exported columns use positions 0 to 16, each once, in an
    /// order unlike the declaration order, so a new column needs an unused position.
    /// </summary>
    public class ActionStoreExcel : IObjectWithState
    {
        [ExcelReportIgnore]
        public int task_action_id { get; set; }
        [ExcelReportColumn(columnName = "Action Code", position = 1)]
        public string code { get; set; }
        [ExcelReportColumn(columnName = "Action Title", position = 2)]
        public string title { get; set; }
        [ExcelReportIgnore]
        public string description { get; set; }
        [ExcelReportIgnore]
        public string department_action { get; set; }
        [ExcelReportIgnore]
        public string department_category { get; set; }
        [ExcelReportIgnore]
        public bool show_in_flight_plan { get; set; }
        [ExcelReportIgnore]
        public string Department { get; set; }
        [ExcelReportIgnore]
        public string Category { get; set; }
        [ExcelReportIgnore]
        public int status { get; set; }
        [ExcelReportColumn(columnName = "Status", position = 9)]
        public string StatusDescr
        {
            get
            {
                // Each of the eight listed status enum values maps to a fixed upper-case label,
                // and any other integer yields "NO STATUS". The casts to int keep the case labels
                // constant so they can be compared with the int field.
                switch (status)
                {
                    case ((int)Enums.TaskActionStatus.Draft):
                        return "DRAFT";
                    case ((int)Enums.TaskActionStatus.PendingApproval):
                        return "PENDING APPROVAL";
                    case ((int)Enums.TaskActionStatus.Published):
                        return "PUBLISHED";
                    case ((int)Enums.TaskActionStatus.Cancelled):
                        return "CANCELLED";
                    case ((int)Enums.TaskActionStatus.Rejected):
                        return "REJECTED";
                    case ((int)Enums.TaskActionStatus.Completed):
                        return "COMPLETED";
                    case ((int)Enums.TaskActionStatus.Queued):
                        return "QUEUED";
                    case ((int)Enums.TaskActionStatus.Overdue):
                        return "OVERDUE";
                    default:
                        return "NO STATUS";
                }
            }
        }
        [ExcelReportIgnore]
        public int priority { get; set; }
        [ExcelReportColumn(columnName = "Priority", position = 10)]
        public string PriorityDescr
        {
            get
            {
                // Same pattern as the status text: four priority enum values get labels, and every
                // other integer reads "NO PRIORITY".
                switch (priority)
                {
                    case ((int)Enums.TaskPriority.Normal):
                        return "NORMAL";
                    case ((int)Enums.TaskPriority.High):
                        return "HIGH";
                    case ((int)Enums.TaskPriority.Critical):
                        return "CRITICAL";
                    case ((int)Enums.TaskPriority.ShowStopper):
                        return "SHOW STOPPER";
                    default:
                        return "NO PRIORITY";
                }
            }
        }

        [ExcelReportColumn(columnName = "Start Date", position = 11)]
        public DateTime start_date { get; set; }

        [ExcelReportColumn(columnName = "Due Date", position = 12)]
        public DateTime due_date { get; set; }

        [ExcelReportColumn(columnName = "Store", position = 0)]
        public string Store { get; set; }

        [ExcelReportColumn(columnName = "Overdue Tasks", position = 4)]
        public decimal StoreStatisticsLateTasks { get; set; }

        [ExcelReportColumn(columnName = "Not Doable Tasks", position = 5)]
        public decimal StoreStatisticsNotDoableTasks { get; set; }

        [ExcelReportColumn(columnName = "Completed Tasks", position = 6)]
        public decimal StoreStatisticsCompletedTasks { get; set; }

        [ExcelReportColumn(columnName = "Total Tasks", position = 7)]
        public int StoreStatisticsTotalTasks { get; set; }

        [ExcelReportColumn(columnName = "Completion Percentage", position = 3)]
        public decimal StoreStatisticsPctCompleted { get; set; }
        
        /// <summary>
        /// The text property below treats this as a count of minutes, and only that text reaches
        /// the export.
        /// </summary>
        [ExcelReportIgnore]
        public int StoreStatisticsEstimatedWorkhoursTotal { get; set; }

        [ExcelReportColumn(columnName = "Total Estimated Workhours", position = 8)]
        public string StoreStatisticsEstimatedWorkhoursTotalDescr
        {
            get
            {
                // Zero and negative totals both fall through to "0m".
                if (StoreStatisticsEstimatedWorkhoursTotal > 0 )
                {
                    // Integer division drops the remainder, which the next line keeps. For
                    // example, 135 gives 2 hours and 15 minutes, so "2h 15m"; 120 gives 0 minutes
                    // and reads "2h " with its trailing space.
                    var exHours = Math.Abs(StoreStatisticsEstimatedWorkhoursTotal / 60);

                    var exMinutes = StoreStatisticsEstimatedWorkhoursTotal % 60;

                    return exHours.ToString() + "h " + (exMinutes > 0 ? exMinutes.ToString() + "m" : "");

                }

                return "0m";
            }
        }
        /// <summary>
        /// The store dates are held as text and exported as given, so their format is set wherever
        /// they are filled.
        /// </summary>
        [ExcelReportColumn(columnName = "Store Start Date", position = 13)]
        public string store_start_date { get; set; }

        [ExcelReportColumn(columnName = "Store Last Update", position = 14)]
        public string store_last_update { get; set; }

        [ExcelReportColumn(columnName = "Terminate Info", position = 15)]
        public string terminate_info { get; set; }

        [ExcelReportColumn(columnName = "Action History", position = 16)]
        public string action_history { get; set; }


        //Recurrence Info

        [ExcelReportIgnore]
        public int recurrence_schedule { get; set; }
        #region Ignore Fileds

        [ExcelReportIgnore]
        public int store_id { get; set; }

        [ExcelReportIgnore]
        public int base_schedule_action_id { get; set; }


        [ExcelReportIgnore]
        public DateTime last_recurrence_date { get; set; }

        [ExcelReportIgnore]
        public int date_iteration_type { get; set; }

        [ExcelReportIgnore]
        public string cron_trigger { get; set; }

        [ExcelReportIgnore]
        public int yearly_count { get; set; }

        [ExcelReportIgnore]
        public int company_id { get; set; }
        
        /// <summary>
        /// IgnoreMap stops AutoMapper from mapping the tracking state, and ExcelReportIgnore keeps
        /// it out of the sheet.
        /// </summary>
        [IgnoreMap]
        [ExcelReportIgnore]
        public BTInfra.Data.State State { get; set; }
        #endregion
    }
    /// <summary>
    /// Neither list is initialised, so both stay null until a caller assigns them.
    /// </summary>
    public class ActionFullExcel
    {        
        public List<ActionStoreExcel> ActionStoreData { get; set; }
        public List<TaskStoreActionExcel> TaskStoreActionData { get; set; }

    }
}
