/*
 * Describes one login record for the Excel report: attributes give each exported column its
 * heading and position, and log_id, person_id, ip and company_id are marked to be left out.
 */
using SELMELIN.Utilities.Reporting;
using System;

namespace SELMELIN.POCOs
{
    public class CompanyLoginsView
    {
        [ExcelReportColumn(columnName = "Last Name", position = 0)]
        public string last_name { get; set; }
        [ExcelReportColumn(columnName = "First Name", position = 1)]
        public string first_name { get; set; }
        [ExcelReportColumn(columnName = "Employee Code", position = 2)]
        public string employee_code { get; set; }
        [ExcelReportColumn(columnName = "Store Code", position = 4)]
        public string store_code { get; set; }
        [ExcelReportColumn(columnName = "Store Description", position = 5)]
        public string description { get; set; }
        [ExcelReportIgnore]
        public int log_id { get; set; }
        /// <summary>
        /// Declared after log_id but given position 3, between Employee Code (2) and Store Code
        /// (4); the exported positions run 0 to 7 with no gaps or repeats.
        /// </summary>
        [ExcelReportColumn(columnName = "Username", position = 3)]
        public string username { get; set; }
        [ExcelReportIgnore]
        public int person_id { get; set; }
        [ExcelReportIgnore]
        public string ip { get; set; }

        [ExcelReportColumn(columnName = "Login Date", position = 6)]
        public DateTime in_date { get; set; }
        [ExcelReportColumn(columnName = "Login Time", position = 7)]
        public TimeSpan in_time { get; set; }
        [ExcelReportIgnore]
        public int company_id { get; set; }
    }

}
