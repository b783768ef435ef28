/*
 * Describes one financial budget line used for Excel reporting and a Knockout view. The
 * ExcelReportColumn positions order the sheet as version, year, month, route, code, vessel,
 * description, value, which differs from the order the properties are declared in. id, vesselID
 * and State carry ExcelReportIgnore and stay out of the sheet.
 */
using BTInfra.Data;
using SELMELIN.POCOs.Knockout;
using SELMELIN.Utilities.Reporting;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SELMELIN.POCOs
{
    public class RalreTroFinancialBudget : IObjectWithState
    {
        [Key]
        [ExcelReportIgnore]
        public int id { get; set; }
        [ExcelReportColumn(columnName = "Version", position = 0)]
        public string version { get; set; }
        [ExcelReportColumn(columnName = "Code", position = 4)]
        public string code { get; set; }
        [ExcelReportColumn(columnName = "Vessel", position = 5)]
        public string vessel { get; set; }
        [ExcelReportIgnore]
        public string vesselID { get; set; }
        [ExcelReportColumn(columnName = "Description", position = 6)]
        public string description { get; set; }
        [ExcelReportColumn(columnName = "Value", position = 7)]
        public decimal value { get; set; }
        [ExcelReportColumn(columnName = "Route", position = 3)]
        public string route { get; set; }
        [ExcelReportColumn(columnName = "Month", position = 2)]
        public string month { get; set; }
        [ExcelReportColumn(columnName = "Year", position = 1)]
        public int year { get; set; }
        /// <summary>
        /// Satisfies IObjectWithState and is not exported.
        /// </summary>
        [ExcelReportIgnore]
        public BTInfra.Data.State State { get; set; }
    }
    public class RalreTroFinancialBudgetKO : KoObject<RalreTroFinancialBudget>
    {
        public RalreTroFinancialBudgetKO() : base()
        {
            // The client object name differs from the class name.
            ObjectName = "FinancialBudgetOverview";
            AutoMap();
        }
    }
}
