/*
 * Holds the dated non-working days of each company, each with a description. The
 * CompanyNoWorkDaysMap entity map reads company_noworkdays and sorts rows by noworkday_id in
 * descending order. CompanyNoWorkDaysToExcel is the export shape read from
 * company_noworkdays_view, and only its text date and description appear as report columns.
 */
using System;
using System.Linq;

using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;

using SELMELIN.POCOs.Helpers;
using SELMELIN.Utilities;
using SELMELIN.Utilities.Reporting;
using SELMELIN.POCOs.Knockout;

using Newtonsoft.Json;

namespace SELMELIN.POCOs.Company
{
    public class CompanyNoWorkDays
    {
        [PrimaryKey]
        public int noworkday_id { get; set; }
        public int company_id { get; set; }
        public DateTime date { get; set; }
        public string description { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public DateTime create_datetime { get; set; }
        public DateTime last_updatetime { get; set; }
    }

    public class CompanyNoWorkDaysMap : EntityMap<CompanyNoWorkDays>
    {
        public CompanyNoWorkDaysMap()
        {
            EntityName = "company_noworkdays";

            // Only the key is mapped explicitly, and AutoMap is left to handle the remaining
            // properties.
            Map(f => f.noworkday_id).Column("noworkday_id").Key().ReadOnly().OrderBy(dbSortDirection.Desc);

            AutoMap();
        }
    }

    public class CompanyNoWorkDaysToExcel
    {

        /// <summary>
        /// The raw date is left out of the report, and date_string at position 0 carries the date
        /// as text.
        /// </summary>
        [ExcelReportIgnore]
        public DateTime date { get; set; }
        [ExcelReportColumn(columnName = "Date", position = 0)]
        public string date_string { get; set; }
        [ExcelReportColumn(columnName = "Description", position = 1)]
        public string description { get; set; }
        [ExcelReportIgnore]
        public int company_id { get; set; }
    }


    public class CompanyNoWorkDaysToExcellMap : EntityMap<CompanyNoWorkDaysToExcel>
    {
        public CompanyNoWorkDaysToExcellMap()
        {
            // This map reads from a view, not from the company_noworkdays table.
            EntityName = "company_noworkdays_view";

            AutoMap();
        }
    }
}
