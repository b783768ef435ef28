/*
 * Defines one exported scoring row of a batch. Nine properties carry Excel column headers at
 * positions 0 to 8. Identifiers come first, then the score values, then the date the scoring ran.
 */
using Newtonsoft.Json;
using SELMELIN.Utilities.Reporting;
using System;

namespace SELMELIN.POCOs
{
    public class PYABatchExportRow
    {
        [ExcelReportColumn(columnName = "BatchID", position = 0)]
        public int batch_id { get; set; }
        [ExcelReportColumn(columnName = "ScoreID", position = 1)]
        public int score_id { get; set; }
        [ExcelReportColumn(columnName = "Customer Code", position = 2)]
        public string customer_code { get; set; }
        [ExcelReportColumn(columnName = "Header Score Value", position = 3)]
        public decimal header_score_value { get; set; }
        [ExcelReportColumn(columnName = "Score Base Value", position = 4)]
        public decimal score_base_value { get; set; }
        [ExcelReportColumn(columnName = "Description", position = 5)]
        public string description { get; set; }
        [ExcelReportColumn(columnName = "ScoreFinding", position = 6)]
        public string score_finding { get; set; }
        [ExcelReportColumn(columnName = "ScoreValue", position = 7)]
        public decimal score_value { get; set; }        
        /// <summary>
        /// The property name says run date, but the header written to the sheet is "Scoring Date".
        /// </summary>
        [ExcelReportColumn(columnName = "Scoring Date", position = 8)]
        public DateTime score_run_date { get; set; }
    }
}
