/*
 * Summarises one import batch for the Excel report: the creation date, the batch ids as a single
 * string, and the total, succeeded and failed record counts.
 */
using System;
using SELMELIN.Utilities.Reporting;

namespace SELMELIN.POCOs
{
    public class CompanyUserLogView
    {
        /// <summary>
        /// The date is exported under the heading Import Identity, not Create Date.
        /// </summary>
        [ExcelReportColumn(columnName = "Import Identity", position = 0)]
        public DateTime create_date { get; set; }
        [ExcelReportColumn(columnName = "Batch Id", position = 1)]
        public string batch_ids { get; set; }
        [ExcelReportColumn(columnName = "Total", position = 2)]
        public int total_records { get; set; }
        [ExcelReportColumn(columnName = "Succeeded", position = 3)]
        public int succeeded_record { get; set; }
        [ExcelReportColumn(columnName = "Failed", position = 4)]
        public int failed_record { get; set; }

    }
}
