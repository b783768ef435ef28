/*
 * Holds one imported row of a group's monthly budget: a code, a description, an amount for each
 * month, a total P&L and audit fields. ExcelReportColumn gives the report header and order,
 * positions 0 to 15, and ExcelReportIgnore keeps the key, batch, user, company, last-update and
 * state fields out of the export. The comments note that every column is NOT NULL in the table.
 */
using BTInfra.Data;
using SELMELIN.POCOs.Knockout;
using SELMELIN.Utilities.Reporting;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.RalreTroManagement.DapperRepoModels
{
    public class GroupMonthlyBudget : IObjectWithState
    {
        /// <summary>
        /// Key plus AUTO_INCREMENT means the database assigns record_id, so it is left out of both
        /// input and report.
        /// </summary>
        [ExcelReportIgnore]
        [Key]
        public int record_id { get; set; } //NOT NULL AUTO_INCREMENT
        /// <summary>
        /// batch_id groups rows that were imported together.
        /// </summary>
        [ExcelReportIgnore]
        public Guid batch_id  { get; set; } //NOT NULL 
        [ExcelReportColumn(columnName = "Code", position = 0)]
        public string code { get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "Description", position =1)]
        public string description { get; set; } //NOT NULL
        /// <summary>
        /// The twelve month columns take positions 2 to 13, January to December, so the report
        /// reads left to right through the year.
        /// </summary>
        [ExcelReportColumn(columnName = "Januray", position = 2)]
        public decimal january { get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "February", position = 3)]
        public decimal february { get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "March", position = 4)]
        public decimal march { get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "April", position = 5)]
        public decimal april { get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "May", position = 6)]
        public decimal may { get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "June", position = 7)]
        public decimal june { get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "July", position = 8)]
        public decimal july { get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "August", position = 9)]
        public decimal august { get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "September", position = 10)]
        public decimal september { get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "October", position = 11)]
        public decimal october { get; set; } //NOT NULL October
        [ExcelReportColumn(columnName = "November", position = 12)]
        public decimal november { get; set; } //NOT NULL November
        [ExcelReportColumn(columnName = "December", position = 13)]
        public decimal december { get; set; } //NOT NULL December
        /// <summary>
        /// total_pnl is stored as its own value; nothing in this class sums the month columns into
        /// it.
        /// </summary>
        [ExcelReportColumn(columnName = "Total P&L", position = 14)]
        public decimal total_pnl { get; set; } //NOT NULL
        [ExcelReportIgnore]
        public int create_user { get; set; } //NOT NULL
        /// <summary>
        /// The creation stamp is the one audit field exported, shown under the header Import On at
        /// the last position, 15.
        /// </summary>
        [ExcelReportColumn(columnName = "Import On", position = 15)]
        public DateTime create_date { get; set; } //NOT NULL
        [ExcelReportIgnore]
        public int last_user { get; set; } //NOT NULL
        [ExcelReportIgnore]
        public DateTime last_update { get; set; } //NOT NULL
        [ExcelReportIgnore]
        public int company_id { get; set; } //NOT NULL
        /// <summary>
        /// Excluded both from AutoMapper mapping and from the Excel export, so only this class's
        /// own code sets State.
        /// </summary>
        [AutoMapper.IgnoreMap]
        [ExcelReportIgnore]
        public State State { get; set; }
    }
}
