/*
 * Defines one row of a sales ranking spreadsheet. Each property's ExcelReportColumn attribute
 * gives its heading, and the positions 0 to 5 set the column order, from SPIF id through reward.
 */
using SELMELIN.Utilities.Reporting;

namespace SELMELIN.POCOs.Spif
{
    public class SPIFBasicSalesRanking
    {
        [ExcelReportColumn(columnName = "SPIF ID", position = 0)]
        public int spif_id { get; set; }
        [ExcelReportColumn(columnName = "Title", position = 1)]
        public string spif_title { get; set; }
        [ExcelReportColumn(columnName = "Employee Code", position = 2)]
        public string employee_code { get; set; }
        [ExcelReportColumn(columnName = "Employee Full Name", position = 3)]
        public string employee_full_name { get; set; }
        /// <summary>
        /// The result_value property is exported under the heading Rank.
        /// </summary>
        [ExcelReportColumn(columnName = "Rank", position = 4)]
        public int result_value { get; set; }
        [ExcelReportColumn(columnName = "Reward", position = 5)]
        public decimal reward_value { get; set; }

        public SPIFBasicSalesRanking() { }
    }
}
