/*
 * Defines one row of the admin view of target submissions: employee identity, store and submit
 * time, in Excel column order.
 */
using SELMELIN.Utilities.Reporting;
using System;

namespace SELMELIN.POCOs
{
    public class TargetSubmitAdminView
    {             
        /// <summary>
        /// Last name is at position 0 here, while CompanyUsersWithPass puts first name first.
        /// </summary>
        [ExcelReportColumn(columnName = "Last Name", position = 0)]
        public string last_name { get; set; }
        [ExcelReportColumn(columnName = "First Name", position = 1)]
        public string first_name { get; set; }
        [ExcelReportColumn(columnName = "Employee Code", position = 2)]
        public string employee_code { get; set; }
        [ExcelReportColumn(columnName = "Store Code", position = 3)]
        public string store_code { get; set; }
        /// <summary>
        /// This holds a full DateTime. TargetSubmitAdminViewKO formats it as text for display.
        /// </summary>
        [ExcelReportColumn(columnName = "Submit Time", position = 4)]
        public DateTime submit_time { get; set; }
     }
}
