/*
 * Describes one detail row of an import batch for the Excel report: code and id pairs for
 * scorecard, KPI, period and entity, plus an error description, with a copy constructor that
 * duplicates a row.
 */
using System;
using System.ComponentModel.DataAnnotations;
using SELMELIN.Utilities.Reporting;

namespace SELMELIN.POCOs
{
    public class CompanyUserLogDetailView
    {
        /// <summary>
        /// batch_id carries the data-annotations Key attribute, but its map entry marks no key; the
        /// report positions 0 to 10 follow declaration order.
        /// </summary>
        [Key, ExcelReportColumn(columnName = "Batch Id", position = 0)]
        public Guid batch_id { get; set; }
        [ExcelReportColumn(columnName = "Create Date", position = 1)]
        public DateTime create_date { get; set; }
        [ExcelReportColumn(columnName = "Score Card Code", position = 2)]
        public string scorecard_code { get; set; }
        [ExcelReportColumn(columnName = "Score Card Id", position = 3)]
        public int scorecard_id { get; set; }
        [ExcelReportColumn(columnName = "KPI Code", position = 4)]
        public string kpi_code { get; set; }
        [ExcelReportColumn(columnName = "KPI Id", position = 5)]
        public int kpi_id { get; set; }
        [ExcelReportColumn(columnName = "Period Code", position = 6)]
        public string period_code { get; set; }
        [ExcelReportColumn(columnName = "Period Id", position = 7)]
        public int period_id { get; set; }
        [ExcelReportColumn(columnName = "Entity Code", position = 8)]
        public string entity_code { get; set; }
        [ExcelReportColumn(columnName = "Entity Id", position = 9)]
        public int entity_id { get; set; }
        [ExcelReportColumn(columnName = "Error Description", position = 10)]
        public string error_description { get; set; }

        public CompanyUserLogDetailView() { }

        /// <summary>
        /// Copies all eleven properties one at a time, so a property added to the class must also
        /// be added here, or the copy keeps its default; a null model throws
        /// NullReferenceException.
        /// </summary>
        public CompanyUserLogDetailView(CompanyUserLogDetailView model)
        {
            batch_id = model.batch_id;
            create_date = model.create_date;
            scorecard_code = model.scorecard_code;
            scorecard_id = model.scorecard_id;
            kpi_code = model.kpi_code;
            kpi_id = model.kpi_id;
            period_code = model.period_code;
            period_id = model.period_id;
            entity_code = model.entity_code;
            entity_id = model.entity_id;
            error_description = model.error_description;
        }
    }
}
