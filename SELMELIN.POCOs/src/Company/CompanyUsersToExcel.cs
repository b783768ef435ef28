/*
 * Defines one row of a user export sheet, covering the employee's identity, contact details,
 * creation date, company role, store, store role and active flag. Each property carries an
 * ExcelReportColumn attribute with a header name and a position, and the positions run from 0 to
 * 11 with no gaps.
 */
using System;

using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;

using SELMELIN.POCOs.Helpers;
using SELMELIN.Utilities;
using SELMELIN.Utilities.Reporting;

using Newtonsoft.Json;

namespace SELMELIN.POCOs.Company
{
   public class CompanyUsersToExcel
   {
       [ExcelReportColumn(columnName = "Employee Code",position = 0)]
       public string employee_code { get; set; }
       [ExcelReportColumn(columnName = "Last Name",position = 1)]
       public string last_name { get; set; }
       [ExcelReportColumn(columnName = "First Name",position = 2)]
       public string first_name { get; set; }
       [ExcelReportColumn(columnName = "UserName",position = 3)]
       public string username { get; set; }
       [ExcelReportColumn(columnName = "E-mail",position = 4)]
       public string email { get; set; }
       [ExcelReportColumn(columnName = "Phone",position = 5)]
       public string phone { get; set; }
       [ExcelReportColumn(columnName = "Create Date",position = 6)]
       public DateTime create_date { get; set; }
       /// <summary>
       /// Store Code takes position 8 because company_role, declared further down, takes position
       /// 7.
       /// </summary>
       [ExcelReportColumn(columnName = "Store Code",position = 8)]
       public string store_code { get; set; }
       [ExcelReportColumn(columnName = "Description",position = 9)]
       public string description { get; set; }
       [ExcelReportColumn(columnName = "Store Role",position = 10)]
       public string store_role_description { get; set; }
       /// <summary>
       /// company_role sits at position 7, between Create Date and Store Code, even though it is
       /// declared after them.
       /// </summary>
       [ExcelReportColumn(columnName = "Company Role", position = 7)]
       public string company_role { get; set; }
       /// <summary>
       /// Active has the last position, 11, and is a bool rather than text.
       /// </summary>
       [ExcelReportColumn(columnName = "Active",position = 11)]
       public bool active { get; set; }
       
  
   }
}
