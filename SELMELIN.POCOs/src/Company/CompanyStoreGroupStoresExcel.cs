/*
 * Defines the export layout for store groups, with the same four headers and positions as the
 * store area export.
 */
using SELMELIN.Utilities.Reporting;

namespace SELMELIN.POCOs.Company
{
    public class CompanyStoreGroupStoresExcel
    {
        [ExcelReportColumn(columnName = "Code", position = 0)]
        public string code { get; set; }
        [ExcelReportColumn(columnName = "Description", position = 1)]
        public string description { get; set; }
        [ExcelReportColumn(columnName = "Comments", position = 2)]
        public string comment { get; set; }
        /// <summary>
        /// All of the group's stores go into this one string cell.
        /// </summary>
        [ExcelReportColumn(columnName = "Stores", position = 3)]
        public string stores { get; set; }
    }
}
