/*
 * Defines one row of a user report that includes login credentials. It has ten string properties,
 * and each carries an Excel report column header and a position from 0 to 9.
 * CompanyUsersWithPassMap maps the class to the tempuptable entity.
 */
using SELMELIN.Utilities.Reporting;

namespace SELMELIN.POCOs
{
    public class CompanyUsersWithPass
    {
        [ExcelReportColumn(columnName = "First Name", position = 0)]
        public string first_name { get; set; }
        [ExcelReportColumn(columnName = "Last Name", position = 1)]
        public string last_name { get; set; }
        [ExcelReportColumn(columnName = "Employee Code", position = 2)]
        public string employee_code { get; set; }
        [ExcelReportColumn(columnName = "Username", position = 3)]
        public string username { get; set; }
        /// <summary>
        /// The password is held and exported as a plain string column, in the same way as every
        /// other field here.
        /// </summary>
        [ExcelReportColumn(columnName = "Password", position = 4)]
        public string password { get; set; }
        /// <summary>
        /// Phone is the only property here that CompanyUsersWithPassMap does not name in an
        /// explicit Map call.
        /// </summary>
        [ExcelReportColumn(columnName = "Phone", position = 5)]
        public string phone { get; set; }
        [ExcelReportColumn(columnName = "Email", position = 6)]
        public string email { get; set; }
        [ExcelReportColumn(columnName = "Store Code", position = 7)]
        public string store_code { get; set; }
        [ExcelReportColumn(columnName = "Description", position = 8)]
        public string description { get; set; }
        [ExcelReportColumn(columnName = "Role Desc", position = 9)]
        public string role_desc { get; set; }       

        public CompanyUsersWithPass()
        {          
           
        }
}
}
