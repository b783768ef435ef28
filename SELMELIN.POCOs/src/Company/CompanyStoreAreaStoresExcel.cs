/*
 * Defines the export layout for store areas. The attributes set the header text and the column
 * position, numbered 0 to 3.
 */
using SELMELIN.Utilities.Reporting;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Company
{
    public class CompanyStoreAreaStoresExcel
    {
        [ExcelReportColumn(columnName = "Code", position = 0)]
        public string code { get; set; }
        [ExcelReportColumn(columnName = "Description", position = 1)]
        public string description { get; set; }
        [ExcelReportColumn(columnName = "Comments", position = 2)]
        public string comment { get; set; }
        /// <summary>
        /// All of an area's stores go into this one string cell.
        /// </summary>
        [ExcelReportColumn(columnName = "Stores", position = 3)]
        public string stores { get; set; }
    }
}
