/*
 * Shapes rows for an Excel export of store operating hours, read from
 * company_store_operating_hours_view. Only store_code, operating_date_string and operating_hours
 * carry column attributes, at positions 0 to 2, all as preformatted strings. The typed date, area,
 * nameday, store and company fields are marked ExcelReportIgnore.
 */
using Binarytree.Data.Enums;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using SELMELIN.Utilities.Reporting;
using System;

namespace SELMELIN.POCOs
{
    public class CompanyStoreOperatingHoursToExcel
    {
        [ExcelReportColumn(columnName = "Store Code", position = 0)]
        public string store_code { get; set; }
        [ExcelReportColumn(columnName = "Date", position = 1)]
        public string operating_date_string { get; set; }
        [ExcelReportColumn(columnName = "Hours", position = 2)]
        public string operating_hours { get; set; }
        [ExcelReportIgnore]
        public DateTime operating_date { get; set; }
        [ExcelReportIgnore]
        public int area_id { get; set; }
        [ExcelReportIgnore]
        public string nameday { get; set; }
        [ExcelReportIgnore]
        public int store_id { get; set; }
        [ExcelReportIgnore]
        public int company_id { get; set; }
    }

    public class CompanyStoreOperatingHoursToExcelMap : EntityMap<CompanyStoreOperatingHoursToExcel>
    {
        /// <summary>
        /// No explicit Map calls here, so the whole mapping is left to AutoMap.
        /// </summary>
        public CompanyStoreOperatingHoursToExcelMap()
        {
            EntityName = "company_store_operating_hours_view";
            AutoMap();
        }
    }

}
