/*
 * Defines both sides of a monthly flight plan export. FlightPlanPerMonthExportV1DbRecord is a flat
 * action row with its store, category, dates and recurrence data.
 * FlightPlanPerMonthExportV1ExcelRecord is the spreadsheet row, with 29 columns under Greek
 * headers. Five leading columns hold number, stores, category, title and a yearly count. Then come
 * twenty-four text cells, one per month: the first twelve headed [current] and the next twelve
 * [next]. Neither class contains conversion logic.
 */
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using SELMELIN.Utilities.Reporting;
using System;

namespace SELMELIN.POCOs
{
    public class FlightPlanPerMonthExportV1ExcelRecord
    {
        #region Properties
        /// <summary>
        /// Positions run from 0 to 28 without gaps or repeats, and position is the column order
        /// given to the reporting attribute. A new column therefore needs a free position.
        /// </summary>
        [ExcelReportColumn(columnName = "Αριθμός", position =0)]
        public int task_action_id { get; set; }

        [ExcelReportColumn(columnName = "Καταστήματα", position = 1)]
        public string team { get; set; }

        [ExcelReportColumn(columnName = "Κατηγορία", position = 2)]
        public string category { get; set; }

        [ExcelReportColumn(columnName = "Εργασίες Συντήρησης", position = 3)]
        public string title { get; set; }

        /// <summary>
        /// action_count_yearly_total is the only numeric count among the exported columns. Month
        /// cells are strings, so a cell can hold any text rather than a number.
        /// </summary>
        [ExcelReportColumn(columnName = "Συντηρήσεις Ανά Έτος", position = 4)]
        public int action_count_yearly_total { get; set; }

        /// <summary>
        /// The [current] months January to December take positions 5 to 16, and the _next
        /// properties repeat them at 17 to 28. So position equals 5 plus the zero-based month
        /// index, plus 12 for the next block; for example, april_next is 5 + 3 + 12 = 20.
        /// </summary>
        [ExcelReportColumn(columnName = "Ιανουάριος [current]", position = 5)]
        public string january { get; set; }
        [ExcelReportColumn(columnName = "Φεβρουάριος [current]", position = 6)]
        public string february { get; set; }
        [ExcelReportColumn(columnName = "Μάρτιος [current]", position = 7)]
        public string march { get; set; }
        [ExcelReportColumn(columnName = "Απρίλιος [current]", position = 8)]
        public string april { get; set; }
        [ExcelReportColumn(columnName = "Μάιος [current]", position = 9)]
        public string may { get; set; }
        [ExcelReportColumn(columnName = "Ιούνιος [current]", position = 10)]
        public string june { get; set; }
        [ExcelReportColumn(columnName = "Ιούλιος [current]", position = 11)]
        public string july { get; set; }
        [ExcelReportColumn(columnName = "Αύγουστος [current]", position = 12)]
        public string august { get; set; }
        [ExcelReportColumn(columnName = "Σεπτέμβριος [current]", position = 13)]
        public string september { get; set; }
        [ExcelReportColumn(columnName = "Οκτώβριος [current]", position = 14)]
        public string october { get; set; }
        [ExcelReportColumn(columnName = "Νοέμβριος [current]", position = 15)]
        public string november { get; set; }
        [ExcelReportColumn(columnName = "Δεκέμβριος [current]", position = 16)]
        public string december { get; set; }
        [ExcelReportColumn(columnName = "Ιανουάριος [next]", position = 17)]
        public string january_next { get; set; }
        [ExcelReportColumn(columnName = "Φεβρουάριος [next]", position = 18)]
        public string february_next { get; set; }
        [ExcelReportColumn(columnName = "Μάρτιος [next]", position = 19)]
        public string march_next { get; set; }
        [ExcelReportColumn(columnName = "Απρίλιος [next]", position = 20)]
        public string april_next { get; set; }
        [ExcelReportColumn(columnName = "Μάιος [next]", position = 21)]
        public string may_next { get; set; }
        [ExcelReportColumn(columnName = "Ιούνιος [next]", position = 22)]
        public string june_next { get; set; }
        [ExcelReportColumn(columnName = "Ιούλιος [next]", position = 23)]
        public string july_next { get; set; }
        [ExcelReportColumn(columnName = "Αύγουστος [next]", position = 24)]
        public string august_next { get; set; }
        [ExcelReportColumn(columnName = "Σεπτέμβριος [next]", position = 25)]
        public string september_next { get; set; }
        [ExcelReportColumn(columnName = "Οκτώβριος [next]", position = 26)]
        public string october_next { get; set; }
        [ExcelReportColumn(columnName = "Νοέμβριος [next]", position = 27)]
        public string november_next { get; set; }
        [ExcelReportColumn(columnName = "Δεκέμβριος [next]", position = 28)]
        public string december_next { get; set; }

        #endregion Properties

        #region Complex Members


        #endregion Complex Members
    }

    /// <summary>
    /// Database-side row with no Excel attributes. Store, Category and StoreID are PascalCase,
    /// while the other properties are snake_case.
    /// </summary>
    public class FlightPlanPerMonthExportV1DbRecord
    {
        public int task_action_id { get; set; }
        /// <summary>
        /// recurrence_schedule and date_iteration_type are raw ints and cron_trigger is a plain
        /// string; nothing in this class interprets them.
        /// </summary>
        public int recurrence_schedule { get; set; }

        public string Store { get; set; }
        public string Category { get; set; }
        public string title { get; set; }

        public int StoreID { get; set; }
        public int base_schedule_action_id { get; set; }
        public DateTime start_date { get; set; }
        public DateTime due_date { get; set; }
        public DateTime last_recurrence_date { get; set; }
        public int date_iteration_type { get; set; }
        public string cron_trigger { get; set; }
        public int yearly_count { get; set; }
        public int company_id { get; set; }



    }
}
